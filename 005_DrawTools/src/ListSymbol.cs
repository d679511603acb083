/*
 * List entry for a point symbol, shown as a zero-padded key followed by its short name.
 */
using ControlBase;


namespace DrawTools
{
    public class ListSymbol : ListEntityBase
    {
        public ListSymbol(long key, string strShortName, string strLongName)
        {
            Key = key;
            ShortName = strShortName;
            LongName = strLongName;
        }

        public override string ToString()
        {
            // Key 7 named Tree shows as 0007 - Tree.
            return $"{Key:0000} - {ShortName}";
        }

        public override string DisplayMember()
        {
            // Returns the property name used for list display binding.
            return ("ShortName");
        }
        public bool IsSeperator()
        {
            return StringTools.IsSeparator(ShortName);
        }
    }
}
