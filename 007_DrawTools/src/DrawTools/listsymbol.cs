/*
 * List entry for a symbol, holding a key plus short and long names. ToString shows the key padded
 * to four digits before the short name, e.g. key 7 gives "0007 - " and the name. IsSeperator
 * defers to StringTools.IsSeparator on the short name.
 */
using System.Windows.Forms;

using ControlBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListSymbol : ListEntityBase
    {
        public ListSymbol(long key, string strShortName, string strLongName)
        {
            this.Key = key;
            this.ShortName = strShortName;
            this.LongName = strLongName;
         }
        public override string ToString()
        {
            return string.Format("{0:0000} - {1}", this.Key, this.ShortName);
        }
        public override string DisplayMember()
        {
            return "ShortName";
        }
        public bool IsSeperator()
        {
            return StringTools.IsSeparator(this.ShortName);
        }
   }
}
