/*
 * Runs a right-click option menu as a task: it tracks whether the menu is shown, which page of
 * items is active and which item the user has picked. GetData("BuildMenu") answers true while the
 * menu is shown but empty, and GetArrayData("BuildMenu") then fills menuItems through the
 * overridable LoadMenuItems and marks the selected item. ToggleEvent routes each control press to
 * latch toggling, page advance, clearing or item selection. The picked item's command and help
 * text are read back through GetData, and the CancelNow flag resets itself when read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonSettings;
using JaltaRa;

namespace DrawTools
{
	public class RightClickOptionsManager : TaskManagerBase
	{
        /// <summary>
        /// showMenu gates every item lookup and array query. enableLatch switches ToggleLatch
        /// between a two-state and a three-state cycle. cancelNow is raised when the picked item's
        /// control is pressed again and is cleared the first time GetData("CancelNow") reads it.
        /// </summary>
        protected bool showMenu = false, enableLatch = false, cancelNow;
        /// <summary>
        /// Page of the menu currently shown; items whose MenuNumber differs are ignored when
        /// selecting or listing ids. Zero is also the value NextNumber wraps back to.
        /// </summary>
        protected int currentMenuNumber = 0;
        /// <summary>
        /// Item picked on the current page, or null when nothing is picked. Its CommandToPost,
        /// HelpText and IsMultiTouch drive the GetData answers.
        /// </summary>
        protected ConsoleMenuItem currentMenuAction = null;
        protected string currentSelectedMenuItem;
        protected bool dropDown = true;
        protected List<ConsoleMenuItem> menuItems = new List<ConsoleMenuItem>(16);
        /// <summary>
        /// Stays -1 until SetConsoleLayerNumber is called; this class only stores and returns it.
        /// </summary>
        protected int currentConsoleLayerNumber = -1;
        /// <summary>
        /// While true, the next GetArrayData("BuildMenu") discards the list and reloads it even if
        /// items remain; it is reset after the reload.
        /// </summary>
        public bool RebuildNow = true;
        /// <summary>
        /// Chooses which of the two latch icons IsImageControlVisible shows; SetLatchToogle sets it
        /// together with showMenu.
        /// </summary>
        protected bool showLatched = true;

        public RightClickOptionsManager(string currentSetName, DrawControlManager dcm, PointD scale) : base(currentSetName, dcm, DgsTaskType.RightClickSettingsTask)
        {
            SetConsoleScale(scale);
        }
        public override void ClearCurrentMenuEvent()
        {
            // With the selected id cleared, SetCurrentMenuItem falls back to the ToolMenuName data
            // value on the next build.
            currentSelectedMenuItem = "";
            currentMenuAction = null;
            ClearError();
        }
        public virtual int GetNumber()
        {
            return currentMenuNumber;
        }
        public virtual int GetConsoleLayerNumber()
        {
            return currentConsoleLayerNumber;
        }
        public virtual void SetConsoleLayerNumber(int num)
        {
            currentConsoleLayerNumber = num;
        }
        /// <summary>
        /// Moves to the first item, in list order, whose page number is greater than the current
        /// one, and wraps to 0 when there is none. With pages 0, 1 and 2 stored in order and
        /// current 1, the result is 2; from 2 it is 0. If the list is not in page order, the first
        /// larger number found wins, not the smallest.
        /// </summary>
        public virtual int NextNumber()
        {
            int lastMenu = currentMenuNumber;
            foreach (ConsoleMenuItem item in menuItems)
            {
                if (item.MenuNumber > lastMenu)
                {
                    currentMenuNumber = lastMenu = item.MenuNumber;
                    return lastMenu;
                }
            }
            return currentMenuNumber = 0;
        }
        //*************************************************************************
        //*************************************************************************
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
        {
            // The control's current visibility is passed as the default, so only the two latch
            // icons are changed here.
            control.Visible = IsImageControlVisible(key, control.Visible);
        }
        public override bool IsImageControlVisible(string key, bool visible)
        {
            // The two icons are mutually exclusive: for either value of showLatched exactly one of
            // them is visible.
            if (key == "Menu.900.930")      // Menu Open (Latch left) icon
            {
                return !showLatched;
            }
            if (key == "Menu.900.931")      // Menu Close (Latch right) icon
            {
                return showLatched;
            }
            return visible;
        }
        //*************************************************************************
        //*************************************************************************
        public override bool ResetDisplay()
        {
            // Removes only the most recent display event; the result tells the caller whether
            // there was one to remove.
            if (DisplayEvents.Count > 0)
            {
                DisplayEvents.Pop();
                return true;
            }
            return false;
        }
        //*************************************************************************
        //*************************************************************************
        public override bool ToggleEvent(string controlId)
        {
            if (controlId == "After.RebuildAll")
            {
            }
            else if (controlId == "RebuildAll")
            {
                // Emptying the list also makes GetData("BuildMenu") answer true while the menu is
                // shown.
                RebuildNow = true;
                menuItems.Clear();
            }
            else if (controlId == "Menu.900.9999")
            {
                // Advancing the page and emptying the list forces a fresh load on the next build,
                // and the old selection is dropped because it belongs to the previous page. This
                // branch returns false.
                NextNumber();
                menuItems.Clear();
                ClearCurrentMenuEvent();
            }
            else if (controlId == "Menu.900.995" ||
                controlId == "Menu.900.996" ||
                controlId == "Menu.900.997" ||
                controlId == "Menu.900.998")
            {
                // All four ids toggle the latch the same way; ToggleLatch holds the state cycle.
                ToggleLatch();
                ClearCurrentMenuEvent();
                return true;
            }
            else if (controlId == "Context.Clear.All")
            {
                ClearCurrentMenuEvent();
                return true;
            }
            else if (controlId == "CancelFunction")
            {
                ClearCurrentMenuEvent();
                return true;
            }
            else if (controlId == "ClearSelectedContextItems")
            {
                // Only the Selected flags change. currentMenuAction and the selected id stay as
                // they were, so the next build marks the item again.
                if (menuItems != null)
                {
                    for (int i = 0; i < menuItems.Count; i++)
                    {
                        menuItems[i].Selected = false;
                    }
                }
                return true;
            }
            else if (showMenu && menuItems.Count > 0 )
            {
                // Pressing the control of the already picked item a second time acts as a cancel.
                // A multi-touch item is not cancelled; the loop below simply picks it again.
                if (currentMenuAction != null && currentMenuAction.ParentId == controlId &&
                    currentMenuAction.IsMultiTouch == false)
                {
                    ClearCurrentMenuEvent();
                    cancelNow = true;
                }
                else
                {
                    // Only items on the current page match. The first item whose ParentId equals
                    // the pressed control is picked, and a press that matches nothing leaves the
                    // selection unchanged.
                    for (int i = 0; i < menuItems.Count; i++)
                    {
                        ConsoleMenuItem item = menuItems[i];
                        if (item.MenuNumber == currentMenuNumber && item.ParentId == controlId)
                        {
                            currentSelectedMenuItem = controlId;
                            currentMenuAction = item;
                            break;
                        }
                    }
                }
            }
            // Item picks and the fall-through cases report false, the same as unhandled ids.
            return false;
        }
        //*************************************************************************
        //*************************************************************************
        public override string GetData(string key)
        {
            if (key == "BuildMenu")
            {
                // Answers true only while the menu is shown and still empty; any other state falls
                // through to the base class.
                if (showMenu && menuItems.Count == 0)
                {
                    return "true";
                }
            }
            else if (key == "HideMenu")
            {
                // A one-shot signal: the list is emptied here, so the next query after hiding gets
                // the base answer.
                if (showMenu == false && menuItems.Count > 0)
                {
                    menuItems.Clear();
                    return "true";
                }
            }
            else if (key == "Menu.Number")
            {
                return currentMenuNumber.ToString();
            }
            else if (key == "CancelNow")
            {
                // Read-and-reset, so each cancel is reported once. A second read straight after a
                // true answer gives "false".
                if (cancelNow)
                {
                    cancelNow = false;
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            else if (currentMenuAction != null)
            {
                if (key == "ItemSelected")
                {
                    // A hidden menu still reports a selection for a multi-touch item. Otherwise
                    // the base class answers.
                    if (showMenu)
                    {
                        return "true";
                    }
                    else if (currentMenuAction.IsMultiTouch)
                    {
                        return "true";
                    }
                }
                else if (key == "CurrentCommandHelp")
                {
                    string helpText = currentMenuAction.HelpText;
                    if (string.IsNullOrEmpty(helpText))
                    {
                        return null;
                    }
                    // Help text is returned only when DictionaryStore accepts it. Empty or
                    // rejected text gives null rather than the base answer.
                    if (DictionaryStore(helpText))
                    {
                        return helpText;
                    }
                    return null;
                }
                else if (key == "CurrentCommand")
                {
                    return currentMenuAction.CommandToPost;
                }
            }
            return base.GetData(key);
        }
        //*************************************************************************
        //*************************************************************************
        public override System.Collections.ArrayList GetArrayData(string key)
        {
            // All three array keys are served only while the menu is shown; when it is hidden they
            // go to the base class.
            if (showMenu)
            {
                if (key == "BuildMenu")
                {
                    // The return value of LoadMenuItems is not used. The list returned below is
                    // whatever menuItems holds after the call.
                    if (RebuildNow || menuItems.Count == 0)
                    {
                        menuItems.Clear();
                        LoadMenuItems();
                        RebuildNow = false;
                    }
                    // Selection flags are refreshed on every build, not only after a reload.
                    SetCurrentMenuItem();
                    ArrayList list = new ArrayList();
                    foreach (ConsoleMenuItem item in menuItems)
                    {
                        list.Add(item);
                    }
                    return list;
                }
                else if (key == "NotSelected")
                {
                    // Lists the control ids of current-page items other than the picked one. With
                    // nothing picked, every current-page id is listed.
                    ArrayList list = new ArrayList();
                    foreach (ConsoleMenuItem item in menuItems)
                    {
                        if (item.MenuNumber == currentMenuNumber)
                        {
                            if (currentMenuAction == null)
                            {
                                list.Add(item.ParentId);
                            }
                            else if (currentMenuAction.ParentId != item.ParentId)
                            {
                                list.Add(item.ParentId);
                            }
                        }
                    }
                    return list;
                }
                else if (key == "Context.Clear.All")
                {
                    // All current-page ids, picked or not.
                    ArrayList list = new ArrayList();
                    foreach (ConsoleMenuItem item in menuItems)
                    {
                        if (item.MenuNumber == currentMenuNumber)
                        {
                            list.Add(item.ParentId);
                        }
                    }
                    return list;
                }
            }
            return base.GetArrayData(key);
        }
        //*************************************************************************
        //*************************************************************************
        protected virtual List<ConsoleMenuItem> LoadMenuItems()
        {
            // Returns null and adds no items here; menu content comes from overrides.
            return null;
        }
        protected void SetCurrentMenuItem()
        {
            // The id pressed by the user wins; when none is set, the ToolMenuName data value is
            // used instead.
            string controlId = currentSelectedMenuItem;
            if (string.IsNullOrEmpty(controlId))
            {
                controlId = GetData("ToolMenuName");
            }
            if (string.IsNullOrEmpty(controlId) == false)
            {
                // Ids of two characters or fewer leave every Selected flag unchanged.
                if (controlId.Length > 2)
                {
                    for (int i = 0; i < menuItems.Count; i++)
                    {
                        ConsoleMenuItem item = menuItems[i];
                        // The comparison ignores case and spans every page, so matching items on
                        // other pages are marked too. Non-matching items are unmarked.
                        if (string.Compare(item.ParentId, controlId, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            item.Selected = true;
                        }
                        else if (item.Selected)
                        {
                            item.Selected = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The show flag sets both the latched state and visibility, so the menu starts either
        /// latched open or fully closed.
        /// </summary>
        protected virtual void SetLatchToogle(bool drop, bool latch, bool show)
        {
            dropDown = drop;
            enableLatch = latch;
            showLatched = show;
            showMenu = show;
        }
        protected void ToggleLatch()
        {
            // With latching enabled the states cycle hidden, shown, latched, hidden. From showMenu
            // false and showLatched false, the first call shows the menu, the second latches it
            // and the third hides and unlatches it. Without latching each call just flips
            // visibility.
            if (enableLatch)
            {
                if (showLatched)
                {
                    showMenu = false;
                    showLatched = false;
                }
                else if (showMenu)
                {
                    showLatched = true;
                }
                else
                {
                    showMenu = true;
                }
            }
            else if (showMenu)
            {
                showMenu = false;
            }
            else
            {
                showMenu = true;
            }
        }
    }
}
