/*
 * Lists title block choices: with "Whole.Area", two fixed entries for the whole area and the DXF
 * extents, then one entry per "ttl" support file that Utility.FindAllSupportFiles finds for the
 * current document. Entries are numbered in order from 0, so the file entries start at 2 after the
 * fixed pair and at 0 without it. Key is reset to -1 and not set again.
 */
using System.Runtime.InteropServices;
using DrawTools.App;
using Base;
using ControlBase;
using ResourcesBase;

namespace DrawTools
{
    /// <summary>
    /// Summary description for ListTitleBlockSelectionManager.
    /// This manages the list of last titleblock for use in list boxes
    /// </summary>
    [ComVisible(false)]
    public class ListTitleBlockSelectionManager : ListEntityManager
    {
        #region Variables

        private DrawAreaControl _Dac;
        private AppManager App;

        #endregion
        #region Constructor, Destructor

        public ListTitleBlockSelectionManager(DrawAreaControl dac, AppManager appin):base()
        {
            _Dac = dac;
            App = appin;
            EntityType = typeof(ListTitleBlock);
        }

        #endregion
        #region Load and update methods

        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            if (string.IsNullOrEmpty(func))
                func = "None";

            ListTitleBlock le = null;

            int index = 0;
            if (func == "Whole.Area")
            {
                le = new ListTitleBlock(_Dac, App, index++, PDN_Resources.GetString("mc.Name.Whole.Area.Text"), true);
                le.WholeArea = true;
                base.Add(le);

                le = new ListTitleBlock(_Dac, App, index++, PDN_Resources.GetString("mc.Name.DXF.Extents.Text"), false);
                le.DXF_Extents = true;
                base.Add(le);
            }

            string[] names = Utility.FindAllSupportFiles(_Dac, "ttl", _Dac.DocMng.FileName);
            // A null result adds no file entries and leaves any fixed pair in place.
            if (names != null)
            {
                foreach (string name in names)
                {
                    // The entry shows only the file name without its directory, while the full
                    // path is passed along with it.
                    le = new ListTitleBlock(_Dac, App, index, System.IO.Path.GetFileName(name), name);
                    base.Add(le);
                    index++;
                }
            }
        }

        /// <summary>
        /// Hides the base ReadRecord with a typed result; an entry that isn't a ListTitleBlock
        /// makes the cast throw.
        /// </summary>
        public ListTitleBlock ReadRecord(long key)
        {
            ListEntityBase le = ReadRecordByKey(key);

            if (le != null)
                return (ListTitleBlock)le;
            else
                return null;
        }
        #endregion
    }
}
