using Xunit;

namespace Tests.Utility
{
    public class SurveyFunctionsTests
    {
        /// <summary>
        /// The arc turns clockwise from bearing 315 through north to 45, so point 2 due north of
        /// the centre lies inside it.
        /// </summary>
        [Fact]
        public void IncludedAngleFindsPointInsideArcThroughNorth()
        {
            Assert.False(global::SurveyFunctions.Survey.includedAngle(-1, 1, 0, 1, 1, 1, 0, 0));
        }
    }
}
