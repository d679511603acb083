using System;
using System.Collections;
using BaseDrawingEventArgs = Base.Drawing.MouseEventArgs;
using jaltaraPointD = JaltaRa.PointD;
using jaltaraPointI = JaltaRa.PointI;
using jaltaraPointW = JaltaRa.PointW;

namespace DrawTools
{
    /// <summary>
    /// ToolDGSCircleTrace
    /// </summary>
    internal class ToolDGSCircleTrace : ToolObject
    {
        #region Members
        /// <summary>
        /// Created once on first start and reused, so prompt state carries over between runs of the
        /// tool.
        /// </summary>
        ViewPromptManager promptMgr = null;
        /// <summary>
        /// A countdown that OnMouseMove lowers by one each move; while it is above 0, the arc
        /// preview only snaps to guide points.
        /// </summary>
        private int waitcount = 0;
        /// <summary>
        /// The last snapped mouse position; "Menu.900.901" stores a copy of it as the next traced
        /// point.
        /// </summary>
        jaltaraPointD CurrentWorldPoint = new jaltaraPointD();
        /// <summary>
        /// Traced points in the order taken; 1 sets the start, 2 switches to the arc tracker, 4 or
        /// more allow the arc to be created.
        /// </summary>
        ArrayList pointCount = new ArrayList();
        #endregion

        #region Constructors

        /// <summary>
        /// ToolDGSCircleTrace constructor.
        /// </summary>
        /// <param name="Appin"></param>
        /// <param name="data"></param>
        /// <param name="type"></param>
        public ToolDGSCircleTrace(App.AppManager Appin, string data, int type) : base(Appin)
        {
            // these are for all construct.
            this.Ex = data;
            this.ToolType = type;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Initial()
        /// </summary>
        public override void Initial()
        {
            // Here the base Initial runs first, so the settings below override whatever it sets.
            base.Initial();

            // set number of Windows
            this.Steps = 4;

            // set First Menu name
            this.AddFirstMenuName("Draw.Circle.Trace");

            this.AllowNewPoint = true;
            this.SnapPoint = SnapTypeAllowed.NoSnap;
            this.SnapGrid = SnapTypeAllowed.NoSnap;
        }

        /// <summary>
        /// ToolStart
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // New points are turned on both for the tool and in the program settings, because
            // tracing creates points.
            this.AllowNewPoint = this.App.PgmSet.AllowNewPoint = true;
            ResetTrackerOnReDraw = false;
            if (promptMgr == null)
            {
                promptMgr = new ViewPromptManagerCircleTrace(DGSToolPrompt.CircleTrace);
            }

            // Start the promptMgr
            promptMgr.Start(drawArea);

            // this is for all Tracker based classes.
            ClearTrackers();
            ArrayList al = new ArrayList();
            al.Add(new TrackerLine());
            // Tracker index 1 is the arc; "Menu.900.901" switches to it when the second point is
            // taken.
            al.Add(new TrackerArc3Point(true)); // We need to make sure we don't create a new arc so we can unattach this later.
            AddTrackers(al);

            // Tool Start
            base.ToolStart(func, drawArea);

            // Force Code for Circle Trace
            PointData.DefaultCode = "CIRCLEPT";
            // Points left from an earlier run are cleared, so a restart always counts from 1.
            pointCount.Clear();
            promptMgr.AddEntity(drawArea, "1", 12);
            promptMgr.AddEntity(drawArea, "1", 13);

            drawArea.DgsMng.DGSReadoutQD = 0;
            drawArea.DgsMng.SetReadoutQDXYZ(0);

            // The mandrel target becomes the start of the line preview until the first point is
            // taken.
            startPoint.Copy(drawArea.DcmMng.PanMng.MandrelTargetPoint);
            // Automatically go to next Step.
            promptMgr.PromptStep = 3;
            CurrentStep = promptMgr.PromptStep;

            // Need this to render the tracker when hit refresh.
            drawArea.MouseRefreshRequired = true;
        }

        /// <summary>
        /// ToolCancel
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            ToolResetBalloon(drawArea, ref promptMgr, this.currentConsoleLayerNo);

            // call init to reset the control variables
            Initial();
            drawArea.DcmMng.PaintMng.SetConsoleBuildRequested();
            drawArea.ClearSelectedToolKey("Menu.400.432");
            drawArea.PostCommandRebuildDelayWithConsole();
            return base.ToolCancel(drawArea);
        }

        /// <summary>
        /// ToolCancel
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // if BT, then keyboard was used, so resume it
            if (func == "keyboard")
            {
                // Returning false keeps the tool running when the cancel came from the keyboard.
                return false;
            }

            // Switch the prompt Balloon back to default
            // This is done by clicking on another tool which will reload the balloon
            if (string.IsNullOrEmpty(func) == true || func.StartsWith("Menu.400") == true)
            {
                ToolResetBalloon(drawArea, ref promptMgr, this.currentConsoleLayerNo);
            }
            drawArea.SetConsoleBuildRequested();

            return base.ToolCancel(drawArea, func);
        }

        /// <summary>
        /// ToggleSwitch
        /// </summary>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            bool status = false;
            // Do your thing

            if (data == "Menu.900.9999")
            {
                string prompt = "010";

                // Help text follows progress: "010" before any point, "020" while points are
                // taken, "030" once the arc can be created.
                if (CurrentStep == 4)
                {
                    prompt = "030";
                }
                else if (CurrentStep == 3)
                {
                    if (pointCount.Count <= 0)
                    {
                        prompt = "010";
                    }
                    else
                    {
                        prompt = "020";
                    }
                }

                drawArea.Owner.ShowBalloon("mc.CircleTrace.Help." + prompt);
                status = true;
            }
            else if (data == "Menu.900.901")
            {
                // A copy is stored, because CurrentWorldPoint is overwritten on every mouse move.
                pointCount.Add(new jaltaraPointD(CurrentWorldPoint));
                if (pointCount.Count > 8)
                {
                    // The prompt shows the number of the next point, so after 3 points it reads
                    // "4".
                    promptMgr.UpdateText((pointCount.Count + 1).ToString());
                }
                else
                {
                    promptMgr.UpdateText((pointCount.Count + 1).ToString());
                }
                drawArea.DgsMng.SetReadoutQDXYZ(0);
                if (pointCount.Count == 1)
                {
                    // The first taken point replaces the mandrel start, and the line preview
                    // entity is dropped.
                    startPoint.Copy(CurrentWorldPoint);
                    DestroyCurrentEntity();
                }
                if (pointCount.Count == 2)
                {
                    TrackerReset(drawArea);
                    this.currentTracker = 1;
                    // After the switch to the arc tracker, the next two moves only snap, so the
                    // preview does not jump.
                    waitcount = 2;
                }
                if (pointCount.Count == 3)
                {
                    TrackerReset(drawArea);
                }
                if (pointCount.Count == 4)
                {
                    promptMgr.ResetConsoleLayer(drawArea);

                    // Need this to render the tracker when hit refresh.
                    drawArea.MouseRefreshRequired = true;
                }
                // Any further points still count; step 4 only means the arc can now be created.
                if (pointCount.Count >= 4)
                {
                    CurrentStep = 4;
                }
                status = true;
            }
            else if (data == "Menu.900.902")
            {
                // At least four traced points are required; with fewer, "Menu.900.902" only resets
                // the tracker.
                if (this.CurrentStep == 4 && this.pointCount.Count >= 4)
                {
                    this.NewEntity(drawArea, new string[] { "NewArc" });
                    // The tool closes after an arc is created.
                    drawArea.ToolCancel();
                }

                TrackerReset(drawArea);
            }
            else if (data == "30.Reset.Or.Redraw")
            {
                status = false;
            }

            if (status == true)
            {
                drawArea.SelectConsoleButton(data, false);
                PostReDrawAll(drawArea);
            }

            return base.ToggleSwitch(drawArea, data);
        }

        /// <summary>
        /// NewEntity
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool bl = false;
            bool status = true;

            // Proces Arc or Line
            if (data[0].Contains("NewArc") == true)
            {
                PointData.Offset = drawArea.DgsMng.GetOffset();

                // Reset the control variable.
                if (Tracker.CurrentEntity != null && this.pointCount.Count > 3)
                {
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        // The arc is fitted to all traced points, and its three point numbers and
                        // positions are read from the result.
                        Tracker.TrackerDraw3PointArcAtInput(drawArea, this.pointCount);
                        Tracker.CheckDirectionAndAddGuides(drawArea);

                        // Must set DGS readQD variable for creating estrings
                        drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;

                        uint[] pns = new uint[]
                        {
                            Tracker.CurrentEntity.GetValidPointNo(0),
                            Tracker.CurrentEntity.GetValidPointNo(1),
                            Tracker.CurrentEntity.GetValidPointNo(2),
                        };
                        jaltaraPointW[] pws = new jaltaraPointW[]
                        {
                            Tracker.CurrentEntity.GetPointW(0),
                            Tracker.CurrentEntity.GetPointW(1),
                            Tracker.CurrentEntity.GetPointW(2),
                        };

                        // The tracker's 3-point arc is converted to a 2-point arc first; the
                        // tracker is then reset so its own preview entity is not kept.
                        this.ConvertArc3PointToArc2Point(drawArea, pns, pws);

                        TrackerReset(drawArea);

                        // The first point is replaced by the second, so the new arc runs from the
                        // middle point to the end point.
                        pns[0] = pns[1];
                        pws[0].Copy(pws[1]);

                        // Changed so that only the 2 last points used to create the 2 point arc
                        this.CreateNewArc(drawArea, drawArea.LayerMng, drawArea.MCDMng, pns, pws, PointData);

                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
            }

            // status is always true, so this method always returns true and the error balloon is
            // never shown.
            if (status == true)
            {
                bl = true;
            }
            else
            {
                drawArea.Owner.ShowBalloon("mc.Error.LineNotValid");
            }

            return bl;
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // The tracker, prompt layer, click data, current entity and guides are all cleared
            // together, so no old preview remains.
            Tracker.TrackerReset(drawArea);
            if (promptMgr != null)
            {
                promptMgr.ResetConsoleLayer(drawArea, this.currentConsoleLayerNo);
            }

            ClearLastPointData();
            ClearClickPointNumbers();
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }

        /// <summary>
        /// TrackerUpdate
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="handle"></param>
        /// <param name="clickPoint"></param>
        /// <param name="snapptno"></param>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, jaltaraPointD clickPoint, uint snapptno)
        {
            Tracker.TrackerUpdate(drawArea, handle, clickPoint, snapptno);
        }

        /// <summary>
        /// OnMouseDown
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="e"></param>
        public override void OnMouseDown(DrawAreaControl drawArea, BaseDrawingEventArgs e)
        {
            // Every mouse down first shows the help balloon for the current step.
            ToggleSwitch(drawArea, "Menu.900.9999");

            base.OnMouseDown(drawArea, e);
        }

        /// <summary>
        /// OnMouseMove
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="e"></param>
        public override void OnMouseMove(DrawAreaControl drawArea, BaseDrawingEventArgs e)
        {
            // Transform Screen pixel to World point
            jaltaraPointD clickPoint = drawArea.BackTrackMouseD(e.Location);
            jaltaraPointI ptI = new jaltaraPointI(e.Location);

            CurrentStep = CurrentEditControl();

            // The prompt manager exists only after ToolStart, so moves before then do nothing.
            if (promptMgr == null)
            {
                return;
            }

            // update the code for the console prompts
            if (this.promptMgr.IsConsolePrompt)
            {
                // Add the consoles points to the DGS Console Layer for display purposes.
                if (CurrentStep == 3)
                {
                    promptMgr.AddToConsoleLayer(drawArea, 12);
                }
                else if (CurrentStep == 4)
                {
                    promptMgr.AddToConsoleLayer(drawArea, 13);
                }
                // The prompt is redrawn on every move with the number of the next point, counting
                // from 1.
                promptMgr.UpdateText((pointCount.Count + 1).ToString());
                drawArea.PostCommand("Redraw.All.Console", 20);
            }

            // Fix for the arc3point cursor being too high with waitcount.
            if (Tracker.GetType() == typeof(TrackerArc3Point) && this.pointCount.Count >= 2 &&
                (waitcount > 0 || this.pointCount.Count > 3))
            {
                this.SnapGuidePoint(drawArea, ptI, ref clickPoint);
            }
            else if (Tracker.GetType() == typeof(TrackerArc3Point) && this.pointCount.Count == 2)
            {
                // The preview arc is drawn from the two points plus the cursor, and only when the
                // cursor is not on the last point, since a repeated point gives no arc.
                if (Tracker.CurrentEntity == null)
                {
                    ArrayList al = new ArrayList();
                    foreach (jaltaraPointD pd in this.pointCount)
                    {
                        al.Add(pd);
                    }

                    this.SnapGuidePoint(drawArea, ptI, ref clickPoint);
                    jaltaraPointD lastPt = (jaltaraPointD)al[al.Count - 1];
                    if (clickPoint.IsEqual(lastPt) == false)
                    {
                        al.Add(clickPoint);
                        Tracker.TrackerDraw3PointArcAtInput(drawArea, al);
                    }
                    else
                    {
                        // The cursor is still on the second point, so the countdown restarts and
                        // the preview waits for the mouse to move off it.
                        waitcount = 2;
                    }
                }

                this.SnapGuidePoint(drawArea, Tracker.CurrentEntity, 3, ptI, ref clickPoint);

                // Check the direction and add any guides if needed to the proper trackers.
                Tracker.CheckDirectionAndAddGuides(drawArea);

                // Must have corrrect readout.
                drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
            }
            else if (Tracker.GetType() == typeof(TrackerLine) && this.pointCount.Count < 2)
            {
                if (Tracker.IsValidCurrentEntity == false)
                {
                    // this is to keep the starting point from moving around.
                    jaltaraPointD pt = new jaltaraPointD(startPoint);
                    // Handle 1 is held at startPoint, so the line start stays fixed while its end
                    // follows the cursor.
                    Tracker.TrackerUpdate(drawArea, 1, pt, this.clickPointNos[1]);
                }

                Tracker.TrackerDrawLineMouseMove(drawArea, clickPoint, this.clickPointNos[0], this.clickPointNos[1]);

                // Snap to the guide point for handle 0 line to handle arc direction on the line entity.
                this.SnapGuidePoint(drawArea, Tracker.CurrentEntity, Tool.ToPointHandleLine, ptI, ref clickPoint);

                // Check the direction and add any guides if needed to the proper trackers.
                Tracker.CheckDirectionAndAddGuides(drawArea);
            }

            // With three or more points, the arc is fitted to all taken points on each move, so
            // the preview matches what "NewArc" will build.
            if (pointCount.Count > 2)
            {
                // Check the direction and add any guides if needed to the proper trackers.
                Tracker.TrackerDraw3PointArcAtInput(drawArea, this.pointCount);
                Tracker.CheckDirectionAndAddGuides(drawArea);

                // Must have corrrect readout.
                drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
            }

            // only has an effect with the 3 point arc as it's second point is set to match the first point at start.
            waitcount--;
            // Saved after snapping, so a taken point is the snapped position and not the raw mouse
            // position.
            CurrentWorldPoint.Copy(clickPoint);
            base.OnMouseMove(drawArea, e);
        }

        #endregion
    }
}
