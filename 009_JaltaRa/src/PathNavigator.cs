/*
 * Tracks how a cutter moves along a target path and decides, step by step, which vertex and
 * segment it is working against. One group of members walks a DrawPathBase with the same vertex,
 * coordinate and item counters as DrawPathIterator. The rest hold lock state, set hard or soft by
 * SetLockedVertexByMouse or temporarily by SetTempLockedVertex, together with a delay counter that
 * StartDelay arms and GetOffsetChangeNow counts down. Crash testing runs as StartIntersection,
 * then PerpOffset per segment, then IsIntersectionDefinite. Cutter extents points from
 * SetExtentsPoints feed SetTargetPoint and GetBestOrthoPoint. Bearing, vertex and speed histories
 * are updated by SaveLastBearing, SaveLastVertex and SaveSpeedHistory.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace JaltaRa
{
    public class PathNavigator
    {
        /// <summary>
        /// Upper bound for StepWindowLimit in SetStepWindow, in the same thousandths as StepWindow.
        /// </summary>
        private const int CrashTypeThreeMaximumOffsetDistance = 5000;
        public bool VertexTravelForward = true;
        public bool FirstTimeTravelForward = true;
        public DrawPathNode CurrentNode;
        public DrawPathPointNode CurrentPointNode;
        /// <summary>
        /// Updated on every SaveLastVertex call, and also used to seed vertexHistory on its first
        /// call.
        /// </summary>
        public int LastVertex = -1;
        public int NextVertex = -1;
        /// <summary>
        /// -1 means no lock. SetLockedVertexByMouse sets it, ClearLockedVertexByMouse clears it,
        /// and IsBadSegment and IsLockedVertexHard test it.
        /// </summary>
        public int LockedVertex = -1;
        public int LockedVertexTemp = -1;
        public PointD LockedVertexPoint = new PointD();
        /// <summary>
        /// Both bearings start at 9999, and every lock sets them equal. Only the array overload of
        /// SetLockedVertexByMouse gives the other bearing a different value, which
        /// IsOnLockedBearing then also accepts.
        /// </summary>
        public double LockedVertexBearing = 9999;
        public double LockedVertexBearingOther = 9999;
        /// <summary>
        /// StartDelay sets this to 10 and each GetOffsetChangeNow lowers it by one. Ten steps bring
        /// it to 0, when neither IsDelayActive nor IsDelayOver holds, and the eleventh makes
        /// IsDelayOver true.
        /// </summary>
        public int LockCounter = 0;
        public bool LockedDistanceFlag = false;
        private bool LockedVertexInRange = false;
        public PointD LockedDistanceStart = new PointD();
        /// <summary>
        /// Half the locked segment's length. IsLockDistanceFinished compares the distance moved
        /// since UpdateLockedVertex against it.
        /// </summary>
        public double LockedVertexLength = 9999;
        PointD DirectionChangePoint = new PointD();
        /// <summary>
        /// Overwritten by SetStepWindow with half the step window. SaveLastBearing uses it as the
        /// distance a large direction change must persist before it is accepted.
        /// </summary>
        double DirectionChangeTravel = 0.03;
        public double TargetMidpointOffsetDistance = 0;
        public double TargetMidpointOffsetDistanceTaken = 0;
        public bool StartExtentsTest = false;
        public double StepWindowDouble = 0;
        /// <summary>
        /// 9999 marks it as unset. The first SaveLastBearing replaces it, because any real bearing
        /// is below the 999 check there.
        /// </summary>
        double saveBearingTravelledAvg = 9999;
        public double GuideBoxWidth = 0;
        public bool ParallelToLockedVertex = false;
        /// <summary>
        /// Filled by GetStartAndEndVertexOnBearing when a lock is set. IsVertexInRange reads it up
        /// to the first -1.
        /// </summary>
        int[] CloseVertices = new int[4]; // crash detection

        /// <summary>
        /// Up to three recent centre points, oldest first. SaveLastBearing measures its bearing
        /// from the oldest to the current centre.
        /// </summary>
        List<PointD> bearingHistory = new List<PointD>();
        /// <summary>
        /// Holds the two most recent distinct vertices, older first, once SaveLastVertex has run.
        /// </summary>
        List<int> vertexHistory = new List<int>(); // crash detection
        /// <summary>
        /// The last two positive speeds from SaveSpeedHistory, older first.
        /// </summary>
        List<long> speedHistory = new List<long>();
        /// <summary>
        /// Step window in thousandths, so a window of 0.5 is stored as 500.
        /// </summary>
        int StepWindow = 0;
        int StepWindowLimit = 500;
        int guideBoxState = 0; // 0 not visible, 1 visible and square, 2 visible
        /// <summary>
        /// The last three offsets given to GetOffsetChangeNow, oldest at index 0.
        /// </summary>
        int[] offset = { 0, 0, 0 }; // crash detection
        PointD intCurrentBestPoint = new PointD();
        /// <summary>
        /// True while SaveLastBearing is holding back a change of more than 100 degrees.
        /// </summary>
        private bool startDirectionChange = false;

        public PathNavigator() {}
        public PathNavigator(bool traceOnNow) { traceOn = traceOnNow;}
        public PathNavigator(DrawPathBase path, bool traceOnNow)
        {
            basepath = path;
            Reset();
            traceOn = traceOnNow;
        }
        public void Close()
        {
            Reset();
        }
        /// <summary>
        /// Restarts the node walk and empties the bearing and vertex histories. Lock state, delay
        /// counter, speed history and extents points are kept.
        /// </summary>
        public void Reset()
        {
            coordPos = 0;
            itemsPos = 0;
            vertexPos = 0;
            CurrentNode = null;
            CurrentPointNode = null;
            bearingHistory = new List<PointD>();
            vertexHistory = new List<int>();  // crash detection
        }
        public bool IsGuideBoxVisible { get { return guideBoxState > 0; } }
        public bool IsGuideBoxSquare { get { return guideBoxState == 1; } }
        /// <summary>
        /// +1 when travelling forward along the vertices and -1 when reversed, as last set by
        /// SetTravel.
        /// </summary>
        public int VertexTravelStep
        {
            get
            {
                if (!VertexTravelForward) return -1;
                return 1;
            }
        }
        public override string ToString()
        {
            return " Vert: " + vertexPos.ToString() + " Coord: " + coordPos.ToString();
        }

        private DrawPathBase basepath;
        private int vertexPos;
        private int coordPos;
        private int itemsPos;
        private bool lockedVertexHard;

        // geo track shift points
        private bool shiftPoints;
        private double deltaNorth;
        private double deltaEast;

        // cutter extents
        PointD[] extentsCutterPoints = null;
        PointD targetPointExtents;
        bool targetPointSet = false;

        // Set or get Intersection Points
        public void SetIntersectionPoints(PointD dft1, PointD dft2, PointD bestPos)
        {
            intPoints = GetExtentsPoints(dft1, dft2);
            intCurrentBestPoint.Copy(bestPos);
        }

        public void StartIntersection(double crashDst, float overLapPercentageIn)
        {
            // Must run before the PerpOffset calls of a test, since it sets the crash distance and
            // clears both hit counters.
            intCrashDistance = crashDst;
            // The percentage is turned into a distance past each end of a segment. For example, a
            // crash distance of 2 at 10 percent allows 0.2 before the start and beyond the end.
            overlapPercentage = (float)crashDst * (overLapPercentageIn / 100F);
            intHitsCrashOrLess = 0;
            intHitsMoreThanCrash = 0;
        }
        // Offsets from the first point and the previous point in the path
        // Depends on where the intersect stepped to, even if it doesn't line
        // exactly with one of the path vertexs, it will find the distance required
        // to move the paths closer to one another
        public void PerpOffset(PointD point, JaltaRa.Paths.VectorPathSegment segment)
        {
            PerpOffset(point, segment.FrPointD, segment.ToPointD);
        }
        public void PerpOffset(PointD point, PointD[] linePointDs)
        {
            // Only the first two entries are used, so the array must hold at least two points.
            PerpOffset(point, linePointDs[0], linePointDs[1]);
        }
        public void PerpOffset(PointD point, PointD fromPoint, PointD toPoint)
        {
            // SurveyMaths.perpoffs returns the signed perpendicular distance and writes
            // intDistanceFrom, intSegmentLength and intBrgLineSegment through ref. The acceptance
            // test below and IsIntersectionDefinite both read those fields.
            double perpDst = SurveyMaths.perpoffs(point, fromPoint, toPoint, ref intDistanceFrom,
                            ref intSegmentLength, ref intBrgLineSegment);
            // A hit counts only when the foot of the perpendicular lies on the segment stretched
            // by the overlap distance. With length 10 and overlap 0.2, a foot at 10.1 is accepted
            // and one at 10.3 is not.
            if (AcceptPerpendicularOffsetDistance(overlapPercentage))
            {
                intHitsMoreThanCrash++;
                // The sign is dropped, so points on either side of the segment count as crash
                // hits.
                if (Math.Abs(perpDst) < intCrashDistance)
                {
                    intHitsCrashOrLess++;
                }
            }
        }

        // crash detection
        public bool IsIntersectionDefinite(double lastTravelBearing)
        {
            // If one perpoffset hit ..
            if (intHitsCrashOrLess==1)
            {
                // A single crash hit is definite only when the travel bearing is close to square
                // to the hit segment's bearing.
                double delta = SurveyMaths.delta_brg(lastTravelBearing, intBrgLineSegment);
                // .. at least 85 .. at most 95
                if (delta > 85 && delta < 95) return true; 
            }
            // Two or more crash hits always count as definite; with none, the result is false.
            if (intHitsCrashOrLess > 1) return true;
            return false;
        }

        // Working variables for code above
        float overlapPercentage = 0;
        PointD[] intPoints = null;
        int intHitsCrashOrLess = 0;
        int intHitsMoreThanCrash = 0;
        double intDistanceFrom = 0;
        double intSegmentLength = 0;
        double intBrgLineSegment = 0;
        double intCrashDistance = 0;
        

        /// <summary>
        /// With zero extra cover, a tolerance of 0.001 still lets a foot sitting exactly on either
        /// end point count.
        /// </summary>
        bool AcceptPerpendicularOffsetDistance(float extraCoverRequired)
        {
            if (SurveyMaths.iszero(extraCoverRequired))
            {
                return intDistanceFrom > -0.001 && intDistanceFrom < intSegmentLength + 0.001;
            }
            return intDistanceFrom > -extraCoverRequired && intDistanceFrom < intSegmentLength + extraCoverRequired;
        }
        public bool IsIntersectionReady { get { return intPoints != null && intPoints.Length > 1; } }
        /// <summary>
        /// True when no PerpOffset since the last StartIntersection has landed within any segment's
        /// cover.
        /// </summary>
        public bool IsIntersectionImpossible { get { return intHitsMoreThanCrash == 0; } }
        public PointD[] IntersectionPointsCutterExtents { get { return intPoints; } }

        /// <summary>
        /// Takes the longest of the three edges joining the four extents points in order, starting
        /// from 2, and halves it. Edges of 3, 4 and 5 give 2.5; edges all shorter than 2 give 1.
        /// </summary>
        double GetExtentsRadius()
        {
            if (extentsCutterPoints == null) return 0;
            double rad = 2;
            for (int cnt = 1; cnt < 4; cnt++)
            {
                double lenpt = extentsCutterPoints[cnt].Length(extentsCutterPoints[cnt - 1]);
                if (lenpt > rad) rad = lenpt;
            }
            return rad / 2;
        }
        /// <summary>
        /// With no extents points the two defaults are returned. Otherwise a new four-element array
        /// is built from the first four extents points.
        /// </summary>
        public PointD[] GetExtentsPoints(PointD dft1, PointD dft2) // returns [2] by default or [4]
        {
            if (extentsCutterPoints == null) return new PointD[] { dft1, dft2 };
            PointD[] ret = new PointD[4];
            for (int cnt = 0; cnt < 4; cnt++)
            {
                ret[cnt] = extentsCutterPoints[cnt];
            }
            return ret;
        }
        public void SetExtentsPoints(PointD[] pts)
        {
            extentsCutterPoints = pts;
            // A non-null set turns on both the extents test and the target-point flag. A null set
            // turns both off, after which IsTargetCloser returns false.
            StartExtentsTest = targetPointSet = pts != null;
        }

        public void ClearLockedVertexByMouse()
        {
            LockedVertex = -1;
            LockedVertexInRange = false;
            LockedVertexTemp = -1;
            lockedVertexHard = false;
        }
        /// <summary>
        /// Re-arms the delay only when a temporary lock was actually present.
        /// </summary>
        public void ClearTempLockedVertex()
        {
            if (LockedVertexTemp != -1)
            {
                StartDelay();
                LockedVertexTemp = -1;
            }
        }
        public void SetTempLockedVertex(int vert, double bearing, VectorPathBase newTargetPath)
        {
            // Asking again for the same vertex changes nothing. A temporary lock sets the point
            // and both bearings but does not arm the delay.
            if (LockedVertexTemp == vert) return;
            LockedVertexBearing = bearing;
            LockedVertexBearingOther = bearing;
            LockedVertexTemp = vert;
            LockedVertexPoint.Copy(newTargetPath.GetVertex(vert));
        }
        public void SetLockedVertexByMouse(
            int vert, double[] bearing,
            VectorPathBase newTargetPath, bool hard, PointD position)
        {
            // The second bearing is written even when the single-bearing overload returns early
            // without locking.
            SetLockedVertexByMouse(vert, bearing[0], newTargetPath, hard, position);
            LockedVertexBearingOther = bearing[1];
        }
        public bool IsLockDistanceFinished(PointD position)
        {
            // Stays false until UpdateLockedVertex has recorded a start point, and always false
            // for hard locks. Otherwise it turns true once the cutter has moved more than half the
            // locked segment's length from that start.
            if (!LockedDistanceFlag || lockedVertexHard) return false;
            return LockedDistanceStart.Length(position) > LockedVertexLength;
        }
        public void UpdateLockedVertex(PointD position)
        {
            // Only the first call after a lock records the start point; SetLockedVertexByMouse
            // clears the flag for the next lock.
            if (LockedDistanceFlag) return;
            LockedDistanceStart.Copy(position);
            LockedDistanceFlag = true;
        }

        public void SetLockedVertexByMouse(
            int vert, double bearing,
            VectorPathBase newTargetPath, bool hard, PointD position)
        {
            // Re-locking the same vertex on the same single bearing does nothing.
            if (LockedVertex == vert
                && SurveyMaths.isequal(LockedVertexBearing, LockedVertexBearingOther)
                && SurveyMaths.isequal(LockedVertexBearing, bearing)) return;
            // A soft lock is refused while a temporary lock sits on the same vertex or the delay
            // is still counting. A hard lock skips both checks.
            if (!hard)
            {
                if (LockedVertexTemp == vert) return;
                if (LockCounter > 0) return;
            }
            LockedVertex = vert;
            LockedVertexBearing = bearing;
            LockedVertexBearingOther = bearing;
            LockedDistanceFlag = false;
            lockedVertexHard = hard;
            LockedVertexInRange = false;
            // Collects the vertices that IsVertexInRange and IsBadSegment accept for this lock.
            newTargetPath.GetStartAndEndVertexOnBearing(vert, bearing, ref CloseVertices);
            LockedVertexLength = newTargetPath.GetLineSegmentLength(vert, bearing) / 2.0;
            LockedVertexPoint.Copy(newTargetPath.GetVertex(LockedVertex));
            // Arming the delay here means a following soft lock is refused for ten
            // GetOffsetChangeNow steps.
            StartDelay();
        }
        public bool IsOnLockedBearing(double bearing)
        {
            if (SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearing)) return true;
            // The second bearing is only tested when it differs from the first; both tests accept
            // a bearing in either direction.
            if (!SurveyMaths.isequal(LockedVertexBearing, LockedVertexBearingOther)
                && SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearingOther)) return true;
            return false;
        }
        public bool IsVertexInRange(int vert)
        {
            foreach (int close in CloseVertices)
            {
                // Entries after the first -1 are ignored, so the vertices found by a lock must sit
                // at the front of the four slots.
                if (close == -1) return false;
                if (vert == close) return true;
            }
            return false;
        }
        /// <summary>
        /// A zero-length segment is always bad. With a lock, a segment is bad unless one end is the
        /// locked point, its vertex is in range and it lies on a locked bearing. A temporary lock
        /// checks the end point and bearing but not the range. With no lock of either kind, only
        /// zero-length segments are rejected.
        /// </summary>
        public bool IsBadSegment(
            int pos, double fre, double frn, double toe, double ton)
        {
            if (SurveyMaths.issamepoint(fre, toe)
                && SurveyMaths.issamepoint(frn, ton)) return true;
            if (LockedVertex != -1) // should have been set. so test
            {
                if (!LockedVertexPoint.IsEqual(fre, frn)
                    && !LockedVertexPoint.IsEqual(toe, ton)) return true;
                if (!IsVertexInRange(pos)
                    || !IsOnLockedBearing(SurveyMaths.bearing(fre, frn, toe, ton))) return true; // wrong line
            }
            if (LockedVertexTemp != -1) // should have been set. so test
            {
                if (!LockedVertexPoint.IsEqual(fre, frn)
                    && !LockedVertexPoint.IsEqual(toe, ton)) return true;
                if (!IsOnLockedBearing(SurveyMaths.bearing(fre, frn, toe, ton))) return true;
            }
            return false;
        }
        public void SetDelayStep()
        {
            LockCounter--;
        }
        public void StartDelay()
        {
            LockCounter = 10;
        }
        /// <summary>
        /// Undercut means the offset's sign is opposite to the path offset's sign. A path offset of
        /// 0 counts as the positive side, and offsets within 0.001 of zero never count. For
        /// example, pathOffset 2 with offset -0.5 gives true. latheCircular inverts the answer, so
        /// offset 0 then gives true.
        /// </summary>
        public bool IsOffsetUnderCut(
            double offset, double pathOffset, bool latheCircular)
        {
            bool ret = false;
            if(pathOffset > -0.001) ret = offset < -0.001;
            else ret = offset > 0.001;
            if(latheCircular) return!ret;
            return ret;
        }
        public bool IsDelayActive { get { return LockCounter > 0; } }
        public bool IsDelayOver { get { return LockCounter < 0; } }

        bool traceOn = false;
        public bool IsTrace { get { return traceOn; } }

        int sameBrgCnt = 0;
        int chgBrgCnt = 0;
        public bool IsInStepWindowRangeForLockRelease {
            // offset1 is the last offset given to GetOffsetChangeNow, in the same thousandths as
            // StepWindow. A window of 0.5 (500) with an offset of -300 is in range.
            get { return Math.Abs(offset1) < StepWindow; } }
        int offset1 = 0;
        public bool IsLockedVertexLineOnly { get { return true; } }
        // means our intersection point is no longer the closest point on our target path
        public bool IsTargetCloser(PointD lastPointD, double latestX, double latestY)
        {
            if (!targetPointSet) return false;
            return lastPointD.Length(targetPointExtents) > lastPointD.Length(latestX, latestY);
        }
        public bool IsLockedVertexLost
        {
            get
            {
                return LockedVertexInRange && !IsInStepWindowRangeForLockRelease;
            }
        }

        /// <summary>
        /// Needs extents points, and should follow at least one SaveLastBearing so
        /// lastBearingTravelledAvg holds a real bearing.
        /// </summary>
        public void SetTargetPoint(PointD centrePoint, PointD vertexPoint)
        {
            if (extentsCutterPoints == null) return;

            // Get a point on the same bearing as the cutter would be on the surface
            // starting at the centre point
            PointD tPoint = new PointD(centrePoint);
            // Use a point on the surface
            double tRad = GetExtentsRadius();
            tPoint.Traverse(vertexPoint.BearingFrom(centrePoint), tRad);
            // Push the point along in the direction of travel
            tPoint.Traverse(lastBearingTravelledAvg, tRad);

            // Now find the shortest distance from this point to the cutter and save it
            tRad = 99999;
            int save = 0;
            for (int cnt = 0; cnt < 4; cnt++)
            {
                double srad = extentsCutterPoints[cnt].Length(tPoint);
                if (srad < tRad)
                {
                    tRad = srad;
                    save = cnt;
                }
            }
            // This point must stay on the cutter for the life of this set of data.
            // Any new set of points for a new path or direction of travel
            // requires a new target point to be set. There must be at least one if the
            // StartExtentsTest is set. Use SetExtentsPoints & SetTargetPoint
            targetPointExtents = new PointD(extentsCutterPoints[save]);
            targetPointSet = true;
        }

        public bool IsLockedVertexSet { get { return !(LockedVertex == -1); } }
        public bool IsLockedVertexTempSet { get { return !(LockedVertexTemp == -1); } }
        public bool IsLockedVertexHard { get { return IsLockedVertexSet && lockedVertexHard; } }
        public bool IsStart { get { return vertexPos == 0; } }
        public bool IsNode { get { return CurrentNode != null; } }
        public bool IsNodeSegmentLine { get { return CurrentNode != null && CurrentNode.IsLine; } }
        public bool IsNodeSegmentArc { get { return CurrentNode != null && !CurrentNode.IsLine; } }
        public bool IsNodeSegmentArcCW { get { return CurrentNode != null && CurrentNode.IsCW; } }

        double lastBearingToWork = 0;

        /// <summary>
        /// Needs extents points from SetExtentsPoints; a null array throws in the foreach. The
        /// nearest corner wins, and orthoPoint is moved onto it only when its X or Y is within
        /// 0.005 of orthoPoint's.
        /// </summary>
        public bool GetBestOrthoPoint(PointD orthoPoint)
        {
            PointD newpt = new PointD() ;
            double smallest = 999999;
            foreach (PointD pt in extentsCutterPoints)
            {
                double len = 0;
                if ((len = SurveyMaths.distance(pt, orthoPoint)) < smallest)
                {
                    newpt.Copy(pt);
                    smallest = len;
                }
            }
            if (SurveyMaths.isequal(newpt.X, orthoPoint.X, 0.005)
                || SurveyMaths.isequal(newpt.Y, orthoPoint.Y, 0.005)) {
                orthoPoint.Copy(newpt);
                return true;
            }
            return false;
        }

        public double GetLastBearingToWork()
        {
            return lastBearingToWork;
        }
        public void SetDirectionChangeTravelDistance(double dist)
        {
            DirectionChangeTravel = dist;
        }
        public void SetLastBearingToWork(double brg)
        {
            lastBearingToWork = brg;
        }
        // Saves the bearing travelled, taken over the last few centre points;
        // a sudden change of direction is held back until the change travel distance is covered
        public float SaveLastBearing(PointD currentCentre, float brg, double distance)
        {
            float retBrg = brg;
            bool doneit = false;
            lastSpeedThouPerSecond = SaveSpeedHistory(distance);

            // shift old values down
            if (bearingHistory.Count == 3)
            {
                doneit = true;
                retBrg = (float)currentCentre.BearingFrom(bearingHistory[0]);
                double dist = currentCentre.Length(bearingHistory[0]);
            } else bearingHistory.Add(new PointD(currentCentre));
            if (doneit)
            {
                bearingHistory[0].Copy(bearingHistory[1]);
                bearingHistory[1].Copy(bearingHistory[2]);
                bearingHistory[2].Copy(currentCentre);
            }
            // A jump of more than 100 degrees from the last average is first replaced by the old
            // bearing, and the oldest history point is marked. The new bearing is accepted only
            // once the centre has moved DirectionChangeTravel from that mark.
            if (SurveyMaths.delta_brg(retBrg, lastBearingTravelledAvg) > 100)
            {
                if (!startDirectionChange)
                {
                    startDirectionChange = true;
                    DirectionChangePoint.Copy(bearingHistory[0]);
                    retBrg = (float)lastBearingTravelledAvg;
                }
                else
                {
                    if (currentCentre.Length(DirectionChangePoint) < DirectionChangeTravel)
                    {
                        retBrg = (float)lastBearingTravelledAvg;
                    }
                    else
                    {
                        startDirectionChange = false;
                    }
                }
            }
            else startDirectionChange = false;
            // The work bearing is kept square to the accepted travel bearing, after
            // SurveyMaths.degrees is applied to it.
            lastBearingToWork = SurveyMaths.degrees(retBrg + 90);
            lastBearingTravelledAvg = retBrg;
            if (saveBearingTravelledAvg > 999)
            {
                saveBearingTravelledAvg = lastBearingTravelledAvg;
            }
            return retBrg;
        }
        /// <summary>
        /// Each call shifts the offset history, stores the new offset for the step-window test and
        /// counts the delay down by one. Travel direction is reconsidered only after at least two
        /// consecutive calls where the two bearings agree within 25 degrees in either direction. It
        /// is forward when they differ by less than 80 degrees. changeofDirection reports a flip.
        /// </summary>
        public bool GetOffsetChangeNow(int off, PointD currentInterPoint,
            double targetPathBearing1,
            double targetPathBearing2, // from locked vertex or from target perimeter
            bool onArc,
            ref bool changeofDirection)
        {
            changeofDirection = false;
            offset[0] = offset[1];
            offset[1] = offset[2];
            offset[2] = off;
            offset1 = off; // Where we are in the frame
            if (IsLockedVertexHard)
            {
                // A hard lock replaces the second bearing with the locked bearing, so direction is
                // judged against the locked line.
                targetPathBearing2 = (float)LockedVertexBearing;
            }

            // We pass in the bearing of our previous travel because we assume
            // that we will find the next bearing to locked path soon.. and the
            // change of travel direction problem can happen soon after
            bool bb = SurveyMaths.issamebearingbothdirections(
                targetPathBearing2, targetPathBearing1, 25);
            if (bb)
            {
                sameBrgCnt++;
            }
            else
            {
                chgBrgCnt++;
                // Consecutive agreements restart at zero, while mismatches keep adding up across
                // calls until the sixth one, which resets the count and saves the first bearing.
                sameBrgCnt = 0;
                if (chgBrgCnt > 5)
                {
                    chgBrgCnt = 0;
                    saveBearingTravelledAvg = targetPathBearing1;
                }
            }
            if (sameBrgCnt > 1 & bb)
            {
                bool direction = SurveyMaths.delta_brg(targetPathBearing1, targetPathBearing2) < 80;
                bool travelForwards = VertexTravelForward;
                SetTravel(direction);
                if (travelForwards != direction) changeofDirection = true;
            }
            SetDelayStep();
            return false;
        }

        public void SetTravel(bool direction)
        {
            VertexTravelForward = direction;
        }

        public int GetTheNextHotVertex(int vert, PointD currentInterPoint,
            VectorPathBase path, float stepwindow)
        {
            return NextVertex;
        }
        public void SetStepWindow(float stepwindow)
        {
            // The direction-change distance follows every call, but the other values are
            // recalculated only when the window in thousandths changes.
            SetDirectionChangeTravelDistance(stepwindow/2);

            if (StepWindow == (int)(stepwindow * 1000)) return;
            StepWindow = (int)(stepwindow * 1000);
            StepWindowDouble = stepwindow;
            // Integer arithmetic, so 0.5 gives 500 and a limit of 714. A window of 4 gives 5714,
            // which is capped to 5000.
            StepWindowLimit = ((StepWindow * 10) / 7);
            if (StepWindowLimit > CrashTypeThreeMaximumOffsetDistance)
            {
                StepWindowLimit = CrashTypeThreeMaximumOffsetDistance;
            }
        }

        public void SetGuideBox(bool closetowork, bool crashOrLockOrUnder)
        {
            // Away from the work the box shows square (state 1). Near the work it shows only for a
            // crash, lock or undercut (state 2), and is hidden otherwise.
            if (!closetowork)
            {
                guideBoxState = 1;
                return;
            }
            if (crashOrLockOrUnder)
            {
                guideBoxState = 2;
                return;
            }
            guideBoxState = 0;
        }

        public void SaveLastVertex(int vert, PointD currentInterPoint)
        {
            // After seeding, a vertex equal to the latest entry leaves the history alone, so
            // repeated reports of one vertex do not push out the previous one.
            if (vertexHistory.Count == 2)
            {
                if (vert != vertexHistory[1])
                {
                    vertexHistory[0] = vertexHistory[1];
                    vertexHistory[1] = vert;
                }
            }
            else {
                // The first call after a Reset seeds both slots: the previous LastVertex, which is
                // -1 before any call, then the new vertex.
                vertexHistory.Add(LastVertex);
                vertexHistory.Add(vert);
            }
            LastVertex = vert;
        }

        ArrayList LogPathData = null;
        public void LoadTargetPath(VectorPathBase path, PointD from)
        {
            LogPathData = path.GetPerpIntersectionDistancesToArray(from);
        }

        /// <summary>
        /// Steps the same way as DrawPathIterator.GetNextNode: vertex +1, and coordinate and item
        /// +1/+1 for lines or +2/+3 for arcs.
        /// </summary>
        public DrawPathNode GetNextVertex()
        {
            if (CurrentNode != null)
            {
                vertexPos++;
                coordPos += CurrentNode.IsLine? 1 : 2;
                itemsPos += CurrentNode.IsLine? 1 : 3;
            }
            CurrentNode = basepath.GetNode(vertexPos, coordPos, itemsPos);
            if (CurrentNode != null && shiftPoints) {
                CurrentNode.ShiftCoordinates(deltaEast, deltaNorth);
            }
            return CurrentNode;
        }
        public DrawPathNode GetVertex(int nodeix)
        {
            // Only index 0 restarts the walk; any other index just advances once, so indices must
            // be asked for in order.
            if (nodeix == 0) Reset();
            return GetNextVertex();
        }
        public DrawPathPointNode GetNextPointVertex()
        {
            if (CurrentPointNode != null)
            {
                vertexPos++;
                coordPos += CurrentPointNode.IsLine ? 1 : 2; ;
                itemsPos += CurrentPointNode.IsLine ? 1 : 3;
            }
            CurrentPointNode = basepath.GetPointNode(vertexPos, coordPos, itemsPos);
            if (CurrentPointNode != null && shiftPoints)
            {
                CurrentPointNode.ShiftCoordinates(deltaEast, deltaNorth);
            }
            return CurrentPointNode;
        }
        public DrawPathPointNode GetPointVertex(int nodeix)
        {
            if (nodeix == 0) Reset();
            return GetNextPointVertex();
        }
        double lastBearingTravelledAvg = 9999;
        int lastSpeedThouPerSecond = 0;
        public double GetAdjustedCrashDistance(double dist)
        {
            // Slower travel shrinks the crash distance, but never below half. With dist 2, speed
            // 300 gives 0.6, raised to 1; speed 800 gives 1.6.
            double newDist = dist * SpeedFactor;
            if (newDist < dist / 2.0) return dist / 2.0;
            return newDist;
        }

        public int Speed { get { return lastSpeedThouPerSecond; } }

        public double SpeedFactor
        {
            get
            {
                // Speeds from 5 to 1000 scale the factor between 0.005 and 1. Anything else,
                // including the 999999 of the first sample, gives 1.
                if (lastSpeedThouPerSecond >= 5 && lastSpeedThouPerSecond <= 1000)
                {
                    return ((double)lastSpeedThouPerSecond) / 1000;
                }
                return 1;
            }
        }

        long lastSpeedTicks = 0;
        public int SaveSpeedHistory(double distance)
        {
            int speed = 999;
            int time = 0;
            if (lastSpeedTicks != 0)
            {
                // Ticks are 100 ns, so dividing by 10000 gives whole milliseconds.
                time = (int)((DateTime.Now.Ticks - lastSpeedTicks) / 10000);
            }
            else
            {
                lastSpeedTicks = DateTime.Now.Ticks;
                // The first call has no earlier time to compare with, so it only starts the clock
                // and returns 999999.
                return 999999;
            }
            if (time > 0)
            {
                // Distance times a million over milliseconds gives thousandths per second. For
                // example, 0.05 moved in 100 ms gives 500. Under 1 ms elapsed leaves the speed at
                // 999 and stores nothing.
                speed = (int)((distance * 1000000) / time);
                if (speed > 0)
                {
                    if (speedHistory.Count == 2)
                    {
                        speedHistory[0] = speedHistory[1];
                        speedHistory[1] = speed;
                    }
                    else
                    {
                        speedHistory.Add(speed);
                    }
                }
            }
            lastSpeedTicks = DateTime.Now.Ticks;
            return speed;
        }
    }
}
