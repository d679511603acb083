/*
 * Owner-draws each layer entry of this drop-down as a small colour swatch, the layer name (bold
 * for the active layer) and a frozen icon for frozen layers. The constructor switches the control
 * to fixed-height owner drawing and hooks comboBox_DrawItem, which then paints every item with the
 * event's Graphics. The handler casts every item to ControlBase.ListLayer, so the list must only
 * hold those objects or nulls.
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
    public class LayerComboBox : DelayComboTextBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

       

        public LayerComboBox()
        {
            InitializeComponent();

            // OwnerDrawFixed gives every item the same height and makes the control raise DrawItem
            // instead of painting the text itself; without it the handler below is never called.
            DrawMode = DrawMode.OwnerDrawFixed;

            this.FormattingEnabled = true;
            
            this.DrawItem += new DrawItemEventHandler(comboBox_DrawItem);
            
        }//fine metodo


        #region Private_Method
        /// <summary>
        /// Paints one item: background when enabled, then swatch, text and optional frozen icon,
        /// all positioned from e.Bounds.
        /// </summary>
        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
         {
            //background
             if (this.Enabled)
                e.DrawBackground();
                                    
             //item
             if (e.Index > -1 && Items != null && Items.Count > 0)
             {
                 // Index -1 (no item) is filtered above; a null item survives the cast and is
                 // skipped by the next check, while any other type throws.
                 ControlBase.ListLayer itemText = (ControlBase.ListLayer)Items[e.Index];
               
                 if (itemText != null)
                 {
                     Font myFont = e.Font;
                     bool bMyFont = false;
                     string text = "";

                     // The bold font is a new object, and bMyFont records that so only this copy
                     // is disposed at the end, never e.Font, which the event supplies.
                     if (itemText.Active)
                     {
                         bMyFont = true;
                         myFont = new Font(e.Font, FontStyle.Bold);
                         text = "  " + itemText.LayerName;
                     }
                     else
                     {
                         text = "  " + itemText.LayerName;
                     }

                     // Layout for bounds at (0, 20): swatch fills 2..10 by 22..30, text starts at
                     // (10, 20) after its two leading spaces, and the frozen icon starts at (7,
                     // 22), partly over the swatch.
                     Point point = new Point(e.Bounds.X, e.Bounds.Y);
                     point.X += 10;

                     Point pointImage = new Point(e.Bounds.X + 7, e.Bounds.Y + 2);
                     Rectangle rectColor = new Rectangle(new Point(e.Bounds.X + 2, e.Bounds.Y + 2), new Size(8, 8));
                     
                     using (Brush brushText = new SolidBrush(e.ForeColor))
                    using (Brush brushColore = new SolidBrush(ColorTools.FromBaseColor(itemText.LayerColor)))
                    {
                        e.Graphics.DrawString(text, myFont, brushText, point);

                        e.Graphics.FillRectangle(brushColore, rectColor);

                        if (itemText.Frozen)
                            e.Graphics.DrawImage(ControlLib.Properties.Resources.Frozen, pointImage);
                    }

                     if (bMyFont) myFont.Dispose();
                 }
             }
         }
        #endregion



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not from the finalizer
            // path.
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
