/*
 * Modal tool dialog that gathers an object kind from four radio buttons, up to three point fields,
 * a point selection and a target layer. On load it fills the layer list and the selection combo
 * from Dac, and preselects the layer list manager's current key. The base form reads the fields by
 * index 1 to 4 through GetCurrentControl and GetFieldName, the lists through GetListEntity, and
 * the kind through GetExtraData. Store then sends base.GetData("<Change>") as message 74 to the
 * draw area control, and does not close the form.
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
	/// Dialog for moving the point, line, arc or text picked or typed, or the points or text of the
	/// selection chosen, to the layer picked in the list.
	/// </summary>
	internal class FrmChangeLayer : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private LayerListBox listBoxLayers;
		private WindowsListLayerEntityManager listLayer;
		private RadioButton radioPoint;
		private RadioButton radioLine;
		private RadioButton radioArc;
		private RadioButton radioText;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private Label labelCentre;
		private DelayTextBox textCentre;
		private Label labelSelection;
		private ComboBox comboSelection;
		private WindowsListPointSelectionEntityManager listSelection;
		public FrmChangeLayer(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 42;
			// The 4 matches the indices 1 to 4 that GetCurrentControl and GetFieldName answer.
			base.ControlCountEdit = (base.ControlCountEditInitial = 4);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// Everything from here to the reset at the end of Load runs with InternalFlag set to
			// true.
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listLayer = new WindowsListLayerEntityManager(this.Dac);
			this.listLayer.LoadList("");
			// The key is read after LoadList but before the list box is filled, and that same key
			// is then used to reselect the layer in the box.
			long layerKey = this.listLayer.Key;
			this.listLayer.LoadListControl(this.listBoxLayers);
			this.listLayer.SelectItem(this.listBoxLayers, layerKey);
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
				result = this.textCentre;
				break;
			case 4:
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
				result = this.labelFrom.Text;
				break;
			case 2:
				result = this.labelTo.Text;
				break;
			case 3:
				result = this.labelCentre.Text;
				break;
			case 4:
				// The layer list has no label, so its field name is the control's Name,
				// "listBoxLayers".
				result = this.listBoxLayers.Name;
				break;
			}
			return result;
		}
		public override object GetListEntity(string func)
		{
			switch (func)
			{
			case "Layer":
				// The cast gives null when nothing is selected and throws if the item is not a
				// ListEntityBase; any other func key falls through to null.
				return (ListEntityBase)this.listBoxLayers.SelectedItem;
			case "PointSelection":
				return this.comboSelection.SelectedItem;
			}
			return null;
		}
		/// <summary>
		/// Index 0 gives the kind of object picked: 1 point, 2 line, 3 arc, 4 text.
		/// </summary>
		public override string GetExtraData(int func)
		{
			if (func == 0)
			{
				// The buttons are tested in the order Text, Arc, Line, and all share one group
				// box. For example, with Arc checked the result is "3"; when none of the three is
				// checked the result is "1", the same as Point.
				return this.radioText.Checked ? "4" : (this.radioArc.Checked ? "3" : (this.radioLine.Checked ? "2" : "1"));
			}
			return base.GetExtraData(func);
		}
		public override bool Store()
		{
			base.Store();
			base.SendMessage(74, base.GetData("<Change>"), this.Dac.ControlID);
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
		/// <summary>
		/// All fields and the layer list sit inside groupBox2; Enter clicks Change through
		/// AcceptButton, and Escape clicks Cancel, which runs Final.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonStore = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.listBoxLayers = new LayerListBox();
			this.radioPoint = new RadioButton();
			this.radioLine = new RadioButton();
			this.radioArc = new RadioButton();
			this.radioText = new RadioButton();
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.labelCentre = new Label();
			this.textCentre = new DelayTextBox();
			this.labelSelection = new Label();
			this.comboSelection = new ComboBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.listBoxLayers.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.listBoxLayers.Location = new Point(8, 146);
			this.listBoxLayers.Name = "listBoxLayers";
			this.listBoxLayers.Size = new Size(224, 110);
			this.listBoxLayers.TabIndex = 12;
			this.radioPoint.Checked = true;
			this.radioPoint.Location = new Point(8, 14);
			this.radioPoint.Name = "radioPoint";
			this.radioPoint.Size = new Size(58, 20);
			this.radioPoint.TabIndex = 0;
			this.radioPoint.Text = "Point";
			this.radioLine.Location = new Point(66, 14);
			this.radioLine.Name = "radioLine";
			this.radioLine.Size = new Size(54, 20);
			this.radioLine.TabIndex = 1;
			this.radioLine.Text = "Line";
			this.radioArc.Location = new Point(120, 14);
			this.radioArc.Name = "radioArc";
			this.radioArc.Size = new Size(54, 20);
			this.radioArc.TabIndex = 2;
			this.radioArc.Text = "Arc";
			this.radioText.Location = new Point(174, 14);
			this.radioText.Name = "radioText";
			this.radioText.Size = new Size(60, 20);
			this.radioText.TabIndex = 3;
			this.radioText.Text = "Text";
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(8, 43);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.TabIndex = 4;
			this.labelFrom.Text = "Point / From";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.UpperCase = false;
			this.textFrom.Location = new Point(120, 40);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(112, 20);
			this.textFrom.TabIndex = 5;
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(8, 69);
			this.labelTo.Name = "labelTo";
			this.labelTo.TabIndex = 6;
			this.labelTo.Text = "To";
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.UpperCase = false;
			this.textTo.Location = new Point(120, 66);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(112, 20);
			this.textTo.TabIndex = 7;
			this.labelCentre.AutoSize = true;
			this.labelCentre.Location = new Point(8, 95);
			this.labelCentre.Name = "labelCentre";
			this.labelCentre.TabIndex = 8;
			this.labelCentre.Text = "Centre";
			this.textCentre.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textCentre.HideOnEnter = false;
			this.textCentre.UpperCase = false;
			this.textCentre.Location = new Point(120, 92);
			this.textCentre.Name = "textCentre";
			this.textCentre.Size = new Size(112, 20);
			this.textCentre.TabIndex = 9;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 121);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 10;
			this.labelSelection.Text = "Selection";
			this.comboSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboSelection.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboSelection.Location = new Point(120, 118);
			this.comboSelection.Name = "comboSelection";
			this.comboSelection.Size = new Size(112, 21);
			this.comboSelection.TabIndex = 11;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.radioPoint);
			this.groupBox2.Controls.Add(this.radioLine);
			this.groupBox2.Controls.Add(this.radioArc);
			this.groupBox2.Controls.Add(this.radioText);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelCentre);
			this.groupBox2.Controls.Add(this.textCentre);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.comboSelection);
			this.groupBox2.Controls.Add(this.listBoxLayers);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 262);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 265);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Change";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 265);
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
			base.ClientSize = new Size(250, 296);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmChangeLayer";
			base.ShowInTaskbar = false;
			this.Text = "Change Layer";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
