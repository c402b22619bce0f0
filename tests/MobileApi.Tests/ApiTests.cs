// Each job of MobileApi through HTTP, against the SQL Server stand-in and its seeded back store
// (stubs/start): property 1, POS 1, device TAB1, steward S1 (password 1234), an open order 1 on T2,
// a billed table T8, free tables T1, T3-T7 and T9.
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace MobileApi.Tests
{
    /// <summary>
    /// One WebApplicationFactory, and so one in-process MobileApi, serves every test here, and all
    /// tests share the seeded back store. Each test that writes therefore uses its own table (T1,
    /// T3, T4, T5, T6, and T7 moving to T9), while T2 is only read and T8 is only refused. Reusing
    /// a table would break exact expectations such as the single open order on T1.
    /// </summary>
    public class ApiTests : IClassFixture<WebApplicationFactory<Program>>
    {
        readonly HttpClient client;

        public ApiTests(WebApplicationFactory<Program> factory)
        {
            client = factory.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost/api/") });
        }

        async Task<JsonElement> Get(string url)
        {
            // GetStringAsync throws on a non-success status, so a failing endpoint fails the test
            // here rather than at an assertion.
            return JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;
        }

        async Task<JsonElement> Post(string url, object body)
        {
            // The body is parsed whatever the status, so JSON error answers can still be asserted
            // on; a body that isn't JSON throws in Parse.
            var response = await client.PostAsJsonAsync(url, body);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        static object Order(string tbl, params object[] items)
        {
            // Every order made by these helpers goes to property 1, POS 1, with cover 2 and S1 as
            // both steward and user.
            return new { propertyid = 1, pos = "1", tbl, cvr = "2", stw = "S1", uid = "S1", printflag = "N", item = items };
        }

        static object Item(int sn, string code, string qty, double rate, string tax)
        {
            // Quantity is sent as a string and rate as a number; tax structure and group codes are
            // strings.
            return new { SN = sn, itemcode = code, itemqty = qty, itemrate = rate, itemtaxstru = tax, groupcode = "1" };
        }

        async Task<string> SaveOrder(string tbl)
        {
            var t = await Post("SaveOrder", Order(tbl, Item(1, "1", "1", 200, "1")));
            Assert.Equal("true", t.GetProperty("status").GetString());
            // A successful SaveOrder answers the new order number in message, which later calls
            // use as KotNo and which GetKOTS then lists for the table.
            return t.GetProperty("message").GetString()!;
        }

        async Task<List<string>> Kots(string tbl)
        {
            // GetKOTS answers the table's open order numbers as strings; the list is empty once
            // the order is cancelled, billed or moved.
            return (await Get("GetKOTS?tbl=" + tbl + "&pos=1&propertyid=1")).EnumerateArray().Select(e => e.GetString()!).ToList();
        }

        async Task<string> TableStatus(string tbl)
        {
            var tables = await Get("GetTable?propertyid=1&poscode=1");
            // Single throws if the table is missing from GetTable or listed twice, which fails the
            // test.
            return tables.EnumerateArray().Single(t => t.GetProperty("table").GetString() == tbl).GetProperty("status").GetString()!;
        }

        [Fact]
        public async Task MastersAndSettings()
        {
            // These checks read fixed rows of the seeded masters by index, so they depend on each
            // endpoint keeping its row order.
            Assert.Equal("Staff Meal", (await Get("CompTypeApi?id=1"))[0].GetProperty("description").GetString());
            Assert.Equal("Sample Restaurant", await client.GetStringAsync("GetCompName?propertyid=1"));
            Assert.True((await Get("GetConfig")).GetProperty("viewOrderPopUp").GetBoolean());
            Assert.Equal("S1", (await Get("GetSteward?id=1"))[0].GetProperty("code").GetString());
            Assert.Equal("Restaurant", (await Get("PosApi?id=1&deviceid=TAB1"))[0].GetProperty("posdesc").GetString());
            Assert.Equal(3, (await Get("GetTaxCode")).GetArrayLength());
            Assert.Equal("VAT 18% Inclusive", (await Get("GetTaxStru"))[1].GetProperty("taxstruname").GetString());
            Assert.Equal(18, (await Get("GetTaxStrTrn"))[2].GetProperty("factor").GetInt32());
            Assert.Equal("Toppings", (await Get("GetVariantGroup"))[0].GetProperty("grp_Name").GetString());
            var variant = (await Get("GetVariant?propertyid=1&deviceid=TAB1"))[0];
            Assert.Equal(30, variant.GetProperty("rate").GetDouble());
            Assert.True(variant.GetProperty("qty").GetBoolean());
            var offer = (await Get("GetHappyHour?deviceid=TAB1"))[0];
            Assert.Equal(2, offer.GetProperty("billed_Qty").GetInt32());
            // Only the hour of fromtime is compared, so the date part of the seeded time doesn't
            // matter.
            Assert.Equal(17, offer.GetProperty("fromtime").GetDateTime().Hour);
        }

        [Fact]
        public async Task GetItemShowsRatesWithoutInclusiveTax()
        {
            var items = (await Get("GetItem?propertyid=1&deviceid=TAB1")).EnumerateArray().ToDictionary(i => i.GetProperty("itemname").GetString()!);
            // itemrate comes back as a string with two decimals, so it is compared as text.
            Assert.Equal("200.00", items["Paneer Tikka"].GetProperty("itemrate").GetString());
            Assert.Equal("100.00", items["Fresh Lime"].GetProperty("itemrate").GetString());
            Assert.Equal("True", items["Open Food"].GetProperty("openitem").GetString());
            // An unknown device gives an empty array, not an error status.
            Assert.Empty((await Get("GetItem?propertyid=1&deviceid=NONE")).EnumerateArray());
        }

        [Fact]
        public async Task TablesShowOpenAndBilledStatus()
        {
            Assert.Equal("O", await TableStatus("T2"));
            Assert.Equal("B", await TableStatus("T8"));
            var terrace = await Get("GetTableBySection?propertyid=1&poscode=1&section=Terrace");
            // The section filter must answer exactly T7, T8 and T9, in that order.
            Assert.Equal(new[] { "T7", "T8", "T9" }, terrace.EnumerateArray().Select(t => t.GetProperty("table").GetString()));
            Assert.Equal("B", terrace[1].GetProperty("status").GetString());
        }

        [Fact]
        public async Task OpenOrdersOfATable()
        {
            Assert.Equal(new[] { "1" }, await Kots("T2"));
            var pull = await Get("OrderPullApi?tbl=T2&pos=1&propertyid=1");
            Assert.Equal("Asha Rao", pull.GetProperty("guestname").GetString());
            Assert.Equal(2, pull.GetProperty("cvr").GetInt32());
            var names = (await Get("GetItemOrders?pos=1&tbl=T2&propertyid=1")).EnumerateArray().Select(i => i.GetProperty("name").GetString());
            // Order 1 on T2 holds two items, and GetItemOrders lists them in this order.
            Assert.Equal(new[] { "Paneer Tikka", "Open Food" }, names);
            var lines = await Get("GetTableOrders?pos=1&tbl=T2&propertyid=1");
            Assert.Equal("Chef Special", lines[1].GetProperty("itemname").GetString());
            Assert.Equal("400.00", lines[0].GetProperty("itemamt").GetString());
        }

        [Fact]
        public async Task GetKotDetailTotalsDiscountAndTaxes()
        {
            var bill = await Get("GetKotDetail?propertyid=1&poscode=1&tbl=T2&KotNo=1");
            // subTotal, discount, taxes and total all come back as two-decimal strings for the
            // seeded order 1 on T2.
            Assert.Equal("500.00", bill.GetProperty("subTotal").GetString());
            Assert.Equal("40.00", bill.GetProperty("discount").GetString());
            Assert.Equal("55.20", bill.GetProperty("taxes").GetString());
            Assert.Equal("515.00", bill.GetProperty("total").GetString());
            Assert.Equal("Chef Special", bill.GetProperty("item")[1].GetProperty("itemname").GetString());
        }

        [Fact]
        public async Task LoginChecksDeviceAndPassword()
        {
            Assert.Equal("OK", (await Get("LoginApi?propertyid=1&uid=S1&pwd=1234&deviceid=TAB1")).GetProperty("status").GetString());
            Assert.Equal("1#0", (await Get("LoginApi?propertyid=1&uid=S1&pwd=1234&deviceid=TAB1")).GetProperty("token").GetString());
            // Each failed login is reported in status with a success HTTP answer; otherwise Get
            // would throw.
            Assert.Equal("Incorrect Password", (await Get("LoginApi?propertyid=1&uid=S1&pwd=4321&deviceid=TAB1")).GetProperty("status").GetString());
            Assert.Equal("Incorrect User ID", (await Get("LoginApi?propertyid=1&uid=X9&pwd=1234&deviceid=TAB1")).GetProperty("status").GetString());
            Assert.Equal("Device Not Found", (await Get("LoginApi?propertyid=1&uid=S1&pwd=1234&deviceid=TAB9")).GetProperty("status").GetString());
            Assert.Equal("Device Not Found", (await Get("LoginApi?propertyid=1&uid=S1&pwd=1234&deviceid=TAB9")).GetProperty("status").GetString());
        }

        [Fact]
        public async Task SaveOrderOpensAnOrderOnTheTable()
        {
            var item = new { SN = 1, itemcode = "1", itemqty = "1", itemrate = 200.0, itemtaxstru = "1", groupcode = "1",
                itemgroups = new[] { new { groupcode = "1", variants = new[] { new { variantcode = "1", rate = "30", Qty = "1" } } } } };
            var open = new { SN = 2, itemcode = "3", itemqty = "1", itemrate = 50.0, itemtaxstru = "1", groupcode = "1", Extra1 = "Soup" };
            var t = await Post("SaveOrder", Order("T1", item, open));
            Assert.Equal("true", t.GetProperty("status").GetString());
            // T1 must end with exactly one open order, the one SaveOrder just reported.
            Assert.Equal(new[] { t.GetProperty("message").GetString() }, await Kots("T1"));
            Assert.Equal("O", await TableStatus("T1"));
            var lines = await Get("GetTableOrders?pos=1&tbl=T1&propertyid=1");
            Assert.Equal("Soup", lines[1].GetProperty("itemname").GetString());
        }

        [Fact]
        public async Task OrderOnABilledTableIsRefused()
        {
            string conn = MobileApi.Model.global.connectionString;
            // With a pool of one connection and a three-second timeout, the second SaveOrder in
            // the loop can only connect if the first returned its connection to the pool. The
            // static string is restored in finally so later tests get the normal pool.
            MobileApi.Model.global.connectionString = conn + ";Max Pool Size=1;Connect Timeout=3";
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    var t = await Post("SaveOrder", Order("T8", Item(1, "1", "1", 200, "1")));
                    // The refusal is an answer with status "false" and a message containing
                    // "billed", not an HTTP error.
                    Assert.Equal("false", t.GetProperty("status").GetString());
                    Assert.Contains("billed", t.GetProperty("message").GetString());
                }
            }
            finally
            {
                MobileApi.Model.global.connectionString = conn;
            }
        }

        [Fact]
        public async Task KotModifyReplacesTheOrderItems()
        {
            string ord = await SaveOrder("T3");
            // The KOT detail is read back as a dictionary so KOTModify gets every field as it
            // came, with orderno, uid and the item list then overwritten.
            var kot = JsonSerializer.Deserialize<Dictionary<string, object>>((await Get("GetKotDetail?propertyid=1&poscode=1&tbl=T3&KotNo=" + ord)).GetRawText())!;
            kot["orderno"] = ord;
            kot["uid"] = "S1";
            kot["item"] = new[] { new { SN = 1, itemcode = "1", itemname = "Paneer Tikka", itemqty = "3", itemrate = 200.0, itemtaxstru = "1", groupcode = "1", itemdisc = "0", itemtype = "I" } };
            var t = await Post("KOTModify", kot);
            Assert.Equal("OK", t.GetProperty("status").GetString());
            // 3 × 200 gives 600.00; had the old line of 1 × 200 been kept beside the new one, the
            // sub total would be 800.00.
            Assert.Equal("600.00", (await Get("GetKotDetail?propertyid=1&poscode=1&tbl=T3&KotNo=" + ord)).GetProperty("subTotal").GetString());
        }

        [Fact]
        public async Task KotCancelClosesTheOrderOrAnswersItsError()
        {
            string ord = await SaveOrder("T4");
            var cancel = new { propertyid = 1, pos = "1", tbl = "T4", orderno = ord, uid = "S1", orderremark = "guest left" };
            Assert.Equal("OK", (await Post("KotCancel", cancel)).GetProperty("status").GetString());
            Assert.Empty(await Kots("T4"));
            // Cancelling the same order again must fail, since T4 now has no open order.
            var again = await Post("KotCancel", cancel);
            Assert.Equal("Error", again.GetProperty("status").GetString());
            Assert.Contains("No open order", again.GetProperty("message").GetString());
        }

        [Fact]
        public async Task SaveBillBillsTheTable()
        {
            string ord = await SaveOrder("T5");
            var bill = new { propertyid = 1, pos = "1", tbl = "T5", cvr = "2", stw = "S1", uid = "S1",
                item = new[] { new { SN = 1, orderno = ord, itemcode = "1", itemname = "Paneer Tikka", itemqty = "1", itemrate = 200.0, itemtaxstru = "1", groupcode = "1", itemdisc = "0", itemtype = "I" } } };
            var t = await Post("SaveBill", bill);
            Assert.Equal("OK", t.GetProperty("status").GetString());
            // The regex is anchored at both ends and requires the trailing comma, so any change to
            // the message's wording fails this test.
            Assert.Matches(@"^Bill Saved With Bill No\.: \d+,$", t.GetProperty("message").GetString());
            Assert.Equal("B", await TableStatus("T5"));
            // After billing, T5 shows status B and no open orders.
            Assert.Empty(await Kots("T5"));
        }

        [Fact]
        public async Task OrderBillSavesAndPrintsTheBill()
        {
            // One call orders item 2 (2 × 100, tax structure 2), bills it and prints it; message
            // must read "Bill n Printed".
            var t = await Post("OrderBill", Order("T6", Item(1, "2", "2", 100, "2")));
            Assert.Equal("true", t.GetProperty("status").GetString());
            var billNo = System.Text.RegularExpressions.Regex.Match(t.GetProperty("message").GetString()!, @"^Bill (\d+) Printed$").Groups[1].Value;
            // BillPrinter.Folder is the same static field the app writes with, as both run in one
            // process, and PrintBill names the file pos_billNo, here 1_n.txt.
            string text = File.ReadAllText(Path.Combine(MobileApi.Model.BillPrinter.Folder, "1_" + billNo + ".txt"));
            // Traced through PrintBill: 2 × 100 is 200, 18% VAT on it is 36.00, and 200 + 36.00
            // gives a total of 236.00.
            Assert.Contains("Fresh Lime  2 x 100.00  200.00", text);
            Assert.Contains("VAT 18%: 36.00", text);
            Assert.Contains("Total: 236.00", text);
            Assert.Equal("B", await TableStatus("T6"));
        }

        [Fact]
        public async Task TableTransferMovesTheOrders()
        {
            string ord = await SaveOrder("T7");
            // With OrderNumber left empty, the test expects T7's only order to end up on T9.
            var move = new { SourceTable = "T7", DestinationTable = "T9", OrderNumber = "", posid = "1", userid = "S1", PropertyID = "1" };
            var response = await client.PostAsJsonAsync("TableTransfer", move);
            Assert.True(response.IsSuccessStatusCode);
            Assert.Empty(await Kots("T7"));
            Assert.Equal(new[] { ord }, await Kots("T9"));
            // Repeating the same move, with no order left on T7, answers status 500.
            Assert.Equal(500, (int)(await client.PostAsJsonAsync("TableTransfer", move)).StatusCode);
            // A body with only SourceTable answers status 400.
            Assert.Equal(400, (int)(await client.PostAsJsonAsync("TableTransfer", new { SourceTable = "T7" })).StatusCode);
        }

        [Fact]
        public async Task SaveGuestInsertsANewPhoneAndUpdatesAKnownOne()
        {
            var added = await client.PostAsJsonAsync("SaveGuest", new { Phone = "9800000077", Name = "Ravi", PropertyId = "1" });
            // SaveGuest answers the guest's id as plain text, not JSON.
            string id = await added.Content.ReadAsStringAsync();
            Assert.True(int.Parse(id) > 1);
            var known = await client.PostAsJsonAsync("SaveGuest", new { Phone = "9800000077", Name = "Ravi K", PropertyId = "1" });
            // A phone already saved keeps its id: the second call with a new name answers the same
            // id.
            Assert.Equal(id, await known.Content.ReadAsStringAsync());
        }
    }
}
