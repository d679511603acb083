/*
 * Describes a named text style: font, size, justification and rotation kept as strings, plus a set
 * of boolean flags, all serialized as XML attributes. GetTextStyle parses a fragment and returns
 * an instance with validStyle false when parsing fails. GetProperties flattens the style into name
 * and value pairs. GetJustifyFromAnchorButtons turns the states of six anchor buttons into a
 * justification label.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CommonSettings
{
	/// <summary>
	/// Summary description for TextStyle.
	/// </summary>
	[Serializable]
	public class TextStyle
	{
		[XmlAttribute] public string name;
		[XmlAttribute] public string font = "Arial";
		[XmlAttribute] public string height;
		[XmlAttribute] public string justify;
		[XmlAttribute] public string rotation;
		[XmlAttribute] public bool bold;
		[XmlAttribute] public bool italic;
		[XmlAttribute] public bool underline;
		[XmlAttribute] public bool strikethrough;
		[XmlAttribute] public bool opaque;
		[XmlAttribute] public bool framed;
		[XmlAttribute] public bool multiline;
		[XmlAttribute] public bool sizable;
		[XmlAttribute] public bool hollow;
		/// <summary>
		/// Not serialized, so any instance read from XML has this set to true; only the bool
		/// constructor can set it to false.
		/// </summary>
		[XmlIgnore] public bool validStyle = true;

		public TextStyle()
		{
		}
		public TextStyle(bool valid)
		{
			this.validStyle = valid;
		}
		public TextStyle(string name)
		{
			this.name = name;
		}
		public TextStyle(TextStyle data)
		{
			data.CopyTo(this);
		}
		public void CopyTo(TextStyle data)
		{
			data.name = this.name;
			data.font = this.font;
			data.height = this.height;
			data.rotation = this.rotation;
			data.justify = this.justify;
			data.bold = this.bold;
			data.italic = this.italic;
			data.strikethrough = this.strikethrough;
			data.underline = this.underline;
			data.opaque = this.opaque;
			data.framed = this.framed;
			data.multiline = this.multiline;
			data.sizable = this.sizable;
			data.hollow = this.hollow;
		}
		/// <summary>
		/// Returns name and value entries in turn. font, height, justify and rotation are always
		/// included, even when null, while each flag is added as "1" only when it is true. For
		/// example, a style with only bold and framed set gives 12 entries.
		/// </summary>
		public System.Collections.ArrayList GetProperties()
		{
			System.Collections.ArrayList tmp = new System.Collections.ArrayList();
			tmp.Add("font"); tmp.Add(this.font);
			tmp.Add("height"); tmp.Add(this.height);
			tmp.Add("justify"); tmp.Add(this.justify);
			tmp.Add("rotation"); tmp.Add(this.rotation);
			if (this.bold) { tmp.Add("bold"); tmp.Add("1"); }
			if (this.italic) { tmp.Add("italic"); tmp.Add("1"); }
			if (this.underline) { tmp.Add("underline"); tmp.Add("1"); }
			if (this.strikethrough) { tmp.Add("strikethrough"); tmp.Add("1"); }
			if (this.opaque) { tmp.Add("opaque"); tmp.Add("1"); }
			if (this.hollow) { tmp.Add("hollow"); tmp.Add("1"); }
			if (this.framed) { tmp.Add("framed"); tmp.Add("1"); }
			if (this.multiline) { tmp.Add("multiline"); tmp.Add("1"); }
			if (this.sizable) { tmp.Add("sizable"); tmp.Add("1"); }
			return tmp;
		}
		public override string ToString()
		{
			// Used to DRAW on the object 
			return (this.name + " " + this.font);
		}
		public string GetXMLData()
		{
			XmlSerializer ser = new XmlSerializer(typeof(TextStyle));
			StringWriter stream = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(stream, GetXmlWriterSettings());
			ser.Serialize(xmlWriter, this);
			string data = CStools.CleanXMLFragment(stream.ToString());
			xmlWriter.Close();
			stream.Close();
			return data;
		}
		/// <summary>
		/// On failure this returns a style built with valid set to false, so callers can check
		/// validStyle to find a parse error.
		/// </summary>
		public static TextStyle GetTextStyle(string source)
		{
			try
			{
				XmlSerializer ser = new XmlSerializer(typeof(TextStyle));
				StringReader stream = new StringReader(source);
				TextStyle rs = (TextStyle)ser.Deserialize(stream);
				stream.Close();
				stream.Dispose();
				return rs;
			}
			catch { return new TextStyle(false); }
		}
		public string GetXMLString()
		{
			XmlSerializer ser = new XmlSerializer(typeof(TextStyle));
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

		/// <summary>
		/// The horizontal choice is checked in the order left, centre, right, and the vertical
		/// choice in the order top, middle, bottom. For example, c and m set give "Centre Centre",
		/// and l and c set together give a Left value. When none of l, c or r is set, the result
		/// stays "Bottom Left" whatever t, m and b are.
		/// </summary>
		public static string GetJustifyFromAnchorButtons(bool l, bool c, bool r, bool t, bool m, bool b)
		{
			string curVal = "Bottom Left";
			if (l)
			{
				if (t) { curVal = "Top Left"; }
				else if (m) { curVal = "Centre Left"; }
				else { curVal = "Bottom Left"; }
			}
			else if (c)
			{
				if (t) { curVal = "Top Centre"; }
				else if (m) { curVal = "Centre Centre"; }
				else { curVal = "Bottom Centre"; }
			}
			else if (r)
			{
				if (t) { curVal = "Top Right"; }
				else if (m) { curVal = "Centre Right"; }
				else { curVal = "Bottom Right"; }
			}
			return curVal;
		}
	}
}
