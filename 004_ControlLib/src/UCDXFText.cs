/*
 * Holds an editable grid and four buttons; button clicks go out unchanged as ButtonClick, and any
 * cell value change goes out as GridTouched. SetDirty alters a hidden DelayTextBox which
 * GetCurrentControl returns for index 1.
 */
using System;
using System.Windows.Forms;

namespace ControlLib {
    public partial class UCDXFText : UserControl
    {
        MCUserControl UC;      // For all reusable stuff
        DelayTextBox UCDXFText_dirtyText;

        public UCDXFText()
        {
            InitializeComponent();
            UC = new MCUserControl(this);               //Setup comms with parent form
            UCDXFText_dirtyText = new DelayTextBox();
            UCDXFText_dirtyText.Visible = false;
            UCDXFText_dirtyText.Name    = "UCDXFText_dirtyText"; 
        }
        public event EventHandler ButtonClick;
        public event EventHandler GridTouched;

        public DataGridView DataGrid { get { return dataGridView1; } } 

        /// <summary>
        /// Returns null for any index but 1.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control result = null;
            switch(ix)
            {
                case 1: result = UCDXFText_dirtyText; break;
            }
            return result;
        }

        public void SetDirty(bool data) { UCDXFText_dirtyText.Text = UCDXFText_dirtyText.Text + " "; }

        private void UCDXFText_Button_Click(object sender, EventArgs e)
        {
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }

        /// <summary>
        /// Forwarded only when someone subscribes; e is the grid's cell argument, so handlers can
        /// cast it to read the row and column.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (GridTouched != null) GridTouched(sender, e); 
        }
    }
}
