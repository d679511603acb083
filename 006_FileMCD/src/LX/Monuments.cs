/*
 * Collects each Monument child element, with no wrapping element, into the Monument array in
 * document order.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A group of monuments.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Monuments
    {
        [XmlElement("Monument")]
        public Monument[] Monument { get; set; }
    }
}
