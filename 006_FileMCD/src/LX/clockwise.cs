using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Direction of a curve.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum clockwise
    {
        cw,
        ccw
    }
}
