using System;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;
using Mileren.Resx;
using Mileren.ViewModels;
using Mileren.WebService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Reports.Dispatches {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatcheDetailsScreen : ContentPage {
        
        bool IsOpeningLot = false;

        /// <summary>
        /// The dispatch lines behind one customer row of the dispatches report; a line's lot
        /// number opens that lot's quality certificate.
        /// </summary>
        public DispatcheDetailsScreen(SummaryModel summaryModel) {
            InitializeComponent();
            summaryModel.syncType = SyncType.DISPATCHES;
            BindingContext = new DetailsViewModel(summaryModel);
            listView.ItemSelected += OnItemSelected;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            listView.SelectedItem = null;
            OpenQualityCertificate(e.SelectedItem as Models.Dispatches);
        }

        void LotNo_Tapped(object sender, EventArgs e)
        {
            OpenQualityCertificate((sender as BindableObject)?.BindingContext as Models.Dispatches);
        }

        /// <summary>
        /// Fetches the lot's QC results and shows them; a line without a lot does nothing. A tap
        /// while a lot is loading is ignored.
        /// </summary>
        async void OpenQualityCertificate(Models.Dispatches dispatch)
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
