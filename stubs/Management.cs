/*
 * Stand-in for WMI, which Mono lacks, built only off Windows. It answers the one query PCStats makes,
 * Win32_ComputerSystem, with one object whose TotalPhysicalMemory is the machine's total memory in
 * bytes, read from /proc/meminfo. ManagementException stays the one from System.Management.
 */
using System.Collections.Generic;

namespace G19PerfMon
{
    public class ManagementObject : Dictionary<string, object> { }

    public class ManagementObjectSearcher
    {
        private readonly string m_Query;

        public ManagementObjectSearcher(string scope, string query) { m_Query = query; }

        public List<ManagementObject> Get()
        {
            var result = new List<ManagementObject>();
            if (m_Query.Contains("Win32_ComputerSystem"))
            {
                result.Add(new ManagementObject { { "TotalPhysicalMemory", (ulong)PerformanceCounter.ReadMemInfoKB("MemTotal") * 1024 } });
            }
            return result;
        }
    }
}
