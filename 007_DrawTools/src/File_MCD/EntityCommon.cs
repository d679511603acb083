/*
 * Holds the attributes shared by drawing entities and fills them from code and value line pairs,
 * read one pair at a time.
 */
using System;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EntityCommon
    {
        public string Layer, BlockName;
        public string Linetype, Linetypescale = "1";
        public string Flags = "0";
        public string Colour;
        public string Visible;

        public string ID;

        public EntityCommon()
        { }
        
        // Returns true while the module loading is undercompleted
        public bool CommonModuleOrEmptyLine2(ref string line1, ref string line2)
        {
            // Codes "8" and "L" both set Layer, and "P" and "62" both set Colour, so the later
            // pair wins. A null or empty value makes the pair count as handled whatever its code:
            // ("999", "") returns true, while ("999", "x") returns false. The ref parameters are
            // never reassigned.
            bool next = true;
            if (line1 == "2")
            {
                this.BlockName = line2;
            }
            else if (line1 == "6")
            {
                this.Linetype = line2;
            }
            else if (line1 == "8" || line1 == "L")
            {
                this.Layer = line2;
            }
            else if (line1 == "ID")
            {
                this.ID = line2;
            }
            else if (line1 == "T")
            {
                this.Flags = line2;
            }
            else if (line1 == "P")
            {
                this.Colour = line2;
            }
            else if (line1 == "48")
            {
                this.Linetypescale = line2;
            }
            else if (line1 == "60")
            {
                this.Visible = line2;
            }
            else if (line1 == "62")
            {
                this.Colour = line2;
            }
            else
            {
                next = false;
            }
            if (string.IsNullOrEmpty(line2))
            {
                return true;
            }
            return next;
        }
    }
}
