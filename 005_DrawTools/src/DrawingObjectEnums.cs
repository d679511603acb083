/*
 * Declares the enumerations and three delegate types shared across the drawing tools, covering
 * tool choice, prompts, snapping, views, tasks, zoom, plotting and result codes. No member has an
 * explicit value, so each is numbered from zero in declaration order. An unassigned field or
 * default(T) of any of these types is therefore its first member. Some enums end with a counting
 * member whose value equals the number of members declared before it.
 */
using System;

using Base = JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Show and Hide values come in matching pairs for the same items. NoState, being first, is
    /// what an unassigned CutState holds.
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
    };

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

    public enum CutterTypes
    {
        Circular,
        Edged,
        Blade,
        Unknown
    }

    /// <summary>
    /// NoPrompt is zero, so an unset prompt means no prompt. Inserting a member anywhere but the
    /// end renumbers every member after it.
    /// </summary>
    public enum DGSToolPrompt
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
    /// Three delegate shapes are declared: no arguments, one bool, and one int. Any method with a
    /// matching signature and void return can be assigned.
    /// </summary>
    public delegate void DelegateCrossThread();
    public delegate void DelegateCrossThread2(bool force);
    public delegate void DelegateCrossThreadPost(int msgID);

    public enum DgsGridAlignment
    {
        NoAlignment,    // allow x,y any value
        BottomLeft,
        BottomCentre,
        BottomRight,
        CentreLeft,
        CentreCentre,
        CentreRight,
        TopLeft,
        TopCentre,
        TopRight
    }
    public enum DgsTaskType
    {
        NoTask,
        CutTask,
        DrawTask,
        TraceTask,
        WorkSetupTask,
        SettingsTask,
        RightClickSettingsTask,
        FileTask,
        MenuTask
    };

    public enum DgsViewType
    {
        NoView,
        CutDrawTraceView,
        WorkSetupView,
        SettingsView,
        MenuView
    };

    public enum DrawMenuType
    {
        NoMenu,
        ToolContextMenu
    }

    /// <summary>
    /// Members are split by two markers. Each tool declared before NumberOfDrawStaticTools has a
    /// lower value than it, and Modal and everything after it have higher values.
    /// NumberOfDrawTools, declared last, equals the count of members before it, both markers
    /// included.
    /// </summary>
    public enum DrawToolType
    {
        NoTool,
        FileOperations,
        LayerEdit,
        ViewSave,
        Pointer,
        Point,
        BearingIntersect,
        AngleDistance,
        Rectangle,
        Line,
        OffsetLine,
        Traverse,
        HalfAngle,
        SegmentLine,
        Arc2Point,
        Arc3Point,
        ArcCircle,
        SegmentArc,
        ArcTangent,
        ArcTangentOneLine,
        ArcLineIntersection,
        ArcArcIntersection,
        Polygon,
        Pencil,
        Text,
        Image,
        PointerZoomScale,
        QueryPoint,
        QueryLine,
        QueryOffset,
        QueryArc,
        QueryArcOffset,
        QueryArea,
        ShiftEntity,
        Localisation,
        TransformEntity,
        ScaleEntity,
        DrawClose,
        BuildContours,
        PlotWindow,
        MessageWindow,
        EraseObject,
        ChangeLayer,
        ChangeAttributes,
        Setout,
        LoadSavedViews,
        TrimExtendLine,
        TrimExtendArc,
        PointSelection,
        String,
        ToolsDataRecorder,
        EraseTriangle,
        OffsetPoint,
        OffsetPointBatch,
        OffsetParallelString,
        RotateEntity,
        ExportLandXML,
        SectionTool,
        ExportCSV,
        MirrorEntity,
        Chamfer,
        /// <summary>
        /// Inserting a tool above this line raises this marker's value and shifts every member
        /// below it. Any stored numeric tool value would change meaning as a result.
        /// </summary>
        NumberOfDrawStaticTools,
        // modal behavious, if any of the tools above NumberOfDrawStaticTools
        Modal,
        PointerZoomBox,
        PlotSettings,
        ToolsOptions,
        ToolsAddLinetype,
        ToolsAddSymbol,
        SaveSymbol,
        SaveLinestyle,
        SaveTitleBlock,
        EraseLayer,
        TerrainSettings,
        LayerChangeContext,
        TransformImage,
        GetSpecialName,
        EditDXFNames,
        Register,
        TipOfTheDay,
        ListSelection,
        StringOperation,
        LandXMLOpen,
        ViewSettings,
        DuplicatePoint,
        AsciiOpen,
        AnnotateOperation,
        AnnotationSettings,
        EraseAnnotationLayers,
        Keyboard,
        FileOpenWizard,
        EditPaste,
        CodeSettings,
        ToolBarEdit,
        FilePreview,
        DGSPlanEditor,

        /// <summary>
        /// Each member added above this one raises its value by one.
        /// </summary>
        NumberOfDrawTools
    }

    public enum ImageType
    {
        Normal,
        ConsoleBackground,
        ConsoleButton
    }

    public enum KeyboardItemType
    {
        Key_None,
        Key_Ignore,
        Key_LowerUpper,
        Key_Backspace,
        Key_Exit,
        Key_OK,
        Key_PlusMinus,
        Key_Character,
        Key_Clear
    }


    /// <summary>
    /// None is last, not first, so an unassigned PlotWindowOutputStyle is PrinterDirect rather than
    /// None.
    /// </summary>
    public enum PlotWindowOutputStyle
    {
        PrinterDirect,
        PrinterPreview,
        DXFFile,
        PDFFile,
        None        // to Clipboard
    }

    public enum PromptButtonType
    {
        Start,
        FirstPoint,
        Next,
        Done,
        Line,
        Arc,
        Close,
        Text01,
        Text02,
        /// <summary>
        /// CountItems is 9, the number of button kinds declared before it, so it can size an array
        /// with one slot per button.
        /// </summary>
        CountItems
    }

    /// <summary>
    /// Ok is zero, so an unassigned SaveTTLReturns reads as success, not as a failure.
    /// </summary>
    public enum SaveTTLReturns
    {
        Ok,
        BadIP,
        LocationIPWrong,
        IPMoveRequired
    }
    public enum SelectionByMouseMode
    {
        None,
        NetSelection,
        Move,
        Size
    }

    public enum SetState
    {
        NoState,
        RebuildLayersOrBitmaps,
        ToolsNotAvailable,
        ResetMouseRefresh,
        MandrelCutterRefresh,
        RefreshActiveTool,
        PostDelayedCommandsAndRefresh,
        PrinterTest
    };

    /// <summary>
    /// Combined snap modes are separate sequential members, not bit flags, so they cannot be joined
    /// with a bitwise or.
    /// </summary>
    public enum SnapTypeAllowed
    {
        NoSnap,
        PointSnap,
        GridSnap,
        LineSnap,
        ArcSnap,
        AllLinesSnap,
        StringSnap,
        StringArcLineSnap,
        PointAndLineSnap,
        PointAndArcSnap,
        PointArcLineSnap,
        PointAndAllLinesSnap,
        PointAndStringSnap,
        TextSnap,
        ImageSnap,
        AllEntitiesSnap
    }

    /// <summary>
    /// JobExtents is first, so an unassigned ZoomScaleType means JobExtents.
    /// </summary>
    public enum ZoomScaleType
    {
        JobExtents,
        PointNoGiven,
        ViewCenter,
        LastTouchPoint,
        LastTouchPointWheel,
        CenterPointWheel,
        RandomPoint
    };

}
