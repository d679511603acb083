/*
 * Carries a file name, a formatter and a stream, together with mode and status flags, for a save
 * or load. The constructors route through Initial. The extension queries all derive from the
 * stored file name through CStools, so ChangeExtensionTo alters what each later query returns.
 * ErrorCode and Error share one flag.
 */
namespace CommonSettings.Files
{
    public class SerializationEventArgs : System.EventArgs
    {
        #region Variable Declarations
        private System.Runtime.Serialization.IFormatter formatter;
        private System.IO.Stream stream;
        private string fileName;
        private bool errorFlag;
        public int pos;
        public SaveType CurrentSaveType;
        public bool ReadOnly;
        public bool RecoverFile;
        public bool Dirty;
        public bool IsTemplate;
        public bool Cancelled;
        private int errorCode;
        /// <summary>
        /// Stays "0" unless the seven-argument constructor supplies a value.
        /// </summary>
        public string ExtType = "0";
        public bool IsUndoRedo = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Formatter, stream and file name stay null, and CurrentSaveType keeps the enum's default
        /// value.
        /// </summary>
        public SerializationEventArgs(bool isUndoRedo)
        {
            IsUndoRedo = isUndoRedo;
        }

        public SerializationEventArgs(System.Runtime.Serialization.IFormatter formatter, System.IO.Stream stream, string fileName, bool isUndoRedo)
        {
            // Defaults to Open mode, not read-only.
            Initial(formatter, stream, fileName, SaveType.Open, false, isUndoRedo);
        }

        public SerializationEventArgs(System.Runtime.Serialization.IFormatter formatter, System.IO.Stream stream, string fileName, SaveType typ, bool readO, bool isUndoRedo)
        {
            Initial(formatter, stream, fileName, typ, readO, isUndoRedo);
        }

        public SerializationEventArgs(System.Runtime.Serialization.IFormatter formatter, System.IO.Stream stream, string fileName, SaveType typ, bool readO, string extyp, bool isUndoRedo)
        {
            Initial(formatter, stream, fileName, typ, readO, isUndoRedo);
            ExtType = extyp;
        }
        #endregion

        #region Private Methods
        private void Initial(System.Runtime.Serialization.IFormatter formatterIn, System.IO.Stream streamIn, string fileNameIn, SaveType typeIn, bool readOnlyIn, bool isUndoRedo)
        {
            IsUndoRedo = isUndoRedo;
            formatter = formatterIn;
            stream = streamIn;
            fileName = fileNameIn;
            ReadOnly = readOnlyIn;
            CurrentSaveType = typeIn;
            errorFlag = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only Valronia, XML, AS5 and DXF files go in the recent list; a name with no extension
        /// never does.
        /// </summary>
        public bool AddToMRUlist()
        {
            string extension = GetExtensionLowered();
            if (string.IsNullOrEmpty(extension))
                return false;

            // Valronia, XML and AS5 match directly. Every other type ends in the default branch,
            // which returns true only for DXF.
            FileExtensionType type = CStools.GetExtensionType(extension);
            switch (type)
            {
                case FileExtensionType.Valronia:
                case FileExtensionType.XML:
                case FileExtensionType.AS5:
                    return true;
                default:
                    return type == FileExtensionType.DXF;
            }
        }

        public string ChangeExtensionTo(string extTo)
        {
            // The stored name is replaced, so later extension checks see the new extension.
            fileName = CStools.ChangeExtensionTo(fileName, extTo);
            return fileName;
        }

        public bool IsSymbolLinestyleTTL()
        {
            string extension = GetExtensionLowered();
            if (string.IsNullOrEmpty(extension))
                return false;

            FileExtensionType type = CStools.GetExtensionType(extension);
            return type == FileExtensionType.Symbol || type == FileExtensionType.Linestyle || type == FileExtensionType.Plotsheet;
        }

        public bool IsValidFileType()
        {
            string extension = GetExtensionLowered();
            if (string.IsNullOrEmpty(extension))
                return false;

            // Any non-empty extension other than "zip", compared without regard to case, counts as
            // valid.
            return string.Compare(extension, "zip", System.StringComparison.OrdinalIgnoreCase) != 0;
        }

        public bool IsBackupFileType()
        {
            // The extension goes straight to CStools, even when it is null or empty.
            return CStools.IsExtensionTypeBackup(GetExtensionLowered());
        }

        public bool IsFileOfType(FileExtensionType type)
        {
            string extension = GetExtensionLowered();
            if (string.IsNullOrEmpty(extension))
                return type == FileExtensionType.Unknown;

            // An extension missing from DocConstants.AllFileExtensions is treated as Unknown. A
            // name with no extension or with an unlisted one therefore matches only
            // FileExtensionType.Unknown. GetExtensionType skips this check, so the two methods can
            // disagree.
            bool known = false;
            foreach (string candidate in DocConstants.AllFileExtensions)
            {
                if (string.Compare(extension, candidate, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    known = true;
                    break;
                }
            }

            if (!known)
                return type == FileExtensionType.Unknown;

            return CStools.GetExtensionType(extension) == type;
        }

        public FileExtensionType GetExtensionType()
        {
            string extension = GetExtensionLowered();
            if (!string.IsNullOrEmpty(extension))
                return CStools.GetExtensionType(extension);
            return FileExtensionType.Unknown;
        }

        public string GetExtensionLowered()
        {
            return CStools.GetExtensionLowered(fileName);
        }

        public string GetFilenameWithoutExtensionLowered()
        {
            // The name is lowered, then its directory and extension are removed, then its first
            // letter is capitalised. "C:\Data\MyPlan.XML" gives "myplan" and then "Myplan".
            string name = fileName;
            if (!string.IsNullOrEmpty(name))
                name = name.ToLower();

            name = System.IO.Path.GetFileNameWithoutExtension(name);
            if (!string.IsNullOrEmpty(name))
                return char.ToUpper(name[0]).ToString() + name.Substring(1);

            // When nothing is left, for example a null name or ".xml", the stored name comes back
            // unchanged.
            return fileName;
        }
        #endregion

        #region Properties
        public bool Error
        {
            get { return errorFlag; }
            set { errorFlag = value; }
        }

        public int ErrorCode
        {
            get { return errorCode; }
            set
            {
                // A positive code sets Error. Zero or a negative code stores the value but never
                // clears an error already set.
                if (value > 0)
                    errorFlag = true;
                errorCode = value;
            }
        }

        public System.Runtime.Serialization.IFormatter Formatter
        {
            get { return formatter; }
        }

        public System.IO.Stream SerializationStream
        {
            // The stream can be swapped after construction, but the formatter cannot.
            get { return stream; }
            set { stream = value; }
        }

        public string FileName
        {
            get { return fileName; }
        }
        #endregion
    }
}
