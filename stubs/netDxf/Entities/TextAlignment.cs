// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    /// <summary>
    /// Text justification: DXF groups 72 (horizontal) and 73 (vertical) together.
    /// </summary>
    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        BaselineLeft,
        BaselineCenter,
        BaselineRight,
        Aligned,
        Middle,
        Fit
    }
}
