/*
 * Keeps two separate stores keyed by integer: penList holds Pen objects, read through GetPen and
 * GetFirstPenWidth and removed with RemovePen, while penObjectsList holds arbitrary pen objects
 * added through Set and read through Get and IsPen. Keys that Set generates come from a counter
 * that starts after 9. Dispose disposes every Pen, then clears and nulls both lists. After that
 * the null checks make the getters return defaults and the setters do nothing.
 */
using System;
using Base;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Base.Drawing;


namespace Base
{
    /// <summary>
    /// pens for rendering
    /// </summary>
    [ComVisible(false)]
    public class PenManager : IDisposable
    {
        protected SortedList<int, Pen> penList = new SortedList<int, Pen>();
        protected SortedList<int, object> penObjectsList = new SortedList<int, object>();
        /// <summary>
        /// Last key handed out; GetNextIndex increments before returning, so generated keys start
        /// at 10, and keys up to 9 only ever come from callers passing them explicitly.
        /// </summary>
        protected int nextAvailableIndex = 9;
        /// <summary>
        /// Creates an instance of a PenManager object.
        /// </summary>
        public PenManager()
        {

        }
        public void Dispose()
        {
            disposePens();
            penList.Clear(); penList = null;
            penObjectsList.Clear(); penObjectsList = null;
        }
        /// <summary>
        /// SortedList keeps its keys in ascending order, so this returns the object under the
        /// smallest key; it returns null when the list is empty or has been disposed.
        /// </summary>
        public object Get() { if ( penObjectsList ==null || penObjectsList.Keys.Count <= 0)  return null; else return Get(penObjectsList.Keys[0]); }

        public bool IsPen(int penKey)
        {
            return (penObjectsList != null && penObjectsList.ContainsKey(penKey));
        }
        /// <summary>
        /// returns a pen
        /// </summary>
        /// <param name="penKey">Pen to get</param>
        public object Get(int penKey)
        {
            if (penObjectsList == null || penObjectsList.ContainsKey(penKey) == false)
                return null;
            return penObjectsList[penKey];
        }
        public float GetFirstPenWidth()
        {
            // The indexer takes a key, not a position, so this reads the pen stored under key 0;
            // an empty or disposed list gives a width of 1.
            if ( penList == null || penList.Count<=0) return 1f;
            return penList[0].Width;
        }

        /// <summary>
        /// returns a pen
        /// </summary>
        /// <param name="penKey">Pen to get</param>
        public Pen GetPen(int penKey)
        {
            // A missing key gives a new default Pen rather than null, so callers can use the
            // result directly; that Pen is not stored in the list.
            if (penList == null || penList.ContainsKey(penKey) == false)
                return new Pen();
            return penList[penKey];
        }
        public virtual int GetNextIndex()
        {
            nextAvailableIndex++;
            return nextAvailableIndex;
        }
        public virtual int Set(object pen)
        {
            return Set(GetNextIndex(), pen);
        }

        public virtual int Set(int penKey, object pen)
        {

            // Dispose nulls both lists together, so this check turns the call into a no-op after
            // disposal; the key is returned either way.
            if (penList != null)
            {
                // An existing key is overwritten, and the object it held is replaced without being
                // disposed.
                if (penObjectsList.ContainsKey(penKey))
                    penObjectsList[penKey] = pen;
                else
                    penObjectsList.Add(penKey, pen);
            }
            return penKey;
        }

        public virtual void SetPenList(int penKey, Pen pen)
        {
            if (penList != null)
            {
                if (penList.ContainsKey(penKey))
                    penList[penKey] = pen;
                else
                    penList.Add(penKey, pen);
            }

        }
        public virtual void RemovePen(int penKey)
        {
            if (penList != null)
            {
                if (penList.ContainsKey(penKey))
                {
                    // The pen is disposed before it is removed, so a caller must not keep using a
                    // Pen it got from GetPen under this key.
                    penList[penKey].Dispose();
                    penList[penKey] = null;
                    penList.Remove(penKey);
                }
            } 
        }
        #region Protected Methods
        protected virtual void disposePens()
        {
            // Any exception during disposal is swallowed, so Dispose still goes on to clear and
            // null both lists.
            try
            {
                if (penList != null)
                {
                    // Walks the keys by position, disposing each non-null pen and nulling its
                    // entry; assigning through an existing key leaves the key collection
                    // unchanged, so the loop index stays valid until the Clear after the loop.
                    for (int i = 0; i < penList.Keys.Count; i++)
                    {
                        int key = penList.Keys[i];
                        if (penList[key] != null) penList[key].Dispose();
                        penList[key] = null;
                    }
                    penList.Clear();
                }
            }
            catch
            {
            }
        }

        #endregion
    }

}
