/*
 * Holds display preferences as public fields that XmlSerializer writes as attributes of one
 * element. GetXMLData and GetXMLString turn an instance into an XML fragment with no declaration,
 * using the writer settings from GetXmlWriterSettings. GetDGSSettings reads such a fragment back.
 * ToggleSetting flips single preferences in response to menu command strings.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CommonSettings
{
	/// <summary>
	/// Summary description for DGSSettings.
	/// </summary>
	[Serializable]
	public class DGSDisplaySettings
	{
		/// <summary>
		/// General Settings Methods
		/// </summary>
		[XmlAttribute] public string pencilStepMethod = "POINT";
		[XmlAttribute] public bool showCutPath = true; 
		[XmlAttribute] public string language = "en.AU"; 
		[XmlAttribute] public int pencilStepInPoints = 15; 
		[XmlAttribute] public Double pencilStepInWorld = 2;
		[XmlAttribute] public int cutPathDelay = 0;    
		[XmlAttribute] public bool showTestInfo = false; 
		[XmlAttribute] public bool lockReadoutsVisible = true; 

		/// <summary>
		/// Class constructors
		/// </summary>
		public DGSDisplaySettings()
		{
		}
		/// <summary>
		/// Copy constructor.
		/// </summary>
		public DGSDisplaySettings(DGSDisplaySettings data)
		{
			// The default constructor runs first through the field initializers, and then the
			// fields that CopyTo assigns are overwritten from data; a null data throws
			// NullReferenceException.
			data.CopyTo(this);
		}

		/// <summary>
		/// Copies the attributes of this instance to another.
		/// </summary>
		public void CopyTo(DGSDisplaySettings data)
		{
			data.cutPathDelay = this.cutPathDelay;
			data.pencilStepMethod = this.pencilStepMethod;
			data.showCutPath = this.showCutPath;
			data.pencilStepInPoints = this.pencilStepInPoints;
			data.pencilStepInWorld = this.pencilStepInWorld;
			data.showTestInfo = this.showTestInfo;
			data.lockReadoutsVisible = this.lockReadoutsVisible;
		}

		/// <summary>
		/// Two command strings act on each setting, and any other command leaves the state
		/// unchanged; the method returns true in every case.
		/// </summary>
		public bool ToggleSetting(string cmd)
		{
			switch (cmd)
			{
				case "Menu.300.311":
				case "Menu.300.312":
					// Only the two listed codes swap with each other, so a language holding any
					// other value stays as it is.
					if (this.language == "en.AU") this.language = "es.ES";
					else if (this.language == "es.ES") this.language = "en.AU";
					break;
				case "Menu.300.328":
				case "Menu.300.329":
					this.showCutPath = !this.showCutPath;
					break;
				default:
					break;
			}
			return true;
		}

		public string GetXMLData()
		{
			XmlSerializer ser = new XmlSerializer(typeof(DGSDisplaySettings));
			StringWriter stream = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(stream, GetXmlWriterSettings());
			ser.Serialize(xmlWriter, this);
			// The text is taken from the StringWriter and passed through CStools.CleanXMLFragment
			// before the writer and stream are closed.
			string data = CStools.CleanXMLFragment(stream.ToString());
			xmlWriter.Close();
			stream.Close();
			return data;
		}
		/// <summary>
		/// Any failure, whether malformed XML, a null source or a wrong root element, is caught,
		/// and a new instance with default values is returned in its place, so callers never get
		/// null.
		/// </summary>
		public static DGSDisplaySettings GetDGSSettings(string source)
		{
			try
			{
				XmlSerializer ser = new XmlSerializer(typeof(DGSDisplaySettings));
				StringReader stream = new StringReader(source);
				DGSDisplaySettings rs = (DGSDisplaySettings) ser.Deserialize(stream);
				stream.Close();
				stream.Dispose();
				return rs;
			}
			catch { return new DGSDisplaySettings(); }
		}
		public string GetXMLString()
		{
			XmlSerializer ser = new XmlSerializer(typeof(DGSDisplaySettings));
			StringWriter stream = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(stream, GetXmlWriterSettings());
			ser.Serialize(xmlWriter, this);
			string wstring = CStools.CleanXMLFragment(stream.ToString());
			stream.Close();
			return wstring;
		}

		/// <summary>
		/// OmitXmlDeclaration drops the leading xml declaration so the output can sit inside other
		/// XML; CloseOutput makes closing the XmlWriter also close the StringWriter beneath it.
		/// </summary>
		public static XmlWriterSettings GetXmlWriterSettings()
		{
			return new XmlWriterSettings()
			{
				OmitXmlDeclaration = true,
				ConformanceLevel = ConformanceLevel.Auto,
				CloseOutput = true
			};
		}
	}
}
