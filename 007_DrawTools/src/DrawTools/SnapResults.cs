/*
 * Collects the snaps found around a click and resolves them into a final point and a reported snap
 * type. A search calls Clear to reset the click point, tracker and snaps, then calls AddSnap for
 * each candidate. CalculateFinalPoint(drawArea, ...) then tries fixed combinations in order: line
 * with ortho, arc with ortho, two orthos, ortho with perpendicular or tangent, then lone snaps. It
 * intersects them through the geometric overloads, which move ClickPoint only when
 * CheckAndSetFinalPoint finds the result within the snap window. Tracker drawing goes to the
 * TrackerBase passed to Clear.
 */
using System.Collections.Generic;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class SnapResults
    {
		public PointD ReferencePoint = new PointD();
		public float Bearing;
		public float OrthoBearing = -1.0f;
        public double Distance;
        public bool AllowArcCentres;

        public bool FromLine;
        public bool OrthoSnapOverPoint;

        /// <summary>
        /// When two orthos are intersected, this is compared with the first ortho's FromPoint to
        /// pick which start the tracker is drawn from.
        /// </summary>
        public PointD LineStartPoint = new PointD();
        /// <summary>
        /// Holds the click given to Clear. It is overwritten by Traverse, or by
        /// CheckAndSetFinalPoint when a computed intersection lies within the snap window.
        /// </summary>
        public PointD ClickPoint = new PointD();
        public bool Snapped;
        public JaltaRa.PointD UltimateStartPoint = new PointD();
        public bool UseUltimateStartPoint;
        public DrawAreaControl.DrawToolSnapType ToolSnap;
        public SnapAttribute[] Snaps;

        /// <summary>
        /// Set only through Clear. The one- and two-argument Clear overloads leave it null, which
        /// makes every tracker method in this class do nothing.
        /// </summary>
        private TrackerBase SnapTracker;
        private DrawTools.App.AppManager App;

        public SnapResults(DrawTools.App.AppManager  Appin)
        {
            App = Appin;
        }

        public SnapResults(DrawTools.App.AppManager Appin, bool allowArcCentres)
        {
            App = Appin;
            AllowArcCentres=allowArcCentres;
        }

        public void Clear(PointD clickpoint)
        {
            Clear(clickpoint, null, false);
        }

        public void Clear(PointD clickpoint, bool orthoOverPoint)
        {
            Clear(clickpoint, null, orthoOverPoint);
        }

        public void Clear(JaltaRa.PointD clickpoint, TrackerBase currentTracker, bool orthoOverPoint)
        {
            ClickPoint = new JaltaRa.PointD(clickpoint);
            SnapTracker = currentTracker;
            OrthoSnapOverPoint = orthoOverPoint;
            // Resets the snaps, so AddSnap calls after this start a fresh list.
            ClearSnaps();
        }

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
        /// Sets ClickPoint to from and then moves it by bearing and distance, so the result is
        /// measured from from, not from the old click.
        /// </summary>
        public void Traverse(JaltaRa.PointD from, double bearing, double distance)
        {
            ClickPoint.Copy(from);
            SurveyMaths.traverse(bearing, distance, ClickPoint);
        }

        public void SetUltimateStartPoint(JaltaRa.PointD pt)
        {
            UltimateStartPoint.Copy(pt);
            UseUltimateStartPoint=true;
        }



        /// <summary>
        /// Ignores a null snap, and leaves everything unchanged if an equal snap by
        /// SnapAttribute.IsEqual is already held. Otherwise it rebuilds the array one slot larger
        /// with null entries dropped, puts the new snap last, and sets ToolSnap to its type.
        /// </summary>
        public  void AddSnap(SnapAttribute snap)
        {
            int snapIdx=0;   ;
            if (snap == null)
                return;

            if (Snaps == null)
                Snaps = new SnapAttribute[]{snap};
            else
            {
				List<SnapAttribute> newSnapList = new List<SnapAttribute>();
				for (int i = 0; i < Snaps.Length; i++)
				{
					if (Snaps[i] != null)
					{
						newSnapList.Add(Snaps[i]);
						if(Snaps[i].IsEqual(snap))
							return;
					}
				}

				// After this loop snapIdx equals newSnapList.Count, the spare last slot. For
				// example, two kept snaps give a three-slot array and the new snap goes to index
				// 2.
				Snaps = new SnapAttribute[newSnapList.Count + 1];
				for (snapIdx = 0; snapIdx < newSnapList.Count; snapIdx++)
				{
					Snaps[snapIdx] = newSnapList[snapIdx];
				}
            }

            // When Snaps was null, snapIdx is still 0, so this rewrites the single slot with the
            // same snap.
            Snaps[snapIdx] = snap;
            this.ToolSnap = snap.SnapType;
        }

        /// <summary>
        /// Returns true when the held snaps resolve to a usable result and false when none apply,
        /// with ToolSnap set to the type that won. Cases are tried in a fixed order and the first
        /// success returns. Only the intersection cases move ClickPoint, and hitTracker decides
        /// whether the tracker is updated or reset.
        /// </summary>
        public bool CalculateFinalPoint(DrawAreaControl drawArea, bool firstPoint, bool hitTracker, double snapwindow)
        {
            // ToolSnap is MidpointSnap when the last snap added was a midpoint. That is accepted
            // at once without any intersection, while an empty list gives false.
            if (this.Snaps == null || this.Snaps.Length == 0 || ToolSnap == DrawAreaControl.DrawToolSnapType.MidpointSnap)
            {
                if (hitTracker)
                    this.TrackerReset(drawArea);
                if (this.ToolSnap == DrawAreaControl.DrawToolSnapType.MidpointSnap)
                    return true;
                else
                    return false;
            }

            // A single tangent snap is accepted as it stands.
            if (this.Snaps != null && this.Snaps.Length == 1 && this.ToolSnap == DrawAreaControl.DrawToolSnapType.TangentSnap)
            {
                if (hitTracker)
                    this.TrackerReset(drawArea);
                return true;
            }

			bool orthoSnapPresent = false;
			bool lineSnapPresent = false;
			bool arcSnapPresent = false;
			bool perpendicularSnapPresent = false;
			bool tangentSnapPresent = false;
			bool moreThanTwoOrthoSnaps = false;

			// Only presence is recorded here; ortho snaps are counted separately below.
			foreach (SnapAttribute temp in this.Snaps)
			{
				switch (temp.SnapType)
				{
				case DrawAreaControl.DrawToolSnapType.OrthoSnap: orthoSnapPresent = true; break;
				case DrawAreaControl.DrawToolSnapType.LineSnap: lineSnapPresent = true; break;
				case DrawAreaControl.DrawToolSnapType.ArcSnap: arcSnapPresent = true; break;
				case DrawAreaControl.DrawToolSnapType.PerpendicularSnap: perpendicularSnapPresent = true; break;
				case DrawAreaControl.DrawToolSnapType.TangentSnap: tangentSnapPresent = true; break;
				}
			}

			if (orthoSnapPresent && !lineSnapPresent)
			{
				// True when there are at least two ortho snaps and no line snap.
				moreThanTwoOrthoSnaps = this.GetSnapCount(DrawAreaControl.DrawToolSnapType.OrthoSnap) > 1;
			}



			SnapAttribute ortho = null;
			SnapAttribute lineSnap = null;

            // Ortho/line and ortho/arc intersections are tried only when no tangent snap is
            // present.
            if (orthoSnapPresent && !tangentSnapPresent)
            {
				if ((orthoSnapPresent && lineSnapPresent) || (perpendicularSnapPresent && lineSnapPresent))
				{
					if (orthoSnapPresent)
						ortho = this.GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
					else if (perpendicularSnapPresent)
						ortho = this.GetSnap(DrawAreaControl.DrawToolSnapType.PerpendicularSnap);


					lineSnap = this.GetSnap(DrawAreaControl.DrawToolSnapType.LineSnap);
					if (ortho != null && lineSnap != null)
					{
						// Intersects the line through the line snap's two points with the ray from
						// the ortho's FromPoint at its bearing. On success the tracker is drawn
						// from the ortho start.
						if (this.CalculateFinalPoint(lineSnap.FromPoint, lineSnap.ToPoint, ortho.FromPoint, ortho.brg,
							snapwindow))
						{
							if (hitTracker)
								this.UpdateTracker(drawArea, ortho.FromPoint);
							this.ToolSnap = DrawAreaControl.DrawToolSnapType.LineSnap;
							return true;
						}
					}
				}

                if ((orthoSnapPresent && arcSnapPresent))
                {
                    ortho = this.GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
                    SnapAttribute arcSnap = this.GetSnap(DrawAreaControl.DrawToolSnapType.ArcSnap);
                    if (ortho != null && arcSnap != null)
                    {
                        // Intersects the ortho ray with the arc's circle. On success the tracker
                        // is reset rather than redrawn.
                        if (this.CalculateFinalPoint(arcSnap.FromPoint, arcSnap.ToPoint, arcSnap.CenterPoint, ortho.FromPoint, ortho.brg,
                            snapwindow))
                        {
                            if (hitTracker)
                                this.TrackerReset(drawArea);
                            this.ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
                            return true;
                        }
                    }
                }

            }

			// The first two orthos are intersected. The tracker starts from whichever ortho does
			// not begin at LineStartPoint; if the first starts there, the second ortho's start is
			// used.
			if (moreThanTwoOrthoSnaps)
			{
				ortho = this.GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap, 1);		// Get the first ortho
				SnapAttribute ortho2 = this.GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap, 2); // Get the second ortho
                if (ortho != null && ortho2 != null)
				{
					if (this.CalculateFinalPoint(ortho.FromPoint, ortho.brg, ortho2.FromPoint, ortho2.brg,
						snapwindow))
					{
						if (hitTracker)
                        {
                            if (ortho.FromPoint.IsEqual(LineStartPoint))
                                this.UpdateTracker(drawArea, ortho2.FromPoint);
                            else
                                this.UpdateTracker(drawArea, ortho.FromPoint);
                        }
						this.ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
						return true;
					}
				}
			}
			// When both perpendicular and tangent are held, the tangent snap becomes the second
			// ray, yet ToolSnap is reported as PerpendicularSnap and the tracker is drawn from the
			// tangent's FromPoint.
			if ((orthoSnapPresent && perpendicularSnapPresent) || (orthoSnapPresent && tangentSnapPresent))
			{
				ortho = this.GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
				if (perpendicularSnapPresent)
					lineSnap = this.GetSnap(DrawAreaControl.DrawToolSnapType.PerpendicularSnap);
				if (tangentSnapPresent)
					lineSnap = this.GetSnap(DrawAreaControl.DrawToolSnapType.TangentSnap);
				if (ortho != null && lineSnap != null)
				{
					if (this.CalculateFinalPoint(ortho.FromPoint, ortho.brg, lineSnap.FromPoint, lineSnap.brg,
						snapwindow))
					{
						if (hitTracker)
                        {
                            if(perpendicularSnapPresent)
								this.UpdateTracker(drawArea, lineSnap.FromPoint);
                            else
								this.UpdateTracker(drawArea, ortho.FromPoint);
                        }
                        if(perpendicularSnapPresent)
							this.ToolSnap = DrawAreaControl.DrawToolSnapType.PerpendicularSnap;
						else if (tangentSnapPresent)
							this.ToolSnap = DrawAreaControl.DrawToolSnapType.TangentSnap;
                        else
                            this.ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
						return true;
					}
				}
			}


            // A lone ortho or perpendicular snap, with no line or arc, is accepted without moving
            // ClickPoint. If both are held, the tracker starts from the ortho but ToolSnap ends as
            // PerpendicularSnap.
            if ((orthoSnapPresent || perpendicularSnapPresent) && !lineSnapPresent && !arcSnapPresent)
            {
				if (orthoSnapPresent)
					ortho = this.GetSnap(DrawAreaControl.DrawToolSnapType.OrthoSnap);
				else if (perpendicularSnapPresent)
					ortho = this.GetSnap(DrawAreaControl.DrawToolSnapType.PerpendicularSnap);

                if (ortho != null)
                {

                    if (hitTracker)
                        this.UpdateTracker(drawArea, ortho.FromPoint);
                    if (orthoSnapPresent)
                        this.ToolSnap = DrawAreaControl.DrawToolSnapType.OrthoSnap;
                    if (perpendicularSnapPresent)
                        this.ToolSnap = DrawAreaControl.DrawToolSnapType.PerpendicularSnap;

                    return true;
                }
            }



			// Remaining line, tangent or arc snaps are accepted without intersection and without
			// touching the tracker. ToolSnap takes the last match in the order line, tangent, arc,
			// so arc wins over the others.
			if (lineSnapPresent || tangentSnapPresent || arcSnapPresent)
			{
				if (lineSnapPresent)
					this.ToolSnap = DrawAreaControl.DrawToolSnapType.LineSnap;
				if (tangentSnapPresent)
					this.ToolSnap = DrawAreaControl.DrawToolSnapType.TangentSnap;
				if (arcSnapPresent)
					this.ToolSnap = DrawAreaControl.DrawToolSnapType.ArcSnap;
				return true;
			}

            // Reached only when none of the five types tested above is held, for example when only
            // AlignedSnap snaps are present.
            if (hitTracker)
                TrackerReset(drawArea);

            return false;
        }

        /// <summary>
        /// Intersects two rays given by start point and bearing. SurveyMaths.polar gives the
        /// bearing and length of the offset between the two starts, and SurveyMaths.brgint solves
        /// for the meeting point. SurveyMaths.coord turns Line2Bearing and the first brgint result
        /// into an x/y offset that is subtracted from Line2Start.
        /// </summary>
        public bool CalculateFinalPoint(JaltaRa.PointD line1Start,
            double Line1Bearing, JaltaRa.PointD Line2Start, double Line2Bearing, double snapwindow)
        {
            if(line1Start==null || Line2Start == null)
                return false;

            bool searchforarc=true;

            double bearing=0, distance=0;
            double l2brg=0, l2dst=0;

            SurveyMaths.polar(line1Start.X-Line2Start.X, line1Start.Y-Line2Start.Y, ref l2brg, ref l2dst);

            if (SurveyMaths.brgint(Line2Bearing, Line1Bearing, l2brg, l2dst, ref bearing, ref distance) == -1)
            {
            }
            else
            {
                double x=0, y=0;
				SurveyMaths.coord(Line2Bearing, bearing, ref x, ref y);
				return this.CheckAndSetFinalPoint(Line2Start.X - x, Line2Start.Y - y, snapwindow);

			}
            return searchforarc;
        }

        /// <summary>
        /// Returns false when any point is null or when brgint returns -1. Otherwise the point
        /// found by offsetting lineStart goes to CheckAndSetFinalPoint.
        /// </summary>
        public bool CalculateFinalPoint(JaltaRa.PointD lineStart, JaltaRa.PointD LineTo,
            JaltaRa.PointD BearingStartPoint, double bearing, double snapwindow)
        {
            if(lineStart == null || LineTo == null || BearingStartPoint == null)
                return false;

            bool searchforarc=true;

            double bearing1=0, distance1=0;
            double brg2=0, dst2=0;

            SurveyMaths.polar(lineStart.X-LineTo.X, lineStart.Y-LineTo.Y, ref bearing1, ref distance1);
            SurveyMaths.polar(BearingStartPoint.X - lineStart.X, BearingStartPoint.Y - lineStart.Y, ref dst2, ref brg2);

            if (SurveyMaths.brgint(bearing1, bearing, dst2, brg2, ref distance1, ref dst2) == -1)
            {
                searchforarc = false;
            }
            else
            {
                double x=0, y=0;
				SurveyMaths.coord(bearing1, distance1, ref x, ref y);
				return this.CheckAndSetFinalPoint(lineStart.X - x, lineStart.Y - y, snapwindow);

			}

            return searchforarc;
        }

        /// <summary>
        /// Intersects the ray from BearingStartPoint with a circle about LineCentre. The circle's
        /// radius is the distance from LineTo to LineCentre, so lineStart only takes part in the
        /// null check.
        /// </summary>
        public bool CalculateFinalPoint(JaltaRa.PointD lineStart, JaltaRa.PointD LineTo,
            JaltaRa.PointD LineCentre,
            JaltaRa.PointD BearingStartPoint, double bearing, double snapwindow)
        {
            if (lineStart == null || LineTo == null || LineCentre == null || BearingStartPoint == null)
                return false;

            bool searchforarc=true;

            double radLength = LineTo.Length(LineCentre);

            double tp1x=0, tp1y=0, tp2x=0, tp2y=0;
            int solns = SurveyMaths.arc_line_intersects(bearing, radLength, LineCentre.X, LineCentre.Y,
                BearingStartPoint.X, BearingStartPoint.Y,
                ref tp1x, ref tp1y, ref tp2x, ref tp2y);

            // When arc_line_intersects returns 1, the one of its two returned points nearer to
            // ClickPoint is checked against the snap window.
            if (solns == 1)
            {
				double x = 0, y = 0;

				SurveyMaths.FindClosestPoint(this.ClickPoint.ToPointW(), new PointW(tp1x, tp1y), new PointW(tp2x, tp2y), ref x, ref y);
				return this.CheckAndSetFinalPoint(x, y, snapwindow);
			}

            return searchforarc;
        }

        /// <summary>
        /// Accepts the computed point only if it lies within snapwindow of the current ClickPoint.
        /// For example, with a window of 0.5, a point 0.3 away moves ClickPoint and returns true,
        /// while one 0.7 away leaves ClickPoint and returns false.
        /// </summary>
        public bool CheckAndSetFinalPoint(double newX, double newY, double snapwindow)
        {
            if (ClickPoint.Length(newX, newY) > snapwindow)
                return false;

            ClickPoint.Copy(newX, newY);

            return true;
        }

        public bool IsSnapActive(DrawAreaControl.DrawToolSnapType type)
        {
            return GetSnap(type) != null;
        }

        /// <summary>
        /// Returns the first snap of the given type in insertion order, or null.
        /// </summary>
        private SnapAttribute GetSnap(DrawAreaControl.DrawToolSnapType type)
        {
            SnapAttribute snap = null;

            if (Snaps == null || Snaps.Length == 0)
                return null;

            foreach (SnapAttribute snapAttr in Snaps)
            {
                if (type == snapAttr.SnapType)
                {
                    snap = snapAttr;
                    break;
                }
            }

            return snap;
        }
		/// <summary>
		/// Returns the cnt-th snap of the type, counting from 1. If fewer exist it returns the last
		/// of that type, so asking for the third of two orthos gives the second, and none gives
		/// null.
		/// </summary>
		private SnapAttribute GetSnap(DrawAreaControl.DrawToolSnapType type, int cnt)
		{
			SnapAttribute snap = null;
			int snapcnt = 1;

            if (Snaps == null || Snaps.Length == 0)
                return null;

            foreach (SnapAttribute snapAttr in Snaps)
			{
				if(type == snapAttr.SnapType)
				{
					snap = snapAttr;
					if(cnt == snapcnt)
						break;
					snapcnt++;
				}
			}

			return snap;
		}

		private int GetSnapCount(DrawAreaControl.DrawToolSnapType type)
		{
			if (Snaps == null || Snaps.Length == 0)
				return 0;

			int noof = 0;

			foreach (SnapAttribute snapAttr in Snaps)
			{
				if (type == snapAttr.SnapType)
				{
					noof++;
				}
			}

			return noof;
		}

		/// <summary>
		/// ReferencePoint is changed only when a tracker exists, and the tracker is then redrawn
		/// from it.
		/// </summary>
		public void CreateTracker(DrawAreaControl drawArea, JaltaRa.PointD startFrom)
        {
            if (SnapTracker != null)
            {
                ReferencePoint.Copy(startFrom);
                this.CreateTracker(drawArea);
            }
        }
        public void CreateTracker(DrawAreaControl drawArea)
        {


            if (SnapTracker != null)
            {
                SnapTracker.TrackerUpdate(drawArea, 1, ReferencePoint, 0);
            }
        }
        /// <summary>
        /// Anchors the tracker at from and then draws it to ClickPoint. CalculateFinalPoint calls
        /// this after moving ClickPoint, so the tracker ends at the snapped point.
        /// </summary>
        public void UpdateTracker(DrawAreaControl drawArea, JaltaRa.PointD from)
        {
            this.CreateTracker(drawArea, from);
            this.UpdateTracker(drawArea);
        }

        public void TrackerReset(DrawAreaControl drawArea)
        {
            if (SnapTracker != null && SnapTracker.IsValidCurrentEntity)
                SnapTracker.TrackerReset(drawArea);
        }

        /// <summary>
        /// Unlike CreateTracker, this also requires IsValidCurrentEntity before drawing.
        /// </summary>
        public void UpdateTracker(DrawAreaControl drawArea)
        {
            if (SnapTracker != null && SnapTracker.IsValidCurrentEntity)
                SnapTracker.TrackerUpdate(drawArea, 2, ClickPoint, 0);
        }

    }
}
