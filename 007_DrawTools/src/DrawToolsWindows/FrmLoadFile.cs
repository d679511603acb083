/*
 * Takes one file path, typed or picked with a file dialog, and hands it to the drawing tool. The
 * help text decides the tool type when the form is built. The only edit field is index 1 for both
 * GetCurrentControl and GetFieldName. GetListEntity gives the entered file as a name and path
 * pair. Add sends the stored data to the control and then closes the form.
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
	/// Dialog for adding a line type (key 66) or symbol (key 67) file to the job.
	/// </summary>
	internal class FrmLoadFile : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonBrowse;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFileName;
		private TextBox textFileName;
		public FrmLoadFile(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			// A help text starting with "915" gives tool type 67; any other, including an empty
			// one, gives 66.
			base.ToolType = (help.StartsWith("915") ? 67 : 66);
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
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
		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			this.Browse();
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
				result = this.textFileName;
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
				result = this.labelFileName.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// "Start" gives the file entered (name without extension, full path); "Next" ends the list.
		/// </summary>
		public override object GetListEntity(string func)
		{
			if (func == "Start" && !string.IsNullOrEmpty(this.textFileName.Text))
			{
				// Example: "styles/dash.lin" gives the name "dash" with the full text as path. An
				// empty box gives null even for "Start", and every other func gives null.
				return new ListEntityBase(0, System.IO.Path.GetFileNameWithoutExtension(this.textFileName.Text), this.textFileName.Text);
			}
			return null;
		}
		private void Browse()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				// The box changes only on OK, so cancelling the dialog keeps what was typed; the
				// using block disposes the dialog either way.
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.textFileName.Text = dialog.FileName;
				}
			}
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<Store>"), this.Dac.ControlID);
			// The form closes after sending whatever StoreComplete says; the flag is still
			// returned to the caller.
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
		/// <summary>
		/// Add is the AcceptButton, so Enter runs Store and closes. Cancel is the CancelButton, so
		/// Escape runs Final.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonStore = new Button();
			this.buttonBrowse = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelFileName = new Label();
			this.textFileName = new TextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelFileName.AutoSize = true;
			this.labelFileName.Location = new Point(8, 19);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.TabIndex = 0;
			this.labelFileName.Text = "File";
			this.textFileName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFileName.Location = new Point(120, 16);
			this.textFileName.Name = "textFileName";
			this.textFileName.Size = new Size(210, 20);
			this.textFileName.TabIndex = 1;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelFileName);
			this.groupBox2.Controls.Add(this.textFileName);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(331, 46);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(80, 49);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Add";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonBrowse.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonBrowse.Location = new Point(164, 49);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new Size(77, 25);
			this.buttonBrowse.TabIndex = 2;
			this.buttonBrowse.Text = "Browse...";
			this.buttonBrowse.UseVisualStyleBackColor = true;
			this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(248, 49);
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
			base.ClientSize = new Size(340, 80);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonBrowse);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmLoadFile";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Add File";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
