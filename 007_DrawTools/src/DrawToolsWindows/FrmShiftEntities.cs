/*
 * A modal tool form gathers two coordinate fields, a height, two check boxes and a point-selection
 * list, and on Store sends them to the draw area as a "<Shift>" message. Load fills the selection
 * combo from the "Extras.Standard" list and picks a starting entry. The "..." button opens the
 * point-selection editor and remembers which entry to pick again, and ReLoad later rebuilds the
 * list and reselects it. Field indexes 1 to 6 map to controls and captions, with 1 and 2 swapped
 * by EastFirst so focus and error names follow the coordinate order on screen.
 */
using System.Windows.Forms;
using DrawTools;
using Resources;

namespace DrawToolsWindows
{
    internal class FrmShiftEntities : MCModalForm
    {
        public FrmShiftEntities(DrawAreaControl drawArea, string help) : base(drawArea, help)
        {
            InitializeComponent();
            AllowToolsConfigureMenuButton = false;
            HelpTopic = help;
            ToolType = 33;
            // Six matches the six field indexes handled by GetCurrentControl and GetFieldName.
            ControlCountEdit = ControlCountEditInitial = 6;
        }

        public override void MCModalForm_Load(object sender, System.EventArgs e)
        {
            // The flag stays raised for the whole load, so the list filling and selection below
            // happen with it set; it is cleared at the end.
            InternalFlag = true;

            MouseWheelToolOnly = false;
            
            listSelection = new WindowsListPointSelectionEntityManager(Dac);
            listSelection.LoadList("Extras.Standard");
            listSelection.LoadListControl(cbPointSelection);

            InitializeHelperObjects();

            base.MCModalForm_Load(sender, e);

            if (DefaultToSelected)
            {
                // No Current Only for Selection
                listSelection.SelectItem(cbPointSelection, File_MCD.MC_Constants.LayerCurrentSelectionKey);
            }
            else
            {
                // Otherwise the selection saved in the view settings is looked up, with the
                // combo's current index passed as the third argument.
                listSelection.SelectItem(cbPointSelection, App.PgmSet.GetViewSettings.PreviousPointSelection, cbPointSelection.SelectedIndex);
            }

            // Makes sure an entry is selected whenever the list has any; an empty list leaves the
            // index at -1, and GetListEntity then returns null.
            if (cbPointSelection.SelectedIndex == -1 && cbPointSelection.Items.Count > 0)
            {
                cbPointSelection.SelectedIndex = 0;
            }

            CheckEastFirst(LabelXY01, LabelXY02);

            // Wheel events over the combo are routed to the main form's handler, and
            // AllowMouseWheel is turned off on the combo itself.
            cbPointSelection.MouseWheel += Dac.Owner.MainForm_MouseWheel;
            cbPointSelection.AllowMouseWheel = false;

            InternalFlag = false;
        }

        public override System.Drawing.Point GetButtonStoreLocation() => GetButtonStoreLocation(1, buttonStore.Location);

        protected override void ReLoad()
        {
            // The earlier flag value is saved and restored rather than reset to false, so a caller
            // that already raised it still has it raised afterwards.
            bool oldInternalFlag = InternalFlag;

            InternalFlag = true;
            listSelection.LoadList("Extras.Standard");
            listSelection.LoadListControl(cbPointSelection);

            // Select the return        
            listSelection.SelectItem(cbPointSelection, lastItemSelectedText, 0);
            // Clearing the remembered name and the Reload flag limits the reselection to once per
            // edit.
            lastItemSelectedText = "";
            Reload = false;


            InternalFlag = oldInternalFlag;
        }

        private void btnStore_Click(object sender, System.EventArgs e)
        {
            Store();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        public override void SetDefaults(bool forceDefaultValues)
        {
        }

        /// <summary>
        /// Only "PointSelection" is handled here: it selects the entry named by data[0], with 0 as
        /// the third argument. Every other function goes to the base form.
        /// </summary>
        public override void SetExtraStringData(string func, string[] data)
        {
            if (func == "PointSelection")
            {
                listSelection.SelectItem(cbPointSelection, data[0], 0);
                return;
            }

            base.SetExtraStringData(func, data);
        }
      
        /// <summary>
        /// For "PointSelection" this returns the selected list entity, or null when nothing is
        /// selected. Any other function also returns null.
        /// </summary>
        public override object GetListEntity(string func)
        {
            if (func == "PointSelection")
            {
                return (ControlBase.ListEntityBase)cbPointSelection.SelectedItem;
            }

            return null;
        }

        #region "SetFields"

        /// <summary>
        /// With EastFirst false, index 1 becomes 2 and index 2 becomes 1; every other index passes
        /// through unchanged.
        /// </summary>
        public override int AdjustFocus(int ix)
        {
            int retVal = ix;
            switch (ix)
            {
                case 1:
                    retVal = EastFirst ? 1 : 2;
                    break;
                case 2:
                    retVal = EastFirst ? 2 : 1;
                    break;
            }
            return retVal;
        }

        public override void SetFocus(int ix, string error, bool focus, int page, bool activate)
        {
            // The index is translated before the base call, so focus and errors land on the
            // coordinate box shown in that position.
            int newIX = AdjustFocus(ix);
            base.SetFocus(newIX, error, focus, page, activate);
        }

        /// <summary>
        /// Index 1 is always the first coordinate box on screen: textBoxXY01 when EastFirst is
        /// true, else textBoxXY02. Indexes outside 1 to 6 give null.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            Control control = null;

            switch (ix)
            {
                case 1:
                    control = EastFirst ? textBoxXY01 : textBoxXY02;
                    break;
                case 2:
                    control = EastFirst ? textBoxXY02 : textBoxXY01;
                    break;
                case 3:
                    control = textBoxHeight;
                    break;
                case 4:
                    control = checkBoxModify;
                    break;
                case 5:
                    control = checkBoxPointSnap;
                    break;
                case 6:
                    control = cbPointSelection;
                    break;
            }

            return control;

        }

        /// <summary>
        /// Uses the same index mapping as GetCurrentControl; index 6 takes the Number label beside
        /// the selection combo, and unknown indexes give an empty string.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            string fieldName = "";
            switch (ix)
            {
                case 1:
                    fieldName = EastFirst ? LabelXY01.Text : LabelXY02.Text;
                    break;
                case 2:
                    fieldName = EastFirst ? LabelXY02.Text : LabelXY01.Text;
                    break;
                case 3:
                    fieldName = LabelHeight.Text;
                    break;
                case 4:
                    fieldName = checkBoxModify.Text;
                    break;
                case 5:
                    fieldName = checkBoxPointSnap.Text;
                    break;
                case 6:
                    fieldName = LabelNumber.Text;
                    break;
            }

            return fieldName;
        }

        #endregion

        /// <summary>
        /// The base Store runs first, then the data tagged "&lt;Shift&gt;" is sent to the draw
        /// area's control with message 74. The result is StoreComplete as it stands after the send.
        /// </summary>
        public override bool Store()
        {
            string localFunc = "<Shift>";

            base.Store();

            SendMessage(74, GetData(localFunc), Dac.ControlID);
            
            if (StoreComplete)
            {
                // After a completed store, checkBoxModify is cleared with InternalFlag raised, so
                // the next store starts with it off.
                InternalFlag = true;
                // Always goes off
                checkBoxModify.Checked = false;

                InternalFlag = false;
            }

            return StoreComplete;
        }

        private void checkBoxModify_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        private void buttonSelectionEdit_Click(object sender, System.EventArgs e)
        {
            // With nothing selected this index is -1; the record read from it is checked for null
            // below.
            int currentSelectionIndex = cbPointSelection.SelectedIndex;
            var listSelectionRead = listSelection.ReadRecordAt(currentSelectionIndex);

            string toolCommand = "LoadModal";
            string toolArgs = toolCommand;            
            
            if (listSelectionRead != null)
            {
                // For a record keyed 5 this gives "LoadModal:LayerId:5"; without a record only
                // "LoadModal" is sent.
                toolArgs = toolCommand + ":LayerId:" + listSelectionRead.Key.ToString();
                lastItemSelectedText = listSelectionRead.ShortName;
            }

            Dac.CommandPointSelectionLoadModal(toolArgs);
            // Marks the list for rebuilding; ReLoad clears this flag again and reselects
            // lastItemSelectedText.
            Reload = true;

            if (!string.IsNullOrEmpty(Dac.CurrentModalToolReturnData))
            {
                // Non-empty return data from the editor replaces the short name taken above. For
                // example, if the open entry was "A" and the editor returns "B", then "B" is
                // reselected.
                lastItemSelectedText = Dac.CurrentModalToolReturnData;
            }

            SetFocus(1);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// The designer's component container is released only on explicit disposal; the base form
        /// then disposes its own controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmShiftEntities));
            buttonStore = new Button();
            buttonCancel = new Button();
            LabelNumber = new Label();
            LabelXY01 = new Label();
            textBoxXY01 = new ControlLib.DelayTextBox();
            groupBox2 = new GroupBox();
            cbPointSelection = new ControlLib.DelayComboTextBox();
            checkBoxModify = new CheckBox();
            textBoxHeight = new ControlLib.DelayTextBox();
            textBoxXY02 = new ControlLib.DelayTextBox();
            LabelHeight = new Label();
            LabelXY02 = new Label();
            buttonSelectionEdit = new Button();
            checkBoxPointSnap = new CheckBox();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // buttonStore
            // 
            buttonStore.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            buttonStore.Location = new System.Drawing.Point(135, 189);
            buttonStore.Name = "buttonStore";
            buttonStore.Size = new System.Drawing.Size(77, 25);
            buttonStore.TabIndex = 1;
            buttonStore.Text = "Ok";
            buttonStore.UseVisualStyleBackColor = true;
            buttonStore.Click += new System.EventHandler(btnStore_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(219, 189);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(77, 25);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            // 
            // LabelNumber
            // 
            LabelNumber.AutoSize = true;
            LabelNumber.Location = new System.Drawing.Point(8, 16);
            LabelNumber.Name = "LabelNumber";
            LabelNumber.Size = new System.Drawing.Size(44, 13);
            LabelNumber.TabIndex = 0;
            LabelNumber.Text = "Number";
            // 
            // LabelXY01
            // 
            LabelXY01.AutoSize = true;
            LabelXY01.Location = new System.Drawing.Point(8, 41);
            LabelXY01.Name = "LabelXY01";
            LabelXY01.Size = new System.Drawing.Size(36, 13);
            LabelXY01.TabIndex = 2;
            LabelXY01.Text = "XY 01";
            // 
            // textBoxXY01
            // 
            textBoxXY01.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            textBoxXY01.HideOnEnter = false;
            textBoxXY01.Location = new System.Drawing.Point(126, 38);
            textBoxXY01.Name = "textBoxXY01";
            textBoxXY01.Size = new System.Drawing.Size(146, 20);
            textBoxXY01.TabIndex = 3;
            textBoxXY01.UpperCase = false;

            // 
            // groupBox2
            // 
            groupBox2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            groupBox2.Controls.Add(checkBoxPointSnap);
            groupBox2.Controls.Add(cbPointSelection);
            groupBox2.Controls.Add(checkBoxModify);
            groupBox2.Controls.Add(textBoxHeight);
            groupBox2.Controls.Add(textBoxXY02);
            groupBox2.Controls.Add(LabelHeight);
            groupBox2.Controls.Add(LabelXY02);
            groupBox2.Controls.Add(textBoxXY01);
            groupBox2.Controls.Add(LabelXY01);
            groupBox2.Controls.Add(LabelNumber);
            groupBox2.Location = new System.Drawing.Point(8, 1);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(290, 170);
            groupBox2.TabIndex = 0;
            groupBox2.TabStop = false;
            // 
            // cbPointSelection
            // 
            cbPointSelection.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            cbPointSelection.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPointSelection.FormattingEnabled = true;
            cbPointSelection.HideOnEnter = false;
            cbPointSelection.Location = new System.Drawing.Point(126, 12);
            cbPointSelection.Name = "cbPointSelection";
            cbPointSelection.Size = new System.Drawing.Size(145, 21);
            cbPointSelection.TabIndex = 1;
            cbPointSelection.UpperCase = false;
            // 
            // checkBoxModify
            // 
            checkBoxModify.AutoSize = true;
            checkBoxModify.Location = new System.Drawing.Point(126, 119);
            checkBoxModify.Name = "checkBoxModify";
            checkBoxModify.Size = new System.Drawing.Size(72, 17);
            checkBoxModify.TabIndex = 8;
            checkBoxModify.Text = "Shift texts";
            checkBoxModify.UseVisualStyleBackColor = true;
            checkBoxModify.CheckedChanged += new System.EventHandler(checkBoxModify_CheckedChanged);
            // 
            // textBoxHeight
            // 
            textBoxHeight.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            textBoxHeight.HideOnEnter = false;
            textBoxHeight.Location = new System.Drawing.Point(126, 88);
            textBoxHeight.Name = "textBoxHeight";
            textBoxHeight.Size = new System.Drawing.Size(146, 20);
            textBoxHeight.TabIndex = 7;
            textBoxHeight.UpperCase = false;
            // 
            // textBoxXY02
            // 
            textBoxXY02.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            textBoxXY02.HideOnEnter = false;
            textBoxXY02.Location = new System.Drawing.Point(126, 63);
            textBoxXY02.Name = "textBoxXY02";
            textBoxXY02.Size = new System.Drawing.Size(146, 20);
            textBoxXY02.TabIndex = 5;
            textBoxXY02.UpperCase = false;
            // 
            // LabelHeight
            // 
            LabelHeight.AutoSize = true;
            LabelHeight.Location = new System.Drawing.Point(8, 91);
            LabelHeight.Name = "LabelHeight";
            LabelHeight.Size = new System.Drawing.Size(38, 13);
            LabelHeight.TabIndex = 6;
            LabelHeight.Text = "Height";
            // 
            // LabelXY02
            // 
            LabelXY02.AutoSize = true;
            LabelXY02.Location = new System.Drawing.Point(8, 66);
            LabelXY02.Name = "LabelXY02";
            LabelXY02.Size = new System.Drawing.Size(36, 13);
            LabelXY02.TabIndex = 4;
            LabelXY02.Text = "XY 02";
            // 
            // buttonSelectionEdit
            // 
            buttonSelectionEdit.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            buttonSelectionEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            buttonSelectionEdit.Location = new System.Drawing.Point(305, 12);
            buttonSelectionEdit.Name = "buttonSelectionEdit";
            buttonSelectionEdit.Size = new System.Drawing.Size(27, 21);
            buttonSelectionEdit.TabIndex = 3;
            buttonSelectionEdit.Text = "...";
            buttonSelectionEdit.UseVisualStyleBackColor = true;
            buttonSelectionEdit.Click += new System.EventHandler(buttonSelectionEdit_Click);
            // 
            // checkBoxPointSnap
            // 
            checkBoxPointSnap.AutoSize = true;
            checkBoxPointSnap.Location = new System.Drawing.Point(126, 142);
            checkBoxPointSnap.Name = "checkBoxPointSnap";
            checkBoxPointSnap.Size = new System.Drawing.Size(72, 17);
            checkBoxPointSnap.TabIndex = 9;
            checkBoxPointSnap.Text = "Shift texts";
            checkBoxPointSnap.UseVisualStyleBackColor = true;
            // 
            // FrmShiftEntities
            // 
            AcceptButton = buttonStore;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(337, 220);
            Controls.Add(buttonSelectionEdit);
            Controls.Add(buttonCancel);
            Controls.Add(buttonStore);
            Controls.Add(groupBox2);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmShiftEntities";
            ShowInTaskbar = false;
            Text = "Change Datum";
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Created in load, so ReLoad, SetExtraStringData and the edit button all depend on load
        /// having run first.
        /// </summary>
        private WindowsListPointSelectionEntityManager listSelection;

        private System.ComponentModel.IContainer components;
        private Button buttonStore;
        private Button buttonCancel;
        private GroupBox groupBox2;
        private Label LabelNumber;
        private Label LabelXY01;
        private Label LabelHeight;
        private Label LabelXY02;
        private ControlLib.DelayTextBox textBoxXY01;
        private ControlLib.DelayTextBox textBoxXY02;
        private ControlLib.DelayTextBox textBoxHeight;
        private CheckBox checkBoxModify;
        private ControlLib.DelayComboTextBox cbPointSelection;
        private Button buttonSelectionEdit;
        private CheckBox checkBoxPointSnap;
        /// <summary>
        /// Name of the entry to reselect once the selection editor closes; it is empty when no
        /// reselection is pending.
        /// </summary>
        private string lastItemSelectedText = "";
    }
}
