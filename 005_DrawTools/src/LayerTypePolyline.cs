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
    }
}
