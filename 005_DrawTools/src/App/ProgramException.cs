/*
 * Writes a crash report for an exception and, unless asked to stay quiet, tells the user where the
 * report went. UnhandledException opens a writer on a log file under the platform's documents
 * folder and hands it to WriteCrashLog. WriteCrashLog writes a localized preamble, a block of
 * application, runtime and locale details, the program path, then the exception text and any
 * loader exceptions it carries. Most details are collected inside their own try, so a failing
 * lookup usually costs only that one value. startupTime is shared state that has to be set at
 * start-up for the uptime line to mean anything.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Runtime.Remoting;
using System.Security.Principal;
using Microsoft.Win32;

using Base = JaltaRa;
using Helpers = ControlManager;
using ControlBase;
using CommonSettings.Files;

namespace DrawTools.App
{
    public static class ProgramException
    {
        /// <summary>
        /// Uptime is DateTime.Now minus this value. If nothing assigns it, it stays at
        /// DateTime.MinValue and the reported uptime spans from year one.
        /// </summary>
        public static DateTime startupTime;

        /// <summary>
        /// The log is written before any message is shown, so the report exists even if the message
        /// box fails. quiet skips the message, and on Android the message is skipped even when
        /// quiet is false.
        /// </summary>
        public static void UnhandledException(Exception ex,
            bool quiet)
        {

            string logPath = Path.Combine(Base.Platform.MyDocumentsPath, "valroNia-Crash.log");
            using (StreamWriter stream = DocManagerBase.GetAppendStreamWriter(logPath))
            {
                // AutoFlush sends each WriteLine to the file at once, so lines written before a
                // later failure inside WriteCrashLog are kept.
                stream.AutoFlush = true;
                WriteCrashLog(ex, stream);
                stream.Close();
            }

            if (quiet == false)
            {
                if (!Base.Platform.IsAndroid)
                {
                    string fmt;

                    try
                    {
                        // The resource lookup may be missing or may itself be what broke, so any
                        // exception falls back to the built-in English format.
                        fmt = ResourcesBase.PDN_Resources.GetString("Startup.UnhandledError.Format");
                    }

                    catch (Exception)
                    {
                        fmt = "There was an unhandled error, and the application must be closed. Refer to the file '{0}', in your data folder, for more information. Email: {1}";
                    }
                    // Placeholder 0 gets the log file name and placeholder 1 the contact address.
                    // The full path is appended after the formatted text so the user sees exactly
                    // where the file is.
                    Base.MessageBox.Show(string.Format(fmt, "valroNia-Crash.log", " support@crashlog.example ") + " " + logPath);
                }
            }
        }

        /// <summary>
        /// Builds the report text in memory only. With a null exception the details section reads
        /// "(null)", and the StringWriter collects the text instead of a file.
        /// </summary>
        private static string GetCrashLogHeader()
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            WriteCrashLog(null, sw);
            return sb.ToString();
        }

        /// <summary>
        /// Works on any TextWriter, so the same layout serves both the log file and the in-memory
        /// header. The order is fixed: preamble, info lines, program path, exception details, then
        /// a separator line that closes the report.
        /// </summary>
        private static void WriteCrashLog(Exception ex, TextWriter stream)
        {
            string preambleFmt;
            try
            {
                preambleFmt = ResourcesBase.PDN_Resources.GetString("CrashLog.HeaderText.Format");
            }

            catch (Exception ex2)
            {
                // The fallback keeps the lookup failure text inside the preamble, so the log shows
                // why the localized header was missing.
                preambleFmt = "This text file was created because the program crashed. Please e-mail this file to {0} so we can diagnose and fix the problem., --- Exception while calling Resources.GetString(\"CrashLog.HeaderText.Format\"): " + ex2.ToString() + Environment.NewLine;
            }

            string preamble;

            // string.Format throws a FormatException when the format holds braces that are not
            // valid placeholders. The resource text or the appended exception text can contain
            // such braces, and the preamble then becomes an empty line instead of stopping the
            // report.
            try
            {
                    preamble = string.Format(preambleFmt, " support@crashlog.example ");
            }

            catch (Exception)
            {
                preamble = string.Empty;
            }
            stream.WriteLine(preamble);

            // Every field starts as "err", so any value the gathering block never reaches is still
            // printed with a marker rather than left out.
            string appVersion = "err";
            string appBuild = "err";
            string timeOfCrash = "err";
            string appUptime = "err";
            string osVersion = "err";
            string osRevision = "err";
            string osType = "err";
            string processorNativeArchitecture = "err";
            string fxVersion = "err";
            string processorArchitecture = "err";
            string cpuName = "err";
            string cpuSpeed = "err";
            string cpuStepping = "err";
            string cpuCount = "err";
            string physMem = "err";
            string tabletPC = "err";
            string localeName = "err";

            // The inner tries isolate single lookups, and this outer one catches what is not
            // wrapped, such as the build date call. For example, if GetLongBuildDate throws,
            // timeOfCrash, uptime and every later field keep "err", and the failure line is
            // written before the field lines.
            try
            {
                try
                {
                    appVersion = Base.Platform.Execute(Base.Task.GetFullAppName);
                }

                catch (Exception ex2)
                {
                    // Falls back to the plain product version with the failure text attached, so
                    // the version line still carries a version when only the full-name lookup
                    // failed.
                    appVersion = Base.Platform.ProductVersion + ", --- Exception while calling Base.GetFullAppName(): " + ex2.ToString() + Environment.NewLine;
                }

                appBuild = ResourcesBase.PDN_Resources.GetLongBuildDate();

                try
                {
                    timeOfCrash = DateTime.Now.ToString();
                }

                catch (Exception ex2)
                {
                    timeOfCrash = "--- Exception while populating timeOfCrash: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    appUptime = (DateTime.Now - startupTime).ToString();
                }

                catch (Exception ex2)
                {
                    appUptime = "--- Exception while populating appUptime: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    osVersion = Environment.OSVersion.Version.ToString();
                }

                catch (Exception ex2)
                {
                    osVersion = "--- Exception while populating osVersion: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    osRevision = "Unknown";
                }

                catch (Exception ex2)
                {
                    osRevision = "--- Exception while populating osRevision: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    osType = "Unknown";
                }

                catch (Exception ex2)
                {
                    osType = "--- Exception while populating osType: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    processorNativeArchitecture = "Unknown";
                }

                catch (Exception ex2)
                {
                    processorNativeArchitecture = "--- Exception while populating processorNativeArchitecture: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    fxVersion = Environment.Version.ToString();
                }

                catch (Exception ex2)
                {
                    fxVersion = "--- Exception while populating fxVersion: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    processorArchitecture = "Unknown";
                }

                catch (Exception ex2)
                {
                    processorArchitecture = "--- Exception while populating processorArchitecture: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    cpuName = "Unknown";
                }

                catch (Exception ex2)
                {
                    cpuName = "--- Exception while populating cpuName: " + ex2.ToString() + Environment.NewLine;
                }

                try
                {
                    // Puts the resource set's culture beside the current culture and UI culture,
                    // e.g. "pdnr.c: en-US, cc: en-GB, cuic: en-US". This shows when the text
                    // language differs from the formatting culture.
                    localeName = "pdnr.c: " + ResourcesBase.PDN_Resources.Culture.Name +
                        ", cc: " + CultureInfo.CurrentCulture.Name +
                        ", cuic: " + CultureInfo.CurrentUICulture.Name;
                }

                catch (Exception ex2)
                {
                    localeName = "--- Exception while populating localeName: " + ex2.ToString() + Environment.NewLine;
                }

                tabletPC = "no";
            }

            catch (Exception ex2)
            {
                stream.WriteLine("Exception while gathering app and system info: " + ex2.ToString());
            }

            stream.WriteLine("Application version: " + appVersion);
            stream.WriteLine("Application release: " + appBuild);
            stream.WriteLine("Time of crash: " + timeOfCrash);
            stream.WriteLine("Application uptime: " + appUptime);
            // osRevision is dropped when empty so no stray space appears. With the values set
            // above, a line reads like "OS Version: 10.0.19045.0 Unknown Unknown Unknown".
            stream.WriteLine("OS Version: " + osVersion + 
                (string.IsNullOrEmpty(osRevision) ? "" : " " + osRevision) + 
                " " + osType + " " + processorNativeArchitecture);
            stream.WriteLine( ".NET Framework version: " + fxVersion + " " + processorArchitecture);
            stream.WriteLine("Processor: " + cpuSpeed + " \"" + cpuName + "\" " + cpuStepping + " " + cpuCount);
            stream.WriteLine("Physical memory: " + physMem);
            stream.WriteLine("Tablet PC: " + tabletPC);
            stream.WriteLine("Locale: " + localeName);
            stream.WriteLine();
            stream.WriteLine("Program Path: " + Base.Platform.Execute(Base.Task.GetAppPath));
            stream.WriteLine();
            stream.WriteLine("Exception details:");

            if (ex == null)
            {
                stream.WriteLine("(null)");
            }
            else
            {
                stream.WriteLine(ex.ToString());

                Exception[] loaderExceptions = null;

                // A type load failure keeps its causes in LoaderExceptions, so they are written
                // one by one below the main exception. Entries in that array can be null, hence
                // the "(null)" check.
                if (ex is ReflectionTypeLoadException)
                {
                    loaderExceptions = ((ReflectionTypeLoadException)ex).LoaderExceptions;
                }

                if (loaderExceptions != null)
                {
                    for (int i = 0; i < loaderExceptions.Length; ++i)
                    {
                        stream.WriteLine();
                        stream.WriteLine("Secondary exception details:");

                        if (loaderExceptions[i] == null)
                        {
                            stream.WriteLine("(null)");
                        }
                        else
                        {
                            stream.WriteLine(loaderExceptions[i].ToString());
                        }
                    }
                }
            }

            stream.WriteLine("------------------------------------------------------------------------------");
            // Pushes any buffered text through to the underlying target even when the writer was
            // not set to AutoFlush.
            stream.Flush();
        }
    }
}
