/*
 * Keeps the program's licence state in step across a small encrypted key/value store, registration
 * codes, and two copies of a registration record. LoadData decrypts and checks the store, and
 * GetDataStore encrypts it again; the store is rebuilt when its version or build no longer
 * matches. Registration codes are built from the current Windows account name plus a key held in a
 * field, and a match rewrites the records through ReDrawAll. The demo checks run only on a random
 * share of calls and can close the program or switch it to the school menu. SetTheKeys1 and
 * SetTheKeys2 replace standardKey and professionalKey in place, so they must run before any code
 * check that reads those fields.
 */
#region Using Directives

using System;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

#region Program Data

using File_MCD = DGSResources.RecentFiles_MC;
using CommonSettings;
using CommonSettings.Files;

#endregion

#endregion

namespace DrawTools
{
    /// <summary>
    /// One instance holds the key fields, the decoded dataStore and the cached start data across
    /// calls. Most methods change the shared CurrentSettings object directly rather than returning
    /// values.
    /// </summary>
    [ComVisible(false)]
    public class LicenceManager : IDisposable
    {

        #region Constructor and Destroy

        /// <summary>
        /// ParentControlID is kept only as the target of the messages that IsProgramClosingNow
        /// posts.
        /// </summary>
        public LicenceManager(DocManagerBase doc, CurrentSettings set, Int32 parentID)
        {
            this.DocManager = doc;
            this.PgmSet = set;
            this.ParentControlID = parentID;
        }

        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
        }

       #endregion

        #region Load And Save Data


        /// <summary>
        /// The loop runs at most twice. The first pass parses the decrypted text. If that text has
        /// no "ver" or "build" entry, or either one differs from the running program, the
        /// dictionary is cleared and the text set to null. The second pass then parses a fresh
        /// store from CreateDataStore. dataStore must be empty on entry, because Dictionary.Add
        /// throws on a key that is already present, including a key repeated inside the text.
        /// </summary>
        public void LoadData(string data)
        {
            String datastoreEncypt = "";
            // This replaces dataStoreKey with a value derived from its own current value.
            // GetDataStore encrypts with whatever the field then holds, so GetDataStore is meant
            // to follow LoadData.
            dataStoreKey = ResourcesBase.SpecialText.HiddenKey1(dataStoreKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            datastoreEncypt = ResourcesBase.SpecialText.Decrypt(data, dataStoreKey);
            bool checkStore = true;
            while (checkStore)
            {
                // A fresh store is built when decryption yields null or empty. checkStore goes
                // false so the new store is parsed but not checked again, which ends the loop
                // after this pass.
                if (String.IsNullOrEmpty(datastoreEncypt))
                {
                    datastoreEncypt = CreateDataStore();
                    checkStore = false;
                }

                // Segments alternate key and value; for example "ver:5:build:x" gives ver=5 and
                // build=x. A trailing key with no value after it is dropped.
                string[] vals = datastoreEncypt.Split(':');
                String key = "";
                bool shift = false;
                foreach (String s in vals)
                {
                    if (shift)
                        dataStore.Add(key, s);
                    else
                        key = s;
                    shift = !shift;
                }
                // Only text that came from the caller is checked; a store just built by
                // CreateDataStore is accepted as it is.
                if (checkStore)
                {
                    if (!dataStore.ContainsKey("ver"))
                        checkStore = true;
                    else
                        checkStore = dataStore["ver"] != Base.Platform.Execute(Base.Task.ProductVersion);
                    if (!checkStore)
                    {
                        if (!dataStore.ContainsKey("build"))
                            checkStore = true;
                        else
                            checkStore = dataStore["build"] != (ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Date.US")).Replace(':', '-');
                    }
                    if (checkStore)
                    {
                        // Setting the text to null sends the next pass into the empty branch,
                        // which rebuilds the store.
                        dataStore.Clear();
                        datastoreEncypt = null;
                    }
                }
            }
        }

        /// <summary>
        /// The result has the form
        /// "end:&lt;date&gt;:start:&lt;today&gt;:ver:&lt;version&gt;:build:&lt;build&gt;". Dates
        /// use the en-US short pattern "d", whose separators are slashes, so they survive the split
        /// on colons.
        /// </summary>
        string CreateDataStore()
        {
            DateTimeFormatInfo culture = (new CultureInfo("en-US", false)).DateTimeFormat;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            DateTime test;
           // TryParse reads the string with the current culture. If parsing fails, test stays at
           // DateTime.MinValue and "end" is measured from there.
           DateTime.TryParse("03/03/2023",out test);
            // 337 + 28 = 365 days, the same span that ay8kt9c and IsTimerExpired add to their own
            // copy of this date.
            test = test.AddDays(337 + 28);
            sb.Append("end:");
            // The "end" value is written with a fixed culture, so stores made on machines with
            // different regional settings use the same layout.
            sb.Append(test.ToString("d", culture));
            sb.Append(":");
            sb.Append("start:");
            sb.Append(DateTime.Now.ToString("d", culture));
            sb.Append(":");
            sb.Append("ver:");
            sb.Append(Base.Platform.Execute(Base.Task.ProductVersion));
            sb.Append(":");
            sb.Append("build:");
            sb.Append((ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Date.US")).Replace(':', '-'));
            return sb.ToString();
        }

        /// <summary>
        /// The pairs are joined back into "key:value:key:value" in dictionary enumeration order,
        /// which LoadData's alternating split reads back. An empty store encrypts an empty string.
        /// </summary>
        public String GetDataStore()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (String key in dataStore.Keys)
            {
                if (sb.Length > 0)
                    sb.Append(":");
                sb.Append(key + ":" + dataStore[key]);
            }

            return ResourcesBase.SpecialText.Encrypt(sb.ToString(), dataStoreKey);
        }

        #endregion

        #region Common Variables

        /// <summary>
        /// SetTheKeys1 overwrites this in place with a derived key. Both registration checks and
        /// TestOldSetupAndSetDown read the derived value.
        /// </summary>
        string standardKey = "STANDARD_KEY_PLACEHOLDER";


        /// <summary>
        /// Stays null until wytrtwy first needs it. It is then filled by
        /// OpenUserStoreForRegisterData and reused on later calls.
        /// </summary>
        private File_MCD.MCstartdata pgmStartData = null;
        private DocManagerBase DocManager;
        private CurrentSettings PgmSet;
        private Int32 ParentControlID;
        /// <summary>
        /// The two generators use the tick count and its bitwise complement as seeds, so they do
        /// not produce the same sequence. The cast keeps only the low 32 bits of the tick count.
        /// </summary>
        Random shuffle1 = new System.Random((Int32)System.DateTime.Now.Ticks);
        Random shuffle2 = new System.Random((Int32)(~System.DateTime.Now.Ticks));
        DateTime shuffleTime = DateTime.Now.ToUniversalTime();

        #endregion

        #region Registration Hash Code: Verify and Change

        string professionalKey = "PROFESSIONAL_KEY_PLACEHOLDER";
        /// <summary>
        /// Filled only by LoadData, and read back by GetDataStore.
        /// </summary>
        Dictionary<String, String> dataStore = new Dictionary<string, string>();
        string dataStoreKey = "DATASTORE_KEY_PLACEHOLDER";

        private enum RunTypes
        {
            NoType = 3405,
            Demonstration = 6709,
            Standard = 8749,
            Educational = 16573,
            Professional = 27899,
            Spare1 = 32597,
            Spare2 = 45973
        }

        /// <summary>
        /// These values are only assigned to issueCode and compared with it for equality. NoType is
        /// the state where no check has failed yet.
        /// </summary>
        private enum FallBackTypes
        {
            NoType=350,
            NoIS=409,
            NoRego=489,
            NoLicence=573,
            NoISData=609,
            NoRegoData=689,
            NoLicenceData=673,
            ISAndLicence=3809,
            ISAndRego=7989,
            RegoAndLicence=8573
        }


        /// <summary>
        /// Each call feeds the current field value back in, so the key depends on how many times
        /// this has run.
        /// </summary>
        public void SetTheKeys1()
        {
            standardKey = ResourcesBase.SpecialText.HiddenKey1(standardKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
        }

        public void SetTheKeys2()
        {
            professionalKey = ResourcesBase.SpecialText.HiddenKey2(professionalKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
        }

        /// <summary>
        /// Student is set when the release is educational or the school menu is switched on. The
        /// returned flag is read again from settings, not from DocManager.
        /// </summary>
        public bool GetIsDemo()
        {
            DocManager.Demo = PgmSet.GetReleaseSettings.IsDemo();
            DocManager.Student = PgmSet.GetReleaseSettings.IsEducational() || PgmSet.GetGeneralSettings.SchoolMenu;
            DocManager.SetDataFilePath(PgmSet.GetGeneralSettings.DataFiles, PgmSet.GetGeneralSettings.LastDirectoryKey);
            return (PgmSet.GetReleaseSettings.IsDemo());
        }

        /// <summary>
        /// The standard code is tried before the professional one. A match stores the Licence
        /// inside the audit method, switches the version and rewrites both records through
        /// ReDrawAll. With no match, settings stay unchanged, but the DocManager flags are still
        /// refreshed.
        /// </summary>
        public void SetRegisterKey(String code)
        {
            if (GetAuditRegoCodeVersion(code))
            {
                PgmSet.GetReleaseSettings.SetVersion1();
                ReDrawAll();
            }
            else if (GetAuditRegoCodeVersion2(code))
            {
                PgmSet.GetReleaseSettings.SetVersion2();
                ReDrawAll();
            }
            GetIsDemo();
        }

        /// <summary>
        /// This only tests the code and changes no state, unlike the two Version variants. Both
        /// expected codes are derived from the current Windows account name, so a code matches only
        /// under the account it was made for.
        /// </summary>
        public bool GetAuditRegoCode(String code)
        {
            String trueKey = ResourcesBase.SpecialText.FileKey(System.Security.Principal.WindowsIdentity.GetCurrent().Name.ToString(), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            return (code == ResourcesBase.SpecialText.FileKey2(trueKey + standardKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1)
                || code == ResourcesBase.SpecialText.FileKey2(trueKey + professionalKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1)
                );
        }

        /// <summary>
        /// On a match, Licence gets the expected code encrypted under the user-derived key plus the
        /// standard key. This is the same shape that TestOldSetupAndSetDown builds from the UK
        /// setting when it reads Licence back.
        /// </summary>
        public bool GetAuditRegoCodeVersion(String code)
        {
            String trueKey = ResourcesBase.SpecialText.FileKey(System.Security.Principal.WindowsIdentity.GetCurrent().Name.ToString(), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            String auditKey = ResourcesBase.SpecialText.FileKey2(trueKey + standardKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            Boolean check2 = code == auditKey;
            if (check2)
            {
                PgmSet.GetReleaseSettings.Licence = ResourcesBase.SpecialText.Encrypt(auditKey, trueKey + standardKey);
            }
            return (check2);
        }

        /// <summary>
        /// This is the professional-key counterpart of GetAuditRegoCodeVersion, with the same side
        /// effect on Licence when the code matches.
        /// </summary>
        public bool GetAuditRegoCodeVersion2(String code)
        {
            String trueKey = ResourcesBase.SpecialText.FileKey(System.Security.Principal.WindowsIdentity.GetCurrent().Name.ToString(), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            String auditKey = ResourcesBase.SpecialText.FileKey2(trueKey + professionalKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            Boolean check2 = code == auditKey;
            if (check2)
            {
                PgmSet.GetReleaseSettings.Licence = ResourcesBase.SpecialText.Encrypt(auditKey, trueKey + professionalKey);
            }
            return (check2);
        }

        #endregion

        #region Demonstration Timer Checks

        #region For In Program Demonstration Timer Control
        /// <summary>
        /// A random value modulo 5 is zero on about one call in five; all other calls return 2 at
        /// once. On a sampled call, fewer than 120 Views gives 3. From 120 up to 149 Views, Days
        /// decides: under 20 gives 3, under 50 gives 7, and anything more gives 60. At 150 Views or
        /// more, the method falls through to 2. For example, Views 130 and Days 30 returns 7.
        /// </summary>
        public Int32 wytrtwy()
        {
            Int32 remainder;
            Math.DivRem(shuffle1.Next(Int32.MaxValue), 5, out remainder);
            if (remainder == 0)
            {
                // On a normal return OpenUserStoreForRegisterData leaves pgmStartData non-null, so
                // the data is loaded only once.
                if (pgmStartData == null)
                    OpenUserStoreForRegisterData();
                if (pgmStartData != null)
                {
                    if (pgmStartData.Views < 120)
                        return (3);
                    if (pgmStartData.Views < 150)
                    {
                        if (pgmStartData.Days < 20)
                            return (3);
                        else if (pgmStartData.Days < 50)
                            return (7);
                        else
                            return (60);
                    }
                }
            }
            return (2);
        }

        /// <summary>
        /// A remainder modulo 1 is always 0, so the update branch runs on every call. The method
        /// reads the record from isolated storage, adds one to Views, recomputes Days from the
        /// install date, and writes the record back under the same file name.
        /// </summary>
        public void OpenUserStoreForRegisterData()
        {
            Int32 remainder;
            Math.DivRem(shuffle1.Next(Int32.MaxValue), 1, out remainder);
            File_MCD.MCpgmdata pgmData = null;
            Boolean usstored = false;
            IsolatedStorageFile isStore = null;
            string strFile = ResourcesBase.PDN_Resources.GetString("Application.File.1040.Text") + ResourcesBase.PDN_Resources.GetString("Application.File.Ext.Text");
            try
            {
                isStore = IsolatedStorageFile.GetUserStoreForDomain();
                usstored = true;
                String[] files = isStore.GetFileNames(strFile);
                // The file name is passed as the search pattern. An empty result means no saved
                // record yet, and the current value of pgmStartData is kept.
                if (files != null && files.Length != 0)
                {
                    pgmData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Load(strFile, isStore, ResourcesBase.SerializedFormat.Xml);
                    pgmStartData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCstartdata>.LoadFromSecureString(pgmData.ProgramData, strFile,  PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                }
            }
            catch
            {
                // Any failure to open or decode the store discards the data, so counting starts
                // again from a new record.
                pgmStartData = null;
            }
            if (remainder == 0)
            {
                if (pgmStartData == null)
                {
                    pgmStartData = new File_MCD.MCstartdata();
                }
                try
                {
                    pgmStartData.Views++;
                    pgmStartData.Days = DateTime.Now.ToUniversalTime().Ticks - PgmSet.GetReleaseSettings.InstallDate.ToUniversalTime().Ticks;
                    // 864000000000 is the tick count of one day (10,000,000 ticks per second ×
                    // 86,400 seconds), so Days holds the days since InstallDate. ReDrawAll resets
                    // that date to today.
                    pgmStartData.Days = pgmStartData.Days / 864000000000;
                    pgmData = new File_MCD.MCpgmdata();
                    string pData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCstartdata>.SaveToSecureString(pgmStartData, strFile, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                    pgmData.ProgramData = pData;
                    ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Save(pgmData, strFile, isStore, ResourcesBase.SerializedFormat.Xml);
                }
                catch { }
            }
            // If GetUserStoreForDomain threw, isStore is null: the save above fails inside its own
            // try, and the store is not closed.
            if (usstored)
                isStore.Close();
            if (pgmStartData == null)
                pgmStartData = new File_MCD.MCstartdata();
        }

        #endregion

        private string GetLicencePath(string PgmPath)
        {
            // This gives the executable's directory, a separator, then the resource file name, so
            // the licence file always sits beside the program.
            return (string.Format("{0}{1}{2}", PgmPath, Path.DirectorySeparatorChar, ResourcesBase.PDN_Resources.GetString("Application.File.1010.Text")));
        }

        /// <summary>
        /// This runs when a random value modulo 973 is below 100, about 100 calls in 973 (10.3%).
        /// It first sets the version from whether Licence matches the older UK-based format. It
        /// then loads the user-store record, the licence file and the settings KeyData in turn.
        /// Each stage runs only while issueCode is still NoType, so issueCode ends up naming the
        /// first stage that failed. The outer catch swallows every failure after the version step.
        /// </summary>
        public void TestOldSetupAndSetDown()
        {
            Int32 remainder;
            Math.DivRem(shuffle1.Next(Int32.MaxValue), 973, out remainder);
            if (remainder < 100)
            {
                try
                {
                    /*
                     * This is to overcome the older version where the registration could be entered into the registry
                     * This is ignored by GetAuditRegoCode because the format of the rego code is stored in the isolated storage
                     * So we take the registry format an use it as if it was a set file format
                     */
                    String RegResultKeyStandard = ResourcesBase.SpecialText.Encrypt(ResourcesBase.SpecialText.FileKey2(PgmSet.GetReleaseSettings.UK + standardKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1),
                            PgmSet.GetReleaseSettings.UK + standardKey);
                    String RegResultKeyProfessional = ResourcesBase.SpecialText.Encrypt(ResourcesBase.SpecialText.FileKey2(PgmSet.GetReleaseSettings.UK + professionalKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1),
                        PgmSet.GetReleaseSettings.UK + professionalKey);

                    // Standard is tested before professional. Any other Licence value, including
                    // an empty one, drops the version down.
                    if (RegResultKeyStandard == PgmSet.GetReleaseSettings.Licence)
                        PgmSet.GetReleaseSettings.SetVersion1();
                    else if (RegResultKeyProfessional == PgmSet.GetReleaseSettings.Licence)
                        PgmSet.GetReleaseSettings.SetVersion2();
                    else
                        PgmSet.GetReleaseSettings.SetVersionDown();


                    int issueCode = (int)FallBackTypes.NoType; // no problem detected
                    bool usStoreLoaded = false;
                    bool licenceLoaded = false;
                    bool storeTestOpen = false;
                    IsolatedStorageFile isStore = null;
                    File_MCD.MCpgmdata userStoreData = null;
                    File_MCD.MCpgmdata licenceFileData = null;
                    File_MCD.MCpgmdata tempData = null;
                    File_MCD.MCpgmdatainner userStorePrgData = null;
                    File_MCD.MCpgmdatainner licenceFilePrgData = null;
                    File_MCD.MCpgmdatainner tempPrgData = null;
                    string strUserStoreFile = ResourcesBase.SpecialText.FileKey(ResourcesBase.PDN_Resources.GetString("Application.File.1020.Text"), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1) + ResourcesBase.PDN_Resources.GetString("Application.File.1030.Text");
                    try
                    {
                        // storeTestOpen and usStoreLoaded are set right after the store opens. The
                        // catch can then tell a missing store (NoIS) from a missing or unreadable
                        // record (NoISData).
                        isStore = IsolatedStorageFile.GetUserStoreForDomain();
                        storeTestOpen = true;
                        usStoreLoaded = true;
                        userStoreData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Load(strUserStoreFile, isStore, ResourcesBase.SerializedFormat.Xml);
                        userStorePrgData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdatainner>.LoadFromSecureString(userStoreData.ProgramData, strUserStoreFile, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                    }
                    catch
                    {
                        if (usStoreLoaded)
                            issueCode = (int)FallBackTypes.NoISData;
                        else
                            issueCode = (int)FallBackTypes.NoIS;
                        userStoreData = new File_MCD.MCpgmdata();
                    }
                    Base.Platform.Execute(Base.Task.LocalUserAppDataPath);
                    string PgmPath = Path.GetDirectoryName(Base.Platform.Execute(Base.Task.ExecutablePath));
                    string licensePath = GetLicencePath(PgmPath);
                    if (issueCode == (int)FallBackTypes.NoType)
                    {
                        // LicenceFound is set as soon as the file exists, even if loading it then
                        // fails.
                        if (!File.Exists(licensePath))
                        {
                            issueCode = (int)FallBackTypes.NoLicenceData;
                        }
                        else
                        {
                            PgmSet.LicenceFound = true;
                            try
                            {
                                licenceFileData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Load(licensePath, ResourcesBase.SerializedFormat.Xml);
                                licenceLoaded = true;
                                // The licence file is decoded with the user-store file name, not
                                // its own path. ReDrawAll writes both copies with that same name,
                                // so both decode the same way.
                                licenceFilePrgData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdatainner>.LoadFromSecureString(licenceFileData.ProgramData, strUserStoreFile, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                            }
                            catch
                            {
                                if (licenceLoaded)
                                    issueCode = (int)FallBackTypes.NoLicenceData;
                                else
                                   issueCode = (int)FallBackTypes.NoLicence;
                                licenceFileData = new File_MCD.MCpgmdata();
                            }
                        }
                    }
                    if (issueCode == (int)FallBackTypes.NoType)
                    {
                        try
                        {
                            tempData = new File_MCD.MCpgmdata();
                            tempData.ProgramData = PgmSet.GetReleaseSettings.KeyData;
                            // KeyData holds the same secured string that ReDrawAll saves to both
                            // files, so matching text means all three records agree.
                            tempPrgData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdatainner>.LoadFromSecureString(tempData.ProgramData, strUserStoreFile, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                            licenceLoaded = true;
                        }
                        catch
                        {
                            issueCode = (int)FallBackTypes.NoRego;
                        }

                    }
                    if (issueCode == (int)FallBackTypes.NoType)
                    {
                        // If the user-store text differs from KeyData, the registration keys
                        // inside decide the outcome. Different keys give ISAndRego; equal keys
                        // make the other two local copies take the user-store text. These updates
                        // change only the loaded objects and write nothing back.
                        if (userStoreData.ProgramData != tempData.ProgramData)
                        {
                            if (userStorePrgData.RegistrationKey != tempPrgData.RegistrationKey)
                            {
                                issueCode = (int)FallBackTypes.ISAndRego; // old IS data and Starting up from scratch                            
                            }
                            else
                            {
                                tempData.ProgramData = userStoreData.ProgramData;
                                licenceFileData.ProgramData = userStoreData.ProgramData;
                            }
                        }
                        else if (userStoreData.ProgramData != licenceFileData.ProgramData)
                        {
                            licenceFileData.ProgramData = userStoreData.ProgramData;
                        }
                        else if (tempData.ProgramData != licenceFileData.ProgramData)
                        {
                            if (tempPrgData.RegistrationKey != licenceFilePrgData.RegistrationKey)
                                issueCode = (int)FallBackTypes.RegoAndLicence;
                        }

                    }
                    // The store is closed only when it was opened, since isStore is otherwise
                    // null.
                    if (storeTestOpen)
                    {
                        isStore.Close();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// This rewrites both registration records from the current settings. It turns the school
        /// menu off, sets InstallDate to today and adds one to Starts. It then saves the Licence as
        /// RegistrationKey, and writes one secured string to KeyData, to isolated storage and to
        /// the licence file. If the store cannot be opened, isStore is null and the write block
        /// fails silently, but InstallDate and Starts in settings have already changed.
        /// </summary>
        public void ReDrawAll()
        {
            // The restart message appears only when the school menu was on before this call.
            if (PgmSet.GetGeneralSettings.SchoolMenu)
                Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("Application.Force.Restart.Text"));
            PgmSet.GetGeneralSettings.SchoolMenu = false;
            bool usStoreLoaded = false;
            IsolatedStorageFile isStore = null;
            File_MCD.MCpgmdata pgmData = null;
            File_MCD.MCpgmdatainner pgmPrgData = null;
            string strFile = ResourcesBase.SpecialText.FileKey(ResourcesBase.PDN_Resources.GetString("Application.File.1020.Text"), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1) + ResourcesBase.PDN_Resources.GetString("Application.File.1030.Text");
            try
            {
                isStore = IsolatedStorageFile.GetUserStoreForDomain();
                usStoreLoaded = true;
                pgmData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Load(strFile, isStore, ResourcesBase.SerializedFormat.Xml);
                pgmPrgData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdatainner>.LoadFromSecureString(pgmData.ProgramData,strFile, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            }
            catch
            {
                // An unreadable or missing record is replaced by empty objects. The save below
                // then starts from blank fields apart from those set here.
                pgmData = new File_MCD.MCpgmdata();
                pgmPrgData = new File_MCD.MCpgmdatainner();
            }
            Base.Platform.Execute(Base.Task.LocalUserAppDataPath);
            string PgmPath = Path.GetDirectoryName(Base.Platform.Execute(Base.Task.ExecutablePath));
            string licensePath = GetLicencePath(PgmPath);
            PgmSet.GetReleaseSettings.InstallDate = DateTime.Today;
            PgmSet.GetReleaseSettings.Starts++;
            try
            {
                pgmPrgData.InstallDate = PgmSet.GetReleaseSettings.InstallDate.ToLongDateString();
                pgmPrgData.mcPath = isStore.DomainIdentity.ToString();
                pgmPrgData.RegistrationKey = PgmSet.GetReleaseSettings.Licence;
                pgmPrgData.Starts = PgmSet.GetReleaseSettings.Starts;
                string pData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdatainner>.SaveToSecureString(pgmPrgData, strFile, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                pgmData.ProgramData = pData;
                PgmSet.GetReleaseSettings.KeyData = pData;
                ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Save(pgmData, strFile, isStore, ResourcesBase.SerializedFormat.Xml);
                // The same object goes to both places, so the isolated storage copy and the
                // licence file hold identical text. TestOldSetupAndSetDown relies on this.
                ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Save(pgmData, licensePath, ResourcesBase.SerializedFormat.Xml);
            }
            catch { }
            if (usStoreLoaded)
                isStore.Close();
        }

        /// <summary>
        /// This writes a fresh record holding only the install date and the store identity, after
        /// resetting the release settings, to the same two places ReDrawAll uses. isStore must not
        /// be null, because DomainIdentity is read before the try.
        /// </summary>
        public void wiuytre34wrwt(String fileName, IsolatedStorageFile isStore, string licencePath)
        {
            File_MCD.MCpgmdata pgmData = new File_MCD.MCpgmdata();
            File_MCD.MCpgmdatainner pgmPrgData = new File_MCD.MCpgmdatainner();
            PgmSet.GetReleaseSettings.InstallDate = DateTime.Today;
            // The install date is copied into the record before Reset runs, so the record keeps
            // today's date whatever Reset does to the settings.
            pgmPrgData.InstallDate = PgmSet.GetReleaseSettings.InstallDate.ToLongDateString();
            pgmPrgData.mcPath = isStore.DomainIdentity.ToString();
            PgmSet.GetReleaseSettings.Reset();
            try
            {
                String pData = ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdatainner>.SaveToSecureString(pgmPrgData, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                pgmData.ProgramData = pData;
                PgmSet.GetReleaseSettings.KeyData = pData;
                ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Save(pgmData, fileName, isStore, ResourcesBase.SerializedFormat.Xml);
                ResourcesBase.ObjectXMLSerializer<File_MCD.MCpgmdata>.Save(pgmData, licencePath, ResourcesBase.SerializedFormat.Xml);
            }
            catch { }
        }

        #endregion

        #region Against Cracking the Demonstration Version

        /// <summary>
        /// Only about one call in five, on shuffle2, does the check. It returns 0 when the call is
        /// not sampled or the release is not a demo in normal mode. It returns 1 after a closing or
        /// warning prompt, and 2 when the demo was checked but no prompt was due. For example, a
        /// sampled demo call with ValroniaLicenceVersion 60 or above returns 2.
        /// </summary>
        public Int32 ay8kt9c()
        {
            Int32 remainder;
            Math.DivRem(shuffle2.Next(Int32.MaxValue), 5, out remainder);
            if (remainder == 0)
            {
                if (PgmSet.GetReleaseSettings.IsDemo() && !PgmSet.GetGeneralSettings.SchoolMenu)
                {
                   // Parse reads with the current culture and throws FormatException if it cannot,
                   // unlike the TryParse in CreateDataStore.
                   DateTime test= DateTime.Parse("03/03/2023");
                    test = test.AddDays(337 + 28);


                    if (PgmSet.GetReleaseSettings.ValroniaLicenceVersion < 60)
                    {
                        if (DateTime.Now > test)
                        {
                            IsProgramClosingNow(1);
                            remainder = 1;
                        }
                        else if (DateTime.Now.AddDays(10) > test)
                        {
                            IsProgramClosingNow(2);
                            remainder = 1;
                        }
                    }
                    if (remainder == 0)
                        return (2);
                }
            }
            else
                remainder = 0;
            return (remainder);
        }

        /// <summary>
        /// This makes the same expiry decision as ay8kt9c, but on every call and with no return
        /// value. Once IsProgramClosingNow has switched the school menu on, these checks stop
        /// firing.
        /// </summary>
        public void IsTimerExpired()
        {
            if (PgmSet.GetReleaseSettings.IsDemo() && !PgmSet.GetGeneralSettings.SchoolMenu)
            {
                DateTime test = DateTime.Parse("03/03/2023");
                test = test.AddDays(337 + 28);

                if (PgmSet.GetReleaseSettings.ValroniaLicenceVersion < 60)
                {
                    if (DateTime.Now > test)
                    {
                        IsProgramClosingNow(1);
                    }
                    else if (DateTime.Now.AddDays(10) > test)
                    {
                        IsProgramClosingNow(2);
                    }
                }
            }
        }
        
        
        /// <summary>
        /// The why values 0 to 2 choose the message text. Any other value skips the prompt and
        /// leaves rep true, so the program closes. Whatever the answer, a why other than 2 then
        /// rewrites the records through ReDrawAll, turns the school menu on and posts OpenSchool.
        /// </summary>
        public void IsProgramClosingNow(int why)
        {
            /* why = 	0:	Closing because there is a hack 
                    1:	Closing because it has ended
                    2:	It will end soon                    
             */
            string x = ResourcesBase.PDN_Resources.GetString("Application.Close.100") + " " + ResourcesBase.PDN_Resources.GetProductNameBare();
            // The close notice x and the trailing text y are shared by all three prompts; only the
            // first part changes with why.
            string y = ResourcesBase.PDN_Resources.GetString("Application.Close.300");
            bool rep = true;
            switch (why)
            {
                case 0:rep = Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("Application.Close.210") +"\n\n"+x+"\n\n"+y);
                    break;
                case 1:rep = Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("Application.Close.220") + "\n\n" + x + "\n\n" + y);
                    break;
                case 2:rep= Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("Application.Close.230") + "\n\n" + x + "\n\n" + y);
                    break;
            }

            if (rep)
            {		//close program           
                try
                {
                    // Only the posting of the message is guarded here. A failure is ignored and
                    // the pause below still happens.
                    PgmSet.PostMessage(CurrentSettings.AppMsg.CloseProgramNoStat, ParentControlID);
                }
                catch { }
                Base.Platform.Execute(Base.Task.DoEvents);
                System.Threading.Thread.Sleep(5000);	//Close before a warning
            }
            else
            {
                // Declining the expiry warning (why 2) shows nothing more; the other cases show
                // one further message.
                if (why != 2)
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("Application.Close.400"));
            }
            if (why != 2)
            {
                ReDrawAll();
                // This must follow ReDrawAll, because ReDrawAll turns the school menu off.
                PgmSet.GetGeneralSettings.SchoolMenu = true;
                //Restart and load school
                PgmSet.PostMessage(CurrentSettings.AppMsg.OpenSchool, ParentControlID);
            }
        }

        #endregion
    }
}
