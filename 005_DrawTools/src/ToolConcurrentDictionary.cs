using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DrawTools
{ 
    /// <summary>Class for a thread-safe data structure that stores tools "ToolMap" to be drawn with the
    /// Draw Area. A dictionary is used because it allows all tools to be shown on the screen or
    /// for each tool to be viewed in isolation. A concurrent dictionary is thread-safe.
    /// </summary>
    [Serializable()]
    public class ToolConcurrentDictionary : IDisposable, IEnumerable
    {
        /// <summary>
        /// Add sets this flag. Clear and Reset lower it, and AddOrUpdate leaves it unchanged.
        /// </summary>
        private bool _isDirty = false;

        /// <summary>Actual tools bag - "ToolMap"</summary>
        private ConcurrentDictionary<int, Tool> ArrayBag = new ConcurrentDictionary<int, Tool>();

        /// <summary>Initializes a new instance of the <see cref="ToolConcurrentDictionary"/> class. Default constructor
        /// initializes basic values.</summary>
        public ToolConcurrentDictionary()
        {
        }

        /// <summary>Frees the memory associated with this tool list.</summary>
        public void Dispose()
        {
            // Dispose only empties the map. The stored tools are not disposed.
            Clear(true);
        }

        /// <summary>Executed when the class is disposed.</summary>
        protected virtual void Dispose(bool disposing)
        { 
            // Dispose(true) goes to Dispose(), which calls Clear(true), so the two do not call
            // each other in a loop.
            if (disposing)
            {
                Dispose();
            }
        }

        /// <summary>True if at least one of the tools has been recently dirtied (changed). The application should
        /// respond (e.g. update copy/undo points, set title characters) before the next draw interval.</summary>
        public bool Dirty { get { return _isDirty; } }

        /// <summary>Get a list/array of all tools (active and inactive).</summary>
        public IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        /// <summary>Gets the number of items (all tools whether marked inactive or not) in this class.</summary>
        public int Count { get { return ArrayBag.Count; } }

        /// <summary>Gets the number of items in this class which are active (not null).</summary>
        public int CountActive 
        {
            get 
            {
                int x = 0;
                foreach (Tool t in ArrayBag.Values)
                {
                    // Reset keeps the keys with null values, so Count includes these slots and
                    // CountActive skips them.
                    if (t != null) x++;
                }
                return x;
            }
        }

        /// <summary>Get or set by key.</summary>
        public Tool this[int key] { get { return GetTool(key); } set { AddOrUpdate(key, value); } }

        /// <summary>Provides a list of the tools in this class.</summary>
        public IEnumerable<Tool> Items 
        { 
            get
            {
                foreach(Tool t in ArrayBag.Values)
                {
                    yield return t;
                }
            }
        }

        /// <summary>Copies the tools of this class to the specified array
        /// starting at the specified destination array index.</summary>
        public void CopyTo(Tool[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        /// <summary>Copies the tools of this class to a new array.</summary>
        public Tool[] ToArray()
        {
            // An empty map gives a one-element array that holds null, not an empty array, so
            // callers must allow for a null entry.
            if (Count == 0) return new Tool[1];
            Tool[] temp = new Tool[ArrayBag.Values.Count];
            ArrayBag.Values.CopyTo(temp, 0);
            return temp;
        }

        /// <summary>Gets a tool (of a particular type) or if it does not exist the basic type or if that does not exists
        /// then null.</summary>
        /// <param name="key">Type of tool to get.</param>
        /// <returns>Tool type or Tool if specific type not found, null if all items deactivated.</returns>
        public Tool GetTool(int key)
        {
            Tool toolTemp = null;
            // A missing key falls back to the tool stored under key 4. The result is null only if
            // that key is also absent.
            if (ArrayBag.Keys.Contains(key))
            {
                if (ArrayBag.TryGetValue(key, out toolTemp)) return toolTemp;
            }
            if (ArrayBag.TryGetValue(4, out toolTemp)) return toolTemp;
            return null;
        }

        /// <summary>Adds a tool to the class with the specified type integer reference.</summary>
        public void Add(int key, Tool item)
        {
            // TryAdd leaves an existing key unchanged but still marks the map dirty. Use
            // AddOrUpdate to replace a tool.
            ArrayBag.TryAdd(key, item);
            _isDirty = true;
        }

        /// <summary>Clears all the indexes and keys from this class.
        /// Return true if items were in collection beforehand, false if empty.</summary>
        public bool Clear()
        {
            return Clear(false);
        }

        /// <summary>Clears all the indexes and keys from this class.
        /// Return true if items were in collection beforehand, false if empty.</summary>
        /// <param name="destroy">Should the items be destroyed - ignored in this method.</param>
        public bool Clear(bool destroy)
        {
            bool any = (ArrayBag.Count > 0);
            ArrayBag.Clear();
            _isDirty = false;
            return any;
        }

        /// <summary>Resets all the items stored in this class by setting them all to null.
        /// This should only be called if the main application resets.</summary>
        public void Reset()
        {
            // ConcurrentDictionary allows updates while enumerating its keys, so setting each
            // value to null here does not throw.
            foreach (int key in ArrayBag.Keys)
            {
                AddOrUpdate(key, null);
            }
            _isDirty = false;
        }

        /// <summary>Adds a new tool to the class with the specified type integer reference. However, if the tool already 
        /// exists the tool is simply updated.</summary>
        public void AddOrUpdate(int key, Tool obj)
        {
            // The value is replaced with obj whether the key is new or already present.
            ArrayBag.AddOrUpdate(key, obj,
                (k, v) => v = obj);
        }

        /// <summary>Removes the specified tool from this class.</summary>
        public void RemoveAt(int key)
        {
            Tool toolTemp;
            ArrayBag.TryRemove(key, out toolTemp);
        }
    }
}
