/*
 * Lists imperial area units. The member names are written unchanged as the attribute text, so
 * renaming one changes the XML.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Imperial area unit.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum impArea
    {
        acre,
        squareFoot,
        squareInch,
        squareMiles
    }
}
