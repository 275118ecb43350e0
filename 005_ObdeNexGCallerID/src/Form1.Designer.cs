namespace ObdeNex.GCallerID
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.lblConnection = new System.Windows.Forms.Label();
            this.axGCallerID_Component1 = new AxGCallerID1C.AxGCallerID_Component();
            ((System.ComponentModel.ISupportInitialize)(this.axGCallerID_Component1)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.notifyIcon1.Text = "ObdeNex.GCallerID";
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // listBox1
            // 
            this.listBox1.BackColor = System.Drawing.Color.Black;
            this.listBox1.Font = new System.Drawing.Font("Cambria", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.listBox1.ForeColor = System.Drawing.Color.White;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 23;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(734, 491);
            this.listBox1.TabIndex = 3;
            // 
            // lblConnection
            // 
            this.lblConnection.AutoSize = true;
            this.lblConnection.Font = new System.Drawing.Font("Cambria", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lblConnection.ForeColor = System.Drawing.Color.Red;
            this.lblConnection.Location = new System.Drawing.Point(12, 514);
            this.lblConnection.Name = "lblConnection";
            this.lblConnection.Size = new System.Drawing.Size(143, 22);
            this.lblConnection.TabIndex = 4;
            this.lblConnection.Text = "Cihaz Bağlı Değil";
            // 
            // axGCallerID_Component1
            // 
            this.axGCallerID_Component1.Location = new System.Drawing.Point(482, 22);
            this.axGCallerID_Component1.Name = "axGCallerID_Component1";
            this.axGCallerID_Component1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axGCallerID_Component1.OcxState")));
            this.axGCallerID_Component1.Size = new System.Drawing.Size(36, 40);
            this.axGCallerID_Component1.TabIndex = 0;
            this.axGCallerID_Component1.OnCallerID += new AxGCallerID1C.IGCallerID_ComponentEvents_OnCallerIDEventHandler(this.axGCallerID_Component1_OnCallerID);
            this.axGCallerID_Component1.OnDeviceConnection += new AxGCallerID1C.IGCallerID_ComponentEvents_OnDeviceConnectionEventHandler(this.axGCallerID_Component1_OnDeviceConnection);
            this.axGCallerID_Component1.OnDeviceDisconnected += new AxGCallerID1C.IGCallerID_ComponentEvents_OnDeviceDisconnectedEventHandler(this.axGCallerID_Component1_OnDeviceDisconnected);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(732, 539);
            this.Controls.Add(this.lblConnection);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.axGCallerID_Component1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ObdeNex.GCallerID";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.axGCallerID_Component1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private AxGCallerID1C.AxGCallerID_Component axGCallerID_Component1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Label lblConnection;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
    }
}
