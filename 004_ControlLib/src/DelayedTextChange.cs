using System;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// The behaviour DelayTextBox and DelayComboTextBox share: TextChanged for typed input held
    /// back until the typing has paused for Delay milliseconds, typed letters in upper case, Enter
    /// hiding the control, and the wheel kept from the control.
    /// </summary>
    internal sealed class DelayedTextChange : IDisposable
    {
        private readonly Control owner;
        private readonly Action<EventArgs> raiseTextChanged;
        private readonly Timer delayTimer = new Timer();
        private int delay;
        private bool typing;
        private bool changePending;

        /// <param name="raiseTextChanged">Raises the control's TextChanged (its base OnTextChanged).</param>
        public DelayedTextChange(Control owner, Action<EventArgs> raiseTextChanged)
        {
            this.owner = owner;
            this.raiseTextChanged = raiseTextChanged;
            delayTimer.Tick += new EventHandler(DelayTimer_Tick);
        }

        public int Delay
        {
            get { return delay; }
            set
            {
                delay = value;
                if (delay > 0)
                    delayTimer.Interval = delay;
            }
        }

        public bool UpperCase { get; set; }
        public bool HideOnEnter { get; set; }
        public bool AllowMouseWheel { get; set; } = true;

        public void KeyDown(KeyEventArgs e)
        {
            typing = true;
            if (HideOnEnter && e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                owner.Hide();
            }
        }

        public void KeyUp()
        {
            typing = false;
        }

        public void KeyPress(KeyPressEventArgs e)
        {
            if (UpperCase && Char.IsLower(e.KeyChar))
                e.KeyChar = Char.ToUpper(e.KeyChar);
        }

        /// <summary>
        /// A typed change with a delay set waits; each key restarts the wait, so it is raised once
        /// after the last key. Any other change is raised at once and replaces a waiting one.
        /// </summary>
        public void TextChanged(EventArgs e)
        {
            delayTimer.Stop();
            if (delay > 0 && typing)
            {
                changePending = true;
                delayTimer.Start();
            }
            else
            {
                changePending = false;
                raiseTextChanged(e);
            }
        }

        /// <summary>
        /// A change still waiting when the focus moves on is raised at once.
        /// </summary>
        public void Leave()
        {
            typing = false;
            RaisePendingChange();
        }

        /// <summary>
        /// With the wheel not allowed, tells the control to skip its own wheel handling. Returns
        /// whether the control's OnMouseWheel (which raises MouseWheel) is to run.
        /// </summary>
        public bool MouseWheel(MouseEventArgs e)
        {
            HandledMouseEventArgs handled = e as HandledMouseEventArgs;
            if (!AllowMouseWheel && handled != null)
                handled.Handled = true;
            return AllowMouseWheel || handled != null;
        }

        public void Dispose()
        {
            delayTimer.Dispose();
        }

        private void DelayTimer_Tick(object sender, EventArgs e)
        {
            RaisePendingChange();
        }

        private void RaisePendingChange()
        {
            delayTimer.Stop();
            if (changePending)
            {
                changePending = false;
                raiseTextChanged(EventArgs.Empty);
            }
        }
    }
}
