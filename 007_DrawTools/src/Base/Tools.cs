/*
 * Static helpers that read or rewrite one field in a small XML string, compare floats with a fixed
 * tolerance and recognise strings that mean true. Another group of C-style string routines mirrors
 * strlen, strcpy, strstr, strtok, atof, atoi and part of sprintf. These pass results through ref
 * parameters as the C calls do, and read and write numbers in the invariant culture, so a point is
 * always the decimal separator. The rest are small dialogs and formatting helpers for status text
 * and image resolution keys.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using System.Globalization;
using System.Text;

namespace Base
{
    [ComVisible(false)]
    public class Tools
    {
        ///////////////////////////////////////////
        /// Parse XML string for the database field and data
        /// Returns data = field of valid = no field specified
        public static string ReadXMLString(string XML, string field)
        {
            // Empty or null XML returns null before parsing, and so does a parse error, which is
            // caught below.
            if (string.IsNullOrEmpty(XML))
                return null;
            try
            {
                string data = "";
                using (XmlReader reader = XmlReader.Create(new StringReader(XML)))
                {
                    string key = "";
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // key is the name of the last element opened and is not cleared at
                                // end elements, so each text node is matched against the nearest
                                // start tag before it.
                                key = reader.Name;
                                break;

                            case XmlNodeType.Text:
                                // Matching ignores case, and a later match overwrites an earlier
                                // one, so the last matching text wins.
                                if (string.Compare(key, field, true) == 0)
                                    data = reader.Value;
                                break;

                            case XmlNodeType.XmlDeclaration:
                            case XmlNodeType.ProcessingInstruction:
                                break;

                            case XmlNodeType.Comment:
                                break;

                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
                // With no field, the whole string is still parsed first, so "valid" means it read
                // without error.
                if (string.IsNullOrEmpty(field))
                    return "valid";
                // A missing field and an empty one both give the text "null", not a null
                // reference.
                if (string.IsNullOrEmpty(data))
                    return "null";
                return data;
            }
            catch 
            {
            }
            return null;
        }

        public static string UpdateXMLString(string XML, string field, string data)
        {
            if (string.IsNullOrEmpty(XML))
                return null;
            // Stays empty when parsing fails, so an error returns an empty string while empty
            // input returns null.
            string text = "";
            try
            {
                using (StringReader stringReader = new StringReader(XML))
                {
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        using (XmlReader reader = XmlReader.Create(stringReader))
                        {
                            using (XmlWriter writer = XmlWriter.Create(stringWriter, new XmlWriterSettings()))
                            {
                                string key = "";
                                while (reader.Read())
                                {
                                    // Node types without a case, such as comments, CDATA and
                                    // insignificant whitespace, are left out of the copy.
                                    switch (reader.NodeType)
                                    {
                                        // Elements are copied with their attributes. An empty
                                        // element is closed at once, since the reader reports no
                                        // EndElement for it.
                                        case XmlNodeType.Element:
                                            writer.WriteStartElement(reader.Prefix, reader.Name, reader.NamespaceURI);
                                            writer.WriteAttributes(reader, true);
                                            key = reader.Name;

                                            if (reader.IsEmptyElement)
                                                writer.WriteEndElement();
                                            break;

                                        case XmlNodeType.Text:
                                            // Only existing text is replaced, so a matching
                                            // element that has no text gets none.
                                            if (string.Compare(key, field, true) == 0)
                                                writer.WriteString(data);
                                            else
                                                writer.WriteString(reader.Value);
                                            break;

                                        case XmlNodeType.EndElement:
                                            // WriteFullEndElement keeps separate open and close
                                            // tags even where the writer could shorten them.
                                            writer.WriteFullEndElement();
                                            break;

                                        case XmlNodeType.XmlDeclaration:
                                        case XmlNodeType.ProcessingInstruction:
                                            writer.WriteProcessingInstruction(reader.Name, reader.Value);
                                            break;

                                        case XmlNodeType.SignificantWhitespace:
                                            writer.WriteWhitespace(reader.Value);
                                            break;
                                    }
                                }
                            }
                        }
                        // Read after the XmlWriter's using block has ended, so the writer has
                        // already been flushed into stringWriter.
                        text = stringWriter.ToString();
                    }
                }
            }
            catch 
            {
            }
            return text;
        }

        //////////////////////////
        public static bool IsZero(float data)
        {
            // An open interval: 0.00005 itself does not count as zero.
            return (data > -0.00005 && data < 0.00005);
        }

        public static bool IsEqual(float data, float data2)
        {
            // For example, 1.00001 and 1.00005 differ by 0.00004 and count as equal.
            return (Math.Abs(data - data2) < 0.00005);
        }

        //////////////////////////
		//this is odd, but codify uses this instead of toarray for .net 2.0
        public static string[] ArrayToStringArray(ArrayList properties)
        {
            int cntr = 0;
            string[] tmpary = new string[properties.Count];
            // Each item is cast to string, so a non-string item throws InvalidCastException. Null
            // items are copied as null.
            foreach (string item in properties)
            {
                tmpary[cntr] = item;
                cntr++;
            }
            return tmpary;
        }

        ////////////////////////
        public static bool IsTrue(string[] text)
        {
            if (text == null || text.Length == 0)
                return false;
            return IsTrue(text[0]);
        }

        public static bool IsTrue(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            // The text is trimmed and lower-cased before comparing, so " Yes " and "Y" are true.
            // Anything else, "on" included, is false.
            string txt = text.Trim().ToLower();
            if (txt == "true" || txt == "yes" || txt == "y" || txt == "1")
                return true;
            return false;
        }

        //////////////////////////
        //may not need due to arrays
        public static int StrLen(string input)
        {
            if (!string.IsNullOrEmpty(input))
                return input.Length;
            return 0;
        }

        public static int StrLen(char[] input)
        {
            if (input != null)
            {
                // Counts up to the first zero, as C strlen does. Without a zero, the full array
                // length is returned.
                for (int i = 0; i < input.Length; i++)
                    if (input[i] == 0)
                        return i;
                return input.Length;
            }
            return 0;
        }

        public static int StrLen(byte[] input)
        {
            if (input != null)
            {
                for (int i = 0; i < input.Length; i++)
                    if (input[i] == 0)
                        return i;
                return input.Length;
            }
            return 0;
        }

        //////////////////////////
        //may not need due to arrays
        public static void MemSet(ref string output, int size, int data)
        {
            // The size and fill value are not used; the string is only emptied.
            output = "";
        }

        public static void MemSet(ref char[] output, int size, int data)
        {
            // size must not exceed the array length, or IndexOutOfRangeException is thrown.
            for (int i = 0; i < size; i++)
                output[i] = (char)data;
        }

        public static void MemSet(ref byte[] output, int size, int data)
        {
            for (int i = 0; i < size; i++)
                output[i] = (byte)data;
        }

        //////////////////////////
        // C style string helpers for the instrument and text code

        /// <summary>
        /// A coordinate at or past this (as a magnitude) marks "no value".
        /// </summary>
        public const double DOUBLE_HIGH_VALUE = 999999999.0;

        public static bool InRange(double x)
        {
            // NaN is also out of range, since the comparison is false for it.
            return Math.Abs(x) < DOUBLE_HIGH_VALUE;
        }

        public static bool InRange(double x, double y)
        {
            return InRange(x) && InRange(y);
        }

        public static bool IsValidCoords(double east, double north)
        {
            return InRange(east, north);
        }

        public static void StrCopy(ref string output, string input)
        {
            output = input ?? "";
        }

        /// <summary>
        /// Copies at most size characters.
        /// </summary>
        public static void StrNCopy(ref string output, string input, int size)
        {
            input = input ?? "";
            // For example, "abcdef" with size 3 gives "abc", and a negative size gives an empty
            // string.
            output = input.Substring(0, Math.Max(0, Math.Min(size, input.Length)));
        }

        public static void StrCat(ref string output, string input)
        {
            output = (output ?? "") + input;
        }

        /// <summary>
        /// The first size characters of the array (fewer when it is shorter).
        /// </summary>
        public static void StringFromArray(ref string output, char[] input, int size)
        {
            output = input == null ? "" : new string(input, 0, Math.Max(0, Math.Min(size, input.Length)));
        }

        /// <summary>
        /// Copies size characters into the array, made larger when it cannot hold them, and ends
        /// them with a zero when there is room.
        /// </summary>
        public static void StringToArray(ref char[] output, string input, int size)
        {
            // input must not be null. "abc" with size 10 and an 8-slot array copies 3 characters
            // and writes the zero at index 3. With a 3-slot array, no zero fits.
            size = Math.Min(size, input.Length);
            if (output == null || output.Length < size)
                output = new char[size];
            input.CopyTo(0, output, 0, size);
            if (size < output.Length)
                output[size] = '\0';
        }

        public static int MemPtrSize(char[] input)
        {
            return input == null ? 0 : input.Length;
        }

        /// <summary>
        /// The rest of the text from the first place at or after start where find stands, or null.
        /// </summary>
        public static string strstr(string input, string find, int start)
        {
            if (input == null)
                return null;
            // start is clamped to the range 0 to the length, and the search is ordinal. For
            // example, "a=b=c" searched for "=" from 2 gives "=c".
            int ix = input.IndexOf(find, Math.Min(Math.Max(start, 0), input.Length), StringComparison.Ordinal);
            return ix < 0 ? null : input.Substring(ix);
        }

        /// <summary>
        /// The next token after position, skipping the delimiters; position moves to the end of the
        /// token (-1 starts at the beginning). Null when no token is left.
        /// </summary>
        public static string StrTok(string input, string delimiters, ref int position)
        {
            if (input == null)
                return null;
            // Traced on "a,,b" with "," and position -1: the first call returns "a" and leaves
            // position at 1. The next skips the commas and returns "b" with position at 4. The
            // third returns null.
            int start = position + 1;
            while (start < input.Length && delimiters.IndexOf(input[start]) >= 0)
                start++;
            if (start >= input.Length)
            {
                position = input.Length;
                return null;
            }
            int end = start;
            while (end < input.Length && delimiters.IndexOf(input[end]) < 0)
                end++;
            position = end;
            return input.Substring(start, end - start);
        }

        /// <summary>
        /// The first number in the text (leading characters that cannot start one are skipped), as
        /// C atof reads it; 0 when there is none.
        /// </summary>
        public static double MCatof(string input)
        {
            string number = FirstNumber(input, true);
            // For example, "x-12.5e3y" yields "-12.5e3" and so -12500.
            return number.Length == 0 ? 0.0 : double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static int MCatoi(string input)
        {
            string number = FirstNumber(input, false);
            // Only a sign and digits are taken, so "abc-7.9" gives -7. A digit run beyond the int
            // range makes int.Parse throw OverflowException.
            return number.Length == 0 ? 0 : int.Parse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the characters up to the first zero.
        /// </summary>
        public static int MCatoi(char[] input)
        {
            string text = "";
            StringFromArray(ref text, input, StrLen(input));
            return MCatoi(text);
        }

        private static string FirstNumber(string input, bool real)
        {
            if (string.IsNullOrEmpty(input))
                return "";
            int i = 0;
            // Skips characters until it reaches a digit, or a sign followed by a digit. When
            // reading a real, a point followed by a digit or a point also stops the skip.
            while (i < input.Length && !char.IsDigit(input[i]) &&
                   !((input[i] == '-' || input[i] == '+' || (real && input[i] == '.')) && i + 1 < input.Length && (char.IsDigit(input[i + 1]) || (real && input[i + 1] == '.'))))
                i++;
            int start = i;
            if (i < input.Length && (input[i] == '-' || input[i] == '+'))
                i++;
            while (i < input.Length && char.IsDigit(input[i]))
                i++;
            if (real && i < input.Length && input[i] == '.')
            {
                i++;
                while (i < input.Length && char.IsDigit(input[i]))
                    i++;
            }
            // An exponent is taken only when e is followed by a digit, or by a sign and then a
            // digit. So "2e" and "2e-x" both read as 2.
            if (real && i + 1 < input.Length && (input[i] == 'e' || input[i] == 'E') &&
                (char.IsDigit(input[i + 1]) || ((input[i + 1] == '-' || input[i + 1] == '+') && i + 2 < input.Length && char.IsDigit(input[i + 2]))))
            {
                i += 2;
                while (i < input.Length && char.IsDigit(input[i]))
                    i++;
            }
            string number = input.Substring(start, i - start);
            // A match with no digits, such as a lone sign or point, yields no number.
            return number.Trim('+', '-', '.').Length == 0 ? "" : number;
        }

        /// <summary>
        /// C sprintf: %[flags][width][.precision][length]type with the flags - 0 + and space, the
        /// types d i u f s c (c takes a character code) and %%; the length letters h l L are read
        /// and ignored. Numbers use a point for the decimals.
        /// </summary>
        public static void sprintf(ref string output, string format, params object[] args)
        {
            // Each % starts a spec, read in this order: flags, width digits, an optional point and
            // precision, length letters, then the type character.
            StringBuilder sb = new StringBuilder();
            int argIx = 0;
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] != '%')
                {
                    sb.Append(format[i]);
                    continue;
                }
                int j = i + 1;
                if (j < format.Length && format[j] == '%')
                {
                    sb.Append('%');
                    i = j;
                    continue;
                }
                bool left = false, zero = false, plus = false, space = false;
                for (; j < format.Length && "-0+ ".IndexOf(format[j]) >= 0; j++)
                {
                    left |= format[j] == '-';
                    zero |= format[j] == '0';
                    plus |= format[j] == '+';
                    space |= format[j] == ' ';
                }
                int width = 0;
                for (; j < format.Length && char.IsDigit(format[j]); j++)
                    width = width * 10 + (format[j] - '0');
                int precision = -1;
                if (j < format.Length && format[j] == '.')
                {
                    precision = 0;
                    for (j++; j < format.Length && char.IsDigit(format[j]); j++)
                        precision = precision * 10 + (format[j] - '0');
                }
                while (j < format.Length && "hlL".IndexOf(format[j]) >= 0)
                    j++;
                // A % at the very end of the format is read as type s.
                char type = j < format.Length ? format[j] : 's';
                i = j;
                // Arguments are used left to right. A missing one is null, which prints 0 for d
                // and f and nothing for s.
                object arg = argIx < args.Length ? args[argIx++] : null;
                string sign = "";
                string text;
                bool numeric = true;
                switch (type)
                {
                    case 'd':
                    case 'i':
                    case 'u':
                        long whole = Convert.ToInt64(arg, CultureInfo.InvariantCulture);
                        // The sign is kept apart from the digits so that zero padding can go
                        // between them.
                        sign = whole < 0 ? "-" : plus ? "+" : space ? " " : "";
                        text = Math.Abs(whole).ToString(CultureInfo.InvariantCulture);
                        break;
                    case 'f':
                        double real = Convert.ToDouble(arg, CultureInfo.InvariantCulture);
                        sign = real < 0 ? "-" : plus ? "+" : space ? " " : "";
                        // Precision defaults to 6 digits, as in C. It is not used by the integer
                        // types.
                        text = Math.Abs(real).ToString("F" + (precision < 0 ? 6 : precision), CultureInfo.InvariantCulture);
                        break;
                    case 'c':
                        numeric = false;
                        // A char argument is used as it is, and any other value is read as a
                        // character code, so 65 gives "A".
                        text = arg is char ? arg.ToString() : ((char)Convert.ToInt32(arg, CultureInfo.InvariantCulture)).ToString();
                        break;
                    // Any other type letter, s included, prints the argument as text. Precision
                    // cuts it short, so %.3s of "abcdef" gives "abc".
                    default:
                        numeric = false;
                        text = Convert.ToString(arg, CultureInfo.InvariantCulture) ?? "";
                        if (precision >= 0 && text.Length > precision)
                            text = text.Substring(0, precision);
                        break;
                }
                // For example, %-6.2f of 3.14159 gives "3.14" plus two spaces, and %05d of -42
                // gives "-0042". Zero padding is never used for text.
                if (left)
                    sb.Append((sign + text).PadRight(width));
                else if (zero && numeric)
                    sb.Append(sign + text.PadLeft(Math.Max(0, width - sign.Length), '0'));
                else
                    sb.Append((sign + text).PadLeft(width));
            }
            output = sb.ToString();
        }

        /// <summary>
        /// prefix, the value in the C format, then suffix.
        /// </summary>
        public static string MCsprintf(string prefix, string format, object value, string suffix)
        {
            string text = "";
            sprintf(ref text, format, value);
            return prefix + text + suffix;
        }

        /// <summary>
        /// The message with the values put in at {0}, {1} ...
        /// </summary>
        public static string GetStringResource(string text, params object[] values)
        {
            // With no values, the text is returned as it is, so braces in it need no escaping.
            return values.Length == 0 ? text : string.Format(text, values);
        }

        /// <summary>
        /// The status text with the count at its right end, 20 characters in all.
        /// </summary>
        public static string DisplayMessage(string text, int count)
        {
            string number = count.ToString(CultureInfo.InvariantCulture);
            // For example, "Points" with 42 gives "Points" padded to 18 characters and then "42",
            // 20 in all. When text and number together reach 20 or more characters, they are
            // joined with one space instead.
            return text.Length + number.Length < 20 ? text.PadRight(20 - number.Length) + number : text + " " + number;
        }

        /// <summary>
        /// Asks text under caption: with yesNoCancel Yes, No and Cancel, else OK and Cancel. True
        /// for Yes or OK; no and cancel tell which other button was pressed.
        /// </summary>
        public static bool FrmCustomAlert(object parent, string caption, string text, bool yesNoCancel, ref bool no, ref bool cancel)
        {
            // A parent that is not a window becomes null, and the box then has no owner.
            System.Windows.Forms.DialogResult rc = System.Windows.Forms.MessageBox.Show(parent as System.Windows.Forms.IWin32Window, text, caption,
                yesNoCancel ? System.Windows.Forms.MessageBoxButtons.YesNoCancel : System.Windows.Forms.MessageBoxButtons.OKCancel,
                System.Windows.Forms.MessageBoxIcon.Exclamation);
            no = rc == System.Windows.Forms.DialogResult.No;
            cancel = rc == System.Windows.Forms.DialogResult.Cancel;
            return rc == System.Windows.Forms.DialogResult.Yes || rc == System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// OK and Cancel; the button texts cannot be changed on this platform and are not used.
        /// </summary>
        public static bool FrmCustomAlert(object parent, string caption, string text, string okText, string cancelText)
        {
            bool no = false, cancel = false;
            return FrmCustomAlert(parent, caption, text, false, ref no, ref cancel);
        }

        public static string ByteArrayToString(byte[] data)
        {
            // Decodes the whole array as UTF-8, zeros included; StrLen finds where a zero-ended
            // string stops.
            return Encoding.UTF8.GetString(data);
        }

        //////////////////////////
        public static string[] GetImageResolutionKeys(string strData, int width, int LargeImageWidth)
        {
            int resolutions = 1;
            // Counts halvings until the width fits. Width 5000 with LargeImageWidth 1024 goes to
            // 2500, 1250 and 625, giving 4 resolutions.
            while (width > LargeImageWidth)
            {
                resolutions++;
                width /= 2;
            }

           
            // An image that already fits has no extra resolutions, and gets null rather than a
            // one-key array.
            if (resolutions == 1)
                return null;
			
            string[] ret = new string[resolutions];
            for (int i = 0; i < resolutions; i++)
            {

                // The first key is the data itself, and later ones add a bar and a two-digit
                // index: data|01, data|02, data|03.
                if (i == 0)
                    ret[i] = strData;
                else
                    ret[i] = strData + "|" + i.ToString("00");
            }
			
            return ret;
        }
    }
}
