/*
 * Keeps a rolling window of the last 40 CPU and RAM samples, oldest at index 0 and newest at index
 * 39, plus an optional cursor into it. AddItem shifts the window by one. Next and Previous move
 * the cursor, whose setter wraps it and refreshes SelectedItem. AddItem does not move the cursor,
 * so a caller that wants the selection to stay on the same sample must call Previous after each
 * add.
 */
using System.Collections.Generic;
using System;
namespace G19PerfMon
{
    public class History
    {
        public const int HistoryCnt = 40;
        public List<HistoryObj> Items = new List<HistoryObj>(HistoryCnt);

        /// <summary>
        /// -1 means no sample is selected.
        /// </summary>
        private int m_SelHistoryIdx = -1;

        public bool HasValidHistoryIdx
        {
            get
            {

                return (SelHistoryIdx >= 0 && SelHistoryIdx < HistoryCnt);
            }
        }

        public int SelHistoryIdx
        {
            get
            {
                return m_SelHistoryIdx;
            }
            private set
            {
                // How the wrapping works: Previous from 0 gives -1 and clears the selection,
                // Previous from -1 gives -2 and lands on 39, and Next from 39 gives 40 and lands
                // on 0.
                if (value < -1)
                {
                    m_SelHistoryIdx = HistoryCnt-1;
                }
                else if (value == HistoryCnt)
                {
                    m_SelHistoryIdx = 0;
                }
                else
                {
                    m_SelHistoryIdx = value;
                }

                if (HasValidHistoryIdx)
                {
                    SelectedItem = Items[SelHistoryIdx];
                }
                else
                {
                    SelectedItem = null;
                }
            }
        }

        private HistoryObj m_SelectedItem;
        public HistoryObj SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            private set
            {
                m_SelectedItem = value;
            }
        }

        public History()
        {
            // Pre-filling keeps Items at exactly HistoryCnt entries from the start, so indexing by
            // the cursor and RemoveAt(0) in AddItem always find an element.
            for (int Idx = 0; Idx < HistoryCnt; Idx++)
            {
                Items.Add(HistoryObj.Empty);
            }
        }

        public void AddItem(int cpuPerc, int ramPerc)
        {
            // Dropping the oldest before appending keeps the count at 40 and moves every existing
            // sample down one index.
            Items.RemoveAt(0);
            Items.Add(new HistoryObj(cpuPerc, ramPerc, DateTime.Now));
           
        }

        public void Next()
        {
            SelHistoryIdx++;
        }

        public void Previous()
        {
            SelHistoryIdx--;
        }
    }
}
