/*
 * Edits the job's layers in a modal dialog. On load, a layer entity manager fills the layer list
 * box, and symbol and line-width managers fill the two combos. Picking a layer copies its fields
 * into the editors while InternalFlag is set. Each editor's handler then writes straight back into
 * the selected ListLayer unless that flag is set, so the list entries themselves carry the edits.
 * Add, Delete and Current change the manager's list and rebind the box through ReloadLayers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlBase;
using ControlLib;
using DrawTools;
using File_MCD;
namespace DrawToolsWindows
{
	/// <summary>
	/// The layers of the job: layers are added, deleted, renamed and made current, and each one's
	/// colour, line type, line width and flags are set; OK hands the list back to the layer manager.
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
		private CheckBox checkPlot;
		private CheckBox checkBreakline;
		private CheckBox checkAnnotate;
		private CheckBox checkLocked;
		private CheckBox checkPointNo;
		private CheckBox checkPointCross;
		private CheckBox checkPointHeight;
		private CheckBox checkPointCode;
		private Button buttonAdd;
		private Button buttonDelete;
		private Button buttonCurrent;
		private Button buttonColour;
		private TextBox textColour;
		private Label labelName;
		private TextBox textName;
		private Label labelLinetype;
		private SymbolComboBox comboLinetype;
		private Label labelLinewidth;
		private ComboBox comboLinewidth;
		private WindowsListLayerEntityManager listLayer;
		private WindowsListSymbolSelectionManager listSymbol;
		private WindowsListLineWidthSelectionManager listLinewidth;
		/// <summary>
		/// ToolType and a single editable control match GetCurrentControl, GetFieldName and
		/// SetFocus(1), which all answer only for index 1, the layer list.
		/// </summary>
		public LayerDialog(DrawAreaControl drawArea, string help, bool autosize, bool modal) : base(drawArea, help, autosize, modal)
		{
			this.InitializeComponent();
			base.ToolType = 2;
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// InternalFlag stays set through the whole load, so the edit handlers ignore the
			// changes that filling the controls causes.
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listLayer = new WindowsListLayerEntityManager(this.Dac);
			this.listLayer.LoadList("");
			// The key the manager holds after loading is read before the box is bound and selected
			// again afterwards, so the dialog opens on that layer.
			long layerKey = this.listLayer.Key;
			this.listLayer.LoadListControl(this.listBoxLayers);
			this.listLayer.SelectItem(this.listBoxLayers, layerKey);
			// The line types as the code settings list them, the job's own after the library's.
			this.listSymbol = new WindowsListSymbolSelectionManager(this.Dac);
			this.listSymbol.LoadList(MC_Constants.SymbolType.Linestyle, "", 1, true, true, false, true, false);
			this.listSymbol.LoadList(MC_Constants.SymbolType.Linestyle, "", 2, true, false, true);
			// Turned off before binding, so the combo keeps the order of the two loads.
			this.listSymbol.SortList = false;
			this.listSymbol.LoadListControl(this.comboLinetype);
			this.listLinewidth = new WindowsListLineWidthSelectionManager(this.Dac);
			this.listLinewidth.LoadList("");
			this.listLinewidth.LoadListControl(this.comboLinewidth);
			// Handlers are attached only once every control is filled. The first refresh is called
			// by hand because the starting row was selected before this handler existed.
			this.listBoxLayers.SelectedIndexChanged += new EventHandler(this.listBoxLayers_SelectedIndexChanged);
			foreach (CheckBox check in new CheckBox[] { this.checkVisible, this.checkFrozen, this.checkPlot, this.checkBreakline, this.checkAnnotate, this.checkLocked, this.checkPointNo, this.checkPointCross, this.checkPointHeight, this.checkPointCode })
			{
				check.CheckedChanged += new EventHandler(this.checkLayer_CheckedChanged);
			}
			this.textName.TextChanged += new EventHandler(this.textName_TextChanged);
			this.comboLinetype.SelectedIndexChanged += new EventHandler(this.comboLinetype_SelectedIndexChanged);
			this.comboLinewidth.SelectedIndexChanged += new EventHandler(this.comboLinewidth_SelectedIndexChanged);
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
		/// <summary>
		/// Shows the selected layer in the editors; with no selection the editors are left
		/// unchanged. The caller's InternalFlag is saved and restored rather than cleared, so
		/// during load it stays set.
		/// </summary>
		private void listBoxLayers_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null)
			{
				bool oldInternalFlag = base.InternalFlag;
				base.InternalFlag = true;
				this.checkVisible.Checked = layer.Visible;
				this.checkFrozen.Checked = layer.Frozen;
				this.checkPlot.Checked = layer.Plot;
				this.checkBreakline.Checked = layer.Breakline;
				this.checkAnnotate.Checked = layer.Annotate;
				// Locked is one bit of LayerAttribute, tested with a mask.
				this.checkLocked.Checked = (layer.LayerAttribute & (int)MC_Constants.LayerAttributeEnum.LayerLocked) != 0;
				this.checkPointNo.Checked = layer.PlotPointNo;
				this.checkPointCross.Checked = layer.PlotPointCross;
				this.checkPointHeight.Checked = layer.PlotPointHeight;
				this.checkPointCode.Checked = layer.PlotPointCode;
				this.textName.Text = layer.LayerName;
				this.textColour.BackColor = Base.Drawing.ColorTools.FromBaseColor(Base.Drawing.Color.FromWin32(layer.Colour));
				this.listSymbol.SelectItem(this.comboLinetype, this.listSymbol.FindNameKey(layer.LinetypeName), "");
				// Cleared first so that a width no entry matches exactly shows blank instead of
				// the previous layer's width; if several entries match, the last one wins.
				this.comboLinewidth.SelectedIndex = -1;
				foreach (ListLineWidth width in this.comboLinewidth.Items)
				{
					if (width.LineWidth == layer.Linewidth)
					{
						this.comboLinewidth.SelectedItem = width;
					}
				}
				base.InternalFlag = oldInternalFlag;
			}
		}
		/// <summary>
		/// One handler serves all ten boxes and writes every flag from the controls each time. That
		/// is right only because the refresh filled all ten from the same layer. Invalidate
		/// repaints the list so its rows show the change.
		/// </summary>
		private void checkLayer_CheckedChanged(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null && !base.InternalFlag)
			{
				layer.Visible = this.checkVisible.Checked;
				layer.Frozen = this.checkFrozen.Checked;
				layer.Plot = this.checkPlot.Checked;
				layer.Breakline = this.checkBreakline.Checked;
				layer.Annotate = this.checkAnnotate.Checked;
				// Sets or clears only the locked bit; every other bit of LayerAttribute is kept.
				layer.LayerAttribute = this.checkLocked.Checked ? (layer.LayerAttribute | (int)MC_Constants.LayerAttributeEnum.LayerLocked) : (layer.LayerAttribute & ~(int)MC_Constants.LayerAttributeEnum.LayerLocked);
				layer.PlotPointNo = this.checkPointNo.Checked;
				layer.PlotPointCross = this.checkPointCross.Checked;
				layer.PlotPointHeight = this.checkPointHeight.Checked;
				layer.PlotPointCode = this.checkPointCode.Checked;
				this.listBoxLayers.Invalidate();
			}
		}
		private void textName_TextChanged(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null && !base.InternalFlag)
			{
				// The box forces upper case and at most 20 characters, so names reach the layer in
				// that form.
				layer.LayerName = this.textName.Text;
				this.listBoxLayers.Invalidate();
			}
		}
		private void comboLinetype_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null && !base.InternalFlag && this.comboLinetype.SelectedItem != null)
			{
				// The layer keeps the ShortName, and the refresh looks it back up with
				// FindNameKey.
				layer.LinetypeName = ((ListEntityBase)this.comboLinetype.SelectedItem).ShortName;
			}
		}
		private void comboLinewidth_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null && !base.InternalFlag && this.comboLinewidth.SelectedItem != null)
			{
				layer.Linewidth = ((ListLineWidth)this.comboLinewidth.SelectedItem).LineWidth;
			}
		}
		private void buttonColour_Click(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null)
			{
				// The layer's colour is a Win32 colour value. It is written as its decimal string
				// through SetColor and read back with Color.FromWin32 in the refresh.
				this.textColour.BackColor = MCUserControl.GetColor(this.textColour.BackColor);
				layer.SetColor(ColorTranslator.ToWin32(this.textColour.BackColor).ToString());
				this.listBoxLayers.Invalidate();
			}
		}
		/// <summary>
		/// A new layer, marked New for the layer manager, with the settings a layer the program
		/// makes itself starts with.
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			ListLayer layer = new ListLayer(this.Dac.mcd.NextLayerId());
			layer.Plot = layer.Breakline = layer.Annotate = true;
			layer.PlotPointNo = layer.PlotPointCross = layer.PlotPointHeight = layer.PlotPointCode = true;
			layer.Linewidth = 0.25;
			layer.SetColor(MC_Convert.GetDefaultRel3Colour().ToString());
			this.listLayer.Add(layer);
			// Rebinding selects the new layer by key, which refreshes the editors, and focus then
			// moves to its name so it can be typed at once.
			this.ReloadLayers(layer.Key);
			this.textName.Focus();
			this.textName.SelectAll();
		}
		private void buttonDelete_Click(object sender, EventArgs e)
		{
			ListLayer layer = this.listBoxLayers.SelectedItem as ListLayer;
			if (layer != null)
			{
				// Nothing stays selected while the list is bound anew, so no row past its end is kept.
				this.listBoxLayers.SelectedIndex = -1;
				this.listLayer.Remove(layer.Key);
				// After the last layer is deleted nothing is selected, so the editors keep the old
				// values, but their handlers find no selected layer and change nothing.
				this.ReloadLayers(-1);
			}
		}
		private void buttonCurrent_Click(object sender, EventArgs e)
		{
			ListLayer current = this.listBoxLayers.SelectedItem as ListLayer;
			if (current != null)
			{
				foreach (ListLayer layer in this.listLayer.TheList)
				{
					// Reference comparison leaves exactly one entry active, the selected one, and
					// clears Active on all the others.
					layer.Active = (layer == current);
				}
				this.listBoxLayers.Invalidate();
			}
		}
		private void ReloadLayers(long key)
		{
			this.listLayer.LoadListControl(this.listBoxLayers);
			this.listLayer.SelectItem(this.listBoxLayers, key);
			// When SelectItem leaves no row selected, as after a delete with key -1, the first row
			// is taken; an empty list stays unselected.
			if (this.listBoxLayers.SelectedIndex < 0 && this.listBoxLayers.Items.Count > 0)
			{
				this.listBoxLayers.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// "ListLayer" gives every layer of the list, as the user left it.
		/// </summary>
		public override System.Collections.ArrayList GetArrayData(string func)
		{
			if (func == "ListLayer")
			{
				// A new ArrayList over the box's items, holding the same ListLayer objects the
				// editors changed.
				return new System.Collections.ArrayList(this.listBoxLayers.Items);
			}
			return base.GetArrayData(func);
		}
		public override object GetListEntity(string func)
		{
			switch (func)
			{
			case "Layer":
				// The selected layer, or null when none is selected.
				return (ListEntityBase)this.listBoxLayers.SelectedItem;
			}
			return null;
		}
		/// <summary>
		/// The base store runs first, then the data GetData gathers for "&lt;Store&gt;" is sent
		/// with this control's id, and only then does the form close with OK. The result is the
		/// base's StoreComplete.
		/// </summary>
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
			this.buttonAdd = new Button();
			this.buttonDelete = new Button();
			this.buttonCurrent = new Button();
			this.labelName = new Label();
			this.textName = new TextBox();
			this.buttonColour = new Button();
			this.textColour = new TextBox();
			this.labelLinetype = new Label();
			this.comboLinetype = new SymbolComboBox();
			this.labelLinewidth = new Label();
			this.comboLinewidth = new ComboBox();
			this.checkVisible = new CheckBox();
			this.checkFrozen = new CheckBox();
			this.checkPlot = new CheckBox();
			this.checkBreakline = new CheckBox();
			this.checkAnnotate = new CheckBox();
			this.checkLocked = new CheckBox();
			this.checkPointNo = new CheckBox();
			this.checkPointCross = new CheckBox();
			this.checkPointHeight = new CheckBox();
			this.checkPointCode = new CheckBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.listBoxLayers.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			this.listBoxLayers.Location = new Point(8, 16);
			this.listBoxLayers.Name = "listBoxLayers";
			this.listBoxLayers.Size = new Size(200, 236);
			this.listBoxLayers.TabIndex = 0;
			this.buttonAdd.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.buttonAdd.Location = new Point(8, 256);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new Size(64, 25);
			this.buttonAdd.TabIndex = 1;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
			this.buttonDelete.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.buttonDelete.Location = new Point(76, 256);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new Size(64, 25);
			this.buttonDelete.TabIndex = 2;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
			this.buttonCurrent.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.buttonCurrent.Location = new Point(144, 256);
			this.buttonCurrent.Name = "buttonCurrent";
			this.buttonCurrent.Size = new Size(64, 25);
			this.buttonCurrent.TabIndex = 3;
			this.buttonCurrent.Text = "Current";
			this.buttonCurrent.UseVisualStyleBackColor = true;
			this.buttonCurrent.Click += new EventHandler(this.buttonCurrent_Click);
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(218, 19);
			this.labelName.Name = "labelName";
			this.labelName.Text = "Name";
			this.textName.Location = new Point(300, 16);
			this.textName.Name = "textName";
			this.textName.Size = new Size(156, 20);
			this.textName.TabIndex = 4;
			this.textName.CharacterCasing = CharacterCasing.Upper;
			this.textName.MaxLength = 20;
			this.buttonColour.Location = new Point(218, 42);
			this.buttonColour.Name = "buttonColour";
			this.buttonColour.Size = new Size(76, 23);
			this.buttonColour.TabIndex = 5;
			this.buttonColour.Text = "Colour...";
			this.buttonColour.UseVisualStyleBackColor = true;
			this.buttonColour.Click += new EventHandler(this.buttonColour_Click);
			this.textColour.Location = new Point(300, 44);
			this.textColour.Name = "textColour";
			this.textColour.Size = new Size(156, 20);
			this.textColour.TabIndex = 6;
			this.textColour.ReadOnly = true;
			this.textColour.TabStop = false;
			this.labelLinetype.AutoSize = true;
			this.labelLinetype.Location = new Point(218, 75);
			this.labelLinetype.Name = "labelLinetype";
			this.labelLinetype.Text = "Line Type";
			this.comboLinetype.Location = new Point(300, 72);
			this.comboLinetype.Name = "comboLinetype";
			this.comboLinetype.Size = new Size(156, 20);
			this.comboLinetype.TabIndex = 7;
			this.comboLinetype.FormattingEnabled = true;
			this.labelLinewidth.AutoSize = true;
			this.labelLinewidth.Location = new Point(218, 102);
			this.labelLinewidth.Name = "labelLinewidth";
			this.labelLinewidth.Text = "Line Width";
			this.comboLinewidth.Location = new Point(300, 99);
			this.comboLinewidth.Name = "comboLinewidth";
			this.comboLinewidth.Size = new Size(156, 20);
			this.comboLinewidth.TabIndex = 8;
			this.comboLinewidth.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboLinewidth.FormattingEnabled = true;
			this.checkVisible.AutoSize = true;
			this.checkVisible.Location = new Point(218, 130);
			this.checkVisible.Name = "checkVisible";
			this.checkVisible.TabIndex = 9;
			this.checkVisible.Text = "Visible";
			this.checkVisible.UseVisualStyleBackColor = true;
			this.checkFrozen.AutoSize = true;
			this.checkFrozen.Location = new Point(340, 130);
			this.checkFrozen.Name = "checkFrozen";
			this.checkFrozen.TabIndex = 10;
			this.checkFrozen.Text = "Frozen";
			this.checkFrozen.UseVisualStyleBackColor = true;
			this.checkPlot.AutoSize = true;
			this.checkPlot.Location = new Point(218, 154);
			this.checkPlot.Name = "checkPlot";
			this.checkPlot.TabIndex = 11;
			this.checkPlot.Text = "Plot";
			this.checkPlot.UseVisualStyleBackColor = true;
			this.checkBreakline.AutoSize = true;
			this.checkBreakline.Location = new Point(340, 154);
			this.checkBreakline.Name = "checkBreakline";
			this.checkBreakline.TabIndex = 12;
			this.checkBreakline.Text = "Break Lines";
			this.checkBreakline.UseVisualStyleBackColor = true;
			this.checkAnnotate.AutoSize = true;
			this.checkAnnotate.Location = new Point(218, 178);
			this.checkAnnotate.Name = "checkAnnotate";
			this.checkAnnotate.TabIndex = 13;
			this.checkAnnotate.Text = "Annotate";
			this.checkAnnotate.UseVisualStyleBackColor = true;
			this.checkLocked.AutoSize = true;
			this.checkLocked.Location = new Point(340, 178);
			this.checkLocked.Name = "checkLocked";
			this.checkLocked.TabIndex = 14;
			this.checkLocked.Text = "Locked";
			this.checkLocked.UseVisualStyleBackColor = true;
			this.checkPointNo.AutoSize = true;
			this.checkPointNo.Location = new Point(218, 202);
			this.checkPointNo.Name = "checkPointNo";
			this.checkPointNo.TabIndex = 15;
			this.checkPointNo.Text = "Plot Numbers";
			this.checkPointNo.UseVisualStyleBackColor = true;
			this.checkPointCross.AutoSize = true;
			this.checkPointCross.Location = new Point(340, 202);
			this.checkPointCross.Name = "checkPointCross";
			this.checkPointCross.TabIndex = 16;
			this.checkPointCross.Text = "Plot Crosses";
			this.checkPointCross.UseVisualStyleBackColor = true;
			this.checkPointHeight.AutoSize = true;
			this.checkPointHeight.Location = new Point(218, 226);
			this.checkPointHeight.Name = "checkPointHeight";
			this.checkPointHeight.TabIndex = 17;
			this.checkPointHeight.Text = "Plot Heights";
			this.checkPointHeight.UseVisualStyleBackColor = true;
			this.checkPointCode.AutoSize = true;
			this.checkPointCode.Location = new Point(340, 226);
			this.checkPointCode.Name = "checkPointCode";
			this.checkPointCode.TabIndex = 18;
			this.checkPointCode.Text = "Plot Codes";
			this.checkPointCode.UseVisualStyleBackColor = true;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.checkPointCode);
			this.groupBox2.Controls.Add(this.checkPointHeight);
			this.groupBox2.Controls.Add(this.checkPointCross);
			this.groupBox2.Controls.Add(this.checkPointNo);
			this.groupBox2.Controls.Add(this.checkLocked);
			this.groupBox2.Controls.Add(this.checkAnnotate);
			this.groupBox2.Controls.Add(this.checkBreakline);
			this.groupBox2.Controls.Add(this.checkPlot);
			this.groupBox2.Controls.Add(this.checkFrozen);
			this.groupBox2.Controls.Add(this.checkVisible);
			this.groupBox2.Controls.Add(this.comboLinewidth);
			this.groupBox2.Controls.Add(this.labelLinewidth);
			this.groupBox2.Controls.Add(this.comboLinetype);
			this.groupBox2.Controls.Add(this.labelLinetype);
			this.groupBox2.Controls.Add(this.textColour);
			this.groupBox2.Controls.Add(this.buttonColour);
			this.groupBox2.Controls.Add(this.textName);
			this.groupBox2.Controls.Add(this.labelName);
			this.groupBox2.Controls.Add(this.buttonCurrent);
			this.groupBox2.Controls.Add(this.buttonDelete);
			this.groupBox2.Controls.Add(this.buttonAdd);
			this.groupBox2.Controls.Add(this.listBoxLayers);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(466, 288);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(310, 293);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(394, 293);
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
			base.ClientSize = new Size(476, 324);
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
