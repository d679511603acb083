/*
 * Draws a rectangle entity that stores its two opposite corners in world coordinates and keeps a
 * matching pixel rectangle for drawing and hit testing. Each edit to the world corners, whether by
 * a handle drag or a move, recomputes the pixel rectangle through the draw area's coordinate
 * manager. Eight handles, at the corners and edge midpoints, let the user resize it. Painting
 * fills first, when enabled, and then outlines the normalized pixel rectangle, so reversed corners
 * still draw correctly.
 */
using System;
using JaltaRa;
using System.Diagnostics;
using Base;
using Base.Drawing;

namespace DrawTools
{
	
	[Serializable]
	public class DrawRectangle: Entity
	{
		/// <summary>
		/// Pixel rectangle derived from the world corners. Width or height can be negative when the
		/// corners are reversed.
		/// </summary>
		private Rectangle rectangle;

		protected Rectangle Rectangle
		{
			get {return rectangle;}
			set {rectangle = value;}
		}
		
		/// <summary>
		/// fromWorld is handle 1 (top left) and toWorld is handle 5 (bottom right); all other
		/// handles are derived from these two.
		/// </summary>
		private PointD fromWorld = new PointD();
		private PointD toWorld = new PointD();

		private Color FillColor=Color.Aquamarine;
		private bool Filled=true;

		public DrawRectangle()
		{
			// Placeholder 1x1 rectangle, used by Clone before it copies the real values.
			SetRectangle(0, 0, 1, 1);
		}

		public DrawRectangle(DrawAreaControl drawarea,PointD fromW, PointI here, int width, int height)		
		{
			fromWorld.Copy(fromW);
			// Both world corners start at the same point, while the pixel rectangle comes straight
			// from here, width and height, so handles 1 and 5 coincide until a handle is moved.
			toWorld.Copy(fromW);
			Settings(drawarea);
			SetRectangle(here.X, here.Y, width, height);
		}

		public DrawRectangle(DrawAreaControl drawarea,VectorPathBase path)
		{
			this.fromWorld=path.GetRectangleLocation();
			PointD sz=path.GetRectangleSize();
			// Shifts the origin up by the height: a location of (10,20) with size (5,8) gives
			// fromWorld (10,28) and toWorld (15,20).
			fromWorld.Y+=sz.Y;
			this.Filled=false;
			this.toWorld.Copy(fromWorld.X + sz.X, fromWorld.Y - sz.Y );
			Settings(drawarea);
			this.SetRectangle(true);
		}
		
		public override void Draw(GraphicsObject g,DrawControlManager dcm,int pen,bool BitmapNotScreen)
		{
			int x=rectangle.X;
			int y=rectangle.Y;
			// Bitmap output is offset by the view's start, so the cached rectangle is moved into
			// the bitmap's own origin.
			if(BitmapNotScreen)
			{
				x-=dcm.ViewStart.X;
				y-=dcm.ViewStart.Y;
			}
			Rectangle normalizedRectangle = GeometryTools.GetNormalizedRectangle( x, y,
				x+ rectangle.Width , y+ rectangle.Height);
			// Fill is painted before the outline so the pen line stays visible on top.
			if (Filled)
			{
				DrawingToolsEx.DrawRectangle(g,FillColor,normalizedRectangle, true);
			}
			DrawingToolsEx.DrawRectangle(g, pen, normalizedRectangle );
		}

		public override JaltaRa.Entity Clone()
		{
			// The screen rectangle, world corners and fill settings are copied here.
			DrawRectangle r = new DrawRectangle();
			// The cached pixel rectangle is copied as well, so the clone draws correctly without a
			// recompute.
			r.rectangle = this.rectangle;
			r.fromWorld.Copy(this.fromWorld);
			r.toWorld.Copy(this.toWorld);
			r.FillColor = this.FillColor;
			r.Filled = this.Filled;
			CopyTo(r);
			return r;
		}
		#region Specific Functions

		protected void SetRectangle(int x, int y, int width, int height)
		{			
			rectangle.X = x;			
			rectangle.Y = y;
			rectangle.Width = width;			
			rectangle.Height = height;
		}

		#endregion Specific Functions

		#region Handle Functions

		// This function/property is to declare how many handles we have.
        public override int HandleCount
		{
			// Fixed at eight: four corners plus four edge midpoints, numbered clockwise from the
			// top left.
			get	{ return 8; }
		}

        public override PointD GetHandleD(int handleNumber)
		{
			// Handle are numbered 1..8 starting in the upper left corner of the
			// rectangle and rotating around clockwise		
			if (handleNumber == 1)
			{
				return new PointD(this.fromWorld);
			}

			if (handleNumber == 5)
			{
				return new PointD(this.toWorld);
			}

			// Starting from fromWorld means any number outside 1..8 returns the top-left corner.
			double xx  = this.fromWorld.X;
			double yy = this.fromWorld.Y;

			// With fromWorld (0,10) and toWorld (4,2), handle 2 is (2,10), handle 4 is (4,6) and
			// handle 7 is (0,2).
			double xmid = (this.fromWorld.X + this.toWorld.X) / 2.0;
			double ymid = (this.fromWorld.Y + this.toWorld.Y) / 2.0;
				
			switch(handleNumber)
			{
				case 2:  //top middle			
					xx = xmid;							
					break;
				case 3:  //top right
					xx = this.toWorld.X;
					break;
				case 4:  //right
					xx = this.toWorld.X;
					yy = ymid;
					break;
				case 5:  //bottom right
					xx = this.toWorld.X;
					yy = this.toWorld.Y;
					break;
				case 6: //bottom middle
					xx = xmid;
					yy = this.toWorld.Y;
					break;
				case 7: //bottom left
					yy = this.toWorld.Y;					
					break;
				case 8: // left middle
					yy = ymid;					
					break;
				case 1:
					break;

			}		
			return new PointD(xx,yy);						
		}

		public override int HitTest(DrawControlManager dcmMng)
		{
			if (Selected)
			{
				// The base test returns a handle number, or -1 when no handle is under the point.
				int n = base.HitTest(dcmMng);
				if (n != -1)
					return n;
			}
			// Returns 0 for a hit on the body, the handle number for a hit on a handle, and -1 for
			// a miss. Handles are tested only when the rectangle is selected.
			if (PointInObject(dcmMng.Touch.ScreenPoint))
				return 0;
			return -1;
		}

		protected override bool PointInObject(JaltaRa.PointI point)
		{
			// Tested against the cached pixel rectangle, so the touch point must be in the same
			// pixel space.
			return rectangle.Contains(point.X,point.Y);
		}

		public override Cursor GetHandleCursor(int handleNumber)
		{
			// Return the cursor shape. 
			switch (handleNumber)
			{
				case 1:
					return Platform.GetCursor(CursorType.SizeNWSE);
				case 2:
					return Platform.GetCursor(CursorType.SizeNS);
				case 3:
					return Platform.GetCursor(CursorType.SizeNESW);
				case 4:
					return Platform.GetCursor(CursorType.SizeWE);
				case 5:
					return Platform.GetCursor(CursorType.SizeNWSE);
				case 6:
					return Platform.GetCursor(CursorType.SizeNS);
				case 7:
					return Platform.GetCursor(CursorType.SizeNESW);
				case 8:
					return Platform.GetCursor(CursorType.SizeWE);
				default:
					return Platform.GetCursor(CursorType.Arrow);
			}
		}

        public override void MoveHandleTo(PointD pointD, int handleNumber)
		{
			//WORLD NOT SCREEN

			double fx=this.fromWorld.X;
			double fy=this.fromWorld.Y;
			double tx=this.toWorld.X;
			double ty=this.toWorld.Y;
			
			// Each handle replaces only the coordinates it controls. Handle 3 at (7,12), with
			// fromWorld (0,10) and toWorld (4,2), gives (0,12) and (7,2). Dragging past the
			// opposite edge reverses the corners, and Draw normalizes that.
			switch(handleNumber)
			{
				case 1:  //top left
					fx=pointD.X;
					fy=pointD.Y;
					break;

				case 2: //top middle
					fy=pointD.Y;
					break;

				case 3: //top right
					tx=pointD.X;
					fy=pointD.Y;
					break;

				case 4: //right
					tx=pointD.X;					
					break;

				case 5: //bottom right
					tx=pointD.X;
					ty=pointD.Y;
					break;

				case 6: //bottom middle
					ty=pointD.Y;
					break;

				case 7: //bottom left
					fx=pointD.X;
					ty=pointD.Y;
					break;

				case 8: //left
					fx=pointD.X;
					break;
			};	
			fromWorld.Copy(fx, fy);
			toWorld. Copy(tx , ty);
			// Recomputes the pixel rectangle in screen coordinates after the world corners change.
			this.SetRectangle(false);
		}
		#endregion Handle Functions

		private void SetRectangle(bool BitmapNotScreen)
		{
			// Fallback pixel corners used only when no draw area is attached, giving a 900 by 900
			// rectangle.
			PointI fromScreen=new PointI(100,100);
			PointI toScreen=new PointI(1000,1000);

			if (this.dac!=null)
			{
				 fromScreen = dac.DcmMng.WorldToScreenOrBitmap(
					fromWorld.X, fromWorld.Y, BitmapNotScreen);

				toScreen = dac.DcmMng.WorldToScreenOrBitmap(
					toWorld.X, toWorld.Y, BitmapNotScreen);
			}
			this.Dirty=true;
			// Width and height are plain differences, so they are negative when toWorld maps left
			// of or above fromWorld.
			SetRectangle(fromScreen.X,fromScreen.Y,toScreen.X-fromScreen.X,toScreen.Y-fromScreen.Y);
		}
		
	
		public override bool IntersectsWith(Rectangle rectangle,WorldPoint[] poly)
		{
			// Tests only the cached pixel rectangle; the poly argument is not used.
			return Rectangle.IntersectsWith(rectangle);
		}

		public override void Move(double deltaX,double deltaY)
		{
			// Both world corners shift by the same delta, so size is kept; the pixel rectangle is
			// then rebuilt in screen coordinates.
			this.fromWorld.X += deltaX;
			this.fromWorld.Y += deltaY;
			this.toWorld.X +=deltaX;
			this.toWorld.Y +=deltaY;
			SetRectangle(false);
		}

		public override void Dump()
		{
			base.Dump ();
			System.Diagnostics.Trace.WriteLine("rectangle.X = " + rectangle.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
			System.Diagnostics.Trace.WriteLine("rectangle.Y = " + rectangle.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
			System.Diagnostics.Trace.WriteLine("rectangle.Width = " + rectangle.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
			System.Diagnostics.Trace.WriteLine("rectangle.Height = " + rectangle.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));

		}

		public override void Normalize()
		{
			// Normalizes only the pixel rectangle; the world corners and handle positions stay as
			// they are.
			rectangle = GeometryTools.GetNormalizedRectangle(true, rectangle);
		}
	}



}
