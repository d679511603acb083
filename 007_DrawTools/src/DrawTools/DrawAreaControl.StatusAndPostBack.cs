/*
 * Routes a drawing area's tool, status, postback and file-name requests to its tool manager, owner
 * window, job log and document managers, mostly skipping the work when Owner or ToolMng is null.
 * Central is SetStateOfControls, a pass that holds a global set-state lock and tries rebuild,
 * delayed commands with refresh, and the printer test in turn, stopping at the first that reports
 * work. Status messages remember their key and reach the owner as formatted text. Postback data
 * lives in PostBackMng; the string setters replace its contents while the array setter adds. The
 * file-name actions choose between scheduling a DGS rename and clearing the current name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Base;
using Base.Drawing;
using CommonSettings;
using CommonSettings.Annotation;
using CommonSettings.Files;
using DrawTools.App;
using JaltaRa;
using File_MCD;

namespace DrawTools {
    public partial class DrawAreaControl : IDisposable {
        /// <summary>
        /// If the manager reports the pointer active after the focus-and-return, the pointer tool
        /// is started again through ToolStart with its numeric id.
        /// </summary>
        public void ToolFocusAndReturn(DrawToolType type) {
            if (Owner != null && ToolMng != null) {
                ToolMng.FocusToolAndReturn(type, this);
                if (ToolMng.IsPointerActive) {
                    ToolStart((int)DrawToolType.Pointer);
                }
            }
        }
        public void ShowBalloon(string text) {
            Owner.ShowBalloon(text, null);
        }
        /// <summary>
        /// With delay the balloon becomes a posted command whose name carries the text after the
        /// "ShowBalloon." prefix, sent after 300; otherwise it is shown at once with no data.
        /// </summary>
        public void ShowBalloon(string text, bool delay) {
            if (delay) {
                PostCommand("ShowBalloon." + text, 300);
            }else{
                Owner.ShowBalloon(text, null);
            }
        }
        public void ShowBalloon(string text, object[] data) {
            Owner.ShowBalloon(text, data);
        }
        /// <summary>
        /// Without Owner or ToolMng a new ToolPointer is returned; otherwise the result is whatever
        /// the manager holds.
        /// </summary>
        public Tool ToolGetActive() {
            if (Owner != null && ToolMng != null) {
                return ToolMng.GetActive();
            }
            return new ToolPointer(App, "", 0);
        }
        public Tool ToolGetActive(bool SetStateOfControls) {
            if (Owner != null && ToolMng != null) {
                Tool tool = ToolMng.GetActive(SetStateOfControls);
                // When the manager has no active tool but its active type is Pointer, all tools
                // are started as Pointer and the lookup is repeated once; a second null is
                // returned as is.
                if(tool == null && ToolMng.ActiveToolType == DrawToolType.Pointer) {
                    ToolMng.StartAllTools(DrawToolType.Pointer, GetApp());
                    return ToolMng.GetActive(SetStateOfControls);
                }
                return tool;
            }
            return new ToolPointer(App, "", 0);
        }
        /// <summary>
        /// Unlike its neighbours this forwards without checking Owner or ToolMng.
        /// </summary>
        public Tool ToolGetTool(int toolid) {
            return ToolMng.ToolGetTool(toolid);
        }
        public void ToolFocusStaticTool(int toolid) {
            if (Owner != null && ToolMng != null) {
                ToolMng.FocusStaticTool(toolid, this);
            }
        }
        /// <summary>
        /// Runs when the manager flags RefreshNow or force is set, and only for a tool that allows
        /// focus: focus, then redraw, then an "InputFocus" command is posted.
        /// </summary>
        public void ToolSetFocusOnRefresh(bool force) {
            if (Owner != null && ToolMng != null) {
                if(ToolMng.RefreshNow | force){
                    Tool tool = ToolGetActive();
                    if (tool.IsToolSetFocusAllowed) {
                        tool.ToolSetFocus(this);
                        tool.ToolReDraw(this);
                        PostCommand("InputFocus", true);
                    }
                }
            }
        }
        public int ToolGetActiveType() {
            return ToolMng.GetActiveToolType();
        }
        public void ToolsSetActive(bool active) {
            if (Owner != null && ToolMng != null) {
                ToolMng.SetActive(active, this);
            }
        }
        public void ToolsHide() {
            if (Owner != null && ToolMng != null) {
                ToolMng.HideTools();
            }
        }
        public void ToolResetAllStdTools(string func) {
            if (Owner != null && ToolMng != null) {
                ToolMng.ToolResetAllStdTools(func, this);
            }
        }
        public void ToolResetAllExtraTools(string func) {
            if (Owner != null && ToolMng != null) {
                ToolMng.ToolResetAllExtraTools(func, this);
            }
        }
        public string SelectImagePath() {
            return DocMng.SelectImagePath();
        }
        public string SelectConfigFile(bool input) {
            return DocMng.SelectConfigFile(input);
        }
        public void StartConsole() {
            StartConsole(true);
        }
        /// <summary>
        /// Warnings take priority: when the job log holds any, the status shows the review message
        /// with their count and clearStatus is ignored. The log is then started and the message
        /// window tool, if present, is redrawn.
        /// </summary>
        public void StartConsole(bool clearStatus) {
            if(JobLogMng.WarningCount > 0) {
                StatusMessage("Error.Review.Messages", JobLogMng.WarningCount.ToString());
            } else if (clearStatus) {
                StatusMessage();
            }
            JobLogMng.Start();
            Tool ts = ToolGetTool((int)DrawToolType.MessageWindow);
            if (ts != null) {
                ts.ToolReDraw(this);
            }
        }
        /// <summary>
        /// The cursor changes only for a non-DGS area with a loaded job that is not small.
        /// </summary>
        public void SaveLargeJobCursor(bool busy) {
            if (!IsDgs) {
                if (mcd != null) {
                    if (!(mcd.IsSmallJob())) {
                        SetCursor(busy);
                    }
                }
            }
        }
        /// <summary>
        /// A request to refresh is ignored while panning is in progress rather than kept for later,
        /// while clearing the flag always applies.
        /// </summary>
        public void SetTrackerRedraw(bool required) {
            if (required) {
                if (!DcmMng.PanMng.PanningNowInProgress()) {
                    ViewRefreshRequired = required;
                }
            }else{
                ViewRefreshRequired = required;
            }
        }
        /// <summary>
        /// Returns false without work when closing, when tools are unavailable, or when another
        /// pass holds the set-state lock. Otherwise it returns true whether or not a state did
        /// work.
        /// </summary>
        public bool SetStateOfControls() {
            if (closingNow || SetStateOfControls(SetState.ToolsNotAvailable)) {
                return false;
            }
            if(!AppManager.IsSetStateLocked()){
                AppManager.LockSetState(true);
                SetState[] sa ={
                    SetState.RebuildLayersOrBitmaps,
                    SetState.PostDelayedCommandsAndRefresh,
                    SetState.PrinterTest
                };
                // States are tried in array order and the first one that reports work ends the
                // pass, so a pending rebuild always wins over delayed commands and the printer
                // test.
                // The lock is released on every return path, and also when one of the state
                // checks throws.
                try {
                    foreach (SetState s in sa) {
                        if (SetStateOfControls(s)) {
                            return true;
                        }
                    }
                } finally {
                    AppManager.LockSetState(false);
                }
                // Reached only when no state reported work, after the lock has been released.
                App.ShowStartMessage();
                return true;
            }else{
                return false;
            }
        }
        /// <summary>
        /// Each case reports whether it did work that should end the current pass; PrinterTest and
        /// every path of PostDelayedCommandsAndRefresh report false.
        /// </summary>
        public bool SetStateOfControls(SetState checkThisState) {
                switch (checkThisState) {
                    case SetState.NoState:
                        return false;
                    case SetState.RebuildLayersOrBitmaps:
                        // A pending rebuild is handed to the owner as "RebuildWorker" when no draw
                        // or build lock is held; under a lock the request is dropped instead of
                        // kept, and the checks below still run.
                        if (DcmMng.PaintMng.RebuildAllRequested) {
                            if(!(AppManager.IsDrawingOrBuildLocked())) {
                                Owner.SendCommand("RebuildWorker");
                                return true;
                            }else {
                                DcmMng.PaintMng.RebuildAllRequested = false;
                            }
                        }
                        if (IsDgsConsoleOpenInProgress) {
                            return false;
                        }
                        // The first pass that gets past the rebuild and console checks marks the
                        // application started.
                        if (!DrawTools.App.AppManager.IsStarted) {
                            AppManager.IsStarted = true;
                        }
                        // If the paint manager asks for a mouse refresh, both the bitmap rebuild
                        // and mouse refresh flags are raised and a full redraw is posted after
                        // 200. MouseRefreshRequired then blocks this branch until the
                        // delayed-commands state clears it.
                        if (!(AppManager.IsDrawingOrBuildLocked() || MouseRefreshRequired)) {
                            if (DcmMng.PaintMng.SetMouseRefreshNow()) {
                                DcmMng.PaintMng.ReBuildBitmapsRequested = MouseRefreshRequired = true;
                                PostCommandReDrawAll(200);
                                return true;
                            }
                        }
                        return false;
                    case SetState.ToolsNotAvailable:
                        // Tools count as unavailable until the manager has started and while
                        // DgsMng is null.
                        return !(ToolMng.Started) || DgsMng == null;
                    case SetState.MandrelCutterRefresh:
                        // Runs only in MeltaDex-only DGS mode while tracing cuts outside DRO mode,
                        // with no draw or build lock, no console opening and the draw mouse not in
                        // use.
                        if (App.IsDGSMeltaDexOnly && !AppManager.IsDrawingOrBuildLocked() && DgsMng.IsCutDrawTrace() && !DgsMng.IsDROMode() && !IsDgsConsoleOpenInProgress && !DgsMng.IsDrawMouseInUse) {
                            Tool tool;
                            bool mandrelLocked = false;
                            try {
                                // After waiting, a lock that is still held means another refresh
                                // owns it, so this reports work done without touching the tool.
                                AppManager.WaitIfMandrelRefreshLocked();
                                if (AppManager.IsMandrelRefreshLocked()) {
                                    return true;
                                }
                                tool = ToolGetActive(true);
                                if (tool != null) {
                                    // The lock is taken only when there is a tool to refresh, and
                                    // the finally block releases the lock taken here, even when
                                    // the tool threw.
                                    AppManager.LockMandrelRefresh(true);
                                    mandrelLocked = true;
                                    tool.TrackerRestoreGuideEntities(this);
                                    // After the guide entities are restored, a mouse move built by
                                    // GetMouseOrMandrelEventArgs(-1) is replayed so the tool
                                    // redraws at that position.
                                    tool.OnMouseMove(this, DcmMng.GetMouseOrMandrelEventArgs(-1));
                                }
                            } catch (System.Exception ex1) {
                                // The exception is reported and not rethrown, and the case still
                                // reports true.
                                App.UnhandledException(ex1, "MandrelRefreshNow");
                            } finally {
                                if (mandrelLocked)
                                    AppManager.LockMandrelRefresh(false);
                            }
                            return true;
                        }else {
                            return false;
                        }                        
                    case SetState.PrinterTest:
                        // The printer test is sent at most once, and only from the owner's UI
                        // thread; StartupTests latches it.
                        if (!StartupTests && !Owner.InvokeRequired) {
                            StartupTests = true;
                            Owner.SendCommand("testPrinterFunction");
                        }
                        break;
                    case SetState.PostDelayedCommandsAndRefresh:
                        Tool currToolg = ToolGetActive(true);
                        // Delayed commands are posted only when the active tool is not
                        // FileOperations. When none were posted and no first-time save is pending,
                        // one stored error is shown, the id before the path, each cleared before
                        // display so it shows once.
                        if (currToolg.ToolType != (int)DrawToolType.FileOperations && PostMng.PostDelayedCommands(ControlID) == 0) {
                            if (!String.IsNullOrEmpty(App.LastErrorId) && !ProfileMng.FirstTimeSave) {
                                string lastErrorId = App.LastErrorId;
                                App.LastErrorId = "";
                                Owner.ShowBalloon(lastErrorId);
                            } else if (!String.IsNullOrEmpty(App.LastErrorPath) && !ProfileMng.FirstTimeSave) {
                                string lastErrorPath = App.LastErrorPath;
                                App.LastErrorPath = "";
                                Owner.ShowBalloon(lastErrorPath);
                            }
                        }

                        if (PauseRefreshRequired && !IsDgsConsoleOpenInProgress) {
                            PauseRefreshRequired = false;
                        }
                        // While any pause is active only every tenth call reaches the refresh
                        // checks: counts 1 to 9 return false and count 10 continues. The counter
                        // advances only while paused.
                        if (DcmMng != null && DcmMng.PaintMng != null && DcmMng.PaintMng.IsAnyPauseActive) {
                            setStateCntr++;
                            if ((setStateCntr % 10) != 0) {
                                return false;
                            }
                        }
                        
                        // A pending mouse refresh, bitmap rebuild, zoom or active tool timer first
                        // checks the screen extents, then refreshes.
                        if (MouseRefreshRequired || (DcmMng.PaintMng.ReBuildBitmapsRequested) || (DcmMng.PaintMng.ZoomInProgress) || currToolg.IsTimerActive()) {

                            DcmMng.CheckScreenExtents(MCDMng);

                            // A zoom that stops outside a lock ends with a DGS annotation reset or
                            // a delayed full redraw instead of the mouse refresh below; ZoomDGS()
                            // runs before the annotation check.
                            if (DcmMng.PaintMng.ZoomInProgress && DcmMng.ZoomStop() && !DrawTools.App.AppManager.IsDrawingOrBuildLocked()) {
                                if (ZoomDGS() && DcmMng.IsDGSAnnotationInUse) {
                                    PostCommand("Draw.Annotate.DGS.Reset", true);
                                } else {
                                    PostCommandReDrawAllDelay();
                                }
                                MouseRefreshRequired = false;
                                return false;
                            }
                            // The draw-area refresh is skipped while panning by mouse or cutter;
                            // on both exits of this branch the mouse refresh flag is cleared.
                            Owner.SendCommand("MouseRefreshNow");
                            if (!DcmMng.PanMng.PanningInProgressMouseorCutter) {
                                Owner.SendCommand("RefreshDrawAreaAfterSetState");
                            }
                            MouseRefreshRequired = false;
                            return false;
                        } else if (ToolMng.RefreshNow) {
                            Owner.SendCommand("RefreshActiveTool");
                            ToolMng.RefreshNow = false;
                            return false;
                        }
                        break;
                }
                return false;
        }
        /// <summary>
        /// stop blocks SetNetRectangle updates until this is called again with false.
        /// </summary>
        public void ClearNetRectangle(bool stop) {
            this.NetRectangle = new Rectangle();
            this.DrawNetRectangle = false;
            stopNetRectangle = stop;
        }
        public void SetNetRectangle(PointD startPoint, PointD lastPoint) {
            if (!stopNetRectangle) {
                // Corners are converted from world to screen and normalized. Crossing is set when
                // the drag runs toward smaller world X: start X 10, last X 4 gives 6 > 0, so
                // crossing; equal X is not crossing.
                this.NetRectangle = GeometryTools.GetNormalizedRectangle(true, DcmMng.WorldToScreen(startPoint), DcmMng.WorldToScreen(lastPoint));
                this.NetRectangleCrossing = (startPoint.X - lastPoint.X) > 0;
                this.DrawNetRectangle = true;
            }
        }
        public void DisplayStatusText(string text) {
            Owner.DisplayStatusText(text);
        }
        /// <summary>
        /// The array form uses the first message as key and the second as data.
        /// </summary>
        public void StatusMessagePostBack() {
            StatusMessage(JobLogMng.GetPostBackMessages());
        }
        /// <summary>
        /// Clears the remembered key as well as the owner's status text, the text through a sent
        /// command.
        /// </summary>
        public void StatusMessage() {
            this.lastStatusMessageKey = "";
            Owner.SendCommand("ClearStatusText");
        }
        /// <summary>
        /// When net rectangle updates are stopped, the status is cleared only on an empty selection
        /// and a nonzero count leaves it unchanged; otherwise the count is shown or the status
        /// cleared.
        /// </summary>
        public void StatusMessageSelectionCount() {
            if (stopNetRectangle) {
                if (SelectionCount == 0) {
                    StatusMessage();
                }
            }else{
                if (SelectionCount > 0) {
                    StatusMessage("mc.Selection.Count.Text", SelectionCount.ToString());
                }else {
                    StatusMessage();
                }
            }
        }
        public void StatusMessage(string key) {
            StatusMessage(key, null, false);
        }
        public void StatusMessage(string key, bool sound) {
            StatusMessage(key, null, sound);
        }
        /// <summary>
        /// With two or more entries the first is the key and the second the data, and the rest are
        /// ignored; one entry is a bare key; null or empty input does nothing.
        /// </summary>
        public void StatusMessage(string[] data) {
            if (data != null && data.Length > 1) {
                StatusMessage(data[0], data[1]);
            }else if (data != null && data.Length == 1) {
                StatusMessage(data[0]);
            }
        }
        public void StatusMessage(string key, string data) {
            StatusMessage(key, data, false);
        }
        /// <summary>
        /// The key is remembered before display; the parameterless StatusMessage resets it to
        /// empty.
        /// </summary>
        public void StatusMessage(string key, string data, bool sound) {
            lastStatusMessageKey = key;
            Owner.DisplayStatusText(Utility.FormatMessage(key, data));
            if (sound) {
                Platform.PlaySystemSound("sndError");
            }
        }
        public void log(string data) {
        }
        public void logl(string data) {
        }
        public void logn(string data, double doubledata) {
        }
        public void logo(string data, object objectdata) {
        }
        /// <summary>
        /// Prefers the current response, falls back to the saved one, and returns empty when
        /// neither is a string.
        /// </summary>
        public string GetPreviousCommmandResponseString() {
            if (SendMessageResponse != null && SendMessageResponse is string) {
                return (string)SendMessageResponse;
            }else if (SendMessageResponseSaved != null && SendMessageResponseSaved is string) {
                return (string)SendMessageResponseSaved;
            }else{
                return "";
            }
        }
        /// <summary>
        /// The view is refreshed before pending events are processed.
        /// </summary>
        public void DoEvents() {
            ViewRefresh();
            Platform.Execute(Task.DoEvents);
        }
        /// <summary>
        /// Replaces any existing postback data; a null or empty string leaves the store empty.
        /// </summary>
        public void SetPostBackData(string data) {
            PostBackMng.Clear();
            if (!String.IsNullOrEmpty(data)) {
                PostBackMng.Add(new string[]{ data });
            }
        }
        public void SetPostBackData(string[] data) {
           PostBackMng.Add(data,true);
        }
        /// <summary>
        /// Stores command and data as one two-cell entry, but empty data clears the store and keeps
        /// even the command out.
        /// </summary>
        public void SetPostBackData(string command, string data) {
            PostBackMng.Clear();
            if (!String.IsNullOrEmpty(data)) {
                PostBackMng.Add(new string[]{ command, data });
            }
        }
        public string[] GetPostBackData() {
            return PostBackMng.GetAll();
        }
        public string GetPostBackData(int cell) {
            return GetPostBackData(cell, true);
        }
        /// <summary>
        /// Clearing, the default of the one-argument form, empties the whole store, not only the
        /// cell read.
        /// </summary>
        public string GetPostBackData(int cell, bool clear) {
            string data = PostBackMng.GetAt(cell);
            if (clear) {
                PostBackMng.Clear();
            }
            return data;
        }
        public Entity GetSelectedEntity(int ix, Type TypeOf, ref bool flipNow) {
            return null;
        }
        public void SetSelectedEntityKey(string key) {
        }
        public string GetSelectedEntityKey() {
            return null;
        }
        public void PostDisposePrintPreview() {
            SendCommandMessage("DisposePrintPreview");
        }

        public virtual void Print_PrintStart(object sender, EventArgs e) {}
        public virtual void Print_PrintEnd(object sender, EventArgs e) {}
        public virtual void Print_PrintPage(object sender, EventArgs e) {}
        public bool AnnotationSettingsSave(AnnotationData data) {
            return AnnotationSettingsSave(data, null);
        }
        /// <summary>
        /// Without a file name the annotate support file is resolved. A non-null result from the
        /// file manager counts as success and is logged as postback messages.
        /// </summary>
        public bool AnnotationSettingsSave(AnnotationData data, string fileName) {
            if (String.IsNullOrEmpty(fileName)) {
                fileName = GetMCFileName(MC_Constants.FileNameAnnotate);
            }
            string[] s = FileMng.AnnotationSettingsSave(data, fileName);
            if (s != null) {
                JobLogMng.AddPostBackMessage(s);
                return true;
            }else{
                return false;
            }
        }
        /// <summary>
        /// The current document's file name is passed along with the resolved name for the support
        /// file lookup.
        /// </summary>
        public string GetMCFileName(string data) {
            return Utility.FindSupportFile(this, NameMng.GetFileNameString(data, true), DocMng.FileName);
        }
        /// <summary>
        /// If the first save fails, the "__JH__" system layer is created and the save retried once,
        /// with its result unchecked; the document is marked dirty either way.
        /// </summary>
        public void SaveJobSummary(CurrentSettingsJob settings) {
            if (!MCDMng.SaveJobSummary(settings)) {
                CreateNewLayerMCDAndDisplayList(LayerTypes.System, "__JH__", false, false, 15, false);
                MCDMng.SaveJobSummary(settings);
            }
            DocMng.Dirty = true;
        }
        /// <summary>
        /// Only a non-empty name from the rename takes effect: the document takes it, the pending
        /// flag is cleared, and outside MeltaDex-only mode "Menu.500" is posted after 250.
        /// </summary>
        public void RenameCurrentDGSFile() {
            string rf = DgsMng.FileRename(IsCurrentDataFileEmpty());
            if (!String.IsNullOrEmpty(rf)) {
                DocMng.SetFileName(rf);
                DgsMng.DGS.FileRenamePending = false;
                if(!App.IsDGSMeltaDexOnly) {
                    PostCommand("Menu.500", 250);
                }
            }
        }
        /// <summary>
        /// A backup file clears the DGS last path and reruns the file-name decision; any other file
        /// simply takes the given path.
        /// </summary>
        public void SetCurrentOpenFileNameAction(string fullpath, bool backupType) {
            if (backupType) {
                DgsMng.DGS.ClearLastFilePath();
                SetCurrentFileNameAction();
            }else {
                DocMng.SetFileName(fullpath);
            }
        }
        /// <summary>
        /// With no last data path, the document's valid full name becomes it. Otherwise a rename is
        /// scheduled when that path is an empty new file, when the last new file exists, or when
        /// the document is new and the path exists on disk; any other case clears the new-file
        /// flag, the document name and the last path.
        /// </summary>
        public void SetCurrentFileNameAction() {
            string ldfp = DgsMng.GetLastDataFilePath();
            if (String.IsNullOrEmpty(ldfp)) {
                DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName(true), true);
            }else{
                if (DocMng.IsEmptyNewFile(ldfp)) {
                    DgsMng.FileMng.SetRenameNow();
                }else if(DgsMng.DGS.LastNewFileExists()) {
                    DgsMng.FileMng.SetRenameNow();
                }else if (DocMng.IsNewFile && System.IO.File.Exists(ldfp)) {
                    DgsMng.FileMng.SetRenameNow();
                }else {
                    DgsMng.FileMng.NewFile = false;
                    DocMng.SetFileName(null);
                    DgsMng.DGS.SetLastFilePath("");
                }
            }
        }
        /// <summary>
        /// CountOfSnapTypes follows the twelve snap types, so its value is 12.
        /// </summary>
        public enum DrawToolSnapType {
            NoSnap,
            PointSnap,
            GridSnap,
            GridSnapRange,
            MoveSnap,
            MidpointSnap,
            TangentSnap,
            PerpendicularSnap,
            LineSnap,
            ArcSnap,
            OrthoSnap,
            AlignedSnap,
            CountOfSnapTypes
        }

        private enum RunTypes {
            NoType = 3405,
            Demonstration = 6709,
            Standard = 8749,
            Educational = 16573,
            Professional = 27899,
            Spare1 = 32597,
            Spare2 = 45973,
        }
    }
}
