/*
 * Draws onto a System.Drawing Graphics on behalf of the GraphicsObject base, translating
 * Base.Drawing colours, points and rectangles into their GDI+ counterparts. The constructors
 * obtain that Graphics from a Control, from a Graphics supplied by the caller, or from a
 * BitmapObject. Every drawing call returns early when no Graphics is attached, takes pens from
 * PenMng by index or from a Base.Drawing.Pen, and then bumps cnt and the statistics. Most calls
 * swallow exceptions. DrawRotateInitial and DrawRotateFinal must be paired through mSave, and
 * SetAlignmentAndScale must run before the colour-array DrawText because it sets that method's
 * position, format and font scale.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Base.Drawing;
using Base.Images;
using Base.WindowsOnly;

using Color = Base.Drawing.Color;
using PointF = Base.Drawing.PointF;
using Rectangle = Base.Drawing.Rectangle;
using SizeF = Base.Drawing.SizeF;
using Pen = System.Drawing.Pen;
using RectangleF = System.Drawing.RectangleF;
using StringFormat = System.Drawing.StringFormat;
using FontStyle = System.Drawing.FontStyle;
using StringAlignment = System.Drawing.StringAlignment;


namespace Base.WindowsOnly {
    using GraphicsUnit = System.Drawing.GraphicsUnit;

    /// <summary>
    /// GDI+ implementation of GraphicsObject for Windows Forms; ComVisible(false) keeps the type
    /// hidden from COM clients.
    /// </summary>
    [ComVisible(false)]
    public class WinGraphicsObject : GraphicsObject {
        /// <summary>
        /// Leaves _graphics null, so every drawing method returns without drawing and GetGraphics
        /// returns null.
        /// </summary>
        public WinGraphicsObject() {

        }

        /// <summary>
        /// Any view that is neither a Control nor a Graphics leaves _graphics null, so the object
        /// draws nothing.
        /// </summary>
        public WinGraphicsObject(object view, string fromSub)
            : base(view, fromSub) {
            if (view is Control) {
                Control c = (Control) view;
                // The Graphics made here by CreateGraphics belongs to this object; IsDisposable is
                // left as the base set it, and Dispose releases the Graphics when that flag is
                // set.
                _graphics = c.CreateGraphics();
                _width = c.Width;
                _height = c.Height;
                DpiX = _graphics.DpiX;
                DpiY = _graphics.DpiY;
            }
            else if (view is Graphics) {
                // The caller owns this Graphics, so clearing IsDisposable stops Dispose from
                // releasing it. The size is read from ClipBounds in the Graphics' current page
                // units, not from a control size.
                IsDisposable = false;
                _graphics = (Graphics) view;
                _width = _graphics.ClipBounds.Width;
                _height = _graphics.ClipBounds.Height;
                DpiX = _graphics.DpiX;
                DpiY = _graphics.DpiY;
            }
        }

        public WinGraphicsObject(BitmapObject bitmap, string fromSub)
            : base(bitmap, fromSub) {
            // The clip is set to the bitmap's full area before ClipBounds is read, so _width and
            // _height come out as the bitmap's Width and Height.
            _graphics = Graphics.FromImage((Image) bitmap.GetBitmap());
            _graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            _graphics.SmoothingMode = SmoothingMode.HighQuality;
            _graphics.Clip = new Region(new RectangleF(0, 0, bitmap.Width, bitmap.Height));
            _graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            _graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            _width = _graphics.ClipBounds.Width;
            _height = _graphics.ClipBounds.Height;
            DpiX = _graphics.DpiX;
            DpiY = _graphics.DpiY;
        }

        /// <summary>
        /// The base is disposed first, then the Graphics but only when owned. _graphics is nulled
        /// in both cases, so later drawing calls become no-ops and a second Dispose does nothing
        /// here.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            if (IsDisposable && _graphics != null)
                _graphics.Dispose();
            _graphics = null;
        }

        /// <summary>
        /// Returns the raw System.Drawing.Graphics as object, or null after Dispose or when none
        /// was attached.
        /// </summary>
        public override object GetGraphics() {
            return _graphics;
        }

        /// <summary>
        /// Returns the visible clip size packed into a PointF, with X as width and Y as height. It
        /// falls back to the base value when no Graphics is attached. A printer Graphics of Mono
        /// has no visible area of its own; its clip, set to the paper, stands for it.
        /// </summary>
        public override PointF VisibleClipBounds() {
            if (_graphics == null)
                return base.VisibleClipBounds();
            RectangleF bounds = _graphics.IsVisibleClipEmpty ? _graphics.ClipBounds : _graphics.VisibleClipBounds;
            return new PointF(bounds.Size.Width, bounds.Size.Height);
        }

        /// <summary>
        /// Returns null when there is no pen manager or when the index does not name a pen.
        /// </summary>
        public override object GetPen(int ix) {
            return PenMng != null && PenMng.IsPen(ix) ? (Pen) PenMng.Get(ix) : null;
        }


        public override Color GetPenColor(int ix) {
            // An index that is not a pen falls back to the base class colour instead of failing.
            return PenMng != null && PenMng.IsPen(ix) ? PenMng.GetPen(ix).Color : base.GetPenColor(ix);
        }

        /// <summary>
        /// Any exception, OverflowException included, is swallowed before cnt and the statistics
        /// change, so the counters track only lines that were handed to GDI+ without error.
        /// </summary>
        public override void DrawLine(int pen, int posX, int posY, int posX2, int posY2) {
            if (_graphics == null)
                return;
            try {
                _graphics.DrawLine((Pen) PenMng.Get(pen), posX, posY, posX2, posY2);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Line);
            }
            catch(OverflowException ex) {
            }
            catch {}
        }

        /// <summary>
        /// Float-coordinate twin of the indexed DrawLine; it follows the same rules for skipping
        /// and counting.
        /// </summary>
        public override void DrawLine(int pen, float posX, float posY, float posX2, float posY2) {
            if (_graphics == null)
                return;
            try {
                _graphics.DrawLine((Pen) PenMng.Get(pen), posX, posY, posX2, posY2);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Line);
            }
            catch(OverflowException ex) {
            }
            catch {}
        }

        /// <summary>
        /// The wrapper's GetPen supplies the native System.Drawing.Pen that is passed to GDI+.
        /// </summary>
        public override void DrawLine(Base.Drawing.Pen pen, int posX, int posY, int posX2, int posY2) {
            if (_graphics == null)
                return;
            try {
                _graphics.DrawLine((Pen) pen.GetPen(), posX, posY, posX2, posY2);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Line);
            }
            catch(OverflowException ex) {
            }
            catch {}
        }


        /// <summary>
        /// Float-coordinate twin of the wrapper-pen DrawLine.
        /// </summary>
        public override void DrawLine(Base.Drawing.Pen pen, float posX, float posY, float posX2, float posY2) {
            if (_graphics == null)
                return;
            try {
                _graphics.DrawLine((Pen) pen.GetPen(), posX, posY, posX2, posY2);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Line);
            }
            catch(OverflowException ex) {
            }
            catch {}
        }

        /// <summary>
        /// Fills with the pen's own Brush property, whereas FillRectangle builds a new SolidBrush
        /// from the pen's colour.
        /// </summary>
        public override void FillEllipse(Base.Drawing.Pen pen, Base.Drawing.RectangleF drawRect) {
            if (_graphics == null)
                return;
            try {
                _graphics.FillEllipse(((Pen) pen.GetPen()).Brush, new RectangleF(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height));
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Region);
            }
            catch {}
        }

        /// <summary>
        /// Same as the wrapper-pen FillEllipse, but the pen is looked up by index in PenMng.
        /// </summary>
        public override void FillEllipse(int pen, Base.Drawing.RectangleF drawRect) {
            if (_graphics == null)
                return;
            try {
                _graphics.FillEllipse(((Pen) PenMng.Get(pen)).Brush, new RectangleF(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height));
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Region);
            }
            catch {}
        }

        public override void DrawArc(Base.Drawing.Pen pen, Base.Drawing.RectangleF drawRect, float startang, float sweep) {
            // A rectangle narrower than 0.1 is skipped without drawing or counting; the height is
            // not checked.
            if (_graphics == null || drawRect.Width < 0.1)
                return;
            try {
                _graphics.DrawArc((Pen) pen.GetPen(), new RectangleF(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height), startang, sweep);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Arc);
            }
            catch {}
        }

        /// <summary>
        /// Indexed-pen twin of DrawArc, with the same 0.1 width cut-off.
        /// </summary>
        public override void DrawArc(int pen, Base.Drawing.RectangleF drawRect, float startang, float sweep) {
            if (_graphics == null || drawRect.Width < 0.1)
                return;
            try {
                _graphics.DrawArc((Pen) PenMng.Get(pen), new RectangleF(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height), startang, sweep);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Arc);
            }
            catch {}
        }

        /// <summary>
        /// A Bezier is counted under the Arc statistic, just as curves are.
        /// </summary>
        public override void DrawBezier(int pen, PointF p1, PointF p2, PointF p3, PointF p4) {
            if (_graphics == null)
                return;
            try {
                _graphics.DrawBezier((Pen) PenMng.Get(pen), new System.Drawing.PointF((float) p1.X, (float) p1.Y), new System.Drawing.PointF((float) p2.X, (float) p2.Y), new System.Drawing.PointF((float) p3.X, (float) p3.Y), new System.Drawing.PointF((float) p4.X, (float) p4.Y));
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Arc);
            }
            catch {}
        }

        /// <summary>
        /// A temporary pen of default width is made from the colour and disposed once the rectangle
        /// is drawn.
        /// </summary>
        public override void DrawRectangle(Color color, float posX, float posY, float dstWidth, float dstHeight) {
            if (_graphics == null)
                return;
            try {
                using (Pen p = new Pen(GetColor(color)))
                    _graphics.DrawRectangle(p, posX, posY, dstWidth, dstHeight);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Line);
            }
            catch {}
        }

        /// <summary>
        /// Integer twin of the colour DrawRectangle.
        /// </summary>
        public override void DrawRectangle(Color color, int posX, int posY, int dstWidth, int dstHeight) {
            if(_graphics == null)
                return;
            try {
                using (Pen p = new Pen(GetColor(color)))
                    _graphics.DrawRectangle(p, posX, posY, dstWidth, dstHeight);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Line);
            }
            catch {}
        }

        /// <summary>
        /// This overload has no try block, so an exception from PenMng.Get or GDI+ reaches the
        /// caller, unlike the colour overloads.
        /// </summary>
        public override void DrawRectangle(int pen, float posX, float posY, float dstWidth, float dstHeight) {
            if (_graphics == null)
                return;
            Pen p = (Pen) PenMng.Get(pen);
            _graphics.DrawRectangle(p, posX, posY, dstWidth, dstHeight);
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Line);
        }

        /// <summary>
        /// Integer twin of the indexed DrawRectangle, with the same lack of exception handling.
        /// </summary>
        public override void DrawRectangle(int pen, int posX, int posY, int dstWidth, int dstHeight) {
            if (_graphics == null)
                return;
            Pen p = (Pen) PenMng.Get(pen);
            _graphics.DrawRectangle(p, posX, posY, dstWidth, dstHeight);
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Line);
        }

        public override void DrawFocusRectangle(Rectangle rect, Color c1, Color c2) {
            if (_graphics == null)
                return;
            // ControlPaint draws the dotted focus frame, using c1 as its foreground colour and c2
            // as its background colour.
            ControlPaint.DrawFocusRectangle(_graphics, new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height), GetColor(c1), GetColor(c2));
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Line);
        }

        public override void FillRectangle(int pen, Base.Drawing.RectangleF rect) {
            if (_graphics == null)
                return;
            // The fill uses a new solid brush in the pen's colour and ignores the pen's width and
            // style. The brush is disposed on exit, and exceptions are not caught.
            using (SolidBrush solidBrush = new SolidBrush(((Pen) PenMng.Get(pen)).Color)) {
                _graphics.FillRectangle(solidBrush, rect.X, rect.Y, rect.Width, rect.Height);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Region);
            }
        }

        /// <summary>
        /// Integer-rectangle twin of the indexed FillRectangle.
        /// </summary>
        public override void FillRectangle(int pen, Rectangle rect) {
            if (_graphics == null)
                return;
            using (SolidBrush brush = new SolidBrush(((Pen) PenMng.Get(pen)).Color)) {
                _graphics.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Region);
            }
        }

        public override void FillRectangle(Color color, Base.Drawing.RectangleF rect) {
            if (_graphics == null)
                return;

            // The colour is converted by ColorTools directly rather than through a pen.
            using (SolidBrush brush = new SolidBrush((System.Drawing.Color) ColorTools.FromBaseColor(color))) {
                _graphics.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Region);
            }
        }

        /// <summary>
        /// Returns false when no Graphics is attached or when anything throws, and true only after
        /// the fill reached GDI+.
        /// </summary>
        public override bool FillPolygon(Base.Drawing.Color color, PointF[] pts) {
            if (_graphics == null)
                return false;
            try {
                using (Brush brush = new SolidBrush((System.Drawing.Color) ColorTools.FromBaseColor(color))) {
                    _graphics.FillPolygon(brush, GetPointFArray(pts));
                    cnt++;
                    StatsIncrement(StatisticsObject.DrawTypes.Region);
                }
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// DrawPolygon closes the outline from the last point back to the first, so callers do not
        /// repeat the first point.
        /// </summary>
        public override void DrawPolygon(int pen, PointF[] pts) {
            if (_graphics == null)
                return;
            try {
                _graphics.DrawPolygon((Pen) PenMng.Get(pen), GetPointFArray(pts));
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Region);
            }
            catch {}
        }

        /// <summary>
        /// Returns true only when a curve was handed to GDI+; false means nothing was drawn.
        /// </summary>
        public override bool DrawCurve(int pen, PointF[] pts, float smoothingFactor, bool closed) {
            if (_graphics == null)
                return false;
            try {
                // For a closed curve the last point is dropped and DrawClosedCurve closes the
                // shape itself; for example, 5 closed points give 4 curve points.
                int length = closed ? pts.Length - 1 : pts.Length;
                // Two remaining points are refused with false, which covers an open 2-point curve
                // or a closed 3-point curve. Other short inputs go on to GDI+, and any exception
                // it raises also yields false.
                if (length == 2)
                    return false;
                if (closed)
                    _graphics.DrawClosedCurve((Pen) PenMng.Get(pen), GetPointFArray(pts, length), smoothingFactor, FillMode.Winding);
                else
                    _graphics.DrawCurve((Pen) PenMng.Get(pen), GetPointFArray(pts, length), smoothingFactor);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Arc);
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The whole source bitmap, measured in pixels, is scaled into a dstWidth by dstHeight area
        /// at the origin.
        /// </summary>
        public override void DrawImage(BitmapObject image, int dstWidth, int dstHeight) {
            if (_graphics == null || image == null || !image.IsDrawable())
                return;
            Bitmap bitmap = (Bitmap) image.GetBitmap();
            try {
                _graphics.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, dstWidth, dstHeight), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
        }

        /// <summary>
        /// Same as DrawImage with a size, but the target area starts at posX, posY.
        /// </summary>
        public override void DrawImageStretched(BitmapObject image, int posX, int posY, int dstWidth, int dstHeight) {
            if(_graphics == null || image == null || !image.IsDrawable())
                return;
            Bitmap bitmap = (Bitmap) image.GetBitmap();
            try {
                _graphics.DrawImage(bitmap, new System.Drawing.Rectangle(posX, posY, dstWidth, dstHeight), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
        }

        /// <summary>
        /// Copies the source pixel rectangle X, Y, width, height into the target rectangle; a 50 by
        /// 50 source drawn into 100 by 100 is doubled in each direction.
        /// </summary>
        public override void DrawImageStretched(BitmapObject image, int destPosX, int destPosY, int dstWidth, int dstHeight, int X, int Y, int width, int height) {
            if (_graphics == null || image == null || !image.IsDrawable())
                return;
            Bitmap bitmap = (Bitmap) image.GetBitmap();
            try {
                _graphics.DrawImage(bitmap, new System.Drawing.Rectangle(destPosX, destPosY, dstWidth, dstHeight), X, Y, width, height, GraphicsUnit.Pixel);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
        }

        public override void DrawImage(BitmapObject image, int posX, int posY, int dstWidth, int dstHeight, object transObject) {
            if (_graphics == null || image == null || !image.IsDrawable())
                return;
            try {
                // The whole image is drawn into the area, through the attributes when given.
                Bitmap bitmap = (Bitmap) image.GetBitmap();
                // transObject must be an ImageAttributes. Any other type fails the cast, which is
                // caught, so nothing is drawn or counted.
                if (transObject != null)
                    _graphics.DrawImage(bitmap, new System.Drawing.Rectangle(posX, posY, dstWidth, dstHeight), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, (ImageAttributes) transObject);
                else
                    _graphics.DrawImage(bitmap, new RectangleF(posX, posY, dstWidth, dstHeight));
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
        }

        /// <summary>
        /// The destination array follows the GDI+ parallelogram form: upper-left, upper-right and
        /// lower-left corners. srcRec is in pixels.
        /// </summary>
        public override void DrawImage(BitmapObject bitmap, Base.Drawing.PointF[] destPointsF, Base.Drawing.RectangleF srcRec, object transObject) {
            if (_graphics == null || bitmap == null || !bitmap.IsDrawable())
                return;
            try {
                if (transObject != null)
                    _graphics.DrawImage((Bitmap) bitmap.GetBitmap(), GetPointFArray(destPointsF), new RectangleF(srcRec.X, srcRec.Y, srcRec.Width, srcRec.Height), GraphicsUnit.Pixel, (ImageAttributes) transObject);
                else
                    _graphics.DrawImage((Bitmap) bitmap.GetBitmap(), GetPointFArray(destPointsF), new RectangleF(srcRec.X, srcRec.Y, srcRec.Width, srcRec.Height), GraphicsUnit.Pixel);
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
            // cnt is incremented outside the try, so it counts failed attempts too, while the
            // statistics count only successful draws.
            cnt++;
        }

        /// <summary>
        /// Draws the bitmap at its physical size with its top-left corner at x, y.
        /// </summary>
        public override void DrawImageUnscaled(BitmapObject bitmap, int x, int y) {
            if (_graphics == null || bitmap == null || !bitmap.IsDrawable())
                return;
            try {
                _graphics.DrawImageUnscaled((Bitmap) bitmap.GetBitmap(), x, y);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
        }

        public override void DrawImageUnscaled(BitmapObject bitmap, Rectangle destRect) {
            if (_graphics == null || bitmap == null || !bitmap.IsDrawable())
                return;
            try {
                // GDI+ takes only the rectangle's position here; the bitmap is not scaled or
                // cropped to its size.
                _graphics.DrawImageUnscaled((Bitmap) bitmap.GetBitmap(), new System.Drawing.Rectangle(destRect.X, destRect.Y, destRect.Width, destRect.Height));
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
        }

        /// <summary>
        /// Float twin that scales the whole bitmap into the given area.
        /// </summary>
        public override void DrawImage(BitmapObject image, float posX, float posY, float dstWidth, float dstHeight) {
            if(_graphics == null || image == null || !image.IsDrawable())
                return;
            try {
                _graphics.DrawImage((Bitmap) image.GetBitmap(), new RectangleF(posX, posY, dstWidth, dstHeight));
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Image);
            }
            catch {}
        }

        /// <summary>
        /// The size is in the Graphics' current page units. It is 0 by 0 when no Graphics is
        /// attached or when the font lookup or measuring throws.
        /// </summary>
        public override SizeF MeasureString(string text, FontManager fontMng, int fontIndex) {
            if (_graphics == null)
                return new SizeF(0, 0);
            try {
                Font font = (Font) fontMng.Get(fontIndex);
                System.Drawing.SizeF size = _graphics.MeasureString(text, font);
                return new SizeF(size.Width, size.Height);
            }
            catch {
            }
            return new SizeF(0, 0);
        }

        public override void DrawTextToBorder(Base.Drawing.Pen wmPen, string text, FontManager fontMng, PointF insertPointf, float ht, float rot, bool hollow, Base.Drawing.StringFormat format) {
            if (_graphics == null)
                return;
            System.Drawing.PointF point = new System.Drawing.PointF(insertPointf.X, insertPointf.Y);
            using (WinGraphicsPathObject textPath = new WinGraphicsPathObject()) {
                // The text is laid out as the job's own text is, which holds text under a unit
                // high (inches on paper) under Mono. If that fails, the path stays empty and the
                // fill or outline below draws nothing, but the call is still counted.
                textPath.AddText(text, fontMng, -1, ht, insertPointf, format);
                GraphicsPath path = (GraphicsPath) textPath.GetGraphicsPathObject();
                // The rotation turns the path about the insertion point and is skipped when
                // Tools.IsZero reports no rotation.
                using (MatrixManager MatrixMng = Platform.GetMatrixManager()) {
                    if (!Tools.IsZero(rot)) {
                        MatrixMng.RotateAt(rot, point.X, point.Y, MatrixOrder.Append);
                        path.Transform((Matrix) MatrixMng.Matrix);
                    }
                    // A solid text fill is always black whatever wmPen's colour; only hollow text
                    // uses wmPen, for the outline.
                    if (hollow == false) {
                        using (Brush brush = new SolidBrush(System.Drawing.Color.Black))
                            _graphics.FillPath(brush, path);
                    }
                    else
                        _graphics.DrawPath((Pen) wmPen.GetPen(), path);
                }
            }
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Text);
        }

        /// <summary>
        /// Chooses a font size from the rectangle's height. For height 200 the start is em 90, and
        /// the measured line height must end between 31 and 33.
        /// </summary>
        public override void DrawTextInRectangle(string text, string font, int pen, Rectangle rect, bool bold) {
            if (_graphics == null)
                return;
            float width = rect.Width;
            float height = rect.Height;
            FontStyle fs = bold ? FontStyle.Bold : FontStyle.Regular;
            Font fEm = null;
            System.Drawing.SizeF size;
            size = new System.Drawing.SizeF();
            // Convert.ToInt32 rounds, half to even, so em starts at about 45 % of the rectangle
            // height.
            float em = Convert.ToInt32(0.45 * Convert.ToInt32(height));
            fEm = new Font(font, em, fs);
            size = _graphics.MeasureString(text, fEm);
            int minHeight = Convert.ToInt32(0.155 * Convert.ToInt32(height));
            int maxHeight = Convert.ToInt32(0.165 * Convert.ToInt32(height));
            int minMax = 10;
            // Shrinks em in steps of 10 while the text is too tall, stopping once em is no longer
            // above 10.
            while (size.Height > maxHeight && em > minMax) {
                em = em - minMax;
                fEm.Dispose();
                fEm = new Font(font, em, fs);
                size = _graphics.MeasureString(text, fEm);
            }
            // Grows em in steps of 5 (integer half of minMax) until the measured height reaches
            // minHeight.
            while (size.Height < minHeight) {
                em = em + minMax / 2;
                fEm.Dispose();
                fEm = new Font(font, em, fs);
                size = _graphics.MeasureString(text, fEm);
            }
            // Text is placed from the Graphics origin at 3 % of the width and 78 % of the height;
            // rect.X and rect.Y are not used. For 300 by 200 the box is 9, 156, 291 by 44.
            int cornerPos = Convert.ToInt32(0.03 * Convert.ToInt32(width));
            int cornerHeightPos = Convert.ToInt32(0.78 * Convert.ToInt32(height));
            int textWidth = Convert.ToInt32(Convert.ToInt32(width) - cornerPos);
            int textHeight = Convert.ToInt32(Convert.ToInt32(height) - cornerHeightPos);
            // The colour comes from PenMng.Get() called without an index.
            using (SolidBrush solidBrush = new SolidBrush(((Pen) PenMng.Get()).Color))
                _graphics.DrawString(text, fEm, solidBrush, new System.Drawing.Rectangle(cornerPos, cornerHeightPos, textWidth, textHeight));
            fEm.Dispose();
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Text);
        }

        /// <summary>
        /// Uses posX, posY, fmt and FontScale as left by SetAlignmentAndScale, so that method must
        /// run first. rgb_brush needs at least three entries; a shorter array throws, which is
        /// caught.
        /// </summary>
        public override void DrawText(string text, int[] rgb_brush, string font, int emSize, bool bold) {
            if(_graphics == null)
                return;
            try {
                using (Font fEm = new Font(font, emSize * FontScale, bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular))
                using (Brush solidBrush = new SolidBrush(System.Drawing.Color.FromArgb(rgb_brush[0], rgb_brush[1], rgb_brush[2])))
                    _graphics.DrawString(text, fEm, solidBrush, posX, posY, fmt);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Text);
            }
            catch {}
        }

        /// <summary>
        /// The text is centred on the middle of width by height in 20-point italic Arial; for 400
        /// by 300 that is 200, 150.
        /// </summary>
        public override void DrawText(int[] rgb, string textString, int width, int height) {
            if (_graphics == null)
                return;
            try {
                using (StringFormat textFormat = new StringFormat()) {
                    // centre the text horizontally and vertically.
                    textFormat.Alignment = StringAlignment.Center;
                    textFormat.LineAlignment = StringAlignment.Center;
                    // determine the location of the text.
                    int textX = width / 2;
                    int textY = height / 2;
                    using (Font fEm = new Font("Arial", 20, System.Drawing.FontStyle.Italic))
                    using (Brush solidBrush = new SolidBrush(System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2])))
                        _graphics.DrawString(textString, fEm, solidBrush, textX, textY, textFormat);
                }
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Text);
            }
            catch {}
        }


        /// <summary>
        /// Draws at x, y with the font at fontIndex and the pen's colour; there is no try, so
        /// failures reach the caller.
        /// </summary>
        public override void DrawText(string text, FontManager fontMng, int fontIndex, int pen, float height, float x, float y, bool invertColour, float rot) {
            if (_graphics == null)
                return;
            using (SolidBrush solidBrush = new SolidBrush(((Pen) PenMng.Get(pen)).Color)) {
                _graphics.DrawString(text, (Font) fontMng.Get(fontIndex), solidBrush, x, y, StringFormat.GenericDefault);
                cnt++;
                StatsIncrement(StatisticsObject.DrawTypes.Text);
            }
        }

        /// <summary>
        /// The draw is counted even when GDI+ throws, since cnt and the statistics sit after the
        /// try.
        /// </summary>
        public override void DrawPath(GraphicsPathObject gpath, int pen) {
            if (_graphics == null)
                return;
            try {
                _graphics.DrawPath((Pen)PenMng.Get(pen), (System.Drawing.Drawing2D.GraphicsPath) gpath.GetGraphicsPathObject());
            }
            catch {}
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Region);
        }

        /// <summary>
        /// A temporary pen of default width is made from the colour; as with the indexed DrawPath,
        /// failures are still counted.
        /// </summary>
        public override void DrawPath(GraphicsPathObject gpath, Base.Drawing.Color colorIn) {
            if (_graphics == null)
                return;
            try {
                using (Pen pen = new Pen(GetColor(colorIn)))
                    _graphics.DrawPath(pen, (System.Drawing.Drawing2D.GraphicsPath) gpath.GetGraphicsPathObject());
            }
            catch {}
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Region);
        }

        /// <summary>
        /// Unlike DrawPath, this method counts only fills that succeed.
        /// </summary>
        public override void DrawFillPath(GraphicsPathObject gpath, Base.Drawing.Color colorIn) {
            if (_graphics == null)
                return;
            System.Drawing.Color colour = GetColor(colorIn);
            try {
                using (Brush brush = new SolidBrush(colour)) {
                    _graphics.FillPath(brush, (System.Drawing.Drawing2D.GraphicsPath) gpath.GetGraphicsPathObject());
                    cnt++;
                    StatsIncrement(StatisticsObject.DrawTypes.Region);
                }
            }
            catch {}
        }

        /// <summary>
        /// The rotation is applied to a copy of the caller's path, so the caller's path object
        /// keeps its original orientation.
        /// </summary>
        public override void DrawFillPath(GraphicsPathObject gpath, int pen, PointF center, float rotation) {
            if (_graphics == null)
                return;
            // The pen is looked up before the try, so a bad index throws to the caller before the
            // path is cloned.
            Pen p = (Pen) PenMng.Get(pen);
            System.Drawing.Drawing2D.GraphicsPath gp = (System.Drawing.Drawing2D.GraphicsPath) ((System.Drawing.Drawing2D.GraphicsPath) gpath.GetGraphicsPathObject()).Clone();
            try {
                using (Matrix matrix = new Matrix()) {
                    matrix.RotateAt(rotation, new System.Drawing.PointF(center.X, center.Y), MatrixOrder.Append);
                    gp.Transform(matrix);
                    using (SolidBrush solidBrush = new SolidBrush(p.Color))
                        _graphics.FillPath(solidBrush, gp);
                }
            }
            catch {}
            // The clone is disposed after the try, so it is released whether or not the fill
            // succeeded.
            gp.Dispose();
            cnt++;
            StatsIncrement(StatisticsObject.DrawTypes.Region);
        }


        /// <summary>
        /// true selects pixel units, and false selects inch units with bicubic interpolation for
        /// printing. Both turn on anti-aliasing, and cnt is reset so each pass counts from zero.
        /// </summary>
        public override void PrepareGraphics(bool pixelOrInch) {
            if (_graphics == null)
                return;
            if (pixelOrInch)
                _graphics.PageUnit = GraphicsUnit.Pixel;
            else {
                _graphics.PageUnit = GraphicsUnit.Inch;
                _graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            }
            _graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            _graphics.SmoothingMode = SmoothingMode.AntiAlias;
            cnt = 0;
        }

        public override void PrepareGraphicsAndClear(bool pixelOrInch, Base.Drawing.Color c1) {
            // Units and quality are set before clearing, so the clear applies to the freshly
            // prepared surface.
            PrepareGraphics(pixelOrInch);
            DrawClear(c1);
        }

        public override void DrawClear(Base.Drawing.Color c1) {
            if (_graphics == null)
                return;
            // Transparent is mapped directly to the GDI+ transparent colour instead of going
            // through ColorTools.
            if (c1 == Base.Drawing.Color.Transparent) {
                _graphics.Clear(System.Drawing.Color.Transparent);
                return;
            }
            System.Drawing.Color colour = ColorTools.FromBaseColor(c1);
            _graphics.Clear(colour);
        }

        public override void SetClip(GraphicsPathObject path) {
            if (_graphics == null)
                return;
            // Replaces the current clip with the path's area.
            _graphics.SetClip((System.Drawing.Drawing2D.GraphicsPath) path.GetGraphicsPathObject());
        }

        public override void ResetClip() {
            if (_graphics == null)
                return;
            // Restores an unlimited clip region.
            _graphics.ResetClip();
        }


        public override void ResetTransform() {
            if (_graphics == null)
                return;
            _graphics.ResetTransform();
        }

        /// <summary>
        /// Saves the current transform in mSave and rotates a copy about srcPoint. Calls do not
        /// nest: DrawRotateFinal restores only the transform saved by the latest call.
        /// </summary>
        public override void DrawRotateInitial(float rotation, PointF srcPoint) {
            try {
                if (_graphics == null)
                    return;
                mSave = _graphics.Transform;
                using (Matrix matrix = mSave.Clone()) {
                    matrix.RotateAt(rotation, new System.Drawing.PointF(srcPoint.X, srcPoint.Y));
                    _graphics.Transform = matrix;
                }
            }
            catch {}
        }

        /// <summary>
        /// Puts back the transform saved by DrawRotateInitial and releases it. With no saved
        /// transform it does nothing.
        /// </summary>
        public override void DrawRotateFinal() {
            if (_graphics == null)
                return;
            if (mSave != null) {
                try {
                    _graphics.Transform = mSave;
                    mSave.Dispose();
                    mSave = null;
                }
                catch {}
            }
        }


        public override void TransformPoints(PointF[] pts, bool destDevice) {
            if (_graphics == null)
                return;
            // Mono's GDI+ leaves the points as they are; an inch of the page (the printing unit)
            // is DpiX by DpiY device pixels at the page scale.
            if (_graphics.PageUnit == GraphicsUnit.Inch) {
                // With DpiX 600 and PageScale 1, a point at X 2 inches becomes 1200 device pixels,
                // and division undoes this.
                float sx = _graphics.DpiX * _graphics.PageScale;
                float sy = _graphics.DpiY * _graphics.PageScale;
                for (int i = 0; i < pts.Length; i++) {
                    pts[i].X = destDevice ? pts[i].X * sx : pts[i].X / sx;
                    pts[i].Y = destDevice ? pts[i].Y * sy : pts[i].Y / sy;
                }
                return;
            }
            // Other units go through GDI+ on a converted copy, and the results are written back,
            // so the caller's array is changed in place.
            System.Drawing.PointF[] ps = GetPointFArray(pts);
            if (destDevice)
                _graphics.TransformPoints(CoordinateSpace.Device, CoordinateSpace.Page, ps);
            else
                _graphics.TransformPoints(CoordinateSpace.Page, CoordinateSpace.Device, ps);
            int ix = 0;
            foreach (System.Drawing.PointF p in ps) {
                pts[ix].X = p.X;
                pts[ix].Y = p.Y;
                ix++;
            }
        }

        #region protected

        protected static System.Drawing.Color GetColor(Base.Drawing.Color colourIn) {
            return ColorTools.FromBaseColor(colourIn);
        }

        /// <summary>
        /// Copies only the first length points; length must not exceed pts.Length.
        /// </summary>
        protected static System.Drawing.PointF[] GetPointFArray(PointF[] pts, int length) {
            System.Drawing.PointF[] ps = new System.Drawing.PointF[length];
            for (int ix = 0; ix < length; ix++)
                ps[ix] = new System.Drawing.PointF(pts[ix].X, pts[ix].Y);
            return ps;
        }

        protected static System.Drawing.PointF[] GetPointFArray(PointF[] pts) {
            return GetPointFArray(pts, pts.Length);
        }

        #endregion

        /// <summary>
        /// The font scale is the smaller of x and y when x &gt; 1, otherwise the larger, and is
        /// then multiplied by 0.85 or 1.15. x 2, y 1.5 gives 1.275, and x 0.5, y 0.8 gives 0.92.
        /// </summary>
        public override void SetAlignmentAndScale(string align, int posXin, int posYin, float x, float y) {
            posX = posXin;
            posY = posYin;
            if (x > 1)
                FontScale = x > y ? y : x;
            else
                FontScale = x < y ? y : x;
            if (x > 1)
                FontScale *= 0.85f;
            else
                FontScale *= 1.15f;
            float wd = Width;
            float ht = Height;
            // A new format is built on each call, starting near-aligned on both axes.
            fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Near;
            fmt.LineAlignment = StringAlignment.Near;
            switch (align) {
            case "centre centre":
            case "centre centre2":
                fmt.Alignment = StringAlignment.Center;
                fmt.LineAlignment = StringAlignment.Center;
                // Centres text on the drawing's middle and ignores posXin and posYin.
                posX = (int) (wd / 2);
                posY = (int) (ht / 2);
                break;

            case "centre centre3":
                fmt.Alignment = StringAlignment.Center;
                fmt.LineAlignment = StringAlignment.Center;
                // Shifts the centre right by a twentieth and down by an eighth of the height; for
                // 400 by 200 that is 210, 125.
                posX = (int) (wd / 2 + ht / 20);
                posY = (int) (ht / 2 + ht / 8);
                break;

            default:
                // Other alignments keep near alignment and scale the given position; 100, 50 with
                // x 2, y 1.5 gives 200, 75.
                posX = (int) (posX * x);
                posY = (int) (posY * y);
                break;
            }
        }

        #region private
        /// <summary>
        /// Text format for the colour-array DrawText, built by SetAlignmentAndScale.
        /// </summary>
        private StringFormat fmt;
        private Graphics _graphics;
        /// <summary>
        /// Transform saved by DrawRotateInitial; it is null when no rotation is pending.
        /// </summary>
        private Matrix mSave = null;
        #endregion
    }
}
