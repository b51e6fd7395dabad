/*
 * Exposes the settings as categorised, described properties for a property editor, copying the
 * shared settings when it is constructed. Edits change only these copies. The exception is
 * autostart, which reads and writes the system state through AutoStart straight away.
 */
using System.ComponentModel;
using System.Drawing;

namespace G19PerfMon
{
    /// <summary>
    /// Names the property that is selected first when the object is shown in a property grid.
    /// </summary>
    [DefaultPropertyAttribute("TimerIntervalInMS")]
    public class SettingsProp
    {
        private bool m_UseTrayIcon = SettingsMgr.Instance.UseTrayIcon;
        [Category("General"), Description("Whether this program uses a tray icon")]
        public bool UseTrayIcon { get { return this.m_UseTrayIcon; } set { this.m_UseTrayIcon = value; } }

        private Color m_BGColor1 = SettingsMgr.Instance.BGColor1;
        [Category("GUI"), Description("The first background color")]
        public Color BGColor1 { get { return this.m_BGColor1; } set { this.m_BGColor1 = value; } }

        private Color m_BGColor2 = SettingsMgr.Instance.BGColor2;
        [Category("GUI"), Description("The second background color")]
        public Color BGColor2 { get { return this.m_BGColor2; } set { this.m_BGColor2 = value; } }

        private int m_TimerIntervalInMS = SettingsMgr.Instance.TimerIntervalInMS;
        [Category("General"), Description("The refresh delay in milliseconds")]
        public int TimerIntervalInMS { get { return this.m_TimerIntervalInMS; } set { this.m_TimerIntervalInMS = value; } }

        [Category("General"), Description("Whether this application starts automatically with Windows.")]
        public bool AutoStartWithWindows
        {
            // A failure to read the autostart state shows as false. Setting has no such guard, so
            // errors there reach the caller.
            get { try { return AutoStart.IsAutoStartEnabled(); } catch { return false; } }

            set
            {
                if (value) AutoStart.SetAutoStart();
                else AutoStart.UnSetAutoStart();
            }
        }
    }
}
