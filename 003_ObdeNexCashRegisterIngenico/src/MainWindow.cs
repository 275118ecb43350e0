/*
 * Tray-resident Windows Forms window that keeps the process running while the web server handed in
 * by Program serves the API. A user close only minimises and hides it. FormClosed and the tray
 * Exit item dispose the server and exit the application. The tray menu also calls the shared
 * Program.cashRegisterProvider directly, to append department names to the read-only log box or to
 * push the default configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Owin.Hosting;
using Owin;
using System.Web.Http;
using System.Net.Http.Headers;
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
using System.Diagnostics;
using Microsoft.Win32;

namespace ObdeNex.CashRegister.Ingenico
{
    public class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Handle of the running web server; disposing it stops the HTTP API.
        /// </summary>
        IDisposable api_server;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip TaskBarMenu;
        private System.Windows.Forms.ToolStripMenuItem Open;
        private System.Windows.Forms.ToolStripMenuItem Exit;
        private System.Windows.Forms.NotifyIcon notifyIcon2;
        private System.Windows.Forms.RichTextBox logs;
        private System.Windows.Forms.ToolStripMenuItem ShowDefinitions;
        private System.Windows.Forms.ToolStripMenuItem UpdateParameters;
        public MainWindow(IDisposable _server)
        {

            api_server = _server;
            InitializeComponent();
            // Registered for the whole AppDomain, so an unhandled exception on any thread is
            // written both to the Windows event log and to the Config log.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
        }
        void UnhandledExceptionHandler(Object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            EventLog.WriteEntry("ObdeNex.WindowsService", "Error:" + e.Message);
            Config.log("Error : " + e.Message);

        }

        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close becomes minimise-and-hide; any other close reason lets the form
            // close and reach MainWindow_FormClosed.
            if (e.CloseReason != CloseReason.UserClosing) return;
            e.Cancel = true;
            WindowState = FormWindowState.Minimized;
            this.Hide();//simge durumuna küçültünce görev çubuğunda gözükmemesi için
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {

        }

        private void MainWindow_Shown(object sender, EventArgs e)
        {
            // Hidden as soon as it is first shown, so the application starts with only its tray
            // icon visible.
            this.Hide();
        }

        private void MainWindow_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                this.Hide();//simge durumuna küçültünce görev çubuğunda gözükmemesi için

            }
        }

        private void MainWindow_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            api_server.Dispose();
            System.Windows.Forms.Application.Exit();
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            api_server.Dispose();
            System.Windows.Forms.Application.Exit();
        }

        private void Open_Click(object sender, EventArgs e)
        {
            this.Show();
        }

        /// <summary>
        /// Wired to the tray item captioned "Open". It appends each department from GetDepartments,
        /// or the first validation message, to the log box and then shows the window.
        /// </summary>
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
                // When valid is empty, result.result is cast to List<string>, one entry per
                // department.
                foreach (string department in ((List<string>)result.result))
                {
                    logs.Text += Environment.NewLine + department; 
                }
            }
            else
            {
                logs.Text += Environment.NewLine + result.valid[0].value;
            }

           this.Show();
            }

        /// <summary>
        /// Wired to the tray item captioned "Default Configuration"; shows the first validation
        /// message on failure, otherwise a saved confirmation.
        /// </summary>
        private void UpdateParameters_Click(object sender, EventArgs e)
        {
            if (Program.cashRegisterProvider == null)
            {
                System.Windows.Forms.MessageBox.Show("Bağlı cihaz bulunamadı. Parametreler yüklenemedi.");
                return;
            }
            ApiResult result = Program.cashRegisterProvider.SetDefaultConfig();
            if (result.valid.Count > 0)
            {
                System.Windows.Forms.MessageBox.Show(result.valid[0].value);
                return;
            }
            System.Windows.Forms.MessageBox.Show("Kaydedildi");
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Open item is created but not added to TaskBarMenu, which holds only the definitions,
        /// default configuration and Exit items. The form starts minimised and topmost, and the
        /// same menu serves as the tray icon's menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.TaskBarMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ShowDefinitions = new System.Windows.Forms.ToolStripMenuItem();
            this.UpdateParameters = new System.Windows.Forms.ToolStripMenuItem();
            this.Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.Open = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon2 = new System.Windows.Forms.NotifyIcon(this.components);
            this.logs = new System.Windows.Forms.RichTextBox();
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
            this.TaskBarMenu.Size = new System.Drawing.Size(190, 70);
            // 
            // ShowDefinitions
            // 
            this.ShowDefinitions.Name = "ShowDefinitions";
            this.ShowDefinitions.Size = new System.Drawing.Size(189, 22);
            this.ShowDefinitions.Text = "Open";
            this.ShowDefinitions.Click += new System.EventHandler(this.ShowDefinitions_Click);
            // 
            // UpdateParameters
            // 
            this.UpdateParameters.Name = "UpdateParameters";
            this.UpdateParameters.Size = new System.Drawing.Size(189, 22);
            this.UpdateParameters.Text = "Default Configuration";
            this.UpdateParameters.Click += new System.EventHandler(this.UpdateParameters_Click);
            // 
            // Exit
            // 
            this.Exit.Name = "Exit";
            this.Exit.Size = new System.Drawing.Size(189, 22);
            this.Exit.Text = "Exit";
            this.Exit.Click += new System.EventHandler(this.Exit_Click);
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
            this.notifyIcon2.Text = "ObdeNex Ingenico Yazarkasa";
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
            this.logs.ReadOnly = true;
            this.logs.Size = new System.Drawing.Size(400, 506);
            this.logs.TabIndex = 1;
            this.logs.Text = "";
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
            this.Text = "ObdeNex Ingenico Yazarkasa";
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
