/*
 * Keeps an unsaved-changes flag for a user control and offers a colour picker that carries custom
 * colours over between calls.
 */
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using CommonSettings;
using FileHelpers;


namespace ControlLib
{
    [ComVisibleAttribute(false)]
    public class MCUserControl
    {
        private UserControl parent;
        /// <summary>
        /// Starts clean and changes only through SetDirty; calling SetDirty with no argument marks
        /// the control dirty.
        /// </summary>
        private bool dirty = false;

        public string SaveButtonText="";
        public string CancelButtonText="";

        public MCUserControl()
        {
        }

        public MCUserControl(UserControl data)
        {
            parent = data;
        }

        public bool IsDirty()
        {
            return dirty;
        }

        public void SetDirty()
        {
            SetDirty(true);
        }

        public void SetDirty(bool data)
        {
            dirty = data;
        }
        public static Color GetColor(Color data)
        {
            // Shows a colour dialog preset to the given colour. On OK it returns the chosen colour
            // and stores the dialog's custom colours in the static customColors, so later dialogs
            // in the process start with them. Any other result returns the input colour unchanged.
            Color returnColor = new Color();
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = data;
            colorDialog.CustomColors = customColors;
            DialogResult dr = colorDialog.ShowDialog();
            if (dr == DialogResult.OK)
            {
                customColors = colorDialog.CustomColors;
                returnColor = colorDialog.Color;
                return returnColor;
            }
            else
            {
                return data;
            }
        }
        public static int[] customColors =
            {	
					8388608,32768,16711680,255,10493992,16711935, 12632256,8421504, 16776705,  32896,     8421376,
					128,	 10494192,  65280,    0 };

    }

            }
