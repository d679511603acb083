/*
 * An image read from an SvgImage and held in drawing units. Create multiplies the SVG values by
 * one scale, GetXmlStr multiplies them back out by another, and Resize converts the stored values
 * from an old scale to a new one. Between these calls the fields always stay in the current
 * drawing scale.
 */
using System;
using Base.Drawing;

namespace File_MCD.SVG
{
    /// <summary>
    /// An image placed by its top left corner (handle 1) and size. The role attribute names what
    /// the image stands for ("Alias:name" gives it another name).
    /// </summary>
    public class SvgDrawImage : SvgDrawObject
    {
        private float x, y, width, height;
        private string role;

        public string FileName { get; set; }

        public SvgDrawImage(string fileName, string role, float x, float y, float width, float height)
        {
            FileName = fileName;
            this.role = role;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// x and width use scale.X, while y and height use scale.Y. For example, x = 10 with
        /// scale.X = 2 is stored as 20. The file name comes from href, which also covers xlink:href
        /// as read.
        /// </summary>
        public static SvgDrawImage Create(SvgImage image, JaltaRa.PointD scale)
        {
            SvgDrawImage draw = new SvgDrawImage(image.GetAttribute("href"), image.GetAttribute("role"),
                (float)(ParseFloat(image, "x") * scale.X), (float)(ParseFloat(image, "y") * scale.Y),
                (float)(ParseFloat(image, "width") * scale.X), (float)(ParseFloat(image, "height") * scale.Y));
            draw.Class = image.GetAttribute("class");
            return draw;
        }

        public string GetRole()
        {
            return role;
        }

        public float GetRectWidth()
        {
            return width;
        }

        public float GetRectHeight()
        {
            return height;
        }

        /// <summary>
        /// Every handle number returns the top left corner.
        /// </summary>
        public override PointF GetHandle(int handleNumber)
        {
            return new PointF(x, y);
        }

        public override string GetXmlStr(SizeF scale)
        {
            // The role attribute is written only when role is non-empty.
            string roleAttribute = string.IsNullOrEmpty(role) ? "" : " role=\"" + XmlText(role) + "\"";
            // The file name goes out as xlink:href, which reads back into href.
            return "<image x=\"" + Number(x * scale.Width) + "\" y=\"" + Number(y * scale.Height) +
                "\" width=\"" + Number(width * scale.Width) + "\" height=\"" + Number(height * scale.Height) +
                "\" xlink:href=\"" + XmlText(FileName) + "\"" + roleAttribute + ClassAttribute() + " />\r\n";
        }

        /// <summary>
        /// Each value is multiplied by new over old. A width of 100 moving from scale 2 to scale 3
        /// becomes 150. An old scale of 0 gives an infinite or NaN value, because float division
        /// does not throw.
        /// </summary>
        public override void Resize(SizeF newscale, SizeF oldscale)
        {
            x = x * newscale.Width / oldscale.Width;
            width = width * newscale.Width / oldscale.Width;
            y = y * newscale.Height / oldscale.Height;
            height = height * newscale.Height / oldscale.Height;
        }
    }
}
