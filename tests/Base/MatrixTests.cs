using Base;
using Xunit;

namespace Tests.Base
{
    public class MatrixTests
    {
        public MatrixTests()
        {
            Platform.SetPlatform(new PlatformWin());
        }

        /// <summary>
        /// Rotating entities about a centre: a positive angle turns clockwise in east/north, as
        /// bearings do, and the centre stays put.
        /// </summary>
        [Fact]
        public void RotationAboutACentre()
        {
            MatrixManager m = Platform.GetMatrixManager(10, 20, 90, true);
            double e = 11, n = 20;
            m.TransformPointsAndShift(ref e, ref n);
            Assert.Equal(10, e, 9);
            Assert.Equal(19, n, 9);
            e = 10; n = 20;
            m.TransformPointsAndShift(ref e, ref n);
            Assert.Equal(10, e, 9);
            Assert.Equal(20, n, 9);
        }

        /// <summary>
        /// Scaling selected entities by a factor about the origin.
        /// </summary>
        [Fact]
        public void ScaleByAFactor()
        {
            MatrixManager m = Platform.GetMatrixManager(2.5);
            double e = 4, n = -2;
            m.TransformPointsAndShift(ref e, ref n);
            Assert.Equal(10, e, 9);
            Assert.Equal(-5, n, 9);
        }

        /// <summary>
        /// The two-point transform: from-origin and from-reference go onto to-origin and
        /// to-reference, giving the scale and rotation between them.
        /// </summary>
        [Fact]
        public void TwoPointTransformMapsReferenceOntoReference()
        {
            MatrixManager m = Platform.GetMatrixManager();
            m.SetAllPoints(new double[] { 0, 0, 10, 0, 100, 100, 100, 120 });
            double rot = 0, scale = 0;
            m.tscale = m.calc_transform(ref rot, ref scale);
            Assert.Equal(2, m.tscale, 9);
            Assert.Equal(-90, rot, 9);
            double e = 10, n = 0;
            m.TransformPointsAndShift(ref e, ref n);
            Assert.Equal(100, e, 9);
            Assert.Equal(120, n, 9);
        }
    }
}
