/*
 * Describes a note placed on a drawing, either text or image according to Type, whose styling is
 * read from a Feature's properties. SetMainAttributes must run first: it stores the Feature and
 * parses height, rotation and justify into fields. The visible, font and style getters read that
 * same Feature on each access, so they throw if Attributes is still null.
 */
using System;

namespace JaltaRa
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FieldNote
    {
        public string Type;
        public string Text;
        public float Rotation;
        public double Height;
        public string Justify;
        public PointD InsertPoint;
        public Feature Attributes;

        public bool IsImage
        {
            get { return (this.Type == "mcImage"); }
        }
        public bool IsText
        {
            get { return (this.Type == "mcText"); }
        }
        /// <summary>
        /// A missing key means visible; any value other than exactly "1" means hidden, so "true" or
        /// "yes" reads as false.
        /// </summary>
        public bool visible 
        {
            get 
            {
                if (!Attributes.Properties.ContainsKey("visible"))
                {
                    return true;
                }
                return (Attributes.Properties["visible"] == "1");
            }
        
        }
        public string font 
        {
            get
            {
                if (Attributes.Properties.ContainsKey("font"))
                {
                    return Attributes.Properties["font"];
                }
                return "Arial";
            }
        }
        /// <summary>
        /// As with italic, underline and strikethrough, only the exact string "1" switches the
        /// style on, and a missing key gives false.
        /// </summary>
        public bool bold
        {
            get
            {
                if (!Attributes.Properties.ContainsKey("bold"))
                {
                    return false;
                }
                return (Attributes.Properties["bold"] == "1");
            }
        }
        public bool italic
        {
            get
            {
                if (!Attributes.Properties.ContainsKey("italic"))
                {
                    return false;
                }
                return (Attributes.Properties["italic"] == "1");
            }
        }
        public bool underline
        {
            get
            {
                if (!Attributes.Properties.ContainsKey("underline"))
                {
                    return false;
                }
                return (Attributes.Properties["underline"] == "1");
            }
        }
        public bool strikethrough
        {
            get
            {
                if (!Attributes.Properties.ContainsKey("strikethrough"))
                {
                    return false;
                }
                return (Attributes.Properties["strikethrough"] == "1");
            }
        }
        public void SetMainAttributes(Feature attr)
        {
            Attributes = attr;
            // Defaults are set first and kept when a key is missing or does not parse: height
            // "abc" leaves Height at 2.5, while rotation "45.5" sets Rotation to 45.5f.
            double dnum = 0.0;
            Rotation = 90;
            Justify = "Bottom Left";
            Height = 2.5;
            if (Attributes.Properties.ContainsKey("height"))
            {
                if (double.TryParse(Attributes.Properties["height"], out dnum))
                {
                    Height = dnum;
                }
            }
            if (Attributes.Properties.ContainsKey("rotation"))
            {
                if (double.TryParse(Attributes.Properties["rotation"], out dnum))
                {
                    Rotation = (float)dnum;
                }
            }
            // Justify is copied as given, with no check, so any string passes through.
            if (Attributes.Properties.ContainsKey("justify"))
            {
                Justify = Attributes.Properties["justify"];
            }

        }

    }
}
