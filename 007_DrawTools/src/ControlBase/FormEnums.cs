// enum DataRecorderFormPages
// enum EditDXFNamesFormPages
// enum ToolsOptionsFormPages

namespace ControlBase
{
    /// <summary>
    /// Static class that only groups nested page enums, referred to as
    /// FormEnums.DataRecorderFormPages and so on.
    /// </summary>
    public static class FormEnums
    {
        #region DataRecorder
        public enum DataRecorderFormPages
        {
            StationPage,
            ObservationPage,
            SetoutPage,
            RoverPage,
            ScanPage,
            CodesPage,
            SettingsPage,
            /// <summary>
            /// PagesAvailable is 7, the count of the pages above it (0 to 6);
            /// ToolsOptionsFormPages.PagesAvailable is likewise 8.
            /// </summary>
            PagesAvailable
        }
        #endregion

        #region EditDXFNames

        /// <summary>
        /// Unlike the other two page enums, it has no trailing count member.
        /// </summary>
        public enum EditDXFNamesFormPages
        {
            LayerPage,
            ColourPage,
            TextPage
        }

        #endregion

        #region ToolsOptions

        public enum ToolsOptionsFormPages
        {
            SavePage,
            ColourPage,
            PointPage,
            UnitPage,
            PrefPage,
            ToolPage,
            TextPage,
            ProfilePage,
            PagesAvailable
        }

        #endregion
    }
}
