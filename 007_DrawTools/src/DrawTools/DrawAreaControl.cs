/*
 * Owns the drawing surface for one view, holding references to the managers it creates or receives
 * (layers, profiles, tools, DGS console, files, clipboard) and coordinating them. Set-up runs in
 * stages: the constructor, then Initialize_Start (conversion constants, core managers, profile
 * load), Initialize_PreOpen (tools and options) and Initialize_End (DGS managers, console buttons,
 * device sizing, first draw); later stages dereference managers the earlier ones create. Redraw
 * requests pass through DcmMng.PaintMng flags and into ViewRefresh, while SizeDrawArea keeps four
 * off-screen bitmaps matched to the device view size. Dirty state is synchronised between LayerMng
 * and DocMng, and Final saves profiles and disposes the managers. Many members are virtual no-ops
 * or empty defaults that a platform-specific subclass supplies.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

using Base.Drawing;
using Base;

using ResourcesBase;
using CommonSettings;
using CommonSettings.Files;

using File_MCD;
using ControlBase;

using DrawTools;
using DrawTools.App;

namespace DrawTools
{
    [ComVisibleAttribute(false)]
    public partial class DrawAreaControl : IDisposable
    {
        #region Class Variables

        public const int VIEW_RECTANGLE_WIDTH = 340;
        public const int VIEW_RECTANGLE_HEIGHT = 240;

        long cntr;
        long setStateCntr;

        public int StartCount;
        public int ReStartCount;
        public long MouseClickLastTicks;
        public Object LastMouseClickEventsObject;

        private bool traceShiftKey;
        private DrawToolSnapType _LastSnap;

        /// <summary>
        /// Set in Initialize_Start from MC_Constants and pushed back into the static constant
        /// holders of File_MCD and CommonSettings.
        /// </summary>
        public double DRAWING_CONVERT;
        public double MILLIMETRE_CONVERT;
        /// <summary>
        /// Ratio DRAWING_CONVERT / MILLIMETRE_CONVERT, computed once in Initialize_Start.
        /// </summary>
        public double DRAWING_SCALE_ADJUST;

        public bool StartupTests;
        public bool AllowDuplicatePoint;
        public bool DGSPanLoop;

        /// <summary>
        /// Read-once hand-off: GetModalToolData returns this array and clears it.
        /// </summary>
        public string[] ModalToolData;
        public object SendMessageResponse;
        public object SendMessageResponseSaved;

        private AppManager _app;
        public Base.Interfaces.IViewForm Owner;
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
        public File_MCD.MCD mcd;
        public DGSManagerBase DgsMng;
        public DGSKeyboardManager DgsKeyboardMng;
        public Layer PlotLayer;
        protected DrawTools.Mainline.DrawingManager _drawingMng;
        protected PrintManagerBase _printMng;
        public int PaintTraceCnt;

        /// <summary>
        /// Four off-screen bitmaps that SizeDrawArea always disposes and recreates together at the
        /// device view size.
        /// </summary>
        protected Base.Images.BitmapObject offScreenBackBmp;
        private Base.Images.BitmapObject offScreenBackBmpImages;
        private Base.Images.BitmapObject offScreenBackBmpFinal;
        private Base.Images.BitmapObject offScreenBackBmpConsole;

        /// <summary>
        /// Device view size used for the last bitmap build; SizeDrawArea compares the current size
        /// against it to decide whether to rebuild.
        /// </summary>
        private Size _lastBmpSize;
        /// <summary>
        /// Written by SetDeviceSizeAndScale and by SizeDrawArea whenever the bitmaps are rebuilt.
        /// </summary>
        private Size _deviceSize;
        /// <summary>
        /// Drawing size after fitting to the device, computed in SetDeviceSizeAndScale and returned
        /// by GetDrawingSize.
        /// </summary>
        private Size _drawingSize;

        /// <summary>
        /// IsValid("NetRectangle") treats this as usable only when both width and height are
        /// non-zero.
        /// </summary>
        private Rectangle netRectangle;
        private bool drawNetRectangle;
        private bool stopNetRectangle;
        /// <summary>
        /// Set true by Final and set to the onClose argument by Final_DGS, so a profile save
        /// through Final_DGS(false) clears it again.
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
        /// <summary>
        /// Set by RefreshTrackers and cleared by RefreshDrawAreaAfterSetState once the redraw has
        /// run.
        /// </summary>
        private bool _viewRefreshRequired;
        private bool _partialViewDraw;

        public ArrayList DataEntryStripIn;
        public ArrayList DataEntryStripOut;
        public int SaveCoordinatePosInTicks;
        private bool _NetRectangleCrossing;

        public int CurrentViewNo = 100;
        public string LastSavedViewName = "";
        /// <summary>
        /// Passed to App.SetApp and to the DGSManagerBase constructor in Initialize_End.
        /// </summary>
        public int ControlID = 100;
        public bool CleanUpTools = true;

        private DateTime runTime = DateTime.Now;

        public string CurrentModalToolReturnData = "";

        public ViewPromptMessageManager ShowMsgMng = new ViewPromptMessageManager();

        public string lastStatusMessageKey = "";

        #endregion

        #region Properties

        public bool IsClosing
        {
            get { return closingNow; }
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

        public bool PartialViewDraw
        {
            get { return _partialViewDraw; }
            set { _partialViewDraw = value; }
        }

        /// <summary>
        /// Forwards to LayerMng, so it throws until Initialize_Start creates the layer manager and
        /// again after Final sets it to null.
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
        /// Each Dgs/console flag below checks its managers for null and returns false instead of
        /// throwing before Initialize_Start or Initialize_End has created them.
        /// </summary>
        public bool IsDgsConsoleOpenInProgress
        {
            get { return DgsMng != null && DgsMng.IsConsoleOpenInProgress; }
        }

        public bool IsDgs
        {
            get { return DcmMng != null && DcmMng.IsDGS; }
        }

        /// <summary>
        /// True only when this control is DGS and the application also reports the MeltaDex-only
        /// mode.
        /// </summary>
        public bool IsDGSMeltaDexOnly
        {
            get { return IsDgs && this.App.IsDGSMeltaDexOnly; }
        }

        public bool IsConsoleAvailable
        {
            get { return DcmMng != null && DgsMng != null && DcmMng.ConsoleAvailable; }
        }

        public bool IsDGSMouseInUse
        {
            get { return DcmMng != null && DcmMng.IsDGS && DcmMng.IsDGSMouseInUse; }
        }

        /// <summary>
        /// The selection members below all delegate to LayerMng and share its null precondition.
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
        /// Returns the pending data and clears the field, so a second call returns null until
        /// ModalToolData is set again.
        /// </summary>
        public string[] GetModalToolData()
        {
            string[] data = ModalToolData;
            ModalToolData = null;
            return data;
        }

        /// <summary>
        /// False when no MCD file object is loaded.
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

        public bool NetRectangleCrossing
        {
            get { return _NetRectangleCrossing; }
            set { _NetRectangleCrossing = value; }
        }

        public DrawToolType ActiveToolType
        {
            get { return ToolMng.ActiveToolType; }
        }

        #endregion

        #region Initializer

        /// <summary>
        /// Stores the injected app, owner and managers, then builds the managers that need no
        /// document. InitialisePlatform runs last so a platform override sees these fields; as with
        /// any virtual call from a C# constructor, the override runs before the derived class's own
        /// constructor body.
        /// </summary>
        public DrawAreaControl(AppManager Appin, Base.Interfaces.IViewForm owner, ToolManager toolMngIn, PostManager PostMngIn)
        {
            _app = Appin;
            Owner = owner;
            ToolMng = toolMngIn;
            PostMng = PostMngIn;

            JobLogMng = new JobLogManager();

            AnchorManager = new ListAnchorSelectionManager(this);
            AnchorManager.LoadList(null);

            TipMng = new TipTopicManager(this.App.PgmSet);

            this.DataEntryStripIn = new ArrayList();
            this.DataEntryStripOut = new ArrayList();

            ClipMng = new ClipboardManager(this.App.PgmSet);

            InitialisePlatform();
        }

        public AppManager GetApp()
        {
            return this.App;
        }

        /// <summary>
        /// Only the managed-dispose path calls Final; Final catches its own exceptions, so disposal
        /// does not throw from it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Final();
            }
        }

        public virtual void Dispose()
        {
            Final();
        }

        #endregion

        #region Inits

        /// <summary>
        /// First set-up stage. It fixes the unit constants, builds the core managers in dependency
        /// order, starts the console and loads the start profile. A failed profile start is logged,
        /// the error cleared, and the load retried once. If either attempt reports a change the
        /// profile is saved before SetValuesAfterLoad applies the loaded values.
        /// </summary>
        public void Initialize_Start(Base.Interfaces.IViewForm owner, DocManagerBase docManager, string startProfile)
        {
            Owner = owner;
            DocMng = docManager;

            DRAWING_CONVERT = File_MCD.MC_Constants.MC_DRAWING_CONVERT;
            MILLIMETRE_CONVERT = File_MCD.MC_Constants.MC_MILLIMETRE_CONVERT;
            DRAWING_SCALE_ADJUST = (double)DRAWING_CONVERT / (double)MILLIMETRE_CONVERT;
            File_MCD.MC_Constants.SetConstants(MILLIMETRE_CONVERT, DRAWING_CONVERT);
            CommonSettings.CSconstants.SetConstants(MILLIMETRE_CONVERT, DRAWING_CONVERT);

            // Drawing units follow the current thread culture.
            this.App.PgmSet.SetDrawingUnits(System.Threading.Thread.CurrentThread.CurrentCulture);

            NameMng = new SpecialNameManager(this.DocMng, this.App.PgmSet);
            ProfileMng = new ProfileManager(this.App, NameMng);
            LayerMng = new LayerManager(this, this.App);
            // MCDMng takes this control, so it is created after LayerMng and then attached to it
            // through SetMCDMng.
            MCDMng = new MCDManager(this);

            LayerMng.SetMCDMng(MCDMng);

            FileOpenMng = new FileOpenManager(this.App);
            GuideMng = new GuideManager(this);
            FileMng = new FileHelpers(this.App);

            SymMng = new SymbolManager(this);
            PostBackMng = new PostBackManager(this);

            DcmMng = new DrawControlManager(this.App, Owner);

            // Ticks of the manual pan timer are routed to this control's pan handler.
            DcmMng.PanTimerManual.Tick += new EventHandler(DrawAreaControl_PanTimerTick);

            // The console is started here, ahead of the first ConsoleMng write below.
            this.App.PgmSet.StartConsole(Base.Platform.Execute(Task.MyDocumentsAppPath));

            string configPath = Utility.GetConfigFileName(this.App.PgmSet, this.DcmMng.Product);

            // A missing config file is only logged; start-up continues and the profile manager
            // loads what it can.
            if (!File.Exists(configPath))
            {
                this.App.PgmSet.ConsoleMng.WriteLineFormat("Profile-Missing", configPath);
            }

            Utility.SetConfigPathUpdate(this.App.PgmSet);

            bool profileChanged = ProfileMng.StartProfileManager(startProfile, this.DcmMng.Product);

            if (this.App.IsErrorSet)
            {
                this.App.LogAndClearErrors("StartProfileManager Error:");
                profileChanged = ProfileMng.StartProfileManager(startProfile, this.DcmMng.Product);
            }

            if (profileChanged)
            {
                this.SaveCurrentProfile("Initialize_Start");
            }

            this.App.PgmSet.SetValuesAfterLoad();
        }

        /// <summary>
        /// Deletes the product's config file and then reloads the common support files only;
        /// product config files (LoadConfigFiles) are not reloaded here.
        /// </summary>
        public void DeleteConfigAndRestore()
        {
            this.App.PgmSet.ConsoleMng.WriteLines("DeleteConfigAndRestore");

            ProfileMng.DeleteConfigFile(DcmMng.Product);

            LoadSupportFiles();
        }

        /// <summary>
        /// Second set-up stage. It needs ToolMng, LayerMng and DcmMng from the earlier stages.
        /// Tools start on the pointer, the layer dirty flag is cleared, and a non-DGS control also
        /// starts tool 1.
        /// </summary>
        public void Initialize_PreOpen(DocManagerBase docManager, LicenceManager LicenceMngIn)
        {
            DocMng = docManager;
            LicenceMng = LicenceMngIn;

            ToolMng.StartAllTools(DrawToolType.Pointer, this.App);
            LayerMng.SetDirty(false);      // initialise dirty setting - we could have come off a new profile
            SetToolsOptions(true);

            if (!IsDgs)
            {
                ToolStart(1);
            }
        }

        /// <summary>
        /// Final set-up stage. It suspends view refresh, creates the DGS and keyboard managers,
        /// sizes the drawing to the device, loads console buttons and bars, and performs the first
        /// refresh and bitmap sizing. It returns DcmMng's sleep-on-close setting.
        /// </summary>
        public bool Initialize_End(Base.Interfaces.IViewForm owner, DocManagerBase docManager)
        {
            if (this.App.PgmSet.ConsoleMng != null)
            {
                this.App.PgmSet.DumpParameters();
            }

            // SuspendViewRefresh is set here and this method does not clear it.
            DcmMng.PaintMng.SuspendViewRefresh = true;
            DcmMng.PaintMng.AllowSetStateRefresh = false;

            ResetGuideEntities();

            this.App.SetApp(ControlID, IsDgs, DcmMng.DGS.machineType);
            // DgsMng first exists from here, so ReDrawSetState and the parameterless Final_DGS,
            // which use it without a null check, need this stage to have run.
            DgsMng = new DGSManagerBase(this.App, Owner, ToolMng, this.App.PgmSet, ControlID, DcmMng);
            DgsKeyboardMng = new DGSKeyboardManager(this.App.PgmSet);

            // Must follow SetApp and DGS manager creation, because it sets the console scale on
            // DcmMng and on the "dgs" image list.
            SetDeviceSizeAndScale();

            CbmMng = new ConsoleMenuAndButtonManager();
            CbmMng.LoadButtons(Utility.GetButtonsXML(this.DcmMng.Product),
                                    Assembly.GetExecutingAssembly().GetName().Name, this.DcmMng.Product);
            CbmMng.LoadButtonBars(Utility.GetButtonBarsXML(this.DcmMng.Product),
                                     Assembly.GetExecutingAssembly().GetName().Name, this.DcmMng.Product);

            ViewRefresh();
            ToolCancel(DrawToolType.FileOperations);
            SizeDrawArea();

            PostCommandRebuild();

            // Standard paths are reset whenever the saved help path differs from the current
            // start-up path, for example after the program has moved.
            if (this.App.PgmSet.GetGeneralSettings.HelpPath != Base.Platform.Execute(Task.StartupPath))
            {
                this.App.PgmSet.ResetStandardPaths();
            }

            ReStartCount = 0;
            return DcmMng.GetSleepOnClose();
        }

        #endregion

        #region Work
        /// <summary>
        /// Writes four fixed lines to the job log: build date, config file with its previous
        /// profile version, annotation file and code file names.
        /// </summary>
        public void LogCurrentJob()
        {
            JobLogMng.WriteLine("Build Date.: " + PDN_Resources.GetLongBuildDate());
            JobLogMng.WriteLine("Config Open: " + DrawTools.Utility.GetConfigFileName(this.App.PgmSet, this.DcmMng.Product) + " - V" + ProfileMng.GetPreviousProfileVersion());
            JobLogMng.WriteLine("Annotations: " + GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate));
            JobLogMng.WriteLine("Code File .: " + GetMCFileName("valronia.cod"));
        }

        /// <summary>
        /// Runs Final_DGS(false) first, which saves settings and sets closingNow false, then writes
        /// the current profile. The log and post-back entries are written after the update.
        /// </summary>
        public void SaveCurrentProfile(string command)
        {
            this.Final_DGS(false);

            // The beep is sent only on a meltadex-only DGS with beep enabled, followed by
            // DoEvents(500) before the save.
            if (DcmMng.IsDGSMeltaDexOnly && this.DcmMng.DGS.beep)
            {
                SendCommandToParent("<SerialSend>", "BEEP 1 ");
                Base.Platform.DoEvents(500);
            }

            this.App.PgmSet.ConsoleMng.WriteLineFormat("Profile-Save", command);
            ProfileMng.UpdateCurrentProfile(true, false);
            JobLogMng.WriteLine("Config Save: " + DrawTools.Utility.GetConfigFileName(this.App.PgmSet, this.DcmMng.Product));
            JobLogMng.AddPostBackMessage(String.Format(PDN_Resources.GetString("mc.Profile.Changed"), ProfileMng.GetCurrentProfileName()), true);
        }

        /// <summary>
        /// Reloads DGS graphics in three logged steps. retVal starts from the image version check
        /// and is forced false when checkResources is false. When it is true the image cache is
        /// cleared and step messages are shown. LoadGraphicsStep2 may change retVal through ref,
        /// and step 3 and the return value use the final value. Utility.GetXMLImageKeys must return
        /// at least three keys.
        /// </summary>
        private bool LoadDGSGraphics(bool checkResources)
        {
            bool retVal = VersionCheckImages();

            int step = 1;

            if (!checkResources) retVal = false;
            DisplayWaitMessage(retVal, step);

            if (retVal)
            {
                this.App.Images.Items().ClearImageAndCache();       // clear image cache and images held in memory
            }

            // keys[0..2] are passed through unchanged to both graphics steps.
            string[] keys = Utility.GetXMLImageKeys(DcmMng.Product);

            ControlManagerConsole.Controls.LoadGraphicsStep2(this.App.Images.Items("dgs"), Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product,
                                                            keys[0], keys[1], keys[2], ref retVal, this.App.Region, checkResources);

            if (retVal)
            {
                DisplayWaitMessage(retVal, 3);
            }

            ControlManagerConsole.Controls.LoadGraphicsStep3(this.App.Images.Items("dgs"), Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product,
                                                                keys[0], keys[1], keys[2], retVal, checkResources);

            DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.03") });
            ViewRefresh();
            Base.Platform.DoEvents();

            // The region is recorded on the profile only after both build steps finish.
            ProfileMng.SetRegionAfterBuild(this.App.Region);

            return retVal;
        }

        /// <summary>
        /// Shows a progress message and forces a repaint. With reloadAll, steps 1, 2 and 3 show the
        /// same pair of messages formatted as step of 3, for example (3, 3) for step 3; any other
        /// step shows nothing. Without reloadAll a single message is shown. Exceptions are
        /// swallowed so a message failure never stops the graphics load.
        /// </summary>
        private void DisplayWaitMessage(bool reloadAll, int step)
        {
            try
            {
                if (reloadAll)
                {
                    if (step == 1)
                    {
                        DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.04"), 
                                                                   string.Format(PDN_Resources.GetString("DGS.Wait.Message.05"), step, 3)});
                        ViewRefresh();
                        Base.Platform.DoEvents();
                    }
                    else if (step == 3)
                    {
                        DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.04"), 
                                                                   string.Format(PDN_Resources.GetString("DGS.Wait.Message.05"), step, 3)});
                        ViewRefresh();
                        Base.Platform.DoEvents();
                    }
                    else if (step == 2)
                    {
                        DcmMng.PaintMng.AddWaitMessages(new string[] { PDN_Resources.GetString("DGS.Wait.Message.04"), 
                                                                   string.Format(PDN_Resources.GetString("DGS.Wait.Message.05"), step, 3)});
                        ViewRefresh();
                        Base.Platform.DoEvents();
                    }
                }
                else
                {
                    DcmMng.PaintMng.AddWaitMessage(PDN_Resources.GetString("DGS.Wait.Message.06"));
                    ViewRefresh();
                    Base.Platform.DoEvents();
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the product's config files, named by the product's config XML, into the product's
        /// My Documents folder.
        /// </summary>
        private void LoadConfigFiles()
        {
            this.App.PgmSet.ConsoleMng.WriteLine("LoadConfigFiles");
            ControlManagerConsole.Controls.LoadSupportFiles(Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product,
                                                    Utility.GetConfigFilesXML(DcmMng.Product), "Files", Base.Platform.MyDocumentsAppPath(DcmMng.Product));
        }

        /// <summary>
        /// Common support files are always loaded; the product-specific set is added only for a cut
        /// station or lathe.
        /// </summary>
        private void LoadSupportFiles()
        {
            this.App.PgmSet.ConsoleMng.WriteLine("LoadSupportFiles");
            ControlManagerConsole.Controls.LoadSupportFiles(Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product,
                                        Utility.GetCommonConfigSupportFilesXML(DcmMng.Product), "Files", Base.Platform.MyDocumentsAppPath(DcmMng.Product));
            if (DcmMng.DGS.IsDGSCutStation || DcmMng.DGS.IsDGSLathe)
            {
                this.App.PgmSet.ConsoleMng.WriteLine("LoadSupportFiles - Product:" + this.DcmMng.Product);
                ControlManagerConsole.Controls.LoadSupportFiles(Assembly.GetExecutingAssembly().GetName().Name, DcmMng.Product,
                                            Utility.GetConfigSupportFilesXML(DcmMng.Product), "Files", Base.Platform.MyDocumentsAppPath(DcmMng.Product));
            }
            this.App.PgmSet.ConsoleMng.WriteLine("LoadSupportFiles - END");
        }

        /// <summary>
        /// Fits the drawing to the current device view, then derives the console scale from the
        /// result. With stretching allowed each axis uses its own ratio. Otherwise the smaller
        /// ratio is used on both axes so the drawing keeps its aspect. For a drawing of 800x600 on
        /// a device of 1600x900: ratioX is 2 and ratioY is 1.5, so the fitted size is 1200x900, or
        /// 1600x900 with stretching allowed.
        /// </summary>
        public void SetDeviceSizeAndScale()
        {
            // Pauses 200 ms before reading the device view size.
            System.Threading.Thread.Sleep(200);
            this._deviceSize = this.GetDeviceViewSize();

            Size currentDrawingSize = this.App.DrawingSize;
            this._drawingSize = new Size(currentDrawingSize.Width, currentDrawingSize.Height);

            // Only widths are compared, so a change in device height alone leaves the drawing size
            // unchanged; a locked drawing size is never scaled.
            if (!this.App.LockDrawingSize && _deviceSize.Width != currentDrawingSize.Width)
            {
                float ratioX = (float)(_deviceSize.Width) / (float)(currentDrawingSize.Width);
                float ratioY = (float)(_deviceSize.Height) / (float)(currentDrawingSize.Height);

                if (this.App.AllowDrawingToStretch)
                {
                    _drawingSize.Width = (int)(currentDrawingSize.Width * ratioX);
                    _drawingSize.Height = (int)(currentDrawingSize.Height * ratioY);
                }
                else if (ratioX < ratioY)
                {
                    _drawingSize.Width = (int)(currentDrawingSize.Width * ratioX);
                    _drawingSize.Height = (int)(currentDrawingSize.Height * ratioX);
                }
                else
                {
                    _drawingSize.Width = (int)(currentDrawingSize.Width * ratioY);
                    _drawingSize.Height = (int)(currentDrawingSize.Height * ratioY);
                }
            }

            DcmMng.SetConsoleScale(this.GetDrawingSize());

            // The scale is copied to the "dgs" image list only when that list already exists.
            if (this.App.Images.ContainsList("dgs"))
            {
                this.App.Images.Items("dgs").ConsoleScaleX = (float)DcmMng.ConsoleScale.X;
                this.App.Images.Items("dgs").ConsoleScaleY = (float)DcmMng.ConsoleScale.Y;
            }
        }

        public Size GetDrawingSize()
        {
            return _drawingSize;
        }
        
        /// <summary>
        /// Uses DgsMng.IsMainMenu as the onClose flag, so it needs DgsMng to be set.
        /// </summary>
        public void Final_DGS() { Final_DGS(DgsMng.IsMainMenu); }
        /// <summary>
        /// Restores the mandrel target point, records whether this is a close, logs the call and
        /// saves the settings. A logging failure is ignored, but a failure in either other step
        /// propagates.
        /// </summary>
        public void Final_DGS(bool onClose)
        {
            SetMandrelTargetPointRestore();
            
            closingNow = onClose;

            try
            {
                this.App.PgmSet.ConsoleMng.WriteLineAlways("Final_DGS( " + onClose.ToString(), true);
            }
            catch {}

            CommandSaveSettings();
        }

        /// <summary>
        /// Tears down in a fixed order inside one try block: DgsMng first, then the profile save,
        /// then the other managers. An exception at any step silently skips all the later ones.
        /// Profiles are saved only when ProfileMng is valid: the full set to files when the file
        /// system is used, otherwise only the current profile is updated. Some managers are nulled
        /// after disposal and others are only disposed.
        /// </summary>
        public void Final()
        {
            closingNow = true;

            try
            {
                if (DgsMng != null)
                {
                    DgsMng.Dispose();
                    DgsMng = null;
                }

                if (ProfileMng != null && ProfileMng.IsValid)
                {
                    if (this.App.PgmSet.UseFileSystem)
                        ProfileMng.SaveProfiles(null);
                    else
                        ProfileMng.UpdateCurrentProfile(false, false);
                }

                if (ProfileMng != null) ProfileMng.Dispose();
                if (FileOpenMng != null) FileOpenMng.Dispose();
                // Checks the backing field rather than PrintMng so that closing does not start a
                // print manager only to dispose it.
                if (_printMng != null) PrintMng.DisposePrintPreview();
                if (LayerMng != null) LayerMng.Dispose();
                LayerMng = null;
                if (SymMng != null) SymMng.Dispose();
                SymMng = null;
                if (PostBackMng != null) PostBackMng.Dispose();
                PostBackMng = null;
                if (MCDMng != null) MCDMng.Dispose();
                MCDMng = null;
                if (FileMng != null) FileMng.Dispose();
                FileMng = null;
                if (JobLogMng != null) JobLogMng.Dispose();
                if (DataEntryStripIn != null) DataEntryStripIn.Clear();
                if (DataEntryStripOut != null) DataEntryStripOut.Clear();
                JobLogMng = null;
                if (_CurrentTriangle != null) { _CurrentTriangle.Final(); _CurrentTriangle = null; }
                if (ClipMng != null) { ClipMng.Dispose(); ClipMng = null; }
                if (NameMng != null) { NameMng.Dispose(); }
                if (DcmMng != null) { DcmMng.Dispose(); }
                if (FormFactory != null) { FormFactory.Dispose(); }
                if (MenuFactory != null) { MenuFactory.Dispose(); }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region PaintRequests

        /// <summary>
        /// Rebuilds the off-screen bitmaps when the device view size has changed, when DcmMng has
        /// no bitmap width yet, or when forced, and returns whether a rebuild happened. The old
        /// bitmaps are disposed before the size check, so a zero width or height returns false with
        /// them disposed and not replaced. The base GetDeviceViewSize returns an empty size, so
        /// without a platform override this always returns false.
        /// </summary>
        public bool SizeDrawArea() { return SizeDrawArea(false); }
        public bool SizeDrawArea(bool force)
        {
            if (_lastBmpSize != GetDeviceViewSize() || DcmMng.BitmapRectangle.Width == 0 || force)
            {
                _lastBmpSize = GetDeviceViewSize();
                _deviceSize = _lastBmpSize;
                DcmMng.DisplayDeviceSize.Copy(_lastBmpSize.Width, _lastBmpSize.Height);

                int width = 0;
                int height = 0;

                if (offScreenBackBmp != null) offScreenBackBmp.Dispose();
                if (offScreenBackBmpImages != null) offScreenBackBmpImages.Dispose();
                if (offScreenBackBmpFinal != null) offScreenBackBmpFinal.Dispose();
                if (offScreenBackBmpConsole != null) offScreenBackBmpConsole.Dispose();

                width = _lastBmpSize.Width;
                height = _lastBmpSize.Height;

                if (width == 0 || height == 0) return false;

                offScreenBackBmp = ImageTools.GetBitmapObject(width, height);
                offScreenBackBmpImages = ImageTools.GetBitmapObject(width, height);
                offScreenBackBmpFinal = ImageTools.GetBitmapObject(width, height);
                offScreenBackBmpConsole = ImageTools.GetBitmapObject(width, height);

                DcmMng.SetViewStartPosition(new Size(width, height));

                // Pan position is reset against the job extents for the new view size and bitmap
                // size.
                DcmMng.ResetPanPosition(MCDMng.JobExtents, GetDeviceViewSize(), offScreenBackBmp.Size);

                // The platform graphics object supplies the DPI used for the screen ratio of the
                // full bitmap rectangle; it is disposed straight after.
                using (GraphicsObject graphics = CreateGraphicsObject())
                {
                    SetDrawRectangleScreenRatio(graphics.DpiX, graphics.DpiY, new Rectangle(0, 0, width, height));
                }

                Owner.SendCommand("ResizeToolStrip");

                return true;
            }
            return false;
        }


        private void SetDrawRectangleScreenRatio(float dpiX, float dpiY, Rectangle drawingRect)
        {
            DcmMng.SetRectangleScreenRatio(MCDMng.JobExtents, drawingRect, dpiX, dpiY);
        }
        #endregion

        #region LED / Touch control

        /// <summary>
        /// Only "NetRectangle" has a real check; any other name is reported valid.
        /// </summary>
        public virtual bool IsValid(string func)
        {
            if (func == "NetRectangle")
            {
                return this.NetRectangle.Height != 0 && this.NetRectangle.Width != 0;
            }

            return true;
        }

        public virtual void SetLedErrorShown(bool show)
        {
        }

        /// <summary>
        /// Acts only when comms are in use, showing LED slot 1 with the comms-open flag true unless
        /// a comms error is currently shown.
        /// </summary>
        public virtual void LedShowHide(bool show)
        {
            if (this.App.IsUsingComms)
            {
                LedShowHide(show, 1, !this.App.Comms.IsErrorShown);
            }
        }

        public virtual void LedShowHide(bool show, int pos, bool commsOpen) { }

        public virtual bool LedError(bool force)
        {
            return false;
        }
        public virtual void LedOnOff(bool Green)
        {
        } 

        public virtual bool IsLedVisible() { return false; }

        public virtual void LedPaint(object sender, EventArgs args)
        {
        }
        #endregion

        #region Overrides

        /// <summary>
        /// The members below are platform hooks: the base versions do nothing or return null,
        /// Keys.None or empty sizes and points.
        /// </summary>
        public virtual object GetView()
        {
            return null;
        }

        public virtual Keys GetModifierKeys()
        {
            return Keys.None;
        }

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

        public virtual void ShowCursor() { }

        public virtual void SetCursorHand()
        {
        }

        public virtual void SetCursorSizeAll()
        {
        }

        public virtual void SetCursorFinger()
        {
        }

        public virtual void SaveCursor() { }

        public virtual void SetCursor(bool busy, bool doEvents) { }

        public virtual void SetCursor(bool lockNow) { }

        /// <summary>
        /// Flags a console rebuild on the paint manager before requesting the refresh.
        /// </summary>
        public virtual void ViewRefreshConsole()
        {
            DcmMng.PaintMng.SetConsoleBuildViewRefreshRequested();
            ViewRefresh();
        }

        /// <summary>
        /// In the base class this returns at once except on Android, where, when comms are in use
        /// and DgsMng exists, it asks DgsMng to check for a comms error; the base never repaints.
        /// </summary>
        public virtual void ViewRefresh()
        {
            if (!Base.Platform.IsAndroid)
            {
                return;
            }

            if (App.IsUsingComms)
            {
                if (DgsMng != null)
                {
                    DgsMng.CommsError(this, false);
                }
            }
        }

        public virtual void ViewRefresh(int x, int y, int x1, int y1)
        {
        }

        /// <summary>
        /// Requests a full rebuild and clears the selection before refreshing.
        /// </summary>
        public virtual void ViewRefreshRebuild()
        {
            DcmMng.PaintMng.RebuildAllRequested = true;
            UnSelectAll();
            ViewRefresh();
        }
        
        public virtual void ViewBringToFront()
        {
        }
        
        public virtual bool ViewInvokeRequired()
        {
            return false;
        }

        /// <summary>
        /// Busy cursor, with events pumped.
        /// </summary>
        public virtual void SetCursor()
        {
            SetCursor(true, true);
        }

        /// <summary>
        /// Shows the hand while panning by mouse; otherwise any name but "SizeAll" switches to the
        /// size-all cursor, and "SizeAll" itself leaves the cursor unchanged.
        /// </summary>
        public void SetCursor(string cursor)
        {
            if (DcmMng.PanningByMouse)
            {
                SetCursorHand();
            }
            else if (cursor != "SizeAll")
            {
                SetCursorSizeAll();
            }
        }
        #endregion

        #region tool system
        /// <summary>
        /// Posts a refresh-only redraw with 100 as the command's numeric argument.
        /// </summary>
        public void OnBringToFront()
        {
            PostCommand("Redraw.Refresh.Only",  100);
        }
        #endregion

        #region ReDraw

        /// <summary>
        /// Clears the sleeping pause and, unless a mouse or cutter pan is in progress, redraws
        /// after a state change. It falls back to a plain refresh when no display reset happened,
        /// then clears ViewRefreshRequired. During a pan the flag is left set.
        /// </summary>
        public void RefreshDrawAreaAfterSetState()
        {
            DcmMng.PaintMng.IsSleepingPause = false;

            if (!this.DcmMng.PanMng.PanningInProgressMouseorCutter)
            {
                if (!this.ReDrawSetState("Redraw.All.SetState"))
                {
                    ViewRefresh();
                }
                ViewRefreshRequired = false;
            }
        }

        /// <summary>
        /// Returns true only when DgsMng reset the display, in which case a console redraw is
        /// posted with 20 as its argument. Independently, while a cut is active the command name is
        /// passed to the active tool's ToggleSwitch.
        /// </summary>
        public bool ReDrawSetState(string cmd)
        {
            bool retValue = false;

            if (DgsMng.ResetDisplay())
            {
                retValue = true;
                PostCommandReDrawAllConsole(20);
            }

            if (DgsMng.IsCutActive)
                ToolGetActive().ToggleSwitch(this, cmd);

            return retValue;
        }

        /// <summary>
        /// Redraws only for small jobs or pans and reports whether it did; the parameterless
        /// overload uses "update".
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
        /// Flags a console build, refreshes the console and then does a full "update" redraw;
        /// always returns true.
        /// </summary>
        public bool ReDrawAllConsole()
        {
            DcmMng.PaintMng.SetConsoleBuildRequested();
            ViewRefreshConsole();
            ReDrawAll("update");

            return true;
        }

        public void ReDrawAll()
        {
            ReDrawAll("update");
        }

        /// <summary>
        /// "pan" only marks a pan draw and skips the tool redraw, because the elements are
        /// unchanged. Every other type, "select" included, requests a full draw. Guides reload from
        /// post-back unless a pan is in progress or the type is "skipGuideEntities". Exceptions are
        /// swallowed, so a failing step silently skips the later ones, including ViewRefresh.
        /// </summary>
        public void ReDrawAll(string type)
        {
            try
            {
                if (type == "pan")      // pan - no point is looking at rebuilding codes and sizes - elements havenot changed
                {
                    DcmMng.PaintMng.SetDrawPan();
                }
                else
                if (type == "select")
                {
                    DcmMng.SetPaintMngDrawAll();
                }
                else
                {
                    DcmMng.SetPaintMngDrawAll();
                }

                if (!this.DcmMng.PanMng.PanningInProgressMouseorCutter && type != "skipGuideEntities") 
                {
                    GuideMng.LoadGuidesFromPostback();
                }

                StatusMessagePostBack();

                if (type != "pan") ToolGetActive().ToolReDraw(this);

                ViewRefresh();
            }
            catch { }
        }
        #endregion
     
        #region Refresh trackers and dirty

        /// <summary>
        /// Only sets the flag; the redraw itself happens in RefreshDrawAreaAfterSetState.
        /// </summary>
        public void RefreshTrackers()
        {
            ViewRefreshRequired = true;
        }

        /// <summary>
        /// Can only raise DocMng.Dirty to true from the layers, never clear it: with clean layers
        /// and a dirty document the document stays dirty. Exceptions from the layer query are
        /// swallowed.
        /// </summary>
        public void SetDirtyFromLayers()
        {
            if (DocMng != null)
            {
                try
                {
                    bool newDirty = LayerMng.Dirty();
                    if (newDirty && newDirty != DocMng.Dirty)
                    {
                        DocMng.Dirty = newDirty;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Sets both flags directly, then runs SetDocDirtyFromLayers without force, which acts only
        /// if the layers still report dirty.
        /// </summary>
        public void SetDirtyAlways(bool dirty)
        {
            if (LayerMng != null)
            {
                LayerMng.SetDirty(dirty);
            }
            if (DocMng != null)
            {
                DocMng.Dirty = dirty;
            }

            SetDocDirtyFromLayers(dirty, false);
        }

        /// <summary>
        /// Acts only with a document manager present and dirty layers. It sets the layer flag to
        /// dirty, then either forces the document flag to the same value or defers to
        /// SetDirtyFromLayers, which can only raise it. Clearing the document flag through this
        /// path therefore needs force true.
        /// </summary>
        public void SetDocDirtyFromLayers(bool dirty, bool force)
        {
            if (DocMng != null && LayerMng.Dirty())
            {
                LayerMng.SetDirty(dirty);

                if (force)
                {
                    DocMng.Dirty = dirty;
                }
                else
                {
                    SetDirtyFromLayers(); 
                }
            }
        }
        #endregion

        #region Drawing

        /// <summary>
        /// Lazily started through the virtual StartPrintManager; the base version does nothing, so
        /// this stays null unless a platform override assigns _printMng.
        /// </summary>
        public PrintManagerBase PrintMng
        {
            get
            {
                if (_printMng == null)
                {
                    StartPrintManager();
                }
                return _printMng;
            }
        }

        /// <summary>
        /// Created on first access and kept for the life of the control.
        /// </summary>
        public DrawTools.Mainline.DrawingManager DrawingMng
        {
            get
            {
                if (_drawingMng == null)
                {
                    _drawingMng = new DrawTools.Mainline.DrawingManager(this.App);
                }
                return _drawingMng;
            }
        }

        public virtual void StartPrintManager()
        {
        }

        /// <summary>
        /// Skipped while an undo or redo command is running, a full rebuild is pending or drawing
        /// is locked. It then rebuilds the bitmaps only when the paint manager allows it for the
        /// current pan state. Exceptions are passed to App.UnhandledException instead of
        /// propagating.
        /// </summary>
        public bool DrawArea_OnPaintRequestBitmapRebuild()
        {
            if (ControlBase.CaldeLin.UndoRedoManager.IsCommandActive || 
                    DcmMng.PaintMng.RebuildAllRequested || DrawTools.App.AppManager.IsDrawingOrBuildLocked()) return false;
            bool retValue = false;

            try
            {
                if (DcmMng.PaintMng.GetCanWeReBuildBitmaps(DcmMng.PanMng.PanningInProgressMouseorCutter))
                {

                    App.PgmSet.ThrowException();

                    DcmMng.SetPolygonSides();

                    // Large jobs get a busy cursor without pumping events, so the rebuild is not
                    // re-entered from the message queue.
                    if (!this.MCDMng.IsSmallJob())
                        SetCursor(true, false);
                    DrawArea_OnPaint_RebuildBitmaps();
                    if (retValue) DcmMng.PaintMng.PaintFinal();
                }
                else
                {
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                this.App.UnhandledException(ex);
            }

            return retValue;
        }
        #endregion
    }
}
