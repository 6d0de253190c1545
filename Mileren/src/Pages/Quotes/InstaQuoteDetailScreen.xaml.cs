/*
 * Shows an insta-quote result page. The constructor fills in a greeting, today's date, a list of
 * specification rows and a terms text chosen by trade type, and keeps the request JSON. The
 * greeting depends on the stored user type and ERP code: sales persons and customers are looked up
 * in the local database, while other types use settings or fixed text. The toolbar handler sends
 * the same request JSON to fetch a PDF and caches the returned path in FilePath, so later share
 * taps depend on that earlier download.
 */
using Mileren.Database;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Resx;
using Mileren.WebService;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Quotes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstaQuoteDetailScreen : ContentPage
	{
        #region Fields

        private DatabaseClass db;
        /// <summary>
        /// Kept from the constructor and passed unchanged to the PDF download; nothing here
        /// modifies it.
        /// </summary>
        private JObject jsonRequest;
        /// <summary>
        /// Null until a download returns a usable path. Once set, it is never cleared, so no later
        /// tap requests a new PDF.
        /// </summary>
        private string FilePath;

        #endregion Fields 

        #region Constructor

        public InstaQuoteDetailScreen(JObject jsonRequest, IList<QaSpecificationModel> data, string tradeType)
		{
			InitializeComponent ();
            this.jsonRequest = jsonRequest;
            // Must be assigned before GetLoggedInName runs, because that method reads sales person
            // and customer rows through db.
            db = App.GetDbInstance();

            Lbl_Name.Text = GetLoggedInName();
            // Day-first, two-digit day and month, taken from the device clock when the page is
            // built.
            Lbl_Date.Text = "Date : " + DateTime.Now.ToString("dd/MM/yyyy");

            listView.ItemsSource = data;

            // string.Equals here is ordinal and case-sensitive, so any value other than DOM's
            // exact name gets the container terms. A null tradeType throws.
            if (tradeType.Equals(TradeType.DOM.ToString()))
            {
                Lbl_TermsConditions.Text = "• Kindly note this is only offer, for any confirmation first contact us and after our confirmation, confirm to the customer." +
                    "\n\n• Prices are without GST. Additional GST will be applicable as per GST rates." +
                    "\n\n• Quotation is valid for two days only." +
                    "\n\n• Instaquote is for full truck load only." +
                    "\n\n• Confirmation of the instaquote will come in writing from the marketing department within a short time." +
                    "\n\n• Delivery period will be confirmed by marketing/sales department.";
            }
            else
            {
                Lbl_TermsConditions.Text = "• In case of LC it should be from first class prime bank only." +
                    "\n\n• Kindly note this is only offer, for any confirmation first contact us and after our confirmation, confirm to the customer." +
                    "\n\n• Quotation is valid for two days only." +
                    "\n\n• No service tax on commission." +
                    "\n\n• Instaquote is for 40'hq container only." +
                    "\n\n• Confirmation of the instaquote will come in writing from the marketing department within a short time." +
                    "\n\n• Delivery period will be confirmed by marketing department.";
            }
        }

        #endregion Constructor

        #region Private Methods

        private string GetLoggedInName()
        {
            var erpCode = AppSettings.GetErpCode();
            var userType = AppSettings.GetUserType();

            // Kept as the result when the user type matches no case, or when a lookup throws
            // before its assignment completes.
            var greeting = "Dear ,";

            try
            {
                switch (userType)
                {
                    case UserType.ADMIN:
                        greeting = "Dear Admin,";
                        break;
                    case UserType.MARKETING_HEAD:
                        greeting = "Dear Marketing Head " + AppSettings.GetUsername() + ",";
                        break;
                    case UserType.SALES_PERSON:
                    case UserType.SALES_PERSON1:
                    case UserType.SALES_PERSON2:
                        // FirstOrDefault yields null when no local row matches erpCode, and
                        // concatenation turns null into an empty string. The greeting then reads
                        // "Dear ,".
                        greeting = "Dear " + db.GetItems<SalesPerson>(x => x.sales_pers == erpCode).Select(x => x.sp_name).FirstOrDefault() + ",";
                        break;
                    case UserType.CUSTOMER:
                        greeting = "Dear " + db.GetItems<Customer>(x => x.cust_code == erpCode).Select(x => x.cust_name).FirstOrDefault() + ",";
                        break;
                    case UserType.NON_ERP:
                        // The company name comes from saved app properties, not the local
                        // database.
                        greeting = "Dear " + AppSettings.LoadAppProperty<string>(AppSettings.COMPANY) + ",";
                        break;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the page still opens with the greeting
                // set before the exception.
                Mileren.Other.UtilsExceptionLogger.LogException(ex);
            }

            return greeting;
        }
        #endregion Private Methods

        #region Events 

        /// <summary>
        /// The first tap downloads the PDF, which DownloadSharePdf shares, and stores its path; later
        /// taps share the stored file. If the download returns null or whitespace, the next tap
        /// downloads again.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                FilePath = await ApiManager.DownloadSharePdf("/quote_masters/generate_instaquote_pdf.json", "InstaQuote.pdf", jsonRequest);
            }
            else
            {
                // Nothing here checks that the file still exists at FilePath; the stored path is
                // passed as it stands.
                Mileren.Other.UtilsFunctions.ShareFileViaOtherApp(FilePath, "SHARE", null);
            }
        }

        #endregion Events
    }
}
