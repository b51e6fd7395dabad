/*
 * Reads the title of the current foreground window through user32 calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace G19PerfMon
{
    public class ProcesInfo
    {
        public static ProcesInfo Instance;

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out uint ProcessId);

        public string GetActiveWindowTitle()
        {
            const int nChars = 256;
            StringBuilder Buff = new StringBuilder(nChars);
            IntPtr handle = GetForegroundWindow();

            // At most 255 characters plus the terminator are copied. The method returns null when
            // the window has no title text, and Render prints that as an empty title.
            if (GetWindowText(handle, Buff, nChars) > 0)
            {
                return Buff.ToString();
            }
            return null;
        }
    }
}
