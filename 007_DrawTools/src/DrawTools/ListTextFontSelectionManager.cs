using System.Collections;
using System.Windows.Forms;

using ControlBase;
using ResourcesBase;


namespace DrawTools
{
	#region ListLayerManager 
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ListTextFontSelectionManager : ListEntityManager
    {
        /// <summary>
        /// This class is used to derive the list displayed from the ListEntityManager - standard method of
        /// populating the list was not adopted, because each area has its own rules.
        /// </summary>
        public ListTextFontSelectionManager(DrawAreaControl dac)
            : base()
        {
            //Our derived ListLayer class.
            EntityType = typeof(ListLayer);
        }

        /// <summary>
        /// Load fonts
        /// </summary>
        public void LoadList(LayerManager LayerMng, string func, string annoFont)
        {
            TheList.Clear();

            Key = -1;
            // SortedList keeps font names unique and in ordinal-insensitive key order, so the menu
            // comes out sorted without a separate sort step.
            SortedList sl = new SortedList(64);

            // build a list of all the fonts in the design file.
            // if the font name is "arial rounded" then we need to make it "arial_rounded" as you can't have
            // a space in the name for a font in a menu!! Urrgg

            if (string.IsNullOrEmpty(func))
            {
                // An empty or null func is treated as "None" before asking the layer manager for
                // font names.
                func = "None";
            }
            ListEntityBase obj = null;
            foreach (string name in LayerMng.GetAllFontFamilyNames(func))
            {
                if (!sl.ContainsKey(name))
                {
                    sl.Add(name, true);
                }
            }
            // The annotation font is only added when every font is requested, and only if it is
            // not already listed.
            if (func == "All" && !string.IsNullOrEmpty(annoFont))
            {
                if (!sl.ContainsKey(annoFont))
                {
                    sl.Add(annoFont, true);
                }
            }
            // Font entries are keyed from 10 upwards; the third value is the name made valid for
            // use as a menu item.
            Key = 10;
            foreach (string name in sl.Keys)
            {
                obj = new ListEntityBase(Key++, name, CommonSettings.CStools.GetValidName(name));
                base.Add(obj);
            }
        }
    }
	#endregion
}
