/*
 * Serves as the abstract base for interactive drawing and query tools. It holds each tool's input
 * state: the step counter, four click point numbers with matching tracker positions, switches,
 * menu names and a selection bag. It also supplies default virtual hooks that subclasses override.
 * Mouse input reaches SnapGuidePoint, which moves a guide point onto an existing file point, a
 * line, arc or text entity, or a grid position. The tracker helpers then drag a temporary line or
 * arc (CurrentEntity) to those positions. Initial must run before most calls because it sets App
 * and creates PointData, and switch changes are written back to the shared App.PgmSet settings.
 */
using Base;
using Base.Drawing;
using Base.Interfaces;
using CommonSettings;
using ResourcesBase;
using File_MCD;
using JaltaRa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;

namespace DrawTools
{
    public abstract class Tool : IDisposable
    {
        /// <summary>
        /// Single-character codes for an element kind: point, straight line, counter-clockwise arc
        /// and clockwise arc. IsArc and the CreateNewUniqueLine overloads compare against or pass
        /// these values.
        /// </summary>
        public static char PNT = '0';
        public static char LINE = '1';
        public static char CCW = '2';
        public static char CW = '3';
        public static int LEFT = 0;
        public static int RIGHT = 1;
        public static int CENTRE = 2;
        /// <summary>
        /// Slot indexes into trackerPoints, clickPointNos and the other per-point arrays. POINT,
        /// LINE_FROM and ARC_FROM all name slot 0, so line and arc code share the first slot.
        /// ARC_TO (2) is also used by LoadLineDetailDGS to hold a third point number.
        /// </summary>
        public static int POINT = 0;
        public static int LINE_FROM = 0;
        public static int LINE_TO = 1;
        public static int ARC_FROM = 0;
        public static int ARC_CENTRE = 1;
        public static int ARC_TO = 2;
        /// <summary>
        /// One-based handle numbers of a tracked line. TrackerDrawLine subtracts one to reach the
        /// point-number slot, so handle 1 maps to LINE_FROM and handle 2 to LINE_TO.
        /// </summary>
        public static int FromPointHandleLine = 1;
        public static int ToPointHandleLine = 2;
        /// <summary>
        /// The tool's own snap type. SnapGuidePoint copies it to the area's LastSnap, and
        /// SnapClickPoint falls back to it when the area reports no snap.
        /// </summary>
        protected DrawAreaControl.DrawToolSnapType ToolSnap;
        public ToolContextManager ContextMng;
        protected App.AppManager App;
        private bool disposed = false;
        /// <summary>
        /// Backs IsDGS and IsTool("DGS"); Ex is not consulted for that name.
        /// </summary>
        protected bool DGS = false;
        protected int parentControlID;
        /// <summary>
        /// Created on the first AppendExtraKeyedData call; while null, GetExtraKeyedData returns
        /// null.
        /// </summary>
        protected SortedList<string, object> extraKeyedDataList = null;
        /// <summary>
        /// Index of the active entry in trackers. The trackers array stays null while the tool has
        /// none, which the Tracker property and IsTracker test for.
        /// </summary>
        protected int currentTracker;
        private TrackerBase[] trackers = null;
        protected bool currentstepintable = false;
        /// <summary>
        /// Counted down by NextDelay; TrackerDraw2PointArc sets it to 10 when the second arc point
        /// is placed.
        /// </summary>
        private int delay = 0;
        protected int pagekey;
        /// <summary>
        /// A '.'-joined list of extra tags, built by AppendExtra and RemoveExtra and searched by
        /// IsTool.
        /// </summary>
        public string Ex = null;
        public List<string> MenuNames = null;
        protected string HelpTopic;
        protected string MessageOnToolClose = null;
        protected bool IgnoreNewPoint = false;
        public bool FocusOnError;
        public bool QueryTool = false;
        public bool ToolErrorFlag = false;
        public bool AngleInput = false;
        public bool Reverse = false;
        public bool PointerClass = false;
        public bool AutoClose = false;
        public bool ContextItemActive = false;
        public bool UseExtendedDataEntry = false;
        /// <summary>
        /// Set when a click hit several points and a selection list was opened instead. The
        /// point-validity checks then treat the input as absent, and OnMouseUp or a resolved
        /// post-back clears it.
        /// </summary>
        public bool BreakCurrentAction = false;
        public bool SkipMouseErrorMessage = false;
        public bool AllowObjectSelectionMenu = false;
        public bool CancelPressed = false;
        public bool ControlKeyInUse = false;
        public bool SkipMessage = false;
        public bool ShowPointerContextMenu;
        public bool GetInputDataStartup = false;
        public bool SetDefaultWaiting = false;
        public bool RefreshInputForm = false;
        protected bool ToolInProgressDGS = false;
        public bool Deleted = false;
        public int AttributeBarStoreCount = 0;

        /// <summary>
        /// CurrentEntity is the temporary line or arc dragged by the tracker helpers. GuidePoint
        /// follows the cursor during snapping, GuideEntity is the line, arc or text currently
        /// hovered, and LastEntity receives the result of CreateNewUniqueLine.
        /// </summary>
        private Entity _CurrentEntity;
        public Entity DrawnEntity;
        public Entity GuidePoint;
        public Entity GuideEntity;
        public Entity LastEntity;
        public Entity CurrentTextEntity;
        public Layer GuideLayer;
        /// <summary>
        /// True when the hovered entity was already selected before snapping, so it stays selected
        /// when the cursor moves on.
        /// </summary>
        public bool GuideEntitySelected;
        public NewEntityBase PointData;

        /// <summary>
        /// Snap modes read by SnapGuidePoint and EntitySelectionByMouse. SnapPoint decides which
        /// entity kinds can catch the cursor, and SnapGrid enables grid snapping.
        /// </summary>
        private SnapTypeAllowed _SnapPoint;
        private SnapTypeAllowed _SnapGrid;
        private SnapTypeAllowed _SnapOther;
        protected int previousToolID = -1;
        /// <summary>
        /// Four tracker positions and four click point numbers, matched slot for slot. A point
        /// number of 0 means no point is chosen for that slot, and App.PgmSet.NEWPOINT marks a
        /// point still to be created.
        /// </summary>
        protected PointD[] trackerPoints = new PointD[] { new PointD(), new PointD(), new PointD(), new PointD() };
        protected PointD lastPoint = new PointD(0.0, 0.0);
        protected PointD startPoint = new PointD(0.0, 0.0);
        protected uint[] clickPointNos = new uint[] { 0, 0, 0, 0 };
        public int ValidClickPoints = 4;
        private bool start = true;
        private int steps = 1, currentstep = 1, lastcurrentstep = 1;
        /// <summary>
        /// Starts at 999 until a subclass assigns it. IsPointer, IsFileOps, IsMessageWindow,
        /// GetMenuName and GetToolName read it.
        /// </summary>
        private int _ToolType = 999;
        /// <summary>
        /// Stays -1 until SetNextConsoleLayerID assigns a console layer number.
        /// </summary>
        protected int currentConsoleLayerNo = -1;
        protected string NewPointText = "";
        protected string LastTipText = "";
        /// <summary>
        /// Tool-level permission for new points. It only takes effect together with
        /// App.PgmSet.AllowNewPoint.
        /// </summary>
        public bool AllowNewPoint = true;
        public bool InputComplete = true;
        public bool FirstInput = true;
        public bool EastFirst = true;
        public bool AllowToolPointerMouseActions = true;
        public bool MessageDue = true;
        public bool ResetTrackerOnReDraw = true;
        public bool InputFormFirstFocus = true;
        public int InputDataKey = -1;
        /// <summary>
        /// One entry per input step; null or empty entries mark steps without input (see
        /// IsInputComplete).
        /// </summary>
        public ArrayList InputCompleteList = new ArrayList();
        public PointI LastClickPoint = new PointI();
        /// <summary>
        /// Maps switch keys to on or off. Keys also present in SwitchButtons are never flipped by
        /// ToggleSwitch(string) or SetSwitchOff.
        /// </summary>
        public SortedDictionary<String, bool> Switches = new SortedDictionary<String, bool>();
        public SortedList SwitchButtons = new SortedList();
        /// <summary>
        /// Used as a set of point numbers whose values are always true; filled by AddPointsUpdated.
        /// </summary>
        public SortedList PointsUpdated = new SortedList();
        public EntityConcurrentBag GuideEntities = new EntityConcurrentBag();
        /// <summary>
        /// Stays null until StartSelections or ClearSelectionsUsed creates it.
        /// </summary>
        protected EntitySelectionBag selectionObjects = null;
        public int FormIDCurrent = 1;
        public int FormIDPrevious = -1;
        public uint ptnoStart = 0;
        /// <summary>
        /// Three-slot last-point data, zeroed together by ClearLastPointData.
        /// </summary>
        protected uint[] lastPointNos = new uint[3];
        protected double[] lastEasts = new double[3];
        protected double[] lastNorths = new double[3];
        public IMenu ContextMenuStrip2 = null;
        private bool _InternalFlag = false;
        private Cursor cursor = Base.Platform.GetCursor(CursorType.Arrow);
        protected Cursor Cursor
        {
            get { return cursor; }
            set { cursor = value; }
        }

        private bool modal = false;
        protected string Product;

        /// <summary>
        /// Parameterless construction throws, so every subclass must chain to the AppManager
        /// constructor.
        /// </summary>
        public Tool()
        {
            throw (new Exception("Do not use"));
        }

        /// <summary>
        /// Stores the app and starts with all three snap categories off. Initial still has to run
        /// before use, because it creates PointData.
        /// </summary>
        public Tool(App.AppManager Appin)
        {
            this.App = Appin;
            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            SnapOther = SnapTypeAllowed.NoSnap;
        }

        #region Tracker Drawing

        /// <summary>
        /// Returns the tracker in the currentTracker slot, or null when no trackers are registered.
        /// </summary>
        public TrackerBase Tracker
        {
            get
            {
                if (trackers != null)
                {
                    return trackers[currentTracker];
                }
                return null;
            }
        }

        /// <summary>
        /// With no selection bag yet, the tool counts as being on its first selection.
        /// </summary>
        public bool IsFirstSelection()
        {
            if (selectionObjects != null)
            {
                return selectionObjects.FirstSelection;
            }
            return true;
        }

        /// <summary>
        /// True for the CCW and CW codes. The int parameter is compared with the char constants by
        /// their numeric character values.
        /// </summary>
        public static bool IsArc(int type)
        {
            return (type == Tool.CCW || type == Tool.CW);
        }

        #endregion

        #region Class Properties
        public bool InternalFlag
        {
            get { return _InternalFlag; }
            set { _InternalFlag = value; }
        }

        public Entity CurrentEntity
        {
            get { return _CurrentEntity; }
            set { _CurrentEntity = value; }
        }
        public SnapTypeAllowed SnapPoint
        {
            get { return _SnapPoint; }
            set { _SnapPoint = value; }
        }
        public SnapTypeAllowed SnapGrid
        {
            get { return _SnapGrid; }
            set { _SnapGrid = value; }
        }
        public SnapTypeAllowed SnapOther
        {
            get { return _SnapOther; }
            set { _SnapOther = value; }
        }
        public bool Start
        {
            get { return start; }
            set { if (value) { start = value; } else { start = value; } }
        }
        public int Steps
        {
            get { return steps; }
            set { steps = value; }
        }
        public int CurrentStep
        {
            get { return currentstep; }
            set { currentstep = value; }
        }
        public int LastCurrentStep
        {
            get { return lastcurrentstep; }
            set { lastcurrentstep = value; }
        }
        public int Delay
        {
            get { return delay; }
            set { delay = value; }
        }
        public bool IsModal
        {
            get { return modal; }
            set { modal = value; }
        }
        public bool IsDGS
        {
            get { return this.IsTool("DGS"); }
        }
        public bool IsPointer
        {
            get { return ToolType == 4; }
        }
        public bool IsKeyboard
        {
            get { return false; }
        }
        public bool IsFileOps
        {
            get { return ToolType == 1; }
        }
        public bool IsMessageWindow
        {
            get { return ToolType == 40; }
        }
        public bool IsToolSetFocusAllowed
        {
            get { return (!this.IsPointer && !this.IsMessageWindow); }
        }
        /// <summary>
        /// "DGS" is answered from the DGS field alone. Any other tag is searched for in Ex through
        /// StringTools.StringContains, and an empty Ex matches nothing.
        /// </summary>
        public bool IsTool(string exType)
        {
            if (exType == "DGS") return DGS;
            else if (string.IsNullOrEmpty(Ex)) return false;
            else return StringTools.StringContains(Ex, exType);
        }
        public int ToolType
        {
            get { return _ToolType; }
            set { _ToolType = value; }
        }
        /// <summary>
        /// The four product checks compare Product case-insensitively, so "Mill" and "MILL" both
        /// match. A null Product compares below every string and matches none of them.
        /// </summary>
        public bool IsMill
        {
            get
            {
                return (string.Compare(Product, "mill", StringComparison.OrdinalIgnoreCase) == 0);
            }
        }
        public bool IsLathe
        {
            get
            {
                return (string.Compare(Product, "lathe", StringComparison.OrdinalIgnoreCase) == 0);
            }
        }
        public bool IsCutStation
        {
            get
            {
                return (string.Compare(Product, "cut", StringComparison.OrdinalIgnoreCase) == 0);
            }
        }
        public bool IsValronia
        {
            get
            {
                return (string.Compare(Product, "valronia", StringComparison.OrdinalIgnoreCase) == 0);
            }
        }
        #endregion

        #region IDisposable member
        /// <summary>
        /// Standard dispose pattern: Final runs once and the finalizer is suppressed. A later call
        /// finds disposed set and does nothing, and IsValid reports the flag.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Exceptions thrown by Final are swallowed, and disposed is set even then, so Final is not
        /// retried.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    try
                    {
                        this.Final();
                    }
                    catch
                    {
                    }
                }
            }
            this.disposed = true;
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Empties the switch, button and updated-point collections, and disposes and nulls
        /// PointData and the context menu. It also clears the selection bag and keyed data and
        /// disposes all trackers. Initial recreates PointData on the next start.
        /// </summary>
        public virtual void Final()
        {
            if (this.Switches != null)
            {
                this.Switches.Clear();
            }
            if (this.SwitchButtons != null)
            {
                this.SwitchButtons.Clear();
            }
            if (this.PointsUpdated != null)
            {
                this.PointsUpdated.Clear();
            }
            if (this.PointData != null)
            {
                this.PointData.Dispose();
                this.PointData = null;
            }
            if (this.ContextMenuStrip2 != null)
            {
                this.ContextMenuStrip2.Dispose();
                this.ContextMenuStrip2 = null;
            }
            if (this.selectionObjects != null)
            {
                this.selectionObjects.Clear();
            }
            if (extraKeyedDataList != null) extraKeyedDataList.Clear();
            this.ClearTrackers();
        }

        /// <summary>
        /// Replaces all keyed data with the given pairs.
        /// </summary>
        protected void SetExtraKeyedData(string[] dataIn)
        {
            AppendExtraKeyedData(dataIn, true);
        }

        protected void AppendExtraKeyedData(string[] dataIn)
        {
            AppendExtraKeyedData(dataIn, false);
        }

        /// <summary>
        /// dataIn holds alternating key and value entries, so its length must be even, and a
        /// repeated key keeps its last value. Example: {"a","1","b","2","a","3"} leaves a=3 and
        /// b=2. The list is created on first use, and clearFirst only matters when the list already
        /// exists.
        /// </summary>
        protected void AppendExtraKeyedData(string[] dataIn, bool clearFirst)
        {
            if (extraKeyedDataList == null)
                extraKeyedDataList = new SortedList<string, object>();
            else if (clearFirst)
                extraKeyedDataList.Clear();

            for (int ix = 0; ix < dataIn.Length; ix += 2)
            {
                string key = dataIn[ix];
                string value = dataIn[ix + 1];
                if (extraKeyedDataList.ContainsKey(key))
                    extraKeyedDataList[key] = value;
                else
                    extraKeyedDataList.Add(key, value);
            }
        }

        /// <summary>
        /// Flattens the list back into key, value pairs in sorted key order, converting each value
        /// with ToString. Returns null when nothing was ever stored. Example: a=3, b=2 gives
        /// {"a","3","b","2"}.
        /// </summary>
        protected string[] GetExtraKeyedData()
        {
            if (extraKeyedDataList == null) return null;

            string[] dataOut = new string[extraKeyedDataList.Count * 2];
            int ixout = 0;
            for (int ix = 0; ix < extraKeyedDataList.Keys.Count; ix++)
            {
                string key = extraKeyedDataList.Keys[ix];
                string value = extraKeyedDataList[key].ToString();
                dataOut[ixout] = key;
                dataOut[ixout + 1] = value;
                ixout += 2;
            }
            return dataOut;
        }

        /// <summary>
        /// Input-form hooks for subclasses to override. The base versions do nothing or return null
        /// or false.
        /// </summary>
        public virtual void InputClearInputFields(int func, int page)
        {
        }

        public virtual DataTable InputGetDataTable(string key)
        {
            return null;
        }

        public virtual ArrayList InputGetDataTableKeys(string tableKey, string key)
        {
            return null;
        }

        public virtual void InputSetData(string[] data)
        {
        }

        public virtual void InputSetData(string[] data, int pageix)
        {
        }

        public virtual void InputSetDataAndFocus(string[] data, int ix, int pageix)
        {
        }

        public virtual void InputSetFocusToControl(bool force = false)
        {
        }

        public virtual void InputBringToFront()
        {
        }

        public virtual void InputShow()
        {
        }

        public virtual void InputHide()
        {
        }

        public virtual void InputRefresh()
        {
        }

        public virtual void InputSetFocusToControl(int controlid)
        {
        }

        public virtual void InputSetFocusToControl(int controlid, int pageId)
        {
        }

        public virtual void InputSetFocusToControl(int ix, string error, bool focusOnError, int page, bool activate)
        {
        }

        public virtual void InputSetStoreComplete(bool complete)
        {
        }

        public virtual bool InputGetStoreComplete()
        {
            return false;
        }

        /// <summary>
        /// A modal start runs the full Initial(drawArea) reset. The two non-modal ToolStart
        /// overloads taking a draw area below only log.
        /// </summary>
        public virtual void ToolStartModal(string func, DrawAreaControl drawArea)
        {
            drawArea.logl("...ToolStartmODAL " + this.GetType().ToString() + " " + func);
            Initial(drawArea);
        }

        public virtual void ToolStart(string func, DrawAreaControl drawArea, int lastTool)
        {
            drawArea.logl("...ToolStart " + this.GetType().ToString() + " " + func);
        }

        public virtual void ToolStart(string func, DrawAreaControl drawArea)
        {
            drawArea.logl("...ToolStart " + this.GetType().ToString() + " " + func);
        }

        public virtual void ToolStartViewPrompt(DrawAreaControl drawArea)
        {
        }

        /// <summary>
        /// These overloads set App and reset state without a draw area, so no switch sync and no
        /// tracker start happen.
        /// </summary>
        public virtual void ToolStart(App.AppManager appin)
        {
            this.App = appin;
            this.Initial();
        }

        public virtual void Initial(App.AppManager appin)
        {
            this.App = appin;
            this.Initial();
        }

        public virtual void ToolStart(string func, App.AppManager appin)
        {
            this.ToolStart(appin);
        }

        /// <summary>
        /// Resets the step machine to step 1 and first input, clears completed-input entries and
        /// any pending close message, and creates PointData from App.PgmSet when absent, so App
        /// must already be set. InternalFlag is set here and cleared on the next mouse move.
        /// </summary>
        public virtual void Initial()
        {
            InternalFlag = true;
            this.start = true;
            this.CurrentStep = 1;
            this.FirstInput = true;
            this.AngleInput = false;
            this.MessageOnToolClose = null;
            this.ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            InputCompleteList.Clear();
            if (PointData == null) PointData = new NewEntityBase(this.App.PgmSet);
        }

        /// <summary>
        /// Full start from a draw area. It takes App and the control ID used by SendMessage, then
        /// resets state and brings each tool switch in line with the shared settings. Finally it
        /// clears the area's last snap and starts any trackers.
        /// </summary>
        public void Initial(DrawAreaControl drawArea)
        {
            this.App = drawArea.GetApp();
            this.parentControlID = drawArea.ControlID;
            this.Initial();
            if (IsSwitchKeyArrayInUse())
            {
                foreach (String key in GetSwitchKeys())
                {
                    SyncroniseSwitch(drawArea, key);
                }
            }
            drawArea.LastSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            this.TrackersStart(drawArea);
        }
        private bool IsSwitchKeyArrayInUse()
        {
            return (Switches.Count > 0);
        }
        /// <summary>
        /// Returns the switch keys in sorted order. An empty dictionary yields two empty strings,
        /// but Initial only asks when at least one switch exists.
        /// </summary>
        private string[] GetSwitchKeys()
        {
            if (Switches.Count == 0)
            {
                return new[] { "", "" };
            }

            string[] switchKeys = new string[Switches.Count];
            Switches.Keys.CopyTo(switchKeys, 0);
            return switchKeys;
        }

        #region Valronia Extra

        /// <summary>
        /// Appends a tag with a '.' separator. Example: Ex "A" plus "B" gives "A.B", and an empty
        /// Ex simply becomes "B".
        /// </summary>
        public void AppendExtra(string data)
        {
            if (string.IsNullOrEmpty(Ex))
            {
                Ex = data;
            }
            else
            {
                Ex = Ex + "." + data;
            }
        }

        /// <summary>
        /// Removes every occurrence of data and then drops one trailing '.'. Example: "A.B" minus
        /// "B" gives "A." and then "A".
        /// </summary>
        public void RemoveExtra(string data)
        {
            if (!string.IsNullOrEmpty(Ex))
            {
                if (Ex.IndexOf(data) > -1)
                {
                    Ex = Ex.Replace(data, "");
                    if (Ex.Length > 0 && Ex[Ex.Length - 1] == '.')
                    {
                        Ex = Ex.Substring(0, Ex.Length - 1);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// A lighter reset than Initial: only the start, step, first-input and internal flags are
        /// reset. The input list, snap type and PointData stay as they are.
        /// </summary>
        public virtual void ToolReStart(string func, DrawAreaControl drawArea)
        {
            this.InternalFlag = true;
            this.start = true;
            this.CurrentStep = 1;
            this.FirstInput = true;
        }

        public virtual void ToolHide()
        {
        }

        public virtual bool ToolAutoStore(DrawAreaControl drawArea)
        {
            return false;
        }

        public virtual void ToolShowFocusRefresh(DrawAreaControl drawArea)
        {
        }

        public virtual void ToolSetDefaults(DrawAreaControl dac)
        {
        }

        /// <summary>
        /// A message whose upper-cased text contains "$$MORE$$" is not reported, and true is
        /// returned. Any other message, including null, goes to the paged overload with page -1,
        /// and false is returned.
        /// </summary>
        public virtual bool ToolError(int key, string msg)
        {
            if ((msg == null) || !msg.ToUpper().Contains("$$MORE$$"))
            {
                ToolError(key, msg, -1);
                return false;
            }
            return true;
        }

        public virtual void ToolError(int key, string msg, int page)
        {
        }

        public virtual void ToolRestore()
        {
        }

        public virtual void ToolReload(DrawAreaControl drawArea)
        {
        }

        /// <summary>
        /// Removes the guide point and clears the DGS in-progress flag. When a close message is
        /// pending, it is posted once as a ShowBalloon command with a delay argument of 200 and
        /// then cleared. Always returns true.
        /// </summary>
        public virtual bool ToolCancel(DrawAreaControl drawArea)
        {
            TrackerReset(drawArea);
            if (this.ToolInProgressDGS) this.ToolInProgressDGS = false;
            if (!string.IsNullOrEmpty(this.MessageOnToolClose))
            {
                drawArea.PostCommand("ShowBalloon." + this.MessageOnToolClose, 200);
                this.MessageOnToolClose = null;
            }
            drawArea.logl("...ToolCancel " + this.GetType().ToString());

            return true;
        }

        /// <summary>
        /// An empty or null func falls back to the full cancel above. Otherwise the DGS flag is
        /// cleared, the call is logged and true is returned.
        /// </summary>
        public virtual bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            if (this.ToolInProgressDGS) this.ToolInProgressDGS = false;
            if (string.IsNullOrEmpty(func))
            {
                return ToolCancel(drawArea);
            }
            else
            {
                if (this.ToolInProgressDGS) TrackerReset(drawArea);
            }
            drawArea.logl("...ToolCancel " + this.GetType().ToString() + " " + func.ToString());

            return true;
        }

        public virtual void ToolResetWindow()
        {
        }

        public virtual bool IsTimerActive()
        {
            return false;
        }

        public virtual string MessageNow(DrawAreaControl drawArea, string func)
        {
            return null;
        }

        /// <summary>
        /// Hides the cursor tip, marks it deleted and drops the reference, so the next DisplayTip
        /// builds a new text entity.
        /// </summary>
        public virtual void DeleteTip(DrawAreaControl drawArea)
        {
            if (CurrentTextEntity != null)
            {
                CurrentTextEntity.Visible = false;
                CurrentTextEntity.Deleted = true;
                CurrentTextEntity = null;
            }
        }

        /// <summary>
        /// Tips are skipped in DGS mode. With tips at the cursor, the first tip creates a text
        /// entity at the click (prefixed by two spaces) and registers it as a guide object; later
        /// tips move and retext that entity. Otherwise a balloon appears only when the text differs
        /// case-insensitively from the last one, and an empty text just updates LastTipText.
        /// </summary>
        public virtual void DisplayTip(DrawAreaControl drawArea, string tiptext, PointD clickPoint)
        {
            if (IsDGS) return;
            if (App.PgmSet.TipsAtTheCursor)
            {
                if (!string.IsNullOrEmpty(tiptext))
                {
                    if (CurrentTextEntity == null)
                    {
                        CurrentTextEntity = new DrawText(drawArea, clickPoint.X, clickPoint.Y, "  " + tiptext, App.PgmSet.TipTextHeightPaperUnits, 90, "fixedHeight");
                        CurrentTextEntity.Invalidate(drawArea);
                        CurrentTextEntity.AddNewGuideObject();
                    }
                    else
                    {
                        DrawText dtext = (DrawText)CurrentTextEntity;
                        dtext.SetBaseData(clickPoint.X, clickPoint.Y);
                        dtext.TheText = tiptext;
                        CurrentTextEntity.Invalidate(drawArea);
                    }
                }
            }
            else
            {
                if (string.Compare(LastTipText, tiptext, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    LastTipText = tiptext;
                    if (!string.IsNullOrEmpty(tiptext))
                    {
                        drawArea.ShowBalloon(tiptext);
                    }
                }
            }
        }

        public bool IsClickPointArrayValid()
        {
            return IsClickPointArrayValid(1);
        }
        /// <summary>
        /// Counts slots holding a non-zero point number. Example: {5,0,7,0} passes with
        /// countRequired 2 and fails with 3. The parameterless overload requires one.
        /// </summary>
        public bool IsClickPointArrayValid(int countRequired)
        {
            int countFound = 0;
            for (int ix = 0; ix < clickPointNos.Length; ix++)
            {
                if (clickPointNos[ix] > 0) countFound++;
            }
            return (countFound >= countRequired);
        }
        public void ClearClickPointNumbers()
        {
            for (int ix = 0; ix < clickPointNos.Length; ix++)
            {
                clickPointNos[ix] = 0;
            }
        }

        public uint[] CopyClickPointNumbers()
        {
            uint[] pts = new uint[clickPointNos.Length];
            for (int ix = 0; ix < clickPointNos.Length; ix++)
            {
                pts[ix] = clickPointNos[ix];
            }
            return pts;
        }

        /// <summary>
        /// Clears first, so slots beyond the source stay 0. Entries past the fourth slot are
        /// dropped, and a null or empty array leaves every slot at 0.
        /// </summary>
        public void CopyToClickPointNumbers(uint[] pts)
        {
            ClearClickPointNumbers();
            if (pts == null || pts.Length == 0) return;
            for (int ix = 0; ix < pts.Length; ix++)
            {
                if (ix < clickPointNos.Length)
                {
                    clickPointNos[ix] = pts[ix];
                }
            }
        }
        public void ClearLastPointData()
        {
            for (int ix = 0; ix < lastPointNos.Length; ix++)
            {
                lastPointNos[ix] = 0;
            }
            for (int ix = 0; ix < lastEasts.Length; ix++)
            {
                lastEasts[ix] = 0.0;
            }
            for (int ix = 0; ix < lastNorths.Length; ix++)
            {
                lastNorths[ix] = 0.0;
            }
        }

        /// <summary>
        /// Creates the selection bag on first use, optionally empties it, then passes it the click
        /// point, screen point and snap width.
        /// </summary>
        protected void StartSelections(bool clear, PointD clickPoint, PointI screenPoint, int snapwidth)
        {
            if (selectionObjects == null) selectionObjects = new EntitySelectionBag();
            if (clear) selectionObjects.Clear();
            selectionObjects.ResetClickPoint(clickPoint, screenPoint, snapwidth);
        }
        /// <summary>
        /// Creates the bag if needed, resets its used state and marks the next selection as first,
        /// which IsFirstSelection then reports.
        /// </summary>
        public void ClearSelectionsUsed()
        {
            if (selectionObjects == null)
            {
                selectionObjects = new EntitySelectionBag();
            }
            selectionObjects.ClearUsed();
            selectionObjects.FirstSelection = true;
        }

        /// <summary>
        /// Selection hooks for subclasses; the base versions select nothing and return false or
        /// null.
        /// </summary>
        public virtual bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            return false;
        }
        public virtual Entity GetSelectedEntity(int ix, Type typeOf, ref bool flipNow)
        {
            return null;
        }
        public virtual void SetSelectedEntityKey(string key)
        {
        }
        public virtual string GetSelectedEntityKey()
        {
            return null;
        }
        /// <summary>
        /// The pointer, point-selection and message tools add to the existing bag and unselect
        /// everything unless the Control key is held. Other tools start from an empty bag. Points
        /// in the snap rectangle are gathered first; in the free snap modes, other entities are
        /// searched when the hit count is not exactly one or in DGS. Text and then images (unless
        /// images are locked) are tried only while the bag is still empty. Frozen layers are then
        /// removed. Returns whether everything was unselected.
        /// </summary>
        public virtual bool EntitySelectionByMouse(DrawAreaControl drawArea, DrawControlManager dcmMng)
        {
            bool isShiftDown = (drawArea.GetModifierKeys() == Keys.Control);
            bool unSelectFlag = false;
            if (this.GetType() == typeof(ToolPointer) ||
                this.GetType() == typeof(ToolPointSelection) ||
                this.GetType() == typeof(ToolMessages))
            {
                StartSelections(false, dcmMng.Touch.WorldPoint, dcmMng.Touch.ScreenPoint, dcmMng.GetAdjustedSnapHandleWidth());
                if (!isShiftDown)
                {
                    drawArea.UnSelectAll(true);
                    unSelectFlag = true;
                }
            }
            else
            {
                StartSelections(true, dcmMng.Touch.WorldPoint, dcmMng.Touch.ScreenPoint, dcmMng.GetAdjustedSnapHandleWidth());
            }

            SortedList foundV = drawArea.SnapToAllMCPoints(dcmMng.Touch.WorldPoint,
                drawArea.DcmMng.GetDrawnSnapHandleRectangle(dcmMng.Touch.ScreenPoint, true));

            if (foundV != null)
            {
                drawArea.LayerMng.FindVisiblePointsAllLayers(foundV, selectionObjects);
            }

            bool singleSnapSortFree = (SnapPoint == SnapTypeAllowed.NoSnap ||
                SnapPoint == SnapTypeAllowed.AllEntitiesSnap ||
                SnapPoint == SnapTypeAllowed.LineSnap ||
                SnapPoint == SnapTypeAllowed.ArcSnap);

            if (singleSnapSortFree)
            {
                if (selectionObjects.Count != 1 || drawArea.IsDgs)
                {
                    drawArea.SaveLargeJobCursor(true);
                    drawArea.LayerMng.SnapToOtherEntityAllLayers(drawArea.MCDMng, dcmMng, selectionObjects
                        , drawArea.GetApp().IsDGSMeltaDexOnly);
                }
                if (selectionObjects.Count == 0)
                {
                    drawArea.LayerMng.SnapToEntityAllLayers(dcmMng, typeof(DrawText), selectionObjects);
                }
                if (selectionObjects.Count == 0 && !this.App.PgmSet.LockImages)
                {
                    drawArea.LayerMng.SnapToEntityAllLayers(dcmMng, typeof(DrawImage), selectionObjects);
                }
            }
            drawArea.LayerMng.IgnoreFrozenLayers(selectionObjects);

            // A single hit is selected directly. Several hits in DGS for a pointer-class tool are
            // narrowed by ChooseSelectedEntity and passed with select false. Otherwise several
            // hits open the selection context list, and no hits reset the bag's used state.
            if (selectionObjects.Count > 0)
            {
                if (selectionObjects.Count == 1 ||
                    (selectionObjects.Count > 1 & this.PointerClass & drawArea.IsDgs))
                {
                    if (selectionObjects.Count == 1)
                    {
                        SelectEntity(drawArea, selectionObjects.LastEntity, true, dcmMng.Touch.WorldPoint);
                    }
                    else
                    {
                        long oldID = selectionObjects.LastEntity.ID;
                        Entity obj = selectionObjects.ChooseSelectedEntity(drawArea);
                        SelectEntity(drawArea, obj, false, dcmMng.Touch.WorldPoint);
                    }
                }
                else
                {
                    // Tool type 48 also asks the area to show the context selection list.
                    if (this.ToolType == 48)
                    {
                        drawArea.ShowContextSelectionList = true;
                    }

                    this.OnSelectionContext(drawArea, new MouseEventArgs(MouseButtons.None, 0
                        , dcmMng.Touch.ScreenPoint.X, dcmMng.Touch.ScreenPoint.Y, 900));
                }
            }
            else
            {
                ClearSelectionsUsed();
            }
            return unSelectFlag;
        }

        public virtual void RelayObjectSelection(DrawAreaControl drawArea, Entity obj)
        {
        }

        public virtual void RelaySingleSelection(DrawAreaControl drawArea, Entity obj)
        {
        }

        public virtual void RelaySelections(DrawAreaControl drawArea, string what)
        {
        }

        /// <summary>
        /// Copies up to four numbers into the click slots without clearing them first, so slots
        /// past the end of data keep their previous values.
        /// </summary>
        public void SetClickPointNos(uint[] data)
        {
            int ix = 0;
            foreach (uint pt in data)
            {
                clickPointNos[ix] = pt;
                ix += 1;
                if (ix == clickPointNos.Length)
                    break;
            }
        }

        public bool IsTracker()
        {
            return (trackers != null);
        }
        /// <summary>
        /// The first call creates a one-slot array. Later calls dispose whatever tracker sits in
        /// the current slot and put the new one there, so the array never grows.
        /// </summary>
        public void AddTracker(TrackerBase data)
        {
            if (trackers == null)
            {
                trackers = new TrackerBase[] { data };
                currentTracker = 0;
            }
            else
            {
                if (trackers[currentTracker] != null) trackers[currentTracker].Dispose();
                trackers[currentTracker] = data;
            }
        }

        /// <summary>
        /// Replaces the tracker array with exactly two or three slots, filled in list order, and
        /// makes slot 0 current. Any other count throws.
        /// </summary>
        public void AddTrackers(ArrayList data)
        {
            int count = data.Count;
            switch (count)
            {
                case 2:
                    {
                        trackers = new TrackerBase[] { null, null };
                        break;
                    }
                case 3:
                    {
                        trackers = new TrackerBase[] { null, null, null };
                        break;
                    }
                default:
                    {
                        throw (new Exception("Too many trackers !"));
                    }
            }
            int ix = 0;
            foreach (TrackerBase tracker in data)
            {
                trackers[ix] = tracker;
                ix += 1;
            }
            currentTracker = 0;
        }
        /// <summary>
        /// Disposes every tracker, drops the array and resets the current index, after which
        /// Tracker returns null.
        /// </summary>
        public void ClearTrackers()
        {
            if (trackers != null)
            {
                for (int i = 0; i < trackers.Length; i++)
                {
                    if (trackers[i] != null)
                    {
                        trackers[i].Dispose();
                        trackers[i] = null;
                    }
                }
                trackers = null;
            }
            currentTracker = 0;
        }

        /// <summary>
        /// Asks CurrentEntity to fill clickPointNos and trackerPoints. Without a current entity it
        /// returns false and leaves both arrays unchanged.
        /// </summary>
        public virtual bool GetTrackerData()
        {
            bool foundData = CurrentEntity != null;
            if (foundData)
            {
                CurrentEntity.GetTrackerData(clickPointNos, trackerPoints);
            }
            return foundData;
        }

        /// <summary>
        /// Calls TrackerStart on every slot, so no slot may be empty; AddTracker and AddTrackers
        /// fill every slot they create.
        /// </summary>
        public virtual void TrackersStart(DrawAreaControl drawArea)
        {
            if (trackers != null)
            {
                for (int i = 0; i < trackers.Length; i++)
                {
                    trackers[i].TrackerStart(drawArea);
                }
            }
        }

        /// <summary>
        /// Both overloads do the same work in the base class: they delete the guide point, clear
        /// currentstepintable and request a mouse refresh.
        /// </summary>
        public virtual void TrackerReset(DrawAreaControl drawArea, string func)
        {
            DeleteGuidePoint();
            currentstepintable = false;
            drawArea.MouseRefreshRequired = true;
        }
        public virtual void TrackerReset(DrawAreaControl drawArea)
        {
            DeleteGuidePoint();
            if (currentstepintable)
            {
                currentstepintable = false;
            }
            drawArea.MouseRefreshRequired = true;
        }

        /// <summary>
        /// A current tracker restores its own guide entities. Only when there is none are the
        /// tool's GuideEntities re-added.
        /// </summary>
        public virtual void TrackerRestoreGuideEntities(DrawAreaControl drawArea)
        {
            TrackerBase tb = Tracker;
            if (tb != null)
            {
                Tracker.TrackerRestoreGuideEntities(drawArea);
                return;
            }
            if (GuideEntities.Count > 0)
            {
                foreach (Entity entity in GuideEntities)
                {
                    entity.AddNewGuideObject();
                }
            }
        }

        /// <summary>
        /// The guide manager is always cleared, followed by the tracker's guides or the tool's own
        /// bag. The count is taken first, so a refresh is requested only when the tool's bag held
        /// entities.
        /// </summary>
        public virtual void TrackerClearGuideEntities(DrawAreaControl drawArea)
        {
            int count = GuideEntities.Count;
            drawArea.GuideMng.ClearGuideEntities();
            if (Tracker != null)
            {
                Tracker.TrackerClearGuideEntities(drawArea);
            }
            else
            {
                GuideEntities.Clear(true);
            }
            if (count > 0)
                drawArea.MouseRefreshRequired = true;
        }

        /// <summary>
        /// Update hooks do nothing in the base class.
        /// </summary>
        public virtual void TrackerUpdate(DrawAreaControl drawArea, PlotSheetTracker plot)
        {
        }
        public virtual void TrackerUpdate(DrawAreaControl drawArea, int handle, double x, double y)
        {
        }
        /// <summary>
        /// The four-argument point form selects the snapped point by default.
        /// </summary>
        public virtual void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            this.TrackerUpdate(drawArea, handle, clickPoint, snapptno, true);
        }
        public virtual void TrackerUpdate(DrawAreaControl drawArea, int handle,
            PointD clickPoint, uint snapptno, bool select)
        {
        }

        /// <summary>
        /// Asks the current tracker to destroy its current entity; without trackers nothing
        /// happens.
        /// </summary>
        public virtual void TrackerDestroy()
        {
            if (IsTracker())
            {
                Tracker.DestroyCurrentEntity();
            }
        }

        public virtual void TrackerDrawCross(DrawAreaControl drawArea, PointD clickPoint, bool select)
        {
            this.TrackerDrawCross(drawArea, clickPoint, this.CurrentEntity, select);
        }
        /// <summary>
        /// Ent is passed by value, so a point created inside the four-argument overload is not
        /// written to CurrentEntity. When CurrentEntity is still null, this overload takes the
        /// guide manager's last entity instead.
        /// </summary>
        public virtual void TrackerDrawCross(DrawAreaControl drawArea, PointD clickPoint)
        {
            this.TrackerDrawCross(drawArea, clickPoint, this.CurrentEntity, true);
            if (CurrentEntity == null)
            {
                CurrentEntity = drawArea.GuideMng.LastEntity;
            }
        }
        /// <summary>
        /// When duplicates are allowed, FindMCPoint is not called and snapptno stays 0, so a point
        /// is always drawn. Otherwise a click on an existing point (non-zero number) draws nothing,
        /// but with select set it selects that point's entity if it is visible and not yet
        /// selected. A new DrawPoint is made when Ent is null; otherwise Ent's first point is
        /// moved.
        /// </summary>
        public virtual void TrackerDrawCross(DrawAreaControl drawArea, PointD clickPoint, Entity Ent, bool select)
        {
            uint snapptno = 0;
            if (drawArea.AllowDuplicatePoint ||
                (snapptno = drawArea.mcd.FindMCPoint(null, clickPoint.X, clickPoint.Y, false)) == 0)
            {
                if (Ent == null)
                {
                    Ent = new DrawPoint(drawArea, clickPoint.X, clickPoint.Y, 0, true, 0, "TEXT");
                }
                else
                {
                    Ent.SetPoint(0, clickPoint);
                }
                Ent.AddNewGuideObject();
            }
            else
            {
                if (snapptno != 0 && select == true)
                {
                    Entity pointEnt = drawArea.LayerMng.FindEntity(snapptno);
                    if (pointEnt != null)
                    {
                        if (!pointEnt.Selected && pointEnt.Visible)
                        {
                            drawArea.LayerMng.SelectObject(pointEnt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the line tracker after typed input; frpt and topt are the typed from and to
        /// numbers, with 0 meaning none. If both are 0 and neither stored slot is marked NEWPOINT,
        /// the tracker is reset and false is returned. With both set, it resets and then draws both
        /// handles at the stored tracker points. With only one set, it draws the from handle when
        /// topt is 0 and otherwise the to handle, without a reset.
        /// </summary>
        public virtual bool TrackerDrawLineAtInput(DrawAreaControl drawArea, uint frpt, uint topt)
        {
            bool validInput = true;
            if (frpt == 0 && clickPointNos[LINE_FROM] != this.App.PgmSet.NEWPOINT &&
                topt == 0 && clickPointNos[LINE_TO] != this.App.PgmSet.NEWPOINT
                )
            {
                TrackerReset(drawArea);
                validInput = false;
            }
            else
            {
                if (frpt > 0 && topt > 0)
                {
                    TrackerReset(drawArea);
                    TrackerDrawLine(drawArea, FromPointHandleLine, trackerPoints[LINE_FROM],
                        clickPointNos[LINE_FROM], false, frpt, topt);
                    TrackerDrawLine(drawArea, ToPointHandleLine, trackerPoints[LINE_TO],
                        clickPointNos[LINE_TO], false, frpt, topt);
                }
                else
                {
                    if (topt == 0)
                    {
                        TrackerDrawLine(drawArea, FromPointHandleLine, trackerPoints[LINE_FROM], 
                            clickPointNos[LINE_FROM], false, frpt, topt);
                    }
                    else
                    {
                        TrackerDrawLine(drawArea, ToPointHandleLine, trackerPoints[LINE_TO]
                            , clickPointNos[LINE_TO], false, frpt, topt);
                    }
                }
            }
            return validInput;
        }

        public virtual void TrackerDrawLine(DrawAreaControl drawArea, int handle, PointD clickPoint)
        {
            TrackerDrawLine(drawArea, handle, clickPoint, 0, false, 0, 0);
        }
        /// <summary>
        /// Keeps CurrentEntity a DrawLine, replacing a missing, deleted or non-line entity with a
        /// zero-length line at the click. Handle 1 writes slot 0 with frpt, and handle 2 writes
        /// slot 1 with topt, before that handle is moved. A snapped existing point then overrides
        /// the slot when select is false or the layer manager selects it. Without a snap, the slot
        /// becomes NEWPOINT if new points are allowed both globally and for this tool.
        /// </summary>
        public virtual void TrackerDrawLine(DrawAreaControl drawArea, int handle,
            PointD clickPoint, uint snapptno, bool select, uint frpt, uint topt)
        {
            if (CurrentEntity == null || CurrentEntity.Deleted || CurrentEntity.GetType() != typeof(DrawLine))
            {
                DestroyCurrentEntity();
                CurrentEntity = new DrawLine(drawArea, clickPoint, clickPoint);
                CurrentEntity.AddNewGuideObject();
            }

            if (CurrentEntity != null)
            {
                CurrentEntity.SetPointNo(handle - 1, (handle == FromPointHandleLine ? frpt : topt));
                CurrentEntity.MoveHandleTo(clickPoint, handle);
                if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT)
                {
                    if (!select || drawArea.LayerMng.SelectPoint(snapptno, select))
                    {
                        CurrentEntity.SetPointNo(handle - 1, snapptno);
                    }
                }
                else
                {
                    if (this.App.PgmSet.AllowNewPoint == true && AllowNewPoint == true)
                    {
                        CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
                    }
                }
            }
            // With new points allowed and no from point given, outside DGS, the status bar shows
            // the next free point number.
            if (this.App.PgmSet.AllowNewPoint == true && AllowNewPoint == true && frpt == 0 && !IsDGS)
            {
                Tool.DisplayStatusMessage(drawArea, "Help.Next.New.Point.No");
            }
            drawArea.MouseRefreshRequired = true;
        }
        /// <summary>
        /// Mouse-move tracking for a line. With no live line, one is started at file point frpt if
        /// valid, or at the cursor. With a live line whose from end holds a real point other than
        /// frpt, that end is moved to frpt. The to handle then follows the snapped cursor, and
        /// clickPoint comes back as the snapped position. Always returns false.
        /// </summary>
        public virtual bool TrackerDrawLineMouseMove(DrawAreaControl drawArea,
            PointI screenPoint, ref PointD clickPoint, uint frpt, uint topt)
        {
            if (CurrentEntity == null || CurrentEntity.Deleted)
            {
                if (frpt > 0)
                {
                    MCfilept fpt = drawArea.mcd.GetFilePoint(frpt);
                    if (fpt != null && fpt.IsValid())
                    {
                        TrackerDrawLine(drawArea, FromPointHandleLine, fpt.GetPointD(), frpt, false, frpt, topt);
                    }
                }
                else
                {
                    TrackerDrawLine(drawArea, FromPointHandleLine, clickPoint, 0, false, 0, 0);
                }
            }
            else if (CurrentEntity != null)
            {
                uint fromid = CurrentEntity.GetPointNo(LINE_FROM);
                if (fromid != frpt && fromid != this.App.PgmSet.NEWPOINT && frpt != 0)
                {
                    MCfilept fpt = drawArea.mcd.GetFilePoint(frpt);
                    if (fpt != null)
                    {
                        CurrentEntity.SetPoint(LINE_FROM, frpt, fpt);
                    }
                }
            }
            if (CurrentEntity != null)
            {
                this.SnapGuidePoint(drawArea, CurrentEntity, ToPointHandleLine, screenPoint, ref clickPoint);
            }
            else
            {
                this.SnapGuidePoint(drawArea, screenPoint, ref clickPoint);
            }
            return false;
        }

        /// <summary>
        /// Swaps slots 1 and 2 of trackerPoints and clickPointNos after reading them from the
        /// current entity, matching the swap of handles 2 and 3 in TrackerDraw2PointArc. Without a
        /// current entity nothing changes.
        /// </summary>
        public virtual void TrackerReset2PointArc()
        {
            if (this.GetTrackerData() == true)
            {
                PointD tempPoint = new PointD(this.trackerPoints[1]);
                this.trackerPoints[1].Copy(this.trackerPoints[2]);
                this.trackerPoints[2].Copy(tempPoint);
                uint temp = this.clickPointNos[1];
                this.clickPointNos[1] = this.clickPointNos[2];
                this.clickPointNos[2] = temp;
            }
        }
        /// <summary>
        /// The first empty click slot decides what is drawn. An empty slot 0 resets; an empty slot
        /// 1 or 2 redraws only the handles before it; all three filled resets and redraws all
        /// three. The guide count is read first, and if the guide manager was empty the tool's
        /// guide entities are re-added. Always returns 1.
        /// </summary>
        public virtual int TrackerDraw3PointArcAtInput(DrawAreaControl drawArea)
        {
            int pointsToSnap = drawArea.GuideMng.Count;

            if (clickPointNos[0] == 0)
            {
                TrackerReset(drawArea);
            }
            else if (clickPointNos[1] == 0)
            {
                TrackerUpdate(drawArea, 1, trackerPoints[0], clickPointNos[0]);
            }
            else if (clickPointNos[2] == 0)
            {
                TrackerUpdate(drawArea, 1, trackerPoints[0], clickPointNos[0]);
                TrackerUpdate(drawArea, 2, trackerPoints[1], clickPointNos[1]);
            }
            else
            {
                TrackerReset(drawArea);
                TrackerUpdate(drawArea, 1, trackerPoints[0], clickPointNos[0]);
                TrackerUpdate(drawArea, 2, trackerPoints[1], clickPointNos[1]);
                TrackerUpdate(drawArea, 3, trackerPoints[2], clickPointNos[2]);
            }
            if (pointsToSnap == 0)
            {
                foreach (Entity entity in GuideEntities)
                {
                    entity.AddNewGuideObject();
                }
            }
            return 1;
        }

        /// <summary>
        /// Returns how many arc points are in place. No valid point resets and gives 1; only the
        /// first resets and gives 2. With first and centre both valid, equal numbers give 2 without
        /// redrawing, while different numbers reset and draw all three handles for 3. Other
        /// combinations give 1 without a reset, and ValidPointSelected also fails while
        /// BreakCurrentAction is set. Example: {12,0,0} gives 2 and {12,15,18} gives 3.
        /// </summary>
        public virtual int TrackerDraw2PointArcAtInput(DrawAreaControl drawArea)
        {
            int arcLength = 1;
            int pointsToSnap = drawArea.GuideMng.Count;

            if (!ValidPointSelected(clickPointNos[LINE_FROM]) &&
                !ValidPointSelected(clickPointNos[ARC_CENTRE]) &&
                !ValidPointSelected(clickPointNos[ARC_TO])
                )
            {
                TrackerReset(drawArea);
                arcLength = 1;
            }
            else
            {
                if (ValidPointSelected(clickPointNos[LINE_FROM]) &&
                    !ValidPointSelected(clickPointNos[ARC_CENTRE]) &&
                    !ValidPointSelected(clickPointNos[ARC_TO])
                    )
                {
                    TrackerReset(drawArea);
                    arcLength = 2;
                }
                else
                {
                    if (ValidPointSelected(clickPointNos[LINE_FROM]) &&
                        ValidPointSelected(clickPointNos[ARC_CENTRE]))
                    {
                        if (clickPointNos[LINE_FROM] == clickPointNos[ARC_CENTRE])
                        {
                            arcLength = 2;
                        }
                        else
                        {
                            TrackerReset(drawArea);
                            TrackerDraw2PointArc(drawArea, 1, trackerPoints[LINE_FROM],
                                clickPointNos[LINE_FROM]);
                            TrackerDraw2PointArc(drawArea, 2, trackerPoints[ARC_CENTRE],
                                clickPointNos[ARC_CENTRE]);
                            TrackerDraw2PointArc(drawArea, 3, trackerPoints[ARC_TO],
                                clickPointNos[ARC_TO]);
                            arcLength = 3;
                        }
                    }
                }
            }
            if (pointsToSnap == 0)
            {
                foreach (Entity entity in GuideEntities)
                {
                    entity.AddNewGuideObject();
                }
            }
            return arcLength;
        }

        /// <summary>
        /// Coordinates outside Utility.InRange are ignored. Input order maps to arc handles 1→1,
        /// 2→3, 3→2, so the second input is drawn at handle 3 and the third at handle 2. The first
        /// input hides the arc by marking it deleted; the second shows it again and sets Delay to
        /// 10. A snapped point found as a DrawPoint is selected and written into both the entity
        /// and clickPointNos.
        /// </summary>
        public virtual void TrackerDraw2PointArc(DrawAreaControl drawArea, int handle,
            PointD clickPoint, uint snapptno)
        {
            if (!Utility.InRange(clickPoint.X) || !Utility.InRange(clickPoint.Y)) return;
            if (CurrentEntity == null || CurrentEntity.GetType() != typeof(Draw2PointArc))
            {
                DestroyCurrentEntity();
                CurrentEntity = new Draw2PointArc(drawArea, clickPoint, clickPoint, clickPoint);
                CurrentEntity.AddNewGuideObject();
            }
            int finalhandle = handle;
            switch (handle)
            {
                case 1:
                    {
                        if (CurrentEntity != null) CurrentEntity.Deleted = true;
                        break;
                    }
                case 2:
                    {
                        if (CurrentEntity != null) CurrentEntity.Deleted = false;
                        finalhandle = 3;
                        Delay = 10;
                        break;
                    }
                case 3:
                    {
                        finalhandle = 2;
                        break;
                    }
            }
            if (CurrentEntity != null)
            {
                CurrentEntity.SetPointNo(finalhandle - 1, clickPointNos[handle - 1]);
                CurrentEntity.MoveHandleTo(clickPoint, finalhandle);
                if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT)
                {
                    Entity pointEnt = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
                    if (pointEnt != null)
                    {
                        drawArea.LayerMng.SelectObject(pointEnt);
                        CurrentEntity.SetPointNo(finalhandle - 1, snapptno);
                        clickPointNos[handle - 1] = snapptno;
                    }
                }
                else
                {
                    if (this.App.PgmSet.AllowNewPoint == true)
                    {
                        CurrentEntity.SetPointNo(finalhandle - 1, this.App.PgmSet.NEWPOINT);
                    }
                }
                // The next-free-number hint shows when the slot is empty and new points are
                // allowed, or when the slot already holds NEWPOINT.
                if ((this.App.PgmSet.AllowNewPoint == true &&
                    clickPointNos[handle - 1] == 0) ||
                    clickPointNos[handle - 1] == this.App.PgmSet.NEWPOINT)
                {
                    Tool.DisplayStatusMessage(drawArea, "Help.Next.New.Point.No");
                }
                CurrentEntity.Invalidate(drawArea);
            }
        }

        /// <summary>
        /// Example: snapptno 0 with new points refused shows the not-found message and returns its
        /// result, -1. In every other case nextFocus is returned unchanged.
        /// </summary>
        public virtual int DisplayMessageSnap(DrawAreaControl dac, uint snapptno, int nextFocus)
        {
            if (snapptno == 0)
            {
                if (this.App.PgmSet.AllowNewPoint == false || AllowNewPoint == false)
                {
                    return DisplayMessage(dac, "mc.Error.PointNotFound");
                }
            }
            return nextFocus;
        }

        /// <summary>
        /// Shows a plain error message with no yes/no question.
        /// </summary>
        protected virtual int DisplayMessage(DrawAreaControl drawArea, string key)
        {
            bool refreshInput = false;
            return DisplayMessage(drawArea, key, -1, ref refreshInput, true);
        }

        /// <summary>
        /// Resets the prompt's console layer, disposes the prompt and nulls the caller's reference.
        /// </summary>
        public virtual void ToolResetBalloon(DrawAreaControl drawArea, ref ViewPromptManager balloon, int consoleLayerNo)
        {
            if (balloon != null)
            {
                balloon.ResetConsoleLayer(drawArea, consoleLayerNo);
                balloon.Dispose();
                balloon = null;
            }
        }

        public virtual int DisplayMessage(DrawAreaControl drawArea, string key, int yesno)
        {
            bool refreshInput = false;
            return DisplayMessage(drawArea, key, yesno, ref refreshInput, true);
        }

        public virtual int DisplayMessage(DrawAreaControl drawArea, string key, int yesno, ref bool refreshInput)
        {
            return DisplayMessage(drawArea, key, yesno, ref refreshInput, true);
        }
        /// <summary>
        /// Looks the key up in the resources, falling back to the key itself. With yesno above -1
        /// the question is asked, returning yesno on yes and -1 otherwise. Else the key goes to a
        /// balloon (with an error sound when errorIcon is set) or the message to a message box, and
        /// -1 is returned. SkipMouseErrorMessage suppresses exactly one message; it is cleared here
        /// together with refreshInput.
        /// </summary>
        public virtual int DisplayMessage(DrawAreaControl drawArea, string key, int yesno, ref bool refreshInput, bool errorIcon)
        {
            int retVal = -1;
            if (!SkipMouseErrorMessage)
            {
                string message = PDN_Resources.GetString(key);
                if (string.IsNullOrEmpty(message))
                {
                    message = key;
                }
                if (yesno > -1)
                {
                    if (MessageBox.AskYesNo(message))
                    {
                        retVal = yesno;
                    }
                }
                else
                {
                    if (this.App.PgmSet.GetGeneralSettings.BalloonErrors)
                    {
                        drawArea.Owner.ShowBalloon(key, errorIcon ? 1 : 0);
                        if (errorIcon)
                        {
                            Base.Platform.PlaySystemSound("sndError");
                        }
                    }
                    else
                    {
                        MessageBox.Show(message);
                    }
                }
            }
            else
            {
                SkipMouseErrorMessage = false;
                refreshInput = false;
            }
            return retVal;
        }

        public static void ClearStatusMessage(DrawAreaControl drawArea)
        {
            drawArea.Owner.SendCommand("ClearStatusText");
        }

        /// <summary>
        /// For the next-point hint, the next free point number is added as data. If fetching it
        /// throws, the hint is shown with empty data.
        /// </summary>
        public static void DisplayStatusMessage(DrawAreaControl drawArea, string key)
        {
            string data = "";
            if (key == "Help.Next.New.Point.No")
            {
                try
                {
                    data = drawArea.mcd.GetNextAvailablePointNo().ToString();
                }
                catch
                {
                }
            }
            DisplayStatusMessage(drawArea, key, data, false);
        }

        public static void DisplayStatusMessage(DrawAreaControl drawArea, string key, string data)
        {
            DisplayStatusMessage(drawArea, key, data, false);
        }

        /// <summary>
        /// With post set, the message is queued on the job log's post-back list; otherwise it goes
        /// straight to the status bar.
        /// </summary>
        public static void DisplayStatusMessage(DrawAreaControl drawArea, string key, string data, bool post)
        {
            if (post == true)
            {
                drawArea.JobLogMng.AddPostBackMessage(key, data);
            }
            else
            {
                drawArea.StatusMessage(key, data);
            }
        }

        #region Input Complete

        /// <summary>
        /// data[0] is skipped and entries 1 to steps fill the list, so data needs at least steps +
        /// 1 items. The list is first padded with empty strings to steps entries. Example: steps 2
        /// and {"x","5","6"} store "5" and "6".
        /// </summary>
        public bool AddToInputCompleteList(string[] data)
        {
            if (InputCompleteList.Count < steps)
            {
                int n = steps - InputCompleteList.Count;
                for (int ix = 0; ix < n; ix++)
                {
                    InputCompleteList.Add("");
                }
            }
            for (int ix = 0; ix < steps; ix++)
            {
                InputCompleteList[ix] = data[ix + 1];
            }
            return IsInputComplete();
        }

        /// <summary>
        /// pos is one-based, and the list grows with empty strings to reach it. Example: an empty
        /// list with pos 3 gains three entries, and index 2 is set.
        /// </summary>
        public bool AddToInputCompleteList(int pos, string data)
        {
            pos--;
            if (InputCompleteList.Count <= pos)
            {
                int n = pos - InputCompleteList.Count;
                for (int ix = 0; ix <= n; ix++)
                {
                    InputCompleteList.Add("");
                }
            }
            InputCompleteList[pos] = data;
            return IsInputComplete();
        }

        /// <summary>
        /// Input is complete when there are at least steps entries and none of the first steps is
        /// null or empty. The result is also stored in InputComplete.
        /// </summary>
        public virtual bool IsInputComplete()
        {
            if (InputCompleteList.Count >= steps)
            {
                InputComplete = true;
                for (int ix = 0; ix < Steps; ix++)
                {
                    if (InputCompleteList[ix] == null || string.IsNullOrEmpty(InputCompleteList[ix].ToString()))
                    {
                        InputComplete = false;
                    }
                }
                return InputComplete;
            }
            return InputComplete = false;

        }
        #endregion

        /// <summary>
        /// Geometry-edit hooks for subclasses; the base versions report nothing done.
        /// </summary>
        public virtual int CreateMirrorEntities(DrawAreaControl drawArea,
            bool addEntitiesFlag, bool deleteSelectionFlag, bool deleteBaseLines,
            PointD BaseLineFr, PointD BaseLineTo, NewEntityBase thisPoint)
        {
            return 0;
        }

        /// <summary>
        /// Each overload stores GeometryTools' result in LastEntity. The centre-point form passes
        /// layer 0 and the CCW code; the layer form passes centre 0 and the LINE code. Overloads
        /// without those arguments unselect and use the tool's DGS state.
        /// </summary>
        public virtual void CreateNewUniqueLine(Entity newEntity, uint frm, uint to)
        {
            this.LastEntity = GeometryTools.CreateNewUniqueLine(newEntity, frm, to, true, IsDGS);
        }

        public virtual void CreateNewUniqueLine(Entity newEntity, uint frm, uint to, bool unselect, bool isdgs)
        {
            this.LastEntity = GeometryTools.CreateNewUniqueLine(newEntity, frm, to, unselect, isdgs);
        }

        public virtual void CreateNewUniqueLine(Entity newEntity, uint frm, uint to, uint ce)
        {
            this.LastEntity = GeometryTools.CreateNewUniqueLine(newEntity, frm, to, ce, 0, Tool.CCW, true, IsDGS);
        }
        public virtual void CreateNewUniqueLine(Entity newEntity, uint frm, uint to, long layerid)
        {
            this.LastEntity = GeometryTools.CreateNewUniqueLine(newEntity, frm, to, 0, layerid, Tool.LINE, true, IsDGS);
        }
        public virtual void CreateNewUniqueLine(Entity newEntity, uint frm, uint to, uint ce, long layerid, char type)
        {
            this.LastEntity = GeometryTools.CreateNewUniqueLine(newEntity, frm, to, ce, layerid, type, true, IsDGS);
        }

        public virtual bool TrimExtendLineArc(DrawAreaControl drawArea,
            string[] dataout, double[] coords, string code, bool isArc,
            bool arcSelectedClockwise, NewEntityBase thisPoint)
        {
            return false;
        }

        public virtual bool TrimExtendCircle(DrawAreaControl drawArea,
            double[] coords, string code, NewEntityBase thisPoint)
        {
            return false;
        }

        /// <summary>
        /// Replaces any old guide point with a selected point entity at the position and registers
        /// it as a guide object.
        /// </summary>
        public virtual void CreateGuidePoint(DrawAreaControl drawArea, PointD point)
        {
            DeleteGuidePoint();
            GuidePoint = new DrawPoint(drawArea, point.X, point.Y, 0f, "");
            GuidePoint.Selected = true;
            GuidePoint.AddNewGuideObject();
        }

        /// <summary>
        /// The guide point is disposed only when its Final returns true; the reference is dropped
        /// in both cases.
        /// </summary>
        public virtual void DeleteGuidePoint()
        {
            if (GuidePoint != null)
            {
                if (GuidePoint.Final())
                {
                    GuidePoint.Dispose();
                }
                GuidePoint = null;
            }
        }

        /// <summary>
        /// x and y go into a local point, so the snapped position does not reach the caller; only
        /// the point number is returned.
        /// </summary>
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea,
            Entity obj, int handle, PointI screenPoint, double x, double y)
        {
            PointD sy = new PointD(x, y);
            return this.SnapGuidePoint(drawArea, obj, handle, screenPoint, ref sy, true);
        }
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea,
            Entity obj, int handle, PointI screenPoint, ref PointD point)
        {
            return this.SnapGuidePoint(drawArea, obj, handle, screenPoint, ref point, true);
        }
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea,
            Entity obj, int handle, PointI screenPoint, SnapResults snapResult)
        {
            return this.SnapGuidePoint(drawArea, obj, handle, screenPoint, ref snapResult.ClickPoint, true);
        }
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea,
            Entity obj, int handle, PointI screenPoint, SnapResults snapResult, bool mouseMoveOnly)
        {
            return this.SnapGuidePoint(drawArea, obj, handle, screenPoint, ref snapResult.ClickPoint, mouseMoveOnly);
        }

        /// <summary>
        /// Ensures a guide point exists, snaps without the point-only restriction, then drags obj's
        /// handle to the snapped position.
        /// </summary>
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea,
            Entity obj, int handle, PointI screenPoint, ref PointD point, bool mouseMoveOnly)
        {
            if (GuidePoint == null || GuidePoint.Deleted)
            {
                CreateGuidePoint(drawArea, point);
            }
            uint ptno = this.SnapGuidePoint(drawArea, screenPoint, ref point, mouseMoveOnly, false);
            if (obj != null)
            {
                obj.MoveHandleTo(point, handle);
            }
            return ptno;
        }

        public virtual uint SnapGuidePoint(DrawAreaControl drawArea, PointI screenPoint, SnapResults snapResult)
        {
            uint ptno = this.SnapGuidePoint(drawArea, screenPoint, ref snapResult.ClickPoint, true, false);
            if (ptno != 0)
            {
                AddSnapCanditate(ptno);
            }
            return ptno;
        }
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea, PointI screenPoint, SnapResults snapResult, bool mouseMoveOnly)
        {
            return this.SnapGuidePoint(drawArea, screenPoint, ref snapResult.ClickPoint, mouseMoveOnly, false);
        }
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea, PointI screenPoint, ref PointD point)
        {
            return SnapGuidePoint(drawArea, screenPoint, ref point, true, false);
        }
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea, PointI screenPoint, ref PointD point, bool mouseMoveOnly)
        {
            return SnapGuidePoint(drawArea, screenPoint, ref point, mouseMoveOnly, false);
        }
        /// <summary>
        /// Returns the snapped file point number, or 0 for none, and updates point in place. On
        /// clicks a pending RelayObjectSelection post-back takes priority. Existing points in the
        /// snap rectangle come next. If none is found and pointOnly is false, a line, arc or text
        /// entity is tried as the mode allows, and then the grid. The guide point is moved to the
        /// final position; mouseMoveOnly separates hovering from a click.
        /// </summary>
        public virtual uint SnapGuidePoint(DrawAreaControl drawArea, PointI screenPoint, ref PointD point, 
            bool mouseMoveOnly, bool pointOnly)
        {
            uint ptno = 0;

            bool showGuideEntity = !mouseMoveOnly;

            // On a click, the point number at post-back index 1 is used when it resolves,
            // returning at once. An entry that does not resolve is cleared.
            if (!mouseMoveOnly && drawArea.PostBackMng.ContainsData("RelayObjectSelection"))
            {
                ptno = drawArea.MCDMng.GetFilePoint(drawArea.PostBackMng.GetUInt32At(1), ref point);
                if (ptno != 0)
                {
                    BreakCurrentAction = false;
                    return ptno;
                }
                drawArea.PostBackMng.Clear();
            }

            Rectangle rect = new Rectangle();

            // Recreate or re-register the guide point so the steps below can move it.
            if (GuidePoint == null || GuidePoint.Deleted)
            {
                CreateGuidePoint(drawArea, point);
            }
            else if (!drawArea.GuideMng.ContainsEntityById(GuidePoint.ID))
            {
                GuidePoint.AddNewGuideObject();
            }

            drawArea.LastSnap = ToolSnap;

            if (SnapPoint != SnapTypeAllowed.NoSnap)
            {
                rect = drawArea.DcmMng.GetDrawnSnapHandleRectangle(screenPoint, true);
            }

            if (SnapPoint == SnapTypeAllowed.PointSnap ||
                SnapPoint == SnapTypeAllowed.PointAndLineSnap ||
                SnapPoint == SnapTypeAllowed.PointAndArcSnap ||
                SnapPoint == SnapTypeAllowed.PointArcLineSnap ||
                SnapPoint == SnapTypeAllowed.PointAndAllLinesSnap ||
                SnapPoint == SnapTypeAllowed.PointAndStringSnap ||
                SnapPoint == SnapTypeAllowed.AllEntitiesSnap)
            {
                // Hovering takes the single snap from SnapToMCPoint. A click gathers every point
                // in the rectangle: in DGS several hits resolve to the nearest, and exactly one
                // hit is taken. Any other count opens the selection list, sets BreakCurrentAction
                // and returns 0.
                if (mouseMoveOnly)
                {
                    ptno = drawArea.SnapToMCPoint(ref point, rect);
                }
                else
                {
                    SortedList foundV = drawArea.SnapToAllMCPoints(point, rect);
                    if (foundV != null)
                    {   
                        if (IsDGS && foundV.Keys.Count > 1)
                        {
                            ptno = drawArea.MCDMng.FindNearestMCPoint(point.X, point.Y, foundV);
                        }
                        else if (foundV.Keys.Count == 1)
                        {
                            ptno = (uint)foundV.GetKey(0);
                        }
                        else
                        {
                            // ClearSelectionsUsed creates the bag if needed before it is emptied
                            // and refilled with the visible hits for the list.
                            ClearSelectionsUsed();
                            selectionObjects.Clear();
                            drawArea.LayerMng.FindVisiblePointsAllLayers(foundV, selectionObjects);
                            drawArea.ShowContextSelectionList = true;
                            drawArea.ShowSelectAllContextSelection = false;
                            this.OnSelectionContext(drawArea, new MouseEventArgs(MouseButtons.None, 0
                                , screenPoint.X, screenPoint.Y, 900));
                            BreakCurrentAction = true;
                            InputDataKey = -1;
                            return 0;
                        }

                        // The click position is replaced by the stored coordinates of the snapped
                        // point.
                        if (ptno != 0)
                        {
                            MCfilept fpt = drawArea.MCDMng.GetFilePoint(ptno);
                            if (fpt != null)
                            {
                                point.Copy(fpt.GetPointD());
                            }
                        }
                    }
                }
            }

            if (ptno == 0 && !pointOnly)
            {
                bool found = false;

                // The previous guide entity loses its hover. It and its guide layer are deselected
                // only when it was not already selected before snapping.
                if (GuideEntity != null)
                {
                    GuideEntity.Hovering = false;
                    if (!GuideEntitySelected)
                    {
                        drawArea.LayerMng.SelectObject(GuideEntity, false);
                        if (GuideLayer != null)
                        {
                            drawArea.LayerMng.SelectLayer(GuideLayer, false);
                            GuideLayer = null;
                        }
                    }
                }

                // Lines are tried before arcs, and arcs only when no line was found. Text is tried
                // last, and only in the text or all-entities modes.
                if (SnapPoint != SnapTypeAllowed.TextSnap)
                {
                    if (SnapPoint == SnapTypeAllowed.PointAndLineSnap ||
                        SnapPoint == SnapTypeAllowed.LineSnap ||
                        SnapPoint == SnapTypeAllowed.AllLinesSnap ||
                        SnapPoint == SnapTypeAllowed.PointArcLineSnap ||
                        SnapPoint == SnapTypeAllowed.PointAndAllLinesSnap ||
                        SnapPoint == SnapTypeAllowed.StringSnap ||
                        SnapPoint == SnapTypeAllowed.StringArcLineSnap ||
                        SnapPoint == SnapTypeAllowed.PointAndStringSnap ||
                        SnapPoint == SnapTypeAllowed.AllEntitiesSnap)
                    {
                        this.GuideEntity = drawArea.LayerMng.SnapToEntity(typeof(DrawLine), showGuideEntity);
                        found = (GuideEntity != null);
                    }
                    if (!found)
                    {
                        if (SnapPoint == SnapTypeAllowed.PointAndArcSnap ||
                            SnapPoint == SnapTypeAllowed.ArcSnap ||
                            SnapPoint == SnapTypeAllowed.AllLinesSnap ||
                            SnapPoint == SnapTypeAllowed.PointArcLineSnap ||
                            SnapPoint == SnapTypeAllowed.PointAndAllLinesSnap ||
                            SnapPoint == SnapTypeAllowed.StringSnap ||
                            SnapPoint == SnapTypeAllowed.StringArcLineSnap ||
                            SnapPoint == SnapTypeAllowed.PointAndStringSnap ||
                            SnapPoint == SnapTypeAllowed.AllEntitiesSnap)
                        {
                            this.GuideEntity =
            drawArea.LayerMng.SnapToEntity(typeof(Draw2PointArc), showGuideEntity);
                            found = (GuideEntity != null);
                        }
                    }
                }
                if (!found)
                {
                    if (SnapPoint == SnapTypeAllowed.TextSnap ||
                        SnapPoint == SnapTypeAllowed.AllEntitiesSnap)
                    {
                        this.GuideEntity =
        drawArea.LayerMng.SnapToEntity(typeof(DrawText), showGuideEntity);
                        found = (GuideEntity != null);
                    }
                }
                // Remembers whether the entity was already selected, so the next pass knows
                // whether to deselect it.
                if (GuideEntity != null)
                {
                    GuideEntity.Hovering = true;
                    if (GuideEntity.Selected)
                    {
                        GuideEntitySelected = true;
                    }
                    else
                    {
                        GuideEntitySelected = false;
                        drawArea.LayerMng.SelectObject(GuideEntity, true);
                    }
                    // String modes also select the entity's layer when that layer is internal.
                    // Plain StringSnap drops an entity that has no such layer.
                    if (SnapPoint == SnapTypeAllowed.StringSnap ||
                        SnapPoint == SnapTypeAllowed.StringArcLineSnap ||
                        SnapPoint == SnapTypeAllowed.AllEntitiesSnap ||
                        SnapPoint == SnapTypeAllowed.PointAndAllLinesSnap ||
                        SnapPoint == SnapTypeAllowed.PointAndStringSnap)
                    {
                        Layer layer = drawArea.LayerMng.GetLayerByID(GuideEntity.LayerID);
                        if (layer != null && layer.LayerInternal)
                        {
                            GuideLayer = layer;
                            drawArea.LayerMng.SelectLayer(GuideLayer, showGuideEntity);
                        }
                    }
                    if (SnapPoint == SnapTypeAllowed.StringSnap)
                    {
                        if (GuideLayer == null)
                        {
                            GuideEntity.Hovering = false;
                            if (!GuideEntitySelected)
                            {
                                drawArea.LayerMng.SelectObject(GuideEntity, false);
                            }
                            GuideEntity = null;
                        }
                    }
                }
            }

            // The guide point allows new points when both settings allow them. Otherwise a tool
            // that refuses new points marks it as a query tracker, and grid snap still allows new
            // points for a tool that permits them.
            if (this.App.PgmSet.AllowNewPoint == true && AllowNewPoint == true)
            {
                if (!GuidePoint.AllowNew)
                {
                    GuidePoint.AllowNew = true;
                }
            }
            else
            {
                if (!AllowNewPoint && !GuidePoint.QueryTracker)
                {
                    GuidePoint.QueryTracker = true;
                }
                if (AllowNewPoint == true && SnapGrid == SnapTypeAllowed.GridSnap)
                {
                    if (!GuidePoint.AllowNew)
                    {
                        GuidePoint.AllowNew = true;
                    }
                }
                else if (GuidePoint.AllowNew)
                {
                    GuidePoint.AllowNew = false;
                }
            }
            // Grid snap applies only when no file point was hit and the grid is drawn.
            if (SnapGrid == SnapTypeAllowed.GridSnap && ptno == 0 && this.App.PgmSet.DrawGrid)
            {
                point.Copy(this.SnapClickPoint(drawArea, point));
            }
            GuidePoint.MoveHandleTo(point, 1);
            GuidePoint.SnapType = (int)drawArea.LastSnap;
            if (ptno != 0)
            {
                AddSnapCanditate(ptno);
            }
            return ptno;
        }

        /// <summary>
        /// Snaps through the draw area, and when that leaves LastSnap at NoSnap the tool's own
        /// ToolSnap is recorded instead. The SnapResults form writes the snapped point back into
        /// snapResult.
        /// </summary>
        public JaltaRa.PointD SnapClickPoint(DrawAreaControl drawArea, PointD clickPoint)
        {
            DrawAreaControl.DrawToolSnapType userTS = ToolSnap;
            PointD pd = drawArea.SnapClickPoint(clickPoint);
            if (drawArea.LastSnap == DrawAreaControl.DrawToolSnapType.NoSnap)
            {
                drawArea.LastSnap = userTS;
            }
            return pd;
        }

        public JaltaRa.PointD SnapClickPoint(DrawAreaControl drawArea, SnapResults snapResult)
        {
            DrawAreaControl.DrawToolSnapType userTS = ToolSnap;
            snapResult.ClickPoint = drawArea.SnapClickPoint(snapResult.ClickPoint);
            if (drawArea.LastSnap == DrawAreaControl.DrawToolSnapType.NoSnap)
            {
                drawArea.LastSnap = userTS;
            }
            return snapResult.ClickPoint;
        }

        protected virtual int SetNextConsoleLayerID(DrawAreaControl drawArea)
        {
            return SetNextConsoleLayerID(drawArea, false);
        }
        /// <summary>
        /// Takes the next console layer number. With clearAllExtraConsoleLayers, every layer from
        /// the one below down to 1 is deleted and the number becomes 1. Example: next number 4
        /// deletes layers 3, 2 and 1 and returns 1.
        /// </summary>
        protected virtual int SetNextConsoleLayerID(DrawAreaControl drawArea,
            bool clearAllExtraConsoleLayers)
        {
            currentConsoleLayerNo = drawArea.LayerMng.GetNextConsoleLayerNo();
            if (clearAllExtraConsoleLayers && currentConsoleLayerNo > 1)
            {
                for (int ix = currentConsoleLayerNo - 1; ix > 0; ix--)
                {
                    drawArea.LayerMng.DeleteConsoleLayer(ix);
                }
                currentConsoleLayerNo = 1;
            }
            return this.currentConsoleLayerNo;
        }

        /// <summary>
        /// The base AddSnapCanditate ignores the number; overrides receive each snapped point here.
        /// </summary>
        protected virtual void AddSnapCanditate(uint[] ptnos)
        {
            foreach (uint ptno in ptnos)
            {
                AddSnapCanditate(ptno);
            }
        }

        protected virtual void AddSnapCanditate(uint ptno)
        {
        }

        /// <summary>
        /// Each overload wraps GeometryTools.CheckDirection. Overloads passing point numbers by
        /// reference, including array slots, let it reorder the caller's from and to numbers; the
        /// by-value overload works on copies and only returns the result. Overloads without a click
        /// use the last click world point. Bearing and distance come back only where the caller
        /// passes them.
        /// </summary>
        public virtual bool CheckDirection(DrawAreaControl drawArea, PointD clickPoint, ref uint[] points)
        {
            double direction = 0.0;
            double distance = 0.0;
            return GeometryTools.CheckDirection(drawArea.MCDMng, clickPoint.ToPointW(),
                ref points[Tool.LINE_FROM], ref points[Tool.LINE_TO], ref direction
                , ref distance, false);
        }
        public virtual bool CheckDirection(DrawAreaControl drawArea, PointD clickPoint, ref uint[] points, bool DGSReverse)
        {
            double direction = 0.0;
            double distance = 0.0;
            return GeometryTools.CheckDirection(drawArea.MCDMng, clickPoint.ToPointW(),
                ref points[Tool.LINE_FROM], ref points[Tool.LINE_TO], ref direction
                , ref distance, DGSReverse);
        }
        public virtual bool CheckDirection(DrawAreaControl drawArea,
            PointD clickPoint, ref uint[] points, ref double brg, ref double dst)
        {
            return GeometryTools.CheckDirection(drawArea.MCDMng, clickPoint.ToPointW(),
                ref points[Tool.LINE_FROM], ref points[Tool.LINE_TO], ref brg, ref dst, false);
        }

        public virtual bool CheckDirection(DrawAreaControl drawArea, PointD clickPoint, ref uint from, ref uint to)
        {
            double direction = 0.0;
            double distance = 0.0;
            return GeometryTools.CheckDirection(drawArea.MCDMng, clickPoint.ToPointW(),
                ref from, ref  to, ref direction, ref distance, false);
        }

        public virtual bool CheckDirection(DrawAreaControl drawArea, PointD clickPoint, uint from, uint to)
        {
            uint l = from;
            uint r = to;
            double direction = 0.0;
            double distance = 0.0;
            return GeometryTools.CheckDirection(drawArea.MCDMng, clickPoint.ToPointW(),
                ref l, ref r, ref direction, ref distance, false);
        }

        public virtual bool CheckDirection(DrawAreaControl drawArea, ref uint from, ref uint to)
        {
            double direction = 0.0;
            double distance = 0.0;
            return GeometryTools.CheckDirection(drawArea.MCDMng, drawArea.DcmMng.LastClickWorldPoint,
                ref from, ref to, ref direction, ref distance, false);
        }

        public virtual bool CheckDirection(DrawAreaControl drawArea, ref uint from, ref uint to, bool DGSReverse)
        {
            double direction = 0.0;
            double distance = 0.0;
            return GeometryTools.CheckDirection(drawArea.MCDMng, drawArea.DcmMng.LastClickWorldPoint,
                ref from, ref to, ref direction, ref distance, DGSReverse);
        }
        public virtual bool CheckDirection(DrawAreaControl drawArea, PointD click,
            ref uint from, ref uint to, ref double brg, ref double dst)
        {
            return GeometryTools.CheckDirection(drawArea.MCDMng, click.ToPointW(),
                ref from, ref to, ref brg, ref dst, false);
        }

        #region Post Methods

        /// <summary>
        /// Each post method hands a fixed message number to the draw area.
        /// </summary>
        public virtual void PostReDraw(DrawAreaControl drawArea)
        {
            drawArea.PostMessage(32872);
        }

        public virtual void PostReDrawAll(DrawAreaControl drawArea)
        {
            drawArea.PostMessage(32870);
        }

        public virtual void PostCancel(DrawAreaControl drawArea)
        {
            drawArea.PostMessage(32868);
        }

        public virtual void PostCommand(DrawAreaControl drawArea, string command)
        {
            drawArea.PostCommand(command);
        }

        public virtual void PostCommand(DrawAreaControl drawArea, string command, bool Delay)
        {
            drawArea.PostCommand(command, Delay);
        }

        public virtual void SendCommand(DrawAreaControl drawArea, string command)
        {
            drawArea.SendCommandMessage(command);
        }
        /// <summary>
        /// Does nothing when App.PgmSet is null. The default parent is the control ID stored by
        /// Initial(drawArea).
        /// </summary>
        protected void SendMessage(int msgid, string args)
        {
            if (this.App.PgmSet != null)
            {
                this.App.PgmSet.SendMessage(msgid, args, this.parentControlID);
            }
        }
        protected void SendMessage(int msgid, string args, int parentid)
        {
            if (this.App.PgmSet != null)
            {
                this.App.PgmSet.SendMessage(msgid, args, parentid);
            }
        }

        public virtual void PostTBA(DrawAreaControl drawArea)
        {
            drawArea.PostMessage(32875);
        }

        #endregion Post Methods

        /// <summary>
        /// Base data hooks accept any input by returning true.
        /// </summary>
        public virtual bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            return true;
        }

        public virtual bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            return true;
        }

        /// <summary>
        /// A data[0] containing "Start" marks a startup call, which GetInputData sees through
        /// GetInputDataStartup for that call only. Null data returns false without calling it.
        /// </summary>
        public virtual bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool valid = false;
            if (data != null)
            {
                this.GetInputDataStartup = (data[0].Contains("Start"));
                valid = GetInputData(drawArea, data);
                this.GetInputDataStartup = false;
            }
            return valid;
        }

        /// <summary>
        /// Parses the step from data: 0 maps to step 1, anything above Steps is capped at Steps,
        /// and LastCurrentStep follows. Example: Steps 3 with "7" gives step 3.
        /// </summary>
        public virtual void FocusInput(DrawAreaControl drawArea, string data)
        {
            CurrentStep = CommonSettings.CStools.ToInt(data);
            if (CurrentStep == 0)
            {
                CurrentStep = 1;
            }
            else if (CurrentStep > Steps)
            {
                CurrentStep = steps;
            }
            LastCurrentStep = CurrentStep;
        }

        /// <summary>
        /// Clears last-point data, click numbers, the guide point and any guide entities, then
        /// processes the data again as changed input.
        /// </summary>
        public virtual bool ClearInput(DrawAreaControl drawArea, string[] data)
        {
            ClearLastPointData();
            ClearClickPointNumbers();
            TrackerReset(drawArea);
            if (GuideEntities.Count > 0)
            {
                TrackerClearGuideEntities(drawArea);
            }
            return this.InputChanged(drawArea, data);
        }

        public virtual string GetFormattedDistance(double distance)
        {
            return this.App.PgmSet.DistanceText(distance);
        }

        #region Mouse Events

        public virtual void OnMouseDown(DrawAreaControl drawArea, MouseEventArgs e)
        {
            drawArea.DcmMng.SetLastMouseUp(true);
            drawArea.MenuFactory.SetVisibleStatus(ContextMenuStrip2);
        }

        public virtual void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            this.OnMouseMoveTool(drawArea, e);
        }

        /// <summary>
        /// The move is passed on to the message manager first. Location is copied only when e is
        /// present, and e.Button is read further down only when e is present.
        /// </summary>
        public virtual void OnMouseMoveTool(DrawAreaControl drawArea, MouseEventArgs e)
        {
            drawArea.ShowMsgMng.OnMouseMove(drawArea, e);
            if (e != null)
            {
                LastClickPoint.Copy(e.Location.X, e.Location.Y);
                if (e.IsMouseDown)
                {
                    drawArea.DcmMng.LastScreenTouchPoint.Copy(e.Location.X, e.Location.Y);
                }
            }
            // InternalFlag, set by Initial and ToolReStart, lasts only until the first mouse move.
            if (this.InternalFlag)
            {
                this.InternalFlag = false;
            }

            drawArea.SetTrackerRedraw(true);
            SetCursor(drawArea);
            // The pointer tool refreshes only while a button is held; every other tool refreshes
            // on each move.
            if (this.IsPointer == false || (e != null && e.Button != MouseButtons.None))
            {
                drawArea.ViewRefresh();
            }
        }

        public virtual void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            this.BreakCurrentAction = false;
            drawArea.SetCapture(false);
            drawArea.ViewRefreshRequired = true;
        }

        public virtual void OnMouseDoubleClick(DrawAreaControl drawArea, MouseEventArgs e)
        {
            drawArea.CommandEdit(true, "");
        }

        public virtual void OnSelectionContext(DrawAreaControl drawArea, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The context menu is created once with menu id 1 and then reused; Final disposes it.
        /// </summary>
        public virtual void OnMouseContext(DrawAreaControl drawArea, MouseEventArgs e)
        {
            if (ContextMenuStrip2 == null)
            {
                ContextMenuStrip2 = drawArea.MenuFactory.CreateMenu(1);
            }

            drawArea.MenuFactory.LoadMenu(ContextMenuStrip2, e, this);
        }

        #endregion Mouse Events

        #region Switches

        public void ClearPointsUpdated()
        {
            PointsUpdated.Clear();
        }

        /// <summary>
        /// Returns true the first time a point number is added and false for a repeat.
        /// </summary>
        public bool AddPointsUpdated(uint point)
        {
            if (!PointsUpdated.ContainsKey(point))
            {
                PointsUpdated.Add(point, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A non-zero point is valid. A zero point counts as a new point only when both new-point
        /// settings allow it and no action is broken. NoValidOrNewPointSelected is true for a zero
        /// point when new points are refused and no action is broken. ValidPointSelected and
        /// NoPointSelected also fail while BreakCurrentAction is set.
        /// </summary>
        public virtual bool ValidOrNewPointSelected(DrawAreaControl drawArea, uint ptno)
        {
            if (ptno != 0 || (this.App.PgmSet.AllowNewPoint == true && AllowNewPoint == true
                && !BreakCurrentAction))
            {
                return true;
            }
            return false;
        }

        public virtual bool NoValidOrNewPointSelected(DrawAreaControl drawArea, uint ptno)
        {
            if (ptno == 0)
            {
                if (this.App.PgmSet.AllowNewPoint == false || AllowNewPoint == false)
                {
                    if (!BreakCurrentAction)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual bool ValidPointSelected(uint ptno)
        {
            return (ptno != 0 && !BreakCurrentAction);
        }

        public virtual bool NoPointSelected(uint ptno)
        {
            return (ptno == 0 && !BreakCurrentAction);
        }

        public bool GetSwitch(string data)
        {
            if (Switches.ContainsKey(data))
            {
                return Switches[data];
            }
            return false;
        }

        /// <summary>
        /// Brings a tool switch in line with the shared setting of the same meaning. When they
        /// differ, the switch is toggled and the setting rewritten from it. For keys also in
        /// SwitchButtons the flip is skipped, so the setting follows the tool instead. A key
        /// containing "Cancel" is only turned off, and local snap settings are then updated.
        /// </summary>
        public virtual void SyncroniseSwitch(DrawAreaControl drawArea, string data)
        {
            if (data == "05.Allow.New.Points")
            {
                if (GetSwitch(data) != this.App.PgmSet.AllowNewPoint)
                {
                    ToggleSwitch(drawArea, data);
                    this.App.PgmSet.AllowNewPoint = GetSwitch(data);
                    drawArea.LastSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
                }
            }
            else if (data == "12.Show.Feet")
            {
                if (GetSwitch(data) != this.App.PgmSet.ShowFeet)
                {
                    ToggleSwitch(drawArea, data);
                    this.App.PgmSet.ShowFeet = GetSwitch(data);
                }
            }
            else if (data == "12.Show.Links")
            {
                if (GetSwitch(data) != this.App.PgmSet.ShowLinks)
                {
                    ToggleSwitch(drawArea, data);
                    this.App.PgmSet.ShowLinks = GetSwitch(data);
                }
            }
            else if (data == "05.Allow.Duplicate.Points")
            {
                if (GetSwitch(data) != this.App.PgmSet.GetToolSettings.AllowDuplicatePointNos)
                {
                    ToggleSwitch(drawArea, data);
                    this.App.PgmSet.GetToolSettings.AllowDuplicatePointNos = GetSwitch(data);
                }
            }
            else if (data == "50.Enter.Point.Attributes")
            {
                if (GetSwitch(data) != this.App.PgmSet.GetToolSettings.EnterPointAttributes)
                {
                    ToggleSwitch(drawArea, data);
                    this.App.PgmSet.GetToolSettings.EnterPointAttributes = GetSwitch(data);
                }
            }
            else if (data.Contains("Cancel"))
            {
                if (GetSwitch(data))
                {
                    ToggleSwitch(drawArea, data);
                }
            }
            else if (data == "05.Restore.Layers")
            {
                if (GetSwitch(data) != this.App.PgmSet.GetToolSettings.ViewRestoreLayers)
                {
                    ToggleSwitch(drawArea, data);
                    this.App.PgmSet.GetToolSettings.ViewRestoreLayers = GetSwitch(data);
                }
            }
            ToggleLocalSettings(drawArea, data);
        }

        /// <summary>
        /// Keys in SwitchButtons and unknown keys are left alone.
        /// </summary>
        public virtual void ToggleSwitch(string data)
        {
            if (!SwitchButtons.ContainsKey(data) && Switches.ContainsKey(data))
            {
                Switches[data] = !Switches[data];
            }
        }

        public virtual void SetSwitchOff(string data)
        {
            if (!SwitchButtons.ContainsKey(data) && Switches.ContainsKey(data))
            {
                Switches[data] = false;
            }
        }

        /// <summary>
        /// Returns the switch's value before the toggle, or false for an unknown key, and copies
        /// the new value to the matching shared setting. Show Feet and Show Links exclude each
        /// other: turning one on turns the other off. Example: Feet off and Links on; toggling Feet
        /// returns false, turns Feet on and Links off. The attributes switch also shows or hides
        /// the point tool strip.
        /// </summary>
        public virtual bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            bool handled = false;
            if (Switches.ContainsKey(data))
            {
                handled = Switches[data];
                ToggleSwitch(data);

                if (data == "05.Allow.New.Points")
                {
                    this.App.PgmSet.AllowNewPoint = GetSwitch(data);
                }
                else if (data == "05.Restore.Layers")
                {
                    this.App.PgmSet.GetToolSettings.ViewRestoreLayers = GetSwitch(data);
                }
                else if (data == "05.Allow.Duplicate.Points")
                {
                    this.App.PgmSet.GetToolSettings.AllowDuplicatePointNos = GetSwitch(data);
                }
                else if (data == "50.Enter.Point.Attributes")
                {
                    this.App.PgmSet.GetToolSettings.EnterPointAttributes = drawArea.ShowPointToolStrip = GetSwitch(data);
                }
                else if (data == "12.Show.Feet")
                {
                    this.App.PgmSet.ShowFeet = GetSwitch(data);
                    if (!handled)
                    {
                        SetSwitchOff("12.Show.Links");
                        this.App.PgmSet.ShowLinks = false;
                    }
                }
                else if (data == "12.Show.Links")
                {
                    this.App.PgmSet.ShowLinks = GetSwitch(data);
                    if (!handled)
                    {
                        SetSwitchOff("12.Show.Feet");
                        this.App.PgmSet.ShowFeet = false;
                    }
                }
                ToggleLocalSettings(drawArea, data);
                TrackerReset(drawArea);
                drawArea.MouseRefreshRequired = true;
            }
            return handled;
        }

        /// <summary>
        /// Allowing new points turns grid snapping on; refusing them turns it off.
        /// </summary>
        public void ToggleLocalSettings(DrawAreaControl drawArea, string data)
        {
            if (data == "05.Allow.New.Points")
            {
                if (this.App.PgmSet.AllowNewPoint)
                {
                    if (SnapGrid != SnapTypeAllowed.GridSnap)
                    {
                        SnapGrid = SnapTypeAllowed.GridSnap;
                    }
                }
                else
                {
                    if (SnapGrid != SnapTypeAllowed.NoSnap)
                    {
                        SnapGrid = SnapTypeAllowed.NoSnap;
                    }
                }
            }
        }

        #endregion Switches

        /// <summary>
        /// True until Dispose has run.
        /// </summary>
        public bool IsValid()
        {
            return (!this.disposed);
        }

        /// <summary>
        /// True when both the tool and the global settings allow new points.
        /// </summary>
        public bool IsNewPointSelected(DrawAreaControl drawarea)
        {
            return (AllowNewPoint == true && this.App.PgmSet.AllowNewPoint == true);
        }

        public virtual void DestroyInputForm()
        {
        }

        /// <summary>
        /// Only an entity not on any layer (LayerID -1) is finalised and disposed; one already on a
        /// layer is just dropped. DestroyDrawnEntity applies the same rule.
        /// </summary>
        public virtual void DestroyCurrentEntity()
        {
            if (CurrentEntity != null)
            {
                if (CurrentEntity.LayerID == -1)
                {
                    if (CurrentEntity.Final())
                    {
                        CurrentEntity.Dispose();
                    }
                }
                CurrentEntity = null;
            }
        }

        public virtual void DestroyDrawnEntity()
        {
            if (DrawnEntity != null)
            {
                if (DrawnEntity.LayerID == -1)
                {
                    if (DrawnEntity.Final())
                    {
                        DrawnEntity.Dispose();
                    }
                }
                DrawnEntity = null;
            }
        }

        /// <summary>
        /// Advances the step, wrapping to 1 after the last step and returning true on the wrap. A
        /// set ToolErrorFlag holds the step for one call and is then cleared. Example with Steps 3:
        /// 1, 2, 3, then 1 with true.
        /// </summary>
        public bool NextStep()
        {
            bool rebuild = false;
            if (!ToolErrorFlag)
            {
                if (CurrentStep == Steps)
                {
                    this.CurrentStep = 1;
                    rebuild = true;
                }
                else
                {
                    this.CurrentStep++;
                    rebuild = false;
                }
            }
            ToolErrorFlag = false;
            return rebuild;
        }

        /// <summary>
        /// Counts delay down by one per call, returning true while it was still positive. Example:
        /// Delay 10 gives ten true results and then false.
        /// </summary>
        public bool NextDelay()
        {
            if (this.delay > 0)
            {
                this.delay--;
                return true;
            }
            return false;
        }

        public virtual bool ContainsHandle(IntPtr handle)
        {
            return false;
        }

        public virtual string FindButtonHit(int x, int y, char stripChar, int command)
        {
            return null;
        }

        public virtual void SetActive(DrawAreaControl dac, bool active)
        {
            dac.logl("...ToolSetActive " + this.GetType().ToString() + " " + active.ToString());
        }

        public virtual void ToolSetFocus(DrawAreaControl dac)
        {
            if (SyncGeneralSwitches(dac, "50.Enter.Point.Attributes"))
            {
                dac.ViewRefresh();
            }
            dac.logl("...ToolSetFocus " + this.GetType().ToString());
        }

        public virtual void ToolSetFocusStaticTool(DrawAreaControl dac)
        {
            dac.ViewRefresh();
            dac.logl("...ToolSetFocusStaticTool " + this.GetType().ToString());
        }

        /// <summary>
        /// Losing focus removes the guide point.
        /// </summary>
        public virtual void ToolSetFocusLost(DrawAreaControl dac)
        {
            dac.logl("...ToolSetFocusLost " + this.GetType().ToString());
            this.DeleteGuidePoint();
        }

        /// <summary>
        /// Acts only when the tool has this switch: it syncs the switch and mirrors it to the point
        /// tool strip. Returns true when the strip visibility changed, so ToolSetFocus redraws.
        /// </summary>
        private bool SyncGeneralSwitches(DrawAreaControl dac, string switchName)
        {
            if (Switches.ContainsKey(switchName))
            {
                SyncroniseSwitch(dac, switchName);
                if (dac.ShowPointToolStrip != GetSwitch(switchName))
                {
                    dac.ShowPointToolStrip = GetSwitch(switchName);
                    return true;
                }
            }
            return false;
        }

        public virtual void SetCursor(DrawAreaControl drawArea)
        {
        }

        /// <summary>
        /// In DGS, while this tool is active, each menu name starting with "Menu" selects its
        /// console button.
        /// </summary>
        public virtual void ToolReDraw(DrawAreaControl dac)
        {
            if (this.IsDGS && dac.ToolMng.IsToolActive(this.ToolType) && MenuNames != null)
            {
                if (MenuNames != null && MenuNames.Count > 0)
                {
                    foreach (string name in MenuNames)
                    {
                        if (!String.IsNullOrEmpty(name))
                        {
                            if (name.StartsWith("Menu"))
                            {
                                dac.SelectConsoleButton(name);
                            }
                        }
                    }
                }
            }
        }

        public virtual bool ValidInputForm()
        {
            return false;
        }

        public virtual void ActivateInputForm(DrawAreaControl drawArea)
        {
        }

        #region Cancel

        /// <summary>
        /// With Control held, the tool steps back one step, redraws and returns true so input
        /// continues. Otherwise the tool is cancelled; with rebuild, the message is also queued on
        /// the post-back list and a rebuild is posted. Returns false in that case.
        /// </summary>
        public bool CancelOrContinue(DrawAreaControl drawArea, bool rebuild, string messageId)
        {
            if (drawArea.GetModifierKeys() == Keys.Control)
            {
                CurrentStep--;
                drawArea.ReDrawAll();
                if (!string.IsNullOrEmpty(messageId))
                    drawArea.StatusMessage(messageId, null);
                return true;
            }

            drawArea.ToolCancel();
            if (!string.IsNullOrEmpty(messageId))
                drawArea.StatusMessage(messageId, null);
            if (rebuild)
            {
                if (!string.IsNullOrEmpty(messageId))
                    drawArea.JobLogMng.AddPostBackMessage(messageId, "");
                drawArea.PostCommandRebuild();
            }
            return false;
        }

        #endregion Cancel

        /// <summary>
        /// Clears any earlier names and adds this one.
        /// </summary>
        public virtual void AddFirstMenuName(string name)
        {
            if (MenuNames == null)
            {
                MenuNames = new List<string>();
            }
            if (MenuNames.Count > 0)
            {
                MenuNames.Clear();
            }
            AddAdditionalMenuName(name);
        }
        /// <summary>
        /// Null names and duplicates are not added.
        /// </summary>
        public virtual void AddAdditionalMenuName(string name)
        {
            if (MenuNames == null)
            {
                MenuNames = new List<string>();
            }
            if (name == null)
            {
                return;
            }
            if (!GetMenuNamesContain(name))
            {
                MenuNames.Add(name);
            }
        }

        public virtual bool GetMenuNamesContain(string name)
        {
            if (MenuNames != null && MenuNames.Contains(name))
                return true;
            return false;
        }

        /// <summary>
        /// The first name starting with "Menu" is the menu name, and GetToolName returns the first
        /// other name. Both fall back to ToolType as text.
        /// </summary>
        public virtual string GetMenuName()
        {
            if (MenuNames != null)
            {
                foreach (string name in MenuNames)
                {
                    if (name.StartsWith("Menu"))
                    {
                        return name;
                    }
                }
            }
            return this.ToolType.ToString();
        }

        public virtual void ClearMenuNames()
        {
            if (MenuNames != null)
                MenuNames.Clear();
        }
        /// <summary>
        /// Returns a copy of the list, or a single empty string when there is no list.
        /// </summary>
        public virtual string[] GetMenuNamesArray()
        {
            if (MenuNames != null)
            {
                string[] names = new string[MenuNames.Count];
                int ix = 0;
                foreach (string name in MenuNames)
                {
                    names[ix] = name;
                    ix += 1;
                }
                return names;
            }
            return new string[] { "" };
        }
        public virtual string GetToolName()
        {
            if (MenuNames != null)
            {
                foreach (string name in MenuNames)
                {
                    if (!name.StartsWith("Menu"))
                    {
                        return name;
                    }
                }
            }
            return this.ToolType.ToString();
        }

        public virtual uint UpdatePointAttributes(DrawAreaControl drawArea, uint ptno)
        {
            return ptno;
        }

        /// <summary>
        /// With the attributes switch on and no "Ex" in data[0], a new entry is built from data
        /// with PointData's default code, put first on the entry strip and focused.
        /// AttributeBarStoreCount alternates: one call counts to 1, the next shows the autostore
        /// note (unless PanelAutoStore is true) and resets it. With "Ex" the next stored entry is
        /// taken; otherwise PointData is returned with the null height as its default. data needs
        /// at least one item.
        /// </summary>
        public NewEntityBase GetPointEntryData(DrawAreaControl drawArea, string[] data)
        {
            BreakCurrentAction = false;
            if (GetSwitch("50.Enter.Point.Attributes"))
            {
                if (string.IsNullOrEmpty(data[0]) || !data[0].Contains("Ex"))
                {
                    NewEntityBase newEntity = new NewEntityBase(App.PgmSet, data, PointData.DefaultCode, this);
                    newEntity.SetUtilityData();
                    newEntity.UseToolBar = true;
                    newEntity.JumpToToolBar = true;

                    drawArea.DataEntryStripIn.Insert(0, newEntity);
                    drawArea.ShowPointToolStrip = true;
                    drawArea.FocusPointToolStrip = true;
                    if (AttributeBarStoreCount > 0)
                    {
                        if (!Tools.IsTrue(drawArea.Owner.GetStringData("PanelAutoStore")))
                        {
                            App.Show(PDN_Resources.GetString("mc.Attribute.Bar.Autostore.100.Text")
                                + "\r\n" + PDN_Resources.GetString("mc.Attribute.Bar.Autostore.110.Text"));
                        }
                        AttributeBarStoreCount = 0;
                    }
                    else
                    {
                        AttributeBarStoreCount++;
                    }
                    if (newEntity != null)
                    {
                        newEntity.SetUtilityData();
                        newEntity.IsDGS = this.IsDGS;
                    }
                    return newEntity;
                }
            }
            if (!string.IsNullOrEmpty(data[0]) && data[0].Contains("Ex"))
            {
                AttributeBarStoreCount = 0;
                NewEntityBase newDataOut = drawArea.GetNextDataEntryOut(false);
                if (newDataOut != null) newDataOut.IsDGS = this.IsDGS;
                return newDataOut;
            }
            PointData.DefaultHeight = this.App.PgmSet.NULLHeightWorld;
            AttributeBarStoreCount = 0;
            if (PointData != null)
            {
                PointData.SetUtilityData();
                PointData.IsDGS = this.IsDGS;
            }
            return PointData;
        }

        public virtual void LoadPointDetail(DrawAreaControl drawArea, MCfilept fpt, string[] dataout)
        {
            this.LoadPointDetail(drawArea, fpt, dataout, false);
        }

        /// <summary>
        /// In DGS with an earlier queried point, that point becomes the to end and this point the
        /// from end; if they differ, line readouts and a query line tracker are set up. setReadouts
        /// records this point as Last.Point. Outside DGS, dataout slots 1 to 6 receive east, north,
        /// height, continuation text, code and layer text, so dataout needs seven entries.
        /// </summary>
        public virtual void LoadPointDetail(DrawAreaControl drawArea, MCfilept fpt, string[] dataout, bool setReadouts)
        {
            string layerName;
            if (drawArea.IsDgs && drawArea.PostBackMng.ContainsPriorData("Last.Point"))
            {
                clickPointNos[LINE_TO] = Utility.ToUInt32(drawArea.PostBackMng.GetPrior("Last.Point"));
                clickPointNos[LINE_FROM] = fpt.ptno;
                if (clickPointNos[LINE_TO] != clickPointNos[LINE_FROM])
                {
                    drawArea.SendCommandMessage("SetConsoleReadoutsByTool.QueryPointAndLine");
                    this.LoadPointDetailsDGS(drawArea, clickPointNos[LINE_FROM], clickPointNos[LINE_TO], false);
                    this.AddTracker(new TrackerQueryLine(true));

                    Tracker.CheckDirectionAndAddGuides(drawArea, clickPointNos, null, -1, false, false);
                }
            }
            else if (setReadouts)
            {
                drawArea.SendCommandMessage("SetConsoleReadoutsByTool.QueryPoint");
            }

            if (setReadouts)
            {
                drawArea.PostBackMng.Add(new string[] { "Last.Point", fpt.ptno.ToString() }, true);
            }

            if (drawArea.IsDgs)
            {
                drawArea.DgsMng.SetReadoutQDXYZ(fpt.GetPointD(), 
                    (float)App.PgmSet.ValidHeight(fpt.height,0));
                drawArea.ToggleEvent("start.move");
            }
            else
            {
                if (dataout != null)
                {
                    dataout[POINT + 1] = App.PgmSet.CoordinateText(fpt.east);
                    dataout[POINT + 2] = App.PgmSet.CoordinateText(fpt.north);
                    dataout[POINT + 3] = App.PgmSet.HeightText(fpt.height);
                    dataout[POINT + 4] = CurrentSettings.BooleanText(
                        CurrentSettings.BooleanValue(fpt.cont));
                    dataout[POINT + 5] = fpt.code;
                    ArrayList layerNames = drawArea.LayerMng.FoundInLayers(fpt.ptno);
                    layerName = drawArea.LayerMng.GetLayerName(drawArea.LayerMng.FindLayer(fpt.ptno));
                    dataout[POINT + 6] = layerName;
                    // The primary layer name is followed by the other layers holding the point, in
                    // parentheses. Example: a point in layers A, B and C with A primary reads A
                    // followed by the Lines resource text and B C in parentheses.
                    if (!String.IsNullOrEmpty(layerName))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(layerName);
                        if (layerNames.Count > 1)
                        {
                            sb.Append(" (" + PDN_Resources.GetStringCommon("Lines") + ": ");
                            foreach (string name in layerNames)
                            {
                                if (name != layerName)
                                {
                                    sb.Append(name);
                                    sb.Append(" ");
                                }
                            }
                            sb.Append(")");
                        }
                        dataout[POINT + 6] = sb.ToString();
                    }

                    // Empty height and code are shown as the literal text "null".
                    if (String.IsNullOrEmpty(dataout[POINT + 3]))
                    {
                        dataout[POINT + 3] = "null";
                    }
                    if (String.IsNullOrEmpty(dataout[POINT + 5]))
                    {
                        dataout[POINT + 5] = "null";
                    }
                }
            }
        }

        /// <summary>
        /// Loads both points, returning false when the lookup returns null, stores them as the
        /// tracker line ends and records the pair as Last.Line. SurveyMaths.polar turns the east
        /// and north differences into bearing and distance, and the bearing goes through
        /// SurveyMaths.degrees. With hitXYZ, absolute east, north and height differences are shown;
        /// the height difference stays at the null height unless both heights are valid.
        /// </summary>
        public virtual bool LoadPointDetailsDGS(DrawAreaControl drawArea, uint ptno, uint ptnoto, bool hitXYZ)
        {
            double br = 0.0;
            double ds = 0.0;

            uint[] ptnos = new uint[2] { ptno, ptnoto };
            MCfilept[] fpts = drawArea.mcd.GetFilePointsValidOnly(ptnos);
            if (fpts == null)
            {
                return false;
            }
            string lineLayerName = drawArea.LayerMng.GetLayerName(drawArea.LayerMng.FindLayer(ptno));
            trackerPoints[LINE_FROM] = fpts[0].GetPointD();
            lineLayerName = drawArea.LayerMng.GetLayerName(drawArea.LayerMng.FindLayer(ptnoto));
            trackerPoints[LINE_TO] = fpts[1].GetPointD();

            SurveyMaths.polar(fpts[1].east - fpts[0].east, fpts[1].north - fpts[0].north, ref br, ref ds);

            drawArea.PostBackMng.Add(new string[] { "Last.Line", TextXML.CreateName(ptnos) },true,"Edit");
            drawArea.DgsMng.DGSReadoutQB = SurveyMaths.degrees(br);
            drawArea.DgsMng.DGSReadoutQD = ds;
            if (hitXYZ)
            {
                drawArea.DgsMng.DGSReadoutQDX = Math.Abs(fpts[1].east - fpts[0].east);
                drawArea.DgsMng.DGSReadoutQDY = Math.Abs(fpts[1].north - fpts[0].north);
                drawArea.DgsMng.DGSReadoutQDZ = App.PgmSet.NULLHeightWorld;
                if (fpts[0].IsHeightValid(App.PgmSet.NULLHeightWorld) &&
                    fpts[1].IsHeightValid(App.PgmSet.NULLHeightWorld))
                {
                    drawArea.DgsMng.DGSReadoutQDZ = Math.Abs(fpts[0].height - fpts[1].height);
                }
            }
            return true;
        }

        /// <summary>
        /// obj must be a DrawLine because of the cast. Its point numbers are ordered by
        /// CheckDirection relative to the last click. An earlier queried point that is neither end
        /// is kept in slot ARC_TO and drives a point-offset tracker. Unless App.IsDGSValronia is
        /// set, points at the same perpendicular offset are then searched and highlighted.
        /// Last.Point is posted again at the end so it stays available.
        /// </summary>
        public virtual void LoadLineDetailDGS(DrawAreaControl drawArea, Entity obj, bool hitXYZ)
        {
            uint lastpt = 0;
            DrawLine drawLine = (DrawLine)obj;
            clickPointNos[LINE_FROM] = drawLine.GetPointNo(Tool.LINE_FROM);
            clickPointNos[LINE_TO] = drawLine.GetPointNo(Tool.LINE_TO);
            CheckDirection(drawArea, ref clickPointNos[LINE_FROM], ref clickPointNos[LINE_TO]
                , false);
            if (LoadPointDetailsDGS(drawArea, clickPointNos[LINE_FROM], clickPointNos[LINE_TO], hitXYZ))
            {
                if (drawArea.PostBackMng.ContainsPriorData("Last.Point"))
                {
                    lastpt = clickPointNos[ARC_TO] = Utility.ToUInt32(drawArea.PostBackMng.GetPrior("Last.Point"));
                    if (lastpt != clickPointNos[LINE_FROM] && lastpt != clickPointNos[LINE_TO])
                    {
                        drawArea.SendCommandMessage("SetConsoleReadoutsByTool.QueryPointOffset");
                        TrackerReset(drawArea);
                        this.AddTracker(new TrackerQueryPointOffset(true));
                        Tracker.CheckDirectionAndAddGuides(drawArea,
                            clickPointNos, null, drawLine == null ? -1 : drawLine.LayerID, false, false);
                    }
                }

                if (!App.IsDGSValronia)
                {
                    PointW p = drawArea.DcmMng.LastClickWorldPoint;
                    SortedList<uint, bool> offsetList = new SortedList<uint, bool>(8);
                    ArrayList offsetsAccepted = new ArrayList();
                    MCpath path = new MCpath();

                    ArrayList vertexEnts = path.FindAllRelatedEntites(drawArea, clickPointNos[LINE_FROM], p);
                    if (vertexEnts != null)
                    {
                        // With one related entity, or when this is not the first selection, only
                        // the from handle is locked and the post-back modifier cleared.
                        if (vertexEnts.Count == 1 || !this.IsFirstSelection())
                        {
                            obj.SetHandleLocked(clickPointNos[LINE_FROM]);
                            drawArea.PostBackMng.ClearModifier();
                        }
                        else
                        {
                            bool isOrtho = GeometryTools.IsLineOrtho(drawArea.MCDMng, clickPointNos[LINE_FROM], clickPointNos[LINE_TO]);
                            obj.SetHandleLocked(clickPointNos[LINE_FROM]);
                            drawArea.PostBackMng.Add(new string[] { "Last.Line", TextXML.CreateName(clickPointNos[LINE_FROM], clickPointNos[LINE_TO]) }, true, isOrtho ? "Edit" : "");
                            // For an orthogonal line, the distance from the line start to the
                            // click is the offset. Each point of the related entities that
                            // SelectPerpOffsetPoint accepts at that offset is selected and entered
                            // once into offsetList.
                            if (isOrtho)
                            {
                                foreach (Entity vertexEnt in vertexEnts)
                                {
                                    double offDistance = SurveyMaths.distance(
                                        this.trackerPoints[Tool.LINE_FROM], p.ToPointD());
                                    uint left = 0;
                                    uint right = 0;
                                    vertexEnt.GetMCPointNos(ref left, ref right);
                                    if (drawArea.LayerMng.SelectPerpOffsetPoint(left, offDistance,
                                        trackerPoints[Tool.LINE_FROM], trackerPoints[Tool.LINE_TO]))
                                    {
                                        drawArea.LayerMng.SelectPoint(left, 23);
                                        offsetsAccepted.Add(left);
                                        if (!offsetList.ContainsKey(left))
                                        {
                                            offsetList.Add(left, true);
                                        }
                                    }
                                    if (drawArea.LayerMng.SelectPerpOffsetPoint(right, offDistance,
                                        trackerPoints[Tool.LINE_FROM], trackerPoints[Tool.LINE_TO]))
                                    {
                                        drawArea.LayerMng.SelectPoint(right, 23);
                                        offsetsAccepted.Add(right);
                                        if (!offsetList.ContainsKey(right))
                                        {
                                            offsetList.Add(right, true);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // When offsets were found, their names are posted as Points. Every point of
                    // non-arc line entities outside the found set then has its point entity's lock
                    // set to 0.
                    if (offsetsAccepted.Count > 0)
                    {
                        drawArea.PostBackMng.Add(new string[] { "Points", TextXML.CreateVertexName(offsetsAccepted) });
                        ArrayList lineEntities = drawArea.LayerMng.GetAllLineEntities();
                        foreach (Entity entity in lineEntities)
                        {
                            if (entity.GetType() != typeof(Draw2PointArc))
                            {
                                uint[] lineptnos = entity.GetAllPointNos();
                                foreach (uint ctlptno in lineptnos)
                                {
                                    if (!offsetList.ContainsKey(ctlptno))
                                    {
                                        Entity en = drawArea.LayerMng.FindEntity(ctlptno, typeof(DrawPoint));
                                        if (en != null)
                                        {
                                            en.SetHandleLocked(0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (lastpt != 0)
            {
                drawArea.PostBackMng.Add(new string[] { "Last.Point", lastpt.ToString() }, false);
            }
        }

        /// <summary>
        /// Resets first. With an earlier queried point, an offset tracker is built from {last
        /// point, arc point 0, arc point 2, arc point 1}, which swaps the arc's second and third
        /// numbers. A query arc tracker for the arc is then placed in the current slot by
        /// AddTracker, replacing the tracker held there.
        /// </summary>
        public virtual void LoadArcDetailDGS(DrawAreaControl drawArea, Entity objin)
        {
            TrackerReset(drawArea);
            if (drawArea.PostBackMng.ContainsPriorData("Last.Point"))
            {
                uint lastpt = Utility.ToUInt32(drawArea.PostBackMng.GetPrior("Last.Point"));
                uint[] arcptnos = objin.GetAllPointNos();
                uint[] ptnos = new uint[4] { lastpt, arcptnos[0], arcptnos[2], arcptnos[1] };
                this.AddTracker(new TrackerQueryArcPointOffset(true));
                Tracker.CheckDirectionAndAddGuides(drawArea, ptnos, null, objin == null ? -1 : objin.LayerID, false, false);
            }
            this.AddTracker(new TrackerQueryArc(true));
            Tracker.CurrentEntity = objin;
            Tracker.CheckDirectionAndAddGuides(drawArea);
        }

        /// <summary>
        /// With eastFirst, dataout entries 0 to 5 are formatted in order; otherwise entries 1 and 2
        /// are swapped so north comes before east. dataout needs six entries.
        /// </summary>
        public virtual void LogPointDetail(DrawAreaControl drawArea, bool eastFirst, string[] dataout)
        {
            string info = "";
            if (eastFirst)
            {
                info = string.Format(PDN_Resources.GetString("mc.Query.PointEN.Log.Text")
                , dataout[0], dataout[1], dataout[2], dataout[3], dataout[4], dataout[5]);
            }
            else
            {
                info = string.Format(PDN_Resources.GetString("mc.Query.PointNE.Log.Text")
                , dataout[0], dataout[2], dataout[1], dataout[3], dataout[4], dataout[5]);
            }
            drawArea.JobLogMng.WriteTabbedDateLine(info);
        }

        #endregion
    }
}
