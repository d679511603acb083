/*
 * Groups child shapes under a named block with an origin; the full constructor puts the layer and
 * block name in a fresh EntityCommon.
 */
using System.Collections.Generic;

namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalBlock : AnaliticalShape
    {
        private double x1, y1, z1;
        public List<AnaliticalShape> drawingList = new List<AnaliticalShape>();
        private string flag;

        public AnaliticalBlock() { }
        public AnaliticalBlock(double x1, double y1, double z1, string layer,
            string name, string flag)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.z1 = z1;
            this.flag = flag;
            this.CommonData = new EntityCommon();
            this.CommonData.Layer = layer;
            this.CommonData.BlockName = name;
        }

        /// <summary>
        /// Appends the block name to the base text; after the parameterless constructor CommonData
        /// is null, so this throws NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + this.CommonData.BlockName;
        }
    }
}
