/*
 * Holds one sample: CPU percentage, RAM percentage and the time it was taken. All three are set
 * only through the constructor and cannot change afterwards.
 */
using System;
namespace G19PerfMon
{
    public class HistoryObj 
    {
        
        /// <summary>
        /// Each read returns a new zeroed sample stamped with the current time, so the 40
        /// placeholders History creates are separate objects.
        /// </summary>
        public static HistoryObj Empty
        {
            get
            {
                return new HistoryObj(0, 0, DateTime.Now);
            }
        }

        private int m_CPUPerc;
        public int CPUPerc
        {
            get
            {
                return m_CPUPerc;
            }
            private set
            {
                m_CPUPerc = value;
            }
        }

        private int m_RAMPerc;
        public int RAMPerc
        {
            get
            {
                return m_RAMPerc;
            }
            private set
            {
                m_RAMPerc = value;
            }
        }

        private DateTime m_TimeStamp;
        public DateTime TimeStamp
        {
            get
            {
                return m_TimeStamp;
            }
            private set
            {
                m_TimeStamp = value;
            }
        }

        /// <summary>
        /// Values are stored as given, with no range check.
        /// </summary>
        public HistoryObj(int cpuPerc, int ramPerc, DateTime timeStamp)
        {
            CPUPerc = cpuPerc;
            RAMPerc = ramPerc;
            TimeStamp = timeStamp;
        }




    }
}
