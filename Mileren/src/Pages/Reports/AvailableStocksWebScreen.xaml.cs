/*
 * Builds this page's XAML-defined content, then shows a brief loading toast through
 * Acr.UserDialogs as soon as the page is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace Mileren.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableStocksWebScreen : ContentPage
    {
        public AvailableStocksWebScreen()
        {
            InitializeComponent();
            var toastConfig = new ToastConfig("Loading Please Wait...");
            // Duration is in milliseconds, so 4000 keeps the toast visible for four seconds.
            toastConfig.SetDuration(4000);
            UserDialogs.Instance.Toast(toastConfig);
        }

        void setUpWebView() {
     
        }
    }
}
