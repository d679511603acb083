/*
 * Runs an interactive plot window that reads sheet, paper, origin, scale, rotation, output style
 * and tiling values into a PlotSheetTracker, checks and clamps them, and then builds one page
 * setting per tile for the print manager before sending the job to a printer, a preview, DXF or
 * PDF. ToolStart must run first, because it creates the tracker that every other method uses; in
 * "Plot" mode it also creates the input form and loads the job summary. GetInputData parses and
 * validates the form and remembers the accepted sheet and output style in fields. NewEntity calls
 * GetInputData again on confirmation and then dispatches the output. When no form exists,
 * ToolStart takes the "Plot.To.PDF.DGS" path instead, which prints a single PDF page and cancels
 * the tool. Mouse clicks write an origin, a rotation taken from a snapped line, or a north point
 * location back into the form.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using File_MCD;
using Base;
using JaltaRa;
using DrawTools;
using DrawTools.App;
using ControlBase;
using ControlBase.CaldeLin;
using ResourcesBase;
using MouseEventArgs = Base.Drawing.MouseEventArgs;
using Base.Drawing;


namespace DrawTools
{
	// ToolPlotWindow
	class ToolPlotWindow : ToolLine
	{
		/// <summary>
		/// Filled by ToolStart only in "Plot" mode and only when GetJobSummary succeeds; while it
		/// is null, NewEntity turns annotation off and skips UpdateJobSummary.
		/// </summary>
		private CommonSettings.CurrentSettingsJob jobSummary;
		/// <summary>
		/// Recreated on every ToolStart and dereferenced without checks everywhere else.
		/// </summary>
		private PlotSheetTracker plotSheet;
		private DrawLine guide;
		/// <summary>
		/// Set by SetPagesDefault as the first page origin, three decimals in a 12-character field;
		/// UpdateJobSummary trims the padding before storing them.
		/// </summary>
		private string plotFirstPageOriginX = "";
		private string plotFirstPageOriginY = "";
		/// <summary>
		/// The sheet value read from data[1] on the latest parse.
		/// </summary>
		private string plotSheetSelected = "";
		/// <summary>
		/// The sheet value of the last accepted update; while it is empty, GetInputData treats the
		/// next accepted update as the first one and moves focus to control 1.
		/// </summary>
		private string lastPlotSheetSelected = "";
		/// <summary>
		/// Taken from the Key of the form's "Output" list entity; the same keys 0 to 3 select the
		/// output branch in NewEntity.
		/// </summary>
		private PlotWindowOutputStyle outputStyle = PlotWindowOutputStyle.None;
		private JaltaRa.PointF currentStartPoint = new JaltaRa.PointF();

		public ToolPlotWindow(DrawTools.App.AppManager Appin)
			: base(Appin)
		{
		}

		public ToolPlotWindow(DrawTools.App.AppManager Appin, string data, int type)
			: base(Appin)
		{
			// Ex selects the mode: "Plot" builds the form in ToolStart, and NewEntity only plots
			// when data[0] is "Plot".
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

			plotSheet = new PlotSheetTracker(drawArea);
			lastPlotSheetSelected = "";
			jobSummary = null;

			// Print manager state is reinitialised on each start, before any page list is built.
			drawArea.PrintMng.Initial();

			// mod 25-7-14 for plotting to pdf from within valronia; leave that starts for another tool
			if (Ex == "Plot")
			{
				// An already valid form is reused, so restarting the tool does not create a second
				// form.
				if (!ValidInputForm())
				{
					InputForm = drawArea.FormFactory.CreateForm(ToolType);
				}

				// GetJobSummary fills jobSummary by reference; on false it stays null and no plot
				// defaults are applied.
				if (drawArea.MCDMng.GetJobSummary(ref jobSummary))
				{
					// mod 5-7-13 for dxf export on second plot titleblock; temp solution; set inputform extradata
					if (!drawArea.DocMng.PlotShown)
					{
						// The JobSummary extra data is only sent while PlotShown is false; the
						// next line sets it true, so later starts in the same document skip this.
						InputForm.SetExtraData("JobSummary", jobSummary);
					}

					drawArea.DocMng.PlotShown = true;
					jobSummary.SetPlotDefaults(App.PgmSet.GetPlotSettings);
				}
			}

			if (ValidInputForm()) // mod 25-7-14 for plotting to pdf from within valronia
			{
				// Switches are registered once; later starts keep the states they already have.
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

				// The north point switch is turned off on each start, so clicks set the origin
				// again rather than moving the north point.
				if (Switches["10.Set.North.Point"])
				{
					Switches["10.Set.North.Point"] = false;
				}

				InputBringToFront();
				drawArea.DisplayStatusText(PDN_Resources.GetString("mc.Plot.Tips.01.Text")); // mod 28-6-14; adjust status text if already in plot
				Platform.DoEvents();

				InputRefresh();
			}
			else
			{
				// With no form, the tool goes straight to the one-page PDF output in ToggleSwitch.
				ToggleSwitch(drawArea, "Plot.To.PDF.DGS"); // mod 25-7-14 for plotting to pdf from within valronia
			}

			// With guide null, OnMouseMove redraws the tracker on every move.
			guide = null;
		}

		public override void ToolSetFocusLost(DrawAreaControl dac)
		{
			guide = null;

			base.ToolSetFocusLost(dac);
		}

		public override void ToolSetFocus(DrawAreaControl dac)
		{
			if (ValidInputForm()) // mod 25-7-14 for plotting to pdf from within valronia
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

			if (ValidInputForm()) // mod 25-7-14 for plotting to pdf from within valronia
			{
				ToolSetFocus(dac);
			}
		}

		public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
		{
			if (data == "Plot.To.PDF.DGS")
			{
				// Order matters here: paper defaults come from the plotting titleblock, page
				// settings are marked dirty and reread, and then one page is built with target 3,
				// which in SetPlotDefault forces rows and cols to 1. After printing, the form is
				// closed, the tool is cancelled and the resulting file is opened.
				plotSheet.SetDefaultsForPDF(drawArea, drawArea.GetApp().PgmSet.GetPlotSettings.TitleBlock);	// pass in the titleblock used for plotting pdf to ensure correct paper size
				if (plotSheet.ttl != null)
				{
					TrackerUpdate(drawArea, plotSheet);
				}

				plotSheet.IsPageSettingDirty = true;
				plotSheet.GetPrinterSettings(drawArea);
				SetPagesDefault(drawArea, 1, SetPlotDefault(3, true, true));
				drawArea.PrintMng.PrintTitleBlock = plotSheet.ttl;

				plotSheet.DXFPlotName = "";		// mod 5-7-13 for dxf plotting with separate title blocks in same plot
				// NextPrintNo++ passes the current number and advances the job counter, so each
				// PDF gets the next number.
				drawArea.PrintMng.PrintToPDF(plotSheet.DXFPlotName, drawArea.mcd.MCjob.NextPrintNo++, plotSheet.portrait);
				plotSheet.DXFPlotName = "";

				CloseInputForm();
				drawArea.ToolCancel("force");
				drawArea.SelectConsoleButton("Menu.500.457", false);
				drawArea.ReDrawAllConsole();
				Base.URLManager.OpenUrl(this, drawArea.PrintMng.currentPrintFilePath);

				return true;
			}
			else if (data == "Plot.To.PDF")
			{
				// Reached through the command posted by NewEntity for output key 3; it prints the
				// pages that NewEntity already built.
				drawArea.PrintMng.PrintToPDF(plotSheet.DXFPlotName, drawArea.mcd.MCjob.NextPrintNo++, plotSheet.portrait);
				CloseInputForm();
				drawArea.ToolCancel("force");
				drawArea.ReDrawAllConsole();

				return true;
			}
			else if (data == "Export.DXF")
			{
				// Takes the current plot file name and rewrites the form from entry 4 on: east 0,
				// north 0, scale 1000 and rotation 0, as strarray index = data index minus one
				// (entries 4 to 7 map to data[5] to data[8]).
				plotSheet.DXFPlotName = drawArea.PrintMng.currentPlotFileNameOnly;

				string[] strarray = new String[10];
				strarray[0] = "";
				strarray[1] = "";
				strarray[2] = "";
				strarray[3] = "";
				strarray[4] = "0";
				strarray[5] = "0";
				strarray[6] = "1000";
				strarray[7] = "0";

				if (ValidInputForm())
				{
					InputForm.SendCommand("InputForm.InternalFlag.True");
					InputForm.SendCommand("InputForm.SaveEntries.False");
					InputClearInputFields(4, -1);
					InputSetData(strarray);
					InputForm.SetExtraData("DXF", strarray);

					drawArea.StatusMessage();
				}

				return true;
			}
			else if (data == "10.Set.North.Point")
			{
				// This test runs before the base toggle, so a switch that is on now is about to
				// turn off and its prompt is cleared; otherwise the prompt is shown.
				if (Switches["10.Set.North.Point"])
				{
					drawArea.SendCommandMessage("ClearStatusText");
				}
				else
				{
					drawArea.DisplayStatusText("Click to select the new North Point location");
				}

				// The tracker is redrawn after the toggle so it reflects the new switch state.
				bool result = base.ToggleSwitch(drawArea, data);

				TrackerUpdate(drawArea, plotSheet);

				return result;
			}

			return base.ToggleSwitch(drawArea, data);
		}

		public override bool ClearInput(DrawAreaControl drawArea, string[] data)
		{
			base.ClearInput(drawArea, data);

			// Print settings and the guide are reset and the form is refreshed before InputChanged
			// reparses the cleared values.
			drawArea.PrintMng.ResetPrintSettings();
			guide = null;

			if (ValidInputForm())
			{
				InputForm.SendCommand("InputForm.RefreshInput");
			}

			return InputChanged(drawArea, data);
		}

		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			// The previous sheet, paper, orientation and style are captured here so they can be
			// compared after parsing.
			bool result = false;
			bool changed = false;
			string pages = plotSheetSelected;
			string paper = plotSheet.paperSize;
			bool portraitin = plotSheet.portrait;

			PlotWindowOutputStyle printstyle = outputStyle;
			// k indexes data; data[k++] advances k before conversion. If DistanceValue throws on
			// data[5], k is already 6, so ToolError gets 5, which is the failing field.
			int k = 1;

			try
			{
				plotSheetSelected = data[k++];
				plotSheet.paperSize = data[k++];
				plotSheet.portrait = Utility.IsTrue(data[k++]);
				// data[4] is skipped and never read.
				k++;
				plotSheet.east = App.PgmSet.DistanceValue(data[k++]);
				plotSheet.north = App.PgmSet.DistanceValue(data[k++]);
				plotSheet.scale = App.PgmSet.NumberValue(data[k++]);
				plotSheet.rotation = App.PgmSet.BearingValue(data[k++]);

				plotSheet.output = data[k++];
				plotSheet.colour = data[k++];
				plotSheet.bw = data[k++];
				plotSheet.greyScale = data[k++];

				plotSheet.rows = App.PgmSet.IntegerValue(data[k++]);
				plotSheet.cols = App.PgmSet.IntegerValue(data[k++]);
				plotSheet.lap = (float) App.PgmSet.PaperDistanceValue(data[k++]);

				// changed reflects only a change of the selected sheet.
				changed = (pages != plotSheetSelected);

				plotSheet.OriginPoint.Copy(plotSheet.east, plotSheet.north);

				// 99 marks a complete parse; the finally block validates only when it sees this
				// value.
				k = 99;
			}
			catch (Exception e)
			{
				if (ValidInputForm())
				{
					// mod 10-7-13; cant lock title block column at cell change, maybe event should fire after entire row changed
					InputForm.SendCommand("InputForm.StoreLocked.True");
				}

				// result stays false; finally still runs, but with k below 99 it skips validation.
				ToolError(k - 1, e.Message);
			}
			finally
			{
				bool changepaper = false;
				if (k >= 99)
				{
					result = true;
					ListEntityBase printerStyle = (ListEntityBase)InputForm.GetListEntity("Output");
					if (printerStyle != null)
					{ 
						outputStyle = (PlotWindowOutputStyle) (int) printerStyle.Key;
					}

					// If the new style is PDF file or printer preview, page settings become dirty.
					// Switching away from those styles also makes them dirty. Any other change of
					// paper, orientation or style leaves the flag as it is.
					if (portraitin != plotSheet.portrait || string.Compare(paper, plotSheet.paperSize, StringComparison.OrdinalIgnoreCase) != 0 || printstyle != outputStyle)
					{
						// mod 10-11-14 to remove confusion over popup changing pagesetup if oriens & paper changed just because plot style changed
						// changed for independant toggles of print style and various options
						if (outputStyle == PlotWindowOutputStyle.PDFFile || outputStyle == PlotWindowOutputStyle.PrinterPreview)
						{
							plotSheet.IsPageSettingDirty = true;
						}
						else if (outputStyle != printstyle)
						{
							if (printstyle == PlotWindowOutputStyle.PDFFile || printstyle == PlotWindowOutputStyle.PrinterPreview)
							{
								plotSheet.IsPageSettingDirty = true;
							}
						}
					}

					// mod 19-1-13 for new DXF extents feature
					plotSheet.ttl = (ListTitleBlock)InputForm.GetListEntity("TitleBlock");
					// Only when the sheet selection changes and the titleblock names a paper size
					// do paper and orientation follow the titleblock; they are written back to the
					// form further down.
					if (plotSheetSelected != lastPlotSheetSelected && plotSheet.ttl != null && !string.IsNullOrEmpty(plotSheet.ttl.Papersize))
					{
						// mod 10-11-14 to remove confusion over popup changing pagesetup if oriens & paper changed just because plot style changed
						plotSheet.paperSize = plotSheet.ttl.Papersize;
						plotSheet.portrait = plotSheet.ttl.Portrait;
						changepaper = true;
					}

					InputForm.IsValid("StoreLocked");

					if (plotSheet.ttl != null && plotSheet.ttl.DXF_Extents && changed)
					{
						InputForm.SetExtraData("SetDXF");
					}

					// Caps tiles at 65 and places the error on the larger count, field 13 for rows
					// and 14 for cols. For example, 8 rows by 9 cols gives 72, and since 8 is less
					// than 9 it reports field 14.
					if (plotSheet.rows * plotSheet.cols > 65)
					{
						if (plotSheet.rows >= plotSheet.cols)
						{
							result = ToolError(13, PDN_Resources.GetString("mc.Error.Too.Many.Plot.Windows.Text"));
						}
						else
						{
							result = ToolError(14, PDN_Resources.GetString("mc.Error.Too.Many.Plot.Windows.Text"));
						}
					}
					else
					{
						// Out-of-range values are corrected rather than rejected: a scale that is
						// zero or negative becomes 100, rows or cols of zero or less become 1, and
						// a scale above 1,000,000 is clamped.
						if (SurveyMaths.iszero(plotSheet.scale) || plotSheet.scale < 0)
						{
							plotSheet.scale = 100.0;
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

						// A titleblock with DXF extents needs DXF output; any other style is an
						// error on field 9.
						if (plotSheet.ttl != null && plotSheet.ttl.DXF_Extents && outputStyle != PlotWindowOutputStyle.DXFFile)
						{
							result = ToolError(9, PDN_Resources.GetString("mc.Error.DXF.Extents.Output.Text"));
						}

						if (result)
						{
							if (changepaper)
							{
								// Entry 1 gets the paper size, and entries 2 and 3 get opposite
								// "1"/"0" flags, so exactly one of the orientation fields is set.
								string[] strarray = new String[5];

								strarray[1] = plotSheet.paperSize;
								strarray[2] = (plotSheet.portrait) ? "1" : "0";
								strarray[3] = (plotSheet.portrait) ? "0" : "1";
								InputSetData(strarray);
							}

							// This must be read before lastPlotSheetSelected is overwritten on the
							// next line.
							bool firstupdate = String.IsNullOrEmpty(lastPlotSheetSelected);
							lastPlotSheetSelected = plotSheetSelected;
							plotSheet.SetPrinterSettings(drawArea);
							TrackerUpdate(drawArea, plotSheet);

							if (firstupdate)
							{
								// The assignment sets CurrentStep to 1 and passes 1 as the control
								// to focus.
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

		private CommonSettings.CurrentSettingsPlot SetPlotDefault(int target, bool dxfExtents, bool plotSymbols)
		{
			// Copies the global plot settings and overrides them from the tracker; target 2 marks
			// DXF output. For DXF extents or target 3, it sets the tracker's own rows and cols to
			// 1, and it sets a zero base when east and north are both zero.
			CommonSettings.CurrentSettingsPlot plot = new CommonSettings.CurrentSettingsPlot(App.PgmSet.GetPlotSettings);

			plot.PlotScale = plotSheet.scale.ToString();
			plot.Rotation = plotSheet.rotation.ToString();
			plot.PageHeight = plotSheet.height.ToString();
			plot.PageWidth = plotSheet.width.ToString();
			plot.GreyScale = (plotSheet.greyScale == "Y").ToString();
			plot.BlackWhite = (plotSheet.bw == "Y").ToString();

			plot.PointSymbol = plotSymbols;

			plot.Target_DXF = (target == 2);
			plot.DXF_Extents = dxfExtents;
			if (dxfExtents || target == 3)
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
		/// plotSheet.origins is a flat list of x,y pairs, and count moves by two per page. A page
		/// gets an origin, paper and orientation only while a full pair remains. For example, with
		/// 4 values and 3 pages, page 0 uses [0],[1], page 1 uses [2],[3], and page 2 keeps plot's
		/// values.
		/// </summary>
		private void SetPagesDefault(DrawAreaControl drawArea, int total, CommonSettings.CurrentSettingsPlot plot)
		{
			int count = 0;
			drawArea.PrintMng.ClearList();
			drawArea.PrintMng.pages = total;

			for (int i = 0; i < drawArea.PrintMng.pages; i++)
			{
				CommonSettings.CurrentSettingsPlot pg = new CommonSettings.CurrentSettingsPlot(plot);
				if (count < plotSheet.origins.Count - 1)
				{
					if (i == 0)
					{
						// mod 30-12-13 to round ukgrid to 1mm rather than 1m
						int x = count;
						// The first-page origin strings are only set when the first page has a
						// pair; otherwise they keep their previous values.
						plotFirstPageOriginX = String.Format("{0,12:f3}", (double)(plotSheet.origins[x++]));
						plotFirstPageOriginY = String.Format("{0,12:f3}", (double)(plotSheet.origins[x]));
					}

					pg.OriginX = plotSheet.origins[count++].ToString();
					pg.OriginY = plotSheet.origins[count++].ToString();
					pg.PaperSize = plotSheet.paperSize;
					pg.Portrait = plotSheet.portrait;
				}

				drawArea.PrintMng.Add(pg);
			}
		}

		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			string[] strarray = new String[10];
			int printCount = 0;
			long lastPrinter = -1;

			// mod 25-10-13 why is ispagesettingdirty never set to true anywhere in plot window tool ? have set to true here
			plotSheet.IsPageSettingDirty = true;
			plotSheet.GetPrinterSettings(drawArea);
			// The current job summary is reset with the tracker's scale before the input is parsed
			// again.
			drawArea.NameMng.ResetCurrentJobSummary(drawArea.MCDMng, plotSheet.scale);

			if ((data[0] == "Plot") && GetInputData(drawArea, data))
			{
				bool doPrint = false;
				if (jobSummary != null)
				{
					App.PgmSet.GetPlotSettings.Annotate_On_Plot = jobSummary.AnnotateWhenPlotting;
				}
				else
				{
					App.PgmSet.GetPlotSettings.Annotate_On_Plot = false;
				}

				ListEntityBase printerStyle = (ListEntityBase)InputForm.GetListEntity("Output");
				if (printerStyle != null)
				{
					lastPrinter = printerStyle.Key;
					plotSheet.ttl = (ListTitleBlock)InputForm.GetListEntity("TitleBlock");

					// mod 22-11-13 to remove this restriction, user can chose if any wp's are to be replaced
					int wp = 0;
					if (plotSheet.ttl != null)
					{
						wp = plotSheet.ttl.WindowPoints.Count;
					}

					// Output happens only when the titleblock has window points; otherwise the
					// result stays false and nothing is printed.
					if (wp > 0)
					{
						doPrint = true;
					}

					if (doPrint)
					{
						drawArea.SaveCursor();

						// mod 19-1-13 for new DXF extents feature
						drawArea.PrintMng.PrintTitleBlock = plotSheet.ttl;
						drawArea.PrintMng.Clear();
						// SetPlotDefault runs before rows and cols are read, so extents or PDF
						// output produce a single page.
						CommonSettings.CurrentSettingsPlot pagePlot = SetPlotDefault((int)lastPrinter,
							plotSheet.ttl.DXF_Extents, this.App.PgmSet.GetPlotSettings.PointSymbol);
						int rows = (int)plotSheet.rows;
						int cols = (int)plotSheet.cols;
						SetPagesDefault(drawArea, rows * cols, pagePlot);

						result = true;
						printCount++;
					}
				}
			}

			if (printCount > 0)
			{
				if (ValidInputForm())
				{
					InputForm.Hide();
				}
				bool plotagain = false;
				bool dodraw = true;

				// Key 0 prints directly, 1 previews and returns whether to plot again, 2 writes
				// DXF and clears the DXF name, and 3 posts "Plot.To.PDF" after 250 and leaves the
				// tool open, since that handler cancels the tool itself.
				switch (lastPrinter)
				{
					case 0:
						drawArea.PrintMng.PrintOrPlot(plotSheet.portrait);
						break;

					case 1:
						plotagain = drawArea.PrintMng.PrintPreview(drawArea.mcd, plotSheet.portrait);
						break;

					case 2:
						drawArea.PrintMng.PrintToDXF(plotSheet.DXFPlotName, drawArea.mcd.MCjob.NextPrintNo++);
						plotSheet.DXFPlotName = "";
						break;

					case 3:
						drawArea.PostCommand("Plot.To.PDF", 250);
						dodraw = false;
						break;
				}

				if (jobSummary != null)
				{
					// The job summary gets the first page origin only after output has been
					// dispatched.
					UpdateJobSummary(drawArea, plotFirstPageOriginX, plotFirstPageOriginY);
				}

				// mod 11-11-13 to not drawarea.view.refresh, and to post plot window command for others
				// The form hidden above is shown here: when the plot tool is in the tool history
				// (another tool was left open), the posted command only refocuses it.
				if (plotagain)
				{
					InputBringToFront();
					drawArea.PostCommand("File.PlotWindow", true);
				}
				else if (dodraw)
				{
					drawArea.ToolCancel();
				}
			}

			return result;
		}

		private void CloseInputForm()
		{
			if (ValidInputForm())
			{
				InputForm.Close();
				// The pause runs only when a form was actually closed.
				System.Threading.Thread.Sleep(50);		// mod 5-7-13 for dxf export problem on second call; wait 50 milliseconds for plot window (form) to close!!
			}
		}

		private void UpdateJobSummary(DrawAreaControl drawArea, string plotFirstPageOriginX, string plotFirstPageOriginY)
		{
			CommonSettings.CurrentSettingsPlot s = App.PgmSet.GetPlotSettings;

			jobSummary.OriginX = plotFirstPageOriginX.Trim();
			jobSummary.OriginY = plotFirstPageOriginY.Trim();

			// Rotation is converted with SurveyMaths.dmsdg before being stored, and the north
			// point offsets come from the global plot settings.
			jobSummary.Rotation = SurveyMaths.dmsdg(plotSheet.rotation).ToString();
			jobSummary.SetNorthPointOrigin(s.NorthPointOffsetE, s.NorthPointOffsetN);
			drawArea.MCDMng.SaveJobSummary(jobSummary, false);

			// mod 27-12-13 to ensure transform regeneration
			drawArea.NameMng.ResetCurrentJobSummary(drawArea.MCDMng);
		}

		public override void TrackerUpdate(DrawAreaControl drawArea, PlotSheetTracker plot)
		{
			// Only defers to the base tracker drawing.
			base.TrackerUpdate(drawArea, plot);
		}

		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
		{
			PointD spoint = drawArea.BackTrackMouseD(e.Location);
			PointI spointi = new PointI(e.Location);
			string[] strarray = new String[10];

			SetCurrentEditControl(1, true);
			InputDataKey = CurrentStep;

			// A click does one of three things: in north point mode it moves the north point; at
			// step 8 it takes the rotation from a snapped line; otherwise it snaps to a point and
			// sets the origin.
			if (Switches["10.Set.North.Point"])
			{
				plotSheet.northInsertPoint.Copy(spoint);
				plotSheet.resetNorthPoint = true;
				TrackerUpdate(drawArea, plotSheet);
			}
			else if (CurrentStep == 8)
			{
				Entity line = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawTools.DrawLine));
				if (line != null)
				{
					clickPointNos[0] = line.GetPointNo(0);
					clickPointNos[1] = line.GetPointNo(1);
					// Both point numbers are passed by reference, so CheckDirection can change
					// them using the click location before the bearing is taken.
					CheckDirection(drawArea, spoint, ref clickPointNos[0], ref clickPointNos[1]);
					MCfilept filept = drawArea.mcd.GetFilePoint(clickPointNos[0]);
					MCfilept filept2 = drawArea.mcd.GetFilePoint(clickPointNos[1]);
					if (filept2 != null && filept != null)
					{
						double dist = 0.0;
						double bear = 0.0;
						// The bearing runs from the second file point to the first and becomes the
						// sheet rotation, written to form entry 7, which is data[8].
						GeometryTools.polar(filept2, filept, ref bear, ref dist);
						plotSheet.rotation = bear;
						strarray[7] = App.PgmSet.BearingText(plotSheet.rotation);
						if (ValidInputForm())
						{
							InputSetData(strarray);
							TrackerUpdate(drawArea, plotSheet);
							// After the rotation or origin is filled in, focus moves to control 5.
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
				clickPointNos[0] = clickPointNos[1] = 0u;
				clickPointNos[0] = drawArea.SnapToMCPoint(ref spoint);
				// The origin only changes when a form exists and InputDataKey is positive.
				if (ValidInputForm() && (InputDataKey > 0))
				{
					plotSheet.east = spoint.X;
					plotSheet.north = spoint.Y;
					plotSheet.OriginPoint.Copy(spoint);
					strarray[4] = App.PgmSet.CoordinateText(spoint.X);
					strarray[5] = App.PgmSet.CoordinateText(spoint.Y);

					InputSetData(strarray);
					TrackerUpdate(drawArea, plotSheet);
					InputDataKey = 5;
				}
			}

			if (ValidInputForm() && (InputDataKey > 0))
			{
				InputSetFocusToControl(CurrentStep = InputDataKey);
			}
			ActivateInputForm(drawArea);
		}

		public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
		{
			PointD spoint = drawArea.BackTrackMouseD(e.Location);
			PointI spointi = new PointI(e.Location);

			// CurrentStep follows the focused edit control; OnMouseUp compares it with 8 to choose
			// rotation picking.
			CurrentStep = CurrentEditControl();

			SnapGuidePoint(drawArea, spointi, ref spoint);

			// The tracker is redrawn while no guide is set.
			if (guide == null)
			{
				TrackerUpdate(drawArea, plotSheet);
			}

			base.OnMouseMoveTool(drawArea, e);
		}
	}
}
