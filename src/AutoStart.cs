/*
 * Reads, sets and removes the program's entry in the current user's Run key of the registry, which
 * starts the executable with Windows.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace G19PerfMon
{
    public static class AutoStart
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "G19PerfMon";

        public static bool IsAutoStartEnabled()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                return key != null && key.GetValue(ValueName) != null;
            }
        }

        public static void SetAutoStart()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue(ValueName, Application.ExecutablePath);
            }
        }

        public static void UnSetAutoStart()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.DeleteValue(ValueName, false);
            }
        }
    }
}
