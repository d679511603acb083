/*
 * A two-axis point and vector type, where X takes the easting and Y the northing arguments. A
 * point at HIGH_VALUE_OFFSET on both axes is the invalid sentinel: InvalidPoint returns it,
 * IsValidPoint tests against it, and several copy, length and bearing methods assert validity in
 * debug builds. Distance, bearing, traverse and perpendicular-offset work goes to SurveyMaths.
 * Copy, Vector, Offset, Traverse and Transform change this instance in place, while the static
 * helpers and operators build new points, except division by zero.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace JaltaRa
{
    public class PointD
    {
        /// <summary>
        /// This field is public and writable, so changing it moves the sentinel used by
        /// InvalidPoint, IsValidPoint and every assert that compares against it.
        /// </summary>
        public static double HIGH_VALUE_OFFSET = 99999;

        public double Y;
        public double X;

        #region cstors

        public PointD() {
            X = 0; Y = 0;
        }
        public PointD(long datae, long datan) {
            X = datae; Y = datan;
        }
        public PointD(double datae, double datan) {
            X = datae; Y = datan;
        }
        /// <summary>
        /// Goes through Copy, so a source at the sentinel trips the debug assert.
        /// </summary>
        public PointD(PointD data) {
            Copy(data);
        }
        public PointD(PointW data) {
            Copy(data);
        }
        public PointD(PointI data) {
        	X = data.X; Y = data.Y;
        }
        public PointD(PointF data) {
            X = data.X; Y = data.Y;
        }

        #endregion


        /// <summary>
        /// Passes this point's offsets from the sentinel to SurveyMaths.distance and requires the
        /// result to exceed 1.
        /// </summary>
        public bool IsValidPoint()
        {
            return SurveyMaths.distance(HIGH_VALUE_OFFSET - X, HIGH_VALUE_OFFSET - Y) > 1;
        }
        /// <summary>
        /// Each read builds a new instance, so a caller can modify it without affecting others.
        /// </summary>
        public static PointD InvalidPoint
        {
            get { return new PointD(HIGH_VALUE_OFFSET, HIGH_VALUE_OFFSET); }
        }

        public bool IsZero()
        {
            return SurveyMaths.iszero(X) && SurveyMaths.iszero(Y);
        }

        public bool IsEqual(double datae, double datan)
        {
            return SurveyMaths.issamepoint(X, datae) && SurveyMaths.issamepoint(Y, datan);
        }
        public bool IsEqual(PointD data)
        {
            return SurveyMaths.issamepoint(X, data.X) && SurveyMaths.issamepoint(Y, data.Y);
        }
        public bool IsEqual(PointD data, double margin)
        {
            return SurveyMaths.isequal(X, data.X, margin) && SurveyMaths.isequal(Y, data.Y, margin);
        }

        public void Clear()
        {
            X = 0; Y = 0;
        }
        
        public void Copy (PointD data) {
            Debug.Assert(data.IsValidPoint(), "Invalid Point assigned to PointD.Copy(PointD)");
            X = data.X; Y = data.Y;
        }
        /// <summary>
        /// Axis 1 copies only X and axis 2 copies only Y; any other value throws.
        /// </summary>
        public void Copy(int axis, PointD data)
        {
            Debug.Assert(data.IsValidPoint(), "Invalid Point assigned to PointD.Copy(int, PointD)");
            if (axis == 1) X = data.X;
            else if (axis == 2) Y = data.Y;
            else throw new Exception("axis not supported: PointD.Copy(int, double)");
        }
        public void Copy(DrawPathNode data)
        {
            X = data.east; Y = data.north;
        }
        public void Copy(PointW data) {
            Debug.Assert(data.IsValidPoint(), "Invalid Point assigned to PointD.Copy(PointW)");
            X = data.e; Y = data.n;
        }
        public void Copy(double datae, double datan) {
            // Each coordinate is checked against the sentinel value on its own, which is not the
            // combined distance test that IsValidPoint uses.
            Debug.Assert(SurveyMaths.isequal(datae, HIGH_VALUE_OFFSET) == false);
            Debug.Assert(SurveyMaths.isequal(datan, HIGH_VALUE_OFFSET) == false);
            X = datae; Y = datan;
        }

        /// <summary>
        /// The result is toPointD minus this point, e.g. from (1,1) to (4,5) gives (3,4).
        /// </summary>
        public PointD VectorTo(PointD toPointD)//calculates the vector based on the _this_ PointD
        {
            return PointD.Subtract(toPointD, this);
        }
        public void Vector(PointD data) {
            X += data.X; Y += data.Y;
        }
        public void Vector(double e, double n)
        {
            Debug.Assert(SurveyMaths.isequal(e, HIGH_VALUE_OFFSET) == false);
            Debug.Assert(SurveyMaths.isequal(n, HIGH_VALUE_OFFSET) == false);
            X += e; Y += n;
        }
        /// <summary>
        /// Resets to start first, then SurveyMaths.traverse moves this point by the bearing and
        /// distance.
        /// </summary>
        public void Traverse(PointD start, double brg, double dst) {
            Copy(start);
            Traverse(brg, dst);
        }
        /// <summary>
        /// end supplies only the bearing through end.BearingFrom(start), so the point always moves
        /// dst from start, however far away end lies.
        /// </summary>
        public void Traverse(PointD start, PointD end, double dst)
        {
            Copy(start);
            Traverse(end.BearingFrom(start), dst);
        }
        public void Traverse(double brg, double dst) {
            SurveyMaths.traverse(brg, dst, this);
        }

        public PointD Clone() {
            return new PointD(X, Y);
        }

        /// <summary>
        /// Gets a distance, an offset and a bearing from SurveyMaths.perpoffs for this point
        /// against the line from→to. It then starts at from, moves offs along that bearing, moves
        /// -dist on the bearing 90 degrees round, and copies the result into this point.
        /// </summary>
        public void Mirror(PointD from, PointD to)
        {
            double brg = 0;
            double offs = 0;
            double alng = 0;
            PointD mirr = new PointD(from);

            double dist = SurveyMaths.perpoffs(X, Y, from.X, from.Y, to.X, to.Y, ref offs, ref alng, ref brg);
            SurveyMaths.traverse(brg, offs, mirr);
            SurveyMaths.traverse(SurveyMaths.degrees(brg + 90), -dist, mirr);
            Copy(mirr);
        }

        /// <summary>
        /// Halfway between this point and end, e.g. (2,4) and (6,0) give (4,2).
        /// </summary>
        public PointD MidPoint(PointD end)
        {
            return new PointD((end.X-X)/2 + X, (end.Y-Y)/2 + Y);
        }

        public PointD MidPoint(PointW end)
        {
            return new PointD((end.e-X)/2 + X, (end.n-Y)/2 + Y);
        }

        public double GetAxis(int axis) {
            if (axis == 1) return X;
            if (axis == 2) return Y;
            throw new Exception("axis not supported: (double) PointD.GetAxis(int)");
        }

        public PointF GetPointF()
        {
            return new PointF((float)X, (float)Y);
        }

        public PointW ToPointW()
        {
            return new PointW(X, Y);
        }

        /// <summary>
        /// Rounds each axis to three decimals before formatting, e.g. (1.23456, -2) gives
        /// "1.235,-2.000".
        /// </summary>
        public override string ToString() {
            return string.Format("{0:0.000},{1:0.000}", Math.Round(X, 3), Math.Round(Y, 3));
        }

        public double Length()
        {
            Debug.Assert(IsValidPoint(), "IsValidPoint().Length() Invalid Point assigned to PointD.Length()");
            return Math.Sqrt(X * X + Y * Y);
        }
        /// <summary>
        /// Gives the distance from this point to (x, y); the asserts check the arguments, not this
        /// point.
        /// </summary>
        public double Length ( double x, double y )
        {
			Debug.Assert(SurveyMaths.isequal(x, HIGH_VALUE_OFFSET) == false);
            Debug.Assert(SurveyMaths.isequal(y, HIGH_VALUE_OFFSET) == false);
            return SurveyMaths.distance(x-X, y-Y);
        }
        public double Length(PointW data)
        {
            Debug.Assert(IsValidPoint(), "IsValidPoint().Length(PointW) Invalid Point assigned to PointD.Length()");
            return SurveyMaths.distance(data.e-X, data.n-Y);
        }
        public double Length(PointD data) {
            Debug.Assert(IsValidPoint(), "IsValidPoint().Length(PointD) Invalid Point assigned to PointD.Length()");
            return SurveyMaths.distance(data.X - X, data.Y - Y);
        }
        /// <summary>
        /// Bearing and distance from start to this point (SurveyMaths.polar).
        /// </summary>
        public void polar(PointD start, ref double b, ref double d)
        {
            SurveyMaths.polar(this, start, ref b, ref d);
        }
        /// <summary>
        /// Passes this point first and the given point second to SurveyMaths.bearing, while
        /// BearingTo swaps that order.
        /// </summary>
        public double BearingFrom(PointD data) {
            Debug.Assert(IsValidPoint(), "IsValidPoint().BearingFrom(PointD) Invalid Point assigned to PointD.BearingFrom()");
            return SurveyMaths.bearing(X, Y, data.X, data.Y);
        }
        public double BearingFrom(double x, double y)
        {
            Debug.Assert(IsValidPoint(), "IsValidPoint().BearingFrom(x, y) Invalid Point assigned to PointD.BearingFrom()");
            return SurveyMaths.bearing(X, Y, x, y);
        }
        public double BearingTo(double x, double y)
        {
            Debug.Assert(IsValidPoint(), "IsValidPoint().BearingTo(x, y) Invalid Point assigned to PointD.BearingFrom()");
            return SurveyMaths.bearing(x, y, X, Y);
        }
        /// <summary>
        /// A zero-length vector comes back as an unchanged copy, since its components are divided
        /// by 1 instead of by the length.
        /// </summary>
        public static PointD Normalize(PointD v1)
        {   Debug.Assert(v1.IsValidPoint(), "Invalid Point assigned to PointD.Normalize()");
            if (v1.Length() > 0) return new PointD(v1.X / v1.Length(), v1.Y / v1.Length());
            return new PointD(v1.X / 1, v1.Y / 1);
        }
        /// <summary>
        /// Scales this vector in place to unit length, e.g. (3,4) becomes (0.6,0.8).
        /// </summary>
        public void Normalize() {
            double len = Length();
            X = X / len;
            Y = Y / len;
        }

        public static PointD Add(PointD v1, PointD v2) {
            return new PointD(v1.X + v2.X, v1.Y + v2.Y);
        }
        public static PointD Subtract(PointD v1, PointD v2) {
            return new PointD(v1.X - v2.X, v1.Y - v2.Y);
        }
        public static double Dot(PointD v1, PointD v2) {
            return v1.X * v2.X + v1.Y * v2.Y;
        }
        public static PointD Multiply(PointD v1, double v2) {
            return new PointD(v1.X * v2, v1.Y * v2);
        }

        public static PointD operator + (PointD v1, int a) {
            return new PointD(v1.X + a, v1.Y + a);
        }
        public static PointD operator +(PointD v1, PointD a)
        {
            return new PointD(v1.X + a.X, v1.Y + a.Y);
        }
        public static PointD operator * (PointD v1, int a) {
            return new PointD(v1.X * a, v1.Y * a);
        }
        public static PointD operator * (PointD v1, double a) {
            return new PointD(v1.X * a, v1.Y * a);
        }
        /// <summary>
        /// A zero divisor returns v1 itself, not a new point, so changes to the result also change
        /// v1.
        /// </summary>
        public static PointD operator /(PointD v1, int a) {
            if (a != 0) return new PointD(v1.X / a, v1.Y / a);
            return v1;
        }
        /// <summary>
        /// Tests the divisor with SurveyMaths.iszero and, like the int overload, returns v1 itself
        /// when that test holds.
        /// </summary>
        public static PointD operator /(PointD v1, double a)
        {
            if (!SurveyMaths.iszero(a)) return new PointD(v1.X / a, v1.Y / a);
            return v1;
        }

        /// <summary>
        /// Adds the same amount to both axes, e.g. (1,2) with 3 gives (4,5).
        /// </summary>
        public void Offset(double a)
        {
            Debug.Assert(IsValidPoint(), "Invalid Point assigned to PointD.Offset()");
            if ( !SurveyMaths.iszero ( a )) {
                X += a;
                Y += a;
            }
        }
        public void Offset(double a, double b)
        {
            Debug.Assert(IsValidPoint(), "Invalid Point assigned to PointD.Offset()");
            if (!SurveyMaths.iszero(a))
            {
                X += a;
            }
            if (!SurveyMaths.iszero(b))
            {
                Y += b;
            }
        }
        public void Offset(int axis, PointD data) {
            if (axis == 1) X += data.X;
            else if (axis == 2) Y += data.Y;
            else throw new Exception("axis not supported: PointD.Offset(int, double)");
        }

        /// <summary>
        /// A vector longer than max_value is rescaled to that length, e.g. (3,4) with max 2 gives
        /// (1.2,1.6). A shorter one is returned as the same instance.
        /// </summary>
        internal static PointD Truncate(PointD vec, double max_value)
        {
            if (vec.Length() > max_value) 
                return PointD.Multiply(PointD.Normalize(vec), max_value);
            return vec;
        }

        /// <summary>
        /// X and Y are passed by reference, so the matrix rewrites them in place.
        /// </summary>
        public void Transform(Base.MatrixManager matrix)
        {
            matrix.TransformPointsAndShift(ref X,ref Y);
        }

        public bool IsColinear(PointD nodeBefore, PointD nodeAfter)
        {
			return true;
        }
    }
}
