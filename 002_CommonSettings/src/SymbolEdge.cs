/*
 * Stores one edge of a symbol outline as a line or a circular arc, with coordinates relative to a
 * symbol centre that callers add in through the point getters. Direction holds 'L' for a line, 'C'
 * for a clockwise arc and 'A' for an anticlockwise one, as AddArc sets them. A full circle is an
 * 'A' arc whose start and end coincide. The fields are XML attributes, so edges are read and
 * written as attribute values.
 */
using System;
using System.Xml.Serialization;
using JaltaRa;
using Base;

namespace CommonSettings
{
    [Serializable]
    public class SymbolEdge
    {
        [XmlAttribute]
        public double X1;

        [XmlAttribute]
        public double Y1;

        [XmlAttribute]
        public double X2;

        [XmlAttribute]
        public double Y2;

        [XmlAttribute]
        public double XC;

        [XmlAttribute]
        public double YC;

        [XmlAttribute]
        public char Direction = 'A';

        [XmlAttribute]
        public int Pathix;

        /// <summary>
        /// A circle needs direction 'A' and an end that SurveyMaths.IsPointMoving does not judge to
        /// differ from the start, so a 'C' arc with equal ends is not a circle. Any Direction other
        /// than 'A' or 'C' counts as a line.
        /// </summary>
        public bool IsCircle { get { return (Direction == 'A') && !SurveyMaths.IsPointMoving(X1, Y1, X2, Y2); } }
        public bool IsArc { get { return (Direction == 'A' || Direction == 'C'); } }
        public bool IsLine { get { return !IsArc; } }

        public SymbolEdge()
        {
            //not used but needed for serializer
        }

        public SymbolEdge(SymbolEdge data, bool reverse)
        {
            Copy(data, reverse);
        }

        public override string ToString()
        {
            if(Direction == 'L')
            {
                return String.Format("{0}, {1} - {2}, {3}", X1, Y1, X2, Y2);
            }
            else
            {
                return String.Format("{0}, {1} - {2}, {3} ({4}: {5}, {6})", X1, Y1, X2, Y2, Direction, XC, YC);
            }
        }

        /// <summary>
        /// Centre and direction are always copied. With reverse, the ends are swapped and an arc's
        /// direction is flipped so it traces the same curve backwards; for example, 'C' becomes
        /// 'A'. Circles are not reversed, and a line keeps 'L'.
        /// </summary>
        public virtual void Copy(SymbolEdge data, bool reverse)
        {
            Direction = data.Direction;
            XC = data.XC;
            YC = data.YC;
            if(reverse && !data.IsCircle)
            {
                X1 = data.X2;
                Y1 = data.Y2;
                X2 = data.X1;
                Y2 = data.Y1;
                if(data.Direction != 'L')
                {
                    Direction = (data.Direction == 'A') ? 'C' : 'A';
                }
            }
            else
            {
                X1 = data.X1;
                Y1 = data.Y1;
                X2 = data.X2;
                Y2 = data.Y2;
            }
            return;
        }

        /// <summary>
        /// Encodes a full circle about the local origin as an 'A' arc that starts and ends at (0,
        /// radius), the form IsCircle tests for.
        /// </summary>
        public virtual void AddCircle(double radius)
        {
            Direction = 'A';
            XC = YC = 0.0;
            X1 = X2 = 0.0;
            Y1 = Y2 = radius;
        }

        public virtual void AddLine(PointD fr, PointD to)
        {
            Direction = 'L';
            X1 = fr.X;
            Y1 = fr.Y;
            X2 = to.X;
            Y2 = to.Y;
        }

        public virtual void AddArc(PointD fr, PointD to, PointD ce, bool clockwise)
        {
            Direction = clockwise ? 'C' : 'A';
            X1 = fr.X;
            Y1 = fr.Y;
            X2 = to.X;
            Y2 = to.Y;
            XC = ce.X;
            YC = ce.Y;
        }

        /// <summary>
        /// The centre is moved only for arcs, so a line's XC and YC keep their old values.
        /// </summary>
        public virtual void Transform(MatrixManager matrix)
        {
            matrix.TransformPoint(ref X1, ref Y1);
            matrix.TransformPoint(ref X2, ref Y2);
            if(IsArc)
            {
                matrix.TransformPoint(ref XC, ref YC);
            }
        }

        /// <summary>
        /// Measured from the start point to the centre, so it relies on the start lying on the arc.
        /// </summary>
        public virtual double GetRadius()
        {
            return SurveyMaths.distance(X1, Y1, XC, YC);
        }

        public virtual PointD GetPointFrom(PointD worldCentrePoint)
        {
            return new PointD(worldCentrePoint.X + X1, worldCentrePoint.Y + Y1);
        }

        public virtual PointD GetPointTo(PointD worldCentrePoint)
        {
            return new PointD(worldCentrePoint.X + X2, worldCentrePoint.Y + Y2);
        }

        public virtual PointD GetPointCentre(PointD worldCentrePoint)
        {
            return new PointD(worldCentrePoint.X + XC, worldCentrePoint.Y + YC);
        }

        /// <summary>
        /// Clockwise arcs return the end before the start, so every arc comes back as first point,
        /// second point and centre, traced anticlockwise. Lines return two points.
        /// </summary>
        public virtual PointD[] GetPoints(PointD worldCentrePoint)
        {
            if(IsArc)
            {
                if(Direction == 'A')
                {
                    return new PointD[]{this.GetPointFrom(worldCentrePoint), this.GetPointTo(worldCentrePoint), this.GetPointCentre(worldCentrePoint)};
                }
                else
                {
                    return new PointD[]{this.GetPointTo(worldCentrePoint), this.GetPointFrom(worldCentrePoint), this.GetPointCentre(worldCentrePoint)};
                }
            }
            return new PointD[]{this.GetPointFrom(worldCentrePoint), this.GetPointTo(worldCentrePoint)};
        }

        /// <summary>
        /// A plain edge reports a diameter of zero.
        /// </summary>
        public virtual double GetDrawnDiameter()
        {
            return (0.0);
        }

        /// <summary>
        /// Straight distance between the ends, which is the chord for an arc and zero for a circle.
        /// </summary>
        public virtual double GetCutEdgeLength()
        {
            return SurveyMaths.distance(X2, Y2, X1, Y1);
        }

        public PointD GetCentrePoint()
        {
            return new PointD(XC, YC);
        }

        //////////////////////////////////////////////////////////////////
        // test if a point lies on the arc

        public bool IsPointOnArc(PointD point, PointD basePoint)
        {
            double angFrom = 0.0;
            double angTo = 0.0;
            // Uses a fixed tolerance of 0.005. The start and end angles that SurveyMaths fills in
            // are discarded.
            return SurveyMaths.IsPointOnArc(GetPointFrom(basePoint), GetPointTo(basePoint), GetPointCentre(basePoint), point.X, point.Y, 0.005, ref angFrom, ref angTo);
        }
    }
}
