/*
 * Keeps the current folder, file and page selection for one kind of document, and turns relative
 * names into full paths under a base folder. The setters feed one another: SetLastFileName
 * resolves a name through GetFileNameFullPath and passes it to SetLastFilePath. SetLastFilePath
 * records the previous path, captures a pending rename's path in _lastNewFilePath and raises the
 * setup flag. Folder resolution goes through GetFullFolderPath, which consults virtual hooks a
 * subclass supplies (IsFolder, GetFolderNamesOnly) and otherwise falls back to a drive lookup in
 * Devices. A stack of subfolder names lets navigation step into and back out of nested folders
 * below the last folder path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ResourcesBase
{
    public class FileFolderManager
    {
        public const string FOLDER_UP_NAVIGATION_TEXT = "...";
        private string _key;
        private string _baseFolder;
        /// <summary>
        /// Path held before the latest change; written by SetLastFilePath and ClearLastFilePath and
        /// read through FileFullPathLastChanged.
        /// </summary>
        private string _previousFullFilePath;
        private string _lastFilePath;
        private string _lastFolderPath;
        private string _lastFolder;
        /// <summary>
        /// Path captured by SetLastFilePath while a rename is pending; LastNewFileChanged and
        /// LastNewFileExists compare it with the current path.
        /// </summary>
        private string _lastNewFilePath;
        private bool _fileRenamePending;
        private bool _newFileFlag;
        /// <summary>
        /// When set, the next SetLastPage call is skipped once and the flag is cleared.
        /// </summary>
        private bool _holdLastPage;
        private bool _fileToolChosen;
        private int _lastPage;
        /// <summary>
        /// IsUSBFolder looks for this text anywhere in an upper-cased folder string, so usb in any
        /// case and position matches.
        /// </summary>
        private string _USBKey = "USB";
        private string _FolderKey = "FOLDER";
        private string _defaultFolder = "";
        private bool _fileSetupRequired = true;
        /// <summary>
        /// Each entry holds the whole relative chain from the last folder path, such as A and then
        /// A/B, so the top alone locates the current subfolder and popping steps up one level.
        /// </summary>
        private Stack<string> subfolders = new Stack<string>();
        public FileFolderManager()
        {
            _lastNewFilePath = "";
        }
        public override string ToString()
        {
            // Produces, for example, Chosen: Y followed by the last file path, or the default type
            // name when no path is set.
            return "Chosen: " + (IsToolChosen ? "Y " : "N ") + (String.IsNullOrEmpty(_lastFilePath) ? base.ToString() : _lastFilePath);
        }

        /// <summary>
        /// Copies key, folders, paths, flags and page; the previous-path record and the subfolder
        /// stack are not copied, so this instance keeps its own.
        /// </summary>
        public virtual void Copy(FileFolderManager data)
        {
            _key = data._key;
            _defaultFolder = data._defaultFolder;
            _baseFolder = data._baseFolder;
            _lastFilePath = data._lastFilePath;
            _lastFolderPath = data._lastFolderPath;
            
            _lastFolder = data._lastFolder;
            _lastNewFilePath = data._lastNewFilePath;

            _fileRenamePending = data._fileRenamePending     ;
            _newFileFlag = data._newFileFlag             ;
            _fileSetupRequired = data._fileSetupRequired      ;
            _holdLastPage = data._holdLastPage        ;
            _fileToolChosen = data._fileToolChosen        ;
            _lastPage = data._lastPage             ;
        }

        [XmlIgnore]
        public bool FileRenamePending
        {
            get { return _fileRenamePending; }
            set { _fileRenamePending = value; }
        }
        [XmlIgnore]
        public string FileFullPathLastChanged
        {
            get { return _previousFullFilePath; }
        }
        [XmlIgnore]
        public bool SetupRequiredNow
        {
            get { return _fileSetupRequired; }
            set { _fileSetupRequired = value; }
        }

        [XmlIgnore]
        public bool IsToolChosen
        {
            get { return _fileToolChosen; }
            set { _fileToolChosen = value; }
        }

        [XmlIgnore]
        public bool NewFileFlag
        {
            get { return _newFileFlag; }
            set { _newFileFlag = value; }
        }

        [XmlIgnore]
        public bool IsNewDataFile
        {
            // The result depends only on _lastFilePath: true when it is empty or names a file that
            // does not exist on disk, false when that file exists.
            get 
            {
                if(!string.IsNullOrEmpty(_lastFilePath) && !string.IsNullOrEmpty(_lastNewFilePath))
                {
                    return !File.Exists(_lastFilePath );
                }
                else if (!string.IsNullOrEmpty(_lastFilePath))
                {
                    return !File.Exists(_lastFilePath);
                }
                else if (string.IsNullOrEmpty(_lastFilePath) || string.IsNullOrEmpty(_lastNewFilePath))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsUSBFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath)) return false;
            return folderPath.ToUpper().Contains(_USBKey);
        }

        public bool IsNormalFolder(string folderPath)
        {
             if (string.IsNullOrEmpty(folderPath)) return false;
             return folderPath.ToUpper().Contains(_FolderKey);
        }

        public string GetKey() { return _key; }
        public string GetBaseFolder() 
        {
           return _baseFolder;
        }
        public virtual string GetBaseSubfolder()
        {
            return null;
        }

        public string GetLastFolder() { return GetLastFolder(false); }
        public string GetLastFolder(bool defaultIfEmpty)
        {
            // With defaultIfEmpty the default folder is returned without deriving or caching
            // anything.
            if (string.IsNullOrEmpty(_lastFolder) & defaultIfEmpty)
            {
                return _defaultFolder;
            }
            if (string.IsNullOrEmpty(_lastFolder))
            {
                // Derives and caches the folder from the last file: for C:\Parts\a.dxf the
                // directory is C:\Parts, whose last name is Parts.
                string p = Path.GetDirectoryName(GetLastFilePath());
                if (!string.IsNullOrEmpty(p))
                {
                    _lastFolder = Path.GetFileNameWithoutExtension(p);
                }
            }
            return _lastFolder; 
        }
        public virtual string GetLastFilePath() { return _lastFilePath; }
        public string GetFileNameFullPath()
        {
            // A rooted path is returned unchanged, a relative name is joined to the folder
            // resolved for the last folder, and an empty or null path gives an empty string.
            if (Path.IsPathRooted(_lastFilePath))
            {
                return _lastFilePath;
            }
            else if (!string.IsNullOrEmpty(_lastFilePath))
            {
                return string.Format("{0}{1}{2}", GetFullFolderPath(), Path.DirectorySeparatorChar, _lastFilePath);
            }
            return "";
        }

        
        public string GetFileNameOnly()
        { 
            return GetFileNameOnly(false); 
        }

        public string GetFileNameOnly(bool shortFolder)
        {
            string fileName = GetFileNameFullPath();
            if (shortFolder)
            {
                // The folder is the last dot-free segment of the resolved full path, as
                // GetFolderFromPathString picks it.
                string folder = GetFolderFromPathString(fileName);
                if (string.IsNullOrEmpty(folder))
                {
                    return Path.GetFileNameWithoutExtension(fileName);
                }
                folder = folder.ToUpper();
                int pos = 0;
                // Names starting with TOOLS skip those five letters: TOOLSMILL gives MI/stem and
                // PARTS gives PA/stem. A name with no two letters left after the skip, such as
                // TOOLS or AB, is used whole.
                if (folder.StartsWith("TOOLS", StringComparison.OrdinalIgnoreCase))
                {
                        pos = 5;
                }
                string fileNameStem = Path.GetFileNameWithoutExtension(fileName);
                if (folder.Length <= pos + 2)
                {
                    return string.Format("{0}/{1}", folder.ToUpper(), fileNameStem);
                }
                return string.Format("{0}/{1}", folder.Substring(pos, 2).ToUpper(), fileNameStem);
            }
            return Path.GetFileNameWithoutExtension(fileName);
        }

        public int GetLastPage() { return _lastPage; }

        public bool IsSubfolder()
        {
            return subfolders.Count > 0;
        }
        public void ClearSubfolders()
        {
            subfolders.Clear();
        }
        public bool AddSubfolder(string sub)
        {
            string folder = GetLastFolderPathAndSubfolder();
            // Both the current folder and the named child must exist on disk; otherwise nothing is
            // pushed and false is returned.
            if (Directory.Exists(folder) && Directory.Exists(Path.Combine(folder, sub)))
	        {
                string subfolder = sub;
                if (IsSubfolder())
                {
                    // Extends the current top's chain with a forward slash, so the new entry
                    // remains relative to the last folder path.
                    subfolder = subfolders.Peek() + "/" + sub;
                }
                subfolders.Push(subfolder);
                return true;
            }
            return false;
        }
        public void RemoveSubfolder()
        {
            if (subfolders.Count > 0)
            {
                subfolders.Pop();
            }
        }
        /// <summary>
        /// Only acts when the stored path equals oldName ignoring case; newName then goes through
        /// SetLastFileName, so a relative name is resolved against the current folder.
        /// </summary>
        public virtual bool RenameLastFilePath(string oldName, string newName)
        {
            string path = GetLastFilePath();
            if (string.Compare(path, oldName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                SetLastFileName(newName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves the name to its full-path form and stores that, so the previous path and
        /// rename state update through SetLastFilePath.
        /// </summary>
        public virtual void SetLastFileName(string data)
        {
            if (string.IsNullOrEmpty(data)) return;
            string currentPath = _lastFilePath;
            _lastFilePath = data;
            string oldForm = GetFileNameFullPath();
            // The stored path is put back before the call because SetLastFilePath must see the
            // path being replaced to record it as the previous one.
            _lastFilePath = currentPath;
            SetLastFilePath(oldForm);
        }
        public virtual void SetAllFileDetails(string fileName, string folder, string folderPath)
        {
            // An empty file name clears the path directly, bypassing the previous-path, rename and
            // setup bookkeeping in SetLastFilePath.
            if(!string.IsNullOrEmpty(fileName))
            {
                SetLastFilePath(Path.Combine(folderPath, fileName));
            }else{
                _lastFilePath = "";
            } 
            // The folder name is set from folder first; then folderPath replaces the folder path
            // and, if that directory exists, also the folder name.
            SetLastFolderAndFolderPath(folder);
             SetLastFolderPath(folderPath);
        }
        public virtual void ClearLastFilePath()
        {
            // Saved so that FileFullPathLastChanged still reports the file that was cleared.
            if(!string.IsNullOrEmpty(_lastFilePath))
            {
                _previousFullFilePath = _lastFilePath;
            }

            _lastFilePath = "";
            _lastNewFilePath = "";
            _fileRenamePending = false;
            _fileSetupRequired = true;
        }
        public virtual void ClearLastFolderSelection()
        {
            _lastFolder = "";
            _lastFolderPath = "";
        }
        public virtual void SetLastFilePath(string data)
        {
            // The previous path changes only for a non-empty value that differs ignoring case, so
            // setting the same path again keeps the older record.
            if(!string.IsNullOrEmpty(data) && (string.Compare(_lastFilePath, data, StringComparison.OrdinalIgnoreCase) !=0))
            {
                _previousFullFilePath = _lastFilePath;
            }
            _lastFilePath = data;
            // The first path set while a rename is pending is captured as the new-file path; any
            // later call, or one made without a pending rename, clears it.
            if (_fileRenamePending && string.IsNullOrEmpty(_lastNewFilePath))
            {
                _lastNewFilePath = data;
            }
            else
            {
                _lastNewFilePath = "";
            }
            // Raised on every call, even when the path is unchanged.
            _fileSetupRequired = true;
        }

        public string SetLastFolderAndFolderPath(string data)
        {
            // Empty input switches the folder name to the default but leaves the folder path as it
            // was.
            if (string.IsNullOrEmpty(data))
            {
                _lastFolder = _defaultFolder;
            }
            else if (Path.IsPathRooted(data) && data.Contains(":"))
            {
                // A rooted path with a drive colon is reduced to its last folder name, then
                // resolved back to a full path through GetFullFolderPath.
                _lastFolder = GetFolderFromPathString(data);
                _lastFolderPath = GetFullFolderPath();
            }
            else if (IsUSBFolder(data))
            {
                // A USB folder string is stored as both name and path, without resolving.
                _lastFolderPath = _lastFolder = data;
            }
            else
            {
                _lastFolder = GetFolderFromPathString(data);
                _lastFolderPath = GetFullFolderPath();
            }
            // Both values are stored in upper case, and the returned path is resolved again from
            // the upper-cased name.
            if (!string.IsNullOrEmpty(_lastFolder))
            {
                _lastFolder = _lastFolder.ToUpperInvariant();
            }
            if (!string.IsNullOrEmpty(_lastFolderPath))
            {
                _lastFolderPath = _lastFolderPath.ToUpperInvariant();
            }
            return GetFullFolderPath();
        }
        public void SetLastFolderPath(string data)
        {
            _lastFolderPath = data;
            // The folder name is refreshed only when the path exists, so a missing path leaves the
            // old name paired with the new path.
            if (!string.IsNullOrEmpty(_lastFolderPath) && Directory.Exists(_lastFolderPath))
            {
                _lastFolder = GetFolderFromPathString(data);
            }
        }
        public string GetLastFolderPathAndSubfolder()
        {
            string folder =  _lastFolderPath;
            // Without a folder path, the directory of the last file is used and cached into
            // _lastFolderPath.
            if (string.IsNullOrEmpty(_lastFolderPath))
            {
                string lfile = GetLastFilePath();
                
                if(!string.IsNullOrEmpty(lfile))
                {
                   string d =  Path.GetDirectoryName(lfile);
                   if (!string.IsNullOrEmpty(d))
                   {
                        folder =  _lastFolderPath = d;
                   }
                }
            }
            // For a USB folder name, the path resolved by GetFullFolderPath replaces the stored
            // one.
            if (IsUSBFolder(_lastFolder))
            {
                folder = GetFullFolderPath();
            }
            // The top subfolder chain is appended only while it still exists on disk; otherwise
            // the plain folder is returned.
            if (subfolders.Count > 0)
            {
                string sub = subfolders.Peek();
                if (Directory.Exists(Path.Combine(folder, sub)))
                {
                    return Path.Combine(folder, sub);
                }
            }
            return folder;
        }
        public void SetLastPage(int data)
        {
            // A preceding HoldLastPage makes exactly one call a no-op, after which normal updates
            // resume.
            if(_holdLastPage)
            {
                _holdLastPage = false;
                return;
            }
            _lastPage = data;
        }

        public void HoldLastPage()
        {
            _holdLastPage = true;
        }
        public void SetKey(string key) { _key = key; }
        public virtual void SetDefaultFolder()
        {
        }
        public virtual void SetAllFolders(string defaultFolder)
        {
            _defaultFolder = defaultFolder;
            SetLastFolderAndFolderPath(defaultFolder);
        }
        public virtual void SetDefaultFolder(string defaultFolder)
        {
            _defaultFolder = defaultFolder;
        }

        public void SetBaseFolder(string data)
        {
            string sub = GetBaseSubfolder();
            if (string.IsNullOrEmpty(sub))
            {
                _baseFolder = data;
                return;
            }
            // The subclass's subfolder is appended: home C:\Data with subfolder Tools gives
            // C:\Data\Tools on Windows.
            _baseFolder = data + Path.DirectorySeparatorChar + sub;
        }
        public virtual void SetAllDefaults(string homeFolder, bool IsSELDAVEXCutStation, bool IsSELDAVEXLathe)
        {
            // The base folder is set first, so AdjustFolderNames and SetDefaults already see it;
            // both are empty here and left to subclasses.
            SetBaseFolder(homeFolder);
            AdjustFolderNames(IsSELDAVEXCutStation);
            SetDefaults(IsSELDAVEXCutStation, IsSELDAVEXLathe);
        }
        public virtual void AdjustFolderNames(bool IsSELDAVEXCutStation)
        {

        }
        public virtual void SetDefaults(bool IsSELDAVEXCutStation, bool IsSELDAVEXLathe)
        {
        }

        public virtual bool IsFolder(string data)
        {
            return false;
        }

        public virtual bool IsFileNameSet()
        {
            return !string.IsNullOrEmpty(_lastFilePath);
        }
        public virtual bool IsSameFileName(string fileNameAndPath)
        {
            // Compares only the file names without extension, so a.dxf and a.mcd in different
            // folders count as the same.
            return string.Compare(Path.GetFileNameWithoutExtension(GetLastFilePath()), Path.GetFileNameWithoutExtension(fileNameAndPath), StringComparison.OrdinalIgnoreCase) == 0;
        }
        public virtual bool IsSameFileFullPath(string fileNameAndPath)
        {
            return string.Compare(GetLastFilePath(), fileNameAndPath, StringComparison.OrdinalIgnoreCase) == 0;
        }
        public virtual bool IsSameFolder(string fileNameAndPath)
        {
            // Compares the last folder names taken from each path, not the full directories.
            string folder1 = GetFolderFromPathString(GetLastFilePath());
            string folder2 =  GetFolderFromPathString(fileNameAndPath);
            return string.Compare(folder1, folder2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public virtual int GetLastFolderIndex()
         {
            return GetFolderIndex();
        }

        public virtual string[] GetFolders()
        {
            return new string[] { "" };
        }

        public virtual void SetUSBFolder(string path)
        {
        }

        public virtual string[] GetFolderNamesOnly()
        {
            return new string[] { "" };
        }

        public virtual string GetFullFolderPath()
        {
            return GetFullFolderPath(_lastFolder);
        }
        public virtual string GetFullFolderPath(string folderName)
        {
            // Order of resolution: a name the subclass recognizes through IsFolder is placed under
            // the base folder, and an existing directory is returned as is. Anything else is
            // looked up as a drive through Devices, which gives an empty string when nothing
            // matches.
            if (IsFolder(folderName))
            {

                return string.Format("{0}{1}{2}", _baseFolder, Path.DirectorySeparatorChar, folderName);
            }
            else if (Directory.Exists(folderName))
            {
                return folderName;
            }
            string[] names = GetFolderNamesOnly();
            return Devices.GetValidUSBPath(_baseFolder, folderName, names[4]);
        }

        public virtual int GetFolderIndex()
        {
            // Positions are 1-based in GetFolderNamesOnly order and match either the folder name
            // or the folder path ignoring case; with neither set, position 1 is returned.
            if (string.IsNullOrEmpty(_lastFolder) && string.IsNullOrEmpty(_lastFolderPath))
            {
                return 1;
            }
            string[] names = GetFolderNamesOnly();
            int index = 1;
            foreach (string i in names)
            {
                if (string.Compare(i, _lastFolder, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(i, _lastFolderPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return index;
                }
                index++;
            }
            // An unmatched rooted or USB folder maps to the last position: with five names the
            // loop ends at 6 and 5 is returned.
            if (!String.IsNullOrEmpty(Path.GetPathRoot(_lastFolder)) || IsUSBFolder(_lastFolder))
            {
                return index - 1;
            }
            if (string.Compare(_lastFolder, "usb",  StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 6;
            }
            return 1;
        }

        public virtual string GetNewDocPrefix()
        {
            return "0 - New File - ";
        }
        public virtual string GetNewDocSuffix()
        {
            return "sym";
        }
        public virtual void CopyTo(FileFolderManager data)
        {
            data.SetKey(_key);
        }
        public virtual string NextNewDocName()
        {
            string prefix = GetNewDocPrefix();
            string suffix = GetNewDocSuffix();
            // Numbers are padded to two digits from 01, giving names like 0 - New File - 01.sym.
            // The listing is read once and rescanned after each bump, so with 01 and 02 present
            // the result is 03.
            int docNumber = 1;
            string newFile = string.Format("{0}{1:00}.{2}", prefix, docNumber, suffix);
            string[] files = Directory.GetFiles(GetFullFolderPath());
            bool found;
            do
            {
                found = false;
                foreach (string s in files)
                {
                    if (string.Compare(Path.GetFileName(s), newFile, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        docNumber++;
                        newFile = string.Format("{0}{1:00}.{2}", prefix, docNumber, suffix);
                        found = true;
                        break;
                    }
                }
            } while (found);
            return newFile;
        }
        
        public bool LastNewFileChanged()
        {
            // True when a new-file path was captured and the current path has since moved away
            // from it, as after a rename.
            if(!string.IsNullOrEmpty(_lastNewFilePath) && (string.Compare(_lastNewFilePath,_lastFilePath, StringComparison.OrdinalIgnoreCase) != 0))
            {
                return true;
            };
            return false;
        }

        public bool LastNewFileExists()
        {
            // True only while the current path is still the captured one and that file exists on
            // disk.
            if(string.Compare(_lastNewFilePath, _lastFilePath, StringComparison.OrdinalIgnoreCase) == 0 &&  File.Exists(_lastNewFilePath) )
            {
                return true;
            };
            return false;
        }

        public void SetLastNewFilePath()
        {
            _lastNewFilePath = _lastFilePath;
        }

        public void ClearLastNewFile()
        {
            // Unlike ClearLastFilePath, this leaves the current path and the setup flag untouched.
            _lastNewFilePath = null;
            _fileRenamePending = false;
        }

        public bool ShowRenameButton()
        {
            // The rename option is offered while a rename is pending, or while the captured new
            // file is current and on disk.
            return _fileRenamePending || LastNewFileExists();
        }

        public static string GetFolderFromPathString(string data)
        {
            if (string.IsNullOrEmpty(data)) return "";
            string lastFolder = data;
            // Keeps the last segment that is non-empty and has no dot: C:\Parts\a.dxf gives Parts,
            // and C:\a.dxf gives C:. Text with no separator comes back unchanged.
            if (data.IndexOf(Path.DirectorySeparatorChar) > -1)
            {
                string[] pieces = data.Split(new char[] { Path.DirectorySeparatorChar });
                foreach (string s in pieces)
                {
                    if (!string.IsNullOrEmpty(s) && !s.Contains("."))
                    {
                        lastFolder = s;
                    }
                }
            }

            if (string.IsNullOrEmpty(lastFolder))
            {
                return data;
            }
            return lastFolder;
        }
        
    }
}
