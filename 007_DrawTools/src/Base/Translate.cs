/*
 * Converts database column values to .NET types, and maps DBNull.Value to a default: 0, false,
 * DateTime.MinValue or an empty string. Other values go to the matching Convert method, which
 * throws when a value cannot be converted. TranslateNumberString swaps the decimal mark of a
 * number string to the separator given.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Base
{
    [ComVisible(false)]
    public static class Translate
    {
        public static int TranslateInt(object column)
        {
            if (column == DBNull.Value)
                return 0;
            else
                return Convert.ToInt32(column);
        }

        public static bool TranslateBool(object column)
        {
            if (column == DBNull.Value)
                return false;
            else
                return Convert.ToBoolean(column);
        }

        public static decimal TranslateDecimal(object column)
        {
            if (column == DBNull.Value)
                return 0.0M;
            else
                return Convert.ToDecimal(column);
        }

        public static double TranslateDouble(object column)
        {
            if (column == DBNull.Value)
                return 0.0;
            else
                return Convert.ToDouble(column);
        }

        public static float TranslateFloat(object column)
        {
            // The value is read as double, then narrowed to float.
            if (column == DBNull.Value)
                return 0.0f;
            else
                return (float)Convert.ToDouble(column);
        }

        public static DateTime TranslateDate(object column)
        {
            if (column == DBNull.Value)
                return DateTime.MinValue;
            else
                return Convert.ToDateTime(column);
        }

        public static DateTime CombineDateTime(object columnDate, object columnTime)
        {
            DateTime dt = DateTime.MinValue;
            // The date part and the time of day come from separate columns. With only a time, the
            // date is that of DateTime.MinValue; with neither, the result is DateTime.MinValue.
            if (columnDate != DBNull.Value)
            {
                DateTime _dt = Convert.ToDateTime(columnDate);
                dt = _dt.Date;
            }
            if (columnTime != DBNull.Value)
                dt = dt.Add((Convert.ToDateTime(columnTime)).TimeOfDay);

            return dt;
        }

        public static string TranslateString(object column)
        {
            // A null reference, unlike DBNull, reaches ToString and throws NullReferenceException.
            if (column == DBNull.Value)
                return "";
            else
                return column.ToString();
        }

        //this is a work around since point / comma conversion is messed up in .net and .net
        public static string TranslateNumberString(string data, string decimalSeparator)
        {
            if (!string.IsNullOrEmpty(data))
            {
                data = data.Trim();
                // For example, "1.5" with "," gives "1,5", and "1,5" with "." gives "1.5". Every
                // mark is replaced. A number already using the given separator comes back trimmed
                // but otherwise unchanged, and null or empty data is returned as passed.
                if (data.Contains(",") || data.Contains("."))
                {
                    if (data.Contains(".") && string.Compare(decimalSeparator, ",", true) == 0)
                        return data.Replace('.', ',');
                    if (data.Contains(",") && string.Compare(decimalSeparator, ".", true) == 0)
                        return data.Replace(',', '.');
                }
            }
            return data;
        }
    }
}
