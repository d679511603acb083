/*
 * Lists the roles a surveyed point can have, serialized under the LandXML 1.2 namespace by their
 * member names.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Role of a surveyed point.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum surveyRoleType
    {
        adjusted,
        check,
        computed,
        control,
        design,
        field,
        sideshot
    }
}
