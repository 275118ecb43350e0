using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using ObdeNex.CashRegister.Hugin;
using Xunit;

// The program's pieces joined as Main joins them, with the API on port 9101 and a fresh register each test.
public class HuginProgramTests : IDisposable
{
    private const string Url = "http://127.0.0.1:9101/";
    /// <summary>
    /// Counts up from a different base than HuginTests, so the two classes take different register
    /// addresses.
    /// </summary>
    private static int port = 47300;
    private readonly HttpClient http = new HttpClient { BaseAddress = new Uri(Url + "api/Service/") };
    private readonly IDisposable server;

    public HuginProgramTests()
    {
        Config.set(new CashRegister
        {
            connection = new Connection { providerID = CashRegisterProvider.Hugin, ipAddress = "127.0.0.1", port = ++port, terminalID = "7" },
            is_order_id_control = true,
            cash_register_department_matchs = new List<CashRegisterDepartmentMap> { new CashRegisterDepartmentMap { Name = "GIDA", CashRegisterIndex = 1, CashRegisterVatRateIndex = 2 } }
        });
        Program.cashRegisterProvider = new CashRegisterProviderFactory(CashRegisterProvider.Hugin).Create();
        Assert.Empty(Program.cashRegisterProvider.Connection(Config.get().connection).valid);
        Program.cashRegisterProvider.SetDefaultConfig();
        // The API starts only after the provider is connected, as Main does. Dispose stops it, so
        // port 9101 is free for the next test.
        server = WebApp.Start<Startup>(Url);
    }

    public void Dispose() { server.Dispose(); }

    private JObject Get(string path) { return JObject.Parse(http.GetStringAsync(path).Result); }

    private JObject Post(string path, object body)
    {
        var content = new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json");
        return JObject.Parse(http.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result);
    }

    private void Receipt(string order_id)
    {
        Assert.Empty(Post("CashRegisterHeader", new { docType = 0, order_id = order_id, table_id = "5" })["valid"]);
        Assert.Empty(Post("CashRegisterProductItem", new[] { new { name = "çay", quantity = 2, price = 7.5m, dept_id = 0, product_id = 1 } })["valid"]);
    }

    private static object Field(MainWindow window, string name) { return typeof(MainWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window); }

    // Clicks a tray menu item and answers the message box it shows (Mono's box keeps its text in msgbox_text).
    private static string Click(MainWindow window, string item)
    {
        string text = null;
        // A WinForms timer ticks inside the message box's modal loop on this thread, so it can
        // read and close the box while PerformClick blocks.
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                var f = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (f == null) continue;
                text = (string)f.GetValue(form);
                form.Close();
                break;
            }
        };
        timer.Start();
        ((ToolStripMenuItem)Field(window, item)).PerformClick();
        // Disposed once PerformClick returns so it cannot tick into later tests. text stays null
        // if no box was shown.
        timer.Dispose();
        return text;
    }

    [Fact]
    public void StartServesTheApiAndBuildsTheTrayWindow()
    {
        using (var window = new MainWindow(server)) Assert.Equal("ObdeNex Hugin Yazarkasa", window.Text);
        Assert.Empty(Get("health_check")["valid"]);
        // A register that cannot be reached: Main then says "Hugin Yazarkasaya bağlanılamıyor." and exits.
        Assert.NotEmpty(Program.cashRegisterProvider.Connection(new Connection { ipAddress = "127.0.0.1", port = 0, terminalID = "7" }).valid);
    }

    [Fact]
    public void ConnectionReConnectionAndDisConnection()
    {
        Assert.True((bool)Post("CashRegisterConnection", new { })["result"]);
        Assert.True((bool)Get("CashRegisterReConnection")["result"]);
        Assert.True((bool)Get("CashRegisterDisConnection")["result"]);
        // DisConnection clears both the provider and the connection, so the item below is refused.
        Assert.Null(Program.cashRegisterProvider);
        Assert.Null(Config.get().connection);
        Assert.NotEmpty(Post("CashRegisterProductItem", new[] { new { name = "çay", quantity = 1, price = 7.5m, dept_id = 0, product_id = 1 } })["valid"]);
    }

    [Fact]
    public void ReceiptStepByStepHoldsTheOrderUntilItIsClosed()
    {
        var header = Post("CashRegisterHeader", new { docType = 0, order_id = "A", table_id = "5" })["result"];
        Assert.Equal("7", (string)header["TerminalNo"]);
        // Each test has a fresh register address, so its first receipt is number 1.
        Assert.Equal("1", (string)header["LastReceiptNo"]);
        Assert.Empty(Post("CashRegisterProductItem", new[] { new { name = "çay", quantity = 2, price = 7.5m, dept_id = 0, product_id = 1 } })["valid"]);
        Assert.Equal(0, (int)Post("CashRegisterPaymentItem", new { paymentType = 1, price = 5, order_id = "A" })["result"]);
        // Cancelling payment 0 frees its number, so the next payment is again 0.
        Assert.Empty(Get("CashRegisterCancelPaymentItem?paymentSequenceNo=0&order_id=A")["valid"]);
        // With the 5 cancelled, 15 pays the two items exactly: 2 × 7.5 = 15.
        Assert.Equal(0, (int)Post("CashRegisterPaymentItem", new { paymentType = 2, price = 15, order_id = "A" })["result"]);
        // Closing as order B is refused while A is open, naming A and its table 5.
        // CloseLastReceipt then closes A.
        Assert.StartsWith("A nolu sipariş 5 nolu masada", (string)Post("CashRegisterCloseReceipt", new { remarks = new[] { "x" }, order_id = "B" })["valid"][0]["value"]);
        Assert.Empty(Get("CashRegisterCloseLastReceipt")["valid"]);
        // B is accepted only because A was closed.
        Assert.Empty(Post("CashRegisterHeader", new { docType = 0, order_id = "B" })["valid"]);
    }

    [Fact]
    public void SaleIsRefusedWhenPaidLessThanItsItems()
    {
        var items = new[] { new { name = "su", quantity = 1, price = 150, dept_id = 1, product_id = 2 } };
        var underpaid = new { header = new { docType = 0, order_id = "S" }, items, payment_items = new[] { new { paymentType = 0, price = 100 } } };
        // 100 paid for 150 of items gives code 0051 and prints nothing.
        Assert.Equal("0051", (string)Post("CashRegisterSale", underpaid)["valid"][0]["code"]);
        var paid = new { header = new { docType = 0, order_id = "S" }, items, payment_items = new[] { new { paymentType = 0, price = 150 } }, footer_remark = new[] { "iyi günler" } };
        Assert.Empty(Post("CashRegisterSale", paid)["valid"]);
        // The next receipt is the second: the refused sale printed nothing.
        Assert.Equal("2", (string)Post("CashRegisterHeader", new { docType = 0, order_id = "T" })["result"]["LastReceiptNo"]);
    }

    [Fact]
    public void VoidsCancelThePaymentsFirst()
    {
        Receipt("A");
        Post("CashRegisterPaymentItem", new { paymentType = 1, price = 5, order_id = "A" });
        Assert.Empty(Get("CashRegisterVoidReceipt?order_id=A")["valid"]);
        Receipt("B");
        Post("CashRegisterPaymentItem", new { paymentType = 4, price = 5, order_id = "B" });
        Assert.Empty(Get("CashRegisterVoidLastReceipt")["valid"]);
        // C opens, so both voids left the register idle even though each receipt held a payment.
        Assert.Empty(Post("CashRegisterHeader", new { docType = 0, order_id = "C" })["valid"]);
    }

    [Fact]
    public void Reports()
    {
        Assert.Empty(Get("CashRegisterXReport")["valid"]);
        Assert.Empty(Get("CashRegisterZReport")["valid"]);
        Assert.Empty(Post("CashRegisterPeriodicDateReport", new { firstDay = DateTime.Today, lastDay = DateTime.Today, copy = 1 })["valid"]);
    }

    [Fact]
    public void StatusOfAnIdleRegister()
    {
        Assert.False((bool)Get("CashRegisterIdleStatus")["result"]);
        Assert.True((bool)Get("CashRegisterGetSale")["result"]);
    }

    [Fact]
    public void UpdateParameterWritesTheConfiguredDepartmentsAndTheTrayItemTakesAZReportFirst()
    {
        var conf = Config.get();
        // ICECEK exists only in the configuration, so dept_id 1 is refused with code 72 until
        // UpdateParameter writes it to the register.
        conf.cash_register_department_matchs.Add(new CashRegisterDepartmentMap { Name = "ICECEK", CashRegisterIndex = 2, CashRegisterVatRateIndex = 3 });
        Config.set(conf);
        Assert.Empty(Post("CashRegisterHeader", new { docType = 0, order_id = "A" })["valid"]);
        var item = new[] { new { name = "ayran", quantity = 1, price = 20, dept_id = 1, product_id = 3 } };
        Assert.Equal("72", (string)Post("CashRegisterProductItem", item)["valid"][0]["code"]);
        Assert.Empty(Get("CashRegisterUpdateParameter")["valid"]);
        Assert.Empty(Post("CashRegisterProductItem", item)["valid"]);
        // The open receipt is voided before the tray item runs.
        Get("CashRegisterVoidLastReceipt");
        using (var window = new MainWindow(server)) Assert.Equal("Kaydedildi", Click(window, "UpdateParameters"));
        // LastZReportNo 1 shows that the tray item took a Z report before saving.
        Assert.Equal("1", (string)Post("CashRegisterHeader", new { docType = 0, order_id = "B" })["result"]["LastZReportNo"]);
    }

    [Fact]
    public void OpenListsCreditsAndDepartmentsInTheLogWindow()
    {
        using (var window = new MainWindow(server))
        {
            Click(window, "ShowDefinitions");
            var text = ((RichTextBox)Field(window, "logs")).Text;
            Assert.Contains("KREDİ TANIMLARI" + Environment.NewLine + "CARISATIS", text);
            // Each column is padded to 10 characters.
            Assert.Contains("DEPARTMAN TANIMLARI" + Environment.NewLine + "GIDA      |2         |2         |%10", text);
        }
    }

    [Fact]
    public void ClosingTheWindowHidesItAndExitStillEndsIt()
    {
        bool hidden = false, ended = false;
        var thread = new Thread(() =>
        {
            var window = new MainWindow(server);
            window.Show();
            window.Close();
            // Read before Exit, so it records what the close button did. Exit then disposes the
            // window.
            hidden = !window.IsDisposed && !window.Visible;
            if (hidden) Click(window, "Exit");
            ended = window.IsDisposed;
        });
        thread.Start();
        thread.Join();
        Assert.True(hidden);
        Assert.True(ended);
    }

    [Fact]
    public void ExitTrayItemStopsTheApi()
    {
        // Off the test thread. Mono posts Application.Exit's quit message to the thread that first used WinForms.
        var thread = new Thread(() => { using (var window = new MainWindow(server)) Click(window, "Exit"); });
        thread.Start();
        thread.Join();
        // health_check fails once Exit has stopped the server.
        Assert.ThrowsAny<Exception>(() => Get("health_check"));
    }
}
