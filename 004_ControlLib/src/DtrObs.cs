using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Data recorder Observation page: horizontal angle, vertical angle or horizontal distance,
    /// slope or vertical distance, target height and code, with the instrument buttons.
    /// </summary>
    public partial class DtrObs : UserControl
    {
        private MCUserControl UC;

        public event EventHandler ButtonClick;

        public DtrObs()
        {
            InitializeComponent();
            UC = new MCUserControl(this);

            // Set after InitializeComponent so it replaces the designer colour.
            scrollingText1.ForeColor = Color.Navy;
        }

        /// <summary>
        /// 1 to 4 give the text boxes A10 to A40, 5 the code combo, any other value null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control ctrl = null;

            switch (ix)
            {
                case 1:
                    ctrl = DtrObs_textBoxA10;
                    break;
                case 2:
                    ctrl = DtrObs_textBoxA20;
                    break;
                case 3:
                    ctrl = DtrObs_textBoxA30;
                    break;
                case 4:
                    ctrl = DtrObs_textBoxA40;
                    break;
                case 5:
                    ctrl = DtrObs_comboBoxA50;
                    break;
            }

            return ctrl;
        }

        public ComboBox GetCodeCombo()
        {
            return DtrObs_comboBoxA50;
        }

        public void SetScrollText(string data)
        {
            // hide the scrolltext if there is no text
            if (!String.IsNullOrEmpty(data))
            {
                scrollingText1.Visible = true;
                scrollingText1.ScrollText = data;
            }
            else
            {
                scrollingText1.Visible = false;
            }
        }

        /// <summary>
        /// Labels of the first three fields: angle, angle or distance, distance.
        /// </summary>
        public void SetHDVD(string[] labels)
        {
            DtrObs_labelA10.Text = labels[0];
            DtrObs_labelA20.Text = labels[1];
            DtrObs_labelA30.Text = labels[2];
        }

        public void SetCancelButton(string data)
        {
            // Captures the observe button's current text as the save text, so call this while it
            // still shows its normal caption.
            UC.SaveButtonText = DtrObs_buttonObserve.Text;
            UC.CancelButtonText = data;
        }

        /// <summary>
        /// Only the observe button can act as cancel, and only while it shows the cancel text.
        /// </summary>
        public bool IsCancelButton(string data)
        {
            return data == DtrObs_buttonObserve.Name &&
                DtrObs_buttonObserve.Text == UC.CancelButtonText;
        }

        /// <summary>
        /// While changes are not allowed the observe button stays enabled with the cancel text, so
        /// the running observation can be stopped. Without a device only Store, for values typed
        /// in, is left.
        /// </summary>
        public void AllowFunctionsOrChanges(bool enable, bool nodevice)
        {
            if (nodevice)
            {
                DtrObs_buttonObserve.Enabled = false;
                DtrObs_buttonNewBearing.Enabled = false;
                DtrObs_buttonNewDistance.Enabled = false;
            }
            else
            {
                DtrObs_buttonObserve.Enabled = true;
                if (enable)
                {
                    if (!String.IsNullOrEmpty(UC.SaveButtonText))
                        DtrObs_buttonObserve.Text = UC.SaveButtonText;
                }
                else
                {
                    if (!String.IsNullOrEmpty(UC.CancelButtonText))
                        DtrObs_buttonObserve.Text = UC.CancelButtonText;
                }
                DtrObs_buttonNewBearing.Enabled = enable;
                DtrObs_buttonNewDistance.Enabled = enable;
            }
            DtrObs_buttonStore.Enabled = enable;
        }

        public void AllowAllFunctions(bool enable, bool nodevice)
        {
            DtrObs_buttonObserve.Enabled = enable && !nodevice;
            DtrObs_buttonNewBearing.Enabled = enable && !nodevice;
            DtrObs_buttonNewDistance.Enabled = enable && !nodevice;
            DtrObs_buttonStore.Enabled = enable;
        }

        public void SetStationName(string set, string station)
        {
            DtrObs_groupBoxA10.Text = station;
        }

        /// <summary>
        /// All four buttons share this handler; the host tells them apart by the sender.
        /// </summary>
        private void DtrObs_Button_Click(object sender, EventArgs e)
        {
            // notify parent
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }
    }
}
