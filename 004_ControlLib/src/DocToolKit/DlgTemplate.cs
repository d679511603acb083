using System;
using System.Runtime.InteropServices;

namespace ControlLib.DocToolKit
{
  /// <summary>
  /// In-memory dialog template (DLGTEMPLATE followed by one DLGITEMTEMPLATE) for the child dialog
  /// the file dialog hosts through OFN_ENABLETEMPLATEHANDLE: an empty control-parent panel with a
  /// single static item, which gives the hook its WM_INITDIALOG.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 2)]
  internal class DlgTemplate
  {
    const int DS_3DLOOK = 0x0004;
    const int DS_CONTROL = 0x0400;
    const int WS_CHILD = 0x40000000;
    const int WS_CLIPSIBLINGS = 0x04000000;
    const int SS_NOTIFY = 0x0100;
    const int WS_EX_CONTROLPARENT = 0x00010000;
    const int WS_EX_NOPARENTNOTIFY = 0x00000004;

    public int style = DS_3DLOOK | DS_CONTROL | WS_CHILD | WS_CLIPSIBLINGS | SS_NOTIFY;
    public int extendedStyle = WS_EX_CONTROLPARENT;
    public short numItems = 1;
    public short x = 0;
    public short y = 0;
    public short cx = 0;
    public short cy = 0;
    public short menu = 0;
    public short windowClass = 0;
    public short title = 0;

    // The single item; the 24 bytes above keep it on the DWORD boundary it needs.
    public int itemStyle = WS_CHILD;
    public int itemExtendedStyle = WS_EX_NOPARENTNOTIFY;
    public short itemX = 0;
    public short itemY = 0;
    public short itemCx = 0;
    public short itemCy = 0;
    public short itemId = 0;
    public ushort itemClassHdr = 0xFFFF;   // a predefined class follows
    public short itemClass = 0x0082;       // static
    public short itemText = 0;
    public short itemData = 0;
  }
}
