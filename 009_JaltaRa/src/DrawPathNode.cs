/*
 * Holds one path vertex: the end point in east and north and, for arcs, a centre in ce and cn,
 * tagged with a one-character type code. Type '1' is a line and every other code is an arc.
 * Clockwise is read from DrawPathSegmentType being '3', '5' or 'C'. Both constructors set the two
 * type fields equal, but SegmentType decides line or arc while DrawPathSegmentType decides
 * direction and is what ToString prints. The bearing, distance and radius helpers pass the node's
 * own point to SurveyMaths first and the other point second.
 */
using System;

namespace JaltaRa
{
    //
    // Path List Item short definitions
    //
    public class DrawPathNode
    {
        public char SegmentType = '1';
        public char DrawPathSegmentType = '1';
        public double ce;
        public double cn;
        public double east;
        public double north;
        /// <summary>
        /// DrawPathPointNode.ToString appends "-Bad.Node" when this is set.
        /// </summary>
        public bool BadNode = false;
        public DrawPathNode()
        {}
        public DrawPathNode(char typeCode, double x, double y)
        {   SegmentType = DrawPathSegmentType = typeCode;
            east = x;
            north = y; }
        public DrawPathNode(string typeCode, double x, double y, double cx, double cy)
        {
            // Only the first character of the code is kept; an empty string throws
            // IndexOutOfRangeException here.
            SegmentType = DrawPathSegmentType = typeCode[0];
            east = x;
            north = y;
            ce = cx;
            cn = cy;
        }

        public override string ToString()
        {
            // For example, an arc of type 'C' ending at 12.345, 4 prints as "Type: Arc C
            // 12.35,4.00" (rounded to two decimals).
            return "Type: "+ (IsLine ? "Line" : "Arc") + " "
                        + DrawPathSegmentType.ToString()+" "
                        + String.Format("{0:0.00},{1:0.00}",east, north);
        }
        public bool IsLine { get { return SegmentType == '1'; } }
        public bool IsArc { get { return SegmentType != '1'; } }
        public bool IsCW { get { return DrawPathSegmentType == '3'
                    || DrawPathSegmentType == '5'
                    || DrawPathSegmentType == 'C'; } }

        public bool IsEqual(double x, double y)
        {
            return SurveyMaths.issamepoint(east, x) && SurveyMaths.issamepoint(north, y);
        }
        /// <summary>
        /// Swaps 'A' and 'C' and returns every other code unchanged, including '1' for lines. It
        /// reads SegmentType, not DrawPathSegmentType.
        /// </summary>
        public char GetReverseArcType()
        {
            switch (SegmentType)
            {
                case 'A':
                    return 'C';
                case 'C':
                    return 'A';
            }
            return SegmentType;
        }

        /// <summary>
        /// This node's point is the first point passed to SurveyMaths.bearing and the argument's
        /// point the second, so swapping the nodes changes the bearing given.
        /// </summary>
        public double GetBearing(DrawPathNode from)
        {
            return SurveyMaths.bearing(east, north, from.east, from.north);
        }
        public double GetDistance(DrawPathNode from)
        {
            return SurveyMaths.distance(east, north, from.east, from.north);
        }
        public double GetDistance(PointD target)
        {
            return SurveyMaths.distance(east, north, target.X, target.Y);
        }
        public void SetCoords(double x, double y)
        {
            east = x;
            north = y;
        }
        public void SetCoords(PointD data)
        {
            east = data.X;
            north = data.Y;
        }
        // Shifts the coordinates by the given values
        public void ShiftCoordinates(double x, double y)
        {
            east += x;
            north += y;
            // A line's ce and cn are left untouched, so only arcs keep their centre in step with
            // the moved end point.
            if (IsArc)
            {
                ce += x;
                cn += y;
            }
        }
        public PointD GetPointD()
        {
            return new PointD(east, north);
        }
        public PointD GetCentrePointD()
        {
            return new PointD(ce, cn);
        }
        /// <summary>
        /// Lines always give 0. Arcs give the distance from the end point to the centre, so for an
        /// arc ending at 3,4 with centre 0,0 the radius is 5.
        /// </summary>
        public double GetRadius()
        {
            double rad = 0;
            if (IsArc)
            {
                rad = SurveyMaths.distance(east, north, ce, cn);
            }
            return rad;
        }
    }
}
