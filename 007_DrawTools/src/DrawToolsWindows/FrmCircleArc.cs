/*
 * Modal tool dialog with two text fields, centre and radius, which the base form reads by index
 * through GetCurrentControl and GetFieldName. Store sends base.GetData("<NewArc>") as message 74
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
	/// Dialog for a circle from its centre point and radius.
	/// </summary>
	internal class FrmCircleArc : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelCentre;
		private DelayTextBox textCentre;
		private Label labelRadius;
		private DelayTextBox textRadius;
		public FrmCircleArc(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 16;
			// Two edit positions, matching indices 1 and 2 in GetCurrentControl and GetFieldName.
			base.ControlCountEdit = (base.ControlCountEditInitial = 2);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Index 1 is the one GetCurrentControl maps to textCentre.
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
				result = this.textCentre;
				break;
			case 2:
				result = this.textRadius;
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
				result = this.labelCentre.Text;
				break;
			case 2:
				result = this.labelRadius.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<NewArc>"), this.Dac.ControlID);
			// Store does not close the form here, unlike the settings dialog, which closes on
			// success.
			return base.StoreComplete;
		}
		/// <summary>
		/// The designer container is released only on an explicit dispose and only when it exists;
		/// then the base form disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Enter clicks Store through AcceptButton, and Escape clicks Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonStore = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelCentre = new Label();
			this.textCentre = new DelayTextBox();
			this.labelRadius = new Label();
			this.textRadius = new DelayTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelCentre.AutoSize = true;
			this.labelCentre.Location = new Point(8, 19);
			this.labelCentre.Name = "labelCentre";
			this.labelCentre.TabIndex = 0;
			this.labelCentre.Text = "Centre";
			this.textCentre.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textCentre.HideOnEnter = false;
			this.textCentre.UpperCase = false;
			this.textCentre.Location = new Point(120, 16);
			this.textCentre.Name = "textCentre";
			this.textCentre.Size = new Size(120, 20);
			this.textCentre.TabIndex = 1;
			this.labelRadius.AutoSize = true;
			this.labelRadius.Location = new Point(8, 45);
			this.labelRadius.Name = "labelRadius";
			this.labelRadius.TabIndex = 2;
			this.labelRadius.Text = "Radius";
			this.textRadius.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textRadius.HideOnEnter = false;
			this.textRadius.UpperCase = false;
			this.textRadius.Location = new Point(120, 42);
			this.textRadius.Name = "textRadius";
			this.textRadius.Size = new Size(120, 20);
			this.textRadius.TabIndex = 3;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelRadius);
			this.groupBox2.Controls.Add(this.textRadius);
			this.groupBox2.Controls.Add(this.labelCentre);
			this.groupBox2.Controls.Add(this.textCentre);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 72);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 75);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 75);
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
			base.ClientSize = new Size(250, 106);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmCircleArc";
			base.ShowInTaskbar = false;
			this.Text = "Circle";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
