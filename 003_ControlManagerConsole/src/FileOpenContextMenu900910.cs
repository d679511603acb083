/*
 * File context menu values from 911 to 917, with no members at 914 or 916.
 */
namespace ControlManagerConsole
{
    public enum FileOpenContextMenu900910
    {
        A_Rename = 911,
        B_Copy = 912,
        C_Move = 913,
        E_Show_Backups = 915,
        F_Delete = 917
    }
}
