/*
 * Takes two points, a Copy option and a point selection, and sends them to the tool when Store is
 * pressed. Copy follows the current function both when the form loads and when SetExtraData
 * reaches the open form. From, To and Copy are indices 1 to 3 for GetCurrentControl and
 * GetFieldName. The selection combo is read only through GetListEntity.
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
	/// Dialog for mirroring the selected objects about the line of two points, moving them or
	/// adding copies.
	/// </summary>
	internal class FrmMirrorEntity : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelFrom;
		private DelayTextBox textFrom;
		private Label labelTo;
		private DelayTextBox textTo;
		private CheckBox checkAddEntities;
		private Label labelSelection;
		private ComboBox comboSelection;
		private WindowsListPointSelectionEntityManager listSelection;
		public FrmMirrorEntity(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 59;
			base.ControlCountEdit = (base.ControlCountEditInitial = 3);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// The menu command decides Copy: ticked for Mirror Copy, whatever was kept from the last use.
			this.checkAddEntities.Checked = base.CurrentFunction == 1;
			this.listSelection = new WindowsListPointSelectionEntityManager(this.Dac);
			this.listSelection.LoadList("Extras.Standard");
			this.listSelection.LoadListControl(this.comboSelection);
			this.SetFocus(1);
			base.InternalFlag = false;
		}
		/// <summary>
		/// The menu command reaches an open form too: Mirror Copy ticks Copy, Mirror clears it.
		/// </summary>
		public override void SetExtraData(string func)
		{
			base.SetExtraData(func);
			// The check runs after the base call, so the tick follows CurrentFunction as that call
			// leaves it. Any func that merely begins with "CurrentFunction" matches.
			if (func.StartsWith("CurrentFunction"))
			{
				this.checkAddEntities.Checked = base.CurrentFunction == 1;
			}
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
				result = this.checkAddEntities;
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
				// Copy has no label, so the check box text serves as the field name.
				result = this.checkAddEntities.Text;
				break;
			}
			return result;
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
		public override bool Store()
		{
			base.Store();
			// The data goes with the "<NewPoint>" tag, and the form is not closed here.
			base.SendMessage(74, base.GetData("<NewPoint>"), this.Dac.ControlID);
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
		/// Store is the AcceptButton, so Enter runs Store. Cancel is the CancelButton, so Escape
		/// runs Final.
		/// </summary>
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
			this.checkAddEntities = new CheckBox();
			this.labelSelection = new Label();
			this.comboSelection = new ComboBox();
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
			this.checkAddEntities.AutoSize = true;
			this.checkAddEntities.Location = new Point(10, 68);
			this.checkAddEntities.Name = "checkAddEntities";
			this.checkAddEntities.TabIndex = 4;
			this.checkAddEntities.Text = "Copy";
			this.checkAddEntities.UseVisualStyleBackColor = true;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 95);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 5;
			this.labelSelection.Text = "Selection";
			this.comboSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboSelection.Location = new Point(120, 92);
			this.comboSelection.Name = "comboSelection";
			this.comboSelection.Size = new Size(120, 20);
			this.comboSelection.TabIndex = 6;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.comboSelection);
			this.groupBox2.Controls.Add(this.checkAddEntities);
			this.groupBox2.Controls.Add(this.labelTo);
			this.groupBox2.Controls.Add(this.textTo);
			this.groupBox2.Controls.Add(this.labelFrom);
			this.groupBox2.Controls.Add(this.textFrom);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 122);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 125);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 125);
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
			base.ClientSize = new Size(250, 156);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmMirrorEntity";
			base.ShowInTaskbar = false;
			this.Text = "Mirror";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
