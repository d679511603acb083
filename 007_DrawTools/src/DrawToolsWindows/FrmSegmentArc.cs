/*
 * Collects the start, end and centre of an arc plus a distance and a number of portions, then
 * sends them under the NewPoint tag. The base reads the five fields by index, which
 * GetCurrentControl and GetFieldName map in the tab order. Loading sets focus to index 1, which is
 * the Start field.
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
	/// Dialog for points along an arc, at a distance apart or in a number of equal portions.
	/// </summary>
	internal class FrmSegmentArc : MCModalForm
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
		private Label labelDistance;
		private DelayTextBox textDistance;
		private Label labelPortions;
		private DelayTextBox textPortions;
		public FrmSegmentArc(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 17;
			// Five is the highest index the two switches handle; both must grow along with this
			// count for any new field.
			base.ControlCountEdit = (base.ControlCountEditInitial = 5);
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
				result = this.textStart;
				break;
			case 2:
				result = this.textEnd;
				break;
			case 3:
				result = this.textCentre;
				break;
			case 4:
				result = this.textDistance;
				break;
			case 5:
				result = this.textPortions;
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
				result = this.labelStart.Text;
				break;
			case 2:
				result = this.labelEnd.Text;
				break;
			case 3:
				result = this.labelCentre.Text;
				break;
			case 4:
				result = this.labelDistance.Text;
				break;
			case 5:
				result = this.labelPortions.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			base.Store();
			// base.Store() runs before the data goes out under the NewPoint tag, and the result is
			// StoreComplete read after both; Enter also reaches here because buttonStore is the
			// AcceptButton.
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
		/// <summary>
		/// Cancel has DialogResult.Cancel and is also the form's CancelButton, so Esc clicks it and
		/// its handler calls Final.
		/// </summary>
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
			this.labelDistance = new Label();
			this.textDistance = new DelayTextBox();
			this.labelPortions = new Label();
			this.textPortions = new DelayTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelStart.AutoSize = true;
			this.labelStart.Location = new Point(8, 19);
			this.labelStart.Name = "labelStart";
			this.labelStart.TabIndex = 0;
			this.labelStart.Text = "Start";
			this.textStart.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textStart.HideOnEnter = false;
			this.textStart.UpperCase = false;
			this.textStart.Location = new Point(120, 16);
			this.textStart.Name = "textStart";
			this.textStart.Size = new Size(120, 20);
			this.textStart.TabIndex = 1;
			this.labelEnd.AutoSize = true;
			this.labelEnd.Location = new Point(8, 45);
			this.labelEnd.Name = "labelEnd";
			this.labelEnd.TabIndex = 2;
			this.labelEnd.Text = "End";
			this.textEnd.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textEnd.HideOnEnter = false;
			this.textEnd.UpperCase = false;
			this.textEnd.Location = new Point(120, 42);
			this.textEnd.Name = "textEnd";
			this.textEnd.Size = new Size(120, 20);
			this.textEnd.TabIndex = 3;
			this.labelCentre.AutoSize = true;
			this.labelCentre.Location = new Point(8, 71);
			this.labelCentre.Name = "labelCentre";
			this.labelCentre.TabIndex = 4;
			this.labelCentre.Text = "Centre";
			this.textCentre.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textCentre.HideOnEnter = false;
			this.textCentre.UpperCase = false;
			this.textCentre.Location = new Point(120, 68);
			this.textCentre.Name = "textCentre";
			this.textCentre.Size = new Size(120, 20);
			this.textCentre.TabIndex = 5;
			this.labelDistance.AutoSize = true;
			this.labelDistance.Location = new Point(8, 97);
			this.labelDistance.Name = "labelDistance";
			this.labelDistance.TabIndex = 6;
			this.labelDistance.Text = "Distance";
			this.textDistance.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textDistance.HideOnEnter = false;
			this.textDistance.UpperCase = false;
			this.textDistance.Location = new Point(120, 94);
			this.textDistance.Name = "textDistance";
			this.textDistance.Size = new Size(120, 20);
			this.textDistance.TabIndex = 7;
			this.labelPortions.AutoSize = true;
			this.labelPortions.Location = new Point(8, 123);
			this.labelPortions.Name = "labelPortions";
			this.labelPortions.TabIndex = 8;
			this.labelPortions.Text = "Portions";
			this.textPortions.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textPortions.HideOnEnter = false;
			this.textPortions.UpperCase = false;
			this.textPortions.Location = new Point(120, 120);
			this.textPortions.Name = "textPortions";
			this.textPortions.Size = new Size(120, 20);
			this.textPortions.TabIndex = 9;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelPortions);
			this.groupBox2.Controls.Add(this.textPortions);
			this.groupBox2.Controls.Add(this.labelDistance);
			this.groupBox2.Controls.Add(this.textDistance);
			this.groupBox2.Controls.Add(this.labelCentre);
			this.groupBox2.Controls.Add(this.textCentre);
			this.groupBox2.Controls.Add(this.labelEnd);
			this.groupBox2.Controls.Add(this.textEnd);
			this.groupBox2.Controls.Add(this.labelStart);
			this.groupBox2.Controls.Add(this.textStart);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 150);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 153);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 153);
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
			base.ClientSize = new Size(250, 184);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmSegmentArc";
			base.ShowInTaskbar = false;
			this.Text = "Segment Arc";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
