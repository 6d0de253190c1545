/*
 * Shows ageing details for a summary: the model is marked with the ageing sync type before a
 * DetailsViewModel is built from it for binding, and list selections are cleared as soon as they
 * happen.
 */
using Mileren.Enums;
using Mileren.Models;
using Mileren.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Reports.Ageing {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgeingDetailsScreen : ContentPage {
        
        public AgeingDetailsScreen(SummaryModel summaryModel) {
            InitializeComponent();
            summaryModel.syncType = SyncType.AGEING;
            BindingContext =new DetailsViewModel(summaryModel);
            // Manually added event handler ItemSelected.
            listView.ItemSelected += OnItemSelected;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            // Clearing the selection raises ItemSelected again with a null item, which the guard
            // above returns on.
            listView.SelectedItem = null;
        }
    }
}
