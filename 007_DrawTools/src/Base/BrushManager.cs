using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// brushes  for rendering
    /// </summary>
    [ComVisible(false)]
    public class BrushManager : IDisposable
    {
        /// <summary>
        /// Platform brush objects are held by key; a derived type fills them in and frees them in
        /// disposeBrushs.
        /// </summary>
        protected SortedList<MCBrush, object> brushList = new SortedList<MCBrush, object>();
        protected SortedList<MCBrush, object> brushColorList = new SortedList<MCBrush, object>();

        /// <summary>
        /// Creates an instance of a BrushManager object.
        /// </summary>
        public BrushManager()
        {

        }
        public void Dispose()
        {
            // Derived types free their brushes before the lists are dropped; after this, Get
            // throws.
            disposeBrushs();
            brushList.Clear();brushList = null;
            brushColorList.Clear();brushColorList = null;
        }
        /// <summary>
        /// returns a brush
        /// </summary>
        /// <param name="brushKey">Brush to get</param>
        public object Get(MCBrush brushKey)
        {
            if (brushList.ContainsKey(brushKey))
                return brushList[brushKey];
            return null;
        }



        /// <summary>
        /// Loads the brushes
        /// </summary>
        public virtual void Load(int[] brushsStored)
        {

        }

        /// <summary>
        /// Sets the default brushes
        /// </summary>
        public virtual void SetDefaults(ref int[] brushsStored)
        {

        }
        protected virtual void disposeBrushs() { }

    }
}
