using System;
using System.Collections;
using File_MCD;
using JaltaRa;
using Base;
using File_MCD.Entities;
using Base.Drawing;
using System.Text;
using CommonSettings;
using ResourcesBase;
namespace DrawTools
{
    /// <summary>
    /// Loads the program tips and hands them out at random.
    /// </summary>
    public class TipTopicManager : IDisposable
    {
        private bool disposed;
        CommonSettings.CurrentSettings pgmset;

        private ArrayList tips = new ArrayList();
        /// <summary>
        /// Prepare this object as like a constructor.
        /// </summary>
        public TipTopicManager()
            : base()
        {
            // Clear(bool) does nothing here, so the tips list keeps its contents.
            Clear(true);
        }
        /// <summary>
        /// Prepare this object as like a constructor.
        /// </summary>
        public TipTopicManager(CommonSettings.CurrentSettings settings)
            : this()
        {
            pgmset = settings;
            Clear(true);
        }
        /// <summary>
        /// Override function for IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Close();

                }
            }
            disposed = true;
        }
        /// <summary>
        ///  Override for IDisposable
        /// </summary>
        public void Close()
        {
            try
            {
                Clear();
            }
            catch { }
        }
        /// <summary>
        /// Remove all items from collection, but do not create a new collection.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Number of items in container.
        /// </summary>
        public int Count()
        {
            // This always returns zero, even when tips are loaded.
            return 0;
        }

        /// <summary>
        /// The seed comes from the clock ticks, so the order of tips changes from run to run.
        /// </summary>
        private Random shuffle1 = new Random((int)DateTime.Now.Ticks);
        public void Clear(bool create)
        {
        }

        public void LoadTips()
        {
            // Tips load only once; later calls do nothing while the list has any tips.
            if (tips.Count == 0)
            {
                string key0 = "Application.Tips.";

                int ix = 1000;
                int badcount = 0;
                string text;
                text =ResourcesBase.PDN_Resources.GetString(key0 + ix.ToString() + ".Text");
                // Keys from 1000 to 1999 are read, and reading stops after ten missing keys in
                // total, not ten in a row.
                while (ix < 2000 & badcount < 10)
                {
                    if (string.IsNullOrEmpty(text))
                        badcount++;
                    else
                        tips.Add(text);
                    ix++;
                    text = ResourcesBase.PDN_Resources.GetString(key0 + ix.ToString() + ".Text");
                }
            }
        }
        public string GetTip()
        {
            // An empty list gives zero here, which is not less than the count, so the default
            // caption is returned instead.
            int flag = shuffle1.Next(0, tips.Count);
            if (flag < tips.Count)
                return (string)tips[flag];
            else
                return "Program Tips";
        }

        public int GetTipImageKey(int range)
        {
            // The result is between 0 and range - 1; a range of zero gives 0, and a negative range
            // throws.
            return shuffle1.Next(0, range);
        }
    }
}
