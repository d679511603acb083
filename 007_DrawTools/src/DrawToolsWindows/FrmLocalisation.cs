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
	/// Dialog for a localisation: the common points of two coordinate systems, the function to fit,
	/// and the results of the fit.
	/// </summary>
	internal class FrmLocalisation : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelName;
		private TextBox textName;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private Label labelFunction;
		private TextBox textFunction;
		private CheckBox checkUnityScale;
		private RichTextBox richTextResults;
		public FrmLocalisation(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 34;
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
				result = this.textName;
				break;
			case 2:
				result = this.textFrom;
				break;
			case 3:
				result = this.textTo;
				break;
			case 4:
				result = this.textFunction;
				break;
			case 5:
				result = this.checkUnityScale;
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
				result = this.labelName.Text;
				break;
			case 2:
				result = this.labelFrom.Text;
				break;
			case 3:
				result = this.labelTo.Text;
				break;
			case 4:
				result = this.labelFunction.Text;
				break;
			case 5:
				result = this.checkUnityScale.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<StoreNew>"), this.Dac.ControlID);
			return base.StoreComplete;
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "LoadResults":
					this.richTextResults.Text = string.Join(Environment.NewLine, data);
					return;
				case "ShowCalculations":
					this.richTextResults.AppendText(Environment.NewLine + string.Join(Environment.NewLine, data));
					return;
				}
			}
			base.SetExtraStringData(func, data);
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
			this.labelName = new Label();
			this.textName = new TextBox();
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.labelFunction = new Label();
			this.textFunction = new TextBox();
			this.checkUnityScale = new CheckBox();
			this.richTextResults = new RichTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(8, 19);
			this.labelName.Name = "labelName";
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Name";
			this.textName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textName.Location = new Point(120, 16);
			this.textName.Name = "textName";
			this.textName.Size = new Size(170, 20);
			this.textName.TabIndex = 1;
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(8, 45);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.TabIndex = 2;
			this.labelFrom.Text = "Point 1";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.UpperCase = false;
			this.textFrom.Location = new Point(120, 42);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(170, 20);
			this.textFrom.TabIndex = 3;
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(8, 71);
			this.labelTo.Name = "labelTo";
			this.labelTo.TabIndex = 4;
			this.labelTo.Text = "Point 2";
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.UpperCase = false;
			this.textTo.Location = new Point(120, 68);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(170, 20);
			this.textTo.TabIndex = 5;
			this.labelFunction.AutoSize = true;
			this.labelFunction.Location = new Point(8, 97);
			this.labelFunction.Name = "labelFunction";
			this.labelFunction.TabIndex = 6;
			this.labelFunction.Text = "Function";
			this.textFunction.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFunction.Location = new Point(120, 94);
			this.textFunction.Name = "textFunction";
			this.textFunction.Size = new Size(170, 20);
			this.textFunction.TabIndex = 7;
			this.checkUnityScale.AutoSize = true;
			this.checkUnityScale.Location = new Point(10, 120);
			this.checkUnityScale.Name = "checkUnityScale";
			this.checkUnityScale.TabIndex = 8;
			this.checkUnityScale.Text = "Unity Scale";
			this.checkUnityScale.UseVisualStyleBackColor = true;
			this.richTextResults.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.richTextResults.Location = new Point(8, 144);
			this.richTextResults.Name = "richTextResults";
			this.richTextResults.Size = new Size(274, 150);
			this.richTextResults.TabIndex = 9;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.richTextResults);
			this.groupBox2.Controls.Add(this.checkUnityScale);
			this.groupBox2.Controls.Add(this.labelFunction);
			this.groupBox2.Controls.Add(this.textFunction);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Controls.Add(this.labelName);
			this.groupBox2.Controls.Add(this.textName);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(291, 304);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(124, 307);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(208, 307);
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
			base.ClientSize = new Size(300, 338);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmLocalisation";
			base.ShowInTaskbar = false;
			this.Text = "Localisation";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
