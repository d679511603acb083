/*
 * Takes an arc's start, end and centre as three inputs. On Query, it sends the form data tagged
 * "<QueryArc>" with message 74 to the draw area's control and leaves the form open. Five read-only
 * boxes without tab stops follow the inputs at indices 4 to 8: chord bearing, chord, layer, radius
 * and arc length. The base form can reach all eight by index, but only the first three count as
 * edit controls.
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
	/// Dialog for the details of an arc given by its start, end and centre points.
	/// </summary>
	internal class FrmQueryArc : MCModalForm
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
		private Label labelChordBearing;
		private TextBox textChordBearing;
		private Label labelChord;
		private TextBox textChord;
		private Label labelLayer;
		private TextBox textLayer;
		private Label labelRadius;
		private TextBox textRadius;
		private Label labelArcLength;
		private TextBox textArcLength;
		public FrmQueryArc(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 30;
			// 3 covers only the DelayTextBox inputs at indices 1 to 3; the read-only boxes at 4 to
			// 8 lie outside it.
			base.ControlCountEdit = (base.ControlCountEditInitial = 3);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag brackets helper setup, the base load and focusing index 1.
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
			// Indices 1 to 3 are the inputs and 4 to 8 the read-only results; any other index
			// yields null.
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
				result = this.textChordBearing;
				break;
			case 5:
				result = this.textChord;
				break;
			case 6:
				result = this.textLayer;
				break;
			case 7:
				result = this.textRadius;
				break;
			case 8:
				result = this.textArcLength;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			string result = "";
			switch (ix)
			{
			// Field names are the label captions, in the same index order as GetCurrentControl,
			// with an empty string outside 1 to 8.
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
				result = this.labelChordBearing.Text;
				break;
			case 5:
				result = this.labelChord.Text;
				break;
			case 6:
				result = this.labelLayer.Text;
				break;
			case 7:
				result = this.labelRadius.Text;
				break;
			case 8:
				result = this.labelArcLength.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			// Base Store runs before the data is fetched and sent. The base's StoreComplete is
			// returned and the form stays open.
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
			this.labelChordBearing = new Label();
			this.textChordBearing = new TextBox();
			this.labelChord = new Label();
			this.textChord = new TextBox();
			this.labelLayer = new Label();
			this.textLayer = new TextBox();
			this.labelRadius = new Label();
			this.textRadius = new TextBox();
			this.labelArcLength = new Label();
			this.textArcLength = new TextBox();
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
			this.labelChordBearing.AutoSize = true;
			this.labelChordBearing.Location = new Point(8, 97);
			this.labelChordBearing.Name = "labelChordBearing";
			this.labelChordBearing.TabIndex = 6;
			this.labelChordBearing.Text = "Chord Bearing";
			this.textChordBearing.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textChordBearing.Location = new Point(120, 94);
			this.textChordBearing.Name = "textChordBearing";
			this.textChordBearing.ReadOnly = true;
			this.textChordBearing.Size = new Size(120, 20);
			this.textChordBearing.TabIndex = 7;
			this.textChordBearing.TabStop = false;
			this.labelChord.AutoSize = true;
			this.labelChord.Location = new Point(8, 123);
			this.labelChord.Name = "labelChord";
			this.labelChord.TabIndex = 8;
			this.labelChord.Text = "Chord";
			this.textChord.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textChord.Location = new Point(120, 120);
			this.textChord.Name = "textChord";
			this.textChord.ReadOnly = true;
			this.textChord.Size = new Size(120, 20);
			this.textChord.TabIndex = 9;
			this.textChord.TabStop = false;
			this.labelLayer.AutoSize = true;
			this.labelLayer.Location = new Point(8, 149);
			this.labelLayer.Name = "labelLayer";
			this.labelLayer.TabIndex = 10;
			this.labelLayer.Text = "Layer";
			this.textLayer.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textLayer.Location = new Point(120, 146);
			this.textLayer.Name = "textLayer";
			this.textLayer.ReadOnly = true;
			this.textLayer.Size = new Size(120, 20);
			this.textLayer.TabIndex = 11;
			this.textLayer.TabStop = false;
			this.labelRadius.AutoSize = true;
			this.labelRadius.Location = new Point(8, 175);
			this.labelRadius.Name = "labelRadius";
			this.labelRadius.TabIndex = 12;
			this.labelRadius.Text = "Radius";
			this.textRadius.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textRadius.Location = new Point(120, 172);
			this.textRadius.Name = "textRadius";
			this.textRadius.ReadOnly = true;
			this.textRadius.Size = new Size(120, 20);
			this.textRadius.TabIndex = 13;
			this.textRadius.TabStop = false;
			this.labelArcLength.AutoSize = true;
			this.labelArcLength.Location = new Point(8, 201);
			this.labelArcLength.Name = "labelArcLength";
			this.labelArcLength.TabIndex = 14;
			this.labelArcLength.Text = "Arc Length";
			this.textArcLength.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textArcLength.Location = new Point(120, 198);
			this.textArcLength.Name = "textArcLength";
			this.textArcLength.ReadOnly = true;
			this.textArcLength.Size = new Size(120, 20);
			this.textArcLength.TabIndex = 15;
			this.textArcLength.TabStop = false;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelCentre);
			this.groupBox2.Controls.Add(this.textCentre);
			this.groupBox2.Controls.Add(this.labelEnd);
			this.groupBox2.Controls.Add(this.textEnd);
			this.groupBox2.Controls.Add(this.labelStart);
			this.groupBox2.Controls.Add(this.textStart);
			this.groupBox2.Controls.Add(this.labelChordBearing);
			this.groupBox2.Controls.Add(this.textChordBearing);
			this.groupBox2.Controls.Add(this.labelChord);
			this.groupBox2.Controls.Add(this.textChord);
			this.groupBox2.Controls.Add(this.labelLayer);
			this.groupBox2.Controls.Add(this.textLayer);
			this.groupBox2.Controls.Add(this.labelRadius);
			this.groupBox2.Controls.Add(this.textRadius);
			this.groupBox2.Controls.Add(this.labelArcLength);
			this.groupBox2.Controls.Add(this.textArcLength);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 228);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 231);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Query";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 231);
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
			base.ClientSize = new Size(250, 262);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmQueryArc";
			base.ShowInTaskbar = false;
			this.Text = "Query Arc";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
