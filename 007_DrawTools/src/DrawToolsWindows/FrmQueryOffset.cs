/*
 * Hosts a modal tool dialog (tool type 29) for a point and the From and To points of a line. Query
 * runs base.Store and then sends message 74 with the form data under the same "<QueryLine>" tag
 * that FrmQueryLine uses. The Offset, From Start and To End boxes are read-only, have no tab stop
 * and are reached by index like the inputs.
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
	/// Dialog for the offset of a point from the line of two points.
	/// </summary>
	internal class FrmQueryOffset : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelPoint;
		private DelayTextBox textPoint;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private Label labelOffset;
		private TextBox textOffset;
		private Label labelFromStart;
		private TextBox textFromStart;
		private Label labelToEnd;
		private TextBox textToEnd;
		public FrmQueryOffset(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 29;
			// The value 3 matches the three input boxes at indexes 1 to 3; indexes 4 to 6 hold the
			// read-only results.
			base.ControlCountEdit = (base.ControlCountEditInitial = 3);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag stays true while helpers are set up, the base loads and focus moves to
			// index 1 (Point), and is cleared afterwards.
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
			// Indexes run down the screen from Point to To End; an unknown index gives null.
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textPoint;
				break;
			case 2:
				result = this.textFrom;
				break;
			case 3:
				result = this.textTo;
				break;
			case 4:
				result = this.textOffset;
				break;
			case 5:
				result = this.textFromStart;
				break;
			case 6:
				result = this.textToEnd;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			// Must match GetCurrentControl index for index; an unknown index gives an empty
			// string.
			string result = "";
			switch (ix)
			{
			case 1:
				result = this.labelPoint.Text;
				break;
			case 2:
				result = this.labelFrom.Text;
				break;
			case 3:
				result = this.labelTo.Text;
				break;
			case 4:
				result = this.labelOffset.Text;
				break;
			case 5:
				result = this.labelFromStart.Text;
				break;
			case 6:
				result = this.labelToEnd.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			// The same tag as the line query is used here, and the message is sent whatever
			// base.Store returned.
			base.Store();
			base.SendMessage(74, base.GetData("<QueryLine>"), this.Dac.ControlID);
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
			this.labelPoint = new Label();
			this.textPoint = new DelayTextBox();
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.labelOffset = new Label();
			this.textOffset = new TextBox();
			this.labelFromStart = new Label();
			this.textFromStart = new TextBox();
			this.labelToEnd = new Label();
			this.textToEnd = new TextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelPoint.AutoSize = true;
			this.labelPoint.Location = new Point(8, 19);
			this.labelPoint.Name = "labelPoint";
			this.labelPoint.TabIndex = 0;
			this.labelPoint.Text = "Point";
			this.textPoint.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint.HideOnEnter = false;
			this.textPoint.UpperCase = false;
			this.textPoint.Location = new Point(120, 16);
			this.textPoint.Name = "textPoint";
			this.textPoint.Size = new Size(120, 20);
			this.textPoint.TabIndex = 1;
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(8, 45);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.TabIndex = 2;
			this.labelFrom.Text = "From";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.UpperCase = false;
			this.textFrom.Location = new Point(120, 42);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(120, 20);
			this.textFrom.TabIndex = 3;
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(8, 71);
			this.labelTo.Name = "labelTo";
			this.labelTo.TabIndex = 4;
			this.labelTo.Text = "To";
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.UpperCase = false;
			this.textTo.Location = new Point(120, 68);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(120, 20);
			this.textTo.TabIndex = 5;
			this.labelOffset.AutoSize = true;
			this.labelOffset.Location = new Point(8, 97);
			this.labelOffset.Name = "labelOffset";
			this.labelOffset.TabIndex = 6;
			this.labelOffset.Text = "Offset";
			this.textOffset.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textOffset.Location = new Point(120, 94);
			this.textOffset.Name = "textOffset";
			this.textOffset.ReadOnly = true;
			this.textOffset.Size = new Size(120, 20);
			this.textOffset.TabIndex = 7;
			this.textOffset.TabStop = false;
			this.labelFromStart.AutoSize = true;
			this.labelFromStart.Location = new Point(8, 123);
			this.labelFromStart.Name = "labelFromStart";
			this.labelFromStart.TabIndex = 8;
			this.labelFromStart.Text = "From Start";
			this.textFromStart.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFromStart.Location = new Point(120, 120);
			this.textFromStart.Name = "textFromStart";
			this.textFromStart.ReadOnly = true;
			this.textFromStart.Size = new Size(120, 20);
			this.textFromStart.TabIndex = 9;
			this.textFromStart.TabStop = false;
			this.labelToEnd.AutoSize = true;
			this.labelToEnd.Location = new Point(8, 149);
			this.labelToEnd.Name = "labelToEnd";
			this.labelToEnd.TabIndex = 10;
			this.labelToEnd.Text = "To End";
			this.textToEnd.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textToEnd.Location = new Point(120, 146);
			this.textToEnd.Name = "textToEnd";
			this.textToEnd.ReadOnly = true;
			this.textToEnd.Size = new Size(120, 20);
			this.textToEnd.TabIndex = 11;
			this.textToEnd.TabStop = false;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Controls.Add(this.labelPoint);
			this.groupBox2.Controls.Add(this.textPoint);
			this.groupBox2.Controls.Add(this.labelOffset);
			this.groupBox2.Controls.Add(this.textOffset);
			this.groupBox2.Controls.Add(this.labelFromStart);
			this.groupBox2.Controls.Add(this.textFromStart);
			this.groupBox2.Controls.Add(this.labelToEnd);
			this.groupBox2.Controls.Add(this.textToEnd);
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
			this.buttonStore.Text = "Query";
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
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmQueryOffset";
			base.ShowInTaskbar = false;
			this.Text = "Query Offset";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
