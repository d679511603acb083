/*
 * Builds the surface choices from the current profile's "Surfaces" lines, then adds the current
 * job's surfaces whose names are not yet listed. Entries are keyed from 0 upward in that order.
 * Two default names from resources are used only when neither source gives any entry. Each call
 * clears the list and the selection first.
 */
using System;
using System.Text;
using ControlBase;
using ResourcesBase;
using CommonSettings;
using File_MCD;
using JaltaRa;
using StringTools = JaltaRa.StringTools;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListSurfaceTypesSelectionManager : ListEntityManager 
    {
        private DrawAreaControl _Dac;

        public ListSurfaceTypesSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        /// <summary>
        /// Shortcut that does the same as LoadList(null).
        /// </summary>
        public void LoadList()
        {
            LoadList(null);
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
            // maxLen is MC_Constants.LayerNameLength minus the length of "_MTRI_", which is six
            // characters.
            int maxLen = MC_Constants.LayerNameLength - "_MTRI_".Length;

            OptionProfile profile = _Dac.ProfileMng.GetCurrentProfile(false);
            if (profile != null)
            {
                string valueStr = profile.GetNamedData("Surfaces");
                if (!String.IsNullOrEmpty(valueStr))
                {
                    string[] lines = StringTools.StringToCleanStringArray(valueStr);
                    for (int i = 0; i < lines.Length; ++i)
                    {
                        if (!string.IsNullOrEmpty(lines[i]))
                        {
                            string surface = lines[i];
                            // Names shorter than maxLen are kept whole. Any longer name is cut to
                            // its first maxLen characters.
                            if (surface.Length < maxLen)
                            {
                                entity = new ListEntityBase(sizecount++, surface);
                            }
                            else
                            {
                                entity = new ListEntityBase(sizecount++, surface.Substring(0, maxLen));
                            }
                            Add(entity);
                        }
                    }
                }
            }
    
            // Add Job surfaces...
            foreach (MCSurface surface in _Dac.MCDMng.GetJobSurfaces())
            {
                // FindNameKey returns -1 when no entry has that name yet. Job surface names are
                // not shortened, so a long job name can appear beside its shortened profile form.
                if (FindNameKey(surface.Name) == -1)
                {
                    entity = new ListEntityBase(sizecount++, surface.Name);
                    Add(entity);
                }
            }

            if (sizecount == 0)
            {   // Use Default
                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Natural.Text"));
                Add(entity);

                entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("mc.Name.Design.Text"));
                Add(entity);
            }
        }
    }
}
