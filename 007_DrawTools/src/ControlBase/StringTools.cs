/*
 * Static string helpers that recognise separator entries and turn delimited text into integers.
 */
namespace ControlBase
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Printing;
	using System.Runtime.InteropServices;
	using Base;

	[System.Runtime.InteropServices.ComVisible(false)]
	public static class StringTools
	{
		public static bool IsSeparator(string text)
		{
			// Null or empty text gives false; otherwise the comparison with "separator" ignores
			// case, so "Separator" gives true.
			if (string.IsNullOrEmpty((text))) return false;

			return (string.Compare("separator", text, true) == 0);
		}

		/// <summary>
		/// First counts the non-blank fields to size the array, then fills it, using 0 for any
		/// field that is not an integer. For example, "1, x,,3" split on commas gives {1, 0, 3}.
		/// Text with no non-blank field returns a single 0 rather than an empty array.
		/// </summary>
		public static int[] StringToIntArray(string text, char[] delimiters)
		{	
			string[] field = text.Split(delimiters);
			int size = 0;
			
			foreach(string f in field)
			{
				if (f.Trim().Length > 0) size++;
			}
			
			if (size > 0)
			{
				int[] value = new int[size];
				size = 0;
				
				foreach(string f in field)
				{
					string fs = f.Trim();
				
					if (fs.Length > 0)
					{
						int output = 0;
				
						if (int.TryParse(fs.Trim(), out output))
						{
							value[size++] = output;
						}
						else
						{
							value[size++] = 0;
						}
					}
				}
				
				return value;
			}
			
			return new int[1];
		}
	}
}
