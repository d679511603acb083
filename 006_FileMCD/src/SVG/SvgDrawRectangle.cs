/*
 * An axis-aligned rectangle held in drawing units. It is built from an SvgRect, written as an
 * unfilled black outline, and rescaled in place by Resize. GetHandle works out its eight grip
 * points from the top left corner and size each time it is called, so they follow any resize.
 */
using System;
using Base.Drawing;

namespace File_MCD.SVG
{
    /// <summary>
    /// A rectangle. Its eight handles run round it from the top left: 1, 3, 5 and 7 are the
    /// corners, the even handles the middles of the sides.
    /// </summary>
    public class SvgDrawRectangle : SvgDrawObject
    {
        private float x, y, width, height;

        public SvgDrawRectangle(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// x and width are scaled by scale.X, and y and height by scale.Y.
        /// </summary>
        public static SvgDrawRectangle Create(SvgRect rect, JaltaRa.PointD scale)
        {
            SvgDrawRectangle draw = new SvgDrawRectangle(
                (float)(ParseFloat(rect, "x") * scale.X), (float)(ParseFloat(rect, "y") * scale.Y),
                (float)(ParseFloat(rect, "width") * scale.X), (float)(ParseFloat(rect, "height") * scale.Y));
            draw.Class = rect.GetAttribute("class");
            return draw;
        }

        public override PointF GetHandle(int handleNumber)
        {
            // With x = 0, y = 0, width = 10 and height = 4, handle 2 is (5, 0), handle 4 is (10,
            // 2) and handle 6 is (5, 4).
            float xCenter = x + width / 2;
            float yCenter = y + height / 2;
            switch (handleNumber)
            {
                case 1: return new PointF(x, y);
                case 2: return new PointF(xCenter, y);
                case 3: return new PointF(x + width, y);
                case 4: return new PointF(x + width, yCenter);
                case 5: return new PointF(x + width, y + height);
                case 6: return new PointF(xCenter, y + height);
                case 7: return new PointF(x, y + height);
                // Handle 8, and any number outside 1 to 7, gives the middle of the left side.
                default: return new PointF(x, yCenter);
            }
        }

        public override string GetXmlStr(SizeF scale)
        {
            return "<rect x=\"" + Number(x * scale.Width) + "\" y=\"" + Number(y * scale.Height) +
                "\" width=\"" + Number(width * scale.Width) + "\" height=\"" + Number(height * scale.Height) +
                "\" fill=\"none\" stroke=\"black\"" + ClassAttribute() + " />\r\n";
        }

        public override void Resize(SizeF newscale, SizeF oldscale)
        {
            // Origin and size scale by the same ratio, so the rectangle keeps its shape relative
            // to the scale.
            x = x * newscale.Width / oldscale.Width;
            width = width * newscale.Width / oldscale.Width;
            y = y * newscale.Height / oldscale.Height;
            height = height * newscale.Height / oldscale.Height;
        }
    }
}
