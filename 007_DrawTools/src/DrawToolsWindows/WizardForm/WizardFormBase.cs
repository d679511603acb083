/*
 * Runs a step-by-step dialog inside a modal form. Each page registers itself into the page panel,
 * hidden. StartWizard shows the first page, and Raise_WizardPageChangeEvent shows one page at a
 * time, tells listeners, then activates the page. The page chain records the pages visited, and
 * PaintTitle reads its current page to fill the gradient header. Pages must register before
 * StartWizard, since only a registered page can become the first page.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DrawTools;

namespace DrawToolsWindows.WizardForm
{
    /// <summary>
    /// A modal form that shows its WizardPage steps one at a time: a title panel on top, the page
    /// panel in the middle and Start, Back, Next, Cancel and Help buttons below. The derived
    /// form creates the pages, links them and handles the buttons.
    /// </summary>
    public class WizardFormBase : MCModalForm
    {
        protected Panel pagePanel;
        protected Label labelTopSeparatorLine;
        protected Panel graphicPanelTop;
        protected Label labelBottomSeparatorLine;
        protected Button buttonHelp;
        protected Button buttonCancel;
        protected Button buttonNext;
        protected Button buttonBack;
        protected Button buttonStart;
        protected Label labelSubtitle;
        protected Label labelTitle;

        /// <summary>
        /// History of pages shown. StartWizard clears it, and PaintTitle reads its current page, so
        /// the header stays blank until a page has been entered.
        /// </summary>
        private WizardPageChain pageChain = new WizardPageChain();
        /// <summary>
        /// Null until a page registers. While it is null, StartWizard shows no page.
        /// </summary>
        private WizardPage firstPage;

        public Font GraphicPanelTitleFont;
        public Font GraphicPanelSubtitleFont;
        public WizardImagePosition GraphicPanelImagePosition = WizardImagePosition.Right;
        public string GraphicPanelImageResource = "";
        public Color GraphicPanelGradientColor = Color.DarkSlateBlue;

        /// <summary>
        /// Raised by StartWizard before the first page is shown.
        /// </summary>
        public event WizardFormStartedHandler WizardFormStartedEvent;

        /// <summary>
        /// Raised each time another page is shown.
        /// </summary>
        public event WizardPageChangeHandler WizardPageChangeEvent;

        public WizardFormBase()
        {
            InitializeComponent();
        }

        public WizardFormBase(DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {
            InitializeComponent();
        }

        protected WizardPageChain PageChain
        {
            get { return pageChain; }
        }

        public DrawAreaControl GetDrawAreaControl()
        {
            return Dac;
        }

        /// <summary>
        /// Called by each new page: it is put, hidden, into the page panel. The first page
        /// registered, or the Start page, opens the wizard.
        /// </summary>
        internal void RegisterPage(WizardPage page)
        {
            // The page stays hidden until Raise_WizardPageChangeEvent picks it, so adding pages
            // never shows more than one.
            page.Visible = false;
            pagePanel.Controls.Add(page);
            // The first page registered is kept unless a Start page comes later. With two Start
            // pages the last one wins, and a plain page added after a Start page never replaces
            // it.
            if (firstPage == null || page.WizardPageType == WizardPageType.Start)
            {
                firstPage = page;
            }
        }

        /// <summary>
        /// Grows the page panel, and the form with it, so that a page of the given size fits.
        /// </summary>
        public void DiscoverPagePanelSize(Size size)
        {
            // Only the shortfall counts: a 650x180 page in the 611x200 panel gives dx 39 and dy 0,
            // so the client grows to 650x337. A smaller page never shrinks the form.
            int dx = Math.Max(0, size.Width - pagePanel.Width);
            int dy = Math.Max(0, size.Height - pagePanel.Height);
            if (dx > 0 || dy > 0)
            {
                // The page panel is anchored on all four sides, so growing the client area grows
                // the panel by the same dx and dy.
                ClientSize = new Size(ClientSize.Width + dx, ClientSize.Height + dy);
            }
        }

        /// <summary>
        /// Shows the first page.
        /// </summary>
        protected void StartWizard()
        {
            if (WizardFormStartedEvent != null)
            {
                WizardFormStartedEvent(this, new WizardFormStartedArgs());
            }
            // Any history from an earlier run is dropped, so the first page becomes the only
            // entry.
            pageChain.Clear();
            if (firstPage != null)
            {
                pageChain.GoNext(firstPage);
                Raise_WizardPageChangeEvent(new WizardPageChangeArgs(firstPage, WizardStepType.None));
            }
        }

        /// <summary>
        /// Shows the page of the arguments in the page panel, hides the others and tells the
        /// page it is active.
        /// </summary>
        protected void Raise_WizardPageChangeEvent(WizardPageChangeArgs e)
        {
            WizardPage page = e.ActivatedPage;
            // A null page leaves the current page on show and raises nothing.
            if (page == null)
            {
                return;
            }
            foreach (Control c in pagePanel.Controls)
            {
                if (c != page)
                {
                    c.Visible = false;
                }
            }
            // Docked to fill, the page follows the panel whenever the form is resized.
            page.Dock = DockStyle.Fill;
            page.Visible = true;
            page.BringToFront();

            // Listeners run once the page is already on show, and the page's own activation comes
            // last.
            if (WizardPageChangeEvent != null)
            {
                WizardPageChangeEvent(this, e);
            }
            page.RaiseActivated(new WizardPageActivateArgs(page, e.StepType));
        }

        /// <summary>
        /// The form's texts are set from the string table on load; the title of the page shown is
        /// put back after them.
        /// </summary>
        public override void MCModalForm_Load(object sender, EventArgs e)
        {
            base.MCModalForm_Load(sender, e);
            PaintTitle();
        }

        /// <summary>
        /// Puts the current page's title and subtitle on the top panel.
        /// </summary>
        protected void PaintTitle()
        {
            WizardPage page = pageChain.GetCurrentPage();
            // A font is replaced only when it has been set; otherwise the label keeps the font it
            // already has.
            if (GraphicPanelTitleFont != null)
            {
                labelTitle.Font = GraphicPanelTitleFont;
            }
            if (GraphicPanelSubtitleFont != null)
            {
                labelSubtitle.Font = GraphicPanelSubtitleFont;
            }
            // With no current page, as before StartWizard, both labels are cleared.
            labelTitle.Text = (page != null) ? page.Title : "";
            labelSubtitle.Text = (page != null) ? page.Subtitle : "";
            graphicPanelTop.Invalidate();
        }

        private void graphicPanelTop_Paint(object sender, PaintEventArgs e)
        {
            Rectangle r = graphicPanelTop.ClientRectangle;
            // LinearGradientBrush cannot be built over an empty rectangle, so a header of zero
            // width or height is left unpainted.
            if (r.Width > 0 && r.Height > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.White, GraphicPanelGradientColor, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(brush, r);
                }
            }
        }

        /// <summary>
        /// Lays out a 611x337 client: the header from 0 to 87, a separator, the page panel from 89
        /// to 289, a second separator at 296 and the buttons at 309. The anchors stretch the header
        /// in width, the page panel both ways, and keep the buttons at the bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            this.pagePanel = new Panel();
            this.labelTopSeparatorLine = new Label();
            this.graphicPanelTop = new Panel();
            this.labelSubtitle = new Label();
            this.labelTitle = new Label();
            this.labelBottomSeparatorLine = new Label();
            this.buttonHelp = new Button();
            this.buttonCancel = new Button();
            this.buttonNext = new Button();
            this.buttonBack = new Button();
            this.buttonStart = new Button();
            this.graphicPanelTop.SuspendLayout();
            this.SuspendLayout();
            this.graphicPanelTop.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.graphicPanelTop.Controls.Add(this.labelSubtitle);
            this.graphicPanelTop.Controls.Add(this.labelTitle);
            this.graphicPanelTop.Location = new Point(0, 0);
            this.graphicPanelTop.Name = "graphicPanelTop";
            this.graphicPanelTop.Size = new Size(611, 87);
            this.graphicPanelTop.TabIndex = 0;
            this.graphicPanelTop.Paint += new PaintEventHandler(this.graphicPanelTop_Paint);
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = Color.Transparent;
            this.labelTitle.Location = new Point(3, 16);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.TabIndex = 0;
            this.labelSubtitle.AutoSize = true;
            this.labelSubtitle.BackColor = Color.Transparent;
            this.labelSubtitle.Location = new Point(3, 47);
            this.labelSubtitle.Name = "labelSubtitle";
            this.labelSubtitle.TabIndex = 1;
            this.labelTopSeparatorLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelTopSeparatorLine.BorderStyle = BorderStyle.Fixed3D;
            this.labelTopSeparatorLine.Location = new Point(0, 87);
            this.labelTopSeparatorLine.Name = "labelTopSeparatorLine";
            this.labelTopSeparatorLine.Size = new Size(611, 2);
            this.labelTopSeparatorLine.TabIndex = 1;
            this.pagePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pagePanel.Location = new Point(0, 89);
            this.pagePanel.Name = "pagePanel";
            this.pagePanel.Size = new Size(611, 200);
            this.pagePanel.TabIndex = 2;
            this.labelBottomSeparatorLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelBottomSeparatorLine.BorderStyle = BorderStyle.Fixed3D;
            this.labelBottomSeparatorLine.Location = new Point(0, 296);
            this.labelBottomSeparatorLine.Name = "labelBottomSeparatorLine";
            this.labelBottomSeparatorLine.Size = new Size(611, 2);
            this.labelBottomSeparatorLine.TabIndex = 3;
            this.buttonStart.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonStart.Location = new Point(207, 309);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new Size(75, 23);
            this.buttonStart.TabIndex = 4;
            this.buttonStart.Text = "<< Start";
            this.buttonBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonBack.Location = new Point(296, 309);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new Size(75, 23);
            this.buttonBack.TabIndex = 5;
            this.buttonBack.Text = "< Back";
            this.buttonNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonNext.Location = new Point(367, 309);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(75, 23);
            this.buttonNext.TabIndex = 6;
            this.buttonNext.Text = "Next >";
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(464, 309);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonHelp.Location = new Point(535, 309);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new Size(70, 23);
            this.buttonHelp.TabIndex = 8;
            this.buttonHelp.Text = "Help";
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(611, 337);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.labelBottomSeparatorLine);
            this.Controls.Add(this.pagePanel);
            this.Controls.Add(this.labelTopSeparatorLine);
            this.Controls.Add(this.graphicPanelTop);
            this.Name = "WizardFormBase";
            this.graphicPanelTop.ResumeLayout(false);
            this.graphicPanelTop.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
