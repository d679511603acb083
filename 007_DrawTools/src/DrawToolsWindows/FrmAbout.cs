/*
 * Fills three labels with the product name, version and company name when the form loads. If
 * SetExtraStringData handed over a result array before the load, the non-empty lines of that array
 * replace all three labels. Only the load step reads the array, so it must arrive first. OK closes
 * the form with an OK result.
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
	/// The About box: the program's name, version and build, or the result lines of a merge or
	/// volume (ToolModal "About.Merge", "About.Volume").
	/// </summary>
	internal class FrmAbout : MCModalForm
	{
		private IContainer components;
		private Button buttonOK;
		private GroupBox groupBox2;
		private Label labelProduct;
		private Label labelVersion;
		private Label labelCopyright;
		/// <summary>
		/// Stays null for the plain About box; any non-null array, even an empty one, switches the
		/// load step into result mode.
		/// </summary>
		private string[] results;
		public FrmAbout(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 62;
			base.ControlCountEdit = (base.ControlCountEditInitial = 0);
			base.AllowToolsConfigureMenuButton = false;
			base.CancelToolOnClose = false;
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.labelProduct.Text = ResourcesBase.PDN_Resources.GetString("Application.ProductName");
			this.labelVersion.Text = "Version " + Application.ProductVersion;
			this.labelCopyright.Text = ResourcesBase.PDN_Resources.GetString("Application.CompanyName");
			if (this.results != null)
			{
				// Null and empty lines are dropped before the join, so {"A", "", "B"} shows as two
				// lines. An empty array leaves all three labels blank.
				this.labelProduct.Text = string.Join(Environment.NewLine, Array.FindAll(this.results, line => !string.IsNullOrEmpty(line)));
				this.labelVersion.Text = this.labelCopyright.Text = "";
			}
			this.SetFocus(1);
			base.InternalFlag = false;
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			if (func.StartsWith("CurrentFunction"))
			{
				base.SetCurrentFunction(func);
				this.results = data;
				return;
			}
			base.SetExtraStringData(func, data);
		}
		public override Point GetButtonStoreLocation()
		{
			return base.GetButtonStoreLocation(1, this.buttonOK.Location);
		}
		private void buttonOK_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			base.Close();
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
			this.buttonOK = new Button();
			this.groupBox2 = new GroupBox();
			this.labelProduct = new Label();
			this.labelVersion = new Label();
			this.labelCopyright = new Label();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelProduct.AutoSize = true;
			this.labelProduct.Location = new Point(8, 19);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.TabIndex = 0;
			this.labelProduct.Text = "";
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new Point(8, 43);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.TabIndex = 1;
			this.labelVersion.Text = "";
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Location = new Point(8, 67);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.TabIndex = 2;
			this.labelCopyright.Text = "";
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelCopyright);
			this.groupBox2.Controls.Add(this.labelVersion);
			this.groupBox2.Controls.Add(this.labelProduct);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(311, 92);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonOK.Location = new Point(228, 95);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(77, 25);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			base.AcceptButton = this.buttonOK;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(320, 126);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmAbout";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
