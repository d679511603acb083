using System.Runtime.InteropServices;

namespace Base.Messages
{
    /// <summary>
    /// Buttons of a message box shown by Base.MessageBox.Show.
    /// </summary>
    [ComVisible(false)]
    public enum MessageType
    {
        Standard,
        YesNo,
        YesNoCancel,
        OkCancel
    }
}
