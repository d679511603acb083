using System.Linq;
using JaltaRa;

namespace DrawTools {
	/// <summary>
	/// Tracks a polygon as a polyline built from clicks; the guide copy shows it, shifted sideways
	/// by the work file offset when that is non-zero.
	/// </summary>
	public class TrackerPolygon : TrackerBase {
		public TrackerPolygon() { }

		public TrackerPolygon(bool filled) {
			Filled = filled;
		}

		public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea) {
			if (CurrentEntity == null) {
				return false;
			}

			bool result = false; // whether I have a area to draw

			PointD[] allPoints = CurrentEntity.GetAllPoints();
			// With a single point, currentP is 0 and prevP is -1, so GetPointW receives a negative
			// index here.
			int currentP = allPoints.Length - 1; // The current point
			int prevP = allPoints.Length - 2; // The previous point

			PointW ApointW = CurrentEntity.GetPointW(currentP);
			PointW BpointW = CurrentEntity.GetPointW(prevP);

			// Coincident last two points give no direction, so no guide is built and the method
			// reports false.
			if (!ApointW.IsEqual(BpointW)) {


				if (DrawnEntity == null) {

					// The guide starts from the first two tracked points; the copy below then
					// overwrites every point by index.
					DrawnEntity = new DrawPolyline(drawArea, CurrentEntity.GetPointD(0), CurrentEntity.GetPointD(1), 
						true, true, true);

					DrawnEntity.AddNewGuideObject();
				}
				else if (DrawnEntity.Deleted) {
					DrawnEntity.Deleted = false;
				}

				double d = drawArea.DgsMng.GetOffset();
				if (!SurveyMaths.iszero(d)) {
					// If the work file specifies an offset for this line then offset it
					DrawnEntity.PerpendicularOffset(CurrentEntity, d);
				}
				else {
					// No offset so replicate the guide line
					int p = 0;
					foreach (PointD ap in allPoints) {
						DrawnEntity.AddPoint(p, ap);
						p++;
					}
				}

				// Report bearing and distance
				double brg = 0.0, dist = 0.0;
				// polar takes the point to first, so the readout runs from the previous point to
				// the current one, along the segment just drawn.
				SurveyMaths.polar(ApointW, BpointW, ref brg, ref dist);

				BearingReadout = (float)brg;
				DistanceReadout = dist;

				DrawnEntity.Invalidate();

				result = true;
			}

			// Runs whether or not the last segment has length, so an existing guide is re-added
			// even when false is returned.
			if (DrawnEntity != null) {
				DrawnEntity.AddNewGuideObject();
			}

			return result;
		}

		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno) {

			if (!IsValidCurrentEntity) {
				CurrentEntity = new DrawPolyline(drawArea, clickPoint, clickPoint, true, true, true);
				CurrentEntity.SetPointNo(Tool.LINE_FROM, snapptno);
				// A layer ID of -1 keeps the tracking entity out of the recorded drawing.
				CurrentEntity.LayerID = -1; // Don't record anything belonging to this entity.
				return;
			}

			// Handle 0 appends a new vertex; any other handle drags the last one.
			if (handle == 0) {
				CurrentEntity.AddPoint(clickPoint);
				CurrentEntity.SetPointNo(Tool.LINE_FROM, snapptno);

			}
			else {
				int index = CurrentEntity.HandleCount;
				CurrentEntity.MoveHandleTo(clickPoint, index);
			}
		}

	}

	/// <summary>
	/// Tracks an arc whose centre follows the second point; the guide is drawn from the first point
	/// about that centre.
	/// </summary>
	public class TrackerArcCircle : TrackerBase {

		public TrackerArcCircle() { }

		/// <summary>
		/// Used when a location has been entered that offsets the previous location.
		/// </summary>
		public override void TrackerOffsetPoint(DrawAreaControl drawArea, int handle, double brg, double dist) {
			// If there's no current entity there can't have been a previous one to move from
			if (CurrentEntity == null || CurrentEntity.Deleted)
				return;

			// Move from current point to new point.
			// Only allow offsets for point 2 which is the start of the new polyline point.
			if (handle == 1) {
				// Take the previous polyline end point as a basis for the offset
				PointD prevpt = new PointD(CurrentEntity.GetPointW(1));

				// Offset from the point
				SurveyMaths.traverse(brg, dist, prevpt);
				// Both handle 1 and handle 3 move to the offset point, so the arc start and end
				// stay together until a later click separates them.
				TrackerUpdate(drawArea, 1, prevpt, 0);
				TrackerUpdate(drawArea, 3, prevpt, 0);
			}
		}

		public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea) {
			if (CurrentEntity == null || CurrentEntity.Deleted) {
				return false;
			}


			PointW FPW = CurrentEntity.GetPointW(0);
			PointW SPW = CurrentEntity.GetPointW(1);
			PointW TPW = CurrentEntity.GetPointW(2);

			// Coincident points leave the centre or radius undefined, so no guide is drawn.
			if (SPW.IsEqual(TPW) || SPW.IsEqual(FPW)) {
				return false;
			}

			PointD SPD = new PointD(SPW);
			double brg = 0.0, dist = 0.0;


			SurveyMaths.polar(FPW, SPW,
				ref brg, ref dist);

			if (DrawnEntity == null) {
				DrawnEntity = new Draw2PointArc(drawArea, CurrentEntity.GetPointD(Tool.ARC_FROM), CurrentEntity.GetPointD(Tool.ARC_TO), SPD);
				DrawnEntity.AddNewGuideObject();
			}
			DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(Tool.ARC_FROM), 1);

			// With an offset the radius is shortened, or lengthened when the arc is reversed. For
			// example radius 10 and offset 2 gives 8, or 12 if reversed.
			if (!SurveyMaths.iszero(drawArea.DgsMng.GetOffset())) {
				PointD centrePoint = new PointD(SPD);
				SurveyMaths.polar(CurrentEntity.GetPointD(Tool.ARC_FROM), centrePoint,
					ref brg, ref dist);
				if (ArcReversed) {
					dist += drawArea.DgsMng.GetOffset();
				}
				else {
					dist -= drawArea.DgsMng.GetOffset();
				}

				SurveyMaths.traverse(brg, dist, centrePoint);
				DrawnEntity.MoveHandleTo(centrePoint, 3);
			}
			else {
				DrawnEntity.MoveHandleTo(CurrentEntity.GetPointD(Tool.ARC_FROM), 3);
			}

			// The readout is a diameter, so radius 8 shows 16. With no offset, dist is still the
			// first-to-second point distance.
			DistanceReadout = dist * 2;

			drawArea.GuideMng.AddOrUpdateEntity(DrawnEntity);

			return true;
		}
		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno) {
			int index = handle;

			// A null click resolves through the snapped point number; with no number or no
			// matching point, the click is ignored.
			if (object.ReferenceEquals(clickPoint, null)) {
				if (snapptno == 0) {
					return;
				}
				Entity ent = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
				if (ent == null) {
					return;
				}
				clickPoint = new PointD(ent.GetPointD(Tool.POINT));
			}

			if (CurrentEntity == null || CurrentEntity.Deleted) {
				this.DestroyCurrentEntity();
				CurrentEntity = new Draw2PointArc(drawArea, clickPoint, clickPoint, clickPoint);
				CurrentEntity.LayerID = -1;
			}

			if (index > -1) {
				// Point numbers use zero-based slots while handles are one-based, so handle 1
				// stores in slot 0.
				CurrentEntity.SetPointNo(index - 1, snapptno);
				CurrentEntity.MoveHandleTo(clickPoint, index);

				if (snapptno > 0 && snapptno != this.App.PgmSet.NEWPOINT) {
					Entity findPt = drawArea.LayerMng.FindEntity(snapptno, typeof(DrawPoint));
					if (findPt != null) {
						drawArea.LayerMng.SelectObject(findPt);

						CurrentEntity.SetPointNo(index - 1, snapptno);
					}
				}
				else if (this.App.PgmSet.AllowNewPoint) {
					CurrentEntity.SetPointNo(handle - 1, this.App.PgmSet.NEWPOINT);
				}

				// Prompts for a new point number whenever this click will create a new point.
				if (( this.App.PgmSet.AllowNewPoint && snapptno == 0 ) || snapptno == this.App.PgmSet.NEWPOINT) {
					Tool.DisplayStatusMessage(drawArea, "Help.Next.New.Point.No");
				}
			}
		}
	}

}
