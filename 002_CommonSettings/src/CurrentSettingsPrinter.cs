/*
 * Keeps printer options as public fields, with read-only properties that test PrintType and
 * Portrait; both constructors call Load, whose override here leaves the field defaults untouched.
 */
using CommonSettings.Files;
using ResourcesBase;
namespace CommonSettings
{
    public class CurrentSettingsPrinter : CurrentSettingsBase
    {
        public bool Portrait;
        public bool TestPrint;
        public int Width;
        public int Height;
        public string GroupName = "Settings\\Printer";
        public string PrintType = "preview";
        public string PaperType = CSconstants.PaperTypes[4];
        public string PrintFileName = "";
        public CurrentSettingsPrinter()
        {
            Load();
        }
        public CurrentSettingsPrinter(CurrentSettings data)
        {
            this.parent = data;
            Load();
        }

        /// <summary>
        /// Portrait starts false, so a new instance reports landscape.
        /// </summary>
        public bool IsPortrait
        {
            get { return Portrait; }
        }
        public bool IsLandscape
        {
            get { return !Portrait; }
        }
        /// <summary>
        /// Each check is an exact, case-sensitive match, so "PDF" makes IsPDF false; with the
        /// default "preview" only IsPreview is true.
        /// </summary>
        public bool IsDXF
        {
            get { return PrintType == "dxf"; }
        }
        public bool IsPDF
        {
            get { return PrintType == "pdf"; }
        }
        public bool IsPreview
        {
            get { return PrintType == "preview"; }
        }
        public bool IsPrint
        {
            get { return PrintType == "print"; }
        }

        public override void Load()
        {
        }
        public override void Final()
        {
        }
    }
}
