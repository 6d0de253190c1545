/*
 * Shows one summary's report rows, filtered by a search bar on name and opening a details page
 * when a row is tapped. The constructor binds a view model that both handlers read: search swaps
 * the list's source between all SummaryData and a name-matched subset, and selection tags the row
 * with the current filter before navigating.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Mileren.ViewModels;
using Mileren.Models;
using Mileren.Resx;

namespace Mileren.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderSummaryCustomerScreen : ContentPage
    {
        private OrderSummaryViewModel listData;
        
        public OrderSummaryCustomerScreen(SummaryModel model)
        {
            Title = model.Name;
            InitializeComponent();
            BindingContext = listData = new OrderSummaryViewModel(true, model);
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.BeginRefresh();

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                listView.ItemsSource = listData.SummaryData;
            }
            else
            {
                // Case-insensitive substring match, so "bak" matches "City Bakery"; the query is
                // lazy and runs when the list enumerates it.
                listView.ItemsSource = listData.SummaryData.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()));
            }

            listView.EndRefresh();
        }

        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with null.
            if (e.SelectedItem == null) return;
            var item = e.SelectedItem as SummaryModel;
            item.FilterType = listData.CurrFilter;
            // Rows only open details in customer mode or under the Customer filter; otherwise the
            // tap just clears.
            if (listData.isCustomer || listData.CurrFilter == Enums.ReportFilterType.Customer)
            {
                _ = Application.Current.MainPage.Navigation.PushAsync(new DetailsScreen(item));
            }
            // Resetting lets the same row be tapped again.
            listView.SelectedItem = null;
        }
    }
}
