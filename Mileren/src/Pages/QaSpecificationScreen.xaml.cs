/*
 * Loads the page's compiled XAML layout, then makes a view model, built with all three arguments
 * null, its binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mileren.ViewModels;

namespace Mileren.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QaSpecificationScreen : ContentPage
    {
        public QaSpecificationScreen()
        {
            InitializeComponent();
            this.BindingContext = new QaSpecificationViewModel(null, null, null);
        }
    }
}
