/*
 * Runs a single-instance tray window driven by the caller ID component's events. Connect and
 * disconnect events update the status label. Each call is numbered, listed newest first under a
 * header row, and reported by an HTTP GET to the endpoint picked from settings loaded at startup,
 * without waiting for the reply.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ObdeNex.GCallerID
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Counts calls since start; sayac_str is its display form, zero-padded to two digits.
        /// </summary>
        int sayac;
        string sayac_str;
        /// <summary>
        /// Static, so the named mutex stays referenced while the process runs.
        /// </summary>
        private static Mutex mutex;
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            // Minimizing hides the window and shows the tray icon; double-clicking the icon
            // reverses this.
            if (WindowState == FormWindowState.Minimized)
            {
                Hide();
                notifyIcon1.Visible = true;
            }
        }

        private static ConfigEntities config;

        private void Form1_Load(object sender, EventArgs e)
        {
            this.Name = "ObdeNex GCaller CALLERID";
            bool createdNew;
            mutex = new Mutex(true, "ObdeNex GCaller CALLERID", out createdNew);
            // createdNew is false when another process already holds the named mutex, so this
            // second instance exits at once.
            if (!createdNew)
            {
                System.Environment.Exit(0);
            }
            axGCallerID_Component1.Visible = false;
            listBox1.Items.Add("ÇağrıNo      Tarih                    Saat                 " + 
                "CihazSeriNo      HatNo     Telefon Numarası");
            // Settings are read only here, so edits to callerid.json take effect after a restart.
            config = Config.get();
            WindowState = FormWindowState.Minimized;
            ShowInTaskbar = true;
        }

        private void axGCallerID_Component1_OnDeviceDisconnected(object sender, AxGCallerID1C.IGCallerID_ComponentEvents_OnDeviceDisconnectedEvent e)
        {
            lblConnection.ForeColor = System.Drawing.Color.Red;
            lblConnection.Text = "Cihaz Bağlı Değil";
        }

        private void axGCallerID_Component1_OnDeviceConnection(object sender, AxGCallerID1C.IGCallerID_ComponentEvents_OnDeviceConnectionEvent e)
        {
            lblConnection.ForeColor = System.Drawing.Color.Black;
            lblConnection.Text = "Cihaz No: " + e.devSerialNo;
        }

        private void axGCallerID_Component1_OnCallerID(object sender, AxGCallerID1C.IGCallerID_ComponentEvents_OnCallerIDEvent e)
        {
            sayac += 1;
            // Pads single digits: call 5 shows as 05, call 12 as 12, call 100 as 100.
            if (sayac < 10)
            {
                sayac_str = "0" + sayac.ToString();
            }
            else{
                sayac_str = sayac.ToString();
            }
            // Index 1 keeps the header at index 0 and puts the newest call on top.
            listBox1.Items.Insert(1, sayac_str + "                   " + e.callDate + 
                "       " + e.callTime + "       " + e.devSerialNo
                + "           " + e.lineNo + "                " + e.phoneNo);

            string DeviceID = e.devSerialNo;
            string LineNumber = e.lineNo;
            string CallerID = e.phoneNo;
            // The call is reported only when the config has an entry with type_id 2, over https
            // when that entry's is_use_ssl is set.
            callerid api = config.callerid?.FirstOrDefault(p => p.type_id == 2);
            if (api != null)
            {
                Send((api.is_use_ssl ? "https://" : "http://") + api.api_url + "/api/callerid/callrequest?CompanyID=" + api.company_id + "&NCID="
                    + Uri.EscapeDataString(DeviceID ?? "") + "&CD=" + Uri.EscapeDataString(CallerID ?? "") + "&LINENUMBER=" + Uri.EscapeDataString(LineNumber ?? ""));
            }

        }
        public static async Task Send(string uri)
        {
            try
            {
                // Request failures are caught and discarded.
                using (HttpClient client = new HttpClient())
                {
                    await client.GetStringAsync(uri);
                }
            }
            catch(Exception)
            {
            }
        }
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Show();
            WindowState = FormWindowState.Normal;
            notifyIcon1.Visible = false;
        }
    }
}
