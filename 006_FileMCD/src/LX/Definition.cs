/*
 * Maps a surface Definition. Pnts writes its P items inside one Pnts wrapper, while Faces repeats
 * as direct children. surfType has no Specified flag, so it is always written.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A surface definition: its points and faces.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Definition
    {
        [XmlArray("Pnts")]
        [XmlArrayItem("P")]
        public P[] Pnts { get; set; }

        [XmlElement("Faces")]
        public Faces[] Faces { get; set; }

        [XmlAttribute]
        public surfTypeEnum surfType { get; set; }
    }
}
