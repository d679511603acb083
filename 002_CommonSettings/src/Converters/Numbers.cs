/*
 * Formats doubles as text rounded to a set number of decimal places. Place counts and format
 * patterns come from the shared static fields in Strings. Each overload ends in
 * NumberText(double,int), which uses the current culture, or in NumberText_US, which always uses
 * en-US. The millimetre/inch overload first converts to inches through the unit conversion
 * library, and it can strip trailing zeros after formatting.
 */
namespace CommonSettings.Converters
{
    public static class Numbers
    {
        private const JaltaRa.UnitConversions.unit InchUnit = JaltaRa.UnitConversions.unit.inch;

        public static string NumberText(double data)
        {
            return NumberText(data, Strings.RoundingStandardMetre);
        }

        public static string NumberTextMM(double data)
        {
            return NumberText(data, Strings.RoundingStandardMM);
        }

        public static string NumberText(double metricDataMM, bool convertToInch)
        {
            return NumberText(metricDataMM, convertToInch, false);
        }

        public static string NumberText(double metricDataMM, bool convertToInch, bool removeTrailingZeros)
        {
            string text;
            // Inch text is formatted with en-US, so it always uses '.' as its decimal point
            // whatever the current culture.
            if (convertToInch)
                text = NumberText_US(JaltaRa.UnitConversions.ConvertDistanceToUser(metricDataMM, InchUnit), Strings.RoundingStandardInch);
            else
                text = NumberText(metricDataMM, Strings.RoundingStandardMM);

            // The trailing-zero pass runs after formatting, so with 3 places 2.5 gives "2.500" and
            // then "2.5".
            if (removeTrailingZeros)
                return RemoveTrailingZeros(text, true, Strings.DecimalPointCharacter);
            return text;
        }

        public static string NumberText(double data, int roundPlaces)
        {
            // Math.Round uses midpoint-to-even by default and throws ArgumentOutOfRangeException
            // when roundPlaces is below 0 or above 15.
            double rounded = System.Math.Round(data, roundPlaces);
            return rounded.ToString(GetFormatString(roundPlaces));
        }

        public static string NumberText_US(double data)
        {
            return NumberText_US(data, Strings.RoundingStandardInch);
        }

        public static string NumberText_US(double data, int roundPlaces)
        {
            double rounded = System.Math.Round(data, roundPlaces);
            return rounded.ToString(GetFormatString(roundPlaces), new System.Globalization.CultureInfo("en-US"));
        }

        public static string RemoveTrailingZeros(string buffer)
        {
            return RemoveTrailingZeros(buffer, true, Strings.DecimalPointCharacter);
        }

        public static string RemoveTrailingZeros(string buffer, bool RemoveTrailingZeros, char decimalPointChar)
        {
            if (RemoveTrailingZeros)
            {
                // Zeros are stripped only when the decimal point is present, so "100" stays "100".
                // "2.000" becomes "2." and then "2", and "0.000" becomes "0".
                bool hasDecimalPoint = buffer.IndexOf(decimalPointChar) >= 0;
                while (hasDecimalPoint && buffer.Length > 0 && buffer[buffer.Length - 1] == '0')
                    buffer = buffer.Substring(0, buffer.Length - 1);

                if (buffer.Length > 0 && buffer[buffer.Length - 1] == decimalPointChar)
                    buffer = buffer.Substring(0, buffer.Length - 1);

                // An empty buffer is returned untrimmed.
                if (buffer.Length > 0)
                    return buffer.Trim();
            }
            return buffer;
        }

        private static string GetFormatString(int roundPlaces)
        {
            // Negative counts and counts above 8 all fall to the default pattern.
            switch (roundPlaces)
            {
                // With the shared "#" pattern, a value that rounds to zero formats as an empty
                // string.
                case 0: return Strings.FormatStringNumber0;
                case 1: return Strings.FormatStringNumber1;
                case 2: return Strings.FormatStringNumber2;
                case 3: return Strings.FormatStringNumber3;
                case 4: return Strings.FormatStringNumber4;
                case 5: return Strings.FormatStringNumber5;
                case 6: return Strings.FormatStringNumber6;
                case 7: return Strings.FormatStringNumber7;
                case 8: return Strings.FormatStringNumber8;
                default: return Strings.FormatStringNumber9;
            }
        }
    }
}
