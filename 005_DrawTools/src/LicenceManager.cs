/*
 * Tracks a program's licence, registration and trial state for the current Windows user.
 * Registration codes are checked against keys derived from the account name and one of two version
 * keys. A match sets the release version, stores an encrypted licence, and ReDrawAll writes a
 * secure record to isolated storage, to the settings and to a licence file beside the program.
 * TestOldSetupAndSetDown later re-derives the licence and compares those three copies, while
 * randomly gated checks count views, measure days since install and compare the clock with a fixed
 * end date for demo builds, possibly prompting the user to close.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Principal;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using File_MCD;

namespace DrawTools
{
    public class LicenceManager : IDisposable
    {
        /// <summary>
        /// View and day counters read from isolated storage by OpenUserStoreForRegisterData; null
        /// until the first load, and that method never leaves it null on exit.
        /// </summary>
        private MCstartdata pgmStartData;
        private CommonSettings.Files.DocManagerBase DocManager;
        private CommonSettings.CurrentSettings PgmSet;
        /// <summary>
        /// Passed with each PostMessage in IsProgramClosingNow so the messages reach the owning
        /// control.
        /// </summary>
        private int ParentControlID;
        /// <summary>
        /// Overwritten with HiddenKey1's result by SetTheKeys1; the registration checks append
        /// whatever value it holds at that moment to the user id, so the expected codes depend on
        /// whether SetTheKeys1 has run.
        /// </summary>
        private string versionKey1 = "<licence-key-seed-1>";
        /// <summary>
        /// The two generators are seeded from the tick count and its bitwise complement, so they
        /// give different sequences even when created in the same tick; shuffle1 gates wytrtwy,
        /// OpenUserStoreForRegisterData and TestOldSetupAndSetDown, and shuffle2 gates ay8kt9c.
        /// </summary>
        private Random shuffle1 = new Random((int)DateTime.Now.Ticks);
        private Random shuffle2 = new Random(~(int)DateTime.Now.Ticks);
        private DateTime shuffleTime = DateTime.Now.ToUniversalTime();
        private string versionKey2 = "<licence-key-seed-2>";
        /// <summary>
        /// Name/value pairs parsed by LoadData and serialised again by GetDataStore.
        /// </summary>
        private Dictionary<string, string> dataStore = new Dictionary<string, string>();
        /// <summary>
        /// LoadData replaces this with a transformed key before decrypting, and GetDataStore
        /// encrypts with the value held then, so LoadData must run first for the saved text to
        /// round-trip.
        /// </summary>
        private string dataStoreKey = "<data-store-key>";

        /// <summary>
        /// Codes recorded by TestOldSetupAndSetDown as it finds a copy missing, unreadable or
        /// mismatched; NoType means nothing has failed yet, and each later stage runs only while it
        /// still holds.
        /// </summary>
        private enum FallBackTypes
        {
            NoType = 350,
            NoIS = 409,
            NoRego = 489,
            NoLicence = 573,
            NoISData = 609,
            NoRegoData = 689,
            NoLicenceData = 673,
            ISAndLicence = 3809,
            ISAndRego = 7989,
            RegoAndLicence = 8573
        }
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
        /// Only stores the references; nothing is read from storage or files until the load and
        /// check methods are called.
        /// </summary>
        public LicenceManager(CommonSettings.Files.DocManagerBase doc, CommonSettings.CurrentSettings set, int parentID)
        {
            DocManager = doc;
            PgmSet = set;
            ParentControlID = parentID;
        }

        public void Dispose()
        {
            this.Clear();
        }
        public void Clear()
        {
        }
        /// <summary>
        /// Decrypts data into alternating "name:value" items and fills dataStore. When decryption
        /// gives null or empty text, defaults from CreateDataStore are parsed and the loop ends
        /// after one pass. Otherwise the stored ver and build entries are compared with the running
        /// program, and on a mismatch the store is cleared and stringData nulled, so the next pass
        /// falls back to the defaults. Example: "end:a:start:b" splits into four items and adds
        /// end→a and start→b.
        /// </summary>
        public void LoadData(string data)
        {
            string stringData = "";
            // Transforms the key field in place, so GetDataStore later encrypts with this same
            // transformed value.
            dataStoreKey = ResourcesBase.SpecialText.HiddenKey1(dataStoreKey, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            stringData = ResourcesBase.SpecialText.Decrypt(data, dataStoreKey);
            bool repeat = true;
            while (repeat)
            {
                if (string.IsNullOrEmpty(stringData))
                {
                    stringData = CreateDataStore();
                    repeat = false;
                }
                string[] keyValues = { };
                // Splitting on ':' means a value containing a colon would shift the pairing, which
                // is why the build text has its colons turned into '-' before storing and
                // comparing.
                keyValues = stringData.Split(':');

                string name = "";
                bool value = false;
                foreach (string kv in keyValues)
                {
                    if(value)
                    {
                        // Dictionary.Add throws on a repeated name, so decrypted text must not
                        // contain the same name twice.
                        dataStore.Add(name, kv);
                    }
                    else
                    {
                        name = kv;
                    }
                    // Flips between name and value; an odd trailing item is kept as a name and
                    // never added.
                    value = !value;
                }
                if(repeat)
                {
                    if(dataStore.ContainsKey("ver"))
                    {
                        repeat = dataStore["ver"] != Base.Platform.Execute(Base.Task.PlatformApplicationVersion);
                    }
                    else
                    {
                        repeat = true;
                    }
                    if (dataStore.ContainsKey("build"))
                    {
                        repeat = dataStore["build"] != ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Date.US").Replace(':', '-');
                    }
                    else
                    {
                        repeat = true;
                    }
                    // Clearing before the next pass keeps the default entries from colliding with
                    // the stale ones in Dictionary.Add.
                    if (repeat)
                    {
                        dataStore.Clear();
                        stringData = null;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the default store text with four pairs: end is a fixed date plus 365 days, start
        /// is today, then the running version and build. Both dates use US short-date format, so
        /// they contain '/' but no ':' and the split in LoadData keeps the pairs intact.
        /// DateTime.TryParse reads the literal with the current culture; if it fails, endDate stays
        /// DateTime.MinValue and end becomes 365 days after that.
        /// </summary>
        private string CreateDataStore()
        {
            DateTimeFormatInfo info = new CultureInfo("en-US", false).DateTimeFormat;
            StringBuilder sb = new StringBuilder();
            DateTime endDate;
            DateTime.TryParse("06/06/2021", out endDate);
            endDate = endDate.AddDays(365);
            sb.Append("end:");
            sb.Append(endDate.ToString("d", info));
            sb.Append(":");
            sb.Append("start:");
            sb.Append(DateTime.Now.ToString("d", info));
            sb.Append(":");
            sb.Append("ver:");
            sb.Append(Base.Platform.Execute(Base.Task.PlatformApplicationVersion));
            sb.Append(":");
            sb.Append("build:");
            // The same build text LoadData compares against, with colons replaced so it stays one
            // item after splitting.
            sb.Append(ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Date.US").Replace(':', '-'));
            return sb.ToString();
        }
        /// <summary>
        /// Joins entries back into "name:value" form with ':' between pairs and no trailing
        /// separator, then encrypts with dataStoreKey. Example: end→a and start→b give
        /// "end:a:start:b"; an empty store encrypts an empty string.
        /// </summary>
        public string GetDataStore()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string k in dataStore.Keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append(":");
                }
                sb.Append(k + ":" + dataStore[k]);
            }
            return ResourcesBase.SpecialText.Encrypt(sb.ToString(), dataStoreKey);
        }
        public void SetTheKeys1()
        {
            // Derives the first version key from its current value and the licence version number.
            versionKey1 = ResourcesBase.SpecialText.HiddenKey1(versionKey1, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
        }
        public void SetTheKeys2()
        {
            // Same as SetTheKeys1 but through HiddenKey2 for the second key.
            versionKey2 = ResourcesBase.SpecialText.HiddenKey2(versionKey2, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
        }

        /// <summary>
        /// Pushes the demo flag, the student flag (educational release or school menu on) and the
        /// data-file path into the document manager, then returns whether the release is a demo.
        /// </summary>
        public bool GetIsDemo()
        {
            DocManager.Demo = (PgmSet.GetReleaseSettings.IsDemo());
            DocManager.Student = (PgmSet.GetReleaseSettings.IsEducational() || PgmSet.GetGeneralSettings.SchoolMenu);
            DocManager.SetDataFilePath(PgmSet.GetGeneralSettings.DataFiles, PgmSet.GetGeneralSettings.LastDirectoryKey);
            return (PgmSet.GetReleaseSettings.IsDemo());
        }

        /// <summary>
        /// Tries the version-1 key first and the version-2 key only if that fails; a match sets the
        /// version and ReDrawAll persists the record. GetIsDemo runs afterwards in every case, so
        /// the document manager's flags are refreshed even when the code matches neither key.
        /// </summary>
        public void SetRegisterKey(string code)
        {
            if (this.GetAuditRegoCodeVersion(code))
            {
                PgmSet.GetReleaseSettings.SetVersion1();
                this.ReDrawAll();
            }
            else if (this.GetAuditRegoCodeVersion2(code))
            {
                PgmSet.GetReleaseSettings.SetVersion2();
                this.ReDrawAll();
            }
            this.GetIsDemo();
        }

        /// <summary>
        /// Read-only check that writes nothing; accepts a code equal to the key derived from either
        /// version key.
        /// </summary>
        public bool GetAuditRegoCode(string code)
        {
            string ID;
            // The id comes from the current Windows account name, so a code matches only for the
            // account it was derived for.
            ID = ResourcesBase.SpecialText.FileKey(WindowsIdentity.GetCurrent().Name.ToString(), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            return ((code == ResourcesBase.SpecialText.FileKey2(ID + versionKey1, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1)) ||
                    (code == ResourcesBase.SpecialText.FileKey2(ID + versionKey2, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1)));
        }

        /// <summary>
        /// On a match, stores the key encrypted with the id plus versionKey1 as the licence.
        /// TestOldSetupAndSetDown rebuilds the same value from the UK setting, so it recognises
        /// this licence when UK holds the same id.
        /// </summary>
        public bool GetAuditRegoCodeVersion(string code)
        {
            string ID;
            string key;
            ID = ResourcesBase.SpecialText.FileKey(WindowsIdentity.GetCurrent().Name.ToString(), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            key = ResourcesBase.SpecialText.FileKey2(ID + versionKey1, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            bool ret = code == key;
            if(ret)
            {
                PgmSet.GetReleaseSettings.Licence = ResourcesBase.SpecialText.Encrypt(key, ID + versionKey1);
            }
            return ret;
        }

        /// <summary>
        /// Mirror of GetAuditRegoCodeVersion using versionKey2; a match stores the licence
        /// encrypted with the id plus versionKey2.
        /// </summary>
        public bool GetAuditRegoCodeVersion2(string code)
        {
            string ID;
            string key;
            ID = ResourcesBase.SpecialText.FileKey(WindowsIdentity.GetCurrent().Name.ToString(), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            key = ResourcesBase.SpecialText.FileKey2(ID + versionKey2, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            bool ret = code == key;
            if (ret)
            {
                PgmSet.GetReleaseSettings.Licence = ResourcesBase.SpecialText.Encrypt(key, ID + versionKey2);
            }
            return ret;
        }

        /// <summary>
        /// About one draw in five (random value mod 5 equal to 0) loads the counters if needed and
        /// grades them; all other draws return 2. Views under 120 return 3 whatever the days; views
        /// 120 to 149 return 3 below 20 days, 7 below 50, otherwise 60; 150 or more return 2.
        /// Example: Views 130 and Days 35 return 7.
        /// </summary>
        public int wytrtwy()
        {
            int remainder = 0;

            // Next(Int32.MaxValue) gives 0 to MaxValue-1, so the remainder is 0 to 4.
            Math.DivRem(shuffle1.Next(Int32.MaxValue), 5, out remainder);
            if (remainder == 0)
            {
                if (this.pgmStartData == null)
                {
                    // The load also increments Views and saves, so each lazy load here counts as
                    // one view.
                    OpenUserStoreForRegisterData();
                }
                if (this.pgmStartData != null)
                {
                    if (this.pgmStartData.Views < 120)
                    {
                        return 3;
                    }
                    if (this.pgmStartData.Views < 150)
                    {
                        if (this.pgmStartData.Days < 20)//want to check today's date vs. install date
                        {
                            return 3;
                        }
                        else if (this.pgmStartData.Days < 50)//want to check today's date vs. install date
                        {
                            return 7;
                        }
                        return 60 ;
                    }
                }
            }
            return 2;
        }

        /// <summary>
        /// Reads the counter file from per-user, per-domain isolated storage and decrypts its inner
        /// secure string into pgmStartData; any failure leaves it null. It then increments Views,
        /// recomputes Days since the install date, encrypts and saves the counters again, and
        /// finally guarantees pgmStartData is not null.
        /// </summary>
        public void OpenUserStoreForRegisterData()
        {
            int remainder = 0;

            // Any integer divided by 1 leaves remainder 0, so the update-and-save block below
            // always runs.
            Math.DivRem(shuffle1.Next(Int32.MaxValue), 1, out remainder);

            MCpgmdata pgmData = null;
            bool fileInUse = false;
            IsolatedStorageFile isStore = null;
            string fileName = ResourcesBase.PDN_Resources.GetString("Application.File.1040.Text") + ResourcesBase.PDN_Resources.GetString("Application.File.Ext.Text");

            string checkDate2;
            try
            {
                isStore = IsolatedStorageFile.GetUserStoreForDomain();
                fileInUse = true;

                // Uses the file name as the search pattern, so an absent file returns no names and
                // the counters start from a fresh object.
                string[] files = isStore.GetFileNames(fileName);
                if ((files != null) && (files.Length > 0))
                {
                    pgmData = ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Load(fileName, isStore, ResourcesBase.SerializedFormat.Compressed);
                    this.pgmStartData = ResourcesBase.ObjectXMLSerializer<MCstartdata>.LoadFromSecureString(pgmData.ProgramData, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                }
            }
            catch
            {
                this.pgmStartData = null;
            }

            if (remainder == 0)
            {
                if (this.pgmStartData == null)
                {
                    this.pgmStartData = new MCstartdata();
                }
                try
                {
                    this.pgmStartData.Views++;
                    // Whole days from the install date to now in UTC; integer division truncates,
                    // so 47.9 days gives 47.
                    this.pgmStartData.Days = (DateTime.Now.ToUniversalTime().Ticks - PgmSet.GetReleaseSettings.InstallDate.ToUniversalTime().Ticks) / TimeSpan.TicksPerDay;

                    pgmData = new MCpgmdata();
                    checkDate2 = ResourcesBase.ObjectXMLSerializer<MCstartdata>.SaveToSecureString(pgmStartData, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                    pgmData.ProgramData = checkDate2;
                    ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Save(pgmData, fileName, isStore, ResourcesBase.SerializedFormat.Compressed);
                }
                catch
                {
                }
            }
            // fileInUse is set only after GetUserStoreForDomain returns, so Close is never called
            // on a store that failed to open.
            if (fileInUse)
            {
                isStore.Close();
            }
            if (this.pgmStartData == null)
            {
                this.pgmStartData = new MCstartdata();
            }
        }

        /// <summary>
        /// On about 100 of every 973 draws, rebuilds both encrypted licence forms from the UK
        /// setting and the version keys and sets version 1, version 2 or down according to which
        /// matches the stored licence. It then loads three copies of the secure record, from
        /// isolated storage, the licence file beside the program and the settings' KeyData, and
        /// records the first failing stage in fallback. Exceptions anywhere are swallowed.
        /// </summary>
        public void TestOldSetupAndSetDown()
        {
            int remainder = 0;

            // The remainder runs from 0 to 972, and values below 100 pass, so roughly 10.3% of
            // calls continue.
            Math.DivRem(shuffle1.Next(Int32.MaxValue), 973, out remainder);
            if(remainder < 100)
            {
                try
                {
                    string checkFallBackCode0 = ResourcesBase.SpecialText.Encrypt(ResourcesBase.SpecialText.FileKey2(PgmSet.GetReleaseSettings.UK + versionKey1, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1), PgmSet.GetReleaseSettings.UK + versionKey1);
                    string checkFallBackCode1 = ResourcesBase.SpecialText.Encrypt(ResourcesBase.SpecialText.FileKey2(PgmSet.GetReleaseSettings.UK + versionKey2, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1), PgmSet.GetReleaseSettings.UK + versionKey2);

                    if ((PgmSet.GetReleaseSettings.Licence == checkFallBackCode0) || (checkFallBackCode0 == PgmSet.GetReleaseSettings.Licence))
                    {
                        PgmSet.GetReleaseSettings.SetVersion1();
                    }
                    else if ((PgmSet.GetReleaseSettings.Licence == checkFallBackCode1) || (checkFallBackCode1 == PgmSet.GetReleaseSettings.Licence))
                    {
                        PgmSet.GetReleaseSettings.SetVersion2();
                    }
                    else
                    {
                        PgmSet.GetReleaseSettings.SetVersionDown();
                    }
                    

                    int fallback = (int)FallBackTypes.NoType;
                    bool isStorePossible = false;
                    bool licencePossible = false;
                    IsolatedStorageFile store = null;
                    MCpgmdata pgmData = null;
                    MCpgmdata licencePgmData = null;
                    MCpgmdata regoPgmData = null;
                    MCpgmdatainner pgmDataInner = null;
                    MCpgmdatainner licencePgmDataInner = null;
                    MCpgmdatainner regoPgmDataInner = null;

                    bool fileInUse = false;
                    string fileName = ResourcesBase.SpecialText.FileKey(ResourcesBase.PDN_Resources.GetString("Application.File.1020.Text"), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1) + ResourcesBase.PDN_Resources.GetString("Application.File.1030.Text");
                    try
                    {
                        store = IsolatedStorageFile.GetUserStoreForDomain();
                        fileInUse = true;
                        // Set only after the store opens, so the catch can tell a store failure
                        // (NoIS) from a read or decrypt failure (NoISData).
                        isStorePossible = true;
                        pgmData = ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Load(fileName, store, ResourcesBase.SerializedFormat.Compressed);
                        pgmDataInner = ResourcesBase.ObjectXMLSerializer<MCpgmdatainner>.LoadFromSecureString(pgmData.ProgramData, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                    }
                    catch
                    {
                        if (isStorePossible)
                        {
                            fallback = (int)FallBackTypes.NoISData;
                        }
                        else
                        {
                            fallback = (int)FallBackTypes.NoIS;
                        }
                        pgmData = new MCpgmdata();
                    }

                    Base.Platform.Execute(Base.Task.GrabRegistyPrefixFromValroniaDLL);
                    // The licence file is looked for in the folder holding the program.
                    string folderRoot = Path.GetDirectoryName(Base.Platform.Execute(Base.Task.PlatformProgramPath));

                    string licencePath = GetLicencePath(folderRoot);

                    if (fallback == (int)FallBackTypes.NoType)
                    {
                        if (!File.Exists(licencePath))
                        {
                            fallback = (int)FallBackTypes.NoLicenceData;
                        }
                        else
                        {
                            // LicenceFound is set as soon as the file exists, even if reading it
                            // fails below.
                            PgmSet.LicenceFound = true;
                            try
                            {
                                licencePgmData = ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Load(licencePath, ResourcesBase.SerializedFormat.Compressed);
                                licencePossible = true;
                                // Decrypts with the same fileName argument used for the
                                // isolated-storage copy, matching how ReDrawAll writes every copy.
                                licencePgmDataInner = ResourcesBase.ObjectXMLSerializer<MCpgmdatainner>.LoadFromSecureString(licencePgmData.ProgramData, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                            }
                            catch
                            {
                                if (licencePossible)
                                {
                                    fallback = (int)FallBackTypes.NoLicenceData;
                                }
                                else
                                {
                                    fallback = (int)FallBackTypes.NoLicence;
                                }
                                licencePgmData = new MCpgmdata();
                            }
                        }
                    }


                    if (fallback == (int)FallBackTypes.NoType)
                    {
                        try
                        {
                            regoPgmData = new MCpgmdata();
                            // The settings' KeyData is the third copy, written by ReDrawAll and
                            // wiuytre34wrwt.
                            regoPgmData.ProgramData = PgmSet.GetReleaseSettings.KeyData;
                            regoPgmDataInner = ResourcesBase.ObjectXMLSerializer<MCpgmdatainner>.LoadFromSecureString(regoPgmData.ProgramData, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                            licencePossible = true;
                        }
                        catch
                        {
                            fallback = (int)FallBackTypes.NoRego;
                        }
                    }

                    // When the isolated-storage record differs from the settings copy, their
                    // registration keys decide: different keys give ISAndRego, equal keys make
                    // both other copies take the isolated-storage text. Otherwise a differing
                    // licence-file copy takes the isolated-storage text.
                    if (fallback == (int)FallBackTypes.NoType)
                    {
                        if (pgmData.ProgramData != regoPgmData.ProgramData)
                        {
                            if (pgmDataInner.RegistrationKey != regoPgmDataInner.RegistrationKey)
                            {
                                fallback = (int)FallBackTypes.ISAndRego;
                            }
                            else
                            {
                                regoPgmData.ProgramData = pgmData.ProgramData;
                                licencePgmData.ProgramData = pgmData.ProgramData;
                            }
                        }
                        else if (pgmData.ProgramData != licencePgmData.ProgramData)
                        {
                            licencePgmData.ProgramData = pgmData.ProgramData;
                        }
                        else if (regoPgmData.ProgramData != licencePgmData.ProgramData)
                        {
                            if (regoPgmDataInner.RegistrationKey != licencePgmDataInner.RegistrationKey)
                            {
                                fallback = (int)FallBackTypes.RegoAndLicence;
                            }
                        }
                    }

                    if (fileInUse)
                    {
                        store.Close();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Joins the program folder, the platform's separator and a resource file name; for a
        /// folder "C:\App" on Windows the result is "C:\App\" followed by that name.
        /// </summary>
        private string GetLicencePath(string PgmPath)
        {
            return string.Format("{0}{1}{2}",
                                PgmPath,
                                System.IO.Path.DirectorySeparatorChar,
                                ResourcesBase.PDN_Resources.GetString("Application.File.1010.Text"));//fixed value
        }

        /// <summary>
        /// Persists the registration record. If the school menu is on, the user is told to restart,
        /// and the menu is switched off. It loads or creates the record, stamps today's install
        /// date, increments Starts and copies the current licence in, then writes the encrypted
        /// text to isolated storage, the settings' KeyData and the licence file.
        /// </summary>
        public void ReDrawAll()
        {
            
            if (PgmSet.GetGeneralSettings.SchoolMenu)
            {
                Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("Application.Force.Restart.Text"));
            }
            PgmSet.GetGeneralSettings.SchoolMenu = false;
            
            bool fileInUse = false;
            IsolatedStorageFile store = null;
            MCpgmdata pgmData = null;
            MCpgmdatainner pgmDataInner = null;
            string fileName = ResourcesBase.SpecialText.FileKey(ResourcesBase.PDN_Resources.GetString("Application.File.1020.Text"), PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1) + ResourcesBase.PDN_Resources.GetString("Application.File.1030.Text");
            try
            {
                store = IsolatedStorageFile.GetUserStoreForDomain();
                fileInUse = true;
                pgmData = ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Load(fileName, store, ResourcesBase.SerializedFormat.Compressed);
                pgmDataInner = ResourcesBase.ObjectXMLSerializer<MCpgmdatainner>.LoadFromSecureString(pgmData.ProgramData, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
            }
            catch
            {
                pgmData = new MCpgmdata();
                pgmDataInner = new MCpgmdatainner();
            }

            Base.Platform.Execute(Base.Task.GrabRegistyPrefixFromValroniaDLL);
            string folderRoot = System.IO.Path.GetDirectoryName(Base.Platform.Execute(Base.Task.PlatformProgramPath));

            string licencePath = GetLicencePath(folderRoot);

            // Reset to today on every call, so the Days count in OpenUserStoreForRegisterData runs
            // from the most recent call.
            PgmSet.GetReleaseSettings.InstallDate = DateTime.Today;
            PgmSet.GetReleaseSettings.Starts += 1;
            try
            {
                pgmDataInner.InstallDate = PgmSet.GetReleaseSettings.InstallDate.ToLongDateString();
                // When the store could not be opened, store is null here, so this line throws and
                // none of the three copies is written.
                pgmDataInner.mcPath = store.DomainIdentity.ToString();
                pgmDataInner.RegistrationKey = PgmSet.GetReleaseSettings.Licence;
                pgmDataInner.Starts = PgmSet.GetReleaseSettings.Starts;

                string hold = ResourcesBase.ObjectXMLSerializer<MCpgmdatainner>.SaveToSecureString(pgmDataInner, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                pgmData.ProgramData = hold;
                PgmSet.GetReleaseSettings.KeyData = hold;
                ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Save(pgmData, fileName, store, ResourcesBase.SerializedFormat.Compressed);
                ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Save(pgmData, licencePath, ResourcesBase.SerializedFormat.Compressed);
            }
            catch
            {
            }
            if (fileInUse)
            {
                store.Close();
            }
        }

        /// <summary>
        /// Writes a fresh record with today's install date and no registration key, resets the
        /// release settings, and saves it to the given store, the settings' KeyData and the licence
        /// path. The caller owns the store and must close it. KeyData is set after Reset, so Reset
        /// cannot clear it.
        /// </summary>
        public void wiuytre34wrwt(string fileName, IsolatedStorageFile isStore, string licencePath)
        {
            MCpgmdata pgmData = new MCpgmdata();
            MCpgmdatainner pgmDataInner = new MCpgmdatainner();
            PgmSet.GetReleaseSettings.InstallDate = DateTime.Today;
            pgmDataInner.InstallDate = PgmSet.GetReleaseSettings.InstallDate.ToLongDateString();
            pgmDataInner.mcPath = isStore.DomainIdentity.ToString();
            PgmSet.GetReleaseSettings.Reset();
            try
            {
                string hold = ResourcesBase.ObjectXMLSerializer<MCpgmdatainner>.SaveToSecureString(pgmDataInner, fileName, PgmSet.GetReleaseSettings.ValroniaLicenceVersion, 1);
                pgmData.ProgramData = hold;
                PgmSet.GetReleaseSettings.KeyData = hold;
                ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Save(pgmData, fileName, isStore, ResourcesBase.SerializedFormat.Compressed);
                ResourcesBase.ObjectXMLSerializer<MCpgmdata>.Save(pgmData, licencePath, ResourcesBase.SerializedFormat.Compressed);
            }
            catch
            {
            }
        }

        /// <summary>
        /// About one draw in five from shuffle2 runs the expiry check; otherwise it returns 0. For
        /// a demo without the school menu and a licence version below 60: past the end date shows
        /// closing prompt 1 and returns 1, within ten days of it shows prompt 2 and returns 1,
        /// otherwise returns 2. Version 60 or above also returns 2. Example: five days before the
        /// end, now plus ten is past it, so prompt 2 shows.
        /// </summary>
        public int ay8kt9c()
        {
            int ret = 0;
            int remainder = 0;

            Math.DivRem(shuffle2.Next(Int32.MaxValue), 5, out remainder);
            if (remainder == 0)
            {
                if ((PgmSet.GetReleaseSettings.IsDemo()) && (!PgmSet.GetGeneralSettings.SchoolMenu))
                {
                    // Same end date that CreateDataStore computes: the fixed date plus 365 days.
                    DateTime checkTime = DateTime.Parse("06/06/2021");
                    checkTime = checkTime.AddDays(365);

                    if (PgmSet.GetReleaseSettings.ValroniaLicenceVersion < 60)
                    {
                        if (DateTime.Now > checkTime)
                        {
                            IsProgramClosingNow(1);
                            return 1;
                        }
                        if (DateTime.Now.AddDays(10) > checkTime)
                        {
                            IsProgramClosingNow(2);
                            return 1;
                        }
                    }

                    ret = 2;
                }
            }
            return ret;
        }
        /// <summary>
        /// Same expiry check as ay8kt9c, but on every call and with no return value.
        /// </summary>
        public void IsTimerExpired()
        {
            if ((PgmSet.GetReleaseSettings.IsDemo()) && (!PgmSet.GetGeneralSettings.SchoolMenu))
            {
                DateTime checkTime = DateTime.Parse("06/06/2021");
                checkTime = checkTime.AddDays(365);

                if (PgmSet.GetReleaseSettings.ValroniaLicenceVersion < 60)
                {
                    if (DateTime.Now > checkTime)
                    {
                        IsProgramClosingNow(1);
                        return;
                    }
                    if (DateTime.Now.AddDays(10) > checkTime)
                    {
                        IsProgramClosingNow(2);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// why picks the prompt text: 0, 1 or 2; any other value skips the prompt and leaves close
        /// true. If the user agrees, a message is posted to the parent (errors ignored), the
        /// restart form runs and the thread sleeps. If they decline and why is not 2, a notice is
        /// shown. For every why except 2, the record is persisted again, the school menu turned on
        /// and a second message posted, so 2 acts only as a warning.
        /// </summary>
        public void IsProgramClosingNow(int why)
        {
            string text = ResourcesBase.PDN_Resources.GetString("Application.Close.100") + " " + ResourcesBase.PDN_Resources.GetProductNameBare();
            string final = ResourcesBase.PDN_Resources.GetString("Application.Close.300");
            bool close = true;
            switch (why)
            {
                case 0: close = Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("Application.Close.210") + "\n\n" + text + "\n\n" + final); break;
                case 1: close = Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("Application.Close.220") + "\n\n" + text + "\n\n" + final); break;
                case 2: close = Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("Application.Close.230") + "\n\n" + text + "\n\n" + final); break;
            }
            if (close)
            {
                try
                {
                    PgmSet.PostMessage(32881, ParentControlID);
                }
                catch
                {
                }
                Base.Platform.Execute(Base.Task.PlatformBaseRestartForm);
                // Blocks the calling thread for five seconds.
                System.Threading.Thread.Sleep(5000);
            }
            else
            {
                if (why != 2)
                {
                    Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("Application.Close.400"));
                }
            }
            if (why != 2)
            {
                this.ReDrawAll();
                // Must follow ReDrawAll, which switches the menu off; with it on, ay8kt9c and
                // IsTimerExpired skip their expiry checks.
                PgmSet.GetGeneralSettings.SchoolMenu = true;
                PgmSet.PostMessage(32878, ParentControlID);
            }
        }
    }
}
