/*
 * Declares two data holders with no behaviour: coords keeps x and y values for five points named
 * a, b, c, p and q, and btri keeps three unsigned integers.
 */
using System.Windows.Forms;
using sfr = File_MCD.MCDReader;
using triang = File_MCD.TiangleCtrl;
namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class coords
    {
        public double ax;
        public double ay;
        public double bx;
        public double by;
        public double cx;
        public double cy;
        public double px;
        public double py;
        public double qx;
        public double qy;
    }
    [System.Runtime.InteropServices.ComVisible(false)]
    public class btri
    {
        public uint tri;
        public uint pta;
        public uint ptb;
    }
}
