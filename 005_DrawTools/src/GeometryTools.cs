namespace DrawTools {
	using System;
	using JaltaRa;

	using File_MCD;
	using System.Collections;
	using Base;
	using Base.Drawing;

	/// <summary>
	/// Data geometry tools - generic routines.
	/// </summary>
	public static class GeometryTools {

		#region FilletBetweenTwoLines

	
		/// <summary>
		/// Put a fillet/radius between two line - uses this line in.
		/// </summary>
		public static bool FilletBetweenTwoLines(double radius, PointW[] linePoints, PointD[] clickPoints,
			PointW CentreReturn, ref double brgFromReturn, ref double brgToReturn, ref double brgDifference) {

			brgDifference = 0.0;

			PointW intersection = new PointW();

			// Fails with no fillet when the two lines give no intersection; the three true flags
			// are passed to the intersection routine unchanged.
			if (!SurveyMaths.linesIntersect(linePoints, intersection, true, true, true))
				return false;

			PointW tst1 = new PointW();
			// Each click point picks which side of the intersection the fillet sits on; with no
			// click, or a click at the origin, the line midpoint stands in.
			if (clickPoints != null) {
				tst1.Copy(clickPoints[0]);
			}
			if (tst1.IsZero())
				tst1.Copy(SurveyMaths.midpoint(linePoints[0], linePoints[1]));

			double offs = 0.0;
			double dsta = 0.0;
			double dstl = 0.0;
			SurveyMaths.perpoffs(tst1, linePoints[0], linePoints[1], ref offs, ref dsta, ref dstl);

			double fem = 0.0;
			double fnm = 0.0;
			SurveyMaths.polar(linePoints[0].e - intersection.e, linePoints[0].n - intersection.n, ref fem, ref fnm);

			// If the click's perpendicular offset is larger than the distance from the
			// intersection to the first vertex, the bearing is taken toward the second vertex
			// instead, so the chosen ray points toward the clicked part of the line.
			if (offs > fnm)
				SurveyMaths.polar(linePoints[1].e - intersection.e, linePoints[1].n - intersection.n, ref fem, ref fnm);

			PointW tst2 = new PointW();
			if (clickPoints != null)
				tst2.Copy(clickPoints[1]);

			if (tst2.IsZero())
				tst2.Copy(SurveyMaths.midpoint(linePoints[2], linePoints[3]));

			SurveyMaths.perpoffs(tst2, linePoints[2], linePoints[3], ref offs, ref dsta, ref dstl);

			double fet = 0.0;
			double fnt = 0.0;
			SurveyMaths.polar(linePoints[2].e - intersection.e, linePoints[2].n - intersection.n, ref fet, ref fnt);

			if (offs > fnt)
				SurveyMaths.polar(linePoints[3].e - intersection.e, linePoints[3].n - intersection.n, ref fet, ref fnt);

			bool dgs = false;

			double temp = 0.0;
			// Orders the two ray bearings so fem is the smaller; the half angle and the bisector
			// below depend on fet being at least fem.
			if (fet < fem) {
				temp = fem;
				fem = fet;
				fet = temp;
			}
			temp = (fet - fem)/2.0;
			// A half angle over 90 means the bisector lies across the 0/360 wrap, so the
			// supplement is used and the bisector is taken from the larger bearing. Example: rays
			// at 10 and 350 give a half angle of 170, which becomes 10, and the bisector is 350 +
			// 10, or 0.
			if (temp > 90.0) {
				dgs = true;
				temp = 180.0 - temp;
			}
			// The centre lies along the bisector at radius / sin(half angle) from the
			// intersection. Example: radius 5 with lines 90 degrees apart gives a half angle of 45
			// and a distance of 7.07. Parallel rays give a half angle of 0, and the division then
			// yields infinity.
			dstl = radius/System.Math.Sin(temp*System.Math.PI/180.0);
			if (!dgs)
				dsta = fem + temp;
			else
				dsta = fet + temp;
			double t_e = intersection.e;
			double t_n = intersection.n;
			SurveyMaths.coordAddition(dsta, dstl, ref t_e, ref t_n);
			CentreReturn.Copy(t_e, t_n);
			// The tangent bearings from the centre are the ray bearings turned by 90 degrees, in
			// an order that follows the same wrap case, so the arc runs from the first ray to the
			// second.
			if (dgs) {
				brgFromReturn = SurveyMaths.degrees(fet - 90.0);
				brgToReturn = SurveyMaths.degrees(fem + 90.0);
				brgDifference = SurveyMaths.delta_brg(fet, fem);
			}
			else	{
				brgFromReturn = SurveyMaths.degrees(fem - 90.0);
				brgToReturn = SurveyMaths.degrees(fet + 90.0);
				brgDifference = SurveyMaths.delta_brg(fem, fet);
			}
			return true;
		}

		/// <summary>
		/// Put a fillet/radius between two lines. Used for inserting angle points - line is thrown away and returns 2 new lines.
		/// </summary>
		public static bool FilletBetweenTwoLines(double delta1, double delta2, PointW[] linePoints, PointD[] clickPoints,
			PointW Return1, PointW Return2, bool DGS) {		

			PointW intersection = new PointW();

			if (!SurveyMaths.linesIntersect(linePoints, intersection, true, true, true))
				return false;

			double brg1 = 0.0;
			double dom1 = 0.0;
			double brg2 = 0.0;
			double dom2 = 0.0;
			SurveyMaths.polar(linePoints[1], linePoints[0], ref brg1, ref dom1);
			SurveyMaths.polar(linePoints[3], linePoints[2], ref brg2, ref dom2);

			// When the deltas differ, they are swapped unless the first line runs within 45
			// degrees of east or west, so each delta keeps to the same screen axis whichever line
			// was picked first.
			if (!SurveyMaths.isequal(delta1, delta2)) {
				if (!(SurveyMaths.delta_brg(90.0, brg1) < 45.0 || SurveyMaths.delta_brg(270.0, brg1) < 45.0)) {
					double holding = delta1;
					delta1 = delta2;
					delta2 = holding;
				}
			}

			// Each new point starts at the first vertex of its line and moves along that line
			// toward the second vertex.
			Return1.Copy(linePoints[0]);
			Return2.Copy(linePoints[2]);

			// With DGS set, the deltas are measured back from the far vertex rather than from the
			// start vertex.
			if (DGS) {
				SurveyMaths.traverse(brg1, dom1 - delta1, Return1);
				SurveyMaths.traverse(brg2, dom2 - delta2, Return2);
			}
			else {
				SurveyMaths.traverse(brg1, delta1, Return1);
				SurveyMaths.traverse(brg2, delta2, Return2);
			}
			return true;
		}
		#endregion

		#region Arcs and Lines cut ends 
		/// <summary>
		/// Plain line version of the overload below; the arc flag is false.
		/// </summary>
		public static bool FindAndSetTheCorrectLineEnd(double[] coords, uint[] ptnos, double ieast, double inorth, uint pt1, uint pt2) {			
			return FindAndSetTheCorrectLineEnd (coords, ptnos, ieast, inorth, pt1, pt2, false);
		}

		/// <summary>
		/// Keeps the end farther from the intersection and replaces the other end with the
		/// intersection, writing the kept end into coords[0..1] and its point number into ptnos[0].
		/// Returns true when the second end was kept, so the point numbers come back reversed.
		/// </summary>
		public static bool FindAndSetTheCorrectLineEnd (double[] coords, uint[] ptnos, double ieast, double inorth, uint pt1, uint pt2, bool arc) {

			bool	swapped = false;
			double	brg1 = 0.0;
			double	dist1 = 0.0;
			double	dist2 = 0.0;

			// Arcs compare plain distances and keep the first end on a tie; lines compare the
			// polar distances and also keep the first end on a tie.
			if (arc) {
				if (SurveyMaths.distance (coords [0] - ieast, coords [1] - inorth) > SurveyMaths.distance (coords [2] - ieast, coords [3] - inorth)) {
					ptnos [0] = pt1;
					ptnos [1] = pt2;
				} else {
					ptnos [0] = pt2;
					ptnos [1] = pt1;
					swapped = true;
					coords [0] = coords [2];
					coords [1] = coords [3];
				}
			}
			else{	
				SurveyMaths.polar(coords[0] - ieast, coords[1] - inorth, ref brg1, ref dist1);
				SurveyMaths.polar(coords[2] - ieast, coords[3] - inorth, ref brg1, ref dist2);

				if (dist2 > dist1) {
					swapped = true;
					ptnos[0] = pt2;
					ptnos[1] = pt1;
					coords[0] = coords[2];
					coords[1] = coords[3];
				} else {
					ptnos[0] = pt1;
					ptnos[1] = pt2;
				}
			}
			// The cut end always becomes the intersection, whichever end was kept.
			coords[2] = ieast;
			coords[3] = inorth;
			return swapped;
		}

		public static bool FindAndSetTheCorrect_TRIM_LineEnd(double[] coords, uint[] ptnos, PointD currentClickPoint, double ieast, double inorth, uint pt1, uint pt2, bool extendNow) {
			return FindAndSetTheCorrect_TRIM_LineEnd(coords, ptnos, currentClickPoint, ieast, inorth, pt1, pt2, false, extendNow);
		}

		public static bool FindAndSetTheCorrect_TRIM_LineEnd(double[] coords, uint[] ptnos, PointD currentClickPoint, double ieast, double inorth, uint pt1, uint pt2, bool arc, bool extendNow) {
			return FindAndSetTheCorrect_TRIM_LineEnd(coords, ptnos, currentClickPoint, ieast, inorth, pt1, pt2, arc, extendNow, false);
		}

		/// <summary>
		/// coords holds from-east, from-north, to-east, to-north and, for arcs, centre-east and
		/// centre-north in coords[4..5]; the returned flag means ptnos was reversed.
		/// </summary>
		public static bool FindAndSetTheCorrect_TRIM_LineEnd(double[] coords, uint[] ptnos, PointD currentClickPoint, double ieast, double inorth, uint pt1, uint pt2, bool arc, bool extendNow, bool arcDoubleCuts) {
			// in trim mode new point mustn't be on the line or arc itself

			bool	swapped = false;

			if (arc) {
				bool swap = false;
				bool cutNow = false;
				// When the arc's two ends coincide, the ends cannot be told apart by distance, so
				// the cut comes from whether the intersection bearing lies within the angle from
				// the start bearing to the click bearing, all measured about the centre.
				if (SurveyMaths.issamepoint(coords[0], coords[2]) &&
					SurveyMaths.issamepoint(coords[1], coords[3])) {
					// failsafe for bad miscalc'd arc.
					double crs = 0.0;
					double brg = 0.0;
					double di1 = 0.0;
					double di2 = 0.0;
					// Only the bearings are used here; di2 is overwritten on each call, and di1
					// receives the bearing of the start point.
					SurveyMaths.polar(ieast, inorth, coords[4], coords[5], ref brg, ref di2);
					SurveyMaths.polar(currentClickPoint.X, currentClickPoint.Y, coords[4], coords[5], ref crs, ref di2);
					SurveyMaths.polar(coords[0], coords[1], coords[4], coords[5], ref di1, ref di2);
					if (1 == SurveyMaths.included_angle(di1, brg, crs))
						cutNow = true;
				} else {
					// find closest end --> arcs are alreay drawn only thing that has changed is one end - therefore
					// simply find the couple with the smallest difference

					swap = (SurveyMaths.distance(coords[0] - currentClickPoint.X, coords[1] - currentClickPoint.Y) <
						SurveyMaths.distance(coords[2] - currentClickPoint.X, coords[3] - currentClickPoint.Y));

					ArcD arc1 = new ArcD(coords);
					cutNow = IsPointOnArcBetweenPoints(currentClickPoint,
						new PointD(coords[0], coords[1]), new PointD(ieast, inorth), arc1);
					// The on-arc result computed just above is overwritten, so from here on cutNow
					// is only set by the extend branch.
					cutNow = false;
					if (swap && !arcDoubleCuts && !cutNow) {
						// do trim mode on new entity
						// plot bearing of where line was originally and compare to bearing of click point
						double	newbrg = SurveyMaths.bearing(coords[0], coords[1], currentClickPoint.X, currentClickPoint.Y);
						double	oldbrg = SurveyMaths.bearing(coords[0], coords[1], ieast, inorth);
						if (SurveyMaths.isequal(newbrg, oldbrg, 15.0)) {
						}
					} else if (swap && cutNow) {
						swap = false;
					}
				}
				// When extending, cutNow is set when the arc from the second end to the
				// intersection is shorter than the arc from the first end, and only while swap
				// holds.
				if (extendNow) {
					// jump arc to arc line extension
					// always swap
					// unless one end truly does land in the arc (not just the extension line)
					ArcD arc0 = new ArcD(coords[0], coords[1], ieast, inorth, coords[4], coords[5]);
					ArcD arc1 = new ArcD(coords[2], coords[3], ieast, inorth, coords[4], coords[5]);
					cutNow = arc1.ArcLength < arc0.ArcLength;
					if (!swap)
						cutNow = false;
				}

				// The point numbers default to unswapped; only the cutNow branch reverses them.
				ptnos[0] = pt1;
				ptnos[1] = pt2;

				// Because swap is tested first, the cutNow branch runs only when swap is false,
				// and the later swap branch can never be reached.
				if (swap) {
					coords[0] = ieast;
					coords[1] = inorth;
					swapped = false;
				} else if (cutNow) {
					coords[0] = coords[2];
					coords[1] = coords[3];
					swapped = true;
					ptnos[0] = pt2;
					ptnos[1] = pt1;
				} else if (swap) {
					coords[0] = ieast;
					coords[1] = inorth;
				} else {
					coords[2] = ieast;
					coords[3] = inorth;
				}
			} else {
				// Lines never reverse ptnos in the nearest-end case; swapped there only means the
				// first end was moved.
				ptnos[0] = pt1;
				ptnos[1] = pt2;

				// find closest end

				bool cc = (
					SurveyMaths.distance(coords[0] - currentClickPoint.X, coords[1] - currentClickPoint.Y) <
					SurveyMaths.distance(coords[2] - currentClickPoint.X, coords[3] - currentClickPoint.Y)
					);
				// cd compares the click distance from the first end with the intersection distance
				// from that end.
				bool cd = (
					SurveyMaths.distance(coords[0] - currentClickPoint.X, coords[1] - currentClickPoint.Y) <
					SurveyMaths.distance(coords[0] - ieast, coords[1] - inorth)
					);

				if (cc) {
					// we are still with the traditional case where the point we are moving is the closest point to the cut click point
					// in this situation where we are still further away from the click point then the first trim entity
					// move to the cut query point and the measurement will work out the correct second trim entity

					coords[0] = ieast;
					coords[1] = inorth;
					swapped = true;
				} else {
					// in this case we are going red blue blue red for sliding and extending

					if (extendNow)
						cd = !cd;

					// The far end is moved into slot 0 and the intersection becomes slot 2, with
					// the point numbers reversed to match, but swapped stays false.
					if (cd) {
						// in this case we are extending the line trim without trimming the line at all
						coords[0] = coords[2];
						coords[1] = coords[3];
						ptnos[0] = pt2;
						ptnos[1] = pt1;
					} else {
						// in this case we are still sliding the line trim to where the client clicked
						ptnos[0] = pt1;
						ptnos[1] = pt2;
					}

					coords[2] = ieast;
					coords[3] = inorth;
				}	

			}
			return swapped;
		}
		#endregion

		#region GetFilePoint
		/// <summary>
		/// Only DrawLine and Draw2PointArc are supported. The type must match exactly, so
		/// subclasses are rejected. fpt needs 2 slots for a line and 3 for an arc.
		/// </summary>
		public static bool GetFilePointsFromEntity (Entity crossingEntity, MCfilept[] fpt) {
			if (crossingEntity.GetType () == typeof(DrawLine)) {
				if (!crossingEntity.GetMCPointVertices (ref fpt [0], ref fpt [1])) {
					return false;
				}
			} else if (crossingEntity.GetType () == typeof(Draw2PointArc)) {
				if (!crossingEntity.GetMCPointVertices (ref fpt [0], ref fpt [1], ref fpt [2])) {
					return false;
				}
			} else {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Zero point numbers are skipped. Returns false on the first point that is not found, and
		/// also when every number is zero. Slots for zero numbers keep their previous contents.
		/// </summary>
		public static bool GetFilePoints (MCDManager MCDMng, MCfilept[] fpt, uint[] ptnos)
		{	
			bool	retPoint = false;

			for (int i = 0; i < ptnos.Length; ++i) {
				if (ptnos [i] != 0) {
					fpt [i] = MCDMng.GetFilePoint (ptnos [i]);
					if (fpt[i] == null) {
						retPoint = false;
						break;
					} else {
						retPoint = true;
					}
				}
			}
			return retPoint;
		}

		/// <summary>
		/// A point that is not found sets the result to false but does not stop the loop; its
		/// coordinate slot is left unchanged.
		/// </summary>
		public static bool GetPointVectors (MCDManager MCDMng, PointD[] coords, uint[] ptnos)
		{	
			bool retPoint = true;
			MCfilept[] fpt = new MCfilept[ptnos.Length];
			for (int i = 0; i < ptnos.Length; ++i) {
				if (ptnos [i] != 0) {
					fpt [i] = MCDMng.GetFilePoint (ptnos [i]);
					if (fpt[i] == null) {
						retPoint = false;
					} else {
						coords[i] = fpt[i].GetPointD();
					}
				}
			}
			// Writes the same coordinates a second time from the fetched points; slots whose
			// points were not found stay as they were.
			GetPointVectors(fpt, coords);
			return retPoint;
		}

		public static void GetPointVectors(MCfilept[] pts, PointD[] coords) {
			for (int i = 0; i < pts.Length; ++i) {
				if (pts[i] != null) {
					coords[i] = pts[i].GetPointD();
				}
			}
		}

		/// <summary>
		/// Determines whether [is point on arc between points] [the specified target].
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <param name="arcD">The arc d.</param>
		/// <returns>
		/// 	<c>true</c> if [is point on arc between points] [the specified target]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsPointOnArcBetweenPoints (PointD target, PointD from, PointD to, ArcD arcD) {
			// The target counts as on the arc between the points when it lies on the same side of
			// the from-to chord as the arc's midpoint; a target exactly on the chord gives false.
			PointD midPoint = arcD.GetMidPoint ();
			double offsetTarget = GeometryTools.PerpendicularOffset (target, from, to);
			double offsetMid = GeometryTools.PerpendicularOffset (midPoint, from, to);

			if (offsetTarget > 0 && offsetMid > 0)
				return true;

			if (offsetTarget < 0 && offsetMid < 0)
				return true;
			return false;
		}

		/// <summary>
		/// Determines whether [is point between points] [the specified target].
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <returns>
		/// 	<c>true</c> if [is point between points] [the specified target]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsPointBetweenPoints(PointD target, PointD from, PointD to) {

			double bearing1 = SurveyMaths.bearing(target, from);
			double bearing2 = SurveyMaths.bearing(target, to);

			// The target is treated as between the points unless the bearings to the two points
			// are within 25 degrees of each other.
			if (SurveyMaths.delta_brg(bearing1, bearing2) < 25)
				return false;
			return true;
		}

		/// <summary>
		/// Determines whether [is line ortho] [the specified MCD manager].
		/// </summary>
		/// <param name="MCDMng">The MCD manager.</param>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <returns>
		/// 	<c>true</c> if [is line ortho] [the specified MCD manager]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsLineOrtho (MCDManager MCDMng, uint from, uint to) {
			MCfilept fpt = MCDMng.GetFilePoint (from);
			MCfilept tpt = MCDMng.GetFilePoint (to);
			if (fpt!=null&&tpt!=null){
				double brg = fpt.Bearing(tpt);
				// A bearing of 360 is tested as well as 0, since either value can stand for north.
				bool vert = JaltaRa.SurveyMaths.issamebearing(brg, 90) || JaltaRa.SurveyMaths.issamebearing(brg, 270);
				bool horz = JaltaRa.SurveyMaths.issamebearing(brg, 0) || JaltaRa.SurveyMaths.issamebearing(brg, 180) || JaltaRa.SurveyMaths.issamebearing(brg, 360);
				return vert || horz;
			}
			return false;
		}

		/// <summary>
		/// Orders from and to by the bearing from each point to the click, or the reverse order
		/// when DGSReverse is set. Returns false when the points were swapped, when a full circle
		/// is clicked on its far half, or leaves true when either point is missing.
		/// </summary>
		public static bool CheckDirection (MCDManager MCDMng, PointW click, ref uint from, ref uint to, ref double brg, ref double dst
		                                   , bool DGSReverse) {
			bool isore = true;
			double crs = 0.0;
			double brga = 0.0;
			double dstl = 0.0;
			double dsta = 0.0;
			MCfilept fpt = MCDMng.GetFilePoint(from);
			MCfilept tpt = MCDMng.GetFilePoint(to);

			if (fpt != null && tpt != null) {
				if (from == to) {
					// The arguments are passed as ref bearing then ref distance, so dstl actually
					// receives the bearing; the 180 test splits the circle by the click's
					// direction from the point.
					polar(fpt, click.e, click.n, ref dstl, ref crs);
					if (dstl > 180)
						isore = false;
				} else {
					polar(fpt, click.e, click.n, ref dstl, ref crs);
					polar(tpt, click.e, click.n, ref dsta, ref brga);

					if (DGSReverse ? crs < brga : crs > brga) {
						uint swap = from;
						from = to;
						to = swap;
						// After the swap, fpt and tpt still hold the original points, so brg and
						// dst are measured from the old from toward the old to.
						polar(fpt, tpt, ref brg, ref dst);
						isore = false;
					} else {
						polar(tpt, fpt, ref brg, ref dst);
					}
				}
			}
			return isore;
		}
		#endregion

		#region PerpendicularOffset
		public static double PerpendicularOffset(PointW pt, PointW fpt, PointW topt) {
			double	dsta = 0.0;
			double	dstl = 0.0;
			double	brga = 0.0;
			return SurveyMaths.perpoffs(pt, fpt, topt, ref dsta, ref dstl, ref brga);
		}

		public static double PerpendicularOffset(PointD pt, PointD fpt, PointD topt) {
			double	dsta = 0.0;
			double	dstl = 0.0;
			double	brga = 0.0;
				
			return SurveyMaths.perpoffs(pt, fpt, topt, ref dsta, ref dstl, ref brga);
		}

		public static bool IsPerpendicular(PointD pt, PointD fpt, PointD topt) {
			double	dsta = 0.0;
			double	dstl = 0.0;
			double	brga = 0.0;
			SurveyMaths.perpoffs(pt, fpt, topt, ref dsta, ref dstl, ref brga);

			// The foot of the perpendicular is treated as on the segment when it lies within 0.005
			// beyond either end.
			return (dsta > -0.005 && dsta < (dstl+0.005));
		}
		
		public static double PerpendicularOffset (MCfilept cur, MCfilept f, MCfilept t, ref double dsta, ref double dstl,
			ref double brga) {
			// A missing point gives 0.0, which looks the same as a point lying on the line.
			if (cur == null || f == null || t == null)
				return 0.0;
			return SurveyMaths.perpoffs (cur.east, cur.north, 
				f.east, f.north, 
				t.east, t.north, ref dsta, ref dstl, ref brga);
		}

		public static double PerpendicularOffset (PointW cur, PointW f, PointW t, ref double dsta, ref double dstl,
			ref double brga) {
			return SurveyMaths.perpoffs (cur.e, cur.n, 
				f.e, f.n, 
				t.e, t.n, ref dsta, ref dstl, ref brga);
		}

		public static double PerpendicularOffset (double cure, double curn, MCfilept f, MCfilept t, ref double dsta, ref double dstl,
			ref double brga) {
			if (f == null || t == null)
				return 0.0;
			return SurveyMaths.perpoffs (cure, curn, 
				f.east, f.north, 
				t.east, t.north, ref dsta, ref dstl, ref brga);
		}

		#endregion

		#region Line tools
		/// <summary>
		/// Lines the length.
		/// </summary>
		/// <param name="mcpt_from">The mcpt_from.</param>
		/// <param name="mcpt_to">The mcpt_to.</param>
		public static double lineLength(MCfilept mcpt_from, MCfilept mcpt_to) {
			// Throws when either point is null.
			return SurveyMaths.distance(mcpt_from.east - mcpt_to.east, mcpt_from.north - mcpt_to.north);
		}

		public static void polar(MCfilept mcpt, double e, double n, ref double b, ref double d) {
			SurveyMaths.polar(mcpt.east - e, mcpt.north - n, ref b, ref d);
		}

		public static void polar(MCfilept mcpt_from, MCfilept mcpt_to, ref double b, ref double d) {
			SurveyMaths.polar(mcpt_from.east - mcpt_to.east, mcpt_from.north - mcpt_to.north, ref b, ref d);
		}

		public static void polar(double fe, double fn, MCfilept mcpt_to, ref double b, ref double d)
		{
			SurveyMaths.polar(fe - mcpt_to.east, fn - mcpt_to.north, ref b, ref d);
		}
		#endregion

		#region CreateNewUniqueLine
		public static Entity CreateNewUniqueLine(Entity newEntity, uint frm, uint to,
													bool unselect, bool isdgs) {
			// A line has no centre or layer, so 0 is passed for both.
			return CreateNewUniqueLine(newEntity, frm, to, 0, 0, Tool.LINE, unselect, isdgs);
		}

		public static Entity CreateNewUniqueLine(Entity newEntity, uint frm, uint to, uint ce,
													long layerid, char type,
													bool unselect, bool isdgs) {

			if (newEntity is DrawLine) {
				newEntity.SetPointNo(Tool.LINE_FROM, frm);
				newEntity.SetPointNo(Tool.LINE_TO, to);
			}
			else if (newEntity is Draw2PointArc) {
				// Only CCW arcs keep from and to as given; any other type stores them reversed, so
				// the stored arc always runs counter clockwise.
				if (type == Tool.CCW) {
					newEntity.SetPointNo(Tool.ARC_FROM, frm);
					newEntity.SetPointNo(Tool.ARC_TO, to);
				}
				else {
					newEntity.SetPointNo(Tool.ARC_FROM, to);
					newEntity.SetPointNo(Tool.ARC_TO, frm);
				}
				if (ce != 0)
					newEntity.SetPointNo(Tool.ARC_CENTRE, ce);
			}
			newEntity.Invalidate();
			// When the entity cannot be added as a unique object, Final is called on it but it is
			// still returned.
			if (!newEntity.AddUniqueObjectToDrawing(frm, to, ce, layerid, unselect, !isdgs, isdgs))
				newEntity.Final();
			return newEntity;
		}

		#endregion

		#region Arcs
		public static double PerpendicularOffsetArc(MCfilept pt, MCfilept fpt, MCfilept topt, MCfilept cpt,
													ref double length, ref double tolength,
													ref double newe, ref double newn) {
			return SurveyMaths.PerpendicularOffsetArc(pt.east, pt.north, fpt.GetPointD(), topt.GetPointD(), cpt.GetPointD(), ref length, ref tolength, ref newe, ref newn);
		}

		/// <summary>
		/// Perpendiculars the offset arc.
		/// </summary>
		/// <param name="pteast">The pteast.</param>
		/// <param name="ptnorth">The ptnorth.</param>
		/// <param name="fpt">The FPT.</param>
		/// <param name="topt">The topt.</param>
		/// <param name="cpt">The CPT.</param>
		/// <param name="length">The length.</param>
		/// <param name="tolength">If true, to length.</param>
		/// <param name="newe">The newe.</param>
		/// <param name="newn">The newn.</param>
		public static double PerpendicularOffsetArc(double pteast, double ptnorth, MCfilept fpt, MCfilept topt, MCfilept cpt,
													ref double length, ref double tolength,
													ref double newe, ref double newn) {
			return SurveyMaths.PerpendicularOffsetArc(pteast, ptnorth, fpt.GetPointD(), topt.GetPointD(), cpt.GetPointD(), ref length, ref tolength, ref newe, ref newn);
		}

		public static long RemoveArcByCoords(MCDManager MCDMng, LayerManager LayerMng, PointD[] coords, uint[] ptnos) {
			// Point lookups that fail leave zero in ptnos. Returns the removed arc's layer id, or
			// 0 when no arc was found.
			ptnos[0] = MCDMng.FindMCPoint(null, coords[0].X, coords[0].Y);
			ptnos[1] = MCDMng.FindMCPoint(null, coords[1].X, coords[1].Y);
			ptnos[2] = MCDMng.FindMCPoint(null, coords[2].X, coords[2].Y);

			Entity entity = LayerMng.FindEitherEntity(ptnos, typeof(Draw2PointArc));
			if (entity != null) {
				// LayerID is read after a possible Dispose, so it must still be valid on a
				// disposed entity.
				if (entity.Final())
					entity.Dispose();
				return entity.LayerID;
			}
			return 0;
		}
		#endregion

		#region RemoveLineByCoords
		public static long RemoveLineByCoords(MCDManager MCDMng, LayerManager LayerMng, PointD[] coords, uint[] ptnos) {
			ptnos[0] = MCDMng.FindMCPoint(null, coords[0].X, coords[0].Y);
			ptnos[1] = MCDMng.FindMCPoint(null, coords[1].X, coords[1].Y);

			Entity entity = LayerMng.FindEitherEntity(ptnos, typeof(DrawLine));
			if (entity != null) {
				if (entity.Final())
					entity.Dispose();
				return entity.LayerID;
			}
			return 0;
		}
		#endregion

		/// <summary>
		/// Arcs the center from point array.
		/// </summary>
		/// <param name="pts">The PTS.</param>
		/// <param name="centre">The centre.</param>
		/// <param name="radius">The radius.</param>
		/// <param name="largestVector">The largest vector.</param>
		/// <param name="centreCount">The centre count.</param>
		/// <returns>Any error</returns>
		public static string ArcCenterFromPointArray(PointD[] pts, PointD centre, ref double radius, ref double largestVector, ref int centreCount) {		
			// The outputs are reset first, so an early return leaves radius, largestVector and
			// centreCount at zero.
			largestVector = 0.0;
			radius = 0.0;
			centreCount = 0;
			ArrayList centres = new ArrayList();
			ArrayList edges = new ArrayList();

			// remove duplicates

			int ctr = pts.Length;
			int i, j;
			// Duplicates are nulled in the caller's array, so pts is changed by this call. The
			// inner loop stops before the last element, so a duplicate held only in the last slot
			// survives.
			for (int ip = 0; ip < ctr - 1; ip++) {
				if (pts[ip] != null) {
					for (j = ip + 1; j < ctr - 1; j++) {
						if (pts[j] != null) {
							if (pts[ip].IsEqual(pts[j])) {
								pts[j] = null;
							}
						}
					}
				}
			}

			// find the largest inter point distance and set it as the distance for 
			// the vector magnitude, that limits the 3 point combinations to maximize
			// the radius variance		

			for (i = 0; i < ctr - 2; i++) {
				if (pts[i] != null) {
					for (j = i + 1; j < ctr - 1; j++) {
						if (pts[j] != null) {
							double dist = SurveyMaths.distance(pts[i], pts[j]);
							if (dist > largestVector) {
								largestVector = dist;
							}
						}
					}
				}
			}

			// Only triples whose three sides are each at least a quarter of the widest spacing are
			// fitted, which avoids near-collinear triples whose centres swing widely. Example: a
			// widest spacing of 40 gives a limit of 10.
			double vectorMagnitude = largestVector / 4;
			for (i = 0; i < ctr - 2; i++) {
				if (pts[i] != null) {
					for (j = i+1; j < ctr - 1; j++) {
						if (pts[j] != null) {
							for (int k = j+1; k < ctr; k++) {
								if (pts[k] != null && 
									SurveyMaths.distance(pts[i], pts[j]) >= vectorMagnitude && 
									SurveyMaths.distance(pts[i], pts[k]) >= vectorMagnitude && 
									SurveyMaths.distance(pts[j], pts[k]) >= vectorMagnitude)
								{
									// find unique work centres
									PointD thecentre = new PointD();
									SurveyMaths.centre(pts[i], pts[j], pts[k], thecentre);
									centres.Add(thecentre);
									// build a list of edge points
									GeometryTools.AddEdgePoint(pts[i], edges);
									GeometryTools.AddEdgePoint(pts[j], edges);
									GeometryTools.AddEdgePoint(pts[k], edges);
								}
							}
						}
					}
				}
			}
			if (centres.Count == 0) {
				return "not.enough.points";
			}
			// With a single centre the radius is the mean edge distance from it, and
			// largestVector is reset to 0.
			if (centres.Count == 1) {
			  centre.Copy((PointD)centres[0]);
			  largestVector = 0;
			  for (int e = 0; e < edges.Count; e++) {
				radius += SurveyMaths.distance((PointD)edges[e], centre);
			  }
			  radius /= edges.Count;
			}
			else {
			  // largestVector is reused as the largest step between successive centres in list
			  // order, not the largest pairwise spread.
			  largestVector = 0;
			  PointD ic = null;
			  for (i = 0; i < centres.Count; i++) {
				// centre is accumulated in place and is not cleared first, so the caller must pass
				// a zero point.
				centre.X += ((PointD)centres[i]).X;
				centre.Y += ((PointD)centres[i]).Y;
				if (i > 0) {
					double dist = SurveyMaths.distance((PointD)centres[i], ic);
					if (dist > largestVector)
						largestVector = dist;
				}
				ic = ((PointD)centres[i]);
			  }
			  // average it - takes care of DGS hopefully
			  centre.X /= centres.Count;
			  centre.Y /= centres.Count;

			  // find the distance from the new, common centre (point combos will always work) to the all the arc edge points
			  for (int e = 0; e < edges.Count; e++) {
				radius += SurveyMaths.distance((PointD)edges[e], centre);
			  }

			  radius /= edges.Count;
			}
			centreCount = centres.Count;
			return null;
		}

		/// <summary>
		/// Adds the edge point.
		/// </summary>
		/// <param name="pt">The point.</param>
		/// <param name="edges">The edges.</param>
		public static void AddEdgePoint(PointD pt, ArrayList edges) {
			// The isunique flag is actually set when a match is found; a point is added only if no
			// equal point is already in the list.
			bool isunique = false;
			foreach (PointD pe in edges) {
				if (pe.IsEqual(pt)) {
					isunique = true;
					break;
				}
			}
			if (!isunique) {
				edges.Add(pt);
			}
		}

		/// <summary>
		/// Gets the add points for detail surveys.
		/// </summary>
		/// <param name="mcdMng">The MCD mng.</param>
		/// <param name="clickPointNos">The click point nos.</param>
		/// <param name="quantity">The quantity.</param>
		public static ArrayList CreatePCDArcs(MCDManager mcdMng, uint[] clickPointNos, int quantity, double startangle) {
			ArrayList points = new ArrayList(16);

			bool inSegments = false;
			bool angleFound = false;

			MCfilept from = mcdMng.GetFilePoint(clickPointNos[Tool.LINE_FROM]);
			MCfilept to = mcdMng.GetFilePoint(clickPointNos[Tool.LINE_TO]);
			MCfilept inc = mcdMng.GetFilePoint(clickPointNos[Tool.ARC_CENTRE]);

			double intBrg = 0.0;
			double incBrg1 = 0.0;
			double incBrg2 = 0.0;
			double incDst = 0.0;
			double fem = 0.0;
			double fnm = 0.0;

			if (from != null && inc != null && to != null) {
				SurveyMaths.polar(from.east - to.east, from.north - to.north, ref intBrg, ref incDst);
				// The two angles are both set to startangle, so arc_length receives equal from and
				// to bearings.
				incBrg1 = incBrg2 = startangle;
				angleFound = true;
			}

			int pointsToAdd = quantity;
			// A quantity of 1 or less returns an empty list.
			if (pointsToAdd > 1)
				inSegments = true;

			if (inSegments && angleFound) {
				double incrementAmount = SurveyMaths.arc_length(incDst, incBrg1, incBrg2)/pointsToAdd;
				double increment = 0.0;
				if (pointsToAdd > 1) {
					for (int i = 0; i < pointsToAdd; ++i) {
						fem = to.east;
						fnm = to.north;
						if (SurveyMaths.arcSegmentPoint(increment, incDst, incBrg1, incBrg2, ref fem, ref fnm, false)) {
							points.Add(new PointD(fem, fnm));
						}
						increment = increment + incrementAmount;
					}
				}
			}
			return points;
		}

		/// <summary>
		/// Points the is on circle.
		/// </summary>
		/// <param name="fromto">The fromto.</param>
		/// <param name="centre">The centre.</param>
		/// <param name="point">The point.</param>
		public static bool PointIsOnCircle(PointD fromto, PointD centre, PointD point) {
			double radius = 0.0;
			double fromtoLen = 0.0;
			double fromtoBrg = 0.0;
			double pointBrg = 0.0;

			SurveyMaths.polar(centre.X - fromto.X, centre.Y - fromto.Y, ref fromtoBrg, ref radius);
			SurveyMaths.polar(centre.X - point.X, centre.Y - point.Y, ref pointBrg, ref fromtoLen);

			// Only the distance from the centre to the point is compared against the radius,
			// within 0.002.
			return ((SurveyMaths.isequal(fromtoLen, radius, 0.002)));
		}

		/// <summary>
		/// Points the are outside circle.
		/// </summary>
		/// <param name="fromto">The fromto.</param>
		/// <param name="centre">The centre.</param>
		/// <param name="point1">The point1.</param>
		/// <param name="point2">The point2.</param>
		public static bool PointsAreOutsideCircle(PointD fromto, PointD centre, PointD point1, PointD point2) {
			double radius = 0.0;
			double fromtoLen = 0.0;
			double point1Len = 0.0;
			double point2Len = 0.0;
			double fromtoBrg = 0.0;

			SurveyMaths.polar(centre.X - fromto.X, centre.Y - fromto.Y, ref fromtoBrg, ref radius);
			// The names are shifted: fromtoLen holds point1's distance and point1Len holds
			// point2's distance.
			SurveyMaths.polar(centre.X - point1.X, centre.Y - point1.Y, ref fromtoBrg, ref fromtoLen);
			SurveyMaths.polar(centre.X - point2.X, centre.Y - point2.Y, ref fromtoBrg, ref point1Len);

			bool isordered = false;
			// Returns true when both points lie outside the circle, or one lies on it within 0.002
			// and the other lies outside.
			if (SurveyMaths.isequal(fromtoLen, radius, 0.002) && point1Len > radius) {
				isordered = true;
			} else if (SurveyMaths.isequal(point1Len, radius, 0.002) && fromtoLen > radius) {
				isordered = true;
			} else if (fromtoLen > radius && point1Len > radius) {
				isordered = true;
			}
			return isordered;
		}

		/// <summary>
		/// Lines the line intersection point.
		/// </summary>
		/// <param name="fpt">The FPT.</param>
		/// <param name="fptI">The FPT COLLECTION.</param>
		/// <param name="extend">If true, extend.</param>
		public static PointD LineLineIntersectionPoint(MCfilept[] fpt, MCfilept[] fptI, bool extend) {
			double e = 0.0;
			double n = 0.0;

			SurveyMaths.linesIntersect(fpt[0].east, fpt[0].north, fpt[1].east, fpt[1].north,
										fptI[0].east, fptI[0].north, fptI[1].east, fptI[1].north,
										ref e, ref n, true, extend, extend);
			return new PointD(e, n);
		}

		public static bool IsLineLineArcIntersectionBothTangents(ArrayList objs, ArcD arc1) {
			Entity l1 = (Entity)objs[0];
			Entity l2 = (Entity)objs[1];

			// Both lines must lie perpendicular to one of the arc's end bearings, in either
			// direction, for the pair to count as tangent.
			double perp = l1.GetPointD(0).BearingFrom(l1.GetPointD(1)) + 90.0;
			perp = SurveyMaths.degrees(perp);
			if ((SurveyMaths.issamebearingbothdirectionsDgs(perp, arc1.FromPointBearing)
				|| SurveyMaths.issamebearingbothdirectionsDgs(perp, arc1.ToPointBearing))) {
				perp = l2.GetPointD(0).BearingFrom(l2.GetPointD(1)) + 90.0;
				perp = SurveyMaths.degrees(perp);
				if ((SurveyMaths.issamebearingbothdirectionsDgs(perp, arc1.FromPointBearing)
					|| SurveyMaths.issamebearingbothdirectionsDgs(perp, arc1.ToPointBearing))) {
					return true;
				}
			}
			return false;
		}

		public static void TangentBetweenTwoArcsFineAdjust(PointW[] fromTo, ArcD arc1, ArcD arc2) {

			// when one arc is larger than another it's possible to get acutely wrong tangent points
			// breaking point between acceptably inaccurate and completely wrong - line being perpendicular
			// to arcs -- so to calculate the point closest to this point...

			// from 2 points to centre line...

			double brg1 = SurveyMaths.bearing(fromTo[0], arc1.CentrePointW);
			double brg2 = SurveyMaths.bearing(fromTo[1], arc2.CentrePointW);

			double brgf = SurveyMaths.bearing(fromTo[1], fromTo[0]);

			double ang1 = SurveyMaths.degrees(brgf - brg1);
			double ang2 = SurveyMaths.degrees(brgf - brg2);

			// Both offsets are taken from ang1, and ang2 is never used; the smaller of the two
			// offsets is the correction that turns the first point's bearing to 90 or 270 degrees
			// from the tangent line.
			double dlt1 = ang1 - 90.0;
			double dlt2 = ang1 - 270.0;

			double mindlt = System.Math.Abs(dlt1) < System.Math.Abs(dlt2) ? dlt1: dlt2;

			// With no correction both points stay as they are; otherwise both points are moved
			// round their arcs by the same angle.
			if (!SurveyMaths.iszero(mindlt)) {
				fromTo[0].Copy(arc1.CentrePointW);
				SurveyMaths.traverse(brg1 + mindlt, arc1.ArcRadius, fromTo[0]);

				fromTo[1].Copy(arc2.CentrePointW);
				SurveyMaths.traverse(brg2 + mindlt, arc2.ArcRadius, fromTo[1]);
			}
		}

		/// <summary>
		/// Gets the smaller arc - draws a tangent line for it - draws a line from larger arc to tangent end 
		/// extends for radius of larger arc.
		/// </summary>
		/// <param name="rad1">The radius 1.</param>
		/// <param name="rad2">The radius 2.</param>
		/// <param name="clickPoints">The click points.</param>
		/// <param name="fromTo">From to.</param>
		/// <param name="arc1">The arc1.</param>
		/// <param name="arc2">The arc2.</param>
		public static void TangentBetweenTwoArcs(double rad1, double rad2, PointW[] clickPoints, PointW[] fromTo, MCfilept[] arc1, MCfilept[] arc2) {
			// The arc with the smaller radius is always passed as the small arc; when the first
			// arc is larger, the result is reversed so fromTo keeps its order.
			if (SurveyMaths.isgreaterthan (rad1, rad2)) {
				TangentBetweenTwoArcs(clickPoints[0], fromTo, arc2, arc1, true);
			}
			else {
				TangentBetweenTwoArcs(clickPoints[1], fromTo, arc1, arc2, false);
			}
		}

		/// <summary>
		/// Tangents the between two arcs.
		/// </summary>
		/// <param name="clickPoint">The click point.</param>
		/// <param name="fromTo">From to.</param>
		/// <param name="arcSmall">The arc small.</param>
		/// <param name="arcLarge">The arc large.</param>
		/// <param name="reverse">if set to <c>true</c> [reverse].</param>
		public static void TangentBetweenTwoArcs(PointW clickPoint, PointW[] fromTo, MCfilept[] arcSmall, MCfilept[] arcLarge, bool reverse) {

			double rad1 = arcSmall[0].Distance(arcSmall[2]);
			double rad2 = arcLarge[0].Distance(arcLarge[2]);

			MCfilept arc1Centre = arcSmall[2];
			MCfilept arc2Centre = arcLarge[2];
			
			// In each arc array, index 0 is a point on the arc and index 2 is the centre, from
			// which the radius is derived.
			double bearing1 = arc1Centre.Bearing(arc2Centre);

			if (reverse) {
				// reverse calculations but do not change centre points of arcs...
				PointW swap = new PointW(fromTo[0]);
				fromTo[0].Copy(fromTo[1]);
				fromTo[1].Copy(swap);
			}

			double quadrant= 90.0;
			PointD smallArc = new PointD(arc1Centre.GetPointD());
			PointD largeArc = new PointD(arc2Centre.GetPointD());
			PointD largeArcGraphic = new PointD(arc2Centre.GetPointD());
			// Picks the side of the centre line that lies nearer the click by testing both
			// perpendicular offsets on the large arc.
			SurveyMaths.traverse(bearing1 + quadrant, rad2, largeArc);
			SurveyMaths.traverse(bearing1 - quadrant, rad2, largeArcGraphic);

			if (SurveyMaths.distance(largeArc, clickPoint.e, clickPoint.n) > SurveyMaths.distance(largeArcGraphic, clickPoint.e, clickPoint.n)) {
				quadrant = SurveyMaths.degrees(quadrant + 180.0);
			}
			double br = SurveyMaths.degrees(bearing1 + quadrant);

			// find no inside out degenerate tangent - test either one
			// degenerate tangents are 90 degrees out
			largeArc.Copy(arc2Centre.GetPointD());
			SurveyMaths.traverse(br, rad2, largeArc);
			smallArc.Copy(arc1Centre.GetPointD());
			SurveyMaths.traverse(br, rad1, smallArc);

			// The first estimate of the tangent direction is corrected by the chord between the
			// two trial points, turned by the same quadrant.
			double bearingtan = SurveyMaths.degrees(SurveyMaths.bearing(smallArc, largeArc) + quadrant);

			largeArc.Copy(arc2Centre.GetPointD());
			SurveyMaths.traverse(bearingtan, rad2, largeArc);
			smallArc.Copy(arc1Centre.GetPointD());
			SurveyMaths.traverse(bearingtan, rad1, smallArc);

			// The small-arc point goes to fromTo[1] when reversed, so fromTo[0] stays the first
			// arc's point as the caller expects.
			fromTo[reverse ? 1 : 0].Copy(smallArc);
			fromTo[reverse ? 0 : 1].Copy(largeArc);
		}

		/// <summary>
		/// Arcs the arc intersection best point.
		/// </summary>
		/// <param name="click">The click.</param>
		/// <param name="arc1">The arc1.</param>
		/// <param name="arc2">The arc2.</param>
		/// <param name="trimMode">If true, trim mode.</param>
		/// <param name="reverseNow">If true, reverse now.</param>
		public static PointD arc_arc_intersection_best_point(PointD click, PointD[] arc1, PointD[] arc2, bool trimMode, bool reverseNow) {
			double arc1Rad = SurveyMaths.distance(arc1[Tool.ARC_CENTRE], arc1[Tool.ARC_FROM]);
			double arc2Rad = SurveyMaths.distance(arc2[Tool.ARC_CENTRE], arc2[Tool.ARC_FROM]);

			PointD sidesW = new PointD(click);

			double ineast = 0.0;
			double innorth = 0.0;
			double ibeast = 0.0;
			double ibnorth = 0.0;

			if (trimMode) {
				SurveyMaths.arc_arc_intersection(arc2Rad, arc1Rad, 
					arc1[Tool.ARC_CENTRE].X, arc1[Tool.ARC_CENTRE].Y, 
					arc2[Tool.ARC_CENTRE].X, arc2[Tool.ARC_CENTRE].Y, 
					ref ineast, ref innorth, ref ibeast, ref ibnorth);
				// Intersections not on the first arc are marked invalid with the high value. The
				// second candidate is tested against the second arc only when the first candidate
				// passed.
				if (!SurveyMaths.IsPointOnArc(arc1[Tool.ARC_FROM].ToPointW(), 
					arc1[Tool.ARC_TO].ToPointW(), 
					arc1[Tool.ARC_CENTRE].ToPointW(), ineast, innorth))
					ineast = CommonSettings.CSconstants.DOUBLE_HIGH_VALUE;
				else if (!SurveyMaths.IsPointOnArc(arc2[Tool.ARC_FROM].ToPointW(), 
					arc2[Tool.ARC_TO].ToPointW(), 
					arc2[Tool.ARC_CENTRE].ToPointW(), ibeast, ibnorth))
					ibeast = CommonSettings.CSconstants.DOUBLE_HIGH_VALUE;

				// Prefers the valid intersection nearer the click. Returns null when neither is
				// valid.
				if (Tools.IsValidCoords(ineast, innorth) && Tools.IsValidCoords(ibeast, ibnorth)) {
					if (SurveyMaths.distance(ineast, innorth, click.X, click.Y) < 
						SurveyMaths.distance(ibeast, ibnorth, click.X, click.Y)) {
						return new PointD(ineast, innorth);
					} else {
						return new PointD(ibeast, ibnorth);
					}
				} else if (Tools.IsValidCoords(ineast, innorth)) {
					return new PointD(ineast, innorth);
				} else if (Tools.IsValidCoords(ibeast, ibnorth)) {
					return new PointD(ibeast, ibnorth);
				}
			} else if (SurveyMaths.line_arc_intersection_nearest_point_extend_line(arc1[Tool.ARC_FROM], 
				arc1[Tool.ARC_TO], arc2[Tool.ARC_CENTRE], arc2Rad, sidesW)) {
				return sidesW;
			}
			return null;
		}

		/// <summary>
		/// Arcs the arc intersection point.
		/// </summary>
		/// <param name="click">The click.</param>
		/// <param name="line">The line.</param>
		/// <param name="arc">The arc.</param>
		/// <param name="trimMode">If true, trim mode.</param>
		/// <param name="reverseNow">If true, reverse now.</param>
		public static PointD line_arc_intersection_best_point(PointD click, PointD[] line, PointD[] arc, bool trimMode, bool reverseNow) {
			double radius = SurveyMaths.distance(arc[Tool.ARC_CENTRE], arc[Tool.ARC_FROM]);

			PointD extn = new PointD(click);

			if (trimMode) {
				if (!reverseNow) {
					if (SurveyMaths.line_arc_intersection_nearest_point(line, arc, extn, true, false)) {
						// In trim mode, an intersection that falls on one of the line's own
						// vertices is skipped and the next candidate is tried instead.
						if (line[Tool.LINE_FROM].IsEqual(extn) || line[Tool.LINE_TO].IsEqual(extn)) {
							if (SurveyMaths.line_arc_intersection_nearest_point(line, arc, extn, false, false)) {
								return extn;
							}
						} else {
							return extn;
						}
					}
				} else {
					if (SurveyMaths.line_arc_intersection_nearest_point(line, arc, extn, false, false)) {
						return extn;
					}
				}
			}
			else if (SurveyMaths.line_arc_intersection_nearest_point_extend_line(line[Tool.LINE_FROM], line[Tool.LINE_TO], arc[Tool.ARC_CENTRE], radius, extn)) {
				// An intersection off the segment is replaced by the far intersection on the
				// extended line, which is returned without checking whether it was found.
				if (SurveyMaths.is_point_on_line(
					extn.X, extn.Y, 
					line[Tool.LINE_FROM].X, line[Tool.LINE_FROM].Y, 
					line[Tool.LINE_TO].X, line[Tool.LINE_TO].Y)
					) {
					return extn;
				} else {
					// if it's not already the farthest point then try
					// intersection_farthest_point_extend_line
					SurveyMaths.line_arc_intersection_farthest_point_extend_line(line[Tool.LINE_FROM], line[Tool.LINE_TO], arc[Tool.ARC_CENTRE], radius, extn);
					return extn;
				}
			}
			return null;
		}

		/// <summary>
		/// Lines the arc intersection point on line.
		/// </summary>
		/// <param name="click">The click.</param>
		/// <param name="line">The line.</param>
		/// <param name="arc">The arc.</param>
		/// <param name="pointMustExist">If true, point must exist.</param>
		/// <param name="nearest">if set to <c>true</c> [nearest].</param>
		public static PointD line_arc_intersection_point_on_line(PointD click, PointD[] line, PointD[] arc, bool pointMustExist, bool nearest) {
			PointD extn = new PointD(click);
			if (SurveyMaths.line_arc_intersection_point_on_line(line, arc, extn, pointMustExist, nearest)) {
				return extn;
			}
			return null;
		}

		/// <summary>
		/// Lines the arc intersection point on line.
		/// </summary>
		/// <param name="click">The click.</param>
		/// <param name="line">The line.</param>
		/// <param name="arc">The arc.</param>
		/// <param name="pointMustExist">If true, point must exist.</param>
		public static PointD line_arc_intersection_point_on_line(PointD click, PointD[] line, PointD[] arc, bool pointMustExist) {
			PointD extn = new PointD(click);
			if (SurveyMaths.line_arc_intersection_point_on_line(line, arc, extn, pointMustExist, true)) {
				return extn;
			}
			return null;
		}

		/// <summary>
		/// Arcs the arc intersection point on arc.
		/// </summary>
		/// <param name="click">The click.</param>
		/// <param name="arc1">The arc1.</param>
		/// <param name="arc2">The arc2.</param>
		/// <param name="nearest">if set to <c>true</c> [nearest].</param>
		public static PointD arc_arc_intersection_point_on_arc(PointD click, PointD[] arc1, PointD[] arc2, bool nearest) {
			// A zero-length chord marks a full circle, which skips the on-arc test for that arc.
			bool chd = SurveyMaths.iszero(SurveyMaths.distance(arc1[Tool.ARC_FROM], arc1[Tool.ARC_TO]));
			bool ked = SurveyMaths.iszero(SurveyMaths.distance(arc2[Tool.ARC_FROM], arc2[Tool.ARC_TO]));

			double arc1Rad = SurveyMaths.distance(arc1[Tool.ARC_CENTRE], arc1[Tool.ARC_FROM]);
			double arc2Rad = SurveyMaths.distance(arc2[Tool.ARC_CENTRE], arc2[Tool.ARC_FROM]);

			double ineast = 0.0;
			double innorth = 0.0;
			double ibeast = 0.0;
			double ibnorth = 0.0;
			if (SurveyMaths.arc_arc_intersection(arc2Rad, arc1Rad, 
				arc1[Tool.ARC_CENTRE].X, arc1[Tool.ARC_CENTRE].Y, 
				arc2[Tool.ARC_CENTRE].X, arc2[Tool.ARC_CENTRE].Y, 
				ref ineast, ref innorth, ref ibeast, ref ibnorth)) {
				// When both arcs are full circles, the second intersection alone is never
				// returned; a valid first one is returned on its own.
				if (chd && ked) {
					if (Utility.IsValidCoords(ineast, innorth) && Utility.IsValidCoords(ibeast, ibnorth)) {
						return Point_Nearest_to_Click(click, ineast, innorth, ibeast, ibnorth, nearest);
					} else if (Utility.IsValidCoords(ineast, innorth)) {
						return new PointD(ineast, innorth);
					}
				} else if (chd) {
					if (Utility.IsValidCoords(ineast, innorth) && Utility.IsValidCoords(ibeast, ibnorth)) {
						if (!SurveyMaths.IsPointOnArc(arc2[Tool.ARC_FROM].ToPointW(), 
							arc2[Tool.ARC_TO].ToPointW(), 
							arc2[Tool.ARC_CENTRE].ToPointW(), ineast, innorth))
							ineast = CommonSettings.CSconstants.DOUBLE_HIGH_VALUE;
						else if (!SurveyMaths.IsPointOnArc(arc2[Tool.ARC_FROM].ToPointW(), 
							arc2[Tool.ARC_TO].ToPointW(), 
							arc2[Tool.ARC_CENTRE].ToPointW(), ibeast, ibnorth))
							ibeast = CommonSettings.CSconstants.DOUBLE_HIGH_VALUE;
						if (Utility.IsValidCoords(ineast, innorth) && Utility.IsValidCoords(ibeast, ibnorth)) {
							return Point_Nearest_to_Click(click, ineast, innorth, ibeast, ibnorth, nearest);
						} else if (Utility.IsValidCoords(ineast, innorth)) {
							return new PointD(ineast, innorth);
						} else if (Utility.IsValidCoords(ibeast, ibnorth)) {
							return new PointD(ibeast, ibnorth);
						}
					} else if (Utility.IsValidCoords(ineast, innorth)) {
						if (SurveyMaths.IsPointOnArc(arc2[Tool.ARC_FROM].ToPointW(), 
							arc2[Tool.ARC_TO].ToPointW(), 
							arc2[Tool.ARC_CENTRE].ToPointW(), ineast, innorth)) {
							return new PointD(ineast, innorth);
						}
					}
				} else {
					if (Utility.IsValidCoords(ineast, innorth) && Utility.IsValidCoords(ibeast, ibnorth)) {
						if (!SurveyMaths.IsPointOnArc(arc1[Tool.ARC_FROM].ToPointW(), 
							arc1[Tool.ARC_TO].ToPointW(), 
							arc1[Tool.ARC_CENTRE].ToPointW(), ineast, innorth))
							ineast = CommonSettings.CSconstants.DOUBLE_HIGH_VALUE;
						else if (!SurveyMaths.IsPointOnArc(arc1[Tool.ARC_FROM].ToPointW(), 
							arc1[Tool.ARC_TO].ToPointW(), 
							arc1[Tool.ARC_CENTRE].ToPointW(), ibeast, ibnorth))
							ibeast = CommonSettings.CSconstants.DOUBLE_HIGH_VALUE;
						if (Utility.IsValidCoords(ineast, innorth) && Utility.IsValidCoords(ibeast, ibnorth)) {
							return Point_Nearest_to_Click(click, ineast, innorth, ibeast, ibnorth, nearest);
						} else if (Utility.IsValidCoords(ineast, innorth)) {
							return new PointD(ineast, innorth);
						} else if (Utility.IsValidCoords(ibeast, ibnorth)) {
							return new PointD(ibeast, ibnorth);
						}
					} else if (Utility.IsValidCoords(ineast, innorth)) {
						if (SurveyMaths.IsPointOnArc(arc1[Tool.ARC_FROM].ToPointW(), 
							arc1[Tool.ARC_TO].ToPointW(), 
							arc1[Tool.ARC_CENTRE].ToPointW(), ineast, innorth)) {
							return new PointD(ineast, innorth);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Points the nearest to click.
		/// </summary>
		/// <param name="click">The click.</param>
		/// <param name="iaeast">The iaeast.</param>
		/// <param name="ianorth">The ianorth.</param>
		/// <param name="ibeast">The ibeast.</param>
		/// <param name="ibnorth">The ibnorth.</param>
		/// <param name="nearest">if set to <c>true</c> [nearest].</param>
		public static PointD Point_Nearest_to_Click(PointD click, double iaeast, double ianorth, double ibeast, double ibnorth, bool nearest) {
			// When nearest is false the farther point is returned; a tie returns the second point
			// in both modes.
			if (nearest) {
				if (SurveyMaths.distance(click, iaeast, ianorth) < 
					SurveyMaths.distance(click, ibeast, ibnorth)) {
					return new PointD(iaeast, ianorth);
				} else {
					return new PointD(ibeast, ibnorth);
				}
			} else {
				if (SurveyMaths.distance(click, iaeast, ianorth) > 
					SurveyMaths.distance(click, ibeast, ibnorth)) {
					return new PointD(iaeast, ianorth);
				} else {
					return new PointD(ibeast, ibnorth);
				}
			}
		}

		#region Intersection tests

		/// <summary>
		/// Determines whether [is arc cuts polygon] [the specified polygon sides].
		/// </summary>
		/// <param name="polygonSides">The polygon sides.</param>
		/// <param name="fr">The fr.</param>
		/// <param name="to">To.</param>
		/// <param name="ce">The ce.</param>
		/// <returns>
		/// 	<c>true</c> if [is arc cuts polygon] [the specified polygon sides]; otherwise, <c>false</c>.
		/// </returns>
		public static bool ArcCutsPoly (WorldPoint[] polygonSides, MCfilept fr, MCfilept to, MCfilept ce) {
			return (fr != null && to != null && ce != null && ArcCutsPoly (polygonSides, fr.east, fr.north, to.east, to.north, ce.east, ce.north));
		}

		/// <summary>
		/// Determines whether [is arc cuts polygon] [the specified polygon sides].
		/// </summary>
		/// <param name="polygonSides">The polygon sides.</param>
		/// <param name="fr_east">The fr_east.</param>
		/// <param name="fr_north">The fr_north.</param>
		/// <param name="to_east">To_east.</param>
		/// <param name="to_north">To_north.</param>
		/// <param name="ce_east">The ce_east.</param>
		/// <param name="ce_north">The ce_north.</param>
		/// <returns>
		/// 	<c>true</c> if [is arc cuts polygon] [the specified polygon sides]; otherwise, <c>false</c>.
		/// </returns>
		public static bool ArcCutsPoly (WorldPoint[] polygonSides, double fr_east, double fr_north, double to_east,
			double to_north, double ce_east, double ce_north) {
			if (polygonSides == null || polygonSides.Length < 1)
				return false;

			// A shape with an end inside the rectangle counts as cutting it.
			if (PointsInRectangle (polygonSides, fr_east, fr_north) || PointsInRectangle (polygonSides, to_east, to_north)) {
				return true;
			}

			int tally = 0;

			double arcBearing = 0;
			double arcLength = 0;

			double frBearing = 0.0;
			double frLength = 0.0;
			double toBearing = 0.0;
			double toLength = 0.0;

			SurveyMaths.polar (fr_east - ce_east, fr_north - ce_north, ref frBearing, ref frLength);
			SurveyMaths.polar (to_east - ce_east, to_north - ce_north, ref toBearing, ref toLength);

			double first_ex = 0.0;
			double first_nx = 0.0;

			double junk1 = 0.0;
			double junk2 = 0.0;

			// Each polygon edge runs from the previous vertex to the current one; the polygon is
			// not closed from the last vertex back to the first.
			for (int i = 0; i < polygonSides.Length; ++i) {
				WorldPoint wp = polygonSides [i];

				if (i == 0) {
					first_ex = wp.e;
					first_nx = wp.n;
				} else {

					SurveyMaths.polar (wp.e - first_ex, wp.n - first_nx, ref arcBearing, ref arcLength);

					double intersectionFirstEast = 0.0;
					double intersectionFirstNorth = 0.0;
					double intesectionSecondEast = 0.0;
					double intersectionSecondNorth = 0.0;

					// The arc_line_intersects call receives the edge bearing and the from-radius,
					// so both ends are assumed to lie at the same distance from the centre.
					if (SurveyMaths.arc_line_intersects (arcBearing, frLength,
						ce_east, ce_north,
						first_ex, first_nx,
						ref intersectionFirstEast, ref intersectionFirstNorth,
						ref intesectionSecondEast, ref intersectionSecondNorth, true) == 1) {
						// The first hit counts only when it lies within the edge's east and north
						// span, to a tolerance of 1e-6.
						if (System.Math.Abs (System.Math.Abs (intersectionFirstEast - first_ex)
							+ System.Math.Abs (intersectionFirstEast - wp.e)
							- System.Math.Abs (wp.e - first_ex)) < 0.000001
							&& System.Math.Abs (System.Math.Abs (intersectionFirstNorth - first_nx)
							+ System.Math.Abs (intersectionFirstNorth - wp.n)
							- System.Math.Abs (wp.n - first_nx)) < 0.000001) {

							SurveyMaths.polar (intersectionFirstEast - ce_east, intersectionFirstNorth - ce_north, ref junk1, ref junk2);
							// The hit must also fall within the arc's sweep; coincident end
							// bearings are treated as a full circle.
							if (SurveyMaths.included_angle (frBearing, toBearing, junk1) == 1
								|| SurveyMaths.issamebearing (frBearing, toBearing)) {
								++tally;
							}
						}
						if (System.Math.Abs (System.Math.Abs (intesectionSecondEast - first_ex)
							+ System.Math.Abs (intesectionSecondEast - wp.e)
							- System.Math.Abs (wp.e - first_ex)) < 0.000001
							&& System.Math.Abs (System.Math.Abs (intersectionSecondNorth - first_nx)
							+ System.Math.Abs (intersectionSecondNorth - wp.n)
							- System.Math.Abs (wp.n - first_nx)) < 0.000001) {
							SurveyMaths.polar (intesectionSecondEast - ce_east, intersectionSecondNorth - ce_north, ref junk1, ref junk2);
							if (SurveyMaths.included_angle (frBearing, toBearing, junk1) == 1
								|| SurveyMaths.issamebearing (frBearing, toBearing)) {
								++tally;
							}
						}
					}
					first_ex = wp.e;
					first_nx = wp.n;

					// Stops at the first edge that produces a hit.
					if (tally > 0)
						break;
				}
			}
			return (tally > 0);
		}

		/// <summary>
		/// Determines whether [is line cuts polygon] [the specified polygon sides].
		/// </summary>
		/// <param name="polygonSides">The polygon sides.</param>
		/// <param name="fr">The fr.</param>
		/// <param name="to">To.</param>
		/// <returns>
		/// 	<c>true</c> if [is line cuts polygon] [the specified polygon sides]; otherwise, <c>false</c>.
		/// </returns>
		public static bool LineCutsPoly (WorldPoint[] polygonSides, MCfilept fr, MCfilept to) {
			return (fr != null && to != null && LineCutsPoly (polygonSides, fr.east, fr.north, to.east, to.north));
		}

		/// <summary>
		/// Determines whether [is line cuts polygon] [the specified polygon sides].
		/// </summary>
		/// <param name="polygonSides">The polygon sides.</param>
		/// <param name="fr">The fr.</param>
		/// <param name="to">To.</param>
		/// <returns>
		/// 	<c>true</c> if [is line cuts polygon] [the specified polygon sides]; otherwise, <c>false</c>.
		/// </returns>
		public static bool LineCutsPoly (WorldPoint[] polygonSides, PointD fr, PointD to) {
			return (fr != null && to != null && LineCutsPoly (polygonSides, fr.X, fr.Y, to.X, to.Y));
		}

		/// <summary>
		/// Determines whether [is line cuts polygon] [the specified polygon sides].
		/// </summary>
		/// <param name="polygonSides">The polygon sides.</param>
		/// <param name="ef">The ef.</param>
		/// <param name="nf">The nf.</param>
		/// <param name="et">Et.</param>
		/// <param name="nt">The nt.</param>
		/// <returns>
		/// 	<c>true</c> if [is line cuts polygon] [the specified polygon sides]; otherwise, <c>false</c>.
		/// </returns>
		public static bool LineCutsPoly (WorldPoint[] polygonSides, double ef, double nf, double et, double nt) {
			double intersectionEast = 0.0;
			double intersectionNorth = 0.0;
			if (polygonSides == null || polygonSides.Length < 1)
				return false;

			if (PointsInRectangle (polygonSides, ef, nf) || PointsInRectangle (polygonSides, et, nt)) {
				return true;
			}

			double first_ex = 0.0;
			double first_nx = 0.0;


			WorldPoint item = null;
			for (int i = 0; i < polygonSides.Length; ++i) {
				item = polygonSides [i];
				if (i == 0) {
					first_ex = item.e;
					first_nx = item.n;
				} else {
					// The three false flags mean no extension, so only real segment crossings
					// count.
					if (SurveyMaths.linesIntersect (ef, nf, et, nt, first_ex, first_nx, item.e, item.n, 
						ref intersectionEast, ref intersectionNorth, false, false, false)) {
						return true;
					}
					first_ex = item.e;
					first_nx = item.n;
				}
			}
			return false;
		}

		public static bool PointsInRectangle (WorldPoint[] polygonSides, MCfilept fr) {
			return (fr != null && PointsInRectangle (polygonSides, fr.east, fr.north));
		}

		public static bool PointsInRectangle (WorldPoint[] polygonSides, PointD fr) {
			return (fr != null && PointsInRectangle (polygonSides, fr.X, fr.Y));
		}

		/// <summary>
		/// Assumes corners ordered lower-left, lower-right, upper-right, upper-left, with north up;
		/// only the first four entries are read, and boundaries count as inside.
		/// </summary>
		public static bool PointsInRectangle (WorldPoint[] polygonSides, double freast, double frnorth) {
			int lintersections = 0;

			if (polygonSides == null || polygonSides.Length < 1)
				return false;

			WorldPoint item = null;
			for (int i = 0; i < polygonSides.Length; ++i) {
				item = polygonSides [i];
				switch (i) {
					case 0:
						if (freast >= item.e && frnorth >= item.n)
							lintersections++;
						break;
					case 1:
						if (freast <= item.e && frnorth >= item.n)
							lintersections++;
						break;
					case 2:
						if (freast <= item.e && frnorth <= item.n)
							lintersections++;
						break;
					case 3:
						if (freast >= item.e && frnorth <= item.n)
							lintersections++;
						break;
				}
				if (i == 3)
					break;
			}
			return (lintersections == 4);
		}

		#endregion

		#region Rectagle Ops
		/// <summary>
		/// Gets the rectangle draw rectangleF.
		/// </summary>
		/// <param name="east">The east.</param>
		/// <param name="north">The north.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="bitmap">if set to <c>true</c> [bitmap].</param>
		public static RectangleF GetImageDrawRectangleF(DrawControlManager dcm,
						double east, double north, double width, double height, bool bitmap) {
			return GetImageDrawRectangleF (dcm, east, north, width, height, bitmap, false);
		}

		/// <summary>
		/// Gets the rectangle draw rectangleF.
		/// </summary>
		/// <param name="dcm">DCM.</param>
		/// <param name="east">The east.</param>
		/// <param name="north">The north.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="bitmap">if set to <c>true</c> [bitmap].</param>
		/// <param name="ConsoleOnly">if set to <c>true</c> [console only].</param>
		public static RectangleF GetImageDrawRectangleF (DrawControlManager dcm,
			double east, double north, double width, double height, bool bitmap, bool ConsoleOnly) {
			JaltaRa.PointF p1;
			JaltaRa.PointF p2;
			if (dcm.PlotActive) {
				// When plotting, the rectangle is mapped through its centre and device sizes, so
				// the result keeps its size under the plot transform.
				Base.Drawing.PointF c = dcm.WorldToDeviceF2 (east + width / 2, north + height / 2);
				float w = dcm.WorldToDeviceWidth (width);
				float h = dcm.WorldToDeviceHeight (height);
				p1 = new JaltaRa.PointF (c.X - w/2, c.Y - h/2);
				p2 = new JaltaRa.PointF (c.X + w/2, c.Y + h/2);
			} else {
				Base.Drawing.PointF x1 = dcm.WorldToScreenOrBitmapF2 (east, north, bitmap, ConsoleOnly);
				Base.Drawing.PointF x2 = dcm.WorldToScreenOrBitmapF2 (east + width, north + height, bitmap, ConsoleOnly);
				p1 = new JaltaRa.PointF (x1.X, x1.Y);
				p2 = new JaltaRa.PointF (x2.X, x2.Y);
			}
			return GetNormalizedRectangleF (p1, p2);
		}

		/// <summary>
		/// Gets the normalized rectangle.
		/// </summary>
		/// <param name="x1">The x1.</param>
		/// <param name="y1">The y1.</param>
		/// <param name="x2">The x2.</param>
		/// <param name="y2">The y2.</param>
		public static Rectangle GetNormalizedRectangle(int x1, int y1, int x2, int y2) {
			if (x2 < x1) {
				int t = x2;
				x2 = x1;
				x1 = t;
			}
			if (y2 < y1) {
				int t = y2;
				y2 = y1;
				y1 = t;
			}
			return new Rectangle(x1, y1, x2 - x1, y2 - y1);
		}

		/// <summary>
		/// Gets the normalized rectangle.
		/// </summary>
		/// <param name="x1">The x1.</param>
		/// <param name="y1">The y1.</param>
		/// <param name="x2">The x2.</param>
		/// <param name="y2">The y2.</param>
		public static RectangleF GetNormalizedRectangleF(float x1, float y1, float x2, float y2) {
			if (x2 < x1) {
				float t = x2;
				x2 = x1;
				x1 = t;
			}
			if (y2 < y1) {
				float t = y2;
				y2 = y1;
				y1 = t;
			}
			return new RectangleF(x1, y1, x2 - x1, y2 - y1);
		}

		/// <summary>
		/// Gets the normalized rectangle F.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		public static RectangleF GetNormalizedRectangleF(JaltaRa.PointF p1, JaltaRa.PointF p2) {
			return GetNormalizedRectangleF(p1.X, p1.Y, p2.X, p2.Y);
		}

		/// <summary>
		/// Gets the normalized rectangle.
		/// </summary>
		/// <param name="reverseY">if set to <c>true</c> [reverse Y].</param>
		/// <param name="x1">The x1.</param>
		/// <param name="y1">The y1.</param>
		/// <param name="x2">The x2.</param>
		/// <param name="y2">The y2.</param>
		public static Rectangle GetNormalizedRectangle(bool reverseY, int x1, int y1, int x2, int y2) {
			if (x2 < x1) {
				int t = x2;
				x2 = x1;
				x1 = t;
			}
			if (reverseY) {
				if (y2 < y1) {
					int t = y2;
					y2 = y1;
					y1 = t;
				}
			} else {
				// Without reverseY, y1 becomes the larger value, so the height is zero or
				// negative.
				if (y1 < y2) {
					int t = y2;
					y2 = y1;
					y1 = t;
				}
			}
			return new Rectangle(x1, y1, x2 - x1, y2 - y1);
		}

		/// <summary>
		/// Gets the normalized rectangle.
		/// </summary>
		/// <param name="reverseY">if set to <c>true</c> [reverse Y].</param>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		public static Rectangle GetNormalizedRectangle(bool reverseY, PointI p1, PointI p2) {
			return GetNormalizedRectangle(reverseY, p1.X, p1.Y, p2.X, p2.Y);
		}

		/// <summary>
		/// Gets the normalized rect.
		/// </summary>
		/// <param name="r">The r.</param>
		public static Rectangle GetNormalizedRectangle(bool reverseY, Rectangle r) {
			return GetNormalizedRectangle(reverseY, r.X, r.Y, r.X + r.Width, r.Y + r.Height);
		}
		/// <summary>
		/// Gets the normalized rect.
		/// </summary>
		/// <param name="r">The r.</param>
		public static Rectangle GetNormalizedRectangleDraw(bool reverseY, Rectangle r) {
			Rectangle ret = GetNormalizedRectangle(reverseY, r.X, r.Y, r.X + r.Width, r.Y + r.Height);
			if (reverseY) {
				// With reverseY the rectangle is mirrored in Y so it can be drawn in a flipped
				// coordinate space.
				ret.Y = (ret.Y * -1) - ret.Height;
			}
			return ret;
		}

		/// <summary>
		/// Gets the rectangle extents.
		/// </summary>
		/// <param name="corners">The corners.</param>
		public static PointD[] GetRectangleExtents(PointD[] corners) {
			// Extents are returned as [0] top-left, with the minimum X and maximum Y, and [1]
			// bottom-right. The starting values are the extremes of the double range.
			PointD [] rect = new PointD [] { new PointD(double.MaxValue, double.MinValue), new PointD(double.MinValue, double.MaxValue)};
			foreach (PointD pt in corners) {
				if (rect [0].X > pt.X) {
					rect [0].X = pt.X;
				}
				if (rect [1].X < pt.X) {
					rect [1].X = pt.X;
				}
				if (rect [0].Y < pt.Y) {
					rect [0].Y = pt.Y;
				}
				if (rect [1].Y > pt.Y) {
					rect [1].Y = pt.Y;
				}
			}
			return rect;
		}

		/// <summary>
		/// Gets the rectangle extents.
		/// </summary>
		/// <param name="extents">The extents.</param>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		public static void GetRectangleExtents(PointD[] extents, PointD p1, PointD p2) {
			if (p1.X < p2.X) {
				extents [0].X = p1.X;
				extents [1].X = p2.X;
			} else {
				extents [1].X = p1.X;
				extents [0].X = p2.X;
			}
			if (p1.Y > p2.Y) {
				extents [0].Y = p1.Y;
				extents [1].Y = p2.Y;
			} else {
				extents [1].Y = p1.Y;
				extents [0].Y = p2.Y;
			}
		}

		/// <summary>
		/// Rotates the rectangle.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="newBearing">The new bearing.</param>
		public static void RotateRectangle(PointD[] points, double newBearing) {
			PointD[] extents = new PointD[] { new PointD(), new PointD() };
			// The midpoint is taken from opposite corners 0 and 2, and all points turn about it.
			GetRectangleExtents(extents, points [0], points [2]);
			PointD midpoint = new PointD ((extents [1].X + extents [0].X) / 2, (extents [1].Y + extents [0].Y) / 2);
			global::Base.MatrixManager mtx = global::Base.Platform.GetMatrixManager (midpoint.X, midpoint.Y, newBearing, true);
			for (int i = 0; i < points.Length; ++i) {
				points [i].Transform(mtx);
			}
		}

		/// <summary>
		/// Expands the rectangle.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public static void ExpandRectangle(PointD[] points, double width, double height) {
			PointD[] extents = GetRectangleExtents(points);
			double directionX = 1.0;
			double directionY = 1.0;
			int[] expandWhat = GetRectangleExpansionVertexIndexs(points, extents, ref directionX, ref directionY);
			if (!SurveyMaths.iszero(width)) {
				// The width change goes to the two vertices on the side away from the corner that
				// matches point 0. Example: a 10 wide rectangle set to 12 moves those vertices by
				// 2.
				double dx = width - (extents [1].X - extents [0].X);
				points [expandWhat[0]].X += dx*directionX;
				points [expandWhat[1]].X += dx*directionX;
			}
			if (!SurveyMaths.iszero(height)) {
				// Height is measured as top minus bottom, which matches the north-up extents.
				double dy = height - (extents [0].Y - extents [1].Y);
				points [expandWhat[2]].Y += dy*directionY;
				points [expandWhat[3]].Y += dy*directionY;
			}
		}

		/// <summary>
		/// Gets the rectangle expansion vertex indexs.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="extents">The extents.</param>
		/// <param name="directionX">The direction X.</param>
		/// <param name="directionY">The direction Y.</param>
		public static int[] GetRectangleExpansionVertexIndexs(PointD[] points, PointD[] extents, ref double directionX, ref double directionY) {
			int locationCorner = 1;
			PointD vertZero = points [0];

			// Finds which extent corner point 0 sits on, to within 0.001; a rotated shape matches
			// no corner and falls back to left top.
			if (vertZero.Length(extents[0]) < 0.001) {
				locationCorner = 1;
			} else if (vertZero.Length(extents[1].X, extents[0].Y) < 0.001) {
				locationCorner = 2;
			} else if (vertZero.Length(extents[1]) < 0.001) {
				locationCorner = 3;
			} else if (vertZero.Length(extents[0].X, extents[1].Y) < 0.001) {
				locationCorner = 4;
			} else {
				// this should not actually be a rectangle after being rotated 0
				// but we default to left top 0
			}

			switch (locationCorner) {
				case 2: // left bottom
					directionX = -1;
					directionY = -1;
					return new int[] { 2, 3, 1, 2 };
				case 3: // right bottom
					directionX = -1;
					directionY = 1;
					return new int[] { 1, 2, 2, 3 };
				case 4: // right top
					directionX = 1;
					directionY = 1;
					return new int[] { 2, 3, 1, 2 };
				default: // left top
					directionX = 1;
					directionY = -1;
					return new int[] { 1, 2, 2, 3 };
			}
		}
		#endregion

		#region RectangleF extents
		/// <summary>
		/// Gets the extents rectangleF.
		/// </summary>
		/// <param name="rect">The rect.</param>
		/// <param name="rot">The rot.</param>
		public static RectangleF GetExtentsRectangleF(RectangleF rect, float rot) {
			JaltaRa.PointF c1 = new JaltaRa.PointF(999999,999999);
			JaltaRa.PointF c2 = new JaltaRa.PointF(-999999,-999999);
			// Only the odd handles are used, which are the four corners, to build the bounding box
			// of the rotated rectangle.
			for (int i = 1; i <= 8;i+=2) {
				JaltaRa.PointF h = GetRectangleHandleF(i, rect, rot);
				if (h.X < c1.X)
					c1.X = h.X;
				if (h.X > c2.X)
					c2.X = h.X;
				if (h.Y < c1.Y)
					c1.Y = h.Y;
				if (h.Y > c2.Y)
					c2.Y = h.Y;
			}
			return new RectangleF(c1.X, c1.Y, c2.X - c1.X, c2.Y - c1.Y);
		}
		/// <summary>
		/// Gets the handle F.
		/// </summary>
		/// <param name="handleNumber">The handle number.</param>
		/// <param name="rect">The rect.</param>
		/// <param name="rot">The rot.</param>
		public static JaltaRa.PointF GetRectangleHandleF(int handleNumber, RectangleF rect, float rot) {
			float x = rect.X;
			float y = rect.Y;
			float cx = rect.X + rect.Width / 2;
			float cy = rect.Y + rect.Height / 2;
			switch (handleNumber) 
			{
				case 1:
					x = rect.X;
					y = rect.Y;
					break;
				case 2:
					x = cx;
					y = rect.Y;
					break;
				case 3:
					x = rect.X + rect.Width;
					y = rect.Y;
					break;
				case 4:
					x = rect.X + rect.Width;
					y = cy;
					break;
				case 5:
					x = rect.X + rect.Width;
					y = rect.Y+rect.Height;
					break;
				case 6:
					x = cx;
					y = rect.Y+rect.Height;
					break;
				case 7:
					x = rect.X;
					y = rect.Y+rect.Height;
					break;
				case 8:
					x = rect.X;
					y = cy;
					break;
			}
			PointD pt = new PointD(x,y);
			if (!SurveyMaths.isequal(rot, 0))  {
				double e=0.0;
				double n=0.0;
				double b=0.0;
				double d=0.0;
				// The screen Y offset is negated into north-up form for polar and coord, then
				// negated back. d receives the bearing, so the rotation is added to the bearing.
				SurveyMaths.polar(cx - (pt.X), -1*(cy - (pt.Y)), ref d, ref b);
				SurveyMaths.coord(d + rot, b, ref e, ref n);
				pt.X = cx - e;
				pt.Y = cy - n * -1.0;
			}
			return new JaltaRa.PointF(pt.X, pt.Y);
		}
		#endregion

		#region Get Boudary Entities

		/// <summary>
		/// Finds the path from middle.
		/// </summary>
		public static ArrayList FindPathFromMiddle(DrawAreaControl drawArea, ref uint startPointNo, uint[] clickPointNos) {
			return FindPathFromMiddle(drawArea, drawArea.DcmMng.LastClickWorldPoint, ref startPointNo, clickPointNos);
		}

		/// <summary>
		/// Finds the path from middle.
		/// </summary>
		/// <param name="drawArea">The draw area.</param>
		/// <param name="clickPoint">The click point.</param>
		/// <param name="startPointNo">The start point no.</param>
		/// <param name="clickPointNos">The click point nos.</param>
		/// <returns>
		/// Array list of entities or null if none found
		/// </returns>
		public static ArrayList FindPathFromMiddle (DrawAreaControl drawArea, PointW clickPoint, ref uint startPointNo, uint[] clickPointNos) {
			ArrayList result = null;
			using (MCpath path1 = new MCpath ()) {
				// The start point is found by itself and kept as previousStart, because
				// FindClosedPath may change startPointNo.
				startPointNo = path1.FindStartPoint (drawArea, clickPoint);
				uint previousStart = startPointNo;
				result = path1.FindClosedPath (drawArea, ref startPointNo, clickPoint);
				clickPointNos[0] = path1.StartPoint; // MCpath doesn't trim slither...
				clickPointNos[1] = path1.EndPoint;
				startPointNo = path1.StartPoint;
				// When no closed path is found, falls back to an open path from the original start
				// point.
				if (path1.Count == 0) {
					result = path1.FindOpenPath (drawArea, previousStart, clickPoint);
					// stuck on the end of a pline or perhaps even a  single but we still want to check the trim direction 
					if (path1.Count > 0) {
						clickPointNos[0] = path1.StartPoint; // MCpath doesn't trim slither...
						clickPointNos[1] = path1.EndPoint;
						startPointNo = path1.StartPoint;
						// there is for sure that the trim click point is not in the start or infact the end
						// do an open edge path for them both and accept the one that finds a better counter

						MCpath open1 = new MCpath ();
						open1.FindOpenPath (drawArea, path1.StartPoint);
						MCpath open2 = new MCpath ();
						open2.FindOpenPath (drawArea, path1.EndPoint);

						// An open walk from either end replaces the result only when it finds more
						// entities than the current path. On a tie between the two walks, the walk
						// from the start end wins.
						if (open1.Count > path1.Count && open1.Count >= open2.Count) {
							open1.SetDirectionFromClickPoint (drawArea, clickPoint);
							startPointNo = open1.StartPoint;
							clickPointNos[0] = open1.StartPoint;
							clickPointNos[1] = open1.EndPoint;
							result = open1.PathObjects;
						} else if (open2.Count > path1.Count && open2.Count >= open1.Count) {
							open2.SetDirectionFromClickPoint (drawArea, clickPoint);
							startPointNo = open2.StartPoint;
							clickPointNos[0] = open2.StartPoint;
							clickPointNos[1] = open2.EndPoint;
							result = open2.PathObjects;
						}
					}
				}
			}
			return result;
		}	

		/// <summary>
		/// Finds the path from start.
		/// </summary>
		/// <param name="drawArea">The draw area.</param>
		/// <param name="clickPoint">The click point.</param>
		/// <param name="startPointNo">The start point no.</param>
		/// <param name="clickPointNos">The click point nos.</param>
		/// <returns>
		/// Array list of entities or null if none found
		/// </returns>
		public static ArrayList FindPathFromStart (DrawAreaControl drawArea, PointW clickPoint, ref uint startPointNo, uint[] clickPointNos) {
			ArrayList result = null;
			using (MCpath path1 = new MCpath ()) {
				startPointNo = path1.FindStartPoint (drawArea, clickPoint);
				result = path1.FindClosedPath (drawArea, ref startPointNo, clickPoint);
				if (result == null || result.Count == 0) {
					result = path1.FindOpenPath (drawArea, startPointNo, clickPoint);	
				}
				// The click point numbers are updated only when the path holds more than one
				// entity.
				if (result != null && result.Count > 1) {
					clickPointNos[0] = path1.StartPoint; // MCpath doesn't trim slither...
					clickPointNos[1] = path1.EndPoint;
				}
			}
			return result;
		}

		#endregion
	}
}
