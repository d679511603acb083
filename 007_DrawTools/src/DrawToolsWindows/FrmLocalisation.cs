/*
 * Collects a name, two points, a function, a unity scale option and a point selection, and edits
 * the common points in a grid bound through the table manager. The five single fields are indices
 * 1 to 5 of GetCurrentControl and GetFieldName; the grid, the selection combo and the results box
 * sit outside that count. Editing a grid cell locks storing and feeds the change to the base
 * text-changed handling. The tool answers with text through SetExtraData and SetExtraStringData,
 * which fill the results box. Store sends the data but does not close the form.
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
	/// Dialog for a localisation: the common points of two coordinate systems as a table (one row a
	/// point: its local and grid point numbers and whether it is used for the horizontal fit and
	/// for the heights), the function ("results" shows the residuals, "store" applies the fit to
	/// the points chosen by Selection), and the results of the fit.
	/// </summary>
	internal class FrmLocalisation : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelName;
		private TextBox textName;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private Label labelFunction;
		private ComboBox comboFunction;
		private CheckBox checkUnityScale;
		private Label labelSelection;
		private ComboBox comboSelection;
		private DataGridView dataGridView1;
		private RichTextBox richTextResults;
		private WindowsListPointSelectionEntityManager listSelection;
		public FrmLocalisation(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 34;
			base.ControlCountEdit = (base.ControlCountEditInitial = 5);
			// These four columns, in this order, make up each row of the table that CheckTableData
			// counts.
			this.tableManager = new DataGridViewTableEntryManager(this, 100);
			this.tableManager.AddColumn("Table.Local.Point", typeof(string), -40);
			this.tableManager.AddColumn("Table.Grid.Point", typeof(string), -40);
			this.tableManager.AddColumn("Table.Horizontal", typeof(string), -40);
			this.tableManager.AddColumn("Table.Vertical", typeof(string), -40);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// A function already selected is kept; otherwise the first entry, "results", is
			// picked.
			if (this.comboFunction.SelectedIndex < 0)
			{
				this.comboFunction.SelectedIndex = 0;
			}
			// The selection manager is built only after the base load and fills comboSelection,
			// which GetListEntity reads for "PointSelection".
			this.listSelection = new WindowsListPointSelectionEntityManager(this.Dac);
			this.listSelection.LoadList("Extras.Standard");
			this.listSelection.LoadListControl(this.comboSelection);
			this.tableManager.LoadView(this.dataGridView1, false);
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
		/// A changed common point asks the tool for new results, which it works out while the store
		/// is locked.
		/// </summary>
		private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			base.StoreLocked = true;
			// The current cell, not the grid, goes on as the sender.
			this.MCModalForm_TextChanged(this.dataGridView1.CurrentCell, e);
		}
		/// <summary>
		/// The common points are there when the table has a row; the row being typed is committed to
		/// the table first.
		/// </summary>
		public override bool CheckTableData()
		{
			this.BindingContext[this.dataGridView1.DataSource].EndCurrentEdit();
			// An empty table returns false.
			return this.tableManager.GetTableData().Rows.Count > 0;
		}
		public override object GetListEntity(string func)
		{
			if (func == "PointSelection")
			{
				// Null when nothing is selected in the combo.
				return this.comboSelection.SelectedItem;
			}
			return null;
		}
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textName;
				break;
			case 2:
				result = this.textFrom;
				break;
			case 3:
				result = this.textTo;
				break;
			case 4:
				result = this.comboFunction;
				break;
			case 5:
				result = this.checkUnityScale;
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
				result = this.labelName.Text;
				break;
			case 2:
				result = this.labelFrom.Text;
				break;
			case 3:
				result = this.labelTo.Text;
				break;
			case 4:
				result = this.labelFunction.Text;
				break;
			case 5:
				// Unity Scale has no label, so the check box text serves as the field name.
				result = this.checkUnityScale.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			base.Store();
			// The data goes with the "<StoreNew>" tag, and the form is not closed here.
			base.SendMessage(74, base.GetData("<StoreNew>"), this.Dac.ControlID);
			return base.StoreComplete;
		}
		/// <summary>
		/// The tool hands its calculations over as one text.
		/// </summary>
		public override void SetExtraData(string func, object data)
		{
			// A single string becomes a one-element array; any other data passes on unchanged.
			base.SetExtraData(func, (data is string) ? new string[] { (string)data } : data);
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			// Null or empty data, and any func other than the two below, fall through to the base
			// call.
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "LoadResults":
					// Replaces the box: ["a","b"] shows as two lines.
					this.richTextResults.Text = string.Join(Environment.NewLine, data);
					return;
				case "ShowCalculations":
					// Appends after a new line: with "r" in the box, ["a","b"] gives r, a and b on
					// three lines. The return skips the base call.
					this.richTextResults.AppendText(Environment.NewLine + string.Join(Environment.NewLine, data));
					return;
				}
			}
			base.SetExtraStringData(func, data);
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
			this.labelName = new Label();
			this.textName = new TextBox();
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.labelFunction = new Label();
			this.comboFunction = new ComboBox();
			this.checkUnityScale = new CheckBox();
			this.labelSelection = new Label();
			this.comboSelection = new ComboBox();
			this.dataGridView1 = new DataGridView();
			this.richTextResults = new RichTextBox();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(8, 19);
			this.labelName.Name = "labelName";
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Name";
			this.textName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textName.Location = new Point(120, 16);
			this.textName.Name = "textName";
			this.textName.Size = new Size(170, 20);
			this.textName.TabIndex = 1;
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(8, 45);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.TabIndex = 2;
			this.labelFrom.Text = "Point 1";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.UpperCase = false;
			this.textFrom.Location = new Point(120, 42);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(170, 20);
			this.textFrom.TabIndex = 3;
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(8, 71);
			this.labelTo.Name = "labelTo";
			this.labelTo.TabIndex = 4;
			this.labelTo.Text = "Point 2";
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.UpperCase = false;
			this.textTo.Location = new Point(120, 68);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(170, 20);
			this.textTo.TabIndex = 5;
			this.labelFunction.AutoSize = true;
			this.labelFunction.Location = new Point(8, 97);
			this.labelFunction.Name = "labelFunction";
			this.labelFunction.TabIndex = 6;
			this.labelFunction.Text = "Function";
			this.comboFunction.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboFunction.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboFunction.Items.AddRange(new object[] { "results", "store" });
			this.comboFunction.Location = new Point(120, 94);
			this.comboFunction.Name = "comboFunction";
			this.comboFunction.Size = new Size(170, 20);
			this.comboFunction.TabIndex = 7;
			this.checkUnityScale.AutoSize = true;
			this.checkUnityScale.Location = new Point(10, 120);
			this.checkUnityScale.Name = "checkUnityScale";
			this.checkUnityScale.TabIndex = 8;
			this.checkUnityScale.Text = "Unity Scale";
			this.checkUnityScale.UseVisualStyleBackColor = true;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 147);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 9;
			this.labelSelection.Text = "Selection";
			this.comboSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboSelection.Location = new Point(120, 144);
			this.comboSelection.Name = "comboSelection";
			this.comboSelection.Size = new Size(170, 20);
			this.comboSelection.TabIndex = 10;
			this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.dataGridView1.Location = new Point(8, 170);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersWidth = 24;
			this.dataGridView1.Size = new Size(274, 120);
			this.dataGridView1.TabIndex = 11;
			this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
			this.richTextResults.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.richTextResults.Location = new Point(8, 296);
			this.richTextResults.Name = "richTextResults";
			this.richTextResults.Size = new Size(274, 150);
			this.richTextResults.TabIndex = 12;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.richTextResults);
			this.groupBox2.Controls.Add(this.dataGridView1);
			this.groupBox2.Controls.Add(this.comboSelection);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.checkUnityScale);
			this.groupBox2.Controls.Add(this.labelFunction);
			this.groupBox2.Controls.Add(this.comboFunction);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Controls.Add(this.labelName);
			this.groupBox2.Controls.Add(this.textName);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(291, 456);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(124, 459);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(208, 459);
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
			base.ClientSize = new Size(300, 490);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmLocalisation";
			base.ShowInTaskbar = false;
			this.Text = "Localisation";
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
