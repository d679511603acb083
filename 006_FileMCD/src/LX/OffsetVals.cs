/*
 * Holds the three offsets of an observed target as double attributes. Each has a Specified flag
 * that tells XmlSerializer whether to write it and records whether it was read.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Offsets of an observed target.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public class OffsetVals
    {
        [XmlAttribute]
        public double offsetInOut { get; set; }

        /// <summary>
        /// Without these flags, an offset of 0 and a missing offset would both read as 0.0 and
        /// could not be told apart.
        /// </summary>
        [XmlIgnore]
        public bool offsetInOutSpecified { get; set; }

        [XmlAttribute]
        public double offsetLeftRight { get; set; }

        [XmlIgnore]
        public bool offsetLeftRightSpecified { get; set; }

        [XmlAttribute]
        public double offsetUpDown { get; set; }

        [XmlIgnore]
        public bool offsetUpDownSpecified { get; set; }
    }
}
