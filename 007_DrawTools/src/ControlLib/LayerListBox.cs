/*
 * Owner-draws each layer entry of a list box with a colour swatch, the layer name (bold for the
 * active layer), a frozen icon and an optional per-layer image, then the focus rectangle. The
 * constructor sets fixed-height owner drawing and hooks listcomboBox_DrawItem. Items are cast to
 * ControlBase.ListLayer, so the list must only hold those objects or nulls. Selected items with an
 * image get a white backing behind the image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Base.Drawing;


namespace ControlLib
{
    [ComVisible(false)]
    public class LayerListBox : ListBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

       

        public LayerListBox()
        {
            InitializeComponent();

            // Without OwnerDrawFixed the DrawItem handler below would never run.
            DrawMode = DrawMode.OwnerDrawFixed;

            this.FormattingEnabled = true;
            
            this.DrawItem += new DrawItemEventHandler(listcomboBox_DrawItem);
            
        }//fine metodo


        #region Private_Method
        /// <summary>
        /// Paints one row; the image and its selection backing are drawn last, over the text.
        /// </summary>
        private void listcomboBox_DrawItem(object sender, DrawItemEventArgs e)
         {
            //background
             if (this.Enabled)
                e.DrawBackground();
                                    
             //item
             if (e.Index > -1 && Items != null && Items.Count > 0)
             {
                 // A null item passes the cast and is skipped below; an item of another type
                 // throws.
                 ControlBase.ListLayer itemText = (ControlBase.ListLayer)Items[e.Index];
               
                 if (itemText != null)
                 {
                     // Selection counts if either the item object is in SelectedItems or its index
                     // is in SelectedIndices.
                     bool isSelect = ((SelectedItems.Contains(itemText)) || (SelectedIndices.Contains(e.Index)));
                     
                     Font myFont = e.Font;
                     bool bMyFont = false;
                     string text = "";
                     bool bImage = false;

                     if (itemText.Active)
                     {
                         // bMyFont marks the bold font as created here, so only it is disposed at
                         // the end and e.Font is left alone.
                         bMyFont = true;
                         myFont = new Font(e.Font, FontStyle.Bold);
                         text = "  " + itemText.LayerName;
                     }
                     else
                     {
                         text = "  " + itemText.LayerName;
                     }

                     // Text starts 15 px in, and 30 px when OffsetForImage is set, leaving room
                     // past the image drawn at x + 13.
                     Point point = new Point(e.Bounds.X+15, e.Bounds.Y);
                     
                     Point pointImage = new Point(e.Bounds.X + 7, e.Bounds.Y + 2);

                     Point pointToDraw = new Point(e.Bounds.X + 13, e.Bounds.Y);

                     Rectangle rectColor = new Rectangle(new Point(e.Bounds.X + 2, e.Bounds.Y + 2), new Size(8, 8));
                     
                     if (itemText.GetImage() != null)
                     {
                         bImage = true;
                     }
                     if (itemText.OffsetForImage)
                     {
                         point.X += 15;
                     }

                     using (Brush brushText = new SolidBrush(e.ForeColor))
                    using (Brush brushColore = new SolidBrush(ColorTools.FromBaseColor(itemText.LayerColor)))
                    {
                        e.Graphics.DrawString(text, myFont, brushText, point);

                        e.Graphics.FillRectangle(brushColore, rectColor);

                        if (itemText.Frozen)
                            e.Graphics.DrawImage(ControlLib.Properties.Resources.Frozen, pointImage);

                        if (bImage)
                        {
                            if (isSelect)
                            {
                                using (Brush brushWithe = new SolidBrush(Color.White))
                               {
                                    // The white backing is 80 percent of the image width by
                                    // integer math: width 20 gives 160 / 10 = 16 px, width 7 gives
                                    // 56 / 10 = 5 px, at full image height.
                                    e.Graphics.FillRectangle(brushWithe, new Rectangle(pointToDraw,new Size((itemText.GetImage().Width*8)/10,itemText.GetImage().Height)));                 
                                }

                                // The same image is drawn whether or not the row is selected; only
                                // the white backing differs.
                                e.Graphics.DrawImage((Bitmap)itemText.GetImage().GetBitmap(), pointToDraw);
                            }
                            else
                            {
                                e.Graphics.DrawImage((Bitmap)itemText.GetImage().GetBitmap(), pointToDraw);   
                            }
                        }
                     }

                     if (bMyFont) myFont.Dispose();
                 }
             }

            // The focus rectangle is drawn on every call, including index -1 and null items.
            e.DrawFocusRectangle();
         }
        #endregion



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }//fine classe
}//fine namespace
