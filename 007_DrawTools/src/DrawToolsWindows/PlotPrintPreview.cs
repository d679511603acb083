/*
 * Shows a drawing's plot in a print preview window and lets the user page, zoom, pan, set up the
 * printer and print. The print bar control owns the commands. It works on the form's
 * PrintDocument, whose BeginPrint, PrintPage and EndPrint events pass straight to the drawing
 * surface's Print_ methods, so the surface renders every page for both preview and print. Call the
 * constructor first, then Initial(name, settings): that call stores the printer settings that
 * PrintNow and setupReport read, and it builds the preview control. Each time the print properties
 * change, the preview control is thrown away and rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DrawToolsWindows
{
    internal class PlotPrintPreview : Form
    {
        private PrintPreviewControl preview;
        private DrawTools.DrawAreaControl drawsurface;
        private Point mousepos;
        /// <summary>
        /// Set by PrintNow and by the start of any print run that is not a preview render;
        /// IsComplete also reports true once the print bar's ExitNow is set.
        /// </summary>
        public bool Complete = false;
        public bool IsActive = false;
        public bool PrintAllowed = false;
        /// <summary>
        /// Stays true unless the type passed to the constructor is exactly "dxf" or "pdf" (the
        /// match is case-sensitive); the value reaches the print bar in Initial(drawing).
        /// </summary>
        public bool HighQuality = true;
        private CommonSettings.CurrentSettingsPrinter printerSet;
        private System.ComponentModel.IContainer components = null;
        private ucPrintBar ucPrintBar1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private ucFormManagement ucFormManagement1;

        public PlotPrintPreview(DrawTools.DrawAreaControl drawing, String type)
        {
            if (type == "dxf" || type == "pdf")
                HighQuality = false;
            Initial(drawing);
        }



        public PlotPrintPreview(DrawTools.DrawAreaControl drawing)
        {
            Initial(drawing);
        }
		private void Initial(DrawTools.DrawAreaControl drawing)
		{
			// Must run before anything touches ucPrintBar1, since InitializeComponent creates it.
			InitializeComponent();
			ucPrintBar1.SetQuality(HighQuality);
			ucFormManagement1.LoadSettings();
			this.MouseWheel += new MouseEventHandler(Form1_MouseWheel);
			drawsurface = drawing;
		}
        private void Form1_Load(object sender, EventArgs e)
        {       
        }


        /// <summary>
        /// Stores the settings and then builds the first preview through the same handler the print
        /// bar raises. PrintAllowed comes from whether the document's printer settings are valid.
        /// </summary>
        public void Initial(String name, CommonSettings.CurrentSettingsPrinter set)
        {
            printerSet = set;
            ucPrintBar1_PrintPropertiesChanged();
            preview.Name = name;
            preview.Document.DocumentName = name;
            PrintAllowed = preview.Document.PrinterSettings.IsValid;
        }

        /// <summary>
        /// Returns a fresh PageSettings until a preview with a document exists.
        /// </summary>
        public PageSettings GetPrinterSettings()
        {
            if(preview != null && preview.Document != null)
            return preview.Document.DefaultPageSettings;
            return new PageSettings();
        }

        public bool IsComplete()
        {
            return Complete || ucPrintBar1.ExitNow;
        }

        public bool PreviewDXF()
        {
            return ucPrintBar1.PreviewToDXF;
        }
        public bool PreviewToPrint()
        {
            return ucPrintBar1.PreviewToPrint;
        }

        public void ResetPrintSettings()
        {
            ucPrintBar1.ResetPrintSettings();
        }
        public void PageSetup()
        {
            ucPrintBar1.PageSetup();
        }

        public bool PrinterSetup()
        {
            return ucPrintBar1.PrintSetup();
        }

        public void PrintNow()
        {
            // Resets the paper to the stored width and height in their stored order before
            // printing, undoing the swap setupReport may make for the preview.
            ucPrintBar1.SetSize(printerSet.PaperType, printerSet.Width, printerSet.Height);
            ucPrintBar1.PrintNow();
            Complete = true;
        }

        /// <summary>
        /// With reset true, a preview already existed: the old control is disposed, and the paper
        /// defaults are left as they are on the shared printDocument1. Only the first build loads
        /// the defaults. The print bar is detached first so it never holds a disposed control.
        /// </summary>
        private void setupReport(bool reset)
        {
            ucPrintBar1.PreviewControl = null;
            if (reset)
            {
                preview.Document = null;
                preview.Dispose();
            }

            preview = new PrintPreviewControl();
            preview.Document = printDocument1;
            preview.Dock = DockStyle.Fill;
            preview.Location = new Point(0, 25);
            preview.TabIndex = 0;

            ucPrintBar1.PreviewControl = preview;
            preview.MouseMove += new MouseEventHandler(PlotPrintPreview_MouseMove);
            preview.MouseDown += new MouseEventHandler(PlotPrintPreview_MouseDown);
            this.Controls.Add(preview);

            if (!reset)
            {
                ucPrintBar1.loadDefaults(printerSet.PaperType, printerSet.Portrait);

                ucPrintBar1.SetPagesView();
                // The stored paper is applied only when it has a name and both sides are non-zero;
                // otherwise the document keeps its current paper. PaperSize takes hundredths of an
                // inch.
                if (!String.IsNullOrEmpty(printerSet.PaperType) && printerSet.Width != 0 && printerSet.Height != 0)
                {
                    preview.Document.DefaultPageSettings.PaperSize = new PaperSize(printerSet.PaperType, printerSet.Width, printerSet.Height);
                    // Mono's preview page takes the paper as it is given, whatever the
                    // orientation; a landscape sheet's preview gets its paper turned there.
                    // Printing (PrintNow) sets the paper upright again.
                    if (!printerSet.Portrait && Type.GetType("Mono.Runtime") != null)
                    {
                        preview.Document.DefaultPageSettings.PaperSize = new PaperSize(printerSet.PaperType, printerSet.Height, printerSet.Width);
                    }
                }
            }
        }
        private void ucPrintBar1_PrintPropertiesChanged()
        {
            try
            {
                // A preview that already exists means this is a rebuild, so it is taken off the
                // form before setupReport disposes it.
                bool reset = preview != null;
                if (reset)
                {
                    this.Controls.Remove(preview);
                }
                setupReport(reset);
            }
            catch
            {
            }
        }
        
        private void printDocument1_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // BeginPrint also fires when the preview renders its pages, so only a real print run
            // marks the job complete.
            if (e.PrintAction != PrintAction.PrintToPreview)
                Complete = true;
            drawsurface.Print_PrintStart(sender, e);

        }
        private void printDocument1_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            drawsurface.Print_PrintEnd(sender, e);
        }

        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            drawsurface.Print_PrintPage(sender, e);
        }

        private void PlotPrintPreview_KeyPress(object sender, KeyPressEventArgs e)
        {
            char ch = e.KeyChar;
            if (ch == 27) //Escape
            {
                // Escape does the same as the print bar's back button.
                ucPrintBar1.tsbBack_Click(null, new EventArgs());
            }
        }
        private void PlotPrintPreview_MouseHover(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                this.Activate();
                IsActive = true;
            }
        }

        /// <summary>
        /// These keys reach the form even when a child control has focus, because
        /// InitializeComponent sets KeyPreview.
        /// </summary>
        private void PlotPrintPreview_KeyDown(object sender, KeyEventArgs e)
        {
            Keys keycode = e.KeyCode;

            if (keycode == Keys.Next) //Page Down - Next Page
            {
                ucPrintBar1.NextPage();
            }
            else if (keycode == Keys.Prior) //Page Up - Previous Page
            {
                ucPrintBar1.PrevPage();
            }
            else if (keycode == Keys.Home) //Home - Home Page
            {
                ucPrintBar1.HomePage();
            }
            else if (keycode == Keys.End) //End - End Page
            {
                ucPrintBar1.EndPage();
            }
        }
        /// <summary>
        /// A positive delta (wheel away from the user) zooms by -0.75 and a negative one by +0.75;
        /// a zero delta does nothing.
        /// </summary>
        private void Form1_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta != 0)
            {
                if (e.Delta > 0)
                {
                    ucPrintBar1.NextZoom(-(float)(0.75f));
                }
                else
                {
                    ucPrintBar1.NextZoom(0.75f);
                }
                return;
            }
        }
        private void PlotPrintPreview_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left ||
                e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                mousepos = e.Location;
            }
        }
        /// <summary>
        /// Drag to pan. Motion beyond 2 pixels on an axis scrolls one step that way and moves the
        /// anchor. Smaller motion adds up because the anchor stays put. Example: with the anchor at
        /// y=100, moving to 102 does nothing; moving to 103 scrolls down one step and sets the
        /// anchor to 103. Both axes are checked in the same event, so a diagonal drag can scroll
        /// both ways.
        /// </summary>
        private void PlotPrintPreview_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left ||
                e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                int movex = e.X - mousepos.X;
                int movey = e.Y - mousepos.Y;
                int tol = 2;

                if (movey > tol)
                {
                    ucPrintBar1.NextScroll('v', 1);
                    mousepos = e.Location;
                }
                else if (movey < -tol)
                {
                    ucPrintBar1.NextScroll('v', -1);
                    mousepos = e.Location;
                }
                if (movex > tol)
                {
                    ucPrintBar1.NextScroll('h', 1);
                    mousepos = e.Location;
                }
                else if (movex < -tol)
                {
                    ucPrintBar1.NextScroll('h', -1);
                    mousepos = e.Location;
                }
            }
        }
		/// <summary>
		/// The print bar ends the preview by hiding it. Hidden with no result, Mono's dialog does
		/// not close and leaves the windows it disabled disabled; a cancelled result closes it.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (!Visible && Modal && DialogResult == DialogResult.None)
			{
				DialogResult = DialogResult.Cancel;
			}
			base.OnVisibleChanged(e);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                // The print bar is disposed directly. The drawing surface is only dereferenced,
                // because it belongs to the caller.
                ucPrintBar1.Dispose();
                drawsurface = null;
                if (printDocument1 != null)
                {
                    printDocument1.Dispose();
                    printDocument1 = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}
        
        /// <summary>
        /// Hooks the document's print events and wires the print bar to that document and to the
        /// form-management control. The preview control itself is added later by setupReport.
        /// </summary>
        private void InitializeComponent()
        {
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.ucFormManagement1 = new DrawToolsWindows.ucFormManagement();
            this.ucPrintBar1 = new DrawToolsWindows.ucPrintBar();
            this.SuspendLayout();
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            this.printDocument1.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_BeginPrint);
            this.printDocument1.EndPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_EndPrint);
            // 
            // ucFormManagement1
            // 
            this.ucFormManagement1.Extras = null;
            this.ucFormManagement1.Location = new System.Drawing.Point(0, 0);
            this.ucFormManagement1.MaximumSize = new System.Drawing.Size(1, 1);
            this.ucFormManagement1.MinimumSize = new System.Drawing.Size(1, 1);
            this.ucFormManagement1.ModalDialog = false;
            this.ucFormManagement1.Name = "ucFormManagement1";
            this.ucFormManagement1.NamePrepend = "";
            this.ucFormManagement1.Size = new System.Drawing.Size(1, 1);
            this.ucFormManagement1.TabIndex = 1;
            // 
            // ucPrintBar1
            // 
            this.ucPrintBar1.Document = this.printDocument1;
            this.ucPrintBar1.FormManagement = this.ucFormManagement1;
            this.ucPrintBar1.Location = new System.Drawing.Point(0, 0);
            this.ucPrintBar1.Name = "ucPrintBar1";
            this.ucPrintBar1.PreviewControl = null;
            this.ucPrintBar1.Size = new System.Drawing.Size(504, 25);
            this.ucPrintBar1.TabIndex = 0;
            this.ucPrintBar1.Text = "ucPrintBar1";
            this.ucPrintBar1.Zoom = 0;
            this.ucPrintBar1.PrintPropertiesChanged += new printPropertiesChanged(this.ucPrintBar1_PrintPropertiesChanged);
            this.ucPrintBar1.MouseHover += new System.EventHandler(this.PlotPrintPreview_MouseHover);
            // 
            // PlotPrintPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 362);
            this.Controls.Add(this.ucFormManagement1);
            this.Controls.Add(this.ucPrintBar1);
            this.KeyPreview = true;
            this.Name = "PlotPrintPreview";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Plot Preview";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PlotPrintPreview_KeyPress);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PlotPrintPreview_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
