using System.Runtime.InteropServices;

namespace CommonSettings
{
    /// <summary>The application constants</summary>
    [ComVisible(false)]
    public class ApplicationConstants
    {
        /// <summary>The base licence</summary>
        public const string BaseLicence = "XXXXX.XXXXX.XXXXX.XXXXX.XXXXX";

        /// <summary>The install date</summary>
        public const string InstallDate = "03/03/2023";

        /// <summary>The number of days to close</summary>
        public const int Days_Close = 365;

        /// <summary>The current licence prefix</summary>
        public const string CurrentLicencePrefix = "XXX:";

        /// <summary>The current licence version</summary>
        public const int CurrentLicenceVersion = 50;

        /// <summary>The current version</summary>
        public const int CurrentVersion = 60;

        /// <summary>The setup release</summary>
        public const int SetupRelease = 1;

        /// <summary>
        /// Because a finalizer is declared, the runtime queues every instance for finalization, so
        /// each object survives at least one extra garbage collection before its memory is freed,
        /// even with an empty body.
        /// </summary>
        ~ApplicationConstants()
        {
        }
    }
}
