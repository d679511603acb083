using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Keys of the brushes in BrushManager; the brush array holds the brush colour only.
    /// </summary>
    [ComVisible(false)]
    public enum MCBrush
    {
        BrushColor
    }
}
