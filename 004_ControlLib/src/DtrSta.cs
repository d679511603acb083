/*
 * Drives a station panel: it hands out its entry boxes by index, shows or hides a scrolling
 * message, and switches the setup button between a saved caption and a cancel caption while
 * enabling or disabling inputs. All four buttons share one click handler that re-raises
 * ButtonClick with the original sender. A hidden DelayTextBox, created in the constructor, holds
 * "True" or "False" from AllowStationChanges.
 */
using System;
using System.Windows.Forms;

namespace ControlLib
{
    public partial class DtrSta : UserControl
    {
        /// <summary>
        /// Holds the save and cancel captions; AllowFunctionsOrChanges swaps the setup button text
        /// only after SetCancelButton has filled them, since empty captions are skipped.
        /// </summary>
        private MCUserControl UC;
        public event EventHandler ButtonClick;

        public DtrSta()
        {
            InitializeComponent();
            UC = new MCUserControl(this);
            DtrSta_stationSet = new DelayTextBox();
            DtrSta_stationSet.Visible = false;
            DtrSta_stationSet.Name = "DtrSta_stationSet";
        }
        /// <summary>
        /// Indexes 1 to 3 give the A10, A20 and A30 boxes and 4 the hidden station box; any other
        /// index returns null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control cntrl = null;

            switch (ix)
            {
                case 1: //DtrSta_textBoxA10
                    cntrl = DtrSta_textBoxA10;
                    break;
                case 2: //DtrSta_textBoxA20
                    cntrl = DtrSta_textBoxA20;
                    break;
                case 3: //DtrSta_textBoxA30
                    cntrl = DtrSta_textBoxA30;
                    break;
                case 4: //DtrSta_stationSet
                    cntrl = DtrSta_stationSet;
                    break;
            }
            return cntrl;
        }
        public void SetScrollText(string data)
        {
            // Null or empty text hides the scroller instead of scrolling nothing.
            if (!string.IsNullOrEmpty(data))
            {
                scrollingText1.Visible = true;
                scrollingText1.ScrollText = data;
            }
            else
                scrollingText1.Visible = false;
        }
        public void SetCancelButton(string data)
        {
            // Captures the button's current caption as the save text, so call this while the
            // button still shows it.
            UC.SaveButtonText = DtrSta_buttonSetUp.Text;
            UC.CancelButtonText = data;
        }
        public bool IsCancelButton(string data)
        {
            // True only for the setup button while it shows the cancel caption, e.g. after
            // AllowFunctionsOrChanges(false, false).
            return (data == DtrSta_buttonSetUp.Name && DtrSta_buttonSetUp.Text == this.UC.CancelButtonText);
        }
        public void AllowFunctionsOrChanges(bool enable, bool nodevice)
        {
            // With no device the measuring buttons stay off whatever enable says, and the caption
            // is left alone.
            if (nodevice)
            {
                DtrSta_buttonCheckDistance.Enabled = false;
                DtrSta_buttonGetHeight.Enabled = false;
                DtrSta_buttonNew.Enabled = true;
                DtrSta_textBoxA30.Enabled = true;
            }
            else
            {
                if (enable)
                {
                    if (!string.IsNullOrEmpty(UC.SaveButtonText)) DtrSta_buttonSetUp.Text = UC.SaveButtonText;
                }
                else
                {
                    if (!string.IsNullOrEmpty(UC.CancelButtonText)) DtrSta_buttonSetUp.Text = UC.CancelButtonText;
                }
                DtrSta_buttonCheckDistance.Enabled = enable;
                DtrSta_buttonGetHeight.Enabled = enable;
                DtrSta_buttonNew.Enabled = enable;
                DtrSta_textBoxA30.Enabled = enable;
            }
            AllowStationChanges(enable);
            DtrSta_textBoxA10.Enabled = enable;
            DtrSta_textBoxA20.Enabled = enable;
        }
        public void AllowStationChanges(bool enable)
        {
            // The stored text is the inverse of enable.
            if (enable)
                DtrSta_stationSet.Text = "False";
            else
                DtrSta_stationSet.Text = "True";
            DtrSta_textBoxA10.Enabled = enable;
            DtrSta_textBoxA20.Enabled = enable;
        }
        private void DtrSta_Button_Click(object sender, EventArgs e)
        {
            // Passes the original sender on so handlers can tell the buttons apart.
            if (ButtonClick != null) ButtonClick(sender, e);
        }
    }
}
