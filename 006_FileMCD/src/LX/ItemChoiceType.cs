using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Element names of an IrregularLine's point list.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum ItemChoiceType
    {
        PntList2D,
        PntList3D
    }
}
