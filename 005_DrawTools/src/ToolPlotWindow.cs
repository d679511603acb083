/*
 * Runs an interactive plot-window tool that turns form entries and mouse picks into printer, PDF
 * or DXF output. ToolStart creates a fresh PlotSheetTracker and resets the print manager. In
 * "Plot" mode it also opens the input form and loads the job summary. GetInputData parses the form
 * into the tracker, validates it, and pushes it to the printer settings and the on-screen tracker.
 * NewEntity re-reads the input and builds one CurrentSettingsPlot per page through SetPlotDefault
 * and SetPagesDefault. It then dispatches on the Output list key and writes the first-page origin
 * and rotation back to the job summary. When start leaves no valid form, the tool goes straight to
 * a single-page PDF.
 */
using JaltaRa;
using System;
using Base.Drawing;
using ControlBase;
using CommonSettings;
using File_MCD;
using ResourcesBase;
using System.Threading;
using System.Data;

namespace DrawTools
{
    class ToolPlotWindow : ToolLine
    {
        /// <summary>
        /// Set only in "Plot" mode when the job summary loads. While null, NewEntity turns plot
        /// annotation off and skips UpdateJobSummary.
        /// </summary>
        CurrentSettingsJob jobSummary = null;
        /// <summary>
        /// Created in ToolStart, so ToolStart must run before ToolReload, ToggleSwitch,
        /// GetInputData or the mouse handlers, which all dereference it.
        /// </summary>
        private PlotSheetTracker plotSheet;
        /// <summary>
        /// Cleared on start, focus loss and ClearInput. While it is null, every mouse move redraws
        /// the sheet tracker.
        /// </summary>
        private DrawLine guide;
        /// <summary>
        /// Fixed-width text (width 12, three decimals) of the first page's origin, filled by
        /// SetPagesDefault. UpdateJobSummary trims it before storing.
        /// </summary>
        private string plotFirstPageOriginX = "";
        private string plotFirstPageOriginY = "";
        /// <summary>
        /// Sheet chosen in the form, compared with lastPlotSheetSelected. lastPlotSheetSelected is
        /// updated only after input fully validates, and an empty value marks the first selection.
        /// </summary>
        private string plotSheetSelected = "";
        private string lastPlotSheetSelected = "";
        /// <summary>
        /// Taken from the Output list key in GetInputData. Moving to or from PDFFile or
        /// PrinterPreview marks the tracker's page settings dirty.
        /// </summary>
        private PlotWindowOutputStyle outputStyle = PlotWindowOutputStyle.None;
        private JaltaRa.PointF currentStartPoint = new JaltaRa.PointF();

		public ToolPlotWindow(App.AppManager Appin) : base(Appin)
        {
        }

        /// <summary>
        /// Ex selects the mode. Only "Plot" makes ToolStart create the input form and load the job
        /// summary.
        /// </summary>
        public ToolPlotWindow(App.AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            base.Initial();

			Steps = 15;
			AddFirstMenuName("Print.PlotWindow");
			UseExtendedDataEntry = false;
            AllowNewPoint = false;
			SnapPoint = SnapTypeAllowed.PointSnap;
			SnapGrid = SnapTypeAllowed.GridSnap;
			AllowObjectSelectionMenu = true;
		}

		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);

			// A new tracker on each start, with the last selection cleared, so the next valid
			// input counts as an initial selection and moves focus to step 1.
			plotSheet = new PlotSheetTracker(drawArea);
			lastPlotSheetSelected = "";
            jobSummary = null;

			drawArea.PrintMng.Initial();

            if (Ex == "Plot")
            {
                if (!ValidInputForm())
				    InputForm = drawArea.FormFactory.CreateForm(ToolType);

				// The job summary goes to the form only the first time a plot is shown for the
				// document. PlotShown is set afterwards, so later starts skip it, while plot
				// defaults are still applied each time.
				if (drawArea.MCDMng.GetJobSummary(out jobSummary))
                {
					if (!drawArea.DocMng.PlotShown)
					{
						InputForm.SetExtraData("JobSummary", jobSummary);
					}
					drawArea.DocMng.PlotShown = true;

					jobSummary.SetPlotDefaults(App.PgmSet.GetPlotSettings);
				}
            }

			if (ValidInputForm())
			{
				// Switches persist on the tool, so they are added once even if ToolStart runs
				// again.
				if (Switches.Count == 0)
				{
					AddFormSwitch(drawArea, "10.Set.North.Point");
					AddFormSwitch(drawArea, "File.PlotSettings");
					AddFormSwitch(drawArea, "Tools.Options.Profiles");
					AddFormSwitch(drawArea, "File.PrinterPageSetup");
					AddFormSwitch(drawArea, "File.PrinterSetup");
					AddFormSwitch(drawArea, "File.LoadPlotSettings");
					AddFormSwitch(drawArea, "90.Change.Annotate.Settings");
				}


				// Starting with the north-point switch off makes a click set the plot origin
				// rather than the north point.
				if (Switches["10.Set.North.Point"])
				{
					Switches["10.Set.North.Point"] = false;
				}

				InputBringToFront();
				drawArea.DisplayStatusText(PDN_Resources.GetString("mc.Plot.Tips.01.Text"));
				Base.Platform.DoEvents();
				InputRefresh();
			}
			else
            {
				// With no form, this goes directly to a one-page PDF using the title block from
				// the program's plot settings.
				ToggleSwitch(drawArea, "Plot.To.PDF.DGS");
            }

			guide = null;
		}

       
		public override void ToolSetFocusLost(DrawAreaControl dac)
		{
			guide = null;
			base.ToolSetFocusLost(dac);
		}
        
		public override void ToolSetFocus(DrawAreaControl dac)
		{
			if (ValidInputForm())
			{
				InputRefresh();
			}
		}

		public override void ToolReload(DrawAreaControl drawArea)
		{
			plotSheet.IsPageSettingDirty = true;
			base.ToolReload(drawArea);
		}

		public override void ToolReDraw(DrawAreaControl dac)
		{
			base.ToolReDraw(dac);
			if (ValidInputForm())
			{
				ToolSetFocus(dac);
			}
		}

		public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
		{
		
			// SetPlotDefault is called with DXF extents on, which forces rows and cols to 1, so
			// exactly one PDF page is built. NextPrintNo is post-incremented so each print takes a
			// new number. The tool is then cancelled and the produced file is opened.
			if (data == "Plot.To.PDF.DGS")
			{
				plotSheet.SetDefaultsForPDF(drawArea, drawArea.GetApp().PgmSet.GetPlotSettings.TitleBlock);
				if (plotSheet.ttl != null)
				{
					TrackerUpdate(drawArea, plotSheet);
				}

				plotSheet.IsPageSettingDirty = true;
				plotSheet.GetPrinterSettings(drawArea);

				SetPagesDefault(drawArea, 1, SetPlotDefault((int)Print_Mng.PrintDestinationType.PrintPdf, true, true));
				drawArea.PrintMng.PrintTitleBlock = plotSheet.ttl;
				plotSheet.DXFPlotName = "";
				drawArea.PrintMng.PrintToPDF(plotSheet.DXFPlotName, drawArea.mcd.MCjob.NextPrintNo++, plotSheet.portrait);

				plotSheet.DXFPlotName = "";
				CloseInputForm();
				drawArea.ToolCancel("force");

				drawArea.SelectConsoleButton("Menu.500.457", false);
				drawArea.ReDrawAllConsole();
				Base.URLManager.OpenUrl(this, drawArea.PrintMng.currentPrintFilePath);
				return true;
			}

			// Reached through the command NewEntity posts for PDF output. It prints the pages
			// NewEntity already prepared, then closes the form and cancels the tool itself.
			if (data == "Plot.To.PDF")
			{
				
				drawArea.PrintMng.PrintToPDF(plotSheet.DXFPlotName, drawArea.mcd.MCjob.NextPrintNo++, plotSheet.portrait);

				CloseInputForm();
				drawArea.ToolCancel("force");
				drawArea.ReDrawAllConsole();
				return true;
			}

			if (data == "Export.DXF")
			{
				plotSheet.DXFPlotName = drawArea.PrintMng.currentPlotFileNameOnly;

				// Indices follow the same field order as OnMouseUp, where 4 and 5 are coordinates
				// and 7 is rotation. Fields from 4 onward are cleared, then the origin is set to
				// 0,0, index 6 (scale in GetInputData order) to 1000 and rotation to 0.
				string[] dxf = new string[10];
				dxf[0] = "";
				dxf[1] = "";
				dxf[2] = "";
				dxf[3] = "";
				dxf[4] = "0";
				dxf[5] = "0";
				dxf[6] = "1000";
				dxf[7] = "0";

				if (ValidInputForm())
				{
					InputForm.SendCommand("InputForm.InternalFlag.True");
					InputForm.SendCommand("InputForm.SaveEntries.False");
					InputClearInputFields(4, -1);
					InputSetData(dxf);
					InputForm.SetExtraData("DXF", dxf);
					drawArea.StatusMessage();
				}
				return true;
			}

			if (data == "10.Set.North.Point")
			{
				// The prompt depends on the state before the toggle: if the switch is on it is
				// being turned off, so the status text is cleared.
				if (Switches["10.Set.North.Point"])
				{
					drawArea.SendCommandMessage("ClearStatusText");
				}
				else
				{
					drawArea.DisplayStatusText("Click to select the new North Point location");
				}

				bool v = base.ToggleSwitch(drawArea, data);
				TrackerUpdate(drawArea, plotSheet);
				return v;
			}

            return base.ToggleSwitch(drawArea, data);
		}

		/// <summary>
		/// Clears print settings and the guide, refreshes the form, then reruns InputChanged, so
		/// the result is that of revalidating the cleared input.
		/// </summary>
		public override bool ClearInput(DrawAreaControl drawArea, string[] data)
		{
			base.ClearInput(drawArea, data);
			
			drawArea.PrintMng.ResetPrintSettings();
			guide = null;

			if (ValidInputForm())
			{
				InputForm.SendCommand("InputForm.RefreshInput");
			}

			return InputChanged(drawArea, data);
		}
        
		/// <summary>
		/// Field order: data[0] is the command, then sheet, paper, portrait, one skipped field,
		/// east, north, scale, rotation, output, colour, bw, greyScale, rows, cols and overlap. A
		/// value that fails to parse leaves step one past its index, so ToolError(step - 1) names
		/// the bad field; a bad scale at data[7] reports 7. Setting step to 99 marks full success,
		/// and only then does the finally block validate.
		/// </summary>
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			bool changedPrinter = false;
			string prevPlotSheet = plotSheetSelected;
			string prevPaperSize = plotSheet.paperSize;
			bool prevPortrait = plotSheet.portrait;
			PlotWindowOutputStyle prevOutputStyle = outputStyle;

            int step = 1;

			try
			{
				plotSheetSelected = data[step++];
				
				plotSheet.paperSize = data[step++];
				
				plotSheet.portrait = Utility.IsTrue(data[step++]);

				step ++;
				plotSheet.east = App.PgmSet.DistanceValue(data[step++]);
				plotSheet.north = App.PgmSet.DistanceValue(data[step++]);
				plotSheet.scale = App.PgmSet.NumberValue(data[step++]);
				plotSheet.rotation = App.PgmSet.BearingValue(data[step++]);
				plotSheet.output = data[step++];
				plotSheet.colour = data[step++];
				plotSheet.bw = data[step++];
				plotSheet.greyScale = data[step++];

				plotSheet.rows = App.PgmSet.IntegerValue(data[step++]);
                
				plotSheet.cols = App.PgmSet.IntegerValue(data[step++]);

				plotSheet.lap = (float)App.PgmSet.PaperDistanceValue(data[step++]);

				changedPrinter = plotSheetSelected != prevPlotSheet;

				plotSheet.OriginPoint.Copy(plotSheet.east, plotSheet.north);

				step = 99;
			}
			catch (Exception ex)
			{
				if (ValidInputForm())
					InputForm.SendCommand("InputForm.StoreLocked.True");
				ToolError(step - 1, ex.Message);
			}
			finally
			{
				bool refreshOutput = false;
				if (step >= 99)
				{
					result = true;

					ListEntityBase listItem = (ListEntityBase)InputForm.GetListEntity("Output");
					if (listItem != null)
					{
						outputStyle = (PlotWindowOutputStyle)(int)listItem.Key;
					}

					// Page settings are marked dirty when orientation, paper (compared ignoring
					// case) or output changed and either the new or the previous output is PDFFile
					// or PrinterPreview. A paper change while output is DXFFile leaves them as
					// they are.
					if (prevPortrait != plotSheet.portrait || string.Compare(prevPaperSize , plotSheet.paperSize, StringComparison.OrdinalIgnoreCase) != 0 || prevOutputStyle != outputStyle)
					{
						if (outputStyle == PlotWindowOutputStyle.PDFFile || outputStyle == PlotWindowOutputStyle.PrinterPreview)
						{
							plotSheet.IsPageSettingDirty = true;
						}
						else if (outputStyle != prevOutputStyle)
						{
							if (prevOutputStyle == PlotWindowOutputStyle.PDFFile || prevOutputStyle == PlotWindowOutputStyle.PrinterPreview)
							{
								plotSheet.IsPageSettingDirty = true;
							}
						}
					}

					plotSheet.ttl = (ListTitleBlock)InputForm.GetListEntity("TitleBlock");
					
					// When the sheet differs from the last validated one, the title block's own
					// paper size and orientation override the form, and refreshOutput writes them
					// back.
					if (plotSheetSelected != lastPlotSheetSelected && plotSheet.ttl != null
					&& !string.IsNullOrEmpty(plotSheet.ttl.Papersize))
                    {
						plotSheet.paperSize = plotSheet.ttl.Papersize;
						plotSheet.portrait = plotSheet.ttl.Portrait;
						refreshOutput = true;
                    }

					InputForm.IsValid("StoreLocked");

					if (plotSheet.ttl != null && changedPrinter && plotSheet.ttl.DXF_Extents)
					{
						InputForm.SetExtraData("SetDXF");
					}

					// At most 65 pages. The error goes to the larger dimension's field: 9 rows by
					// 8 cols gives 72 and flags field 13 (rows), while 5 by 14 flags field 14
					// (cols).
					if (plotSheet.rows * plotSheet.cols > 65)
					{
                        if (plotSheet.rows >= plotSheet.cols)
						    result = ToolError(13, PDN_Resources.GetString("mc.Error.Too.Many.Plot.Windows.Text"));
						else
                            result = ToolError(14, PDN_Resources.GetString("mc.Error.Too.Many.Plot.Windows.Text"));
                    }
					else
					{
						// Non-positive scale becomes 100 and non-positive rows or cols become 1.
						// Scale is also capped at 1,000,000, each case with a status message or
						// silent default as shown.
						if (SurveyMaths.iszero(plotSheet.scale) || plotSheet.scale < 0)
						{
							plotSheet.scale = 100;
							Tool.DisplayStatusMessage(drawArea, "mc.Error.Plot.Scale");
						}

						if (SurveyMaths.iszero(plotSheet.rows) || plotSheet.rows < 0)
						{
							plotSheet.rows = 1;
						}
                        
						if (SurveyMaths.iszero(plotSheet.cols) || plotSheet.cols < 0)
						{
							plotSheet.cols = 1;
						}

						if (plotSheet.scale > 1000000)
						{
							plotSheet.scale = 1000000;
					        Tool.DisplayStatusMessage(drawArea, "mc.Error.Plot.DXF.Extents");
						}

						// A title block set for DXF extents only accepts DXFFile output, so any
						// other output fails validation.
						if (plotSheet.ttl != null && plotSheet.ttl.DXF_Extents
						&& outputStyle != PlotWindowOutputStyle.DXFFile
						)
                        {
							result = ToolError(9, PDN_Resources.GetString("mc.Error.DXF.Extents.Output.Text"));
                        }

						if (result)
						{
							if (refreshOutput)
							{
								// Slots 1 to 3 are paper, portrait and landscape flags; a portrait
								// sheet sends "1" and "0".
								string[] newData = new string[5];
								newData[1] = plotSheet.paperSize;
								newData[2] = plotSheet.portrait ? "1" : "0";
								newData[3] = plotSheet.portrait ? "0" : "1";
								InputSetData(newData);
							}

							// Checked before lastPlotSheetSelected is overwritten, so only the
							// first successful validation moves focus to step 1.
							bool initialSelection = string.IsNullOrEmpty(lastPlotSheetSelected);
							lastPlotSheetSelected = plotSheetSelected;
							plotSheet.SetPrinterSettings(drawArea);
							TrackerUpdate(drawArea, plotSheet);

							if (initialSelection)
							{
								InputSetFocusToControl(CurrentStep = 1);
							}

							ActivateInputForm(drawArea);
						}
					}
				}
			}

			if (result)
            {
				plotSheet.SetPrinterSettings(drawArea);
			}

			return result;

		}
        
		/// <summary>
		/// Starts from a copy of the program plot settings and overrides it with tracker values,
		/// booleans passed as "True"/"False" text. For DXF extents or PDF it forces tracker rows
		/// and cols to 1, which changes the page count NewEntity reads next. It marks a zero base
		/// when the origin is 0,0.
		/// </summary>
		private CurrentSettingsPlot SetPlotDefault (int target, bool dxfExtents, bool plotSymbols)        
        {
			CurrentSettingsPlot plot = new CurrentSettingsPlot(App.PgmSet.GetPlotSettings);

			plot.PlotScale = plotSheet.scale.ToString();
			plot.Rotation = plotSheet.rotation.ToString();
			plot.PageHeight = plotSheet.height.ToString();
			plot.PageWidth = plotSheet.width.ToString();
			plot.GreyScale = (plotSheet.greyScale == "Y").ToString();
			plot.BlackWhite = (plotSheet.bw == "Y").ToString();
			plot.PointSymbol = plotSymbols;
			plot.Target_DXF = (PlotWindowOutputStyle)target == PlotWindowOutputStyle.DXFFile;
			plot.DXF_Extents = dxfExtents;
			if (dxfExtents || (PlotWindowOutputStyle)target == PlotWindowOutputStyle.PDFFile)
			{
				if (SurveyMaths.iszero(plotSheet.east) && SurveyMaths.iszero(plotSheet.north))
				{
					plot.DXF_Extents_Zero_Base = true;
				}
				plotSheet.rows = plotSheet.cols = 1;
			}

			return plot;
		}

		/// <summary>
		/// origins is a flat list of x,y pairs consumed two at a time. A page gets an origin, paper
		/// and orientation only while at least two values remain. With 4 values and 3 pages, pages
		/// 0 and 1 get origins and page 2 keeps the shared settings.
		/// </summary>
		private void SetPagesDefault(DrawAreaControl drawArea, int total, CurrentSettingsPlot plot)
        {
			int originIndex = 0;

			drawArea.PrintMng.ClearList();
			drawArea.PrintMng.pages = total;
			for (int i = 0; i < drawArea.PrintMng.pages; i++)
			{
				CurrentSettingsPlot plotPage = new CurrentSettingsPlot(plot);
                
                if (originIndex < plotSheet.origins.Count - 1)
				{
 					if (i == 0)
					{
						int j = originIndex;
						plotFirstPageOriginX = string.Format("{0,12:f3}", plotSheet.origins[j++]);
						plotFirstPageOriginY = string.Format("{0,12:f3}", plotSheet.origins[j]);
					}

					plotPage.OriginX = plotSheet.origins[originIndex++].ToString();
					plotPage.OriginY = plotSheet.origins[originIndex++].ToString();
					plotPage.PaperSize = plotSheet.paperSize;
					plotPage.Portrait = plotSheet.portrait;
				}

				drawArea.PrintMng.Add(plotPage);
			}
        }

		/// <summary>
		/// Printer settings are re-read and the current job summary reset at the tracker's scale
		/// before the form is validated.
		/// </summary>
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			string[] newData = new string[10];
			int pointType = 0;
			long destination_type = -1;

			plotSheet.IsPageSettingDirty = true;
			plotSheet.GetPrinterSettings(drawArea);
			drawArea.NameMng.ResetCurrentJobSummary(drawArea.MCDMng, plotSheet.scale);

			if (data[0] == "Plot" && GetInputData(drawArea, data))
			{
				bool haveTitleBlock = false;
				if (jobSummary != null)
				{
					App.PgmSet.GetPlotSettings.Annotate_On_Plot = jobSummary.AnnotateWhenPlotting;
				}
				else
				{
					App.PgmSet.GetPlotSettings.Annotate_On_Plot = false;
				}

				ListEntityBase le = (ListEntityBase)InputForm.GetListEntity("Output");
				if (le != null)
				{
					destination_type = le.Key;
					plotSheet.ttl = (ListTitleBlock)InputForm.GetListEntity("TitleBlock");
					int windowPointCount = 0;
					if (plotSheet.ttl != null)
					{
						windowPointCount = plotSheet.ttl.WindowPoints.Count;						
					}
					// Only a title block with window points produces pages. Otherwise pointType
					// stays 0, nothing is printed and false is returned.
					if (windowPointCount > 0)
					{
						haveTitleBlock = true;
					}

					if (haveTitleBlock)
					{
						drawArea.SaveCursor();
						drawArea.PrintMng.PrintTitleBlock = plotSheet.ttl;
						drawArea.PrintMng.Clear();
						// Must run before rows*cols is evaluated, because with DXF extents or PDF
						// it resets rows and cols to 1.
						CurrentSettingsPlot pagePlot = SetPlotDefault((int)destination_type, plotSheet.ttl.DXF_Extents, App.PgmSet.GetPlotSettings.PointSymbol);
						SetPagesDefault(drawArea, (int)plotSheet.rows * (int)plotSheet.cols, pagePlot);
						result = true;
						pointType++;
					}
				}
			}

			if (pointType > 0) //get out of here now if no valid data entered
			{
				if (ValidInputForm())
				{
					InputForm.Hide();
				}

				bool keepOpen = false;
				bool cancel = true;
				// Preview may ask to stay open, which reposts the plot-window command. PDF posts
				// "Plot.To.PDF" after 250 and leaves cancelling to that handler. Every other
				// destination, including unmatched keys, cancels the tool.
				switch ((Print_Mng.PrintDestinationType)destination_type)
				{
					case Print_Mng.PrintDestinationType.PrintOrPlot:
						drawArea.PrintMng.PrintOrPlot(plotSheet.portrait);
						break;
					case Print_Mng.PrintDestinationType.PrintPreview:
						keepOpen = drawArea.PrintMng.PrintPreview(drawArea.mcd, plotSheet.portrait);
						break;
					case Print_Mng.PrintDestinationType.PrintDxf:
						drawArea.PrintMng.PrintToDXF(plotSheet.DXFPlotName, drawArea.mcd.MCjob.NextPrintNo++);
						plotSheet.DXFPlotName = "";
						break;
					case Print_Mng.PrintDestinationType.PrintPdf:
						drawArea.PostCommand("Plot.To.PDF", 250);
						cancel = false;
						break;
				}

				if (jobSummary != null)
				{
					UpdateJobSummary(drawArea, plotFirstPageOriginX, plotFirstPageOriginY);
				}

				if (keepOpen)
				{
					drawArea.PostCommand("File.PlotWindow", true);
				}
				else if (cancel)
				{
					drawArea.ToolCancel();
				}
			}
			return result;
		}

		/// <summary>
		/// The short sleep after Close gives the form time to close before the tool is cancelled.
		/// </summary>
		private void CloseInputForm()
		{
			if (ValidInputForm())
			{
				InputForm.Close();
				Thread.Sleep(50); //wait to let close occur
			}
		}

		/// <summary>
		/// Stores the first page's trimmed origin, the rotation converted by dmsdg and the plot
		/// settings' north-point offsets, then saves and resets the current job summary.
		/// </summary>
		private void UpdateJobSummary(DrawAreaControl drawArea, string plotFirstPageOriginX, string plotFirstPageOriginY)
		{
			CurrentSettingsPlot plotSettings = App.PgmSet.GetPlotSettings;
			jobSummary.OriginX = plotFirstPageOriginX.Trim();
			jobSummary.OriginY = plotFirstPageOriginY.Trim();
			jobSummary.Rotation = SurveyMaths.dmsdg(plotSheet.rotation).ToString();
			jobSummary.SetNorthPointOrigin(plotSettings.NorthPointOffsetE, plotSettings.NorthPointOffsetN);
			drawArea.MCDMng.SaveJobSummary(jobSummary, false);
			drawArea.NameMng.ResetCurrentJobSummary(drawArea.MCDMng);
		}
        
        public override void TrackerUpdate(DrawAreaControl drawArea, PlotSheetTracker plot)
		{
			base.TrackerUpdate(drawArea, plot);
		}

		/// <summary>
		/// A click does one of three things. With the north-point switch on, it moves the north
		/// point. At step 8, it takes rotation from a picked line. Otherwise it snaps to a point
		/// and sets the origin. Focus then goes to InputDataKey, normally 5.
		/// </summary>
		public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
		{
			PointD pt = drawArea.BackTrackMouseD(e.Location);
			PointI ptInt = new PointI(e.Location);

			string[] data = new string[10];

			SetCurrentEditControl(1, true);
			InputDataKey = CurrentStep;

			if (Switches["10.Set.North.Point"])
			{
				plotSheet.northInsertPoint.Copy(pt);
				plotSheet.resetNorthPoint = true;
				TrackerUpdate(drawArea, plotSheet);
			}
			else if (CurrentStep == 8)
			{
				// CheckDirection orders the line's two point numbers by the click. The bearing
				// from the second point to the first becomes the rotation and fills field 7.
				Entity ent = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));

				if(ent != null)
                {
					clickPointNos[0] = (uint)ent.GetPointNo(0);
					clickPointNos[1] = (uint)ent.GetPointNo(1);
					CheckDirection(drawArea, pt, ref clickPointNos[0], ref clickPointNos[1]);

					MCfilept fp1 = drawArea.mcd.GetFilePoint(clickPointNos[0]);
					MCfilept fp2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);

					if (fp2 != null && fp1 != null)
					{
						double e1 = 0, n1 = 0;
						GeometryTools.polar(fp2, fp1, ref n1, ref e1);
						plotSheet.rotation = n1;
						data[7] = App.PgmSet.BearingText(plotSheet.rotation);
						if (ValidInputForm())
                        {
							InputSetData(data);
							TrackerUpdate(drawArea, plotSheet);
							InputDataKey = 5;
						}
					}
				}
				else
				{
					InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound");
				}
			}
			else
			{
				// SnapToMCPoint can move pt onto a file point, and the snapped position becomes
				// the origin in fields 4 and 5.
				clickPointNos[0] = clickPointNos[1] = 0;
				clickPointNos[0] = drawArea.SnapToMCPoint(ref pt);
				if (ValidInputForm() && InputDataKey > 0)
				{
					plotSheet.east = pt.X;
					plotSheet.north = pt.Y;
					plotSheet.OriginPoint.Copy(pt);
					data[4] = App.PgmSet.CoordinateText(pt.X);
					data[5] = App.PgmSet.CoordinateText(pt.Y);
					InputSetData(data);
					TrackerUpdate(drawArea, plotSheet);
					InputDataKey = 5;
				}

			}

			if (ValidInputForm() && InputDataKey > 0)
			{
				InputSetFocusToControl(CurrentStep = InputDataKey);
			}

			ActivateInputForm(drawArea);
		}

		public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
		{
			PointD pt = drawArea.BackTrackMouseD(e.Location);
			PointI ptInt = new PointI(e.Location);

			// Keeps CurrentStep in line with the focused control, so OnMouseUp's step-8 test
			// matches what the user is editing.
			CurrentStep = CurrentEditControl();
			
			SnapGuidePoint(drawArea, ptInt, ref pt);

			if (guide == null)
			{
				TrackerUpdate(drawArea, plotSheet);
			}

			base.OnMouseMoveTool(drawArea, e);
		}
	}
}
