/*
 * A settings panel whose five group boxes hold check boxes, radio buttons and path text boxes. A
 * host steps through its inputs by position with GetCurrentControl and hands over a job path
 * through LoadControl. Three browse buttons each fill their text box from a folder dialog. The B20
 * button copies the stored job path into the B10 text box, and its Enabled state is recalculated
 * in LoadControl and whenever position 5 is fetched.
 */
using ResourcesBase;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ControlLib
{
	// Thiết lập những đường dẫn phổ biến (Tools/Options)
	public partial class UCTOOS : UserControl
	{
		#region ===== Fields =====

		// Đối tượng hỗ trợ điều khiển Control
		private MCUserControl UC;

		private DelayTextBox UCTOOS_textBoxA30;
        private System.Windows.Forms.Label UCTOOS_labelA30;
        private System.Windows.Forms.GroupBox UCTOOS_groupBoxA10;
        private System.Windows.Forms.GroupBox UCTOOS_groupBoxB20;
        private System.Windows.Forms.CheckBox UCTOOS_checkBoxA10;
        private System.Windows.Forms.GroupBox UCTOOS_groupBoxC30;
        private System.Windows.Forms.Label UCTOOS_labelC50;
        private DelayTextBox UCTOOS_textBoxC50;
        private System.Windows.Forms.CheckBox UCTOOS_checkBoxC20;
        private System.Windows.Forms.CheckBox UCTOOS_checkBoxC10;
        private System.Windows.Forms.CheckBox UCTOOS_checkBoxA20;
        private System.Windows.Forms.CheckBox UCTOOS_checkBoxA40;
        private System.Windows.Forms.CheckBox UCTOOS_checkBoxC40;
        private System.Windows.Forms.CheckBox UCTOOS_checkBoxC30;
        private System.Windows.Forms.GroupBox UCTOOS_groupBoxD40;
        private System.Windows.Forms.RadioButton UCTOOS_checkBoxD30;
        private System.Windows.Forms.RadioButton UCTOOS_checkBoxD20;
        private System.Windows.Forms.RadioButton UCTOOS_checkBoxD10;
        private System.Windows.Forms.Button UCTOOS_buttonC30;
        private System.Windows.Forms.Label UCTOOS_labelB10;
        private DelayTextBox UCTOOS_textBoxB10;
        private System.Windows.Forms.Button UCTOOS_buttonB10;
        private System.Windows.Forms.Button UCTOOS_buttonB20;
        private System.Windows.Forms.GroupBox UCTOOS_groupBoxE50;
        private DelayTextBox UCTOOS_textBoxE10;
        private System.Windows.Forms.Button UCTOOS_buttonE10;
        private System.Windows.Forms.Label UCTOOS_labelE10;
        /// <summary>
        /// Job path last passed to LoadControl. While it is empty, button B20 is disabled whenever
        /// Enabled is recalculated, and its click does nothing.
        /// </summary>
        private string currentJobPath = "";

		#endregion

		#region ===== Init =====

		public UCTOOS() // Constructor
		{
			InitializeComponent(); // Default

			// Runs after InitializeComponent, so all child controls already exist when this
			// instance is passed on.
			UC = new MCUserControl(this); // Initialize
		}

		#endregion

		#region ===== Methods =====

		// Lấy đối tượng control hiện hành theo thứ tự
		public virtual Control GetCurrentControl(int ix)
		{
			Control ctrl = null;

			// Positions run from 1 to 14 in display order, and any other value returns null. For
			// example, 10 gives textBoxC50 and 13 gives radio button D30.
			switch (ix) // Căn cứ theo thứ tự hiển thị lấy đối tượng control hiện hành
			{
				case 1: ctrl = UCTOOS_checkBoxA10; break;
				case 2: ctrl = UCTOOS_checkBoxA20; break;
				case 3: ctrl = UCTOOS_textBoxA30; break;
				case 4: ctrl = UCTOOS_checkBoxA40; break;

				case 5: 
					ctrl = UCTOOS_textBoxB10;
					// Fetching position 5 also refreshes button B20. With a job path of C:\Jobs,
					// B10 text of C:\Jobs disables it, and B10 text of D:\Data enables it.
					UCTOOS_buttonB20.Enabled = !string.IsNullOrEmpty(currentJobPath) && currentJobPath != UCTOOS_textBoxB10.Text;
					break;

				case 6: ctrl = UCTOOS_checkBoxC10; break;
				case 7: ctrl = UCTOOS_checkBoxC20; break;
				case 8: ctrl = UCTOOS_checkBoxC30; break;
				case 9: ctrl = UCTOOS_checkBoxC40; break;
				case 10: ctrl = UCTOOS_textBoxC50; break;

				case 11: ctrl = UCTOOS_checkBoxD10; break;
				case 12: ctrl = UCTOOS_checkBoxD20; break;
				case 13: ctrl = UCTOOS_checkBoxD30; break;

				case 14: ctrl = UCTOOS_textBoxE10; break;
			}

			return ctrl;
		}

		// Tải
		// Hiển thị Options.*
		public void LoadControl(bool display, string data)
		{
			// Only data is used: it becomes the job path, and B20 is enabled by the same rule as
			// position 5. The display flag is ignored.
			currentJobPath = data;
			UCTOOS_buttonB20.Enabled = !string.IsNullOrEmpty(currentJobPath) && currentJobPath != UCTOOS_textBoxB10.Text;
		}

		// Gỡ tải
		public void UnLoadControl(ref string data)
		{
			
		}

		#endregion

		// Đường dẫn Báo cáo CR
		private void BrowseButtonE10_Click(object sender, EventArgs e)
		{
			// The dialog opens at the folder currently typed in E10. A folder it cannot resolve is
			// left to the dialog's own handling.
			FolderBrowserDialog FolderBrowseDialog1 = new FolderBrowserDialog
			{
				SelectedPath = UCTOOS_textBoxE10.Text,
				Description = PDN_Resources.GetString("FrmToolsOptions.Directory.Config.Prompt"),
				ShowNewFolderButton = true
			};

			DialogResult dr = FolderBrowseDialog1.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				// E10 is written only when the dialog returns OK with a folder different from the
				// current text. Cancel leaves it untouched.
				if (UCTOOS_textBoxE10.Text != FolderBrowseDialog1.SelectedPath)
				{
					UCTOOS_textBoxE10.Text = FolderBrowseDialog1.SelectedPath;
				}
			}
		}

		// Đường dẫn dữ liệu Job công cộng
		private void BrowseButtonDataPath_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog FolderBrowseDialog11 = new FolderBrowserDialog
			{
				SelectedPath = UCTOOS_textBoxB10.Text,
				Description = PDN_Resources.GetString("FrmToolsOptions.Directory.Data.Prompt"),
				ShowNewFolderButton = true
			};

			DialogResult dr = FolderBrowseDialog11.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				// The same rule as for E10 applies to B10. B20's Enabled state is not refreshed
				// here, so it can be stale until position 5 is fetched or LoadControl runs again.
				if (UCTOOS_textBoxB10.Text != FolderBrowseDialog11.SelectedPath)
				{
					UCTOOS_textBoxB10.Text = FolderBrowseDialog11.SelectedPath;
				}
			}
		}

		// Đường dẫn Message Reject
		private void BrowseButtonSupportPath_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog FolderBrowseDialog1 = new FolderBrowserDialog
			{
				SelectedPath = UCTOOS_textBoxC50.Text,
				Description = PDN_Resources.GetString("FrmToolsOptions.Directory.Support.Prompt"),
				ShowNewFolderButton = true
			};

			DialogResult dr = FolderBrowseDialog1.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				if (UCTOOS_textBoxC50.Text != FolderBrowseDialog1.SelectedPath)
				{
					UCTOOS_textBoxC50.Text = FolderBrowseDialog1.SelectedPath;
				}
			}
		}
		private void button1_Click(object sender, EventArgs e)
		{
			// The stored job path replaces B10 only when it is non-empty and differs from the
			// current text, so a repeat click changes nothing.
			if(!string.IsNullOrEmpty(currentJobPath) && UCTOOS_textBoxB10.Text != currentJobPath)
            {
				UCTOOS_textBoxB10.Text = currentJobPath;
            }
		}
	}
}
