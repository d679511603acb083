using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Rotation and flip of an image, with the values of System.Drawing.RotateFlipType.
    /// </summary>
    [ComVisible(false)]
    public enum RotateFlipType
    {
        RotateNoneFlipNone = 0,
        Rotate90FlipNone = 1,
        RotateNoneFlipXY = 2,
        Rotate270FlipNone = 3
    }
}
