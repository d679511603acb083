/*
 * Modal tool form for entering a line as a From point and a To point, with a Join 2 Points check
 * box. Store hands the entered data to the drawing area as message 74. Once a store completes,
 * StoreEx shows the stored pair in the last-line label and resets the fields, either chaining the
 * next line from the last To point or clearing both. The label text is saved with the helper
 * objects and restored on the next load.
 */
using Base;
using Base.Messages;
using ControlLib;
using DrawTools;
using ResourcesBase;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DrawToolsWindows
{
	internal class FrmLine : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label LabelFrom;
		private Label LabelTo;
		private DelayTextBox textFrom;
		private DelayTextBox textTo;
		private CheckBox JoinTwoPoints;
		private Label labelLastLine;
		public FrmLine(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 9;
			// Three edit controls, matching indexes 1 to 3 in GetCurrentControl: From, To and the
			// check box.
			base.ControlCountEdit = (base.ControlCountEditInitial = 3);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Raised again after the base load so the field resets below run with the internal
			// flag set.
			base.InternalFlag = true;
			this.textFrom.Text = (this.textTo.Text = "");
			object lastLineText = "";
			// Before the first line the label holds no line number.
			this.labelLastLine.Text = string.Format(this.labelLastLine.Text, "");
			// A label text saved by SaveHelperObjects earlier replaces the empty one.
			if (this.ucFormMng.getExtra(this.labelLastLine.Name, ref lastLineText))
			{
				this.labelLastLine.Text = (string)lastLineText;
			}
			if (this.DefaultToSelected)
			{
				this.SetFocus(2);
			}
			else
			{
				this.SetFocus(1);
			}
			base.InternalFlag = false;
		}
		public override void SaveHelperObjects()
		{
			if (this.ucFormMng != null)
			{
				this.ucFormMng.addExtra(this.labelLastLine.Name, this.labelLastLine.Text);
			}
			base.SaveHelperObjects();
		}
		public override Point GetButtonStoreLocation()
		{
			return base.GetButtonStoreLocation(1, this.buttonStore.Location);
		}
		private void btnStore_Click(object sender, EventArgs e)
		{
			this.Store();
		}
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.Final();
		}
		public override void RemoveZeros()
		{
			this.textFrom.RemoveZero();
			this.textTo.RemoveZero();
		}
		public override void SetDirty(bool data)
		{
			base.SetDirty(data);
			// Index 3 is the check box. After leaving it, focus returns to From when From is
			// empty, otherwise to To.
			if (this.LastFocusedControl > 2)
			{
				if (string.IsNullOrEmpty(this.textFrom.Text))
				{
					this.SetFocus(1);
					return;
				}
				this.SetFocus(2);
			}
		}
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textFrom;
				break;
			case 2:
				result = this.textTo;
				break;
			case 3:
				result = this.JoinTwoPoints;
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
				result = this.LabelFrom.Text;
				break;
			case 2:
				result = this.LabelTo.Text;
				break;
			case 3:
				result = this.JoinTwoPoints.Text;
				break;
			}
			return result;
		}
		public void SetLastText(string data)
		{
			string text = PDN_Resources.GetFormTextString(this.labelLastLine.Name, this.Name);
			this.labelLastLine.Text = string.Format(text, data);
			base.InternalFlag = true;
			// Example: after storing 1-2 with the box unchecked, From becomes 2 and To is cleared,
			// so the next line starts where the last one ended. With the box checked, both fields
			// are emptied for an unconnected pair.
			if (this.JoinTwoPoints.Checked)
			{
				this.textFrom.Text = (this.textTo.Text = "");
				this.SetFocus(1);
			}
			else
			{
				this.textFrom.Text = this.textTo.Text;
				this.textTo.Text = "";
				this.SetFocus(2);
			}
			base.InternalFlag = false;
		}
		public override bool IsPointToPoint()
		{
			return this.JoinTwoPoints.Checked;
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<NewLine>"), this.Dac.ControlID);
			return base.StoreComplete;
		}
		public override bool StoreEx()
		{
			if (base.StoreComplete)
			{
				// The label is built from the fields before SetLastText clears or shifts them.
				this.SetLastText(this.textFrom.Text + "-" + this.textTo.Text);
				return base.StoreEx();
			}
			// When the store did not complete, the fields and the label are left untouched.
			return true;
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
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FrmLine));
			this.buttonStore = new Button();
			this.buttonCancel = new Button();
			this.LabelFrom = new Label();
			this.LabelTo = new Label();
			this.textFrom = new DelayTextBox();
			this.textTo = new DelayTextBox();
			this.groupBox2 = new GroupBox();
			this.JoinTwoPoints = new CheckBox();
			this.labelLastLine = new Label();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(32, 129);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.btnStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(116, 129);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(77, 25);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			this.LabelFrom.AutoSize = true;
			this.LabelFrom.Location = new Point(8, 16);
			this.LabelFrom.Name = "LabelFrom";
			this.LabelFrom.Size = new Size(30, 13);
			this.LabelFrom.TabIndex = 4;
			this.LabelFrom.Text = "From";
			this.LabelTo.AutoSize = true;
			this.LabelTo.Location = new Point(8, 41);
			this.LabelTo.Name = "LabelTo";
			this.LabelTo.Size = new Size(20, 13);
			this.LabelTo.TabIndex = 5;
			this.LabelTo.Text = "To";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.Location = new Point(91, 13);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(85, 20);
			this.textFrom.TabIndex = 6;
			this.textFrom.UpperCase = false;
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.Location = new Point(91, 38);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(85, 20);
			this.textTo.TabIndex = 7;
			this.textTo.UpperCase = false;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.JoinTwoPoints);
			this.groupBox2.Controls.Add(this.labelLastLine);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Controls.Add(this.LabelTo);
			this.groupBox2.Controls.Add(this.LabelFrom);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(193, 126);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.JoinTwoPoints.AutoSize = true;
			this.JoinTwoPoints.Location = new Point(10, 97);
			this.JoinTwoPoints.Name = "JoinTwoPoints";
			this.JoinTwoPoints.Size = new Size(86, 17);
			this.JoinTwoPoints.TabIndex = 9;
			this.JoinTwoPoints.Text = "Join 2 Points";
			this.JoinTwoPoints.UseVisualStyleBackColor = true;
			this.labelLastLine.AutoSize = true;
			this.labelLastLine.Location = new Point(9, 70);
			this.labelLastLine.Name = "labelLastLine";
			this.labelLastLine.Size = new Size(90, 13);
			this.labelLastLine.TabIndex = 8;
			this.labelLastLine.Text = "labelLastLine: 1-2";
			base.AcceptButton = this.buttonStore;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(202, 160);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmLine";
			base.ShowInTaskbar = false;
			this.Text = "Create Line";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
