using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Solution quality of a GPS position.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum GPSSolutionTypeEnum
    {
        Autonomous,
        Code,
        Fixed,
        Float
    }
}
