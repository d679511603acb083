namespace Utility
{
    /// <summary>
    /// Inside namespace Utility the name NFFtoMCD finds this class before the namespace of the
    /// same name, so UtilityMainForm's NFFtoMCD.MergeFile and the readers' NFFtoMCD.ConvertNFFtoMCD calls
    /// both resolve here.
    /// </summary>
    public class NFFtoMCD
    {
        /// <summary>
        /// The .mcd job that converted .nff files are merged into; null makes a new job beside
        /// each .nff file.
        /// </summary>
        public static string MergeFile;

        public class ConvertNFFtoMCD : global::NFFtoMCD.ConvertNFFtoMCD
        {
        }
    }
}
