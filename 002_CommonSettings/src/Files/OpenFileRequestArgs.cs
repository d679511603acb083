/*
 * Describes a request to open a file. Set and SetOpenAny reset the mode flags and clear the error
 * flag. SetOpenExisting and SetOpenExistingTemplate store a path and report whether it exists on
 * disk. CurrentFileName returns the template path instead of the plain path whenever IsTemplate is
 * set.
 */
namespace CommonSettings.Files
{
    public class OpenFileRequestArgs
    {
        private string _fileName;
        private string _templateFileName;
        private bool _errorFlag;

        public bool IsDgs;
        public bool ReadOnly;
        public bool IsTemplate;
        public SaveType CurrentSaveType;
        public bool NewFile;
        public bool IsUndoRedo = true;
        public bool DisplayFileContent = true;

        public OpenFileRequestArgs(bool isDgs)
        {
            IsDgs = isDgs;
            // _fileName is still null here, so a new request starts in Open mode, not read-only,
            // with undo/redo on and no file name.
            Set(_fileName, SaveType.Open, false, true);
        }

        public bool SetOpenExisting(string existingFile)
        {
            // The reset runs before the name is stored, because it clears _fileName. The name is
            // kept even when the method returns false.
            SetOpenAny();
            _fileName = existingFile;
            return !string.IsNullOrEmpty(_fileName) && System.IO.File.Exists(_fileName);
        }

        public bool SetOpenExistingTemplate(string existingFile)
        {
            _templateFileName = existingFile;
            bool found = !string.IsNullOrEmpty(_templateFileName) && System.IO.File.Exists(_templateFileName);
            // IsTemplate follows the existence check, so a missing template makes CurrentFileName
            // fall back to the plain file name.
            IsTemplate = found;
            return found;
        }

        public void SetOpenAny()
        {
            IsUndoRedo = true;
            ReadOnly = false;
            CurrentSaveType = SaveType.Open;
            DisplayFileContent = true;
            NewFile = false;
            // For a Dgs request, the template flag survives the reset.
            if (!IsDgs)
                IsTemplate = false;
            _fileName = null;
            _errorFlag = false;
        }

        public void Set(string fileNameIn, SaveType typeIn, bool readOnlyIn, bool isUndoRedo)
        {
            IsUndoRedo = isUndoRedo;
            ReadOnly = readOnlyIn;
            CurrentSaveType = typeIn;
            _fileName = fileNameIn;
            _errorFlag = false;
        }

        public bool Error
        {
            get { return _errorFlag; }
            set { _errorFlag = value; }
        }

        public string CurrentFileName
        {
            get
            {
                if (!IsTemplate)
                    return _fileName;
                return _templateFileName;
            }
        }

        public bool IsCurrentFileNameSet
        {
            get { return !string.IsNullOrEmpty(CurrentFileName); }
        }

        public bool IsCurrentFileNameFound
        {
            get { return IsCurrentFileNameSet && System.IO.File.Exists(CurrentFileName); }
        }
    }
}
