/*
 * Represents one text entity in a drawing: a string with a world insertion point
 * (InsertEast/InsertNorth), a height, a rotation and a justification, drawn to screen, bitmap or
 * plot, or written out as a DXF TEXT command. Invalidate marks the object out of date and rebuilds
 * the string format from the justification. On the next draw, ReloadScreenCoordinates runs
 * SetFont, measures the text and calls SetInsertPoint to cache screen anchor points and the box
 * size. DrawWorker, hit testing, the handles and the tracker all read those cached screen points,
 * so a reload has to happen before any of them is used. World changes such as Move set OutOfDate
 * so that the next draw or viewport check recomputes the points.
 */
using System;
using Base;
using Base.Drawing;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    public class DrawText : DrawTextBase
    {
        /// <summary>
        /// Used by Clone. With no draw area available, the font manager comes from Platform, and
        /// the caller then copies state onto the new object.
        /// </summary>
        public DrawText()
        {
            fontMng = Platform.GetFontManager();
            _theText = "";
            Initialize();
            Locked = false;
            Justify = "Top Left";
        }

        /// <summary>
        /// Initialize and Settings run first so that fontMng exists. The source's data is then
        /// copied onto this object. SetFontStyle builds a font only if the manager holds none, and
        /// Invalidate rebuilds the string format.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, DrawText data)
        {
            Initialize();
            Settings(drawarea);
            data.CopyTo(this);
            SetFontStyle();
            Invalidate();
        }

        /// <summary>
        /// layerId is the first value passed to SetBaseData, with zeros after it, and the layer
        /// name becomes the text.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, double layerId, String layerName)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, layerId, 0.0, 0.0, 0.0);
            _theText = layerName;
        }

        /// <summary>
        /// SetFont gets a null DrawControlManager here, so it only records the font name and style
        /// flags. The font object is built later by SetFont(dcm). A hidden note sets both Visible
        /// and the HIDDEN flag.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, FieldNote data)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, data.InsertPoint.X, data.InsertPoint.Y, data.Height, data.Rotation);
            Justify = data.Justify;
            _theText = data.Text;
            SetFont(null, data.font, data.bold, data.italic, data.underline, data.strikethrough);
            if (!data.visible)
                SetInvisible();
        }

        /// <summary>
        /// Rotation 90 is the unrotated orientation: DrawWorker applies no rotation when Rotation
        /// is 90 and the view rotation is 0.
        /// </summary>
        public DrawText(DrawAreaControl drawarea, LayerManager layMng, MCDManager mcdMng, String textToDraw)
        {
            Initialize();
            Settings(drawarea, layMng, mcdMng);
            SetBaseData(drawarea, 0.0, 0.0, 2.5, 90.0);
            Justify = "Top Left";
            _theText = textToDraw;
        }

        public DrawText(DrawAreaControl drawarea, double x, double y, String textToDraw, float height, float rot, string just)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, x, y, height, rot);

            // "fixedHeight" only sets HeightIsFixed and leaves Justify at whatever Initialize
            // produced. "far" and "near" map to bottom right and bottom left. Any other string is
            // stored as a justification name as given.
            if (just == "fixedHeight")
            {   HeightIsFixed = true;   }
            else if (just == "far")
            {   Justify = "Bottom Right"; }
            else if (just == "near")
            {   Justify = "Bottom Left"; }
            else
            {   Justify = just;  }

            _theText = textToDraw;
        }

        public DrawText(DrawAreaControl drawarea, PointD pt, String textToDraw, float height)
        {
            Initialize();
            Settings(drawarea);
            SetBaseData(drawarea, pt.X, pt.Y, height, 90.0);
            HeightIsFixed = true;
            Justify = "Centre Centre";
            _theText = textToDraw;

            // An empty font name makes SetFont pick the manager's default family. Because a
            // DrawControlManager is passed, the font is built immediately rather than at first
            // draw.
            SetFont(drawarea.DcmMng, "", false, false, false, false);
            Invalidate(drawarea);
        }

        /// <summary>
        /// fontMng has to be set here because IsValid needs it. Without it, every draw, font and
        /// viewport method returns early.
        /// </summary>
        public override void Settings(DrawAreaControl drawarea)
        {
            fontMng = drawarea.GetApp().GetFontManager();
            base.Settings(drawarea);
        }

        /// <summary>
        /// Returns false and releases nothing while the object is held in the cache. Otherwise it
        /// disposes the font manager and the string format, clears the string fields, and returns
        /// whatever base.Final gives.
        /// </summary>
        public override bool Final()
        {
            if (HeldInCache)
                return false;

            if (fontMng != null)
                fontMng.Dispose();
            fontMng = null;

            if (_format != null)
                _format.Dispose();
            _format = null;
            _theText = null;
            _FontFamilyName = null;
            _Justify = null;
            FontName = null;
            return base.Final();
        }

        /// <summary>
        /// A null font manager, which is the state after Final, makes the object invalid for
        /// drawing and font setup.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid()
                && fontMng != null;
        }
        public FontManager GetFontManager()
        {
            return fontMng;
        }

        //formatted as __PX__K1T7FD2__Northing: __NORTH__PDL=???80???
        public void SetConsoleText()
        {
            // When TheText parses as TextXML, the key is stored and the text is replaced by its
            // data part. A nonzero ConsoleTextKey makes TheDisplayText return that text without
            // name lookup. It also stops a view change alone from triggering
            // ReloadScreenCoordinates.
            var txt = TextXML.GetTextXML(TheText);
            if (txt != null)
            {
                ConsoleTextKey = txt.KeyAsInt;
                _theText = txt.Dta;
            }
        }

        public override void SetLocation(JaltaRa.PointI point, JaltaRa.PointD scale)
        {
            // Scales each component separately. For example, point (10,20) with scale (0.5,2)
            // gives base data (5,40).
            SetBaseData(point.X * scale.X, point.Y * scale.Y);
        }

        public String GetAttributesForEdit(bool istable, bool addOnly)
        {
            // Text carrying the prefix is parsed as TextXML. If parsing fails, it falls through to
            // the plain-text path below. When addOnly is set, ID 0 is passed in place of the real
            // ID.
            if (TheText.StartsWith("__PX__"))
            {
                var txt = TextXML.GetTextXML(TheText);
                if (txt != null)
                    return txt.GetAttributesForEdit(Visible, istable, addOnly ? 0L : ID);
            }

            // Polyline control text offers no editable attributes.
            if (MC_Constants.IsPolylineControlText(TheText))
                return null;
            return TextXML.GetAttributesForEdit("text", TheText, Visible, "", ID);
        }

        public override System.Collections.ArrayList GetProperties()
        {
            // Appends name/value pairs to the base list. Flags appear only when they differ from
            // the default: visible only when hidden, and each style flag only when set. The font
            // is always appended, so a hidden bold text ends with
            // "visible","0","bold","1","font",name.
            System.Collections.ArrayList arrs = base.GetProperties();

            if (!Visible)
            {
                arrs.Add("visible");
                arrs.Add("0");
            }
            if (Bold)
            {
                arrs.Add("bold");
                arrs.Add("1");
            }
            if (Italic)
            {
                arrs.Add("italic");
                arrs.Add("1");
            }
            if (Underline)
            {
                arrs.Add("underline");
                arrs.Add("1");
            }
            if (Strikethrough)
            {
                arrs.Add("strikethrough");
                arrs.Add("1");
            }
            arrs.Add("font");
            arrs.Add(_FontFamilyName);
            return arrs;
        }

		/// <summary>
		/// Locked and Visible are re-read from the flags. The previous string format is disposed
		/// and a fresh one gets alignment from the current justification. An empty FontName is
		/// filled from the manager's default family. OutOfDate forces a re-measure on the next
		/// draw.
		/// </summary>
		public override void Invalidate()
        {
            OutOfDate = true;
            Locked = IsLocked;
            Visible = !IsHidden;
            if (_format != null)
                _format.Dispose();
            _format = Base.Platform.GetStringFormat();
            if (string.IsNullOrEmpty(FontName) && fontMng != null)
                FontName = fontMng.GetDefaultFamily();
            SetFormatAlignment();
            base.Invalidate();
        }

        public void Invalidate(bool rebuild)
        {
            // Resetting LastViewID to -1 makes the stored view differ from any real view ID.
            if (rebuild)
            {
                OutOfDate = true;
                LastViewID = -1;
            }
            Invalidate();
        }

        public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            // While plotting, every draw invalidates, so SetFont rebuilds the font in point units
            // for the plot rather than reusing pixel sizing from the screen.
            if (dcm.PlotActive) Invalidate();
            if (_format == null)
                _format = Base.Platform.GetStringFormat();
            DrawWorker(g, dcm, pen, BitmapNotScreen);
        }

        public override void Draw(DXFManager dxf, GraphicsObject graphics, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            if (_format == null)
                _format = Base.Platform.GetStringFormat();

            /* dxf text starts at bottom left and has rotation, which matches BOXX etc 
             */
            float textNormalisedRotation = (float)SurveyMaths.degrees(Rotation - 90f);
            textNormalisedRotation = (float)SurveyMaths.degrees(360 - textNormalisedRotation + dxf.PlotSettings.PlotTextRotation);
            // With inversion allowed, an angle strictly between 90 and 270 is turned by 180 so the
            // text does not read upside down.
            if (AllowInvertion && textNormalisedRotation > 90 && textNormalisedRotation < 270) //note that 360 == 0
                textNormalisedRotation = (float)SurveyMaths.degrees(textNormalisedRotation + 180); //Denormalise and draw as BOXX (bottom left insertion point)
            // LockRotation discards both the conversion and the plot rotation and writes the raw
            // Rotation.
            if (LockRotation)
                textNormalisedRotation = Rotation;
            //cannot validate on east/north, as polarising may step over a crdfile line ..., use screen not world
            PointD[] pts = new PointD[] { new PointD(InsertEast, InsertNorth) };
            // The insert point is tested in screen space. Unless exporting to file, text is
            // written only when that point lies inside the dxf polygon. Exports to file write
            // every text.
            dcm.TransformPoints(pts);
            bool isValid = true;
            if (!dcm.CurrentPlot.DXF_Export_To_File)
            {
                isValid = false;
                for (int iLoop = 0; iLoop < pts.Length; iLoop++)
                { if (dxf.ptinpoly(pts[iLoop].X, pts[iLoop].Y)) { isValid = true; break; } }
            }
            if (isValid)
            {
                double insE = 0, insN = 0;

                //dxf seem to use the point to start the text and then it travels anticlockiwse
                //hence if single line of text then point is bottom left
                int code1 = 0;
                int code2 = 0;
                SetDXFCodes(ref code1, ref code2);
                // TheDisplayText is written rather than GetCleanDisplayText, so %%d sequences
                // reach the DXF unchanged, where they are the degree control code. Screen drawing
                // replaces them with a degree sign.
                dxf.DrawingToDXF_Text(ref insE, ref insN, InsertEast, InsertNorth); //get the from the insert point of drawtools object.
                dxf.DXFCommandTEXT(insE, insN, Height, textNormalisedRotation, dxf.CurrentLayerName, this.FontName, TheDisplayText, code1, code2);
            }
        }

        public void DrawWorker(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            if (!IsValid()) return;

            bool doRectangle = false;
            // Uses the trimmed display text with %%d replaced. Empty text, a missing manager,
            // graphics or format ends the draw.
            string useThisText = GetCleanDisplayText();
            if (string.IsNullOrEmpty(useThisText)
                || dcm == null
                || g == null
                || _format == null
                || fontMng == null
                ) return;

            // Screen points are recomputed when marked out of date, while selected, or when the
            // view has changed for text without a console key.
            if (OutOfDate || Selected || (LastViewID != dcm.LastViewID && ConsoleTextKey == 0))
                ReloadScreenCoordinates(g, dcm, BitmapNotScreen);

            // The rotation is measured from horizontal (90) and corrected by the view rotation.
            // For example, Rotation 120 with view rotation 10 gives 20. When Rotation is 90 and
            // the view rotation is 0, it stays 0.
            float deltatextrot = 0;
            if (!SurveyMaths.issamebearing(Rotation, 90.0)
                || !SurveyMaths.issamebearing(dcm.Rotation, 0.0))
            {//if rot is 90 or dcmRot is 0 then no need to rotate
                deltatextrot = (float)SurveyMaths.degrees(Rotation - 90.0 - dcm.Rotation);
            }
            using (GraphicsPathObject graphicsPath = Platform.GetGraphicsPath())
            {
                // The box is built at the frame anchor with the measured size and rotated about
                // the unshifted frame anchor. An opaque box is filled white on plots and with the
                // background colour on screen. Framed or selected text is outlined.
                if (((Framed || Selected || Opaque) || doRectangle))
                {
                    DrawingToolsEx.PathAddRectangle(graphicsPath, new Base.Drawing.RectangleF(
                        FrameDrawInsertPointf.X, FrameDrawInsertPointf.Y,
                        rectangleSize.Width, rectangleSize.Height));
                    if (!SurveyMaths.iszero(deltatextrot))
                        DrawingToolsEx.PathRotate(graphicsPath, FrameInsertRotatePointf, deltatextrot);
                    if (Opaque)
                    {
                        if (dcm.PlotActive)
                            DrawingToolsEx.DrawFillPath(g, graphicsPath, Color.White);
                        else
                            DrawingToolsEx.DrawFillPath(g, graphicsPath,
                                dcm.PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.ORIGAREAC));
                    }
                    if (Framed || Selected)
                        DrawingToolsEx.DrawPath(g, graphicsPath, pen);
                    // The path is reset so that the text outline added next does not include the
                    // box.
                    DrawingToolsEx.PathReset(graphicsPath);
                    if (doRectangle)
                        DrawTracker(g, dcm, BitmapNotScreen);
                }

                //***********************  TEXT .... 
                if (drawHeight > 0.001 && !string.IsNullOrEmpty(useThisText))
                {
                    // Where the path can hold text, the string becomes part of the path and is
                    // rotated and filled below. Otherwise it is drawn directly with the rotation.
                    // Insert points for Center and Near line alignment are moved first through
                    // GetAdjustedInsert.
                    if (graphicsPath.IsTextSupported())
                    {
                        DrawingToolsEx.PathAddString(graphicsPath,
                            useThisText,
                            fontMng, -1, drawHeight,
                            TextDrawInsertPointf,
                            _format);
                    }
                    else if (_format != null && fontMng != null)
                    {
                        if (_format.LineAlignment == StringAlignment.Far)
                            DrawingToolsEx.DrawText(g,
                                useThisText,
                                fontMng, -1, pen, drawHeight,
                                TextDrawInsertPointf.X,
                                TextDrawInsertPointf.Y,
                                InvertColour,
                                deltatextrot);
                        else
                        {
                            var dp = GetAdjustedInsert(TextDrawInsertPointf, _format.LineAlignment, deltatextrot);
                            DrawingToolsEx.DrawText(g,
                                useThisText,
                                fontMng, -1, pen, drawHeight,
                                dp.X,
                                dp.Y,
                                InvertColour,
                                deltatextrot);
                        }
                    }
                }
                if (graphicsPath.IsTextSupported())
                {
                    // The text path rotates about TextInsertRotatePointf, the unshifted anchor, so
                    // the inward width offset in TextDrawInsertPointf turns with the text.
                    if (!SurveyMaths.iszero(deltatextrot))
                        DrawingToolsEx.PathRotate(graphicsPath, TextInsertRotatePointf, deltatextrot);
                    // Inverted colour draws in white. Hollow text is outlined, and other text is
                    // filled with the pen.
                    if (InvertColour)
                        if (Hollow)
                            DrawingToolsEx.DrawPath(g, graphicsPath, Color.White);
                        else
                            DrawingToolsEx.DrawFillPath(g, graphicsPath, Color.White);
                    else
                    if (Hollow)
                        DrawingToolsEx.DrawPath(g, graphicsPath, pen);
                    else
                        DrawingToolsEx.DrawFillPath(g, graphicsPath, pen);
                }
            }
        }

        public override void DrawTracker(GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            // Each arm of the cross reaches 1.25 times half the handle width, so a handle width of
            // 8 gives 5 pixels on each side of the text insert point.
            float TrackerWDiv2 = (float)(dcm.PgmSet.HandleWidth / 2f) * 1.25f;
            using (Pen TrackPen = Platform.GetPen(dcm.PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.ORIGTRACKE)))
            {
                DrawingToolsEx.DrawLineWorker(g, TrackPen,
                    TextDrawInsertPointf.X - TrackerWDiv2,
                    TextDrawInsertPointf.Y - TrackerWDiv2,
                    TextDrawInsertPointf.X + TrackerWDiv2,
                    TextDrawInsertPointf.Y + TrackerWDiv2);

                DrawingToolsEx.DrawLineWorker(g, TrackPen,
                    TextDrawInsertPointf.X - TrackerWDiv2,
                    TextDrawInsertPointf.Y + TrackerWDiv2,
                    TextDrawInsertPointf.X + TrackerWDiv2,
                    TextDrawInsertPointf.Y - TrackerWDiv2);
            }
            base.DrawTracker(g, dcm, BitmapNotScreen);
        }

        public String GetCleanDisplayText()
        {
            // Returns "" for null or empty display text, otherwise the trimmed text with every %%d
            // replaced by a degree sign. For example, " 45%%d " becomes "45°".
            String useThisText = TheDisplayText;

            if (!string.IsNullOrEmpty(useThisText))
            {
                if (useThisText.Contains("%%d"))
                    return useThisText.Trim().Replace("%%d", "°");
                else
                    return useThisText.Trim();
            }

            return "";
        }

        public void ReloadScreenCoordinates(GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            if (!IsValid()) return;

            // SetFont has to run first, because both measurements use the font it puts into the
            // manager.
            SetFont(dcm);

            // The sample string holds tall and descending letters, giving a reference line height
            // and width that are independent of the actual text.
            Base.Drawing.PointF size0 = DrawingToolsEx.MeasureString(g, "jTIi", fontMng, -1).ToPointF();//this will return height of Ti , j , I 
            Base.Drawing.PointF size01 = DrawingToolsEx.MeasureString(g, GetCleanDisplayText(), fontMng, -1).ToPointF();
            // On screen the measured size is grown by half a pixel each way. Plots keep the exact
            // size.
            if (!dcm.PlotActive)
            {
                size01.X += 0.5f;
                size01.Y += 0.5f;
            }

            rectangleSize.Width = size01.X;
            rectangleSize.Height = size01.Y;

            // The width adjustment is one twelfth of the sample width, truncated. A sample 36
            // pixels wide gives 3.
            SetInsertPoint(dcm, (int)size0.Y, (int)(size0.X / 12), BitmapNotScreen); //Align - adjust width by 1/12
            LastViewID = dcm.LastViewID;
            // Recording the view ID and clearing OutOfDate lets later draws skip the re-measure
            // until the view, the object or the selection changes.
            OutOfDate = false;
        }

        public void SetInsertPoint(DrawControlManager dcm, int adjustHeight, int adjustWidth, bool BitmapNotScreen)
        { //assumes that the point passed with iso map is insert position of the iso text
            // The text point (t), the frame point (f) and their rotation pivots (_r) all start at
            // the screen insert point. The pivots are never shifted, so box and text both rotate
            // about the insert point.
            PointF ip = dcm.WorldToDeviceOrScreen(InsertEast, InsertNorth, BitmapNotScreen);

            double tx = ip.X;
            double ty = ip.Y;

            double tx_r = ip.X;
            double ty_r = ip.Y;

            double fx = ip.X;
            double fy = ip.Y;

            double fx_r = ip.X;
            double fy_r = ip.Y;

            // Left and right justifications move the text point inward by adjustWidth, and the
            // frame is moved so that the box sits relative to the anchor. For TOP_LEFT at
            // (200,300) with a 100×20 box and adjustWidth 3, the frame point is (200,280) and the
            // text point is (203,300). A justification not listed leaves all points at the anchor.
            switch (JustifyType)
            {
                case MC_Constants.TextImageAnchorAttributeEnum.TOP_LEFT:
                    fy -= rectangleSize.Height;

                    tx += adjustWidth;

                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.TOP_CENTRE:
                    fx -= rectangleSize.Width / 2f;
                    fy -= rectangleSize.Height;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.TOP_RIGHT:
                    fx -= rectangleSize.Width;
                    tx -= adjustWidth;
                    fy -= rectangleSize.Height;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.MIDDLE_LEFT:
                    fy -= rectangleSize.Height / 2f;
                    tx += adjustWidth;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.CENTRE: //horizontal and vertical centre
                    fx -= rectangleSize.Width / 2f;
                    fy -= rectangleSize.Height / 2f;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.MIDDLE_RIGHT:
                    fx -= rectangleSize.Width;
                    tx -= adjustWidth;
                    fy -= rectangleSize.Height / 2f;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_LEFT:
                    tx += adjustWidth;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_CENTRE:
                    fx -= rectangleSize.Width / 2f;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_RIGHT:
                    fx -= rectangleSize.Width;
                    tx -= adjustWidth;
                    break;
            }

            TextDrawInsertPointf = new Base.Drawing.PointF((float)tx, (float)ty);
            TextInsertRotatePointf = new Base.Drawing.PointF((float)tx_r, (float)ty_r);

            FrameDrawInsertPointf = new Base.Drawing.PointF((float)fx, (float)fy);
            FrameInsertRotatePointf = new Base.Drawing.PointF((float)fx_r, (float)fy_r);
        }

        Base.Drawing.PointF GetAdjustedInsert(Base.Drawing.PointF insertPointf, StringAlignment lineformat, float rot)
        {
            // 12 / 2 is integer division, so dx is -6 times the box height. A box height of 20
            // gives -120.
            double dx = rectangleSize.Height * -(12 / 2);
            // Center moves the point dx/2 and Near moves it dx, on bearing rot+180 through
            // traverse. Far returns the point as given.
            if (lineformat == StringAlignment.Center) //Next line to drawing
            {
                double tx = insertPointf.X;
                double ty = insertPointf.Y;
                JaltaRa.SurveyMaths.traverse(rot + 180f, dx / 2, ref tx, ref ty);
                return new Base.Drawing.PointF((float)tx, (float)ty);
            }
            if (lineformat == StringAlignment.Near) //Next line to drawing
            {
                double tx = insertPointf.X;
                double ty = insertPointf.Y;
                JaltaRa.SurveyMaths.traverse(rot + 180f, dx, ref tx, ref ty);
                return new Base.Drawing.PointF((float)tx, (float)ty);
            }
            return insertPointf;
        }

        public void SetXMLText(string actualText)
        {
            // TheText has to parse as TextXML. Only its data part is replaced, and the result is
            // serialised back into TheText with its key kept.
            TextXML txt = TextXML.GetTextXML(TheText);
            txt.Dta = actualText;
            TheText = txt.GetStoredXMLData();
        }

        public void SetFormatAlignment()
        {
            // Horizontal left, centre and right map to Near, Center and Far. Vertically, the top
            // row gets LineAlignment Far and the bottom row Near. DrawWorker relies on Far to skip
            // GetAdjustedInsert. An unmapped justification leaves the new format's defaults in
            // place.
            switch (JustifyType)
            {
                default: break;
                case MC_Constants.TextImageAnchorAttributeEnum.TOP_LEFT:
                    _format.Alignment = StringAlignment.Near;
                    _format.LineAlignment = StringAlignment.Far;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.TOP_CENTRE:
                    _format.Alignment = StringAlignment.Center;
                    _format.LineAlignment = StringAlignment.Far;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.TOP_RIGHT:
                    _format.Alignment = StringAlignment.Far;
                    _format.LineAlignment = StringAlignment.Far;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.MIDDLE_LEFT:
                    _format.Alignment = StringAlignment.Near;
                    _format.LineAlignment = StringAlignment.Center;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.CENTRE:
                    _format.Alignment = StringAlignment.Center;
                    _format.LineAlignment = StringAlignment.Center;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.MIDDLE_RIGHT:
                    _format.Alignment = StringAlignment.Far;
                    _format.LineAlignment = StringAlignment.Center;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_LEFT:
                    _format.Alignment = StringAlignment.Near;
                    _format.LineAlignment = StringAlignment.Near;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_CENTRE:
                    _format.Alignment = StringAlignment.Center;
                    _format.LineAlignment = StringAlignment.Near;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_RIGHT:
                    _format.Alignment = StringAlignment.Far;
                    _format.LineAlignment = StringAlignment.Near;
                    break;
            }
        }

        public void SetDXFCodes(ref int code72, ref int code73)
        {
            // Code72 is horizontal: 0 left, 1 centre, 2 right. Code73 is vertical, with top mapped
            // to 3 and bottom to 1. The caller's values are kept for anything not listed.
            switch (JustifyType)
            {
                default: break;
                case MC_Constants.TextImageAnchorAttributeEnum.TOP_LEFT:
                    code72 = 0;
                    code73 = 3;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.TOP_CENTRE:
                    code72 = 1;
                    code73 = 3;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.TOP_RIGHT:
                    code72 = 2;
                    code73 = 3;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.MIDDLE_LEFT:
                    code72 = 0;
                    code73 = 2;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.CENTRE:
                    code72 = 1;
                    code73 = 2;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.MIDDLE_RIGHT:
                    code72 = 2;
                    code73 = 2;
                    break;

                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_LEFT:
                    code72 = 0;
                    code73 = 1;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_CENTRE:
                    code72 = 1;
                    code73 = 1;
                    break;
                case MC_Constants.TextImageAnchorAttributeEnum.BOTTOM_RIGHT:
                    code72 = 2;
                    code73 = 1;
                    break;
            }
        }

        public void SetAlignmentFromDXF(int code72ha, int code73va)
        {
            string ha = "None";
            string va = "None";

            // DXF horizontal values 3, 4 and 5 are read as centre, and any value outside 0 to 5
            // falls back to Left.
            switch (code72ha)
            {
                case 0: ha = "Left"; break;
                case 1: case 3: case 4: case 5: ha = "Centre"; break;
                case 2: ha = "Right"; break;
            }
            // Vertical 0 (baseline) is read as centre. Any value other than 0, 1 or 2 gives Top.
            // For example, (2,1) gives "Bottom Right" and (4,0) gives "Centre Centre".
            switch (code73va)
            {
                case 1: va = "Bottom"; break;
                case 0: case 2: va = "Centre"; break;
                case 3: default: va = "Top"; break;
            }
            if (ha == "None") ha = "Left";
            if (va == "None") va = "Centre";
            Justify = va + " " + ha;
        }

        public void SetInvisible()
        {
            // Visible and the HIDDEN flag are changed together because Invalidate recomputes
            // Visible from IsHidden.
            Visible = false;
            TextType |= MC_Constants.TextImageAttributeEnum.HIDDEN;
        }

        public void SetVisible()
        {
            Visible = true;
            TextType &= ~MC_Constants.TextImageAttributeEnum.HIDDEN;
        }

        public override bool UpdateInPlace(DrawAreaControl drawArea, String func)
        {
            bool success = false;
            // Returns true only when the draw-behind flag actually changes. The XOR runs only
            // while the flag is set, so it always clears it. Any other func returns false.
            switch (func)
            {
                case "Move.To.Front":

                    if (DrawBehind)
                    {
                        TextType ^= MC_Constants.TextImageAttributeEnum.DFLT_DRW_BCK;
                        success = true;
                    }
                    break;

                case "Move.To.Back":
                    if (!DrawBehind)
                    {
                        TextType |= MC_Constants.TextImageAttributeEnum.DFLT_DRW_BCK;
                        success = true;
                    }
                    break;
            }
            return success;
        }

        public override void Align(DGSAlignment alignmentType)
        {
            // Already aligned text is left as is. A re-measure is forced only when both
            // coordinates of the current point are nonzero.
            if (IsAligned)
                return;
            base.Align(alignmentType);
            if (!SurveyMaths.iszero(alignmentType.CurrentPoint.X)
                && !SurveyMaths.iszero(alignmentType.CurrentPoint.Y))
                Invalidate();
        }

        public override void Transform(MatrixManager matrix)
        {
            // The insert point is transformed and shifted in place, and the matrix rotation is
            // added to Rotation.
            matrix.TransformPointsAndShift(ref InsertEast, ref InsertNorth);
            Rotation = (float)SurveyMaths.degrees(Rotation + matrix.rotation);
        }

        public FontStyle SetFontStyle()
        {
            // Builds the font lazily when the manager holds none and a draw area is attached.
            // Because the FontStyle getter calls this, reading that property can create a font.
            if (fontMng.Get() == null && dac != null)
                SetFont(dac.DcmMng);
            return _FontStyle;
        }


        public String FontName = "";
        /// <summary>
        /// An empty name gives the default family, and other names are trimmed. With a null dcm
        /// only the name and flags are recorded.
        /// </summary>
        public void SetFont(DrawControlManager dcm, string font, bool bold, bool ital, bool under, bool strike)
        {//DRAWTEXT
            if (string.IsNullOrEmpty(font))
                FontName = fontMng.GetDefaultFamily();
            else
                FontName = font.Trim();
            Bold = bold;
            Italic = ital;
            Underline = under;
            Strikethrough = strike;

            if (dcm != null)
                SetFont(dcm);
        }

        public void SetFont(DrawControlManager dcm)
        {//DRAWTEXT
            if (!IsValid())
                return;
            try
            {
                // The style starts from the manager's style, and each set flag is ORed on. The
                // family goes through the job log's VerifyFontFamily, which may return a
                // replacement, so FontFamilyName can differ from FontName.
                _FontStyle = FontStyle.Regular;

                //FontFamilyName may return the 'replacement' font.
                if (string.IsNullOrEmpty(FontName))
                    _FontFamilyName = FontName = fontMng.GetDefaultFamily();
                else
                    _FontFamilyName = dac.JobLogMng.VerifyFontFamily(FontName, _theText); //use FontName - if changed it will only pick the new from list

                _FontStyle = fontMng.GetFontStyle(_FontStyle);
                if (Bold)
                    _FontStyle |= FontStyle.Bold;
                if (Italic)
                    _FontStyle |= FontStyle.Italic;
                if (Underline)
                    _FontStyle |= FontStyle.Underline;
                if (Strikethrough)
                    _FontStyle |= FontStyle.Strikeout;

                // A zero pixel height falls back to 0.25 on plots and 12 on screen.
                drawHeight = dcm.GetPixelsForPaperHeight(Height, HeightIsFixed);
                if (SurveyMaths.iszero(drawHeight))
                    drawHeight = dcm.PlotActive ? 0.25f : 12; //printer points ?? Some arbitary number that might be correct

                // The manager's fonts are cleared and replaced by a single FontAttributes in
                // points for plots and pixels for screen. Any exception ends the method silently,
                // leaving whatever was set before it.
                fontMng.RemoveFontObject(-1);
                _basefont = fontMng.GetAttributes();
                if (_basefont == null)
                {
                    _basefont = new FontAttributes(FontFamilyName, drawHeight, _FontStyle);
                }
                _basefont.Size = drawHeight; //control manager.Scale (2 - pixels , 4 - printer)
                //updating font here because we don't want to keep modifying/creating new Font.
                //Whenever we need to modify font first call GetFont (which creates a new font based on current settings)
                _basefont.GraphicsUnit = dcm.PlotActive ? Base.GraphicsUnit.Point /*4*/ : Base.GraphicsUnit.Pixel /*2*/;
                if (_format != null)
                    _basefont.TextAlign = _format.GetTextAlign();
                fontMng.RemoveFonts();
                fontMng.Set(_basefont);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The attributes last handed to the font manager, exposed as TheBaseFont.
        /// </summary>
        Base.Drawing.FontAttributes _basefont;

        public override bool InCurrentViewPort(WorldPoint[] polygonSides, bool BitmapNotScreen)
        {//DRAWTEXT
            if (!IsValid())
                return false;

            //execute draw.
            if (OutOfDate || Selected || (LastViewID != dac.DcmMng.LastViewID && ConsoleTextKey == 0))
                using (GraphicsObject g = dac.CreateGraphicsObject())
                {
                    ReloadScreenCoordinates(g, dac.DcmMng, BitmapNotScreen);
                }

            // The text counts as in view if any of its eight handles lies inside the bitmap
            // rectangle. Otherwise OutOfDate is set so the next check recomputes the points.
            for (int iLoop = 1; iLoop <= HandleCount; iLoop++)
            {
                PointI pt = GetScreenHandle(iLoop);
                if (dac.DcmMng.BitmapRectangle.Contains(pt.X, pt.Y))
                    return true;
            }

            OutOfDate = true;
            return false;
        }


        protected override bool PointInObject(PointI point)
        {//DRAWTEXT
            RectangleF rect = new RectangleF(FrameDrawInsertPointf.X, FrameDrawInsertPointf.Y, rectangleSize.Width, rectangleSize.Height);
            // At rotation 90 the frame rectangle is tested directly. Otherwise the point is turned
            // about the frame pivot by 90 minus Rotation, the opposite of the turn GetScreenHandle
            // applies, with y negated for the downward screen axis.
            if (SurveyMaths.isequal(Rotation, 90))
                return rect.Contains(point.X, point.Y);

            // Base DrawText Rotation
            double tempeast = 0, tempnorth = 0;
            double tempbearing = 0, llength = 0;
            SurveyMaths.polar(FrameInsertRotatePointf.X - point.X, -1 * (FrameInsertRotatePointf.Y - point.Y), ref tempbearing, ref llength);
            SurveyMaths.coord(tempbearing + SurveyMaths.degrees(90 - Rotation), llength, ref tempeast, ref tempnorth);
            return rect.Contains(
                (FrameInsertRotatePointf.X - (float)tempeast),
                (FrameInsertRotatePointf.Y - (float)tempnorth * -1));
        }

        public override int HandleCount
        {//DRAWTEXT
            get
            {
                // Four corners and four edge midpoints of the frame.
                return 8;//text has 8 visual handles.
            }
        }

        public override PointD GetHandleD(int handleNumber)
        {//DRAWTEXT
            PointI pi = GetScreenHandle(handleNumber);
            return dac.DcmMng.ScreenToWorldD(pi);
        }

        public override PointI GetScreenHandle(int handleNumber)
        {//DRAWTEXT
            float x = FrameDrawInsertPointf.X,
                y = FrameDrawInsertPointf.Y,
                xMid = x + (float)rectangleSize.Width / 2f,
                yMid = y + (float)rectangleSize.Height / 2f;
            // Handles go clockwise on screen from the frame origin: 1 top-left, 2 top-middle, 3
            // top-right, 4 right-middle, 5 bottom-right, 6 bottom-middle, 7 bottom-left, 8
            // left-middle. An unknown number returns the frame origin.
            switch (handleNumber)
            {
                case 1: x = FrameDrawInsertPointf.X; y = FrameDrawInsertPointf.Y; break;
                case 2: x = xMid; y = FrameDrawInsertPointf.Y; break;
                case 3: x = FrameDrawInsertPointf.X + rectangleSize.Width; y = FrameDrawInsertPointf.Y; break;
                case 4: x = FrameDrawInsertPointf.X + rectangleSize.Width; y = yMid; break;
                case 5: x = FrameDrawInsertPointf.X + rectangleSize.Width; y = FrameDrawInsertPointf.Y + rectangleSize.Height; break;
                case 6: x = xMid; y = (FrameDrawInsertPointf.Y + rectangleSize.Height); break;
                case 7: x = FrameDrawInsertPointf.X; y = FrameDrawInsertPointf.Y + rectangleSize.Height; break;
                case 8: x = FrameDrawInsertPointf.X; y = yMid; break;
            }

            PointD pointDRet = new PointD(x, y);
            // The handle is turned about the frame pivot by Rotation minus 90 and then truncated
            // to whole pixels.
            if (!SurveyMaths.isequal(Rotation, 90))//if not at 90 ... we need to handle rotated display handles.
            {
                double tempeast = 0, tempnorth = 0;
                double tempbearing = 0, llength = 0;
                SurveyMaths.polar(FrameInsertRotatePointf.X - pointDRet.X, -1 * (FrameInsertRotatePointf.Y - pointDRet.Y), ref tempbearing, ref llength);
                SurveyMaths.coord(tempbearing + SurveyMaths.degrees(Rotation - 90), llength, ref tempeast, ref tempnorth);
                pointDRet.X = (FrameInsertRotatePointf.X - (float)tempeast);
                pointDRet.Y = (FrameInsertRotatePointf.Y - (float)tempnorth * -1);
            }

            return new PointI((int)pointDRet.X, (int)pointDRet.Y);
        }

        public override Base.Cursor GetHandleCursor(int handleNumber)
        {
            // Corners get diagonal resize cursors and edge midpoints get straight ones, matching
            // the numbering in GetScreenHandle.
            switch (handleNumber)
            {
                case 1: return Base.Platform.GetCursor(CursorType.sizeNWSE);
                case 2: return Base.Platform.GetCursor(CursorType.sizeNS);
                case 3: return Base.Platform.GetCursor(CursorType.sizeNESW);
                case 4: return Base.Platform.GetCursor(CursorType.sizeWE);
                case 5: return Base.Platform.GetCursor(CursorType.sizeNWSE);
                case 6: return Base.Platform.GetCursor(CursorType.sizeNS);
                case 7: return Base.Platform.GetCursor(CursorType.sizeNESW);
                case 8: return Base.Platform.GetCursor(CursorType.sizeWE);
                default: return Base.Platform.GetCursor(CursorType.Cross);
            }
        }

        public override void MoveHandleTo(PointD point, int handleNumber)
        {
        }

        public override void Move(double deltaX, double deltaY)
        {//DRAWTEXT
            // Only the world insert point moves. OutOfDate makes the cached screen points
            // recompute on the next draw.
            InsertEast = InsertEast + deltaX;
            InsertNorth = InsertNorth + deltaY;
            OutOfDate = true;
        }

        public override Entity Clone()
        {//DRAWTEXT
            // The raw text is set directly, and CopyTo then copies the base state and font fields
            // onto the new object.
            DrawText drawText = new DrawText();
            drawText._theText = _theText;
            CopyTo(drawText);
            return drawText;
        }

        public void CopyTo(MCtext entin)
        {//DRAWTEXT
            // Writes this text into an MCtext record. TextType is narrowed to ushort.
            PointW pw = new PointW(InsertEast, InsertNorth);

            entin.e = pw.e;
            entin.n = pw.n;
            entin.bold = Bold;
            entin.italic = Italic;
            entin.underline = Underline;
            entin.strikethrough = Strikethrough;
            entin.justify = Justify;
            entin.ht = Height;
            entin.rot = Rotation;
            entin.texttype = (ushort)TextType;
            entin.font = FontName;
            entin.chain = Chain;
            entin.str = _theText;
        }

        public override void CopyTo(Entity entityin)
        {//DRAWTEXT
            base.CopyTo(entityin);

            // Font fields are copied only when the target's runtime type is exactly DrawText.
            if (entityin.GetType() == typeof(DrawText))
            {
                DrawText drawText = (DrawText)entityin;

                drawText.FontName = FontName;
                drawText.Bold = Bold;
                drawText.Italic = Italic;
                drawText.Underline = Underline;
                drawText.Strikethrough = Strikethrough;
            }
        }

        public override string ToString()
        {//DRAWTEXT
            if (string.IsNullOrEmpty(TheText))
                return base.ToString() + " (empty) ";
            // Appends at most the first 10 characters of the text.
            return base.ToString() + " " + (TheText.Length > 10 ? TheText.Substring(0, 10) : TheText);
        }

        public override void Dump()
        {
            base.Dump();
            System.Diagnostics.Trace.WriteLine(" --- --- --- --- --- --- --- --- --- --- --- --- " + TheText + " --- ");
        }


        public String TheDisplayText
        {
            get
            {
                // Text with a console key is returned as stored. Otherwise, with a draw area, it
                // is looked up through the name manager.
                if (ConsoleTextKey > 0)
                {
                    return _theText;
                }
                if (dac != null)
                    return dac.NameMng.GetNameString(_theText);
                else
                    return _theText;
            }
        }

        public bool Bold;
        public bool Italic;
        public bool Underline;
        public bool Strikethrough;

        /// <summary>
        /// Screen pivot for rotating text, left at the unshifted insert point by SetInsertPoint.
        /// </summary>
        protected PointF TextInsertRotatePointf;
        /// <summary>
        /// Screen text anchor after the inward width adjustment.
        /// </summary>
        protected PointF TextDrawInsertPointf;
        /// <summary>
        /// Font size in pixels or points from SetFont. It stays 0 until SetFont runs.
        /// </summary>
        protected float drawHeight;

        private StringFormat _formatIgnored = Base.Platform.GetStringFormat();

        /// <summary>
        /// Owned by this object and disposed in Final. When it is null, IsValid is false.
        /// </summary>
        private FontManager fontMng;

        public FontAttributes TheBaseFont
        {
            get
            {
                return _basefont;
            }
        }
        public FontStyle FontStyle
        {
            get
            {
                return SetFontStyle();
            }
            set
            {
                _FontStyle = value;
            }
        }
        private FontStyle _FontStyle;

        /// <summary>
        /// Invalidate disposes whatever format is held here before replacing it.
        /// </summary>
        public StringFormat FormatStyle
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
        private StringFormat _format;

        /// <summary>
        /// The family resolved by SetFont, which may differ from FontName.
        /// </summary>
        public String FontFamilyName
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
        private String _FontFamilyName = "";

        /// <summary>
        /// When true, DXF output uses Rotation as stored.
        /// </summary>
        public bool LockRotation = false;
    }
}
