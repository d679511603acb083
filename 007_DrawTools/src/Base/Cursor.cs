/*
 * Holds a cursor type, Arrow unless the constructor is given another, and offers overridable
 * hooks; here GetCursor returns null and Dispose does nothing.
 */
using System;
using Base.Drawing;
using System.Runtime.InteropServices;

namespace Base
{
    [ComVisible(false)]
    public class Cursor : IDisposable
    {
        protected CursorType _cursorType = CursorType.Arrow;

        public Cursor() { }
        public Cursor(CursorType cursorType)
        {
            _cursorType = cursorType;
        }
            /// <summary>
        /// Releases the resources held by this object.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public virtual object GetCursor()  {return null;}

    }
}
