/*
 * Groups Parcel elements into an array, with name, desc and an optional state attribute. These
 * groups can nest through Parcel.Items.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// A group of parcels.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class Parcels
    {
        [XmlElement("Parcel")]
        public Parcel[] Parcel { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public stateType state { get; set; }

        /// <summary>
        /// state is written only when this is true, and the flag becomes true when the attribute is
        /// read.
        /// </summary>
        [XmlIgnore]
        public bool stateSpecified { get; set; }
    }
}
