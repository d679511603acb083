/*
 * Collects a point number, east and north coordinates, height, a contour flag and a code. The base
 * form reaches these six inputs by index 1 to 6, in tab order. Store hands the data, tagged
 * "<NewPoint>", to the draw area's control with message 74. The form is not closed, so further
 * points can be entered.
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
	/// Dialog for a new point: its number, coordinates, height, contour flag and code.
	/// </summary>
	internal class FrmPoint : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelPointNo;
		private DelayTextBox textPointNo;
		private Label labelEast;
		private DelayTextBox textEast;
		private Label labelNorth;
		private DelayTextBox textNorth;
		private Label labelHeight;
		private DelayTextBox textHeight;
		private CheckBox checkContour;
		private Label labelCode;
		private DelayTextBox textCode;
		public FrmPoint(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 5;
			// Both counts are 6, one for each input GetCurrentControl returns.
			base.ControlCountEdit = (base.ControlCountEditInitial = 6);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag brackets helper setup, the base load and focusing index 1, in that
			// order.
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
			// Indices follow the tab order of the inputs, and any other index yields null.
			case 1:
				result = this.textPointNo;
				break;
			case 2:
				result = this.textEast;
				break;
			case 3:
				result = this.textNorth;
				break;
			case 4:
				result = this.textHeight;
				break;
			case 5:
				result = this.checkContour;
				break;
			case 6:
				result = this.textCode;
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
				result = this.labelPointNo.Text;
				break;
			case 2:
				result = this.labelEast.Text;
				break;
			case 3:
				result = this.labelNorth.Text;
				break;
			case 4:
				result = this.labelHeight.Text;
				break;
			case 5:
				// The check box has no separate label, so its own Text serves as the field name.
				result = this.checkContour.Text;
				break;
			case 6:
				result = this.labelCode.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			// Unlike the plug-in dialog, Store neither sets DialogResult nor closes the form. It
			// returns the base's StoreComplete.
			base.Store();
			base.SendMessage(74, base.GetData("<NewPoint>"), this.Dac.ControlID);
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
			this.labelPointNo = new Label();
			this.textPointNo = new DelayTextBox();
			this.labelEast = new Label();
			this.textEast = new DelayTextBox();
			this.labelNorth = new Label();
			this.textNorth = new DelayTextBox();
			this.labelHeight = new Label();
			this.textHeight = new DelayTextBox();
			this.checkContour = new CheckBox();
			this.labelCode = new Label();
			this.textCode = new DelayTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelPointNo.AutoSize = true;
			this.labelPointNo.Location = new Point(8, 19);
			this.labelPointNo.Name = "labelPointNo";
			this.labelPointNo.TabIndex = 0;
			this.labelPointNo.Text = "Point No";
			this.textPointNo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPointNo.HideOnEnter = false;
			this.textPointNo.UpperCase = false;
			this.textPointNo.Location = new Point(120, 16);
			this.textPointNo.Name = "textPointNo";
			this.textPointNo.Size = new Size(120, 20);
			this.textPointNo.TabIndex = 1;
			this.labelEast.AutoSize = true;
			this.labelEast.Location = new Point(8, 45);
			this.labelEast.Name = "labelEast";
			this.labelEast.TabIndex = 2;
			this.labelEast.Text = "East";
			this.textEast.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textEast.HideOnEnter = false;
			this.textEast.UpperCase = false;
			this.textEast.Location = new Point(120, 42);
			this.textEast.Name = "textEast";
			this.textEast.Size = new Size(120, 20);
			this.textEast.TabIndex = 3;
			this.labelNorth.AutoSize = true;
			this.labelNorth.Location = new Point(8, 71);
			this.labelNorth.Name = "labelNorth";
			this.labelNorth.TabIndex = 4;
			this.labelNorth.Text = "North";
			this.textNorth.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textNorth.HideOnEnter = false;
			this.textNorth.UpperCase = false;
			this.textNorth.Location = new Point(120, 68);
			this.textNorth.Name = "textNorth";
			this.textNorth.Size = new Size(120, 20);
			this.textNorth.TabIndex = 5;
			this.labelHeight.AutoSize = true;
			this.labelHeight.Location = new Point(8, 97);
			this.labelHeight.Name = "labelHeight";
			this.labelHeight.TabIndex = 6;
			this.labelHeight.Text = "Height";
			this.textHeight.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textHeight.HideOnEnter = false;
			this.textHeight.UpperCase = false;
			this.textHeight.Location = new Point(120, 94);
			this.textHeight.Name = "textHeight";
			this.textHeight.Size = new Size(120, 20);
			this.textHeight.TabIndex = 7;
			this.checkContour.AutoSize = true;
			this.checkContour.Location = new Point(10, 120);
			this.checkContour.Name = "checkContour";
			this.checkContour.TabIndex = 8;
			this.checkContour.Text = "Contour";
			this.checkContour.UseVisualStyleBackColor = true;
			this.labelCode.AutoSize = true;
			this.labelCode.Location = new Point(8, 147);
			this.labelCode.Name = "labelCode";
			this.labelCode.TabIndex = 9;
			this.labelCode.Text = "Code";
			this.textCode.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textCode.HideOnEnter = false;
			this.textCode.UpperCase = false;
			this.textCode.Location = new Point(120, 144);
			this.textCode.Name = "textCode";
			this.textCode.Size = new Size(120, 20);
			this.textCode.TabIndex = 10;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelCode);
			this.groupBox2.Controls.Add(this.textCode);
			this.groupBox2.Controls.Add(this.checkContour);
			this.groupBox2.Controls.Add(this.labelHeight);
			this.groupBox2.Controls.Add(this.textHeight);
			this.groupBox2.Controls.Add(this.labelNorth);
			this.groupBox2.Controls.Add(this.textNorth);
			this.groupBox2.Controls.Add(this.labelEast);
			this.groupBox2.Controls.Add(this.textEast);
			this.groupBox2.Controls.Add(this.labelPointNo);
			this.groupBox2.Controls.Add(this.textPointNo);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 174);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 177);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 177);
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
			base.ClientSize = new Size(250, 208);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmPoint";
			base.ShowInTaskbar = false;
			this.Text = "Point";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
