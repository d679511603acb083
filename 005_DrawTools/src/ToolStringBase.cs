/*
 * Shared base for tools that build a path along the points, lines and arcs of strings and measure
 * it. Each click or found entity leaves up to three point numbers in clickPointNos.
 * LoadPointDetails checks which of them are valid file points to decide whether a point, line or
 * arc was hit, selects the matching entity, adds it to PathData and feeds its geometry to calcs,
 * which keeps the running area and perimeter. LoadFoundPath does the same for a whole list of
 * entities, and UpdateStatistics shows the totals. PathData and calcs must stay in step: stepping
 * back in PathData reloads calcs from it.
 */
using System;
using System.Collections;

using Base;
using Base.Drawing;

using ControlBase;

using File_MCD;
using ResourcesBase;
using JaltaRa;

namespace DrawTools
{
    class ToolStringBase : ToolObject
    {
        protected Entity modifyStringEntity;     // Used by Modify string and Remove arc
        protected Entity modifyStringEntity2;     // the second (next) entity to modify
        protected ArrayList modifyStringEntities;// more than one entiyies need to be modified
        protected Layer NewInternalLayer;       // new layer that return from InsertString
        protected double lastarea;
        protected double insertEast;
        protected double insertNorth;
        protected double saveInsertEast;
        protected double saveInsertNorth;
        /// <summary>
        /// Four slots each, matched to clickPointNos. testPointNos keeps the numbers last accepted,
        /// and prevClickPointNos holds a saved copy for RestoreTestPointNumbers.
        /// </summary>
        protected uint[] testPointNos = new uint[4];
        protected uint[] prevClickPointNos = new uint[4];
        protected uint[] priorpts = new uint[2];
        protected uint[] pts = new uint[2];
        protected DrawPath PathData = new DrawPath();
        protected GeometryAreaCalc calcs = new GeometryAreaCalc();
        protected string input_name = "";
        protected string input_layer = "";
        protected string input_type = "";

        public ToolStringBase(DrawTools.App.AppManager Appin) : base(Appin) {}

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            bool rc = base.ToggleSwitch(drawArea, data);
            // After PathData steps back one entry, calcs is reloaded from its stored totals and
            // last coordinate. The next segment is then measured from the earlier vertex, not from
            // the removed one.
            if (data.Contains("Path.Back"))
            {
                PathData.GoBack();
                calcs.area = PathData.area;
                calcs.perimeter = PathData.perimeter;
                calcs.fre = PathData.lastEast;
                calcs.frn = PathData.lastNorth;
            }
            return rc;
        }

        /// <summary>
        /// Always returns false, after resetting the path, the insert point, the entity and layer
        /// being worked on, pts, priorpts and the point-number arrays.
        /// </summary>
        public override bool ClearInput(DrawAreaControl drawArea, string[] data)
        {
            PathData.Clear();
            insertEast = insertNorth = 0;
            modifyStringEntity = null;
            NewInternalLayer = null;

            for (int i = 0; i < pts.Length; i++)
                pts[i] = priorpts[i] = 0;
            ClearPointNumbers();
            return false;
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        /// <summary>
        /// Loops over testPointNos.Length, so clickPointNos must have at least that many slots.
        /// </summary>
        protected void ClearPointNumbers()
        {
            for (int no = 0; no < testPointNos.Length; no++)
                testPointNos[no] = prevClickPointNos[no] = clickPointNos[no] = 0;
        }

        /// <summary>
        /// Keeps the accepted numbers and empties the click slots for the next pick.
        /// RestoreTestPointNumbers puts both back from the saved copy.
        /// </summary>
        protected void SaveTestPointNumbers()
        {
            for (int no = 0; no < testPointNos.Length; no++)
            {
                prevClickPointNos[no] = testPointNos[no];
                clickPointNos[no] = 0;
            }
        }

        protected void RestoreTestPointNumbers()
        {
            for (int no = 0; no < testPointNos.Length; no++)
            {
                testPointNos[no] = prevClickPointNos[no];
                clickPointNos[no] = prevClickPointNos[no];
            }
        }

        /// <summary>
        /// Returns false and changes nothing when objs is null. Otherwise it returns true, even if
        /// no entity could be followed.
        /// </summary>
        protected bool LoadFoundPath(DrawAreaControl drawArea, PointI screenPoint, string[] dataout, ArrayList objs, uint startptno)
        {
            bool drew = false;

            if (objs != null)
            {
                char type = Tool.LINE;
                drew = true;
                GuideEntitySelected = true;
                PathData.Clear();
                PathData.StartPointNo = startptno;
                // FollowPath takes nextstart by reference, so each entity continues from where the
                // previous one ended and fills clickPointNos for LoadPointDetails.
                uint nextstart = startptno;
                calcs.Clear();
                int cnt = objs.Count;
                // path counts entities from 1, so cnt == path is true only for the final one. With
                // three entities, only the third call passes lastEntity, which lets an open path
                // record its end coordinate.
                int path = 1;
                foreach (Entity obj in objs)
                {
                    if (obj.FollowPath(ref nextstart, clickPointNos, ref type))
                    {
                        PathData.Dump();

                        LoadPointDetails(drawArea, screenPoint, dataout, false, cnt == path);
                    }
                    path++;
                }
                PathData.Dump();

                // After the walk, slots 0 and 1 hold the start and end point numbers of the whole
                // path, not those of the last entity.
                clickPointNos[0] = PathData.StartPointNo;
                clickPointNos[1] = PathData.EndPointNo;
            }
            return drew;
        }

        protected bool LoadPointDetails(DrawAreaControl drawArea, PointI screenPoint, string[] dataout, bool showTrackers)
        {
            return LoadPointDetails(drawArea, screenPoint, dataout, showTrackers, false);
        }

        protected bool LoadPointDetails(DrawAreaControl drawArea, PointI screenPoint, string[] dataout, 
                                        bool showTrackers, bool lastEntity)
        {
            bool finished = false;

            int got = 0;
            int i = 0;
            Type type = null;
            uint p1 = 0;
            uint p2 = 0;
            uint p3 = 0;

            // Slots 0, 1 and 2 are tested in order, and each valid one overrides the type. Slot 0
            // alone means a point; slot 1 as well means a line, unless both numbers match; a valid
            // slot 2 means a two-point arc. For example, numbers 5, 5, 0 give a point, 5, 8, 0 a
            // line, and 5, 8, 12 an arc.
            MCfilept filept = drawArea.mcd.GetFilePoint(clickPointNos[i]);
            if (filept != null && filept.IsValid())
            {
                got++;
                testPointNos[i] = p1 = clickPointNos[i];
                type = typeof(DrawPoint);
            }
            i++;

            MCfilept filept2 = drawArea.mcd.GetFilePoint(clickPointNos[i]);
            if (filept2 != null && filept2.IsValid())
            {
                got++;
                testPointNos[i] = p2 = clickPointNos[i];
                if (clickPointNos[0] == clickPointNos[1])
                    type = typeof(DrawPoint);
                else
                    type = typeof(DrawLine);
            }
            i++;

            MCfilept filept3 = drawArea.mcd.GetFilePoint(clickPointNos[i]);
            if (filept3 != null && filept3.IsValid())
            {
                got++;
                testPointNos[i] = p3 = clickPointNos[i];
                type = typeof(Draw2PointArc);
            }
            i++;

            bool last = false;
            // Taken before anything is added, so it is true only for the first pick of a new path.
            bool first = PathData.Count == 0;

            if (type != null)
            {
                if (type == typeof(DrawPoint))
                {
                    Entity entity = drawArea.LayerMng.FindEntity(clickPointNos[0], type);
                    if (entity != null)
                    {
                        drawArea.LayerMng.SelectObject(entity);
                        PathData.AddPoint(clickPointNos[0]);
                        // The first point of a new path only records zero totals and its own
                        // coordinate before it is added to calcs, so the area starts from there.
                        if (p1 == PathData.StartPointNo && first)
                        {
                            PathData.AddArea(calcs.area);
                            PathData.AddPerimeter(calcs.perimeter);
                            PathData.AddCoordinate(filept.east, filept.north);
                            calcs.AddPoint(filept);
                            drawArea.GuideMng.ClearGuideEntities();
                        }
                        else
                        {
                            calcs.AddPoint(filept);
                            PathData.AddArea(calcs.area);
                            PathData.AddPerimeter(calcs.perimeter);
                            PathData.AddCoordinate(calcs.fre, calcs.frn);
                        }
                        // The path closes when the start point is picked again after at least one
                        // other entry, as in the sequence 10, 11, 12, 10.
                        last = p1 == PathData.StartPointNo && PathData.Count > 1;
                    }
                }
                else if (type == typeof(DrawLine))
                {
                    // The line is looked up by both end point numbers. The path receives the first
                    // point only when it is empty, and then always receives the line's end point.
                    Entity entity = drawArea.LayerMng.FindEitherEntity(clickPointNos[0], clickPointNos[1], type);
                    if (entity != null)
                        drawArea.LayerMng.SelectObject(entity);
                    if (PathData.Count == 0)
                        PathData.AddPoint(clickPointNos[0]);
                    PathData.AddPoint(clickPointNos[1]);
                    if (p1 == PathData.StartPointNo && first)
                    {
                        calcs.AddLine(filept, filept2);
                        drawArea.GuideMng.ClearGuideEntities();
                        PathData.AddArea(calcs.area);
                        PathData.AddPerimeter(calcs.perimeter);
                        PathData.AddCoordinate(calcs.fre, calcs.frn);
                    }
                    else
                    {
                        calcs.AddLine(filept, filept2);
                        if (showTrackers)
                        {
                            SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, calcs.fre, calcs.frn);
                            CurrentEntity = null;
                        }
                        PathData.AddArea(calcs.area);
                        PathData.AddCoordinate(calcs.fre, calcs.frn);
                        PathData.AddPerimeter(calcs.perimeter);
                        // A line that ends on the start point closes the path. On the last entity
                        // of an open path, the line's end coordinate is also added so the final
                        // vertex is kept.
                        last = p2 == PathData.StartPointNo;
                        if (lastEntity && !last)
                            PathData.AddCoordinate(calcs.toe, calcs.ton);
                    }
                }
                else if (type == typeof(Draw2PointArc))
                {
                    // The arc is first looked up with slot 0 as its start and slot 1 as its end.
                    // If that fails it is tried the other way round, and side becomes "End", which
                    // tells calcs.AddArc the direction.
                    string side = "Start";
                    Entity entity = drawArea.LayerMng.FindEntity(clickPointNos[0], clickPointNos[1], clickPointNos[2], type);
                    if (entity == null)
                    {
                        entity = drawArea.LayerMng.FindEntity(clickPointNos[1], clickPointNos[0], clickPointNos[2], type);
                        side = "End";
                    }
                    if (entity != null)
                    {
                        drawArea.LayerMng.SelectObject(entity);
                        // The start point and its coordinate are added only to an empty path, and
                        // only when the arc entity was found.
                        if (PathData.Count == 0)
                        {
                            PathData.AddPoint(clickPointNos[0]);
                            PathData.AddCoordinate(filept.east, filept.north);
                        }
                    }
                    if (p1 == PathData.StartPointNo && first)
                    {
                        drawArea.GuideMng.ClearGuideEntities();
                        calcs.AddArc(filept, filept2, filept3, side == "Start");
                    }
                    else
                    {
                        calcs.AddArc(filept, filept2, filept3, side == "Start");
                        if (showTrackers)
                        {
                            SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, filept2.east, filept2.north);
                            CurrentEntity = null;
                        }
                        last = p2 == PathData.StartPointNo;
                        PathData.AddCoordinate(calcs.toe, calcs.ton);
                    }
                    PathData.AddArea(calcs.area);
                    PathData.AddPerimeter(calcs.perimeter);
                    // The arc record is added to PathData only when an entity matched in one order
                    // or the other.
                    if (entity != null)
                        PathData.AddArc(clickPointNos[1], clickPointNos[2], side, calcs.fre, calcs.frn, filept3.east, filept3.north);
                }

                if (showTrackers)
                    SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, calcs.fre, calcs.frn);

                // Closing the path fixes the total area in lastarea, except for the "Localisation"
                // tool, which does not finish the area here.
                if (last && Ex != "Localisation")
                {
                    calcs.FinishNow();
                    lastarea = calcs.area;
                }

                if (showTrackers)
                {
                    TrackersStart(drawArea);
                    // A zero-length guide line that starts and ends at the current end point.
                    CurrentEntity = new DrawLine(drawArea, calcs.fre, calcs.frn, calcs.fre, calcs.frn);
                    CurrentEntity.AddNewGuideObject();
                }
                UpdateStatistics(drawArea, last, dataout);
            }
            return finished;
        }

        protected void UpdateStatistics(DrawAreaControl drawArea, bool finish, string[] dataout)
        {
            string dataout1;

            // On a closed path the area and perimeter are reported and then calcs is cleared, so a
            // new path starts from zero totals. On an open path the area shown is "0.0".
            if (finish)
            {
                drawArea.StatusMessage("mc.Area.Calc.Perimeter.Text", this.App.PgmSet.DistanceText(calcs.perimeter));
                dataout1 = string.Format(PDN_Resources.GetString("mc.Area.Calc.AreaLog.Text"),
                    this.App.PgmSet.AreaText(calcs.area),
                    this.App.PgmSet.DistanceText(calcs.perimeter));
                if (ValidInputForm())
                    InputForm.SetExtraData("Statistics", new string[] { this.App.PgmSet.AreaText(calcs.area), 
                        this.App.PgmSet.DistanceText(calcs.perimeter)});
                calcs.Clear();
            }
            else
            {
                if (ValidInputForm())
                    InputForm.SetExtraData("Statistics", new string[] { "0.0", 
                        this.App.PgmSet.DistanceText(calcs.perimeter)});
                dataout1 = string.Format(PDN_Resources.GetString("mc.Area.Calc.Distance.Text"),
                    this.App.PgmSet.DistanceText(calcs.perimeter));
            }

            // Each '?' in the resource text becomes ', ', and a ':' left directly before that
            // comma is dropped. For example, "x:?y" becomes "x:, y" and then "x, y".
            dataout1 = dataout1.Replace("?", ", "); dataout1 = dataout1.Replace(":,", ",");
            // dataout needs at least six entries. Slot 5 carries the message followed by the
            // control point text from PathData.
            dataout[5] = dataout1 + "\r\n" + PathData.GetControlPointText();
            if (ValidInputForm())
            {
                InputSetData(dataout);
                // CurrentStep is set to 5 together with the focus, so the step and the focused
                // control stay matched.
                InputSetFocusToControl(CurrentStep = 5);
            }
        }
    }
}
