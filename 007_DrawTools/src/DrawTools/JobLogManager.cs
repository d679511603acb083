/*
 * Builds a job log as a list of text lines written while files are opened or merged. It also
 * counts warnings, maps requested font family names to installed ones, and holds a separate set of
 * post-back messages that a caller collects once. The WriteLine overloads, StartLine, WriteLines
 * and WriteTabbedDateLine each add new lines, while Write extends the last line. WarningCount is
 * reset by Start, StartLine and WriteLines, and raised by the overloads that take a bool and by
 * every missing font. _Length counts written characters and is reset, together with the last
 * support file, only by Clear.
 */
namespace DrawTools
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Base.Acad;
    using Base.Drawing;
    using ResourcesBase;
    using Base;

    /// <summary>
    /// The JobLog Messages Manager.
    /// <para>
    /// This class manages messages logged while opening or merging files,
    /// missing font warnings and post back messages.
    /// </para>
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class JobLogManager : IDisposable
    {
        /// <summary>
        /// Log lines in order; Write appends to the final entry instead of adding a new one.
        /// </summary>
        private ArrayList lines = new ArrayList();

        /// <summary>
        /// The warning count
        /// </summary>
        public int WarningCount;
        /// <summary>
        /// The length of all text
        /// </summary>
        private int _Length;
        /// <summary>
        /// The last support file logged
        /// </summary>
        private string _lastSupportFile;
        
        /// <summary>
        /// Valid font names
        /// </summary>
        private Dictionary<string, string> ValidFonts = new Dictionary<string, string>();
        /// <summary>
        /// Filled from the font manager in the constructor; VerifyFontFamily falls back to it for
        /// any family it cannot match.
        /// </summary>
        private string DefaultFontFamilyName = "";
        /// <summary>
        /// Pending post-back messages; null means none are waiting.
        /// </summary>
        private string[] PostBackMessageLogData;

        /// <summary>
        /// Create the message list and load the valid font names.
        /// </summary>
        public JobLogManager()
        {
            // The using block disposes the font manager once the default family and the family
            // names have been read.
            using (FontManager FM = Platform.GetFontManager())
            {
                DefaultFontFamilyName = FM.GetDefaultFamily();
                ArrayList list1 = FM.GetFamilyNames();
                if (list1 != null)
                {
                    foreach (string s2 in list1)
                    {
                        // Keys are lower-cased so lookups ignore case, while values keep the
                        // installed spelling; of two names differing only in case, the first one
                        // listed wins.
                        if (!ValidFonts.ContainsKey(s2.ToLower()))
                            ValidFonts.Add(s2.ToLower(), s2);
                    }
                }
                // The default family is made a valid key so that VerifyFontFamily accepts it
                // directly.
                if (!ValidFonts.ContainsKey(DefaultFontFamilyName.ToLower()))
                    ValidFonts.Add(DefaultFontFamilyName.ToLower(), DefaultFontFamilyName);
            }
        }

        /// <summary>
        /// Log each support file use.
        /// </summary>
        /// <param name="fileName">file name</param>
        public void LogSupportFileUse(string fileName)
        {
            // Logs a file only when it differs from the last one logged, or when nothing has been
            // written since Clear, so a run of uses of one file gives one line; for example, uses
            // of a, a, b log a and then b.
            if (_Length == 0 || this._lastSupportFile == null || this._lastSupportFile!=fileName)
            {
                // Passing true makes WriteLine treat "mc.Support.File" as a resource key and put
                // fileName into its placeholder or after it.
                this.WriteLine("mc.Support.File", fileName, true);
                this._lastSupportFile = fileName;
            }
        }
        
        /// <summary>
        /// Log the settings used when opening or merging a support file type.
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="type">support file type</param>
        /// <param name="messages">values to log</param>
        public void LogOpenMergeMessages(string fileName, string type, string [] messages)
        {
            // Each type logs fixed timestamped lines. "sym" reads messages[0] and messages[1],
            // "lin" reads messages[0], "ttl" ignores messages, and any other type logs nothing.
            if (type == "sym")
            {
                WriteTabbedDateLine(type + " Break Radius: " + messages[0]);
                WriteTabbedDateLine(type + " ...Scaleable: " + messages[1]);
            }
            else if (type == "lin")
            {
                WriteTabbedDateLine(type + " Length: " + messages[0]);
            }
            else if (type == "ttl")
            {
                WriteTabbedDateLine(type + " Text Scale: Use a scale of 1.");
                WriteTabbedDateLine(type + " Insert Code: IP");
                WriteTabbedDateLine(type + " Border Layer: BORDER");
                WriteTabbedDateLine(type + " Window Layer: WINDOW");
                WriteTabbedDateLine(type + " North Point Layer: NORTH");
            }
        }

        /// <summary>
        /// Add an error footer lines after the end of a file open or merge task.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="highpoint">Point identifier for the highest point.</param>
        /// <param name="nextpoint">Next Point identifier</param>
        public void FinishFileOpenMerge(string fileName, uint highpoint, uint nextpoint)
        {
            // With no warnings, " Done." is appended to the current last line rather than added as
            // a new one. One warning and several warnings use separate resource strings, and only
            // the latter is given the count.
            if (WarningCount == 0) Write(" " + PDN_Resources.GetStringCommon("Done") + ".");
            else if (WarningCount == 1) WriteLine(string.Format(PDN_Resources.GetString("mc.File.Open.Error.One"), fileName));
            else WriteLine(string.Format(PDN_Resources.GetString("mc.File.Open.Error.Many"), fileName, WarningCount));
            WriteLine(string.Format(PDN_Resources.GetString("mc.Last.Point"), highpoint));
            WriteLine(string.Format(PDN_Resources.GetString("mc.Entry.Point.No"), nextpoint));
        }

        /// <summary>
        /// Verify that a font family exists on this computer.
        /// </summary>
        /// <param name="family">font family name</param>
        /// <param name="text">text string to report if the font is missing.</param>
        /// <returns></returns>
        public string VerifyFontFamily(string family, string text)
        {
            // Every name checked is cached, so each family is resolved, and a missing one warned
            // about, only once. For example, "Arial_Narrow" misses as "arial_narrow", "arial
            // narrow" is tried next, and if that is installed its name is cached under both keys
            // and returned.
            string lcFamily = family.ToLower();
            if (ValidFonts.ContainsKey(lcFamily))
            {
                return ValidFonts[lcFamily];
            }
            else
            {
                if (lcFamily.Contains("_"))
                {
                    string transFamily = lcFamily.Replace('_', ' ');
                    if (this.ValidFonts.ContainsKey(transFamily))
                    {
                        ValidFonts.Add(lcFamily, ValidFonts[transFamily]);
                        return ValidFonts[transFamily];
                    }
                }
                // An unmatched family is cached to the default and logged as a warning, which
                // raises WarningCount.
                ValidFonts.Add(lcFamily, DefaultFontFamilyName);
                WriteLine(true, "Missing Font: " + family + " Text: "+text+" Used: "+DefaultFontFamilyName);
                return DefaultFontFamilyName;
            }
        }

        /// <summary>
        /// Clear the list of messages.
        /// </summary>
        public void ClearPostBackMessages()
        {
            PostBackMessageLogData = null;
        }

        /// <summary>
        /// Copy the list of messages.
        /// </summary>
        public string [] CopyMessages()
        {
            // Copies element by element into a new array, so clearing or replacing the stored
            // array leaves the returned one intact.
            if (this.PostBackMessageLogData != null)
            {
                int i = 0;
                string[] messages = new string[this.PostBackMessageLogData.Length];
                foreach(string s in this.PostBackMessageLogData)
                {
                    messages[i] = s;
                    i++;
                }
                return messages;
            }
            return null;
        }

        /// <summary>
        /// Return the messages to the caller.
        /// </summary>
        /// <returns>array of messages in an array of strings</returns>
        public string[] GetPostBackMessages()
        {
            if (this.PostBackMessageLogData != null)
            {
                // Copying and then clearing hands each message set to one GetPostBackMessages call
                // only; the method returns null when nothing is pending.
                string[] messages = CopyMessages();
                ClearPostBackMessages();
                return messages;
            }
            return null;
        }

        public void AddPostBackMessage(string msg) { AddPostBackMessage(msg, false); } 
        
        /// <summary>
        /// Stores the given array itself, not a copy; null leaves the current messages in place.
        /// </summary>
        public void AddPostBackMessage(string[] msgdata)
        {
            if (msgdata != null)
            {
                this.PostBackMessageLogData = msgdata;
            }
        }

        public void AddPostBackMessage(string msg, string msg2) { AddPostBackMessage(msg, msg2, false); }

        public void AddPostBackMessage(string msg, bool log)
        {
            // The clear step makes the data null, so the stored messages are always replaced by a
            // one-element array holding msg; with log true, msg is also appended to the last log
            // line.
            this.ClearPostBackMessages();
            if (PostBackMessageLogData == null)
            {
                PostBackMessageLogData = new string[]
                {
                     msg
                };
                if (log) { this.Write(msg); }
            }
        }
        public void AddPostBackMessage(string msg, string msg2, bool log)
        {
            // Same as the single-message form, but stores msg and msg2 as two elements and, when
            // logging, appends both to the last line.
            this.ClearPostBackMessages();
            if (PostBackMessageLogData == null)
            {
                PostBackMessageLogData = new string[]
                {
                     msg, msg2
                };
                if (log) { Write(msg); Write(msg2); }
            }
        }

        public void Dispose()
        {
            this.Clear();
            ValidFonts.Clear();
        }

        /// <summary>
        /// Counts lines, not characters; the character total is kept in _Length.
        /// </summary>
        public int Length
        {
            get { return lines.Count; }
        }

        /// <summary>
        /// Resetting _Length and the last support file makes the next LogSupportFileUse log again;
        /// WarningCount is left unchanged.
        /// </summary>
        public void Clear()
        {
            lines.Clear();
            _Length = 0;
            _lastSupportFile = null;
        }

        /// <summary>
        /// Raises WarningCount, then writes data as a new line with the " ..." prefix.
        /// </summary>
        public void WriteLine(bool warn, string data)
        {
            WarningCount++;
            WriteLine(data);
        }
        
        /// <summary>
        /// Resets the warning count, adds an empty separator line, then adds each entry with a
        /// single-space prefix; null or empty entries are skipped.
        /// </summary>
        public void WriteLines(string[] data)
        {
            this.Start();
            lines.Add("");
            foreach (string data2 in data)
            {
                WriteLine(data2, " ");
            }
        }

        public void WriteLine(string data)
        {
            WriteLine(data, " ...");
        }

        public void WriteLine(string data, string prefix) { WriteLine(data, prefix, false); }
        
        /// <summary>
        /// Null or empty data adds nothing. Without formatOrPrefix the line is prefix followed by
        /// data. With it, data is a resource key: if the resource text contains "{", prefix fills
        /// its placeholders; otherwise the line is the text, a space and prefix. If that throws,
        /// the key, the text and prefix are joined with spaces. Example: resource "File: {0}" with
        /// prefix "a.dat" gives "File: a.dat".
        /// </summary>
        public void WriteLine(string data, string prefix, bool formatOrPrefix)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (! formatOrPrefix)
                {
                    lines.Add(prefix + data);
                    _Length += (prefix.Length + data.Length);
                    return;
                }
                string outputData = "";
                bool flag = true;
                if (string.IsNullOrEmpty(data))
                {
                    flag = false;
                    outputData = prefix;
                }
                else if (!string.IsNullOrEmpty(data))
                {
                    flag = false;
                    string tmpPrefix = ResourcesBase.PDN_Resources.GetString(data);
                    try
                    {
                        if (tmpPrefix.Contains("{"))
                        {
                            outputData = string.Format(tmpPrefix, prefix);
                        }
                        else
                        {
                            outputData = tmpPrefix + " " + prefix;
                        }
                    }
                    catch
                    {
                        outputData = data + " " + tmpPrefix + " " + prefix;
                    }
                }
                if (flag)
                {
                    outputData = ResourcesBase.PDN_Resources.GetString(data);
                }
                lines.Add(outputData);
                _Length += outputData.Length;
            }
        }
        
        /// <summary>
        /// The timestamp is DateTime.Now in the current culture's format followed by a tab. Each
        /// '?' in data becomes a tab, one character for one, so the length count still matches.
        /// </summary>
        public void WriteTabbedDateLine(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                string prefix = " ";
                DateTime dtm = DateTime.Now;
                string prefixDate = prefix + dtm.ToString() + "\t";
                lines.Add(prefixDate + data.Replace('?', '\t'));
                _Length += (prefixDate.Length + data.Length);
            }
        }
        
        public void Start()
        {
            WarningCount = 0;
        }

        /// <summary>
        /// Resets the warning count and starts a block: a blank line, a timestamp line, another
        /// blank line, then data with a single-space prefix.
        /// </summary>
        public void StartLine(string data)
        {
            Start();
            lines.Add(" ");
            lines.Add(DateTime.Now.ToString());
            lines.Add(" ");
            WriteLine(data, " ");
        }

        public void Write(bool warn, string data)
        {
            WarningCount++;
            Write(data);
        }
        
        /// <summary>
        /// Appends data to the last line; an empty log gets a new line with a leading space.
        /// Example: last line " Opening x" plus " Done." becomes " Opening x Done.".
        /// </summary>
        public void Write(string data)
        {
            if (lines.Count > 0)
            {
                string text = lines[lines.Count - 1]?.ToString() + data;
                lines[lines.Count - 1] = text;
            }
            else
            {
                lines.Add(" " + data);
            }
            _Length += data.Length;
        }

        /// <summary>
        /// Each line, including the last, is followed by the newline that AppendLine adds.
        /// </summary>
        public string GetLinesText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string linein in lines)
            {
                sb.AppendLine(linein);
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Replaces the target list's contents with a copy of the current lines.
        /// </summary>
        public void GetLines(ArrayList data)
        {
            data.Clear();
            foreach (string linein in lines)
            {
                data.Add(linein);
            }
        }
        
        /// <summary>
        /// New lines go before the existing ones: existing [a, b] with data [x] gives [x, a, b];
        /// _Length is not changed.
        /// </summary>
        public void SetLines(ArrayList data)
        {
            string[] linesOld = null;
            int lineCount = 0;
            if (lines.Count > 0)
            {
                linesOld = new string[lines.Count];
                foreach(string s in lines) { linesOld[lineCount++] = s; }
            }
            lines.Clear();
            foreach (string input in data)
            {
                lines.Add(input);
            }
            for (int i = 0; i < lineCount;i++) { lines.Add(linesOld[i]); }
        }
    }
}
