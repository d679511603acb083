using System.Xml.Serialization;
using System.CodeDom.Compiler; 

namespace File_MCD.LX
{
	[System.Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DTMAttributeType
	{
		/// <remarks/>
		determinebyfeature,

		/// <remarks/>
		donotinclude,

		/// <remarks/>
		spot,

		/// <remarks/>
		spotandbreak,

		/// <remarks/>
		@void,

		/// <remarks/>
		drapevoid,

		/// <remarks/>
		breakvoid,

		/// <remarks/>
		island,

		/// <remarks/>
		boundary,

		/// <remarks/>
		contour,

		/// <remarks/>
		feature,

		/// <remarks/>
		ground,

		/// <remarks/>
		xsection,

		/// <remarks/>
		user,
	}
}
