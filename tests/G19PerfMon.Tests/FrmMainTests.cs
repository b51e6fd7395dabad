/*
 * Drives frmMain end to end by invoking its private load, timer, menu and button handlers through
 * reflection. The LCD_DEVICE environment variable picks the emulated panel, and writing
 * LcdButtons.txt feeds soft-button presses. xUnit builds a fresh form for each test, and Dispose
 * closes it and clears LCD_DEVICE, so an unset variable falls back to the colour panel. The tests
 * share process-wide state: SettingsMgr.Instance, PCStats.Instance's history, Settings.xml, the
 * Run registry entry and the working directory. Parallel runs are turned off because tests running
 * at once would overwrite each other's state.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace G19PerfMon.Tests
{
    /// <summary>
    /// Drives frmMain as the program does, through its own load, timer and menu handlers, on the
    /// LCD stand-in.
    /// </summary>
    public class FrmMainTests : IDisposable
    {
        // Under the test runner the test host is the executable, so frmMain_Load looks beside it.
        static readonly string ShotFolder = Path.Combine(Application.StartupPath, "LCD Shots");
        /// <summary>
        /// Start shows this form. Tests that never call Start, such as the colour-threshold test,
        /// work on a form that was never loaded.
        /// </summary>
        readonly frmMain Form = new frmMain();

        /// <summary>
        /// Copies Icon.ico from the working directory to Application.StartupPath only when the copy
        /// is missing. File.Copy without overwrite throws if the destination exists, which would
        /// break every test after the first.
        /// </summary>
        public FrmMainTests()
        {
            string icon = Path.Combine(Application.StartupPath, "Icon.ico");
            if (!File.Exists(icon)) File.Copy("Icon.ico", icon);
        }

        /// <summary>
        /// Runs after each test. The form is closed only when it isn't disposed yet, because the
        /// missing-keyboard and exit tests dispose it themselves and closing a disposed form
        /// throws.
        /// </summary>
        public void Dispose()
        {
            if (!Form.IsDisposed) Form.Close();
            Environment.SetEnvironmentVariable("LCD_DEVICE", null);
        }

        /// <summary>
        /// Reaches frmMain's private instance members by name. A misspelled name yields a null
        /// FieldInfo or MethodInfo, and the test then fails with a NullReferenceException rather
        /// than a clear message.
        /// </summary>
        object Field(string name) { return typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form); }
        object Call(string name, params object[] args) { return typeof(frmMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args); }
        /// <summary>
        /// Calls an event handler with a null sender and empty arguments, which stands for a timer
        /// tick or menu click.
        /// </summary>
        void Handler(string name) { Call(name, null, EventArgs.Empty); }
        /// <summary>
        /// Points at PCStats.Instance, which outlives each test. Assertions therefore compare
        /// against items captured earlier in the same test, never against fixed contents.
        /// </summary>
        History History { get { return PCStats.Instance.History; } }

        /// <summary>
        /// LcdInit and LcdOpenByType read LCD_DEVICE on every call, so the panel has to be set
        /// before Show raises Load. DoEvents then pumps the pending messages so start-up has
        /// finished before the asserts run.
        /// </summary>
        void Start(string lcdDevice)
        {
            Environment.SetEnvironmentVariable("LCD_DEVICE", lcdDevice);
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Writes a button mask (1, 2 or 4 for buttons 0, 1 and 2) or the word config. The button
        /// poll reads the file and then deletes it, so running the input timer's handler once
        /// consumes the press.
        /// </summary>
        void Press(string buttons)
        {
            File.WriteAllText("LcdButtons.txt", buttons);
            Handler("timInput_Tick");
        }

        /// <summary>
        /// The first-run flag is set and the Run entry removed beforehand. The asserts can then
        /// show that loading clears the flag in Settings.xml and registers autostart. The counter
        /// checks that Load fires exactly once.
        /// </summary>
        [Fact]
        public void Start_LoadsOnceClearsFirstRunAndStartsTrayAndTimers()
        {
            SettingsMgr.Instance.IsFirstRun = true;
            SettingsMgr.Instance.Save();
            AutoStart.UnSetAutoStart();
            int loads = 0;
            Form.Load += (s, e) => loads++;

            Start("qvga");

            Assert.Equal(1, loads);
            Assert.Contains("<IsFirstRun>False</IsFirstRun>", File.ReadAllText("Settings.xml"));
            Assert.True(AutoStart.IsAutoStartEnabled());
            Assert.True(Directory.Exists(ShotFolder));
            var menu = ((NotifyIcon)Field("TrayIcon")).ContextMenu;
            // Separators are menu items whose text is "-", so they count among the six entries.
            Assert.Equal(new[] { "Take LCD-Shot", "Take LCD-Shot (3s delay)", "-", "Config", "-", "Exit" }, menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
            Assert.Equal(new Size(320, 240), ((Bitmap)Field("LCD")).Size);
            var refresh = (Timer)Field("timRefresh");
            Assert.True(refresh.Enabled);
            Assert.Equal(SettingsMgr.Instance.TimerIntervalInMS, refresh.Interval);
            Assert.True(((Timer)Field("timInput")).Enabled);
        }

        /// <summary>
        /// With LCD_DEVICE set to none, LcdInit returns 1. The form is expected to show a message
        /// naming the missing keyboard and then dispose itself.
        /// </summary>
        [Fact]
        public void Start_WithoutKeyboard_ShowsTheMessageAndCloses()
        {
            string message = null;
            // The message box blocks inside Show, so a form timer is started beforehand. It ticks
            // from the box's own message loop, reads the box's text and closes the box, which lets
            // Start return.
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Hardware not found.").ToArray())
                {
                    // Reads the text through the message-box form's private msgbox_text field.
                    message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.Close();
                }
            };
            closer.Start();
            Start("none");
            closer.Stop();

            Assert.Contains("The G-keyboard was not detected", message);
            Assert.True(Form.IsDisposed);
        }

        /// <summary>
        /// The value mono makes LcdOpenByType accept only the Monochrome family. The form is
        /// therefore expected to settle on that type and a 160x43 bitmap.
        /// </summary>
        [Fact]
        public void Start_OnMonochromePanel_DrawsOnTheSmallBitmap()
        {
            Start("mono");
            Handler("timRefresh_Tick");

            Assert.Equal((int)lgLcdDeviceFamilyType.Monochrome, Form.deviceType);
            Assert.Equal(new Size(160, 43), ((Bitmap)Field("LCD")).Size);
        }

        [Fact]
        public void Refresh_SamplesAndDrawsTheFrame()
        {
            Start("qvga");
            SettingsMgr.Instance.BGColor1 = Color.Red;
            SettingsMgr.Instance.BGColor2 = Color.Blue;
            // Keeps the newest sample, index 39 of the 40 items, to show that a tick replaces it
            // with a new one.
            HistoryObj last = History.Items[39];

            Handler("timRefresh_Tick");

            Assert.NotSame(last, History.Items[39]);
            Assert.Equal(PCStats.Instance.RamUsedPerc, History.Items[39].RAMPerc);
            var lcd = (Bitmap)Field("LCD");
            // The right-edge pixel at mid-height should blend the red and blue background colours
            // with no green. The pixel at row 150 is expected to be black.
            Color gradient = lcd.GetPixel(319, 120);
            Assert.True(gradient.R > 0 && gradient.B > 0 && gradient.G == 0, gradient.ToString());
            Assert.Equal(Color.Black.ToArgb(), lcd.GetPixel(319, 150).ToArgb());

            // Each frame's bitmap handle (320x240x4 bytes) is freed once the device has it.
            long before = Process.GetCurrentProcess().WorkingSet64;
            // Each 320x240x4 frame is 307200 bytes, so 300 leaked frames would add about 88 MB.
            // The bound of 30 << 20 bytes (30 MB) allows ordinary growth but not that leak.
            for (int frame = 0; frame < 300; frame++) Call("Render");
            long grown = Process.GetCurrentProcess().WorkingSet64 - before;
            Assert.True(grown < 30 << 20, $"{grown >> 20} MB more after 300 frames");
        }

        /// <summary>
        /// Checks both sides of every threshold: 50 or less is light green, 51 to 80 dark green, 81
        /// to 90 orange, and 91 or more red. The form is never shown here.
        /// </summary>
        [Fact]
        public void LoadColours_FollowTheThresholds()
        {
            Func<int, Color> colour = value => ((SolidBrush)Call("GetColorBrush", value)).Color;
            Assert.Equal(Color.LightGreen, colour(50));
            Assert.Equal(Color.DarkGreen, colour(51));
            Assert.Equal(Color.DarkGreen, colour(80));
            Assert.Equal(Color.Orange, colour(81));
            Assert.Equal(Color.Orange, colour(90));
            Assert.Equal(Color.Red, colour(91));
        }

        /// <summary>
        /// With no selection, mask 2 selects index 0 and mask 1 selects index 39. Mask 1 from index
        /// 0 clears the selection, and mask 2 from index 39 wraps back to 0.
        /// </summary>
        [Fact]
        public void SoftButtons_BrowseTheHistoryAndWrap()
        {
            Start("qvga");

            Press("2");
            Assert.Equal(0, History.SelHistoryIdx);
            Assert.Same(History.Items[0], History.SelectedItem);
            Press("1");
            Assert.False(History.HasValidHistoryIdx);
            Press("1");
            Assert.Equal(39, History.SelHistoryIdx);
            Press("2");
            Assert.Equal(0, History.SelHistoryIdx);
        }

        /// <summary>
        /// Mask 4 toggles a pause. While paused, a refresh tick keeps the newest sample but still
        /// repaints with the new colours, and browsing still works; a second press resumes
        /// sampling.
        /// </summary>
        [Fact]
        public void SoftButton2_PausesSamplingButKeepsDrawing()
        {
            Start("qvga");
            Press("4");
            HistoryObj last = History.Items[39];
            // Both colours are red, so the edge pixel checked below is plain red however the two
            // are blended.
            SettingsMgr.Instance.BGColor1 = SettingsMgr.Instance.BGColor2 = Color.Red;

            Handler("timRefresh_Tick");
            Press("2");

            Assert.Same(last, History.Items[39]);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)Field("LCD")).GetPixel(319, 120).ToArgb());
            Assert.Equal(0, History.SelHistoryIdx);
            Press("4");
            Handler("timRefresh_Tick");
            Assert.NotSame(last, History.Items[39]);
        }

        [Fact]
        public void TrayMenu_TakesLcdShotsNowAndDelayed()
        {
            Start("qvga");
            // Empties the shot folder so Single sees only this test's file.
            foreach (string old in Directory.GetFiles(ShotFolder)) File.Delete(old);

            Handler("OnLCDShot");
            string shot = Assert.Single(Directory.GetFiles(ShotFolder));
            // The name carries the capture time to the second and a trailing word part. The
            // forward slash in the pattern means it matches Unix-style paths only.
            Assert.Matches(@"/LCD Shot-\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d-\w*\.png$", shot);
            using (Image image = Image.FromFile(shot)) Assert.Equal(new Size(320, 240), image.Size);
            File.Delete(shot);

            // The delayed shot must not exist at once. The loop pumps messages so the form's timer
            // can tick, and gives up after 30 seconds. The delay timer must be stopped once the
            // file is written.
            Handler("OnLCDShot3s");
            Assert.Empty(Directory.GetFiles(ShotFolder));
            var waited = Stopwatch.StartNew();
            while (Directory.GetFiles(ShotFolder).Length == 0 && waited.Elapsed.TotalSeconds < 30) { Application.DoEvents(); Thread.Sleep(50); }
            File.Delete(Assert.Single(Directory.GetFiles(ShotFolder)));
            Assert.False(((Timer)Field("timDelayShot")).Enabled);
        }

        [Fact]
        public void Config_PausesAndSaveStoresAndAppliesTheSettings()
        {
            Start("qvga");
            // Opening config pauses sampling, shown by the newest item staying in place after a
            // tick. The grid edits its own SettingsProp, so nothing reaches SettingsMgr until Save
            // is clicked.
            Handler("OnConfig");
            var config = (frmConfig)Field("ConfigForm");
            HistoryObj last = History.Items[39];
            Handler("timRefresh_Tick");
            Assert.Same(last, History.Items[39]);

            var settings = (SettingsProp)config.Controls.OfType<PropertyGrid>().Single().SelectedObject;
            settings.TimerIntervalInMS = 1500;
            settings.BGColor1 = Color.Red;
            config.Controls.OfType<Button>().Single().PerformClick();

            Assert.False(config.Visible);
            Assert.Equal(1500, ((Timer)Field("timRefresh")).Interval);
            Assert.Equal(Color.Red.ToArgb(), SettingsMgr.Instance.BGColor1.ToArgb());
            string file = File.ReadAllText("Settings.xml");
            Assert.Contains("<TimerIntervalInMS>1500</TimerIntervalInMS>", file);
            // -65536 is Color.Red's ARGB value 0xFFFF0000 read as a signed int.
            Assert.Contains("<BGColor1>-65536</BGColor1>", file);
        }

        /// <summary>
        /// frmConfig only hides itself when the user closes it. Each config request is followed by
        /// a refresh tick, after which the same ConfigForm instance must be visible again on both
        /// passes.
        /// </summary>
        [Fact]
        public void KeyboardConfigRequest_OpensTheFormAgainAfterItWasClosed()
        {
            Start("qvga");
            for (int request = 0; request < 2; request++)
            {
                Press("config");
                Handler("timRefresh_Tick");
                var config = (frmConfig)Field("ConfigForm");
                Assert.True(config.Visible);
                config.Close();
                Assert.False(config.Visible);
            }
        }

        /// <summary>
        /// After OnExit the form is disposed and the tray icon has raised Disposed. The LCD bitmap
        /// is disposed too, so reading its Width throws ArgumentException.
        /// </summary>
        [Fact]
        public void Exit_ReleasesTheLcdAndTheTrayIcon()
        {
            Start("qvga");
            var lcd = (Bitmap)Field("LCD");
            bool trayDisposed = false;
            ((NotifyIcon)Field("TrayIcon")).Disposed += (s, e) => trayDisposed = true;

            Handler("OnExit");

            Assert.True(Form.IsDisposed);
            Assert.True(trayDisposed);
            Assert.Throws<ArgumentException>(() => lcd.Width);
        }
    }
}
