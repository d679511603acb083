/*
 * Holds eight public mutable fields, with no methods, constructor or validation.
 */
namespace DrawTools
{
    public class PointEditorObject
    {
        public int stringnum;
        public char contour;
        public double ef;
        public double nf;
        /// <summary>
        /// Single precision, unlike the two double fields above it.
        /// </summary>
        public float hf;
        public string code;
        public string newcode;
        public string lastcode;
    }
}
