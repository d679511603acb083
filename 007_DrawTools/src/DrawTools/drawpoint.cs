/*
 * Represents a single surveyed point and renders it to the screen, to plots and to DXF output.
 * Each constructor attaches the point to its parent control and then stores one coordinate at
 * index 0 through Invalidate(PointD); the copy constructor instead copies from another point. The
 * screen Draw chooses between a symbol, a point cross or neither, then passes the labels to
 * DrawAttributes for the screen or PlotAttributes for plots. GetAttributeStrings supplies those
 * labels, reading number, height and code from the MCD file record, or from the entity itself when
 * the point number is 0. The DXF Draw reuses one DrawText to write number, height, fraction and
 * code on prefixed layers, then writes the point and its symbol.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Base;
using Base.Drawing;
using JaltaRa;
using File_MCD;

namespace DrawTools
{
    /// <summary>
	/// A single point 
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
	public class DrawPoint : Entity
	{
        /// <summary>
        /// Stores the origin at index 0 without attaching a parent; Clone starts from here and then
        /// copies the source's state over it.
        /// </summary>
        public DrawPoint()
        { 
            PointD startpnt = new PointD(0L, 0L);

            Invalidate(startpnt);
        }

        /// <summary>
        /// Settings attaches the parent before the point is stored. Contour is off and symbol 0 is
        /// passed.
        /// </summary>
        public DrawPoint(DrawAreaControl parent, double x, double y, float z, string codein)
        {
            this.Settings(parent);

            this.Contourable = false;

            NewDrawPoint(parent, x, y, z, codein, 0);
        }

        /// <summary>
        /// Like the previous overload, but with the caller's contour flag and symbol number.
        /// </summary>
        public DrawPoint(DrawAreaControl parent, double x, double y, float z, bool contour, int symbol, string codein)
        {
            this.Settings(parent);

            this.Contourable = contour;

            NewDrawPoint(parent, x, y, z, codein, symbol);
        }

        /// <summary>
        /// Also hands explicit layer and MCD managers to Settings, instead of passing only the
        /// parent.
        /// </summary>
        public DrawPoint(DrawAreaControl parent, LayerManager parentLayerMng, MCDManager parentMcdMng, double x, double y, float z, bool contour, int symbol, string codein)
        {
            this.Settings(parent, parentLayerMng, parentMcdMng);

            this.Contourable = contour;

            NewDrawPoint(parent, x, y, z, codein, symbol);
        }

        /// <summary>
        /// Initialize runs before data.CopyTo(this), so the copy lands on a freshly initialised
        /// entity; Invalidate then refreshes it with the copied point.
        /// </summary>
        public DrawPoint(DrawAreaControl parent, DrawPoint data)
        {
            this.Settings(parent);
            
            this.Initialize();

            data.CopyTo(this);
            
            this.Invalidate();
        }

        /// <summary>
        /// Appends the point number stored at index 0 to the base text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + this.GetPointNo(0);
        }
 
        /// <summary>
        /// Screen-coordinate overload: x1 and y1 are pixels converted to world through
        /// DcmMng.ScreenToWorldD. z1 becomes height 0, with the program's NULL world height passed
        /// alongside.
        /// </summary>
        public void NewDrawPoint(DrawAreaControl dacParent, int x1, int y1, int z1, string codein, int sym)
        {
            this.SetHeight(0, z1, dacParent.App.PgmSet.NULLHeightWorld);
            this.SetCode(codein);

            this.Invalidate(dacParent.DcmMng.ScreenToWorldD(x1, y1));
        }

        /// <summary>
        /// World-coordinate overload: x1 and y1 are stored as given.
        /// </summary>
        public void NewDrawPoint(DrawAreaControl dacParent, double x1, double y1, float z1, string codein, int sym)
        {
            this.SetHeight(0, z1, dacParent.App.PgmSet.NULLHeightWorld);
            this.SetCode(codein);

            this.Invalidate(new PointD(x1, y1));
        }

        /// <summary>
        /// Screen and plot rendering: invalid points and thumbnail views draw nothing. Otherwise a
        /// symbol, a cross or neither is drawn, followed by the labels.
        /// </summary>
        public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen )
        {
            if (!IsValid()) { return; }
            if (dcm.ThumbNailView) { return; }

            bool isText = false;
            // With shrink false the array has four slots and the code sits at index 3, leaving
            // index 2 for the height's decimal part; with shrink true the code sits at index 2. In
            // both forms the code is the last slot.
            String[] attrs = GetAttributeStrings(dcm, ref isText, !dcm.PlotActive);

            bool symbolused = false;
            bool textused = false;

            // Symbol 0 means none. A positive symbol is drawn only when symbols are enabled for
            // this view and the point is not a temporary entry.
            int symbol = GetSymbol(0);

            if ((symbol > 0) && dcm.PlotOrDrawSymbol && (!TemporaryEntry))
            {
                // Both flags take DrawPointSymbol's result, so a drawn symbol suppresses the cross
                // below.
                textused = symbolused = this.dac.SymMng.DrawPointSymbol(null, g, dcm, pen, symbol, GetPointNo(0), BitmapNotScreen);
            }

            if (!symbolused)
            {
                bool useCross = false;

                // Text points (isText, decided by IsTextPoint on the code) get a size-1 cross only
                // on screen, and only when the Draw2dCross view setting is on; plots never show
                // it.
                if (isText || textused)
                {
                    if (!dcm.PlotActive && (!isText || dcm.PgmSet.GetViewSettings.Draw2dCross))
                    {
                        DrawingToolsEx.DrawPointCross(g, dcm, pen, GetPointD(0), 1, BitmapNotScreen);
                    }
                }
                else
                {
                    // Ordinary points defer to PlotOrDrawPointCross, passing the height and the
                    // last attribute slot, which holds the code in either array size.
                    useCross = dcm.PlotOrDrawPointCross(GetHeight(0, dcm.PgmSet.NULLHeightWorld), attrs[attrs.Length - 1]);
                }

                // The layer's NoPlotPointCross attribute overrides that decision.
                if ((useCross) && (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointCross)))
                {
                    useCross = false;
                }

                // Temporary entries always get a cross: half of PointCrossHeight normally, or
                // CrossHairInPixels on screen.
                if ((useCross || TemporaryEntry))
                {
                    // draws point cross
                    float d = (float)dcm.PointCrossHeight / 2;

                    if (TemporaryEntry && !dcm.PlotActive)
                    {
                        d = (float)dcm.CrossHairInPixels;
                    }

                    DrawingToolsEx.DrawPointCross(g, dcm, pen, GetPointD(0), d, BitmapNotScreen);
                }
            }

            // draws labelling attributes

            if ((!this.TemporaryEntry)
                && (!isText))
            {
                // Slot 0 is the number, 1 the height and 2 the code; the layer's NoPlot attributes
                // then switch individual labels off.
                bool[] flags = dcm.PointAttributeDisplayFlags;

                if (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointNo))
                {
                    flags[0] = false;
                }
                if (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointHeight))
                {
                    flags[1] = false;
                }
                if (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointCode))
                {
                    flags[2] = false;
                }

				// In DGS mode, slot 0 is turned back on when attribute or coordinate drawing is on
				// in AppManager, because DrawAttributes prints coordinates in that slot.
				if ( dcm.IsDGS && !flags[0] )
				{
					if ( (DrawTools.App.AppManager.IsPointDrawAttributesOn) || (DrawTools.App.AppManager.IsPointDrawCoordsOn) )
					{
						flags[0] = true;
					}
				}

                if ((flags[0]) || (flags[1]) || (flags[2]))
                {
                    PointD coords = this.GetPointD(0);
                    // A new PointD is built first, so RotateWorldCoordinates, which changes X and
                    // Y by reference, acts on that object and not on the one GetPointD returned.
                    if (g.IsDrawRotateWorld)
                    {
                        coords = new PointD(coords);
                        g.RotateWorldCoordinates(ref coords.X, ref coords.Y);
                    }
                    // Plots place labels from device coordinates through PlotAttributes; the
                    // screen path uses screen or bitmap coordinates through DrawAttributes.
                    if (dcm.PlotActive)
                    {                        
                        this.PlotAttributes(g, dcm, pen, flags, dcm.WorldToDeviceF2(coords.X, coords.Y), attrs);
                    }
                    else
                    {
                        this.DrawAttributes(g, dcm, pen, flags, dcm.WorldToScreenOrBitmapF2(coords.X, coords.Y, BitmapNotScreen, false), attrs);                      
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Draws up to three labels as a column starting right of and above insertPointF. flags and
        /// attrs are read by the same index i, one entry per height in PointAttributeTextHeights.
        /// </summary>
        private void DrawAttributes(GraphicsObject g, DrawControlManager dcm,
            int pen, bool[] flags, Base.Drawing.PointF insertPointF, string[] attrs)
        {
            if (!this.IsValid())
            {
                return;
            }

            string[] fonts = dcm.PointAttributeFontNames;
            float[] heights = dcm.PointAttributeTextHeights;

            float[] moves = new float[3];
            float[] pixelHeights = new float[3];
            int[] fontRef = new int[3];


            FontManager fontManager = dac.GetApp().GetFontManager();

            // Fonts are registered at keys 101 upward. A slot reuses the previous key when its
            // pixel height and font name (case-insensitive) match the previous slot. Example:
            // pixel heights 12, 12, 10 in one font give keys 101, 101, 102.
            int key = 100;  // starting point for non drawing element fonts

            float lastHeight = -1;
            string lastName = "";

            for (int i = 0; i < heights.Length; i++)
            {
                // Paper heights are converted to pixels before comparing, so two different paper
                // heights share a font when they give the same pixel height.
                pixelHeights[i] = dcm.GetPixelsForPaperHeight(heights[i], true);
                if ((!SurveyMaths.isequal(pixelHeights[i], lastHeight)) ||
                    (String.Compare(fonts[i], lastName, StringComparison.OrdinalIgnoreCase) != 0))
                {
                    key++;
                    fontManager.Set(key, new FontAttributes(
                        fonts[i], pixelHeights[i],
                        (Selected ? Base.Drawing.FontStyle.Bold : 0)));
                }
                fontRef[i] = key;

                lastHeight = pixelHeights[i];
                lastName = fonts[i];
            }

            float factor = 0; // for text height
            float move = 0; // for previous length, with eof fractions
            float lastheight = 0;

            bool first = true;
            for (int i = 0; i < heights.Length; i++)
            {
                float height = pixelHeights[i];

                // Each label's indent step is a quarter of its pixel height, and its line step
                // base is three quarters.
                moves[i] = height * 0.25f;
                factor = height * 0.75f;

                if (first)
                {
                    move = 0;
                }
                else
                {
                    // The horizontal offset only grows, by the current label's quarter height,
                    // each time a label is smaller than the one before, whether or not either
                    // label is drawn. Example: heights 12, 8, 8 give offsets 0, 2, 2.
                    if (height < lastheight)
                    {
                        move = move + moves[i];
                    }
                }
                lastheight = height;

                // The first slot shifts the start right by three quarters of its height and
                // reduces Y by the same amount.
                if (first)
                {
                    insertPointF.X += factor;
                    insertPointF.Y -= factor;
                }

                if (flags[i] && (!String.IsNullOrEmpty(attrs[i])) && attrs[i].Length > 0)
                {
                    try
                    {
                        string attr = attrs[i];

                        // With coordinate drawing on, slot 0 shows X and Y rounded to one decimal,
                        // e.g. "1234.5, 678.9". The point number is kept in front only when
                        // attribute drawing is also on.
                        if ((i == 0) && DrawTools.App.AppManager.IsPointDrawCoordsOn)
                        {
                            PointD coord = GetPointD(0);
                            attr = ((DrawTools.App.AppManager.IsPointDrawAttributesOn) ? attr + " " : "") +
                                string.Format("{0:0.0}, {1:0.0}",
                                    System.Math.Round(coord.X, 1),
                                    System.Math.Round(coord.Y, 1));
                        }

                        DrawingToolsEx.DrawText(g, attr, fontManager, fontRef[i], pen, height,
                            insertPointF.X + move, insertPointF.Y, false);
                    }
                    catch
                    {
                    }

                    // Only drawn labels move the next one down, by 1.5 × factor, e.g. 13.5 pixels
                    // after a 12-pixel label.
                    insertPointF.Y += factor * 1.5f;
                }

                first = false;
            }

            fontManager.Dispose();

            return;
        }

        /// <summary>
        /// Builds plot labels as graphics paths around the device insert point. attrs here has four
        /// slots (number, height, fraction, code), while flags, fonts and heights have three, so
        /// the fraction and code paths use attrIndex - 1 for font and height.
        /// </summary>
        private void PlotAttributes(GraphicsObject g, DrawControlManager dcm,
            int pen, bool[] flags, Base.Drawing.PointF startInsertPointF, string[] attrs)
        {
            if (!this.IsValid())
            {
                return;
            }

            double xlen, ylen;
            double maxTextLength = 0;

            float angleOffset = dcm.CurrentPlot.PlotTextRotation;
            Base.Drawing.PointF nextLinePointF = new Base.Drawing.PointF(
                startInsertPointF.X, startInsertPointF.Y);

            Base.Drawing.StringFormat drawFormat = Platform.GetStringFormat(true);
            drawFormat.Alignment = Base.Drawing.StringAlignment.Near;
            drawFormat.LineAlignment = Base.Drawing.StringAlignment.Center;

            string[] fonts = dcm.PointAttributeFontNames;
            float[] heights = dcm.PointAttributeTextHeightsPixels;

            float[] factors = new float[3];
            int[] fontRef = new int[3];


            FontManager fontManager = dac.GetApp().GetFontManager();

            int key = 100;  // starting point for non drawing element fonts

            float lastHeight = -1;
            string lastName = "";

            // Fonts are registered only for flagged slots, from key 101 upward, reusing the key
            // when height and name match the last flagged slot; unflagged slots leave fontRef at
            // 0.
            for (int i = 0; i < heights.Length; i++)
            {
                if (flags[i])
                {
                    if ((!SurveyMaths.isequal(heights[i], lastHeight)) ||
                        (String.Compare(fonts[i], lastName, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        key++;

                        fontManager.Set(key, new FontAttributes(
                                 fonts[i], heights[i], Base.GraphicsUnit.Inch));
                    }
                    fontRef[i] = key;

                    lastHeight = heights[i];
                    lastName = fonts[i];
                }
            }

            int pointIndex = 0;
            int heightIndex = 1;
            int codeIndex = 2;

            int attrIndex = 0;

            // The stacked layout needs the stacked setting, both the height and code flags, and
            // non-empty height (slot 1) and code (slot 3) text.
            bool stack = (dcm.CurrentPlot.DXF_Point_Code_Stacked
                    && flags[codeIndex] && flags[heightIndex]
                    && attrs[1].Length > 0 && attrs[3].Length > 0);


            float textHeight = (float)heights[attrIndex] * 1f; // height in file is always inches 0.25f;

            // The leader length is the number's height when stacked, and half of it otherwise.
            double controlLineLength = 0;
            if (stack)
            {
                controlLineLength = textHeight;
            }
            else
            {
                controlLineLength = textHeight / 2;
            }

            // The number starts half a text height right of the point, or a full height when
            // stacked. nextLinePointF keeps the unshifted point as the origin for the other
            // labels.
            startInsertPointF.X += (float)(textHeight / 2);

            if (stack)
            {
                startInsertPointF.X += (float)(textHeight / 2);
            }

            using (GraphicsPathObject path = Platform.GetGraphicsPath())
            {
                if (flags[pointIndex] && attrs[attrIndex].Length > 0)
                {
                    DrawingToolsEx.PathAddString(path,
                        attrs[attrIndex],
                        fontManager, fontRef[attrIndex], heights[attrIndex],
                        startInsertPointF);

                    startInsertPointF.Y += textHeight;
                }

                // attrIndex steps to 1 (height), 2 (fraction) and 3 (code) on every path through
                // the branches below.
                attrIndex++;
                if (flags[heightIndex])
                {
                    if (attrs[attrIndex].Length > 0)
                    {
                        using (GraphicsPathObject path1 = Platform.GetGraphicsPath())
                        {
                            Base.Drawing.PointF lineToPointF;

                            // Centred height: placed from the point by 1.2 × its measured width,
                            // with angle 315 - 90 passed to SurveyMaths.coord and the y part
                            // subtracted.
                            if (dcm.CurrentPlot.DXF_Point_Height_Centred)
                            {
                                // under X Y, horizontal under point number
                                var s1 = DrawingToolsEx.MeasureString(g, attrs[heightIndex], fontManager, fontRef[attrIndex]);
                                
								double centredTextLength = (double)s1.Width;
                                centredTextLength = centredTextLength * 1.2;

                                xlen = ylen = 0;
                                SurveyMaths.coord(315d - 90d, centredTextLength, ref xlen, ref ylen);

                                lineToPointF = new Base.Drawing.PointF((float)(nextLinePointF.X + xlen), (float)(nextLinePointF.Y - ylen));

                                DrawingToolsEx.PathAddString(path1,
                                    attrs[attrIndex],
                                    fontManager, fontRef[attrIndex], heights[attrIndex],
                                    lineToPointF, drawFormat);
                            }
                            else
                            {
                                // small letters in X Y, height in file is always inches 0.25f;

                                var s1 = DrawingToolsEx.MeasureString(g, attrs[heightIndex], fontManager, fontRef[attrIndex]);
                                // Non-centred: the measured width, × 1.15, is kept in
                                // maxTextLength so the code can be pushed past the height text.
                                maxTextLength += (double)s1.Width;
                                maxTextLength = maxTextLength * 1.15;

                                xlen = ylen = 0;
                                // The height sits controlLineLength from the point at angle 45;
                                // when stacked, it is moved a further half of that length at angle
                                // 315.
                                SurveyMaths.coord(45, controlLineLength, ref xlen, ref ylen);

                                lineToPointF = new Base.Drawing.PointF((float)(nextLinePointF.X + xlen), (float)(nextLinePointF.Y - ylen));

                                if (stack)
                                {
                                    xlen = ylen = 0;
                                    SurveyMaths.coord(45 + 270, controlLineLength / 2, ref xlen, ref ylen);
                                    lineToPointF.X += (float)xlen;
                                    lineToPointF.Y -= (float)ylen;
                                }

                                DrawingToolsEx.PathAddString(path1,
                                    attrs[attrIndex],
                                    fontManager, fontRef[attrIndex], heights[attrIndex],
                                    lineToPointF, drawFormat);
                            }

                            // Each sub-path is filled at once with its own anchor point and angle
                            // 315.
                            DrawingToolsEx.DrawFillPath(g, path1, pen, lineToPointF, 225 + 90);
                        }
                    }

                    attrIndex++;

                    // The fraction is output only under the plot's centred-height setting, and
                    // only when GetAttributeStrings filled slot 2.
                    if ((attrs[attrIndex].Length > 0) && dcm.CurrentPlot.DXF_Point_Height_Centred)
                    {
                        // fractions right of height, height in file is always inches 0.25f;

                        using (GraphicsPathObject path1 = Platform.GetGraphicsPath())
                        {
                            var s1 = DrawingToolsEx.MeasureString(g, attrs[attrIndex], fontManager, fontRef[attrIndex - 1]);
                            // Its width is added to maxTextLength before the whole is scaled by
                            // 1.2.
                            maxTextLength += (double)s1.Width;

                            maxTextLength = maxTextLength * 1.2;

                            xlen = ylen = 0;
                            SurveyMaths.coord(45, textHeight / 2, ref xlen, ref ylen);

                            Base.Drawing.PointF lineToPointF = new Base.Drawing.PointF((float)(nextLinePointF.X + xlen), (float)(nextLinePointF.Y - ylen));

                            DrawingToolsEx.PathAddString(path1,
                                attrs[attrIndex],
                                fontManager, fontRef[attrIndex - 1], heights[attrIndex - 1],
                                lineToPointF, drawFormat);

                            DrawingToolsEx.DrawFillPath(g, path1, pen, lineToPointF, 225 + 90);
                        }
                    }

                }
                else
                {
                    // With the height off, attrIndex still skips the fraction slot, so the code is
                    // read from slot 3.
                    attrIndex++;
                }

                attrIndex++;
                if (flags[codeIndex] && attrs[attrIndex].Length > 0)
                {
                    // code right of height and point, fractions if code > numbers, height in file is always inches 0.25f;

                    using (GraphicsPathObject path1 = Platform.GetGraphicsPath())
                    {
                        // Unstacked, the code is pushed out by the accumulated text widths.
                        // Example: textHeight 10 gives 5; a height text 20 wide with no fraction
                        // gives maxTextLength 23, so the code sits 28 along angle 45.
                        if (!stack)
                        {
                            controlLineLength += maxTextLength;
                        }

                        xlen = ylen = 0;
                        SurveyMaths.coord(45, controlLineLength, ref xlen, ref ylen);

                        Base.Drawing.PointF lineToPointF = new Base.Drawing.PointF(
                            (float)(nextLinePointF.X + xlen), (float)(nextLinePointF.Y - ylen));

                        // Stacked, the code goes controlLineLength along 45 and is then shifted
                        // half that along angle 135, the reverse of the height's 315 shift.
                        if (stack)
                        {
                            xlen = ylen = 0;
                            SurveyMaths.coord(225 - 90, controlLineLength / 2, ref xlen, ref ylen);
                            lineToPointF.X += (float)xlen;
                            lineToPointF.Y -= (float)ylen;
                        }

                        DrawingToolsEx.PathAddString(path1,
                            attrs[attrIndex],
                            fontManager, fontRef[attrIndex - 1], heights[attrIndex - 1],
                            lineToPointF, drawFormat);

                        DrawingToolsEx.DrawFillPath(g, path1, pen, lineToPointF, 225 + 90);
                    }
                }

                // The number path is filled last, without an anchor or angle.
                DrawingToolsEx.DrawFillPath(g, path, pen);
            }

            drawFormat.Dispose();
            fontManager.Dispose();

            return;
        }
 
       /// <summary>
       /// DXF output: writes number, height, fraction and code as DrawText entities on prefixed
       /// layers, then the point and its symbol. Text positions come from the untransformed world
       /// point, while the stored point and the non-file symbol insert use the transformed px and
       /// py.
       /// </summary>
       public override void Draw(DXFManager dxf, GraphicsObject graphics, DrawControlManager dcm, int pen, bool BitmapNotScreen)
   		{
            if (!IsValid()) { return; }
  
            FontManager fontManager = dac.GetApp().GetFontManager();
            float angleOffset = dcm.CurrentPlot.PlotTextRotation;

            PointD coords = this.GetPointD(0);
            float height = this.GetHeight(0, dcm.PgmSet.NULLHeightWorld);
            
            // setup for point and number XY mapped stuff

            double px = coords.X;
            double py = coords.Y;
            // Only px and py are transformed; they drive the clip test, the stored DXF point and
            // the non-file symbol insert.
            dcm.TransformPoint(ref px, ref py);

            double xlen = 0;
            double ylen = 0;

            bool isText = false;
            // Four-slot form: 0 number, 1 height (integer part if split), 2 fraction, 3 code.
            string[] attrs = GetAttributeStrings(dcm, ref isText, false);

            if (!isText)
            {      
                // Outside the plot polygon nothing is written, unless the output goes to a file.
                if (dcm.CurrentPlot.DXF_Export_To_File || dxf.ptinpoly(px, py))
                {
                    int pointIndex = 0;
                    int heightIndex = 1;
                    int codeIndex = 2;

                    // attrs indices are offset from flags indices: flags 1 and 2 pair with attrs 1
                    // and 3, and the fraction has no flag of its own.
                    int attrIndex = 1;
                    int fractionAttrIndex = 2;
                    int codeAttrIndex = 3;

                    // The point cross comes from the plot setting and the label flags from the DXF
                    // settings; the layer's NoPlot attributes can switch each of them off below.
                    bool plotAttr = dcm.CurrentPlot.PointCross;

                    bool[] flags = new bool[3];
                    double maxTextLength = 0;

                    flags[pointIndex] = dcm.CurrentPlot.DXF_Point_Number;
                    flags[heightIndex] = dcm.CurrentPlot.DXF_Point_Height;
                    flags[codeIndex] = dcm.CurrentPlot.DXF_Point_Code;

                    if (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointCross))
                    {
                        plotAttr = false;
                    }
                    if (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointNo))
                    {
                        flags[pointIndex] = false;
                    }
                    if (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointHeight))
                    {
                        flags[heightIndex] = false;
                    }
                    if (PlotAttributes(MC_Constants.LayerAttributeEnum.NoPlotPointCode))
                    {
                        flags[codeIndex] = false;
                    }

                    if (flags[pointIndex] || flags[heightIndex] || flags[codeIndex])
                    {
                        // Joined and stacked share the same preconditions: height and code both
                        // flagged and both non-empty.
                        bool joined = (dcm.CurrentPlot.DXF_Point_Height_Joined
                            && flags[codeIndex] && flags[heightIndex]
                            && attrs[attrIndex].Length > 0 && attrs[codeAttrIndex].Length > 0);

                        bool stack = (dcm.CurrentPlot.DXF_Point_Code_Stacked
                            && flags[codeIndex] && flags[heightIndex]
                            && attrs[attrIndex].Length > 0 && attrs[codeAttrIndex].Length > 0);

                        if (joined)
                        {
                            // Joining appends the code to the height text, e.g. "12.34" and "MH"
                            // give "12.34 MH", and clears the code flag so the code is not written
                            // again.
                            attrs[attrIndex] = attrs[attrIndex] + ' ' + attrs[codeAttrIndex];
                            flags[codeIndex] = false;
                        }

                        float[] dxfHeights = dcm.PointAttributeTextHeightsPixels;
                        float[] factors = new float[3];

                        // Stacking lengthens the offsets: height factor 1.1 instead of 0.7, and
                        // point factor 2.4 instead of 1.8.
                        float heightFactor = 0.7f;
                        if (stack)
                        {
                            heightFactor = 1.1f;
                        }

                        float pointFactor = 1.8f;
                        if (stack)
                        {
                            pointFactor = 2.4f;
                        }

                        float fractionFactor = 1.4f;
                        if (stack)
                        {
                            fractionFactor = 1.4f;
                        }

                        float defaultHeight = 1.3f;

                        for (int i = 0; i < factors.Length; i++)
                        {
                            // Each factor is a slot's pixel text height × PlotTextScaleInput /
                            // MILLIMETRE_CONVERT × heightFactor; it sizes the offsets below.
                            factors[i] = (float)(dxfHeights[i] * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT) * heightFactor;
                        }

                        if (flags[heightIndex])
                        {
                            // A font at key 1 exists only when the height is flagged; it is used
                            // only to measure height and fraction widths.
                            fontManager.Set(heightIndex, new FontAttributes(
                                dcm.CurrentPlot.DXF_Attr_Style, dxfHeights[heightIndex], Base.GraphicsUnit.Millimeter));
                        }

                        PointD coords1 = this.GetPointD(0);
                        PointW northEastPointItem = new PointW(coords1.X, coords1.Y);

                        // The number is offset factors[0] × pointFactor at angle 90 + angleOffset,
                        // then added to the point's east and north.
                        SurveyMaths.coord(SurveyMaths.degrees(90 + angleOffset), factors[pointIndex] * pointFactor, ref xlen, ref ylen);
                        xlen += northEastPointItem.e;
                        ylen += northEastPointItem.n;

                        // One DrawText is reused for every label. Later blocks move it with
                        // SetBaseData and change its text with SetDisplayData, so it is created
                        // even when the number is off.
                        DrawText dtPoint = new DrawText(dac, xlen, ylen, attrs[pointIndex], dxfHeights[pointIndex], 0, "Center Left");

                        dtPoint.FontName = dcm.CurrentPlot.DXF_Attr_Style;
                        dtPoint.LockRotation = true;

                        if (flags[pointIndex])
                        {
                            dtPoint.Invalidate(dac);
                            // Layer prefix and style name are set per label kind: PTNO_ with "PT"
                            // here, SPOT_ with "SPOT" for height and fraction, and CODE_ with
                            // "CODE" for the code.
                            dxf.SetCurrentLayerPrefix("PTNO_");
                            dtPoint.Rotation = 0;
                            dtPoint.FontName = dxf.GetPointAttributeTextStyle("PT", dtPoint.FontName);
                            dtPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);
                        }

                        if (flags[heightIndex])
                        {
                            if (!String.IsNullOrEmpty(attrs[attrIndex]))
                            {
                                PointW lineToPointE = new PointW(northEastPointItem);

                                if (dcm.CurrentPlot.DXF_Point_Height_Centred)
                                {
                                    // point height centred

                                    double attrTextLength = 0;
                                    // Widths need a graphics object; with graphics null they count
                                    // as 0, and only the factors set the offsets.
                                    if (graphics != null)
                                    {
                                        var s1 = DrawingToolsEx.MeasureString(graphics, attrs[attrIndex], fontManager, heightIndex);
                                        // The measured width is scaled by 1.3, by 25.4 and by the
                                        // plot text scale, then divided by MILLIMETRE_CONVERT.
                                        attrTextLength = defaultHeight * ((double)s1.Width) * 25.4 * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT;
                                    }
                                    attrTextLength = attrTextLength + factors[heightIndex];

                                    // A centred height goes at angle 225 + angleOffset, at a
                                    // distance of its scaled width plus its factor.
                                    SurveyMaths.coord(SurveyMaths.degrees(225 + angleOffset), attrTextLength, ref xlen, ref ylen);
                                    lineToPointE.Move(xlen, ylen);
                                }
                                else
                                {
                                    // fraction
 
                                    SurveyMaths.coord(SurveyMaths.degrees(45 + angleOffset), factors[heightIndex] * fractionFactor, ref xlen, ref ylen);
                                    lineToPointE.Move(xlen, ylen);

                                    if (stack)
                                    {
                                        double controlLineLength = factors[heightIndex] * 0.75f;
                                        SurveyMaths.coord(SurveyMaths.degrees(315 + angleOffset), controlLineLength, ref xlen, ref ylen);
                                        lineToPointE.Move(xlen, ylen);
                                    }

                                    // Only unstacked heights add their width to maxTextLength,
                                    // which feeds the code offset; the × 1.2 applies either way.
                                    if ((graphics != null) && (!stack))
                                    {
                                        var s1 = DrawingToolsEx.MeasureString(graphics, attrs[attrIndex], fontManager, heightIndex);
                                        maxTextLength = maxTextLength + ((double)s1.Width) * 25.4 * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT;
                                    }
                                    maxTextLength = maxTextLength * 1.2;
                                }

                                dxf.SetCurrentLayerPrefix("SPOT_");

                                dtPoint.SetBaseData(dac,
                                    lineToPointE.e, lineToPointE.n, dxfHeights[heightIndex], 45);

                                dtPoint.SetDisplayData(dac,
                                    MC_Constants.TextImageAnchorAttributeEnum.CentreLeft, attrs[attrIndex]);

                                dtPoint.FontName = dxf.GetPointAttributeTextStyle("SPOT", dtPoint.FontName);

                                dtPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);

                                double x = px;
                                double y = py;
                                // The point itself is written whenever a height label is, with
                                // height 0 when LineType2D is set.
                                this.StoreDXFPoint(dxf, x, y, (dcm.CurrentPlot.LineType2D ? 0 : height));
                            }

                            // The fraction is written only under the centred-height setting, at 45
                            // + angleOffset, factor × 1.4 from the point.
                            if ((dcm.CurrentPlot.DXF_Point_Height_Centred && !String.IsNullOrEmpty(attrs[fractionAttrIndex])))
                            {
                                // fraction remote end off point
                                PointW lineToPointE = new PointW(northEastPointItem);

                                if (dcm.CurrentPlot.DXF_Point_Height_Centred)
                                {
                                    if (graphics != null)
                                    {
                                        // Here maxTextLength is replaced by the fraction's width,
                                        // not added to; it is then scaled by 1.6 for the code
                                        // offset.
                                        maxTextLength = DrawingToolsEx.MeasureString(graphics, attrs[fractionAttrIndex], fontManager, heightIndex).Width
                                            * 25.4 * dcm.CurrentPlot.PlotTextScaleInput / dac.MILLIMETRE_CONVERT;
                                    }

                                    maxTextLength = maxTextLength * 1.6;
                                    SurveyMaths.coord(SurveyMaths.degrees(45 + angleOffset), factors[heightIndex] * fractionFactor, ref xlen, ref ylen);
                                    lineToPointE.Move(xlen, ylen);
                                }

                                dxf.SetCurrentLayerPrefix("SPOT_");

                                dtPoint.SetBaseData(dac,
                                    lineToPointE.e, lineToPointE.n, dxfHeights[heightIndex], 45);

                                dtPoint.SetDisplayData(dac,
                                    MC_Constants.TextImageAnchorAttributeEnum.CentreLeft,
                                    attrs[fractionAttrIndex]);

                                dtPoint.FontName = dxf.GetPointAttributeTextStyle("SPOT", dtPoint.FontName);

                                dtPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);
                            }
                        }

                        if (flags[codeIndex] && !String.IsNullOrEmpty(attrs[codeAttrIndex]))
                        {
                            PointW lineToPointE = new PointW(northEastPointItem);

                            // The code offset is (maxTextLength + code factor) × 1.4 along 45 +
                            // angleOffset. Example: nothing measured and a factor of 2 gives 2.8.
                            maxTextLength = maxTextLength + factors[codeIndex];
                            maxTextLength *= 1.4;

                            // + 45 for axis geometry, far side from height can be wider by number of characters

                            SurveyMaths.coord(SurveyMaths.degrees(45 + angleOffset), maxTextLength, ref xlen, ref ylen);
                            lineToPointE.Move(xlen, ylen);

                            // Stacked codes are moved at 135 + angleOffset by three quarters of
                            // the height factor.
                            if (stack)
                            {
                                double controlLineLength = factors[heightIndex];
                                controlLineLength *= 0.75;
                                SurveyMaths.coord(SurveyMaths.degrees(135 + angleOffset), controlLineLength, ref xlen, ref ylen);
                                lineToPointE.Move(xlen, ylen);
                            }

                            dxf.SetCurrentLayerPrefix("CODE_");

                            dtPoint.SetBaseData(dac,
                                lineToPointE.e, lineToPointE.n, dxfHeights[codeIndex], 45);

                            dtPoint.SetDisplayData(dac,
                            MC_Constants.TextImageAnchorAttributeEnum.CentreLeft,
                                attrs[codeAttrIndex]);

                            dtPoint.FontName = dxf.GetPointAttributeTextStyle("CODE", dtPoint.FontName);

                            dtPoint.Draw(dxf, graphics, dcm, pen, BitmapNotScreen);
                        }

                        dxf.ClearCurrentLayerPrefix();
                    }

                    if (plotAttr)
                    {
                        // In DGS MeltaDex-only mode, the point is written only when
                        // IsDGSPointCrossCode accepts its code; otherwise every crossed point is
                        // written with the PT_ prefix.
                        if (dcm.IsDGSMeltaDexOnly)
                        {
                            if (MC_Constants.IsDGSPointCrossCode(this.Code))
                            {
                                dxf.SetCurrentLayerPrefix("PT_");
                                this.StoreDXFPoint(dxf, px, py, (dcm.CurrentPlot.LineType2D ? 0 : height));
                            }
                        }
                        else
                        {
                            dxf.SetCurrentLayerPrefix("PT_");
                            this.StoreDXFPoint(dxf, px, py, (dcm.CurrentPlot.LineType2D ? 0 : height));
                        }
                    }

                    dxf.ClearCurrentLayerPrefix();

                    // As blocks, SymbolInsert gets symbol - 1. For file export it uses the file
                    // record's east and north (nothing when the record is missing); otherwise it
                    // uses px and py. Without blocks, SymMng draws the symbol geometry.
                    if ((GetSymbol(0) > 0) && dxf.PlotSettings.PointSymbol)
                    {
                        if (dxf.PlotSettings.DXF_Symbol_As_Block)
                        {
                            if (dxf.PlotSettings.DXF_Export_To_File)
                            {
                                MCfilept file_point = mcdMng.GetFilePoint(this.GetPointNo(0));

                                if (file_point != null)
                                {
                                    dxf.SymbolInsert(GetSymbol(0) - 1, Code, file_point.east, file_point.north);
                                }
                            }
                            else
                            {
                                dxf.SymbolInsert(GetSymbol(0) - 1, Code, px, py);
                            }
                        }
                        else
                        {
                            dac.SymMng.DrawPointSymbol(dxf, graphics, dcm, pen, GetSymbol(0), this.GetPointNo(0), BitmapNotScreen);
                        }
                    }
                }
            }

            dxf.ClearCurrentLayerPrefix();     
		}

        /// <summary>
        /// With zero-based extents, the file record's east and north are used when found; otherwise
        /// the passed coordinates are used.
        /// </summary>
        private void StoreDXFPoint(DXFManager dxf, double x, double y, float h)
        {
            if (dxf.PlotSettings.DXF_Extents_Zero_Base)
            {
                MCfilept file_point = mcdMng.GetFilePoint(GetPointNo(0));

                if (file_point != null)
                {
                    dxf.DxfPoint(file_point.east, file_point.north, h);
                }
                else
                {
                    dxf.DxfPoint(x, y, h);
                }
            }
            else
            {
                dxf.DxfPoint(x, y, h);
            }
        }

        /// <summary>
        /// Returns the pair "Last.Point" and the first point number; GetAllPointNos must return at
        /// least one entry.
        /// </summary>
        public override string[] GetPostBackData()
		{
			uint[] pts = GetAllPointNos();
 
			return new string[]{"Last.Point", pts[0].ToString()};
		}
        /// <summary>
        /// One handle, for the single point.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Handles are 1-based: handle 1 maps to point index 0.
        /// </summary>
        public override PointD GetHandleD(int handleNumber)
        { 
			return GetPointD(handleNumber - 1); 
		}

        /// <summary>
        /// Handle 1 shows the move cursor; any other number gets the default.
        /// </summary>
        public override Base.Cursor GetHandleCursor(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return Platform.GetCursor(CursorType.SizeAll);
            }
            else
            {
                return Platform.GetCursor(CursorType.Default);
            }
        }

		/// <summary>
        /// Adds the point nos to the End points
		/// </summary>
        public override uint[] GetEndPointNos()
		{
            return new uint[] { this.GetPointNo(0) };
		}

        // get the string attributes from either File_MCD or created values
        private string[] GetAttributeStrings(DrawControlManager dcm, ref bool isText, bool shrink)
        {
            // possible decimal pos adjust

            int codeIndex = 2;

            // Slots start as empty strings and keep that value when nothing is found for them.
            string[] attrs ={ "", "", "" };

            if (shrink)
            {
                attrs = new string[] { "", "", "" };
            }
            else
            {
                attrs = new string[] { "", "", "", "" };
                codeIndex = 3;
            }

            uint pointno = this.GetPointNo(0);

            // Point number 0 means no file record: the text comes from the entity's own height and
            // Code, and isText stays false.
            if (pointno == 0)
            {
                attrs[0] = dcm.PgmSet.IntegerText(pointno);

                float height = this.GetHeight(0, dcm.PgmSet.NULLHeightWorld);

                if (PgmSet.HeightValid(height))
                {
                    attrs[1] = dcm.PgmSet.NumberText(dcm.PgmSet.ConvertDistanceToUser(height), dcm.PointHeightDecimals);
                }
                attrs[codeIndex] = this.Code;
            }
            else
            {
                // Other numbers are read from the MCD file record; a missing record leaves every
                // slot empty and isText unchanged.
                MCfilept fPoint = mcdMng.GetFilePoint(pointno);
                if (fPoint != null)
                {
                    attrs[0] = dcm.PgmSet.IntegerText(fPoint.ptno);

                    if (dcm.PgmSet.HeightValid(fPoint.height))
                    {
                        attrs[1] = dcm.PgmSet.NumberText(dcm.PgmSet.ConvertDistanceToUser(fPoint.height), dcm.PointHeightDecimals);
                    }

                    attrs[codeIndex] = fPoint.code;
                    // isText records whether the code is a text point; Draw uses it to decide
                    // crosses and whether labels are drawn.
                    isText = dcm.PgmSet.IsTextPoint(attrs[codeIndex]);
                }
            }

            // The split applies only to the four-slot form with centred heights and a height text
            // longer than one character. Example: "123.45" with the decimal at position 3 gives
            // "123" and "45"; "123." gives "123" and an empty fraction.
            if (attrs[1].Length > 1 && !shrink && dcm.PointHeightCentred)
            {
                int pos = dcm.PgmSet.DecimalPointPosition(attrs[1]);
                // A negative position leaves the height whole.
                if (pos > -1)
                {
                    int z = pos + 1;
                    if (attrs[1].Length > z)
                    {
                        attrs[2] = attrs[1].Substring(z);
                    }
                    attrs[1] = attrs[1].Substring(0, pos);
                }
            }

            return attrs;
        }

		/// <summary>
		/// Determines if this point is in the current viewing area.
		/// </summary>
		/// <param name="dcm">DrawControlManager class</param>
		/// <returns>true if the point is in the current viewing area</returns>
        public override bool InCurrentViewPort(DrawControlManager dcm)
		{
            // Without a valid viewport polygon every point counts as visible; a null coordinate
            // counts as outside.
            if (!dcm.IsViewPortPolygonValid)
                return true;

            PointD coords = GetPointD(0);
            if (coords == null)
                return false;

            return GeometryTools.PointsInRectangle(dcm.ViewPortPolygonSides, coords);
		}

        public override bool InCurrentViewPort(WorldPoint[] polygonSides, bool BitmapNotScreen)
        {
            // This overload tests the file record's position; a point without a record counts as
            // visible.
            MCfilept filept = mcdMng.GetFilePoint(this.GetPointNo(0));
            if (filept == null)
                return true;

            return GeometryTools.PointsInRectangle(polygonSides, filept);
        }

		/// <summary>
		/// Determines whether this rectangle/point intersects rect.
		/// </summary>
		/// <param name="rectangle">The rectangle to test</param>
		/// <param name="poly">polygon of the rectangle</param>
		/// <returns>This method returns true if there is any intersection, false otherwise.</returns>
        public override bool IntersectsWith(Base.Drawing.Rectangle rectangle, WorldPoint[] poly)
        {
            if (!this.IsValid())
            {
                return false;
            }

            // Hit test in screen pixels: the point is converted to screen coordinates and checked
            // against the rectangle.
            PointI pnt = this.dac.DcmMng.WorldToScreen(GetPointD(0));

            return rectangle.Contains(pnt.X, pnt.Y);
		}

        public override double GetDistanceFrom(PointD here)
		{
            // Distance from here to the point at index Tool.POINT.
            return here.Length(GetPointD(Tool.POINT));
		}

        public override bool ContainsPoint(uint pointno)
        {
            return (GetPointNo(0) == pointno);
        }
        public override bool ContainsEndPoint(uint pointno)
        {
            // A single point is its own end point.
            return ContainsPoint(pointno);
        }
        
        public override void MoveHandleTo(PointD point, int handleNumber) 
		{
			// Replaces the coordinate at handleNumber - 1 before refreshing.
			AddPoint(handleNumber - 1, point);
            Invalidate();
		}      
        
        public override Entity Clone()
        {
            // The clone goes through the parameterless constructor and then takes the base state.
            DrawPoint clone = new DrawPoint();
            base.CopyTo(clone);
            // The clone gets an id of its own.
            clone.SetId(this.dac); 
            return clone;
        }

        /// <summary>
        /// Stores the point at index 0 and refreshes; every constructor except the copy constructor
        /// stores its point this way.
        /// </summary>
        protected void Invalidate(PointD startpnt)
        {
            AddPoint(0, startpnt);
            Invalidate();
        }

        /// <summary>
        /// Adds nothing beyond the base copy.
        /// </summary>
        public override void CopyTo(Entity entityin)
        {
            base.CopyTo(entityin);
        }
	}
 
}
