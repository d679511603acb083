/*
 * A sizable tool window holds one rich text box of messages and a Close button. The text box is
 * the only counted control, index 1. With no Store button, the Close button's position serves as
 * the store location.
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
	/// The message window: the program's messages in a text box; the tool adds to it and copies
	/// from it.
	/// </summary>
	internal class FrmMessages : MCModalForm
	{
		private IContainer components;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private RichTextBox richTextMessages;
		public FrmMessages(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 40;
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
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
			return base.GetButtonStoreLocation(1, this.buttonCancel.Location);
		}
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Both the Close button and Escape run Final, since the button is the form's
			// CancelButton.
			this.Final();
		}
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.richTextMessages;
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
				// There is no label, so the control's own name, "richTextMessages", serves as the
				// field name.
				result = this.richTextMessages.Name;
				break;
			}
			return result;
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
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.richTextMessages = new RichTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.richTextMessages.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.richTextMessages.Location = new Point(8, 16);
			this.richTextMessages.Name = "richTextMessages";
			this.richTextMessages.Size = new Size(334, 150);
			this.richTextMessages.TabIndex = 0;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.richTextMessages);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(351, 176);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(268, 179);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(77, 25);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Close";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(360, 210);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmMessages";
			base.ShowInTaskbar = false;
			this.Text = "Messages";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
