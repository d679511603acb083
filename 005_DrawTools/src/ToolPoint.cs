/*
 * Runs a point tool in three modes chosen by IsTool: drawing new points, querying (and editing or
 * renumbering) an existing point, and changing attributes of one or several selected points. Form
 * entry arrives through GetInputData, which parses the string array into the shared fields ptno,
 * xy01, xy02, hgt, con, code and flags. NewEntity then dispatches on data[0] and writes changes
 * inside UndoRedoManager StartAndLock/CommitAndUnlock pairs. Mouse clicks in OnMouseUp either pick
 * a snapped point and load its details, or turn the snapped position into coordinate text for the
 * form; in IsDGS mode they set xy01 and xy02 directly and call NewEntity without parsing. Because
 * the parsed values live in fields, GetInputData or the DGS mouse path must run before NewEntity
 * and its helpers read them.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using File_MCD;
using JaltaRa;
using Base;
using ControlBase;
using ControlBase.CaldeLin;
using ResourcesBase;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Tool state is kept in fields between calls, so one instance carries a point from parsing
    /// through storing; the mode is checked again with IsTool on each call.
    /// </summary>
    class ToolPoint : ToolObject
    {
        #region ToolPoint variables
        /// <summary>
        /// Point number being drawn, queried or changed; 0 means none was given, and
        /// NewEntityNewPoint then replaces it with the next free number.
        /// </summary>
        private uint ptno;
        /// <summary>
        /// Coordinate pair: OnMouseUp assigns the click's X to xy01 and Y to xy02, and GetInputData
        /// parses them from data[2] and data[3].
        /// </summary>
        private double xy01;
        private double xy02;
        private string code = "";
        /// <summary>
        /// Height of the stored point, loaded by LoadPointDetails in attribute mode; kept apart
        /// from hgt, which is the height typed in the form.
        /// </summary>
        private float height;
        /// <summary>
        /// Height parsed from the form; UpdateAttributes writes it only when flags[1] is set.
        /// </summary>
        private float hgt;
        private bool con;
        private string layer = "";

        /// <summary>
        /// Entry chosen in the form's PointSelection list; when present, GetInputData takes its Key
        /// instead of parsing a point number.
        /// </summary>
        private ListEntityBase pointSelection;
        /// <summary>
        /// -1 means no list selection was made.
        /// </summary>
        private long pointSelectionKey = -1;

        /// <summary>
        /// Set when a query loaded a point by number; together with queryPointModify it makes a
        /// later click edit coordinates instead of storing.
        /// </summary>
        private bool queryPointFound = false;
        private bool queryPointModify = false;

        /// <summary>
        /// Reused for every mouse event; each handler clears it first with the current click point.
        /// </summary>
        SnapResults snapResult;

        /// <summary>
        /// Attribute-change switches read in GetInputData: slot 1 height, 2 contourable, 3 code, 4
        /// layer; slot 0 and slots above 4 are not set here.
        /// </summary>
        bool[] flags = new bool[10];

        #endregion ToolPoint variables

        /// <summary>
        /// Keeps the tool data string and type for later form creation through
        /// FormFactory.CreateForm(ToolType, Ex).
        /// </summary>
        public ToolPoint(AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
            snapResult = new SnapResults(Appin);
        }

        /// <summary>
        /// Sets defaults before base.Initial runs, so the base code sees six undo steps and an
        /// empty snap candidate set.
        /// </summary>
        public override void Initial()
        {
            // defaults
            AllowObjectSelectionMenu = true;
            Steps = 6;                              // Number of steps for undo/redo.

            SnapCanditates = new PointNoConcurrentDictionary();

            base.Initial();
        }

        /// <summary>
        /// Configures the mode: form creation, snapping, menu names and switches depend on whether
        /// the tool is Query, Attributes or drawing, and on IsDGS. The setup block runs only when
        /// no valid input form exists yet; showing the form, defaults, the log switch and the DGS
        /// start run on every start.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Call the base class.
            base.ToolStart(func, drawArea);

            // The default code is fixed to DGSPOINT when IsDGSMeltaDexOnly is set, otherwise taken
            // from the tool settings.
            PointData.DefaultCode = (drawArea.IsDGSMeltaDexOnly) ? "DGSPOINT" : App.PgmSet.GetToolSettings.DefaultPointCode;

            // tool specific
            if (!ValidInputForm())
            {
                PointData.SetUtilityData();

                if (IsTool("Query"))
                {
                    // In DGS mode no form is created for a query; the query only resets the state
                    // flags below.
                    if (!IsDGS)
                    {
                        UseExtendedDataEntry = false;
                        if (!ValidInputForm()) { InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex); }
                        SnapPoint = SnapTypeAllowed.PointSnap;
                        AddAdditionalMenuName("Query.Point");
                    }

                    // A fresh start clears any pending query edit so the next click loads a point
                    // rather than modifying one.
                    queryPointFound = false;
                    queryPointModify = false;

                    // Query mode never creates points; a click only picks an existing one.
                    AllowNewPoint = false;
                    QueryTool = true;
                }
                else if (IsTool("Attributes"))  //For Modify Attributes
                {
                    // Extended entry is on only while the form is created and is switched off
                    // again a few lines below.
                    UseExtendedDataEntry = true;
                    if (!ValidInputForm()) { InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex); }
                    SnapPoint = SnapTypeAllowed.PointSnap;
                    AddAdditionalMenuName("Change.Attributes");

                    AllowNewPoint = false;
                    QueryTool = true;

                    UseExtendedDataEntry = false;

                    // If DrawPoint entities are already selected, the form is told to default to
                    // them, so the change can apply to the selection without a point number.
                    if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)))
                    {
                        InputForm.SendCommand("InputForm.DefaultToSelected.True");
                    }
                }
                else
                {
                    SnapCanditates = new PointNoConcurrentDictionary();

                    // Create the form for the tool bar.
                    UseExtendedDataEntry = true;
                    AllowNewPoint = true;
                    if (!ValidInputForm()) { InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex); }
                    SnapGrid = SnapTypeAllowed.GridSnap;
                    AddAdditionalMenuName("Draw.Point");

                    // Guarded by the count so the two switches are registered only when none exist
                    // yet; NewEntity later reads 05.Allow.Duplicate.Points through
                    // IsDuplicateCoordinateAllowed.
                    if (Switches.Count == 0)
                    {
                        AddFormSwitch(drawArea, "05.Allow.Duplicate.Points");
                        AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
                    }

                    // Without DGS, drawing uses grid snap only; point and other snaps are turned
                    // off so a click gives a grid position.
                    if (!IsDGS)
                    {
                        SnapOther = SnapTypeAllowed.NoSnap;
                        SnapPoint = SnapTypeAllowed.NoSnap;

                        ToolSetFocus(drawArea);
                    }
                    else
                    {
                        // In DGS mode clicks may snap to points and lines, and a line tracker is
                        // started at once.
                        SnapPoint = SnapTypeAllowed.PointAndAllLinesSnap;

                        ClearTrackers();
                        AddTracker(new TrackerLine(true));

                        TrackersStart(drawArea);

                        // Console
                        drawArea.SelectConsoleButton("Menu.500.406");
                    }
                }

            }

            // Display the form
            if (!IsDGS)
            {
                InputShow();
            }

            // Check for defaulting to previous values.
            if (SetDefaultWaiting)
            {
                ToolSetDefaults(drawArea);
            }

            // This switch decides whether LoadPointDetails writes queried details to the message
            // log.
            if (IsTool("Query"))
            {
                AddFormSwitch(drawArea, "10.Output.Message.Log");
            }

            if (IsDGS)
            {
                if (drawArea.IsDGSMeltaDexOnly)
                {
                    // Sets the field code and layer from the DGS_CODE_POINT_CROSS constant.
                    PointData.SetFieldCodeLayer(drawArea, MC_Constants.DGS_CODE_POINT_CROSS);
                }
                drawArea.PostCommand("SetConsoleReadoutsByTool.Start");
                // Otherwise a mouse-up built by GetMouseOrMandrelEventArgs stores a point
                // immediately through the normal click path.
                if (!IsTool("Query") && !drawArea.IsDGSMouseInUse)  // If mouse is being used, wait for the up event to define start point
                {
                    OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
                }
            }
            else
            {
                ToolSetFocus(drawArea);
            }
        }

        /// <summary>
        /// Clearing the snap candidates on cancel keeps them from carrying into the next start.
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            if (SnapCanditates != null)
            {
                SnapCanditates.Clear();
            }
            return base.ToolCancel(drawArea);
        }

        /// <summary>
        /// In DGS mode a cancel posts a rebuild of the drawing before the base cancel runs.
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            if (IsDGS)
            {
                drawArea.PostCommandRebuild();
            }
            return base.ToolCancel(drawArea, func);
        }

        #region Get Input

        /// <summary>
        /// Only called when <RETURN> was pressed in text box.
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            Tool.ClearStatusMessage(drawArea);

            bool retval = false;

            long ptnoFromForm = 0;
            int ix = 1;         // Number of parameters processed.

            // ix both walks data and marks success: after a full parse 99 is added, so the finally
            // block tests ix >= 99 to know nothing threw. On an error ix stays below 99 and
            // ToolError gets ix - 1, the failing field; for example a bad height in draw mode is
            // read from data[4] with ix already advanced to 5, so ToolError(4, ...) marks that
            // field.
            try
            {
                // Results of a previous entry are cleared so a failed parse cannot leave an
                // earlier number or code behind.
                code = "";
                ptno = 0;
                pointSelectionKey = -1;

                // Data is already converted to std format.
                string pnt = data[ix++];

                if (ValidInputForm())
                {
                    pointSelection = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                }

                // A list selection overrides any typed point number; ptnoFromForm keeps the signed
                // value so a negative entry can be rejected below.
                if (pointSelection == null)
                {
                    ptnoFromForm = App.PgmSet.IntegerValue(pnt);
                    ptno = (uint)ptnoFromForm;
                }
                else
                {
                    pointSelectionKey = pointSelection.Key;
                }

                if (ptno > 0)
                {
                    // Query and attribute entries need the number to exist; a missing or invalid
                    // point throws and the entry fails.
                    if (data[0] == "QueryPoint" || IsTool("Attributes"))
                    {
                        MCfilept thisPointE = drawArea.mcd.GetFilePoint(ptno);

                        if (thisPointE == null || !thisPointE.IsValid())
                        {
                            throw new Exception(PDN_Resources.GetString("mc.Error.PointNotFound"));
                        }
                        queryPointFound = true;
                        queryPointModify = false;
                    }
                    else if (data[0] == "InputChanged")
                    {
                        // An edit to an already queried point counts as a modify only when data[8]
                        // is "Y"; OnMouseUp then sends clicks into the form without storing.
                        if (queryPointFound && data[8] == "Y")
                        {
                            queryPointModify = true;
                        }
                        else
                        {
                            queryPointModify = false;
                        }
                    }
                }

                if (ptnoFromForm < 0)
                {
                    // ix is set to 2 so ToolError marks field 1, the point number.
                    ix = 2;
                    throw new Exception(PDN_Resources.GetString("mc.Error.Point.Number.Invalid") + int.MaxValue.ToString());
                }

                // Not used when modifying attributes
                if (!IsTool("Attributes"))
                {
                    // Reads data[2] and data[3]; in attribute mode these are skipped and ix stays
                    // at 2, so the height is read from data[2] there.
                    xy01 = App.PgmSet.DistanceValue(data[ix++]);
                    xy02 = App.PgmSet.DistanceValue(data[ix++]);
                }

                if (!IsTool("Query") && !IsTool("Attributes"))
                {
                    // When drawing, a coordinate already used by another point at most raises a
                    // status message here, because fromInput is true; the blocking check runs in
                    // NewEntity.
                    IsDuplicateCoordinateAllowed(drawArea, data[0], true, drawArea.MCDMng.FindMCPoint(xy01, xy02), ptno);
                }

                hgt = (float)App.PgmSet.HeightValue(data[ix++]);
                con = CommonSettings.CurrentSettings.EditBooleanValue(data[ix++]);

                // An empty code field leaves code empty, as cleared above.
                if (!String.IsNullOrEmpty(data[ix]))
                {
                    code = data[ix];
                }

                if (!String.IsNullOrEmpty(code))
                {
                    uint existingPoint = drawArea.MCDMng.FindMCPoint(xy01, xy02);
                    if (code.Length > MC_Constants.PointCodeLength)
                    {
                        // Codes longer than MC_Constants.PointCodeLength are rejected with ix 7,
                        // so ToolError is given 6.
                        ix = 7;
                        throw new Exception(PDN_Resources.GetString("mc.Error.PointCodeLength") + MC_Constants.PointCodeLength.ToString());
                    }
                }

                // Advances past the code field, which was read without incrementing.
                ix++;
                // Attribute mode reads the layer name and four switches from data[6] to data[9];
                // each switch also enables or disables the form control at index i + 1.
                if (IsTool("Attributes"))
                {
                    layer = data[ix++];
                    int i = 1;
                    flags[i] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                    InputForm.EnableControl(i + 1, -1, flags[i]);

                    i++;
                    flags[i] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                    InputForm.EnableControl(i + 1, -1, flags[i]);

                    i++;
                    flags[i] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                    InputForm.EnableControl(i + 1, -1, flags[i]);

                    i++;
                    flags[i] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                    InputForm.EnableControl(i + 1, -1, flags[i]);

                    i++;
                }

                // Marks the parse as complete: a draw entry ends with ix 7 and becomes 106, an
                // attribute entry ends with 10 and becomes 109.
                ix += 99;   // New Total form entries

            }
            catch (Exception e)
            {
                ToolError(ix - 1, e.Message);
            }
            finally
            {
                // Is the entry complete
                if (ix >= 99)
                {
                    // Attribute mode succeeds only with a point number or a selection list entry.
                    if (IsTool("Attributes"))
                    {
                        if (ptno != 0 || pointSelectionKey > -1)
                        {
                            retval = true;
                        }
                    }
                    else if (IsTool("Query"))
                    {
                        retval = true;
                    }
                    else
                    {
                        // A completed draw entry shows a cross at the parsed position before the
                        // point is stored.
                        TrackerDrawCross(drawArea, new PointD(xy01, xy02));
                        drawArea.ViewRefresh();
                        retval = true;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Decides whether a point may be stored where exist, another point, already sits. No
        /// existing point, or the same number, returns true. A modifier value of 65536, an action
        /// other than NewPoint, or the allow-duplicates switch gives a warning and returns true.
        /// Otherwise the result is false with an error only when not called from input parsing;
        /// from parsing it returns true without a message.
        /// </summary>
        private bool IsDuplicateCoordinateAllowed(DrawAreaControl drawArea, string data, bool fromInput, uint exist, uint currentPtno)
        {
            if (exist == 0 || exist == currentPtno)
            {
                return true;
            }

            bool retval = true;
            if ((int)drawArea.GetModifierKeys() == 65536 ||
                !data.Contains("NewPoint") || Switches["05.Allow.Duplicate.Points"])
            {
                DisplayStatusMessage(drawArea, "mc.Error.PointExistsAlready.Stored", exist.ToString());
            }
            else if (!fromInput)
            {
                retval = false;
                ToolError(1, PDN_Resources.GetString("mc.Error.PointExistsAlready") + exist.ToString());
            }

            return retval;
        }

        #endregion Get Input

        #region New Entity
        /// <summary>
        /// Dispatches on data[0]: an action containing NewPoint creates a point, QueryPoint loads
        /// one into the form, ModifyPoint changes an existing one. hit counts drawing changes and
        /// hitOther collects counts from symbol updates; at the end any change with hitOther, or in
        /// DGS mode, posts a full rebuild, and any other change a delayed redraw.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool retval = false;
            bool proceed = true;
            int hit = 0;
            int hitOther = 0;

            if (data[0].Contains("NewPoint"))
            {
                // DGS clicks set xy01 and xy02 directly, so parsing is skipped for them.
                if (!IsDGS)
                {
                    if (!GetInputData(drawArea, data))
                    {
                        proceed = false;
                    }
                }

                if (proceed)
                {
                    NewEntityBase thisPoint = GetPointEntryData(drawArea, data);

                    // JumpToToolBar breaks off the current action and returns without storing.
                    if (thisPoint.JumpToToolBar)
                    {
                        BreakCurrentAction = true;
                        return false;
                    }

                    // When toolbar data supplies attributes, typed values that would clash are
                    // refused: a height in data[4] when the toolbar gives a height, a contourable
                    // flag in data[5] without a typed height, or a code in data[6] when the
                    // toolbar gives a code.
                    if (thisPoint.UseToolBar)
                    {
                        if (data[4] != null && thisPoint.IsHeight())
                        {
                            MessageBox.Show(
                                PDN_Resources.GetString("mc.Error.Point.Attributes.Height"),
                                PDN_Resources.GetString("mc.Error.Point.Attributes.Toolbar"));
                            return false;
                        }
                        else if (data[4] == null && data[5] != null && thisPoint.IsHeight())
                        {
                            MessageBox.Show(
                                PDN_Resources.GetString("mc.Error.Point.Attributes.Contourable"),
                                PDN_Resources.GetString("mc.Error.Point.Attributes.Toolbar"));
                            return false;
                        }
                        else if (data[6] != null && thisPoint.IsCode())
                        {
                            MessageBox.Show(
                                PDN_Resources.GetString("mc.Error.Point.Attributes.Code"),
                                PDN_Resources.GetString("mc.Error.Point.Attributes.Toolbar"));
                            return false;
                        }

                        // Explicit changes to height or contourable take precedence when set. True to proceed.
                        bool proceedI = data[4] != null;
                        // A typed height turns off the toolbar's contourable value and clears
                        // NullHeight; without one, the toolbar's contourable value is used only if
                        // the toolbar supplies a height.
                        thisPoint.UseContourable = !proceedI;
                        if (proceedI)
                        {
                            thisPoint.NullHeight = false;
                        }
                        else if (!thisPoint.IsHeight())
                        {
                            thisPoint.UseContourable = false;
                        }
                    }

                    // The toolbar's duplicate setting bypasses the coordinate check; otherwise the
                    // check runs with fromInput false, so a refused duplicate stops the store.
                    if (thisPoint.UseToolBar && thisPoint.AllowDuplicatePoints())
                    {
                        proceed = true;
                    }
                    else
                    {
                        if (!IsDuplicateCoordinateAllowed(drawArea, data[0], false, drawArea.MCDMng.FindMCPoint(xy01, xy02), 0))
                        {
                            proceed = retval = false;
                        }
                    }

                    if (proceed)
                    {
                        hitOther += NewEntityNewPoint(drawArea, data, thisPoint);
                        hit++;

                        if (ValidInputForm())
                        {
                            // The form receives the number actually assigned, which differs from
                            // the typed one when that was 0.
                            InputSetData(new string[] { ptno.ToString() });
                            InputSetStoreComplete(true);
                        }

                        if (IsDGS)
                        {
                            // In DGS mode the new point's details are loaded, which also selects
                            // it unless the app is MeltaDex-only.
                            LoadPointDetails(drawArea, ptno, new string[10]);
                        }

                        retval = true;
                    }
                    // A DGS store without the mouse in use ends the tool after one point.
                    if (IsDGS && !drawArea.IsDGSMouseInUse)
                    {
                        drawArea.ToolCancel();
                    }
                    else if (retval)
                    {
                        InputSetFocusToControl(false);
                    }
                }
            }
            else if (data[0] == "QueryPoint")
            {
                // A successful query selects the point in the drawing and fills the form with its
                // details.
                if (GetInputData(drawArea, data))
                {
                    string[] dataOut = new string[10];
                    if (LoadPointDetails(drawArea, ptno, dataOut))
                    {
                        drawArea.LayerMng.FindAndSelectEntity(ptno, typeof(DrawPoint), true);
                        if (ValidInputForm())
                        {
                            InputSetData(dataOut);
                            InputSetFocusToControl(false);
                        }
                    }
                    retval = true;
                }
            }
            else if (data[0] == "ModifyPoint")   // This tool does not normally have any point selection, SelectEntity takes care of that.
            {
                // Clearing both flags first means a failed parse leaves no pending modify state.
                queryPointFound = queryPointModify = false;

                if (GetInputData(drawArea, data))
                {
                    if (IsTool("Attributes"))
                    {
                        // Nothing changes unless at least one attribute switch is on; with a point
                        // number the point must also exist, and LoadPointDetails then fills xy01,
                        // xy02 and height from it.
                        bool doIt = (flags[1] ||
                            flags[2] ||
                            flags[3] ||
                            flags[4]);

                        if (doIt && (ptno == 0 || LoadPointDetails(drawArea, ptno, null)))
                        {
                            if (NewEntityAttributes(drawArea, data, ref hitOther))
                            {
                                hit++;
                            }
                        }
                    }
                    else
                    {
                        uint newptno = 0;
                        if (IsTool("Query"))
                        {
                            // Only query mode reads a number from the form's extra data; an
                            // unreadable value counts as 0, which means no renumber.
                            try { newptno = (uint)App.PgmSet.IntegerValue(InputForm.GetExtraData(0)); }
                            catch { newptno = 0; }
                        }
                        else
                        {
                            newptno = 0;
                        }

                        MCfilept thisPointE = drawArea.mcd.GetFilePoint(ptno);
                        // A different extra-data number renumbers: the number in the form must not
                        // be a valid existing point, and the point must be allowed to move if its
                        // coordinates changed.
                        if (newptno > 0 && ptno != newptno)
                        {
                            if (thisPointE != null && thisPointE.IsValid())
                            {
                                MessageBox.Show(PDN_Resources.GetString("mc.Error.PointAlreadyExists"));
                            }
                            else
                            {
                                MCfilept thisPointNewE = drawArea.mcd.GetFilePoint(newptno);
                                if (thisPointNewE != null && thisPointNewE.IsPointMoving(xy01, xy02) && !drawArea.LayerMng.CanPointMove(newptno))
                                {
                                    MessageBox.Show(PDN_Resources.GetString("mc.Error.PointInArc"));
                                }
                                else
                                {
                                    RenameManager rename = new RenameManager(drawArea);
                                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                                    {
                                        hit++;          //Required to be true to task cleanup
                                        ClearPointsUpdated();
                                        // PointData is filled with the parsed values and overwrite
                                        // flags before MCPointUpdate is called with both numbers
                                        // and the layer found for newptno.
                                        PointData.SetPointData(xy01, xy02, hgt);
                                        PointData.Store("Contourable", con.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                        PointData.Store("Code", code);
                                        PointData.Store("OverWritePoint", "true");
                                        PointData.Store("OverWritePointAttributes", "true");

                                        long newlayer = drawArea.LayerMng.FindLayer(newptno);

                                        InputSetStoreComplete(MCPointUpdate(drawArea, drawArea.LayerMng, drawArea.MCDMng, PointData, newptno, ptno, newlayer));

                                        // Entities that reference the point are updated after the
                                        // store.
                                        AddPointsUpdated(ptno);
                                        drawArea.UpdateRelatedEntities(PointsUpdated);

                                        rename.AddTask(newptno.ToString(), ptno.ToString(), "PointRename", "Surface");

                                        hitOther += PointData.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol, code);

                                        // The rename task list is posted only when it holds at
                                        // least one task.
                                        if (rename.Count() > 0)
                                        {
                                            drawArea.PostCommandObject(rename);
                                        }

                                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                                    }
                                }
                            }
                        }
                        else if (thisPointE != null)  // Change the values
                        {
                            // Same number: the values are changed in place, refused if the point
                            // would move but CanPointMove forbids it; only query mode applies the
                            // change.
                            if (thisPointE.IsPointMoving(xy01, xy02) && !drawArea.LayerMng.CanPointMove(ptno))
                            {
                                MessageBox.Show(PDN_Resources.GetString("mc.Error.PointInArc"));
                            }
                            else
                            {
                                if (IsTool("Query"))
                                {
                                    PointD clickHeight = new PointD(xy01, xy02);

                                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                                    {
                                        ClearPointsUpdated();
                                        Entity thisEntity = drawArea.LayerMng.FindEntity(ptno);

                                        if (thisEntity != null)
                                        {
                                            hit++;          //Required to be true to task cleanup
                                            // The entity gets the new position only when the
                                            // coordinates differ, and the layer manager then moves
                                            // the point too, adding its count to hit.
                                            if (thisPointE.IsPointMoving(xy01, xy02))
                                            {
                                                thisEntity.AddPoint(0, clickHeight);
                                            }
                                            thisEntity.SetPointNo(0, ptno);
                                            thisEntity.SetHeight(0, hgt, drawArea.App.PgmSet.NULLHeightWorld);
                                            thisEntity.Contourable = con;
                                            thisEntity.SetCode(code);

                                            if (thisPointE.IsPointMoving(xy01, xy02))
                                            {
                                                hit += drawArea.LayerMng.MovePoint(ptno, clickHeight);
                                            }
                                            thisEntity.SaveMCPoint(0, ptno, xy01, xy02, hgt);
                                        }
                                        AddPointsUpdated(ptno);
                                        drawArea.UpdateRelatedEntities(PointsUpdated);

                                        InputSetStoreComplete(true);

                                        hitOther += PointData.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol, code);

                                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (hit > 0 || hitOther > 0)
            {
                if (hitOther > 0 || IsDGS)
                {
                    drawArea.PostCommandRebuild();
                }
                else
                {
                    drawArea.PostCommandReDrawAllDelay();
                }
                retval = true;
            }
            return retval;
        }

        /// <summary>
        /// Sets PointData.CodeListEntity from the form's Code list only when neither toolbar data
        /// nor a field code layer is in use; otherwise it stays null.
        /// </summary>
        protected void PrepareCode(NewEntityBase thisPoint)
        {
            // Copying the code to the file code list is done at the end of the operation
            // but only if the list is defined in the application.
            PointData.CodeListEntity = null;    // Assume not to use the pnt code list.
            if (!PointData.UseToolBar && !PointData.UseFieldCodeLayer)
            {
                if (ValidInputForm())
                {
                    object obj = InputForm.GetListEntity("Code");
                    if (obj != null)
                    {
                        PointData.CodeListEntity = (ListEntityBase)obj;
                    }
                }
            }
        }

        /// <summary>
        /// Stores one new point inside an undo lock and returns the count from the symbol update. A
        /// ptno of 0 takes the next number from the program settings; a given number becomes the
        /// first number for later points. The tool's height, contourable and code become the entity
        /// data's defaults; in DGS mode they are first taken from those defaults, so DGS points
        /// keep the entity's own values.
        /// </summary>
        protected int NewEntityNewPoint(
            DrawAreaControl drawArea,
            string[] data,
            NewEntityBase thisPoint)
        {
            int hitOther = 0;
            PrepareCode(PointData);

            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
            {
                if (ptno == 0)
                {
                    ptno = App.PgmSet.NextPointNumber;
                }
                else
                {
                    App.PgmSet.SetFirstPointNumber(ptno);
                }

                if (IsDGS)  //Code issue with toolbar timing data while mouse is being used
                {
                    con = thisPoint.DefaultContourable;
                    hgt = thisPoint.DefaultHeight;
                    code = thisPoint.DefaultCode;
                }

                thisPoint.DefaultContourable = con;
                thisPoint.DefaultHeight = hgt;
                thisPoint.DefaultCode = code;
                thisPoint.SymbolIndex = 0;

                // Toolbar data computes the height at the click position and sets the symbol
                // before the point is added.
                if (thisPoint.UseToolBar)
                {
                    thisPoint.CalculateHeight(drawArea, xy01, xy02);
                    thisPoint.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol);
                }

                // A next number requested by the entity data is passed to the file before adding.
                if (thisPoint.NextPointNo != 0)
                {
                    drawArea.mcd.SetNextAvailablePointNo(thisPoint.NextPointNo);
                }

                // AddNewWorldPoint returns the number actually used, which replaces ptno.
                ptno = AddNewWorldPoint(
                    drawArea, drawArea.LayerMng, drawArea.MCDMng,
                    xy01, xy02, thisPoint.GetHeight(), thisPoint.IsContourable(), thisPoint.SymbolIndex, thisPoint.GetCode(),
                    0, 0, thisPoint.UnSelect, true);

                hitOther += thisPoint.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol, code);

                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
            }

            // Must be do after releasing the undo lock so that when loading files
            // the draw areas can be redrawn on the main (not worker) thread.
            // This must also occur after the undo lock is released so the original file
            // does not included the symbols.
            if (thisPoint.ReloadJobSymbols && ValidInputForm())
            {
                InputForm.SetExtraData("LoadSymbols");
            }
            return hitOther;
        }

        /// <summary>
        /// Applies the attribute switches either to point ptno or, with ptno 0, to every selected,
        /// undeleted DrawPoint on undeleted layers once CreateRangeSelection reports more than zero
        /// for pointSelection. Returns true when there was something to try, even if no entity was
        /// found. With flags[4] on and a layer chosen in the form, ix and lay hold its index and
        /// key; otherwise both stay -1 and UpdateAttributes leaves layers alone.
        /// </summary>
        public bool NewEntityAttributes(DrawAreaControl drawArea, string[] data, ref int hitOther)
        {
            int ix = -1;
            long lay = -1;
            bool hitTry = false;

            if (flags[4])
            {
                ListEntityBase thisLayer = null;
                object obj = InputForm.GetListEntity("Layer");
                if (obj != null)
                    thisLayer = (ListEntityBase)obj;

                if (thisLayer != null)
                {
                    ix = drawArea.LayerIndex(thisLayer.Key);  // Note that drawArea.TheLayers[layerid] is the same layer, 
                                                              // just doing it for completeness.
                    lay = thisLayer.Key;
                }
            }

            if (ptno == 0)
            {
                if (drawArea.CreateRangeSelection(pointSelection, false) > 0)
                {
                    hitTry = true;
                }
            }
            else
            {
                hitTry = true;
            }

            if (hitTry)
            {
                PrepareCode(PointData);

                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                {
                    Entity thisEntity = null;

                    if (ptno != 0)
                    {
                        // The single-point path uses xy01, xy02 and height loaded earlier by
                        // LoadPointDetails.
                        thisEntity = drawArea.LayerMng.FindEntity(ptno);
                        if (thisEntity != null)
                        {
                            UpdateAttributes(drawArea, thisEntity, ptno, xy01, xy02, height, ix, lay);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < drawArea.TheLayers.Count; i++)
                        {
                            Layer thisLayer = drawArea.TheLayers[i];
                            if (!thisLayer.Deleted)
                            {
                                foreach (Entity item in thisLayer.Items)
                                {
                                    thisEntity = item;
                                    if (thisEntity.GetType() == typeof(DrawPoint) && !thisEntity.Deleted && thisEntity.Selected)
                                    {
                                        // For selected points the coordinates and height come from
                                        // the file point, so a point missing from the file is
                                        // skipped.
                                        MCfilept thisPointE = drawArea.mcd.GetFilePoint(thisEntity.GetPointNo(0));
                                        if (thisPointE != null)
                                        {
                                            UpdateAttributes(drawArea, thisEntity, thisEntity.GetPointNo(0),
                                                thisPointE.east, thisPointE.north, thisPointE.height, ix, lay);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The symbol for the code is updated once after all points, not per point.
                    if (flags[3])
                    {
                        hitOther += PointData.AddUpdateSymbol(drawArea, MC_Constants.SymbolType.Symbol, code);
                    }

                    if (ValidInputForm())
                    {
                        if (flags[3] && PointData.ReloadJobSymbols)
                        {
                            InputForm.SetExtraData("LoadSymbols");
                        }
                        InputSetStoreComplete(true);
                        InputSetFocusToControl(1);
                    }
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }
            return hitTry;
        }

        /// <summary>
        /// Writes the switched attributes to one entity. Height, contourable and code come from the
        /// form values hgt, con and code; the point is saved with the form height when flags[1] is
        /// on and with hgtin otherwise, so an unchanged height keeps the stored one. A layer change
        /// happens only with flags[4] on, both layer values set and a different layer; it then
        /// returns -1, otherwise 0.
        /// </summary>
        private int UpdateAttributes(DrawAreaControl drawArea,
            Entity obj, uint ptnoin, double xy01in, double xy02in, float hgtin,
            int newix, long newid)
        {
            int hit = 0;

            if (obj != null)
            {
                if (flags[1])
                {
                    obj.SetHeight(0, hgt, drawArea.App.PgmSet.NULLHeightWorld);
                }
                if (flags[2])
                {
                    obj.Contourable = con;
                }
                if (flags[3])
                {
                    obj.SetCode(code);
                }

                if (flags[1] ||
                    flags[2] ||
                    flags[3])
                {
                    obj.Dirty = true;
                    if (flags[1])
                    {
                        obj.SaveMCPoint(0, ptnoin, xy01in, xy02in, hgt);
                    }
                    else
                    {
                        obj.SaveMCPoint(0, ptnoin, xy01in, xy02in, hgtin);
                    }
                }
                if (flags[4] && newid != -1 && newix != -1)
                {
                    if (obj.LayerID != newid)
                    {
                        drawArea.MCDMng.ChangeLayer(drawArea.LayerMng, obj, newix, true);
                        hit = -1;
                    }
                }
            }
            return hit;
        }

        #endregion New Entity

        #region Other Tool Events
        /// <summary>
        /// Loads the details of a point
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="ptno"></param>
        /// <param name="dataOut"></param>
        /// <returns></returns>
        private bool LoadPointDetails(DrawAreaControl drawArea, uint ptno, string[] dataOut) { return LoadPointDetails(drawArea, ptno, dataOut, true); }

        // Overload used to disable the actual display of details until everything else has been selected.
        private bool LoadPointDetails(DrawAreaControl drawArea, uint ptno, string[] dataOut, bool display)
        {
            bool retval = false;

            MCfilept point = drawArea.mcd.GetFilePoint(ptno);

            // Returns true only for a valid file point. dataOut[0] gets the number; query and DGS
            // modes fill the rest through LoadPointDetail, while attribute mode copies the
            // coordinates and height into fields for NewEntityAttributes.
            if (point != null && point.IsValid())
            {
                if (dataOut != null)
                {
                    dataOut[0] = ptno.ToString();
                }

                if (IsTool("Query") || IsDGS)
                {
                    if (IsDGS && !App.IsDGSMeltaDexOnly) // Select the point
                    {
                        drawArea.DgsMng.EditMng.SelectObject(drawArea, drawArea.LayerMng.FindEntity(point.ptno));
                    }

                    LoadPointDetail(drawArea, point, dataOut, true);

                    if (ValidInputForm()) { InputForm.SetExtraData("CurrentFunction.1"); }     // Query

                    // Logging needs the log switch and display true, so a click query, which
                    // passes false, fills the form without logging.
                    if (GetSwitch("10.Output.Message.Log") && display)
                    {
                        LogPointDetail(drawArea, App.PgmSet.EastFirst, dataOut);
                        PostCommand(drawArea, "Start.Console.True");
                    }

                }
                else if (IsTool("Attributes"))
                {
                    xy01 = point.east;
                    xy02 = point.north;
                    height = point.height;
                }

                retval = true;
            }
            return retval;
        }
        #endregion Other Tool Events

        #region Mouse and Key down
        /// <summary>
        /// Passes the selected entity on through RelayObjectSelection and always returns false.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool retval = false;

            RelayObjectSelection(drawArea, obj);

            return retval;
        }

        /// <summary>
        /// Turns a click into input. Query and attribute modes snap to a point and load it into
        /// data; drawing turns the snapped position into coordinate text. While a queried point is
        /// being modified and the current step is 3 or less, the click fills coordinates into the
        /// form without storing, so the point can be moved. DGS mode, outside queries, skips the
        /// form and calls NewEntity with xy01 and xy02 set here.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackOnMouseUpD(e.Location);
            PointI screenPointI = drawArea.BackTrackOnMouseUp(e.Location);

            snapResult.Clear(clickPoint);
            bool dgsTrace = IsDGS && drawArea.DgsMng.IsTraceActive;

            // Build the input data string
            string[] data = new string[10];
            bool retvalStore = false;
            bool storeData = true;

            DeleteGuidePoint();
            SetCurrentEditControl(1, true);

            // A query click with a pending modify gives coordinates only, with no store.
            if (CurrentStep <= 3 && IsTool("Query") && queryPointFound && queryPointModify)
            {
                storeData = false;
                retvalStore = false;
            }
            else if (IsTool("Query") || IsTool("Attributes"))
            {
                retvalStore = true;
            }

            if (retvalStore)
            {
                // ptno comes from the snapped point; a number with no valid file point shows the
                // not-found message.
                ptno = SnapGuidePoint(drawArea, screenPointI, snapResult, false);

                if (!BreakCurrentAction)
                {
                    if (!LoadPointDetails(drawArea, ptno, data, false))
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");

                        if (ValidInputForm())
                        {
                            InputForm.SetExtraData("CurrentFunction.0");
                        }
                    }

                    // Set found to false so that any subsequent queries or modify operations
                    // cause data to be displayed in the form.
                    queryPointFound = false;
                    queryPointModify = false;
                }
            }
            else
            {
                // During a DGS trace the raw click point is used without snapping.
                if (dgsTrace)
                {
                    data[0] = "";
                    data[1] = App.PgmSet.CoordinateText(clickPoint.X);
                    data[2] = App.PgmSet.CoordinateText(clickPoint.Y);
                }
                else
                {
                    SnapClickPoint(drawArea, snapResult);

                    if (IsDGS)  // Set DGS position, If snapped to a point, include
                    {
                        clickPointNos[0] = SnapGuidePoint(drawArea, screenPointI, snapResult, false);
                    }

                    // First-point snapping runs unless the tool snaps to points only, and always
                    // in DGS mode.
                    if (SnapPoint != SnapTypeAllowed.PointSnap || IsDGS)
                    {
                        FindSnapFirstPoint(drawArea, snapResult);
                    }

                    data[0] = "";
                    data[1] = App.PgmSet.CoordinateText(snapResult.ClickPoint.X);
                    data[2] = App.PgmSet.CoordinateText(snapResult.ClickPoint.Y);
                }
            }

            if (IsDGS && !IsTool("Query"))
            {
                data[0] = "NewPoint";
                if (dgsTrace)
                {
                    xy01 = clickPoint.X;
                    xy02 = clickPoint.Y;
                }
                else
                {
                    xy01 = snapResult.ClickPoint.X;
                    xy02 = snapResult.ClickPoint.Y;
                }
                NewEntity(drawArea, data);
            }
            else if (ValidInputForm() && !BreakCurrentAction && InputDataKey > -1)
            {
                InputSetData(data);
                if (storeData)
                {
                    InputForm.SendCommand("InputForm.Store");
                }
                else
                {
                    InputSetFocusToControl(2);
                }
            }

            base.OnMouseUp(drawArea, e);
        }

        /// <summary>
        /// Updates snapping and the guide point as the mouse moves, and records the form's current
        /// edit control as CurrentStep, which OnMouseUp compares with 3.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD clickPoint = drawArea.BackTrackMouseD(e.Location, true, !e.IsMouseDown);
            PointI screenPointI = drawArea.BackTrackMouse(e.Location, e.IsMouseUsed, !e.IsMouseDown);

            CurrentStep = CurrentEditControl();

            // In DGS mode the snap work runs only with a button down and either the mouse in use
            // or a mandrel event; otherwise only the base handler runs.
            if (IsDGS)
            {
                if (!e.IsMouseDown)    // Running the mouse simulator
                {
                    base.OnMouseMove(drawArea, e);
                    return;
                }
                else if (!drawArea.IsDGSMouseInUse && !e.IsDGSMandrel)
                {
                    base.OnMouseMove(drawArea, e);
                    return;
                }
            }

            snapResult.Clear(clickPoint, Tracker, IsDGS);
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;

            if (SnapPoint != SnapTypeAllowed.PointSnap)
            {
                FindSnapFirstPoint(drawArea, snapResult);
            }
            SnapGuidePoint(drawArea, screenPointI, snapResult);

            // The DGS readouts show the snapped position.
            if (IsDGS)
            {
                drawArea.DgsMng.DGSReadoutQDX = snapResult.ClickPoint.X;
                drawArea.DgsMng.DGSReadoutQDY = snapResult.ClickPoint.Y;
            }
            base.OnMouseMove(drawArea, e);
        }

        #endregion Mouse and Key down
    }
}
