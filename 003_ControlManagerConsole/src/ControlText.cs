using Base.Drawing;
using System;
using System.Xml.Serialization;
using ControlManagerConsole;
using Base.Images;

namespace ControlManagerConsole
{
    // v2.0 -> initial creation, based on ControlManager V1.0

    /// <summary>
    /// Used to store the details for an individual control text for a layout
    /// XML -> CS
    /// This has an XMLAttribute for each variable
    /// </summary>
    [Serializable] // needed for XMLElement Serialization
    public class ControlText : ControlBase
    {
        [XmlAttribute]
        public string textString;
        /// <summary>
        /// Three comma-separated components, red,green,blue.
        /// </summary>
        [XmlAttribute]                       //    16,16,16
        public string colourRGB = "0,0,0";  
        [XmlAttribute]
        public string fontname = "Arial";          // font name
        [XmlAttribute]
        public string align = "top left";  // tl,co,tr   
        [XmlAttribute]
        public float fontheight = 22;       // 10
        /// <summary>
        /// Empty matches every product.
        /// </summary>
        [XmlAttribute]
        public string product = "";         // dgs or mcts or empty for all

                    
        /// <summary>
        /// Parameterless constructor required by XmlSerializer.
        /// </summary>
        public ControlText()
        {
        }

        public ControlText(int id, int x, int y, string basename)
            : base(id, x, y)
        {
           this.textString = basename;
        }
      
        /// <summary>
        /// An empty product matches every product. Otherwise the names are compared ignoring case.
        /// </summary>
        public override bool IsProductMatching(string prod)
        {
            if (String.IsNullOrEmpty(product) || String.Compare(prod, product, true) == 0)
            {
                return true;
            }
            return false;
        }
        
        public override void Draw(GraphicsObject grPhoto, ImageList imageMgr, string menu)
        {
            // Position is given unscaled, and the alignment call takes the scale factors.
            grPhoto.SetAlignmentAndScale(align, posX, posY, imageMgr.ConsoleScaleX, imageMgr.ConsoleScaleY);

            // The font height is scaled by Y only and rounded, e.g. 22 × 1.5 = 33.5 gives 33.
            grPhoto.DrawText(textString, CommonSettings.CStools.GetRGB(colourRGB), fontname, (int)(fontheight * imageMgr.ConsoleScaleY + 0.5f), true);        
        } // Draw
    }
}
