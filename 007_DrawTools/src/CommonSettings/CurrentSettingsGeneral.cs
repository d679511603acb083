/*
 * Keeps general application settings as public fields with defaults: paths, autosave, search
 * flags, key options, template and menu choices. They are loaded from and saved to the
 * configuration group named by GroupName, and Load and Final mirror each other key by key. Load
 * and Update over a SortedList exchange values with dialog controls keyed by control name, with
 * booleans as "Y"/"N" and numbers as text. ResetMainPaths repairs the folder fields and creates
 * any missing folders.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CommonSettings
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisible (false)]
	public class CurrentSettingsGeneral : CurrentSettingsBase
	{
		/// <summary>
		/// Load and Final both open the configuration manager at this path.
		/// </summary>
		public string GroupName = "Settings\\General";
		public int TextScale = 1000;
		public int Points = 10000;
		/// <summary>
		/// Stored as an int. Load accepts only positive stored values, so a stored 0 or negative
		/// number keeps this default of 1.
		/// </summary>
		public uint NextPointNumber = 1;
		
		public string HelpPath = "null";
		public string PluginPath = "null";
		public string HelpFileMC = "valronia6.chm";
		public string HelpFileUT = "utility.chm";
		public string HelpFileCM = "minicom.chm";
		public bool SaveBackup = true;
		public bool AutoSave = false;
		public bool AutoSavePrompt = true;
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
		/// <summary>
		/// FileOpenDataFile wins over FileOpenLastAll, and when both are false the result is 2
		/// whatever FileOpenLast holds. For example, DataFile false and LastAll true gives 3.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] public int LastDirectoryKey
		{ 
			get {
				if(FileOpenDataFile) return 1;
				if(FileOpenLastAll) return 3;
				return 2;
			}
		}
		public bool KeyCtrlPick = true;
		public bool KeyShiftMove = true;
		public bool KeyShiftPan = false;
		public bool TemplateFile = false;
		public string TemplateFileName = "Template01.mcd";
		/// <summary>
		/// For example, NaturalSurfaceName "Ground" gives "GROUND", and an empty name gives
		/// "NATURAL".
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] public string NATURAL_SURFACE {
			get{
				if(string.IsNullOrEmpty(NaturalSurfaceName))    //if null, default to 'natural'
					return defaultNaturalSurfaceName.ToUpper();
				
				return NaturalSurfaceName.ToUpper();            //and the caps for comparing
			}
		}
		public string NaturalSurfaceName = defaultNaturalSurfaceName;
		public string TextPointCode = "TEXT";
		public bool BalloonErrors = true;
		public bool DXFCodeIsLayer = true;
		public bool SchoolMenu = false;
		
		// not saved local stuff
		[System.Xml.Serialization.XmlIgnore] public string UpgradeType = "";
		
		//------------ constants ---------------------
		private const string defaultNaturalSurfaceName = "natural";

		//----------------- constructor ----------
		public CurrentSettingsGeneral(){
			// XmlSerializer needs this public parameterless constructor. It leaves parent null and
			// reads nothing, so Update's integer fields cannot be set through it.
			parent = null;
		}
		/// <summary>
		/// Loads at once, so the fields hold stored values as soon as construction ends.
		/// </summary>
		public CurrentSettingsGeneral( CurrentSettings data){
			parent = data;
			Load();
		}

		
		public override void Load()
		{
			Base.ConfigurationManager data = Base.Platform.GetConfigurationManager(GroupName);
			Load(data);
		}
		/// <summary>
		/// Reads each key by ref under the same names that Final writes. A key renamed on only one
		/// side is lost on the next load.
		/// </summary>
		private void Load( Base.ConfigurationManager rm)
		{
			// NextPointNumber is a uint and a ref argument must match its type exactly, so the
			// value is read into this int first.
			int npn = 0;

			rm.Get("Text Scale", ref TextScale);
			rm.Get("Points", ref Points);
			rm.Get("Data Files", ref DataFiles);
			rm.Get("Temporary Files", ref TempDataFiles);
			rm.Get("Next Point Number", ref npn);
			if(npn > 0)NextPointNumber = (uint)npn;

			rm.Get("Config And View Files", ref ConfigFiles);
			rm.Get("Config And View Files Latest", ref ConfigFilesLatest);
			
			rm.Get("Help Path", ref HelpPath);
			rm.Get("Help File Valronia", ref HelpFileMC);
			rm.Get("Help File Utility", ref HelpFileUT);
			rm.Get("Help File Minicom", ref HelpFileCM);
			rm.Get("Auto Save", ref AutoSave);
			rm.Get("Auto Save Prompt", ref AutoSavePrompt);
			rm.Get("Save Backup", ref SaveBackup);
			rm.Get("Auto Save Minutes", ref AutoSaveMinutes);
			rm.Get("Search Current", ref SearchCurrent);
			rm.Get("Search Support", ref SearchSupport);
			rm.Get("Search DataFile", ref SearchDataFile);
			rm.Get("Search Program", ref SearchProgram);
			rm.Get("Support Path", ref SupportPath);
			rm.Get("FileOpen DataFile", ref FileOpenDataFile);
			rm.Get("FileOpen Last", ref FileOpenLast);
			rm.Get("FileOpen Last All", ref FileOpenLastAll);
			rm.Get("Key Ctrl Pick", ref KeyCtrlPick);
			rm.Get("Key Shift Move", ref KeyShiftMove);
			rm.Get("Key Shift Pan", ref KeyShiftPan);
			rm.Get("Template File", ref TemplateFile);
			rm.Get("Template File Name", ref TemplateFileName);
			rm.Get("School Menu", ref SchoolMenu);
			rm.Get("Plugin Path", ref PluginPath );
			rm.Get("Natural Surface Name", ref NaturalSurfaceName);
			rm.Get("Text Point Code", ref TextPointCode);
			rm.Get("DXF Code Is Layer", ref DXFCodeIsLayer);
		}
		
		// Paths
		public bool ResetMainPaths(string machine, bool force)
		{
			// There are ten slots but at most five are filled. The rest stay false, so the final
			// loop reports whether any path was changed.
			bool [] b = new bool[10];
			int i = 0;
			string appPath = Base.Platform.MyDocumentsAppPath(machine);
			appPath = Base.Platform.MyDocumentsAppPath(machine);
			
			// Each call returns true only when it replaced the stored path with the default one.
			b[i++] =  CheckCreateFolder(ref TempDataFiles, System.IO.Path.Combine(appPath, "temp"), force );
			b[i++] =  CheckCreateFolder(ref HelpPath, Base.Platform.StartupPath, force);	/// help is under startup path
			b[i++] =  CheckCreateFolder(ref DataFiles, System.IO.Path.Combine(appPath,"data") ,force);
			b[i++] =  CheckCreateFolder(ref SupportPath, System.IO.Path.Combine(appPath,"support") , force);
			
			// A missing ConfigFiles is rebuilt and counts as a change, with UpgradeType "new".
			// Otherwise a missing ConfigFilesLatest only sets UpgradeType to "version" and is not
			// counted.
			if(string.IsNullOrEmpty(ConfigFiles) || ! System.IO.Directory.Exists(ConfigFiles)){
				UpgradeType = "new";
				string ConfigFilesSuffixNew = Base.Platform.UserAppDataPath;  //under application roaming data
				// GetDirectoryName drops the last path segment. For example, a path ending
				// \App\1.0 becomes one ending \App.
				ConfigFiles = System.IO.Path.GetDirectoryName(ConfigFilesSuffixNew);  //chop the last version path
				b[i++] =  true;
			}else if(string.IsNullOrEmpty(ConfigFilesLatest) || ! System.IO.Directory.Exists(ConfigFilesLatest)){
				UpgradeType = "version";
			}
			
			foreach(bool x in b)
				if(x)return true;
			return false;
		}
		
		/// <summary>
		/// Replaces folder when it is empty or does not exist, or, only when force is set, when it
		/// differs from newFolder ignoring case. &amp;&amp; binds tighter than ||, so force does
		/// not affect the first two tests. The target folder is created if absent and true is
		/// returned; otherwise folder is left as it is.
		/// </summary>
		private bool CheckCreateFolder(ref string folder, string newFolder, bool force)
		{
			if(string.IsNullOrEmpty(folder) ||
			   ! System.IO.Directory.Exists(folder) ||
			   string.Compare(folder, newFolder, StringComparison.OrdinalIgnoreCase) != 0 && force)
			{
				folder = newFolder;
				if(!System.IO.Directory.Exists(folder))System.IO.Directory.CreateDirectory(folder);
				return true;
			}
			return false;
		}			
		
		/// <summary>
		/// Reads from datain first, then Final writes those values into this class's own group.
		/// </summary>
		public void Copy(Base.ConfigurationManager datain)
		{
			Load(datain);
			
			Final();
		}
		
		
		public override void Final()
		{
			Base.ConfigurationManager data = Base.Platform.GetConfigurationManager(GroupName);
			
			data.Set("Text Scale", TextScale);
			data.Set("Points", Points);
			// NextPointNumber values above int.MaxValue become negative here, and Load then
			// ignores them and keeps 1.
			data.Set("Next Point Number", (int)NextPointNumber);
			data.Set("Data Files", DataFiles);
			data.Set("Temporary Files", TempDataFiles);
			data.Set("Config And View Files", ConfigFiles);
			data.Set("Config And View Files Latest", ConfigFilesLatest);
			data.Set("Help Path", HelpPath);
			data.Set("Help File Valronia", HelpFileMC);
			data.Set("Help File Utility", HelpFileUT);
			data.Set("Help File Minicom", HelpFileCM);
			data.Set("Auto Save", AutoSave);
			data.Set("Auto Save Prompt", AutoSavePrompt);
			data.Set("Save Backup", SaveBackup);
			data.Set("Auto Save Minutes", AutoSaveMinutes);
			data.Set("Search Current", SearchCurrent);
			data.Set("Search Support", SearchSupport);
			data.Set("Search DataFile", SearchDataFile);
			data.Set("Search Program", SearchProgram);
			data.Set("Support Path", SupportPath);
			data.Set("FileOpen DataFile", FileOpenDataFile);
			data.Set("FileOpen Last", FileOpenLast);
			data.Set("FileOpen Last All", FileOpenLastAll);
			data.Set("Key Ctrl Pick", KeyCtrlPick);
			data.Set("Key Shift Move", KeyShiftMove);
			data.Set("Key Shift Pan",KeyShiftPan);

			data.Set("Template File", TemplateFile);
			data.Set("Template File Name",TemplateFileName);
			data.Set("School Menu",SchoolMenu);
			data.Set("Plugin Path",PluginPath);
			data.Set("Natural Surface Name", NaturalSurfaceName);
			data.Set("Text Point Code",TextPointCode);
			data.Set("DXF Code Is Layer",DXFCodeIsLayer);
			data.SaveGroup();
		}

		
		/// <summary>
		/// Falls back to ConfigFiles when ConfigFilesLatest is empty, a bare "\\", or not an
		/// existing folder. Only an empty ConfigFilesLatest is also overwritten with ConfigFiles; a
		/// missing folder path is kept.
		/// </summary>
		public string GetConfigFilePath()
		{
			if(string.IsNullOrEmpty(ConfigFilesLatest) || 
				ConfigFilesLatest == "\\" ||
				! System.IO.Directory.Exists(ConfigFilesLatest))
			{
				if(string.IsNullOrEmpty(ConfigFilesLatest))ConfigFilesLatest = ConfigFiles;
				return ConfigFiles;
			}
			return ConfigFilesLatest;
		}
		
		/// <summary>
		/// Returns false only when ConfigFilesLatest is an existing folder that differs from
		/// ConfigFiles ignoring case.
		/// </summary>
		public bool IsConfigFilePathSameAsPrevious()
		{
			if(string.IsNullOrEmpty(ConfigFilesLatest) || ! System.IO.Directory.Exists(ConfigFilesLatest))
				return true;
			if(string.Compare(ConfigFilesLatest, ConfigFiles, StringComparison.OrdinalIgnoreCase)==0)
				return true;
			return false;		
		}
		
		/// <summary>
		/// Fills the dialog list by overwriting the value of each recognised control key with the
		/// current field, and leaves unknown keys alone. Setting an existing key does not change
		/// Keys, so indexing by i stays valid while the loop writes.
		/// </summary>
		public void Load(SortedList<string,object> list)
		{
			string lastkey = "";
			for(int i=0;i<list.Keys.Count;i++){
				string key = list.Keys[i];
				try{
					// Builds the text added to any error. The cast means a value that is not a
					// string throws here, before the switch, while lastkey still names the
					// previous key.
					lastkey = key+" \t" + (string)list[key];
					
					switch (key) {
						case "UCTOOS_checkBoxA10":
							list[key] = AutoSave             ? "Y" : "N";
							break;		
						case "UCTOOS_checkBoxA20":
							list[key] = AutoSavePrompt       ? "Y" : "N";
							break;		
						case "UCTOOS_textBoxA30":
							list[key] = AutoSaveMinutes.ToString();
							break;		
						case "UCTOOS_checkBoxA40":
							list[key] = SaveBackup           ? "Y" : "N";
							break;		
						case "UCTOOS_checkBoxC10":
							list[key] = SearchCurrent        ? "Y" : "N";
							break;		
						case "UCTOOS_checkBoxC20":
							list[key] = SearchSupport        ? "Y" : "N";
							break;		
						case "UCTOOS_checkBoxC30":
							list[key] = SearchDataFile       ? "Y" : "N";
							break;		
						case "UCTOOS_checkBoxC40":
							list[key] = SearchProgram        ? "Y" : "N";
							break;		
						case "UCTOOS_textBoxC50":
							list[key] = SupportPath;
							break;		
						case "UCTOOS_textBoxE10":	/// config and view files - latest
							// Can also set ConfigFilesLatest as a side effect, through
							// GetConfigFilePath.
							list[key] = GetConfigFilePath();
							break;		
						case "UCTOOS_checkBoxD10":
							list[key] = FileOpenDataFile     ? "Y" : "N";
							break;		
						case "UCTOOS_checkBoxD20":
							list[key] = FileOpenLast         ? "Y" : "N";
							break;		
						case "UCTOOS_checkBoxD30":
							list[key] = FileOpenLastAll      ? "Y" : "N";
							break;		
						case "UCTOPR_textBoxA10":
							list[key] = TextScale.ToString();
							break;		
						case "UCTOPR_checkBoxA20":
							list[key] = SchoolMenu           ? "Y" : "N";
							break;		
						case "UCTOPR_checkBoxA32":
							list[key] = DXFCodeIsLayer       ? "Y" : "N";
							break;		
						case "UCTOPR_checkBoxA40":
							list[key] = KeyShiftPan          ? "Y" : "N";
							break;		
						case "UCTOP_textBoxA10":
							list[key] = NextPointNumber.ToString();
							break;		
						case "UCTOP_textBoxA30":
							list[key] = Points.ToString();
							break;		
						case "UCTOP_textBoxB32":
							list[key] = TextPointCode;
							break;		
						case "UCTOPR_checkBoxB10":
							list[key] = KeyCtrlPick         ? "Y" : "N";
							break;		
						case "UCTOPR_checkBoxB20":
							list[key] = KeyShiftMove        ? "Y" : "N";
							break;		
						case "UCTOPR_checkBoxC10":
							list[key] = TemplateFile        ? "Y" : "N";
							break;		
						case "UCTOPR_textBoxC20":
							list[key] = TemplateFileName;
							break;		
						case "UCTOOS_textBoxB10":		/// data files location
							list[key] = DataFiles;
							break;		
						case "UCTOT_textBoxB10":		/// natural surface name
							list[key] = NaturalSurfaceName;
							break;	
						default:
							break;
					}
				}catch(Exception e){
					// The new Exception carries only the message text plus the key and value, not
					// the inner exception.
					throw new Exception(e.Message + " "+ lastkey);
				}
			}	
		}
		/// <summary>
		/// Reads the dialog values back into the fields. The empty catch swallows any failure for
		/// one key, such as a bad cast, whatever IntegerValue throws, or a null parent. That field
		/// then keeps its old value and the remaining keys still apply.
		/// </summary>
		public void Update(SortedList<string,object> list)
		{
			foreach(string key in list.Keys){
				try{
					switch(key){
						case "UCTOOS_checkBoxA10":
							// Only an exact "Y" gives true; "y", "N" or null all give false.
							AutoSave = (string)list[key] =="Y";
							break;
						case "UCTOOS_checkBoxA20":
							AutoSavePrompt = (string)list[key] =="Y";
							break;
						case "UCTOOS_textBoxA30":
							AutoSaveMinutes = parent.IntegerValue((string)list[key]);
							break;
						case "UCTOOS_checkBoxA40":
							SaveBackup = (string)list[key] =="Y";
							break;
						case "UCTOOS_checkBoxC10":
							SearchCurrent = (string)list[key] =="Y";
							break;
						case "UCTOOS_checkBoxC20":
							SearchSupport = (string)list[key] =="Y";
							break;
						case "UCTOOS_checkBoxC30":
							SearchDataFile = (string)list[key] =="Y";
							break;
						case "UCTOOS_checkBoxC40":
							SearchProgram = (string)list[key] =="Y";
							break;
						case "UCTOOS_textBoxC50":
							SupportPath = (string)list[key];
							break;
						case "UCTOOS_textBoxE10":
							ConfigFilesLatest = (string)list[key];
							break;
						case "UCTOOS_checkBoxD10":
							FileOpenDataFile = (string)list[key] =="Y";
							break;
						case "UCTOOS_checkBoxD20":
							FileOpenLast = (string)list[key] =="Y";
							break;
						case "UCTOOS_checkBoxD30":
							FileOpenLastAll = (string)list[key] =="Y";
							break;
						case "UCTOPR_textBoxA10":
							TextScale = parent.IntegerValue((string)list[key]);
							break;
						case "UCTOPR_checkBoxA20":
							SchoolMenu = (string)list[key] =="Y";
							break;
						case "UCTOPR_checkBoxA32":
							DXFCodeIsLayer = (string)list[key] =="Y";
							break;
						case "UCTOPR_checkBoxA40":
							KeyShiftPan = (string)list[key] =="Y";
							break;
						case "UCTOP_textBoxA10":
							// In the default unchecked context a negative number wraps, for
							// example -1 becomes 4294967295.
							NextPointNumber = (uint)parent.IntegerValue((string)list[key]);
							break;
						case "UCTOP_textBoxA30":
							Points = parent.IntegerValue((string)list[key]);
							break;
						case "UCTOP_textBoxB32":
							// ToString rather than a cast, so a non-string value is accepted,
							// while null throws and is swallowed.
							TextPointCode = list[key].ToString();
							break;
						case "UCTOPR_checkBoxB10":
							KeyCtrlPick = (string)list[key] =="Y";
							break;
						case "UCTOPR_checkBoxB20":
							KeyShiftMove = (string)list[key] =="Y";
							break;
						case "UCTOPR_checkBoxC10":
							TemplateFile = (string)list[key] =="Y";
							break;
						case "UCTOPR_textBoxC20":
							TemplateFileName = (string)list[key];
							break;
						case "UCTOOS_textBoxB10":		/// data files location
							DataFiles = (string)list[key];
							break;
						case "UCTOT_textBoxB10":		/// natural surface name
							NaturalSurfaceName = (string)list[key];
							break;
						default:
							break;
					}
				}catch{	}
			}	
		}
		
		/// <summary>
		/// Compares only the file-name part of filepath, ignoring case, against the whole of
		/// TemplateFileName. An empty TemplateFileName matches nothing.
		/// </summary>
		public bool IsTemplateFile(string filepath)
		{
			return  ! string.IsNullOrEmpty(TemplateFileName) &&
				    string.Compare(System.IO.Path.GetFileName(filepath), TemplateFileName, StringComparison.OrdinalIgnoreCase) == 0 ;
		}
		
		public string CurrentMenu()
		{
			if(SchoolMenu) return  "Menu_Main_School.xml";
			return  "Menu_Main.xml";
		}

		/// <summary>
		/// Only the item at index 11 is used. A list with fewer than 12 items, or a value that does
		/// not parse as an int, leaves TextScale unchanged.
		/// </summary>
		public void UpdateViewSettings(ArrayList data)
		{
			if(data!=null) {
				for(int i=0; i< data.Count; i++){
					if(i==11) {
						string t2 = data[i].ToString();
						int i2 = TextScale;
						// TryParse sets i2 to 0 when it fails, so the earlier assignment has no
						// effect. TextScale changes only on success.
						if(int.TryParse(t2, out i2)){
							TextScale = i2;
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Forces HelpFileMC to the fixed file name, overriding any stored value.
		/// </summary>
		public void SetHelp()
		{
			// programmatically set for testing as need for current version
			const string mcd = "valronia6.chm";
			if(HelpFileMC != mcd)
				HelpFileMC = mcd;
		}
		
		public void SetStandardPaths(string data, string support)
		{
			DataFiles = data;
			SupportPath = support;
		}
		
		/// <summary>
		/// Returns "Maths Day" only when the template is enabled, the file exists, and its base
		/// name is "bptemplate" ignoring case. A relative name is resolved against the current
		/// directory.
		/// </summary>
		public string GetDefaultToolBarMenu()
		{
			if(TemplateFile &&
			   !string.IsNullOrEmpty(TemplateFileName) &&
			   System.IO.File.Exists(TemplateFileName) &&
			   System.IO.Path.GetFileNameWithoutExtension(TemplateFileName).ToLower() == "bptemplate")
				return "Maths Day";
			return "Standard";
		}
		
		/// <summary>
		/// Applies only while TemplateFile is false. Once it has run, later calls change nothing
		/// even if these fields were edited. An empty SupportPath leaves a name that starts with
		/// the separator.
		/// </summary>
		public void SetSchoolDefaults()
		{
            // set the template
            if (! TemplateFile)
            {
                TemplateFile = true;
                TemplateFileName = SupportPath + System.IO.Path.DirectorySeparatorChar + "BPTemplate.mcd";
                TextScale = 100;
                NextPointNumber = 1;
                AutoSavePrompt = false;
                AutoSave = false;            
            }
		}
		

	}
}
