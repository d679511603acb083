using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Summary description for LayerListBox.
    /// </summary>
    public class LayerListBox : ListBox
    {
        #region Methods

        public LayerListBox()
        {
            InitializeComponent();
            // Owner drawn, so every item must be a ListLayer; the cast in DrawItem throws
            // otherwise.
            DrawMode = DrawMode.OwnerDrawFixed;
            this.FormattingEnabled = true;

            DrawItem += new DrawItemEventHandler(listcomboBox_DrawItem);
        }

        private void listcomboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (this.Enabled)
                e.DrawBackground();

            if (e.Index > -1 && Items != null && Items.Count > 0)
            {
                ControlBase.ListLayer layer = (ControlBase.ListLayer)Items[e.Index];
                if (layer != null)
                {
                    // Find whether this item is currently selected
                    bool is_selected = SelectedItems.Contains(layer) ||
                                        SelectedIndices.Contains(e.Index);

                    Font itemFont = e.Font;
                    bool disposeFont = false;

                    string item_name;
                    bool   has_image = false;

                    // If a Layer is active, display it with bold formatting
                    if (layer.Active)
                    {
                        // Create and use a bold version of the font
                        disposeFont = true;
                        // Created for each item and disposed after drawing; e.Font is never
                        // disposed.
                        itemFont = new Font(e.Font, FontStyle.Bold);
                        item_name = "  " + layer.LayerName;
                    }
                    else 
                        item_name = "  " + layer.LayerName;
                    
                    // Find the point on which to draw the entity name - offset by 15
                    Point point = new Point(e.Bounds.X + 15, e.Bounds.Y);
                    Point frozenIconPos = new Point(e.Bounds.X + 7, e.Bounds.Y + 2);
                    Point imagePos = new Point(e.Bounds.X + 13, e.Bounds.Y);
                    // define bounding rectangle for fill area
                    Rectangle fillArea = new Rectangle (
                                                new Point(e.Bounds.X + 2, e.Bounds.Y + 2),
                                                new Size(8,8));
                    // Determine if image used by second field
                    // Need to do this because the string below uses it.
                    if (layer.GetImage() != null)
                        has_image = true;

                    // If there is an image (indicating the entity is a collection type),
                    // increase the offset so the name of the item appears to be indented
                    if (layer.OffsetForImage)
                        point.X += 15;

                    // draw the Name of the entity
                    using (Brush stringBrush = new SolidBrush(e.ForeColor))
                    {
                        using (Brush layerColorBrush = new SolidBrush(
                            Base.Drawing.ColorTools.FromBaseColor(layer.LayerColor)))
                        {

                            e.Graphics.DrawString(item_name, itemFont, stringBrush, point);
                            e.Graphics.FillRectangle(layerColorBrush, fillArea);
                            if (layer.Frozen)
                                e.Graphics.DrawImage(ControlLib.Properties.Resources.Frozen, frozenIconPos);

                            // Check if the ConcreteEntityBase has an associated Image (i.e., is a collection)
                            if (has_image)
                            {
                                if (is_selected)
                                {
                                    using (Brush selBrush = new SolidBrush(Color.White))
                                    {
                                        // The white backing is 80% of the image width, with
                                        // integer division: width 20 gives 16, width 15 gives 12.
                                        e.Graphics.FillRectangle(selBrush, new Rectangle(imagePos, new Size((layer.GetImage().Width * 8) / 10, layer.GetImage().Height)));
                                    }
                                    e.Graphics.DrawImage((Bitmap)layer.GetImage().GetBitmap(), imagePos);
                                }
                                else
                                    e.Graphics.DrawImage((Bitmap)layer.GetImage().GetBitmap(), imagePos);
                            }
                        }
                    }

                    // Cleanup
                    if (disposeFont)
                        itemFont.Dispose();
                }
            }
            // Called for every row, including disabled ones and index -1; it paints only when the
            // row's state has focus.
            e.DrawFocusRectangle();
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
