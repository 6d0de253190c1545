/*
 * Shows the view model's dispatch summary rows in a list that a search bar filters, and opens a
 * follow-up page when a row is tapped. The view model is both the binding context and the data the
 * search filters, and any change to its SummaryData reapplies the current search text. A tapped
 * row opens a detail page in customer mode, otherwise a customer summary page carrying the
 * dropdown's product line or city.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Mileren.Resx;
using Mileren.ViewModels;
using Mileren.Enums;
using Mileren.Models;

namespace Mileren.Pages.Reports.Dispatches
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatcheSummaryScreen : ContentPage
    {
        /// <summary>
        /// Same instance as BindingContext; the handlers read its filter, dropdown selection and
        /// data.
        /// </summary>
        DispatcheSummaryViewModel listData;

        public DispatcheSummaryScreen()
        {
            InitializeComponent();

            BindingContext = listData = new DispatcheSummaryViewModel();

            // The search sets the list's ItemsSource, which drops its binding: each new SummaryData
            // (a filter or dropdown change) is shown through the search text instead.
            listData.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(listData.SummaryData))
                    SearchBar_TextChanged(searchBar, new TextChangedEventArgs(null, searchBar.Text));
            };

            listView.ItemSelected += OnItemSelected;
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises ItemSelected again with null, and this
            // return ends that second call.
            if (e.SelectedItem == null)
            {
                return;
            }

            var model = (e.SelectedItem) as SummaryModel;
            // The tapped row carries the current filter to whichever page is opened next.
            model.FilterType = listData.CurrFilter;

            if (listData.isCustomer || listData.CurrFilter == ReportFilterType.Customer)
            {
                // Navigate to Detail Screen.
                Application.Current.MainPage.Navigation.PushAsync(new DispatcheDetailsScreen(model));
            }
            else
            {
                // Navigate to Customer Screen.
                if (listData.CurrFilter == ReportFilterType.Product)
                {
                    // Only Product and City copy the dropdown name; any other filter passes the
                    // model unchanged.
                    model.ProductLine = listData.ComboSelectedItem.Name;
                }
                else if (listData.CurrFilter == ReportFilterType.City)
                {
                    model.City = listData.ComboSelectedItem.Name;
                }

                Application.Current.MainPage.Navigation.PushAsync(new DispatcheSummaryCustomerScreen(model));
            }

            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
        }
       
        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            listView.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                listView.ItemsSource = listData.SummaryData;
            }
            else
            {
                // Case-insensitive substring match on Name, so "ab" matches "Cabot".
                listView.ItemsSource = listData.SummaryData.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()));
            }
            listView.EndRefresh();
        }
    }
}
