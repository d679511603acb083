/*
 * Holds the field-data code parsing settings (delimiters, suffix, string length, offsets and three
 * numeric strings) and keeps them in step with one configuration group. The constructor that takes
 * a CurrentSettings reads the group through Load. Final writes every field back and saves the
 * group. SetCodeSettings and GetCodeSettings exchange seven of the fields as a string array in a
 * fixed order. The three Get methods turn the numeric strings into doubles and fall back to 0.
 */
using System;
using Generics;
using Base;
using System.Threading;

namespace CommonSettings
{
    [Serializable()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CurrentSettingsFieldData : CurrentSettingsBase
    {
        /// <summary>
        /// Configuration group that Load reads and Final writes; as a public field it is also
        /// serialized with the settings.
        /// </summary>
        public string GroupName = @"Settings\FieldData";

		#region Code parsing

		/// <summary>
		/// Code string length
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public int StringLength = 2;

		/// <summary>
		/// Starting station number
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public int StationOffset = 101;

        /// <summary>
        /// Offset for derived points from coordinate picks
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public int PointOffset = 1000;


        /// <summary>
        /// Azimuth swing setting
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string AzimuthSwing = "NO";

		/// <summary>
		/// Character used to delimit code suffix
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public string CodeDelimiter = "*";

		/// <summary>
		/// Code suffix
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public string CodeSuffix = "Suffix";

		/// <summary>
		/// Character used to delimit comment
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public string CommentDelimiter = "/";

		/// <summary>
		/// Character used to delimit points
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public string PointDelimiter = "]";

		/// <summary>
		/// k factor
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public string k = "0";

        /// <summary>
        /// GPS quality limit
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string GPSQuality = "1";

        /// <summary>
        /// CSV filter value
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string CSVFilter = "1";
        #endregion

        /// <summary>
        /// Calls Load at once, so an object built with a parent starts from the stored
        /// configuration rather than only the defaults above.
        /// </summary>
        public CurrentSettingsFieldData(CurrentSettings data)
        {
            parent = data;
            Load();
        }

		/// <summary>
		/// Passes k and the current culture's currency decimal separator through
		/// Translate.TranslateNumberString, then uses double.TryParse. Null, empty or unparsable
		/// text and any exception all give 0, so callers cannot tell a stored 0 from a bad value.
		/// </summary>
		public double Getkfactors()
		{
			if (k != null && k.Length > 0)
			{
				try
				{
					double value = 0;
					if (double.TryParse(Translate.TranslateNumberString(k, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out value))
						return value;
				}
				catch { }
			}
			
			return 0;
		}


        /// <summary>
        /// Parses GPSQuality the same way as Getkfactors, with 0 as the fallback.
        /// </summary>
        public double GetGPSQuality()
        {
            if (GPSQuality != null && GPSQuality.Length > 0)
            {
                try
                {
                    double value = 0;
                    if (double.TryParse(Translate.TranslateNumberString(GPSQuality, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out value))
                        return value;
                }
                catch { }
            }

            return 0;
        }
        /// <summary>
        /// Parses CSVFilter the same way, with 0 as the fallback.
        /// </summary>
        public double GetCSVFilter()
        {
            if (CSVFilter != null && CSVFilter.Length > 0)
            {
                try
                {
                    double value = 0;
                    if (double.TryParse(Translate.TranslateNumberString(CSVFilter, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out value))
                        return value;
                }
                catch { }
            }

            return 0;
        }

        /// <summary>
        /// Reading starts at index 1, so data[0] is ignored and the array needs at least eight
        /// entries or an IndexOutOfRangeException is thrown. StringLength uses Int32.Parse, so text
        /// such as "2a" throws after CodeSuffix has already been set. Final then saves every field.
        /// </summary>
        public void SetCodeSettings(string[] data)
        {
            int i = 1;
            CodeSuffix = data[i++];
            StringLength = Int32.Parse(data[i++]);
            CodeDelimiter = data[i++];
            CommentDelimiter = data[i++];
            PointDelimiter = data[i++];
            AzimuthSwing = data[i++];
            k = data[i++];
            Final();
        }

        /// <summary>
        /// Returns the same seven values in the order SetCodeSettings reads them, but without its
        /// leading element.
        /// </summary>
        public string[] GetCodeSettings()
        {
            return new string[] { CodeSuffix, StringLength.ToString() , CodeDelimiter , CommentDelimiter ,PointDelimiter,  AzimuthSwing,k};
        }

        /// <summary>
        /// Fills the localized template with suffix, length, comment delimiter, code delimiter and
        /// point delimiter as {0} to {4}, then turns each '?' into a newline. Any failure, such as
        /// a missing resource, returns "Settings N/A".
        /// </summary>
        public string CodeSettingsHelp()
        {
            try
            {
                return string.Format(ResourcesBase.PDN_Resources.GetString("mc.Names.Code.Settings.Help"), CodeSuffix, StringLength, CommentDelimiter, CodeDelimiter, PointDelimiter).Replace('?', '\n');
            }
            catch
            {
                return "Settings N/A";
            }
        }

        /// <summary>
        /// Leaves parent null and reads nothing, giving XmlSerializer the public parameterless
        /// constructor it needs.
        /// </summary>
        public CurrentSettingsFieldData()
        {
            parent = null;
        }

        public override void Load()
        { 
            ConfigurationManager r = Platform.GetConfigurationManager(GroupName);
            Load(r);
        }
        /// <summary>
        /// Reads eleven keys by reference; Final writes the same eleven names, so the two lists
        /// must change together.
        /// </summary>
        private void Load(ConfigurationManager rm)
        { 
            rm.Get("Point Offset",  ref PointOffset);
            rm.Get("Azimuth Swing", ref AzimuthSwing);
            rm.Get("Station Offset", ref StationOffset);
            rm.Get("String Length",  ref StringLength);
            rm.Get("Code Delimiter",  ref CodeDelimiter);
            rm.Get("Code Suffix",  ref CodeSuffix);
            rm.Get("Comment Delimiter",  ref CommentDelimiter);
            rm.Get("Point Delimiter",  ref PointDelimiter);
            rm.Get("k",  ref k);
            rm.Get("GPS Quality", ref GPSQuality);
            rm.Get("CSVFilter", ref CSVFilter);
        }
        /// <summary>
        /// Reads the fields from another configuration manager, then Final stores them under this
        /// object's own GroupName.
        /// </summary>
        public void Copy(ConfigurationManager datain)
        {
            Load(datain);
            Final();
        }
        public override void Final()
        { 
            ConfigurationManager r = Platform.GetConfigurationManager(GroupName);
            r.Set("Point Offset", PointOffset);
            r.Set("String Length", StringLength);
            r.Set("Code Delimiter", CodeDelimiter);
            r.Set("Code Suffix", CodeSuffix);
            r.Set("Comment Delimiter", CommentDelimiter);
            r.Set("Point Delimiter", PointDelimiter);
            r.Set("k", k);
            r.Set("GPS Quality", GPSQuality);
            r.Set("CSVFilter", CSVFilter);
            r.Set("Azimuth Swing", AzimuthSwing);
            r.Set("Station Offset", StationOffset);
            r.SaveGroup();
        }
    }
}
