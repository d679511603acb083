/*
 * Collects new attribute values (height, contourable, code, layer and four checkboxes) for a
 * chosen point selection, and on Store sends them to the draw tool as a message tagged
 * "<ModifyPoint>". Load fills three list managers (point selections, layers, symbols) into their
 * combo boxes while InternalFlag is set, then picks either the current selection or the previously
 * used one. The base form reaches the edit controls through 1-based indexes in GetCurrentControl
 * and GetFieldName, and ControlCountEdit of 9 matches those nine cases. The "..." button opens the
 * point selection editor modally and saves an item name in lastItemSelectedText. ReLoad uses that
 * name after refilling the list, while ReloadForm refreshes the layer list and keeps the chosen
 * layer key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlBase;
using ControlLib;
using DrawTools;
using File_MCD;

namespace DrawToolsWindows {
    /// <summary>
    ///   Form for changing the attributes of points
    /// </summary>
    internal class FrmChangeAttributes : MCModalForm {
        // store the management class for the popup lists
        private WindowsListPointSelectionEntityManager listSelection;
        /// <summary>
        /// Fills the symbol combo textBoxCode; its loading is done in SetExtraData("LoadSymbols").
        /// </summary>
        private WindowsListSymbolSelectionManager listSelection1;
        private WindowsListLayerEntityManager listLayer;

        // designer fields
        private IContainer components;
        private Button buttonStore;
        private Button buttonCancel;
        private GroupBox groupBox2;
        private Label LabelNumber;
        private Label LabelHeight;
        private Label LabelCode;
        private Label LabelContourable;
        private DelayComboTextBox cbPointSelection;
        private DelayTextBox textBoxContourable;
        private DelayTextBox textBoxHeight;
        private SymbolComboBox textBoxCode;
        /// <summary>
        /// Going by their designer locations, checkBox1 sits on the Height row, checkBox2 on
        /// Contourable, checkBox3 on Code and checkBox4 on Layer.
        /// </summary>
        private CheckBox checkBox1;
        private CheckBox checkBox3;
        private CheckBox checkBox2;
        private Button buttonSelectionEdit;
        private CheckBox checkBox4;
        private Label LabelLayer;
        private LayerComboBox comboBoxLayer;

        // text of the point selection to restore after reloading
        private string lastItemSelectedText = "";
        // key of the active layer
        private long activelayer = -1L;

        /// <summary>
        ///   Constructor for Modify Window
        /// </summary>
        public FrmChangeAttributes(DrawAreaControl drawArea, string help) : base(drawArea, help) {
            InitializeComponent();
            AllowToolsConfigureMenuButton = false;
            HelpTopic = help;
            // set the fields that need to be restored after loading the object
            ToolType = 43;
            // Nine edit controls, matching the highest index GetCurrentControl resolves; ToolType
            // and these counts are set before Load runs.
            ControlCountEdit = ControlCountEditInitial = 9;
        }

        public override void MCModalForm_Load(object sender, EventArgs e) {
            // Kept true for the whole load so filling and selecting the lists is not taken as user
            // input; it is cleared just before RefreshInput.
            InternalFlag = true;
            // load point selection
            listSelection = new WindowsListPointSelectionEntityManager(Dac);
            listSelection.LoadList("Extras.Standard");
            listSelection.LoadListControl(cbPointSelection);
            // load layer
            listLayer = new WindowsListLayerEntityManager(Dac);
            listLayer.LoadList(null);
            // The layer key is read right after LoadList, before the list is put into the combo
            // box.
            activelayer = listLayer.Key;
            listLayer.LoadListControl(comboBoxLayer);
            // load symbol combo
            listSelection1 = new WindowsListSymbolSelectionManager(Dac);
            // Symbols load through SetExtraData so a later request by the same name takes the same
            // path.
            SetExtraData("LoadSymbols");
            // allow addition of new symbols
            textBoxCode.DropDownStyle = ComboBoxStyle.DropDown;
            // from here on is the standard form handling
            InitializeHelperObjects();
            // Runs only once the lists and helper objects exist; the upper-case flags are set
            // after it.
            base.MCModalForm_Load(sender, e);
            // set some field to the upper/lower case settings from the settings
            textBoxContourable.UpperCase = true;
            textBoxCode.UpperCase = true;
            // DefaultToSelected picks the current-selection key; otherwise the point selection
            // saved in the view settings is looked up, passing the present SelectedIndex along.
            if (DefaultToSelected) {
                // set the selected number from the selection
                listSelection.SelectItem(cbPointSelection, MC_Constants.LayerCurrentSelectionKey);
            } else {
                // set the previously selected point selection
                listSelection.SelectItem(cbPointSelection, App.PgmSet.GetViewSettings.PreviousPointSelection,
                                         cbPointSelection.SelectedIndex);
            }
            // select the first item if nothing is selected
            if (cbPointSelection.SelectedIndex == -1 && cbPointSelection.Items.Count > 0) {
                // Falls back to the first entry; an empty list stays at -1.
                cbPointSelection.SelectedIndex = 0;
            }
            // Every load starts with all four checkboxes cleared.
            checkBox1.Checked = checkBox2.Checked = checkBox3.Checked = checkBox4.Checked = false;
            // pass the mouse wheel of the combo box to the main form
            cbPointSelection.MouseWheel += Dac.Owner.MainForm_MouseWheel;
            // Wheel events on the combo go to the main form, and the combo itself does not scroll
            // its items.
            cbPointSelection.AllowMouseWheel = false;
            InternalFlag = false;
            RefreshInput();
        }

        public override Point GetButtonStoreLocation() {
            return GetButtonStoreLocation(1, buttonStore.Location);
        }

        /// <summary>
        /// reload the form after enabling other columns
        /// </summary>
        protected override void ReLoad() {
            // guarantees that the change of a combobox is not handled
            bool internalFlag = InternalFlag;
            // The earlier flag value is saved and restored rather than cleared, so a caller that
            // already set it keeps it set.
            InternalFlag = true;
            listSelection.LoadList("Extras.Standard");
            listSelection.LoadListControl(cbPointSelection);
            // restore the previously selected item or it uses the first item of the list
            if (!string.IsNullOrEmpty(lastItemSelectedText)) {
                // Reselects the name left by buttonSelectionEdit_Click; the name is then emptied
                // so a later reload cannot reuse it.
                listSelection.SelectItem(cbPointSelection, lastItemSelectedText, -1);
            }
            lastItemSelectedText = "";
            Reload = false;
            InternalFlag = internalFlag;
        }

        public override void ReloadForm() {
            InternalFlag = true;
            // Text and key are taken before the layer list is refilled; the layer is reselected
            // only when there was text and a key of 0 or more.
            string oldLayerItemSelectedText = comboBoxLayer.Text;
            int oldLayerKey = listLayer.GetSelectedKey(comboBoxLayer);
            listLayer.LoadList(null);
            activelayer = listLayer.Key;
            listLayer.LoadListControl(comboBoxLayer);
            if (!string.IsNullOrEmpty(oldLayerItemSelectedText) && oldLayerKey >= 0) {
                listLayer.SelectItem(comboBoxLayer, oldLayerKey);
            }
            InternalFlag = false;
            // from here on is the standard necessary steps
            base.ReloadForm();
        }

        /// <summary>
        /// Store the input data into the database and leave the window
        /// </summary>
        private void btnStore_Click(object sender, EventArgs e) { /// button which initiates storing the form data
            Store();
        }

        private void buttonCancel_Click(object sender, EventArgs e) { /// button to leave the form
            Close();
        }

        /// <summary>
        /// Unknown names give null; the casts pass a null SelectedItem through as null.
        /// </summary>
        public override object GetListEntity(string func) {
            // return the entity of the requested list
            switch (func) {
                case "PointSelection":
                    return (ListEntityBase) cbPointSelection.SelectedItem;
                case "Layer":
                    return (ListEntityBase) comboBoxLayer.SelectedItem;
                case "Code":
                    return (ListEntityBase) textBoxCode.SelectedItem;
            }
            return null;
        }

        public override void SetExtraData(string func) {
            if (func == "LoadSymbols") {
                // load the symbol list and keep the entered text
                string oldText = textBoxCode.Text;
                listSelection1.LoadList(MC_Constants.SymbolType.Symbol, "", 1, true, true);
                listSelection1.LoadList(MC_Constants.SymbolType.Symbol, "", 2, true, false, true);
                listSelection1.LoadListControl(textBoxCode);
                textBoxCode.Text = oldText;
            }
        }

        /// <summary>
        /// Index 1 is the point selection, 2–5 the height, contourable, code and layer inputs, and
        /// 6–9 the checkboxes; any other index gives null.
        /// </summary>
        public override Control GetCurrentControl(int ix) { /// get the current control
            Control retControl = null;
            switch (ix) {
                case 1:
                    retControl = cbPointSelection;
                    break;
                case 2:
                    retControl = textBoxHeight;
                    break;
                case 3:
                    retControl = textBoxContourable;
                    break;
                case 4:
                    retControl = textBoxCode;
                    break;
                case 5:
                    retControl = comboBoxLayer;
                    break;
                case 6:
                    retControl = checkBox1;
                    break;
                case 7:
                    retControl = checkBox2;
                    break;
                case 8:
                    retControl = checkBox3;
                    break;
                case 9:
                    retControl = checkBox4;
                    break;
                default:
                    break;
            }
            return retControl;
        }

        /// <summary>
        /// Only indexes 1–5 have labels; the checkboxes (6–9) and any other index give an empty
        /// string.
        /// </summary>
        public override string GetFieldName(int ix) { /// retrieves the field name from the screen fields
            string retValue = "";
            switch (ix) {
                case 1:
                    retValue = LabelNumber.Text;
                    break;
                case 2:
                    retValue = LabelHeight.Text;
                    break;
                case 3:
                    retValue = LabelContourable.Text;
                    break;
                case 4:
                    retValue = LabelCode.Text;
                    break;
                case 5:
                    retValue = LabelLayer.Text;
                    break;
            }
            return retValue;
        }

        public override bool Store() {
            // perform standard storing
            string func = "<ModifyPoint>";
            // The base store runs first so StoreComplete is set before it is returned; the payload
            // from GetData is then sent to the drawing area's control ID.
            base.Store();
            // send message to the tool
            SendMessage(74, GetData(func), Dac.ControlID);
            return StoreComplete;
        }

        private void buttonSelectionEdit_Click(object sender, EventArgs e) {
            // With nothing selected the index is -1; a null entity leaves the command as
            // "LoadModal" alone, while a key of 12 gives "LoadModal:LayerId:12".
            int index = cbPointSelection.SelectedIndex;
            ListEntityBase entity = listSelection.ReadRecordAt(index);
            // build the command for the point selection editor
            string transfer = "LoadModal";
            string command = transfer;
            if (entity != null) {
                command = transfer + ":LayerId:" + entity.Key;
                lastItemSelectedText = entity.ShortName;
            }
            Dac.CommandPointSelectionLoadModal(command);
            // reload the form
            Reload = true;
            // read back the point selection returned by the editor
            if (!string.IsNullOrEmpty(Dac.CurrentModalToolReturnData)) {
                // A name returned by the editor replaces the one taken from the entity.
                lastItemSelectedText = Dac.CurrentModalToolReturnData;
            }
            // Focus goes back to control 1, the point selection combo.
            SetFocus(1);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the tab indexes within groupBox2 run label, input, checkbox row by row.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmChangeAttributes));
            buttonStore = new Button();
            buttonCancel = new Button();
            LabelNumber = new Label();
            cbPointSelection = new DelayComboTextBox();
            groupBox2 = new GroupBox();
            checkBox3 = new CheckBox();
            checkBox2 = new CheckBox();
            checkBox1 = new CheckBox();
            textBoxCode = new SymbolComboBox();
            textBoxContourable = new DelayTextBox();
            textBoxHeight = new DelayTextBox();
            LabelCode = new Label();
            LabelContourable = new Label();
            LabelHeight = new Label();
            buttonSelectionEdit = new Button();
            LabelLayer = new Label();
            checkBox4 = new CheckBox();
            comboBoxLayer = new LayerComboBox();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // buttonStore
            // 
            buttonStore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonStore.Location = new Point(49, 158);
            buttonStore.Name = "buttonStore";
            buttonStore.Size = new Size(77, 25);
            buttonStore.TabIndex = 1;
            buttonStore.Text = "Change";
            buttonStore.UseVisualStyleBackColor = true;
            buttonStore.Click += btnStore_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(133, 158);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(77, 25);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // LabelNumber
            // 
            LabelNumber.AutoSize = true;
            LabelNumber.Location = new Point(8, 16);
            LabelNumber.Name = "LabelNumber";
            LabelNumber.Size = new Size(44, 13);
            LabelNumber.TabIndex = 0;
            LabelNumber.Text = "Number";
            // 
            // cbPointSelection
            // 
            cbPointSelection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbPointSelection.HideOnEnter = false;
            cbPointSelection.Location = new Point(91, 13);
            cbPointSelection.Name = "cbPointSelection";
            cbPointSelection.Size = new Size(97, 21);
            cbPointSelection.TabIndex = 1;
            cbPointSelection.UpperCase = false;
            // 
            // groupBox2
            // 
            groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox2.Controls.Add(comboBoxLayer);
            groupBox2.Controls.Add(checkBox4);
            groupBox2.Controls.Add(LabelLayer);
            groupBox2.Controls.Add(checkBox3);
            groupBox2.Controls.Add(checkBox2);
            groupBox2.Controls.Add(checkBox1);
            groupBox2.Controls.Add(textBoxCode);
            groupBox2.Controls.Add(textBoxContourable);
            groupBox2.Controls.Add(textBoxHeight);
            groupBox2.Controls.Add(LabelCode);
            groupBox2.Controls.Add(LabelContourable);
            groupBox2.Controls.Add(LabelHeight);
            groupBox2.Controls.Add(cbPointSelection);
            groupBox2.Controls.Add(LabelNumber);
            groupBox2.Location = new Point(4, -3);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(205, 146);
            groupBox2.TabIndex = 0;
            groupBox2.TabStop = false;
            // 
            // checkBox3
            // 
            checkBox3.AutoSize = true;
            checkBox3.FlatStyle = FlatStyle.Flat;
            checkBox3.Location = new Point(91, 91);
            checkBox3.Name = "checkBox3";
            checkBox3.Size = new Size(12, 11);
            checkBox3.TabIndex = 9;
            checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            checkBox2.AutoSize = true;
            checkBox2.FlatStyle = FlatStyle.Flat;
            checkBox2.Location = new Point(91, 65);
            checkBox2.Name = "checkBox2";
            checkBox2.Size = new Size(12, 11);
            checkBox2.TabIndex = 6;
            checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            checkBox1.AutoSize = true;
            checkBox1.FlatStyle = FlatStyle.Flat;
            checkBox1.Location = new Point(91, 39);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new Size(12, 11);
            checkBox1.TabIndex = 3;
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // textBoxCode
            // 
            textBoxCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxCode.HideOnEnter = false;
            textBoxCode.Location = new Point(111, 90);
            textBoxCode.Name = "textBoxCode";
            textBoxCode.Size = new Size(77, 20);
            textBoxCode.TabIndex = 10;
            textBoxCode.UpperCase = false;
            // 
            // textBoxContourable
            // 
            textBoxContourable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxContourable.HideOnEnter = false;
            textBoxContourable.Location = new Point(111, 64);
            textBoxContourable.Name = "textBoxContourable";
            textBoxContourable.Size = new Size(77, 20);
            textBoxContourable.TabIndex = 7;
            textBoxContourable.UpperCase = false;
            // 
            // textBoxHeight
            // 
            textBoxHeight.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxHeight.HideOnEnter = false;
            textBoxHeight.Location = new Point(111, 38);
            textBoxHeight.Name = "textBoxHeight";
            textBoxHeight.Size = new Size(77, 20);
            textBoxHeight.TabIndex = 4;
            textBoxHeight.UpperCase = false;
            // 
            // LabelCode
            // 
            LabelCode.AutoSize = true;
            LabelCode.Location = new Point(8, 91);
            LabelCode.Name = "LabelCode";
            LabelCode.Size = new Size(32, 13);
            LabelCode.TabIndex = 8;
            LabelCode.Text = "Code";
            // 
            // LabelContourable
            // 
            LabelContourable.AutoSize = true;
            LabelContourable.Location = new Point(8, 66);
            LabelContourable.Name = "LabelContourable";
            LabelContourable.Size = new Size(64, 13);
            LabelContourable.TabIndex = 5;
            LabelContourable.Text = "Contourable";
            // 
            // LabelHeight
            // 
            LabelHeight.AutoSize = true;
            LabelHeight.Location = new Point(8, 41);
            LabelHeight.Name = "LabelHeight";
            LabelHeight.Size = new Size(38, 13);
            LabelHeight.TabIndex = 2;
            LabelHeight.Text = "Height";
            // 
            // buttonSelectionEdit
            // 
            buttonSelectionEdit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonSelectionEdit.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            buttonSelectionEdit.Location = new Point(217, 12);
            buttonSelectionEdit.Name = "buttonSelectionEdit";
            buttonSelectionEdit.Size = new Size(27, 21);
            buttonSelectionEdit.TabIndex = 4;
            buttonSelectionEdit.Text = "...";
            buttonSelectionEdit.UseVisualStyleBackColor = true;
            buttonSelectionEdit.Click += buttonSelectionEdit_Click;
            // 
            // LabelLayer
            // 
            LabelLayer.AutoSize = true;
            LabelLayer.Location = new Point(8, 116);
            LabelLayer.Name = "LabelLayer";
            LabelLayer.Size = new Size(33, 13);
            LabelLayer.TabIndex = 11;
            LabelLayer.Text = "Layer";
            // 
            // checkBox4
            // 
            checkBox4.AutoSize = true;
            checkBox4.FlatStyle = FlatStyle.Flat;
            checkBox4.Location = new Point(91, 117);
            checkBox4.Name = "checkBox4";
            checkBox4.Size = new Size(12, 11);
            checkBox4.TabIndex = 12;
            checkBox4.UseVisualStyleBackColor = true;
            // 
            // comboBoxLayer
            // 
            comboBoxLayer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboBoxLayer.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxLayer.FormattingEnabled = true;
            comboBoxLayer.HideOnEnter = false;
            comboBoxLayer.Location = new Point(111, 116);
            comboBoxLayer.Name = "comboBoxLayer";
            comboBoxLayer.Size = new Size(77, 21);
            comboBoxLayer.TabIndex = 13;
            comboBoxLayer.UpperCase = false;
            // 
            // FrmChangeAttributes
            // 
            AcceptButton = buttonStore;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(251, 189);
            Controls.Add(buttonSelectionEdit);
            Controls.Add(buttonCancel);
            Controls.Add(buttonStore);
            Controls.Add(groupBox2);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmChangeAttributes";
            ShowInTaskbar = false;
            Text = "Change Attributes";
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
        }
    }
}
