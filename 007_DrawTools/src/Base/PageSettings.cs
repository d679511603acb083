/*
 * Holds a printable area and a landscape flag, which the two-argument constructor sets together;
 * Set takes a page size name and a portrait flag but changes nothing here.
 */
using Base.Drawing;
using System.Resources;
using System.Runtime.InteropServices;


namespace Base
{
    [ComVisible(false)]
    public class PageSettings
    {
        public RectangleF PrintableArea { get; set; }
        public bool Landscape { get; set;}

        public PageSettings()
        {
            
        }

        public PageSettings(RectangleF Size, bool landscape)
        {
            PrintableArea = Size;
            Landscape = landscape;
        }

        public virtual  void Set(string pageSize, bool portrait)
        {
          

        }


        
 
    }
}
