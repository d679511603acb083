// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using netDxf.Tables;

namespace netDxf.Entities
{
    /// <summary>
    /// Base of the drawing entities. CodeName is the DXF entity name (LINE, ARC ...).
    /// </summary>
    public abstract class EntityObject
    {
        protected EntityObject(string codeName)
        {
            CodeName = codeName;
        }

        public string CodeName { get; }

        public Layer Layer { get; set; } = new Layer("0");

        public bool IsVisible { get; set; } = true;
    }
}
