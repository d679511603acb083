/*
 * Holds one named keyboard layout: its key and code, the console item and entity lists, a console
 * layer number, flags for caching and first load, and on-by-default settings for skipping
 * selections, applying scale and locking the console.
 */
using System;
using System.Collections;
using File_MCD;

namespace DrawTools
{
    public class KeyboardLayout : IDisposable
    {
        public string LayoutKey;
        public int LayoutCode;
        public ArrayList ConsoleItems;
        public ArrayList ConsoleEntities;
        public int ConsoleLayerNumber;
        public bool InCache;
        public bool FirstTimeLoad;

        public int MenuNumberSelected;

        // settings
        public bool SkipSelections = true;
        public bool ApplyScale = true;            
        public bool LockConsoleNow = true;

        public KeyboardLayout(string layout, int code)
        {
            LayoutKey = layout;
            LayoutCode = code;
        }

        public KeyboardLayout(string layout)
        {
            LayoutKey = layout;
        }

        /// <summary>
        /// Built from an entity list already at hand, so InCache is set; the other constructors
        /// leave both lists null.
        /// </summary>
        public KeyboardLayout(string key, ArrayList entities)
        {
            LayoutKey = key;
            ConsoleEntities = entities;
            InCache = true;
        }

        /// <summary>
        /// Clears the lists in place, so any caller holding the same ArrayList passed to the
        /// constructor sees it emptied too.
        /// </summary>
        public void Dispose()
        {
            if (ConsoleItems != null) { ConsoleItems.Clear(); }
            if (ConsoleEntities != null) { ConsoleEntities.Clear(); }
        }
        
    }
}
