using System;
using System.Drawing;
using System.Windows.Forms;

namespace Base.WindowsOnly
{
	/// <summary>
	/// A small round light on the drawing view: lit in ColorOn while active, grey otherwise. A
	/// flashing light goes dark and lit in turn on each OnPaint(sender, args) tick. It starts
	/// hidden.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WinLed : Control
	{
		private bool active = true;
		private Color colorOn = Color.LightGreen;
		private bool flashDark;

		public WinLed()
		{
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			this.Size = new Size(12, 12);
			this.Visible = false;
			this.SetVisibleDelayTicks = 5;
		}

		public bool Active
		{
			get { return active; }
			set
			{
				active = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Ticks to wait before the light shows.
		/// </summary>
		public int SetVisibleDelayTicks { get; set; }

		public bool Flash { get; set; }

		public Color ColorOn
		{
			get { return colorOn; }
			set
			{
				colorOn = value;
				Invalidate();
			}
		}

		public void OnPaint(object sender, EventArgs args)
		{
			if (Flash)
			{
				flashDark = !flashDark;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Color colour = (active && !(Flash && flashDark)) ? colorOn : Color.DarkGray;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			using (SolidBrush brush = new SolidBrush(colour))
				e.Graphics.FillEllipse(brush, 0, 0, Width - 1, Height - 1);
			e.Graphics.DrawEllipse(Pens.DimGray, 0, 0, Width - 1, Height - 1);
		}
	}
}
