/*
 * Traces a connected run of lines and arcs, trimming or extending each new entity to meet the one
 * before it, while a vector path mirrors the chain so it can later be closed back to its start.
 * ToggleSwitch moves CurrentStep through a six-step cycle, picks the line or arc tracker and calls
 * NewEntity to commit the tracked shape. NewEntity builds the entity inside an undo transaction
 * and passes it to JoinEntities, which takes the previous entity from the entities stack, fixes
 * the shared corner and rewrites the matching closePath nodes. Undo pops the stack and the last
 * path node together so they stay aligned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using JaltaRa;

using Base.Drawing;

using File_MCD;

using ControlBase.CaldeLin;

namespace DrawTools
{
    #region ToolLineArcTrace
    //
    class ToolDGSLineArcTrace : ToolObject
    {
        // Console entries shown by this tool
        enum ConsoleEntry
        {
            /// <summary>
            /// Each value is registered with promptMgr in ToolStart and chosen per step in
            /// OnMouseMove: Info or Query in step 1, Hint in steps 2 and 4, Gauge in step 3, Offset
            /// in step 5 and ArcTail in step 6.
            /// </summary>
            Info = 1,
            Hint = 2,
            Gauge = 3,
            Offset = 6,
            ArcTail = 7,
            Query = 8
        }

        // Indexes of the trackers added in ToolStart: the line first, then the arc
        enum Line_Or_Arc
        {
            /// <summary>
            /// Line must stay 0 and Arc 1, because ToolStart adds the TrackerLine first and the
            /// TrackerArc3Point second, and currentTracker is set from these values.
            /// </summary>
            Line = 0,
            Arc = 1
        }

        /// <summary>
        /// Created on the first ToolStart. While it is non-null, the setup block in ToolStart is
        /// skipped, and while it is null OnMouseMove returns before doing any tracking.
        /// </summary>
        ViewPromptManager promptMgr = null;
        
        //
        // Gets the entities last constructed
        // and pushed onto this stack.
        Stack<Entity> entities = 
          new Stack<Entity>(16);

        /// <summary>
        /// Cleared together with entities and closePath when ToolStart builds the trackers.
        /// </summary>
        DrawPath path = new DrawPath("", "String");

        // when closing is requested
        // these are the connecting points
        // used to join the end of the path
        // to the first point in the path
        VectorPathBase closePath = new VectorPathBase();

        //
        int waitcount = 0;
        public bool Join2Points = true;
        //
        #region Constructor
        //
        public ToolDGSLineArcTrace(DrawTools.App.AppManager Appin,
            string data, int type)
            : base(Appin)
        {
            // Ex keeps the construction data. ToolStart adds the "05.Allow.New.Points" form switch
            // only when Ex is null or empty.
            Ex = data;
            ToolType = type;
        }
        #endregion

        //
        #region Basic Overrides
        //
        public override void Initial()
        {
            // ToolCancel(drawArea) calls Initial again, so these settings are restored after every
            // full cancel, and Steps stays at the six steps ToggleSwitch cycles through.
            base.Initial();
            //
            // Two entities are created in this tool
            //
            Steps = 6;
            AddFirstMenuName("Draw.Line.Trace");
            AllowNewPoint = true;
            // Point and grid snapping are both off. OnMouseMove does its own guide snapping
            // through SnapGuidePoint while a line or arc is tracked.
            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
        }
        //
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // base.ToolStart runs on every start, and again inside the setup block below once the
            // trackers and the trace state have been rebuilt.
            base.ToolStart(func, drawArea);
            //
            AllowNewPoint =
              App.PgmSet.AllowNewPoint = true;
            ResetTrackerOnReDraw = false;
            //
            if (promptMgr == null)
            {
                // The setup below runs only while promptMgr is null. ToolResetBalloon receives
                // promptMgr by ref, so whether a later start repeats this setup depends on what
                // that call does to it.
                promptMgr = new ViewPromptManagerLineArcTrace(
                    DGSToolPrompt.LineArcTrace);
                promptMgr.Start(drawArea);
                //
                ClearTrackers();
                // Order matters: the line tracker goes in at index 0 and the 3-point arc tracker
                // at index 1, matching Line_Or_Arc.
                ArrayList arry = new ArrayList();
                arry.Add(new TrackerLine());
                arry.Add(new TrackerArc3Point());
                AddTrackers(arry);
                //
                path.Clear();
                entities.Clear();
                closePath.Clear();

                //
                LastEntity = null;
                base.ToolStart(func, drawArea);
                //
                // This is the default layer for this tool - campaign session code
                PointData.SetFieldCodeLayer(drawArea, MC_Constants.DGS_CODE_JOIN_ANY);
                //
                // This form switch
                if (string.IsNullOrEmpty(Ex))
                {
                    // The form switch is added only when the tool was built without extra data in
                    // Ex.
                    AddFormSwitch(drawArea, "05.Allow.New.Points", true);
                }
                // Add pre-defined entities to the console layer
                // So we don't have to draw members of the group entity
                // to the Console View and can just change its display
                // attributes as necessary
                promptMgr.AddEntity(drawArea, null, (int)ConsoleEntry.Info);
                promptMgr.AddEntity(drawArea, null, (int)ConsoleEntry.Hint);
                promptMgr.AddEntity(drawArea, null, (int)ConsoleEntry.Gauge);
                promptMgr.AddEntity(drawArea, null, (int)ConsoleEntry.Offset);
                promptMgr.AddEntity(drawArea, null, (int)ConsoleEntry.ArcTail);
                promptMgr.AddEntity(drawArea, null, (int)ConsoleEntry.Query);
                
                // Let the console show
                // our console layer
                drawArea.DgsMng.SetConsoleReadouts("Start", "ToolLineArcTrace");
                drawArea.MouseRefreshRequired = true;
            }
        }
        //
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Order of a full cancel: reset the balloon and console layer, restore settings
            // through Initial, request a console rebuild, then run the base cancel.
            ToolResetBalloon(drawArea, ref promptMgr, currentConsoleLayerNo);
            Initial();
            drawArea.SetConsoleBuildRequested();
            return base.ToolCancel(drawArea);
        }
        //
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // A keyboard cancel returns false straight away and never reaches the base cancel, so
            // the trace, the stack and closePath are left as they are.
            if (func == "keyboard")
            {
                return false;
            }
            if (func == "Undo")
            {
                // Undo drops the newest joined entity and the last closePath node together, so the
                // stack top and the path end describe the same segment for the next JoinEntities.
                // The Count check keeps Pop off an empty stack.
                if (entities.Count > 0)
                {
                    entities.Pop();
                }
                closePath.RemoveNode();
            }
            else if (func == "Redo")
            {
            }
            else if (string.IsNullOrEmpty(func) ||
                     func.StartsWith("Menu.400"))
            {
                // A null or empty func, or any command starting with Menu.400, resets the balloon
                // as a full cancel does. Redo and any other value only request the console rebuild
                // below.
                ToolResetBalloon(drawArea, ref promptMgr, currentConsoleLayerNo);
            }
            // Every cancel that gets this far asks for a console rebuild before the base cancel
            // runs.
            drawArea.DcmMng.PaintMng.SetConsoleBuildRequested();
            return base.ToolCancel(drawArea, func);
        }
        //
        public override void ToolReDraw(DrawAreaControl dac)
        {
            if (promptMgr != null)
            {
                // Console prompt entries are added back on every redraw, before the base redraw.
                // Nothing is added until ToolStart has created promptMgr.
                promptMgr.AddToConsoleLayer(dac);
            }
            base.ToolReDraw(dac);
        }
        //
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // Drives the step machine from console commands. Arc Head starts at step 2 and Arc
            // Tail at step 4. Gauge or Offset then advances each route: 2 to 3 and 3 to a
            // committed line, or 4 to 5, 5 to 6 and 6 to a committed arc. Every commit returns to
            // step 1.
            bool ret = false;
            PointD p1, p2;
            uint pno1, pno2;
            string help;
            //
            switch (data)
            {
                // Gauge and Offset share one handler, and the branch is chosen only by
                // CurrentStep. A step with no matching branch, such as step 1, just resets the
                // tracker.
                case "Menu.900.901": // Gauge
                case "Menu.900.902": // Offset
                    if (CurrentStep == 2)
                    {
                        // startPoint is set to the mandrel target point. OnMouseMove pins the line
                        // tracker's handle 1 to startPoint during step 5, so the line grows from
                        // there.
                        startPoint.Copy(drawArea.DcmMng.PanMng.MandrelTargetPoint);
                        currentTracker = (int)Line_Or_Arc.Line;
                        CurrentStep = 3;
                        TrackerReset(drawArea);
                    }
                    //
                    // was 3 point arc
                    else if (CurrentStep == 3)
                    {
                        // Step 3 commits the tracked line. CurrentStep becomes 1 even when
                        // NewEntity fails and shows its error balloon.
                        currentTracker = (int)Line_Or_Arc.Line;
                        NewEntity(drawArea, new string[] { "NewLine" });
                        CurrentStep = 1;
                    }
                    //
                    // gauge was at Line Arc Head
                    else if (CurrentStep == 4)
                    {
                        startPoint.Copy(drawArea.DcmMng.PanMng.MandrelTargetPoint);
                        currentTracker = (int)Line_Or_Arc.Line;
                        CurrentStep = 5;
                        TrackerReset(drawArea);
                    }
                    //
                    // was 2 point line at LStep 5
                    else if (CurrentStep == 5)
                    {
                        // The line's two points and point numbers are read before currentTracker
                        // switches to the arc index. They are then written into the first two
                        // handles of the tracker now selected, so the arc starts on the traced
                        // line.
                        p1 = Tracker.CurrentEntity.GetPointD(0);
                        pno1 = Tracker.CurrentEntity.GetPointNo(0);
                        p2 = Tracker.CurrentEntity.GetPointD(1);
                        pno2 = Tracker.CurrentEntity.GetPointNo(1);
                        currentTracker = (int)Line_Or_Arc.Arc;
                        Tracker.SetTrackerPoint(0, p1, pno1);
                        Tracker.SetTrackerPoint(1, p2, pno2);
                        CurrentStep = 6;
                        // waitcount holds off the arc drawing in OnMouseMove for the next few
                        // moves. See the worked count there.
                        waitcount = 3;
                    }
                    //
                    // previous was draw arc
                    else if (CurrentStep == 6 &&
                         Tracker.CurrentEntity != null)
                    {
                        // The arc is committed only when the tracker holds an entity. Otherwise
                        // step 6 is kept and only the reset below runs.
                        currentTracker = (int)Line_Or_Arc.Arc;
                        NewEntity(drawArea, new string[] { "NewArc" });
                        CurrentStep = 1;
                    }
                    // Every Gauge or Offset press ends here, whichever branch ran or none.
                    // TrackerReset also clears the click point numbers, the last point data and
                    // the tracker's current entity.
                    TrackerReset(drawArea);
                    ret = true;
                    break;
                case "Menu.900.903": // Arc Head
                    // Arc Head selects the line tracker and step 2. In that step OnMouseMove keeps
                    // copying the mouse position into startPoint until Gauge or Offset replaces it
                    // with the mandrel target point.
                    currentTracker = (int)Line_Or_Arc.Line;
                    TrackerReset(drawArea);
                    CurrentStep = 2;
                    ret = true;
                    break;
                case "Menu.900.904": // Arc Tail
                    // Arc Tail uses the same line tracker but enters at step 4, which has its own
                    // help text and leads to the arc in step 6.
                    currentTracker = (int)Line_Or_Arc.Line;
                    CurrentStep = 4;
                    TrackerReset(drawArea);
                    ret = true;
                    break;
                case "Menu.900.905": // Planform
                    // Planform closes the path back to its start, once the path can close. ret
                    // stays false, so a plain redraw follows instead of the mouse refresh.
                    if (closePath.ClosePossible())
                    {
                        NewEntity(drawArea, new string[] { "Close" });
                    }
                    TrackerReset(drawArea);
                    break;
                //
                case "Menu.900.9999": // OnMouseDown ToolbarButton
                    // The help id follows the step. Steps 2 to 5 map to "02" to "05", and step 1,
                    // step 6 or any other value fall back to "01". For example, step 6 shows
                    // mc.LineTrace.Help.01.
                    help = "01";
                    switch (CurrentStep)
                    {
                        case 2:
                            help = "02";
                            break;
                        case 3:
                            help = "03";
                            break;
                        case 4:
                            help = "04";
                            break;
                        case 5:
                            help = "05";
                            break;
                    }
                    drawArea.Owner.ShowBalloon("mc.LineTrace.Help." + help);
                    ret = true;
                    break;
                default:
                    break;
            }
            //
            // Redraw only this section
            if (data.StartsWith("Menu"))
            {
                // Every command starting with Menu, handled or not, is passed to
                // SelectConsoleButton with false.
                drawArea.SelectConsoleButton(data, false);
            }
            if (ret)
            {
                // Handled commands get a redraw with mouse refresh plus a full redraw posted with
                // 50. Planform and unhandled commands only post a full redraw.
                drawArea.SetRedrawAndMouseRefresh();
                drawArea.PostCommandReDrawAll(50);
            }
            else
            {
                PostReDrawAll(drawArea);
            }
            // The base ToggleSwitch result is what the caller gets; ret only chooses the redraw
            // style above.
            return base.ToggleSwitch(drawArea, data);
        }
        //
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // Commits one shape, chosen by data[0]. "Close" joins the path end back to its start
            // through the close point, "NewLine" stores the tracked line and "NewArc" stores the
            // tracked arc. Each is built inside an undo transaction, and the line and arc cases
            // are joined to the previous entity through JoinEntities.
            bool ret = false;
            bool finished = true;

            // Work is done only when the tracker holds an entity or Close is asked for. With
            // neither, finished stays true and the method returns true without building anything.
            if (Tracker.CurrentEntity != null ||
                data[0].Contains("Close"))
            {
                // The console offset and the tracker's arc reversal flag are copied into PointData
                // before any branch, so every entity created below carries them.
                PointData.Offset = drawArea.DgsMng.GetOffset();
                PointData.ArcReversed = Tracker.ArcReversed;

                // Close rebuilds the first and last segments of closePath so they meet at a shared
                // close point. There are four cases: line and line, arc and arc, line first with
                // arc last, and arc first with line last.
                if (data[0].Contains("Close"))
                {
                    //
                    // create line from 
                    // end of path to start of path
                    ArrayList pnos = new ArrayList();
                    PointD p0 = new PointD();
                    bool valid = false;
                    
                    // If the path cannot close
                    // we get no points to use!
                    closePath.GetClosePoint(ref p0, ref valid);

                    //
                    char returnedCode = '1';
                    // Both codes stay '1' unless the matching closePath node is an arc, in which
                    // case they take the node's Type. The four branches below are chosen by
                    // whether each code is '1' or not.
                    char lastCode = '1';
                    // i indexes the last vertex, so lasts describes the final segment from vertex
                    // i-1 to i, and peras describes the first segment from vertex 0 to 1. Index 2
                    // of each array is filled only for arcs, with the node's center.
                    int i = closePath.Count - 1;
                    PointD[] peras = new PointD[3], 
                        lasts = new PointD[3];

                    // CurrentNode is read right after GetVertex is called with true, and is used
                    // as the node of the segment that ends at that vertex.
                    peras[0] = closePath.GetVertex(0);
                    peras[1] = closePath.GetVertex(1, true);
                    if (closePath.CurrentNode.IsArc)
                    {
                        returnedCode = closePath.CurrentNode.Type;
                        peras[2] = closePath.CurrentNode.CenterPointD;
                    }
                    lasts[0] = closePath.GetVertex(i - 1);
                    lasts[1] = closePath.GetVertex(i, true);
                    if (closePath.CurrentNode.IsArc)
                    {
                        lastCode = closePath.CurrentNode.Type;
                        lasts[2] = closePath.CurrentNode.CenterPointD;
                    }
                    //
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        //
                        long startpos;
                        // The close point p0 becomes a world point first. closept is the point
                        // number at which the rebuilt first and last segments meet.
                        uint closept = FindAddNewWorldPoint(drawArea,
                            drawArea.MCDMng, p0.X, p0.Y,
                            PointData, 0);

                        Entity ent = null;

                        // When both ends are lines, each old line is removed and redrawn with p0
                        // as its outer end: the first from p0 to peras[1], the last from lasts[0]
                        // to p0. clickPointNos is read after each removal for the point numbers
                        // the new line keeps.
                        if (returnedCode == lastCode &&
                            returnedCode == '1')
                        {
                            // Delete old line
                            startpos = GeometryTools.RemoveLineByCoords(
                                drawArea.MCDMng, drawArea.LayerMng,
                                peras, clickPointNos);

                            // Add the new line
                            ent = new DrawLine(drawArea,
                                p0.X,
                                p0.Y,
                                peras[1].X, peras[1].Y);
                            CreateNewUniqueLine(ent,
                                closept, clickPointNos[1], startpos);
                            // The point number of the end replaced by p0 is gathered in pnos, so
                            // CleanUpPoints can handle it after the branches.
                            pnos.Add(clickPointNos[0]);

                            // Delete old line
                            startpos = GeometryTools.RemoveLineByCoords(
                                drawArea.MCDMng, drawArea.LayerMng,
                                lasts, clickPointNos);

                            // Add the new line
                            ent = new DrawLine(
                                drawArea,
                                lasts[0].X, lasts[0].Y,
                                p0.X,
                                p0.Y);
                            CreateNewUniqueLine(ent,
                                clickPointNos[0], closept, startpos);
                            pnos.Add(clickPointNos[1]);
                        }
                        else if (returnedCode != '1' &&
                                 lastCode != '1')
                        {
                            // When both ends are arcs and GetClosePoint reported valid, the arcs
                            // are joined by a new tangent line. Each arc is then rebuilt to end on
                            // its tangent point.
                            if (valid)
                            {
                                File_MCD.MCfilept[] output1 =
                                    new MCfilept[3];
                                File_MCD.MCfilept[] output2 =
                                    new MCfilept[3];
                                PointD[] output3 = new PointD[3];
                                PointD[] output4 = new PointD[3];

                                // Delete old
                                startpos = GeometryTools.RemoveArcByCoords(
                                    drawArea.MCDMng, drawArea.LayerMng,
                                    peras, clickPointNos);

                                drawArea.MCDMng.GetMCPointVertices(
                                    clickPointNos, output1);
                                // The vertices of each removed arc are read through clickPointNos
                                // right after its removal, so output1 and output3 hold the first
                                // arc and output2 and output4 hold the last.
                                GeometryTools.GetPointVectors(output1, output3);

                                //Delete old
                                startpos = GeometryTools.RemoveArcByCoords(
                                    drawArea.MCDMng, drawArea.LayerMng,
                                    lasts, clickPointNos);

                                drawArea.MCDMng.GetMCPointVertices(
                                    clickPointNos, output2);
                                GeometryTools.GetPointVectors(output2, output4);

                                // pnos is emptied, so the tangent case passes no point numbers to
                                // CleanUpPoints.
                                pnos.Clear();

                                //This is code to draw line between two arcs of the old figure
                                double d1 = peras[0].Length(peras[2]);
                                double d2 = lasts[0].Length(lasts[2]);
                                // d1 and d2 are the radii, measured from vertex 0 to the center.
                                // cp is the path's first vertex and is passed as the tangent
                                // reference point.
                                PointW[] pts = { new PointW(), new PointW() };
                                PointW cp = new PointW(closePath.GetVertex(0));
                                // The larger arc's vertices go second with true. For example,
                                // radii of 12 and 5 give TangentBetweenTwoArcs(cp, pts, output2,
                                // output1, true), while 5 and 12 give TangentBetweenTwoArcs(cp,
                                // pts, output1, output2, false).
                                if (SurveyMaths.isgreaterthan(d1, d2))
                                {
                                    GeometryTools.TangentBetweenTwoArcs(
                                        cp, pts, output2, output1, true);
                                }
                                else
                                {
                                    GeometryTools.TangentBetweenTwoArcs(
                                        cp, pts, output1, output2, false);
                                }
                                
                                // The rebuilt arcs below use clickPointNos[0] and [1] as the
                                // tangent line's end point numbers, so both are cleared before
                                // CreateNewLine and read after it.
                                clickPointNos[0] = clickPointNos[1] = 0;
                                CreateNewLine(drawArea, drawArea.LayerMng,
                                    drawArea.MCDMng, clickPointNos,
                                    pts, PointData, null);

                                // The last closePath node is removed now that the tangent line
                                // stands between the two arcs.
                                closePath.GetEntityType();
                                closePath.RemoveNode(); 

                                #region recreating arc 1  && arc 2
                                PointD p = new PointD(pts[0]);
                                PointD q = new PointD(pts[1]);
                                // p becomes whichever tangent point is nearer output3[2] and ends
                                // the first arc, and q ends the last arc. For example, if pts[1]
                                // is 3 from output3[2] and pts[0] is 9, then p is pts[1] and q is
                                // pts[0].
                                if (output3[2].Length(pts[1]) < output3[2].Length(pts[0]))
                                {
                                    p.Copy(pts[1]);
                                    q.Copy(pts[0]);
                                }
                                // Create arc
                                if (returnedCode == Tool.CW)
                                {
                                    // The CW case and the other case only swap the arc's from and
                                    // to points. Both are stored with Tool.CCW, so the direction
                                    // is carried by point order, with output1[2] as the center's
                                    // point number.
                                    ent = new Draw2PointArc(drawArea,
                                        peras[1].X, peras[1].Y, p.X, p.Y,
                                        peras[2].X, peras[2].Y);
                                    CreateNewUniqueLine(ent, output1[1].ptno,
                                        clickPointNos[0], output1[2].ptno,
                                        startpos, Tool.CCW);
                                }
                                else
                                {
                                    ent = new Draw2PointArc(drawArea,
                                        p.X, p.Y, peras[1].X, peras[1].Y,
                                        peras[2].X, peras[2].Y);
                                    CreateNewUniqueLine(ent, clickPointNos[0],
                                        output1[1].ptno, output1[2].ptno,
                                        startpos, Tool.CCW);
                                }
                                // Create arc
                                if (lastCode == Tool.CW)
                                {
                                    // The same swap is used for the last arc, now centered on
                                    // lasts[2] with output2[2] as the center point number.
                                    ent = new Draw2PointArc(drawArea,
                                        q.X, q.Y, lasts[0].X, lasts[0].Y,
                                        lasts[2].X, lasts[2].Y);
                                    CreateNewUniqueLine(ent, clickPointNos[1],
                                        output2[0].ptno, output2[2].ptno,
                                        startpos, Tool.CCW);
                                }
                                else
                                {
                                    ent = new Draw2PointArc(drawArea,
                                        lasts[0].X, lasts[0].Y, q.X, q.Y,
                                        lasts[2].X, lasts[2].Y);
                                    CreateNewUniqueLine(ent, output2[0].ptno,
                                        clickPointNos[1], output2[2].ptno,
                                        startpos, Tool.CCW);
                                }
                                #endregion
                            }
                            else
                            {
                                //
                                // Delete old
                                startpos = GeometryTools.RemoveArcByCoords(
                                    drawArea.MCDMng, drawArea.LayerMng,
                                    peras, clickPointNos);

                                // Create arc
                                if (returnedCode == Tool.CW)
                                {
                                    // Without a valid tangent, both arcs are cut at p0. The first
                                    // arc runs between peras[1] and p0 and the last between
                                    // lasts[0] and p0, with the order swapped for CW as above.
                                    // clickPointNos[2] supplies the center's point number.
                                    ent = new Draw2PointArc(drawArea,
                                        peras[1].X, peras[1].Y,
                                        p0.X, p0.Y,
                                        peras[2].X, peras[2].Y);
                                    CreateNewUniqueLine(ent,
                                        clickPointNos[1], closept,
                                        clickPointNos[2], startpos,
                                        Tool.CCW);
                                }
                                else
                                {
                                    ent = new Draw2PointArc(drawArea,
                                        p0.X, p0.Y,
                                        peras[1].X, peras[1].Y,
                                        peras[2].X, peras[2].Y);
                                    CreateNewUniqueLine(ent,
                                        closept, clickPointNos[1],
                                        clickPointNos[2], startpos,
                                        Tool.CCW);
                                }
                                // The old point numbers go to pnos as in the line case: index 0
                                // after the first arc and index 1 after the last.
                                pnos.Add(clickPointNos[0]);

                                // Delete old
                                startpos = GeometryTools.RemoveArcByCoords(
                                    drawArea.MCDMng, drawArea.LayerMng,
                                    lasts, clickPointNos);

                                // Create arc
                                if (lastCode == Tool.CW)
                                {
                                    ent = new Draw2PointArc(drawArea,
                                        lasts[0].X, lasts[0].Y,
                                        p0.X, p0.Y,
                                        lasts[2].X, lasts[2].Y);
                                    CreateNewUniqueLine(ent,
                                        clickPointNos[0], closept,
                                        clickPointNos[2], startpos, Tool.CCW);
                                }
                                else
                                {
                                    ent = new Draw2PointArc(drawArea,
                                        p0.X, p0.Y,
                                        lasts[0].X, lasts[0].Y,
                                        lasts[2].X, lasts[2].Y);
                                    CreateNewUniqueLine(ent,
                                        closept, clickPointNos[0],
                                        clickPointNos[2], startpos, Tool.CCW);
                                }
                                pnos.Add(clickPointNos[1]);
                            }
                        }
                        else if (returnedCode == '1' &&
                                 lastCode != '1')
                        {
                            // Delete old line
                            startpos = GeometryTools.RemoveLineByCoords(
                                drawArea.MCDMng, drawArea.LayerMng,
                                peras, clickPointNos);

                            // Add new line
                            ent = new DrawLine(drawArea,
                                p0.X, p0.Y,
                                peras[1].X, peras[1].Y);
                            // When the first end is a line and the last an arc, the line is
                            // redrawn from p0 to peras[1]. The arc is then cut at p0, with its CW
                            // code choosing the point order.
                            CreateNewUniqueLine(ent,
                                closept, clickPointNos[1], startpos);
                            pnos.Add(clickPointNos[0]);

                            //
                            // Delete old line
                            startpos = GeometryTools.RemoveArcByCoords(
                                drawArea.MCDMng, drawArea.LayerMng,
                                lasts, clickPointNos);

                            // Create arc
                            if (lastCode == Tool.CW)
                            {
                                ent = new Draw2PointArc(drawArea,
                                    lasts[0].X, lasts[0].Y,
                                    p0.X, p0.Y,
                                    lasts[2].X, lasts[2].Y);
                                CreateNewUniqueLine(ent, clickPointNos[0],
                                    closept, clickPointNos[2],
                                    startpos, Tool.CCW);
                            }
                            else
                            {
                                ent = new Draw2PointArc(drawArea,
                                    p0.X, p0.Y,
                                    lasts[0].X, lasts[0].Y,
                                    lasts[2].X, lasts[2].Y);
                                CreateNewUniqueLine(ent, closept,
                                    clickPointNos[0], clickPointNos[2],
                                    startpos, Tool.CCW);
                            }
                            pnos.Add(clickPointNos[1]);
                        }
                        else if (lastCode == '1' &&
                                 returnedCode != '1')
                        {
                            // Delete old line
                            startpos = GeometryTools.RemoveLineByCoords(
                                drawArea.MCDMng, drawArea.LayerMng,
                                lasts, clickPointNos);

                            // Add line
                            ent = new DrawLine(drawArea,
                                lasts[0].X, lasts[0].Y,
                                p0.X, p0.Y);
                            // This is the mirror of the case above: the last line is redrawn from
                            // lasts[0] to p0, and the first arc is cut at p0.
                            CreateNewUniqueLine(ent, clickPointNos[0],
                                closept, startpos);
                            pnos.Add(clickPointNos[1]);

                            // Delete old
                            startpos = GeometryTools.RemoveArcByCoords(
                                drawArea.MCDMng, drawArea.LayerMng,
                                peras, clickPointNos);

                            // Create new arc
                            if (returnedCode == Tool.CW)
                            {
                                ent = new Draw2PointArc(drawArea,
                                    peras[1].X, peras[1].Y,
                                    p0.X, p0.Y,
                                    peras[2].X, peras[2].Y);
                                CreateNewUniqueLine(ent, clickPointNos[1],
                                    closept, clickPointNos[2],
                                    startpos, Tool.CCW);
                            }
                            else
                            {
                                ent = new Draw2PointArc(drawArea,
                                    p0.X, p0.Y,
                                    peras[1].X, peras[1].Y,
                                    peras[2].X, peras[2].Y);
                                CreateNewUniqueLine(ent, closept,
                                    clickPointNos[1], clickPointNos[2],
                                    startpos, Tool.CCW);
                            }
                            pnos.Add(clickPointNos[0]);
                        }

                        // Time saver
                        drawArea.LayerMng.CleanUpPoints(drawArea.MCDMng, pnos);
                        //
                        if (drawArea.IsDGSMeltaDexOnly)
                        {
                            // When IsDGSMeltaDexOnly is set, a string is built from p0 and closept
                            // using a copy of the click point numbers, and the square codes are
                            // set afterwards.
                            drawArea.LayerMng.CreateStringAutomatically(
                                drawArea, p0,
                                closept, CopyClickPointNumbers());
                            drawArea.SetSquareCodes();
                        }
                        // The commit comes after the point cleanup, so the removals, the new
                        // segments and the cleanup are all one undo step.
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }

                    // Closing ends the tool through ToolCancel once the transaction is committed,
                    // so the trace cannot be extended after a close.
                    drawArea.ToolCancel();
                    finished = true;
                }
                // new line
                else if (data[0].Contains("NewLine"))
                {
                    // The line is built from the tracker entity and the point numbers
                    // clickPointNos collected while the line tracker was active.
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        uint[] pnos = { clickPointNos[0], clickPointNos[1] };
                        PointW[] pts = { new PointW(), new PointW() };
                        // If CreateNewLine rejects the line, the transaction is cancelled and
                        // nothing is joined. finished is set to false, so the method shows
                        // mc.Error.LineNotValid and returns false.
                        if (CreateNewLine(drawArea, drawArea.LayerMng,
                            drawArea.MCDMng, pnos, pts, PointData,
                            Tracker.CurrentEntity))
                        {
                            JoinEntities(drawArea);
                            UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                        else
                        {
                            UndoRedoManager.Cancel();
                            finished = false;
                        }
                    }
                }
                // new arc
                else if (data[0].Contains("NewArc"))
                {
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        // The point numbers and world points are read from the arc tracker's three
                        // handles before the tracker entity is destroyed below.
                        uint[] pno = { 
                                   Tracker.CurrentEntity.GetValidPointNo(0),
                                   Tracker.CurrentEntity.GetValidPointNo(1),
                                   Tracker.CurrentEntity.GetValidPointNo(2)
                             };
                        PointW[] pts = {
                                  Tracker.CurrentEntity.GetPointW(0),
                                  Tracker.CurrentEntity.GetPointW(1),
                                  Tracker.CurrentEntity.GetPointW(2)
                                  };

                        // This is done so that when drawing arcs
                        // in opposite direction the point locations
                        // are not incorrect as they don't actually
                        // change their positions when clockwise or
                        // anti-clockwise is clicked on.
                        // So there must be some manipulation done
                        // so that the positions are switched appropriately.
                        ConvertArc3PointToArc2Point(drawArea, pno, pts);
                        // The tracker entity is destroyed before CreateNewArc, which builds the
                        // stored arc from the converted pno and pts.
                        Tracker.DestroyCurrentEntity();
                        CreateNewArc(drawArea, drawArea.LayerMng,
                            drawArea.MCDMng, pno, pts, PointData);
                        // JoinEntities runs inside the transaction, so undoing the arc also undoes
                        // the trim of the previous entity.
                        JoinEntities(drawArea);
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
            }
            // finished is false only when CreateNewLine failed. Close, NewArc and the no-work case
            // all return true.
            if (finished)
            {
                ret = true;
            }
            else
            {
                drawArea.Owner.ShowBalloon("mc.Error.LineNotValid");
            }

            return ret;
        }
        //
        bool JoinEntities(DrawAreaControl drawArea)
        {
            // Joins LastEntity, the entity just created, to the entity on top of the stack. It
            // finds the shared corner (a line and line intersection, a line and arc intersection,
            // or an arc and arc close point or tangent line), trims both to it, and replaces the
            // last closePath node with the trimmed previous segment followed by the new one. It
            // always returns true.
            ArrayList pnos;
            double x, y;
            Entity ent, ent2, ent3;
            MCfilept[] p, q;
            PointD[] output1, output2;

            // This will be when the very first
            // entity is last in the entities stack
            if (entities.Count == 0)
            {
                // The first entity is pushed and closePath starts its temporary objects before any
                // segment is added.
                entities.Push(LastEntity);
                //
                closePath.StartTemporaryObjects();
                PointD[] pts = LastEntity.GetAllPoints();
                // The exact type decides the segment kind. Anything that is not exactly DrawLine
                // is added as an arc.
                if (LastEntity.GetType() == typeof(DrawLine))
                {
                    closePath.AddLineSegments(pts);
                }
                else
                {
                    // The arc's points go in the order pts[0], pts[2], pts[1], along with the
                    // mandrel target point.
                    closePath.AddArcSegments(
                        drawArea.DcmMng.PanMng.MandrelTargetPoint, 0,
                        new PointD[] { pts[0], pts[2], pts[1] }, 0);
                }
                return true;
            }

            // Get all the points from each of the two entities
            pnos = new ArrayList();
            x = 0;
            y = 0;
            // ent is the previous entity, read from the stack top without popping it, and ent2 is
            // the new one. ent3 records LastEntity after the first trim and decides what is pushed
            // at the end.
            ent = entities.Peek();
            ent2 = LastEntity;
            ent3 = null;

            // Get point structures from MC_FILE
            p = new MCfilept[3];
            q = new MCfilept[3];
            output1 = new PointD[3];
            output2 = new PointD[3];

            // Types are compared exactly, so a combination other than DrawLine and Draw2PointArc
            // matches no branch: nothing is trimmed or pushed, and pnos stays empty.
            if (ent.GetType() == typeof(DrawLine) &&
                LastEntity.GetType() == typeof(DrawLine))
            {
                // Both entities must yield their MC vertices. Otherwise the branch body is
                // skipped, ent3 stays null and nothing is pushed.
                if (ent.GetMCPointVertices(ref p[0], ref p[1]) &&
                    ent2.GetMCPointVertices(ref q[0], ref q[1]))
                {
                    // The old end point numbers of both lines are gathered for CleanUpPoints at
                    // the end of the method.
                    pnos.Add(p[0].ptno);
                    pnos.Add(p[1].ptno);
                    pnos.Add(q[0].ptno);
                    pnos.Add(q[1].ptno);

                    // Use same point even though the line points
                    // have been exchanged between end points
                    if (SurveyMaths.linesIntersect(p[0].east, p[0].north,
                        p[1].east, p[1].north,
                        q[0].east, q[0].north,
                        q[1].east, q[1].north,
                        ref x, ref y, true, true, true))
                    {
                        //
                        if (Utility.InRange(x) && Utility.InRange(y))
                        {
                            // Recalculate the line ordinates
                            // dependent upon which of the two
                            // points that form the line are closest
                            // to the intersection
                            double[] pts1 = { p[0].east, p[0].north, 
                                              p[1].east, p[1].north};
                            //
                            closePath.FindAndSetContiguoseLineEnd(pts1, clickPointNos,
                                          x, y, p[0].ptno, p[1].ptno);

                            // Code already set in FindAndSet..
                            TrimExtendLineArc(drawArea, null, pts1,
                                PointData.DefaultCode, false, false, PointData);

                            // Set the end point
                            ent3 = LastEntity;
                            // The last path node still holds the untrimmed previous line. It is
                            // removed and re-added with pts1, and then the trimmed new line is
                            // appended.
                            closePath.RemoveNode();
                            closePath.AddContiguoseLineSegment(pts1);

                            // Now do the same for the next line
                            double[] pts2 = { q[0].east, q[0].north, 
                                              q[1].east, q[1].north};

                            // The new line gets the same trim, with its own two point numbers and
                            // the same intersection.
                            GeometryTools.FindAndSetTheCorrectLineEnd(
                                pts2, clickPointNos, x, y, q[0].ptno, q[1].ptno);

                            // Code already set in FindAndSet...
                            TrimExtendLineArc(drawArea, null, pts2,
                                PointData.DefaultCode, false,
                                false, PointData);

                            closePath.AddContiguoseLineSegment(pts2);
                        }
                        else
                        {
                            // An intersection out of range leaves both lines as drawn. ent3 stays
                            // null, so nothing is pushed and closePath keeps only the previous
                            // line's node.
                            x = 0;
                        }
                    }
                    else
                    {
                        // When the lines do not intersect, nothing is trimmed. The new line's own
                        // ends go to closePath, and ent3 = LastEntity makes the final check push
                        // ent2.
                        x = 0;
                        double[] pts = {
                           LastEntity.GetPointD(Tool.LINE_FROM).X,
                           LastEntity.GetPointD(Tool.LINE_FROM).Y,
                           LastEntity.GetPointD(Tool.LINE_TO).X,
                           LastEntity.GetPointD(Tool.LINE_TO).Y };
                        closePath.AddNearestLineSegment(pts);
                        ent3 = LastEntity;
                    }
                }
            }
            else if (ent.GetType() == typeof(DrawLine) &&
                     LastEntity.GetType() == typeof(Draw2PointArc))
            {
                if (ent.GetMCPointVertices(ref p[0], ref p[1]) &&
                    ent2.GetMCPointVertices(ref q[0], ref q[1], ref q[2]))
                {
                    GeometryTools.GetPointVectors(p, output1);
                    GeometryTools.GetPointVectors(q, output2);

                    pnos.Add(p[0].ptno);
                    pnos.Add(p[1].ptno);
                    pnos.Add(q[0].ptno);
                    pnos.Add(q[1].ptno);

                    // The radius is the distance from the arc center output2[2] to its first
                    // vertex output2[0].
                    double radius = SurveyMaths.distance(
                               output2[2],
                               output2[0]);
                    // c starts at the path's last vertex and is read back as the intersection when
                    // the call succeeds.
                    PointD c = new PointD(closePath.GetVertex(closePath.Count - 1));

                    // Attempt to find a point along
                    // the infinite line of line 1
                    // that intersects with the arc
                    // whose center and radius relate
                    // to the arc of the second entity
                    //
                    if (!SurveyMaths.line_arc_intersection_nearest_point_extend_line(
                        output1[0], output1[1], // line points
                        output2[2],// arc center
                        radius,// arc radius
                        c)) // intersection needed
                    {
                        // When the line never reaches the arc's circle, the entities are left as
                        // drawn. The close path still receives a segment built from the new arc's
                        // end points.
                        drawArea.Owner.ShowBalloon("mc.Error.Line.Arc.Intersect");
                        double[] pts = {
                       LastEntity.GetPointD(Tool.ARC_FROM).X,
                       LastEntity.GetPointD(Tool.ARC_FROM).Y,
                       LastEntity.GetPointD(Tool.ARC_TO).X,
                       LastEntity.GetPointD(Tool.ARC_TO).Y };
                        closePath.AddNearestLineSegment(pts);
                        ent3 = LastEntity;
                    }
                    else
                    {
                        // The intersection in x and y drives both the line trim and the arc trim.
                        x = c.X;
                        y = c.Y;

                        // Fix first line segment
                        double[] pts1 = { p[0].east, p[0].north, 
                                          p[1].east, p[1].north};

                        // The previous line's end nearest the intersection is moved to it through
                        // closePath, and clickPointNos is set for the TrimExtendLineArc call that
                        // follows.
                        closePath.FindAndSetContiguoseLineEnd(pts1, clickPointNos,
                                      x, y, p[0].ptno, p[1].ptno);

                        // Code already set in FindAndSet...
                        TrimExtendLineArc(drawArea, null, pts1,
                            PointData.DefaultCode, false, false, PointData);

                        // Set the end point
                        ent3 = LastEntity;
                        closePath.RemoveNode();
                        closePath.AddContiguoseLineSegment(pts1);

                        // Fix second arc segment
                        double[] pts2 = { q[0].east, q[0].north, 
                                          q[1].east, q[1].north};

                        // With true, the call also returns the arc's direction, which is passed to
                        // TrimExtendLineArc and becomes the CW or CCW code of the new closePath
                        // arc node.
                        bool clockwise = GeometryTools.FindAndSetTheCorrectLineEnd(
                                pts2, clickPointNos, x, y, q[0].ptno,
                                q[1].ptno, true);
                        // clickPointNos[2] is set to the arc's center point number before the arc
                        // is trimmed.
                        clickPointNos[2] = q[2].ptno;
                        TrimExtendLineArc(drawArea, null, pts2,
                            PointData.DefaultCode, true, clockwise, PointData);

                        // Set the end point
                        closePath.AddContiguoseArcSegment(pts2,
                            clockwise ? Tool.CW : Tool.CCW,
                            output2[2]);
                    }
                }
            }
            else if (ent.GetType() == typeof(Draw2PointArc) &&
                     LastEntity.GetType() == typeof(DrawLine))
            {
                if (ent.GetMCPointVertices(ref p[0], ref p[1], ref p[2]) &&
                    ent2.GetMCPointVertices(ref q[0], ref q[1]))
                {
                    GeometryTools.GetPointVectors(p, output1);
                    GeometryTools.GetPointVectors(q, output2);

                    pnos.Add(p[0].ptno);
                    pnos.Add(p[1].ptno);
                    pnos.Add(q[0].ptno);
                    pnos.Add(q[1].ptno);

                    // Here the previous entity is the arc, so the radius and center come from
                    // output1, and the line's points come from output2.
                    double radius = SurveyMaths.distance(
                               output1[2],
                               output1[0]);
                    PointD c = new PointD(closePath.GetVertex(closePath.Count - 1));

                    // Attempt to find a point along
                    // the infinite line of line 1
                    // that intersects with the arc
                    // whose center and radius relate
                    // to the arc of the second entity
                    //
                    if (!SurveyMaths.line_arc_intersection_nearest_point_extend_line(
                        output2[0], output2[1], // line points
                        output1[2],// arc center
                        radius,// arc radius
                        c)) // intersection needed
                    {
                        // As in the line and arc case, a miss leaves both entities as drawn, and
                        // closePath receives the new line's ends.
                        drawArea.Owner.ShowBalloon("mc.Error.Line.Arc.Intersect");
                        double[] pts = {
                           LastEntity.GetPointD(Tool.LINE_FROM).X,
                           LastEntity.GetPointD(Tool.LINE_FROM).Y,
                           LastEntity.GetPointD(Tool.LINE_TO).X,
                           LastEntity.GetPointD(Tool.LINE_TO).Y };
                        closePath.AddNearestLineSegment(pts);
                        ent3 = LastEntity;
                    }
                    else
                    {
                        // The intersection first trims the previous arc and then the new line, in
                        // path order.
                        x = c.X;
                        y = c.Y;

                        // Fix second arc segment, the first in the path
                        double[] pts1 = { p[0].east, p[0].north,
                                              p[1].east, p[1].north };
                        //
                        bool clockwise =
                        GeometryTools.FindAndSetTheCorrectLineEnd(
                                pts1, clickPointNos, x, y,
                                p[0].ptno, p[1].ptno, true);
                        clickPointNos[2] = p[2].ptno;
                        TrimExtendLineArc(drawArea, null, pts1,
                            PointData.DefaultCode, true, clockwise, PointData);

                        // Set the end point
                        ent3 = LastEntity;
                        // The previous arc's node is replaced with the trimmed arc, using the
                        // direction just found and output1[2] as the center.
                        closePath.RemoveNode();
                        closePath.AddContiguoseArcSegment(pts1,
                          clockwise ? Tool.CW : Tool.CCW,
                          output1[2]);

                        // Fix second line
                        double[] pts2 = { q[0].east, q[0].north, 
                                              q[1].east, q[1].north};

                        GeometryTools.FindAndSetTheCorrectLineEnd(pts2, 
                            clickPointNos, x, y, 
                            q[0].ptno, q[1].ptno);

                        // Code already set in FindAndSet...
                        TrimExtendLineArc(drawArea, null, pts2,
                            PointData.DefaultCode, false, false, PointData);
                        closePath.AddContiguoseLineSegment(pts2);
                    }
                }
            }
            else if (ent.GetType() == typeof(Draw2PointArc) &&
                     LastEntity.GetType() == typeof(Draw2PointArc))
            {
                if (ent.GetMCPointVertices(ref p[0], ref p[1], ref p[2]) &&
                    ent2.GetMCPointVertices(ref q[0], ref q[1], ref q[2]))
                {
                    GeometryTools.GetPointVectors(p, output1);
                    GeometryTools.GetPointVectors(q, output2);

                    PointD c = new PointD();
                    // GetClosePoint looks for a point shared by both arcs, with both passed as
                    // CCW. When it finds none, a tangent line is inserted between them.
                    if (!SurveyMaths.GetClosePoint(c,
                        output1, Tool.CCW, output2, Tool.CCW))
                    {
                        pnos.Clear();
                        // Need to create a new
                        // line to join the paths:
                        // lines have to be at least
                        // as long as biggest arc
                        double d1 = p[0].Distance(p[2]);
                        double d2 = q[0].Distance(q[2]);
                        PointW[] pts = { new PointW(), new PointW() };
                        // c2 starts at the mandrel target point and is then replaced by whichever
                        // end of the new arc lies farther from it. For example, ends at distances
                        // 4 and 10 give the one at 10.
                        PointW c2 = new PointW(drawArea.DcmMng.PanMng.MandrelTargetPoint);
                        if (c2.Length(q[0].east, q[0].north) >
                            c2.Length(q[1].east, q[1].north))
                        {
                            c2.Copy(q[0].east, q[0].north);
                        }
                        else
                        {
                            c2.Copy(q[1].east, q[1].north);
                        }

                        // d1 and d2 are the radii of the previous and new arc, from vertex 0 to
                        // point 2. The larger arc goes second with true, as in the Close case.
                        if (SurveyMaths.isgreaterthan(d1, d2))
                        {
                            GeometryTools.TangentBetweenTwoArcs(
                                c2, pts, q, p, true);
                        }
                        else
                        {
                            GeometryTools.TangentBetweenTwoArcs(
                                c2, pts, p, q, false);
                        }
                        double[] tangentsPoints = 
                        { pts[0].e, pts[0].n, pts[1].e, pts[1].n };

                        // The arcs are re-ended below on clickPointNos[0] and [1], so both are
                        // cleared before CreateNewLine and read after it.
                        clickPointNos[0] = clickPointNos[1] = 0;
                        // ent3 takes the new arc before CreateNewLine changes LastEntity to the
                        // tangent line, which is pushed at once.
                        ent3 = LastEntity;
                        CreateNewLine(drawArea, drawArea.LayerMng,
                            drawArea.MCDMng, clickPointNos, 
                            pts, PointData, null);
                        entities.Push(LastEntity);

                        // The previous arc's code is read from the last path node before that node
                        // is removed and rebuilt.
                        char returnedCode = closePath.GetEntityType();
                        closePath.RemoveNode(); 
                        
                        #region recreating arc 1  && arc 2
                        PointD v = new PointD(pts[0]);
                        PointD w = new PointD(pts[1]);
                        // v becomes the tangent point nearer output1[2] and goes to the previous
                        // arc. w goes to the new arc.
                        if (output1[2].Length(pts[1]) < output1[2].Length(pts[0]))
                        {
                            v.Copy(pts[1]);
                            w.Copy(pts[0]);
                        }
                        //
                        if (v.Length(output1[1]) > v.Length(output1[0]))
                        {
                            // v replaces entity point 0 when it is nearer output1[0] than
                            // output1[1], and entity point 2 otherwise. w is placed on the new arc
                            // against output2 in the same way.
                            ent.SetPoint(0, v);
                            ent.SetPointNo(0, clickPointNos[0]);
                        }
                        else
                        {
                            ent.SetPoint(2, v);
                            ent.SetPointNo(2, clickPointNos[0]);
                        }
                        // UpdateArcPoints writes the moved end back to the MC data, and the
                        // vertices are then read again so closePath gets the rebuilt arc.
                        drawArea.MCDMng.UpdateArcPoints(ent);
                        ent.GetMCPointVertices(ref p[0], ref p[1], ref p[2]);
                        double[] arcPoints = { p[0].east, p[0].north, 
                                           p[1].east, p[1].north};
                        closePath.AddContiguoseArcSegment(
                            arcPoints, returnedCode,  output1[2]);
                        //
                        if (w.Length(output2[1]) > w.Length(output2[0]))
                        {
                            ent3.SetPoint(0, w);
                            ent3.SetPointNo(0, clickPointNos[1]);
                        }
                        else
                        {
                            ent3.SetPoint(2, w);
                            ent3.SetPointNo(2, clickPointNos[1]);
                        }
                        drawArea.MCDMng.UpdateArcPoints(ent3);

                        // After this block the path holds the previous arc, the tangent line and
                        // then the new arc.
                        closePath.AddContiguoseLineSegment(tangentsPoints);

                        ent3.GetMCPointVertices(ref q[0], ref q[1], ref q[2]);
                        double[] cArcPoints = { q[0].east, q[0].north, 
                                               q[1].east, q[1].north};
                        closePath.AddContiguoseArcSegment(
                            drawArea.DcmMng.PanMng.MandrelTargetPoint, cArcPoints, 
                                output2[2]);
                        // ent3 becomes the tangent line, which equals LastEntity, so the final
                        // check pushes ent2 and the new arc sits above the line on the stack.
                        ent3 = LastEntity;
                        #endregion
                    }
                    else
                    {
                        // With a shared point, both arcs are trimmed to it, the same way as the
                        // line cases.
                        pnos.Add(p[0].ptno);
                        pnos.Add(p[1].ptno);
                        pnos.Add(q[0].ptno);
                        pnos.Add(q[1].ptno);

                        x = c.X;
                        y = c.Y;

                        // Fix second arc segment, the first in the path
                        double[] arc1Points = { p[0].east, p[0].north, 
                                              p[1].east, p[1].north };
                        //
                        bool clockwise =
                        GeometryTools.FindAndSetTheCorrectLineEnd(
                                arc1Points, clickPointNos, x, y,
                                p[0].ptno, p[1].ptno, true);
                        clickPointNos[2] = p[2].ptno;
                        TrimExtendLineArc(drawArea, null, arc1Points,
                            PointData.DefaultCode, true,
                            clockwise, PointData);

                        // Set the end point
                        ent3 = LastEntity;
                        closePath.RemoveNode();
                        closePath.AddContiguoseArcSegment(arc1Points,
                          clockwise ? Tool.CW : Tool.CCW,
                          output1[2]);

                        // Fix second arc segment
                        double[] arc2Points = { q[0].east, q[0].north, 
                                              q[1].east, q[1].north };

                        bool clockwise2 =
                        GeometryTools.FindAndSetTheCorrectLineEnd(
                                arc2Points, clickPointNos, x, y,
                                q[0].ptno, q[1].ptno, true);
                        clickPointNos[2] = q[2].ptno;
                        // The second arc trim takes p[1].code, the code at the previous arc's
                        // point 1, where the other trims use PointData.DefaultCode.
                        TrimExtendLineArc(drawArea, null, arc2Points,
                            p[1].code, true, clockwise2, PointData);

                        // Set the end point
                        closePath.AddContiguoseArcSegment(arc2Points,
                          clockwise2 ? Tool.CW : Tool.CCW,
                          output2[2]);
                    }
                }
            }
            // If a trim made a new LastEntity after ent3 was taken, that entity is pushed. If not,
            // ent2 is pushed. For example, for parallel lines ent3 is LastEntity, so ent2 becomes
            // the new stack top.
            if (LastEntity != null && ent3 != null)
            {
                if (LastEntity.ID == ent3.ID)
                {
                    entities.Push(ent2);
                }
                else
                {
                    entities.Push(LastEntity);
                }
            }

            // pnos holds the old end point numbers of both entities. It stays empty in the arc
            // tangent case because it was cleared there.
            drawArea.LayerMng.CleanUpPoints(drawArea.MCDMng, pnos);
            return true;
        }
        #endregion

        //
        #region Tracker managment
        //
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            // Each reset clears the tracker, the console layer, the last point data, the click
            // point numbers, the current entity and the guide entities, in that order.
            Tracker.TrackerReset(drawArea);
            if (promptMgr != null)
            {
                promptMgr.ResetConsoleLayer(drawArea);
            }
            // NewEntity and OnMouseMove read clickPointNos for the next shape, so stale numbers
            // from the previous shape must not carry over.
            ClearLastPointData();
            ClearClickPointNumbers();
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }
        //
        public override void TrackerUpdate(DrawAreaControl drawArea,
            int handle, PointD clickPoint, uint snapptno)
        {
            // Updates go to whichever tracker currentTracker selects.
            Tracker.TrackerUpdate(drawArea, handle, clickPoint, snapptno);
        }
        #endregion

        //
        #region Mouse Events
        //
        public override void OnMouseDown(DrawAreaControl drawArea,
            Base.Drawing.MouseEventArgs e)
        {
            // Every mouse down first shows the current step's help balloon through ToggleSwitch,
            // with that method's redraws, and then runs the base mouse handling.
            ToggleSwitch(drawArea, "Menu.900.9999");
            base.OnMouseDown(drawArea, e);
        }
        //
        public override void OnMouseMove(DrawAreaControl drawArea,
            Base.Drawing.MouseEventArgs e)
        {
            // p is the mouse position in world coordinates, and p2 is the screen position used for
            // guide snapping.
            PointD p = drawArea.BackTrackMouseD(e.Location);
            PointI p2 = new PointI(e.Location);
            // The step is read again from CurrentEditControl on every move, before the promptMgr
            // check, so the value ToggleSwitch set can be replaced here.
            CurrentStep = CurrentEditControl();
            bool input = false;
            bool store = false;
            // Without promptMgr the move does no tracking, does not decrement waitcount and skips
            // the base handler.
            if (promptMgr == null)
            {
                return;
            }
            else if (promptMgr.CurrentPrompt == DGSToolPrompt.LineArcTrace)
            {
                // Only the console prompt for the step is chosen here. Tracking happens after the
                // switch.
                switch (CurrentStep)
                {
                    // Close option
                    case 1:
                        //
                        // When we can close, get points
                        // to close and add a guide point.
                        if (closePath.ClosePossible())
                        {
                            // Once closing is possible, step 1 shows the Query prompt instead of
                            // Info.
                            promptMgr.AddToConsoleLayer(drawArea,
                                (long)ConsoleEntry.Query);
                            PointD pp = new PointD();
                            bool valid = false;
                            closePath.GetClosePoint(ref pp, ref valid);
                            // When the close point is not valid, it is drawn as a guide point with
                            // code "RM" so the user can see where the close would land.
                            if (!valid)
                            {
                                Tracker.GuideEntities.Add(
                                    new DrawPoint(drawArea, pp.X, pp.Y, 0, "RM"));
                            }
                        }
                        else
                        {
                            promptMgr.AddToConsoleLayer(drawArea,
                                (long)ConsoleEntry.Info);
                        }
                        break;
                    // Steps 2 and 4 share the Hint prompt and both keep recording startPoint.
                    case 2:
                    case 4:
                        store = true;
                        promptMgr.AddToConsoleLayer(drawArea,
                            (long)ConsoleEntry.Hint);

                        break;
                    case 3:
                        store = true;
                        promptMgr.AddToConsoleLayer(drawArea,
                            (long)ConsoleEntry.Gauge);
                        break;
                    case 5:
                        promptMgr.AddToConsoleLayer(drawArea,
                            (long)ConsoleEntry.Offset);
                        break;
                    case 6:
                        // waitcount is set when step 6 is entered and decremented at the end of
                        // every move. The arc tracker is drawn only when it has reached zero.
                        promptMgr.AddToConsoleLayer(drawArea,
                            (long)ConsoleEntry.ArcTail);
                        break;
                }
                // A console redraw is posted after every move that reached the prompt choice.
                drawArea.PostCommand("Redraw.All.Console", 20);
            }

            // Step 1 only records startPoint. Any other step asks for input, but steps 2 to 4 also
            // set store, which suppresses the tracking.
            if (CurrentStep == 1)
            {
                store = true;
            }
            else
            {
                input = true;
            }

            // Tracking runs only for steps other than 1 to 4. In practice these are step 5 with
            // the line tracker and step 6 with the arc tracker.
            if (input && !store)
            {
                // Worked count: ToggleSwitch sets waitcount to 3, and the decrement at the end of
                // each move makes it 2, 1 and 0 after three moves. The fourth move in step 6 is
                // the first to try drawing the arc.
                if (CurrentStep == 6 && waitcount <= 0)
                {
                    // The validity check is repeated after TrackerDraw3PointArcAtInput because
                    // that call can produce a valid arc on the same move.
                    if (!Tracker.IsValidCurrentEntity)
                    {
                        Tracker.TrackerDraw3PointArcAtInput(drawArea);
                    }
                    if (Tracker.IsValidCurrentEntity)
                    {
                        SnapGuidePoint(drawArea,Tracker.CurrentEntity, 
                            3, p2, ref p);
                        Tracker.CheckDirectionAndAddGuides(drawArea);
                        drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                        drawArea.DgsMng.DGSReadoutQB = Tracker.BearingReadout;
                    }
                    else
                    {
                        // When no valid arc appears, waitcount drops here and again at the end of
                        // the move, so it falls by two on such moves.
                        waitcount--;
                        SnapGuidePoint(drawArea, p2, ref p);
                    }
                }
                else if (Tracker.GetType() == typeof(TrackerLine))
                {
                    // For steps 3 and 5, while no line is tracked yet, handle 1 is pinned to
                    // startPoint with clickPointNos[1] before the line follows the mouse.
                    if (!Tracker.IsValidCurrentEntity)
                    {
                        if (CurrentStep == 3 || CurrentStep == 5)
                        {
                            PointD pp1 = new PointD(startPoint);
                            Tracker.TrackerUpdate(drawArea, 
                                1, pp1, clickPointNos[1]);
                        }
                    }
                    // The line follows the mouse, then the guide snap may adjust p. The distance
                    // and bearing readouts are taken from the tracker after the direction guides
                    // are added.
                    Tracker.TrackerDrawLineMouseMove(
                        drawArea, p, clickPointNos[0], clickPointNos[1]);
                    SnapGuidePoint(drawArea, Tracker.CurrentEntity, 
                        Tool.ToPointHandleLine, p2, ref p);
                    Tracker.CheckDirectionAndAddGuides(drawArea);
                    drawArea.DgsMng.DGSReadoutQD = Tracker.DistanceReadout;
                    drawArea.DgsMng.DGSReadoutQB = Tracker.BearingReadout;
                }
            }
            // This decrement runs on every move that gets past the promptMgr check, in every step.
            // Only step 6 reads the value.
            waitcount--;

            if (store)
            {
                // In store steps the tracking above is skipped, so startPoint gets the unsnapped
                // world position of the mouse.
                startPoint.Copy(p);
            }

            // The base move handler runs last, after the step, the prompt and the tracker have
            // been updated.
            base.OnMouseMove(drawArea, e);
        }
        #endregion
    }
    //
    #endregion
}
