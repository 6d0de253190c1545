/*
 * Rule-level checks run inside the started app: form validation, SQL fragment helpers and table
 * replacement, the product checklist limit, filter menus per user type, and the alert raised when
 * a request fails. Most tests call Start first and make app calls inside Phone.Run. Results are
 * read back from Phone's toasts, dialog and log lines. Counts are taken before an action and only
 * later entries are checked, so earlier output cannot satisfy an assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Messages;
using Mileren.Models;
using Mileren.Other;
using Mileren.Pages.Other;
using Mileren.Resx;
using Mileren.ViewModels;
using Mileren.WebService;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Internals;
using Xunit;

namespace Mileren.Tests
{
    /// <summary>The rules under the jobs: form checks, SQL building, the product checklist, filter menus, server errors.</summary>
    public class RuleTests : AppTest
    {
        [Fact]
        public void ValidatorNamesTheFirstMissingField()
        {
            Start();
            string ply = AppResources.Lbl_SelectPly, type = AppResources.Lbl_SelectProductType, prod = AppResources.Lbl_SelectProduct,
                term = AppResources.Lbl_SelectPaymentTerm;
            // Three fields go to validateQaSpecification and eight go to validateInsta. A null
            // toast means the call must return true and raise no new toast. Otherwise it must
            // return false, and its last new toast must equal the given text.
            void Check(string toast, params string[] f)
            {
                // Recording the count first lets Skip(before) see only the toasts raised by this
                // call.
                int before = Phone.Toasts.Count;
                bool ok = Phone.Run(() => f.Length == 3 ? Validator.validateQaSpecification(f[0], f[1], f[2])
                    : Validator.validateInsta(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7]));
                Assert.Equal(toast == null, ok);
                Assert.Equal(toast, Phone.Toasts.Skip(before).LastOrDefault());
            }
            // A field still holding its own placeholder label counts as unset, so the toast names
            // the first such field.
            Check(ply, ply, type, prod);
            Check(type, "1", type, prod);
            Check(prod, "1", "COMBED", prod);
            Check(null, "1", "COMBED", "30s");
            // The fourth argument is the destination kind. Null fails first, "port" passes with
            // freight and custom destination left null, and "custom" needs both filled. The
            // payment term is checked only after a destination is given.
            Check("Select Destination", "1", "COMBED", "30s", null, null, null, term, "1");
            Check(term, "1", "COMBED", "30s", "port", null, null, term, "1");
            Check("Enter Commission", "1", "COMBED", "30s", "port", null, null, "30 Days", "");
            Check(null, "1", "COMBED", "30s", "port", null, null, "30 Days", "1");
            Check("Enter Freight", "1", "COMBED", "30s", "custom", "", "Dhaka", "30 Days", "1");
            Check("Enter Custom Destination", "1", "COMBED", "30s", "custom", "12", "", "30 Days", "1");
            Check(null, "1", "COMBED", "30s", "custom", "12", "Dhaka", "30 Days", "1");
        }

        [Fact]
        public void SqlValuesAreQuotedAndAnEmptyDownloadKeepsTheRows()
        {
            Start();
            Phone.Run(() =>
            {
                var db = App.GetDbInstance();
                db.DeleteSaveAllItem(new List<Customer> { new Customer { cust_code = "X1", cust_name = "D'Souza Mills" }, new Customer { cust_code = "X2", cust_name = "Zeta" } });
                // Runs the WHERE fragment and joins the names ordered by cust_code, so the
                // expected strings follow code order.
                string Names(string where) => string.Join(",", db.Query<Customer>("SELECT * FROM Customer WHERE " + where + " ORDER BY cust_code").Select(c => c.cust_name));

                Assert.Equal("D'Souza Mills", Names(DatabaseUtils.equalsString("cust_name", "D'Souza Mills")));
                Assert.Equal("Zeta", Names(DatabaseUtils.notEqualsString("cust_name", "D'Souza Mills")));
                // columnInValues gives an IN list to append after the column name. The order of
                // the values passed does not matter, because the results are sorted by code.
                Assert.Equal("D'Souza Mills,Zeta", Names("cust_name" + DatabaseUtils.columnInValues(new[] { "Zeta", "D'Souza Mills" })));
                // An empty value list still yields SQL that runs, and it matches no rows.
                Assert.Equal("", Names("cust_name" + DatabaseUtils.columnInValues(new string[0])));

                // An empty list leaves the two existing rows in place, so an empty download does
                // not wipe the table.
                db.DeleteSaveAllItem(new List<Customer>());
                Assert.Equal(2, db.GetItems<Customer>().Count());
                db.DeleteSaveAllItem(new List<Customer> { new Customer { cust_code = "X3", cust_name = "Eta" } });
                Assert.Equal("Eta", Names("1"));
            });
        }

        [Fact]
        public void ProductChecklistTakesAtMostFiveProducts()
        {
            Start();
            // Seven products with the first preselected, so the five taps below try to make a
            // sixth pick, Count6.
            var products = Enumerable.Range(1, 7).Select(i => new ListViewCheckBoxModel { DisplayName = "Count" + i, Selected = i == 1 }).ToList();
            IList<string> sent = null;
            Phone.Run(() =>
            {
                // The handler keeps the last selection list the screen sends, so sent always holds
                // the current choice.
                Xamarin.Forms.MessagingCenter.Subscribe<SelectProductMessage>(this, "SelectProductMessage", m => sent = m.SelectedProductList);
                Phone.App.MainPage.Navigation.PushAsync(new ListViewCheckBoxScreen(products));
            });
            Phone.WaitIdle();
            foreach (var i in new[] { 2, 3, 4, 5, 6 })
                Phone.Select("Count" + i);

            // The sixth pick is refused with this toast, and the five already chosen stay
            // selected.
            Assert.Equal("You cannot select more then 5 products.", Phone.Toasts.Last());
            Assert.Equal(new[] { "Count1", "Count2", "Count3", "Count4", "Count5" }, sent);
            // Deselecting Count1 frees a slot, so Count6 can then be added, giving Count2 through
            // Count6.
            Phone.Select("Count1");
            Phone.Select("Count6");
            Assert.Equal(new[] { "Count2", "Count3", "Count4", "Count5", "Count6" }, sent);
            Assert.Empty(Phone.Errors);
        }

        /// <summary>The report view models switch on these labels; only ADMIN has product lists to filter by.</summary>
        [Fact]
        public void FilterMenusUseTheLabelsTheReportsSwitchOn()
        {
            var all = new[] { "Product", "Agent", "Customer", "City", "Sales Person 2" };
            Assert.Equal(all, UtilsUserSpecific.GetFilterList(UserType.ADMIN));
            Assert.Equal(all.Skip(1), UtilsUserSpecific.GetFilterList(UserType.MARKETING_HEAD));
            Assert.Equal(all.Skip(1), UtilsUserSpecific.GetFilterList(UserType.SALES_PERSON));
        }

        [Fact]
        public void ServerErrorsShowADialogAndFail()
        {
            Start();
            // The base address is taken from this variable. The test points it at a missing path
            // and restores it in finally, even if the request throws.
            var url = Environment.GetEnvironmentVariable("MILEREN_API_URL");
            Task<string> plain = null;
            Task<bool> forgot = null;
            try
            {
                Environment.SetEnvironmentVariable("MILEREN_API_URL", url + "/nope");
                Phone.Run(() => plain = ApiManager.PostRequest("/users/mobile_login_1.json", new StringContent("{}")));
                Phone.WaitIdle();
            }
            finally { Environment.SetEnvironmentVariable("MILEREN_API_URL", url); }
            // The failed POST completes with null rather than throwing, and raises the generic
            // error alert.
            Assert.Null(plain.Result);
            var alert = Assert.IsType<AlertArguments>(Phone.Dialog);
            Assert.Equal(AppResources.Msg_Error, alert.Title);
            Assert.Equal(AppResources.Msg_SomethingWentWrong, alert.Message);
            // Answering dismisses the alert, and seen marks where the next request's log lines
            // start.
            Phone.Answer(true);
            int seen = Phone.LogLines.Count;

            Phone.Run(() => forgot = ApiManager.ForgotPassRequest("/users/mobile_forgot_request_to_admin.json",
                new JObject { { "User", new JObject { { "username", "nobody" } } } }));
            Phone.WaitIdle();
            Assert.False(forgot.Result);
            alert = Assert.IsType<AlertArguments>(Phone.Dialog);
            Assert.Equal(AppResources.Msg_Error, alert.Title);
            // For the forgot-password call the alert text differs from the generic message, while
            // the title stays the same.
            Assert.NotEqual(AppResources.Msg_SomethingWentWrong, alert.Message);
            // The last loading log line after the call must report the indicator hidden, so a
            // failure does not leave it showing.
            Assert.Equal("[Loading] hidden", Phone.LogLines.Skip(seen).Last(l => l.StartsWith("[Loading]")));
            Assert.Empty(Phone.Errors);
        }
    }
}
