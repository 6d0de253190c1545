/*
 * Shows an ageing summary list built by AgeingSummaryViewModel from the given summary, and filters
 * the list by name as the search text changes. A tapped row is stamped with the view model's
 * current filter, due date and combo selection, then passed to a customer-level ageing screen.
 */
using System;
using System.Linq;
using Mileren.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mileren.ViewModels;
using Mileren.Enums;

namespace Mileren.Pages.Reports.Ageing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgeingDueSummaryScreen : ContentPage
    {
        private AgeingSummaryViewModel listData;

        public AgeingDueSummaryScreen (SummaryModel _SummaryModel)
        {
            Title = _SummaryModel.Name;

            InitializeComponent();

            // The same view model serves as binding context and is kept in listData so the
            // handlers can read its filter, summary and rows.
            BindingContext = listData = new AgeingSummaryViewModel(false, _SummaryModel);

            listView.ItemSelected += OnItemSelected;
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            //ItemSelected
            if (e.SelectedItem == null) return;

            var row = e.SelectedItem as SummaryModel;
            row.FilterType = this.listData.CurrFilter;
            row.DueDate = this.listData.summaryModel.DueDate;
                                   // Every row opened from here is marked STAGE_3, whatever status
                                   // it held before.
                                   row.ReceivableDueStatus = ReceivableDueStatus.STAGE_3;

            // Only the Product and City filters copy the combo's selected name; other filter types
            // leave ProductLine and City as they were.
            if (this.listData.CurrFilter == ReportFilterType.Product)
                row.ProductLine = this.listData.summaryModel.ComboSelectedItem.Name;
            else if (this.listData.CurrFilter == ReportFilterType.City)
                row.City = this.listData.summaryModel.ComboSelectedItem.Name;

            Application.Current.MainPage.Navigation.PushAsync(new AgeingSummaryCustomerScreen(row));
            // Clearing the selection lets the same row be tapped again; the resulting null
            // selection is ignored by the early return.
            listView.SelectedItem = null;
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.BeginRefresh();
            // Whitespace-only text restores the full list; otherwise names are matched
            // case-insensitively by substring, so "ab" keeps "Abbey".
            if (string.IsNullOrWhiteSpace(e.NewTextValue)) listView.ItemsSource = this.listData.SummaryData;
            else listView.ItemsSource = this.listData.SummaryData.Where(i => (i.Name).ToLower().Contains(e.NewTextValue.ToLower()));

            listView.EndRefresh();
        }
    }
}
