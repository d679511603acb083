/*
 * A drawing tool that works out a localisation transform from pairs of point numbers and applies
 * it to the drawing. The pairs come from mouse clicks (OnMouseUp and LoadPointAndTracker) or from
 * the input form's path table. GetInputData parses the form fields, and DataComplete checks each
 * table row and writes a status text back to the form. When the data is complete, DataComplete
 * runs the LocalisationManager solver and GetInputData copies its swing and scale into the shared
 * matrix. NewEntity must follow a successful GetInputData, because TransformEntities uses that
 * matrix together with locMng.ShiftH and unityScale.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;

using File_MCD;
using JaltaRa;
using Base;
using ControlBase.ExtensionMethods;
using Base.Drawing;
using SING3D.Entity;

using BaseGCS = Base.Globals.CommonSettings;

namespace DrawTools
{
    /// <summary>
    /// Three-step tool: step 1 is the start, and steps 2 and 3 take the two point numbers of a
    /// pair. State is kept between calls, so one instance serves repeated starts.
    /// </summary>
    internal class ToolLocalisation : ToolStringBase
    {
        /// <summary>
        /// Fetched once per tool instance; GetInputData writes rotation and scale into it, and
        /// NewEntity hands it to TransformEntities.
        /// </summary>
        MatrixManager matrix = Platform.GetMatrixManager();
        /// <summary>
        /// Set true when ToolStart creates the form, then recomputed by GetInputData as true while
        /// no first point has been clicked.
        /// </summary>
        private bool pathSearch = false;
        private bool unityScale = false;
        /// <summary>
        /// Overwritten with the snapped location on every mouse-up.
        /// </summary>
        private PointD lastClickPoint = new PointD();
        /// <summary>
        /// Fourth form field; DataComplete runs the solver only when it is "results" or "store".
        /// </summary>
        string input_function = "";
        /// <summary>
        /// Holds the loaded point pairs and the computed swing, scale and shift, shared by
        /// DataComplete, GetInputData and NewEntity.
        /// </summary>
        LocalisationManager locMng = new LocalisationManager();

        public ToolLocalisation(DrawTools.App.AppManager Appin, string data, int type) : base(Appin)
        {
            // Initial runs only after Ex and ToolType are set, so the base setup sees this tool's
            // data and type.
            this.Ex = data;
            this.ToolType = type;
            Initial();
        }

        public override void Initial()
        {
            // ValidClickPoints of 2 matches the two entries of clickPointNos filled in OnMouseUp.
            this.Steps = 3;
            this.AddFirstMenuName("Localisation");
            this.SnapPoint = SnapTypeAllowed.PointSnap;
            this.SnapGrid = SnapTypeAllowed.NoSnap;
            this.AllowNewPoint = false;
            this.AllowObjectSelectionMenu = true;
            this.ValidClickPoints = 2;

            base.Initial();
        }

        /// <summary>
        /// A non-empty func replaces Ex. A form is created only when Ex is exactly "Localisation"
        /// and none exists yet; the rest of the setup runs whenever a form is valid.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            if (!(string.IsNullOrEmpty(func)))
            {
                this.Ex = func;
            }

            // Offsets, cached area and path data are reset so values from an earlier run do not
            // carry into this one.
            this.insertEast = insertNorth = 0D;
            lastarea = 0D;
            calcs.Clear();
            PathData.Clear();

            bool inputInitial = true;
            if (Ex == "Localisation" && (!ValidInputForm()))
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex);
                this.InputForm.SendCommand("InputForm.StoreLocked.True");
                this.InputForm.SendCommand("InputForm.LockActive.True");
                this.InputForm.SendCommand("InputForm.HandleMessages.True");
                // Gives the form the document's full file name under the "Path" key.
                InputForm.SetExtraData("Path", (object)drawArea.DocMng.GetValidFullFileName());
                pathSearch = true;
            }
            if (ValidInputForm())
            {
                // An Ex containing "Modify" sends "CurrentFunction.1"; any other Ex sends
                // "CurrentFunction.0".
                InputForm.SetExtraData("CurrentFunction." + (Ex.Contains("Modify") ? "1" : "0"));
                InputShow();
                // Switches are added only when the list is empty, so starting the tool again on
                // the same instance does not duplicate them.
                if (Switches.Count == 0)
                {
                    AddFormSwitch(drawArea, "05.Clear.Entries", false, true);
                    AddFormSwitch(drawArea, "10.Create.Attributes", false, true);
                    AddFormSwitch(drawArea, "20.Update.Attributes", false, true);
                    AddFormSwitch(drawArea, "50.Clear.Attributes", false, true);
                }
                base.ToolSetFocus(drawArea);
                NewInternalLayer = null;
                // inputInitial is set true above, so the form is asked to refresh its input rather
                // than to focus control 1.
                if (inputInitial)
                    this.InputForm.SendCommand("InputForm.RefreshInput");
                else
                    InputSetFocusToControl(1);
            }
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base toggle result is returned unchanged. The extra statistics update and full
            // redraw happen only with a valid form and switch data containing that text.
            bool ret = base.ToggleSwitch(drawArea, data);
            if (ValidInputForm())
                if (data.Contains("whatever"))
                {
                    string[] parts = new string[32];
                    UpdateStatistics(drawArea, false, parts);
                    drawArea.ReDrawAll();
                }
            return ret;
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // A small redraw happens only when a tracking entity exists; ToolSetFocusLost then
            // destroys it. Cancelling always reports true.
            base.ToolCancel(drawArea);
            if (CurrentEntity != null)
            {
                drawArea.ReDrawAllSmall();
            }
            ToolSetFocusLost(drawArea);
            drawArea.StatusMessage();
            return true;
        }

        public override bool ClearInput(DrawAreaControl drawArea, string[] data)
        {
            // After the base clear, everything is unselected and the store stays locked until new
            // input is parsed; the method returns false.
            base.ClearInput(drawArea, data);
            drawArea.LayerMng.UnSelectAll();
            drawArea.ReDrawAll();
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("InputForm.Invalidate");
                InputSetFocusToControl(false);
            }
            return false;
        }

        public override void ToolSetFocus(DrawAreaControl dac)
        {
            base.ToolSetFocus(dac);
            // Start is raised after every focus gain so the next click is handled as a fresh
            // start.
            Start = true;
        }

        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            base.ToolSetFocusLost(dac);
            // Dropping focus destroys the tracking line created in LoadPointAndTracker.
            this.DestroyCurrentEntity();
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // data[0] is the event name, and fields are read from index 1 in order: name, two
            // point numbers, function and unity flag. Because i is incremented as each field is
            // read, an exception reports field i - 1. For example, a failure in the second point
            // (data[3]) leaves i at 4 and reports field 3.
            bool ret = false;
            bool RefreshAll = false;
            int i = 1;
            try
            {
                input_name = data[i++];
                // An invalid name raises an error on field 1, but parsing continues.
                if (!string.IsNullOrEmpty(input_name))
                    if (!CommonSettings.CStools.SetValidName(ref input_name))
                        this.ToolError(1, ResourcesBase.PDN_Resources.GetString("mc.Error.Name.Invalid.Text"));

                pts[0] = this.PointValidation(drawArea, (int)0, data[i++]);
                pts[1]  = this.PointValidation(drawArea, (int)1, data[i++]);

                input_function = data[i++];
                unityScale = CommonSettings.CStools.IsTrue(data[i++]);

                // Both point fields at zero means table-driven mode. RefreshAll resets the insert
                // offsets, allows DataComplete to run and later returns the tool to step 1.
                if (pts[0] == 0 && pts[1] == 0)
                {
                    RefreshAll = true;
                    saveInsertEast = insertEast = saveInsertNorth = insertNorth = 0;
                }
                // Setting i to 99 tells the finally block that every field parsed.
                i = 99;
            }
            catch (Exception ex)
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                this.ToolError(i - 1, ex.Message);
            }
            finally
            {
                if (i >= 99)
                {
                    if (ValidInputForm())
                    {
                        // pathSearch becomes true when no first point has been clicked.
                        pathSearch = !(clickPointNos[0] > 0);

                        bool valid = true;

                        for (int x = 0; x < pts.Length; x++)
                            if (pts[x] != priorpts[x])
                                valid = true;

                        if (valid || InputForm.IsValid("StoreLocked"))
                        {
                            bool inputValid = true;
                            InputForm.SendCommand("InputForm.StoreLocked.True");

                            // A null reply to CheckTableData means the table cannot be used. The
                            // error is raised only when the call is not an "InputChanged" event,
                            // so editing a field does not pop up errors.
                            if (!(inputValid && (InputForm.SendCommand("InputForm.CheckTableData") != null)))
                            {
                                inputValid = false;

                                if (data[0] != "InputChanged")
                                {
                                    this.FocusOnError = false;
                                    this.ToolError(5, "Not Enough Data for Calculations");
                                }
                            }
                            // Storing is unlocked only in table mode with complete data. For
                            // example, points 0/0 with four accepted file points and no problem
                            // rows unlock it, while any typed point number keeps it locked.
                            bool invalid = (RefreshAll && DataComplete(drawArea, inputValid)) ? false : true;
                            InputForm.SendCommand("InputForm.StoreLocked." + (invalid ? "True" : "False"));
                            if (!invalid)
                            {
                                // The matrix gets both control coordinates plus the solver's swing
                                // and scale. The locals are value copies, so the ref calls below
                                // never change locMng.
                                matrix.SetRotationAndScale(new double[] { locMng.GCE, locMng.GCN, locMng.LCE, locMng.LCN },
                                    locMng.Swing, locMng.Scale);
                                double swing = locMng.Swing;
                                double scale = locMng.Scale;

                                // The first call's result becomes tscale and the swing it leaves
                                // behind becomes rotation; the second call then runs on those
                                // updated locals.
                                matrix.tscale = matrix.calc_transform(ref swing, ref scale);
                                matrix.rotation = swing;
                                matrix.calc_transform(ref swing, ref scale);
                            }
                            InputSetFocusToControl(false);
                        }
                        // The result is true whenever parsing succeeded with a valid form, whether
                        // or not the data was complete.
                        ret = true;
                    }
                }
            }

            if (RefreshAll)
            {
                // Table mode returns to step 1 and removes guides and tracker, so clicking starts
                // a new pair.
                CurrentStep = 1;
                InputSetFocusToControl(true);
                TrackerClearGuideEntities(drawArea);
                TrackerDestroy();
            }
            return ret;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool valid = false;
            int copied = 0;
            // Only "StoreNew" commands that parse successfully transform anything; copied stays 0
            // otherwise.
            if (data[0] == "StoreNew" && GetInputData(drawArea, data))
            {
                copied = TransformEntities(drawArea, matrix, "Localisation", unityScale, false, locMng.ShiftH);
            }
            // At least one transformed entity triggers a rebuild and closes the form. Otherwise
            // the store is relocked and a selection-not-found message is shown.
            if (copied > 0)
            {
                drawArea.PostCommandRebuild();

                if (ValidInputForm())
                    InputForm.Close();

                valid = true;
            }
            else
            {
                if (ValidInputForm())
                    InputForm.SendCommand("InputForm.StoreLocked.True");
                DisplayMessage(drawArea, "mc.Error.SelectionNotFound");
            }
            return valid;
        }

        /// <summary>
        /// Walks the path table and builds, for each usable row, its first four fields plus a
        /// status text. It counts file points in points_valid and problem rows in valid. It returns
        /// true only for at least 4 counted points and no problems. For example, rows 10→110 and
        /// 11→111, both flagged and all file points, give 2 + 2 = 4, so the result is true.
        /// </summary>
        private bool DataComplete(DrawAreaControl drawArea, bool allin)
        {
            bool unity = input_function == "results" || input_function == "store";
            int valid = 0;
            // Returns false without reading the table when the caller found the input invalid or
            // no form exists.
            if ((!allin) || (!ValidInputForm()))
                return false;
            double gridScale = 0D;
            double gridCorrection = 0D;

            int points_valid = 0;
            System.Collections.Generic.SortedList<uint, uint> from_to_bag = new System.Collections.Generic.SortedList<uint, uint>();
            int bagid = 0;
            List<string> to_list = new List<string>();
            List<string> from_list = new List<string>();
            DataTable pathTable = InputGetDataTable(KEYS.LOCKEY_PATHS);
            foreach (DataRow row in pathTable.Rows)
            {
                if ((row.RowState != DataRowState.Detached) && (row.RowState != DataRowState.Deleted))
                {
                    if ((row.ItemArray != null))
                    {
                        string[] data = new string[row.ItemArray.Length];
                        // ParseDataRecord fills data and may update gridScale and gridCorrection
                        // by reference; rows it rejects are ignored.
                        if (App.PgmSet.ParseDataRecord(pathTable, row, data, ref gridScale, ref gridCorrection))
                        {
                            // Both the from and to fields must be non-empty and not "."; other
                            // rows are dropped entirely and get no result line.
                            bool validPtRow = !string.IsNullOrEmpty(data[0]) && data[0] != "." && !string.IsNullOrEmpty(data[1]) && data[1] != ".";
                            if (validPtRow)
                            {
                                StringBuilder fromTo = new StringBuilder();
                                for (int i = 0; i < data.Length; i++)
                                {
                                    // Only the first four columns go into the row text passed to
                                    // the solver.
                                    if (i < 4)
                                    {
                                        if (fromTo.Length > 0) fromTo.Append('\t');
                                        fromTo.Append(data[i]);
                                    }
                                }
                                from_list.Add(fromTo.ToString());
                                to_list.Add("");
                                bagid = to_list.Count - 1;

                                // A row is used only when column 2 or 3 is true; otherwise it is
                                // marked "Skipped...".
                                bool apm4handled = Utility.IsTrue(data[2]) || Utility.IsTrue(data[3]);

                                uint[] from_to = new uint[2] { Utility.ToUInt32(data[0]), Utility.ToUInt32(data[1]) };

                                // Rows whose two numbers are both zero keep an empty status and
                                // count nothing.
                                if (!(from_to[0] == 0 && from_to[1] == 0))
                                {
                                    if (validPtRow && (!apm4handled))
                                    {
                                        to_list[bagid] = "Skipped...";
                                    }
                                    else if (validPtRow && apm4handled)
                                    {
                                        // A row pointing a number at itself counts as a problem,
                                        // which blocks completion.
                                        if (from_to[0] == from_to[1])
                                        {
                                            to_list[bagid] = "Same Point ?";
                                            valid++;
                                        }
                                        else
                                        {
                                            // c = 0 checks the from point and c = 1 the to point;
                                            // each one found in the file adds 1 to points_valid.
                                            for (int c = 0; c < 2; c++)
                                            {
                                                if (from_to[c] > 0 && drawArea.MCDMng.IsFilePoint(from_to[c]))
                                                {
                                                    if (c == 0)
                                                    {
                                                        // from_to_bag keys each from point to its first to
                                                        // point. The same from point with a different to
                                                        // point is a problem. The identical pair again is
                                                        // "Ok (Extra)" and is not counted. continue moves on
                                                        // to c = 1, so the to point of such a row is still
                                                        // counted, and the status is kept because "Ok" is
                                                        // only written when c is 0.
                                                        if (from_to_bag.ContainsKey(from_to[0]))
                                                        {
                                                            if (from_to_bag[from_to[0]] != from_to[1])
                                                            {
                                                                to_list[bagid] = "Duplicate Local ?";
                                                                valid++;
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                to_list[bagid] = "Ok (Extra)";
                                                                continue;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            from_to_bag.Add(from_to[0], from_to[1]);
                                                        }
                                                    }
                                                    points_valid++;
                                                }
                                                // "Ok" is also written when the from point is not a
                                                // file point, since only the counting above is
                                                // skipped.
                                                if (c == 0)
                                                {
                                                    to_list[bagid] = ("Ok");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Results are shown with enough points or with any problem row, so problems are
            // reported even when too few points exist.
            if ((points_valid >= 4) || (valid > 0))
            {
                // The solver runs only for "results" or "store" with no problem rows. Rows still
                // marked "Ok" get both results joined by " / ", looked up by row position c, which
                // matches the order passed to LoadPoints.
                if (unity && (valid == 0))
                {
                    string[] input = new string[from_list.Count];
                    from_list.CopyTo(input);
                    locMng.SetUnity(unityScale);
                    locMng.LoadPoints(input);
                    locMng.LoadCommonPoints(drawArea);
                    locMng.Process();
                    for (int c = 0; c < to_list.Count; c++)
                    {
                        if (to_list[c] == "Ok")
                        {
                            to_list[c] = locMng.GetResult(c, true) + " / " + locMng.GetResult(c, false);
                        }
                    }

                }
                // Each result line is the four fields, a tab, the status and CRLF.
                StringBuilder results = new StringBuilder();
                for(int i = 0; i < from_list.Count;i++)
                {
                    results.Append(from_list[i]);
                    results.Append("\t");
                    results.Append(to_list[i]);
                    results.Append("\r\n");
                }
                InputForm.SetExtraData("LoadResults", (object)new string[] { results.ToString() });
                InputForm.SetExtraData("ShowCalculations", (object)locMng.GetCalculations());

            }

            return ((points_valid >= 4) && (valid == 0));
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            int selectionCount = drawArea.SelectionCount;
            PointD snap = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            // Kept as a copy, so later changes to snap do not alter it.
            lastClickPoint.Copy(snap);

            string[] sqlData = new string[10];

            this.SetCurrentEditControl(-1, true);
            if (CurrentStep != 99)
            {
                // The first click moves from the start step to step 2.
                if (this.CurrentStep == 1)
                {
                    CurrentStep = 2;
                }
                InputDataKey = CurrentStep;
                uint hold = SnapGuidePoint(drawArea, screenPoint, ref snap, false);

                // An interrupted action restores the previous test point numbers instead of
                // recording the click.
                if (BreakCurrentAction)
                {
                    RestoreTestPointNumbers();
                }
                else if (hold != 0)
                {
                    // Steps 2 and 3 map to clickPointNos[0] and [1], and the step then wraps from
                    // 3 back to 2. For example, clicking point 15 in step 2 stores it in
                    // clickPointNos[0] and sqlData[1], then moves to step 3; the next click fills
                    // clickPointNos[1] and returns to step 2.
                    clickPointNos[CurrentStep - 2] = hold;

                    sqlData[CurrentStep - 1] = App.PgmSet.IntegerText(hold);
                    CurrentStep++;
                    if (CurrentStep > 3)
                    {
                        CurrentStep = 2;
                    }
                }
            }
            // The form and tracker are updated only for an uninterrupted click with a data key and
            // a valid form.
            if ((!BreakCurrentAction) && (InputDataKey > -1) && (ValidInputForm()))
            {
                InputSetData(sqlData);

                LoadPointAndTracker(drawArea, screenPoint); 

                InputSetFocusToControl(false);
            }
            ActivateInputForm(drawArea);
        }

        /// <summary>
        /// Selects the chosen point and starts the line tracker from the first point
        /// </summary>
        /// <param name="screenPoint"></param>
        protected void LoadPointAndTracker(DrawAreaControl drawArea, PointI screenPoint)
        {
            // Looks up both clicked numbers and copies each valid one into testPointNos. It
            // selects the DrawPoint at index 0 when exactly one is valid, otherwise at index 1. A
            // zero-length line at the first point then becomes the guide that mouse moves stretch.
            int i = 0;
            int selectedPointCount = 0;
            uint p0 = 0;
            uint p1 = 0;

            File_MCD.MCfilept mcfp1 = drawArea.mcd.GetFilePoint(clickPointNos[i]);
            if (mcfp1 != null && mcfp1.IsValid())
            {
                selectedPointCount++;
                testPointNos[i] = p0 = clickPointNos[i];
            }
            i++;

            File_MCD.MCfilept mcfp2 = drawArea.mcd.GetFilePoint(clickPointNos[i]);
            if (mcfp2 != null && mcfp2.IsValid())
            {
                selectedPointCount++;
                testPointNos[i] = p1 = clickPointNos[i];
            }

            Entity ent = drawArea.LayerMng.FindEntity(clickPointNos[selectedPointCount == 1 ? 0 : 1], typeof(DrawPoint));
            if (ent != null)
            {
                drawArea.LayerMng.SelectObject(ent);
                TrackersStart(drawArea);
                this.CurrentEntity = new DrawLine(drawArea, mcfp1.east, mcfp1.north, mcfp1.east, mcfp1.north);
                this.CurrentEntity.AddNewGuideObject();
            }
        }


        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD snap = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);

            // With point snapping enabled, a tracker is started if none exists. The snap is then
            // taken against handle 2 of the tracking line, falling back to a plain snap when no
            // entity exists.
            if (this.SnapPoint != 0)
            {
                if ((this.CurrentEntity == null))
                {
                    TrackersStart(drawArea); // we do not have a tracker so start one
                }

                if ((this.CurrentEntity != null))
                {
                    SnapGuidePoint(drawArea, this.CurrentEntity, 2, screenPoint, ref snap);
                }
                else
                {
                    SnapGuidePoint(drawArea, screenPoint, ref snap);
                }
            }
            base.OnMouseMove(drawArea, e);
        }
    }
}
