using System.Xml.Serialization;

namespace ResourcesBase
{
    /// <summary>
    /// One string of the embedded strings XML: &lt;data name="key"&gt;&lt;value&gt;text&lt;/value&gt;&lt;/data&gt;.
    /// </summary>
    public class rootData
    {
        public string value;

        [XmlAttribute]
        public string name;
    }
}
