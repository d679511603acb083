/*
 * File-storage identifiers from 131 to 182. Only the first and last of each numbered run, such as
 * File01 and File12, are named.
 */
namespace ControlManagerConsole
{
    public enum FileStorage150
    {
        Graphics01 = 131,
        Graphics12 = 142,

        None = 150,
        Background = 151,
        ButtonUp = 152,
		ButtonDown = 153,
        OpenFileNow = 154,

        Folder01 = 161,
        Folder06 = 166,

        Highlight = 168,

        File01 = 171,
        File12 = 182
    }
}
