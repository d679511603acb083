using System;
using System.Linq;

using JaltaRa;

using Base;
using Base.Drawing;
using Base.Interfaces;
using ControlBase.CaldeLin;

using ResourcesBase;
using CommonSettings;
using CommonSettings.Screen;
using CommonSettings.Files;
using CommonSettings.Annotation;
using File_MCD;
using CommonSettings.Scans;
using CommonSettings.ThePrinter;
using CommonSettings.Calibration;

namespace DrawTools
{
    /// <summary>
    /// Contains all members required to run an instance of the program.
    /// </summary>
    public partial class DrawAreaControl : IDisposable
    {
        /// <summary>
        /// These are defined DrawToolSnaypTypes for using the mouse when drawing to snap to point or line intersections.
        /// Default is NoSnap.
        /// CountOfSnapTypes will be IsSnapTypePoint and higher value.
        /// </summary>
        public enum DrawToolSnapType
        {
            /// <summary>
            /// Default. No snapping.
            /// </summary>
            NoSnap,
            /// <summary>
            /// Only snap to shape vertices.
            /// </summary>
            PointSnap,
            /// <summary>
            /// Only snap to fine grid intersections
            /// </summary>
            GridSnap,
            /// <summary>
            /// Only snap to grid intersections within range.
            /// </summary>
            GridSnapRange,
            /// <summary>
            /// Only snap to the closest, nearest, nearby line or edge.
            /// </summary>
            MoveSnap,
            /// <summary>
            /// Only snap to nearest midpoint of curve segment (shape arcs).
            /// </summary>
            MidpointSnap,
            /// <summary>
            /// Only snap to tangent intersection of curve edge (for curve arcs).
            /// </summary>
            TangentSnap,
            /// <summary>
            /// Only snap to perpendicular intersection of line line edge.
            /// </summary>
            PerpendicularSnap,
            /// <summary>
            /// Only snap to extension of a line edge or edges.
            /// </summary>
            LineSnap,
            /// <summary>
            /// Only snap to extension of a curve edge or edges.
            /// </summary>
            ArcSnap,
            /// <summary>
            /// Only snap to extension of a orthoganal line.
            /// </summary>
            OrthoSnap,
            /// <summary>
            /// Only snap to nearby vertex and align.
            /// </summary>
            AlignedSnap,
            /// <summary>
            /// Must always be greater then the defined test types.
            /// </summary>
            CountOfSnapTypes

        }
        //------------Methods Start------
        public bool SetStateOfControls(SetState checkThisState)
        {
            // Each state is a separate query or action; only the rebuild, mandrel refresh and a
            // skipped paused refresh return a meaningful result, the others fall through to false.
            switch (checkThisState)
            {
                case DrawAreaControl.SetState.NoState://never called
                    return false;

                case SetState.ToolsNotAvailable:
                    // Tools count as unavailable until the tool manager has started and the DGS
                    // manager exists.
                    return (ToolMng.Started == false || DgsMng == null);

                case DrawAreaControl.SetState.RebuildLayersOrBitmaps:
                    // A full rebuild goes to the worker only when neither drawing nor building is
                    // locked; if they are locked, the request is dropped instead of waiting, so it
                    // has to be raised again later.
                    if (DcmMng.PaintMng.RebuildAllRequested)
                    {
                        if (!DrawTools.App.AppManager.IsDrawingOrBuildLocked())
                        {
                            Owner.SendCommand("RebuildWorker");
                            return true;
                        }
                        else
                            DcmMng.PaintMng.RebuildAllRequested = false;
                    }
                    // While the DGS console is opening, no mouse refresh is started, so the
                    // console build is not interrupted.
                    if (IsDgsConsoleOpenInProgress)
                    {
                        return false;
                    }
                    else
                    {
                        // The first pass through here marks the application as started.
                        if (!DrawTools.App.AppManager.IsStarted)
                        {
                            DrawTools.App.AppManager.IsStarted = true;
                        }

                        // Both flags go up together so the mouse redraw happens once per rebuild;
                        // the MouseRefreshRequired test stops a second request while one is still
                        // pending.
                        if (!DrawTools.App.AppManager.IsDrawingOrBuildLocked() && !MouseRefreshRequired && DcmMng.PaintMng.SetMouseRefreshNow() == true)
                        {

                            MouseRefreshRequired = DcmMng.PaintMng.ReBuildBitmapsRequested = true;
                            this.PostCommandReDrawAll(200);
                            return true;
                        }
                    }

                    return false;

                case DrawAreaControl.SetState.MandrelCutterRefresh:
                    {
                        // This refresh only runs in cut navigation mode with the cut trace shown
                        // and no DRO mode, console opening or mouse drawing; in any other case
                        // nothing is redrawn.
                        if (!this.App.IsDGSMeltaDexOnly || DrawTools.App.AppManager.IsDrawingOrBuildLocked() || !DgsMng.IsCutDrawTrace() || DgsMng.IsDROMode() || IsDgsConsoleOpenInProgress || DgsMng.IsDrawMouseInUse)
                            return false;

                        bool mandrelLocked = false;
                        try
                        {
                            // When the lock is still held after waiting, another refresh is
                            // running and this one is skipped, but it still reports true.
                            DrawTools.App.AppManager.WaitIfMandrelRefreshLocked();
                            if (DrawTools.App.AppManager.IsMandrelRefreshLocked())
                                return true;
                            Tool tl = this.ToolGetActive(true);
                            if (tl != null)
                            {
                                // The lock covers the guide restore and the simulated mouse move,
                                // and the finally block releases the lock taken here, even if the
                                // tool throws.
                                DrawTools.App.AppManager.LockMandrelRefresh(true);
                                mandrelLocked = true;
                                tl.TrackerRestoreGuideEntities(this);
                                // An index of -1 asks for the mouse or mandrel position as event
                                // args, so the tool redraws as if the mouse had moved.
                                tl.OnMouseMove(this, this.DcmMng.GetMouseOrMandrelEventArgs(-1));
                            }
                        }
                        catch (Exception ex)
                        {
                            this.App.UnhandledException(ex, "MandrelRefreshNow");
                        }
                        finally
                        {
                            if (mandrelLocked)
                                DrawTools.App.AppManager.LockMandrelRefresh(false);
                        }
                    }
                    return true;

                case DrawAreaControl.SetState.PrinterTest:
                    // The printer test is sent only once, and only from the owner's own thread.
                    if (StartupTests == false && Owner.InvokeRequired == false)
                    {
                        StartupTests = true;
                        Owner.SendCommand("testPrinterFunction");
                    }
                    break;

                case DrawAreaControl.SetState.PostDelayedCommandsAndRefresh:
                    Tool tool;
                    tool = ToolGetActive(true);
                    int rc;
                    // A new-drawing tool does not post delayed commands, so stored error messages
                    // are not shown on a new drawing.
                    if (tool.ToolType != EntityType.NewDrawing)
                    {
                        rc = PostMng.PostDelayedCommands(ControlID);

                        // A result of zero means nothing was left to post, so the queue is idle
                        // and a stored error can be shown without being covered by other output.
                        if (rc == 0)
                        {
                            // Each message is cleared before it is shown, so one balloon appears
                            // per error, and the id error comes before the path error.
                            if (!string.IsNullOrEmpty(App.LastErrorId) && ProfileMng.FirstTimeSave == false)
                            {
                                string msg = App.LastErrorId;
                                App.LastErrorId = "";
                                Owner.ShowBalloon(msg);

                            }
                            else if (!string.IsNullOrEmpty(App.LastErrorPath) && ProfileMng.FirstTimeSave == false)
                            {
                                string msg = App.LastErrorPath;
                                App.LastErrorPath = "";
                                Owner.ShowBalloon(msg);
                            }

                        }
                    }
                    if (PauseRefreshRequired && !IsDgsConsoleOpenInProgress)
                        PauseRefreshRequired = false;
                    // While a loading or sleeping pause is active, only every tenth call goes on
                    // to refresh. For example, counter values 10, 20 and 30 pass, and 11 to 19
                    // return false.
                    if (DcmMng != null && DcmMng.PaintMng != null && DcmMng.PaintMng.IsAnyPauseActive)
                    {
                        this.setStateCntr++;
                        if ((this.setStateCntr % 10) != 0)
                        {
                            return false;
                        }
                    }
                    {
                        // Any pending mouse refresh, bitmap rebuild, zoom or active tool timer
                        // leads to a refresh; otherwise only the tool refresh flag is checked.
                        if (MouseRefreshRequired || DcmMng.PaintMng.ReBuildBitmapsRequested == true || DcmMng.PaintMng.ZoomInProgress || tool.IsTimerActive())
                        {
                            DcmMng.CheckScreenExtents(MCDMng);
                            if (DcmMng.PaintMng.ZoomInProgress)
                            {
                                // Once the zoom has stopped, a single redraw is posted, or an
                                // annotation reset when DGS annotation is in use, and the mouse
                                // refresh is ended here.
                                if (DcmMng.ZoomStop())
                                {
                                    if (!DrawTools.App.AppManager.IsDrawingOrBuildLocked())
                                    {
                                        if (ZoomDGS())
                                        {
                                            if (DcmMng.IsDGSAnnotationInUse)
                                            {
                                                PostCommand("Draw.Annotate.DGS.Reset", true);
                                            }
                                            else
                                            {
                                                this.PostCommandReDrawAllDelay();
                                            }

                                        }
                                        else
                                        {
                                            this.PostCommandReDrawAllDelay();
                                        }
                                        this.MouseRefreshRequired = false;
                                        return false;
                                    }
                                }
                            }

                            Owner.SendCommand("MouseRefreshNow");

                            // The whole draw area is not refreshed during mouse or cutter panning;
                            // only the mouse refresh is sent.
                            if (!DcmMng.PanMng.PanningInProgressMouseorCutter)
                            {
                                Owner.SendCommand("RefreshDrawAreaAfterSetState");
                            }
                            MouseRefreshRequired = false;
                        }
                        else if (ToolMng.RefreshNow == true)
                        {
                            Owner.SendCommand("RefreshActiveTool");
                            //Clear flag
                            ToolMng.RefreshNow = false;
                        }
                    }

                    break;
            }
            return false;
        }
        /// <summary>
        /// Clears the net selection rectangle from screen.
        /// </summary>
        public void ClearNetRectangle(bool stop)
        {
            // The rectangle is reset to empty so a stale one is not drawn again.
            NetRectangle = new Base.Drawing.Rectangle();
            //Set flag
            DrawNetRectangle = false;//Just a flag to draw or not
            // While stop is true, SetNetRectangle ignores updates until this is called with false.
            stopNetRectangle = stop;
        }

        public void SetNetRectangle(PointD startPoint, PointD lastPoint)
        {
            if (stopNetRectangle == false)
            {
                // The corners are changed to screen coordinates and normalised, so a drag in any
                // direction gives a positive size.
                NetRectangle = GeometryTools.GetNormalizedRectangle(true, DcmMng.WorldToScreen(startPoint), DcmMng.WorldToScreen(lastPoint));
                // A drag from right to left (start X greater than last X) marks a crossing
                // selection.
                NetRectangleCrossing = startPoint.X - lastPoint.X > 0;
                //Set flag
                DrawNetRectangle = true;//Just a flag to draw or not
            }
        }

        public void DisplayStatusText(string text)
        {
            Owner.DisplayStatusText(text);
        }

        public void StatusMessagePostBack()
        {
            StatusMessage(JobLogMng.GetPostBackMessages());
        }
        /// <summary>
        /// Clears the status text.
        /// </summary>
        public void StatusMessage()
        {
            // The stored key is cleared so nothing takes the cleared text as still showing.
            lastStatusMessageKey = "";
            Owner.SendCommand("ClearStatusText");
        }

        public void StatusMessageSelectionCount()
        {
            // While net rectangle updates are stopped, a nonzero count is left as it is shown;
            // only a count of zero clears the text.
            if (stopNetRectangle == false)
            {
                if (SelectionCount > 0)
                {
                    StatusMessage("mc.Selection.Count.Text", SelectionCount.ToString());
                }
                else
                {
                    StatusMessage();
                }
            }
            else if (SelectionCount == 0)
            {
                StatusMessage();
            }
        }

        public void StatusMessage(string key)
        {
            StatusMessage(key, null, false);
        }

        public void StatusMessage(string key, bool sound)
        {
            StatusMessage(key, null, sound);
        }

        public void StatusMessage(string[] data)
        {
            // With two or more items, the first is the key and the second is the data, and any
            // further items are ignored; a null or empty array shows nothing.
            if (data != null && data.Length > 1)
            {
                StatusMessage(data[0], data[1]);
            }
            else if (data != null && data.Length == 1)
            {
                StatusMessage(data[0]);
            }
        }

        public void StatusMessage(string key, string data)
        {
            StatusMessage(key, data, false);
        }

        public void StatusMessage(string key, string data, bool sound)
        {
            lastStatusMessageKey = key;
            Owner.DisplayStatusText(Utility.FormatMessage(key, data));

            if (sound == true)
            {
                Base.Platform.PlaySystemSound("sndError");
            }
        }

        public void log(string data)
        {
        }
        public void logl(string data)
        {
        }
        public void logn(string data, double doubledata)
        {
        }

        public void logo(string data, object objectdata)
        {
        }

        public string GetPreviousCommmandResponseString()
        {
            // The current response comes first, then the saved one; something that is not a string
            // counts as missing and gives an empty string.
            if (SendMessageResponse != null && SendMessageResponse is string)
            {
                return (string)SendMessageResponse;
            }

            if (SendMessageResponseSaved != null && SendMessageResponseSaved is string)
            {
                return (string)SendMessageResponseSaved;
            }
            return "";
        }
        /// <summary>
        /// Refresh the view, then let the platform run its pending tasks.
        ///</summary>
        public void DoEvents()
        {
            ViewRefresh();
            Base.Platform.Execute(Base.Task.RunTasks);
        }
        /// <summary>
        /// Replaces the post back data with a single value.
        /// </summary>
        public void SetPostBackData(string data)
        {
            // The list is always cleared, so a null or empty value leaves no post back data at
            // all.
            PostBackMng.Clear();
            if (!string.IsNullOrEmpty(data))
            {
                PostBackMng.Add(new string[] { data });
            }
        }

        public void SetPostBackData(string[] data)
        {
            // Unlike the other overloads, this one adds to the list and does not clear it first.
            PostBackMng.Add(data, true);
        }
        /// <summary>
        /// Replaces the post back data with a command and its value.
        /// </summary>
        public void SetPostBackData(string command, string data)
        {
            PostBackMng.Clear();
            // If data is empty, the command is dropped as well and the list is left empty.
            if (!string.IsNullOrEmpty(data))
            {
                PostBackMng.Add(new string[] { command, data });
            }
        }
        /// <summary>
        /// Retrieve the entire list of post back objects.
        /// </summary>
        public string[] GetPostBackData()
        {
            return PostBackMng.GetAll();
        }
        /// <summary>
        /// Retrieve one item of a post back. Defaults to clearing the container when done.
        /// </summary>
        /// <param name="cell">Index to a specific value.</param>
        public string GetPostBackData(int cell)
        {
            return GetPostBackData(cell, true);
        }
        /// <summary>
        /// Retrieve one item of a post back.
        /// </summary>
        /// <param name="cell">Index to a specific value.</param>
        /// <param name="clear">Default shoiuld be true. Will clear container after the single item is retrived, 0ie clear after the first item.</param>
        public string GetPostBackData(int cell, bool clear)
        {
            // With clear true, the whole list is cleared and not only the item read, so later
            // indexes are lost.
            string dt = PostBackMng.GetAt(cell);
            if (clear)
                PostBackMng.Clear();
            return dt;
        }

        public Entity GetSelectedEntity(int ix, Type TypeOf, ref bool flipNow)
        {
            return null;
        }

        public void SetSelectedEntityKey(string key)
        {
        }
        public string GetSelectedEntityKey()
        {
            return null;
        }

        public void PostDisposePrintPreview()
        {
            this.SendCommandMessage("DisposePrintPreview"); //Calls DisposePrintSettings in DrawView
        }

        public virtual void Print_PrintStart(object sender, EventArgs e)
        {
        }

        public virtual void Print_PrintEnd(object sender, EventArgs e)
        {
        }

        public virtual void Print_PrintPage(object sender, EventArgs e)
        {
        }

        public bool AnnotationSettingsSave(AnnotationData data)
        {
            return AnnotationSettingsSave(data, null);
        }
        public bool AnnotationSettingsSave(AnnotationData data, string fileName)
        {
            // With no file name, the annotation support file name is used.
            if (string.IsNullOrEmpty(fileName))
                fileName = GetMCFileName(MC_Constants.FileNameAnnotate);

            string[] dt = FileMng.AnnotationSettingsSave(data, fileName);
            // A non-null result holds messages for the job log, which are shown later through the
            // post back messages.
            if (dt != null)
            {
                JobLogMng.AddPostBackMessage(dt);
                return true;
            }
            return false;
        }

        public string GetMCFileName(string data)
        {
            return Utility.FindSupportFile(this, NameMng.GetFileNameString(data, true), DocMng.FileName);
        }

        public void SaveJobSummary(CurrentSettingsJob settings)
        {
            // If the save fails, a Remarks layer is created and the save is tried once more; the
            // second result is not checked.
            if (!MCDMng.SaveJobSummary(settings))
            {
                CreateNewLayerMCDAndDisplayList(LayerTypes.Remarks, "__JH__", false, false, 15, false);
                MCDMng.SaveJobSummary(settings);
            }

            // The document is marked dirty whether or not either save succeeded.
            DocMng.Dirty = true;
        }

        /// <summary>
        /// The file has a data and is not empty or untitled. It HAS been saved, so rename it.
        /// </summary>
        public void RenameCurrentDGSFile()
        {
            // The return value is empty when no rename took place, and then the file name and
            // pending flag are left unchanged.
            string fileName = DgsMng.FileRename(IsCurrentDataFileEmpty());
            if (!string.IsNullOrEmpty(fileName))
            {
                DocMng.SetFileName(fileName);

                ((FileFolderManager)(DgsMng.DGS)).FileRenamePending = false;
                // Outside cut navigation mode, the menu is refreshed after a short delay so it
                // shows the new name.
                if (!App.IsDGSMeltaDexOnly)
                    this.PostCommand("Menu.500", 250);
            }
        }

        /// <summary>
        /// These values are not sequential codes, so only the listed numbers are valid.
        /// </summary>
        enum RunTypes
        {
            NoType = 3405,
            Demonstration = 6709,
            Standard = 8749,
            Educational = 16573,
            Professional = 27899,
            Spare1 = 32597,
            Spare2 = 45973
        }

        /// <summary>
        /// This renames using the currently opened DGS/EE file path and name template - see DocMng.SetFileName(fileName).
        /// Just sets, no save now.
        /// </summary>
        /// <param name="fullpath">Path of last opened file.</param>
        /// <param name="backupType">Set true only if this is a new edit path made by a backup open type.</param>
        public void SetCurrentOpenFileNameAction(string fullpath, bool backupType)
        {
            // A backup open does not use its own path; it clears the last path and goes through
            // the usual naming rules.
            if (backupType == true)
            {
                ((FileFolderManager)(DgsMng.DGS)).ClearLastFilePath();
                SetCurrentFileNameAction();
            }
            else
            DocMng.SetFileName(fullpath);
        }
        public void SetCurrentFileNameAction()
        {
            string lastOpenedPath = DgsMng.GetLastDataFilePath();
            // With no last path, a valid name is made and stored.
            if (string.IsNullOrEmpty(lastOpenedPath))
            {
                DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName(true), true);
            }
            else if (DocMng.IsEmptyNewFile(lastOpenedPath))
            {
                // An empty new file, an existing last new file, or a new document whose last path
                // is present on disk is marked for renaming instead of overwriting.
                DgsMng.FileMng.SetRenameNow();
            }
            else if (((FileFolderManager)DgsMng.DGS).LastNewFileExists())
            {
                DgsMng.FileMng.SetRenameNow();
            }
            else if (DocMng.IsNewFile && System.IO.File.Exists(lastOpenedPath))
            {
                DgsMng.FileMng.SetRenameNow();
            }
            else//No error to produce an untitled/unnamed file.
            {
                // In any other case the name is cleared, so the document becomes untitled and the
                // last path is emptied.
                DgsMng.FileMng.NewFile = false;
                DocMng.SetFileName(null);
                ((FileFolderManager)(DgsMng.DGS)).SetLastFilePath("");
            }
        }
    }
}
