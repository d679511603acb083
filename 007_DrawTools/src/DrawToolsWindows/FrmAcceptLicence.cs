/*
 * Asks the user to accept the licence conditions and reports the choice only through the dialog
 * result: Yes for the education button, No for the Accept button and Cancel for the cancel button.
 * The licence text comes from the resource string when that is non-empty; otherwise the
 * constructor's fixed text stays. No AcceptButton or CancelButton is assigned, so the result comes
 * only from the three buttons or from closing the window.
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
	/// Shown at start when the machine holds no valid licence key: the user accepts the conditions
	/// for education (Yes, the school menu), accepts them for other use (No) or cancels, which
	/// closes the program. It makes no key and unlocks nothing.
	/// </summary>
	internal class FrmAcceptLicence : MCModalForm
	{
		private IContainer components;
		private Button buttonEducation;
		private Button buttonAccept;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private RichTextBox richTextLicence;
		public FrmAcceptLicence(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 62;
			base.ControlCountEdit = (base.ControlCountEditInitial = 0);
			base.AllowToolsConfigureMenuButton = false;
			base.CancelToolOnClose = false;
			// The box is read-only, and this text is only the fallback the load step may replace.
			this.richTextLicence.ReadOnly = true;
			this.richTextLicence.Text = "This program is licensed for use on this computer under the conditions of its licence. Accept for Education to use it for teaching and study; Accept to use it under the commercial conditions; Cancel closes the program.";
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			string text = ResourcesBase.PDN_Resources.GetString("FrmAcceptLicence.Licence.Text");
			// A null or empty resource keeps the constructor's text rather than blanking the box.
			if (!string.IsNullOrEmpty(text))
			{
				this.richTextLicence.Text = text;
			}
			this.SetFocus(1);
			base.InternalFlag = false;
		}
		public override Point GetButtonStoreLocation()
		{
			return base.GetButtonStoreLocation(1, this.buttonEducation.Location);
		}
		private void buttonEducation_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Yes;
			base.Close();
		}
		private void buttonAccept_Click(object sender, EventArgs e)
		{
			// The plain Accept button returns No rather than OK, so a caller must tell it apart
			// from Yes and Cancel.
			base.DialogResult = DialogResult.No;
			base.Close();
		}
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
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
			this.buttonEducation = new Button();
			this.buttonAccept = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.richTextLicence = new RichTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.richTextLicence.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.richTextLicence.Location = new Point(8, 16);
			this.richTextLicence.Name = "richTextLicence";
			this.richTextLicence.Size = new Size(434, 150);
			this.richTextLicence.TabIndex = 0;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.richTextLicence);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(451, 176);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonEducation.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonEducation.Location = new Point(41, 179);
			this.buttonEducation.Name = "buttonEducation";
			this.buttonEducation.Size = new Size(130, 25);
			this.buttonEducation.TabIndex = 1;
			this.buttonEducation.Text = "Accept for Education";
			this.buttonEducation.UseVisualStyleBackColor = true;
			this.buttonEducation.Click += new EventHandler(this.buttonEducation_Click);
			this.buttonAccept.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonAccept.Location = new Point(178, 179);
			this.buttonAccept.Name = "buttonAccept";
			this.buttonAccept.Size = new Size(130, 25);
			this.buttonAccept.TabIndex = 2;
			this.buttonAccept.Text = "Accept";
			this.buttonAccept.UseVisualStyleBackColor = true;
			this.buttonAccept.Click += new EventHandler(this.buttonAccept_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.Location = new Point(315, 179);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(130, 25);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(460, 210);
			base.Controls.Add(this.buttonEducation);
			base.Controls.Add(this.buttonAccept);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmAcceptLicence";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Licence";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
