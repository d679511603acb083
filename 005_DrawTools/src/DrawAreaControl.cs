/*
 * Hosts the drawing area: it owns the managers for layers, tools, profiles, files, paint state and
 * the machine console, wires them together, and drives redraws and the document's dirty flag.
 * Start-up runs in a fixed order: the constructor creates the managers that need only the program
 * settings and then calls InitialisePlatform. Initialize_Start creates most of the remaining
 * managers and loads the profile, Initialize_PreOpen starts the tools, and Initialize_End creates
 * the DGS manager, sizes the view and loads the console buttons. Final tears everything down. The
 * many empty or default-returning virtual members are the only platform hooks (view size, cursor,
 * graphics, LEDs) that the rest of the class calls.
 */
using System;
using System.IO;
using System.Security;
using Base;
using Base.Drawing;
using Base.Enums;
using Base.Images;
using Base.Interfaces;
using Base.Maths;
using CommonSettings;
using CommonSettings.Files;
using ControlBase.CaldeLin;
using ControlManagerConsole;
using File_MCD;
using File_MCD.Entities;
using File_MCD.Enums;
using DrawTools.Commands;
using DrawTools.App;
using DrawTools.AssemblyDetector;
using DrawTools.DGS;
using DrawTools.Interactive.Base;
using DrawTools.Interactive.State;
using DrawTools.Mainline;
using DrawTools.PreScan;
using Support;
using Tools;
using Tools.Geometry;
using Point = Base.Drawing.Point;
using Size = Base.Drawing.Size;
using DGS;
using PDN_Resources = ResourcesBase.PDN_Resources;
namespace DrawTools
{
    public partial class DrawAreaControl : IDisposable
    {
        public const int VIEW_RECTANGLE_WIDTH = 340;
        public const int VIEW_RECTANGLE_HEIGHT = 240;

        private long cntr;
        private long setStateCntr;
        public int StartCount;
        public int ReStartCount;
        public long MouseClickLastTicks;
        public object LastMouseClickEventsObject;
        private bool traceShiftKey;
        private DrawToolSnapType _LastSnap;
        /// <summary>
        /// Set in Initialize_Start from MC_Constants. DRAWING_SCALE_ADJUST is then computed as
        /// DRAWING_CONVERT / MILLIMETRE_CONVERT, so all three stay zero until that call has run.
        /// </summary>
        public double DRAWING_CONVERT;
        public double MILLIMETRE_CONVERT;
        public double DRAWING_SCALE_ADJUST;
        public bool StartupTests;
        public bool AllowDuplicatePoint;
        public bool DGSPanLoop;
        /// <summary>
        /// Holds the data for a single handover: GetModalToolData returns it and clears it, so a
        /// second read gets null until it is set again.
        /// </summary>
        public string[] ModalToolData;
        public object SendMessageResponse;
        public object SendMessageResponseSaved;
        /// <summary>
        /// Assigned only in the constructor and exposed read-only through App and GetApp.
        /// </summary>
        private AppManager _app;
        public IViewForm Owner;
        public DocManagerBase DocMng;
        public ToolManager ToolMng;
        public SpecialNameManager NameMng;
        public ProfileManager ProfileMng;
        public DrawControlManager DcmMng;
        public PostManager PostMng;
        public FileHelpers FileMng;
        public SymbolManager SymMng;
        public PostBackManager PostBackMng;
        public ClipboardManager ClipMng;
        public JobLogManager JobLogMng;
        public ListAnchorSelectionManager AnchorManager;
        public LicenceManager LicenceMng;
        public TipTopicManager TipMng;
        public GuideManager GuideMng;
        public FormFactoryBase FormFactory;
        public MenuFactoryBase MenuFactory;
        protected ConsoleMenuAndButtonManager CbmMng;
        private TriMng _CurrentTriangle;
        public FileOpenManager FileOpenMng;
        public LayerManager LayerMng;
        public MCDManager MCDMng;
        public MCD mcd;
        public DGSManagerBase DgsMng;
        public DGSKeyboardManager DgsKeyboardMng;
        public Layer PlotLayer;
        protected DrawingManager _drawingMng;
        /// <summary>
        /// Filled only through StartPrintManager, which the PrintMng getter calls when this field
        /// is null. Final checks the field directly so that shutdown never triggers a creation.
        /// </summary>
        protected PrintManagerBase _printMng;
        public int PaintTraceCnt;
        /// <summary>
        /// The four off-screen bitmaps are always disposed and reallocated together by
        /// SizeDrawArea, and each is sized to the current device view.
        /// </summary>
        protected BitmapObject offScreenBackBmp;
        BitmapObject offScreenBackBmpImages;
        BitmapObject offScreenBackBmpFinal;
        BitmapObject offScreenBackBmpConsole;
        /// <summary>
        /// The device size the bitmaps were last built for. SizeDrawArea compares it with
        /// GetDeviceViewSize to detect a resize.
        /// </summary>
        private Size _lastBmpSize;
        private Size _deviceSize;
        /// <summary>
        /// The drawing size fitted to the device by SetDeviceSizeAndScale and returned by
        /// GetDrawingSize.
        /// </summary>
        private Size _drawingSize;
        private Rectangle netRectangle;
        private bool drawNetRectangle;
        private bool stopNetRectangle;
        /// <summary>
        /// True once Final runs, and set to the onClose argument by Final_DGS. IsClosing exposes
        /// it.
        /// </summary>
        private bool closingNow;
        public bool ShowPointToolStrip;
        public bool FocusPointToolStrip;
        public bool PointEntryToolBarHasFocus;
        public bool ShowContextSelectionList;
        public bool ShowSelectAllContextSelection;
        public bool ReDrawActive;
        public bool DtmActive;
        private bool _mouseRefreshRequired;
        private bool _pauseRefreshRequired;
        private bool _viewRefreshRequired;
        private bool _partialViewDraw;
        /// <summary>
        /// Created empty in the constructor and cleared, not nulled, in Final.
        /// </summary>
        public System.Collections.ArrayList DataEntryStripIn;
        public System.Collections.ArrayList DataEntryStripOut;
        public int CurrentViewNo = 100;
        public string LastSavedViewName = "";
        /// <summary>
        /// This identifier is passed to App.SetApp and to the DGSManagerBase constructor in
        /// Initialize_End.
        /// </summary>
        public int ControlID = 100;
        public int SaveCoordinatePosInTicks;
        public bool CleanUpTools = true;
        private DateTime runTime = DateTime.Now;
        public string CurrentModalToolReturnData = "";
        public ViewPromptMessageManager ShowMsgMng = new ViewPromptMessageManager();
        public string lastStatusMessageKey = "";
        private bool _NetRectangleCrossing;

        /// <summary>
        /// Created on first access with App, so no caller has to construct it before use.
        /// </summary>
        public DrawingManager DrawingMng
        {
            get
            {
                if (this._drawingMng == null)
                {
                    this._drawingMng = new DrawingManager(App);
                }
                return this._drawingMng;
            }
        }

        /// <summary>
        /// If the field is still null, the getter calls StartPrintManager. The base
        /// StartPrintManager is empty, so the result stays null unless an override assigns
        /// _printMng.
        /// </summary>
        public PrintManagerBase PrintMng
        {
            get
            {
                if (this._printMng == null)
                {
                    this.StartPrintManager();
                }
                return this._printMng;
            }
        }

        public bool IsClosing
        {
            get { return this.closingNow; }
        }

        public bool MouseRefreshRequired
        {
            get { return _mouseRefreshRequired; }
            set { _mouseRefreshRequired = value; }
        }

        public bool PauseRefreshRequired
        {
            get { return _pauseRefreshRequired; }
            set { _pauseRefreshRequired = value; }
        }

        public bool ViewRefreshRequired
        {
            get { return _viewRefreshRequired; }
            set { _viewRefreshRequired = value; }
        }

        /// <summary>
        /// Each branch stores the value as given, so the end result is the same as a plain
        /// assignment. The two checks only separate the off-to-on and on-to-off transitions from a
        /// repeated set.
        /// </summary>
        public bool PartialViewDraw
        {
            get { return _partialViewDraw; }
            set
            {
                if (value && !_partialViewDraw)
                {
                    _partialViewDraw = value;
                    return;
                }
                if (!value && _partialViewDraw)
                {
                    _partialViewDraw = value;
                    return;
                }
                _partialViewDraw = value;
            }
        }

        /// <summary>
        /// These accessors forward straight to LayerMng. Final sets LayerMng to null, so after
        /// Final they throw a NullReferenceException.
        /// </summary>
        public Layers TheLayers
        {
            get { return LayerMng.TheLayers; }
        }

        public Layers TheSystemLayers
        {
            get { return LayerMng.TheSystemLayers; }
        }

        public AppManager App
        {
            get { return _app; }
        }

        /// <summary>
        /// Returns false until Initialize_End has created DgsMng.
        /// </summary>
        public bool IsDgsConsoleOpenInProgress
        {
            get { return DgsMng != null && DgsMng.IsConsoleOpenInProgress; }
        }
        /// <summary>
        /// Returns false until Initialize_Start has created DcmMng, so Initialize_PreOpen relies on
        /// that order to pick its starting tool.
        /// </summary>
        public bool IsDgs
        {
            get
            {
                return DcmMng != null && DcmMng.IsDGS;
            }
        }
        public bool IsDGSMeltaDexOnly
        {
            get { return IsDgs && this.App.IsDGSMeltaDexOnly; }
        }

        /// <summary>
        /// Needs both DcmMng and DgsMng, so it returns false before Initialize_End no matter what
        /// the console reports.
        /// </summary>
        public bool IsConsoleAvailable
        {
            get { return DcmMng != null && DgsMng != null && DcmMng.ConsoleAvailable; }
        }


        public bool IsDGSMouseInUse
        {
            get { return DcmMng != null && DcmMng.IsDGS && DcmMng.IsDGSMouseInUse; }
        }

        /// <summary>
        /// Selection state is kept in LayerMng. These properties only forward to it and keep no
        /// copy here.
        /// </summary>
        public Entity LastSelectedObject
        {
            get { return LayerMng.LastSelectedObject; }
            set { LayerMng.LastSelectedObject = value; }
        }

        public int SelectionCount
        {
            get { return LayerMng.SelectionCountStatic; }
            set { LayerMng.SelectionCountStatic = value; }
        }

        public bool SingleSelection
        {
            get { return LayerMng.SingleSelection; }
        }

        public string CurrentLayerString
        {
            get { return LayerMng.CurrentLayerString; }
            set { LayerMng.CurrentLayerString = value; }
        }
        
        /// <summary>
        /// A read-once handover: for example, after ModalToolData is set to a two-element array,
        /// the first call returns that array and a second call returns null.
        /// </summary>
        public string[] GetModalToolData()
        {
            string[] returnData = this.ModalToolData;
            this.ModalToolData = null;
            return returnData;
        }

        /// <summary>
        /// Returns false while no MCD is loaded.
        /// </summary>
        public bool NewToVersion50
        {
            get { return mcd != null && mcd.NewToV50; }
        }

        public DrawToolSnapType LastSnap
        {
            get { return _LastSnap; }
            set { _LastSnap = value; }
        }


        public Rectangle NetRectangle
        {
            get { return netRectangle; }
            set { netRectangle = value; }
        }

        public bool DrawNetRectangle
        {
            get { return drawNetRectangle; }
            set { drawNetRectangle = value; }
        }

        public bool NetRectangleCrossing { get { return _NetRectangleCrossing; } set { _NetRectangleCrossing = value; } }

        public DrawToolType ActiveToolType
        {
            get { return ToolMng.ActiveToolType; }
        }

        #region Mouse/Device screen methods

        /// <summary>
        /// This hook is the only place PrintMng creates a print manager. The base body is empty, so
        /// PrintMng stays null here.
        /// </summary>
        public virtual void StartPrintManager()
        {
        }

        public virtual object GetView()
        {
            return null;
        }

        public virtual bool ViewInvokeRequired()
        {
            return false;
        }

        public virtual Base.Keys GetModifierKeys()
        {
            return Base.Keys.None;
        }

        /// <summary>
        /// Returns an empty size by default. With 0×0, SizeDrawArea disposes the bitmaps and
        /// returns false, and SetDeviceSizeAndScale computes zero ratios.
        /// </summary>
        public virtual Size GetDeviceViewSize()
        {
            return new Size();
        }


        public virtual Point GetLocation()
        {
            return new Point();
        }

        public virtual Size GetClientSize()
        {
            return new Size();
        }

        /// <summary>
        /// SizeDrawArea reads DpiX and DpiY from the returned object, so an override must return a
        /// real object once the device view has a non-zero size.
        /// </summary>
        public virtual GraphicsObject CreateGraphicsObject()
        {
            return null;
        }

        public virtual void SetLocationAndSize(int x, int y, int width, int height)
        {
        }


        public virtual void SetCapture(bool on)
        {
        }

        public virtual void InitialisePlatform()
        {
        }


        public virtual void ShowCursor()
        {
        }

        public virtual void SetCursorHand()
        {
        }

        public virtual void SetCursorSizeAll()
        {
        }

        public virtual void SetCursorFinger()
        {
        }

        public virtual void SaveCursor()
        {
        }

        public virtual void SetCursor(bool busy, bool doEvents)
        {
        }

        public virtual void SetCursor(bool lockNow)
        {
        }

        /// <summary>
        /// The console-build flag has to be set before ViewRefresh runs, so that the refresh it
        /// triggers includes the console.
        /// </summary>
        public virtual void ViewRefreshConsole()
        {
            DcmMng.PaintMng.SetConsoleBuildViewRefreshRequested();
            this.ViewRefresh();
        }

        /// <summary>
        /// In the base class this only acts on Android with comms in use and a DGS manager present.
        /// It then calls DgsMng.CommsError, and otherwise it does nothing.
        /// </summary>
        public virtual void ViewRefresh()
        {
            if (Base.Platform.IsAndroid)
            {
                if (this.App.IsUsingComms && DgsMng != null)
                {
                    DgsMng.CommsError(this, false);
                }
            }
        }

        public virtual void ViewRefresh(int x, int y, int x1, int y1)
        {
        }

        /// <summary>
        /// Requests a full rebuild, clears the selection, then refreshes. While RebuildAllRequested
        /// is true, DrawArea_OnPaintRequestBitmapRebuild returns false at once.
        /// </summary>
        public virtual void ViewRefreshRebuild()
        {
            DcmMng.PaintMng.RebuildAllRequested = true;
            this.UnSelectAll();
            this.ViewRefresh();

        }

        public virtual void ViewBringToFront()
        {
        }
        #endregion Mouse/Device screen methods

        #region public methods

        /// <summary>
        /// Passes true for both busy and doEvents.
        /// </summary>
        public virtual void SetCursor()
        {
            this.SetCursor(true, true);
        }

        /// <summary>
        /// Panning by mouse always wins and shows the hand cursor. Otherwise any name other than
        /// "SizeAll" (for example "Default") calls SetCursorSizeAll, and "SizeAll" itself makes no
        /// call.
        /// </summary>
        public void SetCursor(string cursor)
        {
            if (DcmMng.PanningByMouse)
            {
                this.SetCursorHand();
                return;
            }

            if (cursor != "SizeAll")
            {
                this.SetCursorSizeAll();
            }
        }

        #endregion public methods

        #region Constructor - Destructor

        /// <summary>
        /// Only managers that need App.PgmSet or this control are built here. The rest wait for
        /// Initialize_Start. InitialisePlatform is a virtual call made from the constructor, so an
        /// override runs before any subclass constructor body has set its own fields.
        /// </summary>
        public DrawAreaControl(AppManager Appin, IViewForm owner, ToolManager toolMngIn, PostManager PostMngIn)
        {
            _app = Appin;
            this.Owner = owner;
            this.ToolMng = toolMngIn;
            this.PostMng = PostMngIn;

            this.JobLogMng = new JobLogManager();
            this.AnchorManager = new ListAnchorSelectionManager(this);
            this.AnchorManager.LoadList(null);
            TipMng = new TipTopicManager(this.App.PgmSet);
            this.DataEntryStripIn = new System.Collections.ArrayList();
            this.DataEntryStripOut = new System.Collections.ArrayList();
            this.ClipMng = new ClipboardManager(this.App.PgmSet);
            this.InitialisePlatform();

        }

        public AppManager GetApp()
        {
            return this.App;
        }


        /// <summary>
        /// Final runs only for an explicit dispose. Called with disposing false, this method does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Final();
            }
        }

        public virtual void Dispose()
        {
            this.Final();
        }
        #endregion Constructor - Destructor

        #region Initialise

        /// <summary>
        /// The unit constants are pushed into MC_Constants and CSconstants before any manager is
        /// created, so managers built afterwards see the right conversion. DcmMng must exist before
        /// the config path is read, because that path depends on DcmMng.Product.
        /// </summary>
        public void Initialize_Start(IViewForm owner, DocManagerBase docManager, string startProfile)
        {
            Owner = owner;
            DocMng = docManager;

            DRAWING_CONVERT = File_MCD.MC_Constants.MC_DRAWING_CONVERT;
            MILLIMETRE_CONVERT = File_MCD.MC_Constants.MC_MILLIMETRE_CONVERT;
            DRAWING_SCALE_ADJUST = DRAWING_CONVERT / MILLIMETRE_CONVERT;

            File_MCD.MC_Constants.SetConstants(MILLIMETRE_CONVERT, DRAWING_CONVERT);
            CommonSettings.CSconstants.SetConstants(MILLIMETRE_CONVERT, DRAWING_CONVERT);
            // Drawing units are chosen from the current thread's culture.
            App.PgmSet.SetDrawingUnits(System.Threading.Thread.CurrentThread.CurrentCulture);
            NameMng = new SpecialNameManager(DocMng, App.PgmSet);
            ProfileMng = new ProfileManager(App, NameMng);
            LayerMng = new LayerManager(this, App);
            MCDMng = new MCDManager(this);
            // LayerMng and MCDMng are each created with this control, and LayerMng is given the
            // MCD manager only after both exist.
            LayerMng.SetMCDMng(MCDMng);
            FileOpenMng = new FileOpenManager(App);
            GuideMng = new GuideManager(this);
            FileMng = new FileHelpers(App);
            SymMng = new SymbolManager(this);
            PostBackMng = new PostBackManager(this);
            DcmMng = new DrawControlManager(this.App, this.Owner);
            // Hooks the manual pan timer's Tick event to this control's tick handler.
            DcmMng.PanTimerManual.Tick += new EventHandler(this.DrawAreaControl_PanTimerTick);
            App.PgmSet.StartConsole(Base.Platform.Execute(Base.Task.StartMachineConsole));
            string configFilePath = Utility.GetConfigFileName(this.App.PgmSet, DcmMng.Product);
            // A missing config file is only logged. StartProfileManager still runs and decides
            // what to load.
            if (!System.IO.File.Exists(configFilePath))
            {
                App.PgmSet.ConsoleMng.WriteLineFormat("Profile-Missing", configFilePath);
            }
            Utility.SetConfigPathUpdate(App.PgmSet);
            // A true result means the profile content was updated, and it is then saved at once
            // through SaveCurrentProfile.
            bool hasUpdatedConfig = ProfileMng.StartProfileManager(startProfile, DcmMng.Product);

            // If the first start-up left an error on App, the error is logged and cleared and the
            // start is retried exactly once. The second result replaces the first.
            if (this.App.IsErrorSet)
            {
                this.App.LogAndClearErrors("StartProfileManager Error:");
                hasUpdatedConfig = ProfileMng.StartProfileManager(startProfile, DcmMng.Product);
            }
            if (hasUpdatedConfig)
            {
                SaveCurrentProfile("Initialize_Start");
            }
            // Runs only after the profile has loaded, so that values derived from the settings use
            // the loaded profile.
            App.PgmSet.SetValuesAfterLoad();
        }

        /// <summary>
        /// Deletes the product's config file, then reloads the support files through
        /// LoadSupportFiles.
        /// </summary>
        public void DeleteConfigAndRestore()
        {
            App.PgmSet.ConsoleMng.WriteLines(new string[] { "DeleteConfigAndRestore" });
            ProfileMng.DeleteConfigFile(DcmMng.Product);
            this.LoadSupportFiles();
        }

        /// <summary>
        /// Needs Initialize_Start to have run first, because it uses LayerMng and DcmMng. All tools
        /// start with the pointer. Only outside DGS mode does the line tool become the starting
        /// tool.
        /// </summary>
        public void Initialize_PreOpen(DocManagerBase docManager, LicenceManager LicenceMngIn)
        {
            DocMng = docManager;
            LicenceMng = LicenceMngIn;
            ToolMng.StartAllTools(DrawToolType.Pointer, this.App);
            LayerMng.SetDirty(false);
            SetToolsOptions(true);
            if (!IsDgs)
            {
                ToolStart((int)DrawToolType.Line);
            }
        }

        /// <summary>
        /// View refresh is suspended and set-state refresh disabled before any setup here. DgsMng
        /// is created here, so members that use it, such as ReDrawSetState and Final_DGS(), need
        /// this call first. The method returns DcmMng.GetSleepOnClose().
        /// </summary>
        public bool Initialize_End(IViewForm owner, DocManagerBase docManager)
        {
            if (this.App.PgmSet.ConsoleMng != null)
            {
                this.App.PgmSet.DumpParameters();
            }
            DcmMng.PaintMng.SuspendViewRefresh = true;
            DcmMng.PaintMng.AllowSetStateRefresh = false;
            ResetGuideEntities();
            this.App.SetApp(this.ControlID, this.IsDgs, DcmMng.DGS.machineType);
            DgsMng = new DGSManagerBase(this.App, Owner, ToolMng, App.PgmSet, ControlID, DcmMng);
            DgsKeyboardMng = new DGSKeyboardManager(App.PgmSet);
            // The drawing size and console scale are set before SizeDrawArea builds the bitmaps
            // and the screen ratio.
            this.SetDeviceSizeAndScale();
            CbmMng = new ConsoleMenuAndButtonManager();
            CbmMng.LoadButtons(Utility.GetButtonsXML(DcmMng.Product), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product);
            CbmMng.LoadButtonBars(Utility.GetButtonBarsXML(DcmMng.Product), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product);
            ViewRefresh();
            ToolCancel(DrawToolType.FileOperations);
            this.SizeDrawArea();
            PostCommandRebuild();
            // The standard paths are reset only when the stored help path differs from the one the
            // platform reports.
            if (App.PgmSet.GetGeneralSettings.HelpPath != Base.Platform.Execute(Base.Task.HelpPath))
            {
                App.PgmSet.ResetStandardPaths();
            }
            ReStartCount = 0;
            return DcmMng.GetSleepOnClose();
        }

        /// <summary>
        /// Writes four lines to the job log: the build date, the config file with the previous
        /// profile version, the annotation file name, and a second file name.
        /// </summary>
        public void LogCurrentJob()
        {
            JobLogMng.WriteLine("Build Date.: " + ResourcesBase.PDN_Resources.GetLongBuildDate());
            JobLogMng.WriteLine("Config Open: " + Utility.GetConfigFileName(this.App.PgmSet, DcmMng.Product) + " - V" + ProfileMng.GetPreviousProfileVersion());
            JobLogMng.WriteLine("Annotations: " + this.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate));
            JobLogMng.WriteLine("Code File .: " + this.GetMCFileName("valronia.cod"));
        }

        /// <summary>
        /// Final_DGS(false) runs first, so closingNow is cleared and the settings are saved before
        /// the profile is written.
        /// </summary>
        public void SaveCurrentProfile(string command)
        {
            Final_DGS(false);
            // In meltadex-only mode with beep enabled, a beep is sent to the machine and the UI is
            // pumped for 500 ms before the save.
            if (DcmMng.IsDGSMeltaDexOnly && DcmMng.DGS.beep)
            {
                SendCommandToParent("<SerialSend>", "BEEP 1 ");
                Base.Platform.DoEvents(500);
            }
            App.PgmSet.ConsoleMng.WriteLineFormat("Profile-Save", command);
            ProfileMng.UpdateCurrentProfile(true, false);
            JobLogMng.WriteLine("Config Save: " + Utility.GetConfigFileName(this.App.PgmSet, DcmMng.Product));
            JobLogMng.AddPostBackMessage(string.Format(PDN_Resources.GetString("mc.Profile.Changed"), ProfileMng.GetCurrentProfileName()), true);
        }

        /// <summary>
        /// reloadAll starts from VersionCheckImages but is forced to false when checkResources is
        /// false. A true value clears the image cache before loading. The value returned is
        /// whatever reloadAll holds after the loading steps.
        /// </summary>
        private bool LoadDGSGraphics(bool checkResources)
        {
            bool reloadAll = this.VersionCheckImages();
            var step = 1;
            if (!checkResources)
            {
                reloadAll = false;
            }
            this.DisplayWaitMessage(reloadAll, step);
            if (reloadAll)
            {
                App.Images.Items().ClearImageAndCache();
            }
            var xmlKeys = Utility.GetXMLImageKeys(DcmMng.Product);
            //Console command buttons
            ControlManagerConsole.Controls.LoadGraphicsStep2(this.App.Images.Items("dgs"), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product, xmlKeys[0], xmlKeys[1], xmlKeys[2], ref reloadAll, App.Region, checkResources);
            if (reloadAll)
            {
                step++;
                this.DisplayWaitMessage(reloadAll, step);
            }

            ControlManagerConsole.Controls.LoadGraphicsStep3(this.App.Images.Items("dgs"), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product, xmlKeys[0], xmlKeys[1], xmlKeys[2], reloadAll, checkResources);

            DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.03") });
            this.ViewRefresh();
            Base.Platform.DoEvents();
            ProfileMng.SetRegionAfterBuild(App.Region);
            return reloadAll;
        }

        /// <summary>
        /// With reloadAll true, steps 1 to 3 each add a header message plus "step of 3", and any
        /// other step adds nothing. With reloadAll false, a single message is added no matter what
        /// the step is. Any exception is swallowed, so a failure to show the message never stops
        /// loading.
        /// </summary>
        private void DisplayWaitMessage(bool reloadAll, int step)
        {
            try
            {
                if (reloadAll)
                {
                    if (step == 1)
                    {
                        DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.04"), string.Format(PDN_Resources.GetString("DGS.Wait.Message.05"), step, 3) });
                        this.ViewRefresh();
                        Base.Platform.DoEvents();
                    }
                    else if (step == 3)
                    {
                        DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.04"), string.Format(PDN_Resources.GetString("DGS.Wait.Message.05"), step, 3) });
                        this.ViewRefresh();
                        Base.Platform.DoEvents();
                    }
                    else if (step == 2)
                    {
                        DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.04"), string.Format(PDN_Resources.GetString("DGS.Wait.Message.05"), step, 3) });
                        this.ViewRefresh();
                        Base.Platform.DoEvents();
                    }
                }
                else
                {
                    DcmMng.PaintMng.AddWaitMessage(PDN_Resources.GetString("DGS.Wait.Message.06"));
                    this.ViewRefresh();
                    Base.Platform.DoEvents();
                }
            }
            catch { }
        }

        /// <summary>
        /// Hands the product's config-files XML to Controls.LoadSupportFiles, with the product's
        /// folder under the user's documents as the target path.
        /// </summary>
        private void LoadConfigFiles()
        {
            App.PgmSet.ConsoleMng.WriteLine("LoadConfigFiles");
            Controls.LoadSupportFiles(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
                    DcmMng.Product,
                    Utility.GetConfigFilesXML(DcmMng.Product),
                    "Files",
                    Base.Platform.MyDocumentsAppPath(DcmMng.Product));
        }

        /// <summary>
        /// The common support files are always loaded. The product-specific set is loaded as well
        /// only for a cut station or a lathe.
        /// </summary>
        private void LoadSupportFiles()
        {
            App.PgmSet.ConsoleMng.WriteLine("LoadSupportFiles");
            Controls.LoadSupportFiles(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
                    DcmMng.Product,
                    Utility.GetCommonConfigSupportFilesXML(DcmMng.Product),
                    "Files",
                    Base.Platform.MyDocumentsAppPath(DcmMng.Product));
            if (DcmMng.DGS.IsDGSCutStation || DcmMng.DGS.IsDGSLathe)
            {
                App.PgmSet.ConsoleMng.WriteLine("LoadSupportFiles - Product:" + DcmMng.Product);
                Controls.LoadSupportFiles(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
                        DcmMng.Product,
                        Utility.GetConfigSupportFilesXML(DcmMng.Product),
                        "Files",
                        Base.Platform.MyDocumentsAppPath(DcmMng.Product));
            }
            App.PgmSet.ConsoleMng.WriteLine("LoadSupportFiles - END");
        }

        /// <summary>
        /// The drawing is rescaled only when the size is not locked and the widths differ. For
        /// example, a 400×600 device with an 800×600 drawing gives ratios of 0.5 and 1.0. Without
        /// stretching, the smaller ratio 0.5 is used, giving 400×300. A 1000×600 device gives
        /// ratios of 1.25 and 1.0, and the drawing stays 800×600.
        /// </summary>
        public void SetDeviceSizeAndScale()
        {
            System.Threading.Thread.Sleep(200);
            _deviceSize = GetDeviceViewSize();
            var drawing = App.DrawingSize;
            // A copy of App.DrawingSize, so the fitted values never change the application's size.
            _drawingSize = new Size(drawing);
            if (!App.LockDrawingSize && _deviceSize.Width != drawing.Width)
            {
                var widthRatio = (float)_deviceSize.Width / (float)drawing.Width;
                var heightRatio = (float)_deviceSize.Height / (float)drawing.Height;
                if (App.AllowDrawingToStretch)
                {
                    _drawingSize.Width = (int)(drawing.Width * widthRatio);
                    _drawingSize.Height = (int)(drawing.Height * heightRatio);
                }
                else if (widthRatio < heightRatio)
                {
                    _drawingSize.Width = (int)(drawing.Width * widthRatio);
                    _drawingSize.Height = (int)(drawing.Height * widthRatio);
                }
                else
                {
                    _drawingSize.Width = (int)(drawing.Width * heightRatio);
                    _drawingSize.Height = (int)(drawing.Height * heightRatio);
                }
            }

            var devSize = GetDrawingSize();
            // The console scale comes from the fitted drawing size, not the raw device size. It is
            // copied onto the "dgs" image list only if that list exists.
            DcmMng.SetConsoleScale(devSize);
            if (App.Images.ContainsList("dgs"))
            {
                App.Images.Items("dgs").ConsoleScaleX = (float)DcmMng.ConsoleScale.X;
                App.Images.Items("dgs").ConsoleScaleY = (float)DcmMng.ConsoleScale.Y;
            }
        }

        public Size GetDrawingSize()
        {
            return _drawingSize;
        }

        /// <summary>
        /// Uses DgsMng.IsMainMenu as the closing flag, so this overload needs Initialize_End to
        /// have created DgsMng.
        /// </summary>
        public void Final_DGS()
        {
            Final_DGS(DgsMng.IsMainMenu);
        }
        public void Final_DGS(bool onClose)
        {
            // Runs before closingNow is updated and before CommandSaveSettings.
            SetMandrelTargetPointRestore();
            closingNow = onClose;
            try
            {
                // The log write is wrapped on its own, so a failed console write never skips
                // CommandSaveSettings.
                App.PgmSet.ConsoleMng.WriteLineAlways("Final_DGS( " + onClose.ToString(), true);
            }
            catch { }
            CommandSaveSettings();
        }

        /// <summary>
        /// closingNow is set before any teardown so that IsClosing already reads true during it.
        /// The whole body sits in one try that swallows everything, so an exception from one
        /// Dispose skips every later teardown step.
        /// </summary>
        public void Final()
        {
            this.closingNow = true;
            try
            {
                if (DgsMng != null)
                {
                    DgsMng.Dispose();
                    DgsMng = null;
                }
                // The profiles are saved before ProfileMng is disposed. With the file system in
                // use, all profiles are saved; otherwise only the current profile is updated.
                if (ProfileMng != null && ProfileMng.IsValid)
                {
                    if (App.PgmSet.UseFileSystem)
                    {
                        ProfileMng.SaveProfiles(null);
                    }
                    else
                    {
                        ProfileMng.UpdateCurrentProfile(false, false);
                    }
                }
                if (ProfileMng != null)
                {
                    ProfileMng.Dispose();
                }
                if (FileOpenMng != null)
                {
                    FileOpenMng.Dispose();
                }
                // Checks the field, not PrintMng, so that a missing print manager is not created
                // during shutdown.
                if (this._printMng != null)
                {
                    this.PrintMng.DisposePrintPreview();
                }
                if (LayerMng != null)
                {
                    LayerMng.Dispose();
                }
                // LayerMng is nulled here, so any layer accessor used after Final throws.
                LayerMng = null;
                if (SymMng != null)
                {
                    SymMng.Dispose();
                }
                SymMng = null;
                if (PostBackMng != null)
                {
                    PostBackMng.Dispose();
                }
                PostBackMng = null;
                if (MCDMng != null)
                {
                    MCDMng.Dispose();
                }
                MCDMng = null;
                if (FileMng != null)
                {
                    FileMng.Dispose();
                }
                FileMng = null;
                if (JobLogMng != null)
                {
                    JobLogMng.Dispose();
                }
                if (DataEntryStripIn != null)
                {
                    DataEntryStripIn.Clear();
                }
                if (DataEntryStripOut != null)
                {
                    DataEntryStripOut.Clear();
                }
                JobLogMng = null;
                if (_CurrentTriangle != null)
                {
                    _CurrentTriangle.Final();
                    _CurrentTriangle = null;
                }
                if (ClipMng != null)
                {
                    ClipMng.Dispose();
                    ClipMng = null;
                }
                if (NameMng != null)
                {
                    NameMng.Dispose();
                }
                if (DcmMng != null)
                {
                    DcmMng.Dispose();
                }
                if (FormFactory != null)
                {
                    FormFactory.Dispose();
                }
                if (MenuFactory != null)
                {
                    MenuFactory.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Initialise

        #region Handle Events

        public bool SizeDrawArea()
        {
            return SizeDrawArea(false);
        }

        /// <summary>
        /// Uses the non-short-circuit | operator: the bitmaps are rebuilt when the device size
        /// changed, when the bitmap rectangle has zero width, or when force is true. With a zero
        /// width or height, the old bitmaps are already disposed and _lastBmpSize holds that zero
        /// size when false is returned.
        /// </summary>
        public bool SizeDrawArea(bool force)
        {
            if ((_lastBmpSize != GetDeviceViewSize() || DcmMng.BitmapRectangle.Width == 0) | force)
            {
                _lastBmpSize = GetDeviceViewSize();
                _deviceSize = _lastBmpSize;
                // Copies the new size into DcmMng so that the paint side uses the same device size
                // as the bitmaps.
                DcmMng.DisplayDeviceSize.Copy(_lastBmpSize.Width, _lastBmpSize.Height);
                int wid = 0;
                int hgt = 0;
                if (offScreenBackBmp != null)
                {
                    offScreenBackBmp.Dispose();
                }
                if (offScreenBackBmpImages != null)
                {
                    offScreenBackBmpImages.Dispose();
                }
                if (offScreenBackBmpFinal != null)
                {
                    offScreenBackBmpFinal.Dispose();
                }
                if (offScreenBackBmpConsole != null)
                {
                    offScreenBackBmpConsole.Dispose();
                }
                wid = _lastBmpSize.Width;
                hgt = _lastBmpSize.Height;
                if (wid == 0 || hgt == 0)
                {
                    return false;
                }
                offScreenBackBmp = Base.ImageTools.GetBitmapObject(wid, hgt);
                offScreenBackBmpImages = Base.ImageTools.GetBitmapObject(wid, hgt);
                offScreenBackBmpFinal = Base.ImageTools.GetBitmapObject(wid, hgt);
                offScreenBackBmpConsole = Base.ImageTools.GetBitmapObject(wid, hgt);
                // The view start position and pan position are reset for the new bitmap size
                // before the DPI-based screen ratio is computed from the job extents.
                DcmMng.SetViewStartPosition(new Size(wid, hgt));
                DcmMng.ResetPanPosition(MCDMng.JobExtents, GetDeviceViewSize(), offScreenBackBmp.Size);
                using (var g = this.CreateGraphicsObject())
                {
                    this.SetDrawRectangleScreenRatio(g.DpiX, g.DpiY, new Rectangle(0, 0, wid, hgt));
                }
                // Tells the owner to resize its tool strip only after a successful rebuild.
                this.Owner.SendCommand("ResizeToolStrip");
                return true;
            }
            return false;
        }

        private void SetDrawRectangleScreenRatio(float dpiX, float dpiY, Rectangle drawingRect)
        {
            DcmMng.SetRectangleScreenRatio(MCDMng.JobExtents, drawingRect, dpiX, dpiY);
        }


        /// <summary>
        /// Only the name "NetRectangle" is checked: it is valid when both width and height are
        /// non-zero, so negative sizes also pass. Any other name returns true.
        /// </summary>
        public virtual bool IsValid(string func)
        {
            if (func == "NetRectangle")
            {
                return (this.NetRectangle.Height != 0) && (this.NetRectangle.Width != 0);
            }
            return true;
        }

        // - Console Details
        #region Console Details

        public virtual void SetLedErrorShown(bool show)
        {
        }

        /// <summary>
        /// Acts only when comms are in use. It always passes position 1, and commsOpen is true
        /// exactly when the comms error is not shown.
        /// </summary>
        public virtual void LedShowHide(bool show)
        {
            if (this.App.IsUsingComms)
            {
                this.LedShowHide(show, 1, !this.App.Comms.IsErrorShown);
            }
        }

        public virtual void LedShowHide(bool show, int pos, bool commsOpen)
        {
        }

        public virtual bool LedError(bool force)
        {
            return false;
        }

        public virtual void LedOnOff(bool Green)
        {
        }

        public virtual bool IsLedVisible()
        {
            return false;
        }

        public virtual void LedPaint(object sender, System.EventArgs args)
        {

        }

        /// <summary>
        /// The return value reports only whether DgsMng reset the display, in which case a console
        /// redraw is posted with the value 20. When a cut is active, the active tool also gets cmd
        /// through ToggleSwitch, whatever the result.
        /// </summary>
        public bool ReDrawSetState(string cmd)
        {
            var result = false;
            if (DgsMng.ResetDisplay())
            {
                result = true;
                PostCommandReDrawAllConsole(20);
            }
            if (DgsMng.IsCutActive)
            {
                var toolbase = this.ToolGetActive();
                toolbase.ToggleSwitch(this, cmd);
            }
            return result;
        }

        /// <summary>
        /// A redraw happens only for a small job or for type "pan". The result tells the caller
        /// whether it ran.
        /// </summary>
        public bool ReDrawAllSmall(string type)
        {
            if (MCDMng.IsSmallJob() || type == "pan")
            {
                ReDrawAll(type);
                return true;
            }
            return false;
        }

        public bool ReDrawAllSmall()
        {
            return ReDrawAllSmall("update");
        }

        /// <summary>
        /// Flags a console build, refreshes the console view, then runs a full "update" redraw. It
        /// always returns true.
        /// </summary>
        public bool ReDrawAllConsole()
        {
            DcmMng.PaintMng.SetConsoleBuildRequested();
            this.ViewRefreshConsole();
            ReDrawAll("update");
            return true;
        }

        public void ReDrawAll()
        {
            ReDrawAll("update");
        }

        /// <summary>
        /// "pan" sets pan drawing, and any other type, including "select", requests a full draw.
        /// Guides are reloaded unless panning is in progress or the type is "skipGuideEntities".
        /// The active tool redraws for every type except "pan". Any exception is swallowed.
        /// </summary>
        public void ReDrawAll(string type)
        {
            try
            {
                if (type == "pan")
                {
                    DcmMng.PaintMng.SetDrawPan();
                }
                else if (type == "select")
                {
                    DcmMng.SetPaintMngDrawAll();
                }
                else
                {
                    DcmMng.SetPaintMngDrawAll();
                }
                if (!DcmMng.PanMng.PanningInProgressMouseorCutter && type != "skipGuideEntities")
                {
                    GuideMng.LoadGuidesFromPostback();
                }
                StatusMessagePostBack();
                if (type != "pan")
                {
                    ToolGetActive().ToolReDraw(this);
                }
                ViewRefresh();
            }
            catch
            {

            }
        }

        public void OnBringToFront()
        {
            // A bring-to-front posts a refresh-only redraw command with the value 100.
            this.PostCommand("Redraw.Refresh.Only", 100);
        }

        /// <summary>
        /// The sleeping pause is always cleared. While panning, nothing else happens and
        /// ViewRefreshRequired keeps its value. Otherwise, a plain ViewRefresh is used only when
        /// ReDrawSetState did not reset the display.
        /// </summary>
        public void RefreshDrawAreaAfterSetState()
        {
            this.DcmMng.PaintMng.IsSleepingPause = false;
            if (!DcmMng.PanMng.PanningInProgressMouseorCutter)
            {
                if (!ReDrawSetState("Redraw.All.SetState"))
                {
                    ViewRefresh();
                }
                ViewRefreshRequired = false;
            }
        }

        public void RefreshTrackers()
        {
            // Only raises the flag. The refresh itself happens wherever ViewRefreshRequired is
            // read.
            ViewRefreshRequired = true;
        }

        #endregion Console Details

        // - Action
        public void SetDirtyFromLayers()
        {
            // Only a dirty value of true moves from the layers to the document. flagChange must be
            // true and differ from DocMng.Dirty, so clean layers never clear the document flag.
            // Exceptions are swallowed.
            if (this.DocMng != null)
            {
                try
                {
                    var flagChange = LayerMng.Dirty();
                    if (flagChange && flagChange != this.DocMng.Dirty)
                    {
                        this.DocMng.Dirty = flagChange;
                    }
                }
                catch { }
            }
        }
 
        /// <summary>
        /// Both flags are written directly first. The follow-up call then re-checks the layers,
        /// with force set to false.
        /// </summary>
        public void SetDirtyAlways(bool dirty)
        {
            if (LayerMng != null)
            {
                LayerMng.SetDirty(dirty);
            }
            if (this.DocMng != null)
            {
                this.DocMng.Dirty = dirty;
            }
            SetDocDirtyFromLayers(dirty, false);
        }

        /// <summary>
        /// Acts only when a document exists and the layers report dirty. With force, DocMng.Dirty
        /// takes dirty directly. Without it, the change goes through SetDirtyFromLayers, which can
        /// only ever set the document dirty.
        /// </summary>
        public void SetDocDirtyFromLayers(bool dirty, bool force)
        {
            if (this.DocMng != null && LayerMng.Dirty())
            {
                LayerMng.SetDirty(dirty);
                if (force)
                {
                    this.DocMng.Dirty = dirty;
                }
                else
                {
                    SetDirtyFromLayers();
                }
            }
        }
        /// <summary>
        /// Returns false at once while an undo or redo command is active, a full rebuild is
        /// pending, or drawing or building is locked. Otherwise it rebuilds the bitmaps only when
        /// PaintMng allows it for the current panning state.
        /// </summary>
        public bool DrawArea_OnPaintRequestBitmapRebuild()
        {
            if (
                UndoRedoManager.IsCommandActive
                || DcmMng.PaintMng.RebuildAllRequested
                || AppManager.IsDrawingOrBuildLocked()
                )
            {
                return false;
            }
            var painted = false;
            try
            {
                if (DcmMng.PaintMng.GetCanWeReBuildBitmaps(DcmMng.PanMng.PanningInProgressMouseorCutter))
                {
                    this.GetApp().PgmSet.ThrowException();
                    DcmMng.SetPolygonSides();
                    // Jobs that are not small get the busy cursor, without pumping events, before
                    // the bitmaps are rebuilt.
                    if (!MCDMng.IsSmallJob())
                    {
                        SetCursor(true, false);
                    }
                    DrawArea_OnPaint_RebuildBitmaps();
                    if (painted)
                    {
                        DcmMng.PaintMng.PaintFinal();
                    }
                }
                else
                {
                    painted = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the rebuild are passed to App.UnhandledException instead of
                // reaching the paint caller.
                this.App.UnhandledException(ex);
            }
            return painted;
        }

        #endregion Handle Events
    }
}
