/*
 * Holds the LandXML Author attributes: who made the file, their company and when. timeStamp has no
 * Specified companion, so XmlSerializer always writes it, even when it was never set.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Who made a LandXML file.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Author
    {
        [XmlAttribute]
        public string createdBy { get; set; }

        [XmlAttribute]
        public string createdByEmail { get; set; }

        [XmlAttribute]
        public string company { get; set; }

        [XmlAttribute]
        public string companyURL { get; set; }

        [XmlAttribute]
        public DateTime timeStamp { get; set; }
    }
}
