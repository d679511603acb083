/*
 * Builds the LandXML export dialog: a description, Parcels and Surfaces check boxes, a file name,
 * a point selection and an object search kind. Load fills the two combo boxes and selects the
 * current selection when DefaultToSelected is set, otherwise the first entry. GetFieldName names
 * six fields, but only three of them have controls in GetCurrentControl. The file name arrives
 * through SetExtraStringData, and the two combo choices go out through GetListEntity. Store
 * follows the same order as the CSV export: base store, then the "<Store>" message.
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
	/// Dialog for writing a point selection, with parcels and surfaces if asked, to a LandXML file.
	/// </summary>
	internal class FrmExportLandXML : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelDescription;
		private TextBox textDescription;
		private CheckBox checkParcels;
		private CheckBox checkSurfaces;
		private Label labelFileName;
		private TextBox textFileName;
		private Label labelSelection;
		private ComboBox comboSelection;
		private Label labelEntities;
		private ComboBox comboEntities;
		private WindowsListPointSelectionEntityManager listSelection;
		private WindowsListViewSelectionManager listEntities;
		public FrmExportLandXML(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 56;
			// Six field indexes, 1 to 6, the same range GetFieldName answers.
			base.ControlCountEdit = (base.ControlCountEditInitial = 6);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listSelection = new WindowsListPointSelectionEntityManager(this.Dac);
			this.listSelection.LoadList("Extras.Standard");
			this.listSelection.LoadListControl(this.comboSelection);
			// The search kinds: the tool hands the key each entry holds as its long name to the range search.
			this.listEntities = new WindowsListViewSelectionManager();
			this.listEntities.LoadList("");
			this.listEntities.LoadListControl(this.comboEntities);
			this.comboEntities.DisplayMember = "ShortName";
			// The selection when the tool found one, else the first entry of each list.
			if (this.DefaultToSelected)
				this.listSelection.SelectItem(this.comboSelection, File_MCD.MC_Constants.LayerCurrentSelectionKey);
			// Falls back to the first entry only when nothing was selected and the list has
			// entries; an empty list leaves -1 and a null list entity.
			if (this.comboSelection.SelectedIndex == -1 && this.comboSelection.Items.Count > 0)
				this.comboSelection.SelectedIndex = 0;
			if (this.comboEntities.SelectedIndex == -1 && this.comboEntities.Items.Count > 0)
				this.comboEntities.SelectedIndex = 0;
			// Focus goes to index 3, the description box, because indexes 1 and 2 have no control
			// in GetCurrentControl.
			this.SetFocus(3);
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
			// The tool reads the description, parcels and surfaces from fields 3, 4 and 6; fields
			// 1, 2 and 5 send their names.
			case 3:
				result = this.textDescription;
				break;
			case 4:
				result = this.checkParcels;
				break;
			case 6:
				result = this.checkSurfaces;
				break;
			}
			// Indexes 1, 2 and 5, and anything outside 1 to 6, yield null. The check box states
			// therefore reach the host only as controls 4 and 6, since this form has no
			// GetExtraData case for them.
			return result;
		}
		public override string GetFieldName(int ix)
		{
			string result = "";
			// Fields with a separate label take that label's text; the two check boxes supply
			// their own caption.
			switch (ix)
			{
			case 1:
				result = this.labelFileName.Text;
				break;
			case 2:
				result = this.labelSelection.Text;
				break;
			case 3:
				result = this.labelDescription.Text;
				break;
			case 4:
				result = this.checkParcels.Text;
				break;
			case 5:
				result = this.labelEntities.Text;
				break;
			case 6:
				result = this.checkSurfaces.Text;
				break;
			}
			return result;
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			// Only the first element of a non-empty array is used; anything else goes to the base
			// class.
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
				return this.comboSelection.SelectedItem;
			// This key differs from the CSV form's "EntityOutputSelection", so callers must use
			// the exact string for each form.
			case "EntitySelection":
				return this.comboEntities.SelectedItem;
			}
			return null;
		}
		public override bool Store()
		{
			// Base store first, then the message; the result is the StoreComplete value read
			// afterwards.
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
			this.labelDescription = new Label();
			this.textDescription = new TextBox();
			this.checkParcels = new CheckBox();
			this.checkSurfaces = new CheckBox();
			this.labelFileName = new Label();
			this.textFileName = new TextBox();
			this.labelSelection = new Label();
			this.comboSelection = new ComboBox();
			this.labelEntities = new Label();
			this.comboEntities = new ComboBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelDescription.AutoSize = true;
			this.labelDescription.Location = new Point(8, 19);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "Description";
			this.textDescription.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textDescription.Location = new Point(120, 16);
			this.textDescription.Name = "textDescription";
			this.textDescription.Size = new Size(120, 20);
			this.textDescription.TabIndex = 1;
			this.checkParcels.AutoSize = true;
			this.checkParcels.Location = new Point(10, 42);
			this.checkParcels.Name = "checkParcels";
			this.checkParcels.TabIndex = 2;
			this.checkParcels.Text = "Parcels";
			this.checkParcels.UseVisualStyleBackColor = true;
			this.checkSurfaces.AutoSize = true;
			this.checkSurfaces.Location = new Point(10, 66);
			this.checkSurfaces.Name = "checkSurfaces";
			this.checkSurfaces.TabIndex = 3;
			this.checkSurfaces.Text = "Surfaces";
			this.checkSurfaces.UseVisualStyleBackColor = true;
			this.labelFileName.AutoSize = true;
			this.labelFileName.Location = new Point(8, 93);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.TabIndex = 4;
			this.labelFileName.Text = "File Name";
			this.textFileName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFileName.Location = new Point(120, 90);
			this.textFileName.Name = "textFileName";
			this.textFileName.Size = new Size(120, 20);
			this.textFileName.TabIndex = 5;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 119);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 6;
			this.labelSelection.Text = "Selection";
			this.comboSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboSelection.Location = new Point(120, 116);
			this.comboSelection.Name = "comboSelection";
			this.comboSelection.Size = new Size(120, 20);
			this.comboSelection.TabIndex = 7;
			this.labelEntities.AutoSize = true;
			this.labelEntities.Location = new Point(8, 145);
			this.labelEntities.Name = "labelEntities";
			this.labelEntities.TabIndex = 8;
			this.labelEntities.Text = "Objects";
			this.comboEntities.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboEntities.Location = new Point(120, 142);
			this.comboEntities.Name = "comboEntities";
			this.comboEntities.Size = new Size(120, 20);
			this.comboEntities.TabIndex = 9;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelEntities);
			this.groupBox2.Controls.Add(this.comboEntities);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.comboSelection);
			this.groupBox2.Controls.Add(this.labelFileName);
			this.groupBox2.Controls.Add(this.textFileName);
			this.groupBox2.Controls.Add(this.checkSurfaces);
			this.groupBox2.Controls.Add(this.checkParcels);
			this.groupBox2.Controls.Add(this.labelDescription);
			this.groupBox2.Controls.Add(this.textDescription);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 172);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 175);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Export";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 175);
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
			base.ClientSize = new Size(250, 206);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmExportLandXML";
			base.ShowInTaskbar = false;
			this.Text = "Export LandXML";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
