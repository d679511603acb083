/*
 * Loads tip strings from the resources under keys "Application.Tips.N.Text" into a list once, then
 * hands out a random tip or a random image index from one clock-seeded Random. LoadTips must run
 * before GetTip can return a real tip; with an empty list GetTip returns the fallback text.
 */
using CommonSettings;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using ControlBase;
using ResourcesBase;

namespace DrawTools
{
    [ComVisible(false)]
    public class TipTopicManager : IDisposable
    {
        // Flag: Has Dispose already been called?
        private bool disposed;
        private CurrentSettings pgmset;
        private ArrayList tips = new ArrayList();
        /// <summary>
        /// Seeded from the tick count cast to int; in the default unchecked context this cast keeps
        /// only the low 32 bits.
        /// </summary>
        private Random shuffle1;

        public TipTopicManager()
        {
            shuffle1 = new Random((int)DateTime.Now.Ticks);
            Clear(true);
        }


        public TipTopicManager(CurrentSettings settings)
            : this()
        {
            pgmset = settings;
            Clear(true);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                if (disposing)
                {
                    Close();
                }
            }
            disposed = true;
        }

        public void Close()
        {
            try
            {
                Clear();
            }
            catch
            {
            }
        }

        public void Clear()
        {
            this.Clear(false);
        }

        public int Count()
        {
            return 0;
        }

        public void Clear(bool create)
        {
        }

        /// <summary>
        /// Runs only while the list is empty. It scans numbers upward from 1000 and stops at 2000
        /// or after the tenth empty lookup in total, not in a row. For example, if only 1000 to
        /// 1004 exist, the loop stops after 1014 with 5 tips.
        /// </summary>
        public void LoadTips()
        {
            if (tips.Count == 0)
            {
                string pre = "Application.Tips.";
                int current = 1000;
                int broken = 0;

                string tip = PDN_Resources.GetString(pre + current.ToString() + ".Text");

                while (current < 2000 & broken < 10)
                {
                    if (string.IsNullOrEmpty(tip))
                    {
                        broken++;
                    }
                    else
                    {
                        tips.Add(tip);
                    }
                    current++;
                    tip = PDN_Resources.GetString(pre + current.ToString() + ".Text");
                }
            }
        }

        public string GetTip()
        {
            // Next(0, 0) returns 0, so with no tips the index equals Count and the fallback text
            // is returned.
            int current = shuffle1.Next(0, tips.Count);
            if (current < tips.Count)
                return (string)tips[current];
            return "Program Tips";
        }

        public int GetTipImageKey(int range)
        {
            // The result lies from 0 to range minus 1. A range of 0 gives 0, and a negative range
            // makes Next throw ArgumentOutOfRangeException.
            return shuffle1.Next(0, range);
        }

    }
}
