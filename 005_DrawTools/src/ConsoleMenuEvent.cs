/*
 * Tracks which console controls stay hidden for one work-setup menu step, in a SortedList keyed by
 * numeric control id where a present key means hidden. Each constructor creates the list first.
 * Initial then resolves the id from the control text and calls SetHiddenControls, which hides a
 * fixed set of extras and then shows or hides more ids depending on the menu case. Callers later
 * flip settings ids with ToggleSettingsEvent and query with IsControlHidden, which checks only for
 * the key, not the stored bool.
 */
using System;
using System.Collections;
using ControlManagerConsole;
using CommonSettings;

namespace DrawTools
{
    public class ConsoleMenuEvent
    {
        /// <summary>
        /// In the one-argument constructor this is resolved from the same text as id, so the two
        /// hold the same value; the other constructor takes it from the caller.
        /// </summary>
        public int ParentId;
        public int id;
        public int Step;
        public string idText;
        public bool ConsoleRedrawNow;

        /// <summary>
        /// Keys are control ids and a present key means hidden; values are written as true, but
        /// only ContainsKey is ever read.
        /// </summary>
        public SortedList HiddenControls;

        public ConsoleMenuEvent(string controlId, int step)
        { CreateArray(); ParentId = (int)GetSetupId(controlId); Initial(controlId, step); }

        public ConsoleMenuEvent(string controlId, int step, int parentId)
        { CreateArray(); ParentId = parentId; Initial(controlId, step); }

        public override string ToString()
        { return id.ToString(); }
        /// <summary>
        /// id must be set before SetHiddenControls runs, because that method switches on this.id.
        /// </summary>
        private void Initial(string controlId, int step)
        {
            Step = step;
            idText = controlId;
            id = (int)GetSetupId(idText);
            SetHiddenControls(controlId, step);
        }
        public void ToggleSettingsEvent(string controlID)
        {
            SettingsMenu300 id = GetSettingsId(controlID);
            ToggleSettingsEvent(id);
        }
        /// <summary>
        /// Adds the id when absent and removes it when present, so two calls with the same id leave
        /// the list as it was.
        /// </summary>
        public void ToggleSettingsEvent(SettingsMenu300 controlID)
        {
            int id = (int)controlID;
            if (HiddenControls != null)
            {
                if (HiddenControls.ContainsKey(id))
                    HiddenControls.Remove(id);
                else
                    HiddenControls.Add(id, true);
                    
            }
        }
        /// <summary>
        /// HideAllExtras runs first and uses Add, so this expects a list without those ids; a
        /// second call on the same list makes SortedList.Add throw on the duplicate key. The switch
        /// goes by this.id, not by the parameters.
        /// </summary>
        public virtual void SetHiddenControls(string controlId, int step)
        {
            HideAllExtras();

            WorkSetupMenu200 id = (WorkSetupMenu200)this.id;

            switch (id)
            {
                case WorkSetupMenu200.AutoLocateLiveMillArbor: // 210
                    HideItems(new int[] { 285, 283, 277 });
                    break;
                case WorkSetupMenu200.HomeAll: // 230
                case WorkSetupMenu200.ResetTool: // 240
                    // Shows 290 again after HideAllExtras hid it.
                    ShowItems(new int[] { 290 });
                    HideItems(new int[] { 285, 247, 243, 244, 245, 246 });
                    break;
                case WorkSetupMenu200.ReverseX: // 231
                case WorkSetupMenu200.ReverseY: // 232
                case WorkSetupMenu200.ReverseZ: // 233
                case WorkSetupMenu200.ReverseQ: // 234
                    // Passing this.id keeps the pressed arrow visible: for ReverseX (231) the
                    // other seven of 231–234 and 243–246 are hidden.
                    HideAllArrows(this.id);
                    break;
                case WorkSetupMenu200.OffsetX:
                case WorkSetupMenu200.OffsetZ:
                    // -1 matches no id, so all eight arrows are hidden.
                    HideAllArrows(-1);
                    HideItems(new int[] { 285, 247 });
                    break;
            }
        }
        public virtual void HideAllExtras()
        {
            HiddenControls.Add(290,true);

            HiddenControls.Add(291, true);
            HiddenControls.Add(292, true);
            HiddenControls.Add(293, true);
            HiddenControls.Add(294, true);
            HiddenControls.Add(295, true);
            HiddenControls.Add(296, true);
            HiddenControls.Add(297, true);
            HiddenControls.Add(298, true);
            HiddenControls.Add(299, true);

            HiddenControls.Add(271, true);
            HiddenControls.Add(270, true);
            HiddenControls.Add(242, true);
            HiddenControls.Add(241, true);
            HiddenControls.Add(273, true);
            HiddenControls.Add(272, true);
            HiddenControls.Add(286, true);
            HiddenControls.Add(260, true);
            HiddenControls.Add(261, true);
        }
        /// <summary>
        /// Hides the eight arrow ids 231–234 and 243–246, skipping the one equal to except.
        /// </summary>
        public void HideAllArrows(int except)
        {
            HideItem(232, except);
            HideItem(231, except);
            HideItem(233, except);
            HideItem(234, except);

            HideItem(243, except);
            HideItem(244, except);
            HideItem(245, except);
            HideItem(246, except);
        }
        public void HideItem(int item)
        {
            HideItem(item, -1);
        }
        /// <summary>
        /// An id already listed just gets its value set to true, so repeated calls never throw;
        /// nothing happens when item equals except or the list is null.
        /// </summary>
        protected void HideItem(int item, int except)
        {
            if (HiddenControls != null)
            {
                if (item != except)
                {
                    if (HiddenControls.ContainsKey(item))
                        HiddenControls[item] = true;
                    else
                        HiddenControls.Add(item, true);
                }
            }
        }
        protected void HideItems(int[] items)
        {
            if (items != null)
            {
                // Unlike HideItem, this creates the list when it is null, so the ids are always
                // recorded.
                if (HiddenControls == null)
                    HiddenControls = new SortedList();

                for (int i = 0; i < items.Length; i++)
                    HideItem(items[i]);
            }
        }
        protected void ShowItems(int[] items)
        {
            if (items != null)
            {
                // An empty list has nothing to remove, so the loop is skipped.
                if (HiddenControls.Count == 0)
                    return;

                for (int i = 0; i < items.Length; i++)
                    if (HiddenControls.ContainsKey(items[i]))
                        HiddenControls.Remove(items[i]);
            }
        }
        protected void CreateArray()
        {
            if (HiddenControls == null)
                HiddenControls = new SortedList();
        }
        /// <summary>
        /// Removes the id if it is hidden and returns it unchanged either way.
        /// </summary>
        public int ShowItem(int item)
        {
            if (HiddenControls != null)
            {
                if (HiddenControls.ContainsKey(item))
                    HiddenControls.Remove(item);
            }
            return item;
        }
        public virtual bool IsControlHidden(string imageKey)
        {
            // The image key is reduced to its numeric console id before the lookup.
            int controlId = Utility.GetConsoleId(imageKey);
            return HiddenControls != null && HiddenControls.ContainsKey(controlId);
        }

        /// <summary>
        /// Falls back to 0 when the id text does not parse as an int; Enum.Parse on a numeric
        /// string returns that number as the enum even when no member is defined for it.
        /// </summary>
        public static WorkSetupMenu200 GetSetupId(string textid)
        {
            string id = (Utility.GetConsoleId(textid)).ToString();
            WorkSetupMenu200 controlID = 0;
            int num = 0;
            if (int.TryParse(id, out num))
                controlID = (WorkSetupMenu200)Enum.Parse(typeof(WorkSetupMenu200), id, true);
            return controlID;
        }
        public static SettingsMenu300 GetSettingsId(string textid)
        {
            string id = (Utility.GetConsoleId(textid)).ToString();
            // Unlike GetSetupId, the fallback here is SettingsMenu300.settings rather than 0.
            SettingsMenu300 controlID = SettingsMenu300.settings; // mach 300 control
            int num = 0;
            if (int.TryParse(id, out num))
                controlID = (SettingsMenu300)Enum.Parse(typeof(SettingsMenu300), id, true);
            return controlID;
        }
    }
}
