/*
 * Drives the cash-register service end to end over HTTP. Each test's constructor stores a fresh
 * configuration, writes GMP.XML from its template with the address and port filled in, and creates
 * and connects the provider into Program.cashRegisterProvider. It starts the OWIN API on port 9103
 * only when the static server field is empty, so one host serves test after test. Tests call
 * endpoints through one HttpClient and read the JSON answer, where "valid" holds errors and
 * "result" holds data. Tray menu items are driven by building a MainWindow and clicking its
 * private menu fields by reflection; ExitStopsTheApi clears the field so the next constructor
 * starts a new host.
 */
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ObdeNex.CashRegister.Ingenico.Tests
{
    using CashRegister = CashRegisterInterface.Conf.CashRegister;

    // Joins the program's pieces as Program.Main does, on the GMP stand-in (one register for the whole run).
    public class ProgramTests
    {
        /// <summary>
        /// The test assembly's folder, where TEMPLATE_GMP.XML is read and GMP.XML is written.
        /// </summary>
        static readonly string Dir = Path.GetDirectoryName(typeof(ProgramTests).Assembly.Location);
        /// <summary>
        /// Paths given to Get and Post resolve against this base; the trailing slash keeps
        /// "api/Service/" so "health_check" becomes .../api/Service/health_check.
        /// </summary>
        static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:9103/api/Service/") };
        /// <summary>
        /// Static because xUnit builds a new instance for each test; the ?? in the constructor
        /// reuses a running host instead of binding port 9103 twice.
        /// </summary>
        static IDisposable server;

        public ProgramTests()
        {
            // Reset on every test because tests change order_id, table_id and password, and a
            // disconnection leaves the connection null.
            Config.set(new CashRegister
            {
                connection = new Connection { providerID = CashRegisterProvider.GMP, ipAddress = "127.0.0.1", port = 7500, terminalID = "TERM01", password = "1234" },
                cash_register_payment_type_matchs = new List<CashRegisterPaymentTypeMap> { new CashRegisterPaymentTypeMap { paymentTypeID = 1, cashRegisterPaymentTypeID = 1 } },
                cash_register_department_matchs = new List<CashRegisterDepartmentMap> { new CashRegisterDepartmentMap { Name = "GIDA", CashRegisterIndex = 1 } },
                is_order_id_control = true
            });
            // Rewritten on every test because StartServesTheApiAndNeedsGMPXML deletes the file.
            File.WriteAllText(Path.Combine(Dir, "GMP.XML"), File.ReadAllText(Path.Combine(Dir, "TEMPLATE_GMP.XML")).Replace("#IPADDRESS#", "127.0.0.1").Replace("#PORT#", "7500"));
            Program.cashRegisterProvider = new CashRegisterProviderFactory(CashRegisterProvider.GMP).Create();
            // An empty valid list means the connection succeeded, which every test below relies
            // on.
            Assert.Empty(Program.cashRegisterProvider.Connection(Config.get().connection).valid);
            server = server ?? WebApp.Start<Startup>("http://127.0.0.1:9103/");
        }

        /// <summary>
        /// GetStringAsync throws on a refused connection or a non-success status; ExitStopsTheApi
        /// relies on that throw.
        /// </summary>
        static JObject Get(string path) => JObject.Parse(Http.GetStringAsync(path).Result);
        /// <summary>
        /// Unlike Get, the status is not checked: the body is parsed whatever the status.
        /// </summary>
        static JObject Post(string path, object body) => JObject.Parse(Http.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
        /// <summary>
        /// Gives the value of the first entry in the valid array, the message the tests compare.
        /// </summary>
        static string Error(JObject result) => (string)result["valid"][0]["value"];
        /// <summary>
        /// One line with quantity 1, so the receipt total equals price; dept_id 1 goes with the
        /// single department mapping in the config.
        /// </summary>
        static ProductItem[] Item(decimal price) => new[] { new ProductItem { name = "çay", price = price, quantity = 1, dept_id = 1 } };
        /// <summary>
        /// paymentType 1 is the one payment type mapped in the config; order_id stays null unless
        /// given.
        /// </summary>
        static PaymentItem Cash(decimal price, string order_id = null) => new PaymentItem { paymentType = 1, price = price, order_id = order_id };

        /// <summary>
        /// The window gets the shared server by default, so the Exit item stops that host.
        /// </summary>
        static MainWindow Click(string item, IDisposable api = null)
        {
            MainWindow window = new MainWindow(api ?? server);
            ((ToolStripMenuItem)typeof(MainWindow).GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).PerformClick();
            return window;
        }

        // MessageBox.Show blocks in its own loop: a timer there reads the box's text (Mono's MessageBoxForm) and closes it.
        static string MessageOf(string item)
        {
            string text = null;
            // A Windows Forms timer ticks on the message loop, and MessageBox.Show runs its own
            // loop while the click is under way, so the tick fires every 200 ms even though
            // PerformClick has not returned.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        text = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        timer.Stop();
                        // Closing the box ends MessageBox.Show, which lets PerformClick and Click
                        // return.
                        form.Close();
                        return;
                    }
                }
            };
            timer.Start();
            // If no box appears, text stays null and the click returns normally.
            Click(item).Dispose();
            timer.Dispose();
            return text;
        }

        [Fact]
        public void StartServesTheApiAndNeedsGMPXML()
        {
            Assert.Equal(200, (int)Get("health_check")["status"]);
            // Only a newly created provider reads the missing file and fails to connect; the
            // shared provider stays connected, and the next constructor writes the file again.
            File.Delete(Path.Combine(Dir, "GMP.XML"));
            Assert.NotEmpty(new CashRegisterProviderFactory(CashRegisterProvider.GMP).Create().Connection(Config.get().connection).valid);
        }

        [Fact]
        public void ConnectionReConnectionAndDisConnection()
        {
            // An empty Connection body is accepted while a connection is stored in the config.
            Assert.Empty(Post("CashRegisterConnection", new Connection())["valid"]);
            Assert.Empty(Get("CashRegisterReConnection")["valid"]);
            Assert.True(Config.get().isConnected);
            Assert.True((bool)Get("CashRegisterDisConnection")["result"]);
            Assert.Null(Config.get().connection);
            Assert.Null(Program.cashRegisterProvider);
            // After disconnection the stored connection and provider are null, so reconnection and
            // an empty body both fail with the same message.
            Assert.Equal("Bağlı cihaz bulunamadı.", Error(Get("CashRegisterReConnection")));
            Assert.Equal("Bağlı cihaz bulunamadı.", Error(Post("CashRegisterConnection", new Connection())));
            // A full Connection connects again and replaces the stored one, so terminalID reads
            // TERM02.
            Assert.Empty(Post("CashRegisterConnection", new Connection { providerID = CashRegisterProvider.GMP, ipAddress = "127.0.0.1", port = 7500, terminalID = "TERM02" })["valid"]);
            Assert.Equal("TERM02", Config.get().connection.terminalID);
        }

        [Fact]
        public void ClosingTheWindowHidesItAndKeepsTheApi()
        {
            using (MainWindow window = new MainWindow(server))
            {
                window.Show();
                window.Close();
                Assert.False(window.IsDisposed);
                Assert.False(window.Visible);
            }
            Assert.Equal(200, (int)Get("health_check")["status"]);
        }

        [Fact]
        public void ReceiptStepByStepRefusesAnotherOrdersPayment()
        {
            CashRegister config = Config.get();
            config.order_id = "A7";
            config.table_id = "4";
            Config.set(config);
            // The header answer carries the terminalId stored in the config.
            Assert.Equal("TERM01", (string)Post("CashRegisterHeader", new header { order_id = "A7" })["result"]["terminalId"]);
            Assert.Empty(Post("CashRegisterProductItem", Item(25))["valid"]);
            // The config holds order A7 at table 4 and is_order_id_control is true, so a payment
            // for B2 is refused with a message naming both.
            Assert.Equal("A7 nolu sipariş 4 nolu masada işlem tamamlanmamıştır. Önce masayı kapatınız.", Error(Post("CashRegisterPaymentItem", Cash(25, "B2"))));
            // result is the payment's sequence number: the first payment gets 0, and after
            // cancelling 0 the next payment gets 1.
            Assert.Equal(0, (int)Post("CashRegisterPaymentItem", Cash(10, "A7"))["result"]);
            Assert.Empty(Get("CashRegisterCancelPaymentItem?paymentSequenceNo=0&order_id=A7")["valid"]);
            Assert.Equal(1, (int)Post("CashRegisterPaymentItem", new PaymentItem { paymentType = 2, price = 25, order_id = "A7" })["result"]);
            Assert.Empty(Post("CashRegisterCloseReceipt", new closeReceipt { remarks = new string[0], order_id = "A7" })["valid"]);
            Assert.True((bool)Get("CashRegisterIdleStatus")["result"]);
        }

        [Fact]
        public void SaleWithDiscountAndCashClosesTheReceipt()
        {
            // The type 9 payment of 2 and the cash payment of 8 add up to the item's 10.
            Sale sale = new Sale { header = new header { order_id = "S1" }, items = new List<ProductItem>(Item(10)), payment_items = new List<PaymentItem> { new PaymentItem { paymentType = 9, price = 2 }, Cash(8) }, footer_remark = new[] { "iyi günler" } };
            Assert.Empty(Post("CashRegisterSale", sale)["valid"]);
            Assert.True((bool)Get("CashRegisterIdleStatus")["result"]);
        }

        [Fact]
        public void VoidLastReceiptCancelsThePaymentsThatStopVoidReceipt()
        {
            Post("CashRegisterHeader", new header { order_id = "V1" });
            Post("CashRegisterProductItem", Item(7.5m));
            // With only an item on it, the receipt can be voided.
            Assert.Empty(Get("CashRegisterVoidReceipt?order_id=V1")["valid"]);
            Post("CashRegisterHeader", new header { order_id = "V2" });
            Post("CashRegisterProductItem", Item(7.5m));
            Post("CashRegisterPaymentItem", Cash(5));
            // Once V2 has a payment of 5, voiding the receipt fails with code 0xF005;
            // VoidLastReceipt then succeeds and the register is idle again.
            Assert.StartsWith("Hata Kodu = 0xF005", Error(Get("CashRegisterVoidReceipt?order_id=V2")));
            Assert.Empty(Get("CashRegisterVoidLastReceipt")["valid"]);
            Assert.True((bool)Get("CashRegisterIdleStatus")["result"]);
        }

        [Fact]
        public void ReportsAndZStartsTheNextDay()
        {
            // A header opens a receipt and gives the current Z number; the receipt is voided
            // before the reports and again after the last header, so none stays open.
            int z = (int)Post("CashRegisterHeader", new header())["result"]["Zno"];
            Get("CashRegisterVoidReceipt?order_id=R");
            Assert.Empty(Get("CashRegisterXReport")["valid"]);
            Assert.Empty(Post("CashRegisterPeriodicDateReport", new PeriodicDateReport { firstDay = DateTime.Today.AddDays(-7), lastDay = DateTime.Today })["valid"]);
            Assert.Empty(Get("CashRegisterZReport")["valid"]);
            // After the Z report the header's Zno is one higher.
            Assert.Equal(z + 1, (int)Post("CashRegisterHeader", new header())["result"]["Zno"]);
            Get("CashRegisterVoidReceipt?order_id=R");
        }

        [Fact]
        public void StatusGetSaleAndReloadTransaction()
        {
            Post("CashRegisterHeader", new header { order_id = "T1" });
            Post("CashRegisterProductItem", Item(7.5m));
            // A receipt with an item on it is not idle.
            Assert.False((bool)Get("CashRegisterIdleStatus")["result"]);
            Assert.Empty(Get("CashRegisterGetSale")["valid"]);
            Post("CashRegisterPaymentItem", Cash(5));
            // Payment index 0 is the payment of 5; index 1 has no payment and gives the error
            // below.
            Assert.Equal(5m, (decimal)Get("CashRegisterReloadTransaction?paymentIndex=0")["result"]["order_TotalPayment"]);
            Assert.Equal("Yazarkasada bekleyen İşlem bulunamadı..", Error(Get("CashRegisterReloadTransaction?paymentIndex=1")));
            // 2.5 brings the paid total to the item's 7.5, so the receipt can close; GetSale then
            // fails with 0xF002.
            Post("CashRegisterPaymentItem", Cash(2.5m));
            Assert.Empty(Get("CashRegisterCloseLastReceipt")["valid"]);
            Assert.StartsWith("Hata Kodu = 0xF002", Error(Get("CashRegisterGetSale")));
        }

        [Fact]
        public void UpdateParameterWithoutPasswordGivesTheRegisterErrorAndTheTrayItemSaves()
        {
            CashRegister config = Config.get();
            // With no password in the stored connection, the register answers with error 0xF00B.
            config.connection.password = null;
            Config.set(config);
            Assert.Equal("Hata Kodu = 0xF00B : Şifre hatalı", Error(Get("CashRegisterUpdateParameter")));
            config.connection.password = "1234";
            Config.set(config);
            // The password is restored first, so the tray item's update succeeds and shows its
            // saved message.
            Assert.Equal("Kaydedildi", MessageOf("UpdateParameters"));
        }

        [Fact]
        public void OpenListsTheTaxRatesAndTheDepartmentsWrittenByUpdateParameter()
        {
            // The update writes the departments that ShowDefinitions then lists, with tax rate
            // line "3    % 20.00" and department GIDA in the window's first control.
            Assert.Empty(Get("CashRegisterUpdateParameter")["valid"]);
            using (MainWindow window = Click("ShowDefinitions"))
            {
                Assert.Contains("3    % 20.00", window.Controls[0].Text);
                Assert.Contains("GIDA", window.Controls[0].Text);
            }
        }

        [Fact]
        public void ExitStopsTheApi()
        {
            Click("Exit").Dispose();
            Application.DoEvents(); // takes the quit message Application.Exit posts, which would end the next test's loop
            // The host was disposed by Exit; clearing the field makes the next constructor start a
            // new one.
            server = null;
            Assert.ThrowsAny<Exception>(() => Get("health_check"));
        }
    }
}
