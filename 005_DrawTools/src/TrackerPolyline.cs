/*
 * Four interactive trackers that turn clicked points into a working entity (CurrentEntity) and
 * derive from it a guide entity (DrawnEntity) showing the shape to be drawn. TrackerUpdate is
 * called with each click and handle number to create or move the working entity's handles and
 * record the snapped point number. CheckDirectionAndAddGuides then rebuilds the guide from those
 * points, shifting it when DgsMng reports a nonzero offset, and sets the readouts. The guide is
 * created on the first call with usable geometry and reused afterwards.
 */
using System.Linq;
using System.Windows.Forms;
using JaltaRa;

namespace DrawTools {
	/// <summary>
	/// Builds a polyline guide from the working entity's points.
	/// </summary>
	public class TrackerPolyline : TrackerBase {
		public TrackerPolyline() { }

		public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea) {
			if (CurrentEntity == null) {
				return false;
			}

			PointD[] apt = CurrentEntity.GetAllPoints();
			// With fewer than two points pmin2 is negative, so there is no last segment to test;
			// for one point pmin2 is -1 and the method returns false.
			int pmin2 = apt.Length - 2;
			int pmin1 = apt.Length - 1;
			if (pmin2 < 0 || pmin1 < 0) {
				return false;
			}

			PointW prevP = CurrentEntity.GetPointW(pmin2);
			PointW currentP = CurrentEntity.GetPointW(pmin1);

			// A zero-length last segment produces no guide and returns false.
			if (prevP.IsEqual(currentP)) {
				return false;
			}

			if (DrawnEntity == null) {
				DrawnEntity = new DrawPolyline(drawArea, false, true, false);
				DrawnEntity.AddNewGuideObject();
			}

			double d = drawArea.DgsMng.GetOffset();
			// A nonzero offset rebuilds the guide as a perpendicular offset of the working entity;
			// otherwise each point is copied to the same index.
			if (!SurveyMaths.iszero(d)) {
				// If the work file specifies an offset for this line then offset it
				DrawnEntity.PerpendicularOffset(CurrentEntity, d);
			}
			else {
				// No offset so replicate the guide line
				int p = 0;
				foreach (PointD ap in apt) {
					DrawnEntity.AddPoint(p, ap);
					p++;
				}
			}


			// The readout is the guide's total length, so with an offset it measures the offset
			// line, not the clicked one.
			DistanceReadout = DrawnEntity.GetLength();

			DrawnEntity.Invalidate();

			DrawnEntity.AddNewGuideObject();

			return true;
		}

		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno) {
			// The working entity here is a DrawLine; any other type, or a deleted one, is
			// discarded and replaced by a zero-length line at the click.
			if (CurrentEntity == null || CurrentEntity.Deleted || CurrentEntity.GetType() != typeof(DrawLine)) {
				this.DestroyCurrentEntity();
				CurrentEntity = new DrawLine(drawArea, clickPoint, clickPoint);
				CurrentEntity.AddNewGuideObject();
			}
			// Handle numbers start at 1 while point-number slots start at 0, so handle 1 records
			// into slot 0.
			CurrentEntity.SetPointNo(handle - 1, snapptno);
			CurrentEntity.MoveHandleTo(clickPoint, handle);
			// A real snapped point keeps its number; with no snap or NEWPOINT, the slot becomes
			// NEWPOINT only when both the program setting and this tracker's AllowNewPoint permit
			// it.
			if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT) {
				CurrentEntity.SetPointNo(handle - 1, snapptno);
			}
			else if (this.App.PgmSet.AllowNewPoint
				&& AllowNewPoint) {
				CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
			}
		}

	}

	public class TrackerLine : TrackerBase {
		/// <summary>
		/// Passed to AddNewGuideObject so the working line can be shown dashed.
		/// </summary>
		private bool dashed;

		public TrackerLine() { }

		public TrackerLine(bool dashedIn) {
			dashed = dashedIn;
		}

		public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea) {
			if (CurrentEntity == null) {
				return false;
			}
			PointW FPW = CurrentEntity.GetPointW(0);
			PointW SPW = CurrentEntity.GetPointW(1);

			if (FPW.IsEqual(SPW)) {
				return false;
			}

			double brg = 0.0, dist = 0.0;
			int ptFrom = 0, ptTo = 1;

			if (DrawnEntity == null) {
				DrawnEntity = new DrawLine(drawArea, CurrentEntity.GetPointD(ptFrom), CurrentEntity.GetPointD(ptTo));
				DrawnEntity.AddNewGuideObject();
			}

			// Move the drawn guide line to its new position for the current offset
			double d = drawArea.DgsMng.GetOffset();

			// If the work file specifies an offset for this line then offset it
			if (SurveyMaths.iszero(d)) {
				// With zero offset the guide ends follow the working line's ends exactly.
				DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(ptFrom), 1);
				DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(ptTo), 2);

			}
			else {
				PointD ptBearingFrom = new PointD(CurrentEntity.GetPointD(Tool.LINE_FROM)), ptBearingTo = new PointD(CurrentEntity.GetPointD(Tool.LINE_TO));
				SurveyMaths.polar(ptBearingFrom, ptBearingTo, ref brg, ref dist);
				// Both ends move the same distance d along the bearing turned by 90 degrees, so
				// the guide stays parallel to the clicked line; traverse changes the passed point
				// itself.
				SurveyMaths.traverse(brg + 90, d, ptBearingFrom);
				DrawnEntity.MoveHandleTo(ptBearingFrom, 1);
				SurveyMaths.traverse(brg + 90.0, d, ptBearingTo);
				DrawnEntity.MoveHandleTo(ptBearingTo, 2);
			}

			// dist is set only in the offset branch; with zero offset it keeps its initial 0.
			DistanceReadout = dist;

			DrawnEntity.Invalidate();

			DrawnEntity.AddNewGuideObject();

			return true;
		}

		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno) {
			if (CurrentEntity == null || CurrentEntity.Deleted || CurrentEntity.GetType() != typeof(DrawLine)) {
				this.DestroyCurrentEntity();

				CurrentEntity = new DrawLine(drawArea, clickPoint, clickPoint);
				CurrentEntity.AddNewGuideObject(dashed);

			}
			CurrentEntity.SetPointNo(handle - 1, snapptno);
			CurrentEntity.MoveHandleTo(clickPoint, handle);

			if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT) {
				CurrentEntity.SetPointNo(handle - 1, snapptno);
			}
			else if (this.App.PgmSet.AllowNewPoint
				&& AllowNewPoint) {
				CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
			}
		}
	}

	public class TrackerArc3Point : TrackerBase {
		/// <summary>
		/// When true the guide is drawn as a full circle through the three clicked points.
		/// </summary>
		public bool DrawArcAsCircle = false;

		public TrackerArc3Point() { }

		public TrackerArc3Point(bool circle) {
			DrawArcAsCircle = circle;
		}

		public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea) {
			if (CurrentEntity == null) {
				return false;
			}

			PointW FPW = CurrentEntity.GetPointW(0);
			PointW SPW = CurrentEntity.GetPointW(1);
			PointW TPW = CurrentEntity.GetPointW(2);

			if (SPW.IsEqual(TPW) || SPW.IsEqual(FPW)) {
				return false;
			}

			// Finds the centre of the circle through the three points and its radius in dist.
			double centX = 0, centY = 0, dist = 0;
			SurveyMaths.centre(FPW.e, FPW.n,
				SPW.e, SPW.n,
				TPW.e, TPW.n,
				ref centX, ref centY, ref dist);

			PointW pWCentre = new PointW(centX, centY);

			PointD pDCentre = new PointD(pWCentre);

			// Calculate the bearing and distance from the centre to the three draw points
			double bigb1 = 0, bigb2 = 0, bigb3 = 0;
			double d1 = 0, d2 = 0, d3 = 0;

			// Bearings are taken from the centre to each point by passing coordinate differences.
			SurveyMaths.polar(FPW.e - pWCentre.e, FPW.n - pWCentre.n,
				ref bigb1, ref d1);

			SurveyMaths.polar(TPW.e - pWCentre.e, TPW.n - pWCentre.n,
				ref bigb2, ref d2);

			SurveyMaths.polar(SPW.e - pWCentre.e, SPW.n - pWCentre.n,
				ref bigb3, ref d3);

			int fp = 0;
			int sp = 2;

			ArcReversed = false;

			// A result of 0 means the arc runs the other way, so start and end indices are swapped
			// and ArcReversed is set for the offset rules below.
			int inc = SurveyMaths.included_angle(bigb1, bigb2, bigb3);

			if (inc == 0) {
				// arc is reversed
				fp = 2;
				sp = 0;
				ArcReversed = true;
			}

			if (DrawnEntity == null) {
				DrawnEntity = new Draw2PointArc(drawArea,
					CurrentEntity.GetPointD(fp), CurrentEntity.GetPointD(sp), pDCentre);
				DrawnEntity.AddNewGuideObject();
			}

			// Handle 1 is the arc start and handle 2 the centre.
			DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(fp), 1);
			DrawnEntity.MoveHandleTo(pDCentre, 2);

			double d = drawArea.DgsMng.GetOffset();

			if (DrawArcAsCircle) {
				if (SurveyMaths.iszero(d)) {
					DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(fp), 3);
				}
				else {
					PointD centrePoint = new PointD(pDCentre);
					SurveyMaths.polar(CurrentEntity.GetPointD(fp), centrePoint,
						ref bigb1, ref dist);
					// The offset changes the start-to-centre distance: for radius 10 and offset 2,
					// 8 when not reversed and 12 when reversed, keeping the offset on one side of
					// the direction of travel.
					if (ArcReversed) {
						dist += d;
					}
					else {
						dist -= d;
					}
					SurveyMaths.traverse(bigb1, dist, centrePoint);
					DrawnEntity.MoveHandleTo(centrePoint, 3);
				}

				// The readout is the diameter.
				DistanceReadout = dist * 2;
			}
			else {
				if (SurveyMaths.iszero(d)) {
					DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(sp), 3);
					double dTemp = 0.0;

					// BearingReadout receives the chord bearing from start to end through the ref
					// argument.
					SurveyMaths.polar(CurrentEntity.GetPointD(fp), CurrentEntity.GetPointD(sp),
						ref BearingReadout, ref dTemp);
				}
				else {
					// Both ends begin at the centre and are moved along their bearings by the
					// adjusted distance; both bearings meet the centre at the same radius, so dist
					// from either end is the same.
					PointD startPoint = new PointD(pDCentre);
					PointD endPoint = new PointD(pDCentre);

					SurveyMaths.polar(CurrentEntity.GetPointD(fp), startPoint,
						ref bigb1, ref dist);
					SurveyMaths.polar(CurrentEntity.GetPointD(sp), startPoint,
						ref bigb2, ref dist);

					if (ArcReversed) {
						dist += drawArea.DgsMng.GetOffset();
					}
					else {
						dist -= drawArea.DgsMng.GetOffset();
					}

					SurveyMaths.traverse(bigb1, dist, startPoint);
					SurveyMaths.traverse(bigb2, dist, endPoint);

					DrawnEntity.MoveHandleTo(startPoint, 1);
					DrawnEntity.MoveHandleTo(endPoint, 3);
				}

				DistanceReadout = dist * 2;
			}

			DrawnEntity.Invalidate();
			this.TrackerRestoreDrawnGuideEntity(drawArea);

			return true;
		}
		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno) {
			if (CurrentEntity == null || CurrentEntity.Deleted) {
				CurrentEntity = new Draw3PointArc(drawArea, clickPoint);
				CurrentEntity.LayerID = -1;
			}

			CurrentEntity.MoveHandleTo(clickPoint, handle);

			switch (handle) {
				case 2:
					// Placing the second handle sets Delay to 5.
					Delay = 5;
					break;

				case 1:  //fromPoint1
					break;

				case 3: //toPoint
					break;
			}

			// A snapped point is selected and its number recorded only when a DrawPoint with that
			// number is found.
			if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT) {
				Entity findPt = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
				if (findPt != null) {
					drawArea.LayerMng.SelectObject(findPt);

					CurrentEntity.SetPointNo(handle - 1, snapptno);
				}
			}
			else if (this.App.PgmSet.AllowNewPoint) {
				CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
			}
		}
	}

}
