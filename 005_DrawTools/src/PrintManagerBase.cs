/*
 * Prints, previews and exports a drawing to PDF or DXF, one page of plot settings at a time.
 * InitializePrintPreviewControl resets the result flags, fixes the output type and builds the
 * output file name. Print_PrintStart stores the drawing manager, rewinds to page one and prepares
 * surfaces and annotations. The caller then calls Print_PrintPage until it returns false, and
 * Print_PrintEnd afterwards. The virtual hooks end in Print_PrintFinal, which restores surface
 * display and posts a rebuild. The class state shared between these calls is PlotSettingsList,
 * csPlot, csPrint, pagenow and the plotComplete, plotError and plotExport flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Base;
using Base.Drawing;
using CommonSettings;
using ResourcesBase;
using PointD = JaltaRa.PointD;
using SurveyMaths = JaltaRa.SurveyMaths;

namespace DrawTools;

/// <summary>
/// Base print manager: it holds the shared state and the page rendering, while most virtual hooks
/// here do nothing or only restore the display, so a derived class supplies the forms and dialogs.
/// </summary>
public class PrintManagerBase : IDisposable
{
	/// <summary>
	/// Total page count; Print_PrintPage advances pagenow until it reaches this value.
	/// </summary>
	public int pages = 1;

	/// <summary>
	/// One-based current page; Print_PrintPage reads PlotSettingsList at pagenow - 1.
	/// </summary>
	public int pagenow = 1;

	protected CurrentSettings PgmSet;

	protected DrawAreaControl drawArea;

	protected DrawControlManager printDcmMng;

	/// <summary>
	/// Per-page plot settings in page order, with index 0 for page 1; 48 is only the starting
	/// capacity.
	/// </summary>
	protected ArrayList PlotSettingsList;

	public bool Preview;

	public ListTitleBlock PrintTitleBlock;

	public CurrentSettingsPlot csPlot;

	public CurrentSettingsPrinter csPrint;

	/// <summary>
	/// Incremented on every InitializePrintPreviewControl call, starting from 100.
	/// </summary>
	protected long plotSettingsID = 100L;

	public File_MCD.MCsymbolfile NorthPointSymbol;

	public string currentPrintFilePath;

	public string currentPlotFileNameOnly;

	public string currentDocFilePath;

	/// <summary>
	/// Set once the last page is printed or an error stops the plot; Print_PrintPage returns its
	/// negation.
	/// </summary>
	public bool plotComplete;

	public bool plotError;

	/// <summary>
	/// True when the caller supplied an explicit plot name; Print_PrintPage clears it after the
	/// first page it renders.
	/// </summary>
	public bool plotExport;

	/// <summary>
	/// Number appended to default plot file names; Clear resets it to 1.
	/// </summary>
	public int plotNumber;

	/// <summary>
	/// Keeps the drawing area and takes the program settings and their printer settings from its
	/// application.
	/// </summary>
	public PrintManagerBase(DrawAreaControl dac)
	{
		drawArea = dac;
		PgmSet = dac.GetApp().PgmSet;
		csPrint = PgmSet.GetPrinterSettings;
		PlotSettingsList = new ArrayList(48);
	}

	/// <summary>
	/// Empties the plot settings list and resets plotNumber to 1; printDcmMng is released by
	/// Print_PrintEnd, not here.
	/// </summary>
	public void Dispose()
	{
		Clear();
		ClearList();
	}

	public void Clear()
	{
		PlotSettingsList.Clear();
		plotNumber = 1;
	}

	public void Initial()
	{
		currentDocFilePath = Utility.GetCurrentPathFromDocMngFileName(drawArea);
	}

	public virtual void PageSetup()
	{
	}

	public virtual void PrintSetup()
	{
		drawArea.PostDisposePrintPreview();
	}

	/// <summary>
	/// Base version draws nothing and reports false.
	/// </summary>
	public virtual bool PrintPreview(File_MCD.MCD mcd, bool portrait)
	{
		return false;
	}

	/// <summary>
	/// Base version ignores plotname and plotNo and only runs the end-of-plot restore.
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
	/// Drops any pending preview before restoring surfaces, pen thickness and display.
	/// </summary>
	public virtual void PrintOrPlot(bool portrait)
	{
		drawArea.PostDisposePrintPreview();
		Print_PrintFinal();
	}

	/// <summary>
	/// Base version leaves settingsID untouched and returns default page settings.
	/// </summary>
	public virtual Base.PageSettings GetPrinterSettings(ref long settingsID)
	{
		return new Base.PageSettings();
	}

	public virtual void ResetPrintSettings()
	{
		drawArea.PostDisposePrintPreview();
	}

	public virtual void DisposePrintPreview()
	{
	}

	protected virtual void CreatePrintPreviewForm(string type)
	{
	}

	protected virtual bool LoadPrintPreviewForm()
	{
		return false;
	}

	/// <summary>
	/// Passes an empty plot name, so the overload below builds a default file name. Any exception
	/// yields the thread, waits 100 ms, sets plotError and shows the message.
	/// </summary>
	public void InitializePrintPreviewControl(string type, bool portrait)
	{
		try
		{
			InitializePrintPreviewControl(type, "", portrait);
		}
		catch (Exception ex)
		{
			Thread.Sleep(0);
			Thread.Sleep(100);
			plotError = true;
			PrintError(ex.Message);
		}
	}

	/// <summary>
	/// Resets the three result flags before anything else, so results from an earlier plot cannot
	/// leak into this one. PrintType and Portrait are written before the form is created and before
	/// IsPDF and IsDXF are read.
	/// </summary>
	public void InitializePrintPreviewControl(string type, string plotname, bool portrait)
	{
		plotComplete = false;
		plotError = false;
		plotExport = false;
		plotSettingsID++;
		drawArea.StartConsole();
		csPrint.PrintType = type;
		csPrint.Portrait = portrait;
		CreatePrintPreviewForm(type);
		if (csPrint.IsPDF || csPrint.IsDXF)
		{
			// Default name is the document file name plus suffix and plot number. For example,
			// document Site.mcd, suffix _Plot and plotNumber 3 give Site_Plot_3.
			if (string.IsNullOrEmpty(plotname))
			{
				string plotSuffix = string.Format(drawArea.NameMng.GetNameString("DXF.Plot.Suffix", "_Plot") + "_{0}", plotNumber);
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(Utility.GetCurrentPathFromDocMngFileName(drawArea));
				csPrint.PrintFileName = (currentPlotFileNameOnly = fileNameWithoutExtension + plotSuffix);
			}
			else
			{
				csPrint.PrintFileName = (currentPlotFileNameOnly = plotname);
				plotExport = true;
			}
			// Target_DXF on the program plot settings is true only for DXF output; PDF and printer
			// output set it to false.
			drawArea.GetApp().PgmSet.GetPlotSettings.Target_DXF = csPrint.IsDXF;
		}
		else
		{
			drawArea.GetApp().PgmSet.GetPlotSettings.Target_DXF = false;
		}
		// The form loader's return value becomes plotError, so true means failure; the base loader
		// returns false.
		plotError = LoadPrintPreviewForm();
	}

	public virtual void PrintPDFPage(Base.Images.BitmapObject bitmap)
	{
	}

	/// <summary>
	/// Prepares a print run: stores the drawing manager used by every page, rewinds to page 1 and
	/// reads the first page's settings.
	/// </summary>
	public virtual void Print_PrintStart(DrawControlManager dcmPrint, bool previewIn)
	{
		printDcmMng = dcmPrint;
		Preview = previewIn;
		pagenow = 1;
		csPlot = Get();
		// Surface selection applies only when contours or triangles are requested and not all
		// surfaces are plotted. Print_PrintFinalSurfaces undoes it under the same test.
		if (csPlot.DXF_ContourLines || csPlot.DXF_WireFrame_Triangles)
		{
			if (!csPlot.PlotAllSurfaces)
			{
				if (csPlot.PlotSingleSurface)
				{
					drawArea.MCDMng.SetSurfaceToPlot(csPlot.SurfaceToPlot, csPlot.DXF_ContourLines, csPlot.DXF_WireFrame_Triangles, true);
					drawArea.LayerMng.SystemLayerSurfacesRestoreVisible();
				}
				else if (csPlot.PlotMergeSurface)
				{
					// Merge mode plots the natural surface named in the general settings, passing
					// false where single-surface mode passes true.
					drawArea.MCDMng.SetSurfaceToPlot(PgmSet.GetGeneralSettings.NaturalSurfaceName, csPlot.DXF_ContourLines, csPlot.DXF_WireFrame_Triangles, false);
					drawArea.LayerMng.SystemLayerSurfacesRestoreVisible();
				}
			}
		}
		// Annotations are built only for non-DXF output; the plot scale string is read as a number
		// and truncated to int.
		if (csPlot.Annotate_On_Plot && !csPlot.Target_DXF)
		{
			int scale = (int)PgmSet.NumberValue(csPlot.PlotScale);
			AnnotationListManager annotationListManager = new AnnotationListManager("Plot", true, false);
			drawArea.LayerMng.LoadAnnotationLists(annotationListManager);
			CommonSettings.Annotation.AnnotationData annotationData = new CommonSettings.Annotation.AnnotationData(false, false, drawArea.DcmMng.GetScaledPixels(96), false, annotationListManager.Function);
			// If the annotation file does not load, the method returns here; the surface selection
			// above stays in effect.
			if (!annotationData.LoadAnnotationFile(drawArea.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate)))
			{
				return;
			}
			AnnotationTool annotationTool = new AnnotationTool(drawArea, drawArea.LayerMng, annotationData, drawArea.GetApp().PgmSet.GetPlotSettings, null);
			annotationTool.SetScaleAndRotationAnnotate(scale);
			annotationTool.LoadStartPositions(false);
			annotationTool.TemporaryEntities = true;
			try
			{
				DrawPath drawPath = new DrawPath("ANNOTABLE", "Table");
				annotationTool.StartStringTable(drawPath);
				// Segments that UpdateRelatedEntities returns are removed from the list before the
				// rest are created as temporary entities.
				List<CommonSettings.Annotation.LineSegment> segments = drawArea.UpdateRelatedEntities(annotationListManager.GetPointsUpdated(), true, false, false, scale);
				annotationListManager.RemoveItems(segments);
				annotationTool.CreateAnnotations(annotationListManager.GetItems(), "Create");
			}
			catch (Exception e)
			{
				// Annotation failures go to the program-wide handler and do not stop the print
				// run.
				DrawTools.App.ProgramException.UnhandledException(e, true);
			}
		}
	}

	/// <summary>
	/// Renders page pagenow to graphic, or to a DXF file when the output type is DXF. Returns true
	/// while more pages remain and false after the last page or an error.
	/// </summary>
	public bool Print_PrintPage(GraphicsObject graphic, RectangleF pagebounds)
	{
		DXFManager dXFManager = null;
		double originX = 0.0;
		double originY = 0.0;
		double pageWidth = 0.0;
		double pageHeight = 0.0;
		float plotScale = 0f;
		float rotation = -0f;
		printDcmMng.IncludeSelected = true;
		printDcmMng.PlotActive = true;
		bool greyScale = false;
		bool blackWhite = false;
		bool isDxf = csPrint.IsDXF;
		// More than one plot setting makes each DXF file name carry a page number.
		bool multiplePlots = Count() > 1;
		bool dxfExtents = false;
		bool terrainDrawn = false;
		drawArea.PlotLayer = null;
		// The view's contour and triangle flags are saved here, because they are overwritten from
		// the plot settings below and restored at the end.
		bool drawContours = PgmSet.GetViewSettings.DrawContours;
		bool drawTriangles = PgmSet.GetViewSettings.DrawTriangles;
		if (isDxf)
		{
			dXFManager = new DXFManager(drawArea, printDcmMng);
		}
		try
		{
			// Without an entry for this page, csPlot keeps its current value and origin, size and
			// scale stay zero. A failed double.Parse marks the plot as both failed and complete.
			if (Count() > pagenow - 1)
			{
				csPlot = Get(pagenow - 1);
				printDcmMng.SetCurrentPlot(csPlot, true, PgmSet.TextScaleUp);
				greyScale = Utility.IsTrue(csPlot.GreyScale);
				blackWhite = Utility.IsTrue(csPlot.BlackWhite);
				pageHeight = double.Parse(csPlot.PageHeight);
				pageWidth = double.Parse(csPlot.PageWidth);
				dxfExtents = csPlot.DXF_Extents;
				originX = double.Parse(csPlot.OriginX);
				originY = double.Parse(csPlot.OriginY);
				// The scale is copied into the page and program plot settings as text scale, so
				// code reading PgmSet sees this page's values.
				plotScale = (float)PgmSet.NumberValue(csPlot.PlotScale);
				csPlot.PlotTextScale = (int)plotScale;
				csPlot.PlotTextScaleInput = (int)plotScale;
				float rotationValue = (float)PgmSet.NumberValue(csPlot.Rotation);
				rotation = (csPlot.PlotTextRotation = rotationValue);
				PgmSet.GetPlotSettings.OriginX = csPlot.OriginX;
				PgmSet.GetPlotSettings.OriginY = csPlot.OriginY;
				PgmSet.GetPlotSettings.Rotation = csPlot.Rotation;
				PgmSet.GetPlotSettings.PlotTextRotation = rotation;
				PgmSet.GetPlotSettings.PlotTextScale = (int)plotScale;
				PgmSet.GetPlotSettings.PlotTextScaleInput = (int)plotScale;
				// Rotation is applied about the plot origin, negated, and only when it is
				// non-zero.
				if (!SurveyMaths.iszero(rotation))
				{
					printDcmMng.SetRotation(SurveyMaths.degrees(rotation * -1f), originX, originY);
				}
				csPlot.Target_DXF = isDxf;
				if (isDxf)
				{
					dXFManager.PlotSettings = csPlot;
				}
			}
		}
		catch (Exception ex)
		{
			plotError = (plotComplete = true);
			drawArea.JobLogMng.StartLine(ex.Message);
		}
		// Export mode opens the given plot name. Otherwise the file goes beside the document with
		// a three-digit page suffix for multi-plot runs; for example, Site_Plot_1 on page 2
		// becomes Site_Plot_1002.
		if (isDxf && !plotError)
		{
			if (plotExport)
			{
				isDxf = dXFManager.OpenDocument(currentPlotFileNameOnly, false);
			}
			else
			{
				isDxf = dXFManager.OpenDocument(currentDocFilePath, multiplePlots ? (currentPlotFileNameOnly + string.Format("{0:000}", pagenow)) : currentPlotFileNameOnly);
			}
			// A failed open is logged and shown, and the page is marked failed and complete.
			if (!isDxf)
			{
				drawArea.JobLogMng.StartLine(PDN_Resources.GetString("mc.Plot.DXF.Open.Error.01") + dXFManager.CurrentFileName);
				MessageBox.Show(string.Format(PDN_Resources.GetString("mc.Plot.DXF.Open.Error.02"), dXFManager.CurrentFileName), string.Format(PDN_Resources.GetString("mc.Plot.DXF.Open.Error.03")));
				plotError = (plotComplete = true);
			}
			dXFManager.Preview = false;
		}
		// Grey scale gives greyscale without colour; black-and-white turns off both colour and
		// greyscale.
		printDcmMng.UseColour = !greyScale && !blackWhite;
		printDcmMng.UseGreyScale = !blackWhite;
		PgmSet.GetViewSettings.DrawContours = csPlot.DXF_ContourLines;
		PgmSet.GetViewSettings.DrawTriangles = csPlot.DXF_WireFrame_Triangles;
		PenManager penManager = Platform.GetPenManager();
		// Fixed pen ids in the shared pen manager: black lines, text, and the north point; the
		// manager is disposed after the page.
		int blackPen = 100;
		int textPen = 101;
		int northPointPen = 102;
		penManager.Set(blackPen, new Pen(Color.Black, 0f));
		penManager.Set(textPen, new Pen(greyScale ? Color.Gray : Color.LightBlue, 0f));
		penManager.Set(northPointPen, new Pen(greyScale ? Color.Black : Color.FromWin32(csPlot.NorthPointColour), 0f));
		graphic.SetPens(penManager);
		RectangleF pageBounds = new RectangleF(pagebounds.Location, pagebounds.Size);
		// When printing, the bounds come from the device's visible clip, scaled to hundredths of
		// an inch. Both paths then convert them back through TranslateBounds.
		if (!Preview)
		{
			pageBounds = GetRealPageBounds(graphic, 100f);
			pageBounds = new RectangleF(pageBounds.Location.X, pageBounds.Location.Y, pageBounds.Size.Width, pageBounds.Size.Height);
		}
		pageBounds = TranslateBounds(graphic, Rectangle.Truncate(pageBounds), 100f);
		printDcmMng.SetDeviceScreen(absolutesize: true, originX, originY, new RectangleF(pageBounds.X, pageBounds.Y, pageBounds.Width, pageBounds.Height), graphic.DpiX, graphic.DpiY, csPlot.PlotTextScaleInput);
		// WindowPoints is a flat x,y list. The arrays hold one slot per pair plus one closing
		// point; for example, 8 values give 4 points plus the closing copy, 5 in all.
		int windowPointCount = PrintTitleBlock.WindowPoints.Count;
		PrintTitleBlock.ShiftToZeroOrigin();
		JaltaRa.PointF[] windowPoints = new JaltaRa.PointF[windowPointCount / 2 + 1];
		byte[] pointTypes = new byte[windowPointCount / 2 + 1];
		int borderPointCount = PrintTitleBlock.BorderPoints.Count;
		JaltaRa.PointF[] borderPoints = null;
		// The first seven border values are skipped and the rest are read as pairs. Fewer than 9
		// values leave borderPoints null; 15 values give (15 - 7) / 2 = 4 points.
		if (borderPointCount >= 9)
		{
			borderPoints = new JaltaRa.PointF[(borderPointCount - 7) / 2];
		}
		PointD[] paperPoints = new PointD[3]
		{
			new PointD(),
			new PointD(),
			new PointD()
		};
		int windowIndex = 0;
		int borderIndex = 0;
		JaltaRa.PointF firstPoint = new JaltaRa.PointF();
		float paperDirection = -1f;
		pointTypes[0] = 0;
		// The first pair is kept to close the window outline after the loop.
		float x = (float)(double)PrintTitleBlock.WindowPoints[0];
		float y = (float)(double)PrintTitleBlock.WindowPoints[1];
		float pointX = 0f;
		float pointY = 0f;
		for (int i = 1; i < windowPointCount; i += 2)
		{
			pointX = (float)(double)PrintTitleBlock.WindowPoints[i - 1];
			pointY = (float)(double)PrintTitleBlock.WindowPoints[i];
			// Each point is scaled by 1 / 0.0254 and its y is negated and offset by the page
			// height, turning the title block's upward y into downward page y.
			windowPoints[windowIndex] = new JaltaRa.PointF(pointX / 0.0254f, pointY / -0.0254f + pageBounds.Height);
			if (windowIndex > 0)
			{
				// Path point type 0 starts the figure and 1 draws a line, so the window becomes
				// one closed polyline.
				pointTypes[windowIndex] = 1;
			}
			else
			{
				firstPoint.X = pointX;
				firstPoint.Y = pointY;
			}
			windowIndex++;
		}
		windowPoints[windowIndex] = new JaltaRa.PointF(x / 0.0254f, y / -0.0254f + pageBounds.Height);
		pointTypes[windowIndex] = 1;
		windowIndex++;
		for (int j = 8; j < PrintTitleBlock.BorderPoints.Count; j += 2)
		{
			pointX = (float)(double)PrintTitleBlock.BorderPoints[j - 1];
			pointY = (float)(double)PrintTitleBlock.BorderPoints[j];
			borderPoints[borderIndex] = new JaltaRa.PointF(pointX / 0.0254f, pointY / 0.0254f);
			borderIndex++;
		}
		float shiftX = 0f;
		float shiftY = 0f;
		RectangleF titleBounds;
		// Title bounds come from the window outline when there is no border. Otherwise they come
		// from the border's extents, which are measured before each point's y is flipped.
		if (borderPoints == null)
		{
			titleBounds = DrawingToolsEx.PathGetBounds(GetBaseDrawingPointFArray(windowPoints), pointTypes);
		}
		else
		{
			File_MCD.MCheader borderExtents = new File_MCD.MCheader();
			borderExtents.mine = 9999999.0;
			borderExtents.minn = 9999999.0;
			borderExtents.maxe = -9999999.0;
			borderExtents.maxn = -9999999.0;
			for (int k = 0; k < borderPoints.Length; k++)
			{
				if (borderExtents.mine > borderPoints[k].X)
				{
					borderExtents.mine = borderPoints[k].X;
				}
				if (borderExtents.maxe < borderPoints[k].X)
				{
					borderExtents.maxe = borderPoints[k].X;
				}
				if (borderExtents.minn > borderPoints[k].Y)
				{
					borderExtents.minn = borderPoints[k].Y;
				}
				if (borderExtents.maxn < borderPoints[k].Y)
				{
					borderExtents.maxn = borderPoints[k].Y;
				}
				borderPoints[k].Y = borderPoints[k].Y * -1f + pageBounds.Height;
			}
			titleBounds = new RectangleF((float)borderExtents.mine, (float)borderExtents.minn, (float)(borderExtents.maxe - borderExtents.mine), (float)(borderExtents.maxn - borderExtents.minn));
			shiftX = (float)borderExtents.mine;
			shiftY = (float)borderExtents.minn * -1f;
		}
		// Centres the title block on the page, then subtracts the border's minimum corner. For
		// example, a page width of 1100, title width of 1000 and mine of 20 give X = 50 - 20 = 30.
		JaltaRa.PointF pageShift = new JaltaRa.PointF((pageBounds.Width - titleBounds.Width) / 2f, (pageBounds.Height - titleBounds.Height) / -2f);
		pageShift.X -= shiftX;
		pageShift.Y -= shiftY;
		// Only graphic output gets the white page fill and the title block drawing; DXF skips
		// them.
		if (!isDxf)
		{
			DrawingToolsEx.FillRectangle(graphic, Color.FromArgb(255, 255, 255), pageBounds);
		}
		printDcmMng.SetDeviceScreenShift(pageShift);
		if (!isDxf)
		{
			// Images are forced on while the title block is drawn, and the page's own setting is
			// restored afterwards.
			bool plotImages = printDcmMng.CurrentPlot.PlotImages;
			printDcmMng.CurrentPlot.PlotImages = true;
			printDcmMng.FixedPlotOrDraw = true;
			if (borderPoints != null && borderPoints.Length != 0)
			{
				// Border points are drawn as separate segments: 0-1, 2-3 and so on.
				for (int l = 1; l < borderPoints.Length; l += 2)
				{
					DrawingToolsEx.DrawLineWorker(graphic, penManager.GetPen(blackPen), borderPoints[l - 1].X + pageShift.X, borderPoints[l - 1].Y + pageShift.Y, borderPoints[l].X + pageShift.X, borderPoints[l].Y + pageShift.Y);
				}
			}
			// Pass 0 draws images and pass 1 draws text and arcs, so text and arcs land on top of
			// the images.
			for (int pass = 0; pass < 2; pass++)
			{
				for (int entityIndex = 0; entityIndex < PrintTitleBlock.DrawEntities.Count; entityIndex++)
				{
					Entity entity = (Entity)PrintTitleBlock.DrawEntities[entityIndex];
					if (pass == 1)
					{
						if (entity.GetType() == typeof(DrawText))
						{
							DrawText drawText = (DrawText)entity;
							paperPoints[0].Copy(drawText.InsertEast, drawText.InsertNorth);
							DrawingToolsEx.TransformPointsToPaper(1, paperPoints, pageShift, pageBounds.Height, paperDirection);
							DrawingToolsEx.DrawTextToBorder(graphic, penManager.GetPen(textPen), drawText, new PointF((float)paperPoints[0].X, (float)paperPoints[0].Y), drawText.Height / 25.4f);
						}
						else if (entity.GetType() == typeof(Draw2PointArc))
						{
							Draw2PointArc draw2PointArc = (Draw2PointArc)entity;
							for (int pointIndex = 0; pointIndex < 3; pointIndex++)
							{
								paperPoints[pointIndex].Copy(draw2PointArc.GetPointD(pointIndex));
							}
							DrawingToolsEx.TransformPointsToPaper(3, paperPoints, pageShift, pageBounds.Height, paperDirection);
							DrawingToolsEx.DrawArc(graphic, printDcmMng, penManager.GetPen(blackPen), paperPoints[0], paperPoints[2], paperPoints[1], false, true);
						}
					}
					else if (pass == 0 && entity.GetType() == typeof(DrawImage))
					{
						DrawImage drawImage = (DrawImage)entity;
						paperPoints[0].Copy(drawImage.InsertEast, drawImage.InsertNorth);
						DrawingToolsEx.TransformPointsToPaper(1, paperPoints, pageShift, pageBounds.Height, paperDirection);
						// The image height (scaled by 1 / 0.0254) is subtracted from the paper y
						// before the image rectangle is drawn from that corner.
						paperPoints[0].Y -= (float)drawImage.Height / 0.0254f;
						drawImage.Draw(graphic, printDcmMng, blackPen, new RectangleF((float)paperPoints[0].X, (float)paperPoints[0].Y, (float)drawImage.Width / 0.0254f, (float)drawImage.Height / 0.0254f), true);
					}
				}
			}
			printDcmMng.FixedPlotOrDraw = false;
			printDcmMng.CurrentPlot.PlotImages = plotImages;
		}
		// The window outline is shifted by the same offset so the clip or DXF boundary matches the
		// centred title block.
		if (windowPoints != null)
		{
			for (int pointIndex = 0; pointIndex < windowPoints.Length; pointIndex++)
			{
				windowPoints[pointIndex].X += pageShift.X;
				windowPoints[pointIndex].Y += pageShift.Y;
			}
		}
		// The north point comes from the title block when requested and present, otherwise from
		// the named symbol; it stays null when neither applies.
		File_MCD.MCsymbolfile northPointSymbol = null;
		if (csPlot.NorthPointFromTitleBlock && PrintTitleBlock.NorthPointSymbol != null)
		{
			northPointSymbol = PrintTitleBlock.NorthPointSymbol;
		}
		else if (!csPlot.NorthPointFromTitleBlock && !string.IsNullOrEmpty(csPlot.NorthPointName))
		{
			northPointSymbol = drawArea.SymMng.GetSymbol(File_MCD.MC_Constants.SymbolType.NorthPoint, csPlot.NorthPointName);
		}
		using (GraphicsPathObject graphicsPathObject = Platform.GetGraphicsPath(GetDrawingPointFArray(windowPoints), pointTypes))
		{
			if (isDxf)
			{
				PointF[] pathPoints = graphicsPathObject.GetPathPoints();
				RectangleF bounds = graphicsPathObject.GetBounds();
				RectangleF outlineBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
				ArrayList boundaryPoints = new ArrayList();
				// With DXF extents on, the boundary point list stays empty and only the outline
				// bounds are passed.
				if (!dxfExtents)
				{
					for (int index = 0; index < pathPoints.Length; index++)
					{
						WorldPoint item = new WorldPoint(pathPoints[index].X, pathPoints[index].Y);
						boundaryPoints.Add(item);
					}
				}
				dXFManager.SetPolygonBoundary(boundaryPoints, outlineBounds, pageBounds.Height, dxfExtents);
				// Export to file only converts to DXF units; plots also shift the origin.
				dXFManager.CurrentDatumShift = (csPlot.DXF_Export_To_File ? DXFManager.DatumShift.ToDxfUnits : (DXFManager.DatumShift.ToDxfUnits | DXFManager.DatumShift.ShiftOrigin));
				double viewHeight = 9999999.0;
				double viewWidth = 9999999.0;
				double centreX = -9999999.0;
				double centreY = -9999999.0;
				// Export centres the view on the whole drawing's header extents. Plots use the
				// page size in user units times MILLIMETRE_CONVERT over the text scale, centred at
				// half width and half height.
				if (csPlot.DXF_Export_To_File)
				{
					viewHeight = ((File_MCD.MCD_Data)drawArea.mcd).MChead.maxn - ((File_MCD.MCD_Data)drawArea.mcd).MChead.minn;
					viewWidth = ((File_MCD.MCD_Data)drawArea.mcd).MChead.maxe - ((File_MCD.MCD_Data)drawArea.mcd).MChead.mine;
					centreX = ((File_MCD.MCD_Data)drawArea.mcd).MChead.mine + viewWidth / 2.0;
					centreY = ((File_MCD.MCD_Data)drawArea.mcd).MChead.minn + viewHeight / 2.0;
				}
				else
				{
					viewHeight = PgmSet.ConvertDistanceToUser(pageHeight) * (drawArea.MILLIMETRE_CONVERT / (double)csPlot.PlotTextScale);
					viewWidth = PgmSet.ConvertDistanceToUser(pageWidth) * (drawArea.MILLIMETRE_CONVERT / (double)csPlot.PlotTextScale);
					centreX = viewWidth / 2.0;
					centreY = viewHeight / 2.0;
				}
				dXFManager.CentreX = centreX;
				dXFManager.CentreY = centreY;
				dXFManager.ViewPortHeight = viewHeight;
				// If the header fails, nothing is exported and isDxf becomes false, which also
				// skips Final and Dispose below.
				isDxf = dXFManager.Header(plotScale);
				if (isDxf)
				{
					dXFManager.StartExport(northPointSymbol);
					dXFManager.DxfWindowDatumAndPlot(windowPoints, PrintTitleBlock.OriginPoint);
					dXFManager.MainLine();
					if (dXFManager.PlotSettings.DXF_WireFrame_Triangles || dXFManager.PlotSettings.DXF_ContourLines)
					{
						SmoothContours smoothContours = new SmoothContours(drawArea, temporary: false);
						smoothContours.SetContourPlotSettings(printDcmMng.CurrentPlot);
						// System layers are cleared before the contours and triangles are rebuilt
						// into the DXF output.
						drawArea.LayerMng.TheSystemLayers.Clear();
						drawArea.ReBuildContourDisplayEntities(smoothContours, dXFManager, dXFManager.PlotSettings.DXF_ContourLines, dXFManager.PlotSettings.DXF_WireFrame_Triangles);
						smoothContours.PolyContour(dXFManager, null);
					}
					if (drawArea.LayerMng.TheLayers != null)
					{
						drawArea.LayerMng.TheLayers.Draw(dXFManager, graphic, printDcmMng, scaleText: true);
					}
					if (csPlot.PlotNorthPoint && northPointSymbol != null)
					{
						dXFManager.SetCurrentLayerName(drawArea.NameMng.GetNameString("DXF.Layer.North.Point"), 0f);
						PointD shift = new PointD(pageWidth * csPlot.NorthPointOffsetE, pageHeight * csPlot.NorthPointOffsetN);
						if (csPlot.DXF_Symbol_As_Block)
						{
							drawArea.SymMng.PlotInsertPointSymbol(dXFManager, printDcmMng, northPointSymbol, shift, new PointD(originX, originY), csPlot.PlotTextRotation);
						}
						else
						{
							drawArea.SymMng.PlotPointSymbol(dXFManager, graphic, printDcmMng, blackPen, northPointSymbol, shift, new PointD(originX, originY), (float)((float)csPlot.PlotTextScale / CSconstants.MCD_MILLIMETRE_CONVERT), csPlot.PlotTextRotation);
						}
					}
					drawArea.JobLogMng.StartLine("DXF " + string.Format(PDN_Resources.GetString("mc.Plot.Complete"), dXFManager.CurrentFileName));
				}
			}
			else
			{
				RectangleF clipBounds = DrawingToolsEx.SetClip(graphic, graphicsPathObject);
				// The page still prints when the clip exceeds the page width by more than 1%, but
				// the sizes are logged; a page of 1000 with a clip of 1011 is reported.
				if ((double)pageBounds.Width * 1.01 < clipBounds.Width)
				{
					ReportClipSizeError(clipBounds, pageBounds);
				}
				SmoothContours terrainContours = new SmoothContours(drawArea, temporary: true);
				// terrainDrawn makes the end of the method rebuild contour display entities with
				// the restored view flags.
				if (csPlot.DrawTerrain())
				{
					terrainDrawn = true;
					terrainContours.SetContourPlotSettings(printDcmMng.CurrentPlot);
					if (csPlot.PlotMergeSurface)
					{
						drawArea.CommandMergeSurfaces(terrainContours, csPlot.SurfaceToMerge, null);
						Layer mergeLayer = drawArea.LayerMng.TheSystemLayers.GetLayerByName("_MMAJ_" + drawArea.GetApp().PgmSet.GetGeneralSettings.NaturalSurfaceName);
						terrainContours.PolyContour(null, mergeLayer);
					}
					else
					{
						drawArea.LayerMng.TheSystemLayers.Clear();
						drawArea.ReBuildContourDisplayEntities(terrainContours, null, csPlot.DXF_ContourLines, csPlot.DXF_WireFrame_Triangles);
					}
				}
				if (csPlot.PlotNorthPoint && northPointSymbol != null)
				{
					PointD shift2 = new PointD(pageWidth * csPlot.NorthPointOffsetE, pageHeight * csPlot.NorthPointOffsetN);
					drawArea.SymMng.PlotPointSymbol(null, graphic, printDcmMng, northPointPen, northPointSymbol, shift2, new PointD(originX, originY), (float)((float)csPlot.PlotTextScale / CSconstants.MCD_MILLIMETRE_CONVERT), csPlot.PlotTextRotation);
				}
				drawArea.LayerMng.SetPensAndPlotToPrinter(graphic, printDcmMng, true);
			}
		}
		penManager.Dispose();
		DrawingToolsEx.ResetClip(graphic);
		// Example with pages = 3: calls 1 and 2 advance and return true, and call 3 completes the
		// plot and returns false. Any error completes it at once.
		if (pagenow < pages && !plotError)
		{
			pagenow++;
		}
		else
		{
			plotComplete = true;
			drawArea.StartConsole();
			if (plotError)
			{
				drawArea.StatusMessage("mc.Plot.Failed", "Plot Error");
			}
			else if (isDxf)
			{
				drawArea.StatusMessage("mc.Plot.Complete", dXFManager.CurrentFileName);
			}
		}
		// Every page is its own DXF file, so it is finished and disposed here.
		if (isDxf && dXFManager != null)
		{
			dXFManager.Final();
			dXFManager.Dispose();
		}
		// After the first page, later pages in the same run use the document-path naming.
		if (plotExport)
		{
			plotExport = false;
		}
		PgmSet.GetViewSettings.DrawContours = drawContours;
		PgmSet.GetViewSettings.DrawTriangles = drawTriangles;
		if (terrainDrawn)
		{
			drawArea.ReBuildContourDisplayEntities(null, null, PgmSet.GetViewSettings.DrawContours, PgmSet.GetViewSettings.DrawTriangles);
		}
		return !plotComplete;
	}

	/// <summary>
	/// For PDF, logs a file link and a status message and stores the link in currentPrintFilePath.
	/// Spaces are replaced with U+2000 only in the logged text.
	/// </summary>
	public virtual void Print_PrintEnd()
	{
		if (csPrint.IsPDF)
		{
			string exportFilePathAndName = Utility.GetExportFilePathAndName(currentDocFilePath, currentPlotFileNameOnly, PgmSet.GetGeneralSettings.DataFiles);
			string fileUrl = "file://" + exportFilePathAndName + ".pdf";
			drawArea.JobLogMng.StartLine(string.Format(PDN_Resources.GetString("mc.Plot.Complete"), fileUrl.Replace(' ', '\u2000')));
			drawArea.StatusMessage("mc.Plot.Complete", exportFilePathAndName + ".pdf");
			currentPrintFilePath = fileUrl;
		}
		// The drawing manager handed to Print_PrintStart is disposed here, so a new run needs a
		// new one.
		if (printDcmMng != null)
		{
			printDcmMng.Dispose();
			printDcmMng = null;
		}
	}

	/// <summary>
	/// Restores pen thickness for the screen paper scale, restores surfaces, and posts a rebuild
	/// without the console.
	/// </summary>
	protected void Print_PrintFinal()
	{
		drawArea.LayerMng.SetPenThickness(drawArea.DcmMng.PaperScale, true, drawArea.IsDgs);
		csPlot = Get();
		Print_PrintFinalSurfaces();
		drawArea.PostCommand("RebuildAllNoConsole");
	}

	protected void Print_PrintFinalSurfaces()
	{
		csPlot = Get();
		// Same test as Print_PrintStart, so only a run that changed surface selection restores it.
		if ((csPlot.DXF_ContourLines || csPlot.DXF_WireFrame_Triangles) && !csPlot.PlotAllSurfaces && (csPlot.PlotSingleSurface || csPlot.PlotMergeSurface))
		{
			drawArea.MCDMng.RestoreSurfaceDrawSettings();
			drawArea.LayerMng.SystemLayerSurfacesRestoreVisible();
		}
	}

	/// <summary>
	/// Append order is page order: the first plot added is page 1.
	/// </summary>
	public void Add(CurrentSettingsPlot plot)
	{
		PlotSettingsList.Add(plot);
	}

	public void ClearList()
	{
		PlotSettingsList.Clear();
	}

	protected PointF[] GetBaseDrawingPointFArray(JaltaRa.PointF[] pts)
	{
		PointF[] result = new PointF[pts.Length];
		int index = 0;
		foreach (JaltaRa.PointF pointF in pts)
		{
			result[index] = new PointF(pointF.X, pointF.Y);
			index++;
		}
		return result;
	}

	protected PointF[] GetDrawingPointFArray(JaltaRa.PointF[] pts)
	{
		PointF[] result = new PointF[pts.Length];
		int index = 0;
		foreach (JaltaRa.PointF pointF in pts)
		{
			result[index] = new PointF(pointF.X, pointF.Y);
			index++;
		}
		return result;
	}

	/// <summary>
	/// Returns the first page's settings, or the program's plot settings when the list is empty.
	/// </summary>
	public CurrentSettingsPlot Get()
	{
		if (PlotSettingsList.Count > 0)
		{
			return (CurrentSettingsPlot)PlotSettingsList[0];
		}
		return PgmSet.GetPlotSettings;
	}

	/// <summary>
	/// Falls back to the program's plot settings when ix is past the end of the list.
	/// </summary>
	public CurrentSettingsPlot Get(int ix)
	{
		if (PlotSettingsList.Count > ix)
		{
			return (CurrentSettingsPlot)PlotSettingsList[ix];
		}
		return PgmSet.GetPlotSettings;
	}

	public int Count()
	{
		return PlotSettingsList.Count;
	}

	/// <summary>
	/// Logs the printable and clip sizes. In metric mode both are multiplied by 25.4; otherwise the
	/// clip is logged as passed.
	/// </summary>
	private void ReportClipSizeError(RectangleF clipPath, RectangleF visibleClip)
	{
		RectangleF visibleBounds;
		RectangleF clipBounds = clipPath;
		RectangleF reportedClip = clipPath;
		if (PgmSet.DistanceMetric)
		{
			visibleBounds = new RectangleF(visibleClip.X * 25.4f, visibleClip.Y * 25.4f, visibleClip.Width * 25.4f, visibleClip.Height * 25.4f);
			reportedClip = new RectangleF(clipBounds.X * 25.4f, clipBounds.Y * 25.4f, clipBounds.Width * 25.4f, clipBounds.Height * 25.4f);
		}
		else
		{
			visibleBounds = new RectangleF(visibleClip.Location, visibleClip.Size);
		}
		drawArea.JobLogMng.StartLine(PDN_Resources.GetString("mc.Plot.Papersize.Large.01"));
		drawArea.JobLogMng.WriteLine(PDN_Resources.GetString("mc.Plot.Papersize.Large.02") + visibleBounds.ToString());
		drawArea.JobLogMng.WriteLine(showOnConsole: true, PDN_Resources.GetString("mc.Plot.Papersize.Large.03") + reportedClip.ToString());
	}

	/// <summary>
	/// Any exception from showing the message is swallowed.
	/// </summary>
	protected void PrintError(string msg)
	{
		try
		{
			MessageBox.Show(msg);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Inverse-transforms the clip point and scales it by factor / dpi with origin 0,0. With factor
	/// 100, 5100 pixels at 600 dpi give 850.
	/// </summary>
	private RectangleF GetRealPageBounds(GraphicsObject g, float factor)
	{
		PointF[] corner = new PointF[1] { g.VisibleClipBounds() };
		DrawingToolsEx.TransformPoints(g, corner, invert: true);
		float dpiX = g.DpiX;
		float dpiY = g.DpiY;
		return new RectangleF(0f, 0f, corner[0].X * factor / dpiX, corner[0].Y * factor / dpiY);
	}

	/// <summary>
	/// Reverses GetRealPageBounds by multiplying by dpi / factor and applying the forward
	/// transform; the size is transformed as a point. For example, 850 at 600 dpi gives 5100.
	/// </summary>
	private RectangleF TranslateBounds(GraphicsObject g, Rectangle bounds, float factor)
	{
		float dpiX = g.DpiX;
		float dpiY = g.DpiY;
		PointF[] points = new PointF[2]
		{
			new PointF(bounds.X * dpiX / factor, bounds.Y * dpiY / factor),
			new PointF(bounds.Width * dpiX / factor, bounds.Height * dpiY / factor)
		};
		DrawingToolsEx.TransformPoints(g, points, invert: false);
		return new RectangleF(points[0].X, points[0].Y, points[1].X, points[1].Y);
	}
}
