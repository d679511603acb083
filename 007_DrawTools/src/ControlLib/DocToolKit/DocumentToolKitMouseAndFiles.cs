/*
 * Mirrors Win32 structures for platform invoke, so field order and field sizes must match the
 * native layout exactly. The open-file record carries a hook delegate that the dialog calls with
 * window messages. The notify struct wraps the NMHDR header those notifications carry. Two public
 * delegates type the file-drop and recent-file events.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

// POINT
// RECT
// OfNotify
// NMHDR
// OfnHookProc
// OpenFileName
// delegate FileDroppedEventHandler
// delegate MruFileOpenEventHandler

namespace ControlLib.DocToolKit
{
    #region Unmanaged Structures

    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        public int X;
        public int Y;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    #endregion

    #region File Dialog Definitions

    /// <summary>
    /// Sequential layout keeps hdr first, so a pointer to this struct can also be read as an NMHDR.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct OfNotify
    {
        public NMHDR hdr;
        public IntPtr ipOfn;
        public IntPtr ipFile;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct NMHDR
    {
        public IntPtr hWndFrom;
        public IntPtr idFrom;
        public uint code;
    }

    internal delegate IntPtr OfnHookProc(
        IntPtr hWnd,    // handle to the dialog box window
        UInt16 msg,     // message identifier
        IntPtr wParam,  // message parameter
        IntPtr lParam); // message parameter

    /// <summary>
    /// lStructSize must hold this struct's marshalled size before the dialog call, since Win32 uses
    /// it to tell which record layout it received.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct OpenFileName
    {
        public int lStructSize;
        public IntPtr hwndOwner;
        public IntPtr hInstance;
        public IntPtr lpstrFilter;
        public IntPtr lpstrCustomFilter;
        public int nMaxCustFilter;
        public int nFilterIndex;
        public IntPtr lpstrFile;
        public int nMaxFile;
        public IntPtr lpstrFileTitle;
        public int nMaxFileTitle;
        public IntPtr lpstrInitialDir;
        public IntPtr lpstrTitle;
        public int Flags;
        public short nFileOffset;
        public short nFileExtension;
        public IntPtr lpstrDefExt;
        public int lCustData;
        /// <summary>
        /// Marshalled as a function pointer, so the delegate object must stay referenced while the
        /// dialog runs, or it may be garbage collected.
        /// </summary>
        public OfnHookProc lpfnHook;
        public IntPtr lpTemplateName;
        public IntPtr pvReserved;
        public int dwReserved;
        public int FlagsEx;
    }

    #endregion
    #region File Drop / Dialog

    public delegate void FileDroppedEventHandler(object sender, FileDroppedEventArgs e);
    public delegate void MruFileOpenEventHandler(object sender, ResourcesBase.MRU_FileOpenEventArgs e);
    #endregion
}
