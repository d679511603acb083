/*
 * Forwards every click of the eight buttons through ButtonClick, with the clicked button as
 * sender. A double-click on a grid cell raises the same event with buttonB20 as sender, so
 * subscribers treat it as a press of that button. The host fills the exposed grid and list itself
 * and sets the description through SetLabelGroup. SetDirty appends a space to a hidden text box,
 * so its text changes on every call.
 */
using System;
using System.Windows.Forms;

namespace ControlLib
    {
    public partial class UCTON : UserControl
        {
        private MCUserControl UC;
        private DelayTextBox UCTON_dirtyText;

        public event EventHandler ButtonClick;


        /// <summary>
        /// Only index 1 maps to a control, the hidden text box; any other index returns null.
        /// </summary>
        public virtual Control GetCurrentControl (int ix)
            {
            Control currentControl = null;
            switch (ix)
                {
                case 1:
                    currentControl = this.UCTON_dirtyText;
                    break;
                }
            return currentControl;
            }

        public DataGridView NamesDataGrid
            {
            get { return this.dataGridView1; }
            }

        public ListBox GroupListBox
            {
            get { return this.UCTON_listBoxA10; }
            }


        public void SetLabelGroup (string text)
            {
            UCTON_labelGroup.Text = text;
            }

        public UCTON()
            {
            InitializeComponent();
            UC = new MCUserControl(this);

            UCTON_dirtyText = new DelayTextBox();
            UCTON_dirtyText.Visible = false;
            UCTON_dirtyText.Name = "UCTON_dirtyText";
            }

        public void SetDirty(bool data)
            {
            UCTON_dirtyText.Text += " ";
            }


        private void UCTON_Button_Click(object sender, EventArgs e)
            {
            if (ButtonClick != null)
                ButtonClick(sender, e);
            }

        /// <summary>
        /// Subscribers get fresh empty EventArgs, so the clicked row and column are not passed on.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
            {
            if (ButtonClick != null)
                ButtonClick(UCTON_buttonB20, new EventArgs());
            }
        }
    }
