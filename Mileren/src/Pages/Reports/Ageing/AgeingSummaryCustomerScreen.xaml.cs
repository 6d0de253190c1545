/*
 * Lists a per-customer ageing summary built from the incoming summary row, opens a details screen
 * for a tapped row, and narrows the list by name as search text changes. Before navigation, the
 * tapped row is given the page's current filter, due date and receivable status.
 */
using Mileren.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages.Reports.Ageing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgeingSummaryCustomerScreen : ContentPage
    {
        ViewModels.AgeingSummaryViewModel listData;
        public AgeingSummaryCustomerScreen(SummaryModel model)
        {
            Title = model.Name;
            // Only STAGE_2 passes false to the view model; every other status passes true.
            if (model.ReceivableDueStatus == Enums.ReceivableDueStatus.STAGE_2)
            {
                BindingContext = listData = new ViewModels.AgeingSummaryViewModel(false,model);
            }
            else
            {
                BindingContext = listData = new ViewModels.AgeingSummaryViewModel(true,model);

            }
            InitializeComponent();
            // listView exists only after InitializeComponent, so the handler is attached here.
            listView.ItemSelected += OnItemSelected;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with null, which this guard
            // ignores.
            if (e.SelectedItem == null)
                return;
            SummaryModel _row = e.SelectedItem as SummaryModel;
            _row.FilterType = listData.CurrFilter;
            _row.DueDate = listData.summaryModel.DueDate;
            _row.ReceivableDueStatus = listData.summaryModel.ReceivableDueStatus;
            Application.Current.MainPage.Navigation.PushAsync(new AgeingDetailsScreen(_row));
            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
                listView.ItemsSource = listData.SummaryData;
            else
            {
                // Both sides are lowercased, so "ab" matches "CAB Stores".
                listView.ItemsSource = listData.SummaryData.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()));
            }
            listView.EndRefresh();
        }

    }
}
