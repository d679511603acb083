/*
 * Collects the settings for saving a title block file: two layer names and an insert point code, a
 * north point symbol name, and a unit of distance. On load, the symbol list is filled into the
 * combo box and default names are written if the helper objects initialise. If no unit is checked,
 * one is picked from the program's distance settings. The file name arrives through
 * SetExtraStringData before load and is shown in the title. Store sends the collected data with
 * message 74 and closes the form through Final once StoreComplete is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ControlLib;
using File_MCD;

namespace DrawToolsWindows
{
    /// <summary>
    /// Dialog to Save standard title block symbols.
    /// </summary>
    internal class FrmSaveTitleBlock : DrawToolsWindows.MCModalForm
    {

        /// <summary>
        /// Created in MCModalForm_Load before SetExtraData("LoadSymbols"), which reads it, so it
        /// must exist before that call.
        /// </summary>
        private WindowsListSymbolSelectionManager listSelection1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxA10;
        private System.Windows.Forms.Label labelName10;
        private ControlLib.DelayTextBox textBoxName10;
        private ControlLib.DelayTextBox textBoxName20;
        private System.Windows.Forms.Label labelName20;
        private System.Windows.Forms.GroupBox groupBoxA20;
        private ControlLib.DelayTextBox textBoxName30;
        private System.Windows.Forms.Label labelName30;
        private System.Windows.Forms.GroupBox groupBoxA30;
        /// <summary>
        /// Symbol combo box whose list is rebuilt by SetExtraData; its typed text is kept across
        /// the rebuild.
        /// </summary>
        private ControlLib.SymbolComboBox textBoxName40;
        private System.Windows.Forms.Label labelName40;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// From the designer text, radioButton1 to radioButton4 are Metre, Millimetre, Feet and
        /// Inch; all sit in groupBox1, so only one can be checked.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton4;

        /// <summary>
        /// Filled only by SetExtraStringData("FileName"); if that is never called, the title ends
        /// with " ()".
        /// </summary>
        string fileName = "";
        
        /// <summary>
        /// Initializes a new instance of FrmSaveTitleBlock class.
        /// </summary>
        /// <param name="drawArea">Drawing area.</param>
        /// <param name="help">Help topic.</param>
        public FrmSaveTitleBlock(DrawTools.DrawAreaControl drawArea, String help)
            : base(drawArea, help)
        {
            InitializeComponent();
            // InitializeComponent sets ShowInTaskbar to false, so this later assignment is the one
            // that takes effect.
            this.ShowInTaskbar = true;
            AllowToolsConfigureMenuButton = false;
            this.ToolType = 70;
            // Eight edit controls, matching cases 1 to 8 of GetCurrentControl and GetFieldName.
            ControlCountEdit = ControlCountEditInitial = 8;
        }
        
        /// <summary>
        /// OnLoad event overridden to perform local activity.
        /// </summary>
        public override void MCModalForm_Load(Object sender, EventArgs e)
        {
            //***********  ALWAYS KEEP THIS AS THE FIRST LINE ************
            InternalFlag = true;
            // The manager is built from Dac and replaced on each load.
            listSelection1 = new WindowsListSymbolSelectionManager(Dac);
            
            SetExtraData("LoadSymbols");
            textBoxName40.DropDownStyle = ComboBoxStyle.DropDown;

            // The default names are written only when InitializeHelperObjects returns true;
            // otherwise the boxes keep whatever they already hold.
            if (this.InitializeHelperObjects())
            {
                textBoxName10.Text = "WINDOW";
                textBoxName20.Text = "IP";
                textBoxName30.Text = "BORDER";

                textBoxName40.Text = "NORTH";
            }

            base.MCModalForm_Load(sender, e);


            // SetScreenRadio runs after the base load and RefreshInput, so any unit already
            // checked by then is kept rather than overwritten.
            this.RefreshInput();
            SetScreenRadio();

            // For example, a file name "A" gives the title "Save Title Block File (A)".
            Text = Text + " (" + fileName + ")";
            SetFocus(1);

            //***********  ALWAYS KEEP THIS AS THE ENDING LINE ************
            InternalFlag = false;
        }

        #region FrmSaveTitleBlock Methods

        private void btnStore_Click(object sender, EventArgs e)
        {
            Store();
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Final();
        }

        /// <summary>
        /// The previous InternalFlag value is saved and restored, so a call made during load, where
        /// the flag is already true, leaves it true. When no unit is checked, the settings are
        /// tested in order: metre, millimetre, then inch. If none is set, Feet is checked.
        /// </summary>
        private void SetScreenRadio()
        {
            bool hold = InternalFlag;
            
            InternalFlag = true;
            if (!radioButton1.Checked &&
                !radioButton2.Checked &&
                !radioButton3.Checked &&
                !radioButton4.Checked)
            {
                if (App.PgmSet.DistanceMetre)
                {
                    radioButton1.Checked = true;
                }
                else if (App.PgmSet.DistanceMillimetre)
                {
                    radioButton2.Checked = true;
                }
                else if (App.PgmSet.DistanceInch)
                {
                    radioButton4.Checked = true;
                }
                else
                {
                    radioButton3.Checked = true;
                }                
            }
            InternalFlag = hold;
            
        }
        #endregion //frmSaveTitleBlock methods


        #region Inherited Methods
        /// <summary>
        /// Inherited method to handle string data arrays. Takes the file name.
        /// </summary>
        /// <param name="func">Function identifier.</param>
        /// <param name="data">String array of parameters.</param>
        public override void SetExtraStringData(String func, String[] data)
        {
            // Other function names are ignored; a null or empty array leaves fileName unchanged.
            if (func == "FileName")
            {
                if (data!=null)
                {
                    if (data.Length > 0)
                    {
                        fileName = data[0];
                    }
                }
            }
        }

        /// <summary>
        /// Inherited method to identify the HTML help keyword of the controls.
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public override Control GetCurrentControl(int ix)
        {
            // Any index outside 1 to 8 returns null.
            Control cntrl = null;

            switch (ix)
            {
                case 1: cntrl = textBoxName10; break;
                case 2: cntrl = textBoxName20; break;
                case 3: cntrl = textBoxName30; break;
                case 4: cntrl = textBoxName40; break;
                case 5: cntrl = radioButton1; break;
                case 6: cntrl = radioButton2; break;
                case 7: cntrl = radioButton3; break;
                case 8: cntrl = radioButton4; break;
            }

            return cntrl;
        }

        /// <summary>
        /// Inherited method to identify for a control its field name used to present the information.
        /// </summary>
        /// <param name="ix">Control index.</param>
        /// <returns>Field name.</returns>
        public override String GetFieldName(int ix)
        {
            // Any index outside 1 to 8 returns an empty string.
            String field = "";

            switch (ix)
            {
                case 1: field = this.labelName10.Text; break;
                case 2: field = this.labelName20.Text; break;
                case 3: field = this.labelName30.Text; break;
                case 4: field = this.labelName40.Text; break;
                case 5: field = this.radioButton1.Text; break;
                case 6: field = this.radioButton2.Text; break;
                case 7: field = this.radioButton3.Text; break;
                case 8: field = this.radioButton4.Text; break;
            }

            return field;
        }

        /// <summary>
        /// Inherited method to load the symbol list into the symbol control.
        /// </summary>
        public override void SetExtraData(String func)
        {
            if (func == "LoadSymbols")
            {
                // The text is read before the list is reloaded and written back afterwards,
                // because LoadListControl refills the box.
                String symbolName = textBoxName40.Text;
                // Two LoadList calls with the second arguments 1 and 2 add to the same manager
                // before it fills the control.
                listSelection1.LoadList(MC_Constants.SymbolType.Symbol, "", 1, true, true);
                listSelection1.LoadList(MC_Constants.SymbolType.Symbol, "", 2, true, false, true);
                listSelection1.LoadListControl(textBoxName40);
                textBoxName40.Text = symbolName;
            }

        }

        /// <summary>
        /// Inherited method to send input data to program and performs operation if data is valid.
        /// </summary>
        /// <returns>True if Store is successful.</returns>
        public override bool Store()
        {
            bool ret;

            // The result of base.Store() is not used; the outcome is taken from StoreComplete
            // after message 74 is sent.
            base.Store();

            //***********  CHANGE BETWEEN THESE LINES************
            SendMessage(74, GetData("<Store>"), this.Dac.ControlID);
            ret = (StoreComplete);
            if (StoreComplete)
            {
                // On success Final closes the dialog, the same call the Cancel button makes.
                this.Final();
            }

            return ret;
        }
        #endregion //Inherited Methods

        /// <summary>
        /// Any code required when this form is closing down.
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
        /// Store and Cancel are set as AcceptButton and CancelButton, so Enter and Escape reach
        /// them. The two layer boxes and the code box force upper case through CharacterCasing, and
        /// the symbol combo uses its own UpperCase flag.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSaveTitleBlock));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelName10 = new System.Windows.Forms.Label();
            this.textBoxName10 = new ControlLib.DelayTextBox();
            this.groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.textBoxName20 = new ControlLib.DelayTextBox();
            this.labelName20 = new System.Windows.Forms.Label();
            this.groupBoxA20 = new System.Windows.Forms.GroupBox();
            this.textBoxName30 = new ControlLib.DelayTextBox();
            this.labelName30 = new System.Windows.Forms.Label();
            this.groupBoxA30 = new System.Windows.Forms.GroupBox();
            this.textBoxName40 = new ControlLib.SymbolComboBox();
            this.labelName40 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.groupBoxA10.SuspendLayout();
            this.groupBoxA20.SuspendLayout();
            this.groupBoxA30.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(85, 287);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 3;
            this.buttonStore.Text = "Ok";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(169, 287);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelName10
            // 
            this.labelName10.AutoSize = true;
            this.labelName10.Location = new System.Drawing.Point(7, 22);
            this.labelName10.Name = "labelName10";
            this.labelName10.Size = new System.Drawing.Size(64, 13);
            this.labelName10.TabIndex = 0;
            this.labelName10.Text = "Layer Name";
            // 
            // textBoxName10
            // 
            this.textBoxName10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxName10.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxName10.HideOnEnter = false;
            this.textBoxName10.Location = new System.Drawing.Point(120, 19);
            this.textBoxName10.Name = "textBoxName10";
            this.textBoxName10.Size = new System.Drawing.Size(99, 20);
            this.textBoxName10.TabIndex = 1;
            this.textBoxName10.UpperCase = false;
            // 
            // groupBoxA10
            // 
            this.groupBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA10.Controls.Add(this.textBoxName20);
            this.groupBoxA10.Controls.Add(this.labelName20);
            this.groupBoxA10.Controls.Add(this.textBoxName10);
            this.groupBoxA10.Controls.Add(this.labelName10);
            this.groupBoxA10.Location = new System.Drawing.Point(9, 6);
            this.groupBoxA10.Name = "groupBoxA10";
            this.groupBoxA10.Size = new System.Drawing.Size(237, 79);
            this.groupBoxA10.TabIndex = 0;
            this.groupBoxA10.TabStop = false;
            this.groupBoxA10.Text = "Plot Window";
            // 
            // textBoxName20
            // 
            this.textBoxName20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxName20.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxName20.HideOnEnter = false;
            this.textBoxName20.Location = new System.Drawing.Point(120, 45);
            this.textBoxName20.Name = "textBoxName20";
            this.textBoxName20.Size = new System.Drawing.Size(99, 20);
            this.textBoxName20.TabIndex = 3;
            this.textBoxName20.UpperCase = false;
            // 
            // labelName20
            // 
            this.labelName20.AutoSize = true;
            this.labelName20.Location = new System.Drawing.Point(7, 48);
            this.labelName20.Name = "labelName20";
            this.labelName20.Size = new System.Drawing.Size(88, 13);
            this.labelName20.TabIndex = 2;
            this.labelName20.Text = "Insert Point Code";
            // 
            // groupBoxA20
            // 
            this.groupBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA20.Controls.Add(this.textBoxName30);
            this.groupBoxA20.Controls.Add(this.labelName30);
            this.groupBoxA20.Location = new System.Drawing.Point(9, 92);
            this.groupBoxA20.Name = "groupBoxA20";
            this.groupBoxA20.Size = new System.Drawing.Size(237, 51);
            this.groupBoxA20.TabIndex = 1;
            this.groupBoxA20.TabStop = false;
            this.groupBoxA20.Text = "Border Detail";
            // 
            // textBoxName30
            // 
            this.textBoxName30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxName30.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxName30.HideOnEnter = false;
            this.textBoxName30.Location = new System.Drawing.Point(120, 19);
            this.textBoxName30.Name = "textBoxName30";
            this.textBoxName30.Size = new System.Drawing.Size(99, 20);
            this.textBoxName30.TabIndex = 1;
            this.textBoxName30.UpperCase = false;
            // 
            // labelName30
            // 
            this.labelName30.AutoSize = true;
            this.labelName30.Location = new System.Drawing.Point(7, 22);
            this.labelName30.Name = "labelName30";
            this.labelName30.Size = new System.Drawing.Size(64, 13);
            this.labelName30.TabIndex = 0;
            this.labelName30.Text = "Layer Name";
            // 
            // groupBoxA30
            // 
            this.groupBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA30.Controls.Add(this.textBoxName40);
            this.groupBoxA30.Controls.Add(this.labelName40);
            this.groupBoxA30.Location = new System.Drawing.Point(9, 149);
            this.groupBoxA30.Name = "groupBoxA30";
            this.groupBoxA30.Size = new System.Drawing.Size(237, 56);
            this.groupBoxA30.TabIndex = 2;
            this.groupBoxA30.TabStop = false;
            this.groupBoxA30.Text = "North Point Symbol";
            // 
            // textBoxName40
            // 
            this.textBoxName40.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxName40.HideOnEnter = false;
            this.textBoxName40.Location = new System.Drawing.Point(120, 18);
            this.textBoxName40.Name = "textBoxName40";
            this.textBoxName40.Size = new System.Drawing.Size(99, 20);
            this.textBoxName40.TabIndex = 2;
            this.textBoxName40.UpperCase = true;
            // 
            // labelName40
            // 
            this.labelName40.AutoSize = true;
            this.labelName40.Location = new System.Drawing.Point(7, 21);
            this.labelName40.Name = "labelName40";
            this.labelName40.Size = new System.Drawing.Size(72, 13);
            this.labelName40.TabIndex = 1;
            this.labelName40.Text = "Symbol Name";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton4);
            this.groupBox1.Controls.Add(this.radioButton3);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Location = new System.Drawing.Point(9, 211);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(237, 67);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Units";
            // 
            // radioButton4
            // 
            this.radioButton4.AutoSize = true;
            this.radioButton4.Location = new System.Drawing.Point(120, 42);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Size = new System.Drawing.Size(46, 17);
            this.radioButton4.TabIndex = 3;
            this.radioButton4.TabStop = true;
            this.radioButton4.Text = "Inch";
            this.radioButton4.UseVisualStyleBackColor = true;
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(120, 19);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(46, 17);
            this.radioButton3.TabIndex = 2;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "Feet";
            this.radioButton3.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(23, 42);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(68, 17);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "Millimetre";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(23, 19);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(52, 17);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Metre";
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // FrmSaveTitleBlock
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(255, 318);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxA30);
            this.Controls.Add(this.groupBoxA20);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBoxA10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSaveTitleBlock";
            this.ShowInTaskbar = false;
            this.Text = "Save Title Block File";
            this.groupBoxA10.ResumeLayout(false);
            this.groupBoxA10.PerformLayout();
            this.groupBoxA20.ResumeLayout(false);
            this.groupBoxA20.PerformLayout();
            this.groupBoxA30.ResumeLayout(false);
            this.groupBoxA30.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

    }
}
