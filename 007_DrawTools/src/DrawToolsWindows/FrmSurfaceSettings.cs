/*
 * Edits the contour settings of a surface through six numbered fields: two interval text boxes and
 * four check boxes. A boundary point selection combo sits outside the numbering. The base form
 * reaches the fields by index through GetCurrentControl and GetFieldName. The host pushes the
 * surface name and whether storing is allowed through SetExtraStringData, and pulls the chosen
 * boundary through GetListEntity. Storing gathers the fields, sends them to the draw area control
 * and closes the dialog with OK.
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
	/// Dialog for the contour settings of the job surface: the minor and major intervals, what is
	/// shown, and the boundary selection.
	/// </summary>
	internal class FrmSurfaceSettings : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelMinor;
		private DelayTextBox textMinor;
		private Label labelMajor;
		private DelayTextBox textMajor;
		private CheckBox checkContours;
		private CheckBox checkTriangles;
		private CheckBox checkLabels;
		private CheckBox checkBoundary;
		private Label labelSelection;
		private ComboBox comboSelection;
		private Label labelSurface;
		private WindowsListPointSelectionEntityManager listSelection;
		public FrmSurfaceSettings(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 72;
			// Six matches the indexes 1 to 6 handled by GetCurrentControl and GetFieldName.
			base.ControlCountEdit = (base.ControlCountEditInitial = 6);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag stays true for the whole load, including the filling of the boundary
			// list, and is cleared only at the end.
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Built after the base load and given Dac, it fills comboSelection from the
			// "Extras.Standard" list; the combo is not a numbered field, and its value is read
			// through GetListEntity.
			this.listSelection = new WindowsListPointSelectionEntityManager(this.Dac);
			this.listSelection.LoadList("Extras.Standard");
			this.listSelection.LoadListControl(this.comboSelection);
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
		/// <summary>
		/// Index 1 to 6 picks the field, in the same order as their tab order; any other index
		/// gives null.
		/// </summary>
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textMinor;
				break;
			case 2:
				result = this.textMajor;
				break;
			case 3:
				result = this.checkContours;
				break;
			case 4:
				result = this.checkTriangles;
				break;
			case 5:
				result = this.checkLabels;
				break;
			case 6:
				result = this.checkBoundary;
				break;
			}
			return result;
		}
		/// <summary>
		/// Gives the caption for the field at the same index as GetCurrentControl: the label text
		/// for the two text boxes and the box's own text for check boxes; other indexes give an
		/// empty string.
		/// </summary>
		public override string GetFieldName(int ix)
		{
			string result = "";
			switch (ix)
			{
			case 1:
				result = this.labelMinor.Text;
				break;
			case 2:
				result = this.labelMajor.Text;
				break;
			case 3:
				result = this.checkContours.Text;
				break;
			case 4:
				result = this.checkTriangles.Text;
				break;
			case 5:
				result = this.checkLabels.Text;
				break;
			case 6:
				result = this.checkBoundary.Text;
				break;
			}
			return result;
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			// A null or empty array skips both cases and goes to the base; only data[0] is read.
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "CurrentSurfaceName":
					this.labelSurface.Text = data[0];
					return;
				case "AllowCreate":
					// The Store button is enabled only when data[0] reads as true by
					// Utility.IsTrue.
					this.buttonStore.Enabled = Utility.IsTrue(data[0]);
					return;
				}
			}
			base.SetExtraStringData(func, data);
		}
		public override object GetListEntity(string func)
		{
			switch (func)
			{
			// Returns the selected item object itself, or null when nothing is selected; any other
			// func name gives null.
			case "BoundarySelection":
				return this.comboSelection.SelectedItem;
			}
			return null;
		}
		public override bool Store()
		{
			// The base store runs first, then the data from GetData("<Store>") goes to the draw
			// area's control through SendMessage, and only then does the dialog close with OK; the
			// result is the base StoreComplete flag.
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
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelMinor = new Label();
			this.textMinor = new DelayTextBox();
			this.labelMajor = new Label();
			this.textMajor = new DelayTextBox();
			this.checkContours = new CheckBox();
			this.checkTriangles = new CheckBox();
			this.checkLabels = new CheckBox();
			this.checkBoundary = new CheckBox();
			this.labelSelection = new Label();
			this.comboSelection = new ComboBox();
			this.labelSurface = new Label();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelMinor.AutoSize = true;
			this.labelMinor.Location = new Point(8, 19);
			this.labelMinor.Name = "labelMinor";
			this.labelMinor.TabIndex = 0;
			this.labelMinor.Text = "Minor Interval";
			this.textMinor.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textMinor.HideOnEnter = false;
			this.textMinor.UpperCase = false;
			this.textMinor.Location = new Point(120, 16);
			this.textMinor.Name = "textMinor";
			this.textMinor.Size = new Size(120, 20);
			this.textMinor.TabIndex = 1;
			this.labelMajor.AutoSize = true;
			this.labelMajor.Location = new Point(8, 45);
			this.labelMajor.Name = "labelMajor";
			this.labelMajor.TabIndex = 2;
			this.labelMajor.Text = "Major Interval";
			this.textMajor.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textMajor.HideOnEnter = false;
			this.textMajor.UpperCase = false;
			this.textMajor.Location = new Point(120, 42);
			this.textMajor.Name = "textMajor";
			this.textMajor.Size = new Size(120, 20);
			this.textMajor.TabIndex = 3;
			this.checkContours.AutoSize = true;
			this.checkContours.Location = new Point(10, 68);
			this.checkContours.Name = "checkContours";
			this.checkContours.TabIndex = 4;
			this.checkContours.Text = "Contours";
			this.checkContours.UseVisualStyleBackColor = true;
			this.checkTriangles.AutoSize = true;
			this.checkTriangles.Location = new Point(10, 92);
			this.checkTriangles.Name = "checkTriangles";
			this.checkTriangles.TabIndex = 5;
			this.checkTriangles.Text = "Triangles";
			this.checkTriangles.UseVisualStyleBackColor = true;
			this.checkLabels.AutoSize = true;
			this.checkLabels.Location = new Point(10, 116);
			this.checkLabels.Name = "checkLabels";
			this.checkLabels.TabIndex = 6;
			this.checkLabels.Text = "Labels";
			this.checkLabels.UseVisualStyleBackColor = true;
			this.checkBoundary.AutoSize = true;
			this.checkBoundary.Location = new Point(10, 140);
			this.checkBoundary.Name = "checkBoundary";
			this.checkBoundary.TabIndex = 7;
			this.checkBoundary.Text = "Boundary";
			this.checkBoundary.UseVisualStyleBackColor = true;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 167);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 8;
			this.labelSelection.Text = "Boundary";
			this.comboSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboSelection.Location = new Point(120, 164);
			this.comboSelection.Name = "comboSelection";
			this.comboSelection.Size = new Size(120, 20);
			this.comboSelection.TabIndex = 9;
			this.labelSurface.AutoSize = true;
			this.labelSurface.Location = new Point(8, 193);
			this.labelSurface.Name = "labelSurface";
			this.labelSurface.TabIndex = 10;
			this.labelSurface.Text = "";
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelSurface);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.comboSelection);
			this.groupBox2.Controls.Add(this.checkBoundary);
			this.groupBox2.Controls.Add(this.checkLabels);
			this.groupBox2.Controls.Add(this.checkTriangles);
			this.groupBox2.Controls.Add(this.checkContours);
			this.groupBox2.Controls.Add(this.labelMajor);
			this.groupBox2.Controls.Add(this.textMajor);
			this.groupBox2.Controls.Add(this.labelMinor);
			this.groupBox2.Controls.Add(this.textMinor);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 218);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 221);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 221);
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
			base.ClientSize = new Size(250, 252);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmSurfaceSettings";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Terrain Settings";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
