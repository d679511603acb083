/*
 * Holds one text entity of a drawing and renders it to a screen or bitmap, to a plot, or as a DXF
 * TEXT record. Screen geometry is cached: ReloadScreenCoordinates applies the font through
 * SetFont, measures the string and calls SetInsertPoint to place the frame and text anchors.
 * OutOfDate and LastViewID decide when DrawWorker and InCurrentViewPort must redo that work.
 * Justify is turned into string-format alignment by SetFormatAlignment and into DXF codes 72 and
 * 73 by SetDXFCodes, and SetAlignmentFromDXF maps the codes back. The frame rectangle and its
 * rotation pivot also drive hit testing and the eight grip handles.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrawTools
{
    /// <summary>
    /// Rotation is held in degrees, with 90 as the unrotated case: drawing, hit testing and handles
    /// skip rotation at 90, and every screen and DXF angle is derived from Rotation - 90.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DrawText : DrawTextBase
    {
        /// <summary>
        /// Style flags; SetFont ORs each set flag into _FontStyle, and GetProperties writes a flag
        /// out only when it is true.
        /// </summary>
        public bool Bold;
        public bool Italic;
        public bool Underline;
        public bool Strikethrough;

        /// <summary>
        /// Screen pivot that DrawWorker rotates the text path about; SetInsertPoint keeps it on the
        /// projected insert point whatever the justification.
        /// </summary>
        protected Base.Drawing.PointF TextInsertRotatePointf;
        /// <summary>
        /// Screen point where the string is drawn. It stays on the insert point vertically, while
        /// left and right anchors move it inward by the small width offset from SetInsertPoint.
        /// </summary>
        protected Base.Drawing.PointF TextDrawInsertPointf;
        /// <summary>
        /// Text height handed to the font and drawing calls, in pixels on screen or millimetres
        /// when plotting, as set by SetFont; text at or below 0.001 is not drawn.
        /// </summary>
        protected float drawHeight;
        private Base.Drawing.StringFormat _formatIgnored=Base.Platform.GetStringFormat();

        /// <summary>
        /// IsValid, measuring and drawing all require this font manager, and Final disposes it.
        /// </summary>
        private Base.Drawing.FontManager fontMng;

        /// <summary>
        /// When set, DXF export writes Rotation unchanged instead of the plot-adjusted angle.
        /// </summary>
        public bool LockRotation;
        #region properties
 
        /// <summary>
        /// A positive ConsoleTextKey, set by SetConsoleText, shows the raw text as it is; otherwise
        /// the text goes through the name manager whenever an area is attached.
        /// </summary>
        public string TheDisplayText
        {
            get
            {
                if (ConsoleTextKey > 0)
                {
                    return _theText;
                }
                else
                {
                    if (dac != null)
                    {
                        return dac.NameMng.GetNameString(_theText);
                    }
                    return _theText;
                }

            }
        }

        public Base.Drawing.FontAttributes TheBaseFont
        {
            get
            {
                return _basefont;
            }
        }

        /// <summary>
        /// Reading may load the font first through SetFontStyle; writing stores the style without
        /// applying it to the font manager.
        /// </summary>
        public Base.Drawing.FontStyle FontStyle
        {
            get
            {
                return SetFontStyle();
            }
            set
            {
                this._FontStyle = value;
            }
        }

        public Base.Drawing.StringFormat FormatStyle
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }

        public string FontFamilyName
        {
            get
            {
                return _FontFamilyName;
            }
            set
            {
                _FontFamilyName = value;
            }
        }
        /// <summary>
        /// Requested family name. SetFont turns it into the verified _FontFamilyName, and an empty
        /// value falls back to the manager's default family.
        /// </summary>
        public string FontName="";

        #endregion
#region variables
        /// <summary>
        /// Attributes last given to the font manager; SetFont reuses them or builds them new, and
        /// TheBaseFont exposes them.
        /// </summary>
        private Base.Drawing.FontAttributes _basefont;
        private Base.Drawing.FontStyle _FontStyle;
        private string _FontFamilyName="";
        /// <summary>
        /// Rebuilt by every Invalidate, recreated by Draw when null and disposed by Final.
        /// </summary>
        private Base.Drawing.StringFormat _format;
#endregion
        #region constructors
        /// <summary>
        /// Parameterless form used by Clone. It takes its font manager from the platform rather
        /// than from a drawing area, and starts unlocked with Top Left justification.
        /// </summary>
        public DrawText()
        {
            fontMng = Base.Platform.GetFontManager();
            this._theText = "";
            Initialize();
            Locked = false;
            Justify = "Top Left";
        }
        /// <summary>
        /// Settings must come before CopyTo so the font manager exists; the font style and cached
        /// geometry are then refreshed from the copied values.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, DrawText data)
        {
            Initialize();
            Settings(drawarea);
            data.CopyTo(this);
            SetFontStyle();
            Invalidate();
        }
        public DrawText(DrawAreaControl drawarea, double layerId, string layerName)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, layerId, 0.0, 0.0, 0.0);
            _theText = layerName;
        }
        /// <summary>
        /// Copies position, height, rotation, justification, text and style from the field note. No
        /// DrawControlManager is given to SetFont, so the font is only applied at the first reload.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, JaltaRa.FieldNote data)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, data.InsertPoint.X, data.InsertPoint.Y, data.Height, (double)data.Rotation);
            Justify = data.Justify;
            _theText = data.Text;
            SetFont(null, data.font, data.bold, data.italic, data.underline, data.strikethrough);
            if (!data.visible)
            {
                SetInvisible();
            }
        }
        /// <summary>
        /// Upright text of height 2.5 and Top Left anchor, using the layer and MCD managers passed
        /// in.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, LayerManager layMng, MCDManager mcdMng, string textToDraw)
        {
            Initialize();
            Settings(drawarea, layMng, mcdMng);
            SetBaseData(drawarea, 0.0, 0.0, 2.5, 90.0);
            Justify = "Top Left";

            _theText = textToDraw;

        }
        /// <summary>
        /// The just argument is either a keyword or a Justify value: "fixedHeight" fixes the height
        /// and keeps the default justification, "far" and "near" pick the bottom right and bottom
        /// left anchors, and anything else is stored as Justify directly.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, double x, double y, string textToDraw, float height, float rot, string just)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, x, y, height, rot);
            if (just == "fixedHeight")
            {
                HeightIsFixed = true;
            }
            else if (just == "far")
            {
                Justify = "Bottom Right";
            }
            else if (just == "near")
            {
                Justify = "Bottom Left";
            }
            else
            {
                Justify = just;
            }

            _theText = textToDraw;
        }
        /// <summary>
        /// Upright, fixed-height text centred on pt; font and cached geometry are set up at once so
        /// it can be drawn without waiting for a reload.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, JaltaRa.PointD pt, string textToDraw,float height)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, pt.X, pt.Y, height, 90.0);
            HeightIsFixed = true;
            Justify = "Centre Centre";
            _theText = textToDraw;
            SetFont(drawarea.DcmMng, "", false, false, false, false);
            Invalidate(drawarea);
            
        }

        /// <summary>
        /// Takes the font manager from the area's application, replacing any set earlier, before
        /// the base settings run.
        /// </summary>
        public override void Settings(DrawAreaControl drawarea)
        {
            this.fontMng=drawarea.GetApp().GetFontManager();
            base.Settings(drawarea);
        }

        /// <summary>
        /// An entity still held in cache is left intact and reports false. Otherwise the font
        /// manager and string format are disposed and the strings released before the base cleanup
        /// runs.
        /// </summary>
        public override bool Final()
        {
            if (this.HeldInCache)
            {
                return false;
            }
            if (this.fontMng != null)
            {
                fontMng.Dispose();
            }
            this.fontMng = null;
            if (_format != null)
            {
                _format.Dispose();
            }
            _format = null;
            _theText = null;
            _FontFamilyName = null;
            _Justify = null;
            FontName = null;
            return base.Final();
        }

        /// <summary>
        /// Without a font manager, drawing, reloading, SetFont and the view test all return early.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && fontMng != null;
        }
        public Base.Drawing.FontManager GetFontManager()
        {
            return fontMng;
        }
#endregion
        #region methods
        /// <summary>
        /// On a successful parse, keeps the key and replaces _theText with the data part. From then
        /// on TheDisplayText returns it without name lookup, and DrawWorker no longer reloads it on
        /// a view change.
        /// </summary>
        public void SetConsoleText()
        {
            
            File_MCD.TextXML textvar = File_MCD.TextXML.GetTextXML(this.TheText);
            if (textvar != null)
            {
                ConsoleTextKey = textvar.KeyAsInt;
                _theText = textvar.Dta;
            }
        }

        /// <summary>
        /// Scales integer coordinates component by component into world insert coordinates; e.g.
        /// (10, 4) with scale (0.5, 2) gives (5, 8).
        /// </summary>
        public override void SetLocation(JaltaRa.PointI point, JaltaRa.PointD scale)
        {
            this.SetBaseData(point.X * scale.X, point.Y * scale.Y);
        }
        /// <summary>
        /// Text starting with the __PX__ prefix is edited through its parsed XML form, with ID
        /// replaced by 0 when addOnly is set. If parsing fails or the prefix is absent, plain text
        /// gets a generic text entry and polyline control text yields null.
        /// </summary>
        public string GetAttributesForEdit(bool istable,bool addOnly)
        {
            if (this.TheText.StartsWith("__PX__"))
            {
                File_MCD.TextXML textvar = File_MCD.TextXML.GetTextXML(this.TheText);
                if (textvar != null)
                {
                    return textvar.GetAttributesForEdit(Visible,istable, addOnly ? 0 : ID);
                }
            }
            if (!File_MCD.MC_Constants.IsPolylineControlText(TheText))
            {
                return File_MCD.TextXML.GetAttributesForEdit("text", TheText, Visible, "", ID);
            }
            
            return null;
        }
        /// <summary>
        /// Appends flat name and value pairs to the base list: flags only when they differ from the
        /// default, the font always. A hidden bold text adds visible 0, bold 1, then font and its
        /// family.
        /// </summary>
        public override ArrayList GetProperties()
        {
            ArrayList rtn = base.GetProperties();
            if (!Visible)
            {
                rtn.Add("visible");
                rtn.Add("0");
            }
            if (Bold)
            {
                rtn.Add("bold");
                rtn.Add("1");
            }
            if (Italic)
            {
                rtn.Add("italic");
                rtn.Add("1");
            }
            if (Underline)
            {
                rtn.Add("underline");
                rtn.Add("1");
            }
            if (Strikethrough)
            {
                rtn.Add("strikethrough");
                rtn.Add("1");
            }
            rtn.Add("font");
            rtn.Add(this._FontFamilyName);
            
            return rtn;
        }

        /// <summary>
        /// Marks the geometry stale and rebuilds the string format each time, so alignment always
        /// follows the current Justify; Locked and Visible are reread from the type flags here.
        /// </summary>
        public override void Invalidate()
        {
            OutOfDate = true;
            this.Locked = IsLocked; this.Visible = !IsHidden;
            if(_format!=null){
                _format.Dispose();
            }
            _format = Base.Platform.GetStringFormat();
            if (string.IsNullOrEmpty(FontName) && fontMng!=null)
            {
                FontName = fontMng.GetDefaultFamily();
            }
            SetFormatAlignment();
            base.Invalidate();
        }

        /// <summary>
        /// With rebuild set, LastViewID -1 also stops the recorded view from matching the current
        /// one; the full Invalidate runs either way.
        /// </summary>
        public void Invalidate(bool rebuild)
        {
            if(rebuild){
                OutOfDate = true;
                LastViewID = -1;
            }
            this.Invalidate();

        }
        /// <summary>
        /// While plotting, every draw invalidates first, so measurement and font units switch to
        /// plot values; a format released by Final is recreated before drawing.
        /// </summary>
        public override void Draw(Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            if(dcm.PlotActive){
                this.Invalidate();
            }
            if (_format == null)
            {
                _format=Base.Platform.GetStringFormat();
            }
            DrawWorker(g, dcm, pen,BitmapNotScreen);

        }
        public override void Draw(DXFManager dxf, Base.Drawing.GraphicsObject graphics, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            if (_format == null)
            {
                _format = Base.Platform.GetStringFormat();
            }
            float DegRot = (float)JaltaRa.SurveyMaths.degrees(this.Rotation - 90 + dxf.PlotSettings.PlotTextRotation);
            // The text angle is reversed against 360 and the plot text rotation added. For
            // example, Rotation 120 with plot rotation 10 passes 360 - degrees(30) + 10 to
            // degrees.
            float RotTxt = (float)JaltaRa.SurveyMaths.degrees(this.Rotation - 90);
            RotTxt = (float)JaltaRa.SurveyMaths.degrees(360 - RotTxt + dxf.PlotSettings.PlotTextRotation);
            // When AllowInvertion is set, angles strictly between 90 and 270 are turned by 180; 90
            // and 270 themselves are kept.
            if (this.AllowInvertion && (RotTxt > 90 && RotTxt < 270))
            {
                RotTxt = (float)JaltaRa.SurveyMaths.degrees(RotTxt + 180);
            }
            // LockRotation overrides everything above with the stored Rotation.
            if (LockRotation)
            {
                RotTxt = Rotation;
            }
            JaltaRa.PointD[] pts = new JaltaRa.PointD[] { new JaltaRa.PointD(this.InsertEast, this.InsertNorth) };
            dcm.TransformPoints(pts);
            bool include = true;
            // Writing to file includes every text; otherwise only text whose transformed insert
            // point lies inside the DXF polygon is written.
            if (!dcm.CurrentPlot.DXF_Export_To_File)
            {
                include = false;
                for (int ii = 0; ii < pts.Length; ii++)
                {
                    if (dxf.ptinpoly(pts[ii].X, pts[ii].Y))
                    {
                        include = true;
                        break;
                    }
                }
            }
            if (include)
            {
                double x = 0.0;
                double y = 0.0;
                int code72 = 0;
                int code73 = 0;
                // In DXF TEXT, group 72 holds horizontal and group 73 vertical justification; the
                // insert is converted to DXF coordinates before the record is written.
                this.SetDXFCodes(ref code72, ref code73);
                dxf.DrawingToDXF_Text(ref x, ref  y, this.InsertEast, this.InsertNorth);
                dxf.DXFCommandTEXT(x, y, Height, RotTxt, dxf.CurrentLayerName, FontName, this.TheDisplayText, code72, code73);
            }
        }
        /// <summary>
        /// Order matters: geometry is reloaded before the frame and text points are read, and the
        /// frame path is reset before the same path collects the text.
        /// </summary>
        public void DrawWorker(Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            if (!IsValid())
            {
                return;
            }
            Boolean haveBlock = false;
            string useText = GetCleanDisplayText();
            if (string.IsNullOrEmpty(useText) || dcm == null || g == null || _format == null || fontMng==null)
            {
                return;
            }
            // Console text is not reloaded just because the view changed; stale or selected text
            // always is.
            if (OutOfDate || Selected || (LastViewID != dcm.LastViewID && ConsoleTextKey == 0))
            {
                this.ReloadScreenCoordinates(g, dcm, BitmapNotScreen);
            }
            float DegRot = 0.0f;
            // Rotation is skipped only when the text is upright and the view unrotated; e.g.
            // Rotation 120 with view rotation 10 gives degrees(20).
            if((!JaltaRa.SurveyMaths.issamebearing((double)this.Rotation,90.0))||(!JaltaRa.SurveyMaths.issamebearing(dcm.Rotation,0)))
            {
                DegRot = (float)JaltaRa.SurveyMaths.degrees(this.Rotation - 90.0 - dcm.Rotation);
            }

            using (Base.Drawing.GraphicsPathObject graphicpath = Base.Platform.GetGraphicsPath())
            {
                // The frame rectangle is built only when it is needed: as a fill for opaque text
                // or an outline for framed or selected text.
                if (this.Framed || Selected || Opaque || haveBlock)
                {
                    DrawingToolsEx.PathAddRectangle(graphicpath, new Base.Drawing.RectangleF(FrameDrawInsertPointf.X,
                        FrameDrawInsertPointf.Y, this.rectangleSize.Width, this.rectangleSize.Height));

                    if (!JaltaRa.SurveyMaths.iszero((double)DegRot))
                    {
                        DrawingToolsEx.PathRotate(graphicpath, FrameInsertRotatePointf, DegRot);
                    }
                    // Opaque text blanks its box first: white on plots, the brush colour on
                    // screen.
                    if (this.Opaque)
                    {
                        if (dcm.PlotActive)
                        {
                            DrawingToolsEx.DrawFillPath(g,graphicpath, Base.Drawing.Color.White);
                        }
                        else
                        {
                            DrawingToolsEx.DrawFillPath(g,graphicpath, dcm.PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.BrushColor));
                        }
                    }
                    if (this.Framed || Selected)
                    {
                        DrawingToolsEx.DrawPath(g, graphicpath, pen);
                    }
                    // Clears the frame so the path holds only the text added below.
                    DrawingToolsEx.PathReset(graphicpath);
                    if (haveBlock)
                    {
                        DrawTracker(g, dcm,BitmapNotScreen);
                    }
                }
                if ((drawHeight > 0.001) && !string.IsNullOrEmpty(useText))
                {


                    // When the path can hold text, the string is added here and rotated and filled
                    // as a path further down; otherwise it is drawn directly with DegRot passed
                    // through.
                    if (graphicpath.IsTextSupported())
                    {
                        DrawingToolsEx.PathAddString(graphicpath,useText, fontMng,-1, drawHeight,TextDrawInsertPointf, _format);
                    }
                    else
                    {
                        if (_format != null && fontMng != null)
                        {
                            // Bottom-anchored text is drawn at the stored point; top and centre
                            // lines go through GetAdjustedInsert first.
                            if (_format.LineAlignment == Base.Drawing.StringAlignment.Far)
                            {
                                DrawingToolsEx.DrawText(g, useText, fontMng, -1, 
                                    pen, this.drawHeight, TextDrawInsertPointf.X, TextDrawInsertPointf.Y, this.InvertColour,DegRot);
                            }
                            else
                            {
                                Base.Drawing.PointF p1 = this.GetAdjustedInsert(TextDrawInsertPointf, _format.LineAlignment, DegRot);
                               DrawingToolsEx.DrawText(g, useText,fontMng, -1,
                                    pen,
                                    this.drawHeight, p1.X, p1.Y, this.InvertColour, DegRot);
                            }

                        }

                    }
                }
                if (graphicpath.IsTextSupported())
                {
                    if (!JaltaRa.SurveyMaths.iszero((double)DegRot))
                    {
                        DrawingToolsEx.PathRotate(graphicpath, this.TextInsertRotatePointf, DegRot);
                    }
                    // Inverted text is painted white; hollow text only has its glyph outlines
                    // drawn, in either colour.
                    if (this.InvertColour)
                    {
                        if (this.Hollow)
                        {
                            DrawingToolsEx.DrawPath(g,graphicpath, Base.Drawing.Color.White);
                        }
                        else
                        {
                            DrawingToolsEx.DrawFillPath(g, graphicpath, Base.Drawing.Color.White);
                        }
                    }
                    else
                    {
                        if (this.Hollow)
                        {
                            DrawingToolsEx.DrawPath(g, graphicpath, pen);
                        }
                        else
                        {
                            DrawingToolsEx.DrawFillPath(g, graphicpath, pen);
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Draws a cross over the text draw point, then the base tracker. For example, HandleWidth
        /// 8 gives 4 * 1.25 = 5 pixels to each side.
        /// </summary>
        public override void DrawTracker(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {

            float halfHandleWidth = (float)(dcm.PgmSet.HandleWidth/2.0f) *1.25f;
            using (Base.Drawing.Pen visPen = Base.Platform.GetPen(dcm.PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.GripNormalColor)))
            {
                DrawingToolsEx.DrawLineWorker(g,visPen, TextDrawInsertPointf.X - halfHandleWidth, TextDrawInsertPointf.Y - halfHandleWidth, TextDrawInsertPointf.X + halfHandleWidth, TextDrawInsertPointf.Y + halfHandleWidth);
                DrawingToolsEx.DrawLineWorker(g, visPen, TextDrawInsertPointf.X - halfHandleWidth, TextDrawInsertPointf.Y + halfHandleWidth, TextDrawInsertPointf.X + halfHandleWidth, TextDrawInsertPointf.Y - halfHandleWidth);
            }

            base.DrawTracker(g, dcm, BitmapNotScreen);
        }
        /// <summary>
        /// Trims the display text and turns each %%d into a degree sign. Null or empty text gives
        /// an empty string, which makes DrawWorker draw nothing.
        /// </summary>
        public string GetCleanDisplayText(){
            string useText=TheDisplayText;
            if (!string.IsNullOrEmpty(useText))
            {
                if (useText.Contains ("%%d"))
                {
                    return useText.Trim().Replace("%%d", "°");
                }
                return useText.Trim();
            }
            return "";
        }
        /// <summary>
        /// SetFont runs first so both measurements use the current height and style. The fixed
        /// sample string gives the offsets passed to SetInsertPoint, and the real string gives the
        /// frame size.
        /// </summary>
        public void ReloadScreenCoordinates(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            if (!IsValid())
            {
                return;
            }
            this.SetFont(dcm);
            Base.Drawing.SizeF size;
            Base.Drawing.PointF ascpoint;

            size = DrawingToolsEx.MeasureString(g, "jTIi", fontMng, -1);

            ascpoint = size.ToPointF();
            size = DrawingToolsEx.MeasureString(g, GetCleanDisplayText(), fontMng, -1);
            Base.Drawing.PointF ptf = size.ToPointF();
            // On screen the frame grows by half a pixel in each direction; plots keep the exact
            // size.
            if (!dcm.PlotActive)
            {
                ptf.X += 0.5f;
                ptf.Y += 0.5f;
            }
                this.rectangleSize.Width = ptf.X;
            
            
            rectangleSize.Height = ptf.Y;
            // For example, a sample measuring 30 by 14 passes 14 and 2, since 30 / 12 = 2.5 is
            // truncated.
            this.SetInsertPoint(dcm, (int)ascpoint.Y, (int)((float)ascpoint.X / 12.0f),BitmapNotScreen);
            // Recording the view and clearing OutOfDate stops the next draw from measuring again.
            LastViewID = dcm.LastViewID;
            OutOfDate = false;
        }
        /// <summary>
        /// All four points start at the projected insert. The two pivots stay there. The frame
        /// point moves to the frame's top-left corner for the anchor, and the text point moves only
        /// sideways, by adjustWidth, for left and right anchors, since the string format aligns the
        /// text itself. Example: BottomRight with an 80 by 20 frame at (100, 50) and adjustWidth 2
        /// puts the frame at (20, 30) and the text at (98, 50).
        /// </summary>
        public void SetInsertPoint(DrawControlManager dcm, int adjustHeight, int adjustWidth, bool BitmapNotScreen)
        {
            var InsertloA = dcm.WorldToDeviceOrScreen(InsertEast, InsertNorth, BitmapNotScreen);
            double textdrawpointX = InsertloA.X;
            double textdrawpointY = InsertloA.Y;

            double textRotatepointX = InsertloA.X;
            double textRotatepointY = InsertloA.Y;

            double frameinsertpointX = InsertloA.X;
            double frameinsertpointY = InsertloA.Y;

            double frameRotatepointX = InsertloA.X;
            double frameRotatepointY = InsertloA.Y;

            // Any other JustifyType leaves every point on the insert.
            switch (this.JustifyType)
            {
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomLeft:
                    frameinsertpointY -= rectangleSize.Height;
                    textdrawpointX += adjustWidth;
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomCentre:
                    frameinsertpointX -= (float)(rectangleSize.Width / 2);
                    frameinsertpointY -= rectangleSize.Height;
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomRight:
                    frameinsertpointX -= rectangleSize.Width;
                    textdrawpointX -= adjustWidth;
                    frameinsertpointY -= rectangleSize.Height;
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreLeft:
                    frameinsertpointY -= (float)(rectangleSize.Height / 2);
                    textdrawpointX += adjustWidth;
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreCentre:
                    frameinsertpointX -= (float)(rectangleSize.Width / 2);
                    frameinsertpointY -= (float)(rectangleSize.Height / 2);
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreRight:
                    frameinsertpointX -= rectangleSize.Width;
                    textdrawpointX -= (float)adjustWidth;
                    frameinsertpointY -= (float)(rectangleSize.Height / 2);
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopLeft:
                    textdrawpointX += adjustWidth;
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopCentre:
                    frameinsertpointX -= (float)(rectangleSize.Width / 2);
                    break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopRight:
                    frameinsertpointX -= rectangleSize.Width;
                    textdrawpointX -= adjustWidth;
                    break;
            }
            
            TextDrawInsertPointf = new Base.Drawing.PointF((float)textdrawpointX, (float)textdrawpointY);
            TextInsertRotatePointf = new Base.Drawing.PointF((float)textRotatepointX, (float)textRotatepointY);
            FrameDrawInsertPointf = new Base.Drawing.PointF((float)frameinsertpointX, (float)frameinsertpointY);
            FrameInsertRotatePointf = new Base.Drawing.PointF((float)frameRotatepointX, (float)frameRotatepointY);
        }
        /// <summary>
        /// Used when the path cannot hold text. Passes the point to traverse on bearing rot + 180,
        /// with distance -6 times the frame height for Near lines and half that for Center. For
        /// example, a 20 pixel frame gives -120 and -60; Far returns the point unchanged.
        /// </summary>
        private Base.Drawing.PointF GetAdjustedInsert(Base.Drawing.PointF insertpoint, Base.Drawing.StringAlignment lineformat, float rot)
        {
            double dist = (float)rectangleSize.Height * -6f;
            if (lineformat == Base.Drawing.StringAlignment.Center)
            {
                double x = (double)insertpoint.X;
                double y = (double)insertpoint.Y;
                JaltaRa.SurveyMaths.traverse((double)(rot + 180f), dist / 2, ref x, ref y);
                return new Base.Drawing.PointF((float)x, (float)y);
            }
            else if (lineformat == Base.Drawing.StringAlignment.Near)
            {
                double x = (double)insertpoint.X;
                double y = (double)insertpoint.Y;
                JaltaRa.SurveyMaths.traverse((double)(rot + 180f), dist, ref x, ref y);
                return new Base.Drawing.PointF((float)x, (float)y);
            }
            else
            {
                return insertpoint;
            }
        }

        /// <summary>
        /// Expects TheText to hold stored text that GetTextXML parses, as the result is used
        /// directly; only the data part is replaced before the XML is written back.
        /// </summary>
        public void SetXMLText(string actualText)
        {
            File_MCD.TextXML textvar = File_MCD.TextXML.GetTextXML(TheText);
            textvar.Dta = actualText;
            TheText = textvar.GetStoredXMLData();
        }

        /// <summary>
        /// The vertical word of the anchor sets LineAlignment (Top Near, Centre Center, Bottom
        /// Far), and the horizontal word sets Alignment (Left Near, Centre Center, Right Far).
        /// Other values leave the freshly made format as it is.
        /// </summary>
        public void SetFormatAlignment()
        {
            switch (this.JustifyType)
            {
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomLeft: _format.Alignment = Base.Drawing.StringAlignment.Near; _format.LineAlignment = Base.Drawing.StringAlignment.Far; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomCentre: _format.Alignment = Base.Drawing.StringAlignment.Center; _format.LineAlignment = Base.Drawing.StringAlignment.Far; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomRight: _format.Alignment = Base.Drawing.StringAlignment.Far; _format.LineAlignment = Base.Drawing.StringAlignment.Far; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreLeft: _format.Alignment = Base.Drawing.StringAlignment.Near; _format.LineAlignment = Base.Drawing.StringAlignment.Center; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreCentre: _format.Alignment = Base.Drawing.StringAlignment.Center; _format.LineAlignment = Base.Drawing.StringAlignment.Center; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreRight: _format.Alignment = Base.Drawing.StringAlignment.Far; _format.LineAlignment = Base.Drawing.StringAlignment.Center; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopLeft: _format.Alignment = Base.Drawing.StringAlignment.Near; _format.LineAlignment = Base.Drawing.StringAlignment.Near; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopCentre: _format.Alignment = Base.Drawing.StringAlignment.Center; _format.LineAlignment = Base.Drawing.StringAlignment.Near; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopRight: _format.Alignment = Base.Drawing.StringAlignment.Far; _format.LineAlignment = Base.Drawing.StringAlignment.Near; break;
            }
        }

        /// <summary>
        /// Group 72 gets 0, 1 or 2 for left, centre or right, and group 73 gets 1, 2 or 3 for
        /// bottom, middle or top. Unmatched anchors leave the caller's values, which the DXF draw
        /// sets to 0 beforehand.
        /// </summary>
        public void SetDXFCodes(ref int code72, ref int code73)
        {
            switch (this.JustifyType)
            {
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomLeft: code72 = 0; code73 = 1; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomCentre: code72 = 1; code73 = 1; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.BottomRight: code72 = 2; code73 = 1; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreLeft: code72 = 0; code73 = 2; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreCentre: code72 = 1; code73 = 2; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.CentreRight: code72 = 2; code73 = 2; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopLeft: code72 = 0; code73 = 3; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopCentre: code72 = 1; code73 = 3; break;
                case File_MCD.MC_Constants.TextImageAnchorAttributeEnum.TopRight: code72 = 2; code73 = 3; break;
            }
        }
        /// <summary>
        /// In the reverse mapping, 72 values 3 to 5 all become Centre, 73 value 0 becomes Centre
        /// and unknown 73 values become Top, and an unknown 72 falls back to Left. For example, 72
        /// = 4 with 73 = 0 gives "Centre Centre", and 72 = 9 with 73 = 1 gives "Bottom Left".
        /// </summary>
        public void SetAlignmentFromDXF(int code72ha, int code73va)
        {
            string heightalignment = "None";
            string verticalalignment = "None";
            switch (code72ha)
            {
                case (0): { heightalignment = "Left"; break; }
                case (1): { heightalignment = "Centre"; break; }
                case (2): { heightalignment = "Right"; break; }
                case (3): 
                case (4): 
                case (5): { heightalignment = "Centre"; break; }
            }
            switch (code73va)
            {
                case (0): { verticalalignment = "Centre"; break; }
                case (1): { verticalalignment = "Bottom"; break; }
                case (2): { verticalalignment = "Centre"; break; }
                case (3): 
                default: { verticalalignment = "Top"; break; }
            }

            if (heightalignment == "None")
            {
                heightalignment = "Left";
            }
            if (verticalalignment == "None")
            {
                verticalalignment = "Centre";
            }

            Justify = verticalalignment + " " + heightalignment;
        }

        /// <summary>
        /// Visible and the Hidden type flag are changed together because Invalidate rebuilds
        /// Visible from IsHidden.
        /// </summary>
        public void SetInvisible()
        {
            this.Visible =false;
            TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.Hidden;
        }
        public void SetVisible()
        {
            this.Visible = true;
            TextType = TextType & (~File_MCD.MC_Constants.TextImageAttributeEnum.Hidden);
        }

        /// <summary>
        /// The XOR only runs when DrawBehind is already set, so it always clears the flag. Returns
        /// true only when the flag actually changed.
        /// </summary>
        public override bool UpdateInPlace(DrawAreaControl drawArea, string func)
        {
            bool something_happened = false;
            switch (func)
            {
                case "Move.To.Front":
                    if (this.DrawBehind)
                    {
                        TextType = TextType ^ File_MCD.MC_Constants.TextImageAttributeEnum.DrawBehind;
                        something_happened = true;
                    }
                    break;
                case "Move.To.Back":
                    if (!this.DrawBehind)
                    {
                        TextType = TextType | File_MCD.MC_Constants.TextImageAttributeEnum.DrawBehind;
                        something_happened = true;
                    }
                    break;
            }
            return something_happened;
        }

        /// <summary>
        /// Entities already aligned are left alone; geometry is invalidated only when both
        /// coordinates of the current point are non-zero.
        /// </summary>
        public override void Align(DGSAlignment alignmentType)
        {
            if (IsAligned)
            {
                return;
            }
            base.Align(alignmentType);
            if (!JaltaRa.SurveyMaths.iszero(alignmentType.CurrentPoint.X) && !JaltaRa.SurveyMaths.iszero(alignmentType.CurrentPoint.Y))
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Moves the insert point through the matrix and adds the matrix rotation to Rotation; the
        /// cached screen geometry is not marked stale here.
        /// </summary>
        public override void Transform(Base.MatrixManager matrix)
        {
            matrix.TransformPointsAndShift(ref InsertEast, ref InsertNorth);
            Rotation = (float)JaltaRa.SurveyMaths.degrees((double)(Rotation + matrix.rotation));
        }
        /// <summary>
        /// Applies the font lazily when the manager holds no font object and an area is attached,
        /// then returns the cached style.
        /// </summary>
        public Base.Drawing.FontStyle SetFontStyle()
        {
            if (fontMng.Get() == null && dac != null)
            {
                SetFont(dac.DcmMng);
            }
            return this._FontStyle;

        }
        
        /// <summary>
        /// A blank font name takes the manager's default family, and other names are trimmed.
        /// Without a DrawControlManager the flags are only stored and are applied at the next
        /// SetFont(dcm).
        /// </summary>
        public void SetFont(DrawControlManager dcm, string font, bool bold, bool ital, bool under, bool strike)
        {

            if (string.IsNullOrEmpty(font))
            {
                FontName = fontMng.GetDefaultFamily();
            }
            else
            {
                
                FontName = font.Trim();
            }
            Bold = bold;
            Italic = ital;
            Underline = under;
            Strikethrough = strike;
            if (dcm != null)
            {       
                SetFont(dcm);
            }
        }
        /// <summary>
        /// Rebuilds the style from Regular on each call so cleared flags do not linger, then
        /// derives height, units and alignment and replaces the manager's font.
        /// </summary>
        public void SetFont(DrawControlManager dcm)
        {
            if (!IsValid())
            {
                return;
            }
            try
            {
                this._FontStyle = Base.Drawing.FontStyle.Regular;
                if (string.IsNullOrEmpty(FontName))
                {
                    _FontFamilyName = FontName = fontMng.GetDefaultFamily();
                }
                else
                {
                    // Named fonts are checked through the job log manager, which is given the raw
                    // text as well.
                    _FontFamilyName = dac.JobLogMng.VerifyFontFamily(FontName, _theText);
                }

                _FontStyle = this.fontMng.GetFontStyle(_FontStyle);
                
                if (Bold)
                {
                    _FontStyle |= Base.Drawing.FontStyle.Bold;
                }
                if (Italic)
                {
                    _FontStyle |= Base.Drawing.FontStyle.Italic;
                }
                if (Underline)
                {
                    _FontStyle |= Base.Drawing.FontStyle.Underline;
                }
                if (Strikethrough)
                {
                    _FontStyle |= Base.Drawing.FontStyle.Strikeout;
                }
                // A zero height falls back to 0.25 for plots or 12 for screen, matching the
                // millimetre and pixel units set below.
                drawHeight = dcm.GetPixelsForPaperHeight(this.Height, HeightIsFixed);
                if (JaltaRa.SurveyMaths.iszero((double)drawHeight))
                {
                    drawHeight = dcm.PlotActive ? 0.25f : 12f;
                }
                this.fontMng.RemoveFontObject(-1);
                // Attributes are reused when the manager returns them and built from family,
                // height and style otherwise; size, unit and alignment are overwritten in both
                // cases.
                this._basefont = fontMng.GetAttributes();
                if (this._basefont == null)
                {
                    this._basefont = new Base.Drawing.FontAttributes(this.FontFamilyName, drawHeight, this._FontStyle);
                }
                _basefont.Size = drawHeight;
                _basefont.GraphicsUnit = dcm.PlotActive? Base.GraphicsUnit.Millimeter:Base.GraphicsUnit.Pixel;
                if (_format != null)
                {
                    _basefont.TextAlign = _format.GetTextAlign();
                }
                fontMng.RemoveFonts();
                fontMng.Set(_basefont);
                return;
            }
            catch
            {
            }
            return;
        }

        /// <summary>
        /// Returns true as soon as any of the eight handles lies in the bitmap rectangle.
        /// </summary>
        public override bool InCurrentViewPort(Base.Drawing.WorldPoint[] polygonSides, bool BitmapNotScreen)
        {
            if (!IsValid())
            {
                return false;
            }
            // Recomputes screen geometry when stale, selected or drawn for another view, as
            // DrawWorker does, before the handle test.
            if (this.OutOfDate || Selected || (LastViewID != dac.DcmMng.LastViewID && ConsoleTextKey == 0))
            {
                using (Base.Drawing.GraphicsObject graphics2 = dac.CreateGraphicsObject())
                {
                    this.ReloadScreenCoordinates(graphics2, dac.DcmMng,BitmapNotScreen);
                }
            }
            for (int i = 1; i <= this.HandleCount; i++)
            {
                JaltaRa.PointI pointi = this.GetScreenHandle(i);
                if (dac.DcmMng.BitmapRectangle.Contains(pointi.X, pointi.Y))
                {
                    return true;
                }
            }
            // Off-view text is marked stale so it is measured again when it next comes into view.
            OutOfDate = true;
            return false;
        }



        /// <summary>
        /// Upright text is a plain rectangle test. Otherwise the point is turned about the frame
        /// pivot by 90 - Rotation, undoing the text's turn, and tested against the unrotated frame.
        /// Screen Y is negated so polar and coord see north as up.
        /// </summary>
        protected override bool PointInObject(JaltaRa.PointI point)
        {
            
            Base.Drawing.RectangleF frameRectangle = new Base.Drawing.RectangleF(this.FrameDrawInsertPointf.X, this.FrameDrawInsertPointf.Y, this.rectangleSize.Width, rectangleSize.Height);
            if (JaltaRa.SurveyMaths.isequal((double)this.Rotation, 90.0))
            {
                return frameRectangle.Contains((float)point.X, (float)point.Y);
            }
            double coordE = 0.0;
            double coordN = 0.0;
            double pointBearing = 0.0;
            double pointDistance = 0.0;
            JaltaRa.SurveyMaths.polar((this.FrameInsertRotatePointf.X - ((double)point.X)), ((double)-1) * (this.FrameInsertRotatePointf.Y - ((double)point.Y)), ref pointBearing, ref pointDistance);
            JaltaRa.SurveyMaths.coord(pointBearing + JaltaRa.SurveyMaths.degrees(90f - this.Rotation), pointDistance, ref coordE, ref coordN);
            return frameRectangle.Contains((float)(this.FrameInsertRotatePointf.X - (float)coordE), (float)(this.FrameInsertRotatePointf.Y - (coordN * -1.0)));
        }
        /// <summary>
        /// Eight grips: the corners and edge midpoints of the frame.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 8;
            }
        }
        
        /// <summary>
        /// Converts the rotated screen handle back to world coordinates through the area's control
        /// manager.
        /// </summary>
        public override JaltaRa.PointD GetHandleD(int handleNumber)
        {
            JaltaRa.PointI screenHandle = this.GetScreenHandle(handleNumber);
            return dac.DcmMng.ScreenToWorldD(screenHandle);
        }

        /// <summary>
        /// Handles run clockwise on screen from the frame's top-left corner: 1 top-left, 2 top
        /// middle, 3 top-right, 4 right middle, 5 bottom-right, 6 bottom middle, 7 bottom-left, 8
        /// left middle. Numbers outside 1 to 8 give the top-left corner. For rotated text the point
        /// is turned about the frame pivot by Rotation - 90, the reverse of the hit test.
        /// </summary>
        public override JaltaRa.PointI GetScreenHandle(int handleNumber)
        {
            float x = 0.0f;
            float y = 0.0f;
            x = this.FrameDrawInsertPointf.X;
            y = this.FrameDrawInsertPointf.Y;
            float middleX = x + (rectangleSize.Width / 2.0f);
            float middleY = y + (rectangleSize.Height/ 2.0f);
            switch ((handleNumber - 1))
            {
                case 0:
                    x = this.FrameDrawInsertPointf.X;
                    y = this.FrameDrawInsertPointf.Y;
                    break;

                case 1:
                    x = middleX;
                    y = this.FrameDrawInsertPointf.Y;
                    break;

                case 2:
                    x = this.FrameDrawInsertPointf.X + rectangleSize.Width;
                    y = this.FrameDrawInsertPointf.Y;
                    break;

                case 3:
                    x = this.FrameDrawInsertPointf.X + rectangleSize.Width;
                    y = middleY;
                    break;

                case 4:
                    x = this.FrameDrawInsertPointf.X + rectangleSize.Width;
                    y = this.FrameDrawInsertPointf.Y + rectangleSize.Height;
                    break;

                case 5:
                    x = middleX;
                    y = this.FrameDrawInsertPointf.Y + rectangleSize.Height;
                    break;

                case 6:
                    x = this.FrameDrawInsertPointf.X;
                    y = this.FrameDrawInsertPointf.Y + rectangleSize.Height;
                    break;

                case 7:
                    x = this.FrameDrawInsertPointf.X;
                    y = middleY;
                    break;
            }
            JaltaRa.PointD handlePoint = new JaltaRa.PointD((double)x, (double)y);
            if (!JaltaRa.SurveyMaths.isequal((double)this.Rotation, 90.0))
            {
                double coordE = 0.0;
                double coordN = 0.0;
                double handleBearing = 0.0;
                double handleDistance = 0.0;
                JaltaRa.SurveyMaths.polar((this.FrameInsertRotatePointf.X - handlePoint.X), -1.0 * (this.FrameInsertRotatePointf.Y - (handlePoint.Y)), ref handleBearing, ref handleDistance);
                JaltaRa.SurveyMaths.coord(handleBearing + JaltaRa.SurveyMaths.degrees((this.Rotation - 90)), handleDistance, ref coordE, ref coordN);
                handlePoint.X = this.FrameInsertRotatePointf.X - coordE;
                handlePoint.Y = this.FrameInsertRotatePointf.Y - (coordN * -1.0);
            }
            return new JaltaRa.PointI((int)handlePoint.X, (int)handlePoint.Y);
        }

        /// <summary>
        /// Opposite handles share a cursor: 1 and 5 are diagonal NWSE, 3 and 7 NESW, 2 and 6
        /// vertical, 4 and 8 horizontal; any other number gets the default cursor.
        /// </summary>
        public override Base.Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Base.Platform.GetCursor(Base.CursorType.SizeNWSE);
                case 2:
                    return Base.Platform.GetCursor(Base.CursorType.SizeNS);
                case 3:
                    return Base.Platform.GetCursor(Base.CursorType.SizeNESW);
                case 4:
                    return Base.Platform.GetCursor(Base.CursorType.SizeWE);
                case 5:
                    return Base.Platform.GetCursor(Base.CursorType.SizeNWSE);
                case 6:
                    return Base.Platform.GetCursor(Base.CursorType.SizeNS);
                case 7:
                    return Base.Platform.GetCursor(Base.CursorType.SizeNESW);
                case 8:
                    return Base.Platform.GetCursor(Base.CursorType.SizeWE);
            }
            return Base.Platform.GetCursor(Base.CursorType.Default);
        }

        public override void MoveHandleTo(JaltaRa.PointD point, int handleNumber)
        {
        }

        /// <summary>
        /// Moves in world units and marks the geometry stale so the next draw re-projects it.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            this.InsertEast += deltaX;
            this.InsertNorth += deltaY;
            OutOfDate = true;
        }

        /// <summary>
        /// The raw text is set before CopyTo. The clone takes its font manager from the
        /// parameterless constructor, not from a drawing area.
        /// </summary>
        public override Entity Clone()
        {
            DrawText res = new DrawText();
            res._theText = this._theText;
            this.CopyTo(res);
            return res;
        }
        /// <summary>
        /// Writes the entity into a file record: TextType is narrowed to ushort, and the raw stored
        /// text is written, not the display text.
        /// </summary>
        public void CopyTo(File_MCD.MCtext entin)
        {
            JaltaRa.PointW ptw = new JaltaRa.PointW(this.InsertEast, this.InsertNorth);
            entin.e = ptw.e;
            entin.n = ptw.n;
            entin.bold = this.Bold;
            entin.italic = this.Italic;
            entin.underline = this.Underline;
            entin.strikethrough = this.Strikethrough;
            entin.justify = this.Justify;
            entin.ht = this.Height;
            entin.rot = this.Rotation;
            entin.texttype = (ushort)this.TextType;
            entin.font = FontName;
            entin.chain = Chain;
            entin.str = this._theText;
        }

        /// <summary>
        /// Font fields are copied only when the target's type is exactly DrawText; a target of a
        /// derived type gets just the base fields.
        /// </summary>
        public override void CopyTo(Entity entityin)
        {
            base.CopyTo(entityin);
            if (entityin.GetType() == typeof(DrawText))
            {
                DrawText to = (DrawText)entityin;
                to.FontName = this.FontName;
                to.Bold = this.Bold;
                to.Italic = this.Italic;
                to.Underline = this.Underline;
                to.Strikethrough = this.Strikethrough;
            }
        }
        /// <summary>
        /// Shows at most the first 10 characters; e.g. a 25 character text appends only its first
        /// 10.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(TheText))
            {
                return base.ToString() + " (empty) ";
            }
            return base.ToString() + " " + ((TheText.Length > 10) ? TheText.Substring(0, 10) : TheText);
        }
        public override void Dump()
        {
            base.Dump();
            System.Diagnostics.Trace.WriteLine(" --- --- --- --- --- --- --- --- --- --- --- --- " + TheText + " --- ");
        }
        #endregion
    }
}
