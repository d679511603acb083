/*
 * Holds one post-back's data as a flat string array in which each key is followed by its value,
 * plus a copy of the previous round's array, a message array and an optional single modifier. Add
 * appends to the current pairs or replaces them. Clear moves the current pairs into the prior
 * slot, then empties the current pairs and the modifier, so Get reads this round and GetPrior
 * reads the last one. Lookups scan the array in order and return an empty string, not null, when a
 * key is missing. GetLinkPoints checks a stored value against the draw area's MCD manager, so a
 * draw area must be set first.
 */
using System;

using System.Collections;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PostBackManager : IDisposable
    {
        private bool disposed = false;            // is it disposed
        /// <summary>
        /// Draw area whose MCD manager GetLinkPoints uses; set by the second constructor or by
        /// SetDac.
        /// </summary>
        private DrawAreaControl dac = null;
        private CommonSettings.CurrentSettings pgmset = null;
        /// <summary>
        /// Snapshot of PostBackData taken by Clear; it survives until ClearPrior or the next Clear
        /// that finds current data.
        /// </summary>
        private string[] PostBackDataPrior = null;
        /// <summary>
        /// Flat pairs: a key at index i, its value at i + 1; null means empty.
        /// </summary>
        private string[] PostBackData = null;
        private string[] PostBackMessageData = null;
        /// <summary>
        /// When set by Add, it holds exactly one entry; GetModifier maps key positions onto it.
        /// </summary>
        private string[] PostBackModifierData = null;

        public bool PostBack = false;

        #region Constructors
        public PostBackManager()
        {
            ClearAll();
        }

        /// <summary>
        /// Chains to the parameterless constructor, which already clears, and needs a non-null
        /// drawarea because it reads the app settings through it.
        /// </summary>
        public PostBackManager(DrawAreaControl drawarea)
            : this()
        {
            dac = drawarea;
            pgmset = drawarea.GetApp().PgmSet;

            ClearAll();
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is set even when disposing is false, so a second Dispose call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed == false)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    Close();
                }
            }
            disposed = true;
        }
        #endregion


        #region General Methods
        public void Close()
        {
            try
            {
                ClearAll();
            }
            catch
            {
            }
        }

        public void ClearAll()
        {
            Clear();
            ClearMessages();
        }

        public int Count()
        {
            if (PostBackData != null)
            {
                return PostBackData.Length;
            }
            return 0;
        }

        public int CountPrior()
        {
            if (PostBackDataPrior != null)
            {
                return PostBackDataPrior.Length;
            }
            return 0;
        }

        public int CountMessages()
        {
            if (PostBackMessageData != null)
            {
                return PostBackMessageData.Length;
            }
            return 0;
        }

        public void ClearModifier()
        {
            PostBackModifierData = null;
        }

        /// <summary>
        /// Copies the current pairs into the prior array before dropping them. If there are no
        /// current pairs, the old prior array is kept, so GetPrior can still answer from an earlier
        /// round.
        /// </summary>
        public void Clear()
        {
            if (Count() > 0)
            {
                PostBackDataPrior = new string[Count()];
                int i = 0;
                foreach (string data in PostBackData)
                {
                    PostBackDataPrior[i] = data;
                    i++;
                }
            }
            PostBackData = null;
            PostBackModifierData = null;
        }
        public void ClearPrior()
        {
            if (CountPrior() > 0)
            {
                PostBackDataPrior = null;
            }
        }
        public void ClearMessages()
        {
            PostBackMessageData = null;
        }
        public void SetDac(DrawAreaControl data)
        {
            dac = data;
            pgmset = dac.GetApp().PgmSet;
        }
        public void Add(string[] data)
        {
           Add(data, false);
        }
        /// <summary>
        /// The caller's array is stored by reference when it becomes the whole data set, so later
        /// Replace calls write into that same array.
        /// </summary>
        public void Add(string[] data, bool clearfirst)
        {
            Add(data, clearfirst, null);
        }

        /// <summary>
        /// When clearfirst is true, or nothing is stored yet, data replaces the current pairs
        /// outright. Otherwise a new array is built with the old pairs first and then the new ones:
        /// 4 stored + 2 added gives 6. A non-empty modifier then replaces any earlier one, even on
        /// an append.
        /// </summary>
        public void Add(string[] data, bool clearfirst, string modifier)
        {
            if (clearfirst)
            {
                PostBackModifierData = null;
            }
            if (Count() == 0 || clearfirst == true)
                PostBackData = data;
            else
            {
                ArrayList u = new ArrayList();
                for (int i = 0; i < PostBackData.Length; i++)
                {
                    u.Add(PostBackData[i]);
                }

                for (int j = 0; j < (data.Length); j++)
                {
                    u.Add(data[j]);
                }

                PostBackData = new string[u.Count];
                int k = 0;
                foreach (string x in u)
                {
                    PostBackData[k] = x;
                    k++;
                }
            }
            if (!string.IsNullOrEmpty(modifier))
            {
                PostBackModifierData = new string[] { modifier };
            }
        }

        /// <summary>
        /// Finds the key's position i and uses i / 2 as the modifier slot: a key at index 0 or 1
        /// maps to slot 0, and a key at index 2 maps to slot 1. Add stores only one modifier, so
        /// only matches in the first two positions can return it.
        /// </summary>
        public string GetModifier(string key)
        {
            if (Count() != 0)
            {
                if (PostBackModifierData != null)
                {
                    int count = PostBackData.Length;
                    for (int i = 0; i < count; i++)
                    {
                        if (PostBackData[i] == key)
                        {
                            int cell = i/2;
                            if (cell < PostBackModifierData.Length)
                            {
                                return PostBackModifierData[cell];
                            }
                        }
                    }
                }

            }
            return "";
        }

        /// <summary>
        /// The match is tested at every index, not just even ones, so a value whose text equals the
        /// key is also found. A key in the last position has no value, so the scan stops and
        /// returns "".
        /// </summary>
        public string Get(string key)
        {
            if (Count() != 0)
            {
                int count = PostBackData.Length;
                for (int i = 0; i < count; i++)
                {
                    if (PostBackData[i] == key)
                    {
                        if (i < (count-1))
                        {
                            return PostBackData[i+1];
                        }
                        break;
                    }
                }
            }
            return "";
        }
        public string GetPrior(string key)
        {
            if (CountPrior() != 0)
            {
                int count = PostBackDataPrior.Length;
                for (int i = 0; i < count; i++)
                {
                    if (PostBackDataPrior[i] == key)
                    {
                        if (i < (count - 1))
                        {
                            return PostBackDataPrior[i + 1];
                        }
                        break;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Overwrites the value after every occurrence of the key, not just the first, and returns
        /// "" in every case.
        /// </summary>
        public string Replace(string key, string newData)
        {
            if (Count() != 0)
            {
                int count = PostBackData.Length;
                for (int i = 0; i < count; i++)
                {
                    if (PostBackData[i] == key)
                    {
                        if (i < (count - 1))
                        {
                            PostBackData[i + 1] = newData;
                        }
                    }
                }
            }
            return "";
        }
        public string GetAt(int cell)
        {
            if (Count() > cell)
            {
                return PostBackData[cell];
            }
            return "";
        }
        /// <summary>
        /// Parses the text as a double and casts it to uint, so "3.7" gives 3; empty, unparsable or
        /// out-of-range cells give 0.
        /// </summary>
        public uint GetUInt32At(int cell)
        {
            if (Count() > cell)
            {
                string strcell = PostBackData[cell];
                if (!string.IsNullOrEmpty(strcell))
                {
                    try
                    {
                        double v = 0.0;
                        if (double.TryParse(strcell, out v))
                        {
                            return (uint) v;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return 0;
        }

        public string[] GetAll()
        {
            return PostBackData;
        }

        /// <summary>
        /// Always returns a two-element array of the key and its value, with "" as the value when
        /// the key is missing or has no following value.
        /// </summary>
        public string[] GetSingleWithKey(string key)
        {
            if (Count() != 0)
            {
                int count = PostBackData.Length;
                for (int i = 0; i < count; i++)
                {
                    if (PostBackData[i] == key)
                    {
                        if (i < (count - 1))
                        {
                            return new string[] {key, PostBackData[i + 1]};
                        }
                        break;
                    }
                }
            }
            return new string[] { key, "" };
        }

        /// <summary>
        /// True only when the key is found with a value after it; a key in the last position counts
        /// as absent.
        /// </summary>
        public bool ContainsData(string key)
        {
            if (Count() != 0)
            {
                int count = PostBackData.Length;
                for (int i = 0; i < count; i++)
                {
                    if (PostBackData[i] == key)
                    {
                        if (i < (count - 1))
                        {
                            return true;
                        }
                        break;
                    }
                }
            }
            return false;

        }
        public bool ContainsPriorData(string key)
        {
            if (PostBackDataPrior != null && PostBackDataPrior.Length != 0)
            {
                int count = PostBackDataPrior.Length;
                for (int i = 0; i < count; i++)
                {
                    if (PostBackDataPrior[i] == key)
                    {
                        if (i < (count - 1))
                        {
                            return true;
                        }
                        break;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// All or nothing: each decoded point must be a file point in the draw area's MCD manager.
        /// If any point fails, or none are decoded, the result is null. Points that fail are zeroed
        /// in the decoded array before it is dropped.
        /// </summary>
        public uint[] GetLinkPoints(string lastType)
        {
            int countok = 0;
            uint[] returnlinkpoints = File_MCD.MCDtools.GetLinkPoints(Get(lastType));
            if (returnlinkpoints != null && returnlinkpoints.Length != 0)
            {
                for (int i = 0; i < returnlinkpoints.Length; i++)
                {
                    if (!dac.MCDMng.IsFilePoint(returnlinkpoints[i]))
                    {
                        returnlinkpoints[i] = 0;
                    }
                    else
                    {
                        countok++;
                    }
                }
                if (countok != returnlinkpoints.Length)
                {
                    countok = 0;
                }
            }
            if (countok == 0)
            {
                return null;
            }
            else
            {
                return returnlinkpoints;
            }
        }

        #endregion
    }
}
