using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace Base
{

 /// <summary>
    /// Used for rendering
    /// </summary>
    [ComVisible(false)]
    public class ColorManager : IDisposable
 {

     /// <summary>
     /// Maps colour keys to platform colour objects supplied by derived types.
     /// </summary>
     protected SortedList<MCColor, object> colorList = new SortedList<MCColor, object>();

        /// <summary>
        /// Creates an instance of a ColorManager object.
        /// </summary>
     public ColorManager() { }

        /// <summary>
        /// Clears the stored colours
        /// </summary>
        public void Dispose()
        {
            // After Dispose the list is null, so Get throws.
            colorList.Clear();colorList = null;
        }

        /// <summary>
        /// Returns a stored color object
        /// </summary>
        /// <param name="colorKey">Colour to get</param>
        public object Get(MCColor colorKey)
        {
           // An unknown key returns null instead of throwing.
           if ( colorList.ContainsKey(colorKey) )
              return colorList[colorKey];
           return null;
        }

        /// <summary>
        /// returns a BaseColor
        /// </summary>
        /// <param name="colorKey">Colour to get</param>
        public virtual Base.Drawing.Color GetBaseColor(MCColor colorKey) { return Base.Drawing.Color.Black; }

        /// <summary>
        /// Loads normal the colors
        /// </summary>
        public virtual void Load(int[] coloursStored)
        {
        }

        /// <summary>
        /// Sets the default colors
        /// </summary>
        public virtual void SetDefaults(ref int[] coloursStored)
        {
        }
        
    }
}
