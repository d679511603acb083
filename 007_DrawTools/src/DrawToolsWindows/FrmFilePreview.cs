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
	/// Shows the jobs of a folder, or the recent jobs, as pictures to pick one to open.
	/// </summary>
	internal class FrmFilePreview : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFileName;
		private TextBox textFileName;
		private CheckBox checkShowBackups;
		private ListView listViewFiles;
		private ImageList imageListFiles;
		private string path = "";
		private string function = "MRU";
		public FrmFilePreview(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 93;
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
			this.imageListFiles = new ImageList();
			this.imageListFiles.ImageSize = new Size(96, 72);
			this.listViewFiles = new ListView();
			this.listViewFiles.LargeImageList = this.imageListFiles;
			this.listViewFiles.Location = new Point(4, 70);
			this.listViewFiles.Size = new Size(411, 220);
			this.listViewFiles.SelectedIndexChanged += new EventHandler(this.listViewFiles_SelectedIndexChanged);
			base.Controls.Add(this.listViewFiles);
			base.ClientSize = new Size(base.ClientSize.Width, base.ClientSize.Height + 220);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.SetFocus(1);
			base.InternalFlag = false;
			base.SendMessage(74, base.GetData("<FileOpen>"), this.Dac.ControlID);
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
		private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.listViewFiles.SelectedItems.Count > 0)
			{
				this.textFileName.Text = (string)this.listViewFiles.SelectedItems[0].Tag;
			}
		}
		public override string GetExtraData(string func)
		{
			switch (func)
			{
			case "PageSize":
				return "Normal";
			case "ShowBackups":
				return this.checkShowBackups.Checked ? "true" : "false";
			}
			return base.GetExtraData(func);
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "Path":
					this.path = data[0];
					return;
				}
			}
			base.SetExtraStringData(func, data);
		}
		/// <summary>
		/// "GetFunction" gives what to do (MRU lists the recent jobs, Open opens the file picked),
		/// the folder and the file picked.
		/// </summary>
		public override System.Collections.ArrayList GetArrayData(string func)
		{
			if (func == "GetFunction")
			{
				return new System.Collections.ArrayList { this.function, this.path, this.textFileName.Text };
			}
			return base.GetArrayData(func);
		}
		/// <summary>
		/// "Load" gives the pictures of the jobs, each keyed by its file name.
		/// </summary>
		public override void SetArrayData(string func, System.Collections.ArrayList data)
		{
			if (func == "Load" && data != null)
			{
				this.listViewFiles.Items.Clear();
				this.imageListFiles.Images.Clear();
				foreach (object entry in data)
				{
					Base.Images.BitmapObject bitmap = entry as Base.Images.BitmapObject;
					if (bitmap == null)
					{
						continue;
					}
					this.imageListFiles.Images.Add((Image)bitmap.GetBitmap());
					ListViewItem item = new ListViewItem(System.IO.Path.GetFileName(bitmap.Key), this.imageListFiles.Images.Count - 1);
					item.Tag = bitmap.Key;
					this.listViewFiles.Items.Add(item);
				}
				return;
			}
			base.SetArrayData(func, data);
		}
		public override bool Store()
		{
			base.Store();
			this.function = "Open";
			base.SendMessage(74, base.GetData("<FileOpen>"), this.Dac.ControlID);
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
			this.labelFileName = new Label();
			this.textFileName = new TextBox();
			this.checkShowBackups = new CheckBox();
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
			this.textFileName.Size = new Size(290, 20);
			this.textFileName.TabIndex = 1;
			this.checkShowBackups.AutoSize = true;
			this.checkShowBackups.Location = new Point(10, 42);
			this.checkShowBackups.Name = "checkShowBackups";
			this.checkShowBackups.TabIndex = 2;
			this.checkShowBackups.Text = "Show Backups";
			this.checkShowBackups.UseVisualStyleBackColor = true;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.checkShowBackups);
			this.groupBox2.Controls.Add(this.labelFileName);
			this.groupBox2.Controls.Add(this.textFileName);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(411, 70);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(244, 73);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Open";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(328, 73);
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
			base.ClientSize = new Size(420, 104);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmFilePreview";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Open Job";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
