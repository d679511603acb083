/*
 * Context menu values 920–923, plus More_Menus at 9999.
 */
namespace ControlManagerConsole
{
    public enum DrawTraceContextMenu900920
    {
        Draw_Copy = 920,
        Draw_Paste = 921,
        Draw_Move = 922,
        View_Grid = 923,
        More_Menus = 9999
    }
}
