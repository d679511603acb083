/*
 * Tracks which console controls are hidden for one setup-menu step. The control's text id is
 * turned into a number through Utility.GetConsoleId and read as a WorkSetupMenu200 value, and each
 * hidden control's number is a key in the HiddenControls sorted list. Only key membership matters,
 * since every stored value is true. The constructors must run in order: create the list, set
 * ParentId, then Initial stores Step and id and calls SetHiddenControls. IsControlHidden answers
 * lookups later, and ToggleSettingsEvent flips single SettingsMenu300 entries.
 */
using System;
using System.Collections.Generic;
using CommonSettings;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConsoleMenuEvent
    {
        /// <summary>
        /// ParentId takes the control's own id, set before Initial so SetHiddenControls overrides
        /// already see it.
        /// </summary>
        public ConsoleMenuEvent(string controlId, int step)
        {
            // The list must exist before Initial, because SetHiddenControls starts with
            // HideAllExtras, which adds to it without a null check.
            this.CreateArray();
            this.ParentId = (int)GetSetupId(controlId);
            this.Initial(controlId, step);
        }
        public ConsoleMenuEvent(string controlId, int step, int parentId)
        {
            this.CreateArray();
            this.ParentId = parentId;
            this.Initial(controlId, step);
        }

        /// <summary>
        /// Keys of HiddenControls are control numbers and the values are all true, so a control is
        /// hidden exactly when its number is a key.
        /// </summary>
        public int ParentId;
        public int id;
        public int Step;
        public string idText;
        public bool ConsoleRedrawNow;
        public System.Collections.SortedList HiddenControls;

        public override string ToString()
        {
            return id.ToString();
        }

        void Initial(string controlId, int step)
        {
            this.Step = step;
            this.idText = controlId;
            this.id = (int)GetSetupId(this.idText);
            this.SetHiddenControls(controlId, step);
        }

        public void ToggleSettingsEvent(string controlID)
        {
            ControlManagerConsole.SettingsMenu300 id = GetSettingsId(controlID);
            this.ToggleSettingsEvent(id);

        }
        /// <summary>
        /// Flips visibility: a present key is removed (shown) and a missing one is added (hidden),
        /// so two calls with the same id restore the first state.
        /// </summary>
        public void ToggleSettingsEvent(ControlManagerConsole.SettingsMenu300 controlID)
        {
            int id = (int)controlID;
            if (this.HiddenControls != null)
            {
                if (this.HiddenControls.ContainsKey(id))
                {
                    this.HiddenControls.Remove(id);
                }
                else
                {
                    this.HiddenControls.Add(id, true);
                }
            }
        }
        /// <summary>
        /// Override to apply events for each control per step
        /// </summary>
        public virtual void SetHiddenControls(string controlId, int step)
        {
            // Starts every step from the fixed set of hidden extras, and the cases below then show
            // or hide more. Cases not listed, including the work-piece and hardwood group, keep
            // just that set.
            this.HideAllExtras();
            // The base switch uses this.id, set in Initial from the text id, and not the controlId
            // or step parameters.
            ControlManagerConsole.WorkSetupMenu200 id = (ControlManagerConsole.WorkSetupMenu200)this.id;
            switch (id)
            {
                case ControlManagerConsole.WorkSetupMenu200.WorkSetupCircle:
                    {
                        this.HideItems(new int[] { 285, 283, 277 });
                    }
                    break;

                case ControlManagerConsole.WorkSetupMenu200.WorkSetupStraight: 
                case ControlManagerConsole.WorkSetupMenu200.WorkSetupAngle: 
                    {
                        // Straight and angle setups bring back 290, which HideAllExtras just hid.
                        // ShowItems must run after HideAllExtras, or 290 would be added again.
                        this.ShowItems(new int[] { 290 });
                        this.HideItems(new int[] { 285, 247, 243, 244, 245, 246 });
                    }
                    break;
                case ControlManagerConsole.WorkSetupMenu200.ArrowN: 
                case ControlManagerConsole.WorkSetupMenu200.ArrowE: 
                case ControlManagerConsole.WorkSetupMenu200.ArrowS:
                case ControlManagerConsole.WorkSetupMenu200.ArrowW:
                    {
                        // Hides the eight arrow ids except the one whose number equals this
                        // control's id, so a chosen arrow can stay visible.
                        this.HideAllArrows((int)id);                        
                    }
                    break;
                case ControlManagerConsole.WorkSetupMenu200.WorkPiece:                    
                case (ControlManagerConsole.WorkSetupMenu200.HardwoodImpositive):
                case (ControlManagerConsole.WorkSetupMenu200.HardwoodNegative):
                case (ControlManagerConsole.WorkSetupMenu200.HardDenseImpositive):
                case (ControlManagerConsole.WorkSetupMenu200.HardDenseNegative):
                    {
                        // do nothing
                    }
                    break;
                    
                case ControlManagerConsole.WorkSetupMenu200.SetupDone:
                case ControlManagerConsole.WorkSetupMenu200.SetupDone2:
                    {
                        // Passing -1 matches no arrow id, so all eight arrows are hidden.
                        this.HideAllArrows(-1);
                        this.HideItems(new int[] { 285, 247 });
                    }
                    break;
                   
            }
        }

        public virtual void HideAllExtras()
        {
            // SortedList.Add throws on a key that is already present. This therefore expects none
            // of these ids to be in the list yet, which holds in the constructors because the list
            // is fresh.
            this.HiddenControls.Add(290, true);
            this.HiddenControls.Add(291, true);
            this.HiddenControls.Add(292, true);
            this.HiddenControls.Add(293, true);
            this.HiddenControls.Add(294, true);
            this.HiddenControls.Add(295, true);
            this.HiddenControls.Add(296, true);
            this.HiddenControls.Add(297, true);
            this.HiddenControls.Add(298, true);
            this.HiddenControls.Add(299, true);

            this.HiddenControls.Add(271, true);
            this.HiddenControls.Add(270, true);
            this.HiddenControls.Add(242, true);
            this.HiddenControls.Add(241, true);

            this.HiddenControls.Add(273, true);
            this.HiddenControls.Add(272, true);
            this.HiddenControls.Add(286, true);
            this.HiddenControls.Add(260, true);
            this.HiddenControls.Add(261, true);
        }
        public void HideAllArrows(int except)
        {
            this.HideItem(232, except);
            this.HideItem(231, except);
            this.HideItem(233, except);
            this.HideItem(234, except);

            this.HideItem(243, except);
            this.HideItem(244, except);
            this.HideItem(245, except);
            this.HideItem(246, except);
        }

        public void HideItem(int item)
        {
            this.HideItem(item, -1);
        }
        /// <summary>
        /// An item equal to except is skipped. Unlike Add, this sets an existing key instead of
        /// throwing, so repeated hides are harmless.
        /// </summary>
        protected void HideItem(int item, int except)
        {
            if ((this.HiddenControls != null) && (item != except))
            {
                if (this.HiddenControls.ContainsKey(item))
                {
                    this.HiddenControls[item] = true;
                }
                else
                {
                    this.HiddenControls.Add(item, true);
                }
            }
        }
        protected void HideItems(int[] items)
        {
            if (items != null)
            {
                if (this.HiddenControls == null)
                {
                    // Creates the list here as well, so HideItems also works on an instance whose
                    // list was cleared to null.
                    this.HiddenControls = new System.Collections.SortedList();
                }
                foreach (int item in items)
                {
                    this.HideItem(item, -1);
                }
            }
        }

        protected void ShowItems(int[] items)
        {
            if (items != null)
            {
                // Nothing is hidden, so there is nothing to remove.
                if (this.HiddenControls.Count == 0)
                {
                    return;
                }
                foreach (int item in items)
                {
                    if (this.HiddenControls.ContainsKey(item))
                    {
                        this.HiddenControls.Remove(item);
                    }
                }
            }
        }
        protected void CreateArray()
        {
            // Keeps an existing list, so calling it again does not drop hidden entries.
            if (this.HiddenControls == null)
            {
                this.HiddenControls = new System.Collections.SortedList();
            }
        }
        /// <summary>
        /// Returns the same number it was given, so a caller can show an item and use its id in one
        /// expression.
        /// </summary>
        public int ShowItem(int item)
        {
            if ((this.HiddenControls != null) && this.HiddenControls.ContainsKey(item))
            {
                this.HiddenControls.Remove(item);
            }
            return item;
        }
        public virtual bool IsControlHidden(string imageKey)
        {
            int consoleId = Utility.GetConsoleId(imageKey);
            return ((this.HiddenControls != null) && this.HiddenControls.ContainsKey(consoleId));
        }

        public static ControlManagerConsole.WorkSetupMenu200 GetSetupId(string textid)
        {
            // The number is turned back into text and parsed as the enum. A numeric string parses
            // to that value even when no member is declared for it, so unknown ids still give a
            // value rather than an error.
            int consoleId = Utility.GetConsoleId(textid);
            ControlManagerConsole.WorkSetupMenu200 id = ControlManagerConsole.WorkSetupMenu200.None;
            string strid = consoleId.ToString();
            int test = 0;
            if (int.TryParse(strid, out test))
            {
                id = (ControlManagerConsole.WorkSetupMenu200)Enum.Parse(typeof(ControlManagerConsole.WorkSetupMenu200), strid, true);
            }
            return id;
        }

        public static ControlManagerConsole.SettingsMenu300 GetSettingsId(string textid)
        {
            int consoleId = Utility.GetConsoleId(textid);
            ControlManagerConsole.SettingsMenu300 id = ControlManagerConsole.SettingsMenu300.None;
            string strid = consoleId.ToString();
            int test = 0;
            if (int.TryParse(strid, out test))
            {
                id = (ControlManagerConsole.SettingsMenu300)Enum.Parse(typeof(ControlManagerConsole.SettingsMenu300), strid, true);
            }
            return id;
        }
    }
}
