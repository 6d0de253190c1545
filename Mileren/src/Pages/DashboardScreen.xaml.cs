/*
 * Builds the home dashboard page: on construction it resolves the signed-in user's role and
 * display name, shows that name with the last sync date in the navigation title view, and attaches
 * tap handlers to each tile. Most tiles first ask the dashboard helper whether records of their
 * type are syncing and navigate only when they are not. Sales-person and customer roles then open
 * a customer-scoped screen with the summary model built during setup, while other roles open the
 * general summary screen. The sync check and the update prompt run once, on the page's first
 * appearance.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mileren.Pages.Reports;
using Mileren.Pages.Reports.Ageing;
using Mileren.Pages.Reports.Dispatches;
using Mileren.Other;
using Mileren.Resx;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Database;

namespace Mileren.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardScreen : ContentPage {
        /// <summary>
        /// Stays as the app name when the role matches none of the branches in SetupLoginUserData,
        /// or when the ERP lookup finds no matching record.
        /// </summary>
        string _LoginName = AppResources.Lbl_AppName;

        UserType _LoginUserType;
        /// <summary>
        /// Assigned only for sales-person and customer roles and null otherwise. It is handed on
        /// only when IsRedirectToCustomerScreen returns true, which covers the same four roles.
        /// </summary>
        SummaryModel _SummaryModel;
        DatabaseClass db;

        /// <summary>
        /// Makes OnAppearing's work run once per page instance rather than each time the user
        /// returns from a pushed screen.
        /// </summary>
        bool IsOnAppearingCalled = false;

        UtilsDashboardScreen _UtilsDashboard;

        public DashboardScreen() {
            InitializeComponent();

            // Must be assigned before SetupLoginUserData, which queries this database for the
            // customer or sales-person name.
            db = App.GetDbInstance();
            _UtilsDashboard = new UtilsDashboardScreen();

            // If any step throws, the exception goes to the console and every tile handler after
            // the failing step stays unattached.
            try {
                SetupLoginUserData();

                Frame_GetInstaquote.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        // When IsRecordSyncing returns true for this tile's record type, the tap
                        // does nothing and shows nothing.
                        if (!_UtilsDashboard.IsRecordSyncing(SyncType.INSTA_QUOTE)) {
                            await Navigation.PushAsync(new InstaQuoteScreen());
                        }
                    })
                });

                Frame_QaSpecification.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        if (!_UtilsDashboard.IsRecordSyncing(SyncType.QA_SPECIFICATION)) {
                            await Navigation.PushAsync(new QaSpecificationScreen());
                        }
                    })
                });

                Frame_PendingOrders.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        if (!_UtilsDashboard.IsRecordSyncing(SyncType.ORDER)) {
                            // True pushes the screen built from _SummaryModel. False pushes the
                            // unfiltered order summary.
                            if (IsRedirectToCustomerScreen()) {
                                await Navigation.PushAsync(new OrderSummaryCustomerScreen(_SummaryModel));
                            } else {
                                await Navigation.PushAsync(new OrderSummaryScreen());
                            }
                        }
                    })
                });

                Frame_Ageing.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        if (!_UtilsDashboard.IsRecordSyncing(SyncType.AGEING)) {
                            if (IsRedirectToCustomerScreen()) {
                                await Navigation.PushAsync(new AgeingSummaryCustomerScreen(_SummaryModel));
                            } else {
                                await Navigation.PushAsync(new AgeingSummaryScreen(null));
                            }
                        }
                    })
                });

                Frame_ReceivablesDue.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        // This tile checks the same AGEING sync type as the Ageing tile, and
                        // customer-side roles reach the same screen with the same model.
                        if (!_UtilsDashboard.IsRecordSyncing(SyncType.AGEING)) {
                            if (IsRedirectToCustomerScreen()) {
                                await Navigation.PushAsync(new AgeingSummaryCustomerScreen(_SummaryModel));
                            } else {
                                // Admins, marketing heads and non-ERP users get a fresh model whose
                                // only setting is STAGE_1, while the Ageing tile passes null.
                                SummaryModel summaryModel = new SummaryModel();
                                summaryModel.ReceivableDueStatus = ReceivableDueStatus.STAGE_1;
                                await Navigation.PushAsync(new AgeingSummaryScreen(summaryModel));
                            }
                        }
                    })
                });

                Frame_Dispatches.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        if (!_UtilsDashboard.IsRecordSyncing(SyncType.DISPATCHES)) {
                            if (IsRedirectToCustomerScreen()) {
                                await Navigation.PushAsync(new DispatcheSummaryCustomerScreen(_SummaryModel));
                            } else {
                                await Navigation.PushAsync(new DispatcheSummaryScreen());
                            }
                        }
                    })
                });

                // Downloads and Contact Us navigate without any sync check.
                Frame_Downloads.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        await Navigation.PushAsync(new DownloadScreenNew());
                    })
                });

                Frame_ContactUs.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(async () => {
                        await Navigation.PushAsync(new Other.ContactUsScreen());
                    })
                });

            } catch (Exception ex) {
                Console.WriteLine(ex.ToString());
            }
        }

        void SetupLoginUserData() {
            _LoginUserType = AppSettings.GetUserType();
            if (_LoginUserType == UserType.SALES_PERSON ||
                _LoginUserType == UserType.SALES_PERSON1 ||
                _LoginUserType == UserType.SALES_PERSON2 ||
                _LoginUserType == UserType.CUSTOMER) {

                // This one ERP code fills all three sales-person fields and the customer code of
                // the summary model built below.
                String _LoginErpCode = AppSettings.GetErpCode();

                try {
                    if (_LoginUserType == UserType.CUSTOMER) {
                        // FirstOrDefault takes the first matching row. When no row matches,
                        // _LoginName keeps its previous value.
                        Customer customer = db.GetItems<Customer>(x => x.cust_code != null && x.cust_code == _LoginErpCode).FirstOrDefault();
                        _LoginName = (customer != null) ? customer.cust_name : _LoginName;
                    } else {
                        SalesPerson salesPerson = db.GetItems<SalesPerson>(x => x.sales_pers != null && x.sales_pers == _LoginErpCode).FirstOrDefault();
                        _LoginName = (salesPerson != null) ? salesPerson.sp_name : _LoginName;
                    }

                } catch (Exception e) {
                    // A lookup failure is only logged. The summary model is still built below with
                    // the fallback name.
                    UtilsExceptionLogger.LogException(e.ToString());
                }

                _SummaryModel = new SummaryModel() {
                    SalesPerson = _LoginErpCode,
                    SalesPerson1 = _LoginErpCode,
                    SalesPerson2 = _LoginErpCode,
                    CustomerCode = _LoginErpCode,
                    Name = _LoginName,
                    FilterType = ReportFilterType.Customer
                };

            } else if (_LoginUserType == UserType.ADMIN) {
                _LoginName = AppResources.Lbl_Admin;

            } else if (_LoginUserType == UserType.MARKETING_HEAD) {
                _LoginName = AppResources.Lbl_MarketingHead;

            } else if (_LoginUserType == UserType.NON_ERP) {
                _LoginName = AppSettings.GetUsername();
            }

            // Runs for every role, including one that matches no branch, so the title view is
            // always set. The last sync date is read as a string app property.
            NavigationPage.SetTitleView(this, UtilsTitleView.GetDashboardTitleView(true, _LoginName, AppSettings.LoadAppProperty<String>(AppSettings.LAST_SYNC_DATE)));
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            if (!IsOnAppearingCalled) {
                IsOnAppearingCalled = true;
                // The sync check runs before the new-update dialog check.
                _UtilsDashboard.CheckSyncRecords();
                UtilsDeviceNUpdate.CheckShowNewUpdateDialog();
            }
        }

        /// <summary>
        /// Lists the same four roles as the first branch of SetupLoginUserData, and the two lists
        /// must stay matched. Returning true for a role that branch skips would pass a null
        /// _SummaryModel to the customer screens. For example, ADMIN returns false and is sent to
        /// the general screens.
        /// </summary>
        bool IsRedirectToCustomerScreen() {
            if (_LoginUserType == UserType.SALES_PERSON ||
                    _LoginUserType == UserType.SALES_PERSON1 ||
                    _LoginUserType == UserType.SALES_PERSON2 ||
                    _LoginUserType == UserType.CUSTOMER) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Declared async void because it is an event handler. It awaits the options dialog
        /// supplied by the dashboard helper.
        /// </summary>
        async void ToolbarItem_Clicked(object sender, EventArgs e) {
            await _UtilsDashboard.ShowOptionMenuDialog();
        }
    }
}
