/*
 * Drives an open-job picker by repeated requests: every request sends the "<FileOpen>" data.
 * GetArrayData("GetFunction") exposes the current function, folder and chosen file. The function
 * starts as MRU and is sent once on load. The Data, Other, Previous and Next buttons set the
 * function (and the folder where needed) before sending again, and Store sets it to Open and
 * closes the form. Pictures arrive through SetArrayData("Load"), which rebuilds the thumbnail
 * list, and picking a thumbnail copies its key into the file name box.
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
	/// Shows the jobs of a folder, a page at a time, or the recent jobs, as pictures to pick one to
	/// open.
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
		private Label labelPageSize;
		private ComboBox comboPageSize;
		private Button buttonData;
		private Button buttonOther;
		private Button buttonPrevious;
		private Button buttonNext;
		private ListView listViewFiles;
		private ImageList imageListFiles;
		/// <summary>
		/// Folder currently listed. SetExtraStringData("Path") seeds it together with dataPath, and
		/// the Other picker replaces it.
		/// </summary>
		private string path = "";
		/// <summary>
		/// Folder the Data button returns to; only SetExtraStringData sets it, so it stays empty
		/// until Path arrives.
		/// </summary>
		private string dataPath = "";
		/// <summary>
		/// Starts as MRU, so the request sent on load carries MRU; later it holds Data, Other,
		/// Previous, Next or Open.
		/// </summary>
		private string function = "MRU";
		public FrmFilePreview(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 93;
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
			// The image list scales every added picture to 96 by 72.
			this.imageListFiles = new ImageList();
			this.imageListFiles.ImageSize = new Size(96, 72);
			this.listViewFiles = new ListView();
			this.listViewFiles.LargeImageList = this.imageListFiles;
			this.listViewFiles.Location = new Point(4, 70);
			this.listViewFiles.Size = new Size(411, 220);
			this.listViewFiles.SelectedIndexChanged += new EventHandler(this.listViewFiles_SelectedIndexChanged);
			base.Controls.Add(this.listViewFiles);
			// The form grows by the list's 220 px height. The bottom-anchored buttons move from y
			// 73 to 293, below the list spanning y 70 to 290; the group box is not bottom-anchored
			// and keeps its size.
			base.ClientSize = new Size(base.ClientSize.Width, base.ClientSize.Height + 220);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.SetFocus(1);
			base.InternalFlag = false;
			// Sent only after the base load and focus are done, with the function still at MRU.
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
		/// <summary>
		/// Lists a page of the folder's jobs: "Data" and "Other" start the folder, "Next" and
		/// "Previous" page through it.
		/// </summary>
		private void ShowFolder(string function)
		{
			// The field is set before sending, so a GetFunction query made during the request sees
			// the new value; the parameter shadows the field name.
			this.function = function;
			base.SendMessage(74, base.GetData("<FileOpen>"), this.Dac.ControlID);
		}
		private void buttonData_Click(object sender, EventArgs e)
		{
			// Resets any folder chosen through Other back to the data folder.
			this.path = this.dataPath;
			this.ShowFolder("Data");
		}
		private void buttonOther_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				// The picker opens at the current folder; on cancel nothing changes and nothing is
				// sent.
				dialog.SelectedPath = this.path;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.path = dialog.SelectedPath;
					this.ShowFolder("Other");
				}
			}
		}
		private void buttonPrevious_Click(object sender, EventArgs e)
		{
			this.ShowFolder("Previous");
		}
		private void buttonNext_Click(object sender, EventArgs e)
		{
			this.ShowFolder("Next");
		}
		private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.listViewFiles.SelectedItems.Count > 0)
			{
				// The item shows only the file name, while Tag holds the full key; for example, a
				// key of folder\job.ext shows as job.ext. Clearing the selection leaves the text
				// as it was.
				this.textFileName.Text = (string)this.listViewFiles.SelectedItems[0].Tag;
			}
		}
		public override string GetExtraData(string func)
		{
			switch (func)
			{
			case "PageSize":
				// 0, 1 and 2 are pages of 5, 10 and 20 jobs; All gives every job.
				return this.comboPageSize.SelectedIndex.ToString();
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
					this.path = this.dataPath = data[0];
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
				// The order is fixed: function, folder, file name.
				return new System.Collections.ArrayList { this.function, this.path, this.textFileName.Text };
			}
			return base.GetArrayData(func);
		}
		/// <summary>
		/// "Load" gives the pictures of the jobs, each keyed by its file name.
		/// </summary>
		public override void SetArrayData(string func, System.Collections.ArrayList data)
		{
			// A null list or any other key goes to the base class.
			if (func == "Load" && data != null)
			{
				// Both are cleared together, so image indexes restart at 0 and stay in step with
				// the items.
				this.listViewFiles.Items.Clear();
				this.imageListFiles.Images.Clear();
				foreach (object entry in data)
				{
					Base.Images.BitmapObject bitmap = entry as Base.Images.BitmapObject;
					// Entries that are not pictures are skipped without adding an image, so
					// indexes stay aligned.
					if (bitmap == null)
					{
						continue;
					}
					this.imageListFiles.Images.Add((Image)bitmap.GetBitmap());
					// Count - 1 is the index of the image just added.
					ListViewItem item = new ListViewItem(System.IO.Path.GetFileName(bitmap.Key), this.imageListFiles.Images.Count - 1);
					item.Tag = bitmap.Key;
					this.listViewFiles.Items.Add(item);
				}
				// Paging goes on in the folder listed; the recent jobs come as one list.
				this.buttonPrevious.Enabled = this.buttonNext.Enabled = this.function != "MRU";
				return;
			}
			base.SetArrayData(func, data);
		}
		public override bool Store()
		{
			base.Store();
			// Set before sending, so the request reports Open with the folder and file name box as
			// they stand.
			this.function = "Open";
			base.SendMessage(74, base.GetData("<FileOpen>"), this.Dac.ControlID);
			// The form closes with OK whatever the request did; the result returned is
			// StoreComplete read after the close.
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
			this.labelPageSize = new Label();
			this.comboPageSize = new ComboBox();
			this.buttonData = new Button();
			this.buttonOther = new Button();
			this.buttonPrevious = new Button();
			this.buttonNext = new Button();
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
			this.labelPageSize.AutoSize = true;
			this.labelPageSize.Location = new Point(120, 45);
			this.labelPageSize.Name = "labelPageSize";
			this.labelPageSize.TabIndex = 3;
			this.labelPageSize.Text = "Page Size";
			this.comboPageSize.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboPageSize.Items.AddRange(new object[] { "5", "10", "20", "All" });
			this.comboPageSize.Location = new Point(180, 41);
			this.comboPageSize.Name = "comboPageSize";
			this.comboPageSize.Size = new Size(50, 21);
			this.comboPageSize.SelectedIndex = 1;
			this.comboPageSize.TabIndex = 4;
			this.buttonData.Location = new Point(236, 40);
			this.buttonData.Name = "buttonData";
			this.buttonData.Size = new Size(40, 23);
			this.buttonData.TabIndex = 5;
			this.buttonData.Text = "Data";
			this.buttonData.UseVisualStyleBackColor = true;
			this.buttonData.Click += new EventHandler(this.buttonData_Click);
			this.buttonOther.Location = new Point(278, 40);
			this.buttonOther.Name = "buttonOther";
			this.buttonOther.Size = new Size(52, 23);
			this.buttonOther.TabIndex = 6;
			this.buttonOther.Text = "Other...";
			this.buttonOther.UseVisualStyleBackColor = true;
			this.buttonOther.Click += new EventHandler(this.buttonOther_Click);
			this.buttonPrevious.Enabled = false;
			this.buttonPrevious.Location = new Point(332, 40);
			this.buttonPrevious.Name = "buttonPrevious";
			this.buttonPrevious.Size = new Size(36, 23);
			this.buttonPrevious.TabIndex = 7;
			this.buttonPrevious.Text = "<";
			this.buttonPrevious.UseVisualStyleBackColor = true;
			this.buttonPrevious.Click += new EventHandler(this.buttonPrevious_Click);
			this.buttonNext.Enabled = false;
			this.buttonNext.Location = new Point(370, 40);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new Size(36, 23);
			this.buttonNext.TabIndex = 8;
			this.buttonNext.Text = ">";
			this.buttonNext.UseVisualStyleBackColor = true;
			this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.checkShowBackups);
			this.groupBox2.Controls.Add(this.labelPageSize);
			this.groupBox2.Controls.Add(this.comboPageSize);
			this.groupBox2.Controls.Add(this.buttonData);
			this.groupBox2.Controls.Add(this.buttonOther);
			this.groupBox2.Controls.Add(this.buttonPrevious);
			this.groupBox2.Controls.Add(this.buttonNext);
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
