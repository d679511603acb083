using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ControlLib
{
    /// <summary>
    /// Summary description for LayerToolStripButton.
    /// </summary>
    /// 
    public class LayerToolStripButton : System.Windows.Forms.ToolStripButton
    {
        /// <summary>
        /// These are plain fields read only by OnPaint. Changing them does not repaint the button,
        /// so the caller must invalidate it.
        /// </summary>
        public Color    LayerColor = Color.Black;
        public long    layerID = -1;
        public bool    frozen = false;

        public LayerToolStripButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// base.OnPaint is never called, so this draws the whole button. With empty Text nothing is
        /// painted, not even the background.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                Font itemFont = Font;
                Point point = new Point(0, 0);
                    point.X += 12;
                Point frozenIconPos = new Point(7, 2);
                // Moves the swatch down from the top: Height 24 gives offset 5. The frozen icon
                // stays at a fixed Y + 2.
                int   offset = (Bounds.Height/2)- 7;
                // define bounding rectangle for fill area
                Rectangle fillArea = new Rectangle(new Point(2, offset),
                                                    new Size(8, 8));
                // Parent is dereferenced, so the button must be on a ToolStrip when it paints. Its
                // renderer draws the background, so hover and pressed states look like the other
                // buttons.
                this.Parent.Renderer.DrawButtonBackground(new ToolStripItemRenderEventArgs(e.Graphics, this));
                using (Brush stringBrush = new SolidBrush(ForeColor))
                {
                    using (Brush layerColorBrush = new SolidBrush(
                    LayerColor))
                    {
                        e.Graphics.DrawString(Text, itemFont, stringBrush, point);
                        e.Graphics.FillRectangle(layerColorBrush, fillArea);
                        if (frozen)
                            e.Graphics.DrawImage(ControlLib.Properties.Resources.Frozen, frozenIconPos);
                    }
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

    } // LayerToolStripButton
}
