/*
 * Moves drawing entities to the layer picked in the input form's "Layer" list. It either moves
 * every selected point or text/image entity inside a range selection, or moves the single entity
 * found from the entered point numbers. Point picking, the radio-driven entity type and input
 * parsing come from ToolSelectObject; this class adds only the layer lookup and the move. Each
 * move runs inside an undo transaction opened with StartAndLock and closed with CommitAndUnlock.
 * The drawing is redrawn and the form refreshed only when the result is true.
 */
using Base;
using ControlBase;
using ControlBase.CaldeLin;
using JaltaRa;
using File_MCD;
namespace DrawTools
{
    class ToolChangeLayer : ToolSelectObject
    {
        /// <summary>
        /// The base constructor does not store data or type, so they are kept here; ToolType later
        /// decides which form ToolStart asks the factory to build.
        /// </summary>
        public ToolChangeLayer(App.AppManager Appin, string data, int type) : base(Appin, data, type)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            // Three steps cover the up to three point numbers the shared picking logic collects
            // for an arc.
            Steps = 3;
            AddFirstMenuName("Change.Layer");
            AllowObjectSelectionMenu = true;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // The form is created only when no valid one exists, so later starts of the same tool
            // reuse it.
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();
            base.ToolSetFocus(drawArea);
        }

        /// <summary>
        /// Acts only on the "Change" command and only after GetInputData accepts the form. In range
        /// mode the result is true whenever the range selection is non-empty, even if no entity
        /// qualified. In single mode it is true only when CurrentEntity lies on a layer other than
        /// the chosen one.
        /// </summary>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool bits = false;
            string[] outdata = new string[10];
            // Stays -1 when no layer is chosen; every move below also requires let to be non-null,
            // so -1 is never passed on.
            int newLayerIX = -1;
            if (data[0] == "Change")
            {
                if (GetInputData(drawArea, data))
                {
                    ListEntityBase let = null;
                    var leto = InputForm.GetListEntity("Layer");
                    if (leto != null)
                    {
                        let = (ListEntityBase)leto;
                    }
                    if (let != null)
                    {
                        newLayerIX = drawArea.LayerIndex(let.Key);
                    }
                    // GetInputData leaves clickPointNos[0] at 0 when a point-selection list is
                    // used, so the list takes precedence. Without a chosen layer, control falls to
                    // the single-entity branch, which then changes nothing.
                    if (clickPointNos[0] == 0 && let != null && pointSelection != null)
                    {
                        // flags[TEXTIX] makes the range selection pick text and images instead of
                        // points; the loop below still re-checks each entity's type and Selected
                        // state.
                        if (drawArea.CreateRangeSelection(pointSelection, flags[TEXTIX]) > 0)
                        {
                            bits = true;

                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Change.Layer"))
                            {
                                foreach (Layer cl in drawArea.TheLayers)
                                {
                                    if (!cl.Deleted)
                                    {
                                        foreach (Entity e in cl.Items)
                                        {
                                            bool chramt = false;
                                            if (!e.Deleted)
                                            {
                                                // Only the point and text types are handled in range
                                                // mode; with line or arc chosen nothing is marked
                                                // and the transaction commits with no change.
                                                if (flags[POINTIX])
                                                {
                                                    if (e.GetType() == typeof(DrawPoint))
                                                    {
                                                        if (e.Selected)
                                                        {
                                                            chramt = true;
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
                                                            chramt = true;
                                                        }
                                                    }
                                                }
                                                // Entities already on the target layer are skipped.
                                                // Entities on an internal layer go through
                                                // ChangeInternalLayer, all others through the MCD
                                                // manager's ChangeLayer.
                                                if (chramt && e.LayerID != let.Key)
                                                {
                                                    if (drawArea.LayerMng.GetLayerByID(e.LayerID).LayerInternal)
                                                    {
                                                        drawArea.ChangeInternalLayer(e, newLayerIX, true);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        drawArea.MCDMng.ChangeLayer(drawArea.LayerMng, e, newLayerIX, true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                            }
                        }
                    }
                    else if (LoadPointDetails(drawArea, clickPointNos[0], clickPointNos[1], clickPointNos[2], outdata))
                    {
                        // CurrentEntity was set by LoadPointDetails from the point numbers; only a
                        // different target layer counts as a change.
                        if (ValidInputForm())
                        {
                            if (CurrentEntity != null)
                            {
                                if (let != null && CurrentEntity.LayerID != let.Key)
                                {
                                    bits = true;
                                }
                            }
                        }
                        if (bits)
                        {
                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Change.Layer"))
                            {
                                if (drawArea.LayerMng.GetLayerByID(CurrentEntity.LayerID).LayerInternal)
                                {
                                    drawArea.ChangeInternalLayer(CurrentEntity, newLayerIX, true);
                                }
                                else
                                {
                                    drawArea.MCDMng.ChangeLayer(drawArea.LayerMng, CurrentEntity, newLayerIX, true);
                                }
                                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                            }

                        }
                    }
                    // In single mode outdata echoes the point numbers LoadPointDetails wrote; in
                    // range mode it is all null. Focus then returns to control 1 for the next
                    // pick.
                    if (bits)
                    {
                        drawArea.ReDrawAll();
                        InputSetData(outdata);
                        InputSetStoreComplete(true);
                        InputSetFocusToControl(1);
                    }
                }
            }
            return bits;
        }
    } // end only class  
} // end namespaces 
