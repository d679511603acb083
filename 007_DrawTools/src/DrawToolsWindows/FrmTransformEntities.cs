/*
 * A modal Windows Forms dialog collects transform input: two from/to point pairs, a scale, a
 * rotation, Unity Scale and Include Text flags, and a point selection picked from a combo list. On
 * load it fills that list and picks either the current selection or the previously used one. It
 * also matches the scale field's colours to whether the field is enabled. The base class reaches
 * the nine inputs by index through GetCurrentControl and GetFieldName, so both must keep the same
 * numbering. Store goes on only when base.Store returns true, and then sends the gathered data,
 * tagged "<Transform>", as message 74 to the draw area's control.
 */
using System;
using System.Windows.Forms;
using ControlLib;
using ControlBase;
using System.Drawing;
using DrawTools;
using System.Linq;

namespace DrawToolsWindows
{
    internal class FrmTransformEntities : MCModalForm
    {
        #region Attributes and Properties

         /// <summary>
         /// Built on load from Dac, this loads the "Extras.Standard" list and fills cbSelection
         /// with it. The selection edit handler also uses it to read the record at the combo's
         /// index.
         /// </summary>
         private WindowsListPointSelectionEntityManager listSelection;

         private System.ComponentModel.IContainer components;

         private Button buttonStore;
         private Button buttonCancel;
         private GroupBox groupBox2;
         private Label labelSelection;
         private Label labelFrom1;
         private Label labelTo1;
         private Label labelFrom2;
         private DelayTextBox textBoxFrom1;
         private DelayTextBox textBoxFrom2;
         private DelayTextBox textBoxTo1;
         private CheckBox checkBoxUnity;
         private DelayComboTextBox cbSelection;
         private Button buttonSelectionEdit;
         private DelayTextBox textBoxRotate;
         private DelayTextBox textBoxScale;
         private DelayTextBox textBoxTo2;
         private Label labelRotate;
         private Label labelScale;
         private Label labelTo2;
         private CheckBox checkBoxText;
         private Button buttonCalc;

         /// <summary>
         /// Short name of the item to reselect after the selection editor closes. The edit handler
         /// sets it, and ReLoad uses it and then clears it. While it is empty, ReLoad selects
         /// nothing itself.
         /// </summary>
         private string lastItemSelectedText = "";

        #endregion


        #region Constructors

        public FrmTransformEntities(DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {

            InitializeComponent();

            AllowToolsConfigureMenuButton = false;

            // Resolve ajuda aqui para entrar na Heap, evitando lentidão a cada carregamento
            HelpTopic = help;
            ToolType = 35;
            // Nine matches the index range 1 to 9 handled by GetCurrentControl and GetFieldName.
            // Adding an input means updating all three.
            ControlCountEdit = ControlCountEditInitial = 9;

        }

        #endregion


        #region Private and Internal Methods


         public override void MCModalForm_Load(object sender, EventArgs e)
         {
         
            // Load runs with InternalFlag raised and lowers it only at the end. ReLoad and Store
            // raise it the same way around changes they make to controls themselves.
            InternalFlag = true;

            listSelection = new WindowsListPointSelectionEntityManager(Dac);
            listSelection.LoadList("Extras.Standard");
            listSelection.LoadListControl(cbSelection);

            InitializeHelperObjects();

            base.MCModalForm_Load(sender, e);

            //Ao clicar em add, force usar a seleção atual
            if (DefaultToSelected)
            {
                listSelection.SelectItem(cbSelection,File_MCD.MC_Constants.LayerCurrentSelectionKey);
            }
            else
            {
                listSelection.SelectItem(cbSelection, App.PgmSet.GetViewSettings.PreviousPointSelection, cbSelection.SelectedIndex);
            }

            // If neither choice matched an entry, the first item is taken, so a non-empty list
            // never leaves the combo without a selection. An empty list stays at -1.
            if ((cbSelection.SelectedIndex == -1) && (cbSelection.Items.Count > 0))
                cbSelection.SelectedIndex = 0;

            // Wheel events over the combo go to the main form's handler, and AllowMouseWheel is
            // turned off on the combo.
            cbSelection.MouseWheel += Dac.Owner.MainForm_MouseWheel;
            cbSelection.AllowMouseWheel = false;

            // This reapplies the scale colours to match the field's current Enabled state after
            // the base load has run.
            if (textBoxScale.Enabled) SetExtraData("EnableScale");
            else SetExtraData("DisableScale");

            InternalFlag = false;

        }

         public override void MCModalForm_Enter(object sender, System.EventArgs e)
         {
             // Each time the form is entered, the Ok button follows StoreLocked. The Calc handler
             // does the same after recalculating.
             buttonStore.Enabled = !StoreLocked;
             base.MCModalForm_Enter(sender, e);
         }

         protected override void ReLoad()
         {
             // The previous flag value is saved and restored instead of being set to false, so a
             // ReLoad that runs while the flag is already raised leaves it raised.
             Boolean flagAuxiliary = InternalFlag;
             InternalFlag = true;

             listSelection.LoadList("Extras.Standard");
             listSelection.LoadListControl(cbSelection);

             if (!string.IsNullOrEmpty(lastItemSelectedText))
             {
                 listSelection.SelectItem(cbSelection, lastItemSelectedText, 0);
             }
             // Clearing it means a later reload with no edit in between won't reselect a stale
             // item.
             lastItemSelectedText = "";

             // Clearing Reload marks the list as rebuilt. buttonSelectionEdit_Click sets it to
             // true.
             Reload = false;

             InternalFlag = flagAuxiliary;
         }

         public override object GetListEntity(string func)
         {

            switch (func)
            {
                case "PointSelection":
                    {
                        // Only the "PointSelection" key is answered, with the combo's selected
                        // item. Any other key returns null.
                        return cbSelection.SelectedItem;
                    }
            }

            return null;
        }

        private void btnStore_Click(object sender, EventArgs e)
        {

            if (!Store())
            {
                ErrorBox("mc.Error.Store.Not.Ready.Text");
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        public override Point GetButtonStoreLocation()
        {
            return GetButtonStoreLocation(1, buttonStore.Location);
        }

        public override void SetExtraData(string func)
        {

            // An enabled scale field is shown in red and a disabled one in black. Any other func
            // value only reaches the base class.
            if (func == "EnableScale")
            {
                textBoxScale.Enabled = true;
                labelScale.ForeColor = Color.Red;
                textBoxScale.ForeColor = Color.Red;
            }
            else if (func == "DisableScale")
            {
                textBoxScale.Enabled = false;
                labelScale.ForeColor = Color.Black;
                textBoxScale.ForeColor = Color.Black;
            }

            base.SetExtraData(func);
        }

        #endregion


        #region Classe Métodos Abstratos

        public override Control GetCurrentControl(int ix)
        {

            Control ctrl = null;

            // For example, index 5 gives textBoxScale, which GetFieldName pairs with labelScale.
            // Indexes outside 1 to 9 return null.
            switch (ix)
            {
                case 1:
                    ctrl = textBoxFrom1;
                    break;
                case 2:
                    ctrl = textBoxTo1;
                    break;
                case 3:
                    ctrl = textBoxFrom2;
                    break;
                case 4:
                    ctrl = textBoxTo2;
                    break;
                    
                case 5:
                    ctrl = textBoxScale;
                    break;
                case 6:
                    ctrl = textBoxRotate;
                    break;
                case 7:
                    ctrl = checkBoxUnity;
                    break;
                case 8:
                    ctrl = checkBoxText;
                    break;

                case 9:
                    ctrl = cbSelection;
                    break;
            }

            return ctrl;
        }

        public override string GetFieldName(Int32 ix)
        {
            // Outside 1 to 9 this stays empty. The two checkboxes use their own Text as the field
            // name, since they have no label.
            string fieldName = "";

            switch (ix)
            {
                case 1:
                    fieldName = labelFrom1.Text;
                    break;
                case 2:
                    fieldName = labelTo1.Text;
                    break;
                case 3:
                    fieldName = labelFrom2.Text;
                    break;
                case 4:
                    fieldName = labelTo2.Text;
                    break;

                case 5:
                    fieldName = labelScale.Text;
                    break;

                case 6:
                    fieldName = labelRotate.Text;
                    break;
                case 7:
                    fieldName = checkBoxUnity.Text;
                    break;
                case 8:
                    fieldName = checkBoxText.Text;
                    break;

                case 9:
                    fieldName = labelSelection.Text;
                    break;

            }

            return fieldName;
        }


        public override Boolean Store()
        {
            var startTag = "<Transform>";

            Boolean bReturn = base.Store();
            
            if (bReturn == true)
            {
                //                  Aqui chama p itf do componente entity
                SendMessage(74, GetData(startTag), Dac.ControlID);
    
                // After a complete store, Unity Scale is unchecked. If it was checked,
                // CheckedChanged fires and re-enables the scale field in red.
                if(StoreComplete)
                {
                    InternalFlag = true;
                    this.checkBoxUnity.Checked = false;
                    InternalFlag = false;
                }
            }

            return bReturn;
        }

        #endregion

        private void buttonCalc_Click(object sender, EventArgs e)
        {
            // Sends "<InputChanged2>" through the base class, then refreshes the Ok button from
            // StoreLocked.
            InputChangedSendMessage("<InputChanged2>");
            buttonStore.Enabled = !StoreLocked;
        }

        private void buttonSelectionEdit_Click(object sender, EventArgs e)
        {
            int index = cbSelection.SelectedIndex;

            var ledItemSelected = listSelection.ReadRecordAt(index);

            var baseCommand = "LoadModal";
            string command = baseCommand;
            
            // When no record comes back, the command stays "LoadModal". Otherwise it carries the
            // layer key: key 12 gives "LoadModal:LayerId:12".
            if (ledItemSelected != null)
            {
                command = baseCommand + ":LayerId:" + ledItemSelected.Key.ToString();
                lastItemSelectedText = ledItemSelected.ShortName;
            }



            Dac.CommandPointSelectionLoadModal(command);

            // Non-empty data returned by the modal tool overrides the short name remembered above,
            // so ReLoad reselects what the tool returned.
            if (!string.IsNullOrEmpty(Dac.CurrentModalToolReturnData))
            {
                lastItemSelectedText = Dac.CurrentModalToolReturnData;
            }

            Reload = true;

            SetFocus(1);  // Sem esta linha, o AUTOCAD trava o foco na janela PILOT, impedindo o ReLoad da tela

        }

        private void checkBoxUnity_CheckedChanged(object sender, EventArgs e)
        {
            // Checking Unity Scale disables the scale field and shows it in black. Unchecking
            // enables it and shows it in red.
            textBoxScale.Enabled = (!this.checkBoxUnity.Checked);

            if (textBoxScale.Enabled) SetExtraData("EnableScale");
            else SetExtraData("DisableScale");


        }


        protected override void Dispose( bool disposing )
        {
            // The components container is disposed only on an explicit dispose and only when it
            // exists.
            if ( disposing && (components != null) )
                components.Dispose();

            base.Dispose( disposing );
        }

        /// <summary>
        /// All inputs sit inside groupBox2, while the Ok, Cancel, Calc and "..." buttons sit on the
        /// form itself. Ok is the AcceptButton and Cancel the CancelButton, so Enter runs
        /// btnStore_Click and Escape runs buttonCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTransformEntities));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelSelection = new System.Windows.Forms.Label();
            this.labelFrom1 = new System.Windows.Forms.Label();
            this.textBoxFrom1 = new ControlLib.DelayTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxText = new System.Windows.Forms.CheckBox();
            this.labelRotate = new System.Windows.Forms.Label();
            this.checkBoxUnity = new System.Windows.Forms.CheckBox();
            this.labelScale = new System.Windows.Forms.Label();
            this.labelTo2 = new System.Windows.Forms.Label();
            this.textBoxRotate = new ControlLib.DelayTextBox();
            this.textBoxScale = new ControlLib.DelayTextBox();
            this.textBoxTo2 = new ControlLib.DelayTextBox();
            this.cbSelection = new ControlLib.DelayComboTextBox();
            this.textBoxTo1 = new ControlLib.DelayTextBox();
            this.textBoxFrom2 = new ControlLib.DelayTextBox();
            this.labelTo1 = new System.Windows.Forms.Label();
            this.labelFrom2 = new System.Windows.Forms.Label();
            this.buttonSelectionEdit = new System.Windows.Forms.Button();
            this.buttonCalc = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(101, 256);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 2;
            this.buttonStore.Text = "Ok";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(185, 256);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelSelection
            // 
            this.labelSelection.AutoSize = true;
            this.labelSelection.Location = new System.Drawing.Point(8, 16);
            this.labelSelection.Name = "labelSelection";
            this.labelSelection.Size = new System.Drawing.Size(51, 13);
            this.labelSelection.TabIndex = 4;
            this.labelSelection.Text = "Selection";
            // 
            // labelFrom1
            // 
            this.labelFrom1.AutoSize = true;
            this.labelFrom1.Location = new System.Drawing.Point(8, 41);
            this.labelFrom1.Name = "labelFrom1";
            this.labelFrom1.Size = new System.Drawing.Size(52, 13);
            this.labelFrom1.TabIndex = 5;
            this.labelFrom1.Text = "Pt From 1";
            // 
            // textBoxFrom1
            // 
            this.textBoxFrom1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFrom1.HideOnEnter = false;
            this.textBoxFrom1.Location = new System.Drawing.Point(126, 38);
            this.textBoxFrom1.Name = "textBoxFrom1";
            this.textBoxFrom1.Size = new System.Drawing.Size(116, 20);
            this.textBoxFrom1.TabIndex = 1;
            this.textBoxFrom1.UpperCase = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.checkBoxText);
            this.groupBox2.Controls.Add(this.labelRotate);
            this.groupBox2.Controls.Add(this.checkBoxUnity);
            this.groupBox2.Controls.Add(this.labelScale);
            this.groupBox2.Controls.Add(this.labelTo2);
            this.groupBox2.Controls.Add(this.textBoxRotate);
            this.groupBox2.Controls.Add(this.textBoxScale);
            this.groupBox2.Controls.Add(this.textBoxTo2);
            this.groupBox2.Controls.Add(this.cbSelection);
            this.groupBox2.Controls.Add(this.textBoxTo1);
            this.groupBox2.Controls.Add(this.textBoxFrom2);
            this.groupBox2.Controls.Add(this.labelTo1);
            this.groupBox2.Controls.Add(this.labelFrom2);
            this.groupBox2.Controls.Add(this.textBoxFrom1);
            this.groupBox2.Controls.Add(this.labelFrom1);
            this.groupBox2.Controls.Add(this.labelSelection);
            this.groupBox2.Location = new System.Drawing.Point(4, -3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(260, 252);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // checkBoxText
            // 
            this.checkBoxText.AutoSize = true;
            this.checkBoxText.Location = new System.Drawing.Point(125, 224);
            this.checkBoxText.Name = "checkBoxText";
            this.checkBoxText.Size = new System.Drawing.Size(85, 17);
            this.checkBoxText.TabIndex = 8;
            this.checkBoxText.Text = "Include Text";
            this.checkBoxText.UseVisualStyleBackColor = true;
            // 
            // labelRotate
            // 
            this.labelRotate.AutoSize = true;
            this.labelRotate.Location = new System.Drawing.Point(8, 169);
            this.labelRotate.Name = "labelRotate";
            this.labelRotate.Size = new System.Drawing.Size(39, 13);
            this.labelRotate.TabIndex = 13;
            this.labelRotate.Text = "Rotate";
            // 
            // checkBoxUnity
            // 
            this.checkBoxUnity.AutoSize = true;
            this.checkBoxUnity.Location = new System.Drawing.Point(125, 197);
            this.checkBoxUnity.Name = "checkBoxUnity";
            this.checkBoxUnity.Size = new System.Drawing.Size(80, 17);
            this.checkBoxUnity.TabIndex = 7;
            this.checkBoxUnity.Text = "Unity Scale";
            this.checkBoxUnity.UseVisualStyleBackColor = true;
            this.checkBoxUnity.CheckedChanged += new System.EventHandler(this.checkBoxUnity_CheckedChanged);
            // 
            // labelScale
            // 
            this.labelScale.AutoSize = true;
            this.labelScale.Location = new System.Drawing.Point(8, 143);
            this.labelScale.Name = "labelScale";
            this.labelScale.Size = new System.Drawing.Size(34, 13);
            this.labelScale.TabIndex = 12;
            this.labelScale.Text = "Scale";
            // 
            // labelTo2
            // 
            this.labelTo2.AutoSize = true;
            this.labelTo2.Location = new System.Drawing.Point(8, 117);
            this.labelTo2.Name = "labelTo2";
            this.labelTo2.Size = new System.Drawing.Size(42, 13);
            this.labelTo2.TabIndex = 11;
            this.labelTo2.Text = "Pt To 2";
            // 
            // textBoxRotate
            // 
            this.textBoxRotate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxRotate.HideOnEnter = false;
            this.textBoxRotate.Location = new System.Drawing.Point(125, 166);
            this.textBoxRotate.Name = "textBoxRotate";
            this.textBoxRotate.Size = new System.Drawing.Size(116, 20);
            this.textBoxRotate.TabIndex = 6;
            this.textBoxRotate.UpperCase = false;
            // 
            // textBoxScale
            // 
            this.textBoxScale.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxScale.HideOnEnter = false;
            this.textBoxScale.Location = new System.Drawing.Point(125, 140);
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Size = new System.Drawing.Size(116, 20);
            this.textBoxScale.TabIndex = 5;
            this.textBoxScale.UpperCase = false;
            // 
            // textBoxTo2
            // 
            this.textBoxTo2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTo2.HideOnEnter = false;
            this.textBoxTo2.Location = new System.Drawing.Point(125, 114);
            this.textBoxTo2.Name = "textBoxTo2";
            this.textBoxTo2.Size = new System.Drawing.Size(116, 20);
            this.textBoxTo2.TabIndex = 4;
            this.textBoxTo2.UpperCase = false;
            // 
            // cbSelection
            // 
            this.cbSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSelection.FormattingEnabled = true;
            this.cbSelection.HideOnEnter = false;
            this.cbSelection.Location = new System.Drawing.Point(126, 12);
            this.cbSelection.Name = "cbSelection";
            this.cbSelection.Size = new System.Drawing.Size(115, 21);
            this.cbSelection.TabIndex = 0;
            this.cbSelection.UpperCase = false;
            // 
            // textBoxTo1
            // 
            this.textBoxTo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTo1.HideOnEnter = false;
            this.textBoxTo1.Location = new System.Drawing.Point(126, 63);
            this.textBoxTo1.Name = "textBoxTo1";
            this.textBoxTo1.Size = new System.Drawing.Size(116, 20);
            this.textBoxTo1.TabIndex = 2;
            this.textBoxTo1.UpperCase = false;
            // 
            // textBoxFrom2
            // 
            this.textBoxFrom2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFrom2.HideOnEnter = false;
            this.textBoxFrom2.Location = new System.Drawing.Point(125, 88);
            this.textBoxFrom2.Name = "textBoxFrom2";
            this.textBoxFrom2.Size = new System.Drawing.Size(116, 20);
            this.textBoxFrom2.TabIndex = 3;
            this.textBoxFrom2.UpperCase = false;
            // 
            // labelTo1
            // 
            this.labelTo1.AutoSize = true;
            this.labelTo1.Location = new System.Drawing.Point(6, 66);
            this.labelTo1.Name = "labelTo1";
            this.labelTo1.Size = new System.Drawing.Size(42, 13);
            this.labelTo1.TabIndex = 7;
            this.labelTo1.Text = "Pt To 1";
            // 
            // labelFrom2
            // 
            this.labelFrom2.AutoSize = true;
            this.labelFrom2.Location = new System.Drawing.Point(8, 91);
            this.labelFrom2.Name = "labelFrom2";
            this.labelFrom2.Size = new System.Drawing.Size(49, 13);
            this.labelFrom2.TabIndex = 6;
            this.labelFrom2.Text = "Pt from 2";
            // 
            // buttonSelectionEdit
            // 
            this.buttonSelectionEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelectionEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSelectionEdit.Location = new System.Drawing.Point(271, 12);
            this.buttonSelectionEdit.Name = "buttonSelectionEdit";
            this.buttonSelectionEdit.Size = new System.Drawing.Size(27, 21);
            this.buttonSelectionEdit.TabIndex = 4;
            this.buttonSelectionEdit.Text = "...";
            this.buttonSelectionEdit.UseVisualStyleBackColor = true;
            this.buttonSelectionEdit.Click += new System.EventHandler(this.buttonSelectionEdit_Click);
            // 
            // buttonCalc
            // 
            this.buttonCalc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCalc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCalc.Location = new System.Drawing.Point(6, 260);
            this.buttonCalc.Name = "buttonCalc";
            this.buttonCalc.Size = new System.Drawing.Size(55, 21);
            this.buttonCalc.TabIndex = 1;
            this.buttonCalc.Text = "Calc";
            this.buttonCalc.UseVisualStyleBackColor = true;
            this.buttonCalc.Click += new System.EventHandler(this.buttonCalc_Click);
            // 
            // FrmTransformEntities
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(303, 287);
            this.Controls.Add(this.buttonCalc);
            this.Controls.Add(this.buttonSelectionEdit);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTransformEntities";
            this.ShowInTaskbar = false;
            this.Text = "Transform";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
