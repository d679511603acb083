/*
 * Collects stateless helpers for the settings code. The parsers turn text into numbers, dates and
 * flags, and fall back to zero, false or the current time instead of throwing. The paper methods
 * match names and sizes against the parallel CSconstants.PaperTypes and PaperSizesPortrait tables.
 * The name lookup feeds the size matcher, which scans the millimetre table with a widening
 * tolerance and maps a matched index back to a type name. Other helpers pull out and strip
 * four-character K keys in dot-separated names, clean names, extensions, XML fragments and parcel
 * names, and append crash text to a log.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using JaltaRa;

using ResourcesBase;
using CommonSettings.Files;

namespace CommonSettings
{
    // static methods extension
    public static class CStools
    {
        /// <summary>
        /// Appends a header line and the given text to a crash log file in the platform documents
        /// folder, so earlier entries are kept between runs.
        /// </summary>
        public static void UnhandledException(string error)
        {
            using (StreamWriter crashFileStreamWriter = DocManagerBase.GetAppendStreamWriter(Path.Combine(Base.Platform.MyDocumentsPath, "valroNia-Crash.log")))
            {
                // AutoFlush pushes each line to disk as it is written, so the text reaches the
                // file even if the process ends right after this call.
                crashFileStreamWriter.AutoFlush = true;
                crashFileStreamWriter.WriteLine(" Activity UnhandledException(string error) ");
                crashFileStreamWriter.WriteLine(error);
                crashFileStreamWriter.Close();
            }
        }

        /// <summary>
        /// Returns the first CSconstants.PaperTypes entry found anywhere inside the upper-cased
        /// name. A null, empty or unmatched name gives an empty string. Table order decides which
        /// entry wins when one is contained in another.
        /// </summary>
        public static string GetPaperType(string name)
        {
            if (string.IsNullOrEmpty(name)) return "";
            string up = name.ToUpper();
            foreach (string text in CSconstants.PaperTypes)
            {
                if (up.Contains(text)) return text;
            }
            return "";
        }

        /// <summary>
        /// Portrait form of the overload below.
        /// </summary>
        public static Base.Drawing.RectangleF GetPaperDimensions(string name, bool metric)
        {
            return GetPaperDimensions(name, metric, false);
        }

        /// <summary>
        /// Looks up the paper named in name and returns its size as a rectangle at the origin. With
        /// metric the sizes are the table's millimetres, otherwise hundredths of an inch; landscape
        /// swaps width and height.
        /// </summary>
        public static Base.Drawing.RectangleF GetPaperDimensions(string name, bool metric, bool landscape)
        {
            Base.Drawing.RectangleF rf = new Base.Drawing.RectangleF();
            if (string.IsNullOrEmpty(name)) return rf;
            int index = 0;
            string UpperName = name.ToUpper();
            // With no match, index ends at PaperTypes.Length; when that is past the end of
            // PaperSizesPortrait, an empty rectangle is returned.
            foreach(string text in CSconstants.PaperTypes)
            {
                if (UpperName.Contains(text)) break;
                index++;
            }
            if (index >= CSconstants.PaperSizesPortrait.Length) return rf;
            // Each size entry is split on spaces, with the width at token 0 and the height at
            // token 2; the token between them is not read.
            string[] paperUnits = CSconstants.PaperSizesPortrait[index].Split(' ');
            double width = ToDouble(paperUnits[0]);
            double height = ToDouble(paperUnits[2]);

            if (metric)
            {
                rf.Width = (float)(landscape ? height : width);
                rf.Height = (float)(landscape ? width : height);
            }
            else
            {
                // Millimetres become hundredths of an inch by dividing by 25.4 and multiplying by
                // 100: a 210 mm width gives 210 / 25.4 * 100, about 826.8.
                rf.Width = (float)(landscape ? ((height / 25.4) * 100.0) : ((width / 25.4) * 100.0));
                rf.Height = (float)(landscape ? ((width / 25.4) * 100.0) : ((height / 25.4) * 100.0));
            }
            return rf;
        }

        /// <summary>
        /// Parses text as a double after Base.Translate.TranslateNumberString adjusts it for the
        /// current culture's currency decimal separator. Null, empty or unparsable text gives 0.0,
        /// so a parse failure cannot be told apart from a real zero.
        /// </summary>
        public static double ToDouble(this string text)
        {
            double result = 0.0;
            if (!string.IsNullOrEmpty(text))
                if (double.TryParse(Base.Translate.TranslateNumberString(text, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out result))
                    return result;
            return 0.0D;
        }

        public static double GetQty(string text)
        {
            double dresult = 0.0;
            if (double.TryParse(text, out dresult))
                return dresult;
            return 0.0D;
        }

        /// <summary>
        /// Accepts decimal text and truncates toward zero through the int cast: "3.9" gives 3 and
        /// "-2.5" gives -2. Unparsable text gives 0.
        /// </summary>
        public static int GetCount(string text)
        {
            double dresult = 0.0;
            if (double.TryParse(text, out dresult))
                return (int)dresult;
            return 0;
        }

        /// <summary>
        /// Takes whole-number text only: "12" gives 12, while "12.5", null or empty gives 0.
        /// </summary>
        public static int ToInt(this string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                int result = 0;
                if (int.TryParse(text, out result)) return result;
            }
            return 0;
        }

        /// <summary>
        /// Works like ToInt for unsigned values; a negative number such as "-1" fails to parse and
        /// gives 0.
        /// </summary>
        public static UInt32 ToUInt32(this string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                UInt32 result = 0;
                if (UInt32.TryParse(text, out result)) return result;
            }
            return 0;
        }
        
        /// <summary>
        /// Parses data with the en-AU culture, so a numeric date is read day first, then month. ok
        /// reports success. Null, empty, the text "null" in any case, or a parse error give the
        /// current time with ok false.
        /// </summary>
        public static DateTime GetValidDate(string data, ref bool ok)
        {
            if (!string.IsNullOrEmpty(data) && string.Compare(data, "null", StringComparison.OrdinalIgnoreCase) != 0)
            {
                DateTime date1 = DateTime.Now;
                try
                {
                    System.IFormatProvider culture = new System.Globalization.CultureInfo("en-AU", true);
                    DateTime date = DateTime.Parse(data, culture);
                    ok = true;
                    return date;
                }
                catch { }
            }
            ok = false;
            return DateTime.Now;
        }

        /// <summary>
        /// Parses data with the en-US culture, month before day. Null or unparsable text throws
        /// inside DateTime.Parse, and the catch turns that into ok false and the current time.
        /// </summary>
        public static DateTime GetValidUSDate(string data, ref bool ok)
        {
            DateTime date1 = DateTime.Now;
            try
            {
                System.IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
                DateTime date = DateTime.Parse(data, culture);
                ok = true;
                return date;
            }
            catch { ok = false; }
            return DateTime.Now;
        }

        /// <summary>
        /// True when the magnitude of value is strictly below range; a difference exactly equal to
        /// range fails.
        /// </summary>
        public static bool InRange(double value, double range)
        {
            return (Math.Abs(value) < range);
        }

        /// <summary>
        /// Finds the paper type whose millimetre size fits size. A match is returned at once when
        /// name holds no paper type, or when the match equals the type found in name. Otherwise the
        /// type from name is returned, which may be empty.
        /// </summary>
        public static string GetPaperType(Base.Drawing.SizeF size, 
             bool portrait, string name, bool A4orLetter)
        {
            string sizeType = CStools.GetPaperType(name);
            string newPaperType = "";
            int count = 1;
            // Each entry must be at least as large as size, and both differences must be within
            // this tolerance. For a portrait size of 200 x 290 the tolerance starts at 25, so a
            // 210 x 297 entry matches with differences of -10 and -7.
            double tolerance = (portrait ? size.Width : size.Height) / 8.0f;
            while (true)
            {
                int ix = -1;
                // ix indexes PaperSizesPortrait but is passed to the PaperTypes lookup, so the two
                // tables must list the same papers in the same order.
                foreach (string definition in CSconstants.PaperSizesPortrait) // mm !!!
                {
                    ix++;
                    string[] size1 = definition.Split(' ');
                    double width = ToDouble(size1[0]);
                    double height = ToDouble(size1[2]);
                    if (portrait)
                    {
                        if ((size.Width > width) || (size.Height > height)) continue;
                        if (InRange(size.Width - width, tolerance) && InRange(size.Height - height, tolerance))
                            newPaperType = GetPaperType(ix, A4orLetter);
                    }
                    else
                    {
                        // In landscape the size is compared against the entry with its width and
                        // height swapped.
                        if ((size.Width > height) || (size.Height > width)) continue;
                        if (InRange(size.Width - height, tolerance) && InRange(size.Height - width, tolerance))
                            newPaperType = GetPaperType(ix, A4orLetter);
                    }
                    // newPaperType is not cleared between entries or passes, so once set it stays
                    // set until a return.
                    if (!string.IsNullOrEmpty(newPaperType))
                    {
                        if (string.IsNullOrEmpty(sizeType)) return newPaperType;
                        if (string.Compare(newPaperType, sizeType, StringComparison.OrdinalIgnoreCase) == 0) return newPaperType;
                    }
                }
                // count starts at 1 and the loop stops when it passes 10, giving ten passes. The
                // tolerance grows by 10% after each pass, so the last pass uses 1.1 to the ninth
                // power of the start, about 2.36 times it.
                count++;
                if (count > 10) break;
                tolerance *= 1.1;
            }
            return sizeType;
        }

        /// <summary>
        /// Maps a table index to its type name and treats A4 and LETTER as one size: either becomes
        /// "A4" when A4orLetter is true and "LETTER" otherwise. ix must lie within PaperTypes.
        /// </summary>
        public static string GetPaperType(int ix, bool A4orLetter)
        {
            string name = CSconstants.PaperTypes[ix];
            if (string.Compare(name, "A4", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return A4orLetter ? "A4" : "LETTER";
            }
            if (string.Compare(name, "LETTER", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return A4orLetter ? "A4" : "LETTER";
            }
            return name;
        }

        /// <summary>
        /// Returns the number after the last dot: "abc.12" gives 12. No dot, nothing after the dot,
        /// or a non-numeric tail gives 0, since a failed TryParse leaves aid at 0.
        /// </summary>
        public static int GetConsoleId(string textid)
        {
            if (!string.IsNullOrEmpty(textid))
            {
                if (textid.Contains("."))
                {
                    int pos = textid.LastIndexOf(".");
                    string nextid = textid.Substring(pos + 1);
                    if (!string.IsNullOrEmpty(nextid))
                    {
                        int aid = 0;
                        int.TryParse(nextid.Trim(), out aid);
                        return aid;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds name_BCK_ (or BCK_ when name is empty), then DateTime.Now.Ticks / 1000 as a
        /// counter in 100-microsecond steps, then ext as given, then a trailing '$'. ext carries
        /// its own dot, so "job" and ".mcd" give job_BCK_ followed by the number and .mcd$, an
        /// extension IsExtensionTypeBackup recognizes.
        /// </summary>
        public static string GetBackupFileName(string name, string ext)
        {
            if (string.IsNullOrEmpty(name)) return string.Format("{0}{1}{2}$", "BCK_", 
                DateTime.Now.Ticks / 1000, ext);
            return string.Format("{0}{1}{2}$", name + "_BCK_", DateTime.Now.Ticks / 1000, ext);
        }

        /// <summary>
        /// Only the whole word PORTRAIT, in any case, counts; "Portrait A4" gives false.
        /// </summary>
        public static bool IsPortrait(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            return (name.ToUpper() == "PORTRAIT");
        }

        /// <summary>
        /// Uses the same first-substring match as GetPaperType(string), against
        /// CSconstants.PaperOrientations.
        /// </summary>
        public static string GetPaperOrientation(string name)
        {
            if (string.IsNullOrEmpty(name)) return "";
            string up = name.ToUpper();
            foreach (string text in CSconstants.PaperOrientations)
            {
                if(up.Contains(text)) return text;
            }
            return "";
        }

        /// <summary>
        /// Strips a trailing ".0" or ".00": "12.0" and "12.00" give "12", while "12.50" and "1.05"
        /// come back unchanged. Null or empty gives "0".
        /// </summary>
        public static string GetNoDecimals(string number)
        {
            if (string.IsNullOrEmpty(number))
                return "0";
            if (number.Length > 2 && number.Contains("."))
            {
                if (number.Substring(number.Length - 2) == ".0")
                    return number.Substring(0, number.Length - 2);
                if (number.Substring(number.Length - 3) == ".00")
                    return number.Substring(0, number.Length - 3);
            }
            return number;
        }

        /// <summary>
        /// Only 'n', 'N' and '0' are false; every other character, including a space, is true.
        /// </summary>
        public static bool IsTrue(char data)
        {
            return !(data == 'n' || data == 'N' || data == '0');
        }

        /// <summary>
        /// Looks only at the first character after trimming: t, T, y, Y or 1 gives true, so "yes"
        /// and "10" are true. Anything else, null or blank is false. This is stricter than
        /// IsTrue(char), which treats unknown characters as true.
        /// </summary>
        public static bool IsTrue(this string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                data = data.Trim();
                if(!string.IsNullOrEmpty(data))
                {
                    if (data[0] == 't' || data[0] == 'T' ||
                        data[0] == 'y' || data[0] == 'Y' || data[0] == '1')
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the specified search is contained.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="value">The value.</param>
        /// <param name="stringComparison">The string comparison.</param>
        /// <returns>
        ///   <c>true</c> if the specified search is contained; otherwise, <c>false</c>.
        /// </returns>
        public static bool ContainsIgnoreCase(string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            // A null text throws NullReferenceException, and a null value throws
            // ArgumentNullException from IndexOf.
            return text.IndexOf(value, stringComparison) >= 0;
        }

        /// <summary>
        /// Converts each item with ToString and keeps positions, so a null item leaves a null slot
        /// at its index. A null or empty list returns two empty strings rather than an empty array.
        /// </summary>
        public static string[] ArrayListToStringArray(ArrayList data)
        {
            if (data == null || data.Count == 0) return new string[] { "", "" };
            string[] list = new string[data.Count];
            int count = 0;
            foreach (object obj in data)
            {
                if (obj != null) list[count++] = obj.ToString();
                else count++;
            }
            return list;
        }

        public static string TrimLayerName(string data)
        {
            return TrimName(data, 20);
        }

        /// <summary>
        /// Trims first, then cuts to length characters: "  abcdef " with length 3 gives "abc". Null
        /// or empty gives "". TrimLayerName uses a length of 20.
        /// </summary>
        public static string TrimName(string data, int length)
        {
            if (string.IsNullOrEmpty(data)) return "";
            if (data.Trim().Length > length) return data.Trim().Substring(0, length);
            return data.Trim();
        }

        /// <summary>
        /// Looks up the next resource string named func, then the key keygrp + keyname, then
        /// ".Text". It tries up to 100 keynames in a group, then raises keygrp by 1000, resets
        /// keyname and sets first, for at most 20 groups. The found text is split on commas; null
        /// means nothing was found. keygrp and keyname stay on the found key, so the caller must
        /// step keyname before the next call or get the same entry again.
        /// </summary>
        public static string[] GetNextName(string func, ref int keygrp, ref int keyname, ref bool first)
        {
            string data = "";
            int bump = 0;
            int key = 0;
            while (bump < 20)
            {
                for (int i = 0; i < 100; i++)
                {
                    key = keygrp + keyname;
                    // The key is zero-padded to five digits: keygrp 2000 and keyname 7 give func
                    // followed by "02007.Text".
                    data = PDN_Resources.GetStringNeverEmpty(func + 
                        string.Format("{0,5:D5}.Text",key));
                    if (!string.IsNullOrEmpty(data)) break;
                    keyname++;
                }
                if (!string.IsNullOrEmpty(data)) break;
                first = true;
                keygrp += 1000;
                keyname = 0;
                bump++;
            }
            if (!string.IsNullOrEmpty(data))
                return StringTools.StringToCleanStringArray(data, new char[] { ',' });
            return null;
        }

        /// <summary>
        /// Stores missing text as the literal "null", which GetValidDate reads back as no date.
        /// </summary>
        public static string GetStandardStringForNullString(this string text)
        {
            return !string.IsNullOrEmpty(text) ? text : "null";
        }

        /// <summary>
        /// True when text contains "display" in any case.
        /// </summary>
        public static bool GetTextDisplayKey(string text)
        {
            return ((!string.IsNullOrEmpty(text)) && text.ToLower().Contains("display"));
        }

        /// <summary>
        /// Rewrites the key in name as K and three digits: "Road.K012.Name" gives "K012", and a
        /// plain number such as "5" gives "K005". A name with neither gives "K000".
        /// </summary>
        public static string GetTextXmlKeyFromName(string name)
        {
            string key = CStools.GetXmlKeyFromName(name);
            if (!string.IsNullOrEmpty(key)) return string.Format("K{0:000}", CStools.ToInt(key));
            return name;
        }

        /// <summary>
        /// Finds the first dot-separated segment that trims to four characters, starts with K or k
        /// and has a numeric remainder, and returns that number as text: "A.K007.B" gives "7". With
        /// no such segment, or a key of 0, the whole name is parsed as an integer instead, giving
        /// "0" when it is not one.
        /// </summary>
        public static string GetXmlKeyFromName(this string name)
        {
            int key = 0;
            string[] keys = name.Split('.');
            foreach (string key1 in keys)
            {
                if (!string.IsNullOrEmpty(key1) && key1.Trim().Length == 4)
                    if (key1.StartsWith("K") || key1.StartsWith("k"))
                        if (int.TryParse(key1.Substring(1), out key)) break;
            }
            if (key == 0 && !string.IsNullOrEmpty(name))
            {
                int test = CStools.ToInt(name);
                return test.ToString();
            }
            return key.ToString();
        }

        /// <summary>
        /// Splits text at every space and '&gt;' and rebuilds it, dropping each piece whose text
        /// after the delimiter starts with xmlns:xsi, xmlns= or xmlns:xsd; the first piece is
        /// always kept. lastzero marks where the current piece begins, its leading delimiter
        /// included, so a dropped piece is skipped by moving lastzero without appending. For &lt;a
        /// xmlns:xsi="x" b="1"&gt; the result is &lt;a b="1"&gt;.
        /// </summary>
        public static string CleanXMLFragment(string text)
        {
            System.Text.StringBuilder retn = new System.Text.StringBuilder();
            int tagzero = 1;
            int lastzero = 0;

            // remove all xsi xmlns:xsd xmlns tags in the xml file except the original
            for (int k = 0; k < text.Length; k++)
            {
                if (text[k] == ' ' || text[k] == '>')
                {
                    if (tagzero == 1)
                    {
                        retn.Append(text.Substring(lastzero, k - lastzero));
                        lastzero = k;
                        tagzero++;
                    }
                    else if (tagzero > 1)
                    {
                        if (text.Substring(lastzero + 1, k - lastzero).StartsWith("xmlns:xsi")
                        || text.Substring(lastzero + 1, k - lastzero).StartsWith("xmlns=")
                        || text.Substring(lastzero + 1, k - lastzero).StartsWith("xmlns:xsd"))
                        {
                            lastzero = k;
                        }
                        else
                        {
                            retn.Append(text.Substring(lastzero, k - lastzero));
                            lastzero = k;
                        }
                        tagzero++;
                    }
                }
            }
            // Whatever follows the last delimiter, including a final '>', is appended unchanged.
            retn.Append(text.Substring(lastzero));
            return retn.ToString();
        }

        public static string RemoveOIDFromLandXMLParcelName(string name)
        {
            /* TWO CONDITIONS
             * type1: Name = "Lot_1/DP123456"
             * type2: Name = "[340a1005-022b-4ff3-a868-c8753556b0cb]53/DP1162368"
             * fix it so that type2 becomes type1
             * assumes that only type2 contains [..]..[..]
             */
            if(!string.IsNullOrEmpty(name))
            {
                System.Text.StringBuilder retn = new System.Text.StringBuilder();
                int count = 0;
                bool hasbracket1 = false;
                bool hasbracket2 = false;
                int countofbrackets = 0;
                foreach (char ch in name)
                {
                    count++;
                    if (ch == '[')
                    {
                        hasbracket1 = true;
                        countofbrackets++;
                    }
                    else if (ch == ']')
                    {
                        hasbracket2 = true;
                        countofbrackets++;
                    }
                }
                // The bracketed text is removed only when the name has exactly one '[' and one
                // ']'; any other count returns the name unchanged.
                if (hasbracket1 && hasbracket2 && countofbrackets == 2)
                {
                    hasbracket1 = false;
                    foreach (char ch in name)
                    {
                        // Characters from '[' through the matching ']' are skipped, brackets
                        // included.
                        if (hasbracket1)
                        {
                            if (ch == ']') hasbracket1 = false;
                        }
                        else
                        {
                            if (ch == '[')
                                hasbracket1 = true;
                            else
                                retn.Append(ch);
                        }
                    }
                    return retn.ToString();
                }
            }
            return name;
        }

        /// <summary>
        /// Drops every dot-separated segment that is a four-character K key with a numeric
        /// remainder, the same test GetXmlKeyFromName uses, and rejoins the rest with dots:
        /// "Road.K012.Name" gives "Road.Name". Empty segments are kept, so doubled dots survive.
        /// </summary>
        public static string RemoveXmlKeyFromName(this string name)
        {
            StringBuilder sb = new StringBuilder();
            string[] words = name.Split('.');
            int siz = 0;
            foreach (string word in words)
            {
                if (!string.IsNullOrEmpty(word)) siz++;
            }
            int count = 0;

            foreach (string word in words)
            {
                bool found = false;
                if (!string.IsNullOrEmpty(word) && word.Trim().Length == 4)
                {
                    if (word.StartsWith("K") || word.StartsWith("k"))
                    {
                        int anInt = 0;
                        if (int.TryParse(word.Substring(1), out anInt))
                            found = true;
                    }
                }
                if (!found)
                {
                    sb.Append(word);
                    count++;
                    sb.Append(".");
                }
            }
            
            // Each kept segment is followed by a dot, so the last one is trimmed off.
            if (sb.Length > 0)
            {
                if (sb[sb.Length - 1] == '.')
                    return sb.ToString().Substring(0, sb.Length - 1);
                else
                    return sb.ToString();
            }
            return "";
        }

        /// <summary>
        /// Splits on commas, spaces and colons and takes the first three integers in order. Empty
        /// pieces from repeated separators fail to parse and are skipped. Missing values stay 0, so
        /// "255, 128" gives 255, 128, 0. Numbers are not limited to 0-255.
        /// </summary>
        public static int[] GetRGB(string colourRGB)
        {
            if (string.IsNullOrEmpty(colourRGB)) return new int[] { 0, 0, 0 };
            string[] words = colourRGB.Split(new char[] { ',', ' ', ':' });
            int[] RGB = new int[3];
            int count = 0;
            int colourValue = 0;
            foreach (string word in words)
            {
                if (count < 3 && int.TryParse(word, out colourValue))
                    RGB[count++] = colourValue;
            }
            return RGB;
        }

        public static string GetValidName(string newText)
        {
            return GetValidName(newText, true);
        }

        /// <summary>
        /// Keeps ASCII letters, digits and underscores, turns spaces into underscores and drops
        /// everything else, upper-casing first when toupper is set: "my road-1" gives "MY_ROAD1".
        /// When nothing survives, or newText is null or blank, the method returns "BASE".
        /// </summary>
        public static string GetValidName(string newText, bool toupper)
        {
            string CheckString = "";
            if (!string.IsNullOrEmpty(newText)) newText = newText.Trim();
            if (!string.IsNullOrEmpty(newText))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (toupper)
                    CheckString = newText.Trim().ToUpper();
                else
                    CheckString = newText.Trim();
                for (int i = 0; i < CheckString.Length; i++)
                {
                    if ((CheckString[i] >= 'A' && CheckString[i] <= 'Z') ||
                        (CheckString[i] >= 'a' && CheckString[i] <= 'z') ||
                        (CheckString[i] >= '0' && CheckString[i] <= '9') ||
                        (CheckString[i] == '_'))
                        sb.Append(CheckString[i]);
                    else if (CheckString[i] == ' ')
                        sb.Append('_');
                }
                CheckString = sb.ToString();
            }
            if (string.IsNullOrEmpty(CheckString)) return "BASE";
            return CheckString;
        }

        public static bool SetValidName(ref string newText)
        {
            return SetValidName(ref newText, -1, false);
        }

        public static bool SetValidName(ref string newText, int len)
        {
            return SetValidName(ref newText, len, false);
        }

        /// <summary>
        /// Checks that newText, after spaces become underscores, uses only A-Z, digits, '_' and
        /// '-', and is at most len long unless len is -1. Lower-case letters fail, and the
        /// underscores are written back through ref even on failure. With nextNumber, the last
        /// three characters of a valid name are read as a number and raised by one: "ROAD007"
        /// becomes "ROAD008", "ROADAB" becomes "ROA001", and "ROAD999" becomes "ROAD1000".
        /// </summary>
        public static bool SetValidName(ref string newText,
            int len, bool nextNumber)
        {
            bool isValid = !string.IsNullOrEmpty(newText);
            if (isValid)
            {
                newText = newText.Replace(' ', '_');
                for (int i = 0; i < newText.Length; i++)
                {
                    if ((newText[i] >= 'A' && newText[i] <= 'Z') ||
                        (newText[i] >= '0' && newText[i] <= '9') ||
                        (newText[i] == '_' || newText[i] == '-')) { continue; }
                    isValid = false; break;
                }
            }
            if (isValid && len > -1) if (newText.Length > len) isValid = false;
            if (isValid && nextNumber)
            {
                // Names shorter than three characters are left as they are.
                int count = newText.Length - 3;
                if (count > -1)
                {
                    string first = newText.Substring(0, count);
                    int last = CStools.ToInt(newText.Substring(count, 3));
                    newText = first + (last + 1).ToString("000");
                }
            }
            return isValid;
        }

        /// <summary>
        /// Returns the last non-empty dot-separated segment, lower-cased: "Job.MCD" gives "mcd" and
        /// "a.tar.gz" gives "gz". A name with no dot comes back whole and lower-cased; null or
        /// blank gives null.
        /// </summary>
        public static string GetExtensionLowered(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            if (string.IsNullOrEmpty(fileName.Trim())) return null;
            string[] names = fileName.Trim().ToLower().Split(new char[] { '.' });
            string ext = "";
            foreach (string name in names)
                if (!string.IsNullOrEmpty(name)) ext = name;
            return ext;
        }

        /// <summary>
        /// Keeps every segment but the last and appends extTo, which has no leading dot: "a.b.dxf"
        /// with "mcd" gives "a.b.mcd". A name with no dot is replaced entirely, so "job" gives just
        /// "mcd".
        /// </summary>
        public static string ChangeExtensionTo(string fileName, string extTo)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            if (string.IsNullOrEmpty(fileName.Trim())) return null;
            string[] names = fileName.Trim().Split(new char[] { '.' });
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int count = 1;
            foreach (string name in names)
            {
                if (count == names.Length) break;
                sb.Append(name + ".");
                count++;
            }
            return sb.ToString() + extTo;
        }

        public static bool IsExtensionTypeBackup(String ext)
        {
            // The lower-cased text is used only for the empty test. The switch compares ext as
            // given, so it must already be lower case, as GetExtensionLowered returns it. A null
            // ext throws.
            if (!string.IsNullOrEmpty(ext.ToLower()))
            {
                switch (ext)
                {
                    case "mcd$": return true;
                    case "dxf$": return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matching is case-sensitive. Backup forms ending in '$' map to the same type as the plain
        /// extension, and anything unlisted is Unknown.
        /// </summary>
        public static FileExtensionType GetExtensionType(String ext)
        {
            switch (ext)
            {
                case "mcd": return FileExtensionType.Valronia;
                case "mcd$": return FileExtensionType.Valronia;
                case "dxf": return FileExtensionType.DXF;
                case "dxf$": return FileExtensionType.DXF;
                case "as5": return FileExtensionType.AS5;
                case "csv": return FileExtensionType.CSV;
                case "lin": return FileExtensionType.Linestyle;
                case "sym": return FileExtensionType.Symbol;
                case "ttl": return FileExtensionType.Plotsheet;
                case "xml": return FileExtensionType.XML;
                case "set": return FileExtensionType.Setout;
                case "tri": return FileExtensionType.TRI;
                case "ini": return FileExtensionType.INI;
                case "svg": return FileExtensionType.SVG;
                case "jpg": return FileExtensionType.Image;
                case "png": return FileExtensionType.Image;
                case "bmp": return FileExtensionType.Image;
                default: return FileExtensionType.Unknown;
            }
        }
    }
}
