/*
 * Stand-in for the performance counters PCStats reads, built only off Windows. Mono has no "Memory"
 * category, so "Memory"/"Available MBytes" is MemAvailable from /proc/meminfo in MB. Every other
 * counter is handed on to System.Diagnostics.PerformanceCounter with the same names.
 */
using System.IO;

namespace G19PerfMon
{
    public class PerformanceCounter
    {
        public string CategoryName { get; set; }
        public string CounterName { get; set; }
        public string InstanceName { get; set; } = "";
        private System.Diagnostics.PerformanceCounter m_Counter;

        public PerformanceCounter() { }

        public PerformanceCounter(string categoryName, string counterName)
        {
            CategoryName = categoryName;
            CounterName = counterName;
        }

        public float NextValue()
        {
            if (CategoryName == "Memory" && CounterName == "Available MBytes") return ReadMemInfoKB("MemAvailable") / 1024;
            if (m_Counter == null) m_Counter = new System.Diagnostics.PerformanceCounter(CategoryName, CounterName, InstanceName);
            return m_Counter.NextValue();
        }

        /// <summary>
        /// Returns the value of one line of /proc/meminfo, such as "MemTotal:  24682000 kB", in kB.
        /// </summary>
        internal static long ReadMemInfoKB(string key)
        {
            foreach (string line in File.ReadLines("/proc/meminfo"))
            {
                if (line.StartsWith(key + ":")) return long.Parse(line.Substring(key.Length + 1).Trim().Split(' ')[0]);
            }
            throw new IOException(key + " is missing from /proc/meminfo");
        }
    }
}
