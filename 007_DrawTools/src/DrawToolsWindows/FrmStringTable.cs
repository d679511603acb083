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
	/// Dialog for a string kept as a table of its points, made new or modified: the string form
	/// under its own name, so its texts come from its own entries, with the table of the string's
	/// attributes (one row a text: attribute, value, display, key and the id of the stored text) and
	/// the type "Table" offered beside the string types.
	/// </summary>
	internal class FrmStringTable : FrmString
	{
		private DataGridView dataGridView1;
		public FrmStringTable(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			base.Name = "FrmStringTable";
			this.Text = "String Table";
			this.dataGridView1 = new DataGridView();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			// The table goes below the string's fields, and the form grows to hold it.
			this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.dataGridView1.Location = new Point(8, this.groupBox2.Height - 8);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersWidth = 24;
			this.dataGridView1.Size = new Size(this.groupBox2.Width - 16, 0);
			this.dataGridView1.TabIndex = 13;
			this.groupBox2.Controls.Add(this.dataGridView1);
			((ISupportInitialize)this.dataGridView1).EndInit();
			base.ClientSize = new Size(base.ClientSize.Width, base.ClientSize.Height + 150);
			this.tableManager = new DataGridViewTableEntryManager(this, 100);
			this.tableManager.AddColumn("Table.Attribute", typeof(string));
			this.tableManager.AddColumn("Table.Value", typeof(string));
			this.tableManager.AddColumn("Table.Display", typeof(string));
			this.tableManager.AddColumn("Table.Key", typeof(string));
			this.tableManager.AddColumn("Table.Id", typeof(int));
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.MCModalForm_Load(sender, e);
			base.InternalFlag = true;
			this.listTypes.Add(new ListEntityBase(this.listTypes.Count, File_MCD.MC_Constants.PolylineType_TABLE));
			this.listTypes.LoadListControl(this.comboType);
			this.tableManager.LoadView(this.dataGridView1, false);
			base.InternalFlag = false;
		}
		/// <summary>
		/// The table the tool reads, with the row being typed committed to it.
		/// </summary>
		public override object GetExtraObjectData(string func)
		{
			if (func.StartsWith("Data.Table"))
			{
				this.BindingContext[this.dataGridView1.DataSource].EndCurrentEdit();
			}
			return base.GetExtraObjectData(func);
		}
		public override void SetExtraData(string func, object data)
		{
			if (func == "stringtype" && data is string)
			{
				base.InternalFlag = true;
				this.listTypes.SelectItem(this.comboType, (string)data, -1);
				base.InternalFlag = false;
				return;
			}
			base.SetExtraData(func, data);
		}
		/// <summary>
		/// The attributes of the string picked (existing) or of the texts selected (new), one line
		/// a row with its cells split by tabs, replace the rows of the table.
		/// </summary>
		public override void SetExtraStringData(string func, string[] data)
		{
			if ((func == "LoadExistingAttributes" || func == "LoadNewAttributes") && data != null && data.Length > 0)
			{
				this.tableManager.GetTableData().Rows.Clear();
				this.tableManager.PasteData(this.dataGridView1, data[0]);
				this.tableManager.LoadView(this.dataGridView1, false);
				return;
			}
			base.SetExtraStringData(func, data);
		}
	}
}
