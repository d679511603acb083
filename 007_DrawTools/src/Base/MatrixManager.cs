/*
 * Holds a 2D rotate-and-scale mapping built from four control points: coords[0] and coords[2] are
 * the source and destination origins, and coords[1] and coords[3] are optional direction points.
 * SetRotation and SetScale fill those points, then calc_transform turns them into the coefficients
 * ta and tb. It derives scale and rotation from the direction points when both are set, and
 * otherwise keeps the values given. TransformPoint and its callers map each point, taken relative
 * to coords[0], into the destination frame. Matrix, SetMatrix, RotateAt, Scale and Translate do
 * nothing in this class.
 */
using System;
using System.Runtime.InteropServices;

namespace Base
{
    [ComVisible(false)]
    public class MatrixManager : IDisposable
    {
        /// <summary>
        /// Four x,y points. Reset and the setters overwrite these arrays in place and never replace
        /// them.
        /// </summary>
        public double[][] coords = new double[][] { new double[2], new double[2], new double[2], new double[2] };

        public MatrixType Type;
        public bool unityScale = true;

        /// <summary>
        /// Offset between the two origins, written by calc_transform. The mapping itself adds
        /// coords[2] instead of these.
        /// </summary>
        public double tes;
        public double tns;

        /// <summary>
        /// Coefficients of the mapping: calc_transform sets ta to the scale times the cosine of the
        /// rotation, and tb to the scale times the sine.
        /// </summary>
        public double ta;
        public double tb;
        public double rotation;
        public double tscale;

        public MatrixManager() { }

        /// <summary>
        /// Rotates about the given point. When unity is true, the scale is set to 1 and ta and tb
        /// are divided by it once more.
        /// </summary>
        public MatrixManager(double rotateFromX, double rotateFromY, double degrees, bool unity)
        {
            Reset();
            SetRotation(rotateFromX, rotateFromY, degrees);
            if (unity)
            {
                this.tscale = 1;
                SetUnityScale(true);
            }
        }

        /// <summary>
        /// Scales about the point (0, 0).
        /// </summary>
        public MatrixManager(double scale)
        {
            Reset();
            SetScale(0, 0, scale);
        }

        public virtual System.Object Matrix  //only for Windows
        {
            get { return null; }
        }

        public virtual void SetMatrix(System.Object mxin)  //only for Windows, not very portable
        {
        }

        /// <summary>
        /// Reads pts as x,y pairs into coords in order, so at most four pairs fit and a fifth
        /// throws IndexOutOfRangeException. ta and tb are not recomputed here.
        /// </summary>
        public virtual void SetAllPoints(double[] pts)
        {
            int c = 0;
            for (int i = 0; i < pts.Length; i = i + 2)
            {
                coords[c][0] = pts[i];
                coords[c][1] = pts[i + 1];
                c++;
            }
        }

        /// <summary>
        /// Sets the origins, the rotation and the scale, but does not call calc_transform. ta and
        /// tb keep their old values until it runs.
        /// </summary>
        public virtual void SetRotationAndScale(double[] fromtopts, double rot, double scale)
        {
            coords[0][0] = fromtopts[0];
            coords[0][1] = fromtopts[1];
            coords[2][0] = fromtopts[2];
            coords[2][1] = fromtopts[3];

            // This value marks a direction point as unset, and calc_transform skips deriving scale
            // and rotation from the points when it finds it.
            coords[1][0] = -123456.789;
            coords[1][1] = -123456.789;
            coords[3][0] = -123456.789;
            coords[3][1] = -123456.789;

            this.rotation = rot;
            this.tscale = scale;
        }

        public virtual void Reset()
        {
            tes = 0;
            tns = 0;
            ta = 0;
            tb = 0;
            tscale = 1;
            rotation = 0;
            for (int i = 0; i < 4; i++)
            {
                coords[i][0] = 0;
                coords[i][1] = 0;
            }
        }

        public virtual void Dispose() { }

        public virtual void SetRotation(double insertEast, double insertNorth, double rot)
        {
            Reset();
            Type = MatrixType.Rotate;
            coords[0][0] = insertEast;
            coords[0][1] = insertNorth;
            coords[2][0] = insertEast;
            coords[2][1] = insertNorth;

            coords[1][0] = -123456.789;
            coords[1][1] = -123456.789;
            coords[3][0] = -123456.789;
            coords[3][1] = -123456.789;

            rotation = rot;
            tscale = 1;

            // With the direction points marked unset, calc_transform keeps the given rotation and
            // a scale of 1, and it returns that scale.
            tscale = (double)calc_transform(ref rotation, ref tscale);
            SetUnityScale(true);
        }

        public virtual void SetScale(double insertEast, double insertNorth, double scale)
        {
            Reset();
            unityScale = false;
            Type = MatrixType.Scale;
            coords[0][0] = insertEast;
            coords[0][1] = insertNorth;
            coords[2][0] = insertEast;
            coords[2][1] = insertNorth;

            coords[1][0] = -123456.789;
            coords[1][1] = -123456.789;
            coords[3][0] = -123456.789;
            coords[3][1] = -123456.789;

            rotation = 0;
            tscale = scale;
            // A rotation of 0 makes tb 0 and ta the scale. For example, scale 2 maps a point 3,4
            // from the source origin to coords[2] plus 6,8.
            tscale = (double)calc_transform(ref rotation, ref tscale);
        }

        /// <summary>
        /// With unity on, ta and tb are divided by tscale so that only the rotation is left. A
        /// tscale of 0 gives infinite or NaN coefficients.
        /// </summary>
        public virtual void SetUnityScale(bool unity)
        {
            this.unityScale = unity;
            if (unity)
            {
                ta = ta / tscale;
                tb = tb / tscale;
            }
        }

        public virtual void RotateAt(float rot, float pointx, float pointy, System.Object matrixorder)
        {
            // Windows Only
        }

        public virtual void Scale(float a, float b, System.Object matrixorder)
        {
            // Windows Only
        }

        public virtual void Translate(float a, float b)
        {
            // Windows Only
        }

        /// <summary>
        /// Transforms the array in place as x,y pairs, each first taken relative to coords[0]. An
        /// odd length throws on the last pair.
        /// </summary>
        public virtual void TransformPoints(ref double[] ptsc)
        {
            double xx = 0;
            double yy = 0;
            for (int i = 0; i < ptsc.Length; i += 2)
            {
                xx = ptsc[i] - coords[0][0];
                yy = ptsc[i + 1] - coords[0][1];
                TransformPoint(ref xx, ref yy);
                ptsc[i] = xx;
                ptsc[i + 1] = yy;
            }
        }

        /// <summary>
        /// Works in double and narrows the results back to float.
        /// </summary>
        public virtual void TransformPointsAndShift(ref float east, ref float north)
        {
            double x = (double)east;
            double y = (double)north;
            TransformPointsAndShift(ref x, ref y);
            east = (float)x;
            north = (float)y;
        }

        public virtual void TransformPointsAndShift(ref double east, ref double north)
        {
            double x = (double)east - coords[0][0];
            double y = (double)north - coords[0][1];
            TransformPoint(ref x, ref y);
            east = x;
            north = y;
        }

        public virtual void TransformPoint(ref double x, ref double y)
        {
            // The destination origin coords[2] is added as the offset, not tes and tns.
            do_transform(coords[2][0], coords[2][1], ta, tb, ref x, ref y);
        }

        protected void do_transform(double es, double ns, double a, double b, ref double x, ref double y)
        {
            double gx = (double)x;
            double gy = (double)y;
            // With a = 0 and b = 1, the relative point (1, 0) becomes (es, ns - 1) and (0, 1)
            // becomes (es + 1, ns).
            x = (double)(es + gx * a + gy * b);
            y = (double)(ns + gy * a - gx * b);
        }

        public double calc_transform(ref double r, ref double s)
        {
            // Passes the fields by ref, so tes, tns, ta and tb are overwritten on every call.
            return calc_transform(coords, ref tes, ref tns, ref ta, ref tb, ref r, ref s);
        }

        public static double calc_transform(double[][] c, ref double es, ref double ns, ref double a, ref double b, ref double rot, ref double scale)
        {
            double p1 = 0;
            double p2 = p1;
            double p3 = p1;
            double p4 = p1;
            es = (double)(c[2][0] - c[0][0]);
            ns = (double)(c[2][1] - c[0][1]);
            // Scale and rotation come from the points only when neither c[1][0] nor c[3][1] holds
            // the marker. Otherwise the rot and scale passed in are kept.
            if (!(SurveyTools.isequal(c[1][0], -123456.789)) && !(SurveyTools.isequal(c[3][1], -123456.789)))
            {
                SurveyTools.polar(c[1][0] - c[0][0], c[1][1] - c[0][1], ref p4, ref p3);
                SurveyTools.polar(c[3][0] - c[2][0], c[3][1] - c[2][1], ref p2, ref p1);
                // The scale is the ratio p1 / p3 of the values polar gives for the destination and
                // source direction vectors, and the rotation is the difference p2 - p4. A p3 of 0
                // gives an infinite or NaN scale.
                scale = p1 / p3;
                rot = p2 - p4;
            }
            a = (double)(scale * Math.Cos(SurveyTools.degtorad(rot)));
            b = (double)(scale * Math.Sin(SurveyTools.degtorad(rot)));

            return scale;
        }
    }
}
