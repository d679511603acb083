/*
 * Lists the family names reported by the application's font manager, one entry per name. Keys run
 * 0, 1, 2 and so on in the order returned. Each LoadList call clears the list and the selection
 * first.
 */
using ControlBase;
using ResourcesBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListFontSelectionManager : ListEntityManager
    {
        private DrawAreaControl _Dac;

        public ListFontSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListFont);
        }

        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            if (string.IsNullOrEmpty(func))
            {
                func = "None";
            }
            int sizecount = 0;
            System.Collections.ArrayList fontFamilys = _Dac.GetApp().GetFontManager().GetFamilyNames();
            foreach (string fontFamily in fontFamilys)
            {
                ListEntityBase entity = new ListEntityBase(sizecount++, fontFamily);
                Add(entity);
            }
        }
    }
}
