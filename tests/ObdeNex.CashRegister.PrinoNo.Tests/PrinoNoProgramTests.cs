/*
 * Drives the other provider's program end to end, with its API on port 9104, and each test owns
 * its host: the constructor starts it and Dispose stops it. The constructor stores a
 * configuration, connects the provider into Program.cashRegisterProvider, and waits for the
 * message box the connection shows, keeping its text in started. Call sends GET or POST and reads
 * the answer as an ApiResult with valid and result. Steps that show a box are followed by
 * CloseMessageBox, which finds the box on its own thread, closes it there and returns its text.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using Beko = CashRegisterInterface.Providers.Beko.Beko;
using CashRegisterInterface.Types;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using ObdeNex.CashRegister.PrinoNo;
using Xunit;

// The program's pieces joined as Main joins them, its API on port 9104.
public class PrinoNoProgramTests : IDisposable
{
    const string Url = "http://127.0.0.1:9104/";
    static readonly HttpClient http = new HttpClient();
    readonly IDisposable server;
    readonly string started;

    public PrinoNoProgramTests()
    {
        // Order id control is on, with the device at port 5000 and terminal "1".
        Config.set(new CashRegister { connection = new Connection { providerID = CashRegisterProvider.PrinoNo, ipAddress = "127.0.0.1", port = 5000, terminalID = "1" }, is_order_id_control = true });
        Program.cashRegisterProvider = new CashRegisterProviderFactory(CashRegisterProvider.PrinoNo).Create();
        Assert.Empty(Program.cashRegisterProvider.Connection(Config.get().connection).valid);
        // The connection shows its answer in a message box; it is read and closed before the host
        // starts.
        started = CloseMessageBox();
        server = WebApp.Start<Startup>(Url);
    }

    public void Dispose() { server.Dispose(); }

    // Closes the next message box (the hub's answers show one from a pool thread) and gives its text.
    // Mono sets a handle before its thread: until InvokeRequired, Invoke would run Close on this thread.
    // Then waits until the box's own thread has destroyed it: Mono ignores a close while another
    // modal box is active.
    static string CloseMessageBox()
    {
        // The field is looked up once on the private nested form type and read after the box is
        // closed.
        var text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        // Up to 100 tries 100 ms apart, about 10 s; the sleep sits in the loop's step, so it also
        // follows a continue.
        for (int i = 0; i < 100; i++, Thread.Sleep(100))
        {
            try
            {
                // Only boxes whose handle exists and belongs to another thread are taken, so
                // Invoke really marshals Close.
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().DeclaringType == typeof(MessageBox) && f.IsHandleCreated && f.InvokeRequired);
                if (box == null) continue;
                box.Invoke((Action)box.Close);
                // Waits up to 5 s for the handle to go; the result is not checked, and the text is
                // read either way.
                SpinWait.SpinUntil(() => !box.IsHandleCreated, 5000);
                return (string)text.GetValue(box);
            }
            catch (InvalidOperationException) { } // the form list changed while read
        }
        // No box appeared in about 10 s.
        return null;
    }

    static ApiResult Call(string path, object body = null)
    {
        var uri = Url + "api/Service/" + path;
        // No body means GET, otherwise the body is POSTed as JSON; the status is not checked and
        // the body is always parsed.
        var answer = body == null ? http.GetAsync(uri).Result : http.PostAsync(uri, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
        return JsonConvert.DeserializeObject<ApiResult>(answer.Content.ReadAsStringAsync().Result);
    }

    static void Click(MainWindow window, string item)
    {
        ((ToolStripMenuItem)typeof(MainWindow).GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).PerformClick();
    }

    /// <summary>
    /// Two at 7.5 make 15: the payment of 15 below covers it, and the sale's payment of 10 falls
    /// short.
    /// </summary>
    static ProductItem Tea() { return new ProductItem { name = "Çay", quantity = 2, price = 7.5m, dept_id = 1, product_id = 3, vat_rate = 10 }; }

    [Fact]
    public void StartConnectsThroughThePaidBasketAndServes()
    {
        Assert.Equal("Ödeme başarılı!", started);
        Assert.Empty(Call("health_check").valid);
    }

    [Fact]
    public void ConnectionReConnectionAndDisConnection()
    {
        // Each successful connection shows a box, which must be closed before the next call.
        Assert.Empty(Call("CashRegisterConnection", new Connection { providerID = CashRegisterProvider.PrinoNo, ipAddress = "127.0.0.1", port = 5001, terminalID = "2" }).valid);
        Assert.Equal("Ödeme başarılı!", CloseMessageBox());
        Assert.Empty(Call("CashRegisterReConnection").valid);
        Assert.Equal("Ödeme başarılı!", CloseMessageBox());
        Assert.True(Config.get().isConnected);
        // The reconnection kept the port given to the last connection, 5001.
        Assert.Equal(5001, Config.get().connection.port);
        Assert.Equal(true, Call("CashRegisterDisConnection").result);
        Assert.Null(Config.get().connection);
        // Called directly rather than over HTTP, after the connection was cleared.
        Assert.Empty(new ApiServiceController().CashRegister_Connection().valid);
    }

    [Fact]
    public void HeaderStoresTheOrderOnceTheDeviceIsConnectedAndTheStepsAnswerOk()
    {
        // Waits up to 5 s for the device-connected flag before sending the header.
        Assert.True(SpinWait.SpinUntil(() => Beko.isDeviceConnected, 5000));
        Assert.Empty(Call("CashRegisterHeader", new header { order_id = "A1" }).valid);
        Assert.Equal("A1", Config.get().order_id);
        Assert.Empty(Call("CashRegisterProductItem", new[] { Tea() }).valid);
        Assert.Empty(Call("CashRegisterPaymentItem", new PaymentItem { paymentType = 1, price = 15 }).valid);
        Assert.Empty(Call("CashRegisterCancelPaymentItem?paymentSequenceNo=0&order_id=A1").valid);
        Assert.Empty(Call("CashRegisterCloseReceipt", new closeReceipt { remarks = new string[0], order_id = "A1" }).valid);
        Assert.Empty(Call("CashRegisterCloseLastReceipt").valid);
    }

    [Fact]
    public void UnderpaidSaleIsAnsweredAsAFailedPayment()
    {
        var sale = new Sale { header = new header { order_id = "S1" }, items = new[] { Tea() }.ToList(), payment_items = new[] { new PaymentItem { paymentType = 1, price = 10 } }.ToList() };
        Assert.Empty(Call("CashRegisterSale", sale).valid);
        Assert.Equal("Ödeme başarısız", CloseMessageBox());
    }

    [Fact]
    public void VoidsAnswerOk()
    {
        Assert.Empty(Call("CashRegisterVoidReceipt?order_id=A1").valid);
        Assert.Empty(Call("CashRegisterVoidLastReceipt").valid);
    }

    [Fact]
    public void XAndZReportsArePrintedAndThePeriodicOneIsNotSupported()
    {
        Assert.Empty(Call("CashRegisterXReport").valid);
        Assert.Empty(Call("CashRegisterZReport").valid);
        // Only the periodic report gives an error.
        Assert.Equal("Cihaz rapor desteği vermiyor.", Call("CashRegisterPeriodicDateReport", new PeriodicDateReport { copy = 1 }).valid[0].value);
    }

    [Fact]
    public void StatusCalls()
    {
        Assert.Empty(Call("CashRegisterIdleStatus").valid);
        Assert.Equal("Cihaz fiş geri çağırmayı desteklemiyor.", Call("CashRegisterGetSale").valid[0].value);
        // Only the start is compared; the message goes on after it.
        Assert.StartsWith("Cihaz ödemeyi geri çağırma desteği vermiyor.", Call("CashRegisterReloadTransaction?paymentIndex=0").valid[0].value);
    }

    [Fact]
    public void UpdateParameterAndDefaultConfigurationAreSaved()
    {
        Assert.Empty(Call("CashRegisterUpdateParameter").valid);
        using (var window = new MainWindow(server))
        {
            // The box is looked for on a pool thread because the click does not return while the
            // box is shown.
            var shown = Task.Run(() => CloseMessageBox());
            Click(window, "UpdateParameters");
            Assert.Equal("Kaydedildi", shown.Result);
        }
    }

    [Fact]
    public void OpenWritesTheProviderAnswerToTheLogWindow()
    {
        using (var window = new MainWindow(server))
        {
            Click(window, "ShowDefinitions");
            // Reads the private logs box, where the provider's answer is written.
            Assert.Contains("Cihaz departman çağırmayı desteklemiyor.", ((RichTextBox)typeof(MainWindow).GetField("logs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).Text);
        }
    }

    // The close button only hides the window. Exit is clicked on the loop's own thread once the
    // window is shown. On any other thread (Mono's Invoke runs inline until the handle's thread is
    // set) Application.Exit posts its quit to the thread that first used WinForms, a message box's
    // pool thread, and the loop never ends.
    [Fact]
    public void ExitStopsTheApiAndEndsTheLoop()
    {
        // Set on the loop's thread and read only after Join, which orders the write before the
        // read.
        bool kept = false;
        var ui = new Thread(() =>
        {
            var window = new MainWindow(server);
            // BeginInvoke puts the steps on the loop's thread after Shown; kept records that Close
            // left the window undisposed.
            window.Shown += (s, e) => window.BeginInvoke((Action)(() => { window.Close(); kept = !window.IsDisposed; Click(window, "Exit"); }));
            Application.Run(window);
        });
        // Windows Forms needs a single-threaded apartment for its loop.
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        // A join within 5 s shows that Exit ended Application.Run.
        Assert.True(ui.Join(5000));
        Assert.True(kept);
        Assert.ThrowsAny<Exception>(() => Call("health_check"));
    }
}
