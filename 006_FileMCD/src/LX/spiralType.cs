/*
 * Kinds of transition spiral named in LandXML. XmlSerializer uses the member names as the XML
 * values, so every name must keep its exact spelling and case, and a value not listed here cannot
 * be read.
 */
using System;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Kind of transition spiral.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    public enum spiralType
    {
        biquadratic,
        bloss,
        clothoid,
        cosine,
        cubic,
        sinusoid,
        revBiquadratic,
        revBloss,
        revCosine,
        revSinusoid,
        sineHalfWave,
        biquadraticParabola,
        cubicParabola,
        japaneseCubic,
        radioid,
        weinerBogen
    }
}
