/*
 * Translates layer names, colour indices and text styles between MC values and DXF file values,
 * using the table for the chosen kind in the current profile's DXF settings. Each SpecialName
 * entry pairs an MC value in NameText with a file value in Contents. Forward lookups match
 * NameText and return Contents; the reverse kinds match Contents and return NameText. An entry
 * whose NameText is the default key supplies a fallback for unmatched forward lookups.
 */
using System;
using System.Collections;
using CommonSettings;
using File_MCD;

namespace DrawTools
{
    public class DXFConverter : IDisposable
    {
        public enum ConverterType
        {
            None,
            LayerName,
            ColourIndex,
            TextStyle,
            ColourIndexReverse,
            TextStyleReverse,
            LayerNameReverse,
        };
        /// <summary>
        /// Set when the table has a default-key entry; GetName then returns defaultValue for
        /// unmatched forward lookups.
        /// </summary>
        public bool UseDefault;

        private DrawAreaControl _Dac;
        private ConverterType CurrentType;
        private ArrayList Names = new ArrayList();
        private bool IsDGS;
        private String defaultValue = "";

        /// <summary>
        /// Copies the table for this kind of conversion; with no profile, or with None, the table
        /// stays empty and lookups fall through to their fallbacks. Only the first default-key
        /// entry is used, with its Contents trimmed.
        /// </summary>
        public DXFConverter(DrawAreaControl dac, ConverterType type)
        {
            _Dac = dac;
            CurrentType = type;
            IsDGS = _Dac.IsDgs;
            OptionProfile profile = _Dac.ProfileMng.GetCurrentProfile(true);
            if (profile != null)
            {
                switch (CurrentType)
                {
                    case ConverterType.LayerName:
                    case ConverterType.LayerNameReverse:
                        {
                            foreach (object o in profile.DXFGroup.LNames)
                            {
                                Names.Add(o);
                            }
                        }
                        break;
                    case ConverterType.ColourIndex:
                    case ConverterType.ColourIndexReverse:
                        {
                            foreach (object o in profile.DXFGroup.CNames)
                            {
                                Names.Add(o);
                            }
                        }
                        break;
                    case ConverterType.TextStyle:
                    case ConverterType.TextStyleReverse:
                        {
                            foreach (object o in profile.DXFGroup.TNames)
                            {
                                Names.Add(o);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            if (Names != null)
            {
                foreach (SpecialName sn in Names)
                {
                    if (sn.NameText == MC_Constants.DefaultKey)
                    {
                        UseDefault = true;
                        defaultValue = sn.Contents.Trim();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Names becomes null, so the converter must not be used after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (Names != null && Names.Count > 0)
            {
                Names.Clear();
            }
            Names = null;
        }

        public void Final()
        {
        }

        /// <summary>
        /// Only ColourIndexReverse consults the table: an entry whose Contents parses to data
        /// replaces data with its NameText as a number, and entries that fail to parse are skipped.
        /// The result maps colours 1 to 14 through Utility.GetConsoleLayerColour and anything else
        /// to 1. Example: an entry with Contents "7" and NameText "3" turns data 7 into the console
        /// colour for 3.
        /// </summary>
        public int GetColourName(int data)
        {
            const int defaultconversion = 1;
            foreach (SpecialName sn in Names)
            {
                if (this.CurrentType == ConverterType.ColourIndexReverse)
                {
                    try
                    {
                        // sorted table contains "file colour" in Contents and MC colour code in NameText
                        if (int.Parse(sn.Contents) == data && sn.NameText != MC_Constants.DefaultKey)
                        {
                            data = int.Parse(sn.NameText);
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            if (data > 0 && data < 15)
            {
                return Utility.GetConsoleLayerColour(IsDGS, data);
            }
            return defaultconversion;
        }

        /// <summary>
        /// Returns the mapped name for data after trimming it. For ColourIndex, input that is not
        /// an integer returns "15", and an entry also matches when its NameText is the same number,
        /// so "07" matches 7. Matching ignores case. Unmatched reverse lookups return the trimmed
        /// input and never the default; unmatched forward lookups return defaultValue when
        /// UseDefault is set.
        /// </summary>
        public string GetName(string data)
        {
            int n = 0;
            if (!String.IsNullOrEmpty(data)) data = data.Trim();

            if (CurrentType == ConverterType.ColourIndex)
            {
                if (!int.TryParse(data, out n))
                    return "15";
            }
            for (int i = 0; i < Names.Count; i++)
            {
                SpecialName sn = (SpecialName)Names[i];
                if (sn != null)
                {
                    if (this.CurrentType == ConverterType.TextStyleReverse ||
                        this.CurrentType == ConverterType.LayerNameReverse)
                    {
                        // The default-key entry is skipped so it cannot come back as a reverse
                        // result.
                        if (sn.Contents.Equals(data, StringComparison.InvariantCultureIgnoreCase) && sn.NameText != MC_Constants.DefaultKey)
                        {
                            return sn.NameText;
                        }
                    }
                    else
                    {
                        if (sn.NameText.Equals(data, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return sn.Contents;
                        }
                        else if (CurrentType == ConverterType.ColourIndex)
                        {
                            int ns = -1;
                            if (int.TryParse(sn.NameText, out ns))
                            {
                                if (ns == n)
                                {
                                    return sn.Contents;
                                }
                            }
                        }
                    }

                }
            }

            if (this.CurrentType == ConverterType.TextStyleReverse ||
                this.CurrentType == ConverterType.LayerNameReverse)
            {
                return data;
            }

            if (UseDefault)
            { return defaultValue; }

            return data;
        }
    }
}
