/*
 * Writes a crash report for an unhandled exception. UnhandledException writes the report to a log
 * file in the documents folder and then, unless quiet is set or the app runs on Android, shows a
 * message box naming that file. WriteCrashLog builds the report: a header, one line per
 * application or system fact, the exception text and any loader exceptions, then a separator line.
 * Each fact starts as err and is filled in its own try block, so a failure in one fact leaves the
 * others intact.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using System;
using System.IO;
using System.Text;
using System.Globalization;
using ResourcesBase;
using CommonSettings.Files;
using Base;


namespace DrawTools.App
{
    /// <summary>
    /// A utility class that contains all of the code for handling unhandled exceptions.
    /// </summary>
    [ComVisible(false)]
    public static class ProgramException
    {
        /// <summary>
        /// Must be assigned by the caller for the uptime line to mean anything; if it is never set,
        /// the subtraction starts from DateTime.MinValue.
        /// </summary>
        public static DateTime startupTime;

        public static void UnhandledException(Exception ex, bool quiet)
        {


            // name the file we are saving to
            string fileName = Path.Combine(Platform.MyDocumentsPath, @"valroNia-Crash.log");

            // write to file
            using (StreamWriter stream = DocManagerBase.GetAppendStreamWriter(fileName))
            {
                // AutoFlush sends each line to the file as it is written, so a failure partway
                // through the report still leaves the lines written so far.
                stream.AutoFlush = true;

                WriteCrashLog(ex, stream);

                
               stream.Close();
            }

            // The log is written in every case; only the message box depends on quiet and on the
            // platform.
            if (quiet==false && Platform.IsAndroid==false)
            {
                string strMessage;


                try
                {
                    // The localized text must use the placeholders {0} and {1}; if the resource
                    // lookup throws, built-in English text with the same two placeholders is used
                    // instead.
                    strMessage = PDN_Resources.GetString("Startup.UnhandledError.Format");
                }

                catch (Exception)
                {
                    strMessage = "There was an unhandled error, and the application must be closed. Refer to the file '{0}', in your data folder, for more information. Email: {1}";
                }

                // The first placeholder receives the bare log file name and the second a contact
                // address, and the full path is appended after the message so the user can find
                // the file.
                MessageBox.Show(string.Format(strMessage, "valroNia-Crash.log", " support@mail.example ") + " " + fileName);
            }
            
        }

        /// <summary>
        /// Renders the report with no exception into a string, producing the header, the system
        /// facts and an exception section that reads (null).
        /// </summary>
        private static string GetCrashLogHeader()
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            WriteCrashLog(null, sw);
            return sb.ToString();
        }

        /// <summary>
        /// Writes to any TextWriter, so the same code can fill the log file or an in-memory string;
        /// ex may be null.
        /// </summary>
        private static void WriteCrashLog(Exception ex, TextWriter stream)
        {
            string headerText = null;

            try
            {
                // try to get localized resources for this, 
                // but this may not be possible to do in the crazy condition
                // where our application has borked resource loading, so we
                // need to fall back to statically compiled ones
                headerText = PDN_Resources.GetString("CrashLog.HeaderText.Format");
            }

            catch (Exception ex2)
            {
                // The fallback header includes the text of the lookup failure, so the log also
                // records why the localized text could not be loaded.
                headerText =
                    "This text file was created because the program crashed. " +
                    "Please e-mail this file to {0} so we can diagnose and fix the problem." +
                    ", --- Exception while calling Resources.GetString(\"CrashLog.HeaderText.Format\"): " + ex2.ToString() +
                    Environment.NewLine;
            }

            string formattedHeaderText;

            try
            {
                // Formatting is guarded on its own because a localized text with unexpected
                // placeholders would throw; in that case the header line is empty and the report
                // goes on.
                formattedHeaderText = string.Format(headerText, " support@mail.example ");
            }

            catch
            {
                formattedHeaderText = string.Empty;
            }

            // write log header
            stream.WriteLine(formattedHeaderText);

            // write information about the app and system
            string appPath = "err"; // set to err so it displays err if it just doesn't work
            string appRelease = "err";
            string appBits = "err";
            string timeOfCrash = "err";
            string appUptime = "err";
            string osVersion = "err";
            string osRevision = "err";
            string osProductType = "err";
            string osBits = "err";
            string processorNativeArchitecture = "err";
            string fxVersion = "err";
            string cpuVendor = "err";
            string cpuArchitecture = "err";
            string cpuName = "err";
            string memorySize = "err";
            string isTabletPC = "err";
            string localeName = "err";

            // The outer try catches failures that no inner block covers, such as the release date
            // lookup, which has no try of its own; facts filled before the failure keep their
            // values.
            try
            {
                try
                {
                    appPath = Platform.Execute(Task.FullAppName);
                }

                catch (Exception ex2)
                {
                    // On failure the version line carries the product version followed by the
                    // exception text, so it still identifies the build.
                    appPath = Platform.ProductVersion +
                        ", --- Exception while calling Base.GetFullAppName(): " + ex2.ToString() +
                        Environment.NewLine;
                }

                appRelease = PDN_Resources.GetLongBuildDate();

                try
                {
                    timeOfCrash = DateTime.Now.ToString();
                }

                catch (Exception ex2)
                {
                    timeOfCrash = "--- Exception while populating timeOfCrash: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    // The TimeSpan prints as days, hours, minutes and seconds with fractional
                    // seconds, for example 1.02:03:04.5000000 for a day, two hours, three minutes
                    // and 4.5 seconds.
                    appUptime = (DateTime.Now - ProgramException.startupTime).ToString();
                }

                catch (Exception ex2)
                {
                    appUptime = "--- Exception while populating appUptime: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    osVersion = Environment.OSVersion.Version.ToString();
                }

                catch (Exception ex2)
                {
                    osVersion = "--- Exception while populating osVersion: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    osRevision = "Unknown";
                }

                catch (Exception ex2)
                {
                    osRevision = "--- Exception while populating osRevision: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    osProductType = "Unknown";
                }

                catch (Exception ex2)
                {
                    osProductType = "--- Exception while populating osType: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    osBits = "Unknown";
                }

                catch (Exception ex2)
                {
                    osBits = "--- Exception while populating processorNativeArchitecture: " +
                        ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    fxVersion = Environment.Version.ToString();
                }

                catch (Exception ex2)
                {
                    fxVersion = "--- Exception while populating fxVersion: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    appBits = "Unknown";
                }

                catch (Exception ex2)
                {
                    appBits = "--- Exception while populating processorArchitecture: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    cpuName = "Unknown";
                }

                catch (Exception ex2)
                {
                    cpuName = "--- Exception while populating cpuName: " + ex2.ToString() +
                        Environment.NewLine;
                }

                try
                {
                    // Puts the resource culture and the thread's current and UI cultures on one
                    // line, so any mismatch between them shows in the log.
                    localeName = "pdnr.c: " + PDN_Resources.Culture.Name + ", cc: " + CultureInfo.CurrentCulture.Name + ", cuic: " + CultureInfo.CurrentUICulture.Name;
                }

                catch (Exception ex2)
                {
                    localeName = "--- Exception while populating localeName: " + ex2.ToString() +
                        Environment.NewLine;
                }

                isTabletPC = "no";
            }

            catch (Exception ex2)
            {
                // basically just fail silently. don't want to throw another exception in the midst of an exception
                stream.WriteLine("Exception while gathering app and system info: " + ex2.ToString());
            }

            // Lines are written only after gathering ends, so a fact that was not reached still
            // prints as err, while facts filled earlier keep their values.
            stream.WriteLine("Application version: " + appPath);
            stream.WriteLine("Application release: " + appRelease);
            stream.WriteLine("Time of crash: " + timeOfCrash);
            stream.WriteLine("Application uptime: " + appUptime);
            // The parts are joined with single spaces, and osRevision is skipped only when it is
            // null or empty.
            stream.WriteLine("OS Version: " + osVersion + (
                string.IsNullOrEmpty(osRevision) ? "" : " " + osRevision) + " " + osProductType + " " +
                osBits);
            stream.WriteLine(".NET Framework version: " + fxVersion + " " + appBits);
            stream.WriteLine("Processor: " + cpuVendor + " \"" + cpuName + "\" " + cpuArchitecture + " " +
                processorNativeArchitecture);
            stream.WriteLine("Physical memory: " + memorySize);
            stream.WriteLine("Tablet PC: " + isTabletPC);
            stream.WriteLine("Locale: " + localeName);
            stream.WriteLine();
            stream.WriteLine("Program Path: " + Platform.Execute(Task.StartupPath));
            stream.WriteLine();
            stream.WriteLine("Exception details:");

            // write exception details
            if (ex == null)
            {
                // A null ex, as passed by GetCrashLogHeader, prints (null) in place of the
                // details.
                stream.WriteLine("(null)");
            }
            else
            {
                stream.WriteLine(ex.ToString());

                // also log secondary exception details, if any exist
                Exception[] loaderExceptions = null;

                if (ex is ReflectionTypeLoadException)
                {
                    // A type-load failure carries an array of further exceptions, and each one is
                    // written in its own section after the main exception.
                    loaderExceptions = ((ReflectionTypeLoadException)ex).LoaderExceptions;
                }

                if (loaderExceptions != null)
                {
                    // Entries in the array may be null and then print as (null); each entry gets a
                    // blank line and its own heading.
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

            // The dashed line ends every report and marks where the next one starts if more are
            // written to the same file; Flush pushes out anything a writer without AutoFlush still
            // holds.
            stream.WriteLine("------------------------------------------------------------------------------");
            stream.Flush();
        }
    }
}
