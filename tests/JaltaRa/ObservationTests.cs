using JaltaRa.DataRecorder;
using Xunit;

namespace Tests.JaltaRa
{
    public class ObservationTests
    {
        /// <summary>
        /// A manual entry of hd 3 and vd 4 (target above) worked into a zenith angle and slope
        /// distance gives the same hd and vd back when reduced again.
        /// </summary>
        [Fact]
        public void ManualHdVdReducesBackToTheSameHdVd()
        {
            Observation obsn = new Observation { hd = 3, vd = 4 };
            obsn.SetManual();
            obsn.SetHDVD(0);

            Assert.Equal(3, obsn.hd, 9);
            Assert.Equal(4, obsn.vd, 9);
        }
    }
}
