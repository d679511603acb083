/*
 * Keeps the mapping between world coordinates (east, north) and the pixels of a screen, an
 * off-screen bitmap or a plot device for one drawing view, together with the pointer, pan, zoom
 * and snap state that moves that mapping. The visible world window lives in the header `head`.
 * `ScreenRatio` and `SetScreenConstants` turn it into a centre point, a pixels-per-metre factor
 * and a `scale`. Every `ScreenToWorld*`, `WorldToScreen*`, `WorldToBitmap*` and `WorldToDevice*`
 * call reads those values. Zoom, pan and extents-undo methods edit the header, rerun `ScreenRatio`
 * and push or pop copies on `_extentsStack`. Mouse, touch and console code records the last points
 * it saw, and the snap and grid code works on those points.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using Base;
using Base.Drawing;
using JaltaRa;
using File_MCD;
using CommonSettings;
using DrawTools.App;

namespace DrawTools
{
	/// <summary>
	/// Holds all per-view conversion and interaction state. `Dispose` stops and releases the manual
	/// pan timer, empties the extents history and disposes the snap manager. Most methods depend on
	/// `Initial` having created the managers and settings objects, and on a `ScreenRatio` call
	/// having set `scale`, the centres and the pixels-per-inch factors.
	/// </summary>
	public class DrawControlManager : IDisposable
	{
        /// <summary>
        /// Vertical pixel distance that `ScreenToWorldD`, `ScreenToScreen` and the snap rectangle
        /// subtract from Y when the point is not a direct touch point. `SetScreenConstants`
        /// recalculates it as `FingerOffsetMM` × pixels-per-inch / 25.4. For example, 10 mm at 96
        /// pixels per inch gives (int)37.8 = 37.
        /// </summary>
        public int FingerOffset = 0;
        /// <summary>
        /// Supplies `smine`/`smaxe`/`sminn`/`smaxn` to every conversion through
        /// `SetScreenConstants`. `ScaleDrawArea` and `SetDeviceScreen` also write those corner
        /// fields directly before rerunning the ratio.
        /// </summary>
        private File_MCD.MCheader head = new File_MCD.MCheader(true); //current extents which determine screen display
		/// <summary>
		/// Snapshot taken by `SaveLastExtents`. `GetExtentsHaveChanged` compares its screen width
		/// with the current header.
		/// </summary>
		private File_MCD.MCheader lastExtents = new File_MCD.MCheader();

		/// <summary>
		/// Set to the previous `scale` at the start of each parameterless `ScreenRatio` call.
		/// </summary>
		private double oldscale;
        private AppManager App = null;

        /// <summary>
        /// settings properties class
        /// </summary>
        public CurrentSettings PgmSet = null;

        /// <summary>
        /// current plot to dxf file data settings
        /// </summary>
        public CurrentSettingsPlot CurrentPlot = null;

		/// <summary>
		/// XML Class for Console settings
		/// </summary>
        public DGSGeneralSettings DGS = null;

        /// <summary>
        /// XML Class for Console Communication port settings
        /// </summary>
        public CommPortSettings Comm = null;

        /// <summary>
        /// XML Class for Console Display settings
        /// </summary>
        public DGSDisplaySettings DGSDisplay = null;

        /// <summary>
        /// XML Class for Lathe settings
        /// </summary>
        public DGSLatheSettings DGSLathe = null;
        
        /// <summary>
        /// SnapManager class instance
        /// </summary>
        public SnapManager SnapMng = null;

        /// <summary>
        /// pan manager class instance
        /// </summary>
        public PanManager PanMng = null;
        /// <summary>
        /// paint manager class instance
        /// </summary>
        public PaintManager PaintMng = null;

        /// <summary>
        /// touch points snap points method normal or none orths
        /// </summary>
        public TouchAttributes Touch = null;

        /// <summary>
        /// is plot process active
        /// </summary>
        public bool PlotActive = false;

        /// <summary>
        /// is plot fixed height or draw pan scaled text
        /// </summary>
        public bool FixedPlotOrDraw = false;

        /// <summary>
        /// Owning view form, handed over as a reference by `Copy` when a bitmap-only instance is
        /// built from another manager.
        /// </summary>
        private Base.Interfaces.IViewForm Owner = null;

        /// <summary>
        /// Set to -1 by the bitmap constructor, marking an instance that has no on-screen control.
        /// </summary>
        private int ParentControlID = 0;
		
		/// <summary>
		/// Built by `SetRotation`. The device conversions only use it when `rotation` is non-zero,
		/// so it can stay null while no rotation has been set.
		/// </summary>
		private Base.MatrixManager matrix = null;
		/// <summary>
		/// History of screen extents used to step back through zooms and pans.
		/// `SavePreviousExtents` pushes copies and caps the count. `RestorePreviousExtents` and
		/// `RemovePreviousExtents` pop from the top.
		/// </summary>
		private ConcurrentStack<File_MCD.MCheader> _extentsStack = null;

        /// <summary>
        /// view port polygon sides valid flag
        /// </summary>
        public bool IsViewPortPolygonValid = false;
        /// <summary>
        /// world polygon sides for view port
        /// </summary>
        public Base.Drawing.WorldPoint[] ViewPortPolygonSides = {
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0)
        };
        /// <summary>
        /// view port world width screen extents
        /// </summary>
        public double ViewPortWorldWidth = 0.0;

        /// <summary>
        /// Filled together with `ViewPortWorldWidth` by `SetPolygonSides` from the current header's
        /// screen height.
        /// </summary>
        public double ViewPortWorldHeight = 0.0;
        /// <summary>
        /// flag to force point height use centre of display flag for plot
        /// </summary>
        public bool DGSDiameterOverride = true;
        /// <summary>
        /// is color printing
        /// </summary>
        public bool UseColour = true;           //is color Printing
        /// <summary>
        /// scale for paper printing or screen converted to point cross height scale
        /// </summary>
        public float PaperScale = 1.0F;
        /// <summary>
        /// point cross height scale for paper printing or screen
        /// </summary>
        public double ScaledPointCross = (double)10;
        /// <summary>
        /// point cross hair screen display or print pixel height
        /// </summary>
        public double CrossHairInPixels = (double)10;

        // world Text Scale for draw display and board plots
        /// <summary>
        /// display text points and attributes as well as screen cross hair size percentage float of world
        /// </summary>
        public int TextScaleUp = 0;

        public bool ThumbNailView = false;

        /// <summary>
        /// out put to disk is dxf format flag
        /// </summary>
        public bool DXFOutput=false;

        /// <summary>
        /// flag set y axis to negative and thus a right handed axial set
        /// </summary>
        public bool RotateYAxis = false;

        /// <summary>
        /// full screen display flag if true take entire monitor display
        /// </summary>
        public bool FullScreen = false;

        /// <summary>
        /// identifies a valid toolbar to receive display key outputs
        /// </summary>
        public bool ConsoleAvailable = false;

        public bool StartMoveMenu = false;

        /// <summary>
        /// id of last change that affects display world coordinates
        /// </summary>
        public long LastViewID = 1;
        /// <summary>
        /// world width of current device screen
        /// </summary>
        public double WorldViewPortWidth = 0;

        /// <summary>
        /// display rectangle bitmap coordinates only not adjusted for pan
        /// </summary>
        public Base.Drawing.Rectangle BitmapRectangle =  new Base.Drawing.Rectangle(0,0,0,0);

        /// <summary>
        /// display rectangle screen coordinates only not adjusted for pan
        /// </summary>
        public Base.Drawing.Rectangle DrawingRectangle = new Base.Drawing.Rectangle(0,0,0,0);

        /// <summary>
        /// Plot output rectangle stored by `SetDeviceScreen`. `ScreenDeviceRatio` makes its centre
        /// the device origin (`xshiftDevice`, `yshiftDevice`). Several getters return it instead of
        /// the screen rectangle while `PlotActive` is true.
        /// </summary>
        public Base.Drawing.RectangleF DeviceRect = new Base.Drawing.RectangleF();

        /// <summary>
        /// World metres shown per metre of physical display, so larger values mean a wider world
        /// view. For example, a scale of 200 shows 200 m of world across each metre of screen.
        /// Every conversion multiplies or divides by it. `GetScale` reports it divided by 1.1.
        /// </summary>
        private double scale = (double)1.0;
        /// <summary>
        /// Set by `SetZoom` as the inverse of the larger world-per-pixel ratio. `SaveLastExtents`
        /// copies it into `lastZoom` so `GetExtentsHaveChanged` can compare the two.
        /// </summary>
        private double zoom;
        private double lastZoom;

        /// <summary>
        /// grey scale display flag
        /// </summary>
        public bool UseGreyScale = false;

        /// <summary>
        /// draw extra wide display flag
        /// </summary>
        public bool DrawExtraWide = false;        //big screen
        /// <summary>
        /// include selected flag pass through to listing functions so not to include entitys already selected aka highlighted.
        /// </summary>
        public bool IncludeSelected = false;

		/// <summary>
		/// bitmap to printer convert to pixels
		/// </summary>
		public double pixelsPerInchX,pixelsPerInchY; //bitmap to printer convert to pixels
		
		/// <summary>
		/// Pixels per metre of display, computed as pixels per inch × 39.3700787402 inches per
		/// metre. At 96 pixels per inch this is about 3779.5. These factors are divisors in the
		/// screen-to-world conversions, so they must be set before any conversion runs.
		/// </summary>
		private double convertToMetresX, convertToMetresY;

		/// <summary>
		/// World coordinate of the centre of `head`'s screen extents. `SetScreenConstants`
		/// refreshes it, and it is the origin every conversion measures offsets from.
		/// </summary>
		private double screenMiddleEast, screenMiddleNorth;
		
		//ref point properties
		/// <summary>
		/// display x centre pixel screen width / 2
		/// </summary>
		public int DisplayXCentre;
		/// <summary>
		/// display y centre pixel screen Height / 2
		/// </summary>
		public int DisplayYCentre;

		/// <summary>
		/// screen size pixels of display rectangle in use
		/// </summary>
		public Size DisplayDeviceSize = new Size(0,0);

        /// <summary>
        /// when was the button last pressed
        /// </summary>
        public DateTime LastMouseDown = DateTime.MinValue;
        
        /// <summary>
        /// when was the button released
        /// </summary>
        public DateTime LastMouseUp = DateTime.MinValue;

        /// <summary>
        /// Device-space origin for plot conversions. `ScreenDeviceRatio` sets it to the centre of
        /// `DeviceRect`, and `SetDeviceScreenShift` then adds offsets to it.
        /// </summary>
        private double xshiftDevice, yshiftDevice;
		/// <summary>
		/// Rotation passed to `SetRotation`. A value of zero makes the device conversions skip the
		/// matrix.
		/// </summary>
		private double rotation;
		
		/// <summary>
		/// Bitmap-space centre, computed as `ViewStart` plus half the bitmap size in
		/// `SetScreenConstants`. The bitmap branches of the world-to-pixel conversions use it
		/// instead of `DisplayXCentre`/`DisplayYCentre`.
		/// </summary>
		private int bitmapXshift, bitmapYshift;

        /// <summary>
        /// Stored with `ViewStart` already added by `SetLastConsoleButtonRectangle`. A width of 1
        /// or less counts as "no rectangle" in `IsPointInLastConsoleButtonRectangle`.
        /// </summary>
        private Base.Drawing.Rectangle lastConsoleButtonRectangle = new Base.Drawing.Rectangle();

        /// <summary>
        /// Records the last code handed to a `MouseEventArgs` built here: 0 for the last click or
        /// touch point, 1 for the display centre.
        /// </summary>
        private int lastMouseMoveOrUpCode = 0;

        /// <summary>
        /// last console mouse down point
        /// </summary>
        public PointI LastMouseDownPoint { 
			get { return _LastMouseDownPoint;}
			set { _LastMouseDownPoint = value;}
		}
        /// <summary>
        /// Touch Screen last point touched
        /// </summary>
        public PointI LastScreenTouchPoint  //set on touch and click
        { 
			get { return _LastScreenTouchPoint;}
			set { _LastScreenTouchPoint = value;}
		}
        /// <summary>
        /// Screen last mouse or Mandrel click
        /// </summary>
        public PointI LastClickPoint  
        { 
			get { return _LastClickPoint;}
			set { _LastClickPoint = value;}
		}
        /// <summary>
        /// World last pop or mandrel click
        /// </summary>
        public PointW LastClickWorldPoint
        {
            get { return _LastClickWorldPoint; }
            set { _LastClickWorldPoint = value; }
        }
        /// <summary>
        /// mouse down count system ticks
        /// </summary>
        public long LastScreenLeftMouseDownTicks {
			get { return _lastScreenLeftMouseDownTicks;}
			set { _lastScreenLeftMouseDownTicks = value;}
		}
		/// <summary>
		/// Holds `DateTime` ticks (100 ns units) written by `SetLastMouseUp`. Zero means no time
		/// has been recorded, and `SetLastMouseUpDelta` then leaves the delta at zero.
		/// </summary>
		private long _lastScreenLeftMouseDownTicks = 0;
        /// <summary>
        /// the up down ticks count diference between last mouse down and considered mouse up in milliseconds
        /// </summary>
        public long MouseDeltaTicks {
			get { return _MouseDeltaTicks;}
			set { _MouseDeltaTicks = value;}
		}
		/// <summary>
		/// Milliseconds between the stored tick count and the last mouse up, from
		/// `SetLastMouseUpDelta`. `IsDGSMouseSliding` treats more than 300 as sliding.
		/// </summary>
		private long _MouseDeltaTicks = 0;
        /// <summary>
        /// movement of touch screen from points touched from mouse down to mouse point down
        /// </summary>
        public double ScaledShiftWorld {
			// Converts the shift to world units with `ScreenToWorldWidth`. With the shift of 1
			// pixel, scale 200 and 96 pixels per inch, the result is 1 / 3779.5 × 200 ≈ 0.053
			// world units.
			get { return ScreenToWorldWidth(_scaledShift);}
		}
        /// <summary>
        /// device or screen moved 
        /// </summary>
        public int ScaledShiftScreen {
			get { return _scaledShift;}
		}
		/// <summary>
		/// Starts at 1 and is reset to 1 by the bitmap constructor.
		/// </summary>
		private int _scaledShift = 1;

        /// <summary>
        /// last move screen touch point
        /// </summary>
        public PointI LastMoveScreenTouchPoint {  //set on touch and click
			get { return _LastMoveScreenTouchPoint;}
			set { _LastMoveScreenTouchPoint = value;}
		}
        /// <summary>
        /// diference between last mouse point and supposed point
        /// doubles
        /// </summary>
        public double ScreenPointDelta {
			get { return _ScreenPointDelta;}
			set { _ScreenPointDelta = value;}
		}
        private double _ScreenPointDelta = 0;
        /// <summary>
        /// last screen point before move
        /// </summary>
        public PointI NextScreenPoint {
			get { return _NextScreenPoint;}
			set { _NextScreenPoint = value;}
		}
        /// <summary>
        /// Last point in World Coordinates before move
        /// </summary>
        public PointW LastPointWorld {
			get { return _LastPointWorld;}
			set { _LastPointWorld = value;}
		}
        /// <summary>
        /// Last point in World coordinates after move
        /// </summary>
        public PointW NextWorldPoint {
			get { return _NextWorldPoint;}
			set { _NextWorldPoint = value;}
		}
        /// <summary>
        /// current mouse point stored as is from Screen point
        /// doubles East North and height
        /// </summary>
        public PointW LastMouseWorldPoint {  //mouse position display
			get { return _LastMouseWorldPoint;}
			set { _LastMouseWorldPoint = value;}
		}

		/// <summary>
		/// Grid spacing in the integer (thousandths) units of `SnapClickPointToGrid`, written by
		/// `DrawGrid` after it coarsens the grid. It stays 0 until a grid has been drawn, and while
		/// it is 0, snapping returns the click point unchanged.
		/// </summary>
		private int _CurrentGridStep = 0;
        /// <summary>
        /// last mouse downs height
        /// </summary>
        public double LastMouseWorldPointZ
        {
            get { return _LastMouseWorldPointZ; }
            set { _LastMouseWorldPointZ = value; }
        }
        /// <summary>
        /// Starts at a fixed non-zero value. `GetLastWorldDisplayCoordinate` and
        /// `GetLastWorldDisplayZCoordinate` return it as the height whenever the console mandrel is
        /// not the source.
        /// </summary>
        private double _LastMouseWorldPointZ = 45.23;

        public bool IsDGSMouseInUse
        {
            // True only when DGS settings exist, are active and mouse use has been switched on
            // with `SetDGSMouseUse`. Otherwise coordinate readouts come from the mandrel position
            // in `PanMng`.
            get { return DGS != null && DGS.active && _DGSMouseInUse; }
        }

        public bool IsDGSDrawWorldRotationActive
        {
            // `StartRotation` and `EndRotation` apply the world rotation only while this is true,
            // meaning DGS is active and a non-zero angle was set by `SetWorldRotation`.
            get { return IsDGS && !SurveyMaths.iszero(_DGSWorldRotationDegrees); }
        }

        public bool IsDGS
        {
            get { return DGS != null && DGS.active; }
        }

        public bool IsDGSExtraWideDraw
        {
            get { return IsDGS && DrawExtraWide; }
        }

        public bool IsDGSMeltaDexOnly
        {
            // True when DGS is active and its product string differs from the one fixed literal
            // compared here.
            get { return IsDGS && DGS.Product != "mctouch"; }
        }

        public string Product
        {
            get
            {
                // Falls back to a fixed product string only while `DGS` is null, which can happen
                // before `Initial` has created the settings.
                if (DGS == null)
                    return "valronia";
                return DGS.Product;
            }
        }

        public bool IsDGSAnnotationInUse
        {
            // Reads `DGS.active` directly, so `DGS` must be non-null. The setter stores the flag
            // whether or not DGS is active.
            get { return DGS.active && _DGSAnnotationInUse; }
            set { _DGSAnnotationInUse = value; }
        }

        public bool IsSmoothingOk
        {
            // Smoothing is allowed for any plot, or when the view is wider in world units than
            // `MinimumWidthSmoothLines`. For example, a width of 0.8 with the default minimum of
            // 1.0 gives false on screen.
            get { return PlotActive || ViewPortWorldWidth > MinimumWidthSmoothLines; }
        }

        /// <summary>
        /// smoothing factor of displayed lines
        /// </summary>
        public double SmoothingFactor;

        /// <summary>
        /// rectangle position as device pixels on the bitmaps
        /// </summary>
        public Base.Drawing.Point ViewStart = new Base.Drawing.Point(0,0);
        
        /// <summary>
        /// Size of the bitmap behind the view, set by `SetViewStartPosition`. `SetScreenConstants`
        /// uses half of it to place `bitmapXshift` and `bitmapYshift`.
        /// </summary>
        private Size bitmapSize = new Size(0,0);
		
		/// <summary>
		/// pan timer that operates when pan by touch screen in use 
		/// </summary>
		public TimerObject PanTimerManual = Base.Platform.GetTimerObject();
		
		/// <summary>
		/// The pan start.
		/// </summary>
		public Base.Drawing.Point PanPoint = new Base.Drawing.Point();

		/// <summary>
		/// World position of the mandrel target when a pan began. `PanControlAbsoluteStep` measures
		/// the pan from it, and `PanResetDGS`, `PanStartWorld` and forced `PanEnd` reset it to the
		/// current target.
		/// </summary>
		public JaltaRa.PointD panStartWorld = new JaltaRa.PointD(); //start pan point Camera movement world coordinates

        /// <summary>
        /// The pan start.
        /// </summary>
        public PointI panStart = new PointI(); //start pan point Camera movement

        /// <summary>
        /// Pixel position of the previous pan step. `PanControl` converts it to world units on each
        /// move and then overwrites it, and `PanEnd` measures the whole pan from `panStart` to this
        /// point.
        /// </summary>
        private PointI LastPanPoint = new PointI();
		
		/// <summary>
		///  pan start and end points used
		/// </summary>
		public PointI panPreviousStart = new PointI();
		/// <summary>
		/// Set outside this code from the toolbar event handling.
		/// </summary>
		public bool PanningByToolMouse = false; //returned from toolbar event control to allow movement
		/// <summary>
		/// Kept true through `PanStart` when it was already set. `PanEnd` clears it only when DGS
		/// is off or the end is forced.
		/// </summary>
		public bool PanningByMouse=false;
		/// <summary>
		/// Toggled by `SetLastMouseUpOnOpenConsoleForm` and set by `SetLastMouseUp`.
		/// `IsNextMouseUpSuppressed` reports it.
		/// </summary>
		public bool SuppressNextMouseUp = false;
		/// <summary>
		/// Set by `PanStart` for a shift pan, which also starts `PanTimerManual`. `PanEnd` clears
		/// it.
		/// </summary>
		public bool ShiftPanning = false;

        /// <summary>
        /// Ratio of the primary screen size to the console base size, from `SetConsoleScale`.
        /// `GetLastScreenTouchAdjustedForConsoleAndScale` divides touch coordinates by it.
        /// </summary>
        public JaltaRa.PointD ConsoleScale = new JaltaRa.PointD(1.0,1.0);

		public bool StopDrawing = false;
       
        /// <summary>
        /// Pan method in use 
        /// </summary>
        public string PanMethod = "raster";

        /// <summary>
        /// Pixel equivalent of the last world pan shift from `SetPanExpectedPosition`. A zero value
        /// tells the caller no pan is required.
        /// </summary>
        public JaltaRa.PointI DistancePannedScreen = new JaltaRa.PointI();

        /// <summary>
        /// Distance in pixels a pointer must move from the mouse-down point before
        /// `IsMouseDownAndMoving` reports movement. `SetRectangleScreenRatio` sets it to
        /// pixels-per-inch / 10, for example 9 at 96.
        /// </summary>
        public int mouseRefreshPixels = 1;       //imeadiate mouse down to move distance diference
        /// <summary>
        /// Seeded from the clock ticks (plus 2000, cast to int). `GetDGSKeyboardLocation` uses it
        /// to vary the horizontal keyboard position.
        /// </summary>
        private System.Random shuffle1 = new System.Random((int)System.DateTime.Now.Ticks + 2000);

        /// <summary>
        /// console size scaled
        /// </summary>
        public Size ConsoleSize = new Size(0, 0);

        /// <summary>
        /// While true, the world-to-screen conversions pass their inputs through as pixels
        /// (optionally flipped in Y) instead of applying the world transform.
        /// </summary>
        public bool DrawConsoleNow = false;

        public bool DrawConsoleTopLayerNow = true;

        public bool ContoursSmoothedDisplay = true;

        /// <summary>
        /// Default threshold used by `IsSmoothingOk`. `SetToolsOptions` replaces it from the name
        /// manager, or resets it to 1.0 when that text does not parse.
        /// </summary>
        public double MinimumWidthSmoothLines = 1.0;

        /// <summary>
        /// -1000 is a sentinel meaning the sleep timer was never started. `GetSleepStart` replaces
        /// it with the timer value × 100 the first time, or whenever forced.
        /// </summary>
        private int SleepCntrStart = -1000;
        /// <summary>
        /// Countdown decremented by each `IsSleeping` call. When it drops below zero, it is
        /// reloaded and the mouse-down position is compared with the last snapshot.
        /// </summary>
        private int SleepCntr = 5000;
        /// <summary>
        /// Mouse-down position captured at the last sleep check. If the current mouse-down point
        /// still equals it when the countdown expires, `IsSleeping` reports true.
        /// </summary>
        private PointI _LastMouseDownSleepPoint = new PointI();
        private PointI _LastMouseDownPoint = new PointI();
        private PointI _LastScreenTouchPoint = new PointI();
        private PointI _LastClickPoint = new PointI();
        private PointW _LastClickWorldPoint = new PointW();
		private PointI _LastMoveScreenTouchPoint = new PointI();
		private PointI _NextScreenPoint = new PointI();
		private PointW _LastPointWorld = new PointW();
		private PointW _NextWorldPoint = new PointW();
		private PointW _LastMouseWorldPoint = new PointW();

		/// <summary>
		/// Last three X positions fed in by `MoveDownClicks`, with the oldest at index 0.
		/// `SetLastMouseUpDeltaAndSmoothMouse` averages them, and `SetLastMouseDownLeftClickPoint`
		/// zeroes them.
		/// </summary>
		private int[] Xclicks = new int[3];
		private int[] Yclicks = new int[3];
		
        private bool _DGSMouseInUse = false;
        /// <summary>
        /// World rotation angle set by `SetWorldRotation` and zeroed by `ClearRotation`.
        /// `StartRotation` passes it to the graphics object with the screen-centre world point as
        /// pivot.
        /// </summary>
        private float _DGSWorldRotationDegrees = 0f;
        private bool _DGSAnnotationInUse = false;

        /// <remarks>
        /// Creates new instance Dispose to tidy up
        /// </remarks>
        public DrawControlManager(AppManager Appin, Base.Interfaces.IViewForm own, SpecialNameManager nameMng)
		{
            // `Initial` must run before `SetToolsOptions`, because that method reads `PgmSet` and
            // may call `PanMng`, both created in `Initial`.
            App = Appin;
            Owner = own;
            ParentControlID = Appin.ParentID;
			Initial(Appin);
            SetToolsOptions(nameMng, true);
		}
        /// <summary>
        /// Without a name manager, `SetToolsOptions` is not called. `SmoothingFactor` then stays 0
        /// and `MinimumWidthSmoothLines` keeps its initial 1.0.
        /// </summary>
        public DrawControlManager(AppManager Appin, Base.Interfaces.IViewForm own)
		{
			App = Appin;
            Owner = own;
            ParentControlID = Appin.ParentID;
            Initial(Appin);
        }
        /// <summary>
        /// Builds a non-displaying manager that draws into the given bitmap with the given extents,
        /// taking the program settings, owner, text scale and scale from another manager. The field
        /// resets below repeat the declarations' initial values. After that, `Initial` creates
        /// fresh managers, `Copy` overrides four fields from the source, and the bitmap's size and
        /// resolution define the drawing rectangle.
        /// </summary>
        public DrawControlManager(DrawControlManager from, Object bitmapObject, File_MCD.MCheader headIn)
        {
            DGSDiameterOverride = true;
            ViewPortPolygonSides = new Base.Drawing.WorldPoint[]{
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0),
            new Base.Drawing.WorldPoint(0.0,0.0)
        };
        UseColour = true;
        PaperScale = 1.0F;
        ScaledPointCross = (double)10;
        CrossHairInPixels = (double)10;
        LastViewID = 1;
        scale = (double)1.0;
        head = new File_MCD.MCheader(true);
        lastExtents = new File_MCD.MCheader();
        DistancePannedScreen = new JaltaRa.PointI();
        mouseRefreshPixels = 1;
        Xclicks = new int[3];
        Yclicks = new int[3];
            DateTime now = System.DateTime.Now;
        shuffle1 = new System.Random((int)now.Ticks + 2000);
        SleepCntrStart = -1000;
        SleepCntr = 5000;
        _LastMouseDownSleepPoint = new PointI();
        _LastMouseDownPoint = new PointI();
        _LastScreenTouchPoint = new PointI();
        _LastClickPoint = new PointI();
        _LastClickWorldPoint = new PointW();
        _LastMoveScreenTouchPoint = new PointI();
        _NextScreenPoint = new PointI();
        _LastPointWorld = new PointW();
        _NextWorldPoint = new PointW();
        _LastMouseWorldPoint = new PointW();
        _LastMouseWorldPointZ = 45.23;
        LastPanPoint = new PointI();
        _scaledShift = 1;
        PanTimerManual = Base.Platform.GetTimerObject();
        panStartWorld = new  JaltaRa.PointD();
        panStart = new PointI();
        panPreviousStart = new PointI();
        ConsoleScale = new JaltaRa.PointD(1.0,1.0);
        PanMethod = "raster";
        DrawConsoleTopLayerNow = true;
        ContoursSmoothedDisplay = true;
        MinimumWidthSmoothLines = 1.0;
            // `App` must be assigned before `Initial` and `Copy`: later calls such as
            // `SetScreenConstants` read `App.FingerOffsetMM` and `App.IsHighRes`.
            App = from.App;
            Initial(App);
            Copy(from);  //new objects
            // A value of -1 marks this instance as having no graphic container.
            ParentControlID = -1;  //dummy no graphic containing object, not displaying.
            //create a pretend drawarea object
            
                Base.Images.BitmapObject bmp = null;
                // Accepts a ready `BitmapObject` or converts any other object through
                // `ImageTools`. A null `bmp` would fail at the size read below.
                if (bitmapObject is Base.Images.BitmapObject)
                    bmp = (Base.Images.BitmapObject)bitmapObject;
                else
                    bmp = ImageTools.GetBitmapObject(bitmapObject); //bitmap object

                Size size = new Size(bmp.Width,bmp.Height);
                DisplayDeviceSize.Copy(size.Width, size.Height);
                // Sets `ViewStart` to zero and the bitmap size first, because `SetRectangle` and
                // `SetScreenConstants` add `ViewStart` into the display centres.
                SetViewStartPosition(size);
                // For a fresh instance the stored pixels-per-inch is 0 and the rectangle is empty,
                // so the change test inside passes, stores the bitmap resolution and computes the
                // ratio. It then sets the point-cross size from the resolution.
                SetRectangleScreenRatio(headIn,
                    new Base.Drawing.Rectangle(0,0, bmp.Width, bmp.Height),bmp.HorizontalResolution, bmp.VerticalResolution);
                // Recomputes the ratio unconditionally, so `scale` and centres reflect `headIn`
                // even if the previous call found nothing changed.
                ScreenRatio(headIn);
                // Builds the inflated world polygon from the extents just applied.
                SetPolygonSides();
        }
        #region initial

        /// <summary>
        /// Creates the paint, pan and snap managers, a new empty extents stack and default DGS,
        /// lathe, display and port settings. The manual pan timer gets a 50 interval and is left
        /// stopped until a shift pan starts it. Calling this again replaces all these objects,
        /// discarding any saved extents.
        /// </summary>
        public void Initial(AppManager Appin)
        {
            PaintMng = new PaintManager(Appin.IsDGSMeltaDexOnly);
            PanMng = new PanManager();;
			SnapMng = new SnapManager(Appin.PgmSet);
            PgmSet = Appin.PgmSet;
			_extentsStack = new ConcurrentStack<File_MCD.MCheader>();

            // The timer object is created by the field initializer, so it exists before this call.
            PanTimerManual.SetInterval(50);
            PanTimerManual.Stop();

            DGS = new DGSGeneralSettings();
            DGSLathe = new DGSLatheSettings();
            DGSDisplay = new DGSDisplaySettings();
            CheckDGSMachineType();
            Comm = new CommPortSettings();
            
            Touch = new TouchAttributes();
        }
        /// <summary>
        /// Returns whether any paint pause was active and then restarts the sleep countdown with a
        /// freshly read start value.
        /// </summary>
        public bool StopSleeping()
        {
            bool active = PaintMng.IsAnyPauseActive;
            SleepCntr = GetSleepStart(true);
            return active;
        }

        /// <summary>
        /// Going to sleep reuses the existing start value, while waking forces a fresh one. Both
        /// pause flags follow `sleepNow`, so sleeping also suspends view refresh.
        /// </summary>
        public void SetSleeping(bool sleepNow) {
            SleepCntr = GetSleepStart(!sleepNow);
            PaintMng.IsSleepingPause = sleepNow;
            PaintMng.SuspendViewRefresh = sleepNow;
        }
        
        /// <summary>
        /// Start Sleeping Timer
        /// </summary>
        public int GetSleepStart() {
            return GetSleepStart(false);
        }

        /// <summary>
        /// Sleeping Timer force start
        /// </summary>
        public int GetSleepStart(bool force)
        {
            // Uses the non-short-circuit `|`, so both operands are evaluated. The start value is
            // the generic one-second timer reading × 100; for example, a reading of 3 gives 300
            // `IsSleeping` calls before a check.
            if (SleepCntrStart == -1000 | force)
            {
                SleepCntrStart = App.GetTimer(CommonSettings.CSconstants.TickTimerType.Generic_1_secs) * 100;
            }
                
            return SleepCntrStart;
        }

        /// <summary>
        /// are we asleep
        /// </summary>
        public bool IsSleeping()
        {
            // Before the countdown has ever been started, the manager reports sleeping unless a
            // loading pause is active.
            if (SleepCntrStart == -1000)
            {
                if (PaintMng.IsLoadingPause)
                    return false;                     // if never started and we are sleeping then we are not awake.
                else
                    return true;
            }
            // Counting only happens when the DGS product flag from `App` is set and refresh is not
            // suspended. In every other case the method reports awake.
            if (App.IsDGSMeltaDexOnly && !PaintMng.SuspendViewRefresh)
            {
                if (SleepCntr < 0)
                {
                    //every n seconds
                    SleepCntr = GetSleepStart();
                    // An unchanged mouse-down point over a whole countdown means no input, so the
                    // manager reports sleeping. Any change updates the snapshot and keeps it awake
                    // for another period.
                    if (_LastMouseDownPoint.X - _LastMouseDownSleepPoint.X == 0 &&
                        _LastMouseDownPoint.Y - _LastMouseDownSleepPoint.Y == 0)
                        return true;
                    _LastMouseDownSleepPoint.X = _LastMouseDownPoint.X;
                    _LastMouseDownSleepPoint.Y = _LastMouseDownPoint.Y;
                }
                SleepCntr--;
                return false;

            }
            return false;
        }
        /// <summary>
        /// possibly redundant
        /// </summary>
        public bool CheckDGSMachineType()
        {
           // Always returns false. `Initial` calls it but ignores the result.
           return false;
        }

        #endregion initial

        #region destructor

        /// <summary>
        /// tidy up instance destroy
        /// </summary>
        public void Dispose()
        {
			// Empties the stack before the null check further down, so `_extentsStack` must still
			// exist when `Dispose` is called.
			ClearExtentsStack();
			if(PanTimerManual!=null)
			{
				PanTimerManual.Stop();
				PanTimerManual.Dispose();
				PanTimerManual = null;
			}
			if(_extentsStack!=null)
			{
				_extentsStack.Clear();
				_extentsStack = null;
			}
			if(SnapMng!=null)
			{
				SnapMng.Dispose();
				SnapMng = null;
			}
            Touch = null;
        }
        #endregion destructor

        #region methods
        /// <summary>
        /// flat copy instance to separate instance of SettingID control class
        /// </summary>
        public void Copy(DrawControlManager data)
        {
            // Copies only the settings reference, owner, text scale and scale. Every other field
            // keeps this instance's own value.
            PgmSet = data.PgmSet;
            Owner = data.Owner;
            TextScaleUp = data.TextScaleUp;
            scale = data.scale;
        }

        public AppManager GetApp()
        {
            return App;
        }

        public void SetWorldRotation(float degrees)
        {
            // A non-zero angle activates `IsDGSDrawWorldRotationActive` while DGS is active.
            _DGSWorldRotationDegrees = degrees;
        }

        public PointD GetRotatedWorldPoint(PointD data)
        {
            // When the app's cut rotation is zero, the input point is returned untouched.
            // Otherwise a `RotationManager` rotates it about the world point at the screen centre.
            if (SurveyMaths.iszero(App.CutRotationDegrees))
                return data; //default no rotation specified.
            RotationManager rot = new RotationManager();
            rot.Set(screenMiddleEast, screenMiddleNorth, App.CutRotationDegrees,true);
            rot.RotateWorldCoordinates(ref data.X, ref data.Y);
            return data;
        }
        public PointI GetRotatedScreenPoint(PointI data)
        {
            // Same rotation as `GetRotatedWorldPoint` but pivoting on the display centre pixel,
            // with the rotation manager's final flag set to false for screen space.
            if (SurveyMaths.iszero(App.CutRotationDegrees))
                return data; //default no rotation specified.
            RotationManager rot = new RotationManager();
            rot.Set(DisplayXCentre, DisplayYCentre, App.CutRotationDegrees, false);
            rot.RotateWorldCoordinates(ref data.X, ref data.Y);
            return data;
        }

        public void StartRotation(Base.Drawing.GraphicsObject graphics)
        {
            // Must be paired with `EndRotation` after drawing. Both test the same condition, so
            // they apply and undo the graphics transform together as long as the angle does not
            // change in between.
            if (IsDGSDrawWorldRotationActive)
            {
                graphics.DrawRotateWorldInitial(_DGSWorldRotationDegrees, screenMiddleEast, screenMiddleNorth);
            }
        }
        public void EndRotation(Base.Drawing.GraphicsObject graphics)
        {
            if (IsDGSDrawWorldRotationActive)
                graphics.DrawRotateWorldFinal();
        }
        
		public void ClearRotation()
        {
            // Zeroes both the device rotation and the DGS world rotation. The matrix from
            // `SetRotation` is left in place but is ignored while `rotation` is zero.
            rotation = 0;
            _DGSWorldRotationDegrees = 0f;
		}

		/// <summary>
		/// Clears the extents stack.
		/// </summary>
		public void ClearExtentsStack()
		{
			// Requires a non-null stack, so it must not run after `Dispose` has released it.
			_extentsStack.Clear();
		}
        /// <summary>
		/// set point and polygon for touch.
		/// drawing or device coordinates if bitmap change needed.
		/// </summary>
		public void SetTouch(Base.Drawing.Point p, bool useTouchPoint, Base.Keys modifier, bool overrideMouse)
		{
            //dont adjust displayed point for finger position of mouse, use as is, used when connected to DGS
            //adjustment ony needed when using drawing pad by fingers to enable views all parts of display without obsructing by cursor
            bool wasMouseInUse = IsDGSMouseInUse;
            if (IsDGS && overrideMouse)
                SetDGSMouseUse(true);
            // Stores the modifier keys before the points so `Touch` holds a consistent set.
            Touch.SetKeys(modifier);
            
            if (IsDGS)
            {
                // Under DGS the screen point is taken as given and the world point comes from
                // `BackTrackMouseD`, which also records it as the last mouse world point.
                Touch.SetPoints(BackTrackMouse(p, IsDGSMouseInUse, useTouchPoint), BackTrackMouseD(p, IsDGSMouseInUse, useTouchPoint));
            }
            else
            {
                // Outside DGS the same world conversion is used with the touch flag set, so no
                // finger offset is applied.
                Touch.SetPoints(new PointI(p), BackTrackMouseD(p, true, true));
            }
            
            // Fills the touch polygon with the world rectangle of the snap handle around the touch
            // point. The polygon is widened for the finger when `useTouchPoint` is true and DGS is
            // active.
            SetWorldPolygonSides(GetDrawnSnapHandleRectangle(Touch.ScreenPoint, useTouchPoint), Touch.Poly); 

            // Any touch restarts the sleep countdown.
            StopSleeping();
            if (IsDGS && overrideMouse)
                SetDGSMouseUse(wasMouseInUse);
		}
        /// <summary>
        /// Back calcuate moues point from any scaling factor local
        /// </summary>
		/// <param name="useTouchPoint">use normal from external fixed</param>
		public PointD BackTrackMouseD(Base.Drawing.Point p, bool ismouse, bool useTouchPoint)
        {
            // Converts with the touch flag set (no finger offset), in screen (not bitmap) space,
            // and saves the result into `LastMouseWorldPoint`.
            return ScreenToWorldD(p.X, p.Y, true, true, false);
        }
        public PointI BackTrackMouse(Base.Drawing.Point p, bool ismouse, bool useTouchPoint)
        {
            // Returns the pixel coordinates unchanged as a new point.
            return new PointI(p.X, p.Y);
        }

        /// <summary>
        /// convert screen coordinates to world coordinates used by DrawAreaControl when not byref
        /// </summary>
        public PointW ScreenToWorld(PointI Pt) {
			// Does not record the result as the last mouse world point.
			return ScreenToWorld(Pt.X, Pt.Y, false);
		}
        /// <summary>
        /// convert screen coordinates to world coordinates
        /// </summary>
        public PointW ScreenToWorld(int X, int Y) {
			return ScreenToWorld(X,Y,false);
		}
        /// <summary>
        /// convert screen coordinates to world coordinates
        /// </summary>
        protected PointW ScreenToWorld(int X, int Y, bool rememberWorldPoint) {
            // Writes the result into a new `PointW` through its `e`/`n` fields using screen (not
            // bitmap) space.
            PointW pt = new PointW();
            ScreenToWorld(X, Y, ref pt.e, ref pt.n, rememberWorldPoint, false);
            return pt;
        }
        /// <summary>
        /// convert screen coordinates to world coordinates
        /// </summary>
        public PointD ScreenToWorldD(PointI Pt)
        {
            return ScreenToWorldD(Pt.X, Pt.Y);
        }
        /// <summary>
        /// convert doubles from point
        /// </summary>
        public PointD ScreenToWorldD(int X, int Y)
        {
            return ScreenToWorldD(X,Y,true, false, false);
		}
        /// <summary>
        /// convert doubles from point
        /// </summary>
        public PointD ScreenToWorldD(int X, int Y, bool touchpoint, bool rememberWorldPoint, bool bitmap) {
            // When the point is not a direct touch, Y is first raised by the finger offset times
            // `App.IsHighRes`, so the world point lies above the finger.
            double e = 0;
            double n = 0;
            if (!touchpoint)
                Y -= FingerOffset * App.IsHighRes;
            ScreenToWorld(X, Y, ref e, ref n, rememberWorldPoint, bitmap);
            return new PointD(e, n);
        }

        /// <summary>
        /// used for backtrack mouse when zoom or pan disnt work as desired
        /// </summary>
		public void ScreenToWorld(int X, int Y, ref double e, ref double n, bool rememberWorldPoint, bool bitmap)
		{
          
            // Converts a pixel offset from the display centre into world units. For example, at 96
            // pixels per inch and scale 200, a point 378 pixels right of centre maps to
            // screenMiddleEast + 378 / 3779.5 × 200 ≈ +20.0. North is subtracted because screen Y
            // grows downward.
            if (bitmap)
            {
                // For bitmap coordinates, `ViewStart` is removed once more before measuring from
                // the display centre, matching the bitmap branch of the world-to-pixel conversion.
                e = screenMiddleEast + (X - ViewStart.X - DisplayXCentre) / convertToMetresX * scale;
                n = screenMiddleNorth - (Y - ViewStart.Y - DisplayYCentre) / convertToMetresY * scale;
            }
            else
            {
                e = screenMiddleEast + (X - DisplayXCentre) / convertToMetresX * scale;
                n = screenMiddleNorth - (Y - DisplayYCentre) / convertToMetresY * scale;
            }
            
            // Only when asked is the result stored into `LastMouseWorldPoint`, which coordinate
            // readouts use when the mandrel is not the source.
            if (rememberWorldPoint)
			{
				LastMouseWorldPoint.e = e;
				LastMouseWorldPoint.n = n;
			}
		}
        /// <summary>
        /// Converts a pixel length to world units with the same factors as the point conversion but
        /// without any centre. For example, 378 pixels at scale 200 and 96 pixels per inch gives
        /// about 20.0.
        /// </summary>
        public double ScreenToWorldWidth(int shift)
        {
            return shift / convertToMetresX * scale;
        }
        public double ScreenToWorldHeight(int shift)
        {
            return shift / convertToMetresY * scale;
        }

        public PointD ScreenToWorldCenter()
        {
            // The display centre includes `ViewStart`, so the result is the world point in the
            // middle of the drawn area.
            return ScreenToWorldD(DisplayXCentre, DisplayYCentre);
        }

        /// <summary>
        /// convert touch on a display to the styled touch point fo the view
        /// variant IsDGS>DGSMouse and shitfted tranlsated etc points
        /// </summary>
		public PointI ScreenToScreen(int X, int Y, bool touchpoint)
		{
            // Applies only the finger-offset shift of `ScreenToWorldD` and stays in pixels.
            if (!touchpoint)
                Y -= FingerOffset * App.IsHighRes;
            
            return new PointI(X, Y);
		}
        /// <summary>
        /// n bitmap exported to file this function deetermines a dgs console in use or drawmove display in use
        /// </summary>
        public Base.Drawing.PointF WorldToDeviceOrScreen(PointD worldPoint, bool bitmapNotScreen)
        {
            // During a plot, points go to device space, with rotation when one is set. Otherwise
            // they go to screen or bitmap pixels, honouring the console pass-through flag.
            if (PlotActive)
                return WorldToDeviceF2(worldPoint.X, worldPoint.Y);
            return WorldToScreenOrBitmapF2(worldPoint.X, worldPoint.Y, bitmapNotScreen, DrawConsoleNow);
        }
        /// <summary>
        /// n bitmap exported to file this function deetermines a dgs console in use or drawmove display in use
        /// </summary>
        public Base.Drawing.PointF WorldToDeviceOrScreen(double x, double y, bool bitmapNotScreen)
        {
            if (PlotActive)
                return WorldToDeviceF2(x,y);
            return WorldToScreenOrBitmapF2(x, y, bitmapNotScreen, DrawConsoleNow);
        }
        /// <summary>
        /// convert world points to hardware screen
        /// </summary>
        public PointI WorldToScreen(PointD worldPoint)
        {
            return WorldToScreenOrBitmap(worldPoint.X, worldPoint.Y, false);
        }
        /// <summary>
        /// convert world points to bitmap screen
        /// </summary>
        public PointI WorldToBitmap(PointD worldPoint)
        {
            return WorldToScreenOrBitmap(worldPoint.X, worldPoint.Y, true);
        }
        /// <summary>
        /// convert world points to bitmap screen
        /// </summary>
        public PointI WorldToBitmap(double east, double north)
        {
            return WorldToScreenOrBitmap(east, north, true);
        }
        /// <summary>
        /// convert world points to screen
        /// </summary>
        public PointI WorldToScreen(double east, double north)
        {
            return WorldToScreenOrBitmap(east, north, false);
        }
        /// <summary>
        /// convert world points to screen point adjusted for bitmap if required
        /// </summary>
        public PointI WorldToScreenOrBitmap(double east, double north, bool bitmap)
        {
            // Console drawing uses the given values as pixels. With `RotateYAxis` set, Y is
            // flipped against the drawing rectangle height; for example, north 100 in a 600 high
            // rectangle becomes pixel Y 500.
            if (DrawConsoleNow)
            {
                if (RotateYAxis)
                {
                    return new PointI((int)east, DrawingRectangle.Height - (int)north);
                }
                else
                    return new PointI((int)east, (int)north);
            }

            // Bitmap pixels are measured from the bitmap centre (`bitmapXshift`) minus
            // `ViewStart`.
            if (bitmap)      
            {
                return new PointI(
                bitmapXshift - ViewStart.X + (int)((east - screenMiddleEast) / scale * convertToMetresX),
                bitmapYshift - ViewStart.Y + (int)((screenMiddleNorth - north) / scale * convertToMetresY));
            }
            else
            {
                // Inverse of `ScreenToWorld`: a point 20 world units east of centre at scale 200
                // and 96 pixels per inch lands 20 / 200 × 3779.5 ≈ 377.95 pixels right of centre.
                // The int cast truncates that to 377, so a round trip can shift by a pixel.
                return new PointI(
                (int)(DisplayXCentre + (east - screenMiddleEast) / scale * convertToMetresX),
                (int)(DisplayYCentre + (screenMiddleNorth - north) / scale * convertToMetresY));
            }
        }
        /// <summary>
        /// convert a single width point East point
        /// </summary>
        public int WorldToScreenEast(double width)
        {
            return WorldToScreenEast(width, true);
        }
        /// <summary>
        /// convert a single width point East point
        /// </summary>
        public int WorldToScreenEast(double width, bool abs)
        {
            // A NaN width gives 0. If `scale` is NaN, the shift also stays 0. Otherwise the world
            // width is divided by scale and multiplied by pixels per metre; for example, 10 at
            // scale 200 and 96 pixels per inch gives (int)188.98 = 188. `abs` returns the
            // magnitude, while false keeps the sign for directional pan offsets.
            if (double.IsNaN(width))
                return 0;
            int shift = 0;
            if (!double.IsNaN(scale))
                shift = (int)((width) / scale * convertToMetresX);
            if (abs)
                return Math.Abs(shift);
            else
                return shift;
        }
        /// <summary>
        /// convert a single width point north point
        /// </summary>
        public int WorldToScreenNorth(double width)
        {
            return WorldToScreenNorth(width, true);
        }
        /// <summary>
        /// convert a single height point north point abs for magnitude or rotates up down needed for - DXF requirements if used
        /// </summary>
        public int WorldToScreenNorth(double height, bool abs)
        {
            // Same conversion as the east version but with the vertical pixels-per-metre factor. A
            // NaN height is not checked here and goes straight into the int cast.
            int shift = 0;
            if (!double.IsNaN(scale))
                shift = (int)((height) / scale * convertToMetresY);
            if (abs)
                return Math.Abs(shift);
            else
                return shift;
        }
        /// <summary>
        /// convert world points to screen point as floating multiples
        /// </summary>
        public Base.Drawing.PointF WorldToScreenF2(PointD worldPoint)
        {
            return WorldToScreenOrBitmapF2(worldPoint.X, worldPoint.Y, false, DrawConsoleNow);
        }
        /// <summary>
        /// convert world points to screen point adjusted for bitmap if required as floating points.
        /// </summary>
        public Base.Drawing.PointF WorldToBitmapF2(PointD worldPoint)
        {
            return WorldToScreenOrBitmapF2(worldPoint.X, worldPoint.Y, true, DrawConsoleNow);
        }
        /// <summary>
        /// convert world points to screen point adjusted for bitmap if required as floating points.
        /// </summary>
        public Base.Drawing.PointF WorldToScreenOrBitmapF2(double east, double north, bool bitmap, bool forConsoleOnly)
        {

            // In console mode the bitmap case passes values through (flipping Y when `RotateYAxis`
            // is set), and the screen case only adds `ViewStart`.
            if (forConsoleOnly)
            {

                if (bitmap)
                {
                    if (RotateYAxis)
                    {
                        return new Base.Drawing.PointF((float)east, DrawingRectangle.Height - (float)north);
                    }
                    else
                        return new Base.Drawing.PointF((float)east, (float)north);
                }
                else
                {
                    return new Base.Drawing.PointF((float)(ViewStart.X + east), (float)(ViewStart.Y + north));
                }


            }


            // Float versions of the integer conversions, keeping sub-pixel positions for smooth
            // drawing.
            if (bitmap)
            {
                return new Base.Drawing.PointF(
                (float)(bitmapXshift - ViewStart.X + (east - screenMiddleEast) / scale * convertToMetresX),
                (float)(bitmapYshift - ViewStart.Y + (screenMiddleNorth - north) / scale * convertToMetresY));
            }
            else
            {
                return new Base.Drawing.PointF(
                (float)(DisplayXCentre + (east - screenMiddleEast) / scale * convertToMetresX),
                (float)(DisplayYCentre + (screenMiddleNorth - north) / scale * convertToMetresY));
            }
        }
        /// <summary>
        /// convert world pt to device with rotation if selected. 
        /// used when creating rotated points with pan translate when rscreen exporting,scale using off axis definition in use
        /// setting rotate makes no differnece if rotation value is zero,
        /// default constructor does not have rotation since rotation is null.
        /// </summary>
        public void WorldToDevice(PointD pt, bool rotate)
        {
            // Works on copies of X and Y and writes both back into `pt` with `Copy`.
            double x = pt.X;
            double y = pt.Y;
            WorldToDevice(ref x, ref y, rotate);
            pt.Copy(x, y);
        }
        /// <summary>
        /// convert world pt to device with rotation if selected. 
        /// used when creating rotated points with pan translate when rscreen exporting,scale using off axis definition in use
        /// setting rotate makes no differnece if rotation value is zero,
        /// default constructor does not have rotation since rotation is null.
        /// </summary>
        public void WorldToDevice(ref double east, ref double north, bool rotate)
        {
            // With rotation requested and a non-zero rotation set, the matrix from `SetRotation`
            // transforms the point before scaling. `SetRotation` must have run in that case.
            if (rotate)
            {
                if (!JaltaRa.SurveyMaths.iszero(rotation))
                    matrix.TransformPointsAndShift(ref east, ref north);
            }
            // Device east is the device centre plus the scaled world offset, the same formula as
            // the screen conversion but with the plot origin.
            east = xshiftDevice + ((east - screenMiddleEast) / scale * convertToMetresX);
            // For DXF output north is inverted (world north becomes downward device values).
            // Otherwise device Y grows with world north.
            if (DXFOutput)
                north = yshiftDevice + ((screenMiddleNorth - north) / scale * convertToMetresY);
            else
                north = yshiftDevice + ((north - screenMiddleNorth) / scale * convertToMetresY);

        }
        public Base.Drawing.PointF WorldToDeviceF2(double east, double north)
        {
            // Applies the rotation whenever it is non-zero, with no separate request flag, then
            // uses the same DXF-dependent north sign as `WorldToDevice`.
            if (!JaltaRa.SurveyMaths.iszero(rotation))
                matrix.TransformPointsAndShift(ref east, ref north);
            
            return new Base.Drawing.PointF((float)(xshiftDevice + ((east - screenMiddleEast) / scale * convertToMetresX)),
                (float)(yshiftDevice + ((DXFOutput ? screenMiddleNorth - north : north - screenMiddleNorth) / scale * convertToMetresY)));
        }
        /// <summary>
        /// convert world width to device width
        /// </summary>
        public float WorldToDeviceWidth(double width)
        {
            // Converts a length only, with no centre or rotation, for widths such as text and
            // symbols on the device.
            return (float)(width / scale * convertToMetresX);
        }
        /// <summary>
        /// convert world height to device height
        /// </summary>
        public float WorldToDeviceHeight(double height)
        {
            return (float)(height / scale * convertToMetresY);
        }

        /// <summary>
        /// only used by plot engine when drawing plot data rotated to bitmap then scaled to mm's
        /// </summary>
        public void WorldRotationOnly(ref double east, ref double north)
        {
            // Applies just the rotation matrix, leaving the values in world units.
            if (!JaltaRa.SurveyMaths.iszero(rotation))
                matrix.TransformPointsAndShift(ref east, ref north);
        }
        /// <summary>
        /// only used by plot engine when drawing plot data rotated to bitmap then scaled to mm's
        /// </summary>
        public void WorldRotationOnly(ref float east, ref float north)
        {
            if (!JaltaRa.SurveyMaths.iszero(rotation))
                matrix.TransformPointsAndShift(ref east, ref north);
        }

        /// <summary>
        /// set up bitmaps of same size
        /// </summary>
        public void SetViewStartPosition(Size bitmapSizeIn)
        {
            // Resets the view offset to the bitmap origin and records the bitmap size.
            // `SetScreenConstants` later derives the bitmap centre from that size.
            ViewStart.X = 0;
            ViewStart.Y = 0;
            BitmapRectangle.Width = bitmapSizeIn.Width;
            BitmapRectangle.Height = bitmapSizeIn.Height;
            bitmapSize = bitmapSizeIn;
        }
        
        /// <summary>
        /// Changed the state of the pan position.
        /// </summary>
        public bool ChangedPanPosition(bool reset)
        {
            // Reports any non-zero pixel pan offset. `RebuildBitmapsEnd` clears that offset.
            return (PanPoint.X != 0 || PanPoint.Y != 0);
        }
        /// <summary>
        /// return true if any pan offset is in progress or activated since rebuild.
        /// </summary>
        public bool IsPanInProgress()
        {
            // A pan counts as in progress while the pan manager flags a mouse or cutter pan, or
            // while a pan offset has not yet been cleared by a bitmap rebuild.
            return PanMng.PanningInProgressMouseorCutter || (! PanPoint.IsEmpty);
        }
        /// <summary>
        /// returns the offset by default plus pan offset if pan recognised as in use
        /// </summary>
        public Base.Drawing.Point GetPanOrViewStart()
        {
            // Under DGS without an active pan, the plain view start is used even if an offset
            // remains. Elsewhere any remaining pan offset is added.
            if (IsDGS && ! IsPanInProgress())
                return ViewStart;
            else if (!PanPoint.IsEmpty)
                return new Base.Drawing.Point(ViewStart.X + PanPoint.X, ViewStart.Y + PanPoint.Y);
            else
                return ViewStart;
        }
        /// <summary>
        /// GetViewAdjustedRectangle
        /// </summary>
        public Base.Drawing.Rectangle GetViewAdjustedRectangle(Base.Drawing.Rectangle rect)
        {
            // Returns a new rectangle with the same position and size.
            return new Base.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// on mandrel pans screen centre can wander off far and out of vision - bring back in again
        /// if vector in question see z axis then point is almost infinity and pan cannot handle this reality
        /// so set to defaults
        /// </summary>
        public void CheckScreenExtents(MCDManager mcdMng)
        {
            // Checks the world point at the display centre. If `Utility.InRange` rejects it, the
            // MCD manager's screen defaults are restored and the ratio is recomputed from the job
            // extents.
            if (!Utility.InRange(ScreenToWorldD(DisplayXCentre, DisplayYCentre)))
            {
                mcdMng.SetScreenDefaults();
                ScreenRatio(mcdMng.JobExtents);
            }
        }

        public void ResetPanPosition(File_MCD.MCheader headIn, Size device, Size drawingSize)
        {
            // A drawing smaller than the device is centred; for example, a 1000 × 800 device with
            // an 800 × 600 drawing gives `ViewStart` (100, 100).
            if (device.Width == drawingSize.Width && device.Height == drawingSize.Height)
            {
                ViewStart.X = 0;
                ViewStart.Y = 0;
            }
            else
            {
                ViewStart.X = ((device.Width - drawingSize.Width) / 2);
                ViewStart.Y = ((device.Height - drawingSize.Height) / 2);
            }

            SetRectangle(new Base.Drawing.Rectangle(new Base.Drawing.Point(0, 0), drawingSize));
            if (DrawingRectangle.Width != 0)
            {
                Base.Drawing.Point ur = DrawingRectangle.Location;

                // Runs `ScreenRatio` on the current header first so the screen-to-world
                // conversions below use the new rectangle. The two converted corners (lower-left
                // and upper-right in world terms) then define the new screen extents of `headIn`.
                ScreenRatio();
                PointW ll = ScreenToWorld(0,ur.Y + DrawingRectangle.Height);
                PointW bl = ScreenToWorld( ur.X + DrawingRectangle.Width,0);
                if (headIn != null)
                    SetScreen(ll.e, bl.e,ll.n, bl.n, headIn);
            }
            if (headIn != null)
                ScreenRatio(headIn);
		}

        public void SetRotation(double rot, double ein, double nin)
        {
		    // Builds the matrix from the platform with the given pivot and angle. Only a non-zero
		    // angle makes the device conversions use it.
		    matrix = Base.Platform.GetMatrixManager(ein, nin, rot,true);
			rotation = rot;
		}
		public void SetMinMax(double minein, double maxein, double minnin, double maxnin, File_MCD.MCheader mchead)
		{
			// Writes the four extents into the given header and then copies its job and screen
			// extents into the internal `head`.
			mchead.SetScreen(minein,maxein,minnin,maxnin);

            SetMinMax(mchead);
		}
        public void SetMinMax(File_MCD.MCheader headIn)
        {
            // Sets both the job extents and the screen extents of the internal header from
            // `headIn`.
            head.SetJob(headIn);
            head.SetScreen(headIn);
        }


        /// <summary>
        /// get scaled pixel size for displayable text fonts
        /// </summary>
        public int GetScaledPixels(int pixels)
        {
            // Scales font pixel sizes relative to 96 pixels per inch; for example, 12 pixels at
            // 144 pixels per inch becomes 18. The size is returned unchanged until a resolution
            // has been set.
            if(pixelsPerInchX!=0)
            {
                return (int)(pixels * ((float)pixelsPerInchX/96F));
            }
            return pixels;
        }
        public void SetScreenConstants()
        {
            // Recomputes the derived values from `ViewStart`, the drawing rectangle, the bitmap
            // size, `head` and the pixels-per-inch factors. These inputs must be current before
            // the call.
            DisplayXCentre = ViewStart.X + (DrawingRectangle.Right + DrawingRectangle.Left) / 2;
            DisplayYCentre = ViewStart.Y + (DrawingRectangle.Bottom + DrawingRectangle.Top) / 2;

            bitmapXshift = ViewStart.X + bitmapSize.Width / 2;
            bitmapYshift = ViewStart.Y + bitmapSize.Height / 2;

            double heightIn = 0;
            // The height output of `GetScreenCentre` is read into a local and discarded.
            head.GetScreenCentre(ref screenMiddleEast, ref screenMiddleNorth, ref heightIn);

            // Pixels per metre, from pixels per inch × inches per metre.
            convertToMetresX = 39.3700787402 * pixelsPerInchX;
            convertToMetresY = 39.3700787402 * pixelsPerInchY;
            // Converts the app's finger offset from millimetres to pixels, truncated to an int.
            FingerOffset = (int)(App.FingerOffsetMM * pixelsPerInchX / 25.4);

            // Records the visible world width for other code that tracks the viewport.
            WorldViewPortWidth = head.ScreenWidth();
        }

        public void ScreenRatio(File_MCD.MCheader headIn, Size toolbarsize)
        {
            // Sets the ratio from `headIn` and then pads `headIn`'s own extents. The scale
            // computed here comes from the unpadded extents.
            ScreenRatio(headIn);



            if (toolbarsize.Height > 0)
            {
                // Pads the height in proportion to the toolbar. For example, a 60 pixel toolbar
                // over a 600 pixel drawing gives 1 + 0.1 × 1.25 = 1.125.
                double offsetPercentHeight = 1.00 + ((double)toolbarsize.Height / (double)DrawingRectangle.Height) * 1.25;
                headIn.InflateHeight(offsetPercentHeight, true);
            }
            else
                headIn.InflateHeight(1.01,true);
            headIn.InflateHeight(1.01,false);

            // With the MC4 toolbar visible, the width is padded 2% on one side and 1% on the
            // other, otherwise 1%.
            if (App.PgmSet.GetToolSettings.ToolBarMC4Visible)
            {
                headIn.InflateWidth(1.02, true);
                headIn.InflateWidth(1.01, false);
            }
            else
                headIn.InflateWidth(1.01);

        }
        public void ScreenRatio(File_MCD.MCheader headIn)
        {
            // A null header leaves the ratio and all derived values unchanged.
            if (headIn == null)
                return;

            SetMinMax(headIn);
            ScreenRatio();


        }
        public void ScreenRatio()
        {
            
            // Order matters: the centres and pixel factors are refreshed before `scale`, so a
            // change in scale here only affects the conversions after this call.
            oldscale = scale;
            SetScreenConstants();
            double ewidth = head.ScreenWidth();
            double nheight = head.ScreenHeight();
          
            // When both extents are zero, `scale` keeps its old value and `LastViewID` is not
            // bumped.
            if (SurveyMaths.iszero(ewidth) && SurveyMaths.iszero(nheight))
            {
                return;
            }

            //extents
            JaltaRa.PointI xy = new PointI(DrawingRectangle.Right - DrawingRectangle.Left,
                DrawingRectangle.Bottom - DrawingRectangle.Top);

            // Converts the drawing rectangle to physical metres. For example, 960 × 540 pixels at
            // 96 pixels per inch gives 0.254 × 0.142875 m, and world extents of 100 × 40 give
            // ratios 393.7 and 280.
            double dwidth = (xy.X / pixelsPerInchX) * 0.0254;
            double dheight = (xy.Y / pixelsPerInchY) * 0.0254;

            double ratiowidth = ewidth / dwidth;
            double ratioheight = nheight / dheight;

            // Picks the larger ratio so both extents fit; in the example, scale becomes 393.7 and
            // the visible height grows to about 56.2. A NaN or infinite width ratio, as from a
            // zero-pixel rectangle, leaves the previous scale in place.
            if (!double.IsNaN(ratiowidth) && !double.IsInfinity(ratiowidth))
            {
                if (ratiowidth > ratioheight)
                    scale = ratiowidth;
                else
                    scale = ratioheight;
            }
            // Each recompute gets a new id, which `LastViewID` marks as the latest change to
            // display world coordinates.
            LastViewID++;
        }
        public void ScreenDeviceRatio()
        {
           
           
            // Same fit calculation as `ScreenRatio` but against the plot device rectangle, with no
            // NaN guard. It refreshes the constants afterwards and puts the device origin at the
            // device rectangle's centre.
            double ewidth = head.ScreenWidth();
            double nheight = head.ScreenHeight();

            if (!SurveyMaths.iszero(ewidth) || !SurveyMaths.iszero(nheight))
            {
                //extents
                JaltaRa.PointF xy = new JaltaRa.PointF(DeviceRect.Right - DeviceRect.Left,
                    DeviceRect.Bottom - DeviceRect.Top);

                double dwidth = (xy.X / pixelsPerInchX) * 0.0254;
                double dheight = (xy.Y / pixelsPerInchY) * 0.0254;

                double ratiowidth = ewidth / dwidth;
                double ratioheight = nheight / dheight;

                if (ratiowidth > ratioheight)
                    scale = ratiowidth;
                else
                    scale = ratioheight;

                LastViewID++;
            }

            // The constants are refreshed after the scale here, the reverse of `ScreenRatio`, so
            // the conversions see the new scale immediately.
            SetScreenConstants();
            xshiftDevice = (DeviceRect.Right + DeviceRect.Left) / 2;
            yshiftDevice = (DeviceRect.Bottom + DeviceRect.Top) / 2;
        }
        public void SetDeviceScreenShift(JaltaRa.PointF shift)
        {
            // Adds to the centre set by `ScreenDeviceRatio`. Calling `ScreenDeviceRatio` again
            // discards any accumulated shift.
            xshiftDevice += shift.X;
            yshiftDevice += shift.Y;
        }

        public void SetDeviceScreen(bool toDXF, double minein, double minnin, Base.Drawing.RectangleF device, double dpix, double dpiy, int scaleInput)
        {
            // Sets up a plot target. `CurrentPlot` must already be assigned, for example through
            // `SetCurrentPlot`, because its text scale is written below.
            DXFOutput = toDXF;
            head.smine = minein;
            head.sminn = minnin;

            TextScaleUp = scaleInput;
            CurrentPlot.PlotTextScaleInput = scaleInput;
            
            DeviceRect = device;
            
            // The extents' width is device width × 0.0254 × text scale. With device width W at
            // dpix pixels per inch, the ratio in `ScreenDeviceRatio` becomes (W·0.0254·T) /
            // (W/dpix·0.0254) = T × dpix. For example, T 500 at 1 unit per inch gives scale 500.
            head.smaxe = head.smine + DeviceRect.Width * 0.0254 * (double)TextScaleUp;
            head.smaxn = head.sminn + DeviceRect.Height * 0.0254 * (double)TextScaleUp;

            pixelsPerInchX = dpix;
            pixelsPerInchY = dpiy;

            convertToMetresX = 39.3700787402 * pixelsPerInchX;
            convertToMetresY = 39.3700787402 * pixelsPerInchY;

            // Runs after the pixels-per-inch and pixels-per-metre values are set, since both the
            // ratio and the constants read them.
            ScreenDeviceRatio();

            // Uses a fixed paper factor for `PaperScale` and the point-cross size instead of the
            // screen's pixels per millimetre.
            SetScaledSettings(0.03937);
        }

        /// <summary>
        /// slot for dump variables data to the screen
        /// </summary>
        public void Dump()
        {


        }

        public void ShiftJob(JaltaRa.PointD delta, JaltaRa.PointD readoutDelta)
        {
            // Hands both deltas to the pan manager without changing the view extents here.
            PanMng.ShiftJob(delta, readoutDelta);
        }

        /// <summary>
        /// set the extents of the visible areas on the screen by ID or tool palette scaling
        /// </summary>
        public void SetScreen(double minein, double maxein, double minnin, double maxnin, File_MCD.MCheader headIn)
		{
			// Writes the extents into `headIn` and applies them to `head` through `ScreenRatio`.
			headIn.SetScreen(minein,maxein,minnin,maxnin);
            ScreenRatio(headIn); 
		}


        /// <summary>
        /// extents correction following use of tools
        /// also used when mandrel in use and mcd screen extents wander off screen when camera moves.
        /// </summary>
        public void ScaleDrawArea(ZoomAttributes attrs, File_MCD.MCheader header, Size deviceSize)
        {
            // Reapplies the header's own screen extents, then zooms to a rectangle covering the
            // whole device. A device of 10 pixels or less in either direction skips the zoom step.
            // The final `ScreenRatio` runs after `SetZoom`.
            SetMinMax(header.smine, header.smaxe, header.sminn, header.smaxn, header);
            
            Base.Drawing.Rectangle NetRectangle = new Base.Drawing.Rectangle(new Base.Drawing.Point(0, 0), deviceSize);
            
            ScreenRatio(header);
            ZoomToNetRectangle(NetRectangle, header);
            ScreenRatio(header);
        }

        ///<summary>
        /// reset tool settings after data load
        /// </summary>
        public bool ScaleDrawArea(ZoomAttributes attrs, File_MCD.MCheader header)
        {
            // Saves the current extents to the undo stack once per request and clears the request
            // flag so later calls do not save again.
            if (attrs.SavePreviousNow)
            {
                SavePreviousExtentsAndLastPointW(header);
                attrs.SavePreviousNow = false;
            }
            // Waits briefly for any bitmap rebuild. The helper returns false, so execution
            // continues.
            if (IsPaintMngReBuildBitmapsInProgress())
                return true;
            // Picks the world point the zoom centres on according to the zoom type. See
            // `SetDGSFocusPoint`.
            JaltaRa.PointW worldMouse = SetDGSFocusPoint(attrs);

            ScaleDrawArea(attrs, header, worldMouse);

            return true;
        }
        /// <summary>
        /// Does what it says.
        /// </summary>
        public void ScaleDrawArea(ZoomAttributes attrs, File_MCD.MCheader headIn, PointW worldMouse)
        {
           
            // A zero zoom amount leaves the view unchanged.
            if (SurveyMaths.iszero(attrs.amount))
                return;
            switch (attrs.ZoomType)
            {
                // Every zoom type shares this one branch. Inside it, the wheel flag and a few
                // types select the maths.
                default:
                    {
                        PointW ptLastPointWorld = null;
                        if (attrs.ZoomWheel)
                        {
                            // Wheel zoom shrinks each side by a share of the size. An amount of
                            // 0.2 is halved to 0.1, so a 100 wide window loses 10 per side and
                            // becomes 80 wide, and a negative amount widens it.
                            attrs.amount *= 0.5f;
                            double screenWidth = head.ScreenWidth();
                            double screenHeight = head.ScreenHeight();

                            double xshift = screenWidth * attrs.amount;
                            double yshift = screenHeight * attrs.amount;

                            // The compound assignments inside the argument list change `head`'s
                            // fields before `CheckSetScreen` receives the same values.
                            head.CheckSetScreen(head.smine += xshift, head.smaxe -= xshift, head.sminn += yshift, head.smaxn -= yshift);
                            headIn.SetScreen(head);
                            ScreenRatio(headIn);

                            LastScreenTouchPoint.Copy(LastMoveScreenTouchPoint);
                        }
                        else
                        {
                            // Non-wheel zoom inverts the amount and multiplies `scale` by it; for
                            // example, an amount of 2 halves the scale and shows half as much
                            // world. The header extents are then rebuilt from the new scale, and
                            // the touch point becomes the new screen position of `NextWorldPoint`.
                            attrs.amount = 1f / attrs.amount;
                            scale *= attrs.amount;
                            SetRectangleExtents(headIn);
                            SetScreenConstants();
                            LastScreenTouchPoint = WorldToScreen(NextWorldPoint.e, NextWorldPoint.n);
                        }
                        // The world point now under the recorded touch pixel, read after the
                        // rescale.
                        ptLastPointWorld = ScreenToWorld(LastScreenTouchPoint);

                        
                        // Wheel zoom shifts by worldMouse minus that point, so the focus world
                        // point returns under the same pixel. Other zooms start with the opposite
                        // sign.
                        double dir = attrs.ZoomWheel ? 1f : -1f;
                        if (attrs.ZoomType == ZoomScaleType.PointNoGiven || attrs.ZoomType == ZoomScaleType.RandomPoint ||
                            (attrs.ZoomType == ZoomScaleType.LastTouchPoint && !attrs.ZoomWheel))
                        {
                            ptLastPointWorld = ScreenToWorld(DisplayXCentre, DisplayYCentre); //keep it where it is
                            dir = -dir;
                        }
                        //center origin 
                        double mvEast = (worldMouse.e - ptLastPointWorld.e) * dir;
                        double mvNorth = (worldMouse.n - ptLastPointWorld.n) * dir;

                        // Moves all four extents by the same amount, so the window is only
                        // translated here.
                        head.CheckSetScreen(head.smine += mvEast, head.smaxe += mvEast, head.sminn += mvNorth, head.smaxn += mvNorth);
                        headIn.SetScreen(head);
                        ScreenRatio(headIn);

                        // `SetZoom` needs the translated extents in `head`, and the second
                        // `ScreenRatio` refreshes the centres after it.
                        SetZoom();
                        ScreenRatio(headIn);
                        break;
                    }
            }
          
        }

        /// <summary>
        /// set zoom information for accuracy and horizontal and vertical views. use zoom extents
        /// </summary>
        public void SetZoomExtentsAccurate(File_MCD.MCheader headIn)
        {
            // Copies the header's main extents into its screen extents and applies them without
            // any padding.
            headIn.Transfer_M_S();
            ScreenRatio(headIn);
        }
        /// <summary>
        /// set zoom information for horizontal and vertical views. use zoom extents
        /// </summary>
        public void SetZoomExtents(File_MCD.MCheader headIn, Size toolbarsize, bool dgsMachineMode) {

            // Starts from the full main extents, and padding comes from the toolbar-aware
            // `ScreenRatio`.
            headIn.Transfer_M_S();
            if (dgsMachineMode)
            {
                if (IsDGSMouseInUse) //ensure screen is not locked on DGS centre only if jobs are small and do not extend past console pane.
                    ScreenRatio(headIn,toolbarsize);
                else
                {
                    // When the console mandrel drives the view, the extents are centred on the
                    // mandrel target first.
                    headIn.SetScreenCentreToPoint(PanMng.MandrelTargetPoint, true);
                    ScreenRatio(headIn,toolbarsize);
                    // Widens by 1.5 times per pass until the zoom percent is at most 1000, so a
                    // small job around the mandrel is not shown excessively enlarged.
                    while (GetZoomPercent(headIn) > 1000f)
                    {
                        headIn.InflateScreen(1.5);
                        ScreenRatio(headIn,toolbarsize);
                    }
                }
            }
            else
                ScreenRatio(headIn,toolbarsize);
        }
        public void SetZoomPercent(File_MCD.MCheader headIn, float percent)
        {
            // Builds extents around the focus point for a requested percent. At 96 pixels per inch
            // a 960 pixel width is 254 mm, so the half width is 127 and the ×100 / percent step
            // gives 63.5 at 200%. The window is therefore NextWorldPoint.e ± 63.5.
            double width = DrawingRectangle.Width;
            double height = DrawingRectangle.Height;

            double pixelsWidth = pixelsPerInchX / 25.4;
			double pixelsHeight = pixelsPerInchY / 25.4;
           
            double widthMetres = ((double)width / pixelsWidth) / (double)2f;
            double heightMetres = ((double)height / pixelsHeight) / (double)2f;

            widthMetres *= 100;
            heightMetres *= 100;

            widthMetres /= (double)percent;
            heightMetres /= (double)percent;

            // Moves `NextWorldPoint` to the mandrel target or the screen centre under DGS. Without
            // DGS it is left unchanged.
            SetDGSFocusPoint(true, false);
            
            headIn.smaxe = NextWorldPoint.e + widthMetres;
            headIn.smine = NextWorldPoint.e - widthMetres;
            headIn.smaxn = NextWorldPoint.n + heightMetres;
            headIn.sminn = NextWorldPoint.n - heightMetres;
            
            // When both new extents fail validation, the header's fallback transfer runs.
            if (!headIn.IsValidWidth() && !headIn.IsValidHeight())
                headIn.Transfer_S_M();

        }
        /// <summary>
        /// get percent zoom of extents
        /// </summary>
        public float GetZoomPercent(File_MCD.MCheader headIn)
        {
            // Returns 100 when the extents are invalid. Otherwise it is the drawing width in
            // millimetres over the world width × 100: a 960 pixel drawing at 96 pixels per inch is
            // 254, and a 127 wide view gives 200%.
            float percent = 100;

            if (headIn.IsValidWidth() && headIn.IsValidHeight())
            {

                float widthMetres = (float)((double)DrawingRectangle.Width / pixelsPerInchX * 25.4);
                float mcwidth = (float)headIn.ScreenWidth();

                percent = (widthMetres / mcwidth) * 100;
            }

            // The percent is finally multiplied by pixels-per-inch / 96, so the same view reads
            // 400 at 192 pixels per inch.
            return (percent * (float)((float)1 * (pixelsPerInchX / 96)));

        }

        public void SetRectangleExtents(File_MCD.MCheader headIn)
        {
			// The rectangle's top-left pixel gives minimum east and maximum north, and the pixel
			// at (width, height) gives maximum east and minimum north. That is why the two north
			// values are passed in swapped order.
			PointW ll = ScreenToWorld(DrawingRectangle.Location.X,DrawingRectangle.Location.Y);
            PointW bl = ScreenToWorld(DrawingRectangle.Width,DrawingRectangle.Height);
			headIn.SetScreen(ll.e,bl.e,bl.n,ll.n);

            ScreenRatio(headIn);

        }
        public void SetPolygonSides()
        {
            // Builds a closed five-point world polygon around the view, inflated by a quarter of
            // the size on every side. For example, a 100 wide view spans smine - 25 to smine +
            // 125.
            ViewPortWorldWidth = head.ScreenWidth();
            ViewPortWorldHeight = head.ScreenHeight();

            double inflate2 = ViewPortWorldWidth / 4.0;
            double inflate3 = ViewPortWorldHeight / 4.0;

            // A zero width or height leaves the polygon and its valid flag as they were.
            if (ViewPortWorldWidth == 0 || ViewPortWorldHeight == 0)
                return;

			PointW ll = new PointW();
            PointW tr = new PointW();
            ll.Copy(head.smine - inflate2, head.sminn - inflate3);
            tr.Copy(ViewPortWorldWidth + (inflate2*2.0), ViewPortWorldHeight + (inflate3*2.0));
			
            ViewPortPolygonSides[0].Copy(ll.e, ll.n);

            ViewPortPolygonSides[1].Copy(ll.e + tr.e, ll.n);

            ViewPortPolygonSides[2].Copy(ll.e + tr.e, ll.n + tr.n);

            ViewPortPolygonSides[3].Copy(ll.e, ll.n + tr.n);

            ViewPortPolygonSides[4].Copy(ll.e, ll.n);
			
			IsViewPortPolygonValid = true;
		}
        public float SetZoom()
        {

            // World units per pixel in each direction. A zero extent is replaced by 100000 over
            // the pixel size, so that ratio is treated as very coarse.
            double heightRatio = head.ScreenHeight() / DrawingRectangle.Height;
            double widthRatio = head.ScreenWidth() / DrawingRectangle.Width;

            // For example, extents 100 × 40 on a 1000 × 500 rectangle give ratios 0.1 and 0.08.
            // The larger wins, so zoom = 10 before the divide below.
            if (heightRatio == 0)
                heightRatio = 100000.0F / DrawingRectangle.Height;
            if (widthRatio == 0)
                widthRatio = 100000.0F / DrawingRectangle.Width;

            if (heightRatio > widthRatio)
                zoom = 1F / (float)heightRatio;
            else
                zoom = 1F / (float)widthRatio;

            // Divides by the shared drawing conversion constant, and `GetZoom` later divides by
            // 1.1 again.
            zoom /= CommonSettings.CSconstants.MCD_DRAWING_CONVERT; //fudge for suface wrt bitmap

            return GetZoom();
        }

        public void SetRectangleScreenRatio(File_MCD.MCheader headIn, Base.Drawing.Rectangle data,double dpix, double dpiy)
        {
            // Recomputes only when the resolution or the rectangle differs from the stored one.
            // Repeated calls with the same bitmap skip the ratio work, but the point-cross scaling
            // below always runs.
            if (!JaltaRa.SurveyMaths.isequal(pixelsPerInchX, dpix)
                || !JaltaRa.SurveyMaths.isequal(pixelsPerInchY, dpiy)
                || data.X != DrawingRectangle.X
                || data.Y != DrawingRectangle.Y
                || data.Width != DrawingRectangle.Width
                || data.Height != DrawingRectangle.Height
                )
            {
                pixelsPerInchX = dpix;
                pixelsPerInchY = dpiy;
                // One tenth of an inch of movement counts as a move.
                mouseRefreshPixels = (int)(pixelsPerInchX / 10);
                convertToMetresX = (39.3700787402 * pixelsPerInchX);
                convertToMetresY = (39.3700787402 * pixelsPerInchY);

                SetRectangle(data);
                ScreenRatio(headIn);
            }

            // Passes pixels per millimetre, so `PaperScale` and the point cross follow the display
            // density.
            SetScaledSettings(pixelsPerInchX / 25.4);
        }

        public void SetScaledSettings(double scaledShift)
        {
            // `ScaledPointCross` is the configured cross length times the factor. For example, 2 ×
            // 96 / 25.4 ≈ 7.56 pixels.
            PaperScale = (float)scaledShift; //pixels per mm
            ScaledPointCross = PgmSet.GetViewSettings.PointCrossLength;
            ScaledPointCross *= scaledShift;
            
        }
        public void SetRectangle(Base.Drawing.Rectangle data)
        {
            // Updates only the rectangle and display centres. Bitmap shifts, pixel factors and the
            // finger offset wait for `SetScreenConstants`.
            DrawingRectangle = data;
            DisplayXCentre = ViewStart.X + (DrawingRectangle.Right + DrawingRectangle.Left) / 2;
            DisplayYCentre = ViewStart.Y + (DrawingRectangle.Bottom + DrawingRectangle.Top) / 2;

        }

        /// <summary>
        /// used for plotting
        /// </summary>
        public void SetCurrentPlot(CurrentSettingsPlot plot, bool plotNow, int textScale)
        {
            // Switches every `PlotOrDraw*` property between plot and screen settings.
            // `TextScaleUp` is also taken from this call.
            PlotActive=plotNow;
            CurrentPlot = plot;

            TextScaleUp = textScale;
        }

        /// <summary>
        /// just what it says.
		/// </summary>
		public void SetPlotPage()
        {

        }

        /// <summary>
        /// convert world coordinates to plot output coordinates
        /// </summary>
        public void TransformPoints(JaltaRa.PointD[] ptsc)
        {
            // DXF export to file keeps world coordinates, so the points are returned untouched.
            // Otherwise each point is rotated (when a rotation is set) and mapped to device space
            // in place.
            if (CurrentPlot.DXF_Export_To_File)
                return;
            for(int i= 0; i < ptsc.Length; i++)
            {
                double east = ptsc[i].X;
                double north = ptsc[i].Y;
                WorldToDevice(ref east, ref north, true);
                ptsc[i].X = east;
                ptsc[i].Y = north;
            }
        }

        /// <summary>
        /// convert world coordinates to plot output coordinates
        /// </summary>
        public void TransformPoint(ref double east, ref double north)
        {
            if (CurrentPlot.DXF_Export_To_File)
                return;
            WorldToDevice(ref east, ref north, true);
        }
        /// <summary>
        /// convert world coordinates to plot output coordinates
        /// </summary>
        public void TransformPoint(JaltaRa.PointD pt)
        {
            if (CurrentPlot.DXF_Export_To_File)
                return;
            WorldToDevice(pt, true);
        }

        public double GetLastWorldDisplayDistance(int pos, double rx, double ry, double rz)
        {
            // Picks which of rx, ry, rz to show for a readout position code, according to the
            // console's main axis. An unknown code or axis returns 0.
            switch (pos)
            {
                case 323:
                    {
                        switch (DGS.mainAxis)
                        {
                            case "XY":
                                return rx;
                            case "ZX":
                                {
                                    if (DGS.IsDGSMill)
                                        return rz;
                                    return rx;
                                }
                            case "XZ":
                                return rx;
                            case "YZ":
                                return ry;
                        }
                        return 0;
                    }
                case 324:
                    {
                        switch (DGS.mainAxis)
                        {
                            case "XY":
                                return ry;
                            case "ZX":
                                {
                                    if (DGS.IsDGSMill)
                                        return rz;
                                    // For the ZX axis on a non-mill machine, the ry value is
                                    // doubled while `DGSDiameterOverride` is true. For example,
                                    // 12.5 is returned as 25.0.
                                    if (DGSDiameterOverride)
                                        return ry* 2.0;
                                    return ry;
                                }
                            case "XZ":
                            case "YZ":
                                return rz;
                        }
                        return 0;
                    }
                case 325:
                    {
                        switch (DGS.mainAxis)
                        {
                            case "XY":
                                return rz;
                            case "ZX":
                                {
                                    if (DGS.IsDGSMill)
                                        return ry;
                                    return rz;
                                }
                            case "XZ":
                                return ry;
                            case "YZ":
                                return rx;
                           
                        }
                        return 0;
                    }
            }
            return 0;
        }
        /// <summary>
        /// Display-form east and north. The doubling in the ZX non-mill case only applies on
        /// Android.
        /// </summary>
        public JaltaRa.PointD GetLastWorldDisplayPosition()
        {
			return new JaltaRa.PointD(GetLastWorldDisplayCoordinate(302, true), 
				GetLastWorldDisplayCoordinate(304, true));
        }

        /// <summary>
        /// Same coordinates without any display-only doubling.
        /// </summary>
        public JaltaRa.PointD GetLastWorldCoordinatePosition()
        {
            return new JaltaRa.PointD(GetLastWorldDisplayCoordinate(302, false),
                GetLastWorldDisplayCoordinate(304, false));
        }

        public double GetLastWorldDisplayCoordinate(int pos, bool displayOnly) {
            // Display-only adjustments are limited to Android. Every other platform gets raw
            // values.
            if (!Base.Platform.IsAndroid)
                displayOnly = false;
            // While DGS is active and not in mouse mode, coordinates come from the pan manager's
            // mandrel readouts, remapped per axis. Otherwise they come from the last mouse world
            // point and its stored height.
            if (DGS.active && !IsDGSMouseInUse)
            {
                switch (pos)
                {
                    case 302: //east
                        {
                            switch (DGS.mainAxis)
                            {
                                case "XY":
                                    return PanMng.GetMandrelDisplay_X();
                                case "ZX":
                                    {
                                        if (DGS.IsDGSMill)
                                            return PanMng.GetMandrelDisplay_Z();
                                        return PanMng.GetMandrelDisplay_X();
                                    }
                                case "XZ":
                                    return PanMng.GetMandrelDisplay_X();
                                case "YZ":
                                    {
                                        return PanMng.GetMandrelDisplay_Y();
                                    }
                            }
                            return 0;
                        }
                    case 304: //north
                        {
                            switch (DGS.mainAxis)
                            {
                                case "XY":
                                    return PanMng.GetMandrelDisplay_Y();
                                case "ZX":
                                    {
                                        if (DGS.IsDGSMill)
                                            return PanMng.GetMandrelDisplay_X();
                                        // For the ZX non-mill case, north is the Y readout,
                                        // doubled only for the Android display form. For example,
                                        // Y 12.5 shows as 25.0.
                                        if (!displayOnly)
                                        {
                                            return PanMng.GetMandrelDisplay_Y();
                                        }
                                        else
                                        {
                                            return PanMng.GetMandrelDisplay_Y() * 2.0;
                                        }
                                    }
                                case "XZ":
                                    return PanMng.GetMandrelDisplay_Y();
                                case "YZ":
                                    {
                                        return PanMng.GetMandrelDisplay_X();
                                    }
                            }
                            return 0;
                        }
                    case 306: //height
                        {
                            switch (DGS.mainAxis)
                            {
                                case "XY":
                                    return PanMng.GetMandrelDisplay_Z();
                                case "ZX":
                                    {
                                        if (DGS.IsDGSMill)
                                            return PanMng.GetMandrelDisplay_Y();
                                        return PanMng.GetMandrelDisplay_Z();
                                    }
                                case "XZ":
                                    {
                                        return PanMng.GetMandrelDisplay_Y();
                                    }
                                case "YZ":
                                    {
                                        return PanMng.GetMandrelDisplay_X();
                                    }
                            }
                            return 0;
                        }
                }
            }
            else
            {
                // Mouse mode and non-DGS mode share the last mouse world point, and height uses
                // `LastMouseWorldPointZ`. A position code other than the three listed falls
                // through to 0.
                switch (pos)
                {
                    case 302:
                        return LastMouseWorldPoint.e;
                    case 304:
                        return LastMouseWorldPoint.n;
                    case 306:
                        return LastMouseWorldPointZ;
                }
            }
            return 0;
        }
        /// <summary>
        /// Two-axis variant with no axis remapping: mandrel X and Y under DGS console mode,
        /// otherwise the last mouse world point.
        /// </summary>
        public  double GetLastWorldDisplayCoordinate(bool east)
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
                return LastMouseWorldPoint.n;
            return LastMouseWorldPoint.e;
        }
		/// <summary>
		/// Mandrel Z under console mode, otherwise the stored mouse height.
		/// </summary>
		public double GetLastWorldDisplayZCoordinate()
		{
			if(DGS.active && !IsDGSMouseInUse)
				return PanMng.GetMandrelDisplay_Z();
			return LastMouseWorldPointZ;
		}
        public int GetZeroPosTicks(CommonSettings.Symbols.LatheAxis axis, double enteredCoord, int freezeTicks, bool refTool)
        {
            switch (axis)
            {
                case CommonSettings.Symbols.LatheAxis.X:
                    return PanMng.GetMandrelExpPosTicks_X();
                case CommonSettings.Symbols.LatheAxis.Y:
                    // Y is derived from the frozen tick count minus the entered coordinate in
                    // ticks, truncated. For example, freeze 1000, coordinate 5 and tick step 0.01
                    // give 500.
                    return freezeTicks - (int)(enteredCoord / PanMng.GetTickStepY());
                case CommonSettings.Symbols.LatheAxis.Z:
                    return PanMng.GetMandrelExpPosTicks_Z();
                default:
                    return 0;
            }
        }
        public string GetLastRelativeDistanceSign(int pos, double rx, double ry, double rz, bool alwaysPositive = false)
        {
            // The label text comes from the tool manager for this position, axis and lathe flag.
            // Only the sign character is decided here.
            string xyz = DGSToolManager.GetXYZText(pos, DGS.mainAxis, DGS.IsDGSLathe);
            
            bool positive = false;
            if (DGS.active)
            {
                switch (pos)
                {
                    case 326: //relative x
                        {
                             // Values down to -0.0005 count as positive, so a near-zero value that
                             // would display as zero keeps the positive mark. When DGS is not
                             // active, `positive` stays false and the suffix is "-".
                             positive = (rx >= -0.0005);
                        }
                        break;
                    case 327: //relative y
                        {
                            positive = (ry >= -0.0005);
                            if (alwaysPositive)
                                positive = true;
                        }
                        break;
                    case 328: //relative z
                        {
                            positive = (rz >= -0.0005);
                            
                        }
                        break;
                }
            }
            
            return xyz + (positive ? " " : "-");
        }
        public string GetLastWorldDisplayCoordinateSign(int pos)
        {
            string xyz = DGSToolManager.GetXYZText(pos, DGS.mainAxis, DGS.IsDGSLathe);
            
            bool positive = false;
            // Under console mode the sign compares the expected tick position (plus one tick of
            // slack) with the zero tick position.
            if (DGS.active && !IsDGSMouseInUse)
            {
                switch (pos)
                {
                    case 301:
                        {
                            int pt = PanMng.GetMandrelZeroPosTicks_X();
                            positive = (PanMng.GetMandrelExpPosTicks_X() + 1) >= pt;
                            break;
                        }
                    case 303:
                        {
                            int pt = PanMng.GetMandrelZeroPosTicks_Y();
                            positive = (PanMng.GetMandrelExpPosTicks_Y() + 1) >= pt;
                            // A lathe Y readout is marked positive regardless of ticks.
                            if (DGS.IsDGSLathe)
                                positive = true;
                            break;
                        }
                    case 305:
                        {
                            positive = (PanMng.MandrelExpectedPosTicksZ + 1) >= PanMng.MandrelZeroPosTicksZ;
                            break;
                        }
                }
            }
            else
            {
                // Outside console mode the sign comes from the last mouse world point and height
                // with the same -0.0005 tolerance, in the mill and the other branch alike.
                if (DGS.IsDGSMill)
                {
                    switch (pos)
                    {
                        case 301:
                            positive = (LastMouseWorldPoint.e >= -0.0005);
                            break;
                        case 303:
                            positive = (LastMouseWorldPoint.n >= -0.0005);
                            break;
                        case 305:
                            positive = (LastMouseWorldPointZ >= -0.0005);
                            break;
                    }
                }
                else
                {
                    switch (pos)
                    {
                        case 301:
                            positive = (LastMouseWorldPoint.e >= -0.0005);
                            break;
                        case 303:
                            positive = (LastMouseWorldPoint.n >= -0.0005);
                            break;
                        case 305:
                            positive = (LastMouseWorldPointZ >= -0.0005);
                            break;
                    }
                }
            }
            return xyz + (positive ? " " : "-");
       }
        public float GetPixelsForPaperHeight(double height)
        {
            return GetPixelsForPaperHeight(height, false);
        }
        public float GetFixedSymbolHeight()
        {
            return (DGS.symbolHeight / GetPixelsForPaperHeight(1) );
        }
		public float GetPixelsForPaperHeight(double height, bool fixedHeight)
        {
			// Converts a text height to pixels. Heights below 0.001 are replaced by 2.5 before any
			// scaling.
			double pixelHeight = height;			

            if(pixelHeight < 0.001)
                pixelHeight = 2.5;  //development default if entry is empty.

            // Console drawing forces fixed height, so text keeps its physical size regardless of
            // zoom.
            if (ConsoleAvailable && DrawConsoleNow)
                fixedHeight = true;
                
            // Plot heights are multiplied by a fixed factor and skip the screen maths.
            if (PlotActive)
                pixelHeight *= 0.03937008;
            else
            {
                if (!fixedHeight)
                {
                    // Zoom-scaled height works out to height × text scale / GetScale × pixels per
                    // millimetre. For example, 2.5 with text scale 500, GetScale 500 and 96 pixels
                    // per inch gives about 9.45 pixels. A text scale of 0 produces 0, which the
                    // floor below raises to 0.03.
                    double scaledTextBaseOne = (1000.0 / PlotOrDrawTextScale);
                    pixelHeight *= (1.0 / scaledTextBaseOne);
                    pixelHeight /= GetScale();
                    pixelHeight *= pixelsPerInchX / 25.4 * 1000.0;
                    

                }
                else
                {
                    
                    pixelHeight *= pixelsPerInchX / 25.4;
                }
                
            }
			 
			// Rounds to two decimals and enforces a 0.03 minimum, so text never vanishes entirely.
			pixelHeight = System.Math.Round(pixelHeight, 2);
            if (pixelHeight < 0.03f)
                pixelHeight = 0.03;
            return (float)pixelHeight;
        }
        /// <summary>
        /// construct smooth zoom for high res
        /// starts when zoomattribues is received
        /// </summary>
        public void ZoomStart()
        {
            // The first call starts a smooth zoom with a count of 10 and records the world points
            // at the view's top-left pixel and one drawing-size further right and down. Later
            // calls raise both counters equally, keeping their gap.
            if (!PaintMng.ZoomInProgress)
            {
                PaintMng.ZoomInProgress = true;
                PaintMng.ZoomRequested = true;
                PaintMng.ZoomCount = 10;
                PaintMng.ZoomCountPrev = 0;

                // Recorded corners are what `GetZoomSourceRectangle` maps back to bitmap pixels
                // while the zoom runs.
                PaintMng.ZoomStartFrom.Copy(ScreenToWorldD(ViewStart.X, ViewStart.Y));
                PaintMng.ZoomStartTo.Copy(PaintMng.ZoomStartFrom.X + ScreenToWorldWidth(DrawingRectangle.Width),
                    PaintMng.ZoomStartFrom.Y - ScreenToWorldHeight(DrawingRectangle.Height));


                SetDGSFocusPoint(true,false);
            }
            else
            {
                // Raising both counters leaves the number of `ZoomStop` calls needed unchanged.
                PaintMng.ZoomCount++;
                PaintMng.ZoomCountPrev++;
            }

        }
        /// <summary>
        /// end smooth zoom indicate when down
        /// </summary>
        public bool ZoomStop()
        {
			// Each call lowers the count until it reaches the previous count. After a single
			// `ZoomStart` that takes 10 calls returning false, and the 11th records fresh corners,
			// clears the flags and returns true.
			if(PaintMng.ZoomInProgress)
			{
                if (PaintMng.ZoomCountPrev >= PaintMng.ZoomCount)
                {


                    PaintMng.ZoomStartFrom.Copy(ScreenToWorldD(ViewStart.X, ViewStart.Y));
                    PaintMng.ZoomStartTo.Copy(PaintMng.ZoomStartFrom.X + ScreenToWorldWidth(DrawingRectangle.Width),
                        PaintMng.ZoomStartFrom.Y - ScreenToWorldHeight(DrawingRectangle.Height));

                    PaintMng.ZoomInProgress = false;
                    PaintMng.ZoomRequested = false;
                    PaintMng.ZoomCount = 0;
                    PaintMng.ZoomCountPrev = 0;
                    return true;
                }
                else
                {
                    PaintMng.ZoomCount--;
                    return false;
                }
            }
            return false;
        }
        public Base.Drawing.PointF[] GetZoomDestinationPoints()
        {
            // Three corners of the view (top-left, top-right, bottom-left), with `ViewStart`
            // included, as a destination parallelogram.
            return new Base.Drawing.PointF[] { new Base.Drawing.PointF((float)ViewStart.X, (float)ViewStart.Y),
                                new Base.Drawing.PointF((float)ViewStart.X + DrawingRectangle.Width, (float)ViewStart.Y),
                                new Base.Drawing.PointF((float)ViewStart.X, (float)ViewStart.Y + DrawingRectangle.Height)};
        }
       
        public RectangleF GetZoomSourceRectangle()
        {
			// Without a zoom in progress the source is the whole drawing rectangle at the origin.
			if(!PaintMng.ZoomInProgress)
                return new RectangleF(0F, 0F, (float)DrawingRectangle.Width, (float)DrawingRectangle.Height);
			
            Base.Drawing.PointF convSourceFrom = WorldToBitmapF2(PaintMng.ZoomStartFrom);
            Base.Drawing.PointF convSourceTo = WorldToBitmapF2(PaintMng.ZoomStartTo);
            
            // Widens the source box by twice 96% of its starting bitmap position on each side. For
            // example, a start at X 10 moves to 10 - 19.2 = -9.2 and the end moves right by 19.2.
            float xshift = convSourceFrom.X * 0.96f;
            float yshift = convSourceFrom.Y * 0.96f;
            
            convSourceFrom.X += -xshift * 2f;
            convSourceFrom.Y += -yshift * 2f;
            convSourceTo.X += xshift * 2f;
            convSourceTo.Y += yshift * 2f;

            return new RectangleF(convSourceFrom.X, convSourceFrom.Y, convSourceTo.X - convSourceFrom.X, convSourceTo.Y - convSourceFrom.Y);
        }
        public string[] GetZoomAndCoordinatesText()
		{

            // East and north texts come from the display coordinate source, so they show mandrel
            // values under console mode.
            string EastText = string.Format("{0}: {1}",
                App.PgmSet.GetUnitSettings.CoordinateEastSymbol,
                App.PgmSet.CoordinateText(GetLastWorldDisplayCoordinate(true)));
            string NorthText = string.Format("{0}: {1}",
                App.PgmSet.GetUnitSettings.CoordinateNorthSymbol,
                App.PgmSet.CoordinateText(GetLastWorldDisplayCoordinate(false)));

			
			float scale = GetScale();
			string ScaleText = null;

            // Scales of 1 or more print as "1:" plus the integer. For example, 250.7 prints as "1:
            // 250". Smaller scales print their inverse, so 0.25 prints as "AS:    4:1".
            if (scale >= 1f)
                ScaleText = "1:" + string.Format("{0,5}", (int)scale);
            else
                ScaleText = "AS:" + string.Format("{0,5}", (int)(1f / scale)) + ":1";
			if (App.PgmSet.EastFirst)
                return new string[] {EastText,NorthText,ScaleText};
            
            return new string[] { NorthText, EastText, ScaleText };
            
        }

        public float GetZoom()
        {
            // Reports the zoom from `SetZoom` divided by 1.1.
            return (float)zoom/1.1F;
        }
        public float GetScale()
        {
            // A zero scale reads as 1 so callers never divide by zero. Otherwise the value is
            // scale / 1.1, the same factor used in the zoom text.
            if (SurveyMaths.iszero(scale))
                return 1F;
            
            return (float)scale / 1.1F;
        }

        public float GetScaleActual()
        {
            if (SurveyMaths.iszero(scale))
                return 1F;

            return (float)(scale);
        }

        public bool GetSleepOnClose()
        {
            return DGS != null && CommonSettings.CStools.IsTrue(DGS.shutdown);
        }
        public int GetDGSZoom()
        {
            // Scale 500 gives 1000 / 500 × 1000 = 2000. A zero scale reads as 1 and gives 1000000.
            return (int)(1000F / GetScaleActual() * 1000F);
        }

        public void GetDrawingExtents(ref float width, ref float height)
        {
			// Returns the plot device size while plotting, otherwise the drawing rectangle size.
			if(PlotActive)
			{
				width = DeviceRect.Width;
                height = DeviceRect.Height;
                return;
			}
			
		    width = DrawingRectangle.Width;
			height = DrawingRectangle.Height;
        }

        public PointD[] GetScreenWorldRectangle()
        {
            return GetScreenWorldRectangle(2);
        }
        /// <summary>
        /// get screen extents in world coordinates
        /// </summary>
        public PointD[] GetScreenWorldRectangle(int factor)
        {
            // A factor of 0 is treated as 2. With 2 the result spans the whole drawing, and with 4
            // a centred box half the size. The first point is the top-left pixel (min east, max
            // north) and the second the bottom-right.
            if (factor == 0)
                factor = 2;
            PointI mid = GetScreenCentrePoint();
            Base.Drawing.Rectangle clip = GetScreenRectangle();

            PointI a = new PointI(mid.X - (clip.Width / factor), mid.Y - (clip.Height / factor));
            PointI b = new PointI(mid.X + (clip.Width / factor), mid.Y + (clip.Height / factor));

            return new PointD[] {ScreenToWorldD(a.X, a.Y),
                                ScreenToWorldD(b.X, b.Y)};
        }

        public Base.Drawing.PointF[] GetScreenRectanglePointsF()
        {
            return GetScreenRectanglePointsF(2);
        }
        /// <summary>
        /// get screen extents in bitmap coordinates
        /// </summary>
        public Base.Drawing.PointF[] GetScreenRectanglePointsF(int factor)
        {
            // While plotting, the device rectangle corners are returned and `factor` is not used.
            if (PlotActive)
            {
                
                return new Base.Drawing.PointF[]{new Base.Drawing.PointF(DeviceRect.Left,DeviceRect.Top),
                    new Base.Drawing.PointF(DeviceRect.Right   ,DeviceRect.Bottom)
                };
            }
            if (factor == 0)
                factor = 2;
            PointI mid = GetScreenCentrePoint();
            Base.Drawing.Rectangle clip = GetScreenRectangle();

            PointI a = new PointI(mid.X - (clip.Width / factor), mid.Y - (clip.Height / factor));
            PointI b = new PointI(mid.X + (clip.Width / factor), mid.Y + (clip.Height / factor));

            return new Base.Drawing.PointF[] {new Base.Drawing.PointF(a.X, a.Y),
                                new Base.Drawing.PointF(b.X, b.Y)};
        }

        public Base.Drawing.Rectangle GetScreenRectangle()
        {
            // Drawing rectangle size at the origin, without `ViewStart`.
            return new Base.Drawing.Rectangle(0, 0, DrawingRectangle.Width, DrawingRectangle.Height);
        }
        /// <summary>
        /// device width screen drawingrectangle width 
        /// inflate by choice. 1=100%, larger clips
        /// </summary>
        public RectangleF GetScreenRectangleF(float inflate)
        {
            if (PlotActive)
                return DeviceRect;

            // An inflate above 1 returns a box starting at minus inflate times the size, spanning
            // twice that. For example, 1.5 on an 800 wide rectangle gives X -1200, width 2400.
            // While plotting, the device rectangle is returned instead.
            if (inflate > 1.0)
            {
                Base.Drawing.PointF inflateSize = new Base.Drawing.PointF(-DrawingRectangle.Width * inflate, -DrawingRectangle.Height * inflate);
                return new RectangleF(inflateSize.X, inflateSize.Y, DrawingRectangle.Width * inflate * 2, DrawingRectangle.Height * inflate * 2);
            }
            else
                return new RectangleF(0, 0, DrawingRectangle.Width, DrawingRectangle.Height);
        }

        public PointI GetDisplayDeviceCentrePoint()
        {
            // Centre of the full device, independent of the drawing rectangle and `ViewStart`.
            return new PointI(DisplayDeviceSize.Width / 2, DisplayDeviceSize.Height / 2);
        }
        public PointI GetScreenCentrePoint() {
            // Centre of the drawing area offset by `ViewStart`.
            return new PointI(ViewStart.X + DrawingRectangle.Width / 2, ViewStart.Y + DrawingRectangle.Height / 2);
		}
		public PointI GetAdjustedScreenPoint(PointI point)
		{
			// Turns an absolute pixel into one relative to the view start.
			return new PointI(point.X - ViewStart.X,point.Y - ViewStart.Y);
		}

        public Base.Drawing.Rectangle GetAdjustedViewPort(Base.Drawing.Rectangle rect)
        {
            return rect;
        }
        /// <summary>
        /// returns a polygon enclosing the screen rectangle area
        /// </summary>
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(Base.Drawing.Rectangle rect)
        {
            // Takes the rectangle's bottom-left pixel as the low world corner and its top-right as
            // the high one, because screen Y runs opposite to north.
            return GetWorldPolygonSides(ScreenToWorld(rect.X, rect.Y + rect.Height)
                , ScreenToWorld(rect.X + rect.Width, rect.Y));

        }
        /// <summary>
        /// returns a closed polygon from bottom left and top right world points
        /// </summary>
        public static Base.Drawing.WorldPoint[] GetWorldPolygonSides(PointW bl, PointW tr)
        {
            // Closed five-point ring, ending where it started, in the order bottom-left,
            // bottom-right, top-right, top-left.
            return new Base.Drawing.WorldPoint[] {
                new Base.Drawing.WorldPoint(bl.e, bl.n),
                new Base.Drawing.WorldPoint(tr.e, bl.n),
                new Base.Drawing.WorldPoint(tr.e, tr.n),
                new Base.Drawing.WorldPoint(bl.e, tr.n),
                new Base.Drawing.WorldPoint(bl.e, bl.n)
            };
        }
        /// <summary>
        /// sets the polygon to match the enclosing rectangle
        /// this is preset to zero rotational even if the controlling mcd is rotated
        /// this ensures the drawing never clips with a rotated screen
        /// </summary>
        public void SetWorldPolygonSides(Base.Drawing.Rectangle rect, Base.Drawing.WorldPoint[] poly)
        {
            PointW ll = ScreenToWorld(rect.X, rect.Y + rect.Height);
            PointW tr = ScreenToWorld(rect.X + rect.Width, rect.Y);

            // Only a five-point array is filled. Any other length leaves `poly` untouched.
            if (poly.Length == 5)
            {
                poly[0].Copy(ll.e, ll.n);
                poly[1].Copy(tr.e, ll.n);
                poly[2].Copy(tr.e, tr.n);
                poly[3].Copy(ll.e, tr.n);
                poly[4].Copy(ll.e, ll.n);
            }
        }
        /// <summary>
        /// returns a polygon enclosing the touch point
        /// that will always be at least a finger wide
        /// </summary>
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(int x, int y, bool inflate)
        {
			PointI sn = new PointI(x, y);
			// Builds the snap handle rectangle around the pixel (widened for a finger when asked
			// and DGS is active) and returns its world polygon.
			return (GetWorldPolygonSides(GetDrawnSnapHandleRectangle(sn,inflate)));
        }
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(PointI pnt)
        {
            return (GetWorldPolygonSides(GetDrawnSnapHandleRectangle(pnt, false)));
        }
        public Base.Drawing.WorldPoint[] GetWorldPolygonSides(PointI pnt, bool inflate)
        {
            return (GetWorldPolygonSides(GetDrawnSnapHandleRectangle(pnt, inflate)));
        }
        public double GetWorldFingerSnapHandleWidth()
        {
            // Half an inch of screen expressed in world units.
            return ScreenToWorldWidth((int)(pixelsPerInchX / 2.0));
        }
        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangleInflated(PointD pointD)
        {
            return GetDrawnSnapHandleRectangle(WorldToScreen(pointD), true);
        }
        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(PointD pointD)
        {
            return GetDrawnSnapHandleRectangle(pointD, false);
        }
        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(PointD pointD, bool BitmapOrScreen)
        {
            if (BitmapOrScreen)
                return GetDrawnSnapHandleRectangle(WorldToBitmap(pointD),false);
            return GetDrawnSnapHandleRectangle(WorldToScreen(pointD),false);
        }
        public Base.Drawing.Rectangle GetDrawnHandleRectangle(PointD pointd, bool bitmapOrScreen) {
            var pt = (bitmapOrScreen ? WorldToBitmap(pointd) : WorldToScreen(pointd));
			return new Base.Drawing.Rectangle(pt.X - PgmSet.Handle / 2, pt.Y - PgmSet.Handle / 2, PgmSet.Handle, PgmSet.Handle);
        }
        public int GetAdjustedSnapHandleWidth()
        {
            // The pixels-per-inch factors cancel, so the width is the configured snap handle width
            // × 1.1 truncated. For example, 20 gives 22.
            float handleWidthPercent = (PgmSet.SnapHandleWidth / (float)pixelsPerInchX) * 100;

            return (int)((float)pixelsPerInchX * handleWidthPercent * 1.1f / 100f);
        }
        public double GetAdjustedSnapHandleWorldWidth()
        {
            return ScreenToWorldWidth(GetAdjustedSnapHandleWidth());
        }
        public Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(PointI point, bool adjustForFinger)
        {
            int width = GetAdjustedSnapHandleWidth();
            int adjustedy = point.Y;
            // Under DGS with finger adjustment, a slide (mouse held over 300 ms) lifts the box by
            // the finger offset. A tap instead triples the width, for example 22 to 66.
            if (adjustForFinger && IsDGS) {
                if (IsDGSMouseSliding())
                    adjustedy -= FingerOffset * App.IsHighRes;
                else
                    width *= 3;
            }
            
            return new Base.Drawing.Rectangle(point.X - (width / 2), adjustedy - (width / 2), width, width);
            
        }

        /// <summary>
        /// text scale for plot or draw
        /// </summary>
        public float PlotOrDrawTextScale { 
			get{
				// Plot text scale while plotting, otherwise the draw text scale.
				if(PlotActive)
					return CurrentPlot.PlotTextScaleInput;
				return TextScaleUp;
			}
		}

        public bool PlotOrDrawPointCross(double height, string code)
        {
            
            // Plot settings decide while plotting. For the DGS product mode, only point codes
            // accepted by `IsDGSPointCrossCode` get a cross, and only when point symbols are on.
            if (PlotActive)
                return CurrentPlot.PointCross;

            if (IsDGSMeltaDexOnly)
            {
                // Point crosses for bridge points on lathe program i/e profiling to tangent for thin solid section to join pulley sections.
                return File_MCD.MC_Constants.IsDGSPointCrossCode(code) && PgmSet.GetViewSettings.PointSymbol;
            }
            if (!PgmSet.GetViewSettings.Draw2dCross && !PgmSet.GetViewSettings.Draw3dCross)
                return false;

            // A point whose height equals the null height uses the 2D cross setting. Every other
            // point uses the 3D setting.
            if (JaltaRa.SurveyMaths.isequal(height, PgmSet.NULLHeightWorld))
                return PgmSet.GetViewSettings.Draw2dCross;

            return PgmSet.GetViewSettings.Draw3dCross;
            
        }
        /// <summary>
        /// PlotOrDrawPointCross Cross
        /// </summary>
        public float PointCrossHeight
        {
            get
            {
                // Plot crosses use the plot paper height converted at fixed size, and screen
                // crosses use the size from `SetScaledSettings`.
                if (PlotActive)
                    return (float)GetPixelsForPaperHeight(CurrentPlot.DXF_Point_Cross_Paper_Height, true);
                else
                    return (float)ScaledPointCross;
            }
        }
        public double Rotation
        {
            // Text rotation comes from the plot settings only. On screen it is always 0.
            get { if (PlotActive)
                    return CurrentPlot.PlotTextRotation;
				
				return 0;
            }
        }
        /// <summary>
        /// smoothed arc contours or multiple line segment ssections of string of two point lines
        /// </summary>
        public bool PlotOrDrawSmoothContours
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.DXF_Smooth_Contour_Lines;
                else
                    return PgmSet.GetViewSettings.DrawContoursSmooth;
            }
        }

        /// <summary>
        /// line style set from print, dxf or draw
        /// </summary>
        public bool PlotOrDrawLineStyle
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.LineStyle;
                else
                    return PgmSet.GetViewSettings.LineStyle;
            }
        }

        /// <summary>
        /// point cross style set from print,dxf or draw
        /// </summary>
        public bool PlotOrDrawSymbol
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.PointSymbol;
                else
                    return PgmSet.GetViewSettings.PointSymbol;
            }
        }

        /// <summary>
        /// pen thickness according to settings print,dxf or draw
        /// </summary>
        public bool PlotOrDrawLineThickness
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.LineThickness;
                else
                    return PgmSet.GetViewSettings.LineThickness;
            }
        }

        /// <summary>
        /// display control for text  on screen
        /// </summary>
        public bool PlotOrDrawText
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.PlotText;
                else
                    return PgmSet.GetViewSettings.DrawText;
            }
        }


        /// <summary>
        /// display control for Images
        /// </summary>
        public bool PlotOrDrawImages
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.PlotImages;
                else
                    return PgmSet.GetViewSettings.DrawImages;
            }
        }

        public int PointHeightDecimals
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.DXF_Point_Height_Decimals;
                else
                    return PgmSet.GetUnitSettings.DecimalsHeight;
            }
        }
        public bool PointHeightCentred
        {
            get
            {
                if (PlotActive)
                    return CurrentPlot.DXF_Point_Height_Centred;
                else //screen
                    return false;
            }
        }

        /// <summary>
        /// get plot or draw height text paper heights
        /// </summary>
        public float[] PointAttributeTextHeights
        {
            get
            {
                if (PlotActive)
                {
                    return new float[] { (float)CurrentPlot.DXF_Point_Number_Paper_Height,
                                               (float)CurrentPlot.DXF_Spot_Paper_Height,
                                               (float)CurrentPlot.DXF_Point_Code_Paper_Height};
                }
                return new float[] {
						(float)(PgmSet.GetViewSettings.FontHeightPoint),
						(float)(PgmSet.GetViewSettings.FontHeightHeight),
						(float)(PgmSet.GetViewSettings.FontHeightCode)};

            }
        }

        /// <summary>
        /// get plot or draw height text pixel heights
        /// </summary>
        public float[] PointAttributeTextHeightsPixels
        {
            get
            {
                if (PlotActive)
                {
                    // DXF targets keep paper heights as they are. Other plots and the screen
                    // convert each height to pixels at fixed size. Entry order is number, height,
                    // code.
                    if (CurrentPlot.Target_DXF)
                        return new float[] { (float)CurrentPlot.DXF_Point_Number_Paper_Height,
                                               (float)CurrentPlot.DXF_Spot_Paper_Height,
                                               (float)CurrentPlot.DXF_Point_Code_Paper_Height};

                    return new float[] { (float)GetPixelsForPaperHeight(CurrentPlot.DXF_Point_Number_Paper_Height, true),
                                               (float)GetPixelsForPaperHeight(CurrentPlot.DXF_Spot_Paper_Height, true),
                                               (float)GetPixelsForPaperHeight(CurrentPlot.DXF_Point_Code_Paper_Height, true)};
                }
                else
                {
                    return new float[]{(float)(GetPixelsForPaperHeight(PgmSet.GetViewSettings.FontHeightPoint, true)),
						(float)(GetPixelsForPaperHeight(PgmSet.GetViewSettings.FontHeightHeight, true)),
						(float)(GetPixelsForPaperHeight(PgmSet.GetViewSettings.FontHeightCode, true))};
                }
            }
        }

        public string[] PointAttributeFontNames
        {
            get
            {
                if (PlotActive)
                {
                    // Plots use one attribute font for all three entries. The screen has a
                    // separate font per attribute.
                    return new string[] {CurrentPlot.PlotAttrFont,
                                               CurrentPlot.PlotAttrFont,
                                               CurrentPlot.PlotAttrFont };
                }
                else
                {
                    return new string[] {PgmSet.GetViewSettings.FontPoint,
                                               PgmSet.GetViewSettings.FontHeight,
                                               PgmSet.GetViewSettings.FontCode };
                }
            }
        }

        public bool[] PointAttributeDisplayFlags
        {
            get
            {
                if (PlotActive)
                {
                    return new bool[] { CurrentPlot.DXF_Point_Number, CurrentPlot.DXF_Point_Height,
                                               CurrentPlot.DXF_Point_Code};
                }
                else
                {
                    return new bool[] { PgmSet.DisplayPointNo, PgmSet.DisplayPointHeight, PgmSet.DisplayPointCode};
                }
            }
        }


        public void SavePreviousExtentsAndLastPointW(File_MCD.MCheader headIn)
        {
            // Copies `LastPointWorld` first and writes its `e` and `n` back after saving, so the
            // call leaves those coordinates as they were.
            PointW pt = new PointW(LastPointWorld);
            SavePreviousExtents(headIn);
            LastPointWorld.e = pt.e;
            LastPointWorld.n = pt.n;
        }

        public void SavePreviousExtents(File_MCD.MCheader headIn)
        {
            // Pushes unless the top entry has the same minimum east and north. Only the minimum
            // corner is compared, so a change that keeps that corner is not pushed.
            bool pushDetails = true;

            if (_extentsStack.Count > 0) {
                File_MCD.MCheader head = null;
				if(_extentsStack.TryPeek(out head))
                {
                    // Pushes a new copy so later edits to `headIn` do not alter the history.
                    pushDetails = (!JaltaRa.SurveyMaths.issamepoint(head.smine, headIn.smine) 
								|| !JaltaRa.SurveyMaths.issamepoint(head.sminn,headIn.sminn));
                }
            }

            if (pushDetails)
            {
                _extentsStack.Push(new File_MCD.MCheader(headIn));

                // Beyond 50 entries the stack is trimmed.
                int SavedpointCount = 50;

                if (_extentsStack.Count > SavedpointCount)
                {
                    File_MCD.MCheader[] heads = new File_MCD.MCheader[_extentsStack.Count];
					_extentsStack.CopyTo(heads, 0);
					_extentsStack.Clear();
									
					// The stack's copy lists the newest entry first, and pushing indices 25 down
					// to 0 rebuilds it with the newest on top. For example, 51 entries shrink to
					// the 26 most recent.
					for(int i = SavedpointCount/2; i > -1;i--)
					{
						_extentsStack.Push(heads[i]);
					}
                }
            }
        }
        public void SaveLastExtents(File_MCD.MCheader headIn)
        {
            // Snapshot for `GetExtentsHaveChanged`, taken together with the current zoom.
            lastExtents.Copy(headIn);
            lastZoom = zoom;
        }
        public bool GetExtentsHaveChanged(File_MCD.MCheader headIn)
        {
            // Outside DGS, or with fewer than two saved extents, the extents are always treated as
            // changed. An unchanged zoom (within 0.001) means not changed. Otherwise only a width
            // difference of more than 1.0 counts.
            if (!DGS.active || _extentsStack.Count < 2)
                return true;

            if (SurveyMaths.isequal(lastZoom, zoom, 0.001))
                return false;

            double lastWidth = lastExtents.ScreenWidth();
            double currentWidth = headIn.ScreenWidth();
            return (!SurveyMaths.isequal(lastWidth, currentWidth, 1.0));
        }

        public int GetPreviousExtentsCount()
        {
            return _extentsStack.Count;
        }
        /// <summary>
        /// Drops the newest saved extents without applying them.
        /// </summary>
        public void RemovePreviousExtents()
        {
            if (_extentsStack.Count > 0)
            {
                File_MCD.MCheader head = null;
				_extentsStack.TryPop(out head);
			}
        }
        public void RestorePreviousExtents(File_MCD.MCheader headIn)
        {
            
            // Pops the newest saved extents into `headIn` and applies them, undoing the last saved
            // zoom or pan. An empty stack leaves the view unchanged.
            if (_extentsStack.Count > 0)
            {
                File_MCD.MCheader head = null;
                _extentsStack.TryPop(out head);
                headIn.SetScreen(head);
                ScreenRatio(headIn);
            }
    
        }
        #region rebuild bitmaps operations - start end clear.



        /// <summary>
        /// start bitmap rebuild for zoom and pan etc.
        /// </summary>
        public void RebuildBitmapsStart()
        {
            // Marks a rebuild in progress, clears the request and captures the current smoothing
            // setting for this rebuild.
            PaintMng.ReBuildBitmapsInProgress = true;
            PaintMng.ReBuildBitmapsRequested = false;
            ContoursSmoothedDisplay = App.PgmSet.GetViewSettings.DrawContoursSmooth;
        }
        /// <summary>
        /// rebuild bitmaps complete on next point rebuild or move complete
        /// </summary>
        public void RebuildBitmapsEnd(bool increment)
        {
            PaintMng.SetRebuildBitmapsComplete(increment);
            // Clearing the pan offset makes `GetPanOrViewStart` return the plain view start for
            // the rebuilt bitmaps.
            PanPoint.Copy(0, 0);
        }

        
        /// <summary>
        /// active again test zoom etc.
        /// </summary>
        public void SetPaintMngAllowViewRefresh(bool RebuildText)
        {
            // Optionally bumps the view id before letting refresh resume.
            if (RebuildText)
                LastViewID++;
            PaintMng.SuspendViewRefresh = false;
        }

        public int SetPaintMngDrawAll()
        {
            return PaintMng.SetReDrawAllNow(false);
        }
        public int SetPaintMngDrawAll(bool saveCounters)
        {
            return PaintMng.SetReDrawAllNow(saveCounters);
        }
        public void RequestRebuildNow()
        {
            PaintMng.RebuildAllRequested = true;
        }
        /// <summary>
        /// request recalculated rebuild properties bitmap for views control otherwise this is automatic
        /// </summary>
        public void RequestRebuildNow(bool KeepSelections)
        {
            // Records whether selections survive before raising the rebuild request.
            PaintMng.KeepSelections = KeepSelections;
            RequestRebuildNow();

        }
        /// <summary>
        /// depricated v 1.2.a
        /// </summary>
        public void RequestReDrawAllNow()
        {
            if (!IsPaintMngReBuildBitmapsInProgress())
                PaintMng.SetReDrawAllNow(false);
        }

        /// <summary>
        /// wait until any current draw is complete
        /// </summary>
        public bool IsPaintMngReBuildBitmapsInProgress()
        {
            // Polls the rebuild flag every 10 ms for at most about a dozen passes, then returns
            // false whatever the flag says.
            int safety = 0;
            while (PaintMng.ReBuildBitmapsInProgress)
            {
                System.Threading.Thread.Sleep(10);
                if (safety > 10)
                    break;
                safety++;
            }
            return false; //deprecated
        }
        #endregion rebuild bitmaps operations - start end clear.

        #region Pan Screen controls absolute, start indicator and complete
        public bool PanControlAbsoluteStep(File_MCD.MCD mcd)
        {
            // Converts the mandrel's movement since the pan started into a pixel offset. East is
            // negated so the image moves opposite to the target. The north value keeps its sign
            // because screen Y already runs opposite to north.
            PointD vector = new PointD(PanMng.MandrelTargetPoint.X - panStartWorld.X, PanMng.MandrelTargetPoint.Y - panStartWorld.Y);
            PanPoint.X = WorldToScreenEast(vector.X * -1.0, false);
            PanPoint.Y = WorldToScreenNorth(vector.Y, false);

            PanToTargetPoint(mcd.MChead);

            return (PaintMng.DrawPan = PanMng.PanningInProgressMouseorCutter = true);
        }
        /// <summary>
        /// pan control used for drawing console to get active region of marker offset to screen, non cut path controls using camera
        /// </summary>
        public bool PanControl(int x, int y, File_MCD.MCD mcd)
		{
		
			// Converts the previous and current pan pixels to world points before `LastPanPoint`
			// is overwritten.
			PointW start = ScreenToWorld(LastPanPoint);
			PointW ptr = ScreenToWorld(x, y);

            // `LastPanPoint` advances even for a zero move, so the next step measures from the
            // newest pixel.
            ptr.Move(start, true);
            LastPanPoint.Copy(x, y);
            // A non-zero result shifts the header by that vector and reapplies it.
            if (!ptr.IsZero())
            {
                mcd.MChead.PanShiftScreenbyVector(ptr);
                ScreenRatio(mcd.MChead);

                // The pixel offset is measured from the pan's start, not the last step, so it
                // accumulates over the whole pan.
                PanPoint.X = x - panStart.X;
                PanPoint.Y = y - panStart.Y;
                // In DGS mouse mode the focus world point moves with the view.
                if (DGS.active && IsDGSMouseInUse)
                    NextWorldPoint.Move(ptr, true);

                return (PanMng.PanningInProgressMouseorCutter = true);
            }
            return false;
		}

        /// <summary>
        /// get relative coordinate of cutter head when under control of numeric command set
        /// return the shift point in pixels to enable pan function to continue as normal.
        /// </summary>
        public JaltaRa.PointF3D SetPanExpectedPosition(float east, float north, float zed, bool absolute,ref bool panRequired)
        {
            // Lets the pan manager move the target and return the world shift. Each non-zero
            // component is then converted to signed pixels.
            JaltaRa.PointF3D worldPanShift = PanMng.SetMandrelTargetPoint(east, north, zed, absolute, false,false, false);
            
            DistancePannedScreen.Copy(0, 0);
               
            if(!JaltaRa.SurveyMaths.iszero(worldPanShift.X))
                DistancePannedScreen.X = WorldToScreenEast(worldPanShift.X, false);
            if (!JaltaRa.SurveyMaths.iszero(worldPanShift.Y))
                DistancePannedScreen.Y = WorldToScreenNorth(worldPanShift.Y, false);
            
            
            // A pan is needed only when either pixel component is non-zero.
            panRequired = !DistancePannedScreen.IsZero();
            return worldPanShift;
        }
        /// <summary>
        /// used when simulating touchpoints for dgs processing apply the touch points with world translation
        /// this applies Mandrel Target Points to the console screen extents
        /// </summary>
        public void PanToTargetPoint(File_MCD.MCheader mcHeader)
        {
            // Centres the header on the mandrel target and reapplies it.
            mcHeader.SetScreenCentreToPoint(PanMng.MandrelTargetPoint);
            ScreenRatio(mcHeader);
        }
        /// <summary>
        /// reset panning while cut path functionality operable
        /// </summary>
		public void PanResetDGS()
        {
			// Ends DGS pans and sets the world start to the current target, so the next absolute
			// step starts from zero.
			PanMng.PanningDGSCutInProgress = false;
            PanMng.PanningInProgressMouseorCutter = false;
			panStartWorld.Copy(PanMng.MandrelTargetPoint.X,PanMng.MandrelTargetPoint.Y);
			
        }

        /// <summary>
        /// begin panning using mandrel last postion
        /// </summary>
        public void PanStartWorld(File_MCD.MCD mcd)
        {
            panStartWorld.Copy(PanMng.MandrelTargetPoint.X, PanMng.MandrelTargetPoint.Y);
            // The start pixel is the display centre.
            PanStart(DisplayXCentre, DisplayYCentre, false, mcd);
        }

        /// <summary>
        /// begin panning at pixels
        /// </summary>
        public void PanStart(int x, int y, bool shiftpan, File_MCD.MCD mcd)
        {
		    // Both branches reset the pan. When a mouse pan was already flagged, the flag is set
		    // again because the reset may clear it.
		    if(PanningByMouse) //change DGS preferred method
			{
				PanReset();
                PanningByMouse=true;
			}
			else
				PanReset();
			
			panStart.Copy(x, y);
		    panPreviousStart.Copy(panStart);
			LastPanPoint.Copy(panStart);
            // A shift pan starts the manual pan timer, which `PanEnd` stops.
            if (shiftpan)
            {
                ShiftPanning = true;
                PanTimerManual.Start();
            }
            PanMng.PanningInProgressMouseorCutter = true;
            
            // Saves the extents at the start so the pan can be undone with
            // `RestorePreviousExtents`.
            SavePreviousExtents(mcd.MChead);
		}
        /// <summary>
		/// Call to reset the pan control after an undo.
        /// </summary>
        public PointI PanReset()
        {
            // Ends the pan without forcing, which outside DGS also clears the mouse-pan flag.
            return PanEnd(false,true);
        }

        /// <summary>
        /// Call to stop a pan.
        /// </summary>
        public PointI PanEnd()
        {
            return PanEnd(false,false);
        }

        public PointI PanEnd(bool force, bool resetOnly)
        {
            // The returned pixel displacement covers the whole pan, from the start pixel to the
            // last recorded step.
            int x = LastPanPoint.X - panStart.X;
            int y = LastPanPoint.Y - panStart.Y;
            // Under DGS without force, the mouse-pan flag survives so the preferred pan method
            // stays selected.
            if (IsDGS && !force)
            {
                PanMng.PanningInProgressMouseorCutter = ShiftPanning = false;
                
            }
            else
            {
                PanMng.PanningInProgressMouseorCutter = PanningByMouse = ShiftPanning = false;
            }

            if (PanTimerManual.IsEnabled())
                PanTimerManual.Stop();
            
            // The start collapses onto the last point, so a second end call returns (0, 0).
            panStart.X = LastPanPoint.X;
            panStart.Y = LastPanPoint.Y;
            if (force)
                panStartWorld.Copy(PanMng.MandrelTargetPoint.X, PanMng.MandrelTargetPoint.Y);
            
            return new PointI(x, y);
        }

		public void ResetMandrelReferencePoint(bool zeroX, bool zeroY)
        {
            ResetMandrelReferencePoint(zeroX, zeroY, false,false);
        }
		public void ResetMandrelReferencePoint(bool zeroX, bool zeroY, bool zeroZ)
        {
            ResetMandrelReferencePoint(zeroX, zeroY, zeroZ,false);
        }
        /// <summary>
        /// For app to zero the mandrel world reference of current screen to screen when Drawing or pan background is displayed.
        /// </summary>
		public void ResetMandrelReferencePoint(bool zeroX, bool zeroY, bool zeroZ, bool resetComms)
        {
            // Nothing happens unless an axis is chosen. The selected components of
            // `NextWorldPoint` are zeroed, then all three flags and the new point go to the pan
            // manager, with 0 passed for Z.
            if (zeroX | zeroY | zeroZ)
            {
                if (zeroX & zeroY)
                    NextWorldPoint.Copy(0, 0);
                else if(zeroX)
                    NextWorldPoint.Copy(0, NextWorldPoint.n);
                else if (zeroY)
                    NextWorldPoint.Copy(NextWorldPoint.e, 0);

                // `DGS.absoluteTicks` tells the pan manager which tick mode applies.
                PanMng.ResetMandrelReferencePoint(NextWorldPoint.e, NextWorldPoint.n, 0,
                    zeroX, zeroY, zeroZ, DGS.absoluteTicks);

                if(resetComms)
                    PanMng.ResetMandrelZeroPos();
            }
        }
        public void ResetMandrelReferencePointForDrawPan()
        {
            PanMng.ResetMandrelReferencePoint(NextWorldPoint.e, NextWorldPoint.n, 0,
                    true, true, false, DGS.absoluteTicks);
        }

        /// <summary>
        /// when cutting the mandrel target point must follow the mandrel and thus a different offset must be used.
        /// </summary>
        public void SetMandrelTargetPoint(double eastShift, double northShift, double zedShift, int xyz)
        {

            // The first non-zero shift, in the order east, north, zed, picks the reference axis to
            // zero. When all three are zero, `xyz` values 1, 2, 3 choose the axis and any other
            // value zeroes nothing.
            if (!SurveyMaths.iszero(eastShift))
            {
                ResetMandrelReferencePoint(true, false, false);
            }
            else if (!SurveyMaths.iszero(northShift))
            {
                ResetMandrelReferencePoint(false, true, false);
            }
            else if (!SurveyMaths.iszero(zedShift))
            {
                ResetMandrelReferencePoint(false, false, true);
            }
            else
            {
                if (xyz == 1)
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
            }

            // The relative move happens after the reference reset and then refocuses the view.
            SetMandrelTargetPointRelative(eastShift, northShift, zedShift, xyz);
        }
        #endregion #region Pan Screen controls

        public bool ZoomToNetRectangle(Base.Drawing.Rectangle NetRectangle, File_MCD.MCheader headIn)
        {
            // Zooms only to rectangles wider and taller than 10 pixels. Smaller ones, such as an
            // accidental click, return false with the view unchanged.
            if (NetRectangle.Width > 10 && NetRectangle.Height > 10)
            {
                PointW ll = ScreenToWorld(NetRectangle.X, NetRectangle.Y + NetRectangle.Height);
                PointW bl = ScreenToWorld(NetRectangle.X + NetRectangle.Width, NetRectangle.Y);

                SetScreen(ll.e, bl.e, ll.n, bl.n, headIn);
				SetZoom();
                return true;
			}
			return false;
        }
        public void ZoomScaleByOffsetScreenPoint(PointI screenPoint)
        {
            // The result is the world point at the centre pixel minus the given pixel, not at the
            // given pixel itself.
            PointI point = GetScreenCentrePoint();
            point.X -= screenPoint.X;
            point.Y -= screenPoint.Y;
            NextWorldPoint = ScreenToWorld(point);
        }
        public void SetNextWorldPoint( ZoomAttributes attrs)
        {
            // A point number or a random-point zoom uses the supplied coordinates. Otherwise the
            // focus is either the screen centre or the last clicked world point.
            if (attrs.ptno != 0 || attrs.ZoomType == ZoomScaleType.RandomPoint)
                NextWorldPoint = new PointW(attrs.e, attrs.n);
            else if (attrs.ptno == 0 && attrs.CentreNow)
                NextWorldPoint = ScreenToWorld(GetScreenCentrePoint());
            else if (attrs.ptno == 0 && !attrs.CentreNow)
                NextWorldPoint.Copy(LastClickWorldPoint);
        }
        public void SetNextWorldPoint(uint pointNo, bool centre, double east, double north)
        {
            // Same choice as the attributes version, driven by plain arguments.
            if (pointNo != 0)
                NextWorldPoint = new PointW(east, north);
            else if (pointNo == 0 && centre)
                NextWorldPoint = ScreenToWorld(GetScreenCentrePoint());
            else if (pointNo == 0 && !centre)
                NextWorldPoint.Copy(LastClickWorldPoint);
        }
        public void ToggleDGSSetting(string command, DrawAreaControl drawArea)
        {

            string preferred = "";
            // Maps console menu commands to setting changes. `preferred` names the settings block
            // to store afterwards, and an empty value means nothing is saved.
            switch (command)
            {
                // These six commands switch the profile region by the console id parsed from the
                // command text.
                case "Menu.310.361":
                case "Menu.310.362":
                case "Menu.310.363":
                case "Menu.310.364":
                case "Menu.310.365":
                case "Menu.310.366":
                    {
                       
                            preferred = "Update.Profile";
                            drawArea.ProfileMng.SetNewRegion(App.RegionByIndex(
                                Utility.GetConsoleId(command)));

                    }
                    break;


                // Display toggles are saved as the display settings block.
                case "Menu.300.312":
                case "Menu.300.328":
                case "Menu.300.329":
                    {
                        DGSDisplay.ToggleSetting(command);
                        preferred = "DGS.Display.Settings";
                    }
                    break;

                // These three are handled by the app and leave `preferred` empty, so no save is
                // posted.
                case "Menu.300.330":
                case "Menu.300.331":
                case "Menu.300.332":
                    {
                        App.ToggleSetting(command); 
                        break;
                    }
                case "Menu.340.345":  //axial system
                case "Menu.340.346":  //axial system
                {
                        DGS.ToggleSetting(command);
                        preferred = "DGS.General.Settings";
                    }
                    break;
                //DGS.General Settings
                case "Menu.340.341":
                case "Menu.340.342":
                case "Menu.340.343":
                case "Menu.340.344":
                case "Menu.340.357":
                case "Menu.340.358":
                case "Menu.340.359":
                case "Menu.340.351":
                case "Menu.340.352":
                case "Menu.340.353":
                case "Menu.340.354":
                case "Menu.340.355":
                case "Menu.340.356":
                    {
                        // A general toggle may return a text that updates the DAQ order. Tick
                        // steps are then reapplied and the mandrel reference is zeroed on all
                        // axes, because new steps change the current position.
                        string command1 = DGS.ToggleSetting(command);
                        if (!string.IsNullOrEmpty(command1))
                            PgmSet.SetDAQOrder(command1);
                        PanMng.SetSteps(DGS.tickStepX, DGS.tickStepY, DGS.tickStepZ, DGS.IsDGSLathe);  //if  changed would change current position
                        ResetMandrelReferencePoint(true, true, true);
                        preferred = "DGS.General.Settings";
                    }
                    break;
      
             case "Menu.300.320":
            {
                // Unit changes also tell the DGS manager to refresh its decimals.
                PgmSet.GetUnitSettings.SetImperial(App.IsDGSValronia);
                drawArea.DgsMng.SetData("ToggleDecimals", true);
                preferred = "Update.Profile";
                break;
            }
            case "Menu.300.321":
            {
                PgmSet.GetUnitSettings.SetMetric(App.IsDGSValronia);
                drawArea.DgsMng.SetData("ToggleDecimals", true);
                preferred = "Update.Profile";
                break;
            }
            // The decimal commands set 3, 2, 4 and again 3 places respectively.
            case "Menu.300.323":
            {
                PgmSet.GetUnitSettings.SetDecimals( 3, App.IsDGSValronia);
                preferred = "Update.Profile";
                break;
            }
            case "Menu.300.324":
            {
                PgmSet.GetUnitSettings.SetDecimals( 2, App.IsDGSValronia);
                preferred = "Update.Profile";
                break;
            }
            case "Menu.300.325":
            {
                PgmSet.GetUnitSettings.SetDecimals( 4, App.IsDGSValronia);
                preferred = "Update.Profile";
                break;
            }
            case "Menu.300.326":
            {
                PgmSet.GetUnitSettings.SetDecimals( 3, App.IsDGSValronia);
                preferred = "Update.Profile";
                break;
            }
            // These two commands are accepted and do nothing.
            case "Context.Clear.All":
                break;
            case "Reset.All":
                break;
        }

            // DGS general and display blocks are written into the profile as XML first. Any
            // non-empty `preferred` then posts a save of the current config.
            if (!string.IsNullOrEmpty(preferred))
            {
                
                switch (preferred)
                {
                    
                    case "DGS.General.Settings":
                        {
                            drawArea.ProfileMng.UpdateSettingContent(preferred, DGS.GetXMLString(), false);
                            break;
                        }
                    case "DGS.Display.Settings":
                        {
                            drawArea.ProfileMng.UpdateSettingContent(preferred, DGSDisplay.GetXMLString(), false);
                            break;
                        }
                }
                drawArea.PostCommand("Save.Config.Current", 50);
            }
            
        }

        public PointI GetScreenCenterPointI()
        {
            return new PointI(DisplayXCentre, DisplayYCentre);
        }
        public Base.Drawing.Point GetScreenCenterPoint()
        {
            return new Base.Drawing.Point(DisplayXCentre, DisplayYCentre);
        }
        public string[] GetDGSKeyboardLocation()
        {
            // Picks a random offset in [0, DisplayXCentre). The second draw only advances the
            // generator.
            int x = shuffle1.Next(DisplayXCentre); //rnd shifter
            shuffle1.Next(DisplayYCentre); //to get the seed going again

            PointI centralPoint = GetScreenCenterPointI();
            
            // For example, with centre (400, 300) and offset 150, X becomes 250 and Y is the last
            // touch Y.
            centralPoint.X -= x; //shift left or right
            centralPoint.Y = LastScreenTouchPoint.Y; //above keyboard

            //avoid covering the point itself
            if (LastScreenTouchPoint.X > DisplayXCentre)
            {
                
                // When the touch is on the right half and the keyboard would sit left of centre,
                // the offset is added back, putting it at the centre.
                if(centralPoint.X < DisplayXCentre)
                    centralPoint.X += x;
            }
            // Y is capped at 1.5 times the centre. For example, a touch at 500 with centre 300
            // gives 450.
            if (centralPoint.Y > DisplayYCentre * 1.5)
                centralPoint.Y = (int)(DisplayYCentre * 1.5);

            return new string[] { PgmSet.IntegerText(centralPoint.X), PgmSet.IntegerText(centralPoint.Y) };

        }

        public void SetDGSMouseUse(bool useMouse)
        {
            _DGSMouseInUse = useMouse;
        }
        public JaltaRa.PointW SetDGSFocusPoint(ZoomAttributes attrs)
        {
            // Last-touch zooms focus using the touch point, and centre-wheel zooms focus on the
            // centre. Other types keep the current `NextWorldPoint`.
            if (attrs.ZoomType == ZoomScaleType.LastTouchPoint)
                return SetDGSFocusPoint(false, true);
            if (attrs.ZoomType == ZoomScaleType.CenterPointWheel)
                return SetDGSFocusPoint(true,false);
            return NextWorldPoint;
        }

        public void SetFocusPoint()
        {
            // Sets the touch pixel to the display centre and copies its world point into the
            // existing `NextWorldPoint`.
            LastScreenTouchPoint.Copy(GetScreenCenterPointI());
            NextWorldPoint.Copy(ScreenToWorld(LastScreenTouchPoint));  
        }
        public JaltaRa.PointW SetDGSFocusPoint(bool centerNow, bool useTouch)
        {
            
            // In DGS console mode the focus is the mandrel target, written over the centre point
            // just set. In DGS mouse mode it is the screen centre.
            if (DGS.active)
            {
                if (! IsDGSMouseInUse)
                {
                    SetFocusPoint();
                    NextWorldPoint.Copy(PanMng.MandrelTargetPoint);
                }
                else
                {
                    LastScreenTouchPoint.Copy(GetScreenCenterPointI());
                    NextWorldPoint = ScreenToWorld(LastScreenTouchPoint);
                }
            }
            else
            {
                // Without DGS, the last move point is used only when `useTouch` is set. Otherwise
                // the focus is left as it was.
                if (useTouch)
                    NextWorldPoint = ScreenToWorld(LastMoveScreenTouchPoint);
            }

            return NextWorldPoint;
        }
        /// <summary>
        /// Sets the mandrel move point relative to the reference point.
        /// with additional shifts
        /// </summary>
        public void SetMandrelTargetPointRelative(double eastShift, double northShift, double zedShift, int xyz)
        {
            // Passes the shifts to the pan manager in the configured tick mode and refocuses on
            // the new target.
            PanMng.SetMandrelTargetPointRelative(eastShift, northShift, zedShift, false, false, false, DGS.absoluteTicks, xyz);
            SetDGSFocusPoint(true, false);
        }

        
        public void SetToolsOptions(SpecialNameManager NameMng)
        {
            SetToolsOptions( NameMng, false);
        }
        
        public void SetToolsOptions(SpecialNameManager NameMng, bool plot)
        {
            string opttxt;
            // Text that is missing or unparsable falls back to 0.5 for the smoothing factor and
            // 1.0 for the minimum width.
            if (! double.TryParse(NameMng.GetNameString("Display.Smoothing.Factor"),out SmoothingFactor))
            {
                SmoothingFactor = 0.5;
            }
            
            if (!double.TryParse(NameMng.GetNameString("Display.Smoothing.Minimum.Width"), out MinimumWidthSmoothLines))
            {
                MinimumWidthSmoothLines = 1.0;
            }
            // Plot callers only need the smoothing values.
            if (plot)
                return;
            opttxt = NameMng.GetNameString("DGS.General.Settings");
            // Settings blocks are replaced only when the looked-up text is non-empty and differs
            // from its own key. Otherwise the defaults from `Initial` remain.
            if (!string.IsNullOrEmpty(opttxt) && opttxt != "DGS.General.Settings")
                DGS = DGSGeneralSettings.GetDGSSettings(opttxt);

            opttxt = NameMng.GetNameString("DGS.Lathe.Settings");
            if (!string.IsNullOrEmpty(opttxt) && opttxt != "DGS.Lathe.Settings")
                DGSLathe = DGSLatheSettings.GetDGSSettings(opttxt);
            DGS.active = false;
            
            ConsoleAvailable = DGS.active;
            
            if (DGS.active)
            {
                FullScreen = true;
                Comm = CommPortSettings.GetCommPortSettings(NameMng.GetNameString("DGS.Port.Settings"));
                DGSDisplay = DGSDisplaySettings.GetDGSSettings(NameMng.GetNameString("DGS.Display.Settings"));
                PanMng.SetSteps(DGS.tickStepX, DGS.tickStepY, DGS.tickStepZ, DGS.IsDGSLathe);
			}
			
			// Read on every non-plot call, whatever the DGS state.
			CrossHairInPixels = PgmSet.GetViewSettings.CrossHairSize; //crosshair size percentage of screen
			
        }
        /// <summary>
        /// get the number of pixels that point crosses should be scaled by for UHD screens
        /// </summary>
        public PointD GetConsoleScale(bool applyScale)
        {
            // Returns a copy so callers cannot change the stored scale.
            if (applyScale)
                return new PointD(ConsoleScale);

            return new PointD(1, 1);
        }
        
        public void SetConsoleScale(Base.Drawing.Size primaryScreenSize)
        {
            ConsoleSize.Copy(primaryScreenSize.Width, primaryScreenSize.Height);
            ConsoleScale.Copy(1.0, 1.0); //no scaling
            // Scale is screen size over the console base size, for example 3840 / 1920 = 2. It
            // stays 1 when the base X is zero.
            if (DGS.consoleBaseScaleX != 0)
            {
                ConsoleScale.X = (double)primaryScreenSize.Width / DGS.consoleBaseScaleX;
                ConsoleScale.Y = (double)primaryScreenSize.Height / DGS.consoleBaseScaleY;
            }
        }

        public bool CheckConsoleCentrePoint()
        {
            
            // In mouse mode, or when the projected target is not a valid coordinate, the check
            // passes. Otherwise the target must lie within 2 pixels of the display centre.
            if (! IsDGSMouseInUse)
            {
                PointI bmp = WorldToScreen(PanMng.MandrelTargetPoint);
                if (JaltaRa.SurveyMaths.IsValidCoord(bmp.X, bmp.Y, 0))
                {
                    return (Math.Abs(DisplayXCentre - bmp.X) < 2 
                    && Math.Abs(DisplayYCentre - bmp.Y) < 2);
                }
            }
            return true;
        }
        public bool IsSnapInRange(JaltaRa.PointD lineStartAndEndPoint, double brg, double newbrg, double dst, double factor)
        {
            // Travels the same distance from one start point along both bearings, then compares
            // the two end points' screen separation with the ortho tolerance × 2 × factor.
            JaltaRa.PointD centerLine = new JaltaRa.PointD(lineStartAndEndPoint);
            JaltaRa.PointD edgeLine = new JaltaRa.PointD(lineStartAndEndPoint);
			JaltaRa.SurveyMaths.traverse(brg,dst,centerLine);
			JaltaRa.SurveyMaths.traverse(newbrg,dst,edgeLine);
            if (JaltaRa.SurveyMaths.distance(WorldToScreen(centerLine), 
				WorldToScreen(edgeLine)) > (CommonSettings.CSconstants.ORTHO_SNAP_SCREEN_POINT_TOLERANCE *(factor*2.0)))
			{
                return false;
            }
            return true;
        }
        /// <summary>
        /// Finds the mc point at the associated mouse click location.
        /// </summary>
        public uint SnapToMCPoint(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, bool visible)
        {
            
            File_MCD.MCfilept tmpfilept;
			
			// Returns the first point whose screen position falls in the snap rectangle, in the
			// list's enumeration order, not the nearest. It returns 0 when none match.
			foreach(File_MCD.MCfilept c in mcd.MCpointlist.Values)
            {
                    //no snapping to virtual file project points
				tmpfilept = c;
                // Hidden points are considered only when `visible` is false. Internal-use points
                // are always skipped.
                if (tmpfilept.visible || !visible)
                {
					if(tmpfilept.InternalUseOnly)
						continue;
                    PointI bmp = WorldToScreen(tmpfilept.east, tmpfilept.north);
                    if (snaprect.Contains(bmp.X, bmp.Y))
                    {
						lastPoint.Copy(tmpfilept.east,tmpfilept.north);
                        return tmpfilept.ptno;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Finds the mid point at the associated mouse click location.
        /// </summary>
        public bool SnapToMidPoint(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            return SnapToMidPoint(mcd, ref lastPoint, snaprect, false);
        }

        /// <summary>
        /// Finds the arc or line mid point at the associated mouse click location.
        /// </summary>
        public bool SnapToMidPoint(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, bool allowArcCentres)
        {
            double tempe = 0, tempn = 0;
            bool uniformAccuracy = false;
			// Accepts a candidate within this world tolerance of `lastPoint`. Arcs are tested
			// before lines, and the first hit wins.
			float tolerance = GetLineSnapTolerance(snaprect);

			ArrayList slist = new ArrayList();
            ArrayList llist = new ArrayList();
            mcd.GetArcPoints(slist, false);
            mcd.GetLinePoints(llist);

            // The arc list holds triples: start id, end id and centre id. Centre `pt3` is the
            // origin the segment point is measured from, and the radius is start-to-centre.
            for (int i = 0; i < slist.Count; i += 3) //arc midpoints
            {
                if (slist.Count > (i + 2))
                {
                    File_MCD.MCfilept pt1 = mcd.GetFilePoint((uint)slist[i]);
                    File_MCD.MCfilept pt2 = null;
                    File_MCD.MCfilept pt3 = mcd.GetFilePoint((uint)slist[i + 2]);

                    if (pt1 != null && pt3 != null)
                    {
                        double divs = 2, rad;

                        rad = pt1.Distance(pt3);

                        // Equal start and end ids mean a full circle. With two divisions, only the
                        // point half the circumference round is tested.
                        if (((uint)slist[i]) == ((uint)slist[i + 1])) //circle
                        {
                            // With two divisions the loop runs once, at half the arc length.
                            double increment = SurveyMaths.arc_length(rad, 0, 0) / divs;
                            double next = increment;
                            for (int k = 1; k < divs; k++)
                            {
                                tempe = pt3.east;
                                tempn = pt3.north;
                                JaltaRa.SurveyMaths.arcSegmentPoint(next, rad, 0, 0, ref tempe, ref tempn, uniformAccuracy);
                                if (JaltaRa.SurveyMaths.distance(tempe, tempn, lastPoint.X, lastPoint.Y) < tolerance)
                                {
                                    lastPoint.Copy(tempe, tempn);
                                    return true;
                                }
                                else
                                    next += increment;
                            }

                        } //end circle
                        else if ((pt2 = mcd.GetFilePoint((uint)slist[i + 1])) != null)  //true arc
                        {
                            double start = 0, end = 0, ar = 0;

                            // Angles of start and end around the centre give the arc length. Half
                            // of it gives the arc's midpoint.
                            JaltaRa.SurveyMaths.polar(pt1.east - pt3.east, pt1.north - pt3.north, ref start, ref ar);
                            JaltaRa.SurveyMaths.polar(pt2.east - pt3.east, pt2.north - pt3.north, ref end, ref ar);

                            double arc_len = JaltaRa.SurveyMaths.arc_length(ar, start, end);

                            arc_len /= divs;
                            double next = arc_len;
                            for (int k = 1; k < divs; k++)
                            {
                                tempe = pt3.east;
                                tempn = pt3.north;
                                JaltaRa.SurveyMaths.arcSegmentPoint(next, rad, start, end, ref tempe, ref tempn, uniformAccuracy);
                                if (JaltaRa.SurveyMaths.distance(tempe, tempn, lastPoint.X, lastPoint.Y) < tolerance)
                                {
                                    lastPoint.Copy(tempe, tempn);
                                    return true;
                                }
                                else
                                    next += arc_len;
                            }
                        }
                    }
                }

            }

            // The line list holds pairs of point ids, and each pair's midpoint is tested.
            for (int i = 0; i < llist.Count; i += 2) //line midpoints
            {
                if (llist.Count > (i + 1))
                {

                    File_MCD.MCfilept pt1 = mcd.GetFilePoint((uint)llist[i]);
                    File_MCD.MCfilept pt2 = mcd.GetFilePoint((uint)llist[i + 1]);

                    if (pt1 != null && pt2 != null)
                    {
                        // Midpoint of the two file points, compared to the click within the
                        // tolerance.
                        JaltaRa.SurveyMaths.midpoint(pt1.east, pt1.north, pt2.east, pt2.north, ref tempe, ref tempn);
                        if (JaltaRa.SurveyMaths.distance(tempe, tempn, lastPoint.X, lastPoint.Y) < tolerance)
                        {
                            lastPoint.Copy(tempe, tempn);
                            return true;
                        }
                    }
                }

            }
			
            return false;
        }
        public float GetLineSnapTolerance(Base.Drawing.Rectangle snaprect)
        {
            // Half the snap width in world units times √2 / 2. For example, a half width of 0.25
            // gives about 0.177. When the half width is 0.002 or less, the fixed 0.5 is used.
            float tolerance = (float)ScreenToWorldWidth(snaprect.Width) / 2f;
            float actoltol = 0.5F;
            if (tolerance > 0.002f)
                actoltol = (float)Math.Sqrt(tolerance * tolerance * 2f) / 2f;
            return actoltol;
        }

        /// <summary>
        /// get pointer to current arc centre
        /// </summary>
        public int SnapToLineEdges(File_MCD.MCD mcd, SnapResults snapResult, Base.Drawing.Rectangle snaprect)
        {
            PointD[] cubic = new PointD[3];
            
            // The MCD check may move the click point onto the entity. 1 and 3 return two defining
            // points, 2 an arc with three. Other results add no snap.
            int typLine = mcd.IsPointOnLineOrArc(snapResult.ClickPoint.X,
                snapResult.ClickPoint.Y, ref snapResult.ClickPoint, GetLineSnapTolerance(snaprect), snapResult.LineStartPoint,
                snapResult.OrthoBearing, cubic);

            if (typLine == 1 || typLine == 3)
            {
				snapResult.AddSnap(new SnapAttribute(cubic[0],cubic[1],typLine));
            }
            else if (typLine == 2)  //arc
            {   //centre
                snapResult.AddSnap(new SnapAttribute(cubic[0], cubic[1], cubic[2]));
            }

            return typLine;
        }
        public int SnapToLineEdges(File_MCD.MCD mcd, ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, JaltaRa.PointD startPoint, double orthoBrg)
        {
            return mcd.IsPointOnLineOrArc(lastPoint.X, lastPoint.Y, ref lastPoint,
                GetLineSnapTolerance(snaprect), startPoint, orthoBrg,null);
		}

        /// <summary>
        /// Build up a list of all tangent exit read to for all entities under test
        /// </summary>
        public SnapAttribute[] GetLineArcTangentBearings(File_MCD.MCD mcd, JaltaRa.PointD firstPoint, JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {

            // Line tangent bearings are found at `lastPoint` with the snap tolerance. The arc
            // tangent is found at `firstPoint` with a fixed 0.001.
            float tolerance = GetLineSnapTolerance(snaprect);

            float[] lineTangentSnaps = mcd.IsOnLineEdge(lastPoint.X, lastPoint.Y, lastPoint, tolerance,true);

            double tangentBrg = 0.0;

            bool isOnArcEdge = mcd.IsOnArcEdge(firstPoint.X, firstPoint.Y, firstPoint, .001, ref tangentBrg, true, true, firstPoint);

            // Line snaps come first (flagged true), with the arc snap appended (flagged false).
            // The result is null when neither kind was found.
            SnapAttribute[] snaps = null;
            if (lineTangentSnaps != null)
            {
                snaps = new SnapAttribute[lineTangentSnaps.Length + (isOnArcEdge ? 1 : 0)];
                int j = 0;
                foreach (float brg in lineTangentSnaps)
                {

                    snaps[j] = new SnapAttribute(lineTangentSnaps[j], true, DrawAreaControl.DrawToolSnapType.TangentSnap);
                    j++;
                }
                if (isOnArcEdge)
                {
                    snaps[j] = new SnapAttribute((float)tangentBrg, false, DrawAreaControl.DrawToolSnapType.TangentSnap);
                }
            }
            else if (isOnArcEdge)
            {
                snaps = new SnapAttribute[] { new SnapAttribute((float)tangentBrg, false, DrawAreaControl.DrawToolSnapType.TangentSnap) };
            }
            
            return snaps;

        }
        ///<summary>
        /// snap to moving arc tangents
        /// </summary>
        public bool IsOnArcEdge(File_MCD.MCD mcd, JaltaRa.PointD firstPoint, JaltaRa.PointD lastPoint, ref double tangentBrg, bool IsStartPoint)
        {
            // Tests either the first or the last point against arcs, always passing the first
            // point as the reference.
            return mcd.IsOnArcEdge(IsStartPoint ? firstPoint.X : lastPoint.X, IsStartPoint ? firstPoint.Y : lastPoint.Y,
                IsStartPoint ? firstPoint : lastPoint, .001, ref tangentBrg, true, IsStartPoint, firstPoint);

        }
        /// <summary>
        /// Gets the mc points at the associated mouse click location sorted.
        /// bitmapCoords when picking from map pop up
        /// </summary>
        public SortedList SnapToAllMCPoints(File_MCD.MCD mcd, JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect, bool bitmap)
        {
            SortedList s = new SortedList();
			PointI bmp;

			// Collects every visible, non-internal point inside the rectangle, keyed by point
			// number. Bitmap or screen pixels are chosen by `bitmap`, and null means none.
			foreach( File_MCD.MCfilept tmpfilept in mcd.MCpointlist.Values)
			{
                //no snapping to virtual file project points
				if(tmpfilept.visible && !tmpfilept.InternalUseOnly)
				{
					bmp = WorldToScreenOrBitmap(tmpfilept.east,tmpfilept.north,bitmap);
		            if (snaprect.Contains(bmp.X, bmp.Y))
		            {
						if (!s.ContainsKey(tmpfilept.ptno))
		                    s.Add(tmpfilept.ptno, true);
		            }
		        }
            }
            if (s.Count > 0)
                return s;
            return null;
        }

        #region snap grid functions
        public JaltaRa.PointD SnapClickPointToGrid(JaltaRa.PointD clickPoint, ref DrawAreaControl.DrawToolSnapType LastSnap) {
            
			JaltaRa.PointD snapped = new JaltaRa.PointD(clickPoint.X, clickPoint.Y);
			JaltaRa.PointD temp = new JaltaRa.PointD(clickPoint.X, clickPoint.Y);

            // Before any grid has been drawn the step is 0 and the click is returned unsnapped.
            if (_CurrentGridStep == 0)
                return snapped;

            //convert to integer form to nearest grid interval
            int siness1 = (clickPoint.X < 0 ? -1 : 1);
            // The sign of each coordinate is used to round negatives away from zero in the same
            // way as positives.
            int siness2 = (clickPoint.Y < 0 ? -1 : 1);
            
            // Range snapping accepts grid lines within one snap handle width in world units.
            double tolerance = GetAdjustedSnapHandleWorldWidth();


            // Coordinates become integers in thousandths, truncated, to match the grid step units.
            long east = (long)(temp.X * 1000.0);//convert to millimetres
            long north = (long)(temp.Y * 1000.0);//convert to millimetres

            // The grid shift is reduced to no more than one grid step.
            JaltaRa.PointI adj = GetGridAlignment(_CurrentGridStep);

            //centreline of snap area 
            east += (_CurrentGridStep / 2) * siness1;
            // Adding half a step and truncating rounds to the nearest multiple. For example, 1.26
            // with step 500 gives 1260 + 250 = 1510, then 1500, so 1.5 plus the alignment offset.
            // -1.26 gives -1510, then -1500.
            east = east / _CurrentGridStep * _CurrentGridStep;
            temp.X = ((double)east + adj.X) / 1000.0;

            //centreline of snap ares
            north += (_CurrentGridStep / 2) * siness2;
            north = north / _CurrentGridStep * _CurrentGridStep;
            temp.Y = ((double)north + adj.Y) / 1000.0;

            // Full grid snap always moves both axes. Range snap moves each axis only when its grid
            // line lies within the tolerance of the click.
            if (PgmSet.SnapGrid)
            {
                snapped.Copy(temp);
                LastSnap = DrawAreaControl.DrawToolSnapType.GridSnap;

            }
            else if (PgmSet.SnapGridRange)
            {
                //get hard range square around point
                double left = clickPoint.X - tolerance;
                // Each axis is judged on its own, so a click can snap in X alone.
                double right = clickPoint.X + tolerance;
                if (temp.X >= left && temp.X <= right)
                {
                    snapped.X = temp.X;
                    LastSnap = DrawAreaControl.DrawToolSnapType.GridSnapRange;
                }
                left = clickPoint.Y - tolerance;
                right = clickPoint.Y + tolerance;
                if (temp.Y >= left && temp.Y <= right)
                {
                    snapped.Y = temp.Y;
                    LastSnap = DrawAreaControl.DrawToolSnapType.GridSnapRange;
                }
            }
            return snapped;
        }
        public void DrawGrid(Base.Drawing.GraphicsObject graphics)
       {
            // Grid intervals below 1 fall back to 10.
            bool metric = PgmSet.DistanceMetric;

            long gridInterval = (long)PgmSet.GridSize;
            if (gridInterval < 1)
                gridInterval = 10;

            try
            {
            using (Base.PenManager pn = Base.Platform.GetPenManager())
            {
                graphics.SetPens(pn);
                pn.Set(101, PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.GridLines));
                pn.Set(102, PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.GridLineMajor));

                Base.Drawing.Rectangle rect = new Base.Drawing.Rectangle(0, 0, DrawingRectangle.Width, DrawingRectangle.Height);

                // World corners of the visible drawing. `top` is the upper-left, so its north
                // value is the upper edge even though later code calls it `bottom`.
                JaltaRa.PointD top = ScreenToWorldD(rect.Location.X, rect.Location.Y);
                JaltaRa.PointD btm = ScreenToWorldD(new PointI(rect.Width, rect.Height));

                // Sizes and origin are converted to integer grid units with the shared millimetre
                // constant.
                long desiredWidth = (long)Math.Abs((btm.X - top.X) * CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT); //convert to millimetres
                long desiredHeight = (long)Math.Abs((btm.Y - top.Y) * CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT); //convert to millimetres
                long left = (long)(top.X * CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT); //convert to millimetres
                long bottom = (long)(top.Y * CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT); //convert to millimetres

                long step = gridInterval;

                // Lines needed at the base interval.
                long linesWide = desiredWidth / step;
                long linesHigh = desiredHeight / step;

                if (linesWide < 0)
                    linesWide *= -1;
                if (linesHigh < 0)
                    linesHigh *= -1;
                // Every switchMajorLines-th line is drawn with the major pen, and the same factor
                // coarsens the grid.
                long switchMajorLines = (long)PgmSet.GetViewSettings.MinorGridStep * 10;
                long gridrounder = gridInterval;

                // Aligns the origin to the interval (integer division truncates toward zero) and
                // extends it one interval outwards on each side.
                left = left / gridrounder * gridrounder;
                bottom = bottom / gridrounder * gridrounder;
                left -= gridrounder;
                bottom += gridrounder;
                // Coarsens while the line count × factor is at least the pixel width. For example,
                // 4000 lines, factor 10, width 960 become 400 and then 40, with the interval ×100.
                while (linesWide * switchMajorLines >= rect.Width)
                {
                    linesWide /= switchMajorLines;
                    linesHigh /= switchMajorLines;
                    gridrounder *= switchMajorLines;

                    left = left / gridrounder * gridrounder;
                    bottom = bottom / gridrounder * gridrounder;
                    left -= gridrounder;
                    bottom += gridrounder;
                }
				
                // Non-metric grids rescale the interval by 254 × 12 over the millimetre constant
                // and realign the origin to it.
                if (!metric)
                {
                    gridrounder *= (254L * 12L);
                    gridrounder /= (long)CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT;

                    long whole = (left / gridrounder);
                    long whole1 = (bottom / gridrounder);

                    left = whole * gridrounder;
                    bottom = whole1 * gridrounder;
                    left -= gridrounder;
                    bottom += gridrounder;
                }
                
                desiredWidth += gridrounder * 2;
                desiredHeight += gridrounder * 2;

                // Stores the final interval so `SnapClickPointToGrid` snaps to the lines actually
                // drawn.
                _CurrentGridStep = (int)gridrounder;
                // Lines whose coordinate is a multiple of this get the major pen.
                Int64 mod = gridrounder * (Int64)switchMajorLines;
				//exend lines when align to centre screen
				//percent
				linesWide = (long)(linesWide * 1.2);
                // Draws 20% more lines than needed so the grid still covers the view when shifted
                // to align with the centre.
                linesHigh = (long)(linesHigh * 1.2);

                // Finds the column and row containing the screen centre. The centre's offset from
                // that grid line becomes the grid shift, so a line passes through the centre.
                if (PgmSet.GridAlignCentre)
                {
                    PointW w = ScreenToWorld(GetScreenCentrePoint());
                    JaltaRa.PointL untilWarpProofed = new JaltaRa.PointL(w.e*1000.0,w.n*1000.0);
                    long step1 = left;
                    long step2 = 0;
                    // Columns step east from `left`. The offset is taken from the west line of the
                    // containing cell.
                    for (int i = 0; i <= linesWide; i++) //east west
                    {
                        
                        step2 = left + (gridrounder * (long)i);
                        if (untilWarpProofed.X >= step1 && untilWarpProofed.X <= step2)
                        {
                            PgmSet.GridShiftX = (int)(untilWarpProofed.X - step1);
                        }
                        step1 = step2;
                    }
                    step1 = bottom;
                    step2 = 0;
                    // Rows step south from the upper edge. The offset is taken from the lower line
                    // of the containing cell.
                    for (int i = 0; i <= linesHigh; i++) //north south
                    {
                        step2 = bottom - (gridrounder * (long)i);
                        if (untilWarpProofed.Y <= step1 && untilWarpProofed.Y >= step2)
                        {
                            PgmSet.GridShiftY = (int)(untilWarpProofed.Y - step2);
                        }
                        step1 = step2;
                    }
                }


                // Shifts the origin by the alignment offset reduced below one interval.
                JaltaRa.PointI adj = GetGridAlignment(gridrounder);

                left += adj.X;
                bottom += adj.Y;
				// End points are extended by twice the view start offset so lines reach the
				// bitmap's edge.
				int movedup = ViewStart.Y * 2;
				int movedleft = ViewStart.X * 2;
                for (int i = 0; i <= linesWide; i++) //east west
                {
                    long se = left + (gridrounder * (long)i);

                    JaltaRa.PointW p1 = new JaltaRa.PointW(se, bottom, "mm");
                    JaltaRa.PointW p2 = new JaltaRa.PointW(se, bottom - desiredHeight, "mm");

                    JaltaRa.PointI p3 = WorldToBitmap(p1.e, p1.n);
                    JaltaRa.PointI p4 = WorldToBitmap(p2.e, p2.n);

                    // Vertical lines run from the upper edge down by the full height. Pens 101 and
                    // 102 were set above for minor and major lines.
                    graphics.DrawLine(((se / mod) * mod == se) ? 102 : 101, p3.X, p3.Y, p4.X, p4.Y+movedup);
                }

                for (int i = 0; i <= linesHigh; i++) //north south
                {
                    long no = bottom - (gridrounder * (long)i);

                    JaltaRa.PointW p1 = new JaltaRa.PointW(left, no, "mm");
                    JaltaRa.PointW p2 = new JaltaRa.PointW(left + desiredWidth, no, "mm");

                    JaltaRa.PointI p3 = WorldToBitmap(p1.e, p1.n);
                    JaltaRa.PointI p4 = WorldToBitmap(p2.e, p2.n);

                    graphics.DrawLine(((no / mod) * mod == no) ? 102 : 101, p3.X, p3.Y, p4.X+movedleft, p4.Y);
                }
            }
            // Any exception during drawing is caught and discarded.
            graphics.SetPens(null);
            }
            catch
            {
            }
        }
        private JaltaRa.PointI GetGridAlignment(long currentGridInterval)
        {
            //grid align default

            long xshift = PgmSet.GridShiftX;
            // Repeatedly subtracts the interval while the shift is larger. For example, 1250 with
            // 500 gives 750, then 250. A shift of exactly 1000 ends at 500, and negative shifts
            // are returned unchanged.
            for (; xshift > currentGridInterval; xshift -= currentGridInterval)
            {

            }

            long yshift = PgmSet.GridShiftY;
            for (; yshift > currentGridInterval; yshift -= currentGridInterval)
            {

            }

            return new JaltaRa.PointI(((double)xshift), ((double)yshift));
        }

        #endregion Grid Functions
        public void SetLastMouseDownLeftClickPoint(Base.Drawing.Point here)
        {
            // Records the click point and its world position, then empties the three-sample buffer
            // so smoothing restarts.
            SetLastClickPoint(here.X, here.Y);

			Xclicks[0] = Xclicks[1] = Xclicks[2] = 0;
			Yclicks[0] = Yclicks[1] = Yclicks[2] = 0;
        }
		
		private void MoveDownClicks(int x, int y)
		{
			// Shifts the samples toward index 0, dropping the oldest, and places the newest at
			// index 2.
			Xclicks[0] = Xclicks[1];
			Xclicks[1] = Xclicks[2];
			Xclicks[2] = x;
			Yclicks[0] = Yclicks[1];
			Yclicks[1] = Yclicks[2];
			Yclicks[2] = y;
		}
		private int GetClicksCount()
		{
			// The buffer counts as full once its oldest X slot is non-zero, which after a reset
			// needs three samples.
			if(Xclicks[0]!=0)
				return 3;
			
            return 0;
		}
        public bool IsMouseMoveAllowed()
		{
			return (GetClicksCount() == 3);
		}
        public void SetLastClickPoint(PointI here)
        {
            SetLastClickPoint(here.X, here.Y);
        }
        public void SetLastClickPoint(int x, int y)
        {
			// Stores the pixel and its world point, and the same conversion also updates
			// `LastMouseWorldPoint`.
			LastClickPoint.Copy(x,y);

            ScreenToWorld(x, y, ref _LastClickWorldPoint.e, ref _LastClickWorldPoint.n, true, false);
        }
        public void SetLastMouseDownPoint(Base.Drawing.Point point)
        {
            // Sets both the touch point and the mouse-down point, clears the movement delta and
            // timing, and records the time.
            LastScreenTouchPoint.Copy(point.X, point.Y);
            LastMouseDownPoint.Copy(point.X, point.Y);
			ScreenPointDelta = 0;

            if(MouseDeltaTicks != 0)
                MouseDeltaTicks = 0;

            LastMouseDown = System.DateTime.Now;
        }
        
        public bool IsMouseMoving()
        {
			return (!SurveyMaths.iszero(ScreenPointDelta));
		}
        public bool IsMouseDownAndMoving(int x, int y) 
        {
            // Truncated distance from the mouse-down point must exceed the refresh threshold. At
            // 96 pixels per inch that means 10 pixels or more.
            return (int)JaltaRa.SurveyMaths.distance(LastMouseDownPoint.X, LastMouseDownPoint.Y,
                x, y) > mouseRefreshPixels;
        }

        public bool IsMouseMoving(int x, int y, bool cutMode)
        {
            // Any movement of at least one whole pixel from the last touch point counts.
            return (int)JaltaRa.SurveyMaths.distance(LastScreenTouchPoint.X, LastScreenTouchPoint.Y,
                x, y) != 0;
        }
		public void SetLastMouseDownMove(int x, int y)
        {
            LastMoveScreenTouchPoint.Copy(x, y);
        }

		public bool SetLastMouseUpDeltaAndSmoothMouse(Base.Drawing.MouseEventArgs e) {
					
			// Updates the press duration, adds the release position to the buffer and, once three
			// samples exist, replaces the event position with their average. For example, X values
			// 100, 103, 106 give 103.
			SetLastMouseUpDelta();

			MoveDownClicks(e.X, e.Y);
			if (IsMouseMoveAllowed())
			{
				e.X = (Xclicks[0] + Xclicks[1] + Xclicks[2])/3;
				e.Y = (Yclicks[0] + Yclicks[1] + Yclicks[2])/3;
				return true;
			}
			return false;
        }
        public void SetLastMouseUpDelta()
        {
            // Tick difference ÷ 10000 is milliseconds. With no recorded start tick the delta stays
            // 0.
            MouseDeltaTicks = 0;
            if (LastScreenLeftMouseDownTicks != 0)
                MouseDeltaTicks = ((DateTime.Now.Ticks - LastScreenLeftMouseDownTicks) / 10000);

            LastMouseUp = System.DateTime.Now;
        }
        /// <summary>
        /// stop next mouse click if up
        /// </summary>
        public void SetLastMouseUpOnOpenConsoleForm(bool isMainMenuForm)
        {
            // Opening the main menu form arms suppression. The next call from another form
            // consumes it once.
            if (!isMainMenuForm && SuppressNextMouseUp)
            {
                SuppressNextMouseUp = false;
                return;
            }
            if (isMainMenuForm && !SuppressNextMouseUp)
            {
                SuppressNextMouseUp = true;
            }
        }
        public void SetLastMouseUp(bool suppressMouseUp)
        {
            SuppressNextMouseUp = suppressMouseUp;
            // Stores the current ticks as the reference for the next press-duration measurement.
            LastScreenLeftMouseDownTicks = System.DateTime.Now.Ticks;
            ScreenPointDelta = 0; 
        }
        public bool IsNextMouseUpSuppressed() {
            return SuppressNextMouseUp;
        }
        public void SetDGSWorldDeltaPoint(PointI delta)
        {
            // A zero pixel delta clears the pan manager's world delta. Otherwise the pixel delta
            // is converted to world width and height.
            if (delta.X == 0 && delta.Y == 0)
            {
                PanMng.DGSWorldDeltaPointD.Copy(0, 0);
                return;
            }


            
            PanMng.SetTargetPointDelta(ScreenToWorldWidth(delta.X), ScreenToWorldHeight(delta.Y));
        }
        public bool IsDGSMouseSliding()
        {
            // A press held longer than 300 ms counts as sliding.
            if (MouseDeltaTicks != 0)
            {
                if (MouseDeltaTicks > 300)
                    return true;
            }
            
            return false;
        }

        public bool IsDGSClickAwayFromMandrel(JaltaRa.PointD clickPoint)
        {
            // A click less than one world unit from the mandrel target is treated as on the
            // mandrel.
            if (Math.Abs(clickPoint.Length(PanMng.MandrelTargetPoint)) < 1)
            {
                return false;
            }
            return true;
        }
                
        public void SetLastConsoleButtonRectangle(float x, float y, float width, float height)
        {
            SetLastConsoleButtonRectangle((int)x, (int)y, (int)width, (int)height);
        }

        public void SetLastConsoleButtonRectangle(int x, int y, int width, int height)
        {
            // Stores the rectangle shifted by the view start so it matches absolute pointer
            // positions.
            lastConsoleButtonRectangle.Location = new Base.Drawing.Point(ViewStart.X + x, ViewStart.Y + y);
            lastConsoleButtonRectangle.Width = width;
            lastConsoleButtonRectangle.Height = height;
        }

        public void ClearLastConsoleButtonRectangle()
        {
            // A 1 × 1 rectangle is the cleared state, which the containment test below rejects.
            lastConsoleButtonRectangle.Location = new Base.Drawing.Point(0, 0);
            lastConsoleButtonRectangle.Width = 1;
            lastConsoleButtonRectangle.Height = 1;
        }

        public bool IsPointInLastConsoleButtonRectangle(int x, int y)
        {
            // Requires a rectangle wider than 1 pixel that contains the point.
            return (lastConsoleButtonRectangle.Width > 1 && lastConsoleButtonRectangle.Contains(x, y));
        }
		/// <summary>
		/// Extended version to cater for console visuals like navigation console, using requested
		/// LastClickPoint to Slide mouse down operations.
		/// </summary>
		public MouseEventArgs GetMouseOrMandrelEventArgs() {
            return GetMouseOrMandrelEventArgs( Base.Drawing.MouseButtons.None);
        }
        public MouseEventArgs GetMouseOrMandrelEventArgs(int sourceCode)
        {
            MouseEventArgs mea = GetMouseOrMandrelEventArgs(Base.Drawing.MouseButtons.None);
            mea.Delta = sourceCode;
            return mea;
        }
        /// <summary>
        /// using requested LastClickPoint to Slide mouse down operations 
        /// for the navigation console screen
        /// </summary>
        public MouseEventArgs GetMouseOrMandrelEventArgs(Base.Drawing.MouseButtons btn)
        {
            // DGS mouse mode reports the last click point, and console mode reports the display
            // centre. Without DGS the last touch point is used.
            if (DGS.active)
            {
                if (IsDGSMouseInUse)
                {
                    return new MouseEventArgs(btn, 0, LastClickPoint.X, LastClickPoint.Y, lastMouseMoveOrUpCode = 0); //mouse down only select mach movement
                }
                else
                {
                    return new MouseEventArgs(btn, 0, DisplayXCentre, DisplayYCentre, lastMouseMoveOrUpCode = 1); //mouse down only select mach movement
                }
            }
            else
            {
                return GetLastScreenMouseEventArgs(btn);
            }
        }
        public JaltaRa.PointI GetLastScreenTouchAdjustedForConsoleAndScale()
        {
            // Removes the view start, then divides by the console scale. For example, a touch at
            // 1000 with view start 40 and scale 2 gives 480.
            double deltaX = (LastScreenTouchPoint.X - ViewStart.X);
            double deltaY = (LastScreenTouchPoint.Y - ViewStart.Y);

            return new JaltaRa.PointI((int)(deltaX / ConsoleScale.X), (int)(deltaY / ConsoleScale.Y));
        }
        /// <summary>
        /// this method returns the location of the last touch on the owned surface
		/// to command handlers which have no access to the screen other than their own
		/// localised screen which may involve coordinates of bitmaps and screens.
        /// </summary>
        public MouseEventArgs GetLastScreenMouseEventArgs(Base.Drawing.MouseButtons btn)
        {
			// Code 0 marks a plain touch-position event.
			lastMouseMoveOrUpCode = 0;
            return new MouseEventArgs(btn, 0,  LastScreenTouchPoint.X, LastScreenTouchPoint.Y, lastMouseMoveOrUpCode);
        }

        public void MouseReset()
        {
            // Clears suppression, restarts the press timer and resets the event code.
            SetLastMouseUp(false);
            lastMouseMoveOrUpCode = 0;

        }
		#endregion methods
	}
}
