/*
 * Static helpers for reading and writing .mcd data. They turn fixed-length byte fields into
 * Windows-1252 text and back, split symbol codes from their scale and parse dash-separated point
 * links. They also recognise photo-point text by its marker prefix and order strings with empty
 * values first. StringToByte and StoreString pad or cut text to the field length, and ByteToString
 * reads it back up to the first zero byte.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace File_MCD
{
    public class MCDtools
    {
        /// <summary>
        /// Prefix that marks a text value as a photo point; IsImageText looks for it at the start,
        /// and GetImageFileName removes as many characters as it has.
        /// </summary>
        private const string PhotoPointText = "__IMG__";

        /// <summary>
        /// Sorts objects by their ToString text through StringCompare, so empty text sorts first.
        /// </summary>
        public class DuplicateCompare : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return StringCompare(x.ToString(), y.ToString());
            }
        }

        /// <summary>
        /// Returns the last three characters in lower case, with no check for a dot: "Site.MCD"
        /// gives "mcd" and "ab" gives an empty string.
        /// </summary>
        public static string GetFileType(string fileName)
        {
            string fileType = "";
            if (!string.IsNullOrEmpty(fileName))
            {
                if (fileName.Length >= 3)
                {
                    fileType = fileName.Substring(fileName.Length - 3);
                    fileType = fileType.ToLower();
                }
            }
            return fileType;
        }

        /// <summary>
        /// Text that contains the marker loses its first PhotoPointText.Length characters, so
        /// "__IMG__north.jpg" gives "north.jpg"; other text is returned as is, and null gives an
        /// empty string.
        /// </summary>
        public static string GetImageFileName(string text)
        {
            string fileName = "";
            if (!string.IsNullOrEmpty(text))
            {
                if (text.Contains(PhotoPointText))
                {
                    fileName = text.Substring(PhotoPointText.Length);
                }
                else
                {
                    fileName = text;
                }
            }
            return fileName;
        }

        public static bool IsImageText(string text)
        {
            return (!string.IsNullOrEmpty(text) && text.StartsWith(PhotoPointText));
        }

        public static float SymbolCodeScale(string code)
        {
            string v1 = "";
            return SymbolCodeScale(code, ref v1);
        }

        /// <summary>
        /// Splits a code such as "CD:2.0m" into codeonly "CD" and a scale of 2 (with a dot-decimal
        /// culture). A space is put after each run of digits, dots and commas that another
        /// character follows, giving "CD:2.0 m", which is split on spaces and colons. The first
        /// token is skipped, and the first later token that starts with a digit, dot or comma is
        /// converted. A code with no space or colon, such as "CD2", keeps the whole trimmed text as
        /// codeonly and returns 1.
        /// </summary>
        public static float SymbolCodeScale(string code, ref string codeonly)
        {
            string[] splitarr;
            float scale = 0;
            char seq = ' ';

            // A null or empty code returns 0 and leaves codeonly unchanged; every other path ends
            // at the fallback to 1 below when no scale is found.
            if (string.IsNullOrEmpty(code)) return scale;

            codeonly = code.Trim();
            splitarr = code.Trim().Split(' ', ':');
            if ((splitarr != null) && (splitarr.Length > 1))
            {
                codeonly = splitarr[0];

                StringBuilder buff = new StringBuilder();
                for (int i = 0; i < code.Length; i++)
                {
                    if (seq == 'd')
                    {
                        if ((Char.IsDigit(code[i])) || (code[i] == '.') || (code[i] == ','))
                        {
                            buff.Append(code[i]);
                        }
                        else
                        {
                            buff.Append(' ');
                            buff.Append(code[i]);
                            seq = ' ';
                        }
                    }
                    else
                    {
                        if (Char.IsDigit(code[i]))
                        {
                            seq = 'd';
                        }
                        buff.Append(code[i]);
                    }
                }

                splitarr = buff.ToString().Split(' ', ':');
                int dig = 0;

                foreach (string s in splitarr)
                {
                    if (s.Trim() != "")
                    {
                        string v = s.Trim();
                        if (dig > 0 && v.Length > 0)
                        {
                            if ((Char.IsDigit(v[0])) || (v[0] == '.') || (v[0] == ','))
                            {
                                try
                                {
                                    scale = (float)Convert.ToDouble(v); // v was string
                                }
                                catch { scale = 0; }
                            }
                        }
                        dig++;
                    }
                    if (Math.Abs(scale) > 0.001) break;
                }
            }
            // A missing, zero or near-zero scale (magnitude under 0.001) becomes 1.
            if (Math.Abs(scale) < 0.001) scale = 1.0f;
            return scale;
        }

        /// <summary>
        /// Splits on dashes into an array sized by the number of pieces. Pieces that fail to parse
        /// are skipped, so "12-x-15" gives {12, 15, 0}, with the unused slot left at zero. Null,
        /// empty or all-whitespace input returns null.
        /// </summary>
        public static uint[] GetLinkPoints(string data)
        {
            if (string.IsNullOrEmpty(data)) return null;
            data = data.Trim();
            if (string.IsNullOrEmpty(data)) return null;
            uint[] ret = null;
            string[] Link = data.Split('-');
            if (Link.Length > 0)
            {
                ret = new uint[Link.Length];
                int count = 0;
                foreach (string v in Link)
                {
                    uint temp = 0;
                    if (UInt32.TryParse(v, out temp))
                    {
                        ret[count] = temp;
                        count++;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Decodes with the .mcd format's code page (Windows-1252) and stops at the first NUL, which reads
        /// fixed-length, zero-padded fields. The len parameter is not used.
        /// </summary>
        public static string ByteToString(byte[] data, int len = 0)
        {
            char[] cs = System.Text.Encoding.GetEncoding(1252).GetChars(data);

            StringBuilder str = new StringBuilder();
            for (int i = 0; i < cs.Length; i++)
            {
                if (cs[i] == '\0') break;
                str.Append(cs[i]);
            }
            return str.ToString();

        }

        /// <summary>
        /// Always returns exactly len bytes: longer text is cut at len bytes, and shorter text is
        /// padded with zeros.
        /// </summary>
        public static byte[] StringToByte(int len, string strin)
        {
            byte[] data = new byte[len];
            if (!string.IsNullOrEmpty(strin))
            {
                byte[] sttemp = Encoding.GetEncoding(1252).GetBytes(strin.ToCharArray());
                int i = 0;
                foreach (byte b in sttemp)
                {
                    if (i >= len) break;
                    data[i++] = b;
                }
            }
            return data;
        }
        
        public static int StoreString(BinaryWriter wtr, int len, string strin)
        {
            byte[] sttemp = StringToByte(len, strin);
            wtr.Write(sttemp);
            return len;
        }

        /// <summary>
        /// ReadBytes can return fewer than len bytes at the end of the stream; the text then ends
        /// at the first zero byte or at the end of what was read.
        /// </summary>
        public static string CharToString(BinaryReader rdr, int len)
        {
            byte[] data = rdr.ReadBytes(len);
            return ByteToString(data, len);
        }

        /// <summary>
        /// Only 'y', 'Y' and '1' count as true; any other character is false.
        /// </summary>
        public static bool IsTrue(char data)
        {
            return ((data == 'y') || (data == 'Y') || (data == '1'));
        }

        /// <summary>
        /// Null and empty compare equal and sort before any non-empty string; two non-empty strings
        /// use the culture-sensitive string.CompareTo.
        /// </summary>
        public static int StringCompare(string x, string y)
        {
            if (string.IsNullOrEmpty(x))
            {
                if (string.IsNullOrEmpty(y)) { return (0); } else { return -1; }
            }
            else
            {
                if (string.IsNullOrEmpty(y)) { return 1; }
            }
            return (x.CompareTo(y));
        }

    }

}
