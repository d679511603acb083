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
	/// Dialog for a chamfer between two lines: the two set backs and the points of both lines.
	/// </summary>
	internal class FrmChamfer : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelDeltaX;
		private DelayTextBox textDeltaX;
		private Label labelDeltaY;
		private DelayTextBox textDeltaY;
		private Label labelPoint1;
		private DelayTextBox textPoint1;
		private Label labelPoint2;
		private DelayTextBox textPoint2;
		private Label labelPoint3;
		private DelayTextBox textPoint3;
		private Label labelPoint4;
		private DelayTextBox textPoint4;
		public FrmChamfer(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 60;
			// Six edit fields; adding one needs a new case in both lookup methods and a higher
			// count here.
			base.ControlCountEdit = (base.ControlCountEditInitial = 6);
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
				result = this.textDeltaX;
				break;
			case 2:
				result = this.textDeltaY;
				break;
			case 3:
				result = this.textPoint1;
				break;
			case 4:
				result = this.textPoint2;
				break;
			case 5:
				result = this.textPoint3;
				break;
			case 6:
				result = this.textPoint4;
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
				result = this.labelDeltaX.Text;
				break;
			case 2:
				result = this.labelDeltaY.Text;
				break;
			case 3:
				result = this.labelPoint1.Text;
				break;
			case 4:
				result = this.labelPoint2.Text;
				break;
			case 5:
				result = this.labelPoint3.Text;
				break;
			case 6:
				result = this.labelPoint4.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			base.Store();
			// The message is sent whatever base Store returned, and the method then reports
			// StoreComplete.
			base.SendMessage(74, base.GetData("<NewLine>"), this.Dac.ControlID);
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
			this.labelDeltaX = new Label();
			this.textDeltaX = new DelayTextBox();
			this.labelDeltaY = new Label();
			this.textDeltaY = new DelayTextBox();
			this.labelPoint1 = new Label();
			this.textPoint1 = new DelayTextBox();
			this.labelPoint2 = new Label();
			this.textPoint2 = new DelayTextBox();
			this.labelPoint3 = new Label();
			this.textPoint3 = new DelayTextBox();
			this.labelPoint4 = new Label();
			this.textPoint4 = new DelayTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelDeltaX.AutoSize = true;
			this.labelDeltaX.Location = new Point(8, 19);
			this.labelDeltaX.Name = "labelDeltaX";
			this.labelDeltaX.TabIndex = 0;
			this.labelDeltaX.Text = "Set Back 1";
			this.textDeltaX.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textDeltaX.HideOnEnter = false;
			this.textDeltaX.UpperCase = false;
			this.textDeltaX.Location = new Point(120, 16);
			this.textDeltaX.Name = "textDeltaX";
			this.textDeltaX.Size = new Size(120, 20);
			this.textDeltaX.TabIndex = 1;
			this.labelDeltaY.AutoSize = true;
			this.labelDeltaY.Location = new Point(8, 45);
			this.labelDeltaY.Name = "labelDeltaY";
			this.labelDeltaY.TabIndex = 2;
			this.labelDeltaY.Text = "Set Back 2";
			this.textDeltaY.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textDeltaY.HideOnEnter = false;
			this.textDeltaY.UpperCase = false;
			this.textDeltaY.Location = new Point(120, 42);
			this.textDeltaY.Name = "textDeltaY";
			this.textDeltaY.Size = new Size(120, 20);
			this.textDeltaY.TabIndex = 3;
			this.labelPoint1.AutoSize = true;
			this.labelPoint1.Location = new Point(8, 71);
			this.labelPoint1.Name = "labelPoint1";
			this.labelPoint1.TabIndex = 4;
			this.labelPoint1.Text = "Line 1 From";
			this.textPoint1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint1.HideOnEnter = false;
			this.textPoint1.UpperCase = false;
			this.textPoint1.Location = new Point(120, 68);
			this.textPoint1.Name = "textPoint1";
			this.textPoint1.Size = new Size(120, 20);
			this.textPoint1.TabIndex = 5;
			this.labelPoint2.AutoSize = true;
			this.labelPoint2.Location = new Point(8, 97);
			this.labelPoint2.Name = "labelPoint2";
			this.labelPoint2.TabIndex = 6;
			this.labelPoint2.Text = "Line 1 To";
			this.textPoint2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint2.HideOnEnter = false;
			this.textPoint2.UpperCase = false;
			this.textPoint2.Location = new Point(120, 94);
			this.textPoint2.Name = "textPoint2";
			this.textPoint2.Size = new Size(120, 20);
			this.textPoint2.TabIndex = 7;
			this.labelPoint3.AutoSize = true;
			this.labelPoint3.Location = new Point(8, 123);
			this.labelPoint3.Name = "labelPoint3";
			this.labelPoint3.TabIndex = 8;
			this.labelPoint3.Text = "Line 2 From";
			this.textPoint3.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint3.HideOnEnter = false;
			this.textPoint3.UpperCase = false;
			this.textPoint3.Location = new Point(120, 120);
			this.textPoint3.Name = "textPoint3";
			this.textPoint3.Size = new Size(120, 20);
			this.textPoint3.TabIndex = 9;
			this.labelPoint4.AutoSize = true;
			this.labelPoint4.Location = new Point(8, 149);
			this.labelPoint4.Name = "labelPoint4";
			this.labelPoint4.TabIndex = 10;
			this.labelPoint4.Text = "Line 2 To";
			this.textPoint4.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint4.HideOnEnter = false;
			this.textPoint4.UpperCase = false;
			this.textPoint4.Location = new Point(120, 146);
			this.textPoint4.Name = "textPoint4";
			this.textPoint4.Size = new Size(120, 20);
			this.textPoint4.TabIndex = 11;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelPoint4);
			this.groupBox2.Controls.Add(this.textPoint4);
			this.groupBox2.Controls.Add(this.labelPoint3);
			this.groupBox2.Controls.Add(this.textPoint3);
			this.groupBox2.Controls.Add(this.labelPoint2);
			this.groupBox2.Controls.Add(this.textPoint2);
			this.groupBox2.Controls.Add(this.labelPoint1);
			this.groupBox2.Controls.Add(this.textPoint1);
			this.groupBox2.Controls.Add(this.labelDeltaY);
			this.groupBox2.Controls.Add(this.textDeltaY);
			this.groupBox2.Controls.Add(this.labelDeltaX);
			this.groupBox2.Controls.Add(this.textDeltaX);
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
			this.buttonStore.Text = "Store";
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
			base.Name = "FrmChamfer";
			base.ShowInTaskbar = false;
			this.Text = "Chamfer";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
