/*
 * Shows one tip in a read-only rich text box with a single check box for showing tips at startup,
 * which is the only numbered field. The host sends the tip and its settings as a string array
 * through SetExtraStringData. OK stores the check box state and closes the dialog; there is no
 * cancel button.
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
	/// Shows a tip on starting, with the choice of tips at the next start.
	/// </summary>
	internal class FrmTipOfTheDay : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private GroupBox groupBox2;
		private CheckBox checkStartupTips;
		private RichTextBox richTextTip;
		public FrmTipOfTheDay(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 62;
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
			base.CancelToolOnClose = false;
			// Set here, after InitializeComponent, so the user can scroll and select the tip but
			// not edit it.
			this.richTextTip.ReadOnly = true;
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Focus goes to field 1, the startup check box, not to the tip text.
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
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.checkStartupTips;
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
				result = this.checkStartupTips.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// The data holds the tip, the days left and whether tips show at startup.
		/// </summary>
		public override void SetExtraStringData(string func, string[] data)
		{
			// Any func is accepted when at least three strings arrive: data[0] becomes the tip
			// text and data[2] sets the check box, while data[1] is not read here. Null or fewer
			// strings go to the base.
			if (data != null && data.Length > 2)
			{
				this.richTextTip.Text = data[0];
				this.checkStartupTips.Checked = Utility.IsTrue(data[2]);
				return;
			}
			base.SetExtraStringData(func, data);
		}
		public override bool Store()
		{
			// Same store order as the other dialogs: base store, send GetData("<Store>"), then
			// close with OK.
			base.Store();
			base.SendMessage(74, base.GetData("<Store>"), this.Dac.ControlID);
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
			this.groupBox2 = new GroupBox();
			this.checkStartupTips = new CheckBox();
			this.richTextTip = new RichTextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.checkStartupTips.AutoSize = true;
			this.checkStartupTips.Location = new Point(10, 16);
			this.checkStartupTips.Name = "checkStartupTips";
			this.checkStartupTips.TabIndex = 0;
			this.checkStartupTips.Text = "Show tips at startup";
			this.checkStartupTips.UseVisualStyleBackColor = true;
			this.richTextTip.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.richTextTip.Location = new Point(8, 40);
			this.richTextTip.Name = "richTextTip";
			this.richTextTip.Size = new Size(334, 150);
			this.richTextTip.TabIndex = 1;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.richTextTip);
			this.groupBox2.Controls.Add(this.checkStartupTips);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(351, 200);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(268, 203);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			base.AcceptButton = this.buttonStore;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(360, 234);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmTipOfTheDay";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Tip of the Day";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
