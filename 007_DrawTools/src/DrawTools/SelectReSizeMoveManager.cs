/*
 * Tracks mouse-driven selection, moving and resizing of drawing entities on a DrawAreaControl. On
 * mouse down, ResizeMoveSelectedObjectSetup finds the first selected entity under the pointer and
 * chooses Move or Size mode. While dragging, ResizeMoveSelectedObjectNow moves a handle or the
 * selected entities and collects them in moveSizeObjects. On release, MoveSizeObjects commits them
 * in one undo step, writes moved points back and refreshes related entities. SelectEntity also
 * remembers up to four recently clicked points and four lines or arcs, with which end was clicked,
 * and GetSelectedEntity hands one back and empties that memory; the shared selectMode gates each
 * stage.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ControlBase.CaldeLin;

using Keys = Base.Keys;
 using JaltaRa;

namespace DrawTools
{

    /// <summary>
    /// Classe qui gère les sélections et déplacements à la souris
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SelectReSizeMoveManager

    {
        /// <summary>
        /// Current mouse stage, where None means idle. The setup and SelectEntity set it to Move or
        /// Size, CheckForNetSelection sets it to NetSelection, and Clear and FinishResize set it
        /// back to None.
        /// </summary>
        private SelectionByMouseMode selectMode = SelectionByMouseMode.None;
        // Resize, move

        private Entity resizedObject = null;
        /// <summary>
        /// Entity found under the pointer at setup, with the handle number its HitTest returned. In
        /// Size mode this handle is the one dragged, and FinishResize normalizes the entity and
        /// drops the reference.
        /// </summary>
        private int resizedObjectHandle;


        // lastSelection
        private Entity[] lastPointSelectedEntities = new Entity[4];
        /// <summary>
        /// Four-slot memories filled by SelectEntity, one for points and one for lines and arcs,
        /// and read and emptied by GetSelectedEntity. When a memory is full, its oldest entry in
        /// slot 0 is pushed out.
        /// </summary>
        private Entity[] lastArcLineSelectedEntities = new Entity[4];
        /// <summary>
        /// Per line or arc slot, true when the click was nearer the entity's point 1 than its point
        /// 0.
        /// </summary>
        private bool[] lastArcLineFlip = new bool[4];

        /// <summary>
        /// Entities touched by the current drag. An empty list marks the first drag step, and
        /// MoveSizeObjects commits the list and then empties it.
        /// </summary>
        private System.Collections.ArrayList moveSizeObjects = new System.Collections.ArrayList();

        private bool _moveByMenu;

        /// <summary>
        /// Point numbers written back during a commit, keyed by uint with a dummy true value so
        /// that each number appears once. The set is passed to UpdateRelatedEntities.
        /// </summary>
        private System.Collections.SortedList PointsUpdated = new System.Collections.SortedList();

        public String LastKey = "";

        /// <summary>
        /// Lowered here only by ResetOnMouseUp.
        /// </summary>
        public bool ResetSelections = false;


        /// <summary>
        /// mode du déplacement à la souris
        /// </summary>
        public SelectionByMouseMode SelectMode
        {
            get
            {
                return selectMode;
            }
            set
            {
                selectMode = value;
            }
        }

        /// <summary>
        /// Mouvement en cours effectué par le menu
        /// </summary>
        public bool MoveByMenu
        {
            get
            {
                return _moveByMenu;
            }
            set
            {
                _moveByMenu = value;
            }
        }


        #region Public function

        /// <summary>
        /// Returns the entity in slot ix when that slot is filled, otherwise the last filled slot,
        /// or null when all slots are empty. Every slot of that kind is emptied either way, so a
        /// second call returns null until SelectEntity refills it. Example: with slots [A, null, C,
        /// null], ix 1 gives C and ix 0 gives A.
        /// </summary>
        public Entity GetSelectedEntity(int ix, Type typeOf, ref bool flipNow)
        {
            flipNow = false;
            Entity entity = null;
            bool slotFilled = false;
            if (typeOf == typeof(DrawPoint))
            {
                
            for (int i = 0; i < lastPointSelectedEntities.Length; i++)
            {
                if (ix == i)
                {
                    if (lastPointSelectedEntities[i] != null)
                        entity = lastPointSelectedEntities[i];
                    // Once slot ix has given an entity, slotFilled stops later slots from
                    // replacing it. Earlier slots may set the entity first, but a filled ix
                    // overrides them.
                    slotFilled = lastPointSelectedEntities[i] != null;
                    lastPointSelectedEntities[i] = null;
                }
                else
                {
                    if (lastPointSelectedEntities[i] != null)
                    {
                        if (!slotFilled)
                            entity = lastPointSelectedEntities[i];
                        lastPointSelectedEntities[i] = null;
                    }
                }
            }
            }
            // Lines and arcs follow the same rule and also return the flip flag of the chosen
            // slot. For any other type the method returns null and leaves both memories untouched.
            if (typeOf == typeof(DrawLine)||typeOf==typeof(Draw2PointArc))
            {
                for (int i = 0; i < lastArcLineSelectedEntities.Length; i++)
                {
                    if (ix == i)
                    {
                        if (lastArcLineSelectedEntities[i] != null)
                        {
                            entity = lastArcLineSelectedEntities[i];
                            flipNow = lastArcLineFlip[i];
                            slotFilled = true;
                        }
                        lastArcLineSelectedEntities[i] = null;
                    }
                    else
                    {
                        if (lastArcLineSelectedEntities[i] != null)
                        {
                            if (!slotFilled)
                            {
                                entity = lastArcLineSelectedEntities[i];
                                flipNow = lastArcLineFlip[i];
                            }
                            lastArcLineSelectedEntities[i] = null;
                        }

                    }
                }
            }
            return entity;
        }
        #endregion

        #region Resize Move Object
        /// <summary>
        /// Clear
        /// </summary>
        public void Clear(EntitySelectionBag selectionObjects)
        {
            if (selectionObjects != null)
            {

                selectionObjects.Clear();
            }

            moveSizeObjects.Clear();
            selectMode = SelectionByMouseMode.None;
        
        }

        /// <summary>
        /// Empties both memories, clears every flip flag and lowers ResetSelections.
        /// </summary>
        public void ResetOnMouseUp()
        {
            for (int i = 0; i < lastPointSelectedEntities.Length; i++)
            {
                lastPointSelectedEntities[i] = null;
            }
            for (int i = 0; i < lastArcLineSelectedEntities.Length; i++)
            {
                lastArcLineSelectedEntities[i] = null;
            }
            for (int i = 0; i < lastArcLineFlip.Length; i++)
            {
                lastArcLineFlip[i] = false;
            }
            ResetSelections = false;

        }

        /// <summary>
        /// On level les informations d'entrée saisie pour un nouvel élément
        /// </summary>
        /// <param name="drawArea"></param>
        public void ResizeMoveSelectedObjectSetup( DrawAreaControl drawArea)
        {

            // With no selection nothing is grabbed and selectMode stays unchanged.
            if (drawArea.SelectionCount > 0)
            {
                MoveByMenu = drawArea.DcmMng.StartMoveMenu;

                // Shift alone, or a move started from the menu, lets locked entities be grabbed
                // and keeps the layer's other selections.
                bool allObject = drawArea.GetModifierKeys() == Keys.Shift ||
                                  MoveByMenu;
                
                Keys specialMoveKey = drawArea.GetModifierKeys();
               
                // find object under mouse pointer


                bool found = false;
                drawArea.SaveLargeJobCursor(true);
                foreach (Layer layer in drawArea.TheLayers)
                {
                    // Frozen layers are skipped. The scan stops at the first hit across all
                    // layers, taken in layer order.
                    if (!layer.LayerFrozen)
                    {
                        foreach (Entity obj in layer.GraphicEntities.Selection)
                        {
                            bool allObject2 = allObject;
                            // Locked entities are considered only when allObject is set.
                            if (allObject || !obj.Locked)
                            {
                                if (!obj.Locked)
                                    allObject2 = true;

                                int handle = obj.HitTest(drawArea.DcmMng);




                                // Inside this branch allObject or allObject2 is always true, so a
                                // hit is any positive handle, or handle 0 on a DrawText or
                                // DrawImage.
                                if (handle > 0 ||
                                    (obj.GetType() == typeof(DrawText) && ((allObject ||
                            allObject2) && handle == 0)) || (obj.GetType() == typeof(DrawImage) && ((allObject || allObject2) && handle == 0))
                            )
                                {

                                    // Because && binds tighter than ||, a DrawText moves on any
                                    // handle and a DrawImage moves only on handle 0. Points always
                                    // move, lines and arcs move on handle 3, and every other hit
                                    // resizes. Example: a DrawLine hit on handle 1 gives Size.
                                    if (obj.GetType() == typeof(DrawPoint) 
                                        ||(obj.GetType() == typeof(Draw2PointArc) && handle == 3)
                                    || (obj.GetType() == typeof(DrawLine) && handle == 3)
                                    || (obj.GetType() == typeof(DrawText)
                                    || obj.GetType() == typeof(DrawImage)
                                    && handle == 0 )
                                    )
                                        selectMode = SelectionByMouseMode.Move;

                                    else
                                        selectMode = SelectionByMouseMode.Size;

                                    resizedObject = obj;
                                    resizedObjectHandle = handle;


                                    // select the object itself
                                    if (!allObject)
                                        layer.GraphicEntities.UnSelectAll(false); 

                                    // Select object
                                    if (!obj.Selected)
                                        drawArea.LayerMng.SelectObject(obj);

                                    // SnapType is set to 4 here and reset to 0 when
                                    // MoveSizeObjects commits. In Move mode the snap handle is -1,
                                    // because no single handle is dragged.
                                    obj.SnapType = 4;
                                    if (selectMode == SelectionByMouseMode.Size)
                                        obj.SnapHandle = handle;
                                    else                                    
                                        obj.SnapHandle = -1;

                                    found = true;
                                    drawArea.ViewRefresh();
                                    // This break leaves the entity loop; the found check below
                                    // leaves the layer loop.
                                    break;
                                }
                            }
                        }
                    }
                    if (found) break;
                }
            }
        }

        /// <summary>
        /// Mouvement à la souris en cours
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="deltax"></param>
        /// <param name="deltay"></param>
        public void ResizeMoveSelectedObjectNow(DrawAreaControl drawArea,
            PointD startPoint, PointD lastPoint, double deltax, double deltay)
        {

            // Modifiers are read again at each step, so pressing or releasing Shift mid-drag
            // changes whether locked entities can move.
            bool allObject = drawArea.GetModifierKeys() == Keys.Shift ||
                                MoveByMenu;
            Keys specialMoveKey = drawArea.GetModifierKeys();


            // Move mode passes even when resizedObject is null or locked, since SelectEntity sets
            // Move without setting resizedObject.
            if (allObject || (resizedObject != null && !resizedObject.Locked)
                || selectMode == SelectionByMouseMode.Move)
            {


                if (selectMode == SelectionByMouseMode.Size)
                {

                    // The first Size step adds the entity to the list once; later steps only move
                    // the handle.
                    bool moveObjCreation = moveSizeObjects.Count == 0;

                    if (resizedObject != null
                        && (allObject || !resizedObject.Locked))
                    {
                        // lastPoint is the absolute handle position; deltax and deltay are not
                        // used in Size mode.
                        resizedObject.MoveHandleTo(lastPoint, resizedObjectHandle);
                        if (moveObjCreation)
                        {
                            moveSizeObjects.Add(resizedObject);
                        }
                        drawArea.ViewRefresh();
                    }
                }
                if (selectMode == SelectionByMouseMode.Move)
                {


                    bool moveObjCreation = moveSizeObjects.Count == 0;

                    // MoveSelectedEntities is told whether this is the first step and receives the
                    // list. The cursor changes only once the list holds something.
                    drawArea.LayerMng.MoveSelectedEntities(drawArea, moveObjCreation,
                        moveSizeObjects, deltax, deltay, allObject);
                    if (moveSizeObjects.Count > 0)
                    {
                        drawArea.SetCursor("SizeAll");
                        drawArea.ViewRefresh();
                    }
                }
            }


        }

        /// <summary>
        /// Mouvement à la souris terminé'
        /// </summary>
        /// <param name="drawArea"></param>
        public bool MoveSizeObjects(DrawAreaControl drawArea, JaltaRa.PointD pointWorld)
        {
            bool msgShown = false;


            // Commits only when a drag actually put entities in the list. A click without a drag
            // returns false and leaves all state as it was.
            if ((selectMode == SelectionByMouseMode.Move 
                || selectMode == SelectionByMouseMode.Size)
                && moveSizeObjects.Count > 0)
            {
                // All write-backs share one undo step and run while the drawing is locked. The
                // commit happens inside the using block.
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "moveSizeObject"))
                {
                    ClearPointsUpdated();
                    for (int i = 0; i < moveSizeObjects.Count; i++)
                    {
                        ((Entity)moveSizeObjects[i]).SnapType = 0;

                        
                            // Text and images update their stored data; lines and arcs in the list
                            // only get their SnapType reset here.
                            if (moveSizeObjects[i].GetType() == typeof(DrawText))
                            {
                                drawArea.MCDMng.UpdateMoveText(
                            ((Entity)moveSizeObjects[i]));
                            }
                            else
                                if (moveSizeObjects[i].GetType() == typeof(DrawImage))
                                {
                                    drawArea.MCDMng.UpdateMoveImageText(
                                ((Entity)moveSizeObjects[i]));
                                }
                                else
                                    if (moveSizeObjects[i].GetType() == typeof(DrawPoint))
                                    {

                                        DrawPoint pt =
                                            (DrawPoint)moveSizeObjects[i];
                                        uint ptNo = pt.GetPointNo(0);
                                        // The point number is recorded before the move is
                                        // validated, so refused points are still passed to
                                        // UpdateRelatedEntities.
                                        AddPointsUpdated(ptNo);
                                        JaltaRa.PointD movedPoint =
                                            new JaltaRa.PointD(pt.GetPointD(0));
                                        File_MCD.MCfilept mcptMoved =
                                            drawArea.mcd.GetFilePoint(ptNo);
                                        if (mcptMoved != null)
                                        {
                                            // A point whose position changed and which
                                            // CanPointMove rejects against the dragged set is not
                                            // written. The error box appears at most once per
                                            // commit, however many points fail.
                                            if (mcptMoved.IsPointMoving
                                                (movedPoint.X, movedPoint.Y) &&
                                                !drawArea.LayerMng.CanPointMove(ptNo, moveSizeObjects))
                                            {
                                                if (!msgShown)
                                                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString(
                        "mc.Error.PointInArc"));
                                                msgShown = true;
                                            }
                                            else
                                            {
                                                // Otherwise the point is moved in the layers and
                                                // saved with its current height, falling back to
                                                // NULLHeightWorld.
                                                drawArea.LayerMng.MovePoint(
                                                    ptNo, movedPoint);

                                                pt.SaveMCPoint(0, ptNo,movedPoint.X, movedPoint.Y,
                                                    pt.GetHeight(0, drawArea.DcmMng.PgmSet.NULLHeightWorld));
                                            }
                                        }
                                    }
                    }

                    // Related entities are refreshed from the collected point numbers before the
                    // undo step is committed.
                    drawArea.UpdateRelatedEntities(PointsUpdated);

                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
                // Emptied after the transaction so that the next drag starts with moveObjCreation
                // true.
                moveSizeObjects.Clear();
                
                ClearPointsUpdated();
                
                // update drawing and set
                drawArea.DcmMng.SetPaintMngAllowViewRefresh(true);
                // The whole drawing is redrawn once after the commit.
                drawArea.ReDrawAll();
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// End up resizing
        /// </summary>
        public void FinishResize()
        {
            // Normalize runs on the entity grabbed at setup. selectMode returns to None even when
            // nothing was grabbed.
            if (resizedObject != null)
            {
                resizedObject.Normalize();
                resizedObject = null;
            }
            SelectMode = SelectionByMouseMode.None;
        }

        /// <summary>
        /// Recherche si l'on est dans une opération de selection
        /// </summary>
        /// <param name="drawArea"></param>
        public bool CheckForNetSelection(DrawAreaControl drawArea, bool mouseDownOnly)
        {

            // Starts only from idle. With Shift held, or during a move or resize, it returns false
            // and changes nothing.
            if (selectMode == SelectionByMouseMode.None)
            {

                bool allObject =
                    (drawArea.GetModifierKeys() == Keys.Shift);

                if (!allObject)
                {
                    // With mouseDownOnly the mode stays None; otherwise NetSelection begins. The
                    // rectangle flag is lowered and true is returned in both cases.
                    if (mouseDownOnly)
                        SelectMode = SelectionByMouseMode.None;
                    else
                        SelectMode = SelectionByMouseMode.NetSelection;
                    drawArea.DrawNetRectangle = false;


                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shifts each entry one slot lower and drops slot 0. The last slot keeps its old value
        /// until the caller overwrites it. Example: [A, B, C, D] becomes [B, C, D, D].
        /// </summary>
        private void PushDownEntities(Entity[] objs)
        {
            int j = 0;
            for (int i = 1; i < objs.Length; i++)
            {
                objs[j] = objs[i];
                j++;
            }
        }
        
       
        /// <summary>
        /// Sélection d'une entité
        /// </summary>
        public bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select,
            PointD clickPoint)
        {

            if (obj == null)
                return false;

            // Any selection through here puts the manager in Move mode, whatever the entity type.
            SelectMode = SelectionByMouseMode.Move;

            if (obj.GetType() == typeof(DrawPoint))
            {
                bool done = false;
                // A new point goes into the first empty slot. If all four are full, the oldest is
                // pushed out and the point lands in slot 3.
                for (int i = 0; i < lastPointSelectedEntities.Length; i++)
                {
                    if (lastPointSelectedEntities[i] == null)
                    {
                        lastPointSelectedEntities[i] = obj;
                        done = true;
                        break;
                    }
                }
                if (!done)
                {
                    PushDownEntities(lastPointSelectedEntities);
                    lastPointSelectedEntities[lastPointSelectedEntities.Length - 1] = obj;
                }
            }

            else
                if (obj.GetType() == typeof(DrawLine) ||
                    obj.GetType() == typeof(Draw2PointArc))
                {
                    bool done = false;
                    for (int i = 0; i < lastArcLineSelectedEntities.Length; i++)
                    {
                        if (lastArcLineSelectedEntities[i] == null)
                        {
                            lastArcLineSelectedEntities[i] = obj;
                            if (clickPoint != null)
                            {
                                File_MCD.MCfilept begPoint =
                                    drawArea.mcd.GetFilePoint(obj.GetPointNo(0));
                                File_MCD.MCfilept endPoint =
                                    drawArea.mcd.GetFilePoint(obj.GetPointNo(1));
                                if (begPoint != null && endPoint != null)
                                {
                                    // The flip is true when the click is strictly nearer point 1
                                    // than point 0, and false on a tie. With no click point or a
                                    // missing file point, the slot's flag keeps its previous
                                    // value.
                                    lastArcLineFlip[i] =
                                        (clickPoint.Length(endPoint.GetPointD()) < clickPoint.Length(begPoint.GetPointD()));
                                }
                            }
                            done = true;
                            break;
                        }
                    }
                    if (!done)
                    {
                        PushDownEntities(lastArcLineSelectedEntities);
                        // The index comes from the point array's length; both arrays hold four, so
                        // this is slot 3.
                        lastArcLineSelectedEntities[lastPointSelectedEntities.Length - 1] = obj;
                    }
                }

            // The edit manager is told about the entity first; the method then returns the result
            // of SelectByMousePointer.
            drawArea.DgsMng.EditMng.SelectObject(drawArea, obj);



            return drawArea.SelectByMousePointer(obj, select);
        }

        /// <summary>
        /// Clear hashing the points that will be updated
        /// </summary>
        public void ClearPointsUpdated()
        {
            PointsUpdated.Clear();
        }

        /// <summary>
        /// Add a point updated
        /// </summary>
        public bool AddPointsUpdated( uint point)
        {
            // Returns true only for a point number not recorded yet; a duplicate is ignored and
            // gives false.
            if (!PointsUpdated.ContainsKey(point))
            {
                PointsUpdated.Add( point, true);
                return true;
            }
            return false;
        }
        #endregion
    }
}
