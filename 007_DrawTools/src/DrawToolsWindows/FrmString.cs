/*
 * Gathers a string's name, type and layer together with the points it runs through, and sends them
 * as a store, apply or modify message. On load, list managers built on Dac fill the type and layer
 * combos, and GetListEntity hands their selected items back as ListEntityBase. Point numbers typed
 * into Start or Next are passed to the active tool as selections, both when the box is left and
 * again before each send. The tool in turn can fill the tips label and the statistics box through
 * SetExtraData and SetExtraStringData.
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
	/// Dialog for a string: its name, type and layer, drawn through the points entered one after
	/// another.
	/// </summary>
	internal class FrmString : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonApply;
		private Button buttonCancel;
		protected GroupBox groupBox2;
		private Label labelName;
		private TextBox textName;
		private Label labelType;
		protected ComboBox comboType;
		private Label labelLayer;
		private ComboBox comboLayer;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private Label labelStatistics;
		private TextBox textStatistics;
		private Label labelTips;
		protected WindowsListStringTypesSelectionManager listTypes;
		private WindowsListLayerEntityManager listLayer;
		public FrmString(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 49;
			base.ControlCountEdit = (base.ControlCountEditInitial = 6);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listTypes = new WindowsListStringTypesSelectionManager(this.Dac);
			this.listTypes.LoadList("");
			this.listTypes.LoadListControl(this.comboType);
			this.listLayer = new WindowsListLayerEntityManager(this.Dac);
			this.listLayer.LoadList("");
			// The layer key is read after the list loads but before the combo is filled, and is
			// selected again afterwards so the combo ends on that layer.
			long layerKey = this.listLayer.Key;
			this.listLayer.LoadListControl(this.comboLayer);
			this.listLayer.SelectItem(this.comboLayer, layerKey);
			this.SetFocus(1);
			base.InternalFlag = false;
		}
		public override object GetListEntity(string func)
		{
			switch (func)
			{
			case "Layer":
				// Either cast yields null when nothing is selected or the item is not a
				// ListEntityBase; an unknown func also gives null.
				return this.comboLayer.SelectedItem as ListEntityBase;
			case "Type":
				return this.comboType.SelectedItem as ListEntityBase;
			}
			return null;
		}
		public override Point GetButtonStoreLocation()
		{
			return base.GetButtonStoreLocation(1, this.buttonStore.Location);
		}
		private void buttonStore_Click(object sender, EventArgs e)
		{
			this.Store();
		}
		private void buttonApply_Click(object sender, EventArgs e)
		{
			this.SendStore("Apply");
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
				result = this.textName;
				break;
			case 2:
				result = this.comboType;
				break;
			case 3:
				result = this.comboLayer;
				break;
			case 4:
				result = this.textFrom;
				break;
			case 5:
				result = this.textTo;
				break;
			case 6:
				result = this.textStatistics;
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
				result = this.labelType.Text;
				break;
			case 3:
				result = this.labelLayer.Text;
				break;
			case 4:
				result = this.labelFrom.Text;
				break;
			case 5:
				result = this.labelTo.Text;
				break;
			case 6:
				result = this.labelStatistics.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// Sends the input as a new string (function 0) or as the change of the string being modified.
		/// </summary>
		private void SendStore(string action)
		{
			// Typed points are relayed first, so the tool has the picks before base Store runs and
			// the message is sent.
			this.RelayTypedPoints(this.textFrom, this.textTo);
			base.Store();
			// The tag is built from the action and the function: Apply with CurrentFunction 1
			// gives <ApplyModify>, and Store with any other function gives <StoreNew>.
			base.SendMessage(74, base.GetData("<" + action + ((this.CurrentFunction == 1) ? "Modify>" : "New>")), this.Dac.ControlID);
		}
		private void textPoint_Leave(object sender, EventArgs e)
		{
			this.RelayTypedPoints((TextBox)sender);
		}
		/// <summary>
		/// The Start and Next point numbers the user typed (not those the tool wrote back) are handed
		/// to the tool as picks of those points, as the string's path is built from the points
		/// picked. All are read first, since the tool writes each pick back into Next.
		/// </summary>
		private void RelayTypedPoints(params TextBox[] texts)
		{
			string[] numbers = Array.ConvertAll(texts, t => t.Modified ? t.Text : "");
			// Clearing Modified means a number already relayed when its box was left is not
			// relayed again by SendStore, unless the user types into that box once more.
			Array.ForEach(texts, t => t.Modified = false);
			foreach (string number in numbers)
			{
				// A number that finds no DrawPoint is skipped; each point found is selected in
				// turn, in Start then Next order when both boxes are passed.
				Entity point = this.Dac.LayerMng.FindEntity(Utility.ToUInt32(number), typeof(DrawPoint));
				if (point != null)
				{
					this.Dac.ToolGetActive().SelectEntity(this.Dac, point, true, null);
				}
			}
		}
		public override bool Store()
		{
			this.SendStore("Store");
			return base.StoreComplete;
		}
		public override void SetExtraData(string func, object data)
		{
			if (func == "tips" && data is string)
			{
				this.labelTips.Text = (string)data;
				return;
			}
			base.SetExtraData(func, data);
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "Statistics":
					// Items are joined with single spaces, so {"12", "points"} shows as 12 points;
					// null or empty data, and any other func, go to the base.
					this.textStatistics.Text = string.Join(" ", data);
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
			this.buttonApply = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelName = new Label();
			this.textName = new TextBox();
			this.labelType = new Label();
			this.comboType = new ComboBox();
			this.labelLayer = new Label();
			this.comboLayer = new ComboBox();
			this.labelFrom = new Label();
			this.textFrom = new DelayTextBox();
			this.labelTo = new Label();
			this.textTo = new DelayTextBox();
			this.labelStatistics = new Label();
			this.textStatistics = new TextBox();
			this.labelTips = new Label();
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
			this.labelType.AutoSize = true;
			this.labelType.Location = new Point(8, 45);
			this.labelType.Name = "labelType";
			this.labelType.TabIndex = 2;
			this.labelType.Text = "Type";
			this.comboType.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboType.Location = new Point(120, 42);
			this.comboType.Name = "comboType";
			this.comboType.Size = new Size(170, 20);
			this.comboType.TabIndex = 3;
			this.labelLayer.AutoSize = true;
			this.labelLayer.Location = new Point(8, 71);
			this.labelLayer.Name = "labelLayer";
			this.labelLayer.TabIndex = 4;
			this.labelLayer.Text = "Layer";
			this.comboLayer.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboLayer.Location = new Point(120, 68);
			this.comboLayer.Name = "comboLayer";
			this.comboLayer.Size = new Size(170, 20);
			this.comboLayer.TabIndex = 5;
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(8, 97);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.TabIndex = 6;
			this.labelFrom.Text = "Start Point";
			this.textFrom.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textFrom.HideOnEnter = false;
			this.textFrom.UpperCase = false;
			this.textFrom.Location = new Point(120, 94);
			this.textFrom.Name = "textFrom";
			this.textFrom.Size = new Size(170, 20);
			this.textFrom.TabIndex = 7;
			this.textFrom.Leave += new EventHandler(this.textPoint_Leave);
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(8, 123);
			this.labelTo.Name = "labelTo";
			this.labelTo.TabIndex = 8;
			this.labelTo.Text = "Next Point";
			this.textTo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTo.HideOnEnter = false;
			this.textTo.UpperCase = false;
			this.textTo.Location = new Point(120, 120);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(170, 20);
			this.textTo.TabIndex = 9;
			this.textTo.Leave += new EventHandler(this.textPoint_Leave);
			this.labelStatistics.AutoSize = true;
			this.labelStatistics.Location = new Point(8, 149);
			this.labelStatistics.Name = "labelStatistics";
			this.labelStatistics.TabIndex = 10;
			this.labelStatistics.Text = "Statistics";
			this.textStatistics.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textStatistics.Location = new Point(120, 146);
			this.textStatistics.Name = "textStatistics";
			this.textStatistics.Size = new Size(170, 20);
			this.textStatistics.TabIndex = 11;
			this.labelTips.AutoSize = true;
			this.labelTips.Location = new Point(8, 175);
			this.labelTips.Name = "labelTips";
			this.labelTips.TabIndex = 12;
			this.labelTips.Text = "";
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelTips);
			this.groupBox2.Controls.Add(this.labelStatistics);
			this.groupBox2.Controls.Add(this.textStatistics);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Controls.Add(this.labelLayer);
			this.groupBox2.Controls.Add(this.comboLayer);
			this.groupBox2.Controls.Add(this.labelType);
			this.groupBox2.Controls.Add(this.comboType);
			this.groupBox2.Controls.Add(this.labelName);
			this.groupBox2.Controls.Add(this.textName);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(291, 200);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(40, 203);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonApply.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonApply.Location = new Point(124, 203);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new Size(77, 25);
			this.buttonApply.TabIndex = 2;
			this.buttonApply.Text = "Apply";
			this.buttonApply.UseVisualStyleBackColor = true;
			this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(208, 203);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(77, 25);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			base.AcceptButton = this.buttonStore;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(300, 234);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonApply);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmString";
			base.ShowInTaskbar = false;
			this.Text = "String";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
