/*
 * A modal view-settings dialog whose editable controls are addressed by index: GetCurrentControl
 * maps indexes 1 to 14 to its check boxes and one text box. SetArrayData keeps a "Settings" list,
 * and the Load handler copies it into those controls. GetArrayData reads the controls back into a
 * list in the same order. Store runs the base store and then sends the "<Store>" data with message
 * 74.
 */
using System;
using System.Windows.Forms;
namespace DrawToolsWindows
{
	partial class FrmViewSettings  : MCModalForm
	{
		#region m_init 

	    // --- members ---
	    // construction
	    // initialization


		System.Collections.ArrayList loadData;

            public FrmViewSettings(DrawTools.DrawAreaControl drawArea, string help)
                : base(drawArea, help)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// constructor settings
            AllowContextHelp = false;
            AllowToolsConfigureMenuButton = false;
			this.ToolType = 82;
			// 14 must equal the highest case in GetCurrentControl, because GetArrayData walks
			// indexes 1 through ControlCountEdit.
			this.ControlCountEdit = this.ControlCountEditInitial = 14;
		}
		
		#endregion

		#region m_event 
		
		// --- event handlers ---
		
		// .load
		
		public override void MCModalForm_Load(Object sender, EventArgs e)
		{
			this.InternalFlag = true;
			this.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Set again after the base load so the flag stays true while the controls below are
			// filled; it is cleared at the end.
			this.InternalFlag = true;
			if(this.loadData != null)
			{
				// Starts at 1 because entry 0 is the leading true that GetArrayData adds, so entry
				// ii belongs to control ii.
				for(int ii = 1; ii < this.loadData.Count; ii++)
				{
					Control ctrl = this.GetCurrentControl(ii);
					if(ctrl != null)
					{
						Type t = ctrl.GetType();
						// Exact type match, so a subclass of CheckBox would be skipped; a
						// mismatched entry type throws InvalidCastException.
						if(t == typeof(CheckBox))
						{
							((CheckBox)ctrl).Checked = (Boolean)this.loadData[ii];
						}
						else if(t == typeof(RadioButton))
						{
							((RadioButton)ctrl).Checked = (Boolean)this.loadData[ii];
						}
						else if(t == typeof(ControlLib.DelayTextBox))
						{
							((TextBox)ctrl).Text = (String)this.loadData[ii];
						}
					}
				}
			}
			this.SetFocus(1);
			this.InternalFlag = false;
		}
		public override void SetArrayData(String func, System.Collections.ArrayList data)
		{
			if(func == "Settings")
			{
				this.loadData = data;
			}
		}
		public override System.Collections.ArrayList GetArrayData(String func)
		{
			System.Collections.ArrayList data = new System.Collections.ArrayList();
			
			// Leading marker; for any func other than "Settings" the list is just [true].
			data.Add(true);
			if(func == "Settings")
			{
				Control ctrl;
				for(int ii = 0; ii < this.ControlCountEdit; ii++)
				{
					// Example: with checkBoxA10 checked, data[1] is true, and textBoxC10's text
					// lands at data[11].
					ctrl = this.GetCurrentControl(ii+1);
					if(ctrl != null)
					{
						Type t = ctrl.GetType();
						if(t == typeof(CheckBox))
						{
							data.Add(((CheckBox)ctrl).Checked);
						}
						else if(t == typeof(RadioButton))
						{
							data.Add(((RadioButton)ctrl).Checked);
						}
						else if(t == typeof(ControlLib.DelayTextBox))
						{
							data.Add(((TextBox)ctrl).Text);
						}
					}
				}
			}
			return(data);
		}
		private void btnStore_Click(Object sender, EventArgs e)
		{
			this.Store();
		}
		private void buttonCancel_Click(Object sender, EventArgs e)
		{
			this.Final();
		}
		public override void SetDirty(Boolean data)
		{
			base.SetDirty(data);
		}
		public override Control GetCurrentControl(int ix)
		{
			Control ctrl = null;
			// Indexes outside 1 to 14 return null, which callers skip; 13 is the Smooth box and 14
			// is checkBoxD20.
			switch(ix)
			{
				case 1:
					ctrl = this.checkBoxA10;
					break;
				case 2:
					ctrl = this.checkBoxA20;
					break;
				case 3:
					ctrl = this.checkBoxA30;
					break;
				case 4:
					ctrl = this.checkBoxA40;
					break;
				case 5:
					ctrl = this.checkBoxB10;
					break;
				case 6:
					ctrl = this.checkBoxB20;
					break;
				case 7:
					ctrl = this.checkBoxC10;
					break;
				case 8:
					ctrl = this.checkBoxC20;
					break;
				case 9:
					ctrl = this.checkBoxC25;
					break;
				case 10:
					ctrl = this.checkBoxC30;
					break;
				case 11:
					ctrl = this.textBoxC10;
					break;
				case 12:
					ctrl = this.checkBoxD10;
					break;
				case 13:
					ctrl = this.checkBoxD12;
					break;
				case 14:
					ctrl = this.checkBoxD20;
					break;
			}
			return(ctrl);
		}
		public override String GetFieldName(int ix)
		{
			String name = "";
			// Only the text box at index 11 has a name, taken from its label.
			if(ix == 11)
			{
				name = this.labelC10.Text;
			}
			return(name);
		}
		public override Boolean Store()
		{
			base.Store();
            // base.Store runs first, then the gathered data is sent.
            this.SendMessage(74, this.GetData("<Store>"), this.Dac.ControlID);
			return(this.StoreComplete);
		}
		#endregion


	}
}
