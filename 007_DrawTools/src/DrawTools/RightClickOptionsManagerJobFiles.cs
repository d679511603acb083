/*
 * Supplies the job-file context menu as a right-click options manager that starts unlatched and
 * hidden. It builds one menu button per FileOpenContextMenu900910 value and writes its visibility
 * and page to the common touch settings.
 */
using System;
using System.Collections.Generic;
using ControlManagerConsole;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RightClickOptionsManagerJobFiles : RightClickOptionsManager
    {
        /// <summary>
        /// Latching is disabled here, so the single ToggleLatch call only flips showMenu to true
        /// when show is set.
        /// </summary>
        public RightClickOptionsManagerJobFiles(string currentSetName, DrawControlManager dcm, PointD scale, bool show)
            : base(currentSetName, dcm, scale)
        {
            SetLatchToogle(true, false, false);
            if (show)
                ToggleLatch();
        }

        /// <summary>
        /// The menu's shown state and current page number go into the touch settings before the
        /// base class saves the rest.
        /// </summary>
        public override void SaveCommonSettings(CommonSettings.CurrentSettings pgmset, bool clear)
        {
            pgmset.GetTouchSettings.FileMenuVisible = showMenu;
            pgmset.GetTouchSettings.FileMenuPage = currentMenuNumber;
            base.SaveCommonSettings(pgmset, clear);
        }

        /// <summary>
        /// Each enum value gives the id "Menu.900." followed by its numeric value. Buttons are
        /// stacked downward from the scaled origin, and because index starts at 1 the first sits
        /// one row below it, for example 52 units at a Y scale of 1.0.
        /// </summary>
        protected override List<ConsoleMenuItem> LoadMenuItems()
        {
            // Row spacing is scaled by the console Y factor, so rows keep their 52 step on
            // the vertical scale.
            int deltaY = (int)(52.0 * ConsoleScale.Y);
            int index = 0;
            PointI size = new PointI(150, 46);
            ApplyConsoleScale(ref size);
            PointI origin = new PointI(1270, 290);
            ApplyConsoleScale(ref origin);
            index = 1;
            foreach (FileOpenContextMenu900910 ctrlId in Enum.GetValues(typeof(FileOpenContextMenu900910)))
            {
                menuItems.Add(new ConsoleMenuItem("Menu.900." + ((int)ctrlId).ToString(),
                new PointD(origin.X, origin.Y + index * deltaY), false, size.X, size.Y, "job"));
                index++;
            }
            return menuItems;
        }
    }
}
