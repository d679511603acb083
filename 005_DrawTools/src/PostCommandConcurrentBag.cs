using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace DrawTools
{
    /// <summary>
    /// c# ConcurrentBags like a thread-safe queue.  Use if you don't mind if it is likely
    /// the old stuff is at the back
    /// </summary>
    public class PostCommandConcurrentBag : IDisposable, IEnumerable
    {
        /// <summary>
        /// Items are kept in arrival order; Add always enqueues at the back, so scans run oldest
        /// first.
        /// </summary>
        private ConcurrentQueue<PostCommand> ArrayBag = new ConcurrentQueue<PostCommand>();
        private bool _isDirty = false;

        /// <summary>
        /// Clear(true) empties the queue and resets Dirty; the destroy flag is not used by Clear.
        /// </summary>
        public void Dispose() 
        {
            Clear(true);
        }

        /// <summary>
        /// Dispose() does not call this overload, so each only runs once per call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
            }
        }

        /// <summary>
        /// indicates that there is an unsaved change
        /// </summary>
        public bool Dirty
        {
            get
            {
                return _isDirty;
            }
        }

        public PostCommandConcurrentBag()
        {
        }
      
        public IEnumerator GetEnumerator()
        {
            // just work with the queue directly
            return (IEnumerator)ArrayBag.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return ArrayBag.Count;
            }
        }

        public IEnumerable<PostCommand> Items
        {
            get
            {
                foreach (PostCommand r in ArrayBag)
                    yield return r;
            }
        }

        public void CopyTo(PostCommand[] array, int index)
        {
            ArrayBag.CopyTo(array, index);
        }

        /// <summary>
        /// An empty bag returns a one-element array holding null, not an empty array, so callers
        /// must skip null entries.
        /// </summary>
        public PostCommand[] ToArray()
        {
            if (Count == 0)
                return new PostCommand[1];

            // Count can change between the check and the copy when other threads add, so the array
            // is sized from a fresh Count.
            var q = new PostCommand[ArrayBag.Count];
            ArrayBag.CopyTo(q, 0);
            return q;
        }

        public bool Contains(PostCommand cmd)
        {
            foreach (PostCommand c in ArrayBag)
            {
                if (c.Equals(cmd))
                    return true;
            }
            return false;
        }

        public bool Contains(int cmd)
        {
            foreach (PostCommand c in ArrayBag)
            {
                if (c.ID == cmd)
                    return true;
            }
            return false;
        }

        public bool Contains(string cmd)
        {
            foreach (PostCommand c in ArrayBag)
            {
                if (string.Compare(c.Text, cmd, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches only commands with no CommandObject; ContainsObject is the counterpart for
        /// commands that carry one.
        /// </summary>
        public bool Contains(string cmd, int id)
        {
            foreach (PostCommand c in ArrayBag)
            {
                if (c.Equals(cmd, id) && c.CommandObject == null)
                    return true;
            }
            return false;
        }

        public bool ContainsObject(string cmd, int id)
        {
            foreach (PostCommand c in ArrayBag)
            {
                if (c.Equals(cmd, id) && c.CommandObject != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first ready command without a CommandObject and takes it out of the queue.
        /// Commands that don't match are dequeued and re-added at the back, so the queue order
        /// rotates. At most the starting Count items are visited, so commands added meanwhile are
        /// not rechecked.
        /// </summary>
        public PostCommand GetLastCommand()
        {
            PostCommand cmd = null;
            if (ArrayBag.Count > 0 || !ArrayBag.IsEmpty)
            {
                int s = ArrayBag.Count;
                while (s > 0)
                {
                    s--;
                    cmd = null;
                    if (!ArrayBag.TryDequeue(out cmd))
                        return null;
                    // A null entry stops the scan, and that null is not put back.
                    if (cmd == null)
                        break;
                    if (cmd.IsReady && cmd.CommandObject == null)
                        return cmd;
                    else
                        // put this on the back and go round again
                        Add(cmd);
                }
            }
            return null;
        }

        /// <summary>
        /// Same rotation as GetLastCommand, but it picks ready commands that do carry a
        /// CommandObject.
        /// </summary>
        public PostCommand GetLastCommandObject()
        {
            PostCommand cmd = null;
            if (ArrayBag.Count > 0 || !ArrayBag.IsEmpty)
            {
                int s = ArrayBag.Count;
                while (s > 0)
                {
                    s--;
                    ArrayBag.TryDequeue(out cmd);
                    if (cmd == null)
                        break;
                    if (cmd.IsReady && cmd.CommandObject != null)
                        return cmd;
                    else
                        // put this on the back and go round again
                        Add(cmd);
                }
            }
            return null;
        }

        /// <summary>
        /// The queue is snapshotted, cleared and refilled without the matching entries that have no
        /// CommandObject; matches that carry one are kept. Adds made by other threads
        /// between the snapshot and the refill can be lost. Dirty ends up true only if something is
        /// re-added.
        /// </summary>
        public bool RemoveIfFound(string cmd, int id)
        {
            bool found = false;
            if (Contains(cmd, id))
            {
                found = true;
                // strip out the stuff
                var values = ToArray();
                Clear();
                if (values != null && values.Length > 0)
                {
                    foreach (var val in values)
                    {
                        // Skipping nulls drops the placeholder that ToArray returns for an empty
                        // queue.
                        if(val != null && !(val.Equals(cmd, id) && val.CommandObject == null))
                            // put it back in the queue
                            Add(val);
                    }

                }
            }
            return found;
        }
    

        public void Add(PostCommand item)
        {
            ArrayBag.Enqueue(item);
            _isDirty = true;
        }

        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {
            bool retval = ArrayBag.Count > 0;
            PostCommand cmd = null;

            // clear out the queue
            while (ArrayBag.Count > 0 || !ArrayBag.IsEmpty)
                ArrayBag.TryDequeue(out cmd);
            _isDirty = false;

            return retval;
        }

    }
}
