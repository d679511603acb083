/*
 * Keeps a dirty flag for a hosted UserControl and provides a color picker whose custom palette is
 * shared by every caller.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ControlLib
{
    public class MCUserControl
    {
        UserControl parent;
        bool dirty = false;

        /// <summary>
        /// Static, so one palette serves all callers; GetColor seeds each ColorDialog with it and
        /// replaces it with the dialog's custom colors after every OK.
        /// </summary>
        public static int[] customColors = { 0x800000, 0x008000, 0xff0000, 0x0000ff,
			0xa02028, 0xff00ff, 0xc0c0c0, 0x808080, 0xfffe01, 0x008080,
			0x808000, 0x000080, 0xa020f0, 0x00ff00, 0x000000 };
        public string SaveButtonText = "";
        public string CancelButtonText = "";

        public MCUserControl() { }

        public MCUserControl(UserControl data) {
            parent = data;
        }

        public bool IsDirty() { return dirty; }
        public void SetDirty() { SetDirty(true); }
        public void SetDirty(bool data) { dirty = data; }

        public static Color GetColor(Color data)
        {
            Color retVal = new Color();
            ColorDialog cd = new ColorDialog();
            cd.Color = data;
            cd.CustomColors = customColors;
            DialogResult result = cd.ShowDialog();
            if (result == DialogResult.OK) {
                customColors = cd.CustomColors;
                retVal = cd.Color;            
                return retVal;
            }
            // On Cancel or any other result, the caller's color comes back unchanged and the
            // palette stays as it was.
            return data;
        }

    }
}
