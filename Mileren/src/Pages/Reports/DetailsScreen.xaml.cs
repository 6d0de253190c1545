/*
 * Hands the tapped summary row, marked as an order report, to DetailsViewModel as the page's
 * binding; tapping a line only clears its highlight.
 */
using Mileren.Enums;
using Mileren.Models;
using Mileren.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Reports {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsScreen : ContentPage {
        
        /// <summary>
        /// The pending order lines behind one customer row of the pending-orders report.
        /// </summary>
        public DetailsScreen(SummaryModel summaryModel) {
            InitializeComponent();
            // DetailsViewModel chooses which table to query by syncType, so this is set before the
            // model is built.
            summaryModel.syncType = SyncType.ORDER;
            BindingContext = new DetailsViewModel(summaryModel);
            listView.ItemSelected += OnItemSelected;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            // Clearing raises ItemSelected again with null, which the check above ignores.
            listView.SelectedItem = null;
        }
    }
}
