/*
 * Shows the ageing summary list and lets the user filter it by name or open a deeper report for a
 * row. The view model is the binding context and supplies the rows and the current filter. Any
 * change to its SummaryData is re-shown through the search handler, so the search text stays
 * applied. On selection, the row is given the current filter context before the next screen is
 * chosen.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Mileren.Custom;
using Mileren.ViewModels;
using Mileren.Models;
using Mileren.Enums;

namespace Mileren.Pages.Reports.Ageing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgeingSummaryScreen : ContentPage
    {
        /// <summary>
        /// Also read by OnItemSelected for the current filter type and dropdown selection that are
        /// copied onto the chosen row.
        /// </summary>
        AgeingSummaryViewModel listData;

        public AgeingSummaryScreen(SummaryModel _SummaryModel)
        {
            InitializeComponent();

            // A due status other than NONE marks this page as the receivables-due report, so it
            // gets that title.
            if (_SummaryModel != null && _SummaryModel.ReceivableDueStatus != ReceivableDueStatus.NONE)
                this.Title = Resx.AppResources.Lbl_ReceivablesDue;

            BindingContext = listData = new AgeingSummaryViewModel(false, _SummaryModel);

            // The search sets the list's ItemsSource, which drops its binding: each new SummaryData
            // (a filter or dropdown change) is shown through the search text instead.
            listData.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(listData.SummaryData))
                    SearchBar_TextChanged(searchBar, new TextChangedEventArgs(null, searchBar.Text));
            };

            listView.ItemSelected += OnItemSelected;
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises ItemSelected again with
            // null, and this return ends that second call.
            if (e.SelectedItem == null) return;

            var row = e.SelectedItem as SummaryModel;
            row.FilterType = listData.CurrFilter;
            row.ComboSelectedItem = listData.ComboSelectedItem;

            // In stage 1, a tapped row moves on to stage 2, and its Name becomes its DueDate.
            if (listData.summaryModel != null && listData.summaryModel.ReceivableDueStatus == ReceivableDueStatus.STAGE_1)
            {
                row.ReceivableDueStatus = ReceivableDueStatus.STAGE_2;
                row.DueDate = row.Name;

                // For the Product and City filters, the dropdown's Name is carried onto the row so
                // the next screen keeps that filter.
                if (listData.CurrFilter == ReportFilterType.Product)
                    row.ProductLine = listData.ComboSelectedItem.Name;
                else if (listData.CurrFilter == ReportFilterType.City)
                    row.City = listData.ComboSelectedItem.Name;

                if (listData.CurrFilter == ReportFilterType.Customer)
                    Application.Current.MainPage.Navigation.PushAsync(new AgeingSummaryCustomerScreen(row));
                else
                    Application.Current.MainPage.Navigation.PushAsync(new AgeingDueSummaryScreen(row));
            }
            else if (listData.isCustomer || listData.CurrFilter == ReportFilterType.Customer)
            {
                // Customer rows lead straight to the details screen.
                Application.Current.MainPage.Navigation.PushAsync(new AgeingDetailsScreen(row));
            }
            else
            {
                if (listData.CurrFilter == ReportFilterType.Product)
                    row.ProductLine = listData.ComboSelectedItem.Name;
                else if (listData.CurrFilter == ReportFilterType.City)
                    row.City = listData.ComboSelectedItem.Name;

                Application.Current.MainPage.Navigation.PushAsync(new AgeingSummaryCustomerScreen(row));
            }

            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.BeginRefresh();

            // Blank or whitespace text shows the full list. Otherwise, for example, "ab" keeps any
            // Name containing "AB" or "ab".
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
                listView.ItemsSource = listData.SummaryData;
            else
                listView.ItemsSource = listData.SummaryData.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()));

            listView.EndRefresh();
        }
    }
}
