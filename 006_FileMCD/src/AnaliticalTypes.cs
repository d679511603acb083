/*
 * Shape classes hold geometry read from group-code/value line pairs, and layer and entity records
 * fill their fields from those same pairs. The base shape caches sampled points in curvePoints and
 * builds line segments from consecutive points on demand. The spline subclass fills that cache by
 * evaluating a rational B-spline whose weights are all 1, and a reverse flag changes only the
 * order in which points are returned. TableLayer and EntityCommon take one pair per call and
 * return whether parsing of the current record should go on.
 */
using System;
using System.Collections.Generic;


namespace File_MCD
{
    /// <summary>
    /// Orders points by ascending y, for use with sorting methods that take an IComparer; a null
    /// point throws when its y is read.
    /// </summary>
    public class AnaliticalPointYComparator : IComparer<AnaliticalPoint>
    {
        #region IComparer<AnaliticalPoint> Members

        int IComparer<AnaliticalPoint>.Compare(AnaliticalPoint x, AnaliticalPoint y)
        {
            return x.y.CompareTo(y.y);
        }

        #endregion
    }

    public class AnaliticalShape
    {
        /// <summary>
        /// Cache of sampled points: the spline fills it in GetCurvePoints and AddPoints appends to
        /// it; null means nothing has been sampled yet.
        /// </summary>
        protected List<AnaliticalPoint> curvePoints = null;
        /// <summary>
        /// Cache of segments built by GetCurveLines; once built it is returned as is until a
        /// spline's Define or recomputation sets it back to null.
        /// </summary>
        protected List<AnaliticalLine> curveLines = null;
        /// <summary>
        /// Mirror sets these flags and never clears them, so a vertical call followed by a
        /// horizontal one leaves both set.
        /// </summary>
        protected bool verticalMirror = false;
        protected bool horizontalMirror = false;
        protected double centerX = 0;
        protected double centerY = 0;

        /// <summary>
        /// Stays null unless set by a caller or a subclass; the full AnaliticalBlock constructor is
        /// the only place here that creates it.
        /// </summary>
        public EntityCommon CommonData = null;

        public virtual AnaliticalPoint[] GetCurvePoints() { return null; }
        /// <summary>
        /// If curvePoints is still empty, GetCurvePoints is called first; a spline fills
        /// curvePoints as a side effect, so the stored list is used in preference to the returned
        /// array and lines follow its stored order. For example, four points give three segments:
        /// p0-p1, p1-p2 and p2-p3.
        /// </summary>
        public virtual AnaliticalLine[] GetCurveLines()
        {
            if (curveLines != null)
            {
                return curveLines.ToArray();
            }
            List<AnaliticalPoint> points = curvePoints;
            if (curvePoints == null)
            {
               AnaliticalPoint[] returned = GetCurvePoints();
               points = curvePoints ?? new List<AnaliticalPoint>(returned ?? new AnaliticalPoint[0]);
            }
            curveLines = new List<File_MCD.AnaliticalLine>();
            // A shape with one point yields no lines. An override that does not fill curvePoints
            // has its returned points used; no points at all give no lines.
            for (int i = 0; i < points.Count - 1; i++)
            {
                curveLines.Add(new File_MCD.AnaliticalLine(points[i], points[i + 1]));
            }
            return curveLines.ToArray();
        }
        public virtual bool IsDefined() { return false; }
        /// <summary>
        /// The base versions of Scale and MirrorY return the same instance unchanged.
        /// </summary>
        public virtual AnaliticalShape Scale(double factor) { return this; }
        public virtual AnaliticalShape MirrorY() { return this; }
        /// <summary>
        /// Appends to the point cache and creates the list on first use; passing a null list makes
        /// AddRange throw.
        /// </summary>
        public void AddPoints(List<AnaliticalPoint> allPoints)
        {
            if (curvePoints == null)
            {
                curvePoints = new List<AnaliticalPoint>();
            }
            curvePoints.AddRange(allPoints);
        }
        
        public virtual double GetMinX() { return 0; }
        public virtual AnaliticalPoint GetFirstPoint() { return null; }
        public virtual AnaliticalPoint GetLastPoint() { return null; }
        public virtual void Reverse() { }

        /// <summary>
        /// The parameters hide the fields, so this. is needed. The axis runs from (centerX,
        /// centerY) to (x2, y2): equal x sets the vertical flag, equal y sets the horizontal flag,
        /// and a slanted axis sets neither. The centre is stored before the check, so a call that
        /// throws still overwrites it.
        /// </summary>
        public virtual void Mirror(double centerX, double centerY, double x2, double y2)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            if(centerX == x2 && centerY == y2)
            {
             throw new ApplicationException("Cannot mirror around a point");
            }
            if(centerX == x2)
            {
                verticalMirror = true;
            }
            else if( centerY == y2)
            {
                horizontalMirror = true;
            }
        }
    }



    public class AnaliticalSpline : AnaliticalShape
    {
        /// <summary>
        /// Knots are only stored and counted here; evaluation builds its own uniform knot vector in
        /// knotu.
        /// </summary>
        private List<AnaliticalPoint> controlPoints = new List<AnaliticalPoint>();
        private List<double> knots = new List<double>();
        private int degree;
        private bool isClosed;
        private int splineSegments;
        private bool reversed;

        /// <summary>
        /// Only degrees 1 to 3 are accepted, and splineSegments is not checked here; IsDefined
        /// reports false until it is positive. Clearing both caches forces the next GetCurvePoints
        /// to resample with the new settings.
        /// </summary>
        public void Define(int degree, bool isClosed, int splineSegments)
        {
            if (degree < 1 || degree > 3)
            {
                throw new ApplicationException("AnaliticalSpline: Invalid degree " + degree);
            }
            this.degree = degree;
            this.splineSegments = splineSegments;
            this.isClosed = isClosed;
            curvePoints = null;
            this.curveLines = null;
        }

        public override bool IsDefined()
        {
            return degree > 0 && splineSegments > 0;
        }
        public void AddControlPoint(AnaliticalPoint cp)
        {
            controlPoints.Add(cp);
        }
        public void AddKnot(double k)
        {
            knots.Add(k);
        }

        /// <summary>
        /// Cached points are returned when present. Otherwise the curve is sampled and needs at
        /// least degree + 1 control points, for example 3 points for degree 2.
        /// </summary>
        public override AnaliticalPoint[] GetCurvePoints()
        {
            if(curvePoints != null)
            {
                if (reversed)
                {
                    List<AnaliticalPoint> rev = new List<AnaliticalPoint>(curvePoints);
                    rev.Reverse();
                    return rev.ToArray();
                }
                return curvePoints.ToArray();
            }
            curveLines = null;
            curvePoints = new List<AnaliticalPoint>();
            if (controlPoints.Count < (this.degree + 1))
            {
                throw new ApplicationException("Spline: Not enaugh control points");
            }

            List<AnaliticalPoint> cP = new List<AnaliticalPoint>();
            cP.AddRange(controlPoints);
            // Closing the curve appends the first degree control points again so the basis wraps
            // around; with 4 points and degree 2, cP holds 6 points.
            if (isClosed)
            {
                for (int i = 0; i < degree; i++)
                {
                    cP.Add(controlPoints[i]);
                }

            }

            // Samples are control points times segments, for example 6 × 10 = 60. The arrays are
            // 1-based, which is why each has one extra slot. b holds x, y, 0 triples, and h holds
            // weights of 1, so the rational curve reduces to a plain B-spline.
            int npts = cP.Count * splineSegments;
            double[] b = new double[cP.Count * 3 + 1];
            double[] h = new double[cP.Count + 1];
            double[] p = new double[npts * 3 + 1];
            int idx = 1;
            for (int i = 0; i < cP.Count; i++)
            {
                b[idx] = cP[i].x;
                b[idx + 1] = cP[i].y;
                b[idx + 2] = 0;
                idx += 3;
            }
            for (int i = 1; i <= cP.Count; i++)
            {
                h[i] = 1.0;
            }
            for (int i = 1; i <= 3 * npts; i++)
            {
                p[i] = 0;
            }


            rbsplinu(cP.Count, this.degree + 1, npts, b, h, p, isClosed);
            // Reading from index 4 skips the first sample, so 60 samples yield 59 points. For an
            // open curve that first sample lies at parameter 0, where every basis value is zero
            // and the point would be the origin. Only x and y are kept, narrowed to float.
            for (int i = 4; i <= 3 * npts; i += 3)
            {
                curvePoints.Add(new AnaliticalPoint((float)p[i], (float)p[i + 1]));
            }
            // Reversal builds a copy and leaves the cache in forward order, so calling Reverse
            // again needs no resampling.
            if (reversed)
            {
                List<AnaliticalPoint> tmp = new List<AnaliticalPoint>();
                for(int i = 0; i < curvePoints.Count; i++)
                {
                    tmp.Add(curvePoints[curvePoints.Count - i - 1]);
                }
                return tmp.ToArray();
            }
            return curvePoints.ToArray();
        }

        public int CountControlPoints
        {
            get { return controlPoints.Count; }
        }
        public int CountKnots
        {
            get { return knots.Count; }
        }

        /// <summary>
        /// Takes the minimum over the control points, not the sampled curve; with no control points
        /// it returns Int32.MaxValue.
        /// </summary>
        public override double GetMinX()
        {
            double d = Int32.MaxValue;
            for (int i = 0; i < controlPoints.Count; i++)
            {
                if(controlPoints[i].x < d)
                d = controlPoints[i].x ;
            }
            return d ;
        }

        /// <summary>
        /// The first and last points are control-point ends, not sampled ends, and are fresh copies
        /// without z. An empty control list throws an index exception.
        /// </summary>
        public override AnaliticalPoint GetFirstPoint()
        {
            int i;
            if(reversed)
            {
                i = controlPoints.Count - 1;
            }
            else
            {
                i = 0;
            }
            return new AnaliticalPoint() { x = controlPoints[i].x, y = controlPoints[i].y };
        }
        public override  AnaliticalPoint GetLastPoint()
        {
            int i;
            if (reversed)
            {
                i = 0;
            }
            else
            {
                i = controlPoints.Count - 1;
            }
            return new AnaliticalPoint() { x = controlPoints[i].x, y = controlPoints[i].y };
        }
        /// <summary>
        /// Toggling means two calls restore the original direction.
        /// </summary>
        public override void Reverse()
        {
            this.reversed = !this.reversed;
        }
        #region B-SPLINE
        /*****************************************************************************
  rbsplinu computes a rational B-Spline Curve.                               
  Input:        n,t,p[],h[0], extra points,knot[], x[]                       
  Output:       p[]                                                          
*****************************************************************************/
        void rbsplinu(int npts, int order, int resolution, double[] b, double[] h, double[] p, bool isClosed)
        {
            // npts is the number of control points, order is degree + 1, resolution is the sample
            // count, b holds the coordinate triples, h the weights and p the output triples.
            int i,  icount, jcount, icrv;
            int knotVectorSize = npts + order;
            double step, interval;
         
         
            double frcrv, increm;
            int[] knotVector = new int[knotVectorSize + 1];
            double[] temp = new double[npts + 1];

            /* zero and redimension the knot vector and the basis array */
            for (i = 0; i <= npts; i++)
                temp[i] = 0.0;
            for (i = 0; i <= knotVectorSize; i++)
                knotVector[i] = 0;

            // knotu gives a uniform vector 0, 1, 2, ... npts + order - 1, so an open curve does not
            // pass through its end control points.
            knotu(npts, order, knotVector);

            // For a closed curve the parameter runs from order - 1 to npts, the span where the
            // uniform basis is complete. With npts 6, order 3 and 60 samples it goes from 2 to 6
            // in steps of 4/59.
            if (isClosed)
            {
                interval = order - 1.0;
                increm = (npts - (order - 1.0)) / (resolution - 1);
            }
            else
            {
                // For an open curve the parameter runs across the whole knot vector, from 0 to its
                // last value; with 6 points and order 3 that is 0 to 8.
                interval = 0.0;
                increm = (knotVector[knotVectorSize]) / (resolution - 1.0);
            }

            icrv = 0;
            for (jcount = 1; jcount <= resolution; jcount++)
            {
                // Snaps the parameter to the last knot when it is within 0.000005 of it or past
                // it. An exact match is what makes rbasis return the final control point.
                if (knotVector[knotVectorSize] - interval < 0.000005)
                {
                    interval = knotVector[knotVectorSize];
                }

                rbasis(order, interval, npts, knotVector, h, temp);
                step = 0.0;
                // For each coordinate, x, y and then z, the weighted sum of that coordinate is
                // taken over all control points, stepping through b with a stride of 3.
                for (icount = 1; icount <= 3; icount++)
                {
                    frcrv = icount;
                    p[icrv + icount] = 0.0;
                    for (i = 1; i <= npts; i++)
                    {
                        step = temp[i] * b[(int)frcrv];
                        p[icrv + icount] += step;
                        frcrv += 3;
                    }
                }
                // Each sample takes three slots, so p holds x, y, z triples starting at index 1.
                icrv += 3;
                interval += increm;
            }
        }
        /// <summary>
        /// Produces the knots 0, 1, 2, … npts + order - 1 at indices 1 through npts + order; with 6
        /// points and order 3 that is 0 to 8.
        /// </summary>
        void knotu(int npts, int order, int[] knotVector)
        {
            int nplusc = npts + order;
            knotVector[1] = 0;
            for (int i = 2; i <= nplusc; i++)
            {
                knotVector[i] = i - 1;
            }
        }

        /// <summary>
        /// Repeats the end values order times; with 4 points and order 3, indices 1 to 7 get 0, 0,
        /// 0, 1, 2, 2, 2.
        /// </summary>
        void knot(int npts, int order, int[] knotVector)
        {
            knotVector[1] = 0;
            for (int i = 2; i <= (npts + order); i++)
            {
                if ((i > order) && (i < (npts + 2)))
                {
                    knotVector[i] = knotVector[i - 1] + 1;
                }
                else
                {
                    knotVector[i] = knotVector[i - 1];
                }
            }
        }



        /// <summary>
        /// Computes the rational basis values at parameter t using the Cox-de Boor recursion. c is
        /// the order, x the knots, h the weights and r the output.
        /// </summary>
        void rbasis(int c, double t, int npts, int[] x, double[] h, double[] r)
        {
            int nplusc = npts + c; ;
            double sum;
            double[] temp = new double[nplusc + 1];
            int i, k;
            /* calculate the first order basis functions n[i][1] */
            for (i = 1; i <= (nplusc - 1); i++)
            {
                // Intervals are half-open, so at most one first-order function is 1 for a given t,
                // and none is 1 at the last knot.
                if ((t >= x[i]) && (t < x[i + 1]))
                    temp[i] = 1.0;
                else
                    temp[i] = 0.0;
            }
            /* calculate the higher order basis functions */
            for (k = 2; k <= c; k++)
            {
                // The work is done in place: temp[i + 1] still holds the lower-order value when
                // temp[i] is overwritten, because i increases.
                for (i = 1; i <= (nplusc - k); i++)
                {
                    double term1, term2;
                    if (temp[i] != 0)    /* if the lower order basis function is zero skip the calculation */
                        term1 = ((t - x[i]) * temp[i]) / (x[i + k - 1] - x[i]);
                    else       /* avoid division by zero */
                        term1 = 0;
                    if (temp[i + 1] != 0)/* if the lower order basis function is zero skip the calculation */
                        term2 = ((x[i + k] - t) * temp[i + 1]) / (x[i + k] - x[i + 1]);
                    else      /* avoid division by zero */
                        term2 = 0;
                    temp[i] = term1 + term2;
                }
            }

            /* pick up last point */
            if (t == x[nplusc])
            {
                temp[npts] = 1.0;
            }
            /* calculate sum for denominator of rational basis functions */
            sum = 0.0;
            for (i = 1; i <= npts; i++)
                sum += temp[i] * h[i];

            /* form rational basis functions and put in r vector */
            for (i = 1; i <= npts; i++)
            {
                // Dividing by the sum renormalizes the values, so points near the ends of an open
                // uniform vector are still weighted averages. A zero sum gives all-zero values and
                // a point at the origin.
                if (sum != 0.0)
                    r[i] = (temp[i] * h[i]) / (sum);
                else
                    r[i] = 0;
            }
        }
        #endregion
    }
    //////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    public class AnaliticalBlock : AnaliticalShape
    {
        /// <summary>
        /// Stored only by the constructor. drawingList is public so that member shapes can be added
        /// to the block.
        /// </summary>
        private double x1, y1, z1;
        private string flag;
        public List<AnaliticalShape> drawingList = new List<AnaliticalShape>();
        
        
        public AnaliticalBlock() { }
        public AnaliticalBlock(double x1, double y1, double z1, string layer, string name, string flag)
        {
            this.x1 = x1;  this.y1 = y1; this.z1 = z1;
            this.flag = flag;
            this.CommonData = new EntityCommon();
            CommonData.Layer = layer;
            CommonData.BlockName = name;
        }

        /// <summary>
        /// Needs CommonData to be non-null, as the full constructor makes it; a block made with the
        /// parameterless constructor throws here.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + this.CommonData.BlockName;
        }
    }
    //////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    public class AnaliticalInsert : AnaliticalShape
    {
        public AnaliticalPoint Point;
        public double Sx1=1, Sy1=1, Sz1=1,Rot;
        public AnaliticalInsert() { }
        /// <summary>
        /// Scales are stored as absolute values, so a negative scale loses its sign, for example -2
        /// becomes 2.
        /// </summary>
        public AnaliticalInsert(double x1, double y1, double z1, double sx1, double sy1, double sz1, double rot) 
        {
            Point = new AnaliticalPoint(x1, y1, z1);
            Sx1 = Math.Abs(sx1);
            Sy1 = Math.Abs(sy1);
            Sz1 = Math.Abs(sz1);
            Rot = rot;
        } 
    }
    //////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    public class AnaliticalText : AnaliticalShape
    {
        string text, font, justify;
        double x1, y1, rot, height;
        public AnaliticalText() { }
        public AnaliticalText(string text, string font, string justify, double x1, double y1, double rot, double height)
        {
            this.text = text;
            this.font = font;
            this.x1 = x1;
            this.y1 = y1;
            this.height = height;
            this.rot = rot;
            this.justify = justify;
        }
        /// <summary>
        /// Copies every field into the given MCtext: x1 goes to e, y1 to n, and the height goes to
        /// ht.
        /// </summary>
        public void CopyText(MCtext data)
        {
            data.e = x1;
            data.n= y1;
            data.font = font;
            data.ht = height;
            data.justify = justify;
            data.rot = rot;
            data.str = this.text;
        }
    }
    //////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    public class AnaliticalArc: AnaliticalShape
    {
        double x1, y1, z1;
        public double Radius, StartAngle, EndAngle;
        public uint FromPoint, ToPoint, CentrePoint;
        public AnaliticalArc() { }
        public AnaliticalArc(double x1, double y1, double z1, double r, double sa, double ea)
        {
            this.x1 = x1; this.y1 = y1; this.z1 = z1;
            this.Radius = r; this.StartAngle = sa; this.EndAngle = ea;
        }
        /// <summary>
        /// This form keeps only point numbers; coordinates, radius and angles remain zero.
        /// </summary>
        public AnaliticalArc(uint fr, uint to, uint cent)
        {
            this.FromPoint = fr;
            this.ToPoint = to;
            this.CentrePoint = cent;
        }
        /// <summary>
        /// Returns the coordinates passed to the first constructor, which are zero for instances
        /// built any other way.
        /// </summary>
        public AnaliticalPoint GetStartPoint()
        {
            return new AnaliticalPoint(x1, y1, z1);
        }
    }
    //////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////
    public class AnaliticalChain: AnaliticalShape
    {
        public List<AnaliticalPoint>controlPoints = new List<AnaliticalPoint>();
        public int Chain;
        public AnaliticalChain(int chain) {  Chain = chain;}
        /// <summary>
        /// Returns the stored instance itself, not a copy, and null for an empty chain.
        /// </summary>
        public override AnaliticalPoint GetLastPoint()
        {
            if (controlPoints.Count > 0)
                return controlPoints[controlPoints.Count - 1];
            else return null;
        }
    }

    public class TableLayer
    {
        /// <summary>
        /// Defaults apply until pairs override them: flags "0", colour "15" and visible true.
        /// </summary>
        public string layer, linetype, flags = "0", colour = "15";
        public bool visible =true;
        public TableLayer() { }
        public TableLayer(string lay, bool vis, string col)
        {
            layer = lay; visible = vis; colour = col;
        }
        /// <summary>
        /// Code "L" sets the upper-cased layer name, and SC, P1, P2 and T are accepted without
        /// effect. Any other code returns false, telling the caller that the pair belongs
        /// elsewhere.
        /// </summary>
        public bool LayerModuleAS5(string line1, string line2)
        {
            bool c = true;
            if (line1 == "L")
            {
                this.layer = line2.ToUpper();
            }
            else if (line1 == "SC" || line1 == "P1" || line1 == "P2" || line1 == "T")
            {
                //ignored
            }
            else return false;
            return c;
        }
        /// <summary>
        /// Unknown codes still return true and are skipped. False is returned only on a new LAYER
        /// or an ENDTAB, which mark the end of this layer record.
        /// </summary>
        public bool LayerModule(ref string line1, ref string line2)
        {
            bool c = true;
            if (line1 == "6")
                this.linetype = line2;
            else if (line1 == "2")
                this.layer = line2;
            else if (line1 == "70")
                this.flags = line2;
            else if (line1 == "62")
            { 
                // A negative colour marks the layer hidden; for example "-7" sets visible to false
                // and stores colour "7".
                if(line2.Contains("-"))
                {
                    visible = false;
                }
                colour = line2.Trim(new char []{'-'});
            }
            else if (line1 == "0" && line2 == "LAYER")
            {
                c = false;
            }
            else if (line1== "0" && line2 =="ENDTAB")
            {
                c = false;
            }
            return c;
        }
        public override string ToString()
        {
            return this.layer + " " + colour;
        }
    
    }
    public class EntityCommon
    {
        public string Layer, BlockName;
        public string Linetype;
        public string Linetypescale = "1";
        public string Flags = "0";
        public string Colour;
        public string Visible;
        public string ID;
        public EntityCommon() { }
        /// <summary>
        /// Returns true when the code is recognized. It also returns true for any code when line2
        /// is null or empty, so ("99", "") gives true and ("99", "x") gives false. Codes P and 62
        /// both set Colour, and the later pair wins.
        /// </summary>
        public bool CommonModuleOrEmptyLine2(ref string line1, ref string line2)
        {
            bool c = true;
            if (line1 == "2")
                this.BlockName = line2;
            else if (line1 == "6")
                this.Linetype = line2;
            else if (line1 == "8" || line1 == "L")
                this.Layer = line2;
            else if (line1 == "ID")
                this.ID = line2;
            else if (line1 == "T")
                this.Flags = line2;
            else if (line1 == "P")
                this.Colour = line2;
            else if (line1 == "48")
                this.Linetypescale = line2;
            else if (line1 == "60")
                this.Visible = line2;
            else if (line1 == "62")
                this.Colour = line2;
            else c = false;

            if (String.IsNullOrEmpty(line2))
            {
                return true;
            }

            return c;
        }


    }

}
