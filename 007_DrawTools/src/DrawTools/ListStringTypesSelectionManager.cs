/*
 * Builds the string-type choices from the current option profile's "String.Types" data, one entry
 * per non-empty line, keyed from 0 upward. If the profile is missing, has no such data, or has
 * only empty lines, eight default names from resources are used instead, keyed 0 to 7. Each
 * LoadList call clears the list and the selection first.
 */
using System;
using ControlBase;
using ResourcesBase;
using CommonSettings;
using JaltaRa;
using StringTools = JaltaRa.StringTools;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListStringTypesSelectionManager : ListEntityManager
    {
        private DrawAreaControl _Dac;

        public ListStringTypesSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            if (String.IsNullOrEmpty(func))
            {
                func = "None";
            }
            int sizecount = 0;
            ListEntityBase entity = null;

            // A null profile skips straight to the defaults.
            OptionProfile profile = _Dac.ProfileMng.GetCurrentProfile(false);
            if (profile != null)
            {
                string valueStr = profile.GetNamedData("String.Types");
                if (!String.IsNullOrEmpty(valueStr))
                {
                    // The profile text is split into lines. Empty lines are skipped without using
                    // up a key, so keys stay consecutive.
                    string[] lines = StringTools.StringToCleanStringArray(valueStr);
                    for (int i = 0; i < lines.Length; ++i)
                    {
                        if (!string.IsNullOrEmpty(lines[i]))
                        {
                            entity = new ListEntityBase(sizecount++, lines[i]);
                            Add(entity);
                        }
                    }
                }
            }

            // sizecount counts the profile entries added, so zero means the profile gave nothing
            // usable.
            if (sizecount == 0)
            {   // Use Default
                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.String.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Alignment.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Drainage.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Lot.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Parcel.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Polygon.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Platform.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Boundary.Text"));
                Add(entity);
            }
        }
    }
}
