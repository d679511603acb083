/*
 * Represents a 2D line in slope–intercept form y = m·x + n, with a direction angle and, for
 * point-based definitions, stored 3D end points. Each Define overload sets the isVerticalLine and
 * originDefined flags that later queries branch on, and the two-point form also sets isPoint.
 * Vertical lines keep their x in n and ignore m. A line degenerated to a point makes the angle,
 * intersection, parallel and perpendicular queries throw. Intersection and containment tests are
 * built from GetY, IsParallel and IsPointInLine, and the shape overrides expose the stored end
 * points.
 */
using System;

namespace File_MCD
{
    public class AnaliticalLine : AnaliticalShape
    {
        private double x1;
        private double y1;
        private double z1;
        private double x2;
        private double y2;
        private double z2;
        /// <summary>
        /// Slope of a non-vertical line; vertical lines keep it at 0.
        /// </summary>
        private double m;
        /// <summary>
        /// Y intercept of a non-vertical line, or the line's x position when isVerticalLine is set.
        /// </summary>
        private double n;
        private bool isVerticalLine = false;
        /// <summary>
        /// The two-point and point-and-angle forms set this. Define(m, n), DefineHorizontal and
        /// DefineVertical clear it, and then GetFirstDefinitionPoint throws.
        /// </summary>
        private bool originDefined = false;
        /// <summary>
        /// Direction of travel from the first point, in radians. Unlike the slope alone, it tells a
        /// line drawn leftward from one drawn rightward.
        /// </summary>
        private double angleRad;
        private bool isPoint = false;
        public int shapeIdentifier = 1;
        public string PointCode = "";
        public uint FromPoint;
        public uint ToPoint;

        public AnaliticalLine()
        {
        }

        public AnaliticalLine(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            Define(x1, y1, z1, x2, y2, z2);
        }

        public AnaliticalLine(double x1, double y1, double z1, double x2, double y2, double z2, string code)
        {
            Define(x1, y1, z1, x2, y2, z2);
            this.PointCode = code;
        }


        public AnaliticalLine(double x1, double y1, double angle)
        {
            Define(x1, y1, angle);
        }

        public AnaliticalLine(AnaliticalPoint start, AnaliticalPoint end)
        {
            Define(start.x, start.y, start.z, end.x, end.y, end.z);
        }

        /// <summary>
        /// Records only point indices. Coordinates stay zero and no flag is set, so geometry
        /// queries treat the line as y = 0.
        /// </summary>
        public AnaliticalLine(uint fr, uint to)
        {
            FromPoint = fr; ToPoint = to;
        }

        /// <summary>
        /// When both points share x and y, isPoint is set and m, n and angleRad keep whatever
        /// values they held before. z is stored but takes no part in slope or angle.
        /// </summary>
        public void Define(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            this.originDefined = true;
            this.isVerticalLine = false;
            this.isPoint = false;
            this.x1 = x1;
            this.y1 = y1;
            this.z1 = z1;
            this.x2 = x2;
            this.y2 = y2;
            this.z2 = z2;

            if (x1 == x2)
            {
                if (y1 == y2)
                {
                    this.isPoint = true;
                }
                else
                {
                    this.isVerticalLine = true;
                    this.n = x1;
                    this.m = 0;
                    if (y1 < y2)
                        this.angleRad = Math.PI / 2;
                    else
                        this.angleRad = -Math.PI / 2;
                }
            }
            else
            {
                // Traced: (0,0) to (1,-1) gives m = -1, n = 0 and Atan -π/4, plus 2π = 7π/4. (1,1)
                // to (0,0) gives π/4 plus π = 5π/4. Sloped and horizontal lines end in [0, 2π),
                // while a downward vertical line gets -π/2.
                this.m = (y2 - y1) / (x2 - x1);
                this.n = y1 - x1 * (y2 - y1) / (x2 - x1);
                this.angleRad = Math.Atan(this.m);
                if (x1 < x2)
                {
                    if (y1 > y2)
                        this.angleRad = this.angleRad + 2 * Math.PI;
                }
                else
                {
                    if (y1 < y2)
                        this.angleRad = this.angleRad + Math.PI;
                    else
                        this.angleRad = this.angleRad + Math.PI;
                }
            }
        }

        /// <summary>
        /// Defines an unanchored line y = m·x + n. angleRad comes from Atan, so it lies in (-π/2,
        /// π/2) and points rightward.
        /// </summary>
        public void Define(double m, double n)
        {
            this.originDefined = false;
            this.isVerticalLine = false;
            this.m = m;
            this.n = n;
            this.angleRad = Math.Atan(this.m);
        }

        public void DefineHorizontal(double y)
        {
            this.originDefined = false;
            this.isVerticalLine = false;
            this.m = 0;
            this.n = y;
            this.angleRad = 0;
        }

        public void DefineVertical(double x)
        {
            this.originDefined = false;
            this.isVerticalLine = true;
            this.m = 0;
            this.n = x;
            this.angleRad = Math.PI/2;
        }

        /// <summary>
        /// Anchors the line at (x1, y1) with the given direction. z1 keeps its previous value, and
        /// the end point stays (0, 0) until SetLength fills it.
        /// </summary>
        public void Define(double x1, double y1, double angleRad)
        {
            this.originDefined = true;
            this.isVerticalLine = false;
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = 0.0;
            this.y2 = 0.0;
            this.angleRad = angleRad;

            // An angle within about 1e-5 of any odd multiple of π/2 (up or down) is treated as vertical.
            if (Math.Abs(Math.Cos(angleRad)) < 0.00001)
            {
                this.isVerticalLine = true;
                this.n = x1;
                this.m = 0;
            }
            else
            {
                this.m = Math.Tan(angleRad);
                this.n = y1 - this.m * x1;
            }
        }

        /// <summary>
        /// Throws for vertical lines, where x does not fix y.
        /// </summary>
        public double GetY(double x)
        {
            if (this.isVerticalLine)
                throw new ApplicationException("Undefined Y, the line is vertical");
            else
                return this.m * x + this.n;
        }

        /// <summary>
        /// Parallel lines, coincident ones included, give null. Traced for y = x and y = −x + 2: x
        /// = (2 − 0) / (1 − (−1)) = 1, and y = 1. If one line is vertical, it supplies x from its n
        /// and the other line supplies y.
        /// </summary>
        public AnaliticalPoint GetIntersectionPoint(AnaliticalLine line2)
        {
            if (this.isPoint)
                throw new ApplicationException("This line is degenerated into a single point");

            if (this.IsParallel(line2))
                return null;
            else
            {
                AnaliticalPoint point = new AnaliticalPoint();
                if (this.isVerticalLine)
                {
                    point.x = this.n;
                    point.y = line2.GetY(point.x);
                }
                else if (line2.isVerticalLine)
                {
                    point.x = line2.n;
                    point.y = this.GetY(point.x);
                }
                else
                {
                    point.x = (line2.n - this.n) / (this.m - line2.m);
                    point.y = (this.m * point.x + this.n);
                }

                return point;
            }
        }

        /// <summary>
        /// Slopes are compared exactly, so slopes that differ only by rounding count as crossing.
        /// Only this line is checked for being a point.
        /// </summary>
        public bool IsParallel(AnaliticalLine line)
        {
            if (this.isPoint)
                throw new ApplicationException("This line is degenerated into a single point");

            if (this.isVerticalLine && line.isVerticalLine)
                return true;
            else if (this.isVerticalLine || line.isVerticalLine)
                return false;
            else
                return this.m == line.m;
        }

        /// <summary>
        /// The result has no origin. A vertical line gives the horizontal line through y, a
        /// horizontal line gives the vertical line through x, and any other line gives slope −1/m
        /// through (x, y). Traced: m = 2 at (1, 1) gives m = −0.5 and n = 1.5.
        /// </summary>
        public AnaliticalLine GetPerpendicularLine(double x, double y)
        {
            if (this.isPoint)
                throw new ApplicationException("This line is degenerated into a single point");

            AnaliticalLine perpLine = new AnaliticalLine();
            if (this.isVerticalLine)
            {
                perpLine.m = 0;
                perpLine.n = y;
            }
            else
            {
                if (this.m == 0)
                {
                    perpLine.isVerticalLine = true;
                    perpLine.m = 0;
                    perpLine.n = x;
                }
                else
                {
                    perpLine.m = -1 / m;
                    perpLine.n = y - x * perpLine.m;
                }
            }

            return perpLine;
        }

        public AnaliticalPoint GetFirstDefinitionPoint()
        {
            if (!this.originDefined)
                throw new ApplicationException("No origin defined for line");

            AnaliticalPoint p = new AnaliticalPoint();
            p.x = this.x1;
            p.y = this.y1;
            p.z = this.z1;

            return p;
        }

        /// <summary>
        /// p is only checked to lie on the line: within 0.0001 of n in x for vertical lines, or
        /// within 0.0001 of the line in y otherwise. The result is measured from (x1, y1), not from
        /// p, along angleRad, with z taken from z1. On a vertical line the move is ±distance in y,
        /// because angleRad is ±π/2 there.
        /// </summary>
        public AnaliticalPoint TranslatePoint(AnaliticalPoint p, double distance)
        {
            AnaliticalPoint translatedPoint = new AnaliticalPoint();
            if (this.isVerticalLine)
            {
                if (Math.Abs(p.x - this.n) > 0.0001)
                    throw new ApplicationException("The point does not exists on this vertical line");
                else
                {
                    translatedPoint.x = this.x1;
                    translatedPoint.y = this.y1 + Math.Sin(this.angleRad) * distance;
                    translatedPoint.z = this.z1;
                    return translatedPoint;
                }
            }
            else
            {
                if (Math.Abs(p.x * this.m + this.n - p.y) > 0.0001)
                    throw new ApplicationException("The point does not exists on this line");
                else
                {
                    // The direction angle, not Atan of the slope, so a line drawn right to left
                    // is followed toward -x.
                    double angle = this.angleRad;
                    double xDist = Math.Cos(angle) * distance;
                    double yDist = Math.Sin(angle) * distance;
                    translatedPoint.x = this.x1 + xDist;
                    translatedPoint.y = this.y1 + yDist;
                    translatedPoint.z = this.z1;

                    return translatedPoint;
                }
            }
        }

        public double GetAngle()
        {
            if (this.isPoint)
                throw new ApplicationException("This line is degenerated into a single point");
            else
                return this.angleRad;
        }

        public AnaliticalPoint GetStartPoint()
        {
            return new AnaliticalPoint(this.x1, this.y1, this.z1,this.PointCode);
        }

        public AnaliticalPoint GetEndPoint()
        {
            return new AnaliticalPoint(this.x2, this.y2, this.z2,this.PointCode);
        }

        /// <summary>
        /// Planar distance between the two stored end points; z is ignored.
        /// </summary>
        internal double GetLength()
        {
            return Math.Sqrt((this.x2-this.x1)*(this.x2-this.x1)+(this.y2-this.y1)*(this.y2-this.y1));
        }

        public override AnaliticalLine[] GetCurveLines()
        {
            return new AnaliticalLine[] { this };
        }

        public override AnaliticalPoint[] GetCurvePoints()
        {
            return new AnaliticalPoint[] { this.GetStartPoint(), this.GetEndPoint() };
        }

        public override double GetMinX()
        {
            if (this.x1 < this.x2)
                return this.x1;
            else
                return this.x2;
        }

        /// <summary>
        /// Unlike GetStartPoint, this copy carries no PointCode.
        /// </summary>
        public override AnaliticalPoint GetFirstPoint()
        {
            AnaliticalPoint p = new AnaliticalPoint();
            p.x = this.x1;
            p.y = this.y1;
            p.z = this.z1;

            return p;
        }
        public override AnaliticalPoint GetLastPoint()
        {
            AnaliticalPoint p = new AnaliticalPoint();
            p.x = this.x2;
            p.y = this.y2;
            p.z = this.z2;

            return p;
        }

        public bool IsPoint()
        {
            return this.isPoint;
        }

        /// <summary>
        /// Both segments must contain the intersection point. Parallel segments give false even
        /// when they overlap, and a degenerate line here throws through GetIntersectionPoint.
        /// </summary>
        public bool SegmentIntersectsSegment(AnaliticalLine line2)
        {
            AnaliticalPoint point = this.GetIntersectionPoint(line2);

            if (point == null)
                return false;
            else
                return (this.IsPointInSegment(point) && line2.IsPointInSegment(point));
        }

        /// <summary>
        /// For a vertical line m = 0 and n = x, so the point's x is compared against n.
        /// </summary>
        public bool IsPointInLine(AnaliticalPoint point)
        {
            if (this.isVerticalLine)
                return (Math.Abs(point.x - this.n) < 0.001);
            // A point counts as on the line when its vertical gap from it is under 0.001.
            return (Math.Abs(point.x * this.m + this.n - point.y) < 0.001);
        }

        public bool IsPointInSegment(AnaliticalPoint point)
        {
            if (!this.IsPointInLine(point))
                return false;
            else
            {
                double minX = (this.x1 < this.x2) ? this.x1 : this.x2;
                double maxX = (this.x1 > this.x2) ? this.x1 : this.x2;
                double minY = (this.y1 < this.y2) ? this.y1 : this.y2;
                double maxY = (this.y1 > this.y2) ? this.y1 : this.y2;

                // Both bounds are inclusive, so the ends and horizontal or vertical segments are handled.
                return (minX <= point.x && point.x <= maxX && minY <= point.y && point.y <= maxY);
            }
        }

        /// <summary>
        /// Builds a new line from (startX, startY) in this line's direction and sets its end by
        /// length. The new line's z values are zero.
        /// </summary>
        internal AnaliticalLine GetSegment(double startX, double startY, double length)
        {
            AnaliticalLine segment = new AnaliticalLine(startX, startY, this.angleRad);
            segment.SetLength(length);
            return segment;
        }

        /// <summary>
        /// x2 follows the direction. For sloped lines y2 is read back from the line equation, which
        /// matches y1 + length·sin because m = tan. Traced: angle π/4 from (0, 0) with length √2
        /// gives (1, 1).
        /// </summary>
        private void SetLength(double length)
        {
            this.x2 = this.x1 + length * Math.Cos(this.angleRad);
            if (this.isVerticalLine)
                this.y2 = this.y1 + length * Math.Sin(this.angleRad);
            else
                this.y2 = this.GetY(this.x2);
        }

        /// <summary>
        /// Redefines the line with its ends swapped, which recomputes m, n and angleRad. The angle
        /// turns by π, so π/4 becomes 5π/4, and PointCode is kept.
        /// </summary>
        public override void Reverse()
        {
            this.Define(this.x2, this.y2, this.z2, this.x1, this.y1, this.z1);
        }
    }
}
