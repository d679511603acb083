using System;

namespace JaltaRa
{
    public static class UnitConversions
    {
        /// These unit controlled variables are in meters only
        public static double CONVERT_FROM_MILLIMETER = 1000.00;
        public static double CONVERT_FROM_CENTIMETER = 100.00;
        public static double CONVERT_FROM_KILOMETER = 0.001;
        public static double CONVERT_FROM_METRIC_TO_FEET = 0.30480;
        public static double CONVERT_FROM_METRIC_TO_LINKS = 0.201168;

        // unitType and unit types need same strings
        public enum unit
        {
            unknown,
            metre,
            centimetre,
            millimetre,
            foot,
            surveyfoot,
            inch,
            // plot graphics (paper) units: ConvertFromTo hands them back unconverted
            photo,
            // names other versions of the callers use for the same units
            feet = foot,
            US_survey_feet = surveyfoot,
            mm = millimetre,
            meter = metre,
            metric = metre
        }

        /// <summary>
        /// point elevation unit type
        /// mile
        /// foot
        /// USSurveyFoot
        /// kilometer
        /// inch
        /// meter
        /// metre
        /// squareMeter
        /// centimeter
        /// millimeter
        /// millimetre
        /// acre
        /// squareFoot
        /// squareInch
        /// </summary>
        public static double ConvertDistanceFromUser(double dbl, string unitType, unit conversionTo)
        {
            if (unitType == "meter" || unitType == "metre")
            {
                // no conversion needed
                return dbl;
            }
            // From here on, all converting to meter
            else if (unitType == "USSurveyFoot")
            {
                // US survey foot is defined as 1200/3937 metre, so 1 survey foot gives 12 / 39.37
                // = 0.3048006 m.
                return dbl * 12.0 / 39.37;  
            }
            else if (unitType == "foot") // international foot
            {
                return dbl * 12.0 * 25.4 / UnitConversions.CONVERT_FROM_MILLIMETER;
            }
            else if (unitType == "inch")
            {
                // Inches become metres only when the target is metre, foot or survey foot; for any
                // other target they become millimetres, so 10 inches gives 0.254 or 254.
                if(conversionTo == unit.metre || conversionTo == unit.foot || conversionTo == unit.surveyfoot)
                    return dbl * 25.4 / UnitConversions.CONVERT_FROM_MILLIMETER;
                else
                    return dbl * 25.4;
            }
            // all others need to undergo conversion
            else if (unitType == "mile")
            {
                return dbl * 1609.344;
            }
            else if (unitType == "millimeter" || unitType == "millimetre")
            {
                // No conversion if converting back to millimeters otherwise is same distance
                if (conversionTo == unit.metre || conversionTo == unit.foot || conversionTo == unit.surveyfoot)
                    return dbl / UnitConversions.CONVERT_FROM_MILLIMETER;
                else
                    return dbl;
            }
            else if (unitType == "centimeter")
            {
                return dbl / CONVERT_FROM_CENTIMETER;
            }
            else if (unitType == "kilometer")
            {
                return dbl / UnitConversions.CONVERT_FROM_KILOMETER;
            }
            else if (unitType == "acre")
            {
                // Acres are returned in square metres: 1 acre gives 4046.856422 m².
                return dbl * 4046.856422;
            }
            // assume metric area unit is defined in meters
            else if (unitType == "squareMeter")
            {
                return dbl;
            }
            // assume over defining area units to be based in meters
            else if (unitType == "squareFoot")
            {
                // Square feet and square inches pass through unchanged, with no scaling to square
                // metres.
                return dbl;
            }
            else if (unitType == "squareInch")
            {
                return dbl;
            }
            // Any string not listed above throws, including a null string and case variants such
            // as "Meter".
            throw new Exception("JaltaRa: Unknown Distance/Area/Volume Unit: " + unitType);
        }

        /// <summary>
        /// Converts inches to millimeters if fromInch is true
        /// </summary>
        public static double ConvertToMM(double dbl, bool fromInch)
        {
            if (fromInch) return ConvertFromTo(dbl, unit.inch, unit.millimetre);
            return dbl;
        }
        // this assume international foot based measurements
        public static double ConvertFromTo(double dbl, unit conversionFrom, unit conversionTo)
        {
            // Same-unit requests return the value unchanged; any pair not listed in the switch,
            // including unknown, also falls through and returns the input unchanged.
            if (conversionFrom == conversionTo) return dbl;
            switch (conversionFrom)
            {
                case unit.metre:
                    switch (conversionTo)
                    {
                        case unit.millimetre:
                            return dbl * 1000.0;
                        case unit.foot:
                            return dbl * 1000.0 / 25.4 / 12.0;
                        case unit.surveyfoot:
                            return dbl * 39.37 / 12.0;
                        case unit.inch:
                            return dbl * 1000.0 / 25.4;
                    }
                    break;
                case unit.millimetre:
                    switch (conversionTo)
                    {
                        case unit.metre:
                            return dbl / 1000.0;
                        case unit.foot:
                            return dbl / 25.4 / 12.0;
                        case unit.surveyfoot:
                            return dbl * 0.03937 / 12.0;
                        case unit.inch:
                            return dbl / 25.4;
                    }
                    break;
                case unit.foot: // international foot
                    switch (conversionTo)
                    {
                        case unit.metre:
                            return dbl * 12.0 * 0.0254;
                        case unit.millimetre:
                            return dbl * 12.0 * 25.4;
                        case unit.surveyfoot:
                            // An international foot is 0.99999803 survey feet, so 1000 ft gives
                            // 999.998 survey feet.
                            return dbl * 0.99999803149994; 
                        case unit.inch:
                            return dbl * 12.0;
                    }
                    break;
                case unit.inch:
                    switch (conversionTo)
                    {
                        case unit.metre:
                            return dbl * 0.0254;
                        case unit.millimetre:
                            return dbl * 25.4;
                        case unit.foot:
                            return dbl / 12.0;
                        case unit.surveyfoot:
                            // Inches are first turned into feet by dividing by 12, so 1 inch
                            // gives about a twelfth of a survey foot.
                            return dbl / 12.0 * 0.99999803149994; 
                    }
                    break;
                case unit.surveyfoot:
                    switch (conversionTo)
                    {
                        case unit.metre:
                            return dbl * 12.0 / 39.37;
                        case unit.millimetre:
                            return dbl * 12.0 / 39.37 * 1000.0;
                        case unit.foot: // international foot
                            return dbl * 1.0000019685039;
                        case unit.inch:
                            // Survey feet are scaled by 1.000002 and then multiplied by 12, giving
                            // inches.
                            return dbl * 1.0000019685039 * 12.0;
                    }
                    break;
            }
            return dbl;
        }
        // this assume international foot based measurements, converting from meters,
        // which is the most likely referenceunits you would have form the drawing database
        public static double ConvertDistanceToUser(double dbl, unit conversionTo)
        {
            switch (conversionTo)
            {
                // Metres and millimetres are both returned unscaled, so the value is assumed to
                // already be in the target's own unit.
                case unit.metre:
                case unit.millimetre:
                    return dbl;
                case unit.surveyfoot:
                    return dbl* 39.37 / 12.0;
                case unit.foot: // international foot
                    return dbl * UnitConversions.CONVERT_FROM_MILLIMETER / 25.4 / 12.0;
                case unit.inch:
                    // The input is treated as millimetres here: 254 gives 10 inches.
                    return dbl / 25.40;
            }
            return dbl;
        }
        // this assume international foot based measurements, converting from user defined measurements,
        // which is the most likely ReferenceUnits you would have from the drawing database
        public static double ConvertDistanceFromUser(double dbl, unit conversionFrom)
        {
            switch (conversionFrom)
            {
                case unit.metre:
                case unit.millimetre:
                    return dbl;
                case unit.surveyfoot:                 
                    return dbl * 12.0 / 39.37;
                case unit.foot: // international foot
                    return dbl * 12.0 * 25.4 / UnitConversions.CONVERT_FROM_MILLIMETER;
                case unit.inch:
                    // The result is millimetres: 1 inch gives 25.4.
                    return dbl * 25.40;
            }
            return dbl;
        }
        public static string MetresToLinks(double metres)
        {
            // One link is 0.201168 m, so 10 m gives 49.71 links and formats as "49,71".
            double result = metres / CONVERT_FROM_METRIC_TO_LINKS;
            double intPart = Math.Truncate(result);
            // Hundredths are truncated, not rounded; Abs keeps a minus sign only on the whole
            // part, but a value between -1 and 0 loses its sign.
            long intfraction = (long)((result - intPart) * 100.0);
            intfraction = Math.Abs(intfraction);
            return String.Format("{0},{1:00}", intPart, intfraction);
        }

        public static string MetresToFeetInches(double metres)
        {
            bool negative = false;
            if (metres < 0)
                negative = true;
            metres = Math.Abs(metres);
            double result = (metres) / CONVERT_FROM_METRIC_TO_FEET;  // feet
            int ifeet = 0;
            // IntDec splits feet into whole feet and a fraction; the fraction times 12 gives
            // inches, so 1 m gives 3 feet and 3.37 inches.
            decimal fracfeet = IntDec(result, ref ifeet);
            int feet = ifeet;
            result = Decimal.ToDouble(fracfeet) * 12.0; // inches
            decimal fracinches = IntDec(result, ref ifeet);
            int inch = ifeet;
            string strfraction = "";

            result = Decimal.ToDouble(fracinches);
            // Inches snap to the nearest eighth and the fraction is written as bare digits, so
            // "14" means one quarter; the boundaries overlap, so the earlier branch wins at each
            // boundary.
            if (0 <= result && result <= 0.0625)
            {
                // nada
            }
            else if (0.0625 <= result && result <= 0.1875)
            {
                strfraction = "18";
            }
            else if (0.1875 <= result && result <= 0.3125)
            {
                strfraction = "14";
            }
            else if (0.3125 <= result && result <= 0.4375)
            {
                strfraction = "38";
            }
            else if (0.4375 <= result && result <= 0.5625)
            {
                strfraction = "12";
            }
            else if (0.5625 <= result && result <= 0.6875)
            {
                strfraction = "58";
            }
            else if (0.6875 <= result && result <= 0.8125)
            {
                strfraction = "34";
            }
            else if (0.8125 <= result && result <= 0.9375)
            {
                strfraction = "78";
            }
            else if (0.9375 <= result && result <= 1.0)
            {
                // Near a whole inch the count goes up by one; this can give 12 inches without
                // carrying into the feet.
                inch += 1;
            }

            string strResult = feet.ToString() + "'" + inch.ToString() + strfraction;
            if (!negative)
                return strResult;
            else
                return "-" + strResult;
        }

        /// <summary>
        /// Splits a number into its integer part, returned by reference, and a fractional part;
        /// decimal is used so the remainder keeps exact digits, and values beyond the int range
        /// overflow.
        /// </summary>
        static private decimal IntDec(double number, ref int iPart)
        {
            decimal iPartDec = (decimal)number;
            iPart = (int)iPartDec;
            decimal fracPart = (iPartDec % (1.0M));
            return fracPart;
        }
        // other conversions are isolated in main class with the other wrappers for clarity
    }
}
