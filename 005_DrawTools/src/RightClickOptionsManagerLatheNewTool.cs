/*
 * Sets up the right-click menu for a new lathe tool with all three latch options off and no
 * buttons: LoadMenuItems returns menuItems without adding any items.
 */
using JaltaRa;
using System.Collections.Generic;

namespace DrawTools
{
    public class RightClickOptionsManagerLatheNewTool : RightClickOptionsManager
    {
        public RightClickOptionsManagerLatheNewTool(string currentSetName, DrawControlManager dcm, PointD scale)
            : base (currentSetName, dcm, scale)
        {
            SetLatchToogle(false, false, false);
        }
        protected override List<ConsoleMenuItem> LoadMenuItems()
        {
            double menuSpaceY = 52 * ConsoleScale.X;

            PointI size = new PointI(150, 46);
            ApplyConsoleScale(ref size);
            PointI loc = new PointI(1270, 290);
            ApplyConsoleScale(ref loc);
            return menuItems;
        }
    }

}
