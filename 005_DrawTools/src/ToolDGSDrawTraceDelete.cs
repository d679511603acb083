using System;
using System.Collections.Generic;
using System.Linq;
using BaseDrawingEventArgs = Base.Drawing.MouseEventArgs;
using jaltaraPointD = JaltaRa.PointD;
using jaltaraPointI = JaltaRa.PointI;
using jaltaraPointW = JaltaRa.PointW;

namespace DrawTools
{
    /// <summary>
    /// ToolDGSDrawTraceDelete
    /// </summary>
    internal class ToolDGSDrawTraceDelete : ToolObject
    {
        #region Constructors

        /// <summary>
        /// ToolDGSDrawTraceDelete constructor.
        /// </summary>
        /// <param name="Appin"></param>
        /// <param name="data"></param>
        /// <param name="type"></param>
        public ToolDGSDrawTraceDelete(App.AppManager Appin, string data, int type) : base(Appin)
        {
            // these are for all construct.
            this.Ex = data;
            this.ToolType = type;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initial()
        /// </summary>
        public override void Initial()
        {
            // set Number of Windows
            this.Steps = 1;
            // set First Menu name
            this.AddFirstMenuName("Trace.Delete");
            // Set Defaults
            this.SnapPoint = SnapTypeAllowed.PointArcLineSnap;
            this.SnapGrid = SnapTypeAllowed.NoSnap;
            // always call Base Class Initial() at the end.
            base.Initial();
        }

        /// <summary>
        /// ToolStart
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Tool Start
            base.ToolStart(func, drawArea);

            // Turn off New Points while creating Lines and Arcs
            this.AllowNewPoint = false;

            this.CurrentStep = 1;

            /**************************************************/
            bool toolCanceled = false;

            // See if there are selected points and lines
            if (drawArea.LayerMng.SelectionCountStatic >= 1)
            {
                // deleete selection
                drawArea.DeleteSelection();

                // Set up PostCommand for Cancel Tool
                drawArea.PostCommand("Tool.Close", 100);

                // cancel tool right away
                ToolCancel(drawArea);

                // Do not reset the Overlay Tool
                drawArea.ToolCancel(true);

                // make sure everything is unselected
                drawArea.UnSelectAll();

                // Schedule Reset of all Consoles.
                drawArea.PostCommandReDrawAllConsole(200);

                // Set for tool quit
                toolCanceled = true;
            }

            // See if there is a last object that was selected
            // We need this for DGS Description points especially.
            else if (drawArea.LastSelectedObject != null)
            {
                // Assume the tool will close; the point check below clears this when the last
                // selected point is still in use.
                toolCanceled = true;
                // Only point index 0 is checked, so for a point entity this is its own point
                // number.
                uint pointNo0 = drawArea.LastSelectedObject.GetPointNo(0);

                // Note: a description point location must be copied to another 
                // point number for this to work.
                if (drawArea.LastSelectedObject.GetType() == typeof(DrawPoint))
                {
                    // check the points which are used by other entities
                    var dic = drawArea.LayerMng.GetPointNosUsedByOtherEntities();

                    // check to see if the point is used by other entities.
                    foreach (uint pn in dic.Keys)
                    {
                        // A point that another entity still uses stays, and the tool then waits
                        // for a click instead of deleting.
                        if (pointNo0 == pn)
                        {
                            toolCanceled = false;
                            break;
                        }
                    }
                }

                // if the point is not used by others, then do it.
                if (toolCanceled == true)
                {
                    // mark the point as deleted
                    drawArea.LastSelectedObject.Deleted = true;

                    // delete selected points by LastSelectedObject.Deleted
                    drawArea.DeleteSelection(true);

                    // Set up PostCommand for Cancel Tool
                    drawArea.PostCommand("Tool.Close", 100);

                    // cancel tool right away
                    ToolCancel(drawArea);

                    // Do not reset the Overlay Tool
                    drawArea.ToolCancel(true);

                    // make sure everything is unselected
                    drawArea.UnSelectAll();

                    // Schedule Reset of all Consoles.
                    drawArea.PostCommandReDrawAllConsole(200);
                }
            }

            // proceed with the selection of a line object.
            if (toolCanceled == false)
            {
                // make sure everything is unselected
                drawArea.UnSelectAll();

                // SetDGSMouseTemporaryUse
                drawArea.SetDGSMouseTemporaryUse(true);
            }
        }

        /// <summary>
        /// ToolCancel
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // SetDGSMouseTemporaryUse
            drawArea.SetDGSMouseTemporaryUse(false);

            return base.ToolCancel(drawArea);
        }

        /// <summary>
        /// ToolCancel
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // SetDGSMouseTemporaryUse
            drawArea.SetDGSMouseTemporaryUse(false);

            return base.ToolCancel(drawArea, func);
        }

        /// <summary>
        /// NewEntity
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // Returns true only when an entity was actually deleted; every other path shows the
            // "not found" balloon.
            bool bl = false;
            bool toBuildConsole = false;

            if (data[0].Contains("Delete") == true)
            {
                // A deletion needs either a snapped entity or a clicked point number to look one
                // up; point number 0 means none was clicked.
                if ((this.CurrentEntity != null || this.clickPointNos[0] != 0))
                {
                    if (this.CurrentEntity == null)
                    {
                        // This uses the clickPointNo 0 to locate the entity.
                        this.CurrentEntity = drawArea.LayerMng.FindEntity(this.clickPointNos[0]);
                    }

                    if (this.CurrentEntity != null)
                    {
                        // All deletions in the chain below form one undo step named
                        // "Erase.Object", so one undo restores every connected line.
                        using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(),
                            "Erase.Object"))
                        {
                            uint[] pnos = null;
                            List<uint> allPnos = new List<uint>();

                            // Lines are deleted in a chain: after each removal the next line
                            // sharing one of its points is found, until none is left.
                            do
                            {
                                this.CurrentEntity.Deleted = true;
                                // These point numbers are read before removal, because the next
                                // connected line and the string cleanup both need them.
                                pnos = this.CurrentEntity.GetAllPointNos();
                                allPnos.AddRange(pnos);

                                // Call one RemoveAllPoints and RemoveDeletedEntities here.
                                if (drawArea.IsDGSMeltaDexOnly == true)
                                {
                                    // In meltadex mode the entity's points are removed too, and its
                                    // string layer is exploded so it can be rebuilt from the
                                    // remaining points.
                                    drawArea.LayerMng.RemoveAllPoints(pnos, true);
                                    drawArea.RemoveDeletedEntities();
                                    drawArea.LayerMng.ExplodeStringLayer(this.CurrentEntity.LayerID);
                                }
                                else
                                {
                                    drawArea.RemoveDeletedEntities();
                                }

                                // The type is read from the entity just marked deleted; only a
                                // line continues the chain, any other type stops after one pass.
                                if (this.CurrentEntity.GetType() == typeof(DrawLine))
                                {
                                    // This is a line, find the connecting line and delete that too.
                                    this.CurrentEntity = drawArea.LayerMng.FindEitherEntity(pnos, typeof(DrawLine));
                                }
                                else
                                {
                                    // This is an arc, we don't need to delete another arc.
                                    this.CurrentEntity = null;
                                }
                            }
                            while (this.CurrentEntity != null);
                            pnos = allPnos.Distinct().ToArray();

                            // Delete the duplicates in the string layers for each of the points.
                            foreach (uint pno in pnos)
                            {
                                // pnos holds the points of every entity in the chain, so
                                // string duplicates are cleaned for all of them.
                                drawArea.LayerMng.DeleteDuplicateStringLayers(pno);
                            }

                            // The strings are recreated from the removed points and the clicked
                            // point numbers, so the nav areas return around the gap.
                            if (drawArea.IsDGSMeltaDexOnly == true)
                            {
                                // This should recreate the NAV areas back to where they were.
                                drawArea.LayerMng.CreateStringAutomatically(drawArea, pnos, CopyClickPointNumbers());
                            }

                            // Set before the commit, so the caller is told of success even if the
                            // commit itself throws.
                            toBuildConsole = true;
                            ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }

                        // Schedule rebuild and reDrawALl command
                        drawArea.PostCommandRebuildDelay();
                        drawArea.PostCommandReDrawAllConsoleDelay();
                    }
                }
            }

            // Schedule forced complete rebuild.
            if (toBuildConsole == true)
            {
                bl = true;
            }
            else
            {
                drawArea.Owner.ShowBalloon("mc.Error.Line.Not.Found");
            }

            return bl;
        }

        /// <summary>
        /// OnMouseUp
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, BaseDrawingEventArgs e)
        {
            // Locked entities can only be snapped in the DGS Valronia build.
            SnapCriteria snapCriteria = new SnapCriteria();
            if (this.App.IsDGSValronia == true)
            {
                snapCriteria.AllowLocked = true;
            }

            drawArea.BackTrackOnMouseUpD(e.Location);
            drawArea.BackTrackOnMouseUp(e.Location);

            // All click state is cleared first, so a click that finds nothing never deletes the
            // entity from the previous click.
            this.InputDataKey = -1;
            this.clickPointNos[0] = 0;
            this.CurrentEntity = null;

            // Snap only to a line entity.
            if (this.BreakCurrentAction == false)
            {
                // Make sure the selected point is valid.
                if (this.IsPointValidSelection(drawArea, this.clickPointNos[0]) == false)
                {
                    // clickPointNos[0] was set to 0 just above, so this validity check always runs
                    // on point number 0.
                    this.clickPointNos[0] = 0;
                }

                // First check for a point.
                this.CurrentEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawPoint),
                    snapCriteria);
                // A point used for stringing or a locked point is refused here, and the search
                // falls through to lines and arcs.
                if (this.CurrentEntity != null)
                {
                    // See if this point is valid, we don't want to remove points used for stringing etc
                    // and we don't want to allow locked points to be deleted.
                    if (this.IsPointValidSelection(drawArea, this.CurrentEntity.GetPointNo(0)) == false)
                    {
                        this.CurrentEntity = null;
                    }
                }

                // Try againG Check if we got a line entity if not check DGS Logic."
                if (this.CurrentEntity == null)
                {
                    // When no point was taken, look for any line or arc under the cursor.
                    this.CurrentEntity = drawArea.LayerMng.SnapToAndSelectLineOrArcEntity(false);
                }
                else if (this.CurrentEntity is DrawPoint)
                {
                    // This is a point, we need to see if there is a line or arc on the point.
                    // Save the point we found.
                    long id = this.CurrentEntity.ID;
                    // Get the pointnos and try for a line or arc
                    uint[] pnos = this.CurrentEntity.GetAllPointNos();
                    // A line or arc on the snapped point wins over the point itself, so clicking
                    // the end of a line deletes the line.
                    this.CurrentEntity = drawArea.LayerMng.SnapToAndSelectLineOrArcEntity();
                    if (this.CurrentEntity != null)
                    {
                        // This entity found has to contain our point
                        bool bFound = false;
                        foreach (uint pno in pnos)
                        {
                            if (this.CurrentEntity.ContainsPoint(pno) == true)
                            {
                                bFound = true;
                                break;
                            }
                        }

                        // The line or arc found must pass through the clicked point; otherwise it
                        // was only nearby and the point is kept.
                        if (bFound == false)
                        {
                            this.CurrentEntity = null;
                        }
                    }

                    if (this.CurrentEntity == null)
                    {
                        // Fall back to the point that was snapped, looked up again by its saved
                        // ID.
                        this.CurrentEntity = drawArea.LayerMng.GetEntityByID(id);
                    }
                }

                // if we didn't find a points, check in DGS Logic."
                if (this.CurrentEntity == null)
                {
                    // Text and then images are tried only when no point, line or arc was found, so
                    // geometry takes priority.
                    this.CurrentEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawText),
                        snapCriteria);
                }

                // if we didn't find a points, check in DGS Logic."
                if (this.CurrentEntity == null)
                {
                    this.CurrentEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawImage),
                        snapCriteria);
                }

                if (this.CurrentEntity != null)
                {
                    // A positive key is what makes the click delete below.
                    this.InputDataKey = 1;
                }

                // make sure this entity is not on the console as well.
                if (this.CurrentEntity != null && drawArea.LayerMng.IsConsoleLayer(this.CurrentEntity.LayerID) == true)
                {
                    // found entity is on the console
                    this.InputDataKey = 0;
                    // Entities on the console layer are prompt graphics and must never be deleted.
                    this.CurrentEntity = null;
                }
            }

            if (this.InputDataKey > 0)
            {
                // Delete the line, arc, or point snapped to.
                string[] arr = new string[1];
                arr[0] = "Delete";
                // The delete runs straight from the mouse-up, with no confirmation step.
                this.NewEntity(drawArea, arr);
            }
        }

        /// <summary>
        /// OnMouseMove
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="e"></param>
        public override void OnMouseMove(DrawAreaControl drawArea, BaseDrawingEventArgs e)
        {
            // Transform Screen pixel to World point
            jaltaraPointD clickPoint = drawArea.BackTrackMouseD(e.Location, true, !e.IsMouseDown);
            jaltaraPointI ptI = drawArea.BackTrackMouse(e.Location, true, !e.IsMouseDown);

            // The step is refreshed even when the button is up, so the step follows the console's
            // current edit control.
            CurrentStep = CurrentEditControl();

            // Do nothing if we are in the middle of erasing or cutting nav.
            if (e.IsMouseDown == false)
            {
                // Hover moves end here; guide snapping and base handling run only while the button
                // is down.
                return;
            }

            /**************************************************/
            // Snap to Guide Points first
            SnapGuidePoint(drawArea, ptI, ref clickPoint);
            /**************************************************/

            base.OnMouseMove(drawArea, e);
        }

        #endregion
    }
}
