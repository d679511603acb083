/*
 * Public-field data holder with no behaviour, carrying a string number, a contour character, three
 * numeric values and three codes.
 */
using System;
using System.Drawing.Drawing2D;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
	public class PointEditorObject
	{
		public int stringnum; 
		public char contour;
		public double ef;
		public double nf;
		public float hf;
		public String code;
		public String newcode;
		public String lastcode;

	}
}
