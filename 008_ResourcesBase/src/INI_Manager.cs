/*
 * Holds text split into lines and reads it one line at a time as comma-separated rows, with
 * helpers that look values up by header key, by position or by key/value pairing. Reload fills
 * AllLines, GetNextLine advances the shared lineIndex, and ReadCSVLine builds on GetNextLine,
 * rejoining items whose quoted text held commas. Reading the source text is left to subclasses
 * through GetFileString, which throws here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ResourcesBase
{
    /// <summary>
    /// This class has the file path and key.
    /// </summary>
    public class INI_Manager
    {
        #region Private Utility methods
        ///<summary>The string object to read</summary>
        protected StringReader stringReader;
        ///<summary>The lineIndex of the current line</summary>
        protected int lineIndex;
        /// <summary>
        /// Length of the text last passed to Reload.
        /// </summary>
        protected int lengthSaved;
        ///<summary>Stores an input line as a string object</summary>
        private string line;
        ///<summary>Stores an array of strings as the line splits on ','</summary>
        private string[] splitdata;
        #endregion

        public string LockKey = "";
        public string FileName = "";
        public string LastError = "";
        public string LastUID = "";
        public string LastEmail = "";
        public int Step = 1;
        protected List<string> AllLines = new List<string>();
        private readonly char[] csvsplit = new char[] { ',' };
        /// <summary>
        /// default blank class, file paths MUST be set elsewhere
        /// </summary>
        public INI_Manager()
        {
        }

        /// <summary>
        /// Closes the StringReader if open
        /// </summary>
        public virtual void Close()
        {
            if (stringReader != null) stringReader.Close();
        }

        public virtual string GetFileString()
        {
            throw new Exception("No Override of function");
        }

        /// <summary>
        /// Splits the data into lines at each CR LF pair.
        /// </summary>
        public virtual void Reload(string data)
        {
            // Only a CR LF pair ends a line, so a lone CR or LF stays inside the line. For a CR LF
            // b CR LF the lines are a and b, with no trailing empty line, and empty text gives one
            // empty line. lineIndex is not reset, so reading continues from its current value.
            lengthSaved = data.Length;
            int j = 0;
            AllLines.Clear();
            char allCR = (char)13;
            char allLF = (char)10;
            do
            {
                StringBuilder sb = new StringBuilder();
                for (int i = j; i < data.Length; i++)
                {
                    if (data[j] == allCR && j + 1 < data.Length && data[j + 1] == allLF)
                    {
                        j += 2;
                        break;
                    }
                    sb.Append(data[j]);
                    j++;
                }
                AllLines.Add(sb.ToString());
            } while (j < data.Length);
        }
        /// <summary>
        /// lineIndex advances even past the end, so every further call keeps returning null.
        /// </summary>
        public string GetNextLine()
        {
            if (AllLines.Count > lineIndex)
            {
                string ret = AllLines[lineIndex];
                lineIndex++;
                return ret;
            }
            lineIndex++;
            return null;
        }

        /// <summary>
        /// Reads the next line and splits it into comma separated items, rejoining quoted items that contain commas.
        /// </summary>
        /// <param name="key">Receives the first item of the line.</param>
        /// <param name="dataItems">Receives all items of the line.</param>
        /// <param name="keysLength">The number of header keys, or 0 for a plain split.</param>
        /// <returns>True if a line was read and matches the header.</returns>
        public bool ReadCSVLine(ref string key, ref string[] dataItems, int keysLength)
        {
            key = null;
            if ((line = GetNextLine()) != null) // Input was read; blank lines are allowed
            {
                // Split the string
                splitdata = line.Split(csvsplit);
                key = null;
                if (splitdata != null && splitdata.Length > 0)
                {
                    // With no header count the raw split is used: empty pieces stay null in
                    // dataItems, and the key is set only when the first piece is non-empty.
                    if (keysLength == 0)
                    {
                        dataItems = new string[splitdata.Length];
                        int z = 0;
                        foreach (string s in splitdata)
                        {
                            if (!string.IsNullOrEmpty(s))
                            {
                                if (z == 0)
                                {
                                    key = RemoveQuotes(s);
                                }
                                dataItems[z] = RemoveQuotes(s);
                            }
                            z++;
                        }
                    }
                    else if (splitdata.Length >= keysLength)
                    {
                        // Pieces from one starting with a quote to one ending with a quote are
                        // glued back with commas into the held entry, whose index delta tracks.
                        // For a,"b,c",d the split a, "b, c", d becomes a, "b,c", d, which
                        // RemoveQuotes turns into a, b,c, d. A single piece that both starts and
                        // ends with a quote is kept as one item.
                        List<string> newsplit = new List<string>();
                        int delta = 0;
                        bool hold = false;
                        int holdpos = -1;
                        for (int i = 0; i < splitdata.Length; i++)
                        {
                            if (!hold)
                            {
                                newsplit.Add(splitdata[i]);
                            }
                            if (i < splitdata.Length)
                            {
                                // Rejoin commas
                                if (IsLeadingQuote(splitdata[i]))
                                {
                                    hold = true;
                                    holdpos = delta;
                                    delta--;
                                }
                                else if (hold)
                                {
                                    newsplit[delta] = newsplit[delta] + "," + splitdata[i];
                                    delta--;
                                }
                                if (IsTrailingQuote(splitdata[i]))
                                {
                                    delta++;
                                    hold = false;
                                }
                            }
                            delta++;
                        }
                        dataItems = new string[newsplit.Count];
                        int z = 0;
                        foreach (string s in newsplit)
                        {
                            if (!string.IsNullOrEmpty(s))
                            {
                                if (z == 0)
                                {
                                    key = RemoveQuotes(s);
                                }
                                dataItems[z] = RemoveQuotes(s);
                            }
                            z++;
                        }
                        // Rejoining can shrink the row below the header count, and that mismatch
                        // is reported through LastError.
                        if (dataItems.Length < keysLength)
                        {
                            LastError = "CSV Data Row does not match Header";
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Treats the array as alternating keys and values: the value after the first entry equal
        /// to keyIn is returned, with the +EMPTY+ marker mapped to an empty string. The last entry
        /// is never tested as a key, since no value follows it.
        /// </summary>
        public virtual string GetDataItem(string keyIn, string[] dataItems)
        {
            int l = dataItems.Length - 1;
            for (int i = 0; i < l; i++)
            {
                string tempKey = dataItems[i];
                if (string.Compare(keyIn, tempKey, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (dataItems[i + 1] == "+EMPTY+") return "";
                    return dataItems[i + 1];
                }
            }
            return "";
        }

        public virtual string GetDataItem(string keyIn, string[] dataKeys, string[] dataItems)
        {
            return GetDataItem(keyIn, dataKeys, dataItems, null);
        }

        /// <summary>
        /// Returns null when the row is shorter than the header or the position is out of range;
        /// otherwise returns the item with quotes removed.
        /// </summary>
        public virtual string GetDataItem(int position, string[] dataKeys, string[] dataItems)
        {
            int l = dataKeys.Length;
            if (dataItems.Length < l || position >= dataItems.Length) return null;
            return RemoveQuotes(dataItems[position]);
        }
        /// <summary>
        /// Finds the key in the header and returns the row item at the same index, and a row
        /// shorter than the header gets the default. For a missing key, a null or empty default
        /// gives a [key-not-found:key] marker, a default of null in any case gives an empty string,
        /// and any other default is returned. The three-argument overload passes null, so it yields
        /// the marker.
        /// </summary>
        public virtual string GetDataItem(string keyIn, string[] dataKeys, string[] dataItems, string defaultValue)
        {
            int l = dataKeys.Length;
            if (dataItems.Length < l)
            {
                return defaultValue;
            }

            for (int i = 0; i < l; i++)
            {
                string tempKey = dataKeys[i];
                string tempItem = dataItems[i];
                if (string.Compare(keyIn, tempKey, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return RemoveQuotes(dataItems[i]);
                }
            }
            if (string.IsNullOrEmpty(defaultValue))
            {
                return "[key-not-found:" + keyIn + "]";
            }
            if (string.Compare(defaultValue, "null", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "";
            }
            return defaultValue;
        }

        /// <summary>
        /// When a quote is present, whitespace is trimmed. If the text then starts and ends with a
        /// quote, every quote at either end is stripped, so ""x"" becomes x, while inner quotes
        /// stay. Text without quotes is only trimmed, and null or empty comes back unchanged.
        /// </summary>
        public static string RemoveQuotes(string data)
        {
            if (!string.IsNullOrEmpty(data) && data.Contains("\""))
            {
                data = data.Trim();
                if (data[0] == '\"' && data[data.Length - 1] == '\"')

                {
                    return data.Trim(new char[] { '\"' });
                }
                return data;
            }
            if(!string.IsNullOrEmpty(data)) return data.Trim();
            return data;
        }

        /// <summary>
        /// Whitespace-only input trims to an empty string, not null.
        /// </summary>
        public static string GetTrimmed(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                return data.Trim();
            }
            return null;
        }
        /// <summary>
        /// Both quote tests run on the trimmed piece, so spaces around the quote do not hide it.
        /// </summary>
        public static bool IsLeadingQuote(string data)
        {
            data = GetTrimmed(data);
            if (!string.IsNullOrEmpty(data) && data.Contains("\""))
            {
                if (data[0] == '\"')

                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsTrailingQuote(string data)
        {
            data = GetTrimmed(data);
            if (!string.IsNullOrEmpty(data) && data.Contains("\""))
            {
                if (data[data.Length - 1] == '\"')
                {
                    return true;
                }
            }
            return false;
        }
    }
}
