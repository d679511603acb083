/*
 * Dialog front end for a batch offset-point tool with From and To text fields plus a grid whose
 * rows each hold a distance, a left offset and a right offset as strings. The grid is the third
 * indexed control and is bound through a table manager after the base load has run. Finished cell
 * edits are forwarded to the base text-changed handler, and a request for table data first commits
 * the row being edited. Store sends the data as message 74, keyed with "<Store>".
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
	/// Dialog for a batch of offset points along the line of two points; the distances and offsets
	/// are given as the rows of a table.
	/// </summary>
	internal class FrmOffsetPointBatch : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private DataGridView dataGridView1;
		private Label labelDistance;
		public FrmOffsetPointBatch(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 53;
			base.ControlCountEdit = (base.ControlCountEditInitial = 3);
			// The three columns, added in this order, make up each row: distance, left offset,
			// right offset.
			this.tableManager = new DataGridViewTableEntryManager(this, 100);
			this.tableManager.AddColumn("Table.Distance.DST", typeof(string));
			this.tableManager.AddColumn("Table.Offset.Left.DST", typeof(string));
			this.tableManager.AddColumn("Table.Offset.Right.DST", typeof(string));
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Binding happens after the base load and before focus goes to field 1.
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
		private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// The grid's current cell is passed as sender, so the base handler sees the cell, not
			// the grid.
			this.MCModalForm_TextChanged(this.dataGridView1.CurrentCell, e);
		}
		/// <summary>
		/// The table the tool reads, with the row being typed committed to it.
		/// </summary>
		public override object GetExtraObjectData(string func)
		{
			if (func.StartsWith("Data.Table"))
			{
				// EndCurrentEdit commits the pending row edit to the bound source, so a value
				// still being typed is part of the table the base returns.
				this.BindingContext[this.dataGridView1.DataSource].EndCurrentEdit();
			}
			return base.GetExtraObjectData(func);
		}
		public override Control GetCurrentControl(int ix)
		{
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
				result = this.dataGridView1;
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
				// The grid has no label of its own, so its control name stands in as the field
				// name.
				result = this.dataGridView1.Name;
				break;
			}
			return result;
		}
		public override void SetExtraData(string func)
		{
			if (func == "Distance.Name.Distance")
			{
				this.labelDistance.Text = "Distance, Offset Left, Offset Right";
				return;
			}
			if (func == "Distance.Name.Chainage")
			{
				this.labelDistance.Text = "Chainage, Offset Left, Offset Right";
				return;
			}
			base.SetExtraData(func);
		}
		public override bool Store()
		{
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
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.dataGridView1 = new DataGridView();
			this.labelDistance = new Label();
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
			this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.dataGridView1.Location = new Point(8, 68);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersWidth = 24;
			this.dataGridView1.Size = new Size(224, 150);
			this.dataGridView1.TabIndex = 4;
			this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
			this.labelDistance.AutoSize = true;
			this.labelDistance.Location = new Point(8, 227);
			this.labelDistance.Name = "labelDistance";
			this.labelDistance.TabIndex = 5;
			this.labelDistance.Text = "Distance, Offset Left, Offset Right";
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelDistance);
			this.groupBox2.Controls.Add(this.dataGridView1);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 252);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 255);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 255);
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
			base.ClientSize = new Size(250, 286);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmOffsetPointBatch";
			base.ShowInTaskbar = false;
			this.Text = "Offset Point Batch";
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
