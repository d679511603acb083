using System.Xml.Serialization;

namespace ResourcesBase
{
    /// <summary>
    /// The root element of the embedded strings XML (resx layout): a list of data entries.
    /// </summary>
    [XmlRoot("root")]
    public class root
    {
        [XmlElement("data", typeof(rootData))]
        public object[] Items;
    }
}
