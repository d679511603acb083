/*
 * Runs Windows printing, preview, PDF and DXF output on top of PrintManagerBase, using a single
 * PlotPrintPreview form. The base class gets that form through CreatePrintPreviewForm and
 * LoadPrintPreviewForm. Each public operation calls InitializePrintPreviewControl and then checks
 * plotError before touching the form. A PDF run goes Print_PrintStart, which creates a new
 * PrintPDFManager, then PrintPDFPage for each rendered page, then Print_PrintEnd, which saves the
 * file. PrintToPDF and PrintToDXF show the form without blocking and pump messages until
 * plotComplete or plotError is set.
 */
using Base;
using Base.Images;
using File_MCD;
using System;
using System.Threading;
using DrawTools;

namespace DrawToolsWindows
{
    public class PrintManagerWindows : PrintManagerBase
    {
        /// <summary>
        /// Replaced by CreatePrintPreviewForm and cleared by DisposePrintPreview.
        /// </summary>
        private PlotPrintPreview PrintPreviewForm2 = null;
        /// <summary>
        /// Created anew for each PDF run in Print_PrintStart, so PrintPDFPage and Print_PrintEnd
        /// depend on that call coming first.
        /// </summary>
        private PrintPDFManager PDFMng;

        public PrintManagerWindows(DrawAreaControl dac)
            : base(dac)
        {

        }

        public override void PrintPDFPage(BitmapObject bitmap)
        {
            PDFMng.Print(bitmap, csPrint);
        }
        public override void Print_PrintStart(DrawControlManager dcmPrint, bool previewIn)
        {
            if (csPrint.IsPDF)
            {
                PDFMng = new PrintPDFManager();
                if (PrintPreviewForm2 != null)
                {
                    // The preview form is hidden for a PDF run; when it is shown modally,
                    // PlotPrintPreview turns that hiding into a Cancel result.
                    PrintPreviewForm2.Visible = false;
                }
            }
            base.Print_PrintStart(dcmPrint, previewIn);
        }
        public override void Print_PrintEnd()
        {
            if (csPrint.IsPDF)
            {
                PDFMng.PrintEnd(Utility.GetExportFilePathAndName(currentDocFilePath, currentPlotFileNameOnly, PgmSet.GetGeneralSettings.DataFiles));
            }
            base.Print_PrintEnd();
        }

        public override void PageSetup()
        {
            // Page setup reuses an existing form; PrintSetup below always rebuilds it.
            if (PrintPreviewForm2 == null)
            {
                InitializePrintPreviewControl("pagesetup", false);
            }
            if (!plotError)
            {
                PrintPreviewForm2.PageSetup();
                if (!PrintPreviewForm2.PrintAllowed)
                {
                    PrintError("Not Allowed");
                }
            }
            else
            {
                PrintError("Plot Error");
            }
        }
        public override void PrintSetup()
        {
            InitializePrintPreviewControl("printsetup", false);

            if (!plotError)
            {
                // True when the printer dialog was accepted; the drawing is then reloaded for the
                // new printer.
                if (PrintPreviewForm2.PrinterSetup())
                {
                    drawArea.StatusMessage("mc.Printer.Setup.Print", null);
                    drawArea.PostCommand("ReloadAll");
                }
                if (!PrintPreviewForm2.PrintAllowed)
                {
                    PrintError("Not Allowed");
                }
            }
            else
            {
                PrintError("Plot Error");
            }

            base.PrintSetup();
        }
        /// <summary>
        /// Shows the preview modally. After it closes, the print bar's choice is read, and DXF
        /// export wins over printing. The method returns true only when neither was chosen, or when
        /// showing the preview failed. The final step is skipped when DXF was chosen.
        /// </summary>
        public override bool PrintPreview(MCD mcd, bool portrait)
        {
            bool isPrint = true;
            bool dxf = false;
            bool print = false;


            InitializePrintPreviewControl("preview", portrait);

            if (!plotError)
            {
                // ShowDialog blocks until the preview is hidden or closed.
                if (!PrintPreviewForm2.Visible)
                {
                    try
                    {
                        PrintPreviewForm2.ShowDialog();

                        PrintPreviewForm2.IsComplete();
                        print = PrintPreviewForm2.PreviewToPrint();
                        dxf = PrintPreviewForm2.PreviewDXF();
                        if (dxf)
                        {
                            Print_PrintFinalSurfaces();
                            // Post-increment: this export uses the job's current print number, and
                            // the counter moves on for the next one.
                            PrintToDXF("", mcd.MCjob.NextPrintNo++);
                            isPrint = false;
                        }
                        else if (print)
                        {
                            Print_PrintFinalSurfaces();
                            PrintPreviewForm2.PrintNow();
                            isPrint = false;
                        }
                    }
                    catch (Exception e)
                    {
                        PrintError(e.Message);
                    }
                }
            }
            else
            {
                PrintError("Plot Error");
            }
            if (!dxf)
            {
                Print_PrintFinal();
            }
            return isPrint;
        }

        public override void PrintToPDF(String plotname, int plotNo, bool portrait)
        {
            plotNumber = plotNo;

            try
            {
                InitializePrintPreviewControl("pdf", plotname, portrait);
                if (!plotError)
                {
                    PrintPreviewForm2.Show();
                    PrintPreviewForm2.Activate();
                    // Polls every 100 ms, pumping UI messages between sleeps so the shown form can
                    // render and the flags can change.
                    while (!plotComplete && !plotError)
                    {
                        Platform.Execute(Task.DoEvents);
                        Thread.Sleep(100);
                    }
                }
                else
                {
                    PrintError("Plot Error");
                }
            }
            catch (Exception e)
            {
                PrintError(e.Message);
            }
            if (PrintPreviewForm2 != null)
            {
                // Hidden after every attempt, whether it succeeded or failed.
                PrintPreviewForm2.Visible = false;
            }
            base.PrintToPDF(plotname, plotNo, portrait);
        }
        public override void PrintToDXF(String plotname, int plotNo)
        {
            plotNumber = plotNo;


            try
            {
                InitializePrintPreviewControl("dxf", plotname, false);

                if (!plotError)
                {
                    PrintPreviewForm2.Show();
                    PrintPreviewForm2.Activate();
                    while (!plotComplete && !plotError)
                    {
                        Platform.Execute(Task.DoEvents);
                        Thread.Sleep(100);
                    }
                }
                else
                {
                    PrintError("Plot Error");
                }
            }
            catch (Exception e)
            {
                PrintError(e.Message);
            }
            if (PrintPreviewForm2 != null)
            {
                PrintPreviewForm2.Visible = false;
            }
            base.PrintToDXF(plotname, plotNo);
        }

        public override void PrintOrPlot(bool portrait)
        {
            InitializePrintPreviewControl("print",portrait);
            if (!plotError)
            {

                try
                {
                    PrintPreviewForm2.PrintNow();
                    // PrintAllowed was set when the form was loaded; it is checked after PrintNow
                    // returns.
                    if (!PrintPreviewForm2.PrintAllowed)
                    {
                        PrintError("Plot Not Allowed");
                    }
                }
                catch (Exception e)
                {
                    PrintError(e.Message);
                }
            }
            else
            {
                PrintError("Plot Error");
            }
            base.PrintOrPlot(portrait);
        }

        public override PageSettings GetPrinterSettings(ref long settingsID)
        {
            // settingsID is the caller's cached id. The form is rebuilt only when that id is out
            // of date or no form exists, and the caller's id is then brought up to date.
            if (plotSettingsID != settingsID || PrintPreviewForm2 == null)
            {
                InitializePrintPreviewControl("preview", PgmSet.GetPrinterSettings.IsPortrait);
                settingsID = plotSettingsID;
            }
            PageSettings settings = null ;
            if (!plotError)
            {
                settings = Platform.GetPageSettings(PrintPreviewForm2.GetPrinterSettings());
            }
            else
            {
                settings = new PageSettings();
            }

            // The program's paper type and orientation are written over whatever the printer
            // reported, including on the plotError fallback.
            settings.Set(PgmSet.GetPrinterSettings.PaperType, PgmSet.GetPrinterSettings.IsPortrait);
            return settings;
        }

        public override void ResetPrintSettings()
        {
            if (PrintPreviewForm2 == null)
            {
                // Created without Initial(name, settings), which is enough for the print bar's
                // reset because the constructor builds the print bar.
                PrintPreviewForm2 = new PlotPrintPreview(drawArea);
            }
            PrintPreviewForm2.ResetPrintSettings();
            base.ResetPrintSettings();
        }


        public override void DisposePrintPreview()
        {
            if (PrintPreviewForm2 != null)
            {
                if (!PrintPreviewForm2.Disposing)
                {
                    PrintPreviewForm2.Dispose();
                }
                PrintPreviewForm2 = null;
            }
        }

        protected override void CreatePrintPreviewForm(String type)
        {
            // Disposes any previous form first, so only one preview form is ever held.
            DisposePrintPreview();
            PrintPreviewForm2 = new PlotPrintPreview(drawArea, type);
        }
        protected override bool LoadPrintPreviewForm()
        {
            PrintPreviewForm2.Initial(currentPlotFileNameOnly, csPrint);
            // The result is inverted: true means printing is not allowed.
            return !PrintPreviewForm2.PrintAllowed;
        }
    }
}
