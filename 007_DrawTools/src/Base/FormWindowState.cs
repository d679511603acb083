using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Window state of a form, with the values of System.Windows.Forms.FormWindowState, as stored
    /// by the form properties.
    /// </summary>
    [ComVisible(false)]
    public enum FormWindowState
    {
        Normal = 0,
        Minimized = 1,
        Maximized = 2
    }
}
