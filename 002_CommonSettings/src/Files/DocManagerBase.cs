/*
 * Manages the lifecycle of one document file: its name, new-document numbering, dialog folders and
 * filters, and the open, merge, save and close steps. The class does no parsing itself; open and
 * merge pass a read stream to LoadEvent, and save passes a write stream to BackupEvent and
 * SaveEvent, so subscribers do the actual serialization. The fields fileName, newDocName, dirty,
 * _NewJobFile and the read-only flags carry state between calls, and most paths finish in
 * SetFileName or the Dirty setter, which refresh the caption. A main file with the "mcd" ending
 * has a companion file with the same stem and a ".tri" ending, which is loaded and saved after the
 * main file. Callers normally set the default folder, then the folders and data path, before
 * opening or saving.
 */
#define TRACE

using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using ResourcesBase;
using Base;

namespace CommonSettings.Files
{
    public class DocManagerBase
    {
        /// <summary>
        /// Full folder paths built by SetAllFolders, where FindNewFile looks for name clashes; null
        /// until SetAllFolders runs.
        /// </summary>
        protected string[] allFolders;
        protected bool dirty;
        protected string fileName = "";
        protected string folderName = "";
        protected string dataFilePath = "";
        protected string mergeFileName = "";
        protected string newDocName;
        protected string newDocNameBase;
        protected string _PreviousFileName = "";
        protected string[] fileDlgFilter;
        protected string allFileDlgFilter;
        protected string registryPath;
        protected string defaultFolder = "";
        /// <summary>
        /// Counter behind generated names; after NextNewDocName it holds one more than the number
        /// used in newDocName.
        /// </summary>
        protected int NextNewFileNumber = 1;
        public string CurrentFileExtension = "mcd";
        protected bool updateTitle;
        /// <summary>
        /// 1 = current data folder, 2 = remembered per-dialog folder, 3 = a single shared folder
        /// kept in the Open slot; see SetFilePath and GetFilePath.
        /// </summary>
        protected int initialDirectoryFlag = 2;
        public bool Demo;
        public bool Student;
        /// <summary>
        /// True until a save attempt runs, so IsNewFile reports a new job even when fileName is
        /// already set.
        /// </summary>
        protected bool _NewJobFile = true;
        protected const string registryKeyDir = "FilePath";
        protected const string registryKeyExt = "FileExtension";

        protected bool _ReadOnly = false;
        protected bool _ReadOnlyFileSystem = false;
        public bool UsePreviewFileOpen = true;
        public bool OpenFileDialogVisible = false;
        /// <summary>
        /// Per-dialog folders and filter indexes, indexed by (int)SaveType; the filter indexes are
        /// stored as strings and parsed in GetFilterIndex.
        /// </summary>
        protected string[] fileDlgInitDir;
        protected string[] fileDlgInitExt;
        protected MemoryStream PreviewMemory = null;
        public string[] FileExportExtensions;
        public string[] FileReadOnlyExtensions;
        public bool CurrentOpenIsConsoleMenuOnly = false;

        public string LastOpenJobNameSaved;
        public string NextJobToOpen;
        public int OpenJobs = 1;
        public int OpenJobTestCount = 0;

        public bool PlotShown = false;

        protected bool _WindowsOnlyNotDGS = false;

        /// <summary>
        /// Copies the configuration from data and builds registryPath with exactly one separator
        /// before "Files", e.g. "Soft\\App" and "Soft\\App\\" both become "Soft\\App\\Files".
        /// </summary>
        public DocManagerBase(DocManagerData data, bool winonlyNotDGS) 
        {
            _WindowsOnlyNotDGS = winonlyNotDGS;

            updateTitle = data.UpdateTitle;
            newDocNameBase = data.NewDocName;

            fileDlgFilter = data.GetDialogFilters();
            allFileDlgFilter = data.AllFileDialogFilter;
            FileExportExtensions = data.GetFileExportExtensions();
            FileReadOnlyExtensions = data.GetReadOnlyExtensions();
            registryPath = data.RegistryPath;
            if (registryPath.EndsWith("\\") == false)
            {
                registryPath += "\\";
            }
            registryPath += "Files";
            // Nine slots each, one per SaveType value used as an index below.
            fileDlgInitDir = new string[9];
            fileDlgInitExt = new string[9];

            CurrentFileExtension = data.NewDocExtension;

        }

        /// <summary>
        /// Opens an existing file for reading, with the retries of GetFileStream.
        /// </summary>
        public static FileStream GetReadOnlyFileStream(string currentFilePath)
        {
            return GetFileStream(currentFilePath, FileMode.Open, FileAccess.Read);
        }
        /// <summary>
        /// Creates or truncates a file for writing (FileMode.Create), with the retries of
        /// GetFileStream.
        /// </summary>
        public static FileStream GetCreateWriteFileStream(string currentFilePath)
        {
            return GetFileStream(currentFilePath, FileMode.Create, FileAccess.Write);
        }
        /// <summary>
        /// When Testing Desktop after using Help-Issues-Open Job, can result in lock on
        /// running jobs. Instanciating a new job into another worker thread and then getting this 
        /// lock cleared. This routine retries the open several times before failing.
        /// </summary>
        /// <param name="currentFilePath"></param>
        /// <param name="fMode"></param>
        /// <param name="fAccess"></param>
        /// <returns></returns>
        public static FileStream GetFileStream(string currentFilePath, FileMode fMode, FileAccess fAccess)
        {
            FileStream s = null;

            // Up to ten attempts; each failure calls Platform.DoEvents(150) before the next try,
            // and the tenth failure is rethrown as an IOException that carries the original
            // message and the path.
            for (int max = 0; max < 10; max++)
            {
                try
                {
                    s = new FileStream(currentFilePath, fMode, fAccess);
                }
                catch (Exception ex)
                {
                    Platform.DoEvents(150);
                    if (max == 9)
                    {
                        throw new IOException(ex.Message + " GetFileStream: Failed: " + currentFilePath);
                    }
                    continue;
                }
                break;
            }
            return s;
        }

        /// <summary>
        /// Append stream to a streamwriter
        /// </summary>
        /// <param name="currentFilePath"></param>
        /// <returns></returns>
        public static StreamWriter GetAppendStreamWriter(string currentFilePath)
        {
            StreamWriter sf = null;

            for (int max = 0; max < 10; max++)
            {
                try
                {
                    // A directory path is turned into that directory's "log.txt"; once the name is
                    // extended the path no longer names a directory, so a retry does not extend it
                    // again.
                    if (Directory.Exists(currentFilePath))
                    {
                        currentFilePath += Path.DirectorySeparatorChar.ToString() + "log.txt";
                    }
                    sf = new StreamWriter(currentFilePath, true);
                }
                catch (Exception ex)
                {
                    Platform.DoEvents(150);
                    if (max == 9)
                    {
                        // Unlike GetFileStream, this throws a plain Exception, so callers that
                        // catch only IOException will not see it.
                        throw new Exception(ex.Message + " GetAppendStreamWriter: Open Failed: " + currentFilePath);
                    }
                    continue;
                }
                break;
            }
            return sf;
        }

        public event BackupEventHandler BackupEvent;
        public event SaveEventHandler SaveEvent;
        public event LoadEventHandler LoadEvent;
        public event OpenFileEventHandler OpenEvent;
        public event EventHandler ClearEvent;
        public event EventHandler DocChangedEvent;

        /// <summary>
        /// Setting true only marks the document; the caption is refreshed only when the flag goes
        /// from true to false, through SetCaption.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return dirty;
            }
            set
            {
                // After this step dirty equals value, so the check below fails for true and the
                // caption is left alone.
                if (value)
                {
                    dirty = value;
                }
                if (dirty != value)
                {
                    dirty = value;
                    SetCaption();
                }
            } // set
        } // Dirty

        public bool ReadOnly {
            get { return _ReadOnly; }
            set { _ReadOnly = value; }
        } // ReadOnly

        public bool ReadOnlyFileSystem
        {
            get { return _ReadOnlyFileSystem; }
            set { _ReadOnlyFileSystem = value; }
        }

        public string MergeFileName { 
            get { return mergeFileName; }
            set { mergeFileName = value; }
        }

        /// <summary>
        /// Name for display: the saved file name, else the generated new name, else "untitled".
        /// </summary>
        public string FileNameNotNull
        {
            get {
                if (string.IsNullOrEmpty(fileName))
                {
                    if (string.IsNullOrEmpty(newDocName))
                    {
                        return "untitled";
                    }
                    return newDocName;
                }
                return fileName;
            }
        } // FileNameNotNull

        /// <summary>
        /// True while _NewJobFile is set or no file name has been assigned yet.
        /// </summary>
        public bool IsNewFile
        {
            get { 
                if (_NewJobFile)
                {
                    return true;
                }
                if (string.IsNullOrEmpty(fileName))
                {
                    return true;
                }
                return false;
            }
        } // IsNewFile

        public string FileName
        {
            get { return fileName; }
        } // FileName

        /// <summary>
        /// Falls back to the merge file name while the document has no file name of its own.
        /// </summary>
        public string FileOrMergeFileName
        {
            get
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return mergeFileName;
                }
                return fileName; 
            }
        }

        public string PreviousFileName
        {
            get { return _PreviousFileName; }
        } // _PreviousFileName

        /// <summary>
        /// Switches between the "dxf" and "mcd" endings by text replacement in both fileName and
        /// newDocName, e.g. "Job01.mcd" becomes "Job01.dxf"; every occurrence of ".mcd" in the
        /// string is replaced, not only the last.
        /// </summary>
        public void SetFileExtension(bool dxf)
        {
            string newExt = dxf ? "dxf" : "mcd";
            if (newExt != CurrentFileExtension)
            {
                fileName = fileName.Replace("."+CurrentFileExtension,"."+newExt);
                newDocName = newDocName.Replace("."+CurrentFileExtension,"."+newExt);
            }
            CurrentFileExtension = newExt;
        }

        /// <summary>
        /// Only allow the Numbers of openjobs, not the number that are testing properties.
        /// Testing will be done after 200 calls.
        /// </summary>
        public void SetOpenJobFileNameAndCount()
        {
            // Runs when more than one job is open, or on a single job once the counter passes 200;
            // the counter is reset to 0 and then incremented, so the next single-job check comes
            // about 201 calls later.
            if (OpenJobs > 1 || OpenJobTestCount > 200)
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Names are compared in lower case, so the startup list is touched only when
                    // the file name changes.
                    if (LastOpenJobNameSaved != FileName.ToLower())
                    {
                        LastOpenJobNameSaved = FileName.ToLower();
                        CurrentSettingsStartup css = new CurrentSettingsStartup();
                        // Refreshes OpenJobs from the stored count before updating the list, which
                        // decides whether the next call takes this path again.
                        OpenJobs = css.GetJobCount();
                        // StartControl_Add and Final run only when StartControl_Remove returns
                        // false.
                        if (css.StartControl_Remove(LastOpenJobNameSaved) == false)
                        {
                            css.StartControl_Add(LastOpenJobNameSaved);
                            css.Final();
                        }
                    }
                }
                OpenJobTestCount = 0;
            }
            OpenJobTestCount++;
        }

        /// <summary>
        /// Clears the dirty flag first, then takes the given name or asks the dialog hook for one;
        /// returns false only when the dialog is cancelled.
        /// </summary>
        public bool SetDocumentName(string file)
        {
            Dirty = false;
            if (string.IsNullOrEmpty(file))
            {
                bool readOnly = false;
                // The base OpenFileDialogManager returns true without changing file, so without an
                // override an empty name is stored as is.
                if (!OpenFileDialogManager(ref file, ref readOnly, SaveType.Open))
                {
                    return false;
                }
            }
            SetFileName(file);
            return true;
        }

        /// <summary>
        /// Picks the next unused generated name; startNum above zero restarts the counter, and
        /// without force an existing name that clashes with no file is kept.
        /// </summary>
        public int NextNewDocName(bool force, int startNum)
        {
            if (startNum > 0)
            {
                NextNewFileNumber = startNum;
            }
            if (force == false && string.IsNullOrEmpty(newDocName) == false && FindNewFile(newDocName) == false)
            {
                return NextNewFileNumber;
            }
            // Steps back one so the first candidate uses the current number: with base "Job",
            // counter 5 and extension "mcd" the first try is "Job04.mcd", and the method returns 5
            // if that file is free, or keeps counting up while names clash.
            NextNewFileNumber--;
            do 
            {
                // The "00" format pads to two digits only, so 100 gives "Job100.mcd".
                newDocName = newDocNameBase + NextNewFileNumber.ToString("00")+"."+CurrentFileExtension;
                NextNewFileNumber++;
            } while (FindNewFile(newDocName));
            return NextNewFileNumber;
        }
 
        /// <summary>
        /// Reports whether a file of that name already exists; with no folderName only the current
        /// data folder is checked, otherwise every entry of allFolders, and a null allFolders means
        /// no clash.
        /// </summary>
        protected bool FindNewFile(string fileName)
        {
            if (string.IsNullOrEmpty(folderName))
            {
                return File.Exists(GetCurrentDataFolder(fileName));
            }
            if (allFolders != null)
            {
                foreach (string folder in allFolders)
                {
                    bool existsOne = File.Exists(folder + Path.DirectorySeparatorChar + fileName);
                    bool existsTwo = false;
                    // if it is not a valid path like g:
                    if (folder.Contains(":") == false)
                    {
                        existsTwo = File.Exists(dataFilePath + Path.DirectorySeparatorChar + folder + Path.DirectorySeparatorChar + fileName);
                    }
                    if (existsOne || existsTwo)
                    {
                        return true;
                    }
                }
            }
            return false; // if none open
        }
        /// <summary>
        /// This sets the to "Output" (in our case, saving our output files.
        /// </summary>
        /// <param name="data"></param>
        public void SetDefaultFolder(string data)
        {
            defaultFolder = data;
        }

        /// <summary>
        /// Builds allFolders from data; rooted paths are kept, relative ones are joined onto
        /// defaultFolder, so SetDefaultFolder must be called first, and null or empty entries are
        /// dropped.
        /// </summary>
        public void SetAllFolders(string[] data)
        {
            List<string> finalFolders = new List<string>();
            foreach (string str in data)
            {
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }
                if (Path.IsPathRooted(str))
                {
                    finalFolders.Add(str);
                }
                else
                {
                    finalFolders.Add(defaultFolder + Path.DirectorySeparatorChar + str);
                }
            }

            // clear the folder string list and add the Generic specific one that all callers will rely on.
            // This is the simple version.
            if (finalFolders.Count > 0)
            {
                allFolders = new string[finalFolders.Count];
                int i = 0;
                foreach (string strfi in finalFolders)
                {
                    allFolders[i] = strfi;
                    i++;
                }
            }
            else
            {
                // With no usable entries, the single entry is folderName, which FindNewFile then
                // checks.
                allFolders = new string[1]; // not out of range just need a length
                allFolders[0] = folderName;
            }
        }
        
        /// <summary>
        /// Case-insensitive comparison with the current data folder; an empty current folder never
        /// matches.
        /// </summary>
        protected bool IsCurrentDataFolder(string folder)
        {
            string tmp = GetCurrentDataFolder();
            if (IsEmpty(tmp))
            {
                return false;
            }
            return String.Compare(tmp, folder,StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Uses folderName if set, else dataFilePath, and falls back to defaultFolder when that
        /// directory does not exist on disk.
        /// </summary>
        protected string GetCurrentDataFolder()
        {
            string folder = "";
            if (String.IsNullOrEmpty(folderName))
            {
                folder = dataFilePath;
            }
            else
            {
                folder = folderName;
            }
            if (Directory.Exists(folder))
            {
                return folder;
            }
            return defaultFolder;
        }

        protected string GetCurrentDataFolder(string fileName)
        {
            return GetCurrentDataFolder() + Path.DirectorySeparatorChar + fileName;
        }

        /// <summary>
        /// Data folder only, with flag 3 (single shared folder).
        /// </summary>
        public void SetDataFilePath(string pathdata)
        {
            SetDataFilePath(pathdata, 3, "", 0, null);
        }
        public void SetDataFilePath(string data, int savedirflag)
        {
            SetDataFilePath(data, savedirflag, "", 0, null);
        }

        /// <summary>
        /// Sets the data folder and the folder mode, and generates a new document name when none
        /// exists or a new prefix is given; returns the next counter value, or 0 when no name was
        /// generated.
        /// </summary>
        public int SetDataFilePath(string data, int savedirflag, string folder, int startNum, string newFilePrefix)
        {
            int nextNew = 0;
            if (!string.IsNullOrEmpty(newFilePrefix))
            {
                newDocNameBase = newFilePrefix;
            }
            // valid fd_flags:
            // 1 = current folder
            // 2 = remembered folder
            // 3 = data folder (default)
            initialDirectoryFlag = savedirflag;
            // Stored in upper case, so later comparisons and joined paths use the upper-case form.
            dataFilePath = data.ToUpper();
            // In this mode the document keeps its current file name and only folderName is
            // cleared; otherwise folderName is replaced and the file name is cleared.
            if (_WindowsOnlyNotDGS) {
                folderName = "";
            }
            else
            {
                folderName = folder;
                fileName = "";

            }
            
            if (string.IsNullOrEmpty(newDocName) || !string.IsNullOrEmpty(newFilePrefix))
            {
                nextNew = NextNewDocName(true, startNum);
            }
            SetCaption();
            return nextNew;
        }

        /// <summary>
        /// Stores a filter index string for a dialog kind; an unknown func stores nothing.
        /// </summary>
        public void SetFilterIndex(string func, string data)
        {
            switch (func)
            {
                case "Open":
                    fileDlgInitExt[(int)SaveType.Open] = data;
                    break;
                case "Save":
                    fileDlgInitExt[(int)SaveType.Save] = data;
                    break;
                case "SaveAs":
                    fileDlgInitExt[(int)SaveType.SaveAs] = data;
                    break;
                case "Export":
                    fileDlgInitExt[(int)SaveType.Export] = data;
                    break;
                case "Merge":
                    fileDlgInitExt[(int)SaveType.Merge] = data;
                    break;
                case "Image":
                    fileDlgInitExt[(int)SaveType.Image] = data;
                    break;
                case "Text":
                    fileDlgInitExt[(int)SaveType.Text] = data;
                    break;
                case "Config":
                    fileDlgInitExt[(int)SaveType.Config] = data;
                    break;
            }
        }
        /// <summary>
        /// ExtType is a 1-based number as text: "2" returns FileExportExtensions[1], and text that
        /// does not parse becomes 0, then -1, and gives "".
        /// </summary>
        public string GetExtensionString(string ExtType)
        {
            int i = -1;
            int.TryParse(ExtType, out i);
            i--;
            if (i > -1 && i < FileExportExtensions.Length)
            {
                return FileExportExtensions[i];
            }
            return "";
        }
        /// <summary>
        /// Parses the stored filter index; a null slot gives 0 and text that does not parse is
        /// caught and also gives 0.
        /// </summary>
        public int GetFilterIndex(SaveType type)
        {
            int iret = 0;
            try
            {

                iret = Convert.ToInt32(fileDlgInitExt[(int)type]);
            }
            catch
            {
                iret = 0;
            }
            return iret;
        }

        /// <summary>
        /// In mode 3 every dialog kind writes the Open slot, so all dialogs share one remembered
        /// folder.
        /// </summary>
        public void SetFilePath(string func, string data)
        {
            if (initialDirectoryFlag == 3)
            {
                func = "Open";
            }
            switch (func)
            {
                case "Open":
                    fileDlgInitDir[(int)SaveType.Open] = data;
                    break;
                case "Save":
                    fileDlgInitDir[(int)SaveType.Save] = data;
                    break;
                case "SaveAs":
                    fileDlgInitDir[(int)SaveType.SaveAs] = data;
                    break;
                case "Export":
                    fileDlgInitDir[(int)SaveType.Export] = data;
                    break;
                case "Merge":
                    fileDlgInitDir[(int)SaveType.Merge] = data;
                    break;
                case "Image":
                    fileDlgInitDir[(int)SaveType.Image] = data;
                    break;
                case "Text":
                    fileDlgInitDir[(int)SaveType.Text] = data;
                    break;
                case "Config":
                    fileDlgInitDir[(int)SaveType.Config] = data;
                    break;
            }
        }

        /// <summary>
        /// Returns the dialog's filter joined to the all-files filter with '|'; an unknown func
        /// yields just "|" plus the all-files filter.
        /// </summary>
        public string GetFileDialogFilter(string func)
        {
            string fieldFilter = "";
            switch (func)
            {
                case "Open":
                    fieldFilter = fileDlgFilter[(int)SaveType.Open];
                    break;
                case "Save":
                    fieldFilter = fileDlgFilter[(int)SaveType.Save];
                    break;
                case "SaveAs":
                    fieldFilter = fileDlgFilter[(int)SaveType.SaveAs];
                    break;
                case "Export":
                    fieldFilter = fileDlgFilter[(int)SaveType.Export];
                    break;
                case "Merge":
                    fieldFilter = fileDlgFilter[(int)SaveType.Merge];
                    break;
                case "Image":
                    fieldFilter = fileDlgFilter[(int)SaveType.Image];
                    break;
                case "Text":
                    fieldFilter = fileDlgFilter[(int)SaveType.Text];
                    break;
                case "Config":
                    fieldFilter = fileDlgFilter[(int)SaveType.Config];
                    break;
            }

            fieldFilter = fieldFilter + "|" + allFileDlgFilter;
            // For Open and Merge with the preview dialog, a trailing '|' is added and every '|'
            // becomes a NUL character, so each part of the filter ends with a NUL.
            if (UsePreviewFileOpen)
            {
                switch (func)
                {
                    case "Open":
                        fieldFilter = fieldFilter + "|";
                        fieldFilter = fieldFilter.Replace('|', '\0');
                        break;
                    case "Merge":
                        fieldFilter = fieldFilter + "|";
                        fieldFilter = fieldFilter.Replace('|', '\0');
                        break;
                }
            }
            return fieldFilter;
        }

        /// <summary>
        /// Mode 1 always returns the current data folder, mode 3 always the Open slot, and other
        /// modes the slot for func; an unknown func returns "".
        /// </summary>
        public string GetFilePath(string func)
        {
            string fieldDir = "";
            if (initialDirectoryFlag == 1)
            {
                fieldDir = GetCurrentDataFolder();
            }
            else
            {
                if (initialDirectoryFlag == 3)
                {
                    func = "Open";
                }
                switch (func)
                {
                    case "Open":
                        fieldDir = fileDlgInitDir[(int)SaveType.Open];
                        break;
                    case "Save":
                        fieldDir = fileDlgInitDir[(int)SaveType.Save];
                        break;
                    case "SaveAs":
                        fieldDir = fileDlgInitDir[(int)SaveType.SaveAs];
                        break;
                    case "Export":
                        fieldDir = fileDlgInitDir[(int)SaveType.Export];
                        break;
                    case "Merge":
                        fieldDir = fileDlgInitDir[(int)SaveType.Merge];
                        break;
                    case "Image":
                        fieldDir = fileDlgInitDir[(int)SaveType.Image];
                        break;
                    case "Text":
                        fieldDir = fileDlgInitDir[(int)SaveType.Text];
                        break;
                    case "Config":
                        fieldDir = fileDlgInitDir[(int)SaveType.Config];
                        break;
                }
            }
            return fieldDir;
        }
        /// <summary>
        /// Shortens long paths for display: a folder under 10 characters returns the full name,
        /// otherwise the first nine folder characters, "..\\" and the file name, e.g.
        /// "C:\\Projects\\Site\\a.mcd" becomes "C:\\Projec..\\a.mcd".
        /// </summary>
        public string GetShortFileName()
        {
            string folder = IsEmpty(fileName) ? null : Path.GetDirectoryName(fileName);
            string simple = Path.GetFileName(fileName);
            if (folder == null || folder.Length < 10)
            {
                return fileName;
            }
            return folder.Substring(0, 9) + "..\\" + simple;
        }

        /// <summary>
        /// True only when currentFile is, ignoring case, the generated new name inside the current
        /// data folder and that file does not exist yet.
        /// </summary>
        public bool IsEmptyNewFile(string currentFile)
        {
            if (string.IsNullOrEmpty(currentFile) == false)
            {

                string checkName = GetCurrentDataFolder(newDocName);
                if (string.Compare(currentFile, checkName, StringComparison.OrdinalIgnoreCase) == 0)
                {

                    if (File.Exists(checkName) == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A new name is forced only while there is no file name and the current open is not
        /// console-menu-only.
        /// </summary>
        public string GetValidFullFileName()
        {
            return GetValidFullFileName((string.IsNullOrEmpty(fileName) && CurrentOpenIsConsoleMenuOnly == false));
        }

        public string GetValidFullFileName(bool forceNewDocName)
        {
            // if newFileName, then use Default Path and save new.xml
            if (forceNewDocName)
            {
                // Even a non-empty fileName is replaced when that file does not exist, so the
                // result points into the current data folder under newDocName.
                if (File.Exists(fileName) == false)
                {
                    SetFileName(GetCurrentDataFolder(newDocName));
                }
            }
            return fileName;
        }

        /// <summary>
        /// Parse options to extemsion status windows
        /// </summary>
        /// <param name="extensions"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetFileExtension(string extensions, int index)
        {
            index = (index - 1) * 2 + 1;
            string stype = "." + CurrentFileExtension;
            // The split accepts both '|' and NUL separators, so filters from GetFileDialogFilter
            // in either form work.
            string[] ex = extensions.Split(new char[] { '|', '\0' });
            if (ex.Length > index && !string.IsNullOrEmpty(ex[index]))
            {
                string t = ex[index];
                int n = -1;
                if ((n = t.IndexOf('*')) > -1)
                {
                    // Everything after the first '*'; with no pattern or no '*', the result stays
                    // "." plus CurrentFileExtension.
                    stype = t.Substring(n + 1); // after *
                }
            }
            return stype;
        }

        /// <summary>
        /// Default hooks for the dialog; the base class has no dialog, so it reports none visible
        /// and does nothing on BringToFront.
        /// </summary>
        public virtual bool IsDialogueVisible()
        {
            return false;
        }

        public virtual void BringToFront()
        {
        }

        /// <summary>
        /// Close the Document (dataconsole.cs)
        /// </summary>
        /// <returns></returns>
        public bool NewDocument()
        {
            return NewDocument(true, false);
        }

        /// <summary>
        /// Close the Document (dataconsole.cs)
        /// </summary>
        /// <returns></returns>
        public bool NewDocument(bool savechanges, bool blindSave)
        {
            PlotShown = false;
            if (savechanges)
            {
                if (CloseDocument(blindSave) == false)
                {
                    return false;
                }
            }
            // Passing false keeps GetValidFullFileName from generating a name; only a name that
            // exists on disk is cleared, so an unsaved generated name stays.
            if (File.Exists(GetValidFullFileName(false)))
            {
                SetFileName("");
            }

            // signal for clearing the document from memory
            if (ClearEvent != null)
            {
                ClearEvent(this, new EventArgs());
            }

            Dirty = false;
            _NewJobFile = true;
            return true;
        }
        /// <summary>
        /// Testing now, and if we are saving a code file, we prompt and will save this file.
        /// We want to reposet the _NewJobFile flag, so we do not ask again for the filepath.
        /// </summary>
        /// <param name="blindSave"></param>
        /// <returns></returns>
        public bool CloseDocument(bool blindSave)
        {
            if (dirty == false)
                return true;

            if (blindSave == true)
            {
                return SaveDocument(SaveType.Save);
            }
            else
            {
                return SaveDocument();
            }
        }

        /// <summary>
        /// extention
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string CleanFileName(string name)
        {
            StringBuilder work = new StringBuilder();
            // remove extension .mcd
            if (name.Length > 4)
            {
                string part = name.Substring(name.Length - 3, 3).ToUpper();
                string part1 = name.Substring(name.Length - 4, 4).ToUpper();
                if (part == "MCD" || part == "DXF")
                {
                    work.Append(name.Substring(0, name.Length - 4));
                }
                else if (part1 == "MCD$" || part1 == "DXF$")
                {
                    //D:\Program Files\MCD\DF\$.DXFD58A.tmp
                    work.Append(name.Substring(0, name.Length - 5));
                }
            }
            if (work.Length > 0)
            {
                return work.ToString();
            }
            return name;

        }

		/// <summary>
		/// Selection hooks that return null in the base class.
		/// </summary>
		public virtual string SelectImagePath()
		{
            return null;
        }
		public virtual string SelectTextFile(string command)
		{
            return null;
		}
        public virtual string SelectConfigFile(bool input)
        {
            return null;
        }

        /// <summary>
        /// Dialog hook: an override fills newFileName and readOnly and returns false on cancel; the
        /// base accepts without changing them.
        /// </summary>
        public virtual bool OpenFileDialogManager(ref string newFileName, ref bool readOnly, SaveType opentype)
        {
            return true;
        }
        public bool OpenMergeDocument()
        {
            string newFileName = "";
            // Merge starts as read-only; the dialog hook can change this.
            bool readOnly = true;
            if (OpenFileDialogManager(ref newFileName, ref readOnly, SaveType.Merge) == false)
            {
                return false;
            }
            return OpenMergeDocument(newFileName, readOnly);
        }

        /// <summary>
        /// Reads another file into the current document through LoadEvent with SaveType.Merge;
        /// without a handler the result is true, otherwise it is true unless the handler cancels.
        /// </summary>
        public bool OpenMergeDocument(string newFileName, bool readOnly)
        {
            bool cancelResult = true;
            try
            {
                using (Stream stream = GetReadOnlyFileStream(newFileName))
                {
                    IFormatter formatter = new BinaryFormatter();

                    if (LoadEvent != null)
                    {
                        SerializationEventArgs sa = new SerializationEventArgs(formatter, stream, newFileName, SaveType.Merge, readOnly, true);
                        LoadEvent(this, sa);
                        cancelResult = !sa.Cancelled;
                    }
                }
            }
            catch (ArgumentNullException ane)
            {
                return HandleOpenException(ane, newFileName);
            }
            catch (ArgumentOutOfRangeException aore)
            {
                return HandleOpenException(aore, newFileName);
            }
            catch (ArgumentException ae)
            {
                return HandleOpenException(ae, newFileName);
            }
            catch (System.Security.SecurityException se)
            {
                return HandleOpenException(se, newFileName);
            }
            catch (FileNotFoundException fnfe)
            {
                return HandleOpenException(fnfe, newFileName);
            }
            catch (DirectoryNotFoundException dnfe)
            {
                return HandleOpenException(dnfe, newFileName);
            }
            catch (PathTooLongException ptle)
            {
                return HandleOpenException(ptle, newFileName);
            }
            catch (IOException ioe)
            {
                return HandleOpenException(ioe, newFileName);
            }
            return cancelResult;
        }

        /// <summary>
        /// Opens a main file and its ".tri" companion through LoadEvent, then updates the file name
        /// and the read-only state.
        /// </summary>
        public bool OpenDocument(OpenFileRequestArgs openArgs)
        {
            string currentFileName = openArgs.CurrentFileName;
            bool displayContent = openArgs.DisplayFileContent;
            bool isTemplate = openArgs.IsTemplate;
            string triFilePath = "";

            // Every name except one ending in "tri" counts as a main file, including empty names.
            bool exists = IsMainFile(currentFileName);
            bool readOnly = false;

            PlotShown = false;

            // Main File exists or invalid MCD file exists
            if (exists)
            {
                // A main file that is missing or unnamed goes through the open dialog; cancelling
                // ends the open with false.
                if (IsEmpty(currentFileName) || File.Exists(currentFileName) == false)
                {
                    Platform.Execute(Base.Task.OpenFileDialog);
                    if (OpenFileDialogManager(ref currentFileName, ref readOnly, SaveType.Open) == false)
                    {
                        return false;
                    }
                }
            }

            try
            {
                StringBuilder workBuilder = new StringBuilder();
                // Derives the companion path: "C:\\Jobs\\a.mcd" gives "C:\\Jobs\\a.tri", and a
                // ".tri" name is used as is; any other ending leaves it empty.
                if (currentFileName.Length > 4)
                {
                    workBuilder.Length = 0;
                    string tstVal = currentFileName.Substring(currentFileName.Length - 3, 3).ToUpper();
                    if (tstVal == "MCD")
                    {
                        workBuilder.Append(currentFileName.Substring(0, currentFileName.Length - 4));
                        workBuilder.Append(".tri");
                        triFilePath = workBuilder.ToString();
                    }
                    if (tstVal == "TRI")
                    {
                        triFilePath = currentFileName; // get the path always so we can test to see if we save this file along with the mcd save.
                    }
                }

                // If main file exists Open Main {MCD} file for parsing.
                if (exists && File.Exists(currentFileName))
                {
                    using (Stream stream = GetReadOnlyFileStream(currentFileName))
                    {
                        IFormatter formatter = new BinaryFormatter();
                        //each sub-application must capture this event and implement.
                        if (LoadEvent != null)
                        {
                            // An extension from FileReadOnlyExtensions opens the file read-only,
                            // and the handler may change that through sa.ReadOnly, which is read
                            // back below together with sa.Dirty.
                            if (IsReadOnlyFile(currentFileName))
                            {
                                readOnly = true;
                            }
                            SerializationEventArgs sa = new SerializationEventArgs(formatter, stream, currentFileName, SaveType.Open, readOnly, true);
                            sa.IsTemplate = isTemplate;
                            LoadEvent(this, sa);
                            readOnly = sa.ReadOnly;
                            dirty = sa.Dirty;
                            // A failed or cancelled load raises OpenEvent as failed and stops
                            // before the companion file is read.
                            if (sa.Error || sa.Cancelled)
                            {
                                if (OpenEvent != null)
                                {
                                    OpenEvent(this, new OpenFileEventArgs(currentFileName, false, isTemplate == false));
                                }
                                return false;
                            }
                        }
                    }
                }

                // if Dgs and IsTemplate is true, then ignore tri
                if (!(openArgs.IsDgs && openArgs.IsTemplate))
                {
                    if (File.Exists(triFilePath))
                    {
                        using (Stream stream = GetReadOnlyFileStream(triFilePath))
                        {
                            // A null formatter tells the handler this is the companion stream
                            // rather than the main file.
                            IFormatter formatter = null;
                            if (LoadEvent != null)
                            {
                                SerializationEventArgs sa = new SerializationEventArgs(formatter, stream, triFilePath, SaveType.Open, readOnly, true);
                                sa.IsTemplate = isTemplate;
                                LoadEvent(this, sa);
                                // For templates a companion load error does not stop the open; for
                                // other files it returns false, without raising OpenEvent.
                                if (isTemplate)
                                {
                                    // Must get rid of error and allow other files without .tri to load. 1/13/15
                                    sa.Error = false;
                                }
                                else if (sa.Error)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                // Raised only for a main file and only when the caller wants the content shown.
                if (exists && DocChangedEvent != null && displayContent)
                {
                    DocChangedEvent(this, new EventArgs());
                }
            }
            catch (ArgumentNullException ane)
            {
                return HandleOpenException(ane, currentFileName);
            }
            catch (ArgumentOutOfRangeException aore)
            {
                return HandleOpenException(aore, currentFileName);
            }
            catch (ArgumentException ae)
            {
                return HandleOpenException(ae, currentFileName);
            }
            catch (System.Security.SecurityException se)
            {
                return HandleOpenException(se, currentFileName);
            }
            catch (FileNotFoundException fnfe)
            {
                return HandleOpenException(fnfe, currentFileName);
            }
            catch (DirectoryNotFoundException dnfe)
            {
                return HandleOpenException(dnfe, currentFileName);
            }
            catch (PathTooLongException ptle)
            {
                return HandleOpenException(ptle, currentFileName);
            }
            catch (IOException ioe)
            {
                return HandleOpenException(ioe, currentFileName);
            }

            // if not a template, then get filename
            if (exists)
            {
                // A template keeps the current file name, so a later save does not write over the
                // template.
                if (isTemplate == false)
                {
                    SetFileName(currentFileName);
                }
                // The read-only flags are updated only when OpenEvent has a subscriber; a file not
                // opened read-only is read-only when its extension differs from
                // CurrentFileExtension.
                if (OpenEvent != null)
                {
                    OpenEvent(this, new OpenFileEventArgs(currentFileName, true, isTemplate==false));
                    if (readOnly)
                    {
                        ReadOnly = ReadOnlyFileSystem = readOnly;
                    }
                    else
                    {
                        ReadOnly = IsReadOnly(currentFileName);
                        ReadOnlyFileSystem = false;
                    }
                }
            }

            return true;
        }
        public virtual void ofd_SelectionChanged(string path)
        {
        }

        /// <summary>
        /// Saves the document, as SaveAs when it is read only.
        /// </summary>
        /// <returns></returns>
        public virtual bool SaveDocument()
        {
            if (ReadOnly)
            {
                return SaveDocumentWorker(SaveType.SaveAs, "");
            }
            return SaveDocumentWorker(SaveType.Save, "");
        }

        public virtual bool SaveDocument(SaveType type)
        {
            return SaveDocumentWorker(type, "");
        }

        /// <summary>
        /// just save to a different path, does not reset path and filename.
        /// </summary>
        public virtual bool SaveDocumentWorker(SaveType type, string newFileNameAndPath)
        {
            if (string.IsNullOrEmpty(newFileNameAndPath))
            {
                // This also stores the generated name in fileName before any write.
                fileName = GetValidFullFileName();
                newFileNameAndPath = fileName;
            }
            if (string.IsNullOrEmpty(newFileNameAndPath))
            {
                return false;
            }
            bool result = true;
            string savedTriFileName = "";
            StringBuilder workBuilder = new StringBuilder();

            if (type == SaveType.Save || type == SaveType.SaveAs)
            {
                // The companion path is derived as in OpenDocument, e.g. "a.mcd" gives "a.tri"; it
                // is used only for Save and SaveAs.
                if (newFileNameAndPath.Length > 4)
                {
                    workBuilder.Length = 0;
                    string tstVal = newFileNameAndPath.Substring(newFileNameAndPath.Length - 3, 3).ToUpper();
                    if (tstVal == "MCD")
                    {
                        workBuilder.Append(newFileNameAndPath.Substring(0, newFileNameAndPath.Length - 4));
                        workBuilder.Append(".tri");
                        savedTriFileName = workBuilder.ToString();
                    }
                    if (tstVal == "TRI")
                    {
                        savedTriFileName = newFileNameAndPath; // get the path always so we can test to see if we save this file along with the mcd save.
                    }
                }
            }

            // Recorded before the write, so it is set even when the save fails.
            _PreviousFileName = newFileNameAndPath;
            try
            {
                if (type == SaveType.Export)
                {
                    // Export passes no stream, only the path and the stored filter index for this
                    // dialog; the handler writes the file itself, and an error returns false here
                    // without the backup restore or the _NewJobFile reset below.
                    string exttype = fileDlgInitExt[(int)type];
                    IFormatter formatter = null;
                    if (SaveEvent != null)
                    {
                        SerializationEventArgs sa = new SerializationEventArgs(formatter, null, newFileNameAndPath, type, false, exttype, true);
                        SaveEvent(this, sa);
                        if (sa.Error)
                        {
                            return false;
                        }
                    }
                }
                else if (type == SaveType.Save || type == SaveType.SaveAs)
                {
                    // The backup step runs only for Save, before the target is truncated by the
                    // create below.
                    if (type == SaveType.Save && BackupEvent != null)
                    {
                        SerializationEventArgs bka = new SerializationEventArgs(null, null, newFileNameAndPath, type, false, true);
                        BackupEvent(this, bka);
                    }

                    // Cleared before writing; on success they are set again below from the new
                    // file's extension.
                    ReadOnly = ReadOnlyFileSystem = false;
                    using (Stream stream = GetCreateWriteFileStream(newFileNameAndPath))
                    {
                        IFormatter formatter = new BinaryFormatter();
                        if (SaveEvent != null)
                        {
                            SerializationEventArgs sa = new SerializationEventArgs(formatter, stream, newFileNameAndPath, type, false, true);
                            SaveEvent(this, sa);
                            if (sa.Error)
                            {
                                result = false;
                            }
                        }
                    }
                    // The companion file is written only after a successful main write, through
                    // the same SaveEvent with a null formatter.
                    if (result && string.IsNullOrEmpty(savedTriFileName) == false)
                    {
                        using (Stream stream = GetCreateWriteFileStream(savedTriFileName))
                        {
                            IFormatter formatter = null;
                            if (SaveEvent != null)
                            {
                                SerializationEventArgs sa = new SerializationEventArgs(formatter, stream, savedTriFileName, type, false, true);
                                SaveEvent(this, sa);
                                if (sa.Error)
                                {
                                    return false;
                                }
                            }
                        }
                        if (File.Exists(savedTriFileName))
                        {
                            // if there is no module action available, delete the tri file.
                            FileInfo fi = new FileInfo(savedTriFileName);
                            // A companion shorter than 10 bytes is deleted rather than left beside
                            // the main file.
                            if (fi.Length < 10)
                            {
                                File.Delete(savedTriFileName);
                            }
                        }
                    }
                }

            }
            catch (ArgumentNullException ane)
            {
                result = HandleSaveException(ane, newFileNameAndPath);
            }
            catch (ArgumentOutOfRangeException aore)
            {
                result = HandleSaveException(aore, newFileNameAndPath);
            }
            catch (ArgumentException ae)
            {
                result = HandleSaveException(ae, newFileNameAndPath);
            }
            catch (System.Security.SecurityException se)
            {
                result = HandleSaveException(se, newFileNameAndPath);
            }
            catch (FileNotFoundException fnfe)
            {
                result = HandleSaveException(fnfe, newFileNameAndPath);
            }
            catch (DirectoryNotFoundException dnfe)
            {
                result = HandleSaveException(dnfe, newFileNameAndPath);
            }
            catch (PathTooLongException ptle)
            {
                result = HandleSaveException(ptle, newFileNameAndPath);
            }
            catch (IOException ioe)
            {
                result = HandleSaveException(ioe, newFileNameAndPath);
            }
            catch (Exception ex)
            {
                result = HandleSaveException(ex, newFileNameAndPath);
            }

            if (result == false)
            {
                // On failure a Save raises BackupEvent again with Error set, which its comment
                // describes as restoring the original.
                if (type == SaveType.Save && BackupEvent != null)
                {
                    SerializationEventArgs bkargs = new SerializationEventArgs(null, null, newFileNameAndPath, type, false, true);
                    bkargs.Error = true; // causes copyback of original
                    BackupEvent(this, bkargs);
                }
            }
            else if (type == SaveType.Save || type == SaveType.SaveAs)
            {
                string exttype = fileDlgInitExt[(int)type];
                // After a successful Save or SaveAs the document is clean and the saved path
                // becomes the document's file name, replacing the old path.
                Dirty = false;
                if (ReadOnly && IsReadOnly(newFileNameAndPath) == false)
                {
                    ReadOnly = false;
                }
                SetFileName(newFileNameAndPath);
            }
            // Reached after every save that does not return early, whether it succeeded or failed.
            _NewJobFile = false;
            return result;
        }

        /// <summary>
        /// Upper-cases the name and looks for each entry as a substring anywhere in it, so entries
        /// must be upper case to match; the scan stops at the first empty entry.
        /// </summary>
        public bool IsReadOnlyFile(string name)
        {
            bool retval = false;
            if (!IsEmpty(name))
            {
                name = name.ToUpper();
            }
            for (int i = 0; i < FileReadOnlyExtensions.Length; i++)
            {
                if (string.IsNullOrEmpty(FileReadOnlyExtensions[i]))
                {
                    break;
                }
                if (name.Contains(FileReadOnlyExtensions[i]))
                {
                    retval = true;
                }
            }
            return retval;
        }
        /// <summary>
        /// Returns false only for names longer than four characters ending in "tri" (any case);
        /// empty, short and all other names return true.
        /// </summary>
        public bool IsMainFile(string newFileName)
        {
            // check for file extension
            StringBuilder workBuilder = new StringBuilder();
            bool exists = true;
            if (IsEmpty(newFileName) == false && newFileName.Length > 4)
            {
                workBuilder.Length = 0;
                string tstVal = newFileName.Substring(newFileName.Length - 3, 3).ToUpper();
                if (tstVal == "MCD")
                {
                    exists = true;
                }
                else if (tstVal == "DXF")
                {
                    exists = true;
                }
                else if (tstVal == "TRI")
                {
                    exists = false;
                }
            }
            return exists;
        }

        /// <summary>
        /// Called to register a file type.
        /// Base mehtod just returns true.
        /// </summary>
        public virtual bool RegisterFileType(string fileExtension, string progId, string typeDisplayName)
        {
            return true;
        }

        /// <summary>
        /// Can be called from any file io for safetey of open
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool ValidExtension(string fileName)
        {
            if (!String.IsNullOrEmpty(fileName))
            {
                string fnt = fileName.Trim();
                if (!String.IsNullOrEmpty(fnt))
                {
                    fnt = System.IO.Path.GetExtension(fnt.ToLower());
                    if (!string.IsNullOrEmpty(fnt))
                    {
                        if (fnt.Contains("."))
                        {
                            fnt = "*" + fnt;
                        }
                        else
                        {
                            fnt = "*." + fnt;
                        }
                        for (int i = 0; i < 9; i++) 
                        {
                            string vals = PDN_Resources.GetString("Filter.SaveType." + string.Format("{0:00}",i+1));
                            if (!string.IsNullOrEmpty(vals) && vals.ToLower().IndexOf(fnt) > -1)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// NOT USED
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private bool HandleRegistryException(System.Exception ex)
        {
            Trace.WriteLine("Registry operation failed: " + ex.Message);
            return false;
        }

        public virtual void Initial()
        {
        }

        /// <summary>
        /// Every change of the current file name goes through here so the caption is refreshed.
        /// </summary>
        public void SetFileName(string fileName)
        {
            this.fileName = fileName;
            SetCaption();
        }

        public void SetNewJobFile(bool data)
        {
            _NewJobFile = data;
        }

        /// <summary>
        /// Returns the caption text: the generated name when there is no file, the bare file name
        /// when the file lies in the current data folder, otherwise the full path.
        /// </summary>
        public virtual string SetCaption()
        {
            if (IsEmpty(fileName))
            {
                return newDocName;
            }
            string dirName = Path.GetDirectoryName(fileName);
            if (!IsEmpty(dirName) && IsCurrentDataFolder(dirName))
            {
                return Path.GetFileName(fileName);
            }
            return fileName;
        }


        /// <summary>
        /// Shows the failure, raises OpenEvent with a failed result and returns false so callers
        /// can return its value directly.
        /// </summary>
        private bool HandleOpenException(System.Exception ex, string fileName)
        {
            MessageBox.Show("Open File operation failed. File name: " + fileName + "\n" + "Reason: " + ex.Message);
            if (OpenEvent != null)
            {
                OpenEvent(this, new OpenFileEventArgs(fileName, false));
            }
            return false;
        }

        /// <summary>
        /// Shows the failure and returns false; unlike open failures, no event is raised here.
        /// </summary>
        private bool HandleSaveException(System.Exception ex, string fileName)
        {
            MessageBox.Show("Save File operation failed. File name: " + fileName + "\n" + "Reason: " + ex.Message);

            return false;
        }

        /// <summary>
        /// A file is treated as read-only unless its extension equals CurrentFileExtension ignoring
        /// case, e.g. "a.MCD" with "mcd" is writable and "a.dxf" is read-only.
        /// </summary>
        public bool IsReadOnly(string fileName)
        {
            string exupper = fileName;
            if (string.Compare(GetExtensionUpperCase(fileName), CurrentFileExtension, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the upper-cased text after the last '.', e.g. "Job01.mcd" gives "MCD"; names
        /// with no dot or three characters or fewer give CurrentFileExtension in upper case, and a
        /// trailing dot gives "".
        /// </summary>
        public string GetExtensionUpperCase(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && fileName.Length > 3)
            {
                int jj = -1;
                int k = 0;
                foreach (char c in fileName)
                {
                    if (c == '.')
                    {
                        jj = k;
                    }
                    k++;
                }
                if (jj > -1 && jj < fileName.Length)
                {
                    return fileName.Substring(jj + 1).ToUpper();
                }
            }
            return CurrentFileExtension.ToUpper();
        }

        public static bool IsEmpty(string s)
        {
            return String.IsNullOrEmpty(s);
        }

    }
}
