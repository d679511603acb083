/*
 * Builds the dialog that clears annotation from chosen layers. On load it fills a multi-select
 * list with the layers that the layer manager finds under "Annotation.Layers". On Clear it sends
 * the "<Erase>" data, and the selected layers reach the caller through
 * GetArrayData("Layers.Selected"). The dialog then closes with OK.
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
	/// Dialog for clearing the annotation of the layers ticked in the list.
	/// </summary>
	internal class FrmEraseAnnotationLayers : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private ListBox listLayers;
		/// <summary>
		/// Created anew on every load from Dac, and used only to fill listLayers.
		/// </summary>
		private WindowsListLayerEntityManager listLayer;
		public FrmEraseAnnotationLayers(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 87;
			// Zero, because there are no indexed edit fields and GetCurrentControl is not
			// overridden.
			base.ControlCountEdit = (base.ControlCountEditInitial = 0);
			// MultiExtended lets Shift and Ctrl pick several layers at once.
			this.listLayers.SelectionMode = SelectionMode.MultiExtended;
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listLayer = new WindowsListLayerEntityManager(this.Dac);
			this.listLayer.LoadList("Annotation.Layers");
			this.listLayer.LoadListControl(this.listLayers);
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
		/// "Layers.Selected" gives the layers picked in the list.
		/// </summary>
		public override System.Collections.ArrayList GetArrayData(string func)
		{
			if (func == "Layers.Selected")
			{
				// A copy of the selection at the moment of the call, which is empty when nothing
				// is picked.
				return new System.Collections.ArrayList(this.listLayers.SelectedItems);
			}
			return base.GetArrayData(func);
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<Erase>"), this.Dac.ControlID);
			// Unlike the other erase dialogs, this one closes with OK after the single send.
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
			this.listLayers = new ListBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.listLayers.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.listLayers.Location = new Point(8, 16);
			this.listLayers.Name = "listLayers";
			this.listLayers.Size = new Size(224, 150);
			this.listLayers.TabIndex = 0;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.listLayers);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 176);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 179);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Clear";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 179);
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
			base.ClientSize = new Size(250, 210);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmEraseAnnotationLayers";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Clear Annotation Layers";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
