/*
 * A Windows Forms control that draws one line of text and moves it sideways on a timer. The
 * constructor starts a timer, and each Tick moves the shared position field by TextScrollDistance.
 * It wraps or reverses the text at the edges and then invalidates. OnPaint draws the text at that
 * x position, at a height chosen by VerticleTextPosition, and can add a border. The mouse enter
 * and leave overrides set a flag that Tick reads to pause. The movingLeft field comes from
 * ScrollDirection, flips only while bouncing, and sets the sign of every step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Marquee label: ScrollText moves across the control by TextScrollDistance pixels every
    /// TextScrollSpeed milliseconds, in the ScrollDirection given.
    /// </summary>
    public class ScrollingText : Control
    {
        #region Fields

        /// <summary>
        /// Owned by the control and disposed in Dispose; its Interval is the only store behind
        /// TextScrollSpeed.
        /// </summary>
        private readonly Timer scrollTimer = new Timer();
        private string scrollText = "Text";
        private ScrollDirection scrollDirection = ScrollDirection.RightToLeft;
        private VerticleTextPosition verticleTextPosition = VerticleTextPosition.Center;
        private int textScrollDistance = 2;
        private bool showBorder = true;
        private Color borderColor = Color.Black;
        private bool stopScrollOnMouseOver;
        private Brush foregroundBrush;
        private bool mouseOver;
        /// <summary>
        /// X coordinate, in client pixels, of the text's left edge; it goes negative while the text
        /// slides off the left side.
        /// </summary>
        private float position;
        /// <summary>
        /// True for RightToLeft and Bouncing when ScrollDirection is set; only the bouncing branch
        /// of the tick flips it afterwards.
        /// </summary>
        private bool movingLeft = true;

        #endregion Fields

        #region Constructors

        public ScrollingText()
        {
            // All drawing happens in OnPaint into a back buffer, so per-tick redraws don't
            // flicker. ResizeRedraw repaints on resize because the vertical offset depends on
            // Height.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            // Matches the DefaultValue of TextScrollSpeed.
            scrollTimer.Interval = 25;
            scrollTimer.Tick += new EventHandler(ScrollTimer_Tick);
            // Runs from construction on; ticks do nothing while the control is hidden.
            scrollTimer.Start();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The text that scrolls; a new text starts again from the entry side.
        /// </summary>
        public string ScrollText
        {
            get { return scrollText; }
            set
            {
                scrollText = value ?? "";
                // Leftward text restarts just beyond the right edge (x = Width, e.g. 200).
                // Rightward text restarts at x = 0, already visible at the left.
                position = movingLeft ? Width : 0;
                Invalidate();
            }
        }

        public ScrollDirection ScrollDirection
        {
            get { return scrollDirection; }
            set
            {
                scrollDirection = value;
                // RightToLeft and Bouncing both give movingLeft = true; position is not reset, so
                // the text carries on from where it is.
                movingLeft = value != ScrollDirection.LeftToRight;
            }
        }

        public VerticleTextPosition VerticleTextPosition
        {
            get { return verticleTextPosition; }
            set { verticleTextPosition = value; Invalidate(); }
        }

        /// <summary>
        /// Milliseconds between two steps.
        /// </summary>
        [DefaultValue(25)]
        public int TextScrollSpeed
        {
            get { return scrollTimer.Interval; }
            // Clamped to 1 because the WinForms Timer rejects an Interval below 1 with an
            // exception.
            set { scrollTimer.Interval = Math.Max(1, value); }
        }

        /// <summary>
        /// Pixels moved in one step.
        /// </summary>
        [DefaultValue(2)]
        public int TextScrollDistance
        {
            get { return textScrollDistance; }
            // Read on the next tick, so no repaint is needed here.
            set { textScrollDistance = value; }
        }

        [DefaultValue(true)]
        public bool ShowBorder
        {
            get { return showBorder; }
            set { showBorder = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        /// <summary>
        /// The text stands still while the mouse is over the control.
        /// </summary>
        [DefaultValue(false)]
        public bool StopScrollOnMouseOver
        {
            get { return stopScrollOnMouseOver; }
            set { stopScrollOnMouseOver = value; }
        }

        /// <summary>
        /// Brush for the text; null paints it in ForeColor.
        /// </summary>
        [Browsable(false)]
        public Brush ForegroundBrush
        {
            get { return foregroundBrush; }
            set { foregroundBrush = value; Invalidate(); }
        }

        #endregion Properties

        #region Methods

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Measured with the current Font on every paint; only the height is used, for vertical
            // placement.
            SizeF textSize = e.Graphics.MeasureString(scrollText, Font);
            float y;
            switch (verticleTextPosition)
            {
                case VerticleTextPosition.Top:
                    y = 0;
                    break;
                case VerticleTextPosition.Botom:
                    // Puts the bottom of the text box on the bottom edge; text taller than the
                    // control gives a negative y and is clipped at the top.
                    y = Height - textSize.Height;
                    break;
                default:
                    // Centres the text; e.g. Height 30 and text height 14 give y = 8.
                    y = (Height - textSize.Height) / 2;
                    break;
            }
            if (foregroundBrush != null)
            {
                e.Graphics.DrawString(scrollText, Font, foregroundBrush, position, y);
            }
            else
            {
                // A brush made from ForeColor is created and disposed on each paint. A supplied
                // ForegroundBrush is never disposed here.
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.DrawString(scrollText, Font, brush, position, y);
                }
            }
            if (showBorder)
            {
                using (Pen pen = new Pen(borderColor))
                {
                    // A one-pixel pen spans width + 1 pixels, so the rectangle is shrunk by 1 to
                    // stay inside the client area.
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Only the tick reads this flag; the timer keeps running while the text is paused.
            mouseOver = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            mouseOver = false;
            base.OnMouseLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released only on explicit disposal, not from a finalizer.
            if (disposing)
                scrollTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Moves the text one step. Text that has left one side comes in again from the other;
        /// bouncing text turns round at either edge.
        /// </summary>
        private void ScrollTimer_Tick(object sender, EventArgs e)
        {
            // While hidden or paused, position is left as it is and no repaint is requested.
            if (!Visible || (stopScrollOnMouseOver && mouseOver))
                return;

            float textWidth;
            // The text width is measured on every tick with a short-lived Graphics, because the
            // edge checks need the full width of the current text and font.
            using (Graphics g = CreateGraphics())
            {
                textWidth = g.MeasureString(scrollText, Font).Width;
            }

            // Each step moves the text by the distance, toward the left while movingLeft is true.
            position += movingLeft ? -textScrollDistance : textScrollDistance;
            if (scrollDirection == ScrollDirection.Bouncing)
            {
                if (movingLeft && position <= 0)
                {
                    // Bouncing off the left edge: the text is clamped to 0 and turns right.
                    position = 0;
                    movingLeft = false;
                }
                else if (!movingLeft && position + textWidth >= Width)
                {
                    // Turning at the right edge, the right end is set on the border; e.g. Width
                    // 200 and text 80 give 120. Text wider than the control is held at 0, so it
                    // jitters between the edges.
                    position = Math.Max(0, Width - textWidth);
                    movingLeft = true;
                }
            }
            else if (movingLeft && position < -textWidth)
            {
                // Once fully off the left side (e.g. text width 80, position -82), the text
                // reappears at the right edge.
                position = Width;
            }
            else if (!movingLeft && position > Width)
            {
                // Once past the right edge, the text re-enters with its right end at x = 0.
                position = -textWidth;
            }
            // Requests a repaint; OnPaint draws at the new position.
            Invalidate();
        }

        #endregion Methods
    }
}
