using System;
using System.Xml.Serialization;
using ControlManagerConsole;
using Base.Drawing;
using Base.Images;

namespace ControlManagerConsole
{
    // v2.0 -> initial creation, based on ControlManager.

    /// (used to store the xml file details in a recognised C# format)
    // SF - serialized xml file
    // CS - loaded xml 

    /// <summary>
    /// Used to store the details for an individual control for a layout
    /// XML -> SF -> CS
    /// Has an XMLAttribute for variables
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ControlText))]
    [XmlInclude(typeof(ControlImage))]
    public class ControlBase
    {
        /// <summary>
        /// Identifier, position and scaling inputs are read from XML attributes. Positions are in
        /// unscaled console units.
        /// </summary>
        [XmlAttribute]
        public int id;
        [XmlAttribute]
        public int posX;
        [XmlAttribute]
        public int posY;

        /// <summary>
        /// Parameterless constructor required by XmlSerializer.
        /// </summary>
        public ControlBase()
        {
        }

        public ControlBase(int id, int x, int y)
        {
            this.id = id;
            this.posX = x;
            this.posY = y;
        }

        // Is the product variable of the item matching the current product
        public virtual bool IsProductMatching(string prod)
        {
            // The base item ignores the product and always matches.
            return true;
        }

        //XML does not want to manage an abstract item as base class.
        public virtual void Draw(GraphicsObject grPhoto, ImageList imageMgr, string menu)
        {
        }
    } // ControlBase
}
