/*
 * Purposes a raw survey observation can carry in LandXML; XmlSerializer reads and writes each one
 * as its member name.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Purpose of a raw observation.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum purposeType
    {
        normal,
        check,
        backsight,
        resection,
        sideshot,
        control,
        traverse,
        topo
    }
}
