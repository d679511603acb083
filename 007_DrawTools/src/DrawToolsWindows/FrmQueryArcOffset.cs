/*
 * Takes a point and an arc's start, end and centre. On Query, it sends the form data with message
 * 74 to the draw area's control, tagged "<QueryArc>" just as the arc query dialog does. The point
 * comes first in both layout and index order, followed by the three arc points. Read-only boxes
 * for Offset, From Start and To End follow at indices 5 to 7.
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
	/// Dialog for the offset of a point from an arc given by its start, end and centre points.
	/// </summary>
	internal class FrmQueryArcOffset : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelStart;
		private DelayTextBox textStart;
		private Label labelEnd;
		private DelayTextBox textEnd;
		private Label labelCentre;
		private DelayTextBox textCentre;
		private Label labelPoint;
		private DelayTextBox textPoint;
		private Label labelOffset;
		private TextBox textOffset;
		private Label labelFromStart;
		private TextBox textFromStart;
		private Label labelToEnd;
		private TextBox textToEnd;
		public FrmQueryArcOffset(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 31;
			// 4 covers the point and the three arc inputs; the read-only boxes at 5 to 7 lie
			// outside it.
			base.ControlCountEdit = (base.ControlCountEditInitial = 4);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag brackets helper setup, the base load and focusing index 1, which here
			// is the point.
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
			// The point is index 1 although its fields are declared after the arc points, matching
			// its top position and TabIndex 1.
			case 1:
				result = this.textPoint;
				break;
			case 2:
				result = this.textStart;
				break;
			case 3:
				result = this.textEnd;
				break;
			case 4:
				result = this.textCentre;
				break;
			case 5:
				result = this.textOffset;
				break;
			case 6:
				result = this.textFromStart;
				break;
			case 7:
				result = this.textToEnd;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			string result = "";
			switch (ix)
			{
			// Same index order as GetCurrentControl, with an empty string outside 1 to 7.
			case 1:
				result = this.labelPoint.Text;
				break;
			case 2:
				result = this.labelStart.Text;
				break;
			case 3:
				result = this.labelEnd.Text;
				break;
			case 4:
				result = this.labelCentre.Text;
				break;
			case 5:
				result = this.labelOffset.Text;
				break;
			case 6:
				result = this.labelFromStart.Text;
				break;
			case 7:
				result = this.labelToEnd.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			// Base Store runs before the data is fetched and sent; the form stays open and the
			// base's StoreComplete is returned.
			base.Store();
			base.SendMessage(74, base.GetData("<QueryArc>"), this.Dac.ControlID);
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
			this.labelStart = new Label();
			this.textStart = new DelayTextBox();
			this.labelEnd = new Label();
			this.textEnd = new DelayTextBox();
			this.labelCentre = new Label();
			this.textCentre = new DelayTextBox();
			this.labelPoint = new Label();
			this.textPoint = new DelayTextBox();
			this.labelOffset = new Label();
			this.textOffset = new TextBox();
			this.labelFromStart = new Label();
			this.textFromStart = new TextBox();
			this.labelToEnd = new Label();
			this.textToEnd = new TextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelStart.AutoSize = true;
			this.labelStart.Location = new Point(8, 45);
			this.labelStart.Name = "labelStart";
			this.labelStart.TabIndex = 2;
			this.labelStart.Text = "Start";
			this.textStart.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textStart.HideOnEnter = false;
			this.textStart.UpperCase = false;
			this.textStart.Location = new Point(120, 42);
			this.textStart.Name = "textStart";
			this.textStart.Size = new Size(120, 20);
			this.textStart.TabIndex = 3;
			this.labelEnd.AutoSize = true;
			this.labelEnd.Location = new Point(8, 71);
			this.labelEnd.Name = "labelEnd";
			this.labelEnd.TabIndex = 4;
			this.labelEnd.Text = "End";
			this.textEnd.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textEnd.HideOnEnter = false;
			this.textEnd.UpperCase = false;
			this.textEnd.Location = new Point(120, 68);
			this.textEnd.Name = "textEnd";
			this.textEnd.Size = new Size(120, 20);
			this.textEnd.TabIndex = 5;
			this.labelCentre.AutoSize = true;
			this.labelCentre.Location = new Point(8, 97);
			this.labelCentre.Name = "labelCentre";
			this.labelCentre.TabIndex = 6;
			this.labelCentre.Text = "Centre";
			this.textCentre.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textCentre.HideOnEnter = false;
			this.textCentre.UpperCase = false;
			this.textCentre.Location = new Point(120, 94);
			this.textCentre.Name = "textCentre";
			this.textCentre.Size = new Size(120, 20);
			this.textCentre.TabIndex = 7;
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
			this.labelOffset.AutoSize = true;
			this.labelOffset.Location = new Point(8, 123);
			this.labelOffset.Name = "labelOffset";
			this.labelOffset.TabIndex = 8;
			this.labelOffset.Text = "Offset";
			this.textOffset.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textOffset.Location = new Point(120, 120);
			this.textOffset.Name = "textOffset";
			this.textOffset.ReadOnly = true;
			this.textOffset.Size = new Size(120, 20);
			this.textOffset.TabIndex = 9;
			this.textOffset.TabStop = false;
			this.labelFromStart.AutoSize = true;
			this.labelFromStart.Location = new Point(8, 149);
			this.labelFromStart.Name = "labelFromStart";
			this.labelFromStart.TabIndex = 10;
			this.labelFromStart.Text = "From Start";
			this.textFromStart.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFromStart.Location = new Point(120, 146);
			this.textFromStart.Name = "textFromStart";
			this.textFromStart.ReadOnly = true;
			this.textFromStart.Size = new Size(120, 20);
			this.textFromStart.TabIndex = 11;
			this.textFromStart.TabStop = false;
			this.labelToEnd.AutoSize = true;
			this.labelToEnd.Location = new Point(8, 175);
			this.labelToEnd.Name = "labelToEnd";
			this.labelToEnd.TabIndex = 12;
			this.labelToEnd.Text = "To End";
			this.textToEnd.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textToEnd.Location = new Point(120, 172);
			this.textToEnd.Name = "textToEnd";
			this.textToEnd.ReadOnly = true;
			this.textToEnd.Size = new Size(120, 20);
			this.textToEnd.TabIndex = 13;
			this.textToEnd.TabStop = false;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelPoint);
			this.groupBox2.Controls.Add(this.textPoint);
			this.groupBox2.Controls.Add(this.labelCentre);
			this.groupBox2.Controls.Add(this.textCentre);
			this.groupBox2.Controls.Add(this.labelEnd);
			this.groupBox2.Controls.Add(this.textEnd);
			this.groupBox2.Controls.Add(this.labelStart);
			this.groupBox2.Controls.Add(this.textStart);
			this.groupBox2.Controls.Add(this.labelOffset);
			this.groupBox2.Controls.Add(this.textOffset);
			this.groupBox2.Controls.Add(this.labelFromStart);
			this.groupBox2.Controls.Add(this.textFromStart);
			this.groupBox2.Controls.Add(this.labelToEnd);
			this.groupBox2.Controls.Add(this.textToEnd);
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
			this.buttonStore.Text = "Query";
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
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmQueryArcOffset";
			base.ShowInTaskbar = false;
			this.Text = "Query Arc Offset";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
