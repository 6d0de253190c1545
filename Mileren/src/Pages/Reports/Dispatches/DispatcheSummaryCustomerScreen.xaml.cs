/*
 * Shows summary rows for one SummaryModel through a view model, narrows them by name as the user
 * types, and opens a details screen for a tapped row when the view model is in customer mode or
 * filtered by customer. Each selection is cleared afterwards so the same row can be tapped again.
 */
using Mileren.Enums;
using Mileren.Models;
using Mileren.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Reports.Dispatches
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatcheSummaryCustomerScreen : ContentPage
    {
        DispatcheSummaryViewModel listData;
        public DispatcheSummaryCustomerScreen(SummaryModel model)
        {
            Title = model.Name;
            InitializeComponent();
            BindingContext = listData = new DispatcheSummaryViewModel(true, model);
            listView.ItemSelected += OnItemSelected;
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem to null re-raises this event with no item, and this return
            // ends that pass.
            if (e.SelectedItem == null) return;
            var row = e.SelectedItem as SummaryModel;
            // Gives the details screen the filter that was active when the row was tapped.
            row.FilterType = listData.CurrFilter;

            if (listData.isCustomer || listData.CurrFilter == ReportFilterType.Customer)
            {
                Application.Current.MainPage.Navigation.PushAsync(new DispatcheDetailsScreen(row));
            }
            listView.SelectedItem = null;
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.BeginRefresh();
            // Empty or whitespace-only text shows the full list again.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
                listView.ItemsSource = listData.SummaryData;
            else
                listView.ItemsSource = listData.SummaryData.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()));

            listView.EndRefresh();
        }

    }
}
