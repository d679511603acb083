/*
 * Keeps a rectangle entity in two forms: world corners fromWorld and toWorld, which the handles
 * read and edit, and an integer screen box used for drawing, hit testing and intersection.
 * MoveHandleTo, Move and the path constructor change the world corners first. They then call
 * SetRectangle(bool), which projects the corners through the draw area's WorldToScreenOrBitmap
 * into the box. Draw shifts the box by ViewStart for bitmap output and normalizes it, so corners
 * in either order still paint. It fills first when Filled is set and outlines afterwards.
 */
using System;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using Base;
using Base.Drawing;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Defines a rectangle.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DrawRectangle : Entity
    {
        /// <summary>
        /// The screen box's width and height are the projected corner differences, so either can be
        /// negative until the box is normalized.
        /// </summary>
        private Rectangle rectangle;
        protected Rectangle Rectangle
        {
            get
            {
                return rectangle;
            }
            set
            {
                rectangle = value;
            }
        }
        /// <summary>
        /// World corners; handle 1 returns fromWorld and handle 5 returns toWorld.
        /// </summary>
        private PointD fromWorld = new PointD();
        private PointD toWorld = new PointD();

        // for the VectorPath constructor
        private Color FillColor = Color.Aquamarine;
        private bool Filled = true;

        /// <summary>
        /// The box is 0,0,1,1 and the world corners keep their initial values; Clone then
        /// overwrites all of them.
        /// </summary>
        public DrawRectangle()
        {
            SetRectangle(0, 0, 1, 1);
        }

        /// <summary>
        /// Both world corners start at fromW, giving zero world extent, while the screen box comes
        /// directly from here, width and height.
        /// </summary>
        public DrawRectangle(DrawAreaControl drawarea, PointD fromW, PointI here, int width, int height)
        {
            fromWorld.Copy(fromW);
            toWorld.Copy(fromW);
            Settings(drawarea);
            SetRectangle(here.X, here.Y, width, height);
        }

        public DrawRectangle(DrawAreaControl drawarea, VectorPathBase path)
        {
            // The path location becomes the lower corner: adding size.Y raises fromWorld, and
            // toWorld lands at X + size.X and the original Y. For example, location (2,3) and size
            // (4,5) give fromWorld (2,8) and toWorld (6,3).
            fromWorld = path.GetRectangleLocation();
            PointD pt = path.GetRectangleSize();
            fromWorld.Y += pt.Y;
            Filled = false;
            toWorld.Copy(fromWorld.X + pt.X, fromWorld.Y - pt.Y);
            Settings(drawarea);
            SetRectangle(true);
        }

        // Draw this point in the passed Graphics context, used internally.
        public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            int left = this.rectangle.X;
            int top = this.rectangle.Y;
            // The stored box is shifted by ViewStart only for bitmap output.
            if (BitmapNotScreen)
            {
                left = left - dcm.ViewStart.X;
                top = top - dcm.ViewStart.Y;
            }

            Rectangle rr = GeometryTools.GetNormalizedRectangle(left, top, left + this.rectangle.Width, top + rectangle.Height);

            // The fill comes first so the outline is painted over it.
            if (Filled)
                DrawingToolsEx.DrawRectangle(g, FillColor, rr, true);

            DrawingToolsEx.DrawRectangle(g, pen, rr);
        }

        public override Entity Clone()
        {
            DrawRectangle entityNew = new DrawRectangle();
            // The screen box, world corners and fill settings are copied.
            entityNew.rectangle = this.rectangle;
            entityNew.fromWorld.Copy(this.fromWorld);
            entityNew.toWorld.Copy(this.toWorld);
            entityNew.FillColor = this.FillColor;
            entityNew.Filled = this.Filled;
            CopyTo(entityNew);
            return entityNew;
        }

        protected void SetRectangle(int x, int y, int width, int height)
        {
            this.rectangle.X = x;
            this.rectangle.Y = y;
            this.rectangle.Width = width;
            this.rectangle.Height = height;
        }

        // Get the number of handles for the point.
        public override int HandleCount
        {
            get
            {
                return 8;
            }
        }

        // Get the point for the specified handle number (1 based).
        public override PointD GetHandleD(int handleNumber)
        {
            // Handles 1 and 5 return copies of the corners; the rest mix corner and centre
            // coordinates. With fromWorld (0,10) and toWorld (4,0), handle 2 gives (2,10), 4 gives
            // (4,5), 7 gives (0,0) and 8 gives (0,5).
            if (handleNumber == 1)
            {
                return new PointD(fromWorld);
            }
            else if (handleNumber == 5)
                return new PointD(toWorld);
            double x = fromWorld.X;
            double y = fromWorld.Y;

            double CenterXW = (fromWorld.X + toWorld.X) / 2.0;
            double CenterYW = (fromWorld.Y + toWorld.Y) / 2.0;

            switch (handleNumber)
            {
                case 2: //Top Center
                    x = CenterXW;
                    break;
                case 3: //Top Right
                    x = toWorld.X;
                    break;
                case 4: //Middle Right
                    x = toWorld.X;
                    y = CenterYW;
                    break;
                case 5: //Bottom Right
                    x = toWorld.X;
                    y = toWorld.Y;
                    break;
                case 6: //Bottom Center
                    x = CenterXW;
                    y = toWorld.Y;
                    break;
                case 7: //Bottom Left
                    y = toWorld.Y;
                    break;
                case 8: //Middle Left
                    y = CenterYW;
                    break;
                case 1: //Top Left
                default:
                    break;
            }

            return new PointD(x, y);
        }

        // Hit testing.
        // Return:
        //  -1 - no hit
        //   0 - hit anywhere
        //   > 0 - handle number if one of the handles is hit
        //

        public override int HitTest(DrawControlManager dcmMng)
        {
            // Handle hits are tested only while the rectangle is selected; otherwise only a
            // hit on the body is reported.
            if (Selected)
            {
                // The base handle test runs first, so a handle hit takes priority over a body hit.
                int handleNumber = base.HitTest(dcmMng);
                if (handleNumber != -1)
                    return handleNumber;
            }

            if (PointInObject(dcmMng.Touch.ScreenPoint) == true)
                return 0;

            return -1;
        }

        // Test whether the point is inside the rectangle.
        protected override bool PointInObject(PointI point)
        {
            return rectangle.Contains(point.X, point.Y);
        }


        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles on opposite sides of the box share a cursor: 1 with 5, 2 with 6, 3 with 7,
            // and 4 with 8.
            switch (handleNumber)
            {
                case 1: //Top Left
                    return Platform.GetCursor(CursorType.SizeNESW);
                case 2: //Top Center
                    return Platform.GetCursor(CursorType.SizeNS);
                case 3: //Top Right
                    return Platform.GetCursor(CursorType.SizeNWSE);
                case 4: //Middle Right
                    return Platform.GetCursor(CursorType.SizeWE);
                case 5: //Bottom Right
                    return Platform.GetCursor(CursorType.SizeNESW);
                case 6: //Bottom Center
                    return Platform.GetCursor(CursorType.SizeNS);
                case 7: //Bottom Left
                    return Platform.GetCursor(CursorType.SizeNWSE);
                case 8: //Middle Left
                    return Platform.GetCursor(CursorType.SizeWE);
            }

            return Platform.GetCursor(CursorType.Default);
        }

        public override void MoveHandleTo(PointD pointD, int handleNumber)
        {
            double left = this.fromWorld.X;
            double top = this.fromWorld.Y;
            double right = this.toWorld.X;
            double bottom = this.toWorld.Y;

            // Each handle rewrites only the edges it touches; for example, dragging handle 4 to
            // (7,3) sets right to 7 and leaves top and bottom unchanged. The corners are not
            // reordered, so dragging past the opposite edge gives a negative box.
            switch (handleNumber)
            {
                case 1: //Top Left
                    left = pointD.X;
                    top = pointD.Y;
                    break;
                case 2: //Top Center
                    top = pointD.Y;
                    break;
                case 3: //Top Right
                    right = pointD.X;
                    top = pointD.Y;
                    break;
                case 4: //Middle Right
                    right = pointD.X;
                    break;
                case 5: //Bottom Right
                    right = pointD.X;
                    bottom = pointD.Y;
                    break;
                case 6: //Bottom Center
                    bottom = pointD.Y;
                    break;
                case 7: //Bottom Left
                    left = pointD.X;
                    bottom = pointD.Y;
                    break;
                case 8: //Middle Left
                    left = pointD.X;
                    break;
            }

            fromWorld.Copy(left, top);
            toWorld.Copy(right, bottom);

            SetRectangle(false);

        }
        private void SetRectangle(bool BitmapNotScreen)
        {
            // With no draw area the box falls back to fixed corners (100,100) and (1000,1000),
            // which gives 100,100,900,900.
            PointI from = new PointI(100, 100);
            PointI to = new PointI(1000, 1000);
            if (dac != null)
            {
                from = dac.DcmMng.WorldToScreenOrBitmap(fromWorld.X, fromWorld.Y, BitmapNotScreen);
                to = dac.DcmMng.WorldToScreenOrBitmap(toWorld.X, toWorld.Y, BitmapNotScreen);
            }

            // Every reprojection sets Dirty.
            Dirty = true;
            SetRectangle(from.X, from.Y, to.X - from.X, to.Y - from.Y);
        }

        public override bool IntersectsWith(Rectangle rectangle, WorldPoint[] poly)
        {
            // Compares the screen box with the given rectangle, not the world corners.
            return this.Rectangle.IntersectsWith(rectangle);
        }

        /// <summary>
        /// Moves both world corners, then rebuilds the screen box in screen coordinates.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            // Both corners shift by the same amount, so the world size is kept.
            fromWorld.X += deltaX;
            fromWorld.Y += deltaY;
            toWorld.X += deltaX;
            toWorld.Y += deltaY;
            SetRectangle(false);
        }

        public override void Dump()
        {
            base.Dump();
            // Written after the base dump, using the invariant culture so the numbers read the
            // same in every locale.
            Trace.WriteLine("rectangle.X = " + rectangle.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Trace.WriteLine("rectangle.Y = " + rectangle.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Trace.WriteLine("rectangle.Width = " + rectangle.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Trace.WriteLine("rectangle.Height = " + rectangle.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override void Normalize()
        {
            // Replaces the stored box with the result of GetNormalizedRectangle(true, rectangle).
            rectangle = GeometryTools.GetNormalizedRectangle(true, rectangle);
        }

    }
}
