/*
 * Context menu values 911 to 917, with no member at 915.
 */
namespace ControlManagerConsole
{
    public enum LatheToolContextMenu900910
    {
        A_Rename = 911,
        B_Copy = 912,
        C_Move = 913,
        D_Edit = 914,
        G_New = 916,
        F_Delete = 917
    }
}
