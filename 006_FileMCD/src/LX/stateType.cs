using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// State of a LandXML element.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum stateType
    {
        abandoned,
        destroyed,
        existing,
        proposed
    }
}
