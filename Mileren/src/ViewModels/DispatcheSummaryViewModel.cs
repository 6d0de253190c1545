/*
 * Loads the dispatch summary rows from DispatchesTable for the current grouping and keeps invoice,
 * quantity and amount totals of them for the bound screen. Groupings with a dropdown first fill
 * DropdownList, and choosing an entry sets ComboSelectedItem, whose setter reloads SummaryData;
 * the other groupings reload at once. PrepareSummaryData ends in SetTotals, so a reload also
 * refreshes the totals. The login user's type and product line are read once in the constructor
 * and passed with CurrFilter to every table query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Mileren.Database;
using Mileren.Database.Tables;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;
using Mileren.Resx;
using Xamarin.Forms;

namespace Mileren.ViewModels
{
    /// <summary>
    /// Backs the dispatch summary screen (grouped by agent, product line, customer, city or sales
    /// person 2) and the per-customer level opened from it, with totals of the listed rows.
    /// </summary>
    public class DispatcheSummaryViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once at construction, so a later change of login is not seen by this instance.
        /// </summary>
        private UserType LoginUserType;
        private string LoginProductLine;

        /// <summary>
        /// The filter labels offered by the Filter sheet, chosen by user type.
        /// </summary>
        private IList<string> FilterList;

        /// <summary>
        /// True on the per-customer level; it and summaryModel go unchanged to each summary query.
        /// </summary>
        public bool isCustomer;
        public SummaryModel summaryModel;
        /// <summary>
        /// The grouping that the next dropdown and summary queries use; only the constructor and
        /// SetFilter change it.
        /// </summary>
        public ReportFilterType CurrFilter;
        private DatabaseClass db;

        /// <summary>
        /// The top-level screen, with no tapped row.
        /// </summary>
        public DispatcheSummaryViewModel() : this(false, null)
        {
        }

        /// <summary>
        /// When isCustomer is true, summaryModel is the tapped row (or the dashboard's model for a
        /// sales person or customer) and its FilterType is kept.
        /// </summary>
        public DispatcheSummaryViewModel(bool isCustomer, SummaryModel summaryModel)
        {
            db = App.GetDbInstance();
            this.isCustomer = isCustomer;
            this.summaryModel = summaryModel;
            LoginUserType = AppSettings.GetUserType();
            LoginProductLine = AppSettings.GetProductLine();

            FilterList = UtilsUserSpecific.GetFilterList(LoginUserType);
            HeadTitle = isCustomer ? AppResources.Lbl_Customer : AppResources.Lbl_Agent;
            // SetTotals sums SummaryData, so the collections start empty rather than null.
            SummaryData = new ObservableCollection<SummaryModel>();
            DropdownList = new ObservableCollection<NameValueModel>();

            if (isCustomer)
            {
                // The customer level keeps the tapped row's grouping so its query narrows the same
                // way, and leaves the dropdown hidden.
                CurrFilter = summaryModel.FilterType;
                PrepareSummaryData();
                return;
            }

            // Admins start on the product-line filter with its dropdown; everyone else by agent.
            CurrFilter = LoginUserType == UserType.ADMIN ? ReportFilterType.Product : ReportFilterType.Agent;
            IsDropdownVisible = CurrFilter == ReportFilterType.Product;
            if (IsDropdownVisible)
            {
                PrepareDropdownData();
            }
            else
            {
                PrepareSummaryData();
            }
        }

        private void PrepareDropdownData()
        {
            // GetDropdownData gives null for a product list asked by a non-admin: an empty list then.
            DropdownList = new ObservableCollection<NameValueModel>(DispatchesTable.GetDropdownData(db, LoginUserType, CurrFilter, LoginProductLine) ?? new List<NameValueModel>());
            // An empty list gives an empty string here, which selects the no-records branch below.
            ComboInitialSelectedValue = DropdownList.Count > 0 ? DropdownList[0].Name : string.Empty;
            if (string.IsNullOrEmpty(ComboInitialSelectedValue))
            {
                UtilsFunctions.ToastMsgLong(AppResources.Msg_NoRecordFound);
                // Hiding the dropdown and emptying the list keeps the previous filter's rows off
                // screen; SetTotals then shows 0 for each total.
                IsDropdownVisible = false;
                SummaryData = new ObservableCollection<SummaryModel>();
                SetTotals();
            }
            else
            {
                // Setting ComboSelectedItem loads the summary.
                ComboSelectedItem = new NameValueModel { Id = DropdownList[0].Id, Name = DropdownList[0].Name };
            }
        }

        private void PrepareSummaryData()
        {
            try
            {
                // The query gets the user, the grouping, the current ComboSelectedItem and, on the
                // customer level, the tapped row.
                SummaryData = new ObservableCollection<SummaryModel>(DispatchesTable.PrepareSummaryData(db, LoginUserType, CurrFilter, LoginProductLine, ComboSelectedItem, isCustomer, summaryModel));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                // A failed query shows an empty list and zero totals instead of the old rows.
                SummaryData = new ObservableCollection<SummaryModel>();
            }
            SetTotals();
        }

        private void SetTotals()
        {
            // Appending an empty string gives the sum's default text, with no group separators.
            SumInvNo = SummaryData.Sum(x => x.DispInvs) + "";
            // The format rounds any fraction away and adds the current culture's group separators,
            // e.g. 1234567.6 becomes 1,234,568 under a culture grouping by three.
            SumQty = SummaryData.Sum(x => x.DispQty).ToString("#,##,##,##,##0");
            SumAmt = SummaryData.Sum(x => x.DispAmt).ToString("#,##,##,##,##0");
        }

        #region Commands

        /// <summary>
        /// Each read of the property builds a new Command; its handler starts the sheet and does
        /// not wait for it.
        /// </summary>
        public Command TapCommand => new Command(s => ShowDialogSheet());

        public Command DropdownCommand => new Command(s => ShowDropdownDialog());

        /// <summary>
        /// Cancel or dismissal changes nothing; any other choice updates the shown name and then
        /// ComboSelectedItem, which reloads the summary.
        /// </summary>
        private async Task ShowDropdownDialog()
        {
            // Product, City and SalesPerson2 are the only filters shown with the dropdown, so any
            // filter other than the first two gets the sales person 2 title.
            string title = CurrFilter == ReportFilterType.Product ? AppResources.Lbl_ProductLine : (CurrFilter == ReportFilterType.City ? AppResources.Lbl_City : AppResources.Lbl_SalesPers2);
            var selectedValue = await Application.Current.MainPage.DisplayActionSheet(title, AppResources.Lbl_Cancel, null, DropdownList.Select(x => x.Name).ToArray());
            if (selectedValue == null || selectedValue.Equals(AppResources.Lbl_Cancel))
            {
                return;
            }

            ComboInitialSelectedValue = selectedValue;
            // Names are matched to ids by text; with duplicate names the first entry's Id is
            // taken.
            var selectedId = DropdownList.Where(x => x.Name == selectedValue).Select(x => x.Id).FirstOrDefault();
            ComboSelectedItem = new NameValueModel { Id = selectedId, Name = selectedValue };
        }

        async Task ShowDialogSheet()
        {
            // The case labels are the AppResources filter labels that FilterList holds.
            var action = await Application.Current.MainPage.DisplayActionSheet("Filter", "Cancel", null, FilterList.ToArray());
            // A cancel, a dismissal or a label with no case leaves the filter and rows as they
            // are.
            switch (action)
            {
                case "Product":
                    SetFilter(ReportFilterType.Product, true, AppResources.Lbl_Agent);
                    break;

                case "Agent":
                    SetFilter(ReportFilterType.Agent, false, AppResources.Lbl_Agent);
                    break;

                case "Customer":
                    SetFilter(ReportFilterType.Customer, false, AppResources.Lbl_Customer);
                    break;

                case "City":
                    SetFilter(ReportFilterType.City, true, AppResources.Lbl_Agent);
                    break;

                case "Sales Person 2":
                    SetFilter(ReportFilterType.SalesPerson2, true, AppResources.Lbl_Agent);
                    break;
            }
        }

        /// <summary>
        /// The header and dropdown visibility are set before loading, since PrepareDropdownData may
        /// hide the dropdown again when its list is empty.
        /// </summary>
        private void SetFilter(ReportFilterType filter, bool withDropdown, string headTitle)
        {
            CurrFilter = filter;
            IsDropdownVisible = withDropdown;
            HeadTitle = headTitle;
            if (withDropdown)
            {
                PrepareDropdownData();
            }
            else
            {
                PrepareSummaryData();
            }
        }

        #endregion

        private ObservableCollection<SummaryModel> _SummaryData;
        public ObservableCollection<SummaryModel> SummaryData
        {
            get
            {
                return _SummaryData;
            }
            set
            {
                _SummaryData = value;
                OnPropertyChanged(nameof(SummaryData));
            }
        }

        private ObservableCollection<NameValueModel> _DropdownList;
        public ObservableCollection<NameValueModel> DropdownList
        {
            get
            {
                return _DropdownList;
            }
            set
            {
                _DropdownList = value;
                OnPropertyChanged(nameof(DropdownList));
            }
        }

        private bool _IsDropdownVisible;
        public bool IsDropdownVisible
        {
            get
            {
                return _IsDropdownVisible;
            }
            set
            {
                _IsDropdownVisible = value;
                OnPropertyChanged(nameof(IsDropdownVisible));
            }
        }

        private NameValueModel _ComboSelectedItem;
        public NameValueModel ComboSelectedItem
        {
            get { return _ComboSelectedItem; }
            set
            {
                // Assigning the same item again does not reload.
                if (_ComboSelectedItem != value)
                {
                    _ComboSelectedItem = value;
                    OnPropertyChanged(nameof(ComboSelectedItem));
                    // PrepareSummaryData reads ComboSelectedItem, so the field is assigned before
                    // the reload.
                    PrepareSummaryData();
                }
            }
        }

        private string _ComboInitialSelectedValue;
        public string ComboInitialSelectedValue
        {
            get { return _ComboInitialSelectedValue; }
            set
            {
                // Only the text shown in the dropdown box; setting it does not reload the rows.
                _ComboInitialSelectedValue = value;
                OnPropertyChanged(nameof(ComboInitialSelectedValue));
            }
        }

        private string _HeadTitle;
        public string HeadTitle
        {
            get
            {
                return _HeadTitle;
            }
            set
            {
                _HeadTitle = value;
                OnPropertyChanged(nameof(HeadTitle));
            }
        }

        /// <summary>
        /// The footer totals are text, written only by SetTotals.
        /// </summary>
        private string _SumInvNo;
        public string SumInvNo
        {
            get
            {
                return _SumInvNo;
            }
            set
            {
                _SumInvNo = value;
                OnPropertyChanged(nameof(SumInvNo));
            }
        }

        private string _SumQty;
        public string SumQty
        {
            get
            {
                return _SumQty;
            }
            set
            {
                _SumQty = value;
                OnPropertyChanged(nameof(SumQty));
            }
        }

        private string _SumAmt;
        public string SumAmt
        {
            get
            {
                return _SumAmt;
            }
            set
            {
                _SumAmt = value;
                OnPropertyChanged(nameof(SumAmt));
            }
        }
    }
}
