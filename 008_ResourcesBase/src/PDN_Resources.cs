using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ResourcesBase {
    /// <summary>
    /// The program's strings and embedded images. The strings come from the embedded strings XML
    /// (ResourcesBase.Strings.xml), overlaid by the CSV of the language in PDN_Language.LanguageCode
    /// when one is embedded.
    /// </summary>
    public static class PDN_Resources {
        #region Members

        private const string ResourceFolder = "ResourcesBase";
        private const string StringsFileName = "Strings.xml";

        private static ResourceManagerBase resourceManager = null;
        private static CultureInfo culture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// True when the program carries no embedded image files.
        /// </summary>
        public static bool IsEmptyOfAllFiles = false;

        #endregion

        #region Properties

        public static CultureInfo Culture {
            get { return culture; }
            set { culture = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// (Re)loads the strings for the current PDN_Language.LanguageCode; a language with no
        /// embedded CSV gets the English strings.
        /// </summary>
        public static void Initialize() {
            ResourceManagerBase manager;
            try {
                manager = new ResourceManagerBase().Create(StringsFileName, ResourceFolder, PDN_Language.LanguageCode);
            }
            catch (Exception) {
                manager = new ResourceManagerBase().Create(StringsFileName, ResourceFolder, "en");
            }
            resourceManager = manager;
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public static string GetString(string stringName) {
            if (resourceManager == null) {
                Initialize();
            }
            return resourceManager.GetString(stringName, culture);
        }

        /// <summary>
        /// Looks up "prefix.stringName" first (prefix "mc" or "DGS"), then the name alone.
        /// </summary>
        public static string GetString(string stringName, string prefix) {
            string value = GetString(prefix + "." + stringName);
            if (string.IsNullOrEmpty(value)) {
                value = GetString(stringName);
            }
            return value;
        }

        /// <summary>
        /// The common words ("Common." keys); an unknown word is returned as it is.
        /// </summary>
        public static string GetStringCommon(string stringName) {
            string value = GetString("Common." + stringName);
            return string.IsNullOrEmpty(value) ? stringName : value;
        }

        /// <summary>
        /// Returns the string, or the name itself when there is no string of that name (so a
        /// message can be passed instead of a message id).
        /// </summary>
        public static string GetStringNeverEmpty(string stringName) {
            string value = GetString(stringName);
            return string.IsNullOrEmpty(value) ? stringName : value;
        }

        /// <summary>
        /// The text of a control on a form ("formName.controlName.Text"); the control name when
        /// there is none.
        /// </summary>
        public static string GetFormTextString(string controlName, string formName) {
            string value = GetString(formName + "." + controlName + ".Text");
            return string.IsNullOrEmpty(value) ? controlName : value;
        }

        public static string GetProductNameBare() {
            return GetString("Application.ProductName.Bare");
        }

        public static string GetProductNameStandard() {
            return GetString("Application.ProductName.Standard");
        }

        public static string GetProductNameProfessional() {
            return GetString("Application.ProductName.Professional");
        }

        public static string GetProductStudentName() {
            return GetString("Application.ProductName.Student");
        }

        public static string GetProductDemoName() {
            return GetString("Application.ProductName.Demo");
        }

        public static string GetProductWebsite() {
            return GetString("Application.Website");
        }

        /// <summary>
        /// The build date ("Application.ProductName.Build.Date.US", month/day/year) in the long
        /// date format of the current culture.
        /// </summary>
        public static string GetLongBuildDate() {
            string buildDate = GetString("Application.ProductName.Build.Date.US");
            DateTime date;
            if (DateTime.TryParse(buildDate, new CultureInfo("en-US"), DateTimeStyles.None, out date)) {
                return date.ToLongDateString();
            }
            return buildDate;
        }

        /// <summary>
        /// An embedded file by its dotted path below the resource folder, e.g. "Images.CMPolyLine.PNG";
        /// null when there is none.
        /// </summary>
        public static Stream GetImageStream(string path) {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceFolder + "." + path);
        }

        public static Stream GetImageStream(string folder, string fileName) {
            return GetImageStream(folder + "." + fileName);
        }

        /// <summary>
        /// The region's own file ("folder.region.fileName") when one is embedded, else the common one.
        /// </summary>
        public static Stream GetImageStream(string folder, string fileName, string region) {
            Stream stream = null;
            if (!string.IsNullOrEmpty(region)) {
                stream = GetImageStream(folder + "." + region, fileName);
            }
            return stream ?? GetImageStream(folder, fileName);
        }

        /// <summary>
        /// The embedded files whose dotted path starts with the given one.
        /// </summary>
        public static string[] GetAllFileNames(string path) {
            string prefix = ResourceFolder + "." + path;
            List<string> names = new List<string>();
            foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
                if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
                    names.Add(name);
                }
            }
            return names.ToArray();
        }

        #endregion
    }
}
