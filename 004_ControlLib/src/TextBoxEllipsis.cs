/*
 * Extends a TextBox to keep both the full text and a shortened copy made by Ellipsis.Compact from
 * the width, AutoEllipsis format and LinesDisplayed. While focused it shows the full text;
 * otherwise it shows the short copy, with the full text as tooltip. Resize, focus loss and changes
 * to either property feed FullText back through the Text setter to recompute both.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace ControlLib {
    /// <summary> 
    /// Extend Textbox and display ellipsis if there is no space to display text
    /// </summary>

    public class TextBoxEllipsis : TextBox {
        private string longText, shortText;
        private EllipsisFormat ellipsis;
        private int linesDisplayed = 1;
        private ToolTip tooltip = new ToolTip();

        /// <summary>
        /// Only the setter is overridden, so reading Text returns what is displayed, which may be
        /// the short copy; use FullText for the original.
        /// </summary>
        public override string Text {
            set {
                longText = value;
                shortText = Ellipsis.Compact(longText, this, AutoEllipsis, linesDisplayed);
                tooltip.SetToolTip(this, longText);
                base.Text = Focused ? longText : shortText;	// display full text during edit
            }
        }
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            if (!Focused) { Text = FullText; }	// compute display with ellipsis
        }
        protected override void OnGotFocus(EventArgs e) {
            // Writing base.Text shows the full text without recomputing the short copy.
            base.Text = FullText;	// display full text
            base.OnGotFocus(e);
        }
        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);
            // base.OnLostFocus runs first, so the text edited while focused becomes the new full
            // text and is shortened.
            Text = base.Text;	// compute display with ellipsis
        }
        [Browsable(false)]
        public virtual string FullText {
            get { return longText; }
        }
        [Browsable(false)]
        public virtual string EllipsisText {
            get { return shortText; }
        }
        [Browsable(false)]
        public virtual bool IsEllipsis {
            // True when shortening changed the text.
            get { return longText != shortText; }
        }
        [Category("Behavior"), Description("Define ellipsis format and alignment when text exceeds the width of the control")]
        public virtual EllipsisFormat AutoEllipsis {
            set {
                if (ellipsis != value) {
                    ellipsis = value;
                    Text = FullText;
                    OnAutoEllipsisChanged(EventArgs.Empty);
                }
            }
            get { return ellipsis; }
        }

        [Category("Behavior"), Description("Number of lines displayed in multiline control")]
        public virtual int LinesDisplayed {
            set {
                if (linesDisplayed != value) {
                    linesDisplayed = value;
                    Text = FullText;
                    // Changing LinesDisplayed raises AutoEllipsisChanged too.
                    OnAutoEllipsisChanged(EventArgs.Empty);
                }
            }
            get { return linesDisplayed; }
        }

        [Category("Property Changed"), Description("Event raised when the value of AutoEllipsis property is changed on Control")]
        public event EventHandler AutoEllipsisChanged;
        protected void OnAutoEllipsisChanged(EventArgs e) {
            if (AutoEllipsisChanged != null) { AutoEllipsisChanged(this, e); }
        }
    } // class
} // namespace
