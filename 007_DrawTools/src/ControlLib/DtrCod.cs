using System;
using System.Drawing;
using System.Windows.Forms;
using FileHelpers;
using ResourcesDGS;

namespace ControlLib
{
    /// <summary>
    /// This control contains multiple parts provided that they can be defined as a combined
    /// area with GroupBox (ChannelA) and control classes.
    /// </summary>
    public partial class DtrCod : UserControl
    {                                  //--------Part of  A: local variables
		private MCUserControl UC;							// specialized parameter handling

		public event EventHandler ButtonClick;
		private DelayTextBox DtrCod_dirtyText;

        //===================================private variables

		//                                FrameWork, etc.
		//================================
		public DtrCod()									// the C# constructor
		{
			InitializeComponent();
            UC=new MCUserControl(this);
			DtrCod_dirtyText             = new DelayTextBox();
			// Hidden; it only carries the dirty state and is reached through GetCurrentControl(1).
			DtrCod_dirtyText.Visible     = false;
			DtrCod_dirtyText.Name        = "DtrCod_dirtyText";
		}

//-------------------------CONTEXT for data grids etc
         //=====================
         // HOOK for library to get control
         public virtual Control   GetCurrentControl(int ix)
	     {Control cx=null;
			switch (ix)
			{
				// Only index 1 is mapped; any other index returns null.
				case 1:	cx = DtrCod_dirtyText;	break;  // Required
            }
		    return cx;
	     }
         //=====================
        public System.Windows.Forms.DataGridView	GetDataGrid
        {get {return dataGridView1;}}

        //=====================
        public System.Windows.Forms.ListBox	GetListBox
        {get {return DtrCod_listBoxA10;}}

        public void SetLabelGroup(String text)
        {DtrCod_labelGroup.Text = text;}

        public void SetLabelGroupColour(Color data)
        {DtrCod_labelGroup.ForeColor = data;} 

		/// <summary>
		///  Set the dirty flag if we have made changes
		/// </summary>
		/// <remarks>
		/// </remarks>
		public void SetDirty(bool data)
		{
			// Appending a space always makes Text differ, so every call counts as a change even
			// when already dirty. The text grows by one space per call.
			DtrCod_dirtyText.Text = DtrCod_dirtyText.Text+" ";						// this is a hack to force a state change
		}
                                    //-------------------------Part of  A10: functions ChannelA
        //--------------------------
        // A10 button click
        private void DtrCod_Button_Click(object sender, System.EventArgs e) 
        {
            // All six buttons share this handler and are told apart by sender. With no subscriber
            // a click is ignored.
            if (this.ButtonClick != null)
            {                                   //------------------ if we are here we have passed the constructor
                this.ButtonClick(sender, e);
            }
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.ButtonClick != null)
            {                                   //------------------ if we are here we have passed the constructor
                // Raised with button B10 as sender, so subscribers treat a grid double-click like
                // a press of the first button.
                this.ButtonClick(this.DtrCod_buttonB10, new EventArgs());
            }
        }
	}
}
