/*
 * Measures how far the current cutting point lies from a target path and passes the results to the
 * shared CutIndicatorBase and CutPathManager. IntersectionPointProcessMain resolves one vertex
 * into three neighbours and walks the two segments between them. It uses a perpendicular offset
 * for straight segments and an ArcD offset for arcs. The circular-cutter and insert-blade entry
 * points choose which vertices to try and when to retry. SetTravelBearing watches for a steady
 * travel bearing and raises the sign flag that the next calculation consumes.
 */
using System;
using System.Collections;
using JaltaRa;

namespace DrawTools
{
    public class OffsetCalculator : IDisposable
    {
        protected CutIndicatorBase ciData;
        protected CutPathManager PathMng;

        public double Offset1;
        public double Offset2;
        public bool RejectLineSegment;
        public bool TestReverseNow;
        public double CrashDistanceReadout;
        /// <summary>
        /// Counts consecutive SetTravelBearing calls that gave the same ortho bearing; it starts at
        /// -1 and is reset to 0 whenever the bearing changes.
        /// </summary>
        private int _orthoCount = -1;
        /// <summary>
        /// Cleared at the end of every IntersectionPointProcessMain, so each raise by
        /// SetTravelBearing affects exactly one calculation. It starts true so that the first
        /// calculation settles the sign.
        /// </summary>
        private bool _setPlusOrMinusNow = true;
        public float BearingSlidingScale;
        private bool _bestPathMatchesDirection = true;

        PointD _lastCutPoint = new PointD();

        /// <summary>
        /// Holds the start and end vertex of the segment being measured. After each segment the end
        /// becomes the next start, so index 0 takes the first vertex and index 1 each later one.
        /// </summary>
        PointD[] nearestSegmentVertexs = new PointD[2];
        PointD[] allSegmentVertexs = new PointD[3];
        /// <summary>
        /// These per-segment results are indexed by segment 0 or 1, and each entry is reset to 9999
        /// before its segment is measured.
        /// </summary>
        double[] dstOffsetsAbs = new double[] { 9999, 999999 };
        double[] dstOffsetsSgn = new double[] { 9999, 999999 };
        float[] segmentBearings = new float[] { 9999, 999999 };
        float[] brgToVertexs = new float[] { 999999.9F, 999999.9F, 999999.9F };
        double[] dstToVertexs = new double[] { 0, 0, 0 };
        bool[] betweenVertices = new bool[] { false, false };
        int currentSegment = 0;
        double crashDistance = 99999;

        public float PreviousArrowBearing;
        float _lastOrthoCompassTravelled = 0;
        float _bestOrthoCompassTravelled = 0;


        #region CONSTRUCTORS =========================================================

        public OffsetCalculator(CutIndicatorBase ciDataIN, CutPathManager PathMngIN)
        {
            ciData = ciDataIN;
            PathMng = PathMngIN;
        }
        #endregion CONSTRUCTORS ======================================================

        #region DESTRUCTORS ==========================================================

        public void Dispose()
        {
            Clear(true);
        }

        /// <summary>
        /// Resets the per-calculation vertex slots, flags, segment index and crash distance. The
        /// offset and bearing arrays are left alone because each segment overwrites its entries
        /// before use. Passing disposing also drops the indicator and path manager references that
        /// every measuring method reads.
        /// </summary>
        public void Clear(bool disposing)
        {
            if (disposing)
            {
                ciData = null;
                PathMng = null;
            }
            nearestSegmentVertexs[0] = null;
            nearestSegmentVertexs[1] = null;
            allSegmentVertexs[0] = null;
            allSegmentVertexs[1] = null;
            allSegmentVertexs[2] = null;
            betweenVertices[0] = false;
            betweenVertices[1] = false;
            currentSegment = 0;
            crashDistance = 99999;
        }

        public void Clear()
        {
            Clear(false);
        }
        #endregion DESTRUCTORS =======================================================

        #region METHODS ==============================================================

        /// <summary>
        /// When leaveCrash is set, the last ortho bearing seen becomes the best one at once, so
        /// GetBearingOrthoReadout reports it without waiting for SetTravelBearing to confirm it.
        /// </summary>
        public void SetLastCutPointForDirectionChange(bool leaveCrash)
        {
            _lastCutPoint.Traverse(0, 9999);
            if (leaveCrash) { _bestOrthoCompassTravelled = _lastOrthoCompassTravelled; }
        }

        /// <summary>
        /// A bearing is trusted only after five consecutive calls return it: the change sets the
        /// count to 0, and the fourth repeat brings it to 4. From then on it becomes the best
        /// bearing if the point has moved more than 0.05 from the recorded point, or if it differs
        /// from the current best. The returned flag stays true until the next calculation clears
        /// it.
        /// </summary>
        public bool SetTravelBearing(float currentTravel, PointD here, bool forwardTravel)
        {
            float orthoCompass = SurveyMaths.GetOrthoBearing(currentTravel);
            if (SurveyMaths.isequal(_lastOrthoCompassTravelled, orthoCompass))
                _orthoCount++;
            else
            {
                _orthoCount = 0;
                _lastOrthoCompassTravelled = orthoCompass;
                _lastCutPoint.Copy(here);
            }


            if (_orthoCount > 3)
            {
                if (_lastCutPoint.Length(here) > 0.05
                    || !SurveyMaths.isequal((double)_lastOrthoCompassTravelled, (double)_bestOrthoCompassTravelled))
                {
                    _bestOrthoCompassTravelled = orthoCompass;
                    _bestPathMatchesDirection = forwardTravel;
                    _lastCutPoint.Copy(here);
                }

                // The flag is raised once when the bearing first settles. It is raised again on
                // every call past eight repeats while the locked heading direction disagrees with
                // forwardTravel.
                if (_orthoCount == 4) { _setPlusOrMinusNow = true; }
                if (_orthoCount > 8 && ciData.IsPathInSameDirectionAsHeadingLocked != forwardTravel) { _setPlusOrMinusNow = true; }
            }

             return _setPlusOrMinusNow;
        }

        public double GetBearingOrthoReadout()
        {
            return _bestOrthoCompassTravelled;
        }

        /// <summary>
        /// Measures from the current vertex. If nothing on the path is locked and the best offset
        /// is invalid, a set turn-lock bearing is cleared and the measurement is repeated; without
        /// one, the indicator is marked too far away and false is returned.
        /// </summary>
        public bool IntersectionPointCircularCutter(DrawAreaControl drawArea, float previousBearingReadout)
        {
            while (true)
            {
                IntersectionPointProcessMain(drawArea, ciData.CurrentOffset, ciData.VertexCurrent, previousBearingReadout);
                if (!PathMng.IsLockedAnythingSet && !ciData.IsBestOffsetDistanceValid())
                {
                    if (ciData.IsTurnLockBearingSet) { ciData.ClearLockedBearing(); continue; }
                    ciData.SetTooFarAway(previousBearingReadout);
                    return false;
                }
                break;
            }
            ciData.SetState(CutState.ShowArrow);
            return true;
        }


        /// <summary>
        /// Tries three candidate vertices and stops at the first one for which
        /// IntersectionPointProcessMain reports an approaching crash. If none succeeds on the first
        /// pass, the insert position is changed and the three are tried again. That retry is
        /// skipped when ChangeInsertPosition fails or a turn-lock bearing has to be cleared. The
        /// method always returns true and saves the final vertex and offset.
        /// </summary>
        public bool IntersectionPointInsertBladeCutter(DrawAreaControl drawArea, float previousBearingReadout)
        {
            int bestVertex = ciData.GetBestVertex();

            // A locked vertex replaces the nearest vertex and also becomes the indicator's current
            // vertex; its bearing is stored as the previous locked bearing.
            if (PathMng.IsLockedVertexSet)
            {
                bestVertex = ciData.VertexCurrent = PathMng.GetLockedVertex();
                ciData.LockedVertexBearingPrevious = PathMng.GetLockedVertexBearingEitherDirection();
            }
            else bestVertex = CurrentTargetPath.GetNearestVertex(ciData.CurrentOffset, 0);


            ArrayList vs = new ArrayList();
            int bv = 0;
            // Entry 2 normally supplies the third candidate. Entry 3 is used instead when entry 2
            // equals the chosen vertex, so the third candidate never repeats the first.
            int[] vertexes = CurrentTargetPath.ResolveVertexs(true, CurrentTargetPath.ResolveVertex(bestVertex - 1));
            vs.Add(bestVertex);
            vs.Add(vertexes[0]);
            if (vertexes[2] == bestVertex) vs.Add(vertexes[3]);
            else vs.Add(vertexes[2]);
            // A loopCount of 0 is the first pass and 1 the retry; setting it to 9 ends both loops.
            int loopCount = 0;

            while (loopCount < 2)
            {
                while (bv < 3)
                {
                    if (IntersectionPointProcessMain(drawArea, ciData.CurrentOffset, (int)vs[bv], previousBearingReadout)) { loopCount = 9; break; }
                    bv++;
                    if (loopCount == 0 && bv == 3)
                    {
                        //didn't get one - try reverse
                        if (!ciData.ChangeInsertPosition()) break;
                        if (ciData.IsTurnLockBearingSet) { ciData.ClearLockedBearing(); break; }
                        bv = 0;
                        break;
                    }
                    if (bv == 3) { loopCount = 9; break; }
                }
                loopCount++;
            }
            PathMng.SaveLastNavVertex(ciData.VertexCurrent, ciData.CurrentOffset);
            return true;
        }


        /// <summary>
        /// Resolves the vertex into three neighbours in the best heading direction and reports an
        /// offset, bearing and crash value for each segment between them. It returns whether the
        /// final offset counts as an approaching crash. It returns false when there is no path,
        /// when the vertex is -1, or when a resolved index is invalid.
        /// </summary>
        bool IntersectionPointProcessMain(DrawAreaControl drawArea, PointD currentInterPoint, int vertex, float previousBearingReadout)
        {
            // Empties the vertex slots first; a stale vertex left in slot 0 would turn the first
            // vertex into a segment end.
            Clear(false);

            if (CurrentTargetPath == null || vertex == -1)
                return false;

            bool allowForLockedVertex = false;
            int v = ciData.VertexFinal = vertex;
            bool hd = ciData.GetBestHeading();
            int[] vertexes = CurrentTargetPath.ResolveVertexs(hd, v);
            VectorPathNode[] nodes = new VectorPathNode[3];
            ciData.PathSegments = PathMng.CurrentVectorPath.GetVertexSegments(vertexes);
            // On an open path, a triple that runs through vertex 0 without being adjacent to it is
            // cut short: {0,4,3} becomes {4,3,-1}, and {3,4,0} becomes {3,4,-1}.
            if (!CurrentTargetPath.IsClosed)
            {
                int a = vertexes[0];
                if (a == 0 && vertexes[1] != a + 1 && vertexes[1] != a - 1)
                {
                    vertexes[0] = vertexes[1];
                    vertexes[1] = vertexes[2];
                    vertexes[2] = -1;
                }
                else
                {
                    a = vertexes[2];
                    if (a == 0 && vertexes[1] != a + 1 && vertexes[1] != a - 1)
                        vertexes[2] = -1;
                }
            }
            if (PathMng.IsLockedVertexSet)
                for (int cr = 0; cr < 3; cr++)
                    if (vertexes[cr] == PathMng.GetLockedVertex())
                    { allowForLockedVertex = true; break; }

            ciData.SetDebug("posall", vertexes[0].ToString() + " " + vertexes[1].ToString() + " " + vertexes[2].ToString());

            for (int k = 0; k < 3; k++)
            {
                int segmentStartVertex = vertexes[k];

                // A missing vertex is skipped on a two-point path, when it is -1, or when it lies
                // past the end; any other invalid index aborts the whole measurement.
                if (!CurrentTargetPath.IsVertex(segmentStartVertex))
                {
                    if (CurrentTargetPath.Count == 2) continue;
                    if (segmentStartVertex == -1) continue;
                    if (CurrentTargetPath.Count <= segmentStartVertex) continue;

                    return false;
                }

                if (k == 2 && vertexes[0] == vertexes[2]) continue;

                double dstToInterPoint = 0;
                double offsetWithin = 0;
                double dstOffsetSideTemp = 0;
                bool lockNow = false;
                float bearingSegment = 0;

                if (nearestSegmentVertexs[0] == null)
                {
                    nearestSegmentVertexs[0] = CurrentTargetPath.GetVertex(segmentStartVertex, true);
                    SurveyMaths.polar(nearestSegmentVertexs[0], currentInterPoint, ref brgToVertexs[k], ref dstToVertexs[k]);
                }
                else
                {
                    nearestSegmentVertexs[1] = CurrentTargetPath.GetVertex(segmentStartVertex, true);
                    SurveyMaths.polar(nearestSegmentVertexs[1], currentInterPoint, ref brgToVertexs[k], ref dstToVertexs[k]);
                }

                nodes[k] = CurrentTargetPath.CurrentNode;

                if (nearestSegmentVertexs[1] != null)
                {
                    ciData.SetDirectDistance(currentInterPoint.Length(nearestSegmentVertexs[0]), currentInterPoint.Length(nearestSegmentVertexs[1]));

                    // When hd is true the segment's node is the later vertex's, otherwise the
                    // earlier vertex's; k=1 gives segment 0 and k=2 gives segment 1.
                    int segmentNumber = k;
                    if (!hd) segmentNumber = k - 1;
                    bool isArc = nodes[segmentNumber].IsArc;
                    char typ = nodes[segmentNumber].Type;
                    float bearingSeg = 0;

                    currentSegment = k - 1;
                    dstOffsetsAbs[currentSegment] = 9999;
                    dstOffsetsSgn[currentSegment] = 9999;
                    bool between = false;

                    if (!isArc)
                    {
                        dstOffsetSideTemp = SurveyMaths.perpoffs(currentInterPoint, nearestSegmentVertexs[0], nearestSegmentVertexs[1],
                            ref dstToInterPoint, ref offsetWithin, ref bearingSegment);

                        bearingSeg = segmentBearings[currentSegment] = bearingSegment;

                        if (PathMng.IsLockedVertexSet)
                        {
                            if (!PathMng.IsOnLockedBearing(segmentBearings[currentSegment], 10))
                                lockNow = true;
                        }

                        // The point counts as between the vertices when dstToInterPoint lies
                        // between 0 and offsetWithin, with 0.0005 of slack at each end.
                        between = dstToInterPoint > -0.0005 && dstToInterPoint < offsetWithin + 0.0005;

                        ciData.SetOffsetCloseBy(dstOffsetsAbs[currentSegment], between, k);

                        if (between || PathMng.IsLockedVertexSet || ciData.IsLockedBearing(bearingSegment))
                        {
                            dstOffsetsAbs[currentSegment] = Math.Abs(dstOffsetSideTemp + PathMng.SecondOffset);
                            dstOffsetsSgn[currentSegment] = dstOffsetSideTemp + PathMng.SecondOffset;
                        }
                        else
                        {
                            // Outside the segment, the distance to the nearer vertex is used and
                            // keeps only the side's sign. Example: vertex distances 3 and 5, a
                            // second offset of 0.5 and a side offset of -2 give 3.5 absolute and
                            // -3.5 signed.
                            double[] tp = new double[] { currentInterPoint.Length(nearestSegmentVertexs[0]), currentInterPoint.Length(nearestSegmentVertexs[1]) };
                            int lower = (tp[0] < tp[1]) ? 0 : 1;
                            dstOffsetsAbs[currentSegment] = tp[lower] + PathMng.SecondOffset;
                            dstOffsetsSgn[currentSegment] = (tp[lower] + PathMng.SecondOffset) * ((dstOffsetSideTemp < -0.001) ? -1 : 1);
                        }

                        if (currentSegment == 1 && PathMng.IsLathe)
                            ciData.SetLastBearingToWork(segmentBearings, dstOffsetsAbs, betweenVertices[0], between);
                        betweenVertices[currentSegment] = between || (PathMng.IsLockedVertexSet && !lockNow);
                    }

                    if (ciData.CrashArrowOverride)
                        crashDistance = Math.Abs(ciData.CrashDistanceOverride);

                    // arcs -----------------------------------------------------------------------------------------------------

                    if (isArc)
                    {
                        // For an arc, the bearing from the centre to the point is turned by -90 on
                        // a clockwise arc and by +90 otherwise. A centre bearing of 30 on a
                        // clockwise arc gives degrees(-60).
                        float bearingTemp = 0;
                        double oo = 0;
                        SurveyMaths.polar(nodes[segmentNumber].CenterPointD, currentInterPoint, ref bearingTemp, ref oo);

                        bearingSeg = bearingTemp = SurveyMaths.degrees((bearingTemp + ((nodes[segmentNumber].IsCW) ? -90 : 90)));
                        bearingSegment = bearingTemp;

                        // The ArcD end vertices are swapped, and the offset sign is flipped, when
                        // heading forward on a clockwise arc or backward on an anticlockwise one.
                        bool inputPointIsOnLeftSide = ((hd && nodes[segmentNumber].IsCW) || (!hd && !nodes[segmentNumber].IsCW));
                        ArcD a = new ArcD(nearestSegmentVertexs[(inputPointIsOnLeftSide) ? 1 : 0], nearestSegmentVertexs[(inputPointIsOnLeftSide) ? 0 : 1], nodes[segmentNumber].CenterPointD);
                        bool withinTemp = false;
                        dstOffsetSideTemp = a.GetOffsetDistanceWithin(currentInterPoint, ref withinTemp);

                        if (inputPointIsOnLeftSide) dstOffsetSideTemp *= -1;
                        
                        dstOffsetsAbs[currentSegment] = Math.Abs(dstOffsetSideTemp + PathMng.SecondOffset);
                        dstOffsetsSgn[currentSegment] = dstOffsetSideTemp + PathMng.SecondOffset;
                        betweenVertices[currentSegment] = withinTemp;
                        segmentBearings[currentSegment] = bearingSegment;
                    }

                    bool isFirstSegment = currentSegment == 0;
                    bool isLastSegment = currentSegment == 1;
                    ciData.SetSegmentOffsets(segmentBearings[currentSegment], bearingSeg, dstOffsetsSgn[currentSegment], typ, betweenVertices[currentSegment], between, currentSegment);

                    // A segment within 10 of the locked bearing sets the locked offset and ends
                    // the walk. A segment is skipped, with its end becoming the next start, when
                    // it is off that bearing while the locked vertex is among the three, or when
                    // it is flagged lockNow.
                    if (PathMng.IsLockedVertexSet && PathMng.IsOnLockedBearing(segmentBearings[currentSegment], 10))
                    { ciData.SetOffsetLocked(dstOffsetsSgn[currentSegment], segmentBearings[currentSegment]); break; }

                    //skip
                    if ((PathMng.IsLockedVertexSet && !PathMng.IsOnLockedBearing(segmentBearings[currentSegment], 10) && allowForLockedVertex) || lockNow)
                    { nearestSegmentVertexs[0] = nearestSegmentVertexs[1]; continue; }

                    bool crashArrowAvailOnLastSegment = ciData.CrashArrowOverride && isLastSegment;

                    // While a crash override is active and its distance counts as approaching, the
                    // last segment reports the override's distance and bearing unless a turn-lock
                    // bearing is set. The first segment reports its signed offset.
                    if (ciData.CrashArrowOverride && ciData.IsCrashApproachingFar(crashDistance))
                    {
                        double crashDist = dstOffsetsSgn[currentSegment];
                        if (crashDist > ciData.DistanceForCrashToBeDetected) crashDist = crashDistance;
                        if (isLastSegment && !ciData.IsTurnLockBearingSet) ciData.SetOffsetCrashOffset(crashDistance, ciData.CrashBearingOverride, crashDistance);
                        
                        if (!ciData.CrashArrowOverride && ciData.IsCrashApproachingFar(crashDist))
                            ciData.SetOffsetCrashOffset(crashDist, segmentBearings[currentSegment], crashDist);
                        else if (isFirstSegment) ciData.SetOffsetOnly(dstOffsetsSgn[currentSegment], segmentBearings[currentSegment]);
                        
                    }
                    else if (betweenVertices[currentSegment] || isFirstSegment || crashArrowAvailOnLastSegment)
                    {
                        // NORMAL CASE
                        if (betweenVertices[currentSegment])
                            ciData.SetOffsetOnly(dstOffsetsSgn[currentSegment], segmentBearings[currentSegment]);
                        else if (isFirstSegment)
                        {
                            if (betweenVertices[currentSegment])
                                ciData.SetOffsetOnly(dstOffsetsSgn[currentSegment], segmentBearings[currentSegment]);
                            else
                            {
                                //SAFE CASE FOR CUTTING IN REVERSE
                                if (!PathMng.UnderCutNow && !ciData.DoubleUnderCutOverride)
                                {
                                    ciData.SetOffsetOnly(ciData.DistanceDirect, segmentBearings[currentSegment]);
                                }
                                else ciData.SetSignedOffsetAndBearing(dstOffsetsSgn[currentSegment], segmentBearings[currentSegment]);
                            }
                        }
                        else
                        {
                            // This branch is reached only on the last segment, through the crash
                            // override, outside its extent; on a lathe its absolute offset feeds
                            // the crash-only readout.
                            if (!lockNow && PathMng.IsLathe)
                                ciData.SetOffsetCrashOnly(dstOffsetsAbs[currentSegment], segmentBearings[currentSegment]);
                        }
                    }
                    nearestSegmentVertexs[0] = nearestSegmentVertexs[1];
                }
            }

            // The path manager then updates the offset change. The indicator settles scale,
            // bearing and undercut side using the pending sign flag, which is then cleared.
            PathMng.GetOffsetChangeNow(ciData, currentInterPoint);
            ciData.SetScaleBearingAndUnderCutPortOrStarboard(!CurrentTargetPath.OffsetPositive, _bestPathMatchesDirection, PathMng.Nav.VertexTravelForward, PathMng.IsLathe, _setPlusOrMinusNow);

            _setPlusOrMinusNow = false;
            return ciData.IsCrashApproachingFar(ciData.OffsetDistance);
        }

        #endregion METHODS ===========================================================

        #region PROPERTIES ===========================================================

        public CutPathBase CurrentTargetPath { get { return PathMng.CurrentTargetPath; } }
        #endregion PROPERTIES ========================================================
    }

}
