using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Unit of measure of a font, with the values of System.Drawing.GraphicsUnit.
    /// </summary>
    [ComVisible(false)]
    public enum GraphicsUnit
    {
        World = 0,
        Display = 1,
        Pixel = 2,
        Point = 3,
        Inch = 4,
        Document = 5,
        Millimeter = 6
    }
}
