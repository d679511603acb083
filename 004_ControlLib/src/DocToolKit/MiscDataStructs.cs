/*
 * Declares event delegates and Win32-shaped structures that OpenFileDialog marshals: OpenFileName
 * is passed by ref to the native open and save calls, OfNotify is read from a WM_NOTIFY lParam and
 * then leads to a copy of OpenFileName, and RECT and POINT carry window geometry when panels are
 * resized.
 */
using System;
using System.Windows.Forms;

namespace ControlLib.DocToolKit
{
  public delegate void FileDroppedEventHandler(object sender, FileDroppedEventArgs e);

  public delegate void MruFileOpenEventHandler(object sender, ResourcesBase.MRU_FileOpenEventArgs e);

  // hook procedure for the FileOpenDialog
  internal delegate IntPtr OfnHookProc(IntPtr hWnd, ushort msg, IntPtr wParam, IntPtr lParam);

  // For the FileOpenDialog 
  internal struct OpenFileName
  {
    /// <summary>
    /// Set to Marshal.SizeOf of this struct; field order and widths must match the native layout,
    /// or reads come out shifted.
    /// </summary>
    public int lStructSize;

    public IntPtr hwndOwner;
    public IntPtr hInstance;

    public IntPtr lpstrFilter;
    public IntPtr lpstrCustomFilter;
    public int nMaxCustFilter;
    public int nFilterIndex;

    public IntPtr lpstrFile;
    public Int32 nMaxFile;
    public IntPtr lpstrFileTitle;

    public Int32 nMaxFileTitle;
    public IntPtr lpstrInitialDir;
    public IntPtr lpstrTitle;

    public Int32 Flags;
    public Int16 nFileOffset;
    public Int16 nFileExtension;

    public IntPtr lpstrDefExt;
    public Int32 lCustData;
    public OfnHookProc lpfnHook;
    public IntPtr lpTemplateName;
    //allways NULL, not used
    public IntPtr pvReserved;
    public Int32 dwReserved;
    public Int32 FlagsEx;
  }

  // for the FileOpenDialog
  internal struct OfNotify
  {
    public NMHDR hdr;
    public IntPtr ipOfn;
    public IntPtr ipFile;
  } /* OFNOTIFY */

  // for the FileOpenDialog
  internal struct NMHDR
  {
    public IntPtr hWndFrom;
    public IntPtr idFrom;
    /// <summary>
    /// The hook compares this with CDN_INITDONE and CDN_SELCHANGE to choose its handling.
    /// </summary>
    public uint code;
  };

  // screen / client coordinates
  internal struct POINT
  {
    public int X;
    public int Y;
  }

  // window rectangle
  internal struct RECT
  {
    public int left;
    public int top;
    public int right;
    public int bottom;
  }
} // name space
