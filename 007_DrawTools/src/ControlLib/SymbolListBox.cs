/*
 * Owner-draws a list box of ListEntityBase items, painting each row's image at the left and its
 * short name 45 pixels in. The constructor selects variable-height owner drawing with a 30-pixel
 * ItemHeight and hooks listcomboBox_DrawItem, which Windows Forms calls for each row to paint.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using ControlBase;

namespace ControlLib
{ 
    [ComVisible(false)]
    public class SymbolListBox : System.Windows.Forms.ListBox
    {
        private System.ComponentModel.IContainer components = null;

        public SymbolListBox()
        {
            InitializeComponent();
            DrawMode = DrawMode.OwnerDrawVariable;
            FormattingEnabled = true;
            ItemHeight = 30;
            FontHeight = 12;
            DrawItem += new DrawItemEventHandler(listcomboBox_DrawItem);
        }

        void listcomboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (Enabled)
                e.DrawBackground();

            // The focus rectangle is drawn even when the control is disabled, unlike the
            // background above.
            e.DrawFocusRectangle();
            if (e.Index > -1 && Items != null && Items.Count > 0)
            {
                // Any item that is not a ListEntityBase makes this cast throw.
                ListEntityBase item = (ListEntityBase)Items[e.Index];
                // Checks both the selected items and the selected indices so a row counts as
                // selected under multiple selection, not only when it is SelectedIndex.
                bool isSelected = (SelectedItems.Contains(item) || SelectedIndices.Contains(e.Index));
                
                if (item != null)
                {
                    string text = " " + item.ShortName;

                    Point imgLoc = new Point(e.Bounds.X + 2, e.Bounds.Y + 1);
                    {
                        Point txtLoc = new Point(e.Bounds.X + 45, e.Bounds.Y);
                        using (Brush myBrush = new SolidBrush(e.ForeColor))
                        {
                            Base.Images.BitmapObject bitmap = item.GetImage("s");
                            if (bitmap != null)
                            {
                                // A selected row's image gets a white fill of the bitmap's size so
                                // it is not drawn over the highlight colour.
                                if (isSelected)
                                {
                                    using (Brush myBrush1 = new SolidBrush(Color.White))
                                    {
                                        e.Graphics.FillRectangle(myBrush1, new Rectangle(imgLoc.X, imgLoc.Y, bitmap.Width, bitmap.Height));
                                    }
                                }
                                e.Graphics.DrawImage((Image)bitmap.GetBitmap(), imgLoc);
                            }
                            e.Graphics.DrawString(text, e.Font, myBrush, txtLoc);
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
