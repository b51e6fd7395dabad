namespace G19PerfMon
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.timRefresh = new System.Windows.Forms.Timer(this.components);
            this.timDelayShot = new System.Windows.Forms.Timer(this.components);
            this.timInput = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timRefresh
            // 
            this.timRefresh.Tick += new System.EventHandler(this.timRefresh_Tick);
            // 
            // timDelayShot
            // 
            this.timDelayShot.Interval = 3000;
            this.timDelayShot.Tick += new System.EventHandler(this.timDelayShot_Tick);
            // 
            // timInput
            // 
            this.timInput.Interval = 250;
            this.timInput.Tick += new System.EventHandler(this.timInput_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(275, 89);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.ShowInTaskbar = false;
            this.Text = "G19 Perf Mon Form";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Timer timRefresh;
        private System.Windows.Forms.Timer timDelayShot;
        private System.Windows.Forms.Timer timInput;
        private System.Windows.Forms.NotifyIcon TrayIcon;
        private System.Windows.Forms.ContextMenu TrayMenu;
    }
}
