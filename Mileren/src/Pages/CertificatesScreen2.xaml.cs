/*
 * Loads the compiled XAML for a carousel page, then binds the page to a newly created
 * CertificateViewModel.
 */
using Mileren.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificatesScreen2 : CarouselPage
    {
        public CertificatesScreen2()
        {
            InitializeComponent();
            BindingContext = new CertificateViewModel();
        }
    }
}
