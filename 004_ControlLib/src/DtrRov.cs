/*
 * Lays out grouped check boxes, delay text boxes and a combo box, exposes them by index, and
 * switches the Start button between a save caption and a cancel caption, enabling the second
 * button only in the cancel state. Both buttons share one click handler that re-raises
 * ButtonClick. SetCancelButton should run before AllowFunctionsOrChanges, because caption swaps
 * are skipped while the stored texts are empty.
 */
using System;
using System.Windows.Forms;

namespace ControlLib
{
    public partial class DtrRov : UserControl
    {
        private MCUserControl UC;

        public event EventHandler ButtonClick;

        public DtrRov()
        {
            InitializeComponent();

            UC = new MCUserControl(this);

            DtrRov_buttonStorePoint.Enabled = false;
        }

        /// <summary>
        /// Indices 1 to 12 follow the A then B order; any other index, including 0, returns null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control ctl = null;

            switch (ix)
            {
                case 1: ctl = DtrRov_checkBoxA10; break;
                case 2: ctl = DtrRov_textBoxA20; break;
                case 3: ctl = DtrRov_checkBoxA30; break;
                case 4: ctl = DtrRov_textBoxA40; break;
                case 5: ctl = DtrRov_checkBoxA50; break;
                case 6: ctl = DtrRov_textBoxA60; break;
                case 7: ctl = DtrRov_checkBoxA70; break;
                case 8: ctl = DtrRov_textBoxA80; break;
                case 9: ctl = DtrRov_comboBoxA90; break;
                case 10: ctl = DtrRov_checkBoxB10; break;
                case 11: ctl = DtrRov_checkBoxB20; break;
                case 12: ctl = DtrRov_checkBoxB30; break;
            }
            return ctl;
        }

        public ComboBox GetCodeCombo()
        {
            return DtrRov_comboBoxA90;
        }

        /// <summary>
        /// Captures the current Start caption as the save text, so call it while the button still
        /// shows that caption.
        /// </summary>
        public void SetCancelButton(string data)
        {
            UC.SaveButtonText = DtrRov_buttonStart.Text;
            UC.CancelButtonText = data;
        }

        /// <summary>
        /// True only when data is the Start button's Name and its caption currently equals the
        /// cancel text.
        /// </summary>
        public bool IsCancelButton(string data)
        {
            return data == DtrRov_buttonStart.Name && DtrRov_buttonStart.Text == UC.CancelButtonText;
        }

        /// <summary>
        /// With enable false, Start shows the cancel caption (if set) and the store-point button is
        /// enabled; enable true restores the save caption and disables it.
        /// </summary>
        public void AllowFunctionsOrChanges(bool enable, bool nodevice)
        {
            if (nodevice)
            {
                DtrRov_buttonStart.Enabled = false;
                DtrRov_buttonStorePoint.Enabled = false;
            }
            else
            {
                DtrRov_buttonStart.Enabled = true;
                if (enable)
                {
                    if (!String.IsNullOrEmpty(UC.SaveButtonText)) DtrRov_buttonStart.Text = UC.SaveButtonText;
                }
                else
                {
                    if (!String.IsNullOrEmpty(UC.CancelButtonText)) DtrRov_buttonStart.Text = UC.CancelButtonText;
                }
                DtrRov_buttonStorePoint.Enabled = !enable;
            }
        }

        public void AllowAllFunctions(bool enable)
        {
            DtrRov_buttonStart.Enabled = enable;
            DtrRov_buttonStorePoint.Enabled = enable;
        }

        /// <summary>
        /// The clicking button is passed on as sender, which is how subscribers tell the two
        /// buttons apart.
        /// </summary>
        private void DtrRov_Button_Click(object sender, EventArgs e)
        {
            if (ButtonClick != null)
            {
                ButtonClick(sender, e);
            }
        }
    }
}
