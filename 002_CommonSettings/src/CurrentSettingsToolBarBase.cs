/*
 * Keeps the layout of one numbered toolbar. The number selects the configuration group
 * Settings\ToolBarNN; Load reads position, display flags, name and tool list from that group, and
 * Final writes them back or deletes the group when the toolbar is not valid. The SortedList
 * overloads move the same values to and from a keyed form value list, using "Y"/"N" strings for
 * the flags. SetNumber must run before Load or Final, because it sets GroupName; the parameterless
 * constructor leaves GroupName empty and loads nothing.
 */
using Base;
using System;
using System.Collections;
using System.Collections.Generic;
namespace CommonSettings
{
    [Serializable]
    public class CurrentSettingsToolBarBase : CurrentSettingsBase
    {
        private string GroupNamePrefix = @"Settings\ToolBar";
        public int Number;
        public int PositionX;
        public int PositionY;
        public bool TextVisible;
        public bool SmallIcons = true;
        public bool BarVisible = true;
        public string BarName = "ToolBar";
        public string GroupName = "";
        public string ToolList = "";
        public bool Delete;
        public CurrentSettingsToolBarBase(CurrentSettings data, int number) : base()
        {
            // SetNumber comes first so that Load reads from this toolbar's own group.
            SetNumber(number);
            parent = data;
            Load();
        }
        public CurrentSettingsToolBarBase() : base()
        {
            parent = null;
        }
        public override void Load()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);
            Load(rm);
        }

        /// <summary>
        /// Puts Y before X, each zero-padded to four digits: Y 25 and X 130 give "0025:0130".
        /// String order then matches numeric order for values 0 to 9999; negative values or values
        /// above 9999 do not keep that match.
        /// </summary>
        public string GetSortKey()
        {   //upto 10000 toolbars
            // Top to bottomv- fixed toolbars then floating.
            return string.Format("{0:0000}:{1:0000}", PositionY, PositionX);
        }
        public void Load(ConfigurationManager rm)
        {
            rm.Get("Number", ref Number);
            rm.Get("PositionX", ref PositionX);
            rm.Get("PositionY", ref PositionY);

            rm.Get("Text Visible", ref TextVisible);
            rm.Get("Small Icons", ref SmallIcons);
            rm.Get("Bar Visible", ref BarVisible);
            rm.Get("Bar Name", ref BarName);

            rm.Get("ToolList", ref ToolList);

            // Any X below 10, negatives included, becomes 0, both here and in Final.
            if (PositionX < 10) // Note that a floating toolbar is a pop-up so this check is largely redundant.
            { //  but retained for old survecadd.cfg files.
                PositionX = 0;
            }
        }
        /// <summary>
        /// Reads all values from another group, then writes them into this object's own group,
        /// copying one stored toolbar onto another. Number takes the stored value, but GroupName
        /// stays unchanged.
        /// </summary>
        public void Copy(ConfigurationManager datain)
        {
            Load(datain);
            Final();
        }
        public override void Final(int ix)
        {
            // Renumbering before saving stores the toolbar under group ix, for example
            // Settings\ToolBar03 for 3; the previous group is not touched.
            SetNumber(ix);
            Final();
        }

        private void SetNumber(int number)
        {
            Number = number;
            GroupName = GroupNamePrefix + number.ToString("00");
        }
        public void ClearAll()
        {
            // Clears groups 01 through 99, and leaves this object numbered 99 afterwards.
            for (int i = 0; i < 99; i++)
            {
                SetNumber(i + 1);
                Platform.GetConfigurationManager(GroupName).DeleteAll();
            }
        }
        public override void Final()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);

            // An invalid toolbar is removed from its group instead of saved, and SaveGroup is not
            // called on this path.
            if (!IsValid())
            {
                rm.DeleteAll();
                return;
            }
            if (PositionX < 10) // Note that a floating toolbar is a pop-up so this check is largely redundant.
            { // but retained for old survecadd.cfg files.
                PositionX = 0;
            }
            rm.Set("Number", Number);
            rm.Set("PositionX", PositionX);
            rm.Set("PositionY", PositionY);

            rm.Set("Text Visible", TextVisible);
            rm.Set("Small Icons", SmallIcons);
            rm.Set("Bar Visible", BarVisible);
            rm.Set("Bar Name", BarName);

            rm.Set("ToolList", ToolList);
            rm.SaveGroup();
        }
        public bool IsValid()
        {
            if (Delete)
            {
                return false;
            }
            // A ToolList of five characters or fewer counts as invalid, just like an empty one.
            if (string.IsNullOrEmpty(ToolList))
            {
                return false;
            }
            if (ToolList.Length > 5)
            {
                return true;
            }
            return false;
        }
        public ArrayList GetTools()
        {
            if (string.IsNullOrEmpty(ToolList)) return null;
            // Tools are separated by colons and empty pieces are dropped, so "A:B::C" gives A, B
            // and C.
            string[] cls = ToolList.Split(new char[] { ':' });
            ArrayList files = new ArrayList();
            foreach (string st in cls)
            {
                if (string.IsNullOrEmpty(st)) continue;
                files.Add(st);
            }
            return files;
        }
        public void Load(SortedList<string, object> list)
        {
            string bug = "";
            // Sheet general
            for (int i = 0; i < list.Keys.Count; i++)
            {
                string st = list.Keys[i];
                try
                {
                    bug = st + @" " + '\t' + (string)list[st];
                    switch (st)
                    {
                        // Keys not matched keep their values. Only the value of an existing key is
                        // replaced, so the key positions used by the loop do not shift.
                        case "UCTOU_textBoxB10":
                            list[st] = PositionX.ToString();
                            break;
                        case "UCTOU_textBoxB20":
                            list[st] = PositionY.ToString();
                            break;
                        case "UCTOU_checkBoxC20":
                            list[st] = TextVisible ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxC30":
                            list[st] = SmallIcons ? "Y" : "N";
                            break;
                        // Load writes the visibility to D20; Update reads it from D10 or D20.
                        case "UCTOU_checkBoxD20": // vistage 19 row format
                            list[st] = BarVisible ? "Y" : "N";
                            break;

                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message + " " + bug);
                }
            }
        }
        public void Update(SortedList<string, object> list)
        {
            string bug = "";
            // Sheet general
            foreach (string st in list.Keys)
            {
                try
                {
                    // Unlike Load, failures here are swallowed per entry: a bad value leaves its
                    // field unchanged and the remaining keys are still applied.
                    bug = st + @" " + '\t' + (string)list[st];
                    switch (st)
                    {
                        case "UCTOU_textBoxB10":
                            // IntegerValue is called on parent, so this needs the owning
                            // CurrentSettings. With no parent the call throws, and the catch
                            // leaves the position unchanged.
                            PositionX = parent.IntegerValue((string)list[st]);
                            break;
                        case "UCTOU_textBoxB20":
                            PositionY = parent.IntegerValue((string)list[st]);
                            break;
                        case "UCTOU_checkBoxC20":
                            // Only an exact "Y" sets a flag; "N", "y" or anything else clears it.
                            TextVisible = ((string)list[st] == "Y");
                            break;
                        case "UCTOU_checkBoxC30":
                            SmallIcons = ((string)list[st] == "Y");
                            break;
                        case "UCTOU_checkBoxD10":
                        // Both D10 and D20 set BarVisible. When a list holds both, D20 comes later
                        // in key order and wins.
                        case "UCTOU_checkBoxD20":
                            BarVisible = ((string)list[st] == "Y");
                            break;

                    }
                }
                catch
                {
                }

            }
        }
    }
}
