/*
 * Runs the interactive string tools: create, explode, add point, remove point, split, join,
 * reverse and section. Each is reached by a numbered "Change" key or a "Draw." key held in Ex;
 * section has only the "Draw." key. ToolStart picks up any preselected string, sets how many steps
 * the operation needs and the snap mode for the next click. OnMouseUp fills modifyStringEntity,
 * modifyStringEntity2 or pts[0] and advances CurrentStep, while MessageNow, run on every mouse
 * move, switches the snap mode for the second pick. When CurrentStep reaches Steps a "Store"
 * command is sent, ToggleSwitch routes it to NewEntity, and NewEntity checks the picks, then edits
 * the layers inside one undo step and rebuilds annotation.
 */
using System;
using System.Collections;

using Base;
using Base.Drawing;

using JaltaRa;
using File_MCD;
using CommonSettings;
using CommonSettings.Annotation;
using ControlBase.CaldeLin;
using ResourcesBase;
using System.Collections.Generic;

namespace DrawTools
{
    /// <summary>
    /// Operations on strings
    /// </summary>
    class ToolStringOperation : ToolStringBase
    {
        /// <summary>
        /// The data string becomes Ex, the operation key that every switch in this class compares
        /// against by exact text, so a key matching none of the listed cases gets only the generic
        /// prompt and no case in NewEntity's switches.
        /// </summary>
        public ToolStringOperation(App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            this.Ex = data;
            this.ToolType = type;
        }

        /// <summary>
        /// Defaults set before the first start: a single step, no free points, no grid snap and
        /// AutoClose. ToolStart later raises Steps to 2 or 3 depending on the operation.
        /// </summary>
        public override void Initial()
        {
            this.Steps = 1;
            this.AllowNewPoint = false;
            this.SnapGrid = SnapTypeAllowed.NoSnap;
            this.AllowObjectSelectionMenu = true;
            this.AutoClose = true;
            this.ControlKeyInUse = true;
            base.Initial();
        }

        /// <summary>
        /// Collect a point
        /// The action is performed when the point is fully entered
        /// </summary>
        /// <param name="func">input command</param>
        /// <param name="drawArea">Drawing area</param>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // Cancel switches are added only while the collection is empty, so a restart of the
            // tool does not register a second cancel switch.
            if (this.Switches.Count == 0)
            {
                // Each operation registers its own 90.Cancel key. ToggleSwitch treats any key
                // containing "90.Cancel" the same way, so the distinct suffixes only keep the
                // entries apart.
                switch (this.Ex)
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

            // Starts at step 1 and makes the next MessageNow call give the first prompt. The
            // checks below move to step 2 when the first pick is already known.
            this.MessageDue = true;
            this.CurrentStep = 1;

            // A string already held by the tool skips the first pick. Its selection is cleared
            // both on the entity and in the layer manager before the user picks the point.
            if (this.modifyStringEntity != null)
            {
                // String is defined from the Tool Point Add & Remove tools
                this.CurrentStep = 2;

                // Remove selection of the current string
                this.modifyStringEntity.Selected = false;
                drawArea.LayerMng.SelectObject(this.modifyStringEntity, true, true);

                drawArea.ViewRefreshRequired = true;
            }
            else
            {
                // Create accepts only an entity whose exact type is DrawLine or Draw2PointArc,
                // compared with GetType, so derived types do not count. Any other selected entity
                // stays in modifyStringEntity but leaves the tool at step 1.
                if (this.Ex == "05.Change.String.Create" || this.Ex == "Draw.StringCreate")
                {
                    // Check first selected objects
                    this.modifyStringEntity = drawArea.LayerMng.GetSelectedEntity();
                    if (this.modifyStringEntity != null && (this.modifyStringEntity.GetType() == typeof(DrawLine) || this.modifyStringEntity.GetType() == typeof(Draw2PointArc)))
                        this.CurrentStep = 2;
                }
                else if (this.Ex == "10.Change.String.Explode" || this.Ex == "Draw.StringExplode")
                {
                    // Check selected objects
                    this.modifyStringEntities = drawArea.LayerMng.GetAllSelectedStringEntities();
                    // All selected strings are exploded together. The first one becomes
                    // modifyStringEntity so that NewEntity can find its layer, and the rest are
                    // handled from index 1 in NewEntity.
                    if (this.modifyStringEntities != null && this.modifyStringEntities.Count > 0)
                    {
                        this.modifyStringEntity = (Entity)this.modifyStringEntities[0];
                        this.CurrentStep = 2;
                    }
                }
                else
                {
                    // Check first selected objects
                    this.modifyStringEntity = drawArea.LayerMng.GetSelectedStringEntity();
                    if (this.modifyStringEntity != null)
                        this.CurrentStep = 2;
                }
            }

            // This is the default for add point, remove point and split: pick a string, pick a
            // vertex, store. With a string already held, the next click must hit a vertex
            // (PointSnap); otherwise it must hit a string.
            this.Steps = 3;
            if (this.modifyStringEntity != null)
                this.SnapPoint = SnapTypeAllowed.PointSnap;
            else
                this.SnapPoint = SnapTypeAllowed.StringSnap;

            // Operations that need only the string itself finish at step 2. Join keeps 3 steps for
            // its second string, and create snaps to points and all lines because it may start
            // from a loose line or arc.
            switch (this.Ex)
            {
                case "05.Change.String.Create":
                case "Draw.StringCreate":
                    this.Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;
                    break;
                case "10.Change.String.Explode":
                case "Draw.StringExplode":
                    this.Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
                case "50.Change.String.Join":
                case "Draw.StringJoin":
                    this.Steps = 3;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
                case "60.Change.String.Reverse":
                case "Draw.StringReverse":
                    this.Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
                case "Draw.StringSection":
                    this.Steps = 2;
                    this.SnapPoint = SnapTypeAllowed.StringSnap;
                    break;
            }

            // Example: add point with a preselected string gives CurrentStep 2 against Steps 3, so
            // the tool waits for the vertex click. Reverse with a preselected string gives 2
            // against 2 and stores at once without any click.
            if (this.CurrentStep == this.Steps)
            {
                this.SendCommand(drawArea, "Store");
            }
            else
            {
                this.MessageNow(drawArea, null);
            }
        }

        /// <summary>
        /// Revert to previous step
        /// called after ctrl+Z
        /// </summary>
        /// <param name="dac">Drawing area</param>
        public override void ToolReDraw(DrawAreaControl dac)
        {
            // The held string is deselected before the base class steps back, so it does not stay
            // selected in the layer manager while the step is entered again.
            if (this.modifyStringEntity != null)
            {
                // Remove selection of the current string
                this.modifyStringEntity.Selected = false;
                dac.LayerMng.SelectObject(this.modifyStringEntity, true, true);
                dac.ViewRefreshRequired = true;
            }

            // revert to previous step
            base.ToolReDraw(dac);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base handling runs first. Its result is replaced only for the two keys handled
            // here, and these are matched by substring, so any key containing "90.Cancel" or
            // "Store" takes these paths.
            bool result = base.ToggleSwitch(drawArea, data);

            // A command rebuild is requested before the tool is cancelled.
            if (data.Contains("90.Cancel"))
            {
                drawArea.PostCommandRebuild();
                drawArea.ToolCancel();
                result = true;
            }
            else if (data.Contains("Store"))
            {
                // Store runs the operation with the switch key as data[0]. NewEntity checks that
                // data[0] contains "Store" again.
                this.NewEntity(drawArea, new string[] { data, "" });
                result = true;
            }
            return result;
        }

        public override void ToolReload(DrawAreaControl drawArea)
        {
            base.ToolReload(drawArea);
        }

        /// <summary>
        /// Perform the string operation
        /// </summary>
        /// <param name="drawArea">Drawing area</param>
        /// <param name="data">form data</param>
        /// <returns></returns>
		public override bool NewEntity(DrawAreaControl drawArea, String[] data)
        {
            // errorMessage carries a resource key to the end of the method. On a rejected pick it
            // goes to the job log; otherwise it is passed to CancelOrContinue, which is how the
            // explode and split texts reach the user. cont marks a rejected pick that steps back
            // for another try, update asks for statistics to be recalculated, and done becomes
            // true only after the undo step commits.
            string errorMessage = "";
            bool done = false;
            bool cont = false;
            bool update = false;

            // This array is handed only to LoadFoundPath in the create branch.
            string[] oldAnnotation = new string[10];

            // Nothing is changed unless the key is a store and GetInputData accepts the data.
            // Without a held string or its layer, control falls to the end with cont false, and
            // CancelOrContinue decides what follows.
            if (data[0].Contains("Store") && GetInputData(drawArea, data))
            {
                if (this.modifyStringEntity != null)
                {
                    uint[] closestPair = null;

                    Layer cLayer = drawArea.LayerMng.GetLayerByID(this.modifyStringEntity.LayerID);
                    if (cLayer != null)
                    {
                        // Except for create, which may start from a loose line or arc, the first
                        // pick must belong to an internal layer; otherwise go stays false and no
                        // layer is changed.
                        bool go = false;

                        // Point must be in an internal layer
                        if (cLayer.LayerInternal || this.Ex == "05.Change.String.Create" || this.Ex == "Draw.StringCreate")
                        {
                            go = true;
                            switch (this.Ex)
                            {
                                case "20.Change.String.Add.Point":
                                case "Draw.StringAdd.Point":
                                    // FindClosestVertexPair gives the two vertices around the
                                    // picked point. A 0 in either slot is treated as an error,
                                    // logged at the end with key 250 and the error sound.
                                    closestPair = cLayer.FindClosestVertexPair(pts[0]);

                                    if (closestPair[0] == 0 || closestPair[1] == 0)
                                    {

                                        errorMessage = "mc.Error.String.Add.250";
                                        cont = true;
                                        Base.Platform.PlaySystemSound("");
                                        go = false;
                                    }
                                    else if (closestPair[0] == pts[0] || closestPair[1] == pts[0])
                                    {

                                        // A point that is already one of the two vertices is
                                        // rejected, since the string already passes through it.
                                        errorMessage = "mc.Error.String.Add.200";
                                        cont = true;
                                        go = false;
                                    }
                                    else if (closestPair[0] != closestPair[1])
                                    {
                                        // When the two vertices differ, the edge between them must
                                        // be found as a line or arc. If none is found, the add is
                                        // dropped with no error key and no step back.
                                        Entity tstEntity = cLayer.GraphicEntities.FindLineArcEntity(closestPair[0], closestPair[1]);
                                        if (tstEntity == null)
                                        {
                                            go = false;
                                            break;
                                        }
                                        // For an arc edge, the point is accepted only if the
                                        // bearing from the arc's first point to its second matches
                                        // the bearing from the new point to that second point
                                        // under issamepoint. Otherwise the difference is shown
                                        // through DistanceText and the pick is repeated; for
                                        // example, bearings 1.20 and 1.35 show 0.15. If any of the
                                        // three file points is not found, the check is skipped and
                                        // the add proceeds.
                                        if (tstEntity.GetType() == typeof(Draw2PointArc))
                                        {
                                            // check angle
                                            MCfilept cMCP1 = drawArea.mcd.GetFilePoint(tstEntity.GetPointNo(0));
                                            MCfilept cMCP2 = drawArea.mcd.GetFilePoint(pts[0]);
                                            MCfilept cMCP3 = drawArea.mcd.GetFilePoint(tstEntity.GetPointNo(1));
                                            if (cMCP1 == null || cMCP2 == null || cMCP3 == null)
                                                break;
                                            double cDist = 0d; double startAngle = 0d; double endAngle = 0d;
                                            GeometryTools.polar(cMCP1, cMCP3, ref cDist, ref startAngle);
                                            GeometryTools.polar(cMCP2, cMCP3, ref cDist, ref endAngle);
                                            if (SurveyMaths.issamepoint(startAngle, endAngle))
                                                break;
                                            string cLine = string.Concat(PDN_Resources.GetString("mc.Error.String.Add.100"), " ", this.App.PgmSet.DistanceText(Math.Abs(startAngle - endAngle)));
                                            this.App.Show(cLine);
                                            go = false;
                                            cont = true;
                                        }
                                    }
                                    break;
                                case "50.Change.String.Join":
                                case "Draw.StringJoin":
                                    // The join checks run only once a second entity is picked.
                                    // entP11 and entP21 hold the first string's end points. entP12
                                    // equal to entP21 after the checks is the signal that the
                                    // second pick connects; any other value rejects the join with
                                    // a message listing both sets of end points.
                                    if (this.modifyStringEntity2 != null)
                                    {
                                        uint entP11 = 0, entP12 = 0, entP21 = 0, entP22 = 0;

                                        string ent1 = cLayer.GetStartEndPoints(false, ref entP11, ref entP21);
                                        string ent2 = "";

                                        Layer selLayer = drawArea.LayerMng.GetLayerByID(this.modifyStringEntity2.LayerID);
                                        // A second internal string connects when any of its end
                                        // points equals either end point of the first. Picking the
                                        // same string twice is rejected with its own message and a
                                        // step back.
                                        if (selLayer != null && selLayer.LayerInternal)
                                        {
                                            ent2 = selLayer.GetStartEndPoints(false, ref entP12, ref entP22);
                                            if (entP21 == entP12 || entP21 == entP22 || entP11 == entP12 || entP11 == entP22)
                                            {
                                                entP12 = entP21;
                                                if (selLayer.ID == cLayer.ID)
                                                {
                                                    cont = true;
                                                    this.App.Show("mc.Error.String.Add.255");
                                                    go = false;
                                                }
                                            }
                                        }
                                        else if (this.modifyStringEntity2.GetType() == typeof(Draw2PointArc))
                                        {
                                            // A loose arc connects by sharing an end point, or
                                            // when its two points already appear next to each
                                            // other, in either order, in the first string's vertex
                                            // list. Only when neither holds is ent2 filled with
                                            // its point numbers for the message.
                                            entP12 = this.modifyStringEntity2.GetPointNo(0);
                                            entP22 = this.modifyStringEntity2.GetPointNo(2);
                                            if (entP21 == entP12 || entP21 == entP22 || entP11 == entP12 || entP11 == entP22)
                                            {
                                                entP12 = entP21;
                                            }
                                            else
                                            {
                                                uint[] verts = cLayer.GetVertexPoints();
                                                for (int ix = 1; ix < verts.Length; ix++)
                                                {
                                                    if ((verts[ix - 1] == entP12 && verts[ix] == entP22) || (verts[ix] == entP12 && verts[ix - 1] == entP22))
                                                    {
                                                        entP12 = entP21;
                                                        break;
                                                    }
                                                }
                                                if (entP12 != entP21)
                                                    ent2 = string.Concat(entP12.ToString(), ", ", entP22.ToString());
                                            }
                                        }
                                        else if (this.modifyStringEntity2.GetType() == typeof(DrawLine))
                                        {
                                            // A loose line connects only by sharing an end point
                                            // with the first string.
                                            entP12 = this.modifyStringEntity2.GetPointNo(0);
                                            entP22 = this.modifyStringEntity2.GetPointNo(1);
                                            if (entP21 == entP12 || entP21 == entP22 || entP11 == entP12 || entP11 == entP22)
                                            {
                                                entP12 = entP21;
                                            }
                                            else
                                            {
                                                ent2 = string.Concat(entP12.ToString(), ", ", entP22.ToString());
                                            }
                                        }
                                        if (entP21 != entP12)
                                        {
                                            this.App.Show(string.Concat(PDN_Resources.GetString("mc.Error.String.Join.100"), " ", ent1, " -> ", ent2));
                                            go = false;
                                            cont = true;
                                        }
                                    }
                                    break;
                                // Section does no editing here. It posts the section command and
                                // returns true at once, which skips the undo step and the
                                // step-back and cancel handling at the end.
                                case "Draw.StringSection":
                                    drawArea.PostCommand("Terrain.Section.Fast");
                                    return true;
                            };
                        }

                        // perform the operation on the string
                        if (go)
                        {
                            // These collect the annotations touching the edited part, so they can
                            // be deleted before the edit and recreated after it.
                            AnnotationManager oldAnnotationObject = new AnnotationManager(drawArea);
                            AnnotationListManager oldAnnotationListObject = new AnnotationListManager(this.Ex, false, false);

                            // Every change runs inside one locked undo step keyed by Ex, and
                            // CommitAndUnlock at the end of this block closes it, so each
                            // operation is undone as one action.
                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), this.Ex))
                            {
                                switch (this.Ex)
                                {
                                    case "05.Change.String.Create":
                                    case "Draw.StringCreate":
                                        // Create writes an unnamed string on the current string
                                        // layer. FindPathFromMiddle walks from the clicked point
                                        // numbers and sets terminateEntity. LoadFoundPath must
                                        // succeed before the new standard string is built from
                                        // PathData, and the new layer's first entity is then
                                        // posted back to the guide manager.
                                        input_name = "";
                                        input_layer = drawArea.LayerMng.CurrentLayerString;
                                        input_type = "String";

                                        uint terminateEntity = 0;
                                        ArrayList pathPoints = GeometryTools.FindPathFromMiddle(drawArea, ref terminateEntity, this.clickPointNos);
                                        if (pathPoints != null && pathPoints.Count > 0)
                                        {
                                            if (LoadFoundPath(drawArea, drawArea.DcmMng.LastClickPoint, oldAnnotation, pathPoints, terminateEntity))
                                            {
                                                this.NewInternalLayer = drawArea.LayerMng.CreateNewStandardString(drawArea, this.PathData, false);
                                                if (this.NewInternalLayer != null)
                                                    drawArea.GuideMng.AddPostBackEntityId(this.NewInternalLayer.GetFirstEntityId());
                                            }
                                        }
                                        break;

                                    case "10.Change.String.Explode":
                                    case "Draw.StringExplode":

                                        // Explode 
                                        cLayer.Explode(drawArea.LayerMng, drawArea.MCDMng);
                                        // The held string's layer was exploded just above, so the
                                        // loop starts at 1 because index 0 is that same string.
                                        // ResetInternalLayers then runs once after all explodes.
                                        if (this.modifyStringEntities != null && this.modifyStringEntities.Count > 1)
                                        {
                                            for (int iu = 1; iu < this.modifyStringEntities.Count; iu++)
                                            {
                                                drawArea.LayerMng.ExplodeStringLayer(((Entity)this.modifyStringEntities[iu]).LayerID);
                                            }
                                        }
                                        // Make sure all lines are there
                                        drawArea.MCDMng.ResetInternalLayers(drawArea.LayerMng);
                                        // This is not an error: the key reaches CancelOrContinue
                                        // at the end as the result text.
                                        errorMessage = "mc.String.Explode.Text";
                                        break;

                                    case "20.Change.String.Add.Point":
                                    case "Draw.StringAdd.Point":
                                        // Annotation on the edge being split is collected through
                                        // the vertex pair, deleted, and the list emptied before
                                        // the vertex is inserted. Afterwards both pair entries
                                        // become the new point, and annotation is collected again
                                        // around it so that it can be recreated after the switch.
                                        int annoCount = cLayer.GetAnnotationEntities(oldAnnotationListObject, closestPair, true);
                                        if (annoCount > 0)
                                        {
                                            oldAnnotationObject.SetEntityAnnotation("Delete", oldAnnotationListObject);
                                            oldAnnotationListObject.ClearAnnotationArrays();
                                        }

                                        // Add pt
                                        cLayer.AddVertex(closestPair, pts[0]);

                                        if (annoCount > 0)
                                        {
                                            closestPair[1] = closestPair[0] = pts[0];
                                            cLayer.GetAnnotationEntities(oldAnnotationListObject, closestPair, false);
                                        }
                                        update = true;
                                        break;

                                    case "30.Change.String.Remove.Point":
                                    case "Draw.StringRemove.Point":
                                        // For removal both pair entries are the vertex itself, so
                                        // the annotation collected is the one at that point. The
                                        // pair returned by RemoveVertex is then used to collect
                                        // annotation again.
                                        closestPair = new uint[] { pts[0], pts[0] };
                                        annoCount = cLayer.GetAnnotationEntities(oldAnnotationListObject, closestPair, true);
                                        if (annoCount > 0)
                                        {
                                            oldAnnotationObject.SetEntityAnnotation("Delete", oldAnnotationListObject);
                                            oldAnnotationListObject.ClearAnnotationArrays();
                                        }

                                        // Remove pt
                                        closestPair = cLayer.RemoveVertex(pts[0]);

                                        if (annoCount > 0)
                                            cLayer.GetAnnotationEntities(oldAnnotationListObject, closestPair, false);
                                        update = true;
                                        break;

                                    // The new layer is created with the old string's name and then
                                    // given the same number, type and name values, so both parts
                                    // carry the same attribute values.
                                    case "40.Change.String.Split":
                                    case "Draw.StringSplit":
                                        {
                                            // create name, attributes from old layer
                                            string cName = cLayer.GetAttribute("__PL__");
                                            string cNumber = cLayer.GetAttribute("__PN__");
                                            string cType = cLayer.GetAttribute("__PT__");

                                            // create new layer & code
                                            Layer tLayer = drawArea.TheLayers.CreateNewLayerTypePolyline(cName);
                                            // SplitInternalEntities divides the entities at pts[0]
                                            // between cLayer and the new tLayer.
                                            tLayer.SetAttributes(cNumber, cType, cName, "1");

                                            // split
                                            cLayer.SplitInternalEntities(tLayer, pts[0]);

                                            // set new distances
                                            cLayer.CopyAttributesTo(tLayer, "__PX__");
                                            // Both layers' statistics are recalculated, and
                                            // cLength is only a scratch value for both calls. The
                                            // old layer's length after the split plus its
                                            // attribute 104 of __PX__ becomes the new layer's
                                            // value. Example: a remaining length of 120 with a
                                            // stored 500 gives the new part 620, formatted by
                                            // DistanceText.
                                            double cLength = 0;
                                            double oldLength = cLayer.CalculateStatistics(ref cLength, true);
                                            tLayer.CalculateStatistics(ref cLength, true);

                                            // set length for old layer
                                            double oldSplitLength = cLayer.GetAttributeDouble("__PX__", 104);

                                            tLayer.SetAttribute("__PX__", this.App.PgmSet.DistanceText(oldLength + oldSplitLength), 104);

                                            // As with explode, the result text is shown through
                                            // CancelOrContinue. update stays false because the
                                            // statistics were already recalculated here.
                                            errorMessage = "mc.String.Split.Text";

                                            if (tLayer != null)
                                            {
                                                double oSplitLength = 0;
                                                tLayer.CalculateStatistics(ref oSplitLength, true);
                                            }
                                            update = false;
                                        }
                                        break;

                                    case "50.Change.String.Join":
                                    case "Draw.StringJoin":
                                        // Joining to another internal string returns a message
                                        // used as the result text, while loose arcs and lines are
                                        // appended directly. In each case the second entity is
                                        // then deleted and its field cleared, so a repeated store
                                        // skips this branch.
                                        if (this.modifyStringEntity2 != null)
                                        {
                                            Layer selLayer = drawArea.LayerMng.GetLayerByID(this.modifyStringEntity2.LayerID);
                                            if (selLayer != null && selLayer.LayerInternal)
                                            {
                                                errorMessage = cLayer.JoinString(selLayer);
                                            }
                                            else if (this.modifyStringEntity2.GetType() == typeof(Draw2PointArc))
                                            {
                                                cLayer.JoinString(this.modifyStringEntity2);
                                            }
                                            else if (this.modifyStringEntity2.GetType() == typeof(DrawLine))
                                            {
                                                cLayer.JoinString(this.modifyStringEntity2);
                                            }
                                            drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, this.modifyStringEntity2);
                                            this.modifyStringEntity2 = null;
                                            update = true;
                                        }
                                        break;

                                    case "60.Change.String.Reverse":
                                    case "Draw.StringReverse":
                                        // After reversing, a DrawPath over the layer supplies path
                                        // lines that are posted back as guide entities. The path
                                        // is disposed when its using block ends.
                                        cLayer.ReverseString();
                                        using (DrawPath nothing = new DrawPath(cLayer))
                                        {
                                            drawArea.GuideMng.AddPostBackGuideEntities(nothing.GetPathLines(drawArea, true));
                                        }
                                        break;
                                };

                                // Add point, remove point and join set update, so the changed
                                // string gets fresh statistics before annotation is rebuilt.
                                if (update && cLayer != null)
                                {
                                    double length = 0;

                                    // Changes made to internal layer, reset statistics
                                    cLayer.CalculateStatistics(ref length, true);
                                }

                                // Update annotation
                                if (oldAnnotationListObject.Length > 0)
                                {
                                    // Annotation collected around the edit is deleted and then
                                    // recreated from the same list. All text annotation keys are
                                    // then gathered and used to relink annotation on the edited
                                    // layer and on text entities in all layers.
                                    oldAnnotationObject.SetEntityAnnotation("Delete", oldAnnotationListObject);
                                    oldAnnotationObject.SetEntityAnnotation("Create", oldAnnotationListObject);

                                    Dictionary<long, LinkedPair> textLink = new Dictionary<long, LinkedPair>(128);
                                    drawArea.TheLayers.GetAllTextAnnotationKeys(textLink);
                                    if (cLayer != null)
                                    {
                                        cLayer.ResetAnnotationEntity(textLink);
                                        drawArea.TheLayers.ResetAnnotationTextEntity(textLink);
                                    }
                                }

                                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());

                                done = true;
                            }
                        }
                    }
                }
            }

            // A rejected pick steps back one step so that the same pick can be made again while
            // the tool stays active. An error key is logged, the command is rebuilt and the error
            // sound plays. Rejections already shown with App.Show leave errorMessage empty and
            // skip this logging.
            if (cont)
            {
                this.CurrentStep--;
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    drawArea.JobLogMng.AddPostBackMessage(errorMessage);
                    drawArea.PostCommandRebuild();
                    Platform.PlaySystemSound("sndError");
                }
                errorMessage = "";
            }
            else if (!this.CancelOrContinue(drawArea, true, errorMessage))
            {
                // Otherwise CancelOrContinue receives the result text, and when it returns false
                // the held string is posted back to the guide manager.
                drawArea.GuideMng.AddPostBackEntityId(this.modifyStringEntity);
            }
            // This is true only if the undo step was entered and committed. Section returns true
            // earlier by its own path.
            return done;
        }

        /// <summary>
        /// Mouse button raised, try to enter point
        /// </summary>
        /// <param name="drawArea">Drawing area</param>
        /// <param name="e">click e</param>
		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // SnapGuidePoint receives mouseLoc by reference and may change it; clickLoc keeps the
            // raw event position.
            PointD mouseLoc = drawArea.BackTrackMouseD(e.Location);
            PointI clickLoc = new PointI(e.Location);
            // Vertex pick, used once a string is held: a point is taken only if the snap returned
            // a non-zero point number and the held string lies on an internal layer.
            if (this.SnapPoint == SnapTypeAllowed.PointSnap)
            {
                uint clickPoint = this.SnapGuidePoint(drawArea, clickLoc, ref mouseLoc, false);
                if (!this.BreakCurrentAction && clickPoint != 0)
                {
                    bool canAdd = true;
                    if (this.modifyStringEntity != null)
                    {
                        Layer cLayer = drawArea.LayerMng.GetLayerByID(this.modifyStringEntity.LayerID);
                        if (cLayer != null && cLayer.LayerInternal)
                        {
                            // Split refuses the start and end vertices, and remove refuses when
                            // VertexCount is 1. A refused pick shows an error and leaves the step
                            // unchanged.
                            if (this.Ex == "40.Change.String.Split" || this.Ex == "Draw.StringSplit")
                            {
                                if (cLayer.IsEndPoint(clickPoint) || cLayer.IsStartPoint(clickPoint)) { this.App.Show("mc.Error.String.End.Point"); canAdd = false; }
                            }
                            else if ((this.Ex == "30.Change.String.Remove.Point" || this.Ex == "Draw.StringRemove.Point") && cLayer.VertexCount() == 1) { this.App.Show("mc.Error.String.End.Point"); canAdd = false; }
                            if (canAdd)
                            {
                                this.pts[0] = clickPoint;
                                this.CurrentStep++;
                            }
                        }
                    }
                }
            }
            else if (this.SnapPoint == SnapTypeAllowed.StringSnap || this.SnapPoint == SnapTypeAllowed.StringArcLineSnap || this.SnapPoint == SnapTypeAllowed.PointAndAllLinesSnap)
            {
                // Include layers which are not defined yet
                Entity cEnt = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                // Arcs are tried first, then lines, and a rejected arc falls through to the line
                // search. Except in StringArcLineSnap, the entity needs a known layer and, apart
                // from create, an internal one. StringArcLineSnap, set by MessageNow for the
                // second join pick, accepts any arc or line.
                if (cEnt != null && this.SnapPoint != SnapTypeAllowed.StringArcLineSnap)
                {
                    Layer cLayer = drawArea.LayerMng.GetLayerByID(cEnt.LayerID);
                    if (cLayer == null)
                        cEnt = null;
                    else if (this.Ex != "05.Change.String.Create" && this.Ex != "Draw.StringCreate" && !cLayer.LayerInternal)
                        cEnt = null;
                }
                if (cEnt != null)
                {
                    // At step 2 the pick becomes the join partner; otherwise it becomes the main
                    // string. Either way the step advances.
                    if (this.CurrentStep == 2)
                        this.modifyStringEntity2 = cEnt;
                    else
                        this.modifyStringEntity = cEnt;
                    this.CurrentStep++;
                }
                else
                {
                    cEnt = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (cEnt != null)
                    {
                        if (this.SnapPoint != SnapTypeAllowed.StringArcLineSnap)
                        {
                            Layer cLayer = drawArea.LayerMng.GetLayerByID(cEnt.LayerID);
                            if (cLayer == null)
                                cEnt = null;
                            else if (this.Ex != "05.Change.String.Create" && this.Ex != "Draw.StringCreate" && !cLayer.LayerInternal)
                                cEnt = null;
                        }
                        if (cEnt != null)
                        {
                            if (this.CurrentStep == 2)
                                this.modifyStringEntity2 = cEnt;
                            else
                                this.modifyStringEntity = cEnt;
                            this.CurrentStep++;
                        }
                    }
                }
            }

            // Completing the last step sends Store; otherwise MessageDue makes the next MessageNow
            // give a fresh prompt. Example: join goes from 1 to 2 on the first string and from 2
            // to 3 on the partner, and 3 equals Steps, so Store follows.
            if (!this.BreakCurrentAction)
            {
                if (this.CurrentStep == this.Steps)
                    this.SendCommand(drawArea, "Store");
                else
                    this.MessageDue = true;
            }
            this.ActivateInputForm(drawArea);
        }

        /// <summary>
        /// Analyze again
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Grid snap is forced off on every move, and snap previews run only during the first
            // two steps.
            this.SnapGrid = SnapTypeAllowed.NoSnap;

            PointD mouseLoc = drawArea.BackTrackMouseD(e.Location);
            PointI clickLoc = new PointI(e.Location);

            if (this.CurrentStep == 1 || this.CurrentStep == 2)
            {
                this.SnapGuidePoint(drawArea, null, 0, clickLoc, ref mouseLoc);
            }
            // Calling MessageNow here also switches SnapPoint for the second pick of add, remove,
            // split and join. The next OnMouseUp therefore uses the right snap mode only after the
            // mouse has moved at least once.
            string message = this.MessageNow(drawArea, null);
            this.DisplayTip(drawArea, message, mouseLoc);

            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// Method to show mesage according to the state of the drawing
        /// </summary>
        public override string MessageNow(DrawAreaControl drawArea, String func)
        {
            bool first = false;
            string message = "";

            // The generic pick prompt is used only at step 1 or right after a step change, and
            // only when the operation has no text of its own for the step.
            if (this.MessageDue || this.CurrentStep == 1)
                first = true;

            switch (this.Ex)
            {
                case "05.Change.String.Create":
                case "Draw.StringCreate":
                    // Create always shows its own prompt, whatever the step.
                    message = PDN_Resources.GetString("mc.String.Pick.Create.Text");
                    break;
                case "20.Change.String.Add.Point":
                case "Draw.StringAdd.Point":
                    // Besides the text, step 2 sets the snap mode for the vertex pick, so this
                    // method changes tool state and does not only produce display text.
                    if (this.CurrentStep == 2)
                    {
                        message = PDN_Resources.GetString("mc.String.Pick.Add.Point.Text");
                        this.SnapPoint = SnapTypeAllowed.PointSnap;
                    }
                    break;
                case "30.Change.String.Remove.Point":
                case "Draw.StringRemove.Point":
                    if (this.CurrentStep == 2)
                    {
                        message = PDN_Resources.GetString("mc.String.Pick.Remove.Point.Text");
                        this.SnapPoint = SnapTypeAllowed.PointSnap;
                    }
                    break;
                case "40.Change.String.Split":
                case "Draw.StringSplit":
                    if (this.CurrentStep == 2)
                    {
                        message = PDN_Resources.GetString("mc.String.Pick.Split.Point.Text");
                        this.SnapPoint = SnapTypeAllowed.PointSnap;
                    }
                    break;
                case "50.Change.String.Join":
                case "Draw.StringJoin":
                    if (this.CurrentStep == 2)
                    {
                        message = PDN_Resources.GetString("mc.String.Pick.Join.Text");
                        // The second join pick may be a loose arc or line, so the string-only snap
                        // is widened here.
                        this.SnapPoint = SnapTypeAllowed.StringArcLineSnap;
                    }
                    break;
            }


            // Explode, reverse and section have no text of their own and only get the generic
            // prompt. In their later steps the message is empty.
            if (first && string.IsNullOrEmpty(message))
                message = PDN_Resources.GetString("mc.String.Pick.Text");
            // Clearing MessageDue keeps the generic prompt from repeating on later moves past step
            // 1.
            this.MessageDue = false;

            return message;
        }
    }

}
