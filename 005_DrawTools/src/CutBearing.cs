using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// The bearing the cut indicator should point along: a crash approach bearing while one is
    /// held, else the orthogonal travel bearing, else the caller's default.
    /// </summary>
    public class CutBearing
    {
        #region Class Data
        /// <summary>
        /// Bearings above 999 stand for "not set".
        /// </summary>
        private const float NO_BEARING = 99999f;
        private float crashBearing = NO_BEARING;
        private float orthoTravel = NO_BEARING;
        #endregion

        public CutBearing()
        {
        }

        #region Properties
        public bool IsValidCrashApproaching => crashBearing < 999f;
        #endregion

        #region Methods
        /// <summary>
        /// Holds the crash (or turn lock) bearing and returns it as the readout bearing. Until a
        /// crash bearing is known (above 999) the prior one is held instead.
        /// </summary>
        public float SetCrashApproach(float bearing, float priorBearing)
        {
            crashBearing = bearing < 999f ? SurveyMaths.degrees(bearing) : priorBearing;
            return crashBearing;
        }
        /// <summary>
        /// Drops the crash approach only when forced; an unforced call leaves it held.
        /// </summary>
        public void ClearCrashApproach(bool force)
        {
            if (force)
            {
                crashBearing = NO_BEARING;
            }
        }
        /// <summary>
        /// Drops the crash approach because the readout now follows the given (arc) bearing.
        /// </summary>
        public void ClearCrashApproach(float bearing)
        {
            ClearCrashApproach(true);
        }
        public void SetOrthoTravel(float bearing)
        {
            orthoTravel = bearing;
        }
        /// <summary>
        /// The held crash bearing, else the orthogonal travel bearing, else the default.
        /// </summary>
        public float GetBestBearing(float defaultBearing)
        {
            if (IsValidCrashApproaching)
            {
                return crashBearing;
            }
            if (orthoTravel < 999f)
            {
                return orthoTravel;
            }
            return defaultBearing;
        }
        #endregion
    }
}
