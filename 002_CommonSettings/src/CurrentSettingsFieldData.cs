/*
 * Holds the field-data export settings and moves them between a configuration group and a
 * code-editing form. The constructor that takes a parent loads the values from the configuration
 * group named by GroupName. Final writes every value back and saves the group, and Copy reads from
 * another configuration before doing the same. Three settings are kept as strings and turned into
 * numbers only on request, giving 0 when they can't be parsed. SetCodeSettings and GetCodeSettings
 * exchange seven of the values with the form as string arrays.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using System.Xml;
using System.Xml.Serialization;

using Base;

using ResourcesBase;
using JaltaRa;

namespace CommonSettings
{
    #region Setting Classes

    /// <summary>
    /// Recorded in CurrentSettings Class
    /// It is serialised and only one level is used at this point in time
    /// </summary>
    [Serializable]
    public class CurrentSettingsFieldData : CurrentSettingsBase
    {
        #region Variables

        // Field Data Settings (The Export button uses these values - Each Piece of Equipment may have different settings)
        [XmlAttribute]
        public int StringLength = 2;
        [XmlAttribute]
        public int StationOffset = 101;
        [XmlAttribute]
        public int PointOffset = 1000;
        [XmlAttribute]
        public string AzimuthSwing = "NO";	  // stored values - different from view
        [XmlAttribute]
        public string CodeDelimiter = "*";
        [XmlAttribute]
        public string CodeSuffix = "Suffix";
        [XmlAttribute]
        public string CommentDelimiter = "/";
        [XmlAttribute]
        public string PointDelimiter = @"]";

        /// <summary>
        /// Kept as text so the form can edit it directly; Getkfactors turns it into a number on
        /// request.
        /// </summary>
        [XmlAttribute]
        public string k = "0";		// For new data logging equipment
        [XmlAttribute]
        public string GPSQuality = "1";
        [XmlAttribute]
        public string CSVFilter = "1";

        /// <summary>
        /// Configuration group that both Load and Final open; it has no XmlAttribute, so it
        /// serialises as an element, unlike the settings above.
        /// </summary>
        public string GroupName = @"Settings\FieldData";

        #endregion Variables

        #region constructor

        /// <summary>
        /// Loads from the configuration group straight away, once the parent is set.
        /// </summary>
        public CurrentSettingsFieldData( CurrentSettings data )   // create
        {
            parent = data;
            Load();
        }

        public double Getkfactors()
        {
            if (!string.IsNullOrEmpty(k))
            {
                try
                {
                    double doubleValue = 0;
                    // The text first goes through Translate.TranslateNumberString with the current
                    // culture's currency decimal separator and is then parsed with the current
                    // culture. An empty string, a failed parse and an exception all give 0, so a
                    // stored 0 and bad input look the same to callers.
                    if (double.TryParse(Translate.TranslateNumberString(k,
                      Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator),
                      out doubleValue))
                    {
                        return doubleValue;
                    }
                }
                catch
                { }

            }
            return 0;
        }

        public double GetGPSQuality()
        {
            if (!string.IsNullOrEmpty(GPSQuality))
            {
                try
                {
                    double doubleValue = 0;
                    // Parsed the same way as Getkfactors, with 0 for empty, unparsable or throwing
                    // input.
                    if (double.TryParse(Translate.TranslateNumberString(GPSQuality,
                      Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator),
                      out doubleValue))
                    {
                        return doubleValue;
                    }
                }
                catch
                { }

            }
            return 0;
        }


        public double GetCSVFilter()
        {
            if (!string.IsNullOrEmpty(CSVFilter))
            {
                try
                {
                    double doubleValue = 0;
                    if (double.TryParse(Translate.TranslateNumberString(CSVFilter, 
                        Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), 
                        out doubleValue))
                    {
                        return doubleValue;
                    }
                }
                catch
                { }

            }
            return 0;
        }

        // These two functions are used by the codeEdit form.
        public void SetCodeSettings( string[] data )
        {
            // Reading starts at index 1, so element 0 is never read and the array needs at least
            // eight elements. Index 2 goes through int.Parse, which throws on non-numeric text
            // after CodeSuffix has already been changed.
            int n = 1;
            this.CodeSuffix = data[n++];
            this.StringLength = int.Parse(data[n++]);
            this.CodeDelimiter = data[n++];
            this.CommentDelimiter = data[n++];
            this.PointDelimiter = data[n++];
            this.AzimuthSwing = data[n++];
            this.k = data[n++];

            // Saves the whole group, not only the seven code values.
            this.Final();
        }

        public string[] GetCodeSettings()
        {
            // Order is suffix, string length, code delimiter, comment delimiter, point delimiter,
            // azimuth swing, k, starting at index 0.
            return new string[] {   this.CodeSuffix, 
                                this.StringLength.ToString(), 
                                this.CodeDelimiter, 
                                this.CommentDelimiter, 
                                this.PointDelimiter, 
                                this.AzimuthSwing, 
                                this.k };
        }

        public string CodeSettingsHelp()
        {
            try
            {
                // Placeholders 0 to 4 receive the suffix, length, comment delimiter, code
                // delimiter and point delimiter in that order, and every '?' in the result becomes
                // a line break; any exception returns the fixed text instead.
                return string.Format(PDN_Resources.GetString("mc.Names.Code.Settings.Help"), this.CodeSuffix, this.StringLength,
                    this.CommentDelimiter, this.CodeDelimiter, this.PointDelimiter).Replace('?', '\n');
            }
            catch
            {
                return "Settings N/A";
            }
        }

        /// <summary>
        /// Leaves parent null and reads nothing, so the field initialisers stay in force until Load
        /// or Copy is called.
        /// </summary>
        public CurrentSettingsFieldData()    // for ValroNia and base load use
        {
            parent = null;
        }

        #endregion constructor

        #region Interface

        /// <summary>
        /// Load
        /// </summary>
        public override void Load()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);

            Load(rm);
        }

        /// <summary>
        /// Load
        /// </summary>
        private void Load( ConfigurationManager rm )
        {
            // Each key name must match the one Final writes, or a value saved under one name would
            // be read under another.
            rm.Get("Point Offset", ref this.PointOffset);
            rm.Get("Azimuth Swing", ref this.AzimuthSwing);     // show / match Includes File setting.
            rm.Get("Station Offset", ref this.StationOffset);     // show / match Includes File setting.
            rm.Get("String Length", ref this.StringLength);
            rm.Get("Code Delimiter", ref this.CodeDelimiter);
            rm.Get("Code Suffix", ref this.CodeSuffix);
            rm.Get("Comment Delimiter", ref this.CommentDelimiter);

            rm.Get("Point Delimiter", ref this.PointDelimiter);

            rm.Get("k", ref this.k);
            rm.Get("GPS Quality", ref this.GPSQuality);
            rm.Get("CSVFilter", ref this.CSVFilter);
        }
        /// <summary>
        /// Load from another configuration and save
        /// </summary>
        public void Copy( ConfigurationManager datain )
        {
            // Fields come from datain, but Final opens this object's own group, so the values end
            // up stored under GroupName.
            Load(datain);

            Final();
        }

        public override void Final()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);

            rm.Set("Point Offset", this.PointOffset);
            rm.Set("String Length", this.StringLength);
            rm.Set("Code Delimiter", this.CodeDelimiter);
            rm.Set("Code Suffix", this.CodeSuffix);
            rm.Set("Comment Delimiter", this.CommentDelimiter);

            rm.Set("Point Delimiter", this.PointDelimiter);

            rm.Set("k", this.k);
            rm.Set("GPS Quality", this.GPSQuality);
            rm.Set("CSVFilter", this.CSVFilter);

            rm.Set("Azimuth Swing", this.AzimuthSwing);   // for Both
            rm.Set("Station Offset", this.StationOffset);

            rm.SaveGroup();
        }


        #endregion Interface

    }
    #endregion

}
