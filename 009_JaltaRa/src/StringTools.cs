using System;
using System.Text;
using System.Collections;

namespace JaltaRa
{
    /// <summary>
    /// An assortment of handy static methods for string handling.
    /// </summary>
    public class StringTools
    {
        /// <summary>
        /// Get a valid length (using , or .)
        /// NB. The imperial flag gets set with true or false depending on whether or not the string
        /// contains the word "in".
        /// </summary>
        public static double GetValidLengthFromFileName(string fileName, ref bool imperial)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return 0;
            }
            // This is set before any parsing and matches "in" anywhere in the name, not just after
            // the number; on a null or empty name it is left untouched.
            imperial = fileName.Contains("in");
            StringBuilder stb = new StringBuilder();
            // Digits, '.' and ',' are collected, and letters or punctuation before the first digit
            // are skipped. For example, "pipe_12.5in" yields "12.5": the '_' is passed over, then
            // the 'i' ends the scan.
            foreach (char ch in fileName)
            {
                if (char.IsDigit(ch))
                {
                    stb.Append(ch);
                    continue;
                }
                if (ch == '.' || ch == ',')
                {
                    stb.Append(ch);
                    continue;
                }
                // Exit if we already got some digits and have a letter or punctuation mark,
                // (like the i from "in", or the k from "km")
                if (stb.Length > 0 && (char.IsLetter(ch) || char.IsPunctuation(ch)))
                {
                    break;
                }
            }
            // The collected text is parsed with the current culture, so which of '.' or ',' is the
            // decimal separator depends on the machine; anything unparsable gives 0.
            return ToDouble(stb.ToString());
        }
        
        /// <summary>
        /// String compares in a null resistant way.
        /// </summary>
        public static int StringCompare(string x, string y)
        {
            // Null and empty count as equal and sort before any non-empty string.
            if (string.IsNullOrEmpty(x))
            {
                if (string.IsNullOrEmpty(y))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            if (string.IsNullOrEmpty(y))
            {
                return 1;
            }
            // This is a culture-sensitive comparison, not an ordinal one.
            return x.CompareTo(y);
        }

        /// <summary>
        /// Create a command string made up of: "<" + originalcommand + "><" + arg1..."
        /// An odd number of strings is padded with a trailing "null" element.
        /// The input is an array of strings, which is the output of CommandStringSplitter.
        /// </summary>
        public static string GetCommandStringFromArray(string[] strArray)
        {
            if (strArray == null || strArray.Length == 0)
            {
                return "";
            }
            int nstrings = strArray.Length;
            // Odd counts are rounded up to even, so the loop below reads one index past the array;
            // that slot gets "null".
            if (nstrings / 2 * 2 != nstrings)
            {
                nstrings++;
            }
            const char beginchar = '<';
            const char endchar = '>';
            StringBuilder stb = new StringBuilder();
            for (int i = 0; i < nstrings; i++)
            {
                // Null or empty elements are written as "null", so {"a", "", "c"} becomes
                // "<a><null><c><null>".
                string value = "null";
                if (strArray.Length > i)
                {
                    if (!string.IsNullOrEmpty(strArray[i]))
                    {
                        value = strArray[i];
                    }
                }
                stb.Append(beginchar + value + endchar);
            }
            return stb.ToString();
        }

        /// <summary>
        /// Take a string where elements are beginning with < and ending with >, Return as
        /// an array of strings.  i.e. opposite of GetCommandStringFromArray, above.
        /// </summary>
        public static string[] GetCommandStringArray(string strData)
        {
            // The result is always 128 slots, and the last slot holds the count as text, so at
            // most 127 commands fit.
            const int maxCommands = 128;
            string[] commands = new string[maxCommands];
            string[] strArray = strData.Split('>', '<');
            int i = 0;
            foreach (string si in strArray)
            {
                // Splitting on both brackets leaves empty pieces between "><", and these are
                // skipped without being counted.
                if (si.Length > 0)
                {
                    if (i < maxCommands - 1)
                    {
                        // A "null" piece leaves its slot null but is still counted, so positions
                        // stay aligned with GetCommandStringFromArray.
                        if (si.Trim() != "null")
                        {
                            commands[i] = si;
                        }
                    }
                    else
                    {
                        // On overflow the first two slots are overwritten with an error marker and
                        // the original text; the count is still stored.
                        commands[0] = "ERROR";
                        commands[1] = "Command Error: " + strData;
                        break;
                    }
                    i++;
                }
            }
            commands[maxCommands - 1] = i.ToString();  // Store the number of strings in last element
            return commands;
        }
        
        /// <summary>
        /// Strings the contains; i.e. does the source contain the (string) pattern being looked for.
        /// </summary>
        public static bool StringContains(string text, string tofind)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(tofind) || tofind.Length == 0)
            {
                return false;
            }
            if (tofind.Length == 1)
            {
                return StringContains(text, tofind[0]);
            }
            return text.IndexOf(tofind, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Strings the contains; i.e. does the source contain the (char) being looked for..
        /// </summary>
        public static bool StringContains(string text, char tofind)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char ch in text)
            {
                if (ch == tofind)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Increments the string, 5 figures, incrementing rightmost digit.
        /// </summary>
        public static string IncrementString(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                StringBuilder stb = new StringBuilder();
                // Only the run of trailing digits is taken, read from the right until the first
                // non-digit.
                for (int i = text.Length - 1; i > -1; i--)
                {
                    if (!char.IsDigit(text[i]))
                    {
                        break;
                    }
                    stb.Insert(0, text[i]);
                }
                if (stb.Length > 0)
                {
                    int trailingNumber = 0;
                    if (TryParse(stb.ToString(), out trailingNumber))
                    {
                        trailingNumber++;
                        int ndigits = stb.Length;
                        stb.Remove(0, stb.Length);
                        stb.Append(trailingNumber.ToString());
                        // The prefix is the original text minus the new number's length, so
                        // leading zeros absorb a carry. For example, "ST0099" gives "100" with 3
                        // prefix characters "ST0", so the result is "ST0100".
                        int nprefix = Math.Max(text.Length - stb.Length, text.Length - ndigits);
                        if (nprefix > 0)
                        {
                            for (int i = nprefix - 1; i >= 0; i--)
                            {
                                stb.Insert(0, text[i]);
                            }
                        }
                        return stb.ToString();
                    }
                }
            }
            // Text with no trailing digits, or digits too large for an int, falls back to this
            // default.
            return "00100";
        }

        /// <summary>
        /// Converts the data to a UInt32 value.
        /// The result of the parse is always unsigned.
        /// </summary>
        public static uint ToUInt32(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return 0;
            }
            uint res = 0;
            // Negative, fractional or otherwise invalid input leaves res at 0.
            uint.TryParse(data.Trim(), out res);
            return res;
        }

        /// <summary>
        /// Like a normal Int32.TryParse, this is fault tolerant.
        /// </summary>
        public static bool TryParse(string text, out int res)
        {
            // res is 0 whenever false is returned, because every parse exception is swallowed.
            res = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            try
            {
                res = int.Parse(text.Trim());
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Double checked conversion returns 0 on fail
        /// </summary>
        public static double ToDouble(string text)
        {
            double res = 0;
            if (TryParse(text, out res))
            {
                return res;
            }
            return 0;
        }
   
        /// <summary>
        /// Double checked conversion returns 0 on fail
        /// </summary>
        public static int ToInt(string text)
        {
            int res = 0;
            if (TryParse(text, out res))
            {
                return res;
            }
            return 0;
        }

        /// <summary>
        /// Like a normal Double.TryParse, this is fault tolerant.
        /// </summary>
        public static bool TryParse(string text, out double res)
        {
            res = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            try
            {
                // Parsing uses the current culture.
                res = double.Parse(text.Trim());
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes a text string and splits it up into an arraylist where delimiter is the character specified.
        /// </summary>
        public static ArrayList StringToArrayList(string text, char splitter)
        {
            ArrayList words = new ArrayList();
            if (string.IsNullOrEmpty(text))
            {
                return words;
            }
            bool containsSplitter = false;
            foreach (char ch in text)
            {
                if (ch == splitter)
                {
                    containsSplitter = true;
                }
            }
            // Without the splitter, the whole text is returned as one element, untrimmed even if
            // it is only whitespace.
            if (!containsSplitter)
            {
                words.Add(text);
            }
            else
            {
                string[] texts = text.Split(splitter);
                foreach (string str in texts)
                {
                    // Blank pieces are dropped, while kept pieces keep their surrounding
                    // whitespace.
                    if (str.Trim().Length > 0)
                    {
                        words.Add(str);
                    }
                }
            }
            return words;
        }

        /// <summary>
        /// Takes a text string and splits it up into strings where delimiters are the characters specified.
        /// NB. Assumes that a comma follows " (quote mark)
        /// </summary>
        public static string[] StringToCleanStringArray(string text)
        {
            char[] delimiters = { '\r', '\n', '\t', ',' };
            return StringToCleanStringArray(text, delimiters);
        }
        public static string[] StringToCleanStringArray(string text, char[] delimiters)
        {
            // Fields must be rejoined before splitting so that a quoted field containing a
            // delimiter survives as one element.
            string cleantext = CleanCommasInText(text, delimiters);
            string[] sa = cleantext.Split(',');
            int i = 0;
            foreach (string s in sa)
            {
                if (s.Trim().Length > 0)
                {
                    i++;
                }
            }
            if (i > 0)
            {
                string[] words = new string[i];
                i = 0;
                foreach (string s in sa)
                {
                    string str = s.Trim();
                    if (str.Length > 0)
                    {
                        // Quote marks become spaces and are then trimmed off, so only inner quotes
                        // leave a space behind.
                        if (str.Contains("\""))
                        {
                            str = str.Replace('\"', ' ');
                        }
                        words[i++] = str.Trim();
                    }
                }
                return words;
            }
            // When nothing is left, this returns a single empty string rather than an empty array.
            string[] empty = { "" };
            return empty;
        }

        /// <summary>
        /// String to integer array using delimiters.
        /// </summary>
        public static int[] StringToIntArray(string text, char[] delimiters)
        {
            string[] sa = text.Split(delimiters);
            int i = 0;
            foreach (string s in sa)
            {
                if (s.Trim().Length > 0)
                {
                    i++;
                }
            }
            if (i > 0)
            {
                int[] words = new int[i];
                i = 0;
                foreach (string s in sa)
                {
                    string str = s.Trim();
                    if (str.Length > 0)
                    {
                        int parsed = 0;
                        // Pieces that do not parse as int become 0 rather than being dropped, so
                        // positions are kept.
                        if (int.TryParse(str.Trim(), out parsed))
                        {
                            words[i++] = parsed;
                        }
                        else
                        {
                            words[i++] = 0;
                        }
                    }
                }
                return words;
            }
            // Input that is empty or all delimiters gives a one-element array holding 0.
            return new int[1];
        }

        /// <summary>
        /// Converts an array of characters to a text string.
        /// </summary>
        public static string CharArrayToString(char[] chars)
        {
            StringBuilder stb = new StringBuilder();
            if (chars != null && chars.Length > 0)
            {
                foreach (char ch in chars)
                {
                    stb.Append(ch);
                }
                return stb.ToString();
            }
            return "";
        }

        /// <summary>
        /// Cleans false commas as a result of quotes, in Csv readers
        /// </summary>
        public static string CleanCommasInText(string text, char[] delimiters)
        {
            StringBuilder stb = new StringBuilder();
            // Every delimiter is rewritten as ',' in the output, and the result always ends with a
            // separator.
            string[] sa = text.Split(delimiters);
            int containsquotelast = 0;
            foreach (string s in sa)
            {
                string str = s.Trim();
                if (str.Length > 0)
                {
                    // Count quotes
                    int nquotes = 0;
                    for (int i = 0; i < str.Length; i++)
                    {
                        if (str[i] == '\"')
                        {
                            nquotes++;
                        }
                    }
                    stb.Append(str);
                    // The field after a single-quote field closes the pair: it gets a plain comma
                    // and the state resets. For example, "\"Smith, John\"" splits into "\"Smith"
                    // and "John\"", which are rejoined as "\"Smith. John\",".
                    if (containsquotelast == 1)
                    {
                        stb.Append(',');
                        containsquotelast = 0;
                    }
                    else
                    {
                        // A field with exactly one quote opened a quoted value that a delimiter
                        // cut in two, so ". " replaces the delimiter and keeps the halves
                        // together.
                        if (nquotes == 1)
                        {
                            stb.Append(". ");
                        }
                        else
                        {
                            stb.Append(',');
                        }
                        // Only a count of exactly 1 triggers the joining branch on the next field;
                        // 0, 2 or more quotes do not.
                        containsquotelast = nquotes;
                    }
                }
            }
            return stb.ToString();
        }

        /// <summary>
        /// Takes an arraylist and turns it in to an array of strings.
        /// </summary>
        public static string[] ArrayToStringArray(ArrayList properties)
        {
            int i = 0;
            string[] words = new string[properties.Count];
            // A non-string element throws InvalidCastException here, and a null list throws before
            // the loop.
            foreach (string link in properties)
            {
                words[i] = link;
                i++;
            }
            return words;
        }
    }
}
