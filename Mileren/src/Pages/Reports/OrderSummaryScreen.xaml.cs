/*
 * Shows a searchable report summary list and opens a follow-up screen for a tapped row. The
 * constructor sets the view model as binding context and reruns the search whenever its
 * SummaryData changes. The text handler swaps the list's items, and the selection handler copies
 * the current filter onto the row before navigating.
 */
using System;
using System.Linq;
using Mileren.Enums;
using Mileren.Models;
using Mileren.ViewModels;
using Xamarin.Forms;

namespace Mileren.Pages.Reports
{
    public partial class OrderSummaryScreen : ContentPage
    {
        /// <summary>
        /// This one view model instance is read by all three handlers.
        /// </summary>
        OrderSummaryViewModel listData;
        public OrderSummaryScreen()
        {
            InitializeComponent();
            BindingContext = listData = new OrderSummaryViewModel(false, null);

            // The search sets the list's ItemsSource, which drops its binding: each new SummaryData
            // (a filter or dropdown change) is shown through the search text instead.
            listData.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(listData.SummaryData))
                    SearchBar_TextChanged(searchBar, new TextChangedEventArgs(null, searchBar.Text));
            };
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.BeginRefresh();

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
                listView.ItemsSource = listData.SummaryData;
            else
                listView.ItemsSource = listData.SummaryData.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()));

            listView.EndRefresh();
        }

        void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null at the end raises this event again with null, and this
            // guard stops there.
            if (e.SelectedItem == null)
                return;

            SummaryModel model = e.SelectedItem as SummaryModel;
            model.FilterType = listData.CurrFilter;

            // Customer rows open details directly. Other rows record the dropdown's name as
            // product line or city first.
            if (listData.isCustomer || listData.CurrFilter == ReportFilterType.Customer)
                Application.Current.MainPage.Navigation.PushAsync(new DetailsScreen(model));
            else
            {
                if (listData.CurrFilter == ReportFilterType.Product)
                    model.ProductLine = listData.ComboSelectedItem.Name;
                else if (listData.CurrFilter == ReportFilterType.City)
                    model.City = listData.ComboSelectedItem.Name;

                Application.Current.MainPage.Navigation.PushAsync(new OrderSummaryCustomerScreen(model));
            }

            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
        }
    }
}
