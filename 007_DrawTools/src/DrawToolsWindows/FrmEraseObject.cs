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
	/// Dialog of the erase tool: Erase deletes the objects selected in the drawing.
	/// </summary>
	internal class FrmEraseObject : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelPrompt;
		public FrmEraseObject(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 41;
			base.ControlCountEdit = (base.ControlCountEditInitial = 0);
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
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<Erase>"), this.Dac.ControlID);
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
			this.labelPrompt = new Label();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelPrompt.AutoSize = true;
			this.labelPrompt.Location = new Point(8, 19);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.TabIndex = 0;
			this.labelPrompt.Text = "Select the objects to erase";
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelPrompt);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 44);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 47);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Erase";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 47);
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
			base.ClientSize = new Size(250, 78);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmEraseObject";
			base.ShowInTaskbar = false;
			this.Text = "Erase";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
