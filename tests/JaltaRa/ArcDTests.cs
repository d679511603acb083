using JaltaRa;
using Xunit;

namespace Tests.JaltaRa
{
    /// <summary>
    /// An arc runs anticlockwise from its from point to its to point (a clockwise arc is handed
    /// in with its ends swapped), so the same two ends around (0, 0), radius 10, make a quarter
    /// arc one way round and a three-quarter arc the other.
    /// </summary>
    public class ArcDTests
    {
        [Theory]
        // From bearing 90 back to bearing 0: the north-east quarter.
        [InlineData(10, 0, 0, 10, 90, 45)]
        // From bearing 0 back to bearing 90: everything but the north-east quarter.
        [InlineData(0, 10, 10, 0, 270, 225)]
        public void SweepLengthAndSegmentPointFollowTheArcDirection(double fe, double fn, double te, double tn, double sweep, double midBearing)
        {
            ArcD arc = new ArcD(fe, fn, te, tn, 0, 0);

            Assert.Equal(sweep / 360 * 2 * System.Math.PI * 10, arc.ArcLength, 6);

            PointD mid = new PointD(0, 0);
            SurveyMaths.traverse(midBearing, 10, mid);
            Assert.True(arc.IsIncludedAngle(mid));
            PointD opposite = new PointD(-mid.X, -mid.Y);
            Assert.False(arc.IsIncludedAngle(opposite));

            // Half the length along from the from end, or back from the to end, is the middle.
            foreach (bool reverse in new[] { false, true })
            {
                PointD p = arc.GetSegmentPoint(arc.ArcLength / 2, reverse);
                Assert.Equal(mid.X, p.X, 6);
                Assert.Equal(mid.Y, p.Y, 6);
            }
        }

        /// <summary>
        /// The distance of a picked point from the arc: radial while it lies within the swept
        /// angle, else to the nearer end.
        /// </summary>
        [Fact]
        public void OffsetDistanceIsRadialWithinTheSweepAndToTheEndBeyondIt()
        {
            ArcD quarter = new ArcD(10, 0, 0, 10, 0, 0);
            bool within = false;

            Assert.Equal(2, quarter.GetOffsetDistanceWithin(new PointD(7.2, 9.6), ref within), 9);
            Assert.True(within);
            Assert.Equal(-2, quarter.GetOffsetDistanceWithin(new PointD(4.8, 6.4), ref within), 9);

            Assert.Equal(5, quarter.GetOffsetDistanceWithin(new PointD(13, -4), ref within), 9);
            Assert.False(within);
        }

        /// <summary>
        /// A clockwise arc that starts a curve ('5'), travelled the other way, is an anticlockwise
        /// one ('4').
        /// </summary>
        [Fact]
        public void ReversedClockwiseStartArcIsAnticlockwise()
        {
            VectorPathNode node = new VectorPathNode('5', new PointD(0, 0), false, 1);
            node.Reverse();

            Assert.False(node.IsCW);
            Assert.Equal('4', node.Type);
        }
    }
}
