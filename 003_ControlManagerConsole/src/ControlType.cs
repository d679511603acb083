/*
 * Control kinds 0 to 3. ButtonMenu (0) gives layouts command-based names in
 * ControlLayout.FullName.
 */
namespace ControlManagerConsole
{
    public enum ControlType
    {
        ButtonMenu = 0,
        ButtonGoForward = 1,
        ButtonGoBackward = 2,
        ButtonOk = 3
    }
}
