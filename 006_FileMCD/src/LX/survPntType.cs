/*
 * Kinds of surveyed point in LandXML, serialized by XmlSerializer as these member names under the
 * schema namespace.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Kind of surveyed CgPoint.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum survPntType
    {
        control,
        sideshot,
        traverse,
        resection,
        monument
    }
}
