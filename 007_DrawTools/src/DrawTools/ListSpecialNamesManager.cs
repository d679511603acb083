/*
 * Builds a list of special names from the draw area's current profile: two fixed entries, <TAB>
 * with key 9990 and <PERCENT> with key 9980, then each profile name with its matching key. Key
 * becomes the key of the first entry whose name equals lastName, and otherwise stays -1.
 */
using System.Runtime.InteropServices;
using ControlBase;
using Base;

namespace DrawTools
{
    /// <summary>
    /// Summary description for ListSpecialNamesManager.
    /// This manages the list of special names for use in list boxes
    /// </summary>
    [ComVisible(false)]
    public class ListSpecialNamesManager : ListEntityManager
    {
        #region Variables

        private DrawAreaControl _Dac;

        #endregion
        #region Constructor, Destructor

        public ListSpecialNamesManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        #endregion
        #region Load and update methods

        public void LoadList(string func, string lastName)
        {
            ListEntityBase le;

            TheList.Clear();
            Key = -1;

            if (string.IsNullOrEmpty(func))
                func = "None";

            CommonSettings.OptionProfile o = _Dac.ProfileMng.GetCurrentProfile(false);
            // Without a current profile the list stays empty, fixed entries included.
            if (o != null)
            {
                //tab
                le = new ListEntityBase(9990, "<TAB>");
                base.Add(le);
                if (Key == -1 && "<TAB>" == lastName)
                    Key = 9990;

                //percentage
                le = new ListEntityBase(9980, "<PERCENT>");
                base.Add(le);
                if (Key == -1 && "<PERCENT>" == lastName)
                    Key = 9980;

                string[] names = o.GetAllNamesData();
                int[] keys = o.GetAllNameKeysData();
                // names and keys are read as parallel arrays, so keys needs at least as many items
                // as names.
                for (int i = 0; i < names.Length; i++)
                {
                    le = new ListEntityBase(keys[i], names[i]);
                    base.Add(le);
                    if (Key == -1 && names[i] == lastName)
                        Key = keys[i];
                }
            }
        }

        #endregion
    }
}
