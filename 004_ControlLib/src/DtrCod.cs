/*
 * A reusable panel with a grid, a list box, a caption label and six buttons, whose clicks all
 * leave through one ButtonClick event. The host fills the grid and list through the getters, and
 * SetDirty changes a hidden DelayTextBox that GetCurrentControl(1) hands out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    public partial class DtrCod : UserControl
    {
        MCUserControl UC;      // For all reusable stuff
        DelayTextBox DtrCod_dirtyText;
       
        public DtrCod()
        {
            InitializeComponent();
            UC = new MCUserControl(this);               //Setup comms with parent form
            DtrCod_dirtyText = new DelayTextBox();
            DtrCod_dirtyText.Visible = false;
            DtrCod_dirtyText.Name    = "DtrCod_dirtyText"; 
        }
        public event EventHandler ButtonClick;

        /// <summary>
        /// Index 1 gives the hidden text box; any other index gives null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control result = null;
            switch (ix)
            {
                case 1:  result = DtrCod_dirtyText; break;
            }
            return result;
        }

        public DataGridView GetDataGrid { get { return dataGridView1; } } 
        public ListBox      GetListBox  { get { return DtrCod_listBoxA10; } } 

        public void SetLabelGroup(string text) { DtrCod_labelGroup.Text = text; }
        public void SetLabelGroupColour(Color data) { DtrCod_labelGroup.ForeColor = data; }

        /// <summary>
        /// Appends one space on every call, so the hidden text changes each time, "" then " " then
        /// "  ".
        /// </summary>
        public void SetDirty(bool data) { DtrCod_dirtyText.Text = DtrCod_dirtyText.Text + " "; }

        private void DtrCod_Button_Click(object sender, EventArgs e)
        {
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }

        /// <summary>
        /// Reports a double-click as a press of the first button, so a handler checking sender
        /// treats both the same.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (ButtonClick != null)
                ButtonClick(DtrCod_buttonB10, new EventArgs()); 
        }
    }
}
