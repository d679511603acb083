/*
 * One dialog serves two tools, chosen by the key given to the constructor: any key other than 69
 * keeps all seven fields, while 69 retitles the form and drops to five. FieldIndex sits between
 * the base's field indices and the controls, so GetCurrentControl and GetFieldName stay in step
 * for both tools. The caller passes the file name and the starting text through
 * SetExtraStringData. Store sends the data and then closes the form with an OK result.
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
	/// Dialog for saving the drawing as a symbol (key 68) or a line type (key 69): its radius,
	/// scale, what it keeps and its text.
	/// </summary>
	internal class FrmSaveSymbol : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelRadius;
		private DelayTextBox textRadius;
		private Label labelScale;
		private TextBox textScale;
		// The four units the tool reads, in its order: metre, international foot, US foot, US chain.
		private RadioButton checkPoints;
		private RadioButton checkLines;
		private RadioButton checkArcs;
		private RadioButton checkText;
		private Label labelSymbolText;
		private TextBox textSymbolText;
		private Label labelFileName;
		public FrmSaveSymbol(DrawAreaControl drawArea, string help, int key) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = key;
			// Seven matches cases 1 to 7 of the two switches, with FieldIndex leaving indices
			// unchanged for any key but 69.
			base.ControlCountEdit = (base.ControlCountEditInitial = 7);
			if (key == 69)
			{
				this.Text = "Save Line Type";
				// A line type reads the radius and the four units, with no scale and no text.
				base.ControlCountEdit = (base.ControlCountEditInitial = 5);
			}
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			// The form texts are applied in the base load; the file name set before it is kept.
			string fileName = this.labelFileName.Text;
			base.MCModalForm_Load(sender, e);
			this.labelFileName.Text = fileName;
			// The constructor's title is replaced here because the base load applies its own
			// texts; the LineType resource text is looked up with the form's name.
			if (base.ToolType == 69)
			{
				this.Text = ResourcesBase.PDN_Resources.GetFormTextString("LineType", this.Name);
			}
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
		/// <summary>
		/// A line type (69) has no scale field: its fields after the radius are the symbol's from
		/// the units on.
		/// </summary>
		private int FieldIndex(int ix)
		{
			// Example for 69: index 1 stays 1 (radius), index 2 becomes 3 (Metre) and index 5
			// becomes 6 (US Chain), so indices 1 to 5 never reach scale or text.
			return (base.ToolType == 69 && ix > 1) ? ix + 1 : ix;
		}
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (this.FieldIndex(ix))
			{
			case 1:
				result = this.textRadius;
				break;
			case 2:
				result = this.textScale;
				break;
			case 3:
				result = this.checkPoints;
				break;
			case 4:
				result = this.checkLines;
				break;
			case 5:
				result = this.checkArcs;
				break;
			case 6:
				result = this.checkText;
				break;
			case 7:
				result = this.textSymbolText;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			string result = "";
			switch (this.FieldIndex(ix))
			{
			case 1:
				result = this.labelRadius.Text;
				break;
			case 2:
				result = this.labelScale.Text;
				break;
			case 3:
				result = this.checkPoints.Text;
				break;
			case 4:
				result = this.checkLines.Text;
				break;
			case 5:
				result = this.checkArcs.Text;
				break;
			case 6:
				result = this.checkText.Text;
				break;
			case 7:
				result = this.labelSymbolText.Text;
				break;
			}
			return result;
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			// For FileName, data[0] goes to the label and an optional data[1] to the text box;
			// null or empty data, or any other func, falls through to the base.
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "FileName":
					this.labelFileName.Text = data[0];
			if (data.Length > 1)
			{
				this.textSymbolText.Text = data[1];
			}
					return;
				}
			}
			base.SetExtraStringData(func, data);
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<Store>"), this.Dac.ControlID);
			// After the data is sent, the form closes itself with an OK result, so one Save ends
			// the dialog; the value returned is still StoreComplete.
			base.DialogResult = DialogResult.OK;
			base.Close();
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
			this.labelRadius = new Label();
			this.textRadius = new DelayTextBox();
			this.labelScale = new Label();
			this.textScale = new TextBox();
			this.checkPoints = new RadioButton();
			this.checkLines = new RadioButton();
			this.checkArcs = new RadioButton();
			this.checkText = new RadioButton();
			this.labelSymbolText = new Label();
			this.textSymbolText = new TextBox();
			this.labelFileName = new Label();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelRadius.AutoSize = true;
			this.labelRadius.Location = new Point(8, 19);
			this.labelRadius.Name = "labelRadius";
			this.labelRadius.TabIndex = 0;
			this.labelRadius.Text = "Radius";
			this.textRadius.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textRadius.HideOnEnter = false;
			this.textRadius.UpperCase = false;
			this.textRadius.Location = new Point(120, 16);
			this.textRadius.Name = "textRadius";
			this.textRadius.Size = new Size(120, 20);
			this.textRadius.TabIndex = 1;
			this.labelScale.AutoSize = true;
			this.labelScale.Location = new Point(8, 45);
			this.labelScale.Name = "labelScale";
			this.labelScale.TabIndex = 2;
			this.labelScale.Text = "Scale";
			this.textScale.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textScale.Location = new Point(120, 42);
			this.textScale.Name = "textScale";
			this.textScale.Size = new Size(120, 20);
			this.textScale.TabIndex = 3;
			this.checkPoints.AutoSize = true;
			this.checkPoints.Location = new Point(10, 68);
			this.checkPoints.Name = "checkPoints";
			this.checkPoints.TabIndex = 4;
			this.checkPoints.Text = "Metre";
			this.checkPoints.UseVisualStyleBackColor = true;
			this.checkLines.AutoSize = true;
			this.checkLines.Location = new Point(10, 92);
			this.checkLines.Name = "checkLines";
			this.checkLines.TabIndex = 5;
			this.checkLines.Text = "International Foot";
			this.checkLines.UseVisualStyleBackColor = true;
			this.checkArcs.AutoSize = true;
			this.checkArcs.Location = new Point(10, 116);
			this.checkArcs.Name = "checkArcs";
			this.checkArcs.TabIndex = 6;
			this.checkArcs.Text = "US Foot";
			this.checkArcs.UseVisualStyleBackColor = true;
			this.checkText.AutoSize = true;
			this.checkText.Location = new Point(10, 140);
			this.checkText.Name = "checkText";
			this.checkText.TabIndex = 7;
			this.checkText.Text = "US Chain";
			this.checkText.UseVisualStyleBackColor = true;
			this.labelSymbolText.AutoSize = true;
			this.labelSymbolText.Location = new Point(8, 167);
			this.labelSymbolText.Name = "labelSymbolText";
			this.labelSymbolText.TabIndex = 8;
			this.labelSymbolText.Text = "Text";
			this.textSymbolText.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textSymbolText.Location = new Point(120, 164);
			this.textSymbolText.Name = "textSymbolText";
			this.textSymbolText.Size = new Size(120, 20);
			this.textSymbolText.TabIndex = 9;
			this.labelFileName.AutoSize = true;
			this.labelFileName.Location = new Point(8, 193);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.TabIndex = 10;
			this.labelFileName.Text = "";
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelFileName);
			this.groupBox2.Controls.Add(this.labelSymbolText);
			this.groupBox2.Controls.Add(this.textSymbolText);
			this.groupBox2.Controls.Add(this.checkText);
			this.groupBox2.Controls.Add(this.checkArcs);
			this.groupBox2.Controls.Add(this.checkLines);
			this.groupBox2.Controls.Add(this.checkPoints);
			this.groupBox2.Controls.Add(this.labelScale);
			this.groupBox2.Controls.Add(this.textScale);
			this.groupBox2.Controls.Add(this.labelRadius);
			this.groupBox2.Controls.Add(this.textRadius);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 218);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 221);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Save";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 221);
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
			base.ClientSize = new Size(250, 252);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmSaveSymbol";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Save Symbol";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
