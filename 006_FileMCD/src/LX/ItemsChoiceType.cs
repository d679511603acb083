using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Element names of a Curve's Items.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum ItemsChoiceType
    {
        Center,
        End,
        Feature,
        PI,
        Start
    }
}
