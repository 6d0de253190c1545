/*
 * Compiled XAML page whose layout binds to an available-stocks view model, which receives the page
 * itself.
 */
using Mileren.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableStocksScreen : ContentPage
    {
        public AvailableStocksScreen()
        {
            InitializeComponent();
            // Assigned after InitializeComponent so the XAML bindings resolve against this view
            // model.
            BindingContext = new AvailableStocksViewModel(this, "", null, false);
        }
    }
}
