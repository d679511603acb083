/*
 * Draws a label whose text is turned into a GraphicsPath, filled with the fore colour and outlined
 * with a pen of BorderSize width and BorderColor, so each glyph gets an outline. The property
 * setters store their values in private fields or push them into the shared pen and brush, then
 * invalidate so OnPaint redraws. OnPaint builds the path, places it by TextAlign and Padding, and
 * scales it by the ratio ReScale gives between the measured string and the path extent. ReSize
 * uses the same path and ratio to fit the control's Size when AutoSize is on. The path, pen and
 * brush live as long as the control and are released in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace ControlLib
{
    /// <summary>
    /// BorderLabel. 
    /// </summary>
    public class BorderLabel : Control
    {
        #region Fields

        /// <summary>
        /// Top-left corner where OnPaint places the text path. It is recomputed on every paint from
        /// TextAlign and Padding.
        /// </summary>
        private Point drawningPoint;
        /// <summary>
        /// Shared outline pen. Its colour and width follow BorderColor and BorderSize, and it is
        /// disposed with the control.
        /// </summary>
        private Pen drawningPen;
        /// <summary>
        /// Path extent plus borderSize + 5, found in OnPaint and used only for alignment.
        /// </summary>
        private SizeF drawningSize;
        /// <summary>
        /// Reused for every glyph path and reset before each AddString, so old figures never pile
        /// up.
        /// </summary>
        private GraphicsPath drawningPath;
        private SolidBrush drawningForecolorBrush;
        /// <summary>
        /// Backing store for Text. The control reads this field instead of the base Text.
        /// </summary>
        private String text;
        /// <summary>
        /// Pen width. Zero makes the outline transparent instead of thin.
        /// </summary>
        private Single borderSize=1;
        private Color borderColor = Color.White;
        private ContentAlignment textAlign = ContentAlignment.TopLeft;
        private Boolean drawBox = false;
        private Boolean autoSize = false;

        #endregion
        #region Constructor

        public BorderLabel()
            : base()
        {
            // Starts with the control's Name as the displayed text.
            text = Name;

            // the graphicspath for the letters 
            drawningPath = new GraphicsPath();

            // for outline 
            drawningPen = new Pen(new SolidBrush(borderColor), borderSize);

            // for the forecolor 
            drawningForecolorBrush = new SolidBrush(ForeColor);

            Invalidate();
        }

        /// <summary>
        /// Releases the shared path, pen and brush only on explicit disposal. On the finalizer path
        /// only the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (drawningPath != null)
                    drawningPath.Dispose();

                if (drawningPen != null)
                    drawningPen.Dispose();

                if (drawningForecolorBrush != null)
                    drawningForecolorBrush.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Set the new Font for the control, and update. 
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The text associated with the control.")]
        public override string Text
        {
            get
            {
                return text;
            }

            set
            {
                // Kept in the private field rather than in base.Text, so every drawing and sizing
                // path reads this value.
                text = value;
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("AutoSize.")]
        public override bool AutoSize
        {
            get
            {
                return autoSize;
            }

            set
            {
                autoSize = value;
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("DrawBox.")]
        public Boolean DrawBox
        {
            get
            {
                return drawBox;
            }

            set
            {
                drawBox = value;
                Invalidate();
            }
        }

        /// <summary> 
        /// Optional border 
        /// </summary> 
        [Browsable(true)]
        [DefaultValue(1), Category("Appearance")]
        [Description("The border's thickness")]
        public Single BorderSize
        {
            get
            {
                return borderSize;
            }

            set
            {
                borderSize = value;
                // A zero width turns the pen transparent and leaves its width alone. The previous
                // width is therefore kept and comes back when a nonzero size is set.
                if (value == 0)
                {
                    drawningPen.Color = Color.Transparent;
                }
                else
                {
                    // Re-applies BorderColor here because an earlier size of zero left the pen
                    // transparent.
                    drawningPen.Color = BorderColor;
                    drawningPen.Width = value;
                }
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance"), Description("The border color of this component")]
        /// <summary>
        /// Gets or sets the color for the border. 
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return borderColor;
            }

            set
            {
                borderColor = value;
                // While the border is switched off, the pen stays transparent. The new colour is
                // only stored and is picked up once BorderSize becomes nonzero.
                if (BorderSize!=0)
                    drawningPen.Color = value;
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance"), Description("The foreground color of this component")]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // Keeps the fill brush in step with ForeColor. OnPaint also copies ForeColor into
                // the brush before filling.
                drawningForecolorBrush.Color = value;
                base.ForeColor = value;
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [Description("Determines the position of the text within the label.")]
        [DefaultValue(ContentAlignment.TopLeft)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ContentAlignment TextAlign
        {
            get
            {
                return textAlign;
            }
            set
            {
                textAlign = value;
                Invalidate();
            }
        }
        #endregion
        #region Tools

        /// <summary> 
        /// Returns the height and width of a GraphicsPath in a SizeF. 
        /// </summary> 
        private SizeF getPathSize(GraphicsPath path)
        {
            SizeF size = new SizeF(0, 0);
            // Takes the largest X and Y over all points, so the result is the extent from the
            // origin, not the true bounds. Points left of or above the origin don't shrink it, and
            // an empty path gives 0 by 0. Callers add the string at (0, 0), so the extent matches
            // the text size.
            foreach (PointF point in path.PathPoints)
            {
                if (point.X > size.Width)
                    size.Width = point.X;
                if (point.Y > size.Height)
                    size.Height = point.Y;
            }
            return size;
        }

        /// <summary>
        /// When AutoSize is on, sizes the control to the text path plus padding, scaled by the same
        /// ratios ReScale gives OnPaint. It does nothing when AutoSize is off.
        /// </summary>
        public void ReSize()
        {
            if (AutoSize)
            {
                drawningPath.Reset();

                drawningPath.Reset();
                drawningPath.AddString(Text, Font.FontFamily, (int)Font.Style, Font.Size, new Point(0, 0), StringFormat.GenericTypographic);
                SizeF size = getPathSize(drawningPath);

                // Horizontal room is the left and right Padding plus 10 pixels. Vertically a fixed
                // 10 is added.
                int padding = (this.Padding.Left + this.Padding.Right) + 10;
                Size useSize = new Size(size.ToSize().Width + padding, size.ToSize().Height + 10);
                float width = 1;
                float height = 1;
                // Passing null makes ReScale create and dispose its own Graphics. Example: a path
                // of 100 by 20 with zero padding gives 110 by 30. Width and height ratios of 1.045
                // and 1.14 then turn it into 114 by 34.
                ReScale(ref width, ref height, null, size);
                useSize.Width = (int)(useSize.Width * width);
                useSize.Height = (int)(useSize.Height * height);

                // Size is assigned only when the new value differs from the current one.
                if (Size.ToString() != useSize.ToString())
                {
                    Size = useSize;
                }
            }
        }


        /// <summary>
        /// Computes how much wider and taller the string is, as measured by MeasureString with the
        /// control's font, than the raw glyph path, shrunk by 5 percent. The ratios come back
        /// through the refs. Example: a measured width of 110 over a path width of 100 gives 1.1 *
        /// 0.95 = 1.045.
        /// </summary>
        public void ReScale(ref float width, ref float height, Graphics dc, SizeF drwSize)
        {
            bool disposedc = false;
            // Without a caller's Graphics, one is created here and disposed at the end. A
            // passed-in Graphics, such as the paint one, is left open.
            if (dc == null)
            {
                dc = CreateGraphics();
                disposedc = true;
            }
            // scale 
            SizeF sizef = dc.MeasureString(text, Font);

            width = 1;
            height = 1;

            try
            {
                // A zero or negative side keeps both ratios at 1, which also covers empty text.
                if (drwSize.Width > 0 && drwSize.Height > 0)
                {
                    width = (float)((sizef.Width / drwSize.Width) * 0.95f);
                    height = (float)((sizef.Height / drwSize.Height) * 0.95f);
                }
            }
            catch
            {
            }

            if (disposedc)
            {
                dc.Dispose();
            }
        }

        #endregion

        #region OnPaint Override

        /// <summary>
        /// Builds the path twice: first at the origin to measure the text, then at the aligned
        /// point for drawing.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // smoothen it up, make it look good, profesional ad what not.. 
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            base.OnPaint(e); // do whatever OnPaint usually does.. 

            drawningPath.Reset();

            // add the text to the current path 
            // Add String indicates the font, style, char size, spacing, and proportions for the add string. Format. 
            drawningPath.AddString(text, Font.FontFamily, (int)Font.Style, Font.Size, new Point(0, 0), StringFormat.GenericTypographic);
            drawningSize = getPathSize(drawningPath);
            // Adds room for the pen width plus 5 pixels so the outline is not clipped at the
            // aligned edges.
            drawningSize.Height += borderSize + 5;
            drawningSize.Width += borderSize + 5;

            // check the textAlign. default is topLeft. 
            if (textAlign == ContentAlignment.TopLeft || textAlign == ContentAlignment.MiddleLeft || textAlign == ContentAlignment.BottomLeft)
                drawningPoint.X = Padding.Left;
            else if (textAlign == ContentAlignment.TopCenter || textAlign == ContentAlignment.MiddleCenter || textAlign == ContentAlignment.BottomCenter)
                drawningPoint.X = (Width - drawningSize.ToSize().Width) / 2;
            else
                // topright middleright or bottomright
                drawningPoint.X = Width - (Padding.Right + drawningSize.ToSize().Width);
            // Vertical placement mirrors the horizontal one: top uses Padding.Top, middle centres,
            // and bottom keeps Padding.Bottom free. Example of centring: a control 200 wide and a
            // padded path 80 wide give X = (200 - 80) / 2 = 60.
            if (textAlign == ContentAlignment.TopLeft || textAlign == ContentAlignment.TopCenter || textAlign == ContentAlignment.TopRight)
                drawningPoint.Y = Padding.Top;
            else if (textAlign == ContentAlignment.MiddleLeft || textAlign == ContentAlignment.MiddleCenter || textAlign == ContentAlignment.MiddleRight)
                drawningPoint.Y = (Height - drawningSize.ToSize().Height) / 2;
            else
                //bottomleft bottomcenter bottomright
                drawningPoint.Y = Height - (Padding.Bottom + drawningSize.ToSize().Height);

            // Rebuilds the path at the aligned point, so drawing needs no translation of its own.
            drawningPath.Reset();

            // Add String indicates the font, style, char size, spacing, and proportions for the add string. Format. 
            drawningPath.AddString(text, Font.FontFamily, (int)Font.Style, Font.Size, drawningPoint, StringFormat.GenericTypographic);

            float width = 1f;
            float height = 1f;

            // Strips the margin again to get back the raw path extent that ReScale compares with.
            SizeF drwSize = new SizeF(drawningSize.Width - (borderSize + 5), drawningSize.Height - (borderSize + 5));

            ReScale(ref width, ref height, e.Graphics, drwSize);
            // Translating to the anchor, scaling, and translating back scales around
            // drawningPoint. The aligned corner stays put while the text grows or shrinks. The
            // width ratio is used for both axes.
            e.Graphics.TranslateTransform(drawningPoint.X, drawningPoint.Y);
            e.Graphics.ScaleTransform(width, width);
            e.Graphics.TranslateTransform(-drawningPoint.X, -drawningPoint.Y);
            // draw the outline of the path 
            e.Graphics.DrawPath(drawningPen, drawningPath);

            // make path again because it might have been deleted by the pen 
            drawningPath.Reset();

            // Add String indicates the font, style, char size, spacing, and proportions for the add string. Format. 
            drawningPath.AddString(text, Font.FontFamily, (int)Font.Style, Font.Size, drawningPoint, StringFormat.GenericTypographic);

            // fill the path with the forecolor brush 
            drawningForecolorBrush.Color = ForeColor;
            // The outline is drawn once before this fill and once after it. The fill covers the
            // inner half of the first stroke, and the second stroke lies on top.
            e.Graphics.FillPath(drawningForecolorBrush, drawningPath);

            // draw the border path 
            e.Graphics.DrawPath(drawningPen, drawningPath);

            // Undoes the scale about the same anchor, so later drawing uses unscaled coordinates.
            e.Graphics.TranslateTransform(drawningPoint.X, drawningPoint.Y);
            e.Graphics.ScaleTransform(1 / width, 1 / width);
            e.Graphics.TranslateTransform(-drawningPoint.X, -drawningPoint.Y);

            if (drawBox)
            {
                RectangleF rectPath = drawningPath.GetBounds();
                Point p = Location;
                Size size = Size;
                Pen rPen = new Pen(new SolidBrush(Color.Black), borderSize);
                // The box is drawn in black in unscaled control coordinates, inset 4 pixels at the
                // right and bottom, with the border width as pen width.
                e.Graphics.DrawRectangle(rPen, 0, 0, size.Width - 4, size.Height - 4);
                rPen.Dispose();
            }
        }


        #endregion
    }
}
