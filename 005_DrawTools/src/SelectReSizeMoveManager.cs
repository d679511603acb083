/*
 * Tracks one drag gesture on the draw area. On mouse down, SelectEntity or
 * ResizeMoveSelectedObjectSetup picks Move or Size mode. ResizeMoveSelectedObjectNow applies each
 * drag step and collects the moved entities in moveSizeObjects, and MoveSizeObjects commits them
 * under one undo step. FinishResize and Clear return the mode to None. Two four-slot buffers
 * remember recently clicked points and lines/arcs, with a flip flag per line/arc slot, and are
 * emptied by GetSelectedEntity and ResetOnMouseUp.
 */
using System;
using System.Collections;
using ControlBase;
using ControlManager;
using JaltaRa;
using ControlBase.CaldeLin;
using File_MCD;
using Base;
using Base.Drawing;
using Base.Images;
using File_MCD.Files;
using File_MCD.MC_Constants;
using Microsoft.SqlServer.Server;
using ResourcesBase;
using CommonSettings;

namespace DrawTools
{
    public class SelectReSizeMoveManager
	{
		/// <summary>
		/// Gesture mode; MoveSizeObjects acts only in Move or Size, and CheckForNetSelection only
		/// in None.
		/// </summary>
		private SelectionByMouseMode selectMode = SelectionByMouseMode.None;
		private Entity resizedObject = null;
		/// <summary>
		/// Recently clicked points, oldest first; once all four slots are full, SelectEntity drops
		/// slot 0 and puts the newest in the last slot.
		/// </summary>
		private Entity[] lastPointSelectedEntities = new Entity[4];
		private Entity[] lastArcLineSelectedEntities = new Entity[4];
		/// <summary>
		/// Per-slot flag for the line/arc buffer: true when the click was nearer the entity's
		/// second point than its first.
		/// </summary>
		private bool[] lastArcLineFlip = new bool[4];
		private int resizedObjectHandle = 0;
		private bool _moveByMenu = false;

		/// <summary>
		/// Entities changed in the current drag; collected on the first drag step only, emptied by
		/// MoveSizeObjects or Clear.
		/// </summary>
		private ArrayList moveSizeObjects = new ArrayList();
		public bool ResetSelections = false;
		/// <summary>
		/// Used as a set: keys are point numbers, values are always true.
		/// </summary>
		private SortedList PointsUpdated = new SortedList();

		public string LastKey = string.Empty;

		public SelectionByMouseMode SelectMode { get => selectMode; set => selectMode = value; }
		public bool MoveByMenu { get => _moveByMenu; set => _moveByMenu = value; }

		/// <summary>
		/// Walks all four slots of the buffer for the given type and empties every one. Each
		/// non-null slot overwrites the result, so the filled slot with the highest index wins
		/// whatever ix is; e.g. [A, B, null, null] returns B and leaves the buffer empty. For lines
		/// and arcs, flipNow comes from that same slot. Any other type returns null with flipNow
		/// false.
		/// </summary>
		public Entity GetSelectedEntity(int ix, System.Type typeOf, ref bool flipNow)
        {
			flipNow = false;
			Entity foundObject = null;
			if (typeOf == typeof(DrawPoint))
			{
				for (int x = 0; x < lastPointSelectedEntities.Length; x++)
				{
					if (ix == x)
					{
						if (lastPointSelectedEntities[x] != null)
							foundObject = lastPointSelectedEntities[x];
						lastPointSelectedEntities[x] = null;
                    }
					else
                    {
						if(lastPointSelectedEntities[x] != null)
						{
							foundObject = lastPointSelectedEntities[x];
							lastPointSelectedEntities[x] = null;
                        }
                    }
				}
			}
			else if(typeOf == typeof(DrawLine) || typeOf == typeof(Draw2PointArc))
            {
				for (int x = 0; x < lastArcLineSelectedEntities.Length; x++)
				{
					if (ix == x)
					{
						if (lastArcLineSelectedEntities[x] != null)
						{
							foundObject = lastArcLineSelectedEntities[x];
							flipNow = lastArcLineFlip[x];
						}
						lastArcLineSelectedEntities[x] = null;
					}
					else
					{
						if (lastArcLineSelectedEntities[x] != null)
						{
							foundObject = lastArcLineSelectedEntities[x];
							flipNow = lastArcLineFlip[x];
							lastArcLineSelectedEntities[x] = null;
						}
					}
				}
			}
			return foundObject;
        }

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
		/// Entries in both buffers last only until this runs on mouse release.
		/// </summary>
		public void ResetOnMouseUp()
        {
			for (int x = 0; x < lastPointSelectedEntities.Length; x++)
			{
				lastPointSelectedEntities[x] = null;
			}
			for (int x = 0; x < lastArcLineSelectedEntities.Length; x++)
			{
				lastArcLineSelectedEntities[x] = null;
			}
			for (int x = 0; x < lastArcLineFlip.Length; x++)
			{
				lastArcLineFlip[x] = false;
			}
			ResetSelections = false;
		}

		/// <summary>
		/// Control, or a move started from the menu, also admits locked entities and keeps the
		/// other selections. Frozen layers are skipped. The first selected entity whose hit test
		/// gives a handle above 0, or a text or image hit at handle 0, becomes the target, and the
		/// search stops there.
		/// </summary>
		public void ResizeMoveSelectedObjectSetup(DrawAreaControl drawArea)
		{
			if (drawArea.SelectionCount > 0)
			{
				bool ctrl = false;
				MoveByMenu = drawArea.DcmMng.StartMoveMenu;
				ctrl = drawArea.GetModifierKeys() == Keys.Control || MoveByMenu;
				drawArea.GetModifierKeys();
				bool ResizeDone = false;
				drawArea.SaveLargeJobCursor(true);
				foreach (Layer layer in drawArea.TheLayers)
				{
					if(!layer.LayerFrozen)
					{
						foreach (Entity entity in layer.GraphicEntities.Selection)
						{
							bool canMoveAnyway = ctrl;
							if (ctrl || entity.Locked == false)
							{
								if (entity.Locked == false)
								{
									canMoveAnyway = true;
								}
								int handle = entity.HitTest(drawArea.DcmMng);
								if (handle > 0 || ((entity.GetType() == typeof(DrawText) && (ctrl || canMoveAnyway) && handle == 0)) || ((entity.GetType() == typeof(DrawImage) && (ctrl || canMoveAnyway) && handle == 0)))
								{
									// Points, text, image bodies at handle 0 and lines or arcs
									// grabbed at handle 3 are moved whole, and any other handle
									// resizes. For example, a line hit at handle 1 gives Size,
									// while the same line at handle 3 gives Move.
									if (entity.GetType() == typeof(DrawPoint) || (entity.GetType() == typeof(Draw2PointArc) && handle == 3) || (entity.GetType() == typeof(DrawLine) && handle == 3) || entity.GetType() == typeof(DrawText) || entity.GetType() == typeof(DrawImage) && handle == 0)
										selectMode = SelectionByMouseMode.Move;
									else
										selectMode = SelectionByMouseMode.Size;
									resizedObject = entity;
									resizedObjectHandle = handle;

									// Without Control, the other selections on this layer are
									// dropped before the target is selected.
									if (ctrl == false)
									{
										layer.GraphicEntities.UnSelectAll(false);
									}
									if (entity.Selected == false)
									{
										drawArea.LayerMng.SelectObject(entity);
									}
									entity.SnapType = (int)SnapOn.Tricross;
									if (selectMode == SelectionByMouseMode.Size)
										entity.SnapHandle = handle;
									else
										entity.SnapHandle = -1;
									ResizeDone = true;
									drawArea.ViewRefresh();
									break;
								}
							}
						}
					}
					if (ResizeDone)
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Runs per drag step. A Move uses deltax and deltay, while a Size sets the grabbed handle
		/// straight to lastPoint. allowUpdate is true only while moveSizeObjects is empty, so
		/// entities are collected on the first step and later steps only move them.
		/// </summary>
		public void ResizeMoveSelectedObjectNow(DrawAreaControl drawArea, PointD startPoint, PointD lastPoint, double deltax, double deltay)
		{
			bool ctrl = drawArea.GetModifierKeys() == Keys.Control || MoveByMenu;
			drawArea.GetModifierKeys();
			if (ctrl || (resizedObject != null && resizedObject.Locked == false) || selectMode == SelectionByMouseMode.Move)
			{
				if (selectMode == SelectionByMouseMode.Size)
				{
					bool allowUpdate = moveSizeObjects.Count == 0;
					if (resizedObject != null)
                    {
						if (ctrl || !resizedObject.Locked)
						{
							resizedObject.MoveHandleTo(lastPoint, resizedObjectHandle);
							if (allowUpdate)
							{
								moveSizeObjects.Add(resizedObject);
							}
							drawArea.ViewRefresh();
						}
                    }
				}
				if (selectMode == SelectionByMouseMode.Move)
				{
					bool allowUpdate = moveSizeObjects.Count == 0;
					drawArea.LayerMng.MoveSelectedEntities(drawArea, allowUpdate, moveSizeObjects, deltax, deltay, ctrl);
					
					// An empty list means nothing was collected for the move, so the cursor and
					// view stay as they are.
					if(moveSizeObjects.Count > 0)
                    {
						drawArea.SetCursor("SizeAll");
						drawArea.ViewRefresh();
                    }
				}

			}
		}

		/// <summary>
		/// Commits the drag: text and images are written back through MCDMng, and each moved point
		/// is written to its linked file point. A point stays put if it is moving and CanPointMove
		/// refuses it. All touched point numbers go to UpdateRelatedEntities before the undo step
		/// closes. Returns true whenever something was committed, even if some points could not
		/// move. Returns false when the mode is not Move or Size, or when nothing was collected.
		/// </summary>
		public bool MoveSizeObjects(DrawAreaControl drawArea, PointD pointWorld)
		{
			bool cantMove = false;
			if (selectMode == SelectionByMouseMode.Move || selectMode == SelectionByMouseMode.Size)
			{
				if (moveSizeObjects.Count > 0)
				{
					using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "moveSizeObject"))
					{
						ClearPointsUpdated();
						for (int x = 0; x < moveSizeObjects.Count; x++)
						{
							((Entity)moveSizeObjects[x]).SnapType = (int)SnapOn.None;
							if (((Entity)moveSizeObjects[x]).GetType() == typeof(DrawText))
							{
								drawArea.MCDMng.UpdateMoveText((Entity)moveSizeObjects[x]);
							}
							else if (((Entity)moveSizeObjects[x]).GetType() == typeof(DrawImage))
							{
								drawArea.MCDMng.UpdateMoveImageText((Entity)moveSizeObjects[x]);
							}
							else if (((Entity)moveSizeObjects[x]).GetType() == typeof(DrawPoint))
							{
								//Update line so that it remains attached and needs saving
								DrawPoint point = (DrawPoint)((Entity)moveSizeObjects[x]);
								uint linkpt = point.GetPointNo(0);
								AddPointsUpdated(linkpt);
								PointD updatePoint = new PointD(point.GetPointD(0));
								MCfilept pf = drawArea.mcd.GetFilePoint(linkpt);
								if (pf != null)
								{
									if (pf.IsPointMoving(updatePoint.X, updatePoint.Y) && !drawArea.LayerMng.CanPointMove(linkpt, moveSizeObjects))
									{
										// cantMove limits the error box to one showing per commit
										// however many points fail.
										if (!cantMove)
                                        {
											MessageBox.Show(PDN_Resources.GetString("mc.Error.PointInArc"));
										}
										cantMove = true;
									}
                                    else
                                    {
										drawArea.LayerMng.MovePoint(linkpt, updatePoint);
										point.SaveMCPoint(0, linkpt, updatePoint.X, updatePoint.Y, point.GetHeight(0, drawArea.DcmMng.PgmSet.NULLHeightWorld));
									}
								}
							}
						}
						drawArea.UpdateRelatedEntities(PointsUpdated);
						UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
					}
					// Emptied after the undo step, so the next drag collects afresh on its first
					// step.
					moveSizeObjects.Clear();
					ClearPointsUpdated();
					drawArea.DcmMng.SetPaintMngAllowViewRefresh(true);
					drawArea.ReDrawAll();
					return true;
				}
			}
			return false;
		}

		public void FinishResize()
		{
			if (resizedObject != null)
			{
				resizedObject.Normalize();
				resizedObject = null;
			}
			SelectMode = SelectionByMouseMode.None;
		}

		/// <summary>
		/// Acts only in None mode without Control. A plain mouse down keeps None, and any other
		/// call switches to NetSelection; in both cases the net rectangle is hidden and true is
		/// returned. Otherwise it returns false and changes nothing.
		/// </summary>
		public bool CheckForNetSelection(DrawAreaControl drawArea, bool mouseDownOnly)
		{
			if (selectMode == SelectionByMouseMode.None)
			{
				bool ctrl = drawArea.GetModifierKeys() == Keys.Control;
				drawArea.GetModifierKeys();
				if (!ctrl)
				{
					if (mouseDownOnly)
					{
						selectMode = SelectionByMouseMode.None;
					}
					else
					{
						selectMode = SelectionByMouseMode.NetSelection;
					}
					drawArea.DrawNetRectangle = false;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Shifts entries one slot down, dropping slot 0. The last slot keeps its old value until
		/// the caller overwrites it, e.g. [A,B,C,D] becomes [B,C,D,D] and then [B,C,D,E].
		/// </summary>
		private void PushDownEntities(Entity[] objs)
        {
			int toIndex = 0;
			for (int x = 1; x < objs.Length; x++)
			{
				objs[toIndex] = objs[x];
				toIndex++;
			}
		}

		/// <summary>
		/// Sets Move mode and buffers the entity by type; types other than points, lines and arcs
		/// are not buffered. It then passes the entity to the edit manager and returns the draw
		/// area's selection result. A null entity returns false with nothing changed.
		/// </summary>
		public bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
		{
			if (obj == null)
				return false;
			SelectMode = SelectionByMouseMode.Move;

			if (obj.GetType() == typeof(DrawPoint))
			{
				bool pointStored = false;
				for (int x = 0; x < lastPointSelectedEntities.Length; x++)
				{
					if (lastPointSelectedEntities[x] == null)
					{
						lastPointSelectedEntities[x] = obj;
						pointStored = true;
						break;
					}
				}
				if (!pointStored)
				{
					PushDownEntities(lastPointSelectedEntities);
					lastPointSelectedEntities[lastPointSelectedEntities.Length - 1] = obj;
				}
			}
			else if (obj.GetType() == typeof(DrawLine) || obj.GetType() == typeof(Draw2PointArc))
			{
				bool arcLineStored = false;
				for (int x = 0; x < lastArcLineSelectedEntities.Length; x++)
				{
					if (lastArcLineSelectedEntities[x] == null)
					{
						lastArcLineSelectedEntities[x] = obj;
						// Flip is computed only with a click point and both end points found in
						// the file; otherwise the slot's flag keeps its current value.
						if(clickPoint != null)
                        {
							MCfilept pt1 = drawArea.mcd.GetFilePoint(obj.GetPointNo(0));
							MCfilept pt2 = drawArea.mcd.GetFilePoint(obj.GetPointNo(1));
							// if point 2 is closest flip this time
							if(pt1 != null && pt2 != null)
                            {
								lastArcLineFlip[x] = clickPoint.Length(pt2.GetPointD()) < clickPoint.Length(pt1.GetPointD());
                            }
                        }
						arcLineStored = true;
						break;
					}
				}
				if (!arcLineStored)
				{
					PushDownEntities(lastArcLineSelectedEntities);
					lastArcLineSelectedEntities[lastPointSelectedEntities.Length - 1] = obj;
				}

			}
			drawArea.DgsMng.EditMng.SelectObject(drawArea, obj);
			return drawArea.SelectByMousePointer(obj, select);
		}

		public void ClearPointsUpdated()
        {
			PointsUpdated.Clear();
		}
		/// <summary>
		/// False when the point number is already recorded, so each point is listed once per
		/// commit.
		/// </summary>
		public bool AddPointsUpdated(uint point)
		{
			if (!PointsUpdated.ContainsKey(point))
			{
				PointsUpdated.Add(point, true);
				return true;
			}
			return false;
		}

	}
}
