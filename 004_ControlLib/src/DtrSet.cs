using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Data recorder Setout page: the observation fields, the point to set out, and the table of
    /// setout points with its load, previous and next buttons.
    /// </summary>
    public partial class DtrSet : UserControl
    {
        private MCUserControl UC;

        /// <summary>
        /// Raised by the buttons and by a new selection in the setout table (sender is then the
        /// grid).
        /// </summary>
        public event EventHandler ButtonClick;

        public DtrSet()
        {
            InitializeComponent();
            UC = new MCUserControl(this);

            // Set after InitializeComponent so it replaces the designer colour.
            scrollingText1.ForeColor = Color.Navy;
        }

        public DataGridView GetDataGrid
        {
            get { return dataGridView1; }
        }

        /// <summary>
        /// 1 to 4 give the text boxes A10 to A40, 5 the code combo, 6 the point to set out, any
        /// other value null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control ctrl = null;

            switch (ix)
            {
                case 1:
                    ctrl = DtrSet_textBoxA10;
                    break;
                case 2:
                    ctrl = DtrSet_textBoxA20;
                    break;
                case 3:
                    ctrl = DtrSet_textBoxA30;
                    break;
                case 4:
                    ctrl = DtrSet_textBoxA40;
                    break;
                case 5:
                    ctrl = DtrSet_comboBoxA50;
                    break;
                case 6:
                    ctrl = DtrSet_textBoxA60;
                    break;
            }

            return ctrl;
        }

        public ComboBox GetCodeCombo()
        {
            return DtrSet_comboBoxA50;
        }

        /// <summary>
        /// Puts the point picked in the setout table into the point field.
        /// </summary>
        public void SetPoint(string point)
        {
            DtrSet_textBoxA60.Text = point;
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
            DtrSet_labelA10.Text = labels[0];
            DtrSet_labelA20.Text = labels[1];
            DtrSet_labelA30.Text = labels[2];
        }

        public void SetCancelButton(string data)
        {
            // Captures the observe button's current text as the save text, so call this while it
            // still shows its normal caption.
            UC.SaveButtonText = DtrSet_buttonObserve.Text;
            UC.CancelButtonText = data;
        }

        /// <summary>
        /// Only the observe button can act as cancel, and only while it shows the cancel text.
        /// </summary>
        public bool IsCancelButton(string data)
        {
            return data == DtrSet_buttonObserve.Name &&
                DtrSet_buttonObserve.Text == UC.CancelButtonText;
        }

        /// <summary>
        /// While changes are not allowed the observe button stays enabled with the cancel text, so
        /// the running observation can be stopped. The setout table stays usable throughout.
        /// </summary>
        public void AllowFunctionsOrChanges(bool enable, bool nodevice)
        {
            if (nodevice)
            {
                DtrSet_buttonObserve.Enabled = false;
            }
            else
            {
                DtrSet_buttonObserve.Enabled = true;
                if (enable)
                {
                    if (!String.IsNullOrEmpty(UC.SaveButtonText))
                        DtrSet_buttonObserve.Text = UC.SaveButtonText;
                }
                else
                {
                    if (!String.IsNullOrEmpty(UC.CancelButtonText))
                        DtrSet_buttonObserve.Text = UC.CancelButtonText;
                }
            }
            DtrSet_buttonStore.Enabled = enable;
        }

        public void AllowAllFunctions(bool enable, bool nodevice)
        {
            DtrSet_buttonObserve.Enabled = enable && !nodevice;
            DtrSet_buttonStore.Enabled = enable;
        }

        public void SetStationName(string set, string station)
        {
            DtrSet_groupBoxA10.Text = station;
        }

        /// <summary>
        /// The buttons and the table selection share this handler; the host tells them apart by
        /// the sender.
        /// </summary>
        private void DtrSet_Button_Click(object sender, EventArgs e)
        {
            // notify parent
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }
    }
}
