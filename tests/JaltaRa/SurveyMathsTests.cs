using JaltaRa;
using Xunit;

namespace Tests.JaltaRa
{
    /// <summary>
    /// The survey maths the drawing tools and the data recorder rest on. Bearings are clockwise
    /// from grid north; angles from an instrument come packed as DDD.MMSS.
    /// </summary>
    public class SurveyMathsTests
    {
        /// <summary>
        /// Join (polar) from a station to a point in each quadrant and due east / west, then the
        /// traverse back out along that bearing and distance lands on the point.
        /// </summary>
        [Theory]
        [InlineData(3, 4, 36.869898)]
        [InlineData(3, -4, 143.130102)]
        [InlineData(-3, -4, 216.869898)]
        [InlineData(-3, 4, 323.130102)]
        [InlineData(5, 0, 90)]
        [InlineData(-5, 0, 270)]
        public void JoinAndTraverseAreInverse(double de, double dn, double bearing)
        {
            double b = 0, d = 0;
            SurveyMaths.polar(1000 + de, 5000 + dn, 1000, 5000, ref b, ref d);
            Assert.Equal(bearing, b, 5);
            Assert.Equal(5, d, 9);

            double e = 1000, n = 5000;
            Assert.True(SurveyMaths.traverse(b, d, ref e, ref n));
            Assert.Equal(1000 + de, e, 6);
            Assert.Equal(5000 + dn, n, 6);
        }

        /// <summary>
        /// DDD.MMSS packing as the instrument drivers send and read angles: plain, seconds that
        /// round up into the minute, minutes that carry into the degree, and a negative angle.
        /// </summary>
        [Theory]
        [InlineData(45.5, 45.3)]
        [InlineData(12.5125, 12.3045)]
        [InlineData(10.99999, 11.0)]
        [InlineData(-12.5125, -12.3045)]
        public void PackedAnglesRoundTrip(double degrees, double packed)
        {
            Assert.Equal(packed, SurveyMaths.dmsdg(degrees), 6);
            Assert.Equal(degrees, SurveyMaths.decdg(packed), 4);
        }

        [Fact]
        public void LineLineIntersection()
        {
            double x = 0, y = 0;
            // Segments that cross.
            Assert.True(SurveyMaths.linesIntersect(0, 0, 10, 10, 0, 10, 10, 0, ref x, ref y, true, false, false));
            Assert.Equal(5, x, 9);
            Assert.Equal(5, y, 9);

            // Segments that stop short of each other meet only when extended.
            Assert.False(SurveyMaths.linesIntersect(0, 0, 2, 2, 0, 10, 10, 0, ref x, ref y, true, false, false));
            Assert.True(SurveyMaths.linesIntersectExtendBoth(new[] { new PointD(0, 0), new PointD(2, 2), new PointD(0, 10), new PointD(10, 0) }, ref x, ref y));
            Assert.Equal(5, x, 9);
            Assert.Equal(5, y, 9);

            // Parallel lines never meet.
            Assert.False(SurveyMaths.linesIntersect(0, 0, 10, 0, 0, 1, 10, 1, ref x, ref y, true, true, true));

            // Touching at an end point is not a crossing.
            Assert.False(SurveyMaths.linesIntersectAndCross(0, 0, 10, 0, 10, 0, 10, 10));
            Assert.True(SurveyMaths.linesIntersectAndCross(0, 0, 10, 0, 5, -5, 5, 5));
        }

        /// <summary>
        /// Perpendicular offset from a line running east: chainage along it, and the offset
        /// positive on the right (south), negative on the left.
        /// </summary>
        [Fact]
        public void PerpendicularOffsetFromLine()
        {
            double along = 0, length = 0, brg = 0;
            double right = SurveyMaths.perpoffs(105, 197, 100, 200, 110, 200, ref along, ref length, ref brg);
            Assert.Equal(3, right, 6);
            Assert.Equal(5, along, 6);
            Assert.Equal(10, length, 6);
            Assert.Equal(90, brg, 6);

            double left = SurveyMaths.perpoffs(108, 204, 100, 200, 110, 200, ref along, ref length, ref brg);
            Assert.Equal(-4, left, 6);
            Assert.Equal(8, along, 6);
        }

        /// <summary>
        /// Circle-circle: centres (0,0) radius 5 and (7,0) radius sqrt(18) meet at (4, 3) and
        /// (4, -3); circles too far apart or one inside the other do not meet.
        /// </summary>
        [Fact]
        public void CircleCircleIntersection()
        {
            double rb = System.Math.Sqrt(18);
            double e1 = 0, n1 = 0, e2 = 0, n2 = 0;
            Assert.True(SurveyMaths.arc_arc_intersection(rb, 5, 0, 0, 7, 0, ref e1, ref n1, ref e2, ref n2));
            Assert.Equal(4, e1, 9);
            Assert.Equal(3, n1, 9);
            Assert.Equal(4, e2, 9);
            Assert.Equal(-3, n2, 9);

            double ax = 0, ay = 0, bx = 0, by = 0;
            Assert.True(SurveyMaths.arcs_Intersect(0, 0, 7, 0, 5, rb, ref ax, ref ay, ref bx, ref by));
            Assert.Equal(4, ax, 9);
            Assert.Equal(4, bx, 9);
            Assert.Equal(0, ay + by, 9);
            Assert.Equal(3, System.Math.Abs(ay), 9);

            Assert.False(SurveyMaths.arcs_Intersect(0, 0, 20, 0, 5, 5, ref ax, ref ay, ref bx, ref by));
            Assert.False(SurveyMaths.arcs_Intersect(0, 0, 1, 0, 10, 2, ref ax, ref ay, ref bx, ref by));
            Assert.Equal(0, SurveyMaths.arcs_intersect(2, 5, 0, 0, 1, 0, ref ax, ref ay));
        }

        /// <summary>
        /// Line-circle: a secant gives two points, a tangent one, a miss none; a segment that
        /// reaches only one of the two points keeps only that one.
        /// </summary>
        [Fact]
        public void LineCircleIntersection()
        {
            double ax = 0, ay = 0, bx = 0, by = 0;
            Assert.Equal(2, SurveyMaths.arc_line_intersection_point(-10, 3, 10, 3, 0, 0, 5, ref ax, ref ay, ref bx, ref by, 0.005));
            Assert.Equal(4, ax, 9);
            Assert.Equal(3, ay, 9);
            Assert.Equal(-4, bx, 9);
            Assert.Equal(3, by, 9);

            Assert.Equal(1, SurveyMaths.arc_line_intersection_point(-10, 5, 10, 5, 0, 0, 5, ref ax, ref ay, ref bx, ref by, 0.005));
            Assert.Equal(0, ax, 9);
            Assert.Equal(5, ay, 9);

            Assert.Equal(0, SurveyMaths.arc_line_intersection_point(-10, 6, 10, 6, 0, 0, 5, ref ax, ref ay, ref bx, ref by, 0.005));

            Assert.True(SurveyMaths.arc_line_intersection_points_internal_to_line(0, 3, 10, 3, 0, 0, 5, ref ax, ref ay, ref bx, ref by));
            Assert.Equal(4, ax, 9);
            Assert.Equal(SurveyMaths.DOUBLE_HIGH_VALUE, bx);

            // A line through (ea, na) at a bearing: bearing 90 through (-10, 3).
            double e1 = 0, n1 = 0, e2 = 0, n2 = 0;
            Assert.Equal(1, SurveyMaths.arc_line_intersects(90, 5, 0, 0, -10, 3, ref e1, ref n1, ref e2, ref n2));
            Assert.Equal(-4, e1, 9);
            Assert.Equal(3, n1, 9);
            Assert.Equal(4, e2, 9);
            Assert.Equal(3, n2, 9);
        }

        /// <summary>
        /// A line passing the circle just outside the radius, within the tangent tolerance,
        /// touches it at one point: bearing 90 through (-10, 5.0002) and radius 5 give (0, 5.0002).
        /// </summary>
        [Fact]
        public void NearTangentLineTouchesCircle()
        {
            double e1 = 0, n1 = 0, e2 = 0, n2 = 0;
            Assert.Equal(1, SurveyMaths.arc_line_intersects(90, 5, 0, 0, -10, 5.0002, ref e1, ref n1, ref e2, ref n2));
            Assert.Equal(0, e1, 9);
            Assert.Equal(5.0002, n1, 9);
            Assert.Equal(0, e2, 9);
        }

        /// <summary>
        /// As the volume job splits a triangle: the line where the planes x + 2y + 3z = 14 and
        /// 2x - y + z = 3 meet passes (1, 2, 3) with direction (5, 5, -5), and crosses the
        /// edge (14, 0, 0)-(0, 7, 0) of the first plane at (4, 5, 0).
        /// </summary>
        [Fact]
        public void PlaneIntersectionLineCrossesTriangleEdge()
        {
            double nx1 = 1, ny1 = 2, nz1 = 3, k1 = 14;
            double nx2 = 2, ny2 = -1, nz2 = 1, k2 = 3;
            GeneralMatrix sect = SurveyMaths.PlaneIntersect(ref nx1, ref ny1, ref nz1, ref k1, ref nx2, ref ny2, ref nz2, ref k2);
            Assert.Equal(1, sect.GetElement(0, 0), 9);
            Assert.Equal(2, sect.GetElement(1, 0), 9);
            Assert.Equal(3, sect.GetElement(2, 0), 9);
            Assert.Equal(new double[] { 5, 5, -5 }, new[] { nx2, ny2, nz2 });

            GeneralMatrix edge = new GeneralMatrix(new double[][]
            {
                new double[] { 14, 0, 0 },
                new double[] { 0, 7, 0 },
                new double[] { sect.GetElement(0, 0), sect.GetElement(1, 0), sect.GetElement(2, 0) },
                new double[] { nx2, ny2, nz2 }
            });
            double fac = SurveyMaths.ThreeDLineIntersect(edge);
            Assert.Equal(4, sect.GetElement(0, 0) - fac * nx2, 9);
            Assert.Equal(5, sect.GetElement(1, 0) - fac * ny2, 9);
            Assert.Equal(0, sect.GetElement(2, 0) - fac * nz2, 9);
        }
    }
}
