/*
 * Keeps a cache, keyed by name, of entity lists for keyboard and drawing layouts. AddLayout fills
 * it and flags each entity with SetInCache(true); GetLayout wraps a cached list in a
 * KeyboardLayout. AddLayout also records the last name it was given. Final clears the flag and
 * releases each entity, while Dispose only drops the settings reference and empties the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.Drawing;
using CommonSettings;

namespace DrawTools
{
    public class DGSKeyboardManager : IDisposable
    {
        CurrentSettings PgmSet;
        /// <summary>
        /// SortedList keys are unique, so AddLayout replaces the whole list for a name that is
        /// already present.
        /// </summary>
        private SortedList<string, ArrayList> keyboardCache = new SortedList<string, ArrayList>();
        private string _currentLayout;
        public string CurrentLayout { get { return _currentLayout; } set { _currentLayout = value; } }

        public DGSKeyboardManager(CurrentSettings pgmset)
        {
            PgmSet = pgmset;
        }

        /// <summary>
        /// Null entries are skipped; every other entity is unflagged, finalized and disposed before
        /// its list and the cache are emptied.
        /// </summary>
        public void Final()
        {
            PgmSet = null;

            foreach (string k in keyboardCache.Keys)
            {
                ArrayList lay = keyboardCache[k];
                foreach (Entity e in lay)
                    if (e != null && e is Entity)
                    { e.SetInCache(false); e.Final(); e.Dispose(); }
                lay.Clear();
            }

            keyboardCache.Clear();
        }

        public void Dispose()
        {
            PgmSet = null;
            keyboardCache.Clear();
        }


        /// <summary>
        /// This is a case-sensitive exact match against a fixed set of names; any other name
        /// returns false.
        /// </summary>
        internal bool IsCachableLayout(string layout)
        {
            switch (layout)
            {
                case "Keyboard.100":
                case "Keyboard.100U":
                case "Keyboard.100L":
                case "Keyboard.105":
                case "Keyboard.105U":
                case "Keyboard.105L":
                case "Keyboard.120":
                case "Keyboard.130":
                case "Keyboard.135":
                case "Draw.Advanced":
                case "Draw.Modify":
                case "View.Zoom.100":
                    return true;
            }
            return false;
        }


        /// <summary>
        /// A null or empty name, or a null or empty entity array, leaves the cache untouched, yet
        /// the name still becomes the current layout.
        /// </summary>
        public void AddLayout(string layout, Entity[] data)
        {
            if (!string.IsNullOrEmpty(layout) && data != null && data.Length > 0)
            {
                ArrayList lay = new ArrayList();
                foreach (Entity e in data)
                {
                    e.SetInCache(true);
                    lay.Add(e);
                }
                if (!keyboardCache.ContainsKey(layout))
                    keyboardCache.Add(layout, lay);
                else keyboardCache[layout] = lay;
            }
            _currentLayout = layout;
        }


        /// <summary>
        /// On a cache miss the layout is built from the name alone; on a hit the cached list itself
        /// is handed to the KeyboardLayout.
        /// </summary>
        internal KeyboardLayout GetLayout(string layout)
        {
            if (keyboardCache.ContainsKey(layout))
                return new KeyboardLayout(layout, keyboardCache[layout]);

            return new KeyboardLayout(layout);
        }
    }

}
