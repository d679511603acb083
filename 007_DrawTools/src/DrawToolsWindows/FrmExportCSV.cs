/*
 * Builds a dialog that exports a point selection to CSV. It has a file name, an "open after
 * writing" check box, a point selection and an output layout. On load both combo boxes are filled
 * from their list managers. The current selection is preferred when DefaultToSelected is set;
 * otherwise each box falls back to its first entry. The host reads the two edit fields by index
 * through GetCurrentControl and GetFieldName, the check box through GetExtraData("Open") and the
 * chosen entries through GetListEntity. Store runs the base store first and then sends the
 * "<Store>" data with the id from Dac.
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
	/// Dialog for writing the points of a point selection to a CSV file, in the units picked.
	/// </summary>
	internal class FrmExportCSV : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFileName;
		private TextBox textFileName;
		private CheckBox checkOpen;
		private Label labelSelection;
		private ComboBox comboSelection;
		private Label labelOutput;
		private ComboBox comboOutput;
		private WindowsListPointSelectionEntityManager listSelection;
		private WindowsListCSVViewSelectionManager listOutput;
		public FrmExportCSV(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 58;
			// Two editable fields, matching indexes 1 and 2 in GetCurrentControl and GetFieldName;
			// both counts get the same value.
			base.ControlCountEdit = (base.ControlCountEditInitial = 2);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag stays true for the whole fill-and-select sequence below and is cleared
			// only as the last step of the load.
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listSelection = new WindowsListPointSelectionEntityManager(this.Dac);
			this.listSelection.LoadList("Extras.Standard");
			this.listSelection.LoadListControl(this.comboSelection);
			// The CSV layouts: the tool writes with the layout key each entry holds as its long name.
			this.listOutput = new WindowsListCSVViewSelectionManager();
			this.listOutput.LoadList("");
			this.listOutput.LoadListControl(this.comboOutput);
			// DisplayMember is set after the list is bound, so the box shows each entry's
			// ShortName rather than its default text.
			this.comboOutput.DisplayMember = "ShortName";
			// The selection when the tool found one, else the first entry of each list.
			if (this.DefaultToSelected)
				this.listSelection.SelectItem(this.comboSelection, File_MCD.MC_Constants.LayerCurrentSelectionKey);
			// An index of -1 means SelectItem found no match or DefaultToSelected was false. An
			// empty list stays at -1, so GetListEntity then returns null for that box.
			if (this.comboSelection.SelectedIndex == -1 && this.comboSelection.Items.Count > 0)
				this.comboSelection.SelectedIndex = 0;
			if (this.comboOutput.SelectedIndex == -1 && this.comboOutput.Items.Count > 0)
				this.comboOutput.SelectedIndex = 0;
			// Index 1 is the file name box in GetCurrentControl.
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
			// Any index outside 1 and 2 yields null.
			switch (ix)
			{
			case 1:
				result = this.textFileName;
				break;
			case 2:
				result = this.checkOpen;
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
			case 2:
				result = this.checkOpen.Text;
				break;
			}
			return result;
		}
		public override string GetExtraData(string func)
		{
			switch (func)
			{
			case "Open":
				// The state goes out as the text "true" or "false"; every other key falls through
				// to the base class.
				return this.checkOpen.Checked ? "true" : "false";
			}
			return base.GetExtraData(func);
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			// A null or empty array, or any key but FileName, goes to the base class; only the
			// first element is used.
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "FileName":
					this.textFileName.Text = data[0];
					return;
				}
			}
			base.SetExtraStringData(func, data);
		}
		public override object GetListEntity(string func)
		{
			switch (func)
			{
			case "PointSelection":
				// Returns the list entry object itself, not its text, and null when nothing is
				// selected.
				return this.comboSelection.SelectedItem;
			case "EntityOutputSelection":
				return this.comboOutput.SelectedItem;
			}
			return null;
		}
		public override bool Store()
		{
			// The base store's own return value is ignored. The result is StoreComplete as it
			// stands after the message has been sent.
			base.Store();
			base.SendMessage(74, base.GetData("<Store>"), this.Dac.ControlID);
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
			this.checkOpen = new CheckBox();
			this.labelSelection = new Label();
			this.comboSelection = new ComboBox();
			this.labelOutput = new Label();
			this.comboOutput = new ComboBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelFileName.AutoSize = true;
			this.labelFileName.Location = new Point(8, 19);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.TabIndex = 0;
			this.labelFileName.Text = "File Name";
			this.textFileName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFileName.Location = new Point(120, 16);
			this.textFileName.Name = "textFileName";
			this.textFileName.Size = new Size(120, 20);
			this.textFileName.TabIndex = 1;
			this.checkOpen.AutoSize = true;
			this.checkOpen.Location = new Point(10, 42);
			this.checkOpen.Name = "checkOpen";
			this.checkOpen.TabIndex = 2;
			this.checkOpen.Text = "Open the file when written";
			this.checkOpen.UseVisualStyleBackColor = true;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 69);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 3;
			this.labelSelection.Text = "Selection";
			this.comboSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboSelection.Location = new Point(120, 66);
			this.comboSelection.Name = "comboSelection";
			this.comboSelection.Size = new Size(120, 20);
			this.comboSelection.TabIndex = 4;
			this.labelOutput.AutoSize = true;
			this.labelOutput.Location = new Point(8, 95);
			this.labelOutput.Name = "labelOutput";
			this.labelOutput.TabIndex = 5;
			this.labelOutput.Text = "Output";
			this.comboOutput.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboOutput.Location = new Point(120, 92);
			this.comboOutput.Name = "comboOutput";
			this.comboOutput.Size = new Size(120, 20);
			this.comboOutput.TabIndex = 6;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelOutput);
			this.groupBox2.Controls.Add(this.comboOutput);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.comboSelection);
			this.groupBox2.Controls.Add(this.checkOpen);
			this.groupBox2.Controls.Add(this.labelFileName);
			this.groupBox2.Controls.Add(this.textFileName);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 122);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 125);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Export";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 125);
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
			base.ClientSize = new Size(250, 156);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmExportCSV";
			base.ShowInTaskbar = false;
			this.Text = "Export CSV";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
