/*
 * Runs an interactive tool for string layers. It covers creating a string from picked lines and
 * arcs, exploding, adding or removing a vertex, splitting, joining, reversing and starting a fast
 * terrain section, chosen by the command id in Ex; most operations accept two spellings of that
 * id. ToolStart takes a usable entity from the current selection and sets Steps and the snap mode.
 * OnMouseUp then advances CurrentStep as strings, lines, arcs or points are picked, and MessageNow
 * both returns the prompt and switches the snap mode for the step-2 pick. When CurrentStep reaches
 * Steps a "Store" command is sent; ToggleSwitch hands any "Store" data to NewEntity, which checks
 * the picks, applies the change inside one undo block and rebuilds affected annotations. The
 * fields modifyStringEntity, modifyStringEntity2, modifyStringEntities and pts carry the picks
 * between these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonSettings.Annotation;
using ControlBase.CaldeLin;
using File_MCD;
using JaltaRa;
using System.Drawing;
using ResourcesBase;

namespace DrawTools
{
    /// <summary>
    /// One class serves every string operation; each stage branches on Ex instead of using separate
    /// tool types.
    /// </summary>
    internal class ToolStringOperation : ToolStringBase
    {
        /// <summary>
        /// Ex keeps the command id for the tool's whole life and is compared against the case
        /// labels below. An id matching no label gets no cancel switch, Steps 3 and the default
        /// snap handling.
        /// </summary>
        public ToolStringOperation(App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            this.Ex = data;
            this.ToolType = type;
        }

        #region ToolStart ReloadInput LoadPara CancelAction SetSwitches -------------------------------------------
        public override void Initial()
        {
            // These are only starting values: ToolStart replaces Steps and the point snap for each
            // operation, and OnMouseMove keeps grid snapping at NoSnap.
            Steps = 1;
            this.AllowNewPoint = false;
            this.SnapGrid = SnapTypeAllowed.NoSnap;
            this.AllowObjectSelectionMenu = true;
            this.AutoClose = true;
            this.ControlKeyInUse = true;
            base.Initial();
        }
        // 初始化
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            
            // Switches are added only while the list is empty, so restarting the tool does not
            // stack duplicate cancel buttons. Every id added contains "90.Cancel", which
            // ToggleSwitch treats as a cancel request. Section has only the "Draw." spelling.
            if (this.Switches.Count == 0)
            {
                switch (Ex)
                {
                    case "05.Change.String.Create":
                    case "Draw.StringCreate":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Create");
                        break;
                    case "10.Change.String.Explode":
                    case "Draw.StringExplode":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Explode");
                        break;
                    case "20.Change.String.Add.Point":
                    case "Draw.StringAdd.Point":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Add");
                        break;
                    case "30.Change.String.Remove.Point":
                    case "Draw.StringRemove.Point":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Remove");
                        break;
                    case "40.Change.String.Split":
                    case "Draw.StringSplit":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Split");
                        break;
                    case "50.Change.String.Join":
                    case "Draw.StringJoin":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Join");
                        break;
                    case "60.Change.String.Reverse":
                    case "Draw.StringReverse":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Reverse");
                        break;
                    case "Draw.StringSection":
                        this.AddFormSwitch(drawArea, "90.Cancel.Tool.String.Section");
                        break;
                }
            }

            MessageDue = true;
            // Step 1 means nothing is picked yet. The branches below move to step 2 when a usable
            // entity is already available, so the first pick is skipped.
            CurrentStep = 1;
            // A string kept in modifyStringEntity from an earlier run is reused and highlighted
            // again, without looking at the current selection.
            if (modifyStringEntity != null)
            {
                // 存在修改对象，直接启动
                CurrentStep = 2;
                modifyStringEntity.Selected = false;
                drawArea.LayerMng.SelectObject(modifyStringEntity, true, true);
                drawArea.ViewRefreshRequired = true;
            }
            else if (Ex == "05.Change.String.Create" || Ex == "Draw.StringCreate")
            {
                // 选择的是线或弧，直接启动
                modifyStringEntity = drawArea.LayerMng.GetSelectedEntity();
                // The exact type is compared, so only a plain DrawLine or Draw2PointArc lets
                // Create skip the first pick; a derived type does not.
                if (modifyStringEntity != null && (modifyStringEntity.GetType() == typeof(DrawLine)
                    || modifyStringEntity.GetType() == typeof(Draw2PointArc)))
                {
                    CurrentStep = 2;
                }
            }
            else if (Ex == "10.Change.String.Explode" || Ex == "Draw.StringExplode")
            {
                // Explode can act on several selected strings at once. Element 0 becomes
                // modifyStringEntity, and NewEntity explodes the remaining ones by layer id.
                modifyStringEntities = drawArea.LayerMng.GetAllSelectedStringEntities();
                if (modifyStringEntities != null && modifyStringEntities.Count > 0)
                {
                    modifyStringEntity = (Entity)modifyStringEntities[0];
                    CurrentStep = 2;
                }
            }
            else
            {
                // 选择的是表示线层，直接启动
                modifyStringEntity = drawArea.LayerMng.GetSelectedStringEntity();
                if (modifyStringEntity != null)
                {
                    CurrentStep = 2;
                }
            }

            // Steps is the value CurrentStep must reach before Store fires. One-pick operations
            // use 2. Join (two objects) and Add, Remove and Split (a string, then a point) use 3.
            // Those last three snap to points when the string is already known; otherwise they
            // snap to strings until MessageNow switches to points at step 2.
            switch (Ex)
            {
                case "05.Change.String.Create":
                case "Draw.StringCreate":
                    Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
                    break;
                case "10.Change.String.Explode":
                case "Draw.StringExplode":
                    Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
                case "50.Change.String.Join":
                case "Draw.StringJoin":
                    Steps = 3;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
                case "60.Change.String.Reverse":
                case "Draw.StringReverse":
                    Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
                case "Draw.StringSection":
                    Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
                default:
                    Steps = 3;
                    if (this.modifyStringEntity != null)
                    {
                        this.SnapPoint = SnapTypeAllowed.PointSnap;
                    }
                    else
                    {
                        this.SnapPoint = SnapTypeAllowed.StringSnap;
                    }
                    break;
            }

            // 修改所选特定对象
            if (CurrentStep == Steps)
            {
                // With a preselected string a one-pick operation is already complete. For example,
                // Reverse gives CurrentStep 2 equal to Steps 2, so it runs at once without any
                // click.
                SendCommand(drawArea, "Store");
            }
            else
            {
                // MessageDue was set above, so this first prompt falls back to the generic pick
                // text when no operation-specific text applies.
                MessageNow(drawArea, null);
            }
        }
        // ReDraw Layer Update 绘制被修改对象的高亮
        public override void ToolReDraw(DrawAreaControl dac)
        {
            // This runs on every redraw, so the string being edited stays highlighted while the
            // tool is active.
            if (modifyStringEntity != null)
            {
                modifyStringEntity.Selected = false;
                dac.LayerMng.SelectObject(modifyStringEntity, true, true);
                dac.ViewRefreshRequired = true;
            }
            base.ToolReDraw(dac);
        }
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base result is kept unless the data is a cancel or store request. Matching uses
            // Contains, so any id that holds "90.Cancel" or "Store" is caught.
            bool ret = base.ToggleSwitch(drawArea, data);
            if (data.Contains("90.Cancel"))
            {
                drawArea.PostCommandRebuild();
                drawArea.ToolCancel();
                ret = true;
            }
            else if (data.Contains("Store"))
            {
                // NewEntity gets the full id as data[0] and an empty second entry, and it proceeds
                // only when data[0] contains "Store".
                NewEntity(drawArea, new string[] { data, "" });
                ret = true;
            }
            return ret;
        }
        #endregion -----------------------------------------------------------------------------------
        #region Tool Reload ----------------------------------------------------------------------------
        public override void ToolReload(DrawAreaControl drawArea)
        {
            base.ToolReload(drawArea);
        }
        #endregion --------------------------------------------------------------------------------------------
        #region New Entity --------------------------------------------------------------------------------
        /// <summary>
        /// Nothing changes unless GetInputData succeeds, modifyStringEntity is set and its layer
        /// exists. Except for Create, that layer must also be internal; otherwise valid stays false
        /// and control falls through to CancelOrContinue with no message. The method returns true
        /// only after a committed undo block, or when Section hands over to another command.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // 命令结束
            string errInfo = "";
            bool ret = false;
            bool isErr = false;
            bool delete = false;
            // Scratch array of ten entries, passed to LoadFoundPath when creating a string.
            string[] nd = new string[10];

            if (data[0].Contains("Store"))
            {
                if (GetInputData(drawArea, data))
                {
                    if (modifyStringEntity != null)
                    {
                        uint[] otherEntityPoints = null;
                        Layer stringLayer = drawArea.LayerMng.GetLayerByID(modifyStringEntity.LayerID);
                        if (stringLayer != null)
                        {
                            bool valid = false;
                            if (stringLayer.LayerInternal || Ex == "05.Change.String.Create" || Ex == "Draw.StringCreate")
                            {
                                valid = true;
                                switch (Ex)
                                {
                                    case "20.Change.String.Add.Point":
                                    case "Draw.StringAdd.Point":
                                        // 找出最近的点对
                                        otherEntityPoints = stringLayer.FindClosestVertexPair(pts[0]);
                                        if (otherEntityPoints[0] == 0 || otherEntityPoints[1] == 0)
                                        {
                                            errInfo = "mc.Error.String.Add.250";
                                            isErr = true;
                                            Base.Platform.PlaySystemSound("");
                                            valid = false;
                                            break;
                                        }
                                        if (otherEntityPoints[0] == pts[0] || otherEntityPoints[1] == pts[0])
                                        {
                                            errInfo = "mc.Error.String.Add.200";
                                            isErr = true;
                                            valid = false;
                                            break;
                                        }
                                        // Equal vertices leave no segment to look up, so the add
                                        // goes ahead without the arc test.
                                        if (otherEntityPoints[0] == otherEntityPoints[1])
                                        {
                                            break;
                                        }
                                        // The entity between the two vertices decides what happens
                                        // next. If none is found, the add is cancelled quietly
                                        // (valid false, no error). A line passes, and only an arc
                                        // is tested further.
                                        Entity lastEntity = stringLayer.GraphicEntities.FindLineArcEntity(otherEntityPoints[0],
                                            otherEntityPoints[1]);
                                        if (lastEntity == null)
                                        {
                                            valid = false;
                                            break;
                                        }
                                        if (lastEntity.GetType() != typeof(Draw2PointArc))
                                        {
                                            break;
                                        }
                                        MCfilept fp1 = drawArea.mcd.GetFilePoint(lastEntity.GetPointNo(0));
                                        MCfilept fp2 = drawArea.mcd.GetFilePoint(pts[0]);
                                        MCfilept fp3 = drawArea.mcd.GetFilePoint(lastEntity.GetPointNo(1));
                                        // If any of the three file points is null, the arc test is
                                        // skipped and the add goes ahead.
                                        if (fp1 == null || fp2 == null || fp3 == null)
                                        {
                                            break;
                                        }
                                        // Compares the distance from the arc's point 0 to its
                                        // point 1 with the distance from the new point to the
                                        // arc's point 1; x takes the other polar output and is
                                        // ignored. For example, 10.0 against 9.5, if issamepoint
                                        // treats them as different, shows message 100 with
                                        // DistanceText(0.5). isErr is set here but errInfo stays
                                        // empty, so no job-log entry or error sound follows.
                                        double x = 0, dist1 = 0, dist2 = 0;
                                        GeometryTools.polar(fp1, fp3, ref x, ref dist1);
                                        GeometryTools.polar(fp2, fp3, ref x, ref dist2);
                                        if (SurveyMaths.issamepoint(dist1, dist2))
                                        {
                                            break;
                                        }
                                        string dt = PDN_Resources.GetString("mc.Error.String.Add.100") + " "
                                             + App.PgmSet.DistanceText(Math.Abs(dist1 - dist2));
                                        this.App.Show(dt);
                                        valid = false;
                                        isErr = true;
                                        break;
                                    case "50.Change.String.Join":
                                    case "Draw.StringJoin":
                                        if (modifyStringEntity2 != null)
                                        {
                                            // ep1 and ep3 get the first string's end points, and
                                            // ep2 and ep4 those of the second pick. Setting ep2 =
                                            // ep3 marks a pass, because the final test reports an
                                            // error whenever ep3 != ep2.
                                            uint ep1 = 0, ep2 = 0, ep3 = 0, ep4 = 0;
                                            uint cp1 = pts[0];// 连接点
                                            string firstEndPoints = stringLayer.GetStartEndPoints(false, ref ep1, ref ep3);
                                            string secondEndPoints = "";
                                            Layer stringLayer2 = drawArea.LayerMng.GetLayerByID(modifyStringEntity2.LayerID);
                                            if (stringLayer2 != null && stringLayer2.LayerInternal)
                                            {
                                                secondEndPoints = stringLayer2.GetStartEndPoints(false, ref ep2, ref ep4);
                                                // Any shared end point is accepted. Joining a string
                                                // to its own layer is still rejected with error 255,
                                                // even when the ends meet.
                                                if (ep3 == ep2 || ep3 == ep4 || ep1 == ep2 || ep1 == ep4)
                                                {
                                                    ep2 = ep3;
                                                    if (stringLayer2.ID == stringLayer.ID)
                                                    {
                                                        isErr = true;
                                                        App.Show("mc.Error.String.Add.255");
                                                        valid = false;
                                                    }
                                                }
                                            }
                                            else if (modifyStringEntity2.GetType() == typeof(Draw2PointArc))
                                            {
                                                // For an arc, point numbers 0 and 2 are taken as its
                                                // ends.
                                                ep2 = modifyStringEntity2.GetPointNo(0);
                                                ep4 = modifyStringEntity2.GetPointNo(2);
                                                if (ep3 == ep2 || ep3 == ep4 || ep1 == ep2 || ep1 == ep4)
                                                {
                                                    ep2 = ep3;
                                                }
                                                else
                                                {
                                                    // An arc whose ends do not touch the string ends
                                                    // still passes when they appear as consecutive
                                                    // vertices of the first string in either order. For
                                                    // example, an arc from 7 to 12 matches vertices 7,12
                                                    // or 12,7.
                                                    uint[] numlist = stringLayer.GetVertexPoints();
                                                    for (int i = 1; i < numlist.Length; i++)
                                                    {
                                                        if (numlist[i - 1] == ep2 && numlist[i] == ep4
                                                            || numlist[i] == ep2 && numlist[i - 1] == ep4)
                                                        {
                                                            ep2 = ep3;
                                                            break;
                                                        }
                                                    }
                                                    if (ep2 != ep3)
                                                    {
                                                        // secondEndPoints is filled only when the check
                                                        // failed, so it can be shown in the error text.
                                                        secondEndPoints = ep2.ToString() + ", " + ep4.ToString();
                                                    }
                                                }
                                            }
                                            else if (modifyStringEntity2.GetType() == typeof(DrawLine))
                                            {
                                                ep2 = modifyStringEntity2.GetPointNo(0);
                                                ep4 = modifyStringEntity2.GetPointNo(1);
                                                if (ep3 == ep2 || ep3 == ep4 || ep1 == ep2 || ep1 == ep4)
                                                {
                                                    ep2 = ep3;
                                                }
                                                else
                                                {
                                                    secondEndPoints = ep2.ToString() + ", " + ep4.ToString();
                                                }
                                            }
                                            // The error message shows both end-point texts joined
                                            // by an arrow. Because CurrentStep is decremented
                                            // below, the user picks the second object again.
                                            if (ep3 != ep2)
                                            {
                                                App.Show(PDN_Resources.GetString("mc.Error.String.Join.100") + " " + firstEndPoints + " -> " + secondEndPoints);

                                                valid = false;
                                                isErr = true;
                                            }
                                        }
                                        break;
                                    case "Draw.StringSection":
                                        // Section only posts the fast terrain section command and
                                        // returns at once. It skips the undo block, the error
                                        // handling and CancelOrContinue.
                                        drawArea.PostCommand("Terrain.Section.Fast");
                                        return true;
                                }
                            }
                            if (valid)
                            {
                                // annList gathers the annotations touched by Add and Remove, so
                                // they can be deleted before the edit and created again after it.
                                AnnotationManager annMng = new AnnotationManager(drawArea);
                                AnnotationListManager annList = new AnnotationListManager(Ex, false, false);
                                // Every change below happens inside this undo block. It is
                                // committed as one step at the end, even when a case changed
                                // nothing.
                                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), Ex))
                                {
                                    switch (Ex)
                                    {
                                        case "05.Change.String.Create":
                                        case "Draw.StringCreate":
                                            // Create draws into the current string layer with an
                                            // empty name. FindPathFromMiddle builds a path through
                                            // the clicked point numbers and reports the side. A
                                            // null or empty path, or a failed LoadFoundPath,
                                            // leaves without creating anything, though the block
                                            // still commits and ret becomes true.
                                            input_name = "";
                                            input_layer = drawArea.LayerMng.CurrentLayerString;
                                            input_type = "String";
                                            uint side = 0;
                                            ArrayList pathlist = GeometryTools.FindPathFromMiddle(drawArea, ref side,
                                                this.clickPointNos);
                                            if (pathlist == null || pathlist.Count <= 0
                                                || !LoadFoundPath(drawArea, drawArea.DcmMng.LastClickPoint, nd, pathlist, side))
                                            {
                                                break;
                                            }
                                            NewInternalLayer = drawArea.LayerMng.CreateNewStandardString(
                                                drawArea, PathData, false);

                                            if (NewInternalLayer != null)
                                            {
                                                drawArea.GuideMng.AddPostBackEntityId(NewInternalLayer.GetFirstEntityId());
                                            }
                                            break;
                                        case "10.Change.String.Explode":
                                        case "Draw.StringExplode":
                                            // The first string is exploded through its layer
                                            // object. The rest are exploded by layer id from index
                                            // 1, because index 0 was taken as modifyStringEntity
                                            // in ToolStart. ResetInternalLayers then runs once for
                                            // all of them.
                                            stringLayer.Explode(drawArea.LayerMng, drawArea.MCDMng);

                                            if (modifyStringEntities != null && modifyStringEntities.Count > 1)
                                            {
                                                for (int i = 1; i < modifyStringEntities.Count; i++)
                                                {
                                                    drawArea.LayerMng.ExplodeStringLayer(
                                                        ((Entity)modifyStringEntities[i]).LayerID);
                                                }
                                            }
                                            drawArea.MCDMng.ResetInternalLayers(drawArea.LayerMng);
                                            // This errInfo is a result message key passed to
                                            // CancelOrContinue, not an error.
                                            errInfo = "mc.String.Explode.Text";
                                            break;
                                        case "20.Change.String.Add.Point":
                                        case "Draw.StringAdd.Point":
                                            // First, annotations on the segment between the two
                                            // vertices are collected with flag true, deleted, and
                                            // the list is cleared. Then the vertex is inserted.
                                            // After that, both slots are set to the new point and
                                            // annotations are collected again with flag false, so
                                            // the block at the end re-creates them.
                                            int annLen = stringLayer.GetAnnotationEntities(annList, otherEntityPoints, true);
                                            if (annLen > 0)
                                            {
                                                annMng.SetEntityAnnotation("Delete", annList);
                                                annList.ClearAnnotationArrays();
                                            }
                                            
                                            stringLayer.AddVertex(otherEntityPoints, pts[0]);
                                            if (annLen > 0)
                                            {
                                                otherEntityPoints[1] = otherEntityPoints[0] = pts[0];
                                                stringLayer.GetAnnotationEntities(annList, otherEntityPoints, false);
                                            }
                                            delete = true;
                                            break;
                                        case "30.Change.String.Remove.Point":
                                        case "Draw.StringRemove.Point":
                                            // Remove starts with the removed point in both slots.
                                            // RemoveVertex returns the pair used to collect
                                            // annotations again after the removal.
                                            otherEntityPoints = new uint[] { pts[0], pts[0] };
                                            int annLen2 = stringLayer.GetAnnotationEntities(annList, otherEntityPoints, true);
                                            if (annLen2 > 0)
                                            {
                                                annMng.SetEntityAnnotation("Delete", annList);
                                                annList.ClearAnnotationArrays();
                                            }
                                            otherEntityPoints = stringLayer.RemoveVertex(pts[0]);
                                            if (annLen2 > 0)
                                            {
                                                stringLayer.GetAnnotationEntities(annList, otherEntityPoints, false);
                                            }
                                            delete = true;
                                            break;
                                        case "40.Change.String.Split":
                                        case "Draw.StringSplit":
                                            // The new polyline layer takes its type from __PL__
                                            // and its other attributes from __PN__ and __PT__ of
                                            // the original. SplitInternalEntities then divides the
                                            // entities at pts[0] between the two layers.
                                            string lt = stringLayer.GetAttribute("__PL__");
                                            string ln = stringLayer.GetAttribute("__PN__");
                                            string lnt = stringLayer.GetAttribute("__PT__");

                                            Layer stringLayer2 = drawArea.TheLayers.CreateNewLayerTypePolyline(lt);
                                            stringLayer2.SetAttributes(ln, lnt, lt, "1");

                                            stringLayer.SplitInternalEntities(stringLayer2, pts[0]);

                                            // After __PX__ is copied, slot 104 of the new layer is
                                            // set to the first part's statistics result plus the
                                            // original's slot 104 value. For example, dt1 = 120.5
                                            // and dt2 = 1000 store DistanceText(1120.5).
                                            stringLayer.CopyAttributesTo(stringLayer2, "__PX__");
                                            double distance2 = 0;
                                            double dt1 = stringLayer.CalculateStatistics(ref distance2, true);
                                            stringLayer2.CalculateStatistics(ref distance2, true);
                                            double dt2 = stringLayer.GetAttributeDouble("__PX__", 104);
                                            stringLayer2.SetAttribute("__PX__", App.PgmSet.DistanceText(dt1 + dt2), 104);

                                            errInfo = "mc.String.Split.Text";
                                            if (stringLayer2 != null)
                                            {
                                                double distance = 0;
                                                stringLayer2.CalculateStatistics(ref distance, true);
                                            }
                                            // delete stays false because both layers' statistics
                                            // were already recalculated above.
                                            delete = false;
                                            break;
                                        case "50.Change.String.Join":
                                        case "Draw.StringJoin":
                                            if (modifyStringEntity2 != null)
                                            {
                                                // A picked string layer is merged with
                                                // JoinString(Layer), whose returned text goes on to
                                                // CancelOrContinue. A lone arc or line is appended
                                                // with JoinString(Entity).
                                                Layer joinLayer = drawArea.LayerMng.GetLayerByID(modifyStringEntity2.LayerID);
                                                if (joinLayer != null && joinLayer.LayerInternal)
                                                {
                                                    errInfo = stringLayer.JoinString(joinLayer);
                                                }
                                                else if (modifyStringEntity2.GetType() == typeof(Draw2PointArc))
                                                {
                                                    stringLayer.JoinString(modifyStringEntity2);
                                                }
                                                else if (modifyStringEntity2.GetType() == typeof(DrawLine))
                                                {
                                                    stringLayer.JoinString(modifyStringEntity2);
                                                }
                                                // The second picked entity is deleted in every
                                                // branch, and modifyStringEntity2 is cleared so a
                                                // later run cannot reuse it.
                                                drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, modifyStringEntity2);
                                                modifyStringEntity2 = null;
                                                delete = true;
                                            }
                                            break;
                                        case "60.Change.String.Reverse":
                                        case "Draw.StringReverse":
                                            // After reversing, the path lines of the string are
                                            // posted to the guide manager; the DrawPath is
                                            // disposed once the lines are taken.
                                            stringLayer.ReverseString();
                                            using (DrawPath dpath = new DrawPath(stringLayer))
                                            {
                                                drawArea.GuideMng.AddPostBackGuideEntities(dpath.GetPathLines(drawArea, true));
                                            }
                                            break;
                                    }
                                    // Add, Remove and Join set delete, which here only triggers a
                                    // statistics recalculation of the edited string.
                                    if (delete)
                                    {
                                        if (stringLayer != null)
                                        {
                                            double distance = 0;
                                            stringLayer.CalculateStatistics(ref distance, true);
                                        }
                                    }
                                    // Annotations collected after the edit are deleted and then
                                    // created again. Next, all text annotation keys from every
                                    // layer are gathered into one dictionary (128 is only its
                                    // starting capacity), and both the string and all layers reset
                                    // their annotation entities against it.
                                    if (annList.Length > 0)
                                    {
                                        annMng.SetEntityAnnotation("Delete", annList);
                                        annMng.SetEntityAnnotation("Create", annList);


                                        // Reset annotation
                                        Dictionary<long, LinkedPair> AllAttrKeyText =
                                            new Dictionary<long, LinkedPair>(128);
                                        drawArea.TheLayers.GetAllTextAnnotationKeys(AllAttrKeyText);
                                        if (stringLayer != null)
                                        {
                                            stringLayer.ResetAnnotationEntity(AllAttrKeyText);
                                            drawArea.TheLayers.ResetAnnotationTextEntity(AllAttrKeyText);
                                        }
                                    }

                                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                                    ret = true;
                                }
                            }
                        }
                    }
                }
            }
            if (isErr)
            {
                // An error moves CurrentStep back one, so the tool waits for the last pick again;
                // for example, a failed Join returns to step 2, and the next click is again taken
                // as the second object. Only errors with a message key are logged, followed by a
                // rebuild and the error sound.
                CurrentStep--;
                if (!string.IsNullOrEmpty(errInfo))
                {
                    drawArea.JobLogMng.AddPostBackMessage(errInfo);
                    drawArea.PostCommandRebuild();
                    Base.Platform.PlaySystemSound("sndError");
                }
                errInfo = "";
            }
            else
            {
                // Without an error, CancelOrContinue receives errInfo, which may hold a result
                // message from Explode, Split or Join. When it returns false, the edited entity is
                // posted back to the guide manager.
                if (!CancelOrContinue(drawArea, true, errInfo))
                {
                    drawArea.GuideMng.AddPostBackEntityId(modifyStringEntity);
                }
            }

            return ret;
        }
        #endregion --------------------------------------------------------------------------------
        #region Mouse Move Menu --------------------------------------------------------------------        
        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD p = drawArea.BackTrackMouseD(e.Location);
            PointI pLoc = new PointI(e.Location);

            // A point pick counts only for an internal string that is already chosen. Split
            // refuses the string's start or end point, and Remove refuses when VertexCount() is 1,
            // both with the same message. Add has no check here. A refused pick leaves CurrentStep
            // unchanged.
            if (this.SnapPoint == SnapTypeAllowed.PointSnap)
            {
                uint foundPointNo = this.SnapGuidePoint(drawArea, pLoc, ref p, false);
                if (!BreakCurrentAction && foundPointNo != 0)
                {
                    bool valid = true;
                    if (this.modifyStringEntity != null)
                    {
                        Layer stringLayer = drawArea.LayerMng.GetLayerByID(this.modifyStringEntity.LayerID);
                        if (stringLayer != null && stringLayer.LayerInternal)
                        {
                            if (Ex == "40.Change.String.Split" || Ex == "Draw.StringSplit")
                            {
                                if (stringLayer.IsEndPoint(foundPointNo) || stringLayer.IsStartPoint(foundPointNo))
                                {
                                    App.Show("mc.Error.String.End.Point");
                                    valid = false;
                                }
                            }
                            else if (Ex == "30.Change.String.Remove.Point" | Ex == "Draw.StringRemove.Point")
                            {
                                if (stringLayer.VertexCount() == 1)
                                {
                                    App.Show("mc.Error.String.End.Point");
                                    valid = false;
                                }
                            }
                            if (valid)
                            {
                                // pts[0] is the point number NewEntity reads for every point-based
                                // operation.
                                this.pts[0] = foundPointNo;
                                CurrentStep = CurrentStep + 1;
                            }
                        }
                    }
                }
            }
            else if (this.SnapPoint == SnapTypeAllowed.StringSnap
                || this.SnapPoint == SnapTypeAllowed.StringArcLineSnap
                || this.SnapPoint == SnapTypeAllowed.PointAndAllLinesSnap)
            {
                // Arcs are tried before lines. Except under StringArcLineSnap, the snapped entity
                // must lie on an existing layer, and that layer must be internal for every
                // operation except Create. StringArcLineSnap, set for Join's second pick, accepts
                // any arc or line.
                Entity e1 = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                if (e1 != null && this.SnapPoint != SnapTypeAllowed.StringArcLineSnap)
                {
                    Layer stringLayer = drawArea.LayerMng.GetLayerByID(e1.LayerID);
                    if (stringLayer == null)
                    {
                        e1 = null;
                    }
                    else if (Ex != "05.Change.String.Create" && Ex != "Draw.StringCreate"
                        && stringLayer.LayerInternal == false)
                    {
                        e1 = null;
                    }
                }
                if (e1 != null)
                {
                    // A pick made at step 2 becomes the second object, Join's other string, arc or
                    // line; any other pick sets modifyStringEntity.
                    if (CurrentStep == 2)
                    {
                        modifyStringEntity2 = e1;
                    }
                    else
                    {
                        modifyStringEntity = e1;
                    }
                    CurrentStep = CurrentStep + 1;
                }
                else
                {
                    e1 = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (e1 != null)
                    {
                        if (this.SnapPoint != SnapTypeAllowed.StringArcLineSnap)
                        {
                            Layer stringLayer = drawArea.LayerMng.GetLayerByID(e1.LayerID);
                            if (stringLayer == null)
                            {
                                e1 = null;
                            }
                            else if (Ex != "05.Change.String.Create" && Ex != "Draw.StringCreate"
                                && stringLayer.LayerInternal == false)
                            {
                                e1 = null;
                            }
                        }
                        if (e1 != null)
                        {
                            if (CurrentStep == 2)
                            {
                                modifyStringEntity2 = e1;
                            }
                            else
                            {
                                modifyStringEntity = e1;
                            }
                            CurrentStep = CurrentStep + 1;
                        }
                    }
                }
            }

            // Store runs when the last pick completes the steps. For example, Join with nothing
            // preselected has Steps 3: the first click sets modifyStringEntity (step 2),
            // MessageNow then switches to StringArcLineSnap, and the second click sets
            // modifyStringEntity2 (step 3) and sends Store.
            if (!BreakCurrentAction)
            {
                if (CurrentStep == Steps)
                {
                    this.SendCommand(drawArea, "Store");
                }
                else
                {
                    MessageDue = true;
                }
            }
            ActivateInputForm(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            // Grid snapping is forced off on every move, and guide points are snapped only during
            // steps 1 and 2. MessageNow runs on each move, so its snap-mode switch takes effect as
            // soon as the cursor moves after a pick.
            SnapGrid = SnapTypeAllowed.NoSnap;
            PointD p = drawArea.BackTrackMouseD(e.Location);
            PointI pLoc = new PointI(e.Location);
            if (CurrentStep == 1 || CurrentStep == 2)
            {
                SnapGuidePoint(drawArea, null, 0, pLoc, ref p);
            }
            string msg = MessageNow(drawArea, null);
            DisplayTip(drawArea, msg, p);
            base.OnMouseMove(drawArea, e);
        }
        // 描述该步骤
        public override string MessageNow(DrawAreaControl drawArea, string func)
        {
            // Besides returning the prompt, this sets SnapPoint for step 2 of Add, Remove and
            // Split (points) and of Join (StringArcLineSnap), then clears MessageDue. The generic
            // pick text is used only when no specific text applies and either MessageDue is set or
            // the step is 1; otherwise the result can be empty. For example, Add shows the generic
            // text at step 1 and the add-point text at step 2.
            bool onlyShow = false;
            string st = "";
            if (MessageDue || CurrentStep == 1)
            {
                onlyShow = true;
            }

            switch (Ex)
            {
                case "05.Change.String.Create":
                case "Draw.StringCreate":
                    st = PDN_Resources.GetString("mc.String.Pick.Create.Text");
                    break;
                case "10.Change.String.Explode":
                case "Draw.StringExplode":
                    break;
                case "20.Change.String.Add.Point":
                case "Draw.StringAdd.Point":
                    if (CurrentStep == 2)
                    {
                        st = PDN_Resources.GetString("mc.String.Pick.Add.Point.Text");
                        this.SnapPoint = SnapTypeAllowed.PointSnap;
                    }
                    break;
                case "30.Change.String.Remove.Point":
                case "Draw.StringRemove.Point":
                    if (CurrentStep == 2)
                    {
                        st = PDN_Resources.GetString("mc.String.Pick.Remove.Point.Text");
                        this.SnapPoint = SnapTypeAllowed.PointSnap;
                    }
                    break;
                case "40.Change.String.Split":
                case "Draw.StringSplit":
                    if (CurrentStep == 2)
                    {
                        st = PDN_Resources.GetString("mc.String.Pick.Split.Point.Text");
                        this.SnapPoint = SnapTypeAllowed.PointSnap;
                    }
                    break;
                case "50.Change.String.Join":
                case "Draw.StringJoin":
                    if (CurrentStep == 2)
                    {
                        st = PDN_Resources.GetString("mc.String.Pick.Join.Text");
                        this.SnapPoint = SnapTypeAllowed.StringArcLineSnap;
                    }
                    break;
            }

            if (onlyShow && string.IsNullOrEmpty(st))
            {
                st = PDN_Resources.GetString("mc.String.Pick.Text");
            }

            this.MessageDue = false;
            return st;
        }
        #endregion --------------------------------------------------------------------------------
    }
}
