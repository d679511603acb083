/*
 * Holds the live state of a drawing tool while the user picks points: click positions and point
 * numbers in fixed slots, the preview entity, a bag of guide entities, and readouts. Input
 * handlers replay the stored clicks through the TrackerUpdate family, which create or move a
 * preview DrawLine or Draw2PointArc and tie each handle to a snapped point number or to the
 * NEWPOINT marker from the app settings. App is assigned only by TrackerStart or
 * TrackerReset(drawArea), so one of them must run before any method that reads App.PgmSet. Many
 * virtual members do nothing or return false in this class, and a small Interlocked flag serves as
 * a lock.
 */
namespace DrawTools
{
    using JaltaRa;
    using System;
    using System.Collections;
    using System.Threading;

    public class TrackerBase : IDisposable
    {
        /// <summary>
        /// Guide entities kept by the tracker; they are re-added to the display by the restore
        /// methods and emptied by TrackerClearGuideEntities, Clear and Dispose.
        /// </summary>
        [NonSerialized]
        public EntityConcurrentBag GuideEntities = new EntityConcurrentBag();

        public bool AllowNewPoint = true;

        /// <summary>
        /// Number of slots in every per-point array, fixed when the arrays are made (4 with the
        /// default constructor).
        /// </summary>
        protected int TrackerPointsAllowed;

        /// <summary>
        /// Click positions, one per slot; each slot holds its own PointD, so Copy writes into it
        /// rather than swapping references.
        /// </summary>
        protected PointD[] trackerPoints;

        /// <summary>
        /// Point number per slot: 0 means no point picked, App.PgmSet.NEWPOINT marks a point still
        /// to be created, any other value is an existing point number.
        /// </summary>
        protected uint[] clickPointNos;

        /// <summary>
        /// Reset to 0 for a slot whenever SetTrackerPoint(ix, point) stores a plain position in it,
        /// and cleared in bulk by ClearLastPointData.
        /// </summary>
        protected uint[] lastPointNos;

        protected double[] lastEasts;

        protected double[] lastNorths;

        protected int circleCount;

        /// <summary>
        /// Reset to -1, with circleCount set to 0, each time the guide entities are cleared.
        /// </summary>
        protected int circleStart = -1;

        protected int circleLimit;

        protected int circleLimitStart = 80;

        /// <summary>
        /// Only set from the draw area in TrackerStart and TrackerReset(drawArea); methods that
        /// read App.PgmSet before that would get a null App.
        /// </summary>
        protected App.AppManager App;

        /// <summary>
        /// Preview entity being built; a null or Deleted value counts as no preview, and the update
        /// methods replace it when it is not of the type they need.
        /// </summary>
        public Entity CurrentEntity;

        public Entity DrawnEntity;

        /// <summary>
        /// When true, ValidPointSelected rejects every point number, which sends
        /// TrackerDraw2PointArcAtInput down its reset path.
        /// </summary>
        public bool BreakCurrentAction;

        public bool FirstTime = true;

        /// <summary>
        /// Set to 10 when the second click of a two-point arc is placed.
        /// </summary>
        [NonSerialized]
        public int Delay;

        public double DistanceReadout;

        public float BearingReadout;

        public float BearingSlidingScale;

        /// <summary>
        /// Lock flag for TrackerLock, TrackerUnLock and IsTrackerLocked: 0 is free, 1 is held; it
        /// is only changed through Interlocked.Exchange.
        /// </summary>
        private int haltCounter;

        [NonSerialized]
        public double PathOffset;

        [NonSerialized]
        public bool ArcReversed;

        [NonSerialized]
        public bool Filled;

        public bool ForceMouseMove;

        /// <summary>
        /// Bounding box corners built up by SetInitialExtents followed by SetExtents calls.
        /// </summary>
        public PointD ExtentsBL;

        public PointD ExtentsTR;

        /// <summary>
        /// Same test that GetTrackerData uses before reading data from CurrentEntity.
        /// </summary>
        public bool IsValidCurrentEntity
        {
            get
            {
                return this.CurrentEntity != null && !this.CurrentEntity.Deleted;
            }
        }

        /// <summary>
        /// Default tracker with four point slots.
        /// </summary>
        public TrackerBase()
        {
            this.CreateArrays(4);
        }

        public TrackerBase(int pointCount)
        {
            this.CreateArrays(pointCount);
        }

        /// <summary>
        /// Allocates all five per-slot arrays at the same length so any slot index valid in one is
        /// valid in all; the last easts and norths start at zero from the array defaults.
        /// </summary>
        private void CreateArrays(int count)
        {
            this.TrackerPointsAllowed = count;
            this.trackerPoints = new PointD[count];
            this.clickPointNos = new uint[count];
            this.lastPointNos = new uint[count];
            this.lastEasts = new double[count];
            this.lastNorths = new double[count];
            // Each slot needs a real PointD, because SetTrackerPoint copies into the existing
            // object instead of assigning a new one.
            for (int i = 0; i < this.trackerPoints.Length; i++)
            {
                this.trackerPoints[i] = new PointD();
                this.clickPointNos[i] = 0U;
                this.lastPointNos[i] = 0U;
            }
        }

        /// <summary>
        /// Disposing only releases the current and drawn entities and the guide entities; the
        /// arrays stay allocated.
        /// </summary>
        public void Dispose()
        {
            this.Clear(true);
        }

        /// <summary>
        /// The disposing flag is not used here; the order is current entity, then drawn entity,
        /// then guide entities.
        /// </summary>
        public virtual void Clear(bool disposing)
        {
            this.DestroyCurrentEntity();
            this.DestroyDrawnEntity();
            this.TrackerClearGuideEntities();
        }

        /// <summary>
        /// Zeroes the remembered point numbers, eastings and northings of every slot, leaving
        /// trackerPoints and clickPointNos as they are.
        /// </summary>
        public void ClearLastPointData()
        {
            for (int i = 0; i < this.lastPointNos.Length; i++)
            {
                this.lastPointNos[i] = 0U;
            }

            for (int i = 0; i < this.lastEasts.Length; i++)
            {
                this.lastEasts[i] = 0d;
            }

            for (int i = 0; i < this.lastNorths.Length; i++)
            {
                this.lastNorths[i] = 0d;
            }
        }

        /// <summary>
        /// Stores a bare position without touching the slot's click point number, and forgets the
        /// slot's last point number.
        /// </summary>
        public void SetTrackerPoint(int ix, PointD point)
        {
            // Only the upper bound is checked, so an index at or past TrackerPointsAllowed is
            // silently ignored.
            if (this.trackerPoints.Length > ix)
            {
                this.trackerPoints[ix].Copy(point);
                this.lastPointNos[ix] = 0U;
            }
        }

        /// <summary>
        /// Copies the position of one slot into another; the point numbers of both slots stay as
        /// they were and neither index is checked.
        /// </summary>
        public void SetTrackerPoint(int from, int to)
        {
            this.trackerPoints[to].Copy(this.trackerPoints[from]);
        }

        public void SetTrackerPoint(int ix, PointD point, uint ptno)
        {
            this.SetTrackerPoint(ix, point, ptno, true);
        }

        /// <summary>
        /// With forceNew set, a point number of 0 is turned into the NEWPOINT marker, so the slot
        /// reads as a point to be created rather than as empty; with forceNew false a 0 is stored
        /// and the slot stays unpicked.
        /// </summary>
        public void SetTrackerPoint(int ix, PointD point, uint ptno, bool forceNew)
        {
            this.trackerPoints[ix].Copy(point);
            if (forceNew && ptno == 0U)
            {
                this.clickPointNos[ix] = this.App.PgmSet.NEWPOINT;
            }
            else
            {
                this.clickPointNos[ix] = ptno;
            }
        }

        /// <summary>
        /// Returns false here; the arguments are ignored.
        /// </summary>
        public virtual bool SetGuidePathOrderOnMouseDown(DrawAreaControl drawArea, PointD clickPoint, double fingerRadius, string func)
        {
            return false;
        }
  
        /// <summary>
        /// Returns a copy, so callers can change the result without moving the tracker's point; an
        /// index past the end yields a fresh default PointD.
        /// </summary>
        public virtual PointD GetTrackerPoint(int ix)
        {
            if (this.trackerPoints.Length > ix)
            {
                return new PointD(this.trackerPoints[ix]);
            }

            return new PointD();
        }

        /// <summary>
        /// Starts the box inverted, with bottom-left at +999999999 and top-right at -999999999, so
        /// the first SetExtents call sets both corners to that point: after it, adding (10, 20)
        /// gives BL = TR = (10, 20).
        /// </summary>
        public void SetInitialExtents()
        {
            this.ExtentsBL = new PointD(999999999L, 999999999L);
            this.ExtentsTR = new PointD(-999999999L, -999999999L);
        }

        /// <summary>
        /// Grows the box independently on each axis; a point already inside changes nothing.
        /// </summary>
        public void SetExtents(PointD point)
        {
            if (point.X < this.ExtentsBL.X)
            {
                this.ExtentsBL.X = point.X;
            }

            if (point.Y < this.ExtentsBL.Y)
            {
                this.ExtentsBL.Y = point.Y;
            }

            if (point.X > this.ExtentsTR.X)
            {
                this.ExtentsTR.X = point.X;
            }

            if (point.Y > this.ExtentsTR.Y)
            {
                this.ExtentsTR.Y = point.Y;
            }
        }

        /// <summary>
        /// Slots whose point number is 0 are skipped and keep their earlier data; locations must be
        /// at least as long as ptnos.
        /// </summary>
        public void SetTrackerPoints(uint[] ptnos, PointD[] locations, bool forceNew)
        {
            for (int i = 0; i < ptnos.Length; i++)
            {
                if (ptnos[i] != 0)
                {
                    this.SetTrackerPoint(i, locations[i], ptnos[i], forceNew);
                }
            }
        }

        /// <summary>
        /// Returns false without touching the arrays when there is no live current entity;
        /// otherwise hands the tracker's own point-number and position arrays, not copies, to the
        /// entity's GetTrackerData.
        /// </summary>
        public virtual bool GetTrackerData()
        {
            bool ret = this.CurrentEntity != null && !this.CurrentEntity.Deleted;
            if (ret)
            {
                this.CurrentEntity.GetTrackerData(this.clickPointNos, this.trackerPoints);
            }

            return ret;
        }

        /// <summary>
        /// Same as GetTrackerData() but for any given entity, with no null or Deleted check.
        /// </summary>
        public virtual void GetTrackerData(Entity entity)
        {
            entity.GetTrackerData(this.clickPointNos, this.trackerPoints);
        }

        /// <summary>
        /// Only captures the app from the draw area here.
        /// </summary>
        public virtual void TrackerStart(DrawAreaControl drawArea)
        {
            this.App = drawArea.GetApp();
        }

        /// <summary>
        /// The offset and centre are ignored here; only App is set.
        /// </summary>
        public virtual void TrackerStart(DrawAreaControl drawArea, double offset, PointD centre)
        {
            this.App = drawArea.GetApp();
        }

        /// <summary>
        /// Sets App before resetting, so this overload also satisfies the App requirement of the
        /// later update calls.
        /// </summary>
        public virtual void TrackerReset(DrawAreaControl drawArea)
        {
            this.App = drawArea.GetApp();
            this.TrackerReset();
        }

        public virtual void TrackerReset(DrawAreaControl drawArea, string func)
        {
            this.TrackerReset(drawArea);
        }

        /// <summary>
        /// Drops the current and drawn preview entities but keeps the guide entities and all slot
        /// data.
        /// </summary>
        public virtual void TrackerReset()
        {
            this.DestroyCurrentEntity();
            this.DestroyDrawnEntity();
        }

        /// <summary>
        /// Brings the drawn entity back on screen only while there is also a live current entity.
        /// </summary>
        public virtual void TrackerRestoreDrawnGuideEntity(DrawAreaControl drawArea)
        {
            if (this.IsValidCurrentEntity && this.DrawnEntity != null)
            {
                this.DrawnEntity.Deleted = false;
                this.DrawnEntity.AddNewGuideObject();
            }
        }

        public virtual void TrackerRestoreGuideEntities(DrawAreaControl drawArea)
        {
            this.TrackerRestoreGuideEntities(drawArea, false);
        }

        /// <summary>
        /// Re-adds every non-deleted guide entity to the display and, with ResetDeleted, first
        /// undeletes and shows the deleted ones.
        /// </summary>
        public virtual void TrackerRestoreGuideEntities(DrawAreaControl drawArea, bool ResetDeleted)
        {
            // Nothing happens for an empty bag or one of 10000 or more entities.
            if (this.GuideEntities.Count < 10000 && this.GuideEntities.Count > 0)
            {
                if (ResetDeleted)
                {
                    foreach (object obj in this.GuideEntities)
                    {
                        var ent = (Entity)obj;
                        if (ent.Deleted)
                        {
                            ent.Deleted = false;
                            ent.Visible = true;
                        }
                    }
                }

                // Counts deleted entities on the same pass that re-adds the others.
                int deletedEntitiesCount = 0;
                foreach (object obj in this.GuideEntities)
                {
                    var entity = (Entity)obj;
                    if (entity.Deleted)
                    {
                        deletedEntitiesCount++;
                    }
                    else
                    {
                        entity.AddNewGuideObject();
                    }
                }

                // Prunes only when more than a fifth are deleted, using integer division: with 12
                // entities 12 / 5 is 2, so 3 deleted entities trigger RemoveDeletedEntities and 2
                // do not.
                if (deletedEntitiesCount > (this.GuideEntities.Count / 5))
                {
                    this.GuideEntities.RemoveDeletedEntities();
                }
            }
        }

        /// <summary>
        /// Also resets the circle counters, even when the bag is already empty.
        /// </summary>
        public virtual void TrackerClearGuideEntities()
        {
            this.circleStart = -1;
            this.circleCount = 0;
            if (this.GuideEntities.Count > 0)
            {
                this.GuideEntities.Clear(true);
            }
        }

        /// <summary>
        /// Clears the draw area's guide manager first, then the tracker's own guide state.
        /// </summary>
        public virtual void TrackerClearGuideEntities(DrawAreaControl drawArea)
        {
            drawArea.GuideMng.ClearGuideEntities();
            this.TrackerClearGuideEntities();
        }

        /// <summary>
        /// The update overloads do nothing in this class, so the replay calls in the arc methods
        /// reach only overridden versions.
        /// </summary>
        public virtual void TrackerUpdate(DrawAreaControl drawArea, int handle, double x, double y)
        {
        }

        #region TXL
        public virtual void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            this.TrackerUpdate(drawArea, handle, clickPoint, snapptno, true);
        }

        public virtual void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
        {
        }

        /// <summary>
        /// The CheckDirectionAndAddGuides overloads all return false here without using their
        /// arguments.
        /// </summary>
        public virtual bool CheckDirectionAndAddGuides(DrawAreaControl drawArea)
        {
            return false;
        }

        public virtual bool CheckDirectionAndAddGuidesForced(DrawAreaControl drawArea)
        {
            return false;
        }

        public virtual bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, uint[] ptnos, string[] dataout, long stringLayerId, bool showFeet = false, bool showLinks = false)
        {
            return false;
        }

        public virtual bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, PointD lastPoint)
        {
            return false;
        }

        public virtual bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, PointD lastPoint, bool firstClearIssued)
        {
            return false;
        }

        /// <summary>
        /// Both short overloads pass CurrentEntity as the entity; the two-argument one always
        /// selects.
        /// </summary>
        public virtual void TrackerUpdateDrawCross(DrawAreaControl drawArea, PointD clickPoint, bool select)
        {
            this.TrackerUpdateDrawCross(drawArea, clickPoint, this.CurrentEntity, select);
        }

        public virtual void TrackerUpdateDrawCross(DrawAreaControl drawArea, PointD clickPoint)
        {
            this.TrackerUpdateDrawCross(drawArea, clickPoint, this.CurrentEntity, true);
        }

        public virtual void TrackerUpdateDrawCross(DrawAreaControl drawArea, PointD clickPoint, Entity Ent, bool select)
        {
            // Looks up the point number at the click position first; 0 means no point was found
            // there.
            uint snapPointNo = drawArea.MCDMng.FindMCPoint(null, clickPoint.X, clickPoint.Y, false);
            // With no entity, a DrawPoint is made at the click and shown as a guide, and a clone
            // of it is kept in GuideEntities.
            if (Ent == null)
            {
                Ent = new DrawPoint(drawArea, clickPoint.X, clickPoint.Y, 0, true, 0, "TEXT");
                Ent.AddNewGuideObject();
                this.GuideEntities.Add(Ent.Clone());
            }

            // The non-short-circuit & gives the same result as && here, since both sides are plain
            // bools; a found point is selected only if it exists, is visible and is not already
            // selected.
            if (snapPointNo != 0 & select)
            {
                Entity TempPoint = drawArea.LayerMng.FindEntity(snapPointNo);
                if (TempPoint != null && !TempPoint.Selected && TempPoint.Visible)
                {
                    drawArea.LayerMng.SelectObject(TempPoint);
                }
            }
        }

        public virtual void TrackerOffsetPoint(DrawAreaControl drawArea, int handle, double brg, double dist)
        {
        }

        /// <summary>
        /// Returns the first point of the entity with that number, or null when ptno is 0 or no
        /// entity has it, so callers must check for null.
        /// </summary>
        public virtual PointD GetPointD(DrawAreaControl drawArea, uint ptno)
        {
            if (ptno != 0)
            {
                var tempPoint = drawArea.LayerMng.FindEntity(ptno);
                if (tempPoint != null)
                {
                    return tempPoint.GetPointD(0)  ;
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the line preview from the stored clicks; returns false only when it resets
        /// because neither end has a point.
        /// </summary>
        public virtual bool TrackerDrawLineAtInput(DrawAreaControl drawArea, uint frpt, uint topt)
        {
            bool ret = true;
            // Both ends count as empty only if their given numbers are 0 and their stored click
            // numbers are not the NEWPOINT marker.
            if (frpt == 0 && this.clickPointNos[0] != this.App.PgmSet.NEWPOINT && topt == 0 && this.clickPointNos[1] != this.App.PgmSet.NEWPOINT)
            {
                this.TrackerReset(drawArea);
                ret = false;
            }
            else if (frpt > 0 && topt > 0)
            {
                // Both ends known: start over and redraw the from and to handles from slots 0 and
                // 1.
                this.TrackerReset(drawArea);
                this.TrackerUpdateLine(drawArea, Tool.FromPointHandleLine, this.trackerPoints[0], this.clickPointNos[0], false, frpt, topt);
                this.TrackerUpdateLine(drawArea, Tool.ToPointHandleLine, this.trackerPoints[1], this.clickPointNos[1], false, frpt, topt);
            }
            else if (topt == 0)
            {
                // Only the from end is known, or both are 0 but a NEWPOINT marker is stored, so
                // only the from handle is redrawn.
                this.TrackerUpdateLine(drawArea, Tool.FromPointHandleLine, this.trackerPoints[0], this.clickPointNos[0], false, frpt, topt);
            }
            else
            {
                // Reached when frpt is 0 and topt is not, so only the to handle is redrawn.
                this.TrackerUpdateLine(drawArea, Tool.ToPointHandleLine, this.trackerPoints[1], this.clickPointNos[1], false, frpt, topt);
            }

            return ret;
        }

        public virtual void TrackerUpdateLine(DrawAreaControl drawArea, int handle, PointD clickPoint)
        {
            this.TrackerUpdateLine(drawArea, handle, clickPoint, 0, false, 0, 0, false);
        }

        public virtual void TrackerUpdateLine(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select, uint frpt, uint topt)
        {
            this.TrackerUpdateLine(drawArea, handle, clickPoint, snapptno, select, frpt, topt, false);
        }

        /// <summary>
        /// Ensures a live DrawLine preview, moves one handle to the click and records the point
        /// number for that end.
        /// </summary>
        public virtual void TrackerUpdateLine(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select, uint frpt, uint topt, bool dashed)
        {
            // The exact type is compared, so any other entity type, including a type derived from
            // DrawLine, is replaced by a new line starting and ending at the click.
            if (this.CurrentEntity == null || this.CurrentEntity.Deleted || this.CurrentEntity.GetType() != typeof(DrawLine))
            {
                this.DestroyCurrentEntity();
                this.CurrentEntity = new DrawLine(drawArea, clickPoint, clickPoint);
                this.CurrentEntity.AddNewGuideObject(dashed);
            }

            // The point-number slot is handle minus one; the from handle takes frpt and any other
            // handle takes topt.
            this.CurrentEntity.SetPointNo(handle - 1, handle == Tool.FromPointHandleLine ? frpt : topt);
            this.CurrentEntity.MoveHandleTo(clickPoint, handle);
            // A real snapped point overrides that number, but only if the layer manager reports
            // that the point could be selected.
            if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT)
            {
                if (drawArea.LayerMng.SelectPoint(snapptno, select))
                {
                    this.CurrentEntity.SetPointNo(handle - 1, snapptno);
                }
            }
            else if (this.App.PgmSet.AllowNewPoint && this.AllowNewPoint)
            {
                // With no snapped point and new points allowed both globally and by this tracker,
                // the end is marked NEWPOINT.
                this.CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
            }

            // The prompt for the next new point number appears whenever new points are allowed and
            // no from point number was given.
            if (this.App.PgmSet.AllowNewPoint && this.AllowNewPoint && frpt == 0)
            {
                Tool.DisplayStatusMessage(drawArea, "Help.Next.New.Point.No");
            }
        }

        public virtual bool TrackerDrawLineMouseMove(DrawAreaControl drawArea, PointD clickPoint, bool dashed)
        {
            return this.TrackerDrawLineMouseMove(drawArea, clickPoint, 0, 0, dashed);
        }

        public virtual bool TrackerDrawLineMouseMove(DrawAreaControl drawArea, PointD clickPoint, uint frpt, uint topt)
        {
            return this.TrackerDrawLineMouseMove(drawArea, clickPoint, frpt, topt, false);
        }

        /// <summary>
        /// Mouse-move handler for line drawing: starts a preview when there is none, otherwise
        /// either re-anchors the from end or drags the to end; it always returns false.
        /// </summary>
        public virtual bool TrackerDrawLineMouseMove(DrawAreaControl drawArea, PointD clickPoint, uint frpt, uint topt, bool dashed)
        {
            // Without a live preview, a given from point is looked up in the file and used only if
            // found and valid; with frpt 0 the line starts at the cursor.
            if (this.CurrentEntity == null || this.CurrentEntity.Deleted)
            {
                if (frpt > 0)
                {
                    File_MCD.MCfilept pt = drawArea.mcd.GetFilePoint(frpt);
                    if (pt != null && pt.IsValid())
                    {
                        this.TrackerUpdateLine(drawArea, Tool.FromPointHandleLine, pt.GetPointD(), frpt, false, frpt, topt, dashed);
                    }
                }
                else
                {
                    this.TrackerUpdateLine(drawArea, Tool.FromPointHandleLine, clickPoint, 0, false, 0, 0, dashed);
                }
            }
            else
            {
                // The stored from number is compared with frpt to see whether the start of the
                // line has changed.
                uint temp = this.CurrentEntity.GetPointNo(Tool.LINE_FROM);
                // A different, non-NEWPOINT stored number and a non-zero frpt move the from end
                // onto frpt's file point instead of following the cursor.
                if (temp != frpt && temp != this.App.PgmSet.NEWPOINT && frpt != 0)
                {
                    File_MCD.MCfilept pt = drawArea.mcd.GetFilePoint(frpt);
                    if (pt != null)
                    {
                        this.CurrentEntity.SetPoint(Tool.LINE_FROM, frpt, pt);
                    }
                }
                else
                {
                    // Otherwise the to end follows the cursor, with no snap and no point numbers.
                    this.TrackerUpdateLine(drawArea, Tool.ToPointHandleLine, clickPoint, 0, false, 0, 0, dashed);
                }
            }

            return false;
        }

        #endregion

        #region Draw2PointArc
        /// <summary>
        /// Loads the live arc's data into the slots, then swaps slots 1 and 2, matching
        /// TrackerUpdateDraw2PointArc, which sends the second click to entity handle 3 and the
        /// third click to handle 2.
        /// </summary>
        public virtual void TrackerReset2PointArc()
        {
            if (this.GetTrackerData())
            {
                // The copy is needed because Copy writes into slot 1's object; holding a reference
                // would lose its old value.
                PointD temp = new PointD(this.trackerPoints[1]);
                this.trackerPoints[1].Copy(this.trackerPoints[2]);
                this.trackerPoints[2].Copy(temp);
                uint tempPtNo = this.clickPointNos[1];
                this.clickPointNos[1] = this.clickPointNos[2];
                this.clickPointNos[2] = tempPtNo;
            }
        }

        /// <summary>
        /// Replays as many stored arc clicks as have point numbers, stopping at the first empty
        /// slot; it always returns 1.
        /// </summary>
        public virtual int TrackerDraw3PointArcAtInput(DrawAreaControl drawArea)
        {
            // Guide count is taken before any reset, so guides are re-added only if the draw area
            // had none on entry.
            int count = drawArea.GuideMng.Count;
            // No first point means start over with nothing replayed.
            if (this.clickPointNos[0] == 0)
            {
                this.TrackerReset(drawArea);
            }
            else if (this.clickPointNos[1] == 0)
            {
                this.TrackerUpdate(drawArea, 1, this.trackerPoints[0], this.clickPointNos[0]);
            }
            else if (this.clickPointNos[2] == 0)
            {
                this.TrackerUpdate(drawArea, 1, this.trackerPoints[0], this.clickPointNos[0]);
                this.TrackerUpdate(drawArea, 2, this.trackerPoints[1], this.clickPointNos[1]);
            }
            else
            {
                this.TrackerReset(drawArea);
                this.TrackerUpdate(drawArea, 1, this.trackerPoints[0], this.clickPointNos[0]);
                this.TrackerUpdate(drawArea, 2, this.trackerPoints[1], this.clickPointNos[1]);
                this.TrackerUpdate(drawArea, 3, this.trackerPoints[2], this.clickPointNos[2]);
            }

            // Re-adds every tracker guide entity when the draw area had no guides at the start.
            if (count == 0)
            {
                foreach (Entity guideEntity in this.GuideEntities)
                {
                    guideEntity.AddNewGuideObject();
                }
            }

            return 1;
        }

        /// <summary>
        /// Builds a three-point arc preview from a list of points, which must all be PointD, or the
        /// copy into the typed array fails.
        /// </summary>
        public virtual void TrackerDraw3PointArcAtInput(DrawAreaControl drawArea, ArrayList points)
        {            
            int count = drawArea.GuideMng.Count;
            // With fewer than three points nothing is drawn and only the guides may be re-added.
            if (points.Count > 2)
            {
                PointD wpt = new PointD();
                double dx = 0;
                double dy = 0;
                int large = 0;
                wpt.Copy(0, 0);
                PointD[] newpoints = new PointD[points.Count];
                points.CopyTo(newpoints, 0);
                // Exactly three points are used as given, each as a new point, unless any two are
                // equal, in which case the method returns before touching the guides.
                if(points.Count == 3)
                {
                    if(newpoints[0].IsEqual(newpoints[1]) || newpoints[0].IsEqual(newpoints[2]) || newpoints[1].IsEqual(newpoints[2]))
                    {
                        return;
                    }

                    this.TrackerReset(drawArea);
                    this.TrackerUpdate(drawArea, 1, newpoints[0], this.App.PgmSet.NEWPOINT);
                    this.TrackerUpdate(drawArea, 2, newpoints[1], this.App.PgmSet.NEWPOINT);
                    this.TrackerUpdate(drawArea, 3, newpoints[2], this.App.PgmSet.NEWPOINT);
                }
                else
                {
                    // With more than three points, the fit fills wpt and dy; when it reports
                    // "not.enough.points" nothing changes.
                    string msg = GeometryTools.ArcCenterFromPointArray(newpoints, wpt, ref dy, ref dx, ref large);
                    if(msg != "not.enough.points")
                    {
                        PointD minX, maxY, maxX;
                        minX = new PointD(wpt);
                        maxY = new PointD(wpt);
                        maxX = new PointD(wpt);
                        // Three copies of wpt are each sent a distance dy at bearings 0, 90 and
                        // 180 to give three points on a circle of radius dy around wpt.
                        JaltaRa.SurveyMaths.traverse(0, dy, minX);
                        JaltaRa.SurveyMaths.traverse(90, dy, maxY);
                        JaltaRa.SurveyMaths.traverse(180, dy, maxX);
                        this.TrackerReset(drawArea);
                        this.TrackerUpdate(drawArea, 1, minX, this.App.PgmSet.NEWPOINT);
                        this.TrackerUpdate(drawArea, 2, maxY, this.App.PgmSet.NEWPOINT);
                        this.TrackerUpdate(drawArea, 3, maxX, this.App.PgmSet.NEWPOINT);
                        // Readout becomes twice dy.
                        this.DistanceReadout = dy * 2;
                    }
                }                
            }

            if (count == 0)
            {
                foreach (Entity guideEntity in this.GuideEntities)
                {
                    guideEntity.AddNewGuideObject();
                }
            }
        }

        /// <summary>
        /// Replays a two-point arc from the stored clicks and returns how many clicks are in place:
        /// 1, 2 or 3.
        /// </summary>
        public virtual int TrackerDraw2PointArcAtInput(DrawAreaControl drawArea)
        {
            int ret = 1;
            int count = drawArea.GuideMng.Count;
            // A point counts only if its number is non-zero and BreakCurrentAction is false, so a
            // break flag lands here with a reset and a result of 1.
            if (!this.ValidPointSelected(this.clickPointNos[0]) && !this.ValidPointSelected(this.clickPointNos[1]) && !this.ValidPointSelected(this.clickPointNos[2]))
            {
                this.TrackerReset(drawArea);
                ret = 1;
            }
            else if (this.ValidPointSelected(this.clickPointNos[0]) && !this.ValidPointSelected(this.clickPointNos[1]) && !this.ValidPointSelected(this.clickPointNos[2]))
            {
                // Only the first point is in place: reset and report 2.
                this.TrackerReset(drawArea);
                ret = 2;
            }
            else if (this.ValidPointSelected(this.clickPointNos[0]) && this.ValidPointSelected(this.clickPointNos[1]))
            {
                // First and second points are in place: rebuild all three handles in click order
                // and report 3.
                this.TrackerReset(drawArea);
                this.TrackerUpdateDraw2PointArc(drawArea, 1, this.trackerPoints[0], this.clickPointNos[0]);
                this.TrackerUpdateDraw2PointArc(drawArea, 2, this.trackerPoints[1], this.clickPointNos[1]);
                this.TrackerUpdateDraw2PointArc(drawArea, 3, this.trackerPoints[2], this.clickPointNos[2]);
                ret = 3;
            }

            // Any other mix, such as a missing first point with a later one set, leaves the
            // preview untouched and returns 1.
            if (count == 0)
            {
                foreach (Entity guideEntity in this.GuideEntities)
                {
                    guideEntity.AddNewGuideObject();
                }
            }

            return ret;
        }

        /// <summary>
        /// Places one click of a two-point arc on the preview, mapping click order to entity
        /// handles and recording the snapped or new point number.
        /// </summary>
        public virtual void TrackerUpdateDraw2PointArc(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
        {
            // Unlike TrackerUpdateLine, a Deleted arc is reused rather than replaced, because the
            // first click itself marks the arc deleted.
            if (this.CurrentEntity == null || this.CurrentEntity.GetType() != typeof(Draw2PointArc))
            {
                this.DestroyCurrentEntity();
                this.CurrentEntity = new Draw2PointArc(drawArea, clickPoint, clickPoint, clickPoint);
                this.CurrentEntity.AddNewGuideObject();
            }

            // hand is the entity handle; the click slot stays handle - 1.
            int hand = handle;
            switch(handle)
            {
              // After the first click the arc is hidden, as only its start is known.
              case 1:
                this.CurrentEntity.Deleted = true;
                break;
              // The second click shows the arc and moves entity handle 3.
              case 2:
                this.CurrentEntity.Deleted = false;
                hand = 3;
                this.Delay = 10;
                break;
              // The third click moves entity handle 2.
              case 3:
                hand = 2;
                break;
            }
            // Starts from the stored click number of this slot before any snap changes it.
            this.CurrentEntity.SetPointNo(hand - 1, this.clickPointNos[handle - 1]);
            this.CurrentEntity.MoveHandleTo(clickPoint, hand);
            // Only a DrawPoint counts as a snap; it is selected and its number stored both on the
            // entity and back into the click slot.
            if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT)
            {
                Entity snapPoint = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
                if (snapPoint != null)
                {
                    drawArea.LayerMng.SelectObject(snapPoint);
                    this.CurrentEntity.SetPointNo(hand - 1, snapptno);
                    this.clickPointNos[handle - 1] = snapptno;
                }
            }
            else if (this.App.PgmSet.AllowNewPoint)
            {
                // Without a snap the entity end is marked NEWPOINT, while the click slot keeps its
                // old number.
                this.CurrentEntity.SetPointNo(hand - 1, this.App.PgmSet.NEWPOINT);
            }

            // Prompts for a new point number when new points are allowed and the slot is empty, or
            // when the slot already holds the NEWPOINT marker.
            if ((this.App.PgmSet.AllowNewPoint && this.clickPointNos[handle - 1] == 0) || this.clickPointNos[handle - 1] == this.App.PgmSet.NEWPOINT)
            {
                Tool.DisplayStatusMessage(drawArea, "Help.Next.New.Point.No");
            }

            // Redraws the arc after its handles changed.
            this.CurrentEntity.Invalidate(drawArea);
        }
        #endregion

        /// <summary>
        /// The half-angle and parallel builders do nothing here; the half-angle one returns false.
        /// </summary>
        public virtual bool CreateHalfAngleEntity(DrawAreaControl drawArea, NewEntityBase thisPoint, ArrayList points, ArrayList centrePoints, uint[] ptnos, double[] offsets, float[] deltas, bool[] deltasValid, char type1, char type2, DrawPath pathData)
        {
            return false;
        }

        public virtual void CreateParallelLine(DrawAreaControl drawArea, NewEntityBase thisPoint, int side, double newte, double newtn, DrawPath pathData)
        {
        }

        public virtual void CreateParallelArc(DrawAreaControl drawArea, NewEntityBase thisPoint, int side, double newte, double newtn, PointW cenpt, uint cenptno, char type, DrawPath pathData)
        {
        }

        /// <summary>
        /// Feet-inches-eighths text takes precedence when both flags are set; links are appended
        /// only when showFeet is false.
        /// </summary>
        public virtual string GetFormattedDistance(double distance, bool showFeet = false, bool showLinks = false)
        {
            string ret = this.App.PgmSet.DistanceText(distance);
            if (showFeet)
            {
                return ret + " " + this.App.PgmSet.DistanceTextFeetInchesEights(distance);
            }
            else if (showLinks)
            {
                return ret + " " + this.App.PgmSet.DistanceTextLinks(distance);
            }
            
            return ret;
        }
        /// <summary>
        /// Always drops the reference, but disposes the entity only when its LayerID is -1 and
        /// Final() returns true; an entity with any other LayerID is not disposed.
        /// </summary>
        public virtual void DestroyCurrentEntity()
        {
            if (this.CurrentEntity != null)
            {
                if (this.CurrentEntity.LayerID == -1 && this.CurrentEntity.Final())
                {
                    this.CurrentEntity.Dispose();
                }

                this.CurrentEntity = null;
            }
        }

        public virtual void DestroyDrawnEntity()
        {
            if (this.DrawnEntity != null)
            {
                if (this.DrawnEntity.LayerID == -1 && this.DrawnEntity.Final())
                {
                    this.DrawnEntity.Dispose();
                }

                this.DrawnEntity = null;
            }
        }

        /// <summary>
        /// The point number 0 means none, and BreakCurrentAction makes every number invalid.
        /// </summary>
        public virtual bool ValidPointSelected(uint ptno)
        {
            return ptno != 0 && !this.BreakCurrentAction;
        }

        /// <summary>
        /// Probes the lock: a previous value of 1 means another holder, and the flag is left at 1;
        /// a previous 0 means the probe took the lock itself, so it is released before returning
        /// false.
        /// </summary>
        protected bool IsTrackerLocked()
        {
            if (Interlocked.Exchange(ref this.haltCounter, 1) != 0)
            {
                return true;
            }
            else
            {
                this.TrackerUnLock();
                return false;
            }
        }

        /// <summary>
        /// Tries to set the flag from 0 to 1, sleeping 20 ms between tries.
        /// </summary>
        protected void TrackerLock()
        {
            int timeout = 0;
            do
            {
                // Exchange returns the old value, so 0 means this call took the lock.
                if (Interlocked.Exchange(ref this.haltCounter, 1) == 0)
                {
                    break;
                }

                // The loop runs for timeout 0 to 20, at most 21 tries and about 420 ms of sleep,
                // then returns whether or not the flag was taken by this call.
                Thread.Sleep(20);
                timeout++;
            }
            while (timeout <= 20);
        }

        /// <summary>
        /// Frees the lock unconditionally, whoever set it.
        /// </summary>
        protected void TrackerUnLock()
        {
            Interlocked.Exchange(ref this.haltCounter, 0);
        }

        /// <summary>
        /// Returns four points along a bearing from start at 10, 40, 60 and 90 percent of the
        /// distance.
        /// </summary>
        public static PointD[] SplitLineForText(double brg, double dst, PointD start)
        {
            PointD[] ret = new PointD[] { new PointD(start), new PointD(start), new PointD(start), new PointD(start) };
            // The step is a tenth of the absolute distance, so a negative dst runs along the same
            // bearing: dst 50 or -50 gives a step of 5 and points at 5, 20, 30 and 45.
            dst = Math.Abs(dst / 10);
            SurveyMaths.traverse(brg, dst * 1, ret[0]);
            SurveyMaths.traverse(brg, dst * 4, ret[1]);
            SurveyMaths.traverse(brg, dst * 6, ret[2]);
            SurveyMaths.traverse(brg, dst * 9, ret[3]);
            return ret;
        }
    }
}
