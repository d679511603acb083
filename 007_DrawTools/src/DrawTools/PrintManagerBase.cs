/*
 * Drives one print, PDF or DXF plot job for a drawing area, from setting up the preview form to
 * drawing each sheet and tidying up afterwards. InitializePrintPreviewControl resets the job
 * flags, picks an output name and loads the derived preview form. Print_PrintStart takes the first
 * queued plot settings and prepares surfaces and annotations. Print_PrintPage is then called once
 * per sheet until it returns false; it draws the title block and the job, or writes them to a DXF
 * file. Print_PrintEnd logs a PDF result, and Print_PrintFinal puts the surfaces and pen settings
 * back and posts a rebuild. The queued plot settings, the page counters and the
 * plotError/plotComplete flags are shared across these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PrintManagerBase : IDisposable
    {
        /// <summary>
        /// Program settings taken from the application in the constructor; the shared view and plot
        /// settings are changed during a page and put back at its end.
        /// </summary>
        protected CommonSettings.CurrentSettings PgmSet;
        /// <summary>
        /// Total sheets in the job; Print_PrintPage moves pagenow on while pagenow is below this
        /// value.
        /// </summary>
        public int pages = 1;
        /// <summary>
        /// One-based number of the sheet being drawn; Print_PrintStart sets it back to 1, and it
        /// indexes the plot settings list as pagenow - 1.
        /// </summary>
        public int pagenow = 1;
        /// <summary>
        /// True when drawing to the on-screen preview; it decides whether the page bounds are
        /// re-read from the printer graphics.
        /// </summary>
        public bool Preview;
        protected DrawAreaControl drawArea;
        /// <summary>
        /// Display manager for the print device, handed in by Print_PrintStart and disposed and
        /// cleared in Print_PrintEnd.
        /// </summary>
        protected DrawControlManager printDcmMng;
        /// <summary>
        /// Title block whose window, border and entities frame every sheet; Print_PrintPage needs
        /// it set before it runs.
        /// </summary>
        public ListTitleBlock PrintTitleBlock;
        public CommonSettings.CurrentSettingsPlot csPlot;
        public CommonSettings.CurrentSettingsPrinter csPrint;
        public File_MCD.MCsymbolfile NorthPointSymbol;

        public string currentPrintFilePath;
        /// <summary>
        /// Output name without a folder or extension: either the plot name passed in or the job
        /// name with a numbered plot suffix.
        /// </summary>
        public string currentPlotFileNameOnly;
        public string currentDocFilePath;
        /// <summary>
        /// Set once the last sheet is done or an error stops the job; Print_PrintPage returns its
        /// negation, so false tells the caller no more pages follow.
        /// </summary>
        public bool plotComplete;
        public bool plotError;
        /// <summary>
        /// True when an explicit plot name was given, so the DXF is opened by that name alone
        /// rather than beside the job; cleared after each page.
        /// </summary>
        public bool plotExport;

        public int plotNumber;            //' Counter of how many plots of current drawing
        protected ArrayList PlotSettingsList;  //' List of current plot Range and settings
        /// <summary>
        /// Bumped on each InitializePrintPreviewControl call, so each preview setup gets a new
        /// number.
        /// </summary>
        protected long plotSettingsID = 100;

        /// <summary>
        /// Takes the settings from the drawing area's application, so the area must already be
        /// attached to one; the list starts with room for 48 plot settings.
        /// </summary>
        public PrintManagerBase(DrawAreaControl dac)
        {
            drawArea = dac;
            PgmSet = dac.GetApp().PgmSet;
            csPrint = PgmSet.GetPrinterSettings;
            PlotSettingsList = new ArrayList(48);
        }

        /// <summary>
        /// Empties the queued plot settings and resets the plot counter; no other resource is
        /// released here.
        /// </summary>
        public void Dispose()
        {
            this.Clear();
            this.ClearList();
        }

        /// <summary>
        /// Plot numbering restarts at 1, which feeds the default "_Plot_1" style file name.
        /// </summary>
        public void Clear()
        {
            PlotSettingsList.Clear();
            plotNumber = 1;
        }

        /// <summary>
        /// Re-read on each setup so the output follows the job's current path.
        /// </summary>
        public void Initial()
        {
            currentDocFilePath = Utility.GetCurrentPathFromDocMngFileName(drawArea);
        }

        public virtual void PageSetup()
        {
            return;
        }

        /// <summary>
        /// Base behaviour only closes any open preview; derived managers add the printer dialog.
        /// </summary>
        public virtual void PrintSetup()
        {
            drawArea.PostDisposePrintPreview();
        }

        /// <summary>
        /// The base class has no preview to show and reports false.
        /// </summary>
        public virtual bool PrintPreview(File_MCD.MCD mcd, bool portrait)
        {
            return false;
        }

        /// <summary>
        /// Base version skips the export and only runs the final restore, so the surfaces and pen
        /// widths are still put back.
        /// </summary>
        public virtual void PrintToDXF(string plotname, int plotNo)
        {
            Print_PrintFinal();
        }

        public virtual void PrintToPDF(string plotname, int plotNo, bool portrait)
        {
            Print_PrintFinal();
        }

        /// <summary>
        /// Closes the preview, then restores the settings as for the exports.
        /// </summary>
        public virtual void PrintOrPlot(bool portrait)
        {
            drawArea.PostDisposePrintPreview();
            Print_PrintFinal();
        }

        /// <summary>
        /// Returns blank page settings and leaves settingsID as it is; derived classes supply real
        /// values.
        /// </summary>
        public virtual Base.PageSettings GetPrinterSettings(ref long settingsID)
        {
            return new Base.PageSettings();
        }

        public virtual void ResetPrintSettings()
        {
            drawArea.PostDisposePrintPreview();
        }

        /// <summary>
        /// Empty hooks that derived managers override to build and load the form for the chosen
        /// print type.
        /// </summary>
        public virtual void DisposePrintPreview() { }
        protected virtual void CreatePrintPreviewForm(string type) { }
        protected virtual bool LoadPrintPreviewForm() { return false; }

        /// <summary>
        /// Wrapper that plots under the default name and turns any exception into plotError plus a
        /// message box instead of letting it escape.
        /// </summary>
        public void InitializePrintPreviewControl(string type, bool portrait)
        {
			try
			{
				InitializePrintPreviewControl(type, "", portrait);
			}
			catch(Exception iex)
			{
				System.Threading.Thread.Sleep(0);
				System.Threading.Thread.Sleep(100);
				plotError = true;
				PrintError(iex.Message);
			}
        }

        /// <summary>
        /// The flags must be cleared before the form loads, since the page code reads them; each
        /// call gets a new settings ID.
        /// </summary>
        public void InitializePrintPreviewControl(string type, string plotname, bool portrait)
        {
            plotComplete = false;
            plotError = false;
            plotExport = false;
            plotSettingsID++;

            drawArea.StartConsole();
            // The job's path as it is now: the plot form can stay open over a new job or a
            // job saved under another name, and the plot's files go beside the job.
            Initial();
            // The print type and orientation are stored in the shared printer settings, where
            // IsPDF and IsDXF are read later.
            csPrint.PrintType = type;
            csPrint.Portrait = portrait;
            
            // The derived class builds its form before the name and target are settled, and loads
            // it only at the end of this method.
            this.CreatePrintPreviewForm(type); // Create a new form depending on request

            if (csPrint.IsPDF || csPrint.IsDXF)
            {
                // With no name given, the job's file name gets a localised suffix and the plot
                // number; for job "Site.mcd" and plotNumber 1 this gives "Site_Plot_1".
                if (string.IsNullOrEmpty(plotname))
                {
                    string plotSuffix = string.Format(drawArea.NameMng.GetNameString("DXF.Plot.Suffix", "_Plot") + "_{0}", plotNumber);
                    string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(Utility.GetCurrentPathFromDocMngFileName(drawArea));
                    csPrint.PrintFileName = currentPlotFileNameOnly = fileNameOnly + plotSuffix;
                }
                else
                {
                    csPrint.PrintFileName = currentPlotFileNameOnly = plotname;
                    plotExport = true;
                }

                // The program-wide plot settings record whether this job targets DXF, and a
                // printer or PDF job clears it.
                drawArea.GetApp().PgmSet.GetPlotSettings.Target_DXF = csPrint.IsDXF; 
            }
            else
            {
                drawArea.GetApp().PgmSet.GetPlotSettings.Target_DXF = false;
            }

            // Whatever the derived form loader returns is kept as plotError.
            plotError = this.LoadPrintPreviewForm();
        }

        public virtual void PrintPDFPage(Base.Images.BitmapObject bitmap)
        {

        }

        /// <summary>
        /// Must run before the first Print_PrintPage: it stores the device manager, restarts at
        /// page 1 and reads the first plot settings with Get().
        /// </summary>
        public virtual void Print_PrintStart(DrawControlManager dcmPrint, bool previewIn)
        {
            printDcmMng = dcmPrint;
            Preview = previewIn;
            pagenow = 1;

            bool isPdf = csPrint.IsPDF;
            
            csPlot = Get();
            // Surfaces are only changed when contours or triangles are plotted and not all
            // surfaces are wanted: a single named surface is used, or the natural surface name
            // when merging.
            if (csPlot.DXF_ContourLines || csPlot.DXF_WireFrame_Triangles)
            {
                if (!csPlot.PlotAllSurfaces)
                {
                    if(csPlot.PlotSingleSurface)
                    {
                        drawArea.MCDMng.SetSurfaceToPlot(csPlot.SurfaceToPlot, csPlot.DXF_ContourLines, csPlot.DXF_WireFrame_Triangles, true);
                        drawArea.LayerMng.SystemLayerSurfacesRestoreVisible();
                    }
                    else if (csPlot.PlotMergeSurface)
                    {
                        drawArea.MCDMng.SetSurfaceToPlot(PgmSet.GetGeneralSettings.NaturalSurfaceName, csPlot.DXF_ContourLines, csPlot.DXF_WireFrame_Triangles, false);
                        drawArea.LayerMng.SystemLayerSurfacesRestoreVisible();
                    }
                }
            }

            // Plot annotations are built only for printer or PDF output, at the plot scale, as
            // temporary entities from the job's annotation file; a file that fails to load skips
            // them.
            if (csPlot.Annotate_On_Plot && !csPlot.Target_DXF)
            {
                int scaleFact = (int)PgmSet.NumberValue(csPlot.PlotScale);                
                AnnotationListManager PlotAnnoListMng = new AnnotationListManager("Plot", true, false);
                drawArea.LayerMng.LoadAnnotationLists(PlotAnnoListMng);

                // 96 pixels scaled by the on-screen display manager serve as the annotation grid
                // size.
                int gridscale = drawArea.DcmMng.GetScaledPixels(96);
                CommonSettings.Annotation.AnnotationData annoDataPlot = new CommonSettings.Annotation.AnnotationData(false, false, gridscale, false, PlotAnnoListMng.Function);
                if (annoDataPlot.LoadAnnotationFile(drawArea.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate)))
                {
                    AnnotationTool AnnoPlotTool = new AnnotationTool(drawArea, drawArea.LayerMng, annoDataPlot, drawArea.GetApp().PgmSet.GetPlotSettings, null);
                    AnnoPlotTool.SetScaleAndRotationAnnotate(scaleFact);
                    AnnoPlotTool.LoadStartPositions(false);
                    AnnoPlotTool.TemporaryEntities = true;
                    try
                    {
                        DrawPath drawPath = new DrawPath("ANNOTABLE", "Table");
                        AnnoPlotTool.StartStringTable(drawPath);
                        // Points whose related entities were updated come back as segments and are
                        // removed from the list before the rest are annotated.
                        List<CommonSettings.Annotation.LineSegment> updatedPoints = drawArea.UpdateRelatedEntities(PlotAnnoListMng.GetPointsUpdated(), true, false, false, scaleFact);
                        PlotAnnoListMng.RemoveItems(updatedPoints);
                        AnnoPlotTool.CreateAnnotations(PlotAnnoListMng.GetItems(), "Create");
                    }
                    catch(Exception ex)
                    {
                        // Annotation errors are reported through the program's exception handler
                        // and do not stop the plot.
                        App.ProgramException.UnhandledException(ex, true);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one sheet per call, or writes it to a DXF file; it returns true while more sheets
        /// follow. The order matters: read this page's settings, set up colours and pens, fix the
        /// page rectangle, lay out the title block, draw it, then draw or export the job inside the
        /// title block window.
        /// </summary>
        public bool Print_PrintPage(Base.Drawing.GraphicsObject graphic, Base.Drawing.RectangleF pagebounds)
        {
            DXFManager dxfExport = null;
            double originX = 0;
            double originY = 0;
            double pageHeight = 0;
            double pageWidth = 0;

            float textScale = 0;
            // Stays at zero unless the page settings supply a rotation.
            float rotation = -0;

            printDcmMng.IncludeSelected = true;
            printDcmMng.PlotActive = true;

            bool greyScale = false;
            bool blackWhite = false;
            bool isDXF = csPrint.IsDXF;
            bool isPDF = csPrint.IsPDF;

            // With more than one queued setting, each DXF file name gets a three-digit page
            // number.
            bool multiplePages = Count() > 1;

            bool dxfExtents = false;
            bool throwing = false;

            drawArea.PlotLayer = null;
            // View settings are swapped for the plot's contour and triangle choices and put back
            // at the end of this method.
            bool savePlotContourSettings = PgmSet.GetViewSettings.DrawContours;
            bool savePlotTriangleSettings = PgmSet.GetViewSettings.DrawTriangles;

            if (isDXF)
            {
                dxfExport = new DXFManager(drawArea, printDcmMng);
            }

            try
            {
                // Reads the settings for this page only when the queue has an entry for it;
                // otherwise the current csPlot stays in force.
                if (Count() > this.pagenow - 1)
                {
                    csPlot = Get(this.pagenow - 1);
                    printDcmMng.SetCurrentPlot(csPlot, true, PgmSet.TextScaleUp);
                    
                    greyScale = Utility.IsTrue(csPlot.GreyScale); 
                    blackWhite = Utility.IsTrue(csPlot.BlackWhite); 

                    // Page size and origin are stored as text and parsed here; bad text throws and
                    // is caught below as a plot error.
                    pageHeight = double.Parse(csPlot.PageHeight);
                    pageWidth = double.Parse(csPlot.PageWidth);
                    dxfExtents = csPlot.DXF_Extents;

                    originX = double.Parse(csPlot.OriginX);
                    originY = double.Parse(csPlot.OriginY);       
                    
                    textScale = (float)PgmSet.NumberValue(csPlot.PlotScale);
                    // The plot scale becomes an integer text scale, e.g. 500.0 gives 500, and is
                    // copied into the shared plot settings so other tools draw at the same scale.
                    csPlot.PlotTextScale = (int)textScale;
                    csPlot.PlotTextScaleInput = (int)textScale;
                    rotation = (float)PgmSet.NumberValue(csPlot.Rotation);
                    rotation = csPlot.PlotTextRotation = rotation;

                    PgmSet.GetPlotSettings.OriginX = csPlot.OriginX;
                    PgmSet.GetPlotSettings.OriginY = csPlot.OriginY;
                    PgmSet.GetPlotSettings.Rotation = csPlot.Rotation;
                    PgmSet.GetPlotSettings.PlotTextRotation = rotation;

                    PgmSet.GetPlotSettings.PlotTextScale = (int)textScale;
                    PgmSet.GetPlotSettings.PlotTextScaleInput = (int)textScale;

                    // Rotation is applied to the device manager only when not zero, in degrees and
                    // with the sign reversed, about the plot origin.
                    if (!JaltaRa.SurveyMaths.iszero(rotation))
                    {
                        printDcmMng.SetRotation(JaltaRa.SurveyMaths.degrees(rotation * -1F),
                                originX, originY);
                    }

                    csPlot.Target_DXF = isDXF;

                    if (isDXF)
                    {
                        dxfExport.PlotSettings = csPlot;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here ends the whole job: both flags are set and the message goes to
                // the job log.
                plotError = plotComplete = true;
                drawArea.JobLogMng.StartLine(ex.Message.ToString());
            }

            if (isDXF && !plotError)
            {
                // An exported plot opens by its name alone; otherwise the file goes in the job's
                // folder, e.g. "Site_Plot_1002" for page 2 of a multi-page job.
                if (plotExport)
                {
                    isDXF = dxfExport.OpenDocument(this.currentPlotFileNameOnly, false);
                }
                else
                {
                    isDXF = dxfExport.OpenDocument(this.currentDocFilePath, multiplePages ? currentPlotFileNameOnly + this.pagenow.ToString("000") : currentPlotFileNameOnly);
                }
                // A DXF that cannot be opened is logged and shown to the user, and the job is
                // ended; isDXF becomes false so no DXF close-out runs.
                if (!isDXF)
                {
                    drawArea.JobLogMng.StartLine(ResourcesBase.PDN_Resources.GetString("mc.Plot.DXF.Open.Error.01") + dxfExport.CurrentFileName);
                    Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Plot.DXF.Open.Error.02"), dxfExport.CurrentFileName), string.Format(ResourcesBase.PDN_Resources.GetString("mc.Plot.DXF.Open.Error.03")));
                    plotError = plotComplete = true;
                }

                dxfExport.Preview = false;
            }

            // Colour is used only when neither greyscale nor black and white is set; grey shades
            // are used unless black and white is set.
            printDcmMng.UseColour = (greyScale || blackWhite) ? false : true;
            printDcmMng.UseGreyScale = blackWhite ? false : true;

            PgmSet.GetViewSettings.DrawContours = csPlot.DXF_ContourLines;
            PgmSet.GetViewSettings.DrawTriangles = csPlot.DXF_WireFrame_Triangles;

            Base.PenManager pn = Base.Platform.GetPenManager();
            // Pens 100 to 102 are set into the platform pen manager for this page; under greyscale
            // light blue becomes grey and the north point colour becomes black.
            int penBlack = 100;
            int penLightBlue = 101;
            int penBlue = 102;
            pn.Set(penBlack, new Base.Drawing.Pen(Base.Drawing.Color.Black, 0.0f));
            pn.Set(penLightBlue, new Base.Drawing.Pen(greyScale? Base.Drawing.Color.Gray: Base.Drawing.Color.LightBlue, 0.0f));
            pn.Set(penBlue, new Base.Drawing.Pen(greyScale ? Base.Drawing.Color.Black: Base.Drawing.Color.FromWin32(csPlot.NorthPointColour) , 0.0f));
            graphic.SetPens(pn);

            // Starts from the bounds the caller passed; for a real printer it is replaced by the
            // page size read from the graphics, converted at a factor of 100.
            Base.Drawing.RectangleF cliprect = new Base.Drawing.RectangleF(pagebounds.Location, pagebounds.Size);

            // Convert the page bounds to the current transform of the graphics
            if (!this.Preview)
            {
                Base.Drawing.RectangleF realPageBounds = GetRealPageBounds(graphic, 100.0f);
                cliprect = new Base.Drawing.RectangleF(realPageBounds.Location.X, realPageBounds.Location.Y, realPageBounds.Size.Width, realPageBounds.Size.Height);
            }
            // The bounds are truncated to whole numbers, then mapped back through the graphics
            // transform to give Pg, the page rectangle used for all later layout.
            cliprect = TranslateBounds(graphic, Base.Drawing.Rectangle.Truncate(cliprect), 100.0f);
            Base.Drawing.RectangleF Pg = new Base.Drawing.RectangleF(cliprect.X, cliprect.Y, cliprect.Width, cliprect.Height);

            printDcmMng.SetDeviceScreen(true, originX, originY, Pg, graphic.DpiX, graphic.DpiY, csPlot.PlotTextScaleInput);

            float dpix = graphic.DpiX;
            float dpiy = graphic.DpiY;

            int tbPoints = PrintTitleBlock.WindowPoints.Count;

            PrintTitleBlock.ShiftToZeroOrigin();
            // WindowPoints is a flat list of x, y values, so N values make N/2 points, plus one
            // more slot to close the window back to its first point.
            JaltaRa.PointF[] tbPointsF = new JaltaRa.PointF[(tbPoints / 2) + 1];
            byte[] pathTypes = new byte[(tbPoints / 2) + 1];

            int tbBorderPoints = PrintTitleBlock.BorderPoints.Count;
            JaltaRa.PointF[] borderF = tbBorderPoints >= 9 ? new JaltaRa.PointF[(tbBorderPoints - 7) / 2] : null;
            JaltaRa.PointD[] worldPt = new JaltaRa.PointD[] { new JaltaRa.PointD(), new JaltaRa.PointD(), new JaltaRa.PointD() };

            JaltaRa.PointF pnt = new JaltaRa.PointF();

            float scale = -1F;
            pathTypes[0] = 0;

            //Fill the array with the Title Block window  points
            float x = (float)(double)PrintTitleBlock.WindowPoints[0];
            float y = (float)(double)PrintTitleBlock.WindowPoints[1];

            float x2 = 0;
            float y2 = 0;
            int i = 0;
            // i walks the y values 1, 3, 5 and so on, so i / 2 gives the point index 0, 1, 2. Each
            // point is scaled by 1/0.0254 and its Y is negated and offset by the page height, so y
            // = 0 lands at the bottom of the page.
            for (i = 1; i < tbPoints; i += 2)
            {
                x2 = (float)(double)PrintTitleBlock.WindowPoints[i - 1];
                y2 = (float)(double)PrintTitleBlock.WindowPoints[i];

                tbPointsF[i / 2] = new JaltaRa.PointF((x2 / 0.0254F), ((y2 / (0.0254F * -1)) + Pg.Height));
                if (i > 1)
                {
                    // The first point is marked 0 as the path start and every later point is
                    // marked 1.
                    pathTypes[i / 2] = 1;
                }
                else
                {
                    pnt.X = x2;
                    pnt.Y = y2;
                }
            }

            // After the loop i is one past the last value, e.g. 9 for 8 values, and 9 / 2 = 4 is
            // the spare closing slot.
            tbPointsF[i / 2] = new JaltaRa.PointF((x / 0.0254F), (y / (0.0254F * -1)) + Pg.Height);
            pathTypes[i / 2] = 1;

            // Title Block Border Points
            int j = 0;
            // The first seven border values are skipped; the rest are taken as pairs, e.g. 11
            // values give (11 - 7) / 2 = 2 points. borderF exists only when there are at least
            // nine values, so a shorter list skips this loop.
            for (i = 8; i < PrintTitleBlock.BorderPoints.Count; i += 2)
            {
                x2 = (float)(double)PrintTitleBlock.BorderPoints[i - 1];
                y2 = (float)(double)PrintTitleBlock.BorderPoints[i];
                // Title Block Border Points
                borderF[j] = new JaltaRa.PointF(x2 / 0.0254F,
                                                 y2 / 0.0254F);
                j++;
            }

            float borderShiftX = 0.0F;
            float borderShiftY = 0.0F;
            Base.Drawing.RectangleF borderRunningSize;
            // Without a border the title block window's own path bounds give the size to centre.
            if (borderF == null)
            {
                borderRunningSize = DrawingToolsEx.PathGetBounds(GetBaseDrawingPointFArray(tbPointsF), pathTypes);
            }
            else
            {
                // title block has border
                File_MCD.MCheader borderExtents = new File_MCD.MCheader();
                // The extents start at very large opposite values, so the first point sets all
                // four.
                borderExtents.mine = 9999999;
                borderExtents.minn = 9999999;
                borderExtents.maxe = -9999999;
                borderExtents.maxn = -9999999;
                for (i = 0; i < borderF.Length; i++)
                {
                    if (borderExtents.mine > borderF[i].X)
                        borderExtents.mine = borderF[i].X;
                    if (borderExtents.maxe < borderF[i].X)
                        borderExtents.maxe = borderF[i].X;
                    if (borderExtents.minn > borderF[i].Y)
                        borderExtents.minn = borderF[i].Y;
                    if (borderExtents.maxn < borderF[i].Y)
                        borderExtents.maxn = borderF[i].Y;

                    // The extents use the raw Y, but the stored point is flipped to page Y like
                    // the window points.
                    borderF[i].Y = borderF[i].Y * -1F + Pg.Height;
                }
                borderRunningSize = new Base.Drawing.RectangleF((float)borderExtents.mine, (float)borderExtents.minn,
                                                                (float)(borderExtents.maxe - borderExtents.mine),
                                                                (float)(borderExtents.maxn - borderExtents.minn));
                // The shifts take the border's own minimum corner back out, so centring works
                // whatever its origin.
                borderShiftX = (float)borderExtents.mine;
                borderShiftY = (float)borderExtents.minn * -1F;
            }

            // Centres the border on the page. For a 1000 high page, an 800 high border and a
            // lowest Y of 20, Y = -100 + 20 = -80, so flipped Y 820 lands at 100 and flipped Y 20
            // at 900.
            JaltaRa.PointF borderCentre = new JaltaRa.PointF((Pg.Width - borderRunningSize.Width) / 2F,
                                                               (Pg.Height - borderRunningSize.Height) / -2F);

            borderCentre.X -= borderShiftX;
            borderCentre.Y -= borderShiftY;

            if (!isDXF)
            {
                // Clear the title block area
                DrawingToolsEx.FillRectangle(graphic, Base.Drawing.Color.FromArgb(255, 255, 255), Pg);
            }

            // The device manager gets the same shift, so entities drawn through it line up with
            // the border.
            printDcmMng.SetDeviceScreenShift(borderCentre);

            if (!isDXF)
            {
                // plot title block now
                bool saveImagesSetting = printDcmMng.CurrentPlot.PlotImages;
                printDcmMng.CurrentPlot.PlotImages = true;
                printDcmMng.FixedPlotOrDraw = true;

                // Plot the border
                if (borderF != null && borderF.Length > 0)
                {
                    // The border points are drawn as separate segments, point 0 to 1, point 2 to 3
                    // and so on; an odd last point is left out.
                    for (i = 1; i < borderF.Length; i += 2)
                    {
                        DrawingToolsEx.DrawLineWorker(graphic, pn.GetPen(penBlack),
                                                      borderF[i - 1].X + borderCentre.X, borderF[i - 1].Y + borderCentre.Y,
                                                      borderF[i].X + borderCentre.X, borderF[i].Y + borderCentre.Y);
                    }
                }

                // plot text second
                for (int iPass = 0; iPass < 2; iPass++)
                {
                    // Pass 0 draws only images and pass 1 only text and arcs, so text always lands
                    // on top of pictures.
                    for (i = 0; i < PrintTitleBlock.DrawEntities.Count; i++)
                    {
                        Entity entity = (Entity)PrintTitleBlock.DrawEntities[i];
                        if (iPass == 1)
                        {
                            if (entity.GetType() == typeof(DrawText))
                            {
                                DrawText text = (DrawText)entity;

                                worldPt[0].Copy(text.InsertEast, text.InsertNorth);
                                // Each insert point is moved to paper position with the border
                                // centre and page height, at a scale of -1.
                                DrawingToolsEx.TransformPointsToPaper(1, worldPt, borderCentre, Pg.Height, scale);
                                DrawingToolsEx.DrawTextToBorder(graphic, pn.GetPen(penLightBlue), text, new Base.Drawing.PointF((float)worldPt[0].X, (float)worldPt[0].Y), text.Height / 25.4F);
                            }
                            else if (entity.GetType() == typeof(Draw2PointArc))
                            {
                                Draw2PointArc draw2PointArc = (Draw2PointArc)entity;
                                for (int l = 0; l < 3; l++)
                                {
                                    // A two-point arc carries three points, which are all moved to
                                    // paper and passed in the order 0, 2, 1.
                                    worldPt[l].Copy(draw2PointArc.GetPointD(l));
                                }
         
                                DrawingToolsEx.TransformPointsToPaper(3, worldPt, borderCentre, Pg.Height, scale);

                                DrawingToolsEx.DrawArc(graphic, printDcmMng, pn.GetPen(penBlack), worldPt[0], worldPt[2], worldPt[1], false, true);
                            }
                        }
                        else if (iPass == 0 && entity.GetType() == typeof(DrawImage))
                        {
                            // plot image first
                            DrawImage image = (DrawImage)entity;
                            worldPt[0].Copy(image.InsertEast, image.InsertNorth);

                            DrawingToolsEx.TransformPointsToPaper(1, worldPt, borderCentre, Pg.Height, scale);
                            // The image height in page units is taken off the paper Y of the
                            // insert point to get the corner where the image rectangle starts.
                            worldPt[0].Y -= ((float)image.Height / 0.0254F);
                            image.Draw(graphic, printDcmMng, penBlack, new Base.Drawing.RectangleF((float)worldPt[0].X, (float)worldPt[0].Y, (float)image.Width / 0.0254F, (float)image.Height / 0.0254F), true);
                        }
                    }
                }

                printDcmMng.FixedPlotOrDraw = false;
                printDcmMng.CurrentPlot.PlotImages = saveImagesSetting;

                // The job and its window go where the window lies on the sheet: its points were
                // moved to 0,0 and the border keeps its own, so the shift taken off is put back.
                JaltaRa.PointF windowShift = new JaltaRa.PointF((float)PrintTitleBlock.WindowShift.X / 0.0254F, (float)PrintTitleBlock.WindowShift.Y / -0.0254F);
                printDcmMng.SetDeviceScreenShift(windowShift);
                borderCentre.X += windowShift.X;
                borderCentre.Y += windowShift.Y;
            }

            // The window points get the same offset as the border, plus the window shift when
            // printing, so the clip path matches what was drawn.
            if (tbPointsF != null)
            {
                // Move the plot area so that it does not overlap the Title Block Area
                for (i = 0; i < tbPointsF.Length; i++)
                {
                    tbPointsF[i].X += borderCentre.X;
                    tbPointsF[i].Y += borderCentre.Y;
                }
            }
            File_MCD.MCsymbolfile northMCSym = null;
            // The title block's own north point is used only if asked for and present; otherwise a
            // named symbol is looked up. If neither applies, no north point is drawn.
            if (csPlot.NorthPointFromTitleBlock && this.PrintTitleBlock.NorthPointSymbol != null)
            {
                northMCSym = PrintTitleBlock.NorthPointSymbol;
            }
            else if (!csPlot.NorthPointFromTitleBlock && !string.IsNullOrEmpty(csPlot.NorthPointName))
            {
                northMCSym = drawArea.SymMng.GetSymbol(File_MCD.MC_Constants.SymbolType.Symbol, csPlot.NorthPointName);
            }

            // The offset window outline becomes a graphics path that is the clip for the printer
            // and the boundary for DXF.
            using (Base.Drawing.GraphicsPathObject borderRunningPath = Base.Platform.GetGraphicsPath(GetDrawingPointFArray(tbPointsF), pathTypes))
            {
                if (isDXF)
                {
                    Base.Drawing.PointF[] thePts = borderRunningPath.GetPathPoints();
                    Base.Drawing.RectangleF plotBounds = borderRunningPath.GetBounds();
                    Base.Drawing.RectangleF b = new Base.Drawing.RectangleF(plotBounds.X, plotBounds.Y, plotBounds.Width, plotBounds.Height);
                    System.Collections.ArrayList theclip = new ArrayList();

                    // With DXF extents on, the boundary list stays empty and only the bounds
                    // rectangle is passed.
                    if (!dxfExtents)
                    {
                        for (i = 0; i < thePts.Length; i++)
                        {
                            Base.Drawing.WorldPoint tpt = new Base.Drawing.WorldPoint(thePts[i].X, thePts[i].Y);
                            theclip.Add(tpt);
                        }
                    }
                    dxfExport.SetPolygonBoundary(theclip, b, Pg.Height, dxfExtents);

                    // Exporting to a file converts to DXF units only; otherwise the origin is
                    // shifted as well.
                    if (csPlot.DXF_Export_To_File)
                        dxfExport.CurrentDatumShift = DXFManager.DatumShift.ToDxfUnits;
                    else
                        dxfExport.CurrentDatumShift = DXFManager.DatumShift.ToDxfUnits | DXFManager.DatumShift.ShiftOrigin;

                    double viewPortHeight = 9999999;
                    double minEast = 9999999;
                    double maxEast = -9999999;
                    double maxNorth = -9999999;
                    if (csPlot.DXF_Export_To_File)
                    {
                        // For a file export the viewport covers the job extents: its height is
                        // north max minus min, and its centre is the middle of the east and north
                        // ranges.
                        viewPortHeight = drawArea.mcd.MChead.maxn - drawArea.mcd.MChead.minn;
                        minEast = drawArea.mcd.MChead.maxe - drawArea.mcd.MChead.mine;
                        maxEast = drawArea.mcd.MChead.mine + (minEast / 2.0);
                        maxNorth = drawArea.mcd.MChead.minn + (viewPortHeight / 2.0);
                    }
                    else
                    {
                        // Otherwise the page height and width are converted to user distance and
                        // scaled by the millimetre factor over the text scale, with the centre at
                        // half of each.
                        viewPortHeight = PgmSet.ConvertDistanceToUser(pageHeight) * ((double)(int)drawArea.MILLIMETRE_CONVERT / csPlot.PlotTextScale);
                        minEast = PgmSet.ConvertDistanceToUser(pageWidth) * ((double)(int)drawArea.MILLIMETRE_CONVERT / csPlot.PlotTextScale);
                        maxEast = minEast / 2.0;
                        maxNorth = viewPortHeight / 2.0;
                    }
                    dxfExport.CentreX = maxEast;
                    dxfExport.CentreY = maxNorth;
                    dxfExport.ViewPortHeight = viewPortHeight;

                    // The header is written at the plot text scale; if that fails nothing more is
                    // written, and isDXF turns false so the file is not finalised.
                    isDXF = dxfExport.Header(textScale);
                    if (isDXF)
                    {
                        dxfExport.StartExport(northMCSym);
                        dxfExport.DxfWindowDatumAndPlot(tbPointsF, PrintTitleBlock.OriginPoint);
                        dxfExport.MainLine();

                        if (dxfExport.PlotSettings.DXF_WireFrame_Triangles || dxfExport.PlotSettings.DXF_ContourLines)
                        {
                            // Contour and triangle entities are rebuilt straight into the DXF
                            // after the system layers are cleared.
                            SmoothContours contours = new SmoothContours(drawArea, false);
                            contours.SetContourPlotSettings(printDcmMng.CurrentPlot);
                            drawArea.LayerMng.TheSystemLayers.Clear();
                            drawArea.ReBuildContourDisplayEntities(contours, dxfExport, dxfExport.PlotSettings.DXF_ContourLines, dxfExport.PlotSettings.DXF_WireFrame_Triangles);
                            contours.PolyContour(dxfExport, null);
                        }
                        if (drawArea.LayerMng.TheLayers != null)
                        {
                            drawArea.LayerMng.TheLayers.Draw(dxfExport, graphic, printDcmMng, true);
                        }

                        if (csPlot.PlotNorthPoint && northMCSym != null)
                        {
                            dxfExport.SetCurrentLayerName(drawArea.NameMng.GetNameString("DXF.Layer.North.Point"), 0.0f);

                            // The north point sits at the given fractions of the page width and
                            // height, e.g. 0.9 of a 400 wide page is 360.
                            JaltaRa.PointD northPointOffset = new JaltaRa.PointD(pageWidth * csPlot.NorthPointOffsetE,
                                                          pageHeight * csPlot.NorthPointOffsetN);
                            if (csPlot.DXF_Symbol_As_Block)
                            {
                                // The symbol goes in either as a DXF block insert or as drawn
                                // geometry on its own layer.
                                drawArea.SymMng.PlotInsertPointSymbol(dxfExport, printDcmMng, northMCSym, northPointOffset,
                                                      new JaltaRa.PointD(originX, originY),
                                                      csPlot.PlotTextRotation);
                            }
                            else
                            {
                                drawArea.SymMng.PlotPointSymbol(dxfExport, graphic, printDcmMng, penBlack,
                                                      northMCSym, northPointOffset,
                                                      new JaltaRa.PointD(originX, originY),
                                                      (float)((float)csPlot.PlotTextScale / CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT),
                                                      csPlot.PlotTextRotation);
                            }
                        }

                        drawArea.JobLogMng.StartLine("DXF " + string.Format(ResourcesBase.PDN_Resources.GetString("mc.Plot.Complete"), dxfExport.CurrentFileName));
                    }
                }
                else
                {
                    // The old clip is returned; if it is more than 1 percent wider than the page,
                    // e.g. 1020 against 1000 * 1.01 = 1010, the paper size problem is written to
                    // the log.
                    Base.Drawing.RectangleF oldclip = DrawingToolsEx.SetClip(graphic, borderRunningPath);

                    if ((Pg.Width * 1.01) < oldclip.Width)
                    {
                        this.ReportClipSizeError(oldclip, Pg);
                    }

                    SmoothContours contours = new SmoothContours(drawArea, true);

                    // throwing records that terrain was rebuilt for the plot, so it is rebuilt
                    // with the view settings at the end.
                    if (csPlot.DrawTerrain())
                    {
                        throwing = true;
                        contours.SetContourPlotSettings(printDcmMng.CurrentPlot);

                        if (csPlot.PlotMergeSurface)
                        {
                            // Merged surfaces are contoured from the system layer named "_MMAJ_"
                            // plus the natural surface name.
                            drawArea.CommandMergeSurfaces(contours, csPlot.SurfaceToMerge, null);
                            Layer mergeLayer = drawArea.LayerMng.TheSystemLayers.GetLayerByName("_MMAJ_" + PgmSet.GetGeneralSettings.NaturalSurfaceName);
                            contours.PolyContour(null, mergeLayer);
                        }
                        else
                        {
                            drawArea.LayerMng.TheSystemLayers.Clear();
                            drawArea.ReBuildContourDisplayEntities(contours, null, csPlot.DXF_ContourLines, csPlot.DXF_WireFrame_Triangles);
                        }
                    }

                    if (csPlot.PlotNorthPoint && northMCSym != null)
                    {
                        JaltaRa.PointD northPointOffset = new JaltaRa.PointD(pageWidth * csPlot.NorthPointOffsetE,
                                                      pageHeight * csPlot.NorthPointOffsetN);

                        drawArea.SymMng.PlotPointSymbol(null, graphic, printDcmMng, penBlue,
                                              northMCSym, northPointOffset,
                                              new JaltaRa.PointD(originX, originY),
                                              (float)((float)csPlot.PlotTextScale / CommonSettings.CSconstants.MCD_MILLIMETRE_CONVERT),
                                              csPlot.PlotTextRotation);
                    }
                    // The layers are drawn to the printer last, inside the clip, on top of the
                    // terrain and north point.
                    drawArea.LayerMng.SetPensAndPlotToPrinter(graphic, printDcmMng, true);
                }
            }

            // The page's pens are released and the clip removed before the page counters are
            // checked.
            pn.Dispose();

            DrawingToolsEx.ResetClip(graphic);
            
            // The page count moves on only while sheets remain and nothing failed; otherwise the
            // job is marked complete and a status message reports failure or the DXF file name.
            if (this.pagenow < pages && !this.plotError )
            {
                this.pagenow++;
            }
            else
            {
                plotComplete = true;
                drawArea.StartConsole();

                if (plotError)
                {
                    drawArea.StatusMessage("mc.Plot.Failed", "Plot Error");
                }
                else if (isDXF)
                {
                    drawArea.StatusMessage("mc.Plot.Complete", dxfExport.CurrentFileName);
                }
            }

            // Each DXF page is its own file, so it is finalised and disposed after each page.
            if (isDXF && dxfExport != null)
            {
                dxfExport.Final();
                dxfExport.Dispose();
            }

            if (plotExport)
            {
                plotExport = false;
            }

            // The user's contour and triangle view settings are put back, and the display is
            // rebuilt only if the plot changed it.
            PgmSet.GetViewSettings.DrawContours = savePlotContourSettings;
            PgmSet.GetViewSettings.DrawTriangles = savePlotTriangleSettings;
            if (throwing)
                drawArea.ReBuildContourDisplayEntities(null, null, PgmSet.GetViewSettings.DrawContours, PgmSet.GetViewSettings.DrawTriangles);

            return !plotComplete;
        }

        /// <summary>
        /// For a PDF the saved path plus ".pdf" is logged as a file link, with spaces replaced by
        /// U+2000 in the log text only. The device manager is then disposed, so Print_PrintStart
        /// must give a new one before printing again.
        /// </summary>
        public virtual void Print_PrintEnd()
        {
            if (csPrint.IsPDF)
            {
                string pdfPath = Utility.GetExportFilePathAndName(currentDocFilePath, currentPlotFileNameOnly, PgmSet.GetGeneralSettings.DataFiles);
                string hyperlinkString = "file://" + pdfPath + ".pdf";
                drawArea.JobLogMng.StartLine(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Plot.Complete"), hyperlinkString.Replace(' ', '\x2000')));
                drawArea.StatusMessage("mc.Plot.Complete", pdfPath + ".pdf");
                currentPrintFilePath = hyperlinkString;
            }
            if (printDcmMng != null)
            {
                printDcmMng.Dispose();
                printDcmMng = null;
            }
        }

        /// <summary>
        /// Pen widths go back to the screen paper scale, the surfaces are put back, and a full
        /// rebuild is posted to run later instead of now.
        /// </summary>
        protected void Print_PrintFinal()
        {
            drawArea.LayerMng.SetPenThickness(drawArea.DcmMng.PaperScale, true, drawArea.IsDgs);
            csPlot = Get();
            Print_PrintFinalSurfaces();
            drawArea.PostCommand("RebuildAllNoConsole");
        }

        /// <summary>
        /// Mirrors the surface choice in Print_PrintStart: draw settings and visible surface layers
        /// are restored only in the single or merge case.
        /// </summary>
        protected void Print_PrintFinalSurfaces()
        {
            csPlot = Get();
            if (csPlot.DXF_ContourLines || csPlot.DXF_WireFrame_Triangles)
            {
                if (!csPlot.PlotAllSurfaces)
                {
                    if(csPlot.PlotSingleSurface || csPlot.PlotMergeSurface)
                    {
                        drawArea.MCDMng.RestoreSurfaceDrawSettings();
                        drawArea.LayerMng.SystemLayerSurfacesRestoreVisible();
                   }
                }
            }
        }
 
        public void Add(CommonSettings.CurrentSettingsPlot plot) { PlotSettingsList.Add(plot); }
        public void ClearList() { PlotSettingsList.Clear(); }

        /// <summary>
        /// Copies each point into the platform point type in the same order; an empty array gives
        /// an empty array.
        /// </summary>
        protected Base.Drawing.PointF[] GetBaseDrawingPointFArray(JaltaRa.PointF[] pts)
        {
            Base.Drawing.PointF[] thePts = new Base.Drawing.PointF[pts.Length];
            int i = 0;
            foreach (JaltaRa.PointF pt in pts)
            {
                thePts[i] = new Base.Drawing.PointF(pt.X, pt.Y);
                i++;
            }
            return thePts;
        }

        protected Base.Drawing.PointF[] GetDrawingPointFArray(JaltaRa.PointF[] pts)
        {
            Base.Drawing.PointF[] thePts = new Base.Drawing.PointF[pts.Length];
            int i = 0;
            foreach (JaltaRa.PointF pt in pts)
            {
                thePts[i] = new Base.Drawing.PointF(pt.X, pt.Y);
                i++;
            }
            return thePts;
        }

        /// <summary>
        /// The first queued setting, or the program's plot settings when the queue is empty.
        /// </summary>
        public CommonSettings.CurrentSettingsPlot Get()
        {
            if (PlotSettingsList.Count > 0)
                return (CommonSettings.CurrentSettingsPlot)PlotSettingsList[0];       
            
            return PgmSet.GetPlotSettings;
        }

        /// <summary>
        /// An index at or past the end of the queue falls back to the program's plot settings.
        /// </summary>
        public CommonSettings.CurrentSettingsPlot Get(int ix)
        {
            if (PlotSettingsList.Count > ix)
                return (CommonSettings.CurrentSettingsPlot)PlotSettingsList[ix];

            return PgmSet.GetPlotSettings;
        }

        public int Count() { return PlotSettingsList.Count; }

        /// <summary>
        /// Logs the page size and the clip size; with metric distances both are multiplied by 25.4,
        /// otherwise the clip is logged unchanged.
        /// </summary>
        private void ReportClipSizeError(Base.Drawing.RectangleF clipPath, Base.Drawing.RectangleF visibleClip)
        {
            Base.Drawing.RectangleF approxPageSize = clipPath;
            Base.Drawing.RectangleF approxClipSize = clipPath;

            Base.Drawing.RectangleF pageSize;
            if (PgmSet.DistanceMetric)
            {
                pageSize = new Base.Drawing.RectangleF(visibleClip.X * 25.4F,
                    visibleClip.Y * 25.4F,
                    visibleClip.Width * 25.4F,
                    visibleClip.Height * 25.4F);
                approxClipSize = new Base.Drawing.RectangleF(approxPageSize.X * 25.4F,
                    approxPageSize.Y * 25.4F,
                    approxPageSize.Width * 25.4F,
                    approxPageSize.Height * 25.4F);
            }
            else
            {
                pageSize = new Base.Drawing.RectangleF(visibleClip.Location, visibleClip.Size);
            }

            drawArea.JobLogMng.StartLine(ResourcesBase.PDN_Resources.GetString("mc.Plot.Papersize.Large.01"));
            drawArea.JobLogMng.WriteLine(ResourcesBase.PDN_Resources.GetString("mc.Plot.Papersize.Large.02") + pageSize.ToString());
            drawArea.JobLogMng.WriteLine(true, ResourcesBase.PDN_Resources.GetString("mc.Plot.Papersize.Large.03") + approxClipSize.ToString());
        }

        /// <summary>
        /// Any failure while showing the message box is swallowed, so error reporting cannot throw.
        /// </summary>
        protected void PrintError(string msg)
        {
            try
            {
                Base.MessageBox.Show(msg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The single point from the visible clip is transformed and then turned into a size in
        /// factor units per inch, e.g. 5100 device units at 600 dpi with factor 100 gives 850.
        /// </summary>
        private Base.Drawing.RectangleF GetRealPageBounds(Base.Drawing.GraphicsObject g, float factor)
        {
            Base.Drawing.PointF[] pageBounds = new Base.Drawing.PointF[1] { g.VisibleClipBounds() };
            DrawingToolsEx.TransformPoints(g, pageBounds, true);

            float dpix = g.DpiX;
            float dpiy = g.DpiY;

            return new Base.Drawing.RectangleF(0.0f, 0.0f, pageBounds[0].X * factor / dpix, pageBounds[0].Y * factor / dpiy);
        }

        /// <summary>
        /// The reverse step: factor units are multiplied by dpi / factor, e.g. 850 at 600 dpi gives
        /// 5100, and transformed. The second point is returned as the width and height.
        /// </summary>
        private Base.Drawing.RectangleF TranslateBounds(Base.Drawing.GraphicsObject g, Base.Drawing.Rectangle bounds, float factor)
        {
            float dpix = g.DpiX;
            float dpiy = g.DpiY;

            Base.Drawing.PointF[] realBounds = new Base.Drawing.PointF[2] { new Base.Drawing.PointF(bounds.X * dpix / factor, bounds.Y * dpiy / factor), new Base.Drawing.PointF(bounds.Width * dpix / factor, bounds.Height * dpiy / factor) };
            DrawingToolsEx.TransformPoints(g, realBounds, false);

            return new Base.Drawing.RectangleF(realBounds[0].X, realBounds[0].Y, realBounds[1].X, realBounds[1].Y);
        }
    }

}
