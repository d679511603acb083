/*
 * Fills a selection list with four fixed output choices read from resources. They are keyed 0 to 3
 * in the order printer, print preview, DXF R12 and PDF. LoadList clears the list and resets the
 * selection every time it runs.
 */
using System;
using CommonSettings;
using ControlBase;
using ResourcesBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListPlotOutputSelectionManager : ListEntityManager
    {
        private DrawAreaControl _Dac;

        public ListPlotOutputSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListTitleBlock);
        }

        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            if (String.IsNullOrEmpty(func))
            {
                func = "None";
            }
            ListEntityBase entity = null;

            // Get the output choices...
            entity = new ListEntityBase(0, PDN_Resources.GetString("mc.Name.To.Printer.Text"));
            Add(entity);
            entity = new ListEntityBase(1, PDN_Resources.GetString("mc.Name.To.Printer.Preview.Text"));
            Add(entity);
            entity = new ListEntityBase(2, PDN_Resources.GetString("mc.Name.To.DXFR12.Text"));
            Add(entity);
            entity = new ListEntityBase(3, PDN_Resources.GetString("mc.Name.To.PDF.Text"));
            Add(entity);
        }
    }
}
