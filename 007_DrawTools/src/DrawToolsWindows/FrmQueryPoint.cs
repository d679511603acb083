/*
 * Lets the user pick a point by number and send the fields either as a query or as a modify, both
 * as message 74 with different tags. The form plugs into its base by index: GetCurrentControl and
 * GetFieldName map the same indices 1 to 8 to the controls and their captions, and
 * ControlCountEdit is set to 8 to match. SetData records the number of the point shown, and
 * GetExtraData(0) hands it back, so a Modify can tell that number apart from the one now typed in
 * Point No.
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
	/// Dialog for looking up a point by number and changing its coordinates, height, contour flag
	/// and code.
	/// </summary>
	internal class FrmQueryPoint : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonModify;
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
		private Label labelLayer;
		/// <summary>
		/// Read-only and out of the tab order, yet still field 7 in GetCurrentControl, so the base
		/// can fill it while the user cannot type in it.
		/// </summary>
		private TextBox textLayer;
		/// <summary>
		/// Number of the point the tool last showed: a Modify with another number in Point No
		/// renumbers this point.
		/// </summary>
		private string queriedPointNo = "";
		private CheckBox checkModify;
		public FrmQueryPoint(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 27;
			// Both counts are 8, the highest index the two switches below handle; a new field
			// needs a case in both and a higher count here.
			base.ControlCountEdit = (base.ControlCountEditInitial = 8);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Index 1 is textPointNo, so the dialog opens on the point number; InternalFlag is
			// cleared only after this.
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
		private void buttonModify_Click(object sender, EventArgs e)
		{
			// Unlike Store, this skips base.Store() and only sends the data gathered under the
			// ModifyPoint tag.
			this.SendMessage(74, base.GetData("<ModifyPoint>"), this.Dac.ControlID);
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
			case 7:
				result = this.textLayer;
				break;
			case 8:
				result = this.checkModify;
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
				result = this.checkContour.Text;
				break;
			case 6:
				result = this.labelCode.Text;
				break;
			case 7:
				result = this.labelLayer.Text;
				break;
			case 8:
				result = this.checkModify.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// Index 0 gives the number of the point shown, which a Modify renumbers to Point No.
		/// </summary>
		public override string GetExtraData(int func)
		{
			if (func == 0)
			{
				return this.queriedPointNo;
			}
			return base.GetExtraData(func);
		}
		public override void SetData(string[] data, int page)
		{
			base.SetData(data, page);
			// The base gets the data first. The number is then taken from data[0] only when that
			// entry exists and is non-empty, so null, empty or missing data keeps the last number,
			// and the text "null" resets it to "".
			if (data != null && data.Length > 0 && !string.IsNullOrEmpty(data[0]))
			{
				this.queriedPointNo = (data[0] == "null") ? "" : data[0];
			}
		}
		public override bool Store()
		{
			base.Store();
			// Query is the AcceptButton, so Enter also lands here; base.Store() runs first, and
			// the result is StoreComplete as read after both calls.
			base.SendMessage(74, base.GetData("<QueryPoint>"), this.Dac.ControlID);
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
			this.buttonModify = new Button();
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
			this.labelLayer = new Label();
			this.textLayer = new TextBox();
			this.checkModify = new CheckBox();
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
			this.labelLayer.AutoSize = true;
			this.labelLayer.Location = new Point(8, 173);
			this.labelLayer.Name = "labelLayer";
			this.labelLayer.TabIndex = 11;
			this.labelLayer.Text = "Layer";
			this.textLayer.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textLayer.Location = new Point(120, 170);
			this.textLayer.Name = "textLayer";
			this.textLayer.ReadOnly = true;
			this.textLayer.Size = new Size(120, 20);
			this.textLayer.TabIndex = 12;
			this.textLayer.TabStop = false;
			this.checkModify.AutoSize = true;
			this.checkModify.Location = new Point(10, 196);
			this.checkModify.Name = "checkModify";
			this.checkModify.TabIndex = 13;
			this.checkModify.Text = "Modify";
			this.checkModify.UseVisualStyleBackColor = true;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.checkModify);
			this.groupBox2.Controls.Add(this.labelLayer);
			this.groupBox2.Controls.Add(this.textLayer);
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
			this.groupBox2.Size = new Size(241, 224);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(6, 227);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Query";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonModify.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonModify.Location = new Point(88, 227);
			this.buttonModify.Name = "buttonModify";
			this.buttonModify.Size = new Size(77, 25);
			this.buttonModify.TabIndex = 2;
			this.buttonModify.Text = "Modify";
			this.buttonModify.UseVisualStyleBackColor = true;
			this.buttonModify.Click += new EventHandler(this.buttonModify_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(168, 227);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(77, 25);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			base.AcceptButton = this.buttonStore;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(250, 258);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonModify);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmQueryPoint";
			base.ShowInTaskbar = false;
			this.Text = "Query Point";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
