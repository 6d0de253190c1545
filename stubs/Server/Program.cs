// Stands in for the company's hosted server that ApiManager posts to (BASE_URL, or env MILEREN_API_URL):
// a small HTTP server on 127.0.0.1 answering every endpoint the app calls, computed from its own seed data
// in data/ (see Store.cs) and the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Mileren.Server
{
    public static class Program
    {
        /// <summary>Port: first argument, else env MILEREN_SERVER_PORT, else 5080. Data folder: second argument, else the default.</summary>
        public static void Main(string[] args)
        {
            int port = int.TryParse(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("MILEREN_SERVER_PORT"), out int p) ? p : 5080;
            var app = ServerHost.Start(port, args.Skip(1).FirstOrDefault());
            Console.WriteLine("Mileren server listening on " + ServerHost.Url(app));
            app.WaitForShutdown();
        }
    }

    public static class ServerHost
    {
        /// <summary>
        /// Starts the server on http://127.0.0.1:{port} (0 picks a free port; see Url) with the seed data of dataDir
        /// (default: env MILEREN_SERVER_DATA, else data/ beside the assembly). Stop it with StopAsync / DisposeAsync.
        /// </summary>
        public static WebApplication Start(int port, string dataDir = null)
        {
            var store = new Store(dataDir ?? Environment.GetEnvironmentVariable("MILEREN_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data"));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0], ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            Map(app, store);
            app.Start();
            return app;
        }

        /// <summary>The address the server listens on, e.g. http://127.0.0.1:5080 (the actual port when started with 0).</summary>
        public static string Url(WebApplication app) => app.Urls.First().TrimEnd('/');

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(JsonOptions), "application/json");

        static JsonObject Data(int response, string key = null, string message = null)
        {
            var data = new JsonObject { ["response"] = response };
            if (key != null) data[key] = message;
            return new JsonObject { ["data"] = data };
        }

        static async Task<JsonNode> Body(HttpRequest req)
        {
            try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()); }
            catch (Exception) { return null; }
        }

        static string Str(JsonNode n) => n is JsonValue v ? v.ToString().Trim() : null;

        static string Host(HttpRequest req) => req.Scheme + "://" + req.Host;

        static IResult Error(string message) => Results.Text("cake-error: " + message, "text/plain", statusCode: 404);

        static void Map(WebApplication app, Store store)
        {
            // {"User":{username,password,...}} -> 101 + User, or 102 + error_message.
            app.MapPost("/users/mobile_login_1.json", async (HttpRequest req) =>
            {
                var u = (await Body(req))?["User"];
                var user = store.FindUser("username", Str(u?["username"]));
                if (user == null || user["password"] != (u?["password"]?.ToString() ?? ""))
                    return Json(Data(102, "error_message", "Invalid username or password."));
                if (user.GetValueOrDefault("IsActive") == "false")
                    return Json(Data(102, "error_message", "Your account is inactive. Please contact the admin."));
                var reply = Data(101, "success_message", "Login successful.");
                reply["data"]["User"] = Store.Json(user, skip: "password");
                return Json(reply);
            });

            // {"User":{username}} -> 101 for a known user, 102 otherwise.
            app.MapPost("/users/mobile_forgot_request_to_admin.json", async (HttpRequest req) =>
            {
                var user = store.FindUser("username", Str((await Body(req))?["User"]?["username"]));
                return Json(user == null ? Data(102, "error_message", "No user with this username.")
                    : Data(101, "success_message", "Your request has been sent to the admin. You will get your new password on " + user["email"] + "."));
            });

            // {"User":{id,password,confirm_password}} -> stores the password and clears the pending first login.
            app.MapPost("/users/mobile_first_login_change_password.json", async (HttpRequest req) =>
            {
                var u = (await Body(req))?["User"];
                var user = store.FindUser("id", Str(u?["id"]));
                string pass = u?["password"]?.ToString() ?? "";
                if (user == null) return Json(Data(102, "error_message", "Unknown user."));
                if (pass != (u?["confirm_password"]?.ToString() ?? "")) return Json(Data(102, "error_message", "Password and confirm password do not match."));
                if (pass.Trim().Length < 6) return Json(Data(102, "error_message", "Password should be minimum of 6 characters."));
                store.Update(user, "password", pass);
                store.Update(user, "is_first_login", "true");
                store.Update(user, "LastPasswordUpdateDate", DateTime.Today.ToString("yyyy-MM-dd"));
                return Json(Data(101, "success_message", "Password updated successfully."));
            });

            // SyncModel {date,action,type,user_id,offset,is_summery} -> {"data": SyncData} for that action.
            app.MapPost("/users/mobile_sync_1.json", async (HttpRequest req) =>
            {
                var body = await Body(req);
                var user = store.FindUser("id", Str(body?["user_id"]));
                if (user == null) return Json(Data(102, "error_message", "Unknown user."));
                string action = Str(body?["action"]);
                var reply = Data(101);
                var data = (JsonObject)reply["data"];
                JsonArray Zip(string kind, int syncType) => new JsonArray(new JsonObject
                {
                    ["url"] = Host(req) + "/files/" + Uri.EscapeDataString(user["id"]) + "/" + kind + ".zip",
                    ["syncType"] = syncType,
                });
                switch (action)
                {
                    case "5": case "MASTER_DATA":
                        data["Brochures"] = new JsonArray(store["Brochures"].Rows.Select(b =>
                        {
                            var o = Store.Json(b);
                            if (o["Url"]?.ToString().StartsWith("/") == true) o["Url"] = Host(req) + o["Url"];
                            return (JsonNode)o;
                        }).ToArray());
                        data["AndroidCurrVer"] = store.Setting("AndroidCurrVer", "1.0.0");
                        data["IOSCurrVer"] = store.Setting("IOSCurrVer", "1.0.0");
                        data["Availablestock"] = Store.JsonList(store["AvailableStock"].Rows);
                        data["Notification"] = Store.JsonList(store["Notification"].Rows.Where(n => user["ERP_Code"] != "" && n["ERP_Code"] == user["ERP_Code"]));
                        data["ZipFiles"] = Zip("master", 5);
                        break;
                    case "6": case "INSTA_QUOTE_DATA":
                        data["Freight"] = Store.JsonList(store["Freight"].Rows);
                        data["PaymentTerm"] = Store.JsonList(store["PaymentTerms"].Rows);
                        data["Cost"] = Store.JsonList(store["Costs"].Rows);
                        break;
                    case "2": case "ORDER": data["ZipFiles"] = Zip("orders", 2); break;
                    case "1": case "DISPATCHES": data["ZipFiles"] = Zip("dispatches", 1); break;
                    case "3": case "AGEING": data["ZipFiles"] = Zip("ageing", 3); break;
                    default: return Json(Data(102, "error_message", "Unknown sync action " + action + "."));
                }
                return Json(reply);
            });

            // The zips named by the sync, built on request: master (Customer, SalesPerson, ItemMaster; all rows),
            // orders / dispatches / ageing (OrderModel / Dispatches / Ageing; the user's rows, see Store.ForUser).
            app.MapGet("/files/{userId}/{kind}.zip", (string userId, string kind) =>
            {
                var user = store.FindUser("id", userId);
                if (user == null) return Results.NotFound();
                var tables = kind switch
                {
                    "master" => new[] { "Customer", "SalesPerson", "ItemMaster" },
                    "orders" => new[] { "OrderModel" },
                    "dispatches" => new[] { "Dispatches" },
                    "ageing" => new[] { "Ageing" },
                    _ => null,
                };
                if (tables == null) return Results.NotFound();
                return Results.File(Store.Zip(tables.Select(n => (store[n], kind == "master" ? store[n].Rows : store.ForUser(store[n], user)))),
                    "application/zip", kind + ".zip");
            });

            app.MapGet("/brochures/{name}.pdf", (string name) =>
            {
                var b = store["Brochures"].Rows.FirstOrDefault(r => r["Url"].EndsWith("/" + name + ".pdf", StringComparison.OrdinalIgnoreCase));
                if (b == null) return Results.NotFound();
                var items = store["ItemMaster"].Rows.Where(i => b["Name"].StartsWith(i["product_line"] == "FAB" ? "Fabric" : "Yarn", StringComparison.OrdinalIgnoreCase));
                return Results.File(Store.Pdf("Mileren Industries - " + b["Name"], items.Select(i => i["item_code"] + "  " + i["item_descr"])), "application/pdf");
            });

            // {"QuoteMaster":{quote_currency, ply, group_code, country_port, destination_type, custom_freight, ...}}
            // -> {"result":{"status":"Success","response":{"cal_result":{freight_destination, curr_rate, product_final_cost_usd}}}}
            app.MapPost("/quote_masters/mobile_add.json", async (HttpRequest req) =>
            {
                var q = (await Body(req))?["QuoteMaster"];
                var user = store.FindUser("id", Str(q?["user_id"]));
                string error = store.Quote(q, out var destination, out var prices, out _) ?? (user == null ? "Unknown user." : null);
                if (error != null) return Json(new JsonObject { ["result"] = new JsonObject { ["status"] = "Error", ["message"] = error } });
                var offer = new JsonObject();
                foreach (var (product, price) in prices) offer[product] = Store.Fmt(price);
                return Json(new JsonObject
                {
                    ["result"] = new JsonObject
                    {
                        ["status"] = "Success",
                        ["response"] = new JsonObject
                        {
                            ["cal_result"] = new JsonObject { ["freight_destination"] = destination, ["curr_rate"] = Store.Fmt(store.UsdRate), ["product_final_cost_usd"] = offer },
                        },
                    },
                });
            });

            // The quote request again -> the quote as a PDF.
            app.MapPost("/quote_masters/generate_instaquote_pdf.json", async (HttpRequest req) =>
            {
                string error = store.Quote((await Body(req))?["QuoteMaster"], out _, out _, out var lines);
                return error != null ? Error(error) : Results.File(Store.Pdf("Mileren Industries - Instaquote", lines), "application/pdf");
            });

            // {"QuoteMaster":{ply, group_code, products[]}} -> the products' QA specification as a PDF.
            app.MapPost("/quote_masters/generate_specification_pdf.json", async (HttpRequest req) =>
            {
                var q = (await Body(req))?["QuoteMaster"];
                string ply = Str(q?["ply"]), group = Str(q?["group_code"]);
                var products = (q?["products"] as JsonArray)?.Select(Str).ToList() ?? new List<string>();
                var lines = new List<string> { "Ply: " + ply, "Product Type: " + group };
                foreach (var product in products)
                {
                    var cost = store["Costs"].Rows.FirstOrDefault(r => r["ply"] == ply && r["group_code"] == group && r["count_code"] == product);
                    if (cost == null) return Error("Unknown product '" + product + "' for ply " + ply + " / " + group);
                    lines.Add("");
                    lines.Add("Product: " + product);
                    lines.AddRange(store["Costs"].Cols.Skip(10).Select(c => "  " + c + ": " + cost[c]));
                }
                return products.Count == 0 ? Error("No product given") : Results.File(Store.Pdf("Mileren Industries - QA Specification", lines), "application/pdf");
            });

            // {"lot_id": lotNo} -> the lot's QC results as a PDF.
            app.MapPost("/dispatches/lot_pdf.json", async (HttpRequest req) =>
            {
                string lot = Str((await Body(req))?["lot_id"]);
                var rows = store["LotNoModel"].Rows.Where(r => string.Equals(r["lot_no"], lot, StringComparison.OrdinalIgnoreCase)).ToList();
                if (rows.Count == 0) return Error("Unknown lot '" + lot + "'");
                var lines = new[] { "Lot No: " + rows[0]["lot_no"], "Item: " + rows[0]["item_code"], "Test date: " + Store.Val(rows[0]["test_date"]), "" }
                    .Concat(rows.Select(r => r["test_name"] + " / " + r["pname"] + ": " + r["pvalue"]))
                    .Concat(new[] { "", "Remarks: " + string.Join("; ", rows.Select(r => r["remark"]).Where(s => s != "")) });
                return Results.File(Store.Pdf("Mileren Industries - Quality Certificate", lines), "application/pdf");
            });

            // {"Lotqc":{"id":lotNo}} -> {"data":{"result":101,"response":[{"Lotqc":{...}}]}}, or result 102.
            app.MapPost("/dispatches/mobile_lotprint.json", async (HttpRequest req) =>
            {
                string lot = Str((await Body(req))?["Lotqc"]?["id"]);
                var rows = store["LotNoModel"].Rows.Where(r => string.Equals(r["lot_no"], lot, StringComparison.OrdinalIgnoreCase)).ToList();
                if (rows.Count == 0)
                    return Json(new JsonObject { ["data"] = new JsonObject { ["result"] = 102, ["error_message"] = "No quality results for lot '" + lot + "'." } });
                return Json(new JsonObject
                {
                    ["data"] = new JsonObject { ["result"] = 101, ["response"] = new JsonArray(rows.Select(r => (JsonNode)new JsonObject { ["Lotqc"] = Store.Json(r, true) }).ToArray()) },
                });
            });
        }
    }
}
