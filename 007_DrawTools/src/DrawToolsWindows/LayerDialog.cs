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
	/// The layers of the job: each can be shown or hidden and frozen; OK hands the list back to the
	/// layer manager.
	/// </summary>
	internal class LayerDialog : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private LayerListBox listBoxLayers;
		private CheckBox checkVisible;
		private CheckBox checkFrozen;
		private WindowsListLayerEntityManager listLayer;
		public LayerDialog(DrawAreaControl drawArea, string help, bool autosize, bool modal) : base(drawArea, help, autosize, modal)
		{
			this.InitializeComponent();
			base.ToolType = 2;
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listLayer = new WindowsListLayerEntityManager(this.Dac);
			this.listLayer.LoadList("");
			long layerKey = this.listLayer.Key;
			this.listLayer.LoadListControl(this.listBoxLayers);
			this.listLayer.SelectItem(this.listBoxLayers, layerKey);
			this.listBoxLayers.SelectedIndexChanged += new EventHandler(this.listBoxLayers_SelectedIndexChanged);
			this.checkVisible.CheckedChanged += new EventHandler(this.checkLayer_CheckedChanged);
			this.checkFrozen.CheckedChanged += new EventHandler(this.checkLayer_CheckedChanged);
			this.listBoxLayers_SelectedIndexChanged(this, EventArgs.Empty);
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
			switch (ix)
			{
			case 1:
				result = this.listBoxLayers;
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
				result = this.listBoxLayers.Name;
				break;
			}
			return result;
		}
		private void listBoxLayers_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null)
			{
				bool flag = base.InternalFlag;
				base.InternalFlag = true;
				this.checkVisible.Checked = layer.Visible;
				this.checkFrozen.Checked = layer.Frozen;
				base.InternalFlag = flag;
			}
		}
		private void checkLayer_CheckedChanged(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null && !base.InternalFlag)
			{
				layer.Visible = this.checkVisible.Checked;
				layer.Frozen = this.checkFrozen.Checked;
				this.listBoxLayers.Invalidate();
			}
		}
		/// <summary>
		/// "ListLayer" gives every layer of the list, as the user left it.
		/// </summary>
		public override System.Collections.ArrayList GetArrayData(string func)
		{
			if (func == "ListLayer")
			{
				return new System.Collections.ArrayList(this.listBoxLayers.Items);
			}
			return base.GetArrayData(func);
		}
		public override object GetListEntity(string func)
		{
			switch (func)
			{
			case "Layer":
				return (ListEntityBase)this.listBoxLayers.SelectedItem;
			}
			return null;
		}
		public override bool Store()
		{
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
			this.listBoxLayers = new LayerListBox();
			this.checkVisible = new CheckBox();
			this.checkFrozen = new CheckBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.listBoxLayers.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.listBoxLayers.Location = new Point(8, 16);
			this.listBoxLayers.Name = "listBoxLayers";
			this.listBoxLayers.Size = new Size(224, 150);
			this.listBoxLayers.TabIndex = 0;
			this.checkVisible.AutoSize = true;
			this.checkVisible.Location = new Point(10, 172);
			this.checkVisible.Name = "checkVisible";
			this.checkVisible.TabIndex = 1;
			this.checkVisible.Text = "Visible";
			this.checkVisible.UseVisualStyleBackColor = true;
			this.checkFrozen.AutoSize = true;
			this.checkFrozen.Location = new Point(10, 196);
			this.checkFrozen.Name = "checkFrozen";
			this.checkFrozen.TabIndex = 2;
			this.checkFrozen.Text = "Frozen";
			this.checkFrozen.UseVisualStyleBackColor = true;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.checkFrozen);
			this.groupBox2.Controls.Add(this.checkVisible);
			this.groupBox2.Controls.Add(this.listBoxLayers);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 224);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 227);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 227);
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
			base.ClientSize = new Size(250, 258);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "LayerDialog";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Layers";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
