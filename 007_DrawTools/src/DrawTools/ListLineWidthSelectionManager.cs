/*
 * Offers five line-width entries keyed 0 to 4, each built from its index and the application's
 * DistanceMetric setting. LoadList clears and rebuilds them, and ReadRecord casts the entry for a
 * key back to ListLineWidth.
 */
using Base;
using Base.Drawing;
using Base.Images;
using ControlBase;
using ResourcesBase;
using CommonSettings;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListLineWidthSelectionManager : ListEntityManager
    {
        private DrawAreaControl _Dac;

        public ListLineWidthSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListLineWidth);
        }

        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            int widthCount = 5;
            ListLineWidth entry = null;
            for (int p = 0; p < widthCount; p++)
            {
                entry = new ListLineWidth(p, _Dac.GetApp().PgmSet.DistanceMetric);
                Add(entry);
            }
        }

        public ListLineWidth ReadRecord(long key)
        {
            return (ListLineWidth)ReadRecordByKey(key);
        }
    }
}
