/*
 * A grid with four buttons that forwards button presses through ButtonClick and cell edits through
 * GridTouched, leaving all grid content to the host via DataGrid. A hidden DelayTextBox, handed
 * out by GetCurrentControl(1), is altered by SetDirty.
 */
using System;
using System.Windows.Forms;

namespace ControlLib {
    public partial class UCDXFColour : UserControl
    {
        MCUserControl UC;      // For all reusable stuff
        DelayTextBox UCDXFColour_dirtyText;

        public UCDXFColour()
        {
            InitializeComponent();
            UC = new MCUserControl(this);               //Setup comms with parent form
            UCDXFColour_dirtyText = new DelayTextBox(); 
            UCDXFColour_dirtyText.Visible = false;      
            UCDXFColour_dirtyText.Name    = "UCDXFColour_dirtyText";    
        }
        public event EventHandler ButtonClick;

        public event EventHandler GridTouched;

        public DataGridView DataGrid { get { return dataGridView1;} }

        public virtual Control GetCurrentControl(int ix)
        {
            Control result = null;
            switch (ix)
            {
                case 1:  result = UCDXFColour_dirtyText; break;
            }
            return result;
        }

        /// <summary>
        /// Each call adds one space, so the hidden text differs after every call.
        /// </summary>
        public void SetDirty(bool data) { UCDXFColour_dirtyText.Text = UCDXFColour_dirtyText.Text + " "; }

        private void UCDXFColour_Button_Click(object sender, EventArgs e)
        {
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }

        /// <summary>
        /// The sender passed on is the grid, and e still carries the cell's row and column indexes.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (GridTouched != null) GridTouched(sender, e); 
        }
    }
}
