/*
 * A selection list of ListColour entries. LoadList only empties it: it clears the list and sets
 * Count to zero without adding entries. ReadRecord casts the entry for a key back to ListColour.
 */
using ControlBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListColourSelectionManager : ListEntityManager
    {
        private DrawAreaControl _Dac;

        public ListColourSelectionManager()
            : base()
        {
            EntityType = typeof(ListColour);
        }

        public ListColourSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListColour);
        }

        public void LoadList(string func)
        {
            TheList.Clear();
            Count = 0;
        }

        public ListColour ReadRecord(long key)
        {
            return (ListColour)ReadRecordByKey(key);
        }
    }
}
