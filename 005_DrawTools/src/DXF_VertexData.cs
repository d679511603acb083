/*
 * Holds one vertex record in public, mutable fields: a layer name, x and y as doubles, a float
 * height, an integer key, a bulge and an adjust flag.
 */
using ControlBase;

using ResourcesBase;
using CommonSettings;

using File_MCD;
using System.Xml.Serialization;

namespace DrawTools
{
    public class DXF_VertexData
    {
        public string layer;
        public double x1;
        public double y1;
        public float ht;
        public int key01;
        public double bulge;
        public bool adjust;

        /// <summary>
        /// Copies each argument into its field unchanged and without checks, so a null layer is
        /// stored as given.
        /// </summary>
        public DXF_VertexData(string layerin, double x1in, double y1in, float htin, int key01in, double bulgein, bool adjustin)
        {
            layer = layerin;
            x1 = x1in;
            y1 = y1in;
            ht = htin;
            key01 = key01in;
            bulge = bulgein;
            adjust = adjustin;
        }
    }
}
