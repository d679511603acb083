/*
 * Runs an annotation operation on a line or arc, taken either from the existing selection or from
 * a user pick, and keeps entities that belong to a string apart from standalone ones. ToolStart
 * resets the two target fields. When a target is already selected, or IsDGS is true, it jumps
 * straight to the last step and sends Store. Otherwise OnMouseUp snaps to an arc first, then a
 * line, and advances the step until Store is sent. Store reaches NewEntity, where an
 * AnnotationManager applies the Ex operation inside one undo transaction. The 80.String.Ignore
 * switch decides whether a picked string member is held as a string target or as a plain entity.
 */
using System;

using JaltaRa;
using ControlBase.CaldeLin;
using ControlBase;
using Base;
using Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// Annotate Operation
    /// </summary>
    internal class ToolAnnotateOperation : ToolObject
    {
        /// <summary>
        /// Target that was picked as part of a string. It is set in ToolStart or OnMouseUp, cleared
        /// on restart or after a rejected selection, and highlighted again by ToolReDraw.
        /// </summary>
        private Entity modifyStringEntity;
        /// <summary>
        /// Target that was picked as a standalone line or arc, or any line or arc when
        /// 80.String.Ignore is on. Each pick fills only one of the two target fields.
        /// </summary>
        private Entity modifyEntity;

        /// <summary>
        /// DrawArea Tool for Annotate Operation.
        /// </summary>
        /// <param name="Appin">DrawTools.App.AppManager</param>
        /// <param name="data">Tool Keyword</param>
        /// <param name="type">ControlBase.FormFactory.FormCodes.Caller</param>
        public ToolAnnotateOperation(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
            AutoClose = true;
            ControlKeyInUse = true;
        }

        /// <summary>
        /// Initial Tool Parameters
        /// </summary>
        public override void Initial()
        {
            // ToolStart raises Steps to 2: step 1 waits for a pick, and reaching step 2 sends
            // Store.
            Steps = 1;
            AllowNewPoint = false;
            AddFirstMenuName("Draw.Annotate");
            SnapGrid = SnapTypeAllowed.NoSnap;
            base.Initial();
        }

        /// <summary>
        /// Tool Parameters and Data Entry Start on Menu item pick.
        /// </summary>
        /// <param name="func">unused Ex data</param>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {

            base.ToolStart(func, drawArea);

            // Switches persist across restarts, so they are added only on the first start. Their
            // full keys, numeric prefix included, are what GetSwitch and ToggleSwitch match on.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "80.String.Ignore");
                AddFormSwitch(drawArea, "90.Cancel.Tool.Annotation.Operation");
            }

            MessageDue = true;
            CurrentStep = 1;
            modifyEntity = null;
            modifyStringEntity = null;
            // Turns on text drawing in the application-wide view settings.
            App.PgmSet.GetViewSettings.DrawText = true;
            Steps = 2;
            // When IsDGS is true, string membership is ignored and no pick is awaited. Store runs
            // at once on the current selection, and the tool then cancels itself.
            if (IsDGS)
            {
                if (Switches.ContainsKey("80.String.Ignore"))
                    Switches["80.String.Ignore"] = true;
                CurrentStep = Steps;	// last step - so Checking for closest object and Op not required.
            }
            else
            {
                // Otherwise an existing selection becomes the target, routed by whether it belongs
                // to a string. This needs both a non-null entity and a positive SelectionCount.
                Entity e = drawArea.LayerMng.GetSelectedEntity();
                if (e != null && drawArea.SelectionCount > 0)
                {
                    if (drawArea.LayerMng.IsStringEntitySelected(e))
                    {
                        modifyStringEntity = e;
                    }
                    else
                    {
                        modifyEntity = e;
                    }
                    CurrentStep = Steps;	// last step - so Checking for closest object and Op not required.
                }
                // With no preselected target the user must pick, so snapping covers string
                // members, lines and arcs until the Ignore switch changes it.
                SnapPoint = SnapTypeAllowed.StringArcLineSnap;
            }
            if (CurrentStep == Steps)
            {
                // Processes the target immediately. Under IsDGS the tool is also cancelled and a
                // delayed rebuild is posted, because no further input follows.
                SendCommand(drawArea, "Store");
                if (IsDGS)
                {
                    drawArea.ToolCancel();
                    drawArea.PostCommandRebuildDelay();
                }
            }
            else
                MessageNow(drawArea, null); // restarted, ensure that the correct message is displayed
        }

        /// <summary>
        /// Redraw active tool visuals.
        /// </summary>
        /// <param name="dac">current DrawAreaControl in use</param>
        public override void ToolReDraw(DrawAreaControl dac)
        {
            // Keeps the string target highlighted: Selected is cleared and then set again through
            // SelectObject on every redraw, and a view refresh is requested.
            if (modifyStringEntity != null)
            {
                modifyStringEntity.Selected = false;
                dac.LayerMng.SelectObject(modifyStringEntity, true, true);
                dac.ViewRefreshRequired = true;
            }
            base.ToolReDraw(dac);
        }

        /// <summary>
        /// Toggle the Form Switch.
        /// </summary>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        /// <param name="data">The Form Switch TYpe</param>
        /// <returns>true if recognised</returns>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base result is kept unless one of this tool's keys matches. Matching uses
            // Contains, so the full key 90.Cancel.Tool.Annotation.Operation hits the cancel
            // branch.
            bool ret = base.ToggleSwitch(drawArea, data);
            if (data.Contains("90.Cancel"))
            {
                drawArea.PostCommandRebuild();
                drawArea.ToolCancel();
                ret = true;
            }
            else if (data.Contains("Store"))
            {
                // Store is passed to NewEntity as a two-element array with an empty second field.
                NewEntity(drawArea, new string[] { data, "" });
                ret = true;
            }
            else if (data.Contains("80.String.Ignore"))
            {
                // The snap follows the switch state after the base toggle. Off snaps to strings,
                // lines and arcs; on snaps to all lines, so string members are taken as plain
                // entities. This branch keeps the base return value.
                if (GetSwitch(data) == false)
                    SnapPoint = SnapTypeAllowed.StringArcLineSnap;
                else
                    SnapPoint = SnapTypeAllowed.AllLinesSnap;
            }
            return ret;
        }

        /// <summary>
        /// Tool Cancelled
        /// </summary>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Clears the selected-tool mark for key Menu.500.415 before the base cancel runs.
            drawArea.ToolMng.ClearSelectedToolKey("Menu.500.415");
            return base.ToolCancel(drawArea);
        }

        /// <summary>
        /// Selection Change.
        /// </summary>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        /// <param name="obj">entity</param>
        /// <param name="select">selected</param>
        /// <param name="clickPoint">selection point </param>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            // Selection changes are only relayed and never accepted here, since the method always
            // returns false. Targets come from ToolStart and OnMouseUp.
            RelayObjectSelection(drawArea, obj);
            return false;
        }

        /// <summary>
        /// Store the Data and create the Entity if valid.
        /// </summary>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        /// <param name="data">Input Data</param>
        /// <returns>true if Valid</returns>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            string msg = "";
            bool ret = false;
            bool done = false;
            int totalCount = 0;
            // Layer state is dumped at the start and the end, bracketing the whole operation.
            drawArea.LayerMng.Dump(" START ");
            // Only a Store request with valid input goes further. The manager is built from the
            // two target fields, and a Count of zero skips straight to Finish.
            if (data[0].Contains("Store") && GetInputData(drawArea, data))
            {
                AnnotationManager am = new AnnotationManager(drawArea);
                am.SetEntities(modifyStringEntity, modifyEntity, drawArea.IsDgs);
                if (am.Count > 0)
                {
                    bool got = true;

                    // The operation runs when a line or arc is selected, or when Ex is
                    // 50.Change.Annotate.Unlink and text is selected. Any other selection shows
                    // the pick prompt for the Ignore switch, clears everything, returns to step 1
                    // and sets done so that CancelOrContinue is skipped.
                    if (drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)) || drawArea.LayerMng.IsEntitySelected(typeof(Draw2PointArc)))
                    {
                        got = true;
                    }

                    else if ((Ex == "50.Change.Annotate.Unlink") && drawArea.LayerMng.IsEntitySelected(typeof(DrawText)))
                    {
                        got = true;
                    }

                    else
                    {
                        got = false;
                        if (GetSwitch("80.String.Ignore"))
                            DisplayMessage(drawArea, "mc.LineArc.Pick.Text");
                        else
                            DisplayMessage(drawArea, "mc.StringLineArc.Pick.Text");

                        drawArea.LayerMng.UnSelectAll();
                        modifyEntity = null;
                        modifyStringEntity = null;
                        CurrentStep = 1;
                        done = true;
                    }
                    if (got)
                    {

                        // The update runs under the drawing lock as one undo step named by Ex.
                        // totalCount keeps the number returned by UpdateAnnotation, which is
                        // reported below as skipped annotations.
                        using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), Ex))
                        {
                            switch (Ex)
                            {
                                default:
                                    totalCount = am.UpdateAnnotation(Ex);
                                    break;
                            }
                            UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                            ret = true;
                        }
                        if (IsDGS)
                            UndoRedoManager.ClearRecentHistory();	// Not available as operation should be completed independently
                    }
                }
                // Finish runs whenever Store was accepted, including when Count was zero or the
                // selection was rejected.
                am.Finish(IsDGS);
            }

            // Under IsDGS the tool ends, and a rejected selection stays on step 1. Otherwise
            // CancelOrContinue either clears the selection or both targets are registered as
            // post-back entity ids with the guide manager.
            if (IsDGS || done)
            {
                if (IsDGS)
                    drawArea.ToolCancel();
            }
            else if (CancelOrContinue(drawArea, true, msg))
            {
                drawArea.UnSelectAll();
            }
            else
            {
                drawArea.GuideMng.AddPostBackEntityId(modifyStringEntity);
                drawArea.GuideMng.AddPostBackEntityId(modifyEntity);
            }
            // A positive count is inserted into the skipped-annotation resource text; for example,
            // 3 replaces {0} with "3". Nothing is shown when drawArea.IsDgs is true.
            if (totalCount > 0)
            {
                if (!drawArea.IsDgs)
                {
                    string paramMsg = ResourcesBase.PDN_Resources.GetString("mc.Error.Annotation.Skipped.Text");
                    string outMsg = String.Format(paramMsg, totalCount.ToString());
                    DisplayMessage(drawArea, outMsg);
                }
            }
            drawArea.LayerMng.Dump(" END");
            return ret;
        }

        /// <summary>
        /// Handler for the MouseUp event.
        /// <para>-Finalise Point position on never an end point</para>
        /// </summary>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        /// <param name="e">current MouseEventArgs</param>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Updates the tracked position from the release point before the snap calls.
            drawArea.BackTrackMouseD(e.Location, false, true);
            drawArea.BackTrackMouse(e.Location, false, true);
            // Arcs are tried before lines, so when both are near, the arc is taken. A hit that
            // belongs to a string becomes the string target only while Ignore is off. Every hit
            // advances CurrentStep.
            if (SnapPoint == SnapTypeAllowed.StringSnap ||
                    SnapPoint == SnapTypeAllowed.StringArcLineSnap ||
                    SnapPoint == SnapTypeAllowed.AllLinesSnap)
            {
                Entity seagment = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));

                if (seagment != null)
                {
                    if (drawArea.LayerMng.IsStringEntitySelected(seagment) == true &&
                            GetSwitch("80.String.Ignore") == false)
                    {
                        modifyStringEntity = seagment;
                    }
                    else
                    {
                        modifyEntity = seagment;
                    }
                    CurrentStep++;
                }
                else
                {
                    seagment = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (seagment != null)
                    {
                        if (drawArea.LayerMng.IsStringEntitySelected(seagment) == true &&
                                GetSwitch("80.String.Ignore") == false)
                        {
                            modifyStringEntity = seagment;
                        }
                        else
                        {
                            modifyEntity = seagment;
                        }
                        CurrentStep++;
                    }
                }

            }
            // With Steps at 2, one successful pick from step 1 reaches the last step and sends
            // Store. A miss leaves the step unchanged and flags the prompt to be shown again.
            if (CurrentStep == Steps)
            {
                SendCommand(drawArea, "Store");
            }
            else
            {
                MessageDue = true;
            }
        }

        /// <summary>
        /// Mouse Move.
        /// </summary>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        /// <param name="e">current MouseEventArgs</param>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // Grid snap is forced off on every move. Guide-point snapping runs on steps 1 and 2,
            // and the tip shows MessageNow's text at the tracked point.
            SetCursor(drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap;
            PointD track = drawArea.BackTrackMouseD(e.Location);
            PointI screenPt = new PointI(e.Location);
            if (CurrentStep == 1 || CurrentStep == 2)
            {
                SnapGuidePoint(drawArea, null, 0, screenPt, ref track);
            }
            string partialMsg = MessageNow(drawArea);
            DisplayTip(drawArea, partialMsg, track);
            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// Update Message as required.
        /// </summary>
        /// <param name="drawArea">current DrawAreaControl in use</param>
        public override string MessageNow(DrawAreaControl drawArea, string func = null)
        {
            // Returns the pick prompt, chosen by the Ignore switch, when a message is due or at
            // step 1, and an empty string otherwise. MessageDue is reset on every call.
            bool ret = false;
            string message = "";
            if (MessageDue || CurrentStep == 1)
            {
                ret = true;
            }
            if (ret && String.IsNullOrEmpty(message))
            {
                if (GetSwitch("80.String.Ignore"))
                    message = ResourcesBase.PDN_Resources.GetString("mc.LineArc.Pick.Text");
                else
                    message = ResourcesBase.PDN_Resources.GetString("mc.StringLineArc.Pick.Text");
            }
            MessageDue = false;
            return message;
        }
    }
}
