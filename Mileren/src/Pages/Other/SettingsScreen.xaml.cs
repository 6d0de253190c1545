/*
 * Settings page that shows three fixed notification entries, each with a title and subtitle, and
 * clears each selection at once so rows serve as display rather than a lasting choice.
 */
using System.Collections.Generic;
using Mileren.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Other
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsScreen : ContentPage
    {
        public SettingsScreen()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates listView.
            SetUpListData();
        }

        void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item; this return
            // ends that second pass.
            if (e.SelectedItem == null)
                return;
            
            listView.SelectedItem = null;
        }
        private void SetUpListData()
        {
            IList<SettingsModel> settingsModels = new List<SettingsModel>
            {
                new SettingsModel
                {
                    Title = "Notify Order",
                    SubTitle = "This will Notify when your Order Booked."
                },
                new SettingsModel
                {
                    Title = "Notify Dispatches",
                    SubTitle = "This will Notify when your Dispatch executed."
                },
                new SettingsModel
                {
                    Title = "Notify Invoice",
                    SubTitle = "This will Notify when your Invoice due today."
                },
            };

            // A plain List sends no change notices, so later edits show only if ItemsSource is
            // assigned again.
            listView.ItemsSource = settingsModels;
        }
    }
}
