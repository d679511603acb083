/*
 * Plain data holders for contour drawing: a label with its text, easting, northing and text angle,
 * and a contour line segment between two points at a contour height with major and used flags.
 */
using System.Collections.Concurrent;
using File_MCD;

namespace DrawTools
{ 
    #region Contour classes    
    public class ContourLabel
    {
        public string txtstr;
        public double labele;
        public double labeln;
        public double txtbrg;
        
        public ContourLabel(string txt, double e, double n, double textbrg)
        {
            this.txtstr = txt;
            this.labele = e;
            this.labeln = n;

            // Turns a bearing into a text angle that reads upright: bearings under 180 give 90
            // minus the bearing, so 30 gives 60, while larger ones are first reduced by 180, so
            // 210 also gives 60.
            if (textbrg < 180.0)
            {
                this.txtbrg = 90.0 - textbrg;
            }
            else
            {
                this.txtbrg = 90.0 - (textbrg - 180.0);
            }            
        }        
    }

    public class ContourLine
    {
        public int position = 0;        
        public float contht=0;
        public double ef;
        public double nf;
        public double et;
        public double nt;
        public bool major;
        public bool used=false;

        public ContourLine(bool major, double num, double e1, double n1, double e2, double n2)
        {
            this.major = major;
            // The height is kept as a float, so it holds about seven significant digits of the
            // double passed in.
            contht = (float)num;
            ef = e1;
            nf = n1;
            et = e2;
            nt = n2;
            used = false;
            position = 0;
        }              
    }
    
    #endregion
}
