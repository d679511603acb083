/*
 * Abstract drawing surface. Device classes implement all the drawing, image, text, path, clip and
 * transform calls, while this base keeps shared state. Constructing it with a source label creates
 * a statistics object; StatsIncrement counts into it and Dispose releases it. The parameterless
 * constructor leaves that object absent, so counting does nothing. World rotation works as a
 * bracket: DrawRotateWorldInitial sets a centre and angle, RotateWorldCoordinates turns each point
 * passed to it, and DrawRotateWorldFinal clears the state. Integer-bounds FillRectangle is the
 * only drawing call done here, by widening to floats and passing on.
 */
using System;
using Base.Images;

namespace Base.Drawing
{
	/// <summary>
	/// Platform independent drawing surface. A device class (WinGraphicsObject) wraps the
	/// platform's graphics and does the drawing; this base keeps the size, resolution, pens,
	/// text placement, world rotation and the statistics of what was drawn.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public abstract class GraphicsObject : IDisposable
	{
		/// <summary>
		/// Names the part of the program that asked for a surface; it labels the statistics.
		/// </summary>
		public enum StatisticsSource
		{
			PlatformGraphics,
			view,
			job,
			Util,
			BitmapObject,
			Console,
			ConsoleBackgroundReadout,
			ConsoleToolbarBg,
			ContextToolPlotSetting,
			FileManagerBase,
			FinalBitmap,
			ImagesBitmap,
			OffScreenBitmap,
			PrintPage,
			PrintToPdf,
			RebuildConsoleBitmap,
			RebuildImagesBitmap,
			RebuildOffScreenFinalBitmap,
			RebuildOffScreenMasterBitmap,
			SYMBOLMNG,
			SingleBitmapImageControls,
			SingleBitmapImageSymbol,
			SingleBitmapImageThumbNail,
			ViewAsBitmap,
			gsConsole
		}

		/// <summary>
		/// Returns the enum name itself. PrintPage gives "PrintPage".
		/// </summary>
		public static string StatisticsSubject(StatisticsSource source)
		{
			return source.ToString();
		}

		/// <summary>
		/// Set by the device class; Width, Height and VisibleClipBounds report them unchanged.
		/// </summary>
		protected float _width;
		protected float _height;
		/// <summary>
		/// False when the platform graphics belongs to the caller and must not be released here.
		/// </summary>
		public bool IsDisposable = true;
		/// <summary>
		/// Drawing operations since the last PrepareGraphics.
		/// </summary>
		public int cnt;
		/// <summary>
		/// Text position and scale set by SetAlignmentAndScale.
		/// </summary>
		public int posX;
		public int posY;
		protected float FontScale = 1f;
		/// <summary>
		/// Null until SetPens is called; this base stores it but never reads it.
		/// </summary>
		protected PenManager PenMng;

		/// <summary>
		/// Null when the parameterless constructor is used, and after Dispose.
		/// </summary>
		private StatisticsObject statistics;
		/// <summary>
		/// Non-null only between DrawRotateWorldInitial and DrawRotateWorldFinal.
		/// </summary>
		private RotationManager worldRotation;

		protected GraphicsObject()
		{
		}

		/// <summary>
		/// The view argument is not kept; only fromSub is used, to label the statistics.
		/// </summary>
		protected GraphicsObject(object view, string fromSub)
		{
			statistics = new StatisticsObject(fromSub);
		}

		/// <summary>
		/// The cast to object picks the (object, string) constructor. Without it, the call would
		/// resolve to this same constructor.
		/// </summary>
		protected GraphicsObject(BitmapObject bitmap, string fromSub) : this((object)bitmap, fromSub)
		{
		}

		public float Width { get { return _width; } }
		public float Height { get { return _height; } }
		public float DpiX { get; protected set; }
		public float DpiY { get; protected set; }

		/// <summary>
		/// Offset of the grid in pixels that puts a grid line on the screen centre.
		/// </summary>
		public int AlignShiftX { get; private set; }
		public int AlignShiftY { get; private set; }

		/// <summary>
		/// xAxis chooses which shift is set; the other one keeps its value.
		/// </summary>
		public void SetAlignShift(int shift, bool xAxis)
		{
			if (xAxis)
				AlignShiftX = shift;
			else
				AlignShiftY = shift;
		}

		public void SetPens(PenManager pens)
		{
			PenMng = pens;
		}

		/// <summary>
		/// Nothing is counted when no statistics object exists.
		/// </summary>
		protected void StatsIncrement(StatisticsObject.DrawTypes type)
		{
			if (statistics != null)
				statistics.Increment(type);
		}

		/// <summary>
		/// Clears the reference after disposing, so a second call does nothing. An override that
		/// skips base.Dispose leaves the statistics undisposed.
		/// </summary>
		public virtual void Dispose()
		{
			if (statistics != null)
				statistics.Dispose();
			statistics = null;
		}

		/// <summary>
		/// The surface size packed into a PointF, X the width and Y the height.
		/// </summary>
		public virtual PointF VisibleClipBounds()
		{
			// Size only, with no origin. An 800 by 600 surface gives (800, 600).
			return new PointF(_width, _height);
		}

		public virtual Color GetPenColor(int ix)
		{
			// The base ignores ix and always answers black.
			return Color.Black;
		}

		#region world rotation

		/// <summary>
		/// True between DrawRotateWorldInitial and DrawRotateWorldFinal; world coordinates are then
		/// turned about the centre before they are drawn.
		/// </summary>
		public bool IsDrawRotateWorld { get; private set; }

		public float DrawRotateWorldDegrees { get; private set; }

		public void DrawRotateWorldInitial(float degrees, double centreEast, double centreNorth)
		{
			// Each call builds a new manager and replaces any earlier one, so rotations do not
			// nest or add together.
			worldRotation = new RotationManager();
			worldRotation.Set(centreEast, centreNorth, degrees);
			DrawRotateWorldDegrees = degrees;
			IsDrawRotateWorld = true;
		}

		public void DrawRotateWorldFinal()
		{
			// Resets all three pieces of state, whether or not a rotation was active.
			IsDrawRotateWorld = false;
			DrawRotateWorldDegrees = 0f;
			worldRotation = null;
		}

		public void RotateWorldCoordinates(ref double x, ref double y)
		{
			// With no rotation active, x and y come back unchanged; otherwise they are overwritten
			// in place.
			if (worldRotation != null)
				worldRotation.RotateWorldCoordinates(ref x, ref y);
		}

		#endregion

		/// <summary>
		/// Returns the platform graphics as object, to be cast by code that knows the device class.
		/// </summary>
		public abstract object GetGraphics();
		public abstract object GetPen(int ix);

		/// <summary>
		/// Each drawing call comes in overloads that take either a pen index, looked up by the
		/// device class, or a Pen or Color directly.
		/// </summary>
		public abstract void DrawLine(int pen, int posX, int posY, int posX2, int posY2);
		public abstract void DrawLine(int pen, float posX, float posY, float posX2, float posY2);
		public abstract void DrawLine(Pen pen, int posX, int posY, int posX2, int posY2);
		public abstract void DrawLine(Pen pen, float posX, float posY, float posX2, float posY2);
		public abstract void FillEllipse(Pen pen, RectangleF drawRect);
		public abstract void FillEllipse(int pen, RectangleF drawRect);
		public abstract void DrawArc(Pen pen, RectangleF drawRect, float startang, float sweep);
		public abstract void DrawArc(int pen, RectangleF drawRect, float startang, float sweep);
		public abstract void DrawBezier(int pen, PointF p1, PointF p2, PointF p3, PointF p4);
		public abstract void DrawRectangle(Color color, float posX, float posY, float dstWidth, float dstHeight);
		public abstract void DrawRectangle(Color color, int posX, int posY, int dstWidth, int dstHeight);
		public abstract void DrawRectangle(int pen, float posX, float posY, float dstWidth, float dstHeight);
		public abstract void DrawRectangle(int pen, int posX, int posY, int dstWidth, int dstHeight);
		public abstract void DrawFocusRectangle(Rectangle rect, Color c1, Color c2);
		public abstract void FillRectangle(int pen, RectangleF rect);
		public abstract void FillRectangle(int pen, Rectangle rect);
		public abstract void FillRectangle(Color color, RectangleF rect);

		public void FillRectangle(Color color, Rectangle rect)
		{
			// Widens the integer bounds to floats and passes them to the float overload, so the
			// device class implements just one colour fill.
			FillRectangle(color, new RectangleF(rect.X, rect.Y, rect.Width, rect.Height));
		}

		public abstract bool FillPolygon(Color color, PointF[] pts);
		public abstract void DrawPolygon(int pen, PointF[] pts);
		public abstract bool DrawCurve(int pen, PointF[] pts, float smoothingFactor, bool closed);

		public abstract void DrawImage(BitmapObject image, int dstWidth, int dstHeight);
		public abstract void DrawImageStretched(BitmapObject image, int posX, int posY, int dstWidth, int dstHeight);
		public abstract void DrawImageStretched(BitmapObject image, int destPosX, int destPosY, int dstWidth, int dstHeight, int X, int Y, int width, int height);
		public abstract void DrawImage(BitmapObject image, int posX, int posY, int dstWidth, int dstHeight, object transObject);
		public abstract void DrawImage(BitmapObject bitmap, PointF[] destPointsF, RectangleF srcRec, object transObject);
		public abstract void DrawImageUnscaled(BitmapObject bitmap, int x, int y);
		public abstract void DrawImageUnscaled(BitmapObject bitmap, Rectangle destRect);
		public abstract void DrawImage(BitmapObject image, float posX, float posY, float dstWidth, float dstHeight);

		public abstract SizeF MeasureString(string text, FontManager fontMng, int fontIndex);
		public abstract void DrawTextToBorder(Pen wmPen, string text, FontManager fontMng, PointF insertPointf, float ht, float rot, bool hollow, StringFormat format);
		public abstract void DrawTextInRectangle(string text, string font, int pen, Rectangle rect, bool bold);
		public abstract void DrawText(string text, int[] rgb_brush, string font, int emSize, bool bold);
		public abstract void DrawText(int[] rgb, string textString, int width, int height);
		public abstract void DrawText(string text, FontManager fontMng, int fontIndex, int pen, float height, float x, float y, bool invertColour, float rot);

		public abstract void DrawPath(GraphicsPathObject gpath, int pen);
		public abstract void DrawPath(GraphicsPathObject gpath, Color colorIn);
		public abstract void DrawFillPath(GraphicsPathObject gpath, Color colorIn);
		public abstract void DrawFillPath(GraphicsPathObject gpath, int pen, PointF center, float rotation);

		public abstract void PrepareGraphics(bool pixelOrInch);
		public abstract void PrepareGraphicsAndClear(bool pixelOrInch, Color c1);
		public abstract void DrawClear(Color c1);
		public abstract void SetClip(GraphicsPathObject path);
		public abstract void ResetClip();
		public abstract void ResetTransform();
		public abstract void DrawRotateInitial(float rotation, PointF srcPoint);
		public abstract void DrawRotateFinal();
		public abstract void TransformPoints(PointF[] pts, bool destDevice);
		public abstract void SetAlignmentAndScale(string align, int posXin, int posYin, float x, float y);
	}
}
