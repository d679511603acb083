/*
 * A straight line held in drawing units. It is built from an SvgLine scaled per axis, written back
 * out with a scale, and rescaled in place by Resize. x values always use the horizontal factor and
 * y values the vertical one.
 */
using System;
using Base.Drawing;

namespace File_MCD.SVG
{
    /// <summary>
    /// A line from (x1, y1) to (x2, y2); handle 1 is the start, handle 2 the end.
    /// </summary>
    public class SvgDrawLine : SvgDrawObject
    {
        private float x1, y1, x2, y2;

        public SvgDrawLine(float x1, float y1, float x2, float y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }

        /// <summary>
        /// x1 = 5, y1 = 5 with scale (2, 3) gives a start point of (10, 15).
        /// </summary>
        public static SvgDrawLine Create(SvgLine line, JaltaRa.PointD scale)
        {
            SvgDrawLine draw = new SvgDrawLine(
                (float)(ParseFloat(line, "x1") * scale.X), (float)(ParseFloat(line, "y1") * scale.Y),
                (float)(ParseFloat(line, "x2") * scale.X), (float)(ParseFloat(line, "y2") * scale.Y));
            draw.Class = line.GetAttribute("class");
            return draw;
        }

        public override PointF GetHandle(int handleNumber)
        {
            // Any handle number other than 1 returns the end point.
            return (handleNumber == 1) ? new PointF(x1, y1) : new PointF(x2, y2);
        }

        public override string GetXmlStr(SizeF scale)
        {
            // The stroke is always written as black; the class is the only styling carried over.
            return "<line x1=\"" + Number(x1 * scale.Width) + "\" y1=\"" + Number(y1 * scale.Height) +
                "\" x2=\"" + Number(x2 * scale.Width) + "\" y2=\"" + Number(y2 * scale.Height) +
                "\" stroke=\"black\"" + ClassAttribute() + " />\r\n";
        }

        public override void Resize(SizeF newscale, SizeF oldscale)
        {
            // Both ends are moved by the ratio of the new scale to the old one, per axis.
            x1 = x1 * newscale.Width / oldscale.Width;
            x2 = x2 * newscale.Width / oldscale.Width;
            y1 = y1 * newscale.Height / oldscale.Height;
            y2 = y2 * newscale.Height / oldscale.Height;
        }
    }
}
