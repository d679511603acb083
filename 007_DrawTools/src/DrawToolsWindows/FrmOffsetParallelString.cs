/*
 * Dialog front end for a parallel-strings tool with six text fields: From, To, then an offset and
 * a height change for the left side and the same pair for the right. The base form reaches them by
 * 1-based index through GetCurrentControl and GetFieldName, both ordered as the tab order, and
 * ControlCountEdit is fixed at 6 to match. After a store the entered data is sent on as message 74
 * to the draw area control.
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
	/// Dialog for strings parallel to the line of two points, offset left and right with a change
	/// of height on each side.
	/// </summary>
	internal class FrmOffsetParallelString : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private Label labelOffsetLeft;
		private DelayTextBox textOffsetLeft;
		private Label labelDeltaLeft;
		private DelayTextBox textDeltaLeft;
		private Label labelOffsetRight;
		private DelayTextBox textOffsetRight;
		private Label labelDeltaRight;
		private DelayTextBox textDeltaRight;
		public FrmOffsetParallelString(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 54;
			// Six is the number of cases in GetCurrentControl; the two must change together.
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
			// The index order pairs each side's offset with its height change: 3 and 4 are left, 5
			// and 6 are right, and any other index gives null.
			switch (ix)
			{
			case 1:
				result = this.textFrom;
				break;
			case 2:
				result = this.textTo;
				break;
			case 3:
				result = this.textOffsetLeft;
				break;
			case 4:
				result = this.textDeltaLeft;
				break;
			case 5:
				result = this.textOffsetRight;
				break;
			case 6:
				result = this.textDeltaRight;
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
				result = this.labelFrom.Text;
				break;
			case 2:
				result = this.labelTo.Text;
				break;
			case 3:
				result = this.labelOffsetLeft.Text;
				break;
			case 4:
				result = this.labelDeltaLeft.Text;
				break;
			case 5:
				result = this.labelOffsetRight.Text;
				break;
			case 6:
				result = this.labelDeltaRight.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// "20.Lock.Distance" with True locks the offsets so they are kept between stores.
		/// </summary>
		public override void SetExtraStringData(string func, string[] data)
		{
			if (func == "20.Lock.Distance" && data.Length > 0)
			{
				// Both offsets take the same ReadOnly value while the height-change fields stay
				// editable; for example "True" locks both offsets and "False" unlocks both. Empty
				// data falls through to the base.
				bool locked = Utility.IsTrue(data[0]);
				this.textOffsetLeft.ReadOnly = locked;
				this.textOffsetRight.ReadOnly = locked;
				return;
			}
			base.SetExtraStringData(func, data);
		}
		public override bool Store()
		{
			base.Store();
			// The message is sent even when the base store did not complete; callers learn the
			// outcome only from the return value.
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
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.labelOffsetLeft = new Label();
			this.textOffsetLeft = new DelayTextBox();
			this.labelDeltaLeft = new Label();
			this.textDeltaLeft = new DelayTextBox();
			this.labelOffsetRight = new Label();
			this.textOffsetRight = new DelayTextBox();
			this.labelDeltaRight = new Label();
			this.textDeltaRight = new DelayTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(8, 19);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.TabIndex = 0;
			this.labelFrom.Text = "From";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.UpperCase = false;
			this.textFrom.Location = new Point(120, 16);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(120, 20);
			this.textFrom.TabIndex = 1;
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(8, 45);
			this.labelTo.Name = "labelTo";
			this.labelTo.TabIndex = 2;
			this.labelTo.Text = "To";
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.UpperCase = false;
			this.textTo.Location = new Point(120, 42);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(120, 20);
			this.textTo.TabIndex = 3;
			this.labelOffsetLeft.AutoSize = true;
			this.labelOffsetLeft.Location = new Point(8, 71);
			this.labelOffsetLeft.Name = "labelOffsetLeft";
			this.labelOffsetLeft.TabIndex = 4;
			this.labelOffsetLeft.Text = "Offset Left";
			this.textOffsetLeft.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textOffsetLeft.HideOnEnter = false;
			this.textOffsetLeft.UpperCase = false;
			this.textOffsetLeft.Location = new Point(120, 68);
			this.textOffsetLeft.Name = "textOffsetLeft";
			this.textOffsetLeft.Size = new Size(120, 20);
			this.textOffsetLeft.TabIndex = 5;
			this.labelDeltaLeft.AutoSize = true;
			this.labelDeltaLeft.Location = new Point(8, 97);
			this.labelDeltaLeft.Name = "labelDeltaLeft";
			this.labelDeltaLeft.TabIndex = 6;
			this.labelDeltaLeft.Text = "Height Change Left";
			this.textDeltaLeft.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textDeltaLeft.HideOnEnter = false;
			this.textDeltaLeft.UpperCase = false;
			this.textDeltaLeft.Location = new Point(120, 94);
			this.textDeltaLeft.Name = "textDeltaLeft";
			this.textDeltaLeft.Size = new Size(120, 20);
			this.textDeltaLeft.TabIndex = 7;
			this.labelOffsetRight.AutoSize = true;
			this.labelOffsetRight.Location = new Point(8, 123);
			this.labelOffsetRight.Name = "labelOffsetRight";
			this.labelOffsetRight.TabIndex = 8;
			this.labelOffsetRight.Text = "Offset Right";
			this.textOffsetRight.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textOffsetRight.HideOnEnter = false;
			this.textOffsetRight.UpperCase = false;
			this.textOffsetRight.Location = new Point(120, 120);
			this.textOffsetRight.Name = "textOffsetRight";
			this.textOffsetRight.Size = new Size(120, 20);
			this.textOffsetRight.TabIndex = 9;
			this.labelDeltaRight.AutoSize = true;
			this.labelDeltaRight.Location = new Point(8, 149);
			this.labelDeltaRight.Name = "labelDeltaRight";
			this.labelDeltaRight.TabIndex = 10;
			this.labelDeltaRight.Text = "Height Change Right";
			this.textDeltaRight.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textDeltaRight.HideOnEnter = false;
			this.textDeltaRight.UpperCase = false;
			this.textDeltaRight.Location = new Point(120, 146);
			this.textDeltaRight.Name = "textDeltaRight";
			this.textDeltaRight.Size = new Size(120, 20);
			this.textDeltaRight.TabIndex = 11;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelDeltaRight);
			this.groupBox2.Controls.Add(this.textDeltaRight);
			this.groupBox2.Controls.Add(this.labelOffsetRight);
			this.groupBox2.Controls.Add(this.textOffsetRight);
			this.groupBox2.Controls.Add(this.labelDeltaLeft);
			this.groupBox2.Controls.Add(this.textDeltaLeft);
			this.groupBox2.Controls.Add(this.labelOffsetLeft);
			this.groupBox2.Controls.Add(this.textOffsetLeft);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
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
			base.Name = "FrmOffsetParallelString";
			base.ShowInTaskbar = false;
			this.Text = "Offset Parallel String";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
