/*
 * Holds visibility flags and page numbers for the tool, file and draw menus; both constructors
 * call Load, and Load and Final here have empty bodies, so fields keep their defaults.
 */
using CommonSettings.Files;
namespace CommonSettings
{
    public class CurrentSettingsTouch : CurrentSettingsBase
    {
        public bool ToolMenuVisible;
        public int ToolMenuPage;
        public bool FileMenuVisible;	
        public int FileMenuPage;	
        public bool DrawMenuVisible;	
        public int DrawMenuPage;
        public string GroupName="Settings\\Touch";

        public CurrentSettingsTouch()
        {
            Load();
        }
        public CurrentSettingsTouch(CurrentSettings data)
        {
            this.parent = data;
            Load();
        }

        public override void Load()
        {
        }

        public override void Final()
        {
        }
    }
}
