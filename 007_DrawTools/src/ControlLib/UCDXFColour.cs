using System;
using System.Windows.Forms;
using FileHelpers;
using ResourcesDGS;

namespace ControlLib
{
    /// <summary>
    /// This control contains multiple parts provided that they can be defined as a combined
    /// area with GroupBox (ChannelA) and control classes.
    /// </summary>
    public partial class UCDXFColour : UserControl
    {                                  //--------Part of  A: local variables
		private MCUserControl UC;							// specialized parameter handling

		public event EventHandler ButtonClick;
        public event EventHandler GridTouched;

		private DelayTextBox UCDXFColour_dirtyText;

        //===================================private variables

		//                                FrameWork, etc.
		//================================
		public UCDXFColour()									// the C# constructor
		{
			InitializeComponent();
            UC=new MCUserControl(this);
			UCDXFColour_dirtyText             = new DelayTextBox();
			// Hidden; it only carries the dirty state for GetCurrentControl(1).
			UCDXFColour_dirtyText.Visible     = false;
			UCDXFColour_dirtyText.Name        = "UCDXFColour_dirtyText";
		}

        //=====================
        public System.Windows.Forms.DataGridView	DataGrid
        {get {return dataGridView1;}}

//-------------------------CONTEXT for data grids etc
         //=====================
         // HOOK for library to get control
         public virtual Control   GetCurrentControl(int ix)
	     {Control cx=null;
			switch (ix)
			{
				// Only index 1 is mapped; any other index returns null.
				case 1:	cx = UCDXFColour_dirtyText;	break;  // Required
            }
		    return cx;
	     }
         //=====================
		/// <summary>
		///  Set the dirty flag if we have made changes
		/// </summary>
		/// <remarks>
		/// </remarks>
		public void SetDirty(bool data)
		{
			// Appending a space always changes Text, so repeated calls each register as a change.
			// The text grows by one space per call.
			UCDXFColour_dirtyText.Text = UCDXFColour_dirtyText.Text+" ";						// this is a hack to force a state change
		}
                                    //-------------------------Part of  A10: functions ChannelA
        //--------------------------
        // A10 button click
        private void UCDXFColour_Button_Click(object sender, System.EventArgs e) 
        {
            // The four buttons share this handler and are told apart by sender. With no subscriber
            // a click is ignored.
            if (this.ButtonClick != null)
            {                                   //------------------ if we are here we have passed the constructor
                this.ButtonClick(sender, e);
            }
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (this.GridTouched != null)
            {                                   //------------------ if we are here we have passed the constructor
                // Sender is the grid, not this control. CellValueChanged also fires when code sets
                // a cell's Value, not only on user edits.
                this.GridTouched(sender, e);
            }
        }
	}
}
