// enum CutState
// enum CutterTargetStyle
// enum CutterTargetTypes
// enum CutterTypes
// enum SELDAVEXToolPrompt
// delegate DelegateCrossThread
// delegate DelegateCrossThread2
// delegate DelegateCrossThreadPost

namespace DrawTools
{
    /// <summary>
    /// Each Hide value is its Show value plus 6: ShowAll 1 pairs with HideAll 7, and ShowArrow 2
    /// with HideArrow 8.
    /// </summary>
    public enum CutState
    {
        NoState,
        ShowAll,
        ShowArrow,
        ShowCrashArrow,
        ShowCircle,
        ShowIndicator,
        ShowScales,
        HideAll,
        HideArrow,
        HideCrashArrow,
        HideCircle,
        HideIndicator,
        HideScales,
        StopRedraw
    }

    public enum CutterTargetStyle
    {
        MillStyle,
        LatheStyle
    }

    public enum CutterTargetTypes
    {
        SingleSide,
        DoubleSide
    }

    /// <summary>
    /// Unknown is 3, not 0, so an unset CutterTypes reads as Circular.
    /// </summary>
    public enum CutterTypes
    {
        Circular,
        Edged,
        Blade,
        Unknown
    }

    /// <summary>
    /// NoPrompt is 0, so it is the default of an unset field.
    /// </summary>
    public enum SELDAVEXToolPrompt
    {
        NoPrompt,
        LineStartPoint,
        TraceStartPoint,
        LineEndPoint,
        DrawArcMidPoint,
        DrawArcEndPoint,
        TraceArcMid,
        TraceArcEnd,
        LineStartOrClose,
        CircleTrace,
        ArcDraw,
        LineArcTrace,
        CirclePoint,
        CirclePointDone,
        DrawPolygon,
        CutSensitivity,
        VisibleReadouts,
        Snaps,
        DrawMCT,
        PlotMCT,
        MessageOnly,
        ViewMCT,
        Licence,
        ArcArcInt
    }

    /// <summary>
    /// Three delegate shapes, taking no arguments, one bool or one int message id; a matching
    /// method can be passed to Control.Invoke or BeginInvoke.
    /// </summary>
    public delegate void DelegateCrossThread();
    public delegate void DelegateCrossThread2(bool force);
    public delegate void DelegateCrossThreadPost(int msgID);
}
