namespace ControlManagerConsole
{
}
