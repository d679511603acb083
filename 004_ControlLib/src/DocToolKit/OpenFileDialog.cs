using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ControlLib.DocToolKit
{
  /// <summary>
  /// Wraps the Win32 GetOpenFileName and GetSaveFileName calls with a hook and an in-memory
  /// template. It owns unmanaged buffers that Dispose or the finalizer frees.
  /// </summary>
  public class OpenFileDialog : IDisposable
  {
    /// <summary>
    /// Buffers hold _MAX_PATH UTF-16 characters, so each one is _MAX_PATH * 2 bytes (520).
    /// </summary>
    const int _MAX_PATH = 260;
    const int _CONTENT_PANEL_ID = 1121; // applicable to Windows 98 onwards?
    /// <summary>
    /// Added to half the free width when the content panel is shrunk in FindAndResizePanels.
    /// </summary>
    const int _PANEL_GAP_FACTOR = 3;

    // window messages and notification codes handled by the hook
    const int WM_SIZE = 0x0005;
    const int WM_NOTIFY = 0x004E;
    const int WM_INITDIALOG = 0x0110;
    const uint CDM_GETFILEPATH = 0x0465;
    const uint CDN_INITDONE = 0xFFFFFDA7; // CDN_FIRST (-601) as NMHDR's 32-bit code
    const uint CDN_SELCHANGE = 0xFFFFFDA6; // CDN_FIRST - 1
    const uint CDM_SETDEFEXT = 64929;

    // codes for OpenFileName
    const int OFN_READONLY = 0x00000001;
    const int OFN_ENABLEHOOK = 0x00000020;
    const int OFN_ENABLETEMPLATEHANDLE = 0x00000080;
    const int OFN_EXPLORER = 0x00080000;
    const int OFN_ENABLESIZING = 0x00800000;

    /// <summary>
    /// Serves as both the initial directory and the last selected path, which SelectedPath reads.
    /// </summary>
    IntPtr _fileNameBuffer;
    IntPtr _fileTitleBuffer;
    IntPtr _hWnd;
    OpenFileName _ofn;
    Control _userControl;
    IntPtr _ipTemplate;

    public delegate void SelectionChangedHandler(String path);
    public event SelectionChangedHandler SelectionChanged;

    public IntPtr Owner;
    public Form OwnerForm;
    public String LastFileString = "TEST";
    public String LastPathString = "TEST";
    public int ExtChosen = 0;
    public bool FlagReadOnly = false;

    public OpenFileDialog
    (string defaultExtension, string fileName,
      string filter, int filterindex,
      Control userControl
      )
    // filter format: "C# files|*.cs|All files (*.*)|*.*
    {
      _fileNameBuffer = Marshal.AllocCoTaskMem(_MAX_PATH * 2);
      _fileTitleBuffer = Marshal.AllocCoTaskMem(_MAX_PATH * 2);
      byte[] zeroBuf = new byte[_MAX_PATH * 2 + 2];
      for (int i = 0; i < _MAX_PATH * 2 + 2; i++)
        zeroBuf[i] = 0;
      // Only _MAX_PATH * 2 bytes are copied, so each buffer starts as an empty, null-terminated
      // string.
      Marshal.Copy(zeroBuf, 0, _fileNameBuffer, _MAX_PATH * 2);
      Marshal.Copy(zeroBuf, 0, _fileTitleBuffer, _MAX_PATH * 2);

     
      // template for the custom dialog
      _ipTemplate = BuildDialogTemplate();
      
      // Taken from the marshaled size, which differs between 32-bit and 64-bit processes because
      // of the IntPtr fields.
      _ofn.lStructSize = Marshal.SizeOf(_ofn);
      _ofn.lpTemplateName = Marshal.AllocCoTaskMem(_MAX_PATH * 2);
      Marshal.Copy(zeroBuf, 0, _ofn.lpTemplateName, _MAX_PATH * 2);
      _ofn.nMaxFile = _MAX_PATH;
      _ofn.lpstrDefExt = Marshal.StringToCoTaskMemUni(defaultExtension);
      _ofn.lpstrFileTitle = _fileTitleBuffer;
      _ofn.nMaxFileTitle = _MAX_PATH;
      _ofn.lpstrFilter = Marshal.StringToCoTaskMemUni(filter == null ? null : filter.Replace('|', '\0') + "\0");
      
      // OFN_EXPLORER flag address this error:
      // https://stackoverflow.com/questions/326591/using-openfiledialog-in-c-sharp-throws-comexception
      _ofn.Flags = (int)(
        OFN_ENABLETEMPLATEHANDLE |
        OFN_ENABLESIZING |
        OFN_ENABLEHOOK |
        OFN_EXPLORER
          );

      // With OFN_ENABLETEMPLATEHANDLE set, hInstance carries the template memory rather than a
      // module handle.
      _ofn.hInstance = _ipTemplate;
      // Marshaled as a function pointer; the delegate stays reachable through _ofn for as long as
      // this object lives.
      _ofn.lpfnHook = MyHookProc;
       
      _ofn.nFilterIndex = filterindex;
      // The file name buffer doubles as the initial directory, and the hook overwrites it on each
      // selection.
      _ofn.lpstrInitialDir = _fileNameBuffer;

      // Copied once here, so later assignments to Owner do not reach the dialog.
      _ofn.hwndOwner = Owner;
      

      // With a null or empty name, the buffer stays empty.
      if (!String.IsNullOrEmpty(fileName))
      {
        UnicodeEncoding unicode = new UnicodeEncoding();
        byte[] bytes = unicode.GetBytes(fileName);
        // GetBytes adds no terminator; the earlier zeroing supplies it.
        Marshal.Copy(bytes, 0, _fileNameBuffer, Math.Min(bytes.Length, _MAX_PATH * 2 - 2));
      }
      // Its Handle is used on WM_INITDIALOG and WM_SIZE, so it must not be null.
      _userControl = userControl;
    }

    /// <summary>
    /// Frees the unmanaged buffers when Dispose was never called.
    /// </summary>
    ~OpenFileDialog()
    {      
      Dispose(false);
    }

    /// <summary>
    /// Returns false both on cancel and when the native call throws, because exceptions are
    /// swallowed.
    /// </summary>
    public bool Show()
    {
      bool retVal = false;
      try
      {
        retVal = NativeMethods.GetOpenFileName(ref _ofn);
      }
      catch
      {
      }
      return retVal;
    }


    /// <summary>
    /// Shares _ofn with Show, but exceptions from the native call propagate here.
    /// </summary>
    public bool ShowSave()
    {
      return NativeMethods.GetSaveFileName(ref _ofn);
    }

    /// <summary>
    /// Brings the dialog box to the foreground
    /// </summary>
    public void BringToFront()
    {
      // Requires OwnerForm to be set; the dialog comes forward by moving the owner behind it.
      OwnerForm.SendToBack();
    }

    /// <summary>
    /// Marshals a default DlgTemplate into CoTaskMem; Dispose frees it.
    /// </summary>
    private IntPtr BuildDialogTemplate()
    {      
      DlgTemplate dlgTemp = new DlgTemplate();
      IntPtr ptrDlgTemp = Marshal.AllocCoTaskMem(Marshal.SizeOf(dlgTemp));
      Marshal.StructureToPtr(dlgTemp, ptrDlgTemp, true);
      return ptrDlgTemp;
    }

    /// <summary>
    /// hWnd is the child dialog built from the template, and its parent is the file dialog itself.
    /// Returning zero leaves default processing to the dialog.
    /// </summary>
    public IntPtr MyHookProc(IntPtr hWnd, ushort msg, IntPtr wParam, IntPtr lParam)
    {
      if (hWnd == IntPtr.Zero)
        return IntPtr.Zero;
      _hWnd = hWnd;
      switch (msg)
      {
        case WM_INITDIALOG:
          // secondary panel to describe file dialog becomes parent of Panel object
          // the Panel object is thus sized to separate it from the gimmicked panels
          IntPtr ipParent = NativeMethods.GetParent(hWnd);
          // Reparenting the user control into the file dialog is what makes it appear beside the
          // file list.
          NativeMethods.SetParent(_userControl.Handle, ipParent);
          return IntPtr.Zero;

        case WM_SIZE:
          {
            // OFN_ENABLESIZING lets the user resize the dialog, so the layout is redone on every
            // WM_SIZE.
            FindAndResizePanels(hWnd);
            break;
          }

        case WM_NOTIFY:
          bool blnResult = true;
          IntPtr ptrOfNotify; // address of OFNOTIFY structure
          ptrOfNotify = lParam;
          // For WM_NOTIFY from the file dialog, lParam points to an OFNOTIFY.
          OfNotify ofNotify = (OfNotify)Marshal.PtrToStructure(ptrOfNotify, typeof(OfNotify));

          var iCode = ofNotify.hdr.code;
          switch (iCode)
          {
            case CDN_INITDONE:
            case CDN_SELCHANGE:
                   
            // The panels are laid out once at CDN_INITDONE; selection changes skip the layout.
            if(iCode != CDN_SELCHANGE)
              FindAndResizePanels(hWnd);
              
            // now get the file name path string from OpenFileDlg (use Win32 macros)
            IntPtr hWnd_Parent = NativeMethods.GetParent(hWnd);
            StringBuilder sb1 = new StringBuilder(_MAX_PATH);
            // CDM_ messages must go to the file dialog (the parent), not to the hook window.
            uint lenPathX = 
              NativeMethods.SendMessage(hWnd_Parent, CDM_GETFILEPATH, _MAX_PATH, sb1);
            string strNewPath = sb1.ToString();
            
            // needed for  WindowsForm response (necessity not determined);
            UnicodeEncoding unicode = new UnicodeEncoding();
            byte[] newFileAscii = unicode.GetBytes(strNewPath);
            
            if(iCode == CDN_SELCHANGE)
            {
              // Clearing first keeps a shorter path from leaving the tail of the previous one
              // behind.
              byte[] zeroBuf = new byte[_MAX_PATH * 2 + 2];
              Marshal.Copy(zeroBuf, 0, _fileNameBuffer, _MAX_PATH * 2);
              Marshal.Copy(newFileAscii, 0, _fileNameBuffer, newFileAscii.Length);
            }
            
            // Send C# Event as there is no built in
            if(SelectionChanged != null)
              SelectionChanged(strNewPath);

            break;

            case CDM_SETDEFEXT:
              break;

            default:
              break;
          }
          
            if(blnResult)
          {
            if (IntPtr.Size == 4)
            {
              var size1 = Marshal.SizeOf(typeof(OpenFileName));
              var size2 = Marshal.SizeOf(ofNotify.ipOfn);
              
              // ipOfn points to the dialog's OPENFILENAME, so the flags and filter index reflect
              // the user's current choices.
              var ofnx = (OpenFileName)Marshal.PtrToStructure (ofNotify.ipOfn, typeof(OpenFileName)); 
              
              // OFN_READONLY is bit 0, so comparing with 1 tests it.
              FlagReadOnly = (ofnx.Flags & OFN_READONLY) == 1;
              // nFilterIndex is 1-based into the filter pairs.
              ExtChosen = ofnx.nFilterIndex;
              LastFileString = Marshal.PtrToStringUni(ofnx.lpstrFileTitle);
              // lpstrInitialDir is the name buffer refreshed on CDN_SELCHANGE.
              LastPathString = Marshal.PtrToStringUni(ofnx.lpstrInitialDir);        
            }
            else
            {
              var _nTypeNameSize = Marshal.SizeOf(typeof(OpenFileName));
              var _nTypeNameSize2 = Marshal.SizeOf(ofNotify.ipOfn);
              blnResult = true;
              var ofnx = (OpenFileName)Marshal.PtrToStructure (ofNotify.ipOfn, typeof(OpenFileName)); 
              
              FlagReadOnly = (ofnx.Flags & OFN_READONLY) == 1;
              ExtChosen = ofnx.nFilterIndex;
              LastFileString = Marshal.PtrToStringUni(ofnx.lpstrFileTitle);
              LastPathString = Marshal.PtrToStringUni(ofnx.lpstrInitialDir);   
            }
          }
          return IntPtr.Zero;
      }
      return IntPtr.Zero;          
    }

    /// <summary>
    /// Search for Open File Dialog gimmicks:
    /// (1) The panel where the buttons are displayed is described by CDC_CONTENT
    /// (2) A panel created on top of the gimmicks / above isused for the displayed
    ///     content is described by CDC_SUBPANEL
    ///     WS_SUBPANEL is sized to accomodate hPanel
    /// (3) WS_SUBPANEL is THE parent of our Panel object, through SetParent ( )
    ///     There is no need to address the Dialog controls
    /// </summary>
    /// <param name="hWnd"></param>
    private void FindAndResizePanels(IntPtr hWnd)
    {
      // attempt at addressing Dialog controls 
      // the parent object is the main File Dialog panel
      IntPtr ipSubpanel = NativeMethods.GetParent(hWnd);
      // GetDlgItem returns zero when no child has this ID; then only the user control is moved.
      IntPtr ipContentPanel = NativeMethods.GetDlgItem(ipSubpanel, _CONTENT_PANEL_ID);

      // initializations, may not be needed
      Rectangle rSubPanel = new Rectangle(0, 0, 0, 0);
      Rectangle rContentPanel = new Rectangle(0, 0, 0, 0);

      // OpenFileName control with gimmicks - for positioning
      RECT rcSub;
      rcSub = new RECT();
      NativeMethods.GetClientRect(ipSubpanel, ref rcSub);
      rSubPanel.X = rcSub.left;
      rSubPanel.Y = rcSub.top;
      rSubPanel.Width = rcSub.right - rcSub.left;
      rSubPanel.Height = rcSub.bottom - rcSub.top;

      if (ipContentPanel != IntPtr.Zero)
      {
        // find locations and boundaries
        RECT rcContent;
        rcContent = new RECT();

        NativeMethods.GetWindowRect(ipContentPanel, ref rcContent);
        POINT htlCont; // content-left-top
        htlCont.X = rcContent.left;
        htlCont.Y = rcContent.top;
        // GetWindowRect gives screen coordinates, and MoveWindow needs coordinates in the parent's
        // client area.
        NativeMethods.ScreenToClient(ipSubpanel, ref htlCont);

        POINT brCont; // content-right-bottom
        brCont.X = rcContent.right;
        brCont.Y = rcContent.bottom;
        NativeMethods.ScreenToClient(ipSubpanel, ref brCont);

        // resize content panel into two so add a  gap
        rContentPanel.X = htlCont.X;
        rContentPanel.Width = brCont.X - htlCont.X;
        rContentPanel.Y = htlCont.Y;
        rContentPanel.Height = brCont.Y - htlCont.Y;
      
        // add a gap
        var iRightSpace = rSubPanel.Right - rContentPanel.Left;
        // Example: subpanel right 800 and content left 10 give 790 of space. The width becomes 395
        // + 3 = 398, so the content ends at 408.
        rContentPanel.Width = iRightSpace / 2 + _PANEL_GAP_FACTOR;
        NativeMethods.MoveWindow(ipContentPanel,
          rContentPanel.Left, rContentPanel.Top,
          rContentPanel.Width, rContentPanel.Height, true);
      }

      // now move us to the other side
      Rectangle r = new Rectangle(rContentPanel.Right + 6,  
        rContentPanel.Top,
        rSubPanel.Right - rContentPanel.Right - 9, 
        rContentPanel.Bottom - rContentPanel.Top);  

      NativeMethods.MoveWindow(_userControl.Handle,r.X, r.Y, r.Width, r.Height, true);    
    }

    /// <summary>
    /// Full path string to the selected file
    /// </summary>
    public string SelectedPath
    {
      get
      {
        // Reads up to the first null; empty until a selection is made, unless a file name was
        // passed in.
        return Marshal.PtrToStringUni(_fileNameBuffer);
      }
    }

    public int SelectedExt
    {
      get { return ExtChosen; }
    }

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// The disposing flag only suppresses finalization; the buffers are freed on both paths.
    /// </summary>
    public void Dispose(bool disposing)
    {
      if (disposing)
      {
        GC.SuppressFinalize(this);
      }

      Marshal.FreeCoTaskMem(_fileNameBuffer);
      Marshal.FreeCoTaskMem(_fileTitleBuffer);
      Marshal.FreeCoTaskMem(_ipTemplate);
    }
  }// class
} // name space
