/*
 * Collects the settings for a terrain section along a chosen point selection: exaggeration, text
 * scale, start chainage and text style, plus, for cross sections, the separation, left and right
 * offsets, and whether to store points with left and right codes. Fields are reached by index 1 to
 * 12, with 5 mapping to no control. The host fills the text style list through SetExtraData and
 * reads the chosen point selection through GetListEntity. Unlike the other dialogs here, storing
 * sends the data but leaves the form open, so the user can store again with changed values.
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
	/// Dialog for a long section, or cross sections, of the terrain along a point selection,
	/// plotted with a text style.
	/// </summary>
	internal class FrmTerrainSection : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelExaggeration;
		private DelayTextBox textExaggeration;
		private Label labelTextScale;
		private DelayTextBox textTextScale;
		private Label labelStartChainage;
		private DelayTextBox textStartChainage;
		private Label labelTextStyle;
		private ComboBox comboTextStyle;
		private CheckBox checkCrossSection;
		private Label labelSeparation;
		private DelayTextBox textSeparation;
		private Label labelOffsetLeft;
		private DelayTextBox textOffsetLeft;
		private Label labelOffsetRight;
		private DelayTextBox textOffsetRight;
		private CheckBox checkStore;
		private Label labelCodeLeft;
		private DelayTextBox textCodeLeft;
		private Label labelCodeRight;
		private DelayTextBox textCodeRight;
		private Label labelSelection;
		private ComboBox comboSelection;
		private WindowsListPointSelectionEntityManager listSelection;
		public FrmTerrainSection(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 57;
			// Twelve is the highest index in GetCurrentControl, though index 5 has no control
			// there.
			base.ControlCountEdit = (base.ControlCountEditInitial = 12);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			// Built after the base load and given Dac; fills comboSelection from the
			// "Extras.Standard" list, read back through GetListEntity.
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
		/// Indexes 1 to 4 and 6 to 12 map to controls in their tab order; 5 and anything out of
		/// range give null.
		/// </summary>
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textExaggeration;
				break;
			case 2:
				result = this.textTextScale;
				break;
			case 3:
				result = this.textStartChainage;
				break;
			case 4:
				result = this.comboTextStyle;
				break;
			case 6:
				result = this.checkCrossSection;
				break;
			case 7:
				result = this.textSeparation;
				break;
			case 8:
				result = this.textOffsetLeft;
				break;
			case 9:
				result = this.textOffsetRight;
				break;
			case 10:
				result = this.checkStore;
				break;
			case 11:
				result = this.textCodeLeft;
				break;
			case 12:
				result = this.textCodeRight;
				break;
			}
			return result;
		}
		/// <summary>
		/// Uses the same indexes as GetCurrentControl: the two check boxes give their own text and
		/// the other fields give their label; index 5 gives an empty string.
		/// </summary>
		public override string GetFieldName(int ix)
		{
			string result = "";
			switch (ix)
			{
			case 1:
				result = this.labelExaggeration.Text;
				break;
			case 2:
				result = this.labelTextScale.Text;
				break;
			case 3:
				result = this.labelStartChainage.Text;
				break;
			case 4:
				result = this.labelTextStyle.Text;
				break;
			case 6:
				result = this.checkCrossSection.Text;
				break;
			case 7:
				result = this.labelSeparation.Text;
				break;
			case 8:
				result = this.labelOffsetLeft.Text;
				break;
			case 9:
				result = this.labelOffsetRight.Text;
				break;
			case 10:
				result = this.checkStore.Text;
				break;
			case 11:
				result = this.labelCodeLeft.Text;
				break;
			case 12:
				result = this.labelCodeRight.Text;
				break;
			}
			return result;
		}
		/// <summary>
		/// "List" fills the text styles to pick from.
		/// </summary>
		public override void SetExtraData(string func, object data)
		{
			// A string is itself IEnumerable, so it is excluded to keep a single string from
			// filling the combo with its characters; any other func or data goes to the base.
			if (func == "List" && data is System.Collections.IEnumerable && !(data is string))
			{
				// The list is replaced, not appended, and each entry is stored as its ToString
				// text, so the combo holds only strings.
				this.comboTextStyle.Items.Clear();
				foreach (object item in (System.Collections.IEnumerable)data)
				{
					this.comboTextStyle.Items.Add(item.ToString());
				}
				return;
			}
			base.SetExtraData(func, data);
		}
		public override object GetListEntity(string func)
		{
			switch (func)
			{
			// Returns the selected item or null; other names give null.
			case "PointSelection":
				return this.comboSelection.SelectedItem;
			}
			return null;
		}
		public override bool Store()
		{
			// The base store and send run as in the other dialogs, but DialogResult and Close are
			// left alone, so the dialog stays open for further stores.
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
		/// <summary>
		/// Lays out label and field pairs in rows 26 pixels apart; the form has a sizable tool
		/// window border and keeps the default start position.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonStore = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelExaggeration = new Label();
			this.textExaggeration = new DelayTextBox();
			this.labelTextScale = new Label();
			this.textTextScale = new DelayTextBox();
			this.labelStartChainage = new Label();
			this.textStartChainage = new DelayTextBox();
			this.labelTextStyle = new Label();
			this.comboTextStyle = new ComboBox();
			this.checkCrossSection = new CheckBox();
			this.labelSeparation = new Label();
			this.textSeparation = new DelayTextBox();
			this.labelOffsetLeft = new Label();
			this.textOffsetLeft = new DelayTextBox();
			this.labelOffsetRight = new Label();
			this.textOffsetRight = new DelayTextBox();
			this.checkStore = new CheckBox();
			this.labelCodeLeft = new Label();
			this.textCodeLeft = new DelayTextBox();
			this.labelCodeRight = new Label();
			this.textCodeRight = new DelayTextBox();
			this.labelSelection = new Label();
			this.comboSelection = new ComboBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelExaggeration.AutoSize = true;
			this.labelExaggeration.Location = new Point(8, 19);
			this.labelExaggeration.Name = "labelExaggeration";
			this.labelExaggeration.TabIndex = 0;
			this.labelExaggeration.Text = "Vertical Exaggeration";
			this.textExaggeration.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textExaggeration.HideOnEnter = false;
			this.textExaggeration.UpperCase = false;
			this.textExaggeration.Location = new Point(120, 16);
			this.textExaggeration.Name = "textExaggeration";
			this.textExaggeration.Size = new Size(150, 20);
			this.textExaggeration.TabIndex = 1;
			this.labelTextScale.AutoSize = true;
			this.labelTextScale.Location = new Point(8, 45);
			this.labelTextScale.Name = "labelTextScale";
			this.labelTextScale.TabIndex = 2;
			this.labelTextScale.Text = "Plot Text Scale";
			this.textTextScale.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textTextScale.HideOnEnter = false;
			this.textTextScale.UpperCase = false;
			this.textTextScale.Location = new Point(120, 42);
			this.textTextScale.Name = "textTextScale";
			this.textTextScale.Size = new Size(150, 20);
			this.textTextScale.TabIndex = 3;
			this.labelStartChainage.AutoSize = true;
			this.labelStartChainage.Location = new Point(8, 71);
			this.labelStartChainage.Name = "labelStartChainage";
			this.labelStartChainage.TabIndex = 4;
			this.labelStartChainage.Text = "Start Chainage";
			this.textStartChainage.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textStartChainage.HideOnEnter = false;
			this.textStartChainage.UpperCase = false;
			this.textStartChainage.Location = new Point(120, 68);
			this.textStartChainage.Name = "textStartChainage";
			this.textStartChainage.Size = new Size(150, 20);
			this.textStartChainage.TabIndex = 5;
			this.labelTextStyle.AutoSize = true;
			this.labelTextStyle.Location = new Point(8, 97);
			this.labelTextStyle.Name = "labelTextStyle";
			this.labelTextStyle.TabIndex = 6;
			this.labelTextStyle.Text = "Text Style";
			this.comboTextStyle.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboTextStyle.Location = new Point(120, 94);
			this.comboTextStyle.Name = "comboTextStyle";
			this.comboTextStyle.Size = new Size(150, 20);
			this.comboTextStyle.TabIndex = 7;
			this.checkCrossSection.AutoSize = true;
			this.checkCrossSection.Location = new Point(10, 120);
			this.checkCrossSection.Name = "checkCrossSection";
			this.checkCrossSection.TabIndex = 8;
			this.checkCrossSection.Text = "Cross Sections";
			this.checkCrossSection.UseVisualStyleBackColor = true;
			this.labelSeparation.AutoSize = true;
			this.labelSeparation.Location = new Point(8, 147);
			this.labelSeparation.Name = "labelSeparation";
			this.labelSeparation.TabIndex = 9;
			this.labelSeparation.Text = "Separation";
			this.textSeparation.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textSeparation.HideOnEnter = false;
			this.textSeparation.UpperCase = false;
			this.textSeparation.Location = new Point(120, 144);
			this.textSeparation.Name = "textSeparation";
			this.textSeparation.Size = new Size(150, 20);
			this.textSeparation.TabIndex = 10;
			this.labelOffsetLeft.AutoSize = true;
			this.labelOffsetLeft.Location = new Point(8, 173);
			this.labelOffsetLeft.Name = "labelOffsetLeft";
			this.labelOffsetLeft.TabIndex = 11;
			this.labelOffsetLeft.Text = "Offset Left";
			this.textOffsetLeft.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textOffsetLeft.HideOnEnter = false;
			this.textOffsetLeft.UpperCase = false;
			this.textOffsetLeft.Location = new Point(120, 170);
			this.textOffsetLeft.Name = "textOffsetLeft";
			this.textOffsetLeft.Size = new Size(150, 20);
			this.textOffsetLeft.TabIndex = 12;
			this.labelOffsetRight.AutoSize = true;
			this.labelOffsetRight.Location = new Point(8, 199);
			this.labelOffsetRight.Name = "labelOffsetRight";
			this.labelOffsetRight.TabIndex = 13;
			this.labelOffsetRight.Text = "Offset Right";
			this.textOffsetRight.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textOffsetRight.HideOnEnter = false;
			this.textOffsetRight.UpperCase = false;
			this.textOffsetRight.Location = new Point(120, 196);
			this.textOffsetRight.Name = "textOffsetRight";
			this.textOffsetRight.Size = new Size(150, 20);
			this.textOffsetRight.TabIndex = 14;
			this.checkStore.AutoSize = true;
			this.checkStore.Location = new Point(10, 222);
			this.checkStore.Name = "checkStore";
			this.checkStore.TabIndex = 15;
			this.checkStore.Text = "Store Points";
			this.checkStore.UseVisualStyleBackColor = true;
			this.labelCodeLeft.AutoSize = true;
			this.labelCodeLeft.Location = new Point(8, 249);
			this.labelCodeLeft.Name = "labelCodeLeft";
			this.labelCodeLeft.TabIndex = 16;
			this.labelCodeLeft.Text = "Code Left";
			this.textCodeLeft.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textCodeLeft.HideOnEnter = false;
			this.textCodeLeft.UpperCase = false;
			this.textCodeLeft.Location = new Point(120, 246);
			this.textCodeLeft.Name = "textCodeLeft";
			this.textCodeLeft.Size = new Size(150, 20);
			this.textCodeLeft.TabIndex = 17;
			this.labelCodeRight.AutoSize = true;
			this.labelCodeRight.Location = new Point(8, 275);
			this.labelCodeRight.Name = "labelCodeRight";
			this.labelCodeRight.TabIndex = 18;
			this.labelCodeRight.Text = "Code Right";
			this.textCodeRight.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textCodeRight.HideOnEnter = false;
			this.textCodeRight.UpperCase = false;
			this.textCodeRight.Location = new Point(120, 272);
			this.textCodeRight.Name = "textCodeRight";
			this.textCodeRight.Size = new Size(150, 20);
			this.textCodeRight.TabIndex = 19;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 301);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 20;
			this.labelSelection.Text = "Selection";
			this.comboSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.comboSelection.Location = new Point(120, 298);
			this.comboSelection.Name = "comboSelection";
			this.comboSelection.Size = new Size(150, 20);
			this.comboSelection.TabIndex = 21;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.comboSelection);
			this.groupBox2.Controls.Add(this.labelCodeRight);
			this.groupBox2.Controls.Add(this.textCodeRight);
			this.groupBox2.Controls.Add(this.labelCodeLeft);
			this.groupBox2.Controls.Add(this.textCodeLeft);
			this.groupBox2.Controls.Add(this.checkStore);
			this.groupBox2.Controls.Add(this.labelOffsetRight);
			this.groupBox2.Controls.Add(this.textOffsetRight);
			this.groupBox2.Controls.Add(this.labelOffsetLeft);
			this.groupBox2.Controls.Add(this.textOffsetLeft);
			this.groupBox2.Controls.Add(this.labelSeparation);
			this.groupBox2.Controls.Add(this.textSeparation);
			this.groupBox2.Controls.Add(this.checkCrossSection);
			this.groupBox2.Controls.Add(this.labelTextStyle);
			this.groupBox2.Controls.Add(this.comboTextStyle);
			this.groupBox2.Controls.Add(this.labelStartChainage);
			this.groupBox2.Controls.Add(this.textStartChainage);
			this.groupBox2.Controls.Add(this.labelTextScale);
			this.groupBox2.Controls.Add(this.textTextScale);
			this.groupBox2.Controls.Add(this.labelExaggeration);
			this.groupBox2.Controls.Add(this.textExaggeration);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(271, 328);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(104, 331);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(188, 331);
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
			base.ClientSize = new Size(280, 362);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmTerrainSection";
			base.ShowInTaskbar = false;
			this.Text = "Terrain Section";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
