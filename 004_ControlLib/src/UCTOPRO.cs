/*
 * Funnels a grid and seven buttons into one ButtonClick event. A button click passes the clicked
 * button as sender. A double-click on cell content passes buttonB20, so subscribers treat it as a
 * press of that button. SetDirty appends a space to a hidden text box, returned by
 * GetCurrentControl(1), so its text changes on every call.
 */
using System;
using System.Windows.Forms;

namespace ControlLib
    {
    public partial class UCTOPRO : UserControl
        {
        private MCUserControl UC;
        private DelayTextBox UCTOPRO_dirtyText;

        public event EventHandler ButtonClick;


        public DataGridView DataGrid
            {
            get { return this.dataGridView1; }
            }

        public UCTOPRO()
            {
            InitializeComponent();
            UC = new MCUserControl(this);

            UCTOPRO_dirtyText = new DelayTextBox();
            UCTOPRO_dirtyText.Visible = false;
            UCTOPRO_dirtyText.Name = "UCTOPRO_dirtyText";
            }

        public virtual Control GetCurrentControl (int ix)
            {
            Control currentControl = null;
            switch (ix)
                {
                case 1:
                    currentControl = this.UCTOPRO_dirtyText;
                    break;
                }
            return currentControl;
            }

        public void SetDirty (bool data)
            {
            UCTOPRO_dirtyText.Text += " ";
            }

        private void UCTOPRO_Button_Click(object sender, EventArgs e)
            {
            if (ButtonClick != null)
                ButtonClick (sender, e);
            }

        /// <summary>
        /// Subscribers get fresh empty EventArgs, not the cell arguments, so the double-clicked row
        /// and column are not passed on.
        /// </summary>
        private void dataGridView1_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
            {
            if (ButtonClick != null)
                ButtonClick (UCTOPRO_buttonB20, new EventArgs ());
            }
        }
    }
