using System;
using System.Globalization;

namespace File_MCD
{
    public static class MC_Convert
    {
        private const string LayerRangeText = "•";
        private const string OldLayerRangeText = "__RANGE__";

        public enum UnitType
        {
            Default = 0,
            Metre = 1,
            Millimetre = 2,
            Inch = 3,
            Feet = 4,
        }

        public static int GetDefaultRel3Colour()
        {
            return (MC_Convert.ConvertRel2Colour(2));
        }

        /// <summary>
        /// Maps colour indices 1 to 15 to 24-bit integer colour values; any other index gives 0,
        /// the same value as index 15.
        /// </summary>
        public static int ConvertRel2Colour(int colour)
        {
            switch (colour)
            {
                case 1: return 8388608;
                case 2: return 32768;
                case 3: return 16711680;
                case 4: return 255;
                case 5: return 10493992;
                case 6: return 16711935;
                case 7: return 12632256;
                case 8: return 8421504;
                case 9: return 16776705;
                case 10: return 32896;
                case 11: return 8421376;
                case 12: return 128;
                case 13: return 10494192;
                case 14: return 65280;
                case 15: return 0;
                default: return 0;
            }
        }

        /// <summary>
        /// Try and parse the Data. Always read in US Format
        /// Always assume a dot "." decimal point
        /// Successfully read in from files as mm
        /// Return data in mm
        /// </summary>
        public static double TryParseDistanceUS(string data, int metre, ref bool success)
        {
            double result = 0.0;
            success = false;
            if (Double.TryParse(data, NumberStyles.Any, new CultureInfo("en-US"), out result))
            {
                success = true;
                // The unit codes match the UnitType values: inches are converted by 25.4 and feet
                // by 12 × 25.4 before dividing by the millimetre constant. Metre and default are
                // returned unchanged.
                if (metre == 2) { return (result / MC_Constants.MCD_MILLIMETRE_CONVERT); }
                else if (metre == 3) { return (((result * 25.4) / MC_Constants.MCD_MILLIMETRE_CONVERT)); }
                else if (metre == 4) { return ((((result * 12) * 25.4) / MC_Constants.MCD_MILLIMETRE_CONVERT)); }
                else {return (result); }
            }
            return 0;
        }


        /// <summary>
        /// Parse the Data. Always read in US Format
        /// Always assume a dot "." decimal point
        /// Converts mm, inch and feet values by the millimetre conversion
        /// </summary>
        public static double ParseDistanceUS(string data, int metre)
        {
            double result = 0.0;
            // Throws on null or non-numeric text; callers rely on the exception to reject bad
            // input.
            result = Double.Parse(data, new CultureInfo("en-US"));
            if (metre == 2) { return (result / MC_Constants.MCD_MILLIMETRE_CONVERT); }
            else if (metre == 3) { return (((result * 25.4) / MC_Constants.MCD_MILLIMETRE_CONVERT)); }
            else if (metre == 4) { return ((((result * 12) * 25.4) / MC_Constants.MCD_MILLIMETRE_CONVERT)); }
            else { return (result); }
		}

        public static float ParseDistanceUSToFloat(string data, int metre)
        {
            return (float)ParseDistanceUS(data, metre);
        }

        public static double ParsePaperDistanceUS(string data, int metre)
        {
            double result = 0.0;
            result = Double.Parse(data, new CultureInfo("en-US"));
            // Paper distances go to millimetres: inch and foot codes are both multiplied by 25.4
            // only, so feet are treated like inches here. Other codes are returned unchanged.
            if (metre == 3 || metre == 4 ) { return (result * 25.4); } // metre 0 = mm, metre 3 Inch, Feet 4
            return result;
        }

        public static float ParsePaperDistanceToFloat(string data, int metre)
        {
            return (float)ParsePaperDistanceUS(data, metre);
        }

        public static bool ParseTrueFalse(string data)
        {
            if (!String.IsNullOrEmpty(data))
            {
                string result = data.Trim();
                if ((!(String.IsNullOrEmpty(result))) && result.ToLower() == "true") { return true; }
               
            }
            return false;
           
        }

        /// <summary>
        /// Writes sample results to the console for manual checks of the range-name and
        /// fixed-string helpers.
        /// </summary>
        public static void TestHarness()
        {
            System.Console.WriteLine(IsLayerRangeName("rubbish"));
            System.Console.WriteLine(IsLayerRangeName(null));
            System.Console.WriteLine(IsLayerRangeName("•"));

            System.Console.WriteLine(ShortLayerRangeName("•rubbish"));
            System.Console.WriteLine(ShortLayerRangeName("•rubbish rubbish rubbish rubbish"));
            System.Console.WriteLine(ShortLayerRangeName(null));
            System.Console.WriteLine(ShortLayerRangeName("•PLAN"));
            System.Console.WriteLine(ShortLayerRangeName("••PLAN"));
            System.Console.WriteLine(FullLayerRangeName("rubbish rubbish rubbish rubbish"));
            System.Console.WriteLine(FullLayerRangeName(null));
            System.Console.WriteLine(FullLayerRangeName("PLAN"));
            System.Console.WriteLine(FullLayerRangeName("•PLAN"));

            TestHarnessStrings("AAA");
            TestHarnessStrings("•PLAN");
        }

        public static void TestHarnessStrings(string input, int len = 10)
        {
            string output = MCDtools.ByteToString(MCDtools.StringToByte(len, input));
            if (output.Equals(input, System.StringComparison.InvariantCultureIgnoreCase))
            {
                System.Console.WriteLine("String Test > " + input + " <OK>");
            }
            else
            {
                System.Console.WriteLine("String Test > " + input + " <FAIL> " + output);
            }
        }

        /// <summary>
        /// Recognises the reserved layer-name prefixes; the release flag has no effect.
        /// </summary>
        public static bool IsLayerSystemName(string v, bool IsLatestRelease = true)
        {
            if (string.IsNullOrEmpty(v)) return false;
            if ((v.StartsWith("_MMIN_") || (v.StartsWith("_MMAJ_")) || (v.StartsWith("_MTRI_")) || (v.StartsWith("__PL__")) || (v.StartsWith("__JH__"))))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the layer name is a Range name.
        /// </summary>
        /// <param name="v">The layer name</param>
        public static bool IsLayerRangeName(string v, bool IsLatestRelease = true)
        {
            if (string.IsNullOrEmpty(v)) return false;
            if (!IsLatestRelease) { return (v.StartsWith(OldLayerRangeText)); }
            return (v.StartsWith(LayerRangeText));
        }

        /// <summary>
        /// Removes (strips) the Range name markup from the string. The string is assumed to contain a string / layer name. 
        /// </summary>
        /// <param name="v">List/layer name.</param>
        public static string ShortLayerRangeName(string v)
        {
            // Assumes the marker is present and removes its length without checking it. A string
            // shorter than the marker throws.
            if (string.IsNullOrEmpty(v)) { return null; }
            return (TruncateLayerRangeName(v.Substring(LayerRangeText.Length)));
        }

        /// <summary>
        /// Adds the Range name markup to the string. The string is assumed to contain a string / layer name.
        /// </summary>
        /// <param name="v">List/layer name.</param>
        public static string FullLayerRangeName(string v)
        {
            if (string.IsNullOrEmpty(v)) { return LayerRangeText; }
            v = TruncateLayerRangeName(v);
            return (LayerRangeText + v);
        }

        /// <summary>
        /// Truncate the Range layer name to the point selection name length. Assuming the range marker has already been stripped.
        /// </summary>
        /// <param name="v">The layer name to be truncated. No range marker.</param>
        public static string TruncateLayerRangeName(string v)
        {
            if (v.Length > MC_Constants.PointSelectionNameLength)
            {
                // The marker is one character, so the start offset is 0 and this keeps the first
                // PointSelectionNameLength characters.
                return (v.Substring(LayerRangeText.Length - 1, MC_Constants.PointSelectionNameLength));
            }
            return v;
        }

        /// <summary>
        /// Upgrades a v2 range name by stripping the range marker and adding the new v3 range marker.
        /// </summary>
        public static string UpgradeV2LayerRangeName(string v)
        {
            // Throws if v is shorter than the old marker; the prefix itself is not checked.
            return FullLayerRangeName(v.Substring(OldLayerRangeText.Length));
        }



    }

}
