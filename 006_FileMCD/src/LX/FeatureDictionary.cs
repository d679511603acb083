using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A feature dictionary; its content is not used.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class FeatureDictionary
    {
        [XmlAttribute]
        public string name { get; set; }
    }
}
