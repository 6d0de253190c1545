using Xamarin.Forms;

namespace Mileren.Pages.Reports {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DetailsScreen : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// The pending order lines behind one customer row of the pending-orders report.
        /// </summary>
        public DetailsScreen(Mileren.Models.SummaryModel summaryModel) {
            this.InitializeComponent();
            summaryModel.syncType = Mileren.Enums.SyncType.ORDER;
            BindingContext = new Mileren.ViewModels.DetailsViewModel(summaryModel);
            listView.ItemSelected += OnItemSelected;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            listView.SelectedItem = null;
        }
    }
}
