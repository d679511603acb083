using System;
using System.Globalization;
using Base.Drawing;

namespace File_MCD.SVG
{
    /// <summary>
    /// A drawable object read from or written to SVG. Its class attribute carries the flags
    /// "locked", "rotateable" and "multitouch".
    /// </summary>
    public abstract class SvgDrawObject
    {
        public string Class { get; set; }

        public bool IsLocked
        {
            get { return HasClass("locked"); }
        }

        public bool IsRotated
        {
            get { return HasClass("rotateable"); }
        }

        public bool IsMultiTouch
        {
            get { return HasClass("multitouch"); }
        }

        private bool HasClass(string name)
        {
            if (string.IsNullOrEmpty(Class))
            {
                return false;
            }
            foreach (string c in Class.Split(' '))
            {
                if (string.Compare(c, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handle 1 is the first corner or end; the others follow the object's outline.
        /// </summary>
        public abstract PointF GetHandle(int handleNumber);

        public abstract string GetXmlStr(SizeF scale);

        /// <summary>
        /// Rescales the object from oldscale to newscale.
        /// </summary>
        public abstract void Resize(SizeF newscale, SizeF oldscale);

        /// <summary>
        /// An SVG length in pixels: plain numbers and px as they are, in/cm/mm/pt/pc by the dpi.
        /// </summary>
        public static double ParseSize(string value, float dpi)
        {
            string text = value.Trim().ToLower();
            double factor = 1;
            string[] units = { "px", "in", "cm", "mm", "pt", "pc" };
            double[] factors = { 1, dpi, dpi / 2.54, dpi / 25.4, dpi / 72.0, dpi / 6.0 };
            for (int i = 0; i < units.Length; i++)
            {
                if (text.EndsWith(units[i]))
                {
                    factor = factors[i];
                    text = text.Substring(0, text.Length - units[i].Length);
                    break;
                }
            }
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) * factor;
        }

        /// <summary>
        /// A coordinate attribute, or 0 when it is missing or no number.
        /// </summary>
        protected static float ParseFloat(SvgElement ele, string name)
        {
            float value;
            string text = ele.GetAttribute(name).Trim().ToLower();
            if (text.EndsWith("px"))
            {
                text = text.Substring(0, text.Length - 2);
            }
            float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        protected static string Number(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        protected static string XmlText(string text)
        {
            return System.Security.SecurityElement.Escape(text ?? "");
        }

        protected string ClassAttribute()
        {
            return string.IsNullOrEmpty(Class) ? "" : " class=\"" + XmlText(Class) + "\"";
        }
    }
}
