namespace CommonSettings
{
    /// <summary>
    /// Settings shared by the settings managers.
    /// </summary>
    public class SettingsManagerBase
    {
        /// <summary>
        /// The folder a file dialog starts in (DocManagerBase.SetDataFilePath): the data folder,
        /// the folder last used for that kind of file, or the folder last used for any file.
        /// </summary>
        public enum LastDirKeys
        {
            DataFile = 1,
            Current = 2,
            All = 3
        }
    }
}
