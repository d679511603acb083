/*
 * Shared picking and input logic for tools that act on points, lines, arcs or text/images chosen
 * by a radio group in the input form. GetCurrentRadio turns the radio value into the flags array,
 * and OnMouseMove sets snapping for the chosen type and step. OnMouseUp fills clickPointNos from
 * snapped points or snapped entities and writes them into the form. GetInputData parses the form
 * back into clickPointNos or a point-selection list, and LoadPointDetails resolves point numbers
 * into CurrentEntity. Subclasses act in NewEntity using pointSelection, flags and clickPointNos,
 * which persist between calls.
 */
using Base;
using Base.Drawing;
using ControlBase;
using ResourcesBase;
using JaltaRa;
using System;

namespace DrawTools
{
    class ToolSelectObject : ToolObject
    {
        /// <summary>
        /// Set by GetInputData when the form's PointSelection list returns an entry, and cleared at
        /// the start of each GetInputData and OnMouseUp; non-null tells a subclass to act on a
        /// range selection.
        /// </summary>
        protected ListEntityBase pointSelection = null;
        protected bool[] flags = new bool[5]; // 0 not used , 1 point, 2 line, 3 arc, 4 text
        /// <summary>
        /// The radio state from the previous GetCurrentRadio call, kept only to detect a change of
        /// entity type.
        /// </summary>
        protected bool[] prevflags = new bool[5]; // 0 not used , 1 point, 2 line, 3 arc, 4 text
        protected int POINTIX = 1;
        protected int LINEIX = 2;
        protected int ARCIX = 3;
        protected int TEXTIX = 4;
        /// <summary>
        /// data and type are not stored here; each subclass sets Ex and ToolType itself.
        /// </summary>
        public ToolSelectObject(App.AppManager Appin, string data, int type) : base(Appin)
        {
        }

        public override void Initial()
        {
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        /// <summary>
        /// Object clicks are handed to RelayObjectSelection, and this method always returns false.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool bits = false;
            RelayObjectSelection(drawArea, obj);
            return bits;
        }

        /// <summary>
        /// FocusOnError is cleared before parsing; the result is simply whether GetInputData
        /// accepted the form.
        /// </summary>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool bits = false;
            FocusOnError = false;
            if (GetInputData(drawArea, data))
            {
                bits = true;
            }
            return bits;
        }

        /// <summary>
        /// Parses form fields from data[1] onward. data[1] is the first point number unless the
        /// PointSelection list has an entry; line adds data[2], and arc adds data[2] and data[3].
        /// ix becomes 99 only when parsing finishes, so the finally block can tell success from an
        /// exception. Success requires the points or selection the chosen type needs, and a changed
        /// radio always yields false.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool bits = false;
            int ix = 1;
            bool ischanged = false;
            uint ptno = 0;
            long pointListSelectKey = -1;
            pointSelection = null;
            try
            {
                ischanged = GetCurrentRadio();
                // Reset before parsing so that a point number from an earlier call cannot satisfy
                // the checks in finally.
                clickPointNos[0] = 0;
                string sa = data[ix++];
                pointSelection = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                if (pointSelection == null)
                {
                    // ptno stays 0 when a selection list is used, which skips validating data[1]
                    // as a point below.
                    ptno = (uint)this.App.PgmSet.LongIntegerValue(sa);
                }
                else
                {
                    pointListSelectKey = pointSelection.Key;
                }
                if (flags[POINTIX])
                {
                    if (ptno > 0)
                    {
                        PointValidation(drawArea, 0, sa);
                    }
                }
                if (flags[LINEIX])
                {
                    if (ptno > 0)
                    {
                        PointValidation(drawArea, 0, sa);
                    }
                    // data[ix++] advances ix before PointValidation runs, so an exception here
                    // leaves ix at 3 and ToolError reports field 2.
                    PointValidation(drawArea, 1, data[ix++]);
                }
                if (flags[ARCIX])
                {
                    if (ptno > 0)
                    {
                        PointValidation(drawArea, 0, sa);
                    }
                    PointValidation(drawArea, 1, data[ix++]);
                    PointValidation(drawArea, 2, data[ix++]);
                }
                ix = 99;
            }
            catch (Exception ex)
            {
                // ix - 1 is the field being read when the exception occurred; a bad first point
                // number leaves ix at 2, so field 1 is reported.
                ToolError(ix - 1, ex.Message);
            }
            finally
            {
                if (ix >= 99)
                {
                    FirstInput = false;
                    if (flags[POINTIX])
                    {
                        if (clickPointNos[0] != 0 || pointListSelectKey > -1)
                        {
                            bits = true;
                        }
                    }
                    else if (flags[LINEIX])
                    {
                        // Lines and arcs cannot come from a point-selection list; trying it
                        // reports an error and bits stays false.
                        if (pointListSelectKey > -1)
                        {
                            ToolError(1, PDN_Resources.GetString("mc.Error.Selection.Error.LinesArcs"));
                        }
                        else if (clickPointNos[0] != 0 && clickPointNos[1] != 0)
                        {
                            bits = true;
                        }
                    }
                    else if (flags[ARCIX])
                    {
                        if (pointListSelectKey > -1)
                        {
                            ToolError(1, PDN_Resources.GetString("mc.Error.Selection.Error.LinesArcs"));
                        }
                        else if (clickPointNos[0] != 0 && clickPointNos[1] != 0 && clickPointNos[2] != 0)
                        {
                            bits = true;
                        }
                    }
                    else if (flags[TEXTIX])
                    {
                        if (CurrentEntity != null || pointListSelectKey > -1)
                        {
                            bits = true;
                        }
                    }
                    // A switch of entity type overrides any success and sends focus back to
                    // control 1, so the first input after a switch never triggers an action.
                    if (ischanged)
                    {
                        if (ValidInputForm())
                        {
                            InputSetFocusToControl(1);
                        }
                        bits = false;
                    }
                }
                else
                {
                    // On a failed first input the failing field is blanked in the form. data[k]
                    // corresponds to outdata[k-1], and ix is k+1 when the exception occurs, so ix
                    // - 2 gives k-1. If the failure comes before data[1] is read, ix is still 1
                    // and nothing is blanked.
                    if (FirstInput)
                    {
                        string[] outdata = new string[10];
                        int cnr = ix - 2;
                        if (cnr > -1)
                        {
                            if (ValidInputForm())
                            {
                                outdata[cnr] = "null";
                                InputSetData(outdata);
                            }
                        }
                    }
                }
            }
            return bits;
        }

        /// <summary>
        /// Counts how many of the three numbers are valid file points and writes each valid one
        /// into dataout[0..2], then looks up CurrentEntity for the chosen type. Lines are searched
        /// in both point orders, and so are arcs, using only ptno and ptnoto while ptnomid is only
        /// counted. The counts are minima: two valid numbers in any slots satisfy the line test.
        /// Text returns true without a lookup. CurrentEntity is not cleared first, so an entity
        /// already held also makes the result true.
        /// </summary>
        protected bool LoadPointDetails(DrawAreaControl drawArea, uint ptno, uint ptnoto, uint ptnomid, string[] dataout)
        {
            bool bits = false;
            int hasptfound = 0;
            File_MCD.MCfilept zpt = drawArea.mcd.GetFilePoint(ptno);
            if (zpt != null)
            {
                if (zpt.IsValid())
                {
                    hasptfound++;
                    dataout[0] = ptno.ToString();
                }
            }
            File_MCD.MCfilept zpt2 = drawArea.mcd.GetFilePoint(ptnoto);
            if (zpt2 != null)
            {
                if (zpt2.IsValid())
                {
                    hasptfound++;
                    dataout[1] = ptnoto.ToString();
                }
            }
            File_MCD.MCfilept zpt3 = drawArea.mcd.GetFilePoint(ptnomid);
            if (zpt3 != null)
            {
                if (zpt3.IsValid())
                {
                    hasptfound++;
                    dataout[2] = ptnomid.ToString();
                }
            }

            if (hasptfound >= 1 && flags[POINTIX])
            {
                CurrentEntity = drawArea.LayerMng.FindEntity(ptno);
            }
            else if (hasptfound >= 2 && flags[LINEIX])
            {
                CurrentEntity = drawArea.LayerMng.FindEntity(ptno, ptnoto, typeof(DrawLine));
                if (CurrentEntity == null)
                {
                    CurrentEntity = drawArea.LayerMng.FindEntity(ptnoto, ptno, typeof(DrawLine));
                }
            }
            else if (hasptfound >= 3 && flags[ARCIX])
            {
                CurrentEntity = drawArea.LayerMng.FindEntity(ptno, ptnoto, typeof(Draw2PointArc));
                if (CurrentEntity == null)
                {
                    CurrentEntity = drawArea.LayerMng.FindEntity(ptnoto, ptno, typeof(Draw2PointArc));
                }
            }
            else if (flags[TEXTIX])
            {
                bits = true;
            }
            if (CurrentEntity != null)
            {
                bits = true;
            }
            return bits;
        }
        /// <summary>
        /// Reads the radio value from extra data 0 and sets only the flag whose index text equals
        /// it; for example, "3" selects arc, and any value outside 0 to 4 clears all five. Returns
        /// true when the result differs from the previous call, then copies flags into prevflags.
        /// Without a valid form, flags stay unchanged and false is returned.
        /// </summary>
        private bool GetCurrentRadio()
        {
            bool bits = false;
            if (ValidInputForm())
            {
                string sx = InputForm.GetExtraData(0);
                for (int ix = 0; ix < flags.Length; ix++)
                {
                    flags[ix] = false;
                    if (ix.ToString() == sx)
                    {
                        flags[ix] = true;
                    }
                }
                for (int ix = 0; ix < flags.Length; ix++)
                {
                    if (flags[ix] != prevflags[ix])
                    {
                        bits = true;
                    }
                }
                flags.CopyTo(prevflags, 0);
            }

            return bits;
        }

        /// <summary>
        /// Advances a pick sequence keyed on CurrentStep. Step 1 snaps the first point or, failing
        /// that for line, arc or text, a whole entity; steps 2 and 3 snap the remaining points for
        /// line and arc. Picked numbers go into clickPointNos and their text into outdata.
        /// InputDataKey chooses the control that gets focus, and a key of 1 also stores the form.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD pt = drawArea.BackTrackMouseD(e.Location);
            PointI closept = new PointI(e.Location);

            pointSelection = null;
            GetCurrentRadio();

            string[] outdata = new string[10];
            SetCurrentEditControl(1, true);

            // FocusInput lets a subclass clamp CurrentStep for the chosen type before the step is
            // used below.
            FocusInput(drawArea, CurrentStep.ToString());

            if (CurrentStep == 1)
            {
                clickPointNos[0] = SnapGuidePoint(drawArea, closept, ref pt, false);
                if (!BreakCurrentAction)
                {
                    if (flags[POINTIX])
                    {
                        if (clickPointNos[0] != 0)
                        {
                            outdata[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                            InputDataKey = 1;
                        }
                        else
                        {
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                        }
                    }
                    else if (flags[LINEIX])
                    {
                        if (clickPointNos[0] != 0)
                        {
                            outdata[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                            NextStep();
                            InputDataKey = CurrentStep;
                        }
                        else
                        {
                            // When no point is under the cursor, the line itself is tried; it
                            // fills both end numbers at once and completes the pick on step 1.
                            Entity et = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                            if (et != null)
                            {
                                clickPointNos[0] = et.GetPointNo(0);
                                clickPointNos[1] = et.GetPointNo(1);
                                InputDataKey = 1;
                                outdata[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                                outdata[1] = this.App.PgmSet.IntegerText(clickPointNos[1]);
                                outdata[2] = "null";
                            }
                            else
                            {
                                InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound01");
                            }
                        }
                    }
                    else if (flags[ARCIX])
                    {
                        if (clickPointNos[0] != 0)
                        {
                            outdata[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                            NextStep();
                            InputDataKey = CurrentStep;
                        }
                        else
                        {
                            Entity et = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
                            if (et != null)
                            {
                                // The arc's point 1 goes to slot 2 and its point 2 to slot 1, so
                                // slots 0 and 1 hold the numbers LoadPointDetails uses for the
                                // lookup and slot 2 holds the one it only counts.
                                clickPointNos[0] = et.GetPointNo(0);
                                clickPointNos[2] = et.GetPointNo(1);
                                clickPointNos[1] = et.GetPointNo(2);
                                InputDataKey = 1;
                                outdata[0] = this.App.PgmSet.IntegerText(clickPointNos[0]);
                                outdata[1] = this.App.PgmSet.IntegerText(clickPointNos[1]);
                                outdata[2] = this.App.PgmSet.IntegerText(clickPointNos[2]);
                            }
                            else
                            {
                                InputDataKey = DisplayMessage(drawArea, "mc.Error.ArcNotFound01");
                            }
                        }
                    }
                    else if (flags[TEXTIX])
                    {
                        CurrentEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawText));
                        if (CurrentEntity == null)
                        {
                            CurrentEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawImage));
                        }
                        if (CurrentEntity != null)
                        {
                            InputDataKey = 1;
                            // Text and images are picked as whole entities, so the point slots and
                            // their fields are cleared.
                            clickPointNos[0] = clickPointNos[1] = clickPointNos[2] = 0;
                            outdata[0] = outdata[1] = outdata[2] = "null";
                        }
                        else
                        {
                            InputDataKey = DisplayMessage(drawArea, "mc.Error.TextNotFound");
                        }
                    }
                }
            }
            else if (CurrentStep == 2)
            {
                clickPointNos[1] = SnapGuidePoint(drawArea, closept, ref pt, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[1] != 0)
                    {
                        outdata[1] = this.App.PgmSet.IntegerText(clickPointNos[1]);
                        if (flags[LINEIX])
                        {
                            // A line is complete after two points; 0 is passed as the third
                            // number, and the call succeeds only if a line joins the two in either
                            // order.
                            if (LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], 0, outdata))
                            {
                                InputDataKey = 1;
                            }
                        }
                        else if (flags[ARCIX])
                        {
                            NextStep();
                            InputDataKey = CurrentStep;
                        }
                    }
                    else
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                }
            }
            else if (CurrentStep == 3)
            {
                clickPointNos[2] = SnapGuidePoint(drawArea, closept, ref pt, false);
                if (!BreakCurrentAction)
                {
                    if (clickPointNos[2] != 0)
                    {
                        outdata[2] = this.App.PgmSet.IntegerText(clickPointNos[2]);
                        if (LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], clickPointNos[2], outdata))
                        {
                            InputDataKey = 1;
                        }
                    }
                    else
                    {
                        InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                    }
                }
            }

            if (ValidInputForm())
            {
                if (!BreakCurrentAction)
                {
                    // A negative key skips sending data to the form and only releases focus.
                    if (InputDataKey > -1)
                    {
                        InputForm.SendCommand("InputForm.SetWhenDisabled");
                        InputForm.SetData(outdata, -1);
                        if (InputDataKey == 1)
                        {
                            InputForm.SendCommand("InputForm.Store");
                        }
                        InputSetFocusToControl(InputDataKey);
                    }
                    else
                    {
                        InputSetFocusToControl(false);
                    }
                }
            }
            ActivateInputForm(drawArea);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD pt = drawArea.BackTrackMouseD(e.Location);
            PointI closept = new PointI(e.Location);
            // CurrentStep follows the focused edit control, so snapping matches the field being
            // filled.
            CurrentStep = CurrentEditControl();
            if (flags[POINTIX])
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGrid = SnapTypeAllowed.GridSnap;
            }
            else if (flags[LINEIX])
            {
                if (CurrentStep == 1)
                {
                    SnapPoint = SnapTypeAllowed.PointAndLineSnap;
                    SnapGrid = SnapTypeAllowed.NoSnap;
                }
                else if (CurrentStep == 2)
                {
                    SnapPoint = SnapTypeAllowed.PointSnap;
                    SnapGrid = SnapTypeAllowed.NoSnap;
                }
            }
            else if (flags[ARCIX])
            {
                if (CurrentStep == 1)
                {
                    SnapPoint = SnapTypeAllowed.PointAndArcSnap;
                    SnapGrid = SnapTypeAllowed.NoSnap;
                }                
                else if (CurrentStep == 2)
                {
                    SnapPoint = SnapTypeAllowed.PointSnap;
                    SnapGrid = SnapTypeAllowed.NoSnap;
                }                
                else if (CurrentStep == 3)
                {
                    SnapPoint = SnapTypeAllowed.PointSnap;
                    SnapGrid = SnapTypeAllowed.NoSnap;
                }
            }
            else if (flags[TEXTIX])
            {
                SnapPoint = SnapTypeAllowed.TextSnap;
                SnapGrid = SnapTypeAllowed.NoSnap;
            }
            SnapGuidePoint(drawArea, closept, ref pt);
            base.OnMouseMove(drawArea, e);
        }
    } // end class

}
