/*
 * Calls the report table classes directly, with a logged-in user's session, to check the summary
 * totals, dropdown lists and drill-downs behind the report screens. Tables pairs each table's
 * summary and dropdown methods with the field holding its amount, so every check loops over order,
 * ageing and dispatch data alike. Session reads the database, user type and product line from app
 * properties. Show renders summary rows as name-and-amount text, so a whole result compares as one
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mileren.Database;
using Mileren.Database.Tables;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;
using Xunit;
using F = Mileren.Enums.ReportFilterType;

namespace Mileren.Tests
{
    /// <summary>The report tables' role branches, filters and due-date stages, on the data a real sync brought.</summary>
    public class TableRuleTests : AppTest
    {
        /// <summary>
        /// Mirrors the shared signature of the PrepareSummaryData methods, so they can be stored
        /// side by side in Tables.
        /// </summary>
        delegate IEnumerable<SummaryModel> Summary(DatabaseClass d, UserType u, F f, string l, NameValueModel c, bool i, SummaryModel s);

        /// <summary>
        /// Each entry holds a label used both as the expected-results key and in failure text, then
        /// the summary and dropdown methods. Last comes the selector for the amount that table
        /// totals.
        /// </summary>
        static readonly (string Name, Summary Summary, Func<DatabaseClass, UserType, F, string, IEnumerable<NameValueModel>> Dropdown, Func<SummaryModel, double> Amount)[] Tables =
        {
            ("Order", OrderTable.PrepareSummaryData, OrderTable.GetDropdownData, s => s.OrdQty),
            ("Ageing", AgeingTable.PrepareSummaryData, AgeingTable.GetDropdownData, s => s.AgeingAmt),
            ("Dispatches", DispatchesTable.PrepareSummaryData, DispatchesTable.GetDropdownData, s => s.DispQty),
        };

        /// <summary>The user's session as the report view models read it.</summary>
        (DatabaseClass, UserType, string) Session() => Phone.Run(() => (App.GetDbInstance(),
            (UserType)(int)Phone.App.Properties["user_type"], Phone.App.Properties["product_line"] as string));

        /// <summary>
        /// For example, rows A with 10000 and B with 4000 render as "A 10000, B 4000", in the order
        /// the table returns them.
        /// </summary>
        static string Show(IEnumerable<SummaryModel> rows, Func<SummaryModel, double> amount) => string.Join(", ", rows.Select(r => r.Name + " " + amount(r)));

        /// <summary>A marketing head drills from a sales person's row; sales staff open their group's customers from the
        /// dashboard (every code their ERP code). Either way the customers add up to what was tapped.</summary>
        [Theory]
        [InlineData("mhead", "mhead123")]
        [InlineData("meena", "meena123")]
        [InlineData("john", "john123")]
        public void EachRolesCustomerListCoversWhatWasTapped(string user, string password)
        {
            Login(user, password);
            var (db, type, line) = Session();
            string erp = Phone.Run(() => Phone.App.Properties["erp_code"] as string);
            foreach (var t in Tables)
            {
                // Runs the table's summary for filter f with no filter value, drilling from row
                // when drill is true.
                List<SummaryModel> Get(F f, bool drill, SummaryModel row) => Phone.Run(() => t.Summary(db, type, f, line, null, drill, row).ToList());
                var byCustomer = Get(F.Customer, false, null);
                Assert.NotEmpty(byCustomer);
                // For all three roles the product dropdown returns null.
                Assert.Null(Phone.Run(() => t.Dropdown(db, type, F.Product, line)));
                if (type != UserType.MARKETING_HEAD)
                {
                    // For sales staff the drill row carries the user's erp code in every
                    // sales-person and customer field. Drilling from it must give the same rows
                    // and amounts as the plain customer summary.
                    var me = new SummaryModel { SalesPerson = erp, SalesPerson1 = erp, SalesPerson2 = erp, CustomerCode = erp, FilterType = F.Customer };
                    Assert.Equal(Show(byCustomer, t.Amount), Show(Get(F.Customer, true, me), t.Amount));
                    continue;
                }
                var rows = Get(F.Agent, false, null);
                // The agent rows must total the same as the customer rows, and each agent row,
                // drilled with its filter type set to Agent, must equal the sum of its customers.
                Assert.Equal(byCustomer.Sum(t.Amount), rows.Sum(t.Amount));
                foreach (var row in rows)
                {
                    row.FilterType = F.Agent;
                    // Prefixing the table and row names puts the failing row into the assertion
                    // message.
                    Assert.Equal(t.Name + " " + row.Name + " " + t.Amount(row), t.Name + " " + row.Name + " " + Get(F.Agent, true, row).Sum(t.Amount));
                }
            }
        }

        [Fact]
        public void ProductCityAndSalesPerson2FiltersNarrowTheSummary()
        {
            Login("admin", "admin123");
            var (db, type, line) = Session();
            // Per table: product FAB, city Mumbai, sales person 2 S202 (seed data).
            var expected = new Dictionary<string, string[]>
            {
                ["Order"] = new[] { "Ravi Kumar 10000", "Ravi Kumar 7000", "Kiran Patil 18000, Ravi Kumar 4000" },
                ["Ageing"] = new[] { "Ravi Kumar 1513500", "Ravi Kumar 1050000", "Kiran Patil 330200, Ravi Kumar 600000" },
                ["Dispatches"] = new[] { "Ravi Kumar 6000", "Ravi Kumar 2000", "Kiran Patil 3650" },
            };
            foreach (var t in Tables)
            {
                string List(F f) => string.Join(",", Phone.Run(() => t.Dropdown(db, type, f, line)).Select(n => n.Name));
                string Filtered(F f, string id, string name) => Show(Phone.Run(() => t.Summary(db, type, f, line, new NameValueModel { Id = id, Name = name }, false, null).ToList()), t.Amount);

                Assert.Equal("FAB,YARN", List(F.Product));
                Assert.Equal("Kolkata,Mumbai,Surat,Tiruppur", List(F.City));
                Assert.Contains("Priya Nair", List(F.SalesPerson2));
                // Each filter value is passed as an Id plus a display name. The three results are
                // compared in the order product, city, sales person 2.
                Assert.Equal(expected[t.Name], new[] { Filtered(F.Product, "1", "FAB"), Filtered(F.City, "C001", "Mumbai"), Filtered(F.SalesPerson2, "S202", "Priya Nair") });
                // The drill-down keeps the filter its row was built under.
                var row = new SummaryModel { SalesPerson = "S001", FilterType = F.City, City = "Mumbai" };
                // Drilling from sales person S001's city row lists customers instead. The expected
                // text is the city result with the customer's name swapped in, because the amounts
                // are equal.
                Assert.Equal(expected[t.Name][1].Replace("Ravi Kumar", "Alpha Textiles"), Show(Phone.Run(() => t.Summary(db, type, F.City, line, null, true, row).ToList()), t.Amount));
            }
        }

        [Fact]
        public void ReceivablesDueGroupOverdueUnderTodayThenDrillByDate()
        {
            Login("admin", "admin123");
            var (db, type, line) = Session();
            // today is parsed back and shifted ten days, then formatted the same way the due
            // summary shows its dates.
            string today = UtilsFunctions.GetCurrentDate(), in10 = DateTime.Parse(today).AddDays(10).ToString("yyyy-MM-dd");
            // Drill builds a due-date row for the given date and optional sales person and runs
            // the ageing summary drilled from it. isCustomer false lists agents, and true lists
            // customers.
            string Drill(bool isCustomer, string date, string salesPerson = null) => Show(Phone.Run(() => AgeingTable.PrepareSummaryData(db, type, F.Agent, line, null,
                isCustomer, new SummaryModel { SalesPerson = salesPerson, DueDate = date, FilterType = F.Agent }).ToList()), a => a.AgeingAmt);

            // The STAGE_1 summary starts with today's row and then the date ten days out, and
            // StartsWith allows later rows. Today's 1808500 equals 125000 + 320000 + 1363500 from
            // the agent drill below.
            Assert.StartsWith(today + " 1808500, " + in10 + " 10200, ", Show(Phone.Run(() => AgeingTable.PrepareReceivableDueSummaryData(db, type, F.Agent, line, null,
                today, new SummaryModel { ReceivableDueStatus = ReceivableDueStatus.STAGE_1 }).ToList()), a => a.AgeingAmt));
            // Today's row holds everything due up to today; any other date only that date.
            Assert.Equal("Anil Shah 125000, Kiran Patil 320000, Ravi Kumar 1363500", Drill(false, today));
            Assert.Equal("Kiran Patil 10200", Drill(false, in10));
            // S001's customers at today add up to 450000 + 913500 = 1363500, the same amount that
            // agent shows in the line above.
            Assert.Equal("Alpha Textiles 450000, Bengal Fabrics 913500", Drill(true, today, "S001"));
        }
    }
}
