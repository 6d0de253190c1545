/*
 * Drives the ageing summary screen. It picks a grouping filter from the login user type and the
 * incoming SummaryModel, may fill a dropdown of product lines, cities or second salespeople, and
 * loads summary rows plus a formatted total from AgeingTable. Control runs from the constructor to
 * PrepareDropdownData, then through the ComboSelectedItem setter to PrepareSummaryData, and the
 * filter and dropdown sheets re-enter the same chain. CurrFilter, ComboSelectedItem and
 * summaryModel are shared state that every reload reads, so they must be set before
 * PrepareSummaryData runs. Selecting a row stamps it with the current filter and pushes the next
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Mileren.Database;
using Mileren.Database.Tables;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;
using Mileren.Pages.Reports.Ageing;
using Mileren.Resx;
using Xamarin.Forms;

namespace Mileren.ViewModels
{
    public class AgeingSummaryViewModel : ViewModelBase
    {
        private UserType LoginUserType;
        private string LoginProductLine;

        /// <summary>
        /// Names offered by the filter sheet for this user type; only entries spelled exactly like
        /// the cases in ShowDialogSheet have any effect.
        /// </summary>
        private IList<string> FilterList;

        public bool isCustomer;
        public SummaryModel summaryModel;
        /// <summary>
        /// Grouping used by every query and by row navigation; the constructor seeds it and
        /// ShowDialogSheet changes it.
        /// </summary>
        public ReportFilterType CurrFilter;
        private DatabaseClass db;
        /// <summary>
        /// For the customer screen summaryModel must not be null, because its FilterType is read at
        /// once; that path loads rows directly and skips the dropdown setup below.
        /// </summary>
        public AgeingSummaryViewModel(bool isCustomer, SummaryModel summaryModel)
        {
            db = App.GetDbInstance();
            this.isCustomer = isCustomer;
            this.summaryModel = summaryModel;
            LoginUserType = AppSettings.GetUserType();
            LoginProductLine = AppSettings.GetProductLine();
            
            FilterList = UtilsUserSpecific.GetFilterList(LoginUserType);
            HeadTitle = isCustomer ? AppResources.Lbl_Customer : AppResources.Lbl_Agent;
            SummaryData = new ObservableCollection<SummaryModel>();


            if (isCustomer)
            {
                CurrFilter = summaryModel.FilterType;
                PrepareSummaryData();
                return;
            }

            // A null model, NONE or STAGE_1 starts from the login user's default filter. Any
            // other status keeps the filter carried in by the caller and hides the dropdown.
            if (summaryModel == null || summaryModel.ReceivableDueStatus == ReceivableDueStatus.NONE || summaryModel.ReceivableDueStatus == ReceivableDueStatus.STAGE_1)
            {
                if(summaryModel != null && summaryModel.ReceivableDueStatus == ReceivableDueStatus.STAGE_1)
                {
                    // Overdue (STAGE_1) screens replace the Agent or Customer heading with the
                    // overdue-as-on label.
                    HeadTitle = AppResources.Lbl_OverDueAsOn;
                }

                // Admins get the product-line filter and so a dropdown to pick from. Every other
                // user type starts grouped by agent.
                CurrFilter = LoginUserType == UserType.ADMIN ? ReportFilterType.Product : ReportFilterType.Agent;
                IsDropdownVisible = CurrFilter == ReportFilterType.Product;
            }
            else
            {
                // Later stages reuse the caller's grouping, and a Customer grouping also switches
                // the heading.
                CurrFilter = summaryModel.FilterType;
                if(CurrFilter == ReportFilterType.Customer)
                {
                    HeadTitle = AppResources.Lbl_Customer;
                }
                IsDropdownVisible = false;
            }

            // >> prepare dropdown data
            DropdownList = new ObservableCollection<NameValueModel>();
            if (IsDropdownVisible) {
                PrepareDropdownData();
            }
            else
            {
                // >> prepare summary data
                PrepareSummaryData();
            }
        }

        /// <summary>
        /// Fills DropdownList for CurrFilter and chooses what to show first. Admin, City and
        /// SalesPerson2 pre-select the first entry, which loads the summary through the
        /// ComboSelectedItem setter. A marketing head is fixed to their own user id and product
        /// line. Any other user loads the summary with no selection.
        /// </summary>
        private void PrepareDropdownData()
        {
            DropdownList = new ObservableCollection<NameValueModel>(AgeingTable.GetDropdownData(db, LoginUserType, CurrFilter, LoginProductLine));
            if (LoginUserType == UserType.ADMIN || CurrFilter == ReportFilterType.City || CurrFilter == ReportFilterType.SalesPerson2)
            {
                ComboInitialSelectedValue = DropdownList.Count() > 0 ? DropdownList[0].Name : string.Empty;
                // An empty list, or a first entry whose Name is empty, counts as no records: the
                // toast shows, the total resets to 0, the dropdown hides and the rows are cleared.
                if (string.IsNullOrEmpty(ComboInitialSelectedValue))
                {
                    UtilsFunctions.ToastMsgLong(AppResources.Msg_NoRecordFound);
                    SumAmt = "0";
                    IsDropdownVisible = false;
                    SummaryData.Clear();
                }
                else
                {
                    SetComboSelectedItemData(DropdownList[0].Id, DropdownList[0].Name);
                }
            }
            else
            {
                if(LoginUserType == UserType.MARKETING_HEAD)
                {
                    // Id is the login user id and Name the login product line, not an entry from
                    // the dropdown.
                    SetComboSelectedItemData(AppSettings.GetUserId(), LoginProductLine);
                }
                else
                {
                    PrepareSummaryData();
                }
            }

        }

        private void SetComboSelectedItemData(string id, string name)
        {
            ComboSelectedItem = new NameValueModel{ Id = id, Name = name };
        }

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new Command, and the Task returned by the async
        /// method is not awaited.
        /// </summary>
        public Command TapCommand => new Command(s => ShowDialogSheet());
        
        public Command DropdownCommand => new Command(s => ShowDropdownDialog());

        /// <summary>
        /// Opens a sheet of DropdownList names titled for the current filter: Product, City, and
        /// otherwise the second salesperson. Cancel or dismissing the sheet (a null result) changes
        /// nothing.
        /// </summary>
        private async Task ShowDropdownDialog()
        {
            string title = CurrFilter == ReportFilterType.Product ? AppResources.Lbl_ProductLine : (CurrFilter == ReportFilterType.City ? AppResources.Lbl_City : AppResources.Lbl_SalesPers2);
            var selectedValue = await Application.Current.MainPage.DisplayActionSheet(title, AppResources.Lbl_Cancel, null, DropdownList.Select(x => x.Name).ToArray());
            if(selectedValue == null || selectedValue.Equals(AppResources.Lbl_Cancel))
            {
                return;
            }

            ComboInitialSelectedValue = selectedValue;
            // The id is found by name, so with duplicate names the first matching entry wins.
            // Assigning ComboSelectedItem below reloads the summary.
            var selectedId = DropdownList.Where(x => x.Name == ComboInitialSelectedValue).Select(x => x.Id).FirstOrDefault();
            ComboSelectedItem = new NameValueModel { Id = selectedId , Name = selectedValue};
        }

        /// <summary>
        /// Switches grouping from the filter sheet. The dropdown filters go through
        /// PrepareDropdownData, which selects the first entry. Agent and Customer reload straight
        /// away. Any other result, such as Cancel, leaves everything as it is.
        /// </summary>
        async Task ShowDialogSheet()
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Filter", "Cancel", null, FilterList.ToArray());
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

        private NameValueModel _ComboSelectedItem { get; set; }
        public NameValueModel ComboSelectedItem
        {
            get { return _ComboSelectedItem;}
            set
            {
                // Only a value that compares unequal raises the change and reloads rows, so
                // assigning this property is what refreshes the list after a new pick.
                if(_ComboSelectedItem != value)
                {
                    _ComboSelectedItem = value;
                    OnPropertyChanged(nameof(ComboSelectedItem));
                    PrepareSummaryData();
                }
            }
        }

        private string _ComboInitialSelectedValue { get; set; }
        public string ComboInitialSelectedValue
        {
            get { return _ComboInitialSelectedValue;}
            set
            {
                _ComboInitialSelectedValue = value;
                OnPropertyChanged(nameof(ComboInitialSelectedValue));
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

        private SummaryModel _SelectedItemListView;
        public SummaryModel SelectedItemListView
        {
            get
            {
                return _SelectedItemListView;
            }
            set
            {
                // Because of the != check, re-selecting the row that is already selected does not
                // navigate again. The row itself is changed so that the next screen receives its
                // sync type and grouping.
                if (_SelectedItemListView != value)
                {
                    _SelectedItemListView = value;
                    SelectedItemListView.syncType = SyncType.AGEING;
                    SelectedItemListView.FilterType = CurrFilter;
                    // Customer-level rows open the details screen. Agent-level rows drill down to
                    // that agent's customers and carry the chosen product line when grouped by
                    // product.
                    if(isCustomer || CurrFilter == ReportFilterType.Customer)
                    {
                        Application.Current.MainPage.Navigation.PushAsync(new AgeingDetailsScreen(SelectedItemListView));
                    }
                    else
                    {
                        if(CurrFilter == ReportFilterType.Product)
                        {
                            SelectedItemListView.ProductLine = ComboInitialSelectedValue;
                        }
                        Application.Current.MainPage.Navigation.PushAsync(new AgeingSummaryCustomerScreen(SelectedItemListView));
                    }
                }
            }
        }


        /// <summary>
        /// Chooses the query by the incoming status. STAGE_1 uses the receivable-due query dated
        /// today with this screen's combo pick. STAGE_2 uses the combo pick carried in summaryModel
        /// instead of this screen's. Anything else, including a null model, uses the current pick.
        /// Any exception is only written to the console, and whatever was assigned before it stays.
        /// </summary>
        private void PrepareSummaryData()
        {
            try
            {
                if (summaryModel != null && summaryModel.ReceivableDueStatus == ReceivableDueStatus.STAGE_1)
                {
                    SummaryData = new ObservableCollection<SummaryModel>(AgeingTable.PrepareReceivableDueSummaryData(db, LoginUserType, CurrFilter, LoginProductLine, ComboSelectedItem, UtilsFunctions.GetCurrentDate(), summaryModel));
                }
                else if (summaryModel != null && summaryModel.ReceivableDueStatus == ReceivableDueStatus.STAGE_2)
                {
                    SummaryData = new ObservableCollection<SummaryModel>(AgeingTable.PrepareSummaryData(db, LoginUserType, CurrFilter, LoginProductLine, summaryModel.ComboSelectedItem, isCustomer, summaryModel));
                }
                else
                {
                    SummaryData = new ObservableCollection<SummaryModel>(AgeingTable.PrepareSummaryData(db, LoginUserType, CurrFilter, LoginProductLine, ComboSelectedItem, isCustomer, summaryModel));
                }
                // No decimal places are kept. Commas between digit placeholders only turn grouping
                // on, and group sizes come from the current culture, so 1234567 shows as 1,234,567
                // under en-US.
                SumAmt = SummaryData.Sum(x => x.AgeingAmt).ToString("#,##,##,##,##0");
            }
            catch (Exception e){ Console.WriteLine(e.ToString()); }
        }

    }
}
