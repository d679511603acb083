/*
 * Holds a flat list of strings read as key/value pairs, with a key at one index and its value at
 * the next. It also keeps a copy of the previous list, a message list and a modifier list. Add
 * either replaces the list or appends to it, and the lookup methods scan for a key and then read
 * or change the element after it. Clear moves the current list into the prior copy before emptying
 * it, so the prior lookups answer for the last non-empty set. GetLinkPoints needs the draw area,
 * so either the DrawAreaControl constructor or SetDac must run first.
 */
using System;
using System.Collections;
using ControlBase;
using ControlBase.CaldeLin;
using File_MCD;
using Base;
using Base.Drawing;
using Base.Images;
using File_MCD.Files;
using File_MCD.MC_Constants;
using Microsoft.SqlServer.Server;
using JaltaRa.Tools;
using JaltaRa;
using CommonSettings;

namespace DrawTools
{
    public class PostBackManager : IDisposable
    {
        private bool disposed = false; // signal variable
        /// <summary>
        /// Draw area used by GetLinkPoints to check point numbers; null until set by the second
        /// constructor or SetDac.
        /// </summary>
        private DrawAreaControl dac;
        private CurrentSettings pgmset;
        /// <summary>
        /// Copy of the last non-empty PostBackData, taken by Clear; a Clear made while the current
        /// list is empty leaves it as it was.
        /// </summary>
        private string[] PostBackDataPrior = null;
        /// <summary>
        /// Flat key/value list: a key at index x pairs with the value at x + 1; null means empty.
        /// </summary>
        private string[] PostBackData = null;
        private string[] PostBackMessageData = null;
        /// <summary>
        /// Modifiers indexed by pair number (data index / 2); Add stores at most one entry, so only
        /// the first pair can carry one.
        /// </summary>
        private string[] PostBackModifierData = null;
        public bool PostBack = false;

        public PostBackManager()
        {
            ClearAll();
        }
        public PostBackManager(DrawAreaControl drawarea) : this()
        {
            dac = drawarea;
            pgmset = drawarea.GetApp().PgmSet;
            ClearAll();
        }
        public void Dispose()
        {
            // Take yourself off of the Finalization queue to prevent finalization code for this object from executing a second time
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Dispose encapsulated objects
                    Close();
                }

            }
            disposed = true;
        }

        /// <summary>
        /// Exceptions from clearing are swallowed, so Close and Dispose do not throw from here.
        /// </summary>
        public void Close()
        {
            try
            {
                ClearAll();
            }
            catch { }
        }
        public void ClearAll()
        {
            Clear();
            ClearMessages();
        }

        public int Count()
        {
            if(PostBackData != null)
            {
                return PostBackData.Length;
            }
            return 0;
        }
        public int CountPrior()
        {
            if(PostBackDataPrior != null)
            {
                return PostBackDataPrior.Length ;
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
        /// Copies element by element into a new array, so the prior list does not share storage
        /// with the current one. Only then are the current data and its modifier dropped.
        /// </summary>
        public void Clear()
        {
            if(Count() > 0)
            {
                PostBackDataPrior = new string[Count()];
                int index = 0;
                foreach(string t in PostBackData)
                {
                    PostBackDataPrior[index] = t;
                    index++;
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
        /// Appends by default; clearfirst true replaces the current list and drops its modifier.
        /// </summary>
        public void Add(string[] data, bool clearfirst)
        {
            Add(data, clearfirst, null);
        }

        /// <summary>
        /// With clearfirst, or when nothing is held, the caller's array itself becomes the list, so
        /// Replace later writes into that same array. Otherwise a new array is built with the old
        /// elements first, e.g. ["A","1"] plus ["B","2"] gives ["A","1","B","2"]. A non-empty
        /// modifier replaces any earlier one as a one-element array.
        /// </summary>
        public void Add(string[] data, bool clearfirst, string modifier)
        {
            if(clearfirst)
            {
                PostBackModifierData = null;
            }
            if(Count() == 0 || clearfirst)
            {
                PostBackData = data;
            }
            else
            {
                ArrayList items = new ArrayList();
                for (int x = 0; x < PostBackData.Length; x++)
                {
                    items.Add(PostBackData[x]);
                }
                for (int y = 0; y < data.Length; y++)
                {
                    items.Add(data[y]);
                }
                PostBackData = new string[items.Count];
                int index = 0;
                foreach(string s in items)
                {
                    PostBackData[index] = s;
                    index++;
                }

            }
            if(!string.IsNullOrEmpty(modifier))
            {
                PostBackModifierData = new string[] { modifier };
            }
        }

        /// <summary>
        /// Maps the first matching index to a pair number by integer division, e.g. x = 2 gives
        /// pair 1. With the single entry Add stores, only a match at index 0 or 1 returns a
        /// modifier; every other case gives "".
        /// </summary>
        public string GetModifier(string key)
        {
            if (Count() != 0 && PostBackModifierData != null)
            {
                int size = PostBackData.Length;
                for (int x = 0; x < size; x++)
                {
                    if (PostBackData[x] == key)
                    {
                        if(x / 2 < PostBackModifierData.Length)
                        {
                            return PostBackModifierData[x / 2];
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Scans every index, not only even ones, so a value equal to key also matches. The first
        /// match with a following element wins; a key found only at the last index, or not found,
        /// gives "".
        /// </summary>
        public string Get(string key)
        {
            
            if (Count() != 0)
            {
                int size = PostBackData.Length;
                for (int x = 0; x < size; x++)
                {
                    if(PostBackData[x] == key)
                    {
                        if(x < size -1)
                        {
                            return PostBackData[x + 1];
                        }
                    }
                }
            }
            return "";
        }
        public string GetPrior(string key)
        {

            if (CountPrior() != 0)
            {
                int size = PostBackDataPrior.Length;
                for (int x = 0; x < size; x++)
                {
                    if (PostBackDataPrior[x] == key)
                    {
                        if (x < size - 1)
                        {
                            return PostBackDataPrior[x + 1];
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Does not stop at the first match: every occurrence of key that has a following element
        /// gets its value overwritten. Always returns "".
        /// </summary>
        public string Replace(string key, string newData)
        {
            if(Count() != 0)
            {
                int size = PostBackData.Length;
                for (int x = 0; x < size; x++)
                {
                    if (PostBackData[x] == key)
                    {
                        if (x < size - 1)
                        {
                            PostBackData[x + 1] = newData;
                        }
                    }
                }
            }
            return "";
        }
        public string GetAt(int cell)
        {
            if(Count() > cell)
            {
                return PostBackData[cell];
            }
            return "";
        }
        /// <summary>
        /// Parses through double, so decimal text is accepted and a positive value loses its
        /// fraction, e.g. "12.7" gives 12. Missing cells, empty or unparsable text and exceptions
        /// all give 0.
        /// </summary>
        public UInt32 GetUInt32At(int cell)
        {
            if (Count() > cell)
            {
                string data = PostBackData[cell];
                if(!string.IsNullOrEmpty(data))
                {
                    try
                    {
                        double d = 0;
                        if(double.TryParse(data, out d))
                        {
                            UInt32 uint32 = (UInt32)d;
                            return uint32;
                        }
                    }
                    catch
                    {
                       
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns the internal array itself, or null when empty, so changes made by the caller
        /// show up in later lookups.
        /// </summary>
        public string[] GetAll()
        {
            return PostBackData;
        }
        /// <summary>
        /// Always two elements; the value is "" when the key is absent or sits at the last index.
        /// </summary>
        public string[] GetSingleWithKey(string key)
        {
            if (Count() != 0)
            {
                int size = PostBackData.Length;
                for (int x = 0; x < size; x++)
                {
                    if (PostBackData[x] == key)
                    {
                        if (x < size - 1)
                        {
                            return new string[] { key, PostBackData[x + 1] };
                        }
                    }
                }
            }
            return new string[] { key, "" };
        }

        /// <summary>
        /// True exactly in the cases where Get finds a following value.
        /// </summary>
        public bool ContainsData(string key)
        {
            if (Count() != 0)
            {
                int size = PostBackData.Length;
                for (int x = 0; x < size; x++)
                {
                    if (PostBackData[x] == key)
                    {
                        if (x < size - 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public bool ContainsPriorData(string key)
        {
            if (PostBackDataPrior != null && PostBackDataPrior.Length != 0)
            {
                int size = PostBackDataPrior.Length;
                for (int x = 0; x < size; x++)
                {
                    if (PostBackDataPrior[x] == key)
                    {
                        if (x < size - 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the value stored under lastType and has MCDtools turn it into point numbers. Each
        /// number is checked against the drawing's file points, and any unknown number is set to 0
        /// in the array. The result is all or nothing: null comes back when the parse gives null or
        /// no points, or when even one point is unknown. For example, three points with one unknown
        /// give null.
        /// </summary>
        public UInt32[] GetLinkPoints(string lastType)
        {
            int count = 0;
            UInt32[] ptList = MCDtools.GetLinkPoints(Get(lastType));
            if (ptList != null && ptList.Length > 0)
            {
                for (int x = 0; x < ptList.Length; x++)
                {
                    if (dac.MCDMng.IsFilePoint(ptList[x]) == false)
                    {
                        ptList[x] = 0;
                    }
                    else
                    {
                        count++;
                    }
                }
                // count matches the length only when every point passed; any mismatch forces the
                // null result below.
                if (count != ptList.Length)
                {
                    count = 0;
                }
            }
            if (count == 0)
            {
                return null;
            }
            return ptList;
        }
    }
}
