using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// How a curve is defined.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum curveType
    {
        arc,
        chord
    }
}
