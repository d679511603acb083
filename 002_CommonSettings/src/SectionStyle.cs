/*
 * Describes a named section style: text style name, plot scale, exaggeration and starting
 * chainage, all kept as strings. It serializes to and from an XML fragment as attributes.
 * validStyle is excluded from the XML, so every deserialized or default-constructed instance
 * reports true unless the bool constructor sets it.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CommonSettings
{
	/// <summary>
	/// Summary description for SectionStyle.
	/// </summary>
	[Serializable]
	public class SectionStyle
	{
		[XmlAttribute] public string name;
		[XmlAttribute] public string textstylename = "Standard";
		[XmlAttribute] public string scalePlot = "250";
		[XmlAttribute] public string scaleExageration = "1";
		[XmlAttribute] public string startchainage = "0";
		/// <summary>
		/// CopyTo does not assign this flag, so a copy keeps the value its own constructor gave it.
		/// </summary>
		[XmlIgnore] public bool validStyle = true;
		public SectionStyle()
		{
		}
		public SectionStyle(bool valid)
		{
			this.validStyle = valid;
		}
		public SectionStyle(string name)
		{
			this.name = name;
		}
		public SectionStyle(SectionStyle data)
		{
			data.CopyTo(this);
		}
		public void CopyTo(SectionStyle data)
		{
			data.name = this.name;
			data.textstylename = this.textstylename;
			data.scalePlot = this.scalePlot;
			data.scaleExageration = this.scaleExageration;
			data.startchainage = this.startchainage;
		}

		/// <summary>
		/// Returns a flat list that alternates property names and values; here it holds only the
		/// pair "name" and the name value.
		/// </summary>
		public System.Collections.ArrayList GetProperties()
		{
			System.Collections.ArrayList tmp = new System.Collections.ArrayList();
			tmp.Add("name"); tmp.Add(this.name);
			return tmp;
		}
		public override string ToString()
		{
			// Used to DRAW on the object 
			return (this.name + " " + this.textstylename);
		}
		public string GetXMLData()
		{
			XmlSerializer ser = new XmlSerializer(typeof(SectionStyle));
			StringWriter stream = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(stream, GetXmlWriterSettings());
			ser.Serialize(xmlWriter, this);
			string data = CStools.CleanXMLFragment(stream.ToString());
			xmlWriter.Close();
			stream.Close();
			return data;
		}
		/// <summary>
		/// On failure a default SectionStyle is returned with validStyle still true, so callers
		/// cannot use that flag to tell a failed parse from a successful one.
		/// </summary>
		public static SectionStyle GetSectionStyle(string source)
		{
			try
			{
				XmlSerializer ser = new XmlSerializer(typeof(SectionStyle));
				StringReader stream = new StringReader(source);
				SectionStyle rs = (SectionStyle)ser.Deserialize(stream);
				stream.Close();
				stream.Dispose();
				return rs;
			}
			catch { return new SectionStyle(); }
		}
		public string GetXMLString()
		{
			XmlSerializer ser = new XmlSerializer(typeof(SectionStyle));
			StringWriter stream = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(stream, GetXmlWriterSettings());
			ser.Serialize(xmlWriter, this);
			string wstring = CStools.CleanXMLFragment(stream.ToString());
			stream.Close();
			return wstring;
		}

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
