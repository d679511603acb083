/*
 * Gives a host form two events in place of direct access to the designer-built grid and four
 * buttons. Each button click goes out through ButtonClick with the clicked button as sender. Each
 * grid cell value change goes out through GridTouched. SetDirty appends a space to a hidden text
 * box, returned by GetCurrentControl(1), so its text changes on every call.
 */
using System;
using System.Windows.Forms;

namespace ControlLib
    {
    public partial class UCDXFLayer : UserControl
        {
        private MCUserControl UC;
        private DelayTextBox UCDXFLayer_dirtyText;

        public event EventHandler ButtonClick;
        /// <summary>
        /// Passes on the grid's DataGridViewCellEventArgs as e, so a subscriber can cast it to read
        /// the changed row and column.
        /// </summary>
        public event EventHandler GridTouched;


        public DataGridView DataGrid
            {
            get { return this.dataGridView1; }
            }

        public UCDXFLayer()
            {
            InitializeComponent();
            UC = new MCUserControl(this);

            UCDXFLayer_dirtyText = new DelayTextBox();
            UCDXFLayer_dirtyText.Visible = false;
            UCDXFLayer_dirtyText.Name = "UCDXFLayer_dirtyText";
            }

        public virtual Control GetCurrentControl (int ix)
            {
            Control currentControl = null;
            switch (ix)
                {
                case 1:
                    currentControl = this.UCDXFLayer_dirtyText;
                    break;
                }
            return currentControl;
            }

        /// <summary>
        /// The flag has no effect; true and false both grow the text by one space.
        /// </summary>
        public void SetDirty (bool data)
            {
            UCDXFLayer_dirtyText.Text += " ";
            }


        private void UCDXFLayer_Button_Click(object sender, EventArgs e)
            {
            if (ButtonClick != null)
                ButtonClick (sender, e);
            }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
            {
            if (GridTouched != null)
                GridTouched (sender, e);
            }
        }
    }
