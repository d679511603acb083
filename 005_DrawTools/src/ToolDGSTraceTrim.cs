/*
 * Trims or extends the line, arc or circle under a mouse click against the nearest line or arc
 * that crosses it. ToolStart picks trim or extend mode, and each mouse-up selects the entity and
 * calls NewEntity. NewEntity wraps the work in an undo scope, flags the entity deleted and runs
 * TrimEntity passes, then commits or cancels. Each pass chooses a boundary entity, may first split
 * the entity where the click lies between two intersections, then moves the clicked end onto the
 * intersection. GeometryTrimmer.TrimEntityFinal finishes the pass. The crossing entity, click
 * point and mode live in fields shared by all passes and clicks.
 */
using System;
using File_MCD;
using DrawTools.App;
using Base.Drawing;
using JaltaRa;
using CommonSettings;
using ControlBase;
using ControlBase.CaldeLin;

namespace DrawTools
{
    class ToolDGSTraceTrim : ToolObject
    {
        /// <summary>
        /// The entity used as the cutting boundary, kept between clicks and cleared in ToolStart.
        /// In trim mode, a click that finds no crossing stores the clicked entity here, so a second
        /// click on the same entity (matched by ToString) deletes it. If this holds a different
        /// entity from an earlier click, that entity is reused as the boundary. TrimEntityFinal may
        /// replace it through its ref parameter.
        /// </summary>
        Entity crossingEntity = null;
        /// <summary>
        /// World position of the last accepted click, copied in OnMouseUp. The passes use it to
        /// choose the intersection nearest the click and the side of the entity to keep. The arc
        /// branch may move it onto an arc end, and that change stays for any later pass of the same
        /// click.
        /// </summary>
        PointD currentClickPoint = new PointD();
        /// <summary>
        /// True only when the tool was started with "Trace.Trim"; any other function name gives
        /// extend mode. In extend mode every pass runs with addSegment set, and a click with no
        /// crossing entity fails.
        /// </summary>
        bool trimMode = true;
        
		/// <summary>
		/// The mode actually used by the trim passes comes from the function name in ToolStart, not
		/// from the word stored in Ex.
		/// </summary>
		public ToolDGSTraceTrim(AppManager Appin, string data, int type) : base(Appin)
		{
			Ex = data;    // contains 1 word, either Trim or Extend
			ToolType = type;
		}

		public override void Initial()
		{
            // One step only: each mouse-up performs a complete trim or extend, with no second
            // pick.
            Steps = 1;
            SnapPoint = SnapTypeAllowed.AllLinesSnap;    // arc only snaps points on the line and arc. Not to curve points.
			SnapGrid = SnapTypeAllowed.NoSnap; // Normally is false already
			base.Initial();
		}

		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			AddFirstMenuName(func);
			base.ToolStart(func, drawArea);
			AllowNewPoint = false;  // this tool have to work after mouse down
			CurrentStep = 1;
            // New intersection points created from PointData get the join-any code, and the same
            // code is passed to every TrimExtendLineArc call.
            PointData.DefaultCode = MC_Constants.DGS_CODE_JOIN_ANY;
            // Switched on for the life of the tool and switched off again in ToolCancel.
            drawArea.SetDGSMouseTemporaryUse(true);
            trimMode = (func == "Trace.Trim");
            // Clearing the remembered boundary means a first click with no crossing in a new
            // session only arms deletion. It cannot reuse an entity left over from an earlier
            // session.
            crossingEntity = null;
        }

		public override bool ToolCancel(DrawAreaControl drawArea)
		{
            // Undoes the ToolStart mouse setting and drops queued post-back commands, such as the
            // Last.Line entry added by NewEntity, before Initial resets the settings.
            drawArea.SetDGSMouseTemporaryUse(false);
            drawArea.PostBackMng.Clear();
			Initial();
			return base.ToolCancel(drawArea);
		}

		/// <summary>
		/// Runs one trim or extend of CurrentEntity inside an undo scope. data[0] must contain
		/// "Trim", which OnMouseUp passes in both modes, so trimMode rather than this word decides
		/// trimming or extending. Returns true only when TrimEntity succeeded and the change was
		/// committed; otherwise the undo scope is cancelled.
		/// </summary>
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool ok = false;
			bool success = false;
			if (!string.IsNullOrEmpty(data[0]) && data[0].Contains("Trim") && CurrentEntity != null)
			{
				//undo/redo commit
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Trim.Object"))
				{
                    // The clicked entity is flagged deleted before any pass runs. If it is still
                    // flagged after a successful trim, its old points and the entity are removed
                    // below. One arc-extend case clears the flag inside TrimEntity, and the
                    // failure branch restores it.
                    CurrentEntity.Deleted = true;

                    // Get all the points before we trim the entity
                    uint[] pnts = CurrentEntity.GetAllPointNos();
                    // The point numbers are read before trimming because the passes assign new
                    // point numbers to moved ends. CheckDirection may reorder them to match the
                    // click side. They then feed the Last.Line post-back and, in meltadex-only
                    // mode, the string rebuild.
                    CheckDirection(drawArea, currentClickPoint, ref pnts);

                    // The post-back is queued before the trim runs, so it still carries the
                    // entity's original points; ToolCancel clears the queue.
                    drawArea.PostBackMng.Add(new string[] { "Last.Line", TextXML.CreateName(pnts) }, true);
                    success = TrimEntity(drawArea, CurrentEntity);
					if (success)
					{
                        // Remove points if we deleted the entity
                        if (CurrentEntity != null && CurrentEntity.Deleted)
                        {
                            // First removes the original point numbers gathered above, then purges
                            // every entity flagged deleted.
                            drawArea.LayerMng.RemoveAllPoints(pnts, true);
                            drawArea.RemoveDeletedEntities();

                            if (drawArea.IsDGSMeltaDexOnly)
                            {
                                // Redo core line straightener here as there is no point rebuild needed for the trimmed line
                                drawArea.LayerMng.ExplodeStringLayer(CurrentEntity.LayerID);
                                // In meltadex-only mode, the string layer is exploded and rebuilt
                                // from the original points, because no point rebuild follows for
                                // the trimmed line.
                                drawArea.LayerMng.CreateStringAutomatically(drawArea, pnts, CopyClickPointNumbers());
                            }
                        }
                        CurrentEntity = null;

                        // Square codes are refreshed after any successful trim in meltadex-only
                        // mode, whether or not the original entity was removed.
                        if (drawArea.IsDGSMeltaDexOnly)
                        {
                            drawArea.SetSquareCodes();
                        }
                        success = true;

                        //UndoRedo Commit
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        drawArea.PostCommandRebuildDelay();
                    }
                    else
                    {
                        CurrentEntity.Deleted = false; // restore the deleted line

                        // Cancel undo/redo
                        UndoRedoManager.Cancel();
                        drawArea.ViewRefresh();
                    }
                }
            }

            if (success)
			{
				ok = true;
			}
			return ok;
		}

		/// <summary>
		/// Resets circle points for whichever of the two entities is a circle, each measured
		/// against the other. Only the reset of the first entity sets the result. The second is
		/// reset as well, but its outcome is not returned, so false can come back even when the
		/// second entity was changed.
		/// </summary>
		private bool ResetCirclePoints(DrawAreaControl drawArea, Entity[] entitys)
		{
			bool ok = false;
			if(entitys[0].IsCircle())
			{
				ok = ResetCirclePoints(drawArea, entitys[0], entitys[1]);
			}
			if (entitys[1].IsCircle())
			{
				ResetCirclePoints(drawArea, entitys[1], entitys[0]);
			}
			return ok;
		}

		/// <summary>
		/// Moves slots 0 and 2 of a circle onto one intersection with crossingEntity, so the circle
		/// starts and ends at that point. The radius is the distance from vertex 0 to vertex 2, and
		/// vertex 2 serves as the circle centre in both intersection calls. Returns false when
		/// vertices can't be read, when the entities share an end point, or when no usable
		/// intersection is found.
		/// </summary>
		private bool ResetCirclePoints(DrawAreaControl drawArea, Entity entity, Entity crossingEntity)
		{
			// Point data for the new intersection point, marked as DGS, is used here in place of
			// the tool's PointData, and the point is added on layer 0.
			NewEntityBase nEntityBase = new NewEntityBase(App.PgmSet);
			nEntityBase.IsDGS = true;
			MCfilept[] pts = new MCfilept[3];
			if (!entity.GetMCPointVertices(ref pts[0], ref pts[1], ref pts[2]))
				return false;
			PointW centerPoint = pts[0].GetPointW();
			PointW samePoint1 = pts[1].GetPointW();
			PointW onePoint = pts[2].GetPointW();
			bool circleIsCrossingEntity = crossingEntity.IsCircle();
			double radius = SurveyMaths.distance(centerPoint, onePoint);
			double px = 0.0, py = 0.0, px1 = 0.0, py1 = 0.0;
			bool IsPoint = false;
			MCfilept[] ptsC = new MCfilept[3];
			// Arc crossing: both are intersected as full circles, the crossing's radius taken from
			// its vertex 0 to vertex 2. When the crossing is an open arc, the first candidate
			// lying off it is replaced by DOUBLE_HIGH_VALUE. The second candidate is tested only
			// if the first lies on the arc.
			if (crossingEntity.GetType() == typeof(Draw2PointArc))
			{
				if (crossingEntity.GetMCPointVertices(ref ptsC[0], ref ptsC[1], ref ptsC[2]))
				{
					if (!(centerPoint.IsEqual(ptsC[0].east, ptsC[0].north) ||
						  centerPoint.IsEqual(ptsC[1].east, ptsC[1].north) ||
						  samePoint1.IsEqual(ptsC[0].east, ptsC[0].north) ||
						  samePoint1.IsEqual(ptsC[1].east, ptsC[1].north)))
					{
						IsPoint = SurveyMaths.arc_arc_intersection(
								  SurveyMaths.distance(ptsC[2].east - ptsC[0].east, ptsC[2].north - ptsC[0].north),
								  radius,
								  onePoint.e, onePoint.n, ptsC[2].east, ptsC[2].north,
								  ref px, ref py, ref px1, ref py1);
						if (!circleIsCrossingEntity)
						{
							if (!SurveyMaths.IsPointOnArc(ptsC[0].GetPointW(), ptsC[1].GetPointW(), ptsC[2].GetPointW(), px, py))
								px = CSconstants.DOUBLE_HIGH_VALUE;
							else if (!SurveyMaths.IsPointOnArc(ptsC[0].GetPointW(), ptsC[1].GetPointW(), ptsC[2].GetPointW(), px1, py1))
								px1 = CSconstants.DOUBLE_HIGH_VALUE;
						}
					}
					else
						return false;
				}
			}
			else if (crossingEntity.GetMCPointVertices(ref ptsC[0], ref ptsC[1]))
			{
				// Line crossing: a shared end point between the two entities makes the reset fail
				// outright, as in the arc branch.
				if (!(centerPoint.IsEqual(ptsC[0].east, ptsC[0].north) ||
					  centerPoint.IsEqual(ptsC[1].east, ptsC[1].north) ||
					  samePoint1.IsEqual(ptsC[0].east, ptsC[0].north) ||
					  samePoint1.IsEqual(ptsC[1].east, ptsC[1].north)))
				{
					// The crossing is read as the segment between its two vertices and intersected
					// with the circle of the given radius around vertex 2.
					IsPoint = SurveyMaths.arc_line_intersection_points_internal_to_line(
							  ptsC[0].east, ptsC[0].north,
							  ptsC[1].east, ptsC[1].north,
							  onePoint.e, onePoint.n,
							  radius, ref px, ref py, ref px1, ref py1);
				}
				else
					return false;
			}
			// The first candidate is used when both its coordinates pass Utility.InRange,
			// otherwise the second. If neither passes, the method returns false.
			if (IsPoint)
			{
				double px2 = px;
				double py2 = py;
				if (!Utility.InRange(px2) || !Utility.InRange(py2))
				{
					px2 = px1;
					py2 = py1;
				}
				if (Utility.InRange(px2) && Utility.InRange(py2))
				{
					// Do not allow points that are the same, causes error 3328
					if (centerPoint.IsEqual(px2, py2) ||
						samePoint1.IsEqual(px2, py2))
						return false;

					// The same point number and coordinates go into slots 0 and 2, and
					// UpdateArcPoints writes the new geometry back to the point store.
					uint pointno = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, px2, py2, nEntityBase, 0);

					// Circle shape wrong, just reset the two points for circle
					entity.SetPointNo(0, pointno);
					entity.SetPointNo(2, pointno);
					entity.SetPoint(0, new PointD(px2, py2));
					entity.SetPoint(2, new PointD(px2, py2));

					drawArea.MCDMng.UpdateArcPoints(entity);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Repeats single passes while a pass asks for another. A pass asks again only after
		/// ResetCirclePoints changed a circle on pass 0; cntIn above 0 stops later passes from
		/// resetting again. Example: a circle crossed by a line gives pass 0 (reset, returns true
		/// with moreToDo) and pass 1 (the trim), so cnt = 2. Returns true if any pass returned
		/// true, a reset-only pass included.
		/// </summary>
		private bool TrimEntity(DrawAreaControl drawArea, Entity clickedEntity)
		{
			int cnt = 0;
			bool moreToDo = true;
			while (moreToDo)
			{
				if (!TrimEntity(drawArea, clickedEntity, ref moreToDo, cnt))
					break;
				cnt++;
			}
			return (cnt > 0);
		}

		/// <summary>
		/// One pass over clickedEntity. It picks the boundary and sets join flags for clicks lying
		/// between two intersections. It may split the entity into a kept part plus a new line or
		/// arc. It then moves the clicked end to the intersection through
		/// FindAndSetTheCorrect_TRIM_LineEnd and TrimExtendLineArc. Returning true with moreToDo
		/// set asks the caller for a fresh pass.
		/// </summary>
		private bool TrimEntity(DrawAreaControl drawArea, Entity clickedEntity, ref bool moreToDo, int cntIn)
		{          
            // Created fresh for each pass. AddOrphans records point sets along the way, and
            // TrimEntityFinal closes every path that gets past the early returns.
            GeometryTrimmer geometryTrimmer = new GeometryTrimmer(clickedEntity, currentClickPoint);

			// Cleared first, so only the circle reset below can request another pass.
			moreToDo = false;
			LastEntity = null;
			MCfilept[] pts = new MCfilept[3];
			MCfilept[] ptsC = new MCfilept[3];
			PointD[] p = new PointD[3];
			PointD[] pc = new PointD[3];
			bool clickedEntityIsArc = (clickedEntity.GetType() == typeof(Draw2PointArc));
			bool clickedEntityIsCircle = clickedEntity.IsCircle();         
            bool ext = false;

            // For an arc the third vertex is read too, and vertex 2 is its centre: the split code
            // later passes it as ARC_CENTRE.
            if (!clickedEntity.GetMCPointVertices(ref pts[0], ref pts[1], ref pts[2], clickedEntityIsArc))
				return false;

            Entity crossing = null;
            Entity[] entitys = null;
            // Finds the entities that cross the clicked line or arc nearest the click. entitys[0]
            // is the first boundary, and entitys[1], when returned, is the alternative used by the
            // split and retry cases below.
            entitys = drawArea.LayerMng.FindNearestIntersectingLineArcEntity(
                                     pts[0].GetPointW(), pts[1].GetPointW(), (clickedEntityIsArc ? pts[2].GetPointW() : null),
                                     currentClickPoint.ToPointW(), 2, trimMode);
            if (entitys != null)
                crossing = entitys[0];

            bool addSegment = false;
            // No crossing found. In trim mode a first click only remembers the entity and fails,
            // so NewEntity restores it; a second click on the same entity deletes it whole. If
            // crossingEntity holds a different entity, that entity becomes the boundary and
            // addSegment is set. In extend mode the pass fails.
            if (crossing == null)
			{
                if (trimMode && (crossingEntity == null || crossingEntity.ToString() == clickedEntity.ToString()))
                {
                    if (crossingEntity != null && crossingEntity.ToString() == clickedEntity.ToString())
                    {
                        geometryTrimmer.DeleteEntity(clickedEntity, pts);
                        return geometryTrimmer.TrimEntityFinal(drawArea, addSegment, ext, ref crossingEntity);
                    }
                    crossingEntity = clickedEntity;
                    return false;
                }
				if (trimMode)
					addSegment = true;
				else
					return false;
			}
			else
				crossingEntity = crossing;

			// In extend mode we do not want entity extended to find another different script line to extend on the opposite side (i.e. to lineNewWidth)
			if (!trimMode)
				addSegment = true;

            // special case for circles where intersection points are not setup correctly
            if (crossing != null && (clickedEntity.IsCircle() || crossing.IsCircle()))
            {
				// Only pass 0 resets circle points. After a reset the method returns at once,
				// because pts and the crossing data are stale, and the next pass reads them again.
				// When nothing was reset, the clicked vertices are reread in case the crossing
				// circle was changed.
				if (cntIn == 0)
				{
                    if (ResetCirclePoints(drawArea, new Entity[] { clickedEntity,crossing }))
					{
                        // If a point is changed we restart the function as all details are updated
						return moreToDo = true; // do this again
                    }
                    if (!clickedEntity.GetMCPointVertices(ref pts[0], ref pts[1], ref pts[2], clickedEntityIsArc))
                        return false;
                }
            }
			
			// crossingEntity is now the found crossing or, in trim mode, the remembered one. ptsC
			// is reloaded each time crossingEntity changes below.
			bool crossingEntityIsArc = (crossingEntity.GetType() == typeof(Draw2PointArc));
			if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
				return false;

            // handle special cases for snap on Arc
            bool joinLineToArcExact = false;
            // Join flags meaning, in order: a line clicked between two intersections is split
            // first; a circle clicked between two intersections is opened at one; an arc clicked
            // between two intersections is split first; the two intersections belong to different
            // entities, ordered by the click side.
            bool joinArcToArc = false;
            bool joinArcExact = false;
            bool joinArcToArcNearest = false;
            if (entitys != null)
            {
                if (entitys.Length > 1)
                {
                    // Arc or circle clicked with two candidates: only trim mode checks whether the
                    // click lies on the arc between the two intersections.
                    if (clickedEntityIsCircle || clickedEntityIsArc)
                    {
                        if (trimMode)
                        {
                            GeometryTools.GetPointVectors(pts, p);
                            ArcD arcD = new ArcD(p[0], p[1], p[2]);
                            bool IsPoint = false;
                            PointD intersection1 = null;
                            PointD intersection2 = null;
                            Entity e1 = entitys[0];
                            Entity e2 = entitys[1];
                            GeometryTools.GetFilePointsFromEntity(e1, ptsC);
                            GeometryTools.GetPointVectors(ptsC, pc);
                            // Both candidates are the same line, so both of its intersections with
                            // the arc are taken; the last argument selects which one.
                            if((e1.GetType() == typeof(DrawLine)) && (e1.ID == e2.ID))
                            {
                                intersection1 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, pc, p,
                                                                                trimMode, true);
                                intersection2 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, pc, p,
                                                                                trimMode, false);
                            }
                            else
                            {
                                if (e1.GetType() == typeof(DrawLine))
                                    intersection1 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, pc, p,
                                                                                                trimMode);
                                else
                                    intersection1 = GeometryTools.arc_arc_intersection_point_on_arc(currentClickPoint, pc, p, true);
                                GeometryTools.GetFilePointsFromEntity(e2, ptsC);
                                GeometryTools.GetPointVectors(ptsC, pc);
                                if (e2.GetType() == typeof(DrawLine))
                                    intersection2 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, pc, p,
                                                                                                trimMode);
                                else
                                {
                                    intersection2 = GeometryTools.arc_arc_intersection_point_on_arc(currentClickPoint, pc, p, true);
                                    // For two different arcs that return the same point, the
                                    // second arc's other intersection is taken instead.
                                    if ((intersection1 != null) && (intersection2 != null))
                                        if (intersection1.IsEqual(intersection2))
                                            intersection2 = GeometryTools.arc_arc_intersection_point_on_arc(currentClickPoint, pc, p, false);

                                }
                            }

                            // Two distinct intersections are needed. If the click is not between
                            // them on the arc, or one of them already sits on an arc end, no split
                            // happens. The boundary then moves to entitys[1] when intersection1 is
                            // at an end, or when intersection2 is nearer the click. Example: click
                            // 2 units from intersection1 and 5 from intersection2 keeps
                            // entitys[0].
                            if ((intersection1 != null) && (intersection2 != null))
                            {
                                // if not equal
                                if (!intersection1.IsEqual(intersection2))
                                {
                                    // this checks the the two intersections are either side of currentClickPoint
                                    bool onCurrentArc = GeometryTools.IsPointOnArcBetweenPoints(currentClickPoint, intersection1, intersection2, arcD);
                                    //special case
                                    if (!onCurrentArc || p[0].IsEqual(intersection1) || p[0].IsEqual(intersection2) || p[1].IsEqual(intersection1) || p[1].IsEqual(intersection2))
                                    {
                                        onCurrentArc = false;
                                        if (p[0].IsEqual(intersection1) || p[1].IsEqual(intersection1)) //at least change crossing
                                            crossingEntity = entitys[1];
                                        else if (currentClickPoint.Length(intersection1) > currentClickPoint.Length(intersection2))
                                            crossingEntity = entitys[1];
                                    }
                                    if (onCurrentArc)
                                        IsPoint = true;
                                }
                            }
                            if (IsPoint)
                            {
                                if (clickedEntityIsCircle)
                                    joinArcToArc = true;
                                if (clickedEntityIsArc)
                                    joinArcExact = true;
                                // For two different entities, entitys[0] becomes the one whose
                                // intersection lies toward the arc end nearer the click, measured
                                // from p[0]. Example: click nearer p[0], intersection1 8 from
                                // p[0], intersection2 3 from p[0]. The entries swap, and the
                                // boundary becomes the entity meeting the arc 3 from p[0].
                                if (entitys[0].ID != entitys[1].ID)
                                {
                                    // first sections?
                                    bool switchLines = false;
                                    if (SurveyMaths.distance(currentClickPoint, p[0]) < SurveyMaths.distance(currentClickPoint, p[1]))
                                    {
                                        if (SurveyMaths.distance(intersection1, p[0]) > SurveyMaths.distance(intersection2, p[0]))
                                            switchLines = true;
                                    }
                                    else
                                    {
                                        if (SurveyMaths.distance(intersection1, p[0]) < SurveyMaths.distance(intersection2, p[0]))
                                            switchLines = true;
                                    }
                                    if (switchLines)
                                    {
                                        Entity eTemp = entitys[0];
                                        entitys[0] = entitys[1];
                                        entitys[1] = eTemp;
                                        crossingEntity = crossing = entitys[0];
                                    }
                                    joinArcToArcNearest = true;
                                }
                            }
                            // The boundary may have changed in the block above, so its vertices
                            // are read again.
                            if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
                                return false;
                        }
                    }
                    else if (trimMode)
                    {
                        // Trim on polyline
                        GeometryTools.GetPointVectors(pts, p);
                        PointD intersection1 = null;
                        PointD intersection2 = null;
                        Entity e1 = entitys[0];
                        Entity e2 = entitys[1];
                        GeometryTools.GetFilePointsFromEntity(e1, ptsC);
                        // Line clicked, using the same rule as the arc case, with
                        // LineLineIntersectionPoint for line candidates. Its last argument,
                        // !trimMode, is always false here because this branch runs only in trim
                        // mode.
                        if (e1.GetType() == typeof(Draw2PointArc) && (e1.ID == e2.ID))
                        {
                            GeometryTools.GetPointVectors(ptsC, pc);
                            intersection1 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, p, pc,
                                                                                            trimMode, true);
                            intersection2 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, p, pc,
                                                                                            trimMode, false);
                        }
                        else
                        {
                            if (e1.GetType() == typeof(Draw2PointArc))
                            {
                                GeometryTools.GetPointVectors(ptsC, pc);
                                intersection1 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, p, pc, trimMode);
                            }
                            else
                                intersection1 = GeometryTools.LineLineIntersectionPoint(pts, ptsC, !trimMode);
                            GeometryTools.GetFilePointsFromEntity(e2, ptsC);
                            if (e2.GetType() == typeof(Draw2PointArc))
                            {
                                GeometryTools.GetPointVectors(ptsC, pc);
                                intersection2 = GeometryTools.line_arc_intersection_point_on_line(currentClickPoint, p, pc, trimMode);
                            }
                            else
                                intersection2 = GeometryTools.LineLineIntersectionPoint(pts, ptsC, !trimMode);
                        }

                        // Set before the test and cleared only when two distinct intersections
                        // fail the between-click or end-point check. It therefore stays set when
                        // either intersection is null or both are equal.
                        joinLineToArcExact = true;
                        if ((intersection1 != null) && (intersection2 != null))
                        {
                            if (!intersection1.IsEqual(intersection2))
                            {
                                // check we do not already have that point defined!
                                if (!GeometryTools.IsPointBetweenPoints(currentClickPoint, intersection1, intersection2) || p[0].IsEqual(intersection1) || p[0].IsEqual(intersection2) || p[1].IsEqual(intersection1) || p[1].IsEqual(intersection2))
                                {
                                    joinLineToArcExact = false;
                                    if (p[0].IsEqual(intersection1) || p[1].IsEqual(intersection1)) //at least change crossing
                                        crossingEntity = entitys[1];
                                    else if (currentClickPoint.Length(intersection1) > currentClickPoint.Length(intersection2))
                                        crossingEntity = entitys[1];
                                }
                            }
                        }

                        if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
                            return false;
                    }
                }
                else if (entitys.Length == 1)
                {
                    // A single arc candidate with a line clicked: when both line ends lie outside
                    // the circle given by pc[0] and pc[2], the line is treated as crossing the arc
                    // twice.
                    if (crossingEntityIsArc && !clickedEntityIsArc)
                    {
                        GeometryTools.GetPointVectors(pts, p);
                        GeometryTools.GetPointVectors(ptsC, pc);
                        if (GeometryTools.PointsAreOutsideCircle(pc[0], pc[2], p[0], p[1]))
                        {
                            joinLineToArcExact = true;
                            entitys = new Entity[] { entitys[0], entitys[0] };  // duplicate entity for next bit of code to work!
                        }
                    }             
                }
            }

            // --------------------- Trim or Extend a line to another line -------------------
            double ix = 0, iy = 0;
            double fx = 0, px = 0, py = 0, px1 = 0, py1 = 0;

            // Line clicked: an optional split at the first intersection, then a trim or extend of
            // the nearer end to the boundary.
            if (clickedEntity.GetType() == typeof(DrawLine))
			{
				GeometryTools.GetPointVectors(pts, p);
				GeometryTools.GetPointVectors(ptsC, pc);
				geometryTrimmer.AddOrphans(pts, ptsC);
                PointD lineArcIntersection = null;
                
				//handle line crossing two bits of the crossing entity
                if (joinLineToArcExact)
                {
                    if (crossingEntity.GetType() == typeof(DrawLine))
                    {
                        if (SurveyMaths.linesIntersect(pts[0].east, pts[0].north, pts[1].east, pts[1].north,
                                                         ptsC[0].east, ptsC[0].north, ptsC[1].east, ptsC[1].north,
                                                         ref ix, ref iy, true, addSegment, addSegment))
                            lineArcIntersection = new PointD(ix, iy);
                    }
                    else if (crossingEntity.GetType() == typeof(Draw2PointArc))
                    {
                        // If an end of the clicked line already lies on the crossing circle, that
                        // end is the split point. Otherwise the best intersection near the click
                        // is taken, with a flag saying whether both candidates are one entity.
                        if (GeometryTools.PointIsOnCircle(pc[0], pc[2], p[0]))
                            lineArcIntersection = new PointD(p[0]);
                        else if (GeometryTools.PointIsOnCircle(pc[0], pc[2], p[1]))
                            lineArcIntersection = new PointD(p[1]);
                        else
                        {
                            bool isCrossingEntitiesSame = (entitys[0].ID == entitys[1].ID);
                            lineArcIntersection = GeometryTools.line_arc_intersection_best_point(currentClickPoint,
                                                                                p, pc, trimMode, isCrossingEntitiesSame);
                        }
                    }
                    
                    if (lineArcIntersection != null)
                    {
                        // The new point goes on the layer of the entity found at the line's first
                        // point; if no entity is found there, no split is made.
                        Entity defaultLayerEntity = drawArea.LayerMng.FindEntity(pts[0].ptno);
                        if (defaultLayerEntity != null)
                        {
                            uint pointWNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, lineArcIntersection.X,
                                        lineArcIntersection.Y, PointData, defaultLayerEntity.LayerID);
                            DrawLine dLine = null;
                            // Split at the intersection: the part away from the click becomes a
                            // new DrawLine, and the clicked line keeps the click side. Example:
                            // ends (0,0) and (10,0), intersection (4,0), click (7,0). The click is
                            // not between (4,0) and (0,0), so (0,0)-(4,0) is added and the clicked
                            // line becomes (4,0)-(10,0).
                            if (!GeometryTools.IsPointBetweenPoints(currentClickPoint, lineArcIntersection, p[0]))
                            {
                                // so this extends the second part of the line 
                                dLine = new DrawLine(drawArea, pts[0].east, pts[0].north, lineArcIntersection.X, lineArcIntersection.Y);
                                dLine.SetPointNo(0, pts[0].ptno);
                                dLine.SetPointNo(1, pointWNo);
                                // Fix for extend not updating line correctly
                                pts[0] = drawArea.MCDMng.GetFilePoint(pointWNo);
                                clickedEntity.SetPoint(Tool.LINE_FROM, pointWNo, pts[0]);
                            }
                            else
                            {
                                dLine = new DrawLine(drawArea, lineArcIntersection.X, lineArcIntersection.Y, pts[1].east, pts[1].north);
                                dLine.SetPointNo(0, pointWNo);
                                dLine.SetPointNo(1, pts[1].ptno);
                                pts[1] = drawArea.MCDMng.GetFilePoint(pointWNo);
                                clickedEntity.SetPoint(Tool.LINE_TO, pointWNo, pts[1]);
                            }
                            drawArea.MCDMng.UpdateLinePoints(clickedEntity);

                            if (dLine != null && dLine.IsValid())
                                dLine.AddObjectToDrawingAndMC();

                            // The second candidate becomes the boundary for the normal trim below.
                            crossingEntity = entitys[1];
                            if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
                                return false;
                        }
                    }
                    // Vectors are rebuilt from the possibly shortened pts and the new boundary.
                    GeometryTools.GetPointVectors(pts, p);
                    GeometryTools.GetPointVectors(ptsC, pc);
                }

                if (crossingEntity.GetType() == typeof(DrawLine))
                {
                    if (SurveyMaths.linesIntersect(pts[0].east, pts[0].north, pts[1].east, pts[1].north,
                                                     ptsC[0].east, ptsC[0].north, ptsC[1].east, ptsC[1].north,
                                                     ref ix, ref iy, true, addSegment, addSegment))
                    {
                        // Do not extend if point already exists at intersection and not extending
                        if (!addSegment)
                        {
                            if ((pts[0].IsSamePoint(ix, iy) || pts[1].IsSamePoint(ix, iy)))
                            {
                                // When trimming and the intersection already is an end of the
                                // clicked line, the entity stays flagged deleted and is finalised
                                // directly, so it is removed rather than reshaped.
                                clickedEntity.Deleted = true;
                                return geometryTrimmer.TrimEntityFinal(drawArea, addSegment, ext, ref crossingEntity);
                            }
                        }

                        if (Utility.InRange(ix, iy))
                        {
                            double[] lineXYs = new double[]{ pts[0].east, pts[0].north, pts[1].east, pts[1].north };
                            // lineXYs and clickPointNos are passed to
                            // FindAndSetTheCorrect_TRIM_LineEnd along with the click, the
                            // intersection and both end numbers, and TrimExtendLineArc then uses
                            // those same arrays.
                            GeometryTools.FindAndSetTheCorrect_TRIM_LineEnd(lineXYs, clickPointNos, currentClickPoint, ix, iy, pts[0].ptno, pts[1].ptno, addSegment);
                            TrimExtendLineArc(drawArea, null, lineXYs, PointData.DefaultCode, false, false, PointData);
                        }
                    }
                }
                else if (crossingEntity.GetType() == typeof(Draw2PointArc))
                {
                    lineArcIntersection = GeometryTools.line_arc_intersection_best_point(currentClickPoint,
                                                                    p, pc, trimMode, false);

                    // When there is no intersection with the arc, ext is set and passed on to
                    // TrimEntityFinal.
                    if (lineArcIntersection == null)
                        ext = true;
                    else
                    {
                        ix = lineArcIntersection.X;
                        iy = lineArcIntersection.Y;

						if (!addSegment)
						{
							if ((pts[0].IsSamePoint(ix, iy) || pts[1].IsSamePoint(ix, iy)))
							{
								clickedEntity.Deleted = true;
								return geometryTrimmer.TrimEntityFinal(drawArea, addSegment, ext, ref crossingEntity);
							}
						}
				
						double[] lineXYs = new double[] { pts[0].east, pts[0].north, pts[1].east, pts[1].north };
                        GeometryTools.FindAndSetTheCorrect_TRIM_LineEnd(lineXYs, clickPointNos, currentClickPoint, ix, iy, pts[0].ptno, pts[1].ptno, addSegment);
                        TrimExtendLineArc(drawArea, null, lineXYs, PointData.DefaultCode, false, false, PointData);
                    }
                }
            }
            
			// --------------------- Trim or Extend an arc to a line----------------------------
			else if (clickedEntity.GetType() == typeof(Draw2PointArc))
			{
				// Arc or circle clicked: optional opening or split at the first intersection, then
				// up to two attempts against boundaries.
				GeometryTools.GetPointVectors(pts, p);
				// special case, use snap point to object!
				double handleWorldWidth = drawArea.DcmMng.GetAdjustedSnapHandleWorldWidth();
				// A click within the snap handle width of an arc end is moved exactly onto that
				// end, with p[0] checked first. The moved point is used for the rest of this
				// click.
				if (currentClickPoint.Length(p[0]) < handleWorldWidth)
				{
                    currentClickPoint.Copy(p[0]);
                }
                else if (currentClickPoint.Length(p[1]) < handleWorldWidth)
				{
                    currentClickPoint.Copy(p[1]);
                }

				// A crossing end point lying on the arc's circle is taken first; otherwise the
				// best point near the click is used. The last argument is false when the two
				// intersections belong to different entities.
				if (joinArcToArc || joinArcExact)
				{
                    GeometryTools.GetPointVectors(pts, p);
					GeometryTools.GetPointVectors(ptsC, pc); geometryTrimmer.AddOrphans(pts, ptsC);
					PointD arcArcIntersectionBestPoint = null;
					if (GeometryTools.PointIsOnCircle(p[0], p[2], pc[0]))
					{
						arcArcIntersectionBestPoint = new PointD(pc[0]);
                    }
					else if (GeometryTools.PointIsOnCircle(p[0], p[2], pc[1]))
					{
                        arcArcIntersectionBestPoint = new PointD(pc[1]);
                    }
					else if (crossingEntity.GetType() == typeof(Draw2PointArc))
						arcArcIntersectionBestPoint = GeometryTools.arc_arc_intersection_best_point(currentClickPoint,
																	pc, p, trimMode, !joinArcToArcNearest);
					else
						arcArcIntersectionBestPoint = GeometryTools.line_arc_intersection_best_point(currentClickPoint,
																	pc, p, trimMode, !joinArcToArcNearest);
                    
					if (arcArcIntersectionBestPoint != null)
					{
						Entity defaultLayerEntity = drawArea.LayerMng.FindEntity(pts[0].ptno);
						// An intersection at the arc's first point needs no split, so the second
						// candidate simply becomes the boundary.
						if (arcArcIntersectionBestPoint.IsEqual(pts[0].GetPointD()))
						{
                            crossingEntity = entitys[1];
                            if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
                                return false;
                        }
						else if (defaultLayerEntity != null)
						{
							uint pointWNo = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, arcArcIntersectionBestPoint.X,
										arcArcIntersectionBestPoint.Y, PointData, defaultLayerEntity.LayerID);
							// Circle: both ends move onto the new point, so it starts and ends
							// there, and it is then trimmed against entitys[1].
							if (joinArcToArc)
							{
								pts[0] = drawArea.MCDMng.GetFilePoint(pointWNo);
								pts[1] = pts[0];
								clickedEntity.SetPoint(Tool.ARC_FROM, pointWNo, pts[0]);
								clickedEntity.SetPoint(Tool.ARC_TO, pointWNo, pts[1]);
								drawArea.MCDMng.UpdateArcPoints(clickedEntity);
                                crossingEntity = entitys[1];
                                if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
                                    return false;
                            }
							else if (joinArcExact)
							{
								Draw2PointArc dArc = null;
								// Arc: the piece between the intersection and the end nearer to it
								// is split off as a new arc with the same centre. Example: the
								// intersection is 6 from pts[0] and 2 from pts[1], so a new arc
								// runs from it to pts[1], and the clicked arc's end moves onto it.
								if (arcArcIntersectionBestPoint.Length(pts[0].east, pts[0].north) >
									arcArcIntersectionBestPoint.Length(pts[1].east, pts[1].north))
								{
									dArc = new Draw2PointArc(drawArea, arcArcIntersectionBestPoint.X, arcArcIntersectionBestPoint.Y, pts[1].east, pts[1].north, pts[2].east, pts[2].north);
									dArc.SetPointNo(Tool.ARC_FROM, pointWNo);
									dArc.SetPointNo(Tool.ARC_TO, pts[1].ptno);
									pts[1] = drawArea.MCDMng.GetFilePoint(pointWNo);
									clickedEntity.SetPoint(Tool.ARC_TO, pointWNo, pts[1]);
								}
								else
								{
									dArc = new Draw2PointArc(drawArea, pts[0].east, pts[0].north,
										arcArcIntersectionBestPoint.X, arcArcIntersectionBestPoint.Y, pts[2].east, pts[2].north);
									dArc.SetPointNo(0, pts[0].ptno);
									dArc.SetPointNo(2, pointWNo);
									pts[0] = drawArea.MCDMng.GetFilePoint(pointWNo);
									clickedEntity.SetPoint(Tool.ARC_FROM, pointWNo, pts[0]);
								}
								drawArea.MCDMng.UpdateArcPoints(clickedEntity);
								if (dArc != null && dArc.IsValid())
								{
									dArc.SetPointNo(Tool.ARC_CENTRE, pts[2].ptno);
									dArc.AddObjectToDrawingAndMC();
                                }
								crossingEntity = entitys[1];
								if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
                                    return false;
                            }
                        }
					}
				}

				// At most two boundaries are tried. jump stays true unless no intersection with a
				// line boundary is usable and a second candidate exists; in that case the loop
				// repeats with the other entity.
				for (int iCross = 0; iCross < 2; iCross++)
				{
					// only two tries
					bool jump = true;
					// lines cross all arcs or circles
					if (crossingEntity.GetType() == typeof(DrawLine))
					{
                        GeometryTools.GetPointVectors(pts, p);
						GeometryTools.GetPointVectors(ptsC, pc);
						PointD[] lineArcIntersection = new PointD[2];
						// For an opened circle, line ends lying on it fill slots 0 and 1. If there
						// are none, the best intersection near the click goes into slot 0.
						if (joinArcToArc)
						{
							if (GeometryTools.PointIsOnCircle(p[0], p[2], pc[0]))
							{
                                lineArcIntersection[0] = new PointD(pc[0]);
                            }
							if (GeometryTools.PointIsOnCircle(p[0], p[2], pc[1]))
							{
                                lineArcIntersection[1] = new PointD(pc[1]);
                            }
							if (lineArcIntersection[0] == null && lineArcIntersection[1] == null)
							{
                                lineArcIntersection[0] = GeometryTools.line_arc_intersection_best_point(currentClickPoint,
															pc, p, trimMode, false);
                            }
						}
						else
						{
							lineArcIntersection[0] = GeometryTools.line_arc_intersection_best_point(currentClickPoint,
														                    pc, p, trimMode, false);
                        }
						if (lineArcIntersection[0] == null && lineArcIntersection[1] == null)
						{
							ext = true;
						}
						else
						{
							// A freeTo flag true means that slot is not used: either it is empty
							// or, when trimming, its point already is an end of the arc. When
							// extending with only slot 0 filled, that point is unusable only if it
							// coincides with an arc end.
							bool freeTo0 = true;
							if (lineArcIntersection[0] != null)
							{
								freeTo0 = (!addSegment && (pts[0].IsSamePoint(lineArcIntersection[0]) ||
										pts[1].IsSamePoint(lineArcIntersection[0])));
							}
							bool freeTo1 = true;
							if (lineArcIntersection[1] != null)
							{
								freeTo1 = (!addSegment && (pts[0].IsSamePoint(lineArcIntersection[1]) ||
										pts[1].IsSamePoint(lineArcIntersection[1])));
							}

							if (addSegment && lineArcIntersection[0] != null && lineArcIntersection[1] == null)
							{
                                freeTo0 = (pts[0].IsSamePoint(lineArcIntersection[0]) || pts[1].IsSamePoint(lineArcIntersection[0]));
                            }

							// With no usable slot, trim mode flags the arc deleted and stops,
							// except for a circle opened above. Otherwise, with two candidates,
							// the boundary swaps to the other entity for one more try.
							if (freeTo0 && freeTo1)
							{
								if (!addSegment)
								{
									if (!joinArcToArc || !clickedEntityIsCircle)
									{
										clickedEntity.Deleted = true;
                                        break;
                                    }
								}
								if (entitys != null && entitys.Length > 1)
								{
                                    jump = false;
                                    if (crossingEntity.ID == entitys[1].ID)
                                    {
                                        crossingEntity = entitys[0];
                                    }
                                    else
                                    {
                                        crossingEntity = entitys[1];
                                    }
                                    if (!GeometryTools.GetFilePointsFromEntity(crossingEntity, ptsC))
                                        return false;
                                }
                            }
							else
							{
								// Slot 0 is preferred whenever it is usable.
								if (!freeTo0)
								{
									ix = lineArcIntersection[0].X;
									iy = lineArcIntersection[0].Y;
								}
								else
								{
									ix = lineArcIntersection[1].X;
									iy = lineArcIntersection[1].Y;
								}

                                double[] newLineArcPoints = new double[]{ pts[0].east, pts[0].north, pts[1].east, pts[1].north, pts[2].east, pts[2].north };
                                bool direction = GeometryTools.FindAndSetTheCorrect_TRIM_LineEnd(newLineArcPoints, clickPointNos, currentClickPoint, ix, iy, pts[0].ptno, pts[1].ptno, true, addSegment);
                                // After the end search, slot 2 of the click point numbers receives
                                // the arc's centre point number. The returned direction goes to
                                // TrimExtendLineArc together with the arc flag.
                                clickPointNos[2] = pts[2].ptno;
                                TrimExtendLineArc(drawArea, null, newLineArcPoints, PointData.DefaultCode, true, direction, PointData);
                            }
                        }
                    }
					else if (crossingEntity.GetType() == typeof(Draw2PointArc))
					{
                        geometryTrimmer.AddOrphans(pts, ptsC);
                        
                        GeometryTools.GetPointVectors(pts, p);
                        GeometryTools.GetPointVectors(ptsC, pc);
                        
                        double sweepAngle = 0.0, cSweepAngle = 0.0;
                        // polar gives each arc an angle from the offset of its vertex 1 about its
                        // centre vertex 2. arcs_Intersect takes both centres and these two angles.
                        SurveyMaths.polar(pts[1].east - pts[2].east, pts[1].north - pts[2].north, ref fx, ref sweepAngle);
                        SurveyMaths.polar(ptsC[1].east - ptsC[2].east, ptsC[1].north - ptsC[2].north, ref fx, ref cSweepAngle);

                        if (SurveyMaths.arcs_Intersect(
                                        pts[2].east, pts[2].north, ptsC[2].east, ptsC[2].north, sweepAngle, cSweepAngle,
                                        ref px, ref py, ref px1, ref py1)
                            && Utility.IsValidCoords(px, py, px1, py1))
                        {
                            // The first candidate is used unless its coordinates fail
                            // IsValidCoords. The second replaces it when it is not an end of the
                            // clicked arc and lies nearer the click. Example: click (0,0),
                            // candidates (3,4) at distance 5 and (1,0) at distance 1, so (1,0) is
                            // taken.
                            ix = px;
                            iy = py;
                            if (!Utility.IsValidCoords(px, py))
                            {
                                ix = px1;
                                iy = py1;
                            }
                            else if (!pts[0].IsSamePoint(px1, py1) && !pts[1].IsSamePoint(px1, py1))
                            {
                                if (SurveyMaths.distance(currentClickPoint.X - px, currentClickPoint.Y - py) >
                                    SurveyMaths.distance(currentClickPoint.X - px1, currentClickPoint.Y - py1))
                                {
                                    ix = px1;
                                    iy = py1;
                                }
                            }
                            // When extending and the chosen point already lies on the clicked arc
                            // (tolerance 0.0005), nothing is extended. The deleted flag set by
                            // NewEntity is cleared, and the loop ends but still reaches
                            // TrimEntityFinal.
                            if (addSegment && SurveyMaths.IsPointOnArc(
                                p[0].ToPointW(), p[1].ToPointW(), p[2].ToPointW(), ix, iy, 0.0005))
                            {
								if (CurrentEntity != null && CurrentEntity.Deleted)
								{
									CurrentEntity.Deleted = false;
                                }
                                break;
                            }

							double[] newLineArcPoints = new double[] { pts[0].east, pts[0].north,
								pts[1].east, pts[1].north, pts[2].east, pts[2].north };

							bool direction = GeometryTools.FindAndSetTheCorrect_TRIM_LineEnd(newLineArcPoints, clickPointNos,
								currentClickPoint, ix, iy, pts[0].ptno, pts[1].ptno, true, addSegment, joinArcToArc || joinArcExact);
							clickPointNos[2] = pts[2].ptno;
							TrimExtendLineArc(drawArea, null, newLineArcPoints, PointData.DefaultCode, true,
								direction, PointData);
						}
					}

					if (jump)
						break;
				}
			}

            // Every path that gets here, including loop breaks and the ext case, is finished by
            // TrimEntityFinal, which may also replace crossingEntity for the next click.
            return geometryTrimmer.TrimEntityFinal(drawArea, addSegment, ext, ref crossingEntity);            
        }
				
		/// <summary>
		/// Each mouse-up is a complete operation: the line or arc snapped under the cursor becomes
		/// CurrentEntity, and NewEntity runs at once.
		/// </summary>
		public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
		{
			PointD pointD = drawArea.BackTrackOnMouseUpD(e.Location);
			drawArea.BackTrackOnMouseUp(e.Location);

			InputDataKey = -1;
			clickPointNos[0] = 0;  // original theodolite station
			
			//Selected/Normal
			CurrentEntity = null;
			CurrentEntity = drawArea.LayerMng.SnapToAndSelectLineOrArcEntity();

			// InputDataKey ends as 1 only for an entity that is not on a console layer. A
			// console-layer entity is dropped, so nothing is trimmed.
			if (CurrentEntity != null)
				InputDataKey = 1;

			if (CurrentEntity != null &&
				drawArea.LayerMng.IsConsoleLayer(CurrentEntity.LayerID))
			{
				InputDataKey = 0;
				CurrentEntity = null;
			}

			if (InputDataKey > 0)
			{
                currentClickPoint.Copy(pointD);
                uint[] pnts = CurrentEntity.GetAllPointNos();
                double QB = 0.0, QD = 0.0;
                // This CheckDirection overload also returns QB and QD for the DGS readouts. The
                // reordered point list is local, and NewEntity reads and orders the points again.
                CheckDirection(drawArea, currentClickPoint, ref pnts, ref QB, ref QD);
                if(IsDGS)
                {
                    drawArea.DgsMng.DGSReadoutQB = QB;
                    drawArea.DgsMng.DGSReadoutQD = QD;
                }
                // Always passes "Trim", which NewEntity requires; trimMode chooses between
                // trimming and extending.
                NewEntity(drawArea, new string[1] { "Trim" });
			}
			else
			{
                drawArea.UnSelectAll();
                drawArea.ViewRefresh();
            }
        }

		/// <summary>
		/// Positions and the edit step are refreshed on every move, but snap guides and base
		/// handling run only while a button is held.
		/// </summary>
		public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
		{
            PointD realWorldp = drawArea.BackTrackMouseD(e.Location, true, !e.IsMouseDown);
			PointI viewp = drawArea.BackTrackMouse(e.Location, true, !e.IsMouseDown);
			CurrentStep = CurrentEditControl();
			if (!e.IsMouseDown)
				return;
            SnapGuidePoint(drawArea, viewp, ref realWorldp);
            base.OnMouseMove(drawArea, e);
		}
	}
}
