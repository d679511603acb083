using CommonSettings;
using static CommonSettings.CSconstants;

namespace DrawTools
{
    /// <summary>
    /// This is for controlling the operational menu display at Lathe Setup Stage
    /// </summary>
    public class ConsoleMenuEventLatheSetup : ConsoleMenuEvent
    {
        public ConsoleMenuEventLatheSetup(string controlId, int step) : base(controlId, step)
        {
        }

        // ControlMenuKeys is used to define the map keys to data, because the same controls in different menus do different things
        public ConsoleMenuEventLatheSetup(string controlId, int step, int parentId) : base(controlId, step, parentId)
        {
        }

        /// <summary>
        /// Used for extra sub menu settings for Lathe Step 2, basically Back measurements
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="step"></param>
        public override void SetHiddenControls(string controlId, int step)
        {
            HideAllExtras();
            // The end or back setting is recognised by the passed control ID, the stored idText,
            // or the back distance menu key.
            if (controlId == "Setup.End" || idText == "Setup.End" || idText == "Menu.220.285")
            {
                //This is a setting for the back of the lathe
                ShowItem(285);//Back distance (again)
                ShowItem(283);
            }
            else
            {
                ShowItem(282);//Pretend they have pressed Back Distance - as this is a setting for the back of the lathe
            }
        }

        public override void HideAllExtras()
        {
            // Covers every item SetHiddenControls can show, so switching between front and back
            // leaves no stale items.
            HideItems(new int[] { 282, 283, 285, 288 });
        }
    }
}
