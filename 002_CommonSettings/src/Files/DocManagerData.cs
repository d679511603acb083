/*
 * Bundles what a document manager needs: the owner view, whether titles update, the registry path,
 * the new-document name and extension, and file dialog filters. The constructor fills defaults
 * from resources first and then applies its arguments. The public methods build filter and
 * extension lists from numbered resource keys.
 */
namespace CommonSettings.Files
{
    /// <summary>
    /// Holds the settings a document manager needs for its owner window, titles and file dialogs.
    /// </summary>
    public class DocManagerData
    {
        #region Variable Declarations
        private Base.Interfaces.IViewForm frmOwner;
        private bool updateTitle;
        private string newDocName;
        private string registryPath;
        private string allFileDlgFilter;
        /// <summary>
        /// The constructor always replaces this value with its ext argument.
        /// </summary>
        private string newDocFiletype = "mcd";
        #endregion

        #region Constructor
        public DocManagerData(Base.Interfaces.IViewForm _parent, bool upd, string regPath, string ext)
        {
            // Initial must run first, because it resets the owner and registry path that the
            // following lines then set. NewDocName and AllFileDialogFilter keep their resource
            // defaults.
            Initial();
            FormOwner = _parent;
            UpdateTitle = upd;
            RegistryPath = regPath;
            newDocFiletype = ext;
        }
        #endregion

        #region Private Methods
        private void Initial()
        {
            frmOwner = null;
            updateTitle = true;
            newDocName = ResourcesBase.PDN_Resources.GetString("mc.Name.Untitled.Text");
            allFileDlgFilter = ResourcesBase.PDN_Resources.GetString("Filter.All.Files");
            registryPath = "Software\\Bravaza";
        }
        #endregion

        #region Properties
        public Base.Interfaces.IViewForm FormOwner
        {
            get { return frmOwner; }
            set { frmOwner = value; }
        }

        public bool UpdateTitle
        {
            get { return updateTitle; }
            set { updateTitle = value; }
        }

        public string NewDocName
        {
            get { return newDocName; }
            set { newDocName = value; }
        }

        public string NewDocExtension
        {
            get { return newDocFiletype; }
        }

        public string AllFileDialogFilter
        {
            get { return allFileDlgFilter; }
            set { allFileDlgFilter = value; }
        }

        public string RegistryPath
        {
            get { return registryPath; }
            set { registryPath = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the extensions listed in the export filter, without the leading "*.".
        /// </summary>
        public string[] GetFileExportExtensions()
        {
            // The key is "Filter.SaveType.05", since {0:00} pads 5 to two digits. Splitting on
            // both parentheses separates the description from the pattern list.
            string[] parts = ResourcesBase.PDN_Resources.GetString("Filter.SaveType." + string.Format("{0:00}", 5)).Split(new char[] { '(', ')' });

            // A first pass counts the matches so the result array can be sized exactly. For "Name
            // (*.abc)", the parts are "Name ", "*.abc" and "", so the count is 1 and the second
            // pass yields "abc".
            int count = 0;
            foreach (string part in parts)
            {
                string trimmed = part.Trim();
                // Only a part starting with '*' and longer than two characters counts. Several
                // patterns inside one pair of parentheses stay one part, so "*.abc;*.def" yields
                // "abc;*.def".
                if (trimmed.Length > 2 && trimmed[0] == '*')
                    count++;
            }

            string[] extensions = new string[count];
            int index = 0;
            foreach (string part in parts)
            {
                string trimmed = part.Trim();
                if (trimmed.Length > 2 && trimmed[0] == '*' && index < count)
                    extensions[index++] = trimmed.Substring(2);
            }
            return extensions;
        }

        public string[] GetDialogFilters()
        {
            // Keys run from Filter.SaveType.01 to Filter.SaveType.09, in that order.
            string[] filters = new string[9];
            for (int i = 0; i < 9; i++)
            {
                filters[i] = ResourcesBase.PDN_Resources.GetString("Filter.SaveType." + string.Format("{0:00}", i + 1));
            }
            return filters;
        }

        public string[] GetReadOnlyExtensions()
        {
            // The array always has 64 slots. The loop stops at the first null or empty resource,
            // so that entry and the rest stay null or empty, and callers must stop at the first
            // such entry.
            string[] extensions = new string[64];
            for (int i = 0; i < extensions.Length; i++)
            {
                extensions[i] = ResourcesBase.PDN_Resources.GetString("Filter.ReadOnly." + string.Format("{0:00}", i + 1));
                if (string.IsNullOrEmpty(extensions[i]))
                    break;
            }
            return extensions;
        }
        #endregion
    }
}
