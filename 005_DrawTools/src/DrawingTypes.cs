/*
 * Collects the snap candidates found around one pointer position and resolves them into a single
 * final point. SnapResults holds the candidates, which are SnapAttribute records, and the pointer
 * position in ClickPoint. The expected order is Clear, then AddSnap for each candidate, then
 * CalculateFinalPoint. The resolver crosses pairs of bearings, lines and arcs through the
 * SurveyMaths routines and moves ClickPoint only when the crossing lies within the snap window.
 * When a tracker was given to Clear, the resolver also starts, drags or resets that tracker to
 * match the snap it settled on.
 */
using System.Collections.Generic;
using System.Linq;
using DrawTools;
using JaltaRa;

namespace DrawTools
{
    public class SnapResults
    {
        public PointD ReferencePoint = new PointD();
        
        /// <summary>
        /// can be used to draw contructions lines 
        /// </summary>
        public PointD LineStartPoint = new PointD();
        /// <summary>
        /// Holds the pointer position after Clear and is overwritten in place by Traverse and
        /// CheckAndSetFinalPoint. The arc overload also reads it to choose the nearer of two
        /// crossings, so it must still hold the pointer position when CalculateFinalPoint runs.
        /// </summary>
        public PointD ClickPoint = new PointD();
        public float Bearing;
        public double Distance;
        public float OrthoBearing = -1;

        /// <summary>
        /// we may want to use an ultimate start point for tracking etc
        /// </summary>
        public PointD UltimateStartPoint = new PointD();
        /// <summary>
        /// we might want to use the ultimatestart point in stead of the currentstart pt
        /// </summary>
        public bool UseUltimateStartPoint = false;
        public bool AllowArcCentres;

        public bool FromLine = false;
        public bool OrthoSnapOverPoint = false;
        public bool Snapped = false;


        /// <summary>
        /// After AddSnap this holds the type of the last candidate accepted. CalculateFinalPoint
        /// then replaces it with the kind of snap it settled on, and ClearSnaps sets it back to
        /// NoSnap.
        /// </summary>
        public DrawAreaControl.DrawToolSnapType ToolSnap;
        /// <summary>
        /// Null until the first AddSnap. Each accepted candidate makes AddSnap rebuild the array
        /// with one more slot.
        /// </summary>
        public SnapAttribute[] Snaps;
        /// <summary>
        /// Set by Clear. While it is null, every tracker method here does nothing.
        /// </summary>
        private TrackerBase SnapTracker;
        private DrawTools.App.AppManager App;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="Appin"></param>
        public SnapResults(DrawTools.App.AppManager Appin)
        {
            App = Appin;
        }
        /// <summary>
        ///  overloaded construtor
        /// </summary>
        /// <param name="Appin"></param>
        /// <param name="allowArcCentres"></param>
        public SnapResults(DrawTools.App.AppManager Appin, bool allowArcCentres)
        {
            App = Appin;
            AllowArcCentres = allowArcCentres;
        }

        public void Clear(PointD clickpoint)
        {
            Clear(clickpoint, null, false);

        }

        public void Clear(PointD clickpoint, bool orthoOverPoint)
        {
            Clear(clickpoint, null, orthoOverPoint);
        }

        /// <summary>
        /// Call this before adding candidates for a new pointer position. It stores the pointer as
        /// ClickPoint, sets the tracker to drive (null turns tracking off) and empties the
        /// candidate list.
        /// </summary>
        public void Clear(PointD clickpoint, TrackerBase currentTracker, bool orthoOverPoint)
        {
            ClickPoint = new PointD(clickpoint);
            SnapTracker = currentTracker;
            OrthoSnapOverPoint = orthoOverPoint;
            ClearSnaps();
        }

        /// <summary>
        /// Leaves ClickPoint, the tracker and the start points as they are, so only the candidate
        /// list, ToolSnap and Snapped are reset.
        /// </summary>
        public void ClearSnaps()
        {
            Snaps = null;
            ToolSnap = DrawAreaControl.DrawToolSnapType.NoSnap;
            Snapped = false;
        }

        public override string ToString()
        {
            return Bearing.ToString("0.000") + ":" + FromLine.ToString();
        }

        /// <summary>
        /// ClickPoint is first set to from and then handed to SurveyMaths.traverse with the bearing
        /// and distance, so the result ends up in ClickPoint rather than being returned.
        /// </summary>
        public void Traverse(PointD from, double bearing, double distance)
        {
            ClickPoint.Copy(from);
            SurveyMaths.traverse(bearing, distance, ClickPoint);
        }

        public void SetUltimateStartPoint(PointD pt)
        {
            UltimateStartPoint.Copy(pt);
            UseUltimateStartPoint = true;
        }

        /// <summary>
        /// Adds a candidate unless an existing one IsEqual to it, in which case Snaps and ToolSnap
        /// stay unchanged. The array is rebuilt one slot larger with null entries dropped, and x
        /// ends at the count of kept entries, which is the free last slot. Example: Snaps = [A,
        /// null]; adding B keeps [A], builds an array of length 2, sets x = 1, gives [A, B], and
        /// ToolSnap becomes B's type.
        /// </summary>
        public void AddSnap(SnapAttribute snap)
        {
            if (snap == null)
                return;

            int x = 0;
            if (Snaps == null)
            {
                Snaps = new SnapAttribute[1] { snap };
            }
            else
            {
                // strip out the duplicates
                var list = new List<SnapAttribute>();
                for (int i = 0; i < Snaps.Length; i++)
                {
                    if (Snaps[i] == null)
                        continue;

                    list.Add(Snaps[i]);

                    if (Snaps[i].IsEqual(snap))
                        return;
                }

                Snaps = new SnapAttribute[list.Count + 1];

                for (x = 0; x < list.Count; x++)
                {
                    Snaps[x] = list[x];
                }
            }

            Snaps[x] = snap;

            ToolSnap = snap.SnapType;
        }

        /// <summary>
        /// Resolves the candidates in a fixed priority: crossings that need two snaps come before
        /// single-snap fallbacks. A crossing wins only if CheckAndSetFinalPoint finds it within
        /// snapwindow of ClickPoint; otherwise control falls through to the next case. Returns true
        /// when a snap was accepted, with ToolSnap naming the kind used. With hitTracker set, the
        /// tracker is re-anchored on success or reset in the cases that accept without a crossing.
        /// </summary>
        public bool CalculateFinalPoint(DrawAreaControl drawArea, bool firstPoint, bool hitTracker, double snapwindow)
        {
            // With no candidates, or with a midpoint snap, a midpoint is accepted as it stands and
            // an empty list fails. In both cases the tracker is reset rather than dragged.
            if (Snaps == null || Snaps.Length == 0 || ToolSnap == DrawAreaControl.DrawToolSnapType.MidpointSnap)
            {
                if (hitTracker)
                    TrackerReset(drawArea);

                // just accept the snaps ins this case as it is just a midpoint of other lines
                if (ToolSnap == DrawAreaControl.DrawToolSnapType.MidpointSnap)
                    return true;
                else
                    return false;
            }

            // A lone tangent snap is accepted without any crossing, and ClickPoint stays where it
            // is.
            if (Snaps != null && Snaps.Length == 1 && ToolSnap == DrawAreaControl.DrawToolSnapType.TangentSnap)
            {
                if (hitTracker)
                    TrackerReset(drawArea);
                return true;
            }

            // count orthos
            bool ortho = false;
            bool line = false;
            bool arc = false;
            bool perp = false;
            bool tangent = false;
            bool fewOrthos = false;
            // Only these five kinds set a flag. A list holding only other kinds, such as
            // AlignedSnap, reaches the final false with ToolSnap left as AddSnap set it.
            foreach (SnapAttribute snap in Snaps)
            {
                if (snap.SnapType == DrawAreaControl.DrawToolSnapType.OrthoSnap)
                {
                    ortho = true;
                }
                else if (snap.SnapType == DrawAreaControl.DrawToolSnapType.LineSnap)
                {
                    line = true;
                }
                else if(snap.SnapType == DrawAreaControl.DrawToolSnapType.ArcSnap)
                {
                    arc = true;
                }
                else if (snap.SnapType == DrawAreaControl.DrawToolSnapType.PerpendicularSnap)
                {
                    perp = true;
                }
                else if (snap.SnapType == DrawAreaControl.DrawToolSnapType.TangentSnap)
                {
                    tangent = true;
                }
            }

            // fewOrthos means at least two ortho bearings and no line, which enables the
            // bearing-to-bearing crossing further down.
            if (ortho && !line)  // got a few orthos without a line
                fewOrthos = GetSnapCount(DrawAreaControl.DrawToolSnapType.OrthoSnap) > 1;

            SnapAttribute ortho1 = null;
            SnapAttribute ortho2 = null;

            if (ortho && !tangent)
            {
                if (ortho && line || (perp && line))
                {
                    // is there a perpendicular snape instead
                    if (ortho)
                        ortho1 = GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
                    else if (perp)
                        ortho1 = GetSnap(DrawAreaControl.DrawToolSnapType.PerpendicularSnap);

                    SnapAttribute line1 = GetSnap(DrawAreaControl.DrawToolSnapType.LineSnap);

                    // Crosses the first line snap, through its FromPoint and ToPoint, with the
                    // first ortho bearing from its FromPoint. On success the result counts as a
                    // line snap and the tracker is anchored at the ortho's origin.
                    if (ortho1 != null && line1 != null && CalculateFinalPoint(line1.FromPoint, line1.ToPoint, ortho1.FromPoint, ortho1.brg, snapwindow))
                    {
                        if (hitTracker)
                            UpdateTracker(drawArea, ortho1.FromPoint);

                        ToolSnap = DrawAreaControl.DrawToolSnapType.LineSnap;
                        return true;
                    }
                }
                if (ortho && arc)
                {
                    // find the intesection with the center
                    ortho1 = GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
                    SnapAttribute arc1 = GetSnap(DrawAreaControl.DrawToolSnapType.ArcSnap);
                    // Crosses the ortho bearing with the circle about the arc's CenterPoint that
                    // passes through its ToPoint. Here the tracker is reset rather than anchored,
                    // and ToolSnap becomes ArcSnap.
                    if (ortho1 != null && arc1 != null && CalculateFinalPoint(arc1.FromPoint, arc1.ToPoint, arc1.CenterPoint, ortho1.FromPoint, ortho1.brg, snapwindow))
                    {
                        if (hitTracker)
                            TrackerReset(drawArea);

                        ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
                        return true;
                    }
                }
            }

            // Crosses the first two ortho bearings. The tracker is anchored at whichever origin is
            // not LineStartPoint: if ortho1 starts at LineStartPoint, ortho2's origin is used
            // instead.
            if (fewOrthos)
            {
                ortho1 = GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap, 1);
                ortho2 = GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap, 2);
                if (ortho1 != null && ortho2 != null && CalculateFinalPoint(ortho1.FromPoint, ortho1.brg, ortho2.FromPoint, ortho2.brg, snapwindow))
                {
                    if (hitTracker)
                    {
                        if (ortho1.FromPoint.IsEqual(LineStartPoint))
                            UpdateTracker(drawArea, ortho2.FromPoint);
                        else
                            UpdateTracker(drawArea, ortho1.FromPoint);
                    }
                    ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
                    return true;
                }
            }

            // Crosses the ortho bearing with a perpendicular or tangent bearing. If both kinds are
            // present, ortho2 ends up as the tangent snap because it is fetched second. Even so,
            // ToolSnap reports PerpendicularSnap and the tracker is anchored at ortho2, because
            // perp is tested first in those checks.
            if ((ortho && perp) || (ortho && tangent))
            {
                // are normal to line and normal to arc
                ortho1 = GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
                
                if (perp)
                    ortho2 = GetSnap(DrawAreaControl.DrawToolSnapType.PerpendicularSnap);
                
				if(tangent)
                    ortho2 = GetSnap(DrawAreaControl.DrawToolSnapType.TangentSnap);
                
                if (ortho1 != null && ortho2 != null && CalculateFinalPoint(ortho1.FromPoint, ortho1.brg, ortho2.FromPoint, ortho2.brg, snapwindow))
                {
                    if (hitTracker)
                    {
                        if (perp)
                            UpdateTracker(drawArea, ortho2.FromPoint);
                        else
                            UpdateTracker(drawArea, ortho1.FromPoint);
                    }

                    if (perp)
                        ToolSnap = DrawAreaControl.DrawToolSnapType.PerpendicularSnap;
                    else if (tangent)
                        ToolSnap = DrawAreaControl.DrawToolSnapType.TangentSnap;
                    else
                        ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
                    return true;
                }
            }

            // A single ortho or perpendicular bearing with no line or arc to cross is accepted
            // with ClickPoint unchanged. If both kinds exist, ortho1 is the ortho snap but
            // ToolSnap ends as PerpendicularSnap, because that assignment runs last.
            if ((ortho | perp) && !line && !arc)
            {
                // only an ortho - use it
                if (ortho)
                    ortho1 = GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
                else if (perp)
                    ortho1 = GetSnap(DrawAreaControl.DrawToolSnapType.PerpendicularSnap);

                if (ortho1 != null)
                {
                    if (hitTracker)
                        UpdateTracker(drawArea, ortho1.FromPoint);

                    if (ortho)
                        ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
                    if (perp)
                        ToolSnap = DrawAreaControl.DrawToolSnapType.PerpendicularSnap;

                    return true;
                }

            }
            // A line, tangent or arc with no successful crossing is accepted with ClickPoint
            // unchanged. ToolSnap prefers LineSnap, then TangentSnap, then ArcSnap. This also
            // catches an ortho-plus-line case whose crossing fell outside the window.
            if (line | tangent | arc)
            {
                // only a line - will sort out later if just a line snap
                if (line)
                    ToolSnap = DrawAreaControl.DrawToolSnapType.LineSnap;
                else if(tangent)
                    ToolSnap = DrawAreaControl.DrawToolSnapType.TangentSnap;
                else if (arc)
                    ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
                return true;
            }

            // Nothing usable was found: the tracker is reset and the method reports failure.
            if (hitTracker)
                TrackerReset(drawArea);

            return false;
        }

        /// <summary>
        /// find the intersection point between 2 snaps bearings from fixed origins
        /// </summary>
        /// <param name="line1Start"></param>
        /// <param name="Line1Bearing"></param>
        /// <param name="Line2Start"></param>
        /// <param name="Line2Bearing"></param>
        /// <returns>false if a start point is missing or the intersection is outside the snap window</returns>
        public bool CalculateFinalPoint(PointD line1Start, double Line1Bearing, PointD Line2Start, double Line2Bearing, double snapwindow)
        {
            // A missing origin fails before any maths runs.
            if (line1Start == null || Line2Start == null)
                return false;

            bool retval = true;
            double reverseOrthoBrg = 0;
            double x, y, s1, s2;
            s1 = s2 = x = y = reverseOrthoBrg;

            // The offset from Line2Start to line1Start goes through polar and then, with both
            // bearings, into brgint, whose s1 is used as the distance along Line2Bearing. The
            // final point is Line2Start minus the coord offset of s1 on that bearing. When brgint
            // returns -1 this overload returns true and ClickPoint does not move.
            SurveyMaths.polar(line1Start.X - Line2Start.X, line1Start.Y - Line2Start.Y, ref x, ref y);
            if (SurveyMaths.brgint(Line2Bearing, Line1Bearing, x, y, ref s1, ref s2) != -1)
            {
                // now get back to the point
                double ow2x = 0, ow2y = 0;
                SurveyMaths.coord(Line2Bearing, s1, ref ow2x, ref ow2y);
                return CheckAndSetFinalPoint(Line2Start.X - ow2x, Line2Start.Y - ow2y, snapwindow);

            }

            return retval;
        }

        /// <summary>
        /// get the intersection between a bearing from another point with arbitrary bearing
        /// </summary>
        /// <param name="lineStart"></param>
        /// <param name="LineTo"></param>
        /// <param name="BearingStartPoint"></param>
        /// <param name="bearing"></param>
        /// <returns>false if no solution</returns>
        public bool CalculateFinalPoint(PointD lineStart, PointD LineTo, PointD BearingStartPoint, double bearing, double snapwindow)
        {
            if (lineStart == null || LineTo == null || BearingStartPoint == null)
                return false;


            bool retval = true;
            double reverseOrthoBrg = 0;
            double x, y, r, s1;
            r = s1 = x = y = reverseOrthoBrg;

            // reverseOrthoBrg is derived by polar from the difference lineStart minus LineTo. r is
            // then reused as an out value of brgint, so its polar result is overwritten. The final
            // point is lineStart minus the coord offset of r along that bearing. Unlike the
            // two-bearing overload, brgint returning -1 gives false here.
            SurveyMaths.polar(lineStart.X - LineTo.X, lineStart.Y - LineTo.Y, ref reverseOrthoBrg, ref r);
            SurveyMaths.polar(BearingStartPoint.X - lineStart.X, BearingStartPoint.Y - lineStart.Y, ref x, ref y);

            if (SurveyMaths.brgint(reverseOrthoBrg, bearing, x, y, ref r, ref s1) == -1)
            {
                retval = false;
            }

            else
            {
                // now get back to the point
                double ow2x = 0, ow2y = 0;
                SurveyMaths.coord(reverseOrthoBrg, r, ref ow2x, ref ow2y);
                return CheckAndSetFinalPoint(lineStart.X - ow2x, lineStart.Y - ow2y, snapwindow);
            }

            return retval;
        }

        public bool CalculateFinalPoint(PointD lineStart, PointD LineTo, PointD LineCentre, PointD BearingStartPoint, double bearing, double snapwindow)
        {
            if (lineStart == null || LineTo == null ||LineCentre == null || BearingStartPoint == null)
                return false;

            bool retval = true;
            // The radius is the distance from the centre to LineTo, so the arc's end point fixes
            // the circle that the bearing is cut against.
            double radius = LineTo.Length(LineCentre);

            // now find the point along the bearing that is at the given radius from the line centre
            // - uses quadratic solution
            double ax, ay, bx, by;
            ax = ay = bx = by = 0;
            // Only when arc_line_intersects returns 1 are the two candidate points compared. The
            // one nearer the pointer goes to the window check. Any other return leaves ClickPoint
            // as it is and returns true.
            if (SurveyMaths.arc_line_intersects(bearing, radius, LineCentre.X, LineCentre.Y,
                                            BearingStartPoint.X, BearingStartPoint.Y, ref ax, ref ay, ref bx, ref by) == 1)
            {
                // return the point closest to mouse of the 2
                double newX = 0, newY = 0;
                SurveyMaths.FindClosestPoint(ClickPoint.ToPointW(), new PointW(ax, ay), 
                    new PointW(bx, by), ref newX, ref newY);

                return CheckAndSetFinalPoint(newX, newY, snapwindow);
            }

            return retval;
        }

        /// <summary>
        /// check if within snap window and if so update CP
        /// </summary>
        /// <param name="newX"></param>
        /// <param name="newY"></param>
        /// <returns>true if within window</returns>
        public bool CheckAndSetFinalPoint(double newX, double newY, double snapwindow)
        {
            //  make sure point is within snap distance
            if (ClickPoint.Length(newX, newY) > snapwindow)
            {
                return false;
            }
            // Reached when the candidate is within snapwindow or exactly on it. With a window of
            // 5, a point 5 away is copied into ClickPoint, while one 5.1 away returns false and
            // leaves ClickPoint unchanged.
            ClickPoint.Copy(newX, newY);
            return true;
        }

        /// <summary>
        /// True when a candidate of that type has been added since the last Clear or ClearSnaps.
        /// </summary>
        public bool IsSnapActive(DrawAreaControl.DrawToolSnapType type)
        {
            return GetSnap(type) != null;
        }

        /// <summary>
        /// Returns the first candidate of the type in insertion order, or null.
        /// </summary>
        private SnapAttribute GetSnap(DrawAreaControl.DrawToolSnapType type)
        {
            SnapAttribute snap = null;
            if (Snaps == null || Snaps.Length == 0)
                return null;

            foreach (SnapAttribute snp in Snaps)
            {
                if (type == snp.SnapType)
                {
                    snap = snp;
                    break;
                }
            }
            return snap;
        }

        /// <summary>
        /// Returns the cnt-th candidate of the type, counting from 1. If fewer exist it returns the
        /// last one found, and null if there are none. Example: with ortho snaps O1, O2 and O3, cnt
        /// 2 gives O2 and cnt 5 gives O3.
        /// </summary>
        private SnapAttribute GetSnap(DrawAreaControl.DrawToolSnapType type, int cnt)
        {
            SnapAttribute snap = null;
            if (Snaps == null || Snaps.Length == 0)
                return null;

            int count = 1;
            foreach (SnapAttribute snp in Snaps)
            {
                if (type == snp.SnapType)
                {
                    snap = snp;
                    if (cnt == count)
                        break;
                    count++;
                }
            }
            return snap;
        }

        /// <summary>
        /// Counts the candidates of one type, giving 0 for a null or empty list.
        /// </summary>
        private int GetSnapCount(DrawAreaControl.DrawToolSnapType type)
        {
            if (Snaps == null || Snaps.Length == 0)
                return 0;

            int count = 0;
            foreach (SnapAttribute snp in Snaps)
            {
                if (type == snp.SnapType)
                    count++;
            }
            return count;
        }


        /// <summary>
        /// Moves ReferencePoint to startFrom and starts a new tracker there, but only when a
        /// tracker was given to Clear. Otherwise ReferencePoint is left unchanged.
        /// </summary>
        public void CreateTracker(DrawAreaControl drawArea, PointD startFrom)
        {
            if (SnapTracker != null)
            {
                ReferencePoint.Copy(startFrom);
                CreateTracker(drawArea);
            }
        }

        public void CreateTracker(DrawAreaControl drawArea)
        {
            if(SnapTracker != null)
            {
                SnapTracker.TrackerUpdate(drawArea, SetTracker.New, ReferencePoint, 0);
            }
        }

        /// <summary>
        /// The order matters: the tracker is restarted at from and then dragged to ClickPoint.
        /// ClickPoint must therefore already hold the resolved point, as it does when
        /// CalculateFinalPoint calls this after a successful check.
        /// </summary>
        public void UpdateTracker(DrawAreaControl drawArea, PointD from)
        {
            CreateTracker(drawArea, from);
            UpdateTracker(drawArea);
        }

        /// <summary>
        /// Reset and drag both need the tracker to report a valid current entity, whereas
        /// CreateTracker only needs a tracker to exist.
        /// </summary>
        public void TrackerReset(DrawAreaControl drawArea)
        {
            if (SnapTracker != null && SnapTracker.IsValidCurrentEntity)
            {
                SnapTracker.TrackerReset(drawArea);
            }
        }


        public void UpdateTracker(DrawAreaControl drawArea)
        {
            if (SnapTracker != null && SnapTracker.IsValidCurrentEntity)
            {
                SnapTracker.TrackerUpdate(drawArea, SetTracker.Drag, ClickPoint, 0);
            }
        }

    }


    /// <summary>
    /// this is just a dto
    /// </summary>
    public class SnapAttribute
    {
        public DrawAreaControl.DrawToolSnapType SnapType;
        public float brg;
        public float distance;
        /// <summary>
        /// The origin of a bearing snap, or the start of a line or arc snap. It stays null with the
        /// bearing-only constructor, and IsEqual and the CalculateFinalPoint overloads check for
        /// that null.
        /// </summary>
        public PointD FromPoint;
        public PointD ToPoint;
        public PointD CenterPoint;
        public bool FromLine;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="bearing"></param>
        /// <param name="lineorarc"></param>
        /// <param name="type"></param>
        public SnapAttribute(float bearing, bool lineorarc, DrawAreaControl.DrawToolSnapType type)
        {
            SnapType = type;
            brg = bearing;
            FromLine = lineorarc;
        }

        public SnapAttribute(PointD from, double bearing, DrawAreaControl.DrawToolSnapType type)
        {
            SnapType = type;
            brg = (float)bearing;
            FromPoint = new PointD(from);
        }

        public SnapAttribute(PointD from, PointD to, PointD center)
        {
            SnapType = DrawAreaControl.DrawToolSnapType.ArcSnap;
            FromPoint = new PointD(from);
            ToPoint = new PointD(to);
            CenterPoint = new PointD(center);
        }

        public SnapAttribute(PointD from, PointD to)
        {
            FromPoint = new PointD(from);
            ToPoint = new PointD(to);
            SnapType = DrawAreaControl.DrawToolSnapType.LineSnap;
        }

        public SnapAttribute(PointD from, PointD to, int type)
        {
            FromPoint = new PointD(from);
            ToPoint = new PointD(to);
            // A type of 1 gives a line snap, and any other value gives AlignedSnap.
            if (type == 1) SnapType = DrawAreaControl.DrawToolSnapType.LineSnap;
            else SnapType = DrawAreaControl.DrawToolSnapType.AlignedSnap;
        }

        public override string ToString()
        {
            return brg.ToString("0.000") + ":" + SnapType.ToString();
        }

        /// <summary>
        /// Two candidates count as the same when their types match and any one of these holds:
        /// equal FromPoint, equal ToPoint, or the same bearing by issamebearing. Candidates of
        /// different types are never equal, so a line and an ortho from the same point are both
        /// kept.
        /// </summary>
        public bool IsEqual(SnapAttribute data)
        {
            // check if the data is mostly the same
            if (SnapType == data.SnapType)
            {
                if (FromPoint != null && data.FromPoint != null && FromPoint.IsEqual(data.FromPoint))
                    return true;
                if (ToPoint != null && data.ToPoint != null && ToPoint.IsEqual(data.ToPoint))
                    return true;
                if (SurveyMaths.issamebearing(brg, data.brg))
                    return true;

            }
            return false;
        }


    }
}
