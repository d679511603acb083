/*
 * Keeps the program's toolbar definitions in memory, loading them from numbered settings slots and
 * writing them back in screen order. Two lists must stay in step: toolbars maps each bar name to
 * its settings object, and toolbarKeys maps a slot number to that name. Every add in this class
 * updates both. Open fills them, and Save rewrites all slots, renumbered from 1 in the order
 * GetSortedList gives. GetSortedList can raise a bar's PositionY to keep sort keys unique, so
 * reading the list can change stored positions.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using JaltaRa;

namespace CommonSettings
{
    public class ToolBarManager 
    {
        private CurrentSettings pgmset;

        private SortedList<string, CurrentSettingsToolBarBase> toolbars = new SortedList<string, CurrentSettingsToolBarBase>();

        private SortedList<int, string> toolbarKeys = new SortedList<int, string>();

        public bool TraceIsOn = true;

        public ToolBarManager(CurrentSettings data)
        {
            pgmset = data;
        }

        public void Clear()
        {
            toolbars.Clear();
            toolbarKeys.Clear();
        }

        /// <summary>
        /// Tries slots 1 through 99. A slot that loads but repeats an existing name is flagged for
        /// deletion instead of added, so the first bar with a given name wins.
        /// </summary>
        public void Open()
        {
            Clear();
            for (int ix = 0; ix < 99; ix++)
            {
                CurrentSettingsToolBarBase TB = new CurrentSettingsToolBarBase(pgmset, ix+1);
                if (TB.IsValid())
                {
                    if (toolbars.ContainsKey(TB.BarName))   // ignore toolbars with duplicate names
                    {
                        // this way the toolbar file can be edited without having to delete a blank toolbar entry
                        TB.Delete = true;    // clearing all will kill this one
                        // If the toolbar exists we ignore it!!!!
                    }
                    else
                    {
                        toolbarKeys.Add(TB.Number, TB.BarName);
                        toolbars.Add(TB.BarName, TB);
                    }
                }
            }
        }
        public void Final()
        {
            Save();
        }

        public void Save()
        {
            // The slot-99 object is used only for its ClearAll call. Each sorted bar is then
            // written to a new slot starting at 1, which closes gaps left by deleted or skipped
            // bars.
            CurrentSettingsToolBarBase TB = new CurrentSettingsToolBarBase(pgmset, 99);
            TB.ClearAll();  // because we use writesetting and we are doing a complete rewrite
            SortedList<string, CurrentSettingsToolBarBase> toolbarSorted = GetSortedList();
            int ix = 1;
            foreach (string key in toolbarSorted.Keys)
            {
                toolbarSorted[key].Final(ix);
                ix++;
            }
        }

        public SortedList<string, CurrentSettingsToolBarBase> GetSortedList()
        {
            SortedList<string, CurrentSettingsToolBarBase> sortedList = new SortedList<string, CurrentSettingsToolBarBase>();
            // Walks the bars in slot order and keys each valid one by GetSortKey, so the result is
            // ordered by that key's text, not by slot. When two bars share a key, the later bar's
            // PositionY goes up until its key is free. This relies on GetSortKey changing with
            // PositionY and changes the stored bar.
            foreach(int Key in toolbarKeys.Keys)
            {
                if (toolbars.ContainsKey(toolbarKeys[Key]))
                {
                    CurrentSettingsToolBarBase TBase = toolbars[toolbarKeys[Key]];
                    if (TBase.IsValid())
                    {
                        while (sortedList.ContainsKey(TBase.GetSortKey()))  // this works for duplicate Y positions! we will realign the list at the end of each restart
                            TBase.PositionY++;
sortedList.Add(TBase.GetSortKey(), TBase);
                    }
                }
            }
            return sortedList;
        }

        public void HideAll()
        {
            foreach (int Key in toolbarKeys.Keys)
            {
                if (!toolbars.ContainsKey(toolbarKeys[Key]))
                    break;
                toolbars[toolbarKeys[Key]].BarVisible = false;
            }
        }

        public void Hide(string name)
        {
            if (toolbars.ContainsKey(name))
                toolbars[name].BarVisible = false;
        }

        public void ToggleImage(string name)
        {
            if (toolbars.ContainsKey(name))
            {
                CurrentSettingsToolBarBase TB = toolbars[name];
                TB.SmallIcons = !TB.SmallIcons;
            }
        }

        public void ToggleText(string name)
        {
            if (toolbars.ContainsKey(name))
            {
                CurrentSettingsToolBarBase TB = toolbars[name];
                TB.TextVisible = !TB.TextVisible;
            }
        }

        /// <summary>
        /// Bars whose names are missing from locations keep their current position.
        /// </summary>
        public void SetLocations(SortedList<string, PointI> locations)
        {
            foreach (int Key in toolbarKeys.Keys)
            {
                if (toolbars.ContainsKey(toolbarKeys[Key]))
                {
                    CurrentSettingsToolBarBase TB = toolbars[toolbarKeys[Key]];
                    if (locations.ContainsKey(TB.BarName))
                    {
                        PointI Pos = locations[TB.BarName];
                        TB.PositionX = Pos.X;
                        TB.PositionY = Pos.Y;
                    }
                }
            }
        }

        /// <summary>
        /// The bar stays in both lists, and only the empty tool list and the Delete flag mark it. A
        /// name that is not found does nothing.
        /// </summary>
        public void DeleteToolBar(string name)
        {
            CurrentSettingsToolBarBase TB = GetToolBarByName(name);
            if (TB != null)
            {
                TB.ToolList = "";
                TB.Delete = true;
            }
        }

        public void SetToolList(string name, string tools)
        {
            CurrentSettingsToolBarBase TB = GetToolBarByName(name);
            if (TB != null)
            {
                TB.ToolList = tools;
            }
        }

        public void AddToolBar(string name, bool large, bool text, string data, PointI location)
        {
            // cnt ends one above the number of valid bars, and the first slot tried is one above
            // that. Example: three valid bars in slots 1 to 3 give cnt 4 and slot 5.
            int cnt = 1;

            foreach (int Key in toolbarKeys.Keys)
            {
                if (!toolbars.ContainsKey(toolbarKeys[Key]))
                    break;
                if (toolbars[toolbarKeys[Key]].IsValid())
                    cnt++;
            }
            int ix = cnt+1;
 
            while (toolbarKeys.ContainsKey(ix))
                ix++;   // find at least one free number after deletions
            CurrentSettingsToolBarBase TB1 = new CurrentSettingsToolBarBase(pgmset, ix);
            TB1.BarName = name;
            // A name that clashes gets the slot number appended, as "Tools-5". If that name is
            // also taken, the bar is not added.
            if (toolbars.ContainsKey(TB1.BarName))
                TB1.BarName = name + "-" + ix.ToString();
            TB1.SmallIcons = large;
            TB1.TextVisible = text;
            TB1.BarVisible = true;
            TB1.ToolList = data;
            TB1.PositionX = location.X;
            TB1.PositionY = location.Y;
            if (!toolbars.ContainsKey(TB1.BarName))
            {
                toolbars.Add(TB1.BarName, TB1);
                toolbarKeys.Add(ix, TB1.BarName);
            }
        }

        /// <summary>
        /// Returns valid bars in sort-key order. Calling it can adjust PositionY values through
        /// GetSortedList.
        /// </summary>
        public List<CurrentSettingsToolBarBase> GetAllToolBars()
        {
            List<CurrentSettingsToolBarBase> Barlist = new List<CurrentSettingsToolBarBase>();

            SortedList<string, CurrentSettingsToolBarBase> toolbarSorted = GetSortedList();
            foreach (string key in toolbarSorted.Keys)
            {
                CurrentSettingsToolBarBase TB = toolbarSorted[key];
                if (TB.IsValid())
                    Barlist.Add(TB);
            }
            return Barlist;
        }

        public ArrayList GetAllToolBarNames()
        {
            ArrayList Barlist = new ArrayList();
            SortedList<string, CurrentSettingsToolBarBase> toolbarSorted = GetSortedList();
            foreach (string key in toolbarSorted.Keys)
            {
                CurrentSettingsToolBarBase TB = toolbarSorted[key];
                if (TB.IsValid())
                    Barlist.Add(TB.BarName);
            }
            return Barlist;
        }

        /// <summary>
        /// Starts from the current count, so three bars suggest "Buttons 3", and counts up until no
        /// bar has the name.
        /// </summary>
        public string GetNextName()
        {
            int cnt = toolbars.Count;
            string name = string.Format("Buttons {0:0}", cnt);
            while (toolbars.ContainsKey(name))
            {
                cnt++;
                name = string.Format("Buttons {0:0}", cnt);
            }
            return name;
        }

        public CurrentSettingsToolBarBase GetToolBarByName(string name)
        {
            if (toolbars.ContainsKey(name))
            {
                return toolbars[name];
            }
            return null;
        }

        /// <summary>
        /// Formats the text as "command, data" and logs it to the console.
        /// </summary>
        public void WriteLine(string command, string data)
        {
            WriteLine(string.Format("{0}, {1}", command, data));
        }

        public void WriteLine(string data)
        {
            LogDebug(data);
        }

        /// <summary>
        /// Writes a line break, then the local time and date, then the message, so each console
        /// entry starts on a new line.
        /// </summary>
        public static void LogDebug(string logMessage)
        {
            Console.Write("\r\n");
            Console.Write("{0} {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
            Console.Write(", {0}", logMessage);
        }
    }
}
