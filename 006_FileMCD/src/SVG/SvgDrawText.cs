/*
 * A text item in drawing units with its font, colour and horizontal alignment. Create reads SVG
 * presentation attributes into these properties, and GetXmlStr maps them back into SVG attributes.
 * Resize moves the anchor point and scales the font height with the vertical scale only.
 */
using System;
using Base.Drawing;

namespace File_MCD.SVG
{
    /// <summary>
    /// A text at (x, y), handle 1, with its font, colour and horizontal anchor.
    /// </summary>
    public class SvgDrawText : SvgDrawObject
    {
        private float x, y;

        public string Text { get; set; }
        public SvgFont Font { get; set; }
        public System.Drawing.Color Stroke { get; set; }
        public StringFormat TextAnchor { get; set; }

        public SvgDrawText(float x, float y, string fontName, float height, string text)
        {
            this.x = x;
            this.y = y;
            Text = text;
            // An empty or missing font family falls back to Arial. The font starts non-bold, black
            // and left-aligned (Near).
            Font = new SvgFont(string.IsNullOrEmpty(fontName) ? "Arial" : fontName, height, false);
            Stroke = System.Drawing.Color.Black;
            TextAnchor = new StringFormat();
            TextAnchor.Alignment = StringAlignment.Near;
        }

        public static SvgDrawText Create(SvgText text, JaltaRa.PointD scale)
        {
            SvgDrawText draw = new SvgDrawText(
                (float)(ParseFloat(text, "x") * scale.X), (float)(ParseFloat(text, "y") * scale.Y),
                text.GetAttribute("font-family"), (float)(ParseFloat(text, "font-size") * scale.Y), text.Value);
            draw.Class = text.GetAttribute("class");
            string weight = text.GetAttribute("font-weight");
            // Only the literal values "bold" and "bolder" set bold, so a numeric weight such as
            // 700 stays normal.
            draw.Font.Bold = weight == "bold" || weight == "bolder";
            string colour = text.GetAttribute("stroke");
            // stroke is tried first, then fill.
            if (string.IsNullOrEmpty(colour))
            {
                colour = text.GetAttribute("fill");
            }
            // "none", a missing colour or a colour FromHtml cannot parse leaves the text black; a
            // parse failure is swallowed.
            if (!string.IsNullOrEmpty(colour) && colour != "none")
            {
                try
                {
                    draw.Stroke = System.Drawing.ColorTranslator.FromHtml(colour);
                }
                catch (Exception)
                {
                }
            }
            // "middle" maps to Center and "end" to Far. Anything else, including "start" or no
            // value, stays Near.
            string anchor = text.GetAttribute("text-anchor");
            if (anchor == "middle")
            {
                draw.TextAnchor.Alignment = StringAlignment.Center;
            }
            else if (anchor == "end")
            {
                draw.TextAnchor.Alignment = StringAlignment.Far;
            }
            return draw;
        }

        public override PointF GetHandle(int handleNumber)
        {
            return new PointF(x, y);
        }

        public override string GetXmlStr(SizeF scale)
        {
            // The reverse of the mapping in Create. The Stroke colour is not part of the output.
            string anchor = "start";
            if (TextAnchor.Alignment == StringAlignment.Center)
            {
                anchor = "middle";
            }
            else if (TextAnchor.Alignment == StringAlignment.Far)
            {
                anchor = "end";
            }
            return "<text x=\"" + Number(x * scale.Width) + "\" y=\"" + Number(y * scale.Height) +
                "\" font-family=\"" + XmlText(Font.FontFamilyName) + "\" font-size=\"" + Number(Font.Height * scale.Height) +
                (Font.Bold ? "\" font-weight=\"bold" : "") + "\" text-anchor=\"" + anchor + "\"" + ClassAttribute() + ">" +
                XmlText(Text) + "</text>\r\n";
        }

        public override void Resize(SizeF newscale, SizeF oldscale)
        {
            x = x * newscale.Width / oldscale.Width;
            y = y * newscale.Height / oldscale.Height;
            // The font height follows the vertical ratio only. Text at height 10 moving from scale
            // 1 to scale 2 becomes 20, whatever the horizontal change.
            Font.Height = Font.Height * newscale.Height / oldscale.Height;
        }
    }
}
