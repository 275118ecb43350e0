/*
 * Hosts the tray icon and a hidden log window for the running service, and owns the HTTP host
 * passed in from Program. When the user closes or minimizes the window it is only hidden. The
 * process ends through the tray Exit item or a close the user did not start, and both disconnect
 * the shared provider and dispose the host. Tray items call the shared provider directly to list
 * departments and to send the default configuration.
 */
using System;
using System.Web.Http;
using System.Windows.Forms;
using Microsoft.Owin.Hosting;
using CashRegisterInterface;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Conf;

namespace ObdeNex.CashRegister.PrinoNo
{
    public class MainWindow : Form
    {
        /// <summary>
        /// The started web host; disposing it stops the local API.
        /// </summary>
        private IDisposable api_server;

        private System.ComponentModel.IContainer components;
        private ContextMenuStrip TaskBarMenu;
        private ToolStripMenuItem Open;
        private ToolStripMenuItem Exit;
        private NotifyIcon notifyIcon2;
        private RichTextBox logs;
        private ToolStripMenuItem ShowDefinitions;
        private ToolStripMenuItem UpdateParameters;

        public MainWindow(IDisposable _server)
        {
            api_server = _server;
            InitializeComponent();
            // Registered for the whole AppDomain, so unhandled exceptions from any thread go to
            // the Windows event log under the given source and to Config.log.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
        }

        void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;

            System.Diagnostics.EventLog.WriteEntry("ObdeNex.WindowsService", "Error:" + e.Message);

            Config.log("Error : " + e.Message);
        }

        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is turned into hiding. Closes for other reasons go on to
            // FormClosed, which shuts everything down.
            if (e.CloseReason != CloseReason.UserClosing) return;
            e.Cancel = true;
            this.WindowState = FormWindowState.Minimized;
            this.Hide();
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {

        }

        private void MainWindow_Shown(object sender, EventArgs e)
        {
            // Hides the window right after its first showing, leaving only the tray icon.
            this.Hide();
        }

        private void MainWindow_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.Hide();
            }
        }

        private void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disconnects the device before stopping the API; Exit_Click does the same steps in
            // the reverse order.
            Program.cashRegisterProvider?.DisConnection();
            api_server.Dispose();
            Application.Exit();
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            api_server.Dispose();
            Program.cashRegisterProvider?.DisConnection();
            Application.Exit();
        }





    

        private void Open_Click(object sender, EventArgs e)
        {
            Show();
        }

        private void ShowDefinitions_Click(object sender, EventArgs e)
        {
            if (Program.cashRegisterProvider == null)
            {
                System.Windows.Forms.MessageBox.Show("Bağlı cihaz bulunamadı.");
                return;
            }
            ApiResult result = Program.cashRegisterProvider.GetDepartments();
            if (result.valid.Count == 0)
            {
                // Expects GetDepartments to return a List<string> in result. Each entry is
                // appended as a new line in the log box, which is then shown.
                foreach (var message in (System.Collections.Generic.List<string>)result.result)
                {
                    logs.Text += System.Environment.NewLine + message;
                }
            }
            else
            {
                logs.Text += System.Environment.NewLine + result.valid[0].value;
            }
            Show();
           
        }

        private void UpdateParameters_Click(object sender, EventArgs e)
        {
            if (Program.cashRegisterProvider == null)
            {
                System.Windows.Forms.MessageBox.Show("Bağlı cihaz bulunamadı. Parametreler yüklenemedi.");
                return;
            }
            // Uses the same provider call as the CashRegisterUpdateParameter route, but reports
            // the outcome in a message box.
            ApiResult result = Program.cashRegisterProvider.SetDefaultConfig();
            if (result.valid.Count > 0)
            {
                System.Windows.Forms.MessageBox.Show(result.valid[0].value);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Kaydedildi") ;
            }
           
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.TaskBarMenu = new ContextMenuStrip(this.components);
            this.ShowDefinitions = new ToolStripMenuItem();
            this.UpdateParameters = new ToolStripMenuItem();
            this.Exit = new ToolStripMenuItem();
            this.Open = new ToolStripMenuItem();
            this.notifyIcon2 = new NotifyIcon(this.components);
            this.logs = new RichTextBox();
            this.TaskBarMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // TaskBarMenu
            // 
            this.TaskBarMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.TaskBarMenu.Items.AddRange(new ToolStripItem[] {
            this.ShowDefinitions,
            this.UpdateParameters,
            this.Exit});
            this.TaskBarMenu.Name = "TaskBarMenu";
            this.TaskBarMenu.Size = new System.Drawing.Size(190, 70);
            // 
            // ShowDefinitions
            // 
            this.ShowDefinitions.Name = "ShowDefinitions";
            this.ShowDefinitions.Size = new System.Drawing.Size(189, 22);
            this.ShowDefinitions.Text = "Open";
            this.ShowDefinitions.Click += new EventHandler(this.ShowDefinitions_Click);
            // 
            // UpdateParameters
            // 
            this.UpdateParameters.Name = "UpdateParameters";
            this.UpdateParameters.Size = new System.Drawing.Size(189, 22);
            this.UpdateParameters.Text = "Default Configuration";
            this.UpdateParameters.Click += new EventHandler(this.UpdateParameters_Click);
            // 
            // Exit
            // 
            this.Exit.Name = "Exit";
            this.Exit.Size = new System.Drawing.Size(189, 22);
            this.Exit.Text = "Exit";
            this.Exit.Click += new EventHandler(this.Exit_Click);
            // 
            // Open
            // 
            this.Open.Name = "Open";
            this.Open.Size = new System.Drawing.Size(32, 19);
            // 
            // notifyIcon2
            // 
            this.notifyIcon2.ContextMenuStrip = this.TaskBarMenu;
            this.notifyIcon2.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon2.Icon")));
            this.notifyIcon2.Text = "ObdeNex PrinoNo Yazarkasa";
            this.notifyIcon2.Visible = true;
            // 
            // logs
            // 
            this.logs.BackColor = System.Drawing.Color.White;
            this.logs.BorderStyle = BorderStyle.None;
            this.logs.Dock = DockStyle.Fill;
            this.logs.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.logs.ForeColor = System.Drawing.Color.Black;
            this.logs.Location = new System.Drawing.Point(0, 0);
            this.logs.Margin = new Padding(0);
            this.logs.Name = "logs";
            this.logs.ReadOnly = true;
            this.logs.Size = new System.Drawing.Size(400, 506);
            this.logs.TabIndex = 1;
            this.logs.Text = "";
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 506);
            this.ContextMenuStrip = this.TaskBarMenu;
            this.Controls.Add(this.logs);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ObdeNex PrinoNo Yazarkasa";
            this.TopMost = true;
            this.WindowState = FormWindowState.Minimized;
            this.FormClosing += new FormClosingEventHandler(this.MainWindow_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.MainWindow_FormClosed);
            this.Load += new EventHandler(this.MainWindow_Load);
            this.Shown += new EventHandler(this.MainWindow_Shown);
            this.Resize += new EventHandler(this.MainWindow_Resize);
            this.TaskBarMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
