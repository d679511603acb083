/*
 * Holds a 3D point with survey attributes (code, type, bulge, chain, number and contour flag) and
 * also serves as a single-point shape. The geometric helpers return new points that hold only x, y
 * and z. Rotate's early exits and MirrorY are the exceptions: they return the same instance.
 * Rotate finds the polar angle and radius about its centre by building an AnaliticalLine. Equality
 * is exact on x and y, and a separate comparator orders points by x.
 */
using System;
using System.Collections.Generic;
using JaltaRa;

namespace File_MCD
{
    public class AnaliticalPoint : AnaliticalShape
    {

        public double x;
        public double y;
        public double z;
        /// <summary>
        /// Defaults to 1; the bulge constructor sets 2 or 3.
        /// </summary>
        public int PointType = 1;
        public double Bulge;
        public int Chain;
        public uint PointNo;
        public string Code = "";
        public bool Contour = true;

        public AnaliticalPoint()
        {
        }

        public AnaliticalPoint(double x, double y)
        {
            Define(x, y, 0);
        }

        /// <summary>
        /// Points built from a drawing position are marked as not contour; every other constructor
        /// leaves Contour true.
        /// </summary>
        public AnaliticalPoint(Base.Drawing.PointF here, string code)
        {
            Define(here.X, here.Y, 0);
            this.Code = code;
            this.Contour = false;
        }


        public AnaliticalPoint(double x, double y, double z)
        {
            Define(x, y, z);
        }

        public AnaliticalPoint(double x, double y, double z, string code)
        {
            Define(x, y, z);
            Code = code;
        }

        public AnaliticalPoint(double x, double y, double z,string cod,bool contour)
        {
            Define(x, y, z);
            Code = cod;
            Contour = contour;
        }


        public AnaliticalPoint(double x, double y, double z, double bulge)
        {
            Define(x, y, z);
            Bulge = bulge;
            // Type 2 when SurveyMaths.iszero reports the bulge as zero, 3 otherwise.
            PointType = SurveyMaths.iszero(bulge) ? 2 : 3;
        }

        public void Define(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Scales about the origin into a new point that keeps only the coordinates.
        /// </summary>
        public override AnaliticalShape Scale(double factor)
        {
            return new AnaliticalPoint(this.x * factor, this.y * factor, this.z * factor);
        }

        /// <summary>
        /// Changes this point in place and returns the same instance, unlike Scale.
        /// </summary>
        public override AnaliticalShape MirrorY()
        {
            this.y = -this.y;
            return this;
        }

        /// <summary>
        /// A rotation smaller than 0.001 in size, or a point within 0.001 of the centre, returns
        /// this instance itself. Otherwise the angle and radius are read from a line running from
        /// the centre to the point. Traced: (1, 0) turned by π/2 about (0, 0) gives angle π/2,
        /// radius 1 and about (0, 1).
        /// </summary>
        public AnaliticalPoint Rotate(double centerX, double centerY, double angle)
        {
            if (Math.Abs(angle) - 0.0 < 0.001)
            {
                return this;
            }

            if ((Math.Abs(this.y - centerY) < 0.001) && (Math.Abs(this.x - centerX) < 0.001))
            {
                return this;
            }
            
            AnaliticalLine line = new AnaliticalLine(centerX, centerY, 0, this.x, this.y, 0);
            double lineAngle = line.GetAngle() + angle;
            double radius = line.GetLength();
            AnaliticalPoint rotatedPoint = new AnaliticalPoint();
            rotatedPoint.x = centerX + radius * Math.Cos(lineAngle);
            rotatedPoint.y = centerY + radius * Math.Sin(lineAngle);
            rotatedPoint.z = this.z;
            return rotatedPoint;
        }

        public AnaliticalPoint GetAnaliticalPoint()
        {
            return new AnaliticalPoint(this.x, this.y, this.z);
        }

        public override AnaliticalPoint[] GetCurvePoints()
        {
            return new AnaliticalPoint[] {this.GetAnaliticalPoint()};
        }

        public override AnaliticalLine[] GetCurveLines()
        {
            return new AnaliticalLine[] {};
        }

        /// <summary>
        /// Copies only x, y and z. Code, type, bulge and the other attributes return to their
        /// defaults.
        /// </summary>
        public AnaliticalPoint Clone()
        {
            return new AnaliticalPoint(this.x, this.y, this.z);
        }

       public override double GetMinX()
        {
            return this.x;
        }

        public override AnaliticalPoint GetFirstPoint()
        {
            AnaliticalPoint ret = new AnaliticalPoint();
            ret.x = this.x;
            ret.y = this.y;
            ret.z = this.z;
            return ret;
        }

        public override AnaliticalPoint GetLastPoint()
        {
            AnaliticalPoint ret = new AnaliticalPoint();
            ret.x = this.x;
            ret.y = this.y;
            ret.z = this.z;
            return ret;
        }

        /// <summary>
        /// Exact comparison of x and y only, with z ignored. It throws on null or on a non-point
        /// argument. GetHashCode uses x and y likewise, so equal points hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (this.x == ((AnaliticalPoint)obj).x) && (this.y == ((AnaliticalPoint)obj).y);
        }

        public virtual bool IsZeroXY()
        {
            return SurveyMaths.iszero(x) && SurveyMaths.iszero(y);
        }

        /// <summary>
        /// True when x and y each differ by less than 0.01; z is ignored, and a non-point argument
        /// throws on the cast.
        /// </summary>
        public bool AproxEquals(object obj)
        {
            return (Math.Abs(this.x - ((AnaliticalPoint)obj).x) < 0.01) && (Math.Abs(this.y - ((AnaliticalPoint)obj).y) < 0.01);
        }

        public override int GetHashCode()
        {
            return this.x.GetHashCode() ^ this.y.GetHashCode();
        }

        public override void Reverse()
        {
            base.Reverse();
        }

        /// <summary>
        /// Reflects x across the vertical line at centerX, which equals 2·centerX − x. Traced:
        /// centerX 5 and x 2 give distance 3 and x 8. The result comes from Clone, so the
        /// attributes are dropped.
        /// </summary>
        public AnaliticalPoint VMirror(double centerX)
        {
            double distance = Math.Abs(centerX - this.x);
            AnaliticalPoint mirroredPoint = this.Clone();
            if (centerX > this.x)
            {
                mirroredPoint.x = this.x + 2 * distance;
            }
            else
            {
                mirroredPoint.x = this.x - 2 * distance;
            }
            return mirroredPoint;
        }

        /// <summary>
        /// Reflects y across centerY in the same way; centerY 0 and y 4 give −4.
        /// </summary>
        public AnaliticalPoint HMirror(double centerY)
        {
            double distance = Math.Abs(centerY - this.y);
            AnaliticalPoint mirroredPoint = this.Clone();
            if (centerY > this.y)
            {
                mirroredPoint.y = this.y + 2 * distance;
            }
            else
            {
                mirroredPoint.y = this.y - 2 * distance;
            }
            return mirroredPoint;
        }

    }

    /// <summary>
    /// Orders points by x alone, so points with equal x compare equal whatever their y. It can be
    /// called only through the IComparer interface.
    /// </summary>
    public class AnaliticalPointXComparator : IComparer<AnaliticalPoint>
    {
        int IComparer<AnaliticalPoint>.Compare(AnaliticalPoint x, AnaliticalPoint y)
        {
            return x.x.CompareTo(y.x);
        }
    }

}
