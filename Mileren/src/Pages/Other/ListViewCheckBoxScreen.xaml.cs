/*
 * Shows a searchable list of checkbox items held by a view model built from the passed list.
 * Searching swaps only the list's displayed source, leaving the view model's collection unchanged,
 * and the button leaves the page.
 */
using System.Collections.Generic;
using System.Linq;
using Mileren.Models;
using Mileren.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Other {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListViewCheckBoxScreen : ContentPage {

        private ListViewCheckBoxViewModel viewModel;

        public ListViewCheckBoxScreen(IList<ListViewCheckBoxModel> lists) {
            InitializeComponent();
            BindingContext = viewModel = new ListViewCheckBoxViewModel(lists);
            // Clearing the selection keeps tapped rows from staying highlighted, so tapping the
            // same row again still raises the event.
            listView.ItemSelected += (sender, e) => {
                ((ListView)sender).SelectedItem = null;
            };
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e) {
            listView.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue)) {
                // Blank or whitespace-only text restores the full collection.
                listView.ItemsSource = viewModel.Items;
            } else {
                // Case-insensitive substring match; typing "AB" keeps an item named "Cabin".
                listView.ItemsSource = viewModel.Items.Where(i => i.DisplayName.ToLower().Contains(e.NewTextValue.ToLower()));
            }
            listView.EndRefresh();
        }

        private void Button_Clicked(object sender, System.EventArgs e) {
            Navigation.PopAsync();
        }
    }
}
