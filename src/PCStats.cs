/*
 * Samples machine CPU and memory use through Windows performance counters and WMI, and feeds each
 * sample into a History. The constructor sets up both counters and reads total physical RAM once.
 * Update then reads the counters, derives used RAM and its percentage, and appends them to the
 * history. UsedRAM is only recomputed when AvailableRAMInMB is assigned, so it depends on
 * TotalPhysicialRAM already being known.
 */
using System.Diagnostics;
using System;
using System.Management;
namespace G19PerfMon
{
    public class PCStats
    {
        public static PCStats Instance;

        private int m_TotalPhysicialRAM;
        public int TotalPhysicialRAM
        {
            get
            {
                return m_TotalPhysicialRAM;
            }
            private set
            {
                m_TotalPhysicialRAM = value;
            }
        }

        private PerformanceCounter CPUCounter;
        private PerformanceCounter RAMCounter;

        private float m_CPUUsage;
        public float CPUUsage
        {
            get
            {
                return m_CPUUsage;
            }
            private set
            {
                m_CPUUsage = value;
            }
        }

        private float m_AvailableRAMInMB;
        public float AvailableRAMInMB
        {
            get
            {
                return m_AvailableRAMInMB;
            }
            private set
            {
                m_AvailableRAMInMB = value;
                // For example, 16384 MB total and 4096.7 MB available give 16384 - 4096 = 12288 MB
                // used, because the fraction is truncated.
                UsedRAM = TotalPhysicialRAM - (int)value;
            }
        }

        private int m_UsedRAM;
        public int UsedRAM
        {
            get
            {
                return m_UsedRAM;
            }
            private set
            {
                m_UsedRAM = value;
            }
        }

        private int m_RamUsedPerc;
        public int RamUsedPerc
        {
            get
            {
                return m_RamUsedPerc;
            }
            private set
            {
                m_RamUsedPerc = value;
            }
        }
        public History History;

        public PCStats()
        {
            History = new History();

            CPUCounter = new PerformanceCounter();

            CPUCounter.CategoryName = "Processor";
            CPUCounter.CounterName = "% Processor Time";
            CPUCounter.InstanceName = "_Total";

            this.RAMCounter = new PerformanceCounter("Memory", "Available MBytes");
            
            GetTotalPhysicalRAM();
        }

        void GetTotalPhysicalRAM()
        {
            try
            {
                
                // Win32_ComputerSystem reports TotalPhysicalMemory in bytes. Each returned object
                // is divided by 1024 twice and added to the total in megabytes, so 17179869184
                // bytes becomes 16384.
                var searcher = new ManagementObjectSearcher("root\\CIMV2",
    "SELECT * FROM Win32_ComputerSystem");

                this.TotalPhysicialRAM = 0;

                foreach (ManagementObject item in searcher.Get())
                {
                    this.TotalPhysicialRAM += (int)(ulong.Parse(item["TotalPhysicalMemory"].ToString())/1024/1024);
                }

            }
            catch (ManagementException ex)
            {
                throw ex;
            }
        }

        public void Update()
        {
            // A "% Processor Time" counter needs two reads to compute a rate, so the first Update
            // reports 0 for CPU.
            CPUUsage = CPUCounter.NextValue();
            AvailableRAMInMB = RAMCounter.NextValue();
            // Casting to float before dividing avoids integer division: 12288 of 16384 gives 75.
            RamUsedPerc = (int)(((float)UsedRAM / TotalPhysicialRAM) * 100);
            this.History.AddItem((int)CPUUsage, RamUsedPerc);

            // Adding shifts every sample down one index, so stepping an active cursor back keeps
            // it on the same sample. A selection at index 0 drops to -1 and is cleared.
            if (History.SelHistoryIdx > -1)
                History.Previous();
        }

        public int GetProcessCnt()
        {
            return System.Diagnostics.Process.GetProcesses().Length;
        }
    }
}
