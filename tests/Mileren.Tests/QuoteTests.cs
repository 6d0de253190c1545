/*
 * End-to-end tests of the quote screens, driven through the Phone helper inherited from AppTest.
 * Each test logs in, fills the selection form, submits, and then reads the resulting screen as
 * text rows. ChooseProducts fills the ply, product-type and product pickers in a fixed order, and
 * the caller sets the remaining inputs afterwards. AssertShared presses Share and checks the file
 * named by the latest share log line. Rows is recomputed on every read, so it always reflects the
 * screen shown at that moment.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Mileren.Tests
{
    public class QuoteTests : AppTest
    {
        /// <summary>Ply 1, product type COMBED, products 30s and 40s (all from the synced cost list).</summary>
        void ChooseProducts(params string[] products)
        {
            Phone.Tap("Select Ply");
            Phone.Choose("1");
            Phone.Tap("Select Product Type");
            Phone.Choose("COMBED");
            Phone.Tap("Select Product");
            foreach (var product in products)
                Phone.Select(product);
            Phone.Tap("OK");
        }

        /// <summary>
        /// Text of every on-screen item whose kind is row, in screen order.
        /// </summary>
        string[] Rows => Phone.Items.Where(i => i.Kind == "row").Select(i => i.Text).ToArray();

        void AssertShared(string fileName)
        {
            Phone.Press("Share");
            // Takes the path after the 8-character "[Share] " prefix of the latest such log line.
            // Last throws if no share was logged, which fails the test.
            var path = Phone.LogLines.Last(l => l.StartsWith("[Share] ")).Substring(8);
            Assert.Equal(fileName, Path.GetFileName(path));
            Assert.True(File.Exists(path), path);
            // The slice [10..14] covers bytes 10 through 13, and they must match this fixed
            // four-byte sequence. A file shorter than 14 bytes makes the slice throw, which also
            // fails the test.
            Assert.Equal(new byte[] { 0xE2, 0xE3, 0xCF, 0xD3 }, File.ReadAllBytes(path)[10..14]);
        }

        [Fact]
        public void InstaquoteShowsPricesAndSharesPdf()
        {
            Login("admin", "admin123");
            Phone.Tap("Get Instaquote");
            ChooseProducts("30s", "40s");
            Phone.Tap("Pre Defined");
            Phone.Tap("Select Payment Term");
            Phone.Choose("ADVANCE");
            Phone.Type("Commission", "2");
            Phone.Tap("Submit");

            Assert.Equal("InstaQuoteDetailScreen", Title);
            Assert.Contains("Destination | EXMILL", Rows);
            Assert.Contains("30s | Rs. 273.87 per kg.", Rows);
            Assert.Contains("40s | Rs. 300.90 per kg.", Rows);
            AssertShared("InstaQuote.pdf");
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void InstaquoteUsdQuotesInDollarsWithExchangeRate()
        {
            Login("admin", "admin123");
            Phone.Tap("Get Instaquote");
            // A domestic port picked before the switch gives way to FOB.
            Phone.Tap("Pre Defined");
            Phone.Tap("EXMILL");
            Phone.Choose("MUMBAI");
            Phone.Tap("USD");
            // The radio texts mark the chosen option with (o) and the other with ( ), so these two
            // finds confirm the currency switched to USD.
            Assert.NotNull(Phone.Find("(o) USD", "radio"));
            Assert.NotNull(Phone.Find("( ) INR", "radio"));

            ChooseProducts("30s");
            Phone.Tap("Select Payment Term");
            Phone.Choose("LC AT SIGHT");
            Phone.Type("Commission", "2");
            Phone.Tap("Submit");

            Assert.Contains("Destination | FOB", Rows);
            // With USD chosen, the detail gains an exchange-rate row and the prices are given in
            // dollars.
            Assert.Contains("Exchange Rate $ 1 | Rs. 83.25", Rows);
            Assert.Contains("30s | $ 3.15 per kg.", Rows);
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void QaSpecificationPagesThroughProductsAndSharesPdf()
        {
            Login("admin", "admin123");
            Phone.Tap("QA Specification");
            ChooseProducts("30s", "40s");
            Phone.Tap("Get Specification");

            Assert.Equal("QaSpecificationDetailScreen", Title);
            Assert.Contains("Product | 30s", Rows);
            Assert.Contains("CSP | 2650", Rows);
            Phone.Tap("(next)");
            Assert.Contains("Product | 40s", Rows);
            Assert.NotNull(Phone.Find("2/2", "label"));
            // Paging stops at the ends: at 2/2 a further next keeps the second product, and pre
            // then returns to the first.
            Phone.Tap("(next)");
            Assert.Contains("Product | 40s", Rows);
            Phone.Tap("(pre)");
            Assert.Contains("Product | 30s", Rows);
            Assert.NotNull(Phone.Find("1/2", "label"));
            AssertShared("QA_Specification.pdf");
            Assert.Empty(Phone.Errors);
        }
    }
}
