/*
 * Accumulates the area and perimeter of a closed figure built from points, lines and circular
 * arcs, and collects the numbers of points left behind when trimming deletes entities.
 * GeometryAreaCalc keeps a running from-point. Each AddPoint, AddLine or AddArc call adds
 * shoelace-style terms from that point to the new one, then moves the from-point on. Each returns
 * true when the figure returns to its start point number or reaches vertexToStop. Area is held
 * doubled and signed until FinishNow halves it and drops the sign, so Clear starts a figure and
 * FinishNow ends it. GeometryTrimmer gathers point numbers from deleted entities and passes them
 * to the layer manager in TrimEntityFinal.
 */
using System;
using Base.Drawing;

namespace DrawTools
{
	//an object to calculate the area of a polyline or polygon, from arcs, lines and already calculated parts
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class GeometryAreaCalc
	{
		public double perimeter = 0;
		/// <summary>
		/// Holds the sum of (east change × north sum) terms, which is twice the signed area, until
		/// FinishNow. The square (0,0),(1,0),(1,1),(0,1) back to (0,0) gives 0+0−2+0 = −2, which
		/// FinishNow turns into 1.
		/// </summary>
		public double area = 0;
		public double fre = 0;
		public double frn = 0;
		public double starte = 0;
		public double startn = 0;
		public double toe = 0;
		public double ton = 0;
		public bool FinishedByMouseClick = false;
		
		/// <summary>
		/// Scratch outputs of polar (bearing and distance); only dst is read, for the perimeter.
		/// </summary>
		protected double brg = 0;
		protected double dst = 0;
		/// <summary>
		/// Zero means no figure has started; the first point number passed to IsStart is recorded
		/// here.
		/// </summary>
		public uint startPointNo = 0; 
		
		public GeometryAreaCalc()
		{
		}
		
		/// <summary>
		/// The coordinate fields are left as they are, because the next start call overwrites them.
		/// </summary>
		public void Clear()
		{
			perimeter = 0;
			area = 0;
			startPointNo = 0;
		}
		
		/// <summary>
		/// Returns true for the first point of a figure. Later it returns true only when the point
		/// repeats the start number while iszero still reports no area, so a repeat before any area
		/// restarts the figure.
		/// </summary>
		public bool IsStart(uint ptno)
		{
			if (startPointNo == 0) {
				startPointNo = ptno;
				return true;
			} else {
				return JaltaRa.SurveyMaths.iszero(area) && ptno == startPointNo;
			}
		}
		
		public bool AddPoint(File_MCD.MCfilept apt)
		{
			if (IsStart(apt.ptno)) {
				starte = fre = apt.east;
				startn = frn = apt.north;
				return false;
			}

			toe = apt.east;
			ton = apt.north;
			area += ((toe - fre) * (ton + frn));
			JaltaRa.SurveyMaths.polar(toe - fre, ton - frn, ref brg, ref dst);
			perimeter += dst;
			fre = toe;
			frn = ton;

			// True once the figure closes back on its start point number.
			return apt.ptno == startPointNo;
		}
		
		public bool AddLine(File_MCD.MCfilept apt, File_MCD.MCfilept bpt)
		{
			return AddLine(apt, bpt, 0);
		}
		
		/// <summary>
		/// A vertexToStop of 0 disables early exit. Otherwise the call returns true as soon as apt
		/// or bpt carries that number, leaving fre/frn at the last point reached.
		/// </summary>
		public bool AddLine(File_MCD.MCfilept apt, File_MCD.MCfilept bpt, uint vertexToStop)
		{
			if (IsStart(apt.ptno)) {
				starte = fre = apt.east;
				startn = frn = apt.north;
				if (vertexToStop != 0 && apt.ptno == vertexToStop) {
					return true;
				}

				toe = bpt.east;
				ton = bpt.north;
				area += ((toe - fre) * (ton + frn));
				JaltaRa.SurveyMaths.polar(toe - fre, ton - frn, ref brg, ref dst);
				perimeter += dst;
				fre = toe;
				frn = ton;
				if (vertexToStop != 0 && bpt.ptno == vertexToStop) {
					return true;
				}
				return false;	
			}

			// apt continues from the previous element's end, so its term joins the figure before
			// the segment to bpt.
			toe = apt.east;
			ton = apt.north;
			area += ((toe - fre) * (ton + frn));
			fre = toe;
			frn = ton;
			if (vertexToStop != 0 && apt.ptno == vertexToStop) {   //are we to exit?
				return true;
			}

			toe = bpt.east;
			ton = bpt.north;
			area += ((toe - fre) * (ton + frn));
			JaltaRa.SurveyMaths.polar(toe - fre, ton - frn, ref brg, ref dst);
			perimeter += dst;
			fre = toe;
			frn = ton;
			if (vertexToStop != 0 && bpt.ptno == vertexToStop) {
				return true;
			}

			return bpt.ptno == startPointNo;	
		}
			
		public bool AddArc(File_MCD.MCfilept apt, File_MCD.MCfilept bpt, File_MCD.MCfilept cpt, bool anticlockwise)
		{
			return AddArc(apt, bpt, cpt, anticlockwise, 0);
		}
		
		public bool AddArc(File_MCD.MCfilept apt, File_MCD.MCfilept bpt, File_MCD.MCfilept cpt, bool anticlockwise, uint vertexToStop)
		{
			double A = 0;
			double X = 0;
			double Y = 0;
			double R = 0;
			double C = 0;

			if (IsStart(apt.ptno)) {
				starte = fre = apt.east;
				startn = frn = apt.north;
				if (vertexToStop != 0 && apt.ptno == vertexToStop) {
					return true;
				}
		
				toe = bpt.east;
				ton = bpt.north;
			
				area += ((toe - fre) * (ton + frn));
		
				// A zero chord, where start and end coincide, marks a full circle for the
				// perimeter below.
				JaltaRa.SurveyMaths.polar(fre - toe, frn - ton, ref brg, ref dst);
				bool isZero = JaltaRa.SurveyMaths.iszero(dst);
		
				JaltaRa.SurveyMaths.polar(fre - cpt.east, frn - cpt.north, ref X, ref R); // δ12 + (90÷ρ)°
				JaltaRa.SurveyMaths.polar(bpt.east - cpt.east, bpt.north - cpt.north, ref Y, ref R); //// δ23 + (90÷ρ)°
				if (anticlockwise) {
					C = X - Y;
				} else {
					C = Y - X;
				}
			
				// A non-positive sweep, such as one with coincident ends, wraps to a full 360.
				if (C <= 0)
				C += 360;
			
				// Circular segment area R²/2·(θ − sin θ) with θ in radians; C = 180 gives πR²/2, a
				// half disc.
				A = R * R * (System.Math.PI * C / 360 - 0.5 * System.Math.Sin(System.Math.PI * C / 180));
		
				// Arc length from a sweep in degrees: R = 10 and C = 90 give 5π ≈ 15.71.
				double extra = C * 2 * System.Math.PI * R / 360;
				if (isZero) {
					extra = R * 2 * System.Math.PI;
				}
				perimeter += extra;
		
				// Doubled to match the doubled area sum; the sign follows the arc direction, so
				// the bulge adds area or removes it.
				area += (A * (anticlockwise ? -2.0 : 2.0));

				fre = toe;
				frn = ton;
				if (vertexToStop != 0 && bpt.ptno == vertexToStop) {
					return true;
				}
				return false;
			}

			toe = apt.east;
			ton = apt.north;
			area += ((toe - fre) * (ton + frn));
			fre = toe;
			frn = ton;
			if (vertexToStop != 0 && apt.ptno == vertexToStop) {
				return true;
			}

			toe = bpt.east;
			ton = bpt.north;
			
			JaltaRa.SurveyMaths.polar(fre - cpt.east, frn - cpt.north, ref X, ref R); // δ12 + (90÷ρ)°
			JaltaRa.SurveyMaths.polar(toe - cpt.east, ton - cpt.north, ref Y, ref R); //// δ23 + (90÷ρ)°
			if (anticlockwise) {
				// After the first element the sweep is normalised with degrees(), then a zero
				// sweep is wrapped to 360 as for the first element.
				C = JaltaRa.SurveyMaths.degrees(X - Y);
			} else {
				C = JaltaRa.SurveyMaths.degrees(Y - X);
			}
			if (C <= 0)
				C += 360;
			
			A = R * R * (System.Math.PI * C / 360 - 0.5 * System.Math.Sin(System.Math.PI * C / 180));
			area += (A * (anticlockwise ? -2.0 : 2.0));
			
			// The chord term closes the element along the chord, while the segment area added
			// above supplies the bulge.
			area += ((toe - fre) * (ton + frn));
		
			JaltaRa.SurveyMaths.polar(fre - toe, frn - ton, ref brg, ref dst);
			bool isZero2 = JaltaRa.SurveyMaths.iszero(dst);
		
			double incr = C * 2 * System.Math.PI * R / 360;
			if (isZero2) {
				incr = R * 2 * System.Math.PI;
			}
			perimeter += incr;
		
			fre = toe;
			frn = ton;

			if (vertexToStop != 0 && bpt.ptno == vertexToStop) {
				return true;
			}

			return bpt.ptno == startPointNo;
		}
		
		/// <summary>
		/// Call once after the last element; a second call would halve the area again.
		/// </summary>
		public void FinishNow()
		{
			area /= 2.0;
			area = System.Math.Abs(area);
		}
	}
	
	//an object used to trim various entity types when one enters and crosses another.
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class GeometryTrimmer
	{
		private System.Collections.ArrayList orphanPoints = new System.Collections.ArrayList();
		private JaltaRa.PointD currentClickPoint = new JaltaRa.PointD();
		public Entity CurrentEntity;
		
		public GeometryTrimmer(Entity currentEnt, JaltaRa.PointD clickPointD)
		{
			this.CurrentEntity = currentEnt;
			currentClickPoint.Copy(clickPointD);
		}
		
		/// <summary>
		/// Expects pts to hold at least two points, or three for a Draw2PointArc; the entity is
		/// only flagged Deleted here.
		/// </summary>
		public void DeleteEntity(Entity entity, File_MCD.MCfilept[] pts)
		{
			AddOrphan(pts[0]);
			AddOrphan(pts[1]);
			if (entity is DrawTools.Draw2PointArc) {
				AddOrphan(pts[2]);
			}
			entity.Deleted = true;
		}

		public void AddOrphans(File_MCD.MCfilept[] pts, File_MCD.MCfilept[] ptsI)
		{
			AddOrphans(pts);
			AddOrphans(ptsI);
		}
		
		/// <summary>
		/// Reads only the first two elements and skips null entries.
		/// </summary>
		public void AddOrphans(File_MCD.MCfilept[] pts)
		{
			if (pts != null) {
				if (pts[0] != null)
					orphanPoints.Add(pts[0].ptno);
				if (pts[1] != null)
					orphanPoints.Add(pts[1].ptno);
			}
		}

		public void AddOrphan(File_MCD.MCfilept pt)
		{
			if (pt != null)
				orphanPoints.Add(pt.ptno);
		}
		
		//tidy up changes after track slider stops moving
		public bool TrimEntityFinal(DrawAreaControl drawArea, bool allowExtend, bool errorLineArc, ref Entity crossingEntity)
		{
			//needed if line deleted onto arc
			if (errorLineArc) {
				// Returns before cleanup, so the collected orphan points are not passed on.
				Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Line.Arc.Intersect")));
				return false; //we should UNDO all changes!
			}

			//remove orphan points - if there are still nodes think really necessary for GIS-like behaviour
			drawArea.LayerMng.CleanUpPoints(drawArea.MCDMng, orphanPoints);
			
			// Without extension, both CurrentEntity and the caller's crossingEntity are set to
			// null through the ref parameter.
			if (!allowExtend) {
				//undo changes from ExtendEntity(...)
				this.CurrentEntity = crossingEntity = null;
			}
			
			return true; //success!
		}	
	}
}
