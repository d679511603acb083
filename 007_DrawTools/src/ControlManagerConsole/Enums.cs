/*
 * Numbers the buttons, menus and prompts of a touch menu system, so each can be identified by a
 * single integer. Enums whose names end in a number mostly keep their members in that hundred,
 * such as MainMenu100 at 101 to 110. AvailableMenuItems lists those blocks from 100 to 900.
 * Several context-menu enums reuse Common900's numbers, so a bare integer identifies a member only
 * together with its enum type.
 */
namespace ControlManagerConsole
{
    /// <summary>
    /// Every member is a multiple of 100, so value / 100 gives 1 to 9 (Cut 600 gives 6). No member
    /// is 0, so the default value is unnamed.
    /// </summary>
    public enum AvailableMenuItems
    {
        MainMenu = 100,
        WorkSetupMenu = 200,
        SettingsMenu = 300,
        Trace = 400,
        Draw = 500,
        Cut = 600,
        NewDrawing = 700,
        FiledDrawings = 800,
        Standby = 900
    }

    /// <summary>
    /// Runs start at explicit values and count up by one: 900 to 905, A_Rename 911 to D_Delete 914,
    /// 920 and 921, the MoveDrawing run 930 to 935, 940 to Lines2 951, and 995 to 998.
    /// </summary>
    public enum Common900
    {
        Prompts = 900,
        Next,
        Done,
        Line,
        Arc,
        Close,

        A_Rename = 911,
        B_Copy,
        C_Move,
        D_Delete,

        Entity_Copy = 920,
        Entity_Paste,

        MoveDrawing_NEL = 930,
        MoveDrawing_NEM,
        MoveDrawing_NES,
        MoveDrawing_SWL,
        MoveDrawing_SWM,
        MoveDrawing_SWS,

        CircleTraceBackground = 940,
        LineArcTraceBackground,
        ArcDrawMidBackground,
        ArcDrawEndBackground,
        TraceArcMid,
        TraceArcEnd,
        TraceLineEnd,
        LineArcCloseTraceBackground,
        NextVertextPointBackground,
        FirstPointPrompt,
        More,
        Lines2,

        RightClickOptionsDown = 995,
        RightClickOptionsDownLatched,
        RightClickOptionsSide,
        RightClickOptionsSideLatched,
        /// <summary>
        /// Every More_Menus member of the DrawTraceContextMenu enums is also 9999, so integer
        /// comparisons treat them all as equal.
        /// </summary>
        RightClickOptionsNextMenu = 9999
    }

    public enum ControlAlignment
    {
        Left,
        Centre,
        Right,
        LeftIndent
    }

    public enum ControlSubType
    {
        ButtonUp = 10,
        ButtonDown
    }

    public enum ControlType
    {
        ButtonMenu,
        ButtonGoForward,
        ButtonGoBackward,
        ButtonOk
    }

    /// <summary>
    /// Draw_Copy 920 and Draw_Paste 921 equal Common900.Entity_Copy and Entity_Paste as integers.
    /// </summary>
    public enum DrawTraceContextMenu900920
    {
        Draw_Copy = 920,
        Draw_Paste,
        Draw_Move,
        View_Grid,
        More_Menus = 9999
    }

    public enum DrawTraceContextMenu900925
    {
        Snaps = 925,
        Rotate_Horizontal,
        Rotate_By,
        Image_Scale,
        More_Menus = 9999
    }

    /// <summary>
    /// Starts at 936, after Common900's MoveDrawing run ends at 935, so those values do not
    /// overlap.
    /// </summary>
    public enum DrawTraceContextMenu900930
    {
        Segment_Equal = 936,
        Segment_Distance,
        Mirror,
        Mirror_Plus,
        More_Menus = 9999
    }

    /// <summary>
    /// Members count up by one from 401 to DrawSegmentEqual 476, so inserting one mid-list shifts
    /// every later value and changes any stored numbers.
    /// </summary>
    public enum DrawandTraceMenu400
    {
        DrawTraceRect = 401,
        DrawTraceLine,
        DrawTraceCircle,
        DrawTraceRotate,
        DrawTracePolyline,
        DrawTraceDrawPoint,
        DrawTraceDrawMoveP2P,
        DrawTracePCD,
        DrawTraceArc,
        DrawTracePolygon,
        DrawTraceUndo,
        DrawTraceRedo,
        DrawTraceTrim,
        DrawTraceDelete,
        DrawTraceDimension,
        DrawTraceRadius,
        DrawTraceArcLine,
        DrawTracePoint,
        DrawTracePointNotMandrel,
        DrawTraceProfile,
        DrawTraceAdvanced,
        DrawTraceMouse,
        DrawTraceMandrelNotPoint,
        DrawTraceZoom100,
        DrawTraceZoomPlus,
        DrawTraceZoomMinus,
        DrawTraceButtonSave,
        DrawTraceButtonClear,
        DrawTraceButtonDone,
        DrawTraceButtonExit,
        DrawTraceButtonExitLarge,
        DrawTraceCircleYellow,
        DrawTraceViewExtents,
        CutIndicatorScale,
        DrawTraceButtonSaveLarge,
        DrawTraceX,
        DrawTraceY,
        DrawModify,
        DrawExtend,
        DrawTraceZ,
        EdgeFinderDiameter,
        QueryBearing,
        QueryDistance,
        QueryDistanceX,
        QueryDistanceY,
        QueryDistanceZ,
        CutterDiameter,
        OffsetDistance,
        CutterLatheRPM,
        FlipSide,
        ReadoutSettings,
        RotateButtonCut,
        DrawTraceChamfer,
        ReadoutSettingsMCT,
        MergeDataMCT,
        ArcArcInt,
        QueryArea,
        PlotWindow,
        CutCrashArrow,
        CutArrow,
        CutIndicatorPlus,
        CutIndicatorFeint,
        CutCircleRing,
        CutCircleScale,
        CutScaleGraduations,
        CutScalePointer,
        CutScalePointerOver,
        CutMoveDrawing,
        CutIndicatorMinus,
        HeadingTrace,
        HeadingDraw,
        HeadingCut,
        CutStationLengthReadout,
        CutStationWidthReadout,
        DrawSegment,
        DrawSegmentEqual,

        /// <summary>
        /// 481 and 498 lie past the last sequential member (476), so they alias no other member;
        /// 477 to 480 have no name.
        /// </summary>
        CutDrawTraceZoomStart = 481,
        CutDrawTraceZoomEnd = 498
    }

    public enum DrawandTraceMenu500
    {
        DrawRotateTo = 501,
        DrawPaste,
        DrawCopy,
        DrawRotateBy,
        DrawMove,
        DrawMirror,
        DrawMirrorCopy,
        ImageGeoRefImage,
        GridOnOff,
        SnapsOnOff
    }

    /// <summary>
    /// Shares 911 to 913 with Common900; E_Show_Backups is 915 and F_Delete is 917, so 914 and 916
    /// are unnamed here.
    /// </summary>
    public enum FileOpenContextMenu900910
    {
        A_Rename = 911,
        B_Copy,
        C_Move,
        E_Show_Backups = 915,
        F_Delete = 917
    }

    /// <summary>
    /// Only the ends of each span are named: 131 to 142, Folder01 161 to Folder06 166, and 171 to
    /// 182. A cast such as 135 is valid but unnamed, so Enum.IsDefined returns false and ToString
    /// gives "135".
    /// </summary>
    public enum FileStorage150
    {
        Graphics01 = 131,
        Graphics12 = 142,
        None = 150,
        Background,
        ButtonUp,
        ButtonDown,
        OpenFileNow,
        Folder01 = 161,
        Folder06 = 166,
        Highlight = 168,
        File01 = 171,
        File12 = 182
    }

    /// <summary>
    /// None is 0, the default value, and the buttons follow at 201 to 205.
    /// </summary>
    public enum JobSetupMCTouch200
    {
        None = 0,
        SetupButtonInDraw = 201,
        ViewSettingsInDraw,
        LayerSettingsInDraw,
        DrawSettingsInDraw,
        PlotSettingsInDraw
    }

    /// <summary>
    /// Groups start at 800, 810, 820 and 830; None is 0, and ButtonToolWear is 8341, outside that
    /// range.
    /// </summary>
    public enum Keyboard800
    {
        None = 0,
        Background = 800,
        LowerCase,
        UpperCase,
        NumberPadStandard,
        NumberPadInput1,

        SmallButtonKeyBoard = 810,
        LargeButtonKeyBoard,
        SmallButtonNumberPad = 820,
        LargeButtonNumberPad,

        MoveMenuOverlay = 830,
        MoveMenuBack,
        MoveMenuDone,
        MoveMenuNewZero,
        MoveMenuMoveDrawing,
        /// <summary>
        /// The explicit 836 leaves 835 unnamed; the twelve arrows after MoveMenuAxisEW then take
        /// 841 to 852.
        /// </summary>
        MoveMenuSwitchMove = 836,
        MoveMenuSwitchArrow,
        MoveMenuText01,
        MoveMenuAxisNS,
        MoveMenuAxisEW,

        MoveArrowN_L_M,
        MoveArrowN_M_M,
        MoveArrowN_S_M,
        MoveArrowE_L_M,
        MoveArrowE_M_M,
        MoveArrowE_S_M,
        MoveArrowS_L_M,
        MoveArrowS_M_M,
        MoveArrowS_S_M,
        MoveArrowW_L_M,
        MoveArrowW_M_M,
        MoveArrowW_S_M,

        /// <summary>
        /// Each _I arrow is its _M counterpart plus 20, for example MoveArrowN_L_M 841 and
        /// MoveArrowN_L_I 861.
        /// </summary>
        MoveArrowN_L_I = 861,
        MoveArrowN_M_I,
        MoveArrowN_S_I,
        MoveArrowE_L_I,
        MoveArrowE_M_I,
        MoveArrowE_S_I,
        MoveArrowS_L_I,
        MoveArrowS_M_I,
        MoveArrowS_S_I,
        MoveArrowW_L_I,
        MoveArrowW_M_I,
        MoveArrowW_S_I,

        ButtonToolWear = 8341
    }

    /// <summary>
    /// D_Edit is 914, the same integer as Common900.D_Delete; F_Delete 917 equals
    /// FileOpenContextMenu900910.F_Delete.
    /// </summary>
    public enum LatheToolContextMenu900910
    {
        A_Rename = 911,
        B_Copy,
        C_Move,
        D_Edit,
        G_New = 916,
        F_Delete
    }

    /// <summary>
    /// Standby is explicitly 110, leaving 109 unnamed after NewDrawingRename 108.
    /// </summary>
    public enum MainMenu100
    {
        WorkSetup = 101,
        FiledDrawings,
        Draw,
        Cut,
        Trace,
        Settings,
        NewDrawingClose,
        NewDrawingRename,
        Standby = 110
    }

    /// <summary>
    /// On and Off settings sit in adjacent pairs, for example InvertXAxis_On 351 and
    /// InvertXAxis_Off 352; the languages run from LangAU 361 to LangDE 366.
    /// </summary>
    public enum SettingsMenu300
    {
        None = 300,
        SettingsButtonLanguage1 = 311,
        SettingsButtonLanguage2,
        SettingsButtonMetric = 320,
        SettingsButtonImperial,
        SettingsButtonDecimalsM3 = 323,
        SettingsButtonDecimalsM4,
        SettingsButtonDecimalsI4,
        SettingsButtonDecimalsI5,
        SettingsButtonCutOn = 328,
        SettingsButtonCutOff,
        SetCommsOff,
        SetCommsUSB,
        SetCommsBT,
        SetLicence,
        SettingsLinearScales = 340,
        Axis_XY,
        Axis_XZ,
        Axis_YZ,
        Axis_ZX,
        ZAxis_On,
        ZAxis_Off,
        InvertXAxis_On = 351,
        InvertXAxis_Off,
        InvertYAxis_On,
        InvertYAxis_Off,
        InvertZAxis_On,
        InvertZAxis_Off,
        InputXAxis,
        InputYAxis,
        InputZAxis,
        LangAU = 361,
        LangIT,
        LangES,
        LangUS,
        LangCH,
        LangDE
    }

    public enum WorkSetupCalculationType
    {
        None,
        SetupPoint,
        LastBearing
    }

    /// <summary>
    /// TextPrompt90 to TextPrompt99 are 290 to 299, so each prompt value is 200 plus its two-digit
    /// suffix; None is 0.
    /// </summary>
    public enum WorkSetupMenu200
    {
        None = 0,
        WorkSetupCircle = 210,
        WorkSetupXY = 220,
        WorkSetupLatheRef,
        WorkSetupLatheTool,
        WorkSetupLatheOffset,
        WorkSetupStraight = 230,
        ArrowN,
        ArrowE,
        ArrowS,
        ArrowW,
        WorkPiece,
        WorkSetupAngle = 240,
        WorkPieceVertical,
        WorkPieceHorizontal,
        ArrowNDouble,
        ArrowEDouble,
        ArrowSDouble,
        ArrowWDouble,
        SetupDone2,
        WorkSetupSaw1 = 251,
        WorkSetupSaw2 = 254,
        HorzMidButton = 260,
        VertMidButton,
        ResetButtonX,
        ResetButtonY,
        LatheFreezeButton,
        LatheFreezeISymbol,
        LatheXButton,
        CurrentTool,
        HorzLine = 270,
        VertLine,
        HorzLineMid,
        VertLineMid,
        ReadoutHighlightX,
        ReadoutHighlightY,
        CircleTouchNumber,
        CircleNoArrowMessage,
        SetupBackground = 280,
        SetupTitle,
        SetupExit,
        SetupBack,
        ISymbol,
        SetupDone,
        MidButtonHelp,
        SetupCircleTitle,
        SetupCircleNext,
        TextPrompt90 = 290,
        TextPrompt91,
        TextPrompt92,
        TextPrompt93,
        TextPrompt94,
        TextPrompt95,
        TextPrompt96,
        TextPrompt97,
        TextPrompt98,
        TextPrompt99
    }
}
