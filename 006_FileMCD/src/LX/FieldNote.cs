using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A note, here the text of a drawing text.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class FieldNote
    {
        [XmlText]
        public string[] Text { get; set; }
    }
}
