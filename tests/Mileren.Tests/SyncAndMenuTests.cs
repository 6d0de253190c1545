/*
 * Tests of the dashboard after login. They cover the background sync that fills the local tables
 * once a day, the More menu options, the contact and downloads screens, and the update prompt
 * driven by a server version. Texts reads the visible items of one kind, Property reads an app
 * property inside Phone.Run, and Menu opens More and picks an option. Restarts are Quit then
 * Start, and a sync is detected through the service's start and stop log lines.
 */
using System;
using System.Linq;
using Mileren.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Mileren.Tests
{
    public class SyncAndMenuTests : AppTest
    {
        string[] Texts(string kind) => Phone.Screen().Where(i => i.Kind == kind).Select(i => i.Text).ToArray();

        /// <summary>
        /// Returns null when the key is absent rather than throwing.
        /// </summary>
        object Property(string key) => Phone.Run(() => Application.Current.Properties.TryGetValue(key, out object v) ? v : null);

        void Menu(string option)
        {
            Phone.Press("More");
            Phone.Choose(option);
        }

        [Fact]
        public void SyncFillsTheTablesOnceADay()
        {
            Login("ravi", "ravi123");
            Assert.Contains("[Service] started BackgroundService", Phone.LogLines);
            Assert.Contains("[Service] stopped BackgroundService", Phone.LogLines);
            // Counts the rows of each synced table inside Phone.Run, and the assertion below
            // requires every table to be non-empty.
            var counts = Phone.Run(() =>
            {
                var db = App.GetDbInstance();
                return new[] { db.GetItems<OrderModel>().Count(), db.GetItems<Ageing>().Count(), db.GetItems<Dispatches>().Count(),
                    db.GetItems<Customer>().Count(), db.GetItems<SalesPerson>().Count(), db.GetItems<ItemMaster>().Count(),
                    db.GetItems<Costs>().Count(), db.GetItems<PaymentTerms>().Count(), db.GetItems<Freight>().Count(),
                    db.GetItems<AvailableStock>().Count(), db.GetItems<Notification>().Count() };
            });
            Assert.All(counts, n => Assert.True(n > 0));
            // The sync date is stored as yyyy-MM-dd local time, so a run that crosses midnight
            // would fail this check.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.Equal(today, Property("last_sync_date"));
            Assert.Contains("/brochures/yarn.pdf", (string)Property("brochure_path"));

            // Same day: no second sync (until asked for); the title has the synced name; the server's version is not newer.
            Phone.Quit();
            Start();
            Assert.DoesNotContain("[Service] started BackgroundService", Phone.LogLines);
            // The title items are the user's display name, then the last sync date in that same
            // format.
            Assert.Equal(new[] { "Ravi Kumar", "Last Sync : " + today }, Texts("title"));
            Assert.Null(Phone.Dialog);
            // Sync Records starts the service again even though today's date is already stored.
            Menu("Sync Records");
            Assert.Contains("[Service] started BackgroundService", Phone.LogLines);
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void MenuShowsNotificationsAndSettingsAndLogsOut()
        {
            Login("ravi", "ravi123");
            Menu("Notifications");
            // Each row joins an icon file, a heading, a message and a relative time; their order
            // and contents must match exactly.
            Assert.Equal(new[] {
                "[icc_pending_order.png] | New Order | Order SO24001 booked for Alpha Textiles | Today",
                "[icc_dispacte.png] | Dispatch | Invoice INV24001 dispatched (lot L24001) | Yesterday",
                "[icc_recievable.png] | Payment Due | INV23090 is 70 days overdue | 5 days ago" }, Texts("row"));
            Phone.Back();
            Menu("Change Password");
            Assert.Equal("ChangePasswordScreen", Title);
            Phone.Back();
            Menu("Settings");
            // Only the first cell of each settings row is compared, which leaves the switch states
            // out.
            Assert.Equal(new[] { "Notify Order", "Notify Dispatches", "Notify Invoice" }, Texts("row").Select(r => r.Split(" | ")[0]));
            Phone.Back();

            Menu("Logout");
            // Declining the logout confirmation keeps the dashboard, and accepting it returns to
            // the login page.
            Phone.Answer(false);
            Assert.Equal("DashboardScreen", Title);
            Menu("Logout");
            Phone.Answer(true);
            Assert.Equal("MainPage", Title);

            // Another user the same day: synced again, and the list holds only this user's notifications.
            Phone.Quit();
            Login("alpha", "alpha123");
            Assert.Contains("[Service] started BackgroundService", Phone.LogLines);
            Menu("Notifications");
            // Index 2 of each notification row is its message text.
            Assert.Equal(new[] { "Your invoice INV24001 has been dispatched", "Invoice INV24010 falls due in 20 days" },
                Texts("row").Select(r => r.Split(" | ")[2]));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void ContactUsShowsTheContactGroupsAndOffices()
        {
            Login("admin", "admin123");
            Phone.Tap("Contact Us");
            // Group headers are checked in display order; the nine rows below are counted across
            // all groups.
            Assert.Equal(new[] { "G-Force Help", "Cotton (Bales)", "Yarn", "Grey Fabric", "Finish Fabric", "HR" }, Texts("group"));
            var rows = Texts("row");
            Assert.Equal(9, rows.Length);
            // Single requires exactly one contact row to carry a skype id.
            Assert.Single(rows, r => r.Contains("skype"));
            Assert.Contains("Ravi Kulkarni | +91 90000 00001 | support.skype.id | support@company.example", rows);

            // Six office cards (header, then its lines); the last two have no e-mail line.
            var labels = Texts("label").ToList();
            var offices = new[] { "Factory At Northfield", "Factory At Southfield", "Head Office", "Branch Office", "City Office", "Bio Plant" };
            // For each office, counts the labels after its header up to the next office header or
            // the end. The first four cards have four lines each, the last two three.
            Assert.Equal(new[] { 4, 4, 4, 4, 3, 3 }, offices.Select(o => labels.SkipWhile(l => l != o).Skip(1).TakeWhile(l => !offices.Contains(l)).Count()));

            var row = Phone.Find("Amit Patil", "row");
            Phone.Select("Amit Patil");
            // Selecting a contact row clears the list's selection again, so SelectedItem reads
            // null.
            Assert.Null(Phone.Run(() => row.List.SelectedItem));
        }

        [Fact]
        public void NewerServerVersionOffersTheUpdate()
        {
            string old = Environment.GetEnvironmentVariable("MILEREN_ANDROIDCURRVER");
            // A server version far above the app's makes the update alert appear. The old value is
            // restored in finally even if an assertion fails.
            Environment.SetEnvironmentVariable("MILEREN_ANDROIDCURRVER", "99.1.0");
            try
            {
                Login("ravi", "ravi123");
                // The prompt is checked on the Start after the restart, and its message quotes the
                // server version.
                Phone.Quit();
                Start();
                var alert = Assert.IsType<AlertArguments>(Phone.Dialog);
                Assert.Equal("New Update", alert.Title);
                Assert.Contains("99.1.0", alert.Message);
                Phone.Answer(true);
                // Accepting opens the store listing, which shows up as an OpenUri log line.
                Assert.Contains(Phone.LogLines, l => l.StartsWith("[OpenUri] https://play.google.com/store/apps/details?id="));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MILEREN_ANDROIDCURRVER", old);
            }
        }

        [Fact]
        public void DownloadsListTheStockAndOpenBrochures()
        {
            Login("ravi", "ravi123");
            Phone.Tap("Downloads");
            Assert.Equal(new[] { "Available Stock", "Yarn Brochure", "Fabric Brochure" }, Texts("row").Select(r => r.Split(" | ")[0]));
            Phone.Select("Yarn Brochure");
            // The brochure opens through the local server's address, ending in the path that sync
            // stored in brochure_path.
            Assert.Contains(Phone.LogLines, l => l.StartsWith("[OpenUri] http://127.0.0.1:") && l.EndsWith("/brochures/yarn.pdf"));

            Phone.Select("Available Stock");
            Assert.Equal("AvailableStocksScreen", Title);
            // Each group header row is followed by its items, and several items of one group are
            // joined into a single row.
            Assert.Equal(new[] { "COMBED YARN", "30s Combed - 12000 kg | 40s Combed - 8000 kg", "COMPACT YARN", "40s Compact - 5500 kg",
                "FABRIC", "Poplin 58in - 20000 mtr" }, Texts("row"));

            // With no report time and a row of no stock type, the screen still opens.
            Phone.Back();
            // The table is emptied and given one row holding only a group and a description, which
            // leaves just the group header below.
            Phone.Run(() => { var db = App.GetDbInstance(); db.DeleteAll<AvailableStock>(); db.SaveItem(new AvailableStock { Item_group = "FABRIC", Item_descr = "Denim" }); });
            Phone.Select("Available Stock");
            Assert.Equal(new[] { "FABRIC" }, Texts("row"));

            // A user with the menu disabled gets no stock row.
            Phone.Back();
            // The two Backs leave the stock and downloads screens, reaching the dashboard where
            // the menu is available.
            Phone.Back();
            Menu("Logout");
            Phone.Answer(true);
            Phone.Type("Username", "guest");
            Phone.Type("Password", "guest123");
            Phone.Tap("Login");
            Phone.Tap("Downloads");
            Assert.Equal(new[] { "Yarn Brochure", "Fabric Brochure" }, Texts("row").Select(r => r.Split(" | ")[0]));
            Assert.Empty(Phone.Errors);
        }
    }
}
