/*
 * Button state values: 10 for up and 11 for down.
 */
namespace ControlManagerConsole
{
    public enum ControlSubType
    {
        ButtonUp = 10,
        ButtonDown = 11,
    }
}
