/*
 * Holds one layer table entry and fills it from code and value pairs: LayerModule reads numeric
 * codes and LayerModuleAS5 reads letter codes. Each call returns true while the pair belongs to
 * the current entry and false when the caller should stop.
 */
using System;
using System.Linq;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TableLayer
    {
        public string layer, linetype;
        /// <summary>
        /// These defaults hold when no pair sets the field: colour "15", flags "0", and visible
        /// true.
        /// </summary>
        public string flags = "0", colour = "15";
        public bool visible = true;

        public TableLayer()
        {

        }

        public TableLayer(string lay, bool vis, string col)
        {
            this.layer = lay;
            this.visible = vis;
            this.colour = col;
        }

        public bool LayerModuleAS5(string line1, string line2)
        {
            bool next = true;

            // Layer names are upper-cased here, and a null value throws; SC, P1, P2 and T are
            // accepted but ignored, and any other code ends the entry.
            if (line1 == "L")
            {
                this.layer = line2.ToUpper();
            }
            else if (line1 == "SC" || line1 == "P1" ||
                     line1 == "P2" || line1 == "T")
            { }
            else
            {
                return false;
            }

            return next;
        }

        public bool LayerModule(ref string line1, ref string line2)
        {
            bool next = true;

            if (line1 == "6")
            {
                this.linetype = line2;
            }
            else if (line1 == "2")
            {
                this.layer = line2;
            }
            else if (line1 == "70")
            {
                flags = line2;
            }
            else if (line1 == "62")
            {
                // A negative colour marks the layer hidden: "-7" sets visible to false and colour
                // to "7". A positive value never sets visible back to true.
                if (line2.Contains("-"))
                    visible = false;
                this.colour = line2.Trim('-');
            }
            else if (line1 == "0" && line2 == "LAYER")
            {
                next = false;
            }
            else if (line1 == "0" && line2 == "ENDTAB")
            {
                next = false; //END OF THE LAYER SECTION
            }

            // Returns false only for LAYER or ENDTAB under code 0; other unknown codes are skipped
            // and return true.
            return next;
        }

        public override string ToString()
        {
            return layer + " " + colour;
        }
    }
}
