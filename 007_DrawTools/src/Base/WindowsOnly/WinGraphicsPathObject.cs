/*
 * Wraps a System.Drawing GraphicsPath behind the platform-neutral GraphicsPathObject, converting
 * Base.Drawing points, rectangles and string formats to their System.Drawing counterparts on the
 * way in and back on the way out. Figures are added through AddRectangle and AddText, transformed
 * in place by Rotate, and read back through GetPathPoints, GetBounds or the raw path from
 * GetGraphicsPathObject. After Dispose the inner path is null, and every member then does nothing
 * or falls back to the base class.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

using Base;
using Base.Drawing;

namespace Base.WindowsOnly
{	/// <summary>
	/// Summary description for Path.
	/// </summary>
	/// <remarks> This class is used to create GraphicsPath objects for "Region Objects" included in the object tree for
	/// detecting things like mouse hits and dirty regions.</remarks>
	[ComVisible(false)]
	public class WinGraphicsPathObject : GraphicsPathObject
	{
		/// <summary>
		/// The native path that owns all added figures; it is null only after Dispose.
		/// </summary>
		private  System.Drawing.Drawing2D.GraphicsPath _GraphicsPath;
		
		//------------------------------------------------------------------------------------

		public WinGraphicsPathObject() : base()
		{
			this._GraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();

		} // ctor

		//------------------------------------------------------------------------------------
		
		public WinGraphicsPathObject(Base.Drawing.PointF[] pts , byte[] type) : base(pts , type)
		{
			// Each point is paired with the path-type byte at the same index of type.
			this._GraphicsPath = new System.Drawing.Drawing2D.GraphicsPath(
										this.GetDrawingPointFArray(pts) ,
										type);

		} // ctor
		
		//------------------------------------------------------------------------------------
		
		public override void Dispose()	
		{
			base.Dispose();
			if ( this._GraphicsPath != null)
			{
				this._GraphicsPath.Dispose();
			}
			// Setting the field to null marks the object as disposed, so later calls take the null
			// branches instead of touching a released path.
			this._GraphicsPath = null;
		}
 
		//------------------------------------------------------------------------------------
		
		public override void Reset()	
		{
			// Reset empties the figures but keeps the path, so the object stays usable.
			if ( this._GraphicsPath != null)
			{
				this._GraphicsPath.Reset();
			}
		}

		//------------------------------------------------------------------------------------
		public override bool  IsTextSupported()
		{
			return true;
		}

		//------------------------------------------------------------------------------------
		
		public override void Rotate(Base.Drawing.PointF center , float rotation)
		{
			if ( this._GraphicsPath != null)
			{
				// RotateAt takes degrees. For example, 90 about (10,10) maps (20,10) to (10,20) in
				// y-down coordinates. The using block releases the matrix after the transform.
				using (System.Drawing.Drawing2D.Matrix myMatrix =  new System.Drawing.Drawing2D.Matrix())
				{
					myMatrix.RotateAt(rotation, new System.Drawing.PointF(center.X , center.Y) ,  System.Drawing.Drawing2D.MatrixOrder.Append);
					this._GraphicsPath.Transform(myMatrix);
				}
			}
		}

		//------------------------------------------------------------------------------------ 
		
		public override void AddRectangle(Base.Drawing.RectangleF rect)
		{
			if ( this._GraphicsPath != null)
			{
				this._GraphicsPath.AddRectangle(
					new System.Drawing.RectangleF(
						rect.X , rect.Y , rect.Width , rect.Height
						)
					); 
			}
		}

		//------------------------------------------------------------------------------------ 
		
		public override void AddText(string txtText,
			FontManager fontMng,
			int fontIndex,
			float height,
			Base.Drawing.PointF center,
			Base.Drawing.StringFormat format)
		{
			// Text added after Dispose is silently dropped.
			if ( this._GraphicsPath == null)
			{
				return;
			}
			try
			{
				// Any failure from here on, such as a bad cast of the font or an AddString error,
				// is swallowed by the empty catch, and no text is added.
				System.Drawing.Font fnt = (System.Drawing.Font) fontMng.Get(fontIndex);
				// Mono's GDI+ places glyphs on a grid of 1/64 unit, so text a fraction of a unit
				// high (inches on paper) is laid out 100 times larger and scaled back. The text is
				// laid out at the origin and moved to its place, so that no coordinate grows past
				// what the renderer holds (far-off text of a zoomed-in view).
				float scale = height < 1F ? 100F : 1F;
				// For example, height 0.5 gives scale 100, so glyphs are laid out 50 high, while
				// height 12 keeps scale 1 and needs no rescaling.
				using (GraphicsPath text = new GraphicsPath())
				using (Matrix back = new Matrix(1F / scale, 0F, 0F, 1F / scale, center.X, center.Y))
				{
				// With no format given, the GDI+ generic default layout is used.
				if (format == null)
				{
					text.AddString(
						txtText ,
						fnt.FontFamily, 
						(int)fnt.Style, 
						height * scale, 
						new System.Drawing.PointF(0F, 0F) , 
						System.Drawing.StringFormat.GenericDefault);
				}
				else
				{
					// The Base format must hand back a System.Drawing.StringFormat from
					// GetStringFormat, or the cast throws and the text is skipped.
					text.AddString(
						txtText ,
						fnt.FontFamily, 
						(int)fnt.Style, 
						height * scale, 
						new System.Drawing.PointF(0F, 0F) , 
						(System.Drawing.StringFormat)format.GetStringFormat());
				}
				// The back matrix first scales by 1/scale and then offsets by center. For example,
				// a glyph point (30,20) at scale 100 lands at (center.X+0.3, center.Y+0.2).
				text.Transform(back);
				// Passing false starts the text as separate figures rather than joining it to the
				// last figure.
				this._GraphicsPath.AddPath(text, false);
				}
			}
			catch 
			{
			}
		}

		//------------------------------------------------------------------------------------ 
		public override object GetGraphicsPathObject()
		{
			// Returns the native path as an object, or null after Dispose, so callers must cast it
			// and check for null.
			return this._GraphicsPath;
		}

		//------------------------------------------------------------------------------------ 
		
		public override Base.Drawing.PointF[] GetPathPoints()
		{
			if ( this._GraphicsPath == null)
			{
				return base.GetPathPoints();
			}
			// PathPoints yields all points of all figures, which are converted to Base.Drawing
			// points here.
			return this.GetBasePointFArray(this._GraphicsPath.PathPoints);

		}
		//------------------------------------------------------------------------------------ 
		
		public override Base.Drawing.RectangleF GetBounds()
		{
			if ( this._GraphicsPath == null)
			{
				return base.GetBounds();
			}
			// Bounds are taken without a pen, so stroke width is not included.
			System.Drawing.RectangleF rectf =  this._GraphicsPath.GetBounds();
			return new Base.Drawing.RectangleF(rectf.X, rectf.Y , rectf.Width , rectf.Height);

		}

 		//------------------------------------------------------------------------------------ 
		
		protected System.Drawing.PointF [] GetDrawingPointFArray(Base.Drawing.PointF[] pts)
		{
			// Expects a non-null array and returns one System.Drawing point per input point, in
			// the same order.
			System.Drawing.PointF[] wpts = new System.Drawing.PointF[pts.Length];
			int i = 0;
			foreach (Base.Drawing.PointF pt in pts)
			{
				wpts[i] = new System.Drawing.PointF(pt.X , pt.Y);
				++i;
			}
			return wpts;
		}
		//------------------------------------------------------------------------------------ 
		
		protected Base.Drawing.PointF [] GetBasePointFArray(System.Drawing.PointF[] pts)
		{
			if (pts == null || pts.Length == 0)
			{
				// A null or empty input yields a one-element array holding the default PointF
				// value rather than an empty array.
				return new Base.Drawing.PointF[1];
			}
			Base.Drawing.PointF[] wpts = new Base.Drawing.PointF[pts.Length];
			int i = 0;
			foreach (System.Drawing.PointF pt in pts)
			{
				wpts[i] = new Base.Drawing.PointF(pt.X , pt.Y);
				++i;
			}
			return wpts;
		}

		//------------------------------------------------------------------------------------ 

	} // EOF

} // EOF



//------------------------------------------------------------------------------------
