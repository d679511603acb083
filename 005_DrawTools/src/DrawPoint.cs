/*
 * Represents one surveyed point on a drawing area and renders it three ways: to the screen or a
 * bitmap, to a paper plot, and to a DXF export. The parameterised constructors run Settings first,
 * then store height and code and place the point in slot 0 through Invalidate. Draw chooses the
 * symbol, the cross and the attribute text, then passes the text to DrawAttributes on screen or to
 * PlotAttributes when plotting; GetAttributeStrings supplies the strings for both. The DXF
 * overload builds DrawText entities on prefixed layers and writes the point through StoreDXFPoint.
 * Number, height and code come from the file point record in mcdMng when the point number is
 * nonzero, otherwise from the entity itself.
 */
using System;
using File_MCD;
using JaltaRa;
using Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// A point entity holding one position in slot 0. HandleCount is one and handle numbers are
    /// 1-based, so handle 1 maps to slot 0.
    /// </summary>
    public class DrawPoint : Entity
    {
        /// <summary>
        /// Places the point at world (0,0) without calling Settings. Clone starts from this and
        /// then copies the source entity's data into it.
        /// </summary>
        public DrawPoint()
        {
            Invalidate(new PointD(0, 0));
        }

        /// <summary>
        /// Builds a non-contourable point with symbol 0 from world coordinates; z is a float height
        /// stored through SetHeight.
        /// </summary>
        public DrawPoint(DrawAreaControl parent, double x, double y, float z, string codein)
        {
            Settings(parent);
            Contourable = false;
            NewDrawPoint(parent, x, y, z, codein, 0);
        }
        /// <summary>
        /// Same as the previous constructor except that the contour flag comes from the caller.
        /// </summary>
        public DrawPoint(DrawAreaControl parent, double x, double y, float z, bool contour, int symbol, string codein)
        {
            Settings(parent);
            Contourable = contour;
            NewDrawPoint(parent, x, y, z, codein, symbol);
        }

        /// <summary>
        /// Main Constructor 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="parentLayerMng"></param>
        /// <param name="parentMcdMng"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="contour"></param>
        /// <param name="symbol"></param>
        /// <param name="codein"></param>
        public DrawPoint(DrawAreaControl parent, LayerManager parentLayerMng, MCDManager parentMcdMng, double x, double y, float z, bool contour, int symbol, string codein)
        {
            // Settings receives the layer and MCD managers along with parent before the point is
            // stored.
            Settings(parent, parentLayerMng, parentMcdMng);
            Contourable = contour;
            NewDrawPoint(parent, x, y, z, codein, symbol);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="data"></param>
        public DrawPoint(DrawAreaControl parent, DrawPoint data)
        {
            // Initialize runs before CopyTo, so it cannot reset the copied values, and Invalidate
            // runs last to refresh the entity from the copied point.
            Settings(parent);
            Initialize();
            data.CopyTo(this);
            Invalidate();
        }

        public override string ToString()
        {
            // Appends the point number from slot 0 to the base description.
            return base.ToString() + " " + GetPointNo(0).ToString();
        }

        /// <summary>
        /// Screen-pixel overload: the height is passed together with the program's NULLHeightWorld
        /// value, and x1, y1 are converted to world coordinates through the parent's DcmMng before
        /// the point is placed.
        /// </summary>
        public void NewDrawPoint(DrawAreaControl dacParent, int x1, int y1, int z1, string codein, int sym)
        {
            SetHeight(0, z1, dacParent.App.PgmSet.NULLHeightWorld);
            SetCode(codein);
            Invalidate(dacParent.DcmMng.ScreenToWorldD(x1, y1));
        }
        /// <summary>
        /// World-coordinate overload: x1 and y1 go straight into slot 0.
        /// </summary>
        public void NewDrawPoint(DrawAreaControl dacParent, double x1, double y1, float z1, string codein, int sym)
        {
            SetHeight(0, z1, dacParent.App.PgmSet.NULLHeightWorld);
            SetCode(codein);
            Invalidate(new PointD(x1, y1));
        }

        public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {

            // Invalid entities and thumbnail views draw nothing.
            if (!IsValid())
            {
                return;
            }
            if (dcm.ThumbNailView)
            {
                return;
            }

            bool isText = false;
            // Screen drawing gets the shrunk three-slot strings and plotting gets the four-slot
            // form, which matches the indexing in DrawAttributes and PlotAttributes. isText comes
            // back true when the file point's code marks a text point.
            var attrs = GetAttributeStrings(dcm, ref isText, !dcm.PlotActive);
            bool drawnSym = false;
            
            bool drawnCross = false;
            // A symbol number of zero or less means no symbol, and temporary entries never draw
            // one. When the symbol manager reports success, the cross is treated as already drawn.
            int sym = GetSymbol(0);
            if ((sym > 0) && dcm.PlotOrDrawSymbol && (!TemporaryEntry))
            {
                drawnSym = drawnCross = dac.SymMng.DrawPointSymbol(null, g, dcm, pen, sym, GetPointNo(0), BitmapNotScreen);
            }

            // Inside this block drawnSym is always false, because both flags take the same result
            // from DrawPointSymbol, so only a text point takes the first branch.
            if (!drawnCross)
            {
                bool drawCross = false;
                if (isText || drawnSym)
                {
                    // A text point gets a one-unit cross only on screen, and only when the view
                    // settings enable 2D crosses; plots skip it.
                    if (!dcm.PlotActive && (!isText || dcm.PgmSet.GetViewSettings.Draw2dCross))
                    {
                        DrawingToolsEx.DrawPointCross(g, dcm, pen, GetPointD(0), 1, BitmapNotScreen);
                    }
                }
                else
                {
                    // The code is in the last slot: attrs[2] in the shrunk three-slot form and
                    // attrs[3] in the four-slot form.
                    drawCross = dcm.PlotOrDrawPointCross(GetHeight(0, dcm.PgmSet.NULLHeightWorld), attrs[attrs.Length - 1]);
                }
                // A layer that plots point symbols suppresses the cross, but TemporaryEntry still
                // forces one below.
                if (drawCross && PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_SYMBOL))
                    drawCross = false;

                if (drawCross || TemporaryEntry)
                {
                    // Plots and non-temporary screen points use half the configured cross height;
                    // a temporary entry on screen uses the crosshair size in pixels instead.
                    float crossheight = dcm.PointCrossHeight / 2.0f;
                    if (TemporaryEntry && !dcm.PlotActive)
                    {
                        crossheight = dcm.CrossHairInPixels;
                    } 
                    DrawingToolsEx.DrawPointCross(g, dcm, pen, GetPointD(0), crossheight, BitmapNotScreen);
                }
            }


            // Text points and temporary entries never show attribute text.
            if (!(TemporaryEntry) && !(isText))
            {
                bool[] pointAttributeFlags = dcm.PointAttributeDisplayFlags;

                // Each layer attribute switches off one slot: 0 is the point number, 1 the height,
                // 2 the code.
                if (PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_PT_NO))
                    pointAttributeFlags[0] = false;
                if (PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_HEIGHT))
                    pointAttributeFlags[1] = false;
                if (PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_CODE))
                    pointAttributeFlags[2] = false;

                // In DGS mode the point-number line is forced on when the app shows attributes or
                // coordinates. DrawAttributes appends coordinates only to the slot 0 line, so that
                // slot must be on for them to appear.
                if ((dcm.IsDGS) && (!pointAttributeFlags[0]) 
                    && (DrawTools.App.AppManager.IsPointDrawAttributesOn || DrawTools.App.AppManager.IsPointDrawCoordsOn))
                {
                    pointAttributeFlags[0] = true;
                }


                // Nothing is positioned unless at least one slot survived the flags above.
                if (pointAttributeFlags[0] || pointAttributeFlags[1] || pointAttributeFlags[2])
                {
                    PointD startPoint = GetPointD(0);
                    // With a rotated world, the rotation acts on a new PointD built from the
                    // stored point, so the object returned by GetPointD is left untouched.
                    if (g.IsDrawRotateWorld)
                    {
                        startPoint = new PointD(startPoint);
                        g.RotateWorldCoordinates(ref startPoint.X, ref startPoint.Y);
                    }
                    // Plots use device coordinates and the four-slot strings; screen and bitmap
                    // drawing use WorldToScreenOrBitmapF2 and the shrunk strings.
                    if (dcm.PlotActive)
                    {
                        PlotAttributes(g, dcm, pen, pointAttributeFlags,
                                            dcm.WorldToDeviceF2((float)startPoint.X, (float)startPoint.Y),
                                            attrs);
                    }
                    else
                    {

                        DrawAttributes(g, dcm, pen, pointAttributeFlags,
                                           dcm.WorldToScreenOrBitmapF2((float)startPoint.X, (float)startPoint.Y, BitmapNotScreen,false),
                                           attrs);
                    }
                }
            }
        }

        /// <summary>
        /// Draws up to three lines of attribute text on screen, starting up and to the right of the
        /// point in pixels. It expects the three-slot attrs and flags indexed 0 number, 1 height, 2
        /// code.
        /// </summary>
        private void DrawAttributes(GraphicsObject g, DrawControlManager dcm, int pen,
                                    bool[] flags, PointF insertPointF, string[] attrs)
        {
            if (!IsValid()) return;

            string[] fontNames = dcm.PointAttributeFontNames;
            float[] heights = dcm.PointAttributeTextHeights;
            float[] margin = new float[3];

            float[] fontHeights = new float[3];
            int[] fontKeys = new int[3];

            FontManager fonts = this.dac.GetApp().GetFontManager() ;
            // Heights are paper sizes converted to pixels. Font keys start at 101 and advance only
            // when the height or the name (ignoring case) differs from the previous slot, so equal
            // neighbours share one font; for example Arial 10, arial 10, Tahoma 10 get keys 101,
            // 101, 102.
            int key = 100;
            float lastH = -1.0f;
            string lastN = "";

            for (int i = 0; i < heights.Length; i++)
            {
                fontHeights[i] = dcm.GetPixelsForPaperHeight(heights[i], true);
                if (!SurveyMaths.isequal(fontHeights[i], lastH) ||
                    String.Compare(fontNames[i], lastN, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    key++;
                    // Selected points get bold attribute text.
                    fonts.Set(key, new Base.Drawing.FontAttributes(fontNames[i], fontHeights[i],  this.Selected? FontStyle.Bold: FontStyle.Regular)) ;
                }
                fontKeys[i] = key;
                lastH = fontHeights[i];
                lastN = fontNames[i];
            }

            // lineXOffset grows by a quarter of a line's height whenever that line is smaller than
            // the one before, and it is computed for every slot whether drawn or not. For example,
            // pixel heights 12, 8, 8 give offsets 0, 2, 2.
            float lineXOffset = 0;
            float yOffsetAccumulative = 0;
            float yOffsetAccumulativePrev = 0;
            bool isFirstLine = true;

            for (int textNo = 0; textNo < heights.Length; textNo++)
            {
                float charHeight = fontHeights[textNo];
                margin[textNo] = charHeight * 0.25f;
                float extraYOffset = charHeight * 0.75f;

                if (isFirstLine)
                {
                    lineXOffset = 0;
                }
                else
                {
                    if (charHeight < yOffsetAccumulativePrev)
                    {
                        lineXOffset = yOffsetAccumulative + margin[textNo];
                    }
                    else
                    {
                        lineXOffset = yOffsetAccumulative;
                    }
                }
                yOffsetAccumulative = lineXOffset;
                yOffsetAccumulativePrev = charHeight;

                // The whole block is shifted once, right and up, by three quarters of the first
                // line's height.
                if (isFirstLine)
                {
                    insertPointF.X += extraYOffset;
                    insertPointF.Y -= extraYOffset;
                }

                // Only flagged, non-empty slots are drawn and move the baseline down, by 1.125
                // times that line's height; skipped slots leave no gap.
                if (flags[textNo] && !String.IsNullOrEmpty(attrs[textNo]) && attrs[textNo].Length > 0)
                {
                    string printString = attrs[textNo];

                    // An exception from formatting or DrawText is discarded and the baseline still
                    // advances, so later lines keep their places.
                    try
                    {
                        // With coordinates on, the point-number line shows world X and Y rounded
                        // to one decimal, after the number only when attributes are also on. For
                        // example, 1234.56 and 78.04 become 1234.6, 78.0.
                        if (textNo==0 && DrawTools.App.AppManager.IsPointDrawCoordsOn)
                        {
                            PointD pointNE = GetPointD(0);
                            printString = (DrawTools.App.AppManager.IsPointDrawAttributesOn? printString + " " : "")
                            + $"{Math.Round(pointNE.X, 1):0.0}, {Math.Round(pointNE.Y, 1):0.0}";
                        }

                        // Each line starts at the shifted insert point plus that line's X offset.
                        DrawingToolsEx.DrawText(g, printString, fonts,
                                            fontKeys[textNo], pen, charHeight,
                                            insertPointF.X + lineXOffset, insertPointF.Y, false);
                    }
                    catch
                    {
                    }

                    insertPointF.Y += (extraYOffset * 1.5f);
                }

                isFirstLine = false;
            }
            // The font manager fetched for this call is disposed once all lines are drawn.
            fonts.Dispose();
        }

        /// <summary>
        /// Lays out attribute text for a paper plot as filled paths in device pixels. It expects
        /// the four-slot attrs (number, height or its whole part, decimal part, code) and the three
        /// flags.
        /// </summary>
        private void PlotAttributes(GraphicsObject g, DrawControlManager dcm, int pen,
                                    bool[] flags, PointF startInsertPointF, string[] attrs)
        {
            if (!IsValid()) return;

            double offsetX = 0;
            double offsetY = 0;
            double extraOffset = 0;
            double rotation = dcm.CurrentPlot.PlotTextRotation;

            var insertPointF = new PointF(startInsertPointF.X, startInsertPointF.Y);

            // Near alignment on both axes is applied to the height, decimal and code strings; the
            // number string is added without a string format.
            StringFormat stringFormat = Base.Platform.GetStringFormat(true);
            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.LineAlignment = StringAlignment.Near;

            string[] fontNames = dcm.PointAttributeFontNames;
            float[] heights = dcm.PointAttributeTextHeightsPixels;
            int[] fontKeys = new int[3];

            FontManager fonts = this.dac.GetApp().GetFontManager();
            int key = 100;
            float lastH = -1.0f;
            string lastN = "";

            // Only flagged slots get a font key; unflagged slots keep key 0 and are never drawn.
            for (int i = 0; i < heights.Length; i++)
            {
                if (flags[i])
                {
                    if (!SurveyMaths.isequal(heights[i], lastH) ||
                        String.Compare(fontNames[i], lastN, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        key++;
                        fonts.Set(key, new Base.Drawing.FontAttributes(fontNames[i], heights[i], units: Base.GraphicsUnit.Pixel));
                    }
                    fontKeys[i] = key;
                    lastH = heights[i];
                    lastN = fontNames[i];
                }
            }

            // y walks the four attrs slots while the three flags are named by index. Flags and
            // slots agree for 0 and 1, and code flag 2 reads slot 3.
            int pointNoIdx = 0;
            int pointHeightIdx = 1;
            int pointCodeIdx = 2;
            int y = 0;

            // Stacked layout needs height and code both switched on and both strings non-empty; it
            // changes the height and code offsets below.
            bool isStacked = dcm.CurrentPlot.DXF_Point_Code_Stacked &&
                                    flags[pointCodeIdx] && flags[pointHeightIdx] &&
                                    attrs[1].Length > 0 && attrs[3].Length > 0;

            float margin;
            // All offsets scale from the point-number text height in pixels; for example, 20 px
            // gives a stacked xoff of 20 and an unstacked xoff of 10.
            margin = heights[y] * 1.0f;
            double xoff = 0;

            if (isStacked)
            {
                xoff = margin;
            }
            else
            {
                xoff = margin / 2.0f;
            }

            // The number text moves right by half a margin, or a full margin when stacked.
            // insertPointF was copied before this shift, so the height and code offsets are
            // measured from the unshifted point.
            startInsertPointF.X += margin / 2;
            if (isStacked)
                startInsertPointF.X += margin / 2;

            using (GraphicsPathObject path = Base.Platform.GetGraphicsPath())
            {
                // The number goes into the shared path, which is filled once at the end; its line
                // then moves the baseline down by one margin.
                if (flags[pointNoIdx] && attrs[y].Length > 0)
                {
                    DrawingToolsEx.PathAddString(path, attrs[y], fonts,
                                        fontKeys[y], heights[y], startInsertPointF);
                    startInsertPointF.Y += margin;
                }

                y++;

                if (flags[pointHeightIdx])
                {
                    if (attrs[y].Length > 0)
                    {
                        using (GraphicsPathObject path2 = Base.Platform.GetGraphicsPath())
                        {
                            PointF insertP = new PointF();

                            // Centred height: the string is placed along bearing 225 from the
                            // point, at 1.2 times its measured width.
                            if (dcm.CurrentPlot.DXF_Point_Height_Centred)
                            {
                                var txtSize = DrawingToolsEx.MeasureString(g, attrs[1], fonts, fontKeys[y]);
                                var wid = txtSize.Width * 1.2;

                                offsetY = offsetX = 0;
                                SurveyMaths.coord(225, wid, ref offsetX, ref offsetY);
                                insertP.X = (float)(insertPointF.X + offsetX);
                                insertP.Y = (float)(insertPointF.Y - offsetY);

                                DrawingToolsEx.PathAddString(path2, attrs[y], fonts,
                                                    fontKeys[y], heights[y], insertP, stringFormat);

                            }
                            else
                            {
                                var txtSize = DrawingToolsEx.MeasureString(g, attrs[1], fonts, fontKeys[y]);
                                offsetX += txtSize.Width;
                                offsetX *= 1.15;

                                // Non-centred height sits along bearing 45 at xoff, and when
                                // stacked a further half xoff along 315. The offsets are reset
                                // before each SurveyMaths.coord call.
                                offsetY = offsetX = 0;
                                SurveyMaths.coord(45, xoff, ref offsetX, ref offsetY);
                                insertP.X = (float)(insertPointF.X + offsetX);
                                insertP.Y = (float)(insertPointF.Y - offsetY);

                                if (isStacked)
                                {
                                    offsetY = offsetX = 0;
                                    SurveyMaths.coord(315, xoff / 2, ref offsetX, ref offsetY);
                                    insertP.X += (float)offsetX;
                                    insertP.Y -= (float)offsetY;
                                }

                                DrawingToolsEx.PathAddString(path2, attrs[y], fonts,
                                    fontKeys[y], heights[y], insertP, stringFormat);
                            }

                            DrawingToolsEx.DrawFillPath(g, path2, pen, insertP, 315);
                        }
                    }

                    y++;

                    // Slot 2 holds the decimal part only when the height was split, and it is
                    // drawn only for centred heights.
                    if (attrs[y].Length > 0 && dcm.CurrentPlot.DXF_Point_Height_Centred)
                    {
                        using (GraphicsPathObject path2 = Base.Platform.GetGraphicsPath())
                        {
                            // The decimal part is measured and drawn with slot 1's font key and
                            // height, so it matches the whole-number part.
                            var txtSize = DrawingToolsEx.MeasureString(g, attrs[y], fonts, fontKeys[y - 1]);
                            offsetX += txtSize.Width;
                            offsetX *= 1.2;

                            var dec = (margin / 2);
                            offsetY = offsetX = 0;
                            // The decimal part sits along bearing 45 at half a margin from the
                            // point.
                            SurveyMaths.coord(45, dec, ref offsetX, ref offsetY);
                            PointF insertP = new PointF((float)(insertPointF.X + offsetX),
                                                    (float)(insertPointF.Y - offsetY));

                            DrawingToolsEx.PathAddString(path2, attrs[y], fonts,
                                                fontKeys[y - 1], heights[y - 1], insertP, stringFormat);

                            DrawingToolsEx.DrawFillPath(g, path2, pen, insertP, 315);
                        }
                    }
                }
                else
                {
                    // Skipping the height still steps past slot 2, so y reaches the code slot
                    // below.
                    y++;
                }

                y++;

                // Code is slot 3, and its font key and height come from index 2, which the font
                // loop filled from the code flag. Unstacked, its distance is the last offsetX left
                // by SurveyMaths.coord, so it follows whichever height string was placed, and it
                // stays 0 when none was.
                if (flags[pointCodeIdx] && attrs[y].Length > 0)
                {
                    using (GraphicsPathObject path2 = Base.Platform.GetGraphicsPath())
                    {

                        if (!isStacked)
                        {
                            extraOffset += offsetX;
                        }

                        offsetY = offsetX = 0;
                        SurveyMaths.coord(45, extraOffset, ref offsetX, ref offsetY);
                        PointF insertP = new PointF((float)(insertPointF.X + offsetX),
                                            (float)(insertPointF.Y - offsetY));

                        if (isStacked)
                        {
                            offsetY = offsetX = 0;
                            SurveyMaths.coord(135, extraOffset / 2, ref offsetX, ref offsetY);
                            insertP.X += (float)offsetX;
                            insertP.Y -= (float)offsetY;
                        }

                        DrawingToolsEx.PathAddString(path2, attrs[y], fonts,
                                            fontKeys[y - 1], heights[y - 1], insertP, stringFormat);

                        DrawingToolsEx.DrawFillPath(g, path2, pen, insertP, 315);
                    }
                }

                // The point-number path is filled last, after the height and code paths.
                DrawingToolsEx.DrawFillPath(g, path, pen);
            }
            stringFormat.Dispose();
            fonts.Dispose();
        }

        /// <summary>
        /// DXF export: writes attribute text as DrawText entities on PTNO_, SPOT_ and CODE_
        /// prefixed layers, writes the point itself under PT_, and writes symbols as blocks or
        /// drawn geometry.
        /// </summary>
        public override void Draw(DXFManager dxf, GraphicsObject graphics, DrawControlManager dcm, int pen,  bool BitmapNotScreen)
        {
            if (!IsValid()) return;

            FontManager fonts = this.dac.GetApp().GetFontManager();
            float rotation = dcm.CurrentPlot.PlotTextRotation;

                   
            PointD point2D = GetPointD(0);
            float height = GetHeight(0, dcm.PgmSet.NULLHeightWorld);
            double x = point2D.X;
            double y = point2D.Y;
            // x and y become the transformed coordinates used for the polygon test, the point
            // output and non-file symbol inserts; text positions start from the untransformed
            // point.
            dcm.TransformPoint(ref x, ref y);

            double offsetX = 0;
            double offsetY = 0;
            bool dummy = false;
            // Uses the four-slot strings. dummy receives the text-point flag, and text points
            // export nothing here.
            var attrs = GetAttributeStrings(dcm, ref dummy, false);

            if (!dummy) { 

                // Direct file export takes every point; otherwise the transformed point must lie
                // inside the DXF manager's polygon.
                if (dcm.CurrentPlot.DXF_Export_To_File ||
                    dxf.ptinpoly(x, y))
                {
                    const int pointNoIdx = 0;
                    const int pointHeightIdx = 1;
                    const int pointCodeIdx = 2;

                    const int pointHeightAttrIdx = 1;
                    const int pointCodeAttrIdx = 3;
                    const int pointCodeCentreAttrIdx = 2;

                    bool[] flags = new bool[3];
                    double extraOffset = 0.0;
                    // Plot settings choose the cross and the attribute slots; layer attributes can
                    // then only turn them off.
                    bool drawCross = dcm.CurrentPlot.PointCross;
                    flags[pointNoIdx] = dcm.CurrentPlot.DXF_Point_Number;
                    flags[pointHeightIdx] = dcm.CurrentPlot.DXF_Point_Height;
                    flags[pointCodeIdx] = dcm.CurrentPlot.DXF_Point_Code;

                    if (PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_SYMBOL))
                        drawCross = false;
                    if (PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_PT_NO))
                        flags[pointNoIdx] = false;
                    if (PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_HEIGHT))
                        flags[pointHeightIdx] = false;
                    if (PlotAttributes(File_MCD.MC_Constants.LayerAttributeEnum.IS_POINT_CODE))
                        flags[pointCodeIdx] = false;

                    if (flags[pointNoIdx] || flags[pointHeightIdx] || flags[pointCodeIdx])
                    {

                        // Joined mode merges height and code into one string in slot 1 and drops
                        // the separate code text. Code-stacked mode only widens the spacing
                        // factors below.
                        bool isStacked = dcm.CurrentPlot.DXF_Point_Height_Joined &&
                                            flags[pointCodeIdx] && flags[pointHeightIdx] &&
                                            attrs[1].Length > 0 && attrs[3].Length > 0;

                        bool isCoordOffset = dcm.CurrentPlot.DXF_Point_Code_Stacked &&
                                            flags[pointCodeIdx] && flags[pointHeightIdx] &&
                                            attrs[1].Length > 0 && attrs[3].Length > 0;

                        if (isStacked)
                        {
                            attrs[1] = attrs[1] + " " + attrs[3];
                            flags[pointCodeIdx] = false;
                        }

                        float[] textHeights = dcm.PointAttributeTextHeightsPixels;
                        float[] attrsHeight = new float[3];

                        // In code-stacked mode, text heights are scaled by 1.1 instead of 0.7 and
                        // the number offset by 2.4 instead of 1.8; the centred-height factor is
                        // 1.4 either way.
                        float attrHeightsOffset = 0.7f;
                        if (isCoordOffset)
                            attrHeightsOffset = 1.1f;

                        float xOffsetNoHeightOrNoCode = 1.8f;
                        if (isCoordOffset)
                            xOffsetNoHeightOrNoCode = 2.4f;

                        float xOffsetHeightCentred = 1.4f;
                        if (isCoordOffset)
                            xOffsetHeightCentred = 1.4f;

                        float yCodeOffsetFactor = 1.3f;

                        for (int textNo = 0; textNo < attrsHeight.Length; textNo++)
                        {
                            // Each slot's offset height is the paper text height times the plot
                            // scale over MILLIMETRE_CONVERT, times the mode factor. For example,
                            // text 2.5 with a scale-to-convert ratio of 0.5 and factor 0.7 gives
                            // 0.875.
                            attrsHeight[textNo] = (float)((textHeights[textNo] * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT) * attrHeightsOffset);
                        }

                        // A millimetre font under key 1 is registered; in this method the font
                        // manager is used only to measure string widths.
                        if (flags[pointHeightIdx])
                        {
                            fonts.Set(pointHeightIdx, new FontAttributes(dcm.CurrentPlot.DXF_Attr_Style,
                                                                textHeights[pointHeightIdx], units: Base.GraphicsUnit.Millimeter));
                        }

                        var point = GetPointD(0);
                        var pointF = new PointW(point.X, point.Y);
                        // The number text starts along bearing 90 plus the plot rotation, at the
                        // number's offset height times 1.8 or 2.4, anchored centre-left.
                        SurveyMaths.coord(SurveyMaths.degrees(90 + rotation),
                                            attrsHeight[pointNoIdx] * xOffsetNoHeightOrNoCode,
                                            ref offsetX, ref offsetY);
                        offsetX += pointF.e;
                        offsetY += pointF.n;
                        // One DrawText is reused for the number, height, decimal part and code.
                        // SetBaseData and SetDisplayData re-aim it before each Draw, and its font
                        // name is replaced for each layer.
                        var entPoint = new DrawText(dac, offsetX, offsetY, attrs[pointNoIdx], textHeights[pointNoIdx],
                                                        0, "Center Left");
                        entPoint.FontName = dcm.CurrentPlot.DXF_Attr_Style;
                        entPoint.LockRotation = true;
                        // The number text is always built for reuse but written only when its flag
                        // is on, with rotation forced to 0 and LockRotation set.
                        if (flags[pointNoIdx])
                        {
                            entPoint.Invalidate(dac);
                            dxf.SetCurrentLayerPrefix("PTNO_");
                            entPoint.Rotation = 0;
                            // Each text kind asks the DXF manager for a style by its tag, passing
                            // the current font name in.
                            entPoint.FontName = dxf.GetPointAttributeTextStyle("PT", entPoint.FontName);
                            entPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);
                        }
                        if (flags[pointHeightIdx])
                        {
                            if (!String.IsNullOrEmpty(attrs[pointHeightAttrIdx]))
                            {
                                var pointHg = new PointW(pointF);
                                // Centred: the distance is 1.4 times the measured width, scaled by
                                // 25.4 and by the plot scale over MILLIMETRE_CONVERT, plus the
                                // height's offset height, along bearing 225 plus rotation. Without
                                // a graphics object only the offset height is used.
                                if (dcm.CurrentPlot.DXF_Point_Height_Centred)
                                {
                                    double offset = 0;
                                    if (graphics != null)
                                    {
                                        var txtSize = DrawingToolsEx.MeasureString(graphics, attrs[pointHeightAttrIdx], fonts, pointHeightIdx);
                                        offset = xOffsetHeightCentred * txtSize.Width
                                             * 25.4 * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT;
                                    }
                                    offset += attrsHeight[pointHeightIdx];

                                    SurveyMaths.coord(SurveyMaths.degrees(225 + rotation),
                                                        offset, ref offsetX, ref offsetY);
                                    pointHg.Move(offsetX, offsetY);
                                }
                                else
                                {
                                    // Non-centred: the text goes along bearing 45 plus rotation at
                                    // 1.4 times the offset height, then, when joined, a further
                                    // three quarters of it along 315 plus rotation.
                                    SurveyMaths.coord(SurveyMaths.degrees(45 + rotation),
                                        attrsHeight[pointHeightIdx] * xOffsetHeightCentred,
                                            ref offsetX, ref offsetY);
                                    pointHg.Move(offsetX, offsetY);

                                    if (isStacked)
                                    {
                                        var stackedOffset = attrsHeight[pointHeightIdx] * 0.75;
                                        SurveyMaths.coord(SurveyMaths.degrees(315 + rotation),
                                                            stackedOffset, ref offsetX, ref offsetY);
                                        pointHg.Move(offsetX, offsetY);
                                    }

                                    // When unjoined and measurable, the height's scaled width
                                    // feeds extraOffset, which is raised by 20% and later
                                    // positions the code. For example, width 4 and a code offset
                                    // height of 1 give a code distance of (4 × 1.2 + 1) × 1.3 =
                                    // 7.54.
                                    if ((graphics != null) && (!isStacked))
                                    {
                                        SizeF txtSize = DrawingToolsEx.MeasureString(graphics, attrs[pointHeightAttrIdx], fonts, pointHeightIdx);

                                        extraOffset += txtSize.Width * 25.4 * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT;
                                    }
                                    extraOffset *= 1.2;
                                }
                                
                                dxf.SetCurrentLayerPrefix("SPOT_");
                                entPoint.SetBaseData(dac, pointHg.e, pointHg.n, (double)textHeights[pointHeightIdx], 45);
                                entPoint.SetDisplayData(dac, MC_Constants.TextImageAnchorAttributeEnum.Middle_Center, attrs[pointHeightAttrIdx]);
                                entPoint.FontName = dxf.GetPointAttributeTextStyle("SPOT", entPoint.FontName);
                                entPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);
                                // The point record is written together with the height text, with
                                // zero elevation for 2D line types; a cross writes another one
                                // under PT_ below.
                                StoreDXFPoint(dxf, x, y, dcm.CurrentPlot.LineType2D ? 0 : height);
                            }
                            // In centred mode the decimal part is written as well. extraOffset is
                            // replaced by its scaled width times 1.6, so the code position follows
                            // the decimal text rather than the height.
                            if (dcm.CurrentPlot.DXF_Point_Height_Centred && !String.IsNullOrEmpty(attrs[pointCodeCentreAttrIdx]))
                            {
                                var pointC = new PointW(pointF);
                                if (dcm.CurrentPlot.DXF_Point_Height_Centred)
                                {
                                    if (graphics != null)
                                    {
                                        var txtSize = DrawingToolsEx.MeasureString(graphics, attrs[pointCodeCentreAttrIdx], fonts, pointHeightIdx);
                                        extraOffset = txtSize.Width * 25.4 * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT;
                                    }
                                    extraOffset *= 1.6f;

                                    SurveyMaths.coord(SurveyMaths.degrees(45 + rotation), attrsHeight[pointHeightIdx] * xOffsetHeightCentred,
                                                                            ref offsetX, ref offsetY);
                                    pointC.Move(offsetX, offsetY);
                                }

                                dxf.SetCurrentLayerPrefix("SPOT_");
                                entPoint.SetBaseData(dac, pointC.e, pointC.n, (double)textHeights[pointHeightIdx], 45);
                                entPoint.SetDisplayData(dac, MC_Constants.TextImageAnchorAttributeEnum.Middle_Center, attrs[pointCodeCentreAttrIdx]);
                                entPoint.FontName = dxf.GetPointAttributeTextStyle("SPOT", entPoint.FontName);
                                entPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);
                            }
                        }

                        // Code text lies along bearing 45 plus rotation, at extraOffset plus its
                        // offset height, times 1.3.
                        if (flags[pointCodeIdx] && !String.IsNullOrEmpty(attrs[pointCodeAttrIdx]))
                        {
                            var pointCode = new PointW(pointF);
                            extraOffset += attrsHeight[pointCodeIdx];
                            extraOffset *= yCodeOffsetFactor;

                            SurveyMaths.coord(SurveyMaths.degrees(45 + rotation), extraOffset, ref offsetX, ref offsetY);
                            pointCode.Move(offsetX, offsetY);

                            if (isStacked)
                            {
                                var stackedXOff = (attrsHeight[pointNoIdx] * 0.75);
                                SurveyMaths.coord(SurveyMaths.degrees(135 + rotation), stackedXOff, ref offsetX, ref offsetY);
                                pointCode.Move(offsetX, offsetY);
                            }

                            dxf.SetCurrentLayerPrefix("CODE_");
                            entPoint.SetBaseData(dac, pointCode.e, pointCode.n, (double)textHeights[pointCodeIdx], 45);
                            entPoint.SetDisplayData(dac, MC_Constants.TextImageAnchorAttributeEnum.Middle_Center, attrs[pointCodeAttrIdx]);
                            entPoint.FontName = dxf.GetPointAttributeTextStyle("CODE", entPoint.FontName);
                            entPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);
                        }
                        // The prefix is cleared after the text so the cross and symbol do not
                        // inherit SPOT_ or CODE_.
                        dxf.ClearCurrentLayerPrefix();
                    }

                    // In DGS MeltaDex-only mode the cross point is written only for codes that
                    // IsDGSPointCrossCode accepts.
                    if (drawCross)
                    {
                        if (dcm.IsDGSMeltaDexOnly)
                        {
                            if (MC_Constants.IsDGSPointCrossCode(Code))
                            {
                                dxf.SetCurrentLayerPrefix("PT_");
                                StoreDXFPoint(dxf, x, y, dcm.CurrentPlot.LineType2D ? 0 : height);
                            }
                        }
                        else
                        {

                            dxf.SetCurrentLayerPrefix("PT_");
                            StoreDXFPoint(dxf, x, y, dcm.CurrentPlot.LineType2D ? 0 : height);
                        }
                    }
                    dxf.ClearCurrentLayerPrefix();

                    // Symbols are 1-based on the entity and passed 0-based to SymbolInsert. File
                    // export inserts at the file point's stored east and north and skips points
                    // missing from the file; other exports use the transformed x, y.
                    if ((GetSymbol(0) > 0) && (dxf.PlotSettings.PointSymbol))
                    {
                        if (dxf.PlotSettings.DXF_Symbol_As_Block)
                        {
                            if (dxf.PlotSettings.DXF_Export_To_File)
                            {
                                MCfilept pt1 = mcdMng.GetFilePoint(GetPointNo(0));
                                if (pt1 != null)
                                {
                                    dxf.SymbolInsert(GetSymbol(0) - 1, Code, pt1.east, pt1.north);
                                }
                            }
                            else
                            {
                                dxf.SymbolInsert(GetSymbol(0) - 1, Code, x, y);
                            }
                        }
                        else
                        {
                            dac.SymMng.DrawPointSymbol(dxf, graphics, dcm, pen,
                                                        GetSymbol(0), GetPointNo(0), BitmapNotScreen);
                        }
                    }
                }
            }
            // This final clear runs for text points and points outside the polygon as well.
            dxf.ClearCurrentLayerPrefix();
        }
        /// <summary>
        /// With zero-based extents, the file point's stored east and north are written when that
        /// record exists; otherwise, or without that setting, the caller's x, y are used.
        /// </summary>
        private void StoreDXFPoint(DXFManager dxf, double x, double y, float h)
        {
            if (dxf.PlotSettings.DXF_Extents_Zero_Base)
            {
                MCfilept pt1 = mcdMng.GetFilePoint(GetPointNo(0));
                if (pt1 != null)
                {
                    dxf.DxfPoint(pt1.east, pt1.north, h);
                    return;
                }
            }
            dxf.DxfPoint(x, y, h);
        }
        /// <summary>
        /// Returns a key/value pair naming the first point number as Last.Point.
        /// </summary>
        public override string[] GetPostBackData()
        {
            uint[] pts = GetAllPointNos();
            return new string[] { "Last.Point", pts[0].ToString() };
        }
        #region Handle Members

        /// <summary>
        /// Handle count
        /// </summary>
        public override int HandleCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the handle point at the given number
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override PointD GetHandleD(int handleNumber)
        {
            // Handle numbers are 1-based, so handle 1 reads slot 0.
            return GetPointD(handleNumber - 1);
        }
        public override Base.Cursor GetHandleCursor(int handleNumber)
        {
            // Handle 1 shows a hand cursor; any other number shows a cross.
            if (handleNumber == 1)
            {
                return Base.Platform.GetCursor(Base.CursorType.Hand);
            }

            return Base.Platform.GetCursor(Base.CursorType.Cross);
        }

        public override uint[] GetEndPointNos() { return new uint[] { GetPointNo(0) }; }


        /// <summary>
        /// Builds display strings for point number, height and code. Shrink gives three slots with
        /// the code at 2; otherwise there are four slots, the code is at 3, and slot 2 receives the
        /// height's decimal part when the height is split. An invalid height leaves slot 1 empty,
        /// and a missing file point leaves every slot empty.
        /// </summary>
        private string[] GetAttributeStrings(DrawControlManager dcm, ref bool isText, bool shrink)
        {
            string[] attrs;
            int codeIndex = 2;
            if (shrink)
            {
                attrs = new string[] { "", "", "" };
            }
            else
            {
                attrs = new string[] { "", "", "", "" };
                codeIndex = 3;
            }

            uint pointNo = GetPointNo(0);
            // Point number 0 means no file record: the entity's own height and Code are used, and
            // isText is left unchanged.
            if (pointNo == 0)
            {
                attrs[0] = dcm.PgmSet.IntegerText(pointNo);
                float height = GetHeight(0, dcm.PgmSet.NULLHeightWorld);
                if (PgmSet.HeightValid((double)height))
                {
                    attrs[1] = dcm.PgmSet.NumberText(dcm.PgmSet.ConvertDistanceToUser(height), dcm.PointHeightDecimals);
                }
                attrs[codeIndex] = Code;
            }
            else
            {
                // Otherwise number, height and code come from the file point, and only this path
                // can report a text point.
                MCfilept pt1 = mcdMng.GetFilePoint(pointNo);
                if (pt1 != null)
                {
                    attrs[0] = dcm.PgmSet.IntegerText(pt1.ptno);
                    if (dcm.PgmSet.HeightValid((double)pt1.height))
                        attrs[1] = dcm.PgmSet.NumberText(dcm.PgmSet.ConvertDistanceToUser(pt1.height), dcm.PointHeightDecimals);
                    attrs[codeIndex] = pt1.code;
                    isText = dcm.PgmSet.IsTextPoint(attrs[codeIndex]);
                }
            }

            // Centred heights in four-slot form are split at the decimal point. For example,
            // 123.45 gives 123 and 45, 123. gives 123 and an empty slot 2, and a string without a
            // decimal point stays whole.
            if (attrs[1].Length > 1 && !shrink && dcm.PointHeightCentred)
            {
                int pos = dcm.PgmSet.DecimalPointPosition(attrs[1]);
                if (pos > -1)
                {
                    if (attrs[1].Length > pos + 1)
                    {
                        attrs[2] = attrs[1].Substring(pos + 1);
                    }
                    attrs[1] = attrs[1].Substring(0, pos);
                }
            }
            return attrs;
        }


        /// <summary>
        /// Returns true if the point is within the current viewport
        /// </summary>
        /// <returns></returns>
        public override bool InCurrentViewPort(DrawControlManager dcm)
        {
            // Without a valid viewport polygon every point counts as visible; a null point counts
            // as outside.
            if (!dcm.IsViewPortPolygonValid)
                return true;

            PointD point = GetPointD(0);
            return (point != null) && GeometryTools.PointsInRectangle(dcm.ViewPortPolygonSides, point); ;
        }

        public override bool InCurrentViewPort(WorldPoint[] polygonSides, bool BitmapNotScreen)
        {
            // Unlike the other overload, this one tests the file point record and treats a missing
            // record as visible.
            MCfilept point = mcdMng.GetFilePoint(GetPointNo(0));
            return (point == null) || GeometryTools.PointsInRectangle(polygonSides, point);
        }

        /// <summary>
        /// Returns true if the rectangle passed in contains the point.
        /// </summary>
        /// <param name="rectangle">The screen rectangle to test against.</param>
        /// <param name="poly">The world polygon of the screen rectangle to test against.</param>
        /// <returns></returns>
        public override bool IntersectsWith(Base.Drawing.Rectangle rectangle, WorldPoint[] poly)
        {

            // The world point is converted to screen pixels through the drawing area's DcmMng
            // before the containment test.
            if (!IsValid()) return false;

            PointI point = dac.DcmMng.WorldToScreen(GetPointD(0));
            return rectangle.Contains(point.X, point.Y);
        }
        /// <summary>
        /// Distance from given point
        /// </summary>
        /// <param name="here"></param>
        /// <returns></returns>
        public override double GetDistanceFrom(PointD here)
        {
            return here.Length(GetPointD(Tool.POINT));
        }

        /// <summary>
        /// Check for point numbers if necessary
        /// </summary>
        /// <param name="pointno"></param>
        /// <returns></returns>
        public override bool ContainsPoint(uint pointno)
        {
            // Matches on the single stored point number; end-point checks use the same test.
            return GetPointNo(0) == pointno;
        }
        public override  bool ContainsEndPoint(uint pointno)
        {
            return ContainsPoint(pointno);
        }

        public override void MoveHandleTo(PointD point, int handleNumber)
        {
            // Replaces the point at handleNumber - 1 and recomputes the entity.
            AddPoint(handleNumber - 1, point);
            Invalidate();
        }
        #endregion

        /// <summary>
        /// Create a copy of this object
        /// </summary>
        /// <returns></returns>
        public override Entity Clone()
        {
            // Starts from a point at (0,0), into which base.CopyTo then copies this entity's data.
            DrawPoint clone = new DrawPoint();
            base.CopyTo(clone);
            // The clone gets an id of its own.
            clone.SetId(dac);
            return clone;
        }


        /// <summary>
        /// Puts startpnt in slot 0 and recomputes; every constructor except the copy constructor
        /// places the point through here.
        /// </summary>
        protected void Invalidate(PointD startpnt)
        {
            AddPoint(0, startpnt);
            Invalidate();
        }

        /// <summary>
        /// Adds nothing to the base copy, since DrawPoint declares no fields of its own.
        /// </summary>
        public override void CopyTo(Entity entityin)
        {
            base.CopyTo(entityin);
        }
    }
}
