using Xamarin.Forms;

namespace Mileren.Pages.Reports.Ageing {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AgeingDetailsScreen : global::Xamarin.Forms.ContentPage {
        
        public AgeingDetailsScreen(Mileren.Models.SummaryModel summaryModel) {
            this.InitializeComponent();
            // syncType is set to AGEING before the view model is built from summaryModel, so the
            // caller's model is changed too and must not be shared with another report type.
            summaryModel.syncType = Mileren.Enums.SyncType.AGEING;
            BindingContext =new Mileren.ViewModels.DetailsViewModel(summaryModel);
            // Manually added event handler ItemSelected.
            listView.ItemSelected += OnItemSelected;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises ItemSelected again with a null item; this
            // return stops that second call.
            if (e.SelectedItem == null)
            {
                return;
            }
            listView.SelectedItem = null;
        }
    }
}
