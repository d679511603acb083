using System;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Keeps the insert (or blade) cutter's recent contact positions with the path, one slot
    /// each (two slots: one per side of a corner). Each slot is a CutInsertPosition with the
    /// vector to the insert edge and the path segment bearing; slots that stop being confirmed
    /// are purged. Two undercut slots at once make a double undercut.
    /// </summary>
    public class CutInsertPositionManager
    {
        #region Class Data
        /// <summary>
        /// A slot whose attempts run this many past its last confirmed update is purged.
        /// </summary>
        private const int PURGE_TALLY = -2;
        private readonly CutInsertPosition[] slots;
        private long nextId = 0;
        public int PurgeCounter = 0;
        public int UnderCutDoubleCounter = 0;
        #endregion

        public CutInsertPositionManager(int size)
        {
            slots = new CutInsertPosition[Math.Max(size, 1)];
            for (int ix = 0; ix < slots.Length; ix++)
            {
                slots[ix] = new CutInsertPosition(99999);
            }
        }

        #region Properties
        /// <summary>
        /// Two or more undercut slots, or a double undercut reported since the last purge.
        /// </summary>
        public bool IsDoubleUnderCut
        {
            get
            {
                int count = 0;
                foreach (CutInsertPosition pos in slots)
                {
                    if (!pos.IsEmpty && pos.IsUnderCutSegment)
                    {
                        count++;
                    }
                }
                return count > 1 || UnderCutDoubleCounter > PurgeCounter;
            }
        }
        /// <summary>
        /// The segment bearing of the most often confirmed slot; 99999 when there is none.
        /// </summary>
        public float BestBearing
        {
            get
            {
                CutInsertPosition best = null;
                foreach (CutInsertPosition pos in slots)
                {
                    if (pos.IsEmpty || pos.IsWaitingForLineSegmentBearing)
                    {
                        continue;
                    }
                    if (best == null || pos.VectorTravelCount > best.VectorTravelCount)
                    {
                        best = pos;
                    }
                }
                return best == null ? 99999f : best.BearingTravel;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Step 0: the cutter touches at the offset point. Returns the slot already holding the
        /// same vector to the edge, else a new slot for it; -1 when there is no point.
        /// </summary>
        public int SetInsertVector(int step, PointD offset, PointD centre)
        {
            if (offset == null || centre == null)
            {
                return -1;
            }
            float vectorEdge = (float)SurveyMaths.bearing(offset, centre);
            for (int ix = 0; ix < slots.Length; ix++)
            {
                if (!slots[ix].IsEmpty && slots[ix].IsSameVectorToEdge(vectorEdge))
                {
                    slots[ix].UpdateVectorTravelCount();
                    return ix;
                }
            }
            int slot = GetFreeSlot();
            slots[slot] = new CutInsertPosition(NextId());
            slots[slot].UpdateVectorToEdge(vectorEdge, centre.VectorTo(offset));
            return slot;
        }
        /// <summary>
        /// Puts the given slot on the offset point.
        /// </summary>
        public void SetInsertVector(int slot, PointD offset, bool underCut)
        {
            if (slot < 0 || slot >= slots.Length || slots[slot].IsEmpty || offset == null)
            {
                return;
            }
            slots[slot].SetPosition(offset);
            slots[slot].IsUnderCutSegment = underCut;
        }
        /// <summary>
        /// Step 1: a contact with its edge vector, segment bearing and distance. Updates the slot
        /// holding the same vectors (or the one still waiting for its segment bearing), else takes
        /// a new slot. Returns the slot.
        /// </summary>
        public int SetInsertVector(int step, float vectorEdge, float vectorSegment, double dist, bool isCrashSegment, PointD vectorToEdge)
        {
            int slot = -1;
            for (int ix = 0; ix < slots.Length && slot == -1; ix++)
            {
                if (!slots[ix].IsEmpty && slots[ix].IsSameVectors(vectorEdge, vectorSegment))
                {
                    slot = ix;
                }
            }
            for (int ix = 0; ix < slots.Length && slot == -1; ix++)
            {
                if (!slots[ix].IsEmpty && slots[ix].IsWaitingForLineSegmentBearing && slots[ix].IsSameVectorToEdge(vectorEdge))
                {
                    slot = ix;
                }
            }
            if (slot == -1)
            {
                slot = GetFreeSlot();
                slots[slot] = new CutInsertPosition(NextId());
            }
            slots[slot].UpdateVectors(vectorEdge, vectorSegment, dist, vectorToEdge);
            slots[slot].IsIntersectionSegment = isCrashSegment;
            return slot;
        }
        /// <summary>
        /// An undercut contact at the given point, travelling along the given bearing.
        /// </summary>
        public void SetInsertVectorUnderCut(int step, float bearingTravel, PointD point, PointD centre, bool underCut)
        {
            if (point == null || centre == null)
            {
                return;
            }
            int slot = SetInsertVector(step, (float)SurveyMaths.bearing(point, centre), bearingTravel, centre.Length(point), false, centre.VectorTo(point));
            SetInsertVector(slot, point, underCut);
        }
        /// <summary>
        /// Counts one more attempt on every slot; a slot that is not confirmed again falls behind.
        /// </summary>
        public void SetAttempts(int step)
        {
            foreach (CutInsertPosition pos in slots)
            {
                if (!pos.IsEmpty)
                {
                    pos.SetAttempts(step);
                }
            }
        }
        /// <summary>
        /// Empties the slots that have fallen behind.
        /// </summary>
        public void Purge(int step)
        {
            PurgeCounter++;
            foreach (CutInsertPosition pos in slots)
            {
                if (!pos.IsEmpty && pos.UpdateTally <= PURGE_TALLY)
                {
                    pos.Clear();
                }
            }
        }
        public void Clear(PointD offset, double crashOffset)
        {
            foreach (CutInsertPosition pos in slots)
            {
                pos.Clear();
            }
        }
        /// <summary>
        /// Distance of the undercut slot whose segment runs nearest the travel bearing; 0 when no
        /// slot is undercut.
        /// </summary>
        public double GetBestUnderCut(float travelBearing)
        {
            CutInsertPosition best = null;
            float bestDelta = 999;
            foreach (CutInsertPosition pos in slots)
            {
                if (pos.IsEmpty || !pos.IsUnderCutSegment)
                {
                    continue;
                }
                float delta = Math.Abs(pos.GetDeltaSegment(travelBearing));
                if (best == null || delta < bestDelta)
                {
                    best = pos;
                    bestDelta = delta;
                }
            }
            return best == null ? 0.0 : best.DistanceDirect;
        }
        /// <summary>
        /// Moves the cutter to the other held contact (the reverse insert position), preferring
        /// one on the turn lock bearing. changed tells whether a position was found.
        /// </summary>
        public PointD GetNewInsertPosition(PointD current, bool turnLockSet, float turnLockBearing, ref bool changed)
        {
            changed = false;
            CutInsertPosition found = null;
            foreach (CutInsertPosition pos in slots)
            {
                if (pos.IsEmpty || current == null || pos.GetPointD().Length(current) < 0.001)
                {
                    continue;
                }
                if (turnLockSet && !pos.IsSameVectorSegment(turnLockBearing))
                {
                    continue;
                }
                if (found == null || pos.VectorTravelCount > found.VectorTravelCount)
                {
                    found = pos;
                }
            }
            if (found == null)
            {
                return current;
            }
            changed = true;
            return found.GetPointD();
        }
        /// <summary>
        /// Ids stay within 0..999, as ids above 1000 mark an empty position.
        /// </summary>
        private long NextId()
        {
            long id = nextId;
            nextId = (nextId + 1) % 1000;
            return id;
        }
        private int GetFreeSlot()
        {
            int slot = 0;
            for (int ix = 0; ix < slots.Length; ix++)
            {
                if (slots[ix].IsEmpty)
                {
                    return ix;
                }
                // Otherwise the least confirmed slot is reused.
                if (slots[ix].VectorTravelCount < slots[slot].VectorTravelCount)
                {
                    slot = ix;
                }
            }
            return slot;
        }
        #endregion
    }
}
