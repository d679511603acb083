using System.Drawing;
using System.Runtime.InteropServices;

namespace Base.WindowsOnly
{
	/// <summary>
	/// The drawing colours as System.Drawing.Color, loaded from the Win32 colour values kept in
	/// the settings (array position = MCColor key).
	/// </summary>
	[ComVisible(false)]
	public class WinColorManager : ColorManager
	{
		/// <summary>
		/// Colours for the settings not yet set (-1), in MCColor order.
		/// </summary>
		private static readonly Color[] defaults =
		{
			Color.LightGray,		// brush
			Color.Silver,			// major grid
			Color.Gainsboro,		// minor grid
			Color.SaddleBrown,		// major contour
			Color.Peru,				// minor contour
			Color.LightSeaGreen,	// triangle
			Color.DarkBlue,			// major contour, design
			Color.RoyalBlue,		// minor contour, design
			Color.MediumPurple,		// triangle, design
			Color.Blue,				// grip normal
			Color.Red,				// grip selected
			Color.Green,			// grip new point
			Color.Magenta,			// point snap
			Color.DarkOrange,		// grid snap
			Color.DarkCyan,			// midpoint snap
			Color.Olive,			// tangent snap
			Color.Purple,			// perpendicular snap
			Color.Red,				// tracker
			Color.Blue,				// tracker 2
			Color.Teal,				// line/arc snap
			Color.Brown,			// ortho snap
			Color.DarkViolet		// aligned snap
		};

		public override void Load(int[] coloursStored)
		{
			for (int i = 0; i < coloursStored.Length; i++)
				colorList[(MCColor)i] = ColorTranslator.FromWin32(coloursStored[i]);
		}

		public override void SetDefaults(ref int[] coloursStored)
		{
			for (int i = 0; i < coloursStored.Length && i < defaults.Length; i++)
			{
				if (coloursStored[i] == -1)
					coloursStored[i] = ColorTranslator.ToWin32(defaults[i]);
			}
		}

		public override Base.Drawing.Color GetBaseColor(MCColor colorKey)
		{
			object colour = Get(colorKey);
			if (colour == null)
				return base.GetBaseColor(colorKey);
			return Base.Drawing.Color.FromArgb(((Color)colour).ToArgb());
		}
	}
}
