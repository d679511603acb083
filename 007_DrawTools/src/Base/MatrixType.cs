using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// What a MatrixManager was last set up to do.
    /// </summary>
    [ComVisible(false)]
    public enum MatrixType
    {
        Rotate,
        Scale
    }
}
