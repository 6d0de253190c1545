/*
 * Drill-down tests of the report tiles. Each test opens a summary grouped by a filter, selects a
 * row to reach a per-customer screen and then a details screen. It checks that the totals on one
 * level match the row tapped on the level above. Cell, Field and Row read the current rows as
 * cells split on " | ", and parse numbers with the invariant culture. A row's values must be
 * captured before it is selected, because Rows always reads the screen now shown.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Mileren.Tests
{
    public class ReportTests : AppTest
    {
        string[] Rows => Phone.Items.Where(i => i.Kind == "row").Select(i => i.Text).ToArray();

        /// <summary>The row's cell at index (cells are joined by " | ").</summary>
        static decimal Cell(string row, int index) =>
            decimal.Parse(row.Split(" | ")[index], NumberStyles.Number, CultureInfo.InvariantCulture);

        /// <summary>A detail row's value after its label, e.g. "Pend. Qty:".</summary>
        static decimal Field(string row, string label) => Cell(row, Array.IndexOf(row.Split(" | "), label) + 1);

        /// <summary>
        /// Single requires exactly one row whose first cell is start, and throws on zero or several
        /// matches. The " | " suffix stops a short name from matching a longer one that begins with
        /// it.
        /// </summary>
        string Row(string start) => Rows.Single(r => r.StartsWith(start + " | "));

        /// <summary>Logs in as admin, opens the report tile and groups its summary by the filter.</summary>
        void OpenReport(string tile, string filter)
        {
            Login("admin", "admin123");
            Phone.Tap(tile);
            // Filter is pressed as a toolbar action, and Choose then picks the grouping from the
            // menu it opens.
            Phone.Press("Filter");
            Phone.Choose(filter);
        }

        [Fact]
        public void PendingOrdersDrillFromAgentToCustomerToOrderLines()
        {
            OpenReport("Pending Orders", "Agent");
            Assert.Equal("OrderSummaryScreen", Title);
            // After a search, a new filter still lists its own rows.
            Phone.Type("Search", "kir");
            // Sets the field back to empty, so the customer grouping below is read without a
            // search term.
            Phone.Type("kir", "");
            Phone.Press("Filter");
            Phone.Choose("Customer");
            Assert.Contains(Rows, r => r.StartsWith("Alpha Textiles | "));
            Phone.Press("Filter");
            Phone.Choose("Agent");
            Phone.Select("Ravi Kumar");
            Assert.Equal("OrderSummaryCustomerScreen", Title);
            // Captured before selecting: cell 1 is later compared with the detail row count, and
            // cell 2 with the sum of pending quantities.
            var customer = Row("Alpha Textiles");
            Phone.Select("Alpha Textiles");

            Assert.Equal("DetailsScreen", Title);
            Assert.Equal(Cell(customer, 1), Rows.Length);
            Assert.Equal(Cell(customer, 2), Rows.Sum(r => Field(r, "Pend. Qty:")));
            Assert.Contains(Rows, r => r.StartsWith("SO No.: | SO24001 | "));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void ReceivableAgeingDrillsFromAgentToCustomerToDocuments()
        {
            OpenReport("Receivable Ageing", "Agent");
            Phone.Select("Ravi Kumar");
            Assert.Equal("AgeingSummaryCustomerScreen", Title);
            var customer = Row("Alpha Textiles");
            Phone.Select("Alpha Textiles");

            Assert.Equal("AgeingDetailsScreen", Title);
            // The customer's cell 1 must equal the sum of the outstanding amounts of its
            // documents.
            Assert.Equal(Cell(customer, 1), Rows.Sum(r => Field(r, "OS Amt:")));
            Assert.Contains(Rows, r => r.StartsWith("Doc No.: | INV23090 | "));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void ReceivablesDueDrillFromDueDateToAgentToCustomerToDocuments()
        {
            OpenReport("Receivables Due", "Agent");
            // Rows[0] is the first due-date group, and its full row text is passed as the
            // selection.
            Phone.Select(Rows[0]);
            Assert.Equal("AgeingDueSummaryScreen", Title);
            var agent = Row("Ravi Kumar");
            Phone.Select("Ravi Kumar");
            Assert.Equal("AgeingSummaryCustomerScreen", Title);
            // The agent row's cell 1 must equal the sum of cell 1 across that agent's customers.
            Assert.Equal(Cell(agent, 1), Rows.Sum(r => Cell(r, 1)));

            Phone.Select("Bengal Fabrics");
            Assert.Equal("AgeingDetailsScreen", Title);
            Assert.Contains(Rows, r => r.StartsWith("Doc No.: | INV24003 | "));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void DispatchesDrillToLinesAndTheLotsQualityCertificate()
        {
            OpenReport("Dispatches", "Agent");
            var agent = Row("Ravi Kumar");
            Phone.Select("Ravi Kumar");
            Assert.Equal("DispatcheSummaryCustomerScreen", Title);
            // Cell 3 holds the quantity compared between the agent row and its customers.
            Assert.Equal(Cell(agent, 3), Rows.Sum(r => Cell(r, 3)));

            Phone.Select("Alpha Textiles");
            Assert.Equal("DispatcheDetailsScreen", Title);
            Assert.Contains(Rows, r => r.StartsWith("Inv. No.: | INV24001 | "));
            Phone.Tap("L24001");
            Assert.Equal("QualityCertificateScreen", Title);
            Assert.Contains("LOT NUMBER | L24001", Rows);
            Assert.Contains("Actual Count | 30.2", Rows);

            // A lot with no remark and no change date opens too.
            Phone.Back();
            Phone.Back();
            Phone.Back();
            Phone.Select("Kiran Patil");
            Phone.Select("Alpha Weaving Unit");
            Phone.Tap("L24002");
            Assert.Contains("LOT NUMBER | L24002", Rows);
            Assert.Empty(Phone.Errors);
        }

        [Theory]
        [InlineData("ravi", "ravi123", "Alpha Textiles,Alpha Weaving Unit,Bengal Fabrics,Delta Knits, Unit 2")]
        [InlineData("alpha", "alpha123", "Alpha Textiles,Alpha Weaving Unit")]
        public void SalesPersonAndCustomerTilesOpenTheirOwnCustomers(string user, string password, string customers)
        {
            Login(user, password);
            foreach (var (tile, screen) in new[] { ("Pending Orders", "OrderSummaryCustomerScreen"),
                ("Receivable Ageing", "AgeingSummaryCustomerScreen"), ("Receivables Due", "AgeingSummaryCustomerScreen"),
                ("Dispatches", "DispatcheSummaryCustomerScreen") })
            {
                Phone.Tap(tile);
                // Prefixing both sides with the tile name makes a failure show which tile was
                // open.
                Assert.Equal(tile + ": " + screen, tile + ": " + Title);
                Assert.Equal(tile + ": " + customers, tile + ": " + string.Join(",", Rows.Select(r => r.Split(" | ")[0])));
                // Back returns to the dashboard so that the next tile can be tapped.
                Phone.Back();
            }
            Assert.Empty(Phone.Errors);
        }
    }
}
