/*
 * Context menu values 936–939, plus More_Menus at 9999.
 */
namespace ControlManagerConsole
{
    public enum DrawTraceContextMenu900930
    {
        Segment_Equal = 936,
        Segment_Distance = 937,
        Mirror = 938,
        Mirror_Plus = 939,
        More_Menus = 9999
    }
}
