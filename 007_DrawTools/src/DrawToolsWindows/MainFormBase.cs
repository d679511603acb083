using System;
using System.Diagnostics;

using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;


using CommonSettings.Files;
using static CommonSettings.Win32;
using ControlBase.CaldeLin;
using DrawTools;
using File_MCD;
using ResourcesBase;
using JaltaRa;
using Base.Drawing;
using Base;
using Base.Interfaces;
using Base.Messages;
using FormWindowState = System.Windows.Forms.FormWindowState;


 #region *** Main Form ***
namespace DrawToolsWindows
{
     #region *** Main Form Base Class ***

    /// <summary>
    /// MainFormBase : Form
    /// (The main form is used only as som of the following :
    /// a. An object container (for control processes instead of static objects),
    /// b. A menu and button board which issues commands and sets itself for each test of program
    /// c. A status bar to display messages and statuses,
    /// d. A tool bar to issue common commands like save, copy, paste - edit and command functions
    /// e. A horizontal top menu with list of commands
    /// f. And, the container for the drawing area )
    /// </summary>
    public class MainFormBase : Form, IMessageFilter, IViewForm
    {
        #region *** Declarations ***

        // Main app manager
        public DrawTools.App.AppManager App;

        // A document manager for the files
        public CommonSettings.Files.DocManagerBase DocMng;

        // The help pops when needed anywhere in the program.
        // For example when user desires extensive help on certain things
        // or when SetAlert issued from elsewhere
        public HelpManager HelpMng;

        // The tool manager
        public ToolManager ToolMng;

        // Current Control Id
        public int CurrentControlID;


        // Main form command delegate
        protected MainFormCommandManager CommandMng;

        // The main drawing area
        protected DrawTools.DrawAreaControl drawArea;

        // Licensing manager
        protected LicenceManager licenceMng;

        // string container manager
        protected MainViewStringManager StringMng;

        // Post command manager
        protected PostManager PostMng;

        // background worker
        private System.ComponentModel.BackgroundWorker backgroundWorker1;

        // Main form alarm manager
        private ControlBase.MCTimer mcTimer1;

        // Used for status message text
        private Base.Drawing.TimerObject mcTimerStatusMessage;

        // used in tool belt
        protected const string blankmessage = "                    ";

        // Set from the draw area initialization: sleep when the application is closed
        public bool SleepOnClose = false;

        // Are we closing application at the moment?
        // This is used to prevent from SendCommand is crashing due to trying invoking while closing app
        public bool ClosingNow;

        // Controls the status messages bar which reveal passed processing time
        protected int tickCounter;

        // background processes
        protected object backgroundTool;
        protected object backgroundData;

        /// <summary>
        /// Gets selected unit object.
        /// </summary>
        public CommonSettings.CurrentSettings PgmSet {
            get {
                return App.PgmSet; }
        }

        /// <summary>
        /// Gets selected active control id.
        /// </summary>
        public int ControlID {
            get { return CurrentControlID; }
        }
        #endregion

        #region *** Declarations - Public ***

        // Stores systems current status switchs
        protected bool[] stateOfControlsFlags = new bool[8];            // store whether file saved or need saved;

        // Are we using application or some other applicaiton has focus
        public bool AppActive = true;

        // All allowed to operate program?
        public bool AllOk = true;

        // Should the IDE open last job clicked
        public bool OpenLastJob = true;

        // Program executable and alarm file names
        public string pgmFile = "";

        // Current profile name
        public string CurrentProfileName = "";

        // Equips the shuffle property with a unique numerical generator
        protected System.Random shuffle2 = new System.Random(~((int)DateTime.Now.Ticks));

        // Time shuffle relates to because shuffle is sensitive to continuous
        // use of command(s) during a current time
        protected DateTime shuffleTime = DateTime.Now.ToUniversalTime();

        #endregion

        /// <summary>
        /// Main form base start of initialization
        /// </summary>
        public MainFormBase(string[] args)
        {
            ResourcesBase.PDN_Language.LanguageCode = "EN";

            foreach (string value in args)
            {
                if (value.StartsWith("/lang-"))
                {
                    ResourcesBase.PDN_Language.LanguageCode = value.Substring(6);
                }
            }

            MainFormCreateStart();

            DoubleBuffered = true;
            KeyPreview = true;

            // 
            // MainForm
            // 
            Name = "MainForm";

            Load += new EventHandler(this.MainForm_Load);
            this.KeyUp += new KeyEventHandler(this.Mainform_KeyUp);
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.Resize += new EventHandler(this.MainForm_Resize);
            this.KeyDown += new KeyEventHandler(this.Mainform_KeyDown);
            this.Activated += new EventHandler(this.MainForm_Activated);

            using (UndoRedoManager.Start("PgmStartUp", true))
            {
                App = new DrawTools.App.AppManager(new CommonSettings.CurrentSettings());
                App.Region = ResourcesBase.PDN_Language.LanguageCode;
                HelpMng = new HelpManager(App.PgmSet);
                MouseWheel += new MouseEventHandler(this.MainForm_MouseWheel);
                KeyPress += new KeyPressEventHandler(this.MainForm_KeyPress);

                System.Windows.Forms.Application.AddMessageFilter(this);
                App.PgmSet.SetStartupArguments(args);

                MainFormCreateMain();
          
                UndoRedoManager.Commit();
            }

            UndoRedoManager.ClearHistory();
            MainFormCreateFinal();

        }

        private void MainForm_Activated(object sender, EventArgs e)
        {

        }

        // Standard initialization
        protected virtual void MainFormCreateStart()
        {
            // background worker
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();

            // MC Timer
            this.mcTimer1 = new ControlBase.MCTimer(components);

            // The form global timer object
            this.mcTimerStatusMessage = Base.Platform.GetTimerObject(components);

            // 
            // background Worker
            // 

            // Ask background worker to report progress
            this.backgroundWorker1.WorkerReportsProgress = true;
            // Let worker try to cancel background worker the new busy worker job control
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            // Handle event DoWork
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // Handle event complete
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // Handle event progress changed
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);

            // The main alarm clock = Autosave
            this.mcTimer1.Alarm = new DateTime(9999, 12, 31, 23, 59, 59, 999);

            // The alarm event
            this.mcTimer1.AlarmSounded += new AlarmSoundedEventHandler(this.mcTimer1_AlarmSounded);

            // The status message timer tick event
            this.mcTimerStatusMessage.Tick += new System.EventHandler(this.mcTimerStatusMessage_Tick);
            this.mcTimerStatusMessage.SetInterval(2000, false);

        }

        // Needed to create extended initialization
        protected virtual void MainFormCreateMain()
        {
        }

        // Needed to create extended initialization
        protected virtual void MainFormCreateFinal()
        {
        }

        /// <summary>
        /// Clear and save and load
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            if (IsDisposed) { return; }

            MainFormLoadStart();

            bool gridStatus = App.PgmSet.DrawGrid;
            if (gridStatus)
            {
                App.PgmSet.SetViewSetting("View.Grid");
            }

            //Set initialization mode is on
            SetSwitch("Form.Visible", false);

            // Update status bar with this message because processing tools initialization may take longer
            SplashEvent("Loading Settings...");

            // Create tool manager
            ToolMng = new ToolManager(App);

            // Start undo-redo for the file creation
            using (UndoRedoManager.Start("PgmStartUp"))
            {
                SetSwitch("Form.Visible", false);

                // Create form manager that handles all forms at the control process
                SendCommand("createWinFormMng");

                // Create the document manager
                SendCommand("createDocManager");

                // Create drag and drop manager
                SendCommand("createDragDropManager");

                PostMng = new PostManager(App.PgmSet);

                drawArea = new DrawAreaControlWindows(App, this, ToolMng, PostMng);
                CurrentControlID = drawArea.ControlID;
                this.Controls.Add((Control)drawArea.GetView());
                PostMng.SetParentID(drawArea.ControlID);

                // create a command manager that can issue all commands that are started from mainform and gets executed in the draw area
                // (e.g. openfile, savefile, closing app, etc.)
                CommandMng = new MainFormCommandManager(App, this, drawArea, DocMng, ToolMng, PostMng);

                try
                { // start drawing area initialization
                    drawArea.Initialize_Start(this, DocMng, CurrentProfileName);
                }
                catch (Exception ex)
                {
                    App.PgmSet.ConsoleMng.WriteLines(new string[] { "drawArea.Initialize_Start - ERROR", ex.Message });
                }

                try
                { // perform implementation specific main load initialization
                    MainFormLoadMain();
                }
                catch (Exception ex)
                {
                    App.PgmSet.ConsoleMng.WriteLines(new string[] { "MainFormLoadMain() - ERROR", ex.Message });
                }

                if (UndoRedoManager.IsCommandActive) { UndoRedoManager.Commit(); }
            }

            // Clear the undo redo memory so that the initialization commands are not undo-able
            UndoRedoManager.ClearHistory();

            // restore view settings
            if (gridStatus)
            {
                App.PgmSet.SetViewSetting("View.Grid");
            }

            // Perform possible implementation specific init operations
            MainFormLoadFinal();

            // Check parent to see if sleep on close enbled.
            SetSwitch("Form.SleepOnClose", drawArea.Initialize_End(this, DocMng));

            // prepare for status strip control and other idle usage
            System.Windows.Forms.Application.Idle += new EventHandler(delegate
            {
                SetStateOfControls();
            });

            // Bring the main form to the front
            SetSwitch("Form.Activate", true);

            // Clear from disturbing initial messages and those 
            SendCommand("ClearStatusText");
        }

        // Needed to create extended initialization
        protected virtual void MainFormLoadStart()
        {
            CurrentProfileName = App.PgmSet.GetProfile();
        }

        // Needed to create extended initialization
        protected virtual void MainFormLoadMain()
        {
        }

        // Needed to create extended finalization
        protected virtual void MainFormLoadFinal()
        {
        }

        // Needed to update user interface status during main form construction
        protected virtual void SplashEvent(string funct)
        {
        }

        /// <summary>
        /// Final actions
        /// </summary>
        public virtual void MainFormFinal()
        {
            try
            {
                ClosingNow = true;

                if (PostMng != null)
                {
                    PostMng.Clear();
                    PostMng.Close();
                }

                if (drawArea != null) { drawArea.Dispose(); }


                if (App.PgmSet != null) { App.PgmSet.Final(true); }
                if (ToolMng != null)
                {
                    ToolMng.Dispose();
                    ToolMng = null;
                }
                if (StringMng != null)
                {
                    StringMng.Dispose();
                    StringMng = null;
                }

                if (App != null)
                {
                    App.Dispose();
                    App = null;
                }
            }
            catch (Exception e)
            { // Show error to user
                App.UnhandledException(e, "Final");
            }

        }

        /// <summary>
        /// ResizeTimer event will close the activeform and redraw the main for reconstruction.
        /// </summary>
        void MainForm_Resize(object sender, System.EventArgs e)
        {
            // Protection. Sometimes timer will try to run this each second after
            // app was already closed
            if (IsDisposed) { return; }

            if (drawArea != null)
            {
                if (!GetSwitch("FormWindowState.Minimized"))
                {
                    this.ResizeDrawArea();
                }
                else if (GetSwitch("FormWindowState.Minimized"))
                {
                    drawArea.ToolsHide();
                }
            }
        }

        /// <summary>
        /// Save the job on exiting
        /// </summary>
        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Protection. Sometimes timer will try to save app structure information
            // after application has been closed make this a very immediate protection
            // otherwise application tends to crash when closed on worst times
            if (IsDisposed) { return; }

            // confirm save modifications
            if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing && DocMng != null)
            {
                bool promtCanceled = false;
                // Save the old one if needed
                if (drawArea.SaveButCheckFirst(ref promtCanceled))
                {
                    DocMng.CloseDocument(true);
                }
                if (promtCanceled)
                {
                    e.Cancel = true;
                    return;
                }
            }


            if (!e.Cancel)
            {
                // Suggest that user resets all tool windows locatio
                if ((ModifierKeys == System.Windows.Forms.Keys.Shift && Base.MessageBox.AskYesNo(PDN_Resources.GetString("mc.Reset.All.Tool.Windows"))))
                {
                    Base.Platform.ResetAllFormLocations();
                }

                // Save user setting profile
                if ((DocMng != null)) { string batchfile = "";
                if (string.IsNullOrEmpty(batchfile) && !string.IsNullOrEmpty(DocMng.FileName))
                    {
                        batchfile = DrawTools.Utility.GetCurrentPathFromDocMngFileName(drawArea);
                    }
                    SendCommand("formClosing", batchfile); }

            }
        }

        #region *** Full Screen View Enforcement Software ***

        /// <summary>
        /// Sets full screen view state
        /// </summary>
        /// <param name="SetNormalView">Additional request to reset form view, if false,
        /// the form is set to full screen</param>
        public virtual void CommandFullScreen(bool SetNormalView)
        {

            if (SetNormalView)
            {
                SetDrawAreaPrimaryScreenFullSize();
                SetSwitch("FormWindowState.Normal", true);
                SetSwitch("FormBorderStyle.Sizable", true);
                return;
            }

            // Set form view in full screen
            SetSwitch("Form.Visible", true);                                 // Sometimes form visible false
            this.SetDrawAreaPrimaryScreenFullSize();                           // Move form to primary screen
            SetSwitch("FormWindowState.Maximized", true);                    // Make form is tottally visible
            SetSwitch("FormBorderStyle.None", true);                         // No borders
        }
        #endregion

        #region *** Mouse Event ***
        /// <summary>
        /// Process commmands issued in background worker (device tester communications testin) from background thread
        /// </summary>
        public void ProcessWinMessage(object msg)
        {
            if (msg is System.Windows.Forms.Message)
            {
                System.Windows.Forms.Message msgData = (System.Windows.Forms.Message)(msg);
                this.WndProc(ref msgData);
            }
        }

        /// <summary>
        /// Calls the form handler function.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            int msg = m.Msg;
            switch (msg)
            {
                case (int) Msgs.WM_COPYDATA:
                    CopyDataStruct cps = (CopyDataStruct)(Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct)));
                    String receivedData = Marshal.PtrToStringUni(cps.lpData);
                    string[] dataArray = JaltaRa.StringTools.GetCommandStringArray(receivedData);
                    this.CommandMng.InternalCommand(dataArray, (int)m.WParam);
                    return;
                case (int) Msgs.WM_ACTIVATEAPP:
                    this.AppActive = ((int)(m.WParam) != 0);
                    if (!Disposing && !IsDisposed && drawArea != null) { drawArea.ToolsSetActive(AppActive); }
                    return;
                case (int)Msgs.WM_PAINT:
                    if (!ClosingNow)
                    { base.WndProc(ref m); }
                    return;
                case (int)Msgs.WM_MOUSEACTIVATE:
                    m.Result = (IntPtr)MouseActivate.MA_NOACTIVATE;
                    return;
                case (int)Msgs.WM_MOUSEWHEEL:
                    base.WndProc(ref m);
                    return;
                default:
                    if (m.Msg == (int)Msgs.WM_PARENTNOTIFY || m.Msg == (int)Msgs.WM_NCHITTEST) 
                    {
                        if(DocMng!= null && DocMng.IsDialogueVisible()) { DocMng.BringToFront(); return; } 
                    }
                    base.WndProc(ref m);
                    break;
                    
            }
        }
        #endregion

        #region *** Main GUI Events ***

        /// <summary>
        /// Called from: public main(string[] args) - Main form 
        /// Registers main form for the message filter object. The first time the application
        /// receives a message, the Filter method is called to test the message.
        /// The application calls the Filter method repeatedly, in a last first out order,
        /// until either your filter is called again, or until the application itself receives
        /// the message and processes it.
        /// This method is called repeatedly, until there are no messages to
        /// prcess.
        /// </summary>
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == (int)Msgs.WM_APP + 100)
            {
                drawArea.CommandFromMessage(m.Msg);
                if (!InvokeRequired) { this.BringToFront(); }
                return true;
            }
            else if (m.Msg == (int)Msgs.WM_APP + 111)
            {
                CommandMng.CommandHelpTipOfTheDay2();
                return true;
            }
            else if (m.Msg == (int)Msgs.WM_APP + 102)
            {
                drawArea.CommandFromMessage(m.Msg);
                return true;
            }
            else if (m.Msg == (int)Msgs.WM_APP + 110)
            {
                SetSwitch("Form.Close", true);
                return true;
            }
            else if (m.Msg == (int)Msgs.WM_APP + 113)
            {
                CommandMng.CommandWebSite(null);
                return true;
            }
            else if (m.Msg == (int)Msgs.WM_APP + 112)
            {
                CommandMng.ProcessPostCommandsOnUiThread();
                return true;
            }
            else if (m.Msg == (int)Msgs.WM_LBUTTONUP || m.Msg == (int)Msgs.WM_RBUTTONUP)
            { // Mouse button released on form, not in draw area
                if (drawArea.ToolGetActiveType() == 1) { return false; }
                return FindButtonHitFromMessage(ref m);
            }
            else if (drawArea != null)
            {
                drawArea.CommandFromMessage(m.Msg);
            }
            return false;

        }

        /// <summary>
        /// Called from: virtual PreFilterMessage(ref Message) : main_form_base_windows.cs
        /// Implementation specific method - to be changed by concretes
        /// Determines whether any button is hit while current event is being pre-filtered
        /// </summary>
        protected virtual bool FindButtonHitFromMessage(ref System.Windows.Forms.Message m)
        {
            return false;
        }

        /// <summary>
        /// Called from: ToolStripMenuItem ( Toolstripcontainer and Menustrip )
        /// Toolstripcontainer, menustrip, menuitem 
        /// </summary>
        virtual public void ToolBarCustomManager_CheckedChanged(object sender, System.EventArgs e)
        {
            // Do nothing
        }
        #endregion

        #region *** Virtual functions - Custom Save Load Views ***

        /// <summary>
        /// Called from: CommandUpdateToolbar(Item) : drawing_engine_device_clean.cs on platform execution command
        /// Custom manager support - to be set by concretes
        /// This event was triggered from custom menu selections
        /// </summary>
        public virtual void CustomToolStripEvent(string function, object control)
        {
        }

        /// <summary>
        /// Gets current file sate string
        /// </summary>
        /// <param name="func"></param>
        public virtual string[] GetStringData(string func)
        {
            return new string[] { "" };
        }

        /// <summary>
        /// Set Drag n drop toolbar update command in Per_toolbar 
        /// </summary>
        public virtual void LoadToolBar(string func, string oldname, string newname, bool newlargeimage, bool newshowtext, System.Collections.ArrayList newTools)
        {
            // do nothing
        }


        #endregion


        /// <summary>
        /// Called from: drawArea()
        /// Stores file save, last time background activity was checked or command shuffle() last done
        /// </summary>
        public void ShuffleTimeReset()
        {
            this.shuffleTime = (System.DateTime.Now.ToUniversalTime());
        }

        // Alarm event
        private void mcTimer1_AlarmSounded(object sender, AlarmSoundedEventArgs e)
        {
            switch (e.name)
            {
                case ("autosave"):
                    // Auto save (or not while minimized) and set the next alarm
                    this.SetSaveTimer(this.CommandMng.CommandAutoSave(GetSwitch("FormWindowState.Minimized")));
                    break;
            }
        }

        /// <summary>
        /// Called from: mainForm_load(), CommandProcessing() - e_COMMAND_AutoSave() : command_Processing.cs
        /// Sets alarm clock of auto save when form is opened and when 
        /// app started.
        /// </summary>
        public void SetSaveTimer(int minutes)
        {
            this.App.PgmSet.PauseAutoSave = false;
            this.mcTimer1.SetAlarm("autosave", ((minutes == 0) ? this.App.PgmSet.GetGeneralSettings.AutoSaveMinutes : minutes));
        }

        /// <summary>
        /// XtraPostManager event
        /// </summary>
        public void PostMessage(int parentid)
        {
            PostMng.PostMessage((int)Msgs.WM_APP + 112, parentid);
        }

        /// <summary>
        /// Called by some functions that may be coming cross thread or
        /// control level issues. This is used to issue main form level
        /// commands that may be coming outside the control (draw area)
        /// </summary>
        public void SendMessage(int msgID)
        {
            if (!this.InvokeRequired)
            {
                this.SendMessageInThread(msgID);
            }
            else
            {
                this.Invoke(new DelegateCrossThreadPost(this.SendMessageInThread), new object[] { msgID });
            }
        }

        /// <summary>
        /// Called from: Command_Processing() - Hermes command manager execution 
        /// sendMessage - Called on ui thread
        /// Control prost form level commands
        /// </summary>
        protected void SendMessageInThread(int msgID)
        {
            System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(this.Handle, msgID, (IntPtr)0, (IntPtr)0);
            this.PreFilterMessage(ref m);
        }
        /// <summary>
        /// Called from: ToolManual() : tool_manual.cs			
        /// </summary>
        public Base.Drawing.GraphicsObject CreateGraphicsObject()
        {
            return Base.Platform.GetGraphics(this, Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.PlatformGraphics));
        }



        #region *** Virtual functions - Custom Save Load Views ***

        /// <summary>
        /// Set Data used for validation
        /// </summary>
        /// <param name="func">identification function that started this collection process</param>
        /// <param name="data">Data used for validations function</param>
        public virtual void SetArrayData(string func, ArrayList data)
        {
            // Do nothing
        }

        /// <param name="func">identification function that started this collection process</param>
        /// <returns>Returns result array or collection from validation collection process</returns>
        public virtual ArrayList GetArrayData(string func)
        {
            return null;
        }

        /// <param name="func">identification function that started this collection process</param>
        /// <returns>Returns data string from validation collection process</returns>
        public string GetExtraData(int func)
        {
            return null;
        }

        /// <param name="func">identification function that started this collection process</param>
        /// <returns>Returns result string from validation collection process</returns>
        public virtual string GetExtraData(string func)
        {
            return "";
        }


        /// <param name="func">identification function that started this collection process</param>
        /// <returns>Returns result object from validation collection process</returns>
        public object GetExtraObjectData(string func)
        {
            return null;
        }

        #endregion

        #region *** Virtual functions - Perform/SendCommand ***

        /// <summary>
        /// Perform passed command(s) : This method allows passing values directly from PerformCommand
        /// Called from: SendCommand(string command, string data) : main_form_base_windows.cs
        /// </summary>
        public virtual object SendCommand(string command, string data)
        {
            return null;
        }


        /// <summary>
        /// Called from PerformCommand(ArrayList list) : driver_support.cs
        /// Perform command(s) which issued by delegates : This variant is for integer commands
        /// </summary>
        public virtual object SendCommand(int userCommandId)
        {
            switch (userCommandId)
            {

                case (int)Msgs.WM_APP + 115:
                    SetStateOfControls();
                    break;

                case (int)Msgs.WM_APP + 116:
                    if (this.InvokeRequired)
                    {
                        try
                        {
                            if (!this.ClosingNow && !IsDisposed && CommandMng != null)
                            {
                                this.Invoke(new DelegateCrossThread(CommandMng.ProcessPostCommandsOnUiThread));
                            }
                        }
                        catch (ThreadAbortException)
                        {
                        }
                        catch (Exception e)
                        {
                            App.UnhandledException(e);
                        }
                    }
                    else
                    {
                        CommandMng.ProcessPostCommandsOnUiThread();
                    }


                    break;

                default:
                    CommandMng.InternalCommand(userCommandId, 0);
                    break;
            }

            if (drawArea != null)
            {
                return drawArea.SendMessageResponse;
            }
            return null;
        }

        /// <summary>
        /// Perform passed command(s) :  String variant
        /// This method executes commands on specialized manager areas
        /// Called from: ForwardToDrawingBase() : drawing_base_windows.cs, SendCommand(ArrayList list) : driver_support.cs,
        /// SendCommand(int userCommandId) : main_form_base_windows.cs, The idea is to perform commands directly via
        /// designated intermediary models (forwarding models).
        /// </summary>
        public virtual object SendCommand(string command)
        {
            try
            {
               switch (command)
                {

                    // CONTROL COMMAND
                    case "SetStateOfControls":
                        if (!ClosingNow)
                        {
                            return SendCommand((int)Msgs.WM_APP + 115);
                        }
                        break;

                    // short cross thread commands
                    case "MouseRefreshNow":
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new DelegateCrossThread(MouseRefreshNow));
                        }
                        else
                        {
                            MouseRefreshNow();
                        }
                        break;
                        
                    case "MandrelRefreshNow":
                    case "MessageDisplayNow":
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new DelegateCrossThread(MandrelRefreshNow));
                        }
                        else
                        {
                            MandrelRefreshNow();
                        }
                        break;

                    case "RefreshActiveTool":
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new DelegateCrossThread(RefreshAndFocusToolNow));
                        }
                        else
                        {
                            RefreshAndFocusToolNow();
                        }
                        break;

                    case "RefreshDrawAreaAfterSetState":
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new DelegateCrossThread(drawArea.RefreshDrawAreaAfterSetState));
                        }
                        else
                        {
                            drawArea.RefreshDrawAreaAfterSetState();
                        }
                        break;

                    case "RefreshDrawArea":
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new DelegateCrossThread(RefreshDrawArea));
                        }
                        else
                        {
                            RefreshDrawArea();
                        }
                        break;

                    case "ProcessPostCommands":
                        return SendCommand((int)Msgs.WM_APP + 116);

                    case "StartBluetooth":             // Allow the device driver to be started now
                        this.drawArea.DgsMng.DgsUSBMng.StartNowAllowed = true;
                        break;

                    case "StartGPTimer":
                        this.StartGPTimer();
                        break;

                    case "CancelBackgroundWorker":
                    case "toolStripButtonCancel":
                        CancelBackgroundWorker();
                        break;

                    // DIALOGUE COMMANDS
                    case "Table.FromFile":
                    case "Table.ToFile":
                    case "SelectTextFile.False":
                    case "SelectTextFile.True":
                        drawArea.SendMessageResponse = DocMng.SelectTextFile(command);
                        break;

                    // THE TOOL DEPENDANT - PATH TEXT DATA - CONTROL COMMANDS
                    case "SelectionPathTextData":
                        this.ToolMng.GetActive().ToggleSwitch(this.drawArea, command);
                        break;

                    case "View.Capture":
                        this.drawArea.SetCapture(true);
                        break;

                    case "SetDirty.False":
                        this.drawArea.SetDirtyAlways(false);
                        break;

                    case "SetDirty.True":
                        drawArea.SetDirtyAlways(true);
                        break;

                    case "ShowInTaskbar.True":
                        this.ShowInTaskbar = true;
                        break;

                    // BUTTON COMMANDS

                    case "TopMost.True":
                        this.TopMost = true;
                        break;

                    case "Show":
                        this.BringToFront(); this.Show(); this.Focus();
                        break;

                    case "TopMost.False":
                        this.TopMost = false;
                        break;

                    // VIEW & REFRESH COMMANDS
                    case "Refresh":
                        RefreshDrawArea();
                        break;

                    case "Refresh.Console":
                        drawArea.ViewRefreshConsole();
                        break;

                    case "ShuffleTimeReset":
                        this.ShuffleTimeReset();
                        break;

                    // SYSTEM SPRECIFIC COMMANDS

                    case "RebuildWorker":
                        if (drawArea.DcmMng.PaintMng.RebuildAllRequested)
                        {
                            this.StartBackgroupWorker(this, "RebuildWorker");
                        }
                        break;

                    case "SetSaveTimer":
                        SetSaveTimer(0);
                        break;

                    default:
                        if (this.CommandMng != null)
                        {
                            this.CommandMng.ExecuteCommand(command);
                        }
                        break;
                }

            }
            catch (ThreadAbortException) {   }
            catch (Exception e)
            {
                this.App.UnhandledException(e);
            }

            if (drawArea != null)
            {
                return drawArea.SendMessageResponse;
            }
            return null;

            #endregion
        }

        #region *** File Management Commands ***

        /// <summary>
        /// Called from: main(string[] args) : MainForm.cs, NonModal() : command_processing_main_new_file.cs
        ///  Set filename commands
        /// </summary>
        public void SetDocumentName()
        {
            this.DocMng.NextNewDocName(false, 0);
        }

        /// <summary>
        /// Called from: main(string[] args) : MainForm.cs, OpenDXFFileMainPartTrue() : command_processing.cs,
        /// SaveDXFFileMainPartTrue() : command_processing.cs
        /// </summary>
        public bool SetDocumentName(string file)
        {
            bool result = this.DocMng.SetDocumentName(file);
            if (result)
                this.drawArea.DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName());                

            return result;
        }


        /// <summary>
        /// Handles event OpenEvent : 
        /// This event must come from DocumentOpenHandler until this event
        /// the document have been coming Untitled. Meaning that first document is
        /// opened from file that is specified at the command parameter-file.
        /// </summary>
        protected void docManager_OpenEvent(object sender, CommonSettings.Files.OpenFileEventArgs e)
        {
            if (e.AddToMRU)
            {
                SendCommand(e.Succeeded ? "addMru" : "removeMru", e.FileName);
            }
        }	

        /// <summary>
        /// Handles event LoadEvent : 
        /// Security blocks direct serialization and needs new transaction system to update from.
        /// </summary>
        protected void docManager_LoadEvent(object sender, CommonSettings.Files.SerializationEventArgs e)
        {
            bool gridStatus = App.PgmSet.DrawGrid;
            if (gridStatus)
            {
                App.PgmSet.SetViewSetting("View.Grid");
            }

            bool mainOpen;
            try
            {

                mainOpen = false;

                // TRI file
                if (e.IsFileOfType(CommonSettings.Files.FileExtensionType.TRI))
                {
                    drawArea.OpenFile_TRI(e);
                }
                // Image according to any image type in doc manager
                else if (e.IsFileOfType(CommonSettings.Files.FileExtensionType.Image))
                    { // Open file
                        if (e.CurrentSaveType == SaveType.Open)
                        {
                            mainOpen = LoadEventStart(e.FileName, true);
                        }
                        try { drawArea.OpenMergeFile_Image(e, "BASE"); }
                        catch (Exception p) { DrawTools.App.ProgramException.UnhandledException(p, true); if (UndoRedoManager.IsCommandActive) { UndoRedoManager.Commit(); } }
                    }

                // SVG according to type in doc manager
                else if (e.IsFileOfType(CommonSettings.Files.FileExtensionType.SVG))
                { // Open file
                    if (e.CurrentSaveType == SaveType.Open)
                    {
                        mainOpen = LoadEventStart(e.FileName, true);
                    }
                    try { drawArea.OpenMergeFile_SVG(e, "BASE", new PointD(1.0,1.0), 0, 15, ""); }
                    catch (Exception p) { DrawTools.App.ProgramException.UnhandledException(p, true); if (UndoRedoManager.IsCommandActive) { UndoRedoManager.Commit(); } }
                }

                // XML according to type in doc manager
                else if (e.IsFileOfType(CommonSettings.Files.FileExtensionType.XML))
                { // Open file
                    if (e.CurrentSaveType == SaveType.Open)
                    {
                        mainOpen = LoadEventStart(e.FileName, true);
                    }
                    try { drawArea.OpenMergeFile_LandXML(e); }
                    catch (Exception p) { DrawTools.App.ProgramException.UnhandledException(p, true); if (UndoRedoManager.IsCommandActive) { UndoRedoManager.Commit(); } }
                }

              else if (e.IsFileOfType(CommonSettings.Files.FileExtensionType.AS5))
              {
                if (e.CurrentSaveType == SaveType.Open)
                {
                  mainOpen = LoadEventStart(e.FileName, true);

                  int fileopen = 1;
                  while (fileopen == 1)
                  {
                    fileopen = drawArea.OpenFile_AS5(e);
                  }
                  e.SerializationStream.Close();
                  if (fileopen == 0)
                  {
                    #region *** Normal exit ***

                    // Set AS5 console here if needed
                    drawArea.StartConsole();

                    #endregion

                    #region *** post reset scale ***

                    PostMng.PostCommand("View.All", drawArea.ControlID, true, 100);

                    #endregion
                  }
                  else
                  { // Print some errors
                    e.Error = true;
                  }
                }
                else if (e.CurrentSaveType == SaveType.Merge)
                {
                  drawArea.OpenMergeFile_AS5(e);
                }
              }
              else if (e.IsFileOfType(CommonSettings.Files.FileExtensionType.DXF))
                { // a DXF file

                    if (e.CurrentSaveType == SaveType.Open) {
                        mainOpen = LoadEventStart(e.FileName, true);

                        int fileopen = 1;
                        while (fileopen == 1) {
                            fileopen = drawArea.OpenFile_DXF(e, false, MC_Constants.DefaultDXFMergeCode, false);
                        }
                        e.SerializationStream.Close();
                        if (fileopen == 0)
                        {
                            #region *** Normal exit ***

                            // Set DXF console here if needed
                            drawArea.StartConsole();

                            #endregion
                        }
                        else { // Print some errors
                            e.Error = true; } }
                    else if (e.CurrentSaveType == SaveType.Merge) {
                        drawArea.OpenMergeFile_DXF(e); }
	  		    }
                else if (e.IsSymbolLinestyleTTL())
                { // a TTL symbol linestyle file
                    if (e.CurrentSaveType == SaveType.Open)
                    {
                        mainOpen = LoadEventStart(e.FileName, true);

                        int fileopen = 1;
                        while (fileopen == 1)
                        {
                            fileopen = drawArea.OpenFile_SymbolLinestyleTTL(e);
                        }
                        e.SerializationStream.Close();
                        if (fileopen == 0)
                        {
                            // Set TTL console here if needed
                            drawArea.StartConsole();
                        }
                        else
                        { // Print some errors
                            e.Error = true;
                        }

                    }
                    else if (e.CurrentSaveType == SaveType.Merge)
                    {
                        drawArea.OpenMergeFile_Symbol(e);
                    }
                }
                else if (e.IsFileOfType(CommonSettings.Files.FileExtensionType.Valronia))
                { // Mc4Drawer *.MCD
                    if (e.CurrentSaveType == SaveType.Open)
                    {
                        CommandMng.CommandNew(true, false, true);

                        if (!e.IsTemplate)
                        {
                            this.DocMng.SetFileName(e.FileName);
                        }

                        mainOpen = true;

                        int fileopen = 1;
                        while (fileopen == 1) {
                            fileopen = drawArea.OpenFile_MCD(e, App.PgmSet.GetGeneralSettings.IsTemplateFile(e.FileName), false); 
                        }
                        e.SerializationStream.Close();
                        if (fileopen == 0)
                        {
                            #region *** Normal exit ***               

                            // Start console
                            drawArea.StartConsole();

                            #endregion
                        }
                        else
                        { // Print some errors
                            e.Error = true;
                        }
                    }
                    else if (e.CurrentSaveType == SaveType.Merge)
                    {
                        drawArea.OpenMergeFile_MCD(e);
                    }
                }
                else
                { // Untested and extensionless file
                    if (e.IsValidFileType()) {  // Open file
	  			        if (e.CurrentSaveType == SaveType.Open) {
                            mainOpen = LoadEventStart(e.FileName, true); }
	  			        try { drawArea.SaveCursor(); drawArea.OpenMergeFile_Ascii(e); }
                        catch (Exception p) { DrawTools.App.ProgramException.UnhandledException(p, true); if (UndoRedoManager.IsCommandActive) {UndoRedoManager.Commit(); } } }
                    else
                    {
                        App.Show(PDN_Resources.GetString("mc.File.Open.Wrong.Type") + ";\r\n " + e.FileName);
                        e.Error = true;
                    }
                }

                if (e.Error) {
                    if (mainOpen) { CommandMng.CommandNew(true); }
                }
                else if (mainOpen) {
                    if (!e.IsSymbolLinestyleTTL())
                    {
                        App.PgmSet.CheckTextScale();
                    }
                    drawArea.LayerMng.ResetParentData();
                    drawArea.ZoomCurrentScreen(true);
                }
            }
            catch (ArgumentNullException exc) {
                HandleLoadException(exc, e); }
            catch (System.Runtime.Serialization.SerializationException sExc) {
                HandleLoadException(sExc, e); }
            catch (System.Security.SecurityException secExc) {
                HandleLoadException(secExc, e); }


            if(e.IsFileOfType(CommonSettings.Files.FileExtensionType.Plotsheet))
            {
                PostMng.PostCommand("Reset.Scale.To.One", drawArea.ControlID, true, 100);

            }

            bool newGridShow = App.PgmSet.DrawGrid;
            if (gridStatus & !newGridShow)
            {
                App.PgmSet.SetViewSetting("View.Grid");
            }
           
        }

        private bool LoadEventStart(string fileName, bool mainOpen)
        {
            CommandMng.CommandNew(true, false, false);

            DocMng.SetFileName(fileName);

            // Refresh main form        
            drawArea.ViewRefresh();
            return mainOpen;
        }

        /// <summary>
        /// Handles event DocChangedEvent : New document started
        /// </summary>
        protected void docManager_DocChangedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles event ClearEvent : Clear the document
        /// </summary>
        protected void docManager_ClearEvent(object sender, EventArgs e)
        {
            drawArea.ClearEvent(sender, e);
        }

        /// <summary>
        /// Handles event BackupEvent : Save the document to backup file
        /// </summary>
        protected void docManager_BackupEvent(object sender, CommonSettings.Files.SerializationEventArgs e)
        {
            drawArea.BackupEvent(sender, e);
        }


        /// <summary>
        /// Handles event SaveEvent : Save document
        /// Security blocks direct serialization and needs new Transaction system to update from.
        /// </summary>
        protected void docManager_SaveEvent(object sender, CommonSettings.Files.SerializationEventArgs e)
        {
            try
            {
                string extString = DocMng.GetExtensionString(e.ExtType);
                drawArea.SaveEvent(e, DocMng.FileName, extString);
                if (e.AddToMRUlist()) { SendCommand("addMru", e.FileName); }
            }
            catch (ArgumentNullException exc) { HandleSaveException(exc, e); }
            catch (System.Runtime.Serialization.SerializationException sExc)
            {   HandleSaveException(sExc, e);  }
            catch (System.Security.SecurityException secExc)
            { HandleSaveException(secExc, e); }
        }


        protected void HandleLoadException(Exception ex, CommonSettings.Files.SerializationEventArgs e) {
            Base.MessageBox.Show("Open File operation failed. File name: " + e.FileName + "\nReason: " + ex.Message);
            DrawTools.App.ProgramException.UnhandledException(ex, false);
            e.Error = true;
        }

        protected void HandleSaveException(Exception ex,CommonSettings.Files.SerializationEventArgs e) {
            Base.MessageBox.Show("Save File operation failed. File name: " + e.FileName + "\nReason: " + ex.Message);
            DrawTools.App.ProgramException.UnhandledException(ex, false);
            e.Error = true;
        }
        #endregion
        
        #region *** Virtual functions - Validator and data functions ***

        /// <summary>
        /// Called from: child validations and ValidateDataEntry() : generic_form_behavior.cs
        /// Collection validation support
        /// </summary>
        public virtual bool IsValid(string func, string[] Data)
        {
            return true;
        }
        #endregion

        #region *** Public Contains Method ***
        /// <summary>
        /// Called from: public Form_AcceptFormElement(Position) : top_toolbar_support.cs?
        /// Checks form integrity against handled request
        /// </summary>
        public bool ContainsHandle(IntPtr handle)
        {
            if (this.Handle == handle)
            {
                return true;
            }

            if (this.HasChildren)
            {
                foreach (Control childHandle in this.Controls)
                {
                    if (childHandle.Handle == handle)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region *** Virtual functions - For dummy defs on concretes ***

        /// <summary>
        /// called from Refresh() : per_toolbar.cs
        /// Get form particular data
        /// </summary>
        public virtual string GetData(int index, int page)
        {
            return null;
        }
        #endregion

        #region *** Public General Command Functions ***
        ///<summary>
        /// Called from: MainForm_Resize(..) : main_form.cs, resizeTimer(..), horizontalscrollbar, verticalscrollbar events
        /// Refreshes draw area on resize, scroll bar event and resize timer event.
        /// ResizeEvent is launched on application load, maximize, minimize and full screen event
        /// mainly due to Draw Area re-size while form holding draw area is re-sized.
        /// </summary>
        public void RefreshDrawArea()
        {
            if (this.drawArea == null) { return; }

            SendCommand("showHideMc4ToolBar");

            SetSwitch("Form.Activate", true);

            drawArea.ViewRefresh();
            this.StartGPTimer();
        }

        /// <summary>
        /// Check that only one control other is visible
        /// so that all of the tools could be confined
        /// togetherly in same graphics position
        /// </summary>
        public virtual void SetStateOfControls()
        {
            try
            {
                drawArea.SetStateOfControls();
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                App.UnhandledException(e);
            }
        }

        #region *** Mouse Events and Mousindata refresh ***


        /// <summary>
        /// Mandrel and coordinate xy window update
        /// </summary>
        private void MouseRefreshNow()
        {
            try
            {
                Tool tool = drawArea.ToolGetActive(true);

                if (tool != null && tool.GetType() != typeof(ToolFileOperations))
                {
                    // Enforce tracker refresh
                    tool.TrackerRestoreGuideEntities(drawArea);
                    tool.OnMouseMove(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(1));

                }
            }
            catch (Exception e)
            {
                App.UnhandledException(e);
            }
        }

        /// <summary>
        /// Mandrel and coordinate xy window update
        /// </summary>
        private void MandrelRefreshNow()
        {
            drawArea.SetStateOfControls(SetState.MandrelCutterRefresh);
        }
        #endregion

        #region *** Select Tool and Refresh Focus from Another Thread ***
        /// <summary>
        /// Enforces stop of What Do You Mean mode that may be caused
        /// at cross thread where invoking is required after refresh
        /// </summary>
        private void RefreshAndFocusToolNow()
        {
            drawArea.ToolMng.RefreshNow = false;
            Tool tool = drawArea.ToolGetActive();

            // Make sure that scale etc. operations update view accordingly
            if (tool.IsToolSetFocusAllowed)
            {
                tool.ToolSetFocus(drawArea);
            }
            // Otherwise set flag that needs update
            if(!drawArea.DcmMng.PaintMng.IsRedrawAllComplete())
            {
                drawArea.PostCommand("RedrawAll.Check", 20);
            }
        }

        #endregion

        /// <summary>
        /// Set draw area take all primary display space
        /// </summary>
        public void SetDrawAreaPrimaryScreenFullSize()
        {
            System.Drawing.Point location = this.Location;
            int originOffSetX = 0;
            int originOffSetY = 0;
            if (location.X != 0 || location.Y != 0)
            {
                originOffSetX = location.X * -1;
                originOffSetY = location.Y * -1;
            }

            Base.Drawing.Size size = GetViewSize();
            drawArea.SetLocationAndSize(originOffSetX, originOffSetY, size.Width, size.Height);
        }

        /// <summary>
        /// GetViewSize
        /// </summary>
        public virtual Base.Drawing.Size GetViewSize(string control)
        {
            return new Base.Drawing.Size(0, 0);
        }
        #endregion

        #region *** GP Meter Timer and Status Text Update in Separate Thread ***

        // Implementation specific draw area resize
        protected virtual void ResizeDrawArea()
        {
        }

        #region *** Core *** The Status Indicator Timer That Launches Separate Tread  ***
        /// <summary>
        /// Start timer object to check background worker status
        /// </summary>
        public void StartGPTimer()
        {
            Interlocked.Exchange(ref tickCounter, 0);

            if (!mcTimerStatusMessage.IsEnabled())
            {
                mcTimerStatusMessage.Start();
            }
        }

        /// <summary>
        /// Stop timer object that runs in the thread.
        /// Stops only when background process is not open
        /// </summary>
        public void StopGPTimer()
        {
            StopGPTimer(false);
        }

        /// <summary>
        /// Stop timer object that runs in the thread
        /// </summary>
        public void StopGPTimer(bool force)
        {
            if (mcTimerStatusMessage.IsEnabled() && !this.backgroundWorker1.IsBusy | force)
            {
                mcTimerStatusMessage.Stop();
            }
        }

        /// <summary>
        /// Status timer tick: process posted commands and refresh controls
        /// </summary>
        private void mcTimerStatusMessage_Tick(object sender, System.EventArgs e)
        {
            Interlocked.Increment(ref tickCounter);

            CommandMng.ProcessPostCommandsOnUiThread();
            SetStateOfControls();

            if (tickCounter > 24 && !this.backgroundWorker1.IsBusy)
            {
                StopGPTimer(true);
            }
        }

        #endregion


        #region *** Start Background Worker ***

        /// <summary>
        /// Start a new command thread 
        /// Called from: ConsoleRunningJob() : drawing_engine_device_clean.cs, All complex background processes are actually launched from here. 
        /// Start new command thread
        /// </summary>
        public void StartBackgroupToolWorker(int toolid, object data)
        {
            Tool t = ToolMng.GetStandardTool(toolid);
            int waittimeout = 0;
            // Worker may be busy first, wait for possible action halt
            while (backgroundWorker1.IsBusy)
            {
                System.Threading.Thread.Sleep(100);
                waittimeout++;
                if (waittimeout > 20) { break; }
            }

            this.StartBackgroupWorker(t, data);
        }

        /// <summary>
        /// Start a new command thread 
        /// </summary>
        public void StartBackgroupWorker(object sender, object data)
        {
            drawArea.DrawingLock();
            drawArea.DrawingUnLock();

            if (Thread.CurrentThread.IsBackground)
            { // Already on a background thread: rebuild directly
                drawArea.CommandRebuildBackWorker("DGS", true, true, false);
            }
            else
            {
                #region ** Core ** Count time from background process and show it on statusbar
                if (!backgroundWorker1.IsBusy)
                {
                    backgroundTool = sender;
                    backgroundData = data;
                    this.StartGPTimer();
                    if (!backgroundWorker1.IsBusy)
                    {
                        try
                        {
                            backgroundWorker1.RunWorkerAsync(data);
                        }
                        catch (Exception e)
                        {
                            App.UnhandledException(e);
                        }

                    }
                }
                #endregion
            }

        }

        /// <summary>
        /// Background thread, Work starts
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {

            // Retrieve the string argument.
            string message = e.Argument.ToString();
            int gpTimerBackGround = 0;
            Interlocked.Exchange(ref gpTimerBackGround, tickCounter);
            Debug.WriteLine("Run " + message);

            try
            {
                if (message == "RebuildWorker")
                {
                    drawArea.CommandRebuildBackWorker("DGS", true, true, false);
                }
                else if (backgroundTool.GetType() == typeof(ToolDataRecorder))
                {
                    ((ToolDataRecorder)(backgroundTool)).PerformCommand(drawArea, (message + "20"), sender);
                }
                else if (backgroundTool.GetType() == typeof(ToolDGSFilePreview))
                {
                    ((ToolDGSFilePreview)(backgroundTool)).ToolStart(backgroundData.ToString(), drawArea);
                    drawArea.DgsMng.SetData("Hide.Preview", false);
                    drawArea.PostCommandRebuildDelay();
                }
            }
            catch (System.Exception ex)
            {
                e.Cancel = true;
                e.Result = ex.Message;
                this.App.UnhandledException(ex, "BackWkr");
            }

            return;
        }
        /// <summary>
        /// Update status bar with current timer status
        /// </summary>
        protected virtual void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Background thread finished
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool backgroundTerminated = false;
            bool commandHasBeenRun = false;

            if (e.Error != null)
            {
                DisplayStatusText("__FREE__Error encountered : " + e.Error.Message);
                backgroundTerminated = true;
            }
            else if (e.Cancelled)
            {
                DisplayStatusText("__FREE__Task cancelled! ");
                backgroundTerminated = true;
            }
            else
            {
                // Background work has completed.
                string exParam = backgroundData.ToString();
                if (backgroundTool.GetType() == typeof(ToolDataRecorder))
                {
                    // This has to come before saving
                    commandHasBeenRun = true;
                    ((ToolDataRecorder)(backgroundTool)).PerformCommand(drawArea, (exParam + "30"), null);
                }
            }

            // This has to come before saving.
            if (backgroundTerminated)
            {
                string exParam = backgroundData.ToString();
                if (backgroundTool.GetType() == typeof(ToolDataRecorder))
                {
                    ((ToolDataRecorder)backgroundTool).PerformCommand(drawArea, "CancelDataRecorderTask", null);
                }
            }
            // Always reset status
            Interlocked.Exchange(ref tickCounter, 0);
            // Double-check control disable
            if (commandHasBeenRun)
            {
                SendCommand("resetProgressBar");
            }
        }

        /// <summary>
        /// Cancels background worker thread
        /// </summary>
        private void CancelBackgroundWorker()
        {
            // Stop background worker
            if (this.backgroundWorker1.IsBusy && this.backgroundWorker1.WorkerSupportsCancellation)
            {
                this.backgroundWorker1.CancelAsync();
                StopGPTimer(true);
            }

            // Do not leave the progress bar alive after cancel
            SendCommand("resetProgressBar");
        }
        #endregion

        #endregion

        #region *** Toolbars and Commands Coming from Edit and S2F toolbars / Actions input from browsers

        /// <summary>
        /// Toolbar support
        /// </summary>
        public virtual void AddToolBarItem(string command, object stripItem, uint barUID)
        {
        }

        /// <summary>
        /// Set tool strip icon by current icon carrying command
        /// </summary>
        public virtual void SetToolStripItem(string command, object stripItem)
        {
        }

        /// <summary>
        /// Called to updata tool strip items
        /// </summary>
        public virtual void CustomToolBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Mouse wheels event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MainForm_MouseWheel(object sender, System.EventArgs e)
        {

            System.Windows.Forms.MouseEventArgs m = (System.Windows.Forms.MouseEventArgs)(object)e;
            if (m.Delta != 0)
            {
                drawArea.CommandZoom((m.Delta > 0), Math.Abs(m.Delta * App.IsHighRes / 120));
            }
        }

        /// <summary>
        /// Called from tool strip item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MenuItemOnClick(object sender, System.EventArgs e)
        {
            string command = "";
            if (sender.GetType() == typeof(System.Windows.Forms.ToolStripMenuItem))
            {
                System.Windows.Forms.ToolStripMenuItem item = (System.Windows.Forms.ToolStripMenuItem)sender;
                if (item.Tag != null)
                {
                    command = item.Tag.ToString();
                }
            }
            else if (sender is System.Windows.Forms.ToolStripItem)
            {
                System.Windows.Forms.ToolStripItem item = (System.Windows.Forms.ToolStripItem)sender;
                if (item.Tag != null)
                {
                    command = item.Tag.ToString();
                }

                if (string.IsNullOrEmpty(command))
                {
                    command = item.Name;
                }
                if (string.IsNullOrEmpty(command))
                {
                    command = item.Text;
                }
            }

            if (string.IsNullOrEmpty(command))
            {
                return;
            }

            CommandMng.ToolBarCommand(command, drawArea.ControlID);
        }
        #endregion

        #region *** Keyboard and Wheel Events ***

        /// <summary>
        /// Called when key is down, This event filter actions
        /// </summary>
        private void Mainform_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (this.IsDisposed) { return; }

            if (drawArea != null)
            {
                drawArea.DrawArea_OnKeyDown(sender, drawArea.GetModifierKeys(), (Base.Keys)e.KeyCode);
            }
            if (drawArea.IsDgs)
            {
                RefreshDrawArea();
            }
        }

        /// <summary>
        /// Called when key is up, This event filter actions
        /// </summary>
        private void Mainform_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (this.IsDisposed) { return; }

            if (drawArea != null)
            {
                drawArea.DrawArea_OnKeyUp(sender, drawArea.GetModifierKeys(), (Base.Keys)e.KeyCode);
            }
        }

        private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.IsDisposed) { return; }

            if (drawArea != null)
            {
                drawArea.DrawArea_OnKeyPress(sender, drawArea.GetModifierKeys(), e.KeyChar);
            }
        }

        #endregion

        #region *** XML Settings loader ***

        /// <summary>
        /// Called from: top_toolbar_support.cs on platform specific extensions
        /// Load toolstriplayout for toolstrip or menu container
        /// </summary>
        /// <param name="theStripObject">ToolStripContainer of the form or whole form that
        /// method loads from file to, depending bet whether is helper container added and when
        /// form has been triedd to  fit to generic form layout container</param>
        /// <param name="theXML">name of layout file</param>
        /// <param name="newowner">Container that forms is directed to re-form tool strip or menu to</param>
        public virtual void LoadMenuStrip(object theStripObject, string theXML, object newowner)
        {
            // Do nothing
        }

        /// <summary>
        /// Load embedded xml file from mc4toolbar 
        /// </summary>
        /// <param name="folderPath">Folder path, e.g.: Settings.Resources</param>
        /// <param name="fileName">File name</param>
        /// <returns>Embedded manifest stream object</returns>
        protected System.IO.Stream GetEmbeddedMenuXMLFile(string folderPath, string fileName)
        {
            System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.Load(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);  // add name of executed assembly in code base based on file type manager
            string embeddedFileName = folderPath + string.Format("{0}", fileName);                                             // create embedded manifest path, hard coded closely to current project resource managers
            System.IO.Stream returnStream = thisAssembly.GetManifestResourceStream(embeddedFileName);                               // Load stream object from manifest resource
            if (returnStream == null)
            {
                throw new System.Exception("Could not locate the embedded resource. " + embeddedFileName); // some notice if layout is not retrieved
            }
            return returnStream;                                                                        // return resulting stream
        }

        #endregion

        #region *** Balloon ***

        /// <summary>
        /// Called from: ShowBalloon2() - 
        /// Display hints in balloon helper that is typically frome on the right corner of the screen.
        /// </summary>
        public void ShowBalloon(string text)
        {
            ShowBalloon(text, false);
        }

        /// <summary>
        /// Mac_Lib_modnet - XtraPostManager - ExtraPostBackEvent(..) PostCommandReceivedEvent 
        /// Display hints in balloon helper that is typically frome on the right corner of the screen.
        /// </summary>
        public void ShowBalloon(string text, bool SkipStringLibrary)
        {
            ShowBalloon("", HelpMng.PrepareBalloon(text), 0, 0, SkipStringLibrary, null);
        }

        /// <summary>
        /// Called from: ShowBalloon2() - 
        /// Display hints in balloon helper that is typically frome on the right corner of the screen.
        /// </summary>
        public void ShowBalloon(string text, object[] data)
        {
            ShowBalloon("", text, 0, 0, false, data);
        }

        /// <summary>
        /// Called from: ShowBalloon2() - 
        /// Display hints in balloon helper that is typically frome on the right corner of the screen.
        /// </summary>
        public void ShowBalloon(string text, int icon)
        {
            ShowBalloon("", text, icon, 0, false, null);
        }

        /// <summary>
        /// Called from: ShowBalloon2() - 
        /// Display hints in balloon helper that is typically frome on the right corner of the screen.
        /// </summary>
        public void ShowBalloon(string caption, string text, int icon)
        {
            ShowBalloon(caption, text, icon, 0, false,  null);
        }

        /// <summary>
        /// Display hints in balloon helper that is typically frome on the right corner of the screen.
        /// </summary>
        public virtual void ShowBalloon(string caption, string text, int icon, int timeToShow, bool SkipStringLibrary, object[] data)
        {
        }

#endregion



        #region *** Not Control Related Things ***

        /// <summary>
        /// Called from: toolBarCustomManager_TellSource(ControlManager source, System) : per_toolbar.cs
        /// Find control button hit caused by mouse event at tool bar area
        /// </summary>
        public string FindButtonHit(int x, int y, char stripChar, int command)
        {
            return null;
        }


        /// <summary>
        /// Called from: CommandLayersShow(bool show, int start, int end), ControlGetLayerLine(int ix, int pageindex)
        /// </summary>
        public object GetListEntity(string func)
        {
            return null;
        }


        public char GetCharData(string func)
        {
            if (func == "DecimalCharacter")
            {
                return this.PgmSet.DecimalPointCharacter;
            }

            return ' ';
        }

        public MessageResult ShowViewDialog(IViewForm parentform)
        {
            return MessageResult.OK;
        }

        /// <summary>
        /// Called from: button_Clicked(...) : window_command_processing.cs
        /// This form has some data at the same page where control 
        /// has been hit. Purpose is to get some data for current control
        /// e.g. name of the layer based on clicked list location.
        /// </summary>
        public virtual void SetExtraData(string func)
        {
            // Do nothing
        }

        /// <summary>
        /// Set status of the combo/radiobutton button specified
        /// </summary>
        /// <param name="name">Name of the form</param>
        public virtual void SetSwitch(string name, bool data)
        {
            switch (name)
            {
                case ("Form.Close"):
                case ("Form.Close.Web"):
                    if (name == "Form.Close.Web") {
                        Base.Platform.DoEvents(1000);
                        Base.URLManager.OpenUrl(this.ParentForm, PDN_Resources.GetString("Application.Website.Path.DGS.2") + "?mc=" + drawArea.ProfileMng.GetEncryptedDAC()); }
                    Close();
                    break;
                case ("Form.Visible"):
                    this.Visible = data;
                    break;
                case ("Form.SleepOnClose"):
                    this.SleepOnClose = data;
                    break;
                case ("Form.Activate"):
                    this.Activate();
                    this.BringToFront();
                    this.CommandMng.StartMessagePump(App.DelayInMilliSeconds);
                    
                    break;
                case ("FormWindowState.Normal"):
                    WindowState = FormWindowState.Normal;
                    break;
                case ("FormWindowState.Maximized"):
                    WindowState = FormWindowState.Maximized;
                    break;
                case ("FormBorderStyle.Sizable"):
                    FormBorderStyle = FormBorderStyle.Sizable;
                    break;
                case ("FormBorderStyle.None"):
                    this.FormBorderStyle = FormBorderStyle.None;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called By: mc4toolbar.dll
        /// Used by mc4toolbar to check the status of a function
        /// </summary>
        /// <param name="name">User passed in class</param>
        public virtual bool GetSwitch(string name)
        {
            if (name == "FormWindowState.Minimized" && WindowState == FormWindowState.Minimized)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region *** Status Text and Progress Bar Support Commands ***

		/// <summary>
		/// Called from: drawing_base_windows.cs - Main base processing tool 
		/// Display text message on statusbar.
		/// </summary>
        /// <param name="text">Message. Use special character \a as first character, if you
        /// don't want to member string manager to process this string.</param>
		public void DisplayStatusText(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				object result = SendCommand("showOrHideProgressBar", text);
				if (result != null) { text = result.ToString(); }
			}

			if (!string.IsNullOrEmpty(text) && text != "null")
			{
				SendCommand("setStatusText", " " + text);
			}
			else
			{
				SendCommand("ClearStatusText");
			}
		}
        #endregion

        #region *** Not Implemented Things ***

        /// <summary>
        /// Called from: CommandRenameLayers() : window_command_processing.cs
        /// THIS IS NOT IMPLEMENTED METHOD
        /// </summary>
        public void SetFocus(int ix, int pageindex)
        {
        }

        /// <summary>
        /// Called from: BarWindow_OnButtonClickError() : top_toolbar_support.cs
        /// THIS IS NOT IMPLEMENTED METHOD
        /// </summary>
        public void SetFocus(int ix, string error, bool focusOnError, int page, bool activate)
        {
        }

        /// <summary>
        /// Called from: CommandTextSetCurrentValue(), CommandIncreaseTextValue(), CommandDecreaseTextValue()
        /// window_command_processing.cs, ViewHasBeenChanged() : drawing_engine_drawarea.cs
        /// THIS IS NOT IMPLEMENTED METHOD
        /// </summary>
        public void ClearInputFields(int func, int page)
        {
        }

        /// <summary>
        /// Called from: Refresh() : per_toolbar_ok_cancel.cs
        /// THIS IS NOT IMPLEMENTED METHOD
        /// </summary>
        public void SetData(string[] data, int pageindex)
        {
        }

        public virtual void SetExtraData(string func, object data)
        {

            if (func == "ModalInputPostBack")
            {
                drawArea.SendMessageResponse = data;
            }

        }

        /// <summary>
        /// Called by: MessageCulture.dll
        /// Returns point on screen where form is displayed
        /// </summary>
        /// <returns>Point as interface defined type</returns>
        public Base.Drawing.Point PointToScreen(int x, int y)
        {
            // Queried from form but as Point structure to control
            System.Drawing.Point pt = this.PointToScreen(new System.Drawing.Point(x, y));
            return new Base.Drawing.Point(pt.X, pt.Y);
        }

        public Base.Drawing.Size GetViewSize()
        {
            return GetViewSize(null);
        }

        /// <summary>
        /// This form has some data at the same page where control 
        /// has been hit. Purpose is to find first possible error index
        /// and use that in order to define form active data index.
        /// </summary>
        /// <param name="ix">Control list or index(0) or radio button index(1)</param>
        public virtual int AdjustFocus(int ix)
        {
            return ix;
        }

        /// <summary>
        /// Called from: PerAintComponent() - PerToolBar(int type) - per_toolbar.cs, InitItemRadioFormList() : toolbar_item.cs
        /// Control window controls enable/disable
        /// </summary>
        /// <param name="enable">default = true</param>
        /// <param name="page">Index of the page</param>
        /// <param name="ix">Number of the item in list</param>
        public virtual void EnableControl(int ix, int page, bool enable)
        {
            // Do nothing on this class, implement in concret
        }

        /// <summary>
        /// Called by: xtradatarecorder.cs when altering file
        /// THIS IS INTERFACE IMPLEMENTED AUXILLIARY WRAPPER
        /// </summary>
        /// <returns>true/false result</returns>
        public bool IsValid()
        {
            return App != null && App.PgmSet != null && drawArea != null && drawArea.DcmMng != null && Enabled && !IsDisposed && !Disposing;
        }

        /// <summary>
        /// Call NOT IMPLEMENTED
        /// </summary>
        public bool IsValid(string func)
        {
            return true;
        }

        /// <summary>
        /// Call NOT IMPLEMENTED
        /// Called from: IsValid(string func, List&lt;object&gt; Data) : branch_direction.cs
        /// Collection validation support
        /// </summary>
        public bool IsValid(string func, ArrayList Data)
        {
            return true;
        }
        #endregion

        #region *** Find Control ***
        /// <summary>
        /// Find the visible child control at the given point of the container
        /// </summary>
        public static Control FindControlAtPoint(Control container, System.Drawing.Point pos)
        {
            // Get children
            foreach (Control child in container.Controls)
            {
                if (child.Visible)
                {
                    // Point is within this control's bounds
                    if (child.Bounds.Contains(pos))
                    {
                        Control ctrl = FindControlAtPoint(child, new System.Drawing.Point(pos.X - child.Left, pos.Y - child.Top));
                        if (ctrl == null)
                            return child;
                        else
                            return ctrl;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find the control that host the cursor
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public static Control FindControlAtCursor(Form form)
        {
            System.Drawing.Point pos = System.Windows.Forms.Cursor.Position;

            if (form.Bounds.Contains(pos))
                return FindControlAtPoint(form, form.PointToClient(System.Windows.Forms.Cursor.Position));
            
            return null;
        }

        #endregion
        #endregion
        ///<summary>
        ///Required designer variable.
        ///</summary>
        protected System.ComponentModel.IContainer components;

        ///<summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        ///</summary>
        protected virtual void InitializeComponentAll()
        {
        }

        /// <summary>
        /// Dispose of the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MainFormFinal();
            }

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region *** Form Control Imlementations for IViewForm ***
        void IViewForm.Close() {
            this.Close(); }

        void IViewForm.Hide() {
            this.Hide(); }

        object IViewForm.Invoke(Delegate method) {
            return this.Invoke(method); }
        #endregion
    }
    #endregion
}
