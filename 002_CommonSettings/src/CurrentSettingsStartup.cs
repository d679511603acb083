/*
 * Keeps the list of files to reopen at startup as one '?'-separated string, plus a job count, in
 * the Settings\Startup configuration group. The constructor loads both values, and the
 * StartControl methods edit the string only in memory. Final must be called to store a change, as
 * RemoveFilename does.
 */
using System;
using System.Text;



namespace CommonSettings
{
    public class CurrentSettingsStartup : CurrentSettingsBase
    {
        public string StartupParms;

        /// <summary>
        /// Loads the stored list, removes the file from it and saves it again in one step.
        /// </summary>
        public static void RemoveFilename(string currentFile)
        {
            if (!string.IsNullOrEmpty(currentFile))
            {
                CurrentSettingsStartup startup = new CurrentSettingsStartup();
                startup.StartControl_Remove(currentFile.ToLower());
                startup.Final();
            }
        }

        public string GroupName = "Settings\\Startup";
        public int JobCount = 1;

        public CurrentSettingsStartup()
            : base()
        {
            Load();
        }

        public override void Load()
        {
            Base.ConfigurationManager rm = Base.Platform.GetConfigurationManager(GroupName);
            rm.Get("Filenames", ref StartupParms);
            rm.Get("JobCount", ref JobCount);
        }

        public override void Final()
        {
            Base.ConfigurationManager rm = Base.Platform.GetConfigurationManager(GroupName);
            rm.Set("Filenames", StartupParms);
            rm.Set("JobCount", JobCount);
            rm.SaveGroup();
        }

        /// <summary>
        /// Returns the larger of the stored JobCount and the number of listed files that exist on
        /// disk: with JobCount 1 and three existing files, the result is 3.
        /// </summary>
        public int GetJobCount()
        {
            int CLICount = 0;
            if (!string.IsNullOrEmpty(StartupParms))
            {
                string[] CLI = StartupParms.Split('?');
                foreach (string cli in CLI)
                    if (!string.IsNullOrEmpty(cli) && 
                          System.IO.File.Exists(cli)) CLICount++;
            }
            if(JobCount > CLICount) return JobCount;
            return CLICount;
        }

        /// <summary>
        /// Removing first keeps each name once and moves a re-added name to the end: adding "a" to
        /// "a?b?" gives "b?a?".
        /// </summary>
        public void StartControl_Add(string fileName)
        {
            StartControl_Remove(fileName);
            StartupParms += fileName + "?";
        }

        /// <summary>
        /// Rebuilds the list without entries equal to fileName ignoring case, drops empty entries
        /// too, and returns true if any were removed: removing "A.MCD" from "a.mcd?b.mcd?" gives
        /// "b.mcd?". An empty list returns false and stays untouched.
        /// </summary>
        public bool StartControl_Remove(string fileName)
        {
            if (string.IsNullOrEmpty(StartupParms)) return false;
            bool retn = false;
            string[] list = StartupParms.Split('?');
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(StartupParms) &&
                !string.IsNullOrEmpty(fileName))
            {
                // SUP ALL FILENAMES CLI AND OLD INTERNAL
                foreach (string line in list)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        if (string.Compare(fileName, line,
                            StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            sb.Append(line);
                            sb.Append("?");
                        }
                        else
                        {
                            retn = true;
                        }
                    }
                }
                StartupParms = sb.ToString();
            }
            else
            {
                // With a non-empty list and a null or empty fileName, the whole list is replaced
                // by the single entry "single".
                StartupParms = "single?";
            }
            return retn;
        }
    }
}
