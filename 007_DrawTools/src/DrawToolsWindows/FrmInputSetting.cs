/*
 * Turns up to six caller-named text boxes into a generic prompt. Before the form loads, the caller
 * sets Fields and NewFormText. If fewer boxes are wanted, the caller also lowers ControlCountEdit.
 * MCModalForm_Load then relabels or hides the rows and moves focus to the first box.
 * SetExtraStringData can pre-fill the first two boxes. OK sends the collected data under the
 * <Store> tag and closes with DialogResult.OK.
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
	/// A small dialog asking for one to six values: the caller names the fields (SetFields), how
	/// many are shown (SetFieldCount.n) and the title (NewFormText), and reads the answer from the
	/// message the OK button sends.
	/// </summary>
	internal class FrmInputSetting : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelField1;
		private DelayTextBox textField1;
		private Label labelField2;
		private DelayTextBox textField2;
		private Label labelField3;
		private DelayTextBox textField3;
		private Label labelField4;
		private DelayTextBox textField4;
		private Label labelField5;
		private DelayTextBox textField5;
		private Label labelField6;
		private DelayTextBox textField6;
		public FrmInputSetting(DrawAreaControl drawArea, string help, bool autosize, bool modal) : base(drawArea, help, autosize, modal)
		{
			this.InitializeComponent();
			base.ToolType = 23;
			base.ControlCountEdit = (base.ControlCountEditInitial = 6);
			// There is one slot per text box. Slots are indexed from 0, while the boxes are
			// numbered from 1. An empty slot keeps the designer label.
			base.Fields = new string[6];
			base.AllowToolsConfigureMenuButton = false;
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Field names and the title come from the caller before the form is shown; a name with no text
			// in the resources is shown as it is.
			if (!string.IsNullOrEmpty(base.NewFormText))
			{
				this.Text = this.GetText(base.NewFormText);
			}
			for (int ix = 1; ix <= 6; ix++)
			{
				// The label is found by control name, so it must follow the labelField1 to
				// labelField6 naming set in InitializeComponent. A name that isn't found gives
				// null, and the next use of label throws.
				Label label = (Label)this.groupBox2.Controls["labelField" + ix.ToString()];
				// Example: with ControlCountEdit lowered to 3, rows 4 to 6 are hidden. Rows 1 to 3
				// keep their designer labels or take the names given in Fields.
				if (ix > base.ControlCountEdit)
				{
					label.Visible = false;
					this.GetCurrentControl(ix).Visible = false;
				}
				else if (!string.IsNullOrEmpty(base.Fields[ix - 1]))
				{
					label.Text = this.GetText(base.Fields[ix - 1]);
				}
			}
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
				result = this.textField1;
				break;
			case 2:
				result = this.textField2;
				break;
			case 3:
				result = this.textField3;
				break;
			case 4:
				result = this.textField4;
				break;
			case 5:
				result = this.textField5;
				break;
			case 6:
				result = this.textField6;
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
				result = this.labelField1.Text;
				break;
			case 2:
				result = this.labelField2.Text;
				break;
			case 3:
				result = this.labelField3.Text;
				break;
			case 4:
				result = this.labelField4.Text;
				break;
			case 5:
				result = this.labelField5.Text;
				break;
			case 6:
				result = this.labelField6.Text;
				break;
			}
			return result;
		}
		private string GetText(string name)
		{
			// Looks up name + ".Text", so for "Width" the key is "Width.Text". When that gives
			// null or empty text, the name itself is shown.
			string text = ResourcesBase.PDN_Resources.GetString(name + ".Text");
			return string.IsNullOrEmpty(text) ? name : text;
		}
		/// <summary>
		/// "SetText1" and "SetText2" put a text in the first or second field; "false" after it makes the field read only.
		/// </summary>
		public override void SetExtraStringData(string func, string[] data)
		{
			if ((func == "SetText1" || func == "SetText2") && data != null && data.Length > 0)
			{
				// SetText1 picks box 1 and SetText2 picks box 2. The cast needs the box to derive
				// from TextBoxBase.
				TextBoxBase field = (TextBoxBase)this.GetCurrentControl((func == "SetText1") ? 1 : 2);
				field.Text = data[0];
				// Example: {"abc", "false"} fills the box with abc and makes it read only. {"abc"}
				// or {"abc", "true"} leaves it editable.
				field.ReadOnly = (data.Length > 1 && data[1] == "false");
				return;
			}
			// Any other func, and any null or empty data, is passed on to the base form unchanged.
			base.SetExtraStringData(func, data);
		}
		public override bool Store()
		{
			base.Store();
			// The message is sent before Close, while the boxes still hold their text. The caller
			// reads the answer from this message.
			base.SendMessage(74, base.GetData("<Store>"), this.Dac.ControlID);
			base.DialogResult = DialogResult.OK;
			base.Close();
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
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonStore = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelField1 = new Label();
			this.textField1 = new DelayTextBox();
			this.labelField2 = new Label();
			this.textField2 = new DelayTextBox();
			this.labelField3 = new Label();
			this.textField3 = new DelayTextBox();
			this.labelField4 = new Label();
			this.textField4 = new DelayTextBox();
			this.labelField5 = new Label();
			this.textField5 = new DelayTextBox();
			this.labelField6 = new Label();
			this.textField6 = new DelayTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelField1.AutoSize = true;
			this.labelField1.Location = new Point(8, 19);
			this.labelField1.Name = "labelField1";
			this.labelField1.TabIndex = 0;
			this.labelField1.Text = "Field 1";
			this.textField1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textField1.HideOnEnter = false;
			this.textField1.UpperCase = false;
			this.textField1.Location = new Point(120, 16);
			this.textField1.Name = "textField1";
			this.textField1.Size = new Size(120, 20);
			this.textField1.TabIndex = 1;
			this.labelField2.AutoSize = true;
			this.labelField2.Location = new Point(8, 45);
			this.labelField2.Name = "labelField2";
			this.labelField2.TabIndex = 2;
			this.labelField2.Text = "Field 2";
			this.textField2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textField2.HideOnEnter = false;
			this.textField2.UpperCase = false;
			this.textField2.Location = new Point(120, 42);
			this.textField2.Name = "textField2";
			this.textField2.Size = new Size(120, 20);
			this.textField2.TabIndex = 3;
			this.labelField3.AutoSize = true;
			this.labelField3.Location = new Point(8, 71);
			this.labelField3.Name = "labelField3";
			this.labelField3.TabIndex = 4;
			this.labelField3.Text = "Field 3";
			this.textField3.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textField3.HideOnEnter = false;
			this.textField3.UpperCase = false;
			this.textField3.Location = new Point(120, 68);
			this.textField3.Name = "textField3";
			this.textField3.Size = new Size(120, 20);
			this.textField3.TabIndex = 5;
			this.labelField4.AutoSize = true;
			this.labelField4.Location = new Point(8, 97);
			this.labelField4.Name = "labelField4";
			this.labelField4.TabIndex = 6;
			this.labelField4.Text = "Field 4";
			this.textField4.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textField4.HideOnEnter = false;
			this.textField4.UpperCase = false;
			this.textField4.Location = new Point(120, 94);
			this.textField4.Name = "textField4";
			this.textField4.Size = new Size(120, 20);
			this.textField4.TabIndex = 7;
			this.labelField5.AutoSize = true;
			this.labelField5.Location = new Point(8, 123);
			this.labelField5.Name = "labelField5";
			this.labelField5.TabIndex = 8;
			this.labelField5.Text = "Field 5";
			this.textField5.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textField5.HideOnEnter = false;
			this.textField5.UpperCase = false;
			this.textField5.Location = new Point(120, 120);
			this.textField5.Name = "textField5";
			this.textField5.Size = new Size(120, 20);
			this.textField5.TabIndex = 9;
			this.labelField6.AutoSize = true;
			this.labelField6.Location = new Point(8, 149);
			this.labelField6.Name = "labelField6";
			this.labelField6.TabIndex = 10;
			this.labelField6.Text = "Field 6";
			this.textField6.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textField6.HideOnEnter = false;
			this.textField6.UpperCase = false;
			this.textField6.Location = new Point(120, 146);
			this.textField6.Name = "textField6";
			this.textField6.Size = new Size(120, 20);
			this.textField6.TabIndex = 11;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelField6);
			this.groupBox2.Controls.Add(this.textField6);
			this.groupBox2.Controls.Add(this.labelField5);
			this.groupBox2.Controls.Add(this.textField5);
			this.groupBox2.Controls.Add(this.labelField4);
			this.groupBox2.Controls.Add(this.textField4);
			this.groupBox2.Controls.Add(this.labelField3);
			this.groupBox2.Controls.Add(this.textField3);
			this.groupBox2.Controls.Add(this.labelField2);
			this.groupBox2.Controls.Add(this.textField2);
			this.groupBox2.Controls.Add(this.labelField1);
			this.groupBox2.Controls.Add(this.textField1);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 176);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 179);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 179);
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
			base.ClientSize = new Size(250, 210);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmInputSetting";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Input";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
