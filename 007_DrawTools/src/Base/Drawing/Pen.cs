using System;

namespace Base.Drawing
{
	/// <summary>
	/// Platform independent pen: colour, width, greyscale and dash style. A device class builds the
	/// platform pen from these in GetPen; the base has none and returns null.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Pen : IDisposable
	{
		public Color Color { get; set; }
		public float Width { get; set; }
		public bool GreyScale { get; set; }
		public DashStyle DashStyle { get; set; }

		public Pen() : this(Color.Black)
		{
		}

		public Pen(Pen pen) : this(pen.Color, pen.Width, pen.GreyScale, pen.DashStyle)
		{
		}

		public Pen(Color color) : this(color, 1f)
		{
		}

		public Pen(Color color, float width) : this(color, width, false, DashStyle.Solid)
		{
		}

		public Pen(Color color, float width, bool greyScale, DashStyle dash)
		{
			Color = color;
			Width = width;
			GreyScale = greyScale;
			DashStyle = dash;
		}

		public virtual object GetPen()
		{
			return null;
		}

		public virtual void Dispose()
		{
		}
	}
}
