/*
 * Collects a station point, an optional back-sight point, a radius and four option flags in a
 * five-step form, then writes a setout file for the points of a range selection through
 * SaveSetoutFile. Points can be typed, clicked, or supplied by PostBackMng when the tool starts.
 * In step 5 a temporary Draw2PointArc follows the cursor from the station point, and a value
 * measured from it is written back to the form. TrackerReset destroys that arc and clears guides
 * and the status line; it runs on start, redraw, accepted input and after saving.
 */
using Base;
using Base.Drawing;
using ControlBase;
using JaltaRa;
using System;

namespace DrawTools
{
    class ToolSetout : ToolObject
    {
        /// <summary>
        /// Reset to 0 at the start of every GetInputData call; input is accepted only when it ends
        /// up positive.
        /// </summary>
        double gradius;
        /// <summary>
        /// When false, ptnos[1] is forced to 0 and the back-sight field is skipped.
        /// </summary>
        bool backSiteCheck;
        /// <summary>
        /// ptnos[0] is the station point and ptnos[1] the back-sight point; slot 2 is not written
        /// in this class.
        /// </summary>
        uint[] ptnos = new uint[3];
        /// <summary>
        /// The four option booleans read from data[6] to data[9], passed as a whole to
        /// SaveSetoutFile.
        /// </summary>
        bool[] flags = new bool[4];

        public ToolSetout(App.AppManager Appin) : base(Appin)
        {
        }

        public override void Initial()
        {
            AddFirstMenuName("File.Setout");
            ToolType = 44;
            Steps = 5;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;

            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }

            // Ex keeps the command name so NewEntity can recognise the "File.Setout.DTR" variant.
            Ex = func;
            InputShow();
            base.ToolSetFocus(drawArea);

            // Pending postback entries supply the station point from position 1. It is written to
            // field 1, the step is advanced and focus moves to control 3. Any failure is ignored,
            // and the entries are cleared in every case, so each set is used only once.
            if (drawArea.PostBackMng.Count() > 0)
            {
                System.Threading.Thread.Sleep(200);

                string[] outdata = new string[16];
                try
                {
                    ptnos[0] = PointValidation(drawArea, 0, drawArea.PostBackMng.GetAt(1));
                    outdata[1] = drawArea.PostBackMng.GetAt(1);
                    InputSetData(outdata);
                    NextStep();
                    InputSetFocusToControl(3);
                }
                catch
                {

                }
                drawArea.PostBackMng.Clear();
            }

            TrackerReset(drawArea);
        }

        public override void ToolReDraw(DrawAreaControl dac)
        {
            TrackerReset(dac);
            base.ToolReDraw(dac);
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool bits = false;
            gradius = 0.0;
            // Fields start at data[2]: data[2] is the station point, data[3] the back-sight
            // switch, data[4] the back-sight point, data[5] the radius, and data[6] to data[9] the
            // flags.
            int ix = 2;
            try
            {
                ptnos[0] = PointValidation(drawArea, 0, data[ix++]);
                backSiteCheck = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                if (backSiteCheck)
                {
                    ptnos[1] = PointValidation(drawArea, 0, data[ix++]);
                }
                else
                {
                    ptnos[1] = 0;
                    // ix still advances so the following fields keep their positions.
                    ix++;
                }
                gradius = this.App.PgmSet.DistanceValue(data[ix++]);
                // The flags index is taken before ix++ runs, so with ix at 6, data[6] goes to
                // flags[0], and the next three lines fill flags[1] to flags[3] from data[7] to
                // data[9].
                flags[ix - 6] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                flags[ix - 6] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                flags[ix - 6] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);
                flags[ix - 6] = CommonSettings.CurrentSettings.BooleanValue(data[ix++]);

                ix = 99;
            }
            catch (Exception ex)
            {
                // ix - 1 names the field being read when parsing failed.
                ToolError(ix - 1, ex.Message);
            }
            finally
            {
                if (ix >= 99)
                {
                    // TrackerReset runs whenever a station point is set, even before the radius is
                    // positive; only both together make the input valid.
                    if (ptnos[0]>0)
                    {
                        if (gradius > 0 )
                        {
                            bits = true;
                        }
                        TrackerReset(drawArea);
                    }
                }
            }
            return bits;
        }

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
        /// Requires valid input and a non-empty range from the PointSelection list. An empty range
        /// shows a message naming the list, and a missing list returns false silently. After
        /// saving, the standard tools are reset; for the "File.Setout.DTR" variant the form closes
        /// automatically and a follow-up command is sent.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool bits = false;
            string[] outdata = new string[10];
            if (GetInputData(drawArea, data))
            {
                ListEntityBase let = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                if (let != null)
                {
                    if (drawArea.CreateRangeSelection(let, false) > 0)
                    {
                        bits = true;

                        drawArea.SaveSetoutFile(ptnos[0], ptnos[1], gradius,flags);
                        TrackerReset(drawArea);

                        drawArea.ToolResetAllStdTools("Messages");

                        if (Ex == "File.Setout.DTR")
                        {
                            AutoClose = true;
                            if (ValidInputForm())
                            {
                                InputForm.Close();
                            }
                            SendCommand(drawArea, "DtrSet_buttonPointLoad20");
                        }
                    }
                    else
                    {
                        Base.MessageBox.Show("Nothing to do. Please review: " + let.LongName + " (Point Selection)");
                    }
                }
            }
            return bits;
        }

        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            base.TrackerReset(drawArea);
            drawArea.GuideMng.ClearGuideEntities();
            Tool.ClearStatusMessage(drawArea);
        }

        /// <summary>
        /// Creates the tracker arc on first use with all three points at clickPoint, then moves the
        /// given handle there; snapptno is not used.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            if (CurrentEntity == null)
            {
                CurrentEntity = new Draw2PointArc(drawArea, clickPoint, clickPoint, clickPoint);
            }
            CurrentEntity.AddNewGuideObject();
            CurrentEntity.MoveHandleTo(clickPoint, handle);
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool bits = false;

            RelayObjectSelection(drawArea, obj);

            return bits;
        }
       
        /// <summary>
        /// Fills the form from a snapped point according to CurrentStep. Steps 1 and 2 set the
        /// station point in field 1, step 4 sets the back-sight in field 3 and advances, and step 5
        /// measures from the station to the click. Clicks that snap to no point are ignored except
        /// in step 5.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD pt = drawArea.BackTrackMouseD(e.Location);
            PointI closept = new PointI(e.Location);

            SetCurrentEditControl(-1, true);

            uint snapptno = SnapGuidePoint(drawArea, closept, ref pt, false);

            if (!BreakCurrentAction)
            {
                if (CurrentStep == 1 || CurrentStep == 2)
                {
                    if (snapptno != 0)
                    {
                        string[] outdata = new string[10];
                        ptnos[0] = PointValidation(drawArea, 0, snapptno.ToString());
                        outdata[1] = this.App.PgmSet.IntegerText(snapptno);
                        InputSetFocusToControl(false);
                        InputSetData(outdata);
                    }
                }
                else
                {
                    if (CurrentStep == 4 && snapptno != 0)
                    {
                        string[] outdata = new string[10];
                        ptnos[1] = PointValidation(drawArea, 1, snapptno.ToString());
                        outdata[3] = this.App.PgmSet.IntegerText(snapptno);
                        NextStep();
                        InputSetFocusToControl(false);
                        InputSetData(outdata);
                    }
                    else if (CurrentStep == 5)
                    {
                        if (snapptno == 0)
                        {
                            // In step 5 an unsnapped click is passed through SnapClickPoint, so
                            // any position can be used.
                            pt = SnapClickPoint(drawArea, pt);
                        }
                        double bx = 0.0, by = 0.0;
                        GetSnapWorldCoordinates(drawArea, snapptno, pt, ref bx, ref by);
                        TrackerUpdate(drawArea, 1, trackerPoints[0], ptnos[0]);
                        if (ValidInputForm())
                        {
                            string[] outdata = new string[10];

                            double dist = 0.0, bearing = 0.0, ax = 0.0, ay = 0.0;
                            double ex = 0.0, ey = 0.0;
                            // The world coordinates of the tracker's point 1, resolved with
                            // ptnos[0], are the start for polar, and bx, by is the clicked end.
                            // The second polar result goes into gradius and field 4, and
                            // ToolAutoStore then stores the form.
                            GetSnapWorldCoordinates(drawArea, ptnos[0], CurrentEntity.GetPointD(1), ref ex, ref ey);
                            SurveyMaths.polar(ex, ey,
                                bx, by, ref dist, ref bearing);
                            gradius = bearing;
                            outdata[4] = this.App.PgmSet.DistanceTextLong(bearing);
                            Tool.ClearStatusMessage(drawArea);
                            InputSetData(outdata);
                            ToolAutoStore(drawArea);
                            InputSetFocusToControl(false);
                        }
                    }
                }
            }
            ActivateInputForm(drawArea);

            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);

            PointD pt = drawArea.BackTrackMouseD(e.Location);
            PointI closept = new PointI(e.Location);
            CurrentStep = CurrentEditControl();
            // In step 2 the tracker is reset on every move, so no arc is shown while the station
            // point is chosen.
            if (CurrentStep == 2)
            {
                TrackerReset(drawArea);
            }
            else if (CurrentStep == 5)
            {
                SnapGuidePoint(drawArea, closept, ref pt);
                if (CurrentEntity == null)
                {
                    TrackerUpdate(drawArea, 1, trackerPoints[0], ptnos[0]);
                }
                if (CurrentEntity != null)
                {
                    // Handles 1 and 3 follow the cursor while handle 2 stays at trackerPoints[0];
                    // the status line shows the second polar value between the arc's points 0 and
                    // 1.
                    CurrentEntity.MoveHandleTo(pt, 1);
                    CurrentEntity.MoveHandleTo(trackerPoints[0], 2);
                    CurrentEntity.MoveHandleTo(pt, 3);

                    double dx = 0.0, dy = 0.0;

                    SurveyMaths.polar(CurrentEntity.GetPointD(0), CurrentEntity.GetPointD(1), ref dx, ref dy);

                    Tool.DisplayStatusMessage(drawArea, "Status.Radius", this.App.PgmSet.DistanceText(dy));
                }
            }
            SnapGuidePoint(drawArea, closept, ref pt);

            base.OnMouseMove(drawArea, e);
        }
    }
}
