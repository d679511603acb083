/*
 * Tracks a cutter outline against offset copies of drawn geometry and works out, on each update,
 * where the cutter is about to meet or has already crossed the current target path.
 * LoadDesignPaths chains drawing lines and arcs into DrawPath objects, TrackerStart offsets them,
 * and LoadTargetPaths turns the offsets into CutPathBase target paths and creates a fresh
 * PathNavigator in Nav. GetClosestPath and ChangeTargetPath pick the target, and
 * GetCorrectedIntersectionPoints then runs GetCorrectedIntersectionPointWorker followed by a chain
 * of filters. Those steps fill and prune cutPointPositionsByVertex, the vertex-keyed map of best
 * cut positions, and return it. Locked-vertex, circle-search and guide-box state held in fields
 * and in Nav decide which candidates survive, so Nav and a target path must be loaded before
 * positions are requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.Drawing;
using CommonSettings;
using JaltaRa;
using JaltaRa.Paths;

namespace DrawTools
{
    public class CutPathManager : IDisposable
    {
        /// <summary>
        /// DrawPath objects chained from drawing lines and arcs by LoadDesignPaths. TrackerStart
        /// offsets the ones marked ValidOffsetPath, and Clear disposes and empties them.
        /// </summary>
        private ArrayList designPaths = new ArrayList();
        /// <summary>
        /// CutPathBase paths built by LoadTargetPaths from the offset DrawPaths. GetClosestPath
        /// picks the tracking target from the ones that are not display-only, and ChangeDisplayPath
        /// picks the drawn one from the whole list.
        /// </summary>
        private ArrayList targetPaths = new ArrayList();
        /// <summary>
        /// Path returned by CurrentDrawnPath. Only ChangeDisplayPath sets it, and mills and
        /// circular cutters read vertices from it instead of from the target path.
        /// </summary>
        private CutPathBase currentVisiblePath;
        /// <summary>
        /// The path that all intersection work measures against. ChangeTargetPath replaces it, and
        /// ResetTarget and Clear set it to null, so GetCorrectedIntersectionPoints must not run
        /// until a target has been chosen again.
        /// </summary>
        private CutPathBase currentTargetPath;
        /// <summary>
        /// Cutter outline as SymbolEdge items (lines, arcs and full circles), each placed relative
        /// to a centre point passed in at query time. SetCutEdges replaces the list and
        /// ReverseToolPaths rebuilds it in reverse order.
        /// </summary>
        private ArrayList toolEdges = new ArrayList();
        /// <summary>
        /// Offset tracker used by IsLockedVertexReadyToRelease. Null means no movement outside the
        /// guide box is being watched yet.
        /// </summary>
        private PositionChange guideBoxPositionChange;
        /// <summary>
        /// Cutter centre from the last GetTrackerEntities call or lathe update. GetTrackerEntities
        /// moves its outline by the difference from this point, and the guide-box and path-lock
        /// checks read it.
        /// </summary>
        private JaltaRa.PointD lastCurrentCentre = new JaltaRa.PointD();
        private JaltaRa.PointD OverCutPerpOffsetPoint = new PointD();

        /// <summary>
        /// Collects up to two cut points and an under-cut state during one run of
        /// GetCorrectedIntersectionPointWorker; it is cleared at the start of every run.
        /// </summary>
        private PositionManager toolPosMng = new PositionManager(2);
        /// <summary>
        /// Longest lines-only perimeter seen by PreparePath since the last reset. It starts just
        /// above zero and drives the segment-length doubling in SetOffsetAndSegmentLength.
        /// </summary>
        private double longestPathLength = 0.000001;
        /// <summary>
        /// Segment length worked out by SetOffsetAndSegmentLength; LoadTargetPaths sets its own
        /// value before passing it to CutPathBase.CopyPath.
        /// </summary>
        double maxsegmentlength;
        /// <summary>
        /// pathMissingCount counts GetClosestPath calls made while no target paths exist.
        /// RebuildTargetPathsRequired becomes true once the count passes pathMissingLimit and there
        /// are still no tracking paths.
        /// </summary>
        private int pathMissingLimit = 10;
        private int pathMissingCount = 0;
        /// <summary>
        /// pathHitCount counts consecutive ChangeTargetPath calls for the path whose UID is held in
        /// pathHitIndex. Passing pathHitLimit can set PathLocked.
        /// </summary>
        private int pathHitLimit = 10;
        private int pathHitCount = 0;
        private int pathHitIndex = -1;
        /// <summary>
        /// Machine type stored by SetCutEdges. IsMill, IsLathe and IsCutStation read it, and it
        /// decides the offset key style and the cutter type.
        /// </summary>
        private CommonSettings.CSconstants.MachineType _machineType;
        /// <summary>
        /// Outline fill colour as comma-separated RGB text. SetCutEdges replaces it from the cutter
        /// symbol, and GetTrackerEntities uses it to fill the tracker polyline.
        /// </summary>
        private string fillColorRGB = "255, 100, 100";
        /// <summary>
        /// Cutter width divided by this factor gives the guide box width, so a 10-unit cutter gives
        /// a 4-unit box; GetGuideBoxWidth raises any result below 2 to 2.
        /// </summary>
        public const float GUIDE_BOX_WIDTH_FACTOR = 2.5f;
        /// <summary>
        /// Corner of the guide box that sits at the insert point. InsertPositionCount is not a
        /// position; it only sizes the cornercounts array.
        /// </summary>
        public enum BoxInsertPosition { BottomLeft, BottomRight, TopLeft, TopRight, InsertPositionCount };
        /// <summary>
        /// Unsorted candidate positions recorded by SaveLastOffsetAndPosition during one worker
        /// run. GetBestOffsetPosition thins out equal-distance entries and chooses from this list
        /// when the vertex map is empty.
        /// </summary>
        List<CutPosition> cutPointPositions = new List<CutPosition>();
        /// <summary>
        /// Best cut position for each target-path vertex index. Every
        /// GetCorrectedIntersectionPoints call rebuilds it, most private helpers read or change it,
        /// and the caller receives this same instance.
        /// </summary>
        SortedList<int, CutPosition> cutPointPositionsByVertex = new SortedList<int, CutPosition>();
        /// <summary>
        /// Travel bearings hold 9999 until SaveLastNavBearing stores the raw bearing, the
        /// readout-matched bearing and the navigator's averaged bearing. Most intersection tests
        /// use the averaged one.
        /// </summary>
        public float LastTravelBearingAvg = 9999;
        public float LastTravelBearingActual = 9999;
        public float LastTravelBearingReadout = 9999;
        /// <summary>
        /// Navigator created by LoadTargetPaths and closed by ExportNavData. It holds the
        /// locked-vertex, step-window, extents and guide-box state, and many methods here
        /// dereference it without a null test.
        /// </summary>
        public JaltaRa.PathNavigator Nav;
        /// <summary>
        /// Candidates for the current update, one slot per entry of the vertSegments array built by
        /// LoadVertexPointsForTests. A null slot means there was no segment or no result.
        /// </summary>
        CutPosition[] adjustPointPositions;
        /// <summary>
        /// Set just before each AcceptOffsetDistance call to say whether the candidate came from a
        /// perpendicular projection. AcceptOffsetDistance and SaveLastOffsetAndPosition copy it
        /// into the positions they store.
        /// </summary>
        private bool chosenOffsetIsPerpendicular = true;
        /// <summary>
        /// Distance of the last accepted offset. Each worker run resets it to 99999, and
        /// AcceptOffsetDistance treats any value above 99990 as "nothing taken yet".
        /// </summary>
        double lastOffsetDistance;
        /// <summary>
        /// Tag recording which AcceptOffsetDistance branch stored the last offset (logIx plus 100
        /// up to 500). It is copied into CutPosition.LogIX.
        /// </summary>
        int lastOffsetDistanceLogIX;
        /// <summary>
        /// UnderCutNow is true when the worker recorded at least one cut, meaning a cutter edge
        /// crosses the target path. InsideArc holds the result of the last candidate load.
        /// </summary>
        public bool UnderCutNow = false;
        public bool InsideArc = false;
        /// <summary>
        /// When set, GetClosestPath and ChooseSelectionIndex work through the nearby paths in turn
        /// instead of always returning the nearest one.
        /// </summary>
        public bool AllPathSearch = false;
        public bool PathLocked = false;
        /// <summary>
        /// Locked-vertex state written by SetLockedVertex: the vertex index (the last index when
        /// vertex 0 of a closed path is chosen), up to two line bearings, the number of bearings
        /// expected (LockedCountMax), the number drawn so far (LockedCount), and which bearing is
        /// current (LockedBearingIndex, 1 or 2).
        /// </summary>
        protected int LockedVertexClosed = -1;
        protected double LockedVertexBearing1 = 9999;
        protected double LockedVertexBearing2 = 9999;
        protected int LockedCountMax = 2;
        protected int LockedCount = 0;
        protected int LockedBearingIndex = 1;
        /// <summary>
        /// Segment identifier passed by ref to GetNearestLineBearingFromVertex.
        /// IsOnLockedBearingAny(CutPosition) tests candidates against it through IsVertexInSegment.
        /// </summary>
        protected int LockedID = 0;
        public bool IsTrackerOrBitmap = false;
        public bool ClickLock = false;
        public bool ResetOffsetPoint = false;
        /// <summary>
        /// True for a lock made by a direct click and false for an automatic guide-box lock.
        /// ClearLockedVertex clears a hard lock only when told to.
        /// </summary>
        public bool LockedHard = false;
        public bool RecentDirectionChange = false;
        public bool ShowCutPath = false;
        /// <summary>
        /// Cutter symbol orientation flags set by SetCutEdges. SymRegularTopLeft breaks ties in
        /// GetCompassIntersectionPoints, and SymTurningTopLeft chooses the circular guide-box
        /// placement.
        /// </summary>
        private bool SymRegularTopLeft = true;
        private bool SymTurningTopLeft = true;
        ArrayList TrackerEntities = new ArrayList();
        /// <summary>
        /// A cutterType of None makes the worker return without positions. targetStyle chooses
        /// between the lathe and mill key layouts in GetAllPathAttributes.
        /// </summary>
        private CutterTypes cutterType = CutterTypes.None;
        private CutterTargetStyle targetStyle = CutterTargetStyle.None;
        /// <summary>
        /// Offset typed by the user. GetAllPathAttributes replaces a zero value with 0.001 in this
        /// field.
        /// </summary>
        private double EnteredOffset = 0.0;
        /// <summary>
        /// Cutter diameter or width stored by SetDiameter. It sets the guide box size, the distance
        /// that resets selections, and the distance test for PathLocked.
        /// </summary>
        private double CutterDiameterOrWidth = 0.0;
        /// <summary>
        /// currentCutterPathOffset holds the offset last passed to SetOffsetAndSegmentLength.
        /// CurrentOffsetToPath holds the indicator's smallest offset and scales the sideways probe
        /// in SetCutterArcIntersect.
        /// </summary>
        private double currentCutterPathOffset = 0.0f;
        private double CurrentOffsetToPath = 0.0;

        /// <summary>
        /// Next segment identifier. CopyPath advances it through a ref argument, so identifiers
        /// stay unique across all loaded target paths.
        /// </summary>
        public int NextLineSegmentID = 90000;
        /// <summary>
        /// Four corners reused by every GetGuideBoxCorners call. Callers receive this array itself,
        /// so a later call overwrites what an earlier caller is holding.
        /// </summary>
        private PointD[] GuideBoxCorners;
        /// <summary>
        /// Counts how often each insert corner has been chosen; TrackerStart sets them all back to
        /// zero.
        /// </summary>
        int[] cornercounts = new int[(int)BoxInsertPosition.InsertPositionCount];
        /// <summary>
        /// IDs of the segments registered by SetLockedVertextCount since LockedCount was last zero;
        /// IsLockedSegment searches this list.
        /// </summary>
        List<long> LockedSegmentIDs = new List<long>();
        /// <summary>
        /// Path indexes already handed out by ChooseSelectionIndex during an all-path search. The
        /// set is emptied once every index has been used, or when the centre moves more than half
        /// the cutter width.
        /// </summary>
        protected SortedList<int, bool> SelectionsUsed = new SortedList<int, bool>();
        protected JaltaRa.PointD LastCentUsedForSelection = new JaltaRa.PointD();
        /// <summary>
        /// Added to both line distances in the worker before the validity tests.
        /// </summary>
        public double SecondOffset = 0;
        /// <summary>
        /// Point numbers of the last touched line. IsLockedLineSet needs the first two to be
        /// non-zero, and LoadDesignPathsStep2Line looks for the line that has both.
        /// </summary>
        public uint[] LineSearchPoints = null;
        /// <summary>
        /// Circle and arc entities cached by LoadCircles. SetNearestCircleOrArc casts every element
        /// to Draw2PointArc, so the list may hold nothing else.
        /// </summary>
        public List<Entity> CircleSearchCentrePoints = new List<Entity>();
        /// <summary>
        /// Entity ID of the chosen circle or arc (-1 when none), with CircleSearchId holding the
        /// UID of the design path built for it; ClearCircleSearch resets both.
        /// </summary>
        public long CircleSearchEntityId = -1;
        public long CircleSearchId = -1;
        /// <summary>
        /// Record of the entity last touched. Its TouchCount picks the mill key layout in
        /// GetAllPathAttributes and gates the arc search in SetNearestCircleOrArc.
        /// </summary>
        CutTouchPosition lastTouchPos = null;

        public CutPathManager()
        {

        }
        /// <summary>
        /// Disposal clears with disposing set, which also closes Nav and drops it.
        /// </summary>
        public void Dispose()
        {
            Clear(true);
        }
        /// <summary>
        /// Disposes every design and target path and forgets the visible path, the target path, the
        /// cutter outline list, the tracker polyline and any path lock. With disposing set, Nav is
        /// closed and set to null, so LoadTargetPaths has to run again before tracking can resume.
        /// </summary>
        public void Clear(bool disposing)
        {
            foreach (DrawPath stringPath in designPaths)
            {
                stringPath.Dispose();
            }
            designPaths.Clear();

            foreach (CutPathBase stringPath in targetPaths)
            {
                stringPath.Dispose();
            }
            targetPaths.Clear();
            currentVisiblePath = null;
            currentTargetPath = null;

            toolEdges.Clear();
            TrackerEntities.Clear();
            PathLocked = false;
            // Puts the length back to its starting value so PreparePath measures the next set of
            // paths from scratch.
            longestPathLength = 0.000001;
            if (disposing)
            {
                ExportNavData();

                Nav = null;
            }
        }

        /// <summary>
        /// Drops the target and the path lock, so the next ChangeTargetPath call accepts any path
        /// and starts its hit count again.
        /// </summary>
        public void ResetTarget()
        {
            currentTargetPath = null;
            PathLocked = false;
        }

        /// <summary>
        /// Same as Clear(false), so Nav survives; the method reports true in every case.
        /// </summary>
        public bool ResetDisplay()
        {
            Clear(false);
            return true;
        }
        /// <summary>
        /// Main per-update entry point: returns the vertex-keyed cut positions for the cutter at
        /// ciData.CurrentCentre. The worker seeds the map from the cutter edges. Up to four
        /// segments around the current or locked vertex are then tested, filtered by the arc,
        /// circular-cutter or general rules, merged through UpdateOrAddToBestPositions, checked for
        /// double under-cuts and purged. Nav and CurrentTargetPath must both be set. The SortedList
        /// returned is the field itself, so its contents change on the next call.
        /// </summary>
        public SortedList<int, CutPosition> GetCorrectedIntersectionPoints(CutIndicatorBase ciData)
        {
            // Lathe only: the tracker-centre field follows the indicator, so guide-box placement
            // uses this update's centre.
            if (IsLathe)
            {
                lastCurrentCentre.Copy(ciData.CurrentCentre);
            }

            // Stored for SetCutterArcIntersect, which probes sideways by 1.2 times this distance.
            CurrentOffsetToPath = ciData.GetSmallestOffsetDistance();

            GetCorrectedIntersectionPointWorker(ciData);

            ciData.SetInsertVector(0, 0, 0.0, false, false);

            if (IsLathe)
            {
                // On a lathe, snaps the offset point to a cutter edge end that lines up in X or Y
                // with the display position. When the point moves, the current vertex becomes the
                // one nearest the snapped point.
                if (SetIntersectionPointForStraightEdges(ciData.CutterOffsetPointD, ciData))
                {
                    ciData.VertexCurrent = CurrentTargetPath.GetNearestVertex(ciData.CutterOffsetPointD, 0.0);
                }

                // Applies the same snap to each stored position. The snapped point replaces the
                // stored one only when its path distance is less than 0.005 greater (a stored
                // 1.000 allows anything under 1.005), or when the offset is not on an edge.
                if (cutPointPositionsByVertex.Count > 0)
                {
                    foreach (int key in cutPointPositionsByVertex.Keys)
                    {
                        CutPosition cp = cutPointPositionsByVertex[key];
                        JaltaRa.PointD pt = cp.GetPointD();
                        ciData.IsPositionOnExtents(pt);
                        if (SetIntersectionPointForStraightEdges(pt, ciData))
                        {
                            double[] ds = { CurrentTargetPath.GetDistanceFrom(cp.GetPointD()), CurrentTargetPath.GetDistanceFrom(pt) };
                            if (ds[0] + 0.005 > ds[1] || !ciData.CurrentOffsetOnEdge)
                            {
                                ciData.IsPositionOnExtents(pt);
                                cp.SetPosition(pt);
                            }
                        }
                    }
                }
            }

            // Works out which of two locked bearings the cutter is nearer before any candidate is
            // tested.
            UpdateLockedVertex(ciData.CutterOffsetPointD);

            // With no under-cut and no lock, only positions within 0.005 of the shortest direct
            // distance stay in the map.
            if (!UnderCutNow && !IsLockedVertexSet)
            {
                RemoveUnwantedSecondPositions();
            }

            // crashRanges[0] is the early crash distance, or the direct distance of the first
            // stored position when that position is point-to-point; crashRanges[1] is the step
            // window. Both ranges limit how far away a candidate may be and still count.
            double distance = ciData.GetCrashToBeDetectedEarlyAdjustedDistance();
            double width = distance;
            if (cutPointPositionsByVertex.Count > 0 && cutPointPositionsByVertex.Values[0].IsPointToPoint)
            {
                width = cutPointPositionsByVertex.Values[0].DistanceDirect;
            }
            double[] crashRanges = { width, ciData.StepDistanceWindow };
            adjustPointPositions = null;
            int[] verts = null;
            JaltaRa.Paths.VectorPathSegment[] vertSegments = null;
            double bestDistance = CutPosition.HIGH_VALUE_OFFSET;
            JaltaRa.PointD pedalPoint = new JaltaRa.PointD();
            // A locked vertex with both bearings drawn replaces the indicator's vertex as the
            // centre of the segment search.
            int vertexUsed = IsLockedVertexSet && IsLockedVertexDoubleBearingVisible ? Nav.LockedVertex : ciData.VertexCurrent;


            // this gets a collection of four keys to the nearby vertex segments
            LoadVertexPointsForTests(ref adjustPointPositions, ref verts, ref vertSegments, vertexUsed, 4, Nav.VertexTravelForward);
            // With a turn-lock bearing set, the first stored position is dropped unless its
            // bearing matches that bearing within 0.005 in either direction.
            if (ciData.IsTurnLockBearingSet)
            {
                if (!IsPosByVertEmpty())
                {
                    RemoveFinalPosition(ciData.TurnLockBearing);
                }
            }
            // Under-cut: keeps only stored positions whose segment contains the current vertex,
            // then tests the first three segment slots with the under-cut rules.
            if (UnderCutNow)
            {
                RemoveUnwantedSecondPositions(ciData.VertexCurrent);

                InsideArc = LoadBetterPathUnderCutPositions(adjustPointPositions, verts, vertSegments, 4, ciData.CurrentCentre, distance, crashRanges, ciData);
            }
            else
            {
                InsideArc = LoadBetterPathPositions(adjustPointPositions, verts, vertSegments, ciData.CurrentCentre, distance, crashRanges);
            }
            // A chosen circle-search entity already counts as an arc nearby; later branches may
            // set the flag as well.
            ciData.LockArcNearby = !(CircleSearchEntityId == -1);
            if (IsLathe)
            {
                RemoveBadPositionsAndSetOrtho(ciData);
            }

            // Inside an arc, arc candidates are marked as under-cut segments. If the nearest arc
            // candidate is closer than the nearest line candidate, line candidates are invalidated
            // unless they are intersection segments within the early crash distance. Example: an
            // arc at 1.2 and a line at 3.0 keep the line only if it intersects and 3.0 lies within
            // that distance.
            if (InsideArc)
            {
                ciData.LockArcNearby = true;
                ciData.CurrentSegmentsOrtho = false;

                double arcDistance = 9999;
                double lineDistance = 9999;

                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null)
                    {
                        if (adjustPointPositions[ix].IsArc)
                        {
                            if (adjustPointPositions[ix].DistanceDirect < arcDistance)
                            {
                                arcDistance = adjustPointPositions[ix].DistanceDirect;
                            }
                            if (UnderCutNow)
                            {
                                adjustPointPositions[ix].IsUnderCutSegment = UnderCutNow;
                            }
                            else
                            {
                                adjustPointPositions[ix].SetSegmentIsUnderCut();
                            }
                        }
                        else if (adjustPointPositions[ix].DistanceDirect < lineDistance)
                        {
                            lineDistance = adjustPointPositions[ix].DistanceDirect;
                        }
                    }
                }
                if (arcDistance < lineDistance)
                {
                    for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                    {
                        if (adjustPointPositions[ix] != null && !adjustPointPositions[ix].IsArc)
                        {
                            if (!adjustPointPositions[ix].IsIntersectionSegment || adjustPointPositions[ix].DistanceDirect > ciData.DistanceForCrashToBeDetectedEarly)
                            {
                                adjustPointPositions[ix].SetInvalid();
                            }
                        }
                    }
                }
            }
            else if (IsCutterCircular)
            {
                int count = 0;
                double[] bearings = new double[2];
                double[] distances = new double[2];
                JaltaRa.PointD pt = new JaltaRa.PointD();
                int keepIX = -1;

                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid && adjustPointPositions[ix].IsSegmentPerpendicular)
                    {
                        if (count == 0)
                        {
                            distances[0] = adjustPointPositions[ix].DistanceDirect;
                            bearings[0] = adjustPointPositions[ix].BearingTravel;
                            pt.Copy(adjustPointPositions[ix].GetPointD());
                            keepIX = ix;
                        }
                        else if (count == 1)
                        {
                            distances[1] = adjustPointPositions[ix].DistanceDirect;
                            if (!pt.IsEqual(adjustPointPositions[ix].GetPointD())
                               || !SurveyMaths.issamebearingbothdirections(bearings[0], (double)adjustPointPositions[ix].BearingTravel, 0.05)
                               || Math.Abs(distances[1] - distances[0]) > ciData.StepDistance * 2)
                            {
                                break;
                            }
                            double dst = vertSegments[ix].GetNearestArcLinePointDistance(adjustPointPositions[ix].GetPointD());
                            if (!ciData.IsCrashApproaching(dst * 2)
                               || SurveyMaths.issamebearing(bearings[0], (double)adjustPointPositions[ix].BearingTravel, 0.05))
                            {
                                break;
                            }
                            ciData.LockSlotEndNow = true;
                            adjustPointPositions[ix].IsIntersectionSegment = true;
                            adjustPointPositions[ix].DistanceDirect = dst;
                            adjustPointPositions[keepIX].IsIntersectionSegment = false;
                            break;
                        }
                        count++;
                    }
                }
            }
            else
            {
                // General case: each valid candidate is moved to the nearest point on the cutter
                // outline when that point is more than 0.005 away, then measured to the target
                // path. The closest candidate becomes the pedal point. Under a temporary lock,
                // candidates on the locked bearing go straight into the map.
                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid)
                    {

                        if (adjustPointPositions[ix].IsArc)
                        {
                            if (adjustPointPositions[ix].IsIntersectionSegment || adjustPointPositions[ix].IsSegmentPerpendicular)
                            {
                                ciData.LockArcNearby = true;
                            }
                        }
                        CutPosition pdt = adjustPointPositions[ix];
                        JaltaRa.PointD iPt = GetNearestPointOnCutter(pdt.GetPointD(), ciData.CurrentCentre);
                        if (iPt.Length(pdt.GetPointD()) > 0.005)
                        {
                            pdt.SetPosition(iPt);
                        }
                        adjustPointPositions[ix].DistanceToPath = CurrentTargetPath.GetDistanceFrom(adjustPointPositions[ix].GetPointD());
                        if (adjustPointPositions[ix].DistanceToPath < bestDistance)
                        {
                            bestDistance = adjustPointPositions[ix].DistanceToPath;
                            pedalPoint.Copy(adjustPointPositions[ix].GetPointD());
                        }
                        if (IsLockedVertexTempSet && Nav.IsOnLockedBearing(adjustPointPositions[ix].BearingTravel))
                        {
                            UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                        }
                    }
                }

                // Prunes the map one entry per pass and restarts the foreach after each removal,
                // since a SortedList must not change while its keys are being enumerated.
                // RemoveAtVert refuses once no valid candidates remain, which ends the loop.
                // Without locks, an entry farther from the path than the best candidate is removed
                // when it lies beyond the early crash distance from the path or from the pedal
                // point. With a turn lock, entries more than 5 off that bearing are removed.
                while (cutPointPositionsByVertex.Count > 0)
                {
                    bool more = false;
                    foreach (int key in cutPointPositionsByVertex.Keys)
                    {
                        CutPosition cutposition = cutPointPositionsByVertex[key];

                        if (!IsLockedAnythingSet && !IsLockedVertexTempSet)
                        {
                            cutposition.DistanceToPath = CurrentTargetPath.GetDistanceFrom(cutposition.GetPointD());

                            if (cutposition.DistanceToPath > bestDistance)
                            {
                                if ((cutposition.DistanceToPath > ciData.DistanceForCrashToBeDetectedEarly) || (pedalPoint.Length(cutposition.GetPointD()) > ciData.DistanceForCrashToBeDetectedEarly))
                                {
                                    more = RemoveAtVert(key);
                                    break;
                                }
                            }
                            if (ciData.IsTurnLockBearingSet)
                            {
                                if (!SurveyMaths.issamebearingbothdirections((double)ciData.TurnLockBearing, (double)cutposition.BearingTravel, 5))
                                {
                                    more = RemoveAtVert(key);
                                    break;
                                }
                            }
                        }
                    }
                    if (!more)
                    {
                        break;
                    }
                }
            }
            // Removes invalidated entries before the merge step.
            PurgeCutPointPositionsByVertex();
            // A hard lock skips the merge, so the map keeps what the worker found.
            if (!IsLockedVertexSetHard)
            {
                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid)
                    {
                        // Soft lock: a candidate on either locked bearing is merged at once when
                        // the map is empty or the candidate is within the crash width, skipping
                        // the other tests.
                        if (IsLockedVertexSetSoft && IsOnLockedBearingAny(adjustPointPositions[ix]))
                        {
                            if (cutPointPositionsByVertex.Count == 0 || adjustPointPositions[ix].IsCrashApproaching(width))
                            {
                                UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                                continue;
                            }
                        }

                        if (adjustPointPositions[ix].IsValid)
                        {
                            // Passes the navigator the centre, candidate and offset point that the
                            // following sweep test uses.
                            Nav.SetIntersectionPoints(ciData.CurrentCentre, adjustPointPositions[ix].GetPointD(), ciData.CutterOffsetPointD);
                            // A plain line candidate, neither arc nor intersection, that the
                            // cutter outline would not sweep into is taken only when the map is
                            // empty and no turn lock, circular cutter or two-bearing lock is
                            // active. If the map already has entries, it is invalidated.
                            if (!adjustPointPositions[ix].IsArc && !adjustPointPositions[ix].IsIntersectionSegment && !IsCutterLinePerpIntersectionPoint(vertSegments[ix], width))
                            {
                                if (!ciData.IsTurnLockBearingSet && !IsCutterCircular && !IsLockedVertexDoubleBearingVisible)
                                {
                                    if (cutPointPositionsByVertex.Count == 0)
                                    {
                                        UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                                    }
                                    else
                                    {
                                        adjustPointPositions[ix].SetInvalid();
                                    }
                                }
                            }
                            else if (cutPointPositionsByVertex.Count > 0)
                            {
                                if (cutPointPositionsByVertex.Values[0].IsEqual(adjustPointPositions[ix]))
                                {
                                    if (adjustPointPositions[ix].IsIntersectionSegment || adjustPointPositions[ix].IsArc)
                                    {
                                        cutPointPositionsByVertex.RemoveAt(0);
                                        UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                                    }
                                }
                                else if (!adjustPointPositions[ix].IsCrashApproaching(width))
                                {
                                    adjustPointPositions[ix].SetInvalid();
                                }
                            }

                            // Arc candidates that do not intersect are dropped unless the cutter
                            // is inside an arc. Under a soft lock, arcs and off-bearing
                            // intersections that the sweep test reports as hits ask for the locked
                            // vertex to be redrawn.
                            if (adjustPointPositions[ix].IsValid)
                            {
                                if (adjustPointPositions[ix].IsArc)
                                {
                                    if (IsLockedVertexSetSoft)
                                    {
                                        ciData.RedrawNowLockedVertex = true;
                                    }
                                    if (!adjustPointPositions[ix].IsIntersectionSegment && !InsideArc)
                                    {
                                        adjustPointPositions[ix].SetInvalid();
                                    }
                                }
                                else if (adjustPointPositions[ix].IsIntersectionSegment)
                                {
                                    if (IsLockedVertexSetSoft && !IsOnLockedBearing(adjustPointPositions[ix].BearingTravel) && IsCutterLinePerpIntersectionPoint(vertSegments[ix], width))
                                    {
                                        ciData.RedrawNowLockedVertex = true;
                                    }
                                }
                            }

                            if (adjustPointPositions[ix].IsValid)
                            {
                                UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                            }
                        }
                    }
                }
            }

            // Double under-cut handling applies to shaped cutters only. It needs at least two
            // under-cut candidates, one of them on the current vertex, and a non-empty map.
            if (!IsCutterCircular)
            {
                SortedList<int, bool> keys = GetDoubleUnderCutKeys(ciData.VertexCurrent);
                if (keys.Count > 1 && cutPointPositionsByVertex.Count > 0)
                {
                    // Skipped when a turn lock already matches the first entry's bearing.
                    // Otherwise, a turn lock keeps only the candidate on its bearing. Without a
                    // turn lock, the second of two under-cut map entries is removed and, unless
                    // the segments are orthogonal, SetBestUnderCutFinal moves the first.
                    if (!ciData.IsTurnLockBearingSet || !SurveyMaths.issamebearingbothdirections((double)ciData.TurnLockBearing, (double)cutPointPositionsByVertex.Values[0].BearingTravel, 0.005))
                    {
                        if (ciData.IsTurnLockBearingSet)
                        {
                            SetDoubleUnderCutPosition(keys, ciData.TurnLockBearing);
                        }
                        else
                        {
                            if (cutPointPositionsByVertex.Count > 1)
                            {
                                RemoveDoubleUnderCutPosition(keys);
                            }
                            if (!ciData.CurrentSegmentsOrtho)
                            {
                                SetBestUnderCutFinal(keys, ciData);
                            }
                        }
                    }
                }
                // Counts the map entries that stay acceptable while the offset is on an edge. When
                // no lock is set, each entry is snapped onto the cutter and invalidated if it is
                // both farther from the path than the best candidate and farther than three crash
                // widths (a crash width of 2 gives 6). Invalidated entries take back their count.
                int allowedCounter = 0;
                if (ciData.CurrentOffsetOnEdge)
                {
                    foreach (int key in cutPointPositionsByVertex.Keys)
                    {
                        CutPosition cutPointPositionByVertex = cutPointPositionsByVertex[key];
                        if (!IsLockedVertexTempOrNormalSet)
                        {
                            JaltaRa.PointD pt = GetNearestPointOnCutter(cutPointPositionByVertex.GetPointD(), ciData.CurrentCentre);
                            if (pt.Length(cutPointPositionByVertex.GetPointD()) > 0.005)
                            {
                                cutPointPositionByVertex.SetPosition(pt);
                            }

                            cutPointPositionByVertex.DistanceToPath = CurrentTargetPath.GetDistanceFrom(cutPointPositionByVertex.GetPointD());
                            double dst = crashRanges[0] * 3;
                            if (cutPointPositionByVertex.DistanceToPath > bestDistance && cutPointPositionByVertex.DistanceToPath > dst)
                            {
                                cutPointPositionByVertex.SetInvalid();
                                allowedCounter--;
                            }
                        }
                        allowedCounter++;
                    }
                }

                // With two locked bearings drawn and more than one acceptable entry, only the
                // nearest entry is kept.
                if (allowedCounter > 1 && IsLockedVertexDoubleBearingVisible)
                {
                    ciData.CurrentOffsetOnEdge = true;
                    VetCutPointPositionsByVertex();
                }
            }

            // ordered maps a scaled distance to an index in the purged map, for the circular
            // trimming below.
            SortedList<int, int> ordered = PurgeCutPointPositionsByVertex();

            // If nothing survived, every non-null candidate is offered to the map again as a
            // fallback.
            if (cutPointPositionsByVertex.Count == 0)
            {
                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null)
                    {
                        UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                    }
                }

            }
            else if (IsCutterCircular)
            {
                // Circular cutter with more than two entries: walks from the farthest entry
                // inward, invalidating entries that are not intersections until two remain; index
                // 0, the nearest, is never removed here. Example: distances 0.5, 1, 2 and 3 with
                // no intersections lose 3 and then 2.
                if (ordered.Count > 2)
                {
                    int remaining = ordered.Count;
                    for (int ix = ordered.Keys.Count - 1; remaining > 2 && ix > 0; ix--)
                    {
                        int key = ordered.Keys[ix];

                        CutPosition cp = cutPointPositionsByVertex.Values[ordered[key]];
                        if (!cp.IsIntersectionSegment)
                        {
                            cp.SetInvalid();
                            remaining--;
                        }
                    }
                    ordered = PurgeCutPointPositionsByVertex();
                }
                // With exactly two entries, an intersecting nearer entry paired with a
                // non-intersecting farther one loses its intersection flag. If neither is then an
                // intersection or an under-cut, the farther one is dropped.
                if (ordered.Count == 2)
                {
                    int key = ordered.Keys[0];
                    int key2 = ordered.Keys[1];
                    CutPosition cp1 = cutPointPositionsByVertex.Values[ordered[key]];
                    CutPosition cp2 = cutPointPositionsByVertex.Values[ordered[key2]];
                    if (cp1.IsIntersectionSegment && !cp2.IsIntersectionSegment)
                    {
                        cp1.IsIntersectionSegment = false;
                    }
                    if (!cp1.IsIntersectionSegment && !cp2.IsIntersectionSegment && !cp2.IsUnderCutSegment && !cp1.IsUnderCutSegment)
                    {
                        cp2.SetInvalid();
                    }
                }
            }
            ciData.SetInsertVector(5, 0, 0.0, false, false);
            // The reference returned is the live field.
            return cutPointPositionsByVertex;
        }
        /// <summary>
        /// Removes invalid entries in place, stepping the index back after each RemoveAt so the
        /// entry that shifted into the slot is still checked. Returns a map from distance in
        /// thousandths to the entry's index in the purged Values. Colliding keys are bumped: 1.2345
        /// and 1.2349 both give 1234, so the second becomes 1235. The indexes stay correct only
        /// until the map changes again.
        /// </summary>
        private SortedList<int, int> PurgeCutPointPositionsByVertex()
        {
            SortedList<int, int> ordered = new SortedList<int, int>();
            for (int ix2 = 0; ix2 < cutPointPositionsByVertex.Values.Count; ix2++)
            {
                if (!cutPointPositionsByVertex.Values[ix2].IsValid)
                {
                    cutPointPositionsByVertex.RemoveAt(ix2);
                    ix2--;
                }
                else
                {
                    int norm = (int)(Math.Abs(cutPointPositionsByVertex.Values[ix2].DistanceDirect) * 1000);
                    while (ordered.ContainsKey(norm))
                    {
                        norm++;
                    }
                    ordered.Add(norm, ix2);
                }
            }
            return ordered;
        }
        /// <summary>
        /// Keeps only the entry with the smallest DistanceDirect; on a tie the lower vertex key
        /// wins because the comparison is strict. Marking entries invalid during enumeration is
        /// allowed because nothing is added or removed until the purge.
        /// </summary>
        private void VetCutPointPositionsByVertex()
        {
            int smallestVert = -1;
            double shortest = CutPosition.HIGH_VALUE_OFFSET;
            foreach (int key in cutPointPositionsByVertex.Keys)
            {
                CutPosition value = cutPointPositionsByVertex[key];
                if (value.DistanceDirect < shortest)
                {
                    smallestVert = key;
                    shortest = value.DistanceDirect;
                }
            }
            if (smallestVert > -1)
            {
                foreach (int key in cutPointPositionsByVertex.Keys)
                {
                    if (key != smallestVert)
                    {
                        cutPointPositionsByVertex[key].SetInvalid();
                    }
                }
            }
            PurgeCutPointPositionsByVertex();
        }
        private bool IsPosByVertEmpty()
        {
            return cutPointPositionsByVertex.Count == 0;
        }
        /// <summary>
        /// Invalidates the candidate first, then removes its vertex entry from the map, subject to
        /// the guard in RemoveAtVert.
        /// </summary>
        private bool RemoveAdjustPositionAndVertexPosition(int ix)
        {
            adjustPointPositions[ix].SetInvalid();
            return RemoveAtVert(adjustPointPositions[ix].Vertex);
        }
        /// <summary>
        /// Removes the vertex entry only when it exists and either force is set or at least one
        /// valid candidate remains, so the map is not emptied while nothing is left to refill it.
        /// The return value tells callers whether to scan again.
        /// </summary>
        private bool RemoveAtVert(int vert, bool force = false)
        {
            if (cutPointPositionsByVertex.ContainsKey(vert))
            {
                if (force || !IsAdjustPosEmpty())
                {
                    cutPointPositionsByVertex.Remove(vert);
                    return true;
                }
            }
            return false;
        }
        private bool IsAdjustPosEmpty()
        {
            return CountOfValidAdjustPointPositions == 0;
        }
        /// <summary>
        /// Counts non-null valid candidates; adjustPointPositions must already be allocated.
        /// </summary>
        private int CountOfValidAdjustPointPositions
        {
            get
            {
                int ix = 0;
                for (int i = 0; i < adjustPointPositions.Length; i++)
                {
                    if (adjustPointPositions[i] != null && adjustPointPositions[i].IsValid)
                    {
                        ix++;
                    }
                }
                return ix;
            }
        }
        /// <summary>
        /// Invalidates every valid candidate that is not an intersection segment.
        /// </summary>
        private void RemoveAllPositions()
        {
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid && !adjustPointPositions[ix].IsIntersectionSegment)
                {
                    adjustPointPositions[ix].SetInvalid();
                }
            }
        }
        /// <summary>
        /// Returns indexes into adjustPointPositions (not vertex numbers) of valid under-cut
        /// candidates, or an empty list when none of them lies on currentVert. Callers read Keys[0]
        /// and Keys[1], so they check for more than one key first.
        /// </summary>
        private SortedList<int, bool> GetDoubleUnderCutKeys(int currentVert)
        {
            SortedList<int, bool> keys = new SortedList<int, bool>();
            bool onEdge = false;
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid && adjustPointPositions[ix].IsUnderCutSegment)
                {
                    if (adjustPointPositions[ix].Vertex == currentVert)
                    {
                        onEdge = true;
                    }
                    if (!keys.ContainsKey(ix))
                    {
                        keys.Add(ix, true);
                    }
                }
            }
            if (!onEdge)
            {
                keys.Clear();
            }
            return keys;
        }
        /// <summary>
        /// Turns the first two candidate indexes into vertex numbers and, when both are in the map
        /// as under-cut entries, removes the second.
        /// </summary>
        private void RemoveDoubleUnderCutPosition(SortedList<int, bool> keys)
        {
            int key1 = adjustPointPositions[keys.Keys[0]].Vertex;
            int key2 = adjustPointPositions[keys.Keys[1]].Vertex;

            if (cutPointPositionsByVertex.ContainsKey(key1) && cutPointPositionsByVertex[key1].IsUnderCutSegment
               && cutPointPositionsByVertex.ContainsKey(key2) && cutPointPositionsByVertex[key2].IsUnderCutSegment)
            {
                cutPointPositionsByVertex.Remove(key2);
            }
        }

        /// <summary>
        /// Expects a non-empty map. The first entry is dropped unless its bearing matches within
        /// 0.005 in either direction.
        /// </summary>
        private void RemoveFinalPosition(float bestBearing)
        {
            if (!SurveyMaths.issamebearingbothdirections((double)bestBearing, (double)cutPointPositionsByVertex.Values[0].BearingTravel, 0.005))
            {
                cutPointPositionsByVertex.RemoveAt(0);
            }
        }
        /// <summary>
        /// Lathe filter over the candidates. It clears CurrentSegmentsOrtho, drops candidates out
        /// of crash range, applies the turn-lock bearing rules or straight-edge snapping, and
        /// records each bearing. If the last travel bearing and every accepted bearing are
        /// orthogonal, the candidate matching the insert manager's best bearing becomes the only
        /// map entry and CurrentSegmentsOrtho is set.
        /// </summary>
        private void RemoveBadPositionsAndSetOrtho(CutIndicatorBase ciData)
        {
            ciData.CurrentSegmentsOrtho = false;
            List<float> actualBearings = new List<float>();
            int acceptedBearings = 0;
            int invalidated = 0;
            actualBearings.Add(ciData.LastTravelBearing);
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid)
                {
                    // Under-cut candidates must lie inside the normal crash range; other
                    // candidates only need the far range.
                    if (adjustPointPositions[ix].IsUnderCutSegment && !ciData.IsCrashApproaching(adjustPointPositions[ix].DistanceDirect))
                    {
                        adjustPointPositions[ix].SetInvalid();
                        continue;
                    }
                    if (!ciData.IsCrashApproachingFar(adjustPointPositions[ix].DistanceDirect))
                    {
                        adjustPointPositions[ix].SetInvalid();
                    }
                    else
                    {
                        if (!adjustPointPositions[ix].IsIntersectionSegment && !adjustPointPositions[ix].IsUnderCutSegment)
                        {
                            double distance = ciData.CurrentDisplayPosition.Length(adjustPointPositions[ix].GetPointD());
                            distance -= GetDiameter() / 2;
                            ciData.IsCrashApproaching(distance);
                        }
                        ciData.SetInsertVectorUnderCut(1, adjustPointPositions[ix]);
                        if (ciData.IsCrashApproaching(adjustPointPositions[ix].DistanceDirect))
                        {
                            ciData.SetInsertVector(1, adjustPointPositions[ix]);
                        }
                        SurveyMaths.issamebearingbothdirections((double)actualBearings[0], (double)adjustPointPositions[ix].BearingTravel, 0.005);
                        actualBearings.Add(adjustPointPositions[ix].BearingTravel);
                        // Turn lock with a different bearing: plain lines are dropped, while
                        // under-cut and arc candidates stay.
                        if (ciData.IsTurnLockBearingSet
                              && !SurveyMaths.issamebearingbothdirections((double)ciData.TurnLockBearing, (double)adjustPointPositions[ix].BearingTravel, 0.005))
                        {
                            if (!adjustPointPositions[ix].IsUnderCutSegment && !adjustPointPositions[ix].IsArc)
                            {
                                adjustPointPositions[ix].SetInvalid();
                            }
                        }
                        else if (ciData.IsTurnLockBearingSet
                              && SurveyMaths.issamebearingbothdirections((double)ciData.TurnLockBearing, (double)adjustPointPositions[ix].BearingTravel, 0.005))
                        {
                            if (!adjustPointPositions[ix].IsIntersectionSegment && !adjustPointPositions[ix].IsUnderCutSegment && !adjustPointPositions[ix].IsArc)
                            {
                                adjustPointPositions[ix].SetInvalid();
                                ciData.ClearLockedBearing();
                            }
                        }
                        else
                        {
                            // No turn lock: the candidate is snapped to a lined-up cutter edge
                            // end, then dropped if its distance from the display position minus
                            // the cutter radius exceeds the early crash distance. For example, 6
                            // away with diameter 4 gives 4.
                            JaltaRa.PointD pd = adjustPointPositions[ix].GetPointD();
                            SetIntersectionPointForStraightEdges(pd, ciData);
                            adjustPointPositions[ix].SetPosition(pd);
                            if (ciData.CurrentDisplayPosition.Length(adjustPointPositions[ix].GetPointD()) - GetDiameter() / 2 > ciData.DistanceForCrashToBeDetectedEarly)
                            {
                                adjustPointPositions[ix].SetInvalid();
                            }
                        }
                        // With a turn lock set, the first candidate that survives seeds an empty
                        // map.
                        if (ciData.IsTurnLockBearingSet && adjustPointPositions[ix].IsValid && IsPosByVertEmpty())
                        {
                            cutPointPositionsByVertex.Add(adjustPointPositions[ix].Vertex, adjustPointPositions[ix]);
                        }
                        // acceptedBearings counts the survivors; invalidated counts the survivors
                        // that are intersection segments.
                        if (adjustPointPositions[ix].IsValid)
                        {
                            acceptedBearings++;
                            if (adjustPointPositions[ix].IsIntersectionSegment)
                            {
                                invalidated++;
                            }
                        }
                    }
                }
            }
            // When the only survivor is an intersection and the map already holds an entry for its
            // vertex, the survivor's intersection flag is cleared.
            if (acceptedBearings == invalidated && invalidated == 1)
            {
                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid)
                    {
                        bool founduv = false;
                        if (cutPointPositionsByVertex.Count > 0)
                        {
                            for (int ip = 0; ip < cutPointPositionsByVertex.Values.Count; ip++)
                            {
                                if (cutPointPositionsByVertex.Values[ip] != null && cutPointPositionsByVertex.Values[ip].IsValid && cutPointPositionsByVertex.Values[ip].Vertex == adjustPointPositions[ix].Vertex)
                                {
                                    founduv = true;
                                }
                            }
                            if (founduv)
                            {
                                adjustPointPositions[ix].IsIntersectionSegment = false;
                            }
                        }
                    }
                }
            }
            // allOrtho starts true and is cleared as soon as any bearing is not ortho.
            bool allOrtho = true;
            // The list starts with the last travel bearing, so that bearing must be orthogonal too
            // before the override below applies.
            foreach (float brg in actualBearings)
            {
                if (!SurveyMaths.IsBearingOrtho(brg))
                {
                    allOrtho = false;
                    break;
                }
            }
            if (allOrtho)
            {
                float bestBearing = ciData.BestBearingFromInsertManager;
                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid
                       && SurveyMaths.issamebearingbothdirections((double)bestBearing, (double)adjustPointPositions[ix].BearingTravel, 0.005))
                    {
                        cutPointPositionsByVertex.Clear();
                        cutPointPositionsByVertex.Add(adjustPointPositions[ix].Vertex, adjustPointPositions[ix]);
                        ciData.CurrentSegmentsOrtho = true;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Picks a point from two under-cut candidates using their signed perpendicular distances
        /// from the target path, with side taken as greater than -0.0005. If both cut points are on
        /// one side, their midpoint is used; otherwise the one on the opposite side from the centre
        /// is used. Example: centre positive, first positive, second negative picks the second. The
        /// first map entry is moved there only if the point is within the indicator extents.
        /// </summary>
        private void SetBestUnderCutFinal(SortedList<int, bool> keys, CutIndicatorBase ciData)
        {
            JaltaRa.PointD basePoint = ciData.CurrentCentre;
            JaltaRa.PointD[] cutsIn = GetDoubleUnderCutPoints(keys);
            double[] distances = {CurrentTargetPath.GetPerpIntersectionDistance(basePoint), CurrentTargetPath.GetPerpIntersectionDistance(cutsIn[0]),  CurrentTargetPath.GetPerpIntersectionDistance(cutsIn[1]) };
            bool basePoint1 = distances[0] > -0.0005;
            bool basePoint2 = distances[1] > -0.0005;
            bool basePoint3 = distances[2] > -0.0005;
            JaltaRa.PointD pt = new JaltaRa.PointD();
            if (basePoint2 == basePoint3)
            {
                pt.Copy(cutsIn[0].MidPoint(cutsIn[1]));
            }
            else if (basePoint1 != basePoint2)
            {
                pt.Copy(cutsIn[0]);
            }
            else
            {
                pt.Copy(cutsIn[1]);
            }
            if (ciData.IsPositionOnExtents(pt))
            {
                cutPointPositionsByVertex.Values[0].SetPosition(pt);
            }
        }
        /// <summary>
        /// Replaces the map with whichever of the two under-cut candidates matches the bearing
        /// within 0.005 in either direction, testing the first candidate first. No match leaves the
        /// map unchanged.
        /// </summary>
        private void SetDoubleUnderCutPosition(SortedList<int, bool> keys, float bestBearing)
        {
            float brg0 = adjustPointPositions[keys.Keys[0]].BearingTravel;
            float brg1 = adjustPointPositions[keys.Keys[1]].BearingTravel;
            if (SurveyMaths.issamebearingbothdirections((double)bestBearing, (double)brg0, 0.005))
            {
                cutPointPositionsByVertex.Clear();
                cutPointPositionsByVertex.Add(adjustPointPositions[keys.Keys[0]].Vertex, adjustPointPositions[keys.Keys[0]]);
            }
            else if (SurveyMaths.issamebearingbothdirections((double)bestBearing, (double)brg1, 0.005))
            {
                cutPointPositionsByVertex.Clear();
                cutPointPositionsByVertex.Add(adjustPointPositions[keys.Keys[1]].Vertex, adjustPointPositions[keys.Keys[1]]);
            }
        }
        /// <summary>
        /// Invalidates valid under-cut candidates on other vertices and removes their map entries,
        /// as long as the map holds anything.
        /// </summary>
        private void RemoveDoubleUnderCutPosition(int vert)
        {
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid && adjustPointPositions[ix].IsUnderCutSegment && adjustPointPositions[ix].Vertex != vert)
                {
                    if (!IsPosByVertEmpty())
                    {
                        RemoveAdjustPositionAndVertexPosition(ix);
                    }
                }
            }
        }
        /// <summary>
        /// Points of the first two candidates named in keys.
        /// </summary>
        private JaltaRa.PointD[] GetDoubleUnderCutPoints(SortedList<int, bool> keys)
        {
            JaltaRa.PointD[] vals = new PointD[2];
            vals[0] = adjustPointPositions[keys.Keys[0]].GetPointD();
            vals[1] = adjustPointPositions[keys.Keys[1]].GetPointD();
            return vals;
        }
        /// <summary>
        /// Seeds the vertex map from the cutter outline. For each non-circle edge it looks for a
        /// touch with the target path (recorded in toolPosMng); for lines it finds the nearest
        /// perpendicular and end-point offsets, and for arc edges the vertex and perpendicular
        /// clearances. Accepted values are stored through AcceptOffsetDistance. Under-cuts are then
        /// settled from two cut points, GetBestOffsetPosition chooses the point, and ciData
        /// receives the vertex and the offset point.
        /// </summary>
        private void GetCorrectedIntersectionPointWorker(CutIndicatorBase ciData)
        {
            UnderCutNow = false;
            cutPointPositions.Clear();
            cutPointPositionsByVertex.Clear();
            // The centre is the default offset point; it stays in place with the map empty if the
            // early return below is taken.
            ciData.CutterOffsetPointD = ciData.CurrentCentre;
            bool isOnLineOrArc = false;
            int PosMatchVert = -1;
            
            if (!IsReadyToTrackPosition || cutterType == CutterTypes.None)
            {
                return;
            }
            // Clears the cut points around the centre using twice the doubled step window.
            toolPosMng.Clear(ciData.CurrentCentre, Nav.StepWindowDouble * 2);
            JaltaRa.PointD point = new JaltaRa.PointD(ciData.CurrentCentre);
            JaltaRa.PointD foundPoint = new JaltaRa.PointD();
            lastOffsetDistance = 99999;
            ciData.CurrentOffsetOnEdge = true;
            
            // Sets the navigator extents and target before any edge is measured.
            SetCompassIntersectionPointsAndExtentsPoints(ciData.CurrentCentre,currentTargetPath.GetVertex(ciData.VertexCurrent));

            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (!item.IsCircle)
                {
                    JaltaRa.PointD[] line1 = null;
                    double atPointX = 0;
                    double atPointY = 0;
                    double perpOffsetPointX = 0;
                    double perpOffsetPointY = 0;
                    double testDistance = 99999;
                    double testDistance2 = 99999;
                    int hold = -1;
                    int hold2 = -1;
                    chosenOffsetIsPerpendicular = true;
                    // End points of this edge placed about the current centre.
                    line1 = new JaltaRa.PointD[]{item.GetPointFrom(point), item.GetPointTo(point)};
                    double b = line1[0].BearingFrom(line1[1]);
                    Nav.TargetMidpointOffsetDistance = 0;
                    if (item.IsLine)
                    {
                        Nav.ParallelToLockedVertex = IsLockedVertexSet && IsOnLockedBearingAny(b);
                        // Perpendicular distance from this edge to the nearest target vertex line;
                        // zero means the edge touches the path. Once any edge touches,
                        // isOnLineOrArc stays set for the edges that follow.
                        hold = currentTargetPath.GetNearestVertexLinesOnly(line1, IsLockedVertexTempOrNormalSet, Nav, out testDistance, out perpOffsetPointX, out perpOffsetPointY);
                        if (SurveyMaths.iszero(testDistance))
                        {
                            isOnLineOrArc = true;
                        }
                    }
                    // Under a lock, until something touches, end-point searches are skipped and
                    // only perpendicular offsets count.
                    bool fromPointToPoint = (IsLockedVertexSetHard || IsLockedVertexTempOrNormalSet) && !isOnLineOrArc;
                    if (item.IsLine && !fromPointToPoint)
                    {
                        hold2 = currentTargetPath.GetNearestVertexByLineEnds(line1, IsLockedVertexTempOrNormalSet, Nav, out testDistance2, out atPointX, out atPointY);
                    }
                    // Touching edge: the first one records its perpendicular foot and, for a line,
                    // a second cut from Intersects. Later touches fill the second cut, or replace
                    // it when they differ from it and are non-zero. Two cuts end the edge scan.
                    if (SurveyMaths.iszero(testDistance) && hold != -1)
                    {
                        if (toolPosMng.NoCuts)
                        {
                            toolPosMng.SetFirstCut(perpOffsetPointX, perpOffsetPointY);
                            if (item.IsLine)
                            {
                                hold = currentTargetPath.Intersects(line1,out perpOffsetPointX, out perpOffsetPointY, true);
                                if (hold != -1)
                                {
                                    toolPosMng.SetSecondCut(perpOffsetPointX, perpOffsetPointY);
                                }
                            }
                        }
                        else if (toolPosMng.Cuts == 1)
                        {
                            toolPosMng.SetSecondCut(perpOffsetPointX, perpOffsetPointY);
                        }
                        else if (!SurveyMaths.iszero(perpOffsetPointX) || !SurveyMaths.iszero(perpOffsetPointY))
                        {
                            if (!toolPosMng.IsSameCut(1, perpOffsetPointX, perpOffsetPointY))
                            {
                                toolPosMng.SetSecondCut(perpOffsetPointX, perpOffsetPointY);
                            }
                        }
                        if (hold != -1)
                        {
                            ciData.VertexCurrent = hold;
                        }
                        if (toolPosMng.Cuts >= 2)
                        {
                            break;
                        }
                    }
                    else if (hold != -1 || hold2 != -1)
                    {
                        double[] dsts2 = { testDistance + SecondOffset, testDistance2 + SecondOffset };

                        if (toolPosMng.IsDistanceValid(hold, dsts2[0]))
                        {
                            chosenOffsetIsPerpendicular = true;
                            if (AcceptOffsetDistance(perpOffsetPointX, perpOffsetPointY, 1, false, hold, false, toolPosMng.DistanceAway))
                            {
                                ciData.VertexCurrent = SaveLastOffsetAndPosition(perpOffsetPointX, perpOffsetPointY, hold);
                            }
                        }
                        if (!SurveyMaths.isequal(dsts2[0], dsts2[1]) && !fromPointToPoint)
                        {
                            chosenOffsetIsPerpendicular = false;
                            if (toolPosMng.IsDistanceValid(hold2, dsts2[1]) && AcceptOffsetDistance(atPointX, atPointY, 2, false, hold2, true, 0))
                            {

                                ciData.VertexCurrent = SaveLastOffsetAndPosition(atPointX, atPointY, hold2);
                            }
                        }
                    }
                    // The first edge whose points cross the path marks an under-cut.
                    if (!toolPosMng.UnderCutNow && currentTargetPath.Intersects(item.GetPoints(point), IsLockedVertexTempOrNormalSet, Nav))
                    {
                        toolPosMng.SetUnderCut(true);
                    }
                    // Arc edge: compares the perpendicular hit on the path with the nearest
                    // vertex, both as clearances from the arc. A signed best distance below -0.001
                    // marks an under-cut.
                    if (item.IsArc)
                    {
                        double perpOffsetPointX2 = 0;
                        double perpOffsetPointY2 = 0;
                        double bestDistance1 = 999999;
                        double bestDistance2 = 999999;

                        double base1 = 0;
                        JaltaRa.PointD cc = item.GetPointCentre(point);
                        PathIntersection arcIntersection = new PathIntersection(999999, cc.X, cc.Y, item.GetRadius());
                        int arcHold = currentTargetPath.GetPerpIntersectionPoint(cc, fromPointToPoint, Nav, out bestDistance1, out perpOffsetPointX2, out perpOffsetPointY2, out base1, arcIntersection);
                        bool arcUnderCut = arcIntersection.BestDistanceSigned < -0.001;

                        int vert2 = -1;
                        // Vertex clearance is the centre distance minus the radius, so a vertex
                        // 5.0 from the centre with radius 2 gives 3.0. It is looked up only when
                        // no lock is set.
                        if (!IsLockedVertexTempOrNormalSet && !Nav.IsLockedVertexHard)
                        {
                            vert2 = currentTargetPath.GetNearestVertex(cc, 0.0, out bestDistance2);
                            bestDistance2 -= item.GetRadius();
                        }
                        
                        // A perpendicular hit nearer than both the current distance and the vertex
                        // clearance cancels the vertex candidate.
                        if (vert2 != -1 && arcHold != -1 && (bestDistance1 < toolPosMng.DistanceAway && bestDistance1 < bestDistance2))
                        {
                            vert2 = -1;
                        }
                        // Vertex candidate: the point on the arc in line with the arc centre and
                        // the vertex, kept only if it lies on the cutter arc.
                        // SaveLastOffsetPositionAndLockVertex stores it and locks the vertex.
                        if (toolPosMng.IsDistanceValid(vert2, bestDistance2, false))
                        {
                            double vertDistance = bestDistance2;
                            JaltaRa.PointD vertex = currentTargetPath.GetVertex(vert2);
                            JaltaRa.PointD pt = new JaltaRa.PointD();
                            pt.Traverse(cc, SurveyMaths.bearing(vertex.X, vertex.Y, cc.X, cc.Y), item.GetRadius());
                            chosenOffsetIsPerpendicular = false;
                            if (item.IsPointOnArc(pt, point) && AcceptOffsetDistance(pt, 3, false, vert2, false, bestDistance2))
                            {
                                ciData.VertexCurrent = SaveLastOffsetPositionAndLockVertex(pt, vert2);
                                toolPosMng.DistanceAway = bestDistance2;
                                bestDistance2 = SurveyMaths.bearing(vertex.X, vertex.Y, cc.X, cc.Y);
                            }
                            toolPosMng.SetUnderCut(vertDistance);
                        }
                        // Perpendicular candidate: the point on the arc toward the path foot,
                        // again kept only if it lies on the cutter arc. Its clearance is passed to
                        // SetUnderCut negated when it under-cuts.
                        if (toolPosMng.IsDistanceValid(arcHold, bestDistance1, false))
                        {
                            double da = SurveyMaths.bearing(perpOffsetPointX2, perpOffsetPointY2, cc.X, cc.Y);
                            JaltaRa.PointD pt = new JaltaRa.PointD();
                            pt.Traverse(cc, da, item.GetRadius());

                            chosenOffsetIsPerpendicular = true;
                            if (item.IsPointOnArc(pt, point) && AcceptOffsetDistance(pt, 3, false, arcHold, false, bestDistance1))
                            {
                                ciData.VertexCurrent = SaveLastOffsetPositionAndLockVertex(pt, arcHold);
                                toolPosMng.DistanceAway = bestDistance1;
                            }
                            toolPosMng.SetUnderCut(arcUnderCut ? bestDistance1 * -1 : bestDistance1);
                        }
                    }
                }
            }
            // Final under-cut evaluation from everything gathered in the edge loop.
            toolPosMng.SetUnderCut();
            if (toolPosMng.UnderCutNow)
            {
                // Fewer than two valid cuts: under a lock, the cutter is intersected with the
                // locked bearing line. Otherwise five segments, starting one vertex back through
                // ResolveVertex, are tested for cutter crossings and their cut points are handed
                // to toolPosMng.
                if (toolPosMng.Cuts < 2 || !toolPosMng.IsCutPoint1Valid || !toolPosMng.IsCutPoint2Valid)
                {
                    if (IsLockedVertexTempOrNormalSet)
                    {
                        PointD[] interList = new PointD[2];
                        if (GetCutterLineIntersectionLockedVertex(point, interList))
                        {
                            toolPosMng.SetCuts(interList);
                        }
                        else
                        {
                            toolPosMng.ClearCuts();
                        }
                    }
                    else
                    {
                        toolPosMng.ClearCuts();

                        int drawVerts = 5;
                        int[] verts = null;
                        int vindex = ciData.VertexCurrent;
                        JaltaRa.Paths.VectorPathSegment[] vertSegments = null;
                        CutPosition[] testPos = null;
                        vindex = CurrentTargetPath.ResolveVertex(vindex - 1);

                        LoadVertexPointsForTests(ref testPos, ref verts, ref vertSegments, vindex, drawVerts, true);
                        drawVerts = testPos.Length;
                        LoadIntersectingPointsUnderCut(testPos, verts, vertSegments, vindex, drawVerts, ciData.CurrentCentre);
                        toolPosMng.SetCuts(testPos);
                    }
                }
                // Two cuts sharing a vertex mean the offset is not on an edge, and the nearest
                // cutter point to the perpendicular point is used. Otherwise the point is the
                // deepest cutter point past the cut line. AcceptOffsetDistanceOverride clears the
                // map and stores that single under-cut result.
                if (toolPosMng.Cuts == 2)
                {
                    JaltaRa.PointD pd = new JaltaRa.PointD();
                    double dst = 0;
                    if (toolPosMng.CommonVertex)
                    {
                        ciData.CurrentOffsetOnEdge = false;
                        pd.Copy(GetNearestPointOnCutter(toolPosMng.PerpOffsetPointD,ciData.CurrentCentre));
                        dst = CurrentTargetPath.GetDistanceFrom(pd);
                    }
                    else
                    {
                        dst = GetIntersectionPointAfterUnderCut(pd, point, toolPosMng.GetCuts());
                    }
                    AcceptOffsetDistanceOverride(pd, true,ciData.VertexCurrent ,false, dst);
                }
            }
            UnderCutNow = toolPosMng.Cuts > 0;
            // Writes the final point into foundPoint; PosMatchVert is still -1 at this point. If
            // nothing is chosen, the nearest vertex to the centre is used.
            ciData.VertexCurrent = GetBestOffsetPosition(foundPoint, PosMatchVert, ciData.CurrentDisplayPosition);
            if (ciData.VertexCurrent == -1)
            {
                ciData.VertexCurrent = CurrentTargetPath.GetNearestVertex(point, 0.0);
            }
            else
            {
                ciData.VertexInitialP2P = CurrentTargetPath.GetNearestVertex(foundPoint, 0.0);
            }
            // Without a lock and with an empty map, the map is seeded with the cutter point
            // nearest the current vertex. That call also writes the point into foundPoint.
            if (ciData.VertexCurrent != -1 && !IsLockedVertexTempOrNormalSet)
            {
                if (cutPointPositionsByVertex.Count == 0)
                {
                    CutPosition cp = GetNearestPointOnCutter(ciData.VertexCurrent, currentTargetPath.GetVertex(ciData.VertexCurrent), foundPoint, point);
                    cutPointPositionsByVertex.Clear();
                    cutPointPositionsByVertex.Add(ciData.VertexCurrent, cp);
                }
            }
            else if (IsLockedVertexTempOrNormalSet)
            {
                if (ciData.VertexCurrent == -1)
                {
                    ciData.VertexCurrent = CurrentTargetPath.GetNearestVertex(foundPoint, 0.0);
                }
                // Under a lock with no cuts, or with an under-cut, UnderCutNow is worked out again
                // from the locked bearing line through the lock point.
                if (toolPosMng.NoCuts || toolPosMng.UnderCutNow)
                {
                    UnderCutNow = IsCutterIntersectingLine(Nav.LockedVertexPoint, GetLockedVertexBearing(), point);
                }
            }
            ciData.CutterOffsetPointD = foundPoint;
        }
        /// <summary>
        /// True when nothing has been touched yet or the touch is on a different entity ID.
        /// </summary>
        public bool IsLastTouchNew(long id)
        {
            if (lastTouchPos == null || lastTouchPos.ID != id)
            {
                return true;
            }
            return false;
        }
        public bool IsLastMillTouchSet()
        {
            return lastTouchPos != null && IsMill;
        }
        /// <summary>
        /// Number of touches on the same entity; 1 when nothing is recorded.
        /// </summary>
        public int GetLastTouchCount()
        {
            if (lastTouchPos != null)
            {
                return lastTouchPos.TouchCount;
            }
            return 1;
        }
        public void ClearLastTouch()
        {
            lastTouchPos = null;
            LineSearchPoints = null;
        }
        /// <summary>
        /// Line touch: cancels any circle search and records the line's point numbers before
        /// counting the touch.
        /// </summary>
        public int SetLastTouch(Entity en)
        {
            CircleSearchEntityId = -1;
            LineSearchPoints = en.GetAllPointNos();
            return SetLastTouch(en, false);
        }
        /// <summary>
        /// For DrawLine entities the touch record also keeps the two end points; the call above has
        /// already set lastTouchPos.
        /// </summary>
        public int SetLastTouch(Entity en, bool arc)
        {
            int touch = SetLastTouch(en.ID, arc);
            if (en.GetType() == typeof(DrawLine))
            {
                lastTouchPos.UpdateTouchPoints(en.GetPointD(0), en.GetPointD(1));
            }
            return touch;
        }
        /// <summary>
        /// Needs a recorded touch.
        /// </summary>
        public JaltaRa.PointD GetTouchClickPoint()
        {
            return lastTouchPos.GetPointD();
        }
        /// <summary>
        /// Starts a new count for a new ID, otherwise adds one, and returns the count.
        /// </summary>
        public int SetLastTouch(long id, bool arc)
        {
            if (IsLastTouchNew(id))
            {
                lastTouchPos = new CutTouchPosition(id, arc);
            }
            else
            {
                lastTouchPos.UpdateTouch();
            }
            return lastTouchPos.TouchCount;
        }
        /// <summary>
        /// Builds the PathKey list that TrackerStart uses to create offset paths. TrackerStart
        /// reads keys in pairs, so a key's place within its pair picks the offset side: slots 0 and
        /// 2 give side 0, slots 1 and 3 give side 1, and null slots are skipped. A target style
        /// other than lathe or mill returns null, which leads TrackerStart to create placeholder
        /// paths.
        /// </summary>
        public List<JaltaRa.PathKey> GetAllPathAttributes()
        {
            bool chosenOffsetZero = JaltaRa.SurveyMaths.iszero(EnteredOffset);
            List<JaltaRa.PathKey> keys = new List<JaltaRa.PathKey>();

            // A zero entered offset is replaced by 0.001 in the field itself, so later calls see
            // 0.001.
            if (chosenOffsetZero)
            {
                EnteredOffset = 0.001;
            }
            if (targetStyle == CutterTargetStyle.LatheStyle)
            {
                double num;
                // Circular lathe cutter: the second key carries offset plus radius. A negative
                // total fills slots 0 and 2, otherwise slots 1 and 3; for example, offset -3 and
                // radius 1 give -2 and side 0.
                if (cutterType == CutterTypes.Circular)
                {
                    num = EnteredOffset + CircularCutterRadius;
                    if (SurveyMaths.iszero(num))
                    {
                        num = 0.001;
                    }
                    if (num < -0.0001)
                    {
                        keys.Add(new JaltaRa.PathKey(true, 11, 1000, EnteredOffset));
                        keys.Add(null);
                        keys.Add(new JaltaRa.PathKey(false, 12, 1000, num));
                        keys.Add(null);
                    }
                    else
                    {
                        keys.Add(null);
                        keys.Add(new JaltaRa.PathKey(true, 11, 1000, EnteredOffset));
                        keys.Add(null);
                        keys.Add(new JaltaRa.PathKey(false, 12, 1000, num));
                    }
                    return keys;
                }
                // With no cutter outline, a single key carries the entered offset.
                if (toolEdges == null)
                {
                    keys.Add(new JaltaRa.PathKey(false, 10, 1000, EnteredOffset));
                    return keys;
                }
                // Shaped cutter: both keys carry the entered offset, placed by its sign as above.
                double num2 = EnteredOffset;
                if (SurveyMaths.iszero(num2))
                {
                    num2 = 0.001;
                }
                if (num2 < -0.0001)
                {
                    keys.Add(new JaltaRa.PathKey(false, 10, 1000, num2));
                    keys.Add(null);
                    keys.Add(new JaltaRa.PathKey(true, 12, 1000, num2));
                    keys.Add(null);
                }
                else
                {
                    keys.Add(null);
                    keys.Add(new JaltaRa.PathKey(false, 10, 1000, num2));
                    keys.Add(null);
                    keys.Add(new JaltaRa.PathKey(true, 12, 1000, num2));
                }
                return keys;
            }
            else if (targetStyle == CutterTargetStyle.MillStyle)
            {
                // Mill: offset plus cutter radius. A zero entered offset uses the radius minus
                // 0.001 instead, so radius 5 gives 4.999.
                double millcutterpathoffset = EnteredOffset + CircularCutterRadius;
                if (SurveyMaths.iszero(millcutterpathoffset))
                {
                    millcutterpathoffset = 0.001;
                }
                if (chosenOffsetZero)
                {
                    millcutterpathoffset = CircularCutterRadius - 0.001;
                }
                // Three touches keep only positive keys and four keep only negated keys. Any other
                // count makes four keys per design path, tagged with its ParentID and covering
                // both signs.
                int t_count = GetLastTouchCount();
                if (t_count == 3)
                {
                    keys.Add(new JaltaRa.PathKey(false, 10, 1000, millcutterpathoffset));
                    keys.Add(null);
                    keys.Add(new JaltaRa.PathKey(true, 12, 1000, millcutterpathoffset));
                    keys.Add(null);
                }
                else if (t_count == 4)
                {
                    keys.Add(null);
                    keys.Add(new JaltaRa.PathKey(false, 11, 1000, millcutterpathoffset * -1));
                    keys.Add(null);
                    keys.Add(new JaltaRa.PathKey(true, 13, 1000, millcutterpathoffset * -1));
                }
                else
                {
                    foreach (DrawPath duplicatePath in designPaths)
                    {
                        keys.Add(new JaltaRa.PathKey(false, 10, duplicatePath.ParentID, millcutterpathoffset));
                        keys.Add(new JaltaRa.PathKey(false, 11, duplicatePath.ParentID, millcutterpathoffset * -1));
                        keys.Add(new JaltaRa.PathKey(true, 12, duplicatePath.ParentID, millcutterpathoffset));
                        keys.Add(new JaltaRa.PathKey(true, 13, duplicatePath.ParentID, millcutterpathoffset * -1));
                    }
                }
                return keys;
            }
            return null;
        }
        /// <summary>
        /// Switches the visible path when the current one has a different parent or offset. A
        /// display-only path with the same parent and offset sign wins first, then one with the
        /// same UID and sign. Returns true only when a switch is made.
        /// </summary>
        public bool ChangeDisplayPath(CutPathBase newTargetPath)
        {
            if (currentVisiblePath == null || currentVisiblePath.ParentID != newTargetPath.ParentID || !SurveyMaths.isequal(currentVisiblePath.CurrentOffset(), newTargetPath.CurrentOffset()))
            {
                if (targetPaths.Count > 0)
                {
                    foreach (CutPathBase cpb in targetPaths)
                    {
                        if (cpb.DisplayOnly && cpb.ParentID == newTargetPath.ParentID
                           && cpb.OffsetPositive == newTargetPath.OffsetPositive)
                        {
                            currentVisiblePath = cpb;
                            return true;
                        }
                    }
                    foreach (CutPathBase cps in targetPaths)
                    {
                        if (cps.UID == newTargetPath.UID && cps.OffsetPositive == newTargetPath.OffsetPositive)
                        {
                            currentVisiblePath = cps;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Locks a vertex from a click. An "Auto" func centres the search on the guide box, needs a
        /// vertex within the box radius and inside the box, and uses the drawn path for circular
        /// cutters. On machines other than mills, the line bearings at the vertex are fetched and
        /// passed to SetLockedVertex. Returns false when no vertex qualifies.
        /// </summary>
        public bool SetLockedVertexByMouse(int vert, JaltaRa.PointD clickPoint, string func, double distFrom)
        {
            bool isLong = func.Contains("Long");
            bool isAuto = func.Contains("Auto");
            JaltaRa.PointD cPt = new PointD(clickPoint);
            double autoBox = distFrom;
            if (isAuto)
            {
                autoBox = GetGuideBoxRadius();
                // GetGuideBoxCentre also overwrites clickPoint with the box centre.
                cPt = new PointD(GetGuideBoxCentre(clickPoint, lastCurrentCentre));
                int vert2 = -1;
                if(IsCutterCircular)
                {
                    vert2 = CurrentDrawnPath.GetNearestVertex(cPt, autoBox);
                }
                else
                {
                    vert2 = CurrentTargetPath.GetNearestVertex(cPt, autoBox);
                }

                if (vert2 == -1)
                {
                    return false;
                }
                JaltaRa.PointD vertexPoint = null;
                if (IsCutterCircular)
                {
                    vertexPoint = CurrentDrawnPath.GetVertex(vert2);
                }
                else
                {
                    vertexPoint = CurrentTargetPath.GetVertex(vert2);
                }
                if (!IsInGuideBox(vertexPoint, cPt))
                {
                    return false;
                }
                vert = vert2;
            }
            AllPathSearch = false;

            if (!IsMill)
            {
                double[] bearings = CurrentTargetPath.GetNearestLineBearingFromVertex(ref vert, clickPoint, cPt, ref LockedID, isAuto, autoBox);
                if (vert == -1)
                {
                    return false;
                }
                // Automatic locks start with two bearings but use one when the click is within
                // half a box width of the first line and farther than that from the second. Width
                // 4 with offsets 1.5 and 3 gives one bearing.
                int count = isAuto ? 2 : 1 ;
                if (count == 2)
                {
                    double halfWidth = GetGuideBoxWidth() / 2;
                    double[] offsets = GetLockedSegmentOffsets(bearings, vert, clickPoint);
                    if (offsets[0] < halfWidth && offsets[1] > halfWidth)
                    {
                        count = 1;
                    }
                }
                SetLockedVertex(vert, bearings, isAuto, count);
            }
            // Asks the indicator to work out its offset point again.
            ResetOffsetPoint = true;
            return true;
        }
        /// <summary>
        /// For a circular lathe cutter the click is replaced by its perpendicular foot on the
        /// target path.
        /// </summary>
        public JaltaRa.PointD GetBestClickPoint(int vert, JaltaRa.PointD clickPoint)
        {
            if(IsLatheAndCircular)
            {
                return CurrentTargetPath.GetPerpIntersectionPoint(clickPoint);
            }
            return clickPoint;
        }
        ///LOCK VERTEX SETTING =================================================================
        public void ClearTempLockedVertex()
        {
            if (Nav != null)
            {
                Nav.ClearTempLockedVertex();
            }
        }
        /// <summary>
        /// Temporary lock on the indicator's final vertex and crash bearing.
        /// </summary>
        public void SetTempLockedVertex(CutIndicatorBase ciData)
        {
            if (Nav != null)
            {
                Nav.SetTempLockedVertex(ciData.VertexFinal, ciData.CrashBearingOverride, CurrentTargetPath);
            }
        }
        /// <summary>
        /// Stores a lock, hard unless automatic. Vertex 0 of a closed path is kept in
        /// LockedVertexClosed as the last index, and with one bearing both stored bearings are the
        /// same. Any circle search is cleared first.
        /// </summary>
        public void SetLockedVertex(int vert, double[] bearings, bool auto, int number)
        {
            ClearCircleSearch();
            LockedHard = !auto;
            LockedVertexClosed = vert;
            if (vert == 0 && CurrentTargetPath.IsClosed)
            {
                LockedVertexClosed = CurrentTargetPath.Count - 1;
            }
            LockedCount = 0;
            LockedCountMax = number;
            LockedVertexBearing1 = bearings[0];
            LockedVertexBearing2 = number == 1 ? bearings[0] : bearings[1];
            LockedBearingIndex = 1;
            ClickLock = true;
            if (Nav != null)
            {
                Nav.SetLockedVertexByMouse(vert, bearings, CurrentTargetPath, LockedHard, null);
            }
        }
        public void UpdateLockedVertex(JaltaRa.PointD position)
        {
            UpdateLockedVertex(position,false);
        }
        /// <summary>
        /// With both bearings drawn, picks the nearer locked line (index 1 when the first line is
        /// closer) and sends both bearings to the navigator again. With one bearing, it sends the
        /// current bearing and, when asked, lets the navigator update its position.
        /// IsLockedVertexSet already implies Nav is not null.
        /// </summary>
        public void UpdateLockedVertex(JaltaRa.PointD position, bool perpAndClose)
        {
            if (IsLockedVertexSet)
            {
                if (LockedCount == 2 && LockedCountMax == 2)
                {
                    double[] distances = GetLockedSegmentOffsets(new double[] { LockedVertexBearing1, LockedVertexBearing2 }, Nav.LockedVertex, position);
                    if (Nav != null)
                    {
                        LockedBearingIndex = distances[0] < distances[1] ? 1 : 2;
                        Nav.SetLockedVertexByMouse(Nav.LockedVertex, new double[] { LockedVertexBearing1, LockedVertexBearing2 }, CurrentTargetPath, IsLockedVertexSetHard, position);
                    }
                }
                else if (LockedCount == 1)
                {
                    if (Nav != null)
                    {
                        Nav.SetLockedVertexByMouse(Nav.LockedVertex, GetLockedVertexBearing(), CurrentTargetPath, IsLockedVertexSetHard, position);
                        if(perpAndClose)
                        {
                            Nav.UpdateLockedVertex(position);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Locked vertex point from the target path, or from the drawn path on mills; null when
        /// there is no lock.
        /// </summary>
        public JaltaRa.PointD GetLockedVertexPointD()
        {
            if (!IsLockedVertexSet)
            {
                return null;
            }
            if (!IsMill)
            {
                return CurrentTargetPath.GetVertex(Nav.LockedVertex);
            }
            return CurrentDrawnPath.GetVertex(Nav.LockedVertex);
        }
        /// <summary>
        /// Perpendicular distances from position to two infinite lines through the vertex, one
        /// along each bearing, built as traverses of 99999 each way.
        /// </summary>
        public double[] GetLockedSegmentOffsets(double[] bearings, int vert, JaltaRa.PointD position)
        {
            JaltaRa.PointD lv = CurrentTargetPath.GetVertex(vert);
            JaltaRa.PointD[] vertAB = { new JaltaRa.PointD(lv), new JaltaRa.PointD(lv), new JaltaRa.PointD(lv), new JaltaRa.PointD(lv) };
            SurveyMaths.traverse(bearings[0], 99999, vertAB[0]);
            SurveyMaths.traverse(bearings[0], -99999, vertAB[1]);
            SurveyMaths.traverse(bearings[1], 99999, vertAB[2]);
            SurveyMaths.traverse(bearings[1], -99999, vertAB[3]);
            return new double[]{ Math.Abs(GeometryTools.PerpendicularOffset(position, vertAB[0], vertAB[1]))
                , Math.Abs(GeometryTools.PerpendicularOffset(position, vertAB[2], vertAB[3]))};
        }
        /// <summary>
        /// Soft locks are cleared on every call; hard locks only when hardClear is true.
        /// </summary>
        public void ClearLockedVertex(bool hardClear)
        {
            if (hardClear || !LockedHard)
            {
                LockedHard = false;
                AllPathSearch = false;
                LockedVertexClosed = -1;
                LockedCount = 0;
                LockedVertexBearing1 = 0;
                LockedVertexBearing2 = 0;
                ClickLock = false;

                if (Nav != null)
                {
                    Nav.ClearLockedVertexByMouse();
                }
            }
        }
        /// <summary>
        /// Matches a bearing in either direction against the first locked bearing, and against the
        /// second when two bearings are expected.
        /// </summary>
        public bool LockedVertexMatchesSegment(double bearing)
        {
            if (!IsLockedVertexSet)
            {
                return false;
            }
            if (SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearing1))
            {
                return true;
            }
            if (LockedCountMax == 2)
            {
                if (SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearing2))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsLockedSegment(long id)
        {
            if (LockedSegmentIDs.Count > 0)
            {
                foreach (long idN in LockedSegmentIDs)
                {
                    if (idN == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The candidate's segment must contain the LockedID vertex, and then its bearing must
        /// match within 1.
        /// </summary>
        public bool IsOnLockedBearingAny(CutPosition pos)
        {
            if (!pos.IsVertexInSegment(LockedID))
            {
                return false;
            }
            return IsOnLockedBearingAny((double)pos.BearingTravel, 1);
        }
        public bool IsOnLockedBearing(double BearingLineSegment,double grace = 10)
        {
            return SurveyMaths.issamebearingbothdirections(GetLockedVertexBearing(), BearingLineSegment, grace);
        }
        /// <summary>
        /// The second bearing counts only once two bearings have been drawn.
        /// </summary>
        public bool IsOnLockedBearingAny(double BearingLineSegment, double grace = 10)
        {
            if (SurveyMaths.issamebearingbothdirections(GetLockedVertexBearing(), BearingLineSegment, grace))
            {
                return true;
            }
            if (LockedCount == 2)
            {
                return SurveyMaths.issamebearingbothdirections(LockedVertexBearing2, BearingLineSegment, grace);
            }
            return false;
        }
        /// <summary>
        /// Collapses the lock to one bearing; if the given bearing matches the second, the second
        /// becomes the first.
        /// </summary>
        public void SetLockedVertexSingle(double bearing)
        {
            LockedCount = 1;
            LockedBearingIndex = 1;
            if (SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearing2))
            {
                LockedVertexBearing1 = LockedVertexBearing2;
            }
        }
        /// <summary>
        /// The first registration after a reset clears the old IDs.
        /// </summary>
        public void SetLockedVertextCount(long id)
        {
            if (LockedCount == 0)
            {
                LockedSegmentIDs.Clear();
            }
            LockedCount++;
            LockedSegmentIDs.Add(id);
        }
        public int GetLockedVertex()
        {
            if(!IsLockedVertexSet)
            {
                return -1;
            }
            return Nav.LockedVertex;
        }
        /// <summary>
        /// Returns the input bearing when it is within 0.5 of the locked bearing in either
        /// direction, which keeps the input's direction.
        /// </summary>
        public double GetLockedVertexBearing(double brgin)
        {
            double brg = GetLockedVertexBearing();
            if (SurveyMaths.issamebearingbothdirections(brgin, brg, 0.5d))
            {
                return brgin;
            }
            return brg;
        }
        /// <summary>
        /// Turned by 180 when travel along the vertices is forward.
        /// </summary>
        public double GetLockedVertexBearingEitherDirection()
        {
            double brg = GetLockedVertexBearing();
            if (!Nav.VertexTravelForward)
            {
                return brg;
            }
            return SurveyMaths.degrees(brg + 180d);
        }
        /// <summary>
        /// Temporary locks use the navigator's bearing; otherwise LockedBearingIndex picks the
        /// stored bearing.
        /// </summary>
        public double GetLockedVertexBearing()
        {
            if (!IsLockedVertexTempSet)
            {
                if (LockedBearingIndex == 1)
                {
                    return LockedVertexBearing1;
                }
                return LockedVertexBearing2;
            }
            return Nav.LockedVertexBearing;
        }
        /// <summary>
        /// Locked bearing turned by 180 when travel is not forward.
        /// </summary>
        public double GetLockedVertexBearingByDirection()
        {
            if (!Nav.VertexTravelForward)
            {
                return SurveyMaths.degrees(GetLockedVertexBearing() + 180d);
            }
            return GetLockedVertexBearing();
        }
        public void ClearCircleSearch()
        {
            CircleSearchId = CircleSearchEntityId = -1;
        }
        /// <summary>
        /// Loads circles, then searches. With a touch recorded, it searches only when a circle is
        /// already chosen and has been touched five times; with no touch, it searches circles only.
        /// </summary>
        public bool SetNearestCircleOrArc(DrawAreaControl drawArea, JaltaRa.PointD centreFound, JaltaRa.PointD cutterCentre, double offsetDistance)
        {
            LoadCircles(drawArea);
            if (IsLastTouchPosSet)
            {
                if (CircleSearchEntityId != -1 && GetLastTouchCount() == 5)
                {
                    return SetNearestCircleOrArc(centreFound, cutterCentre, offsetDistance, false, false);
                }
            }
            else
            {
                return SetNearestCircleOnly(centreFound,cutterCentre, offsetDistance);
            }
            return (false);
        }
        public bool SetNearestCircleOnly(JaltaRa.PointD centreFound, JaltaRa.PointD cutterCentre, double offsetDistance)
        {
            return SetNearestCircleOrArc(centreFound, cutterCentre, offsetDistance, false, true);
        }
        /// <summary>
        /// Without finger, takes the first entry whose centre lies within offsetDistance of the
        /// cutter centre. With finger, it clears the search, takes the first arc crossing the
        /// square of half-side offsetDistance around the cutter centre, counts it as an arc touch
        /// and sets CircleSearchEntityId. centreFound receives that arc's centre.
        /// </summary>
        public bool SetNearestCircleOrArc(JaltaRa.PointD centreFound, JaltaRa.PointD cutterCentre, double offsetDistance, bool finger, bool circlesOnly)
        {
            long success = -1;
            double offset = offsetDistance;
            if (finger)
            {
                ClearCircleSearch();
            }
            WorldPoint[] insideRect = DrawControlManager.GetWorldPolygonSides(new JaltaRa.PointW(cutterCentre.X - offset, cutterCentre.Y - offset), new JaltaRa.PointW(cutterCentre.X + offset, cutterCentre.Y + offset));
            foreach (Draw2PointArc arcEntity in CircleSearchCentrePoints)
            {
                if (circlesOnly && !arcEntity.IsCircle())
                {
                    continue;
                }
                JaltaRa.PointD d4 = arcEntity.GetPointD(Tool.ARC_CENTRE);
                if (!finger && SurveyMaths.distance(d4, cutterCentre) < offsetDistance)
                {
                    success = arcEntity.ID;
                }
                if (finger && success == -1)
                {
                    JaltaRa.PointD[] des = { new JaltaRa.PointD(arcEntity.GetPointD(Tool.ARC_FROM)), new JaltaRa.PointD(arcEntity.GetPointD(Tool.ARC_TO)), new JaltaRa.PointD(arcEntity.GetPointD(Tool.ARC_CENTRE)) };
                    if (GeometryTools.ArcCutsPoly(insideRect, des[0].X, des[0].Y, des[1].X, des[1].Y, des[2].X, des[2].Y))
                    {
                        success = arcEntity.ID;
                    }
                }
                if (success != -1)
                {
                    if (centreFound != null)
                    {
                        centreFound.Copy(d4);
                    }
                    if (!finger)
                    {
                        break;
                    }
                    SetLastTouch(success, true);
                    CircleSearchEntityId = success;
                    break;
                }
            }
            return (success != -1);
        }
        /// <summary>
        /// Fills candidates in order and stops once the cut counts add up to more than one, leaving
        /// the remaining slots null.
        /// </summary>
        private void LoadIntersectingPointsUnderCut(CutPosition[] adjustPos, int[] verts, JaltaRa.Paths.VectorPathSegment[] vertSegments, int vertex, int count, JaltaRa.PointD currentCentre)
        {
            int ip = 0;
            for (int ix = 0; ix < count; ix++)
            {
                adjustPos[ix] = GetCutterLinePointsDefineUnderCut(vertSegments[ix], currentCentre, verts, ix);
                if (adjustPos[ix] != null)
                {
                    ip += adjustPos[ix].Cuts;
                    if (ip > 1)
                    {
                        break;
                    }
                }
            }
        }
        private void RemoveUnwantedSecondPositions()
        {
            RemoveUnwantedSecondPositions(-1);
        }
        /// <summary>
        /// With vertex -1, removes entries more than 0.005 beyond the shortest direct distance, so
        /// 1.000, 1.004 and 1.200 keep the first two. Otherwise removes entries whose segment lacks
        /// vertex. One entry goes per scan until none qualifies.
        /// </summary>
        private void RemoveUnwantedSecondPositions(int vertex)
        {
            if (cutPointPositionsByVertex.Count < 2)
            {
                return;
            }
            double shortestDST = 9999f;
            for (int ia = 0; ia < cutPointPositionsByVertex.Count; ia++)
            {
                if (cutPointPositionsByVertex.Values[ia].DistanceDirect < shortestDST)
                {
                    shortestDST = cutPointPositionsByVertex.Values[ia].DistanceDirect;
                }
            }

            while (true)
            {
                bool found = false;
                int keyToRemove = -1;
                for (int ix = 0; ix < cutPointPositionsByVertex.Count; ix++)
                {
                    if (vertex == -1)
                    {
                        if (cutPointPositionsByVertex.Values[ix].DistanceDirect > shortestDST + 0.005)
                        {
                            keyToRemove = ix;
                            found = true;
                            break;
                        }
                    }
                    else
                    {
                        if (!cutPointPositionsByVertex.Values[ix].IsVertexInSegment(vertex))
                        {
                            keyToRemove = ix;
                            found = true;
                            break;
                        }
                    }
                }
                if (found && keyToRemove > -1)
                {
                    cutPointPositionsByVertex.RemoveAt(keyToRemove);
                }
                else
                {
                    break;
                }
            }

        }
        /// <summary>
        /// Gets count vertex indexes starting at vertex in the given direction, together with their
        /// segments. Under a hard lock, segments that do not use the locked vertex or are not on
        /// its bearing become null. The candidate array is reallocated to the same length with
        /// every slot null.
        /// </summary>
        private void LoadVertexPointsForTests(ref CutPosition[] adjustPos, ref int[] verts, ref JaltaRa.Paths.VectorPathSegment[] vertSegments, int vertex, int count, bool Direction)
        {
            verts = CurrentTargetPath.ResolveVertexs(Direction, vertex, count);
            vertSegments = CurrentVectorPath.GetVertexSegments(verts);
            if (IsLockedVertexSetHard)
            {
                for (int ix = 0; ix < vertSegments.Length; ix++)
                {
                    if (vertSegments[ix] == null || !vertSegments[ix].IsVertexUsed(Nav.LockedVertex) || !IsOnLockedBearing(vertSegments[ix].Bearing))
                    {
                        vertSegments[ix] = null;
                    }
                }
            }
            adjustPos = new CutPosition[vertSegments.Length];
        }
        /// <summary>
        /// Line segments get the perpendicular test, and arcs get the circular or shaped arc test.
        /// Candidates outside the crash distance are invalidated, and valid line candidates have
        /// their bearing reversed when travel is backward. Returns whether an arc test found the
        /// cutter inside an arc.
        /// </summary>
        private bool LoadBetterPathPositions(CutPosition[] adjustPos, int[] verts, JaltaRa.Paths.VectorPathSegment[] vertSegments
            , JaltaRa.PointD currentCentre, double crashDistance, double[] crashRanges)
        {
            bool insideArc = false;
            int l = vertSegments.Length;
            for (int ix = 0; ix < l; ix++)
            {
                if (vertSegments[ix] != null)
                {
                    bool b = vertSegments[ix].IsArc;
                    if (!b)
                    {
                        adjustPos[ix] = GetCutterLinePerpIntersectionPoint(vertSegments[ix], currentCentre, verts, ix, IsLockedVertexSet, crashRanges);
                    }
                    else if (IsCutterCircular)
                    {
                        adjustPos[ix] = GetCutterArcPerpIntersectionPointCircularCutter(vertSegments[ix], currentCentre, ref insideArc, crashRanges);
                    }
                    else
                    {
                        adjustPos[ix] = GetCutterArcPerpIntersectionPointNonCircularCutter(vertSegments[ix], currentCentre, verts, ix, ref insideArc, crashRanges);
                    }
                    if (adjustPos[ix] != null)
                    {
                        if (!adjustPos[ix].IsCrashApproaching(crashDistance))
                        {
                            adjustPos[ix].SetInvalid();
                        }
                        else if (!b && !Nav.VertexTravelForward)
                        {
                            adjustPos[ix].ReverseBearing();
                        }
                    }
                }
            }
            return insideArc;
        }
        /// <summary>
        /// Tests the first count-1 slots. The under-cut line test never returns null. An invalid
        /// result falls back, when there is no hard lock, to the normal arc or line test; the
        /// fallback survives only within crash distance and, for lines, only when intersecting, or
        /// under a turn lock only when on that bearing within 5.
        /// </summary>
        private bool LoadBetterPathUnderCutPositions(CutPosition[] adjustPos, int[] verts, JaltaRa.Paths.VectorPathSegment[] vertSegments, int count, JaltaRa.PointD currentCentre, double crashDistance, double[] crashRanges, CutIndicatorBase ciData)
        {
            bool insideArc = false;
            for (int ix = 0; ix < count - 1; ix++)
            {
                if (vertSegments[ix] != null)
                {

                    adjustPos[ix] = GetCutterLinePerpIntersectionPointUnderCut(vertSegments[ix], currentCentre, IsLockedVertexSet, ciData);
                    if (!adjustPos[ix].IsValid && !IsLockedVertexSetHard)
                    {
                        if (vertSegments[ix].IsArc)
                        {
                            adjustPos[ix] = GetCutterArcPerpIntersectionPointNonCircularCutter(vertSegments[ix], currentCentre, verts, ix, ref insideArc, crashRanges);
                        }
                        else
                        {
                            adjustPos[ix] = GetCutterLinePerpIntersectionPoint(vertSegments[ix], currentCentre, verts, ix, false, crashRanges);
                        }
                        if (adjustPos[ix] != null)
                        {
                            if (!adjustPos[ix].IsCrashApproaching(crashDistance) || (!adjustPos[ix].IsIntersectionSegment && !vertSegments[ix].IsArc))
                            {
                                if (ciData.IsTurnLockBearingSet)
                                {
                                    if (!JaltaRa.SurveyMaths.issamebearingbothdirections((double)ciData.TurnLockBearing, (double)adjustPos[ix].BearingTravel, 5))
                                    {
                                        adjustPos[ix].SetInvalid();
                                    }
                                }
                                else
                                {
                                    adjustPos[ix].SetInvalid();
                                }
                            }
                        }
                    }
                    else if (adjustPos[ix].IsValid)
                    {
                        // A valid under-cut at zero distance stops counting as an under-cut.
                        // Under-cuts and lines count as intersections only when their bearing
                        // differs from travel, in either direction, by 5 or more.
                        if (adjustPos[ix].IsUnderCutSegment && SurveyMaths.isequal(adjustPos[ix].DistanceDirect, 0))
                        {
                            adjustPos[ix].IsUnderCutSegment = false;
                        }
                        if (adjustPos[ix].IsUnderCutSegment)
                        {
                            adjustPos[ix].IsIntersectionSegment = IsCourseChangingTravelBearing(adjustPos[ix].BearingTravel);
                        }
                        else if (vertSegments[ix].IsLine)
                        {
                            adjustPos[ix].IsIntersectionSegment = IsCourseChangingTravelBearing(adjustPos[ix].BearingTravel);
                            // A line marked as intersecting that the cutter does not actually
                            // cross is tested again with the normal method, and must then be
                            // within crash distance and intersecting.
                            if (adjustPos[ix].IsIntersectionSegment)
                            {
                                if (!IsCutterLineIntersecting(vertSegments[ix].FrPointD, vertSegments[ix].ToPointD, currentCentre))
                                {
                                    adjustPos[ix] = GetCutterLinePerpIntersectionPoint(vertSegments[ix], currentCentre, verts, ix, false, crashRanges);
                                    if (!adjustPos[ix].IsCrashApproaching(crashDistance) || !adjustPos[ix].IsIntersectionSegment)
                                    {
                                        adjustPos[ix].SetInvalid();
                                    }
                                }
                            }
                            else
                            {
                                adjustPos[ix].SetInvalid();
                            }
                        }
                    }
                }
            }
            return insideArc;
        }
        /// <summary>
        /// Copies the position, distance, under-cut flag, bearing and the given intersection flag
        /// onto every map entry on the same segment; returns whether any entry matched.
        /// </summary>
        public bool SetBetterPositionUnderCut(CutPosition position, bool onIntersectingCourse)
        {
            bool found = false;
            foreach (int keyVert in cutPointPositionsByVertex.Keys)
            {
                CutPosition posByVertex = cutPointPositionsByVertex[keyVert];

                if (posByVertex.IsSameSegment(position.VertexFr, position.VertexTo))
                {
                    posByVertex.SetPosition(position.GetPointD());
                    posByVertex.DistanceDirect = position.DistanceDirect;
                    posByVertex.IsUnderCutSegment = position.IsUnderCutSegment;
                    posByVertex.BearingTravel = position.BearingTravel;
                    posByVertex.IsIntersectionSegment = onIntersectingCourse;
                    found = true;
                }
            }
            return found;
        }
        /// <summary>
        /// Any lock except a two-bearing vertex lock returns the locked bearing. Otherwise it
        /// returns the bearing of the path segment perpendicular to the centre, or the input
        /// bearing when there is no target.
        /// </summary>
        public float GetCorrectBearingAC(JaltaRa.PointD currentCentre, int vertex, float bearing)
        {
            double dst = 99999;
            double b = bearing;
            if (IsLockedAnythingSet && !IsLockedVertexDoubleBearingVisible)
            {
                return (float)GetLockedVertexBearing();
            }
            if (CurrentTargetPath != null)
            {
                CurrentTargetPath.GetPerpIntersectionVertex(currentCentre, out dst, out b);
            }
            return (float)b;
        }
        /// <summary>
        /// Chooses the current vertex. It starts from the point-to-point vertex, which a hard lock
        /// overrides and otherwise the perpendicular vertex replaces. The point-to-point vertex
        /// comes back when it is within crash range of the centre or nearer than the perpendicular
        /// distance. The segment bearing is also stored.
        /// </summary>
        public void GetCorrectClosestVertexToCentrePoint(CutIndicatorBase ciData)
        {
            ciData.VertexCurrent = ciData.VertexInitialP2P;
            if (Nav != null && Nav.IsLockedVertexHard)
            {
                ciData.VertexCurrent = Nav.LockedVertex;
            }
            double dst = 99999;
            double b = ciData.LastTravelBearing;
            if (CurrentTargetPath != null)
            {
                ciData.VertexInitial = CurrentTargetPath.GetPerpIntersectionVertex(ciData.CurrentCentre, out dst, out b);
                if (ciData.VertexInitial != -1)
                {
                    if (!Nav.IsLockedVertexHard)
                    {
                        ciData.VertexCurrent = ciData.VertexInitial;
                    }
                    if (ciData.VertexInitialP2P != ciData.VertexInitial && Nav != null && !Nav.IsLockedVertexHard)
                    {
                        JaltaRa.PointD vert = CurrentTargetPath.GetVertex(ciData.VertexInitialP2P);
                        double dst2 = ciData.CurrentCentre.Length(vert);
                        if (ciData.IsCrashApproaching(dst2))
                        {
                            ciData.VertexCurrent = ciData.VertexInitialP2P;
                        }
                        else if (dst2 < dst)
                        {
                            ciData.VertexCurrent = ciData.VertexInitialP2P;
                        }

                    }
                }
            }
            ciData.TargetPathBearingAc = (float)b;
        }
        #region WORK OUT BEST INTERSECTION POSITIONS
        /// <summary>
        /// Rejected positions are invalidated. An existing vertex entry is replaced only by a
        /// better position. A new vertex is added when the candidate is a perpendicular
        /// intersection, an arc, or the first entry, or when the cutter is circular; otherwise it
        /// is ignored.
        /// </summary>
        private void UpdateOrAddToBestPositions(CutPosition adjustPos, CutIndicatorBase ciData)
        {
            if (ciData.RejectBadPosition(adjustPos.GetPointD()))
            {
                adjustPos.SetInvalid();
                return;
            }
            int vert = adjustPos.Vertex;
            if (cutPointPositionsByVertex.ContainsKey(vert))
            {
                if (IsBetterPosition(cutPointPositionsByVertex[vert], adjustPos, ciData.LastTravelBearing))
                {
                    cutPointPositionsByVertex[vert] = adjustPos;
                }
            }
            else
            {
                if (adjustPos.IsSegmentPerpendicular && adjustPos.IsIntersectionSegment)
                {
                    cutPointPositionsByVertex.Add(vert, adjustPos);
                }
                else if (cutPointPositionsByVertex.Count < 1 || adjustPos.IsArc)
                {
                    cutPointPositionsByVertex.Add(vert, adjustPos);
                }
                else if (IsCutterCircular)
                {
                    cutPointPositionsByVertex.Add(vert, adjustPos);
                }
            }
        }
        /// <summary>
        /// Only points with equal distances that are not the same point compete. The midpoint is
        /// pushed half their separation along the travel bearing, which lands on the point ahead
        /// when travel runs along the pair, and the new position wins if it is nearer that spot.
        /// </summary>
        private bool IsBetterPosition(CutPosition here, CutPosition adjustPos, float travelBearing)
        {
            JaltaRa.PointD[] pts = { here.GetPointD(), adjustPos.GetPointD() };
            double dst = pts[0].Length(pts[1]);

            if (SurveyMaths.isequal(here.DistanceDirect, adjustPos.DistanceDirect) && !SurveyMaths.iszero(dst))
            {

                JaltaRa.PointD midPoint = pts[0].MidPoint(pts[1]);
                midPoint.Traverse(travelBearing, dst / 2);
                return pts[1].Length(midPoint) < pts[0].Length(midPoint);
            }
            return false;
        }
        #endregion

        #region UNDERCUT METHODS
        /// <summary>
        /// Orders two cut points: with equal X (within 0.005) by rising Y, and with equal Y by
        /// rising X, so (1,5),(1,2) becomes (1,2),(1,5). Other cases follow the sign tests in the
        /// code.
        /// </summary>
        private JaltaRa.PointD[] GetCutterUnderCutOrder(JaltaRa.PointD cut1, JaltaRa.PointD cut2)
        {
            bool isPosBrgInc = true;
            if (SurveyMaths.isequal(cut1.X, cut2.X, 0.005))
            {
                isPosBrgInc = cut2.Y > cut1.Y;
            }
            else if (SurveyMaths.isequal(cut1.Y, cut2.Y, 0.005))
            {
                isPosBrgInc = cut2.X > cut1.X;
            }
            else if (cut2.X - cut1.X > 0)
            {
                isPosBrgInc = cut2.Y - cut1.Y > 0;
            }
            else if (cut2.Y - cut1.Y > 0)
            {
                isPosBrgInc = cut2.Y - cut1.Y > 0;
            }
            else
            {
                isPosBrgInc = false;
            }
            if (isPosBrgInc)
            {
                return new JaltaRa.PointD[] { cut1, cut2 };
            }
            return new JaltaRa.PointD[] { cut2, cut1 };
        }
        /// <summary>
        /// True when the base point's signed perpendicular offset from the cut line is below
        /// 0.0001.
        /// </summary>
        private bool SetCutterSideForUnderCut(JaltaRa.PointD basePoint, JaltaRa.PointD cut1, JaltaRa.PointD cut2)
        {
            double per = GeometryTools.PerpendicularOffset(basePoint, cut1, cut2);
            return per < 0.0001;
        }
        #endregion
        /// <summary>
        /// Finds where the cutter outline meets the way to nearestVertex. Arc edges give their
        /// crossings with the line through the vertex and the base point, extended past both ends.
        /// Line edges give an end lying on the vertex, or the foot point when the vertex lies on
        /// the edge. The found point nearest the vertex wins; if none is found, a copy of
        /// nearestVertex is returned.
        /// </summary>
        public JaltaRa.PointD GetNearestPointOnCutter(JaltaRa.PointD nearestVertex, JaltaRa.PointD basePoint)
        {
            JaltaRa.PointD pt = new JaltaRa.PointD(nearestVertex);
            double outBrg = 0;
            double perpOffOut = 0;
            double perpBrgOut = 0;
            double perpOff = 0;
            List<JaltaRa.PointD> found = new List<JaltaRa.PointD>();
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsArc)
                {
                    JaltaRa.PointD[] interList = {JaltaRa.PointD.InvalidPoint, JaltaRa.PointD.InvalidPoint };
                    if (GetSegmentIntersectionToArcPoints(new JaltaRa.PointD[] { nearestVertex, basePoint }, item, basePoint, interList,0,false,true))
                    {
                        if(interList[0].IsValidPoint())
                        {
                            found.Add(interList[0]);
                        }
                        if (interList[1].IsValidPoint())
                        {
                            found.Add(interList[1]);
                        }
                    }
                }
                else
                {
                    JaltaRa.PointD fr = item.GetPointFrom(basePoint);
                    JaltaRa.PointD to = item.GetPointTo(basePoint);
                    if (SurveyMaths.iszero(SurveyMaths.distance(fr, nearestVertex)))
                    {
                        found.Add(fr);
                    }
                    else if (SurveyMaths.iszero(SurveyMaths.distance(to, nearestVertex)))
                    {
                        found.Add(to);
                    }
                    else
                    {
                        // The perpoffs outputs are used here as distance along the edge, edge
                        // length and edge bearing, so the foot is reached by travelling from fr
                        // along the edge.
                        perpOff = System.Math.Abs(SurveyMaths.perpoffs(nearestVertex, fr, to, out outBrg, out perpOffOut, out perpBrgOut));
                        if (AcceptDistance(perpOff, 99999, outBrg, perpOffOut, false, 0.005) && SurveyMaths.iszero(perpOff))
                        {
                            pt.Traverse(fr, perpBrgOut, outBrg);
                            found.Add(new PointD(pt));
                        }
                    }
                }
            }
            int n = -1;
            if (found.Count > 1)
            {               
                double last = CutPosition.HIGH_VALUE_OFFSET;
                int ix = 0;
                foreach (JaltaRa.PointD spt in found)
                {
                    if (spt.Length (nearestVertex) < last)
                    {
                        n = ix;
                        last = spt.Length(nearestVertex);
                    }
                    ix++;
                }
            }
            if (found.Count > 0)
            {
                if (n > -1)
                {
                    return found[n];
                }
                else
                {
                    return found[0];
                }
            }
            return pt;
        }
        /// <summary>
        /// Nearest cutter point to an arc segment's centre. Arc edges give the point toward that
        /// centre, with clearance equal to centre distance minus both radii (10 - 1 - 6 = 3). Line
        /// edges give an end lying on the centre, or the foot point with the segment radius
        /// subtracted. The first edge that produces a result ends the search; if none does, a copy
        /// of basePoint is returned.
        /// </summary>
        public JaltaRa.PointD GetNearestPointOnCutter(JaltaRa.Paths.VectorPathSegment segment, JaltaRa.PointD basePoint)
        {
            JaltaRa.PointD pt = new JaltaRa.PointD(basePoint);
            double outBrg = 0;
            double perpOffOut = 0;
            double perpBrgOut = 0;
            double perpOff = 0;
            double bestDistance = 99999;
            bool found = false;
            double rad = segment.GetRadius();
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsCircle)
                {
                    continue;
                }
                if (item.IsArc)
                {
                    JaltaRa.PointD cc = item.GetPointCentre(basePoint);
                    perpOff = SurveyMaths.distance(cc, segment.CePointD) - item.GetRadius() - rad;
                    JaltaRa.PointD pd = new JaltaRa.PointD();
                    pd.Traverse(cc, segment.CePointD, item.GetRadius());
                    if (item.IsPointOnArc(pd,basePoint) && segment.IsPointInArc(pd) && perpOff < bestDistance)
                    {
                        pt.Copy(pd);
                        bestDistance = perpOff;
                        found = true;
                    }
                }
                else
                {
                    JaltaRa.PointD fr = item.GetPointFrom(basePoint);
                    JaltaRa.PointD to = item.GetPointTo(basePoint);
                    if (SurveyMaths.iszero(SurveyMaths.distance(fr, segment.CePointD)))
                    {
                        pt.Copy(fr);
                        found = true;
                    }
                    else if (SurveyMaths.iszero(SurveyMaths.distance(to, segment.CePointD)))
                    {
                        pt.Copy(to);
                        found = true;
                    }
                    else
                    {
                        perpOff = System.Math.Abs(SurveyMaths.perpoffs(segment.CePointD, fr, to, out outBrg, out perpOffOut, out perpBrgOut));
                        perpOff-=rad;
                        if (AcceptDistance(perpOff, 99999, outBrg, perpOffOut, false, 0.005) && perpOff < bestDistance)
                        {
                            pt.Traverse(fr, perpBrgOut, outBrg);
                            bestDistance = perpOff;
                            found = true;
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            return pt;
        }
        /// <summary>
        /// Writes into perpOffsetPoint the outline point nearest the vertex across all edges: arc
        /// points toward it, line ends and in-range foot points. Returns a CutPosition holding that
        /// point and its distance from the vertex.
        /// </summary>
        public CutPosition GetNearestPointOnCutter(int vertex, JaltaRa.PointD nearestVertex, JaltaRa.PointD perpOffsetPoint, JaltaRa.PointD basePoint)
        {
            double outBrg = 0;
            double perpOffOut = 0;
            double perpBrgOut = 0;
            double perpOff = 0;
            double bestDistance = 9999;
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsArc)
                {
                    JaltaRa.PointD cc = item.GetPointCentre(basePoint);
                    perpOff = SurveyMaths.distance(cc, nearestVertex) - item.GetRadius();
                    if (perpOff < bestDistance)
                    {
                        bestDistance = perpOff;
                        perpOffsetPoint.Traverse(cc, nearestVertex, item.GetRadius());
                    }
                }
                else
                {
                    JaltaRa.PointD fr = item.GetPointFrom(basePoint);
                    JaltaRa.PointD to = item.GetPointTo(basePoint);
                    perpOff = SurveyMaths.distance(fr, nearestVertex);
                    if (perpOff < bestDistance)
                    {
                        bestDistance = perpOff;
                        perpOffsetPoint.Copy(fr);
                    }
                    perpOff = SurveyMaths.distance(to, nearestVertex);
                    if (perpOff < bestDistance)
                    {
                        bestDistance = perpOff;
                        perpOffsetPoint.Copy(to);
                    }
                    perpOff = System.Math.Abs(SurveyMaths.perpoffs(nearestVertex, fr, to, out outBrg, out perpOffOut, out perpBrgOut));
                    if (AcceptDistance(perpOff, bestDistance, outBrg, perpOffOut, false, 0.005))
                    {
                        perpOffsetPoint.Traverse(fr, perpBrgOut, outBrg);
                        bestDistance = perpOff;
                    }
                }
            }
            return new CutPosition(perpOffsetPoint, vertex, nearestVertex.Length(perpOffsetPoint));
        }

        #region TEST a point
        private bool IsCutterIntersectingLine(JaltaRa.PointD from, double bearing, JaltaRa.PointD basePoint)
        {
            return IsCutterIntersectingLine(from, null, bearing, basePoint);
        }
        /// <summary>
        /// Extends a line through from along bearing by 99999 each way and tests it against the
        /// cutter. When inter is given, the crossing nearer to from is copied into it.
        /// </summary>
        private bool IsCutterIntersectingLine(JaltaRa.PointD from, JaltaRa.PointD inter, double bearing, JaltaRa.PointD basePoint)
        {
            JaltaRa.PointD[] points = { new JaltaRa.PointD(from), new JaltaRa.PointD(from) };
            SurveyMaths.traverse(bearing, 99999, points[0]);
            SurveyMaths.traverse(bearing, -99999, points[1]);
            JaltaRa.PointD[] pd_inter = inter == null ? null : new JaltaRa.PointD[] { new JaltaRa.PointD(), new JaltaRa.PointD() };
            bool isInter = IsCutterLineIntersecting(points, basePoint, pd_inter,0,false);
            if (isInter && inter != null)
            {
                if (pd_inter[0].Length(from) < pd_inter[1].Length(from))
                {
                    inter.Copy(pd_inter[0]);
                    return isInter;
                }
                inter.Copy(pd_inter[1]);
            }
            return isInter;
        }
        #endregion
        #region CALCULATE POSITION FOR LINES
        /// <summary>
        /// Candidate for an arc segment with a shaped cutter; null under a hard lock. Line edges
        /// use their nearest arc point and its signed distance, where a negative value marks an
        /// under-cut. Arc edges use the point one radius from the cutter arc centre in line with
        /// the nearest segment point, plus the crossings of the centre line with the cutter circle
        /// that lie on both arcs. A radial difference past 0.001 outward for clockwise segments, or
        /// inward for anticlockwise ones, marks an under-cut. The bearing stored is the tangent.
        /// </summary>
        private CutPosition GetCutterArcPerpIntersectionPointNonCircularCutter(JaltaRa.Paths.VectorPathSegment segment, JaltaRa.PointD basePoint, int[] verts, int vert, ref bool insideArc, double[] crashRanges)
        {
            if (IsLockedVertexSetHard)
            {
                return null;
            }
            JaltaRa.PointD perpPt = new JaltaRa.PointD();
            double distFr = 0;
            double bestDistance = 9999;
            bool isUnderCut = false;
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsCircle)
                {
                    continue;
                }
                JaltaRa.PointD[] line = { item.GetPointFrom(basePoint), item.GetPointTo(basePoint) };
                if (item.IsLine)
                {
                    JaltaRa.PointD pd = segment.GetNearestArcLinePoint(line, 5, basePoint, out distFr);
                    if (pd != null && Math.Abs(distFr) < bestDistance)
                    {
                        perpPt.Copy(pd);
                        bestDistance = Math.Abs(distFr);
                        if (distFr < 0)
                        {
                            isUnderCut = true;
                        }
                        insideArc = segment.IsIncludedAngle(perpPt);
                    }
                }
                else
                {
                    JaltaRa.PointD arcCut = item.GetPointCentre(basePoint);
                    JaltaRa.PointD pd = segment.GetNearestArcLinePoint(arcCut, basePoint);
                    if (pd != null)
                    {
                        double dst = pd.Length(arcCut) - item.GetRadius();
                        if (dst < bestDistance)
                        {
                            double brg = pd.BearingFrom(arcCut);
                            perpPt.Traverse(arcCut, JaltaRa.SurveyMaths.degrees(brg + 180), -item.GetRadius());
                            bestDistance = dst;
                        }
                    }
                    JaltaRa.PointD[] aln = { segment.CePointD, item.GetPointCentre(basePoint) };
                    JaltaRa.PointD[] ints = SurveyMaths.arc_line_intersection_points_to_array(aln[0], aln[1], aln[1], item.GetRadius(), 0.001);
                    if (ints != null)
                    {
                        bool isCloseBy = false;
                        for (int ix = 0; ix < 2; ix++)
                        {
                            if (ints[ix] != null)
                            {
                                if (!item.IsPointOnArc(ints[ix], basePoint))
                                {
                                    ints[ix] = null;
                                }
                                else
                                {
                                    isCloseBy = true;
                                }
                            }
                        }
                        if (isCloseBy)
                        {
                            for (int ix = 0; ix < 2; ix++)
                            {
                                if (ints[ix] != null && !segment.IsPointInArc(ints[ix]))
                                {
                                    ints[ix] = null;
                                }
                            }
                        }
                        for (int ix = 0; ix < 2; ix++)
                        {
                            if (ints[ix] != null)
                            {
                                double rad_diff = ints[ix].Length(segment.CePointD) - segment.GetRadius();
                                if (rad_diff < bestDistance)
                                {
                                    perpPt.Copy(ints[ix]);
                                    bestDistance = Math.Abs(rad_diff);
                                    insideArc = true;
                                    if (segment.IsCW)
                                    {
                                        if (rad_diff > 0.001)
                                        {
                                            isUnderCut = true;
                                        }
                                    }
                                    else if (rad_diff < -0.001)
                                    {
                                        isUnderCut = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (!perpPt.IsZero())
            {
                CutPosition pos = new CutPosition(segment) { IsArc = true };
                SetCutterArcIntersect(segment, pos, perpPt, basePoint, false, bestDistance, crashRanges);
                pos.SetPosition(perpPt);
                pos.IsUnderCutSegment = isUnderCut;
                pos.BearingTravel = (float)SurveyMaths.bearing(segment.CePointD, perpPt) + 90;
                return pos;
            }
            return null;
        }
        /// <summary>
        /// Candidate for an arc segment with a circular cutter: where the travel line through the
        /// centre meets the arc, or else the nearest arc point if it is within crash range and
        /// matches the travel bearing within 5. insideArc comes from SetCutterArcIntersect or, when
        /// there is no candidate, from the centre lying within the arc.
        /// </summary>
        private CutPosition GetCutterArcPerpIntersectionPointCircularCutter(JaltaRa.Paths.VectorPathSegment segment, JaltaRa.PointD basePoint, ref bool insideArc, double[] crashRanges)
        {
            if (IsLockedVertexSetHard)
            {
                return null;
            }
            double bestDistance = 99999;
            JaltaRa.PointD[] da = new JaltaRa.PointD[] { new JaltaRa.PointD(basePoint), new JaltaRa.PointD(basePoint) };
            SurveyMaths.traverse(LastTravelBearingAvg, 99999, da[0]);
            SurveyMaths.traverse(LastTravelBearingAvg, -99999, da[1]);
            JaltaRa.PointD pd = segment.GetNearestArcLineIntersectionPoint(da, 5, basePoint);
            if (pd == null)
            {
                pd = segment.GetNearestArcLinePoint(da, 5f, basePoint, out bestDistance);
                //to resolve false positive on arc line etc.
                if (pd != null)
                {
                    if (pd.Length(basePoint) > crashRanges[0])
                    {
                        pd = null;
                    }
                    else if (!SurveyMaths.issamebearing(LastTravelBearingAvg, pd.BearingFrom(basePoint), 5))
                    {
                        pd = null;
                    }
                }
            }
            if (pd != null)
            {
                CutPosition d_pd = new CutPosition(segment) { IsArc = true };
                if (SetCutterArcIntersect(segment, d_pd, basePoint, basePoint, true, basePoint.Length(pd), crashRanges))
                {
                    insideArc = true;
                }
                d_pd.SetPosition(pd);
                d_pd.DistanceToVertices = segment.GetNearestArcLinePointDistance(pd);
                d_pd.BearingTravel = (float)SurveyMaths.degrees(SurveyMaths.bearing(segment.CePointD, pd) + 90);
                d_pd.BearingSegment = (float)SurveyMaths.degrees(SurveyMaths.bearing(segment.CePointD, segment.FrPointD) + 90);
                return d_pd;
            }
            if (segment.IsPointInArc(basePoint, -5))
            {
                insideArc = true;
            }
            return null;
        }
        /// <summary>
        /// Candidate for a line segment. Circle edges measure the centre either along travel or
        /// perpendicular to the line. Other edges take crossings (distance 0, returned at once),
        /// edge ends projected on the line, line ends projected on the edge and arc extremes,
        /// keeping the smallest distance d. Shaped cutters then test intersection again, and an
        /// oblique distance is converted to one measured along travel.
        /// </summary>
        private CutPosition GetCutterLinePerpIntersectionPoint(JaltaRa.Paths.VectorPathSegment vertSegment, JaltaRa.PointD basePoint, int[] verts, int vert, bool forceMatch, double[] crashRanges)
        {
            JaltaRa.PointD v1 = vertSegment.FrPointD;
            JaltaRa.PointD v2 = vertSegment.ToPointD;
            if (v1 == null || v2 == null)
            {
                return null;
            }
            CutPosition pos = new CutPosition(vertSegment) { IsSegmentPerpendicular = true, Length = v1.Length(v2) };
            double offset = 0;
            double atPointX = 0;
            double atPointY = 0;
            double d = 9999;
            JaltaRa.PointD tempPoint = new JaltaRa.PointD();
            pos.BearingTravel = (float)vertSegment.Bearing;
            pos.DistanceDirect = d;
            // Lathe candidates start out as intersection segments.
            pos.IsIntersectionSegment = IsLathe;
            double dstPremimeter = SurveyMaths.perpoffs(basePoint, v1, v2, out offset, out atPointX, out atPointY);
            double ppPrem = dstPremimeter;
            // Records which side of the line the centre is on; arc extremes are judged against
            // this side.
            bool latheToRight = ppPrem > -0.0001 ? true : false;
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsCircle)
                {
                    JaltaRa.PointD cc = item.GetPointCentre(basePoint);
                    //FIRST DEAL WITH THE CO-LINEAR CASE. 
                    if (!SurveyMaths.issamebearingbothdirections(LastTravelBearingAvg, vertSegment.Bearing, 2.5))
                    {
                        JaltaRa.PointD pcc = new JaltaRa.PointD(cc);
                        pcc.Traverse((double)LastTravelBearingAvg, crashRanges[0]);
                        ppPrem = SurveyMaths.perpoffs(pcc, v1, v2, out offset, out atPointX, out atPointY);
                        if (AcceptDistance(Math.Abs(ppPrem), Math.Abs(d), offset, atPointX, forceMatch, crashRanges[0]))
                        {
                            bool hit2 = false;
                            JaltaRa.PointD ip = vertSegment.GetIntersectionPoint(cc, LastTravelBearingAvg, ref hit2);
                            ppPrem = cc.Length(ip);
                            if (hit2 && AcceptDistance(Math.Abs(ppPrem), Math.Abs(d), offset, atPointX, forceMatch, crashRanges[0]))
                            {
                                pos.DistanceDirect = d = ppPrem;
                                pos.SetPosition(cc);
                                pos.IsUnderCutSegment = Nav.IsOffsetUnderCut(offset, currentTargetPath.CurrentOffset(), IsLatheAndCircular);
                                pos.IsIntersectionSegment = vertSegment.IsApproaching(cc, LastTravelBearingAvg) || vertSegment.IsIntersecting(cc, LastTravelBearingAvg);
                            }
                        }
                    }
                    // Otherwise the perpendicular distance from the centre is used. A miss can
                    // still count as intersecting when a segment end is within one radius of the
                    // centre and within 10 of the travel bearing.
                    if (!pos.IsValid)
                    {
                        ppPrem = SurveyMaths.perpoffs(cc, v1, v2, out offset, out atPointX, out atPointY);
                        if (AcceptDistance(Math.Abs(ppPrem), Math.Abs(d), offset, atPointX, forceMatch, crashRanges[0]))
                        {
                            pos.DistanceDirect = d = ppPrem;
                            pos.SetPosition(cc);
                            pos.IsUnderCutSegment = Nav.IsOffsetUnderCut(ppPrem, currentTargetPath.CurrentOffset(), IsLatheAndCircular);
                            pos.IsIntersectionSegment = vertSegment.IsApproaching(cc, LastTravelBearingAvg) || vertSegment.IsIntersecting(cc, LastTravelBearingAvg);
                            pos.IsSegmentPerpendicular = AcceptDistance(offset, d);
                            if (!pos.IsIntersectionSegment)
                            {
                                if (vertSegment.FrPointD.Length(cc) < CircularCutterRadius)
                                {
                                    if (SurveyMaths.delta_brg(vertSegment.FrPointD.BearingFrom(cc), LastTravelBearingAvg) < 10)
                                    {
                                        pos.IsIntersectionSegment = true;
                                    }
                                }
                                else if (vertSegment.ToPointD.Length(cc) < CircularCutterRadius)
                                {
                                    if (SurveyMaths.delta_brg(vertSegment.ToPointD.BearingFrom(cc), LastTravelBearingAvg) < 10)
                                    {
                                        pos.IsIntersectionSegment = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    JaltaRa.PointD[] line = { item.GetPointFrom(basePoint), item.GetPointTo(basePoint) };
                    JaltaRa.PointD pd = new JaltaRa.PointD();
                    if (SurveyMaths.linesIntersectAndCross(v1, v2, line[0], line[1], pd))
                    {
                        pos.DistanceDirect = 0;
                        pos.SetPosition(pd);
                        pos.IsUnderCutSegment = true;
                        pos.IsIntersectionSegment = true;
                        return pos;
                    }
                    // Two-bearing lock on the locked line: the edge end with the smaller
                    // perpendicular distance is taken, with no span test.
                    if (IsLockedVertexSet && IsLockedVertexDoubleBearingVisible && IsOnLockedBearingAny(pos))
                    {
                        ppPrem = Math.Abs(SurveyMaths.perpoffs(line[0], v1, v2, out offset, out atPointX, out atPointY));
                        if (ppPrem < d)
                        {
                            d = ppPrem;
                            pos.SetPosition(line[0]);
                        }
                        ppPrem = Math.Abs(SurveyMaths.perpoffs(line[1], v1, v2, out offset, out atPointX, out atPointY));
                        if (ppPrem < d)
                        {
                            d = ppPrem;
                            pos.SetPosition(line[1]);
                        }
                    }
                    else
                    {
                        ppPrem = Math.Abs(SurveyMaths.perpoffs(line[0], v1, v2, out offset, out atPointX, out atPointY));
                        if (AcceptDistance(ppPrem, d, offset, atPointX, forceMatch, crashRanges[0]))
                        {
                            d = ppPrem;
                            pos.SetPosition(line[0]);
                        }
                        ppPrem = Math.Abs(SurveyMaths.perpoffs(line[1], v1, v2, out offset, out atPointX, out atPointY));
                        if (AcceptDistance(ppPrem, d, offset, atPointX, forceMatch, crashRanges[0]))
                        {
                            d = ppPrem;
                            pos.SetPosition(line[1]);
                        }
                        ppPrem = Math.Abs(SurveyMaths.perpoffs(v1, line[0], line[1], out offset, out atPointX, out atPointY));
                        if (AcceptDistance(ppPrem, d, offset, atPointX, false, 0.001))
                        {
                            d = ppPrem;
                            tempPoint.Traverse(line[0], atPointY, offset);
                            pos.SetPosition(tempPoint);
                        }
                        ppPrem = Math.Abs(SurveyMaths.perpoffs(v2, line[0], line[1], out offset, out atPointX, out atPointY));
                        if (AcceptDistance(ppPrem, d, offset, atPointX, false, 0.001))
                        {
                            d = ppPrem;
                            tempPoint.Traverse(line[0], atPointY, offset);
                            pos.SetPosition(tempPoint);
                        }
                    }

                    if (item.IsArc)
                    {
                        JaltaRa.PointD bestedPoint = new JaltaRa.PointD();
                        if (AcceptArcCutPoint(item, latheToRight, ref d, bestedPoint, basePoint, v1, v2, false, crashRanges[0], forceMatch))
                        {
                            pos.SetPosition(bestedPoint);

                            d = Math.Abs(d);
                        }
                    }
                }
            }
            pos.DistanceDirect = d;
            double brg = LastTravelBearingAvg;
            // Intersection is tested from the point itself, then from a point pushed three step
            // windows away from the centre, then from a line running three crash widths back from
            // the segment midpoint.
            if (!IsCutterCircular)
            {
                pos.IsIntersectionSegment = vertSegment.IsApproaching(pos.GetPointD(), brg) && vertSegment.IsIntersecting(pos.GetPointD(), brg);
                if (!pos.IsIntersectionSegment)
                {
                    JaltaRa.PointD ctfr = new JaltaRa.PointD(pos.GetPointD());
                    ctfr.Traverse(basePoint.BearingFrom(pos.GetPointD()), crashRanges[1] * 3);
                    pos.IsIntersectionSegment = vertSegment.IsApproaching(ctfr, brg) && vertSegment.IsIntersecting(ctfr, brg);
                }

                if (!pos.IsIntersectionSegment && !vertSegment.IsSameBearing(brg))
                {
                    JaltaRa.PointD mid = v1.MidPoint(v2);
                    JaltaRa.PointD inter = v1.MidPoint(v2);
                    inter.Traverse(brg, (crashRanges[0]) * -3);

                    pos.IsIntersectionSegment = IsCutterLineIntersecting(mid, inter, basePoint);
                }
            }
            if (pos.IsValid)
            {
                double dst = pos.DistanceDirect;
                // When the point is not perpendicular to the line, the distance is measured along
                // travel instead.
                if (vertSegment.IsLine && !vertSegment.IsPerpendicularTo(pos.GetPointD(), out dst))
                {
                    pos.DistanceDirect = vertSegment.GetIntersectionDistance(pos.GetPointD(), brg, pos.DistanceDirect);
                }
            }
            return pos;
        }

        /// <summary>
        /// Classifies an arc candidate. A hit inside the arc (tolerance -5) whose radial gap is
        /// under twice the step window is perpendicular, keeps that gap as its distance and returns
        /// true; step 0.5 with gap 0.7 qualifies. Otherwise the distance is dist, and the candidate
        /// intersects when approaching and crossing along travel. Shaped cutters retry from a point
        /// pushed sideways by 1.2 times CurrentOffsetToPath and recompute the distance on a hit.
        /// Circular cutters accept approaching alone. These other cases return false.
        /// </summary>
        private bool SetCutterArcIntersect(JaltaRa.Paths.VectorPathSegment segment, CutPosition rt, JaltaRa.PointD hitPoint, JaltaRa.PointD basePoint, bool circular, double dist, double[] crashRanges)
        {
            if (segment.IsPointInArc(hitPoint, -5))
            {
                double startDst = Math.Abs(hitPoint.Length(segment.CePointD) - segment.GetRadius());
                if (startDst < crashRanges[1] * 2)
                {
                    rt.IsSegmentPerpendicular = true;
                    rt.IsIntersectionSegment = false;
                    rt.DistanceDirect = startDst;
                    return true;
                }
            }
            rt.DistanceDirect = dist;
            rt.IsSegmentPerpendicular = false;
            bool isInterEdgeOnly = segment.IsApproaching(hitPoint, (double)LastTravelBearingAvg);
            rt.IsIntersectionSegment = isInterEdgeOnly && segment.IsIntersecting(hitPoint, (double)LastTravelBearingAvg);
            if (!circular && !rt.IsIntersectionSegment)
            {
                double brg = basePoint.BearingFrom(hitPoint);
                JaltaRa.PointD interPd = new JaltaRa.PointD(hitPoint);
                double outwardBrg = SurveyMaths.degrees(LastTravelBearingAvg + 90);
                // The sideways direction is flipped so it lies within 90 of the bearing between
                // the base and hit points.
                if (SurveyMaths.delta_brg(outwardBrg, brg) > 90)
                {
                    outwardBrg = SurveyMaths.degrees(outwardBrg + 180);
                }
                interPd.Traverse(outwardBrg, CurrentOffsetToPath * 1.2);
                rt.IsIntersectionSegment = segment.IsApproaching(interPd, (double)LastTravelBearingAvg) && segment.IsIntersecting(interPd, (double)LastTravelBearingAvg);
                if (rt.IsIntersectionSegment)
                {
                    JaltaRa.PointD bestPoint = GetNearestPointOnCutter(segment, basePoint);

                    if (!SurveyMaths.iszero(bestPoint.Length(basePoint)))
                    {
                        rt.DistanceDirect = bestPoint.Length(segment.CePointD) - segment.GetRadius();
                    }
                    else
                    {
                        bestPoint = GetNearestPointOnCutter(interPd, basePoint);
                        double bddistance = interPd.Length(bestPoint);
                        rt.DistanceDirect = segment.GetIntersectionDistance(interPd, (double)LastTravelBearingAvg, rt.DistanceDirect) - bddistance;
                    }
                }
            }
            else if (circular && !rt.IsIntersectionSegment)
            {
                rt.IsIntersectionSegment = isInterEdgeOnly;

            }
            return false;
        }

        /// <summary>
        /// Sweep test for a line segment. Two lines run back from the segment ends, opposite the
        /// actual travel bearing, for the crash distance. The navigator's extents points and edge
        /// midpoints are passed to its offset checks. If those checks settle nothing, extents edges
        /// (the closing edge included) that cross either swept line away from their ends are
        /// counted. A crash distance of 10 gives an end margin of 0.85.
        /// </summary>
        private bool IsCutterLinePerpIntersectionPoint(JaltaRa.Paths.VectorPathSegment segment, double intCrashDistance)
        {

            if (!Nav.IsIntersectionReady)
            {
                return false;
            }
            int hits = 0;
            float overlap = (float)(intCrashDistance * 0.085);//~8%
            int index = 0;
            JaltaRa.PointD prev = new PointD();
            JaltaRa.PointD prev2 = new PointD();
            JaltaRa.PointD fro = segment.FrPointD;
            JaltaRa.PointD to = segment.ToPointD;
            JaltaRa.PointD[] lpts = { new PointD(fro), new PointD(fro), new PointD(to), new PointD(to) };
            JaltaRa.SurveyMaths.traverse(LastTravelBearingActual + 180, intCrashDistance, lpts[1]);
            JaltaRa.SurveyMaths.traverse(LastTravelBearingActual + 180, intCrashDistance, lpts[3]);
            Nav.StartIntersection(intCrashDistance, 8.5f);
            JaltaRa.PointD[] ips = Nav.IntersectionPointsCutterExtents;
            if (Nav.IsIntersectionReady)
            {
                foreach (JaltaRa.PointD pd in ips)
                {
                    if (index == 0)
                    {
                        prev2.Copy(pd);
                    }
                    if (index > 0)
                    {
                        Nav.PerpOffset(prev.MidPoint(pd), segment);
                        Nav.PerpOffset(prev.MidPoint(pd), lpts[1], lpts[3]);
                    }
                    Nav.PerpOffset(pd, segment);
                    Nav.PerpOffset(pd, lpts[1], lpts[3]);
                    index++;
                    prev.Copy(pd);
                }
                Nav.PerpOffset(prev.MidPoint(prev2), segment);
                Nav.PerpOffset(prev.MidPoint(prev2), lpts[1], lpts[3]);
            }
            if (Nav.IsIntersectionDefinite(LastTravelBearingActual))
            {
                return (true);
            }
            else if (Nav.IsIntersectionImpossible)
            {
                return false;
            }
            hits = 0;

            if (ips.Length != 2)
            {
                index = 0;
                foreach (JaltaRa.PointD pd in ips)
                {
                    if (index == 0)
                    {
                        prev2.Copy(pd);
                        prev.Copy(pd);
                        index++;
                    }
                    else
                    {
                        if (GetLinesIntersectAndCross(prev, pd, lpts, overlap))
                        {
                            hits++;
                        }
                        prev.Copy(pd);
                        index++;
                    }
                }
                if (GetLinesIntersectAndCross(prev, prev2, lpts, overlap))
                {
                    hits++;
                }
            }
            return (hits > 0);
        }
        /// <summary>
        /// The crossing must lie more than the margin from the nearer end of the fr-to edge, which
        /// ignores touches at corners.
        /// </summary>
        private bool GetLinesIntersectAndCross(JaltaRa.PointD fr, JaltaRa.PointD to, JaltaRa.PointD[] linePoints, float overlapPercentage)
        {
            JaltaRa.PointD interP = new JaltaRa.PointD();
            if (JaltaRa.SurveyMaths.linesIntersectAndCross(fr, to, linePoints[0], linePoints[1], interP))
            {
                if (fr.Length(interP) < to.Length(interP))
                {
                    return fr.Length(interP) > overlapPercentage;
                }
                return to.Length(interP) > overlapPercentage;
            }
            if (JaltaRa.SurveyMaths.linesIntersectAndCross(fr, to, linePoints[2], linePoints[3], interP))
            {
                if (fr.Length(interP) < to.Length(interP))
                {
                    return fr.Length(interP) > overlapPercentage;
                }
                return to.Length(interP) > overlapPercentage;
            }
            return false;
        }

        /// <summary>
        /// Under-cut candidate built from cutter crossings: lines are tested directly, and arcs
        /// with their ends swapped when clockwise. Returns null when nothing crosses.
        /// </summary>
        private CutPosition GetCutterLinePointsDefineUnderCut(JaltaRa.Paths.VectorPathSegment vertSegment, JaltaRa.PointD basePoint, int[] verts, int vert)
        {
            JaltaRa.PointD v1 = vertSegment.FrPointD;
            JaltaRa.PointD v2 = vertSegment.ToPointD;
            bool isLine = false;
            bool isArc = false;
            JaltaRa.PointD[] outs = new JaltaRa.PointD[2];
            if (vertSegment.IsLine)
            {
                isLine = IsCutterLineIntersecting(new JaltaRa.PointD[] { v1, v2 }, basePoint, outs,0,false);
            }
            else if (vertSegment.IsCW)
            {
                isArc = IsCutterArcIntersecting(new JaltaRa.PointD[] { v2, v1, vertSegment.CePointD }, basePoint, vertSegment.GetRadius(v2), outs);
            }
            else
            {
                isArc = IsCutterArcIntersecting(new JaltaRa.PointD[] { v1, v2, vertSegment.CePointD }, basePoint, vertSegment.GetRadius(v2), outs);
            }
            if (isLine | isArc)
            {
                CutPosition pos = new CutPosition(vertSegment)
                {
                    IsSegmentPerpendicular = false,
                    IsArc = isArc,
                    IsUnderCutSegment = true
                };
                pos.SetCuts(outs);
                pos.SetDistance(v1, v2);
                pos.BearingTravel = (float)SurveyMaths.bearing(v1, v2);
                return pos;
            }
            return null;
        }
        /// <summary>
        /// Under-cut test for a line segment. It never returns null, but the result is invalid for
        /// arcs or missing ends. On the locked bearing, the infinite locked line is tested and a
        /// hit returns the deepest point at once. Otherwise an under-cut is crossing the segment,
        /// or crossing its extension when a segment end is nearer the centre than both crossings.
        /// Edge ends and arc extremes on the centre's side are then passed to
        /// AcceptDistanceUnderCut, and the accepted one nearest the display position is kept.
        /// </summary>
        private CutPosition GetCutterLinePerpIntersectionPointUnderCut(JaltaRa.Paths.VectorPathSegment vertSegment, JaltaRa.PointD basePoint, bool OnLockedVertex, CutIndicatorBase ciData)
        {
            JaltaRa.PointD v1 = vertSegment.FrPointD;
            JaltaRa.PointD v2 = vertSegment.ToPointD;
            CutPosition pos = new CutPosition(vertSegment) { IsSegmentPerpendicular = true };
            if (v1 == null || v2 == null || vertSegment.IsArc)
            {
                pos.SetInvalid();
                return pos;
            }
            pos.BearingTravel = (float)SurveyMaths.bearing(v1, v2);
            bool looseEnds = OnLockedVertex;
            // first step assume that the line position and intersection position are close.
            if (OnLockedVertex && IsOnLockedBearing(pos.BearingTravel))
            {
                JaltaRa.PointD outs = new JaltaRa.PointD();
                pos.IsUnderCutSegment = IsCutterIntersectingLine(v1, outs, GetLockedVertexBearing(), basePoint);
                if (pos.IsUnderCutSegment)
                {
                    JaltaRa.PointD finalPoint = new JaltaRa.PointD();
                    pos.DistanceDirect = GetIntersectionPointAfterUnderCut(finalPoint, basePoint, new JaltaRa.PointD[] { v1, v2 });
                    pos.SetPosition(finalPoint);
                    return pos;
                }
            }
            else
            {
                pos.IsUnderCutSegment = IsCutterLineIntersecting(v1, v2, basePoint);
                if (!pos.IsUnderCutSegment)
                {
                    JaltaRa.PointD[] testLine = new JaltaRa.PointD[]{new JaltaRa.PointD(), new JaltaRa.PointD()};
                    JaltaRa.PointD[] pDpairs = new JaltaRa.PointD[] { new JaltaRa.PointD(v1), new JaltaRa.PointD(v2) };
                    SurveyMaths.traverse(pos.BearingTravel, 99999, pDpairs[0]);
                    SurveyMaths.traverse(pos.BearingTravel, -99999, pDpairs[1]);
                    if (IsCutterLineIntersecting(pDpairs, basePoint, testLine, 0,false))
                    {
                        double[] dists = { testLine[0].Length(basePoint), testLine[1].Length(basePoint) , basePoint.Length(v1), basePoint.Length(v2) };
                        if ((dists[2] < dists[0] && dists[2] < dists[1]) || (dists[3] < dists[0] && dists[3] < dists[1]))
                        {
                            pos.IsUnderCutSegment = true;
                        }
                    }
                }
            }
            if (!looseEnds && !pos.IsUnderCutSegment)
            {
                pos.SetInvalid();
                return pos;
            }
            //Now test lines individually from the segment. 
            bool onOffsetUnderCut = ciData.CurrentOffsetOnEdge;
            double offset = 0;
            double found = 9999;
            double atPointX = 0;
            double atPointY = 0;
            double bestOffset = -1;
            double dstPremimeter = SurveyMaths.perpoffs(basePoint, v1, v2, out offset, out atPointX, out atPointY);
            bool latheToRight = dstPremimeter > -0.0001 ? true : false;
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsCircle)
                {
                    continue;
                }
                JaltaRa.PointD pd_fr = item.GetPointFrom(basePoint);
                JaltaRa.PointD pd_to = item.GetPointTo(basePoint);
                dstPremimeter = SurveyMaths.perpoffs(pd_fr, v1, v2, out offset, out atPointX, out atPointY);
                if ((dstPremimeter > -0.001 && latheToRight) || (dstPremimeter < 0.001 && !latheToRight))
                {
                    if (AcceptDistanceUnderCut(Math.Abs(dstPremimeter), bestOffset, atPointX, offset, onOffsetUnderCut))
                    {
                        bestOffset = Math.Abs(offset);
                        if (found > pd_fr.Length(ciData.CurrentDisplayPosition))
                        {
                            found = pd_fr.Length(ciData.CurrentDisplayPosition);
                            pos.SetPosition(pd_fr);
                        }
                    }
                }
                dstPremimeter = SurveyMaths.perpoffs(pd_to, v1, v2, out offset, out atPointX, out atPointY);
                if ((dstPremimeter > -0.001 && latheToRight) || (dstPremimeter < 0.001 && !latheToRight))
                {
                    if (AcceptDistanceUnderCut(Math.Abs(dstPremimeter), bestOffset, atPointX, offset, onOffsetUnderCut))
                    {
                        bestOffset = Math.Abs(offset);
                        if (found > pd_to.Length(ciData.CurrentDisplayPosition))
                        {
                            found = pd_to.Length(ciData.CurrentDisplayPosition);
                            pos.SetPosition(pd_to);
                        }
                    }
                }
                if (item.IsArc)
                {
                    JaltaRa.PointD bestedPoint = new JaltaRa.PointD();
                    if (AcceptArcCutPoint(item, latheToRight, ref bestOffset, bestedPoint, basePoint, v1, v2, true, onOffsetUnderCut ? 10 : 0.005f, OnLockedVertex))
                    {
                        bestOffset = Math.Abs(bestOffset);
                        if (found > bestedPoint.Length(ciData.CurrentDisplayPosition))
                        {
                            found = bestedPoint.Length(ciData.CurrentDisplayPosition);
                            pos.SetPosition(bestedPoint);
                        }
                    }
                }
            }
            // bestOffset still at -1 means nothing was accepted.
            if (SurveyMaths.isequal(bestOffset, -1))
            {
                pos.SetInvalid();
            }
            else
            {
                pos.DistanceDirect = bestOffset;
            }
            return pos;
        }
        private bool AcceptDistance(double distanceFrom, double SegLength)
        {
            return (AcceptDistance(distanceFrom, SegLength, 0.001));
        }

        /// <summary>
        /// Inside the span with tolerance: a value of -0.0005 on a length of 3 passes with a range
        /// of 0.001.
        /// </summary>
        private bool AcceptDistance(double distanceFrom, double SegLength, double range)
        {
            return (distanceFrom > -range && distanceFrom < (SegLength + range));
        }
        /// <summary>
        /// anyOffset accepts any smaller offset. Otherwise the foot must lie on the span (using
        /// range, or 0.001 when range is zero) and offset must be below offsetLarge.
        /// </summary>
        private bool AcceptDistance(double offset, double offsetLarge, double distanceFrom, double SegLength, bool anyOffset, double range)
        {
            if (anyOffset && offset < offsetLarge)
            {
                return true;
            }
            if (!SurveyMaths.iszero(range))
            {
                return AcceptDistance(distanceFrom, SegLength, range) && offset < offsetLarge;
            }
            return AcceptDistance(distanceFrom, SegLength) && offset < offsetLarge;
        }
        /// <summary>
        /// &amp;&amp; binds more tightly than ||, so anyOffset skips the span test. The offset must
        /// be at least offsetSmall.
        /// </summary>
        private bool AcceptDistanceUnderCut(double offset, double offsetSmall, double distanceFrom, double SegLength, bool anyOffset)
        {
            if (anyOffset || distanceFrom > -0.005 && distanceFrom < (SegLength + 0.005))
            {
                if (Math.Abs(offset) > offsetSmall || SurveyMaths.isequal((Math.Abs(offset)), offsetSmall))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region UNUSED
        /// <summary>
        /// With zero cover a 0.001 tolerance applies; otherwise the foot must be at least the cover
        /// inside both ends, so a length of 10 with a cover of 1 needs 1 to 9.
        /// </summary>
        private bool AcceptPerpendicularOffsetDistance(double distanceFrom, double segmentLength, float extraCoverRequired)
        {
            if (SurveyMaths.iszero(extraCoverRequired))
            {
                return distanceFrom > -0.001 && distanceFrom < segmentLength + 0.001;
            }
            else
            {
                return distanceFrom > extraCoverRequired && distanceFrom < segmentLength - extraCoverRequired;
            }
        }
        #endregion
        #region LOCKED VERTEX STEPS IN
        /// <summary>
        /// Tests infinite lines through the lock point along one bearing (when the bearings are
        /// equal or a temporary lock is set) or along two. The first hit fills interList.
        /// </summary>
        private bool GetCutterLineIntersectionLockedVertex(JaltaRa.PointD basePoint, JaltaRa.PointD[] interList)
        {
            double[] theta = {LockedVertexBearing1,LockedVertexBearing2 };
            int ix = SurveyMaths.isequal(LockedVertexBearing1, LockedVertexBearing2) ? 1 : 2;
            if(Nav.IsLockedVertexTempSet)
            {
                theta[0] = Nav.LockedVertexBearing;
                ix = 1;
            }
            for (int i = 0; i < ix; i++)
            {
                JaltaRa.PointD[] points = { new JaltaRa.PointD(Nav.LockedVertexPoint), new JaltaRa.PointD(Nav.LockedVertexPoint) };
                SurveyMaths.traverse(theta[i], 99999, points[0]);
                SurveyMaths.traverse(theta[i], -99999, points[1]);
                if (IsCutterLineIntersecting(points, basePoint, interList,0,false))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region CUTTING LINES CALCULATION
        private bool IsCutterLineIntersecting(JaltaRa.PointD lineA, JaltaRa.PointD lineB, JaltaRa.PointD basePoint)
        {
            return IsCutterLineIntersecting(new JaltaRa.PointD[] { lineA, lineB }, basePoint, null,0,false);
        }

        private bool IsCutterArcIntersecting(JaltaRa.PointD[] line, JaltaRa.PointD basePoint, double radius, JaltaRa.PointD[] inter)
        {
            return IsCutterLineIntersecting(line, basePoint, inter,radius,true);
        }
        /// <summary>
        /// Tests the cutter's line and arc edges against a path line, or against a path arc given
        /// as from, to and centre. Without inter it returns at the first hit; with inter it fills
        /// up to two points.
        /// </summary>
        private bool IsCutterLineIntersecting(JaltaRa.PointD[] line, JaltaRa.PointD basePoint, JaltaRa.PointD[] inter,double radius, bool arc)
        {
            bool addOnce = inter != null;
            if (addOnce)
            {
                inter[0] = JaltaRa.PointD.InvalidPoint;
                inter[1] = JaltaRa.PointD.InvalidPoint;
            }
            bool anyAdded = false;
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsCircle)
                {
                    continue;
                }
                if (item.IsArc)
                {
                    if (GetSegmentIntersectionToArcPoints(line, item, basePoint, inter,radius,arc))
                    {
                        if (!addOnce)
                        {
                            return true;
                        }
                        anyAdded = true;
                    }
                }
                else
                {
                    JaltaRa.PointD fr = item.GetPointFrom(basePoint);
                    JaltaRa.PointD to = item.GetPointTo(basePoint);
                    JaltaRa.PointD interP = addOnce ? JaltaRa.PointD.InvalidPoint : null;

                    if (!arc)
                    {
                        if (!SurveyMaths.linesIntersect(line[0].X, line[0].Y, line[1].X, line[1].Y, fr.X, fr.Y, to.X, to.Y, interP))
                        {
                            continue;
                        }

                        if (addOnce)
                        {
                            anyAdded = SetPointsOfIntersection(interP, inter);
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        JaltaRa.PointD[] intersArr = SurveyMaths.arc_line_intersection_points_to_array(fr, to, line[2], radius, 0.005);
                        if (intersArr != null)
                        {
                            for (int ix = 0; ix < 2; ix++)
                            {
                                if (intersArr.Length > ix && intersArr[ix] != null)
                                {
                                    if (SurveyMaths.point_on_line(intersArr[ix], fr, to) && SurveyMaths.IsPointOnArc(line[0], line[1], line[2], intersArr[ix]))
                                    {
                                        if (addOnce)
                                        {
                                            anyAdded = SetPointsOfIntersection(intersArr[ix], inter);
                                        }
                                        else
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return anyAdded;
        }
        /// <summary>
        /// Crossings of a cutter arc with a path line or arc, kept when they lie on the cutter arc
        /// and on the path element. extendLine accepts points beyond the line ends.
        /// </summary>
        private bool GetSegmentIntersectionToArcPoints(JaltaRa.PointD[] lineOrArc, CommonSettings.SymbolEdge arcItem, JaltaRa.PointD basePoint, JaltaRa.PointD[] inter,double radius,bool arc, bool extendLine = false)
        {
            JaltaRa.PointD[] interPs = null;
            bool anyAdded = false;

            if (!arc)
            {
                interPs = SurveyMaths.arc_line_intersection_points_to_array(lineOrArc[0], lineOrArc[1], arcItem.GetPointCentre(basePoint), arcItem.GetRadius(), 0.005);
            }
            else
            {
                interPs = SurveyMaths.arc_arc_intersection_points_to_array(lineOrArc[2],arcItem.GetPointCentre(basePoint), radius,arcItem.GetRadius(), 0.005);
            }

            if (interPs != null)
            {
                for (int i9 = 0; i9 < 2; i9++)
                {
                    if (interPs.Length > i9 && interPs[i9] != null)
                    {
                        if (arcItem.IsPointOnArc(interPs[i9], basePoint))
                        {
                            if (!arc)
                            {
                                if (!extendLine && !SurveyMaths.point_on_line(interPs[i9], lineOrArc[0], lineOrArc[1]))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (!SurveyMaths.IsPointOnArc(lineOrArc[0], lineOrArc[1], lineOrArc[2], interPs[i9]))
                                {
                                    continue;
                                }
                            }
                            if (inter != null)
                            {
                                anyAdded = SetPointsOfIntersection(interPs[i9], inter);
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return anyAdded;
        }
        /// <summary>
        /// Fills the first slot while it is still invalid, otherwise the second; a third point
        /// overwrites the second.
        /// </summary>
        private bool SetPointsOfIntersection(JaltaRa.PointD point, JaltaRa.PointD[] inters)
        {
            if (!inters[0].IsValidPoint())
            {
                inters[0].Copy(point);
            }
            else
            {
                inters[1].Copy(point);
            }
            return true;
        }
        #endregion
        #region SETTING BEST POSITIONS
        /// <summary>
        /// Clearing first makes the offset a new entry, so it is stored and its vertex locked.
        /// </summary>
        private void AcceptOffsetDistanceOverride(JaltaRa.PointD data,bool undercut, int vert, bool calcDistance, double offsetDistanceInput)
        {
            cutPointPositionsByVertex.Clear();
            if (AcceptOffsetDistance(data.X, data.Y, 4, undercut, vert, calcDistance, offsetDistanceInput))
            {
                SaveLastOffsetPositionAndLockVertex(data, vert);
            }
        }
        private bool AcceptOffsetDistance(JaltaRa.PointD data, int logIx,bool undercut, int vert, bool calcDistance, double offsetDistance)
        {
            return AcceptOffsetDistance(data.X, data.Y, logIx, undercut, vert, calcDistance, offsetDistance);
        }

        /// <summary>
        /// Decides whether a candidate replaces the entry for vert. Under-cuts need a strictly
        /// larger absolute distance and other cases a strictly smaller one; equal distances are
        /// settled by navigator rules under a lock, or by a move of more than 0.001. A new vertex
        /// is added straight away. Candidates that do not win are refused under a lock, beyond four
        /// step windows, or when not perpendicular. Example: a stored 2.0 is replaced by a new 1.5.
        /// </summary>
        private bool AcceptOffsetDistance(double x, double y, int logIx, bool undercut, int vert, bool calcDistance, double offsetDistanceInput)
        {
            int[] pVerts = new int[2];
            double offsetDistance = calcDistance ? CurrentTargetPath.GetDistanceFrom(x, y, pVerts) : offsetDistanceInput;
            bool flag = false;
            CutPosition cutpositioncutPointPositionsByVertex = null;
            if (cutPointPositionsByVertex.ContainsKey(vert))
            {
                cutpositioncutPointPositionsByVertex = cutPointPositionsByVertex[vert];
                if (undercut)
                {
                    flag = SurveyMaths.isgreaterthanandnotequal((Math.Abs(offsetDistance)), Math.Abs(cutpositioncutPointPositionsByVertex.DistanceDirect));
                }
                else
                {
                    flag = SurveyMaths.islessthanandnotequal(offsetDistance, cutpositioncutPointPositionsByVertex.DistanceDirect);
                    //IS SAME AT DISTANCE WHEN LOCKED ACCEPT MOST NEW POINT
                    if (!flag && SurveyMaths.isequal(offsetDistance, cutpositioncutPointPositionsByVertex.DistanceDirect))
                    {
                        if (IsLockedVertexSet)
                        {
                            if (!SurveyMaths.iszero(Nav.TargetMidpointOffsetDistanceTaken) && Nav.TargetMidpointOffsetDistance < Nav.TargetMidpointOffsetDistanceTaken)
                            {
                                flag = true;
                                Nav.TargetMidpointOffsetDistanceTaken = Nav.TargetMidpointOffsetDistance;
                            }
                            else if (Nav.IsTargetCloser(cutpositioncutPointPositionsByVertex.GetPointD(), x, y))
                            {
                                flag = true;
                            }
                        }
                        else if (cutpositioncutPointPositionsByVertex.GetPointD().Length(x, y) > 0.001)
                        {
                            flag = true;
                        }
                    }
                }
                // lastOffsetDistance now holds the stored distance for the comparisons below.
                lastOffsetDistance = cutpositioncutPointPositionsByVertex.DistanceDirect;
            }
            else
            {
                cutpositioncutPointPositionsByVertex = new CutPosition(x, y, vert, offsetDistance, pVerts[0], pVerts[1]);
                cutPointPositionsByVertex.Add(vert, cutpositioncutPointPositionsByVertex);
                lastOffsetDistance = offsetDistance;
                flag = true;
                cutpositioncutPointPositionsByVertex.SetVertexPoint(CurrentTargetPath.GetVertex(vert));
            }
            if (!flag)
            {
                if (IsLockedVertexSet)
                {
                    return false;
                }
                if (!undercut)
                {
                    if (offsetDistance > Nav.StepWindowDouble * 4)
                    {
                        return false;
                    }
                }
                if (!chosenOffsetIsPerpendicular)
                {
                    return false;
                }
            }
            else if (SurveyMaths.iszero(Nav.TargetMidpointOffsetDistanceTaken) && !SurveyMaths.iszero(Nav.TargetMidpointOffsetDistance))
            {
                Nav.TargetMidpointOffsetDistanceTaken = Nav.TargetMidpointOffsetDistance;
            }
            cutpositioncutPointPositionsByVertex.IsSegmentPerpendicular = chosenOffsetIsPerpendicular;
            // Under-cuts are stored when they win or when the last distance exceeds one step
            // window, and also when deeper than the last. Other cases are stored under a lock,
            // when they win, or within two step windows or when nothing has been stored yet.
            if ((flag || IsLockedVertexSet) | undercut)
            {
                if (undercut)
                {
                    if (flag || lastOffsetDistance > Nav.StepWindowDouble)
                    {
                        lastOffsetDistanceLogIX = logIx + 100;
                        cutpositioncutPointPositionsByVertex.DistanceDirect = lastOffsetDistance = offsetDistance;
                        cutpositioncutPointPositionsByVertex.SetPosition(x, y);
                        return true;
                    }
                    if (SurveyMaths.isgreaterthanandnotequal(offsetDistance, lastOffsetDistance))
                    {
                        lastOffsetDistanceLogIX = logIx + 200;
                        cutpositioncutPointPositionsByVertex.DistanceDirect = lastOffsetDistance = offsetDistance;
                        cutpositioncutPointPositionsByVertex.SetPosition(x, y);
                        return true;
                    }
                }
                else if (!undercut)
                {
                    if (IsLockedVertexSet)
                    {
                        lastOffsetDistanceLogIX = logIx + 300;
                        cutpositioncutPointPositionsByVertex.DistanceDirect = lastOffsetDistance = offsetDistance;
                        cutpositioncutPointPositionsByVertex.SetPosition(x, y);
                        return true;
                    }
                    if (SurveyMaths.iszero(Nav.StepWindowDouble) | flag)
                    {
                        if (flag)
                        {
                            cutpositioncutPointPositionsByVertex.DistanceDirect = lastOffsetDistance = offsetDistance;
                            lastOffsetDistanceLogIX = logIx + 400;
                            cutpositioncutPointPositionsByVertex.SetPosition(x, y);
                            cutpositioncutPointPositionsByVertex.IsSegmentPerpendicular = chosenOffsetIsPerpendicular;
                            return true;
                        }
                    }
                    else if (offsetDistance < (Nav.StepWindowDouble * 2) || lastOffsetDistance > 99990)
                    {
                        cutpositioncutPointPositionsByVertex.DistanceDirect = lastOffsetDistance = offsetDistance;
                        lastOffsetDistanceLogIX = logIx + 500;
                        cutpositioncutPointPositionsByVertex.SetPosition(x, y);
                        return true;
                    }
                }
            }
            return false;
        }
        private int SaveLastOffsetAndPosition(double x, double y, int vert)
        {
            return SaveLastOffsetAndPosition(x, y, vert, true);
        }
        private int SaveLastOffsetPositionAndLockVertex(JaltaRa.PointD point, int vert)
        {
            return SaveLastOffsetAndPosition(point.X, point.Y, vert, false);
        }
        /// <summary>
        /// Records a candidate in cutPointPositions only when the last offset is within two step
        /// windows or the window is zero; a step of 0.5 with a last offset of 1.2 saves nothing.
        /// Past ten entries the last entry is overwritten instead. A non-perpendicular candidate is
        /// skipped when a perpendicular one already exists for the same vertex. vert is returned
        /// whether or not anything was saved.
        /// </summary>
        private int SaveLastOffsetAndPosition(double x, double y, int vert, bool resetFlagOn)
        {
            if (SurveyMaths.iszero(Nav.StepWindowDouble) || !(lastOffsetDistance > Nav.StepWindowDouble * 2))
            {
                bool flag = true;
                if (cutPointPositions.Count > 10)
                {
                    CutPosition cutpositioncutPointPositions = cutPointPositions[cutPointPositions.Count - 1];
                    cutpositioncutPointPositions.X = x;
                    cutpositioncutPointPositions.Y = y;
                    cutpositioncutPointPositions.Vertex = vert;
                    cutpositioncutPointPositions.LogIX = lastOffsetDistanceLogIX;
                    cutpositioncutPointPositions.IsSegmentPerpendicular = chosenOffsetIsPerpendicular;
                    cutpositioncutPointPositions.VertMustBeResetFlag = resetFlagOn ? -1 : vert;
                    return vert;
                }
                if (cutPointPositions.Count > 0 && !chosenOffsetIsPerpendicular)
                {
                    foreach (CutPosition cpy in cutPointPositions)
                    {
                        if (cpy.Vertex == vert && cpy.IsSegmentPerpendicular)
                        {
                            flag = false;
                            break;
                        }
                    }
                }
                if (flag)
                {
                    CutPosition cutposition = new CutPosition(x, y, vert, lastOffsetDistance, 0, 0) { IsSegmentPerpendicular = chosenOffsetIsPerpendicular };
                    if (vert != -1)
                    {
                        cutposition.SetVertexPoint(CurrentTargetPath.GetVertex(vert));
                    }
                    cutposition.LogIX = lastOffsetDistanceLogIX;
                    cutposition.VertMustBeResetFlag = resetFlagOn ? -1 : vert;
                    cutPointPositions.Add(cutposition);
                }
            }
            return vert;
        }
        /// <summary>
        /// Writes the final offset point into point and returns its vertex, or -1 when there are no
        /// candidates. Entries whose distance equals the first entry's are thinned to whichever
        /// lies nearer the cutter tip. A non-empty map decides the result. Otherwise the list
        /// supplies the smallest distance, or the largest absolute distance under an under-cut, and
        /// the vertex is returned only under a lock or for perpendicular entries.
        /// </summary>
        private int GetBestOffsetPosition(JaltaRa.PointD point, int vertex, JaltaRa.PointD cutterTipPosition)
        {
            if (cutPointPositions.Count == 0 && cutPointPositionsByVertex.Count == 0)
            {
                return -1;
            }
            if (cutPointPositions.Count > 1)
            {
                double last = -9999;
                double lastTwo = -9999;
                int remIX = 0;
                int remLast = -1;
                int ia = 0;

                while (remIX != -1 && cutPointPositions.Count > 1)
                {
                    remIX = -1;
                    while (ia < cutPointPositions.Count)
                    {
                        if (ia == 0)
                        {
                            last = cutPointPositions[ia].DistanceDirect;
                            lastTwo = cutterTipPosition.Length(cutPointPositions[ia].GetPointD());
                            remLast = ia;
                            ia++;
                            continue;
                        }
                        else
                        {
                            if(SurveyMaths.isequal (cutPointPositions[ia].DistanceDirect , last))
                            {
                                if (lastTwo < cutterTipPosition.Length(cutPointPositions[ia].GetPointD()))
                                {
                                    remIX = ia;
                                }
                                else
                                {
                                    remIX = remLast;
                                }
                            }
                            if (remIX != -1)
                            {
                                cutPointPositions.RemoveAt(remIX);
                                break;
                            }
                            ia++;
                        }
                    }
                }
            }
            bool useSimple = cutPointPositions.Count == 0;
            if (!useSimple && cutPointPositionsByVertex.Count > 0)
            {
                useSimple = true;
            }

            if (useSimple)
            {
                if (cutPointPositionsByVertex.ContainsKey(vertex))
                {
                    point.Copy(cutPointPositionsByVertex[vertex].GetPointD());
                    return vertex;
                }
                else if (cutPointPositionsByVertex.Count == 1)
                {
                    point.Copy(cutPointPositionsByVertex.Values[0].GetPointD());
                    return cutPointPositionsByVertex.Values[0].Vertex;
                }
                else if (cutPointPositionsByVertex.Count > 1)
                {
                    VetCutPointPositionsByVertex();
                    point.Copy(cutPointPositionsByVertex.Values[0].GetPointD());
                    return cutPointPositionsByVertex.Values[0].Vertex;
                }
            }
            int candidate = -1;
            double bestDistance = 999999;
            if (UnderCutNow)
            {
                bestDistance *= -1;
            }
            bool noUndercut = !UnderCutNow;
                foreach (CutPosition cpy in cutPointPositions)
                {
                    if (noUndercut)
                    {
                        if (cpy.DistanceDirect < bestDistance
                           || SurveyMaths.isequal(cpy.DistanceDirect, bestDistance))
                        {
                            point.Copy(cpy.X, cpy.Y);
                            candidate = IsLockedVertexSet || cpy.IsSegmentPerpendicular ? cpy.Vertex : -1;
                            bestDistance = cpy.DistanceDirect;
                        }
                    }
                    else if (Math.Abs(cpy.DistanceDirect) > bestDistance
                          || SurveyMaths.isequal(Math.Abs(cpy.DistanceDirect), bestDistance))
                    {
                        point.Copy(cpy.X, cpy.Y);
                        candidate = cpy.Vertex;
                        bestDistance = Math.Abs(cpy.DistanceDirect);
                    }
                }
            if (cutPointPositionsByVertex.Count > 1)
            {
                ArrayList ints = new ArrayList();
                foreach (int key in cutPointPositionsByVertex.Keys)
                {
                    ints.Add(key);
                }
                for (int ix = 0; cutPointPositionsByVertex.Count > 1 && ix < cutPointPositionsByVertex.Count; ix++)
                {
                    int key = (int)ints[ix];
                    if (!cutPointPositionsByVertex[key].GetPointD().IsEqual(point) && key != candidate)
                    {
                        cutPointPositionsByVertex.Remove(key);
                    }
                }
            }
            return candidate;
        }
        #endregion
        #region TRACKER BOARD SPECIFIC
        /// <summary>
        /// Cutter outline as a single filled polyline through the non-circle edge ends. It is built
        /// once and afterwards moved by the change in centre. Calls that move it return null unless
        /// ShowCutPath is set, and a deleted outline is built again.
        /// </summary>
        public ArrayList GetTrackerEntities(DrawAreaControl drawArea, JaltaRa.PointD currentCentre)
        {
            if (cutterType == CutterTypes.None || toolEdges == null)
            {
                return null;
            }
            Entity arcOrLine = null;
            JaltaRa.PointD movedBy = new PointD(currentCentre.X - lastCurrentCentre.X, currentCentre.Y - lastCurrentCentre.Y);
            lastCurrentCentre.Copy(currentCentre);
            if (TrackerEntities.Count != 0 && ((Entity)TrackerEntities[0]).Deleted)
            {
                TrackerEntities.Clear();
            }
            if (TrackerEntities.Count == 0)
            {
                arcOrLine = new DrawPolyline(drawArea, false, true, true, false);
                arcOrLine.SetFillColor(CommonSettings.CStools.GetRGB(fillColorRGB));
                arcOrLine.SetId (drawArea);
                TrackerEntities.Add(arcOrLine);

                int ix = 0;
                foreach (CommonSettings.SymbolEdge item in toolEdges)
                {
                    if (!item.IsCircle)
                    {
                        if (ix == 0)
                        {
                            arcOrLine.AddPoint(ix, item.GetPointFrom(currentCentre));
                            ix++;
                        }
                        arcOrLine.AddPoint(ix, item.GetPointTo(currentCentre));
                        ix++;
                    }
                }
            }
            else
            {
                foreach (Entity cSym in TrackerEntities)
                {
                    cSym.Move(movedBy.X, movedBy.Y);
                }
                if (!ShowCutPath)
                {
                    return null;
                }
            }
            return TrackerEntities;
        }
        #endregion
        /// <summary>
        /// Navigator extents come from the compass points only when the cutter has arc edges;
        /// otherwise they are cleared.
        /// </summary>
        private void SetCompassIntersectionPointsAndExtentsPoints(JaltaRa.PointD currentCentre,JaltaRa.PointD vertexPoint)
        {
            if (Nav != null)
            {
                Nav.TargetMidpointOffsetDistanceTaken = 0;
                bool flagRadiusedVertexs = false;
                JaltaRa.PointD[] pts2 = GetCompassIntersectionPoints(currentCentre, out flagRadiusedVertexs);
                if (pts2 != null && flagRadiusedVertexs)
                {
                    Nav.SetExtentsPoints(GetExtentsPoints(pts2, currentCentre));

                }
                else
                {
                    Nav.SetExtentsPoints(null);
                }
                Nav.SetTargetPoint(currentCentre, vertexPoint);
            }
        }
        /// <summary>
        /// Each corner starts 99999 from the centre and takes the extreme X and Y of the compass
        /// points: 0 least X with greatest Y, 1 greatest X and Y, 2 greatest X with least Y, and 3
        /// least X and Y, each compared with its starting value.
        /// </summary>
        public JaltaRa.PointD[] GetExtentsPoints(JaltaRa.PointD[] compassPoints, JaltaRa.PointD currentCentre)
        {
            JaltaRa.PointD[] pts = new JaltaRa.PointD[4] {
               new JaltaRa.PointD(), new JaltaRa.PointD(),new JaltaRa.PointD(), new JaltaRa.PointD() };
            for (int i = 0; i < 4; i++)
            {
                pts[i].Copy(currentCentre);
                JaltaRa.SurveyMaths.traverse(((90 * i) + 180), 99999, pts[i]);
            }
            for (int i = 0; i < 4; i++)
            {
                foreach (JaltaRa.PointD pd in compassPoints)
                {
                    switch (i)
                    {
                        case 0:
                            if (pd.X < pts[i].X)
                            {
                                pts[i].X = pd.X;
                            }
                            if (pd.Y > pts[i].Y)
                            {
                                pts[i].Y = pd.Y;
                            }
                            break;
                        case 1:
                            if (pd.X > pts[i].X)
                            {
                                pts[i].X = pd.X;
                            }
                            if (pd.Y > pts[i].Y)
                            {
                                pts[i].Y = pd.Y;
                            }
                            break;
                        case 2:
                            if (pd.X > pts[i].X)
                            {
                                pts[i].X = pd.X;
                            }
                            if (pd.Y < pts[i].Y)
                            {
                                pts[i].Y = pd.Y;
                            }
                            break;
                        case 3:
                            if (pd.X < pts[i].X)
                            {
                                pts[i].X = pd.X;
                            }
                            if (pd.Y < pts[i].Y)
                            {
                                pts[i].Y = pd.Y;
                            }
                            break;
                    }
                }
            }
            return pts;
        }
        /// <summary>
        /// Extreme outline points above, right of, below and left of the centre. With no cutter,
        /// the points lie one diameter out on bearings 0, 90, 180 and 270. Arc edges add their
        /// circle's four axis points. Horizontal and vertical edges add one end chosen by topLeft
        /// and by direction, and other edges add both ends.
        /// </summary>
        public JaltaRa.PointD[] GetCompassIntersectionPoints(JaltaRa.PointD currentCentre, out bool hasRadiusedVertexs)
        {
            JaltaRa.PointD[] minPoints = new JaltaRa.PointD[4] { new JaltaRa.PointD(), new JaltaRa.PointD(), new JaltaRa.PointD(), new JaltaRa.PointD() };
            JaltaRa.PointD show = new JaltaRa.PointD(currentCentre);
            double change = 0;
            bool topLeft = SymRegularTopLeft;
            hasRadiusedVertexs = false;
            if (cutterType == CutterTypes.None || toolEdges == null)
            {
                for (int ix = 0; ix < 4; ix++)
                {
                    minPoints[ix].Copy(show);
                    JaltaRa.SurveyMaths.traverse(change + (90 * ix), GetDiameter(), minPoints[ix]);
                }
                return minPoints;
            }
            for (int ix = 0; ix < 4; ix++)
            {
                minPoints[ix].Copy(show);
                JaltaRa.SurveyMaths.traverse(((90 * ix) + 180), 99999, minPoints[ix]);
            }
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsCircle)
                {
                    continue;
                }
                if (item.IsArc)
                {
                    JaltaRa.PointD cc = item.GetPointCentre(show);
                    double radius = item.GetRadius();
                    FindFarthestCardinalPoint(show, cc.X - radius, cc.Y, minPoints,topLeft);
                    FindFarthestCardinalPoint(show, cc.X + radius, cc.Y, minPoints, topLeft);
                    FindFarthestCardinalPoint(show, cc.X, cc.Y - radius, minPoints, topLeft);
                    FindFarthestCardinalPoint(show, cc.X, cc.Y + radius, minPoints, topLeft);
                    hasRadiusedVertexs = true;
                    continue;
                }
                if (JaltaRa.SurveyMaths.isequal(item.Y1, item.Y2))
                {
                    if (topLeft)
                    {
                        if (item.X1 < item.X2)
                        {
                            FindFarthestCardinalPoint(show, item.GetPointFrom(show), minPoints, topLeft);
                        }
                        else
                        {
                            FindFarthestCardinalPoint(show, item.GetPointTo(show), minPoints, topLeft);
                        }
                    }
                    else if (item.X1 < item.X2)
                    {
                        FindFarthestCardinalPoint(show, item.GetPointTo(show), minPoints, topLeft);
                    }
                    else
                    {
                        FindFarthestCardinalPoint(show, item.GetPointFrom(show), minPoints, topLeft);
                    }
                }
                else if (JaltaRa.SurveyMaths.isequal(item.X1, item.X2))
                {
                    if (topLeft)
                    {
                        if (item.Y1 > item.Y2)
                        {
                            FindFarthestCardinalPoint(show, item.GetPointFrom(show), minPoints, topLeft);
                        }
                        else
                        {
                            FindFarthestCardinalPoint(show, item.GetPointTo(show), minPoints, topLeft);
                        }
                    }
                    else if (item.Y1 < item.Y2)
                    {
                        FindFarthestCardinalPoint(show, item.GetPointTo(show), minPoints, topLeft);
                    }
                    else
                    {
                        FindFarthestCardinalPoint(show, item.GetPointFrom(show), minPoints, topLeft);
                    }
                }
                else
                {
                    FindFarthestCardinalPoint(show, item.GetPointFrom(show), minPoints, topLeft);
                    FindFarthestCardinalPoint(show, item.GetPointTo(show), minPoints, topLeft);
                }
            }
            return minPoints;
        }
        private void FindFarthestCardinalPoint(JaltaRa.PointD basePoint, JaltaRa.PointD pt, JaltaRa.PointD[] cardinalPoints,bool topLeft)
        {
            FindFarthestCardinalPoint(basePoint, pt.X, pt.Y, cardinalPoints,topLeft);
        }
        /// <summary>
        /// Slot 0 keeps the highest point above the base, 1 the rightmost, 2 the lowest and 3 the
        /// leftmost; for slot 3 an equal X is settled by the higher Y when topLeft is set.
        /// </summary>
        private void FindFarthestCardinalPoint(JaltaRa.PointD basePoint, double ptX, double ptY, JaltaRa.PointD[] cardinalPoints,bool topLeft)
        {
            if (ptY > basePoint.Y && JaltaRa.SurveyMaths.isgreaterthanandnotequal(ptY, cardinalPoints[0].Y))
            {
                cardinalPoints[0].Copy(ptX, ptY);
            }
            if (ptX > basePoint.X && JaltaRa.SurveyMaths.isgreaterthanandnotequal(ptX, cardinalPoints[1].X))
            {
                cardinalPoints[1].Copy(ptX, ptY);
            }
            if (ptY < basePoint.Y && JaltaRa.SurveyMaths.islessthanandnotequal(ptY, cardinalPoints[2].Y))
            {
                cardinalPoints[2].Copy(ptX, ptY);
            }
            if (ptX < basePoint.X)
            {
                if (JaltaRa.SurveyMaths.islessthanandnotequal(ptX, cardinalPoints[3].X))
                {
                    cardinalPoints[3].Copy(ptX, ptY);
                }
                else if (JaltaRa.SurveyMaths.isequal(ptX, cardinalPoints[3].X))
                {
                    if (topLeft && JaltaRa.SurveyMaths.isgreaterthanandnotequal(ptY, cardinalPoints[3].Y))
                    {
                        cardinalPoints[3].Copy(ptX, ptY);
                    }
                }
            }
        }
        #region LOCKED VERTEX RELEASE
        /// <summary>
        /// Decides whether a locked vertex should be released and records the reason on ciData. The
        /// method returns true at once for crash range on a soft, non-contiguous lock, or for a
        /// hidden indicator with a turn lock. Lost locks and completed lock distances finish the
        /// lock. Redraw requests finish it when a crash is shown. Otherwise release depends on
        /// course change and distance from the guide box.
        /// </summary>
        public bool IsLockedVertexFinished(float travelBearing, CutIndicatorBase ciData)
        {
            if (ciData.IsCrashApproaching(ciData.DistanceDirect) && !Nav.IsLockedVertexHard && !ciData.IsLockedVertexContiguose(Nav.LockedVertex))
            {
                return true;
            }
            if (!ciData.IndicatorVisible && ciData.IsTurnLockBearingSet)
            {
                return true;
            }
            double trueOffset = ciData.GetTrueOffset();
            double offsetDistance = ciData.OffsetDistance;
            bool finished = ciData.GetLockedVertexPositionClear();
            if (SurveyMaths.iszero(Nav.GuideBoxWidth))
            {
                Nav.GuideBoxWidth = GetGuideBoxWidth();
            }
            if (IsLockedVertexSet)
            {
                UpdateLockedVertex(ciData.CurrentOffset, ciData.IsSegmentPerpAndClose());
                if (Nav.IsLockedVertexLost)
                {
                    finished = ciData.SetLockedVertexPositionReason("IsLockedVertexLost");
                }
                else
                {
                    if (Nav.IsLockDistanceFinished(ciData.CurrentOffset))
                    {
                        ciData.SetLockedVertexPositionReason("DistanceTravelOver");
                        return true;
                    }
                    if (ciData.RedrawNowLockedVertex)
                    {
                        if ((ciData.IsCrashArrowVisible && !ciData.CrashArrowLeave) || ciData.IsCrashApproaching())
                        {
                            finished = ciData.SetLockedVertexPositionReason("RedrawNowLockedVertex-1");
                        }
                        else
                        {
                            ciData.RedrawNowLockedVertex = false;
                        }
                    }
                    // Close by, or no course change: the lock finishes only when close, the box is
                    // near the geometry, and a redraw has been requested.
                    bool closeBy = ciData.IsCrashApproaching()
                        || (ciData.RedrawNowLockedVertex && (ciData.IsOffsetPerpendicularAndCloseBy1 || ciData.IsOffsetPerpendicularAndCloseBy2));
                    if (closeBy || !IsCourseChangingLockedVertex(travelBearing))
                    {
                        if (closeBy && IsGuideBoxCloseToGeometry(trueOffset))
                        {
                            if (ciData.RedrawNowLockedVertex)
                            {
                                finished = ciData.SetLockedVertexPositionReason("RedrawNowLockedVertex-2");
                            }
                            else
                            {
                                ciData.RedrawNowLockedVertex = false;
                            }
                        }
                    }
                    else if (LockedHard)
                    {
                        if (IsLockedVertexReadyToRelease(offsetDistance, LockedHard))
                        {
                            finished = ciData.SetLockedVertexPositionReason("ReadyToRelease");
                        }
                    }
                    else if (IsLockedVertexReadyToRelease(offsetDistance, LockedHard))
                    {
                        finished = ciData.SetLockedVertexPositionReason("ReadyToRelease");
                    }
                    else if (Math.Abs(offsetDistance) > ciData.StepDistance * 3.5)
                    {
                        if (ciData.UnderCutNow || IsLockedVertexSetSoft)
                        {
                            finished = ciData.SetLockedVertexPositionReason("ReadyToRelease-under");
                        }
                    }
                }
            }
            return finished;
        }
        public bool IsCourseChangingTravelBearing(float bearing)
        {
            return IsCourseChanging(bearing, LastTravelBearingAvg);
        }
        public bool IsCourseChangingLockedVertex(float travelBearing)
        {
            return IsCourseChanging(travelBearing, (float)GetLockedVertexBearing());
        }
        /// <summary>
        /// Not changing when within ±5 of the fixed bearing or its reverse; a fixed bearing of 90
        /// with travel at 273 is not changing.
        /// </summary>
        private bool IsCourseChanging(float travelBearing, float fixedBearing)
        {
            float grace = 5f;
            if ((SurveyMaths.delta_brg_signed(travelBearing, fixedBearing) > -grace && SurveyMaths.delta_brg_signed(travelBearing, fixedBearing) < grace)
                || (SurveyMaths.delta_brg_signed(travelBearing, SurveyMaths.degrees(fixedBearing + 180f)) > -grace && SurveyMaths.delta_brg_signed(travelBearing, SurveyMaths.degrees(fixedBearing + 180f)) < grace))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Close when under an eighth of the box width (width 4 gives 0.5). With no navigator, the
        /// box counts as close.
        /// </summary>
        public bool IsGuideBoxCloseToGeometry(double offsetDistance)
        {
            if (SetTheGuideBoxWidth())
            {
                if (Math.Abs(offsetDistance) > Nav.GuideBoxWidth)
                {
                    return false;
                }
                return Math.Abs(offsetDistance) < Nav.GuideBoxWidth / 8;
            }
            return true;
        }
        /// <summary>
        /// Past twice the box width for hard locks, or 0.8 of it for soft ones (3.2 for width 4),
        /// the first call starts tracking and calls that are still approaching wait. Once the
        /// cutter moves away, the lock is released and the tracker reset.
        /// </summary>
        public bool IsLockedVertexReadyToRelease(double offsetDistance, bool lockedHard)
        {
            if (SetTheGuideBoxWidth())
            {
                double factor = lockedHard ? 2 : 0.8;
                if (Math.Abs(offsetDistance) > Nav.GuideBoxWidth * factor)
                {
                    if (guideBoxPositionChange == null)
                    {
                        guideBoxPositionChange = new PositionChange(offsetDistance);
                        return false;
                    }
                    if (guideBoxPositionChange.IsApproaching(offsetDistance))
                    {
                        guideBoxPositionChange.UpdateDistanceDirect(offsetDistance);
                        return false;
                    }
                    guideBoxPositionChange = null;
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Sets the box width if it is unset; returns whether Nav exists.
        /// </summary>
        private bool SetTheGuideBoxWidth()
        {
            if (Nav != null)
            {
                if (SurveyMaths.iszero(Nav.GuideBoxWidth))
                {
                    Nav.GuideBoxWidth = GetGuideBoxWidth();
                }
                return true;
            }
            return false;
        }
        #endregion
        #region UNDERCUT FINAL POSITIONS
        private double GetIntersectionPointAfterUnderCut(JaltaRa.PointD perpOffsetPoint, JaltaRa.PointD basePoint, JaltaRa.PointD[] cutsIn)
        {
            JaltaRa.PointD[] cuts = GetCutterUnderCutOrder(cutsIn[0], cutsIn[1]);
            bool offsetPlusSide = SetCutterSideForUnderCut(basePoint, cuts[0], cuts[1]);
            double bearing = cuts[0].BearingFrom(cuts[1]);
            JaltaRa.PointD[] cutLine = { new JaltaRa.PointD(cuts[0]), new JaltaRa.PointD(cuts[0]) };
            SurveyMaths.traverse(bearing, 10000, cutLine[0]);
            SurveyMaths.traverse(bearing, -10000, cutLine[1]);
            GetIntersectionPointAfterUnderCut(perpOffsetPoint, basePoint, cutLine[0], cutLine[1], offsetPlusSide);
            return Math.Abs(GeometryTools.PerpendicularOffset(perpOffsetPoint, cutLine[0], cutLine[1]));
        }
        /// <summary>
        /// Snaps perpOffsetPoint to a cutter edge end that shares its X (or Y) with the display
        /// position within 0.1 and lies nearer to it. Off an edge the whole end is copied; on an
        /// edge only that coordinate is. The Y test runs only when X does not match and the offset
        /// is on an edge. Returns whether the point moved.
        /// </summary>
        private bool SetIntersectionPointForStraightEdges(JaltaRa.PointD perpOffsetPoint, CutIndicatorBase ciData)
        {
            double distance = perpOffsetPoint.Length(ciData.CurrentDisplayPosition);
            if (ciData.IsCloseToCurrentDisplayPosition(distance))
            {
                return false;
            }
            bool sameX = SurveyMaths.isequal(perpOffsetPoint.X, ciData.CurrentDisplayPosition.X, 0.1);
            bool sameY = SurveyMaths.isequal(perpOffsetPoint.Y, ciData.CurrentDisplayPosition.Y, 0.1);
            bool changed = false;
            JaltaRa.PointD centre = ciData.CurrentCentre;
            if (sameX || sameY || !ciData.CurrentOffsetOnEdge)
            {
                foreach (CommonSettings.SymbolEdge item in toolEdges)
                {
                    if (item.IsCircle)
                    {
                        continue;
                    }
                    JaltaRa.PointD[] ends = { item.GetPointFrom(centre), item.GetPointTo(centre) };
                    for (int ix = 0; ix < 2; ix++)
                    {
                        if (sameX || !ciData.CurrentOffsetOnEdge)
                        {
                            if (SurveyMaths.isequal(ends[ix].X, ciData.CurrentDisplayPosition.X, 0.1) && ends[ix].Length(ciData.CurrentDisplayPosition) < distance)
                            {
                                if (!ciData.CurrentOffsetOnEdge)
                                {
                                    perpOffsetPoint.Copy(ends[ix]);
                                }
                                else
                                {
                                    perpOffsetPoint.Y = ends[ix].Y;
                                }
                                distance = perpOffsetPoint.Length(ciData.CurrentDisplayPosition);
                                changed = true;
                            }
                        }
                        else if (sameY || !ciData.CurrentOffsetOnEdge)
                        {
                            if (SurveyMaths.isequal(ends[ix].Y, ciData.CurrentDisplayPosition.Y, 0.1) && ends[ix].Length(ciData.CurrentDisplayPosition) < distance)
                            {
                                if (!ciData.CurrentOffsetOnEdge)
                                {
                                    perpOffsetPoint.Copy(ends[ix]);
                                }
                                else
                                {
                                    perpOffsetPoint.X = ends[ix].X;
                                }
                                distance = perpOffsetPoint.Length(ciData.CurrentDisplayPosition);
                                changed = true;
                            }
                        }
                    }
                }
            }
            return changed;
        }
        /// <summary>
        /// Deepest line-edge end on the given side, meaning the largest absolute offset, or the
        /// deepest arc extreme.
        /// </summary>
        private void GetIntersectionPointAfterUnderCut(JaltaRa.PointD perpOffsetPoint, JaltaRa.PointD basePoint, JaltaRa.PointD cut1, JaltaRa.PointD cut2, bool offsetPlusSide)
        {
            double along = 0;
            double segLength = 0;
            double perpBearing = 0;
            double perpOffset = 0;
            double bestDistance = -9999;
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                if (item.IsCircle)
                {
                    continue;
                }
                if (item.IsLine)
                {
                    JaltaRa.PointD pt = item.GetPointFrom(basePoint);
                    perpOffset = SurveyMaths.perpoffs(pt, cut1, cut2, out along, out segLength, out perpBearing);
                    if ((offsetPlusSide && perpOffset > 0) || (!offsetPlusSide && perpOffset < 0.001))
                    {
                        if (AcceptBestPointUnderCut(perpOffset, bestDistance))
                        {
                            bestDistance = Math.Abs(perpOffset);
                            perpOffsetPoint.Copy(pt);
                        }
                    }
                    pt = item.GetPointTo(basePoint);
                    perpOffset = SurveyMaths.perpoffs(pt, cut1, cut2, out along, out segLength, out perpBearing);
                    if ((offsetPlusSide && perpOffset > 0) || (!offsetPlusSide && perpOffset < 0.001))
                    {
                        if (AcceptBestPointUnderCut(perpOffset, bestDistance))
                        {
                            bestDistance = Math.Abs(perpOffset);
                            perpOffsetPoint.Copy(pt);
                        }
                    }
                }
                if (item.IsArc)
                {
                    AcceptArcCutPoint(item, offsetPlusSide, ref bestDistance, perpOffsetPoint, basePoint, cut1, cut2, true, 0.005, false);
                }
            }
        }
        /// <summary>
        /// The arc's extremes toward and away from the cut line lie on the perpendicular through
        /// the arc centre, and those on the cutter arc are tested. Normal mode keeps the nearest
        /// one within the span (or any under a lock); under-cut mode keeps the farthest on posSide
        /// within the span.
        /// </summary>
        private bool AcceptArcCutPoint(CommonSettings.SymbolEdge item, bool posSide, ref double distancelarge, JaltaRa.PointD perpOffsetPoint, JaltaRa.PointD basePoint, JaltaRa.PointD cut1, JaltaRa.PointD cut2, bool undercutOnly, double range, bool lockedVertex)
        {
            double along = 0;
            double segLength = 0;
            double perpBearing = 0;
            double perpBrg = SurveyMaths.degrees(SurveyMaths.bearing(cut1, cut2) + 90);
            bool accepted = false;
            JaltaRa.PointD centre = item.GetPointCentre(basePoint);
            JaltaRa.PointD[] perpLine = { new JaltaRa.PointD(centre), new JaltaRa.PointD(centre) };
            SurveyMaths.traverse(perpBrg, 99999, perpLine[0]);
            SurveyMaths.traverse(perpBrg, -99999, perpLine[1]);
            JaltaRa.PointD[] hits = SurveyMaths.arc_line_intersection_points_to_array(perpLine[0], perpLine[1], centre, item.GetRadius(), 0.001);
            if (hits != null)
            {
                for (int ix = 0; ix < 2; ix++)
                {
                    if (hits[ix] != null && item.IsPointOnArc(hits[ix], basePoint))
                    {
                        double dist = SurveyMaths.perpoffs(hits[ix], cut1, cut2, out along, out segLength, out perpBearing);
                        if (!undercutOnly)
                        {
                            if ((lockedVertex || (along > -range && along < segLength + range)) && AcceptBestPoint(Math.Abs(dist), distancelarge))
                            {
                                distancelarge = Math.Abs(dist);
                                perpOffsetPoint.Copy(hits[ix]);
                                accepted = true;
                            }
                        }
                        else
                        {
                            double side = SurveyMaths.perpoffs(hits[ix], cut1, cut2, out along, out segLength, out perpBearing);
                            if ((posSide && side > 0) || (!posSide && side < 0.001))
                            {
                                if (along > -range && along < segLength + range && AcceptBestPointUnderCut(dist, distancelarge))
                                {
                                    distancelarge = Math.Abs(dist);
                                    perpOffsetPoint.Copy(hits[ix]);
                                    accepted = true;
                                }
                            }
                        }
                    }
                }
            }
            return accepted;
        }
        private bool AcceptBestPointUnderCut(double dst, double distancelarge)
        {
            if (Math.Abs(dst) > distancelarge)
            {
                return true;
            }
            return false;
        }
        private bool AcceptBestPoint(double dst, double distancelarge)
        {
            if (dst < distancelarge)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region PATHS
        /// <summary>
        /// Builds the outline list again in reverse order, with each edge reversed.
        /// </summary>
        public void ReverseToolPaths()
        {
            if (cutterType == CutterTypes.None || toolEdges == null)
            {
                return;
            }
            ArrayList reversed = new ArrayList();
            foreach (CommonSettings.SymbolEdge item in toolEdges)
            {
                reversed.Insert(0, new CommonSettings.SymbolEdge(item, true));
            }
            toolEdges.Clear();
            toolEdges = reversed;
        }
        /// <summary>
        /// Switching to a different path resets the hit count and returns true. For the same path,
        /// the display is refreshed (except on lathes) and, while unlocked, repeats are counted.
        /// The 11th repeat locks the path when the cutter size is unset or the last centre is
        /// within one cutter width of a vertex. Returns false once locked.
        /// </summary>
        public bool ChangeTargetPath(CutPathBase path)
        {
            if (currentTargetPath == null || currentTargetPath != path)
            {
                PathLocked = false;
                pathHitCount = 0;
                pathHitIndex = path.UID;
                currentTargetPath = path;
                return true;
            }
            if (!IsLathe)
            {
                ChangeDisplayPath(currentTargetPath);
            }
            if (!PathLocked)
            {
                if (pathHitIndex == path.UID)
                {
                    pathHitCount++;
                    if (pathHitCount > pathHitLimit)
                    {
                        pathHitCount = 0;
                        double distance = currentTargetPath.GetDistanceToVertex(lastCurrentCentre);
                        if (SurveyMaths.iszero(CutterDiameterOrWidth) || distance < CutterDiameterOrWidth)
                        {
                            PathLocked = true;
                        }
                    }
                    return true;
                }
                pathHitCount = 0;
                pathHitIndex = path.UID;
            }
            return false;
        }
        /// <summary>
        /// Stores the raw and readout bearings. The navigator turns the raw bearing into the
        /// averaged bearing, which is passed to ciData and returned.
        /// </summary>
        public double SaveLastNavBearing(float brg, CutIndicatorBase ciData, double distanceTravelled)
        {
            LastTravelBearingActual = brg;
            LastTravelBearingReadout = ciData.GetBearingMatchedToReadout(brg);
            if (Nav != null)
            {
                LastTravelBearingAvg = Nav.SaveLastBearing(ciData.CurrentCentre, brg, distanceTravelled);
                if (ciData != null)
                {
                    ciData.SetLastTravelBearing(LastTravelBearingAvg);
                }
            }
            return LastTravelBearingAvg;
        }
        public void SetStepWindow(float step)
        {
            if (Nav != null)
            {
                Nav.SetStepWindow(step);
            }
        }
        public void SaveLastNavVertex(int vert, JaltaRa.PointD lastInterPoint)
        {
            if (Nav != null)
            {
                Nav.SaveLastVertex(vert, lastInterPoint);
            }
        }
        /// <summary>
        /// The offset is sent in thousandths as an int: 1.2345 gives 1234.
        /// </summary>
        public void GetOffsetChangeNow(CutIndicatorBase ciData, JaltaRa.PointD lastInterPoint)
        {
            if (Nav != null && CurrentTargetPath != null && !ciData.IsTurnLockBearingSet)
            {
                Nav.GetOffsetChangeNow((int)(ciData.OffsetDistance * 1000f), lastInterPoint, ciData.LastTravelBearing, ciData.TargetPathBearingAc, ciData.InsideArcNow, ref RecentDirectionChange);
            }
        }
        public void ExportNavData()
        {
            if (Nav != null)
            {
                Nav.Close();
            }
        }
        /// <summary>
        /// Builds a CutPathBase for each valid offset path and appends it, leaving existing entries
        /// in place. A new navigator replaces the closed one, so lock state starts empty.
        /// </summary>
        public void LoadTargetPaths(ArrayList tempDrawPaths, CommonSettings.ConsoleManager consIn, bool trace)
        {
            ExportNavData();
            foreach (DrawPath drawPath in tempDrawPaths)
            {
                if (drawPath.ValidOffsetPath)
                {
                    CutPathBase cutPath = new CutPathBase(drawPath.Offset, false, drawPath.UID, true);
                    targetPaths.Add(cutPath);
                    cutPath.ParentID = drawPath.ParentID;
                    cutPath.DisplayOnly = drawPath.DisplayOnly;
                    maxsegmentlength = 99999;
                    cutPath.CopyPath((JaltaRa.DrawPathBase)drawPath, maxsegmentlength, ref NextLineSegmentID, true);
                    cutPath.FindCentroid();
                }
            }
            ResetOffsetPoint = true;
            Nav = new JaltaRa.PathNavigator(trace);
        }
        /// <summary>
        /// Nearest path that is not display-only, compared by distance in thousandths with
        /// colliding keys bumped. An all-path search drops paths beyond three times the nearest
        /// distance (1.5, 2.0 and 6.0 keep 1.5 and 2.0) and then moves through the rest. A single
        /// path is returned without these tests, and no paths counts as a miss. The chosen path is
        /// loaded into Nav.
        /// </summary>
        public CutPathBase GetClosestPath(JaltaRa.PointD cent, bool afterClear)
        {
            long shortest = 999999999;
            CutPathBase closest = null;
            if (targetPaths.Count == 0)
            {
                pathMissingCount++;
                return null;
            }
            if (targetPaths.Count == 1)
            {
                closest = (CutPathBase)targetPaths[0];
            }
            else
            {
                SortedList<long, int> distances = new SortedList<long, int>();
                int ix = 0;
                foreach (CutPathBase path in targetPaths)
                {
                    if (!path.DisplayOnly)
                    {
                        long distance = (long)(path.GetDistanceFrom(cent) * 1000);
                        AddSelectionDistances(distances, distance, ix);
                        if (distance < shortest)
                        {
                            shortest = distance;
                        }
                    }
                    ix++;
                }
                if (AllPathSearch)
                {
                    RemoveSelectionDistances(distances, shortest * 3);
                }
                if (targetPaths.Count > 0)
                {
                    closest = (CutPathBase)targetPaths[ChooseSelectionIndex(distances)];
                }
            }
            if (closest != null && Nav != null)
            {
                Nav.LoadTargetPath(closest, cent);
            }
            return closest;
        }
        internal void SetCutPathToCircle(Entity item)
        {
        }
        /// <summary>
        /// Builds offset target paths for a tracking session. It loads circles, and design paths if
        /// none exist, marks the paths in view, then creates an offset path for each valid design
        /// path and each non-null, non-zero key; on mills the key's ParentID must match. Mill paths
        /// are cleaned of bad nodes and crossing segments, and the results are loaded. highPoint
        /// numbers the new points.
        /// </summary>
        public void TrackerStart(DrawAreaControl drawArea, CutIndicatorBase ciData, double lastoffset, ref uint highPoint)
        {
            for (int ix = 0; ix < cornercounts.Length; ix++)
            {
                cornercounts[ix] = 0;
            }
            PointEntryHalfAngle halfAngle = new PointEntryHalfAngle(drawArea.GetApp().PgmSet);
            ciData.IsCircularCutter = IsCutterCircular;
            ciData.SetInsertVector(99, 0, 0.0, false, false);
            ciData.ClearStats();
            halfAngle.ArcCentrePointOrSkipHeight = true;
            ArrayList tempDrawPaths = new ArrayList();
            LoadCircles(drawArea);
            if (DesignPathCount == 0)
            {
                LoadDesignPaths(drawArea);
            }
            SetDesignPathsInView(drawArea.DcmMng.ViewPortPolygonSides);
            ciData.HotSpotAllowed = drawArea.DcmMng.DGS.IsDGSLathe;
            int nextPathId = 2000;
            bool badNodes = false;
            List<JaltaRa.PathKey> pathKeys = GetAllPathAttributes();
            foreach (DrawPath stringPath in DesignPaths)
            {
                if (IsLathe && !stringPath.IsClosed)
                {
                    stringPath.ValidOffsetPath = false;
                }
                if (!stringPath.ValidOffsetPath)
                {
                    continue;
                }
                PreparePath(stringPath);
                if (pathKeys == null)
                {
                    DrawPath emptyPath = new DrawPath() { TangentExtensionsUsed = true, ParentID = stringPath.UID };
                    tempDrawPaths.Add(emptyPath);
                    continue;
                }
                // Keys are read in pairs; side is the key's place within its pair.
                for (int ik = 0; ik < pathKeys.Count; ik += 2)
                {
                    for (int side = 0; side < 2; side++)
                    {
                        int keyIx = ik + side;
                        if (keyIx >= pathKeys.Count || pathKeys[keyIx] == null)
                        {
                            continue;
                        }
                        if (!IsLathe && stringPath.ParentID != pathKeys[keyIx].ParentID)
                        {
                            continue;
                        }
                        halfAngle.Clear();
                        if (SurveyMaths.iszero(pathKeys[keyIx].Offset))
                        {
                            continue;
                        }
                        DrawPath offsetPath = new DrawPath(pathKeys[keyIx]) { UID = nextPathId };
                        nextPathId++;
                        double currentOffset = offsetPath.Offset;
                        int attempts = 0;
                        do
                        {
                            if (TrackerStartPathWorker(drawArea, halfAngle, offsetPath, stringPath, ref highPoint, side, currentOffset, false))
                            {
                                break;
                            }
                            currentOffset -= 0.001;
                            attempts++;
                        } while (attempts <= 5);
                        // This pass has createNow set, so the entities are created at
                        // currentOffset.
                        TrackerStartPathWorker(drawArea, halfAngle, offsetPath, stringPath, ref highPoint, side, currentOffset, true);
                        if (offsetPath.ValidOffsetPath && IsMill)
                        {
                            while (offsetPath.CheckForBadNodes())
                            {
                                JaltaRa.PointD crossing = new JaltaRa.PointD();
                                int segmentTo = 0;
                                int segmentFrom = offsetPath.GetFirstBadNodeCrossingPoint(crossing, ref segmentTo);
                                if (segmentFrom == -1 || !offsetPath.RemoveSegments(segmentFrom, segmentTo, crossing, highPoint++))
                                {
                                    break;
                                }
                                offsetPath.RemoveBadNodes(segmentFrom);
                            }
                            while (offsetPath.CheckForCrossingSegments())
                            {
                                JaltaRa.PointD crossing = new JaltaRa.PointD();
                                int segmentTo = 0;
                                int segmentFrom = offsetPath.GetFirstCrossingPoint(crossing, ref segmentTo);
                                if (!offsetPath.RemoveSegments(segmentFrom, segmentTo, crossing, highPoint++))
                                {
                                    break;
                                }
                            }
                        }
                        tempDrawPaths.Add(offsetPath);
                        if (offsetPath.IsBadNodes())
                        {
                            badNodes = false;
                        }
                    }
                }
            }
            SetOffsetAndSegmentLength(lastoffset, ciData.StepDistanceWindow);
            LoadTargetPaths(tempDrawPaths, drawArea.GetApp().PgmSet.ConsoleMng, drawArea.GetApp().IsTrace);
            if (badNodes)
            {
                drawArea.ShowBalloon("DGS.Path.Bad.Nodes.Warning");
            }
        }
        /// <summary>
        /// Walks entity pairs for the offset. The non-short-circuit &amp; runs step 1 even when not
        /// creating, while step 2 runs only when createNow is set.
        /// </summary>
        private bool TrackerStartPathWorker(DrawAreaControl drawArea, PointEntryHalfAngle thisPointHalfAngle, DrawPath PathData, DrawPath stringPath, ref uint highPoint, int loop, double currentOffset, bool createNow)
        {
            thisPointHalfAngle.CreateDrawEntities = false;
            thisPointHalfAngle.SetOffset(loop, currentOffset);
            for (int ix = 0; ix < stringPath.CountEntities - 2; ix++)
            {
                bool segmentFlag = false;
                stringPath.GetSegmentPairs(ix, thisPointHalfAngle);
                if (thisPointHalfAngle.CreateHalfAngleEntityStep1(drawArea, PathData, ref segmentFlag) & createNow)
                {
                    thisPointHalfAngle.CreateHalfAngleEntityStep2(drawArea, PathData, highPoint++, segmentFlag);
                }
            }
            return true;
        }
        /// <summary>
        /// Cached until the list is empty or its first entry is no longer valid.
        /// </summary>
        internal void LoadCircles(DrawAreaControl drawArea)
        {
            if (CircleSearchCentrePoints.Count > 0 && CircleSearchCentrePoints[0].IsValid())
            {
                return;
            }
            CircleSearchCentrePoints = drawArea.LayerMng.GetAllCircleAndArcEntities();
        }
        /// <summary>
        /// Segment length is half the offset (entered offset plus radius for circular cutters), at
        /// least the crash step window, doubled until the longest path has fewer than 150 segments.
        /// It is 2.5 when either length is zero and at least 5 on lathes. Example: offset 2, step
        /// 0.5 and longest 400 give 1, then 2, then 4.
        /// </summary>
        public double SetOffsetAndSegmentLength(double offset, float crashstepwindow)
        {
            currentCutterPathOffset = offset;
            if (cutterType == CutterTypes.Circular)
            {
                double circularOffset = EnteredOffset + CircularCutterRadius;
                maxsegmentlength = Math.Abs(circularOffset / 2);
            }
            else
            {
                maxsegmentlength = Math.Abs(currentCutterPathOffset / 2);
            }
            if (maxsegmentlength < crashstepwindow)
            {
                maxsegmentlength = crashstepwindow;
            }
            if (!SurveyMaths.iszerodistance(longestPathLength) && !SurveyMaths.iszerodistance(maxsegmentlength))
            {
                while (longestPathLength / maxsegmentlength >= 150)
                {
                    maxsegmentlength *= 2;
                }
            }
            else
            {
                maxsegmentlength = 2.5;
            }
            if (IsLathe && maxsegmentlength < 5)
            {
                maxsegmentlength = 5;
            }
            return maxsegmentlength;
        }
        /// <summary>
        /// Keeps track of the longest perimeter and adds tangent extensions.
        /// </summary>
        public void PreparePath(DrawPath stringPath)
        {
            double perimeter = stringPath.GetPerimeterLinesOnly();
            if (perimeter > longestPathLength)
            {
                longestPathLength = perimeter;
            }
            stringPath.AddTangentExtensions();
        }
        /// <summary>
        /// Paths crossing the viewport become valid for offsetting, and the longest length starts
        /// again.
        /// </summary>
        public virtual void SetDesignPathsInView(WorldPoint[] rectViewport)
        {
            foreach (DrawPath stringPath in designPaths)
            {
                stringPath.ValidOffsetPath = stringPath.IsPathCrossingRectangle(rectViewport);
            }
            longestPathLength = 0.000001;
        }
        /// <summary>
        /// Builds design paths. A chosen circle or line gives a single path; otherwise lines and
        /// arcs are chained by shared end point numbers. Each pass adds at most one entity: a new
        /// path begins at a preferred start point, and later entities must contain the current end
        /// point. A pass that adds nothing closes the path, which is kept when its Count exceeds 2.
        /// More than fifty such passes with no open path stop the search.
        /// </summary>
        public virtual void LoadDesignPaths(DrawAreaControl drawArea)
        {
            int lastId = 1000;
            if (IsLockedCircleSet && LoadDesignPathsStep2Arc(drawArea, ref lastId))
            {
                LoadDesignPathsStep3();
                return;
            }
            ArrayList linesAndArcs = drawArea.LayerMng.GetAllUniqueLineEntities(false);
            if (linesAndArcs == null)
            {
                return;
            }
            if (IsLockedLineSet && LoadDesignPathsStep2Line(drawArea, linesAndArcs, ref lastId))
            {
                LoadDesignPathsStep3();
                return;
            }
            JaltaRa.Paths.VectorPathSegmentAttribute attribute = new JaltaRa.Paths.VectorPathSegmentAttribute();
            int usedCount = 0;
            uint endPointNo = 0;
            int missCount = 0;
            DrawPath path = null;
            Dictionary<long, bool> usedEntities = new Dictionary<long, bool>();
            SortedList<uint, int> pointsUsed = LoadPointsUsed(linesAndArcs);
            // Start preference by use count: a line end used once, then an arc end used once, then
            // a point shared by two lines, then a point shared by an arc and a line.
            int[] startKeys = { 1, 1000, 2, 1001 };
            while (true)
            {
                uint startPoint = 0;
                int usedBefore = usedCount;
                if (path == null && startPoint == 0)
                {
                    foreach (int key in startKeys)
                    {
                        startPoint = GetStartPoint(pointsUsed, key);
                        if (startPoint != 0)
                        {
                            break;
                        }
                    }
                }
                foreach (Entity entity in linesAndArcs)
                {
                    if (usedCount >= linesAndArcs.Count)
                    {
                        break;
                    }
                    if (usedEntities.ContainsKey(entity.ID))
                    {
                        continue;
                    }
                    uint[] ends = entity.GetEndPointNos();
                    if (path == null)
                    {
                        uint firstPoint = 0;
                        if (startPoint != 0)
                        {
                            if (startPoint != ends[0] && startPoint != ends[1])
                            {
                                continue;
                            }
                            firstPoint = ends[0];
                        }
                        else
                        {
                            // With no start point, entities touching a point counted above 90 (a
                            // marked start point or any arc end) are skipped.
                            if ((pointsUsed.ContainsKey(ends[0]) && pointsUsed[ends[0]] > 90) || (pointsUsed.ContainsKey(ends[1]) && pointsUsed[ends[1]] > 90))
                            {
                                continue;
                            }
                            firstPoint = startPoint = ends[0];
                        }
                        // When both ends are shared, an entity is also skipped if one end is a
                        // marked start point and the other is used by more than two but fewer than
                        // 99 entities.
                        if (pointsUsed.ContainsKey(ends[0]) && pointsUsed.ContainsKey(ends[1]) && pointsUsed[ends[0]] > 1 && pointsUsed[ends[1]] > 1)
                        {
                            if (firstPoint == 0)
                            {
                                continue;
                            }
                            if ((firstPoint != ends[0] && firstPoint != ends[1])
                                || (pointsUsed[ends[0]] == 99 && pointsUsed[ends[1]] > 2 && pointsUsed[ends[1]] < 99)
                                || (pointsUsed[ends[1]] == 99 && pointsUsed[ends[0]] > 2 && pointsUsed[ends[0]] < 99))
                            {
                                continue;
                            }
                        }
                        path = new DrawPath(lastId++);
                        attribute.Start(false, entity.EntityType);
                    }
                    if (!attribute.IsStart)
                    {
                        if (!entity.ContainsEndPoint(endPointNo))
                        {
                            continue;
                        }
                        attribute.SetNextSegment(entity.SetContiguoseStringFromTo(ref endPointNo, null), entity.EntityType);
                    }
                    else if (pointsUsed.ContainsKey(ends[0]) && pointsUsed.ContainsKey(ends[1]))
                    {
                        // The first entity is reversed when the start point is its second end.
                        if (startPoint != 0 && startPoint == ends[1])
                        {
                            attribute.ReverseSegment = true;
                        }
                        else if (startPoint == 0 && pointsUsed[ends[0]] > 1)
                        {
                            attribute.ReverseSegment = true;
                        }
                    }
                    path.AddDrawEntity(entity, attribute);
                    endPointNo = path.EndPointNo;
                    usedEntities.Add(entity.ID, true);
                    usedCount++;
                    break;
                }
                if (usedCount >= linesAndArcs.Count)
                {
                    break;
                }
                if (usedBefore == usedCount && path == null)
                {
                    missCount++;
                    if (missCount > 50)
                    {
                        break;
                    }
                }
                if (usedBefore == usedCount)
                {
                    if (path != null && path.Count > 2)
                    {
                        designPaths.Add(path);
                    }
                    path = null;
                }
            }
            if (path != null && path.Count > 2)
            {
                designPaths.Add(path);
            }
            LoadDesignPathsStep3();
        }
        /// <summary>
        /// Single path for the chosen arc; stops if the drawing has no arc data for it.
        /// </summary>
        private bool LoadDesignPathsStep2Arc(DrawAreaControl drawArea, ref int lastId)
        {
            int entityCount = 0;
            foreach (Entity entity in CircleSearchCentrePoints)
            {
                if (entity is Draw2PointArc && CircleSearchEntityId == entity.ID)
                {
                    if (drawArea.MCDMng.GetArcD(entity) == null)
                    {
                        break;
                    }
                    DrawPath path = new DrawPath(lastId++);
                    designPaths.Add(path);
                    CircleSearchId = path.UID;
                    path.AddDrawEntity(entity, Tool.CCW, ref entityCount, false, true);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Single path for the line that holds both touched point numbers.
        /// </summary>
        private bool LoadDesignPathsStep2Line(DrawAreaControl drawArea, ArrayList linesAndArcs, ref int lastId)
        {
            int entityCount = 0;
            foreach (Entity entity in linesAndArcs)
            {
                if (entity.GetType() == typeof(DrawLine) && entity.ContainsEndPoint(LineSearchPoints[0]) && entity.ContainsEndPoint(LineSearchPoints[1]))
                {
                    DrawPath path = new DrawPath(lastId++);
                    entityCount = 0;
                    path.AddDrawEntity(entity, '1', ref entityCount, false);
                    designPaths.Add(path);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Paths with two coordinates are expanded. Closed paths are turned anticlockwise and
        /// checked for an arc end, and open paths are marked invalid on lathes.
        /// </summary>
        public void LoadDesignPathsStep3()
        {
            foreach (DrawPath path in designPaths)
            {
                if (path.CountCoordinates == 2)
                {
                    path.Expand(3, CircularCutterRadius * 2);
                }
            }
            foreach (DrawPath path in designPaths)
            {
                if (path.IsClosed && !path.IsPathWindingAntiClockwise())
                {
                    path.Reverse();
                }
                if (path.IsClosed)
                {
                    path.IsPathEndAnArc();
                }
                if (!path.IsClosed && IsLathe)
                {
                    path.ValidOffsetPath = false;
                }
            }
        }
        /// <summary>
        /// Counts end-point use. Arcs are counted first, starting at 1000, then lines, starting at
        /// 1, so a point shared by an arc and a line holds 1001. With fewer than two entities the
        /// list stays empty.
        /// </summary>
        private SortedList<uint, int> LoadPointsUsed(ArrayList linesAndArcs)
        {
            SortedList<uint, int> pointsUsed = new SortedList<uint, int>();
            if (linesAndArcs != null && linesAndArcs.Count > 1)
            {
                for (int pass = 0; pass < 2; pass++)
                {
                    foreach (Entity entity in linesAndArcs)
                    {
                        if (pass == 0 && entity is DrawLine)
                        {
                            continue;
                        }
                        if (pass == 1 && entity is Draw2PointArc)
                        {
                            continue;
                        }
                        foreach (uint pointNo in entity.GetEndPointNos())
                        {
                            if (pointsUsed.ContainsKey(pointNo))
                            {
                                pointsUsed[pointNo]++;
                            }
                            else
                            {
                                pointsUsed.Add(pointNo, entity is DrawLine ? 1 : 1000);
                            }
                        }
                    }
                }
            }
            return pointsUsed;
        }
        /// <summary>
        /// First point number, in ascending order, with exactly key uses. It is marked 99 so it is
        /// not reused; returns 0 when there is none.
        /// </summary>
        private uint GetStartPoint(SortedList<uint, int> pointsUsed, int key)
        {
            uint startPoint = 0;
            foreach (uint pointNo in pointsUsed.Keys)
            {
                if (pointsUsed[pointNo] == key)
                {
                    pointsUsed[pointNo] = 99;
                    startPoint = pointNo;
                    break;
                }
            }
            return startPoint;
        }
        #endregion
        #region SELECTIONS
        /// <summary>
        /// Bumps colliding keys, so two at 1500 become 1500 and 1501.
        /// </summary>
        public void AddSelectionDistances(SortedList<long, int> dists, long dist, int ix)
        {
            while (dists.ContainsKey(dist))
            {
                dist++;
            }
            dists.Add(dist, ix);
        }
        /// <summary>
        /// While two or more entries remain, removes the smallest key above dist.
        /// </summary>
        public void RemoveSelectionDistances(SortedList<long, int> dists, long dist)
        {
            while (dists.Count >= 2)
            {
                long found = 0;
                foreach (long key in dists.Keys)
                {
                    if (key > dist)
                    {
                        found = key;
                        break;
                    }
                }
                if (found == 0)
                {
                    break;
                }
                dists.Remove(found);
            }
        }
        /// <summary>
        /// Starts the selection cycle again when the centre has moved more than half the cutter
        /// width.
        /// </summary>
        public void ClearSelections(JaltaRa.PointD lastCent)
        {
            if (SurveyMaths.distance(LastCentUsedForSelection, lastCent) > CutterDiameterOrWidth / 2)
            {
                SelectionsUsed.Clear();
            }
            LastCentUsedForSelection.Copy(lastCent);
        }
        public void ClearSelections()
        {
            SelectionsUsed.Clear();
        }
        /// <summary>
        /// All-path search: returns the first path index, in distance order, not yet used and marks
        /// it used. Once all are used, the set is emptied except for its lowest index and the
        /// nearest path is returned. Outside an all-path search the nearest is returned; 0 when
        /// data is empty.
        /// </summary>
        public int ChooseSelectionIndex(SortedList<long, int> data)
        {
            if (data.Count > 0)
            {
                if (AllPathSearch)
                {
                    int checkedCount = 0;
                    foreach (long key in data.Keys)
                    {
                        if (!SelectionsUsed.ContainsKey(data[key]))
                        {
                            SelectionsUsed.Add(data[key], true);
                            return data[key];
                        }
                        checkedCount++;
                    }
                    if (checkedCount == data.Count)
                    {
                        if (SelectionsUsed.Count > 1)
                        {
                            int firstUsed = SelectionsUsed.Keys[0];
                            ClearSelections();
                            SelectionsUsed.Add(firstUsed, true);
                        }
                        else
                        {
                            ClearSelections();
                        }
                    }
                }
                return data[data.Keys[0]];
            }
            return 0;
        }
        #endregion
        #region CUTTER AND GUIDE BOX
        /// <summary>
        /// Takes the cutter outline, orientation, fill colour and diameter from the symbol, and
        /// sets cutter type and target style from the machine. Lathes and cut stations with arc
        /// edges get the largest arc radius back; every other case gets 0.005.
        /// </summary>
        public float SetCutEdges(CommonSettings.SymbolLathe cutter, CommonSettings.CSconstants.MachineType type, double enteredOffset, double enteredDiameter)
        {
            float largestRadius = 0.005f;
            EnteredOffset = enteredOffset;
            _machineType = type;
            IsTrackerOrBitmap = false;
            if (cutter != null)
            {
                SymRegularTopLeft = cutter.IsRegularVersion;
                SymTurningTopLeft = !cutter.IsBoringWest;
                IsTrackerOrBitmap = cutter.IsTrackerUsed;
                toolEdges = cutter.GetToolEdgesArray();
                TrackerEntities.Clear();
                if (IsCutStation && cutter.IsCircular)
                {
                    cutter.SetCutEdgeLength(enteredDiameter, false);
                }
                SetDiameter(((CommonSettings.SymbolBase)cutter).GetCutEdgeLength());
                fillColorRGB = ((CommonSettings.SymbolBase)cutter).FillColourRGB;
            }
            if (IsMill)
            {
                cutterType = CutterTypes.Circular;
                targetStyle = CutterTargetStyle.MillStyle;
            }
            else if (IsLathe || IsCutStation)
            {
                if (cutter != null)
                {
                    cutterType = cutter.IsCircular ? CutterTypes.Circular : CutterTypes.Shaped;
                }
                targetStyle = CutterTargetStyle.LatheStyle;
                if (toolEdges != null)
                {
                    bool hasArc = false;
                    float maxRadius = -999.999f;
                    foreach (CommonSettings.SymbolEdge item in toolEdges)
                    {
                        if (item.IsArc)
                        {
                            hasArc = true;
                            float radius = (float)item.GetRadius();
                            if (radius > maxRadius)
                            {
                                maxRadius = radius;
                            }
                        }
                    }
                    largestRadius = hasArc ? maxRadius : 0.005f;
                }
            }
            return largestRadius;
        }
        public void SetLastBearingToWork(double brg)
        {
            if (Nav != null)
            {
                Nav.SetLastBearingToWork(brg);
            }
        }
        /// <summary>
        /// Keeps the navigator's box width in step with the new diameter.
        /// </summary>
        public void SetDiameter(double dia)
        {
            CutterDiameterOrWidth = dia;
            if (Nav != null)
            {
                Nav.GuideBoxWidth = GetGuideBoxWidth();
            }
        }
        public double GetDiameter()
        {
            return CutterDiameterOrWidth;
        }
        /// <summary>
        /// There is no box for circular cutters or during a circle search.
        /// </summary>
        public bool SetGuideBoxVisible(bool withinRange, bool showVSymbol)
        {
            if (IsCutterCircular || CircleSearchEntityId != -1)
            {
                return false;
            }
            if (Nav != null)
            {
                Nav.SetGuideBox(withinRange, UnderCutNow | showVSymbol);
            }
            return IsGuideBoxVisible();
        }
        /// <summary>
        /// A width of 10 gives 4; a width of 3 gives 1.2, which is raised to 2.
        /// </summary>
        public double GetGuideBoxWidth()
        {
            double width = CutterDiameterOrWidth / GUIDE_BOX_WIDTH_FACTOR;
            if (width < 2)
            {
                return 2;
            }
            return width;
        }
        public bool IsGuideBoxVisible()
        {
            return Nav != null && Nav.IsGuideBoxVisible;
        }
        public bool IsGuideBoxSquare()
        {
            return Nav != null && Nav.IsGuideBoxSquare && !Nav.IsLockedVertexHard;
        }
        /// <summary>
        /// Half the box diagonal, so width 4 gives about 2.83.
        /// </summary>
        public double GetGuideBoxRadius()
        {
            double width = GetGuideBoxWidth();
            return Math.Sqrt(width * width * 2) / 2;
        }
        /// <summary>
        /// Shifts the insert point half a width toward the inside of the box for its corner; pt1 is
        /// overwritten with the resulting centre.
        /// </summary>
        public JaltaRa.PointD GetGuideBoxCentre(JaltaRa.PointD pt1, JaltaRa.PointD centrePt)
        {
            double halfWidth = GetGuideBoxWidth() / 2;
            JaltaRa.PointD centre = new JaltaRa.PointD(pt1);
            switch (GetGuideBoxInsertPosition(ref centre, false, centrePt))
            {
                case BoxInsertPosition.BottomRight:
                    centre.Offset(-halfWidth, halfWidth);
                    break;
                case BoxInsertPosition.BottomLeft:
                    centre.Offset(halfWidth, halfWidth);
                    break;
                case BoxInsertPosition.TopRight:
                    centre.Offset(-halfWidth, -halfWidth);
                    break;
                case BoxInsertPosition.TopLeft:
                    centre.Offset(halfWidth, -halfWidth);
                    break;
            }
            pt1.Copy(centre);
            return centre;
        }
        /// <summary>
        /// Strictly inside an axis-aligned square, one box width across, centred on centre.
        /// </summary>
        public bool IsInGuideBox(JaltaRa.PointD pt1, JaltaRa.PointD centre)
        {
            double halfWidth = GetGuideBoxWidth() / 2;
            if (pt1.X > centre.X - halfWidth && pt1.X < centre.X + halfWidth && pt1.Y > centre.Y - halfWidth && pt1.Y < centre.Y + halfWidth)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Circular cutters: pt1 moves one radius along the last bearing to work and half a width
        /// sideways, and when SymTurningTopLeft is false a point ending below the last centre gives
        /// TopLeft. Other cutters take the corner from the bearing of pt1 from centrePt.
        /// </summary>
        public BoxInsertPosition GetGuideBoxInsertPosition(ref JaltaRa.PointD pt1, bool OnTheRight, JaltaRa.PointD centrePt)
        {
            BoxInsertPosition position = BoxInsertPosition.BottomRight;
            double halfWidth = GetGuideBoxWidth();
            halfWidth /= 2;
            if (IsCutterCircular)
            {
                if (SymTurningTopLeft)
                {
                    pt1.Traverse(Nav.GetLastBearingToWork(), CircularCutterRadius);
                    pt1.Traverse(SurveyMaths.degrees(90d + Nav.GetLastBearingToWork()), halfWidth);
                }
                else
                {
                    float lastBearing = (float)Nav.GetLastBearingToWork();
                    pt1.Traverse(SurveyMaths.degrees(lastBearing), CircularCutterRadius);
                    pt1.Traverse(SurveyMaths.degrees(90d + Nav.GetLastBearingToWork()), halfWidth);
                    if (pt1.Y < lastCurrentCentre.Y)
                    {
                        position = BoxInsertPosition.TopLeft;
                    }
                }
            }
            else
            {
                BoxInsertPosition[] positions = new BoxInsertPosition[2];
                positions[0] = GetGuideBoxInsertPositionWorker((int)centrePt.BearingTo(0, 0));
                positions[1] = GetGuideBoxInsertPositionWorker((int)pt1.BearingFrom(centrePt));
                if (positions[0] == positions[1])
                {
                    return positions[0];
                }
                return positions[1];
            }
            return position;
        }
        /// <summary>
        /// Uses the truncated bearing: 1–89 gives BottomLeft, 90–179 TopLeft, 180–269 TopRight, and
        /// anything else BottomRight, so 89.7 gives BottomLeft.
        /// </summary>
        private BoxInsertPosition GetGuideBoxInsertPositionWorker(int brg)
        {
            if (brg > 0 && brg < 90)
            {
                return BoxInsertPosition.BottomLeft;
            }
            if (brg > 89 && brg < 180)
            {
                return BoxInsertPosition.TopLeft;
            }
            if (brg > 179 && brg < 270)
            {
                return BoxInsertPosition.TopRight;
            }
            return BoxInsertPosition.BottomRight;
        }
        /// <summary>
        /// Builds the box corners out from the insert point. When the box is not square, a wedge is
        /// built instead: two points at half width on bearings 22.5 either side of the readout
        /// perpendicular, and one short point at a twentieth of the width. Width 4 gives 2 and 0.2.
        /// </summary>
        public JaltaRa.PointD[] GetGuideBoxCorners(CutIndicatorBase ciData)
        {
            JaltaRa.PointD insertPoint = new JaltaRa.PointD(ciData.CurrentOffset);
            JaltaRa.PointD centre = ciData.CurrentCentre;
            double readoutBearing = SurveyMaths.degrees(ciData.BearingReadout + 90f);
            double width = GetGuideBoxWidth();
            if (GuideBoxCorners == null)
            {
                GuideBoxCorners = new JaltaRa.PointD[] { new JaltaRa.PointD(0L, 0L), new JaltaRa.PointD(0L, 0L), new JaltaRa.PointD(0L, 0L), new JaltaRa.PointD(0L, 0L) };
            }
            BoxInsertPosition position = GetGuideBoxInsertPosition(ref insertPoint, insertPoint.X > lastCurrentCentre.X, centre);
            cornercounts[(int)position]++;
            switch (position)
            {
                case BoxInsertPosition.BottomRight:
                    GuideBoxCorners[0].Copy(insertPoint);
                    GuideBoxCorners[1].Copy(insertPoint.X, insertPoint.Y + width);
                    GuideBoxCorners[2].Copy(insertPoint.X - width, insertPoint.Y + width);
                    GuideBoxCorners[3].Copy(insertPoint.X - width, insertPoint.Y);
                    break;
                case BoxInsertPosition.BottomLeft:
                    GuideBoxCorners[0].Copy(insertPoint);
                    GuideBoxCorners[1].Copy(insertPoint.X, insertPoint.Y + width);
                    GuideBoxCorners[2].Copy(insertPoint.X + width, insertPoint.Y + width);
                    GuideBoxCorners[3].Copy(insertPoint.X + width, insertPoint.Y);
                    break;
                case BoxInsertPosition.TopLeft:
                    GuideBoxCorners[0].Copy(insertPoint);
                    GuideBoxCorners[1].Copy(insertPoint.X, insertPoint.Y - width);
                    GuideBoxCorners[2].Copy(insertPoint.X + width, insertPoint.Y - width);
                    GuideBoxCorners[3].Copy(insertPoint.X + width, insertPoint.Y);
                    break;
                case BoxInsertPosition.TopRight:
                    GuideBoxCorners[0].Copy(insertPoint);
                    GuideBoxCorners[1].Copy(insertPoint.X, insertPoint.Y - width);
                    GuideBoxCorners[2].Copy(insertPoint.X - width, insertPoint.Y - width);
                    GuideBoxCorners[3].Copy(insertPoint.X - width, insertPoint.Y);
                    break;
            }
            if (!IsGuideBoxSquare())
            {
                double diagonalBearing = GuideBoxCorners[2].BearingFrom(GuideBoxCorners[0]);
                width /= 2;
                // The bearing is flipped so it lies within 90.05 of the box diagonal.
                if (SurveyMaths.delta_brg(readoutBearing, diagonalBearing) > 90.05)
                {
                    readoutBearing = SurveyMaths.degrees(readoutBearing + 180d);
                }
                GuideBoxCorners[1].Copy(insertPoint);
                GuideBoxCorners[2].Copy(insertPoint);
                GuideBoxCorners[3].Copy(insertPoint);
                GuideBoxCorners[1].Traverse(readoutBearing - 22.5, width);
                GuideBoxCorners[2].Traverse(readoutBearing, width / 10);
                GuideBoxCorners[3].Traverse(readoutBearing + 22.5, width);
            }
            return GuideBoxCorners;
        }
        #endregion
        #region ATTRIBUTES
        /// <summary>
        /// Mills track without an outline; other machines need outline edges.
        /// </summary>
        public bool IsReadyToTrackPosition
        {
            get { return IsMill || (toolEdges != null && toolEdges.Count > 0); }
        }
        public bool IsLastTouchPosSet
        {
            get { return lastTouchPos != null; }
        }
        /// <summary>
        /// Cut stations use half the diameter; otherwise the radius of the first circle edge, or
        /// half the width when there is none.
        /// </summary>
        public double CircularCutterRadius
        {
            get
            {
                if (IsCutStation)
                {
                    return GetDiameter() / 2;
                }
                if (toolEdges != null)
                {
                    foreach (CommonSettings.SymbolEdge item in toolEdges)
                    {
                        if (item.IsCircle)
                        {
                            return item.GetRadius();
                        }
                    }
                }
                return (CutterDiameterOrWidth / 2);
            }
        }
        public bool IsLockedAnythingSet
        {
            get { return IsLockedLineSet || IsLockedCircleSet || IsLockedVertexSet; }
        }
        public bool IsLockedLineSet
        {
            // Needs two non-zero point numbers.
            get { return IsMill && LineSearchPoints != null && LineSearchPoints[0] != 0 && LineSearchPoints[1]!= 0; }
        }
        public bool IsLockedCircleSet
        {
            get { return IsMill && CircleSearchCentrePoints.Count > 0 && CircleSearchEntityId != -1; }
        }
        public bool IsLockedVertexSet
        {
            get { return Nav != null && (Nav.IsLockedVertexSet || Nav.IsLockedVertexHard); }
        }
        public bool IsLockedVertexLineOnly
        {
            get { return Nav == null || Nav.IsLockedVertexLineOnly; }
        }
        public bool IsLockedVertexTempOrNormalSet
        {
            get { return IsLockedVertexSet || IsLockedVertexTempSet; }
        }
        public bool IsLockedVertexTempSet
        {
            get { return Nav != null && Nav.IsLockedVertexTempSet; }
        }
        public bool IsLockedVertexSetHard
        {
            get { return Nav != null && (Nav.IsLockedVertexHard); }
        }
        public bool IsLockedVertexSetSoft
        {
            get { return IsLockedVertexSet && !LockedHard; }
        }
        public bool IsLockedVertexDrawingFinished
        {
            get { return IsLockedVertexSet && LockedCount == LockedCountMax; }
        }
        public bool IsLockedVertexDoubleBearingVisible
        {
            get { return IsLockedVertexSet && LockedCount == 2; }
            
        }
        public bool IsLockedVertexCrashAllowed
        {
            get { return !IsLockedVertexDoubleBearingVisible && !IsLockedVertexSetHard && CircleSearchEntityId == -1; }
            
        }

        public int DesignPathCount
        {
            get { return designPaths.Count; }
        }
        public ArrayList DesignPaths
        {
            get { return designPaths; }
        }
        /// <summary>
        /// True after more than ten misses while there are no tracking paths.
        /// </summary>
        public bool RebuildTargetPathsRequired
        {
            get { return pathMissingCount > pathMissingLimit && TargetPathsCount == 0; }
        }
        /// <summary>
        /// Counts target paths that are not display-only.
        /// </summary>
        public int TargetPathsCount
        {
            get { 
                if(targetPaths == null || targetPaths.Count < 1)
                {
                    return 0;
                }
                int c = 0;
                foreach(JaltaRa.VectorPathBase p in targetPaths)
                {
                    if(!p.DisplayOnly)
                    {
                        c++;
                    }
                }
                return c;
            }
        }
        public ArrayList TargetPaths
        {
            get { return targetPaths; }
        }
        /// <summary>
        /// Needs a target path.
        /// </summary>
        public VectorPath CurrentVectorPath
        {
            get { return currentTargetPath.VectorPath; }
        }
        public CutPathBase CurrentTargetPath
        {
            get { return currentTargetPath; }
        }
        public CutPathBase CurrentDrawnPath
        {
            get
            {
                return currentVisiblePath;
            }
        }
        public bool IsMill
        {
            get { return _machineType == CommonSettings.CSconstants.MachineType.Mill; }
        }

        public bool IsLathe
        {
            get { return _machineType == CommonSettings.CSconstants.MachineType.Lathe; }
        }

        public bool IsCutStation
        {
            get { return _machineType == CommonSettings.CSconstants.MachineType.CutStation; }
        }
        public bool IsCutterCircular
        {
            get { return cutterType == CutterTypes.Circular; }
        }
        public bool IsLatheAndCircular
        {
            get { return IsLathe && IsCutterCircular; }
        }
        #endregion
    }
}
