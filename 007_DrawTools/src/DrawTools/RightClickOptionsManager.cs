/*
 * Manages a paged right-click context menu for the console. It holds a list of ConsoleMenuItem
 * entries, the number of the page shown, the item the user picked and the flags that decide
 * whether the menu is shown, latched or cancelled. Callers drive it through string keys:
 * ToggleEvent takes pressed control ids, while GetData and GetArrayData answer queries. A host
 * asks GetData("BuildMenu"), which says "true" while the menu is shown but empty, and then
 * GetArrayData("BuildMenu"), which fills the list through the overridable LoadMenuItems and marks
 * the selected item. Derived classes supply the items and set the latch mode through
 * SetLatchToogle.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Serialization;

using JaltaRa;
using JaltaRa.Reader;
using ControlManagerConsole;
using CommonSettings;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RightClickOptionsManager : TaskManagerBase
    {
        /// <summary>
        /// Starts true so the first GetArrayData("BuildMenu") loads items; "RebuildAll" raises it
        /// again, and it is cleared once a load has run.
        /// </summary>
        public bool RebuildNow = true;

        /// <summary>
        /// GetData compares showMenu with whether menuItems is empty to decide whether the host
        /// must build or hide the menu.
        /// </summary>
        protected bool showMenu;
        protected bool enableLatch;
        /// <summary>
        /// Set when the already chosen single-touch item is pressed again; GetData("CancelNow")
        /// reports it once and then resets it.
        /// </summary>
        protected bool cancelNow;
        /// <summary>
        /// showLatched decides which of the two "Menu.900.930"/"Menu.900.931" images is visible
        /// and, when latching is enabled, marks the menu as pinned open.
        /// </summary>
        protected bool showLatched = true;
        protected bool dropDown = true;

        /// <summary>
        /// Items of every page live in one list; each has a MenuNumber, and the page-specific
        /// queries filter on currentMenuNumber.
        /// </summary>
        protected List<ConsoleMenuItem> menuItems = new List<ConsoleMenuItem>(16);

        protected int currentMenuNumber;
        /// <summary>
        /// Starts at -1; this class only stores and returns it through SetConsoleLayerNumber and
        /// GetConsoleLayerNumber.
        /// </summary>
        protected int currentConsoleLayerNumber = -1;
        /// <summary>
        /// The item chosen on the current page, with currentSelectedMenuItem holding its ParentId;
        /// both are reset by ClearCurrentMenuEvent.
        /// </summary>
        protected ConsoleMenuItem currentMenuAction;
        protected string currentSelectedMenuItem;

        public RightClickOptionsManager(string currentSetName, DrawControlManager dcm, PointD scale)
            : base(currentSetName, dcm, SeldavexTaskType.RightClickSettingsTask)
        {
            SetConsoleScale(scale);
        }
        
        /// <summary>
        /// Forgets the chosen item and clears the base error state, so SetCurrentMenuItem falls
        /// back to the tool menu name afterwards.
        /// </summary>
        public override void ClearCurrentMenuEvent()
        {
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
        /// Moves to the page of the first item, in list order, whose MenuNumber is above the
        /// current one, and wraps to 0 when none is. Example: items numbered 0,0,1,2 with the page
        /// at 1 move to 2; from 2 no item is higher, so the page becomes 0. An empty list always
        /// gives 0.
        /// </summary>
        public virtual int NextNumber()
        {
            int priorNumber = currentMenuNumber;
            foreach (ConsoleMenuItem item in menuItems)
            {
                if (item.MenuNumber > priorNumber)
                {
                    currentMenuNumber = priorNumber = item.MenuNumber;
                    return priorNumber;
                }
            }
            return currentMenuNumber = 0;
        }

        public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
        {
            control.Visible = IsImageControlVisible(key, control.Visible);
        }

        /// <summary>
        /// Only the two drop-menu image keys are overridden, and they are opposite each other: with
        /// showLatched false "Menu.900.930" shows and "Menu.900.931" hides. Every other key keeps
        /// the visibility passed in.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            if (key == "Menu.900.930") // drop menu
                return !showLatched;
            if (key == "Menu.900.931") // drop menu
                return showLatched;
            return visible;
        }

        /// <summary>
        /// Drops only the newest DisplayEvents entry; the result says whether there was one to
        /// drop.
        /// </summary>
        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count > 0)
            {
                DisplayEvents.Pop();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for the keys handled completely here (latch toggles, clear, cancel and
        /// clearing selections); rebuild, page change and item picks return false.
        /// </summary>
        public override bool ToggleEvent(string controlId)
        {
            if (controlId == "After.RebuildAll")
            {
            }
            else if (controlId == "RebuildAll")
            {
                // Emptying the list and raising RebuildNow makes the next "BuildMenu" query reload
                // the items.
                RebuildNow = true;
                menuItems.Clear();
            }
            else if (controlId == "Menu.900.9999")
            {
                // NextNumber must run before the list is cleared, because it reads the MenuNumber
                // values of the loaded items; the next "BuildMenu" query then reloads the list.
                NextNumber();
                menuItems.Clear();
                ClearCurrentMenuEvent();
            }
            else if (controlId == "Menu.900.995" || controlId == "Menu.900.996" ||
                controlId == "Menu.900.997" || controlId == "Menu.900.998")
            {
                // Each of the four latch keys steps the show/latch state once and drops any chosen
                // item.
                ToggleLatch();
                ClearCurrentMenuEvent();
                return true;
            }
            else if (controlId == "Context.Clear.All")
            {
                ClearCurrentMenuEvent();
                return true;
            }
            else if (controlId == "CancelFunction") // cancel the open or save call
            {
                ClearCurrentMenuEvent();
                return true;
            }
            else if (controlId == "ClearSelectedContextItems")
            {
                if (menuItems != null)
                {
                    for (int i = 0; i < menuItems.Count; i++)
                    {
                        menuItems[i].Selected = false;
                    }
                }
                return true;
            }
            else if (showMenu && menuItems.Count > 0) // now process the selection and see if it is latched
            {
                // Pressing the parent of the item already chosen, unless it is multi-touch,
                // deselects it and raises cancelNow. Otherwise the press picks the first item on
                // the current page with that ParentId, and a press matching no item leaves the
                // choice as it was.
                if (currentMenuAction != null && currentMenuAction.ParentId == controlId &&
                    !currentMenuAction.IsMultiTouch)
                {
                    ClearCurrentMenuEvent();
                    cancelNow = true;
                }
                else
                {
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
            return false;
        }

        /// <summary>
        /// "BuildMenu" and "HideMenu" return "true" only when the shown state and the list
        /// disagree, and "HideMenu" also empties the list. Keys not handled here, and handled keys
        /// whose conditions fail, fall through to the checks below and then to base.GetData.
        /// </summary>
        public override string GetData(string key)
        {
            if (key == "BuildMenu")
            {
                if (showMenu && menuItems.Count == 0)
                    return "true";
            }
            else if (key == "HideMenu")
            {
                // A hidden menu that still holds items is emptied here, so the next show starts
                // with a fresh load.
                if (!showMenu && menuItems.Count > 0)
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
                // One-shot flag: the first read after a cancel gets "true" and resets it, and
                // later reads get "false".
                if (cancelNow)
                {
                    cancelNow = false;
                    return "true";
                }
                return "false";
            }
            // The item-specific keys are answered only while an item is chosen; with none chosen
            // they go to the base class.
            if (currentMenuAction != null)
            {
                if (key == "ItemSelected")
                {
                    if (showMenu || currentMenuAction.IsMultiTouch)
                        return "true";
                }
                else if (key == "CurrentCommandHelp")
                {
                    string currentMenuText = currentMenuAction.HelpText;
                    // Empty help text yields null, and non-empty text is returned only when
                    // DictionaryStore accepts it.
                    if (string.IsNullOrEmpty(currentMenuText))
                        return null;
                    if (DictionaryStore(currentMenuText))
                        return currentMenuText;
                    return null;
                }
                else if (key == "CurrentCommand")
                {
                    return currentMenuAction.CommandToPost;
                }
            }
            return base.GetData(key);
        }

        public override System.Collections.ArrayList GetArrayData(string key)
        {
            // List queries are answered only while the menu is shown and the key is not null;
            // otherwise, and for other keys, the base class answers.
            if (key != null && showMenu)
            {
                if (key == "BuildMenu")
                {
                    // Reloads when a rebuild was requested or the list is empty. Selection marks
                    // are refreshed on every call, and the returned ArrayList is a new list
                    // holding the same item objects.
                    if(RebuildNow ||
                        menuItems.Count == 0)
                    {
                        menuItems.Clear();
                        LoadMenuItems();
                        RebuildNow = false;
                    }
                    SetCurrentMenuItem();
                    ArrayList list = new ArrayList();
                    foreach (var item in menuItems)
                    {
                        list.Add(item);
                    }
                    return list;
                }
                else if (key == "NotSelected")
                {
                    ArrayList list = new ArrayList();
                    // Gives the ParentIds on the current page except the chosen item's; with
                    // nothing chosen it gives them all, as "Context.Clear.All" does.
                    foreach (var item in menuItems)
                    {
                        if (item.MenuNumber == currentMenuNumber)
                        {
                            if (currentMenuAction == null)
                                list.Add(item.ParentId);
                            else if(currentMenuAction.ParentId != item.ParentId)
                                list.Add(item.ParentId);
                        }
                    }
                    return list;
                }
                else if (key == "Context.Clear.All")
                {
                    ArrayList list = new ArrayList();
                    foreach (var item in menuItems)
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

        /// <summary>
        /// The base version loads nothing and returns null; subclasses add their items to
        /// menuItems, and GetArrayData does not use the return value.
        /// </summary>
        protected virtual List<ConsoleMenuItem> LoadMenuItems()
        {
            return null;
        }

        /// <summary>
        /// Marks each item whose ParentId matches the chosen id, ignoring case, and unmarks all
        /// others. With no choice, the name from GetData("ToolMenuName") is used; a name of two
        /// characters or fewer, or none, leaves every mark unchanged.
        /// </summary>
        protected void SetCurrentMenuItem()
        {
            string currentMenu = currentSelectedMenuItem; 
            if (string.IsNullOrEmpty(currentMenu))
                currentMenu = GetData("ToolMenuName");
            if (!string.IsNullOrEmpty(currentMenu) && currentMenu.Length > 2)
            {
                for (int i = 0; i < menuItems.Count; i++)
                {
                    ConsoleMenuItem item = menuItems[i];
                    if (string.Compare(item.ParentId, currentMenu, StringComparison.OrdinalIgnoreCase) == 0)
                        item.Selected = true;
                    else if (item.Selected)
                        item.Selected = false;
                }
            }
        }

        /// <summary>
        /// showLatched and showMenu both take the show value, so a menu set up as shown also starts
        /// latched.
        /// </summary>
        protected virtual void SetLatchToogle(bool drop, bool latch, bool show)
        {
            dropDown = drop;
            enableLatch = latch;
            showLatched = show;
            showMenu = show; // if latch and not show then this is the first pass
        }

        /// <summary>
        /// With latching enabled, the menu cycles through hidden, shown, and shown and latched,
        /// then returns to hidden. From hidden, one call sets showMenu, a second sets showLatched,
        /// and a third clears both. Without latching, each call simply flips showMenu.
        /// </summary>
        protected void ToggleLatch()
        {
            if (enableLatch)
            {
                if (showLatched)
                {
                    showMenu = false;
                    showLatched = false;
                }
                else
                {
                    if (showMenu) // this shows when latched but not pressed down
                        showLatched = true; // this latches the pressed down menu
                    else
                        showMenu = true; // this is a one shot popup
                }
            }
            else
            {
                if (showMenu) // this is a one shot popup
                    showMenu = false;
                else
                    showMenu = true;
            }
        }

    }
}
