/*
 * Takes two start points, each with its bearing, as four text fields in the order From 1, Bearing
 * 1, From 2, Bearing 2, and passes them on under the <NewPoint> tag when stored. The index used by
 * GetCurrentControl and GetFieldName follows that order, as does the tab order, so focus, lookup
 * and labels stay in step. Store runs from its button or Enter; Cancel, from its button or Escape,
 * calls Final.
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
	/// Dialog for the intersection of two bearings: a point and a bearing from each end; Store adds
	/// the intersection point.
	/// </summary>
	internal class FrmBearingIntersection : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFrom1;
		private DelayTextBox textFrom1;
		private Label labelBearing1;
		private DelayTextBox textBearing1;
		private Label labelFrom2;
		private DelayTextBox textFrom2;
		private Label labelBearing2;
		private DelayTextBox textBearing2;
		public FrmBearingIntersection(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			// Tool type 6, with four edit fields counted to match the highest lookup index.
			base.ToolType = 6;
			base.ControlCountEdit = (base.ControlCountEditInitial = 4);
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
				result = this.textFrom1;
				break;
			case 2:
				result = this.textBearing1;
				break;
			case 3:
				result = this.textFrom2;
				break;
			case 4:
				result = this.textBearing2;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			// Returns the label's current text, so changing a label's Text changes the name
			// reported for that field. An unknown index gives an empty string.
			string result = "";
			switch (ix)
			{
			case 1:
				result = this.labelFrom1.Text;
				break;
			case 2:
				result = this.labelBearing1.Text;
				break;
			case 3:
				result = this.labelFrom2.Text;
				break;
			case 4:
				result = this.labelBearing2.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			base.Store();
			// The same order as the other dialogs: base Store first, then message 74 with the data
			// built for the <NewPoint> tag.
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
			this.labelFrom1 = new Label();
			this.textFrom1 = new DelayTextBox();
			this.labelBearing1 = new Label();
			this.textBearing1 = new DelayTextBox();
			this.labelFrom2 = new Label();
			this.textFrom2 = new DelayTextBox();
			this.labelBearing2 = new Label();
			this.textBearing2 = new DelayTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelFrom1.AutoSize = true;
			this.labelFrom1.Location = new Point(8, 19);
			this.labelFrom1.Name = "labelFrom1";
			this.labelFrom1.TabIndex = 0;
			this.labelFrom1.Text = "From 1";
			this.textFrom1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom1.HideOnEnter = false;
			this.textFrom1.UpperCase = false;
			this.textFrom1.Location = new Point(120, 16);
			this.textFrom1.Name = "textFrom1";
			this.textFrom1.Size = new Size(120, 20);
			this.textFrom1.TabIndex = 1;
			this.labelBearing1.AutoSize = true;
			this.labelBearing1.Location = new Point(8, 45);
			this.labelBearing1.Name = "labelBearing1";
			this.labelBearing1.TabIndex = 2;
			this.labelBearing1.Text = "Bearing 1";
			this.textBearing1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textBearing1.HideOnEnter = false;
			this.textBearing1.UpperCase = false;
			this.textBearing1.Location = new Point(120, 42);
			this.textBearing1.Name = "textBearing1";
			this.textBearing1.Size = new Size(120, 20);
			this.textBearing1.TabIndex = 3;
			this.labelFrom2.AutoSize = true;
			this.labelFrom2.Location = new Point(8, 71);
			this.labelFrom2.Name = "labelFrom2";
			this.labelFrom2.TabIndex = 4;
			this.labelFrom2.Text = "From 2";
			this.textFrom2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom2.HideOnEnter = false;
			this.textFrom2.UpperCase = false;
			this.textFrom2.Location = new Point(120, 68);
			this.textFrom2.Name = "textFrom2";
			this.textFrom2.Size = new Size(120, 20);
			this.textFrom2.TabIndex = 5;
			this.labelBearing2.AutoSize = true;
			this.labelBearing2.Location = new Point(8, 97);
			this.labelBearing2.Name = "labelBearing2";
			this.labelBearing2.TabIndex = 6;
			this.labelBearing2.Text = "Bearing 2";
			this.textBearing2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textBearing2.HideOnEnter = false;
			this.textBearing2.UpperCase = false;
			this.textBearing2.Location = new Point(120, 94);
			this.textBearing2.Name = "textBearing2";
			this.textBearing2.Size = new Size(120, 20);
			this.textBearing2.TabIndex = 7;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelBearing2);
			this.groupBox2.Controls.Add(this.textBearing2);
			this.groupBox2.Controls.Add(this.labelFrom2);
			this.groupBox2.Controls.Add(this.textFrom2);
			this.groupBox2.Controls.Add(this.labelBearing1);
			this.groupBox2.Controls.Add(this.textBearing1);
			this.groupBox2.Controls.Add(this.labelFrom1);
			this.groupBox2.Controls.Add(this.textFrom1);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 124);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 127);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 127);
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
			base.ClientSize = new Size(250, 158);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmBearingIntersection";
			base.ShowInTaskbar = false;
			this.Text = "Bearing Intersection";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
