using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Kind of surface definition.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum surfTypeEnum
    {
        TIN,
        grid
    }
}
