using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Summary description for LayerComboBox.
    /// </summary>
    public class LayerComboBox : DelayComboTextBox
    {

        #region Methods

        /// <summary>
        /// Owner drawn, so every item must be a ListLayer; the cast in DrawItem throws for any
        /// other item type.
        /// </summary>
        public LayerComboBox()
        {
            InitializeComponent();

            // 
            // LayerComboBox
            // 
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.FormattingEnabled = true;

            DrawItem += new DrawItemEventHandler(comboBox_DrawItem);
        }

        private void comboBox_DrawItem(Object sender, DrawItemEventArgs e)
        {
            // The background is drawn only while enabled, so a disabled box shows no selection
            // highlight.
            if (this.Enabled)
                e.DrawBackground();

            // Index -1 is drawn when there is no current item; only the background is painted
            // then.
            if (e.Index > -1 && Items != null && Items.Count > 0)
            {
                ControlBase.ListLayer layer = (ControlBase.ListLayer)Items[e.Index];
                if (layer != null)
                {
                    Font itemFont = e.Font;
                    bool disposeFont = false;

                    string item_name;
                    // If a Layer is active, display it with bold formatting
                    if (layer.Active)
                    {
                        // Create and use a bold version of the font
                        disposeFont = true;
                        // This font is created for each item, so it is disposed after drawing.
                        // e.Font belongs to the caller and is never disposed.
                        itemFont = new Font(e.Font, FontStyle.Bold);
                        item_name = "  " + layer.LayerName;
                    }
                    else
                        item_name = "  " + layer.LayerName;

                    // Find the point on which to draw the entity name - offset by 10
                    Point point = new Point(e.Bounds.X, e.Bounds.Y);
                    // Layout per item: an 8x8 colour swatch at (2,2), the frozen icon at (7,2)
                    // over the swatch's right half, and text from x 10. The two leading spaces in
                    // the name push the text further right.
                    point.X += 10;
                    Point frozenIconPos = new Point(e.Bounds.X + 7, e.Bounds.Y + 2);

                    // define bounding rectangle for fill area
                    Rectangle fillArea = new Rectangle(
                        new Point(e.Bounds.X + 2, e.Bounds.Y + 2),
                        new Size(8, 8));

                    // draw the Name of the entity
                    using (Brush stringBrush = new SolidBrush(e.ForeColor))
                    {
                        using (Brush layerColorBrush = new SolidBrush(Base.Drawing.ColorTools.FromBaseColor(layer.LayerColor)))
                        {
                            e.Graphics.DrawString(item_name, itemFont, stringBrush, point);
                            e.Graphics.FillRectangle(layerColorBrush, fillArea);
                            if (layer.Frozen)
                                e.Graphics.DrawImage(ControlLib.Properties.Resources.Frozen, frozenIconPos);
                        }
                    }

                    // Cleanup
                    if (disposeFont)
                        itemFont.Dispose();
                }
            }
        }
        #endregion

        #region Designer generated code

        /// <summary> 
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
