/*
 * Runs a hidden main window that drives the keyboard LCD. On load it connects to the display,
 * picks the colour or monochrome panel, builds the tray menu and starts the timers. The refresh
 * timer samples PCStats unless paused and redraws the whole frame into the shared LCD bitmap,
 * which is sent to the device and is also what screenshots save. The input timer polls the soft
 * buttons to move the history selection or toggle pause. Closing the form releases the bitmap,
 * device and connection set up during load.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace G19PerfMon
{
    public partial class frmMain : Form
    {
        Brush[] ColorBrushes4 = { Brushes.LightGreen, Brushes.DarkGreen, Brushes.Orange, Brushes.Red };
        readonly Pen MarkersGraphPen = new Pen(Brushes.LimeGreen, 0.8f);
        readonly Pen CpuGraphPen = new Pen(Brushes.Red, 2);
        readonly Pen RamGraphPen = new Pen(Brushes.Yellow, 2);
        /// <summary>
        /// These are the bounds of the colour panel frame, used for the background gradient and the
        /// lower end of the selection marker.
        /// </summary>
        static readonly Rectangle ScreenRect = new Rectangle(0, 0, 320, 240);

        /// <summary>
        /// The graph's y axis grows downward, so a value v is drawn at GraphLocBot - v /
        /// HeightDivider. A value of 100% lands at y 140, just inside the black area that starts at
        /// 139.
        /// </summary>
        const int GraphLocBot = 240;
        /// <summary>
        /// This is the pixel spacing between history samples, so 40 samples span x 0 to 312 of the
        /// 320-pixel width.
        /// </summary>
        const int StepWidthX = 8;
        const int HeightDivider = 1;

        public int connection = -1;
        public int device = -1;
        public int deviceType = -1;

        uint buttons = 0;
        int config = 0;
        frmConfig ConfigForm;

        /// <summary>
        /// The bitmap is drawn by Render, sent to the device after each frame and saved by the
        /// screenshot handler.
        /// </summary>
        Bitmap LCD;
        bool IsPaused;

        string LCDShotFolder;

        public frmMain() { InitializeComponent(); }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        #region IDisposable

        protected override void Dispose(bool disposing) { if (disposing && (components != null)) components.Dispose(); base.Dispose(disposing); }

        #endregion

        public void ApplyConfig(int timerInterval) { timRefresh.Interval = timerInterval; }

        private void frmMain_Load(object sender, EventArgs e)
        {
            if (DMcLgLCD.LcdInit() != 0) { MessageBox.Show("Error: The G-keyboard was not detected. The application will now close.", "Hardware not found.", MessageBoxButtons.OK, MessageBoxIcon.Error); Close(); return; }

            SettingsMgr.Instance.Load();
            // On first run the flag is cleared and saved before autostart is enabled. Any failure
            // in this step is ignored so startup continues.
            if (SettingsMgr.Instance.IsFirstRun) { SettingsMgr.Instance.IsFirstRun = false; try { SettingsMgr.Instance.Save(); AutoStart.SetAutoStart(); } catch { } }

            // Screenshots are written to a folder beside the executable, which is created if
            // absent.
            LCDShotFolder = $"{Application.StartupPath}/LCD Shots/"; if (!Directory.Exists(LCDShotFolder)) Directory.CreateDirectory(LCDShotFolder);
            PCStats.Instance = new PCStats();
            ProcesInfo.Instance = new ProcesInfo();

            Visible = false; ShowInTaskbar = false;
            if (SettingsMgr.Instance.UseTrayIcon)
            {
                TrayMenu = new ContextMenu();
                TrayMenu.MenuItems.Add("Take LCD-Shot", new EventHandler(OnLCDShot));
                TrayMenu.MenuItems.Add("Take LCD-Shot (3s delay)", new EventHandler(OnLCDShot3s));
                TrayMenu.MenuItems.Add("-");
                TrayMenu.MenuItems.Add("Config", new EventHandler(OnConfig));
                TrayMenu.MenuItems.Add("-");
                TrayMenu.MenuItems.Add("Exit", new EventHandler(OnExit));

                TrayIcon = new NotifyIcon();
                TrayIcon.Text = "Performance Monitor";
                TrayIcon.Icon = new Icon(Application.StartupPath + "/Icon.ico", 32, 32);
                TrayIcon.ContextMenu = TrayMenu;
                TrayIcon.Visible = true;
            }

            connection = DMcLgLCD.LcdConnectEx("Performance Monitor", 0, 0);
            if (connection != -1)
            {
                device = DMcLgLCD.LcdOpenByType(connection, (int)lgLcdDeviceFamilyType.QVGA);
                // The colour QVGA panel is preferred, with monochrome as the fallback. deviceType
                // stays -1 when neither opens.
                if (device == -1) { device = DMcLgLCD.LcdOpenByType(connection, (int)lgLcdDeviceFamilyType.Monochrome); if (device != -1) deviceType = (int)lgLcdDeviceFamilyType.Monochrome; } else { deviceType = (int)lgLcdDeviceFamilyType.QVGA; }

                // Each branch sizes the bitmap to its panel, clears it to white, shows it once and
                // makes this program the foreground LCD application.
                if (deviceType == (int)lgLcdDeviceFamilyType.Monochrome)
                {
                    LCD = new Bitmap(160, 43);
                    Graphics g = Graphics.FromImage(LCD); g.Clear(Color.White); g.Dispose();
                    DMcLgLCD.LcdUpdateBitmap(device, LCD.GetHbitmap(), (int)lgLcdBmpFormat.Mono);
                    DMcLgLCD.LcdSetAsLCDForegroundApp(device, (int)lgLcdForegroundParameter.Foreground);
                }
                else
                {
                    LCD = new Bitmap(ScreenRect.Width, ScreenRect.Height);
                    Graphics g = Graphics.FromImage(LCD); g.Clear(Color.White); g.Dispose();
                    DMcLgLCD.LcdUpdateBitmap(device, LCD.GetHbitmap(), (int)lgLcdBmpFormat.QVGA);
                    DMcLgLCD.LcdSetAsLCDForegroundApp(device, (int)lgLcdForegroundParameter.Foreground);
                }

                // While deviceType is still -1 the timers never start, so nothing is drawn or
                // polled.
                if (deviceType > 0)
                {
                    DMcLgLCD.LcdSetConfigCallback(cfgCallback);

                    timRefresh.Interval = SettingsMgr.Instance.TimerIntervalInMS;
                    timRefresh.Enabled = true;
                    timInput.Enabled = true;
                }
            }
        }

        /// <summary>
        /// The thresholds are strict: 91 gives red, while 85 and 90 both give orange. A value of 50
        /// stays on the light green brush.
        /// </summary>
        Brush GetColorBrush(int value)
        {
            if (value > 90) return ColorBrushes4[3];
            if (value > 80) return ColorBrushes4[2];
            if (value > 50) return ColorBrushes4[1];
            return ColorBrushes4[0];
        }

        /// <summary>
        /// Saves the last rendered frame as a PNG in the shots folder, named from the local time in
        /// 12-hour form with AM/PM.
        /// </summary>
        void OnLCDShot(object sender, EventArgs e) { if (LCD != null) LCD.Save($"{LCDShotFolder}LCD Shot-{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}.png", System.Drawing.Imaging.ImageFormat.Png); }
        void OnLCDShot3s(object sender, EventArgs e) { timDelayShot.Enabled = true; }
        void OnConfig(object sender, EventArgs e) { ConfigForm = new frmConfig(this); ConfigForm.Show(); }
        void OnExit(object sender, EventArgs e) { this.Close(); }
        /// <summary>
        /// Resources are released in reverse order of setup: the bitmap, then the device, the
        /// connection and finally the library itself.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (LCD != null) LCD.Dispose();
            DMcLgLCD.LcdClose(device);
            DMcLgLCD.LcdDisconnect(connection);
            DMcLgLCD.LcdDeInit();
            if (TrayIcon != null) TrayIcon.Dispose();
        }

        public void btnCallback(int deviceType, int dwButtons) { buttons = (uint)dwButtons; }
        /// <summary>
        /// Records which connection asked for configuration. The refresh tick compares this value
        /// with its own connection.
        /// </summary>
        public void cfgCallback(int cfgConnection) { config = cfgConnection; }

        void Render()
        {
            Graphics g = Graphics.FromImage(LCD);
            g.Clear(Color.White);
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            // The gradient runs top to bottom (90 degrees) from BGColor1 to BGColor2 across the
            // full 320x240 frame.
            LinearGradientBrush GradCol = new LinearGradientBrush(ScreenRect, SettingsMgr.Instance.BGColor1, SettingsMgr.Instance.BGColor2, 90f);
            g.FillRectangle(GradCol, ScreenRect);

            Font drawFont;
            // The monochrome bitmap is only 160x43, so a much smaller font is used there, while
            // the layout coordinates stay the same.
            if (deviceType == (int)lgLcdDeviceFamilyType.Monochrome) drawFont = new Font("Arial", 5, FontStyle.Regular);
            else drawFont = new Font("Arial", 12, FontStyle.Regular);

            int CPUUsage = (int)PCStats.Instance.CPUUsage;
            Brush CPUColBrush = GetColorBrush(CPUUsage);
            Brush RamColBrush = GetColorBrush(PCStats.Instance.RamUsedPerc);

            int GraphBaseline = 140;

            // Usage bars are 3 pixels per percent, so 100% fills 300 of the 320 pixels. The text
            // is drawn over the bar.
            g.FillRectangle(CPUColBrush, new Rectangle(0, 0, CPUUsage * 3, 20));
            g.DrawString($"CPU: {CPUUsage}%", drawFont, SystemBrushes.WindowText, 0, 0);
            g.FillRectangle(RamColBrush, new Rectangle(0, 20, PCStats.Instance.RamUsedPerc * 3, 20));
            g.DrawString($"P-RAM {PCStats.Instance.TotalPhysicialRAM - PCStats.Instance.AvailableRAMInMB}/{PCStats.Instance.TotalPhysicialRAM} ({PCStats.Instance.RamUsedPerc}%)", drawFont, SystemBrushes.WindowText, 0, 20);
            g.DrawString($"# of Processes: {PCStats.Instance.GetProcessCnt()}", drawFont, SystemBrushes.WindowText, 0, 40);
            g.DrawString($"Active: {ProcesInfo.Instance.GetActiveWindowTitle()}", drawFont, SystemBrushes.WindowText, 0, 60);

            // The black graph area runs from y 139 to the bottom edge. The four marker lines sit
            // at y 240, 215, 190 and 165, which are 0, 25, 50 and 75 percent.
            g.FillRectangle(Brushes.Black, new Rectangle(0, 139, ScreenRect.Width, 101));
            for (int loop_line = 0; loop_line < 4; loop_line++)
            {
                int ItemHeight = GraphLocBot - (loop_line * 25);
                g.DrawLine(MarkersGraphPen, new Point(0, ItemHeight), new Point(ScreenRect.Width, ItemHeight));
            }

            // When a history item is selected, a vertical marker at index × 8 pixels and a text
            // line with its time and values point it out.
            if (PCStats.Instance.History.HasValidHistoryIdx)
            {
                g.DrawLine(MarkersGraphPen, new Point(PCStats.Instance.History.SelHistoryIdx * StepWidthX, GraphBaseline), new Point(PCStats.Instance.History.SelHistoryIdx * StepWidthX, ScreenRect.Bottom));
                g.DrawString($"Time: {PCStats.Instance.History.SelectedItem.TimeStamp:HH:mm:ss} CPU:{PCStats.Instance.History.SelectedItem.CPUPerc}% RAM:{PCStats.Instance.History.SelectedItem.RAMPerc}%", drawFont, SystemBrushes.WindowText, 0, 80);
            }

            // Adjacent samples are joined pairwise, so History.Items must hold at least 40
            // entries. Index 0 is drawn at the left edge.
            for (int loop_arr = 1; loop_arr < History.HistoryCnt; loop_arr++)
            {
                g.DrawLine(RamGraphPen, new Point((loop_arr - 1) * StepWidthX, GraphLocBot - PCStats.Instance.History.Items[loop_arr - 1].RAMPerc / HeightDivider), new Point(loop_arr * StepWidthX, GraphLocBot - PCStats.Instance.History.Items[loop_arr].RAMPerc / HeightDivider));
                g.DrawLine(CpuGraphPen, new Point((loop_arr - 1) * StepWidthX, GraphLocBot - PCStats.Instance.History.Items[loop_arr - 1].CPUPerc / HeightDivider), new Point(loop_arr * StepWidthX, GraphLocBot - PCStats.Instance.History.Items[loop_arr].CPUPerc / HeightDivider));
            }

            IntPtr hBitmap = LCD.GetHbitmap();
            if (deviceType == (int)lgLcdDeviceFamilyType.Monochrome) DMcLgLCD.LcdUpdateBitmap(device, hBitmap, (int)lgLcdBmpFormat.Mono);
            else DMcLgLCD.LcdUpdateBitmap(device, hBitmap, (int)lgLcdBmpFormat.QVGA);
            DeleteObject(hBitmap);
            GradCol.Dispose(); drawFont.Dispose(); g.Dispose();
        }

        private void timRefresh_Tick(object sender, EventArgs e)
        {
            // A configuration request from the keyboard opens the config form once and then resets
            // the flag.
            if (config == connection)
            {
                if (ConfigForm == null) ConfigForm = new frmConfig(this);
                ConfigForm.Show(); config = 0;
            }

            // While the config form is visible, sampling and drawing are both suspended.
            if (ConfigForm != null && ConfigForm.Visible) return;

            // Pausing only stops sampling. The frame is still redrawn, so browsing works on the
            // frozen history.
            if (!IsPaused) PCStats.Instance.Update();
            Render();
        }
        private void timDelayShot_Tick(object sender, EventArgs e) { timDelayShot.Enabled = false; OnLCDShot(sender, e); }
        private void timInput_Tick(object sender, EventArgs e)
        {
            // Polled every 250 ms. A held button acts again on each poll, and each button is
            // tested on its own, so several can act in one tick.
            buttons = DMcLgLCD.LcdReadSoftButtons(device);
            if ((buttons & (uint)lgLcdButtonConstants.LGLCDBUTTON_BUTTON0) == (uint)lgLcdButtonConstants.LGLCDBUTTON_BUTTON0) { PCStats.Instance.History.Previous(); Render(); }
            if ((buttons & (uint)lgLcdButtonConstants.LGLCDBUTTON_BUTTON1) == (uint)lgLcdButtonConstants.LGLCDBUTTON_BUTTON1) { PCStats.Instance.History.Next(); Render(); }
            if ((buttons & (uint)lgLcdButtonConstants.LGLCDBUTTON_BUTTON2) == (uint)lgLcdButtonConstants.LGLCDBUTTON_BUTTON2) { IsPaused = !IsPaused; }
        }
    }
}
