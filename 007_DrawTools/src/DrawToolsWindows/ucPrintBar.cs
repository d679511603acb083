/*
 * A print-preview toolbar that drives a PrintDocument and a PrintPreviewControl, both supplied by
 * its host. Assigning Document hooks the begin, page and end print events: these count pages and,
 * when a run ends, reset paging and restore the zoom saved in the ucFormManagement store. Zoom
 * changes, page navigation and the layout buttons act on the preview control. The print, page
 * setup and reset methods show dialogs and write margins, orientation, paper and zoom back to that
 * store. Document, PreviewControl and FormManagement must be set before loadDefaults or a print
 * run, and the print, DXF, back and close buttons only set flags and hide the parent window.
 */
namespace DrawToolsWindows
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Drawing.Printing;

    /// <summary>
    /// A ToolStrip whose items are built in InitializeComponent. The designer attribute lets it act
    /// as a parent control at design time, and its toolbox bitmap comes from an embedded resource.
    /// </summary>
    [ToolboxBitmap(typeof(ucPrintBar), ("DrawToolsWindows.Resources.ucPrintBar.bmp")), Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public class ucPrintBar : ToolStrip
    {
        #region Public Fields

        /// <summary>
        /// Delegate event
        /// </summary>
        public event printPropertiesChanged PrintPropertiesChanged;

        /// <summary>
        /// Flag for selection of print to DXF
        /// </summary>
        public bool PreviewToDXF = false;

        /// <summary>
        /// Flag for selection of print to physical printer
        /// </summary>
        public bool PreviewToPrint = false;

        /// <summary>
        /// Flag for confirmation of print options
        /// </summary>
        public bool PrintAllowed = false;

        /// <summary>
        /// Mechanics to exit the main window 
        /// </summary>
        public bool ExitNow = false;

        /// <summary>
        /// Flag set when the current print run goes to the preview
        /// </summary>
        public bool Preview = true;

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Document, dialogs and preview control used for printing
        /// </summary>
        private System.Drawing.Printing.PrintDocument document;
        /// <summary>
        /// Created once in the constructor and reused by every PrintSetupAndPrint call, which
        /// reassigns its Document each time.
        /// </summary>
        private PrintDialog printDialog;
        /// <summary>
        /// Supplied by the host through PreviewControl. Zoom, paging and layout all act on it, and
        /// the bar disposes it when a different control replaces it.
        /// </summary>
        private PrintPreviewControl previewControl;
        /// <summary>
        /// Built lazily by PageSetup and disposed after an OK, so the next call binds a fresh
        /// dialog to the current page settings. After a cancel it is kept for reuse.
        /// </summary>
        private PageSetupDialog pageSetupForm;

        /// <summary>
        /// Form management user control used to store the settings
        /// </summary>
        private ucFormManagement ucfm;

        /// <summary>
        /// All the buttonbar components required
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The print, DXF, back and close buttons set the PreviewToPrint, PreviewToDXF and ExitNow
        /// flags and hide the parent. tsbBack is public and starts hidden, so the host decides
        /// whether it appears.
        /// </summary>
        private ToolStripButton tsbPrint;
        private ToolStripButton tsbPrintProperties;
        private ToolStripLabel tstZoom;
        private ToolStripComboBox tscmbZoom;
        private ToolStripButton tsbSinglePage;
        private ToolStripButton tsbTwoPages;
        private ToolStripButton tsbMultiplePages;
        private ToolStripLabel tstSpacer;
        private ToolStripLabel tslblPage;
        private ToolStripButton tsbFirstPage;
        private ToolStripButton tsbPrevPage;
        private ToolStripTextBox tstxtPageNo;
        private ToolStripButton tsbNextPage;
        private ToolStripButton tsbLastPage;
        private ToolStripButton tsbDXF;
        private ToolStripButton tsbClose;
        public ToolStripButton tsbBack;

        /// <summary>
        /// To set max number of pages required; default is dependent on the number of pages to be printed; internal page counter
        /// </summary>
        private int noOfPages = 0;

        /// <summary>
        /// Internal flagger to identify a software change in combo
        /// </summary>
        private bool systemChange = false;
        /// <summary>
        /// Recomputed on each key press in number_KeyPress. When true, all typing is blocked while
        /// the bar sits on a designer surface.
        /// </summary>
        private bool isDesign = true;  //Added for AutoSize

        /// <summary>
        /// Specifies if landscape orientation is selected
        /// </summary>
        private bool isLandscape = false;

        /// <summary>
        /// Flag specifying quality of the antialiased preview image
        /// </summary>
        private bool highQualityFlag = false;

        /// <summary>
        /// flaggin usage of printer settings
        /// </summary>
        private bool loadPrintSettings = true;

        /// <summary>
        /// Paper name and size used when printing
        /// </summary>
        private string papertype = "";
        /// <summary>
        /// Set through SetSize and turned into a PaperSize just before a physical print in
        /// PrintSetupAndPrint. They stay zero until SetSize is called.
        /// </summary>
        private int plotwidth = 0, plotheight = 0;
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Default constructor; sets the default makeup of the toolbar
        /// </summary>
        public ucPrintBar()
        {
            // InitializeComponent must run first because the following lines use the buttons it
            // creates. The properties and back buttons start hidden.
            InitializeComponent();

            printDialog = new PrintDialog();
            tsbPrintProperties.Visible = false;
            tsbBack.Visible = false;

        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Flag to understand whether the landscape was chosen
        /// </summary>
        public bool IsLandscape
        {
            get
            {
                // Reflects only what loadDefaults assigned; nothing else in the bar updates it,
                // including a later page setup change.
                return isLandscape;
            }
        }

        public void SetSize(string paper, int wid, int hei)
        {
            // Only stored here. PrintSetupAndPrint builds the paper size from these on its next
            // physical print, with width and height in hundredths of an inch as PaperSize expects.
            papertype = paper;
            plotwidth = wid;
            plotheight = hei;
        }

        #endregion Public Properties

        #region Private Properties
        /// <summary>
        /// Basic code to set and re-set button state; specifically allows paging when doing a print preview;
        /// </summary>
        private void checkButtons()
        {

            // Print and properties need a document and zoom needs a preview control. The paging
            // buttons compare the preview's zero-based StartPage with the counted noOfPages.
            bool enableFlag = !(document == null);
            tsbPrint.Enabled = enableFlag;
            tsbPrintProperties.Enabled = enableFlag;
            bool previewEnableFlag = !(previewControl == null);
            tscmbZoom.Enabled = previewEnableFlag;
            if (previewControl != null)
            {
                if (previewControl.StartPage == 0)
                {
                    tsbFirstPage.Enabled = false;
                    tsbPrevPage.Enabled = false;

                }
                else
                {
                    tsbFirstPage.Enabled = true;
                    tsbPrevPage.Enabled = true;
                }

                // With noOfPages 3, StartPage 2 disables next and last. Before any print run
                // noOfPages is 0, so -1 never matches StartPage and both stay enabled.
                if (previewControl.StartPage == (noOfPages - 1))
                {
                    tsbNextPage.Enabled = false;
                    tsbLastPage.Enabled = false;
                }
                else
                {
                    tsbNextPage.Enabled = true;
                    tsbLastPage.Enabled = true;
                }
            }
            else
            {
                tsbFirstPage.Enabled = false;
                tsbPrevPage.Enabled = false;
                tsbNextPage.Enabled = false;
                tsbLastPage.Enabled = false;

            }
        }

        /// <summary>
        /// Setter for highQuality flag
        /// </summary>
        /// <param name="high"></param>
        public void SetQuality(bool high)
        {
            // Applied only when a preview control is assigned through PreviewControl, so it must
            // be set before that assignment to take effect.
            highQualityFlag = high;
        }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Direct call to print a drawing; ignore if already sent to DXF
        /// </summary>
        public void PrintNow()
        {
            // Set to true before the dialog; PrintSetupAndPrint then resets it and records the
            // real outcome. An exception here, such as a missing parent, leaves it false.
            PrintAllowed = true;

            try
            {
                if (this.Parent.Visible)
                {
                    this.Parent.Hide();
                }
                // Shows the print dialog and prints only if the user confirms it.
                PrintSetupAndPrint(true);
            }
            catch (Exception ex)
            {
                PrintAllowed = false;
            }
        }

        /// <summary>
        /// Direct call to print a drawing; ignore if already sent to DXF
        /// </summary>
        public void PrintDXFNow()
        {
            // Prints at once with the document's current settings, without any dialog and without
            // applying the paper size from SetSize.
            PrintAllowed = true;
            try
            {
                if (this.Parent.Visible)
                {
                    this.Parent.Hide();
                }
                this.document.Print();
            }
            catch (Exception ex)
            {
                PrintAllowed = false;
            }
        }

        /// <summary>
        /// popup print dialog, but not the actual printing
        /// </summary>
        public bool PrintSetup()
        {
            // Uses the same dialog flow without printing. A confirmed dialog still saves the
            // settings and returns true.
            return PrintSetupAndPrint(false);
        }

        /// <summary>
        /// direct invocation of the PrintDialog
        /// </summary>
        /// <param name="print"></param>
        public bool PrintSetupAndPrint(bool print)
        {
            // Reset first so that a cancelled dialog or a thrown exception returns false.
            PrintAllowed = false;

            printDialog.Document = Document;
            // The dialog edits the document's printer settings directly. Page ranges, current page
            // and selection are offered, while printing to file is disabled.
            printDialog.AllowCurrentPage = true;
            printDialog.AllowSelection = true;
            printDialog.AllowSomePages = true;
            printDialog.AllowPrintToFile = false;
            printDialog.UseEXDialog = true;

            System.Threading.Thread.Sleep(100);

            try
            {
                if (printDialog.ShowDialog() == DialogResult.OK)
                {
                    if (print)
                    {
                        // Paper comes from the last SetSize call and is applied after the dialog,
                        // so it is the size used for this print.
                        Document.DefaultPageSettings.PaperSize = new PaperSize(papertype, plotwidth, plotheight);
                        document.Print();
                    }
                    // Runs for both setup-only and print calls, persisting the confirmed settings
                    // into the form management store.
                    SaveSettings();
                    PrintAllowed = true;
                }
            }
            catch (Exception ex)
            {
                PrintAllowed = false;
            }
            return PrintAllowed;
        }

        /// <summary>
        /// Direct page setup dialog
        /// </summary>
        public void PageSetup()
        {
            // The parent is hidden before the modal dialog, and PrintAllowed becomes true only
            // after OK.
            PrintAllowed = false;

            if (this.Parent.Visible)
            {
                this.Parent.Hide();
            }
            try
            {
                if (pageSetupForm == null)
                {
                    // The dialog edits document.DefaultPageSettings in place, so after OK
                    // SaveSettings reads the new values straight from the document.
                    pageSetupForm = new PageSetupDialog();
                    pageSetupForm.Document = document;
                    pageSetupForm.PageSettings = document.DefaultPageSettings;
                }

                // The printer and margin sections are disabled; paper size and source remain
                // editable.
                pageSetupForm.EnableMetric = false;
                pageSetupForm.AllowPrinter = false;
                pageSetupForm.AllowMargins = false;
                pageSetupForm.AllowPaper = true;

                if (pageSetupForm.ShowDialog() == DialogResult.OK)
                {
                    SaveSettings();
                    // After a confirmed change the dialog is detached and disposed, so the next
                    // call builds a fresh one from the current settings.
                    pageSetupForm.PageSettings = null;
                    pageSetupForm.Document = null;
                    pageSetupForm.Dispose();
                    pageSetupForm = null;

                    PrintAllowed = true;

                    // Subscribers are told of a change only on OK; a cancel raises nothing.
                    if (PrintPropertiesChanged != null)
                        PrintPropertiesChanged();
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Reset to standard settings
        /// </summary>
        public void ResetPrintSettings()
        {
            // Margins are set to zero and the text keys to empty strings. loadDefaults ignores an
            // empty PaperSource, and the LoadPrinterSettings key is not reset here.
            if (ucfm != null)
            {
                ucfm.addExtra("LeftMargin", 0);
                ucfm.addExtra("RightMargin", 0);
                ucfm.addExtra("TopMargin", 0);
                ucfm.addExtra("BottomMargin", 0);

                ucfm.addExtra("IsLandscape", "");
                ucfm.addExtra("PaperSource", "");
                ucfm.addExtra("PaperSize", "");
                ucfm.addExtra("PaperWidth", "");
                ucfm.addExtra("PaperHeight", "");
            }
        }

        /// <summary>
        /// save settings back into formmanagement call
        /// </summary>
        public void SaveSettings()
        {
            // Does nothing without a form management control; otherwise a document is required.
            // Paper width and height are stored as text, while margins and orientation keep their
            // own types.
            if (ucfm != null)
            {
                ucfm.addExtra("LeftMargin", document.DefaultPageSettings.Margins.Left);
                ucfm.addExtra("RightMargin", document.DefaultPageSettings.Margins.Right);
                ucfm.addExtra("TopMargin", document.DefaultPageSettings.Margins.Top);
                ucfm.addExtra("BottomMargin", document.DefaultPageSettings.Margins.Bottom);

                ucfm.addExtra("IsLandscape", document.DefaultPageSettings.Landscape);
                ucfm.addExtra("PaperSource", document.DefaultPageSettings.PaperSource.SourceName);
                ucfm.addExtra("PaperSize", document.DefaultPageSettings.PaperSize.PaperName);
                ucfm.addExtra("PaperWidth", document.DefaultPageSettings.PaperSize.Width.ToString());
                ucfm.addExtra("PaperHeight", document.DefaultPageSettings.PaperSize.Height.ToString());

                // Saved alongside the page settings so that loadDefaults knows whether to reapply
                // the paper source.
                ucfm.addExtra("LoadPrinterSettings", loadPrintSettings);
            }
        }

        /// <summary>
        /// Setter for first page
        /// </summary>
        public void HomePage()
        {
            // Only sets the page box; tstxtPageNo_TextChanged then moves the preview to the first
            // page.
            tstxtPageNo.Text = "1";
            checkButtons();
        }

        /// <summary>
        /// Setter for last page
        /// </summary>
        public void EndPage()
        {
            // With noOfPages 5 this writes 5, and the text-changed handler sets StartPage 4. With
            // no counted pages, that handler clamps the 0 to page 1.
            tstxtPageNo.Text = noOfPages.ToString();
            checkButtons();
        }

        /// <summary>
        /// Setter for previous page
        /// </summary>
        public void PrevPage()
        {
            int page;
            if (!int.TryParse(tstxtPageNo.Text, out page))
                return;
            // There is no lower bound here: from page 1 this writes 0, which
            // tstxtPageNo_TextChanged clamps back to 1.
            page = page - 1;
            tstxtPageNo.Text = page.ToString();
            checkButtons();
        }

        /// <summary>
        /// Setter for next page
        /// </summary>
        public void NextPage()
        {
            int page;
            if (!int.TryParse(tstxtPageNo.Text, out page))
                return;
            // Also unbounded; the text-changed handler clamps any value past noOfPages back to the
            // last page.
            page = page + 1;
            tstxtPageNo.Text = page.ToString();
            checkButtons();
        }

        public void NextZoom(float shift)
        {
            // The presets run from 500% down to Fit, so a positive shift moves toward smaller zoom
            // and a negative one toward larger. With no selection, a positive shift picks index 0
            // (500%) and a negative one does nothing. The change reaches the preview through
            // tscmbZoom_SelectedIndexChanged.
            int zoomIndex = tscmbZoom.SelectedIndex;
            if (shift > 0)
            {
                zoomIndex++;
                if (zoomIndex < tscmbZoom.Items.Count)
                    tscmbZoom.SelectedIndex += 1;
            }
            else
                if (shift < 0)
                {
                    if (zoomIndex > 0)
                        tscmbZoom.SelectedIndex -= 1;
                }
        }

        public void NextScroll(char axis, int shift)
        {
            // Sends a one-line scroll message to the preview's window. For 'v', a positive shift
            // scrolls up and any other shift scrolls down; for 'h', positive scrolls left and any
            // other scrolls right. Only the sign of shift matters, and other axis characters do
            // nothing.
            if (previewControl != null)
            {
                if (axis == 'v')
                {
                    if (shift > 0)
                        SendMessage(previewControl.Handle, WM_VSCROLL, SB_LINEUP, new IntPtr(0));
                    else
                        SendMessage(previewControl.Handle, WM_VSCROLL, SB_LINEDOWN, new IntPtr(0));

                }

                if (axis == 'h')
                {
                    if (shift > 0)
                        SendMessage(previewControl.Handle, WM_HSCROLL, SB_LINELEFT, new IntPtr(0));
                    else
                        SendMessage(previewControl.Handle, WM_HSCROLL, SB_LINERIGHT, new IntPtr(0));
                }

            }
        }
        #endregion Public Methods

        #region Public Field Accessors
        /// <summary>
        /// Setter and getter for the assigning the document to be printed..
        /// </summary>
        public System.Drawing.Printing.PrintDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
                // Runs before the null test, so a null document disables print and properties.
                checkButtons();

                if (document != null)
                {
                    // These handlers count pages and reset the preview after each run. They are
                    // added on every non-null assignment, and nothing in the bar removes them.
                    document.BeginPrint += new PrintEventHandler(document_BeginPrint);
                    document.PrintPage += new PrintPageEventHandler(document_PrintPage);
                    document.EndPrint += new PrintEventHandler(document_EndPrint);
                }
            }
        }

        /// <summary>
        /// Called to set things right after a print/preview has been finished
        /// </summary>
        void document_EndPrint(object sender, PrintEventArgs e)
        {
            // Runs after every print run, physical prints included, so a preview control must be
            // assigned beforehand or this throws.
            if (previewControl == null)
                throw new Exception("PrintBar does not have a reference to the preview control");

            // Returns the preview to its first page after the run, matching the page box.
            previewControl.StartPage = 0;
            tstxtPageNo.Text = "1";

            // Restores zoom from the store, which must be set. A ZoomFit of "true" selects Fit.
            // Otherwise the stored fraction is scaled, e.g. 0.75 becomes 75, and setZoom turns it
            // back into 0.75.
            object prop1 = "";
            object prop2 = "";
            this.ucfm.getExtra("Zoom", ref prop1);
            this.ucfm.getExtra("ZoomFit", ref prop2);
            if (prop2.ToString().ToLower() == "true")
            {
                setZoom("Fit");
            }
            else
            {
                double zoom = 100;
                try
                {
                    zoom = System.Convert.ToDouble(prop1) * 100;
                }
                catch (Exception ex)
                {
                    // An empty or non-numeric stored Zoom falls back to 100%.
                    zoom = 100;
                }

                setZoom(zoom.ToString());
            }

            // save landscape settings after validation against orientation rotation
            ucfm.addExtra("IsLandscape", isLandscape);

            this.ucfm.getExtra("ZoomFit", ref prop2);

            // Recomputed now that StartPage and noOfPages reflect the finished run.
            checkButtons();
        }

        /// <summary>
        /// Flag set for the number of pages being referred to
        /// </summary>
        private void document_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Counts pages as the run produces them; checkButtons and the page-box clamping depend
            // on this total.
            noOfPages++;
        }

        /// <summary>
        /// Called just before the printing process kicks off;
        /// </summary>
        void document_BeginPrint(object sender, PrintEventArgs e)
        {
            // Preview records whether this run renders into the preview rather than a printer, and
            // the page count restarts for each run.
            if (e.PrintAction == PrintAction.PrintToPreview)
                Preview = true;
            else
                Preview = false;
            noOfPages = 0;
        }

        /// <summary>
        /// Setter and getter for the print preview.
        /// </summary>
        public PrintPreviewControl PreviewControl
        {
            get
            {
                return previewControl;
            }
            set
            {
                // Replacing one control with a different one disposes the old one, so the bar
                // takes ownership of any control handed to it. Reassigning the same control keeps
                // it.
                if ((previewControl != null) && (previewControl != value))
                {
                    previewControl.Dispose();
                    previewControl = null;
                }

                previewControl = value;

                if (previewControl != null)
                {
                    // Applies the stored quality flag and shows the control's current zoom, e.g.
                    // 0.5 as "50%".
                    checkButtons();
                    previewControl.UseAntiAlias = highQualityFlag;

                    double zoom = previewControl.Zoom * 100;
                    tscmbZoom.Text = zoom.ToString() + "%";
                }
            }
        }

        /// <summary>
        /// Setter and getter for zoom factor
        /// </summary>
        public double Zoom
        {
            get
            {
                // Returns the preview's zoom as a fraction, or 0 when no preview control is
                // assigned.
                if (previewControl != null)
                    return previewControl.Zoom;
                else
                    return 0;
            }
            set
            {
                // Takes a fraction: 1.5 becomes the text "150", which setZoom parses back to 1.5
                // and stores.
                tscmbZoom.Text = System.Convert.ToString(value * 100);
                setZoom(tscmbZoom.Text);
            }
        }

        #endregion Public Field Accessors

        #region Private Functions
        /// <summary>
        /// Setter and getter for an associating user-control for the form management for this application
        /// </summary>
        public ucFormManagement FormManagement
        {
            get
            {
                return ucfm;
            }
            set
            {
                // Required by loadDefaults and document_EndPrint, and used by the save and reset
                // methods. Dispose also saves through it.
                ucfm = value;
            }
        }


        /// <summary>
        /// Called when pour out ready to print
        /// </summary>
        private void tsbPrint_Click(object sender, EventArgs e)
        {
            // Only records printer output and hides the parent; nothing prints here.
            PreviewToPrint = true;
            PreviewToDXF = false;
            if (this.Parent.Visible)
            {
                this.Parent.Hide();
            }
        }

        /// <summary>
        /// Called when closing
        /// </summary>
        private void tsbClose_Click(object sender, EventArgs e)
        {
            PreviewToPrint = false;
            PreviewToDXF = false;
            // Close clears both output flags and also sets ExitNow.
            ExitNow = true;
            if (this.Parent.Visible)
            {
                this.Parent.Hide();
            }
        }

        public void tsbBack_Click(object sender, EventArgs e)
        {
            // Back clears both output flags but, unlike Close, leaves ExitNow unchanged.
            PreviewToPrint = false;
            PreviewToDXF = false;
            if (this.Parent.Visible)
            {
                this.Parent.Hide();
            }
        }
        /// <summary>
        /// Print to DXF 
        /// </summary>
        private void tsbPrintDXF_Click(object sender, EventArgs e)
        {
            PreviewToPrint = false;
            // Marks DXF output instead of printer output and hides the parent.
            PreviewToDXF = true;
            if (this.Parent.Visible)
            {
                this.Parent.Hide();
            }
        }

        private void tsbPrintProperties_Click(object sender, EventArgs e)
        {
            // Opens the page setup dialog, which also hides the parent.
            PageSetup();
        }

        /// <summary>
        /// Final function to set Zoom level and the UI part of the control id set...
        /// </summary>
        /// <param name="zoomText"></param>
        private void setZoom(string zoomText)
        {
            // Without a preview control nothing happens and nothing is stored. "Fit" switches the
            // preview to AutoZoom. Empty text or a lone "." is ignored, and any other text is read
            // as a percentage.
            if (previewControl != null)
            {
                double zoom = 1.0;

                if (zoomText == "Fit")
                {
                    previewControl.AutoZoom = true;

                    if (ucfm != null)
                    {
                        this.ucfm.addExtra("ZoomFit", true);
                    }

                    // Only when the combo has no selection, for example after typed text, is the
                    // Fit preset selected to match.
                    if (tscmbZoom.SelectedIndex == -1)
                    {
                        for (int i = 0; i < tscmbZoom.Items.Count; i++)
                        {
                            if (tscmbZoom.Items[i].ToString().ToLower().Contains(zoomText.ToLower()))
                            {
                                tscmbZoom.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
                else
                    if (zoomText == "" || zoomText == ".")
                    {
                    }
                    else
                    {
                        previewControl.AutoZoom = false;

                        // replace all unwanted characters
                        zoomText = zoomText.Trim('%');

                        try
                        {
                            // "75%" trims to "75" and gives 0.75; text that cannot be parsed falls
                            // back to 1.0.
                            zoom = System.Convert.ToDouble(zoomText) / 100;
                        }
                        catch (Exception ex)
                        {
                            zoom = 1.0;
                        }

                        previewControl.Zoom = zoom;

                        // Persists the explicit zoom as a fraction and clears ZoomFit, so
                        // document_EndPrint and loadDefaults restore this value.
                        if (ucfm != null)
                        {
                            this.ucfm.addExtra("ZoomFit", false);
                            this.ucfm.addExtra("Zoom", zoom);
                        }

                        if (tscmbZoom.SelectedIndex == -1)
                        {
                            // The presets are in descending order, so the first one at or below
                            // the zoom is the largest preset not above it. For 80%, the loop
                            // passes 500 through 100 and stops at 75%.
                            int selectedPercentage = (int)(zoom * 100);
                            int percentage = 0;
                            //locate suitable parallel
                            for (int i = 0; i < tscmbZoom.Items.Count; i++)
                            {
                                string parse = tscmbZoom.Items[i].ToString();
                                parse = parse.Trim('%');
                                try
                                {
                                    percentage = int.Parse(parse);
                                }
                                catch (Exception ex)
                                {
                                    percentage = 0;
                                }
                                finally
                                {
                                    // Runs in finally so that a preset which fails to parse,
                                    // counted as 0, is still compared.
                                    if (percentage <= selectedPercentage)
                                    {
                                        tscmbZoom.SelectedIndex = i;
                                    }
                                }
                                if (tscmbZoom.SelectedIndex != -1)
                                {
                                    break;  // able to find correct
                                }
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Called when an in-situ editing event has taken place
        /// </summary>
        private void tscmbZoom_TextUpdate(object sender, EventArgs e)
        {
            if (systemChange == false)
            {
                // Applies typed text immediately, but is skipped while systemChange marks an edit
                // made by the bar itself.
                setZoom(tscmbZoom.Text);
            }
        }

        /// <summary>
        /// Called when an in-situ editing even has taken place
        /// </summary>
        private void number_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Shared by the zoom combo and the page box. A parent whose ToString names the
            // designer overlay counts as design time, where every key is swallowed.
            if (this.Parent != null)        //Added for AutoSize
                isDesign = this.Parent.ToString().Equals("System.Windows.Forms.Design.DesignerFrame+OverlayControl", StringComparison.OrdinalIgnoreCase);
            else isDesign = false;
            if (isDesign)
            {
                e.Handled = true;
                return;
            }
            // Outside design time only digits and backspace (char 8) pass, so '%' and '.' cannot
            // be typed into the zoom combo.
            if (!(e.KeyChar >= '0' && e.KeyChar <= '9') && e.KeyChar != (char)8)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Called when the click happened on the dropdown
        /// </summary>
        private void tscmbZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (systemChange == false)
            {
                // Applies a preset picked from the list, unless the bar itself has set
                // systemChange.
                setZoom(tscmbZoom.Text);
            }
        }

        /// <summary>
        /// Called for calling a mechanics to set the right link in case of adiscrepancy
        /// </summary>
        private void tscmbZoom_Leave(object sender, EventArgs e)
        {
            string txt = tscmbZoom.Text;
            // Completes a typed number such as "120" to "120%" when focus leaves. "fit" in any
            // letter case is left as typed.
            if (txt.ToLower() != "fit")
            {
                if (txt.EndsWith("%") == false)
                {
                    // systemChange brackets this edit so the zoom handlers skip it.
                    systemChange = true;
                    tscmbZoom.Text = tscmbZoom.Text + "%";
                    systemChange = false;
                }
            }
        }
        public void loadDefaults(string sheetType, bool sheetPortrait)
        {
            // Restores orientation, paper source and zoom from the form management store. Both the
            // store and the document must be set, or this throws.
            if (ucfm == null)
            {
                throw new Exception("No form management user control set.");
            }

            if (document == null)
            {
                throw new Exception("No print document set.");
            }

            // establish and initialize fallack parameters

            isLandscape = document.DefaultPageSettings.Landscape;

            // Any conversion exception ends the restore at that point and is swallowed. All later
            // steps are then skipped, including applying the orientation at the end.
            try
            {
                if (ucfm.Extras != null)
                {
                    int leftMargin = 0;
                    if (ucfm.Extras.ContainsKey("LeftMargin"))
                    {
                        leftMargin = System.Convert.ToInt32(ucfm.Extras["LeftMargin"]);
                    }

                    int rightMargin = 0;
                    if (ucfm.Extras.ContainsKey("RightMargin"))
                    {
                        rightMargin = System.Convert.ToInt32(ucfm.Extras["RightMargin"]);
                    }

                    int topMargin = 0;
                    if (ucfm.Extras.ContainsKey("TopMargin"))
                    {
                        topMargin = System.Convert.ToInt32(ucfm.Extras["TopMargin"]);
                    }

                    int bottomMargin = 0;
                    if (ucfm.Extras.ContainsKey("BottomMargin"))
                    {
                        bottomMargin = System.Convert.ToInt32(ucfm.Extras["BottomMargin"]);
                    }

                    string landscapeText;
                    if (ucfm.Extras.ContainsKey("IsLandscape"))
                    {
                        landscapeText = System.Convert.ToString(ucfm.Extras["IsLandscape"]);
                        if (string.IsNullOrEmpty(landscapeText) == false)
                        {
                            isLandscape = System.Convert.ToBoolean(landscapeText);
                        }
                        isLandscape = !sheetPortrait;
                    }

                    if (ucfm.Extras.ContainsKey("LoadPrinterSettings"))
                    {
                        string loadPrinterSettings = System.Convert.ToString(ucfm.Extras["LoadPrinterSettings"]);
                        if (string.IsNullOrEmpty(loadPrinterSettings) == false)
                        {
                            // A stored "yes" or "true", in any letter case and even inside longer
                            // text, turns on reapplying the saved paper source.
                            if (loadPrinterSettings.ToLower().Contains("yes") || loadPrinterSettings.ToLower().Contains("true"))
                            {
                                loadPrintSettings = true;
                                if (ucfm.Extras.ContainsKey("PaperSource"))
                                {
                                    string sSource = (string)ucfm.Extras["PaperSource"];
                                    // An empty source, or one named "unknown", keeps the printer's
                                    // current source.
                                    if ((string.IsNullOrEmpty(sSource) == false) && (sSource != "unknown"))
                                    {
                                        document.DefaultPageSettings.PaperSource.SourceName = sSource;
                                    }
                                }
                            }
                        }
                    }

                    bool bZoom = false;
                    double dZoom = 100.0;
                    // ZoomFit takes precedence over Zoom. A stored fraction of 1.25 is shown as
                    // "125%", and 0.333 as "33.3%" through the "0.##" format.
                    if (ucfm.Extras.ContainsKey("ZoomFit"))
                    {
                        bZoom = System.Convert.ToBoolean(ucfm.Extras["ZoomFit"]);
                    }

                    if (bZoom)
                    {
                        tscmbZoom.Text = "Fit";
                    }
                    else
                        if (ucfm.Extras.ContainsKey("Zoom"))
                        {
                            dZoom = System.Convert.ToDouble(ucfm.Extras["Zoom"]) * 100;
                            tscmbZoom.Text = dZoom.ToString("0.##") + "%";
                        }

                    // be done with this
                    document.DefaultPageSettings.Landscape = isLandscape;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Private function for the size the canvas will be initialized to get initial description
        /// </summary>
        private PaperSize GetPaperSize(string key)
        {
            int width = 0, height = 0;

            if (ucfm.Extras.ContainsKey("PaperWidth"))
            {
                string swidth = (string)ucfm.Extras["PaperWidth"];
                if (string.IsNullOrEmpty(swidth) == false)
                {
                    width = System.Convert.ToInt32(swidth);
                }
            }

            if (ucfm.Extras.ContainsKey("PaperHeight"))
            {
                string sheight = (string)ucfm.Extras["PaperHeight"];
                if (string.IsNullOrEmpty(sheight) == false)
                {
                    height = System.Convert.ToInt32(sheight);
                }
            }

            string pageSize = (string)ucfm.Extras["PaperSize"];
            PaperSize rSize = null;

            bool bIsCustom = pageSize.ToLower().Contains("custom");

            if (!string.IsNullOrEmpty(pageSize) || !string.IsNullOrEmpty(key))
            {
                for (int i = 0, maxi = document.PrinterSettings.PaperSizes.Count; i < maxi; i++)
                {
                    PaperSize ps = document.PrinterSettings.PaperSizes[i];

                    if (!string.IsNullOrEmpty(key))
                    {
                        if (string.Compare(ps.PaperName, key, true) == 0)
                        {
                            rSize = ps;

                            break;
                        }
                    }
                    else
                        if (string.Compare(ps.PaperName, pageSize, true) == 0 || (bIsCustom && ps.PaperName.ToLower().Contains("custom")))
                        {
                            if (bIsCustom && width > 0 && height > 0)
                            {
                                rSize = new PaperSize(ps.PaperName, width, height);

                                break;
                            }
                            else
                            {
                                rSize = ps;
                                break;
                            }
                        }
                }
            }
            return rSize;
        }
        #endregion Private Functions

        #region Message Commands
        // Window messages and codes for scroll row/column commands
        private const int WM_VSCROLL = 277;
        private const int WM_HSCROLL = 276;
        private const int SB_END = 1;  /* Lower right */
        private const int SB_TOP = 0;  /* Upper left */
        /// <summary>
        /// Scroll codes passed as wParam with the scroll messages: up and left share 0, down and
        /// right share 1.
        /// </summary>
        private const int SB_LINEUP = 0;
        private const int SB_LINELEFT = 0;
        private const int SB_LINEDOWN = 1;
        private const int SB_LINERIGHT = 1;

        /// <summary>
        /// Win32 SendMessage from user32, used synchronously by NextScroll with a zero lParam.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]

        static extern int SendMessage
         (IntPtr hWnd,                     // handle to destination window
             int msg,                 // message 
             int wParam,              // first message parameter
             IntPtr lParam            // second message parameter
          );
        #endregion

        #region Page View handlers
        /// <summary>
        /// The four navigation buttons delegate to the public paging methods. Those methods edit
        /// the page box, and its text-changed handler moves the preview.
        /// </summary>
        private void tsbFirstPage_Click(object sender, EventArgs e)
        {
            HomePage();
        }

        private void tsbLastPage_Click(object sender, EventArgs e)
        {
            EndPage();
        }

        private void tsbNextPage_Click(object sender, EventArgs e)
        {
            NextPage();
        }

        private void tsbPrevPage_Click(object sender, EventArgs e)
        {
            PrevPage();
        }

        private void tstxtPageNo_TextChanged(object sender, EventArgs e)
        {

            // Guards against re-entry: the Text assignment below raises this handler again while
            // systemChange is set, and that nested call does nothing.
            if (systemChange == false)
            {
                int val;
                // Empty or non-numeric text, such as while the box is being cleared, leaves the
                // preview where it is.
                if (!int.TryParse(tstxtPageNo.Text, out val))
                    return;
                systemChange = true;
                // Clamps to the range 1..noOfPages: with 3 pages, "7" becomes 3 and StartPage 2.
                // With no counted pages, any number becomes 1 and StartPage 0. A preview control
                // must be assigned at this point.
                if (val > noOfPages)
                    val = noOfPages;
                if (val < 1)
                    val = 1;
                tstxtPageNo.Text = val.ToString();
                systemChange = false;
                previewControl.StartPage = val - 1;
                checkButtons();
            }
        }

        private void tsbSinglePage_Click(object sender, EventArgs e)
        {
            // The three layout buttons act as a radio group, giving rows by columns of 1x1, 1x2
            // and 2x2 on the preview control, which must be assigned.
            tsbSinglePage.Checked = true;
            tsbTwoPages.Checked = false;
            tsbMultiplePages.Checked = false;
            previewControl.Rows = 1;
            previewControl.Columns = 1;
            checkButtons();
        }

        private void tsbTwoPages_Click(object sender, EventArgs e)
        {
            tsbSinglePage.Checked = false;
            tsbTwoPages.Checked = true;
            tsbMultiplePages.Checked = false;
            previewControl.Rows = 1;
            previewControl.Columns = 2;
            checkButtons();
        }

        private void tsbMultiplePages_Click(object sender, EventArgs e)
        {
            tsbSinglePage.Checked = false;
            tsbTwoPages.Checked = false;
            tsbMultiplePages.Checked = true;
            previewControl.Rows = 2;
            previewControl.Columns = 2;
            checkButtons();
        }

        public void SetPagesView()
        {
            EventArgs e = new EventArgs();

            // A newly assigned preview control keeps its own rows and columns until this replays
            // the checked layout button. With no button checked, nothing changes.
            if (this.tsbSinglePage.Checked == true)
            {
                tsbSinglePage_Click(this, e);
            }
            else
                if (this.tsbTwoPages.Checked == true)
                {
                    tsbTwoPages_Click(this, e);
                }
                else
                    if (this.tsbMultiplePages.Checked == true)
                    {
                        tsbMultiplePages_Click(this, e);
                    }


        }
        #endregion Page View handlers

        /// <summary>
        /// Cleanup the whole lot
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Saves the form management settings on disposal, unless that control is itself
                // being disposed.
                if ((ucfm != null) && (!ucfm.Disposing))
                    ucfm.SaveSettings();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initial UI
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucPrintBar));
            this.tsbPrint = new System.Windows.Forms.ToolStripButton();
            this.tsbPrintProperties = new System.Windows.Forms.ToolStripButton();
            this.tscmbZoom = new System.Windows.Forms.ToolStripComboBox();
            this.tstZoom = new System.Windows.Forms.ToolStripLabel();
            this.tslblPage = new System.Windows.Forms.ToolStripLabel();
            this.tsbFirstPage = new System.Windows.Forms.ToolStripButton();
            this.tsbPrevPage = new System.Windows.Forms.ToolStripButton();
            this.tstxtPageNo = new System.Windows.Forms.ToolStripTextBox();
            this.tsbNextPage = new System.Windows.Forms.ToolStripButton();
            this.tsbLastPage = new System.Windows.Forms.ToolStripButton();
            this.tsbSinglePage = new System.Windows.Forms.ToolStripButton();
            this.tsbTwoPages = new System.Windows.Forms.ToolStripButton();
            this.tsbMultiplePages = new System.Windows.Forms.ToolStripButton();
            this.tstSpacer = new System.Windows.Forms.ToolStripLabel();
            this.tsbDXF = new System.Windows.Forms.ToolStripButton();
            this.tsbClose = new System.Windows.Forms.ToolStripButton();
            this.tsbBack = new System.Windows.Forms.ToolStripButton();
            this.SuspendLayout();
            // 
            // tsbPrint
            // 
            this.tsbPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPrint.Image = ((System.Drawing.Image)(resources.GetObject("tsbPrint.Image")));
            this.tsbPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPrint.Name = "tsbPrint";
            this.tsbPrint.Size = new System.Drawing.Size(23, 22);
            this.tsbPrint.Text = "Print";
            this.tsbPrint.Click += new System.EventHandler(this.tsbPrint_Click);
            // 
            // tsbClose
            // 
            this.tsbClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbClose.Name = "tsbClose";
            this.tsbClose.Size = new System.Drawing.Size(23, 22);
            this.tsbClose.Text = "Close";
            this.tsbClose.Click += new System.EventHandler(this.tsbClose_Click);
            // 
            // tsbBack
            // 
            this.tsbBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbBack.Name = "tsbBack";
            this.tsbBack.Size = new System.Drawing.Size(23, 22);
            this.tsbBack.Text = "Back";
            this.tsbBack.Click += new System.EventHandler(this.tsbBack_Click);
            // 
            // tsbPrintProperties
            // 
            this.tsbPrintProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPrintProperties.Image = ((System.Drawing.Image)(resources.GetObject("tsbPrintProperties.Image")));
            this.tsbPrintProperties.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPrintProperties.Name = "tsbPrintProperties";
            this.tsbPrintProperties.Size = new System.Drawing.Size(23, 22);
            this.tsbPrintProperties.Text = "Print Properties";
            this.tsbPrintProperties.Click += new System.EventHandler(this.tsbPrintProperties_Click);
            // 
            // tscmbZoom
            // 
            this.tscmbZoom.Items.AddRange(new object[] {
            "500%",
            "250%",
            "200%",
            "150%",
            "100%",
            "75%",
            "50%",
            "33%",
            "25%",
            "10%",
            "Fit"});
            this.tscmbZoom.Name = "tscmbZoom";
            this.tscmbZoom.Size = new System.Drawing.Size(75, 25);
            this.tscmbZoom.SelectedIndexChanged += new System.EventHandler(this.tscmbZoom_SelectedIndexChanged);
            this.tscmbZoom.TextUpdate += new System.EventHandler(this.tscmbZoom_TextUpdate);
            this.tscmbZoom.Leave += new System.EventHandler(this.tscmbZoom_Leave);
            this.tscmbZoom.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.number_KeyPress);
            // 
            // tstZoom
            // 
            this.tstZoom.Name = "tstZoom";
            this.tstZoom.Size = new System.Drawing.Size(33, 22);
            this.tstZoom.Text = "Zoom";
            // 
            // tslblPage
            // 
            this.tslblPage.Name = "tslblPage";
            this.tslblPage.Size = new System.Drawing.Size(31, 22);
            this.tslblPage.Text = "Page";
            // 
            // tsbFirstPage
            // 
            this.tsbFirstPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFirstPage.Image = ((System.Drawing.Image)(resources.GetObject("tsbFirstPage.Image")));
            this.tsbFirstPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbFirstPage.Margin = new System.Windows.Forms.Padding(0);
            this.tsbFirstPage.Name = "tsbFirstPage";
            this.tsbFirstPage.Size = new System.Drawing.Size(23, 25);
            this.tsbFirstPage.Text = "First Page";
            this.tsbFirstPage.Click += new System.EventHandler(this.tsbFirstPage_Click);
            // 
            // tsbPrevPage
            // 
            this.tsbPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPrevPage.Image = ((System.Drawing.Image)(resources.GetObject("tsbPrevPage.Image")));
            this.tsbPrevPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPrevPage.Margin = new System.Windows.Forms.Padding(0);
            this.tsbPrevPage.Name = "tsbPrevPage";
            this.tsbPrevPage.Size = new System.Drawing.Size(23, 25);
            this.tsbPrevPage.Text = "Previous Page";
            this.tsbPrevPage.Click += new System.EventHandler(this.tsbPrevPage_Click);
            // 
            // tstxtPageNo
            // 
            this.tstxtPageNo.Name = "tstxtPageNo";
            this.tstxtPageNo.Size = new System.Drawing.Size(30, 25);
            this.tstxtPageNo.Text = "1";
            this.tstxtPageNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.number_KeyPress);
            this.tstxtPageNo.TextChanged += new System.EventHandler(this.tstxtPageNo_TextChanged);
            // 
            // tsbNextPage
            // 
            this.tsbNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbNextPage.Image = ((System.Drawing.Image)(resources.GetObject("tsbNextPage.Image")));
            this.tsbNextPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbNextPage.Margin = new System.Windows.Forms.Padding(0);
            this.tsbNextPage.Name = "tsbNextPage";
            this.tsbNextPage.Size = new System.Drawing.Size(23, 25);
            this.tsbNextPage.Text = "Next Page";
            this.tsbNextPage.Click += new System.EventHandler(this.tsbNextPage_Click);
            // 
            // tsbLastPage
            // 
            this.tsbLastPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbLastPage.Image = ((System.Drawing.Image)(resources.GetObject("tsbLastPage.Image")));
            this.tsbLastPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbLastPage.Margin = new System.Windows.Forms.Padding(0);
            this.tsbLastPage.Name = "tsbLastPage";
            this.tsbLastPage.Size = new System.Drawing.Size(23, 25);
            this.tsbLastPage.Text = "Last Page";
            this.tsbLastPage.Click += new System.EventHandler(this.tsbLastPage_Click);
            // 
            // tsbSinglePage
            // 
            this.tsbSinglePage.Checked = true;
            this.tsbSinglePage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbSinglePage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSinglePage.Image = ((System.Drawing.Image)(resources.GetObject("tsbSinglePage.Image")));
            this.tsbSinglePage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSinglePage.Name = "tsbSinglePage";
            this.tsbSinglePage.Size = new System.Drawing.Size(23, 22);
            this.tsbSinglePage.Text = "One Page";
            this.tsbSinglePage.Click += new System.EventHandler(this.tsbSinglePage_Click);
            // 
            // tsbTwoPages
            // 
            this.tsbTwoPages.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTwoPages.Image = ((System.Drawing.Image)(resources.GetObject("tsbTwoPages.Image")));
            this.tsbTwoPages.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTwoPages.Name = "tsbTwoPages";
            this.tsbTwoPages.Size = new System.Drawing.Size(23, 22);
            this.tsbTwoPages.Text = "Two Pages";
            this.tsbTwoPages.Click += new System.EventHandler(this.tsbTwoPages_Click);
            // 
            // tsbMultiplePages
            // 
            this.tsbMultiplePages.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbMultiplePages.Image = ((System.Drawing.Image)(resources.GetObject("tsbMultiplePages.Image")));
            this.tsbMultiplePages.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbMultiplePages.Name = "tsbMultiplePages";
            this.tsbMultiplePages.Size = new System.Drawing.Size(23, 22);
            this.tsbMultiplePages.Text = "Multiple Pages";
            this.tsbMultiplePages.Click += new System.EventHandler(this.tsbMultiplePages_Click);
            // 
            // tstSpacer
            // 
            this.tstSpacer.Name = "tstSpacer";
            this.tstSpacer.Size = new System.Drawing.Size(16, 22);
            this.tstSpacer.Text = "   ";
            // 
            // tsbDXF
            // 
            this.tsbDXF.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDXF.Image = ((System.Drawing.Image)(resources.GetObject("tsbDXF.Image")));
            this.tsbDXF.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDXF.Name = "tsbDXF";
            this.tsbDXF.Size = new System.Drawing.Size(23, 22);
            this.tsbDXF.Text = "DXF";
            this.tsbDXF.Click += new System.EventHandler(this.tsbPrintDXF_Click);
            // 
            // ucPrintBar
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbPrint,
            this.tsbDXF,
            this.tsbPrintProperties,
            this.tstZoom,
            this.tscmbZoom,
            this.tsbSinglePage,
            this.tsbTwoPages,
            this.tsbMultiplePages,
            this.tstSpacer,
            this.tslblPage,
            this.tsbFirstPage,
            this.tsbPrevPage,
            this.tstxtPageNo,
            this.tsbNextPage,
            this.tsbLastPage,
            this.tsbBack,
            this.tsbClose});
            this.Size = new System.Drawing.Size(666, 25);
            this.Text = "ucPrintBar";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
