/*
 * A toolbar button that stands for a drawing layer. Besides its text, it paints a small square in
 * the layer's colour and, when the layer is frozen, a frozen icon. LayerColor, layerID and frozen
 * are public fields set by callers, and of these only LayerColor and frozen affect painting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ControlLib
{
    [ComVisibleAttribute(false)]
    public class LayerToolStripButton : System.Windows.Forms.ToolStripButton
    {
        #region New Stuff
        public Color LayerColor = Color.Black;
        public long layerID = -1;
        public bool frozen = false;
        #endregion
        private System.ComponentModel.IContainer components = null;

        public LayerToolStripButton()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is painted when Text is empty, not even the background. The parent strip's
            // renderer draws the background first, so the text, swatch and icon appear on top of
            // it.
            if (!String.IsNullOrEmpty(this.Text))
            {
                Font _Font = Font;
                Point _Point = new Point(0, 0);
                _Point.X = _Point.X + 12;
                Point iconPoint = new Point(7, 2);
                // The 8x8 swatch sits at x=2 with its top 7 pixels above the vertical middle, so
                // on a 22-pixel-high button it starts at y=4. The text starts at x=12, to the
                // right of the swatch.
                int colorTop = Bounds.Height / 2 - 7;
                Rectangle ColorRect = new Rectangle(new Point(2, colorTop), new Size(8, 8));

                this.Parent.Renderer.DrawButtonBackground(new ToolStripItemRenderEventArgs(e.Graphics, this));

                using (Brush b = new SolidBrush(ForeColor))
                {
                    using (Brush c = new SolidBrush(LayerColor))
                    {
                        e.Graphics.DrawString(Text, _Font, b, _Point);
                        e.Graphics.FillRectangle(c, ColorRect);
                        if (frozen)
                        {
                            e.Graphics.DrawImage(Properties.Resources.Frozen,iconPoint);
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }// LayerToolStripButton

}// ControlLib
