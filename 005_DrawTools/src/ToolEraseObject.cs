/*
 * Deletes entities chosen either through a range-selection list or through point numbers typed or
 * clicked in the form. It reuses ToolSelectObject for the entity-type radios, input parsing and
 * picking. Entities are first flagged Deleted, then removed by RemoveDeletedEntities inside a
 * single undo transaction, so a whole range erase is one undo step. Points for which
 * CanPointDelete returns false, and lines or arcs on an internal layer, are refused with a message
 * shown at most once per call.
 */
using Base;
using ControlBase;
using ControlBase.CaldeLin;
using File_MCD;
using System;

namespace DrawTools
{
    class ToolEraseObject : ToolSelectObject
    {
        /// <summary>
        /// The base constructor does not store data or type, so they are kept here for the form
        /// factory and later checks.
        /// </summary>
        public ToolEraseObject(App.AppManager Appin, string data, int type) : base(Appin, data, type)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            // base.Initial runs first here, so the step count, menu name and snap settings
            // assigned after it take precedence over anything the base sets.
            base.Initial();

            Steps = 3;

            AddFirstMenuName("Erase.Object"); 

            // Only point snapping is active at start; OnMouseMove in ToolSelectObject changes the
            // snap modes per entity type and step.
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();

            base.ToolSetFocus(drawArea);
        }

        /// <summary>
        /// Maps the focused form control to the pick step, clamping it to the steps that fit the
        /// chosen type. For example, with line chosen and focus on control 3 the step becomes 1.
        /// With arc chosen and focus on control 3 while point 1 or 2 is still 0, the step also
        /// falls back to 1, so points are picked in order. LastCurrentStep keeps the unclamped
        /// value.
        /// </summary>
        public override void FocusInput(DrawAreaControl drawArea, string data)
        {
            LastCurrentStep = CurrentStep = CommonSettings.CStools.ToInt(data);
            if (flags[POINTIX])
            {
                CurrentStep = 1;
            }
            else if (flags[LINEIX])
            {
                if (CurrentStep > 2)
                {
                    CurrentStep = 1;
                }
            }
            else if (flags[ARCIX])
            {
                if (CurrentStep == 3)
                {
                    if (clickPointNos[0] == 0 || clickPointNos[1] == 0)
                    {
                        CurrentStep = 1;
                    }
                }
            }
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool bits = false;
            string[] outdata = new string[10];
            int cnt = 0;
            // Cleared after the first refusal message, so a range holding many undeletable points
            // shows the message only once.
            bool hasfound = true;
            if (data[0] == "Erase")
            {
                // These fields come from the previous InputChanged or OnMouseUp call, because
                // GetInputData runs only in the else branch below.
                if (clickPointNos[0] == 0 && pointSelection != null)
                {
                    if (drawArea.CreateRangeSelection(pointSelection, flags[TEXTIX]) > 0)
                    {
                        // bits is set as soon as the range is non-empty. The cnt > 0 check below
                        // still prevents an empty transaction when nothing qualified, for example
                        // with line or arc chosen.
                        bits = true;
                        foreach (Layer cl in drawArea.TheLayers)
                        {
                            if (!cl.Deleted)
                            {
                                foreach (Entity e in cl.Items)
                                {
                                    if (!e.Deleted)
                                    {
                                        if (flags[POINTIX])
                                        {
                                            if (e.GetType() == typeof(DrawPoint))
                                            {
                                                if (e.Selected)
                                                {
                                                    // A refused point stays in the drawing and the loop
                                                    // moves on to the next entity.
                                                    if (!drawArea.LayerMng.CanPointDelete(e.GetPointNo(0)))
                                                    {
                                                        if (hasfound)
                                                        {
                                                            DisplayMessage(drawArea, "mc.Error.PointInArcLine");
                                                            hasfound = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        cnt++;
                                                        bits = e.Deleted = true;
                                                    }
                                                }
                                            }
                                        }
                                        else if (flags[TEXTIX])
                                        {
                                            if (e.GetType() == typeof(DrawText) ||
                                            e.GetType() == typeof(DrawImage))
                                            {
                                                if (e.Selected)
                                                {
                                                    cnt++;
                                                    bits = e.Deleted = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }

                }
                else if (GetInputData(drawArea, data))
                {
                    // LoadPointDetails resolves the entered numbers into CurrentEntity for the
                    // chosen type. For text it returns true without a lookup, relying on an entity
                    // already picked by the mouse, which the null check then verifies.
                    if (LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], clickPointNos[2], outdata))
                    {
                        if (CurrentEntity != null)
                        {
                            bits = true;
                            if (flags[POINTIX])
                            {
                                // A refused point clears CurrentEntity and bits, so nothing is
                                // committed.
                                if (!drawArea.LayerMng.CanPointDelete(clickPointNos[0]))
                                {
                                    if (hasfound)
                                    {
                                        DisplayMessage(drawArea, "mc.Error.PointInArcLine");
                                        hasfound = false;
                                    }
                                    CurrentEntity = null;
                                    bits = false;
                                }
                                else
                                {
                                    CurrentEntity.Deleted = true;
                                    cnt++;
                                }
                            }
                            else
                            {
                                // Only lines and arcs on an internal layer are refused, each with
                                // its own message; other types there, or entities whose layer is
                                // not found, are erased.
                                if (CurrentEntity != null)
                                {
                                    Layer chkOne = drawArea.LayerMng.GetLayerByID(CurrentEntity.LayerID);
                                    if (chkOne != null && chkOne.LayerInternal)
                                    {
                                        if (CurrentEntity.GetType() == typeof(Draw2PointArc) ||
                                            CurrentEntity.GetType() == typeof(DrawLine))
                                        {
                                            if (hasfound)
                                            {
                                                if (CurrentEntity.GetType() == typeof(Draw2PointArc))
                                                {
                                                    DisplayMessage(drawArea, "mc.Error.PointInArcString");
                                                }
                                                else if (CurrentEntity.GetType() == typeof(DrawLine))
                                                {
                                                    DisplayMessage(drawArea, "mc.Error.PointInLineString");
                                                }
                                                hasfound = false;
                                            }
                                            CurrentEntity = null;
                                            bits = false;
                                        }
                                    }
                                }
                                if (bits)
                                {
                                    cnt++;
                                    CurrentEntity.Deleted = true;
                                }
                            }
                        }
                    }
                }
                // Only the removal runs inside the undo transaction, since the Deleted flags were
                // set above. The form is refreshed and focus returned to control 1 only when
                // something was removed.
                if (bits && cnt > 0)
                {
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Erase.Object"))
                    {
                        drawArea.RemoveDeletedEntities();
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    drawArea.ReDrawAll();

                    if (ValidInputForm())
                    {
                        InputSetData(outdata);
                        InputSetStoreComplete(true);
                        InputSetFocusToControl(1);
                    }
                }
            }
            return bits;
        }
    } // end class
}
