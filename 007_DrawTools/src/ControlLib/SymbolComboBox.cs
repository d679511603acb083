/*
 * Owner-draws a combo box whose items are ListEntityBase objects: each row shows the item's image
 * and its short name, prefixed with "+ " when the item is not InJob. The constructor switches to
 * fixed-height owner drawing and hooks listcomboBox_DrawItem, which Windows Forms raises once per
 * row to paint. FindMatchingTextCaseInsensitive overrides the base class's lookup so that typed
 * text matches either a whole item string or that string without its first seven characters.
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
    public class SymbolComboBox : DelayComboTextBox
    {
        private System.ComponentModel.IContainer components = null;

        public SymbolComboBox()
        {
            InitializeComponent();
            // Fixed owner drawing gives every row the 16-pixel ItemHeight set below and leaves all
            // painting to the DrawItem handler.
            DrawMode = DrawMode.OwnerDrawFixed;
            FormattingEnabled = true;
            ItemHeight = 16;
            FontHeight = 10;
            DrawItem += new DrawItemEventHandler(listcomboBox_DrawItem);
        }

        /// <summary>
        /// Compares upper-cased text, so "steel" matches an item whose ToString is "ABCDEFGSteel"
        /// through its tail "Steel"; strings of seven characters or fewer are compared only whole.
        /// The first match wins, and no match clears the selection to -1.
        /// </summary>
        public override bool FindMatchingTextCaseInsensitive(string data)
        {
            bool found = false;
            string str = data.ToUpper();
            for (int i = 0; i < Items.Count; i++)
            {
                string s = Items[i].ToString();
                string textAfterFirstSeven = Items[i].ToString();
                if (s.Length > 7)
                {
                    textAfterFirstSeven = textAfterFirstSeven.Substring(7);
                }
                if ((s.ToUpper() == str) || (textAfterFirstSeven.ToUpper() == str))
                {
                    SelectedIndex = i;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                SelectedIndex = -1;
            }
            return found;
        }

        void listcomboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (Enabled)
                e.DrawBackground();

            if (e.Index > -1 && Items != null && Items.Count > 0)
            {
                // Every item must be a ListEntityBase; any other type makes this cast throw.
                ListEntityBase item = (ListEntityBase)Items[e.Index];
                bool isSelected = (SelectedIndex == e.Index);
                
                if (item != null)
                {
                    string text = " " + item.ShortName;
                    if (!item.InJob)
                        text = "+ " + item.ShortName;
                    Point imgLoc = new Point(e.Bounds.X + 2, e.Bounds.Y + 1);
                    {
                        Point txtLoc = new Point(e.Bounds.X + 35, e.Bounds.Y);
                        using (Brush myBrush = new SolidBrush(e.ForeColor))
                        {
                            Base.Images.BitmapObject bitmap = item.GetImage("s");
                            if (bitmap != null)
                            {
                                // Only the row equal to SelectedIndex gets a white fill sized to
                                // the bitmap, so its image sits on white rather than on the
                                // highlight colour.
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
