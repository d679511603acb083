/*
 * Runs one console session for a drawing and cutting station. It keeps the current menu as a
 * string and replaces a single per-menu task manager, plus an optional right-click manager, each
 * time the menu changes. It sends serial commands to the connected hardware and performs work and
 * tool setup, which move or rotate the job geometry and save tool offsets. It also supplies
 * readout text, images and visibility flags to the draw area. A menu change normally passes
 * through SetConsoleMenuAndDefaultsBeforeOpen, then SetCurrentMenuOrCommand, which closes the old
 * managers and sets CurrentMenu, then StartConsoleMenu, which builds the new task manager. After
 * that, ToggleEvent and ToggleSwitch route each later command to the handler chosen by the task
 * manager's concrete type.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

using Base;
using Base.Drawing;
using Base.Images;
using Base.Interfaces;

using File_MCD;
using ControlBase;
using ControlBase.CaldeLin;
using CommonSettings;
using ResourcesBase;
using DrawTools.Entities;

using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// One instance per console session. Final writes the tool log and saves the last job and tool
    /// paths, and Dispose releases the comms link and the tool manager.
    /// </summary>
    [ComVisible(false)]
    public class DGSManagerBase : IDisposable
    {
        /// <summary>
        /// Menu keys for the comms-lost screens. SetCurrentMenuOrCommand sends "Menu.902.285" back
        /// to the main menu, while "Menu.903" only closes the previous managers.
        /// </summary>
        public static string Menu_DAQ_Lost_Status_Orange = "Menu.902";
        public static string Menu_DAQ_Lost_USB_Only_Blue = "Menu.903";

        /// <summary>
        /// Application context used for comms pause and resume, routing, images, settings and the
        /// "IsUSB"/"IsBluetooth" style mode flags.
        /// </summary>
        private readonly DrawTools.App.AppManager _app;
        /// <summary>
        /// Serial link manager. Each Comms_Start call creates a new one after disposing the old
        /// one, and Comms_Dispose sets it to null, so most comms methods check it for null first.
        /// </summary>
        public BridevioCommsManager BridevioMgr;

        public DgsMenuManager MenuMng;
        public DgsEditManagerBase EditMng;
        public DGSGeneralSettings DGS;
        /// <summary>
        /// Folder manager for the new-tool editing screen ("Menu.154"). The lathe constructor
        /// branch fills it from CuttingAnyTool.
        /// </summary>
        public SELDAVEXLatheToolSettings DGSLatheToolEditFolderMng;
        /// <summary>
        /// Symbol of the tool currently loaded for cutting or setup. LoadCurrentCutter replaces it,
        /// and StartConsoleMenu sets it to null whenever cutting starts.
        /// </summary>
        public SymbolLathe BladeOrCutterSymbol;
        /// <summary>
        /// Tool chosen for cutting. It is the default source that LoadCurrentCutter copies into
        /// CuttingCurrentTool.
        /// </summary>
        private SELDAVEXLatheSettings CuttingAnyTool;
        /// <summary>
        /// Reference tool. It is created only in the constructor's cut-station and lathe branches,
        /// and LoadCurrentCutter copies it for the general setup menus "Menu.221" and "Menu.222".
        /// </summary>
        private SELDAVEXLatheSettings CuttingRefTool;
        /// <summary>
        /// Working copy that LoadCurrentCutter fills from either the cutting tool or the reference
        /// tool. It is created only in the constructor's lathe branch.
        /// </summary>
        private SELDAVEXLatheSettings CuttingCurrentTool;
        /// <summary>
        /// Tool log. The constructor gives it a file name only when DGS is active.
        /// </summary>
        private ConsoleManager ToolLog;

        public DGSToolManager DgsToolMng;
        public DGSUSBManager DgsUSBMng;
        public FileNameManager FileMng;
        /// <summary>
        /// Geometry list that MCsymbolfile fills while LoadCurrentCutter runs, and that
        /// SaveCurrentCutter writes back with the symbol. It is cleared and reused on every load.
        /// </summary>
        private ArrayList CuttingToolGeometry;

        /// <summary>
        /// Command that keyboard entry should follow. StartNewMenu clears it, task-manager context
        /// data and SetReadoutNextCommand set it, and TranslateBalloonMessage reads it to pick the
        /// prompt text key.
        /// </summary>
        public string KeyboardPostCommand { get { return _keyboardPostCommand; } set { _keyboardPostCommand = value; } }
        private string _keyboardPostCommand = "";
        private readonly CurrentSettings PgmSet;

        #region BaseMembers
        /// <summary>
        /// Tool manager whose selected-button keys are cleared as commands complete.
        /// </summary>
        private ToolManager toolMng;
        /// <summary>
        /// Draw area saved by StartConsoleMenu so the redraw timer tick can reach it without a
        /// parameter.
        /// </summary>
        private DrawAreaControl dac;
        /// <summary>
        /// The one task manager for the current menu. Its concrete type (file storage, work setup,
        /// settings, cut, trace or draw) decides which handler ToggleSwitch calls, and many
        /// accessors return defaults while it is null.
        /// </summary>
        private TaskManagerBase currentTaskMng;
        /// <summary>
        /// Right-click (context menu) manager. StartConsoleMenu creates it only for the file menus
        /// "Menu.150" and "Menu.152" and the new-tool menu "Menu.154", and StartNewMenu clears it.
        /// </summary>
        private RightClickOptionsManager currentRightClickMng;

        /// <summary>
        /// Folder manager that the file screens currently browse: the job files (DGS), the cutting
        /// tools, or the new-tool edit folder.
        /// </summary>
        private FileFolderManager currentFileFolderMng;

        /// <summary>
        /// Cut-mode status timer. StartCutTimer creates it, and each StartConsoleMenu stops and
        /// disposes it.
        /// </summary>
        private TimerObject cutRedrawTimer;
        /// <summary>
        /// DateTime tick deadline after which the RPM readout is hidden again.
        /// </summary>
        private long lastShowRPMTicks;
        /// <summary>
        /// Last RPM that triggered a redraw. It is compared in tens so that only the last digit can
        /// change without a redraw.
        /// </summary>
        private long lastRPM;
        /// <summary>
        /// DateTime tick time before which the timer skips the comms status check. The tick sets it
        /// 100000000 ticks (10 seconds) ahead.
        /// </summary>
        private long lastTestTicks;
        /// <summary>
        /// Count of idle serial events during cutting. IfCutIsIdleRedrawNow uses it to act on the
        /// 2nd, 5th and 10th event and wraps it after 50.
        /// </summary>
        private int idleCount;
        /// <summary>
        /// When false, the next idle event only arms the counter. Incoming data with a prefix
        /// character disarms it again.
        /// </summary>
        private bool idleCounterActive;
        /// <summary>
        /// Position feed value sent to the hardware as "POSFEED n". The timer clamps it through
        /// DgsUSBMng.SetRangeForPosFeed.
        /// </summary>
        private int CurrentPosFeed = 4;
        /// <summary>
        /// Seconds between cut timer ticks; the value 3 gives a 3000 ms interval.
        /// </summary>
        private int CurrentTestReads = 3;
        private int ControlID = -1;

        /// <summary>
        /// Last zoom per job, keyed by the lower-case file name without extension, or by "null"
        /// when no file exists.
        /// </summary>
        private readonly FloatDataConcurrentDictionary lastZoom = new FloatDataConcurrentDictionary("null");

        private IViewForm parent;
        /// <summary>
        /// Set once any work or tool setup menu opens. After that, the build-description readout
        /// (key 340) no longer adds build information.
        /// </summary>
        private bool WorkOrToolSetUpStarted = false;
        public bool IsReadoutSettingsViewActive = false;

        /// <summary>
        /// Base for new console entity IDs. SetLastID raises it by 1000 on each call, and returning
        /// to the main menu resets it to 1000.
        /// </summary>
        public long LastID = 1000;
        /// <summary>
        /// Current menu key. Prefixes select the mode: "Menu.2" machine setup (except "Menu.200"
        /// exactly), "Menu.3" settings, "Menu.4" trace, "Menu.5" draw, "Menu.6" cut, and "Menu.62"
        /// DRO, which also counts as cut.
        /// </summary>
        public string CurrentMenu = "Menu.100";
        public string CurrentSubMenu = "";

        /// <summary>
        /// File screen action: "open", "merge" or "insertmerge". Merges keep the chosen file in
        /// CurrentMergeFilePath.
        /// </summary>
        public string CurrentFileAction = "open";
        public string CurrentMergeFilePath = "";

        /// <summary>
        /// Menu shown before the current one. The return paths for Exit and for setup calculations
        /// depend on it.
        /// </summary>
        private string PreviousCurrentMenu = "";
        /// <summary>
        /// Command posted when the current task finishes. It comes from routing and is overridden
        /// by some setup menus.
        /// </summary>
        private string ReturnCommand = "";

        public string DGSToolPrompt = "";
        public string DGSFileLine01 = "";
        public string DGSFileLine02 = "";

        public string SaveAsSuffix = "";

        /// <summary>
        /// Starts at a sentinel value that no real scale matches, so the first scale comparison
        /// registers a change.
        /// </summary>
        public float LastScaleActual = 999999f;
        /// <summary>
        /// Sentinel like LastScaleActual, so the first width comparison in
        /// SetCutterMandrelScaleChange counts as a change.
        /// </summary>
        private double LastMandrelCutterWidth = 999999.0;
        public bool IsCutterMandrelScaleChange = true;
        /// <summary>
        /// Forces the cutter or mandrel graphic to be rebuilt on the next scale check after cutting
        /// starts or the cut menu is reopened.
        /// </summary>
        bool firstCutterMandrelGraphicResize = false;
        public bool DrawSelectedFirstDuringCutting = false;

        public bool IsMouseInUse = false;
        public bool IsDrawMouseInUse = true;
        public bool UseTemplateOnOpen = false;
        public bool UseUndoRedoOnOpen = false;
        private bool IsMouseInUsePreviousTool = false;

        /// <summary>
        /// Last main-menu variant letter ('A' or 'B') seen by ResetConsoleToolImages.
        /// </summary>
        private char lastMainMenuVariant = 'A';
        /// <summary>
        /// Last sensitivity suffix applied as an image alias, so SetSensitivityAlias can report
        /// whether it changed.
        /// </summary>
        private string lastSensitivitySetting = "";
        /// <summary>
        /// Last zoom text suffix applied as an image alias.
        /// </summary>
        private string lastZoomSetting = "";

        /// <summary>
        /// Console scale that SetConsoleScale copies in and passes to each new task manager.
        /// </summary>
        private JaltaRa.PointD ConsoleScale = new JaltaRa.PointD();
        /// <summary>
        /// Screen centre in pixels. Zoom limits compare the cutter's screen width against multiples
        /// of its X value.
        /// </summary>
        private JaltaRa.PointD screenCentre = new JaltaRa.PointD();
        /// <summary>
        /// Cutter or mandrel width in screen pixels, recomputed from the world width at the current
        /// zoom.
        /// </summary>
        private int CurrentCutterMandrelScreenWidth = 0;
        public int CurrentCutterMandrelScreenWidthAsPercentageOfScreen = 0;

        /// <summary>
        /// True while a work setup point is waiting to be applied. SetWorkSetupPoint sets it, and
        /// SetUpWorkNow and the setup calculations clear or replace it.
        /// </summary>
        private bool IsWorkSetupPointAvailable = true;
        /// <summary>
        /// Work setup point. It is used with CenterPointForWorkSetupPoint and the current mandrel
        /// target to move the view target in SetUpWorkNow.
        /// </summary>
        private JaltaRa.PointD WorkSetupPoint = new JaltaRa.PointD();
        private JaltaRa.PointD CenterPointForWorkSetupPoint = new PointD();
        private JaltaRa.PointD ToolStartPoint = new PointD();
        /// <summary>
        /// Pixels panned during cutting. ResetCutPanMode zeroes it and AddDistancePanned adds to
        /// it.
        /// </summary>
        private JaltaRa.PointI DistancePanned = new PointI();

        /// <summary>
        /// Requests a job move to the work setup point the next time cutting starts. Selecting a
        /// lathe job sets it, and so does an X_Z_Length tool offset.
        /// </summary>
        public bool WorkSetupResetYRequired = false;
        /// <summary>
        /// Whether the job is saved after the setup move. A lathe cut turns it off for one move,
        /// and it is restored to true afterwards.
        /// </summary>
        public bool WorkSetupSaveJobRequired = true;
        /// <summary>
        /// Setup rotation taken from the setup calculation. When it is non-zero, MoveJobForSetup
        /// rotates all entities and SetUpWorkNow adds a rotation suffix to the save name.
        /// </summary>
        double WorkSetupRotation = 0.0;
        /// <summary>
        /// Part of the job extents to align on the setup point. None means no work setup is
        /// pending.
        /// </summary>
        SetupDataBase.VertexToAlign workSetupAlignType = SetupDataBase.VertexToAlign.None;
        
        /// <summary>
        /// Set by SetDirty and cleared at each StartConsoleMenu. When cutting starts with it set,
        /// it is passed on to the new task manager.
        /// </summary>
        bool dirty = false;
        /// <summary>
        /// Number of menu opens requested; incremented by each SetConsoleMenuAndDefaultsBeforeOpen.
        /// </summary>
        public int DGSPageCount = 0;

        /// <summary>
        /// Offset entered for the mandrel or cutter. It is applied to each new cut task manager and
        /// returns to DGS.offsetDefault when the job file changes.
        /// </summary>
        private float LastMandrelCutterOffset = 0f;

        /// <summary>
        /// Readout values shown by GetConsoleTextDisplayValue: bearing (QB), distance (QD),
        /// relative X/Y/Z moves and RPM.
        /// </summary>
        public double DGSReadoutQB = 0;
        public double DGSReadoutQD = 0;
        public double DGSReadoutQDX = 0;
        public double DGSReadoutQDY = 0;
        public double DGSReadoutQDZ = 0;
        public long DGSReadoutRPM = 0;

        /// <summary>
        /// Bearing and distance saved by SaveCutReadouts and put back by RestoreCutReadouts.
        /// </summary>
        private double saveBrg = 0.0;
        private double saveDst = 0.0;

        /// <summary>
        /// Time of the last StartConsoleMenu, used by IsNewMenu together with saveConsoleStartFlag.
        /// </summary>
        private DateTime saveConsoleStartTime;
        private bool saveConsoleStartFlag = true;

        /// <summary>
        /// Queue of balloon messages. ShowBalloonAndStoreMessage adds only case-insensitively new
        /// entries, and the timer tick shows and removes them in order.
        /// </summary>
        ArrayList errorToastStack = new ArrayList();
        /// <summary>
        /// Counts rebuild events since the menu opened. IfCutIsIdleRedrawNow uses it to limit
        /// repeated draw attempts and sets it to -100 to back off.
        /// </summary>
        private int RebuildAllCount = 0;

        /// <summary>
        /// Lets the file-preview refresh for "Menu.150" happen once per session, in
        /// SetConsoleMenuDefaultsBeforeNewJob.
        /// </summary>
        private bool _loadFilePreviewsFirstTime = true;
        #endregion

        #region CurrentDGSStatus
        /// <summary>
        /// True only when both managers exist, the tool manager reports setup complete, and the
        /// loaded symbol has a valid offset.
        /// </summary>
        public bool ToolSetupComplete
        {
            get
            {
                if (DgsToolMng == null || BladeOrCutterSymbol == null)
                {
                    return false;
                }
                return (DgsToolMng.IsToolSetupComplete && BladeOrCutterSymbol.IsValidOffset);
            }
        }

        /// <summary>
        /// Comms get priority while cutting or tracing, or while drawing with the hardware rather
        /// than the mouse.
        /// </summary>
        public bool IsCommsPriorityOn { get { return IsCutActive || IsTraceActive || (IsDrawActive && !IsDrawMouseInUse); } }
        /// <summary>
        /// Same as IsCommsPriorityOn but also true in any machine-setup menu.
        /// </summary>
        public bool IsCommsSensitive { get { return IsCutActive || IsTraceActive || (IsDrawActive && !IsDrawMouseInUse) || IsMachineSetupActive; } }
        public bool IsCommsReadError { get { return Platform.IsAndroid && DgsUSBMng.CommsError; } }
        /// <summary>
        /// Starts true and is cleared by the "DGS.Open.End" switch, or by the constructor when DGS
        /// is inactive. While it is set, idle redraws, zoom saves and scale changes are skipped.
        /// </summary>
        public bool IsConsoleOpenInProgress { get { return openOfConsoleFormInProgress;} set {openOfConsoleFormInProgress= value;}}  
        private bool openOfConsoleFormInProgress = true;
        public bool IsLastDataFileReady { get { return !string.IsNullOrEmpty(GetLastDataFilePath()); } }
        public bool IsFileNameSet { get { return DGS.IsFileNameSet(); } }
        public bool IsMainMenu { get { return IsMainMenuRequested(CurrentMenu); } }

        /// <summary>
        /// True only while the start flag is still set and more than one second has passed since
        /// StartConsoleMenu. ToggleSwitch clears the flag whenever this is false.
        /// </summary>
        public bool IsNewMenu
        {
            get
            {
                if (!saveConsoleStartFlag)
                {
                    return false;
                }
                DateTime dt = DateTime.Now;
                return saveConsoleStartTime.Ticks < dt.AddMilliseconds(-1000).Ticks;
            }
        }        

        public bool IsDataFileInUse { get { return IsCutDrawTrace(); } }
        public bool IsCutRotationActive { get { return IsCutActive && DGS.IsDGSLathe; } }

        /// <summary>
        /// Allows toasts when either manager is missing. Otherwise the edit manager must require a
        /// prompt and the task manager's "show.toasts" must be true, and StartConsoleMenu sets that
        /// to false in DRO mode.
        /// </summary>
        public bool IsToastAllowed
        {
            get
            {
                if (EditMng == null || currentTaskMng == null)
                {
                    return true;
                }
                return EditMng.IsPromptRequired && currentTaskMng.IsDataTrue("show.toasts");
            }
        }

        /// <summary>
        /// Examples: "Menu.221" is machine setup, "Menu.200" is not.
        /// </summary>
        public bool IsMachineSetupActive { get { return CurrentMenu.StartsWith("Menu.2") && CurrentMenu != "Menu.200"; } }
        public bool IsSettingsActive { get { return CurrentMenu.StartsWith("Menu.3");} }
        public bool IsCutActive {get { return CurrentMenu.StartsWith("Menu.6");} }
        public bool IsDrawActive {get { return CurrentMenu.StartsWith("Menu.5"); } }
        public bool IsTraceActive { get { return CurrentMenu.StartsWith("Menu.4"); } }
        public bool IsUndoRedoActive { get { return IsDrawActive || IsTraceActive;} }

        /// <summary>
        /// Serial number of the connected hardware, or an empty string when there is no comms
        /// manager.
        /// </summary>
        public string DACId { get { if (BridevioMgr != null) { return BridevioMgr.serialNumber; } return ""; } }
        public bool IsDACIdSet { get { return (BridevioMgr != null) && (!string.IsNullOrEmpty(BridevioMgr.serialNumber)); } }
        #endregion

        #region StartUp
        /// <summary>
        /// Builds the session from the control manager's DGS settings. When DGS is active it also
        /// restores the last job and tool details and prepares the reference and working tools for
        /// the cut-station or lathe product.
        /// </summary>
        public DGSManagerBase(DrawTools.App.AppManager Appin, IViewForm owner, ToolManager tools, CurrentSettings pgmset, int id, DrawControlManager dcm)
        {
            _app = Appin;
            parent = owner;
            PgmSet = pgmset;
            toolMng = tools;

            DGS = dcm.DGS;
            CuttingAnyTool = dcm.DGSLathe;
            // The tool log gets a real file, with its previous copy backed up, only when DGS is
            // active. Otherwise an empty name is passed.
            string logFilename = "";
            if (DGS.active)
            {
                logFilename = Utility.GetToolLogFileName(pgmset, DGS.Product);
                Utility.BackupExistingXMLFile(logFilename, true);
            }

            ToolLog = ConsoleManager.CreateConsoleManager(logFilename);
            DGSLatheToolEditFolderMng = new SELDAVEXLatheToolSettings();

            DgsToolMng = new DGSToolManager(owner, pgmset, dcm);
            DgsUSBMng = new  DGSUSBManager(pgmset,_app.IsUSB);

            FileMng = new FileNameManager();

            MenuMng = new DgsMenuManager(_app);
            EditMng = new DgsEditManagerBase(_app);

            DGS.SetBaseFolder(PgmSet.GetGeneralSettings.DataFiles);
            // Tool defaults depend on whether the product is a cut station and/or a lathe.
            CuttingAnyTool.SetAllDefaults(PgmSet.GetGeneralSettings.ConfigFiles, DGS.IsDGSCutStation, DGS.IsDGSLathe);

            // An inactive DGS never shows the console open, so the open-in-progress flag is
            // cleared at once.
            if (!DGS.active)
            {
                IsConsoleOpenInProgress = false;
            }
            else
            {
                pgmset.GetToolSettings.CopyLastDGSJobDetails(DGS);

                // Cut station: creates the standard tool files, moves the stored last tool folder
                // to the cutting tool's folder when they differ (compared case-insensitively), and
                // points the reference tool at the standard RefPoint file.
                if (DGS.IsDGSCutStation)
                {
                    Utility.CreateStandardCutStationTools(CuttingAnyTool.GetFullFolderPath());
                    if (string.Compare(pgmset.GetToolSettings.LastDGSFolder, CuttingAnyTool.GetLastFolder(), StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        PgmSet.GetToolSettings.LastDGSToolFolder = CuttingAnyTool.GetLastFolder();
                        PgmSet.GetToolSettings.LastDGSToolFolderPath = CuttingAnyTool.GetLastFolderPathAndSubfolder();
                    }
                    CuttingRefTool = new SELDAVEXLatheSettings();
                    CuttingRefTool.SetAllFolders(CuttingAnyTool.GetLastFolder());
                    CuttingRefTool.SetLastFileName(SymbolCutStation.GetStandardToolFileName(Symbols.CutStationStandardTools.RefPoint));
                    CuttingRefTool.SetLastFileName(SymbolCutStation.GetStandardToolFileName(Symbols.CutStationStandardTools.RefPoint));
                }
                else if (DGS.IsDGSLathe)
                {
                    if (DGS.IsDGSLathe)
                    {
                        WorkSetupResetYRequired = true;
                    }

                    // The prior tool file name is cleared before the last tool details are copied
                    // in.
                    pgmset.GetToolSettings.PriorDGSToolFilename = "";
                    if (pgmset.GetToolSettings.CopyLastDGSToolDetails(CuttingAnyTool))
                    {
                        CuttingAnyTool.IsToolChosen = true;
                    }
                    CuttingAnyTool.CopyTo(DGSLatheToolEditFolderMng);
                    DGSLatheToolEditFolderMng.SetBaseFolder(CuttingAnyTool.GetBaseFolder());

                    // The reference tool is rebuilt from the stored reference settings and shares
                    // the cutting tool's folder names. If only the reference tool was chosen, the
                    // cutting tool takes it over.
                    CuttingRefTool = new SELDAVEXLatheSettings();
                    string[] sets = pgmset.GetToolSettings.GetReferenceToolSettings();
                    DgsToolMng.SetReferenceSettings(sets);
                    CuttingRefTool.SetReferenceSettings(sets);
                    CuttingAnyTool.CopyFolderNamesTo(CuttingRefTool);
                    if (CuttingRefTool.IsToolChosen && !CuttingAnyTool.IsToolChosen)
                    {
                        CuttingAnyTool.Copy(CuttingRefTool);
                    }
                    CuttingRefTool.SetBaseFolder(CuttingAnyTool.GetBaseFolder());
                    // The working tool starts as a copy of the cutting tool. LoadCurrentCutter
                    // later switches it between the cutting and reference tools.
                    CuttingCurrentTool = new SELDAVEXLatheSettings(CuttingAnyTool);
                }
            }
            
            // Browsing starts in the job files. The last folder is then set to DataFiles combined
            // with the last DGS folder name.
            currentFileFolderMng = DGS;
            ControlID = id;
            LastMandrelCutterOffset = DGS.offsetDefault;

            currentFileFolderMng.GetLastFolderPathAndSubfolder();
            currentFileFolderMng.SetLastFolderPath(Path.Combine(_app.PgmSet.GetGeneralSettings.DataFiles, _app.PgmSet.GetToolSettings.LastDGSFolder));
        }

        /// <summary>
        /// Shutdown persistence: closes the tool log, stores the last job, tool and reference tool
        /// paths (SetLastFilePathAndFolder skips any that are null), then finalises the tool and
        /// USB managers.
        /// </summary>
        public void Final()
        {
            ToolLog.Final();
            SetLastFilePathAndFolder(DGS, CuttingAnyTool, CuttingRefTool);
            
            DgsToolMng.Final();
            DgsUSBMng.Final();
        }

        /// <summary>
        /// Releases the serial link first, then the tool manager, and sets the tool manager to
        /// null.
        /// </summary>
        public void Dispose()
        {
            Comms_Dispose();

            if (DgsToolMng != null)
            {
                DgsToolMng.Dispose();
            }
            DgsToolMng = null;
        }

        /// <summary>
        /// Only the "&lt;SerialSend&gt;" function is forwarded, and only while a comms manager
        /// exists and the USB manager reports the port open. Other function names are ignored.
        /// </summary>
        public void SendCommand(string function, string command)
        {
           if ((function == "<SerialSend>") && (BridevioMgr != null))
           {
                if ((DgsUSBMng != null) && (DgsUSBMng.CommsOpen))
                {
                    BridevioMgr.SetCommand (command);
                }
            }
        }
        #endregion

        #region CommsFunctions
        /// <summary>
        /// Starts a Bluetooth session. It pauses application comms, logs the start, replaces any
        /// existing link with one that has empty port settings, marks the "bt" port open when
        /// Bluetooth mode is on, and sends the start sequence with three beeps. Comms_ResetStart
        /// resumes comms, and the result is always 0.
        /// </summary>
        public int Comms_StartCommunicationBT(DrawAreaControl drawArea, double version)
        {
            _app.Comms.Comms_Pause();
            Comms_Debug ("start", "");
            Comms_Dispose();

            BridevioMgr = new BridevioCommsManager("", version);
            BridevioMgr.Initial(parent, PgmSet, ControlID, DgsUSBMng.GetBadPorts());
            
            if (_app.IsBluetooth)
            {
                DgsUSBMng.CommsOpen = true;
                DgsUSBMng.OpenPort("bt");
            }
            
            Comms_ResetStart(drawArea, 3);
            return 0;
        }
        #endregion

        #region CommsUSB
        /// <summary>
        /// USB version of the start. The port counts as open when Communicate returns 0, and
        /// Android always marks it open. The start sequence uses two beeps, and the result is
        /// always 0.
        /// </summary>
        public int Comms_StartCommunication(DrawAreaControl drawArea, string portSettings, double version)
        {
            _app.Comms.Comms_Pause();
            Comms_Debug ("start", portSettings);
            Comms_Dispose();

            BridevioMgr = new BridevioCommsManager(portSettings, version);
           
            if (_app.IsUSB)
            {
                DgsUSBMng.CommsOpen = BridevioMgr.Communicate(parent, PgmSet, ControlID, DgsUSBMng.GetBadPorts()) == 0;
                DgsUSBMng.OpenPort(BridevioMgr.GetPort());
                if (Platform.IsAndroid) { DgsUSBMng.CommsOpen = true; }
            }
            
            Comms_ResetStart(drawArea, 2);
            return 0;
        }

        /// <summary>
        /// Sends "BINARY", and for V110 hardware also "POSFEED n", an optional "BEEP nn" and "RELAY
        /// 3 1", with pauses of about 500 ms in between. For example, beeps 3 and feed 4 send
        /// "POSFEED 4" and "BEEP 03". Comms are resumed even when no link exists.
        /// </summary>
        private void Comms_ResetStart(DrawAreaControl drawArea, int beeps)
        {
            if (BridevioMgr !=  null)
            {
                if (BridevioMgr.V110_Hardware)
                {
                    drawArea.SendCommandToParent("<SerialSend>", ("BINARY"));
                    Platform.DoEvents(500);
                    drawArea.SendCommandToParent("<SerialSend>", ("POSFEED " + CurrentPosFeed.ToString("0")));
                    Platform.DoEvents(500);
                    // A beeps value of 0 (used by Comms_ResetStats) or the DGS beep setting being
                    // off skips the beep.
                    if ((beeps > 0) && DGS.beep)
                    {
                        drawArea.SendCommandToParent("<SerialSend>", ("BEEP " + beeps.ToString("00")));
                        Thread.Sleep(500);
                    }
                    drawArea.SendCommandToParent("<SerialSend>", ("RELAY 3 1"));
                    Platform.DoEvents(500);
                    _app.PgmSet.ConsoleMng.WriteLineAlways("Comms_ResetStart: BINARY, RELAY 3 1, POSFEED " + CurrentPosFeed.ToString("0"));
                }
                else
                {
                    drawArea.SendCommandToParent("<SerialSend>", ("BINARY"));
                    Platform.DoEvents(500);
                }
            }
            _app.Comms.Comms_Resume();
        }

        /// <summary>
        /// Clears link statistics. The start sequence is re-sent without beeps when the USB manager
        /// reports no comms or the caller forces it.
        /// </summary>
        public void Comms_ResetStats(DrawAreaControl drawArea, bool force)
        {
            BridevioMgr.Clear();
            if ((DgsUSBMng.NoComms) | (force)) {Comms_ResetStart(drawArea, 0);}
            DgsUSBMng.ResetStats();
        }
               
        /// <summary>
        /// Asks the hardware to zero all axes ("ZERO A"), then beeps twice if beeping is enabled.
        /// </summary>
        public void Comms_Zero_Ticks(DrawAreaControl drawArea)
        {
             drawArea.SendCommandToParent("<SerialSend>", ("ZERO A"));
             Platform.DoEvents(500);
             if (DGS.beep)
             {
                drawArea.SendCommandToParent("<SerialSend>", ("BEEP 2"));
                Platform.DoEvents(500);
             }
        }

        /// <summary>
        /// Clears the application comms buffer, then requests status 101.
        /// </summary>
        public void Comms_Status_Set(DrawAreaControl drawArea)
        {
            _app.Comms.Clear();
            drawArea.SendCommandToParent("<SerialSend>", "STATUS 101");
            Platform.DoEvents(500);
        }

        /// <summary>
        /// Sends "INFO" unless comms are inactive and no link exists. PostOpenDocument calls it
        /// repeatedly on the settings menu.
        /// </summary>
        public void Comms_Info_Send(DrawAreaControl drawArea)
        {
            if ((!_app.IsCommsActive) && (BridevioMgr == null)) { return; }

            drawArea.SendCommandToParent("<SerialSend>", ("INFO"));
       }
        
        /// <summary>
        /// Reads one set of axis tick differences into diffenz, changing the array in place, and
        /// applies the DGS axis inversion flags, e.g. X 25 becomes -25 when X is inverted. Returns
        /// false when no link exists or the link reports no data.
        /// </summary>
        public bool Comms_StartPan(long[] diffenz, char[] order)
        {
            if (BridevioMgr == null)
            {
                return false;
            }

            long rpm = -1;
            int port = -1;
            // Reset before every read so that a stale RPM redraw request does not persist.
            DgsUSBMng.RedrawRequiredRPM = false;
            if (BridevioMgr.StartPan(diffenz, DGS.absoluteTicks, ref rpm, order, ref port))
            {
                DgsUSBMng.RedrawRequiredRPM = ChangeRPM(rpm);

                if (DGS.invertAxisX) { diffenz[0] = diffenz[0] * -1; } 
                if (DGS.invertAxisY) { diffenz[1] = diffenz[1] * -1; } 
                if (DGS.invertAxisZ) { diffenz[2] = diffenz[2] * -1; } 
                if (_app.IsCommsActive) {_app.Comms.SetReadNow(port);}
                return true; 
            }
            return false;
        }

        /// <summary>
        /// Stores the RPM readout (values of 99999 and above show 0). It requests a redraw only
        /// when the value changes in the tens, e.g. 1234 to 1238 gives none but 1234 to 1241 does.
        /// It returns true only when a task manager exists to receive "Reset.RPM".
        /// </summary>
        private bool ChangeRPM(long rpm)
        {
            if (rpm > -1 )
            {
                DGSReadoutRPM = (rpm < 99999) ? rpm : 0;
               
                // Ignore changes with last digit
                if ((lastRPM/10) != (rpm/10))
                {
                    lastRPM = rpm;
                    // Raise Event to redraw tool
                    if (currentTaskMng != null)
                    {
                        currentTaskMng.SetData("Hide.RPM", false);
                        currentTaskMng.SetData("Reset.RPM", true);
                        return true;
                    }
                }
            }

            return false;
        }

		/// <summary>
		/// Hands raw serial data to the link for parsing. Without active comms it returns false
		/// unless testmode is set, and it creates a link when none exists.
		/// </summary>
		public bool Comms_StorePan(string data, bool testmode)
		{
			if (!_app.IsCommsActive && !testmode)
			{
				return false;
			}

            bool prefixchar = false;
			int threadWaitCounter = 0;
			int count = 0;
			int port = 0;

            if (BridevioMgr == null) { BridevioMgr = new BridevioCommsManager(); }

			BridevioMgr.Store(data, ref threadWaitCounter, ref prefixchar, ref count, ref port);
            // The parsed count, port and thread wait count feed the USB manager's statistics.
            DgsUSBMng.AddCommsStored(count, port, threadWaitCounter);
			
			// Data carrying the prefix character counts against the idle counter and disarms it,
			// so the idle redraw logic restarts its count.
			if (prefixchar)
			{
               idleCount--;
			   if (idleCounterActive) { idleCounterActive = false; }
			}

			return prefixchar;
		}

        /// <summary>
        /// Writes label/value pairs to the console log. "start" lists platform, port settings and
        /// machine type (with an extra note in trace mode), and any other command lists the store
        /// and read thread wait counts. It writes nothing without comms, a link or settings.
        /// </summary>
        public void Comms_Debug(string command, string data)
        {
            if ((!_app.IsUsingComms) || (BridevioMgr == null) || (PgmSet == null)) {return;}
           
            string[] debug = null;
            if (command == "start")
            {
                if (_app.IsTrace) 
                {
                    debug = new string[] { "", "", "Platform. . .", ((Platform.IsAndroid) ? "Android" : "Windows"),
                                        "PortSettings.", data, "Product . . .", DGS.machineType, "NOTE: . . . .", "Trace Function active. i.e. DGSTEST",
                                        ". . . . . . .", "", ". . . . . . .", "", "", ""};
                }
                else
                {
                    debug = new string[] { "", "", "Platform. . .", ((Platform.IsAndroid) ? "Android" : "Windows"),
                                        "PortSettings.", data, "Product . . .", DGS.machineType, "", ""};
                }
            }
            else
            {
                debug = new string[] {"", "", "WaitCountStore", BridevioMgr.ThreadStoreWaitCount.ToString(),
                                        "WaitCountRead", BridevioMgr.ThreadReadWaitCount.ToString(),"",""};
            }

            PgmSet.ConsoleMng.WriteLinesFormat(debug);
        }

        /// <summary>
        /// Disposes the link if present and always leaves the field null.
        /// </summary>
        public void Comms_Dispose()
        {
            if (BridevioMgr != null) { BridevioMgr.Dispose();}
            BridevioMgr = null;
        }
        #endregion

        #region toolmanager
        /// <summary>
        /// Get next available dgs object ID
        /// </summary>
        public long SetLastID(long mcdlast)
        {
            // Raises the console ID base by 1000 and returns whichever is larger, the base or the
            // file's highest ID. From 1000 with mcdlast 1500 the result is 2000, while mcdlast
            // 5000 returns 5000 and leaves the base at 2000.
            LastID += 1000;

            if (mcdlast < LastID) {return LastID;}
            // If ID in file greater than Console IDs start from file max.
            return mcdlast;
        }
        /// <summary>
        /// Handle Display Settings
        /// </summary>
        public void SetDisplaySettings(DGSDisplaySettings data)
        {
            // Forces the string options for new entities on and point-on-new off, then copies the
            // pencil step settings. The pencil steps by point only when the method text is
            // "POINT".
            PgmSet.GetToolSettings.PointOnNew = false;
            PgmSet.GetToolSettings.StringRectangle = true;
            PgmSet.GetToolSettings.StringPolygon = true;
            PgmSet.GetToolSettings.StringPencil = true;
            PgmSet.GetToolSettings.StringParallelOffset = true;
            PgmSet.GetToolSettings.PencilStepPoint = (data.pencilStepMethod == "POINT");
            PgmSet.GetToolSettings.PencilStepInPoints = data.pencilStepInPoints;
            PgmSet.GetToolSettings.PencilStepInWorld = data.pencilStepInWorld;
            
            PgmSet.GetColourSettings.SetColoursAndBrushes();

            // With locked readouts, visibility returns to the defaults that a fresh tool settings
            // object gives for this machine type.
            if (data.lockReadoutsVisible)
            {
                CurrentSettingsTool cs = new CurrentSettingsTool(DGS.machineType);
                PgmSet.GetToolSettings.LastToolDGSCutReadoutsVisible = cs.LastToolDGSCutReadoutsVisible;
                PgmSet.GetToolSettings.LastToolDGSDrawReadoutsVisible = cs.LastToolDGSDrawReadoutsVisible;
                PgmSet.GetToolSettings.LastToolDGSTraceReadoutsVisible = cs.LastToolDGSTraceReadoutsVisible;
            }
        }

        /// <summary>
        /// Stores the screen centre as doubles for the zoom limits.
        /// </summary>
        public void SetScreen(JaltaRa.PointI centre)
        {
            screenCentre.X = centre.X;
            screenCentre.Y = centre.Y;
        }

        /// <summary>
        /// Copies the console scale, passes it to the image scaler as floats, and stores the
        /// position feed rate for the next POSFEED command.
        /// </summary>
        public void SetConsoleScale(JaltaRa.PointD scale, int positionFeedRate)
        {
            ConsoleScale.Copy(scale);
            _app.Images.SetScale((float)scale.X, (float)scale.Y);
            CurrentPosFeed = positionFeedRate;
        }

        /// <summary>
        /// Resets template, undo and open flags before a job opens. It returns false only the first
        /// time "Menu.150" opens, after refreshing its preview bitmaps; otherwise it returns true.
        /// Draw and trace ("Menu.400", "Menu.500") use the template and undo/redo, and cut
        /// ("Menu.600") does not use the template.
        /// </summary>
        public bool SetConsoleMenuDefaultsBeforeNewJob(DrawAreaControl drawArea, string menuLayout)
        {
            UseTemplateOnOpen = false;
            UseUndoRedoOnOpen = false;
            openOfConsoleFormInProgress = true;
            RebuildAllCount = 0;

            if (menuLayout == "Menu.150")
            {
                if (_loadFilePreviewsFirstTime)
                {
                    drawArea.CommandRefreshPreviewBitmaps(currentFileFolderMng.GetLastFolderPathAndSubfolder(), menuLayout);
                    _loadFilePreviewsFirstTime = false;
                    return false;
                }

                return true;
            }

            if (menuLayout == "Menu.400" || menuLayout == "Menu.500")
            {
                UseTemplateOnOpen = true;
                UseUndoRedoOnOpen = true;
            }
            else if (menuLayout == "Menu.600")
            {
                UseTemplateOnOpen = false;
            }

            return true;
        }

        /// <summary>
        /// Set Dgs required state according to called menu.
        /// </summary>
        public bool SetConsoleMenuAndDefaultsBeforeOpen(ref string menuLayout, DrawControlManager dcm)
        {
            // Going from cut ("Menu.600") into "Menu.220" keeps cut as the previous menu, so later
            // returns can go back to cut.
            if (!(PreviousCurrentMenu == "Menu.600" && CurrentMenu == "Menu.220"))
            {
                PreviousCurrentMenu = CurrentMenu;
            }

            // Routing may map the key to another layout and supplies the command to post when the
            // task ends.
            menuLayout = _app.Routing.Get(menuLayout);
            ReturnCommand = _app.Routing.GetReturn(menuLayout);
            
            DGSPageCount += 1;
            dcm.IsDGSAnnotationInUse = false;
            switch (menuLayout)
            {
                // "Menu.100.107" forgets the last job file before the main menu returns.
                case "Menu.100.107":
                    ClearLastFilePath();
                    break;
                // Every cut request becomes "Menu.600". It falls back to the DRO menu when no job
                // file is set, or when a lathe needs tool setup but has no reference tool (in
                // which case a message is shown). A cut-station rotate request ("Menu.600.452")
                // loads the rotated tool when the current symbol allows rotation.
                case "Menu.600":
                case "Menu.600.452":
                case "Menu.100.104":
                    {
                        firstCutterMandrelGraphicResize = true;
                        string requestedLayout = menuLayout;
                        menuLayout = "Menu.600";
                        if (!IsLastDataFileReady)
                        {
                            menuLayout = DGS.GetDROMenu();
                        }
                        else if (DGS.IsDGSLathe)
                        {
                           if (DGS.IsToolSetupRequired() && !CuttingRefTool.IsReferenceToolAvailable())
                            {
                                menuLayout = DGS.GetDROMenu();
                                this.DisplayMessagesNow("SetupAndNoRefTool");
                            }
                        }
                        else if (DGS.IsDGSCutStation && requestedLayout == "Menu.600.452" && BladeOrCutterSymbol != null && BladeOrCutterSymbol.IsRotationAllowed)
                        {
                            LoadCutStationToolByMenu(requestedLayout);
                        }
                        break;
                    }
                // Setup menus return to themselves. Plain "Menu.200.221" returns to its ".B"
                // variant.
                case "Menu.200.221":
                case "Menu.200.221.B":
                case "Menu.200.223":
                    {
                        if (menuLayout == "Menu.200.221")
                        {
                            ReturnCommand = "Menu.200.221.B";
                        }
                        else
                        {
                            ReturnCommand = menuLayout;
                        }
                        break;
                    }
                // Offset entry commands switch between the two tool setup pages, "Menu.222" and
                // "Menu.223".
                case "Menu.223.266":
                    {
                        menuLayout = "Menu.222";
                        break;
                    }
                case "Menu.222.264":
                case "Menu.222.266":
                    {
                        menuLayout = "Menu.223";
                        break;
                    }
                // Exit goes one level up from some sub-menus, e.g. from "Menu.310" or "Menu.340"
                // to "Menu.300" and from "Menu.154" to "Menu.152". Other previous menus leave
                // "Menu.Exit" for SetCurrentMenuOrCommand, which returns to the main menu.
                case "Menu.Exit":
                    {
                        switch (PreviousCurrentMenu)
                        {
                            case "Menu.310":
                                menuLayout = "Menu.300";
                                break;
                            case "Menu.340":
                                menuLayout = "Menu.300";
                                break;
                            case "Menu.154":
                                menuLayout = "Menu.152";
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }

            // A job counts as new when no last file path is set. The file name lines are
            // refreshed, and selection defaults are reset according to whether a top-level menu
            // opened.
            DGS.NewFileFlag = IsDisplayNewFile;
            SetConsoleFileName(DGS.GetLastFilePath());
            toolMng.SelectMng.SetNewMenuDefaults(SetCurrentMenuOrCommand(ref menuLayout));
            return MenuMng.IsInCache(GetMenuCommand());
        }

        /// <summary>
        /// Drawing cache entries are keyed by GetMenuCommand, so the main menu uses "Menu.100" or
        /// "Menu.102" depending on whether a file name is set.
        /// </summary>
        public void CopyMcdToCache(MCDManager McdMng)
        {
            MenuMng.CopyMcdToCache(GetMenuCommand(), McdMng);
        }

        public void GetMcdFromCache(MCDManager McdMng)
        {
            MenuMng.GetMcdFromCache(GetMenuCommand(), McdMng);
        }

        /// <summary>
        /// Manage Gui Entry Menus: Change if required. 
        /// Load next menu.
        /// </summary>
        private bool SetCurrentMenuOrCommand(ref string menuLayout)
        {
            bool newMenu = false;
            // "clear" reaches the outgoing task manager before it is closed.
            ToggleEvent("clear");
            CurrentMenu = menuLayout;

            switch (menuLayout)
            {
                case "Menu.100":
                case "Menu.150":
                case "Menu.152":
                case "Menu.154":
                case "Menu.200":
                case "Menu.201":
                case "Menu.202":
                case "Menu.300":
                case "Menu.340":
                case "Menu.400":
                case "Menu.500":
                case "Menu.600":
                case "Menu.901":
                    {
                        newMenu = true;
                        // Any top-level menu other than the main menu counts as setup having
                        // started, which changes the build description readout.
                        if (menuLayout != "Menu.100") { WorkOrToolSetUpStarted = true; }
                        DgsToolMng.ResetToolSetup("");
                        StartNewMenu();
                        break;
                    }
                // Tool file selection from the tool menu shows "Menu.201"; StartNewMenu runs
                // first.
                case "Menu.152.154":
                case "Menu.152.154.A":
                case "Menu.152.154.B":
                    {
                        CurrentMenu = "Menu.201";
                        StartNewMenu();
                        break;
                    }
                // Returning from the new-tool screen shows the tool file list "Menu.152". Here
                // CurrentMenu changes after StartNewMenu.
                case "Menu.154.154":
                case "Menu.154.154.A":
                case "Menu.154.154.B":
                    {
                        StartNewMenu();
                        CurrentMenu = "Menu.152";
                        break;
                    }
                case "Menu.300.340":
                    {
                        CurrentMenu = "Menu.340";
                        newMenu = true;
                        break;
                    }
                // These commands all close the current task and go back to the main menu,
                // resetting the console ID base to 1000.
                case "Menu.150.282":
                case "Menu.150.154":
                case "Menu.150.154.A":
                case "Menu.150.154.B":
                case "Menu.100.107":
                case "Menu.100.109":
                case "Menu.902.285":
                case "Menu.Exit":
                    {
                        StartNewMenu();
                        LastID = 1000;
                        CurrentMenu = "Menu.100";
                        break;
                    }
                case "Menu.221":
                case "Menu.223":
                case "Menu.200.210":
                case "Menu.200.220":
                case "Menu.200.230":
                case "Menu.200.240":
                case "Menu.210":
                case "Menu.220":
                case "Menu.230":
                case "Menu.240":
                case "Menu.200.250":
                case "Menu.200.251":
                case "Menu.200.252":
                case "Menu.200.253":
                case "Menu.200.254":
                case "Menu.200.255":
                case "Menu.200.256":
                case "Menu.200.257":
                case "Menu.200.221":
                case "Menu.200.221.B":
                case "Menu.200.223":
                {
                    // Every setup command starts tool setup for the normalised three-digit menu
                    // and creates a fresh WorkSetupManager. That manager receives the
                    // setup-complete state at this moment.
                    WorkOrToolSetUpStarted = true;
                    StartNewMenu();
                    // Keeps the last three characters, ignoring a ".B" suffix, so "Menu.200.221" becomes "Menu.221" and
                    // "Menu.221" stays as it is.
                    string setupLayout = menuLayout.EndsWith(".B") ? menuLayout.Substring(0, menuLayout.Length - 2) : menuLayout;
                    CurrentMenu = "Menu." + setupLayout.Substring(setupLayout.Length - 3);
                    this.DgsToolMng.StartToolSetup(CurrentMenu);

                    currentTaskMng = new WorkSetupManager (CurrentMenu, this.ConsoleScale, _app, this.CuttingAnyTool, this.ToolSetupComplete, DGS.machineType);
                    // If the tool setup is already complete, "Setup.End" tells the new manager
                    // straight away.
                    if (this.DgsToolMng.IsToolSetupComplete)
                    {
                        ToggleEvent("Setup.End");
                    }
                    break;
                }
                // DRO menus only close the previous managers. StartConsoleMenu later supplies a
                // ToolCutDROManager.
                case "Menu.620":
                case "Menu.621":
                case "Menu.622":
                case "Menu.623":
                {
                    StartNewMenu();
                    break;
                }
                // The second tool setup page gets a WorkSetupManager without a new tool setup
                // being started.
                case "Menu.222":
                {
                    StartNewMenu();
                    currentTaskMng = new WorkSetupManager (CurrentMenu, this.ConsoleScale, _app, this.CuttingAnyTool, this.ToolSetupComplete, DGS.machineType);
                    break;
                }
                case "Menu.903":
                {
                    StartNewMenu();
                    break;
                }
                default:
                    break;
            }

            // Writes the normalised menu back to the caller, e.g. "Menu.200.221" comes back as
            // "Menu.221".
            menuLayout = CurrentMenu;
            return newMenu;
        }

        /// <summary>
        /// Start Menu Processing
        /// </summary>
        public void StartConsoleMenu(DrawAreaControl drawArea)
        {         
            // Kept for the redraw timer, which has no draw area argument.
            dac = drawArea;
            drawArea.DcmMng.DrawExtraWide = false;
            IsDrawMouseInUse = false;
            drawArea.LedShowHide(false, 1, DgsUSBMng.CommsOpen);
            
            // A timer from a previous menu is stopped and disposed. Cut, draw and trace menus
            // create a new one further down.
            if (cutRedrawTimer != null)
            {
                cutRedrawTimer.Stop();
                cutRedrawTimer.Dispose();
                cutRedrawTimer = null;
            }

            // The main menu clears any selection, resets the data folder and goes back to plain
            // file opening.
            if (CurrentMenu == "Menu.100")
            {
                this.EditMng.UnSelectAll(drawArea);
                DGS.SetBaseFolder(PgmSet.GetGeneralSettings.DataFiles);
                CurrentFileAction = "open";
            }
            
            if (CurrentMenu == "Menu.150" || CurrentMenu == "Menu.152" || CurrentMenu == "Menu.154")
            {
                // Job file list: browses the DGS job folder with job-file storage and right-click
                // managers.
                if (CurrentMenu == "Menu.150")
                {
                    currentFileFolderMng = DGS;

                    currentTaskMng = new FileStorageManagerJobFiles(CurrentMenu, drawArea.DcmMng, currentFileFolderMng);
                    currentRightClickMng = new RightClickOptionsManagerJobFiles(CurrentMenu, drawArea.DcmMng, ConsoleScale, PgmSet.GetTouchSettings.FileMenuVisible);
                }
                else if (CurrentMenu == "Menu.152")
                {
                    // Cut Tool File Selection Layer
                    currentFileFolderMng = CuttingAnyTool;

                    if (!Platform.IsAndroid)
                    {
                        currentFileFolderMng.SetUSBFolder(@"f:\");
                    }

                    currentTaskMng = new FileStorageManagerLatheTools(CurrentMenu, drawArea.DcmMng, currentFileFolderMng, 8);
                    currentRightClickMng = new RightClickOptionsManagerLatheTools(CurrentMenu, drawArea.DcmMng, ConsoleScale, _app.PgmSet.GetTouchSettings.ToolMenuVisible);
                    currentTaskMng.SetData("ImageKey", "Common.Reference-Tool-Symbol");
                    currentTaskMng.imageMng.SetImage(_app.Images.Items("dgs").GetFullCloneImage(currentTaskMng.GetData("ImageKey")), currentTaskMng.GetData("ImageKey"), false);

                    if (_app.PgmSet.GetTouchSettings.ToolMenuVisible)
                    {
                        this.BuildContextMenu(drawArea, false);
                    }

                    // A delete that was waiting for confirmation ("File.Delete.2") is re-issued to
                    // the new manager.
                    if (_app.Routing.CommandPrior == "File.Delete.2")
                    {
                        currentTaskMng.ToggleEvent(_app.Routing.Command);
                    }
                }
                else if (CurrentMenu == "Menu.154")
                {
                    // New-tool screen: gives the cutting tool a new document name if it has none,
                    // then uses the edit folder manager with its folder selection cleared.
                    string fileFullPath = this.CuttingAnyTool.GetFileNameFullPath();
                    if (string.IsNullOrEmpty(fileFullPath))
                    {
                        this.CuttingAnyTool.SetLastFilePath(this.CuttingAnyTool.NextNewDocName());
                        fileFullPath = CuttingAnyTool.GetFileNameFullPath();
                    }

                    currentFileFolderMng = DGSLatheToolEditFolderMng;
                    currentFileFolderMng.ClearLastFolderSelection();

                    currentTaskMng = new FileStorageManagerLatheNewTool (CurrentMenu, drawArea.DcmMng, currentFileFolderMng, fileFullPath, 8);
                    currentRightClickMng = new RightClickOptionsManagerLatheNewTool(CurrentMenu, drawArea.DcmMng, ConsoleScale);
                    // Insert-merge replaces the custom insert symbol with the merge file, then the
                    // action returns to plain "open".
                    if (this.CurrentFileAction == "insertmerge") {
                        ((FileStorageManagerLatheNewTool)currentTaskMng).UpdateCustomInsertSymbol(drawArea, this.CurrentMergeFilePath);
                        this.CurrentFileAction = "open";
                        this.CurrentMergeFilePath = "";
                    }
                }

                FileStorageManager mng = (FileStorageManager)currentTaskMng;
                // The storage manager is told which file is currently open so it can mark it in
                // the list.
                currentTaskMng.SetData("OpenJobFullPath", currentFileFolderMng.GetFileNameFullPath());

                LoadFilePreviewImages(drawArea, true);

                FileStorageFunctionSelections(drawArea);
            }

            // Tool setup pages light the LED, build the setup bitmaps under CurrentMenu + ".267",
            // and show the start message.
            if (CurrentMenu == "Menu.221" || CurrentMenu == "Menu.222" || CurrentMenu == "Menu.223")
            {
                drawArea.LedShowHide(true, 2, DgsUSBMng.CommsOpen);
                LoadCurrentCutterGraphics(drawArea, "SetupBitmaps", CurrentMenu + ".267", "");
                DisplayStartMessage(drawArea);
            }

            // The cut-station tool setup menus only light the LED.
            if (CurrentMenu == "Menu.250"
                    || CurrentMenu == "Menu.251"
                    || CurrentMenu == "Menu.252"
                    || CurrentMenu == "Menu.253"
                    || CurrentMenu == "Menu.254"
                    || CurrentMenu == "Menu.255"
                    || CurrentMenu == "Menu.256"
                    || CurrentMenu == "Menu.257"
                    )
            {
                drawArea.LedShowHide(true, 2, DgsUSBMng.CommsOpen);
            }

            // Any "Menu.3" menu gets the settings task manager.
            if (IsSettings())
            {
                currentTaskMng = new SettingsMeltaDexManager(CurrentMenu, drawArea.DcmMng);
            }

            // These setup menus zero the mandrel reference point and start the move readouts.
            if (CurrentMenu == "Menu.230" || CurrentMenu == "Menu.210" || CurrentMenu == "Menu.240")
            {
                drawArea.LedShowHide(true, 2, DgsUSBMng.CommsOpen);
                drawArea.SetMandrelRefPointZero("", true, true, false);
                SetConsoleReadouts("Start", "");
            }

            if (CurrentMenu == "Menu.220")
            {
                drawArea.LedShowHide(true, 2, DgsUSBMng.CommsOpen);
            }
            
            // Cut, draw and trace outside DRO mode apply or reset the work setup before their task
            // managers are built.
            if (IsCutDrawTrace() && !IsDROMode())
            {
                drawArea.LedShowHide(true, 1, DgsUSBMng.CommsOpen);
                FileMng.SetLastCommand("Menu.100.107");
                if (!_app.IsDGSValronia)
                {
                   this.SetUpWorkOrResetJob(drawArea);
                }
                
                // Cutting discards the previous symbol. When the product needs tool setup, the job
                // is first moved to the setup point (or re-set for a lathe) and the cutter is
                // reloaded and logged.
                if (IsCutActive)
                {
                    firstCutterMandrelGraphicResize = true;
                    BladeOrCutterSymbol = null;
                    if (DGS.IsToolSetupRequired())
                    {
                        JaltaRa.PointD WorkPos = new JaltaRa.PointD();
                        // Only non-lathe jobs are moved to their extents' minimum corner; a lathe
                        // move uses zero offsets.
                        if (WorkSetupResetYRequired && !DGS.IsDGSLathe)
                        {
                            WorkPos = GetWorkSetupPoint(drawArea);
                        }

                        // A lathe cut skips the save after this move. The flag is restored to true
                        // a few lines later.
                        if (DGS.IsDGSLathe && IsCutActive)
                        {
                            WorkSetupSaveJobRequired = false;
                        }

                        if (DGS.IsDGSLathe || WorkSetupResetYRequired)
                        {
                            MoveJobForSetup(drawArea, WorkPos.X, WorkPos.Y, true, WorkSetupSaveJobRequired);
                        }

                        // A lathe job is audited and rebuilt after the move, before cutting
                        // begins.
                        if (DGS.IsDGSLathe && IsCutActive)
                        {
                            drawArea.AuditJobPriorToSave(false);
                            drawArea.RebuildWorker(false, false, true, true);
                        }

                        WorkSetupResetYRequired = false;
                        WorkSetupSaveJobRequired = true;

                        LoadCurrentCutter(CurrentMenu, "");
                        LogAllTools(drawArea, CuttingAnyTool.GetFullFolderPath(), CuttingAnyTool.GetFileNameFullPath(), ("Cut-" + ((DGS.IsDGSLathe) ? "Lathe" : "CutStation")));
                    }
                    else if (DGS.IsDGSMill)
                    {
                        // A mill has no tool file, so it gets a blank symbol for its machine type.
                        BladeOrCutterSymbol = new SymbolLathe(DGS.machineType);
                    }
                    
                    currentTaskMng = new ToolCutManager(CurrentMenu, drawArea.DcmMng, BladeOrCutterSymbol);

                    // The cut manager is given the image keys matching its cutter search prefix.
                    currentTaskMng.SetArrayData(
                        _app.Images.Items("dgs").GetImagesListByPrefix(currentTaskMng.GetData("mandrel.cutter.search.key")));

                    if (BladeOrCutterSymbol != null)
                    {
                        // Lathe and cut-station jobs are shifted by the tool offset relative to
                        // the reference tool, and the graphic is marked for a resize. Other
                        // products just show the cutter.
                        if (DGS.IsDGSLathe || DGS.IsDGSCutStation)
                        {
                            this.DgsToolMng.ShiftJobByToolOffsetForCut(BladeOrCutterSymbol, CuttingRefTool, DGS.IsDGSCutStation);
                            firstCutterMandrelGraphicResize = true;
                        }
                        else
                        {
                            currentTaskMng.SetData("Hide.Cutter", false);
                        }
                    }
               
                    drawArea.RemoveAllAnnotations();

				    // A change flagged before the new manager existed is passed on to it.
				    if (dirty) { SetDirty(); }
				    SetMandrelCutterOffsetInput(LastMandrelCutterOffset);
				    drawArea.DcmMng.SetPolygonSides();

                    if (DGS.IsDGSLathe)
                    {
                        // A lathe clears any guide path one second after cutting opens.
                        drawArea.PostCommand("20.Clear.Path", 1000);
                    }
                }

                if (IsTraceActive)
                {
                    drawArea.RemoveAllAnnotations();
                    currentTaskMng = new ToolTraceManager(CurrentMenu, drawArea.DcmMng);
                    currentTaskMng.SetArrayData(_app.Images.Items("dgs").GetImagesListByPrefix(currentTaskMng.GetData("mandrel.cutter.search.key")));
                }
                else if (IsDrawActive)
                {
                    // Drawing starts in mouse mode. The alternate draw manager hides all readouts,
                    // and the standard one hides bearing and distance.
                    IsDrawMouseInUse = true;

                    currentRightClickMng = null;

                    if (_app.IsDGSValronia)
                    {
                        currentTaskMng = new ToolMCTDrawManager(CurrentMenu, drawArea.DcmMng);
					    ToggleEvent("hide.all");
                    }
                    else
                    {
                        currentTaskMng = new ToolDrawManager(CurrentMenu, drawArea.DcmMng);
                        drawArea.RemoveAllAnnotations();
                        currentTaskMng.SetData("Use.Mouse", IsDrawMouseInUse);
					    ToggleEvent("hide.brgdst");
                    }
                }
            }

            // Every new task manager gets the return command, scale, test mode, and toast
            // permission (toasts are off in DRO mode).
            if (currentTaskMng != null)
            {
                currentTaskMng.ReturnCommand = ReturnCommand;
                currentTaskMng.SetConsoleScale(ConsoleScale);
                currentTaskMng.TestMode = drawArea.DcmMng.DGSDisplay.showTestInfo;
                currentTaskMng.SetData("show.toasts", !IsDROMode());
            }

            // Cut-station tool button images are loaded for three groups of keys starting at 260,
            // 270 and 280, each with a ".10" and ".11" variant. With two standard tools the keys
            // are 260, 261, 270, 271, 280 and 281.
            if (IsCutActive && DGS.IsDGSCutStation)
            {
                int ToolCount = SymbolCutStation.GetStandardToolsSelectionCount();
                int i = 260;
                
                for (int ix = 0; ix < 3; ix++)
                {
                    for (int r = 0; r < ToolCount; r++)
                    {
                        currentTaskMng.SetBitmapData("Menu.203." + (i + r).ToString() + ".10", _app.Images.Items("dgs").GetImageObject("Menu.203." + (i + r).ToString(), 10));
                        currentTaskMng.SetBitmapData("Menu.203." + (i + r).ToString() + ".11", _app.Images.Items("dgs").GetImageObject("Menu.203." + (i + r).ToString(), 11));
                    }

                    i = i + 10;
                }
            }
            
            // Cut, draw and trace all run the status timer. Draw ("Menu.500") uses the extra-wide
            // display, and the current world centre becomes the tool start point used by the idle
            // forced move.
            if (IsCutDrawTrace())
            {
                drawArea.LedShowHide(true, 2, DgsUSBMng.CommsOpen);
                StartCutTimer();
                if (CurrentMenu == "Menu.500")
                {
                    drawArea.DcmMng.DrawExtraWide = true;
                }
				ToolStartPoint.Copy(drawArea.DcmMng.ScreenToWorldCenter());
                // Other than full cut ("Menu.600") this covers DRO, trace and draw. DRO without a
                // manager gets a ToolCutDROManager, and a lathe loads and offsets the cutter and
                // shows its short description.
                if (CurrentMenu != "Menu.600")
                {
                    if (IsDROMode() && currentTaskMng == null)
                    {
                        currentTaskMng = new ToolCutDROManager("", drawArea.DcmMng);
                    }

                    if (DGS.IsDGSLathe)
                    {
                        currentTaskMng.SetData("Show.Cutter", false);
                        LoadCurrentCutter(CurrentMenu,"");
                        drawArea.DcmMng.PanMng.SetTargetPointBackup();
                        DgsToolMng.ShiftJobByToolOffsetForCut(BladeOrCutterSymbol, CuttingRefTool, DGS.IsDGSCutStation);
                        currentTaskMng.SetData("readout.tcmd.dro", BladeOrCutterSymbol.GetDescriptionShort(_app.PgmSet.DistanceImperial));
                    }

                    if (!_app.IsDGSValronia && IsWorkSetUpRequired())
                    {
                        SetUpWorkNow(drawArea);
                    }
                }
            }

            // When no start message was shown, a cut's start attempt flag is cleared.
            if (!DisplayStartMessage(drawArea))
            {
                if (IsCutActive)
                {
                    drawArea.DcmMng.PaintMng.StartCutNowAttempted = false;
                }
            }

            // Autosave is on only while drawing. Both start times are reset, which sets up
            // IsNewMenu, and the dirty flag is cleared.
            _app.PgmSet.GetGeneralSettings.AutoSave = IsDrawActive;
            _app.LastSaveDateTime = DateTime.Now;
            saveConsoleStartTime = DateTime.Now;
            saveConsoleStartFlag = true;
            dirty = false;
        }

        /// <summary>
        /// Prefers the last folder path with its subfolder and falls back to the bare last folder
        /// when that is empty.
        /// </summary>
        public string GetLastFolderPath()
        {
            string path = currentFileFolderMng.GetLastFolderPathAndSubfolder();
            if (string.IsNullOrEmpty(path))
            {
                return currentFileFolderMng.GetLastFolder();
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// Creates the timer once with a CurrentTestReads × 1000 ms interval (3000 ms by default)
        /// and restarts it if it was stopped.
        /// </summary>
        private void StartCutTimer()
        {
            if (cutRedrawTimer == null)
            {
                cutRedrawTimer = Platform.GetTimerObject();
                cutRedrawTimer.SetInterval(CurrentTestReads * 1000);
                cutRedrawTimer.Tick += new EventHandler(cutRedrawTimer_Tick);
                cutRedrawTimer.Start();
            }
            else if (!cutRedrawTimer.IsEnabled())
            {
                cutRedrawTimer.Start();
            }
        }

        /// <summary>
        /// Returns false without a draw area. Otherwise the draw area decides whether to show the
        /// comms error.
        /// </summary>
        public bool CommsError(DrawAreaControl drawArea, bool force)
        {
            if (drawArea == null) return false;
            return drawArea.OpenConsoleCommsErrorCheck(force);
        }

        /// <summary>
        /// Status tick: at most every 10 seconds it logs comms status, raises a comms error on
        /// Android or adjusts the position feed, and shows queued balloons. It also hides the RPM
        /// readout once the deadline set after an RPM change has passed. Any exception is swallowed
        /// so the timer keeps running.
        /// </summary>
        private void cutRedrawTimer_Tick(object sender, EventArgs e)
        {          
            bool triggerToast = false;
            try
            {
                if (DateTime.Now.Ticks > lastTestTicks)
                {
                    lastTestTicks = DateTime.Now.Ticks + 100000000 ;
                   int posfeed = DgsUSBMng.LogStatusAndResetComms(CurrentPosFeed, CurrentTestReads, false, ref triggerToast);
                   if (Platform.IsAndroid &  triggerToast && _app.IsCommsErrorActive && (currentTaskMng != null))
                   {
                       currentTaskMng.SetData("Comms.Error", true);
                       CommsError(dac, true);
                   }
                   else if  (CurrentPosFeed != posfeed)
                   {
                        // The suggested feed is clamped to the allowed range. If clamping changed
                        // it, the comms start sequence is re-sent with force so the new POSFEED
                        // reaches the hardware.
                        CurrentPosFeed = DgsUSBMng.SetRangeForPosFeed(posfeed);
                        if (CurrentPosFeed != posfeed) 
                        {
                            Comms_ResetStats(dac, true);
                        }
                   }
                   ShowBalloonsFromStack(); 
                }

                // The first tick after an RPM change sets a deadline 1000000 ticks (0.1 s) ahead.
                // Because ticks are 3 s apart, the readout is hidden on the following tick.
                if ((currentTaskMng != null) && (!currentTaskMng.IsDataTrue("Hide.RPM")))
                {
                    if ((lastShowRPMTicks == 0) || currentTaskMng.IsDataTrue("Reset.RPM"))
                    {
                        lastShowRPMTicks = DateTime.Now.Ticks + 1000000;
                        currentTaskMng.SetData("Reset.RPM", false);
                    }
                    else if (DateTime.Now.Ticks > lastShowRPMTicks)
                    {
                        currentTaskMng.SetData("Hide.RPM",true);
                     }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ending a lathe cut, draw or trace undoes the job shift made for the tool offset.
        /// </summary>
        public void EndNewMenu(DrawAreaControl drawArea)
        {
            if (IsCutDrawTrace() && DGS.IsDGSLathe)
            {
                DgsToolMng.ShiftJobCutEnd();
            }
        }

        /// <summary>
        /// Saves the common settings of both managers, closes them and sets them to null, then
        /// clears the keyboard post command and the toast queue. Everything that replaces the task
        /// manager calls this first.
        /// </summary>
        private void StartNewMenu()
        {
            if (currentTaskMng != null)
            {
                currentTaskMng.SaveCommonSettings(PgmSet, true);
                currentTaskMng.Close();
            }
            currentTaskMng = null;

            if (currentRightClickMng != null)
            {
                currentRightClickMng.SaveCommonSettings(PgmSet, true);
                currentRightClickMng.Close();
            }
            currentRightClickMng = null;
            KeyboardPostCommand = "";
            errorToastStack.Clear();
        }

        /// <summary>
        /// Provide Grid to handle dgs common user entry textboxes.
        /// </summary>
        public DGSAlignment GetDGSGrid(Size displaySize)
        {
            DGSAlignment gridManager = new DGSAlignment();

            if (currentTaskMng != null)
            {
                DgsViewType type = currentTaskMng.CurrentViewType;
            }

            gridManager.CurrentAlignment = DgsGridAlignment.CentreCentre;
            gridManager.CurrentPoint.Copy(displaySize.Width / 2, displaySize.Height / 2);
            gridManager.CurrentWindow.Width = displaySize.Width;
            gridManager.CurrentWindow.Height = displaySize.Height;

            return gridManager;
        }

        /// <summary>
        /// Handle Post menu call function and return a value to be issued by console.
        /// </summary>
        public string PostOpenDocument(DrawAreaControl dac)
        {
            string retVal = null;
            if (CurrentMenu == "Menu.300")
            {
                // On the settings menu it sends INFO up to five times, about 50 ms apart, and
                // stops early once the link sets its second switch (the info timeout).
                if (BridevioMgr != null)
                {
                    BridevioMgr.Switches[0] = true;        //A) Info status toggle
                    BridevioMgr.Switches[1] = false;       //B) Info status timeout

                    int loops = 0;
                    do
                    {
                        Comms_Info_Send(dac);
                        Platform.Execute(Task.DoEvents);

                        Thread.Sleep(50);
                        loops++;

                        if (BridevioMgr.Switches[1]) { break; }
                    }
                    while (loops < 5);
                }
            }
            else if (CurrentMenu == "Menu.400")
            {
                // Trace reselects whichever mandrel visibility button matches the stored setting.
                if (dac.GetApp().PgmSet.GetToolSettings.LastToolMandrelVisible)
                {
                    retVal = "Menu.400.423";
                }
                else
                {
                    retVal = "Menu.400.419";
                }
            }
            else if (CurrentMenu == "Menu.600")
            {
                retVal = "Redraw.All.Cutter";
            }
            else if (CurrentMenu == "Menu.100" || CurrentMenu == "Menu.200" || CurrentMenu == "Menu.201" || CurrentMenu == "Menu.202")
            {
                ResetConsoleToolImages();
                this.SetLastFilePathAndFolder(this.DGS, this.CuttingAnyTool, this.CuttingRefTool);
            }

            return retVal;
        }

        /// <summary>
        /// Handle Task Dirty flag for changes.
        /// </summary>
        public bool IsDirty()
        {			
            // Cutting never reports unsaved changes. Other menus ask the task manager.
            if (IsCutActive) { return false; }
            return (currentTaskMng != null) && (currentTaskMng.IsDirty());
        }

        /// <summary>
        /// Tells the draw area whether cutting is active, then clears the start flag that IsNewMenu
        /// checks.
        /// </summary>
        public void CommandPostOpenCutDrawTrace(DrawAreaControl drawArea)
        {
            if (CurrentMenu == "Menu.600")
            {
                drawArea.SendCommandMessage("10.Cut.Active");
            }
            else
            {
                drawArea.SendCommandMessage("15.Cut.Inactive");
            }

            saveConsoleStartFlag = false;
        }

        public void ResetCutPanMode()
        {
           DistancePanned.Copy(0,0);
        }

        public void AddDistancePanned(JaltaRa.PointI delta)
        {
           DistancePanned.Offset(delta);
        }

		private void LoadCutStationTool()
		{
            LoadCutStationToolByMenu("");
	    }

        /// <summary>
        /// "Menu.600.452" picks the rotated variant of the current shape. Any other non-empty key
        /// picks the standard tool file for that key, and an empty key keeps the current file. The
        /// loaded tool's edge length halved becomes the stored cutter radius.
        /// </summary>
        private void LoadCutStationToolByMenu(string menuCommand)
        {
            if (menuCommand == "Menu.600.452")
            {
                CuttingAnyTool.SetLastFileName(SymbolCutStation.GetRotatedStandardToolFileName(BladeOrCutterSymbol.ShapeName, BladeOrCutterSymbol.RotationAllowed));
            }
            else if (!string.IsNullOrEmpty(menuCommand))
            {
                CuttingAnyTool.SetLastFileName(SymbolCutStation.GetStandardToolFileName(menuCommand, 250));
            }
						
            LoadCurrentCutter(menuCommand, "");
            _app.PgmSet.GetToolSettings.LastToolCutterRadius = BladeOrCutterSymbol.GetCutEdgeLength() / 2.0;
        }
        #endregion

        #region GeneralMarksFunctions
        /// <summary>
        /// While a work setup is open, the setup calculation is refreshed for display only before
        /// the redraw count updates.
        /// </summary>
        public void RedrawNow(DrawAreaControl drawArea)
        {
            if (currentTaskMng is WorkSetupManager)
            {
                PerformSetupCalculations(drawArea, ((WorkSetupManager)(currentTaskMng)).GetCalculationType(), true);
            }
            DgsUSBMng.UpdateRedraws();
        }

        public bool ResetDisplay()
        {
			bool retVal = false;
            if (currentTaskMng != null)
            {
                // Calls ResetDisplay until it returns false. The result is true when at least one
                // reset happened.
                while (currentTaskMng.ResetDisplay()) { retVal = true; }
            }
			return retVal;
        }
        #endregion

        #region MenuFileFunctions

        /// <summary>
        /// Handles commands while a settings menu is open. It returns false for exit commands so
        /// the caller can treat the command as unhandled.
        /// </summary>
        private bool SettingsFunction(DrawAreaControl drawArea, string command)
        {
            bool retVal = true;
            bool dgsMenuToggle = false;
            bool setCommandToTaskMng = true;
            switch (command)
            {
                case "RefreshDrawAreaAfterSetState":
                    retVal = false;
                    break;
                // Toggles between the settings menu and its "Menu.310" page.
                case "Menu.300.311":
                {
                    if (CurrentMenu == "Menu.310")
                    {
                        drawArea.PostCommand("Menu.300", true);
                    }
                    else
                    {
                        drawArea.PostCommand("Menu.310", true);
                    }
                    break;
                }
                case "After.RebuildAll":
                {
                    // After a rebuild on "Menu.310", the button for the current region is
                    // reselected, e.g. region 2 selects "Menu.310.362".
                    if (CurrentMenu == "Menu.310")
                    {
                        drawArea.ClearConsoleButtonSelections();
                        drawArea.SelectConsoleButton("Menu.310.36" + drawArea.GetApp().RegionIndex.ToString());
                        drawArea.Owner.SendCommand("RefreshDrawAreaAfterSetState");
                    }
                    retVal = false;
                    break;
                }
                case "Reset.All":
                    break;
                default:
                    {
                        // On "Menu.310" only console IDs 361 to 366 change a setting, and the page
                        // then closes after 250 ms.
                        if (CurrentMenu == "Menu.310")
                        {
                            int ix = drawArea.GetApp().RegionIndex;
                            int consolefindex = Utility.GetConsoleId(command);
                            if (consolefindex >= 361 && consolefindex <= 366)
                            {
                                drawArea.ToggleDGSSetting(command);
                                drawArea.PostCommand("File.Close", 250);
                            }
                        }
                        else if (command.StartsWith("Menu.800."))
                        {
                            dgsMenuToggle = false;
                        }
                        else if (command.StartsWith("Menu."))
                        {
                            dgsMenuToggle = true;
                            setCommandToTaskMng = drawArea.ToggleDGSSetting(command);
                        }
                        break;
                    }
            }

            if (setCommandToTaskMng && currentTaskMng != null) 
            {
                currentTaskMng.ToggleEvent(command);
            }
            // Only remove if currently selected
            if (retVal)
            {
                toolMng.ClearSelectedToolKey(command);
            }

            // A task manager that asked to close is closed and its return command posted.
            // Otherwise a settings toggle schedules a rebuild and two refreshes.
            if (currentTaskMng.CloseNow)
            {
                currentTaskMng.Close();
                drawArea.PostCommand(currentTaskMng.ReturnCommand, true);
            }
            else if (dgsMenuToggle) 
            {               
                drawArea.PostCommandRebuildDelayWithConsole();
                drawArea.PostCommand("RefreshDrawAreaAfterSetState", 150);
                drawArea.Owner.SendCommand("RefreshDrawAreaAfterSetState");
            }
            
            if (command == "Menu.Exit" || command == "Menu.Exit.Hold")
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Records the rename command and marks a rename as pending on the job files.
		/// </summary>
		public void FileSaveRenameCommand(string command)
		{
		    FileMng.SetLastCommand(command);
            this.DGS.FileRenamePending = true;
		}

        /// <summary>
        /// Renames references from oldFile to newFile in the offset tool name, the reference and
        /// cutting tools and the stored reference settings. Returns newFile only when the current
        /// job file was the one renamed (compared case-insensitively), otherwise an empty string.
        /// </summary>
        public string FileRename(string oldFile, string newFile)
        {

            FileMng.JobFile = false;
            DgsToolMng.UpdateLastOffsetToolFilename(oldFile, newFile);

            if (CuttingRefTool != null)
            {
                if (CuttingRefTool.RenameLastFilePath(oldFile, newFile))
                {
                    CuttingRefTool.SetRefToolPath(newFile);
                }

                PgmSet.GetToolSettings.SetReferenceToolSettings(CuttingRefTool);
            }

            if (CuttingAnyTool != null)
            {
                CuttingAnyTool.RenameLastFilePath(oldFile, newFile);
            }

            if (String.Compare(DGS.GetLastFilePath(), oldFile, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.SetLastDataFilePath(newFile, false);
                this.DGS.ClearLastNewFile();
                return newFile;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Renames the current job file to the text entered, but only when the file manager marks
        /// it as a job file. Unless the file was empty, the job then counts as new and its path is
        /// cleared. Returns the new name, or an empty string.
        /// </summary>
        public string FileRename(bool emptyFile)
        {
            string filename = "";
            if (FileMng.JobFile)
            {
                filename = Utility.RenameExistingFile(DGS.GetLastFilePath(), EditMng.CurrentTextEntry, null);
                SetLastDataFilePath(filename, false);
                if (!emptyFile)
                {
                    FileMng.NewFile = true;
                    DGS.SetLastFilePath("");
                }
                DGS.ClearLastNewFile();
            }

            return filename;
        }

		/// <summary>
		/// Handles commands for the file and layer storage screens. It returns false for commands
		/// that must go on to the right-click or fallback handling in ToggleSwitch, and true
		/// otherwise.
		/// </summary>
		public bool FileStorageOrLayerFunction(DrawAreaControl drawArea, string command)
		{
			if (command == "Reset.All" || command == "Start.Tool" || command == "Menu.Exit.Hold")
			{
				return false;
			}

			// Exit with the large preview showing closes the preview instead of leaving the
			// screen.
			if (command == "Menu.Exit")
			{
                if (currentTaskMng.IsDataTrue("Show.Large.Preview"))
                {
                    drawArea.PostCommandDelay("Menu.154.2672");
                    return true;
                }

				return false;
			}

            // Context clearing and rebuild notices are treated as handled without reaching the
            // task manager.
            if (command == "Reset.All" || command == "Start.Tool" || command == "Context.Clear.All" || command == "After.RebuildAll")
			{
				return true;
			}

			if (currentTaskMng != null)
			{
                bool cancelFunction = false;
                bool redrawAll = false;
                // The typed text is passed to the task manager before the command, so commands
                // such as rename can use it.
                currentTaskMng.SetData("CurrentTextEntry", EditMng.CurrentTextEntry);
                currentTaskMng.ToggleEvent(command);

                // Choosing the USB folder falls back to the local folder, with a prompt, when the
                // folder is missing or no ready drive matches the path.
                if (command == "Menu.150.166")
                {
                    bool pathMissing = !IsUSBPathValid(currentFileFolderMng.GetLastFolderPathAndSubfolder());
                    if (!currentTaskMng.IsDataTrue("folder.exists") | pathMissing)
                    {
                        drawArea.PostCommand("Menu.150.165");
                        drawArea.ShowBalloon("DGS.Insert.USB", true);
                    }
                }

                if (command == "Menu.150.152" || command == "Menu.150.153" || command == "File.Show.All" || command == "ReDraw.FileOpen")
                {
                    redrawAll = true;
                }

                // The task manager accepted a command change or a close, so the chosen folder is
                // stored and the list redrawn.
                if (currentTaskMng.SetChangeOfCommandOrClose(toolMng, command))
                {
                    FileStorageManager fsm = (FileStorageManager)currentTaskMng;
                    // Save selected folder
                    currentTaskMng.SetData("FolderPath", currentFileFolderMng.GetLastFolderPathAndSubfolder());
                    redrawAll = true;

                    if (currentTaskMng.CloseNow && (command.StartsWith("Menu") || command.StartsWith("File")))
                    {
                        currentTaskMng.Close();
                        // A new tool continues with the ".2" step of the same command.
                        if (command == "File.New.Tool")
                        {
                            drawArea.PostCommand(command + ".2", 100);
                        }
                        else
                        {
                            // Opening a merge-type file from the job list starts a new document
                            // and switches to merge mode. An existing merge or insert-merge just
                            // records the chosen file.
                            if (CurrentMenu == "Menu.150")
                            {
                                if ((CurrentFileAction == "merge") || (CurrentFileAction == "insertmerge"))
                                {
                                    CurrentMergeFilePath = currentTaskMng.GetData("FilePath");
                                }
                                // if type is of type notmerged, merge.
                                else if (CSconstants.IsFileExtensionMergeType(System.IO.Path.GetExtension(currentTaskMng.GetData("FilePath"))))
                                {
                                    CurrentFileAction = "merge";
                                    CurrentMergeFilePath = currentTaskMng.GetData("FilePath");
                                    drawArea.DocMng.NextNewDocName(true, 0);
                                    drawArea.DocMng.NewDocument(false, false);
                                    this.DGS.SetLastFilePath("null");
                                    drawArea.SetCurrentFileNameAction();
                                }
                            }

                            // Merge continues in draw, insert-merge returns to the caller, and a
                            // plain open stores the chosen file before returning.
                            if (CurrentMenu == "Menu.150" && CurrentFileAction == "merge")
                            {
                                drawArea.PostCommandDelay("Menu.500");
                            }
                            else if (CurrentMenu == "Menu.150" && CurrentFileAction == "insertmerge")
                            {
                                drawArea.PostCommandDelay(currentTaskMng.ReturnCommand);
                            }
                            else
                            {
                                this.SetLastFileUserSelection(currentTaskMng.GetData("FilePath"));
                                drawArea.PostCommandDelay(currentTaskMng.ReturnCommand);
                            }
                        }
                    }
                }
                else
                {
                    // The command did not change the task, so pending context selections are
                    // cleared from both managers and the right-click handler gets the command.
                    // "Menu.900.915" is then unselected, and other context commands stay selected
                    // unless a full redraw is due.
                    ArrayList items = currentTaskMng.GetArrayData("Context.Clear.All");
                    if (items != null)
                    {
                        toolMng.ClearSelectedToolKey(items);
                        this.currentRightClickMng.ToggleEvent("Context.Clear.All");
                        toolMng.ClearSelectedToolKey(this.currentRightClickMng.GetArrayData("Context.Clear.All"));

                        if (command == "Menu.900.915")
                        {
                            toolMng.ClearSelectedToolKey(command);
                            drawArea.SelectConsoleButton(command, false);
                        }
                        else if (!redrawAll && command.StartsWith("Menu.900"))
                        {
                            drawArea.SelectConsoleButton(command);
                        }
                    }

                    if (!RightClickFunction(drawArea, command, ref cancelFunction))
                    {
                        redrawAll = true;
                        toolMng.ClearSelectedToolKey(command);
                    }
                }

                if (currentTaskMng != null)
                {
                    if (!currentTaskMng.CloseNow)
                    {
                        // A cancelled context function is passed on. Otherwise a redraw or new
                        // folder clears the menu images and reselects the current file, and a
                        // preview request rebuilds the tool preview bitmaps.
                        if (cancelFunction)
                        {
                            currentTaskMng.ToggleEvent("CancelFunction");
                        }
                        else
                        {
                            if (redrawAll || Utility.IsTrue(currentTaskMng.GetData("NewFolder")))
                            {
                                currentTaskMng.SetData("ClearMenuImages");
                                currentTaskMng.SetData("Hide.Preview", true);

                                currentTaskMng.SetData("NewFolder", false);
                                redrawAll = true;
                                SetLastFileUserSelection(currentFileFolderMng.GetFileNameFullPath());
                            }
                            else if (currentTaskMng.IsDataTrue("Build.Preview.Bitmap"))
                            {
                                SetLastFileUserSelection(currentFileFolderMng.GetFileNameFullPath());
                                LoadCurrentCutterGraphics(drawArea, "Build.Preview.Bitmap", "", "");
                                currentTaskMng.SetData("Build.Preview.Bitmap");
                            }

                            drawArea.SelectConsoleButton(command, false);
                            // Context data from the task manager supplies the next text entry, the
                            // keyboard follow-up command and the next command to post.
                            this.EditMng.CurrentTextEntry = currentTaskMng.GetData("ContextAction01");
                            KeyboardPostCommand = currentTaskMng.GetData("ContextAction02");
                            drawArea.PostCommand(currentTaskMng.GetData("NextCommand"));
                            if (currentTaskMng.EntityRenameManager != null)
                            {
                                drawArea.PostCommandObject(currentTaskMng.EntityRenameManager);
                            }
                            if (redrawAll) { LoadFilePreviewImages(drawArea, false); }
                        }
                        FileStorageFunctionSelections(drawArea);
                        if (currentTaskMng.IsDataTrue("ReDrawAll"))
                        {
                            currentTaskMng.SetData("ReDrawAll", false);
                            drawArea.PostCommand("ReDraw.FileOpen", 100);
                        }
                    }
                }

                // Outside merges, the data path for the next new job follows the folder being
                // browsed.
                if (CurrentMenu == "Menu.150")
                {
                    string dataPath = currentFileFolderMng.GetLastFolderPathAndSubfolder();
                    if ((CurrentFileAction != "merge") && (CurrentFileAction != "insertmerge"))
                    {
                        drawArea.DocMng.SetDataFilePath(_app.PgmSet.GetGeneralSettings.DataFiles, _app.PgmSet.GetGeneralSettings.LastDirectoryKey, dataPath, _app.GetNextFileNumber(false), _app.NextNewJobFilenamePrefix);
                    }
                }

                DisplayMessagesNow("Message");
            }
            return true;
        }

        private void LoadFilePreviewImages(DrawAreaControl drawArea, bool startup)
        {
        }

        /// <summary>
        /// Syncs the console buttons with the task manager's selection data: cleared keys, the
        /// current selection, an optional full toolbar clear, and the last command and folder
        /// image.
        /// </summary>
        public void FileStorageFunctionSelections(DrawAreaControl drawArea)
        {
            if (currentTaskMng != null)
            {
                ArrayList items = currentTaskMng.GetArrayData("Selection.Clear.All");
                if (items != null)
                {
                    toolMng.ClearSelectedToolKey(items);
                }
                string npsellayer = currentTaskMng.GetData("Selection.Current");

                if (!string.IsNullOrEmpty(npsellayer))
                {
                    long keyLayer = drawArea.LayerMng.SelectConsoleButtonEntity(npsellayer, true);
                    toolMng.AddSelectedTool(keyLayer, npsellayer);
                }

                if (currentTaskMng.IsDataTrue("ClearToolBar"))
                {
                    drawArea.ToolMng.ClearAllToolKeys();
                    ArrayList rightClickItems = currentRightClickMng.GetArrayData("BuildMenu");
                    // Clearing the toolbar also unselects every right-click menu item.
                    if ((rightClickItems != null) && (rightClickItems.Count > 0))
                    {
                        foreach (ConsoleMenuItem cmi in rightClickItems) { cmi.Selected = false; }
                    }
                    currentTaskMng.SetData("ClearToolBar", false);
                }

                {
                    // The last command's button is always reselected after the other selection
                    // updates.
                    long keyLayer = drawArea.LayerMng.SelectConsoleButtonEntity(currentTaskMng.LastCommand, true);
                    toolMng.AddSelectedTool(keyLayer, currentTaskMng.LastCommand);
                    drawArea.SelectConsoleButton(currentTaskMng.GetData("LastFolderImageKey"));
                }
            }
        }
        #endregion

        #region Setup
        /// <summary>
        /// Returns the offset that moves the job's minimum extents corner to the origin, e.g. a
        /// minimum of (2,-3) gives (-2,3). A lathe keeps Y at 0.
        /// </summary>
        private JaltaRa.PointD GetWorkSetupPoint(DrawAreaControl drawArea)
        {
            JaltaRa.PointD maxpnt = new JaltaRa.PointD();
            JaltaRa.PointD minpnt = new JaltaRa.PointD();
            drawArea.MCDMng.GetLineWorkExtents(maxpnt, minpnt);

            double offset01 = (maxpnt.X + minpnt.X)/2;
            double offset02 = (maxpnt.Y + minpnt.Y)/2;
            JaltaRa.PointD save = new JaltaRa.PointD(minpnt.X * -1, minpnt.Y * -1);

            if (DGS.IsDGSLathe)
            {
                save.Y = 0;
            }

            return (save);
        }

        protected bool IsWorkSetUpRequired()
        {
           // A work setup is pending only for non-lathe products that have a setup point and an
           // alignment other than None.
           return (!DGS.IsDGSLathe && (IsWorkSetupPointAvailable) && (workSetupAlignType != SetupDataBase.VertexToAlign.None));
        }

        /// <summary>
        /// Applies a pending work setup. Otherwise, with comms in use and not on the alternate
        /// product, it resets the setup point.
        /// </summary>
        protected void SetUpWorkOrResetJob(DrawAreaControl drawArea)
        {
            if (IsWorkSetUpRequired())
            {
                SetUpWorkNow(drawArea);
            }
            else if (!_app.IsDGSValronia && (_app.IsUsingComms))
            {
                drawArea.DrawingMng.DgsResetSetupPoint(drawArea);
            }
        }

        /// <summary>
        /// Applies the work setup point. When cutting it first moves the job so the chosen part of
        /// its extents reaches the origin, then moves the view target by the difference between the
        /// setup point and the stored centre. The setup is then consumed and the configuration
        /// saved after 50 ms.
        /// </summary>
        protected void SetUpWorkNow(DrawAreaControl drawArea)
        {
            parent.ShowBalloon("DGS.Android.Work.Setup.Now");            
            JaltaRa.PointD maxpntCut = new JaltaRa.PointD();
            JaltaRa.PointD minpntCut = new JaltaRa.PointD();
            double offset01 = 0;
            double offset02 = 0;
            
            if (IsCutActive)
            {
                drawArea.MCDMng.GetLineWorkExtents(maxpntCut, minpntCut);
                offset01 = (maxpntCut.X + minpntCut.X)/2;
                offset02 = (maxpntCut.Y + minpntCut.Y)/2;
            }
            
           // Difference between the current mandrel target and the centre recorded when the setup
           // was calculated.
           double diffX = drawArea.DcmMng.PanMng.MandrelTargetPoint.X - this.CenterPointForWorkSetupPoint.X;
           double diffY = drawArea.DcmMng.PanMng.MandrelTargetPoint.Y - this.CenterPointForWorkSetupPoint.Y;
           JaltaRa.PointD diff = new JaltaRa.PointD(diffX,diffY);
           
            diff.Vector(this.WorkSetupPoint);

            SaveAsSuffix = "";
            // A non-zero rotation gives a save-name suffix from the converted angle, e.g. 12.5
            // gives "_R012.5000". Any suffix also stops MoveJobForSetup from saving the job.
            if (!SurveyMaths.iszero(WorkSetupRotation))
            {
                double value = SurveyMaths.dmsdg(WorkSetupRotation);
                int valuei = (int)value;
                SaveAsSuffix = string.Format("_R{0:000}.{1:0000}",
                    valuei,
                    (value - valuei) * 10000);
            }

            if (IsCutActive)
            {
                // Each alignment picks X and Y from the maximum or minimum extents or their
                // midpoint. For example, extents (0,0) to (10,4) with CentreCentre move the job by
                // (-5,-2).
                if (workSetupAlignType == SetupDataBase.VertexToAlign.BottomLeft)
                {
                    MoveJobForSetup(drawArea, -maxpntCut.X, -maxpntCut.Y);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.BottomRight)
                {
                    MoveJobForSetup(drawArea, -minpntCut.X, -maxpntCut.Y);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.TopLeft)
                {
                    MoveJobForSetup(drawArea, -maxpntCut.X, -minpntCut.Y);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.TopRight)
                {
                    MoveJobForSetup(drawArea, -minpntCut.X, -minpntCut.Y);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.CentreCentre)
                {
                    MoveJobForSetup(drawArea, -offset01, -offset02);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.CentreLeft)
                {
                    MoveJobForSetup(drawArea, -maxpntCut.X, -offset02);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.CentreRight)
                {
                    MoveJobForSetup(drawArea, -minpntCut.X, -offset02);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.TopCentre)
                {
                    MoveJobForSetup(drawArea, -offset01, -minpntCut.Y);
                }
                else if (workSetupAlignType == SetupDataBase.VertexToAlign.BottomCentre)
                {
                    MoveJobForSetup(drawArea, -offset01, -maxpntCut.Y);
                }

                // The alignment is used once per cut start.
                workSetupAlignType = SetupDataBase.VertexToAlign.None;
            }

            drawArea.DcmMng.ResetMandrelReferencePoint(true, true);
            drawArea.DcmMng.SetMandrelTargetPointRelative(diff.X, diff.Y, 0, 1);
            IsWorkSetupPointAvailable = false;
            WorkSetupRotation = 0;
            drawArea.PostCommand("Save.Config", 50);
        }

		/// <summary>
		/// Handles commands while a WorkSetupManager is active. It records setup points, finishes
		/// tool setup, steps back on exit, and posts the return command once the setup is complete.
		/// </summary>
		public void WorkOrToolSetUpFunction(DrawAreaControl drawArea, string command)
		{
            ConsoleMenuEvent lastEvent = null;

            // Context and "Menu.800" commands neither add setup events nor refresh the view.
            bool callstepback = command.StartsWith("Menu.800") || command.StartsWith("Context");
            bool returnValue = true;
            bool postCommandAfterSteps = false;
            switch (command)
            {
                // Notices and redraw commands are ignored here.
                case "After.RebuildAll":
                case "Reset.All":
                case "30.Reset.Or.Redraw":
                case "Start.Tool":
                case "SetFullScreen":
                    return;
                // "Setup done" finishes the tool setup. A cut station saves the new offsets for
                // every rotated variant unless the menu was "Menu.250", and a lathe propagates a
                // valid reference offset to all tools and stores the current tool as both chosen
                // tools.
                case "Menu.220.285":
                    if (DgsToolMng.IsToolSetup)
                    {
                        this.parent.ShowBalloon("DGS.Android.Tool.Setup.Now");
                        bool unchanged;
                        if (DGS.IsDGSCutStation)
                        {
                            unchanged = (CurrentMenu == "Menu.250");
                            DGS.SetupRequiredNow = !unchanged;
                            if (!unchanged)
                            {
                                LoadCutStationToolByMenu(CurrentMenu);
                                CuttingAnyTool.SetLastFilePath(BladeOrCutterSymbol.GetFileNameFullPath());
                                SetLastFilePathAndFolder(DGS, CuttingAnyTool, CuttingRefTool);
                                currentTaskMng.AddEvent(command, drawArea.DcmMng.PanMng.MandrelTargetPoint);
                                SaveCurrentCutterGroup("setup", currentTaskMng.GetArrayData("SetupPoints"), PgmSet.GetToolSettings.LastDGSSawLength, PgmSet.GetToolSettings.LastDGSSawWidth, 0);
                            }
                            LogAllTools(drawArea, CuttingAnyTool.GetFullFolderPath(), CuttingAnyTool.GetFileNameFullPath(), "Setup");
                        }

                        string lastRefToolPath = this.DgsToolMng.LastSetupPath;
                        bool isReference = BladeOrCutterSymbol != null ? BladeOrCutterSymbol.IsReference : false;
                        // EndToolSetup reports whether the Y axis was reset. Only then are the
                        // other lathe tools updated from a valid reference.
                        bool resetY = this.DgsToolMng.EndToolSetup(false, isReference);
                        if (DGS.IsDGSLathe)
                        {
                            if (resetY && BladeOrCutterSymbol.IsReference && BladeOrCutterSymbol.IsValidOffset)
                            {
                                Utility.UpdateAllLatheReferenceTools(Path.GetDirectoryName(lastRefToolPath), lastRefToolPath, true);
                                this.DgsToolMng.SetLastOffsetToolFilename(lastRefToolPath, true);
                            }
                            if (BladeOrCutterSymbol.IsValidOffset)
                            {
                                LogAllTools(drawArea, Path.GetDirectoryName(lastRefToolPath), lastRefToolPath, "Setup");
                            }
                            CuttingAnyTool.Copy(CuttingCurrentTool);
                            CuttingAnyTool.IsToolChosen = true;
                            CuttingRefTool.IsToolChosen = true;

                            PgmSet.GetToolSettings.LastDGSToolFolder = CuttingCurrentTool.GetLastFolder();
                            PgmSet.GetToolSettings.LastDGSToolFolderPath = CuttingCurrentTool.GetLastFolderPathAndSubfolder();
                            CuttingRefTool.SetLastToolOffsetPoint(this.DgsToolMng.GetLastToolOffsetPoint());
                            PgmSet.GetToolSettings.SetReferenceToolSettings(CuttingRefTool);
                            this.DgsToolMng.ResetRefToolUsed();
                        }
					    postCommandAfterSteps = true;
                    }
                    // The done command is also recorded as an event so the manager can complete,
                    // and afterwards the flow returns to the product's setup menu.
                    currentTaskMng.AddEvent(command, drawArea.DcmMng.PanMng.MandrelTargetPoint);
                    toolMng.ClearSelectedToolKey(command);

                    callstepback = true;
                    ReturnCommand = DGS.GetSetupMenu();
				    break;
                case "Menu.Exit":
                case "Close.Event":
                case "Menu.230.283":
                    // Exit steps back one event. If tool setup was running and an event was
                    // removed, the setup is cancelled. The task then closes and returns to the
                    // setup menu without calculating.
                    lastEvent = ((WorkSetupManager)currentTaskMng).StepBack();
                    if (DgsToolMng.IsToolSetup && lastEvent != null)
                    {
                        DgsToolMng.EndToolSetup(true, false);
                    }
                    drawArea.ClearSelectedToolKey(command);
                    ReturnCommand = DGS.GetSetupMenu();
                    currentTaskMng.CloseNow = true;
                    returnValue = false;
                    break;
                case "Menu.210.277":
                case "Menu.210.284":
                case "Menu.210.235":
                    // "Menu.210.235" is handled as "Menu.210.277".
                    if (command == "Menu.210.235")
                    {
                        currentTaskMng.ToggleEvent("Menu.210.277");
                    }
                    else
                    {
                        currentTaskMng.ToggleEvent(command);
                    }
                    break;
                case "Menu.230.260":
                case "Menu.230.261":
                case "Menu.220.286":
                    currentTaskMng.ToggleEvent(command);
                    break;
                default:
                    if (!callstepback)
                    {
                        // Any other command becomes a setup event at the current mandrel target.
                        lastEvent = currentTaskMng.AddEvent(command, drawArea.DcmMng.PanMng.MandrelTargetPoint);
                        drawArea.ClearSelectedToolKey(command);
                    }
                    break;
            }

            // An unfinished setup that needs a redraw refreshes the console at once.
            if (currentTaskMng.IsConsoleRedrawRequired && !currentTaskMng.IsComplete)
            {
                drawArea.ReDrawAllConsole();
            }

            // A complete, non-empty setup is calculated, except when exiting. Without an error,
            // the current target becomes the centre for the setup point; with an error, nothing is
            // posted.
            if (currentTaskMng.IsComplete)
            {
                if (!currentTaskMng.IsEmpty)
                {
                    if (returnValue)
                    {
                        ReturnCommand = PerformSetupCalculations(drawArea, ControlManagerConsole.WorkSetupCalculationType.SetupPoint, false);
                        if (!currentTaskMng.IsError)
                        {
                            CenterPointForWorkSetupPoint.Copy(drawArea.DcmMng.PanMng.MandrelTargetPoint);
                        }
                        else
                        {
                            ReturnCommand = "";
                        }
                    }
                    else
                    {
                        currentTaskMng.DisplayThanks = false;
                    }
                    currentTaskMng.ClearError();
                }
                else
                {
                    currentTaskMng.DisplayThanks = false;
                }

                if (currentTaskMng.DisplayThanks) { drawArea.ReDrawAllConsole(); }

                // The return command waits 2000 ms when a thank-you is shown, otherwise it is
                // posted at once.
                drawArea.PostCommand(ReturnCommand, (currentTaskMng.DisplayThanks) ? 2000 : 0);
                postCommandAfterSteps = true;
            }
            else
            {
                // Unfinished setups recalculate for display only and show any pending message.
                if (currentTaskMng is WorkSetupManager)
                {
                    PerformSetupCalculations(drawArea, ((WorkSetupManager)(currentTaskMng)).GetCalculationType(), true);
                }
                
                if (!callstepback)
                {
                    drawArea.ViewRefresh();
                    DisplayMessagesNow("Message");
                }
            }

            // Finishing or completing a setup saves the configuration after 50 ms.
            if (postCommandAfterSteps)
            {
                drawArea.PostCommand("Save.Config", 50);
            }
		}
        

        /// <summary>
        /// Writes the tool data for a folder to the tool log, tagged with the log type and file
        /// name.
        /// </summary>
        public void LogAllTools(DrawAreaControl drawArea, string folder, string file, string logType)
        {
           ToolLog.WriteLinesToolLogOnly(logType, Path.GetFileName(file), Utility.GetToolsLogData(folder, DGS.IsDGSLathe));
        }

        /// <summary>
        /// Marks a centre-aligned work setup with no rotation as pending. It is applied the next
        /// time cut, draw or trace opens.
        /// </summary>
        public void SetWorkSetupPoint(JaltaRa.PointD pnt)
        {
            WorkSetupPoint.Copy(pnt);
            IsWorkSetupPointAvailable = true;
            WorkSetupRotation = 0;
            this.workSetupAlignType = SetupDataBase.VertexToAlign.CentreCentre;
        }

        /// <summary>
        /// Runs a setup calculation. SetupPoint fixes or previews the setup point and returns the
        /// menu to go to: "Menu.100" by default, or the previous draw, trace or cut menu (which
        /// also cancels alignment). LastBearing only updates the bearing readout.
        /// </summary>
        private string PerformSetupCalculations(DrawAreaControl drawArea, ControlManagerConsole.WorkSetupCalculationType setupType, bool infoOnly)
        {
            string retunCmd = "Menu.100";
            bool setupPointAvailable = false;
            if (setupType == ControlManagerConsole.WorkSetupCalculationType.SetupPoint)
            {
                // Only a final calculation replaces the setup point with the current target. A
                // preview reuses the stored point.
                if (!infoOnly) { WorkSetupPoint.Copy(drawArea.DcmMng.PanMng.MandrelTargetPoint); }
                setupPointAvailable = ((WorkSetupManager)(currentTaskMng)).SetCalculatedPoint
                        (WorkSetupPoint, DGS.setupTolerance, ref WorkSetupRotation, ref workSetupAlignType, !infoOnly);

                if (PreviousCurrentMenu == "Menu.400"
                    || PreviousCurrentMenu == "Menu.500"
                    || PreviousCurrentMenu == "Menu.600")
                {
                    this.workSetupAlignType = SetupDataBase.VertexToAlign.None;
                    retunCmd = PreviousCurrentMenu;
                }

                // Errors, previews and test mode show the task manager's error text, if there is
                // any.
                if (currentTaskMng.IsError | infoOnly || currentTaskMng.TestMode)
                {
                    DisplayMessagesNow("CurrentTaskError");
                }

                IsWorkSetupPointAvailable = setupPointAvailable;
            }
            else if (setupType == ControlManagerConsole.WorkSetupCalculationType.LastBearing)
            {
                // The bearing runs from the second-last to the last recorded point. With a single
                // point it runs from the current target to that point, and with none it is
                // unchanged.
                ArrayList points = currentTaskMng.GetArrayData("SetupPoints");
                if (points.Count > 1)
                {
                    JaltaRa.PointD pnt1 = (JaltaRa.PointD)points[points.Count - 1];
                    JaltaRa.PointD pnt2 = (JaltaRa.PointD)points[points.Count - 2];
                    DGSReadoutQB = SurveyMaths.bearing(pnt2, pnt1);
                }
                else if (points.Count == 1)
                {
                    JaltaRa.PointD pnt1 = (JaltaRa.PointD)points[points.Count - 1];
                    JaltaRa.PointD pnt2 = new JaltaRa.PointD(drawArea.DcmMng.PanMng.MandrelTargetPoint);
                    DGSReadoutQB = SurveyMaths.bearing(pnt2, pnt1);
                }
            }

            return retunCmd;
        }
        
        /// <summary>
        /// Adjusts the tool wear readout for one axis and shifts the job to match. A change is
        /// ignored when it would make the readout's magnitude both larger and above 2.2, e.g. 2.0
        /// plus 0.3 is ignored but 2.0 minus 0.3 is applied.
        /// </summary>
        public void ShiftJobForToolWear(DrawAreaControl drawArea, double shift, Symbols.Axis axis)
        {

            shift = this.BladeOrCutterSymbol.GetToolSignedWearShift(shift, (Symbols.LatheAxis)axis);
            if (axis == Symbols.Axis.X_Axis)
            {
                if ((Math.Abs(DGSReadoutQDX + shift) > Math.Abs(DGSReadoutQDX)) && (Math.Abs(DGSReadoutQDX + shift) > 2.2)){ return; }
                DGSReadoutQDX += shift;
                shift = this.BladeOrCutterSymbol.GetJobSignedWearShift(shift, (Symbols.LatheAxis)axis);
                ShiftJobForToolWear(drawArea, shift, 0.0);
            }
            else
            {
                if ((Math.Abs(DGSReadoutQDY + shift) > Math.Abs(DGSReadoutQDY)) && (Math.Abs(DGSReadoutQDY + shift) > 2.2)){ return; }
                DGSReadoutQDY += shift;
                shift = this.BladeOrCutterSymbol.GetJobSignedWearShift(shift, (Symbols.LatheAxis)axis);
                ShiftJobForToolWear(drawArea, 0.0, shift);
            }
        }

        /// <summary>
        /// Rejects a fine offset the symbol says is invalid. Otherwise it updates the symbol and
        /// the job offsets, pans the job extents by (-east, north), and saves the cutter.
        /// </summary>
        private void ShiftJobForToolWear(DrawAreaControl drawArea, double east, double north)
        {
            if (!this.BladeOrCutterSymbol.IsFineOffsetValid(east, north))
            {
                drawArea.ShowBalloon("DGS.FineOffset.Change");
                return;
            }

            this.BladeOrCutterSymbol.UpdateFineOffset(east, north);
            this.DgsToolMng.ShiftJobForToolWear(east, north);

            drawArea.MCDMng.JobExtents.PanShiftScreenbyVector(east*-1, north);
            drawArea.DcmMng.SetMinMax(drawArea.MCDMng.JobExtents);
            this.SaveCurrentCutter(false, Symbols.LatheAxis.X_Z_Length);
        }

		/// <summary>
		/// Moves along one axis only, always resetting Z.
		/// </summary>
		public void MoveJobForSetup(DrawAreaControl drawArea, double shift, Symbols.Axis axis, bool saveNow)
		{
			if (axis == Symbols.Axis.X_Axis)
			{
				MoveJobForSetup(drawArea, shift, 0, true, saveNow);
			}
			else
			{
				MoveJobForSetup(drawArea, 0, shift, true, saveNow);
			}
        }

		/// <summary>
		/// Full move with Z reset and a save.
		/// </summary>
		public void MoveJobForSetup(DrawAreaControl drawArea, double east, double north)
		{
			MoveJobForSetup(drawArea, east, north, true, true);
		}

		/// <summary>
		/// Moves all entities by (east, north) under one undo step, optionally resets Z and the
		/// setup point, applies any setup rotation, and for a lathe mirrors the job about the X
		/// axis. It then saves and restores the view. It returns early for a zero move without
		/// rotation, except on a lathe.
		/// </summary>
		public void MoveJobForSetup(DrawAreaControl drawArea, double east, double north, bool resetJZ, bool saveNow)
		{
			if (SurveyMaths.iszero(east) && SurveyMaths.iszero(north) && SurveyMaths.iszero(this.WorkSetupRotation) && (!this.DGS.IsDGSLathe))
			{
				return;
			}

			using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Move.Drawing.Setup"))
			{
				// Collects the IDs of moved entities so related entities can be updated.
				SortedList ids = new SortedList(16);
                drawArea.LayerMng.MoveAllEntities(ids,false, east, north, 0, false, false);
				drawArea.UpdateRelatedEntities(ids);

				// Do not reset Z (job extents) if work setup is being called in ATC mode. 
				// Will clear already set depth (Z) value.

				if (resetJZ)
				{
					drawArea.DrawingMng.ResetSetupPoint(drawArea, false, true);
				}

				// The rotation is applied to everything selected between two rebuilds, so related
				// entities are current before and after the transform.
				if (!SurveyMaths.iszero(this.WorkSetupRotation))
				{
					drawArea.CommandRebuild("none", false, false, false, true);

					drawArea.LayerMng.SelectAll();
					MatrixManager matrix = Platform.GetMatrixManager(0, 0, this.WorkSetupRotation, true);
					ids.Clear(); 
                    drawArea.LayerMng.TransformSelectedObjects(matrix, ids, drawArea.DocMng.GetValidFullFileName());
					drawArea.UpdateRelatedEntities(ids);
					drawArea.CommandRebuild("none", false, false, false, true);
				}

				// Lathe jobs are mirrored across a horizontal line from -10000 to 10000 using the
				// join-any code, unless the move-menus tool is active. A rebuild is scheduled only
				// after the console has finished opening.
				if (this.DGS.IsDGSLathe)
				{
					if (resetJZ)
					{
						drawArea.ResetReferenceLine(east, north);
					}
					Tool thisTool = drawArea.ToolGetActive();
					drawArea.LayerMng.UpdateExtents(false, false);
					if (thisTool.GetType() != typeof(ToolDGSMoveMenus))
					{
						drawArea.LayerMng.SelectAll();
						
						JaltaRa.PointD start = new JaltaRa.PointD(-10000, 0);
						JaltaRa.PointD end   = new JaltaRa.PointD(10000, 0);
						NewEntityBase ne = thisTool.GetPointEntryData(drawArea, new string[] {""});
                        ne.DefaultCode = MC_Constants.DGS_CODE_JOIN_ANY;
						thisTool.CreateMirrorEntities(drawArea, true, false, true, start , end ,ne);
						drawArea.LayerMng.UnSelectAll(true);

						if (!IsConsoleOpenInProgress)
						{
							drawArea.PostCommandRebuildDelay();
						}
					}
				}

				SetDirty();		// Entities have changed.

				UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
			}

			// A rotated setup, which has a suffix, is not saved over the job.
			if (saveNow && string.IsNullOrEmpty(this.SaveAsSuffix))
			{
				drawArea.SaveConsoleFile(true, false);
			}

			// Move the screen back the required movement as it was moved with entities.
			drawArea.MCDMng.JobExtents.PanShiftScreenbyVector(east, north);
			drawArea.DcmMng.SetMinMax(drawArea.MCDMng.JobExtents);
		}

        #endregion
        #region Toggle
        /// <summary>
        /// Convenience overload with no draw area. Draw-area-only steps such as button selection
        /// and click-lock posting are skipped.
        /// </summary>
        public bool ToggleEvent(string id)
        {
            return ToggleEvent(null, id);
        }

        /// <summary>
        /// Passes an event id to both managers after handling events the session tracks itself.
        /// Returns true when either manager handled it.
        /// </summary>
        public bool ToggleEvent(DrawAreaControl drawArea, string id)
        {
            bool retval = false;
            bool dgsMenuExists = false;

            // Serial and auto events are too frequent to log.
            if (id != "Serial" && !id.Contains("serial") && !id.Contains(".Auto"))
            {
                _app.PgmSet.ConsoleMng.WriteLineAlways("ToggleEvent: " + id);
            }

            _app.PgmSet.ThrowException();
            SelectConsoleButtons(drawArea, id);

            // Serial activity drives the idle redraw logic. Outside active cutting, or while
            // opening or in DRO mode, it returns false at once.
            if (id == "serial.idle" || id == "Serial")
            {
                IfCutIsIdleRedrawNow(drawArea);
                if (!IsCutActive || currentTaskMng == null || IsConsoleOpenInProgress || IsDROMode())
                {
                    return false;
                }

                // When enabled, cut statistics are shown and queued.
                if (App.AppManager.IsCutStatsShowEnabled && Utility.IsTrue(currentTaskMng.GetData("is.cut.stats")))
                {
                    ShowBalloonAndStoreMessage(currentTaskMng.GetData("cut.stats"));
                }
            }
            else if (id == "ClearSelectedContextItems")
            {
                toolMng.ClearAllToolKeys();
            }
            else if (id == "CancelFunction")
            {
            }
            else if (id == "RebuildAll")
            {
                // Counts rebuilds, and during cutting re-arms the idle counter from zero.
                if (drawArea != null)
                {                    
                    RebuildAllCount += 1;
                        
                    if (IsCutActive)
                    {
                        idleCounterActive = true;
                        idleCount = 0;
                    }
                }
            }
            else if (id == "After.RebuildAll" && drawArea != null)
            {
                RebuildAllCount += 1;
                ToggleSwitch(drawArea, id);
                SelectConsoleButtons(drawArea, id);
            }

            if (currentTaskMng != null)
            {
                retval = currentTaskMng.ToggleEvent(id);

                if (drawArea != null)
                {
                    // A click lock is released. An auto click follows 100 ms later if allowed,
                    // otherwise permission is granted after 500 ms. A "clear" lock clears the
                    // guide path.
                    if (currentTaskMng.IsDataTrue("click.lock"))
                    {
                        currentTaskMng.SetData("click.lock", false);
                        if (currentTaskMng.IsDataTrue("allow.auto.click"))
                        {
                            drawArea.PostCommand("SetGuidePathOrderOnMouseDown.Auto", 100);
                        }
                        else
                        {
                            drawArea.PostCommand("allow.auto.click", 500);
                        }
                    }
                    else if (currentTaskMng.IsDataTrue("click.lock.clear"))
                    {
                        currentTaskMng.SetData("click.lock.clear", false);
                        drawArea.PostCommand("20.Clear.Path", 20);
                    }
                }
            }

            if (currentRightClickMng != null)
            {
                dgsMenuExists = currentRightClickMng.ToggleEvent(id);
            }

            return retval || dgsMenuExists;
        }

        /// <summary>
        /// Handle non menu generated / timing functions
        /// </summary>
        public bool ToggleSwitch(DrawAreaControl drawArea, string command)
        {
            bool retval = false;
            if (command != "Serial" && !command.Contains("serial") && !command.Contains(".Auto"))
            {
                _app.PgmSet.ConsoleMng.WriteLineAlways("TS: " + command);
            }
            drawArea.GetApp().PgmSet.ThrowException();

            // These are performed prior to the sub task manager
            switch (command)
            {
                // The console has finished opening, which enables idle redraws and zoom saving.
                case "DGS.Open.End":
                    IsConsoleOpenInProgress = false;
                    return false;

                case "allow.auto.click":
                    if (currentTaskMng == null) { break; }
                    currentTaskMng.SetData("allow.auto.click", true);
                    break;

                case "After.RebuildAll":
                    drawArea.MouseRefreshRequired = true;
                    break;

                // Restarts the idle count and reports the command as handled.
                case "clear.serial.idle":
                    idleCount = 0;
                    idleCounterActive = true;
                    return true;
                
                // A forced move outside cutting is reported as handled without doing anything.
                case "Cut.Force.Move":
                    if (!IsCutActive) { return true; }
                    idleCounterActive = true;
                    break;
            }

            if (currentTaskMng != null)
            {
                if (currentTaskMng is FileStorageManager)
                {
                    // File screens do not handle "Menu.800" commands, so those go on to the
                    // fallback handling.
                    if (!command.StartsWith("Menu.800")) { retval = FileStorageOrLayerFunction(drawArea, command); }
                }
                else if (currentTaskMng is WorkSetupManager)
                {
                    WorkOrToolSetUpFunction(drawArea, command);
                    retval = true;
                }
                else if (currentTaskMng is SettingsMeltaDexManager)
                {
                    retval = SettingsFunction(drawArea, command);
                }
                else if (currentTaskMng is ToolCutManager)
                {
                    switch (command)
                    {
                        // Clearing the path is left to the fallback handling.
                        case "20.Clear.Path":
                            retval = false;
                            break;

                        case "After.RebuildAll":
                            if (IsCutActive)
                            {
                                // During cutting, a rebuild runs the status tick at once to redraw
                                // the machine panel.
                                cutRedrawTimer_Tick(this, new EventArgs());   //Redraw machine panel here
                            }

                            retval = true;
                            break;
                        // "Setup done" from cut, trace or draw reopens that mode.
                        case "Menu.220.285":
                            {
                                drawArea.PostCommand("Menu.600");
                                retval = true;
                                break;
                            }
                        case "Close.Event":
                            {
                                EndNewMenu(drawArea);
                                retval = true;
                                break;
                            }
                    }
                }
                else if (currentTaskMng is ToolTraceManager)
                {
                    switch (command)
                    {
                        case "Menu.220.285":
                            {
                                drawArea.PostCommand("Menu.400");
                                retval = true;
                                break;
                            }
                        case "Close.Event":
                            {
                                EndNewMenu(drawArea);
                                retval = true;
                                break;
                            }
                        case "Start.Tool":
                            retval = true;
                            break;
                    }
                }
                else if (currentTaskMng is ToolDrawManager)
                {
                    switch (command)
                    {
                        case "Menu.220.285":
                            {
                                drawArea.PostCommand("Menu.500");
                                retval = true;
                                break;
                            }
                        case "Close.Event":
                            {
                                EndNewMenu(drawArea);
                                retval = true;
                                break;
                            }
                    }
                }
            }

            // Unhandled commands go to the right-click manager. If it does not take them, their
            // button is unselected, and a few commands get extra handling: debug log, menu end,
            // cut-station tool load with a cut reopen, and context clear.
            if (!retval)
            {
                bool cancelFunction = false;
                if (!RightClickFunction(drawArea, command, ref cancelFunction))
                {
                    toolMng.ClearSelectedToolKey(command);
                }

                if (command == "Menu.600.428")
                {
                    this.Comms_Debug(command, "");
                }
                else if (command == "Close.Event")
                {
                    EndNewMenu(drawArea);
                }
                else if (IsCutStationTool(command))
                {
                    LoadCutStationToolByMenu(command);
                    drawArea.PostCommand("Menu.100.104");
                }
                else if (command == "Context.Clear.All")
                {
                    drawArea.PostCommandReDrawAllConsoleDelay();
                    drawArea.MouseRefreshRequired = true;
                }
            }

            // Clears the start flag whenever IsNewMenu is false, i.e. within the first second
            // after StartConsoleMenu.
            if (this.saveConsoleStartFlag && !IsNewMenu) { this.saveConsoleStartFlag = false; }

            if (drawArea.DcmMng.PaintMng.IsAnyPauseActive)
            {
                drawArea.SetRedrawAndMouseRefresh();
            }

            // Reset and rebuild notices redraw immediately while painting is paused, otherwise
            // after a delay.
            if (command == "30.Reset.Or.Redraw" || command == "After.RebuildAll")
            {
                if (drawArea.DcmMng.PaintMng.IsAnyPauseActive)
                {
                    drawArea.SetRedrawAndMouseRefresh();
                }
                else
                {
                    drawArea.PostCommandReDrawAllConsoleDelay();
                }
            }

            return retval;
        }
        
        /// <summary>
        /// Runs on each idle serial event during cutting. The first event after the counter is
        /// disarmed only re-arms it, then the 2nd, 5th and 10th counted events check whether the
        /// cut panel needs a redraw or a forced move. The count wraps after 50.
        /// </summary>
        private void IfCutIsIdleRedrawNow(DrawAreaControl drawArea)
        {
            if (!IsCutActive
            || currentTaskMng == null
            || IsConsoleOpenInProgress
            || IsDROMode())
            {
                return;
            }

           if (!idleCounterActive)
           {
                idleCounterActive = true;
                return;
           }

           idleCount += 1;
           if (idleCount == 5 || idleCount == 10 || idleCount == 2)
           {
                // A pending cut start test triggers a redraw and restarts both counters.
                if (drawArea.DcmMng.PaintMng.IsStartCutTest())
                {
                    drawArea.PostCommandReDrawAllMouseMove(100);
                    RebuildAllCount = 0;
                    idleCount = 0;
                }
                else if (drawArea.DcmMng.PaintMng.IsConsoleDrawRequired || !drawArea.DcmMng.PaintMng.IsCutPanelDrawn)
                {
                    if (drawArea.DcmMng.PaintMng.IsConsoleDrawRequired || !drawArea.LayerMng.IsVisible("Menu.600.428"))
                    {
                        // After more than five attempts the start attempt flag is cleared and the
                        // count is set to -100, so about a hundred more events pass before it can
                        // trigger again.
                        if (RebuildAllCount > 5)
                        {
                            drawArea.DcmMng.PaintMng.StartCutNowAttempted = false;
                            RebuildAllCount = -100;
                        }
                        else
                        {
                            RebuildAllCount += 1;
                        }
                    }
                }
                else if (!currentTaskMng.IsDataTrue("Cut.Force.Move"))
                {
                    currentTaskMng.SetData("Cut.Force.Move", true);
                    if (SurveyMaths.iszero(ToolStartPoint.Length(drawArea.DcmMng.ScreenToWorldCenter())))
                    {
                        drawArea.PostCommand("Cut.Force.Move", 100);
                    }
                }
            }
			if (idleCount > 50) { idleCount = 0; }
        }

        /// <summary>
        /// Records a change and passes "Set.Dirty" to the task manager if one exists.
        /// </summary>
        public void SetDirty()
        {
            dirty = true;
            if (currentTaskMng != null)
            {
                currentTaskMng.ToggleEvent("Set.Dirty");
            }
        }

        public bool IsRefreshRequired()
        {
            return (currentTaskMng != null) && currentTaskMng.IsDataTrue("redraw.now");
        }
        
        /// <summary>
        /// Saves the task manager's settings (the false flag differs from the true used when
        /// switching menus), then runs the full Final shutdown.
        /// </summary>
        public void SaveSettings()
        {
            if (currentTaskMng != null)
            {
                currentTaskMng.SaveCommonSettings(PgmSet, false);
            }
            Final();
        }

		public void SaveCutReadouts()
		{
			saveBrg = DGSReadoutQB;
			saveDst = DGSReadoutQD;
		}

		public void RestoreCutReadouts()
		{
			DGSReadoutQB = saveBrg;
			DGSReadoutQD = saveDst;
		}

        #endregion
        #region MarksQueries
        /// <summary>
        /// DRO menus such as "Menu.620" also start with the cut prefix "Menu.6", so IsCutActive is
        /// true for them as well.
        /// </summary>
        public bool IsDROMode() { return CurrentMenu.StartsWith("Menu.62"); }

        public bool IsSettings() { return CurrentMenu.StartsWith("Menu.3"); }
        
        /// <summary>
        /// Any of cut, draw or trace, including DRO.
        /// </summary>
        public bool IsCutDrawTrace() { return IsCutActive || IsDrawActive || IsTraceActive; }

        public double GetOffset() {return GetCalculatedOffset(false);}

        public double GetDiameter() { if (currentTaskMng != null) { return currentTaskMng.Diameter; } return 0; }

        public double GetCalculatedOffset(bool adjusted)
        {
            if (currentTaskMng != null)
            {
                if (adjusted)
                {
                    // The adjusted offset adds 0.001 to the calculated value.
                    return currentTaskMng.GetCalculatedOffset() + 0.001;
                }
                else
                {
                    return currentTaskMng.GetCalculatedOffset();
                }
            }
            return 0;
        }
        
        /// <summary>
        /// "RPM" returns the redraw-needed flag as text, "True" or "False", not the RPM value.
        /// Other keys go to the task manager, or give "" when there is none.
        /// </summary>
        public virtual string GetData(string key)
        {
			if (key == "RPM") { return (DgsUSBMng.RedrawRequiredRPM.ToString());}
            if (currentTaskMng != null)
            {
                return currentTaskMng.GetData(key);
            }
            return "";
        }

        public virtual bool IsData(string key)
        {
            return (currentTaskMng != null) && currentTaskMng.IsDataTrue(key);
        }

        public virtual void SetData(string key, string data)
		{
            if (currentTaskMng != null)
            {
                currentTaskMng.SetData(key, data);
            }
        }
        
        public virtual void SetData(string key, bool data)
		{
            if (currentTaskMng != null)
            {
                currentTaskMng.SetData(key, data);
            }
		}

        public virtual void SetBitmapData(string key, BitmapObject bmp)
		{
            if (currentTaskMng != null)
            {
                currentTaskMng.SetBitmapData(key, bmp);
            }
		}

        public virtual void ClearBitmapData(string key)
		{
            if (currentTaskMng != null)
            {
                currentTaskMng.SetBitmapData(key, null);
            }
		}

        public virtual BitmapObject GetBitmapData(string key)
        {
            return GetBitmapData(key, false);
        }

        /// <summary>
        /// Looks in the task manager first. When dgsOnly is false it falls back to the shared
        /// cached image.
        /// </summary>
        public virtual BitmapObject GetBitmapData(string key, bool dgsOnly)
		{
            if (currentTaskMng != null)
            {
                BitmapObject retVal = currentTaskMng.GetBitmapData(key);
                if (retVal != null)
                {
                    return retVal;
                }
            }

            if (dgsOnly) { return null; }

            return _app.Images.Items("dgs").GetCachedImage(key);
		}

        public void SetCutIndicatorData(CutIndicatorBase data)
        {
            // Only a cut task manager accepts cut indicator data.
            if (currentTaskMng != null && currentTaskMng is ToolCutManager)
            {
                ((ToolCutManager)(currentTaskMng)).SetCutIndicatorData(data);
            }
        }

        /// <summary>
        /// Set Axis Zero from calibration or key entry
        /// </summary>
        public int SetToolOffset(DrawAreaControl drawArea, string command, double enteredCoord, int freezeTicks, Symbols.LatheAxis axis, bool refTool)
        {
                int offsetTicks = drawArea.DcmMng.GetZeroPosTicks(axis, enteredCoord, freezeTicks, refTool);
                
                if (command == "Menu.222.266")
                {
                    offsetTicks = freezeTicks;
                }
                else if (command == "Menu.222.264")
                {
                    offsetTicks = freezeTicks;
                }

				// A length offset requires the job to be moved again at the next cut and clears
				// the setup-required flag.
				if (axis == Symbols.LatheAxis.X_Z_Length)
				{
					this.WorkSetupResetYRequired = true;
					this.DGS.SetupRequiredNow = false;
				}

                // The last diameter entered survives the reload for diameter offsets.
                double diametercheck = this.BladeOrCutterSymbol.LastDiameterEntered;
                SymbolLathe sl = LoadCurrentCutterGraphics(drawArea, command);
                if (axis == Symbols.LatheAxis.Y_Diameter)
                {
                    sl.LastDiameterEntered = diametercheck;
                }

				this.DgsToolMng.SetToolOffsets(sl, this.BladeOrCutterSymbol, CuttingRefTool, enteredCoord, axis, refTool, offsetTicks, drawArea.DcmMng);
                this.SaveCurrentCutter(refTool, axis);

                ToggleSwitch(drawArea, (DgsToolMng.IsToolSetupComplete) ? "Setup.End" : "Setup.Step");
                return offsetTicks;
        }

        /// <summary>
        /// Loads the tool symbol for a menu. The general setup pages use the reference tool and
        /// every other case uses the cutting tool, copied into the working tool only when they
        /// differ. The symbol file is parsed into the geometry list, and a blank symbol for the
        /// machine type is used when the file holds no lathe symbol data.
        /// </summary>
        public SymbolLathe LoadCurrentCutter(string MenuCommand, string command)
        {
            bool isGeneralSetup = false;
            // The "Menu.222" offset commands always use the cutting tool, even on a setup page.
            if (command != "Menu.222.264" && command != "Menu.222.266")
            {
                if (MenuCommand == "Menu.221" || MenuCommand == "Menu.222")
                {
                    isGeneralSetup = true;
                }
            }
            
            if (!isGeneralSetup)
            {
                if (!CuttingCurrentTool.Equals(CuttingAnyTool)) 
                {
                    CuttingCurrentTool.Copy(CuttingAnyTool); 
                }
            }
            else
            {
                if (!CuttingCurrentTool.Equals(CuttingRefTool)) 
                {
                    CuttingCurrentTool.Copy(CuttingRefTool); 
                }
            }

            if (CuttingToolGeometry == null)
            { CuttingToolGeometry = new ArrayList();}
            else
            {CuttingToolGeometry.Clear();} 

            MCsymbolfile mcs = new MCsymbolfile(CuttingCurrentTool.GetFileNameFullPath(), CuttingToolGeometry);
            if ((mcs.HasControlData() == true) && (mcs.ControlData is SymbolLathe))
            {
                BladeOrCutterSymbol = (SymbolLathe)mcs.ControlData;
            }
            else
            {
                BladeOrCutterSymbol = new SymbolLathe(DGS.machineType);
            }

            // Display paths come from the working tool's folder and file.
            BladeOrCutterSymbol.SetDisplayPaths(CuttingCurrentTool.GetBaseFolder(), CuttingCurrentTool.GetLastFolder(), CuttingCurrentTool.GetLastFilePath());
            return BladeOrCutterSymbol;
        }

        public SymbolLathe LoadCurrentCutterGraphics(DrawAreaControl drawArea, string command)
        {
            return LoadCurrentCutterGraphics(drawArea, "LoadGraphicsOnly", command, "");
        }

        /// <summary>
        /// Loads the current tool, or with "readonly" the given file, into temporary layer and MCD
        /// managers. Depending on the function it updates the symbol path or builds preview
        /// bitmaps. Returns the loaded symbol for "readonly" and BladeOrCutterSymbol otherwise.
        /// </summary>
        public SymbolLathe LoadCurrentCutterGraphics(DrawAreaControl drawArea, string function, string key, string fullpath)
        {
            string file = "";
            if (function != "readonly")
            {
                LoadCurrentCutter(CurrentMenu, key);
                file = CuttingCurrentTool.GetFileNameFullPath();
                // A tool that uses the tracker only gets its path loaded; no bitmaps are built.
                if (BladeOrCutterSymbol.IsTrackerUsed) { function = "LoadGraphicsOnly"; }
            }
            else
            {
                file = fullpath;
            }

            SymbolBase sb = null;
            using (LayerManager lyrMng = new LayerManager(drawArea, _app))
            using (MCDManager pMCD = new MCDManager(drawArea))
            {
                File_MCD.MCD pmcd = new File_MCD.MCD (PgmSet, false, false); 
                // Entity and layer IDs start after those already in use, so the temporary load
                // cannot clash with them.
                pmcd.ResetIDs(pMCD.GetLastEntityID() + 1, pMCD.GetLastLayerID() + 1);

                pMCD.SetMCD(pmcd);
                lyrMng.SetMCDMng(pMCD);
                if (lyrMng.OpenSymbolFile(file, ref sb))
                {
                    lyrMng.UnSelectAll();
                    if (function != "readonly")
                    {
                        if (function == "LoadGraphicsOnly")
                        {
                            if (sb != null)
                            {
                                BladeOrCutterSymbol.SetPath(sb.GetPath(), true);
                            }
                        }
                        else if (function == "Cutter-Preview")
                        {
                            if (!string.IsNullOrEmpty(key))
                            {
                                BitmapObject bmp;
                                bool lathe = DGS.IsDGSLathe;
                                if (sb != null)
                                {
                                    BladeOrCutterSymbol.SetPath(sb.GetPath(), false);
                                }
                                lyrMng.UpdateExtents(false, true);
                                double width = pMCD.JobExtents.Width();
                                foreach (string itemkey in _app.Images.Items("dgs").Images.Keys)
                                {
                                    if (itemkey.StartsWith(key))
                                    {
                                        bmp = _app.Images.Items("dgs").GetFullCloneImageObject(itemkey);
                                        if (bmp != null) 
                                        { 
                                            lyrMng.CreatePreviewBitmap(drawArea, 0.1, sb, bmp, lathe, true, width, false, null, false);
                                            bmp.InCache = true;
                                            this.SetBitmapData(itemkey, bmp);
                                        }

                                    }
                                }
                            }
                        }
                        else if (function == "Build.Preview.Bitmap")
                        {
                            if (sb != null)
                            {
                                BladeOrCutterSymbol.SetPath(sb.GetPath(), false);
                            }

                            BitmapObject bmp = _app.Images.Items("dgs").GetFullCloneImageObject("SetupTools.Current-Tool-Preview");
                            lyrMng.CreatePreviewBitmap(drawArea, 0, sb, bmp, this.BladeOrCutterSymbol.IsReference, _app.Images.Items("dgs").GetFullCloneImageObject("Common.Reference-Tool-Symbol"));
                            this.SetBitmapData("Menu.154.267", bmp);

                            double width = pMCD.JobExtents.Width();
                            BitmapObject bmpl = _app.Images.Items("dgs").GetFullCloneImageObject("SetupTools.Current-Tool-Preview-Large");
                            lyrMng.CreatePreviewBitmap(drawArea, 0.1, sb, bmpl, true,true, width, false, null, true);
                            this.SetBitmapData("Menu.154.2672", bmpl);
                        }
                        else if (function == "SetupBitmaps")
                        {
                            if (CurrentMenu != "Menu.223" || !BladeOrCutterSymbol.IsReference)
                            {
                                if (sb != null)
                                {
                                    BladeOrCutterSymbol.SetPath(sb.GetPath(), false);
                                }
                                
								BitmapObject bmp = _app.Images.Items("dgs").GetFullCloneImageObject("SetupTools.Current-Tool-Preview");
                                lyrMng.CreatePreviewBitmap(drawArea, 0.3, sb, bmp, BladeOrCutterSymbol.IsReference, _app.Images.Items("dgs").GetFullCloneImageObject("Common.Reference-Tool-Symbol"));
                                SetBitmapData(key, bmp);
							    BitmapObject bmp2 = _app.Images.Items("dgs").GetFullCloneImageObject("SetupTools.Current-Tool-Preview");
                                lyrMng.CreatePreviewBitmap(drawArea, 0.3, sb, bmp2, BladeOrCutterSymbol.IsReference, _app.Images.Items("dgs").GetFullCloneImageObject("Common.Reference-Tool-Symbol"));
                                SetBitmapData(key + ".11", bmp2);
                            }
                        }
                    }
                }
            }

            if (function == "readonly")
                return (SymbolLathe)sb;
            else
                return BladeOrCutterSymbol;
        }

        /// <summary>
        /// Saves the cutting or reference tool after recording its path for the axis, then tells
        /// the task manager whether the tool setup is now complete.
        /// </summary>
        public void SaveCurrentCutter(bool refTool, Symbols.LatheAxis axis)
        {
            string path = this.CuttingAnyTool.GetFileNameFullPath();
            if (refTool) path = this.CuttingRefTool.GetFileNameFullPath();
            this.DgsToolMng.SetToolPath(path, refTool, axis);
            this.SaveCurrentCutter(path);

            if (currentTaskMng != null)
            {
                currentTaskMng.SetData("Show.Done", this.ToolSetupComplete);
            }
        }

        /// <summary>
        /// Saves the current cutter, then applies new offsets from setup points ("setup") or a
        /// length change (any other function). A circular tool saves once. Any other tool also
        /// saves each rotated variant in turn until the chain returns to the starting file, with at
        /// most 30 variants, and then reloads the starting tool.
        /// </summary>
        private void SaveCurrentCutterGroup(string func, ArrayList setupPoints, double length, double width, double prevLength)
        {
            this.SaveCurrentCutter(CuttingAnyTool.GetFileNameFullPath());

            if (this.BladeOrCutterSymbol.IsCircular)
            {
                if (func == "setup")
                {
                    this.BladeOrCutterSymbol.SetOffset(setupPoints);
                }
                else
                {
                    this.BladeOrCutterSymbol.SetCutEdgeLength(length, false);
                }
                this.SaveCurrentCutter(this.BladeOrCutterSymbol.GetFileNameFullPath());
            }
            else
            {
                if (func == "setup")
                {
                    this.BladeOrCutterSymbol.SetOffset(setupPoints, length, width);
                }
                else
                {
                    this.BladeOrCutterSymbol.SetOffsets(prevLength, length);
                }

                this.CuttingToolGeometry = this.BladeOrCutterSymbol.GetDefaultCutStationGeometry();
                string path = this.BladeOrCutterSymbol.GetFileNameFullPath();
                this.SaveCurrentCutter(path);
        
                CuttingAnyTool.SetLastFileName(SymbolCutStation.GetRotatedStandardToolFileName(this.BladeOrCutterSymbol.ShapeName, this.BladeOrCutterSymbol.RotationAllowed));
                string lastFile = CuttingAnyTool.GetFileNameFullPath();
                int iCounter = 0;
                // Each pass loads the next rotated variant, applies the same offsets, saves it,
                // and moves to the variant after it.
                while (lastFile != path && iCounter < 30)
                {                   
                    CuttingAnyTool.SetLastFilePath(lastFile);
        
                    LoadCurrentCutter(CurrentMenu, "");
                    if (func == "setup")
                    {
                        this.BladeOrCutterSymbol.SetOffset(setupPoints, length, width);
                    }
                    else
                    {
                        this.BladeOrCutterSymbol.SetOffsets(prevLength, length);
                    }
                    this.CuttingToolGeometry = this.BladeOrCutterSymbol.GetDefaultCutStationGeometry();
                    this.SaveCurrentCutter(CuttingAnyTool.GetFileNameFullPath());

                    CuttingAnyTool.SetLastFileName(SymbolCutStation.GetRotatedStandardToolFileName(this.BladeOrCutterSymbol.ShapeName, this.BladeOrCutterSymbol.RotationAllowed));
                    lastFile = CuttingAnyTool.GetFileNameFullPath();
                    iCounter++;
                }
                CuttingAnyTool.SetLastFilePath(path);
                LoadCutStationTool();
            }
        }

        /// <summary>
        /// Writes the tool geometry and symbol to the given path.
        /// </summary>
        public void SaveCurrentCutter(string path)
        {
            Utility.SaveSymbolWorker(path, this.CuttingToolGeometry, this.BladeOrCutterSymbol);
        }

        public SymbolLathe GetCurrentCutter()
        {
            // For a mill, the cut edge length is taken from the task diameter, e.g. 6.35 becomes
            // "6.350".
            if (DGS.IsDGSMill && BladeOrCutterSymbol != null && currentTaskMng != null)
            {
                BladeOrCutterSymbol.CutEdgeLength = currentTaskMng.Diameter.ToString("#.000");
            }

            return BladeOrCutterSymbol;
        }

        #endregion
        #region MarksDraw
        /// <summary>
        /// Refreshes the cutter or mandrel image when cutting first starts or when its screen size
        /// key changes. Returns true when the image alias was replaced. DRO mode and a missing task
        /// manager return false.
        /// </summary>
        protected bool SetCutterMandrelGraphic(DrawAreaControl drawArea)
        {
            if (currentTaskMng != null)
            {
                if (this.IsDROMode()) { return false; }

                if (IsCutActive && this.firstCutterMandrelGraphicResize)
                {
                    if (DGS.IsDGSLathe || DGS.IsDGSCutStation)
                    {
                        LoadCurrentCutterGraphics(drawArea, "Cutter-Preview", currentTaskMng.GetData("mandrel.cutter.search.key"), "");
                    }
                }

                string cutterKey = currentTaskMng.GetData("mandrel.cutter.key");
                if (!string.IsNullOrEmpty(cutterKey))
                {
                    // Converts the world width to screen pixels and gives it to the task manager
                    // as a four-digit key, e.g. 57 px becomes "0057". The screen key is read
                    // before and after, so a change can be detected.
                    CurrentCutterMandrelScreenWidth = drawArea.DcmMng.WorldToScreenEast(GetMandrelCutterWorldWidth(true));
                    string cutter01 = currentTaskMng.GetData("Cutter.Screen.Key");
                    currentTaskMng.SetData("Set.Cutter.Mandrel.Screen.Key", CurrentCutterMandrelScreenWidth.ToString("0000"));
                    string cutter02 = currentTaskMng.GetData("Cutter.Screen.Key");

                    if (this.firstCutterMandrelGraphicResize || (string.Compare(cutter01, cutter02, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        _app.Images.Items().ClearImage(cutterKey);
                        _app.Images.Items("dgs").SetImageAlias(cutterKey + ".10", cutter02);
                        this.IsCutterMandrelScaleChange = true;
                        this.firstCutterMandrelGraphicResize = false;
                        currentTaskMng.SetData("Hide.Cutter", false);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Registers a change in the cutter's world width or the view scale, and on a change
        /// refreshes the graphic and schedules a rebuild when the cut panel is drawn. Every path
        /// returns false. While opening, in DRO mode or without the pointer tool, only the scale is
        /// recorded.
        /// </summary>
        public bool SetCutterMandrelScaleChange(DrawAreaControl drawArea, float scaleActual)
        {
            bool result = false;
            if (IsConsoleOpenInProgress || IsDROMode() || !drawArea.ToolMng.IsPointerActive)
            {
                LastScaleActual = scaleActual;
                return false;
            }

            if (IsCutActive && !drawArea.DcmMng.PaintMng.IsCutPanelDrawn) { return false; }

            if (IsEdgeFinderVisible() || IsCutActive)
            {
                result = firstCutterMandrelGraphicResize;
                // A width change is checked first, then a scale change, so one call records at
                // most one of them.
                if (!SurveyMaths.isequal(GetMandrelCutterWorldWidth(true), LastMandrelCutterWidth))
                {
                    LastMandrelCutterWidth = this.GetMandrelCutterWorldWidth(true);
                    result = this.IsCutterMandrelScaleChange = true;
                }
                else if (!SurveyMaths.isequal(LastScaleActual, scaleActual))
                {
                    LastScaleActual = scaleActual;
                    result = this.IsCutterMandrelScaleChange = true;
                }
            }

            if (result)
            {
                if (this.SetCutterMandrelGraphic(drawArea))
                {
                    if (drawArea.DcmMng.PaintMng.IsCutPanelDrawn)
                    {
                        drawArea.PostCommandRebuildDelay(100);
                    }
                }
                return false;
            }
            else
            {
                return result;
            }
        }

        public bool IsEdgeFinderVisible()
        {
            return ((currentTaskMng != null) && currentTaskMng.IsDataTrue("edgefinder"));
        }

        /// <summary>
        /// Stores the cutter width in pixels and as a whole percentage of the drawing width, e.g.
        /// 200 px on 800 px gives 25.
        /// </summary>
        public void SetMandrelCutterScreenWidth(DrawControlManager dcm)
        {
            if (IsEdgeFinderVisible() || IsCutActive)
            {
                CurrentCutterMandrelScreenWidth = dcm.WorldToScreenNorth(GetMandrelCutterWorldWidth(true));
                if (CurrentCutterMandrelScreenWidth > 0)
                {
                    double triggerWidth = CurrentCutterMandrelScreenWidth;
                    triggerWidth /= dcm.DrawingRectangle.Width;
                    CurrentCutterMandrelScreenWidthAsPercentageOfScreen = (int)(triggerWidth * 100);
                }
            }
        }

		/// <summary>
		/// The setup diameter keys read the symbol's last diameter; other keys ask the task
		/// manager, or give 0.
		/// </summary>
		public double GetSettingValue(string func)
		{
			if ((func == "Menu.221.264")
			|| (func == "Menu.223.264"))
			{
				return (BladeOrCutterSymbol.LastDiameterEntered);
			}

			if (currentTaskMng != null) { return currentTaskMng.GetSettingValue(func); }
			return 0;
		}

		/// <summary>
		/// Only the setup diameter keys are stored; other keys are ignored.
		/// </summary>
		public void SetSettingValue(string func, double value)
		{
			if ((func == "Menu.221.264")
			|| (func == "Menu.223.264"))
			{
				BladeOrCutterSymbol.LastDiameterEntered = value;
			}
		}

		/// <summary>
		/// Returns the task diameter only for mill and cut-station products during cutting or edge
		/// finding, otherwise 0.
		/// </summary>
		public double GetMandrelCutterWidth()
		{
			if (IsEdgeFinderVisible() || IsCutActive)
			{
				if (currentTaskMng != null)
				{
					double trueWidth = currentTaskMng.Diameter;
					if (DGS.IsDGSMill || DGS.IsDGSCutStation) { return trueWidth; }
				}
			}
			return 0;
		}

        /// <summary>
        /// View Width displayed: used for screen size of cutter and mandrel. 
        /// </summary>
        public double GetMandrelCutterWorldWidth(bool displayWidthOnly)
        {
            if (IsEdgeFinderVisible() || IsCutActive)
            {
                if (currentTaskMng != null)
                {
                    if (displayWidthOnly || DGS.IsDGSMill)
                    {
                        double trueWidth = currentTaskMng.Diameter;
                        if (DGS.IsDGSCutStation && displayWidthOnly && IsCutActive && this.BladeOrCutterSymbol != null) { trueWidth = this.BladeOrCutterSymbol.GetDrawnDiameter(); }
                        return trueWidth;
                    }
                    else
                    {
                        return currentTaskMng.GetCalculatedOffset();
                    }
                }
            }

            return 0;
        }

        public double GetMandrelCutterOffsetInput()
		{
			if (currentTaskMng != null) { return currentTaskMng.Offset; }
			return 0;
		}

		/// <summary>
		/// Sets the task manager's offset, if there is one.
		/// </summary>
		public void SetMandrelCutterOffsetInput(double width)
		{
			if (currentTaskMng != null) { currentTaskMng.SetOffset(width); }
		}

		/// <summary>
		/// Stores a new diameter. When it really changed, the cut tool group is re-saved with the
		/// new length and the settings saved, and the method returns true.
		/// </summary>
		public bool SetMandrelCutterWidth(double width)
		{
			if (currentTaskMng != null)
			{
				double initialWidth = currentTaskMng.Diameter;
				currentTaskMng.SetDiameter(width);

				// reset saved width for lathe
				if (!SurveyMaths.iszero(initialWidth - width))
				{
					if (this.BladeOrCutterSymbol != null && IsCutActive)
					{
                        this.SaveCurrentCutterGroup("length", null, width, 0, initialWidth);
					}

					currentTaskMng.SaveCommonSettings(PgmSet, true);
					return true;
				}
			}
			return false;
		}

        #endregion
        #region MarksReads

        /// <summary>
        /// Reset arc centre point codes.
        /// </summary>
        public void ResetCircleCentreCodesAndClearMemory(DrawAreaControl drawArea)
        {
			using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Reset.Circle.Centre.Point.Codes"))
			{
				String TextString = _app.PgmSet.GetGeneralSettings.TextPointCode;
                String codeToCheck = MC_Constants.DGS_CODE_JOIN_ANY;
                String codeToChange = null;
                String codeToAssign = null;

                if (CurrentMenu == "Menu.600")
                {
                    codeToChange = codeToCheck;
                    codeToAssign = TextString;
                }
                else
                {
                    codeToAssign = codeToCheck; 
                }

                drawArea.MCDMng.AuditJobWorker(_app.IsDGSMeltaDexOnly);
                drawArea.MCDMng.ResetArcCentrePointSymbols(codeToChange, codeToAssign);

				UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
			}

			SetDirty();
        }

        /// <summary>
        /// Zoom-extents percentage: lathe 50 while cutting and 85 otherwise, mill 75, anything else
        /// 85.
        /// </summary>
        public int GetZoomExtentsPercentage()
        {
            if (DGS.IsDGSLathe)
            {
                if (IsCutActive) { return 50;  }
                return 85;                              
            }
            else if (DGS.IsDGSMill)
            {
                return 75;
            }

            return 85;                                      
        }

		/// <summary>
		/// Counts how many halvings bring the cutter's screen width down to 1.5 times the centre X,
		/// and returns 2 to that power. For example, with a centre X of 400 and a width of 2500:
		/// 2500, 1250 and 625 exceed 600, so the result is 8.
		/// </summary>
		public int GetZoomLimit()
		{
			int ixs = 1;
            int test = (int)(screenCentre.X * 1.5);

			for (int ix = this.CurrentCutterMandrelScreenWidth; ix > test; ix /= 2) 
			{ ixs *= 2; }
			return ixs;
		}

        /// <summary>
        /// While cutting or edge finding, zoom-in stops once the cutter is wider than the centre X
        /// times 1 (mill), 1.6 (lathe) or 10 (cut station). In other views it stops below a world
        /// view width of 0.05. Zooming out is always allowed.
        /// </summary>
        public bool IsFurtherZoomAllowed(DrawControlManager dcm, bool zoomIn)
        {
            if (zoomIn)
            {
                // Edge finder and cutting should not zoom beyond mandrel size
                if (IsCutActive || (IsTraceActive && IsData("edgefinder")))
                {
                    SetMandrelCutterScreenWidth(dcm);
                    if (DGS.IsDGSMill)
                    {
                        if (this.CurrentCutterMandrelScreenWidth <= (int)this.screenCentre.X)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (DGS.IsDGSLathe)
                    {
                        if (this.CurrentCutterMandrelScreenWidth <= (int)(this.screenCentre.X * 1.6))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (DGS.IsDGSCutStation)
                    {
                        if (this.CurrentCutterMandrelScreenWidth <= (int)(this.screenCentre.X * 10))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else if (dcm.WorldViewPortWidth < 0.05)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// During cutting the scale is shown when the cutter width is zero or, for a mill, larger
        /// than a third of the centre X. Otherwise it is hidden.
        /// </summary>
        public void SetDynamicImagesAndTextStart()
        {
            if (currentTaskMng != null)
            {
                currentTaskMng.SetDynamicImagesAndTextStart();
                if (IsCutActive)
                {
                    bool triggerToast = this.CurrentCutterMandrelScreenWidth == 0;
                    if (!triggerToast)
                    {
                        if (DGS.IsDGSMill)
                        {
                           triggerToast = this.CurrentCutterMandrelScreenWidth > (this.screenCentre.X / 3);
                        }
                        else
                        {
                            triggerToast = false;
                        }
                    }
                    currentTaskMng.ToggleEvent((triggerToast) ? "show.scale" : "hide.scale");
                }
            }
        }

		/// <summary>
		/// Returns the text for a console text key and may change visibility through the ref
		/// parameter. The readout settings view forces every readout visible.
		/// </summary>
		public string GetConsoleTextDisplayValue(DrawText xmltext, DrawControlManager dcm, ref bool visible)
		{
			int xmlid = -1;
			string retVal = "";

			if (xmltext != null)
			{
				xmlid = xmltext.ConsoleTextKey;

				switch (xmlid) 
				{
					// Saw length and width show only when their buttons are visible.
					case 307:
                        if (currentTaskMng != null)
                        {
                            visible = currentTaskMng.IsImageControlVisible("Menu.251.473", false);
                            if (visible)
                            {
                                retVal = PgmSet.DistanceText(PgmSet.GetToolSettings.LastDGSSawLength, 1);
                            }
                        }
                        break;
					case 308:
                        if (currentTaskMng != null)
                        {
                            visible = currentTaskMng.IsImageControlVisible("Menu.251.474", false);
                            if (visible)
                            {
                                retVal = PgmSet.DistanceText(PgmSet.GetToolSettings.LastDGSSawWidth, 1);
                            }
                        }
					    break;
					// The lathe shows the active tool names. Before any setup has started, build
					// information, form and observation text surround them, joined with "/".
					case 340:   // Build Description
						if (DGS.IsDGSLathe)
						{
							retVal = PgmSet.GetToolSettings.GetActiveToolNames(CuttingAnyTool, CuttingRefTool);
						}
						if (!WorkOrToolSetUpStarted)
						{
							retVal = PgmSet.GetBuildInformation(false, DGS.MachineTypeKey) + "/" + PgmSet.GetToolSettings.LastDGSForm + "/" + retVal + "/" + SurveyMaths.GetObsString();
						}
						break;

					// Coordinate sign fields. In DRO mode only a "-" or nothing is shown, and the
					// Z sign (305) follows readout 8.
					case 301:
					case 303:
					case 305:
					    retVal = dcm.GetLastWorldDisplayCoordinateSign(xmlid);
						visible = IsReadoutVisible(0);
                        if (IsDROMode()) 
                        {
                            if (retVal.Contains("-"))
                            {
                                retVal = "-";
                            }
                            else
                            {
                                retVal = "";
                            }
                        }
						if (xmlid == 305) { visible = IsReadoutVisible(8);}
						break;

					case 302:
					case 304:
					case 306:
					    // The console-only product formats coordinates directly; others use the
					    // edit manager's fields.
					    if (dcm.IsDGSMeltaDexOnly == true)
						{
							retVal = PgmSet.CoordinateTextTrimmed(dcm.GetLastWorldDisplayCoordinate(xmlid, true), true);
							visible = IsReadoutVisible(0);
							if ((xmlid == 306)) { visible = IsReadoutVisible(8); }
					    }
					    else
					    {
						    retVal = EditMng.GetDisplayField(xmlid);
						    visible = EditMng.IsVisible(xmlid);
					    }
					    break;
					// Setup number field; it reads the task manager as a WorkSetupManager.
					case 331:
						if (currentTaskMng != null)
						{
							retVal = (((WorkSetupManager)currentTaskMng).CurrentSetupDataMng.GetExtraData("Number"));
						}
						else {retVal = "";}
						break;

					case 320:   //Command
						if (currentTaskMng != null)
						{
							retVal = currentTaskMng.GetData("readout.tcmd");
						}
						else {retVal = "";}
                        visible = IsReadoutVisible(1);
						break;

					case 321:       //Brg
						retVal = PgmSet.BearingTextTrimmedRounded(DGSReadoutQB);
                        visible = IsReadoutVisible(2);
						break;

                    case 339: // RPM
                        retVal = PgmSet.IntegerText(DGSReadoutRPM);
                        if (currentTaskMng != null)
                        {
                            visible = !currentTaskMng.IsDataTrue("Hide.RPM");
                        }
                        else
                        {
                            visible = true;
                        }
                        break;

                    // The distance is blank when the task manager hides its offset control.
                    case 322:       //Dist
                        if ((currentTaskMng != null) && (!currentTaskMng.IsImageControlVisible("offset", true)))
                        {
                            retVal = "";
                        }
                        else
                        {
                            retVal = PgmSet.DistanceText(DGSReadoutQD);
                        }
                        visible = IsReadoutVisible(3);
                        break;

					case 323:       //Dx
                        retVal = PgmSet.CoordinateTextTrimmed(dcm.GetLastWorldDisplayDistance(xmlid, DGSReadoutQDX, DGSReadoutQDY, DGSReadoutQDZ),true);
                        visible = IsReadoutVisible(4);
						break;

					// "<>" marks an X offset point instead of a sign.
					case 326:
                        if ((currentTaskMng != null) && currentTaskMng.IsDataTrue("qdx.offset"))
                        {
                            retVal = "<>";
                        }
                        else 
                        {                           
                            retVal = dcm.GetLastRelativeDistanceSign(xmlid, DGSReadoutQDX, DGSReadoutQDY, DGSReadoutQDZ, false);
                            if (IsDROMode()) {retVal = (retVal.Contains("-") ? "-" : ""); }
                        }
						visible = IsReadoutVisible(4);
						break;

					case 324:       //Dy
                        retVal = PgmSet.CoordinateTextTrimmed(dcm.GetLastWorldDisplayDistance(xmlid, DGSReadoutQDX, DGSReadoutQDY, DGSReadoutQDZ),true);
                        visible = IsReadoutVisible(5);
                        break;

					// The lathe counts positive sign as true unless a cut is showing the wear
					// offset page.
					case 327:
                        bool posIfTrue = DGS.IsDGSLathe;
                        if ((CurrentMenu == "Menu.600") && (CurrentSubMenu == "Wear.Offset"))
                        {
                            posIfTrue = false;
                        }
                        retVal = dcm.GetLastRelativeDistanceSign(xmlid, DGSReadoutQDX, DGSReadoutQDY, DGSReadoutQDZ, posIfTrue);
                        if (IsDROMode()) { retVal =  (retVal.Contains("-") ? "-" : ""); }

                        visible = IsReadoutVisible(5);
						break;

                    // Z shows "n/a" when the height is not valid, except on the console-only
                    // product.
                    case 325:       //Dz
                        if (dcm.IsDGSMeltaDexOnly == true)
                        {
                            retVal = PgmSet.CoordinateTextTrimmed(dcm.GetLastWorldDisplayDistance(xmlid, DGSReadoutQDX, DGSReadoutQDY, DGSReadoutQDZ), true);
                        }
                        else if (PgmSet.IsValidHeight(DGSReadoutQDZ))
                        {
                            retVal = PgmSet.CoordinateTextTrimmed(DGSReadoutQDZ, true);
                        }
                        else
                        {
                            retVal = "n/a";
                        }
                        visible = IsReadoutVisible(6);
						break;

                    case 328:
                        retVal = dcm.GetLastRelativeDistanceSign(xmlid, DGSReadoutQDX, DGSReadoutQDY, DGSReadoutQDZ, false);
                        if (IsDROMode()) { retVal = (retVal.Contains("-") ? "-" : ""); }
                        visible = IsReadoutVisible(6);
						break;

					case 311:       //File Name
						retVal = DGSFileLine01;
						break;
					case 312:       //File Name 2
						retVal = DGSFileLine02;
						break;

					case 329:       //Cntrs
						if (currentTaskMng != null) { retVal = PgmSet.DistanceText(currentTaskMng.Offset, true); }
                        visible = IsReadoutVisible(7);
                        break;
					case 330:       //Cntrs
						// Offset sign: "-" only below -0.00001, otherwise a space.
						if (currentTaskMng != null) { retVal = (currentTaskMng.Offset >= -0.00001) ? " " : "-"; }
                        visible = IsReadoutVisible(7);
                        break;

					// Tick steps are shown multiplied by 1000.
					case 332:       //XSS
                        retVal = PgmSet.NumberText(dcm.DGS.tickStepX * 1000, 5, true, true);
                        visible = true;
						break;
					case 333:       //YSS
                        retVal = PgmSet.NumberText(dcm.DGS.tickStepY * 1000, 5, true, true);
                        visible = true;
						break;
				
                    case 334:       //ZSS
                        retVal = PgmSet.NumberText(dcm.DGS.tickStepZ * 1000, 5, true, true);
                        visible = true;
						break;

					case 335:       //Work Setup Text
						if (currentTaskMng != null)
						{
							retVal = currentTaskMng.SetConsoleXMLText(xmlid);
						}
						visible = true;
						break;

					case 336:       // Keyboard Command: Only single response - can be optional
						retVal = this.EditMng.CurrentTextEntry;
						visible = true;
						break;

					case 337:       // Keyboard Command Prompt
						retVal = this.EditMng.CurrentKeyboardPromptA;
						visible = true;
						break;

					case 338:       // Keyboard Command Prompt (second)
						retVal = this.EditMng.CurrentKeyboardPromptB;
						visible = true;
						break;

                    // Without a visible valid tool the description invites a click; otherwise it
                    // reads from the working tool's file.
                    case 313:       // Description
                        if (!IsCurrentLatheToolValidAndVisible())
                        {
                            retVal = "(Click to select)";
                        }
                        else
                        {
                            retVal = Utility.GetSymbolLatheDescription(CuttingCurrentTool.GetFileNameFullPath(), true, PgmSet.DistanceImperial);
                        }
                        break;

                    case 314:
                        if (!IsCurrentLatheToolValidAndVisible())
                        {
                            retVal = "";
                        }
                        else
                        {
                            retVal = "(" + CuttingCurrentTool.GetLastFolder() + ")";
                        }
                        break;
				}

				// Override visibiility if readout setting groups expanded.
	            if (IsReadoutSettingsViewActive) { visible = true; }
			}
			return retVal;
		}

		public bool IsExtraDrawRequired()
		{
			return (currentTaskMng != null) && Utility.IsTrue(currentTaskMng.GetData("Extra.Cut.Full.Draw"));
		}

		public bool IsCurrentLatheToolReference()
		{
            if (BladeOrCutterSymbol == null) { return false; }
			return (BladeOrCutterSymbol.IsReference);
		}

        /// <summary>
        /// False on the second tool setup page while the reference tool is loaded, and false when
        /// the working tool has no file or its file does not exist.
        /// </summary>
        public bool IsCurrentLatheToolValidAndVisible()
        {
            if ((CurrentMenu == "Menu.223") 
                && (BladeOrCutterSymbol != null)
                && (BladeOrCutterSymbol.IsReference))
            {
                return false;
            }

            if (string.IsNullOrEmpty(CuttingCurrentTool.GetFileNameFullPath()))
            {
                return false;
            }

            return (System.IO.File.Exists(CuttingCurrentTool.GetFileNameFullPath()));
        }
        #endregion


        #region Control
        /// <summary>
        /// Layer console calls for put, ABC layer
        /// </summary>
        public void SetControlPositionOrVisible(char DgsMenuVariant, DrawImage control, string imageKey)
        {
            if (currentRightClickMng != null && imageKey.StartsWith("Menu.900"))
            {
				currentRightClickMng.SetControlPositionOrVisible(DgsMenuVariant, control, imageKey);
                return;
            }
			
			if (currentTaskMng != null)
			{
				currentTaskMng.SetControlPositionOrVisible(DgsMenuVariant, control, imageKey);
			}
        }

        /// <summary>
        /// Decides visibility in priority order: empty key, readout settings view, main menu,
        /// context keys, task manager, then "Cutter.600", which is hidden.
        /// </summary>
        public bool GetIsButtonControlVisible(string key, bool visible)
        {
            if (string.IsNullOrEmpty(key))
            {
                return true;
            }
            else if (IsReadoutSettingsViewActive)
            {
                return ViewPromptManagerReadoutSettings.GetIsButtonControlVisible(key); 
            }
            else if (IsMainMenu)
            {
                return GetConsoleMenuVariant_ABCControlVisible(key);
            }
            else if (currentRightClickMng != null && key.StartsWith("Menu.900"))
            {
                return currentRightClickMng.IsImageControlVisible(key, visible);
            }
            else if (currentTaskMng != null)
            {
				return currentTaskMng.IsImageControlVisible(key, visible);
			}
            else if (key == "Cutter.600") { return false; }
            else 
            { 
                return true; 
            }
        }

        /// <summary>
        /// Returns false when the tool should stay open after being unselected. The draw mouse
        /// button switches to mouse mode, the setup toggle buttons re-toggle and rebuild, and
        /// context keys cancel the function.
        /// </summary>
        public bool CloseSelectedToolAfterUnselect(DrawAreaControl drawArea, string key, DrawControlManager dcm)
        {
            switch (key)
            {
                case "Menu.500.422":
                    dcm.SetDGSMouseUse(SetDGSMouseUse(drawArea, true, true));
                    return false;

                case "Menu.500.450":
                    return false;

                case "Menu.400.451":
                    return false;

                case "Menu.600.434":
                    {
                        return false;
                    }
                case "Menu.230.260":
                case "Menu.230.261":
                    currentTaskMng.ToggleEvent(key);
                    drawArea.PostCommandRebuild();
                    return false;

                default:
                    if (key.StartsWith("Menu.900"))
                    {
                        ToggleEvent(drawArea, "CancelFunction");
                        return true;
                    }
                    break;
            }
            return true;
        }

		public void SetButtonClicked(string key)
		{
			if (currentRightClickMng != null)
			{
				currentRightClickMng.ToggleEvent(key);
			}
		}

		/// <summary>
		/// Only the trace and draw selection keys have selection data.
		/// </summary>
		public bool IsSelectionDataAvailable(string key)
		{
            if ((key == "Menu.400.414") || (key == "Menu.500.404"))
			{
				return true;
			}
			return false;
        }

		/// <summary>
		/// True for the eight cut-station tool keys "Menu.203.250" to "Menu.203.257".
		/// </summary>
		public bool IsCutStationTool(string key)
		{
            if (key == "Menu.203.250" || key == "Menu.203.251" 
            || key == "Menu.203.252" || key == "Menu.203.253" || key == "Menu.203.254" || key == "Menu.203.255" 
            || key == "Menu.203.256" || key == "Menu.203.257")
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Splits the job name (without extension) over two lines when it is longer than 18
        /// characters on Android or 24 elsewhere. A new file shows no name.
        /// </summary>
        public void SetConsoleFileName(string fileFullPath)
        {
            int maxcount = Platform.IsAndroid ? 18 : 24;
            DGSFileLine01 = "";
            DGSFileLine02 = "";

            //No History Display for New File
            if (DGS.NewFileFlag) { return; }

            if (!string.IsNullOrEmpty(fileFullPath))
            {
                string filename = Path.GetFileNameWithoutExtension(fileFullPath.Trim());
                if (filename.Length > maxcount)
                {
                    DGSFileLine01 = Utility.SplitStringAt(ref DGSFileLine02, filename, maxcount);
                }
                else
                {
                    DGSFileLine01 = filename;
                }
            }
        }

        /// <summary>
        /// On the main menu, "Menu.100.107" and "Menu.100.108" swap according to whether a rename
        /// is offered, and both need a file name. The cutter image is hidden.
        /// </summary>
        public bool GetConsoleMenuVariant_ABCControlVisible(string controlKey)
        {
            if (controlKey == "Menu.100.107")
            {
                return (IsFileNameSet && !ShowRenameNow());
            }
            else if (controlKey == "Menu.100.108")
            {
                return (IsFileNameSet && ShowRenameNow());
            }
            else if (controlKey == "Cutter.600")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool ShowRenameNow()
        {
            return (DGS.ShowRenameButton() && FileMng.ShowRenameButton());
        }

        public char GetConsoleMenuVariant_ABC()
        {
            return GetConsoleMenuVariant_ABC(CurrentMenu);
        }

        /// <summary>
        /// 'B' only for trace ("Menu.400") with the edge finder visible, otherwise 'A'.
        /// </summary>
        private char GetConsoleMenuVariant_ABC(string currentMenu)
        {
            char textDrawMenu = 'A';
            
            if (currentMenu == "Menu.400" && IsEdgeFinderVisible())
            {
                textDrawMenu = 'B';
            }

            return textDrawMenu;
        }

        public void ResetConsoleToolImages()
        {
            ResetConsoleToolImages(CurrentMenu);
        }

        /// <summary>
        /// Trace clears its tool button images and their ".11" variants so they are rebuilt. The
        /// main menu only records the variant.
        /// </summary>
        public void ResetConsoleToolImages(string toolMenuName)
        {
            if (toolMenuName == "Menu.400")
            {
                _app.Images.Items().ClearImage(toolMenuName + ".418");
                _app.Images.Items().ClearImage(toolMenuName + ".418.11");
                _app.Images.Items().ClearImage(toolMenuName + ".432");
                _app.Images.Items().ClearImage(toolMenuName + ".432.11");
                _app.Images.Items().ClearImage(toolMenuName + ".417");
                _app.Images.Items().ClearImage(toolMenuName + ".417.11");
                _app.Images.Items().ClearImage(toolMenuName + ".420");
                _app.Images.Items().ClearImage(toolMenuName + ".420.11");
            }
            else if (toolMenuName == "Menu.100")
            {
                if (lastMainMenuVariant != GetConsoleMenuVariant_ABC(toolMenuName))
                {
                    lastMainMenuVariant = GetConsoleMenuVariant_ABC(toolMenuName);
                }
            }
        }

		/// <summary>
		/// From the draw tool this switches mouse mode and hides the LED while the mouse is used.
		/// Cutting always turns the mouse off, and both the current and previous-tool flags are
		/// set.
		/// </summary>
		public bool SetDGSMouseUse(DrawAreaControl drawArea, bool useMouse, bool fromDrawTool)
		{
            if (fromDrawTool)
            {
                if (currentTaskMng != null)
                {
                    IsDrawMouseInUse = useMouse;
                    currentTaskMng.SetData("Use.Mouse", IsDrawMouseInUse);
                    drawArea.LedShowHide(!useMouse, 1, DgsUSBMng.CommsOpen);
                }
            }

            if (IsCutActive)
			{
                return IsMouseInUsePreviousTool = IsMouseInUse = false;
			}
			else
			{
				return IsMouseInUsePreviousTool = IsMouseInUse = useMouse;
			}
		}

        /// <summary>
        /// Draw mode keeps the mouse when it is the chosen input; cutting never uses it.
        /// </summary>
        public bool SetDGSMouseTemporaryUse(bool useMouse)
		{
			if (IsCutActive)
			{
                return IsMouseInUse = false;
			}
			
			if (IsDrawActive && !useMouse && IsDrawMouseInUse) 
            {
                return IsMouseInUse = true;
            }
            else
            {
                return IsMouseInUse = useMouse;
            }
		}

        /// <summary>
        /// Returns the stored zoom for the current job, or 0 outside cut, draw and trace.
        /// </summary>
        public float GetRecentZoomLevel()
        {
            if (IsCutDrawTrace())
            {
                return lastZoom[GetLastDataFileNameOnly()];
            }

            return 0;
        }

        public void SetRecentZoomLevel(float zoom)
        {
            // Not saved while the console is opening, so the first layout does not overwrite the
            // stored zoom.
            if (IsCutDrawTrace() && !IsConsoleOpenInProgress)
            {
                lastZoom.AddOrUpdate(GetLastDataFileNameOnly(), zoom);
            }
        }

		/// <summary>
		/// Points the sensitivity image at its text image, with dots replaced by zeros, e.g. "0.5"
		/// becomes "Text.Cut-Sens-005". Returns true when the suffix changed.
		/// </summary>
		private bool SetSensitivityAlias(bool metric, string key, string suffix)
		{
			if (suffix.Contains("."))
			{
				suffix = suffix.Replace(".", "0");
			}

			_app.Images.Items().ClearImage(key);
			_app.Images.Items().SetImageAlias(key + ".10", "Text.Cut-Sens-" + suffix);
			_app.Images.Items("dgs").SetImageAlias(key + ".10", "Text.Cut-Sens-" + suffix);
			if (lastSensitivitySetting != suffix)
			{
				lastSensitivitySetting = suffix;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Points the zoom image at its text image without the percent sign, e.g. "150%" becomes
		/// "Text.Zoom-150". Returns true when the suffix changed.
		/// </summary>
		private bool SetZoomAlias(bool metric, string key, string suffix)
		{
			if (suffix.Contains("%"))
			{
				suffix = suffix.Replace("%", "");
			}

			_app.Images.Items().ClearImage(key);
			_app.Images.Items("dgs").SetImageAlias(key + ".10", "Text.Zoom-" + suffix);
			if (lastZoomSetting != suffix)
			{
				lastZoomSetting = suffix;
				return true;
			}
			return false;
		}

        /// <summary>
        /// When a tool restarts, clears the cut bearing and distance, then refreshes the
        /// sensitivity and zoom images when their texts differ from the saved ones. Returns true if
        /// either image changed, and any exception gives false.
        /// </summary>
        public bool ReStartTool(CurrentSettings set, bool force)
        {
            bool imagesChanged = false;
            bool zoomChanged = false;
            try
            {
                if (IsCutActive && currentTaskMng != null)
                {
                    DGSReadoutQD = 0;
                    DGSReadoutQB = 0;
                    string sense_01 = currentTaskMng.GetData("sensitivity.display");
                    string sense_02 = currentTaskMng.GetData("sensitivity.display.save");
                    if (!string.IsNullOrEmpty(sense_01) && (string.Compare(sense_01, sense_02, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        currentTaskMng.SetData("sensitivity.display.save", sense_01);
                        imagesChanged = SetSensitivityAlias(set.GetUnitSettings.IsMetric(), "Menu.600.4342", sense_01);
                    }
                }

                if (currentTaskMng != null && currentTaskMng.CurrentViewType == DgsViewType.CutDrawTraceView)
                {
                    string zoom_01 = set.GetZoomPercentageText();
                    string zoom_02 = currentTaskMng.GetData("zoom.display.save");
                    if (!string.IsNullOrEmpty(zoom_01) && (string.Compare(zoom_01, zoom_02, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        currentTaskMng.SetData("zoom.display.save", zoom_01);
                        zoomChanged = SetZoomAlias(set.GetUnitSettings.IsMetric(), "Menu.400.4242", zoom_01);
                    }
                }
            }
            catch
            {
            }
            return (imagesChanged | zoomChanged);
        }

        public bool GetImagePositionRotation(string key, JaltaRa.PointD pos, JaltaRa.PointD screenOrBitmapCenterPointD, ref float refRotation)
        {
            if (currentTaskMng != null)
            {
                return currentTaskMng.GetDGSToolPosition(key, pos, screenOrBitmapCenterPointD, ref refRotation);
            }
            return false;
            
        }

        /// <summary>
        /// Redisplays buttons as if menuLayout were current, then restores CurrentMenu. The other
        /// side effects of SetCurrentMenuOrCommand, such as closing managers, still happen.
        /// </summary>
        public virtual void RedisplayAfterConsoleSelection(DrawAreaControl drawArea, string menuLayout, bool reverse)
        {
            string cmenu = CurrentMenu;
            SetCurrentMenuOrCommand(ref menuLayout);

			ResetConsoleToolImages(cmenu);
            SelectConsoleButtons(drawArea, menuLayout);
           
            CurrentMenu = cmenu;            
        }
        
        /// <summary>
        /// Layer console calls for put, ABC layer
        /// </summary>
        public virtual void SelectConsoleButtons(DrawAreaControl drawArea, string menuLayout)
        {
            if (drawArea == null) { return; }
            
            if (menuLayout == "Menu.400.419" || menuLayout == "Menu.400.423")
            {
                _app.PgmSet.GetToolSettings.LastToolMandrelVisible = (menuLayout == "Menu.400.423");

                drawArea.SelectConsoleButton((menuLayout == "Menu.400.423") ? "Menu.400.419" : "Menu.400.423", false);
                drawArea.SelectConsoleButton(menuLayout);
                drawArea.PostCommandReDrawAllConsoleDelay();
            }
            else if (menuLayout == "RebuildAll")
            {
                if (IsTraceActive && !IsConsoleOpenInProgress && RebuildAllCount > 2)
                {
                    drawArea.SelectConsoleButton("Menu.400.419", false);
                    drawArea.SelectConsoleButton("Menu.400.423", false);
                }
            }
            else if (menuLayout == "After.RebuildAll")
            {
                if (IsDrawMouseInUse == false && IsDrawActive && !_app.IsDGSValronia) 
                {
                    drawArea.SelectConsoleButton("Menu.500.422");
                }
            }
            else if (menuLayout == "ZoomClear")
            {
                drawArea.SelectConsoleButton("Menu.400.433", false);
                drawArea.SelectConsoleButton("Menu.400.425", false);
                drawArea.SelectConsoleButton("Menu.400.426", false);
                drawArea.ToolMng.ClearSelectedToolKey("Menu.400.433");
                drawArea.ToolMng.ClearSelectedToolKey("Menu.400.425");
                drawArea.ToolMng.ClearSelectedToolKey("Menu.400.426");
                drawArea.SelectConsoleButton("Menu.400.452",false);
            }
        }

		public static bool IsMainMenuRequested(string menu)
		{
			// Both main menu variants count as main.
			return (menu == "Menu.100" || menu == "Menu.102");
		}

		/// <summary>
		///  Used for handling active cut overide etc;
		/// </summary>
		public string GetMenuCommand()
		{
			if (IsMainMenu)
			{
				 return GetMainMenuCommand();
			}
			else
			{
                return CurrentMenu;
            }
		}

		public string GetMainMenuCommand()
		{
			if (!DGS.IsFileNameSet())
			{
				return "Menu.100";
			}
			else
			{
				return "Menu.102";
			}
		}

        /// <summary>
        /// Handles context ("Menu.900") and "Context.Clear.All" commands. It may rebuild or hide
        /// the menu or post the selected item's command. Returns false only when nothing applied,
        /// and true when there is no right-click manager.
        /// </summary>
        public bool RightClickFunction(DrawAreaControl drawArea, string command, ref bool cancelFunction)
        {
            if (currentRightClickMng == null)
            {
                return true;
            }

            bool isContextCommand = command.StartsWith("Menu.900");
            if (isContextCommand)
            {
                currentRightClickMng.ClearCurrentMenuEvent();
            }

            bool retVal = true;
            string currentCommand = "";
            // A selection made before this command is remembered, so its command can be posted
            // after the toggle.
            bool itemSelected = currentRightClickMng.GetData("ItemSelected") == "true";
            if (itemSelected)
            {
                currentCommand = currentRightClickMng.GetData("CurrentCommand");
            }

            if (command == "Context.Clear.All")
            {
                itemSelected = false;
                currentCommand = "";
            }

            if (isContextCommand || command == "Context.Clear.All")
            {
                // If the menu page number changes during the toggle, "Context.More" is posted.
                string menuNumber = currentRightClickMng.GetData("Menu.Number");
                currentRightClickMng.ToggleEvent(command);
                cancelFunction = currentRightClickMng.GetData("CancelNow") == "true";

                if (currentRightClickMng.GetData("BuildMenu") == "true")
                {
                    BuildContextMenu(drawArea, false);
                    drawArea.PostCommand("Redraw.All", 100);
                    toolMng.ClearSelectedToolKey(command);
                }
                else if (currentRightClickMng.GetData("HideMenu") == "true")
                {
                    drawArea.LayerMng.DeleteConsoleLayer(currentRightClickMng.GetConsoleLayerNumber());
                    drawArea.PostCommand("Redraw.All", 100);
                    toolMng.ClearSelectedToolKey(command);
                }
                else if (itemSelected || currentRightClickMng.GetData("ItemSelected") == "true")
                {
                    toolMng.ClearSelectedToolKey(currentRightClickMng.GetArrayData("NotSelected"));
                    DisplayMessagesNow("CurrentCommandHelp");
                    if (string.IsNullOrEmpty(currentCommand))
                    {
                        currentCommand = currentRightClickMng.GetData("CurrentCommand");
                    }
                    drawArea.PostCommand(currentCommand);
                    if (itemSelected)
                    {
                        SetData("Reset.Right.Click", null);
                    }
                }
                else
                {
                    retVal = false;
                }

                if (menuNumber != currentRightClickMng.GetData("Menu.Number"))
                {
                    drawArea.PostCommand("Context.More");
                }
                drawArea.ViewRefresh();
            }

            return retVal;
        }

        public void ClearContextMenuCurrentName()
        {
            if (currentRightClickMng != null)
            {
                currentRightClickMng.SetData("ToolMenuName", "");
            }
            ToggleEvent("CancelFunction");
        }

        /// <summary>
        /// Hides the LED while the mouse is in use, then rebuilds the context menu when forced or
        /// when the manager asks for it.
        /// </summary>
        public void RebuildContextMenu(DrawAreaControl drawArea, bool force, bool skipSelections)
        {
            if (currentTaskMng != null && currentTaskMng.IsDataTrue("Use.Mouse"))
            {
                drawArea.LedShowHide(false);
            }

            if (currentRightClickMng != null)
            {
                if (force || currentRightClickMng.GetData("BuildMenu") == "true")
                {
                    BuildContextMenu(drawArea, skipSelections);
                }
            }
        }

        public void BuildContextMenu(DrawAreaControl drawArea, bool skipSelections)
        {
            BuildContextMenu(drawArea, -1, skipSelections, false);
        }

        public void BuildContextMenu(DrawAreaControl drawArea, string currentMenu, bool skipSelections)
        {
            if (currentRightClickMng != null)
            {
                currentRightClickMng.SetData("ToolMenuName", currentMenu);
            }
            BuildContextMenu(drawArea, -1, skipSelections, false);
        }

        /// <summary>
        /// Draws the right-click menu items into a console layer, optionally clearing selections.
        /// Page -1 uses the manager's current page; any other page advances the manager until it
        /// reports that page.
        /// </summary>
        public void BuildContextMenu(DrawAreaControl drawArea, int page, bool skipSelections, bool firstTime)
        {
            if (currentRightClickMng == null)
            {
                return;
            }

            ArrayList items = currentRightClickMng.GetArrayData("BuildMenu");
            if ((items != null) && (items.Count > 0))
            {
                if (skipSelections)
                {
                    foreach (ConsoleMenuItem cmi in items) { cmi.Selected = false; }
                }

                int menuNumber = page;
                if (page == -1)
                {
                    menuNumber = currentRightClickMng.GetNumber();
                }
                else
                {
                    while (currentRightClickMng.GetNumber() != page)
                    {
                        currentRightClickMng.NextNumber();
                    }
                }

                // A console layer number is assigned the first time the menu is drawn.
                if (currentRightClickMng.GetConsoleLayerNumber() < 1)
                {
                    currentRightClickMng.SetConsoleLayerNumber(drawArea.LayerMng.GetNextConsoleLayerNo());
                }

                drawArea.CreateAndLoadConsoleMenuFromArray("BuildMenu", items, menuNumber, false, currentRightClickMng.GetConsoleLayerNumber(), skipSelections, firstTime);
            }
        }

        /// <summary>
        /// First-time registration shows the registration balloon and returns true. Otherwise it
        /// returns whether a startup message was shown.
        /// </summary>
        public bool DisplayStartMessage(DrawAreaControl drawArea)
        {
            if (drawArea.ProfileMng.FirstTimeRegister)
            {
                this.parent.ShowBalloon("DGS.Register");
            }
            else
                return DisplayMessagesNow("Startup");

            return true;
        }

        /// <summary>
        /// Shows balloons for a message group. For "Startup" it checks the tool state for setup and
        /// cut menus; other groups show stored task or help messages. Returns true only for startup
        /// messages that ask for setup or report missing offsets.
        /// </summary>
        public bool DisplayMessagesNow(string command)
        {
            bool retValue = false;
            switch (command)
            {
                case "Startup":
                case "Startup2":
                    if (CurrentMenu == "Menu.221")
                    {
                        if (!BladeOrCutterSymbol.GetFileExists())
                        {
                            parent.ShowBalloon("DGS.Select.Ref.Tool");
                        }
                        else if (!BladeOrCutterSymbol.IsReference)
                        {
                            parent.ShowBalloon("DGS.Change.To.Ref.Tool");
                        }
                    }
                    else if (CurrentMenu == "Menu.223")
                    {
                        if (!DgsToolMng.IsLastRefTool())
                        {
                            parent.ShowBalloon("DGS.Exit.For.Ref.Tool");
                        }
                        else if (!BladeOrCutterSymbol.GetFileExists() || BladeOrCutterSymbol.IsReference)
                        {
                            parent.ShowBalloon("DGS.Select.Non.Ref.Tool");
                        }
                        else if ((command == "Startup2") && !DgsToolMng.IsRefToolSetupAllowed)
                        {
                            parent.ShowBalloon("DGS.Setup.Ref.Tool.Required");
                        }
                    }
                    else if (CurrentMenu == "Menu.600")
                    {
                        if (DGS.IsToolSetupRequired())
                        {
                            if (DGS.SetupRequiredNow && !BladeOrCutterSymbol.IsValidOffset)
                            {
                                ShowBalloonAndStoreMessage("DGS.No.Tool.Offsets");
                                
                                // Waits about 1.5 s (five pauses of 300 ms) so the offset warning
                                // is seen before the setup prompt.
                                for (int ix = 0; ix < 5; ix++)
                                {
                                    Platform.Execute(Task.DoEvents);
                                    System.Threading.Thread.Sleep(300);
                                }
                                
                                parent.ShowBalloon("DGS.Job.Setup.Now");
                                DGS.SetupRequiredNow = false;
                                retValue = true;
                            }
                            else if (DGS.SetupRequiredNow)
                            {
                                parent.ShowBalloon("DGS.Job.Setup.Now");
                                DGS.SetupRequiredNow = false;
                                retValue = true;
                            }
                            else if (!BladeOrCutterSymbol.IsValidOffset)
                            {
                                ShowBalloonAndStoreMessage("DGS.No.Tool.Offsets");
                                retValue = true;
                            }
                        }
                        else if (DGS.SetupRequiredNow)
                        {
                            parent.ShowBalloon("DGS.Job.Setup.Now");
                            DGS.SetupRequiredNow = false;
                            retValue = true;
                        }
                    }
                    else if (IsDROMode() && DGS.IsDGSLathe && !string.IsNullOrEmpty(GetLastDataFilePath()) && DGS.IsToolSetupRequired() && !CuttingRefTool.IsReferenceToolAvailable())
                    {
                        retValue = true;
                        if (CuttingRefTool.IsReferenceToolChosen())
                        {
                            parent.ShowBalloon("DGS.DRO.Only.Setup");
                        }
                        else
                        {
                            parent.ShowBalloon("DGS.DRO.Only.Ref.Tool");
                        }
                    }
                    break;
                case "NoRefTool":
                case "SetupAndNoRefTool":
                    _app.SetMessagePosition(3);
                    parent.ShowBalloon("DGS." + command);
                    break;
                case "Message":
                    if (currentTaskMng == null) {break;}
                    // The message is shown once and then cleared in the task manager.
                    string message = currentTaskMng.GetData(command);
                    if (string.IsNullOrEmpty(message)) { break; }
                    parent.ShowBalloon(message);
                    currentTaskMng.SetData(command, "");
                    break;
                case "CurrentTaskError":
                    if (currentTaskMng == null || string.IsNullOrEmpty(currentTaskMng.ErrorText)) { break; }
                    parent.ShowBalloon(currentTaskMng.ErrorText);
                    break;
                case "CurrentCommandHelp":
                    if (currentRightClickMng == null) { break; }
                    parent.ShowBalloon(currentRightClickMng.GetData(command));
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Shows the message and queues it, unless the same text (ignoring case) is already queued.
        /// </summary>
        private void ShowBalloonAndStoreMessage(string message)
        {
            bool exists = false;
            if (errorToastStack.Count > 0)
            {
                foreach (string storedMessage in errorToastStack)
                {
                    if (string.Compare(storedMessage, message, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        exists = true;
                    }
                }
            }

            if (!exists) { errorToastStack.Add(message); }
            parent.ShowBalloon(message);
        }

        /// <summary>
        /// Shows and removes queued messages oldest first, skipping empty ones. Off Android it
        /// pauses about 0.5 s between messages.
        /// </summary>
        private void ShowBalloonsFromStack()
        {
            if (errorToastStack.Count > 0)
            {
                while (true)
                {
                    if (errorToastStack.Count == 0) { break; }
                    string error_msg = (string)errorToastStack[0];
                    errorToastStack.RemoveAt(0);
                    if (string.IsNullOrEmpty(error_msg)) { continue; }
                    parent.ShowBalloon(error_msg);
                    if (!Platform.IsAndroid)
                    {
                        for (int ix = 0; ix < 5; ix++)
                        {
                            Platform.Execute(Task.DoEvents);
                            Thread.Sleep(100);
                        }
                    }
                }
            }
        }

		/// <summary>
		///  Used for handling Readout entry
		/// </summary>
		public void SetReadoutVisible(string data)
		{
			if (currentTaskMng != null) { currentTaskMng.SetReadouts(data); }
		}

		/// <summary>
		///  Used for handling Readout entry
		/// </summary>
		public bool IsReadoutReadonly(ref string cmd)
		{
			if (currentTaskMng != null) { return currentTaskMng.IsReadoutReadonly(ref cmd); }
			return false;
		}

		/// <summary>
		///  Used for handling Readout entry
		/// </summary>
		public void SetReadoutVisible(int ix, bool visible)
		{
			if (currentTaskMng != null) { currentTaskMng.SetReadoutVisible(ix, visible); }
		}

		/// <summary>
		///  Used to Display current Readout Properties
		/// </summary>
		public string GetReadoutVisible()
		{
			// Without a task manager, all nine readouts (indexes 0 to 8) count as visible.
			if (currentTaskMng != null) { return currentTaskMng.GetReadoutVisible(); }
			return "111111111";
		}

		/// <summary>
		/// Readouts 6 and 8 belong to Z and are hidden when the Z axis is hidden. Otherwise
		/// visibility comes from the task manager, or is true without one.
		/// </summary>
		private bool IsReadoutVisible(int ix)
		{
            // Z readouts hidden when the Z axis is hidden
            if (ix == 8 || ix == 6)
            {
                if (DGS.hideAxisZ)
                {
                    return false;
                }
            }

			return ((currentTaskMng == null) || currentTaskMng.IsReadoutVisible(ix));
		}

		/// <summary>
		/// Sets readouts and their visibility for a tool start or a query. Because the checks use
		/// Contains, "QueryPointAndLine" must come before "QueryLine" and "QueryPoint", and
		/// "QueryPointOffset" before "QueryPoint".
		/// </summary>
		public bool SetConsoleReadouts(string command, string tool)
		{
			if (command.Contains("Start"))
			{
				switch (tool)
				{
					case "ToolRectangle": SetReadoutQDXYZ(0); ToggleEvent("hide.brgdst"); ToggleEvent("start.move"); break;
					case "ToolPoint": SetReadoutQDXYZ(0); ToggleEvent("hide.brgdst"); ToggleEvent("start.move"); break;
					case "ToolLine": ToggleEvent("show.brgdst"); ToggleEvent("end.move"); break;
					case "ToolPolygon": ToggleEvent("show.brgdst"); ToggleEvent("end.move"); break;
					// Keyboard and arc tools start with bearing 360 and zero distance and moves.
					case "ToolDGSKeyboard": DGSReadoutQB = 360; DGSReadoutQD = 0; SetReadoutQDXYZ(0); ToggleEvent("show.brg"); ToggleEvent("end.move"); break;
					case "ToolArcCircle": DGSReadoutQB = 360; DGSReadoutQD = 0; SetReadoutQDXYZ(0); ToggleEvent("show.dst"); ToggleEvent("end.move"); break;
					case "ToolLineArcTrace":
					case "ToolPolygonClear": DGSReadoutQB = 360; DGSReadoutQD = 0; SetReadoutQDXYZ(0); break;
					default: SetReadoutQDXYZ(0); break;
				}
				return true;
			}
			else if (command.Contains("QueryPointAndLine"))
			{
				bool b1 = this.ToggleEvent( "show.brgdst");
				bool b2 = false, b3 = false;
				if (command.Contains(".H")) {b2 = this.ToggleEvent( "start.move.H");}
				else if (command.Contains(".V")){b2 = this.ToggleEvent( "start.move.V");}
				else {b3 = this.ToggleEvent( "start.move");}
				return b1 || b2 || b3;
			}
			else if (command.Contains("QueryLine"))
			{
				bool b1 = this.ToggleEvent("show.brgdst");
				bool b2 = this.ToggleEvent("end.move");
				return b1 || b2;
			}
            else if (command.Contains("QueryPointOffset"))
			{
				return this.ToggleEvent("show.move.1");
			}
			else if (command.Contains("QueryPoint"))
			{
				bool b1 = this.ToggleEvent( "hide.brgdst");
				bool b2 = this.ToggleEvent( "start.move");
				return b1 || b2;
			}
			else if (command.Contains("QueryArc"))
			{
				bool b1 = this.ToggleEvent( "show.brgdst");
				bool b2 = this.ToggleEvent( "start.move");
				return b1 || b2;
			}
			else
			{
				return false;
			}
		}

        /// <summary>
        /// The offset key makes the keyboard follow up with a path clear. In setup the keyboard
        /// returns to the current menu.
        /// </summary>
        public void SetReadoutNextCommand(string key)
        {
            if (key == "Menu.400.448")
            {
                KeyboardPostCommand = "20.Clear.Path";
            }
            else if (currentTaskMng is WorkSetupManager)
            {
                KeyboardPostCommand = CurrentMenu;
            }
        }

		public void SetReadoutQDXYZ(JaltaRa.PointD data)
		{
            SetReadoutQDXYZ(data.X, false, Symbols.Axis.X_Axis);
			SetReadoutQDXYZ(data.Y, false, Symbols.Axis.Y_Axis);
		}

		/// <summary>
		/// The Z readout shows the height on touch products; elsewhere it copies Y.
		/// </summary>
		public void SetReadoutQDXYZ(JaltaRa.PointD data, float height)
		{
			SetReadoutQDXYZ(data.X, false, Symbols.Axis.X_Axis);
			SetReadoutQDXYZ(data.Y, false, Symbols.Axis.Y_Axis);
			if (this.DGS.IsDGSMCTouch)
			{
                SetReadoutQDXYZ(height, false, Symbols.Axis.Z_Axis);
                return;
			}
			SetReadoutQDXYZ(data.Y, false, Symbols.Axis.Z_Axis);
		}

		public void SetReadoutQDXYZ(JaltaRa.PointD data,bool offset)
		{
			SetReadoutQDXYZ(data.X, offset, Symbols.Axis.X_Axis);
			SetReadoutQDXYZ(data.Y, offset, Symbols.Axis.Y_Axis);
		}

		/// <summary>
		/// New Entry on Touch Display (not PnF DRO)
		/// </summary>
		public void SetReadoutQDXYZ(double data, bool offset, Symbols.LatheAxis latheAxis)
		{
			SetReadoutQDXYZ(data, offset, (Symbols.Axis)latheAxis);
		}

		/// <summary>
		/// Sets all three relative readouts to one value, e.g. 0 to reset them.
		/// </summary>
		public void SetReadoutQDXYZ(double data)
		{
			this.DGSReadoutQDX = data;
			this.DGSReadoutQDY = data;
			this.DGSReadoutQDZ = data; 
		}

		public void SetReadoutQDXYZ(double data, Symbols.Axis axis)
		{
            SetReadoutQDXYZ(data, false, axis);
		}

        /// <summary>
        /// Offset mode adds to the axis readout, otherwise it replaces it.
        /// </summary>
        public void SetReadoutQDXYZ(double data, bool offset, Symbols.Axis axis)
        {
            switch (axis)
            {
                case Symbols.Axis.X_Axis:
                    if (offset)
                    {
                        DGSReadoutQDX += data;
                    }
                    else
                    {
                        DGSReadoutQDX = data;
                    }
                    break;

                case Symbols.Axis.Y_Axis:
                    if (offset)
                    {
                        DGSReadoutQDY += data;
                    }
                    else
                    {
                        DGSReadoutQDY = data;
                    }
                    break;

                case Symbols.Axis.Z_Axis:
                    if (offset)
                    {
                        DGSReadoutQDZ += data;
                    }
                    else
                    {
                        DGSReadoutQDZ = data;
                    }
                    break;
            }
        }

        /// <summary>
        /// Called after user edit to set tool offset
        /// </summary>
        public void SetReadoutValueInputByUser(string key, double distance, double bearing)
        {
            if (key == "Menu.400.442" || key == "Readout.BearingFrom")
            {
                DGSReadoutQB = bearing;
            }
            else if (key == "Menu.400.443" || key == "Readout.Distance")
            {
                DGSReadoutQD = distance;
            }
            else if (key == "Menu.400.444" || key == "Readout.DX")
            {
                DGSReadoutQDX = distance;
            }
            else if (key == "Menu.400.445" || key == "Readout.DY")
            {
                DGSReadoutQDY = distance;
            }
            else if (key == "Menu.400.446" || key == "Readout.DZ")
            {
                DGSReadoutQDZ = distance;
            }
            else if (key == "Menu.400.448")
            {
                SetMandrelCutterOffsetInput(distance);
                LastMandrelCutterOffset = (float)distance;
            }
            else if (key == "135")
            {
                this.EditMng.CurrentTextEntry = distance.ToString();
            }
        }
        
        public void SetReadoutBearingDistanceValues(double brg, double dst)
        {
            DGSReadoutQB = brg;
            DGSReadoutQD = dst;
        }

        public void SetReadoutMoveValues(double relativeMoveX, double relativeMoveY)
        {
            DGSReadoutQDX += relativeMoveX;
            DGSReadoutQDY += relativeMoveY;
        }

		public void SetReadoutMoveAbsoluteValues(JaltaRa.PointD start, JaltaRa.PointD current)
        {
            DGSReadoutQDX = current.X -start.X;
            DGSReadoutQDY = current.Y -start.Y;
        }

        /// <summary>
        /// Adds a mandrel move to the X, Y and Z readouts. Returns false when all three parts are
        /// zero.
        /// </summary>
        public bool SetReadoutMoveValues(JaltaRa.PointF3D mandrelDelta)
        {
            if (!SurveyMaths.iszero(mandrelDelta.X)
            || !SurveyMaths.iszero(mandrelDelta.Y)
            || !SurveyMaths.iszero(mandrelDelta.Z))
            {
                SetReadoutMoveValues(mandrelDelta.X, mandrelDelta.Y);
                DGSReadoutQDZ += mandrelDelta.Z;
                return true;
            }

            return false;
        }

        public void ClearLastFilePath()
        {
            DGS.ClearLastFilePath();
        }

        /// <summary>
        /// Saves job, tool and reference tool paths to the settings, skipping any that are null.
        /// </summary>
        public void SetLastFilePathAndFolder(FileFolderManager filedata, FileFolderManager tooldata, SELDAVEXLatheSettings reftooldata)
        {
            if (filedata != null)
            {
                PgmSet.GetToolSettings.SetLastDSGFileInfo(filedata);
            }
            if (tooldata != null)
            {
                PgmSet.GetToolSettings.SetLastDGSToolFileInfo(tooldata, this.DgsToolMng.GetLastRefToolFilePath());
            }
            if (reftooldata != null)
            {
                PgmSet.GetToolSettings.SetReferenceToolSettings(reftooldata);
            }
        }

        /// <summary>
        /// Stores a user's file choice for the current file screen: a job file (a lathe job then
        /// needs its setup move), or a tool file. A tool chosen for the reference setup page also
        /// becomes the reference tool. All paths are then saved.
        /// </summary>
        public void SetLastFileUserSelection(string fileFullPath)
        {
            if (!string.IsNullOrEmpty(fileFullPath))
            {
                if (CurrentMenu == "Menu.150")
                {
                    DGS.FileRenamePending = false;
                    DGS.SetLastFilePath(fileFullPath);
					if (DGS.IsDGSLathe) {this.WorkSetupResetYRequired = true;}
                }
                else if (CurrentMenu == "Menu.152")
                {
                    if (_app.Routing.GetReturn(CurrentMenu) == "Menu.221")
                    {
                        CuttingRefTool.SetLastFilePath(fileFullPath);
                    }
					CuttingAnyTool.SetLastFilePath(fileFullPath);
                }
                else if (CurrentMenu == "Menu.154")
                {
                    CuttingAnyTool.SetLastFilePath(fileFullPath);
                }

				SetLastFilePathAndFolder(DGS, CuttingAnyTool, CuttingRefTool);
			}
		}

        public string SetLastDataFilePath(string path)
        {
            return SetLastDataFilePath(path, false);
        }
		
		/// <summary>
		/// Sets the job path while keeping the setup-required flag. "changed" is true when the path
		/// equals the current one (ignoring case), so only a different path resets the offset and
		/// can be marked as new.
		/// </summary>
		public string SetLastDataFilePath(string path, bool newfile)
		{
            bool ftw = DGS.SetupRequiredNow;
            bool changed =  (String.Compare(DGS.GetLastFilePath(), path, StringComparison.OrdinalIgnoreCase) == 0);
            if (!changed)
            {
                LastMandrelCutterOffset = DGS.offsetDefault;
            }
            DGS.SetLastFilePath(path);
            if (newfile && !changed)
            {
                DGS.SetLastNewFilePath();
            }
            else if (DGS.LastNewFileChanged())
            {
                DGS.ClearLastNewFile();
            }
            DGS.SetupRequiredNow = ftw;
		    return this.DGS.GetLastFilePath();
		}

        public bool IsDisplayNewFile { get { return (string.IsNullOrEmpty(this.DGS.GetLastFilePath())); } }

        /// <summary>
        /// Returns the path only if the file exists. With InUseAndExists it also requires cut, draw
        /// or trace to be active.
        /// </summary>
        public string GetLastDataFilePath(bool InUseAndExists)
		{
			if (InUseAndExists && !IsDataFileInUse) { return null; }
			string filepath = GetLastDataFilePath();
			
			if (System.IO.File.Exists(filepath))
			{
				return filepath;
			}
			return null;
		}

		/// <summary>
		/// Lower-case name without extension, or the string "null" when the file does not exist.
		/// This is also the zoom dictionary key.
		/// </summary>
		public string GetLastDataFileNameOnly()
		{
			string path = GetLastDataFilePath();
			if (System.IO.File.Exists(path))
			{
                return System.IO.Path.GetFileNameWithoutExtension(path).ToLower();
			}
			else
			{
				return "null";
			}
		}

        /// <summary>
        /// Falls back to the default folder, keeping the file name, when the path or its folder is
        /// missing, or when folder index 6 points to a path with no ready drive. folderChange is
        /// then set.
        /// </summary>
        public string GetLastDataFilePathValidPathOnly(ref bool folderChange)
        {
            bool reset = false;
            string path = this.DGS.GetLastFilePath();
            string dir = System.IO.Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            {
                reset = true;
            }
            else if (this.DGS.GetFolderIndex() == 6)
            {
                reset = !this.IsUSBPathValid(dir);
            }

            if (reset)
            {
                folderChange = true;
                this.DGS.SetLastFolderAndFolderPath(null);
                this.DGS.SetLastFileName(Path.GetFileName(path));
                path = this.DGS.GetLastFilePath();
            }
            

            return (path);
        }
        
        /// <summary>
        /// True when some ready drive's root equals any ancestor of the path, or starts with a
        /// shorter ancestor. For example, "E:\Jobs\A" gives "E:\Jobs\A", "E:\Jobs" and "E:\", which
        /// matches drive "E:\".
        /// </summary>
        public bool IsUSBPathValid(string folderPart)
        {
            if (string.IsNullOrEmpty(folderPart)) { return false; }
            
            bool retVal = false;
            string[] local = GetBaseFolders(folderPart );
            DriveInfo[] drives = DriveInfo.GetDrives();
            for (int drivecount = 0; drivecount < drives.Length; drivecount++)
            {
                foreach (string base_folder in local)
                {          
                    if (string.Compare(drives[drivecount].Name, base_folder, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!drives[drivecount].IsReady) { continue; }
                        retVal = true;
                        break;
                    }
                    else if ((base_folder.Length < drives[drivecount].Name.Length) && 
                        (string.Compare(drives[drivecount].Name.Substring(0, base_folder.Length), base_folder, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        if (!drives[drivecount].IsReady) { continue; }
                        retVal = true;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Lists the path followed by each parent directory up to the root, where GetDirectoryName
        /// returns null or empty.
        /// </summary>
        public string[] GetBaseFolders(string path)
        {
            ArrayList items = new ArrayList(){path};
            string lastpath;
            while (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(Path.GetDirectoryName(path)))
            {
                lastpath = Path.GetDirectoryName(path);
                items.Add(lastpath);
                path = lastpath;
            }

            return CStools.ArrayListToStringArray(items);
        }

        /// <summary>
        /// Get Last Known File Name in use
        /// </summary>
        public string GetLastDataFilePath()
        {
            return DGS.GetLastFilePath();
        }

        #endregion
        #region MarksOffline
        public string TranslateBalloonMessage(string msg)
        {
            return TranslateBalloonMessage(msg, "");
        }

        /// <summary>
        /// Only the "Keyboard" message is translated. Known commands map to fixed prompt keys, and
        /// the keyboard codes follow KeyboardPostCommand. Otherwise it falls back: "Menu.x" becomes
        /// "DGS.Keyboard.x", other text becomes "DGS.Keyboard." plus the text, and "DGS…" is kept
        /// as given.
        /// </summary>
        public string TranslateBalloonMessage(string msg, string fromCommand)
        {
            if (msg == "Keyboard")
            {
                switch (fromCommand)
                {
                    case "Menu.221.264":
                    case "Menu.223.264":
                        return ("DGS." + msg + ".Diameter");

                    case "Menu.340.357":
                    case "Menu.340.358":
                    case "Menu.340.359":
                        return ("DGS." + msg + ".Ticks");

                    case "Menu.400.436":
                    case "Menu.400.437":
                    case "Menu.620.110":
                    case "Menu.620.112":
                    case "Menu.620.114":
                        return ("DGS." + msg + ".Setup");

                    case "Menu.400.441":
                        return ("DGS." + msg + ".Edge.Finder");

                    case "Menu.400.442":
                    case "Readout.BearingFrom":
                        return ("DGS." + msg + ".BearingFrom");

                    case "Menu.400.443":
                    case "Readout.Distance":
                        return ("DGS." + msg + ".Distance");

                    case "Menu.400.440":
                    case "Menu.400.444":
                    case "Menu.400.445":
                    case "Readout.DY":
                    case "Menu.400.446":
                    case "Readout.DZ":
                    case "Menu.400.444.Edit":
                    case "Menu.400.445.Edit":
                    case "Menu.400.446.Edit":
                        return ("DGS." + msg + ".Coord");

                    case "Menu.400.437.Edit":
                        return ("mc." + msg + ".Code");

                    case "Readout.DX":
                        if (!IsData("qdx.offset"))
                        {
                            return ("DGS." + msg + ".Coord");
                        }
                        return ("DGS." + msg + ".Offset.Point");

                    case "Menu.400.447":
                        return ("DGS." + msg + ".Cutter");

                    case "Menu.400.448":
                        return ("DGS." + msg + ".Offset");

                    case "DGS.Keyboard.100":
                    case "DGS.Keyboard.120":
                    case "DGS.Keyboard.130":
                    case "DGS.Keyboard.135":
                        // A post command containing "Settings" gives no prompt; "DGS…" commands
                        // are used as given, and others get a "DGS." prefix.
                        if (!string.IsNullOrEmpty(KeyboardPostCommand))
                        {
                            if (KeyboardPostCommand.Contains("Settings"))
                            {
                                return ("");
                            }
                            else if (KeyboardPostCommand.StartsWith("DGS"))
                            {
                                return (KeyboardPostCommand);
                            }
                            else
                            {
                                return ("DGS." + KeyboardPostCommand);
                            }
                        }
                        return (fromCommand);

                    case "Draw.Segments":
                        return ("DGS." + msg + ".Equal.Segments");

                    case "Draw.Segment":
                        return ("DGS." + msg + ".Distance.From.Start");

                    case "Draw.RotateBy":
                        return ("DGS." + msg + ".Rotate.By");
                }

                if (!string.IsNullOrEmpty(fromCommand))
                {
                    if (fromCommand.StartsWith("DGS")) { return (fromCommand); }
                    else if (fromCommand.StartsWith("Menu"))
                    {
                        return ("DGS." + msg + fromCommand.Replace("Menu", ""));
                    }
                    else
                    {
                        return ("DGS." + msg + "." + fromCommand);
                    }
                }
            }
            return msg;
		}
		#endregion
        #region general

        public static bool IsDGSImageSquare(string key)
        {
			// These image keys are drawn square.
			if (key == "Menu.600.463" || key == "Menu.600.464" || key == "Guide.400") { return true; }
			return false;
        }

		public static bool IsDGSCutterOrMandrel(string key)
		{
			// Keys of the mandrel and cutter images.
			if (key == "Mandrel.400" || key == "Cutter.600") { return true; }
			return false;
		}

		#endregion
    }
}
