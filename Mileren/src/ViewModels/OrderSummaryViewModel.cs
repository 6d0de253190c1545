/*
 * Drives an order summary report. It loads rows from OrderTable for the user type, product line,
 * current filter and an optional dropdown selection, and shows the total order count and quantity.
 * The constructor picks the first filter: the passed model's filter in customer mode, Product for
 * admins, and Agent otherwise. Product, City and Sales Person 2 first fill a dropdown whose
 * selection narrows the query, and any change to ComboSelectedItem reloads the rows. Tapping a row
 * opens a details screen or a nested customer summary that carries the current filter and
 * selection.
 */
using Mileren.Database;
using Mileren.Database.Tables;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;
using Mileren.Pages.Reports;
using Mileren.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Mileren.ViewModels
{
    public class OrderSummaryViewModel : ViewModelBase
    {
        UserType LoginUserType;
        string LoginProductLine;
        IList<string> FilterList;
        /// <summary>
        /// True for the customer view. The filter then comes from summaryModel, and row taps always
        /// open DetailsScreen.
        /// </summary>
        public bool isCustomer;
        SummaryModel summaryModel;
        /// <summary>
        /// Filter read by every query and by row taps. It is set in the constructor and changed in
        /// ShowDialogSheet.
        /// </summary>
        public ReportFilterType CurrFilter;
        DatabaseClass db;

        public OrderSummaryViewModel(bool isCustomer, SummaryModel summaryModel)
        {
            db = App.GetDbInstance();
            this.isCustomer = isCustomer;
            this.summaryModel = summaryModel;
            LoginUserType = AppSettings.GetUserType();
            LoginProductLine = AppSettings.GetProductLine();
            FilterList = UtilsUserSpecific.GetFilterList(LoginUserType);

            HeadTitle = isCustomer ? AppResources.Lbl_Customer : AppResources.Lbl_Agent;
            // Created before either branch runs, because PrepareDropdownData may call Clear on it
            // when the dropdown has no entries.
            SummaryData = new ObservableCollection<SummaryModel>();
            if (isCustomer)
            {
                CurrFilter = summaryModel.FilterType;
                PrepareSummaryData();
            }
            else
            {
                // Example: an ADMIN starts on Product with the dropdown shown and its first entry
                // selected. Any other user type starts on Agent with no dropdown and loads rows at
                // once.
                CurrFilter = LoginUserType == UserType.ADMIN ? ReportFilterType.Product : ReportFilterType.Agent;
                IsDropdownVisible = CurrFilter == ReportFilterType.Product;
                DropdownList = new ObservableCollection<NameValueModel>();
                if (IsDropdownVisible)
                {
                    PrepareDropdownData();
                }
                else
                {
                    PrepareSummaryData();
                }
            }


            // TapCommand returns this single instance, while DropdownCommand builds a new Command
            // on each get.
            tapCommand = new Command(OnTapped);
        }

        /// <summary>
        /// For admins or the City and SalesPerson2 filters, the first entry is preselected, and
        /// that triggers a load through ComboSelectedItem. If the list is empty, the totals show
        /// "0", the dropdown hides and the rows are cleared. A MARKETING_HEAD gets a selection made
        /// from their user id and product line instead of a list entry. Any other case loads with
        /// the selection already held.
        /// </summary>
        private void PrepareDropdownData()
        {
            DropdownList = new ObservableCollection<NameValueModel>(OrderTable.GetDropdownData(db, LoginUserType, CurrFilter, LoginProductLine));
            if (LoginUserType == UserType.ADMIN || CurrFilter == ReportFilterType.City || CurrFilter == ReportFilterType.SalesPerson2)
            {
                // Count() > 0 guards the index, and an empty list yields an empty name, which the
                // next check treats as no records.
                ComboInitialSelectedValue = DropdownList.Count() > 0 ? DropdownList[0].Name : string.Empty;
                if (string.IsNullOrEmpty(ComboInitialSelectedValue))
                {
                    UtilsFunctions.ToastMsgLong(AppResources.Msg_NoRecordFound);
                    SumOrdNo = "0";
                    SumOrdQty = "0";
                    IsDropdownVisible = false;
                    SummaryData.Clear();
                }
                else
                {
                    SetComboSelectedItemData(DropdownList[0].Id, DropdownList[0].Name);
                }
            }
            else if (LoginUserType == UserType.MARKETING_HEAD)
            {
                SetComboSelectedItemData(AppSettings.GetUserId(), LoginProductLine);
            }
            else
            {
                PrepareSummaryData();
            }
        }

        /// <summary>
        /// Assigns through the ComboSelectedItem setter rather than the field, so a changed
        /// selection reloads the summary.
        /// </summary>
        private void SetComboSelectedItemData(string id, string name)
        {
            ComboSelectedItem = new NameValueModel
            {
                Id = id,
                Name = name
            };
        }

        /// <summary>
        /// Title: Product shows the product line label, City the city label, and any other filter
        /// the sales person 2 label. The chosen name is mapped back to an Id by the first matching
        /// name, so duplicate names resolve to the first entry. Dismissing the sheet or picking
        /// Cancel changes nothing.
        /// </summary>
        private async Task ShowDropdownDialog()
        {
            string title = CurrFilter == ReportFilterType.Product ? AppResources.Lbl_ProductLine : CurrFilter == ReportFilterType.City ? AppResources.Lbl_City : AppResources.Lbl_SalesPers2;
            string action = await App.Current.MainPage.DisplayActionSheet
               (title,
               AppResources.Lbl_Cancel, null, (from x in DropdownList select x.Name).ToArray());

            if (action != null && !action.Equals(AppResources.Lbl_Cancel))
            {
                ComboInitialSelectedValue = action;
                string id = (from x in DropdownList where x.Name == ComboInitialSelectedValue select x.Id).FirstOrDefault();
                ComboSelectedItem = new NameValueModel { Id = id, Name = action };
            }
        }

        /// <summary>
        /// Rebuilds the rows from OrderTable and then sums them. SumOrdNo is plain text, and
        /// SumOrdQty gets the culture's group separators, e.g. 235567 becomes 235,567 where groups
        /// are three digits. An empty result gives "0" for both. An exception from the query is
        /// written to the console and leaves the previous rows and totals in place.
        /// </summary>
        private void PrepareSummaryData()
        {
            try
            {
                SummaryData = new ObservableCollection<SummaryModel>(OrderTable.PrepareSummaryData(db, LoginUserType, CurrFilter, LoginProductLine, ComboSelectedItem, isCustomer, summaryModel));
                SumOrdNo = SummaryData.Sum(x => x.OrdNo) + "";
                SumOrdQty = SummaryData.Sum(x => x.OrdQty).ToString("#,##,##,##,##0");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        public ICommand TapCommand
        {
            get { return tapCommand; }
        }

        void OnTapped(object s)
        {
            ShowDialogSheet();
        }

        public Command DropdownCommand
        {
            get
            {
                return new Command(obj => { ShowDropdownDialog(); });
            }
        }

        /// <summary>
        /// The choice is matched against fixed English labels, so a filter runs only when
        /// FilterList holds exactly that text. Cancel, dismissal or any other label falls to
        /// default and keeps the current filter. Filters that need a choice refresh the dropdown
        /// first, while Agent and Customer load directly. HeadTitle shows the customer label only
        /// for the Customer filter.
        /// </summary>
        private async Task ShowDialogSheet()
        {
            string action = await App.Current.MainPage.DisplayActionSheet
                ("Filter",
                "Cancel", null, FilterList.ToArray());

            switch (action)
            {
                case "Product":
                    CurrFilter = ReportFilterType.Product;
                    IsDropdownVisible = true;
                    HeadTitle = AppResources.Lbl_Agent;
                    PrepareDropdownData();
                    break;
                case "Agent":
                    CurrFilter = ReportFilterType.Agent;
                    IsDropdownVisible = false;
                    HeadTitle = AppResources.Lbl_Agent;
                    PrepareSummaryData();
                    break;
                case "Customer":
                    CurrFilter = ReportFilterType.Customer;
                    IsDropdownVisible = false;
                    HeadTitle = AppResources.Lbl_Customer;
                    PrepareSummaryData();
                    break;
                case "City":
                    CurrFilter = ReportFilterType.City;
                    IsDropdownVisible = true;
                    HeadTitle = AppResources.Lbl_Agent;
                    PrepareDropdownData();
                    break;
                case "Sales Person 2":
                    CurrFilter = ReportFilterType.SalesPerson2;
                    IsDropdownVisible = true;
                    HeadTitle = AppResources.Lbl_Agent;
                    PrepareDropdownData();
                    break;
                default: break;
            }
        }

        ObservableCollection<NameValueModel> _DropdownList;
        ObservableCollection<SummaryModel> _SummaryData;
        string _SumOrdNo, _SumOrdQty;
        bool _IsDropdownVisible;
        string _HeadTitle;
        SummaryModel _SelectedItemListView;

        ICommand tapCommand;


        public ObservableCollection<NameValueModel> DropdownList
        {
            get { return _DropdownList; }
            set
            {
                _DropdownList = value;
                OnPropertyChanged("DropdownList");
            }
        }

        public ObservableCollection<SummaryModel> SummaryData
        {
            get { return _SummaryData; }
            set
            {
                _SummaryData = value;
                OnPropertyChanged("SummaryData");
            }
        }

        public string SumOrdNo
        {
            get { return _SumOrdNo; }
            set
            {
                _SumOrdNo = value;
                OnPropertyChanged("SumOrdNo");
            }
        }

        public string SumOrdQty
        {
            get { return _SumOrdQty; }
            set
            {
                _SumOrdQty = value;
                OnPropertyChanged("SumOrdQty");
            }
        }

        public bool IsDropdownVisible
        {
            get { return _IsDropdownVisible; }
            set
            {
                _IsDropdownVisible = value;
                OnPropertyChanged("IsDropdownVisible");
            }
        }

        public string HeadTitle
        {
            get { return _HeadTitle; }
            set
            {
                _HeadTitle = value;
                OnPropertyChanged("HeadTitle");
            }
        }

        private NameValueModel _ComboSelectedItem { get; set; }
        public NameValueModel ComboSelectedItem
        {
            get { return _ComboSelectedItem; }
            set
            {
                // Only a value that compares unequal to the current one is stored and reloads the
                // rows, so assigning the same selection again does not run the query.
                if (_ComboSelectedItem != value)
                {
                    _ComboSelectedItem = value;
                    OnPropertyChanged("ComboSelectedItem");
                    PrepareSummaryData();
                }
            }
        }

        private string _ComboInitialSelectedValue { get; set; }
        public string ComboInitialSelectedValue
        {
            get { return _ComboInitialSelectedValue; }
            set
            {
                _ComboInitialSelectedValue = value;
                OnPropertyChanged("ComboInitialSelectedValue");
            }
        }

        public SummaryModel SelectedItemListView
        {
            get { return _SelectedItemListView; }
            set
            {
                // Reselecting the same row does nothing. A new row is stamped with the current
                // filter. In customer mode or under the Customer filter it opens DetailsScreen.
                // Otherwise the row takes the dropdown's name as its ProductLine or City when that
                // filter is active, and opens a customer summary for it.
                if (_SelectedItemListView != value)
                {
                    _SelectedItemListView = value;
                    SelectedItemListView.FilterType = CurrFilter;
                    if (isCustomer || CurrFilter == ReportFilterType.Customer)
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new DetailsScreen(SelectedItemListView));
                    }
                    else
                    {
                        if (CurrFilter == ReportFilterType.Product)
                        {
                            SelectedItemListView.ProductLine = ComboSelectedItem.Name;
                        }
                        else if (CurrFilter == ReportFilterType.City)
                        {
                            SelectedItemListView.City = ComboSelectedItem.Name;
                        }
                        Application.Current.MainPage.Navigation.PushAsync(new OrderSummaryCustomerScreen(SelectedItemListView));
                    }
                }
            }
        }  
    }
}
