using System;
using Mileren.Other;
using Mileren.Resx;
using Mileren.WebService;
using Xamarin.Forms;

namespace Mileren.Pages.Reports.Dispatches {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DispatcheDetailsScreen : global::Xamarin.Forms.ContentPage {
        
        bool IsOpeningLot = false;

        /// <summary>
        /// The dispatch lines behind one customer row of the dispatches report; a line's lot
        /// number opens that lot's quality certificate.
        /// </summary>
        public DispatcheDetailsScreen(Mileren.Models.SummaryModel summaryModel) {
            this.InitializeComponent();
            summaryModel.syncType = Mileren.Enums.SyncType.DISPATCHES;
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
            OpenQualityCertificate(e.SelectedItem as Mileren.Models.Dispatches);
        }

        void LotNo_Tapped(object sender, EventArgs e)
        {
            OpenQualityCertificate((sender as BindableObject)?.BindingContext as Mileren.Models.Dispatches);
        }

        /// <summary>
        /// Fetches the lot's QC results and shows them; a line without a lot does nothing. A tap
        /// while a lot is loading is ignored.
        /// </summary>
        async void OpenQualityCertificate(Mileren.Models.Dispatches dispatch)
        {
            if (dispatch == null || string.IsNullOrWhiteSpace(dispatch.lot_no) || IsOpeningLot)
            {
                return;
            }
            IsOpeningLot = true;
            try
            {
                var rows = await ApiManager.GetQualityCertificateDetails(dispatch.lot_no);
                if (rows != null && rows.Count > 0)
                {
                    await Navigation.PushAsync(new QualityCertificateScreen(dispatch.lot_no, rows, true));
                }
                else
                {
                    UtilsFunctions.ToastMsgLong(AppResources.Msg_NoCertificateFound);
                }
            }
            finally
            {
                IsOpeningLot = false;
            }
        }
    }
}
