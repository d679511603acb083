/*
 * Lists imperial diameter units. The member names are the XML text, and foot, the first member, is
 * the default value.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Imperial diameter unit.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum impDiameter
    {
        foot,
        USSurveyFoot,
        inch,
        mile
    }
}
