/*
 * Tracks a cutter outline, built from the line, arc and circle edges in toolEdges, against offset
 * target paths, and works out where that outline will touch, cross or undercut the nearest path.
 * TrackerStart chains drawing lines and arcs into design paths, builds offset paths from the keys
 * of GetAllPathAttributes and hands them to LoadTargetPaths, which also creates Nav. On each move
 * a caller picks a path with GetClosestPath and ChangeTargetPath. GetCorrectedIntersectionPoints
 * then runs the worker and filters the candidates into cutPointPositionsByVertex, which it
 * returns. SetCutEdges must run first, and Nav and currentTargetPath must be set before the
 * intersection methods run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using JaltaRa;
using JaltaRa.Paths;
using Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// Kept out of COM type export. Owns the design and target paths it builds and releases them
    /// through Dispose.
    /// </summary>
    [ComVisible(false)]
    public class CutPathManager : IDisposable
    {
        // cut path options
        private ArrayList designPaths = new ArrayList();
        /// <summary>
        /// Offset paths created by LoadTargetPaths, one per valid DrawPath. LoadTargetPaths appends
        /// to this list, and only Clear empties and disposes it; designPaths above holds the
        /// DrawPath chains from LoadDesignPaths. When there is more than one path, entries with
        /// DisplayOnly set are skipped by GetClosestPath, and they are never counted by
        /// TargetPathsCount.
        /// </summary>
        private ArrayList targetPaths = new ArrayList();
        /// <summary>
        /// Cutter outline as SymbolEdge objects. Each edge is placed relative to a cutter centre
        /// through GetPointFrom, GetPointTo and GetPointCentre, so one list serves any position.
        /// Circle edges are skipped by most geometry tests but feed CircularCutterRadius and the
        /// circular branch of GetCutterLinePerpIntersectionPoint. SetCutEdges replaces the list and
        /// ReverseToolPaths swaps in a reversed copy.
        /// </summary>
        private ArrayList toolEdges = new ArrayList();
        /// <summary>
        /// Cached outline polyline for drawing. GetTrackerEntities rebuilds it when it is empty or
        /// its first entity has been deleted, and otherwise only moves it.
        /// </summary>
        private ArrayList TrackerEntities = new ArrayList();
        /// <summary>
        /// Guide box width is the cutter width divided by this factor, with a floor of 2: width 10
        /// gives 4, and width 4 gives 1.6, which becomes 2.
        /// </summary>
        public const float GUIDE_BOX_WIDTH_FACTOR = 2.5f;
        /// <summary>
        /// Path picked by ChangeDisplayPath for drawing. It is also the vertex source for circular
        /// cutters in SetLockedVertexByMouse and for mills in GetLockedVertexPointD.
        /// </summary>
        private CutPathBase currentVisiblePath = null;
        /// <summary>
        /// Path that every intersection test runs against. ChangeTargetPath sets it, and
        /// ResetTarget and Clear drop it. Most worker methods dereference it directly, so it must
        /// be set before GetCorrectedIntersectionPoints runs.
        /// </summary>
        private CutPathBase currentTargetPath = null;
        /// <summary>
        /// Records whether the offset is still closing in after it first passes the release
        /// threshold in IsLockedVertexReadyToRelease. Null means no reading is pending.
        /// </summary>
        private PositionChange guideBoxPositionChange = null;
        /// <summary>
        /// Offset last passed to SetOffsetAndSegmentLength. For edged cutters, half of it seeds
        /// maxsegmentlength.
        /// </summary>
        private double currentCutterPathOffset = 0f;
        /// <summary>
        /// Segment length computed by SetOffsetAndSegmentLength. LoadTargetPaths sets it to 99999
        /// before copying each path.
        /// </summary>
        private double maxsegmentlength = 0;
        /// <summary>
        /// Segment ids recorded by SetLockedVertextCount and searched by IsLockedSegment. The list
        /// is cleared when the first id of a new lock is added.
        /// </summary>
        private List<long> LockedSegmentIDs = new List<long>();
        /// <summary>
        /// Collects the cuts the worker finds for one cutter position. It is cleared at the start
        /// of each worker call, given the centre and twice the step window.
        /// </summary>
        private PositionManager toolPosMng = new PositionManager(2);
        /// <summary>
        /// Number of GetClosestPath calls that found no target paths. Once it passes
        /// pathMissingLimit while no usable path exists, RebuildTargetPathsRequired turns true.
        /// </summary>
        private int pathMissingCount = 0;
        private int pathMissingLimit = 10;
        /// <summary>
        /// Consecutive ChangeTargetPath calls made with the same path. When the count exceeds
        /// pathHitLimit the path may become PathLocked; pathHitIndex holds the UID being counted.
        /// </summary>
        private int pathHitCount = 0;
        private int pathHitLimit = 10;
        private int pathHitIndex = -1;
        /// <summary>
        /// Machine type set by SetCutEdges. It drives IsMill, IsLathe and IsCutStation, and through
        /// them the cutter type and target style.
        /// </summary>
        private CommonSettings.CSconstants.MachineType _machineType = CommonSettings.CSconstants.MachineType.Mill;
        /// <summary>
        /// Navigator created in LoadTargetPaths and dropped by Clear(true). It holds the locked
        /// vertex state, step window, bearing history and intersection checks used throughout this
        /// class.
        /// </summary>
        public PathNavigator Nav;
        /// <summary>
        /// Candidate positions, one slot per vertex segment loaded by LoadVertexPointsForTests.
        /// Slot indices line up with the verts and vertSegments arrays of the same pass. A null
        /// slot means there was no segment or no candidate.
        /// </summary>
        private CutPosition[] adjustPointPositions = null;
        /// <summary>
        /// Offset of the last accepted position in AcceptOffsetDistance. The worker resets it to
        /// 99999 so the first candidate has nothing to beat, and any value above 99990 is read as
        /// unset.
        /// </summary>
        private double lastOffsetDistance = 0;
        /// <summary>
        /// Records which acceptance branch of AcceptOffsetDistance fired, as the caller's log index
        /// plus 100, 200, 300, 400 or 500. It is copied into CutPosition.LogIX when a position is
        /// saved.
        /// </summary>
        private int lastOffsetDistanceLogIX = 0;
        /// <summary>
        /// Comma-separated red, green and blue fill for the tracker polyline. SetCutEdges replaces
        /// it with the cutter's own colour.
        /// </summary>
        private string fillColorRGB = "255, 100, 100";
        /// <summary>
        /// True after the worker when toolPosMng holds any cut, or when a locked line crosses the
        /// cutter. It switches GetCorrectedIntersectionPoints to the undercut loader and the
        /// undercut filters.
        /// </summary>
        public bool UnderCutNow;
        /// <summary>
        /// Set by GetCorrectedIntersectionPoints when an arc loader reports the cutter inside an
        /// arc. Arcs then take priority over lines in the filters that follow.
        /// </summary>
        public bool InsideArc;
        /// <summary>
        /// In this mode GetClosestPath trims candidates to within three times the nearest distance,
        /// and ChooseSelectionIndex rotates through them.
        /// </summary>
        public bool AllPathSearch = false; // search all target paths and not just visible ones
        /// <summary>
        /// Set by ChangeTargetPath after repeated hits on the same path near the cutter. Cleared
        /// when the target changes or is reset.
        /// </summary>
        public bool PathLocked;
        public bool IsTrackerOrBitmap;
        /// <summary>
        /// When false, GetTrackerEntities still moves the cached outline but returns null instead
        /// of the list.
        /// </summary>
        public bool ShowCutPath = false;
        /// <summary>
        /// Last cutter centre seen. GetTrackerEntities moves the outline by the change from this
        /// point and then overwrites it; it also feeds guide box placement, the lock search and
        /// path locking.
        /// </summary>
        PointD lastCurrentCentre = new PointD();
        /// <summary>
        /// Tally of guide box placements per BoxInsertPosition, indexed by the enum value.
        /// TrackerStart zeroes it.
        /// </summary>
        private int[] cornercounts = new int[4];

        // cut indictors
        List<CutPosition> cutPointPositions = new List<CutPosition>();
        /// <summary>
        /// Result set keyed by vertex index, holding one CutPosition per vertex.
        /// GetCorrectedIntersectionPoints returns this same object, so the next call clears what an
        /// earlier caller holds. cutPointPositions above is the running log of accepted offsets
        /// written by SaveLastOffsetAndPosition.
        /// </summary>
        SortedList<int, CutPosition> cutPointPositionsByVertex = new SortedList<int, CutPosition>();

        // locked vertex options
        protected int LockedCount = 0;
        /// <summary>
        /// Vertex id written by GetNearestLineBearingFromVertex through a ref argument.
        /// IsOnLockedBearingAny(CutPosition) requires the candidate's segment to contain it.
        /// LockedCount above counts the bearings confirmed through SetLockedVertextCount.
        /// </summary>
        protected int LockedID = 0;
        /// <summary>
        /// Set by SetLockedVertex and cleared by ClearLockedVertex.
        /// </summary>
        public bool ClickLock;
        /// <summary>
        /// Set to true by SetLockedVertexByMouse and by LoadTargetPaths.
        /// </summary>
        public bool ResetOffsetPoint;
        /// <summary>
        /// True for a lock made by a direct click rather than Auto. A hard lock survives
        /// ClearLockedVertex(false) and raises the release distance in IsLockedVertexReadyToRelease
        /// from 0.8 to 2 box widths.
        /// </summary>
        public bool LockedHard;
        PointD OverCutPerpOffsetPoint = new PointD();
        /// <summary>
        /// Travel bearings, where 9999 means none yet. Avg is the value Nav smooths in
        /// SaveLastNavBearing and is used by most direction tests; Actual is the raw bearing, and
        /// Readout is the one matched to the display.
        /// </summary>
        public float LastTravelBearingAvg = 9999;
        public float LastTravelBearingActual = 9999;
        public float LastTravelBearingReadout = 9999;
        /// <summary>
        /// Passed by ref to Nav.GetOffsetChangeNow, which may update it.
        /// </summary>
        public bool RecentDirectionChange = false;
        // line search
        double longestPathLength = 0.000001;

        /// <summary>
        /// Acts as an implicit argument to AcceptOffsetDistance and SaveLastOffsetAndPosition.
        /// Callers set it just before each acceptance to mark whether the offset is perpendicular
        /// to a segment rather than measured to a line end or a vertex.
        /// </summary>
        bool chosenOffsetIsPerpendicular = true;
        /// <summary>
        /// Set in SetCutEdges. Unknown stops the worker, GetTrackerEntities and
        /// GetCompassIntersectionPoints from using the edges.
        /// </summary>
        CutterTypes cutterType = CutterTypes.Circular;
        /// <summary>
        /// Chooses which PathKey layout GetAllPathAttributes builds.
        /// </summary>
        CutterTargetStyle targetStyle = CutterTargetStyle.LatheStyle;
        /// <summary>
        /// Offset the user entered. GetAllPathAttributes replaces zero with 0.001 and keeps that
        /// value.
        /// </summary>
        double EnteredOffset;

        // tolerances and factors
        double CutterDiameterOrWidth;
        /// <summary>
        /// Smallest offset distance reported by the indicator at the start of
        /// GetCorrectedIntersectionPoints. SetCutterArcIntersect pushes its skip point 1.2 times
        /// this far. CutterDiameterOrWidth above is the cutter size from SetDiameter and sizes the
        /// guide box.
        /// </summary>
        double CurrentOffsetToPath;
        /// <summary>
        /// Four-corner array reused by GetGuideBoxCorners. Each call overwrites the same points.
        /// </summary>
        PointD[] GuideBoxCorners = null;
        /// <summary>
        /// Vertex from the last SetLockedVertex call; vertex 0 on a closed path is stored as the
        /// last index, and -1 means cleared.
        /// </summary>
        protected int LockedVertexClosed = -1;
        /// <summary>
        /// Locked bearings in degrees. They are 9999 before any lock and 0 after ClearLockedVertex;
        /// with a single-bearing lock, both hold the same value.
        /// </summary>
        protected double LockedVertexBearing1 = 9999;
        protected double LockedVertexBearing2 = 9999;
        /// <summary>
        /// Number of bearings a lock expects, 1 or 2. When LockedCount equals it, drawing of the
        /// lock is finished.
        /// </summary>
        protected int LockedCountMax = 2;
        /// <summary>
        /// A value of 1 selects LockedVertexBearing1 in GetLockedVertexBearing, and any other value
        /// selects the second bearing. UpdateLockedVertex picks whichever bearing line is nearer
        /// the position.
        /// </summary>
        protected int LockedBearingIndex = 1;
        /// <summary>
        /// Added to both the perpendicular and the line-end crash distance of each edge in the
        /// worker before the validity tests.
        /// </summary>
        public double SecondOffset;   // second offset size
        /// <summary>
        /// Both flags come from the cutter. The regular flag picks edge ends in
        /// GetCompassIntersectionPoints and breaks ties toward the higher point in
        /// FindFarthestCardinalPoint. The turning flag, the inverse of boring west, chooses how
        /// circular cutters place the guide box.
        /// </summary>
        bool SymRegularTopLeft = true;
        bool SymTurningTopLeft = true;

        /// <summary>
        /// Point numbers of the last touched entity. IsLockedLineSet needs the first two to be
        /// nonzero, and LoadDesignPathsStep2Line matches a line by them.
        /// </summary>
        public uint[] LineSearchPoints;
        /// <summary>
        /// Running segment id passed by ref to CopyPath for each target path, so ids keep rising
        /// across paths.
        /// </summary>
        public int NextLineSegmentID = 90000;
        /// <summary>
        /// Target path indices already handed out by ChooseSelectionIndex in all-path mode.
        /// LastCentUsedForSelection is the centre at the last ClearSelections(PointD) call.
        /// </summary>
        protected SortedList<int, bool> SelectionsUsed = new SortedList<int, bool>();
        protected PointD LastCentUsedForSelection = new PointD();

        /// <summary>
        /// Circle and arc entities from the layer manager, loaded once by LoadCircles.
        /// CircleSearchEntityId is the entity a circle search picked, and CircleSearchId is the
        /// design path built from it.
        /// </summary>
        public List<Entity> CircleSearchCentrePoints = new List<Entity>();
        public long CircleSearchEntityId = -1;
        public long CircleSearchId = -1;

        /// <summary>
        /// Last touched entity and its touch count; null when nothing is touched.
        /// </summary>
        private CutTouchPosition lastTouchPos = null;

        /// <summary>
        /// Does no setup. SetCutEdges loads the cutter, and TrackerStart or LoadTargetPaths build
        /// the paths and Nav.
        /// </summary>
        public CutPathManager()
        {
        }
        /// <summary>
        /// Releases the paths and closes Nav through Clear(true).
        /// </summary>
        public void Dispose() {
            Clear(true);
        }
        /// <summary>
        /// Disposes every design and target path, empties the lists, and resets target, lock and
        /// longest-path state. Nav survives unless disposing is true, so ResetDisplay can rebuild
        /// paths while the navigation history stays.
        /// </summary>
        public void Clear(bool disposing) {
            foreach (DrawPath path in designPaths) {
                path.Dispose();
            }
            designPaths.Clear();
            foreach (CutPathBase path in targetPaths) {
                path.Dispose();
            }
            targetPaths.Clear();
            currentVisiblePath = null;
            currentTargetPath = null;
            toolEdges.Clear();
            TrackerEntities.Clear();
            PathLocked = false;
            longestPathLength = 0.000001;

            // Only on disposal is Nav closed through ExportNavData and dropped. Any later call
            // that uses Nav needs LoadTargetPaths first.
            if (disposing)
            {
                // export nav data
                ExportNavData();
                Nav = null;
            }
        }
        /// <summary>
        /// Drops only the target and its lock; the visible path, the lists and Nav stay.
        /// </summary>
        public void ResetTarget()
        {
            currentTargetPath = null;
            PathLocked = false;
        }

        /// <summary>
        /// Clears the paths but keeps Nav; returns true in every case.
        /// </summary>
        public bool ResetDisplay()
        {
            Clear(false);
            return true;
        }
        #region Crash and Guidebox Intersection

        /// <summary>
        /// Main per-move entry. It runs the worker to find offset positions and loads four segments
        /// around the chosen vertex. It then builds candidates with the normal or undercut loader
        /// and filters them by arc priority, slot ends, lock state, undercut pairs and distance. It
        /// returns cutPointPositionsByVertex. Nav, currentTargetPath and toolEdges must be set. The
        /// steps share adjustPointPositions and the result list, so their order matters.
        /// </summary>
        public SortedList<int, CutPosition> GetCorrectedIntersectionPoints(CutIndicatorBase ciData) {
            // On a lathe, the centre is kept for later guide box and tracker work.
            if (IsLathe) {
                lastCurrentCentre.Copy(ciData.CurrentCentre);
            }

            // Saved before the worker so SetCutterArcIntersect can size its skip point during this
            // pass.
            CurrentOffsetToPath = ciData.GetSmallestOffsetDistance();
            // Clears and refills cutPointPositionsByVertex, and sets CutterOffsetPointD and
            // VertexCurrent on the indicator.
            GetCorrectedIntersectionPointWorker(ciData);
            ciData.SetInsertVector(0, 0, 0, false, false, null);

            // On a lathe, the offset point and each kept position are snapped onto cutter edge
            // ends that line up with the display position on X or Y.
            if (IsLathe) {
                if (SetIntersectionPointForStraightEdges(ciData.CutterOffsetPointD, ciData))
                {
                    ciData.VertexCurrent = CurrentTargetPath.GetNearestVertex(ciData.CutterOffsetPointD, 0);
                }

                if (cutPointPositionsByVertex.Count > 0) {
                    foreach (int key in cutPointPositionsByVertex.Keys) {
                        CutPosition cpos = cutPointPositionsByVertex[key];
                        PointD newPos = cpos.GetPointD();
                        ciData.IsPositionOnExtents(newPos);
                        // A snapped copy replaces the stored point when it is no more than 0.005
                        // farther from the path, or when the offset is not on an edge. A stored
                        // distance of 1.000 accepts a snap at 1.004 but not one at 1.006.
                        if (SetIntersectionPointForStraightEdges(newPos, ciData)) {
                            double[] lengthDirect = new double[2];
                            lengthDirect[0] = CurrentTargetPath.GetDistanceFrom(cpos.GetPointD());
                            lengthDirect[1] = CurrentTargetPath.GetDistanceFrom(newPos);
                            if ((lengthDirect[0] + 0.005 > lengthDirect[1] || ciData.CurrentOffsetOnEdge == false)) {
                                ciData.IsPositionOnExtents(newPos);
                                cpos.SetPosition(newPos);
                            }
                        }
                    }
                }
            }

            // Refreshes which locked bearing applies before later tests read
            // GetLockedVertexBearing.
            UpdateLockedVertex(ciData.CutterOffsetPointD);

            // With no undercut and no lock, only positions within 0.005 of the smallest direct
            // distance are kept.
            if (UnderCutNow == false && !IsLockedVertexSet) {
                RemoveUnwantedSecondPositions();
            }

            // crashDistance gates candidates in the loaders. crashDist is the same value unless
            // the first kept position is point to point, in which case that position's own direct
            // distance is used for the later crash tests.
            double crashDistance = ciData.GetCrashToBeDetectedEarlyAdjustedDistance();
            double crashDist = crashDistance;
            if (cutPointPositionsByVertex.Count > 0 && cutPointPositionsByVertex.Values[0].IsPointToPoint)
            {
                crashDist = cutPointPositionsByVertex.Values[0].DistanceDirect;
            }
            // Range pair read by the getters: slot 0 is the crash distance and slot 1 is the step
            // window.
            double[] crashRanges = new double[2] { crashDist, ciData.StepDistanceWindow };

            adjustPointPositions = null;
            int[] verts = null;
            VectorPathSegment[] vertSegments = null;

            // Tracks the candidate nearest the path, for the edged-cutter filter below.
            double distanceFromCentre = CutPosition.HIGH_VALUE_OFFSET;
            PointD nearestVertex = new PointD();
            int count = 4;

            // A lock showing both bearings anchors the search on the locked vertex; otherwise the
            // indicator's current vertex is used.
            int vertex = IsLockedVertexSet && IsLockedVertexDoubleBearingVisible ? Nav.LockedVertex : ciData.VertexCurrent;

            // Loads four consecutive vertices and their segments in the travel direction. Under a
            // hard lock, segments that do not use the locked vertex on its bearing become null.
            LoadVertexPointsForTests(ref adjustPointPositions, ref verts, ref vertSegments, vertex, count, Nav.VertexTravelForward);

            // With a turn lock, the first kept position is dropped when its bearing does not match
            // the turn lock in either direction.
            if (ciData.IsTurnLockBearingSet && IsPosByVertEmpty() == false) {
                RemoveFinalPosition(ciData.TurnLockBearing);
            }

            // Undercut keeps only positions whose segment contains the current vertex and then
            // uses the undercut loader; otherwise the normal loader runs. Both loaders return
            // whether the cutter is inside an arc.
            if (UnderCutNow)
            {
                RemoveUnwantedSecondPositions(ciData.VertexCurrent);
                InsideArc = LoadBetterPathUnderCutPositions(adjustPointPositions, verts, vertSegments, count, ciData.CurrentCentre, crashDistance, crashRanges, ciData);
            }
            else {
                InsideArc = LoadBetterPathPositions(adjustPointPositions, verts, vertSegments, ciData.CurrentCentre, crashDistance, crashRanges);
            }

            // An active circle search counts as an arc nearby.
            ciData.LockArcNearby = CircleSearchEntityId != -1;

            // On a lathe, this drops positions that fail the crash tests or the turn lock, and may
            // settle on a single ortho segment.
            if (IsLathe) {
                RemoveBadPositionsAndSetOrtho(ciData);
            }

            if (InsideArc) {
                ciData.LockArcNearby = true;
                ciData.CurrentSegmentsOrtho = false;
                double arcCount = 9999;
                double lineCount = 9999;
                for (int ix = 0; ix < adjustPointPositions.Length; ix++) {
                    if (adjustPointPositions[ix] == null) {
                        continue;
                    }
                    if (adjustPointPositions[ix].IsArc) {
                        if (adjustPointPositions[ix].DistanceDirect < arcCount) {
                            arcCount = adjustPointPositions[ix].DistanceDirect;
                        }
                        // During an undercut pass the arc copies that flag; otherwise the
                        // candidate decides from its own segment.
                        if (UnderCutNow)
                        {
                            adjustPointPositions[ix].IsUnderCutSegment = UnderCutNow;
                        }
                        else {
                            adjustPointPositions[ix].SetSegmentIsUnderCut();
                        }
                    } else {
                        if (adjustPointPositions[ix].DistanceDirect < lineCount) {
                            lineCount = adjustPointPositions[ix].DistanceDirect;
                        }
                    }
                }
                if (arcCount < lineCount) {
                    // remove lines from adjustPointPositions
                    for (int ix = 0; ix < adjustPointPositions.Length; ix++) {
                        if (adjustPointPositions[ix] == null) {
                            continue;
                        }
                        if (adjustPointPositions[ix].IsArc) {
                            continue;
                        }
                        if (adjustPointPositions[ix].IsIntersectionSegment == false || adjustPointPositions[ix].DistanceDirect > ciData.DistanceForCrashToBeDetectedEarly) {
                            adjustPointPositions[ix].SetInvalid();
                        }
                    }
                }
            } else if (IsCutterCircular) {
                // cross circle offset from one segment to the next
                int cSeg = 0;
                // Circular cutter crossing from one segment to the next. Takes the first two valid
                // perpendicular candidates. The second must share the first one's point, lie on
                // the same line bearing within 0.05 degrees either way, and differ in distance by
                // no more than two steps.
                double[] dist = new double[2];
                double[] brgs = new double[2];
                PointD nextPoint = new PointD();
                int firstSegmentIndex = -1;
                for (int ix = 0; ix < adjustPointPositions.Length; ix++) {
                    if (adjustPointPositions[ix] == null) {
                        continue;
                    }
                    if (adjustPointPositions[ix].IsValid == false || adjustPointPositions[ix].IsSegmentPerpendicular == false) {
                        continue;
                    }
                    if (cSeg == 0) {
                        dist[0] = adjustPointPositions[ix].DistanceDirect;
                        brgs[0] = adjustPointPositions[ix].BearingTravel;
                        nextPoint.Copy(adjustPointPositions[ix].GetPointD());
                        firstSegmentIndex = ix;
                    } else if (cSeg == 1) {
                        dist[1] = adjustPointPositions[ix].DistanceDirect;
                        if (!nextPoint.IsEqual(adjustPointPositions[ix].GetPointD()) ||
                            SurveyMaths.issamebearingbothdirections(brgs[0], adjustPointPositions[ix].BearingTravel, 0.05) == false ||
                            Math.Abs(dist[1] - dist[0]) > ciData.StepDistance * 2) {
                            break;
                        }

                        // Measures the gap from the shared point to the segment's arc or line. The
                        // slot end locks only if a crash is approaching at twice that gap and the
                        // two bearings run opposite ways rather than the same way.
                        double dist1 = vertSegments[ix].GetNearestArcLinePointDistance(adjustPointPositions[ix].GetPointD());
                        if (!ciData.IsCrashApproaching(dist1 * 2) ||
                            SurveyMaths.issamebearing(brgs[0], adjustPointPositions[ix].BearingTravel, 0.05)) {
                            break;
                        }
                        // lock arc end and return
                        ciData.LockSlotEndNow = true;
                        // Moves the intersection flag to the second candidate with the measured
                        // distance and clears it on the first, so the slot end comes from the
                        // second segment.
                        adjustPointPositions[ix].IsIntersectionSegment = true;
                        adjustPointPositions[ix].DistanceDirect = dist1;
                        adjustPointPositions[firstSegmentIndex].IsIntersectionSegment = false;
                        break;
                    }
                    // Only valid perpendicular candidates are counted; reaching the second one
                    // always ends the loop.
                    cSeg++;
                }
            } else {
                // Edged cutter: each valid candidate is moved onto the nearest point of the
                // outline, measured against the path, and the nearest one is remembered. Under a
                // temporary lock, candidates on the locked bearing go straight into the result.
                for (int ix = 0; ix < adjustPointPositions.Length; ix++) {
                    if (adjustPointPositions[ix] == null) {
                        continue;
                    }
                    if (adjustPointPositions[ix].IsValid)
                    {
                        // An arc candidate that intersects or is perpendicular marks an arc as
                        // nearby.
                        if (adjustPointPositions[ix].IsArc && (adjustPointPositions[ix].IsIntersectionSegment || adjustPointPositions[ix].IsSegmentPerpendicular))
                        {
                            ciData.LockArcNearby = true;
                        }
                        CutPosition tempCut = adjustPointPositions[ix];
                        PointD edgeAdj = GetNearestPointOnCutter(tempCut.GetPointD(), ciData.CurrentCentre);
                        if (edgeAdj.Length(tempCut.GetPointD()) > 0.005) { // avoid compass point
                            tempCut.SetPosition(edgeAdj);
                        }

                        adjustPointPositions[ix].DistanceToPath = CurrentTargetPath.GetDistanceFrom(adjustPointPositions[ix].GetPointD());
                        if (adjustPointPositions[ix].DistanceToPath < distanceFromCentre)
                        {
                            distanceFromCentre = adjustPointPositions[ix].DistanceToPath;
                            nearestVertex.Copy(adjustPointPositions[ix].GetPointD());
                        }
                        if (IsLockedVertexTempSet && Nav.IsOnLockedBearing(adjustPointPositions[ix].BearingTravel))
                        {
                            UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                        }
                    }
                }

                bool repeat = false;
                // Removes one kept entry at a time and restarts the scan after each removal,
                // because the key collection cannot change inside foreach. With no lock, an entry
                // farther from the path than the nearest candidate is dropped when it lies beyond
                // the early crash distance from the path or from that candidate. A turn lock drops
                // entries more than 5 degrees off its bearing. RemoveAtVert refuses once no valid
                // candidate remains, which ends the loop.
                while (cutPointPositionsByVertex.Count > 0) { // remove ones in excess -- but control repeats to include crash distance from the mouse
                    repeat = false;
                    foreach (int key in cutPointPositionsByVertex.Keys)
                    {
                        CutPosition temp = cutPointPositionsByVertex[key];
                        if (IsLockedAnythingSet == false && IsLockedVertexTempSet == false)
                        {
                            temp.DistanceToPath = CurrentTargetPath.GetDistanceFrom(temp.GetPointD());
                            if (temp.DistanceToPath > distanceFromCentre)
                            {
                                if (temp.DistanceToPath > ciData.DistanceForCrashToBeDetectedEarly || nearestVertex.Length(temp.GetPointD()) > ciData.DistanceForCrashToBeDetectedEarly) {
                                    repeat = RemoveAtVert(key);
                                    break;
                                }
                            }
                            if (ciData.IsTurnLockBearingSet && !SurveyMaths.issamebearingbothdirections(ciData.TurnLockBearing, temp.BearingTravel, 5)) {
                                repeat = RemoveAtVert(key);
                                break;
                            }
                        }
                    }
                    if (!repeat) break; // done
                }
            }

            // Clears entries marked invalid before the merge.
            PurgeCutPointPositionsByVertex();

            // Unless the lock is hard, each valid candidate is merged into the result.
            if (IsLockedVertexSetHard == false)
            {
                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] == null)
                    {
                        continue;
                    }
                    if (adjustPointPositions[ix].IsValid == false) {
                        continue;
                    }

                    // verify for locked botton on line at move start
                    if (IsLockedVertexSetSoft && IsOnLockedBearingAny(adjustPointPositions[ix])) {
                        // Soft lock: a candidate on a locked bearing is taken when nothing is kept
                        // yet or when it is approaching at crashDist.
                        if (cutPointPositionsByVertex.Count == 0 || adjustPointPositions[ix].IsCrashApproaching(crashDist)) {
                            UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                            continue;
                        }
                    }

                    if (adjustPointPositions[ix].IsValid) {
                        // Gives Nav the cutter, candidate and offset points that
                        // IsCutterLinePerpIntersectionPoint tests next.
                        Nav.SetIntersectionPoints(ciData.CurrentCentre, adjustPointPositions[ix].GetPointD(), ciData.CutterOffsetPointD);

                        // Covers a straight candidate that is not intersecting and is not crossed
                        // by the cutter's sweep. With no turn lock, no circular cutter and no
                        // double-bearing lock, it is added only to an empty result and dropped
                        // otherwise.
                        if (adjustPointPositions[ix].IsArc == false && adjustPointPositions[ix].IsIntersectionSegment == false &&
                            IsCutterLinePerpIntersectionPoint(vertSegments[ix], crashDist) == false) {
                            if (ciData.IsTurnLockBearingSet == false && IsCutterCircular == false && IsLockedVertexDoubleBearingVisible == false) {
                                if (cutPointPositionsByVertex.Count == 0) {
                                    UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                                } else {
                                    adjustPointPositions[ix].SetInvalid();
                                }
                            }
                        } else {
                            // When a position is already kept, a candidate equal to the first
                            // entry replaces it if the candidate is intersecting or an arc. Any
                            // other candidate survives only if a crash is approaching.
                            if (cutPointPositionsByVertex.Count > 0) {
                                if (cutPointPositionsByVertex.Values[0].IsEqual(adjustPointPositions[ix])) {
                                    if (adjustPointPositions[ix].IsIntersectionSegment || adjustPointPositions[ix].IsArc)
                                    {
                                        cutPointPositionsByVertex.RemoveAt(0);
                                        UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                                    }
                                } else {

                                    if (adjustPointPositions[ix].IsCrashApproaching(crashDist) == false) {
                                        adjustPointPositions[ix].SetInvalid();
                                    }
                                }
                            }
                        }
                        // Arc candidates that are not intersecting are dropped when the cutter is
                        // outside an arc. Under a soft lock, arc candidates request a redraw of
                        // the lock. So do intersecting straight candidates more than 10 degrees
                        // off the locked bearing, when the cutter sweep crosses them.
                        if (adjustPointPositions[ix].IsValid) {
                            if (adjustPointPositions[ix].IsArc) {
                                if (IsLockedVertexSetSoft) {
                                    ciData.RedrawNowLockedVertex = true;
                                }
                                if (adjustPointPositions[ix].IsIntersectionSegment == false && InsideArc == false) {
                                    adjustPointPositions[ix].SetInvalid();
                                }
                            } else if (adjustPointPositions[ix].IsIntersectionSegment && IsLockedVertexSetSoft &&  IsOnLockedBearing(adjustPointPositions[ix].BearingTravel, 10) == false) {
                                if (IsCutterLinePerpIntersectionPoint(vertSegments[ix], crashDist)) {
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

            // Edged cutter: when two undercut candidates exist and one lies on the current vertex,
            // the pair is resolved in one of three ways. The turn lock bearing picks one, a
            // duplicate entry is removed, or the position is placed between the cuts or at one of
            // them.
            if (!IsCutterCircular) {
                SortedList<int, bool> undercutKeys = GetDoubleUnderCutKeys(ciData.VertexCurrent);
                if (undercutKeys.Count > 1  && cutPointPositionsByVertex.Count > 0) {
                    if (ciData.IsTurnLockBearingSet == false || SurveyMaths.issamebearingbothdirections(ciData.TurnLockBearing, cutPointPositionsByVertex.Values[0].BearingTravel, 0.005) == false) {
                        if (ciData.IsTurnLockBearingSet) {
                            SetDoubleUnderCutPosition(undercutKeys, ciData.TurnLockBearing);
                        } else {
                            if (cutPointPositionsByVertex.Count > 1) {
                                RemoveDoubleUnderCutPosition(undercutKeys);
                            }
                            if (!ciData.CurrentSegmentsOrtho) {
                                SetBestUnderCutFinal(undercutKeys, ciData);
                            }
                        }
                    }
                }

                // Counts the entries kept on the edge. An entry that, once snapped, lies farther
                // from the path than the nearest candidate and beyond three crash distances is
                // invalidated and not counted.
                int count2 = 0;
                if (ciData.CurrentOffsetOnEdge) {
                    foreach (int key in cutPointPositionsByVertex.Keys) {
                        CutPosition c = cutPointPositionsByVertex[key];
                        if (!IsLockedVertexTempOrNormalSet) {
                            PointD edgeAdj = GetNearestPointOnCutter(c.GetPointD(), ciData.CurrentCentre);
                            if (edgeAdj.Length(c.GetPointD()) > 0.005) { // avoid compass point
                                c.SetPosition(edgeAdj);
                            }
                            c.DistanceToPath = CurrentTargetPath.GetDistanceFrom(c.GetPointD());
                            double distanceAllowance = crashRanges[0] * 3;
                            if (c.DistanceToPath > distanceFromCentre && c.DistanceToPath > distanceAllowance)
                            {
                                c.SetInvalid();
                                count2--;
                            }
                        }
                        count2++;
                    }
                }
                // With a double-bearing lock and more than one survivor, only the nearest entry
                // stays.
                if (count2 > 1 && IsLockedVertexDoubleBearingVisible) {
                    ciData.CurrentOffsetOnEdge = true;
                    VetCutPointPositionsByVertex();
                }
            }

            // Purges invalid entries and maps each survivor's distance, in thousandths, to its
            // index in Values.
            SortedList<int, int> RemoveOrtho = PurgeCutPointPositionsByVertex();
            // An empty result falls back to offering every non-null candidate again, whatever its
            // valid flag.
            if (cutPointPositionsByVertex.Count == 0) {
                for (int ix = 0; ix < adjustPointPositions.Length; ix++) {
                    if (adjustPointPositions[ix] != null) {
                         UpdateOrAddToBestPositions(adjustPointPositions[ix], ciData);
                    }
                }
            } else if (IsCutterCircular)
            {
                // A circular cutter keeps at most two entries. Walking down from the largest
                // distance, non-intersecting entries are invalidated until two remain; the
                // smallest key is never visited.
                if (RemoveOrtho.Count > 2) {
                    int remaining = RemoveOrtho.Count;
                    for (int ix = RemoveOrtho.Keys.Count - 1; remaining > 2 && ix > 0; ix--) {
                        int key = RemoveOrtho.Keys[ix];
                        CutPosition cPos = cutPointPositionsByVertex.Values[RemoveOrtho[key]];
                        if (cPos.IsIntersectionSegment == false) {
                            cPos.SetInvalid();
                            remaining--;
                        }
                    }
                    RemoveOrtho = PurgeCutPointPositionsByVertex();
                }
                // Of the final two, the nearer loses its intersection flag when the farther has
                // none. The farther is invalidated when neither intersects nor undercuts, and that
                // entry stays in the returned list marked invalid.
                if (RemoveOrtho.Count == 2) {
                    int key1 = RemoveOrtho.Keys[0];
                    int key2 = RemoveOrtho.Keys[1];
                    CutPosition cPos1 = cutPointPositionsByVertex.Values[RemoveOrtho[key1]];
                    CutPosition cPos2 = cutPointPositionsByVertex.Values[RemoveOrtho[key2]];
                    if (cPos1.IsIntersectionSegment && cPos2.IsIntersectionSegment == false) {
                        cPos1.IsIntersectionSegment = false;
                    }
                    if (cPos1.IsIntersectionSegment == false && cPos2.IsIntersectionSegment == false && cPos2.IsUnderCutSegment == false && cPos1.IsUnderCutSegment == false) {
                        cPos2.SetInvalid();
                    }
                }
            }

            ciData.SetInsertVector(5, 0, 0, false, false, null);
            return cutPointPositionsByVertex;
        }

        #region adjust position worker methods

        /// <summary>
        /// Removes invalid entries by index, stepping back after each removal so the shifted next
        /// entry is still checked. Survivors are keyed by absolute direct distance in thousandths,
        /// bumped by one until unique: 0.2504 and 0.2509 both give 250, so the second becomes 251.
        /// The returned list therefore orders survivors by distance and holds their indices in
        /// Values.
        /// </summary>
        private SortedList<int, int> PurgeCutPointPositionsByVertex() {
            SortedList<int, int> RemoveOrtho = new SortedList<int, int>();
            for (int ix = 0; ix < cutPointPositionsByVertex.Values.Count; ix++) {
                if (cutPointPositionsByVertex.Values[ix].IsValid == false) {
                    cutPointPositionsByVertex.RemoveAt(ix);
                    ix--;
                } else {
                    int dist1 = (int)(Math.Abs(cutPointPositionsByVertex.Values[ix].DistanceDirect) * 1000);
                    while (RemoveOrtho.ContainsKey(dist1)) {
                        dist1++;
                    }
                    RemoveOrtho.Add(dist1, ix);
                }
            }
            return RemoveOrtho;
        }
        /// <summary>
        /// Keeps only the entry with the smallest direct distance. A tie keeps the lowest vertex
        /// key, because a later entry must be strictly smaller. If no entry is below
        /// HIGH_VALUE_OFFSET, nothing is invalidated.
        /// </summary>
        private void VetCutPointPositionsByVertex() {
            // remove positions with same vertex
            int valid = -1;
            double valid2 = CutPosition.HIGH_VALUE_OFFSET;
            foreach (int key in cutPointPositionsByVertex.Keys) {
                CutPosition c = cutPointPositionsByVertex[key];
                if (c.DistanceDirect < valid2) {
                    valid = key;
                    valid2 = c.DistanceDirect;
                }
            }
            if (valid > -1) {
                foreach (int key in cutPointPositionsByVertex.Keys) {
                    if (key != valid) {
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
        /// Invalidates the candidate first, so RemoveAtVert counts the valid candidates without it.
        /// </summary>
        private bool RemoveAdjustPositionAndVertexPosition(int ix)
        {
            adjustPointPositions[ix].SetInvalid();
            return RemoveAtVert(adjustPointPositions[ix].Vertex);
        }
        /// <summary>
        /// Removes the vertex's entry unless force is false and no valid candidate remains, so the
        /// result is not emptied without a replacement. Returns whether it removed anything.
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
        /// Counts the non-null, valid candidates of the current pass.
        /// </summary>
        private int CountOfValidAdjustPointPositions
        {
            get
            {
                int valid = 0;
                for (int ix = 0; ix < adjustPointPositions.Length; ix++)
                {
                    if (adjustPointPositions[ix] != null && adjustPointPositions[ix].IsValid)
                    {
                        valid++;
                    }
                }
                return valid;
            }
        }
        /// <summary>
        /// Invalidates every valid candidate that is not intersecting.
        /// </summary>
        private void RemoveAllPositions()
        {
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] == null)
                {
                    continue;
                }
                if (adjustPointPositions[ix].IsValid == false)
                {
                    continue;
                }
                if (adjustPointPositions[ix].IsIntersectionSegment == false)
                {
                    adjustPointPositions[ix].SetInvalid();
                }
            }
        }
        /// <summary>
        /// Returns candidate array indices, not vertices, of the valid undercut candidates. The
        /// list is empty unless one of them sits on the current vertex.
        /// </summary>
        private SortedList<int, bool> GetDoubleUnderCutKeys(int currentVert)
        {
            SortedList<int, bool> ret = new SortedList<int, bool>();
            bool onCurrent = false;
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] == null)
                {
                    continue;
                }
                if (adjustPointPositions[ix].IsValid == false)
                {
                    continue;
                }
                if (adjustPointPositions[ix].IsUnderCutSegment)
                {
                    if (adjustPointPositions[ix].Vertex == currentVert)
                    {
                        onCurrent = true;
                    }
                    if (ret.ContainsKey(ix) == false)
                    {
                        ret.Add(ix, true);
                    }
                }
            }
            if (onCurrent == false)
            {
                ret.Clear();
            }
            return ret;
        }
        /// <summary>
        /// Needs at least two keys. When both undercut candidates' vertices are kept as undercuts,
        /// the second vertex's entry is dropped.
        /// </summary>
        private void RemoveDoubleUnderCutPosition(SortedList<int, bool> keys)
        {
            int key1 = adjustPointPositions[keys.Keys[0]].Vertex;
            int key2 = adjustPointPositions[keys.Keys[1]].Vertex;
            if (cutPointPositionsByVertex.ContainsKey(key1) && cutPointPositionsByVertex[key1].IsUnderCutSegment && 
                cutPointPositionsByVertex.ContainsKey(key2) && cutPointPositionsByVertex[key2].IsUnderCutSegment)
            {
                cutPointPositionsByVertex.Remove(key2);
            }
        }
        /// <summary>
        /// The caller checks the list is not empty. The first entry is dropped when its bearing
        /// differs from bestBearing by more than 0.005 degrees in both directions.
        /// </summary>
        private void RemoveFinalPosition(float bestBearing) {
            if (!SurveyMaths.issamebearingbothdirections(bestBearing, cutPointPositionsByVertex.Values[0].BearingTravel, 0.005)) {
                cutPointPositionsByVertex.RemoveAt(0);
            }
        }
        /// <summary>
        /// Lathe filter over the candidates, in this order. Undercuts must be approaching, and
        /// every candidate must pass the far crash test. Non-intersecting candidates feed a crash
        /// test with the gap from the display position to the cutter rim, then the turn lock
        /// decides. Without a turn lock, candidates are snapped to aligned edge ends and dropped if
        /// the rim gap exceeds the early crash distance.
        /// </summary>
        private void RemoveBadPositionsAndSetOrtho(CutIndicatorBase ciData)
        {
            // Reset on each call; set true below only when an ortho match replaces the result.
            ciData.CurrentSegmentsOrtho = false;
            List<float> brgs = new List<float>();
            int valid = 0;
            int valid2 = 0;
            // The travel bearing joins the list, so the ortho test also needs the cutter itself to
            // move at 0, 90, 180 or 270.
            brgs.Add(ciData.LastTravelBearing);
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] == null)
                {
                    continue;
                }
                if (adjustPointPositions[ix].IsValid == false)
                {
                    continue;
                }
                // undercut must intersect current
                if (adjustPointPositions[ix].IsUnderCutSegment && !ciData.IsCrashApproaching(adjustPointPositions[ix].DistanceDirect))
                {
                    adjustPointPositions[ix].SetInvalid();
                    continue;
                }
                if (ciData.IsCrashApproachingFar(adjustPointPositions[ix].DistanceDirect) == false)
                {
                    adjustPointPositions[ix].SetInvalid();
                    continue;
                }

                // Distance from the display position to the candidate, minus the cutter radius,
                // approximates the gap from the rim.
                if (adjustPointPositions[ix].IsIntersectionSegment == false && adjustPointPositions[ix].IsUnderCutSegment == false) {
                    double tempDist = ciData.CurrentDisplayPosition.Length(adjustPointPositions[ix].GetPointD());
                    tempDist -= GetDiameter() / 2;
                    ciData.IsCrashApproaching(tempDist);
                }
                ciData.SetInsertVectorUnderCut(1, adjustPointPositions[ix]);
                if (ciData.IsCrashApproaching(adjustPointPositions[ix].DistanceDirect))
                {
                    ciData.SetInsertVector(1, adjustPointPositions[ix]);
                }
                SurveyMaths.issamebearingbothdirections(brgs[0], adjustPointPositions[ix].BearingTravel, 0.005);
                brgs.Add(adjustPointPositions[ix].BearingTravel);
                // Off the turn lock bearing, plain lines are dropped but undercuts and arcs
                // survive. On the bearing, a candidate that is neither intersecting, undercut nor
                // an arc is dropped and the turn lock is cleared.
                if (ciData.IsTurnLockBearingSet && !SurveyMaths.issamebearingbothdirections(ciData.TurnLockBearing, adjustPointPositions[ix].BearingTravel, 0.005))
                {
                    if (adjustPointPositions[ix].IsUnderCutSegment == false && adjustPointPositions[ix].IsArc == false) {
                        adjustPointPositions[ix].SetInvalid();
                    }
                }
                else if (ciData.IsTurnLockBearingSet && SurveyMaths.issamebearingbothdirections(ciData.TurnLockBearing, adjustPointPositions[ix].BearingTravel, 0.005)) {
                    if (adjustPointPositions[ix].IsIntersectionSegment == false && adjustPointPositions[ix].IsUnderCutSegment == false && adjustPointPositions[ix].IsArc == false) {
                        adjustPointPositions[ix].SetInvalid();
                        ciData.ClearLockedBearing();
                    }
                }
                else
                {
                    // ensure we can match the compass intersection points to 4 edges
                    PointD position = adjustPointPositions[ix].GetPointD();
                    // Snaps in place, then checks the rim gap. With radius 2, a candidate 5 from
                    // the display position gives a gap of 3 and is dropped if the early crash
                    // distance is below 3.
                    SetIntersectionPointForStraightEdges(position, ciData);
                    adjustPointPositions[ix].SetPosition(position);
                    double dist1 = ciData.CurrentDisplayPosition.Length(adjustPointPositions[ix].GetPointD()) - GetDiameter() / 2;
                    if (dist1 > ciData.DistanceForCrashToBeDetectedEarly) {
                        adjustPointPositions[ix].SetInvalid();
                        continue;
                    }
                }
                // With a turn lock, the first valid candidate seeds an empty result.
                if (ciData.IsTurnLockBearingSet && adjustPointPositions[ix].IsValid && IsPosByVertEmpty()) {
                    cutPointPositionsByVertex.Add(adjustPointPositions[ix].Vertex, adjustPointPositions[ix]);
                }
                if (adjustPointPositions[ix].IsValid) {
                    valid++;
                    if (adjustPointPositions[ix].IsIntersectionSegment) {
                        valid2++;
                    }
                }
            }
            // When exactly one candidate is valid and it is intersecting, it loses that flag if
            // its vertex is already kept.
            if (valid == valid2 && valid2 == 1) {
                for (int ix = 0; ix < adjustPointPositions.Length; ix++) {
                    if (adjustPointPositions[ix] == null) {
                        continue;
                    }
                    if (adjustPointPositions[ix].IsValid) {
                        bool found = false;

                        if (cutPointPositionsByVertex.Count > 0) {
                            for (int ix2 = 0; ix2 < cutPointPositionsByVertex.Values.Count; ix2++) {
                                if (cutPointPositionsByVertex.Values[ix2] == null) {
                                    continue;
                                }
                                if (cutPointPositionsByVertex.Values[ix2].IsValid == false) {
                                    continue;
                                }
                                if (cutPointPositionsByVertex.Values[ix2].Vertex == adjustPointPositions[ix].Vertex)
                                {
                                    found = true;
                                }
                            }
                        }

                        if (found) {
                            adjustPointPositions[ix].IsIntersectionSegment = false;
                        } 
                    }
                }
            }

            // Bearings were collected before the turn lock test, so candidates dropped there still
            // count.
            bool allOrtho = true;
            foreach (float brg in brgs) {
                if (SurveyMaths.IsBearingOrtho(brg) == false) {
                    allOrtho = false;
                    break;  // must all be ortho to use cuts 90/180/270
                }
            }
            // When all bearings are ortho, the candidate matching the insert manager's best
            // bearing becomes the only entry and the method ends.
            if (allOrtho) {
                float bestBearing = ciData.BestBearingFromInsertManager;
                for (int ix = 0; ix < adjustPointPositions.Length; ix++) {
                    if (adjustPointPositions[ix] == null) {
                        continue;
                    }
                    if (adjustPointPositions[ix].IsValid) {
                        if (SurveyMaths.issamebearingbothdirections(bestBearing, adjustPointPositions[ix].BearingTravel, 0.005)) {
                            cutPointPositionsByVertex.Clear();
                            cutPointPositionsByVertex.Add(adjustPointPositions[ix].Vertex, adjustPointPositions[ix]);
                            ciData.CurrentSegmentsOrtho = true;
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Chooses one point from the two undercut cuts according to which side of the path each
        /// lies on. Signed perpendicular distances are used, and anything above -0.0005 counts as
        /// the positive side. Cuts on the same side give their midpoint; otherwise the cut on the
        /// other side from the centre wins, so centre +, cut0 -, cut1 + picks cut0. The first entry
        /// moves only if the point lies within the indicator's extents.
        /// </summary>
        private void SetBestUnderCutFinal(SortedList<int, bool> keys, CutIndicatorBase ciData)
        {
            PointD from = ciData.CurrentCentre;
            PointD[] cuts = GetDoubleUnderCutPoints(keys);
            double[] dist = new double[3];
            dist[0] = CurrentTargetPath.GetPerpIntersectionDistance(from);
            dist[1] = CurrentTargetPath.GetPerpIntersectionDistance(cuts[0]);
            dist[2] = CurrentTargetPath.GetPerpIntersectionDistance(cuts[1]);
            bool pos = dist[0] > -0.0005;
            bool pos1 = dist[1] > -0.0005;
            bool pos2 = dist[2] > -0.0005;
            PointD newPos = new PointD();
            if (pos1 == pos2) {
                newPos.Copy(cuts[0].MidPoint(cuts[1]));
            } else if (pos != pos1) {
                newPos.Copy(cuts[0]);
            } else {
                newPos.Copy(cuts[1]);
            }
            if (ciData.IsPositionOnExtents(newPos))
            {
                cutPointPositionsByVertex.Values[0].SetPosition(newPos);
            }
        }
        /// <summary>
        /// Replaces the result with whichever undercut candidate matches bestBearing within 0.005
        /// degrees, checking the first key first. With no match, the result is left as it is.
        /// </summary>
        private void SetDoubleUnderCutPosition(SortedList<int, bool> keys, float bestBearing)
        {
            float bearing1 = adjustPointPositions[keys.Keys[0]].BearingTravel;
            float bearing2 = adjustPointPositions[keys.Keys[1]].BearingTravel;
            if (SurveyMaths.issamebearingbothdirections((double)bestBearing, (double)bearing1, 0.005))
            {
                cutPointPositionsByVertex.Clear();
                cutPointPositionsByVertex.Add(adjustPointPositions[keys.Keys[0]].Vertex, adjustPointPositions[keys.Keys[0]]);
            }
            else if (SurveyMaths.issamebearingbothdirections((double)bestBearing, (double)bearing2, 0.005))
            {
                cutPointPositionsByVertex.Clear();
                cutPointPositionsByVertex.Add(adjustPointPositions[keys.Keys[1]].Vertex, adjustPointPositions[keys.Keys[1]]);
            }
        }
        /// <summary>
        /// Removes undercut candidates on other vertices from both the candidates and the result,
        /// making removals only while the result is not empty.
        /// </summary>
        private void RemoveDoubleUnderCutPosition(int vert)
        {
            for (int ix = 0; ix < adjustPointPositions.Length; ix++)
            {
                if (adjustPointPositions[ix] == null)
                {
                    continue;
                }
                if (adjustPointPositions[ix].IsValid == false)
                {
                    continue;
                }
                if (adjustPointPositions[ix].IsUnderCutSegment && adjustPointPositions[ix].Vertex != vert)
                {
                    if (IsPosByVertEmpty() == false)
                    {
                        RemoveAdjustPositionAndVertexPosition(ix);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the points of the first two keyed candidates; the keys must hold at least two.
        /// </summary>
        private PointD[] GetDoubleUnderCutPoints(SortedList<int, bool> keys)
        {
            PointD[] ret = new PointD[2];
            ret[0] = adjustPointPositions[keys.Keys[0]].GetPointD();
            ret[1] = adjustPointPositions[keys.Keys[1]].GetPointD();
            return ret;
        }
        #endregion
        /// <summary>
        /// active corrector method : locates single point for normal offset target, multiple points for undercut
        /// </summary>
        /// <param name="ciData"></param>
        private void GetCorrectedIntersectionPointWorker(CutIndicatorBase ciData)
        {
            // Finds the offset position for the current cutter centre. Line edges give the
            // perpendicular offset and the line-end distance to the path, and a zero offset means
            // the edge meets the path and is recorded as cuts. Arc edges test the nearest vertex
            // and then the perpendicular. Accepted offsets land in both result lists through
            // AcceptOffsetDistance and SaveLastOffsetAndPosition. Undercuts are then completed
            // from two cuts, and GetBestOffsetPosition picks the point written to
            // CutterOffsetPointD.
            UnderCutNow = false;
            cutPointPositions.Clear();
            cutPointPositionsByVertex.Clear();
            // Until a best position is found, the offset point is the centre itself, and the early
            // return below leaves it so.
            ciData.CutterOffsetPointD = ciData.CurrentCentre;
            // Declared outside the edge loop, so once any edge touches a corner, the line-end
            // search stays on for the later edges.
            bool isOnExtentsCorner = false;
            int preferredVertex = -1;

            if (IsReadyToTrackPosition == false || cutterType == CutterTypes.Unknown)
            {
                return;
            }

            toolPosMng.Clear(ciData.CurrentCentre, Nav.StepWindowDouble * 2);
            PointD currentCentre = new PointD(ciData.CurrentCentre);
            PointD detectPosition = new PointD();

            lastOffsetDistance = 99999;
            ciData.CurrentOffsetOnEdge = true;
            // Uses the vertex from the previous pass to give Nav its target point and, for
            // outlines with arcs, the extent corners.
            SetCompassIntersectionPointsAndExtentsPoints(ciData.CurrentCentre, currentTargetPath.GetVertex(ciData.VertexCurrent));

            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsCircle)
                {
                    continue;
                }
                // reset crash distances on each symbol itteration
                PointD[] p = null;
                // Reset for each edge, so results from one edge never leak into the next.
                double bearingTravel = 9999;
                double[] perpInt = new double[4]; // nearest perpendicular point [0],[1] and nearest line end point [2],[3]
                double crashOffset = 99999;
                double crashDistance = 99999;
                int crashVertex1 = -1;
                int crashVertex2 = -1;
                chosenOffsetIsPerpendicular = true;

                // Edge ends placed at the current centre, and the bearing between them, which is
                // used for lock matching.
                p = new PointD[2] { symbolEdge.GetPointFrom(currentCentre), symbolEdge.GetPointTo(currentCentre) };
                bearingTravel = p[0].BearingFrom(p[1]);

                // get offset to vertex straight line and arcs
                Nav.TargetMidpointOffsetDistance = 0;
                // Edges within 10 degrees of a locked bearing, in either direction, are marked
                // parallel to the lock for the path search.
                if (symbolEdge.IsLine) {
                    if (IsLockedVertexSet && IsOnLockedBearingAny(bearingTravel, 10)) {
                        Nav.ParallelToLockedVertex = true;
                    } else {
                        Nav.ParallelToLockedVertex = false;
                    }
                    // Perpendicular search over the path lines. It returns the vertex and fills in
                    // the offset and foot point; an offset of zero marks a corner contact.
                    crashVertex1 = currentTargetPath.GetNearestVertexLinesOnly(p, IsLockedVertexTempOrNormalSet, Nav, ref crashOffset, ref perpInt[0], ref perpInt[1]);
                    if (SurveyMaths.iszero(crashOffset)) {
                        isOnExtentsCorner = true;
                    }
                }

                // SetDistanceAway locked and find line positions
                bool lineFinderNotReqd = (IsLockedVertexSetHard || IsLockedVertexTempOrNormalSet) && !isOnExtentsCorner;
                // The line-end search runs unless a lock is set and no corner contact has been
                // seen.
                if (symbolEdge.IsLine && lineFinderNotReqd == false) {
                    crashVertex2 = currentTargetPath.GetNearestVertexByLineEnds(p, IsLockedVertexTempOrNormalSet, Nav, ref crashDistance, ref perpInt[2], ref perpInt[3]);
                }

                // if on extent corner : don't check 2nd point -- return with smallest offset
                if (SurveyMaths.iszero(crashOffset) && crashVertex1 != -1) {
                    // Corner contact. The first contact sets cut 0 and, for a line edge, also
                    // looks for where the edge crosses the path to set cut 1. A second contact
                    // fills cut 1, and later nonzero contacts replace cut 1 when they differ from
                    // it.
                    if (toolPosMng.NoCuts) {
                        // 1first post cut[0]
                        toolPosMng.SetFirstCut(perpInt[0], perpInt[1]);
                        if (symbolEdge.IsLine) {
                            // 1st extent to 2nd extent cut[1]
                            crashVertex1 = currentTargetPath.Intersects(p, ref perpInt[0], ref perpInt[1], true);
                            if (crashVertex1 != -1) {
                                toolPosMng.SetSecondCut(perpInt[0], perpInt[1]);
                            }
                        }
                    } else if (toolPosMng.Cuts == 1) {
                        // 2nd post cut[1]
                        toolPosMng.SetSecondCut(perpInt[0], perpInt[1]);
                    } else {
                        // anticlockwise pass through?
                        if (SurveyMaths.iszero(perpInt[0]) == false || SurveyMaths.iszero(perpInt[1]) == false)
                        {
                            if (toolPosMng.IsSameCut(1, perpInt[0], perpInt[1]) == false) {
                                toolPosMng.SetSecondCut(perpInt[0], perpInt[1]);
                            }
                        }
                    }
                    // Two cuts are enough, so the edge loop stops.
                    if (crashVertex1 != -1) {
                        ciData.VertexCurrent = crashVertex1;
                    }
                    if (toolPosMng.Cuts >= 2) {
                        break;
                    }
                } else {
                    // choose offset and save from these
                    if (crashVertex1 != -1 || crashVertex2 != -1) {
                        // Each candidate distance includes SecondOffset; a vertex of -1 fails
                        // IsDistanceValid.
                        double []dist = new double[2] { crashOffset + SecondOffset, crashDistance + SecondOffset };

                        // The perpendicular result is tried first and, when accepted, its vertex
                        // becomes current.
                        if (toolPosMng.IsDistanceValid(crashVertex1, dist[0])) {
                            chosenOffsetIsPerpendicular = true;
                            if (AcceptOffsetDistance(perpInt[0], perpInt[1], 1, false, crashVertex1, false, toolPosMng.DistanceAway))
                            {
                                ciData.VertexCurrent = SaveLastOffsetAndPosition(perpInt[0], perpInt[1], crashVertex1);
                            }
                        }

                        // The line-end result is tried only when its distance differs from the
                        // perpendicular one and no lock skips the line finder.
                        if (!SurveyMaths.isequal(dist[0], dist[1]) && !lineFinderNotReqd) {
                            chosenOffsetIsPerpendicular = false;
                            if (toolPosMng.IsDistanceValid(crashVertex2, dist[1]) && AcceptOffsetDistance(perpInt[2], perpInt[3], 2, false, crashVertex2, true, 0)) {
                                ciData.VertexCurrent = SaveLastOffsetAndPosition(perpInt[2], perpInt[3], crashVertex2);
                            }
                        }
                    }

                    // set the third point if easy to find
                    if (toolPosMng.UnderCutNow == false) {
                        // Marks an undercut when the whole edge already crosses the path.
                        if (currentTargetPath.Intersects(symbolEdge.GetPoints(currentCentre), IsLockedVertexTempOrNormalSet, Nav)) {
                            toolPosMng.SetUnderCut(true);
                        }
                    }

                    if (symbolEdge.IsArc) {
                        // t1 and t2 receive the perpendicular foot coordinates, t3 the
                        // perpendicular distance and t4 the vertex distance; 999999 marks none
                        // found.
                        double t1 = 0, t2 = 0, t3 = 999999, t4 = 999999;
                        double perpOffset = 0;
                        PointD arcCentre = symbolEdge.GetPointCentre(currentCentre);
                        // find arc intersections
                        var arc = new PathIntersection(999999, arcCentre.X, arcCentre.Y, symbolEdge.GetRadius());
                        // Finds the perpendicular from the arc centre to the path. A signed best
                        // distance below -0.001 means the arc is already past the path.
                        crashVertex1 = currentTargetPath.GetPerpIntersectionPoint(arcCentre, lineFinderNotReqd, Nav, ref t3, ref t1, ref t2, ref perpOffset, arc);
                        bool underCut = arc.BestDistanceSigned < -0.001;
                        // Without a lock, t4 becomes the gap from the arc rim to the nearest
                        // vertex: a vertex 3.0 from the centre with radius 1.25 gives 1.75.
                        if (!IsLockedVertexTempOrNormalSet && !Nav.IsLockedVertexHard) {
                            crashVertex2 = currentTargetPath.GetNearestVertex(arcCentre, 0, ref t4);
                            t4 -= symbolEdge.GetRadius();
                        }
                        // A perpendicular strictly closer than both the current best and the
                        // vertex discards the vertex result.
                        if (crashVertex2 != -1 && crashVertex1 != -1) {
                            if (SurveyMaths.islessthanandnotequal(t3, toolPosMng.DistanceAway) && SurveyMaths.islessthanandnotequal(t3, t4)) {
                                crashVertex2 = -1;
                            }
                        }
                        // first try choosing vertex (not offset)
                        if (toolPosMng.IsDistanceValid(crashVertex2, t4, false))
                        {
                            // The vertex is tried first. The point on the tool arc facing the
                            // vertex is accepted only if it lies within the arc's sweep; accepting
                            // it locks the vertex and makes t4 the new best distance.
                            double vertDistance = t4;
                            PointD pt = currentTargetPath.GetVertex(crashVertex2);
                            PointD sympt = new PointD();
                            sympt.Traverse(arcCentre, SurveyMaths.bearing(pt.X, pt.Y, arcCentre.X, arcCentre.Y), symbolEdge.GetRadius());
                            chosenOffsetIsPerpendicular = false;
                            if (symbolEdge.IsPointOnArc(sympt, currentCentre) && AcceptOffsetDistance(sympt, 3, false, crashVertex2, false, t4)) {
                                ciData.VertexCurrent = SaveLastOffsetPositionAndLockVertex(sympt, crashVertex2);
                                toolPosMng.DistanceAway = t4;
                                t4 = SurveyMaths.bearing(pt.X, pt.Y, arcCentre.X, arcCentre.Y);
                            }
                            toolPosMng.SetUnderCut(vertDistance);
                        }
                        // then use the offset and override setting from above
                        if (toolPosMng.IsDistanceValid(crashVertex1, t3, false)) {
                            // The perpendicular foot then overrides. The arc point facing the foot
                            // is tried the same way, and the undercut amount is signed negative
                            // when the arc is past the path.
                            double t5 = SurveyMaths.bearing(t1, t2, arcCentre.X, arcCentre.Y);
                            PointD sympt = new PointD();
                            sympt.Traverse(arcCentre, t5, symbolEdge.GetRadius());
                            chosenOffsetIsPerpendicular = true;
                            if (symbolEdge.IsPointOnArc(sympt, currentCentre) && AcceptOffsetDistance(sympt, 3, false, crashVertex1, false, t3)) {
                                ciData.VertexCurrent = SaveLastOffsetPositionAndLockVertex(sympt, crashVertex1);
                                toolPosMng.DistanceAway = t3;
                            }
                            toolPosMng.SetUnderCut(underCut?t3 * -1 :t3);
                        }
                    }
                }
            }
            // Settles the undercut state from everything recorded during the edge loop.
            toolPosMng.SetUnderCut();
            if (toolPosMng.UnderCutNow) {
                // complete the under cut
                if (toolPosMng.Cuts < 2 || toolPosMng.IsCutPoint1Valid == false || toolPosMng.IsCutPoint2Valid == false) {
                    // Undercut with fewer than two usable cuts. Under a lock, the cuts come from
                    // the locked bearing lines crossing the outline. Otherwise five vertices,
                    // starting one before the current vertex, are scanned for segments the outline
                    // crosses.
                    if (IsLockedVertexTempOrNormalSet) {
                        PointD[] cuts = new PointD[2];
                        if (GetCutterLineIntersectionLockedVertex(currentCentre, cuts)) {
                            toolPosMng.SetCuts(cuts);
                        } else {
                            toolPosMng.ClearCuts();
                        }
                    } else {
                        toolPosMng.ClearCuts();
                        int countVerts = 5;
                        int[] verts = null;
                        int vertex = ciData.VertexCurrent;
                        VectorPathSegment[] vertSegments = null;
                        CutPosition[] adjustPos = null;
                        vertex = CurrentTargetPath.ResolveVertex(vertex - 1);
                        LoadVertexPointsForTests(ref adjustPos, ref verts, ref vertSegments, vertex, countVerts, true);
                        // The loader sizes the array to the segments actually returned.
                        countVerts = adjustPos.Length;
                        LoadIntersectingPointsUnderCut(adjustPos, verts, vertSegments, vertex, countVerts, ciData.CurrentCentre);
                        toolPosMng.SetCuts(adjustPos);
                    }
                }
                // With two cuts, a shared vertex uses the outline point nearest the manager's
                // perpendicular point and its path distance, and the offset is marked as off the
                // edge. Separate cuts use the deepest outline point past the line through them.
                // Either way, the result replaces every kept entry.
                if (toolPosMng.Cuts == 2) {
                    PointD perpOffsetPoint = new PointD();
                    double distanceAway = 0;
                    if (toolPosMng.CommonVertex) {
                        ciData.CurrentOffsetOnEdge = false;
                        perpOffsetPoint.Copy(GetNearestPointOnCutter(toolPosMng.PerpOffsetPointD, ciData.CurrentCentre));
                        distanceAway = CurrentTargetPath.GetDistanceFrom(perpOffsetPoint);
                    } else {
                        distanceAway = GetIntersectionPointAfterUnderCut(perpOffsetPoint, currentCentre, toolPosMng.GetCuts());
                    }
                    AcceptOffsetDistanceOverride(perpOffsetPoint, true, ciData.VertexCurrent, false, distanceAway);
                }
            }

            // Any cut at all counts as an undercut for the rest of the pass.
            UnderCutNow = toolPosMng.Cuts > 0;
            // Writes the chosen point into detectPosition and returns its vertex, or -1.
            ciData.VertexCurrent = GetBestOffsetPosition(detectPosition, preferredVertex, ciData.CurrentDisplayPosition);
            // If nothing was chosen, the vertex nearest the centre is used. Otherwise the
            // point-to-point vertex becomes the one nearest the chosen point.
            if (ciData.VertexCurrent == -1) {
                ciData.VertexCurrent = CurrentTargetPath.GetNearestVertex(currentCentre, 0);
            } else {
                ciData.VertexInitialP2P = CurrentTargetPath.GetNearestVertex(detectPosition, 0);
            }
            // Unlocked with an empty result: the outline point nearest the current vertex becomes
            // the single entry.
            if (ciData.VertexCurrent != -1 && IsLockedVertexTempOrNormalSet == false) {
                if (cutPointPositionsByVertex.Count == 0) {
                    CutPosition edgeAdj = GetNearestPointOnCutter(ciData.VertexCurrent, currentTargetPath.GetVertex(ciData.VertexCurrent), detectPosition, currentCentre);
                    cutPointPositionsByVertex.Clear();
                    cutPointPositionsByVertex.Add(ciData.VertexCurrent, edgeAdj);
                }
            } else if (IsLockedVertexTempOrNormalSet) {
                // Locked: ensures there is a vertex. With no cuts, or with an undercut, it decides
                // undercut by whether the locked bearing line through the locked vertex crosses
                // the outline.
                if (ciData.VertexCurrent == -1) {
                    ciData.VertexCurrent = CurrentTargetPath.GetNearestVertex(detectPosition, 0);
                }
                if (toolPosMng.NoCuts || toolPosMng.UnderCutNow){
                    UnderCutNow = IsCutterIntersectingLine(Nav.LockedVertexPoint, GetLockedVertexBearing(), currentCentre);
                }
            }

            ciData.CutterOffsetPointD = detectPosition;
        }

        /// <summary>
        /// Fills candidate slots from the segments the outline crosses and stops once more than one
        /// cut has been counted, leaving the later slots null.
        /// </summary>
        private void LoadIntersectingPointsUnderCut(CutPosition[] adjustPos, int[] verts, VectorPathSegment[] vertSegments, int vertex, int count, PointD currentCentre)
        {
            int cutCount = 0;
            for (int ix = 0; ix < count; ix++) // get lengths for each vertex -- and direct line intersections
            {
                adjustPos[ix] = GetCutterLinePointsDefineUnderCut(vertSegments[ix], currentCentre, verts, ix);
                if (adjustPos[ix] != null)
                {
                    cutCount += adjustPos[ix].Cuts;
                    if (cutCount > 1)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only positions within 0.005 of the smallest direct distance.
        /// </summary>
        private void RemoveUnwantedSecondPositions()
        {
            RemoveUnwantedSecondPositions(-1);
        }
        /// <summary>
        /// Given a vertex, removes entries whose segment does not contain it. Given -1, removes
        /// entries more than 0.005 beyond the smallest distance, so 0.500, 0.503 and 0.510 keep the
        /// first two. Removes one entry at a time and rescans, because removal shifts the indices.
        /// </summary>
        private void RemoveUnwantedSecondPositions(int vertex)
        {
            if (cutPointPositionsByVertex.Count < 2)
            {
                return;
            }
            double dist = 9999;
            for (int ix = 0; ix < cutPointPositionsByVertex.Count; ix++)
            {
                if (cutPointPositionsByVertex.Values[ix].DistanceDirect < dist)
                {
                    dist = cutPointPositionsByVertex.Values[ix].DistanceDirect;
                }
            }

            while (true) {
                bool repeat = false;
                int removalIndex = -1;
                for (int ix = 0; ix < cutPointPositionsByVertex.Count; ix++) {
                    if (vertex == -1)
                    {
                        if (cutPointPositionsByVertex.Values[ix].DistanceDirect > (dist + 0.005))
                        {
                            removalIndex = ix;
                            repeat = true;
                            break;
                        }
                    }
                    else {
                        if (cutPointPositionsByVertex.Values[ix].IsVertexInSegment(vertex) == false) {
                            removalIndex = ix;
                            repeat = true;
                            break;
                        }
                    }
                }
                if (repeat && removalIndex > -1) {
                    cutPointPositionsByVertex.RemoveAt(removalIndex);
                } else {
                    break;
                }
            }
        }

        /// <summary>
        /// Resolves count vertex indices from vertex in the given direction, fetches their
        /// segments, and allocates one empty candidate slot per segment.
        /// </summary>
        private void LoadVertexPointsForTests(ref CutPosition[] adjustPos, ref int[] verts, ref VectorPathSegment[] vertSegments, int vertex, int count, bool Direction)
        {
            verts = CurrentTargetPath.ResolveVertexs(Direction, vertex, count);
            vertSegments = CurrentVectorPath.GetVertexSegments(verts);

            // A hard lock keeps only segments that use the locked vertex and run within 10 degrees
            // of the locked bearing.
            if (IsLockedVertexSetHard)
            {
                for (int ix = 0; ix < vertSegments.Length; ix++)
                {
                    if (vertSegments[ix] == null || vertSegments[ix].IsVertexUsed(Nav.LockedVertex) == false || IsOnLockedBearing(vertSegments[ix].Bearing) == false)
                    {
                        vertSegments[ix] = null;
                    }
                }
            }

            adjustPos = new CutPosition[vertSegments.Length];
        }
        /// <summary>
        /// Builds one candidate per non-null segment: lines use the perpendicular getter, and arcs
        /// use the circular or the edged arc getter. Candidates that fail the crash distance are
        /// invalidated, and line bearings are reversed when travel runs against vertex order.
        /// Returns true when an arc getter reported the cutter inside an arc.
        /// </summary>
        private bool LoadBetterPathPositions(CutPosition[] adjustPos, int[] verts, VectorPathSegment[] vertSegments, PointD currentCentre, double crashDistance, double[] crashRanges)
        {
            bool insideArc = false;

            int vertSegLength = vertSegments.Length;
            for (int ix = 0; ix < vertSegLength; ix++)
            {
                if (vertSegments[ix] != null)
                {
                    bool arc = vertSegments[ix].IsArc;
                    if (arc == false) {
                        adjustPos[ix] = GetCutterLinePerpIntersectionPoint(vertSegments[ix], currentCentre, verts, ix, IsLockedVertexSet, crashRanges);
                    } else if (IsCutterCircular) {
                        adjustPos[ix] = GetCutterArcPerpIntersectionPointCircularCutter(vertSegments[ix], currentCentre, ref insideArc, crashRanges);
                    } else {
                        adjustPos[ix] = GetCutterArcPerpIntersectionPointNonCircularCutter(vertSegments[ix], currentCentre, verts, ix, ref insideArc, crashRanges);
                    }

                    if (adjustPos[ix] != null) {
                        if (adjustPos[ix].IsCrashApproaching(crashDistance) == false) {
                            adjustPos[ix].SetInvalid();
                        } else if (arc == false) {
                            if (Nav.VertexTravelForward == false) {
                                adjustPos[ix].ReverseBearing();
                            }
                        }
                    }
                }
            }

            return insideArc;
        }
        /// <summary>
        /// Undercut loader over the first count minus one segments. Each segment first gets an
        /// undercut candidate. When that fails and there is no hard lock, the normal getter is
        /// tried instead. Its result is kept if approaching and either intersecting or an arc, or,
        /// under a turn lock, if within 5 degrees of it.
        /// </summary>
        private bool LoadBetterPathUnderCutPositions(CutPosition[] adjustPos, int[] verts, VectorPathSegment[] vertSegments, int count, PointD currentCentre, double crashDistance, double[] crashRanges, CutIndicatorBase ciData)
        {
            bool insideArc = false;
            for (int ix = 0; ix < count - 1; ix++)
            {
                if (vertSegments[ix] != null)
                {
                    adjustPos[ix] = GetCutterLinePerpIntersectionPointUnderCut(vertSegments[ix], currentCentre, IsLockedVertexSet, ciData);
                  
                    if (adjustPos[ix].IsValid == false && IsLockedVertexSetHard == false)
                    {
                        if (vertSegments[ix].IsArc)
                        {
                            adjustPos[ix] = GetCutterArcPerpIntersectionPointNonCircularCutter(vertSegments[ix], currentCentre, verts, ix, ref insideArc, crashRanges);
                        }
                        else {
                            adjustPos[ix] = GetCutterLinePerpIntersectionPoint(vertSegments[ix], currentCentre, verts, ix, false, crashRanges);
                        }
                        if (adjustPos[ix] != null && (!adjustPos[ix].IsCrashApproaching(crashDistance) ||
                            (adjustPos[ix].IsIntersectionSegment == false && vertSegments[ix].IsArc == false)))
                        {
                            if (ciData.IsTurnLockBearingSet)
                            {
                                if (!SurveyMaths.issamebearingbothdirections(ciData.TurnLockBearing, adjustPos[ix].BearingTravel, 5))
                                {
                                    adjustPos[ix].SetInvalid();
                                }
                            }
                            else {
                                adjustPos[ix].SetInvalid();
                            }
                        }
                    }
                    else if (adjustPos[ix].IsValid)
                    {
                        // A zero undercut, within 0.001, is treated as an ordinary position.
                        if (adjustPos[ix].IsUnderCutSegment && SurveyMaths.isequal(adjustPos[ix].DistanceDirect, 0D, 0.001))
                        {
                            adjustPos[ix].IsUnderCutSegment = false;
                        }
                        // An undercut is intersecting when the travel bearing differs from its own
                        // bearing by more than 5 degrees either way.
                        if (adjustPos[ix].IsUnderCutSegment)
                        {
                            // do not check bearing
                            adjustPos[ix].IsIntersectionSegment = IsCourseChangingTravelBearing(adjustPos[ix].BearingTravel);
                            continue;
                        }

                        // Lines need the same course change and a real crossing. Without a
                        // crossing, the normal getter is retried, and its result must be
                        // approaching and intersecting.
                        if (vertSegments[ix].IsLine)
                        {
                            // check bearings 
                            adjustPos[ix].IsIntersectionSegment = IsCourseChangingTravelBearing(adjustPos[ix].BearingTravel);
                            if (adjustPos[ix].IsIntersectionSegment)
                            {
                                // line has matched segment -- just need to make sure it intersects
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
        /// Copies the point, distance, undercut flag and bearing from position into every kept
        /// entry on the same segment. Returns whether any entry matched.
        /// </summary>
        public bool SetBetterPositionUnderCut(CutPosition position, bool onIntersectingCourse)
        {
            bool ret = false;
            foreach (int key in cutPointPositionsByVertex.Keys)
            {
                CutPosition cPos = cutPointPositionsByVertex[key];
                if (cPos.IsSameSegment(position.VertexFr, position.VertexTo))
                {
                    cPos.SetPosition(position.GetPointD());
                    cPos.DistanceDirect = position.DistanceDirect;
                    cPos.IsUnderCutSegment = position.IsUnderCutSegment;
                    cPos.BearingTravel = position.BearingTravel;
                    cPos.IsIntersectionSegment = onIntersectingCourse;
                    ret = true;
                }
            }
            return ret;
        }
        /// <summary>
        /// A single-bearing lock wins. Otherwise returns the bearing of the path perpendicular
        /// nearest the centre; bearing stays as given when there is no target path.
        /// </summary>
        public float GetCorrectBearingAC(PointD currentCentre, int vertex, float bearing)
        {
            if (IsLockedAnythingSet && IsLockedVertexDoubleBearingVisible == false) {
                return (float)GetLockedVertexBearing();
            }
            double dist = 99999;
            double retBrg = bearing;
            if (currentTargetPath != null) {
                currentTargetPath.GetPerpIntersectionVertex(currentCentre, ref dist, ref retBrg);
            }
            return (float)retBrg;
        }

        /// <summary>
        /// locates the current vertex and the brg to the centre only but not the craash ranges
        /// </summary>
        /// <param name="ciData"></param>
        public void GetCorrectClosestVertexToCentrePoint(CutIndicatorBase ciData)
        {
            // Picks the vertex from the path perpendicular through the centre, unless the lock is
            // hard. The point-to-point vertex wins back when a crash is approaching at its
            // straight distance, or when it is nearer than the perpendicular: perpendicular 2.0
            // and vertex 1.5 keeps the vertex. Also stores the bearing found, or else the last
            // travel bearing.
            ciData.VertexCurrent = ciData.VertexInitialP2P;
            if (Nav != null && Nav.IsLockedVertexHard)
            {
                ciData.VertexCurrent = Nav.LockedVertex;
            }
            double distFromPerpOffset = 99999;
            double distBrg = ciData.LastTravelBearing;
            if (currentTargetPath != null)
            {
                ciData.VertexInitial = currentTargetPath.GetPerpIntersectionVertex(ciData.CurrentCentre, ref distFromPerpOffset, ref distBrg);
                if (ciData.VertexInitial != -1)
                {
                    if (Nav.IsLockedVertexHard == false)
                    {
                        ciData.VertexCurrent = ciData.VertexInitial;
                    }
                    // check p2p
                    if (ciData.VertexInitialP2P != ciData.VertexInitial && Nav != null && Nav.IsLockedVertexHard == false) {
                        PointD vertex1 = currentTargetPath.GetVertex(ciData.VertexInitialP2P);
                        double dist = ciData.CurrentCentre.Length(vertex1);
                        if (ciData.IsCrashApproaching(dist)) {
                            ciData.VertexCurrent = ciData.VertexInitialP2P;
                        } else if (dist < distFromPerpOffset) {
                            ciData.VertexCurrent = ciData.VertexInitialP2P;
                        }
                    }
                }
            }
            ciData.TargetPathBearingAc = (float)distBrg;
        }
        /// <summary>
        /// compares the input position with existing best positions
        /// </summary>
        /// <param name="adjustPos">position to compare</param>
        /// <param name="ciData"></param>
        private void UpdateOrAddToBestPositions(CutPosition adjustPos, CutIndicatorBase ciData)
        {
            // Rejected points are invalidated. A vertex already kept is replaced only by a better
            // position. A new vertex is added when it is perpendicular and intersecting, when the
            // result is empty, when it is an arc, or when the cutter is circular. So an edged
            // cutter's plain line candidate only fills an empty result.
            if (ciData.RejectBadPosition(adjustPos.GetPointD())) {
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
            } else {
                if (adjustPos.IsSegmentPerpendicular && adjustPos.IsIntersectionSegment)
                {
                    cutPointPositionsByVertex.Add(vert, adjustPos);
                }
                else if (cutPointPositionsByVertex.Count < 1 || adjustPos.IsArc)
                {
                    cutPointPositionsByVertex.Add(vert, adjustPos);
                }
                else
                {
                      if (IsCutterCircular)
                      {
                          cutPointPositionsByVertex.Add(vert, adjustPos);
                      }
                }
            }
        }

        /// <summary>
        /// Only breaks ties, meaning equal direct distance and distinct points. It steps from their
        /// midpoint half their spacing along the travel bearing and prefers the point nearer that
        /// spot. If the travel bearing runs toward the new point, the spot lands on it and the new
        /// point replaces the old.
        /// </summary>
        private bool IsBetterPosition(CutPosition here, CutPosition adjustPos, float travelBearing)
        {
            PointD[] pts1 = new PointD[2] { here.GetPointD(), adjustPos.GetPointD() };
            double len = pts1[0].Length(pts1[1]);
            if (SurveyMaths.isequal(here.DistanceDirect, adjustPos.DistanceDirect) && SurveyMaths.iszero(len) == false)
            {
                PointD center = pts1[0].MidPoint(pts1[1]);
                center.Traverse(travelBearing, len / 2);
                return pts1[1].Length(center) < pts1[0].Length(center);
            }

            return false;
        }

        /// <summary>
        /// Orders two cuts. Nearly vertical pairs go by rising Y and nearly horizontal pairs by
        /// rising X, both within 0.005. Otherwise, cut2 to the right keeps the order only if it is
        /// also higher, cut2 to the left keeps it if higher, and every other case swaps.
        /// </summary>
        private PointD[] GetCutterUnderCutOrder(PointD cut1, PointD cut2)
        {
            PointD[] ret = new PointD[2] { cut1, cut2 };
            bool order = true;
            if (SurveyMaths.isequal(cut1.X, cut2.X, 0.005))
            {
                order = cut2.Y > cut1.Y;
            }
            else if (SurveyMaths.isequal(cut1.Y, cut2.Y, 0.005))
            {
                order = cut2.X > cut1.X;
            }
            else if (cut2.X - cut1.X > 0)
            {
                order = cut2.Y - cut1.Y > 0;
            }
            else if (cut2.Y - cut1.Y > 0)
            {
                order = cut2.Y - cut1.Y > 0;
            }
            else
            {
                order = false;
            }

            if (order == false)
            {
                ret = new PointD[2] { cut2, cut1 };
            }
            return ret;
        }
        /// <summary>
        /// True when basePoint lies on the non-positive side of the line through the cuts, within
        /// 0.0001.
        /// </summary>
        private bool SetCutterSideForUnderCut(PointD basePoint, PointD cut1, PointD cut2)
        {
            return GeometryTools.PerpendicularOffset(basePoint, cut1, cut2) < 0.0001;
        }

        #region point getters

        /// <summary>
        /// Finds where the outline meets the line from nearestVertex toward basePoint. Arc edges
        /// give crossings of that extended line that lie on the arc sweep. A line edge gives its
        /// end if the end coincides with nearestVertex, or the foot on the edge when nearestVertex
        /// lies on it within 0.005 of its length. Returns the candidate nearest nearestVertex, or a
        /// copy of nearestVertex if there is none.
        /// </summary>
        public PointD GetNearestPointOnCutter(PointD nearestVertex, PointD basePoint)
        {
            PointD newPos = new PointD(nearestVertex);
            double forw = 0;
            double back = 0;
            double perpd = 0;
            double perpOffset = 0;

            List<PointD> points = new List<PointD>();

            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsArc)
                {
                    PointD[] newPoint = new PointD[2] { PointD.InvalidPoint, PointD.InvalidPoint };
                    if (GetSegmentIntersectionToArcPoints(new PointD[2] { nearestVertex, basePoint }, symbolEdge, basePoint, newPoint, 0, false, true)) {
                        if (newPoint[0].IsValidPoint()) {
                            points.Add(newPoint[0]);
                        }
                        if (newPoint[1].IsValidPoint()) {
                            points.Add(newPoint[1]);
                        }
                    }
                } else {
                    PointD p1 = symbolEdge.GetPointFrom(basePoint);
                    PointD p2 = symbolEdge.GetPointTo(basePoint);

                    if (SurveyMaths.iszero(SurveyMaths.distance(p1, nearestVertex))) {
                        points.Add(p1);
                        continue;
                    } else if (SurveyMaths.iszero(SurveyMaths.distance(p2, nearestVertex))) {
                        points.Add(p2);
                        continue;
                    }
                    perpOffset = Math.Abs(SurveyMaths.perpoffs(nearestVertex, p1, p2, ref forw, ref back, ref perpd));
                    if (AcceptDistance(perpOffset, 99999, forw, back, false, 0.005) && SurveyMaths.iszero(perpOffset)) {
                        newPos.Traverse(p1, perpd, forw);
                        points.Add(new PointD(newPos));
                    }
                }
            }
            int ix = -1;
            if (points.Count > 1) {
                double tempDouble = CutPosition.HIGH_VALUE_OFFSET;
                int index = 0;
                foreach (PointD pt in points) {
                    if (pt.Length(nearestVertex) < tempDouble) {
                        ix = index;
                        tempDouble = pt.Length(nearestVertex);
                    }
                    index++;
                }
            }
            if (points.Count > 0) {
                return ix > -1 ? points[ix] : points[0];
            }

            return newPos;
        }
        /// <summary>
        /// Finds the outline point nearest an arc segment. An arc edge gives the point on its rim
        /// facing the segment centre, with the gap taken as centre distance minus both radii; it is
        /// kept when it lies on both arcs. A line edge gives an end that sits at the segment
        /// centre, or the foot of the perpendicular from that centre. The first edge with any
        /// result ends the search; with none, a copy of basePoint is returned.
        /// </summary>
        public PointD GetNearestPointOnCutter(VectorPathSegment segment, PointD basePoint)
        {
            PointD newPos = new PointD(basePoint);
            double forw = 0;
            double back = 0;
            double perpd = 0;
            double perpOffset = 0;
            double shortest = 99999;
            bool found = false;
            double radiusSegment = segment.GetRadius();
            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsCircle)
                {
                    continue;
                }
                if (symbolEdge.IsArc)
                {
                    PointD cenToolArc = symbolEdge.GetPointCentre(basePoint);
                    perpOffset = SurveyMaths.distance(cenToolArc, segment.CePointD) - symbolEdge.GetRadius() - radiusSegment;
                    PointD newPoint2 = new PointD();
                    newPoint2.Traverse(cenToolArc, segment.CePointD, symbolEdge.GetRadius());
                    if (symbolEdge.IsPointOnArc(newPoint2, basePoint) && segment.IsPointInArc(newPoint2, 0) && perpOffset < shortest) {
                        newPos.Copy(newPoint2);
                        shortest = perpOffset;
                        found = true;
                    }
                } else {
                    PointD p1 = symbolEdge.GetPointFrom(basePoint);
                    PointD p2 = symbolEdge.GetPointTo(basePoint);

                    if (SurveyMaths.iszero(SurveyMaths.distance(p1, segment.CePointD))) {
                        newPos.Copy(p1);
                        found = true;
                    } else if (SurveyMaths.iszero(SurveyMaths.distance(p2, segment.CePointD))) {
                        newPos.Copy(p2);
                        found = true;
                    } else {
                        perpOffset = Math.Abs(SurveyMaths.perpoffs(segment.CePointD, p1, p2, ref forw, ref back, ref perpd));
                        perpOffset -= radiusSegment;
                        if (AcceptDistance(perpOffset, 99999, forw, back, false, 0.005) && perpOffset < shortest) {
                            newPos.Traverse(p1, perpd, forw);
                            shortest = perpOffset;
                            found = true;
                        }
                    }
                }
                if (found) {
                    break;
                }
            }
            return newPos;
        }

        /// <summary>
        /// Finds the outline point nearest a vertex. Arc edges give the rim point facing the
        /// vertex, and line edges give their ends or the perpendicular foot within 0.005 of the
        /// edge. The closest is written into perpOffsetPoint and returned as a CutPosition carrying
        /// its distance from the vertex.
        /// </summary>
        public CutPosition GetNearestPointOnCutter(int vertex, PointD nearestVertex, PointD perpOffsetPoint, PointD basePoint)
        {
            double forw = 0;
            double back = 0;
            double perpd = 0;
            double shortest = 9999;
            double perpOffset;
            
            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsArc)
                {
                    PointD cenToolArc = symbolEdge.GetPointCentre(basePoint);
                    perpOffset = SurveyMaths.distance(cenToolArc, nearestVertex) - symbolEdge.GetRadius();
                    if (perpOffset < shortest) {
                        shortest = perpOffset;
                        perpOffsetPoint.Traverse(cenToolArc, nearestVertex, symbolEdge.GetRadius());
                    }
                    continue;
                }
                PointD p1 = symbolEdge.GetPointFrom(basePoint);
                PointD p2 = symbolEdge.GetPointTo(basePoint);

                perpOffset = SurveyMaths.distance(p1, nearestVertex);
                if (perpOffset < shortest) {
                    shortest = perpOffset;
                    perpOffsetPoint.Copy(p1);
                }
                perpOffset = SurveyMaths.distance(p2, nearestVertex);
                if (perpOffset < shortest) {
                    shortest = perpOffset;
                    perpOffsetPoint.Copy(p2);
                }

                perpOffset = Math.Abs(SurveyMaths.perpoffs(nearestVertex, p1, p2, ref forw, ref back, ref perpd));
                if (AcceptDistance(perpOffset, shortest, forw, back, false, 0.005)) {
                    perpOffsetPoint.Traverse(p1, perpd, forw);
                    shortest = perpOffset;
                }
            }
            return new CutPosition(perpOffsetPoint, vertex, nearestVertex.Length(perpOffsetPoint));
        }

        /// <summary>
        /// cutter line intersection with text entity centreline -- does not calculate real intersection point
        /// </summary>
        /// <param name="from"></param>
        /// <param name="bearing"></param>
        /// <param name="basePoint"></param>
        /// <returns></returns>
        private bool IsCutterIntersectingLine(PointD from, double bearing, PointD basePoint)
        {
            // Tests a line through from on the given bearing, extended 99999 each way; no crossing
            // points are kept.
            return IsCutterIntersectingLine(from, null, bearing, basePoint); 
        }

        private bool IsCutterIntersectingLine(PointD from, PointD inter, double bearing, PointD basePoint)
        {
            // When inter is given, the crossing nearer from is copied into it.
            PointD[] extendedPoints = new PointD[2] { new PointD(from), new PointD(from) };
            SurveyMaths.traverse(bearing, 99999, extendedPoints[0]);
            SurveyMaths.traverse(bearing, -99999, extendedPoints[1]);

            PointD[] inters = inter != null ? new PointD[2] : null;

            bool result = IsCutterLineIntersecting(extendedPoints, basePoint, inters);
            if (result && inter != null) {
                if (inters[0].Length(from) < inters[1].Length(from)) {
                    inter.Copy(inters[0]);
                    return result;
                }
                inter.Copy(inters[1]);
            }
            return result;
        }
        /// <summary>
        /// Arc segment against an edged cutter. Line edges take the nearest arc point, and a
        /// negative offset means undercut. Arc edges take the arc point nearest their centre, plus
        /// where the line from the arc centre to the edge centre crosses the edge circle. Those
        /// crossings must lie on the edge arc and then, within 5, on the segment arc. The smallest
        /// gap wins. Returns an arc CutPosition with a tangent bearing, or null when nothing is
        /// found or the lock is hard.
        /// </summary>
        private CutPosition GetCutterArcPerpIntersectionPointNonCircularCutter(VectorPathSegment segment, PointD basePoint, int[] verts, int vert, ref bool insideArc, double[] crashRanges)
        {
            if (IsLockedVertexSetHard) {
                return null;
            }
            PointD newPos = new PointD();
            double perpOffset = 0;
            double shortestOffset = 9999;
            bool underCut = false;
            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsCircle)
                {
                    continue;
                }
                PointD[] tp12 = new PointD[2] { symbolEdge.GetPointFrom(basePoint), symbolEdge.GetPointTo(basePoint) };
                if (symbolEdge.IsLine) {
                    PointD newPoint = segment.GetNearestArcLinePoint(tp12, 5, basePoint, ref perpOffset, true);
                    if (newPoint != null && Math.Abs(perpOffset) < shortestOffset) {
                        newPos.Copy(newPoint);
                        shortestOffset = Math.Abs(perpOffset);
                        if (perpOffset < 0) {
                            underCut = true;
                        }
                        insideArc = segment.IsIncludedAngle(newPos);
                    }
                    continue;
                }
                // circle in arc
                PointD cent = symbolEdge.GetPointCentre(basePoint);

                // Gap from the edge rim to the arc: the distance from the edge centre to the
                // nearest arc point, minus the edge radius.
                PointD newPoint2 = segment.GetNearestArcLinePoint(cent, basePoint);
                if (newPoint2 != null) {
                    double tempDist = newPoint2.Length(cent) - symbolEdge.GetRadius();
                    if (tempDist < shortestOffset) {
                        double brg = newPoint2.BearingFrom(cent);
                        newPos.Traverse(cent, SurveyMaths.degrees(brg + 180), -symbolEdge.GetRadius());
                        shortestOffset = tempDist;
                    }
                }

                PointD[] line = new PointD[2] { segment.CePointD, symbolEdge.GetPointCentre(basePoint) };
                PointD[] iPoints = SurveyMaths.arc_line_intersection_points_to_array(line[0], line[1], line[1], symbolEdge.GetRadius(), 0.001);

                if (iPoints != null)
                {
                    bool firstRemoved = false;
                    for (int ix = 0; ix < 2; ix++)
                    {
                        if (iPoints[ix] != null)
                        {
                            if (symbolEdge.IsPointOnArc(iPoints[ix], basePoint) == false) {
                                iPoints[ix] = null;
                            } else {
                                firstRemoved = true;
                            }
                        }
                    }
                    if (firstRemoved)
                    {
                        for (int ix = 0; ix < 2; ix++)
                        {
                            if (iPoints[ix] != null && segment.IsPointInArc(iPoints[ix], 5) == false)
                            {
                                iPoints[ix] = null;
                            }
                        }
                    }
                    for (int ix = 0; ix < 2; ix++)
                    {
                        if (iPoints[ix] != null)
                        {
                            double radiusDist = iPoints[ix].Length(segment.CePointD) - segment.GetRadius();

                            if (radiusDist < shortestOffset)
                            {
                                newPos.Copy(iPoints[ix]);
                                shortestOffset = Math.Abs(radiusDist);
                                insideArc = true;
                                // For a clockwise arc, a crossing more than 0.001 outside the
                                // radius is an undercut; for an anticlockwise arc, one that far
                                // inside is.
                                if (segment.IsCW)
                                {
                                    if (radiusDist > 0.001)
                                    {
                                        underCut = true;
                                    }
                                }
                                else if (radiusDist < -0.001)
                                {
                                    underCut = true;
                                }
                            }
                        }
                    }
                }
            }
            // A zero point is read as nothing found.
            if (newPos.IsZero() == false) {
                CutPosition rt = new CutPosition(segment);
                rt.IsArc = true;
                SetCutterArcIntersect(segment, rt, newPos, basePoint, false, shortestOffset, crashRanges);
                rt.SetPosition(newPos);
                rt.IsUnderCutSegment = underCut;
                // The tangent bearing is the radial bearing plus 90.
                rt.BearingTravel = (float)SurveyMaths.bearing(segment.CePointD, newPos) + 90; // tangent
                return rt;
            }
            return null;
        }
        private CutPosition GetCutterArcPerpIntersectionPointCircularCutter(VectorPathSegment segment, PointD basePoint, ref bool insideArc, double[] crashRanges)
        {
            // Arc segment against a circular cutter. A line along the averaged travel bearing,
            // extended 99999 both ways through the centre, is crossed with the arc. Without a
            // crossing, the nearest arc point counts only when it is within the crash distance and
            // within 5 degrees of straight ahead. Returns null when nothing is found, but still
            // reports insideArc when the centre lies within the arc sweep.
            if (IsLockedVertexSetHard) {
                return null;
            }
            double perpOffset = 9999;
            PointD[] extendedPoints = new PointD[2] { new PointD(basePoint), new PointD(basePoint) };
            SurveyMaths.traverse(LastTravelBearingAvg, 99999, extendedPoints[0]);
            SurveyMaths.traverse(LastTravelBearingAvg, -99999, extendedPoints[1]);
            PointD newPoint1 = segment.GetNearestArcLineIntersectionPoint(extendedPoints, 5, basePoint);

            if (newPoint1 == null) {
                newPoint1 = segment.GetNearestArcLinePoint(extendedPoints, 5, basePoint, ref perpOffset, true);
                if (newPoint1 != null) {
                    if (newPoint1.Length(basePoint) > crashRanges[0]) {
                        newPoint1 = null;
                    } else if (!SurveyMaths.issamebearing(LastTravelBearingAvg, newPoint1.BearingFrom(basePoint), 5)) {
                        newPoint1 = null;
                    }
                }
            }

            if (newPoint1 != null) {
                CutPosition rt = new CutPosition(segment);
                rt.IsArc = true;
                // SetCutterArcIntersect receives the centre as its hit point; true means the
                // centre lies within the arc band, which sets insideArc.
                if (SetCutterArcIntersect(segment, rt, basePoint, basePoint, true, basePoint.Length(newPoint1), crashRanges)) {
                    insideArc = true;
                }
                rt.SetPosition(newPoint1);
                rt.DistanceToVertices = segment.GetNearestArcLinePointDistance(newPoint1);
                rt.BearingTravel = (float)SurveyMaths.degrees(SurveyMaths.bearing(segment.CePointD, newPoint1) + 90); // tangent
                rt.BearingSegment = (float)SurveyMaths.degrees(SurveyMaths.bearing(segment.CePointD, segment.FrPointD) + 90); // tangent
                return rt;
            }
            if (segment.IsPointInArc(basePoint, -5)) {
                insideArc = true;
            }
            return null;
        }
        /// <summary>
        /// Line segment candidate. Records which side of the line the centre lies on. A circle edge
        /// projects the centre one crash distance ahead along travel, or falls back to the
        /// perpendicular from the centre. For other edges, a crossing returns an undercut at
        /// distance 0. Otherwise the smallest offset comes from edge ends falling within the
        /// segment and segment ends falling within the edge, and arc edges test their normal
        /// points. Edged cutters then decide intersection from the travel direction.
        /// </summary>
        private CutPosition GetCutterLinePerpIntersectionPoint(VectorPathSegment vertSegment, PointD basePoint, int[] verts, int vert, bool forceMatch, double[] crashRanges)
        {
            PointD temp2 = new PointD();
            PointD fr = vertSegment.FrPointD;
            PointD to = vertSegment.ToPointD;

            if (fr == null || to == null)
            {
                return null;
            }

            CutPosition rt = new CutPosition(vertSegment);
            rt.IsSegmentPerpendicular = true;
            rt.Length = fr.Length(to);
            double forward = 0;
            double backward = 0;

            double perp = 0;
            double perpOffset = 9999;
            rt.BearingTravel = (float)vertSegment.Bearing;
            rt.DistanceDirect = perpOffset;
            // Lathe candidates start as intersecting, and DistanceDirect starts at 9999.
            rt.IsIntersectionSegment = IsLathe;
            double tempDistPerp = SurveyMaths.perpoffs(basePoint, fr, to, ref backward, ref forward, ref perp);
            double originalOffset = tempDistPerp;
            // The sign of the centre's offset, with anything below -0.0001 counted as negative,
            // tells AcceptArcCutPoint which side the cutter is on.
            bool negativeSide = tempDistPerp < -0.0001 ? true : false;
            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsCircle)
                {
                    PointD cTool = symbolEdge.GetPointCentre(basePoint);

                    // The cutter can only run into the segment when travel is not within 2.5
                    // degrees of it in either direction.
                    if (!SurveyMaths.issamebearingbothdirections(LastTravelBearingAvg, vertSegment.Bearing, 2.5))
                    {
                        // check this offset : outer edge of cutter
                        PointD c1lastBrg = new PointD(cTool);
                        c1lastBrg.Traverse(LastTravelBearingAvg, crashRanges[0]);
                        tempDistPerp = SurveyMaths.perpoffs(c1lastBrg, fr, to, ref backward, ref forward, ref perp);

                        if (AcceptDistance(Math.Abs(tempDistPerp), Math.Abs(perpOffset), backward, forward, forceMatch, crashRanges[0])) {
                            // intersection with circle offset
                            bool isValid = false;
                            // The distance is measured from the cutter centre to where the travel
                            // line meets the segment.
                            PointD l1p1 = vertSegment.GetIntersectionPoint(cTool, LastTravelBearingAvg, ref isValid);
                            tempDistPerp = cTool.Length(l1p1);
                            if (isValid && AcceptDistance(Math.Abs(tempDistPerp), Math.Abs(perpOffset), backward, forward, forceMatch, crashRanges[0])) {
                                rt.DistanceDirect = perpOffset = tempDistPerp;
                                rt.SetPosition(cTool);
                                rt.IsUnderCutSegment = Nav.IsOffsetUnderCut(originalOffset, currentTargetPath.CurrentOffset(), IsLatheAndCircular);
                                rt.IsIntersectionSegment = vertSegment.IsApproaching(cTool, LastTravelBearingAvg) || vertSegment.IsIntersecting(cTool, LastTravelBearingAvg, 0);
                            }
                        }
                    }

                    // Without a travel hit, the plain perpendicular from the centre is used.
                    if (rt.IsValid == false)
                    {
                        tempDistPerp = SurveyMaths.perpoffs(cTool, fr, to, ref backward, ref forward, ref perp);
                        if (AcceptDistance(Math.Abs(tempDistPerp), Math.Abs(perpOffset), backward, forward, forceMatch, crashRanges[0]))
                        {
                            rt.DistanceDirect = perpOffset = tempDistPerp;
                            rt.SetPosition(cTool);
                            rt.IsUnderCutSegment = Nav.IsOffsetUnderCut(tempDistPerp, currentTargetPath.CurrentOffset(), IsLatheAndCircular);
                            rt.IsIntersectionSegment = vertSegment.IsApproaching(cTool, LastTravelBearingAvg) || vertSegment.IsIntersecting(cTool, LastTravelBearingAvg, 0);
                            rt.IsSegmentPerpendicular = AcceptDistance(backward, forward);

                            // If the candidate is still not intersecting, a segment end within the
                            // cutter radius whose bearing differs by less than 10 degrees from
                            // travel makes it count.
                            if (rt.IsIntersectionSegment == false) {
                                if (vertSegment.FrPointD.Length(cTool) < CircularCutterRadius) {
                                    if (SurveyMaths.delta_brg(vertSegment.FrPointD.BearingFrom(cTool), LastTravelBearingAvg) < 10)
                                    {
                                        rt.IsIntersectionSegment = true;
                                    }
                                } else if (vertSegment.ToPointD.Length(cTool) < CircularCutterRadius &&
                                    SurveyMaths.delta_brg(vertSegment.ToPointD.BearingFrom(cTool), LastTravelBearingAvg) < 10) {
                                    rt.IsIntersectionSegment = true;
                                }
                            }
                        }
                    }
                    continue;
                }

                PointD p1 = symbolEdge.GetPointFrom(basePoint);
                PointD p2 = symbolEdge.GetPointTo(basePoint);

                // An edge crossing the segment ends the search at distance zero, as an undercut.
                if (SurveyMaths.linesIntersectAndCross(fr, to, p1, p2, temp2)) {
                    rt.DistanceDirect = 0;
                    rt.SetPosition(temp2);
                    rt.IsUnderCutSegment = true;
                    rt.IsIntersectionSegment = true;
                    return rt;
                }

                // With a double-bearing lock on the locked bearing, the nearer edge end is taken
                // whether or not it falls within the segment.
                if (IsLockedVertexSet && IsLockedVertexDoubleBearingVisible && IsOnLockedBearingAny(rt)) {
                    tempDistPerp = Math.Abs(SurveyMaths.perpoffs(p1, fr, to, ref backward, ref forward, ref perp));
                    if (tempDistPerp < perpOffset) {
                        perpOffset = tempDistPerp;
                        rt.SetPosition(p1);
                    }
                    tempDistPerp = Math.Abs(SurveyMaths.perpoffs(p2, fr, to, ref backward, ref forward, ref perp));
                    if (tempDistPerp < perpOffset) {
                        perpOffset = tempDistPerp;
                        rt.SetPosition(p2);
                    }
                } else {
                    tempDistPerp = Math.Abs(SurveyMaths.perpoffs(p1, fr, to, ref backward, ref forward, ref perp));
                    if (AcceptDistance(tempDistPerp, perpOffset, backward, forward, forceMatch, crashRanges[0])) {
                        // p1 intercepts perp offset line
                        perpOffset = tempDistPerp;
                        rt.SetPosition(p1);
                    }

                    tempDistPerp = Math.Abs(SurveyMaths.perpoffs(p2, fr, to, ref backward, ref forward, ref perp));
                    if (AcceptDistance(tempDistPerp, perpOffset, backward, forward, forceMatch, crashRanges[0])) {
                        // p2 intercepts perp offset line
                        perpOffset = tempDistPerp;
                        rt.SetPosition(p2);
                    }

                    // Segment ends measured against the edge, with a 0.001 range, put the point on
                    // the edge at the foot.
                    tempDistPerp = Math.Abs(SurveyMaths.perpoffs(fr, p1, p2, ref backward, ref forward, ref perp));
                    if (AcceptDistance(tempDistPerp, perpOffset, backward, forward, false, 0.001)) {
                        // crash offset intercepts the line 1
                        perpOffset = tempDistPerp;
                        temp2.Traverse(p1, perp, backward);
                        rt.SetPosition(temp2);
                    }

                    tempDistPerp = Math.Abs(SurveyMaths.perpoffs(to, p1, p2, ref backward, ref forward, ref perp));
                    if (AcceptDistance(tempDistPerp, perpOffset, backward, forward, false, 0.001)) {
                        // crash offset to intercepts the line 1
                        perpOffset = tempDistPerp;
                        temp2.Traverse(p1, perp, backward);
                        rt.SetPosition(temp2);
                    }
                }

                if (symbolEdge.IsArc) {
                    PointD newPos2 = new PointD();
                    if (AcceptArcCutPoint(symbolEdge, negativeSide, ref perpOffset, newPos2, basePoint, fr, to, false, crashRanges[0], forceMatch))
                    {
                        rt.SetPosition(newPos2);
                        perpOffset = Math.Abs(perpOffset);
                    }
                }
            }

            rt.DistanceDirect = perpOffset;
            {
                double cbrg = LastTravelBearingAvg;
                if (!IsCutterCircular) { // try milling style transitions from point-to-point -- check bearing/distance sign
                    rt.IsIntersectionSegment = vertSegment.IsApproaching(rt.GetPointD(), cbrg) && vertSegment.IsIntersecting(rt.GetPointD(), cbrg, crashRanges[1] * -1);
                    // Retests from a point three step windows further out, along the bearing
                    // between the base point and the candidate.
                    if (rt.IsIntersectionSegment == false) {
                        PointD newJump = new PointD(rt.GetPointD());
                        newJump.Traverse(basePoint.BearingFrom(rt.GetPointD()), crashRanges[1]*3);
                        rt.IsIntersectionSegment = vertSegment.IsApproaching(newJump, cbrg) && vertSegment.IsIntersecting(newJump, cbrg, crashRanges[1] * -1);
                    }
                    // Finally, unless travel is within 2 degrees of the segment, a line from the
                    // segment midpoint back three crash distances along travel is tested against
                    // the outline.
                    if (!rt.IsIntersectionSegment) {
                        if (!vertSegment.IsSameBearing(cbrg, 2)) {
                            PointD cent = fr.MidPoint(to);
                            PointD cent2 = fr.MidPoint(to);
                            cent2.Traverse(cbrg, crashRanges[0] * -3);
                            rt.IsIntersectionSegment = IsCutterLineIntersecting(cent, cent2, basePoint);
                        }
                    }
                }
            }

            // A line candidate that is not square to its segment has its distance remeasured along
            // the travel bearing.
            if (rt.IsValid)
            {
                double distanceDirect = rt.DistanceDirect;
                if (vertSegment.IsLine && vertSegment.IsPerpendicularTo(rt.GetPointD(), ref distanceDirect) == false) {
                    rt.DistanceDirect = vertSegment.GetIntersectionDistance(rt.GetPointD(), LastTravelBearingAvg, rt.DistanceDirect);
                }
            }
            return rt;
        }
        /// <summary>
        /// Sets the distance and flags of an arc candidate. A hit within the arc sweep (tolerance
        /// -5) and within two step windows of the rim is marked perpendicular and not intersecting,
        /// and returns true. Otherwise, intersection means approaching and crossing along travel.
        /// Edged cutters retry from a point pushed sideways, and circular cutters accept approach
        /// alone. Returns false in every case except the first.
        /// </summary>
        private bool SetCutterArcIntersect(VectorPathSegment segment, CutPosition rt, PointD hitPoint, PointD basePoint, bool circular, double dist, double[] crashRanges)
        {
            double powerRadDist;

            if (segment.IsPointInArc(hitPoint, -5)) {
                powerRadDist = Math.Abs(hitPoint.Length(segment.CePointD) - segment.GetRadius());
                if (powerRadDist < crashRanges[1] * 2) {
                    rt.IsSegmentPerpendicular = true;
                    rt.IsIntersectionSegment = false;
                    rt.DistanceDirect = powerRadDist;
                    return true;
                }
            }

            rt.DistanceDirect = dist;
            rt.IsSegmentPerpendicular = false;
            bool appr = segment.IsApproaching(hitPoint, LastTravelBearingAvg);
            rt.IsIntersectionSegment = appr && segment.IsIntersecting(hitPoint, LastTravelBearingAvg, 0);

            if (!circular && !rt.IsIntersectionSegment) {
                double radialBrg = basePoint.BearingFrom(hitPoint);
                PointD skips = new PointD(hitPoint);
                double normalBrg = SurveyMaths.degrees(LastTravelBearingAvg + 90);
                if (SurveyMaths.delta_brg(normalBrg, radialBrg) > 90) {
                    normalBrg = SurveyMaths.degrees(normalBrg + 180);
                }
                // Pushes the skip point 1.2 times the current offset toward the side facing the
                // hit; an offset of 0.5 moves it 0.6.
                skips.Traverse(normalBrg, CurrentOffsetToPath * 1.2);
                rt.IsIntersectionSegment = segment.IsApproaching(skips, LastTravelBearingAvg) && segment.IsIntersecting(skips, LastTravelBearingAvg, 0);
                if (rt.IsIntersectionSegment) {
                    // On a skip hit, the distance is the outline's nearest point to the arc minus
                    // the radius. If that point is the centre itself, the distance is the travel
                    // intersection distance minus the skip point's gap to the outline.
                    PointD cPoint = GetNearestPointOnCutter(segment, basePoint);
                    if (SurveyMaths.iszero(cPoint.Length(basePoint)) == false) {
                        rt.DistanceDirect = cPoint.Length(segment.CePointD) - segment.GetRadius();
                    } else {
                        cPoint = GetNearestPointOnCutter(skips, basePoint);
                        double cLength = skips.Length(cPoint);
                        rt.DistanceDirect = segment.GetIntersectionDistance(skips, LastTravelBearingAvg, rt.DistanceDirect) - cLength;
                    }
                }
            } else if (circular && !rt.IsIntersectionSegment) {
                rt.IsIntersectionSegment = appr;
            }
            return false;
        }

        private bool IsCutterLinePerpIntersectionPoint(VectorPathSegment segment, double intCrashDistance)
        {
            // Nav's intersection state must be prepared first; otherwise this returns false.
            if (Nav.IsIntersectionReady == false) {
                return false;
            }
            int count = 0;
            // The overlap margin is 8.5 percent of the crash distance, so 2.0 gives 0.17.
            float overlapPercentage = (float)(intCrashDistance * 0.085);

            int interToolFails = 0;
            PointD pt2 = new PointD();
            PointD pt3 = new PointD();

            PointD temp2 = segment.FrPointD;
            PointD temp3 = segment.ToPointD;

            // Points 0 and 2 are the segment ends. Points 1 and 3 are those ends moved back along
            // travel by the crash distance, so 0-1 and 2-3 are the tracks the ends sweep relative
            // to the cutter.
            PointD[] pts = new PointD[4] { new PointD(temp2), new PointD(temp2), new PointD(temp3), new PointD(temp3) };

            SurveyMaths.traverse(LastTravelBearingActual + 180, intCrashDistance, pts[1]);
            SurveyMaths.traverse(LastTravelBearingActual + 180, intCrashDistance, pts[3]);

            Nav.StartIntersection(intCrashDistance, (float)8.5);
            PointD[] posses = Nav.IntersectionPointsCutterExtents;

            // Gives Nav each outline extent point, and the midpoint of each pair of neighbours
            // closing back to the first, tested against both the segment and the shifted line.
            if (Nav.IsIntersectionReady) {
                foreach (PointD pos in posses) {
                    if (count == 0) {
                        pt3.Copy(pos);
                    }
                    if (count > 0) {
                        Nav.PerpOffset(pt2.MidPoint(pos), segment);
                        Nav.PerpOffset(pt2.MidPoint(pos), pts[1], pts[3]);
                    }
                    Nav.PerpOffset(pos, segment);
                    Nav.PerpOffset(pos, pts[1], pts[3]);
                    count++;
                    pt2.Copy(pos);
                }
                Nav.PerpOffset(pt2.MidPoint(pt3), segment);
                Nav.PerpOffset(pt2.MidPoint(pt3), pts[1], pts[3]);
            }

            // Nav's verdict wins whenever it is definite or impossible.
            if (Nav.IsIntersectionDefinite(LastTravelBearingActual)) {
                return true;
            }

            if (Nav.IsIntersectionImpossible) {
                return false;
            }

            interToolFails = 0;

            if (posses.Length != 2)
            {
                count = 0;
                foreach (PointD pos in posses) {
                    if (count == 0) {
                        pt3.Copy(pos);
                        pt2.Copy(pos);
                        count++;
                    } else {
                        if (GetLinesIntersectAndCross(pt2, pos, pts, overlapPercentage)) {
                            interToolFails++;
                        }
                        pt2.Copy(pos);
                        count++;
                    }
                }
                if (GetLinesIntersectAndCross(pt2, pt3, pts, overlapPercentage)) {
                    interToolFails++;
                }
            }
            return interToolFails > 0;
        }
        private bool GetLinesIntersectAndCross(PointD fr, PointD to, PointD[] linePoints, float overlapPercentage)
        {
            PointD inter = new PointD();
            if (SurveyMaths.linesIntersectAndCross(fr, to, linePoints[0], linePoints[1], inter))
            {
                if (fr.Length(inter) < to.Length(inter))
                    return (fr.Length(inter) > overlapPercentage);
                else
                    return (to.Length(inter) > overlapPercentage);
            }
            if (SurveyMaths.linesIntersectAndCross(fr, to, linePoints[2], linePoints[3], inter))
            {
                if (fr.Length(inter) < to.Length(inter))
                    return (fr.Length(inter) > overlapPercentage);
                else
                    return (to.Length(inter) > overlapPercentage);
            }
            return false;
        }
        private CutPosition GetCutterLinePointsDefineUnderCut(VectorPathSegment vertSegment, PointD basePoint, int[] verts, int vert)
        {
            PointD temp2 = vertSegment.FrPointD;
            PointD temp3 = vertSegment.ToPointD;

            bool lineCuts = false;
            bool arcCuts = false;

            PointD[] cuts = new PointD[2] { new PointD(), new PointD() };

            if (vertSegment.IsLine) {
                lineCuts = IsCutterLineIntersecting(new PointD[2] { temp2, temp3 }, basePoint, cuts);
            } else if (vertSegment.IsCW) {
                arcCuts = IsCutterArcIntersecting(new PointD[3] { temp3, temp2, vertSegment.CePointD }, basePoint, vertSegment.GetRadius(temp3), cuts);
            } else {
                arcCuts = IsCutterArcIntersecting(new PointD[3] { temp2, temp3, vertSegment.CePointD }, basePoint, vertSegment.GetRadius(temp3), cuts);
            }
            if (lineCuts || arcCuts) {
                CutPosition rt = new CutPosition(vertSegment);
                rt.IsSegmentPerpendicular = false;
                rt.IsArc = arcCuts;
                rt.IsUnderCutSegment = true;
                rt.SetCuts(cuts);
                rt.SetDistance(temp2, temp3);
                rt.BearingTravel = (float)SurveyMaths.bearing(temp2, temp3);
                return rt;
            }
            return null;
        }
        private CutPosition GetCutterLinePerpIntersectionPointUnderCut(VectorPathSegment vertSegment, PointD basePoint, bool OnLockedVertex, CutIndicatorBase ciData)
        {
            PointD temp2 = vertSegment.FrPointD;
            PointD temp3 = vertSegment.ToPointD;

            CutPosition rt = new CutPosition(vertSegment);
            rt.IsSegmentPerpendicular = (true);

            if (temp2 == null || temp3 == null || vertSegment.IsArc)
            {
                rt.SetInvalid();
                return (rt);
            }

            rt.BearingTravel = (float)SurveyMaths.bearing(temp2, temp3);

            // locals
            bool forceCheck = OnLockedVertex;
            if (OnLockedVertex && IsOnLockedBearing(rt.BearingTravel, 10)) {
                PointD inter = new PointD();
                rt.IsUnderCutSegment = IsCutterIntersectingLine(temp2, inter, GetLockedVertexBearing(), basePoint);
                if (rt.IsUnderCutSegment) {
                    PointD pt1 = new PointD();
                    rt.DistanceDirect = GetIntersectionPointAfterUnderCut(pt1, basePoint, new PointD[2] { temp2, temp3 });
                    rt.SetPosition(pt1);
                    return (rt);
                }
            } else { // check to see if the target line already intersects
                rt.IsUnderCutSegment = IsCutterLineIntersecting(temp2, temp3, basePoint);
                if (rt.IsUnderCutSegment == false) {
                    // test for case where end point cut
                    PointD[] pts = new PointD[2] { new PointD(), new PointD() };
                    PointD[] temp4 = new PointD[2] { new PointD(temp2), new PointD(temp3) };
                    SurveyMaths.traverse(rt.BearingTravel, 99999, temp4[0]);
                    SurveyMaths.traverse(rt.BearingTravel, -99999, temp4[1]);
                    if (IsCutterLineIntersecting(temp4, basePoint, pts)) {
                        double[] dist = new double[4] { pts[0].Length(basePoint), pts[1].Length(basePoint), basePoint.Length(temp2), basePoint.Length(temp3) };
                        if ((dist[2] < dist[0] && dist[2] < dist[1]) || (dist[3] < dist[0] && dist[3] < dist[1])) {
                            rt.IsUnderCutSegment = true; // under cut
                        }
                    }
                }
            }

            // setup local extent offsets
            if (forceCheck == false && rt.IsUnderCutSegment == false) {
                rt.SetInvalid();
                return (rt);
            }
            forceCheck = ciData.CurrentOffsetOnEdge;
            double tempDistPerp = 0;
            double offsetSmall = 99999;
            double back = 0;
            double perp = 0;
            double perpDistBack = -1;
            double perpOffset = SurveyMaths.perpoffs(basePoint, temp2, temp3, ref tempDistPerp, ref back, ref perp);
            bool negativeSide = perpOffset > -0.0001 ? false : true;

            // check stars
            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsCircle)
                {
                    continue;
                }
                PointD tp1 = symbolEdge.GetPointFrom(basePoint);
                PointD tp2 = symbolEdge.GetPointTo(basePoint);
                // get distance on segments from compass extents [linear only coplanar]
                perpOffset = SurveyMaths.perpoffs(tp1, temp2, temp3, ref tempDistPerp, ref back, ref perp);
                if (perpOffset > -0.001 & negativeSide || perpOffset < 0.001 & !negativeSide) {
                    if (AcceptDistanceUnderCut(perpOffset, perpDistBack, tempDistPerp, back, forceCheck)) {
                        perpDistBack = Math.Abs(perpOffset);
                        if (offsetSmall > tp1.Length(ciData.CurrentDisplayPosition)) {
                            offsetSmall = tp1.Length(ciData.CurrentDisplayPosition);
                            rt.SetPosition(tp1);
                        }
                    }
                }
                perpOffset = SurveyMaths.perpoffs(tp2, temp2, temp3, ref tempDistPerp, ref back, ref perp);
                if (perpOffset > -0.001 & negativeSide || perpOffset < 0.001 & !negativeSide) {
                    if (AcceptDistanceUnderCut(perpOffset, perpDistBack, tempDistPerp, back, forceCheck)) {
                        perpDistBack = Math.Abs(perpOffset);
                        if (offsetSmall > tp2.Length(ciData.CurrentDisplayPosition)) {
                            offsetSmall = tp2.Length(ciData.CurrentDisplayPosition);
                            rt.SetPosition(tp2);
                        }
                    }
                }
                if (symbolEdge.IsArc)
                {
                    PointD newPos2 = new PointD();
                    if (AcceptArcCutPoint(symbolEdge, negativeSide, ref perpDistBack, newPos2, basePoint, temp2, temp3, true, forceCheck ? 10 : 0.005, OnLockedVertex))
                    {
                        perpDistBack = Math.Abs(perpDistBack);
                        if (offsetSmall > newPos2.Length(ciData.CurrentDisplayPosition)) {
                            offsetSmall = newPos2.Length(ciData.CurrentDisplayPosition);
                            rt.SetPosition(newPos2);
                        }
                    }
                }
            }
            if (SurveyMaths.isequal(perpDistBack, -1)) {
                rt.SetInvalid();
            } else {
                rt.DistanceDirect = perpDistBack;
            }
            return rt;
        }
        private bool AcceptDistance(double distanceFrom, double SegLength)
        {
            return AcceptDistance(distanceFrom, SegLength, 0.001);
        }
        private bool AcceptDistance(double distanceFrom, double SegLength, double range)
        {
            return (distanceFrom > -range && distanceFrom < SegLength + range);
        }
        private bool AcceptDistance(double offset, double offsetLarge, double distanceFrom, double SegLength, bool anyOffset, double range)
        {
            if (anyOffset && offset < offsetLarge) {
                return true;
            }
            if (!SurveyMaths.iszero(range)) {
                return AcceptDistance(distanceFrom, SegLength, range) && offset < offsetLarge;
            } else {
                return AcceptDistance(distanceFrom, SegLength) && offset < offsetLarge;
            }
        }
        private bool AcceptDistanceUnderCut(double offset, double offsetSmall, double distanceFrom, double SegLength, bool anyOffset)
        {
            if (anyOffset || distanceFrom > -0.005 && distanceFrom < SegLength + 0.005) {
                if (Math.Abs(offset) > offsetSmall || SurveyMaths.isequal(Math.Abs(offset), offsetSmall)) {
                    return true;
                }
            }
            return false;
        }
        private bool AcceptPerpendicularOffsetDistance(double distanceFrom, double segmentLength, float extraCoverRequired)
        {
            if (SurveyMaths.iszero(extraCoverRequired)) {
                return (distanceFrom > -0.001 && distanceFrom < segmentLength + 0.001);
            } else {
                return (distanceFrom > extraCoverRequired && distanceFrom < segmentLength - extraCoverRequired);
            }
        }
        private bool GetCutterLineIntersectionLockedVertex(PointD basePoint, PointD[] interList)
        {
            double[] lockedBearing = new double[2] { LockedVertexBearing1, LockedVertexBearing2 };
            int count = SurveyMaths.isequal(LockedVertexBearing1, LockedVertexBearing2) ? 1 : 2;
            if (Nav.IsLockedVertexTempSet)
            {
                lockedBearing[0] = Nav.LockedVertexBearing;
                count = 1;
            }
            for (int ix = 0; ix < count; ix++)
            {
                PointD[] extendedPoints = new PointD[2] { new PointD(Nav.LockedVertexPoint), new PointD(Nav.LockedVertexPoint) };
                SurveyMaths.traverse(lockedBearing[ix], 99999, extendedPoints[0]);
                SurveyMaths.traverse(lockedBearing[ix], -99999, extendedPoints[1]);

                if (IsCutterLineIntersecting(extendedPoints, basePoint, interList))
                {
                    return true;
                }
            }
            return false;
        }
        private bool IsCutterLineIntersecting(PointD lineA, PointD lineB, PointD basePoint)
        {
            return IsCutterLineIntersecting(new PointD[2] { lineA, lineB }, basePoint, null);
        }
        private bool IsCutterArcIntersecting(PointD[] line, PointD basePoint, double radius, PointD[] inter)
        {
            return IsCutterLineIntersecting(line, basePoint, inter, radius, true);
        }
        private bool IsCutterLineIntersecting(PointD[] line, PointD basePoint, PointD[] inter)
        {
            return IsCutterLineIntersecting(line, basePoint, inter, 0, false);
        }
        private bool IsCutterLineIntersecting(PointD[] line, PointD basePoint, PointD[] inter, double radius, bool arc)
        {
            bool rz = inter != null;
            if (rz) {
                inter[0] = PointD.InvalidPoint;
                inter[1] = PointD.InvalidPoint;
            }
            bool setup = false;
            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsCircle)
                {
                    continue;
                }
                if (symbolEdge.IsArc) {
                    if (GetSegmentIntersectionToArcPoints(line, symbolEdge, basePoint, inter, radius, arc)) {
                        if (rz == false) {
                            return true;
                        }
                        setup = true;
                    }
                } else {
                    PointD p1 = symbolEdge.GetPointFrom(basePoint);
                    PointD p2 = symbolEdge.GetPointTo(basePoint);
                    PointD newPos2 = rz ? PointD.InvalidPoint : null;
                    if (!arc) {
                        if (!SurveyMaths.linesIntersect(line[0].X, line[0].Y, line[1].X, line[1].Y, p1.X, p1.Y, p2.X, p2.Y, newPos2)) {
                            continue;
                        }
                        if (!rz) {
                            return true;
                        }
                        setup = SetPointsOfIntersection(newPos2, inter);
                        continue;
                    } else {
                        // arc
                        PointD[] iPoints = SurveyMaths.arc_line_intersection_points_to_array(p1, p2, line[2], radius, 0.005);
                        if (iPoints != null) {
                            for (int ix = 0; ix < 2; ix++) {
                                if (iPoints.Length > ix && iPoints[ix] != null) {
                                    if (SurveyMaths.point_on_line(iPoints[ix], p1, p2) && SurveyMaths.IsPointOnArc(line[0], line[1], line[2], iPoints[ix], false)) {
                                        if (rz) {
                                            setup = SetPointsOfIntersection(iPoints[ix], inter);
                                        } else {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return setup;
        }
        private bool GetSegmentIntersectionToArcPoints(PointD[] lineOrArc, CommonSettings.SymbolEdge arcItem, PointD basePoint, PointD[] inter, double radius, bool arc, bool extendLine = false)
        {
            PointD[] iPoints = null;
            bool good = false;
            if (!arc) {
                iPoints = SurveyMaths.arc_line_intersection_points_to_array(lineOrArc[0], lineOrArc[1], arcItem.GetPointCentre(basePoint), arcItem.GetRadius(), 0.005);
            } else {
                iPoints = SurveyMaths.arc_arc_intersection_points_to_array(lineOrArc[2], arcItem.GetPointCentre(basePoint), radius, arcItem.GetRadius(), 0.005);
            }
            if (iPoints != null) {
                for (int ix = 0; ix < 2; ix++) {
                    if (iPoints.Length > ix && iPoints[ix] != null) {
                        bool intcptFound = arcItem.IsPointOnArc(iPoints[ix], basePoint);
                        if (intcptFound) {
                            intcptFound = arc ? SurveyMaths.IsPointOnArc(lineOrArc[0], lineOrArc[1], lineOrArc[2], iPoints[ix], false) : (extendLine || SurveyMaths.point_on_line(iPoints[ix], lineOrArc[0], lineOrArc[1]));
                            if (intcptFound) {
                                if (inter != null) {
                                    good = SetPointsOfIntersection(iPoints[ix], inter);
                                } else {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return good;
        }
        private bool SetPointsOfIntersection(PointD point, PointD[] inters)
        {
            if (inters[0].IsValidPoint() == false) {
                inters[0].Copy(point);
            } else {
                inters[1].Copy(point);
            }
            return true;
        }

        private double GetIntersectionPointAfterUnderCut(PointD perpOffsetPoint, PointD basePoint, PointD[] cutsIn)
        {
            PointD[] cuts = GetCutterUnderCutOrder(cutsIn[0], cutsIn[1]);
            bool offsetPlusSide = SetCutterSideForUnderCut(basePoint, cuts[0], cuts[1]);
            double bearing = cuts[0].BearingFrom(cuts[1]);
            PointD[] extendedPoints = new PointD[2] { new PointD(cuts[0]), new PointD(cuts[0]) };
            SurveyMaths.traverse(bearing, 10000, extendedPoints[0]);
            SurveyMaths.traverse(bearing, -10000, extendedPoints[1]);
            GetIntersectionPointAfterUnderCut(perpOffsetPoint, basePoint, extendedPoints[0], extendedPoints[1], offsetPlusSide);
            return Math.Abs(GeometryTools.PerpendicularOffset(perpOffsetPoint, extendedPoints[0], extendedPoints[1]));
        }
        private bool SetIntersectionPointForStraightEdges(PointD perpOffsetPoint, CutIndicatorBase ciData)
        {
            double shortest = perpOffsetPoint.Length(ciData.CurrentDisplayPosition);
            if (ciData.IsCloseToCurrentDisplayPosition(shortest)) {
                return false;
            }
            bool sameX = SurveyMaths.isequal(perpOffsetPoint.X, ciData.CurrentDisplayPosition.X, 0.1);
            bool sameY = SurveyMaths.isequal(perpOffsetPoint.Y, ciData.CurrentDisplayPosition.Y, 0.1);
            bool changed = false;
            PointD centre = ciData.CurrentCentre;
            if (sameX || sameY || !ciData.CurrentOffsetOnEdge) {
                foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges) {
                    if (symbolEdge.IsCircle) {
                        continue;
                    }
                    PointD[] pts = new PointD[2] { symbolEdge.GetPointFrom(centre), symbolEdge.GetPointTo(centre) };
                    for (int ix = 0; ix < 2; ix++) {
                        if (sameX || !ciData.CurrentOffsetOnEdge) {
                            if (SurveyMaths.isequal(pts[ix].X, ciData.CurrentDisplayPosition.X, 0.1) && pts[ix].Length(ciData.CurrentDisplayPosition) < shortest) {
                                if (!ciData.CurrentOffsetOnEdge) {
                                    perpOffsetPoint.Copy(pts[ix]);
                                } else {
                                    perpOffsetPoint.Y = pts[ix].Y;
                                }
                                shortest = perpOffsetPoint.Length(ciData.CurrentDisplayPosition);
                                changed = true;
                            }
                        } else if (sameY || !ciData.CurrentOffsetOnEdge) {
                            if (SurveyMaths.isequal(pts[ix].Y, ciData.CurrentDisplayPosition.Y, 0.1) && pts[ix].Length(ciData.CurrentDisplayPosition) < shortest) {
                                if (!ciData.CurrentOffsetOnEdge) {
                                    perpOffsetPoint.Copy(pts[ix]);
                                } else {
                                    perpOffsetPoint.X = pts[ix].X;
                                }
                                shortest = perpOffsetPoint.Length(ciData.CurrentDisplayPosition);
                                changed = true;
                            }
                        }
                    }
                }
            }
            return changed;
        }
        private void GetIntersectionPointAfterUnderCut(PointD perpOffsetPoint, PointD basePoint, PointD cut1, PointD cut2, bool offsetPlusSide)
        {
            double along = 0;
            double segLength = 0;
            double perp = 0;
            double perpOffset = 0;
            double largest = -9999;
            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges)
            {
                if (symbolEdge.IsCircle)
                {
                    continue;
                }
                if (symbolEdge.IsLine) {
                    PointD pt = symbolEdge.GetPointFrom(basePoint);
                    perpOffset = SurveyMaths.perpoffs(pt, cut1, cut2, ref along, ref segLength, ref perp);
                    if ((offsetPlusSide && perpOffset > 0) || (!offsetPlusSide && perpOffset < 0.001)) {
                        if (AcceptBestPointUnderCut(perpOffset, largest)) {
                            largest = Math.Abs(perpOffset);
                            perpOffsetPoint.Copy(pt);
                        }
                    }
                    pt = symbolEdge.GetPointTo(basePoint);
                    perpOffset = SurveyMaths.perpoffs(pt, cut1, cut2, ref along, ref segLength, ref perp);
                    if ((offsetPlusSide && perpOffset > 0) || (!offsetPlusSide && perpOffset < 0.001)) {
                        if (AcceptBestPointUnderCut(perpOffset, largest)) {
                            largest = Math.Abs(perpOffset);
                            perpOffsetPoint.Copy(pt);
                        }
                    }
                }
                if (symbolEdge.IsArc) {
                    AcceptArcCutPoint(symbolEdge, offsetPlusSide, ref largest, perpOffsetPoint, basePoint, cut1, cut2, true, 0.005, false);
                }
            }
        }
        private bool AcceptArcCutPoint(CommonSettings.SymbolEdge item, bool posSide, ref double distancelarge, PointD perpOffsetPoint, PointD basePoint, PointD cut1, PointD cut2, bool undercutOnly, double range, bool lockedVertex)
        {
            double along = 0;
            double segLength = 0;
            double perp = 0;
            double normalBearing = SurveyMaths.degrees(SurveyMaths.bearing(cut1, cut2) + 90);
            bool found = false;
            PointD centre = item.GetPointCentre(basePoint);
            PointD[] extendedPoints = new PointD[2] { new PointD(centre), new PointD(centre) };
            SurveyMaths.traverse(normalBearing, 99999, extendedPoints[0]);
            SurveyMaths.traverse(normalBearing, -99999, extendedPoints[1]);
            PointD[] iPoints = SurveyMaths.arc_line_intersection_points_to_array(extendedPoints[0], extendedPoints[1], centre, item.GetRadius(), 0.001);
            if (iPoints != null) {
                for (int ix = 0; ix < 2; ix++) {
                    if (iPoints[ix] == null || item.IsPointOnArc(iPoints[ix], basePoint) == false) {
                        continue;
                    }
                    double offset = SurveyMaths.perpoffs(iPoints[ix], cut1, cut2, ref along, ref segLength, ref perp);
                    if (!undercutOnly) {
                        if ((lockedVertex || (along > -range && along < segLength + range)) && AcceptBestPoint(Math.Abs(offset), distancelarge)) {
                            distancelarge = Math.Abs(offset);
                            perpOffsetPoint.Copy(iPoints[ix]);
                            found = true;
                        }
                    } else if ((posSide && offset > 0) || (!posSide && offset < 0.001)) {
                        if (along > -range && along < segLength + range && AcceptBestPointUnderCut(offset, distancelarge)) {
                            distancelarge = Math.Abs(offset);
                            perpOffsetPoint.Copy(iPoints[ix]);
                            found = true;
                        }
                    }
                }
            }
            return found;
        }
        private bool AcceptBestPointUnderCut(double dst, double distancelarge)
        {
            return Math.Abs(dst) > distancelarge;
        }
        private bool AcceptBestPoint(double dst, double distancelarge)
        {
            return dst < distancelarge;
        }

        /// <summary>
        /// override the offset distance and point saving
        /// </summary>
        /// <param name="data"></param>
        /// <param name="undercut"></param>
        /// <param name="vert"></param>
        /// <param name="calcDistance"></param>
        /// <param name="offsetDistanceInput"></param>
        private void AcceptOffsetDistanceOverride(PointD data, bool undercut, int vert, bool calcDistance, double offsetDistanceInput)
        {
            cutPointPositionsByVertex.Clear();
            if (AcceptOffsetDistance(data.X, data.Y, 4, undercut, vert, calcDistance, offsetDistanceInput)) {
                SaveLastOffsetPositionAndLockVertex(data, vert);
            }
        }
        private bool AcceptOffsetDistance(PointD data, int logIx, bool undercut, int vert, bool calcDistance, double offsetDistance)
        {
            return AcceptOffsetDistance(data.X, data.Y, logIx, undercut, vert, calcDistance, offsetDistance);
        }
        private bool AcceptOffsetDistance(double x, double y, int logIx, bool undercut, int vert, bool calcDistance, double offsetDistanceInput)
        {
            int[] backForwIdentity = new int[2];
            double tempOffsetDist = calcDistance ? currentTargetPath.GetDistanceFrom(x, y, backForwIdentity) : offsetDistanceInput;

            bool atocp = false;
            CutPosition lastUsedPos = null;
            if (cutPointPositionsByVertex.ContainsKey(vert))
            {
                lastUsedPos = cutPointPositionsByVertex[vert];
                if (undercut) {
                    atocp = SurveyMaths.isgreaterthanandnotequal(Math.Abs(tempOffsetDist), Math.Abs(lastUsedPos.DistanceDirect));
                } else {
                    atocp = SurveyMaths.islessthanandnotequal(tempOffsetDist, lastUsedPos.DistanceDirect);
                    if (!atocp && SurveyMaths.isequal(tempOffsetDist, lastUsedPos.DistanceDirect))
                    {
                        if (IsLockedVertexSet) {
                            if (!SurveyMaths.iszero(Nav.TargetMidpointOffsetDistanceTaken) && Nav.TargetMidpointOffsetDistance < Nav.TargetMidpointOffsetDistanceTaken) {
                                atocp = true;
                                Nav.TargetMidpointOffsetDistanceTaken = Nav.TargetMidpointOffsetDistance;
                            } else if (Nav.IsTargetCloser(lastUsedPos.GetPointD(), x, y)) {
                                atocp = true;
                            }
                        } else if (lastUsedPos.GetPointD().Length(x, y) > 0.001) {
                            atocp = true;
                        }
                    }
                }
                lastOffsetDistance = lastUsedPos.DistanceDirect;
            }
            else
            {
                lastUsedPos = new CutPosition(x, y, vert, tempOffsetDist, backForwIdentity[0], backForwIdentity[1]);
                cutPointPositionsByVertex.Add(vert, lastUsedPos);
                lastOffsetDistance = tempOffsetDist;
                atocp = true;
                lastUsedPos.SetVertexPoint(currentTargetPath.GetVertex(vert));
            }

            if (atocp == false) {
                // we want the offset setting for underCut - but still check the data
                if (IsLockedVertexSet) {
                    return false;
                } else {
                    if (!undercut) {
                        if (tempOffsetDist > Nav.StepWindowDouble * 4) {
                            return false;
                        }
                    }
                    if (chosenOffsetIsPerpendicular == false) {
                        return false;
                    }
                }
            } else {
                if (SurveyMaths.iszero(Nav.TargetMidpointOffsetDistanceTaken) && SurveyMaths.iszero(Nav.TargetMidpointOffsetDistance) == false) {
                    Nav.TargetMidpointOffsetDistanceTaken = Nav.TargetMidpointOffsetDistance;
                }
            }
            lastUsedPos.IsSegmentPerpendicular = chosenOffsetIsPerpendicular;
            if ((atocp || IsLockedVertexSet) | undercut) {
                if (undercut) {
                    if (atocp || lastOffsetDistance > Nav.StepWindowDouble) {
                        lastOffsetDistanceLogIX = logIx + 100;
                        lastUsedPos.DistanceDirect = lastOffsetDistance = tempOffsetDist;
                        lastUsedPos.SetPosition(x, y);
                        return true;
                    } else if (SurveyMaths.isgreaterthanandnotequal(tempOffsetDist, lastOffsetDistance)) {
                        lastOffsetDistanceLogIX = logIx + 200;
                        lastUsedPos.DistanceDirect = lastOffsetDistance = tempOffsetDist;
                        lastUsedPos.SetPosition(x, y);
                        return true;
                    }
                } else if (!undercut) {
                    if (IsLockedVertexSet) {
                        lastOffsetDistanceLogIX = logIx + 300;
                        lastUsedPos.DistanceDirect = lastOffsetDistance = tempOffsetDist;
                        lastUsedPos.SetPosition(x, y);
                        return true;
                    } else if (SurveyMaths.iszero(Nav.StepWindowDouble) || atocp) {
                        if (atocp) {
                            lastUsedPos.DistanceDirect = lastOffsetDistance = tempOffsetDist;
                            lastOffsetDistanceLogIX = logIx + 400;
                            lastUsedPos.SetPosition(x, y);
                            lastUsedPos.IsSegmentPerpendicular = chosenOffsetIsPerpendicular;
                            return true;
                        }
                    } else {
                        if (tempOffsetDist < Nav.StepWindowDouble * 2 || lastOffsetDistance > 99990) {
                            lastUsedPos.DistanceDirect = lastOffsetDistance = tempOffsetDist;
                            lastOffsetDistanceLogIX = logIx + 500;
                            lastUsedPos.SetPosition(x, y);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private int SaveLastOffsetAndPosition(double x, double y, int vert)
        {
            return SaveLastOffsetAndPosition(x, y, vert, true);
        }
        private int SaveLastOffsetPositionAndLockVertex(PointD point, int vert)
        {
            return SaveLastOffsetAndPosition(point.X, point.Y, vert, false);
        }
        private int SaveLastOffsetAndPosition(double x, double y, int vert, bool resetFlagOn)
        {
            if (SurveyMaths.iszero(Nav.StepWindowDouble) == false && lastOffsetDistance > Nav.StepWindowDouble * 2) {
                // disabled for virtual != actual mouse move -- done in tracker cut2 now
                return vert;
            }
            bool save = true;
            if (cutPointPositions.Count > 10)
            {
                CutPosition lastUsedPos = cutPointPositions[cutPointPositions.Count - 1];
                lastUsedPos.X = x;
                lastUsedPos.Y = y;
                lastUsedPos.Vertex = vert;
                lastUsedPos.LogIX = lastOffsetDistanceLogIX;
                lastUsedPos.IsSegmentPerpendicular = chosenOffsetIsPerpendicular;
                if (resetFlagOn) {
                    lastUsedPos.VertMustBeResetFlag = -1;
                } else {
                    lastUsedPos.VertMustBeResetFlag = vert;
                }
                return vert;
            } else if (cutPointPositions.Count > 0 && chosenOffsetIsPerpendicular == false) {
                foreach (CutPosition pos in cutPointPositions) {
                    if (pos.Vertex == vert && pos.IsSegmentPerpendicular) {
                        save = false;
                        break;
                    }
                }
            }
            if (save)
            {
                CutPosition newPos = new CutPosition(x, y, vert, lastOffsetDistance, 0, 0);
                newPos.IsSegmentPerpendicular = chosenOffsetIsPerpendicular;
                if (vert != -1) {
                    newPos.SetVertexPoint(currentTargetPath.GetVertex(vert));
                }
                newPos.LogIX = lastOffsetDistanceLogIX;
                if (resetFlagOn) {
                    newPos.VertMustBeResetFlag = -1;
                } else {
                    newPos.VertMustBeResetFlag = vert;
                }
                cutPointPositions.Add(newPos);
            }
            return vert;
        }
        private int GetBestOffsetPosition(PointD point, int vertex, PointD cutterTipPosition)
        {
            if (cutPointPositions.Count == 0 && cutPointPositionsByVertex.Count == 0)
            {
                return -1;
            }
            double dist;
            double dist2;
            int found;
            int found2;
            int count;

            if (cutPointPositions.Count > 1) {
                dist = -9999;
                dist2 = -9999;
                found = 0;
                found2 = -1;
                count = 0;
                while (found != -1 && cutPointPositions.Count > 1) {
                    found = -1;
                    while (count < cutPointPositions.Count) {
                        if (count == 0)
                        {
                            dist = cutPointPositions[count].DistanceDirect;
                            dist2 = cutterTipPosition.Length(cutPointPositions[count].GetPointD());
                            found2 = count;
                            count++;
                        }
                        else
                        {
                            if (SurveyMaths.isequal(cutPointPositions[count].DistanceDirect, dist)) {
                                if (dist2 < cutterTipPosition.Length(cutPointPositions[count].GetPointD())) {
                                    found = count;
                                } else {
                                    found = found2;
                                }
                            }
                            if (found != -1) {
                                cutPointPositions.RemoveAt(found);
                                break;
                            }
                            count++;
                        }
                    }
                }
            }

            if (cutPointPositions.Count == 0 || (cutPointPositions.Count > 0 && cutPointPositionsByVertex.Count > 0))
            {
                if (cutPointPositionsByVertex.ContainsKey(vertex))
                {
                    point.Copy(cutPointPositionsByVertex[vertex].GetPointD());
                    return vertex;
                } else {
                    if (cutPointPositionsByVertex.Count == 1)
                    {
                        point.Copy(cutPointPositionsByVertex.Values[0].GetPointD());
                        return cutPointPositionsByVertex.Values[0].Vertex;
                    }
                    if (cutPointPositionsByVertex.Count > 1)
                    {
                        VetCutPointPositionsByVertex();
                        point.Copy(cutPointPositionsByVertex.Values[0].GetPointD());
                        return cutPointPositionsByVertex.Values[0].Vertex;
                    }
                }
            } 
            found = -1;
            double small = 999999;
            if (UnderCutNow)
            {
                small *= -1;
            }
            foreach (CutPosition pos in cutPointPositions)
            {
                if (UnderCutNow == false)
                {
                    if (pos.DistanceDirect < small || SurveyMaths.isequal(pos.DistanceDirect, small))
                    {
                        point.Copy(pos.X, pos.Y);
                        found = IsLockedVertexSet || pos.IsSegmentPerpendicular ? pos.Vertex : -1;
                        small = pos.DistanceDirect;
                    }
                } else if (Math.Abs(pos.DistanceDirect) > small || SurveyMaths.isequal(Math.Abs(pos.DistanceDirect), small)) {
                    point.Copy(pos.X, pos.Y);
                    found = pos.Vertex;
                    small = Math.Abs(pos.DistanceDirect);
                }
            }

            if (cutPointPositionsByVertex.Count > 1) {
                ArrayList removeKeys = new ArrayList();
                foreach (int key in cutPointPositionsByVertex.Keys) {
                    removeKeys.Add(key);
                }
                for (int ix = 0; cutPointPositionsByVertex.Count > 1 && ix < removeKeys.Count; ix++) {
                    int key = (int)removeKeys[ix];
                    if (cutPointPositionsByVertex[key].GetPointD().IsEqual(point) == false && key != found) {
                        cutPointPositionsByVertex.Remove(key);
                    }
                }
            }

            return found;
        }
        /// <summary>
        /// update the tracker approximate symbol position based on cuttertype : circular false - whisker : text entity or drawpath!
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="currentCentre"></param>
        /// <returns>the array as a ptrs : dynamic allocation for arraylist : NoPoints to copy -- used in CIC mouse move</returns>
        public ArrayList GetTrackerEntities(DrawAreaControl drawArea, PointD currentCentre)
        {
            if (cutterType == CutterTypes.Unknown || toolEdges == null) {
                return null;
            }
            Entity en = null;
            PointD diff = new PointD(currentCentre.X - lastCurrentCentre.X, currentCentre.Y - lastCurrentCentre.Y);
            lastCurrentCentre.Copy(currentCentre);
            if (TrackerEntities.Count != 0 && ((Entity)TrackerEntities[0]).Deleted) {
                TrackerEntities.Clear();
            }
            if (TrackerEntities.Count == 0) {
                en = new DrawPolyline(drawArea, false, true, true, false);
                en.SetFillColor(CommonSettings.CStools.GetRGB(fillColorRGB));
                en.SetId(drawArea);
                TrackerEntities.Add(en);
                int pointIX = 0;
                foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges) {
                    if (symbolEdge.IsCircle) {
                        continue;
                    }
                    if (pointIX == 0) {
                        en.AddPoint(pointIX, symbolEdge.GetPointFrom(currentCentre));
                        pointIX++;
                    }
                    en.AddPoint(pointIX, symbolEdge.GetPointTo(currentCentre));
                    pointIX++;
                }
            } else {
                foreach (Entity en2 in TrackerEntities) {
                    en2.Move(diff.X, diff.Y);
                }
                return ShowCutPath ? TrackerEntities : null;
            }
            return TrackerEntities;
        }

        private void SetCompassIntersectionPointsAndExtentsPoints(PointD currentCentre, PointD vertexPoint)
        {
            if (Nav != null) {
                Nav.TargetMidpointOffsetDistanceTaken = 0;
                bool hasRadiusedVertexs = false;
                PointD[] compassPoints = GetCompassIntersectionPoints(currentCentre, out hasRadiusedVertexs);
                if (compassPoints != null && hasRadiusedVertexs) {
                    Nav.SetExtentsPoints(GetExtentsPoints(compassPoints, currentCentre));
                } else {
                    Nav.SetExtentsPoints(null);
                }

                Nav.SetTargetPoint(currentCentre, vertexPoint);
            }
        }
        public PointD[] GetExtentsPoints(PointD[] compassPoints, PointD currentCentre) {
            PointD[] pts = new PointD[4] {
                new PointD(),
                new PointD(),
                new PointD(),
                new PointD()
            };
            for (int ix = 0; ix < 4; ix++) {
                pts[ix].Copy(currentCentre);
                SurveyMaths.traverse(180 + (90 * ix), 99999, pts[ix]);
            }
            for (int ix = 0; ix < 4; ix++) {
                foreach (PointD pt in compassPoints) {
                    switch (ix) {
                        case 0: {
                                if (pt.X < pts[ix].X) {
                                    pts[ix].X = pt.X;
                                }
                                if (pt.Y > pts[ix].Y) {
                                    pts[ix].Y = pt.Y;
                                }
                                break;
                            }
                        case 1: {
                                if (pt.X > pts[ix].X) {
                                    pts[ix].X = pt.X;
                                }
                                if (pt.Y > pts[ix].Y) {
                                    pts[ix].Y = pt.Y;
                                }
                                break;
                            }
                        case 2: {
                                if (pt.X > pts[ix].X) {
                                    pts[ix].X = pt.X;
                                }
                                if (pt.Y < pts[ix].Y) {
                                    pts[ix].Y = pt.Y;
                                }
                                break;
                            }
                        case 3: {
                                if (pt.X < pts[ix].X) {
                                    pts[ix].X = pt.X;
                                }
                                if (pt.Y < pts[ix].Y) {
                                    pts[ix].Y = pt.Y;
                                }
                                break;
                            }
                    }
                }
            }
            return pts;
        }

        public PointD[] GetCompassIntersectionPoints(PointD currentCentre, out bool hasRadiusedVertexs) {
            PointD[] dPoints = new PointD[4] {
                new PointD(),
                new PointD(),
                new PointD(),
                new PointD()
            };
            PointD fPoint = new PointD(currentCentre);
            double bearing = 0;
            bool symTopLeft = SymRegularTopLeft;
            hasRadiusedVertexs = false;

            if (cutterType == CutterTypes.Unknown || toolEdges == null) { // return circle cutter entity
                for (int ix = 0; ix < 4; ix++) {
                    dPoints[ix].Copy(fPoint);
                    SurveyMaths.traverse(bearing + (90 * ix), GetDiameter(), dPoints[ix]);
                }
                return dPoints;
            }

            // set initials
            for (int ix = 0; ix < 4; ix++) {
                dPoints[ix].Copy(fPoint);
                SurveyMaths.traverse(180 + (90 * ix), 99999, dPoints[ix]);
            }

            foreach (CommonSettings.SymbolEdge symbolEdge in toolEdges) {
                if (symbolEdge.IsCircle)
                {
                    continue;
                }
                if (symbolEdge.IsArc) {
                    PointD centre = symbolEdge.GetPointCentre(fPoint);
                    double radius = symbolEdge.GetRadius();
                    // solve circle segment
                    FindFarthestCardinalPoint(fPoint, centre.X - radius, centre.Y, dPoints, symTopLeft);  // left
                    FindFarthestCardinalPoint(fPoint, centre.X + radius, centre.Y, dPoints, symTopLeft);  // right
                    FindFarthestCardinalPoint(fPoint, centre.X, centre.Y - radius, dPoints, symTopLeft);  // bottom
                    FindFarthestCardinalPoint(fPoint, centre.X, centre.Y + radius, dPoints, symTopLeft);  // top
                    hasRadiusedVertexs = true;
                } else {
                    // solve cut edges
                    if (SurveyMaths.isequal(symbolEdge.Y1, symbolEdge.Y2)) {  // horizontal
                        if (symTopLeft) {
                            if (symbolEdge.X1 < symbolEdge.X2) {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointFrom(fPoint), dPoints, symTopLeft);
                            } else {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointTo(fPoint), dPoints, symTopLeft);
                            }
                        } else {
                            if (symbolEdge.X1 < symbolEdge.X2) {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointTo(fPoint), dPoints, symTopLeft);
                            } else {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointFrom(fPoint), dPoints, symTopLeft);
                            }
                        }
                    } else if (SurveyMaths.isequal(symbolEdge.X1, symbolEdge.X2)) {  // vertical
                        if (symTopLeft) {
                            if (symbolEdge.Y1 > symbolEdge.Y2) {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointFrom(fPoint), dPoints, symTopLeft);
                            } else {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointTo(fPoint), dPoints, symTopLeft);
                            }
                        } else {
                            if (symbolEdge.Y1 < symbolEdge.Y2) {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointTo(fPoint), dPoints, symTopLeft);
                            } else {
                                FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointFrom(fPoint), dPoints, symTopLeft);
                            }
                        }
                    } else { // angled
                        FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointFrom(fPoint), dPoints, symTopLeft);
                        FindFarthestCardinalPoint(fPoint, symbolEdge.GetPointTo(fPoint), dPoints, symTopLeft);
                    }
                }
            }
            return dPoints;
        }
        void FindFarthestCardinalPoint(PointD basePoint, PointD pt, PointD[] cardinalPoints, bool topLeft) {
            FindFarthestCardinalPoint(basePoint, pt.X, pt.Y, cardinalPoints, topLeft);
        }
        void FindFarthestCardinalPoint(PointD basePoint, double ptX, double ptY, PointD[] cardinalPoints, bool topLeft) {
            if (ptY > basePoint.Y) {
                if (SurveyMaths.isgreaterthanandnotequal(ptY, cardinalPoints[0].Y)) {
                    cardinalPoints[0].Copy(ptX, ptY);
                }
            }
            if (ptX > basePoint.X) {
                if (SurveyMaths.isgreaterthanandnotequal(ptX, cardinalPoints[1].X)) {
                    cardinalPoints[1].Copy(ptX, ptY);
                }
            }
            if (ptY < basePoint.Y) {
                if (SurveyMaths.islessthanandnotequal(ptY, cardinalPoints[2].Y)) {
                    cardinalPoints[2].Copy(ptX, ptY);
                }
            }
            if (ptX < basePoint.X) {
                if (SurveyMaths.islessthanandnotequal(ptX, cardinalPoints[3].X)) {
                    cardinalPoints[3].Copy(ptX, ptY);
                } else if (SurveyMaths.isequal(ptX, cardinalPoints[3].X)) {
                    if (topLeft && SurveyMaths.isgreaterthanandnotequal(ptY, cardinalPoints[3].Y)) {
                        cardinalPoints[3].Copy(ptX, ptY);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region locked vertex code manager
        /// <summary>
        /// locates single for point (normal) or multiple for undercut
        /// </summary>
        /// <param name="vert"></param>
        /// <param name="clickPoint"></param>
        /// <param name="func"></param>
        /// <param name="distFrom"></param>
        /// <returns></returns>
        public bool SetLockedVertexByMouse(int vert, PointD clickPoint, string func, double distFrom)
        {
            bool auto = func.Contains("Auto");
            PointD actual = new PointD(clickPoint);
            double tol = distFrom;
            if (auto) {
                tol = GetGuideBoxRadius();
                actual = new PointD(GetGuideBoxCentre(clickPoint, lastCurrentCentre));
                int vert2 = -1;
                if (IsCutterCircular) {
                    vert2 = CurrentDrawnPath.GetNearestVertex(actual, tol);
                } else {
                    vert2 = currentTargetPath.GetNearestVertex(actual, tol);
                }
                if (vert2 == -1) {
                    return false;
                }
                PointD vertVal = null;
                if (IsCutterCircular) {
                    vertVal = CurrentDrawnPath.GetVertex(vert2);
                } else {
                    vertVal = currentTargetPath.GetVertex(vert2);
                }
                if (IsInGuideBox(vertVal, actual) == false) {
                    return false;
                }
                vert = vert2;
            }
            AllPathSearch = false;
            if (!IsMill) {
                double[] bearings = currentTargetPath.GetNearestLineBearingFromVertex(ref vert, clickPoint, actual, ref LockedID, auto, tol);
                if (vert == -1) {
                    return false;
                }
                int bearingLockCount = auto ? 2 : 1;
                if (bearingLockCount == 2) {
                    double boxwidth = GetGuideBoxWidth()/2;
                    double[] offSet = GetLockedSegmentOffsets(bearings, vert, clickPoint);
                    if (offSet[0] < boxwidth && offSet[1] > boxwidth) {
                        bearingLockCount = 1;
                    }
                }
                SetLockedVertex(vert, bearings, auto, bearingLockCount);
            }
            ResetOffsetPoint = true;
            return true;
        }
        public PointD GetBestClickPoint(int vert, PointD clickPoint)
        {
            if (IsLatheAndCircular)
            {
                return currentTargetPath.GetPerpIntersectionPoint(clickPoint);
            }
            return clickPoint;
        }
        public void ClearTempLockedVertex()
        {
            if (Nav != null)
            {
                Nav.ClearTempLockedVertex();
            }
        }
        public void SetTempLockedVertex(CutIndicatorBase ciData)
        {
            if (Nav != null) {
                Nav.SetTempLockedVertex(ciData.VertexFinal, ciData.CrashBearingOverride, CurrentTargetPath);
            }
        }
        public void SetLockedVertex(int vert, double[] bearings, bool auto, int number)
        {
            ClearCircleSearch();
            LockedHard = !auto;
            LockedVertexClosed = vert;
            if (vert == 0 && currentTargetPath.IsClosed) {  // can only set against last for closed path
                LockedVertexClosed = currentTargetPath.Count - 1;
            }
            LockedCount = 0;
            LockedCountMax = number;
            LockedVertexBearing1 = bearings[0];
            LockedVertexBearing2 = number == 1 ? bearings[0] : bearings[1];
            LockedBearingIndex = 1;
            ClickLock = true;
            if (Nav != null) {
                Nav.SetLockedVertexByMouse(vert, bearings, currentTargetPath, LockedHard, null);
            }
        }
        public void UpdateLockedVertex(PointD position)
        {
            UpdateLockedVertex(position, false);
        }
        public void UpdateLockedVertex(PointD position, bool perpAndClose)
        {
            if (IsLockedVertexSet) {
                if (LockedCount == 2 && LockedCountMax == 2) {
                    double[] bearings = GetLockedSegmentOffsets(new double[2] { LockedVertexBearing1, LockedVertexBearing2 }, Nav.LockedVertex, position);
                    if (Nav != null) {
                        LockedBearingIndex = bearings[0] < bearings[1] ? 1 : 2;
                        Nav.SetLockedVertexByMouse(Nav.LockedVertex, new double[2] { LockedVertexBearing1, LockedVertexBearing2 }, currentTargetPath, IsLockedVertexSetHard, position);
                    }
                } else if (LockedCount == 1) {
                    if (Nav != null) {
                        Nav.SetLockedVertexByMouse(Nav.LockedVertex, GetLockedVertexBearing(), currentTargetPath, IsLockedVertexSetHard, position);
                        if (perpAndClose) {
                            Nav.UpdateLockedVertex(position);
                        }

                    }
                }
            }
        }
        public PointD GetLockedVertexPointD()
        {
            if (IsLockedVertexSet == false) {
                return null;
            }
            if (!IsMill) {
                return CurrentTargetPath.GetVertex(Nav.LockedVertex);
            }
            return CurrentDrawnPath.GetVertex(Nav.LockedVertex);
        }
        /// <summary>
        /// an single or double entry array with representative of actual locked vertex offets from the position
        /// </summary>
        /// <param name="bearings"></param>
        /// <param name="vert"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public double[] GetLockedSegmentOffsets(double[] bearings, int vert, PointD position)
        {
            PointD vtx = currentTargetPath.GetVertex(vert);
            PointD[] lb1 = new PointD[4] {
                new PointD(vtx),
                new PointD(vtx),
                new PointD(vtx),
                new PointD(vtx)
            };
            SurveyMaths.traverse(bearings[0], 99999, lb1[0]);
            SurveyMaths.traverse(bearings[0], -99999, lb1[1]);
            SurveyMaths.traverse(bearings[1], 99999, lb1[2]);
            SurveyMaths.traverse(bearings[1], -99999, lb1[3]);

            double offSet1 = Math.Abs(GeometryTools.PerpendicularOffset(position, lb1[0], lb1[1]));
            double offSet2 = Math.Abs(GeometryTools.PerpendicularOffset(position, lb1[2], lb1[3]));
            return new double[2] { offSet1, offSet2 };
        }
        public void ClearLockedVertex(bool hardClear)
        {
            if (hardClear || LockedHard == false)
            {
                LockedHard = false;
                AllPathSearch = false;
                LockedVertexClosed = -1;
                LockedCount = 0;
                LockedVertexBearing1 = 0;
                LockedVertexBearing2 = 0;
                ClickLock = false;
                if (Nav != null) {
                    Nav.ClearLockedVertexByMouse();
                }
            }
        }
        public bool LockedVertexMatchesSegment(double bearing)
        {
            if (IsLockedVertexSet == false) {
                return false;
            }
            if (SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearing1)) {
                return true;
            } else if (LockedCountMax == 2 && SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearing2)) {
                return true;
            }
            return false;
        }
        public bool IsLockedSegment(long id)
        {
            if (LockedSegmentIDs.Count > 0) {
                foreach (long segmentId in LockedSegmentIDs) {
                    if (segmentId == id) {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool IsOnLockedBearingAny(CutPosition pos)
        {
            if (pos.IsVertexInSegment(LockedID) == false) {
                return false;
            }
            return IsOnLockedBearingAny(pos.BearingTravel, 1);
        }
        public bool IsOnLockedBearing(double BearingLineSegment, double grace = 10)
        {
            return SurveyMaths.issamebearingbothdirections(GetLockedVertexBearing(), BearingLineSegment, grace);
        }
        public bool IsOnLockedBearingAny(double BearingLineSegment, double grace = 10)
        {
            if (SurveyMaths.issamebearingbothdirections(GetLockedVertexBearing(), BearingLineSegment, grace)) {
                return true;
            }
            return LockedCount == 2 && (SurveyMaths.issamebearingbothdirections(LockedVertexBearing1, BearingLineSegment, grace) ||
                SurveyMaths.issamebearingbothdirections(LockedVertexBearing2, BearingLineSegment, grace));
        }
        public void SetLockedVertexSingle(double bearing)
        {
            LockedCount = 1;
            LockedBearingIndex = 1;
            if (SurveyMaths.issamebearingbothdirectionsDgs(bearing, LockedVertexBearing2)) {
                LockedVertexBearing1 = LockedVertexBearing2;
            }
        }
        public void SetLockedVertextCount(long id)
        {
            if (LockedCount == 0) {
                LockedSegmentIDs.Clear();
            }
            LockedCount++;
            LockedSegmentIDs.Add(id);
        }
        public int GetLockedVertex()
        {
            return IsLockedVertexSet ? Nav.LockedVertex : -1;
        }
        public double GetLockedVertexBearing(double brgin) {
            double lockedMidBearing = GetLockedVertexBearing();
            if (SurveyMaths.issamebearingbothdirections(brgin, lockedMidBearing, 0.5)) { // if bearings are close use the oncomning bearing
                return brgin;
            }
            return lockedMidBearing;
        }
        public double GetLockedVertexBearingEitherDirection()
        {
            double bearing = GetLockedVertexBearing();
            if (Nav.VertexTravelForward == false) {
                return bearing;
            } else {
                return SurveyMaths.degrees(bearing + 180);
            }
        }
        public double GetLockedVertexBearing()
        {
            if (IsLockedVertexTempSet == false) {
                return LockedBearingIndex != 1 ? LockedVertexBearing2 : LockedVertexBearing1;
            } else {
                return Nav.LockedVertexBearing;
            }
        }
        public double GetLockedVertexBearingByDirection()
        {
            if (Nav.VertexTravelForward == false) {
                return SurveyMaths.degrees(GetLockedVertexBearing() + 180);
            }
            return GetLockedVertexBearing();
        }
        public bool IsLockedVertexFinished(float travelBearing, CutIndicatorBase ciData)
        {
            if (ciData.IsCrashApproaching(ciData.DistanceDirect) && Nav.IsLockedVertexHard == false && !ciData.IsLockedVertexContiguose(Nav.LockedVertex)) {
                return true;
            }
            if (!ciData.IndicatorVisible && ciData.IsTurnLockBearingSet) {
                return true;
            }
            double trueOffset = ciData.GetTrueOffset();
            double offsetDistance = ciData.OffsetDistance;
            bool finished = ciData.GetLockedVertexPositionClear();
            if (SurveyMaths.iszero(Nav.GuideBoxWidth)) {
                Nav.GuideBoxWidth = GetGuideBoxWidth();
            }
            if (IsLockedVertexSet) {
                UpdateLockedVertex(ciData.CurrentOffset, ciData.IsSegmentPerpAndClose());
                if (Nav.IsLockedVertexLost) {
                    finished = ciData.SetLockedVertexPositionReason("IsLockedVertexLost");
                } else {
                    if (Nav.IsLockDistanceFinished(ciData.CurrentOffset)) {
                        ciData.SetLockedVertexPositionReason("DistanceTravelOver");
                        return true;
                    }
                    if (ciData.RedrawNowLockedVertex) {
                        if ((ciData.IsCrashArrowVisible && !ciData.CrashArrowLeave) || ciData.IsCrashApproaching()) {
                            finished = ciData.SetLockedVertexPositionReason("RedrawNowLockedVertex-1");
                        } else {
                            ciData.RedrawNowLockedVertex = false;
                        }
                    }
                    bool closeBy = ciData.IsCrashApproaching() ||
                        (ciData.RedrawNowLockedVertex && (ciData.IsOffsetPerpendicularAndCloseBy1 || ciData.IsOffsetPerpendicularAndCloseBy2));
                    if (closeBy || !IsCourseChangingLockedVertex(travelBearing)) {
                        if (closeBy && IsGuideBoxCloseToGeometry(trueOffset)) {
                            if (ciData.RedrawNowLockedVertex) {
                                finished = ciData.SetLockedVertexPositionReason("RedrawNowLockedVertex-2");
                            } else {
                                ciData.RedrawNowLockedVertex = false;
                            }
                        }
                    } else if (LockedHard) {
                        if (IsLockedVertexReadyToRelease(offsetDistance, LockedHard)) {
                            finished = ciData.SetLockedVertexPositionReason("ReadyToRelease");
                        }
                    } else if (IsLockedVertexReadyToRelease(offsetDistance, LockedHard)) {
                        finished = ciData.SetLockedVertexPositionReason("ReadyToRelease");
                    } else if (Math.Abs(offsetDistance) > ciData.StepDistance * 3.5) {
                        if (ciData.UnderCutNow || IsLockedVertexSetSoft) {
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
        private bool IsCourseChanging(float travelBearing, float fixedBearing)
        {
            float tolerance = 5f;
            if ((SurveyMaths.delta_brg_signed(travelBearing, fixedBearing) > -tolerance && SurveyMaths.delta_brg_signed(travelBearing, fixedBearing) < tolerance) ||
                (SurveyMaths.delta_brg_signed(travelBearing, SurveyMaths.degrees(fixedBearing + 180f)) > -tolerance &&
                 SurveyMaths.delta_brg_signed(travelBearing, SurveyMaths.degrees(fixedBearing + 180f)) < tolerance)) {
                return false;
            }
            return true;
        }
        public bool IsGuideBoxCloseToGeometry(double offsetDistance)
        {
            if (SetTheGuideBoxWidth()) {
                if (Math.Abs(offsetDistance) > Nav.GuideBoxWidth) {
                    return false;
                }
                return Math.Abs(offsetDistance) < Nav.GuideBoxWidth / 8;
            }
            return true;
        }
        public bool IsLockedVertexReadyToRelease(double offsetDistance, bool lockedHard)
        {
            if (SetTheGuideBoxWidth()) {
                double factor = lockedHard ? 2 : 0.8;
                if (Math.Abs(offsetDistance) > Nav.GuideBoxWidth * factor) {
                    if (guideBoxPositionChange == null) {
                        guideBoxPositionChange = new PositionChange(offsetDistance);
                        return false;
                    }
                    if (guideBoxPositionChange.IsApproaching(offsetDistance)) {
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
        private bool SetTheGuideBoxWidth()
        {
            if (Nav != null) {
                if (SurveyMaths.iszero(Nav.GuideBoxWidth)) {
                    Nav.GuideBoxWidth = GetGuideBoxWidth();
                }
                return true;
            }
            return false;
        }
        #endregion

        #region circle select
        public void ClearCircleSearch() {
            CircleSearchId = CircleSearchEntityId = -1;
        }
        public bool SetNearestCircleOrArc(DrawAreaControl drawArea, PointD centreFound, PointD cutterCentre, double offsetDistance) {
            LoadCircles(drawArea);
            if (IsLastTouchPosSet) {
                return CircleSearchEntityId == -1 || GetLastTouchCount() != 5 ? false : SetNearestCircleOrArc(centreFound, cutterCentre, offsetDistance, false, false);
            } else {
                return SetNearestCircleOnly(centreFound, cutterCentre, offsetDistance);
            }
        }
        public bool SetNearestCircleOnly(PointD centreFound, PointD cutterCentre, double offsetDistance)
        {
            return SetNearestCircleOrArc(centreFound, cutterCentre, offsetDistance, false, true);
        }
        public bool SetNearestCircleOrArc(PointD centreFound, PointD cutterCentre, double offsetDistance, bool finger, bool circlesOnly)
        {
            long foundIt = -1;
            double searchDistance = offsetDistance;
            if (finger) {
                ClearCircleSearch();
            }
            WorldPoint[] viewExtents = DrawControlManager.GetWorldPolygonSides(new PointW(cutterCentre.X - searchDistance, cutterCentre.Y - searchDistance), new PointW(cutterCentre.X + searchDistance, cutterCentre.Y + searchDistance));
            foreach (Draw2PointArc item in CircleSearchCentrePoints) {
                if (circlesOnly && item.IsCircle() == false) {
                    continue;
                }
                PointD cent = item.GetPointD(Tool.ARC_CENTRE);
                if (!finger) {
                    if (SurveyMaths.distance(cent, cutterCentre) < offsetDistance) {
                        foundIt = item.ID;
                    }
                }
                if (finger && foundIt == -1) {
                    PointD[] pts = new PointD[3] { new PointD(item.GetPointD(Tool.ARC_FROM)), new PointD(item.GetPointD(Tool.ARC_TO)), new PointD(item.GetPointD(Tool.ARC_CENTRE)) };
                    if (GeometryTools.ArcCutsPoly(viewExtents, pts[0].X, pts[0].Y, pts[1].X, pts[1].Y, pts[2].X, pts[2].Y)) {
                        foundIt = item.ID;
                    }
                }
                if (foundIt != -1) {
                    if (centreFound != null) {
                        centreFound.Copy(cent);
                    }
                    if (!finger) {
                        break;
                    }
                    SetLastTouch(foundIt, true);
                    CircleSearchEntityId = foundIt;
                    break;
                }
            }
            return foundIt != -1;
        }
        #endregion

        public bool IsLastTouchNew(long id)
        {
            return lastTouchPos == null || lastTouchPos.ID != id;
        }
        public bool IsLastMillTouchSet()
        {
            return lastTouchPos != null && IsMill;
        }
        public int GetLastTouchCount()
        {
            if (lastTouchPos != null) {
                return lastTouchPos.TouchCount;
            }
            return 1;
        }
        public void ClearLastTouch()
        {
            lastTouchPos = null;
            LineSearchPoints = null;
        }
        public int SetLastTouch(Entity en)
        {
            CircleSearchEntityId = -1;
            LineSearchPoints = en.GetAllPointNos();
            return SetLastTouch(en, false);
        }
        public int SetLastTouch(Entity en, bool arc)
        {
            int count = SetLastTouch(en.ID, arc);
            if (en.GetType() == typeof(DrawLine))
            {
                lastTouchPos.UpdateTouchPoints(en.GetPointD(0), en.GetPointD(1));
            }
            return count;
        }
        public PointD GetTouchClickPoint()
        {
            return lastTouchPos.GetPointD();
        }
        public int SetLastTouch(long id, bool arc)
        {
            if (IsLastTouchNew(id))
                lastTouchPos = new CutTouchPosition(id, arc);
            else
                lastTouchPos.UpdateTouch();
            return lastTouchPos.TouchCount;
        }
        #region cut path selecter?

        public List<PathKey> GetAllPathAttributes()
        {
            bool hasNoValue = SurveyMaths.iszero(EnteredOffset);
            List<PathKey> attribs = new List<PathKey>();
            if (hasNoValue)
            {
                EnteredOffset = .001;
            }
            if (targetStyle == CutterTargetStyle.LatheStyle)
            {
                if (cutterType == CutterTypes.Circular)
                {
                    double tOffset = EnteredOffset + CircularCutterRadius;
                    if (SurveyMaths.iszero(tOffset))
                    {
                        tOffset = 0.001;
                    }
                    if (tOffset < -0.0001)
                    {
                        attribs.Add(new PathKey(true, 11, 1000, EnteredOffset));
                        attribs.Add(null);
                        attribs.Add(new PathKey(false, 12, 1000, tOffset));
                        attribs.Add(null);
                    } else {
                        attribs.Add(null);
                        attribs.Add(new PathKey(true, 11, 1000, EnteredOffset));
                        attribs.Add(null);
                        attribs.Add(new PathKey(false, 12, 1000, tOffset));
                    }

                    return attribs;
                }
                if (toolEdges == null)
                {
                    attribs.Add(new PathKey(false, 10, 1000, EnteredOffset));
                    return attribs;
                }
                double tOffset2 = EnteredOffset;
                if (SurveyMaths.iszero(tOffset2))
                {
                    tOffset2 = 0.001;
                }
                if (tOffset2 < -0.0001)
                {
                    attribs.Add(new PathKey(false, 10, 1000, tOffset2));
                    attribs.Add(null);
                    attribs.Add(new PathKey(true, 12, 1000, tOffset2));
                    attribs.Add(null);
                } else {
                    attribs.Add(null);
                    attribs.Add(new PathKey(false, 10, 1000, tOffset2));
                    attribs.Add(null);
                    attribs.Add(new PathKey(true, 12, 1000, tOffset2));
                }
                return attribs;
            }
            else if (targetStyle == CutterTargetStyle.MillStyle)
            {
                double tOffset = EnteredOffset + CircularCutterRadius;
                if (SurveyMaths.iszero(tOffset))
                {
                    tOffset = .001;
                }
                if (hasNoValue)
                {
                    tOffset = CircularCutterRadius - 0.001;
                }
                int VertexLockedCount = GetLastTouchCount();
                if (VertexLockedCount == 3)
                {
                    attribs.Add(new PathKey(false, 10, 1000, tOffset));
                    attribs.Add(null);
                    attribs.Add(new PathKey(true, 12, 1000, tOffset));
                    attribs.Add(null);
                }
                else if (VertexLockedCount == 4)
                {
                    attribs.Add(null);
                    attribs.Add(new PathKey(false, 11, 1000, tOffset * -1));
                    attribs.Add(null);
                    attribs.Add(new PathKey(true, 13, 1000, tOffset * -1));
                }
                else 
                {
                    foreach (DrawPath ptr in designPaths)
                    {
                        attribs.Add(new PathKey(false, 10, ptr.ParentID, tOffset));
                        attribs.Add(new PathKey(false, 11, ptr.ParentID, tOffset * -1));
                        attribs.Add(new PathKey(true, 12, ptr.ParentID, tOffset));
                        attribs.Add(new PathKey(true, 13, ptr.ParentID, tOffset * -1));
                    }
                }
                return attribs;
            }
            return null;
        }
        public bool ChangeDisplayPath(CutPathBase newTargetPath)
        {
            if (currentVisiblePath != null && currentVisiblePath.ParentID == newTargetPath.ParentID && SurveyMaths.isequal(currentVisiblePath.CurrentOffset(), newTargetPath.CurrentOffset()))
            {
                return false;
            }
            if (targetPaths.Count > 0)
            {
                foreach (CutPathBase path in targetPaths)
                {
                    if (path.DisplayOnly && path.ParentID == newTargetPath.ParentID && path.OffsetPositive == newTargetPath.OffsetPositive)
                    {
                        currentVisiblePath = path;
                        return true;
                    }
                }
                foreach (CutPathBase path in targetPaths)
                {
                    if (path.UID == newTargetPath.UID && path.OffsetPositive == newTargetPath.OffsetPositive)
                    {
                        currentVisiblePath = path;
                        return true;
                    }
                }
            }
            return false;
        }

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
            else
            {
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
                            double dist = currentTargetPath.GetDistanceToVertex(lastCurrentCentre);
                            if (SurveyMaths.iszero(CutterDiameterOrWidth) || dist < CutterDiameterOrWidth)
                            {
                                PathLocked = true;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        pathHitCount = 0;
                        pathHitIndex = path.UID;
                    }
                }
            }
            return false;
        }
        #endregion

        public double SaveLastNavBearing(float brg, CutIndicatorBase ciData, double distanceTravelled)
        {
            LastTravelBearingActual = brg;
            LastTravelBearingReadout = ciData.GetBearingMatchedToReadout(brg);
            if (Nav != null) {
                LastTravelBearingAvg = Nav.SaveLastBearing(ciData.CurrentCentre, brg, distanceTravelled);
                if (ciData != null) {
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

        public void SaveLastNavVertex(int vert, PointD lastInterPoint)
        {
            if (Nav != null)
            {
                Nav.SaveLastVertex(vert, lastInterPoint);
            }
        }
        public void GetOffsetChangeNow(CutIndicatorBase ciData, PointD lastInterPoint)
        {
            if (Nav != null && CurrentTargetPath != null && ciData.IsTurnLockBearingSet == false)
            {
                Nav.GetOffsetChangeNow((int)(ciData.OffsetDistance * 1000), lastInterPoint, ciData.LastTravelBearing, ciData.TargetPathBearingAc,
                    ciData.InsideArcNow, ref RecentDirectionChange);
            }
        }
        public void ExportNavData() {
            if (Nav != null) {
                Nav.Close();
            }
        }
        #region moving target paths
        // gets held in the target! mode
        public void LoadTargetPaths(ArrayList tempDrawPaths, CommonSettings.ConsoleManager consIn, bool trace)
        {
            ExportNavData();
            foreach (DrawPath drawPath in tempDrawPaths)
            {
                if (drawPath.ValidOffsetPath == false)
                {
                    continue;
                }
                CutPathBase newPath = new CutPathBase(drawPath.Offset, false, drawPath.UID, true);
                targetPaths.Add(newPath);
                newPath.ParentID = drawPath.ParentID;
                newPath.DisplayOnly = drawPath.DisplayOnly;
                maxsegmentlength = 99999;
                newPath.CopyPath(drawPath, maxsegmentlength, ref NextLineSegmentID, true);
                newPath.FindCentroid();
            }
            ResetOffsetPoint = true;
            this.Nav = new PathNavigator(trace);
        }
        public CutPathBase GetClosestPath(PointD cent, bool afterClear)
        {
            long shortest = 999999999;
            int tol = 999999999;
            if (IsMill) {
                tol = (int)(GetDiameter() * 500);
            }
            CutPathBase cp = null;
            if (targetPaths.Count == 0)
            {
                pathMissingCount++;
                return null;
            }
            else if (targetPaths.Count == 1)
            {
                cp = (CutPathBase)targetPaths[0];
            }
            else
            {
                SortedList<long, int> distances = new SortedList<long, int>();
                int ix = 0;
                foreach (CutPathBase ptr in targetPaths)
                {
                    if (ptr.DisplayOnly == false)
                    {
                        long dist = (long)(ptr.GetDistanceFrom(cent) * 1000);
                        AddSelectionDistances(distances, dist, ix);
                        if (dist < shortest)
                        {
                            shortest = dist;
                        }
                    }
                    ix++;
                }
                if (AllPathSearch) {
                    RemoveSelectionDistances(distances, shortest * 3);
                }
                if (targetPaths.Count > 0)
                {
                    cp = (CutPathBase)targetPaths[ChooseSelectionIndex(distances)];
                }
            }
            if (cp != null && Nav != null) {
                Nav.LoadTargetPath(cp, cent);
            }
            return cp;
        }
        internal void SetCutPathToCircle(Entity item)
        {
            
        }
        public void TrackerStart(DrawAreaControl drawArea, CutIndicatorBase ciData, double lastoffset, ref uint highPoint)
        {
            for (int ix = 0; ix < cornercounts.Length; ix++) {
                cornercounts[ix] = 0;
            }
            PointEntryHalfAngle thisPointHalfAngle = new PointEntryHalfAngle(drawArea.GetApp().PgmSet);
            ciData.IsCircularCutter = IsCutterCircular;
            ciData.SetInsertVector(99, 0, 0.0, false, false, null);
            ciData.ClearStats();
            thisPointHalfAngle.ArcCentrePointOrSkipHeight = true;
            ArrayList workPath = new ArrayList();
            LoadCircles(drawArea);
            if (DesignPathCount == 0) {
                LoadDesignPaths(drawArea);
            }
            SetDesignPathsInView(drawArea.DcmMng.ViewPortPolygonSides);
            ciData.HotSpotAllowed = drawArea.DcmMng.DGS.IsDGSLathe;
            int outpathnumberstart = 1000;
            int outpathnumber = outpathnumberstart * 2;
            bool aoEx = false;
            List<PathKey> attribs = GetAllPathAttributes();
            foreach (DrawPath PathData in designPaths)
            {
                if (IsLathe && PathData.IsClosed == false) {
                    PathData.ValidOffsetPath = false;
                }
                if (PathData.ValidOffsetPath)
                {
                    PreparePath(PathData);
                    if (attribs == null) {
                        DrawPath outPath2 = new DrawPath();
                        outPath2.TangentExtensionsUsed = true;
                        outPath2.ParentID = PathData.UID;
                        workPath.Add(outPath2);
                        continue;
                    }
                    for (int ix = 0; ix < attribs.Count; ix += 2) {
                        for (int ix2 = 0; ix2 < 2; ix2++) {
                            int jx = ix + ix2;
                            if (attribs[jx] == null) {
                                continue;
                            }
                            if (IsLathe || PathData.ParentID == attribs[jx].ParentID) {
                                thisPointHalfAngle.Clear();
                                if (jx < attribs.Count && !SurveyMaths.iszero(attribs[jx].Offset)) {
                                    DrawPath outPath2 = new DrawPath(attribs[jx]);
                                    outPath2.UID = outpathnumber;
                                    outpathnumber++;
                                    double currentOffset = outPath2.Offset;
                                    for (int loopTimes = 0; loopTimes <= 5; loopTimes++) {
                                        if (TrackerStartPathWorker(drawArea, thisPointHalfAngle, outPath2, PathData, ref highPoint, ix2, currentOffset, false)) {
                                            break;
                                        } else {
                                            currentOffset -= 0.001;
                                        }
                                    }
                                    TrackerStartPathWorker(drawArea, thisPointHalfAngle, outPath2, PathData, ref highPoint, ix2, currentOffset, true);
                                    // ignore pathing for bad nodes
                                    if (outPath2.ValidOffsetPath && IsMill) {
                                        while (outPath2.CheckForBadNodes()) {
                                            PointD corner = new PointD();
                                            int badNode = 0;
                                            int outSeg = outPath2.GetFirstBadNodeCrossingPoint(corner, ref badNode);
                                            if (outSeg == -1 || !outPath2.RemoveSegments(outSeg, badNode, corner, highPoint++)) {
                                                break;
                                            }
                                            outPath2.RemoveBadNodes(outSeg);
                                        }

                                        while (outPath2.CheckForCrossingSegments()) {
                                            PointD crossPoint = new PointD();
                                            int segNumber = 0;
                                            int outSeg = outPath2.GetFirstCrossingPoint(crossPoint, ref segNumber);
                                            if (!outPath2.RemoveSegments(outSeg, segNumber, crossPoint, highPoint++)) {
                                                break;
                                            }
                                        }
                                    }
                                    workPath.Add(outPath2);
                                    if (outPath2.IsBadNodes()) {
                                        aoEx = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            SetOffsetAndSegmentLength(lastoffset, ciData.StepDistanceWindow);
            LoadTargetPaths(workPath, drawArea.GetApp().PgmSet.ConsoleMng, drawArea.GetApp().IsTrace);
            if (aoEx) {
                drawArea.ShowBalloon("DGS.Path.Bad.Nodes.Warning");
            }
        }
        private bool TrackerStartPathWorker(DrawAreaControl drawArea, PointEntryHalfAngle thisPointHalfAngle, DrawPath PathData, DrawPath stringPath, ref uint highPoint, int loop, double currentOffset, bool createNow) {
            thisPointHalfAngle.CreateDrawEntities = false;
            thisPointHalfAngle.SetOffset(loop, currentOffset);
            for (int earlyCounter = 0; earlyCounter < stringPath.CountEntities - 2; earlyCounter++) {
                bool arcStart = false;
                stringPath.GetSegmentPairs(earlyCounter, thisPointHalfAngle);
                bool okay = thisPointHalfAngle.CreateHalfAngleEntityStep1(drawArea, PathData, ref arcStart);
                if (okay && createNow) {
                    thisPointHalfAngle.CreateHalfAngleEntityStep2(drawArea, PathData, highPoint++, arcStart);
                }
            }
            return true;
        }
        internal void LoadCircles(DrawAreaControl drawArea) {
            if(CircleSearchCentrePoints.Count > 0 && CircleSearchCentrePoints[0].IsValid())
                return;
            CircleSearchCentrePoints = drawArea.LayerMng.GetAllCircleAndArcEntities();
        }
        public double SetOffsetAndSegmentLength(double offset, float crashstepwindow)
        {
            currentCutterPathOffset = offset;
            if (cutterType == CutterTypes.Circular)
            {
                double extents = EnteredOffset + CircularCutterRadius;
                maxsegmentlength = Math.Abs(extents / 2);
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
                while (true)
                {
                    if (longestPathLength / maxsegmentlength < 150)
                    {
                        break;
                    }
                    else
                    {
                        maxsegmentlength *= 2;
                    }
                }
            }
            else
            {
                maxsegmentlength = 2.5;
            }
            if (IsLathe && maxsegmentlength < 5) {
                maxsegmentlength = 5;
            }
            return maxsegmentlength;
        }
        public void PreparePath(DrawPath stringPath)
        {
            double boundLength = stringPath.GetPerimeterLinesOnly();
            if (boundLength > longestPathLength)
            {
                longestPathLength = boundLength;
            }
            stringPath.AddTangentExtensions();
        }
        public virtual void SetDesignPathsInView(WorldPoint[] rectViewport) {
            foreach (DrawPath stringPath in designPaths)
            {
                stringPath.ValidOffsetPath = stringPath.IsPathCrossingRectangle(rectViewport);
            }
            longestPathLength = 0.000001;
        }
        public virtual void LoadDesignPaths(DrawAreaControl drawArea) {
            int lastId = 1000;
            if (IsLockedCircleSet) {
                if (LoadDesignPathsStep2Arc(drawArea, ref lastId)) {
                    LoadDesignPathsStep3();
                    return;
                }
            }
            ArrayList linesAndArcs = drawArea.LayerMng.GetAllUniqueLineEntities(false);
            if (linesAndArcs == null) {
                return;
            }
            if (IsLockedLineSet) {
                if (LoadDesignPathsStep2Line(drawArea, linesAndArcs, ref lastId)) {
                    LoadDesignPathsStep3();
                    return;
                }
            }
            uint[] tempChange = null;
            VectorPathSegmentAttribute info = new VectorPathSegmentAttribute();
            int idCheckCount = 0;
            uint contiguose = 0;
            int trackerIX = 0; // for track back and new option
            DrawPath stringPath2 = null;
            Dictionary<long, bool> entIds = new Dictionary<long, bool>();
            SortedList<uint, int> pointsUsed = LoadPointsUsed(linesAndArcs);
            int[] ats = new int[] { 1, 1000, 2, 1001 };
            while (true) {
                uint sP1 = 0;
                int lastIDNotUsed = idCheckCount;
                if (stringPath2 == null && sP1 == 0) {
                    for (int ix = 0; ix < ats.Length; ix++) {
                        sP1 = GetStartPoint(pointsUsed, ats[ix]);
                        if (sP1 != 0) {
                            break;
                        }
                    }
                }

                foreach (Entity ptr in linesAndArcs) {
                    if (idCheckCount >= linesAndArcs.Count) {
                        break;
                    }
                    if (entIds.ContainsKey(ptr.ID) != false) {
                        continue;
                    }
                    uint[] points = ptr.GetEndPointNos();
                    if (stringPath2 == null) {
                        uint lastStartPoint = 0;
                        if (sP1 != 0) {
                            if (sP1 != points[0] && sP1 != points[1]) {
                                continue;
                            } else {
                                lastStartPoint = points[0];
                            }
                        } else {
                            if ((pointsUsed.ContainsKey(points[0]) && pointsUsed[points[0]] > 90) ||
                                (pointsUsed.ContainsKey(points[1]) && pointsUsed[points[1]] > 90)) {
                                continue;
                            } else {
                                lastStartPoint = sP1 = points[0];
                            }
                        }
                        if (pointsUsed.ContainsKey(points[0]) && pointsUsed.ContainsKey(points[1]) && pointsUsed[points[0]] > 1 && pointsUsed[points[1]] > 1) {
                            if (lastStartPoint == 0) {
                                lastStartPoint = points[0];
                                continue;
                            }
                            if (lastStartPoint != points[0] && lastStartPoint != points[1]) {
                                continue;
                            }
                            if ((pointsUsed[points[0]] == 99 && pointsUsed[points[1]] > 2 && pointsUsed[points[1]] < 99) ||
                                (pointsUsed[points[1]] == 99 && pointsUsed[points[0]] > 2 && pointsUsed[points[0]] < 99)) {
                                continue;
                            }
                        }
                        stringPath2 = new DrawPath(lastId++);
                        info.Start(false, ptr.EntityType);
                    }
                    if (info.IsStart == false) {
                        if (ptr.ContainsEndPoint(contiguose) == false) {
                            continue;
                        }
                    }
                    if (info.IsStart == false) {
                        info.SetNextSegment(ptr.SetContiguoseStringFromTo(ref contiguose, tempChange), ptr.EntityType);
                    } else {
                        if (pointsUsed.ContainsKey(points[0]) && pointsUsed.ContainsKey(points[1]))
                        {
                            if (sP1 != 0 && sP1 == points[1])
                            {
                                info.ReverseSegment = true;
                            }
                            else if (sP1 == 0 && pointsUsed[points[0]] > 1)
                            {
                                info.ReverseSegment = true;
                            }
                        }
                    }
                    stringPath2.AddDrawEntity(ptr, info);
                    contiguose = stringPath2.EndPointNo;
                    entIds.Add(ptr.ID, true);
                    idCheckCount++;
                    break;
                }
                if (idCheckCount >= linesAndArcs.Count) {
                    break;
                }
                if (lastIDNotUsed == idCheckCount && stringPath2 == null) {
                    trackerIX++;
                    if (trackerIX > 50) {
                        break;
                    }
                }
                if (lastIDNotUsed == idCheckCount) {   // end
                    if (stringPath2 != null && stringPath2.Count > 2) {
                        designPaths.Add(stringPath2);
                    }
                    stringPath2 = null;
                }
            }
            if (stringPath2 != null && stringPath2.Count > 2) {
                designPaths.Add(stringPath2);
            }
            LoadDesignPathsStep3();
        }
        private bool LoadDesignPathsStep2Arc(DrawAreaControl drawArea, ref int lastId) {
            int sP = 0;
            foreach (Entity item in CircleSearchCentrePoints) {
                if (item is Draw2PointArc && CircleSearchEntityId == item.ID) {
                    if (drawArea.MCDMng.GetArcD(item) == null) {
                        break;  // not valid
                    }
                    DrawPath stringPath2 = new DrawPath(lastId++);
                    designPaths.Add(stringPath2);
                    CircleSearchId = stringPath2.UID;
                    stringPath2.AddDrawEntity(item, Tool.CCW, ref sP, false, true);
                    return true;
                }
            }
            return false;
        }
        private bool LoadDesignPathsStep2Line(DrawAreaControl drawArea, ArrayList linesAndArcs, ref int lastId) {
            int sP = 0;
            foreach (Entity item in linesAndArcs)
            {
                if (item.GetType() == typeof(DrawLine) && item.ContainsEndPoint(LineSearchPoints[0]) && item.ContainsEndPoint(LineSearchPoints[1]))
                {
                    DrawPath stringPath2 = new DrawPath(lastId++);
                    sP = 0;
                    stringPath2.AddDrawEntity(item, '1', ref sP, false);
                    designPaths.Add(stringPath2);
                    return true;
                }
            }
            return false;
        }
        public void LoadDesignPathsStep3() {
            foreach (DrawPath stringPath in designPaths) {
                if (stringPath.CountCoordinates == 2) {
                    stringPath.Expand(3, (CircularCutterRadius * 2));
                }
            }
            // correct possible anti-clockwise path for locked or first path
            foreach (DrawPath stringPath in designPaths) {
                if (stringPath.IsClosed && stringPath.IsPathWindingAntiClockwise() == false) {
                    stringPath.Reverse();
                }
                if (stringPath.IsClosed) {
                    stringPath.IsPathEndAnArc();
                }
                if (stringPath.IsClosed == false && IsLathe) {
                    stringPath.ValidOffsetPath = false;
                }
            }
        }
        private SortedList<uint, int> LoadPointsUsed(ArrayList linesAndArcs) {
            SortedList<uint, int> ret = new SortedList<uint, int>();
            if (linesAndArcs != null && linesAndArcs.Count > 1) {
                for (int shortARCs = 0; shortARCs < 2; shortARCs++) {
                    foreach (Entity item in linesAndArcs) {
                        if (shortARCs == 0 && item is DrawLine) {
                            continue;
                        }
                        if (shortARCs == 1 && item is Draw2PointArc) {
                            continue;
                        }
                        uint[] points = item.GetEndPointNos();
                        foreach (uint point in points) {
                            if (ret.ContainsKey(point)) {
                                ret[point]++;
                            } else {
                                ret.Add(point, item is DrawLine ? 1 : 1000);
                            }
                        }
                    }
                }
            }
            return ret;
        }
        private uint GetStartPoint(SortedList<uint, int> pointsUsed, int key) {
            uint ret = 0;
            foreach (uint ptr in pointsUsed.Keys) {
                if (pointsUsed[ptr] == key) {
                    pointsUsed[ptr] = 99;
                    ret = ptr;
                    break;
                }
            }
            return ret;
        }
        public void AddSelectionDistances(SortedList<long, int> dists, long dist, int ix)
        {
            while (dists.ContainsKey(dist))
            {
                dist++;
            }
            dists.Add(dist, ix);
        }
        public void RemoveSelectionDistances(SortedList<long, int> dists, long dist)
        {
            while (dists.Count > 1)
            {
                long next = 0;
                foreach (long key in dists.Keys)
                {
                    if (key > dist)
                    {
                        next = key;
                        break;
                    }
                }
                if (next == 0)
                {
                    break;
                }
                dists.Remove(next);
            }
        }
        public void ClearSelections(PointD lastCent)
        {
            if (SurveyMaths.distance(LastCentUsedForSelection, lastCent) > CutterDiameterOrWidth / 2) {
                SelectionsUsed.Clear();
            }
            LastCentUsedForSelection.Copy(lastCent);
        }
        public void ClearSelections()
        {
            SelectionsUsed.Clear();
        }
        public int ChooseSelectionIndex(SortedList<long, int> data)
        {
            if (data.Count > 0)
            {
                if (AllPathSearch)
                {
                    int complete = 0;
                    foreach (long key in data.Keys)
                    {
                        if (SelectionsUsed.ContainsKey(data[key]) == false)
                        {
                            SelectionsUsed.Add(data[key], true);
                            return data[key];
                        }
                        else
                        {
                            complete++;
                        }
                    }
                    if (complete == data.Count)
                    {
                        if (SelectionsUsed.Count > 1)
                        {
                            int firstSelectionKey = SelectionsUsed.Keys[0];
                            ClearSelections();
                            SelectionsUsed.Add(firstSelectionKey, true);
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
        #region cut path setup
        public float SetCutEdges(CommonSettings.SymbolLathe cutter,
            CommonSettings.CSconstants.MachineType type, double enteredOffset, double enteredDiameter) {

            float retSW = 0.005f;
            EnteredOffset = enteredOffset;
            _machineType = type;
            IsTrackerOrBitmap = false;
            if (cutter != null) {
                SymRegularTopLeft = cutter.IsRegularVersion;
                SymTurningTopLeft = !cutter.IsBoringWest;
                IsTrackerOrBitmap = cutter.IsTrackerUsed;

                toolEdges = cutter.GetToolEdgesArray();
                TrackerEntities.Clear();
                if (IsCutStation) {
                    // the value entered in the compass box for cut station becomes the diameter of the cutter
                    if (cutter.IsCircular) {
                        cutter.SetCutEdgeLength(enteredDiameter, false);
                    }
                }
                SetDiameter(cutter.GetCutEdgeLength());
                fillColorRGB = cutter.FillColourRGB;
            }
            if (IsMill) {
                cutterType = CutterTypes.Circular;
                targetStyle = CutterTargetStyle.MillStyle;
            } else if (IsLathe || IsCutStation) {
                if (cutter != null) {
                    cutterType = cutter.IsCircular ? CutterTypes.Circular : CutterTypes.Edged;
                }
                targetStyle = CutterTargetStyle.LatheStyle;
                if (toolEdges != null) {
                    bool anyArc = false;
                    float max = -999.999f;
                    foreach (CommonSettings.SymbolEdge se in toolEdges) {
                        if (se.IsArc) {
                            anyArc = true;
                            float rad = (float)se.GetRadius();
                            if (rad > max) {
                                max = rad;
                            }
                        }
                    }
                    retSW = anyArc ? max : 0.005f;
                }
            }
            return retSW;
        }
        public void ReverseToolPaths()
        {
            if (cutterType == CutterTypes.Unknown || toolEdges == null) {
                return;
            }
            ArrayList reversedEdges = new ArrayList();
            foreach (CommonSettings.SymbolEdge se in toolEdges) {
                reversedEdges.Insert(0, new CommonSettings.SymbolEdge(se, true));
            }
            toolEdges.Clear();
            toolEdges = reversedEdges;
        }
        public void SetLastBearingToWork(double brg)
        {
            if (Nav != null) {
                Nav.SetLastBearingToWork(brg);
            }
        }
        public void SetDiameter(double dia)
        {
            CutterDiameterOrWidth = dia;
            if (Nav != null) {
                Nav.GuideBoxWidth = GetGuideBoxWidth();
            }
        }
        public double GetDiameter()
        {
            return CutterDiameterOrWidth;
        }
        #endregion
        #region Guidebox
        public bool SetGuideBoxVisible(bool withinRange, bool showVSymbol)
        {
            if (IsCutterCircular || CircleSearchEntityId != -1) {
                return false;
            }
            if (Nav != null)
            {
                Nav.SetGuideBox(withinRange, UnderCutNow || showVSymbol);
            }
            return IsGuideBoxVisible();
        }
        /// <summary>
        /// the guide box for avoiding having to be located inside it to get a locked vertex
        /// </summary>
        /// <returns></returns>
        public double GetGuideBoxWidth()
        {
            double ret = CutterDiameterOrWidth / GUIDE_BOX_WIDTH_FACTOR;
            return ret < 2 ? 2 : ret; // minimum locked vertex centre value
        }
        public bool IsGuideBoxVisible()
        {
            return Nav != null && Nav.IsGuideBoxVisible;
        }
        public bool IsGuideBoxSquare()
        {
            return Nav != null && (Nav.IsGuideBoxSquare && !Nav.IsLockedVertexHard);
        }
        public double GetGuideBoxRadius()
        {
            double width = GetGuideBoxWidth();
            return Math.Sqrt((width * width) * 2) / 2;
        }
        /// <summary>
        /// box center specific for the tool use -- just shifts text to be inside the box here
        /// </summary>
        /// <returns></returns>
        public PointD GetGuideBoxCentre(PointD pt1, PointD centrePt)
        {
            double add = GetGuideBoxWidth() / 2;
            PointD dt = new PointD(pt1);
            BoxInsertPosition pos = GetGuideBoxInsertPosition(ref dt, false, centrePt);
            switch (pos)
            {
                case BoxInsertPosition.BottomRight: dt.Offset(-add, add); break;
                case BoxInsertPosition.BottomLeft: dt.Offset(add, add); break;
                case BoxInsertPosition.TopRight: dt.Offset(-add, -add); break;
                case BoxInsertPosition.TopLeft: dt.Offset(add, -add); break;
            }
            pt1.Copy(dt);
            return dt;
        }
        public bool IsInGuideBox(PointD pt1, PointD centre)
        {
            double add = GetGuideBoxWidth() / 2;
            if (pt1.X > centre.X - add && pt1.X < centre.X + add &&
                pt1.Y > centre.Y - add && pt1.Y < centre.Y + add) {
                return true;
            }
            return false;
        }
        public BoxInsertPosition GetGuideBoxInsertPosition(ref PointD pt1, bool OnTheRight, PointD centrePt)
        {
            BoxInsertPosition pos = BoxInsertPosition.BottomRight;
            double width = GetGuideBoxWidth();
            width = width / 2;
            if (IsCutterCircular) {
                if (SymTurningTopLeft) { // tool orientation as offset to travel
                    pt1.Traverse(Nav.GetLastBearingToWork(), CircularCutterRadius);
                    pt1.Traverse(SurveyMaths.degrees(90 + Nav.GetLastBearingToWork()), width);
                } else {
                    float brg = (float)Nav.GetLastBearingToWork();
                    pt1.Traverse(SurveyMaths.degrees(brg), CircularCutterRadius);
                    pt1.Traverse(SurveyMaths.degrees(90 + Nav.GetLastBearingToWork()), width);
                    if (pt1.Y < lastCurrentCentre.Y) {
                        pos = BoxInsertPosition.TopLeft;
                    }
                }
            } else { // complicated linear position check -- To Target
                double bearing = centrePt.BearingTo(0, 0);
                double bearing2 = pt1.BearingFrom(centrePt);
                BoxInsertPosition[] pos2 = new BoxInsertPosition[2];
                pos2[0] = GetGuideBoxInsertPositionWorker((int)bearing);
                pos2[1] = GetGuideBoxInsertPositionWorker((int)bearing2);
                if (pos2[0] == pos2[1]) {
                   return pos2[0];
                } else {
                    return pos2[1];
                }
            }
            return pos;
        }
        private BoxInsertPosition GetGuideBoxInsertPositionWorker(int brg) {
            if (brg > 0 && brg < 90) {
                return BoxInsertPosition.BottomLeft;
            } else if (brg > 89 && brg < 180) {
                return BoxInsertPosition.TopLeft;
            } else if (brg > 179 && brg < 270) {
                return BoxInsertPosition.TopRight;
            }
            return BoxInsertPosition.BottomRight;
        }
        public PointD[] GetGuideBoxCorners(CutIndicatorBase ciData) {
            PointD pt1 = new PointD(ciData.CurrentOffset); // offset position
            PointD basePoint = ciData.CurrentCentre;
            double centreBearing = SurveyMaths.degrees(ciData.BearingReadout + 90);
            double width = GetGuideBoxWidth();
            if (GuideBoxCorners == null) {
                GuideBoxCorners = new PointD[4] {
                    new PointD(0, 0),
                    new PointD(0, 0),
                    new PointD(0, 0),
                    new PointD(0, 0)
                };
            }
            BoxInsertPosition pos = GetGuideBoxInsertPosition(ref pt1, pt1.X > lastCurrentCentre.X, basePoint);
            cornercounts[(int)pos]++;

            switch (pos) {
                case BoxInsertPosition.BottomRight:
                    GuideBoxCorners[0].Copy(pt1);
                    GuideBoxCorners[1].Copy(pt1.X, pt1.Y + width);
                    GuideBoxCorners[2].Copy(pt1.X - width, pt1.Y + width);
                    GuideBoxCorners[3].Copy(pt1.X - width, pt1.Y);
                    break;
                case BoxInsertPosition.BottomLeft:
                    GuideBoxCorners[0].Copy(pt1);
                    GuideBoxCorners[1].Copy(pt1.X, pt1.Y + width);
                    GuideBoxCorners[2].Copy(pt1.X + width, pt1.Y + width);
                    GuideBoxCorners[3].Copy(pt1.X + width, pt1.Y);
                    break;
                case BoxInsertPosition.TopLeft:
                    GuideBoxCorners[0].Copy(pt1);
                    GuideBoxCorners[1].Copy(pt1.X, pt1.Y - width);
                    GuideBoxCorners[2].Copy(pt1.X + width, pt1.Y - width);
                    GuideBoxCorners[3].Copy(pt1.X + width, pt1.Y);
                    break;
                case BoxInsertPosition.TopRight:
                    GuideBoxCorners[0].Copy(pt1);
                    GuideBoxCorners[1].Copy(pt1.X, pt1.Y - width);
                    GuideBoxCorners[2].Copy(pt1.X - width, pt1.Y - width);
                    GuideBoxCorners[3].Copy(pt1.X - width, pt1.Y);
                    break;
            }
            if (IsGuideBoxSquare() == false) {
                double b2 = GuideBoxCorners[2].BearingFrom(GuideBoxCorners[0]);
                width /= 2;
                if (SurveyMaths.delta_brg(centreBearing, b2) > 90.05) {
                    centreBearing = SurveyMaths.degrees(centreBearing + 180);
                }
                GuideBoxCorners[1].Copy(pt1);
                GuideBoxCorners[2].Copy(pt1);
                GuideBoxCorners[3].Copy(pt1);
                GuideBoxCorners[1].Traverse(centreBearing - 22.5, width);
                GuideBoxCorners[2].Traverse(centreBearing, width / 10);
                GuideBoxCorners[3].Traverse(centreBearing + 22.5, width);
            }
            return GuideBoxCorners;
        }
        #endregion

        #region properties
        public bool IsReadyToTrackPosition {
            get { return IsMill || (toolEdges != null && toolEdges.Count > 0); }
        }
        public bool IsLastTouchPosSet {
            get {
                return lastTouchPos != null;
            }
        }
        public double CircularCutterRadius {
            get {
                if (IsCutStation) {
                    return GetDiameter() / 2;
                }
                if (toolEdges != null) {
                    foreach (CommonSettings.SymbolEdge se in toolEdges) {
                        if (se.IsCircle) {
                            return se.GetRadius();
                        }
                    }
                }
                return (CutterDiameterOrWidth / 2);
            }
        }
        public bool IsLockedAnythingSet {
            get { return IsLockedLineSet || IsLockedCircleSet || IsLockedVertexSet; }
        }
        public bool IsLockedLineSet {
            get {
                return IsMill && LineSearchPoints != null && LineSearchPoints[0] != 0 && LineSearchPoints[1] != 0;
            }
        }
        public bool IsLockedCircleSet {
            get {
                return IsMill && CircleSearchCentrePoints.Count > 0 && CircleSearchEntityId != -1;
            }
        }
        public bool IsLockedVertexSet {
            get { return Nav != null && (Nav.IsLockedVertexSet || Nav.IsLockedVertexHard); }
        }
        public bool IsLockedVertexLineOnly {
            get { return Nav == null || Nav.IsLockedVertexLineOnly; }
        }
        public bool IsLockedVertexTempOrNormalSet {
            get {
                return IsLockedVertexSet || IsLockedVertexTempSet;
            }
        }
        public bool IsLockedVertexTempSet {
            get {
                return Nav != null && Nav.IsLockedVertexTempSet;
            }
        }
        public bool IsLockedVertexSetHard {
            get { return Nav != null && Nav.IsLockedVertexHard; }
        }
        public bool IsLockedVertexSetSoft {
            get { return IsLockedVertexSet && LockedHard == false; }
        }
        public bool IsLockedVertexDrawingFinished {
            get { return (IsLockedVertexSet && LockedCount == LockedCountMax); }
        }
        public bool IsLockedVertexDoubleBearingVisible {
            get { return (IsLockedVertexSet && LockedCount == 2); }
        }
        public bool IsLockedVertexCrashAllowed {
            get { return !IsLockedVertexDoubleBearingVisible && !IsLockedVertexSetHard && CircleSearchEntityId == -1; }
        }
        public int DesignPathCount {
            get { return designPaths.Count; }
        }
        public ArrayList DesignPaths { get { return designPaths; } }
        public bool RebuildTargetPathsRequired {
            get { return this.pathMissingCount > this.pathMissingLimit && TargetPathsCount == 0; }
        }
        public int TargetPathsCount {
            get {
                if (targetPaths == null || targetPaths.Count < 1) {
                    return 0;
                }
                int retCount = 0;
                foreach (VectorPathBase el in targetPaths) {
                    if (el.DisplayOnly == false) {
                        retCount++;
                    }
                }
                return retCount;
            }
        }
        public ArrayList TargetPaths { get { return targetPaths; } }
        public VectorPath CurrentVectorPath {
            get { return currentTargetPath.VectorPath; }
        }
        public CutPathBase CurrentTargetPath {
            get { return currentTargetPath; }
        }
        public CutPathBase CurrentDrawnPath {
            get { return this.currentVisiblePath; }
        }
        public bool IsMill {
            get { return _machineType == CommonSettings.CSconstants.MachineType.Mill; }
        }
        public bool IsLathe {
            get { return _machineType == CommonSettings.CSconstants.MachineType.Lathe; }
        }
        public bool IsCutStation {
            get { return _machineType == CommonSettings.CSconstants.MachineType.CutStation; }
        }
        public bool IsCutterCircular {
            get { return cutterType == CutterTypes.Circular; }
        }
        public bool IsLatheAndCircular {
            get { return IsLathe && IsCutterCircular; }
        }
        #endregion

        #region enumerators and defaults
        public enum BoxInsertPosition { BottomLeft, BottomRight, TopLeft, TopRight, InsertPositionCount }
        #endregion
    }
}
