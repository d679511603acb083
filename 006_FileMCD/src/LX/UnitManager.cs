using System;

namespace File_MCD.LX
{
    /// <summary>
    /// The units of imported data, by the LandXML unit names (linear "meter", "foot",
    /// "USSurveyFoot" ...; angular "decimaldegrees", "decimalddmmss", "grads", "radians"), as
    /// CurrentSettings.ConvertDistanceFromUser and ConvertAngularFromUser take them.
    /// </summary>
    public class UnitManager
    {
        public string unitsLinear;
        public string unitsHeight;
        public string unitsAngular;
        public string unitsArea;
        public bool ValidUnits;

        public UnitManager()
        {
        }

        /// <summary>
        /// Fills a missing height unit from the linear unit, and marks the units valid when the
        /// linear and angular units are known.
        /// </summary>
        public void SetValid()
        {
            if (string.IsNullOrEmpty(unitsHeight))
            {
                unitsHeight = unitsLinear;
            }
            ValidUnits = !string.IsNullOrEmpty(unitsLinear) && !string.IsNullOrEmpty(unitsAngular);
        }
    }
}
