using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Keys of the colours in ColorManager. The first 22 follow the order of the colour array
    /// that CurrentSettingsColour hands to ColorManager.Load.
    /// </summary>
    [ComVisible(false)]
    public enum MCColor
    {
        BrushColor,
        MajorGridColor,
        MinorGridColor,
        MajorContourColor,
        MinorContourColor,
        TriangleColor,
        MajorContourColorDesign,
        MinorContourColorDesign,
        TriangleColorDesign,
        GripNormalColor,
        GripSelectedColor,
        GripNewPointColor,
        GripPointSnapColor,
        GripGridSnapColor,
        GripMidpointSnapColor,
        GripTangentSnapColor,
        GripPerpendicularSnapColor,
        TrackerColor,
        TrackerColor2,
        GripLineArcSnapColor,
        GripOrthoSnapColor,
        GripAlignedSnapColor
    }
}
