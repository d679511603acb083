/*
 * Identifies a path by UID and ParentID, with an offset and a display-only flag; ToString prints
 * "Display" or "PATH" from that flag and the offset to one decimal.
 */
namespace JaltaRa
{
    public class PathKey
    {
        public bool DisplayOnly = false;
        public int UID = -1;
        public int ParentID = -1;
        public double Offset = 0.0;
        public bool TangentExtensionsUsed = false;
        public PathKey()
        {} // don't remove... used in parser
        /// <summary>
        /// Only this constructor sets TangentExtensionsUsed; the parameterless one leaves it false
        /// and both ids at -1.
        /// </summary>
        public PathKey(bool dspOnly, int id, int parent, double offset)
        {
            DisplayOnly = dspOnly;
            UID = id;
            ParentID = parent;
            Offset = offset;
            TangentExtensionsUsed = true;
        }
        public override string ToString()
        {
            return UID.ToString() + " P:" + ParentID.ToString()
                + " " + (DisplayOnly ? "Display " : "PATH ") + Offset.ToString("0.0");
        }
    }
}
