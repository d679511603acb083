/*
 * Maps a LandXML Feature: repeated Property children plus name, code, desc and source attributes.
 * XmlSerializer leaves out any string attribute that is null.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A set of label/value properties attached to an element.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Feature
    {
        [XmlElement("Property")]
        public Property[] Property { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string code { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public string source { get; set; }
    }
}
