/*
 * Holds the shared state of text and image entities: an insert point, height, rotation,
 * justification, a bitmask of display flags and a world-size rectangle. Handle positions are
 * derived from that rectangle, rotated about its centre. The screen-space selection tests walk the
 * handles in order and return early when program settings hide text or images. CopyTo carries the
 * state to another entity, merging plain text into XML text the target already holds.
 * GetProperties flattens the state into name/value pairs.
 */
using File_MCD;
using Base.Drawing;
using System;
using System.Collections;
using CommonSettings;
using JaltaRa;

namespace DrawTools
{
	public class DrawTextBase : Entity
	{
		public float Height = 10;
		public float Rotation = 90;
		public bool HeightIsFixed = true;
		public bool AllowInvertion = true;
		public int ConsoleTextKey = 0;
		protected Base.Drawing.PointF FrameInsertRotatePointf;
		protected Base.Drawing.PointF FrameDrawInsertPointf;
		protected SizeF rectangleSize;
		protected SizeF rectangleWorldSize;
		public double InsertEast = 0;
		public double InsertNorth = 0;
		public MC_Constants.TextImageAnchorAttributeEnum JustifyType;
		protected string _Justify = "";
		public bool InvertColour = false;
		public bool OutOfDate = true;
		protected string _theText = null;
		protected UInt16 _Chain;
		protected MC_Constants.TextImageAttributeEnum _TextType = 0;
		private bool _heldInCache = false;
		public float Width { get { return rectangleWorldSize.Width; } }

		public int TextLength
		{
			get { if (!string.IsNullOrEmpty(_theText)) return _theText.Length; return 0; }
		}
		public string TheText
		{
			get { return _theText; }
			set { _theText = value; }
		}

		public string Justify
		{
			get { return _Justify; }
			// Only an exact DrawText resolves the anchor from the justify name; other types leave
			// JustifyType untouched.
			set
			{
				_Justify = value;
				if (this.GetType() == typeof(DrawText))
					JustifyType = GetAnchorType(_Justify);
			}
		}

		public UInt16 Chain
		{
			get { return _Chain; }
			set { _Chain = value; }
		}

		public MC_Constants.TextImageAttributeEnum TextType
		{
			get { return _TextType; }
			// Assigning the flags also refreshes Front, which becomes false whenever the DrawFirst
			// bit is set.
			set { _TextType = value; Front = !DrawBehind; }
		}

		public bool HeldInCache { get { return _heldInCache; } set { _heldInCache = value; } }
		/// <summary>
		/// Text counts as XML when it has a console key or carries the __PX__ prefix. With
		/// ConsoleTextKey at 0 or less, _theText must not be null, since StartsWith is called on
		/// it.
		/// </summary>
		public bool IsXML { get { return ((ConsoleTextKey > 0) || (_theText.StartsWith("__PX__"))); } }
		public bool IsConsoleTextXML { get { return (ConsoleTextKey > 0); } }
		/// <summary>
		/// Each flag property tests one bit of _TextType and is true only when that bit is set.
		/// </summary>
		public bool Opaque { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Opaque) == MC_Constants.TextImageAttributeEnum.TIAO_Opaque); } }
		public bool Hollow { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Hollow) == MC_Constants.TextImageAttributeEnum.TIAO_Hollow); } }
		public bool Framed { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Framed) == MC_Constants.TextImageAttributeEnum.TIAO_Framed); } }
		public bool Multiline { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Multiline) == MC_Constants.TextImageAttributeEnum.TIAO_Multiline); } }
		public bool Sizable { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Sizable) == MC_Constants.TextImageAttributeEnum.TIAO_Sizable); } }
		public bool DrawBehind { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_DrawFirst) == MC_Constants.TextImageAttributeEnum.TIAO_DrawFirst); } }
		public bool Transparent { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Transparent) == MC_Constants.TextImageAttributeEnum.TIAO_Transparent); } }
		public bool IsChild { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Child) == MC_Constants.TextImageAttributeEnum.TIAO_Child); } }
		public bool IsParent { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Parent) == MC_Constants.TextImageAttributeEnum.TIAO_Parent); } }
		public bool IsHidden { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Hidden) == MC_Constants.TextImageAttributeEnum.TIAO_Hidden); } }
		public bool IsLocked { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Locked) == MC_Constants.TextImageAttributeEnum.TIAO_Locked); } }
		public bool IsRotateable { get { return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_Rotateable) == MC_Constants.TextImageAttributeEnum.TIAO_Rotateable); } }

		public bool IsMultiTouch
		{
			get
			{
				return ((_TextType & MC_Constants.TextImageAttributeEnum.TIAO_MultiTouch) == MC_Constants.TextImageAttributeEnum.TIAO_MultiTouch);
			}
			// Unlike the TextType setter, this changes the bit directly, so Front is not
			// refreshed.
			set
			{
				if (value)
					_TextType |= MC_Constants.TextImageAttributeEnum.TIAO_MultiTouch;
				else
					_TextType &= ~MC_Constants.TextImageAttributeEnum.TIAO_MultiTouch;
			}
		}

		public long LastViewID = 0;

		public DrawTextBase()
        {

        }

		public string GetXMLText()
		{
			// Falls back to the raw text when it does not parse as TextXML.
			TextXML txml = File_MCD.TextXML.GetTextXML(TheText);
			return (txml != null) ? txml.Dta : TheText;
		}
		public override void CopyTo(Entity entityin)
		{
			base.CopyTo(entityin);
			if (entityin is DrawTextBase)
			{
				DrawTextBase drawthis = (DrawTextBase)entityin;
				drawthis.InsertEast = InsertEast;
				drawthis.InsertNorth = InsertNorth;
				// When the target already holds XML text and this entity has plain text, the
				// target's XML is kept and only its Contents value is replaced. The __PX__ marker
				// is stripped before the update and put back in front.
				if (!string.IsNullOrEmpty(drawthis._theText) && (drawthis.IsXML) && (_theText != null) && (!IsXML))
				{
					drawthis._theText = "__PX__" + TextXML.GetUpdatedXML("Contents", TheText, (drawthis._theText.Substring("__PX__".Length)));
				}
				else
					drawthis.TheText = TheText;
				// Justify is copied before JustifyType, so the explicit JustifyType copy overrides
				// anything the Justify setter resolved for DrawText.
				drawthis.Justify = Justify;
				drawthis.Height = Height;
				drawthis.Rotation = Rotation;
				drawthis.TextType = TextType;
				drawthis.Chain = Chain;
				drawthis.JustifyType = JustifyType;
				drawthis.rectangleWorldSize.Width = rectangleWorldSize.Width;
				drawthis.rectangleWorldSize.Height = rectangleWorldSize.Height;
			}
		}
		public void SetBaseData(DrawAreaControl drawarea, double x, double y, double height, double rot)
		{
			SetBaseData(x, y);
			SetBaseHeightData(height, rot);
		}

		/// <summary>
		/// Sets JustifyType directly, so the Justify name string is left unchanged.
		/// </summary>
		public void SetDisplayData(DrawAreaControl drawarea, MC_Constants.TextImageAnchorAttributeEnum justify, string text)
		{
			JustifyType = justify;
			TheText = text;
			Invalidate(drawarea);
		}

		public void SetBaseData(double x, double y)
		{
			InsertEast = x;
			InsertNorth = y;
		}

		/// <summary>
		/// Height and Rotation keep their previous values when the matching argument fails InRange.
		/// </summary>
		public void SetBaseHeightData(double height, double rot)
		{
			if (height.InRange() == true)
				Height = (float)height;
			if (height.iszero() == true)
				height = 1;
			if (rot.InRange() == true)
				Rotation = (float)rot;
		}

		public PointD GetWorldHandle(int handleNumber)
		{
			JaltaRa.PointF minxy = new JaltaRa.PointF(InsertEast, InsertNorth);
			JaltaRa.PointF maxxy = new JaltaRa.PointF(InsertEast + rectangleWorldSize.Width, InsertNorth + rectangleWorldSize.Height);
			// Normalising makes rect.X and rect.Y the minimum corner even when a world size is
			// negative. For example, insert (100,50) with size 20 by 10 puts handle 2 at (110,50),
			// handle 4 at (120,55) and the centre at (110,55).
			RectangleF rect = GeometryTools.GetNormalizedRectangleF(minxy, maxxy);
			float x = rect.X;
			float y = rect.Y;
			float midx = rect.X + rect.Width / 2;
			float midy = rect.Y + rect.Height / 2;
			// Handles 1 to 8 go round the rectangle from the minimum corner, with corners at odd
			// numbers and edge midpoints at even numbers; any other number keeps the minimum
			// corner.
			switch (handleNumber)
			{
				case 1:
					x = rect.X;
					y = rect.Y;
					break;
				case 2:
					x = midx;
					y = rect.Y;
					break;
				case 3:
					x = rect.X + rect.Width;
					y = rect.Y;
					break;
				case 4:
					x = rect.X + rect.Width;
					y = midy;
					break;
				case 5:
					x = rect.X + rect.Width;
					y = rect.Y + rect.Height;
					break;
				case 6:
					x = midx;
					y = rect.Y + rect.Height;
					break;
				case 7:
					x = rect.X;
					y = rect.Y + rect.Height;
					break;
				case 8:
					x = rect.X;
					y = midy;
					break;
			}
			PointD r = new PointD(x, y);
			// A nonzero Rotation turns the handle about the rectangle centre. The offset is
			// converted to a bearing and distance, Rotation is added to the bearing, and the point
			// is rebuilt, with the Y axis negated going in and out.
			if (Rotation.isequal(0) == false)
			{
				double tpx = 0, tpy = 0;
				double h = 0;
				double v = 0;
				SurveyMaths.polar(midx - r.X, -1 * (midy - r.Y), ref h, ref v);
				SurveyMaths.coord(h + Rotation, v, ref tpx, ref tpy);
				r.X = midx - tpx;
				r.Y = midy - (tpy * -1);
			}
			return new PointD(r.X, r.Y);
		}

		public override Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(int handleNumber)
		{
			// Both handle-rectangle methods go through dac, so they need the entity attached to a
			// draw area.
			PointI handle = GetScreenHandle(handleNumber);
			return dac.DcmMng.GetDrawnSnapHandleRectangle(handle, false);
		}

		public override Base.Drawing.Rectangle GetDrawnHandleRectangle(int handleNumber)
		{
			PointI handle = GetScreenHandle(handleNumber);
			return dac.GetApp().PgmSet.GetHandleRectangle(handle);
		}

		public override bool IntersectsWith(Base.Drawing.Rectangle rect, WorldPoint[] poly)
		{
			//must check for both handles in or on border of rectangle
			//or 
			// the edge of the rectangle crosses a line between any two handles
			if ((PgmSet.DrawText == false) && (this.GetType() == typeof(DrawText)))
				return false;
			if ((PgmSet.DrawImages == false) && (this.GetType() == typeof(DrawImage)))
				return false;

			PointI firsthp = new PointI();
			PointI prevhp = new PointI();
			PointI currhp = new PointI();

			// Each handle is tested in screen space, then the edge from the previous handle; after
			// the loop, the edge from the last handle back to the first closes the outline.
			for (int i = 1; i <= HandleCount; i++)
			{
				// Image entities ask for their handles with the second argument true, as
				// WithinRectangle does.
				currhp = GetScreenHandle(i, (this.GetType() == typeof(DrawImage)));
				if (rect.Contains(currhp.X, currhp.Y))
					return true;
				if (i == 1)
					firsthp.Copy(currhp.X, currhp.Y);
				else
				{
					if (SurveyMaths.lineSegmentIntersectsRectangleEdge(rect, prevhp, currhp))
						return true;
				}
				prevhp.Copy(currhp.X, currhp.Y);
			}
			//line between first and last handles
			if (SurveyMaths.lineSegmentIntersectsRectangleEdge(rect, prevhp, firsthp))
				return true;
			return false;
		}

		public override bool WithinRectangle(Base.Drawing.Rectangle rectangle, WorldPoint[] poly)
		{
			if ((PgmSet.DrawText == false) && (this.GetType() == typeof(DrawText)))
				return false;
			if ((PgmSet.DrawImages == false) && (this.GetType() == typeof(DrawImage)))
				return false;

			// Every handle must lie inside the screen rectangle; the first one outside returns
			// false.
			for (int i = 1; i <= HandleCount; i++)
			{
				if (this.GetType() == typeof(DrawImage))
				{
					PointI bph = GetScreenHandle(i, true);
					if (rectangle.Contains(bph.X, bph.Y) == false)
						return false;
				}
				else
				{
					PointI ph = GetScreenHandle(i);
					if (rectangle.Contains(ph.X, ph.Y) == false)
						return false;
				}
			}
			return true;
		}

		public override int HitTest(DrawControlManager dcmMng)
		{
			if (this.GetType() == typeof(DrawText))
			{
				if (!dcmMng.PgmSet.DrawText)
					return -1;
			}

			if ((dcmMng.PgmSet.DrawImages == false) && (this.GetType() == typeof(DrawImage)))
				return -1;

			// A selected entity's handle hit, including 0, is returned before the body is tested.
			if (Selected)
			{
				int h = base.HitTest(dcmMng);
				if (h != -1)
					return h;
			}
			// Otherwise a touch inside the object's body counts as hit 0.
			if (PointInObject(dcmMng.Touch.ScreenPoint))
				return 0;
			return -1;
		}

		public override void SetInCache(bool inCacheNow)
		{
			_heldInCache = inCacheNow;
		}

		public void SetAnchorButtons(bool l, bool c, bool r, bool t, bool m, bool b)
		{
			Justify = TextStyle.GetJustifyFromAnchorButtons(l, c, r, t, m, b);
		}

		public void Lock(bool lockNow)
		{
			// Goes through TextType so that Front is refreshed as well.
			if (lockNow)
				TextType |= MC_Constants.TextImageAttributeEnum.TIAO_Locked;
			else
				TextType &= ~MC_Constants.TextImageAttributeEnum.TIAO_Locked;
		}
		public MC_Constants.TextImageAnchorAttributeEnum GetAnchorType(string justify)
		{
			int anchortype = 0;
			// Without a draw area the anchor falls back to 0.
			if (dac != null)
				anchortype = (int)dac.AnchorManager.FindNameKey(justify);
			return (MC_Constants.TextImageAnchorAttributeEnum)anchortype;
		}

		public static bool[] GetAnchorButtons(int anchorInt)
		{
			// The button slots are left, centre, right, top, middle and baseline, the same order
			// SetAnchorButtons takes. For example, TIAA_MiddleRight sets slots 2 and 4, and an
			// anchor outside the nine cases leaves all six false.
			bool[] anchorb = new bool[6];
			MC_Constants.TextImageAnchorAttributeEnum anchor = (MC_Constants.TextImageAnchorAttributeEnum)anchorInt;
			switch (anchor)
			{
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_BaselineLeft:
					anchorb[0] = anchorb[5] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_BaselineCenter:
					anchorb[1] = anchorb[5] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_BaselineRight:
					anchorb[2] = anchorb[5] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_MiddleLeft:
					anchorb[0] = anchorb[4] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_MiddleCenter:
					anchorb[1] = anchorb[4] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_MiddleRight:
					anchorb[2] = anchorb[4] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_TopLeft:
					anchorb[0] = anchorb[3] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_TopCenter:
					anchorb[1] = anchorb[3] = true;
					break;
				case MC_Constants.TextImageAnchorAttributeEnum.TIAA_TopRight:
					anchorb[2] = anchorb[3] = true;
					break;
			}
			return anchorb;
		}
		public bool[] GetAnchorButtons()
		{
			return GetAnchorButtons((int)JustifyType);
		}

		public override ArrayList GetProperties()
		{
			// The list alternates names and values; for example, height 10 and rotation 90 give
			// "height", "10", "rotation", "90". Each of the eight flag entries is added with value
			// "1" only when its bit is set, and unset flags are omitted.
			ArrayList list = new ArrayList();

			list.Add("height");
			list.Add(Height.ToString());
			list.Add("rotation");
			list.Add(Rotation.ToString());
			list.Add("justify");
			list.Add(Justify);
			if (Opaque == true)
			{
				list.Add("opaque");
				list.Add("1");
			}
			if (Hollow == true)
			{
				list.Add("hollow");
				list.Add("1");
			}
			if (Framed == true)
			{
				list.Add("framed");
				list.Add("1");
			}
			if (Multiline == true)
			{
				list.Add("multiline");
				list.Add("1");
			}
			if (Sizable == true)
			{
				list.Add("sizable");
				list.Add("1");
			}
			if (DrawBehind == true)
			{
				list.Add("drawbehind");
				list.Add("1");
			}
			if (Transparent == true)
			{
				list.Add("transparent");
				list.Add("1");
			}
			if (IsLocked == true)
			{
				list.Add("locked");
				list.Add("1");
			}
			return list;
		}
	}
}
