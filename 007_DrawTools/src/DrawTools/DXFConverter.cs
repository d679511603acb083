/*
 * Translates DXF layer names, colour indexes and text styles using a name list copied from the
 * current option profile of the DrawAreaControl. The constructor picks LNames, CNames or TNames
 * according to the ConverterType and records the entry keyed by MC_Constants.DefaultKey as the
 * fallback value. GetName maps in either direction: forward types match NameText and return
 * Contents, and the Reverse types match Contents and return NameText. GetColourName turns a DXF
 * colour index into a console layer colour.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using File_MCD;
using JaltaRa;
using System.Runtime.InteropServices;

namespace DrawTools
{
    [ComVisible(false)]
    public class DXFConverter : IDisposable
    {
        /// <summary>
        /// Forward and Reverse variants share one name list and differ only in which field of each
        /// entry is matched. None loads no names, so lookups fall through to their fallbacks.
        /// </summary>
        public enum ConverterType
        {
            None, LayerName, ColourIndex, TextStyle, ColourIndexReverse, TextStyleReverse, LayerNameReverse
        }

        /// <summary>
        /// Set by the constructor when the list holds a DefaultKey entry. GetName then returns
        /// defaultValue for forward lookups that find no match.
        /// </summary>
        public bool UseDefault;
        /// <summary>
        /// Holds the profile's entries, and every element is later cast to
        /// CommonSettings.SpecialName. It is null after Dispose.
        /// </summary>
        ArrayList Names = new ArrayList();
        string defaultValue = "";
        bool IsDGS;
        private DrawAreaControl _Dac;
        private ConverterType CurrentType;

        public DXFConverter(DrawAreaControl dac, ConverterType type)
        {
            _Dac = dac;
            CurrentType = type;

            IsDGS = _Dac.IsDgs;

            // When there is no current profile, Names stays empty, UseDefault stays false, and
            // every lookup returns its fallback.
            CommonSettings.OptionProfile cp = _Dac.ProfileMng.GetCurrentProfile(true);
            if (cp != null)
            {
                switch (CurrentType)
                {
                    case ConverterType.LayerName:
                    case ConverterType.LayerNameReverse:
                        foreach (object name in cp.DXFGroup.LNames)
                        {
                            Names.Add(name);
                        }
                        break;

                    case ConverterType.ColourIndex:
                    case ConverterType.ColourIndexReverse:
                        foreach (object name in cp.DXFGroup.CNames)
                        {
                            Names.Add(name);
                        }
                        break;

                    case ConverterType.TextStyle:
                    case ConverterType.TextStyleReverse:
                        foreach (object name in cp.DXFGroup.TNames)
                        {
                            Names.Add(name);
                        }
                        break;
                }

            }

            if (Names != null)
            {
                // The first DefaultKey entry wins, and its Contents is trimmed once here rather
                // than on each lookup.
                foreach (CommonSettings.SpecialName settingsName in Names)
                {
                    if (settingsName.NameText == MC_Constants.DefaultKey)
                    {
                        this.UseDefault = true;
                        this.defaultValue = settingsName.Contents.Trim();
                        break;
                    }
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Names is null once this runs, so GetName and GetColourName must not be called
            // afterwards.
            if (Names != null && Names.Count > 0)
                Names.Clear();

            Names = null;
        }

        #endregion

        public void Final()
        {
        }

        /// <summary>
        /// Only ColourIndexReverse remaps the index, by finding the entry whose Contents equals
        /// data and taking its NameText as the new index. For example, an entry with NameText "7"
        /// and Contents "3" turns 3 into 7, which is then passed to GetConsoleLayerColour. Other
        /// types use data unchanged.
        /// </summary>
        public int GetColourName(int data)
        {
            int rval = 1;
            foreach (CommonSettings.SpecialName kvp in Names)
            {
                if (CurrentType == ConverterType.ColourIndexReverse)
                {
                    try
                    {
                        // An entry whose Contents or NameText is not an integer throws here and is
                        // skipped by the empty catch. The DefaultKey entry is excluded so it can
                        // never be a reverse match.
                        if (int.Parse(kvp.Contents) == data && kvp.NameText != MC_Constants.DefaultKey)
                        {
                            data = int.Parse(kvp.NameText);
                            break;
                        }
                    }
                    catch (Exception) { }

                }
            }

            // Only indexes 1 to 14 are converted. Anything else, including 0, negatives and an
            // unmatched large index, returns 1.
            if (data > 0 && data < 15)
                return Utility.GetConsoleLayerColour(IsDGS, data);
            else
                return rval;
        }

        /// <summary>
        /// The trimmed input is compared case-insensitively. The first matching entry in profile
        /// order decides the result.
        /// </summary>
        public string GetName(string data)
        {
            if (!string.IsNullOrEmpty(data))
                data = data.Trim();

            int iColour = 0;
            if (CurrentType == ConverterType.ColourIndex)
            {
                // A ColourIndex lookup with non-numeric or null input returns "15" without
                // consulting the list.
                if (!int.TryParse(data, out iColour))
                    return "15";
            }
                
            
            for (int i = 0; i < Names.Count; i++)
            {
                CommonSettings.SpecialName cp = (CommonSettings.SpecialName)Names[i];
                if (cp != null)
                {
                    switch (CurrentType)
                    {
                        case ConverterType.TextStyleReverse:
                        case ConverterType.LayerNameReverse:
                            // The reverse lookup skips the DefaultKey entry so the default's
                            // contents never map back to the key itself.
                            if (cp.Contents.Equals(data, StringComparison.InvariantCultureIgnoreCase)
                                && cp.NameText != MC_Constants.DefaultKey)
                            {
                                return cp.NameText;
                            }
                            break;

                        default:

                            if (cp.NameText.Equals(data, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return cp.Contents;
                            }                            
                            else if (CurrentType == ConverterType.ColourIndex)
                            {
                                int i1 = -1;
                                if (int.TryParse(cp.NameText, out i1) && i1 == iColour)
                                {
                                    return cp.Contents;
                                }
                            }

                            
                            break;
                    }


                }
            }

            // Reverse lookups with no match return the trimmed input. Forward lookups return the
            // profile default if one exists, otherwise the trimmed input.
            if (CurrentType == ConverterType.TextStyleReverse || CurrentType == ConverterType.LayerNameReverse)
                return data;
            else
            {
                if (UseDefault)
                    return defaultValue;
                else
                    return data;
            }
        }
    }
}
