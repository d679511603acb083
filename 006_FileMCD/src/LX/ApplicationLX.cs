/*
 * Maps the LandXML Application element for XmlSerializer. The attributes describe the program that
 * wrote the file, and Author children are held in Items. The ItemsBase overrides let shared code
 * size that array and then fill it by index.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// The LandXML "Application" element: the program that wrote the file and its Author.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class ApplicationLX : ItemsBase
    {
        /// <summary>
        /// Only Author elements are mapped into this array.
        /// </summary>
        [XmlElement("Author", typeof(Author))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string desc { get; set; }

        [XmlAttribute]
        public string manufacturer { get; set; }

        [XmlAttribute]
        public string version { get; set; }

        [XmlAttribute]
        public string manufacturerURL { get; set; }

        [XmlAttribute]
        public DateTime timeStamp { get; set; }

        /// <summary>
        /// When false, XmlSerializer leaves timeStamp out on writing; it sets this true when
        /// reading a file that has the attribute.
        /// </summary>
        [XmlIgnore]
        public bool timeStampSpecified { get; set; }

        public override object[] GetItems()
        {
            return Items;
        }

        public override void CreateItems(int count)
        {
            // Replaces any earlier array with count null slots; AddToItems must then use an index
            // below count.
            Items = new object[count];
        }

        public override void AddToItems(int index, object data)
        {
            Items[index] = data;
        }
    }
}
