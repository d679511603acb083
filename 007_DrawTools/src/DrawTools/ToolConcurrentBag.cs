using Base;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections;
namespace DrawTools
{
    /// <summary>
    /// A serializable type-safe container of type Tools
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ToolConcurrentBag : IDisposable, System.Collections.IEnumerable
    {

        #region Private Variables
        /// <summary>
        /// The thread-safe queue of tools
        /// </summary>
        private ConcurrentQueue<Tool> ToolArrayBag = new ConcurrentQueue<Tool>();
        #endregion

        #region Constructors

        public ToolConcurrentBag()         { }
        #endregion

        #region Public Functions
        
        /// <summary>
        /// Disposing finalizes and disposes every held tool.
        /// </summary>
        public void Dispose()
        {
            Clear(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Dispose();
            }
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return ToolArrayBag.GetEnumerator();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the number of elements contained in the ToolConcurrentBag
        /// </summary>
        public int Count
        {
            get
            {
                //
                return ToolArrayBag.Count;
            }
        }

        /// <summary>
        /// Gets the Tool at the specified index in the ToolConcurrentBag, Slow as it has to enumerate
        /// The whole collection to find the correct entity, If its at the end it is even slower.
        /// This is a poor man's collection. if speed for use in a list is required convert to
        /// an ArrayList or a generic list.
        /// </summary>
        public Tool this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing.
                if (index < 0 || index >= ToolArrayBag.Count) { return null; }
                return GetToolObjectByIndex(index);
            }
        }

        /// <summary>
        /// Despite the name, this peeks at the front of the queue, which is the oldest tool added.
        /// </summary>
        public Tool LastTool
        {
            get 
            {
                Tool t = null;
                if (ToolArrayBag.Count > 0)
                {
                    if (TryPeek(out t))
                    {
                        return t;
                    }

                }
                return null;
            }
        }
        #endregion

        #region special convenience functions

        public IEnumerable<Tool> Items
        {
            get
            {
                foreach (Tool t in ToolArrayBag)
                {
                    yield return t;
                }
            }
        }

        #region Concurrent Specific

        /// <summary>
        /// Invalid tools at the front are marked deleted and removed until a valid one is found or
        /// the queue is empty.
        /// </summary>
        public Tool GetActive()        
        {
            if (Count > 0)       
            {
                while (Count > 0)                      
                {
                    // LastTool is a peek so it stays in the queue
                    Tool t = this.LastTool;
                    if (t != null)
                    {
                        if (t.IsValid())
                        {
                            return t;
                        }
                        else
                        {
                            t.Deleted = true; // Done  
                            this.RemoveDeleted();
                        }
                    }
                    else
                    {
                        // A null at the front is taken off the queue.
                        ToolArrayBag.TryDequeue(out t);
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Check to see if a tool id is in the collection already
        /// </summary>
        
        public bool ContainsToolById(int id)
        {
            return this.IndexofID(id) > -1;
        }

        public int IndexofID(int id)
        {
            int index = -1;
            foreach (Tool t in ToolArrayBag)
            {
                index++;
                if (t != null && t.ToolType == id)
                {
                    return index;
                }
            }
            return -1;
        }
        public void CopyTo(Tool[] array, int index)
        {
            ToolArrayBag.CopyTo(array, index);
        }

        public Tool[] ToArray()
        {
            return ToolArrayBag.ToArray();
        }

        public ArrayList ToArrayList()
        {
            // Returns an empty list, never null.
            if (Count == 0) { return new ArrayList(); }
            ArrayList a = new ArrayList();
            foreach (Tool o in ToolArrayBag)
            {
                a.Add(o);
            }
            return a;
        }
        /// <summary>
        /// Gets Tool Object by ID. Slow there is no way to jump, we have to enumerate the 
        /// members of the private queue until we find the member with a matching tool type.
        /// This hurts for large collections and if the item is at the end.
        /// The object is not removed.
        /// </summary>
        /// <param name="id">The tool type to look for</param>
        /// <returns> of type Tool. Returns null if no match found
        /// </returns>
        public Tool GetToolObjectByID(int id)
        {
            //
            foreach (Tool t in ToolArrayBag)
            {
                if (t != null && t.ToolType == id)
                {
                    return t;
                }
            }

            return null;
        }

        #region special case

        /// <summary>
        /// Returns a snapshot array of all the tools in the collection.
        /// </summary>
        public Tool[] GetAllEntities()
        {
            if (ToolArrayBag.Count > 0) { return ToolArrayBag.ToArray(); }
            return (new Tool[0]);
        }

        #endregion

        /// <summary>
        /// Gets Tool Object by Index. 
        /// Slow there is no way to jump, we have to enumerate the 
        /// members of the private queue until we find the member corresponding to the index.
        /// This hurts for large collections and if the item is at the end.
        /// The object is not removed.
        /// </summary>
        /// <param name="index">The Toolt to get</param>
        /// <returns> of type Tool</returns>
        protected Tool GetToolObjectByIndex(int index)
        {
            if (index >= ToolArrayBag.Count) { return null; }

            int c = -1;

            foreach (Tool t in ToolArrayBag)
            {
                c++;
                if (c == index) { return t; }
            }
            
            return null;
        }
        #endregion

        #region Concurrent Specific functions

        /// <summary>
        /// Adds a Tool to the end of the ToolConcurrentBag.
        /// </summary>
        /// <param name="item">The Toolt to add of type Tool</param>
        public void Add(Tool item)          
        {
            ToolArrayBag.Enqueue(item);
        }

        /// <summary>
        /// Gets the Tool Object at the front of the queue. 
        /// The object is not removed.
        /// </summary>
        /// <param name="result">The Tool found</param>
        /// <returns> true if a Tool was found</returns>
        public bool TryPeek(out Tool result)
        {
            //
            return ToolArrayBag.TryPeek(out result);
        }

        /// <summary>
        /// Gets the Tool Object at the front of the queue and removes it. 
        /// The object is removed.
        /// </summary>
        /// <param name="result">The Tool taken</param>
        /// <returns> true if a Tool was taken</returns>
        public bool TryTake(out Tool result)
        {
            return ToolArrayBag.TryDequeue(out result);
        }

        #endregion

        /// <summary>
        /// Cleas the contens of the Toolcollection
        /// Returns True if there were any items to clear 
        /// </summary>
        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {            
            // The result shows whether anything was present before clearing.
            bool lastState = ToolArrayBag.Count > 0;
            if (destroy)
            {
                foreach (Tool t in ToolArrayBag)
                {
                    t.Final();
                    t.Dispose();
                }
            }
            Tool t1;
            // Every dequeued tool is finalized, even when destroy is false.
            while (ToolArrayBag.TryDequeue(out t1)) { t1.Final(); }
            return lastState;
        }

        /// <summary>
        /// Replaces the Tool at the given index with a new one; the old Tool is finalized.
        /// Slow there is no way to jump, the whole queue is rebuilt.
        /// Nothing happens if the index is out of range.
        /// </summary>
        /// <param name="index">The position to replace</param>
        /// <param name="obj">The new Tool</param>
        public void Replace(int index, Tool obj)           
        {
            // The queue has no positional access, so it is snapshotted, emptied and refilled in
            // order. The replaced tool is finalized.
            if (index >= 0 && index < ToolArrayBag.Count)
            {
                Tool[] ts = this.ToolArrayBag.ToArray();
                ToolArrayBag = new ConcurrentQueue<Tool>();
                for (int i = 0; i < ts.Length; i++)
                {
                    if (i == index)
                    {
                        ts[i].Final();
                        ToolArrayBag.Enqueue(obj);
                    }
                    else
                    {
                        ToolArrayBag.Enqueue(ts[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a Tool from the ToolConcurrentBag at a specific index and calls its "Final" function.
        /// Nothing happens if the index is out of range.
        /// </summary>
        public void RemoveAt(int index)    
        {
            // Rebuilds the queue without the entry at index, and finalizes that entry.
            if (index >= 0 && index < ToolArrayBag.Count)
            {
                Tool[] ts = this.ToolArrayBag.ToArray();
                ToolArrayBag = new ConcurrentQueue<Tool>();
                for (int i = 0; i < ts.Length; i++)
                {
                    if (i != index)
                    {
                        ToolArrayBag.Enqueue(ts[i]);
                    }
                    else
                    {
                        ts[i].Final();
                    }
                }
            }
        }
 
        /// <summary>
        /// Removes tools whose Deleted flag is true by rebuilding the queue; removed tools are finalized.
        /// </summary>
        public void RemoveDeleted()     
        {
            // Rebuilds the queue keeping order and finalizes each removed tool. ts[i] must not be
            // null here.
            if (ToolArrayBag.Count > 0)
            {
                Tool[] ts = this.ToolArrayBag.ToArray();
                ToolArrayBag = new ConcurrentQueue<Tool>();
                for(int i=0; i < ts.Length; i++)
                {
                    if (!ts[i].Deleted)
                    {
                        ToolArrayBag.Enqueue(ts[i]);
                    }
                    else
                    {
                        ts[i].Final();
                    }
                }
            }
        }
    }

}
