using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Combo box whose TextChanged for text typed into its edit part is held back until the
    /// typing has paused for Delay milliseconds. Picking an item, changes made in code, and every
    /// change while Delay is 0 are raised at once.
    /// </summary>
    public class DelayComboTextBox : ComboBox
    {
        private readonly DelayedTextChange change;

        public DelayComboTextBox()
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
        /// Typed letters are entered in upper case; items and text set in code keep their case.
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
        /// When false the wheel does not step through the items; the MouseWheel event is still
        /// raised so the form can use the wheel.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowMouseWheel
        {
            get { return change.AllowMouseWheel; }
            set { change.AllowMouseWheel = value; }
        }

        /// <summary>
        /// Selects the first item whose text equals data, ignoring case. Returns false, leaving the
        /// selection as it is, when no item matches.
        /// </summary>
        public virtual bool FindMatchingTextCaseInsensitive(string data)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (String.Equals(Items[i].ToString(), data, StringComparison.OrdinalIgnoreCase))
                {
                    SelectedIndex = i;
                    return true;
                }
            }
            return false;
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
