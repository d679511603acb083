/*
 * Converts between screen pixels, bitmap pixels, plot-device units and world coordinates for one
 * drawing view, and holds the zoom, pan, snap, mouse and DGS readout state that depends on those
 * conversions. The current view lives in head: ScreenRatio and its overloads load extents from an
 * MCheader into head, then derive scale (world units per metre of display), the pixel and world
 * centres, pixels per metre and the finger offset, and every ScreenToWorld, WorldToScreen and
 * WorldToDevice call reads those shared fields. SetRectangleScreenRatio, or SetDeviceScreen for
 * plotting, must therefore run before conversions mean anything, and any code that edits extents
 * has to call ScreenRatio again. Zoom and pan methods edit MCheader extents and refit, pushing
 * earlier extents onto a capped stack so they can be restored. Snapping, grid drawing, text sizing
 * and the DGS coordinate readouts are all built on the same conversions.
 */
namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DrawControlManager : System.IDisposable
    {
        #region local
        /// <summary>
        /// Vertical pixel shift for finger input, recomputed by SetScreenConstants from
        /// App.FingerOffsetMM: 10 mm at 96 dpi gives (int)(10 * 96 / 25.4) = 37. ScreenToWorldD and
        /// ScreenToScreen subtract it, times App.IsHighRes, from Y when the point is not a touch
        /// point, and GetDrawnSnapHandleRectangle uses it for sliding presses.
        /// </summary>
        public int FingerOffset;
        private DrawTools.App.AppManager App;
        public CommonSettings.CurrentSettings PgmSet;
        public CommonSettings.CurrentSettingsPlot CurrentPlot;
        public CommonSettings.DGSGeneralSettings DGS;
        public CommonSettings.CommPortSettings Comm;
        public CommonSettings.DGSDisplaySettings DGSDisplay;
        public CommonSettings.SELDAVEXLatheSettings DGSLathe;
        public PanManager PanMng;
        public PaintManager PaintMng;
        public SnapManager SnapMng;
        public TouchAttributes Touch;
        public bool PlotActive = false;
        public bool FixedPlotOrDraw = false;
        public bool DGSDiameterOverride = true;

        private Base.Interfaces.IViewForm Owner;
        /// <summary>
        /// Taken from AppManager.ParentID by the two view constructors; the bitmap constructor sets
        /// -1 instead.
        /// </summary>
        private int ParentControlID;
        /// <summary>
        /// Built by SetRotation; WorldToDevice, WorldToDeviceF2 and WorldRotationOnly only touch it
        /// while rotation is non-zero, so it can stay unset while no rotation has been given.
        /// </summary>
        private Base.MatrixManager matrix;

        /// <summary>
        /// History of screen extents with the newest on top: SavePreviousExtents pushes copies and
        /// trims it, RestorePreviousExtents and RemovePreviousExtents pop, and
        /// GetExtentsHaveChanged reads its count.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentStack<File_MCD.MCheader> _extentsStack;

        /// <summary>
        /// polygon of points
        /// </summary>
        public Base.Drawing.WorldPoint[] ViewPortPolygonSides = new Base.Drawing.WorldPoint[5] {
            new Base.Drawing.WorldPoint(0,0),
            new Base.Drawing.WorldPoint(0,0),
            new Base.Drawing.WorldPoint(0,0),
            new Base.Drawing.WorldPoint(0,0),
            new Base.Drawing.WorldPoint (0,0)};
        /// <summary>
        /// is the viewport polygon set
        /// </summary>
        public bool IsViewPortPolygonValid = false;

        /// <summary>
        /// draw in colour
        /// </summary>
        public bool UseColour = true;
        /// <summary>
        /// paper scale factor
        /// </summary>
        public float PaperScale = 1f;

        /// <summary>
        /// scaled point cross length
        /// </summary>
        public double ScaledPointCross = 10;
        /// <summary>
        /// crosshair width pixels used for console command entry
        /// </summary>
        public double CrossHairInPixels = 10;

        /// <summary>
        /// world width of screen
        /// </summary>
        public double ViewPortWorldWidth = 0;
        /// <summary>
        /// world height of screen
        /// </summary>
        public double ViewPortWorldHeight = 0;
        /// <summary>
        /// enlargement factor for text
        /// </summary>
        public int TextScaleUp = 0;
        /// <summary>
        /// longer thumbnail view of window
        /// </summary>
        public bool ThumbNailView = false;
        /// <summary>
        /// landscape drawing of page
        /// </summary>
        public bool DrawExtraWide = false;
        /// <summary>
        /// black and white
        /// </summary>
        public bool UseGreyScale = false;
        /// <summary>
        /// include selected points in plotting
        /// </summary>
        public bool IncludeSelected = false;
        /// <summary>
        /// is the output a DXF file
        /// </summary>
        public bool DXFOutput = false;
        /// <summary>
        /// screen has to be rotated 180 degrees for dxf import
        /// </summary>
        public bool RotateYAxis = false;

        /// <summary>
        /// changed pan on export, for recovery
        /// </summary>
        public bool StartMoveMenu = false;

        /// <summary>
        /// World width of the current screen extents, refreshed from head by SetScreenConstants on
        /// every refit.
        /// </summary>
        public double WorldViewPortWidth = 0;

        /// <summary>
        /// Pixel size of the off-screen bitmap, written by SetViewStartPosition.
        /// </summary>
        public Base.Drawing.Rectangle BitmapRectangle;
        /// <summary>
        /// Pixel area the view draws into; SetRectangle replaces it together with the display
        /// centre, and ScreenRatio fits the world extents to its width and height.
        /// </summary>
        public Base.Drawing.Rectangle DrawingRectangle;
        /// <summary>
        /// Plot area that replaces DrawingRectangle while PlotActive; SetDeviceScreen sets it and
        /// ScreenDeviceRatio fits the extents to it.
        /// </summary>
        public Base.Drawing.RectangleF DeviceRect;

        /// <summary>
        /// Raised each time ScreenRatio or ScreenDeviceRatio fits non-zero extents, and by
        /// SetPaintMngAllowViewRefresh when text is rebuilt, so a different value marks a different
        /// view.
        /// </summary>
        public long LastViewID = 1;

        /// <summary>
        /// Pixels per world unit on the tighter axis divided by MCD_DRAWING_CONVERT, set by
        /// SetZoom; GetZoom reports it divided by 1.1.
        /// </summary>
        private double zoom;
        /// <summary>
        /// Zoom value captured by SaveLastExtents; GetExtentsHaveChanged compares it with zoom.
        /// </summary>
        private double lastZoom;
        /// <summary>
        /// World units per metre of physical display; ScreenRatio takes the larger axis ratio so
        /// the whole extents fit, and every conversion multiplies or divides by it.
        /// </summary>
        private double scale = 1;

        /// <summary>
        /// Working copy of the job and screen extents that all conversions read; SetMinMax loads it
        /// from an MCheader and wheel zooming edits its screen box in place before copying it back
        /// out.
        /// </summary>
        private File_MCD.MCheader head = new File_MCD.MCheader(true);
        /// <summary>
        /// Extents captured by SaveLastExtents for the width test in GetExtentsHaveChanged.
        /// </summary>
        private File_MCD.MCheader lastExtents = new File_MCD.MCheader();

        /// <summary>
        /// Display or device resolution, set by SetRectangleScreenRatio or SetDeviceScreen;
        /// GetScaledPixels and GetZoomPercent treat 96 as the base resolution.
        /// </summary>
        public double pixelsPerInchX;
        public double pixelsPerInchY;
        /// <summary>
        /// Pixels per metre: 39.3700787402 inches per metre times pixels per inch, about 3779.5 at
        /// 96 dpi. A pixel offset divided by it is metres of screen, which scale turns into world
        /// units.
        /// </summary>
        private double convertToMetresX;
        private double convertToMetresY;

        /// <summary>
        /// World coordinates of the centre of head's screen box, read by SetScreenConstants; they
        /// map onto DisplayXCentre and DisplayYCentre in every screen conversion.
        /// </summary>
        private double screenMiddleEast;
        private double screenMiddleNorth;

        /// <summary>
        /// Pixel centre of DrawingRectangle plus ViewStart, recomputed by both SetRectangle and
        /// SetScreenConstants.
        /// </summary>
        public int DisplayXCentre;
        public int DisplayYCentre;
        /// <summary>
        /// Size of the target bitmap or device; GetDisplayDeviceCentrePoint halves it.
        /// </summary>
        public Base.Drawing.Size DisplayDeviceSize;

        /// <summary>
        /// Signed pixel size of the last mandrel target move, filled by SetPanExpectedPosition.
        /// </summary>
        public JaltaRa.PointI DistancePannedScreen = new JaltaRa.PointI();

        /// <summary>
        /// Threshold for IsMouseDownAndMoving, set to a tenth of an inch in pixels by
        /// SetRectangleScreenRatio: 9 at 96 dpi.
        /// </summary>
        public int mouseRefreshPixels = 1;

        /// <summary>
        /// Wall-clock stamps written by SetLastMouseDownPoint and SetLastMouseUpDelta.
        /// </summary>
        public System.DateTime LastMouseDown = new System.DateTime();
        public System.DateTime LastMouseUp = new System.DateTime();

        /// <summary>
        /// Three-slot window of mouse-up positions, oldest first; MoveDownClicks shifts it and
        /// SetLastMouseUpDeltaAndSmoothMouse averages it once all three slots are filled.
        /// </summary>
        private int[] Xclicks = new int[3];
        private int[] Yclicks = new int[3];

        /// <summary>
        /// Source of the random horizontal offset in GetDGSKeyboardLocation, seeded from the
        /// current tick count.
        /// </summary>
        private System.Random shuffle1 = new System.Random((int)System.DateTime.Now.Ticks + 2000);

        /// <summary>
        /// Device-space centre of DeviceRect set by ScreenDeviceRatio, plus any offsets accumulated
        /// by SetDeviceScreenShift; WorldToDevice places screenMiddleEast/North there.
        /// </summary>
        private double xshiftDevice;
        private double yshiftDevice;
        /// <summary>
        /// Plot rotation given to SetRotation; zero makes every device transform skip the matrix,
        /// and ClearRotation returns it to zero.
        /// </summary>
        private double rotation;

        /// <summary>
        /// Bitmap half size plus ViewStart, set by SetScreenConstants; the bitmap conversions
        /// subtract ViewStart again, so their results are measured from the bitmap's own centre.
        /// </summary>
        private int bitmapXshift;
        private int bitmapYshift;

        /// <summary>
        /// grid step in microns of the last drawn grid
        /// </summary>
        private int _CurrentGridStep;

        /// <summary>
        /// The value -1000 marks the sleep start as not yet read; GetSleepStart replaces it with
        /// App's sleep timer times 100 on first use or when forced, and IsSleeping treats the
        /// marker as not initialised.
        /// </summary>
        private int SleepCntrStart = -1000;
        /// <summary>
        /// Countdown lowered once per IsSleeping call in DGS-only mode; below zero it is reloaded
        /// and the idle test runs.
        /// </summary>
        private int SleepCntr = 5000;
        /// <summary>
        /// Mouse-down position seen at the previous countdown expiry; if LastMouseDownPoint still
        /// equals it at the next expiry, no click happened in a whole countdown and IsSleeping
        /// reports true.
        /// </summary>
        private JaltaRa.PointI _LastMouseDownSleepPoint = new JaltaRa.PointI();
        private JaltaRa.PointI _LastMouseDownPoint = new JaltaRa.PointI();
        private JaltaRa.PointI _LastScreenTouchPoint = new JaltaRa.PointI();
        /// <summary>
        /// track the last mouse down point when clicking out dimensions
        /// </summary>
        public JaltaRa.PointI LastMouseDownPoint
        {
            get { return _LastMouseDownPoint; }
            set { _LastMouseDownPoint = value; }
        }
        /// <summary>
        /// tracks finger from when touching screen
        /// screen offset point - finger screen only
        /// </summary>
        public JaltaRa.PointI LastScreenTouchPoint
        {
            get { return _LastScreenTouchPoint; }
            set { _LastScreenTouchPoint = value; }
        }
        private JaltaRa.PointI _LastClickPoint = new JaltaRa.PointI();
        /// <summary>
        /// location of last mouse down for prompting live functions
        /// </summary>
        public JaltaRa.PointI LastClickPoint
        {
            get { return _LastClickPoint; }
            set { _LastClickPoint = value; }
        }
        private JaltaRa.PointW _LastClickWorldPoint = new JaltaRa.PointW();
        /// <summary>
        /// last click point
        /// </summary>
        public JaltaRa.PointW LastClickWorldPoint
        {
            get { return _LastClickWorldPoint; }
            set { _LastClickWorldPoint = value; }
        }
        private long _lastScreenLeftMouseDownTicks = 0;
        /// <summary>
        ///  current screen ticks for normal onMouseDown 
        /// </summary>
        public long LastScreenLeftMouseDownTicks
        {
            get { return _lastScreenLeftMouseDownTicks; }
            set { _lastScreenLeftMouseDownTicks = value; }
        }
        private long _MouseDeltaTicks = 0;
        /// <summary>
        /// milliseconds between mouse down and mouse up
        /// </summary>
        public long MouseDeltaTicks
        {
            get { return _MouseDeltaTicks; }
            set { _MouseDeltaTicks = value; }
        }

        /// <summary>
        /// Last mouse-move position, written by SetLastMouseDownMove; wheel zooming copies it into
        /// LastScreenTouchPoint and touch focus converts it into NextWorldPoint.
        /// </summary>
        private JaltaRa.PointI _LastMoveScreenTouchPoint = new JaltaRa.PointI();
        public JaltaRa.PointI LastMoveScreenTouchPoint
        {
            get { return _LastMoveScreenTouchPoint; }
            set { _LastMoveScreenTouchPoint = value; }
        }

        /// <summary>
        /// Zeroed on every mouse down and mouse up; IsMouseMoving() reports true only while
        /// something else has made it non-zero.
        /// </summary>
        private double _ScreenPointDelta = 0;
        public double ScreenPointDelta
        {
            get { return _ScreenPointDelta; }
            set { _ScreenPointDelta = value; }
        }

        private JaltaRa.PointI _NextScreenPoint = new JaltaRa.PointI();
        public JaltaRa.PointI NextScreenPoint
        {
            get { return _NextScreenPoint; }
            set { _NextScreenPoint = value; }
        }

        private JaltaRa.PointW _LastPointWorld = new JaltaRa.PointW();
        public JaltaRa.PointW LastPointWorld
        {
            get { return _LastPointWorld; }
            set { _LastPointWorld = value; }
        }
        /// <summary>
        /// World point used as the zoom and DGS focus; SetNextWorldPoint, SetDGSFocusPoint,
        /// ZoomScaleByOffsetScreenPoint and the mandrel reset methods write it, and ScaleDrawArea
        /// and SetZoomPercent centre on it.
        /// </summary>
        private JaltaRa.PointW _NextWorldPoint = new JaltaRa.PointW();

        public JaltaRa.PointW NextWorldPoint
        {
            get { return _NextWorldPoint; }
            set { _NextWorldPoint = value; }
        }

        /// <summary>
        /// Written only when a conversion is asked to remember its result (BackTrackMouseD,
        /// SetLastClickPoint); the non-DGS readouts and sign tests read it.
        /// </summary>
        private JaltaRa.PointW _LastMouseWorldPoint = new JaltaRa.PointW();
        /// <summary>
        /// last mouse world position
        /// </summary>
        public JaltaRa.PointW LastMouseWorldPoint
        {
            get { return _LastMouseWorldPoint; }
            set { _LastMouseWorldPoint = value; }
        }
        private double _LastMouseWorldPointZ = 45.23;
        /// <summary>
        /// last mouse world Z position
        /// </summary>
        public double LastMouseWorldPointZ
        {
            get { return _LastMouseWorldPointZ; }
            set { _LastMouseWorldPointZ = value; }
        }

        private double oldscale;

        /// <summary>
        /// last panning screen point
        /// </summary>
        private JaltaRa.PointI LastPanPoint = new JaltaRa.PointI();

        /// <summary>
        /// One pixel; ScaledShiftWorld turns it into the world width of a single pixel, e.g. 1 /
        /// 3779.5 * 1000 = 0.26 at 96 dpi and scale 1000.
        /// </summary>
        private int _scaledShift = 1;
        /// <summary>
        /// calculate world distance from screen pixels
        /// </summary>
        public double ScaledShiftWorld { get { return ScreenToWorldWidth(_scaledShift); } }
        /// <summary>
        /// calculate screen pixels from world distance
        /// </summary>
        public int ScaledShiftScreen { get { return _scaledShift; } }
        /// <summary>
        /// Shift-pan timer: Initial sets a 50 ms interval and stops it, PanStart starts it for a
        /// shift pan, PanEnd stops it and Dispose releases it.
        /// </summary>
        public Base.Drawing.TimerObject PanTimerManual = Base.Platform.GetTimerObject();
        /// <summary>
        /// World mandrel target recorded when a pan is re-based; PanControlAbsoluteStep measures
        /// the pan as the target's movement from this point.
        /// </summary>
        public JaltaRa.PointD panStartWorld = new JaltaRa.PointD();
        /// <summary>
        /// Screen point where the current drag began; PanControl measures PanPoint from it and
        /// PanEnd moves it to the last pan point.
        /// </summary>
        public JaltaRa.PointI panStart = new JaltaRa.PointI();
        /// <summary>
        /// Copy of panStart taken by PanStart.
        /// </summary>
        public JaltaRa.PointI panPreviousStart = new JaltaRa.PointI();
        /// <summary>
        /// handle touch screen / mouse screen issue for paintmng drawing problem moving Valronia DGS drawing
        /// </summary>
        public bool IsDGSMouseInUse { get { return DGS != null && DGS.active && _DGSMouseInUse; } }

        /// <summary>
        /// Raw flag behind IsDGSMouseInUse, set through SetDGSMouseUse; it only has effect while
        /// DGS is active.
        /// </summary>
        private bool _DGSMouseInUse = false;
        /// <summary>
        /// world rotation active for DGS drawing
        /// </summary>
        public bool IsDGSDrawWorldRotationActive { get { return IsDGS && !JaltaRa.SurveyMaths.iszero(_DGSWorldRotationDegrees); } }

        /// <summary>
        /// Angle StartRotation applies about the world screen middle, only while DGS is active and
        /// the angle is non-zero.
        /// </summary>
        private float _DGSWorldRotationDegrees = 0f;
        /// <summary>
        /// indicates DGS Operation support active
        /// </summary>
        public bool IsDGS { get { return DGS != null && DGS.active; } }
        /// <summary>
        /// indicates landscape orientation
        /// </summary>
        public bool IsDGSExtraWideDraw { get { return IsDGS && DrawExtraWide; } }
        /// <summary>
        /// True while DGS is active and its Product is anything but the literal compared here;
        /// PlotOrDrawPointCross uses it to pick the DGS point-cross rule.
        /// </summary>
        public bool IsDGSMeltaDexOnly { get { return IsDGS && DGS.Product != "mctouch"; } }
        /// <summary>
        /// "mctouch" or "valronia"
        /// </summary>
        public string Product { get { if (DGS == null) return "valronia"; return DGS.Product; } }

        private bool _DGSAnnotationInUse = false;

        /// <summary>
        /// The getter requires DGS.active as well as the stored flag, while the setter stores the
        /// flag alone.
        /// </summary>
        public bool IsDGSAnnotationInUse { get { return DGS.active && _DGSAnnotationInUse; } set { _DGSAnnotationInUse = value; } }
        #endregion

        #region smooth lines if narrower than this
        /// <summary>
        /// used to request lines are smoohted for display base on linesvisible and this
        /// width in metric
        /// </summary>
        public double MinimumWidthSmoothLines = 1.0;
        /// <summary>
        /// if DXF plotting smooth option is selected, always smooth lines in display
        /// else is narrow display width
        /// </summary>
        public bool IsSmoothingOk
        {
            get
            {
                // With the default MinimumWidthSmoothLines of 1.0, a view 0.8 world units wide is
                // not smoothed unless plotting, while a 5.0-wide view is.
                return PlotActive || ViewPortWorldWidth > MinimumWidthSmoothLines;
            }
        }
        #endregion
        /// <summary>
        /// lines to curves calc
        /// </summary>
        public double SmoothingFactor = 0.5;

        #region constructors
        /// <summary>
        /// in use constructor
        /// </summary>
        /// <param name="Appin"></param>
        /// <param name="own"></param>
        public DrawControlManager(DrawTools.App.AppManager Appin, Base.Interfaces.IViewForm own, SpecialNameManager nameMng)
        {
            // Passing true as the plot argument makes SetToolsOptions read only the two smoothing
            // values and return before any DGS settings are loaded, so DGS keeps the objects
            // Initial created.
            this.App = Appin;
            this.Owner = own;
            this.ParentControlID = Appin.ParentID;
            this.Initial(Appin);
            SetToolsOptions(nameMng, true);
        }
        /// <summary>
        /// Same set-up as the first constructor without reading smoothing options, so
        /// SmoothingFactor and MinimumWidthSmoothLines keep their field defaults.
        /// </summary>
        public DrawControlManager(DrawTools.App.AppManager Appin, Base.Interfaces.IViewForm own)
        {
            this.App = Appin;
            this.Owner = own;
            this.ParentControlID = Appin.ParentID;
            this.Initial(Appin);
        }
        public DrawControlManager(DrawControlManager from, object bitmapObject, File_MCD.MCheader headIn)
        {
            // Initial runs before Copy so that the source's PgmSet, Owner, TextScaleUp and scale
            // replace the fresh defaults rather than being replaced by them; ParentControlID then
            // becomes -1.
            this.App = from.App;
            this.Initial(this.App);
            this.Copy(from);
            this.ParentControlID = -1;

            // bitmapObject may already be a BitmapObject or anything ImageTools.GetBitmapObject
            // accepts; its width, height and resolutions then define the device this manager draws
            // on.
            Base.Images.BitmapObject bitmap = null;
            if (bitmapObject is Base.Images.BitmapObject)
            {
                bitmap = (Base.Images.BitmapObject)bitmapObject;
            }
            else
            {
                bitmap = Base.ImageTools.GetBitmapObject(bitmapObject);
            }

            Base.Drawing.Size deviceSize = new Base.Drawing.Size(bitmap.Width, bitmap.Height);
            this.DisplayDeviceSize.Copy(deviceSize.Width, deviceSize.Height);
            // Order matters: the view start and bitmap size are reset, SetRectangleScreenRatio
            // installs the bitmap's resolution and rectangle, ScreenRatio fits headIn to it, and
            // SetPolygonSides uses the resulting extents in head.
            this.SetViewStartPosition(deviceSize);
            SetRectangleScreenRatio(headIn,
                new Base.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                bitmap.HorizontalResolution, bitmap.VerticalResolution);
            // Called again so headIn is applied even when SetRectangleScreenRatio found resolution
            // and rectangle unchanged and skipped its own refit.
            ScreenRatio(headIn);
            this.SetPolygonSides();
        }
        #endregion

        #region initialize
        public void Initial(DrawTools.App.AppManager Appin)
        {
            // PaintManager is told whether the app runs in its DGS-only mode; the other managers
            // and settings objects are created fresh with defaults.
            PaintMng = new PaintManager(Appin.IsDGSMeltaDexOnly);
            PanMng = new PanManager();
            SnapMng = new SnapManager(Appin.PgmSet);
            PgmSet = Appin.PgmSet;
            _extentsStack = new System.Collections.Concurrent.ConcurrentStack<File_MCD.MCheader>();
            
            // Configured for 50 ms but left stopped until PanStart begins a shift pan.
            PanTimerManual.SetInterval(50);
            PanTimerManual.Stop();

            DGS = new CommonSettings.DGSGeneralSettings();

            DGSLathe = new CommonSettings.SELDAVEXLatheSettings();
            DGSDisplay = new CommonSettings.DGSDisplaySettings();
            CheckDGSMachineType();
            Comm = new CommonSettings.CommPortSettings();
            Touch = new TouchAttributes();
        }
        #endregion

        #region dgs suspend update timing
        /// <summary>
        /// Reports whether any pause was active at the moment of the call, then forces the sleep
        /// start to be re-read from App's timer and restarts the idle countdown with it. SetTouch
        /// calls this on every touch.
        /// </summary>
        public bool StopSleeping()
        {
            bool retval = PaintMng.IsAnyPauseActive;
            SleepCntr = GetSleepStart(true);
            return retval;
        }
        /// <summary>
        /// Waking (sleepNow false) forces a re-read of the sleep start while going to sleep keeps
        /// the cached value; both cases set the sleeping pause and view-refresh suspension to
        /// sleepNow.
        /// </summary>
        public void SetSleeping(bool sleepNow)
        {
            SleepCntr = GetSleepStart(!sleepNow);
            PaintMng.IsSleepingPause = sleepNow;
            PaintMng.SuspendViewRefresh = sleepNow;
        }
        public int GetSleepStart()
        { return GetSleepStart(false); }
        /// <summary>
        /// App's sleep timer times 100, cached in SleepCntrStart; a timer value of 30 gives 3000
        /// IsSleeping calls per idle check.
        /// </summary>
        public int GetSleepStart(bool force)
        {
            if (SleepCntrStart == -1000 || force)
            {
                SleepCntrStart = App.GetTimer(CommonSettings.CSconstants.TickTimerType.SleepStart) * 100;
            }
            return SleepCntrStart;
        }
        /// <summary>
        /// Called repeatedly, one count per call. Until the sleep start has been read it only
        /// reflects the loading pause.
        /// </summary>
        public bool IsSleeping()
        {
            if (SleepCntrStart == -1000)
            {
                return !PaintMng.IsLoadingPause;
            }
            // Counting only runs in the app's DGS-only mode while view refresh is not suspended;
            // every other path returns false.
            if (this.App.IsDGSMeltaDexOnly && !PaintMng.SuspendViewRefresh)
            {
                // At expiry the counter is reloaded; an unchanged mouse-down point since the
                // previous expiry returns true, otherwise the new point is remembered for the next
                // comparison.
                if (SleepCntr < 0)
                {
                    SleepCntr = GetSleepStart();
                    if (_LastMouseDownPoint.X - _LastMouseDownSleepPoint.X == 0 &&
                        _LastMouseDownPoint.Y - _LastMouseDownSleepPoint.Y == 0)
                    {
                        return true;
                    }
                    _LastMouseDownSleepPoint.X = _LastMouseDownPoint.X;
                    _LastMouseDownSleepPoint.Y = _LastMouseDownPoint.Y;
                }
                SleepCntr--;
            }
            return false;
        }
        #endregion

        public bool CheckDGSMachineType()
        {
            return false;
        }

        /// <summary>
        /// Stops and releases the pan timer, empties and drops the extents stack and disposes the
        /// snap manager, nulling each reference.
        /// </summary>
        public void Dispose()
        {
            this.ClearExtentsStack();
            if (PanTimerManual != null)
            {
                PanTimerManual.Stop();
                PanTimerManual.Dispose();
                PanTimerManual = null;
            }
            if (_extentsStack != null)
            {
                _extentsStack.Clear();
                _extentsStack = null;
            }
            if (SnapMng != null)
            {
                SnapMng.Dispose();
                SnapMng = null;
            }
            Touch = null;
        }

        /// <summary>
        /// Copies only settings, owner, text scale and scale; extents, resolution, rectangles and
        /// view start are not copied and must be set afterwards, as the bitmap constructor does.
        /// </summary>
        public void Copy(DrawControlManager data)
        {
            PgmSet = data.PgmSet;
            Owner = data.Owner;
            TextScaleUp = data.TextScaleUp;
            scale = data.scale;
        }

        public DrawTools.App.AppManager GetApp()
        {
            return this.App;
        }

        /// <summary>
        /// Only stores the angle; it takes effect in StartRotation while DGS is active and the
        /// angle is non-zero.
        /// </summary>
        public void SetWorldRotation(float degrees)
        {
            _DGSWorldRotationDegrees = degrees;
        }
        /// <summary>
        /// initial rotation of world instead of screen axis - used for cutting rotation of screen
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public JaltaRa.PointD GetRotatedWorldPoint(JaltaRa.PointD data)
        {
            // A zero cut rotation returns the argument untouched; otherwise data's X and Y are
            // rotated through ref about the world screen middle and data is returned.
            if (JaltaRa.SurveyMaths.iszero(App.CutRotationDegrees))
            {
                return data;
            }
            Base.RotationManager matrix = new Base.RotationManager();
            matrix.Set(screenMiddleEast, screenMiddleNorth, App.CutRotationDegrees, true);
            matrix.RotateWorldCoordinates(ref data.X, ref data.Y);
            return data;
        }
        /// <summary>
        /// initial rotation of screen point instead of world - used for offset of screen during panning
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public JaltaRa.PointI GetRotatedScreenPoint(JaltaRa.PointI data)
        {
            // Same as GetRotatedWorldPoint but rotating about the pixel display centre with false
            // passed to Set, for screen offsets while panning.
            if (JaltaRa.SurveyMaths.iszero(App.CutRotationDegrees))
            {
                return data;
            }
            Base.RotationManager matrix = new Base.RotationManager();
            matrix.Set((double)DisplayXCentre, (double)DisplayYCentre, App.CutRotationDegrees, false);
            matrix.RotateWorldCoordinates(ref data.X, ref data.Y);
            return data;
        }
        /// <summary>
        /// Must be paired with EndRotation around the drawing calls; both test
        /// IsDGSDrawWorldRotationActive, so they apply or skip together as long as the rotation is
        /// not changed in between.
        /// </summary>
        public void StartRotation(Base.Drawing.GraphicsObject graphics)
        {
            // worldRotation not supported for cut rotation
            if (IsDGSDrawWorldRotationActive)
            {
                graphics.DrawRotateWorldInitial(_DGSWorldRotationDegrees, screenMiddleEast, screenMiddleNorth);
            }
        }
        public void EndRotation(Base.Drawing.GraphicsObject graphics)
        {
            if (IsDGSDrawWorldRotationActive)
            {
                graphics.DrawRotateWorldFinal();
            }
        }
        /// <summary>
        /// Zeroing rotation also makes the device transforms bypass matrix, besides clearing the
        /// DGS world rotation.
        /// </summary>
        public void ClearRotation()
        {
            rotation = 0;
            _DGSWorldRotationDegrees = 0f;
        }

        #region MCheader Stack
        public void ClearExtentsStack()
        {
            _extentsStack.Clear();
        }
        #endregion
        #region screen mouse and worldmouse points
        /// <summary>
        /// setup the current mouse click point for drawing
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public void SetTouch(Base.Drawing.Point p, bool useTouchPoint, Base.Keys modifier, bool overrideMouse)
        {
            // overrideMouse forces the DGS mouse flag for the duration of the call and restores
            // the saved state at the end; the saved value is IsDGSMouseInUse, which already
            // includes DGS.active.
            bool saveMouseUse = this.IsDGSMouseInUse;
            if (this.IsDGS && overrideMouse) this.SetDGSMouseUse(true);

            Touch.SetKeys(modifier);

            // LastMouseDownPoint will be set by the Mouse Down event or StopDraw assignment
            if (IsDGS)
            {
                // get point depending on screen finger location
                Touch.SetPoints(BackTrackMouse(p, this.IsDGSMouseInUse, useTouchPoint), BackTrackMouseD(p, this.IsDGSMouseInUse, useTouchPoint));
            }
            else
            {
                // Outside DGS the screen point is used as given, and BackTrackMouseD converts it
                // as a touch point, so no finger offset applies.
                Touch.SetPoints(new JaltaRa.PointI(p), BackTrackMouseD(p, true, true));
            }
            // The snap-handle square around the touch point becomes a closed five-corner world
            // polygon in Touch.Poly, which is only filled when it has exactly five elements.
            SetWorldPolygonSides(GetDrawnSnapHandleRectangle(Touch.ScreenPoint, useTouchPoint), Touch.Poly);
            // Any touch restarts the sleep countdown.
            StopSleeping();

            if (this.IsDGS && overrideMouse) this.SetDGSMouseUse(saveMouseUse);
        }

        /// <summary>
        /// Converts with touchpoint true (no finger shift) and rememberWorldPoint true, so each
        /// call also updates LastMouseWorldPoint.
        /// </summary>
        public JaltaRa.PointD BackTrackMouseD(Base.Drawing.Point p, bool ismouse, bool useTouchPoint)
        {
            return ScreenToWorldD(p.X, p.Y, true, true, false);
        }
        /// <summary>
        /// point is backtracked for DGS when mouse in use
        /// </summary>
        /// <param name="p"></param>
        /// <param name="ismouse"></param>
        /// <param name="useTouchPoint"></param>
        /// <returns></returns>
        public JaltaRa.PointI BackTrackMouse(Base.Drawing.Point p, bool ismouse, bool useTouchPoint)
        {
            return new JaltaRa.PointI(p.X, p.Y);
        }
        #region screen worldmouse points and transformations
        public JaltaRa.PointW ScreenToWorld(JaltaRa.PointI Pt)
        {
            return this.ScreenToWorld(Pt.X, Pt.Y, false);
        }
        public JaltaRa.PointW ScreenToWorld(int X, int Y)
        {
            return this.ScreenToWorld(X, Y, false);
        }
        /// <summary>
        /// Fills a new PointW's e and n through the ref overload, with no finger shift and no
        /// bitmap offset.
        /// </summary>
        protected JaltaRa.PointW ScreenToWorld(int X, int Y, bool rememberWorldPoint)
        {
            JaltaRa.PointW worldPoint = new JaltaRa.PointW();
            this.ScreenToWorld(X, Y, ref worldPoint.e, ref worldPoint.n, rememberWorldPoint, false);
            return worldPoint;
        }

        public JaltaRa.PointD ScreenToWorldD(JaltaRa.PointI Pt)
        {
            return this.ScreenToWorldD(Pt.X, Pt.Y);
        }
        public JaltaRa.PointD ScreenToWorldD(int X, int Y)
        {
            return ScreenToWorldD(X, Y, true, false, false);
        }
        /// <summary>
        /// touchpoint false marks a finger press: Y is moved up by FingerOffset times App.IsHighRes
        /// before converting, so with offset 37 and IsHighRes 1 pixel Y 400 converts as 363.
        /// </summary>
        public JaltaRa.PointD ScreenToWorldD(int X, int Y, bool touchpoint, bool rememberWorldPoint, bool bitmap)
        {
            // default point location needs shifting for fingers
            double east = 0;
            double north = 0;
            if (!touchpoint)
            {
                Y -= FingerOffset * App.IsHighRes;
            }
            ScreenToWorld(X, Y, ref east, ref north, rememberWorldPoint, bitmap);
            return new JaltaRa.PointD(east, north);
        }
        /// <summary>
        /// Inverse of WorldToScreenOrBitmap: the pixel offset from the display centre divided by
        /// pixels per metre gives metres of screen, times scale gives world units, added to the
        /// world middle. North subtracts because screen Y grows downward. At 96 dpi and scale 1000,
        /// 96 pixels right of centre is 96 / 3779.5 = 0.0254 m, so 25.4 world units east of
        /// screenMiddleEast.
        /// </summary>
        public void ScreenToWorld(int X, int Y, ref double e, ref double n, bool rememberWorldPoint, bool bitmap)
        {
            // Bitmap coordinates are first offset by ViewStart before the centre offset is
            // removed.
            if (bitmap)
            {
                e = screenMiddleEast + (X - ViewStart.X - DisplayXCentre) / convertToMetresX * scale;
                n = screenMiddleNorth - (Y - ViewStart.Y - DisplayYCentre) / convertToMetresY * scale;
            }
            else
            {
                e = screenMiddleEast + (X - DisplayXCentre) / convertToMetresX * scale;
                n = screenMiddleNorth - (Y - DisplayYCentre) / convertToMetresY * scale;
            }
            // Only on request does the result become LastMouseWorldPoint, which drives the
            // coordinate readouts.
            if (rememberWorldPoint)
            {
                // "the last mouse position" in world units
                _LastMouseWorldPoint.e = e;
                _LastMouseWorldPoint.n = n;
            }
        }


        /// <summary>
        /// calculate world width from screen shift measurement
        /// </summary>
        /// <returns></returns>
        public double ScreenToWorldWidth(int shift)
        {
            // Same conversion without a centre, so it measures length: 10 pixels at 96 dpi and
            // scale 1000 is 2.65 world units. ScreenToWorldHeight does the same with
            // pixelsPerInchY.
            return shift / convertToMetresX * scale;
        }
        /// <summary>
        /// calculate world height from screen shift measurement
        /// </summary>
        /// <returns></returns>
        public double ScreenToWorldHeight(int shift)
        {
            return shift / convertToMetresY * scale;
        }


        /// <summary>
        /// centre of screen
        /// </summary>
        /// <returns></returns>
        public JaltaRa.PointD ScreenToWorldCenter()
        {
            // The display centre maps exactly onto screenMiddleEast and screenMiddleNorth, because
            // ScreenToWorldD(int, int) applies no finger shift.
            return this.ScreenToWorldD(this.DisplayXCentre, this.DisplayYCentre);
        }
        /// <summary>
        /// new version
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="touchpoint"></param>
        /// <returns></returns>
        public JaltaRa.PointI ScreenToScreen(int X, int Y, bool touchpoint)
        {
            // default point location needs shifting for fingers
            if (!touchpoint)
            {
                // Applies the same finger shift as ScreenToWorldD but stays in pixels.
                Y -= this.FingerOffset * this.App.IsHighRes;
            }
            return new JaltaRa.PointI(X, Y);
        }

        /// <summary>
        /// Plotting routes to device units; otherwise screen or bitmap pixels are produced, with
        /// DrawConsoleNow passed so console drawing gets its coordinates without world conversion.
        /// </summary>
        public Base.Drawing.PointF WorldToDeviceOrScreen(JaltaRa.PointD worldPoint, bool bitmapNotScreen)
        {
            if (this.PlotActive)
            {
                return this.WorldToDeviceF2(worldPoint.X, worldPoint.Y);
            }
            else
            {
                return this.WorldToScreenOrBitmapF2(worldPoint.X, worldPoint.Y, bitmapNotScreen, DrawConsoleNow);
            }
        }

        public Base.Drawing.PointF WorldToDeviceOrScreen(double x, double y, bool bitmapNotScreen)
        {
            if (this.PlotActive)
            {
                return this.WorldToDeviceF2(x, y);
            }
            else
            {
                return this.WorldToScreenOrBitmapF2(x, y, bitmapNotScreen, DrawConsoleNow);
            }
        }


        /// <summary>
        /// change worldcoordinates screen coordinates   
        /// </summary>
        /// <returns></returns>
        public JaltaRa.PointI WorldToScreen(JaltaRa.PointD worldPoint)
        {
            return this.WorldToScreenOrBitmap(worldPoint.X, worldPoint.Y, false);
        }
        public JaltaRa.PointI WorldToBitmap(JaltaRa.PointD worldPoint)
        {
            return this.WorldToScreenOrBitmap(worldPoint.X, worldPoint.Y, true);
        }

        public JaltaRa.PointI WorldToBitmap(double east, double north)
        {
            return this.WorldToScreenOrBitmap(east, north, true);
        }
        public JaltaRa.PointI WorldToScreen(double east, double north)
        {
            return this.WorldToScreenOrBitmap(east, north, false);
        }

        public JaltaRa.PointI WorldToScreenOrBitmap(double east, double north, bool bitmap)
        {
            // While DrawConsoleNow, east and north are already pixel positions and are only
            // truncated, with Y flipped against DrawingRectangle.Height when RotateYAxis is set:
            // height 600 and north 100 give Y 500.
            if (this.DrawConsoleNow)
            {
                if (this.RotateYAxis)
                {
                    return new JaltaRa.PointI((int)east, (this.DrawingRectangle.Height - (int)north));
                }
                else
                {
                    return new JaltaRa.PointI((int)east, (int)north);
                }
            }
            else
            {
                // Otherwise the world offset from the middle is divided by scale (metres) and
                // multiplied by pixels per metre, with north pointing up. The bitmap form starts
                // from bitmapXshift - ViewStart.X, the bitmap's half width, so its pixels are
                // bitmap-relative. Example: 25.4 world units east at scale 1000 and 96 dpi is
                // 0.0254 * 3779.5 = 96 pixels right of centre.
                if (bitmap)
                    return new JaltaRa.PointI(
                        this.bitmapXshift - this.ViewStart.X + (int)((east - screenMiddleEast) / scale * convertToMetresX),
                        this.bitmapYshift - this.ViewStart.Y + (int)((screenMiddleNorth - north) / scale * convertToMetresY));
                else
                    return new JaltaRa.PointI(
                        (int)(this.DisplayXCentre + (east - screenMiddleEast) / scale * convertToMetresX),
                        (int)(this.DisplayYCentre + (screenMiddleNorth - north) / scale * convertToMetresY));
            }
        }

        public int WorldToScreenEast(double width)
        {
            return WorldToScreenEast(width, true);
        }
        /// <summary>
        /// Converts a world length to a truncated pixel count on the X axis; a NaN width or NaN
        /// scale gives 0, and abs, the default, drops the sign. Pan code passes false to keep the
        /// direction.
        /// </summary>
        public int WorldToScreenEast(double width, bool abs)
        {
            if (double.IsNaN(width)) return 0;
            int shift = 0;
            if (!double.IsNaN(scale))
            {
                shift = (int)(width / scale * convertToMetresX);
            }
            if (abs)
            {
                return System.Math.Abs(shift);
            }
            return shift;
        }
        public int WorldToScreenNorth(double width)
        {
            return WorldToScreenNorth(width, true);
        }
        /// <summary>
        /// Y-axis counterpart using pixelsPerInchY.
        /// </summary>
        public int WorldToScreenNorth(double height, bool abs)
        {
            int shift = 0;
            if (!double.IsNaN(scale))
            {
                shift = (int)(height / scale * convertToMetresY);
            }
            if (abs)
            {
                return System.Math.Abs(shift);
            }
            return shift;
        }
        public Base.Drawing.PointF WorldToScreenF2(JaltaRa.PointD worldPoint)
        {
            return this.WorldToScreenOrBitmapF2(worldPoint.X, worldPoint.Y, false, DrawConsoleNow);
        }
        public Base.Drawing.PointF WorldToBitmapF2(JaltaRa.PointD worldPoint)
        {
            return this.WorldToScreenOrBitmapF2(worldPoint.X, worldPoint.Y, true, DrawConsoleNow);
        }


        /// <summary>
        /// Float form: console bitmap coordinates pass through with the optional Y flip, console
        /// screen coordinates are offset by ViewStart, and the normal path matches
        /// WorldToScreenOrBitmap without truncation.
        /// </summary>
        public Base.Drawing.PointF WorldToScreenOrBitmapF2(double east, double north, bool bitmap, bool forConsoleOnly)
        {
            if (forConsoleOnly)
            {
                if (bitmap)
                {
                    if (this.RotateYAxis)
                    {
                        return new Base.Drawing.PointF((float)east, (this.DrawingRectangle.Height - (float)north));
                    }
                    else
                    {
                        return new Base.Drawing.PointF((float)east, (float)north);
                    }
                }
                else
                {
                    return new Base.Drawing.PointF((float)(ViewStart.X + east), (float)(ViewStart.Y + north));
                }
            }
            else
            {
                if (bitmap)
                    return new Base.Drawing.PointF(
                        (float)(this.bitmapXshift - this.ViewStart.X + (east - screenMiddleEast) / scale * convertToMetresX),
                        (float)(this.bitmapYshift - this.ViewStart.Y + (screenMiddleNorth - north) / scale * convertToMetresY));
                else
                    return new Base.Drawing.PointF(
                        (float)(DisplayXCentre + (east - screenMiddleEast) / scale * convertToMetresX),
                        (float)(DisplayYCentre + (screenMiddleNorth - north) / scale * convertToMetresY));
            }
        }
        #endregion

        #region device transforms and worldmouse points
        /// <summary>
        /// Copies to locals, converts them through the ref overload and writes the result back into
        /// pt.
        /// </summary>
        public void WorldToDevice(JaltaRa.PointD pt, bool rotate)
        {
            double east = pt.X;
            double north = pt.Y;
            WorldToDevice(ref east, ref north, rotate);
            pt.Copy(east, north);
        }

        /// <summary>
        /// Plot transform: the optional rotation is applied first, then the offset from the world
        /// middle is scaled into device units and placed at the device centre.
        /// </summary>
        public void WorldToDevice(ref double east, ref double north, bool rotate)
        {
            if (rotate && !JaltaRa.SurveyMaths.iszero(this.rotation))
            {
                matrix.TransformPointsAndShift(ref east, ref north);
            }
            east = this.xshiftDevice + (east - this.screenMiddleEast) / this.scale * this.convertToMetresX;
            // With DXFOutput the north offset is middle minus north, as on screen; otherwise it is
            // north minus middle, so the two outputs have opposite Y directions.
            north = this.yshiftDevice + (DXFOutput ?
                (this.screenMiddleNorth - north) :
                (north - this.screenMiddleNorth)) / this.scale * this.convertToMetresY;
        }
        /// <summary>
        /// Same as WorldToDevice with rotation always considered, returning floats;
        /// WorldToDeviceOrScreen uses it while PlotActive.
        /// </summary>
        public Base.Drawing.PointF WorldToDeviceF2(double east, double north)
        {
            if (!JaltaRa.SurveyMaths.iszero(this.rotation))
            {
                matrix.TransformPointsAndShift(ref east, ref north);
            }

            return new Base.Drawing.PointF(
                (float)(this.xshiftDevice + (east - this.screenMiddleEast) / this.scale * this.convertToMetresX),
                (float)(this.yshiftDevice + (DXFOutput ?
                    (this.screenMiddleNorth - north) :
                    (north - this.screenMiddleNorth)) / this.scale * this.convertToMetresY));
        }

        /// <summary>
        /// Lengths only: no centre offset, rotation or DXF sign, so they suit widths, heights and
        /// text sizes.
        /// </summary>
        public float WorldToDeviceWidth(double width)
        {
            return (float)(width / this.scale * this.convertToMetresX);
        }
        public float WorldToDeviceHeight(double height)
        {
            return (float)(height / this.scale * this.convertToMetresY);
        }

        /// <summary>
        /// Applies just the plot rotation and leaves the point in world units.
        /// </summary>
        public void WorldRotationOnly(ref double east, ref double north)
        {
            if (!JaltaRa.SurveyMaths.iszero(this.rotation))
            {
                matrix.TransformPointsAndShift(ref east, ref north);
            }
        }
        public void WorldRotationOnly(ref float east, ref float north)
        {
            if (!JaltaRa.SurveyMaths.iszero(this.rotation))
            {
                matrix.TransformPointsAndShift(ref east, ref north);
            }
        }
        #endregion

        #endregion

        #region screen ratio, zoom and display coordinates
        /// <summary>
        /// Resets the view offset and records the bitmap size; SetScreenConstants reads bitmapSize
        /// for bitmapXshift, so this should precede the next refit.
        /// </summary>
        public void SetViewStartPosition(Base.Drawing.Size bitmapSizeIn)
        {
            ViewStart.X = 0;
            ViewStart.Y = 0;
            BitmapRectangle.Width = bitmapSizeIn.Width;
            BitmapRectangle.Height = bitmapSizeIn.Height;
            bitmapSize = bitmapSizeIn;
        }
        /// <summary>
        /// True whenever PanPoint holds a non-zero offset on either axis.
        /// </summary>
        public bool ChangedPanPosition(bool reset)
        {
            return PanPoint.X != 0 || PanPoint.Y != 0;
        }
        /// <summary>
        /// Either PanMng flags a mouse or cutter pan, or an offset is still pending in PanPoint
        /// until RebuildBitmapsEnd clears it.
        /// </summary>
        public bool IsPanInProgress()
        {
            return PanMng.PanningInProgressMouseorCutter || !PanPoint.IsEmpty;
        }
        /// <summary>
        /// In DGS mode the pending offset is ignored unless a pan is in progress; otherwise
        /// PanPoint is added to ViewStart.
        /// </summary>
        public Base.Drawing.Point GetPanOrViewStart()
        {
            if ((IsDGS && !IsPanInProgress()) || PanPoint.IsEmpty)
            {
                return ViewStart;
            }
            return new Base.Drawing.Point(ViewStart.X + PanPoint.X, ViewStart.Y + PanPoint.Y);
        }
        public Base.Drawing.Rectangle GetViewAdjustedRectangle(Base.Drawing.Rectangle rect)
        {
            return new Base.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }
        /// <summary>
        /// reset the screen to the job defaults if the screen centre is out of range
        /// </summary>
        /// <param name="mcdMng"></param>
        public void CheckScreenExtents(MCDManager mcdMng)
        {
            // Tests the world point at the display centre with Utility.InRange; a failure installs
            // the job defaults and refits to the job extents.
            if (!Utility.InRange(ScreenToWorldD(DisplayXCentre, DisplayYCentre)))
            {
                mcdMng.SetScreenDefaults();
                ScreenRatio(mcdMng.JobExtents);
            }
        }
        /// <summary>
        /// Centres the drawing inside the device: device 1000 x 800 with drawing 900 x 700 gives
        /// ViewStart (50, 50), equal sizes give (0, 0). The drawing rectangle is then installed and
        /// the view refitted.
        /// </summary>
        public void ResetPanPosition(File_MCD.MCheader headIn, Base.Drawing.Size device, Base.Drawing.Size drawingSize)
        {
            if (device.Width == drawingSize.Width && device.Height == drawingSize.Height)
            {
                ViewStart.X = 0;
                ViewStart.Y = 0;
            }
            else
            {
                ViewStart.X = (device.Width - drawingSize.Width) / 2;
                ViewStart.Y = (device.Height - drawingSize.Height) / 2;
            }
            SetRectangle(new Base.Drawing.Rectangle(default(Base.Drawing.Point), drawingSize));
            if (DrawingRectangle.Width != 0)
            {
                Base.Drawing.Point location = DrawingRectangle.Location;
                ScreenRatio();
                // Pixel (0, bottom) is the world bottom-left and (right, 0) the top-right, so
                // these two points supply the minimum and maximum east and north for headIn.
                JaltaRa.PointW bottomLeft = ScreenToWorld(0, location.Y + DrawingRectangle.Height, false);
                JaltaRa.PointW topRight = ScreenToWorld(location.X + DrawingRectangle.Width, 0, false);
                if (headIn != null)
                {
                    SetScreen(bottomLeft.e, topRight.e, bottomLeft.n, topRight.n, headIn);
                }
            }
            // Refits to headIn so the box written above, or headIn alone when the drawing
            // rectangle is empty, sets the final scale.
            if (headIn != null)
            {
                ScreenRatio(headIn);
            }
        }
        /// <summary>
        /// The matrix is built about (ein, nin) before rot is stored, so a non-zero rotation comes
        /// with the matrix made for it.
        /// </summary>
        public void SetRotation(double rot, double ein, double nin)
        {
            matrix = Base.Platform.GetMatrixManager(ein, nin, rot, true);
            rotation = rot;
        }
        /// <summary>
        /// Writes the screen box into mchead, then loads both job and screen extents from it into
        /// head.
        /// </summary>
        public void SetMinMax(double minein, double maxein, double minnin, double maxnin, File_MCD.MCheader mchead)
        {
            mchead.SetScreen(minein, maxein, minnin, maxnin);
            SetMinMax(mchead);
        }
        public void SetMinMax(File_MCD.MCheader headIn)
        {
            head.SetJob(headIn);
            head.SetScreen(headIn);
        }
        /// <summary>
        /// scale pixels from 96 dpi to the current resolution
        /// </summary>
        /// <param name="pixels"></param>
        /// <returns></returns>
        public int GetScaledPixels(int pixels)
        {
            // Treats 96 dpi as the base: at 144 dpi, 10 pixels becomes 15; before a resolution is
            // known (0) the value passes through unchanged.
            if (pixelsPerInchX != 0)
            {
                return (int)(pixels * ((float)pixelsPerInchX / 96f));
            }
            return pixels;
        }
        /// <summary>
        /// Refreshes everything derived from rectangle, view start, resolution and head: pixel
        /// centres, bitmap shift, world middle, pixels per metre, finger offset and viewport width.
        /// It does not touch scale; ScreenRatio calls it before computing scale.
        /// </summary>
        public void SetScreenConstants()
        {
            DisplayXCentre = ViewStart.X + (DrawingRectangle.Right + DrawingRectangle.Left) / 2;
            DisplayYCentre = ViewStart.Y + (DrawingRectangle.Bottom + DrawingRectangle.Top) / 2;
            bitmapXshift = ViewStart.X + bitmapSize.Width / 2;
            bitmapYshift = ViewStart.Y + bitmapSize.Height / 2;
            double middleZ = 0;
            head.GetScreenCentre(ref screenMiddleEast, ref screenMiddleNorth, ref middleZ);
            convertToMetresX = 39.3700787402 * pixelsPerInchX;
            convertToMetresY = 39.3700787402 * pixelsPerInchY;
            // Millimetres to pixels: 10 mm at 96 dpi gives 37.
            FingerOffset = (int)(App.FingerOffsetMM * pixelsPerInchX / 25.4);
            WorldViewPortWidth = head.ScreenWidth();
        }
        /// <summary>
        /// Fits to headIn and then enlarges headIn's box for margins. InflateHeight is called with
        /// true and then false; the true factor grows with the toolbar, 1 + toolbar height /
        /// drawing height * 1.25, so 40 of 800 pixels gives 1.0625, or 1.01 without a toolbar.
        /// Width gets 1.02 and 1.01 with the MC4 toolbar, otherwise a single 1.01.
        /// </summary>
        public void ScreenRatio(File_MCD.MCheader headIn, Base.Drawing.Size toolbarsize)
        {
            ScreenRatio(headIn);
            if (toolbarsize.Height > 0)
            {
                double inflate = 1d + (double)toolbarsize.Height / (double)DrawingRectangle.Height * 1.25;
                headIn.InflateHeight(inflate, true);
            }
            else
            {
                headIn.InflateHeight(1.01, true);
            }
            headIn.InflateHeight(1.01, false);
            if (App.PgmSet.GetToolSettings.ToolBarMC4Visible)
            {
                headIn.InflateWidth(1.02, true);
                headIn.InflateWidth(1.01, false);
            }
            else
            {
                headIn.InflateWidth(1.01);
            }
        }
        /// <summary>
        /// A null header leaves the view unchanged.
        /// </summary>
        public void ScreenRatio(File_MCD.MCheader headIn)
        {
            if (headIn == null)
            {
                return;
            }
            SetMinMax(headIn);
            ScreenRatio();
        }
        /// <summary>
        /// Core fit: the drawing rectangle's physical size is compared with the world box and scale
        /// takes the larger ratio so both axes fit. Example: 960 x 600 pixels at 96 dpi is 0.254 x
        /// 0.159 m; a 254 x 100 box gives scaleX 1000 and scaleY 630, so scale is 1000 and the
        /// height gets spare room. Zero extents on both axes leave scale and LastViewID unchanged.
        /// </summary>
        public void ScreenRatio()
        {
            oldscale = scale;
            SetScreenConstants();
            double worldWidth = head.ScreenWidth();
            double worldHeight = head.ScreenHeight();
            if (!JaltaRa.SurveyMaths.iszero(worldWidth) || !JaltaRa.SurveyMaths.iszero(worldHeight))
            {
                JaltaRa.PointI size = new JaltaRa.PointI(
                    DrawingRectangle.Right - DrawingRectangle.Left,
                    DrawingRectangle.Bottom - DrawingRectangle.Top);
                double widthMetres = size.X / pixelsPerInchX * 0.0254;
                double heightMetres = size.Y / pixelsPerInchY * 0.0254;
                double scaleX = worldWidth / widthMetres;
                double scaleY = worldHeight / heightMetres;
                // A zero-width rectangle makes widthMetres 0 and scaleX infinite or NaN; that case
                // keeps the previous scale.
                if (!double.IsNaN(scaleX) && !double.IsInfinity(scaleX))
                {
                    if (scaleX > scaleY)
                    {
                        scale = scaleX;
                    }
                    else
                    {
                        scale = scaleY;
                    }
                }
                LastViewID++;
            }
        }
        /// <summary>
        /// Plot counterpart of ScreenRatio fitting the box to DeviceRect; here SetScreenConstants
        /// runs after scale is set, and the device centre becomes the origin for WorldToDevice.
        /// </summary>
        public void ScreenDeviceRatio()
        {
            double worldWidth = head.ScreenWidth();
            double worldHeight = head.ScreenHeight();
            if (!JaltaRa.SurveyMaths.iszero(worldWidth) || !JaltaRa.SurveyMaths.iszero(worldHeight))
            {
                JaltaRa.PointF size = new JaltaRa.PointF(
                    DeviceRect.Right - DeviceRect.Left,
                    DeviceRect.Bottom - DeviceRect.Top);
                double widthMetres = size.X / pixelsPerInchX * 0.0254;
                double heightMetres = size.Y / pixelsPerInchY * 0.0254;
                double scaleX = worldWidth / widthMetres;
                double scaleY = worldHeight / heightMetres;
                if (scaleX > scaleY)
                {
                    scale = scaleX;
                }
                else
                {
                    scale = scaleY;
                }
                LastViewID++;
            }
            SetScreenConstants();
            xshiftDevice = (DeviceRect.Right + DeviceRect.Left) / 2f;
            yshiftDevice = (DeviceRect.Bottom + DeviceRect.Top) / 2f;
        }
        /// <summary>
        /// Adds to the current offsets, so repeated calls accumulate until ScreenDeviceRatio
        /// recentres.
        /// </summary>
        public void SetDeviceScreenShift(JaltaRa.PointF shift)
        {
            xshiftDevice += shift.X;
            yshiftDevice += shift.Y;
        }
        /// <summary>
        /// Prepares a plot: the screen box starts at (minein, minnin) and spans the device size
        /// times 0.0254 times the text scale, so a device 800 wide with scale input 500 spans 800 *
        /// 0.0254 * 500 = 10160 world units. CurrentPlot must already be set because the scale
        /// input is written into it.
        /// </summary>
        public void SetDeviceScreen(bool toDXF, double minein, double minnin, Base.Drawing.RectangleF device, double dpix, double dpiy, int scaleInput)
        {
            DXFOutput = toDXF;
            head.smine = minein;
            head.sminn = minnin;
            TextScaleUp = scaleInput;
            CurrentPlot.PlotTextScaleInput = scaleInput;
            DeviceRect = device;
            head.smaxe = head.smine + DeviceRect.Width * 0.0254 * TextScaleUp;
            head.smaxn = head.sminn + DeviceRect.Height * 0.0254 * TextScaleUp;
            pixelsPerInchX = dpix;
            pixelsPerInchY = dpiy;
            convertToMetresX = 39.3700787402 * pixelsPerInchX;
            convertToMetresY = 39.3700787402 * pixelsPerInchY;
            // Resolution and pixels per metre are set before ScreenDeviceRatio reads them;
            // PaperScale then becomes 0.03937.
            ScreenDeviceRatio();
            SetScaledSettings(0.03937);
        }
        public void Dump()
        {
        }
        public void ShiftJob(JaltaRa.PointD delta, JaltaRa.PointD readoutDelta)
        {
            PanMng.ShiftJob(delta, readoutDelta);
        }
        /// <summary>
        /// Replaces headIn's screen box and refits the view to it.
        /// </summary>
        public void SetScreen(double minein, double maxein, double minnin, double maxnin, File_MCD.MCheader headIn)
        {
            headIn.SetScreen(minein, maxein, minnin, maxnin);
            ScreenRatio(headIn);
        }
        /// <summary>
        /// Fits header, zooms to the full device rectangle through ZoomToNetRectangle, which also
        /// pushes the previous extents and ignores sizes of 10 pixels or less, and refits.
        /// </summary>
        public void ScaleDrawArea(ZoomAttributes attrs, File_MCD.MCheader header, Base.Drawing.Size deviceSize)
        {
            SetMinMax(header.smine, header.smaxe, header.sminn, header.smaxn, header);
            Base.Drawing.Rectangle deviceRectangle = new Base.Drawing.Rectangle(new Base.Drawing.Point(0, 0), deviceSize);
            ScreenRatio(header);
            ZoomToNetRectangle(deviceRectangle, header);
            ScreenRatio(header);
        }
        public bool ScaleDrawArea(ZoomAttributes attrs, File_MCD.MCheader header)
        {
            // The save request is honoured once and then cleared, so repeated calls with the same
            // attrs push only one entry.
            if (attrs.SavePreviousNow)
            {
                SavePreviousExtentsAndLastPointW(header);
                attrs.SavePreviousNow = false;
            }
            // IsPaintMngReBuildBitmapsInProgress waits briefly for a running rebuild and returns
            // false, so the zoom proceeds after that wait; the method reports true either way.
            if (!IsPaintMngReBuildBitmapsInProgress())
            {
                JaltaRa.PointW focusPoint = SetDGSFocusPoint(attrs);
                ScaleDrawArea(attrs, header, focusPoint);
            }
            return true;
        }
        public void ScaleDrawArea(ZoomAttributes attrs, File_MCD.MCheader headIn, JaltaRa.PointW worldMouse)
        {
            // A zero amount does nothing. attrs.amount is changed in place below, so the same
            // attrs should not be reused for a second zoom.
            if (JaltaRa.SurveyMaths.iszero(attrs.amount))
            {
                return;
            }
            // Wheel zoom halves amount and moves each side of head's box inward by width or height
            // times it: 0.2 on a 100-wide box moves each side 10, leaving 80, so positive amounts
            // zoom in and negative ones out.
            if (attrs.ZoomWheel)
            {
                attrs.amount *= 0.5f;
                double width = head.ScreenWidth();
                double height = head.ScreenHeight();
                double shiftX = width * attrs.amount;
                double shiftY = height * attrs.amount;
                // The compound assignments change head's fields before CheckSetScreen receives
                // them.
                head.CheckSetScreen(head.smine += shiftX, head.smaxe -= shiftX, head.sminn += shiftY, head.smaxn -= shiftY);
                headIn.SetScreen(head);
                ScreenRatio(headIn);
                LastScreenTouchPoint.Copy(LastMoveScreenTouchPoint);
            }
            else
            {
                // Other zooms invert amount and multiply scale by it, so amount 2 halves the world
                // units per metre and doubles magnification; the box is rebuilt from the rectangle
                // and the focus pixel moves to NextWorldPoint's new screen position.
                attrs.amount = 1f / attrs.amount;
                scale *= attrs.amount;
                SetRectangleExtents(headIn);
                SetScreenConstants();
                LastScreenTouchPoint = WorldToScreen(NextWorldPoint.e, NextWorldPoint.n);
            }
            // The box is shifted by the difference between worldMouse and the world point under
            // the focus pixel, so the chosen point returns under that pixel.
            JaltaRa.PointW focus = ScreenToWorld(LastScreenTouchPoint);
            double direction = attrs.ZoomWheel ? 1d : -1d;
            // For these zoom types the screen centre is the focus and the shift direction flips.
            if (attrs.ZoomType == ZoomScaleType.PointNoGiven
                || attrs.ZoomType == ZoomScaleType.RandomPoint
                || (attrs.ZoomType == ZoomScaleType.LastTouchPoint && !attrs.ZoomWheel))
            {
                focus = ScreenToWorld(DisplayXCentre, DisplayYCentre);
                direction *= -1d;
            }
            double shiftEast = (worldMouse.e - focus.e) * direction;
            double shiftNorth = (worldMouse.n - focus.n) * direction;
            head.CheckSetScreen(head.smine += shiftEast, head.smaxe += shiftEast, head.sminn += shiftNorth, head.smaxn += shiftNorth);
            headIn.SetScreen(head);
            ScreenRatio(headIn);
            // ScreenRatio runs on both sides of SetZoom so the extents and the stored zoom both
            // reflect the shifted box.
            SetZoom();
            ScreenRatio(headIn);
        }
        /// <summary>
        /// headIn.Transfer_M_S runs before the refit, and no margins are added.
        /// </summary>
        public void SetZoomExtentsAccurate(File_MCD.MCheader headIn)
        {
            headIn.Transfer_M_S();
            ScreenRatio(headIn);
        }
        /// <summary>
        /// In DGS machine mode without the mouse, the view centres on the mandrel target and keeps
        /// enlarging by 1.5 until GetZoomPercent is at most 1000; a 3000 percent fit needs about
        /// three steps (2000, 1333, 889).
        /// </summary>
        public void SetZoomExtents(File_MCD.MCheader headIn, Base.Drawing.Size toolbarsize, bool dgsMachineMode)
        {
            headIn.Transfer_M_S();
            if (dgsMachineMode && !IsDGSMouseInUse)
            {
                headIn.SetScreenCentreToPoint(PanMng.MandrelTargetPoint, true);
                ScreenRatio(headIn, toolbarsize);
                while (GetZoomPercent(headIn) > 1000f)
                {
                    headIn.InflateScreen(1.5);
                    ScreenRatio(headIn, toolbarsize);
                }
                return;
            }
            ScreenRatio(headIn, toolbarsize);
        }
        /// <summary>
        /// Builds a box of the requested magnification centred on the DGS focus point: 960 pixels
        /// at 96 dpi are 254 mm, so the half width is 127 world units at 100 percent and 63.5 at
        /// 200. Only headIn's box is written; ScreenRatio has to run afterwards for the view to
        /// change.
        /// </summary>
        public void SetZoomPercent(File_MCD.MCheader headIn, float percent)
        {
            double width = DrawingRectangle.Width;
            double height = DrawingRectangle.Height;
            double pixelsPerMMX = pixelsPerInchX / 25.4;
            double pixelsPerMMY = pixelsPerInchY / 25.4;
            double halfWidth = width / pixelsPerMMX / 2d;
            double halfHeight = height / pixelsPerMMY / 2d;
            halfWidth *= 100d;
            halfHeight *= 100d;
            halfWidth /= percent;
            halfHeight /= percent;
            SetDGSFocusPoint(true, false);
            headIn.smaxe = NextWorldPoint.e + halfWidth;
            headIn.smine = NextWorldPoint.e - halfWidth;
            headIn.smaxn = NextWorldPoint.n + halfHeight;
            headIn.sminn = NextWorldPoint.n - halfHeight;
            // If neither axis of the new box is valid, headIn.Transfer_S_M is called.
            if (!headIn.IsValidWidth() && !headIn.IsValidHeight())
            {
                headIn.Transfer_S_M();
            }
        }
        /// <summary>
        /// Screen width in millimetres over world width, times 100, then times resolution over 96:
        /// a 254 mm screen showing 127 world units reads 200 at 96 dpi. Invalid extents read 100
        /// times that resolution factor.
        /// </summary>
        public float GetZoomPercent(File_MCD.MCheader headIn)
        {
            float percent = 100f;
            if (headIn.IsValidWidth() && headIn.IsValidHeight())
            {
                float screenWidthMM = (float)(DrawingRectangle.Width / pixelsPerInchX * 25.4);
                float worldWidth = (float)headIn.ScreenWidth();
                percent = screenWidthMM / worldWidth * 100f;
            }
            return percent * (float)(pixelsPerInchX / 96d);
        }
        /// <summary>
        /// Converts the rectangle's location and its width and height back to world at the current
        /// scale, so after a scale change the box matches what the rectangle shows; Width and
        /// Height serve as the far corner when the rectangle starts at 0, 0.
        /// </summary>
        public void SetRectangleExtents(File_MCD.MCheader headIn)
        {
            JaltaRa.PointW topLeft = ScreenToWorld(DrawingRectangle.Location.X, DrawingRectangle.Location.Y);
            JaltaRa.PointW bottomRight = ScreenToWorld(DrawingRectangle.Width, DrawingRectangle.Height);
            headIn.SetScreen(topLeft.e, bottomRight.e, bottomRight.n, topLeft.n);
            ScreenRatio(headIn);
        }
        /// <summary>
        /// viewport polygon enlarged by a quarter of the screen on each side
        /// </summary>
        public void SetPolygonSides()
        {
            // A 100 x 60 view gets margins of 25 and 15, giving a 150 x 90 ring of five corners
            // that starts and ends at the bottom-left.
            ViewPortWorldWidth = head.ScreenWidth();
            ViewPortWorldHeight = head.ScreenHeight();
            double marginX = ViewPortWorldWidth / 4d;
            double marginY = ViewPortWorldHeight / 4d;
            // Zero width or height leaves the previous corners and validity flag as they were.
            if (ViewPortWorldWidth == 0 || ViewPortWorldHeight == 0)
            {
                return;
            }
            JaltaRa.PointW origin = new JaltaRa.PointW();
            JaltaRa.PointW size = new JaltaRa.PointW();
            origin.Copy(head.smine - marginX, head.sminn - marginY);
            size.Copy(ViewPortWorldWidth + marginX * 2d, ViewPortWorldHeight + marginY * 2d);
            ViewPortPolygonSides[0].Copy(origin.e, origin.n);
            ViewPortPolygonSides[1].Copy(origin.e + size.e, origin.n);
            ViewPortPolygonSides[2].Copy(origin.e + size.e, origin.n + size.n);
            ViewPortPolygonSides[3].Copy(origin.e, origin.n + size.n);
            ViewPortPolygonSides[4].Copy(origin.e, origin.n);
            IsViewPortPolygonValid = true;
        }
        /// <summary>
        /// Pixels per world unit on the tighter axis: world-per-pixel ratios of 0.25 (height) and
        /// 0.2 (width) give 1 / 0.25 = 4 before division by MCD_DRAWING_CONVERT.
        /// </summary>
        public float SetZoom()
        {
            double heightRatio = head.ScreenHeight() / DrawingRectangle.Height;
            double widthRatio = head.ScreenWidth() / DrawingRectangle.Width;
            // A zero extent is replaced by 100000 world units over the rectangle's size.
            if (heightRatio == 0)
            {
                heightRatio = 100000f / DrawingRectangle.Height;
            }
            if (widthRatio == 0)
            {
                widthRatio = 100000f / DrawingRectangle.Width;
            }
            if (heightRatio > widthRatio)
            {
                zoom = 1f / (float)heightRatio;
            }
            else
            {
                zoom = 1f / (float)widthRatio;
            }
            zoom /= CommonSettings.CSconstants.MCD_DRAWING_CONVERT;
            return GetZoom();
        }
        /// <summary>
        /// Only when resolution or rectangle differ from the stored values are they replaced and
        /// the view refitted, so repeated calls with the same input leave the fit alone.
        /// </summary>
        public void SetRectangleScreenRatio(File_MCD.MCheader headIn, Base.Drawing.Rectangle data, double dpix, double dpiy)
        {
            if (!JaltaRa.SurveyMaths.isequal(pixelsPerInchX, dpix)
                || !JaltaRa.SurveyMaths.isequal(pixelsPerInchY, dpiy)
                || data.X != DrawingRectangle.X
                || data.Y != DrawingRectangle.Y
                || data.Width != DrawingRectangle.Width
                || data.Height != DrawingRectangle.Height)
            {
                pixelsPerInchX = dpix;
                pixelsPerInchY = dpiy;
                // A tenth of an inch: 9 pixels at 96 dpi.
                mouseRefreshPixels = (int)(pixelsPerInchX / 10d);
                convertToMetresX = 39.3700787402 * pixelsPerInchX;
                convertToMetresY = 39.3700787402 * pixelsPerInchY;
                SetRectangle(data);
                ScreenRatio(headIn);
            }
            // Runs on every call, so PaperScale holds pixels per millimetre, 3.78 at 96 dpi.
            SetScaledSettings(pixelsPerInchX / 25.4);
        }
        /// <summary>
        /// ScaledPointCross is the configured cross length times the factor: length 3 at 3.78
        /// pixels per millimetre gives about 11.3.
        /// </summary>
        public void SetScaledSettings(double scaledShift)
        {
            PaperScale = (float)scaledShift;
            ScaledPointCross = PgmSet.GetViewSettings.PointCrossLength;
            ScaledPointCross *= scaledShift;
        }
        /// <summary>
        /// Keeps DisplayXCentre and DisplayYCentre in step with the new rectangle without touching
        /// scale.
        /// </summary>
        public void SetRectangle(Base.Drawing.Rectangle data)
        {
            DrawingRectangle = data;
            DisplayXCentre = ViewStart.X + (DrawingRectangle.Right + DrawingRectangle.Left) / 2;
            DisplayYCentre = ViewStart.Y + (DrawingRectangle.Bottom + DrawingRectangle.Top) / 2;
        }
        /// <summary>
        /// Must run before code that reads CurrentPlot, such as TransformPoints, SetDeviceScreen
        /// and the PlotOrDraw properties while PlotActive.
        /// </summary>
        public void SetCurrentPlot(CommonSettings.CurrentSettingsPlot plot, bool plotNow, int textScale)
        {
            PlotActive = plotNow;
            CurrentPlot = plot;
            TextScaleUp = textScale;
        }
        public void SetPlotPage()
        {
        }
        /// <summary>
        /// Exporting DXF to a file leaves the points in world coordinates; otherwise each point is
        /// rotated and mapped to device units in place.
        /// </summary>
        public void TransformPoints(JaltaRa.PointD[] ptsc)
        {
            if (CurrentPlot.DXF_Export_To_File)
            {
                return;
            }
            for (int i = 0; i < ptsc.Length; i++)
            {
                double east = ptsc[i].X;
                double north = ptsc[i].Y;
                WorldToDevice(ref east, ref north, true);
                ptsc[i].X = east;
                ptsc[i].Y = north;
            }
        }
        public void TransformPoint(ref double east, ref double north)
        {
            if (CurrentPlot.DXF_Export_To_File)
            {
                return;
            }
            WorldToDevice(ref east, ref north, true);
        }
        public void TransformPoint(JaltaRa.PointD pt)
        {
            if (CurrentPlot.DXF_Export_To_File)
            {
                return;
            }
            WorldToDevice(pt, true);
        }
        /// <summary>
        /// relative distance for the display position depending on the main axis
        /// </summary>
        public double GetLastWorldDisplayDistance(int pos, double rx, double ry, double rz)
        {
            // Chooses which of rx, ry and rz belongs to display slot 323, 324 or 325 for the
            // current mainAxis string; in ZX mode mill and non-mill layouts differ. Unknown slots
            // or axes give 0.
            switch (pos)
            {
                case 323:
                    switch (DGS.mainAxis)
                    {
                        case "XY":
                            return rx;
                        case "ZX":
                            return DGS.IsDGSMill ? rz : rx;
                        case "XZ":
                            return rx;
                        case "YZ":
                            return ry;
                    }
                    break;
                case 324:
                    switch (DGS.mainAxis)
                    {
                        case "XY":
                            return ry;
                        case "ZX":
                            if (DGS.IsDGSMill)
                            {
                                return rz;
                            }
                            // In non-mill ZX mode slot 324 doubles ry when DGSDiameterOverride is
                            // set: ry 1.5 shows 3.0.
                            return DGSDiameterOverride ? ry * 2d : ry;
                        case "XZ":
                        case "YZ":
                            return rz;
                    }
                    break;
                case 325:
                    switch (DGS.mainAxis)
                    {
                        case "XY":
                            return rz;
                        case "ZX":
                            return DGS.IsDGSMill ? ry : rz;
                        case "XZ":
                            return ry;
                        case "YZ":
                            return rx;
                    }
                    break;
            }
            return 0d;
        }
        /// <summary>
        /// Display form of the readout; GetLastWorldCoordinatePosition asks for the raw form, and
        /// the two differ only where displayOnly is honoured.
        /// </summary>
        public JaltaRa.PointD GetLastWorldDisplayPosition()
        {
            return new JaltaRa.PointD(GetLastWorldDisplayCoordinate(302, true), GetLastWorldDisplayCoordinate(304, true));
        }
        public JaltaRa.PointD GetLastWorldCoordinatePosition()
        {
            return new JaltaRa.PointD(GetLastWorldDisplayCoordinate(302, false), GetLastWorldDisplayCoordinate(304, false));
        }
        public double GetLastWorldDisplayCoordinate(int pos, bool displayOnly)
        {
            // Outside Android displayOnly is always treated as false.
            if (!Base.Platform.IsAndroid)
            {
                displayOnly = false;
            }
            // In DGS machine mode slots 302, 304 and 306 read the mandrel readout selected by
            // mainAxis; unknown slots or axes give 0.
            if (DGS.active && !IsDGSMouseInUse)
            {
                switch (pos)
                {
                    case 302:
                        switch (DGS.mainAxis)
                        {
                            case "XY":
                                return PanMng.GetMandrelDisplay_X();
                            case "ZX":
                                return DGS.IsDGSMill ? PanMng.GetMandrelDisplay_Z() : PanMng.GetMandrelDisplay_X();
                            case "XZ":
                                return PanMng.GetMandrelDisplay_X();
                            case "YZ":
                                return PanMng.GetMandrelDisplay_Y();
                        }
                        break;
                    case 304:
                        switch (DGS.mainAxis)
                        {
                            case "XY":
                                return PanMng.GetMandrelDisplay_Y();
                            case "ZX":
                                if (DGS.IsDGSMill)
                                {
                                    return PanMng.GetMandrelDisplay_X();
                                }
                                // In non-mill ZX mode slot 304 is doubled only for display.
                                return displayOnly ? PanMng.GetMandrelDisplay_Y() * 2d : PanMng.GetMandrelDisplay_Y();
                            case "XZ":
                                return PanMng.GetMandrelDisplay_Y();
                            case "YZ":
                                return PanMng.GetMandrelDisplay_X();
                        }
                        break;
                    case 306:
                        switch (DGS.mainAxis)
                        {
                            case "XY":
                                return PanMng.GetMandrelDisplay_Z();
                            case "ZX":
                                return DGS.IsDGSMill ? PanMng.GetMandrelDisplay_Y() : PanMng.GetMandrelDisplay_Z();
                            case "XZ":
                                return PanMng.GetMandrelDisplay_Y();
                            case "YZ":
                                return PanMng.GetMandrelDisplay_X();
                        }
                        break;
                }
                return 0d;
            }
            // Without the DGS readout the slots map to the last mouse world east, north and Z.
            switch (pos)
            {
                case 302:
                    return LastMouseWorldPoint.e;
                case 304:
                    return LastMouseWorldPoint.n;
                case 306:
                    return LastMouseWorldPointZ;
            }
            return 0d;
        }
        /// <summary>
        /// Two-axis form used by GetZoomAndCoordinatesText: mandrel X and Y readouts in DGS machine
        /// mode, otherwise the mouse world point, with no axis remapping.
        /// </summary>
        public double GetLastWorldDisplayCoordinate(bool east)
        {
            if (DGS.active && !IsDGSMouseInUse)
            {
                if (east)
                {
                    return PanMng.GetMandrelDisplay_X();
                }
                return PanMng.GetMandrelDisplay_Y();
            }
            if (!east)
            {
                return LastMouseWorldPoint.n;
            }
            return LastMouseWorldPoint.e;
        }
        /// <summary>
        /// Z counterpart: mandrel Z readout in DGS machine mode, otherwise the stored mouse Z.
        /// </summary>
        public double GetLastWorldDisplayZCoordinate()
        {
            if (DGS.active && !IsDGSMouseInUse)
            {
                return PanMng.GetMandrelDisplay_Z();
            }
            return LastMouseWorldPointZ;
        }
        public int GetZeroPosTicks(CommonSettings.Symbols.LatheAxis axis, double enteredCoord, int freezeTicks, bool refTool)
        {
            switch (axis)
            {
                case CommonSettings.Symbols.LatheAxis.X_Z_Length:
                    return PanMng.GetMandrelExpPosTicks_X();
                case CommonSettings.Symbols.LatheAxis.Y_Diameter:
                    // The zero tick is freezeTicks minus the entered coordinate in tick steps:
                    // freeze 5000, entered 2.5 and step 0.005 give 5000 - 500 = 4500.
                    return freezeTicks - (int)(enteredCoord / PanMng.GetTickStepY());
                case CommonSettings.Symbols.LatheAxis.Z_Z2_Extra:
                    return PanMng.GetMandrelExpPosTicks_Z();
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns the axis text followed by a space for positive or "-" for negative. With DGS
        /// inactive the flag stays false, so the text ends in "-".
        /// </summary>
        public string GetLastRelativeDistanceSign(int pos, double rx, double ry, double rz, bool alwaysPositive = false)
        {
            string axisText = DGSToolManager.GetXYZText(pos, DGS.mainAxis, DGS.IsDGSLathe);
            bool positive = false;
            if (DGS.active)
            {
                switch (pos)
                {
                    case 326:
                        // Values down to -0.0005 count as positive, so a distance that rounds to
                        // zero does not show a minus; alwaysPositive applies to slot 327 only.
                        positive = rx >= -0.0005;
                        break;
                    case 327:
                        positive = ry >= -0.0005;
                        if (alwaysPositive)
                        {
                            positive = true;
                        }
                        break;
                    case 328:
                        positive = rz >= -0.0005;
                        break;
                }
            }
            return axisText + (positive ? " " : "-");
        }
        public string GetLastWorldDisplayCoordinateSign(int pos)
        {
            string axisText = DGSToolManager.GetXYZText(pos, DGS.mainAxis, DGS.IsDGSLathe);
            bool positive = false;
            if (DGS.active && !IsDGSMouseInUse)
            {
                switch (pos)
                {
                    case 301:
                        int zeroX = PanMng.GetMandrelZeroPosTicks_X();
                        // Tick counts decide the sign: expected ticks plus one at or above the
                        // zero ticks count as positive, so one tick below zero still reads
                        // positive.
                        positive = PanMng.GetMandrelExpPosTicks_X() + 1 >= zeroX;
                        break;
                    case 303:
                        int zeroY = PanMng.GetMandrelZeroPosTicks_Y();
                        positive = PanMng.GetMandrelExpPosTicks_Y() + 1 >= zeroY;
                        // On a lathe slot 303 is always positive.
                        if (DGS.IsDGSLathe)
                        {
                            positive = true;
                        }
                        break;
                    case 305:
                        positive = PanMng.MandrelExpectedPosTicksZ + 1 >= PanMng.MandrelZeroPosTicksZ;
                        break;
                }
            }
            else
            {
                switch (pos)
                {
                    case 301:
                        positive = LastMouseWorldPoint.e >= -0.0005;
                        break;
                    case 303:
                        positive = LastMouseWorldPoint.n >= -0.0005;
                        break;
                    case 305:
                        positive = LastMouseWorldPointZ >= -0.0005;
                        break;
                }
            }
            return axisText + (positive ? " " : "-");
        }
        public float GetPixelsForPaperHeight(double height)
        {
            return GetPixelsForPaperHeight(height, false);
        }
        /// <summary>
        /// DGS symbol height divided by the pixel size of 1 mm at fixed size, i.e. converted from
        /// pixels to millimetres.
        /// </summary>
        public float GetFixedSymbolHeight()
        {
            return DGS.symbolHeight / GetPixelsForPaperHeight(1d, false);
        }
        /// <summary>
        /// Converts a paper text height in millimetres into drawing units for the current output.
        /// </summary>
        public float GetPixelsForPaperHeight(double height, bool fixedHeight)
        {
            double pixels = height;
            // Heights below 0.001 fall back to 2.5.
            if (pixels < 0.001)
            {
                pixels = 2.5;
            }
            // Console drawing always uses fixed size.
            if (ConsoleAvailable && DrawConsoleNow)
            {
                fixedHeight = true;
            }
            // Plotting converts millimetres to inches; fixed size converts to pixels, 2.5 mm at 96
            // dpi giving 9.45.
            if (PlotActive)
            {
                pixels *= 0.03937008;
            }
            else if (!fixedHeight)
            {
                // Zoom-following size: height times text scale over 1000, divided by GetScale,
                // then times pixels per millimetre times 1000. Example: 2.5 mm, text scale 500,
                // GetScale 1000 at 96 dpi gives 2.5 * 0.5 / 1000 * 3780 = 4.72.
                double scaleDivisor = 1000d / PlotOrDrawTextScale;
                pixels *= 1d / scaleDivisor;
                pixels /= GetScale();
                pixels *= pixelsPerInchX / 25.4 * 1000d;
            }
            else
            {
                pixels *= pixelsPerInchX / 25.4;
            }
            // Rounded to two decimals and never below 0.03.
            pixels = System.Math.Round(pixels, 2);
            if (pixels < 0.03f)
            {
                pixels = 0.03f;
            }
            return (float)pixels;
        }
        /// <summary>
        /// The first call starts an animated zoom with ZoomCount 10 and ZoomCountPrev 0 and records
        /// the world corners of the current view and the DGS focus; calls during a running zoom
        /// raise both counters, keeping their gap at 10.
        /// </summary>
        public void ZoomStart()
        {
            if (!PaintMng.ZoomInProgress)
            {
                PaintMng.ZoomInProgress = true;
                PaintMng.ZoomRequested = true;
                PaintMng.ZoomCount = 10;
                PaintMng.ZoomCountPrev = 0;
                PaintMng.ZoomStartFrom.Copy(ScreenToWorldD(ViewStart.X, ViewStart.Y));
                PaintMng.ZoomStartTo.Copy(
                    PaintMng.ZoomStartFrom.X + ScreenToWorldWidth(DrawingRectangle.Width),
                    PaintMng.ZoomStartFrom.Y - ScreenToWorldHeight(DrawingRectangle.Height));
                SetDGSFocusPoint(true, false);
            }
            else
            {
                PaintMng.ZoomCount++;
                PaintMng.ZoomCountPrev++;
            }
        }
        /// <summary>
        /// Each call during a zoom lowers ZoomCount until ZoomCountPrev reaches it; after a single
        /// ZoomStart that is the eleventh call, which records the final corners, clears the zoom
        /// state and returns true.
        /// </summary>
        public bool ZoomStop()
        {
            if (PaintMng.ZoomInProgress)
            {
                if (PaintMng.ZoomCountPrev >= PaintMng.ZoomCount)
                {
                    PaintMng.ZoomStartFrom.Copy(ScreenToWorldD(ViewStart.X, ViewStart.Y));
                    PaintMng.ZoomStartTo.Copy(
                        PaintMng.ZoomStartFrom.X + ScreenToWorldWidth(DrawingRectangle.Width),
                        PaintMng.ZoomStartFrom.Y - ScreenToWorldHeight(DrawingRectangle.Height));
                    PaintMng.ZoomInProgress = false;
                    PaintMng.ZoomRequested = false;
                    PaintMng.ZoomCount = 0;
                    PaintMng.ZoomCountPrev = 0;
                    return true;
                }
                PaintMng.ZoomCount--;
            }
            return false;
        }
        /// <summary>
        /// Top-left, top-right and bottom-left corners of the drawing rectangle placed at
        /// ViewStart.
        /// </summary>
        public Base.Drawing.PointF[] GetZoomDestinationPoints()
        {
            return new Base.Drawing.PointF[3] {
                new Base.Drawing.PointF(ViewStart.X, ViewStart.Y),
                new Base.Drawing.PointF((float)ViewStart.X + (float)DrawingRectangle.Width, ViewStart.Y),
                new Base.Drawing.PointF(ViewStart.X, (float)ViewStart.Y + (float)DrawingRectangle.Height)};
        }
        /// <summary>
        /// Without a zoom the whole drawing rectangle is the source.
        /// </summary>
        public Base.Drawing.RectangleF GetZoomSourceRectangle()
        {
            if (!PaintMng.ZoomInProgress)
            {
                return new Base.Drawing.RectangleF(0f, 0f, (float)DrawingRectangle.Width, (float)DrawingRectangle.Height);
            }
            Base.Drawing.PointF from = WorldToBitmapF2(PaintMng.ZoomStartFrom);
            Base.Drawing.PointF to = WorldToBitmapF2(PaintMng.ZoomStartTo);
            // The recorded corners in bitmap pixels are pushed apart by 1.92 times the start
            // corner's offset: start (100, 50) and end (700, 450) become (-92, -46) and (892,
            // 546), a 984 x 592 source.
            float shiftX = from.X * 0.96f;
            float shiftY = from.Y * 0.96f;
            from.X += -shiftX * 2f;
            from.Y += -shiftY * 2f;
            to.X += shiftX * 2f;
            to.Y += shiftY * 2f;
            return new Base.Drawing.RectangleF(from.X, from.Y, to.X - from.X, to.Y - from.Y);
        }
        /// <summary>
        /// East and north readouts use the two-axis coordinate form; their order follows EastFirst.
        /// </summary>
        public string[] GetZoomAndCoordinatesText()
        {
            string eastText = string.Format("{0}: {1}",
                App.PgmSet.GetUnitSettings.CoordinateEastSymbol,
                App.PgmSet.CoordinateText(GetLastWorldDisplayCoordinate(true)));
            string northText = string.Format("{0}: {1}",
                App.PgmSet.GetUnitSettings.CoordinateNorthSymbol,
                App.PgmSet.CoordinateText(GetLastWorldDisplayCoordinate(false)));
            float currentScale = GetScale();
            string scaleText = null;
            // Scales of 1 or more print as "1:" with width-5 padding, so 1000 shows "1: 1000";
            // smaller scales print the inverse, 0.5 showing "AS:    2:1".
            if (currentScale >= 1f)
            {
                scaleText = "1:" + string.Format("{0,5}", (int)currentScale);
            }
            else
            {
                scaleText = "AS:" + string.Format("{0,5}", (int)(1f / currentScale)) + ":1";
            }
            if (App.PgmSet.EastFirst)
            {
                return new string[3] { eastText, northText, scaleText };
            }
            return new string[3] { northText, eastText, scaleText };
        }
        public float GetZoom()
        {
            return (float)zoom / 1.1f;
        }
        /// <summary>
        /// GetZoom and GetScale both report the stored value divided by 1.1; a zero scale reads 1.
        /// </summary>
        public float GetScale()
        {
            if (JaltaRa.SurveyMaths.iszero(scale))
            {
                return 1f;
            }
            return (float)scale / 1.1f;
        }
        /// <summary>
        /// Unadjusted scale, with zero reading 1.
        /// </summary>
        public float GetScaleActual()
        {
            if (JaltaRa.SurveyMaths.iszero(scale))
            {
                return 1f;
            }
            return (float)scale;
        }
        public bool GetSleepOnClose()
        {
            return DGS != null && CommonSettings.CStools.IsTrue(DGS.shutdown);
        }
        /// <summary>
        /// One million over the actual scale, truncated: scale 1000 gives 1000, scale 250 gives
        /// 4000.
        /// </summary>
        public int GetDGSZoom()
        {
            return (int)(1000f / GetScaleActual() * 1000f);
        }
        /// <summary>
        /// Device size while plotting, otherwise the drawing rectangle's size.
        /// </summary>
        public void GetDrawingExtents(ref float width, ref float height)
        {
            if (PlotActive)
            {
                width = DeviceRect.Width;
                height = DeviceRect.Height;
                return;
            }
            width = DrawingRectangle.Width;
            height = DrawingRectangle.Height;
        }
        public JaltaRa.PointD[] GetScreenWorldRectangle()
        {
            return GetScreenWorldRectangle(2);
        }
        /// <summary>
        /// World corners of a box around the screen centre spanning 2/factor of the screen on each
        /// axis: factor 2 (also used for 0) covers the whole screen, 4 covers half. The first point
        /// is top-left, so it has the larger north.
        /// </summary>
        public JaltaRa.PointD[] GetScreenWorldRectangle(int factor)
        {
            if (factor == 0)
            {
                factor = 2;
            }
            JaltaRa.PointI centre = GetScreenCentrePoint();
            Base.Drawing.Rectangle screen = GetScreenRectangle();
            JaltaRa.PointI topLeft = new JaltaRa.PointI(centre.X - screen.Width / factor, centre.Y - screen.Height / factor);
            JaltaRa.PointI bottomRight = new JaltaRa.PointI(centre.X + screen.Width / factor, centre.Y + screen.Height / factor);
            return new JaltaRa.PointD[2] { ScreenToWorldD(topLeft.X, topLeft.Y), ScreenToWorldD(bottomRight.X, bottomRight.Y) };
        }
        public Base.Drawing.PointF[] GetScreenRectanglePointsF()
        {
            return GetScreenRectanglePointsF(2);
        }
        /// <summary>
        /// Same pixel box without conversion; while plotting the device rectangle corners are
        /// returned whatever the factor.
        /// </summary>
        public Base.Drawing.PointF[] GetScreenRectanglePointsF(int factor)
        {
            if (PlotActive)
            {
                return new Base.Drawing.PointF[2] {
                    new Base.Drawing.PointF(DeviceRect.Left, DeviceRect.Top),
                    new Base.Drawing.PointF(DeviceRect.Right, DeviceRect.Bottom)};
            }
            if (factor == 0)
            {
                factor = 2;
            }
            JaltaRa.PointI centre = GetScreenCentrePoint();
            Base.Drawing.Rectangle screen = GetScreenRectangle();
            JaltaRa.PointI topLeft = new JaltaRa.PointI(centre.X - screen.Width / factor, centre.Y - screen.Height / factor);
            JaltaRa.PointI bottomRight = new JaltaRa.PointI(centre.X + screen.Width / factor, centre.Y + screen.Height / factor);
            return new Base.Drawing.PointF[2] {
                new Base.Drawing.PointF(topLeft.X, topLeft.Y),
                new Base.Drawing.PointF(bottomRight.X, bottomRight.Y)};
        }
        /// <summary>
        /// Drawing rectangle moved to the origin, with no ViewStart offset.
        /// </summary>
        public Base.Drawing.Rectangle GetScreenRectangle()
        {
            return new Base.Drawing.Rectangle(0, 0, DrawingRectangle.Width, DrawingRectangle.Height);
        }
        /// <summary>
        /// Above 1 the box is centred on the origin: width 800 with inflate 1.5 runs from -1200 to
        /// 1200. Plotting returns the device rectangle.
        /// </summary>
        public Base.Drawing.RectangleF GetScreenRectangleF(float inflate)
        {
            if (PlotActive)
            {
                return DeviceRect;
            }
            if (inflate > 1f)
            {
                Base.Drawing.PointF location = new Base.Drawing.PointF(DrawingRectangle.Width * -inflate, DrawingRectangle.Height * -inflate);
                return new Base.Drawing.RectangleF(location.X, location.Y, DrawingRectangle.Width * inflate * 2f, DrawingRectangle.Height * inflate * 2f);
            }
            return new Base.Drawing.RectangleF(0f, 0f, (float)DrawingRectangle.Width, (float)DrawingRectangle.Height);
        }
        /// <summary>
        /// Half the device size, without any ViewStart offset.
        /// </summary>
        public JaltaRa.PointI GetDisplayDeviceCentrePoint()
        {
            return new JaltaRa.PointI(DisplayDeviceSize.Width / 2, DisplayDeviceSize.Height / 2);
        }
        #endregion

        #region view and console state
        /// <summary>
        /// top left offset of the view
        /// </summary>
        public Base.Drawing.Point ViewStart;
        /// <summary>
        /// size of the drawing bitmap
        /// </summary>
        private Base.Drawing.Size bitmapSize;
        /// <summary>
        /// for redrawing all graphics
        /// </summary>
        public Base.Drawing.Point PanPoint;
        public bool PanningByToolMouse;
        /// <summary>
        /// PanStart keeps this flag across its reset; PanEnd clears it only outside DGS or when
        /// forced.
        /// </summary>
        public bool PanningByMouse;

        /// <summary>
        /// Set through SetLastMouseUp and SetLastMouseUpOnOpenConsoleForm; IsNextMouseUpSuppressed
        /// reads it.
        /// </summary>
        public bool SuppressNextMouseUp = false;

        /// <summary>
        /// Set when PanStart gets shiftpan, which also starts PanTimerManual; PanEnd clears it.
        /// </summary>
        public bool ShiftPanning;

        /// <summary>
        /// request to stop drawing
        /// </summary>
        public bool StopDrawing = false;

        /// <summary>
        /// remember startup size of window for console
        /// </summary>
        public Base.Drawing.Size ConsoleSize;

        /// <summary>
        /// reset on a console command, dgs
        /// </summary>
        public bool DrawConsoleNow = false;
        /// <summary>
        /// always on with DGS
        /// </summary>
        public bool DrawConsoleTopLayerNow = true;

        /// <summary>
        /// draw DGS console with data
        /// </summary>
        public bool ConsoleAvailable = false;

        /// <summary>
        /// only used for DGS
        /// </summary>
        public bool FullScreen = false;

        #region redraw fixups
        /// <summary>
        /// Stored with ViewStart added; a width of 1 or less means no rectangle is recorded.
        /// </summary>
        private Base.Drawing.Rectangle lastConsoleButtonRectangle;
        public void SetLastConsoleButtonRectangle(float x, float y, float width, float height)
        {
            SetLastConsoleButtonRectangle((int)x, (int)y,(int)width, (int)height);
        }
        /// <summary>
        /// The location is offset by ViewStart before storing.
        /// </summary>
        public void SetLastConsoleButtonRectangle(int x, int y, int width, int height)
        {
            lastConsoleButtonRectangle.Location = new Base.Drawing.Point(ViewStart.X + x, ViewStart.Y + y);
            lastConsoleButtonRectangle.Width = width;
            lastConsoleButtonRectangle.Height = height;
        }
        /// <summary>
        /// Width 1 makes IsPointInLastConsoleButtonRectangle return false, since it requires a
        /// width above 1.
        /// </summary>
        public void ClearLastConsoleButtonRectangle()
        {
            lastConsoleButtonRectangle.Location = new Base.Drawing.Point(0, 0);
            lastConsoleButtonRectangle.Width = 1;
            lastConsoleButtonRectangle.Height = 1;
        }
        /// <summary>
        /// check if mouse pointer has been previously recorded as being within rectangle
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool IsPointInLastConsoleButtonRectangle(int x, int y)
        {
            return lastConsoleButtonRectangle.Width > 1 && lastConsoleButtonRectangle.Contains(x, y);
        }


        /// <summary>
        /// Code placed in synthesised event args: 1 when the DGS path used the display centre,
        /// otherwise 0; MouseReset clears it.
        /// </summary>
        private int lastMouseMoveOrUpCode = 0;
        public Base.Drawing.MouseEventArgs GetMouseOrMandrelEventArgs()
        {
            return GetMouseOrMandrelEventArgs(Base.Drawing.MouseButtons.None);
        }

        /// <summary>
        /// sourceCode overwrites Delta, replacing the code the other overload put there.
        /// </summary>
        public Base.Drawing.MouseEventArgs GetMouseOrMandrelEventArgs(int sourceCode)
        {
            Base.Drawing.MouseEventArgs me = GetMouseOrMandrelEventArgs(Base.Drawing.MouseButtons.None);
            me.Delta = sourceCode;
            return me;
        }

        /// <summary>
        /// when re-drawing problems in DGS occur do this work around for mouse pointer or last cable pt
        /// </summary>
        /// <returns></returns>
        public Base.Drawing.MouseEventArgs GetMouseOrMandrelEventArgs(Base.Drawing.MouseButtons btn)
        {
            // With DGS active the position is the last click when the mouse is in use, otherwise
            // the display centre; outside DGS it is the last screen touch point. The code is
            // assigned to lastMouseMoveOrUpCode inside the argument list.
            if (DGS.active)
            {
                if (IsDGSMouseInUse)
                {
                    return new Base.Drawing.MouseEventArgs(btn, 0,
                        LastClickPoint.X,
                        LastClickPoint.Y, lastMouseMoveOrUpCode = 0
                        );
                }
                return new Base.Drawing.MouseEventArgs(btn, 0,
                    DisplayXCentre,
                    DisplayYCentre, lastMouseMoveOrUpCode = 1);
            }
            return GetLastScreenMouseEventArgs(btn);
        }
        /// <summary>
        /// touchscreen view adjust screen positon to adjusted view window
        /// </summary>
        public JaltaRa.PointI GetLastScreenTouchAdjustedForConsoleAndScale()
        {
            // Removes the view offset and divides by the console scale: touch (700, 500) with
            // ViewStart (100, 50) and scale 1.5 gives (400, 300).
            double d = LastScreenTouchPoint.X - ViewStart.X;
            double p = LastScreenTouchPoint.Y - ViewStart.Y;
            return new JaltaRa.PointI((int)(d / ConsoleScale.X),(int)(p /= ConsoleScale.Y));
        }
        /// <summary>
        /// GetMouseOrMandrelEventArgs does this
        /// </summary>
        /// <param name="btn"></param>
        /// <returns></returns>
        public Base.Drawing.MouseEventArgs GetLastScreenMouseEventArgs(Base.Drawing.MouseButtons btn)
        {
            // Always code 0, as used for the non-DGS path.
            lastMouseMoveOrUpCode = 0;
            return new Base.Drawing.MouseEventArgs(btn, 0,
                LastScreenTouchPoint.X,
                LastScreenTouchPoint.Y, lastMouseMoveOrUpCode);
        }
        #endregion

        #region pan / zoom extents
        /// <summary>
        /// gets the screen centre point
        /// </summary>
        /// <returns></returns>
        public JaltaRa.PointI GetScreenCentrePoint()
        {
            // Equals DisplayXCentre and DisplayYCentre when the drawing rectangle starts at 0, 0.
            return new JaltaRa.PointI(
                ViewStart.X + (DrawingRectangle.Width / 2),
                ViewStart.Y + (DrawingRectangle.Height / 2));
        }
        /// <summary>
        /// Removes ViewStart from a pixel point.
        /// </summary>
        public JaltaRa.PointI GetAdjustedScreenPoint(JaltaRa.PointI point)
        {
            return new JaltaRa.PointI(
                point.X - ViewStart.X,
                point.Y - ViewStart.Y);
        }
        public Base.Drawing.Rectangle GetAdjustedViewPort(Base.Drawing.Rectangle rect)
        {
            return rect;
        }

        /// <summary>
        /// Screen Y grows downward, so the rectangle's pixel (X, Y + Height) is the world
        /// bottom-left and (X + Width, Y) the top-right.
        /// </summary>
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(Base.Drawing.Rectangle rect)
        {
            JaltaRa.PointW blw = ScreenToWorld(rect.X, rect.Y + rect.Height);
            JaltaRa.PointW trw = ScreenToWorld(rect.X + rect.Width, rect.Y);
            return GetWorldPolygonSides(blw, trw);
        }

        /// <summary>
        /// Closed ring of five corners: bottom-left, bottom-right, top-right, top-left and
        /// bottom-left again.
        /// </summary>
        public static Base.Drawing.WorldPoint[] GetWorldPolygonSides(JaltaRa.PointW bl, JaltaRa.PointW tr)
        {
            return new Base.Drawing.WorldPoint[5] {
                new Base.Drawing.WorldPoint(bl.e, bl.n),
                new Base.Drawing.WorldPoint(tr.e, bl.n),
                new Base.Drawing.WorldPoint(tr.e, tr.n),
                new Base.Drawing.WorldPoint(bl.e, tr.n),
                new Base.Drawing.WorldPoint (bl.e, bl.n)};
        }
        /// <summary>
        /// Fills an existing array in place; an array of any length other than five is left
        /// untouched.
        /// </summary>
        public void SetWorldPolygonSides(Base.Drawing.Rectangle rect, Base.Drawing.WorldPoint[] poly)
        {
            JaltaRa.PointW blw = ScreenToWorld(rect.X, rect.Y + rect.Height);
            JaltaRa.PointW trw = ScreenToWorld(rect.X + rect.Width, rect.Y);
            if (poly.Length == 5)
            {
                poly[0].Copy(blw.e, blw.n);
                poly[1].Copy(trw.e, blw.n);
                poly[2].Copy(trw.e, trw.n);
                poly[3].Copy(blw.e, trw.n);
                poly[4].Copy(blw.e, blw.n);
            }
        }
        /// <summary>
        /// square sized and located around mouse point
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(int x, int y, bool inflate)
        {
            JaltaRa.PointI pnt = new JaltaRa.PointI(x, y);
            Base.Drawing.Rectangle rect = GetDrawnSnapHandleRectangle(pnt, inflate);

            return GetWorldPolygonSides(rect);
        }
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(JaltaRa.PointI pnt)
        {
            Base.Drawing.Rectangle rect = GetDrawnSnapHandleRectangle(pnt, false);

            return GetWorldPolygonSides(rect);
        }
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(JaltaRa.PointI pnt, bool inflate)
        {
            Base.Drawing.Rectangle rect = GetDrawnSnapHandleRectangle(pnt,inflate);

            return GetWorldPolygonSides(rect);
        }

        /// <summary>
        /// Half an inch of screen in world units: 48 pixels at 96 dpi.
        /// </summary>
        public double GetWorldFingerSnapHandleWidth()
        {
            return ScreenToWorldWidth((int)(this.pixelsPerInchX/2d));
        }
        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangleInflated(JaltaRa.PointD pointD)
        {
            return GetDrawnSnapHandleRectangle(WorldToScreen(pointD), true);
        }
        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(JaltaRa.PointD pointD)
        {
            return GetDrawnSnapHandleRectangle(pointD, false);
        }

        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(JaltaRa.PointD pointD, bool BitmapOrScreen)
        {
            if (BitmapOrScreen)
            {
                return GetDrawnSnapHandleRectangle(WorldToBitmap(pointD), false);
            }
            else
            {
                return GetDrawnSnapHandleRectangle(WorldToScreen(pointD), false);
            }
        }
        /// <summary>
        /// Square of PgmSet.Handle pixels centred on the point: handle 8 at (100, 100) spans 96 to
        /// 104 on both axes.
        /// </summary>
        public Base.Drawing.Rectangle GetDrawnHandleRectangle(JaltaRa.PointD pointd, bool bitmapOrScreen)
        {
            JaltaRa.PointI point = bitmapOrScreen ?
                this.WorldToBitmap(pointd) :
                this.WorldToScreen(pointd);

            return new Base.Drawing.Rectangle(point.X - PgmSet.Handle / 2, point.Y - PgmSet.Handle / 2, PgmSet.Handle, PgmSet.Handle);
        }

        /// <summary>
        /// Divides by the resolution and multiplies back, so the result is about 1.1 times
        /// SnapHandleWidth, truncated: 20 gives 22.
        /// </summary>
        public int GetAdjustedSnapHandleWidth()
        {
            float a = (float)this.PgmSet.SnapHandleWidth/(float)this.pixelsPerInchX*100f;
            return (int)((float)this.pixelsPerInchX*a*1.1f/100f);
        }
        public double GetAdjustedSnapHandleWorldWidth()
        {
            return ScreenToWorldWidth(GetAdjustedSnapHandleWidth());
        }
        /// <summary>
        /// Square of the adjusted snap width centred on the point.
        /// </summary>
        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(JaltaRa.PointI point, bool adjustForFinger)
        {
            int w = GetAdjustedSnapHandleWidth();
            int y = point.Y;

            // For finger input in DGS, a sliding press (held over 300 ms) moves the centre up by
            // the finger offset, while a quick press triples the width instead, e.g. 22 to 66
            // pixels.
            if (adjustForFinger && IsDGS)
            {
                if (IsDGSMouseSliding())
                {
                    y -= FingerOffset * App.IsHighRes;
                }
                else
                {
                    w *= 3;
                }
            }
            return new Base.Drawing.Rectangle(
                point.X - w / 2,
                y - w / 2,
                w,
                w);
        }
        /// <summary>
        /// Plot text scale while plotting, otherwise the display text scale.
        /// </summary>
        public float PlotOrDrawTextScale
        {
            get
            {
                if (this.PlotActive)
                {
                    return this.CurrentPlot.PlotTextScaleInput;
                }
                else
                {
                    return this.TextScaleUp;
                }
            }
        }
        /// <summary>
        /// Plots use the plot setting and DGS-only mode uses the code test with the point-symbol
        /// setting; otherwise no cross unless a 2D or 3D cross is enabled, and a null height picks
        /// the 2D setting, any other height the 3D one.
        /// </summary>
        public bool PlotOrDrawPointCross(double height, string code)
        {
            if (this.PlotActive)
            {
                return this.CurrentPlot.PointCross;
            }
            else if (this.IsDGSMeltaDexOnly)
            {
                return File_MCD.MC_Constants.IsDGSPointCrossCode(code) && this.PgmSet.GetViewSettings.PointSymbol;
            }
            else if (!this.PgmSet.GetViewSettings.Draw2dCross && !this.PgmSet.GetViewSettings.Draw3dCross)
            {
                return false;
            }
            else if (JaltaRa.SurveyMaths.isequal(height, this.PgmSet.NULLHeightWorld))
            {
                return this.PgmSet.GetViewSettings.Draw2dCross;
            }
            else
            {
                return this.PgmSet.GetViewSettings.Draw3dCross;
            }
        }
        /// <summary>
        /// Plots size the cross from its paper height at fixed size; the screen uses
        /// ScaledPointCross pixels.
        /// </summary>
        public float PointCrossHeight
        {
            get
            {
                if (this.PlotActive)
                {
                    return (float)this.GetPixelsForPaperHeight(this.CurrentPlot.DXF_Point_Cross_Paper_Height, true);
                }
                else
                {
                    return (float)this.ScaledPointCross;
                }
            }
        }
        /// <summary>
        /// Text rotation only applies to plots; the screen always uses 0.
        /// </summary>
        public double Rotation
        {
            get
            {
                if (this.PlotActive)
                {
                    return this.CurrentPlot.PlotTextRotation;
                }
                else
                {
                    return 0.0;
                }
            }
        }
        public bool PlotOrDrawSmoothContours
        {
            get
            {
                if (this.PlotActive) return this.CurrentPlot.DXF_Smooth_Contour_Lines;
                return this.PgmSet.GetViewSettings.DrawContoursSmooth;
            }
        }

        /// <summary>
        /// Snapshot of the smooth-contour setting taken by RebuildBitmapsStart.
        /// </summary>
        public bool ContoursSmoothedDisplay = true;
        public bool PlotOrDrawLineStyle
        {
            get
            {
                if (this.PlotActive) return this.CurrentPlot.LineStyle;
                else return this.PgmSet.GetViewSettings.LineStyle;
            }
        }
        public bool PlotOrDrawSymbol
        {
            get
            {
                if (this.PlotActive) return this.CurrentPlot.PointSymbol;
                else return this.PgmSet.GetViewSettings.PointSymbol;
            }
        }
        public bool PlotOrDrawLineThickness
        {
            get
            {
                if (this.PlotActive) return this.CurrentPlot.LineThickness;
                else return this.PgmSet.GetViewSettings.LineThickness;
            }
        }
        public bool PlotOrDrawText
        {
            get
            {
                if (this.PlotActive) return this.CurrentPlot.PlotText;
                else return this.PgmSet.GetViewSettings.DrawText;
            }
        }
        public bool PlotOrDrawImages
        {
            get
            {
                if (this.PlotActive) return this.CurrentPlot.PlotImages;
                else return this.PgmSet.GetViewSettings.DrawImages;
            }
        }


        /// <summary>
        /// Plot decimal places while plotting, otherwise the unit settings' height decimals.
        /// </summary>
        public int PointHeightDecimals
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.DXF_Point_Height_Decimals;
                return PgmSet.GetUnitSettings.DecimalsHeight;

            }
        }
        /// <summary>
        /// Centring of height text only applies to plots.
        /// </summary>
        public bool PointHeightCentred
        {
            get { return PlotActive && CurrentPlot.DXF_Point_Height_Centred; }
        }
        /// <summary>
        /// This and the following arrays are ordered point number, height (spot), code.
        /// </summary>
        public float[] PointAttributeTextHeights
        {
            get
            {
                if (PlotActive)
                {
                    return new float[3]{
                        (float)CurrentPlot.DXF_Point_Number_Paper_Height,
                        (float)CurrentPlot.DXF_Spot_Paper_Height,
                        (float)CurrentPlot.DXF_Point_Code_Paper_Height};
                }
                return new float[3]{
                    (float)PgmSet.GetViewSettings.FontHeightPoint,
                    (float)PgmSet.GetViewSettings.FontHeightHeight,
                    (float)PgmSet.GetViewSettings.FontHeightCode};
            }
        }
        /// <summary>
        /// DXF targets receive the paper heights unchanged; other plots and the screen convert them
        /// to fixed-size units.
        /// </summary>
        public float[] PointAttributeTextHeightsPixels
        {
            get
            {
                if (PlotActive)
                {
                    if (CurrentPlot.Target_DXF)
                    {
                        return new float[3]{
                            (float)CurrentPlot.DXF_Point_Number_Paper_Height,
                            (float)CurrentPlot.DXF_Spot_Paper_Height,
                            (float)CurrentPlot.DXF_Point_Code_Paper_Height};
                    }
                    else
                    {
                        return new float[3]{
                            (float)this.GetPixelsForPaperHeight(CurrentPlot.DXF_Point_Number_Paper_Height, true),
                            (float)this.GetPixelsForPaperHeight(CurrentPlot.DXF_Spot_Paper_Height, true),
                            (float)this.GetPixelsForPaperHeight(CurrentPlot.DXF_Point_Code_Paper_Height, true)};
                    }
                }
                return new float[3]{
                    (float)this.GetPixelsForPaperHeight(PgmSet.GetViewSettings.FontHeightPoint, true),
                    (float)this.GetPixelsForPaperHeight(PgmSet.GetViewSettings.FontHeightHeight, true),
                    (float)this.GetPixelsForPaperHeight(PgmSet.GetViewSettings.FontHeightCode, true)};
            }
        }
        /// <summary>
        /// A plot uses one font for all three attributes; the screen has one font per attribute.
        /// </summary>
        public string[] PointAttributeFontNames
        {
            get
            {
                if (PlotActive)
                {
                    return new string[3]{
                        CurrentPlot.PlotAttrFont,
                        CurrentPlot.PlotAttrFont,
                        CurrentPlot.PlotAttrFont};
                }
                return new string[3]{
                    PgmSet.GetViewSettings.FontPoint,
                    PgmSet.GetViewSettings.FontHeight,
                    PgmSet.GetViewSettings.FontCode};
            }
        }
        /// <summary>
        /// Plot flags while plotting, otherwise the display settings' flags.
        /// </summary>
        public bool[] PointAttributeDisplayFlags
        {
            get
            {
                if (PlotActive)
                {
                    return new bool[3]{
                        CurrentPlot.DXF_Point_Number,
                        CurrentPlot.DXF_Point_Height,
                        CurrentPlot.DXF_Point_Code};
                }
                return new bool[3]{
                    PgmSet.DisplayPointNo,
                    PgmSet.DisplayPointHeight,
                    PgmSet.DisplayPointCode};
            }
        }

        #region extents
        /// <summary>
        /// save extents and last point world in the stack
        /// </summary>
        /// <param name="headIn"></param>
        public void SavePreviousExtentsAndLastPointW(File_MCD.MCheader headIn)
        {
            // LastPointWorld's east and north are copied before the save and written back after
            // it.
            JaltaRa.PointW tmp = new JaltaRa.PointW(this.LastPointWorld);
            this.SavePreviousExtents( headIn);
            this.LastPointWorld.e = tmp.e;
            this.LastPointWorld.n = tmp.n;
        }
        /// <summary>
        /// copy extents from manager
        /// </summary>
        /// <returns></returns>
        public void SavePreviousExtents(File_MCD.MCheader headIn)
        {
            // The save is skipped when the top entry has the same minimum east and north (by
            // issamepoint), so repeated saves of an unmoved view add nothing.
            bool ok = true;
            if (_extentsStack.Count > 0)
            {
                File_MCD.MCheader prev = null;
                if (_extentsStack.TryPeek(out prev))
                {
                    ok = !(
                        JaltaRa.SurveyMaths.issamepoint(prev.smine, headIn.smine)
                        && JaltaRa.SurveyMaths.issamepoint(prev.sminn, headIn.sminn)
                        );
                }
            }
            if (ok)
            {
                _extentsStack.Push(new File_MCD.MCheader(headIn));
                // Past 50 entries the stack is rebuilt: CopyTo lists newest first, and pushing
                // tmp[25] down to tmp[0] keeps the 26 newest with the newest back on top, so 51
                // entries drop to 26.
                int maxsize = 50;
                if (_extentsStack.Count > maxsize)
                {
                    File_MCD.MCheader[] tmp = new File_MCD.MCheader[_extentsStack.Count];
                    _extentsStack.CopyTo(tmp, 0);
                    _extentsStack.Clear();
                    for (int n = maxsize / 2; n > -1; n--)
                    {
                        _extentsStack.Push(tmp[n]);
                    }
                }
            }
        }
        /// <summary>
        /// Captures extents and zoom for the next GetExtentsHaveChanged.
        /// </summary>
        public void SaveLastExtents(File_MCD.MCheader headIn)
        {
            this.lastExtents.Copy(headIn);
            this.lastZoom = this.zoom;
        }
        
        /// <summary>
        /// Outside DGS, or with fewer than two saved extents, it always reports a change. Otherwise
        /// a zoom within 0.001 of the saved value means no change, and a different zoom counts only
        /// if the screen widths are not equal within 1.
        /// </summary>
        public bool GetExtentsHaveChanged(File_MCD.MCheader headIn)
        {
            if (!this.DGS.active || this._extentsStack.Count < 2)
                return true;
            
            if(JaltaRa.SurveyMaths.isequal(this.lastZoom, this.zoom, 0.001))
                return false;

            double last = this.lastExtents.ScreenWidth();
            double curr = headIn.ScreenWidth();
            return !JaltaRa.SurveyMaths.isequal(last, curr, 1);
        }

        /// <summary>
        /// get extents stack count
        /// </summary>
        /// <returns></returns>
        public int GetPreviousExtentsCount()
        {
            return this._extentsStack.Count;
        }
        /// <summary>
        /// Drops the newest entry without applying it.
        /// </summary>
        public void RemovePreviousExtents()
        {
            if (this._extentsStack.Count > 0)
            {
                File_MCD.MCheader pop = null;
                this._extentsStack.TryPop(out pop); // remove active screen extents
            }
        }
        /// <summary>
        /// restore previous screen extents if available
        /// </summary>
        /// <param name="headIn"></param>
        /// <returns></returns>
        public void RestorePreviousExtents(File_MCD.MCheader headIn)
        {
            // Pops the newest saved extents into headIn and refits; an empty stack leaves the view
            // unchanged.
            if (this._extentsStack.Count > 0)
            {
                File_MCD.MCheader tmp = null;
                this._extentsStack.TryPop(out tmp); // remove active screen extents
                headIn.SetScreen(tmp);
                this.ScreenRatio(headIn);
            }
        }
        #endregion

        /// <summary>
        /// Marks a rebuild as running, clears the request and snapshots the smooth-contour setting
        /// for the rebuild.
        /// </summary>
        public void RebuildBitmapsStart()
        {
            PaintMng.ReBuildBitmapsInProgress = true;
            PaintMng.ReBuildBitmapsRequested = false;
            ContoursSmoothedDisplay = App.PgmSet.GetViewSettings.DrawContoursSmooth;
        }
        /// <summary>
        /// After completion the pending pan offset is zeroed, which also ends the PanPoint
        /// condition in IsPanInProgress.
        /// </summary>
        public void RebuildBitmapsEnd(bool increment)
        {
            PaintMng.SetRebuildBitmapsComplete(increment);
            PanPoint.Copy(0, 0);
        }
        /// <summary>
        /// Resumes refresh; bumping LastViewID when text is rebuilt marks the view as new for
        /// anything that compares ids.
        /// </summary>
        public void SetPaintMngAllowViewRefresh(bool RebuildText)
        {
            if (RebuildText) LastViewID++;
            PaintMng.SuspendViewRefresh = false;
        }
        /// <summary>
        /// Both overloads forward to PaintMng.SetReDrawAllNow and return its result; the default
        /// does not save counters.
        /// </summary>
        public int SetPaintMngDrawAll()
        {
            return PaintMng.SetReDrawAllNow(false);
        }
        public int SetPaintMngDrawAll(bool saveCounters)
        {
            return PaintMng.SetReDrawAllNow(saveCounters);
        }

        /// <summary>
        /// sets the flag that instructs the OnViewPaint to redraw all bitmaps - used from clipboard errors in a thread - 
        /// the redraw is also started and the flag to request cleared from here using checks to avoid threading problems.
        /// </summary>
        public void RequestRebuildNow()
        {
            PaintMng.RebuildAllRequested = true;
        }
        /// <summary>
        /// The selection-keeping flag is set before the rebuild is requested.
        /// </summary>
        public void RequestRebuildNow(bool KeepSelections)
        {
            PaintMng.KeepSelections = KeepSelections;
            this.RequestRebuildNow();
        }
        /// <summary>
        /// Waits briefly for a running rebuild first, then asks for a full redraw.
        /// </summary>
        public void RequestReDrawAllNow()
        {
            if (!this.IsPaintMngReBuildBitmapsInProgress())
            {
                PaintMng.SetReDrawAllNow(false);
            }
        }
        /// <summary>
        /// Sleeps in 10 ms steps while a rebuild is flagged, at most 12 times (about 120 ms), then
        /// returns false whether or not the rebuild ended; the calling thread is blocked for that
        /// time.
        /// </summary>
        public bool IsPaintMngReBuildBitmapsInProgress()
        {
            int cnt = 0;
            while (PaintMng.ReBuildBitmapsInProgress)
            {
                System.Threading.Thread.Sleep(10);
                if (cnt > 10)
                {
                    break;
                }
                cnt++;
            }
            return false;
        }

        /// <summary>
        /// Measures the mandrel target's world movement since panStartWorld as a signed pixel
        /// offset in PanPoint, east negated, and recentres on the target; it sets DrawPan and the
        /// panning flag and returns true.
        /// </summary>
        public bool PanControlAbsoluteStep(File_MCD.MCD mcd)
        {
            JaltaRa.PointD diff = new JaltaRa.PointD(PanMng.MandrelTargetPoint.X - panStartWorld.X, PanMng.MandrelTargetPoint.Y - panStartWorld.Y);
            // find length and bearing of line
            PanPoint.X = WorldToScreenEast(diff.X * -1, false);
            PanPoint.Y = WorldToScreenNorth(diff.Y, false);

            PanToTargetPoint(mcd.MChead);
            return PaintMng.DrawPan = PanMng.PanningInProgressMouseorCutter = true;
        }
        /// <summary>
        /// Drag step: the previous and current pan pixels are converted to world and combined with
        /// Move; a zero result means no movement and returns false.
        /// </summary>
        public bool PanControl(int x, int y, File_MCD.MCD mcd)
        {
            JaltaRa.PointW lastpt = ScreenToWorld(LastPanPoint);
            JaltaRa.PointW newpt = ScreenToWorld(x, y);
            newpt.Move(lastpt, true);
            LastPanPoint.Copy(x, y);
            if (!newpt.IsZero())
            {
                // The screen box shifts by that vector and is refitted, PanPoint records the total
                // pixel offset from panStart, and with the DGS mouse NextWorldPoint moves by the
                // same vector.
                mcd.MChead.PanShiftScreenbyVector(newpt);
                ScreenRatio(mcd.MChead);
                PanPoint.X = x - panStart.X;
                PanPoint.Y = y - panStart.Y;
                if (this.DGS.active && this.IsDGSMouseInUse)
                {
                    this.NextWorldPoint.Move(newpt, true);
                }
                return PanMng.PanningInProgressMouseorCutter = true;
            }
            return false;
        }

        /// <summary>
        /// Asks PanMng to move the mandrel target and converts the returned world shift into signed
        /// pixels; panRequired reports whether anything moved on screen, so a shift under one pixel
        /// truncates to 0 and needs no pan.
        /// </summary>
        public JaltaRa.PointF3D SetPanExpectedPosition(float east, float north, float zed, bool absolute, ref bool panRequired)
        {
            JaltaRa.PointF3D shift = this.PanMng.SetMandrelTargetPoint(east, north, zed, absolute, false, false, false);
            this.DistancePannedScreen.Copy(0, 0);
            if (!JaltaRa.SurveyMaths.iszero(shift.X))
            {
                this.DistancePannedScreen.X = this.WorldToScreenEast(shift.X, false);
            }
            if (!JaltaRa.SurveyMaths.iszero(shift.Y))
            {
                this.DistancePannedScreen.Y = this.WorldToScreenNorth(shift.Y, false);
            }
            panRequired = !this.DistancePannedScreen.IsZero();
            return shift;
        }
       
        /// <summary>
        /// Centres the box on the mandrel target and refits.
        /// </summary>
        public void PanToTargetPoint(File_MCD.MCheader mcHeader)
        {
            mcHeader.SetScreenCentreToPoint(this.PanMng.MandrelTargetPoint);
            this.ScreenRatio(mcHeader);
        }
        /// <summary>
        /// pushes lazer pointer to reference location in job
        /// </summary>
        public void PanResetDGS()
        {
            // Clears both pan flags and re-bases panStartWorld on the current target, so the next
            // absolute step measures from here.
            this.PanMng.PanningDGSCutInProgress = false;
            this.PanMng.PanningInProgressMouseorCutter = false;
            this.panStartWorld.Copy(this.PanMng.MandrelTargetPoint.X, this.PanMng.MandrelTargetPoint.Y);
        }
        /// <summary>
        /// call pan start to reset to new X and Y panstart, use X and Y shift pan to handle coordinates change
        /// panstart - panstartworld
        /// </summary>
        /// <param name="mcd"></param>
        public void PanStartWorld(File_MCD.MCD mcd)
        {
            // Re-bases on the mandrel target and starts a pan at the display centre without shift
            // panning.
            this.panStartWorld.Copy(this.PanMng.MandrelTargetPoint.X, this.PanMng.MandrelTargetPoint.Y);
            this.PanStart(this.DisplayXCentre, this.DisplayYCentre, false, mcd);
        }
        /// <summary>
        /// PanReset clears PanningByMouse outside DGS, so the flag is restored afterwards when it
        /// was set.
        /// </summary>
        public void PanStart(int x, int y, bool shiftpan, File_MCD.MCD mcd)
        {
            if (PanningByMouse)
            {
                this.PanReset();
                PanningByMouse = true;
            }
            else
            {
                this.PanReset();
            }
            this.panStart.Copy(x, y);
            this.panPreviousStart.Copy(this.panStart);
            this.LastPanPoint.Copy(this.panStart);
            // Start, previous start and last pan point all begin at (x, y); a shift pan also
            // starts the timer, and the current extents are saved for undo.
            if (shiftpan)
            {
                this.ShiftPanning = true;
                PanTimerManual.Start();
            }
            this.PanMng.PanningInProgressMouseorCutter = true;
            this.SavePreviousExtents(mcd.MChead);
        }
        public JaltaRa.PointI PanReset()
        {
            return PanEnd(false, true);
        }
        public JaltaRa.PointI PanEnd()
        {
            return PanEnd(false, false);
        }
        /// <summary>
        /// Returns the total pixel displacement of the pan, LastPanPoint minus panStart, and then
        /// moves panStart to LastPanPoint so a following pan starts from there.
        /// </summary>
        public JaltaRa.PointI PanEnd(bool force, bool resetOnly)
        {
            JaltaRa.PointI retpt = new JaltaRa.PointI(
                this.LastPanPoint.X - this.panStart.X,
                this.LastPanPoint.Y - this.panStart.Y);
            // In DGS without force PanningByMouse survives; otherwise it is cleared with the other
            // pan flags.
            if (this.IsDGS && !force)
            {
                this.PanMng.PanningInProgressMouseorCutter = this.ShiftPanning = false;
            }
            else
            {
                this.PanMng.PanningInProgressMouseorCutter = this.PanningByMouse = this.ShiftPanning = false;
            }
            if (this.PanTimerManual.IsEnabled())
            {
                this.PanTimerManual.Stop();
            }
            this.panStart.X = this.LastPanPoint.X;
            this.panStart.Y = this.LastPanPoint.Y;
            // Forcing also re-bases panStartWorld on the mandrel target.
            if (force)
            {
                panStartWorld.Copy(this.PanMng.MandrelTargetPoint.X,
                this.PanMng.MandrelTargetPoint.Y);
            }
            return retpt;
        }

        /// <summary>
        /// reset the mandrel
        /// </summary>
        /// <param name="zeroX"></param>
        /// <param name="zeroY"></param>
        public void ResetMandrelReferencePoint(bool zeroX, bool zeroY)
        {
            this.ResetMandrelReferencePoint(zeroX, zeroY, false, false);
        }
        public void ResetMandrelReferencePoint(bool zeroX, bool zeroY, bool zeroZ)
        {
            this.ResetMandrelReferencePoint(zeroX, zeroY, zeroZ, false);
        }

        /// <summary>
        /// Zeroes the chosen east and north components of NextWorldPoint and hands it to PanMng as
        /// the new reference, Z given as 0, with DGS.absoluteTicks; resetComms also resets the zero
        /// position. No chosen axis means nothing happens, and a Z-only reset leaves NextWorldPoint
        /// as it is.
        /// </summary>
        public void ResetMandrelReferencePoint(bool zeroX, bool zeroY, bool zeroZ, bool resetComms)
        {
            if (zeroX || zeroY || zeroZ)
            {
                if (zeroX && zeroY)
                {
                    this.NextWorldPoint.Copy(0, 0);
                }
                else if (zeroX)
                {
                    this.NextWorldPoint.Copy(0, this.NextWorldPoint.n);
                }
                else if (zeroY)
                {
                    this.NextWorldPoint.Copy(this.NextWorldPoint.e, 0);
                }
                this.PanMng.ResetMandrelReferencePoint(
                    this.NextWorldPoint.e,
                    this.NextWorldPoint.n,
                    0,
                    zeroX, zeroY, zeroZ,
                    DGS.absoluteTicks);
                if (resetComms)
                {
                    this.PanMng.ResetMandrelZeroPos();
                }
            }
        }

        /// <summary>
        /// Resets X and Y, not Z, to NextWorldPoint's current coordinates without zeroing them.
        /// </summary>
        public void ResetMandrelReferencePointForDrawPan()
        {
            this.PanMng.ResetMandrelReferencePoint(
                this.NextWorldPoint.e,
                this.NextWorldPoint.n,
                0,
                true,
                true,
                false,
                DGS.absoluteTicks);
        }

        /// <summary>
        /// Picks one axis to reset in priority order: a non-zero east shift, else north, else Z,
        /// else xyz 1, 2 or 3, so at most one axis is reset. The shift is then applied relative to
        /// the new reference and the focus refreshed.
        /// </summary>
        public void SetMandrelTargetPoint(double eastShift,
            double northShift,
            double zedShift, int xyz)
        {
            if (!JaltaRa.SurveyMaths.iszero(eastShift))
            {
                ResetMandrelReferencePoint(true, false, false);
            }
            else if (!JaltaRa.SurveyMaths.iszero(northShift))
            {
                ResetMandrelReferencePoint(false, true, false);
            }
            else if (!JaltaRa.SurveyMaths.iszero(zedShift))
            {
                ResetMandrelReferencePoint(false, false, true);
            }
            else if (xyz == 1)
            {
                ResetMandrelReferencePoint(true, false, false);
            }
            else if (xyz == 2)
            {
                ResetMandrelReferencePoint(false, true, false);
            }
            else if (xyz == 3)
            {
                ResetMandrelReferencePoint(false, false, true);
            }
            SetMandrelTargetPointRelative(eastShift, northShift, zedShift, xyz);
        }
        /// <summary>
        /// Rectangles of 10 pixels or less on either side leave the view alone and return false.
        /// Otherwise the old extents are pushed, the rectangle's bottom-left and top-right pixels
        /// become the new world box, and the zoom value is refreshed.
        /// </summary>
        public bool ZoomToNetRectangle(Base.Drawing.Rectangle NetRectangle, File_MCD.MCheader headIn)
        {
            if (NetRectangle.Width > 10 && NetRectangle.Height > 10)
            {
                JaltaRa.PointW nw = ScreenToWorld(NetRectangle.X, NetRectangle.Y + NetRectangle.Height);
                JaltaRa.PointW se = ScreenToWorld(NetRectangle.X + NetRectangle.Width, NetRectangle.Y);
                SavePreviousExtents(headIn);
                SetScreen(nw.e, se.e, nw.n, se.n, headIn);
                SetZoom();
                return true;
            }
            return false;
        }
        /// <summary>
        /// scale with ref to center of screen
        /// </summary>
        /// <param name="screenPoint"></param>
        public void ZoomScaleByOffsetScreenPoint(JaltaRa.PointI screenPoint)
        {
            // NextWorldPoint becomes the world point at centre minus screenPoint: centre (400,
            // 300) and offset (100, 50) give pixel (300, 250).
            JaltaRa.PointI screenCentrePoint = this.GetScreenCentrePoint();
            screenCentrePoint.X -= screenPoint.X;
            screenCentrePoint.Y -= screenPoint.Y;
            this.NextWorldPoint = this.ScreenToWorld(screenCentrePoint);
        }
        /// <summary>
        /// A point number or random point uses the given coordinates, centring uses the world point
        /// at the screen centre, and otherwise the last click's world point is copied.
        /// </summary>
        public void SetNextWorldPoint(ZoomAttributes attrs)
        {
            if (attrs.ptno != 0 || attrs.ZoomType == ZoomScaleType.RandomPoint)
            {
                NextWorldPoint = new JaltaRa.PointW(attrs.e, attrs.n);
                return;
            }
            else if (attrs.ptno == 0 && attrs.CentreNow)
            {
                NextWorldPoint = ScreenToWorld(GetScreenCentrePoint());
                return;
            }
            else if (attrs.ptno == 0 && !attrs.CentreNow)
            {
                NextWorldPoint.Copy(LastClickWorldPoint);
            }
        }
        /// <summary>
        /// Same choice driven by explicit arguments instead of ZoomAttributes.
        /// </summary>
        public void SetNextWorldPoint(uint pointNo, bool centre, double east, double north)
        {
            if (pointNo != 0)
            {
                NextWorldPoint = new JaltaRa.PointW(east, north);
                return;
            }
            else if (pointNo == 0 && centre)
            {
                NextWorldPoint = ScreenToWorld(GetScreenCentrePoint());
                return;
            }
            else if (pointNo == 0 && !centre)
            {
                NextWorldPoint.Copy(LastClickWorldPoint);
            }
        }
        /// <summary>
        /// toggles settings provided in name and port from config DGS PORT.*.**
        /// e.g. Commands.Abort
        /// </summary>
        /// <param name="command"></param>
        /// <param name="drawArea"></param>
        public void ToggleDGSSetting(string command, DrawAreaControl drawArea)
        {
            // Applies one menu command and then persists it: recognised commands set
            // updateProfileName, the DGS general and display groups write their XML into the
            // profile, and any named update posts Save.Config.Current. Unknown commands change
            // nothing and save nothing.
            string updateProfileName = "";
            #region assign the update profile string (if valid)
            switch (command)
            {
                case "Menu.310.361":
                case "Menu.310.362":
                case "Menu.310.363":
                case "Menu.310.364":
                case "Menu.310.365":
                case "Menu.310.366":
                    // Region commands choose a region from the console id in the command and only
                    // trigger the save.
                    updateProfileName = "Update.Profile";
                    drawArea.ProfileMng.SetNewRegion(
                        App.RegionByIndex(Utility.GetConsoleId(command)));
                    break;
                #region DGS.DISPLAY
                case "Menu.300.312"://yards and feet
                case "Menu.300.328"://show point
                case "Menu.300.329"://show spot
                    // Display toggles update DGSDisplay, whose XML is written back under its
                    // profile name.
                    DGSDisplay.ToggleSetting(command);
                    updateProfileName = "DGS.Display.Settings";
                    break;
                case "Menu.300.330"://show axis
                case "Menu.300.331"://smooth contours
                case "Menu.300.332"://3 d cross
                    // These three are toggled in the app settings and set no profile name, so no
                    // save is posted.
                    this.App.ToggleSetting(command);
                    break;
                #endregion
                #region DGS.GENERAL
                case "Menu.340.345"://Cleanup Timer
                case "Menu.340.346"://Standby//powerdown
                    this.DGS.ToggleSetting(command);
                    updateProfileName = "DGS.General.Settings";
                    break;
                #endregion
                #region DGS.DAQ
                case "Menu.340.341"://EASTFIRST
                case "Menu.340.342"://ExtraAxis
                case "Menu.340.343"://ZEASTNORTH
                case "Menu.340.344"://ZNORTHEAST
                case "Menu.340.357"://SUPPRESS WARMUP
                case "Menu.340.358":
                case "Menu.340.359":
                case "Menu.340.351"://TILTOFFX
                case "Menu.340.352":
                case "Menu.340.353"://XSWAPOFZ
                case "Menu.340.354":
                case "Menu.340.355":
                case "Menu.340.356":
                    // A non-empty result from the toggle is installed as the DAQ order in PgmSet.
                    string strDGSOrderSetting = this.DGS.ToggleSetting(command);
                    if (!string.IsNullOrEmpty(strDGSOrderSetting))
                    {
                        this.PgmSet.SetDAQOrder(strDGSOrderSetting);
                    }
                    // Tick steps are reapplied and all three mandrel axes reset after any of these
                    // toggles.
                    PanMng.SetSteps(DGS.tickStepX, DGS.tickStepY, DGS.tickStepZ, DGS.IsDGSLathe);
                    this.ResetMandrelReferencePoint(true, true, true);
                    updateProfileName = "DGS.General.Settings";
                    break;
                #endregion
                #region General settings
                // Unit changes also ask the DGS manager to toggle decimals.
                case "Menu.300.320"://Imperial
                    PgmSet.GetUnitSettings.SetImperial(this.App.IsDGSValronia);
                    drawArea.DgsMng.SetData("ToggleDecimals", true);
                    updateProfileName = "Update.Profile";
                    break;
                case "Menu.300.321"://Metric
                    PgmSet.GetUnitSettings.SetMetric(this.App.IsDGSValronia);
                    drawArea.DgsMng.SetData("ToggleDecimals", true);
                    updateProfileName = "Update.Profile";
                    break;
                case "Menu.300.323":
                    // The decimal commands 323, 324, 325 and 326 set 3, 2, 4 and 3 places
                    // respectively.
                    PgmSet.GetUnitSettings.SetDecimals(3, this.App.IsDGSValronia);
                    updateProfileName = "Update.Profile";
                    break;
                case "Menu.300.324"://decimals
                    PgmSet.GetUnitSettings.SetDecimals(2, this.App.IsDGSValronia);
                    updateProfileName = "Update.Profile";
                    break;
                case "Menu.300.325":
                    PgmSet.GetUnitSettings.SetDecimals(4, this.App.IsDGSValronia);
                    updateProfileName = "Update.Profile";
                    break;
                case "Menu.300.326":
                    PgmSet.GetUnitSettings.SetDecimals(3, this.App.IsDGSValronia);
                    updateProfileName = "Update.Profile";
                    break;
                #endregion
                default:
                    break;
            }
            #endregion

            // "Update.Profile" skips the content update below but still posts the save.
            if (!string.IsNullOrEmpty(updateProfileName))
            {
                switch (updateProfileName)
                {
                    case "DGS.General.Settings":
                        drawArea.ProfileMng.UpdateSettingContent(updateProfileName, this.DGS.GetXMLString(), false);
                        break;
                    case "DGS.Display.Settings":
                        drawArea.ProfileMng.UpdateSettingContent(updateProfileName, this.DGSDisplay.GetXMLString(), false);
                        break;
                    default:
                        break;
                }
                drawArea.PostCommand("Save.Config.Current", 50);
            }
        }
        #region screen location
        /// <summary>
        /// Display centre including ViewStart.
        /// </summary>
        public JaltaRa.PointI GetScreenCenterPointI()
        {
            return new JaltaRa.PointI(DisplayXCentre, DisplayYCentre);
        }
        public Base.Drawing.Point GetScreenCenterPoint()
        {
            return new Base.Drawing.Point(DisplayXCentre, DisplayYCentre);
        }
        /// <summary>
        /// get string[] for east and north tags and defaults
        /// </summary>
        /// <returns></returns>
        public string[] GetDGSKeyboardLocation()
        {
            // Picks a random shift in [0, DisplayXCentre) and moves left of centre by it; a last
            // touch right of centre undoes the shift, leaving the centre. Y follows the last
            // touch, capped at 1.5 times DisplayYCentre: centre (400, 300), shift 150 and touch
            // (200, 500) give (250, 450).
            int cx = this.shuffle1.Next(this.DisplayXCentre);
            int cy = this.shuffle1.Next(this.DisplayYCentre);
            JaltaRa.PointI centre = this.GetScreenCenterPointI();
            //default X shift to the left randomly from screen point X to DisplayXCentre
            centre.X -= cx;
            centre.Y = this.LastScreenTouchPoint.Y;
            //flip back to the right when touched on the right
            if (this.LastScreenTouchPoint.X > this.DisplayXCentre && centre.X < this.DisplayXCentre)
            {
                centre.X += cx;
            }
            //limit the position to one and a half times the screen centre height
            if (centre.Y > this.DisplayYCentre * 1.5)
            {
                centre.Y = (int)(this.DisplayYCentre * 1.5);
            }
            return new string[2] { 
                this.PgmSet.IntegerText(centre.X), 
                this.PgmSet.IntegerText(centre.Y) };
        }
        #endregion
        /// <summary>
        /// provide a DGS support flag since this is passed around frequently
        /// </summary>
        /// <param name="useMouse"></param>
        public void SetDGSMouseUse(bool useMouse) { _DGSMouseInUse = useMouse; }
        /// <summary>
        /// Last-touch zooms focus on the last move position, centre-wheel zooms on the centre, and
        /// other types keep NextWorldPoint.
        /// </summary>
        public JaltaRa.PointW SetDGSFocusPoint(ZoomAttributes attrs)
        {
            if (attrs.ZoomType == ZoomScaleType.LastTouchPoint)
            {
                return SetDGSFocusPoint(false, true);
            }
            else if (attrs.ZoomType == ZoomScaleType.CenterPointWheel)
            {
                return SetDGSFocusPoint(true, false);
            }
            return this.NextWorldPoint;
        }
        /// <summary>
        /// The screen centre becomes both the touch point and, converted, NextWorldPoint.
        /// </summary>
        public void SetFocusPoint()
        {
            this.LastScreenTouchPoint.Copy(this.GetScreenCenterPointI());
            this.NextWorldPoint.Copy(this.ScreenToWorld(this.LastScreenTouchPoint));
        }
        /// <summary>
        /// In DGS machine mode the touch point moves to the centre and NextWorldPoint becomes the
        /// mandrel target; with the DGS mouse it is the world point at the centre; outside DGS
        /// useTouch takes the last move position, and otherwise NextWorldPoint is left as it is.
        /// </summary>
        public JaltaRa.PointW SetDGSFocusPoint(bool centerNow, bool useTouch)
        {
            if (this.DGS.active)
            {
                if (!this.IsDGSMouseInUse)
                {
                    SetFocusPoint();
                    NextWorldPoint.Copy(PanMng.MandrelTargetPoint);
                }
                else
                {
                    LastScreenTouchPoint.Copy(this.GetScreenCenterPointI());
                    this.NextWorldPoint = this.ScreenToWorld(LastScreenTouchPoint);
                }
            }
            else if (useTouch)
            {
                this.NextWorldPoint = this.ScreenToWorld(this.LastMoveScreenTouchPoint);
            }
            return this.NextWorldPoint;
        }

        /// <summary>
        /// Moves the target relative to the reference in PanMng, then refocuses on it.
        /// </summary>
        public void SetMandrelTargetPointRelative(double eastShift, double northShift, double zedShift, int xyz)
        {
            this.PanMng.SetMandrelTargetPointRelative(
            eastShift,
            northShift,
            zedShift,
            false,
            false,
            false,
            DGS.absoluteTicks,
            xyz);
            this.SetDGSFocusPoint(true, false);
        }
        #region dgs and cut controls etc...
        public void SetToolsOptions(SpecialNameManager NameMng)
        {
            this.SetToolsOptions(NameMng, false);
        }
        /// <summary>
        /// Missing or unparseable smoothing values fall back to 0.5 and 1.
        /// </summary>
        public void SetToolsOptions(SpecialNameManager NameMng, bool plot)
        {
            if (!double.TryParse(NameMng.GetNameString("Display.Smoothing.Factor"), out this.SmoothingFactor))
                this.SmoothingFactor = 0.5;
            if (!double.TryParse(NameMng.GetNameString("Display.Smoothing.Minimum.Width"), out this.MinimumWidthSmoothLines))
                this.MinimumWidthSmoothLines = 1;

            // With plot true nothing else is read.
            if (plot) return;

            // get configured options if they are there.
            string setting = NameMng.GetNameString("DGS.General.Settings");
            if (!string.IsNullOrEmpty(setting))
                if (setting != "DGS.General.Settings")
                    this.DGS = CommonSettings.DGSGeneralSettings.GetDGSSettings(setting);

            // Each settings object is replaced only when the lookup returns something other than
            // empty or the name itself; the DGS general settings before this are handled the same
            // way.
            setting = NameMng.GetNameString("DGS.Lathe.Settings");
            if (!string.IsNullOrEmpty(setting))
                if (setting != "DGS.Lathe.Settings")
                    this.DGSLathe = CommonSettings.SELDAVEXLatheSettings.GetSELDAVEXSettings(setting);

            DGS.active = false;
            // minimum requirements for DGS Operation.
            this.ConsoleAvailable = this.DGS.active;
            if (this.DGS.active)
            {
                this.FullScreen = true;

                this.Comm = CommonSettings.CommPortSettings.GetCommPortSettings(NameMng.GetNameString("DGS.Port.Settings"));
                this.DGSDisplay = CommonSettings.DGSDisplaySettings.GetDGSSettings(NameMng.GetNameString("DGS.Display.Settings"));

                this.PanMng.SetSteps(DGS.tickStepX, DGS.tickStepY, DGS.tickStepZ, DGS.IsDGSLathe);
            }

            // Every non-plot call refreshes the crosshair size from the view settings.
            this.CrossHairInPixels = PgmSet.GetViewSettings.CrossHairSize;
        }
        #endregion

        /// <summary>
        /// A new point built from ConsoleScale, or (1, 1) when scaling is not applied.
        /// </summary>
        public JaltaRa.PointD GetConsoleScale(bool applyScale)
        {
            return applyScale ? new JaltaRa.PointD(ConsoleScale) : new JaltaRa.PointD(1, 1);
        }
        public JaltaRa.PointD ConsoleScale = new JaltaRa.PointD(1, 1);
        /// <summary>
        /// call this on form size change
        /// </summary>
        /// <param name="primaryScreenSize"></param>
        public void SetConsoleScale(Base.Drawing.Size primaryScreenSize)
        {
            // The ratio of screen size to the DGS console base size: 1920 on a base of 1280 gives
            // 1.5. Without a base X value the scale stays (1, 1).
            ConsoleSize.Copy(primaryScreenSize.Width, primaryScreenSize.Height);
            ConsoleScale.Copy(1, 1);
            if (DGS.consoleBaseScaleX != 0)
            {
                ConsoleScale.X = (double)primaryScreenSize.Width / (double)DGS.consoleBaseScaleX;
                ConsoleScale.Y = (double)primaryScreenSize.Height / (double)DGS.consoleBaseScaleY;
            }
        }

        public string PanMethod = "raster";

        /// <summary>
        /// In DGS machine mode, reports whether the mandrel target lies within 1 pixel of the
        /// display centre on both axes (difference under 2); an invalid screen coordinate, or mouse
        /// mode, counts as centred.
        /// </summary>
        public bool CheckConsoleCentrePoint()
        {
            if (!IsDGSMouseInUse)
            { // if it's off the screen it's valid for the x line gen problem with pan and step.
                JaltaRa.PointI zeroinscreencoords = WorldToScreen(this.PanMng.MandrelTargetPoint);
                if (JaltaRa.SurveyMaths.IsValidCoord(zeroinscreencoords.X, zeroinscreencoords.Y, 0))
                {
                    return (System.Math.Abs(this.DisplayXCentre - zeroinscreencoords.X) < 2
                     && System.Math.Abs(this.DisplayYCentre - zeroinscreencoords.Y) < 2);
                }
            }
            return true;
        }
        
        /// <summary>
        /// Traverses the same distance along the old and new bearings from the point and compares
        /// the two end points on screen; they must be no more than
        /// ORTHO_SNAP_SCREEN_POINT_TOLERANCE * 2 * factor pixels apart, so longer lines tolerate
        /// smaller bearing differences.
        /// </summary>
        public bool IsSnapInRange(JaltaRa.PointD lineStartAndEndPoint, double brg, double newbrg, double dst, double factor)
        {
            JaltaRa.PointD basePoint = new JaltaRa.PointD(lineStartAndEndPoint);
            JaltaRa.PointD moveToPoint = new JaltaRa.PointD(lineStartAndEndPoint);

            JaltaRa.SurveyMaths.traverse(brg, dst, basePoint);
            JaltaRa.SurveyMaths.traverse(newbrg, dst, moveToPoint);

            if (JaltaRa.SurveyMaths.distance(WorldToScreen(basePoint), WorldToScreen(moveToPoint))
                > (CommonSettings.CSconstants.ORTHO_SNAP_SCREEN_POINT_TOLERANCE * (factor * 2)))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// snap to the first point inside the snap rectangle
        /// </summary>
        /// <param name="mcd"></param>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <param name="visible"></param>
        /// <returns></returns>
        public uint SnapToMCPoint(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, bool visible)
        {
            // Returns the first qualifying point, in the dictionary's enumeration order, whose
            // screen position lies in snaprect, copying its coordinates into lastPoint; 0 means
            // none. visible true limits the search to visible points, and internal points are
            // always skipped.
            foreach(File_MCD.MCfilept pt in mcd.MCpointlist.Values)
            {
                if ((pt.visible || !visible) && !pt.InternalUseOnly)
                {
                    JaltaRa.PointI mypoint = WorldToScreen(pt.east, pt.north);
                    if(snaprect.Contains(mypoint.X, mypoint.Y))
                    {
                        lastPoint.Copy(pt.east, pt.north);
                        return pt.ptno;
                    }
                }
            }
            return 0;
        }
        public bool SnapToMidPoint(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            return SnapToMidPoint(mcd, ref lastPoint, snaprect, false);
        }
        /// <summary>
        /// Tests arc midpoints first, then line midpoints, and snaps lastPoint to the first within
        /// the line snap tolerance. Arc entries come in triples whose third point is the centre the
        /// arc is traced around; line entries come in pairs.
        /// </summary>
        public bool SnapToMidPoint(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, bool allowArcCentres)
        {
            double east = 0;
            double north = 0;
            float snaptol = GetLineSnapTolerance(snaprect);
            System.Collections.ArrayList arcCentresList = new System.Collections.ArrayList();
            System.Collections.ArrayList linePointsList = new System.Collections.ArrayList();

            mcd.GetArcPoints(arcCentresList, false);
            mcd.GetLinePoints(linePointsList);

            // get the arc segment mid point
            for (int i = 0; i < arcCentresList.Count; i += 3)
            {
                if (arcCentresList.Count > (i + 2))
                {
                    File_MCD.MCfilept latestpoint = mcd.GetFilePoint((uint)arcCentresList[i]);
                    File_MCD.MCfilept startpoint = null;
                    File_MCD.MCfilept endpoint = mcd.GetFilePoint((uint)arcCentresList[i + 2]);
                    if (latestpoint != null && endpoint != null)
                    {
                        // segmentcount 2 makes the inner loop run once at half the arc length, so
                        // the only point tested is the arc's middle.
                        double segmentcount = 2;
                        double radius = latestpoint.Distance (endpoint);
                        double legthlimit = 0;
                        // if its a full circle there is no start point
                        if ((uint)arcCentresList[i] == (uint)arcCentresList[i + 1])
                        {
                            // Equal first and second entries mean a full circle traced from
                            // bearing 0.
                            legthlimit = (JaltaRa.SurveyMaths.arc_length(radius, 0, 0) / segmentcount);
                            double currentlength = legthlimit;
                            for (int seg = 1; seg < segmentcount; seg++)
                            {
                                east = endpoint.east;
                                north = endpoint.north;
                                JaltaRa.SurveyMaths.arcSegmentPoint(
                                    currentlength, radius, 0, 0,
                                    ref east, ref north, false);
                                if (JaltaRa.SurveyMaths.distance(
                                    east, north,
                                    lastPoint.X, lastPoint.Y)
                                    < snaptol)
                                {
                                    lastPoint.Copy(east, north);
                                    return true;
                                }
                                currentlength += legthlimit;
                            }
                        }
                        else if ((startpoint = mcd.GetFilePoint((uint)arcCentresList[i + 1])) != null)//then find start
                        {
                            // Bearings of the first and start points from the centre set the arc;
                            // the loop below again tests only the halfway point.
                            double bearingLatestToCentre = 0;
                            double bearingStartToCentre = 0;
                            double brgLatestStart = 0;
                            JaltaRa.SurveyMaths.polar(latestpoint.east - endpoint.east,
                                latestpoint.north - endpoint.north, ref bearingLatestToCentre, ref brgLatestStart);
                            JaltaRa.SurveyMaths.polar(startpoint.east - endpoint.east,
                                startpoint.north - endpoint.north, ref bearingStartToCentre, ref brgLatestStart);
                            legthlimit = (JaltaRa.SurveyMaths.arc_length(brgLatestStart, bearingLatestToCentre, bearingStartToCentre) / segmentcount);
                            double currentlength = legthlimit;
                            for (int seg = 1; seg < segmentcount; seg++)
                            {
                                east = endpoint.east;
                                north = endpoint.north;
                                JaltaRa.SurveyMaths.arcSegmentPoint(
                                    currentlength, radius,
                                    bearingLatestToCentre, bearingStartToCentre,
                                    ref east, ref north, false);
                                if (JaltaRa.SurveyMaths.distance(
                                    east, north,
                                    lastPoint.X, lastPoint.Y)
                                    < snaptol)
                                {
                                    lastPoint.Copy(east, north);
                                    return true;
                                }
                                currentlength += legthlimit;
                            }
                        }
                    }
                }
            }

            //get the line segment mid point
            for (int i = 0; i < linePointsList.Count; i += 2)
            {
                // An odd trailing line entry is ignored.
                if (linePointsList.Count > (i + 1))
                {
                    File_MCD.MCfilept latestpoint = mcd.GetFilePoint((uint)linePointsList[i]);
                    File_MCD.MCfilept endpoint = mcd.GetFilePoint((uint)linePointsList[i + 1]);
                    if (latestpoint != null && endpoint != null)
                    {
                        JaltaRa.SurveyMaths.midpoint(
                            latestpoint.east, latestpoint.north,
                            endpoint.east, endpoint.north,
                            ref east, ref north);
                        if (JaltaRa.SurveyMaths.distance(east, north, lastPoint.X, lastPoint.Y) < snaptol)
                        {
                            lastPoint.Copy(east, north);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Half the snap rectangle's world width times √2/2: 20 pixels covering 2 world units gives
        /// 1, then 0.707. Widths of 0.002 world units or less keep 0.5.
        /// </summary>
        public float GetLineSnapTolerance(Base.Drawing.Rectangle snaprect)
        {
            float snaptol = 0.5f;
            float testtol = ((float)ScreenToWorldWidth(snaprect.Width)) / 2.0f;
            if (testtol > 0.002f)
            {
                snaptol = (float)System.Math.Sqrt(testtol * testtol * 2f) / 2f;
            }
            return snaptol;
        }

        /// <summary>
        /// The MCD call moves ClickPoint onto the edge and fills snaps; the returned code is passed
        /// back to the caller.
        /// </summary>
        public int SnapToLineEdges(File_MCD.MCD mcd, SnapResults snapResult, Base.Drawing.Rectangle snaprect)
        {
            JaltaRa.PointD[] snaps = new JaltaRa.PointD[3];

            // transforms and copies the point to snapto
            int snapped = mcd.IsPointOnLineOrArc(snapResult.ClickPoint.X, snapResult.ClickPoint.Y,
                ref snapResult.ClickPoint,
                GetLineSnapTolerance(snaprect),
                snapResult.LineStartPoint,
                snapResult.OrthoBearing,
                snaps);
            // Codes 1 and 3 are stored as line snaps with two points, code 2 as an arc with three.
            if (snapped == 1 || snapped == 3)
            {//1 or 3 is a line
                snapResult.AddSnap(new SnapAttribute(snaps[0], snaps[1], snapped));
            }
            else if (snapped == 2)
            {//2 is an arc
                snapResult.AddSnap(new SnapAttribute(snaps[0], snaps[1], snaps[2]));
            }
            return snapped;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <param name="startPoint"></param>
        /// <param name="orthoBrg"></param>
        /// <returns></returns>
        public int SnapToLineEdges(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, JaltaRa.PointD startPoint, double orthoBrg)
        {
            // transforms and copies the point to snapto
            return mcd.IsPointOnLineOrArc(lastPoint.X, lastPoint.Y, ref lastPoint, GetLineSnapTolerance(snaprect), startPoint, orthoBrg, null);
        }
        /// <summary>
        /// Combines line tangent bearings at lastPoint, flagged true, with one arc tangent at
        /// firstPoint, flagged false, when found; returns null when there are neither.
        /// </summary>
        public SnapAttribute[] GetLineArcTangentBearings(File_MCD.MCD mcd, JaltaRa.PointD firstPoint, JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            float snaptol = GetLineSnapTolerance(snaprect);
            float[] tgt = mcd.IsOnLineEdge(lastPoint.X, lastPoint.Y, lastPoint, snaptol, true);
            double tgt2 = 0;
            bool anytangents = mcd.IsOnArcEdge(firstPoint.X, firstPoint.Y, firstPoint, 0.001, ref tgt2, true, true, firstPoint);
            SnapAttribute[] retval = null;
            if (tgt != null)
            {
                // The array has one extra slot when an arc tangent exists, placed after all line
                // bearings.
                retval = new SnapAttribute[tgt.Length + (anytangents ? 1 : 0)];
                int i = 0;
                foreach (float bring in tgt)
                {
                    retval[i] = new SnapAttribute(tgt[i], true, DrawAreaControl.DrawToolSnapType.TangentSnap);
                    i++;
                }
                if (anytangents)
                {
                    retval[i] = new SnapAttribute((float)tgt2, false, DrawAreaControl.DrawToolSnapType.TangentSnap);
                }
            }
            else if (anytangents)
            {
                retval = new SnapAttribute[1] { new SnapAttribute((float)tgt2, false, DrawAreaControl.DrawToolSnapType.TangentSnap) };
            }
            return retval;
        }
        /// <summary>
        /// Tests the start or last point against arc edges with a 0.001 tolerance, passing
        /// firstPoint as the start in both cases.
        /// </summary>
        public bool IsOnArcEdge(File_MCD.MCD mcd, JaltaRa.PointD firstPoint, JaltaRa.PointD lastPoint, ref double tangentBrg, bool IsStartPoint)
        {
            if (IsStartPoint)
            {
                return mcd.IsOnArcEdge(firstPoint.X, firstPoint.Y, firstPoint, 0.001, ref tangentBrg, true, IsStartPoint, firstPoint);
            }
            else
            {
                return mcd.IsOnArcEdge(lastPoint.X, lastPoint.Y, lastPoint, 0.001, ref tangentBrg, true, IsStartPoint, firstPoint);
            }
        }

        /// <summary>
        ///  get all points within snaprect for the view
        /// </summary>
        /// <param name="mcd"></param>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public System.Collections.SortedList SnapToAllMCPoints(File_MCD.MCD mcd, JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, bool bitmap)
        {
            // Collects numbers of every visible, non-internal point inside snaprect, measured in
            // bitmap or screen pixels, keyed and sorted by point number; returns null when none.
            System.Collections.SortedList retval = new System.Collections.SortedList();
            foreach (File_MCD.MCfilept pt in mcd.MCpointlist.Values)
            {
                if (pt.visible && !pt.InternalUseOnly)
                {
                    JaltaRa.PointI mypoint = WorldToScreenOrBitmap(pt.east, pt.north, bitmap);
                    if (snaprect.Contains(mypoint.X, mypoint.Y))
                    {
                        if (!retval.ContainsKey(pt.ptno))
                        {
                            retval.Add(pt.ptno, true);
                        }
                    }
                }
            }
            return retval.Count > 0 ? retval : null;
        }

        /// <summary>
        /// Without a drawn grid (_CurrentGridStep 0) the click comes back unchanged.
        /// </summary>
        public JaltaRa.PointD SnapClickPointToGrid(JaltaRa.PointD clickPoint, ref DrawAreaControl.DrawToolSnapType LastSnap)
        {
            JaltaRa.PointD retpoint = new JaltaRa.PointD(clickPoint.X, clickPoint.Y);
            JaltaRa.PointD testpoint = new JaltaRa.PointD(clickPoint.X, clickPoint.Y);
            if (this._CurrentGridStep != 0)
            {
                // Each coordinate is rounded to the nearest step in thousandths: half a step is
                // added with the coordinate's sign, then integer division truncates toward zero.
                // With step 1000, 2.7 becomes 3200 then 3000, i.e. 3.0, and -2.7 becomes -3.0; the
                // grid alignment shift is added afterwards.
                int sinx = (clickPoint.X < 0 ? -1 : 1);
                int siny = (clickPoint.Y < 0 ? -1 : 1);
                double snaprange = this.GetAdjustedSnapHandleWorldWidth();
                long asmicronsx = (long)(testpoint.X * 1000);
                long asmicronsy = (long)(testpoint.Y * 1000);
                JaltaRa.PointI gridalign = this.GetGridAlignment(this._CurrentGridStep);
                //long add alignment
                asmicronsx += (this._CurrentGridStep/2 * sinx);
                // factor x grid space (in microns)
                asmicronsx = (asmicronsx / this._CurrentGridStep) * this._CurrentGridStep;
                // remultiply back to mm.
                testpoint.X = (asmicronsx + gridalign.X) / 1000.0;
                //repeat for y axis
                asmicronsy += (this._CurrentGridStep / 2 * siny);
                asmicronsy = (asmicronsy / this._CurrentGridStep) * this._CurrentGridStep;
                testpoint.Y = (asmicronsy + gridalign.Y) / 1000.0;

                // SnapGrid always takes the grid point; SnapGridRange takes each axis separately
                // only when its grid value lies within the adjusted snap width of the click, so
                // one axis may snap while the other does not.
                if (this.PgmSet.SnapGrid)
                {
                    retpoint.Copy(testpoint);
                    LastSnap = DrawAreaControl.DrawToolSnapType.GridSnap;
                }
                else if (this.PgmSet.SnapGridRange)
                {
                    double left = clickPoint.X - snaprange;
                    double right = clickPoint.X + snaprange;
                    if (testpoint.X >= left && testpoint.X <= right)
                    {
                        retpoint.X = testpoint.X;
                        LastSnap = DrawAreaControl.DrawToolSnapType.GridSnapRange;
                    }
                    left = clickPoint.Y - snaprange;
                    right = clickPoint.Y + snaprange;
                    if (testpoint.Y >= left && testpoint.Y <= right)
                    {
                        retpoint.Y = testpoint.Y;
                        LastSnap = DrawAreaControl.DrawToolSnapType.GridSnapRange;
                    }
                }
            }
            return retpoint;
        }

        /// <summary>
        /// Draws grid lines over the visible area into the bitmap, in the integer units given by
        /// MCD_MILLIMETRE_CONVERT. The spacing starts at PgmSet.GridSize, coarsens until the line
        /// count suits the screen width, and lines at multiples of spacing times MinorGridStep * 10
        /// get the major colour.
        /// </summary>
        public void DrawGrid(Base.Drawing.GraphicsObject graphics)
        {
            bool distMet;
            distMet = !this.PgmSet.DistanceMetric;
            // A grid size below 1 falls back to 10, or 254 when distMet is set.
            long gridspace = PgmSet.GridSize;
            if (gridspace < 1)
            {
                gridspace = 10;
                if (distMet)
                {
                    gridspace = 254;
                }
            }
            // Any exception while drawing is caught and discarded, so the method returns normally
            // and the paint continues.
            try
            {
                using (Base.PenManager pens = Base.Platform.GetPenManager())
                {
                    graphics.SetPens(pens);
                    pens.Set ((int)Base.MCColor.MinorGridColor, PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.MinorGridColor));
                    pens.Set((int)Base.MCColor.MajorGridColor,  PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.MajorGridColor));
                    Base.Drawing.Rectangle screenbitmaprectangle = new Base.Drawing.Rectangle(0, 0, DrawingRectangle.Width, DrawingRectangle.Height);
                    JaltaRa.PointD wl = ScreenToWorldD(screenbitmaprectangle.Location.X, screenbitmaprectangle.Location.Y);
                    JaltaRa.PointD wr = ScreenToWorldD(new JaltaRa.PointI(screenbitmaprectangle.Width, screenbitmaprectangle.Height));
                    // Visible width and height and the top-left start are converted to integers so
                    // the interval arithmetic below stays exact.
                    long horlength = (long)(System.Math.Abs(wr.X - wl.X) * (CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT));
                    long verlength = (long)(System.Math.Abs(wr.Y - wl.Y) * (CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT));
                    long startx = (long)(wl.X * (CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT));
                    long starty = (long)(wl.Y * (CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT));
                    long factor;
                    long interval = gridspace;
                    long horivdivisor = interval;
                    long divisor;
                    divisor = (horlength / horivdivisor);
                    long ydivisor = (verlength / horivdivisor);
                    if (divisor < 0) divisor *= -1;
                    if (ydivisor < 0) ydivisor *= -1;
                    //div by grid space to get intervals between gridlines in mm
                    factor = PgmSet.GetViewSettings.MinorGridStep * 10;
                    // Starts are rounded to whole intervals and moved one interval outward so
                    // lines at the edges are included.
                    startx = (startx / interval) * interval;
                    starty = (starty / interval) * interval;
                    startx -= interval;//start one before so big lines are always included
                    starty += interval;//start one before so big lines are always included
                    //reduce screen cycles for a dense grid
                    while ((divisor * factor) >= screenbitmaprectangle.Width)
                    {
                        // Example: 5000 lines at interval 10 with factor 50 on a 1000-pixel screen
                        // coarsen to 100 lines at 500, then 2 lines at 25000, where 2 * 50 < 1000
                        // ends the loop.
                        divisor /= factor;
                        ydivisor /= factor;
                        interval *= factor;
                        startx = (startx / interval) * interval;
                        starty = (starty / interval) * interval;
                        startx -= interval;//start one before so big lines are always included
                        starty += interval;//start one before so big lines are always included
                    }
                    if (distMet)
                    {
                        //quarter inch matrix
                        interval *= 254;
                        // With distMet set the interval is rescaled by 254 * 12 and divided by
                        // MCD_MILLIMETRE_CONVERT, and the starts are realigned to the new
                        // interval.
                        interval *= 12;
                        interval /= (long)(CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT);
                        long wholeintervals = (startx / interval);
                        long wholeintervalsy = (starty / interval);
                        startx = wholeintervals * interval;
                        starty = wholeintervalsy * interval;
                        startx -= interval;//start one before so big lines are always included
                        starty += interval;
                    }
                    //avoid a gap on the left hand side of the grid
                    horlength += interval * 2;
                    verlength += interval * 2;

                    // The interval actually drawn is what SnapClickPointToGrid rounds to.
                    _CurrentGridStep = (int)interval;
                    long bigcheck = interval * factor;
                    // Line counts grow by 20 percent, 100 becoming 120, to go with the two
                    // intervals added to each length.
                    divisor = (long)(divisor * 1.2);
                    ydivisor = (long)(ydivisor * 1.2);

                    // The interval containing the world centre is found on each axis, and the
                    // centre's offset from its grid line is stored in GridShiftX or GridShiftY and
                    // passed to the graphics object; GetGridAlignment adds it to the starts, so a
                    // line can pass through the centre.
                    if (PgmSet.GridAlignCentre)
                    {
                        int shift;
                        using (JaltaRa.PointI stash = GetScreenCentrePoint())
                        {
                            //in microns
                            JaltaRa.PointL diff = new JaltaRa.PointL();
                            using (JaltaRa.PointW pt = ScreenToWorld(stash))
                            {
                                diff.Copy(pt.e * CommonSettings.CSconstants.MCD_DRAWING_CONVERT,
                                    pt.n * CommonSettings.CSconstants.MCD_DRAWING_CONVERT);
                            }
                            long lower, upper;
                            upper = startx;
                            for (int pullY = 0; pullY <= divisor; pullY++)
                            {
                                lower = upper;
                                upper = startx + (pullY * interval);
                                if (diff.X >= lower && diff.X <= upper)
                                {
                                    shift = (int)(diff.X - lower);
                                    graphics.SetAlignShift(shift, true);
                                    PgmSet.GridShiftX = shift;
                                    break;
                                }
                            }
                            lower = 0;
                            upper = starty;
                            for (int pullY = 0; pullY <= ydivisor; pullY++)
                            {
                                lower = upper;
                                upper = starty - (pullY * interval);
                                if (diff.Y <= lower && diff.Y >= upper)
                                {
                                    shift = (int)(diff.Y - upper);
                                    graphics.SetAlignShift(shift, false);
                                    PgmSet.GridShiftY = shift;

                                    break;
                                }
                            }
                        }
                    }
                    JaltaRa.PointI gridalign = GetGridAlignment(interval);
                    startx += gridalign.X;
                    starty += gridalign.Y;

                    // Vertical lines are lengthened by twice ViewStart.Y and horizontal lines by
                    // twice ViewStart.X.
                    int shiftTotalPanY = ViewStart.Y * 2;
                    int shiftTotalPanX = ViewStart.X * 2;

                    // pull is a grid position in integer units, turned into world coordinates by
                    // the "mm" PointW constructor and then into bitmap pixels.
                    for (int pullY = 0; pullY <= divisor; pullY++)
                    {
                        long pull = (startx + (pullY * interval));
                        JaltaRa.PointW b = new JaltaRa.PointW(pull, starty, "mm");
                        JaltaRa.PointW e = new JaltaRa.PointW(pull, starty - verlength, "mm");
                        JaltaRa.PointI st = WorldToBitmap(b.e, b.n);
                        JaltaRa.PointI sp = WorldToBitmap(e.e, e.n);
                        graphics.DrawLine(
                            (pull / bigcheck * bigcheck == pull) ?
                            (int)Base.MCColor.MajorGridColor :
                            (int)Base.MCColor.MinorGridColor,
                            st.X, st.Y, sp.X, sp.Y + shiftTotalPanY);
                    }
                    // Horizontal lines step downward from starty by the same interval.
                    for (int pullX = 0; pullX <= ydivisor; pullX++)
                    {
                        long pull = (starty - (pullX * interval));
                        JaltaRa.PointW o = new JaltaRa.PointW(startx, pull, "mm");
                        JaltaRa.PointW e = new JaltaRa.PointW(startx + horlength, pull, "mm");
                        JaltaRa.PointI st = WorldToBitmap(o.e, o.n);
                        JaltaRa.PointI sp = WorldToBitmap(e.e, e.n);
                        graphics.DrawLine(
                            (pull / bigcheck * bigcheck == pull) ?
                            (int)Base.MCColor.MajorGridColor :
                            (int)Base.MCColor.MinorGridColor,
                            st.X, st.Y, sp.X + shiftTotalPanX, sp.Y);
                    }
                }
                graphics.SetPens(null);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Reduces each stored shift by whole intervals until it is no larger than the interval:
        /// 2500 with 1000 gives 500, while 2000 gives 1000. Negative shifts pass through unchanged.
        /// </summary>
        private JaltaRa.PointI GetGridAlignment(long currentGridInterval)
        {
            long xshift = PgmSet.GridShiftX;
            for (; xshift > currentGridInterval; xshift -= currentGridInterval) { }
            long yshift = PgmSet.GridShiftY;
            for (; yshift > currentGridInterval; yshift -= currentGridInterval) { }
            return new JaltaRa.PointI(xshift, yshift);
        }
        #region screen locations mouse movement
        /// <summary>
        /// Records the click in screen and world coordinates and empties the smoothing window, so
        /// smoothing waits for three new positions.
        /// </summary>
        public void SetLastMouseDownLeftClickPoint(Base.Drawing.Point here)
        {
            this.SetLastClickPoint(here.X, here.Y);
            //reset mouse marker technology
            Xclicks[0] = Xclicks[1] = Xclicks[2] = 0;
            Yclicks[0] = Yclicks[1] = Yclicks[2] = 0;
        }
        /// <summary>
        /// Shifts the window left and puts the new position last.
        /// </summary>
        private void MoveDownClicks(int x, int y)
        {
            Xclicks[0] = Xclicks[1];
            Xclicks[1] = Xclicks[2];
            Xclicks[2] = x;
            Yclicks[0] = Yclicks[1];
            Yclicks[1] = Yclicks[2];
            Yclicks[2] = y;
        }
        /// <summary>
        /// Reports 3 once the oldest slot holds a non-zero X, i.e. after three MoveDownClicks since
        /// the reset; an X of exactly 0 counts as empty.
        /// </summary>
        private int GetClicksCount()
        {
            if (Xclicks[0] != 0)
            {
                return 3;
            }
            return 0;
        }
        public bool IsMouseMoveAllowed()
        {
            return GetClicksCount() == 3;
        }

        public void SetLastClickPoint(JaltaRa.PointI here)
        {
            this.SetLastClickPoint(here.X, here.Y);
        }
        /// <summary>
        /// Also updates LastMouseWorldPoint, because the conversion is asked to remember its
        /// result.
        /// </summary>
        public void SetLastClickPoint(int x, int y)
        {
            this.LastClickPoint.Copy(x, y);
            this.ScreenToWorld(x, y, ref this._LastClickWorldPoint.e, ref this._LastClickWorldPoint.n, true, false);
        }

        /// <summary>
        /// Starts a new press: touch and mouse-down points are set, movement delta and press
        /// duration are cleared, and the time is stamped.
        /// </summary>
        public void SetLastMouseDownPoint(Base.Drawing.Point point)
        {
            this.LastScreenTouchPoint.Copy(point.X, point.Y);
            this.LastMouseDownPoint.Copy(point.X, point.Y);
            this.ScreenPointDelta = 0;
            if (this.MouseDeltaTicks != 0)
            {
                //delta must be initialised with a mousedown and and a mouse move to be valid
                this.MouseDeltaTicks = 0;
            }
            this.LastMouseDown = System.DateTime.Now;
        }

        public bool IsMouseMoving()
        {
            return !JaltaRa.SurveyMaths.iszero(this.ScreenPointDelta);
        }
        /// <summary>
        /// The truncated distance must exceed mouseRefreshPixels: at 96 dpi a move of 9.9 pixels
        /// does not count, 10 does.
        /// </summary>
        public bool IsMouseDownAndMoving(int x, int y)
        {
            return (int)JaltaRa.SurveyMaths.distance(LastMouseDownPoint.X, LastMouseDownPoint.Y, x, y) > this.mouseRefreshPixels;
        }
        /// <summary>
        /// Any movement of at least one whole pixel from the last touch point counts.
        /// </summary>
        public bool IsMouseMoving(int x, int y, bool cutMode)
        {
            return (int)JaltaRa.SurveyMaths.distance(
                LastScreenTouchPoint.X, LastScreenTouchPoint.Y,
                x, y) != 0;
        }
        /// <summary>
        /// Records the move position that touch focus and wheel zoom read.
        /// </summary>
        public void SetLastMouseDownMove(int x, int y)
        {
            LastMoveScreenTouchPoint.Copy(x, y);
        }

        /// <summary>
        /// true if mouse assessment say mouse up ok and if smooth wanted updates e.X and e.Y
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool SetLastMouseUpDeltaAndSmoothMouse(Base.Drawing.MouseEventArgs e)
        {
            // Pushes this position into the window; once three are present e.X and e.Y become
            // their integer average, e.g. 100, 103 and 107 give 103, and true is returned.
            SetLastMouseUpDelta();
            MoveDownClicks(e.X, e.Y);
            if (IsMouseMoveAllowed())
            {
                e.X = (Xclicks[0] + Xclicks[1] + Xclicks[2]) / 3;
                e.Y = (Yclicks[0] + Yclicks[1] + Yclicks[2]) / 3;
                return true;
            }
            return false;
        }
        /// <summary>
        /// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds since the stored tick
        /// value; a stored value of 0 leaves the duration at 0.
        /// </summary>
        public void SetLastMouseUpDelta()
        {
            this.MouseDeltaTicks = 0;
            if (this.LastScreenLeftMouseDownTicks != 0)
            {
                this.MouseDeltaTicks = (System.DateTime.Now.Ticks - this.LastScreenLeftMouseDownTicks) / 10000;
            }
            this.LastMouseUp = System.DateTime.Now;
        }
        public void SetLastMouseUpOnOpenConsoleForm(bool isMainMenuForm)
        {
            // MAIN MENU clicked from mouse DOWN
            //if main menu is selected FROM MOUSE then the corresponding console
            //menu should not traverse - leave it at 0
            //if main menu is selected RESPONSE then the onMouseUp will be the end of the
            //selection operation for the main selection menu, and it will erroneously 
            //go on to select the submenu option beneath the cursor.
            if (!isMainMenuForm && SuppressNextMouseUp)
            {
                SuppressNextMouseUp = false;
            }
            else if (isMainMenuForm && !SuppressNextMouseUp)
            {
                SuppressNextMouseUp = true;
            }
        }
        /// <summary>
        /// Stores the current tick count in LastScreenLeftMouseDownTicks, which SetLastMouseUpDelta
        /// later measures from, and clears the movement delta.
        /// </summary>
        public void SetLastMouseUp(bool suppressMouseUp)
        {
            this.SuppressNextMouseUp = suppressMouseUp;
            this.LastScreenLeftMouseDownTicks = System.DateTime.Now.Ticks;
            this.ScreenPointDelta = 0;
        }
        public bool IsNextMouseUpSuppressed()
        { return this.SuppressNextMouseUp; }
        /// <summary>
        /// Clears suppression, restarts the press timing and resets the synthesised event code.
        /// </summary>
        public void MouseReset()
        {
            SetLastMouseUp(false);
            lastMouseMoveOrUpCode = 0;
        }

        /// <summary>
        /// A zero pixel delta clears the world delta; otherwise the pixel offsets are converted to
        /// world lengths at the current scale.
        /// </summary>
        public void SetDGSWorldDeltaPoint(JaltaRa.PointI delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                this.PanMng.DGSWorldDeltaPointD.Copy(0, 0);
            }
            else
            {
                this.PanMng.SetTargetPointDelta(
                    this.ScreenToWorldWidth(delta.X),
                    this.ScreenToWorldHeight(delta.Y));
            }
        }
        /// <summary>
        /// override selection, end drawing on mouse up, and begin panning on mouse up if busy Valronia DGS
        /// mouse down to mouse up is more than a selection click, the mouse has been dragged from the
        /// screen picking operation region so let mouse up do the drawing cycle not selection cycle, see. PaintMng.IsMouseDownToUp()
        /// </summary>
        /// <returns></returns>
        public bool IsDGSMouseSliding()
        {
            // A press held longer than 300 ms counts as sliding; 0 means no measured press.
            if (MouseDeltaTicks != 0 && MouseDeltaTicks > 300)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// true if the click point is at least 1 unit away from the current mandrel reference point.
        /// </summary>
        /// <param name="clickPoint"></param>
        /// <returns></returns>
        public bool IsDGSClickAwayFromMandrel(JaltaRa.PointD clickPoint)
        {
            // A distance below 1 world unit from the mandrel target counts as on it.
            if (System.Math.Abs(clickPoint.Length(this.PanMng.MandrelTargetPoint)) < 1)
            {
                return false;
            }
            return true;
        }
        #endregion
        #endregion
        #endregion


    }
}
