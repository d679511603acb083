using System;
using Base.Controls;

namespace Base.Drawing
{
	//
	// Standalone Graphics engine modular platform object to allow standardised cross platform
	// graphics object operations 
	//
	[System.Runtime.InteropServices.ComVisible(false)]
	public class GraphicsPathObject : IDisposable
	{
		//nothing here - device must implement this
		public GraphicsPathObject() {}
		/// <summary>
		/// Empty base; a device class supplies the path, and these defaults return empty points and
		/// bounds.
		/// </summary>
		public GraphicsPathObject(PointF[] pts, byte[] type) { }
		public virtual void Dispose() {}
		public virtual void Reset() {}
		public virtual bool IsTextSupported() {return false;}
		public virtual void Rotate(PointF center, float rotation) {}

		public virtual void AddRectangle(RectangleF rect) {}
		public virtual void AddText(string txtText, FontManager fontMng, int fontIndex, float height, PointF center, StringFormat format)	{}
		public virtual object GetGraphicsPathObject() {return null;}

		public virtual PointF[] GetPathPoints() {return new PointF[] { };}
		public virtual RectangleF GetBounds() {return new RectangleF();}
	}
}
