using CommonSettings;
using static CommonSettings.CSconstants;

namespace DrawTools
{
    /// <summary>
    /// This is for controlling the operational menu display at Lathe Setup Stage
    /// </summary>
    public class ConsoleMenuEventCut : ConsoleMenuEvent
    {
        /// <summary>
        /// Step is the setup stage number used by the base class to decide which controls to show.
        /// </summary>
        public ConsoleMenuEventCut(string controlId, int step) : base(controlId, step)
        {
        }

        // ControlMenuKeys is used to define the map keys to data, because the same controls in different menus do different things
        public ConsoleMenuEventCut(string controlId, int step, int parentId) : base(controlId, step, parentId)
        {
        }

        /// <summary>
        /// Used for extra sub menu settings for Cut step 2, basically Move cutter far enough away to give space for fitting vessels
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="step"></param>
        public override void SetHiddenControls(string controlId, int step)
        {
        }
    }
}
