/*
 * A two-field prompt: a one-line name box and a multi-line rich text box, here for XML text.
 * Before load, the caller sets NewFormText and Fields[0]. Only the first label is replaced,
 * because the rich text box has no label. SetExtraStringData can pre-fill either box. OK sends the
 * data under the <Store> tag and closes with DialogResult.OK.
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
	/// The input dialog of FrmInputSetting for a name and a text that holds XML: the second field
	/// takes several lines.
	/// </summary>
	internal class FrmInputXMLSetting : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelField1;
		private DelayTextBox textField1;
		private RichTextBox textField2;
		public FrmInputXMLSetting(DrawAreaControl drawArea, string help, bool autosize, bool modal) : base(drawArea, help, autosize, modal)
		{
			this.InitializeComponent();
			base.ToolType = 23;
			// There are two editable controls, matching the cases in GetCurrentControl and
			// GetFieldName.
			base.ControlCountEdit = (base.ControlCountEditInitial = 2);
			// Fields is indexed from 0, while the controls are numbered from 1.
			base.Fields = new string[2];
			base.AllowToolsConfigureMenuButton = false;
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Field names and the title come from the caller before the form is shown.
			if (!string.IsNullOrEmpty(base.NewFormText))
			{
				this.Text = this.GetText(base.NewFormText);
			}
			// An empty Fields[0] keeps the designer text "Field 1".
			if (!string.IsNullOrEmpty(base.Fields[0]))
			{
				this.labelField1.Text = this.GetText(base.Fields[0]);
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
				// The rich text box has no label, so its control name is returned as the field
				// name.
				result = this.textField2.Name;
				break;
			}
			return result;
		}
		private string GetText(string name)
		{
			string text = ResourcesBase.PDN_Resources.GetString(name + ".Text");
			// Falls back to the name itself when the resources give null or empty text.
			return string.IsNullOrEmpty(text) ? name : text;
		}
		/// <summary>
		/// "SetText1" and "SetText2" put a text in the first or second field; "false" after it makes the field read only.
		/// </summary>
		public override void SetExtraStringData(string func, string[] data)
		{
			if ((func == "SetText1" || func == "SetText2") && data != null && data.Length > 0)
			{
				// SetText2 targets the RichTextBox, which derives from TextBoxBase, so one cast
				// covers the second box.
				TextBoxBase field = (TextBoxBase)this.GetCurrentControl((func == "SetText1") ? 1 : 2);
				field.Text = data[0];
				// The box becomes read only only when a second entry equals "false". A single
				// entry leaves it editable.
				field.ReadOnly = (data.Length > 1 && data[1] == "false");
				return;
			}
			base.SetExtraStringData(func, data);
		}
		public override bool Store()
		{
			base.Store();
			// The message is sent before Close, so the name and the XML text are gathered while
			// both boxes still hold them.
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
			this.textField2 = new RichTextBox();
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
			this.textField1.Size = new Size(230, 20);
			this.textField1.TabIndex = 1;
			this.textField2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.textField2.Location = new Point(8, 42);
			this.textField2.Name = "textField2";
			this.textField2.Size = new Size(334, 150);
			this.textField2.TabIndex = 2;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.textField2);
			this.groupBox2.Controls.Add(this.labelField1);
			this.groupBox2.Controls.Add(this.textField1);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(351, 202);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(184, 205);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(268, 205);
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
			base.ClientSize = new Size(360, 236);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmInputXMLSetting";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Input";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
