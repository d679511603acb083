using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Tool tip that, with OwnerDraw set, paints itself with a coloured border and, with AutoSize
    /// off, keeps the fixed Size given.
    /// </summary>
    public class CustomizedToolTip : ToolTip
    {
        #region Fields

        private bool autoSize = true;
        private Size size = new Size(300, 100);
        private Color borderColor = Color.Black;

        #endregion Fields

        #region Constructors

        public CustomizedToolTip()
        {
            Popup += new PopupEventHandler(CustomizedToolTip_Popup);
            Draw += new DrawToolTipEventHandler(CustomizedToolTip_Draw);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// When true the tip takes the size of its text; when false it takes Size.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoSize
        {
            get { return autoSize; }
            set { autoSize = value; }
        }

        public Size Size
        {
            get { return size; }
            set { size = value; }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        #endregion Properties

        #region Methods

        private void CustomizedToolTip_Popup(object sender, PopupEventArgs e)
        {
            if (OwnerDraw && !autoSize)
                e.ToolTipSize = size;
        }

        private void CustomizedToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            using (Pen pen = new Pen(borderColor, 2))
            {
                e.Graphics.DrawRectangle(pen, 1, 1, e.Bounds.Width - 2, e.Bounds.Height - 2);
            }
            Rectangle textArea = Rectangle.Inflate(e.Bounds, -4, -4);
            TextRenderer.DrawText(e.Graphics, e.ToolTipText, e.Font, textArea, ForeColor,
                TextFormatFlags.WordBreak | TextFormatFlags.Left | TextFormatFlags.Top);
        }

        #endregion Methods
    }
}
