/*
 * Loads, caches and saves the program's option profiles from an XML config file chosen by product.
 * When a load fails it restores the file from a backup and retries. It applies a chosen profile to
 * the shared program settings, refills the special names list, and keeps machine registration
 * data, which is stored encrypted in the profiles. Most public methods first call LoadProfiles,
 * where force true rereads the file and false reuses the cached Profiles. Changing methods then
 * write back through SaveProfiles, which encrypts the machine data string, backs up the file on
 * the first save and serializes it. productCurrent ties later loads and saves to the file of the
 * last product used.
 */
namespace DrawTools
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Printing;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using DrawTools.App;
    using ResourcesBase;
    using Base;
    using Base.Drawing;
    using Base.Acad;
    using JaltaRa;

    [ComVisible(false)]
    public class ProfileManager : IDisposable
    {
        /// <summary>
        /// Refilled from the current profile by LoadNamesList.
        /// </summary>
        private SpecialNameManager NamesManager;
        /// <summary>
        /// The same object as AppManager.PgmSet, so applying a profile changes the running
        /// program's settings.
        /// </summary>
        CommonSettings.CurrentSettings pgmset;
        /// <summary>
        /// Cached profiles; null when the last load failed or before any load.
        /// </summary>
        CommonSettings.OptionProfiles Profiles;
        /// <summary>
        /// Cleared on the first successful load, so previousVersion and previousBuild keep the
        /// values from the first file this instance read.
        /// </summary>
        bool setPreviousVersion = true;
        int previousVersion;
        string previousBuild = "";
        /// <summary>
        /// Seed passed to SpecialText.FileKey2 to derive the keys for the machine data and the DAC
        /// string.
        /// </summary>
        string rts3542 = "FILE-KEY-SEED-PLACEHOLDER";
        private AppManager app;
        /// <summary>
        /// Only the first save made by this instance backs up the existing file.
        /// </summary>
        public bool FirstTimeSave = true;
        public bool FirstTimeRegister = true;
        /// <summary>
        /// Written into the profiles by SetBuildAndRegion on every save; set by the region methods
        /// and by GetRegion.
        /// </summary>
        public string Region = "EN";
        /// <summary>
        /// Collects the error id and path of each failed load attempt within one LoadProfiles call.
        /// </summary>
        string lastErrorMessage = "";
        /// <summary>
        /// Product used in the last load or save; the overloads without a product use it, so loads
        /// and saves reach the same config file.
        /// </summary>
        public string productCurrent = "";

        public ProfileManager(AppManager appIn, SpecialNameManager spec)
        {
            this.pgmset = appIn.PgmSet;
            this.NamesManager = spec;
            this.app =  appIn;
        }

        public bool IsValid { get { return (this.Profiles != null && this.Profiles.IsValid()); } }
        public bool IsKeyValid { get { return (this.Profiles != null && this.Profiles.IsKeyValid()); } }
        /// <summary>
        /// The expiry check is given the general SchoolMenu setting.
        /// </summary>
        public bool IsKeyExpired { get { return (this.Profiles != null && this.Profiles.IsKeyExpired(pgmset.GetGeneralSettings.SchoolMenu)); } }
        public bool IsKeySaveAllowed { get { return (this.Profiles != null && this.Profiles.IsKeyValid() && this.Profiles.IsKeySaveAllowed()); } }
        public string MachineEmail { get { if ((this.Profiles != null) && this.Profiles.IsKeyValid()) { return this.Profiles.MachineEmail; } else { return null; } } }

        /// <summary>
        /// The key is derived from the seed with version 50, unlike the file key, which uses the
        /// release settings' licence version. The prefixed ciphertext is URL-encoded so it can sit
        /// in a query string.
        /// </summary>
        public string GetEncryptedDAC()
        {
            string key = SpecialText.FileKey2(rts3542, 50, 1);
            return WebUtility.UrlEncode(SpecialText.EncryptWithPrefix(this.MachineDACId, key, "XXX:"));
        }
        
        /// <summary>
        /// Plain machine data string; the setter does nothing while no profiles are loaded.
        /// </summary>
        public string MachineDACId 
        {
            get { if (this.Profiles != null) { return this.Profiles.MachineDataString; } else { return null; } }
            set { if (this.Profiles != null) { this.Profiles.MachineDataString = value; } }
        }

        public string MachineMobile
        {
            get { if ((this.Profiles != null) && this.Profiles.IsKeyValid()) { return this.Profiles.MachineMobile; } else { return null; } }
        }

        public string EndDate
        {
            get { if ((this.Profiles != null) && this.Profiles.IsKeyValid()) { return this.Profiles.EndDate; } else { return null; } }
        }

        public bool IsKeyRego { get { return (this.Profiles != null && this.Profiles.IsKeyValid() && this.Profiles.IsKeyRego()); } }
        
        public void Dispose()
        {
            this.Clear();
        }

        public void Clear() 
        {
        }

        /// <summary>
        /// Profiles must already be loaded, since the current profile is read before any check. The
        /// method returns true only when the name differs, ignoring case, from the current profile
        /// and a profile of that name exists; that profile's settings are then copied into pgmset.
        /// The same name with registry use returns false without reapplying. The same name without
        /// registry use reapplies the settings but still returns false. An unknown name returns
        /// false and leaves the current profile unchanged.
        /// </summary>
        public bool SetCurrentProfile(string startProfileName)
        {
            CommonSettings.OptionProfile profile = Profiles.GetCurrentProfile();
            if (string.IsNullOrEmpty(startProfileName))
            {
                return false;
            }
            bool flag = string.Compare(startProfileName, profile.ProfileName, StringComparison.OrdinalIgnoreCase) != 0;
            if (!flag && this.pgmset.UseRegistry)
            {
                return false;
            }
            CommonSettings.OptionProfile profileByName = Profiles.GetProfileByName(startProfileName);
            if (profileByName != null)
            {
                Profiles.CurrentProfile = profileByName.Key;
                profileByName.GetProgramSettings(this.pgmset);
                return flag;
            }
            return false;
        }

        /// <summary>
        /// Always rereads the product's file. The names list is refilled even when no profiles
        /// loaded, which leaves it empty. Returns true only when the start profile replaced the
        /// current one.
        /// </summary>
        public bool StartProfileManager(string startProfileName, string product)
        {
            bool flag = false;
            bool force = true;
            LoadProfiles(force, product);
            if (Profiles != null)
            {
                if (!string.IsNullOrEmpty(startProfileName))
                {
                    flag = SetCurrentProfile(startProfileName);
                }
                // Build information is recorded even when no start profile is given.
                this.pgmset.SetBuildInformation(Profiles.Build, Profiles.BuildDate, startProfileName);
            }
            LoadNamesList();
            return flag;
        }

        public CommonSettings.OptionProfiles LoadProfiles(bool force = true)
        {
            return LoadProfiles(force, this.productCurrent);
        }

        /// <summary>
        /// Makes at most four read attempts. After each failed one, Utility.RestoreFile is given
        /// the path, "$" and the pass number in brackets, for example "(2)". Returns the last
        /// result, which is null if every attempt failed.
        /// </summary>
        public CommonSettings.OptionProfiles LoadProfiles(bool force, string product)
        {
            this.lastErrorMessage = null;
            this.productCurrent = product;
            string profilePath = Utility.GetConfigFileName(pgmset, product);
            CommonSettings.OptionProfiles Prof = null;
            bool RestoreNow = true;
            for (int pass = 1; RestoreNow && pass < 5; pass++)
            {
                Prof = LoadProfiles(profilePath, force, ref RestoreNow);
                if (RestoreNow)
                {
                    Utility.RestoreFile(profilePath, (JobLogManager)null, "$", string.Format("({0})", pass));
                }
            }
            return Prof;
        }

        /// <summary>
        /// Rereads only when the file exists and force is set or nothing is cached. A missing file
        /// with a cache keeps the cache, and a read error discards it. A null result sets
        /// RestoreNow so the caller restores and retries.
        /// </summary>
        private CommonSettings.OptionProfiles LoadProfiles(string profilePath, bool force, ref bool RestoreNow)
        {
            RestoreNow = false;
            if (File.Exists(profilePath))
            {
                if (force || this.Profiles == null)
                {
                    try
                    {
                        SerializedFormat format = SerializedFormat.Xml;
                        Profiles = ObjectXMLSerializer<CommonSettings.OptionProfiles>.Load(profilePath, format, null);
                        Profiles.SetBuildAndRegion(Profiles.ProgramRegion);
                    }
                    catch (Exception exception)
                    {
                        this.Profiles = null;
                        app.SetLastError("mc.Profile.Open.Damage", profilePath+" " + exception.Message);
                    }
                }
            }
            else  if (this.Profiles == null)
            {
                app.SetLastError("mc.Profile.Open.Missing", profilePath);
            }
            if (this.Profiles == null)
            {
                RestoreNow = true;
                // Appending to the null set at the start of the public load begins from an empty
                // string.
                this.lastErrorMessage +=  app.LastErrorId+ " "+app.LastErrorPath+" ";
            }
            else
            {
                if(setPreviousVersion)
                {
                    setPreviousVersion = false;
                    previousVersion = Profiles.VersionPrevious;
                    previousBuild = Profiles.BuildPrevious;
                }
                // Machine data of 10 bytes or fewer is ignored. Bytes whose text contains an XML
                // declaration are taken as plain text; otherwise they are decrypted with the file
                // key built from the seed and the licence version.
                if (Profiles.MachineData != null && Profiles.MachineData.Length > 10)
                {
                    string machineData = JaltaRa.Tools.ByteArrayToString(Profiles.MachineData);
                    if (machineData.Contains("?xml version"))
                    {
                        Profiles.MachineDataString = machineData;
                    }
                    else
                    {
                        Profiles.MachineDataString = SpecialText.Decrypt(Profiles.MachineData,
                            SpecialText.FileKey2(rts3542, pgmset.GetReleaseSettings.ValroniaLicenceVersion, 1));
                    }
                }
                Profiles.LoadMachineList();
            }
            return this.Profiles;
        }

        public void LoadNamesList()
        {
            // Cleared first so names from a previous profile do not remain when no profile is
            // found.
            this.NamesManager.Clear();
            if (this.Profiles != null)
            {
                CommonSettings.OptionProfile pro = this.Profiles.GetProfile(this.Profiles.CurrentProfile);
                if (pro != null)
                {
                    // Job-file flags are set before the names dictionary is filled from the
                    // profile's "Names" data.
                    SetNameFlags(pro);
                    pro.LoadNamesDictionary("Names", this.NamesManager.GetList());
                }
            }
        }

        /// <summary>
        /// ChangeGraphicsRegion 1 marks a graphics region rebuild as needed, which
        /// IsGraphicRegionBuildRequired reads back; the change stays in the cached profiles until a
        /// save.
        /// </summary>
        public void SetNewRegion(string pick)
        {
            Profiles = LoadProfiles(false);
            if (Profiles != null)
            {
                Profiles.ProgramRegion = Region = pick;
                Profiles.ChangeGraphicsRegion = 1;
            }
        }

        /// <summary>
        /// Same as SetNewRegion, but writes 0 to clear the rebuild mark.
        /// </summary>
        public void SetRegionAfterBuild(string pick)
        {
            Profiles = LoadProfiles(false);
            if (Profiles != null)
            {
                Profiles.ProgramRegion = Region = pick;
                Profiles.ChangeGraphicsRegion = 0;
            }
        }

        public bool IsGraphicRegionBuildRequired()
        {
            Profiles = LoadProfiles(false);
            return (Profiles.ChangeGraphicsRegion == 1);
        }

        public void SetNameFlags(CommonSettings.OptionProfile pro)
        {
            // Only names that are neither already in the job file nor system names are examined;
            // those in the listed set get InJobFile set, and no flag is ever cleared here.
            foreach (object obj2 in pro.NameGroups)
            {
                foreach (CommonSettings.SpecialName sp in ((CommonSettings.NameGroup)obj2).Names)
                {
                    if (!sp.InJobFile && !sp.SystemFlag)
                    {
                        string sname = sp.NameText;

                        switch (sname)
                        {
                            case "Company.Name":
                            case "Job.RefNo":
                            case "Job.Description":
                            case "Scale.Plan":
                            case "Scale.LongHorizontal":
                            case "Scale.LongVertical":
                            case "Interval.Major.Contour":
                            case "Interval.Minor.Contour":
                            case "Surveyed.By":
                            case "Surveyed.Date":
                            case "Client.Name":
                            case "Client.Contact.Details":
                            case "Client.Address1":
                            case "Client.Address2":
                            case "Client.Address3":
                            case "Company.Address1":
                            case "Company.Address2":
                            case "Company.Address3":
                            case "Plan.Area":
                            case "Plan.Perimeter":
                            case "Plan.Plot.Number":
                            case "Plan.Plot.Pages":
                            sp.InJobFile = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns "default" when no profiles can be loaded.
        /// </summary>
        public string GetCurrentProfileName()
        {
            Profiles = LoadProfiles(false);
            if (Profiles != null)
            {
                return Profiles.GetCurrentName(Profiles.CurrentProfile);
            }
            else
            {
                return "default";
            }
        }


        /// <summary>
        /// The load only ensures a first load has happened; the value itself was fixed at that
        /// first successful load.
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
        /// Also updates Region, so the next save writes the region read from the file.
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
        /// Forces a reread when nothing is cached or the cache is invalid; otherwise load decides.
        /// </summary>
        public CommonSettings.OptionProfile GetCurrentProfile(bool load)
        {
            if ( Profiles == null ) { load = true; }
            else if ( !Profiles.IsValid())  { load = true; }

            if (load) { this.Profiles = LoadProfiles(true); }
            if (this.Profiles != null) { return this.Profiles.GetCurrentProfile(); }
            return null;
        }

        /// <summary>
        /// This and the following setting methods reread the file, change the profiles, then save
        /// to the productCurrent file.
        /// </summary>
        public void SavePlotSettings(CommonSettings.CurrentSettingsPlot plotset)
        {
            this.Profiles = LoadProfiles(true);
            Profiles.SavePlotSettings(plotset);
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
        }

        /// <summary>
        /// Adds the machine when no machine data string exists yet; otherwise updates it.
        /// </summary>
        public void SaveMachineData(string singleMachine)
        {
            this.Profiles = LoadProfiles(true);
            if (string.IsNullOrEmpty(this.Profiles.MachineDataString))
            {
                this.Profiles.AddMachine(singleMachine);
            }
            else
            {
                this.Profiles.UpdateMachine(singleMachine);
            }
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
        }

        /// <summary>
        /// Rereads the profiles and, if the key is not registered, updates the machine key before
        /// asking the platform for the machine key.
        /// </summary>
        public string CheckMachineData()
        {
            this.Profiles = this.LoadProfiles(true);
            string returnMessage = null;
            bool startWeb = false;
            this.FirstTimeRegister = false;
            string webMessages = "";
            string machineEmail = Profiles.MachineEmail;
            string machineMobile = Profiles.MachineMobile;
            string machineData = Profiles.MachineDataString;
            if (!Profiles.IsKeyRego())
            {
                Profiles.UpdateMachineKey();
            }
            string machineKey = Platform.GetMachineKey();
            // With both email and mobile set, and neither of them the text "null", a machine key
            // causes Utility.GetHttpURL to be called with "keyc" each time. In that case startWeb
            // is set only for an expired or unregistered key. Missing contact details with a key
            // also call it and set startWeb. Without a key nothing is fetched or saved, and null
            // is returned.
            if ((!string.IsNullOrEmpty(machineEmail) && machineEmail != "null") &&
                (!string.IsNullOrEmpty(machineMobile) && machineMobile != "null"))
            {
                if (!string.IsNullOrEmpty(machineKey))
                {
                    if (Profiles.IsKeyExpired(false)) { startWeb = true; }
                    else if (!Profiles.IsKeyRego()) { startWeb = true; }
                    if (string.IsNullOrEmpty(webMessages))
                    {
                        webMessages = Utility.GetHttpURL("keyc", Platform.Execute(Task.WebSiteRestPath),
                            "&mc={0}&em={1}&mo={2}", machineKey, machineEmail, machineMobile);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(machineKey))
            {
                webMessages = Utility.GetHttpURL("keyc", Platform.Execute(Task.WebSiteRestPath),
                    "&mc={0}&em={1}&mo={2}", machineKey, machineEmail, machineMobile);
                startWeb = true;
            }
            // The fetched text becomes the machine data and is saved. A newly valid registration
            // gets the thank-you message; otherwise a registered key reports its expiry days, and
            // an unregistered one reached through startWeb asks the user to register.
            if (!string.IsNullOrEmpty(webMessages))
            {
                if (string.IsNullOrEmpty(Profiles.MachineDataString))
                {
                    Profiles.AddMachine(webMessages);
                }
                else
                {
                    Profiles.UpdateMachine(webMessages);
                }
                SaveProfiles((CommonSettings.OptionProfiles)null);
                FirstTimeRegister = false;
                if (startWeb && Profiles.IsKeyRego() && !Profiles.IsKeyExpired(false))
                {
                    returnMessage = "Your licence is valid until: " + Profiles.GetCurrentEndDate() + 
                        " Thank You for registering.";
                }
                else if (Profiles.IsKeyRego())
                {
                    // A negative count means the licence is already past its end date: -3 gives
                    // "expired 3 days ago", while 0 gives no message. SaveRequired is set after
                    // the save, so SaveProfilesOnChange writes again later.
                    int xdays = Profiles.GetExpiryDays(false);
                    if (xdays != 0)
                    {
                        Profiles.SaveRequired = true;
                        if (xdays < 0)
                        {
                            returnMessage = "Your licence expired " + Math.Abs(xdays) + " days ago.  (Expiry on " + Profiles.GetCurrentEndDate() + ").";
                        }
                        else
                        {
                            returnMessage = "Your licence will expire in: " + xdays + " days.  (Expiry on " + Profiles.GetCurrentEndDate() + ").";
                        }
                    }
                }
                else if (startWeb)
                {
                    FirstTimeRegister = true;
                    returnMessage = "register now";
                }
            }
            return returnMessage;
        }
        
        /// <summary>
        /// Returns the message from UpdateMachineKey after the change is saved.
        /// </summary>
        public string UpdateMachineData()
        {
            this.Profiles = LoadProfiles(true);
            string mesg = Profiles.UpdateMachineKey();
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
            return mesg;
        }

        public bool LoadPlotSettings(string name, CommonSettings.CurrentSettingsPlot ps)
        {
            this.Profiles = LoadProfiles(true);
            return Profiles.LoadPlotSettings(name, ps);
        }

        /// <summary>
        /// "Plot.Settings" lists the plot setting names. Other group names read the current
        /// profile's named data and split it into a string array. Returns null when there is no
        /// data or no current profile.
        /// </summary>
        public string[]  GetSettingsList(string groupName)
        {
            string [] vars = null;
            this.Profiles = LoadProfiles(true);
            if (groupName == "Plot.Settings")
            {
                vars = Profiles.GetPlotSettingsNames();
            }
            else
            {
                CommonSettings.OptionProfile pro = Profiles.GetCurrentProfile();
                if (pro != null)
                {
                    string value = pro.GetNamedData(groupName);
                    if (!string.IsNullOrEmpty(value))
                    {
                        vars = JaltaRa.StringTools.StringToCleanStringArray(value);
                    }
                }
            }
            return vars;
        }

        public void DeleteSetting(string groupName, string name)
        {
            this.Profiles = LoadProfiles(true);
            Profiles.DeleteSetting(groupName, name);
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
        }

        public void AddNewSetting(string groupName, string name)
        {
            this.Profiles = LoadProfiles(true);
            Profiles.AddNewSetting(groupName, name);
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
        }

        public void CopySetting(string groupName, string name, string newname)
        {
            this.Profiles = LoadProfiles(true);
            Profiles.CopySetting(groupName, name, newname);
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
        }

        public void RenameSetting(string groupName, string name, string newname)
        {
            this.Profiles = LoadProfiles(true);
            Profiles.RenameSetting(groupName, name, newname);
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
        }

        /// <summary>
        /// Does not save; the change stays in the cached profiles until a later save.
        /// </summary>
        public void UpdateSettingContent(string name, string content, bool force)
        {
            this.Profiles = LoadProfiles(force);
            Profiles.UpdateSettingContent(name, content);
        }

        /// <summary>
        /// Copies pgmset into the profiles and saves; namesUpdate also refills the names list.
        /// </summary>
        public void UpdateCurrentProfile(bool namesUpdate, bool force)
        {
            this.Profiles = this.LoadProfiles(force);
            this.Profiles.StoreProgramSettings(this.pgmset);
            this.SaveProfiles((CommonSettings.OptionProfiles)null);
            if (namesUpdate)
            {
                this.LoadNamesList();
            }
        }



        public void ReloadCurrentProfile()
        {
            ReloadProfileWithLoadOrSave(null);
        }

        /// <summary>
        /// Null, or an array shorter than two, only reloads the profile and names. Otherwise
        /// element 0 is the command and element 1 the style name. "LoadTextSetting" copies the
        /// named style into pgmset, and "SaveTextSetting" stores pgmset's style under that name and
        /// saves.
        /// </summary>
        public void ReloadProfileWithLoadOrSave(string[] currentTextStyleName)
        {
            CommonSettings.OptionProfile profile = this.GetCurrentProfile(true);
            this.LoadNamesList();
            if ((currentTextStyleName != null) && (currentTextStyleName.Length > 1))
            {
                if (currentTextStyleName[0] == "LoadTextSetting")
                {
                    this.pgmset.SetTextStyle(profile.GetTextStyle(currentTextStyleName[1]));
                }
                else if (currentTextStyleName[0] == "SaveTextSetting")
                {
                    profile.UpdateTextStyle(this.pgmset.GetTextStyle, currentTextStyleName[1]);
                    this.SaveProfiles(this.Profiles);
                }
            }
        }

        /// <summary>
        /// Passes true to Utility.BackupExistingXMLFile for the template file in the support path.
        /// </summary>
        public void DeleteTemplateFile()
        {
            Utility.BackupExistingXMLFile(Path.Combine(pgmset.GetGeneralSettings.SupportPath,
                pgmset.GetGeneralSettings.TemplateFileName), true);
        }

        public void DeleteConfigFile(string product)
        {
            Utility.BackupExistingXMLFile(Utility.GetConfigFileName(pgmset, product), true);
        }
        
        /// <summary>
        /// Writes only when a change has been flagged, using the given product's file.
        /// </summary>
        public void SaveProfilesOnChange(string product)
        {
            if (this.Profiles != null && this.Profiles.SaveRequired)
            {
                this.SaveProfiles((CommonSettings.OptionProfiles)null, product);
            }
        }

        public void SaveProfiles(CommonSettings.OptionProfiles data)
        { 
           SaveProfiles(data, productCurrent); 
        }
        
        /// <summary>
        /// With data null the cached Profiles are written; otherwise data is written. An invalid
        /// object shows a message and nothing is written. Before serializing, the machine data
        /// string is encrypted into MachineData with the file key. When no string is found,
        /// MachineData keeps its earlier bytes.
        /// </summary>
        public void SaveProfiles(CommonSettings.OptionProfiles data, string product)
        {
            this.productCurrent = product;
            string profilePath = Utility.GetConfigFileName(pgmset, product);

            if (data != null && !data.IsValid())
            {
                MessageBox.Show("File: " + profilePath + " not created. (ProfilesSave(Data))");
            }
            else if (Profiles != null && !Profiles.IsValid())
            {
                MessageBox.Show("File: " + profilePath + " not created. (ProfilesSave(null))");
            }
            else
            {
                try
                {
                    string datastring = "";
                    if (data != null)
                    {
                        datastring = data.MachineDataString;
                    }
                    else if (Profiles != null)
                    {
                        datastring = Profiles.MachineDataString;
                    }
                    // Falls back to the cached profiles' string.
                    if (string.IsNullOrEmpty(datastring))
                    {
                        datastring = this.MachineDACId;
                    }

                    if (!string.IsNullOrEmpty(datastring))
                    {
                        if (data != null)
                        {
                            data.MachineData = SpecialText.EncryptCDATA(datastring,
                                SpecialText.FileKey2(rts3542, pgmset.GetReleaseSettings.ValroniaLicenceVersion, 1));
                        }
                        else if (Profiles != null)
                        {
                            Profiles.MachineData = SpecialText.EncryptCDATA(datastring,
                                SpecialText.FileKey2(rts3542, pgmset.GetReleaseSettings.ValroniaLicenceVersion, 1));
                        }
                    }
                    // Only the first save by this instance backs up the existing file.
                    if (FirstTimeSave)
                    {
                        Utility.BackupExistingXMLFile(profilePath);
                    }
                    if (data == null)
                    {
                        Profiles.SetBuildAndRegion(Region);
                        ObjectXMLSerializer<CommonSettings.OptionProfiles>.Save(Profiles, profilePath, SerializedFormat.Xml, null);
                    }
                    else
                    {
                        data.SetBuildAndRegion(Region);
                        ObjectXMLSerializer<CommonSettings.OptionProfiles>.Save(data, profilePath, SerializedFormat.Xml, null);
                    }
                }
                catch (Exception exception)
                {
                    // Only the exact UnauthorizedAccessException type takes this branch; any other
                    // exception, including a subclass, gets the general message.
                    if (exception.GetType() == typeof(UnauthorizedAccessException))
                    {
                        app.SetLastError("mc.Profile.Save.Error", "Save Error for File: " 
                            + profilePath + ", File Not saved. UnauthorizedAccessException Message: "
                            + exception.ToString());
                        MessageBox.Show(PDN_Resources.GetString("mc.File.Access.Error"));
                    }
                    else
                    {
                        app.SetLastError("mc.Profile.Save.Error", "Save Error for File: " + profilePath +
                            ", File Not saved. Message: " + exception.ToString());
                        MessageBox.Show("Unauthorized Access for File: " + profilePath +
                            ", File Not saved. Please move the valronia.config.xml file. Message: " + exception.ToString());
                    }
                }

                // If no file exists after the attempt, it is restored from backup with "(1)".
                if (!File.Exists(profilePath))
                {
                    Utility.RestoreFile(profilePath, (JobLogManager)null, "$", "(1)");
                }
            }

            // Reset even when the validity check skipped the write, so SaveProfilesOnChange does
            // nothing until SaveRequired is set again.
            FirstTimeSave = false;
            Profiles.SaveRequired = false;
        }
    }
}
