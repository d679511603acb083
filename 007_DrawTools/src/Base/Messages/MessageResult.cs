using System.Runtime.InteropServices;

namespace Base.Messages
{
    /// <summary>
    /// Answer of a message box or dialog. The values are the Win32 ones that MessageBox returns
    /// (6 yes, 7 no, 2 cancel), the same as System.Windows.Forms.DialogResult.
    /// </summary>
    [ComVisible(false)]
    public enum MessageResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Ignore = 5,
        Yes = 6,
        No = 7
    }
}
