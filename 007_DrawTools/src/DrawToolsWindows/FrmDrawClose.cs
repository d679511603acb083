/*
 * Builds the dialog for a traverse closure and passes what is entered to the drawing area on
 * Store. The constructor sets the tool type and the number of indexed edit fields, and declares
 * the bearing and distance columns. The load handler then binds those columns to the grid and puts
 * the caret in the From box. GetCurrentControl and GetFieldName map the same indexes 1 to 7 to the
 * controls in tab order. Store sends the data gathered under "<NewClose>" and leaves the dialog
 * open.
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
	/// Dialog for the misclose of a traverse between two points: the legs as a table of bearings
	/// and distances, the Bowditch adjustment as an option, and the misclose and precision the tool
	/// works out.
	/// </summary>
	internal class FrmDrawClose : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private CheckBox checkBowditch;
		private DataGridView dataGridView1;
		private Label labelMiscloseBearing;
		private TextBox textMiscloseBearing;
		private Label labelMiscloseDistance;
		private TextBox textMiscloseDistance;
		private Label labelPrecision;
		private TextBox textPrecision;
		public FrmDrawClose(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 37;
			// Seven matches the indexes 1 to 7 that GetCurrentControl and GetFieldName answer for.
			base.ControlCountEdit = (base.ControlCountEditInitial = 7);
			// The columns must be added here, before MCModalForm_Load calls LoadView, so that the
			// grid is built with them.
			this.tableManager = new DataGridViewTableEntryManager(this, 100);
			this.tableManager.AddColumn("Table.Bearing.BRG", typeof(string));
			this.tableManager.AddColumn("Table.Distance.DST", typeof(string));
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag stays set while the helpers, base load and grid are set up, and is
			// cleared only at the end.
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.tableManager.LoadView(this.dataGridView1, false);
			// Index 1 is textFrom, so the caret starts in From.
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
		private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Passes the edited cell as the sender, so a finished grid edit takes the same path as
			// a typed change in a text box.
			this.MCModalForm_TextChanged(this.dataGridView1.CurrentCell, e);
		}
		/// <summary>
		/// The legs are usable when every bearing and distance in the table reads; the row being
		/// typed is committed to the table first.
		/// </summary>
		public override bool CheckTableData()
		{
			// Without this commit, a value still being typed in the grid would be left out of the
			// check below.
			this.BindingContext[this.dataGridView1.DataSource].EndCurrentEdit();
			// An empty table returns false before the numeric check runs.
			return this.tableManager.GetTableData().Rows.Count > 0 && this.tableManager.CheckNumericData(this.dataGridView1);
		}
		public override Control GetCurrentControl(int ix)
		{
			// Any index outside 1 to 7 returns null.
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textFrom;
				break;
			case 2:
				result = this.textTo;
				break;
			case 3:
				result = this.checkBowditch;
				break;
			case 4:
				result = this.dataGridView1;
				break;
			case 5:
				result = this.textMiscloseBearing;
				break;
			case 6:
				result = this.textMiscloseDistance;
				break;
			case 7:
				result = this.textPrecision;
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
				result = this.labelFrom.Text;
				break;
			case 2:
				result = this.labelTo.Text;
				break;
			case 3:
				result = this.checkBowditch.Text;
				break;
			case 4:
				// The grid has no label, so its control name stands in as the field name.
				result = this.dataGridView1.Name;
				break;
			case 5:
				result = this.labelMiscloseBearing.Text;
				break;
			case 6:
				result = this.labelMiscloseDistance.Text;
				break;
			case 7:
				result = this.labelPrecision.Text;
				break;
			}
			return result;
		}
		public override bool Store()
		{
			base.Store();
			// base.Store runs first; then message 74 carries the "<NewClose>" data to the control
			// that Dac.ControlID names.
			base.SendMessage(74, base.GetData("<NewClose>"), this.Dac.ControlID);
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
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.checkBowditch = new CheckBox();
			this.dataGridView1 = new DataGridView();
			this.labelMiscloseBearing = new Label();
			this.textMiscloseBearing = new TextBox();
			this.labelMiscloseDistance = new Label();
			this.textMiscloseDistance = new TextBox();
			this.labelPrecision = new Label();
			this.textPrecision = new TextBox();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(8, 19);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.TabIndex = 0;
			this.labelFrom.Text = "From";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.UpperCase = false;
			this.textFrom.Location = new Point(120, 16);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(120, 20);
			this.textFrom.TabIndex = 1;
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(8, 45);
			this.labelTo.Name = "labelTo";
			this.labelTo.TabIndex = 2;
			this.labelTo.Text = "To";
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.UpperCase = false;
			this.textTo.Location = new Point(120, 42);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(120, 20);
			this.textTo.TabIndex = 3;
			this.checkBowditch.AutoSize = true;
			this.checkBowditch.Location = new Point(10, 68);
			this.checkBowditch.Name = "checkBowditch";
			this.checkBowditch.TabIndex = 4;
			this.checkBowditch.Text = "Bowditch Adjustment";
			this.checkBowditch.UseVisualStyleBackColor = true;
			this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.dataGridView1.Location = new Point(8, 92);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersWidth = 24;
			this.dataGridView1.Size = new Size(225, 130);
			this.dataGridView1.TabIndex = 5;
			this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
			this.labelMiscloseBearing.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.labelMiscloseBearing.AutoSize = true;
			this.labelMiscloseBearing.Location = new Point(8, 231);
			this.labelMiscloseBearing.Name = "labelMiscloseBearing";
			this.labelMiscloseBearing.TabIndex = 6;
			this.labelMiscloseBearing.Text = "Misclose Bearing";
			this.textMiscloseBearing.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.textMiscloseBearing.Location = new Point(120, 228);
			this.textMiscloseBearing.Name = "textMiscloseBearing";
			this.textMiscloseBearing.ReadOnly = true;
			this.textMiscloseBearing.Size = new Size(113, 20);
			this.textMiscloseBearing.TabIndex = 7;
			this.labelMiscloseDistance.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.labelMiscloseDistance.AutoSize = true;
			this.labelMiscloseDistance.Location = new Point(8, 257);
			this.labelMiscloseDistance.Name = "labelMiscloseDistance";
			this.labelMiscloseDistance.TabIndex = 8;
			this.labelMiscloseDistance.Text = "Misclose Distance";
			this.textMiscloseDistance.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.textMiscloseDistance.Location = new Point(120, 254);
			this.textMiscloseDistance.Name = "textMiscloseDistance";
			this.textMiscloseDistance.ReadOnly = true;
			this.textMiscloseDistance.Size = new Size(113, 20);
			this.textMiscloseDistance.TabIndex = 9;
			this.labelPrecision.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.labelPrecision.AutoSize = true;
			this.labelPrecision.Location = new Point(8, 283);
			this.labelPrecision.Name = "labelPrecision";
			this.labelPrecision.TabIndex = 10;
			this.labelPrecision.Text = "Precision 1 in";
			this.textPrecision.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.textPrecision.Location = new Point(120, 280);
			this.textPrecision.Name = "textPrecision";
			this.textPrecision.ReadOnly = true;
			this.textPrecision.Size = new Size(113, 20);
			this.textPrecision.TabIndex = 11;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.textPrecision);
			this.groupBox2.Controls.Add(this.labelPrecision);
			this.groupBox2.Controls.Add(this.textMiscloseDistance);
			this.groupBox2.Controls.Add(this.labelMiscloseDistance);
			this.groupBox2.Controls.Add(this.textMiscloseBearing);
			this.groupBox2.Controls.Add(this.labelMiscloseBearing);
			this.groupBox2.Controls.Add(this.dataGridView1);
			this.groupBox2.Controls.Add(this.checkBowditch);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 310);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 313);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 313);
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
			base.ClientSize = new Size(250, 344);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmDrawClose";
			base.ShowInTaskbar = false;
			this.Text = "Close";
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
