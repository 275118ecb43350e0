/*
 * A hidden tray window for the API process. It holds the IDisposable HTTP host that Program
 * creates and hides itself when shown, minimized or closed by the user. Its tray menu prints the
 * provider's credit and department names into the log box, pushes default parameters to the
 * device, or quits. Quitting disposes the host and exits the application, and unhandled exceptions
 * in the AppDomain are written to the Windows event log and to Config.log.
 */
using CashRegisterInterface.Conf;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using CashRegisterInterface;
using CashRegisterInterface.Entities.Parameters;

namespace ObdeNex.CashRegister.Hugin
{
    public class MainWindow : System.Windows.Forms.Form
    {
        private int sayac;
        private string sayac_str;
        private IDisposable api_server;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip TaskBarMenu;
        private System.Windows.Forms.ToolStripMenuItem Open;
        private ToolStripMenuItem Exit;
        private NotifyIcon notifyIcon2;
        private static System.Timers.Timer CashRegister_Status_Check_Timer;
        private RichTextBox logs;
        private ToolStripMenuItem ShowDefinitions;
        private ToolStripMenuItem UpdateParameters;

        public MainWindow(IDisposable _server)
        {
            api_server = _server;

            InitializeComponent();

            // Covers exceptions that no other handler took anywhere in the AppDomain; the handler
            // only logs them.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

        }
        void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            System.Diagnostics.EventLog.WriteEntry("ObdeNex.WindowsService", "Error:" + e.Message);
            Config.log("Error : " + e.Message);
        }
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close becomes a hide, so the API keeps serving; other reasons such as
            // Application.Exit or a Windows shutdown pass through to FormClosed.
            if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; WindowState = FormWindowState.Minimized; this.Hide(); }
        }
        private void MainWindow_Load(object sender, EventArgs e)
        {
           
        }
        private void MainWindow_Shown(object sender, EventArgs e)
        {

            // Hides the window right after its first display, so the app starts visible only in
            // the tray.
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
            // Stops the HTTP host before exiting so it no longer listens on its address.
            api_server.Dispose();
            Application.Exit();
        }
        private void Exit_Click(object sender, EventArgs e)
        {
           
            api_server.Dispose();
            // Application.Exit closes the form with a non-user reason, so FormClosing lets it
            // through and FormClosed runs as well.
            Application.Exit();
        }
        private void Open_Click(object sender, EventArgs e)
        {
            base.Show();
        }
        private void ShowDefinitions_Click(object sender, EventArgs e)
        {
            if (Program.cashRegisterProvider == null)
            {
                MessageBox.Show("Bağlı cihaz bulunamadı.");
                return;
            }
            // A result that is not a List<string> throws InvalidCastException, and a null result
            // fails in the foreach; this handler has no catch.
            List<string> credits =(List<string>)Program.cashRegisterProvider.GetCredits().result;
            logs.Text += System.Environment.NewLine + "KREDİ TANIMLARI";
            foreach(string credit in credits)
            {
                logs.Text += System.Environment.NewLine + credit;
            }
            List<string> department = (List<string>)Program.cashRegisterProvider.GetDepartments().result;
            logs.Text += System.Environment.NewLine+"DEPARTMAN TANIMLARI" ;
            foreach (string departmentName in department)
            {
                logs.Text += System.Environment.NewLine + departmentName;
            }
            // Shows the window so the appended lists are visible.
            base.Show();


        }
        private void UpdateParameters_Click(object sender, EventArgs e)
        {
            if (Program.cashRegisterProvider == null)
            {
                MessageBox.Show("Bağlı cihaz bulunamadı. Parametreler yüklenemedi.");
                return;
            }
            // A Z report is taken first and its result is discarded; only SetDefaultConfig's
            // outcome is reported, and only its first validation message is shown.
            ApiResult apiResult = Program.cashRegisterProvider.ZReport();
            apiResult = Program.cashRegisterProvider.SetDefaultConfig();
            if (apiResult.valid.Count > 0)
            {
                MessageBox.Show(apiResult.valid[0].value);
                return;
            }

            MessageBox.Show("Kaydedildi");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tray icon and its three-item menu (definitions, parameter update, exit) and a
        /// log box filling the fixed-size form, which starts minimized and topmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.TaskBarMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowDefinitions = new System.Windows.Forms.ToolStripMenuItem();
            this.Open = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon2 = new System.Windows.Forms.NotifyIcon(this.components);
            this.logs = new System.Windows.Forms.RichTextBox();
            this.UpdateParameters = new System.Windows.Forms.ToolStripMenuItem();
            this.TaskBarMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // TaskBarMenu
            // 
            this.TaskBarMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.TaskBarMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ShowDefinitions,
            this.UpdateParameters,
            this.Exit});
            this.TaskBarMenu.Name = "TaskBarMenu";
            this.TaskBarMenu.Size = new System.Drawing.Size(178, 70);
            // 
            // Exit
            // 
            this.Exit.Name = "Exit";
            this.Exit.Size = new System.Drawing.Size(177, 22);
            this.Exit.Text = "Çıkış";
            this.Exit.Click += new System.EventHandler(this.Exit_Click);
            // 
            // ShowDefinitions
            // 
            this.ShowDefinitions.Name = "ShowDefinitions";
            this.ShowDefinitions.Size = new System.Drawing.Size(177, 22);
            this.ShowDefinitions.Text = "Aç";
            this.ShowDefinitions.Click += new System.EventHandler(this.ShowDefinitions_Click);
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
            this.notifyIcon2.Text = "ObdeNex Hugin Yazarkasa";
            this.notifyIcon2.Visible = true;
            // 
            // logs
            // 
            this.logs.BackColor = System.Drawing.Color.White;
            this.logs.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.logs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logs.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.logs.ForeColor = System.Drawing.Color.Black;
            this.logs.Location = new System.Drawing.Point(0, 0);
            this.logs.Margin = new System.Windows.Forms.Padding(0);
            this.logs.Name = "logs";
            this.logs.Size = new System.Drawing.Size(400, 506);
            this.logs.TabIndex = 1;
            this.logs.Text = "";
            // 
            // UpdateParameters
            // 
            this.UpdateParameters.Name = "UpdateParameters";
            this.UpdateParameters.Size = new System.Drawing.Size(177, 22);
            this.UpdateParameters.Text = "Parametre Güncelle";
            this.UpdateParameters.Click += new System.EventHandler(this.UpdateParameters_Click);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 506);
            this.ContextMenuStrip = this.TaskBarMenu;
            this.Controls.Add(this.logs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ObdeNex Hugin Yazarkasa";
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainWindow_FormClosed);
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.Shown += new System.EventHandler(this.MainWindow_Shown);
            this.Resize += new System.EventHandler(this.MainWindow_Resize);
            this.TaskBarMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
