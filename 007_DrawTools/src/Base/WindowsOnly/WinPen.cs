using System.Drawing;
using System.Drawing.Drawing2D;


namespace Base.WindowsOnly
{
	/// <summary>
	/// A light-weight pen with a thickness and a color
	/// Can also dash and be toggled into greyscale.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class WinPen : Drawing.Pen
	{
		#region #Private members

		/// <summary>
		/// System.Drawing.Pen that is constructed on this.
		/// </summary>
		private System.Drawing.Pen _pen;

		#endregion private members
		
		/// <summary>
		/// Default constructor.  Used mostly when de-serializing a pen.
		/// </summary>
		public WinPen() : base()
		{
		}

		/// <summary>
		/// Creates an instance of a WinPen based on the passed BasePen.
		/// </summary>
		/// <param name="pen"></param>
		public WinPen( Drawing.Pen pen )
			: base( pen.Color, pen.Width, pen.GreyScale, pen.DashStyle )
		{
		}

		public WinPen( Drawing.Color color ) : base( color )
		{
		}

		public WinPen( Drawing.Color color, float size ) : base( color, size )
		{
		}

		public WinPen( Drawing.Color color, float size, bool greyScale, Drawing.DashStyle dash )
			: base( color, size, greyScale, dash )
		{
		}

		#region overriden members

		/// <summary>
		/// Disposes of this.
		/// </summary>
		public override void Dispose()
		{
			// After Dispose, the next GetPen call builds a new pen.
			if ( _pen != null )
			{
				_pen.Dispose();
			}
			_pen = null;
		}

		/// <summary>
		/// Accessory that returns a pen based on the properties of this.
		/// </summary>
		/// <returns></returns> 
		public override object GetPen()
		{
			if ( _pen == null )
			{
				createPen();
			}
			return _pen;
		}

		/// <summary>
		/// Helper that makes a pen based on the pen attributes given
		/// by externally set properties.
		/// </summary>
		private void createPen()
		{
			Base.Drawing.Color Color = this.Color;
			System.Drawing.Color clr =    Base.Drawing.ColorTools.FromBaseColor( Color );
			float thickness = this.Width;

			if ( this.GreyScale )
			{
				// Grey is the plain average of the three channels, so (255, 0, 0) becomes (85, 85,
				// 85); alpha is dropped and the result is opaque.
				_pen = new System.Drawing.Pen( System.Drawing.Color.FromArgb((clr.R+clr.G+clr.B)/3,(clr.R+clr.G+clr.B)/3,(clr.R+clr.G+clr.B)/3), thickness );
			}
			else
			{
				_pen = new System.Drawing.Pen( clr, thickness );
			}
			// Any style other than Solid or Dash becomes a short dot-like pattern.
			if ( DashStyle != Base.Drawing.DashStyle.Solid )
			{
				if ( DashStyle == Base.Drawing.DashStyle.Dash )
				{
					_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				}
				else
				{
					_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
					// The pattern is scaled by the pen width: a mark 0.5 widths long, then a
					// 2.5-width gap.
					_pen.DashPattern = new float[] { 0.5f, 2.5f };
				}
			}
		}
		#endregion overriden members
	}
}
