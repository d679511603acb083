/*
 * Identifiers in the 900 range that are shared across menus. The values are grouped in blocks by
 * tens: 900–905, 911–914, 920–921, 930–935, 940–951 and 995–998. RightClickOptionsNextMenu at 9999
 * is the one member outside that range.
 */
namespace ControlManagerConsole
{
    public enum Common900
    {
        Prompts = 900,
        Next = 901,
        Done = 902,
        Line = 903,
        Arc = 904,
        Close = 905,
        A_Rename = 911,
        B_Copy = 912,
        C_Move = 913,
        D_Delete = 914,
        Entity_Copy = 920,
        Entity_Paste = 921,
        MoveDrawing_NEL = 930,
        MoveDrawing_NEM = 931,
        MoveDrawing_NES = 932,
        MoveDrawing_SWL = 933,
        MoveDrawing_SWM = 934,
        MoveDrawing_SWS = 935,
        CircleTraceBackground = 940,
        LineArcTraceBackground = 941,
        ArcDrawMidBackground = 942,
        ArcDrawEndBackground = 943,
        TraceArcMid = 944,
        TraceArcEnd = 945,
        TraceLineEnd = 946,
        LineArcCloseTraceBackground = 947,
        NextVertextPointBackground = 948,
        FirstPointPrompt = 949,
        More = 950,
        Lines2 = 951,
        RightClickOptionsDown = 995,
        RightClickOptionsDownLatched = 996,
        RightClickOptionsSide = 997,
        RightClickOptionsSideLatched = 998,
        /// <summary>
        /// 9999 is also the value of More_Menus in each DrawTraceContextMenu enum.
        /// </summary>
        RightClickOptionsNextMenu = 9999
    }
}
