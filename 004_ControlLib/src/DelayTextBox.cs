using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Text box whose TextChanged for typed input is held back until the typing has paused for
    /// Delay milliseconds, so a form reacts once per entry rather than once per key. Changes made
    /// in code, and every change while Delay is 0, are raised at once.
    /// </summary>
    public class DelayTextBox : TextBox
    {
        private readonly DelayedTextChange change;

        public DelayTextBox()
        {
            change = new DelayedTextChange(this, base.OnTextChanged);
        }

        /// <summary>
        /// Pause in milliseconds after the last key before TextChanged is raised; 0 or less raises
        /// it at once.
        /// </summary>
        [DefaultValue(0)]
        public int Delay
        {
            get { return change.Delay; }
            set { change.Delay = value; }
        }

        /// <summary>
        /// Typed letters are entered in upper case. Unlike CharacterCasing, text set in code keeps
        /// its case.
        /// </summary>
        [DefaultValue(false)]
        public bool UpperCase
        {
            get { return change.UpperCase; }
            set { change.UpperCase = value; }
        }

        /// <summary>
        /// The Enter key hides the box, as for an edit box laid over a list.
        /// </summary>
        [DefaultValue(false)]
        public bool HideOnEnter
        {
            get { return change.HideOnEnter; }
            set { change.HideOnEnter = value; }
        }

        /// <summary>
        /// When false the wheel does not scroll the box; the MouseWheel event is still raised so
        /// the form can use the wheel.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowMouseWheel
        {
            get { return change.AllowMouseWheel; }
            set { change.AllowMouseWheel = value; }
        }

        /// <summary>
        /// Drops trailing zeros after the decimal separator, with the separator itself when nothing
        /// follows it: "12.500" gives "12.5", "12.0" gives "12". Text without a separator is left as
        /// it is.
        /// </summary>
        public void RemoveZero()
        {
            string text = Text.Trim();
            int separator = text.LastIndexOfAny(new char[] { '.', ',' });
            if (separator < 0)
                return;
            for (int i = separator + 1; i < text.Length; i++)
            {
                if (!Char.IsDigit(text[i]))
                    return;
            }
            text = text.TrimEnd('0');
            if (text.Length == separator + 1)
                text = text.Substring(0, separator);
            if (text != Text)
                Text = text;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            change.KeyDown(e);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            change.KeyUp();
            base.OnKeyUp(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            change.KeyPress(e);
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            change.TextChanged(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            change.Leave();
            base.OnLeave(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (change.MouseWheel(e))
                base.OnMouseWheel(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                change.Dispose();
            base.Dispose(disposing);
        }
    }
}
