/*
 * Hosts a modal tool dialog (tool type 28) where the user enters From and To points. Query calls
 * base.Store and then sends message 74 to the draw area's control, with the form data tagged
 * "<QueryLine>". The base reaches the five boxes by index through GetCurrentControl and
 * GetFieldName. The Bearing, Distance and Layers boxes are read-only and skipped by Tab.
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
	/// Dialog for the bearing and distance of the line between two points.
	/// </summary>
	internal class FrmQueryLine : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private Label labelBearing;
		private TextBox textBearing;
		private Label labelDistance;
		private TextBox textDistance;
		private Label labelLayers;
		private TextBox textLayers;
		public FrmQueryLine(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 28;
			// Both values are 5, the same as the number of boxes GetCurrentControl maps.
			base.ControlCountEdit = (base.ControlCountEditInitial = 5);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag is held true during setup, the base load and moving focus to index 1
			// (From), and is then cleared.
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
			// Indexes 1 and 2 are the inputs and 3 to 5 the read-only results; any other index
			// gives null.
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
				result = this.textBearing;
				break;
			case 4:
				result = this.textDistance;
				break;
			case 5:
				result = this.textLayers;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			// Keep in step with GetCurrentControl; an unknown index gives an empty string.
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
				result = this.labelBearing.Text;
				break;
			case 4:
				result = this.labelDistance.Text;
				break;
			case 5:
				result = this.labelLayers.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			// The message goes out whatever base.Store returned, and the result is StoreComplete.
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
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.labelBearing = new Label();
			this.textBearing = new TextBox();
			this.labelDistance = new Label();
			this.textDistance = new TextBox();
			this.labelLayers = new Label();
			this.textLayers = new TextBox();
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
			this.labelBearing.AutoSize = true;
			this.labelBearing.Location = new Point(8, 71);
			this.labelBearing.Name = "labelBearing";
			this.labelBearing.TabIndex = 4;
			this.labelBearing.Text = "Bearing";
			this.textBearing.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textBearing.Location = new Point(120, 68);
			this.textBearing.Name = "textBearing";
			this.textBearing.ReadOnly = true;
			this.textBearing.Size = new Size(120, 20);
			this.textBearing.TabIndex = 5;
			this.textBearing.TabStop = false;
			this.labelDistance.AutoSize = true;
			this.labelDistance.Location = new Point(8, 97);
			this.labelDistance.Name = "labelDistance";
			this.labelDistance.TabIndex = 6;
			this.labelDistance.Text = "Distance";
			this.textDistance.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textDistance.Location = new Point(120, 94);
			this.textDistance.Name = "textDistance";
			this.textDistance.ReadOnly = true;
			this.textDistance.Size = new Size(120, 20);
			this.textDistance.TabIndex = 7;
			this.textDistance.TabStop = false;
			this.labelLayers.AutoSize = true;
			this.labelLayers.Location = new Point(8, 123);
			this.labelLayers.Name = "labelLayers";
			this.labelLayers.TabIndex = 8;
			this.labelLayers.Text = "Layers";
			this.textLayers.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textLayers.Location = new Point(120, 120);
			this.textLayers.Name = "textLayers";
			this.textLayers.ReadOnly = true;
			this.textLayers.Size = new Size(120, 20);
			this.textLayers.TabIndex = 9;
			this.textLayers.TabStop = false;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Controls.Add(this.labelBearing);
			this.groupBox2.Controls.Add(this.textBearing);
			this.groupBox2.Controls.Add(this.labelDistance);
			this.groupBox2.Controls.Add(this.textDistance);
			this.groupBox2.Controls.Add(this.labelLayers);
			this.groupBox2.Controls.Add(this.textLayers);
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
			this.buttonStore.Text = "Query";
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
			base.Name = "FrmQueryLine";
			base.ShowInTaskbar = false;
			this.Text = "Query Line";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
