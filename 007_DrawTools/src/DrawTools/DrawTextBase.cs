/*
 * Holds the shared state of text and image entities: the insert point, height, rotation,
 * justification, the text itself and a bit-flag TextType. Most flags are read through boolean
 * properties, and setting TextType also updates Front. The world-size rectangle gives eight
 * handles, rotated about its centre. Hit, selection and intersection tests use these handles in
 * screen coordinates. They return nothing for DrawText or DrawImage entities while the program
 * settings hide text or images. CopyTo copies the text while keeping an existing XML wrapper on
 * the target. GetProperties and the anchor-button helpers convert the state into name/value lists
 * and six-button UI states.
 */
using System;
using System.Collections;
using System.Drawing;
using File_MCD;
using JaltaRa;
using Base;

namespace DrawTools
{
	/// <summary>
	/// Base class for all text entity types. Keeps track of the text properties and bounding rectangles.
	/// </summary>
	[global::System.Runtime.InteropServices.ComVisible(false)]
	public class DrawTextBase : Entity
    {
        protected Base.Drawing.PointF FrameInsertRotatePointf;
        protected Base.Drawing.PointF FrameDrawInsertPointf;
        /// <summary>
        /// rectangleWorldSize is the text's extent in world units. It gives Width and the offsets
        /// of the eight handles from the insert point.
        /// </summary>
        protected Base.Drawing.SizeF rectangleSize;
        protected Base.Drawing.SizeF rectangleWorldSize;
        public int ConsoleTextKey = 0;
        public double InsertEast = 0;
        public double InsertNorth = 0;
        public MC_Constants.TextImageAnchorAttributeEnum JustifyType;
        public bool InvertColour = false;
        protected string _theText;
        protected System.UInt16 _Chain = 0;
        protected MC_Constants.TextImageAttributeEnum _TextType;
        private bool _heldInCache = false;
        public long LastViewID = 0;

		/// <summary>
		/// The default rotation of 90 is non-zero, so GetWorldHandle applies rotation unless it is
		/// set to 0.
		/// </summary>
		public float Height = 10;
        public float Rotation = 90;
        public bool HeightIsFixed = true;
        public bool AllowInvertion = true;
        protected string _Justify = "";
        public bool OutOfDate = true;

		//constructor
		public DrawTextBase() : base()
        {
		}
        //class operations

        public float Width
        {
            get { return rectangleWorldSize.Width; }
        }

        public int TextLength
        {
            get 
            {
                // Null and empty text both give a length of 0.
                if (!string.IsNullOrEmpty(this._theText))
                {
                    return this._theText.Length;
                }
                return 0;
            }
        }

        public MC_Constants.TextImageAnchorAttributeEnum GetAnchorType(string justify)
        {
            int ak = 0;
            if (dac != null)
            {
                // Without a draw area the anchor key is 0, which is cast straight to the enum.
                ak = (int)dac.AnchorManager.FindNameKey(justify);
            }
            return (MC_Constants.TextImageAnchorAttributeEnum)ak;
        }
 
        public string TheText
        {
            get
            {
                return _theText;
            }
            set 
            {
                _theText = value;
            }
        }
        
        //class operations

        public string Justify
        {
            get
            {
                return _Justify;
            }
            set 
            {
                _Justify = value;
                // Only an exact DrawText, not any subclass, recomputes JustifyType from the name.
                // Other types keep whatever JustifyType they were given.
                if (this.GetType() == typeof(DrawText))
                {
                    JustifyType = GetAnchorType(_Justify);
                }
            }
        }

        public System.UInt16 Chain
        {
            get
            {
                return _Chain;
            }
            set 
            {
                _Chain = value;
            }
        }

        public MC_Constants.TextImageAttributeEnum TextType
        {
            get
            {
                return _TextType;
            }
            set 
            {
                _TextType = value;
                // Front is recomputed from the new flags, so every change of TextType through this
                // setter keeps Front equal to the inverse of DrawBehind.
                Front = !DrawBehind;
            }
        }

        //class operations

        public bool HeldInCache
        {
            get
            {
                return _heldInCache;
            }
            set 
            {
                _heldInCache = value;
            }
        }

        public bool IsXML
        {
            // Text counts as XML when it has a console key or starts with the "__PX__" marker;
            // null text without a key does not.
            get { return ((ConsoleTextKey > 0) || (_theText != null && _theText.StartsWith("__PX__"))); }
        }

        public bool IsConsoleTextXML
        {
            get { return (ConsoleTextKey > 0); }
        }
        public bool Opaque
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Opaque) == MC_Constants.TextImageAttributeEnum.Opaque; }
        }
        public bool Hollow
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Hollow) == MC_Constants.TextImageAttributeEnum.Hollow; }
        }
        public bool Framed
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Framed) == MC_Constants.TextImageAttributeEnum.Framed; }
        }
        public bool Multiline
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Multiline) == MC_Constants.TextImageAttributeEnum.Multiline; }
        }
        public bool Sizable
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Sizable) == MC_Constants.TextImageAttributeEnum.Sizable; }
        }
        public bool DrawBehind
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.DrawBehind) == MC_Constants.TextImageAttributeEnum.DrawBehind; }
        }
        public bool Transparent
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Transparent) == MC_Constants.TextImageAttributeEnum.Transparent; }
        }
        public bool IsChild
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.LinkedChild) == MC_Constants.TextImageAttributeEnum.LinkedChild; }
        }
        public bool IsParent
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.LinkedParent) == MC_Constants.TextImageAttributeEnum.LinkedParent; }
        }

        public bool IsHidden
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Hidden) == MC_Constants.TextImageAttributeEnum.Hidden; }
        }

        public bool IsLocked
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Locked) == MC_Constants.TextImageAttributeEnum.Locked; }
        }

        public bool IsRotateable
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.Rotateable) == MC_Constants.TextImageAttributeEnum.Rotateable; }
        }
        public bool IsMultiTouch
        {
            get { return (_TextType & MC_Constants.TextImageAttributeEnum.MultiTouch) == MC_Constants.TextImageAttributeEnum.MultiTouch; }

            set
            {
                // This setter changes the bits directly, not through TextType, so Front is not
                // recomputed here.
                if (value)
                {
                    _TextType |= MC_Constants.TextImageAttributeEnum.MultiTouch;
                }
                else
                {
                    _TextType &= ~MC_Constants.TextImageAttributeEnum.MultiTouch;
                }
            }
        }

        public string GetXMLText()
        {
            // When the text cannot be read as a TextXML, the raw text is returned unchanged.
            TextXML xmlFile = TextXML.GetTextXML(TheText);
            if (xmlFile != null)
            {
                return xmlFile.Dta;
            }
            else
            {
                return TheText;
            }
        }

		public override void CopyTo(Entity entityin)
		{
            base.CopyTo(entityin);

			if( entityin is DrawTextBase )
			{
				DrawTextBase txt = (DrawTextBase)entityin;
                txt.InsertEast = InsertEast;
                txt.InsertNorth = InsertNorth;
                // When the target already holds XML text and the source text is plain and
                // non-null, only the target's "Contents" value is replaced and the marker is added
                // again. The rest of its XML survives the copy.
                if (!String.IsNullOrEmpty(txt._theText) && txt.IsXML && this._theText != null && !this.IsXML)
                {
                    txt._theText = "__PX__" + TextXML.GetUpdatedXML("Contents", this.TheText, txt._theText.Substring("__PX__".Length));
                }
                else
                {
                    txt.TheText = TheText;
                }
				// Justify is set before JustifyType because, for DrawText, the setter recomputes
				// JustifyType. Copying JustifyType afterwards keeps the source's value.
				txt.Justify = Justify;
				txt.Height = Height;
				txt.Rotation = Rotation;
                // Going through the TextType setter also refreshes the target's Front.
                txt.TextType = TextType;
                txt.Chain = Chain;
                txt.JustifyType = JustifyType;
                txt.rectangleWorldSize.Width = this.rectangleWorldSize.Width;
                txt.rectangleWorldSize.Height = this.rectangleWorldSize.Height;
			}	
		}

        public void SetBaseData(DrawAreaControl drawarea, double x, double y, double height, double rot)
        {
            SetBaseData(x, y);
            SetBaseHeightData(height, rot);
        }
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
        public void SetBaseHeightData(double height, double rot)
        {
            // Height and rotation are stored only when Utility.InRange accepts them; otherwise the
            // previous values stay.
            if (Utility.InRange(height))
                Height = (float)height;
            if (SurveyMaths.iszero(height))
                height = 1;
            if (Utility.InRange(rot))
                Rotation = (float)rot;
        }

		// Get the handle at the specified number - non-linetype
        public PointD GetWorldHandle(int handleNumber)
		{
            // Handles are numbered 1 to 8: the corner at (X, Y), the middle of that edge, the
            // corner at (X + W, Y), the middle of the right side, the opposite corner, and so on
            // around to the middle of the left side. Any other number gives handle 1's position.
            JaltaRa.PointF HdlPnt = new JaltaRa.PointF(InsertEast, InsertNorth);
            JaltaRa.PointF pointF = new JaltaRa.PointF(InsertEast + this.rectangleWorldSize.Width, InsertNorth + this.rectangleWorldSize.Height);
            Base.Drawing.RectangleF rectangleF = GeometryTools.GetNormalizedRectangleF(HdlPnt, pointF);
            float XPos = rectangleF.X;
            float Ypos = rectangleF.Y;
            float XDst = rectangleF.X + rectangleF.Width / 2;
            float YDst = rectangleF.Y + rectangleF.Height / 2;
            switch (handleNumber)
			{
				case 1:
                    XPos = rectangleF.X;
                    Ypos = rectangleF.Y;
					break;
				case 2:
                    XPos = XDst;
                    Ypos = rectangleF.Y;
					break;
				case 3:
                    XPos = rectangleF.X + rectangleF.Width;
                    Ypos = rectangleF.Y;
					break;
				case 4:
                    XPos = rectangleF.X + rectangleF.Width;
                    Ypos = YDst;
					break;
				case 5:
                    XPos = rectangleF.X + rectangleF.Width;
                    Ypos = rectangleF.Y + rectangleF.Height;
					break;
				case 6:
                    XPos = XDst;
                    Ypos = rectangleF.Y + rectangleF.Height;
					break;
				case 7:
                    XPos = rectangleF.X;
                    Ypos = rectangleF.Y + rectangleF.Height;
					break;
				case 8:
                    XPos = rectangleF.X;
                    Ypos = YDst;
					break;
			}
            PointD handlePoint = new PointD(XPos, Ypos);
            if (!SurveyMaths.isequal(Rotation,0))
            {
                // Assume rotation is about the centre of the rectangle
                double LFpart = 0;
                double rotFpart = 0;
                double LVpart = 0;
                double rotVpart = 0;
                
                // The handle's offset from the rectangle centre, with Y negated, is converted by
                // polar and coord with Rotation added. The result is then subtracted back from the
                // centre.
                SurveyMaths.polar(XDst - handlePoint.X, -1 * (YDst - handlePoint.Y), ref LVpart, ref rotVpart);
                SurveyMaths.coord(LVpart + Rotation, rotVpart, ref LFpart, ref rotFpart);
                handlePoint.X = XDst - LFpart;
                handlePoint.Y = YDst - rotFpart * -1;
            }
            return new PointD(handlePoint.X, handlePoint.Y);
		}

        public override Base.Drawing.Rectangle GetDrawnSnapHandleRectangle(int handleNumber)
		{
            JaltaRa.PointI pointP = GetScreenHandle(handleNumber);
            // These handle rectangles are reached through dac, so the entity needs a draw area.
            return dac.DcmMng.GetDrawnSnapHandleRectangle(pointP, false);
		}

        public override Base.Drawing.Rectangle GetDrawnHandleRectangle(int handleNumber)
        {
            JaltaRa.PointI pointP = GetScreenHandle(handleNumber);
            return dac.GetApp().PgmSet.GetHandleRectangle(pointP);
        }

        public override bool IntersectsWith(Base.Drawing.Rectangle rect, Base.Drawing.WorldPoint[] poly)
        {
            if (!PgmSet.DrawText && this.GetType() == typeof(DrawText))
            {
                return false;
            }
            if (!PgmSet.DrawImages && this.GetType() == typeof(DrawImage))
            {
                return false;
            }
            JaltaRa.PointI orgHandlePoint = new JaltaRa.PointI();
            JaltaRa.PointI prevHandlePoint = new JaltaRa.PointI();
            JaltaRa.PointI currHandlePoint = new JaltaRa.PointI();
            // r is rectangle handle
            for (int r = 1; r <= this.HandleCount; r++)
            {
                currHandlePoint = this.GetScreenHandle(r, (this.GetType() == typeof(DrawImage)));
                if (rect.Contains(currHandlePoint.X, currHandlePoint.Y))
                {
                    return true;
                }
                // i == 1
                if (r == 1)
                {
                    orgHandlePoint.Copy(currHandlePoint.X, currHandlePoint.Y);
                }
                // general i
                else
                {
                    if (SurveyMaths.lineSegmentIntersectsRectangleEdge(rect, prevHandlePoint, currHandlePoint))
                        return true;
                }
                prevHandlePoint.Copy(currHandlePoint.X, currHandlePoint.Y);
            }
            if (SurveyMaths.lineSegmentIntersectsRectangleEdge(rect, prevHandlePoint, orgHandlePoint))
                return true;
            return false;
        }

        public override bool WithinRectangle(Base.Drawing.Rectangle rectangle, Base.Drawing.WorldPoint[] poly)
        {
            if (!PgmSet.DrawText && this.GetType() == typeof(DrawText))
            {
                return false;
            }
            if (!PgmSet.DrawImages && this.GetType() == typeof(DrawImage))
            {
                return false;
            }
            // Check the enclosing rectangle's handles are within the rectangle
            for (int i = 1; i <= this.HandleCount; i++)
			{
                if (this.GetType() == typeof(DrawImage))
                {
                    JaltaRa.PointI handlePointi = GetScreenHandle(i, true);
                    if (!rectangle.Contains(handlePointi.X, handlePointi.Y))
                    {
                        return false;
                    }
                }
                else
                {
                    JaltaRa.PointI handlePoint = GetScreenHandle(i);
                    if (!rectangle.Contains(handlePoint.X, handlePoint.Y))
                    {
                        return false;
                    }
                }
			}
			return true;
		}

		public override int HitTest(DrawControlManager dcmMng)
		{
            if (this.GetType() == typeof(DrawText))
            {
                if (!dcmMng.PgmSet.DrawText)
                {
                    return -1;
                }
            }
            if (!dcmMng.PgmSet.DrawImages && this.GetType() == typeof(DrawImage))
            {
                return -1;
            }
            // On a selected entity a handle hit wins. Otherwise a point inside the object returns
            // 0, and anything else returns -1.
            if (this.Selected)
            {
                int handle = base.HitTest(dcmMng);
                if (handle != -1)
                    return handle;
            }
            if (this.PointInObject(dcmMng.Touch.ScreenPoint))
                return 0;
            return -1;
		}

        public override void SetInCache(bool inCacheNow)
        {
            this.HeldInCache = inCacheNow;
        }

        public void SetAnchorButtons(bool l, bool c, bool r, bool t, bool m, bool b)
        {
            Justify = CommonSettings.TextStyle.GetJustifyFromAnchorButtons(l, c, r, t, m, b);
        }

        public void Lock(bool lockNow)
        {
            // The change goes through TextType, so Front stays in step with DrawBehind.
            if (lockNow)
            {
                TextType = TextType | MC_Constants.TextImageAttributeEnum.Locked;
            }
            else
            {
                TextType = TextType & ~MC_Constants.TextImageAttributeEnum.Locked;
            }
        }

        public override ArrayList GetProperties()
        {
            // Builds a flat list of alternating names and values. Height, rotation and justify are
            // always present; each flag is added with value "1" only when set. For example, locked
            // opaque text gives height, 10, rotation, 90, justify, "", opaque, 1, locked, 1.
            ArrayList arr = new ArrayList();
            arr.Add("height");
            arr.Add(Height.ToString());
            arr.Add("rotation");
            arr.Add(Rotation.ToString());
            arr.Add("justify");
            arr.Add(_Justify);
            if (Opaque)
            {
                arr.Add("opaque");
                arr.Add("1");
            }
            if (Hollow)
            {
                arr.Add("hollow");
                arr.Add("1");
            }
            if (Framed)
            {
                arr.Add("framed");
                arr.Add("1");
            }
            if (Multiline)
            {
                arr.Add("multiline");
                arr.Add("1");
            }
            if (Sizable)
            {
                arr.Add("sizable");
                arr.Add("1");
            }
            if (DrawBehind)
            {
                arr.Add("drawbehind");
                arr.Add("1");
            }
            if (Transparent)
            {
                arr.Add("transparent");
                arr.Add("1");
            }
            if (IsLocked)
            {
                arr.Add("locked");
                arr.Add("1");
            }

            return arr;
        }

        public static bool[] GetAnchorButtons(int anchorInt)
        {
            // The six buttons are left, centre, right, top, middle, bottom, matching
            // SetAnchorButtons. Each anchor sets one horizontal and one vertical button; for
            // example, CentreRight sets indices 2 and 4. An unknown value leaves all six false.
            bool[] anchorbuttons = new bool[6];
            MC_Constants.TextImageAnchorAttributeEnum tia = (MC_Constants.TextImageAnchorAttributeEnum)anchorInt; 
            switch (tia)
            {
                case MC_Constants.TextImageAnchorAttributeEnum.BottomLeft:
                    anchorbuttons[0] = anchorbuttons[5] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.BottomCentre:
                    anchorbuttons[1] = anchorbuttons[5] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.BottomRight:
                    anchorbuttons[2] = anchorbuttons[5] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.CentreLeft:
                    anchorbuttons[0] = anchorbuttons[4] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.CentreCentre:
                    anchorbuttons[1] = anchorbuttons[4] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.CentreRight:
                    anchorbuttons[2] = anchorbuttons[4] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.TopLeft:
                    anchorbuttons[0] = anchorbuttons[3] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.TopCentre:
                    anchorbuttons[1] = anchorbuttons[3] = true;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.TopRight:
                    anchorbuttons[2] = anchorbuttons[3] = true;
                    break;
                default:
                    break;
            }
            return anchorbuttons;
        }

        public bool[] GetAnchorButtons()
        {
            return GetAnchorButtons((int)JustifyType);
        }
	}
}
