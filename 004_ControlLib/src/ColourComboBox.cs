/*
 * Shows a drop-down list of colours and draws each ListColour item itself as a small filled swatch
 * followed by its long name. The constructor switches the box to fixed-height owner drawing and
 * hooks comboBox_DrawItem, which handles every item paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;
using ControlBase;

namespace ControlLib
{
    public class ColourComboBox : System.Windows.Forms.ComboBox
    {
        private System.ComponentModel.IContainer components = null;

        public ColourComboBox() : base()
        {
            InitializeComponent();

            // OwnerDrawFixed makes the DrawItem handler responsible for painting every item at one
            // shared height.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.FormattingEnabled = true;
            this.DrawItem += new DrawItemEventHandler(comboBox_DrawItem);
        }

        /// <summary>
        /// Items must hold only ListColour objects, because any other item makes the cast throw.
        /// The background is painted only while the box is enabled, and the focus rectangle is
        /// drawn in every case.
        /// </summary>
        void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Draw the default background
            if (this.Enabled)
                e.DrawBackground();

            // The Items collection contains ListColour objects
            if ((e.Index > -1) && (Items != null) && (Items.Count > 0))
            {
                ListColour aListColour = (ListColour)Items[e.Index];
                if (aListColour != null)
                {
                    Font useFont = e.Font;

                    // Two leading spaces, on top of the 10-pixel offset, keep the name clear of
                    // the 8-pixel swatch at X + 2.
                    String longName = "  " + aListColour.LongName;

                    Point useLocation = new Point(e.Bounds.X, e.Bounds.Y);
                    useLocation.X += 10;

                    Rectangle rectangle = new Rectangle(new Point(e.Bounds.X + 2, e.Bounds.Y + 2), new Size(8, 8));

                    Base.Drawing.Color useBaseColour = aListColour.GetColour();
                    int argb = useBaseColour.ToArgb();
                    // Converts the item's colour to a System.Drawing colour for the swatch brush.
                    System.Drawing.Color useColour = Base.Drawing.ColorTools.FromBaseColor(useBaseColour);

                    // Draw the text on the ComboBox from the Items collection
                    using (Brush brush = new SolidBrush(e.ForeColor))
                    {
                        using (Brush useBrush = new SolidBrush(useColour))
                        {
                            // Both brushes are created for each item and disposed by the using
                            // blocks once it is painted.
                            e.Graphics.DrawString(longName, useFont, brush, useLocation);

                            e.Graphics.FillRectangle(useBrush, rectangle);
                        }
                    }
                }
            }

            e.DrawFocusRectangle();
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
    }

}
