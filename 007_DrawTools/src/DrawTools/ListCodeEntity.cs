/*
 * Holds one code entry: a colour key, a linestyle name, and contour and breakline flags. It writes
 * the entry as two space-separated text lines, a layer line and a code line.
 */
namespace DrawTools
{
    using System;

	/// <summary>
	/// Detailed codes/linetypes
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListCodeEntity : ControlBase.ListEntityBase
	{
		public string LinestyleName = "";
		public int colourKey;
		public bool contour; 
		public bool breakline;
		public bool DefaultEntry;
		public bool ValidLinestyleName = true;
		public string layername = "";

		public ListCodeEntity(long key, string strShortName)
		{
			Key = key;
			Initial();
			ShortName = strShortName;
		}

		public ListCodeEntity(int key, string strShortName, string detail, int colkey, string linestyle, bool con, bool brk)
		{
			Key = key;
			ShortName = strShortName;
			LongName = detail;

			colourKey = colkey;
			LinestyleName = linestyle;
			contour = con;
			breakline = brk;
		}

		public ListCodeEntity(long key)
		{
			Key = key;
			Initial();
		}

		private void Initial()
		{
			LongName = ShortName;
		}

		public string GetLayerLine()
		{
			string str = ShortName;
			if (!string.IsNullOrEmpty(str))
			{
				str = ShortName.ToUpper();
			}

			// Example: ShortName fence, colourKey 3, LinestyleName dash and breakline false give
			// FENCE 3 "DASH" N. An empty linestyle, or one marked not valid, writes 0 in its
			// place.
			return str + " " + colourKey.ToString() + " " +
				(string.IsNullOrEmpty(LinestyleName) || !ValidLinestyleName ? "0" : "\"" + LinestyleName.ToUpper() + "\"") + " " +
				(breakline ? "Y" : "N");
		}

		public string GetCodeLine()
		{
			string str = ShortName;
			if (!string.IsNullOrEmpty(str))
			{
				str = ShortName.ToUpper();
			}

			// Produces a leading space, the upper-cased name, contour as Y or N, then a constant
			// 1, for example " FENCE Y 1".
			return " " + str + " " + (contour ? "Y" : "N") + " 1";
		}
	}
}
