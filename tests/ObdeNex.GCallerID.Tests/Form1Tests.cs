/*
 * Runs the caller-ID program's entry point on one shared STA thread that executes jobs from
 * uiJobs, with standard input replaced by Input so tests can feed device lines. The constructor
 * queues Main, waits for Form1 to appear and for its header row, and reads the private tray icon.
 * Dispose ends the input, waits for the disconnected label, then closes the form and releases its
 * static mutex on the form's thread. On, Until, Label and Rows read the form through Invoke; tests
 * then check rows, label, tray and the HTTP requests the program sends.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ObdeNex.GCallerID;
using Xunit;

// Each test starts the program as Program.Main does, types device lines on its standard input
// and looks at the window. Mono posts UI callbacks to the first UI thread, so all runs share one.
public class Form1Tests : IDisposable
{
    /// <summary>
    /// Stands in for standard input.
    /// </summary>
    class Input : TextReader
    {
        public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
        /// <summary>
        /// Blocks until a line is added (timeout -1 waits forever) and returns null once
        /// CompleteAdding was called and no line is left, which ends the program's reading.
        /// </summary>
        public override string ReadLine() => Lines.TryTake(out string l, -1) ? l : null;
    }

    static readonly BlockingCollection<Action> uiJobs = new BlockingCollection<Action>();
    static Form1Tests()
    {
        // Jobs run one after another, so a job running Main and its loop holds the thread until
        // that loop ends; IsBackground keeps the thread from holding the process open.
        var t = new Thread(() => { foreach (var job in uiJobs.GetConsumingEnumerable()) job(); }) { IsBackground = true };
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
    }

    readonly Input input = new Input();
    readonly Form1 form;
    readonly NotifyIcon tray;

    public Form1Tests()
    {
        Console.SetIn(input);
        // Main is invoked with no arguments.
        uiJobs.Add(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));
        // Polls OpenForms for up to about 10 s.
        for (int i = 0; i < 100 && form == null; i++, Thread.Sleep(100))
            form = Application.OpenForms.OfType<Form1>().FirstOrDefault();
        tray = (NotifyIcon)typeof(Form1).GetField("notifyIcon1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        Until(() => Rows.Length > 0);
    }

    public void Dispose()
    {
        input.Lines.CompleteAdding();
        // Ending the input makes the label show the disconnected text.
        Until(() => Label == "Cihaz Bağlı Değil");
        form.Invoke((Action)(() =>
        {
            form.Close();
            var mutex = (Mutex)typeof(Form1).GetField("mutex", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            mutex.ReleaseMutex(); // so that the next test's copy may start
            mutex.Dispose();
        }));
    }

    T On<T>(Func<T> f) => (T)form.Invoke(f);
    void Until(Func<bool> ok)
    {
        // Up to 100 tries 100 ms apart, then one last check that fails the test if the condition
        // never held.
        for (int i = 0; i < 100 && !On(ok); i++) Thread.Sleep(100);
        Assert.True(On(ok));
    }
    string Label => On(() => form.Controls["lblConnection"].Text);
    string[] Rows => On(() => ((ListBox)form.Controls["listBox1"]).Items.Cast<string>().ToArray());
    /// <summary>
    /// Replaces the program's static config field.
    /// </summary>
    static void UseConfig(ConfigEntities config) => typeof(Form1).GetField("config", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, config);

    [Fact]
    public void StartShowsHeaderRowMinimizedToTray()
    {
        // Exactly one row, the header.
        Assert.StartsWith("ÇağrıNo", Assert.Single(Rows));
        // Under Mono without a window manager WindowState may read Normal again once hidden;
        // the tray icon shows that Form1_Resize saw the window minimized.
        Until(() => tray.Visible && !form.Visible);
    }

    [Fact]
    public void LabelFollowsDeviceConnection()
    {
        // Fields are device serial, line number and phone, as the request's NCID, LINENUMBER and
        // CD show.
        input.Lines.Add("4711 1 05321234567");
        Until(() => Label == "Cihaz No: 4711");
        input.Lines.CompleteAdding();
        Until(() => Label == "Cihaz Bağlı Değil");
    }

    [Fact]
    public void CallsListedNewestFirstAndReported()
    {
        var api = new HttpListener();
        // Single requires exactly one callerid entry; the listener takes the address the program
        // reports to.
        api.Prefixes.Add("http://" + Config.get().callerid.Single().api_url + "/");
        api.Start();
        try
        {
            input.Lines.Add("4711 1 05321234567");
            input.Lines.Add("4711 2 +90 212 555");
            // Each request is answered and closed; their order is not fixed, hence Contains.
            var first = api.GetContext(); first.Response.Close();
            var second = api.GetContext(); second.Response.Close();
            var urls = new[] { first.Request.RawUrl, second.Request.RawUrl };
            Assert.Contains("/api/callerid/callrequest?CompanyID=1&NCID=4711&CD=05321234567&LINENUMBER=1", urls);
            // The phone's "+" and spaces are escaped in the query.
            Assert.Contains("/api/callerid/callrequest?CompanyID=1&NCID=4711&CD=%2B90%20212%20555&LINENUMBER=2", urls);
            string[] rows = Rows;
            // The header plus two calls, newest first at index 1.
            Assert.Equal(3, rows.Length);
            Assert.Matches(@"^02 .* 4711 +2 +\+90 212 555$", rows[1]);
            Assert.Matches(@"^01 .* 4711 +1 +05321234567$", rows[2]);
        }
        finally { api.Close(); }
    }

    [Fact]
    public void SslEntryReportedOverHttps()
    {
        var entry = Config.get().callerid.Single();
        entry.is_use_ssl = true;
        UseConfig(new ConfigEntities { callerid = new[] { entry } });
        // A raw TCP listener on the entry's port shows the first byte the program sends.
        var api = new TcpListener(IPAddress.Loopback, new Uri("http://" + entry.api_url).Port);
        api.Start();
        try
        {
            input.Lines.Add("4711 1 05321234567");
            using (var client = api.AcceptTcpClient())
                Assert.Equal(0x16, client.GetStream().ReadByte()); // a TLS handshake record, not "GET"
        }
        finally { api.Stop(); }
    }

    [Fact]
    public void CallListedWithoutReportEntry()
    {
        UseConfig(new ConfigEntities()); // the default config: no callerid list
        // Called straight, as the device control raises it: the stand-in's posted call would hide a throw.
        var onCall = typeof(Form1).GetMethod("axGCallerID_Component1_OnCallerID", BindingFlags.NonPublic | BindingFlags.Instance);
        var call = new AxGCallerID1C.IGCallerID_ComponentEvents_OnCallerIDEvent { devSerialNo = "4711", lineNo = "1", phoneNo = "05321234567" };
        // The event is raised with a null sender.
        form.Invoke((Action)(() => onCall.Invoke(form, new object[] { null, call })));
        // The header and the call row, even with no callerid entry.
        Assert.Equal(2, Rows.Length);
    }

    [Fact]
    public void TrayDoubleClickRestoresWindow()
    {
        var doubleClick = typeof(NotifyIcon).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
        // A left-button double click, raised on the form's thread.
        form.Invoke((Action)(() => doubleClick.Invoke(tray, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) })));
        Until(() => form.Visible && form.WindowState == FormWindowState.Normal && !tray.Visible);
    }
}
