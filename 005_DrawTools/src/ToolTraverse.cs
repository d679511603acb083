/*
 * Draws a traverse. From a start point, each leg places a new point at a given bearing and
 * distance, joins it to the start with a line, and makes the new point the start of the next leg.
 * The four input fields are start point, bearing, distance and swing; clicks can fill the point
 * from a snapped point and the bearing or distance from an existing line. CalcNewPoint turns the
 * fields and switches into coordinates, TrackerUpdate previews the leg, and NewEntity stores point
 * and line in one undo transaction. In radiation mode the point is stored without a line and the
 * start stays, so several points can be radiated from one station.
 */
using System;
using JaltaRa;
using Base.Interfaces;
using Base;
using Base.Drawing;
using ControlBase.CaldeLin;
using File_MCD;

namespace DrawTools
{
    internal class ToolTraverse : ToolObject
    {
        public const double defaultScale = 1.0;
        /// <summary>
        /// Start point of the last stored leg. On Undo it is written back into the start field.
        /// </summary>
        private uint prevptno;
        private double bearing;
        private double distance;
        /// <summary>
        /// Swing angle from the fourth field. It is added to the bearing only when the Apply.Swing
        /// switch is on.
        /// </summary>
        private double swingInput;
        /// <summary>
        /// Cleared and possibly set by GetInputData for a "-0" bearing, and set by CalcNewPoint
        /// from the switch or a negative bearing. NewEntity reads it to skip the line and keep the
        /// start point.
        /// </summary>
        private bool radiation;

        public ToolTraverse(DrawTools.App.AppManager Appin, string data, int type)
           : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            Steps = 4;
            AddFirstMenuName("Draw.Traverse");
            AllowNewPoint = false;
            UseExtendedDataEntry = true;
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        /// <summary>
        /// Form handling runs only when IsDGS is false. The switch list is cleared when a new form
        /// is created, so the switches are rebuilt for it. If SetPostBackSelection accepts point
        /// entities, the form is told to default to the selection. The start point is then loaded
        /// from the "Last.Point" link points.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            PointData.DefaultCode = "TRAVERSE";
            if (!IsDGS)
            {
                 if (!ValidInputForm())
                 {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                    Switches.Clear();
                 }

                if (drawArea.SetPostBackSelection(typeof(DrawPoint)))
                {
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
                }
                InputShow();
            }

            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "10.Apply.Swing");
                AddFormSwitch(drawArea, "20.Radiation");
                AddFormSwitch(drawArea, "30.Use.Clock.BearingFrom");
                AddFormSwitch(drawArea, "40.Set.Next.Point.No", false, true);
                AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            }

            if (!IsDGS)
            {
                ToolSetFocus(drawArea);
                DestroyCurrentEntity();
                LoadStartPoint(drawArea.PostBackMng.GetLinkPoints("Last.Point"));
                InputForm.SendCommand("InputForm.InputChangedSendMessage");
            }
        }

        /// <summary>
        /// On Undo, the start field is set back to prevptno before the base cancel runs, so the
        /// next leg starts where the undone one did.
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            if (func == "Undo" && ValidInputForm())
            {
                InputSetData(new string[] { App.PgmSet.IntegerText(prevptno) });
            }

            return base.ToolCancel(drawArea, func);
        }

        /// <summary>
        /// Selections are passed on through RelayObjectSelection, and false is always returned.
        /// </summary>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        /// <summary>
        /// For the next-point-number switch, this opens a one-field dialog prefilled with the next
        /// point number. It reopens the dialog while OK is pressed with a value that is not a
        /// positive integer; for example "0" or "abc" leaves ptNo at 0, shows the error and
        /// repeats. Any other dialog result ends the loop without a change. ContextItemActive is
        /// held true while the dialog is open, which makes InputChanged report a change.
        /// </summary>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            bool result = base.ToggleSwitch(drawArea, data);
            bool toggledone = false;
            if (data == "40.Set.Next.Point.No")
            {
                using (IViewForm form = drawArea.FormFactory.CreateForm(ToolType, data))
                {
                    form.SendCommand("InputForm.InternalFlag.True");
                    form.SetExtraData("NewFormText", new string[] { data });

                    form.SetExtraData("SetFieldCount.1");
                    form.SetExtraData("SetFields", new string[] { "Point.Next.Point.No" });

                    form.SetData(new string[] { App.PgmSet.NextPointNumber.ToString() }, -1);                     
                    bool repeat = true;
                    while (repeat)
                    {
                        ContextItemActive = true;
                        Base.Messages.MessageResult dialogResult = form.ShowViewDialog(drawArea.Owner);
                        form.SendCommand("InputForm.Delete");
                        repeat = false;
                        ContextItemActive = false;
                        if (dialogResult == Base.Messages.MessageResult.OK)
                        {
                            uint ptNo = 0;
                            uint.TryParse(form.GetData(1, -1), out ptNo);
                            drawArea.ViewRefresh();
                            if (ptNo > 0)
                            {
                                drawArea.mcd.SetNextAvailablePointNo(ptNo);
                                repeat = false;
                            }
                            else
                            {
                                DisplayMessage(drawArea, "mc.Error.Point.Number.Invalid.Traverse");
                                repeat = true;
                            }
                        }
                    }
                }
                ToggleSwitch(data);
                drawArea.ViewRefresh();
            }
            if (toggledone && !InternalFlag) 
            {
                PostCancel(drawArea);
                PostReDraw(drawArea);
            }
            return result;
        }

        /// <summary>
        /// While a context dialog is open, the base handler is skipped because the ||
        /// short-circuits, and a recalculation is requested.
        /// </summary>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool recalcposition = false;
            if (ContextItemActive || base.InputChanged(drawArea, data))
            {
                recalcposition = true;
            }
            return recalcposition;
        }

        /// <summary>
        /// data[0] is the command, then start point, bearing, distance and swing at indexes 1 to 4.
        /// j points one past the field being read, so ToolError(j - 1) names the failing field.
        /// TrackerReset runs first so an old preview does not survive a rejected input.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool result = false;
            InputComplete = true;
            radiation = false;
            TrackerReset(drawArea); //also clears the entity copy of points;
            int j = 1;
            try
            {
                PointValidation(drawArea, 0, data[j++]);
                // A bearing typed as "-0" marks radiation by its text. Its value is zero, not
                // negative, so the negative-bearing rule in CalcNewPoint would not catch it.
                if (!string.IsNullOrEmpty(data[j]) && data[j].Trim() == "-0")
                {
                    radiation = true;
                }
                bearing = App.PgmSet.BearingValue(data[j++]);
                distance = App.PgmSet.DistanceValue(data[j++]);
                swingInput = App.PgmSet.BearingValue(data[j++]);
                j = 99;
            }
            catch (Exception ex)
            {
                ToolError(j - 1, ex.Message);
            }
            finally
            {
                if (j >= 99)
                {
                    // Only indexes 0 to 2 (command, start point and bearing) must be non-empty for
                    // the input to count as complete.
                    for (int i = 0; i < 3; i++)
                    {
                        if (string.IsNullOrEmpty(data[i]))
                        {
                            InputComplete = false;
                        }
                    }
                    if (InputComplete)
                    {
                        result = true;
                        // Commands containing "Input" refresh the preview through TrackerUpdate
                        // handle 3.
                        if (data[0].Contains("Input"))
                        {
                            TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs for commands starting with "NewLine" once the fields parse completely. The new
        /// point's height comes from the start point and the leg distance, and prevptno remembers
        /// the start point for Undo.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool complete = false;
            string[] inputdata = new string[10];
            if (data[0].StartsWith("NewLine"))
            {
                if (GetInputData(drawArea, data) && InputComplete)
                {
                    NewEntityBase newEntity = GetPointEntryData(drawArea, data);
                    if (newEntity.JumpToToolBar)
                    {
                        return false;
                    }
                    double te = 0;
                    double tn = 0;
                    bool valid = CalcNewPoint(drawArea, ref te, ref tn);
                    MCfilept fpt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                    if (valid && fpt != null && newEntity != null)
                    {
                        newEntity.CalculateHeight(drawArea, fpt, distance);
                        prevptno = clickPointNos[0];

                        
                        uint dupNo = drawArea.MCDMng.FindMCPoint(te, tn);
                        // For a traverse leg, an existing point at the target is used without
                        // asking and becomes the line's end. Only a radiation asks whether to
                        // overwrite it. The existing point's layer is passed on in both cases.
                        if (dupNo == 0 || !radiation || newEntity.OverWrite())
                        {
                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                            {
                                long layer = 0;
                                if (dupNo != 0)
                                {
                                    layer = drawArea.LayerMng.FindLayer(dupNo);
                                }                               
                                dupNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, te, tn, newEntity, layer);
                                // The line is created only for a traverse leg. If it proves
                                // invalid, the whole transaction, including the new point, is
                                // cancelled instead of committed.
                                if (!radiation)
                                {
                                    DrawLine tstLine = new DrawLine(drawArea, fpt.east, fpt.north, te, tn);
                                    CreateNewUniqueLine(tstLine, clickPointNos[0], dupNo);
                                    valid = tstLine.IsValid();
                                }
                                drawArea.LayerMng.SelectObject(dupNo);

                                if (valid)
                                {
                                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                                }
                                else
                                {
                                    UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
                                }
                            }
                            ClearStatusMessage(drawArea);
                        }
                        else
                        {
                            DisplayStatusMessage(drawArea, "mc.Point.Exists", App.PgmSet.IntegerText(dupNo));
                        }
                        // After a valid store the tool returns to step 2. For a traverse leg, the
                        // new point becomes the start and fills the start field, so consecutive
                        // entries chain into a traverse. A radiation keeps the old start.
                        if (valid)
                        {
                            CurrentStep = 2;
                            if (ValidInputForm())
                            {
                                if (!radiation)
                                {
                                    clickPointNos[0] = dupNo;
                                    inputdata[0] = App.PgmSet.IntegerText(dupNo);
                                    InputSetData(inputdata);
                                }
                                InputSetStoreComplete(true);
                                InputSetFocusToControl(false);
                                drawArea.PostCommandReDrawAllDelay();
                            }
                        }
                        else
                        {
                            DisplayMessage(drawArea, "mc.Error.LineNotValid", -1, ref valid);
                        }
                        DestroyCurrentEntity();
                        TrackerClearGuideEntities(drawArea);

                        drawArea.MouseRefreshRequired = true; //why? because I have changed the entity list and I can't tell the mouse code;
                        complete = true;
                    }
                }
            }
            return complete;
        }

        /// <summary>
        /// Only handle 3 does work. It clears the old preview, recomputes the leg, and draws a
        /// cross at the new position plus a line to it from the start point unless the Radiation
        /// switch is on. Nothing is drawn when CalcNewPoint fails.
        /// </summary>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
            if (handle == 3)
            {                
                TrackerReset(drawArea);
                TrackerClearGuideEntities(drawArea);
                double te = 0.0;
                double tn = 0.0;
                if (!CalcNewPoint(drawArea, ref te, ref tn))
                {
                    return;
                }
                PointD xy = new PointD(te, tn);
                handle = 2;
                MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
                if (pt != null)
                {
                    PointD hhinit = new PointD(pt.east, pt.north);
                    if (!GetSwitch("20.Radiation"))
                    {
                        TrackerDrawLine(drawArea, 1, hhinit, clickPointNos[0], select, 0, 0);
                        TrackerDrawLine(drawArea, 2, xy, 0, select, 0, 0);
                    }
                    TrackerDrawCross(drawArea, xy);
                    snapptno = 0;
                }
            }
        }

        /// <summary>
        /// Builds the final bearing in this order: radiation rule, clock conversion, then swing.
        /// With the clock switch on, an input of 3 becomes 90, and a swing of 2 then gives 92, so
        /// the swing is not scaled. A negative bearing means radiation only when the
        /// TraverseRadiate setting is on, and its absolute value is then used. Returns false when
        /// the start point is missing or traverse fails; if the start point is missing, newte and
        /// newtn are left unchanged.
        /// </summary>
        private bool CalcNewPoint(DrawAreaControl drawArea, ref double newte, ref double newtn)
        {
            bool result = false;
            double movingBearing = bearing;
            if (GetSwitch("20.Radiation"))
            {
                radiation = true;
            }
            else if (SurveyMaths.islessthanzero(bearing)
                && App.PgmSet.GetToolSettings.TraverseRadiate)
            {
                radiation = true;
                movingBearing = Math.Abs(bearing);
            }
            MCfilept movingfpt = drawArea.mcd.GetFilePoint(clickPointNos[0]);
            if (movingfpt != null)
            {
                if (GetSwitch("30.Use.Clock.BearingFrom"))
                {
                    movingBearing = movingBearing * 30;
                }
                if (GetSwitch("10.Apply.Swing"))
                {
                    movingBearing = movingBearing + swingInput;
                }

                // The distance is narrowed to float, so only about seven significant digits reach
                // traverse.
                double movingDistance = (float)distance;

                newte = movingfpt.east;
                newtn = movingfpt.north;
                // traverse moves newte and newtn from the start coordinates by the final bearing
                // and distance.
                if (SurveyMaths.traverse(movingBearing, movingDistance, ref newte, ref newtn))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Step 1 takes a snapped point as the start and moves to the bearing field. Steps 2 and 3
        /// take a clicked line. Step 2 uses its bearing after CheckDirection; step 3 uses the
        /// distance CheckDirection returns. The value goes into the bearing or distance field at
        /// once as well as into the form. InputDataKey then holds the next step, which receives
        /// focus.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            string[] data = new string[10];
            double searchdist = 0.0;
            double brg = 0.0;
            PointD snap = drawArea.BackTrackMouseD(e.Location);
            PointI here = new PointI(e.Location);
            TrackerReset(drawArea);
            SetCurrentEditControl(1, true);
            if (CurrentStep == 1)
            {
                clickPointNos[0] = SnapGuidePoint(drawArea, here, ref snap, false);
                if (ValidOrNewPointSelected(drawArea, clickPointNos[0]))
                {
                    drawArea.LayerMng.SelectPoint(clickPointNos[0]);
                    data[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                    Start = NextStep();
                    InputDataKey = CurrentStep;
                }
                if (NoValidOrNewPointSelected(drawArea, clickPointNos[0]))
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                }
            }
            else if (CurrentStep == 2 || CurrentStep == 3)
            {
                Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                if (obj != null)
                {
                    uint from = obj.GetPointNo(0);
                    uint to = obj.GetPointNo(1);
                    CheckDirection(drawArea,snap, ref from, ref to, ref brg, ref searchdist);
                    if (CurrentStep == 2)
                    {
                        data[1] = App.PgmSet.BearingText(brg);
                        bearing = brg;
                    }
                    else if (CurrentStep == 3)
                    {
                        data[2] = App.PgmSet.DistanceTextLong(searchdist);
                        distance = searchdist;
                    }
                    Start = NextStep();
                    InputDataKey = CurrentStep;
                }
                else
                {
                    InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound");
                }
            }
            if (ValidInputForm() && InputDataKey > -1)
            {
                InputSetData(data);
                InputSetFocusToControl(InputDataKey);
            }
            ActivateInputForm(drawArea);
        }

        /// <summary>
        /// The step follows the focused form control. The start step snaps to points, the bearing
        /// and distance steps snap to lines, and grid snap is off; the swing step keeps the
        /// previous settings. The preview is rebuilt whenever there is no live current entity.
        /// </summary>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD snap = drawArea.BackTrackMouseD(e.Location);
            PointI here = new PointI(e.Location);
            CurrentStep = CurrentEditControl();
            if (CurrentStep == 1)
            {
                SnapPoint = DrawTools.SnapTypeAllowed.PointSnap;
                SnapGrid = DrawTools.SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 2)
            {
                SnapPoint = DrawTools.SnapTypeAllowed.LineSnap;
                SnapGrid = DrawTools.SnapTypeAllowed.NoSnap;
            }
            else if (CurrentStep == 3)
            {
                SnapPoint = DrawTools.SnapTypeAllowed.LineSnap;
                SnapGrid = DrawTools.SnapTypeAllowed.NoSnap;
            }
            if (CurrentEntity == null || CurrentEntity.Deleted)
            {
                TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);
            }

            SnapGuidePoint(drawArea, here, ref snap); // no update if point is not snapped.
            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// Only removes the preview entity and the guides; the base reset is not called.
        /// </summary>
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            DestroyCurrentEntity();
            TrackerClearGuideEntities(drawArea);
        }
    }
}
