/*
 * Hosts a modal tool dialog (tool type 32) where the user enters three points and a start point
 * number and asks for the area. Query runs base.Store and then sends message 74 to the draw area's
 * control, with the form data tagged "<Query>". The base class reaches the boxes by index through
 * GetCurrentControl and GetFieldName, so the two switches act as one table. The Area and Previous
 * Area boxes are read-only and skipped by Tab, and a SetExtraStringData call with "Perimeter"
 * fills the perimeter label.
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
	/// Dialog for the area and perimeter of the figure through the points clicked, numbered from a
	/// start point.
	/// </summary>
	internal class FrmQueryArea : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelPoint1;
		private DelayTextBox textPoint1;
		private Label labelPoint2;
		private DelayTextBox textPoint2;
		private Label labelPoint3;
		private DelayTextBox textPoint3;
		private Label labelStartPointNo;
		private DelayTextBox textStartPointNo;
		private Label labelArea;
		private TextBox textArea;
		private Label labelLastArea;
		private TextBox textLastArea;
		/// <summary>
		/// Starts with empty text and is written only by SetExtraStringData.
		/// </summary>
		private Label labelPerimeter;
		public FrmQueryArea(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 32;
			base.ControlCountEdit = (base.ControlCountEditInitial = 5);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag stays true through helper setup, the base load and moving focus to
			// index 1 (the Point 1 box), and is cleared only after all three.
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
			// Index order is not screen order: 4 is the read-only Area box and 5 the Start Point
			// No box, while 6 lies past the 5 set in ControlCountEdit. Any other index gives null.
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textPoint1;
				break;
			case 2:
				result = this.textPoint2;
				break;
			case 3:
				result = this.textPoint3;
				break;
			case 4:
				result = this.textArea;
				break;
			case 5:
				result = this.textStartPointNo;
				break;
			case 6:
				result = this.textLastArea;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			// Must stay in step with GetCurrentControl so that each index names its own box; an
			// unknown index gives an empty string.
			string result = "";
			switch (ix)
			{
			case 1:
				result = this.labelPoint1.Text;
				break;
			case 2:
				result = this.labelPoint2.Text;
				break;
			case 3:
				result = this.labelPoint3.Text;
				break;
			case 4:
				result = this.labelArea.Text;
				break;
			case 5:
				result = this.labelStartPointNo.Text;
				break;
			case 6:
				result = this.labelLastArea.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// "Perimeter" shows the perimeter found.
		/// </summary>
		public override void SetExtraStringData(string func, string[] data)
		{
			// An empty data array, or any other func, is passed on to the base instead.
			if (func == "Perimeter" && data.Length > 0)
			{
				this.labelPerimeter.Text = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Area.Calc.Distance.Text"), data[0]);
				return;
			}
			base.SetExtraStringData(func, data);
		}
		public override bool Store()
		{
			// The message is sent whatever base.Store returned; the caller gets StoreComplete.
			base.Store();
			base.SendMessage(74, base.GetData("<Query>"), this.Dac.ControlID);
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
			this.labelPoint1 = new Label();
			this.textPoint1 = new DelayTextBox();
			this.labelPoint2 = new Label();
			this.textPoint2 = new DelayTextBox();
			this.labelPoint3 = new Label();
			this.textPoint3 = new DelayTextBox();
			this.labelStartPointNo = new Label();
			this.textStartPointNo = new DelayTextBox();
			this.labelArea = new Label();
			this.textArea = new TextBox();
			this.labelLastArea = new Label();
			this.textLastArea = new TextBox();
			this.labelPerimeter = new Label();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelPoint1.AutoSize = true;
			this.labelPoint1.Location = new Point(8, 19);
			this.labelPoint1.Name = "labelPoint1";
			this.labelPoint1.TabIndex = 0;
			this.labelPoint1.Text = "Point 1";
			this.textPoint1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint1.HideOnEnter = false;
			this.textPoint1.UpperCase = false;
			this.textPoint1.Location = new Point(120, 16);
			this.textPoint1.Name = "textPoint1";
			this.textPoint1.Size = new Size(120, 20);
			this.textPoint1.TabIndex = 1;
			this.labelPoint2.AutoSize = true;
			this.labelPoint2.Location = new Point(8, 45);
			this.labelPoint2.Name = "labelPoint2";
			this.labelPoint2.TabIndex = 2;
			this.labelPoint2.Text = "Point 2";
			this.textPoint2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint2.HideOnEnter = false;
			this.textPoint2.UpperCase = false;
			this.textPoint2.Location = new Point(120, 42);
			this.textPoint2.Name = "textPoint2";
			this.textPoint2.Size = new Size(120, 20);
			this.textPoint2.TabIndex = 3;
			this.labelPoint3.AutoSize = true;
			this.labelPoint3.Location = new Point(8, 71);
			this.labelPoint3.Name = "labelPoint3";
			this.labelPoint3.TabIndex = 4;
			this.labelPoint3.Text = "Point 3";
			this.textPoint3.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPoint3.HideOnEnter = false;
			this.textPoint3.UpperCase = false;
			this.textPoint3.Location = new Point(120, 68);
			this.textPoint3.Name = "textPoint3";
			this.textPoint3.Size = new Size(120, 20);
			this.textPoint3.TabIndex = 5;
			this.labelStartPointNo.AutoSize = true;
			this.labelStartPointNo.Location = new Point(8, 123);
			this.labelStartPointNo.Name = "labelStartPointNo";
			this.labelStartPointNo.TabIndex = 6;
			this.labelStartPointNo.Text = "Start Point No";
			this.textStartPointNo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textStartPointNo.HideOnEnter = false;
			this.textStartPointNo.UpperCase = false;
			this.textStartPointNo.Location = new Point(120, 120);
			this.textStartPointNo.Name = "textStartPointNo";
			this.textStartPointNo.Size = new Size(120, 20);
			this.textStartPointNo.TabIndex = 7;
			this.labelPerimeter.AutoSize = true;
			this.labelPerimeter.Location = new Point(8, 175);
			this.labelPerimeter.Name = "labelPerimeter";
			this.labelPerimeter.TabIndex = 8;
			this.labelPerimeter.Text = "";
			this.labelArea.AutoSize = true;
			this.labelArea.Location = new Point(8, 97);
			this.labelArea.Name = "labelArea";
			this.labelArea.TabIndex = 9;
			this.labelArea.Text = "Area";
			this.textArea.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textArea.Location = new Point(120, 94);
			this.textArea.Name = "textArea";
			this.textArea.ReadOnly = true;
			this.textArea.Size = new Size(120, 20);
			this.textArea.TabIndex = 10;
			this.textArea.TabStop = false;
			this.labelLastArea.AutoSize = true;
			this.labelLastArea.Location = new Point(8, 149);
			this.labelLastArea.Name = "labelLastArea";
			this.labelLastArea.TabIndex = 11;
			this.labelLastArea.Text = "Previous Area";
			this.textLastArea.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textLastArea.Location = new Point(120, 146);
			this.textLastArea.Name = "textLastArea";
			this.textLastArea.ReadOnly = true;
			this.textLastArea.Size = new Size(120, 20);
			this.textLastArea.TabIndex = 12;
			this.textLastArea.TabStop = false;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelPerimeter);
			this.groupBox2.Controls.Add(this.labelStartPointNo);
			this.groupBox2.Controls.Add(this.textStartPointNo);
			this.groupBox2.Controls.Add(this.labelPoint3);
			this.groupBox2.Controls.Add(this.textPoint3);
			this.groupBox2.Controls.Add(this.labelPoint2);
			this.groupBox2.Controls.Add(this.textPoint2);
			this.groupBox2.Controls.Add(this.labelPoint1);
			this.groupBox2.Controls.Add(this.textPoint1);
			this.groupBox2.Controls.Add(this.labelArea);
			this.groupBox2.Controls.Add(this.textArea);
			this.groupBox2.Controls.Add(this.labelLastArea);
			this.groupBox2.Controls.Add(this.textLastArea);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 200);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 203);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Query";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 203);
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
			base.ClientSize = new Size(250, 234);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmQueryArea";
			base.ShowInTaskbar = false;
			this.Text = "Query Area";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
