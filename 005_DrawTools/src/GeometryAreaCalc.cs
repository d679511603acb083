/*
 * Accumulates the enclosed area and boundary length of a figure traced point by point, line by
 * line or arc by arc. Each call continues from the end point held in fre and frn. The first vertex
 * fed in after Clear is remembered by its point number in startPointNo. Each later step adds a
 * trapezoid term (toe - fre) * (ton + frn) to area and a step length to perimeter. Add calls
 * return true when the walk reaches vertexToStop or comes back to the start point. FinishNow must
 * run once at the end, because until then area holds twice the signed shoelace sum.
 */
using System;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    public class GeometryAreaCalc
    {
        /// <summary>
        /// area stays doubled and signed until FinishNow; perimeter is final as it accumulates.
        /// </summary>
        public double perimeter, area;
        /// <summary>
        /// fre and frn are the point the next step starts from, starte and startn the first vertex,
        /// and toe and ton the latest target point.
        /// </summary>
        public double fre, frn, starte, startn, toe, ton;
        public bool FinishedByMouseClick;
        /// <summary>
        /// Outputs of SurveyMaths.polar in AddArc, kept as fields and overwritten on every arc.
        /// </summary>
        protected double brg, dst;
        public uint startPointNo;

        public GeometryAreaCalc()
        {

        }

        /// <summary>
        /// Resets the totals and startPointNo so the next vertex becomes a new start; the
        /// coordinate fields keep their old values until that vertex overwrites them.
        /// </summary>
        public void Clear()
        {
            perimeter = 0d;
            area = 0d;
            startPointNo = 0;
        }

        /// <summary>
        /// A zero startPointNo means no start is set yet, so a point numbered 0 is never recognised
        /// later as the returning start.
        /// </summary>
        public bool IsStart(uint ptno)
        {
            if (startPointNo == 0)
            {
                startPointNo = ptno;
                return true;
            }
            // Once a start is set, the start point counts as a fresh start again only while the
            // area sum is still zero, for example when the same start point is fed twice in a row.
            return SurveyMaths.iszero(area) && ptno == startPointNo;
        }

        /// <summary>
        /// For a start point it only records coordinates and returns false; otherwise it adds one
        /// straight step from the current point.
        /// </summary>
        public bool AddPoint(MCfilept apt)
        {
            if (IsStart(apt.ptno))
            {
                starte = fre = apt.east;
                startn = frn = apt.north; 
                return false;
            }

            toe = apt.east;
            ton = apt.north;
            // Trapezoid term of the shoelace sum: for (0,0),(1,0),(1,1),(0,1),(0,0) the terms are
            // 0, 0, -2 and 0, and FinishNow turns -2 into an area of 1.
            area += (toe - fre) * (ton + frn);

            double vb, vd;
            vb = vd = 0.0;
            // Only the second output, vd, is used, and it is added to the perimeter.
            SurveyMaths.polar(toe - fre, ton - frn, ref vb, ref vd);
            perimeter += vd;
            fre = toe;
            frn = ton;
            // True once the walk lands back on the start point number.
            return apt.ptno == startPointNo;
        }

        public bool AddLine(MCfilept apt, MCfilept bpt)
        {
            return AddLine(apt, bpt, 0);
        }
        /// <summary>
        /// A vertexToStop of 0 means the whole line is run; otherwise the call returns true as soon
        /// as apt or bpt carries that number, and later steps are not added.
        /// </summary>
        public bool AddLine(MCfilept apt, MCfilept bpt, uint vertexToStop)
        {
            // When apt starts the figure, the step from apt to bpt adds both area and perimeter.
            if (IsStart(apt.ptno))
            {
                starte = fre = apt.east;
                startn = frn = apt.north;
                if (vertexToStop != 0 && apt.ptno == vertexToStop) return true;


                toe = bpt.east;
                ton = bpt.north;
                area += (toe - fre) * (ton + frn);

                double vb, vd;
                vb = vd = 0.0;
                SurveyMaths.polar(toe - fre, ton - frn, ref vb, ref vd);
                perimeter += vd;
                fre = toe;
                frn = ton;

                if (vertexToStop != 0 && bpt.ptno == vertexToStop) return true;
                return false;
            }

            // add a
            toe = apt.east;
            ton = apt.north;
            // The move from the current point to apt adds area but no perimeter, so a gap between
            // consecutive lines is closed for the area only.
            area += (toe - fre) * (ton + frn);
            fre = toe;
            frn = ton;

            if (vertexToStop != 0 && apt.ptno == vertexToStop) return true;

            // add b
            toe = bpt.east;
            ton = bpt.north;
            // The step from apt to bpt adds both area and perimeter.
            area += (toe - fre) * (ton + frn);

            double vbb, vdd;
            vbb = vdd = 0.0;
            SurveyMaths.polar(toe - fre, ton - frn, ref vbb, ref vdd);
            perimeter += vdd;
            fre = toe;
            frn = ton;

            if (vertexToStop != 0 && bpt.ptno == vertexToStop) return true;

            return bpt.ptno == startPointNo;
        }

        public bool AddArc(MCfilept apt, MCfilept bpt, MCfilept cpt, bool anticlockwise)
        {
            return AddArc(apt, bpt, cpt, anticlockwise, 0);
        }

        /// <summary>
        /// Arc from apt to bpt about centre cpt. A chord term adds the straight apt to bpt piece to
        /// the shoelace sum, and a circular segment term adds the part between chord and arc.
        /// </summary>
        public bool AddArc(MCfilept apt, MCfilept bpt, MCfilept cpt, bool anticlockwise, uint vertexToStop)
        {

            double ab, bc, cd, c, ca;
            ab = bc = cd = c = ca = 0d;

            if (IsStart(apt.ptno))
            {
                starte = fre = apt.east;
                startn = frn = apt.north;
                if (vertexToStop != 0 && apt.ptno == vertexToStop) return true;

                toe = bpt.east;
                ton = bpt.north;
                area += (toe - fre) * (ton + frn);
                SurveyMaths.polar(fre - toe, frn - ton, ref brg, ref dst);

                bool iszero = SurveyMaths.iszero(dst);

                SurveyMaths.polar(fre - cpt.east, frn - cpt.north, ref ca, ref cd);
                // Both polar calls write cd, so the radius used below is measured from cpt to bpt.
                // ca and bc are the first outputs for apt and bpt, and their difference is the
                // sweep c in degrees.
                SurveyMaths.polar(bpt.east - cpt.east, bpt.north - cpt.north, ref bc, ref cd);

                if (anticlockwise) c = ca - bc;
                else c = bc - ca;
                // A zero or negative sweep is made positive, so apt equal to bpt gives a full 360
                // degrees.
                if (c <= 0.0) c += 360.0;
                // Segment area r²/2·(θ − sin θ) with θ = πc/180: for r = 10 and c = 90 this is 100
                // × (π/4 − 0.5) ≈ 28.54, and the arc length below is about 15.71.
                ab = cd * cd * (Math.PI * c / 360.0 - 0.5 * Math.Sin(Math.PI * c / 180.0));
                double vd = c * 2.0 * Math.PI * cd / 360.0; // arc length

                if (iszero) vd = cd * 2.0 * Math.PI; // perimeter should be full circle
                
                perimeter += vd;
                // Doubled to match the doubled shoelace sum, and negated for anticlockwise arcs.
                area += ab * (anticlockwise ? -2.0 : 2.0);
                fre = toe;
                frn = ton;

                if (vertexToStop != 0 && bpt.ptno == vertexToStop) return true;
                return false;
            }

            // add to a
            toe = apt.east;
            ton = apt.north;
            // As in AddLine, the move to apt counts for area but not for perimeter.
            area += (toe - fre) * (ton + frn);
            fre = toe;
            frn = ton;

            if (vertexToStop != 0 && apt.ptno == vertexToStop) return true;

            toe = bpt.east;
            ton = bpt.north;

            SurveyMaths.polar(fre - cpt.east, frn - cpt.north, ref ca, ref cd);
            SurveyMaths.polar(toe - cpt.east, ton - cpt.north, ref bc, ref cd);
            // Here the sweep goes through SurveyMaths.degrees instead of the plus 360 step used
            // for a starting arc.
            if (anticlockwise) c = SurveyMaths.degrees(ca - bc);
            else c = SurveyMaths.degrees(bc - ca);

            ab = cd * cd * (Math.PI * c / 360.0 - 0.5 * Math.Sin(Math.PI * c / 180.0));
            area += ab * (anticlockwise ? -2.0 : 2.0);
            // The chord term is added after fre and frn have moved to apt.
            area += (toe - fre) * (ton + frn);

            SurveyMaths.polar(fre - toe, frn - ton, ref brg, ref dst);
            // A zero chord means bpt coincides with apt, and the full circumference is taken as
            // the perimeter.
            bool fullCircle = SurveyMaths.iszero(dst);

            double ve = c * 2.0 * Math.PI * cd / 360.0; // arc length
            if (fullCircle) ve = cd * 2.0 * Math.PI; // perimeter should be full circle

            perimeter += ve;
            fre = toe;
            frn = ton;
            if (vertexToStop != 0 && bpt.ptno == vertexToStop) return true;

            return bpt.ptno == startPointNo;
        }

        /// <summary>
        /// Halves the doubled sum and drops its sign, which depends on the direction of travel; a
        /// second call would halve the area again.
        /// </summary>
        public void FinishNow()
        {
            area /= 2d;
            area = Math.Abs(area);
        }

    }
}
