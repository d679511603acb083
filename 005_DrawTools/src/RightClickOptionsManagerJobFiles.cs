/*
 * Builds the job-file right-click menu with one button for each FileOpenContextMenu900910 value,
 * stacked in a column with prompt subject "job". It saves the menu's visibility and current page
 * to the touch settings before the base settings are saved.
 */
using JaltaRa;
using System;
using System.Collections.Generic;
using ControlManagerConsole;

namespace DrawTools
{
    public class RightClickOptionsManagerJobFiles : RightClickOptionsManager
    {
        public RightClickOptionsManagerJobFiles(string currentSetName, DrawControlManager dcm, PointD scale, bool show)
            : base (currentSetName, dcm, scale)
        {
            SetLatchToogle(true, false, false);
            // When show is set, the latch is toggled once after SetLatchToogle.
            if (show)
                ToggleLatch();
        }
        public override void SaveCommonSettings(CommonSettings.CurrentSettings pgmset, bool clear)
        {
            pgmset.GetTouchSettings.FileMenuVisible = showMenu;
            pgmset.GetTouchSettings.FileMenuPage = currentMenuNumber;

            base.SaveCommonSettings(pgmset, clear);
        }
        protected override List<ConsoleMenuItem> LoadMenuItems()
        {
            // The X scale is used for the vertical spacing as well.
            int menuSpaceY = (int)(52 * ConsoleScale.X);
            int currentPageItemCount = 0;

            PointI size = new PointI(150, 46);
            ApplyConsoleScale(ref size);
            PointI loc = new PointI(1270, 290);
            ApplyConsoleScale(ref loc);

            // Starting at 1 puts the first button one spacing below loc: at scale 1 the y values
            // are 342, 394, 446 and so on.
            currentPageItemCount = 1;
            foreach (FileOpenContextMenu900910 item in Enum.GetValues(typeof(FileOpenContextMenu900910)))
            {
                // A value of 911 gives "Menu.900.911", which ConsoleMenuItem maps to File.Rename;
                // items are appended to menuItems, which is not cleared here.
                menuItems.Add(new ConsoleMenuItem(
                    "Menu.900." + ((short)item).ToString()
                   , new PointD(loc.X, (int)(loc.Y + currentPageItemCount * menuSpaceY)), false, 
                    size.X, size.Y, "job"));
                currentPageItemCount++;
            }
            return menuItems;
        }
    }

}
