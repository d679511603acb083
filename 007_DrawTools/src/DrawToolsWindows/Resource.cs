using System.Drawing;

namespace DrawToolsWindows
{
    /// <summary>
    /// The images the Windows layer puts on its own buttons. The art is not in the tree: each is a
    /// blank, transparent placeholder of the button's size.
    /// </summary>
    internal static class Resource
    {
        /// <summary>
        /// The tools menu button at the bottom right of the input forms (17 x 17).
        /// </summary>
        internal static Bitmap ToolsMenuIcon
        {
            get { return new Bitmap(17, 17); }
        }

        /// <summary>
        /// The close button of the point entry panel.
        /// </summary>
        internal static Bitmap CloseFormButton
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
