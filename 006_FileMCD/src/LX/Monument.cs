/*
 * Maps one LandXML Monument element with all four attributes kept as raw strings. pntRef is only
 * text, so callers must match it to a point themselves.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A survey monument at a point.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Monument
    {
        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string pntRef { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public string type { get; set; }
    }
}
