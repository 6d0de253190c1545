// Stands in for the company's server (see Program.cs): its seed data, the CSV/zip files the sync hands out,
// the Instaquote price calculation and the small PDFs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Mileren.Server
{
    /// <summary>One seed file: the header (the app model's property names) and its rows by column name.</summary>
    public class Table
    {
        public string Name;
        public string[] Cols = new string[0];
        public List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
    }

    /// <summary>
    /// The seed data of one server instance, loaded from data/*.csv and data/app.json. A cell "@N" is a date N days
    /// from today (yyyy-MM-dd), "@NT" a time N days from now (yyyy-MM-ddTHH:mm:ss), worked out when sent.
    /// Changes (passwords, first login) live in memory only.
    /// </summary>
    public class Store
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly Dictionary<string, Table> _Tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        public readonly string DataDir;

        public Store(string dataDir)
        {
            DataDir = dataDir;
            foreach (var file in Directory.GetFiles(dataDir, "*.csv"))
            {
                var lines = ParseCsv(File.ReadAllText(file));
                var t = new Table { Name = Path.GetFileNameWithoutExtension(file), Cols = lines.Count > 0 ? lines[0] : new string[0] };
                foreach (var line in lines.Skip(1))
                {
                    t.Rows.Add(t.Cols.Select((c, i) => (c, v: i < line.Length ? line[i] : "")).ToDictionary(x => x.c, x => x.v));
                }
                _Tables[t.Name] = t;
            }
        }

        public Table this[string name] => _Tables.TryGetValue(name, out var t) ? t : new Table { Name = name };

        /// <summary>A setting from app.json (re-read each time), overridden by env MILEREN_&lt;KEY&gt; (e.g. MILEREN_ANDROIDCURRVER).</summary>
        public string Setting(string key, string fallback)
        {
            var env = Environment.GetEnvironmentVariable("MILEREN_" + key.ToUpperInvariant());
            if (!string.IsNullOrEmpty(env)) return env;
            var path = Path.Combine(DataDir, "app.json");
            var node = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))?[key] : null;
            return node?.ToString() ?? fallback;
        }

        public decimal UsdRate => Num(Setting("usd_rate", "83.25"));

        #region Users

        public Dictionary<string, string> FindUser(string key, string value)
        {
            lock (this) return this["User"].Rows.FirstOrDefault(u => string.Equals(u[key], value?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public void Update(Dictionary<string, string> row, string key, string value)
        {
            lock (this) row[key] = value;
        }

        #endregion

        #region Values, rows, CSV, zip

        public static decimal Num(string s) => decimal.TryParse(s, NumberStyles.Float, Inv, out var d) ? d : 0m;

        public static string Fmt(decimal d) => Math.Round(d, 2, MidpointRounding.AwayFromZero).ToString("0.00", Inv);

        /// <summary>Resolves the "@N" / "@NT" date cells; other values pass unchanged.</summary>
        public static string Val(string s)
        {
            if (s == null || s.Length < 2 || s[0] != '@') return s;
            bool time = s.EndsWith("T");
            if (!int.TryParse(time ? s.Substring(1, s.Length - 2) : s.Substring(1), NumberStyles.AllowLeadingSign, Inv, out int days)) return s;
            return time ? DateTime.Now.AddMinutes(-1).AddDays(days).ToString("yyyy-MM-ddTHH:mm:ss", Inv)
                        : DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", Inv);
        }

        /// <summary>A row as JSON: "true"/"false" become booleans, User.Type a number, the rest strings (empty ones null when asked).</summary>
        public static JsonObject Json(Dictionary<string, string> row, bool emptyAsNull = false, string skip = null)
        {
            var o = new JsonObject();
            foreach (var kv in row.Where(kv => kv.Key != skip))
            {
                var v = Val(kv.Value);
                o[kv.Key] = emptyAsNull && v == "" ? null : v == "true" || v == "false" ? JsonValue.Create(v == "true")
                    : kv.Key == "Type" && int.TryParse(v, out int n) ? JsonValue.Create(n) : JsonValue.Create(v);
            }
            return o;
        }

        public static JsonArray JsonList(IEnumerable<Dictionary<string, string>> rows) => new JsonArray(rows.Select(r => (JsonNode)Json(r)).ToArray());

        /// <summary>RFC 4180 CSV: the table's header, then the rows, CRLF line ends.</summary>
        public static string Csv(Table t, IEnumerable<Dictionary<string, string>> rows)
        {
            var sb = new StringBuilder();
            foreach (var cells in new[] { t.Cols }.Concat(rows.Select(r => t.Cols.Select(c => Val(r[c])).ToArray())))
            {
                sb.Append(string.Join(",", cells.Select(v => v.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v))).Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>A zip with one "&lt;Table&gt;.csv" entry per given table and its rows.</summary>
        public static byte[] Zip(IEnumerable<(Table table, IEnumerable<Dictionary<string, string>> rows)> parts)
        {
            using var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (var (table, rows) in parts)
                {
                    using var w = new StreamWriter(zip.CreateEntry(table.Name + ".csv").Open(), new UTF8Encoding(false));
                    w.Write(Csv(table, rows));
                }
            }
            return ms.ToArray();
        }

        static List<string[]> ParseCsv(string text)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    if (c != '"') sb.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { sb.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(sb.ToString()); sb.Clear(); }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(sb.ToString()); sb.Clear();
                    if (row.Count > 1 || row[0] != "") rows.Add(row.ToArray());
                    row = new List<string>();
                }
                else sb.Append(c);
            }
            return rows;
        }

        #endregion

        #region Role filter

        /// <summary>
        /// The report rows (orders, dispatches, ageing) a user may see: ADMIN all; MARKETING_HEAD their product line;
        /// SALES_PERSON / SALES_PERSON1 / SALES_PERSON2 the rows whose sales_pers / sales_pers_1 / sales_pers_2 is a
        /// sales person of their group (SalesPerson.group_code == their ERP code); CUSTOMER the rows of the customers
        /// of their group (Customer.group_code == their ERP code); NON_ERP none.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> ForUser(Table t, Dictionary<string, string> user)
        {
            string erp = user["ERP_Code"];
            HashSet<string> Group(string table, string code) =>
                this[table].Rows.Where(r => r["group_code"] == erp).Select(r => r[code]).Append(erp).ToHashSet();
            switch (user["Type"])
            {
                case "0": return t.Rows;
                case "1": return t.Rows.Where(r => r["product_line"] == user["ProductLine"]);
                case "2": { var g = Group("SalesPerson", "sales_pers"); return t.Rows.Where(r => g.Contains(r["sales_pers"])); }
                case "4": { var g = Group("SalesPerson", "sales_pers"); return t.Rows.Where(r => g.Contains(r["sales_pers_1"])); }
                case "5": { var g = Group("SalesPerson", "sales_pers"); return t.Rows.Where(r => g.Contains(r["sales_pers_2"])); }
                case "3": { var g = Group("Customer", "cust_code"); return t.Rows.Where(r => g.Contains(r["cust_code"])); }
                default: return Enumerable.Empty<Dictionary<string, string>>();
            }
        }

        #endregion

        #region Instaquote

        /// <summary>
        /// Prices a QuoteMaster request, per product and kg, in INR (quote_currency DOM) or USD (EXP):
        /// base = Dom_rate_per_kg (DOM) or rate_per_kg less dbk_perc drawback, divided by the USD rate (EXP);
        /// freight = custom_freight (per kg, quote currency) when destination_type is "custom", else the chosen
        /// Freight row's rate_per_cont (in its fm currency) over Dom_kg_per_cont / kg_per_cont, 0 for EXMILL / FOB;
        /// then interest int_perc % a year for the payment term's term_days, plus its term_perc %, then commission %.
        /// Returns the error text, or null with the destination and the prices by product.
        /// </summary>
        public string Quote(JsonNode q, out string destination, out List<(string product, decimal price)> prices, out List<string> lines)
        {
            destination = null; prices = new List<(string, decimal)>(); lines = new List<string>();
            if (q == null) return "QuoteMaster missing";
            string S(string k) => q[k] is JsonValue v ? v.ToString().Trim() : "";
            bool exp = S("quote_currency") == "EXP";
            string cur = exp ? "EXP" : "DOM";
            decimal usd = UsdRate;
            var term = this["PaymentTerms"].Rows.FirstOrDefault(r => r["dom_exp"] == cur && r["pay_term"] == S("payment_terms"));
            if (term == null) return "Unknown payment term '" + S("payment_terms") + "' for " + cur;
            decimal commission = Num(S("commission"));
            if (commission < 0 || commission > 100) return "Commission must be between 0 and 100";

            bool custom = S("destination_type") == "custom";
            Dictionary<string, string> freight = null;
            if (custom)
            {
                destination = S("custom_destination") == "" ? "Custom" : S("custom_destination");
            }
            else
            {
                var parts = S("country_port").Split(" - ", 2);
                string country = parts.Length == 2 ? parts[0].Trim() : null, port = parts[parts.Length - 1].Trim();
                if (port == "" || port == "EXMILL" || port == "FOB" || country == "FOB") destination = exp ? "FOB" : "EXMILL";
                else
                {
                    freight = this["Freight"].Rows.FirstOrDefault(r => r["port"] == port && r["country"] == country);
                    if (freight == null) return "Unknown destination '" + S("country_port") + "'";
                    destination = freight["country"] == "INDIA" ? freight["port"] : freight["country"] + " - " + freight["port"];
                }
            }

            var products = (q["products"] as JsonArray)?.Select(p => p?.ToString().Trim()).Where(p => !string.IsNullOrEmpty(p)).ToList() ?? new List<string>();
            if (products.Count == 0) return "No product selected";
            foreach (var product in products)
            {
                var cost = this["Costs"].Rows.FirstOrDefault(r => r["ply"] == S("ply") && r["group_code"] == S("group_code") && r["count_code"] == product);
                if (cost == null) return "Unknown product '" + product + "' for ply " + S("ply") + " / " + S("group_code");
                decimal price = exp ? Num(cost["rate_per_kg"]) * (1 - Num(cost["dbk_perc"]) / 100) / usd : Num(cost["Dom_rate_per_kg"]);
                decimal kgPerCont = Num(exp ? cost["kg_per_cont"] : cost["Dom_kg_per_cont"]);
                decimal perKg = custom ? Num(S("custom_freight"))
                    : freight == null || kgPerCont <= 0 ? 0
                    : Num(freight["rate_per_cont"]) / kgPerCont * (freight["fm"] == "USD" ? (exp ? 1 : usd) : (exp ? 1 / usd : 1));
                price += perKg;
                price += price * Num(cost["int_perc"]) / 100 * Num(term["term_days"]) / 365 + price * Num(term["term_perc"]) / 100;
                price *= 1 + commission / 100;
                prices.Add((product, Math.Round(price, 2, MidpointRounding.AwayFromZero)));
            }

            string sym = exp ? "USD " : "INR ";
            lines.AddRange(new[] {
                "Date: " + DateTime.Today.ToString("yyyy-MM-dd"),
                "Application: " + S("application_type"), "Ply: " + S("ply"), "Product Type: " + S("group_code"),
                "Destination: " + destination, "Payment Terms: " + S("payment_terms"), "Commission: " + Fmt(commission) + " %",
                exp ? "Exchange Rate: USD 1 = INR " + Fmt(usd) : "Currency: INR", "", "Product / Our Offer (per kg)" });
            lines.AddRange(prices.Select(p => p.product + ": " + sym + Fmt(p.price)));
            return null;
        }

        #endregion

        #region PDF

        /// <summary>A small valid PDF, with the binary marker line after the header as real ones have, showing the title and the lines, 48 lines a page.</summary>
        public static byte[] Pdf(string title, IEnumerable<string> lines)
        {
            string Esc(string s) => new string((s ?? "").Select(c => c < 32 || c > 126 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var pages = lines.Select((l, i) => (l, i)).GroupBy(x => x.i / 48, x => x.l).Select(g => g.ToList()).DefaultIfEmpty(new List<string>()).ToList();
            var objs = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            for (int i = 0; i < pages.Count; i++)
            {
                var text = "BT /F1 16 Tf 50 790 Td 16 TL (" + Esc(title) + ") Tj /F1 11 Tf 0 -30 Td 15 TL "
                    + string.Concat(pages[i].Select(l => "(" + Esc(l) + ") Tj T* ")) + "ET";
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objs.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
            }
            var sb = new StringBuilder("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(sb.Length);
                sb.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = sb.Length;
            sb.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offsets) sb.Append(o.ToString("D10")).Append(" 00000 n \n");
            sb.Append("trailer\n<< /Size ").Append(objs.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.Latin1.GetBytes(sb.ToString());
        }

        #endregion
    }
}
