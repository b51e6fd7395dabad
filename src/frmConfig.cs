/*
 * Edits a copy of the settings in a property grid. Save copies the values to the shared settings,
 * writes the file, applies the refresh interval to the main form and hides this form. Closing the
 * window hides it as well, so the main form can show the same instance again.
 */
using System;
using System.Windows.Forms;

namespace G19PerfMon
{
    public partial class frmConfig : Form
    {
        readonly frmMain MainForm;
        readonly SettingsProp Settings = new SettingsProp();

        public frmConfig(frmMain mainForm)
        {
            InitializeComponent();
            MainForm = mainForm;
            pgSettings.SelectedObject = Settings;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SettingsMgr.Instance.UseTrayIcon = Settings.UseTrayIcon;
            SettingsMgr.Instance.BGColor1 = Settings.BGColor1;
            SettingsMgr.Instance.BGColor2 = Settings.BGColor2;
            SettingsMgr.Instance.TimerIntervalInMS = Settings.TimerIntervalInMS;
            SettingsMgr.Instance.Save();
            MainForm.ApplyConfig(Settings.TimerIntervalInMS);
            Hide();
        }

        private void frmConfig_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Hide(); }
        }
    }
}
