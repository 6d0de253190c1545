using System;
using System.Collections.Generic;
using Mileren.Models;
using Mileren.Other;
using Mileren.ViewModels;
using Mileren.WebService;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QualityCertificateScreen : ContentPage
    {
        private string FilePath;
        private string lotNo;

        /// <summary>
        /// lotNo is kept for the PDF request; the view model receives the page plus the lot data.
        /// </summary>
        public QualityCertificateScreen(string lotNo, IList<LotNoModel> lotNoModels = null, bool IsForLotNo = false)
        {
            InitializeComponent();
            this.lotNo = lotNo;
            BindingContext = new AvailableStocksViewModel(this, lotNo, lotNoModels,IsForLotNo);
        }

        /// <summary>
        /// The first tap downloads the PDF, which DownloadSharePdf shares, and stores its path; later
        /// taps share the stored file. If the download returns null or blank, the next tap downloads
        /// again.
        /// </summary>
        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                JObject jObject = new JObject();
                jObject.Add("lot_id", lotNo);
                FilePath = await ApiManager.DownloadSharePdf("/dispatches/lot_pdf.json", "LotNo.pdf", jObject);
            }
            else
                UtilsFunctions.ShareFileViaOtherApp(FilePath, "SHARE", null);
        }
    }
}
