/*
 * Alignment options numbered 0 to 3 for positioning controls.
 */
namespace ControlManagerConsole
{
    public enum ControlAlignment
    {
        Left = 0,
        Centre = 1,
        Right = 2,
        LeftIndent = 3
    }
}
