/*
 * Displays QA specification details for a ply, product type and comma-separated product list, and
 * lets the user share them as a PDF. The constructor stores the three values for the toolbar
 * handler and also passes them to QaSpecificationViewModel as the binding context. The toolbar
 * handler builds its request from the stored fields.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Linq;

using Mileren.Other;
using Mileren.ViewModels;
using Mileren.WebService;

using Newtonsoft.Json.Linq;
using Mileren.Resx;

namespace Mileren.Pages.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QaSpecificationDetailScreen : ContentPage
    {

        string ply;
        string productType;
        string product;
        /// <summary>
        /// Stays null until a download returns a non-blank path, so a null or blank result makes
        /// the next tap download again.
        /// </summary>
        string FilePath;
        public QaSpecificationDetailScreen(string ply, string productType, string product)
        {
            InitializeComponent();

            this.ply = ply;
            this.productType = productType;
            this.product = product;

            this.BindingContext = new QaSpecificationViewModel(ply, productType, product);
        }

        /// <summary>
        /// The product string is split on commas and each part is trimmed, so "A, B" is sent as the
        /// array ["A","B"] under QuoteMaster.products.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                // The first tap downloads the PDF, which DownloadSharePdf shares, and stores its
                // path; every later tap shares the stored file instead of downloading again.
                FilePath = await ApiManager.DownloadSharePdf("/quote_masters/generate_specification_pdf.json",
                    "QA_Specification.pdf", new JObject(new JProperty("QuoteMaster", new JObject(
                        new JProperty("ply", ply),
                        new JProperty("group_code", productType),
                        new JProperty("products", new JArray(product.Split(',').Select(x => x.Trim()).ToArray())))
                        )));
            }
            else
            {
                UtilsFunctions.ShareFileViaOtherApp(FilePath, "SHARE", null);
            }
        }
    }
}
