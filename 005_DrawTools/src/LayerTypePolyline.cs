using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Internal polyline (polygon) layer, named "__PL__" plus a number, that holds one string of
    /// its parent layer - a subclass of the base Layer class.
    /// </summary>
    public class LayerTypePolyline : Layer
    {
        public LayerTypePolyline()
        {
        }

        public LayerTypePolyline(string name, DrawAreaControl dacIn, AppManager appin) : base(name, dacIn, appin)
        { }

        /// <summary>
        /// A string is valid while it holds entities (MCDManager.ResetInternalLayers deletes the
        /// empty ones); with mustHaveName it also needs its name, type and parent layer attributes,
        /// which AuditEntities otherwise fills in.
        /// </summary>
        public override bool IsValidInternalLayer(bool mustHaveName)
        {
            if (Deleted || GraphicEntities.CountActive == 0)
                return false;
            return !mustHaveName || !(string.IsNullOrEmpty(GetAttribute(File_MCD.MC_Constants.LAYER_NAME))
                || string.IsNullOrEmpty(GetAttribute(File_MCD.MC_Constants.LAYER_TYPE))
                || string.IsNullOrEmpty(GetAttribute(File_MCD.MC_Constants.LAYER_POLYLINE)));
        }
    }
}
