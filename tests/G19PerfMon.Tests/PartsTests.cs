/*
 * Tests the smaller pieces on their own: the settings file round trip, the Run-key autostart entry
 * through SettingsProp, RAM figures and history shifting in PCStats, and the focused window's
 * title. Settings.xml and the current user's Run key are the same ones FrmMainTests uses, so these
 * tests also touch shared state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

namespace G19PerfMon.Tests
{
    public class PartsTests
    {
        [Fact]
        public void Settings_WriteDefaultsRoundTripAndStopAtABadElement()
        {
            // The finally saves SettingsMgr.Instance again, so Settings.xml ends up holding the
            // shared instance's values instead of this test's.
            try
            {
                File.Delete("Settings.xml");
                // With no file, a new SettingsMgr reports a first run and writes a default file.
                Assert.True(new SettingsMgr().IsFirstRun);
                Assert.Contains("<IsFirstRun>True</IsFirstRun>", File.ReadAllText("Settings.xml"));

                new SettingsMgr { BGColor1 = Color.Red, BGColor2 = Color.FromArgb(10, 20, 30), TimerIntervalInMS = 700, UseTrayIcon = false, IsFirstRun = false }.Save();
                Assert.Contains("<BGColor1>-65536</BGColor1>", File.ReadAllText("Settings.xml"));
                var loaded = new SettingsMgr();
                Assert.Equal(Color.Red.ToArgb(), loaded.BGColor1.ToArgb());
                Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), loaded.BGColor2.ToArgb());
                Assert.Equal(700, loaded.TimerIntervalInMS);
                Assert.False(loaded.UseTrayIcon);
                Assert.False(loaded.IsFirstRun);

                // BGColor2 here isn't a number. Loading keeps BGColor1, leaves BGColor2 black, and
                // leaves the interval at 1000 even though 700 follows. Reading therefore stops at
                // the bad element.
                File.WriteAllText("Settings.xml", "<root><Settings><BGColor1>-65536</BGColor1><BGColor2>blue</BGColor2><TimerIntervalInMS>700</TimerIntervalInMS></Settings></root>");
                var partial = new SettingsMgr();
                Assert.Equal(Color.Red.ToArgb(), partial.BGColor1.ToArgb());
                Assert.Equal(Color.Black, partial.BGColor2);
                Assert.Equal(1000, partial.TimerIntervalInMS);
            }
            finally
            {
                SettingsMgr.Instance.Save();
            }
        }

        [Fact]
        public void AutoStartWithWindows_SetsAndRemovesTheRunEntry()
        {
            var settings = new SettingsProp();

            // True writes Application.ExecutablePath to the G19PerfMon value in the current user's
            // Run key, the same entry AutoStart manages. False removes it again.
            settings.AutoStartWithWindows = true;
            Assert.True(settings.AutoStartWithWindows);
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                Assert.Equal(Application.ExecutablePath, run.GetValue("G19PerfMon"));
            }

            settings.AutoStartWithWindows = false;
            Assert.False(settings.AutoStartWithWindows);
        }

        [Fact]
        public void Update_TakesRamFromTheTotalsAndKeepsTheSelectionOnItsSample()
        {
            var stats = new PCStats();
            // Previous with no selection is expected to pick the newest sample, index 39. Update
            // then appends a sample, the index shifts to 38, and the same object stays selected.
            stats.History.Previous();
            HistoryObj selected = stats.History.SelectedItem;

            stats.Update();

            // Used RAM is total minus available MB, and the percentage truncates. For example,
            // 8000 MB total with 3000 available gives 5000 used and 62 percent, not 62.5.
            Assert.Equal(stats.TotalPhysicialRAM - (int)stats.AvailableRAMInMB, stats.UsedRAM);
            Assert.Equal((int)((float)stats.UsedRAM / stats.TotalPhysicialRAM * 100), stats.RamUsedPerc);
            Assert.InRange(stats.RamUsedPerc, 0, 99);
            Assert.Equal(40, stats.History.Items.Count);
            Assert.Equal(stats.RamUsedPerc, stats.History.Items[39].RAMPerc);
            Assert.Equal(38, stats.History.SelHistoryIdx);
            Assert.Same(selected, stats.History.SelectedItem);

            // Two Next calls move the selection on from 38. The following Update is expected to
            // leave no valid selection, with SelectedItem null.
            stats.History.Next();
            stats.History.Next();
            stats.Update();
            Assert.False(stats.History.HasValidHistoryIdx);
            Assert.Null(stats.History.SelectedItem);
        }

        /// <summary>
        /// Calls into libX11 to hand input focus to a window directly on the X display.
        /// </summary>
        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);

        [Fact]
        public void ActiveWindowTitle_IsTheFocusedWindowsTitle()
        {
            using (var window = new Form { Text = "Title Probe" })
            {
                window.Show();
                Application.DoEvents();
                // Under Xvfb no window manager hands out the focus, so the test gives it.
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                XSetInputFocus(display, window.Handle, 0, IntPtr.Zero);
                XCloseDisplay(display);

                // The title must come from the window that was just given input focus.
                Assert.Equal("Title Probe", new ProcesInfo().GetActiveWindowTitle());
            }
        }
    }
}
