/*
 * Extends SymbolBase with a shape name, key and angle text, which XmlSerializer stores as
 * attributes. It also provides XML round-tripping and scales a tool shadow size by graphic width.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using JaltaRa;
using Base;

namespace CommonSettings
{
	[Serializable]
	public class SymbolInsert : SymbolBase
	{   
		[XmlAttribute]			public string ShapeName		= "V Diamond 35";
		[XmlAttribute]			public string ShapeKey		= "T";
		[XmlAttribute]			public string ShapeAngle	= "35.0"; // degrees

		public SymbolInsert()
		{
		}

		public SymbolInsert(SymbolInsert data)
		{
			data.CopyTo(this);
		}
		public SymbolInsert(SymbolBase data)
		{
			data.CopyTo(this);
		}

		/// <summary>
		/// Copies the base fields first; the shape fields are copied only when the target is itself
		/// a SymbolInsert.
		/// </summary>
		public override void CopyTo(SymbolBase data)
		{
			base.CopyTo (data);
			if(data is SymbolInsert)
			{
				SymbolInsert ds = (SymbolInsert)data;
				ds.ShapeName = this.ShapeName;	
				ds.ShapeKey = this.ShapeKey;	
				ds.ShapeAngle = this.ShapeAngle;	
			}
		}

		public string GetAngleText()
		{
			return (ShapeAngle + "%%d");
		}

		/// <summary>
		/// Widths strictly between 80 and 120 keep the shadow size. Widths above 120 scale it to
		/// 120 percent, and all others, including exactly 80 or 120, scale it to 70 percent, using
		/// integer division. Example: a 50 by 40 shadow with graphic width 150 gives 60 by 48.
		/// </summary>
		public SizeI GetToolShadowSize(SizeI toolShadow, SizeI graphic)
		{
			SizeI H = new SizeI(toolShadow.Width, toolShadow.Height);
			if(graphic.Width > 80 && graphic.Width < 120) return H;
			if(graphic.Width > 120) return new SizeI(H.Width * 12 / 10, H.Height * 12 / 10);
			return new SizeI(H.Width * 7 / 10, H.Height * 7 / 10);
		}

		/// <summary>
		/// Any deserialisation failure yields a default SymbolInsert instead of an exception.
		/// </summary>
		public static new SymbolInsert GetSymbol(string source)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(SymbolInsert));
				StringReader sr = new StringReader(source);
				SymbolInsert result = (SymbolInsert)serializer.Deserialize(sr);
				sr.Close();
				sr.Dispose();
				return result;
			}
			catch{}
			return new SymbolInsert();
		}

		/// <summary>
		/// Uses SymbolBase's writer settings and passes the output through CStools.CleanXMLFragment
		/// before returning it.
		/// </summary>
		public override string GetXMLString()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(SymbolInsert));
			StringWriter writer = new StringWriter();
			XmlWriter xml = XmlWriter.Create(writer, SymbolBase.GetXmlWriterSettings());
			serializer.Serialize(xml,this);
			string content = CStools.CleanXMLFragment(writer.ToString());
			writer.Close();
			return content;
		}

	}

}
