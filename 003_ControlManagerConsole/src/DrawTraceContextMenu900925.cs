/*
 * Context menu values 925–928, plus More_Menus at 9999.
 */
namespace ControlManagerConsole
{    
    public enum DrawTraceContextMenu900925
    {
        Snaps = 925,
        Rotate_Horizontal = 926,
        Rotate_By = 927,
        Image_Scale = 928,
        More_Menus = 9999
    }
}
