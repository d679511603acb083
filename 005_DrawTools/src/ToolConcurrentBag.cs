/*
 * Keeps an ordered collection of Tool objects in a ConcurrentQueue and adds list-style access on
 * top of it. Lookups by position walk the queue in enumeration order. Edits by position or by the
 * Deleted flag rebuild the queue from a snapshot and swap in a new instance. Tools that leave
 * through Replace, RemoveAt, RemoveDeleted or Clear get Final, and Clear(true), which Dispose
 * uses, also disposes them. GetActive relies on LastTool, which peeks the head of the queue (the
 * earliest-enqueued tool), and prunes invalid heads until a valid one remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace DrawTools
{    
    [Serializable]
    public class ToolConcurrentBag : System.IDisposable, IEnumerable
    {

        /// <summary>
        /// The only storage. Replace, RemoveAt and RemoveDeleted assign a new queue to this field,
        /// so an enumeration already running over Items or GetEnumerator keeps reading the old
        /// instance.
        /// </summary>
        private ConcurrentQueue<Tool> ToolArrayBag = new ConcurrentQueue<Tool>();

        public ToolConcurrentBag()
        {           

        }

        /// <summary>
        /// Empties the bag with destroy set, so every held tool gets Final and Dispose. A second
        /// call finds the queue empty and does nothing more.
        /// </summary>
        public void Dispose()
        {
            this.Clear(true);            
        }

        /// <summary>
        /// Passing false does nothing; true routes to the public Dispose, which clears and disposes
        /// the held tools.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Dispose();
            }
        }
        /// <summary>
        /// Enumerates the queue directly, head first, so the order matches the indexer, IndexofID
        /// and ToArray.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)ToolArrayBag.GetEnumerator();
        }
        public int Count
        {
            get
            {
                return (int)this.ToolArrayBag.Count;
            }
        }

        /// <summary>
        /// Out-of-range indexes, including negatives, yield null rather than throwing. In-range
        /// lookups walk the queue, so the cost grows with the index. Example: with three tools,
        /// this[3] and this[-1] are null and this[2] is the last one enqueued.
        /// </summary>
        public Tool this[int index]
        {
            get { return (index < 0 || index >= this.ToolArrayBag.Count)? null: this.GetToolObjectByIndex(index); }
                      
        }
        /// <summary>
        /// Peeks the head of the queue, which is the earliest-enqueued tool still held, not the
        /// most recent. The Count check is only a shortcut; TryPeek still decides, and null comes
        /// back when nothing is found or when the head is itself null.
        /// </summary>
        public Tool LastTool
        {
            get
            {
                if (this.ToolArrayBag.Count > 0)
                {
                    Tool result;
                    if (this.ToolArrayBag.TryPeek(out result))
                    {
                        {
                            return result;
                        }
                    }
                    
                }
                return null;
            }
        }
        /// <summary>
        /// Lazily yields each tool in queue order. The queue is read when enumeration starts, not
        /// when the property is read.
        /// </summary>
        public IEnumerable<Tool> Items
        {
            get
            {
                foreach (var readItem in this.ToolArrayBag)
                    yield return readItem;
            }
        }

        /// <summary>
        /// Returns the first head tool that passes IsValid, or null once the bag empties. Each
        /// failing head is marked Deleted and pruned. RemoveDeleted also drops and finalizes any
        /// other tool already flagged Deleted, so one call can shrink the bag by more than one
        /// item.
        /// </summary>
        public Tool GetActive()
        {
            if (this.Count>0)
            {
                // Invalid tools at the head are marked deleted and removed until a valid one is
                // found; a null head is dequeued and discarded.
                while (this.Count > 0)
                {
                    Tool Holder = this.LastTool;                    
                    if (Holder != null && Holder.IsValid())
                    {
                        return Holder;
                    }
                    else
                    {
                        if (Holder != null)
                        {
                            Holder.Deleted = true;
                            this.RemoveDeleted();
                        }
                        else
                        {
                            Tool discard;
                            this.ToolArrayBag.TryDequeue(out discard);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on ToolType, through IndexofID.
        /// </summary>
        public bool ContainsToolById(int id)
        {
            int i = this.IndexofID(id);
                        
            return i>-1;
        }


        /// <summary>
        /// Returns the position, counted from the head, of the first non-null tool whose ToolType
        /// equals id. Returns -1 when none match or the bag is empty. Null entries still take up a
        /// position.
        /// </summary>
        public int IndexofID(int id)
        {
            int ii = -1;
            foreach (Tool holder in this.ToolArrayBag)
            {
                ii++;
                if (holder!=null && holder.ToolType == id)
                {
                    return ii;
                }
            }
            return -1;
        }
        /// <summary>
        /// Copies the bag to the array specifed by index
        /// </summary>
        public void CopyTo(Tool[] array, int index)
        {
            this.ToolArrayBag.CopyTo(array, index);
        }
        public Tool[] ToArray()
        {
            return this.ToolArrayBag.ToArray();
        }
        /// <summary>
        /// Builds a new ArrayList copied in queue order, so later changes to the list do not touch
        /// the bag.
        /// </summary>
        public ArrayList ToArrayList()
        {
            if (this.Count == 0)
            {
                return new ArrayList();
            }
            ArrayList outval = new ArrayList();
            foreach (Tool holder in this.ToolArrayBag)
            {
                outval.Add(holder);
            }            
            return outval;
        }

        /// <summary>
        /// Uses the same match as IndexofID (first non-null tool with ToolType equal to id) but
        /// returns the tool itself, or null.
        /// </summary>
        public Tool GetToolObjectByID(int id)
        {
            foreach (Tool ee in this.ToolArrayBag)
            {
                if (ee!=null && ee.ToolType == id)
                {
                    return ee;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a fresh empty array when the bag is empty, otherwise a snapshot in queue order.
        /// </summary>
        public Tool[] GetAllEntities()
        {
            if (this.ToolArrayBag.Count > 0)
            {               
                return this.ToolArrayBag.ToArray();
            }
            return new Tool[0];

        }
        /// <summary>
        /// Counts positions while walking the queue and returns the item at index; indexes at or
        /// past Count give null. The indexer filters out negative indexes before this is reached.
        /// </summary>
        protected Tool GetToolObjectByIndex(int index)
        {
            if (index < this.ToolArrayBag.Count)
            {
                int ii = -1;
                foreach (Tool ee in this.ToolArrayBag)
                {
                    ii++;
                    if (ii == index)
                    {
                        return ee;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends at the tail, so the new tool takes the last position and only becomes LastTool
        /// once every earlier tool is gone.
        /// </summary>
        public void Add(Tool item)
        {
            this.ToolArrayBag.Enqueue(item);
        }

        public bool TryPeek(out Tool result)
        {            
            return this.ToolArrayBag.TryPeek(out result);                       
        }

        /// <summary>
        /// Removes the head without calling Final on it, unlike the other removal paths.
        /// </summary>
        public bool TryTake(out Tool result)
        {
            return this.ToolArrayBag.TryDequeue(out result);
        }
        public bool Clear()
        {
            return this.Clear(false);
        }
        /// <summary>
        /// Returns whether anything was held when the call began. With destroy set, each tool gets
        /// Final and Dispose first. The dequeue loop then calls Final on each tool again, so both
        /// cases end with every tool finalized and the queue empty.
        /// </summary>
        public bool Clear(bool destroy)
        {
            bool retval = this.ToolArrayBag.Count > 0;
            if (destroy)
            {
                foreach (Tool  ee in this.ToolArrayBag)
                {
                    ee.Final();
                    ee.Dispose();
                }
            }
            Tool outholder;
            while (this.ToolArrayBag.TryDequeue(out outholder))
            {
                outholder.Final();
            }
            return retval;
        }

        /// <summary>
        /// An out-of-range index is ignored with no effect. Otherwise the outgoing tool gets Final
        /// and obj takes its exact position, with the other tools kept in order.
        /// </summary>
        public void Replace(int index, Tool obj)
        {
            if (index >= 0 && index < this.ToolArrayBag.Count)
            {
                // Rebuilds the queue from a snapshot because a queue cannot be edited in place;
                // this is not atomic, so items added concurrently between the snapshot and the
                // reset are lost.
                Tool[] temp = this.ToolArrayBag.ToArray();
                this.ToolArrayBag = new ConcurrentQueue<Tool>();
                for (int ii = 0; ii < temp.Length; ii++)
                {
                    if (ii == index)
                    {
                        temp[ii].Final();

                        this.ToolArrayBag.Enqueue(obj);
                    }
                    else
                    {
                        this.ToolArrayBag.Enqueue(temp[ii]);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps every other tool in order and calls Final on the removed one; an out-of-range
        /// index leaves the bag unchanged. Example: removing index 1 from [A, B, C] gives [A, C]
        /// with B finalized.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this.ToolArrayBag.Count)
            {
                Tool[] temp = this.ToolArrayBag.ToArray();
                this.ToolArrayBag = new ConcurrentQueue<Tool>();
                for (int ii = 0; ii < temp.Length; ii++)
                {
                    if (ii != index)
                    {
                        this.ToolArrayBag.Enqueue(temp[ii]);                        
                    }
                    else
                    {
                        temp[ii].Final();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the queue keeping tools whose Deleted flag is false, in their original order,
        /// and calls Final on each dropped tool.
        /// </summary>
        public void RemoveDeleted()
        {
            if (this.ToolArrayBag.Count > 0)
            {
                Tool[] temp = this.ToolArrayBag.ToArray();
                this.ToolArrayBag = new ConcurrentQueue<Tool>();
                for (int ii = 0; ii < temp.Length; ii++)
                {
                    if (temp[ii].Deleted == false)
                    {
                        this.ToolArrayBag.Enqueue(temp[ii]);
                    }
                    else
                    {
                        temp[ii].Final();
                    }
                }
            }
        }

    }


}
