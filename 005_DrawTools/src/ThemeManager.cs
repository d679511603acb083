/*
 * Manages the option-profile settings file and a job log. ProfileManager loads the profile XML
 * from the path Utility gives for the current product. It retries up to four times, restoring the
 * file after each failed attempt, and turns the stored machine bytes into MachineDataString. On
 * save it encrypts that string back into the bytes with a key from the same seed and licence
 * version. Many public methods reload the file, change it and then call SaveProfiles.
 * JobLogManager keeps an in-memory list of log lines, a warning counter, a cache from lower-case
 * font names to installed families, and a set of post-back messages that callers read once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonSettings;
using File_MCD;
using JaltaRa;
using ResourcesBase;
using System.Text;
using DrawTools.App;
using Base;
using Base.Drawing;

namespace DrawTools
{

    public class ProfileManager : IDisposable
    {
        /// <summary>
        /// List cleared and refilled by LoadNamesList from the current profile's "Names" data.
        /// </summary>
        private SpecialNameManager NamesManager;
        /// <summary>
        /// Program settings shared with AppManager: used to find the config file and the licence
        /// version, and copied into and out of profiles.
        /// </summary>
        private CommonSettings.CurrentSettings pgmset;
        /// <summary>
        /// The loaded profile set. It is null until a load succeeds and is set to null again by a
        /// failed load, so most members test it first.
        /// </summary>
        private CommonSettings.OptionProfiles Profiles;
        private AppManager app;
        /// <summary>
        /// Lets only the first successful load in this instance capture the previous version and
        /// build, so later reloads don't replace them.
        /// </summary>
        private bool setPreviousVersion = true;
        private int previousVersion;
        private string previousBuild = "";
        /// <summary>
        /// Seed given to SpecialText.FileKey2. With the licence version it derives the machine-data
        /// file key; with 50 it derives the key used by GetEncryptedDAC.
        /// </summary>
        private string keySeed = "REPLACE_WITH_FILE_KEY";
        /// <summary>
        /// Set to null at the start of each product load; each failed attempt then appends the
        /// application's last error id and path.
        /// </summary>
        private string lastErrorMessage = "";
        /// <summary>
        /// The first SaveProfiles call of this instance backs up the existing file before writing;
        /// every SaveProfiles call clears this flag.
        /// </summary>
        public bool FirstTimeSave = true;
        /// <summary>
        /// CheckMachineData sets this to false, and sets it to true only when it asks the user to
        /// register.
        /// </summary>
        public bool FirstTimeRegister = true;
        /// <summary>
        /// Region written into the file on each save through SetBuildAndRegion; SetNewRegion,
        /// SetRegionAfterBuild and GetRegion update it.
        /// </summary>
        public string Region = "EN";
        /// <summary>
        /// Product from the last load or save; the overloads that take no product use it to pick
        /// the config file.
        /// </summary>
        public string productCurrent = "";

        /// <summary>
        /// Loads nothing; Profiles stays null until StartProfileManager or another load call runs.
        /// </summary>
        public ProfileManager(AppManager appIn, SpecialNameManager spec)
        {
            pgmset = appIn.PgmSet;
            NamesManager = spec;
            app = appIn;
        }

        /// <summary>
        /// False when nothing is loaded, so a missing file and an invalid file look the same to
        /// callers.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if ((Profiles != null) && Profiles.IsValid())
                    return true;

                return false;
            }
        }

        public bool IsKeyValid
        {
            get
            {
                if ((Profiles != null) && Profiles.IsKeyValid())
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Passes the general settings' SchoolMenu value to the expiry check; with nothing loaded
        /// it reports not expired.
        /// </summary>
        public bool IsKeyExpired
        {
            get
            {
                if (Profiles != null)
                    if (Profiles.IsKeyExpired(pgmset.GetGeneralSettings.SchoolMenu))
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Needs a valid key first; the save-allowed answer alone is not enough.
        /// </summary>
        public bool IsKeySaveAllowed
        {
            get
            {
                if ((Profiles != null) && Profiles.IsKeyValid())
                    if (Profiles.IsKeySaveAllowed())
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Returns null both when nothing is loaded and when the key is invalid, so callers can't
        /// tell these cases apart.
        /// </summary>
        public string MachineEmail
        {
            get
            {
                if (Profiles != null)
                    if (Profiles.IsKeyValid())
                        return Profiles.MachineEmail;

                return null;
            }
        }

        /// <summary>
        /// Derives a key from the seed with 50 and 1, encrypts MachineDACId with the "XXX:" prefix
        /// and URL-encodes the result so it can go into a query string.
        /// </summary>
        public string GetEncryptedDAC()
        {
            string key = SpecialText.FileKey2(keySeed, 50, 1);
            return System.Net.WebUtility.UrlEncode(SpecialText.EncryptWithPrefix(MachineDACId, key, "XXX:"));
        }

        /// <summary>
        /// Unlike the email, mobile and end-date getters, this has no key-validity check. The
        /// setter does nothing when no profiles are loaded.
        /// </summary>
        public string MachineDACId
        {
            get
            {
                if (Profiles != null)
                    return Profiles.MachineDataString;

                return null;
            }
            set
            {
                if (Profiles != null)
                     Profiles.MachineDataString = value;
            }
        }

        public string MachineMobile
        {
            get
            {
                if (Profiles != null)
                    if (Profiles.IsKeyValid())
                        return Profiles.MachineMobile;

                return null;
            }
        }

        public string EndDate
        {
            get
            {
                if (Profiles != null)
                    if (Profiles.IsKeyValid())
                        return Profiles.EndDate;

                return null;
            }
        }

        /// <summary>
        /// True only when the key is valid and the profile set reports a registration.
        /// </summary>
        public bool IsKeyRego
        {
            get
            {
                if ((Profiles != null) && Profiles.IsKeyValid())
                    if (Profiles.IsKeyRego())
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Clear has an empty body, so disposing leaves Profiles and the names list as they are.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {}

        /// <summary>
        /// Profiles must already be loaded, because the current profile is read before the name is
        /// checked. The method returns true only when the name differs from the current one
        /// (case-insensitive) and a profile with that name exists; the new profile's settings are
        /// then copied into pgmset. Example: current "Default", requested "default", UseRegistry
        /// false: no change is detected, the settings are re-applied from the file and the method
        /// returns false.
        /// </summary>
        public bool SetCurrentProfile(string startProfileName)
        {
            CommonSettings.OptionProfile pro = Profiles.GetCurrentProfile();

            if (string.IsNullOrEmpty(startProfileName))
                return false;

            bool profilechange = (string.Compare(startProfileName, pro.ProfileName, StringComparison.OrdinalIgnoreCase) != 0);

            // With the registry in use, the same name means there is nothing to do; without it the
            // settings are re-read from the named profile below.
            if (!profilechange && pgmset.UseRegistry)
                return false; // no change required

            CommonSettings.OptionProfile newpro = Profiles.GetProfileByName(startProfileName);

            if (newpro != null)
            {
                // The profile set tracks its current profile by key, not by name.
                Profiles.CurrentProfile = newpro.Key;
                newpro.GetProgramSettings(pgmset);
                return profilechange;
            }
            return false;
        }


        /// <summary>
        /// Order matters: load the file for the product, switch profile, record build information,
        /// then fill the names list from the now-current profile. If the load failed, the names
        /// list is still cleared and stays empty.
        /// </summary>
        public bool StartProfileManager(string startProfileName, string product)
        {
            bool profilechanged = false;

            LoadProfiles(true, product);

            if (Profiles != null)
            {
                if (string.IsNullOrEmpty(startProfileName) == false)
                    profilechanged = SetCurrentProfile(startProfileName);

                // Passes the requested name even when it was empty or no profile matched it.
                pgmset.SetBuildInformation(Profiles.Build, Profiles.BuildDate, startProfileName);
            }

            LoadNamesList();

            return profilechanged;
        }

        public CommonSettings.OptionProfiles LoadProfiles(bool force = true)
        {
            return LoadProfiles(force, productCurrent);
        }

        /// <summary>
        /// Runs up to four attempts. Each failed attempt restores the file with its attempt number
        /// before the next read; for example, a failure on attempt 2 passes "(2)". If all four
        /// fail, four restores have run and null is returned.
        /// </summary>
        public CommonSettings.OptionProfiles LoadProfiles(bool force, string product)
        {
            lastErrorMessage = null;
            productCurrent = product;

            CommonSettings.OptionProfiles opt = null;

            string profilePath = Utility.GetConfigFileName(pgmset, product);

            bool restore = true;

            for (int c = 1; restore && c < 5; c++)
            {
                opt = LoadProfiles(profilePath, force, ref restore);

                if (restore == true)
                {
                    Utility.RestoreFile(profilePath, null, "$", string.Format("({0})", c));
                }
            }
            return opt;
        }

        /// <summary>
        /// If the file exists and force is set or nothing is loaded, it is deserialized; any
        /// exception leaves Profiles null and records a damage error. When not forced, an already
        /// loaded set is kept, but its machine data is decoded again and LoadMachineList runs
        /// again. A missing file with a set already in memory keeps that set and asks for no
        /// restore.
        /// </summary>
        private CommonSettings.OptionProfiles LoadProfiles(string profilePath, bool force, ref bool RestoreNow)
        {
            RestoreNow = false;

            if (File.Exists(profilePath))
            {
                if (force || (Profiles == null))
                {
                    try
                    {
                        Profiles = ResourcesBase.ObjectXMLSerializer<OptionProfiles>.Load(profilePath);
                        // Stamps build information but keeps the region that was read from the
                        // file.
                        Profiles.SetBuildAndRegion(Profiles.ProgramRegion);
                    }
                    catch (Exception ex)
                    {
                        Profiles = null;
                        app.SetLastError("mc.Profile.Open.Damage", profilePath + " " + ex.Message);
                    }
                }
            }
            else if (Profiles == null)
                app.SetLastError("mc.Profile.Open.Missing", profilePath);

            if (Profiles == null)
            {
                RestoreNow = true;
                // Concatenation treats the null set at the start of the load as empty text, so the
                // first failure starts the message.
                lastErrorMessage = lastErrorMessage + app.LastErrorId + ' ' + app.LastErrorPath + ' ';
            }
            else
            {
                if (setPreviousVersion)
                {
                    setPreviousVersion = false;
                    previousVersion = Profiles.VersionPrevious;
                    previousBuild = Profiles.BuildPrevious;
                }

                // Bytes of length 10 or less are left alone, and MachineDataString keeps whatever
                // value it had. Longer plain text containing an XML declaration is used as it is;
                // anything else is treated as encrypted.
                if (Profiles.MachineData != null)
                {
                    if (Profiles.MachineData.Length > 10)
                    {
                        string test = Tools.ByteArrayToString(Profiles.MachineData);
                        if (test.Contains("?xml version"))
                        {
                            Profiles.MachineDataString = test;
                        }
                        else
                        {
                            string key = SpecialText.FileKey2(keySeed, pgmset.GetReleaseSettings.ValroniaLicenceVersion, 1);
                            Profiles.MachineDataString = SpecialText.Decrypt(Profiles.MachineData, key);
                        }
                    }
                }

                // Runs after MachineDataString has been set from the bytes.
                Profiles.LoadMachineList();
            }
            return Profiles;
        }

        /// <summary>
        /// Clears first, so a missing profile set or current profile leaves an empty list. Flags
        /// are set before the names dictionary is filled into the manager's list.
        /// </summary>
        public void LoadNamesList()
        {
            NamesManager.Clear();

            if (Profiles != null)
            {
                CommonSettings.OptionProfile pro = Profiles.GetProfile(Profiles.CurrentProfile);

                if (pro != null)
                {                    
                    SetNameFlags(pro);
                    pro.LoadNamesDictionary("Names", NamesManager.GetList());
                }
            }
        }

        /// <summary>
        /// Reuses the loaded set if there is one and changes only memory; the region and the
        /// pending flag reach the file on the next SaveProfiles. IsGraphicRegionBuildRequired reads
        /// the flag value 1.
        /// </summary>
        public void SetNewRegion(string pick)
        {
            Profiles = LoadProfiles(false);
            if (Profiles != null)
            {
                Profiles.ProgramRegion = Region = pick;

                // because of message being displayed!
                Profiles.ChangeGraphicsRegion = 1; // value 1 is new reason to change!
            }
        }

        /// <summary>
        /// Same as SetNewRegion but resets the flag to 0, so no graphics rebuild is reported
        /// afterwards.
        /// </summary>
        public void SetRegionAfterBuild(string pick)
        {
            Profiles = LoadProfiles(false);
            if (Profiles != null)
            {
                Profiles.ProgramRegion = Region = pick;

                // because of message being displayed!
                Profiles.ChangeGraphicsRegion = 0;
            }
        }

        /// <summary>
        /// Only the value 1 counts as pending; any other value gives false.
        /// </summary>
        public bool IsGraphicRegionBuildRequired()
        {
            Profiles = LoadProfiles(false);

            if (Profiles.ChangeGraphicsRegion == 1)
                return true;

            return false;
        }
                
        /// <summary>
        /// Marks 22 built-in names as stored in the job file. The match is exact and
        /// case-sensitive. System names and names already marked are skipped, and nothing is ever
        /// unmarked.
        /// </summary>
        public void SetNameFlags(CommonSettings.OptionProfile pro)
        {
            foreach (CommonSettings.NameGroup group in pro.NameGroups)
            {
                foreach (CommonSettings.SpecialName name in group.Names)
                {
                    if (name.InJobFile == false)
                        if (name.SystemFlag == false)
                            switch (name.NameText)
                            {
                                case "Company.Address1":
                                    name.InJobFile = true;
                                    break;
                                case "Company.Address2":
                                    name.InJobFile = true;
                                    break;
                                case "Company.Address3":
                                    name.InJobFile = true;
                                    break;
                                case "Company.Name":
                                    name.InJobFile = true;
                                    break;
                                case "Interval.Major.Contour":
                                    name.InJobFile = true;
                                    break;
                                case "Interval.Minor.Contour":
                                    name.InJobFile = true;
                                    break;
                                case "Scale.LongHorizontal":
                                    name.InJobFile = true;
                                    break;
                                case "Scale.LongVertical":
                                    name.InJobFile = true;
                                    break;
                                case "Scale.Plan":
                                    name.InJobFile = true;
                                    break;
                                case "Job.Description":
                                    name.InJobFile = true;
                                    break;
                                case "Job.RefNo":
                                    name.InJobFile = true;
                                    break;
                                case "Surveyed.By":
                                    name.InJobFile = true;
                                    break;
                                case "Surveyed.Date":
                                    name.InJobFile = true;
                                    break;
                                case "Client.Name":
                                    name.InJobFile = true;
                                    break;
                                case "Client.Contact.Details":
                                    name.InJobFile = true;
                                    break;
                                case "Client.Address1":
                                    name.InJobFile = true;
                                    break;
                                case "Client.Address2":
                                    name.InJobFile = true;
                                    break;
                                case "Client.Address3":
                                    name.InJobFile = true;
                                    break;
                                case "Plan.Area":
                                    name.InJobFile = true;
                                    break;
                                case "Plan.Perimeter":
                                    name.InJobFile = true;
                                    break;
                                case "Plan.Plot.Number":
                                    name.InJobFile = true;
                                    break;
                                case "Plan.Plot.Pages":
                                    name.InJobFile = true;
                                    break;
                            }
                }
            }
        }

        /// <summary>
        /// Returns "default" when no profile set can be loaded.
        /// </summary>
        public string GetCurrentProfileName()
        {
            Profiles = LoadProfiles(false);

            if (Profiles == null)
                return "default";

            return Profiles.GetCurrentName(Profiles.CurrentProfile);
        }

        /// <summary>
        /// The reload makes sure the first load has happened so the captured values exist; if no
        /// load ever succeeded, this returns "0".
        /// </summary>
        public string GetPreviousProfileVersion()
        {
            Profiles = LoadProfiles(false);

            return previousVersion.ToString();
        }

        public string GetPreviousProfileBuild()
        {
            Profiles = LoadProfiles(false);

            return previousBuild;
        }

        /// <summary>
        /// Also copies the file's region into Region, so the next save writes the same region back.
        /// </summary>
        public string GetRegion()
        {
            Profiles = LoadProfiles(false);

            Region = Profiles.ProgramRegion;
            return Profiles.ProgramRegion;
        }

        public CommonSettings.OptionProfile GetCurrentProfile()
        {
            return GetCurrentProfile(false);
        }

        /// <summary>
        /// Forces a fresh read when nothing is loaded or the set is invalid; otherwise it reuses
        /// the set unless load is true. Returns null when loading fails.
        /// </summary>
        public CommonSettings.OptionProfile GetCurrentProfile(bool load)
        {
            if (Profiles == null)
                load = true;
            else
            {
                if (!Profiles.IsValid())
                    load = true;
            }
            if (load)
                Profiles = LoadProfiles(true);

            if (Profiles != null)
                return Profiles.GetCurrentProfile();

            return null;
        }

        /// <summary>
        /// The forced reload replaces Profiles from the file when the file exists, so unsaved
        /// in-memory changes are dropped before the plot settings are stored and saved.
        /// </summary>
        public void SavePlotSettings(CommonSettings.CurrentSettingsPlot plotset)
        {
            Profiles = LoadProfiles(true);

            Profiles.SavePlotSettings(plotset);

            SaveProfiles(null);
        }

        /// <summary>
        /// Adds the machine when there is no machine string yet, otherwise updates it, then writes
        /// the file.
        /// </summary>
        public void SaveMachineData(string singleMachine)
        {
            Profiles = LoadProfiles(true);

            if (string.IsNullOrEmpty(Profiles.MachineDataString))
                Profiles.AddMachine(singleMachine);
            else
                Profiles.UpdateMachine(singleMachine);
 
            SaveProfiles(null);
        }

        /// <summary>
        /// Reads email, mobile and serial before the key update. If the key is not a registration,
        /// it refreshes it, then takes the platform machine key. With a machine key, it builds a
        /// registration-server URL carrying the machine key, email and mobile, stores that URL as
        /// machine data and saves. It then returns a status message, or null when there is no
        /// machine key or nothing to report.
        /// </summary>
        public string CheckMachineData()
        {
            Profiles = LoadProfiles(true);

            bool updateRegistration = false;
            FirstTimeRegister = false;

            string rc = null;

            string action = "";

            string email = Profiles.MachineEmail;
            string mobile = Profiles.MachineMobile;
            string serial = Profiles.MachineDataString;

            if (!Profiles.IsKeyRego())
                Profiles.UpdateMachineKey();

            string machinekey = Base.Platform.GetMachineKey();

            // Both contact values must be present and must not be the literal text "null"; only
            // then is the registration updated just for an expired or unregistered key.
            if (!string.IsNullOrEmpty(email) && (email != "null") && !string.IsNullOrEmpty(mobile) && (mobile != "null"))
            {
                if (!string.IsNullOrEmpty(machinekey))
                {
                    if (Profiles.IsKeyExpired(false) || !Profiles.IsKeyRego())
                        updateRegistration = true;

                    if (string.IsNullOrEmpty(action))
                        action = Utility.GetHttpURL("keyc", Base.Platform.Execute(Base.Task.RegistrationServer), new string[]{"&mc={0}&em={1}&mo={2}", machinekey, email, mobile});
                }
            }
            else
            {
                // Without contact details, any machine key leads to a registration update.
                if (!string.IsNullOrEmpty(machinekey))
                {
                    action = Utility.GetHttpURL("keyc", Base.Platform.Execute(Base.Task.RegistrationServer), new string[]{"&mc={0}&em={1}&mo={2}", machinekey, email, mobile});
                    updateRegistration = true;
                }
            }

            if (!string.IsNullOrEmpty(action))
            {
                if (string.IsNullOrEmpty(Profiles.MachineDataString))
                    Profiles.AddMachine(action);
                else
                    Profiles.UpdateMachine(action);

                SaveProfiles(null);

                FirstTimeRegister = false;
                // First case: the registration was updated and is now valid, so the new end date
                // is reported.
                if (updateRegistration && Profiles.IsKeyRego() && !Profiles.IsKeyExpired(false))
                {
                    rc = "Your licence is valid until: " + Profiles.GetCurrentEndDate() + " Thank You for registering.";
                }
                else if (Profiles.IsKeyRego())
                {
                    // Zero days gives no message. A negative count reads as expired; for example,
                    // -5 reports "expired 5 days ago". SaveRequired is set after the save above
                    // cleared it, so SaveProfilesOnChange writes again.
                    int days = Profiles.GetExpiryDays(false);
                    if (days != 0)
                    {
                        Profiles.SaveRequired = true;
                        if (days < 0)
                            rc = "Your licence expired " + Math.Abs(days).ToString() + " days ago.  (Expiry on " + Profiles.GetCurrentEndDate() + ").";
                        else
                            rc = "Your licence will expire in: " + days.ToString() + " days.  (Expiry on " + Profiles.GetCurrentEndDate() + ").";
                    }
                }
                else if (updateRegistration)
                {
                    // Still not registered after an update, so the registration prompt resource is
                    // returned and FirstTimeRegister marks the first registration.
                    FirstTimeRegister = true;
                    rc = PDN_Resources.GetString("mc.Reg.Now");
                }
            }
            return rc;
        }

        /// <summary>
        /// Forced reload, key refresh and save; returns the message UpdateMachineKey produced.
        /// </summary>
        public string UpdateMachineData()
        {
            Profiles = LoadProfiles(true);
            string msg = Profiles.UpdateMachineKey();
            SaveProfiles(null);
            return msg;
        }

        public bool LoadPlotSettings(string name, CommonSettings.CurrentSettingsPlot ps)
        {
            Profiles = LoadProfiles(true);

            return Profiles.LoadPlotSettings(name, ps);
        }

        /// <summary>
        /// "Plot.Settings" lists plot settings across the set. Any other group is read as text from
        /// the current profile and split with StringToCleanStringArray. Returns null when the group
        /// is absent or empty.
        /// </summary>
        public string[] GetSettingsList(string groupName)
        {
            string[] names = null;

            Profiles = LoadProfiles(true);

            if (groupName == "Plot.Settings")
                names = Profiles.GetPlotSettingsNames();
            else
            {
                CommonSettings.OptionProfile pro = Profiles.GetCurrentProfile();

                if (pro != null)
                {
                    string data = pro.GetNamedData(groupName);
                    if (!string.IsNullOrEmpty(data))
                        names = StringTools.StringToCleanStringArray(data);
                }
            }
            return names;
        }

        /// <summary>
        /// Like the add, copy and rename methods below: force a reload, change the set, then save
        /// at once.
        /// </summary>
        public void DeleteSetting(string groupName, string name)
        {
            Profiles = LoadProfiles(true);

            Profiles.DeleteSetting(groupName, name);

            SaveProfiles(null);
        }

        public void AddNewSetting(string groupName, string name)
        {
            Profiles = LoadProfiles(true);

            Profiles.AddNewSetting(groupName, name);

            SaveProfiles(null);
        }

        public void CopySetting(string groupName, string name, string newname)
        {
            Profiles = LoadProfiles(true);
            Profiles.CopySetting(groupName, name, newname);

            SaveProfiles(null);
        }

        public void RenameSetting(string groupName, string name, string newname)
        {
            Profiles = LoadProfiles(true);

            Profiles.RenameSetting(groupName, name, newname);

            SaveProfiles(null);
        }

        /// <summary>
        /// Does not save, so the change lives only in memory until a later save. With force true,
        /// the reload first drops any unsaved edits.
        /// </summary>
        public void UpdateSettingContent(string name, string content, bool force)
        {
            Profiles = LoadProfiles(force);
            Profiles.UpdateSettingContent(name, content);
        }

        /// <summary>
        /// Copies pgmset into the profile set and saves it; the names list is rebuilt only on
        /// request.
        /// </summary>
        public void UpdateCurrentProfile(bool namesUpdate, bool force)
        {
            Profiles = LoadProfiles(force);
            Profiles.StoreProgramSettings(pgmset);

            SaveProfiles(null);

            if (namesUpdate)
                LoadNamesList();
        }

        public void ReloadCurrentProfile()
        {
            ReloadProfileWithLoadOrSave(null);
        }

        /// <summary>
        /// Forces a reload through GetCurrentProfile(true). An array with at least two entries is
        /// read as an action and a text-style name: "LoadTextSetting" copies the named style into
        /// pgmset, and "SaveTextSetting" stores pgmset's style under that name and saves. Any other
        /// action only reloads.
        /// </summary>
        public void ReloadProfileWithLoadOrSave(string[] currentTextStyleName)
        {
            CommonSettings.OptionProfile profile = GetCurrentProfile(true);
            LoadNamesList();

            if (currentTextStyleName != null && currentTextStyleName.Length > 1 )
            {
                if (currentTextStyleName[0] == "LoadTextSetting")
                {
                    pgmset.SetTextStyle(profile.GetTextStyle(currentTextStyleName[1]));
                }
                else if (currentTextStyleName[0] == "SaveTextSetting")
                {
                    profile.UpdateTextStyle(pgmset.GetTextStyle, currentTextStyleName[1]);
                    // Passes Profiles as data, so the validity check and encryption take the data
                    // branch on the same object.
                    SaveProfiles(Profiles);
                }
            }
        }

        /// <summary>
        /// Passes the template path under the support folder to BackupExistingXMLFile with true.
        /// </summary>
        public void DeleteTemplateFile()
        {
            Utility.BackupExistingXMLFile(Path.Combine(pgmset.GetGeneralSettings.SupportPath, pgmset.GetGeneralSettings.TemplateFileName), true);
        }

        public void DeleteConfigFile(string product)
        {
            Utility.BackupExistingXMLFile(Utility.GetConfigFileName(pgmset, product), true);
        }

        /// <summary>
        /// Writes only when a set is loaded and something has set SaveRequired; the save also makes
        /// this product current.
        /// </summary>
        public void SaveProfilesOnChange(string product)
        {
            if ((Profiles != null) && Profiles.SaveRequired)
                SaveProfiles(null, product);
        }

        public void SaveProfiles(CommonSettings.OptionProfiles data)
        {
            SaveProfiles(data, productCurrent);
        }
        /// <summary>
        /// With data null it saves Profiles, otherwise it saves data. An invalid set shows a
        /// message and writes nothing. Before writing, the machine string is encrypted into
        /// MachineData, the first save backs up the old file, and build and Region are stamped.
        /// Afterwards, FirstTimeSave and SaveRequired are cleared on every path.
        /// </summary>
        public void SaveProfiles(CommonSettings.OptionProfiles data, string product)
        {
            productCurrent = product;
            string profilePath = Utility.GetConfigFileName(pgmset, product);

            if ((data != null) && !data.IsValid())
            {
                MessageBox.Show("File: " + profilePath + " not created. (ProfilesSave(Data))");
            }
            else if ((Profiles != null) && !Profiles.IsValid())
            {
                MessageBox.Show("File: " + profilePath + " not created. (ProfilesSave(null))");
            }
            else
            {
                try
                {
                    string SerialOne = "";

                    if (data != null)
                        SerialOne = data.MachineDataString;
                    else if (Profiles != null)
                        SerialOne = Profiles.MachineDataString;

                    // MachineDACId reads Profiles' string, so when data has an empty string the
                    // in-memory set's string is used instead.
                    if (string.IsNullOrEmpty(SerialOne))
                        SerialOne = MachineDACId;

                    if (!string.IsNullOrEmpty(SerialOne))
                    {
                        // The same key as in LoadProfiles; both depend on ValroniaLicenceVersion
                        // being unchanged between save and load.
                        if (data != null)
                            data.MachineData = SpecialText.EncryptCDATA(SerialOne, SpecialText.FileKey2(keySeed, pgmset.GetReleaseSettings.ValroniaLicenceVersion, 1));
                        else if (Profiles != null)
                            Profiles.MachineData = SpecialText.EncryptCDATA(SerialOne, SpecialText.FileKey2(keySeed, pgmset.GetReleaseSettings.ValroniaLicenceVersion, 1));
                    }

                    if (FirstTimeSave == true)
                        Utility.BackupExistingXMLFile(profilePath);

                    if (data == null)
                    {
                        Profiles.SetBuildAndRegion(Region);
                        ResourcesBase.ObjectXMLSerializer<OptionProfiles>.Save(Profiles, profilePath);
                    }
                    else
                    {
                        data.SetBuildAndRegion(Region);
                        ResourcesBase.ObjectXMLSerializer<OptionProfiles>.Save(data, profilePath);
                    }
                }
                catch (Exception ex)
                {
                    // Compares the exact exception type; only UnauthorizedAccessException itself
                    // gets the access message from resources.
                    if (ex.GetType() == typeof(UnauthorizedAccessException))
                    {
                        app.SetLastError("mc.Profile.Save.Error", "Save Error for File: " + profilePath + ", File Not saved. UnauthorizedAccessException Message: " + ex.ToString());
                        MessageBox.Show(PDN_Resources.GetString("mc.File.Access.Error"));
                    }
                    else
                    {
                        app.SetLastError("mc.Profile.Save.Error", "Save Error for File: " + profilePath + ", File Not saved. Message: " + ex.ToString());
                        MessageBox.Show("Unauthorized Access for File: " + profilePath + ", File Not saved. Please move the valronia.config.xml file. Message: " + ex.ToString());
                    }
                }

                // If the write left no file behind, it is restored with "(1)".
                if (File.Exists(profilePath) == false)
                    Utility.RestoreFile(profilePath, null, "$", "(1)");
            }

            FirstTimeSave = false;
            Profiles.SaveRequired = false;

        }

    }

    /// <summary>
    /// Collects job log text as a list of lines and also holds one-shot post-back messages for
    /// callers.
    /// </summary>
    public class JobLogManager : IDisposable
    {
        /// <summary>
        /// Incremented by the warn overloads, reset by Start, and read by FinishFileOpenMerge.
        /// </summary>
        public int WarningCount = 0;

        /// <summary>
        /// Entries are strings; Write extends the last entry instead of adding one.
        /// </summary>
        System.Collections.ArrayList lines = new System.Collections.ArrayList();
        /// <summary>
        /// Maps a lower-case family name to an installed spelling. VerifyFontFamily adds aliases
        /// and misses, so each name is resolved only once.
        /// </summary>
        Dictionary<string, string> ValidFonts = new Dictionary<string,string>();

        /// <summary>
        /// Running character count. LogSupportFileUse checks it for zero, and only Clear resets it;
        /// Length reports entries, not this value.
        /// </summary>
        private int _Length = 0;
        private string DefaultFontFamilyName = "";
        private string _lastSupportFile = null;

        private string[] PostBackMessageLogData;

        /// <summary>
        /// Duplicate names that differ only in case keep the first spelling seen. The default
        /// family is always added, so the fallback in VerifyFontFamily is itself a key.
        /// </summary>
        public JobLogManager()
        {
            using (FontManager fontManager = Base.Platform.GetFontManager())
            {
                DefaultFontFamilyName = fontManager.GetDefaultFamily();
                System.Collections.ArrayList list = fontManager.GetFamilyNames();

                if (list != null)
                {
                    foreach (string name in list)
                    {
                        if (!ValidFonts.ContainsKey(name.ToLower()))
                            ValidFonts.Add(name.ToLower(), name);
                    }
                }

                if (!ValidFonts.ContainsKey(DefaultFontFamilyName.ToLower()))
                    ValidFonts.Add(DefaultFontFamilyName.ToLower(), DefaultFontFamilyName);
            }
        }

        /// <summary>
        /// Logs a file only when the log is empty or the file differs from the last one logged, so
        /// repeated use of the same file appears once until Clear.
        /// </summary>
        public void LogSupportFileUse(string fileName)
        {
            if ((_Length == 0) || (_lastSupportFile == null) || (_lastSupportFile != fileName))
            {
                WriteLine("mc.Support.File", fileName, true);
                _lastSupportFile = fileName;
            }
        }

        /// <summary>
        /// "sym" needs at least two messages, "lin" one and "ttl" none; any other type writes
        /// nothing.
        /// </summary>
        public void LogOpenMergeMessages(string fileName, string type, string[] messages)
        {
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
        /// With no warnings, " Done." is appended to the last line; one or more warnings add a
        /// formatted line instead. The last point and next entry point lines always follow.
        /// </summary>
        public void FinishFileOpenMerge(string fileName, uint highpoint, uint nextpoint)
        {
            if (WarningCount == 0)
                Write(" " + PDN_Resources.GetStringCommon("Done") + ".");
            else if (WarningCount == 1)
                WriteLine(string.Format(PDN_Resources.GetString("mc.File.Open.Error.One"), fileName));
            else
                WriteLine(string.Format(PDN_Resources.GetString("mc.File.Open.Error.Many"), fileName, WarningCount));

            WriteLine(string.Format(PDN_Resources.GetString("mc.Last.Point"), highpoint));
            WriteLine(string.Format(PDN_Resources.GetString("mc.Entry.Point.No"), nextpoint));
        }

        /// <summary>
        /// Example: "Times_New_Roman" is lowered to "times_new_roman", which misses; with spaces it
        /// becomes "times new roman", and if that is installed the underscore form is cached as an
        /// alias. A miss maps to the default family and is logged once as a warning, because later
        /// calls hit the cache.
        /// </summary>
        public string VerifyFontFamily(string family, string text)
        {
            string familylc = family.ToLower();

            if (ValidFonts.ContainsKey(familylc))
                return ValidFonts[familylc];

            if (familylc.Contains("_"))
            {
                string familycurrent = familylc.Replace('_', ' ');
                if (ValidFonts.ContainsKey(familycurrent))
                {
                    ValidFonts.Add(familylc, ValidFonts[familycurrent]);
                    return  ValidFonts[familycurrent];
                }
            }

            ValidFonts.Add(familylc, DefaultFontFamilyName);
            WriteLine(true, "Missing Font: " + family + " Text: " + text + " Used: " + DefaultFontFamilyName);

            return DefaultFontFamilyName;
        }

        public void ClearPostBackMessages()
        {
            PostBackMessageLogData = null;
        }

        /// <summary>
        /// Returns a new array, so callers can change it without touching the stored messages.
        /// </summary>
        public string[] CopyMessages()
        {
            if (PostBackMessageLogData != null)
            {
                int c = 0;
                string[] rc = new string[PostBackMessageLogData.Length];

                foreach (string msg in PostBackMessageLogData)
                {
                    rc[c] = msg;
                    c++;
                }
                return rc;
            }
            return null;
        }

        /// <summary>
        /// Read-once: the messages are copied, then cleared.
        /// </summary>
        public string[] GetPostBackMessages()
        {
            if (PostBackMessageLogData != null)
            {
                string[] rc = CopyMessages();
                ClearPostBackMessages();
                return rc;
            }
            return null;
        }

        public void AddPostBackMessage(string msg)
        {
            AddPostBackMessage(msg, false);
        }

        /// <summary>
        /// Stores the caller's array itself; null is ignored and leaves the existing messages in
        /// place.
        /// </summary>
        public void AddPostBackMessage(string[] msgdata)
        {
            if (msgdata != null)
            {
                PostBackMessageLogData = msgdata;
            }
        }

        public void AddPostBackMessage(string msg, string msg2)
        {
            AddPostBackMessage(msg, msg2, false);
        }
        /// <summary>
        /// Replaces any earlier messages; with log true the text is appended to the last log line.
        /// </summary>
        public void AddPostBackMessage(string msg, bool log)
        {
            ClearPostBackMessages();
            if (PostBackMessageLogData == null)
            {
                PostBackMessageLogData = new string[] { msg };
                if (log)
                    Write(msg);
            }
        }

        /// <summary>
        /// With log true, msg is looked up as a resource key with msg2 as its argument.
        /// </summary>
        public void AddPostBackMessage(string msg, string msg2, bool log)
        {
            ClearPostBackMessages();
            if (PostBackMessageLogData == null)
            {
                PostBackMessageLogData = new string[] { msg, msg2 };
                if (log)
                {
                    WriteLine(msg, msg2, true);
                }
            }
        }

        public void Dispose()
        {
            Clear();
            ValidFonts.Clear();
        }

        public int Length
        {
            get { return lines.Count; }
        }

        /// <summary>
        /// Leaves WarningCount and the post-back messages untouched.
        /// </summary>
        public void Clear()
        {
            lines.Clear();
            _Length = 0;
            _lastSupportFile = null;
        }
        
        /// <summary>
        /// The flag's value is not read; every call counts one warning.
        /// </summary>
        public void WriteLine(bool warn, string data)
        {
            WarningCount++;
            WriteLine(data);
        }

        /// <summary>
        /// Resets warnings, adds an empty separator entry, then writes each line with a
        /// single-space prefix.
        /// </summary>
        public void WriteLines(string[] data)
        {
            Start();
            lines.Add("");

            foreach (string dat in data)
                WriteLine(dat, " ");
        }

        public void WriteLine(string data)
        {
            WriteLine(data, " ...");
        }

        public void WriteLine(string data, string prefix)
        {
            WriteLine(data, prefix, false);
        }

        /// <summary>
        /// With formatOrPrefix false, the line is prefix plus data. Otherwise data is a resource
        /// key: text containing "{" is formatted with prefix as its argument, and other text is
        /// followed by a space and prefix. Example: text "Using {0}" with prefix "a.sym" gives
        /// "Using a.sym". Any exception here falls back to key, text and prefix joined by spaces.
        /// Empty data writes nothing.
        /// </summary>
        public void WriteLine(string data, string prefix, bool formatOrPrefix)
        {
            if (string.IsNullOrEmpty(data))
                return;

            if(formatOrPrefix == false)
            {
                lines.Add(prefix + data);
                _Length += prefix.Length + data.Length;
                return;
            }

            string add = "";
            bool literalBool = true;

            if (string.IsNullOrEmpty(data))
            {
                literalBool = false;
                add = prefix;
            }
            else if (!string.IsNullOrEmpty(data))
            {
                literalBool = false;
                string text = PDN_Resources.GetString(data);
                try
                {
                    if (text.Contains("{"))
                        add = string.Format(text, prefix);
                    else
                        add = text + " " + prefix;
                }
                catch
                {
                    add = data + " " + text + " " + prefix;
                }
            }
            if (literalBool)
                add = PDN_Resources.GetString(data);

            lines.Add(add);
            _Length += add.Length;
        }
        /// <summary>
        /// Prefixes the current date-time and a tab, and turns each '?' into a tab, so "a?b"
        /// becomes "a", tab, "b"; the length count is unchanged because the swap is one for one.
        /// </summary>
        public void WriteTabbedDateLine(string data)
        {
            if (string.IsNullOrEmpty(data))
                return;

            string prefix = " " + DateTime.Now.ToString() + "\t";
            lines.Add(prefix + data.Replace('?', '\t'));
            _Length += prefix.Length + data.Length;
        }

        /// <summary>
        /// Resets only the warning count; lines are kept.
        /// </summary>
        public void Start()
        {
            WarningCount = 0;
        }

        /// <summary>
        /// Adds a blank entry, a timestamp entry and another blank entry before the first line, and
        /// resets warnings.
        /// </summary>
        public void StartLine(string data)
        {
            Start();
            lines.Add(" ");
            lines.Add(DateTime.Now.ToString());
            lines.Add(" ");

            WriteLine(data," ");
        }

        public void Write(bool warn, string data)
        {
            WarningCount++;
            Write(data);
        }

        // writes without prefix or new line
        public void Write(string data)
        {
            // A null last entry turns into just the data, because both the null-conditional call
            // and concatenation treat null as empty text. An empty log starts a new entry with a
            // leading space. data must not be null, since its length is added.
            if (lines.Count > 0)
            {
                // to add to the last line and remove the previous line.
                string test = lines[lines.Count - 1]?.ToString() + data;
                lines[lines.Count - 1] = test;
            }
            else
                lines.Add(" " + data);

            _Length += data.Length;
        }

        public string GetLinesText()
        {
            StringBuilder info = new StringBuilder();

            foreach (string data in lines)
            {
                info.AppendLine(data);
            }
            return info.ToString();
        }

        /// <summary>
        /// Clears the caller's list and fills it with the current entries.
        /// </summary>
        public void GetLines(System.Collections.ArrayList data)
        {
            data.Clear();

            foreach (string line in lines)
            {
                data.Add(line);
            }
        }

        /// <summary>
        /// Puts the new data first and appends the previous entries after it; for example, current
        /// [a, b] and data [x] give [x, a, b]. _Length is not changed.
        /// </summary>
        public void SetLines(System.Collections.ArrayList data)
        {
            string[] saveCurrentText = null;
            int start = 0;

            if (lines.Count > 0)
            {
                saveCurrentText = new string[lines.Count];
                foreach (string line in lines)
                    saveCurrentText[start++] = line;
            }

            lines.Clear();

            foreach (string line in data)
            {
                lines.Add(line);
            }

            for (int i = 0; i < start; i++)
                lines.Add(saveCurrentText[i]);
        }
    }
}
