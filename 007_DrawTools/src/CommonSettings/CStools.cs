/*
 * Collects static helpers and two settings classes. The helpers parse text leniently, returning 0,
 * false, an empty string or the current time instead of throwing. They also match paper names and
 * sizes against parallel tables in CSconstants, build and strip XML-style names and "K999" keys,
 * and map file extensions to FileExtensionType. Both settings classes read their fields from a
 * configuration group in Load and write them back in Final, which ends with SaveGroup. The data
 * recorder settings also copy values to and from a SortedList keyed by combo box names. The
 * startup settings keep open files as one '?'-terminated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Globalization;
using Base;

using Base.Files;
using Base.Drawing;

using JaltaRa;

namespace CommonSettings
{
    [ComVisible(false)]
    public static class CStools
    {
        /// <summary>
        /// Appends a header line and the error text to a fixed crash log under
        /// Platform.MyDocumentsPath, so earlier crashes stay in the file.
        /// </summary>
        public static void UnhandledException(string error)
        {
            using (StreamWriter sw = CommonSettings.Files.DocManagerBase.GetAppendStreamWriter(Path.Combine(Platform.MyDocumentsPath, "valroNia-Crash.log")))
            {
                // AutoFlush sends each WriteLine to the file at once, so the text is kept even if
                // the process dies right after the call.
                sw.AutoFlush = true;
                sw.WriteLine(" Activity UnhandledException(string error) ");
                sw.WriteLine(error);
                sw.Close();
            }
        }

        /// <summary>
        /// return the enmeration
        /// </summary>
        public static string GetPaperType(string name)
        {
            // A null or empty name gives "" rather than throwing.
            if (string.IsNullOrEmpty(name)) return "";
            // Matching is a case-insensitive substring test. The first PaperTypes entry found
            // anywhere in the upper-cased name wins, so the table order decides between entries
            // that overlap.
            string t = name.ToUpper();
            foreach (string s in CSconstants.PaperTypes)
                if (t.Contains(s)) return s;
            return "";
        }

        /// <summary>
        /// get (hundreds of a unit)dimensions for given paper
        /// 
        /// </summary>
        /// <param name="name">paper</param>
        /// <param name="metric">if true then actual</param>
        /// <returns></returns>
        public static RectangleF GetPaperDimensions(string name, bool metric)
        {
            return GetPaperDimensions(name, metric, false);
        }


        /// <summary>
        /// get (hundreds of a unit)dimensions for given paper
        /// 
        /// </summary>
        /// <param name="name">paper</param>
        /// <param name="metric">if true then actual</param>
        /// <returns></returns>
        public static RectangleF GetPaperDimensions(string name, bool metric, bool landscape)
        {
            // Returns an empty rectangle (all zeros) when the name is empty or matches no paper
            // type, so callers can test for a zero Width.
            RectangleF R = new RectangleF();

            if (string.IsNullOrEmpty(name)) return R;
            int ix = 0;
            bool found = false;
            string t = name.ToUpper();
            // The position found in PaperTypes is used as an index into PaperSizesPortrait, so the
            // two tables must list the same papers in the same order.
            foreach (string s in CSconstants.PaperTypes)
            {
                if (t.Contains(s)) { found = true; break; }
                ix++;
            }
            if (!found) return R;
            string x = CSconstants.PaperSizesPortrait[ix];
            //W H
            //210 297 a4
            //216 279 letter

            string[] elements = x.Split(new char[] { ' ' });

            double W = ToDouble(elements[0]);
            double H = ToDouble(elements[2]);
            
            // Landscape only swaps width and height. The portrait table values are used as they
            // are in the metric branch.
            if (metric)
            {//convert to mm
                R.Width = (float)(landscape ? H : W);
                R.Height = (float)(landscape ? W : H);
            }
            else
            {//convert to paper units
                // Millimetres divided by 25.4 give inches, and times 100 gives hundredths of an
                // inch. For example, 210 becomes 210 / 25.4 * 100 = 826.77.
                R.Width = (float)(landscape ? ((H / 25.4) * 100.0) : ((W / 25.4) * 100.0));
                R.Height = (float)(landscape ? ((W / 25.4) * 100.0) : ((H / 25.4) * 100.0));
            }
            return R;
        }

        public static double ToDouble(string text, System.Globalization.NumberFormatInfo nfi)
        {
            return ToDouble(text);
        }

        /// <summary>
        /// Converts text to a number using the current thread culture and never throws. Null, empty
        /// or unparseable text gives 0.0.
        /// </summary>
        public static double ToDouble(string text)
        {
            double d = 0.0;
            if (!string.IsNullOrEmpty(text))
            {
                // Translate.TranslateNumberString rewrites the text to use the culture's
                // CurrencyDecimalSeparator, so the double.TryParse below reads the decimal part in
                // the current culture.
                string t = Translate.TranslateNumberString(text, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                if (double.TryParse(t, out d))
                    return d;
            }
            return 0.0;
        }

        /// <summary>
        /// convert a quantity index string to a double
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static double GetQty(string text)
        {
            double d = 0.0;
            if (double.TryParse(text, out d))
                return d;
            return (double)0.0;
        }

        /// <summary>
        /// convert a count index string to a double
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static int GetCount(string text)
        {
            int c = 0;
            double d = 0.0;
            if (double.TryParse(text, out d))
                c = (int)d;
            return c;
        }

        /// <summary>
        /// Only whole-number text parses. "3.5", null and empty all give 0.
        /// </summary>
        public static int ToInt(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                int d = 0;
                if (int.TryParse(text, out d))
                    return d;
            }
            return 0;
        }

        /// <summary>
        /// Negative or fractional text fails the uint parse and gives 0.
        /// </summary>
        public static uint ToUInt32(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                uint d = 0;
                if (uint.TryParse(text, out d))
                    return d;
            }
            return 0;
        }

        /// <summary>
        /// The result is only meaningful when ok comes back true. On failure the method returns
        /// DateTime.Now, so callers must test ok and not the value.
        /// </summary>
        public static DateTime GetValidDate(string data, ref bool ok)
        {
            if (!string.IsNullOrEmpty(data))
            {
                // The literal "null", in any case, counts as no date. This matches the text
                // GetStandardStringForNullString writes for an empty value.
                if (string.Compare(data, "null", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    DateTime dt = DateTime.Now;
                    try
                    {
                        // The en-AU culture reads numeric dates day first.
                        IFormatProvider culture = new System.Globalization.CultureInfo("en-AU", true);
                        dt = DateTime.Parse(data, culture);
                        ok = true;
                        return dt;
                    }
                    catch
                    {
                    }
                }
            }
            ok = false;
            return DateTime.Now;
        }

        /// <summary>
        /// Parses with en-US, so numeric dates are read month first. There is no "null" check here:
        /// null text makes DateTime.Parse throw, and the catch turns that into ok = false with the
        /// current time returned.
        /// </summary>
        public static DateTime GetValidUSDate(string data, ref bool ok)
        {
            DateTime dt = DateTime.Now;
            try
            {
                IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
                dt = DateTime.Parse(data, culture);
                ok = true;
                return dt;
            }
            catch
            {
                ok = false;
            }
            return DateTime.Now;
        }

        /// <summary>
        /// This is a strict test on the absolute value, so a difference exactly equal to range does
        /// not count as in range.
        /// </summary>
        public static bool InRange(double value, double range)
        {
            return (Math.Abs(value) < range);
        }

        //gets a valid pagetype name e.g. A4 or LETTER
        //if valid just return the name
        //if not try to establish a valid name from the size given
        //if that fails then choose the next size down
        public static string GetPaperType(SizeF size, bool portrait, string name, bool A4orLetter)
        {
            // PaperType is the type found in the given name, if any. When the size search below
            // finds nothing suitable, that value, which may be "", is what comes back.
            string PaperType = GetPaperType(name);
            string foundtype = "";
            int tolerance = 1;
            // The starting tolerance is one eighth of the paper width in portrait, or of its
            // height in landscape. For a 200 wide portrait size that is 25.
            double range = ((portrait ? size.Width : size.Height)/8f);

            // Makes ten passes over the size table. After each pass the tolerance grows by 10%, so
            // the last pass allows about 1.1^9 ≈ 2.36 times the first range.
            while (true)
            {
                int ix = -1;
                // ix follows the table position so that GetPaperType(ix, ...) reads the matching
                // entry in PaperTypes.
                foreach (string x in CSconstants.PaperSizesPortrait)
                { // 210 297 a4
                    ix++;
                    string[] elements = x.Split(new char[] { ' ' });
                    double Width = ToDouble(elements[0]);
                    double Height = ToDouble(elements[2]);

                    // An entry qualifies only if the given size fits inside it in both directions
                    // and neither side is more than range smaller. For example, 200 x 290 against
                    // a 210 x 297 entry gives differences of -10 and -7, both inside 25.
                    if (portrait)
                    {
                        //width is first and height is second
                        if (!(size.Width > Width || size.Height > Height))
                        {
                            if (InRange(size.Width - Width, range) && InRange(size.Height - Height, range))
                            {
                                foundtype = GetPaperType(ix, A4orLetter);
                            }
                        }
                    }
                    else
                    {//landscape so opposite
                        // For landscape the given width is compared with the table height and the
                        // given height with the table width.
                        if (!(size.Width > Height || size.Height > Width))
                        {
                            if (InRange(size.Width - Height, range) && InRange(size.Height - Width, range))
                            {
                                foundtype = GetPaperType(ix, A4orLetter);
                            }
                        }
                    }
                    // foundtype is not cleared between entries or passes. A match that differs
                    // from the type in the name stays set and may be replaced by a later match,
                    // but the method returns only when no type came from the name or the types
                    // agree.
                    if (!string.IsNullOrEmpty(foundtype))
                    {
                        if (string.IsNullOrEmpty(PaperType))
                        {
                            return foundtype;
                        }
                        else if (string.Compare(foundtype, PaperType, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return foundtype;
                        }
                    }
                }

                tolerance++;
                if (tolerance > 10) break;
                
                range *= 1.1;
            }
            return PaperType;
        }

        /// <summary>
        /// ix must be a valid index into CSconstants.PaperTypes.
        /// </summary>
        public static string GetPaperType(int ix, bool A4orLetter)
        {
            string paper = CSconstants.PaperTypes[ix];
            // A4 and LETTER table entries are treated as one choice. The flag returns "A4" when
            // true and "LETTER" when false, whichever of the two entries matched. Every other
            // entry returns its own table name.
            if (string.Compare(paper, "A4", StringComparison.OrdinalIgnoreCase) == 0)
            { //a4 is the only variable - subsitute LETTER 7x9in approx
                if (!A4orLetter) return "LETTER";
                return "A4";
            }
            else if (string.Compare(paper, "LETTER", StringComparison.OrdinalIgnoreCase) == 0)
            { //a4 is the only variable - subsitute LETTER 7x9in approx
                if (!A4orLetter) return "LETTER";
                return "A4";
            }
            return paper;
        }

        /// <summary>
        /// the dotted integer at the end
        /// </summary>
        /// <param name="textid"></param>
        public static int GetConsoleId(string textid)
        {
            // Parses the text after the last dot, trimmed: "abc.12" gives 12. A trailing dot, text
            // that is not a number, or no dot at all gives 0.
            if ((!string.IsNullOrEmpty(textid)) && textid.Contains("."))
            {
                int ix = textid.LastIndexOf(".");
                string last = textid.Substring(ix + 1);
                if (!string.IsNullOrEmpty(last))
                {
                    int text = 0;
                    int.TryParse(last.Trim(), out text);
                    return text;
                }
            }
            return 0;
        }

        public static string GetBackupFileName(string name, string ext)
        {
            // Ticks count 100-nanosecond steps, so Ticks / 1000 changes every 100 microseconds and
            // keeps names made in quick succession apart. ext is inserted as given with no dot
            // added, then "$" is appended. For example, "plan" with ".mcd" gives
            // "plan_BCK_<number>.mcd$", which IsExtensionTypeBackup recognises as "mcd$".
            if(string.IsNullOrEmpty(name))
                return string.Format ("{0}{1}{2}$", 
                    "BCK_", DateTime.Now.Ticks / 1000, ext);
            else  return string.Format ("{0}{1}{2}$", 
                name + "_BCK_", DateTime.Now.Ticks / 1000, ext);
         }

        /// <summary>
        /// return true if the name is portrait
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsPortrait(string name)
        {
            // Only the whole word PORTRAIT, in any case, counts. Null, empty and every other text
            // give false.
            if (string.IsNullOrEmpty(name))
                return false;
            return (name.ToUpper() == "PORTRAIT");
        }

        public static string GetPaperOrientation(string name)
        {
            // Works like GetPaperType(string). The first CSconstants.PaperOrientations entry found
            // in the upper-cased name is returned, or "" if none is found.
            if (string.IsNullOrEmpty(name)) return "";
            string t = name.ToUpper();
            foreach (string s in CSconstants.PaperOrientations)
                if (t.Contains(s)) return s;
            return "";
        }

        /// <summary>
        /// Removes only a trailing ".0" or ".00": "12.0" and "12.00" give "12", "1.0" gives "1",
        /// and "12.50" is unchanged. Null or empty gives "0".
        /// </summary>
        public static string GetNoDecimals(string number)
        {
            if (string.IsNullOrEmpty(number)) return "0";
            // The length check keeps ".0" itself unchanged and makes sure the three-character
            // Substring below is in range.
            if ((number.Length > 2) && number.Contains("."))
            {
                if (number.Substring(number.Length - 2) == ".0")
                {
                    return number.Substring(0, number.Length - 2);
                }
                else if (number.Substring(number.Length - 3) == ".00")
                {
                    return number.Substring(0, number.Length - 3);
                }
            }
            return number;
        }

        /// <summary>
        /// Only 'n', 'N' and '0' are false, so any other character, including a space, counts as
        /// true. The string overload below defaults the other way.
        /// </summary>
        public static bool IsTrue(char data)
        {
            if (data == 'n' ||
                data == 'N' ||
                data == '0')
                return false;
            return true;
        }

        /// <summary>
        /// Looks only at the first character after trimming. It must be t, T, y, Y or 1, so "yes",
        /// "True" and "1" are true, while null, blank and anything else are false.
        /// </summary>
        public static bool IsTrue(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                data = data.Trim();
                if (!string.IsNullOrEmpty(data))
                {
                    if (data[0] == 't' ||
                        data[0] == 'T' ||
                        data[0] == 'y' ||
                        data[0] == 'Y' ||
                        data[0] == '1')
                        return true;
                }
            }
            return false;
        }

        public static bool ContainsIgnoreCase(string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            if (text.IndexOf(value, stringComparison) >= 0)
                return true;
            return false;
        }

        /// <summary>
        /// Null or empty input gives a two-element array of empty strings rather than an empty
        /// array. Null items keep their position and leave a null slot in the result.
        /// </summary>
        public static string[] ArrayListToStringArray(ArrayList data)
        {
            if (data == null || data.Count == 0)
                return new string[] { "", "" };
            string[] text = new string[data.Count];
            int ix = 0;
            foreach (object x in data)
            {
                if (x != null)
                    text[ix++] = x.ToString();
                else ix++;
            }
            return text;
        }


        /// <summary>
        /// return the name in canonical form -i.e. trimmed on width
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string TrimLayerName(string data)
        {
            return TrimName(data, 20);
        }

        /// <summary>
        /// Trims whitespace first, then cuts to at most length characters. Null or empty gives "".
        /// </summary>
        public static string TrimName(string data, int length)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (data.Trim().Length > length)
                {
                    return data.Trim().Substring(0, length);
                }
                return data.Trim();
            }
            return "";
        }


        //the language file can contains blocks of stuff grouped by numbers, e.g. 1000 with text from index 0 to 99
        //this steps to the next (previous) block anytime something comes up empty
        //this allows improved versioning
        public static string[] GetNextName(string func, ref int keygrp, ref int keyname, ref bool first)
        {
            // Looks up keys from keygrp + keyname upward, trying up to 100 names in each of up to
            // 20 groups. An empty resource string counts as a missing key.
            string out_ = "";
            int key = 0;
            for (int ks = 0; ks < 20; ks++)
            {
                for (int kq = 0; kq < 100; kq++)
                {
                    // The key is written as five zero-padded digits followed by ".Text". For
                    // example, func "Menu" with group 1000 and name 3 looks up "Menu01003.Text".
                    key = keygrp + keyname;
                    out_ = ResourcesBase.PDN_Resources.GetStringNeverEmpty(func + string.Format("{0,5:D5}.Text", key));
                    // On a hit, keygrp and keyname are left pointing at the entry found, so the
                    // caller must move keyname on before the next call or it gets the same entry
                    // again.
                    if (!string.IsNullOrEmpty(out_)) break;
                    keyname++;
                }
                if (!string.IsNullOrEmpty(out_)) break;
                // When a group runs out, first is set so the caller knows a new block began. The
                // search then moves to the next block of 1000 and starts it at index 0, whatever
                // keyname was on entry.
                first = true;
                keygrp += 1000;
                keyname = 0;
            }
            // The found text is split on commas by StringTools. If all 20 groups are empty the
            // result is null, and keygrp has by then moved on by 20000.
            if (!string.IsNullOrEmpty(out_))
            {
                return StringTools.StringToCleanStringArray(out_, new char[] { ',' });
            }
            return null;
        }

        /// <summary>
        /// if null return NULL
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GetStandardStringForNullString(string text)
        {
            // Null or empty becomes the literal "null", which GetValidDate in turn reads back as
            // no date.
            if (!string.IsNullOrEmpty(text))
                return text;
            return "null";
        }

        public static bool GetTextDisplayKey(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // The text counts as a display key when it contains "display" in any case.
                if (text.ToLower().Contains("display"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// return a valid xml name starting with a letter and got from a key
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetTextXmlKeyFromName(string name)
        {
            // Builds "K" plus the key padded to three digits: "Layer.K012" gives "K012", "5" gives
            // "K005", and a name with no key and no number gives "K000".
            string key = GetXmlKeyFromName(name);
            if (!string.IsNullOrEmpty(key))
            {
                return string.Format("K{0:000}", ToInt(key));
            }
            return name;
        }


        /// <summary>
        /// Returns the number from the first dot-separated segment of the form K or k followed by
        /// three characters that parse as an int, such as 12 from "Roads.K012". If there is no such
        /// segment or the key is 0, the whole name is parsed with ToInt instead, so non-numeric
        /// names give "0". A null name throws at Split.
        /// </summary>
        public static string GetXmlKeyFromName(string name)
        {
            int key = 0;
            string[] layer = name.Split(new char[] { '.' });
            foreach (string z in layer)
            {
                if (!string.IsNullOrEmpty(z))
                {
                    //k999
                    if ((z.Trim().Length == 4) && ((z.StartsWith("K") || z.StartsWith("k"))))
                        if (int.TryParse(z.Substring(1), out key))
                            break;
                }
            }
            if ((key == 0) && !string.IsNullOrEmpty(name))
            {
                return ToInt(name).ToString();
            }
            return key.ToString();
        }

        /// <summary>
        /// Keeps the element name and removes every xmlns:xsi, xmlns= and xmlns:xsd attribute from
        /// a serialized start tag. For example, &lt;Layer2 xmlns:xsi="u" Index="1"&gt; becomes
        /// &lt;Layer2 Index="1"&gt;.
        /// </summary>
        public static string CleanXMLFragment(string text)
        {
            StringBuilder sbr = new StringBuilder();
            int state = 1;
            int start = 0;
            for (int ix = 0; ix < text.Length; ix++)
            {
                // Spaces and '>' split the text into pieces. Each piece runs from one split
                // character up to the next and keeps the split character in front, so removing a
                // piece also removes the space before it. A space inside a quoted value also
                // splits the text.
                if (text[ix] == ' ' || text[ix] == '>')
                {
                    // The first split ends the element name, which is always kept.
                    if (state == 1)
                    {
                        //<Layer2 Index
                        sbr.Append(text.Substring(start, (ix - start))); start = ix; state++;
                    }
                    else if (state > 1) //note no break!
                    {// viz XmlScheme xsi"
                        // The test skips the leading space, so it looks at the attribute name
                        // itself.
                        if (text.Substring(start + 1, ix - start).StartsWith("xmlns:xsi") || 
                            text.Substring(start + 1, (ix - start)).StartsWith("xmlns=") ||
                            text.Substring(start + 1, (ix - start)).StartsWith("xmlns:xsd"))
                            start = ix;
                        else {sbr.Append(text.Substring(start, (ix - start))); start = ix;}
                        state++;
                    }
                }
            }
            // Whatever follows the last split character, such as the closing '>', is always added.
            sbr.Append(text.Substring(start));
            return sbr.ToString();
        }

        /// <summary>
        /// it gets quite complicated to take a landxml cadastral name and remove all the surplus information required to identify the name
        /// this clever code should do it... not perfect but should be OK
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string RemoveOIDFromLandXMLParcelName(string name)
        {
            // Removes one bracketed part, brackets included: "Lot 1[OID7]" becomes "Lot 1". Names
            // with no brackets or with more than one pair are returned unchanged.
            if (!string.IsNullOrEmpty(name))
            {
                StringBuilder output = new StringBuilder();
                int count = 0;
                bool state = false;
                bool bracket = false;
                int inbrace = 0;
                foreach (char s in name)
                {
                    count++;
                    if (s == '[')
                    {
                        state = true;
                        inbrace++;
                    }
                    else if (s == ']') { bracket = true; inbrace++; }
                }
                // inbrace counts '[' and ']' together, so the removal runs only when the name
                // holds exactly two brackets and at least one of each.
                if (state && bracket && inbrace == 2)
                {
                    bool flag = false;
                    foreach (char s in name)
                    {
                        if (flag)
                        {
                            if (s == ']') flag = false;
                        }
                        else
                        {
                            if (s == '[') flag = true;
                            else output.Append(s);
                        }
                    }
                    return output.ToString();
                }
            }
            return name;
        }

        /// <summary>
        /// The reverse of GetXmlKeyFromName. Every K999-style segment is dropped and the rest are
        /// joined again with dots, so "Roads.K012.Kerb" becomes "Roads.Kerb". Empty segments are
        /// kept, so "a..b" stays "a..b". A null name throws at Split.
        /// </summary>
        public static string RemoveXmlKeyFromName(string name)
        {
            StringBuilder output = new StringBuilder();
            string[] layer = name.Split(new char[] { '.' });
            int count = 0;
            foreach (string z in layer)
            {
                if (!string.IsNullOrEmpty(z))
                {
                    count++;
                }
            }

            int ix = 0;
            foreach (string z in layer)
            {
                bool hit = false;
                if (!string.IsNullOrEmpty(z))
                {
                    if ((z.Trim().Length == 4))
                    {//k999
                        if ((z.StartsWith("K") || z.StartsWith("k")))
                        {
                            int key = 0;
                            if (int.TryParse(z.Substring(1), out key))
                                hit = true;
                        }
                    }
                }
                if (!hit)
                {
                    output.Append(z); ix++;
                    output.Append(".");
                }
            }
            // Each kept segment is followed by a dot, so the last dot is removed here. When every
            // segment was a key, the result is "".
            if (output.Length > 0)
            {
                if (output[output.Length - 1] == '.')
                { return output.ToString().Substring(0, output.Length - 1); }
                return output.ToString();
            }
            return ("");
        }

        /// <summary>
        /// Takes the first three integer tokens, split on commas, spaces or colons. "255, 128:0"
        /// gives 255, 128 and 0, because the empty token between the comma and the space fails to
        /// parse and is skipped. Missing values stay 0 and values are not clamped to 0–255.
        /// </summary>
        public static int[] GetRGB(string colourRGB)
        {
            if (string.IsNullOrEmpty(colourRGB)) return new int[3];
            string[] splitters = colourRGB.Split(new char[] { ',', ' ', ':' });
            int[] RGB = new int[3];
            int ix = 0; int t = 0;
            foreach (string x in splitters)
            {
                if (ix < 3 && int.TryParse(x, out t)) RGB[ix++] = t;
            }
            return RGB;
        }

        /// <summary>
        /// turns a string into a valid xml name i.e. A-Z 0-9 starting with letter
        /// </summary>
        /// <param name="newText"></param>
        /// <returns></returns>
        public static string GetValidName(string newText)
        {
            return GetValidName(newText, true);
        }
	 	 
        /// <summary>
        /// turns a string into a valid xml name i.e. A-Z 0-9 starting with letter after optional toupper(if false no toupper)
        /// </summary>
        /// <param name="newText"></param>
        /// <returns></returns>
        public static string GetValidName(string newText, bool toupper)
        {
            string me = "";
            if (!string.IsNullOrEmpty(newText))
                newText = newText.Trim();
            if (!string.IsNullOrEmpty(newText))
            {
                StringBuilder output = new StringBuilder();
                if (toupper) me = newText.Trim().ToUpper();
                else me = newText.Trim();
                for (int ix = 0; ix < me.Length; ix++)
                {
                    if ((me[ix] >= 'A' && me[ix] <= 'Z') ||
                        (me[ix] >= 'a' && me[ix] <= 'z') ||
                        (me[ix] >= '0' && me[ix] <= '9') ||
                        (me[ix] == '_'))
                        output.Append(me[ix]);
                    else if (me[ix] == ' ')
                        output.Append('_');
                }
                me = output.ToString();
            }
            if (string.IsNullOrEmpty(me)) return "BASE";
            return me;
        }

        /// <summary>
        /// create a name string suitable for XML tags, i.e. present in list, upper case names
        /// </summary>
        /// <param name="newText"></param>
        /// <returns></returns>
        public static bool SetValidName(ref string newText)
        {
            return SetValidName(ref newText, -1, false);
        }

        /// <summary>
        /// create a name string suitable for XML tags, i.e. present in list, upper case names
        /// </summary>
        /// <param name="newText"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static bool SetValidName(ref string newText, int len)
        {
            return SetValidName(ref newText, len, false);
        }

        /// <summary>
        /// create a name string suitable for XML tags, i.e. present in list, upper case names
        /// </summary>
        /// <param name="newText"></param>
        /// <param name="len"></param>
        /// <param name="nextNumber"></param>
        /// <returns></returns>
        public static bool SetValidName(ref string newText, int len, bool nextNumber)
        {
            // Returns whether newText is already a valid name. Spaces are replaced with
            // underscores in the caller's string first, and that change stays even when the method
            // returns false.
            bool exists = !string.IsNullOrEmpty(newText);
            if (exists)
            {
                newText = newText.Replace(' ', '_');
                for (int ix = 0; ix < newText.Length; ix++)
                {
                    // Only upper-case A–Z, digits, '_' and '-' are allowed. Any lower-case letter
                    // makes the name invalid rather than being converted.
                    if (!((newText[ix] >= 'A' && newText[ix] <= 'Z') ||
                        (newText[ix] >= '0' && newText[ix] <= '9') ||
                        (newText[ix] == '_') || (newText[ix] == '-')))
                    {
                        exists = false;
                        break;
                    }
                }
            }
            // A len of -1 or less turns off the length limit.
            if (exists && len > -1 && newText.Length > len)
            {
                exists = false;
            }
            // Only a valid name is advanced. Its last three characters are read as a number,
            // incremented and written back with at least three digits: "LAYER007" gives
            // "LAYER008", "LAYER999" gives "LAYER1000", and "LAYER_X" gives "LAYE001" because
            // "R_X" reads as 0. Names shorter than three characters are left as they are.
            if (exists & nextNumber)
            {
                int inx = newText.Length - 3;
                if (inx > -1)
                { //get the next number string
                    string first = newText.Substring(0, inx);
                    int num = ToInt(newText.Substring(inx, 3));
                    newText = (first) + (num + 1).ToString("000");
                }
            }
            return exists;
        }

        /// <summary>
        /// returns the lowered extension or null
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetExtensionLowered(string fileName)
        {
            // Returns the last non-empty dot-separated part, lower-cased: "Plan.DXF" gives "dxf",
            // "a.b." gives "b", and a name with no dot returns the whole name. Null or blank input
            // gives null.
            if (string.IsNullOrEmpty(fileName)) return null;
            if (string.IsNullOrEmpty(fileName.Trim())) return null;
            string[] fileNameEntries = fileName.Trim().ToLower().Split(new char[] { '.' });
            string ext = "";
            foreach (string x in fileNameEntries)
            {
                if (!string.IsNullOrEmpty(x))
                    ext = x;
            }
            return ext;
        }

        /// <summary>
        /// Keeps every part before the last dot and adds extTo, which should not start with a dot:
        /// "plan.v2.mcd" with "dxf" gives "plan.v2.dxf". A name with no dot gives just extTo.
        /// </summary>
        public static string ChangeExtensionTo(string fileName, string extTo)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            if (string.IsNullOrEmpty(fileName.Trim())) return null;
            string[] fileNameEntries = fileName.Trim().Split(new char[] { '.' });
            StringBuilder sb = new StringBuilder();
            int count = 1;
            foreach (string x in fileNameEntries)
            {
                if (count == fileNameEntries.Length) break;
                sb.Append(x + ".");
                count++;
            }
            return sb.ToString() + extTo;
        }

        /// <summary>
        /// The switch compares the string exactly as given, so it expects a lower-cased extension
        /// without a dot, as GetExtensionLowered returns. A null ext throws at ToLower.
        /// </summary>
        public static bool IsExtensionTypeBackup(string ext)
        {
            if (!string.IsNullOrEmpty(ext.ToLower()))
            {
                switch (ext)
                {
                    case "mcd$":
                    case "dxf$":
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// convert the extension into an enum and return 
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static CommonSettings.Files.FileExtensionType GetExtensionType(string ext)
        {
            // Matching is exact and case-sensitive, with no leading dot. The "$" backup forms map
            // to the same type as their base extension, and anything not listed gives Unknown.
            switch (ext)
            {
                case "mcd":
                case "mcd$":
                    return CommonSettings.Files.FileExtensionType.Valronia;
                case "dxf":
                case "dxf$":
                    return CommonSettings.Files.FileExtensionType.DXF;
                case "as5":
                    return CommonSettings.Files.FileExtensionType.AS5;
                case "csv":
                    return CommonSettings.Files.FileExtensionType.CSV;
                case "lin":
                    return CommonSettings.Files.FileExtensionType.Linestyle;
                case "sym":
                    return CommonSettings.Files.FileExtensionType.Symbol;
                case "ttl":
                    return CommonSettings.Files.FileExtensionType.Plotsheet;
                case "xml":
                    return CommonSettings.Files.FileExtensionType.XML;
                case "set":
                    return CommonSettings.Files.FileExtensionType.Setout;
                case "tri":
                    return CommonSettings.Files.FileExtensionType.TRI;
                case "ini":
                    return CommonSettings.Files.FileExtensionType.INI;
                case "svg":
                    return CommonSettings.Files.FileExtensionType.SVG;
                case "jpg":
                case "png":
                case "bmp":
                    return CommonSettings.Files.FileExtensionType.Image;
            }
            return CommonSettings.Files.FileExtensionType.Unknown;
        }
    }

    /// <summary>
    /// Holds serial data recorder settings in the configuration group "Settings\DataRecorder",
    /// copies them to and from a form's value list, and saves them through Final.
    /// </summary>
    [ComVisible(false)]
    [Serializable]
    public class CurrentSettingsDataRecorder
        : CurrentSettingsBase
    {

        /// <summary>
        /// Keeps the owning CurrentSettings, which Update notifies, and loads the stored values
        /// straight away.
        /// </summary>
        public CurrentSettingsDataRecorder(CurrentSettings data)
        {
            parent = data;
            Load();
        }

        /// <summary>
        /// Leaves parent null and the fields unloaded, so Load must be called before the values
        /// mean anything.
        /// </summary>
        public CurrentSettingsDataRecorder()
        {
            parent = null;
        }

        /// <summary>
        /// The configuration group that both Load and Final open, so they read and write the same
        /// stored values.
        /// </summary>
        public string GroupName = "Settings\\DataRecorder";

        public string Baud;

        public string Databits;

        public string Parity;

        public string Stopbits;

        public string Port;

        public string Handshake;

        public string Open;

        public string Beam;

        public string Logfile;

        public string Instrument;

        public string InstrumentModel;

        public override void Load()
        {
            Base.ConfigurationManager controller = Base.Platform.GetConfigurationManager(GroupName);
            controller.Get("Baud", ref this.Baud);
            controller.Get("Databits", ref this.Databits);
            controller.Get("Parity", ref this.Parity);
            controller.Get("Stopbits", ref this.Stopbits);
            controller.Get("Port", ref this.Port);
            controller.Get("Handshake", ref this.Handshake);
            controller.Get("Open", ref this.Open);
            controller.Get("Beam", ref this.Beam);
            controller.Get("Logfile", ref this.Logfile);
            controller.Get("Instrument", ref this.Instrument);
            controller.Get("InstrumentModel", ref this.InstrumentModel);
        }

        public override void Final()
        {
            // Final writes all eleven fields, including Open, Beam and Logfile, which the list
            // methods below do not touch. SaveGroup then stores the group, so it has to come after
            // the Set calls.
            Base.ConfigurationManager controller = Base.Platform.GetConfigurationManager(GroupName);
            controller.Set("Baud", this.Baud);
            controller.Set("Databits", this.Databits);
            controller.Set("Parity", this.Parity);
            controller.Set("Stopbits", this.Stopbits);
            controller.Set("Port", this.Port);
            controller.Set("Handshake", this.Handshake);
            controller.Set("Open", this.Open);
            controller.Set("Beam", this.Beam);
            controller.Set("Logfile", this.Logfile);
            controller.Set("Instrument", this.Instrument);
            controller.Set("InstrumentModel", this.InstrumentModel);
            controller.SaveGroup();
        }


        /// <summary>
        /// Copies the current fields into the entries of list whose keys are known combo box names.
        /// Other keys are left alone.
        /// </summary>
        public void Load(SortedList<string, object> list)
        {
            string s = "";
            // Walks Keys by index rather than with foreach, because setting a value in a
            // SortedList invalidates any enumerator open over it.
            for (int ix = 0; ix < list.Keys.Count; ix++)
            {
                string key = list.Keys[ix];
                try
                {
                    // The cast throws for a value that is neither a string nor null. The catch
                    // then rethrows with the key and the old value added to the message.
                    s = key + " \t" + (string)list[key];
                    switch (key)
                    {
                        case "cmbBaudRate":
                            list[key] = this.Baud;
                            break;
                        case "cmbDataBits":
                            list[key] = this.Databits;
                            break;
                        case "cmbParity":
                            list[key] = this.Parity;
                            break;
                        case "cmbStopBits":
                            list[key] = this.Stopbits;
                            break;
                        case "cmbPortName":
                            list[key] = this.Port;
                            break;
                        case "cmbFlowControl":
                            list[key] = this.Handshake;
                            break;
                        case "cmbInstrument":
                            list[key] = this.Instrument;
                            break;
                        case "cmbInstrumentModel":
                            list[key] = this.InstrumentModel;
                            break;
                    }
                }
                catch (Exception e)
                {
                    throw (new Exception(e.Message + " " + s));
                }
            }
        }

        /// <summary>
        /// The reverse of Load(list): reads the combo values back into the fields, tells the parent
        /// which child type changed, and then saves. The notice comes before the save.
        /// </summary>
        public void Update(SortedList<string, object> list)
        {
            string s = "";
            foreach (string key in list.Keys)
            {
                try
                {
                    // Changing fields does not alter the collection, so foreach is fine here. A
                    // value that fails the string cast is skipped by the empty catch, and the
                    // field keeps its old value.
                    s = key + " \t" + (string)list[key];
                    switch (key)
                    {
                        case "cmbBaudRate":
                            this.Baud = (string)list[key];
                            break;
                        case "cmbDataBits":
                            this.Databits = (string)list[key];
                            break;
                        case "cmbParity":
                            this.Parity = (string)list[key];
                            break;
                        case "cmbStopBits":
                            this.Stopbits = (string)list[key];
                            break;
                        case "cmbPortName":
                            this.Port = (string)list[key];
                            break;
                        case "cmbFlowControl":
                            this.Handshake = (string)list[key];
                            break;
                        case "cmbInstrument":
                            this.Instrument = (string)list[key];
                            break;
                        case "cmbInstrumentModel":
                            this.InstrumentModel = (string)list[key];
                            break;
                    }
                }
                catch
                {
                }

            }
            this.parent.UpdateChild(this.GetType().ToString());
            this.Final();
        }
    }

    /// <summary>
    /// Keeps the list of files to reopen at startup, plus a job count, in the configuration group
    /// "Settings\Startup". Changes made with the StartControl methods are stored only when Final
    /// runs.
    /// </summary>
    [ComVisible(false)]
    public class CurrentSettingsStartup
        : CurrentSettingsBase
    {
        public CurrentSettingsStartup()
        {
            Load();
        }

        /// <summary>
        /// Loads a fresh copy of the stored list, removes the file from it and saves it again at
        /// once. Lower-casing makes no difference to the match, because StartControl_Remove
        /// compares without case.
        /// </summary>
        public static void RemoveFilename(string currentFile)
        {
            if (!string.IsNullOrEmpty(currentFile))
            {
                CommonSettings.CurrentSettingsStartup data = new CurrentSettingsStartup();
                data.StartControl_Remove(currentFile.ToLower());
                data.Final();
            }
        }

        public string GroupName = "Settings\\Startup";

        /// <summary>
        /// Each file name is followed by '?', so splitting the string leaves an empty last element,
        /// which every reader skips.
        /// </summary>
        public string StartupParms;

        public int JobCount = 1;

        public override void Load()
        {
            Base.ConfigurationManager controller = Base.Platform.GetConfigurationManager(GroupName);
            controller.Get("Filenames", ref StartupParms);
            controller.Get("JobCount", ref JobCount);
        }

        public override void Final()
        {
            Base.ConfigurationManager controller = Base.Platform.GetConfigurationManager(GroupName);
            controller.Set("Filenames", this.StartupParms);
            controller.Set("JobCount", this.JobCount);
            controller.SaveGroup();
        }

        /// <summary>
        /// returns the number of jobs we will open ignoring blanks
        /// </summary>
        /// <returns></returns>
        public int GetJobCount()
        {
            // Counts only the entries that still exist on disk, then returns the larger of that
            // count and JobCount. For example, JobCount 1 with two existing files gives 2.
            int count = 0;
            if (!string.IsNullOrEmpty(StartupParms))
            {
                string[] startups = StartupParms.Split(new char[] { '?' });
                foreach (string z in startups)
                {
                    if (!string.IsNullOrEmpty(z))
                    {
                        if (File.Exists(z)) count++;
                    }
                }
            }
            if (JobCount > count) return JobCount;
            return count;
        }

        /// <summary>
        /// Removing the name first keeps the list free of duplicates. When StartupParms is null,
        /// the concatenation treats it as empty and gives just fileName followed by "?".
        /// </summary>
        public void StartControl_Add(string fileName)
        {
            //remove updat if job exists
            StartControl_Remove(fileName);
            StartupParms = StartupParms + fileName + "?";
        }

        /// <summary>
        /// Rebuilds the list without every entry equal to fileName, ignoring case, and drops empty
        /// entries along the way. It returns true if anything was removed.
        /// </summary>
        public bool StartControl_Remove(string fileName)
        {
            if (string.IsNullOrEmpty(StartupParms)) return false;
            bool found = false;
            string[] startups = StartupParms.Split(new char[] { '?' });
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(StartupParms) && !string.IsNullOrEmpty(fileName))
            {
                foreach (string startfile in startups)
                {
                    if (!string.IsNullOrEmpty(startfile))
                    {
                        if (string.Compare(fileName, startfile, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            sb.Append(startfile); sb.Append("?");
                        }
                        else
                        {
                            found = true;
                        }
                    }
                }
                StartupParms = sb.ToString();
            }
            else
            {
                // This branch runs only when the list is non-empty and fileName is empty, because
                // an empty list has already returned. It replaces the whole list with the single
                // entry "single?".
                StartupParms = "single?";
            }
            return found;
        }
    }
}
