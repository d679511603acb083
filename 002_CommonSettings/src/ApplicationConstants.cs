/*
 * Groups public compile-time constants for licence text, version numbers and a day count; being
 * const, their values are copied into calling code when it compiles.
 */
using CommonSettings.Files;
namespace CommonSettings
{
    public class ApplicationConstants
    {
        public const string BaseLicence = "XXXXX.XXXXX.XXXXX.XXXXX.XXXXX";


        public const string InstallDate = "06/06/2021";

        public const int Days_Close = 365; 

        public const string CurrentLicencePrefix = "XXX:";
        public const int CurrentLicenceVersion = 50;
        public const int CurrentVersion = 60;
        public const int SetupRelease= 1;

        ~ApplicationConstants()
        {
        }
    }
}
