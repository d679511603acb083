/*
 * Holds one process-wide language code in a static field, unchecked on set.
 */
namespace ResourcesBase {
    public static class PDN_Language {
        #region Properties

        static string languageCode;
        public static string LanguageCode {
            get { return languageCode; }
            set { languageCode = value; }
        }

        #endregion
    }
}
