/*
 * Edits one point code definition in a modal dialog: a layer name, a contour flag and a symbol
 * picked from, or typed into, a symbol combo box. The host passes an existing ListCodeEntity
 * through SetExtraData("Load", ...) before the form loads, and MCModalForm_Load then copies its
 * fields into the controls. Update and Add New both run checkInput and then Store with "Store" or
 * "StoreNew". Store sends message 74 carrying GetData output to Dac.ControlID, while GetExtraData
 * exposes the field values by key. Symbol selection events keep the preview picture and
 * curentCodeSymbol in step, and clicking the preview opens the folder of the selected symbol's
 * file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using ControlLib;
using Base.Images;
using File_MCD;
using ControlBase;
using Base;
using DrawTools;

namespace DrawToolsWindows {
    /// <summary>
    /// Window code detail
    /// </summary>
    class FrmJobWizardCodeDetail : MCModalForm {
        /// <summary>
        /// List symbol selection
        /// </summary>
        private WindowsListSymbolSelectionManager ListSymbol;

        /// <summary>
        /// List code definition
        /// </summary>
        private ListCodeEntity code = null;
        #region Forms data
        /// <summary>
        /// Curren symbol shortname
        /// </summary>
        private String curentCodeSymbol = "";
        #endregion

        #region Form variables
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelCode;
        private System.Windows.Forms.Label labelSymbol;
        private System.Windows.Forms.CheckBox checkBoxContourable;
        private System.Windows.Forms.TextBox textBoxLayer;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBoxBack;
        private System.Windows.Forms.Button buttonAdd;
        /// <summary>
        /// Despite its name this is the symbol combo box; its items are DrawTools.ListSymbol
        /// entries filled in MCModalForm_Load, and its text may also hold a name that is not in the
        /// list.
        /// </summary>
        private ControlLib.SymbolComboBox textBoxSymbol;
        private System.Windows.Forms.Label labelLayer;

        #endregion

        #region Form methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="drawArea">Current drawAreaControl</param>
        /// <param name="help">help page and topic</param>
        public FrmJobWizardCodeDetail(DrawAreaControl drawArea, string help) : base(drawArea, help) {
            InitializeComponent();
            ToolType = 62;
            ControlCountEdit = ControlCountEditInitial = 0;
            CancelToolOnClose = false;
            AllowToolsConfigureMenuButton = false;
            // MCModalForm_FormShown is inherited from the base form; it is attached here because
            // the designer code does not wire Shown.
            Shown += MCModalForm_FormShown;
        }

        /// <summary>
        /// Override to initialize controls and create descriptive classes
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        public override void MCModalForm_Load(object sender, EventArgs e) {
            // InternalFlag stays raised for the whole load and is lowered as the last step, so any
            // early return added in between would leave it set.
            InternalFlag = true;
            ListSymbol = new WindowsListSymbolSelectionManager(Dac);
            // Two loads with different list arguments (1, then 2) and flag sets feed the one
            // manager that LoadListControl later copies into textBoxSymbol.
            ListSymbol.LoadList(MC_Constants.SymbolType.Symbol, "", 1, true, true, false, true, false);
            ListSymbol.LoadList(MC_Constants.SymbolType.Symbol, "", 2, true, false, true);
            ListSymbol.SortList = false;
            ListSymbol.LoadListControl(textBoxSymbol);
            // Helper objects are created before the base load runs, and the fields are filled only
            // after it.
            InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);
            // code is non-null only if SetExtraData("Load", ...) ran before the form loaded;
            // otherwise the symbol box starts empty with no selection.
            if (code != null) {
                textBoxLayer.Text = code.layername;
                checkBoxContourable.Checked = code.contour;
                long index = ListSymbol.FindNameKey(code.ShortName);
                // A short name missing from the list (index -1) is kept as free text with no
                // selection, so an unknown symbol name survives editing; an empty name skips this
                // and goes to SelectItem with index -1.
                if ((index == -1) && !String.IsNullOrEmpty(code.ShortName)) {
                    textBoxSymbol.SelectedIndex = -1;
                    textBoxSymbol.Text = code.ShortName;
                } else {
                    ListSymbol.SelectItem(textBoxSymbol, index, "");
                }
            } else {
                textBoxSymbol.SelectedIndex = -1;
                textBoxSymbol.Text = "";
            }
            // The designer starts UpperCase as false; it is switched on only after the initial
            // text has been placed.
            textBoxSymbol.UpperCase = true;
            // In GetCurrentControl, index 1 maps to textBoxSymbol.
            SetFocus(1);

            // Only on 64-bit platforms is a Tab keystroke queued, which moves focus on from the
            // control just focused.
            if (Platform.IsWin64) {
                System.Windows.Forms.SendKeys.Send("{TAB}");
            }
            InternalFlag = false;
        }

        /// <summary>
        /// Add new code button event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        private void btnNew_Click(object sender, EventArgs e) {
            // Invalid input is ignored without a message; the dialog simply stays open.
            if (checkInput()) {
                Store("StoreNew");
            }
        }

        /// <summary>
        /// Store button event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        private void btnStore_Click(object sender, EventArgs e) {
            if (checkInput()) {
                Store("Store");
            }
        }

        /// <summary>
        /// Checks the input
        /// </summary>
        /// <returns>false if error</returns>
        private bool checkInput() {
            // Input passes when the symbol box has a selection or any typed text, and the layer
            // box is non-empty; for example, a typed symbol "XYZ" that is not in the list with
            // layer "TREES" passes. The contour flag is never checked.
            if (((textBoxSymbol.SelectedIndex == -1) && String.IsNullOrEmpty(textBoxSymbol.Text)) || String.IsNullOrEmpty(textBoxLayer.Text)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cancel button event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        private void buttonCancel_Click(object sender, EventArgs e) {
            // Cancel closes through Final without storing anything.
            Final();
        }

        /// <summary>
        /// Retrive control by index
        /// </summary>
        /// <param name="ix">Control index</param>
        /// <returns>control</returns>
        public override Control GetCurrentControl(int ix) {
            // Index 2 gives the layer box; every other index, including out-of-range ones, gives
            // the symbol box.
            if (ix == 2) {
                return textBoxLayer;
            } else {
                return textBoxSymbol;
            }
        }

        /// <summary>
        /// Get data from form
        /// </summary>
        /// <param name="func">Function name to get</param>
        /// <returns>string</returns>
        public override string GetExtraData(String func) {
            // Keys are matched exactly and case-sensitively. "Symbol" returns the combo text
            // rather than the selected item, and "Contourable" returns the strings "True" or
            // "False".
            if (func == "LayerName") {
                return textBoxLayer.Text;
            } else if (func == "Symbol") {
                return textBoxSymbol.Text;
            } else if (func == "Contourable") {
                return checkBoxContourable.Checked ? "True" : "False";
            } else {
                return base.GetExtraData(func);
            }
        }

        /// <summary>
        /// Set extra data in form (simple type)
        /// </summary>
        /// <param name="func">Function name to set</param>
        public override void SetExtraData(String func) {
            // "Hide.Update" disables the Update button, leaving Add New and Cancel as the only
            // ways out; every other key goes to the base class.
            if (func == "Hide.Update") {
                buttonStore.Enabled = false;
            } else {
                base.SetExtraData(func);
            }
        }

        /// <summary>
        /// Set extra data in form (complex type)
        /// </summary>
        /// <param name="func">Function name to set</param>
        /// <param name="data">Data to set</param>
        public override void SetExtraData(String func, Object data) {
            // "Load" only takes effect if it arrives before MCModalForm_Load reads code. The cast
            // throws InvalidCastException for data of any other type.
            if (func == "Load") {
                code = (ListCodeEntity)data;
            } else if (func == "Layer") {
                textBoxLayer.Text = (String)data;
            } else {
                base.SetExtraData(func, data);
            }
        }

        /// <summary>
        /// Store data in command
        /// </summary>>
        /// <param name="Command">command name</param>
        /// <returns>complete</returns>
        public override bool Store(string Command) {
            // base.Store() runs before the message is sent. The command name is wrapped in angle
            // brackets, so Store("StoreNew") requests GetData("<StoreNew>"). The form closes only
            // when StoreComplete is true after the send; otherwise it stays open.
            base.Store();
            SendMessage(74, GetData("<" + Command + ">"), Dac.ControlID);
            if (StoreComplete) {
                Final();
            }
            return StoreComplete;
        }
        #endregion

        #region Form events
        /// <summary>
        /// Index change control event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        private void textBoxCode_SelectedIndexChanged(object sender, EventArgs e) {
            // curentCodeSymbol is cleared first and set again only when the selected symbol yields
            // a bitmap, so FindCode acts only on a symbol whose preview loaded. If any step
            // returns null, the default image and plain label are restored.
            Boolean updated = false;
            curentCodeSymbol = "";
            if (textBoxSymbol.SelectedIndex > -1) {
                DrawTools.ListSymbol symbol = (DrawTools.ListSymbol)textBoxSymbol.Items[textBoxSymbol.SelectedIndex];
                if (symbol != null) {
                    BitmapObject bo = symbol.GetImage("l");
                    if (bo != null) {
                        Object img = bo.GetBitmap();
                        if (img != null) {
                            curentCodeSymbol = symbol.ShortName;
                            pictureBox1.BackgroundImage = (Bitmap)img;
                            updated = true;
                            labelSymbol.Text = "Symbol \n(Click to \nlocate)";
                        }
                    }
                }
            }
            if (!updated) {
                // This reloads the same resource that InitializeComponent assigns, returning the
                // preview to its designer default.
                ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmJobWizardCodeDetail));
                pictureBox1.BackgroundImage = (Image)resources.GetObject("pictureBox1.BackgroundImage");
                labelSymbol.Text = "Symbol";
            }
        }

        /// <summary>
        /// Selected value changed event (clear symbol image if no item was selected).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        private void textBoxSymbol_SelectedValueChanged(object sender, EventArgs e) {
            // Only the picture is reset here; the label text and curentCodeSymbol are left as they
            // were.
            if (textBoxSymbol.SelectedIndex == -1) {
                ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmJobWizardCodeDetail));
                pictureBox1.BackgroundImage = (Image)resources.GetObject("pictureBox1.BackgroundImage");
            }
        }

        /// <summary>
        /// Text update event (clear symbol image if the value is not in symbol list).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        private void textBoxSymbol_TextUpdate(object sender, EventArgs e) {
            // TextUpdate fires on user typing. The preview reverts when the typed text is not a
            // known name or when no item is selected.
            if ((ListSymbol.FindNameKey(textBoxSymbol.Text) == -1) || (textBoxSymbol.SelectedIndex == -1)) {
                ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmJobWizardCodeDetail));
                pictureBox1.BackgroundImage = (Image)resources.GetObject("pictureBox1.BackgroundImage");
            }
        }

        /// <summary>
        /// Open the folder of the current symbol file
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event</param>
        private void FindCode(object sender, EventArgs e) {
            String MDBFileName = "";
            // FindCode uses a fresh manager loaded with list argument 0, separate from the form's
            // ListSymbol, to look up the record for curentCodeSymbol.
            WindowsListSymbolSelectionManager tmpListSymbol = new WindowsListSymbolSelectionManager(Dac);
            tmpListSymbol.LoadList(MC_Constants.SymbolType.Symbol, "", 0);
            if (!string.IsNullOrEmpty(curentCodeSymbol)) {
                long index = tmpListSymbol.FindNameKey(curentCodeSymbol);
                if (index > -1) {
                    ControlBase.ListEntityBase symbol = tmpListSymbol.ReadRecordByKey(index);
                    if (symbol != null) {
                        // LongName is treated as a file path; only its directory is used below.
                        MDBFileName = symbol.LongName;
                    }
                }
                if (!String.IsNullOrEmpty(MDBFileName)) {
                    // Explorer is started with the symbol file's directory passed as both
                    // arguments; nothing happens when the symbol or its path is empty.
                    Platform.GetProcessManager("explorer.exe", Path.GetDirectoryName(MDBFileName), Path.GetDirectoryName(MDBFileName));
                }
            }
        }
        #endregion

        #region Code g.e.
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // Only designer-created components are disposed here; everything else goes through the
            // base Dispose.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmJobWizardCodeDetail));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelCode = new System.Windows.Forms.Label();
            this.labelSymbol = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxSymbol = new ControlLib.SymbolComboBox();
            this.labelLayer = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBoxBack = new System.Windows.Forms.PictureBox();
            this.checkBoxContourable = new System.Windows.Forms.CheckBox();
            this.textBoxLayer = new System.Windows.Forms.TextBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBack)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(108, 252);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 2;
            this.buttonStore.Text = "Update";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(192, 252);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelCode
            // 
            this.labelCode.AutoSize = true;
            this.labelCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelCode.Location = new System.Drawing.Point(12, 21);
            this.labelCode.Name = "labelCode";
            this.labelCode.Size = new System.Drawing.Size(44, 18);
            this.labelCode.TabIndex = 4;
            this.labelCode.Text = "Code";
            // 
            // labelSymbol
            // 
            this.labelSymbol.AutoSize = true;
            this.labelSymbol.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelSymbol.Location = new System.Drawing.Point(12, 139);
            this.labelSymbol.Name = "labelSymbol";
            this.labelSymbol.Size = new System.Drawing.Size(58, 18);
            this.labelSymbol.TabIndex = 5;
            this.labelSymbol.Text = "Symbol";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.textBoxSymbol);
            this.groupBox2.Controls.Add(this.labelLayer);
            this.groupBox2.Controls.Add(this.pictureBox1);
            this.groupBox2.Controls.Add(this.pictureBoxBack);
            this.groupBox2.Controls.Add(this.checkBoxContourable);
            this.groupBox2.Controls.Add(this.textBoxLayer);
            this.groupBox2.Controls.Add(this.labelSymbol);
            this.groupBox2.Controls.Add(this.labelCode);
            this.groupBox2.Location = new System.Drawing.Point(4, -3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(268, 248);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // textBoxSymbol
            // 
            this.textBoxSymbol.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSymbol.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.textBoxSymbol.FormattingEnabled = true;
            this.textBoxSymbol.HideOnEnter = false;
            this.textBoxSymbol.ItemHeight = 16;
            this.textBoxSymbol.Location = new System.Drawing.Point(99, 19);
            this.textBoxSymbol.Name = "textBoxSymbol";
            this.textBoxSymbol.Size = new System.Drawing.Size(145, 22);
            this.textBoxSymbol.TabIndex = 0;
            this.textBoxSymbol.UpperCase = false;
            this.textBoxSymbol.SelectedIndexChanged += new System.EventHandler(this.textBoxCode_SelectedIndexChanged);
            this.textBoxSymbol.SelectedValueChanged += new System.EventHandler(this.textBoxSymbol_SelectedValueChanged);
            this.textBoxSymbol.TextUpdate += new System.EventHandler(this.textBoxSymbol_TextUpdate);
            // 
            // labelLayer
            // 
            this.labelLayer.AutoSize = true;
            this.labelLayer.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelLayer.Location = new System.Drawing.Point(40, 49);
            this.labelLayer.Name = "labelLayer";
            this.labelLayer.Size = new System.Drawing.Size(44, 18);
            this.labelLayer.TabIndex = 10;
            this.labelLayer.Text = "Layer";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.ErrorImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.ErrorImage")));
            this.pictureBox1.Location = new System.Drawing.Point(99, 136);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(90, 90);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.DoubleClick += new System.EventHandler(this.FindCode);
            this.pictureBox1.Click += new System.EventHandler(this.FindCode);
            // 
            // pictureBoxBack
            // 
            this.pictureBoxBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxBack.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxBack.Location = new System.Drawing.Point(89, 126);
            this.pictureBoxBack.Name = "pictureBoxBack";
            this.pictureBoxBack.Size = new System.Drawing.Size(110, 110);
            this.pictureBoxBack.TabIndex = 11;
            this.pictureBoxBack.TabStop = false;
            // 
            // checkBoxContourable
            // 
            this.checkBoxContourable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxContourable.AutoSize = true;
            this.checkBoxContourable.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxContourable.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxContourable.Location = new System.Drawing.Point(99, 92);
            this.checkBoxContourable.Name = "checkBoxContourable";
            this.checkBoxContourable.Size = new System.Drawing.Size(108, 22);
            this.checkBoxContourable.TabIndex = 2;
            this.checkBoxContourable.Text = "Contourable";
            this.checkBoxContourable.UseVisualStyleBackColor = true;
            // 
            // textBoxLayer
            // 
            this.textBoxLayer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLayer.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxLayer.Location = new System.Drawing.Point(99, 47);
            this.textBoxLayer.MaxLength = 20;
            this.textBoxLayer.Name = "textBoxLayer";
            this.textBoxLayer.Size = new System.Drawing.Size(145, 20);
            this.textBoxLayer.TabIndex = 1;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdd.Location = new System.Drawing.Point(25, 252);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(77, 25);
            this.buttonAdd.TabIndex = 1;
            this.buttonAdd.Text = "Add New";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // FrmJobWizardCodeDetail
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(278, 283);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmJobWizardCodeDetail";
            this.ShowInTaskbar = false;
            this.Text = "Point Code Detail";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBack)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }

}
