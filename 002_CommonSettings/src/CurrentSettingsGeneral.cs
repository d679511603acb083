/*
 * Holds general application settings: numbers, flags, file names and folders. They are loaded from
 * and saved to the Settings\General configuration group under matching key names. Load(SortedList)
 * and Update move the same settings to and from a key/value list whose values are strings, with
 * "Y"/"N" for flags, so the two switch blocks must stay in step. ResetMainPaths replaces missing
 * or empty folders with folders under the user's documents and creates them. Several helpers
 * derive menu names, directory keys and the config path from the current field values.
 */
using Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CommonSettings
{
    [Serializable]
	public class CurrentSettingsGeneral : CurrentSettingsBase
    {
        public string GroupName = @"Settings\General";

        public int TextScale = 1000;
        public int Points = 10000;
        public uint NextPointNumber = 1;
        /// <summary>
        /// Defaults to the literal text "null", not a null reference.
        /// </summary>
        public string HelpPath = "null";
        public string PluginPath = "null";

        public string HelpFileMC = "valronia6.chm";
        public string HelpFileUT = "utility.chm";
        public string HelpFileCM = "minicom.chm";
        public bool SaveBackup = true;
        public bool AutoSave = false;
        public bool AutoSavePrompt = false;
        public int AutoSaveMinutes = 5;
        public bool SearchCurrent = true;
        public bool SearchSupport = true;
        public bool SearchDataFile = true;
        public bool SearchProgram = true;
        public string DataFiles = "";
        public string SupportPath = "";
        public string TempDataFiles = "";
        public string ConfigFiles = "";
        public string ConfigFilesLatest = "";
        public bool FileOpenDataFile = false;
        public bool FileOpenLast = true;
        public bool FileOpenLastAll = false;
        public bool KeyCtrlPick = true;
        public bool KeyShiftMove = true;
        public bool KeyShiftPan = false;
        public bool TemplateFile = false;
        public string TemplateFileName = "Template01.mcd";
        public bool SchoolMenu = false;
        public string NaturalSurfaceName = "natural";
        /// <summary>
        /// Returned by NATURAL_SURFACE when NaturalSurfaceName is empty.
        /// </summary>
        private const string defaultNaturalSurfaceName = "natural";
        public string TextPointCode = "TEXT";
        public bool BalloonErrors = true;
        public bool DXFCodeIsLayer = true;
        /// <summary>
        /// Set only by ResetMainPaths and never saved by Final, so it lasts only for this run.
        /// </summary>
        [XmlIgnore]
        public string UpgradeType = "";
        /// <summary>
        /// FileOpenDataFile takes precedence over FileOpenLastAll; when neither is set the result
        /// is Current, whatever FileOpenLast holds.
        /// </summary>
        [XmlIgnore]
		public int LastDirectoryKey
		{
			get
			{
				if (FileOpenDataFile)
					return (int)SettingsManagerBase.LastDirKeys.DataFile;
				else if (FileOpenLastAll)
					return (int)SettingsManagerBase.LastDirKeys.All;
				else
					return (int)SettingsManagerBase.LastDirKeys.Current;
			}
		}
		/// <summary>
		/// An empty name gives the lowercase default, while a set name is upper-cased: "natural"
		/// becomes "NATURAL", but "" gives "natural".
		/// </summary>
		[XmlIgnore]
		public string NATURAL_SURFACE
		{
			get
			{
                if (string.IsNullOrEmpty(NaturalSurfaceName))
                    return defaultNaturalSurfaceName;
                return NaturalSurfaceName.ToUpper();
			}		
		}
		public CurrentSettingsGeneral()
		{
			this.parent = null;
		}
		/// <summary>
		/// Loads at once from the configuration group, so the fields hold stored values rather than
		/// defaults.
		/// </summary>
		public CurrentSettingsGeneral(CurrentSettings data)
		{
			this.parent = data;
			Load();
        }
		public override void Load()
		{
			ConfigurationManager rm = Platform.GetConfigurationManager(this.GroupName);
			Load(rm);
		}
		private void Load(ConfigurationManager rm)
		{
			rm.Get("Text Scale", ref this.TextScale);
			rm.Get("Points", ref this.Points);
			rm.Get("Data Files", ref this.DataFiles);
			rm.Get("Temporary Files", ref this.TempDataFiles);
			// The value is read into a signed temporary and copied only when positive, so a stored
			// 0 or -5 leaves NextPointNumber at its default of 1.
			int nextPointNumber = 0;
			rm.Get("Next Point Number", ref nextPointNumber);
			if (nextPointNumber > 0)
				this.NextPointNumber = (uint)nextPointNumber;
			rm.Get("Config And View Files", ref this.ConfigFiles);
			rm.Get("Config And View Files Latest", ref this.ConfigFilesLatest);
			rm.Get("Help Path", ref this.HelpPath);
			rm.Get("Help File Valronia", ref this.HelpFileMC);
			rm.Get("Help File Utility", ref this.HelpFileUT);
			rm.Get("Help File Minicom", ref this.HelpFileCM);
			rm.Get("Auto Save", ref this.AutoSave);
			rm.Get("Auto Save Prompt", ref this.AutoSavePrompt);
			rm.Get("Save Backup", ref this.SaveBackup);
			rm.Get("Auto Save Minutes", ref this.AutoSaveMinutes);
			rm.Get("Search Current", ref this.SearchCurrent);
			rm.Get("Search Support", ref this.SearchSupport);
			rm.Get("Search DataFile", ref this.SearchDataFile);
			rm.Get("Search Program", ref this.SearchProgram);
			rm.Get("Support Path", ref this.SupportPath);			
			rm.Get("FileOpen DataFile", ref this.FileOpenDataFile);
			rm.Get("FileOpen Last", ref this.FileOpenLast);
			rm.Get("FileOpen Last All", ref this.FileOpenLastAll);			
			rm.Get("Key Ctrl Pick", ref this.KeyCtrlPick);
			rm.Get("Key Shift Move", ref this.KeyShiftMove);
			rm.Get("Key Shift Pan", ref this.KeyShiftPan);
			rm.Get("Template File", ref this.TemplateFile);
            rm.Get("Template File Name", ref this.TemplateFileName);
            rm.Get("School Menu", ref this.SchoolMenu);
            rm.Get("Plugin Path", ref this.PluginPath);
            rm.Get("Natural Surface Name", ref this.NaturalSurfaceName);
            rm.Get("Text Point Code", ref this.TextPointCode);
            rm.Get("DXF Code Is Layer", ref this.DXFCodeIsLayer);
		}
		/// <summary>
		/// Returns true when any of the four folders was reset or ConfigFiles was replaced; a
		/// "version" upgrade alone counts as no change.
		/// </summary>
		public bool ResetMainPaths(string machine, bool force)
		{
			// Only five of the ten flags can ever be set; the ones left unused stay false.
			bool[] somethingChanged = new bool[10];
            int somethingChangedIndex = 0;
			
			string documents = Platform.MyDocumentsAppPath(machine);
            documents = Platform.MyDocumentsAppPath(machine);
            // The order decides which slot each result fills, but only the combined result is
            // returned.
            somethingChanged[somethingChangedIndex++] = CheckCreateFolder(ref TempDataFiles, Path.Combine(documents, "temp"), force);
			somethingChanged[somethingChangedIndex++] = CheckCreateFolder(ref HelpPath, Platform.StartupPath, force);
			somethingChanged[somethingChangedIndex++] = CheckCreateFolder(ref DataFiles, Path.Combine(documents, "data"), force);
			somethingChanged[somethingChangedIndex++] = CheckCreateFolder(ref SupportPath, Path.Combine(documents, "support"), force);
			// A missing config folder means a new install: ConfigFiles becomes the parent of
			// UserAppDataPath.
			if (string.IsNullOrEmpty(ConfigFiles) || !Directory.Exists(ConfigFiles))
			{
				UpgradeType = "new";

                var some = Platform.UserAppDataPath;
                ConfigFiles = Path.GetDirectoryName(some);
                somethingChanged[somethingChangedIndex++] = true;
			}
            else if (string.IsNullOrEmpty(ConfigFilesLatest) || !Directory.Exists(ConfigFilesLatest))
            {
                UpgradeType = "version";
            }
			foreach (bool changed in somethingChanged)
			{
				if (changed)
					return true;
			}			
			return false;
		}
		/// <summary>
		/// &amp;&amp; binds tighter than ||, so force only matters when the folder exists and
		/// differs from newFolder; an empty or missing folder is always replaced. Example:
		/// "C:\Data" exists, newFolder is "c:\data" and force is true; they are equal ignoring
		/// case, so the method returns false.
		/// </summary>
		private bool CheckCreateFolder(ref string folder, string newFolder, bool force)
		{
			if (string.IsNullOrEmpty(folder)
                || !Directory.Exists(folder)
                || (string.Compare(folder, newFolder, StringComparison.OrdinalIgnoreCase) != 0) && force)
			{
				folder = newFolder;
				// The replacement folder is created when it does not already exist.
				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);
				return true;
		    }
			return false;
		}
		/// <summary>
		/// Reads from the supplied manager, then writes the values into this class's own group.
		/// </summary>
		public void Copy(ConfigurationManager datain)
		{
			Load(datain);
			Final();
		}
		public override void Final()
		{
			ConfigurationManager rm = Platform.GetConfigurationManager(this.GroupName);
			rm.Set("Text Scale", TextScale);
			rm.Set("Points", Points);
			// Stored as int; Load accepts the value back only when it is positive.
			rm.Set("Next Point Number", (int)NextPointNumber);
			rm.Set("Data Files", DataFiles);
			rm.Set("Temporary Files", TempDataFiles);
			rm.Set("Config And View Files", ConfigFiles);
			rm.Set("Config And View Files Latest", ConfigFilesLatest);
			rm.Set("Help Path", HelpPath);
			rm.Set("Help File Valronia", HelpFileMC);
			rm.Set("Help File Utility", HelpFileUT);
			rm.Set("Help File Minicom", HelpFileCM);
			rm.Set("Auto Save", AutoSave);
			rm.Set("Auto Save Prompt", AutoSavePrompt);
			rm.Set("Save Backup", SaveBackup);
			rm.Set("Auto Save Minutes", AutoSaveMinutes);
			rm.Set("Search Current", SearchCurrent);
			rm.Set("Search Support", SearchSupport);
			rm.Set("Search DataFile", SearchDataFile);
			rm.Set("Search Program", SearchProgram);
			rm.Set("Support Path", SupportPath);
			rm.Set("FileOpen DataFile", FileOpenDataFile);
			rm.Set("FileOpen Last", FileOpenLast);
			rm.Set("FileOpen Last All", FileOpenLastAll);
			rm.Set("Key Ctrl Pick", KeyCtrlPick);
			rm.Set("Key Shift Move", KeyShiftMove);
			rm.Set("Key Shift Pan", KeyShiftPan);
			rm.Set("Template File", TemplateFile);
			rm.Set("Template File Name", TemplateFileName);
            rm.Set("School Menu", SchoolMenu);
            rm.Set("Plugin Path", PluginPath);
            rm.Set("Natural Surface Name", NaturalSurfaceName);
            rm.Set("Text Point Code", TextPointCode);
            rm.Set("DXF Code Is Layer", DXFCodeIsLayer);
			rm.SaveGroup();
		}		
		/// <summary>
		/// Falls back to ConfigFiles when ConfigFilesLatest is empty, a lone backslash, or a folder
		/// that does not exist. Only in the empty case is ConfigFilesLatest also filled in, so
		/// calling this getter can change state.
		/// </summary>
		public string GetConfigFilePath()
		{
			if (string.IsNullOrEmpty(ConfigFilesLatest) || ConfigFilesLatest == "\\" || !Directory.Exists(ConfigFilesLatest))
			{
				if (string.IsNullOrEmpty(ConfigFilesLatest))
				{
					ConfigFilesLatest = ConfigFiles;
				}
				return ConfigFiles;
			}
			else
			{				
				return ConfigFilesLatest;
			}
		}
		/// <summary>
		/// An unusable latest folder counts as the same, as does one that matches ConfigFiles
		/// ignoring case.
		/// </summary>
		public bool IsConfigFilePathSameAsPrevious()
		{
			if (string.IsNullOrEmpty(ConfigFilesLatest) || !Directory.Exists(ConfigFilesLatest))
				return true;
			else if (string.Compare(ConfigFilesLatest, ConfigFiles, StringComparison.OrdinalIgnoreCase) == 0)
				return true;
			return false;
		}
		/// <summary>
		/// Fills each recognised key in the list with the current value as text: "Y"/"N" for flags,
		/// ToString for numbers. Keys it does not recognise keep their values. Update parses the
		/// same keys back.
		/// </summary>
		public void Load(SortedList<string, object> list)
		{
			// Keeps "key<space><tab>value" text so a failure can be reported with the entry.
			string data = "";
			for (int i = 0; i < list.Keys.Count; i++)
			{
				string key = list.Keys[i];
				try
				{
					// The string cast needs every value to be a string or null.
					data = key + " \t" + (string)list[key];
					switch (key)
					{
						case "UCTOOS_checkBoxA10":
							list[key] = AutoSave ? "Y" : "N";
							break;
						case "UCTOOS_checkBoxA20":
							list[key] = AutoSavePrompt ? "Y" : "N";
							break;
						case "UCTOOS_textBoxA30":
							list[key] = AutoSaveMinutes.ToString();
							break;
						case "UCTOOS_checkBoxA40":
							list[key] = SaveBackup ? "Y" : "N";
							break;
						case "UCTOOS_checkBoxC10":
							list[key] = SearchCurrent ? "Y" : "N";
							break;
						case "UCTOOS_checkBoxC20":
							list[key] = SearchSupport ? "Y" : "N";
							break;
						case "UCTOOS_checkBoxC30":
							list[key] = SearchDataFile ? "Y" : "N";
							break;
						case "UCTOOS_checkBoxC40":
							list[key] = SearchProgram ? "Y" : "N";
							break;
						case "UCTOOS_textBoxC50":
							list[key] = SupportPath;
							break;
						case "UCTOOS_textBoxE10":
							// GetConfigFilePath may also set ConfigFilesLatest as a side effect.
							list[key] = GetConfigFilePath();
							break;
						case "UCTOOS_checkBoxD10":
							list[key] = FileOpenDataFile ? "Y" : "N";
							break;
						case "UCTOOS_checkBoxD20":
							list[key] = FileOpenLast ? "Y" : "N";
							break;
						case "UCTOOS_checkBoxD30":
							list[key] = FileOpenLastAll ? "Y" : "N";
							break;
						case "UCTOPR_textBoxA10":
							list[key] = TextScale.ToString();
							break;
						case "UCTOPR_checkBoxA20":
							// Written as "Y" or "N", matching how Update reads this key.
							list[key] = SchoolMenu ? "Y" : "N";
							break;
						case "UCTOPR_checkBoxA32":
							list[key] = DXFCodeIsLayer ? "Y" : "N";
							break;
						case "UCTOPR_checkBoxA40":
							list[key] = KeyShiftPan ? "Y" : "N";
							break;
						case "UCTOP_textBoxA30":
							list[key] = Points.ToString();
							break;
						case "UCTOPR_checkBoxB10":
							list[key] = KeyCtrlPick ? "Y" : "N";
							break;
						case "UCTOPR_checkBoxB20":
							list[key] = KeyShiftMove ? "Y" : "N";
							break;
						case "UCTOPR_checkBoxC10":
							list[key] = TemplateFile ? "Y" : "N";
							break;
						case "UCTOPR_textBoxC20":
							list[key] = TemplateFileName;
							break;
						case "UCTOOS_textBoxB10":
							list[key] = DataFiles;
							break;
						case "UCTOP_textBoxA10":
							list[key] = NextPointNumber.ToString();
							break;
						case "UCTOP_textBoxB32":
							list[key] = TextPointCode;
							break;
                        case "UCTOT_textBoxB10":
                            list[key] = NaturalSurfaceName;
							break;
						default:
							break;
					}
				}
                catch (Exception ex)
				{
					// Wraps any failure in a plain Exception holding the original message plus the
					// recorded entry text; the original exception type is lost.
					throw new Exception(ex.Message + " " + data);
				}		
			}
		}
		/// <summary>
		/// Reverse of Load(SortedList). A flag is true only for the exact string "Y", so "y" or
		/// "Yes" sets it false.
		/// </summary>
		public void Update(SortedList<string, object> list)
		{
			foreach (string key in list.Keys)
			{
				try
				{
					// The cast makes a non-string value throw, and the empty catch then skips that
					// entry.
					string forget = key + " \t" + (string)list[key];
					switch (key)
					{
						case "UCTOOS_checkBoxA10":
							AutoSave = (string)list[key] == "Y";
							break;
						case "UCTOOS_checkBoxA20":
							AutoSavePrompt = (string)list[key] == "Y";
							break;
						case "UCTOOS_textBoxA30":
							// Needs parent, which the parameterless constructor leaves null; a
							// null parent throws, and the catch drops the entry.
							AutoSaveMinutes = parent.IntegerValue((string)list[key]);
							break;
						case "UCTOOS_checkBoxA40":
							SaveBackup = (string)list[key] == "Y";
							break;
						case "UCTOOS_checkBoxC10":
							SearchCurrent = (string)list[key] == "Y";
							break;
						case "UCTOOS_checkBoxC20":
							SearchSupport = (string)list[key] == "Y";
							break;
						case "UCTOOS_checkBoxC30":
							SearchDataFile = (string)list[key] == "Y";
							break;
						case "UCTOOS_checkBoxC40":
							SearchProgram = (string)list[key] == "Y";
							break;
						case "UCTOOS_textBoxC50":
							SupportPath = (string)list[key];
							break;
						case "UCTOOS_textBoxE10":
							// The config-path box updates ConfigFilesLatest, not ConfigFiles.
							ConfigFilesLatest = (string)list[key];
							break;
						case "UCTOOS_checkBoxD10":
							FileOpenDataFile = (string)list[key] == "Y";
							break;
						case "UCTOOS_checkBoxD20":
							FileOpenLast = (string)list[key] == "Y";
							break;
						case "UCTOOS_checkBoxD30":
							FileOpenLastAll = (string)list[key] == "Y";
							break;
						case "UCTOPR_textBoxA10":
							TextScale = parent.IntegerValue((string)list[key]);
							break;
						case "UCTOPR_checkBoxA20":
							SchoolMenu = (string)list[key] == "Y";
							break;
						case "UCTOPR_checkBoxA32":
							DXFCodeIsLayer = (string)list[key] == "Y";
							break;
						case "UCTOPR_checkBoxA40":
							KeyShiftPan = (string)list[key] == "Y";
							break;
						case "UCTOP_textBoxA10":
							NextPointNumber = (uint)parent.IntegerValue((string)list[key]);
							break;
						case "UCTOP_textBoxA30":
							Points = parent.IntegerValue((string)list[key]);
							break;
                        case "UCTOP_textBoxB32":
                            // Unlike the other cases, this one uses ToString, although the cast at
                            // the top of the loop has already needed a string.
                            TextPointCode = list[key].ToString();
                            break;
						case "UCTOPR_checkBoxB10":
							KeyCtrlPick = (string)list[key] == "Y";
							break;
						case "UCTOPR_checkBoxB20":
							KeyShiftMove = (string)list[key] == "Y";
							break;
						case "UCTOPR_checkBoxC10":
							TemplateFile = (string)list[key] == "Y";
							break;
						case "UCTOPR_textBoxC20":
							TemplateFileName = (string)list[key];
							break;
						case "UCTOOS_textBoxB10":
							DataFiles = (string)list[key];
							break;
                        case "UCTOT_textBoxB10":
                            NaturalSurfaceName = (string)list[key];
							break;
						default:
							break;
					}
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Compares only file names, ignoring folder and case: "D:\x\TEMPLATE01.MCD" matches the
		/// default "Template01.mcd".
		/// </summary>
		public bool IsTemplateFile(string filepath)
		{
			if (string.IsNullOrEmpty(TemplateFileName))
			    return false;
            return (string.Compare(Path.GetFileName(filepath), Path.GetFileName(TemplateFileName), StringComparison.OrdinalIgnoreCase) == 0);
		}
		public string CurrentMenu()
		{
			if (SchoolMenu)
				return "Menu_Main_School.xml";
			else
				return "Menu_Main.xml";
		}
		/// <summary>
		/// Only the element at the TextHeight index is used; a value that is not an integer leaves
		/// TextScale unchanged, so "250" sets 250 and "abc" does nothing.
		/// </summary>
		public void UpdateViewSettings(ArrayList data)
		{
			if (data != null)
			{
				for (int i = 0; i < data.Count; i++)
				{
					if (i == (int)Platform.GridProperties.TextHeight)
					{
						string textHeightEntry = data[i].ToString();
						int integer = TextScale;
                        // TryParse sets integer to 0 when it fails, so the if keeps that 0 from
                        // reaching TextScale.
                        if (int.TryParse(textHeightEntry, out integer))
                        {
                            TextScale = integer;
                        }
					}
				}
			}
		}
		/// <summary>
		/// Forces HelpFileMC back to the built-in name, whatever value was loaded.
		/// </summary>
		public void SetHelp()
		{
			string helpFileName = "valronia6.chm";
			if (this.HelpFileMC != helpFileName)
				this.HelpFileMC = helpFileName;
		}
		public void SetStandardPaths(string data, string support)
		{
			DataFiles = data;
			SupportPath = support;
		}
		/// <summary>
		/// Returns "Maths Day" only when templates are on, the template file exists and its name
		/// without extension is "bptemplate" in any case; otherwise returns "Standard".
		/// </summary>
		public string GetDefaultToolBarMenu()
		{
			if (TemplateFile)
			{
				if (!string.IsNullOrEmpty(TemplateFileName) && File.Exists(TemplateFileName))
				{
					if (Path.GetFileNameWithoutExtension(TemplateFileName).ToLower() == "bptemplate")
						return "Maths Day";
				}
			}
			return "Standard";
		}
		/// <summary>
		/// Runs only when templates are off, so it does not overwrite a template the user has
		/// already chosen.
		/// </summary>
		public void SetSchoolDefaults()
		{
			if (!TemplateFile)
			{
				TemplateFile = true;
				// Produces the name GetDefaultToolBarMenu checks: with SupportPath "C:\S" it gives
				// "C:\S\BPTemplate.mcd".
				TemplateFileName = this.SupportPath + Path.DirectorySeparatorChar + "BPTemplate" + ".mcd";
				TextScale = 100;
				NextPointNumber = 1;
				AutoSavePrompt = false;
				AutoSave = false;
			}
		}
	}
}
