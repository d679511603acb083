/*
 * Provides a base Windows Forms input window for drawing tools, in which derived forms override
 * GetCurrentControl so that a 1-based index from 1 to ControlCountEdit maps to their edit
 * controls. On load it wires key, focus, hover and change events on those controls, loads switch
 * settings from the ucFormManagement extras store and calls SetFocus for a starting control.
 * InitializeHelperObjects and SaveHelperObjects move control values between the controls and that
 * store. Edits reach MCModalForm_TextChanged and then InputChangedSendMessage, which sends the
 * control values collected by GetData to the DrawAreaControl unless InternalFlag is set. Commands
 * that start with "InputForm." change this form's state, and other commands are forwarded to the
 * draw area as messages.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using DrawTools;
using DrawTools.App;
using ControlLib;
using ControlBase;
using CommonSettings;
using System.Runtime.InteropServices;
using System.Collections;
using Base.Interfaces;
using Base.Messages;
using ResourcesBase;
using System.Collections.Generic;
using System.Threading;

namespace DrawToolsWindows
{
  /// <summary>
  /// Summary description for MCModalForm.
  /// </summary>
  public class MCModalForm : Form, IViewForm
  {
    private int _controlID;

    public int ControlID
    {
      get { return _controlID; }
    }
    
    private bool _InternalFlag;
    /// <summary>
    /// While true, control edits send no input-changed message, because InputChangedSendMessage
    /// checks it. Radio buttons are not focused by SetFocus, and ClearInvalidPointNumbers runs.
    /// Code that fills controls sets it first and clears it afterwards, and MCModalForm_Enter
    /// clears it when focus first enters.
    /// </summary>
    public bool InternalFlag
    {
      get { return _InternalFlag; }
      set
      {
        _InternalFlag = value;
        if (value)
        {
          _InternalFlag = value;
        }
      }
    }

    
    // store lock
    public bool StoreLocked
    {
      get { return _StoreLocked; }
      // Changing the lock reruns SetControls so derived forms can adjust their controls. While
      // both this and LockActive are true, Store returns false without saving.
      set
      {
        _StoreLocked = value;
        SetControls();
      }
    }
    public bool LockActive
    {
      get { return _LockActive; }
      set { _LockActive = value; }
    }

    public bool Deleted
    {
      get { return _Deleted; }
      set { _Deleted = value; }
    }

   
    /// <summary>
    /// Holds the 1-based GetCurrentControl index of the control that last had focus. Load sets it
    /// to -1 when it finishes, so the next Enter on any control counts as a change.
    /// </summary>
    public int LastFocusedControl
    {
      get { return _LastFocusedControl; }
      set
      {
        // Audit is an empty hook called before and after the value changes.
        Audit(); 
        _LastFocusedControl = value;
        Audit();
      }
    }

    /// <summary>
    /// MCModalForm_Enter copies LastFocusedControl here before updating it, and sends the
    /// "InputFocus" message only when the two values differ.
    /// </summary>
    public int PreviousLastFocusedControl
    {
      get { return _PreviousLastFocusedControl; }
      set { _PreviousLastFocusedControl = value;  }
    }
    private void Audit()
    {
    }

    protected int _LastFocusedControl = 1;
    protected int _PreviousLastFocusedControl = 1;

    /// <summary>
    /// Keyed store of saved control values, "Y"/"N" switch settings, page sizes and grid column
    /// widths. Initial creates it as a 1x1 child control, so a form built with the parameterless
    /// constructor has none.
    /// </summary>
    protected ucFormManagement ucFormMng;

    // this extras list overrides any data from the database-i.e. keeps it static
    protected SortedList<string, object> ExtrasOverrideList;

    /// <summary>
    /// Maps a page number to a Point whose X and Y are the first and last 1-based control indexes
    /// on that page. Callers check 0 &lt;= page &lt; Count and then look the page up by key.
    /// </summary>
    public SortedList<int, object> PageRanges;
    /// <summary>
    /// Filled by AddLabelButton; FindButtonHit searches it in insertion order.
    /// </summary>
    public ArrayList ToolStripButtons;
    /// <summary>
    /// When true, closing the form through FormClosing cancels the tool with Dac.ToolCancel for
    /// ToolType.
    /// </summary>
    public bool CancelToolOnClose = true;
    /// <summary>
    /// When false, or for modal forms, Ctrl+Z and Ctrl+Y set the "Undo"/"Redo" switches instead of
    /// sending "Edit.Undo"/"Edit.Redo".
    /// </summary>
    public bool AllowUndoRedo = true;
    public bool ShowToolTips = true;
    public bool AllowOpacityChange = true;
    /// <summary>
    /// Lets F5 in MCModalFormControl_KeyDown clear all input fields and focus control 1.
    /// </summary>
    public bool AllowF5 = true;
    /// <summary>
    /// When true, LoadSwitches loads the "07.Auto.Store" switch and uses AutoStoreDefault if
    /// nothing is stored.
    /// </summary>
    public bool AllowAutoStore = true;
    public bool AllowContextHelp = true;
    /// <summary>
    /// When true, Load adds the small tools-menu picture box whose click opens the draw area's
    /// right-click handling.
    /// </summary>
    public bool AllowToolsConfigureMenuButton = true;
    public bool AutoStoreDefault = true;
    public bool EastFirst = true; // input is first FROM then TO; west first is TO FROM

    /// <summary>
    /// When false, SaveHelperObjects writes nothing, page sizes are neither saved nor restored, and
    /// InitializeHelperObjects reports a new form.
    /// </summary>
    public bool SaveEntries = true;
    public int CurrentKey = -1;
    public DrawTools.DrawAreaControl Dac;
    public DrawTools.App.AppManager App;
    /// <summary>
    /// Saved and restored under "Tab.Page.Key" and appended to the "InputFocus" message name, for
    /// example "InputFocus0".
    /// </summary>
    public string PageKey = "0";
    /// <summary>
    /// Set from SetExtraData with a string such as "PageKeyOverride.2".
    /// </summary>
    public int PageKeyOverride = -1;
    /// <summary>
    /// Set by ShowViewDialog to the IViewForm that owns the dialog.
    /// </summary>
    protected IViewForm ModalFormParent;
    /// <summary>
    /// Cast to DrawToolType for Dac.ToolCancel and passed to Dac.ToolFocusStaticTool.
    /// </summary>
    public int ToolType;
    protected string NewFormText = "";
    /// <summary>
    /// Upper bound of every 1-based control loop; SetFieldCount can lower it at run time.
    /// </summary>
    public int ControlCountEdit;
    public int ControlCountEditInitial;
    /// <summary>
    /// Written by SetExtraStringData("SetFields"), which indexes it directly, so a derived form
    /// must allocate it with room for all fields.
    /// </summary>
    protected string[] Fields;  // fields in text input
    /// <summary>
    /// Passed to ControlTools.ControlSet when InitializeHelperObjects restores saved values.
    /// </summary>
    public int ControlDelay;
    /// <summary>
    /// Store clears it; the commands "InputForm.Complete.True" and "InputForm.Complete.False" set
    /// it.
    /// </summary>
    public bool StoreComplete;
    /// <summary>
    /// When true, each SetFocus call made on the UI thread also calls ReLoad.
    /// </summary>
    public bool Reload;
    public string HelpTopic;
    public bool MouseWheelToolOnly = false;
    private bool _StoreLocked;
    private bool _LockActive;
    private bool _Deleted;
    /// <summary>
    /// Modal-type forms process copy-data messages in WndProc, refresh the draw area view on move
    /// and resize, and handle undo/redo through switches.
    /// </summary>
    public bool FormTypeModal;
    /// <summary>
    /// Lets a form that is not of the modal type still process copy-data messages in WndProc.
    /// </summary>
    public bool HandleMessages;
    public bool Reverse;  // radio buttons are set up in a reverse order
    /// <summary>
    /// When true, Escape in MCModalFormControl_KeyDown closes the form with DialogResult.Cancel.
    /// </summary>
    public bool EscapeKeyCloses;
    private bool f1ShownByControl;  // the focused control showed its F1 help on KeyDown
    private ErrorProvider errorProvider1;
    /// <summary>
    /// Counts errors shown since the last ClearErrors; each SetFocus call with an error adds one.
    /// </summary>
    protected int errorCount = 0;
    /// <summary>
    /// GetData sets it to true through SetDirty each time it collects values.
    /// </summary>
    public bool InputDirty;
    public bool AllowAllSwitches = false;  // enable all switch controls
    /// <summary>
    /// ContextMenuStrip_Click forwards menu clicks only while this is true.
    /// </summary>
    public bool ContextMenuStripActive = false;
    public bool DefaultToSelected;
    /// <summary>
    /// True only while MCModalForm_FormClosing runs; SaveHelperObjects persists with SaveSettings
    /// only then.
    /// </summary>
    public bool ClosingNow;
    /// <summary>
    /// load, store and display input settings
    /// </summary>
    protected bool InputSettingOnly;

    /// <summary>
    /// Raised for a single call by "InputForm.SetWhenDisabled" so that the next SetData also fills
    /// disabled controls; SetData resets it when it finishes.
    /// </summary>
    private bool SetWhenDisabled;

    /// <summary>
    /// Current Function for setting controls enable/visible for editing
    /// </summary>
    public int CurrentFunction;
    /// <summary>
    /// multiple form Clipboard
    /// </summary>
    public DrawTools.ClipboardManager ClipSpy;

    /// <summary>
    /// Source of the object returned for "Data.Table" requests, and disposed together with the
    /// form.
    /// </summary>
    protected TableEntryManagerBase tableManager;
	
    /// <summary>
    /// Created on load by InitialiseToolTips; SetFormText adds tooltips only when it exists.
    /// </summary>
    public ToolTip ToolTip1;

    private PictureBox pictureBox1;
    /// <summary>
    /// Holds the error provider and tooltip, which Dispose releases with it.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// construct a ModalForm object
    /// </summary>
    //
    public MCModalForm()
    {
      // Without a DrawAreaControl, Initial is not called, so no events, error provider or
      // ucFormManagement are set up.
      this.InternalFlag = true;  // set to true to prevent SendMessage for changed input fields
    }

    /// <summary>
    /// construct a ModalForm object
    /// </summary>
    //
    public MCModalForm(DrawTools.DrawAreaControl dac, string help)
    {
      // App must be set before Initial, which reads App.PgmSet.
      this.App = dac.GetApp();
      this.Dac = dac;

      this.InternalFlag = true;  // set to true to prevent SendMessage for changed input fields
      this.HelpTopic = help;

      ClipSpy = Dac.ClipMng;
      this.AutoSize = false;
      // AutoSize is set before Initial because Initial copies it into ucFormMng.
      Initial();
    }

    public MCModalForm(DrawTools.DrawAreaControl dac, string help, bool autosize, bool modal)
    {
      this.Dac = dac;
      this.App = dac.GetApp();

      this.InternalFlag = true;
      this.HelpTopic = help;

      ClipSpy = Dac.ClipMng;
      this.AutoSize = autosize;
      // FormTypeModal is set before Initial because Initial copies it into ucFormMng.ModalDialog.
      this.FormTypeModal = modal;
      Initial();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="e"></param>
    //
    protected override void OnClosed(EventArgs e)
    {
      // After this, IsValid reports false. FormClosing has already run by this point, so it saw
      // the earlier value.
      Deleted = true;  // flag to the Tool that this form has been deleted.
      base.OnClosed(e);
    }
    //
    #region things that the IViewForm interface requires

    public MessageResult ShowViewDialog(IViewForm owner)
    {
      // The form is hidden first because WinForms refuses ShowDialog on a form that is already
      // visible. Each DialogResult maps to the MessageResult of the same name, and any result not
      // listed, such as Retry or Abort, becomes Abort.
      ModalFormParent = owner;
      Visible = false;
      DialogResult d = ShowDialog((IWin32Window)owner);
      if (d == DialogResult.Cancel)
        return MessageResult.Cancel;
      else if (d == DialogResult.Ignore)
        return MessageResult.Ignore;
      else if (d == DialogResult.No)
        return MessageResult.No;
      else if (d == DialogResult.None)
        return MessageResult.None;
      else if (d == DialogResult.OK)
        return MessageResult.OK;
      else if (d == DialogResult.Yes)
        return MessageResult.Yes;

      return MessageResult.Abort;
    }

    public void SendMessage(int msgID)
    {
    }

    #endregion

    #region message box

    public void ShowBalloon(string data)
    {
    }
    public void ShowBalloon(string data, object[] messageData)
    {
    }

    public void ShowBalloon(string text, bool top)
    {
    }

    public void ShowBalloon(string caption, string text)
    {
    }

    public void ShowBalloon(string text, int icon)
    {
    }

    public void ShowBalloon(string caption, string text, int icon)
    {
    }

    public void ShowBalloon(string caption, string text, int icon, int timeToShow, bool top)
    {
    }

    public void ShowBalloon(string caption, string text, int icon, int timeToShow, bool top, object[] data)
    {
    }

    #endregion

    public void SetStateOfControls()
    {
    }

    public void StartGPTimer()
    {
    }
    public void StopGPTimer()
    {
    }

    public void MainForm_MouseWheel(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// A form counts as invalid once it has been closed or disposed. Mono disables a form while a
    /// dialog it owns is open (Code File's detail dialogs), and the form is still there.
    /// </summary>
    public bool IsValid()
    {
      // Returns false once the form is closed through OnClosed, marked deleted by a command, or
      // disposed or disposing.
      return (Deleted || IsDisposed || Disposing) ? false : true;
    }

    public bool IsValid(string func, ArrayList Data)
    {
      return true;
    }

    public bool IsValid(string func)
    {
      // Reports a named flag of this form. "CurrentFunction.N" is true when CurrentFunction equals
      // N for N from 0 to 2, and any name not listed returns true.
      switch (func)
      {
        case "StoreLocked":
          return StoreLocked;
        case "Visible":
          return Visible;
        case "InternalFlag":
          return InternalFlag;
        case "StoreComplete":
          return StoreComplete;
        case "AllowAllSwitches":
          return AllowAllSwitches;
        case "IsPointToPoint":
          return IsPointToPoint();
        case "CurrentFunction.0":
          return (CurrentFunction == 0);
        case "CurrentFunction.1":
          return (CurrentFunction == 1);
        case "CurrentFunction.2":
          return (CurrentFunction == 2);
      }

      return true;
    }

    public bool IsValid(string func, string[] Data)
    {
      // Hands Data[0] to the matching App.PgmSet method for the four listed names, so Data needs
      // at least one element for them. The method returns true for every name.
      switch (func)
      {
        case "BearingValue":
          App.PgmSet.BearingValue(Data[0]);
          break;
        case "DistanceValue":
          App.PgmSet.DistanceValue(Data[0]);
          break;
        case "NumberValue":
          App.PgmSet.NumberValue(Data[0]);
          break;
        case "IntegerValue":
          App.PgmSet.IntegerValue(Data[0]);
          break;
        default:
          break;
      }

      return true;
    }

    public string[] GetStringData(string func)
    {
      // The two list names return flattened key/value arrays, or null when that list does not
      // exist. Any other name returns a one-element array holding an empty string.
      switch (func)
      {
        case "UserControlFormManagerExtrasList":
          {
            return GetUserControlFormManagerExtrasList();
          }

        case "ExtrasOverrideList":
          {
            return GetExtrasOverrideList();
          }
        case "Name":
          {
            return new string[] { this.Name };
          }
        default:
          {
            string[] strIn = new string[1];
            strIn[0] = "";
            return strIn;
          }
      }
    }

    public Base.Drawing.GraphicsObject CreateGraphicsObject()
    {
      return Base.Platform.GetGraphics(this);
    }

    public void DisplayStatusText(string text)
    {
    }

    // multi-threaded
    public void StartBackgroupWorker(object sender, object data)
    {
    }
    public void StartBackgroupToolWorker(int toolid, object data)
    {
    }

    public Base.Drawing.Size GetViewSize(string control)
    {
      // Both branches return the outer size of the form; the control name only selects which
      // overload answers.
      if (string.IsNullOrEmpty(control))
      {
        return GetViewSize();
      }

      return new Base.Drawing.Size(Size.Width, Size.Height);
    }
    public Base.Drawing.Size GetViewSize()
    {
      return new Base.Drawing.Size(Size.Width, Size.Height);
    }

    public Base.Drawing.Point PointToScreen(int x, int y)
    {
      // Converts form client coordinates to screen coordinates through the WinForms overload and
      // repackages the result as a Base point.
      System.Drawing.Point p = PointToScreen(new System.Drawing.Point(x, y));
      return new Base.Drawing.Point(p.X, p.Y);
    }

    public void LoadMenuStrip(object theStripObject, string theXML, object newowner)
    {
    }
    public void LoadToolBar(string func, string oldname, string newname,
      bool newlargeimage, bool newshowtext, ArrayList newTools)
    {
    }
    public char GetCharData(string func)
    { 
      // Only "DecimalCharacter" is known; every other name yields a space.
      switch (func)
      {
        case "DecimalCharacter":
          {
            return App.PgmSet.DecimalPointCharacter;
          }
      }

      return ' ';
    }

    private void Initial()
    {
      // Input order comes from program settings; CheckEastFirst uses it to swap coordinate fields.
      EastFirst = App.PgmSet.EastFirst;

      // KeyPreview makes the form's key handlers run before those of the focused control, which
      // the F1 tracking in MCModalForm_KeyDown relies on.
      this.KeyPreview = true;

      components = new Container();
      // ClearErrors and SetFocus use this provider, so it must exist before the first focus
      // change.
      errorProvider1 = new System.Windows.Forms.ErrorProvider(components);
      errorProvider1.ContainerControl = this;

      this.Load += new EventHandler(MCModalForm_Load);
      this.FormClosing += new FormClosingEventHandler(MCModalForm_FormClosing);
      this.Resize += new EventHandler(MCModalForm_Resize);
      this.Enter += new EventHandler(this.MCModalForm_Enter);
      this.Activated += new EventHandler(this.MCModalForm_Activated);
      this.MouseHover += new EventHandler(MCModalForm_MouseHover);
      this.MouseLeave += new EventHandler(MCModalForm_MouseLeave);
      this.Move += new EventHandler(MCModalForm_Move);

      this.KeyUp += new KeyEventHandler(MCModalForm_KeyUp);
      this.KeyDown += new KeyEventHandler(MCModalForm_KeyDown);
      this.KeyPress += new KeyPressEventHandler(MCModalForm_KeyPress);
      // The extras store is created empty and placed as a 1x1 control at the origin; its size mode
      // and modal flag follow this form.
      this.ucFormMng = new ucFormManagement();
      this.ucFormMng.Extras = null;
      this.ucFormMng.Location = new System.Drawing.Point(0, 0);
      this.ucFormMng.Name = "ucFormManagement1";
      this.ucFormMng.NamePrepend = "";
      this.ucFormMng.AutoSize = this.AutoSize;
      this.ucFormMng.Size = new System.Drawing.Size(1, 1);
      this.ucFormMng.ModalDialog = this.FormTypeModal;
      this.Controls.Add(this.ucFormMng);

    }

    #region handle form management

    public bool ContainsHandle(IntPtr handle)
    {
      // Checks the form and its direct children only; controls nested inside containers are not
      // compared. Reading Handle creates the window handle if it does not yet exist.
      if (this.Handle == handle)
      {
        return true;
      }

      if (this.HasChildren)
      {
        foreach (Control c in this.Controls)
        {
          if (c.Handle == handle)
          {
            return true;
          }
        }

      }

      return false;
    }

    public virtual void ReloadForm()
    {
    }

    public virtual void LoadSwitches()
    {
      // Rewrites the auto-store switch so that a missing entry is stored as AutoStoreDefault.
      if (AllowAutoStore)
      {
        UpdateSwitch("07.Auto.Store", AutoStoreDefault);
      }

      bool switchFound = false;
      // switchFound must start false because GetSwitch only ever sets it to true. The button
      // captions are synchronised only when the attribute switch was stored.
      bool one = GetSwitch("50.Enter.Point.Attributes", ref switchFound);
      if (switchFound)
      {
        SyncroniseSwitch("50.Enter.Point.Attributes", one);
      }
    }
    /// <summary>
    /// Make adjustment for code loaded missing
    /// </summary>
    public virtual void SyncroniseSwitch(string data, bool on)
    {
      if (data == "50.Enter.Point.Attributes")
      {
        // For each direct child of exact type Button whose name contains "Store", the caption is
        // rebuilt from resources. " + Attrs" is appended when the switch is on; for example,
        // "Store" becomes "Store + Attrs".
        for (int ix = 0; ix < Controls.Count; ix++)
        {
          Control c = Controls[ix];
          if (c.GetType() == typeof(Button))
          {
            if (c.Name.Contains("Store"))
            {
              string s = PDN_Resources.GetFormTextString(c.Name, this.Name);
              if (on)
              {
                s += " + Attrs";
              }

              // The case-insensitive comparison skips assigning an identical caption.
              if (string.Compare(c.Text, s, true) != 0)
              {
                c.Text = s;
              }

              Invalidate();
            }
          }
        }
      }
    }

    public virtual void AddLabelButton(ToolStripStatusLabel btn)
    {
      // The bar id is derived from the current form Text, so it changes if the caption is changed
      // before this call.
      AddLabelButton(btn, Utility.GetUID(Text));
    }
    public virtual void AddLabelButton(ToolStripStatusLabel btn, uint barUID)
    {
      if (ToolStripButtons == null)
      {
        ToolStripButtons = new ArrayList();
      }

      ToolBarMenuItem tbmi = new ToolBarMenuItem(btn, 1, barUID);
      ToolStripButtons.Add(tbmi);
    }

    /// <summary>
    /// Handle the change to the last focused control 
    /// when it is set to new control to get new Point Default settings
    /// </summary>
    /// 
    public virtual void MCModalForm_Load(object sender, EventArgs e)
    {
      // Raised so that none of the loading steps below send input-changed messages; the first
      // Enter clears it.
      this.InternalFlag = true;
      // this form can be activated from the left mouse click or wheel tool, so user can change layers at this point
      if (this.MouseWheelToolOnly == false)
      {
        // Routes mouse wheel turns over this form to the owner's wheel handler unless the wheel is
        // restricted to the tool.
        ChangeMouseWheel(this.MouseWheelToolOnly);
      }

      if (ShowToolTips)
      {
        // The tooltip must exist before SetFormText, which attaches control tooltips only when
        // ToolTip1 is set.
        StartComponents();
        InitialiseToolTips();  // tooltips must start on a form load to ensure they work
      }

      SetFormText(this);

      if (Owner == null)
      {
        // Without an owner, the form is owned by the draw area's owner window.
        this.Owner = (Form)Dac.Owner;
      }

      // Every edit control gets the key, focus and hover handlers. Text, selection and checked
      // changes all go to MCModalForm_TextChanged, and text boxes drop their undo history so the
      // loaded value is not undoable.
      for (int ix = 1; ix <= ControlCountEdit; ix++)
      {
        Control c = this.GetCurrentControl(ix);
        if (c != null)
        {
          c.KeyDown += new KeyEventHandler(this.MCModalFormControl_KeyDown);
          c.Enter += new EventHandler(MCModalForm_Enter);
          c.MouseHover += new EventHandler(MCModalForm_MouseHover);
          c.MouseLeave += new EventHandler(MCModalForm_MouseLeave);
          if ((c is TextBox) || (c is ComboBox))
          {
            c.TextChanged += new EventHandler(MCModalForm_TextChanged);
            c.KeyUp += new KeyEventHandler(this.MCModalForm_KeyUp);
            if (c is ComboBox)
            {
              ((ComboBox)c).SelectedIndexChanged += new EventHandler(MCModalForm_TextChanged);
            }
            else
            {
              ((TextBox)c).ClearUndo();
            }
          }
          else if (c is CheckBox)
          {
            CheckBox cc = (CheckBox)c;
            cc.CheckedChanged += new EventHandler(MCModalForm_TextChanged);
            cc.KeyUp += new KeyEventHandler(this.MCModalForm_KeyUp);
          }
          else if (c is RadioButton)
          {
            RadioButton cc = (RadioButton)c;
            cc.CheckedChanged += new EventHandler(MCModalForm_TextChanged);
            cc.KeyUp += new KeyEventHandler(this.MCModalForm_KeyUp);
          }
        }
      }

      /// all conrtols connected to events must be named
      /// load state of switch controls
      /// 
      LoadSwitches();

      // Calls SetFocus for the saved index when it lies in 1..ControlCountEdit, and for control 1
      // otherwise.
      if (LastFocusedControl > 0 && LastFocusedControl <= ControlCountEdit)
      {
        SetFocus(LastFocusedControl);
      }
      else
      {
        SetFocus(1);
      }

      SetDefaults();

      /// bottom right corner control to access control panel
      /// 
      if (AllowToolsConfigureMenuButton)
      {
        // The 17x17 tools-menu icon is placed at GetButtonStoreLocation and anchored to the bottom
        // right so it follows resizing.
        pictureBox1 = new PictureBox();
        pictureBox1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        pictureBox1.BackgroundImageLayout = ImageLayout.Center;
        pictureBox1.Image = Resource.ToolsMenuIcon;
        pictureBox1.InitialImage = null;
        pictureBox1.Location = GetButtonStoreLocation();
        pictureBox1.Margin = new Padding(0);
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new Size(17, 17);
        pictureBox1.TabStop = false;
        pictureBox1.Click += new EventHandler(pictureBox1_Click);
        AddNewButtonToContainer(pictureBox1);
      }

      // Marks no control as focused, so the first Enter on any control differs from the previous
      // index and sends "InputFocus".
      this.LastFocusedControl = -1;
    }

    public void ProcessWinMessage(object msg)
    {
    }

    protected override void WndProc(ref Message m)
    {
      int iMessage = m.Msg;

      // These two message ids always go to the default handler with any exception swallowed,
      // whatever the form type.
      if (iMessage == 0x00000010 || iMessage == 0x00000084)
      {
        try
        {
          base.WndProc(ref m);
        }
        catch { };
        return;
      }

      // Forms that are neither of the modal type nor set to HandleMessages get default processing
      // for everything else.
      if (!this.FormTypeModal && !HandleMessages)
      {
        base.WndProc(ref m);
        return;
      }

      if (m.Msg == Win32.WM_COPYDATA)
      {
        // The copy-data payload is read as a null-terminated UTF-16 string and treated as a switch
        // name. UpdateSwitch stores that switch as "Y"/"N" and synchronises it, and the message
        // does not reach the base handler.
        Win32.CopyDataStruct cds = (Win32.CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(Win32.CopyDataStruct));
        string data = Marshal.PtrToStringUni(cds.lpData);

        this.UpdateSwitch(data);

        return;
      }

      base.WndProc(ref m);
    }

    #region Reports menu object on form 

    public void MenuItemOnClick(object sender, EventArgs e)
    {
      // The menu item's Tag text is the switch name. Senders that are not menu items, and empty
      // tags, are ignored, and any exception is swallowed.
      string menuTag = "";
      try
      {
        if (sender.GetType() == typeof(ToolStripMenuItem))
        {
          ToolStripMenuItem mi = (ToolStripMenuItem)sender;
          if (mi.Tag != null)
          {
            menuTag = mi.Tag.ToString();
          }
        }

        if (string.IsNullOrEmpty(menuTag))
        {
          return;
        }

        UpdateSwitch(menuTag);
      }
      catch
      {
      }
    }

    // non Reports menu object on form 
    protected void MenuItemOnClick_Click(object sender, EventArgs e)
    {
      try
      {
        // Uses the item's Name as the switch name; a sender that is not a ToolStripMenuItem fails
        // the cast, which is swallowed.
        ToolStripMenuItem mi = (ToolStripMenuItem)sender;
        UpdateSwitch(mi.Name);
      }
      catch
      {
      }
    }

    #endregion


    protected void ChangeMouseWheel(bool ToolOnly)
    {
      // Removal works because delegates to the same target and method compare equal, so the
      // subscription made during load is found and removed.
      if (!MouseWheelToolOnly)
      {
        this.MouseWheel += new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);
      }
      else
      {
        this.MouseWheel -= new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);
      }
    }

    public virtual void SetDirty(bool data)
    {
      this.InputDirty = data;
    }

    public virtual void SetReverse(bool data)
    {
      this.Reverse = data;
    }

    public void disableControl(Control data)
    {
      if (data != null)
      {
        data.Enabled = false;
      }
    }

    public void HideControl(Control data)
    {
      if (data != null)
      {
        data.Enabled = false;
        data.Visible = false;
      }
    }

	        /// <summary>
    /// Disables the check box and checks it to display the chosen function
    /// </summary>
    /// <param name="data"></param>
    public void disableControl(Control data, bool value)
    {
      // Only controls of exact type CheckBox are checked or unchecked; any control passed in is
      // disabled.
      if (data != null)
      {
        if (data.GetType() == typeof(CheckBox))
        {
          CheckBox cb = (CheckBox)data;
          cb.Checked = value;
        }

        data.Enabled = false;
      }
    }

    public void CheckPointControl(Control con)
		{
			// A control that is not a TextBox fails the cast, which is swallowed, and the control
			// is left alone. Text that Dac.mcd does not accept as a point is cleared.
			try 
			{
        TextBox tb = (TextBox)con;
        if (!Dac.mcd.IsMCPoint(tb.Text))
        {
          tb.Text = "";
        }
			}
			catch 
			{
			}
		}
    
		public virtual void Final()
		{
      // The tool is marked as closing before Close. FormClosing raises the flag again and clears
      // it on its way out.
      this.App.ToolClosingNow = true;
			this.Close();
			return;
		}

    public virtual void MCModalForm_FormShown(object sender, EventArgs e)
    {
      // Pending messages are processed and a 200 ms pause follows before "Set.Focus" is sent. That
      // command does not start with "InputForm", so SendCommand forwards it to the draw area.
      Base.Platform.Execute(Base.Task.DoEvents);
      System.Threading.Thread.Sleep(200);
      SendCommand("Set.Focus");
    }

    public virtual void MCModalForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      this.App.ToolClosingNow = ClosingNow = true;
      // Forms marked deleted, for example through "InputForm.Final" or "InputForm.Delete", close
      // without saving values or cancelling the tool.
      if (!Deleted)
      {
        // ClosingNow is true here, so SaveHelperObjects also persists the store with SaveSettings.
        SaveHelperObjects();

        if (CancelToolOnClose && Dac != null)
        {
          Dac.ToolCancel((DrawToolType)this.ToolType);
        }
      }

      this.App.ToolClosingNow = ClosingNow = false;

      // A modal form gives selection back to its owner when it closes.
      if(this.Owner != null && this.Modal == true)
      this.Owner.Select();
    }
    
    public virtual void MCModalForm_Enter(object sender, EventArgs e)
    {
      // Handles Enter for the form and for every wired control; the sender identifies which
      // control was entered.
      SetControls();

      PreviousLastFocusedControl = LastFocusedControl;

			// For a non-modal form, the draw area is told that this tool has focus.
			if (!this.Modal)
			{
				this.Dac.ToolFocusStaticTool(this.ToolType);
			}
      
      // Finds the sender's 1-based index. When the form itself is the sender, nothing matches and
      // LastFocusedControl keeps its value.
      for (int ix = 1; ix <= ControlCountEdit; ix++)
      {
        Control c = GetCurrentControl(ix);
        if (c != null)
        {
          if (sender.Equals(c))
          {
            LastFocusedControl = ix;
            break;
          }
        }
      }

      if (PreviousLastFocusedControl != LastFocusedControl)
      {
        // Reports the new index with the page key, for example "InputFocus0" with data "3".
        SendMessage("InputFocus" + PageKey, LastFocusedControl.ToString());
      }

      // From the first focus onward, user edits produce input-changed messages.
      InternalFlag = false;
    }

		private void MCModalForm_Activated(object sender, System.EventArgs e)
		{
			if (!this.Modal)
			{
        // Activating a non-modal form refreshes control state and gives its tool the draw area's
        // focus.
        SetControls("Activated");
				this.Dac.ToolFocusStaticTool(this.ToolType);
			}
		}

		private void MCModalForm_MouseHover(object sender, System.EventArgs e)
		{
			// Hovering over a non-modal form or one of its controls activates it, so the user need
			// not click first.
			if (!this.Modal)
			{
					this.Activate();
			}
		}

		private void MCModalForm_MouseLeave(object sender, System.EventArgs e)
		{
		}

    public virtual void SetControls()
    {
    }

    public virtual void SetControls(string source)
    {
      SetControls();
    }

    private void MCModalForm_Resize(object sender, System.EventArgs e)
    {
      // Saves control values, unless an internal update is running, whenever the form is resized
      // or moved; modal-type forms also refresh the draw area view.
      if (!this.InternalFlag)
      {
        SaveHelperObjects();
      }
      if (FormTypeModal)
      {
        Dac.ViewRefresh();
      }
    }

    private void MCModalForm_Move(object sender, System.EventArgs e)
    {
      if (!this.InternalFlag)
      {
        SaveHelperObjects();
      }
      if (FormTypeModal)
      {
        Dac.ViewRefresh();
      } 
    }

    public virtual object GetListEntity(string func)
    {
      return null;
    }

    private void MCModalForm_KeyDown(object sender, KeyEventArgs e)
    {
      Keys keyCode = e.KeyCode;
      // Runs before the control's KeyDown, which sets it again when it shows the F1 help.
      f1ShownByControl = false;
      if (keyCode == Keys.Escape)
      {
        // Escape asks the owner to cancel its background worker and is not forwarded to the draw
        // area.
        Dac.Owner.SendCommand("CancelBackgroundWorker"); 
        return;
      }

      // Arrow keys, Delete and F1 stay with the form; every other key goes to the draw area's key
      // handler together with the current modifiers.
      if (keyCode != Keys.Left && keyCode != Keys.Up && keyCode != Keys.Right && keyCode != Keys.Down && keyCode != Keys.Delete && keyCode != Keys.F1)
      {
        // Pass to drawarea key handler
        this.Dac.DrawArea_OnKeyDown(sender, Dac.GetModifierKeys(), (Base.Keys)e.KeyCode);
      }
    }

    private void MCModalForm_KeyPress(object sender, KeyPressEventArgs e)
    {
      // While Control alone is held, three control characters, one of them from Ctrl+S, are marked
      // handled so that the focused control does not type them.
      if (Control.ModifierKeys == Keys.Control)
      {
        if (e.KeyChar == 19) // Ctrl + S
        {
          e.Handled = true;
        }
        else if (e.KeyChar == 25)
        {
          e.Handled = true;
        }
        else if (e.KeyChar == 6)
        {
          e.Handled = true;
        }
      }
    }

    private void MCModalForm_KeyUp(object sender, KeyEventArgs e)
    {
      // The shortcuts need Control alone; any added Shift or Alt skips them. The handler is also
      // attached to each edit control during load.
      if (Control.ModifierKeys == Keys.Control)
      {
        if (e.KeyCode == Keys.A)  // Ctrl + A
        {
          SetSwitch("SelectAll", true);
          e.Handled = true;
        }
        else if (e.KeyCode == Keys.Z)
        {
          if (this.FormTypeModal || !this.AllowUndoRedo)
          {
            SetSwitch("Undo", true);
          }
          else
          {
            SendCommand("Edit.Undo");
          }
          e.Handled = true;
        }
        else if (e.KeyCode == Keys.S)  // Ctrl + S
        {
          // Ctrl+S posts a numeric message to the draw area.
          Dac.PostMessage(32876);
          e.Handled = true;
        }
        else if (e.KeyCode == Keys.F)  // Ctrl + F
        {
          SendCommand("View.Scale");
          e.Handled = true;
        }
        else if (e.KeyCode == Keys.Y) // Ctrl + Y
        {
          if (this.FormTypeModal || !this.AllowUndoRedo)
          {
            SetSwitch("Redo", true);
          }
          else
          {
            SendCommand("Edit.Redo");
          }
          e.Handled = true;
        }
      }

      // F1 and Escape reach the help and close handling on KeyUp as well; F1 on the form only
      // when no control showed its help on KeyDown.
      if (e.KeyCode == Keys.Escape || (e.KeyCode == Keys.F1 && !(sender.Equals(this) && f1ShownByControl)))
      {
        // Escape and F1 reuse the control key handler, which closes the form or shows help.
        MCModalFormControl_KeyDown(sender, e);
      }
    }

    /// <summary>Save the form size of the page</summary>
    public void SaveCurrentPageSize(int page)
    {
      // Stores the size under a two-digit page key, for example "page.size.02" with "00640:00480"
      // for a 640x480 form. Nothing is saved until the store has at least one extra.
      if (!SaveEntries || this.ucFormMng == null || this.ucFormMng.Extras == null || this.ucFormMng.Extras.Count == 0)
      {
        return;
      }

      // form size

      string key = string.Format("page.size.{0:00}", page);
      string data = string.Format("{0:00000}:{1:00000}", Width, Height);
      ucFormMng.addExtra(key, data);
    }

    /// <summary>Set the saved form size of the page</summary>
    public void SetCurrentPageSize(int page)
    {
      // Parses the "width:height" text written by SaveCurrentPageSize; "00640:00480" sets Width
      // 640 and Height 480. Text without a colon, or with non-numeric parts, leaves the size
      // unchanged.
      if (!SaveEntries || this.ucFormMng == null || this.ucFormMng.Extras == null || this.ucFormMng.Extras.Count == 0)
      {
        return;
      }

      // form size
      object strIn = "";
      try
      {
        string key = string.Format("page.size.{0:00}", page);
        ucFormMng.getExtra(key, ref strIn);
        if (strIn != null)
        {
          string sizestr = strIn.ToString();
          if (!string.IsNullOrEmpty(sizestr))
          {
            int x = 0;
            int y = 0;

            int ix = sizestr.IndexOf(':');
            if (ix > -1)
            {
              if (int.TryParse(sizestr.Substring(0, ix), out x))
              {
                if (int.TryParse(sizestr.Substring(ix + 1), out y))
                {
                  Width = x;
                  Height = y;
                }
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>Save the compact column widths</summary>
    protected void SetGridViewColumns(DataGridView sender)
    {
      // Column widths are joined with commas, for example "120,80,200", and stored under the
      // grid's Name.
      StringBuilder sb = new StringBuilder();
      for (int ic = 0; ic < sender.Columns.Count; ic++)
      {
        if (ic > 0)
          sb.Append(",");

        sb.Append(sender.Columns[ic].Width.ToString());
      }

      ucFormMng.addExtra(sender.Name, sb.ToString());
    }

    /// <summary>
    /// Returns an empty string when the store is empty, the name is missing, or the stored value is
    /// not a string; that cast failure is swallowed.
    /// </summary>
    public virtual string GetExtraSetting(string name)
    {
      string r = "";

      if (ucFormMng.Extras != null && ucFormMng.Extras.Count > 0)
      {
        object strIn = "";
        try
        {
          if(ucFormMng.getExtra(name, ref strIn))
          {
            r = (string)strIn;
          }
        }
        catch
        {
        }
      }

      return r;
    }
    
    public virtual bool InitializeHelperObjects()
		{
			// Returns true when saving is off or nothing has been saved yet, but still applies any
			// override or stored values found.
			bool newform = false;
      if (!SaveEntries || (ucFormMng.Extras == null || ucFormMng.Extras.Count == 0))
      {
				newform = true;
			}
			object strIn = "";
			try
			{
        if (ucFormMng.getExtra("Tab.Page.Key", ref strIn))
        {
          PageKey = (string)strIn;
        }

        for (int ix = 1; ix <= ControlCountEdit; ix++)
        {
          Control c = GetCurrentControl(ix);
          if (c != null)
          {
            // The reset is needed so that one control's value cannot carry over to the next
            // control.
            strIn = "";
            // get saved data from table
            // getExtra must preceed ControlSet to get correct value from db
            if (ExtrasOverrideList != null && ExtrasOverrideList.ContainsKey(c.Name))
            {
              strIn = ExtrasOverrideList[c.Name];
            }

            // An override that is missing, null or an empty string falls back to the saved value;
            // "InputForm.SetExtraOverrideList" fills the list with empty strings so the stored
            // values apply until real values are saved.
            if (strIn == null || (strIn.GetType() == typeof(string) && string.IsNullOrEmpty((string)strIn)))
            {
              strIn = "";
              ucFormMng.getExtra(c.Name, ref strIn);
            }

            if (strIn != null)
            {
              // A null result leaves the control unchanged. An exception skips the remaining
              // controls, because the whole loop sits in a single try block.
              ControlTools.ControlSet(c, ControlDelay, strIn.ToString());
            }
          }
        }

        // see if any point numbers are invalid
        ClearInvalidPointNumbers();
			}
			catch
			{
			}
      return newform;
		}

		public virtual void SaveHelperObjects()
		{
			try 
			{
        // Values are written to whichever of the two stores exists, and only while SaveEntries is
        // true.
        bool bucFormMng = (ucFormMng != null);
        bool bOverrideList = (ExtrasOverrideList != null);
        if ((bucFormMng || bOverrideList) && SaveEntries)
        {
          if (bucFormMng)
            ucFormMng.addExtra("Tab.Page.Key", PageKey);
          for (int ix = 1; ix <= ControlCountEdit; ix++)
          {
            Control c = GetCurrentControl(ix);
            // Disabled controls are skipped, so their previously saved values stay untouched.
            if (c != null && c.Enabled != false)
            {
              string s = ControlTools.ControlGetString(c);

              // The override list is only updated for names it already holds; no new keys are
              // added here.
              if (bOverrideList && ExtrasOverrideList.ContainsKey(c.Name))
              {
                ExtrasOverrideList[c.Name] = s;
              }

              if (bucFormMng)
              {
                ucFormMng.addExtra(c.Name, s);
              }
            }
          }
          // The store is persisted only during FormClosing; other saves just update the in-memory
          // extras.
          if (ClosingNow && bucFormMng)
          {
            ucFormMng.SaveSettings();
          }
        }
			}
			catch
			{
			}
		}
    
    public void CheckEastFirst(Control xy01, Control xy02)
    {
      // For west-first input the two controls exchange their texts, so the first field always
      // holds the FROM value.
      if (!EastFirst)
      {
        string temp = xy02.Text;
        xy02.Text = xy01.Text;
        xy01.Text = temp;
      }
    }
    /// <summary>
    /// called from form load
    /// </summary>
    public void StartComponents()
    {
      // Recreates the container only if it is missing; Initial normally creates it already.
      if (components == null)
      {
        components = new System.ComponentModel.Container();
      }
    }
    /// <summary>
    /// tooltips and tooltip component objects must be started on form load to work
    /// </summary>
		public void InitialiseToolTips()
    {
      ToolTip1 = new ToolTip(components);

      // Delays in milliseconds: a tip stays 5000 ms, appears after 1000 ms, and reappears after
      // 500 ms when moving between controls. ShowAlways shows tips even when the form is inactive.
      this.ToolTip1.AutoPopDelay = 5000;
      this.ToolTip1.InitialDelay = 1000;
      this.ToolTip1.ReshowDelay = 500;

      this.ToolTip1.ShowAlways = true;

      try
      {
        for (int ix = 1; ix <= this.ControlCountEdit; ix++)
        {
          Control c = GetCurrentControl(ix);
          if (c != null)
          {
            ControlLib.ControlTools.ToolTipSet(App.PgmSet, c, ToolTip1, this.Name);
          }
        } // for loop
      }
      catch
      {
      }
		}

    /// <summary>
    /// recursively sets the form and control texts
    /// </summary>
    /// <param name="parent"></param>
    public void SetFormText(Control parent)
    {
      try
      {
        // Only a control without a parent, in practice the form itself, takes its caption from
        // resources here; children are handled in the loop below.
        if (parent.Parent == null)  // only top parent
        {
          parent.Text = PDN_Resources.GetFormTextString(parent.Name, this.Name);
        }

        if (parent.GetType() == typeof(StatusStrip))
        {
          StatusStrip ss = (StatusStrip)parent;
          for (int ii = 0; ii < ss.Items.Count; ii++)
          {
            ToolStripItem tsslc = ss.Items[ii];
            if (tsslc.GetType() == typeof(ToolStripStatusLabel))
            {
              tsslc.Text = PDN_Resources.GetFormTextString(tsslc.Name, this.Name);
              string toolTxt = App.PgmSet.StringMng.GetFormHelpTextString(tsslc.Name, this.Name);
              // When the help text returned contains the form's name, the label's own text becomes
              // its tooltip instead.
              if (toolTxt.Contains(this.Name))
              {
                tsslc.ToolTipText = tsslc.Text;
              }
              else
              {
                tsslc.ToolTipText = toolTxt;
              }
            }
          }
        }
        else
        {
          for (int ix = 0; ix < parent.Controls.Count; ix++)
          {
            Control ct = parent.Controls[ix];
            // Exact type checks decide which controls get resource text, so subclasses of these
            // types fall through to the container branch.
            if (ct.GetType() == typeof(Label) || ct.GetType() == typeof(ToolStripStatusLabel) ||  
              ct.GetType() == typeof(Button) || ct.GetType() == typeof(CheckBox) || ct.GetType() == typeof(RadioButton))
            {
              ct.Text = PDN_Resources.GetFormTextString(ct.Name, this.Name);

              if (ct.GetType() == typeof(Button))
              {
                // Buttons get the F1/F2/F5/Escape handler, because Load only wires the numbered
                // edit controls.
                ct.KeyDown += new KeyEventHandler(this.MCModalFormControl_KeyDown);
              }

              // Labels never get tooltips, and other controls get them only after
              // InitialiseToolTips has run.
              if (ToolTip1 != null && ct.GetType() != typeof(Label))
              {
                string toolTxt = App.PgmSet.StringMng.GetFormHelpTextString(ct.Name, this.Name);
                if (toolTxt.Contains(this.Name))
                {
                  ToolTip1.SetToolTip(ct, ct.Text);
                }
                else
                {
                  ToolTip1.SetToolTip(ct, toolTxt);
                }
              }
            }
            else if (ct.HasChildren || ct.GetType() == typeof(StatusStrip))
            {
              // Containers keep an empty caption, such as an untitled panel, and are then searched
              // recursively.
              if (!string.IsNullOrEmpty(ct.Text))
              {
                ct.Text = PDN_Resources.GetFormTextString(ct.Name, this.Name);
              }

              this.SetFormText(ct);
            }
          }
        }
      }
      catch
      {
      }
    }

		#endregion

		#region user control manager support

    /// <summary>
    /// gets the last focused control
    /// </summary>
    public int GetLastFocusedControl()
    {
      // Passes the stored index through AdjustFocus, which returns it unchanged unless a derived
      // form overrides it.
      return AdjustFocus(this.LastFocusedControl);
    }

    /// <summary>
    /// override in derived form to access a control on a tab page
    /// </summary>
    public virtual Control GetCurrentControl(int ix)
    {
      // The base form maps no index to a control, so every loop over controls does nothing until a
      // derived form overrides this.
      return null;
    }

    /// <summary>
    /// radio button and buttons change colors only
    /// other controls are left alone for proper data display
    /// </summary>
    public virtual void EditCurrentControl(Control tc)
    {
      // Only check boxes drawn as buttons change. Flat ones get a 1-pixel border when checked and
      // none when unchecked; others get ButtonHighlight or the Control colour. Each property is
      // assigned only when it differs.
      if (tc != null && tc is CheckBox)
      {
        CheckBox tcCheck = (CheckBox)tc;

        if (tcCheck.Appearance == Appearance.Button)
        {
          if (tcCheck.FlatStyle == FlatStyle.Flat)
          {
            if (tcCheck.Checked && tcCheck.FlatAppearance.BorderSize != 1)
            {
              tcCheck.FlatAppearance.BorderSize = 1;
            }
            else if (!tcCheck.Checked && tcCheck.FlatAppearance.BorderSize != 0)
            {
              tcCheck.FlatAppearance.BorderSize = 0;
            }
          }
          else
          {
            if (!tcCheck.Checked && tcCheck.BackColor != System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control))
            {
              tcCheck.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
            }
            else if (tcCheck.Checked && tcCheck.BackColor != System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ButtonHighlight))
            {
              tcCheck.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ButtonHighlight);
            }
          }
        }
      }
    }

    /// <summary>
    /// label for correct error message
    /// </summary>
    public virtual Control GetCurrentLabelControl(int ix)
    {
      return null;
    }

    public virtual int AdjustFocus(int ix)
    {
      return ix;
    }

    /// <summary>
    /// override in derived form to access a control on a tab page
    /// </summary>
    protected virtual void SetFocus(int ix)
    {
      // These overloads funnel into the five-argument SetFocus with page -1, which means no page
      // offset.
      SetFocus(ix, null, true, -1, true);
    }
    /// <summary>
    /// override in derived form to access a control on a tab page
    /// </summary>
    //
    public virtual void SetFocus(int ix, int page)
    {
      SetFocus(ix, null, true, page, true);
    }
    protected virtual void SetFocus(int ix, string error)
    {
      SetFocus(ix, error, true, -1, true);
    }
    public virtual void SetFocus(int ix, string error, bool focusOnError, int page, bool activate)
    {
      // A non-empty error is prefixed with the field name, for example "Distance: value out of
      // range"; a field without a name leaves the error as it is. Earlier errors are cleared
      // first, so only this one shows.
      if (!string.IsNullOrEmpty(error))
      {
        string fieldName = this.GetFieldName(ix, page);
        if (!string.IsNullOrEmpty(fieldName))
        {
          error = fieldName + ": " + error;
        }
      }
      // Errors are cleared even when no new error is given, so a plain focus call also removes
      // earlier error marks.
      this.ClearErrors();

      // Turns a page-relative index into a form-wide index; with page 1 starting at control 6,
      // index 2 becomes 2 + 5 = 7.
      int iError = ix + PageOffset(page);
      Control tc = this.GetCurrentControl(iError);
      if (tc == null)
      {
        // An index with no control is still recorded as the last focused one.
        LastFocusedControl = iError;
      }
      else
      {
        // Focus and selection change only when the index differs from the last focused one; a
        // repeat call just updates the error.
        if (focusOnError && this.LastFocusedControl != iError)
        {
          this.LastFocusedControl = iError;

          if (tc is TextBox || tc is ComboBox)
          {
            try
            {
              if (tc is ComboBox)
              {
                ComboBox cb = (ComboBox)tc;
                // Text boxes and combo boxes get all their text selected, so typing replaces the
                // value.
                if (cb.SelectionStart != 0 || cb.SelectionLength != cb.Text.Length)
                {
                  cb.SelectionStart = 0;
                  cb.SelectionLength = cb.Text.Length;
                }
              }
              else
              {
                TextBox tbx = (TextBox)tc;
                if (tbx.SelectionStart != 0 || tbx.SelectionLength != tbx.Text.Length)
                {
                  tbx.SelectionStart = 0;
                  tbx.SelectionLength = tbx.Text.Length;
                }
              }
            }
            catch
            {
            }
          }

          // During internal updates, radio buttons are not focused; other controls always are.
          if (InternalFlag == false || !(tc is RadioButton))
          {
            tc.Focus();
          }
        }

        if (error != null && error.Length > 0)
        {
          this.errorProvider1.SetError(tc, error);
          this.errorCount++;
        }
      }

      // ReLoad runs only on the UI thread, so calls from other threads skip it.
      if(!this.InvokeRequired && this.Reload == true)
      ReLoad();

      // Focusing an error activates the form, but only on the UI thread.
      if (focusOnError && activate && !this.InvokeRequired)
      { 
        this.Activate();
      }
    }
    protected virtual void ReLoad()
    {
    }

    public virtual void EnableControl(int ix, int page, bool enable)
    {
      this.ClearErrors();

      Control tc = this.GetCurrentControl(ix + PageOffset(page));
      if (tc != null)
      {
        // InternalFlag is raised around the change so events from enabling or disabling send
        // nothing; afterwards it is false whatever it was before.
        if (tc.Enabled != enable)
        {
          InternalFlag = true;
          tc.Enabled = enable;
          InternalFlag = false;
        }
      }
    }
    /// <summary>
    /// access a control names at start of data
    /// </summary>
    public virtual string GetFieldName(int ix)
    {
      return "";
    }

    public virtual string GetFieldName(int ix, int page)
    {
      // Adds the page offset, then asks the derived form for the name at that form-wide index.
      int iError = ix + PageOffset(page);
      return this.GetFieldName(iError);
    }

    public virtual int GetControlPageOffset(ref int page, int ix)
    {
      page = -1;
      int pageFirstControlid = 0;
      if (PageRanges != null)
      {
        // Walks the pages in key order and counts them. With ranges (1,5) and (6,10), index 7
        // gives page 1 and returns 7 - 6 + 1 = 2, its position on that page.
        foreach (Point r in PageRanges.Values)
        {
          page++;
          /// see of index, is this page
          if (ix >= r.X && ix <= r.Y)
          {
            pageFirstControlid = r.X;

            break;
          }
        }

        // offset to zerobase
        pageFirstControlid = ix - pageFirstControlid + 1;
      }
      else
      {
        // one tabpage
        page = 0;
        // Without pages, the index is returned as it is and the page is 0.
        pageFirstControlid = ix;
      }
      return pageFirstControlid;
    }

    public virtual int PageOffset(int page)
    {
      int pageOffset = 0;
      if (PageRanges != null)
      {
        if (page > -1 && page < PageRanges.Count)
        {
          // offset to zerobase
          pageOffset = ((Point)PageRanges[page]).X - 1;
        }
      }
      return pageOffset;
    }

    public virtual void UpdateSwitch(string name) 
    {
      // Rewrites the stored value in the normalised "Y"/"N" form and synchronises the form; a
      // missing switch becomes "N".
      bool one = this.GetSwitch(name);
      this.SetSwitch(name, one);
    }

    public virtual void UpdateSwitch(string name, bool defaultValue)
    {
      bool switchFound = false;
      //extracting stored switch value
      bool one = this.GetSwitch(name, ref switchFound);
      //if switch is not present in database then this value gets passed
      this.SetSwitch(name, (switchFound)?one:defaultValue);
    }

    public virtual void SetSwitch(string name, bool data)
    {
      // Switches are stored as "Y" or "N" in the extras and then applied to the form through
      // SyncroniseSwitch.
      ucFormMng.addExtra(name, (data) ? "Y" : "N");
      this.SyncroniseSwitch(name, data);
    }

    /// <summary>
    /// Gets the Switch value 
    /// </summary>
    public bool GetSwitch(string name) 
    {
      bool one = false;
      return GetSwitch(name, ref one);
    }

		public bool GetSwitch(string name, ref bool nameFound) 
		{
			bool switchSet = false;
			object strIn = "";
			// The comparison ignores case: "y", "1" and "true" are on, and any other stored text
			// is off. nameFound is only ever set to true, so callers must start it at false.
			if(ucFormMng.getExtra(name, ref strIn))
			{
				string s = (string) strIn;
				s = s.ToLower();
				nameFound = true;
				if(s == "y" || s == "1" || s == "true")
				{
					switchSet = true;
				}
			}

			return switchSet;
		}
    
    /// <summary>
    ///Sets the given data into the control given by the index
    /// </summary>
    /// <param name="data"></param>
    //
    public virtual void SetDataAndFocus(string[] data, int ix)
    {
      // Fills the controls from data[0] onward across the whole form, then focuses ix without an
      // error.
      SetData(data, -1);
      SetFocus(ix, "", true, -1, true);
    }
    /// <summary>
    /// Clears errors on the input window so that any provided errors are retained
    /// </summary>
    //
    public void ClearErrors()
    {
      // Removes all error icons and resets the count; SetFocus calls this before showing a new
      // error.
      this.errorProvider1.Clear();
      errorCount = 0;
    }
    
    /// <summary>
    /// Sets the passed data into the relevant fields
    /// </summary>
    /// <param name="data"></param>
    //
    public virtual void SetData(string[] data, int page)
    {
      if (data == null)
      {
        return;
      }

      // Raised so that filling the controls sends no input-changed messages; cleared at the end.
      this.InternalFlag = true;
      int firstControlId = 1;
      int lastControlId = this.ControlCountEdit;
      // Data entry i goes to control first+i; with page 1 starting at control 6, data {"", "12"}
      // leaves control 6 alone and sets control 7 to "12". PageRanges must exist whenever page is
      // 0 or more.
      if (page > -1 && page < PageRanges.Count)
      {
        Point p = (((Point)PageRanges[page]));
        firstControlId = p.X;
        lastControlId = p.Y;
      }

      int iControlId = firstControlId;
      for (int ixData = 0; ixData < data.Length; ixData++)
      {
        // An empty entry leaves its control untouched but still advances to the next control; the
        // text "null" clears a control.
        if (!string.IsNullOrEmpty((data[ixData])))
        {
          Control tc = GetCurrentControl(iControlId);
          if (tc != null)
          {
            // Disabled controls are skipped unless "InputForm.SetWhenDisabled" was sent just
            // before.
            if (tc.Enabled || this.SetWhenDisabled)
            {
              if (tc is ComboBox || tc is TextBox)
              {
                if (tc is TextBox)
                {
                  ((TextBox)tc).Text = (data[ixData] == "null") ? "" : data[ixData];
                  ((TextBox)tc).ClearUndo();
                }
                else if (tc.GetType() == typeof(DelayComboTextBox))
                {
                  // The exact-type check lets this combo subtype try a case-insensitive match
                  // against its items before falling back to plain text.
                  DelayComboTextBox cb = (DelayComboTextBox)tc;
                  cb.SelectedIndex = -1;
                  if (data[ixData] == "null")
                  {
                    cb.Text = "";
                  }
                  else if (!cb.FindMatchingTextCaseInsensitive(data[ixData]))
                  {
                    cb.Text = data[ixData];
                    cb.SelectionStart = 0;
                    cb.SelectionLength = 0;
                  }
                }
                else if (tc is ComboBox)
                {
                  ComboBox cb = (ComboBox)tc;
                  // "null" selects the first item when there is one, or clears the box otherwise;
                  // other text deselects the current item, sets the text, and puts the caret at
                  // the start.
                  if (data[ixData] == "null")
                  {
                    if (cb.Items.Count > 0)
                    {
                      cb.SelectedIndex = 0;
                    }
                    else
                    {
                      cb.SelectedIndex = -1;
                      cb.Text = "";
                    }
                  }
                  else
                  {
                    if (cb.Items.Count > 0)
                    {
                      cb.SelectedIndex = -1;
                    }

                    cb.Text = data[ixData];
                    cb.SelectionStart = 0;
                    cb.SelectionLength = 0;
                  }
                }
              }
              else if (tc is CheckBox)
              {
                ((CheckBox)tc).Checked = Utility.IsTrue(data[ixData]);
              }
              else if (tc is RadioButton)
              {
                ((RadioButton)tc).Checked = Utility.IsTrue(data[ixData]);
              }
            }
          } // Enabled
        }
        // get next control
        iControlId++;
      } // data
      InternalFlag = false;

      // The fill-disabled permission lasts for a single SetData call.
      this.SetWhenDisabled = false;
      return;
    }

    /// <summary>
    /// Requests the corresponding extra data from the relevant window
    /// </summary>
    /// <param name="func"></param>
    //
    public virtual string GetExtraData(string func)
		{
      // Looks for the first RichTextBox; ".True" returns all of its text and ".False" only the
      // selection, with line feeds turned into CR LF.
      if (func == "GetRichText.True" || func == "GetRichText.False")
      {
        for (int ix = 1; ix <= this.ControlCountEdit; ix++)
        {
          Control tc = this.GetCurrentControl(ix);
          if (tc != null)
          {
            if (tc is RichTextBox)
            {
              return GetRichText(tc, (func == "GetRichText.True"));
            }
          }
        }
      }
      else if (func.StartsWith("LastFocusedControlId."))
      {
        // The last two characters give the page. With "LastFocusedControlId.01", page 1 starting
        // at 6, and last focus 8, the result is 8 - 5 = "3".
        int key = GetPageKey(func.Substring(func.Length - 2));
        return (GetLastFocusedControl() - PageOffset(key)).ToString();
      }

			// "-1" answers unknown requests and forms without a RichTextBox.
			return "-1";
		}

    private int GetPageKey(string page)
    {
      int key = 0;
      // Text that does not parse gives page 0.
      int.TryParse(page, out key);

      return key;
    }

    protected int GetIntDataFromString(string data)
    {
      if (string.IsNullOrEmpty(data))
      {
        return 0;
      }

      int ret = 0;
      // Takes the number after the last dot: "SetFieldCount.12" gives 12, while text with no dot
      // or a non-numeric tail gives 0.
      int ix = data.LastIndexOf('.');
      if (ix > -1)
      {
        if (int.TryParse(data.Substring(ix + 1), out ret))
        {
          return ret;
        }
      }

      return 0;
    }

    protected string GetNameDataFromString(string data)
    {
      if (!string.IsNullOrEmpty(data))
      {
        // Returns the part after the last dot: "a.b.c" gives "c". Text without a dot, or null or
        // empty text, is returned unchanged.
        int ix = data.LastIndexOf('.');
        if (ix > -1)
        {
          return data.Substring(ix + 1);
        }
      }

      return data;
    }

    public virtual string GetData(string command)
    {
      return GetData(command, -1);
    }

    public virtual string GetData(string command, int page)
    {
      // Collecting data marks the input as dirty through the overridable SetDirty.
      this.SetDirty(true);

      int firstControlId = 1;
      int lastControlId = this.ControlCountEdit;
      if (page > -1 && page < PageRanges.Count)
      {
        Point p = (((Point)PageRanges[page]));
        firstControlId = p.X;
        lastControlId = p.Y;
      }

      string dataFromControl = "";
      StringBuilder msg = new StringBuilder(command);
      // Builds the message from the command followed by each control's value, each passed through
      // Utility.GetValidSendMessageString. A missing control contributes GetFieldName for its
      // index instead.
      for (int ix = firstControlId; ix <= lastControlId; ix++)
      {
        dataFromControl = "";

        Control tc = GetCurrentControl(ix);
        if (tc != null)
        {
          dataFromControl = ControlTools.ControlGetString(tc);
        }
        else if (tc == null)
        {
          // by convention, if the control is missing, the field name is in the control field
          dataFromControl = GetFieldName(ix);
        }

        msg.Append(Utility.GetValidSendMessageString(dataFromControl));
      }
      return msg.ToString();
    }

    public virtual string GetData(int index, int page)
    {
      int ix = index;
      // The index is 1-based within the page; with the page starting at 6, index 2 reads control
      // 7. It returns null when no control exists.
      if (page > -1 && page < PageRanges.Count)
      {
        Point p = (((Point)PageRanges[page]));
        ix = p.X + (index-1);
      }
      Control tc = GetCurrentControl(ix);
      if (tc != null)
      {
        return ControlTools.ControlGetString(tc);
      }

      return null;
    }

		private void SetFieldCount(int newcount)
		{
      // Controls above the new count are hidden and ControlCountEdit is lowered so that later
      // loops skip them; raising the count does not show them again.
      for (int ix = newcount + 1; ix <= this.ControlCountEdit; ix++)
      {
        Control tc = GetCurrentControl(ix);
        if (tc != null)
        {
          tc.Visible = false;
        }
      }
      this.ControlCountEdit = newcount;
		}

    /// <summary>
    /// Sets text into rich text box
    /// </summary>
    protected void SetRichText(Control tcIn, string text)
    {
      RichTextBox tbData = (RichTextBox)tcIn;
      tbData.Text = text;
      if (tbData.Text.Length > 0)
      {
        // The caret goes to the last character, and the box scrolls there when there is text.
        tbData.SelectionStart = tbData.Text.Length-1;
      }
      else
      {
        tbData.SelectionStart = 0;
      }
      tbData.SelectionLength = 0;
      tbData.Invalidate();
      if (tbData.Text.Length > 0)
      {
        tbData.ScrollToCaret();
      }
    }

    /// <summary>
    /// Gets the selected text or all data in a rich text box, text is converted from \n to \r\n
    /// </summary>
    protected string GetRichText(Control tcIn, bool alldata)
    {
      string data = "";
      try
      {
        RichTextBox tbData = (RichTextBox)tcIn;
        if (!string.IsNullOrEmpty(tbData.Text))
        {
          data = tbData.Text;
          StringBuilder sb = new StringBuilder();
          bool add = true;
          int ix = 0;
          int iEnd = tbData.SelectionStart + tbData.SelectionLength;
          foreach (char cc in data)
          {
            // With no selection, or when all data is asked for, every character is copied;
            // otherwise only those in the selected range are.
            if (tbData.SelectionLength == 0 || alldata)
            {
              add = true;
            }
            else if (ix >= tbData.SelectionStart && ix < iEnd)
            {
              add = true;
            }
            else
            {
              add = false;
            }

            if (add)
            {
              // Each line feed becomes CR LF, so "a\nb" is returned as "a\r\nb".
              if (cc == 10)  // insert carraige return
              {
                sb.Append("\r\n");
              }
              else
              {
                sb.Append(cc);
              }
            }

            ix++;
          }

          // all lines selected
          if (tbData.SelectionLength == 0)
          {
            tbData.SelectionStart = 0;
            tbData.SelectionLength = tbData.TextLength;
          }

          data = sb.ToString();
        }
      }
      catch
      {
      }

      return data;
    }

    /// <returns>returns true if the table data is correct</returns>
    //
    public virtual bool CheckTableData()
    {
      return false;
    }

    /// <summary>
    /// Correctly expands the data
    /// </summary>
    public virtual void RefreshInput()
		{
			// Refreshing raises the same path as a text change, so the current values are sent
			// unless InternalFlag is set.
			RefreshInput(this, new System.EventArgs());
		}

    /// <summary>
    /// need to delay textbox change acceptance to remove traling zeros
    /// </summary>
    public virtual void RemoveZeros()
    {
    }
		/// <summary>
		/// Correctly expands the data
		/// </summary>
		public virtual void RefreshInput(object sender, System.EventArgs e)
    {
      MCModalForm_TextChanged(sender, e);
    }

    public virtual bool StoreEx() 
    {
      RefreshInput();
      return true;
    }
    public virtual bool Store(string command)
		{
      return Store();
		}
    /// <summary>
    /// User has clicked on store button
    /// </summary>
    /// <returns></returns>
    public virtual bool Store()
		{
      bool start = true;
      // Both the lock and its active flag must be set to refuse storing; a refused store returns
      // false without saving or clearing errors.
      if (StoreLocked && LockActive)
      {
        start = false;  // jump out earlier
      }
      else
      {
        // Clears StoreComplete, saves all enabled control values, removes error marks, and returns
        // true.
        this.StoreComplete = false;

        this.SaveHelperObjects();

        this.ClearErrors();
      }

      return start;
		}

    /// <summary>
    /// override in derived forms to be true when input fields are set to point to pointalignment
    /// to reset default settings
    /// </summary>
    public virtual bool IsPointToPoint()
    {
      return false;
    }

    public virtual string GetExtraData(int func)
    {
      return "";
    }

    /// <summary>
    /// validate the point receives sets of a point with valid point number
    /// </summary>
    public virtual void ClearInvalidPointNumbers()
    {
      // Acts only while InternalFlag is set. Text boxes whose name contains "Point" are cleared
      // when their text converts to 0 or to a number that Dac.MCDMng does not hold as a file
      // point.
      if (Dac != null && InternalFlag)
      {
        for (int ix = 1; ix <= this.ControlCountEdit; ix++)
        {
          Control tco = GetCurrentControl(ix);
          if (tco != null && tco.Name.Contains("Point") && tco is TextBox)
          {
            TextBox tc = (TextBox)tco;
            string t = tc.Text;
            if (!string.IsNullOrEmpty(t))
            {
              uint iPt = Utility.ToUInt32(t);
              if (iPt != 0)
              {
                if (!Dac.MCDMng.IsFilePoint(iPt))
                {
                  // clear out the field since it may be out of alignment
                  tc.Text = "";
                }
              }
              else
              {
                tc.Text = "";
              }
            }
          }
        }
      }
    }

    public virtual ArrayList GetArrayData(string func)
    {
      switch (func)
      {
        // Returns a flat list that alternates short control name and value for each control that
        // exists.
        case "Parameters": // all of the fields on this form for the settings print function
          {
            ArrayList al = new ArrayList();
            for (int ix = 1; ix <= this.ControlCountEdit; ix++)
            {
              Control tc = GetCurrentControl(ix);
              if (tc != null)
              {
                al.Add(ControlTools.ControlGetShortName(tc));
                al.Add(ControlTools.ControlGetString(tc));
              }
            }
            return al;
          }
        case "PictureBox.Size":
          {
            ArrayList al = new ArrayList();
            for (int ix = 1; ix <= this.ControlCountEdit; ix++)
            {
              Control tc = GetCurrentControl(ix);
              if (tc != null)
              {
                // Collects the sizes of controls of exact type Panel whose names start with
                // "pictureBox"; other names return null.
                if (tc.GetType() == typeof(Panel) && tc.Name.StartsWith("pictureBox"))
                {
                  al.Add(new Base.Drawing.Size(tc.Size.Width, tc.Size.Height));
                }
              }
            }
            return al;
          }

        default:
          break;
      }

      return null;
    }

    public virtual object GetExtraObjectData(string func)
    {
      // Any name starting with "Data.Table" asks the table manager for its data; without one, and
      // for other names, the result is null.
      if (func.StartsWith("Data.Table"))
      {
        if (tableManager != null)
        {
          return tableManager.GetTableData();
        }

        return null;
      }

      return null;
    }

		public virtual void SetExtraData(string func)
		{
      // Dispatches on the prefix and reads the number after the last dot; "SetFieldCount.4" limits
      // the form to four fields.
      if (func.StartsWith("SetFieldCount."))
      {
        SetFieldCount(GetIntDataFromString(func));
        return;
      }

      if (func.StartsWith("PageKeyOverride."))
      {
        PageKeyOverride = GetIntDataFromString(func);
        return;
      }

      if (func.StartsWith("CurrentFunction"))
      {
        // CurrentFunction takes the last character as a digit, so "CurrentFunction.2" sets 2.
        SetCurrentFunction(func);
        return;
      }
		}

    public virtual void SetExtraData(string func, object data)
    {
      // String arrays and int arrays go to their own handlers; other payloads are ignored.
      if (data is string[])
      {
        SetExtraStringData(func, (string[])data);
      }
      else if (data is int[])
      {
        SetExtraIntData(func, (int[])data);
      }
    }

    public virtual void SetExtraStringData(string func, string[] data)
		{
      // Every RichTextBox on the form receives data[0].
      if (func == "SetRichText.True" && data.Length > 0)
      {
        for (int ix = 1; ix <= this.ControlCountEdit; ix++)
        {
          Control tc = this.GetCurrentControl(ix);
          if (tc != null)
          {
            if (tc is RichTextBox)
            {
              SetRichText(tc, data[0]);
            }
          }
        }
        return;
      }

      if (func == "SetFields" && data.Length > 0)
      {
        int ix = 0;
        foreach (string f in data)
        {
          Fields[ix] = f;
          ix++;
        }
        return;
      }

      if (func == "NewFormText")
      {
        // The caption text is taken only when exactly one string is given.
        if (data.Length == 1)
        {
          NewFormText = data[0];
        }

        return;
      }

			if (func == "clipSpy_CopyData" && data.Length == 1)
			{
        clipSpy_CopyData(data[0]);

        return;
			}

      // Needs at least one key/value pair; the list is rebuilt from the pairs.
      if (func == "ExtrasOverrideList" && data.Length > 1)
      {
        SetExtrasOverrideList(data);
        return;
      }

      if (func == "Set.Focus")
      {
        SetFocus(1);
        return;
      }
      // Expects the switch name and its value, parsed by Utility.IsTrue.
      if (func == "SyncroniseSwitch" && data != null && data.Length == 2)
      {
        this.SyncroniseSwitch(data[0], Utility.IsTrue(data[1]));
      }
		}
    
    protected void SetCurrentFunction(string func)
    {
      // TryParse leaves CurrentFunction at 0 when the last character is not a digit.
      int.TryParse(func.Substring(func.Length - 1), out CurrentFunction);
    }

    public virtual void SetExtraIntData(string func, int[] data)
    {
    }

    public virtual void SetArrayData(string func, ArrayList data)
    {
    }

    protected void SetExtrasOverrideList(string[] dataIn)
    {
      // Any earlier override is discarded before the new pairs are added.
      if (ExtrasOverrideList == null)
      {
        ExtrasOverrideList = new SortedList<string, object>();
      }
      else
      {
        ExtrasOverrideList.Clear();
      }

      if (dataIn != null && dataIn.Length > 1)
      {
        // Reads the entries as key, value pairs, so the array needs an even length. A repeated key
        // keeps its last value.
        for (int ix = 0; ix < dataIn.Length; ix += 2)
        {
          string key = dataIn[ix];
          string dataVal = dataIn[ix + 1];

          if (ExtrasOverrideList.ContainsKey(key))
          {
            ExtrasOverrideList[key] = dataVal;
          }
          else
          {
            ExtrasOverrideList.Add(key, dataVal);
          }
        }
      }
    }

    protected string[] GetUserControlFormManagerExtrasList()
    {
      if (ucFormMng == null || ucFormMng.Extras == null)
      {
        return null;
      }

      // Flattens the extras into key, value pairs in the order of the Keys collection; {a:1, b:2}
      // becomes {"a","1","b","2"}. It returns null when there is no store.
      string[] strOut = new string[ucFormMng.Extras.Count * 2];
      int ixo = 0;
      for (int ix = 0; ix < ucFormMng.Extras.Keys.Count; ix++)
      {
        string key = ucFormMng.Extras.Keys[ix];
        string dataVal = ucFormMng.Extras[key].ToString();
        strOut[ixo] = key;
        strOut[ixo + 1] = dataVal;
        ixo += 2;
      }

      return strOut;
    }
    protected string[] GetExtrasOverrideList()
    {
      if (ExtrasOverrideList == null)
      {
        return null;
      }

      // Same flattening for the override list, in sorted key order; it returns null when no list
      // was set.
      string[] strOut = new string[ExtrasOverrideList.Count * 2];
      int ixo = 0;
      for (int ix = 0; ix < ExtrasOverrideList.Keys.Count; ix++)
      {
        string key = ExtrasOverrideList.Keys[ix];
        string dataVal = ExtrasOverrideList[key].ToString();
        strOut[ixo] = key;
        strOut[ixo + 1] = dataVal;
        ixo += 2;
      }

      return strOut;
    }
    #endregion

    #region data recall
    /// <summary>
		/// Sets data for data field recall/saving
		/// </summary>
    public virtual void SetDefaults()
    {
      // The base default setters do nothing; derived forms fill in default values.
      SetDefaults(false);
    }

    public virtual void SetDefaults(bool forceDefaultValues)
    {
    }
    /// <summary>
    /// Clear Input Fields out
    /// and focus on the item control indicated if provided
    /// </summary>
    public virtual void ClearInputFields(int func)
    {
      ClearInputFields(func, -1);
    }

    public virtual void ClearInputFields(int func, int page)
    {
      this.InternalFlag = true;

      // One "null" entry per control in range makes SetData clear each of them; a page from 6 to
      // 10 gives five entries.
      int firstControlId = 0;
      int lastControlId = this.ControlCountEdit;
      int count = ControlCountEdit;
      if (page > -1 && page < PageRanges.Count)
      {
        Point p = (((Point)PageRanges[page]));
        firstControlId = p.X;
        lastControlId = p.Y;
        count = lastControlId - firstControlId + 1;
      }

      string[] pts = new string[count];
      for (int ix = 0; ix < count; ix++)
      {
        pts[ix] = "null";
      }

      this.SetData(pts, page);
      // A positive func is a control index to focus after clearing, relative to the page.
      if (func > 0)
        this.SetFocus(func, page);
      this.InternalFlag = false;

      if (count > 0)
      {
        // The message names the page, for example "<ClearInput1>", and carries the now-cleared
        // values of that page.
        if (page > -1)
        {
          this.SendMessage("<ClearInput" + page.ToString() + ">", page);
        }
        else
        {
          this.SendMessage("<ClearInput>", page);
        }
      }

      // Defaults are reapplied after clearing, so fields with defaults do not stay empty.
      SetDefaults();
    }

    private void ResetSelection()
    {
    }

    #endregion

    #region control key handling

    public void MCModalFormControl_KeyDown(object sender, KeyEventArgs e)
    {
      // F1 from the form, Shift+F1, or a form without context help opens the help topic. F1 on a
      // control shows its help text as a popup beside it and a status hint.
      if (e.KeyCode == Keys.F1)
      {
        // inhibit some controls like enter from getting the event
        this.InternalFlag = true;
        // Records whether a control showed help, so the form's KeyUp does not show help a second
        // time.
        this.f1ShownByControl = !sender.Equals(this);
        if (e.Modifiers == Keys.Shift || sender.Equals(this) || !this.AllowContextHelp)
        {
          Base.Platform.ShowHelp(this, App.PgmSet.HelpFile, HelpTopic);
        }
        else
        {
          this.Dac.DisplayStatusText(PDN_Resources.GetString("Help.Press.ShiftF1"));
          Control c = (Control)sender;
          string toolTxt = c.Name;

          System.Drawing.Point p = new System.Drawing.Point(c.Location.X, c.Location.Y);
          // A control whose parent's name lacks "Frm" is offset by its parent's location, moving
          // it one level closer to form coordinates. Positions left of 15 pixels move 20 pixels
          // right.
          if (!c.Parent.Name.Contains("Frm"))
          {
            p.X += c.Parent.Location.X;
            p.Y += c.Parent.Location.Y;
          }
          {
            toolTxt = App.PgmSet.StringMng.GetFormHelpTextString(toolTxt, this.Name);
            if (p.X < 15)
            {
              p.X += 20;
            }
            Help.ShowPopup(this, toolTxt, PointToScreen(p));
          }
        }
        this.InternalFlag = false;
      }
      else if (e.KeyCode == Keys.F2)
      {
        this.InternalFlag = true;
        // F2 toggles the selection of the last focused control, with InternalFlag raised so that
        // no change message is sent.
        Control tc = this.GetCurrentControl(LastFocusedControl);
        if (tc != null)
        {
          ControlTools.ControlToggleSelection(tc);
        }
        this.InternalFlag = false;
      }
      else if (e.KeyCode == Keys.F5)
      {
        if (AllowF5)
        {
          ClearInputFields(1);
        }
      }
      else if (e.KeyCode == Keys.Escape && EscapeKeyCloses)
      {
        DialogResult = DialogResult.Cancel;
        this.Close();
      }
    }

    #endregion

    public virtual string FindButtonHit(int x, int y, char stripChar, int command)
    {
      // Only one mouse command code is handled, and only once buttons have been added. The result
      // is the name of the first item whose bounds contain the point, or null.
      if (ToolStripButtons == null || command != 514)
      {
        return null;
      }

      string btnstr = null;
      foreach (ToolBarMenuItem tbmi in ToolStripButtons)
      {
        if (tbmi.Btn != null)
        {
          // An item's button is tested in preference to its label.
          System.Drawing.Rectangle r = tbmi.Btn.Bounds;
          if (r.Contains(x, y))
          {
            btnstr = tbmi.Btn.Name;
            break;
          }
        }
        else if (tbmi.Lbl != null)
        {
          if (tbmi.Lbl.Bounds.Contains(x, y))
          {
            btnstr = tbmi.Lbl.Name;
            break;
          }
        }
      }
      return btnstr;
    }

    /// <summary>Save the compact column widths</summary>
    protected void GridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
      // Each column resize saves the current widths of the grid.
      if (sender is DataGridView)
        SetGridViewColumns((DataGridView)sender);
    }

    #region message handling

    /// <summary>
    /// Sends a message to the controller
    /// </summary>
    /// <param name="type"></param>
    //
    protected void SendMessage(string type)
    {
      if (!this.InputSettingOnly)
      {
        // Sends the type followed by every control value to the draw area, unless the form only
        // stores settings.
        SendMessage(Win32.WM_COPYDATA, GetData(type), Dac.ControlID);
      }
    }
    /// <summary>
    /// Sends a message to the controller with data added
    /// </summary>
    /// <param name="type"></param>
    //
    protected void SendMessage(string type, string data)
		{
      if (!this.InputSettingOnly)
      {
        // Sends the type and a single data string, each made safe with
        // Utility.GetValidSendMessageString.
        SendMessage(Win32.WM_COPYDATA, Utility.GetValidSendMessageString(type) + Utility.GetValidSendMessageString(data), Dac.ControlID);
      }
		}
    /// <summary>
    /// Sends a command out to the forms
    /// </summary>
    /// <param name="command"></param>
    //
    public virtual object SendCommand(int userCommandId)
    {
      return null;
    }

    public object SendCommand(string command, string data)
    {
      return null;
    }

    public object SendCommand(string command)
    {
      // Commands starting with "InputForm" change this form directly, and anything else is
      // forwarded to the draw area with message id 0. Except for CheckTableData, the return value
      // is Dac.SendMessageResponse.
      if (command.StartsWith("InputForm"))
      {
        switch (command)
        {
          case "InputForm.SetWhenDisabled":
            this.SetWhenDisabled = true;
            break;
          case "InputForm.Delete":
            this.Deleted = true;
            break;
          case "InputForm.Show":
            {
              // Show, Hide, Refresh, Visible and Invalidate are skipped when called from another
              // thread, while BringToFront is marshalled with Invoke.
              if (this.InvokeRequired == false)
              {
                this.Show();
              }
            }
            break;
          case "InputForm.Hide":
            {
              if (this.InvokeRequired == false)
              {
                this.Hide();
              }
            }
            break;
          case "InputForm.Refresh":
            {
              if (this.InvokeRequired == false)
              {
                this.Refresh();
              }
            }
            break;

          case "InputForm.RefreshInput":
            this.RefreshInput(this.Dac.Owner, new EventArgs());
            break;
          case "InputForm.BringToFront":
            {
              if (this.InvokeRequired == true)
              {
                this.Invoke(new DelegateCrossThread(BringToFrontNow));
              }
              else
              {
                BringToFrontNow();
              }
            }
            break;
          case "InputForm.CheckTableData":
            {
              if (this.CheckTableData())
              {
                // Returns "1" when the table data checks out and null otherwise.
                return "1";
              }

              return null;
            }
          case "InputForm.EscapeKeyCloses.True": 
            this.EscapeKeyCloses = true;
            break;
          case "InputForm.EscapeKeyCloses.False":
            {
              this.EscapeKeyCloses = false;
              break;
            }
          case "InputForm.Visible.True":
            {
              if (this.InvokeRequired == false)
              {
                this.Visible = true;
              }
            }
            break;
          case "InputForm.Visible.False":
            {
              if (this.InvokeRequired == false)
              {
                this.Visible = false;
              }
            }
            break;
          case "InputForm.SetReverse.True":
            {
              this.SetReverse(true);
            }
            break;
          case "InputForm.SetReverse.False":
            {
              this.SetReverse(false);
            }
            break;
          case "InputForm.InternalFlag.True":
            {
              InternalFlag = true;
            }
            break;
          case "InputForm.InternalFlag.False":
            {
              InternalFlag = false;
            }
            break;
          case "InputForm.CancelToolOnClose.True":
            {
              CancelToolOnClose = true;
            }
            break;
          case "InputForm.CancelToolOnClose.False":
            {
              CancelToolOnClose = false;
            }
            break;
          case "InputForm.Complete.True":
            {
              StoreComplete = true;
            }
            break;
          case "InputForm.Complete.False":
            {
              StoreComplete = false;
            }
            break;
          case "InputForm.HandleMessages.True":
            {
              HandleMessages = true;
            }
            break;
          case "InputForm.HandleMessages.False":
            {
              HandleMessages = false;
            }
            break;
          case "InputForm.StoreLocked.True":
            {
              StoreLocked = true;
            }
            break;
          case "InputForm.StoreLocked.False":
            {
              StoreLocked = false;
            }
            break;
          case "InputForm.LockActive.True":
            {
              LockActive = true;
            }
            break;
          case "InputForm.LockActive.False":
            {
              LockActive = false;
            }
            break;
          case "InputForm.DefaultToSelected.True":
            {
              // Set to last selected point.
              DefaultToSelected = true;
            }
            break;
          case "InputForm.DefaultToSelected.False":
            {
              // Set to last viewed and selected point, to allow for saved points
              DefaultToSelected = false;
            }
            break;
          case "InputForm.SaveEntries.True":
            {
              SaveEntries = true;
            }
            break;
          case "InputForm.SaveEntries.False":
            {
              SaveEntries = false;
            }
            break;
					case "InputForm.SetOpacity":
						{
              // SetOpacity always assigns the drive opacity, SetDriveToolOpacity only when it
              // differs, and ChangeOpacity switches to the park opacity if allowed.
              Opacity = App.PgmSet.DriveToolOpacity;
						}
						break;

					case "InputForm.InputChangedSendMessage": 
            {
              InputChangedSendMessage();
            }
            break;

          case "InputForm.ReloadForm":
            {
              this.ReloadForm();
            }
            break;

          case "InputForm.SaveHelperObjects":
            {
              this.SaveHelperObjects();
            }
            break;
					case "InputForm.SetDriveToolOpacity":
						{
              if (Opacity != App.PgmSet.DriveToolOpacity)
              {
                Opacity = App.PgmSet.DriveToolOpacity;
              }
						}
            break;
					case "InputForm.ChangeOpacity":
            {
              if (this.AllowOpacityChange)
              {
                if (Opacity != App.PgmSet.ParkToolOpacity)
                {
                  Opacity = App.PgmSet.ParkToolOpacity;
                }
              }
            }
            break;
          case "InputForm.SaveHelperOptions":
            {
              this.SaveHelperObjects();
            }
            break;

          case "InputForm.Store":
            {
              this.Store();
            }
            break;
          case "InputForm.StoreEx":
            {
              this.StoreEx();
            }
            break;
          case "InputForm.Invalidate":
            {
              if (this.InvokeRequired == false)
              {
                this.Invalidate();
              }
            }
            break;
          case "InputForm.Final":
            {
              // The form is marked deleted before closing, so FormClosing skips saving and tool
              // cancellation.
              Deleted = true;
              this.Final();
            }
						break;

          case "InputForm.SetExtraOverrideList":  // must preceed ControlSet to get correct value from db
            {
              // Every text, combo, radio and check control gets an empty override, so
              // InitializeHelperObjects still loads stored values until SaveHelperObjects replaces
              // them. Two controls with the same name would make Add throw.
              ExtrasOverrideList = new SortedList<string, object>();
              // takes precedent over database
              for (int ix = 1; ix <= ControlCountEdit; ix++)
              {
                Control c = GetCurrentControl(ix);
                if (c != null)
                {
                  if (c is TextBox || c is ComboBox)
                  {
                    ExtrasOverrideList.Add(c.Name, "");
                  }
                  else if (c is RadioButton)
                  {
                    ExtrasOverrideList.Add(c.Name, "");
                  }
                  else if (c is CheckBox)
                  {
                    ExtrasOverrideList.Add(c.Name, "");
                  }
                }
              }
            }
            break;

          default:
            {
              // An unknown "InputForm" command is written to the console and raised as an
              // exception.
              System.Console.WriteLine(" Missing Command: " + command);
              throw new System.Exception(" Missing Command: " + command);
            }
        }
      }
      else
      {
        SendMessage(0, command, Dac.ControlID);
      }
      return Dac.SendMessageResponse;
    }

    private void BringToFrontNow()
    {
      // A form with no focused control focuses control 1 before it is shown and brought to the
      // front.
      if (GetLastFocusedControl() == -1)
      {
        SetFocus(1);
      }

      Show();
      this.BringToFront();
    }
    
    /// <summary>
    /// Sends a message to the controller
    /// </summary>
    //
    protected void SendMessage(string type, int page)
    {
      if (!this.InputSettingOnly)
      {
        // Like SendMessage(type), but collects only the controls of the given page.
        SendMessage(Win32.WM_COPYDATA, GetData(type, page), Dac.ControlID);
      }
    }

    protected void SendReStartMessage(string type, int page)
    {
      if (!this.InputSettingOnly)
      {
        // Sends only the type text, without any control values.
        SendMessage(Win32.WM_COPYDATA, type, Dac.ControlID);
      }
    }

    protected void SendMessage(int msgid, string args, int parentid)
    {
      // Every outgoing message passes through here, so InputSettingOnly or a missing Dac
      // suppresses it.
      if (!this.InputSettingOnly && Dac != null)
      {
        Dac.SendMessage(msgid, args, parentid);
      }
    }

    protected virtual void MCModalForm_TextChanged(object sender, EventArgs e)
    {
      if (!this.InputSettingOnly)
      {
        // Grid cell edits send "<InputChangedTable>". TextBoxEllipsis controls, by exact type,
        // send nothing, and every other sender sends "<InputChanged>".
        if (sender is DataGridViewCell)
        {
          this.InputChangedSendMessage("<InputChangedTable>");
        }
        else if (sender.GetType() != typeof(ControlLib.TextBoxEllipsis))
        {
          this.InputChangedSendMessage("<InputChanged>");
        }
      }
    }

    /// <summary>
    /// Signals view to update the corresponding fields
    /// </summary>
    //
    public virtual void InputChangedSendMessage()
    {
      InputChangedSendMessage("<InputChangedStart>");
    }

    public virtual void InputChangedSendMessage(string command)
    {
      // Errors are cleared on every change, but the message goes out only when the form has
      // controls and no internal update is running.
      this.ClearErrors();

      if ((this.ControlCountEdit > 0) && (!InternalFlag))
      {
        SendMessage(command);
      }
    }

    public virtual void PostCommandObject(string command, object objectToPost)
    {
      // Commands are posted through the draw area's post manager with its control id, and dropped
      // when there is no draw area.
      if(Dac != null)
        Dac.PostMng.PostCommandObject(command, objectToPost, Dac.ControlID);
    }
    public virtual void PostCommand(string command)
    {
      if (Dac != null)
        Dac.PostMng.PostCommand(command, Dac.ControlID);
    }
    
    public void ErrorBox(string stringId)
    {
      Base.MessageBox.Show(PDN_Resources.GetString(stringId));
    }
	
	
    public virtual Point GetButtonStoreLocation()
    {
      // Default location of the tools-menu icon; derived forms override it to match their layout.
      return new Point(48, 133);
    }
    public virtual Point GetButtonStoreLocation(int ix, Point storelocation)
    {
      // Steps left 20 pixels per index and down 1 pixel; index 2 from (100, 50) gives (60, 51).
      int add = ix * 20;
      return new Point(storelocation.X - add, storelocation.Y + 1);
    }
    public virtual void AddNewButtonToContainer(Control control)
    {
      Controls.Add(control);
    }

    public void AddToolBarItem(string command, object stripItem, uint barUID)
    {
    }

    public virtual void SetToolStripItem(string command, object stripItem)
    {
    }

    private void pictureBox1_Click(object sender, EventArgs e)
    {
      // The screen mouse position is moved by (10, 15) and handed to the draw area as a
      // right-button mouse-up, so the tools menu opens near the icon.
      Point camp = new Point(MousePosition.X, MousePosition.Y);
        camp.X += 10;
        camp.Y += 15;
        this.Dac.DrawArea_OnMouseUp(
        sender,
        new Base.Drawing.MouseEventArgs(Base.Drawing.MouseButtons.Right, 999, camp.X, camp.Y, 0));
    }

    protected void ContextMenuStrip_Click(object sender, ToolStripItemClickedEventArgs e)
    {
      // Only leaf menu items are forwarded, by name, and only while ContextMenuStripActive is set;
      // failures are swallowed.
      if (e.ClickedItem.GetType() == typeof(ToolStripMenuItem) && this.ContextMenuStripActive == true)
      {
        try
        {
          ToolStripMenuItem tsmi = (ToolStripMenuItem)e.ClickedItem;
          if (!tsmi.HasDropDownItems)
          {
            SendMessage(74, tsmi.Name, Dac.ControlID);
          }
        }
        catch
        {
        }
      }
    }

    protected void LoadMenuStrip(ContextMenuStrip theStrip, string theXML)
    {
      // Old items are removed before the owner rebuilds the strip from the XML.
      theStrip.Items.Clear();
      this.Dac.Owner.LoadMenuStrip(theStrip, theXML, this);
    }

    #endregion message handling

    #region clipboard

    public bool clipSpy_CopyData(string indata)
    {
      bool copyok = false;
      // The text goes both to the multi-form clipboard and to the system clipboard as plain text;
      // empty input copies nothing and returns false.
      if (!string.IsNullOrEmpty(indata))
      {
        this.ClipSpy.SetClipString(indata);

				// force to format text
				System.Windows.Forms.DataObject dataobj = new DataObject();
				dataobj.SetData(DataFormats.Text, indata);
				Clipboard.Clear();
				Clipboard.SetDataObject(dataobj);
				copyok = true;
      }

      return copyok;
    }


    #endregion

    public static void SetSettingsListControl(ListView listView1, DataSet ds)
    {
      // BeginUpdate and EndUpdate suppress redrawing while two 150-pixel columns are added.
      listView1.BeginUpdate();

      // Set to display for recognized formats
      listView1.AllowColumnReorder = true;
      listView1.AutoArrange = false;
      listView1.GridLines = true;
      listView1.GridLines = true;
      listView1.HeaderStyle = ColumnHeaderStyle.Clickable;

      // *** enter headings
      ColumnHeader columnHeader0 = new ColumnHeader();
      columnHeader0.Text = PDN_Resources.GetString("Common.Setting");
      columnHeader0.Width = 150;
      listView1.Columns.Add(columnHeader0);

      ColumnHeader columnHeader1 = new ColumnHeader();
      columnHeader1.Text = PDN_Resources.GetString("Common.Value");
      columnHeader1.Width = 150;
      listView1.Columns.Add(columnHeader1);



      string[] arr = new string[2];
      // Mono does not support sub items parameter=-1
      if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
      {
        DataTable settingsTable = ds.Tables[0];

        DataRow settingsRow = settingsTable.Rows[0];

        foreach (DataColumn settingColumn in settingsTable.Columns)
        {
          arr[0] = PDN_Resources.GetString("Common." + settingColumn.ColumnName.ToString());
          arr[1] = settingsRow[settingColumn].ToString();
          listView1.Items.Add(new ListViewItem(arr, 0));
        }
      }

      listView1.View = View.Details;
      // Items are sorted ascending by their first column, the setting name.
      listView1.Sorting = SortOrder.Ascending;

      listView1.EndUpdate();
    }

    private void MCModalForm_Load_1(object sender, EventArgs e)
    {

    }

    #region component support
    protected override void Dispose(bool disposing)
    {
      // The container releases the error provider and tooltip; the table manager is disposed with
      // the same flag in both cases.
      if (disposing && components != null)
      {
        components.Dispose();
      }

      if (tableManager != null)
      {
        tableManager.Dispose(disposing);
      }

      base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // MCModalForm
      // 
      this.ClientSize = new System.Drawing.Size(292, 266);
      this.Name = "MCModalForm";
      this.Load += new System.EventHandler(this.MCModalForm_Load_1);
      this.ResumeLayout(false);
    }
    #endregion

    #region View message support
    void IViewForm.Close()
    {
      this.Close();
    }

    void IViewForm.Hide()
    {
      // Hiding a dialog ends its ShowDialog (as on Windows); Mono's Hide leaves the owner
      // window disabled, so a modal dialog is ended through its result instead.
      if (Modal)
      {
        // A modal form ends its dialog with DialogResult.Cancel instead of hiding.
        DialogResult = DialogResult.Cancel;
        return;
      }
      Hide();
    }

    object IViewForm.Invoke(Delegate method)
    {
      // Runs the delegate on the form's UI thread and returns its result.
      return this.Invoke(method);
    }
    #endregion
  }


}
