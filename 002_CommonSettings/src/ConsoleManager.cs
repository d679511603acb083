/*
 * Appends diagnostic lines to a log file chosen by Start: a dated daily file inside a directory,
 * or a given file path, treated as XML when its name contains ".xml". Each write takes the static
 * WriteLock flag, opens an append writer on that path, writes through Log or directly, and
 * releases the flag in a finally block. Most writers do nothing while TraceIsOn is false or before
 * Start. WriteLine drops an immediate repeat, and WriteLineAlways batches lines in a ten-slot
 * buffer that merges back-to-back repeats. For XML files, Start writes the opening root tag and
 * Final the closing one.
 */
using Base;
using CommonSettings.Files;
using System;
using System.Collections;
using System.IO;
using System.Threading;
namespace CommonSettings
{
    public class ConsoleManager
    {
        /// <summary>
        /// Process-wide spin flag shared by every instance: 0 means free, 1 means a writer holds
        /// it. Because it is static, two managers logging to different files still wait on each
        /// other.
        /// </summary>
        public static int WriteLock = 0;
        /// <summary>
        /// Create a new log file each day.
        /// </summary>
        public static ConsoleManager CreateConsoleManager(string path)
        {
            ConsoleManager c = new ConsoleManager();
            c.Start(path);
            return c;
        }

        /// <summary>
        /// True only when Start received a path that is not an existing directory and whose
        /// lowercased text contains ".xml"; it switches Log to raw output and makes Start and Final
        /// write the root tags.
        /// </summary>
        private bool isXML = false;
        /// <summary>
        /// Stays empty until Start runs, and the writers that check it write nothing while it is
        /// empty.
        /// </summary>
        private string currentpath = "";
        /// <summary>
        /// Parallel ten-slot buffers for WriteLineAlways, indexed together: the formatted text, the
        /// raw text used to detect repeats, and how many times it arrived. They are created on the
        /// first buffered call.
        /// </summary>
        private string[] lastMessages = null;
        private string[] lastMessageKeys = null;
        private int[] lastMessageCounts = null;
        /// <summary>
        /// Cleared on new day start.
        /// </summary>
        public int DayOfYear;
        /// <summary>
        /// Last text passed to WriteLine, compared case-insensitively to skip an immediate repeat.
        /// </summary>
        private string lastMessage = "";

        /// <summary>User turn on/off - monitor with ALIVE for performance testing.</summary>
        public bool TraceIsOn = true;

        public ConsoleManager()
        {
        }
        /// <summary>
        /// New instance.
        /// </summary>
        public void Start(string path)
        {
            // Records the day on which the file name below is built; the name itself does not
            // change until Start runs again.
            DayOfYear = DateTime.Now.DayOfYear;
            // default
            if (string.IsNullOrEmpty(path))
            {
                // With no path given, the log directory comes from the platform and is created if
                // missing, so the directory branch below then builds a daily file name and isXML
                // stays false.
                path = Platform.Execute(Task.GetLogDirectory);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            // current
            if (Directory.Exists(path))
            {
                // The name is the four-digit year, two-digit month and two-digit day followed by
                // "-log.txt"; month 3 and day 5 give "0305-log.txt" after the year, placed inside
                // the directory.
                this.currentpath = string.Format("{0}{1}{2}", path, Path.DirectorySeparatorChar,
                    DateTime.Now.Year.ToString()
                    + DateTime.Now.Month.ToString("00")
                    + DateTime.Now.Day.ToString("00") + "-log.txt");
            }
            else
            {
                // Any other path is used as the file itself; a name containing ".xml" in any
                // letter case selects XML mode.
                this.isXML = path.ToLower().Contains(".xml");
                this.currentpath = path;
            }

            // Capture now
            if (isXML)
            {
                try
                {
                    // Writes the declaration and opening root tag raw, with no timestamp, because
                    // XML mode in Log skips formatting. If the lock times out the header is not
                    // written.
                    if (this.Lock(true))
                    {
                        using (StreamWriter w = CommonSettings.Files.DocManagerBase.GetAppendStreamWriter(currentpath))
                        {
                            ConsoleManager.Log("<?xml version=\"1.0\" encoding=\"utf-8\"?><Logs>", w, isXML);
                            w.Close();
                        }
                    }
                }
                finally
                {
                    this.Lock(false);
                }
            }
        }
        /// <summary>
        /// Stop
        /// </summary>
        public void Final()
        {
            // Only XML-mode logs get the closing root tag; for plain text logs Final does nothing.
            if (isXML)
            {
                try
                {
                    if (this.Lock(true))
                    {
                        using (StreamWriter w = CommonSettings.Files.DocManagerBase.GetAppendStreamWriter(currentpath))
                        {
                            w.Write("\r\n");
                            ConsoleManager.Log("</Logs>", w, isXML);
                            w.Close();
                        }
                    }
                }
                finally
                {
                    this.Lock(false);
                }
            }
        }
        /// <summary>
        /// Start the session output.
        /// </summary>
        public void WriteWelcomeMessage()
        {
            // Writes only when tracing is off, and passes force so WriteLines does not drop the
            // lines; with tracing on nothing is written here.
            if (!this.TraceIsOn)
            {
                this.WriteLines(new string[]
                {
                    "Diagnostic Logging is OFF",
                    "(See: devices.config.xml: LogCutStatistics",
                }, true);
            }
        }

        /// <summary>>
        /// New event starts each time the exe event handler is called.
        /// </summary>
        public void WriteLinesToolLogOnly(string reason, string fileName, ArrayList data)
        {
            if (this.TraceIsOn)
            {
                if (!string.IsNullOrEmpty(currentpath))
                {
                    try
                    {
                        if (this.Lock(true))
                        {
                            using (StreamWriter w = CommonSettings.Files.DocManagerBase.GetAppendStreamWriter(currentpath))
                            {
                                w.Write("\r\n");
                                // Opens a Log element carrying the reason, file name and time; in
                                // plain text mode this tag and every line after it get their own
                                // timestamp prefix from Log.
                                ConsoleManager.Log(string.Format("<Log event=\"{0}\" file=\"{1}\" datetime=\"{2} {3}\">",
                                    reason, fileName, DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString()), w, isXML);

                                // Two passes over data: first the entries containing Shape="
                                // followed by the file name without folder or extension, then all
                                // the rest, so entries for this file come first. For "part.dxf"
                                // the test looks for Shape="part, which also matches
                                // Shape="part2". Each item must be a non-null string or the loop
                                // throws.
                                foreach (string s in data)
                                {
                                    if (s.Contains("Shape=\"" + Path.GetFileNameWithoutExtension(fileName)))
                                    {
                                        w.Write("\r\n");
                                        ConsoleManager.Log(s, w, isXML);
                                    }
                                }
                                foreach (string s in data)
                                {
                                    if (!s.Contains("Shape=\"" + Path.GetFileNameWithoutExtension(fileName)))
                                    {
                                        w.Write("\r\n");
                                        ConsoleManager.Log(s, w, isXML);
                                    }
                                }


                                w.Write("\r\n");
                                ConsoleManager.Log("</Log>", w, isXML);
                                w.Close();
                            }
                        }
                    }
                    finally
                    {
                        this.Lock(false);
                    }
                }
            }
        }

        /// <summary>
        /// Combine keyvaue pair as message
        /// </summary>
        public void WriteLineFormat(string command, string data)
        {
            // Writes "command, data" as one line through WriteLine, so it is also skipped when it
            // equals the previous line.
            if (this.TraceIsOn)
            {
                WriteLine(string.Format("{0}, {1}", command, data));
            }
        }
        /// <summary>
        /// Combine keyvaue pair as message
        /// </summary>  
        public void WriteLinesFormat(string[] formatStringAndDataList)
        {
            // Items are taken in pairs; with an odd count the last pass reads past the end, and
            // the catch stores the unpaired last item on its own.
            string[] output = new string[(formatStringAndDataList.Length + 1) / 2];
            int ix = 0;
            // Example: five items a, 1, b, 2, c give three lines "a, 1", "b, 2" and "c".
            for (int n = 0; n < formatStringAndDataList.Length; n = n + 2)
            {
                try
                {
                    output[ix] = string.Format("{0}, {1}", formatStringAndDataList[n], formatStringAndDataList[n + 1]);
                }
                catch
                {
                    output[ix] = formatStringAndDataList[n];
                }
                ix++;
            }
            // Calls WriteLines without force, so nothing is written while tracing is off.
            WriteLines(output);
        }
        /// <summary>
        /// Combine keyvaue pair as message
        /// </summary>  
        public void WriteLines(params string[] data)
        {
            WriteLines(data, false);
        }
        /// <summary>
        /// Combine keyvaue pair as message
        /// </summary>  
        public void WriteLines(string[] data, bool force)
        {
            // Force bypasses TraceIsOn; an empty path or a null array still writes nothing.
            if (this.TraceIsOn || force)
            {
                // Code here to write to file opened...
                if (!string.IsNullOrEmpty(currentpath))
                {
                    if (data != null)
                    {
                        try
                        {
                            if (this.Lock(true))
                            {
                                using (StreamWriter w = CommonSettings.Files.DocManagerBase.GetAppendStreamWriter(currentpath))
                                {
                                    foreach (string s in data)
                                    {
                                        // Always uses plain text formatting, even for an XML-mode
                                        // file, so each line gets the timestamp prefix and a "
                                        // <br/>" suffix.
                                        ConsoleManager.Log(s + " <br/>", w);
                                    }
                                    w.Close();
                                }
                            }
                        }
                        finally
                        {
                            this.Lock(false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Consolidate frequency. A statistical result or warning.
        /// </summary>
        public void WriteLineAlways(string data)
        {
            // The one-argument form flushes at once, so this text and anything already buffered
            // are written now.
            WriteLineAlways(data, true);
        }
        /// <summary>
        /// Consolidate frequency. A statistical result or warning.
        /// </summary>
        public void WriteLineAlways(string data, bool flushNow)
        {
            if (!this.TraceIsOn)
            {
                return;
            }
            // First call: with flushNow the text goes straight to WriteLine with duplicates
            // allowed and no buffer is made; otherwise the buffer is created and the text is
            // stored in slot 0 as given, unformatted and with no key, so a later repeat is not
            // merged into it.
            if (lastMessages == null)
            {
                if (flushNow)
                {
                    WriteLine(data, true);
                    return;
                }
                lastMessages = new string[10];
                lastMessageKeys = new string[10];
                lastMessageCounts = new int[10];
                lastMessages[0] = data;
                lastMessageCounts[0] = 1;
                return;
            }
            bool wasFound = false;
            // Scans slots 0 to 8 for the first empty one; slot 9 is kept for the overflow case
            // below. If the slot before it holds the same text ignoring case, its count grows
            // instead, so only back-to-back repeats merge: A, A, B, A buffer as A (count 2), B, A.
            for (int n = 0; n < lastMessages.Length - 1; n++)
            {
                if (string.IsNullOrEmpty(lastMessages[n]))
                {
                    if (n > 0)
                    {
                        // For example a stored key "Timeout" and new data "TIMEOUT" match, and
                        // that slot's count goes from 1 to 2.
                        if (string.Compare(lastMessageKeys[n - 1], data, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            lastMessageCounts[n - 1] += 1; // Just add
                            wasFound = true;
                        }
                    }
                    if (wasFound)
                    {
                        break;
                    }
                    wasFound = true;
                    lastMessageKeys[n] = data;
                    lastMessages[n] = GetFormattedMessage(data);
                    lastMessageCounts[n] = 1;
                    break;
                }
            }
            // A flush happens when asked, or when no free slot is left. It writes the filled slots,
            // adds a count suffix for repeats, then empties the buffer.
            if (flushNow || !wasFound)
            {
                if (!wasFound)
                {
                    // With slots 0 to 8 full, the new text goes into slot 9 so the flush writes it
                    // along with the rest.
                    lastMessages[lastMessages.Length - 1] = GetFormattedMessage(data);
                }
                try
                {
                    if (this.Lock(true))
                    {
                        using (StreamWriter w = CommonSettings.Files.DocManagerBase.GetAppendStreamWriter(currentpath))
                        {
                            for (int n = 0; n < lastMessages.Length; n++)
                            {
                                // Counts above 1 get a suffix, so a line merged three times ends
                                // in " Count:3<br/>". Lines are written directly, not through Log,
                                // so each keeps the timestamp taken when it was buffered.
                                string count = lastMessageCounts[n] > 1 ? " Count:" + lastMessageCounts[n] : "";
                                if (!string.IsNullOrEmpty(lastMessages[n]))
                                {
                                    w.Write("\r\n" + lastMessages[n] + count + "<br/>");
                                }
                                // Clearing happens inside the locked block; if the lock times out
                                // nothing is written and the buffer keeps its contents.
                                lastMessageKeys[n] = lastMessages[n] = null;
                                lastMessageCounts[n] = 0;
                            }
                            w.Flush();
                            w.Close();
                        }
                    }
                }
                finally
                {
                    this.Lock(false);
                }
            }
        }

        /// <summary>
        /// Send single line to log. Use new ctor for better control of file updates.
        /// </summary>
        public void WriteLine(string data)
        {
            WriteLine(data, false);
        }
        /// <summary>
        /// Send single line to log. Use new ctor for better control of file updates.
        /// </summary>
        public void WriteLine(string data, bool allowDuplicates)
        {
            if (this.TraceIsOn)
            {
                // Code here to write to file opened...
                if (!string.IsNullOrEmpty(currentpath))
                {
                    // Case-insensitive match against the last line: "Saved" followed by "SAVED"
                    // writes only the first unless allowDuplicates is true.
                    if (allowDuplicates || string.Compare(data, lastMessage, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        try
                        {
                            // Updated before taking the lock, so a line dropped by a lock timeout
                            // still suppresses its next repeat.
                            lastMessage = data;
                            if (this.Lock(true))
                            {
                                using (StreamWriter w = CommonSettings.Files.DocManagerBase.GetAppendStreamWriter(currentpath))
                                {
                                    ConsoleManager.Log(data + "<br/>", w);
                                    w.Close();
                                }
                            }
                        }
                        finally
                        {
                            this.Lock(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lock(true) tries to swap the flag from 0 to 1 up to ten times, sleeping 50 ms and
        /// calling Platform.DoEvents between tries, about half a second in all, and returns true
        /// once taken. Lock(false) sets the flag to 0 and returns true.
        /// </summary>
        public bool Lock(bool lockNow)
        {
            if (lockNow)
            {
                int count = 0;
                count = 0;
                while (count < 10)
                {
                    if (Interlocked.Exchange(ref ConsoleManager.WriteLock, 1) == 0)
                    {
                        break;
                    }
                    Thread.Sleep(50);
                    Platform.DoEvents();
                    count++;
                }
                // After ten failed tries the flag is forced back to 0 and false is returned, so
                // this caller skips its write while later callers can take the lock.
                if (count == 10)
                {
                    Interlocked.Exchange(ref ConsoleManager.WriteLock, 0);
                    return false; // timed out
                }
            }
            else
            {
                Interlocked.Exchange(ref ConsoleManager.WriteLock, 0);
            }
            return true;
        }

        /// <summary>
        /// Log the output.
        /// </summary>
        public static void Log(string logMessage, TextWriter w)
        {
            Log(logMessage, w, false);
        }
        /// <summary>
        /// Log the output.
        /// </summary>
        public static void Log(string logMessage, TextWriter w, bool xml)
        {
            // Plain mode starts a new line and adds the timestamp prefix; XML mode writes the text
            // exactly as given. Flushing after each message pushes it to the stream before the
            // writer closes.
            if (!xml)
            {
                w.Write("\r\n");
                w.Write(ConsoleManager.GetFormattedMessage(logMessage));
            }
            else
            {
                w.Write(logMessage);
            }
            w.Flush();
        }

        /// <summary>
        /// The prefix is long time, long date and the managed thread id padded to three digits,
        /// then the text; thread 7 and text "Saved" give "&lt;time&gt; &lt;date&gt;, 007, Saved".
        /// </summary>
        public static string GetFormattedMessage(string data)
        {
            return string.Format("{0} {1}, {2:000}, {3}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString(), Thread.CurrentThread.ManagedThreadId, data);
        }

        /// <summary>
        /// Takes a message and returns without writing anything.
        /// </summary>
        public static void LogDebug(string logMessage)
        {
        }

        public static void DumpLog(StreamReader r)
        {
        }
    }
}
