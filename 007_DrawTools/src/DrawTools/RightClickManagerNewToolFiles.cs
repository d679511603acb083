/*
 * Builds right-click option menus for lathe tools. The new-tool manager computes scaled sizes but
 * adds no items, so it returns the list it already has. The lathe tool manager adds one
 * ConsoleMenuItem per LatheToolContextMenu900910 value, stacked down the screen, with ids of the
 * form "Menu.900.<n>" and the prompt subject "tool". It also saves whether the menu is shown into
 * the touch settings.
 */
using System;
using System.Collections.Generic;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RightClickOptionsManagerLatheNewTool : RightClickOptionsManager
    {

        public RightClickOptionsManagerLatheNewTool(string currentSetName, DrawControlManager dcm, PointD scale)
        : base( currentSetName, dcm, scale)
        {
            this.SetLatchToogle(false, false, false);
        }

        protected override List<ConsoleMenuItem> LoadMenuItems()
        {
            PointI sizeA = new PointI(150, 46);
            this.ApplyConsoleScale(ref sizeA);
            PointI sizeB = new PointI(1270, 290);
            this.ApplyConsoleScale(ref sizeB);

            return this.menuItems;
        }
    }
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RightClickOptionsManagerLatheTools : RightClickOptionsManager
    {

        public RightClickOptionsManagerLatheTools(string currentSetName, DrawControlManager dcm, PointD scale, bool show)
            : base(currentSetName, dcm, scale)
        {
            this.SetLatchToogle(true, false, false);
            if (show)
            {
                // The latch starts off, and the show flag toggles it on so the menu opens visible.
                this.ToggleLatch();
            }
        }

        public override void SaveCommonSettings(CommonSettings.CurrentSettings pgmset, bool clear)
        {
            // Stored before the base save so the tool-menu visibility goes into the same settings
            // object.
            pgmset.GetTouchSettings.ToolMenuVisible = this.showMenu;
            base.SaveCommonSettings(pgmset, clear);
        }

        protected override List<ConsoleMenuItem> LoadMenuItems()
        {
            int pixelDist2 = (int)(52 * this.ConsoleScale.X);

            PointI sizeA = new PointI(150, 46);
            this.ApplyConsoleScale(ref sizeA);
            PointI sizeB = new PointI(1270, 290);
            this.ApplyConsoleScale(ref sizeB);

            int index = 1;
            foreach (ControlManagerConsole.LatheToolContextMenu900910 cmd in Enum.GetValues(typeof(ControlManagerConsole.LatheToolContextMenu900910)))
            {
                // Enum.GetValues returns members in ascending value order. At scale 1, item 1 sits
                // at y = 290 + 52 = 342 and item 2 at 394, each 150 by 46.
                this.menuItems.Add(new ConsoleMenuItem("Menu.900." + ((int)cmd).ToString(), new PointD(sizeB.X, sizeB.Y + (index * pixelDist2)), false, sizeA.X, sizeA.Y, "tool"));
                index++;
            }
            return this.menuItems;
        }
    }
}
