/*
 * Stand-in for the keyboard's LCD library and the keyboard itself, which are a device and are not
 * rebuilt here. It has only the members that frmMain calls and emulates one panel, chosen by the
 * environment variable LCD_DEVICE: unset or "qvga" the colour 320x240 panel, "mono" the monochrome
 * 160x43 panel, "none" no LCD library at all. Soft-button presses come from a file LcdButtons.txt in
 * the working directory, read and deleted on a poll: a number is the buttons pressed, the word
 * "config" is the LCD manager's configure request.
 */
using System;
using System.IO;

namespace G19PerfMon
{
    public delegate void lgLcdOnConfigureCB(int connection);

    public enum lgLcdDeviceFamilyType { Monochrome = 1, QVGA = 2 }
    public enum lgLcdBmpFormat { Mono = 1, QVGA = 2 }
    public enum lgLcdForegroundParameter { Foreground = 1 }
    public enum lgLcdButtonConstants : uint { LGLCDBUTTON_BUTTON0 = 1, LGLCDBUTTON_BUTTON1 = 2, LGLCDBUTTON_BUTTON2 = 4 }

    public static class DMcLgLCD
    {
        const string ButtonsFile = "LcdButtons.txt";
        const int Connection = 1;
        const int Device = 1;
        static lgLcdOnConfigureCB ConfigCallback;

        static string Emulated { get { return (Environment.GetEnvironmentVariable("LCD_DEVICE") ?? "qvga").ToLowerInvariant(); } }

        public static int LcdInit() { return Emulated == "none" ? 1 : 0; }
        public static int LcdConnectEx(string appFriendlyName, int isAutostartable, int isPersistent) { return Connection; }

        public static int LcdOpenByType(int connection, int deviceType)
        {
            lgLcdDeviceFamilyType panel = Emulated == "mono" ? lgLcdDeviceFamilyType.Monochrome : lgLcdDeviceFamilyType.QVGA;
            return deviceType == (int)panel ? Device : -1;
        }

        public static int LcdUpdateBitmap(int device, IntPtr hBitmap, int format) { return 0; }
        public static int LcdSetAsLCDForegroundApp(int device, int foregroundYesNoFlag) { return 0; }
        public static int LcdSetConfigCallback(lgLcdOnConfigureCB callback) { ConfigCallback = callback; return 0; }

        public static uint LcdReadSoftButtons(int device)
        {
            if (!File.Exists(ButtonsFile)) return 0;
            string pressed = File.ReadAllText(ButtonsFile).Trim();
            File.Delete(ButtonsFile);
            if (pressed == "config")
            {
                if (ConfigCallback != null) ConfigCallback(Connection);
                return 0;
            }
            uint buttons;
            uint.TryParse(pressed, out buttons);
            return buttons;
        }

        public static int LcdClose(int device) { return 0; }
        public static int LcdDisconnect(int connection) { return 0; }
        public static int LcdDeInit() { return 0; }
    }
}
