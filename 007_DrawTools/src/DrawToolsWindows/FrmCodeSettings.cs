/*
 * Modal dialog for seven code settings held in text fields, indexed 1 to 7 through
 * GetCurrentControl and GetFieldName. SetExtraData with "Load" fills the fields from a list of
 * values. Store sends base.GetData("<Store>") as message 74 to the draw area control and closes
 * with OK only when StoreComplete is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlBase;
using ControlLib;
using DrawTools;
namespace DrawToolsWindows
{
	/// <summary>
	/// Dialog for the field code settings: the code suffix, the number of codes, the code, comment and
	/// point delimiters, the azimuth swing and the k factor, in the order of GetCodeSettings.
	/// </summary>
	internal class FrmCodeSettings : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelName;
		private TextBox textName;
		private Label labelNumber;
		private DelayTextBox textNumber;
		private Label labelControl1;
		private TextBox textControl1;
		private Label labelControl2;
		private TextBox textControl2;
		private Label labelControl3;
		private TextBox textControl3;
		private Label labelControl4;
		private TextBox textControl4;
		private Label labelControl5;
		private TextBox textControl5;
		public FrmCodeSettings(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 91;
			// Seven edit positions, one for each index in GetCurrentControl and GetFieldName.
			base.ControlCountEdit = (base.ControlCountEditInitial = 7);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.SetFocus(1);
			base.InternalFlag = false;
		}
		public override Point GetButtonStoreLocation()
		{
			return base.GetButtonStoreLocation(1, this.buttonStore.Location);
		}
		private void buttonStore_Click(object sender, EventArgs e)
		{
			this.Store();
		}
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.Final();
		}
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textName;
				break;
			case 2:
				result = this.textNumber;
				break;
			case 3:
				result = this.textControl1;
				break;
			case 4:
				result = this.textControl2;
				break;
			case 5:
				result = this.textControl3;
				break;
			case 6:
				result = this.textControl4;
				break;
			case 7:
				result = this.textControl5;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			string result = "";
			switch (ix)
			{
			case 1:
				result = this.labelName.Text;
				break;
			case 2:
				result = this.labelNumber.Text;
				break;
			case 3:
				result = this.labelControl1.Text;
				break;
			case 4:
				result = this.labelControl2.Text;
				break;
			case 5:
				result = this.labelControl3.Text;
				break;
			case 6:
				result = this.labelControl4.Text;
				break;
			case 7:
				// The fifth control field is labelled "K Factor", not "Control 5", so the field
				// name here is that label's text.
				result = this.labelControl5.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// "Load" fills the fields with the settings in order.
		/// </summary>
		public override void SetExtraData(string func, object data)
		{
			// A "Load" call whose data is not an IList falls through to the base handler like any
			// other func.
			if (func == "Load" && data is System.Collections.IList)
			{
				System.Collections.IList list = (System.Collections.IList)data;
				string[] values = new string[list.Count];
				for (int ix = 0; ix < list.Count; ix++)
				{
					// Each entry becomes text, with nulls as empty strings; for example, the list
					// "A", 3, null gives "A", "3", "".
					values[ix] = (list[ix] == null) ? "" : list[ix].ToString();
				}
				// The array keeps the list's order and length; the -1 is passed to SetData as it
				// is.
				this.SetData(values, -1);
				return;
			}
			base.SetExtraData(func, data);
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<Store>"), this.Dac.ControlID);
			// The dialog stays open while a setting is wrong, so it can be put right.
			if (base.StoreComplete)
			{
				base.DialogResult = DialogResult.OK;
				base.Close();
			}
			return base.StoreComplete;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Field 2 uses a DelayTextBox while the other six are plain TextBoxes; Enter clicks OK and
		/// Escape clicks Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonStore = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelName = new Label();
			this.textName = new TextBox();
			this.labelNumber = new Label();
			this.textNumber = new DelayTextBox();
			this.labelControl1 = new Label();
			this.textControl1 = new TextBox();
			this.labelControl2 = new Label();
			this.textControl2 = new TextBox();
			this.labelControl3 = new Label();
			this.textControl3 = new TextBox();
			this.labelControl4 = new Label();
			this.textControl4 = new TextBox();
			this.labelControl5 = new Label();
			this.textControl5 = new TextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(8, 19);
			this.labelName.Name = "labelName";
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Name";
			this.textName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textName.Location = new Point(120, 16);
			this.textName.Name = "textName";
			this.textName.Size = new Size(120, 20);
			this.textName.TabIndex = 1;
			this.labelNumber.AutoSize = true;
			this.labelNumber.Location = new Point(8, 45);
			this.labelNumber.Name = "labelNumber";
			this.labelNumber.TabIndex = 2;
			this.labelNumber.Text = "Number of Codes";
			this.textNumber.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textNumber.HideOnEnter = false;
			this.textNumber.UpperCase = false;
			this.textNumber.Location = new Point(120, 42);
			this.textNumber.Name = "textNumber";
			this.textNumber.Size = new Size(120, 20);
			this.textNumber.TabIndex = 3;
			this.labelControl1.AutoSize = true;
			this.labelControl1.Location = new Point(8, 71);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.TabIndex = 4;
			this.labelControl1.Text = "Control 1";
			this.textControl1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textControl1.Location = new Point(120, 68);
			this.textControl1.Name = "textControl1";
			this.textControl1.Size = new Size(120, 20);
			this.textControl1.TabIndex = 5;
			this.labelControl2.AutoSize = true;
			this.labelControl2.Location = new Point(8, 97);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.TabIndex = 6;
			this.labelControl2.Text = "Control 2";
			this.textControl2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textControl2.Location = new Point(120, 94);
			this.textControl2.Name = "textControl2";
			this.textControl2.Size = new Size(120, 20);
			this.textControl2.TabIndex = 7;
			this.labelControl3.AutoSize = true;
			this.labelControl3.Location = new Point(8, 123);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.TabIndex = 8;
			this.labelControl3.Text = "Control 3";
			this.textControl3.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textControl3.Location = new Point(120, 120);
			this.textControl3.Name = "textControl3";
			this.textControl3.Size = new Size(120, 20);
			this.textControl3.TabIndex = 9;
			this.labelControl4.AutoSize = true;
			this.labelControl4.Location = new Point(8, 149);
			this.labelControl4.Name = "labelControl4";
			this.labelControl4.TabIndex = 10;
			this.labelControl4.Text = "Control 4";
			this.textControl4.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textControl4.Location = new Point(120, 146);
			this.textControl4.Name = "textControl4";
			this.textControl4.Size = new Size(120, 20);
			this.textControl4.TabIndex = 11;
			this.labelControl5.AutoSize = true;
			this.labelControl5.Location = new Point(8, 175);
			this.labelControl5.Name = "labelControl5";
			this.labelControl5.TabIndex = 12;
			this.labelControl5.Text = "K Factor";
			this.textControl5.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textControl5.Location = new Point(120, 172);
			this.textControl5.Name = "textControl5";
			this.textControl5.Size = new Size(120, 20);
			this.textControl5.TabIndex = 13;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelControl5);
			this.groupBox2.Controls.Add(this.textControl5);
			this.groupBox2.Controls.Add(this.labelControl4);
			this.groupBox2.Controls.Add(this.textControl4);
			this.groupBox2.Controls.Add(this.labelControl3);
			this.groupBox2.Controls.Add(this.textControl3);
			this.groupBox2.Controls.Add(this.labelControl2);
			this.groupBox2.Controls.Add(this.textControl2);
			this.groupBox2.Controls.Add(this.labelControl1);
			this.groupBox2.Controls.Add(this.textControl1);
			this.groupBox2.Controls.Add(this.labelNumber);
			this.groupBox2.Controls.Add(this.textNumber);
			this.groupBox2.Controls.Add(this.labelName);
			this.groupBox2.Controls.Add(this.textName);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 202);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 205);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 205);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(77, 25);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			base.AcceptButton = this.buttonStore;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(250, 236);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmCodeSettings";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Code Settings";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
