/*
 * Holds process-wide formatting settings that Numbers reads on every call: format patterns indexed
 * by decimal places, rounding place counts per unit, the decimal point character and default
 * display strings. Every field is public, static and writable, so a change made anywhere affects
 * all later formatting.
 */
namespace CommonSettings.Converters
{
    public static class Strings
    {
        /// <summary>
        /// Only '.' and ',' change the XY defaults. Any other separator leaves them as they were.
        /// </summary>
        public static void SetFormatStrings(char DecimalSep)
        {
            if (DecimalSep == '.')
            {
                DefaultStringXY01 = "0.00";
                DefaultStringXY02 = "0.00";
                return;
            }
            if (DecimalSep == ',')
            {
                DefaultStringXY01 = "0,00";
                DefaultStringXY02 = "0,00";
            }
        }

        public static string FormatStringNumber0 = "#";
        public static string FormatStringNumber1 = "#0.0";
        public static string FormatStringNumber2 = "#0.00";
        public static string FormatStringNumber3 = "#0.000";
        public static string FormatStringNumber4 = "#0.0000";
        public static string FormatStringNumber5 = "#0.00000";
        public static string FormatStringNumber6 = "#0.000000";
        public static string FormatStringNumber7 = "#0.0000000";
        public static string FormatStringNumber8 = "#0.00000000";
        /// <summary>
        /// Used for any place count above eight: at least one decimal and at most eight, with
        /// trailing zeros dropped.
        /// </summary>
        public static string FormatStringNumber9 = "#0.0#######";

        public static int RoundingStandardMM = 3;
        public static int RoundingStandardMetre = 3;
        public static int RoundingStandardInch = 3;

        /// <summary>
        /// RemoveTrailingZeros uses this to decide whether zeros sit after a decimal point.
        /// </summary>
        public static char DecimalPointCharacter = '.';

        public static string DefaultStringXY01 = "0.00";
        public static string DefaultStringXY02 = "0.00";
        public static string DefaultStringHeight = "null";
        public static string DefaultStringContour = "null";
    }
}
