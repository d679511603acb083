/*
 * Dialog for scaling selected entities by a base point and a scale value. On load, it fills a
 * point-selection combo from the "Extras.Standard" list and picks the current-selection entry if
 * DefaultToSelected is set, otherwise the previous point selection. If neither matches, it falls
 * back to the first entry. The "..." button opens the point-selection editor modally and remembers
 * the entry to reselect. It then sets Reload, and ReLoad rebuilds the list and clears that flag.
 * Store sends "<Scale>" data with message 74 only when base.Store() succeeds, and turns off point
 * snap once the store completes. GetListEntity passes the chosen selection item to the tool.
 */
using ControlBase;
using ControlLib;
using File_MCD;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DrawToolsWindows
{
    /// <summary>
    /// Dialog to scale selected entities.
    /// </summary>
    internal class FrmScaleEntity : DrawToolsWindows.MCModalForm
    {
        /// <summary>
        /// Built from Dac on each load and reused by ReLoad and the edit button to refill and read
        /// cbSelection.
        /// </summary>
        private WindowsListPointSelectionEntityManager listSelection;

        #region FrmScaleEntity Fields
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelSelection;
        private System.Windows.Forms.Label labelFrom1;
        private ControlLib.DelayTextBox textBoxFrom1;
        private System.Windows.Forms.CheckBox checkBoxPointSnap;
        private ControlLib.DelayComboTextBox cbSelection;
        private System.Windows.Forms.Button buttonSelectionEdit;
        private ControlLib.DelayTextBox textBoxScale;

        #endregion //FrmScaleEntity Fields

        private System.Windows.Forms.Label labelScale;
        private System.Windows.Forms.CheckBox checkBoxText;

        /// <summary>
        /// Name of the entry to reselect after ReLoad rebuilds the list; ReLoad empties it every
        /// time it runs.
        /// </summary>
        private string lastItemSelectedText = "";
        #region FrmScaleEntity Constructors

        /// <summary>
        /// Class constructor. All initialization is done here.
        /// </summary>
        /// <param name="drawArea"></param>
        public FrmScaleEntity(DrawTools.DrawAreaControl drawArea, String help)
            : base(drawArea, help)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            AllowToolsConfigureMenuButton = false;
            HelpTopic = help;
            this.ToolType = 36;
            // Both counters are set to 4.
            ControlCountEdit = ControlCountEditInitial = 4;
        }

        #endregion //FrmScaleEntity Constructors

        #region FrmScaleEntity Methods

        /// <summary>
        /// This event takes care of initial screen layout. Not to be overridden.
        /// All screen classes should contain this section of code.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MCModalForm_Load(Object sender, EventArgs e)
        {
            //***********  ALWAYS KEEP THIS AS THE FIRST LINE ************
            InternalFlag = true;

            listSelection = new WindowsListPointSelectionEntityManager(Dac);

            // The list is loaded into the combo before the base load runs, so the initial
            // selection can be applied right after it.
            listSelection.LoadList("Extras.Standard");
            listSelection.LoadListControl(cbSelection);

            this.InitializeHelperObjects();

            base.MCModalForm_Load(sender, e);
            if (DefaultToSelected)
            {
                // When DefaultToSelected is set, the entry keyed by
                // MC_Constants.LayerCurrentSelectionKey is selected instead of the saved previous
                // selection.
                listSelection.SelectItem(cbSelection, MC_Constants.LayerCurrentSelectionKey);
            }
            else
            {
                listSelection.SelectItem(
                    cbSelection,
                    App.PgmSet.GetViewSettings.PreviousPointSelection, cbSelection.SelectedIndex);
            }
            // If no entry matched, the first entry is chosen; an empty list leaves SelectedIndex
            // at -1.
            if (cbSelection.SelectedIndex == -1 && cbSelection.Items.Count > 0)
            {
                cbSelection.SelectedIndex = 0;
            }
            // Wheel events over the combo go to the main form's handler, and the combo's own
            // AllowMouseWheel is switched off.
            cbSelection.MouseWheel += Dac.Owner.MainForm_MouseWheel;
            cbSelection.AllowMouseWheel = false;
            //***********  ALWAYS KEEP THIS AS THE ENDING LINE ************
            InternalFlag = false;
        }
        #endregion //FrmScaleEntity Methods

        #region FrmScaleEntity Inherited Methods

        /// <summary>
        /// Inherited method to turn on/off all relevent controls to inhibit input/output.
        /// </summary>
        public override void SetControls()
        {
            // The Store button is disabled while StoreLocked is true.
            buttonStore.Enabled = !this.StoreLocked;
        }

        /// <summary>
        /// Handle updates to combo-boxes if operations have been performed on their source file.
        /// </summary>
        protected override void ReLoad()
        {
            bool hold = InternalFlag;
            InternalFlag = true;

            // The list and control are rebuilt the same way as on load, with InternalFlag held
            // true and then restored to its earlier value.
            listSelection.LoadList("Extras.Standard");
            listSelection.LoadListControl(cbSelection);
            // With no remembered name, the selection set by the rebuild is left as it is.
            if (!String.IsNullOrEmpty(lastItemSelectedText))
            {
                listSelection.SelectItem(cbSelection, lastItemSelectedText, 0);
            }
            lastItemSelectedText = "";
            // Clearing Reload marks the refresh as handled, pairing with
            // buttonSelectionEdit_Click, which sets it.
            Reload = false;
            InternalFlag = hold;
        }

        /// <summary>
        /// Inherited method to provide a current button store insert point.
        /// </summary>
        /// <returns>Insert point as point-type.</returns>
        public override System.Drawing.Point GetButtonStoreLocation()
        {
            return GetButtonStoreLocation(1, buttonStore.Location);
        }

        #endregion //Inherited Methods

        #region FrmScaleEntity Control Events
        private void btnStore_Click(object sender, EventArgs e)
        {
            // A false result from Store shows the "mc.Error.Store.Not.Ready.Text" error box.
            if (!Store())
                this.ErrorBox("mc.Error.Store.Not.Ready.Text");
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel closes the form directly.
            this.Close();
        }
        #endregion //FrmScaleEntity Control Events

        #region Inherited Methods

        /// <summary>
        /// Inherited method to send Selection Manager object to tool.
        /// </summary>
        public override object GetListEntity(String func)
        {
            if (func == "PointSelection")
            {
                // Returns the selected combo item as a ListEntityBase; any other function name
                // gives null.
                return (ListEntityBase)cbSelection.SelectedItem;
            }
            return null;
        }

        /// <summary>
        /// Inherited method to identify the HTML help keyword of the controls.
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public override Control GetCurrentControl(int ix)
        {
            Control cntrl = null;

            switch (ix)
            {
                case 1: cntrl = textBoxFrom1; break;        // Point from control
                case 2: cntrl = textBoxScale; break;        // Scale control
                case 3: cntrl = checkBoxText; break;        // Include text toggle control
                case 4: cntrl = checkBoxPointSnap; break;   // Snap point toggle control
                case 5: cntrl = cbSelection; break;         // Selection control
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
            String field = "";

            switch (ix)
            {
                case 1: field = this.labelFrom1.Text; break;     // Point from control
                case 2: field = this.labelScale.Text; break;     // Scale control
                case 3: field = this.checkBoxText.Text;     break;     // Include text toggle control
                case 4: field = this.checkBoxPointSnap.Text; break;     // Snap point toggle control
                case 5: field = this.labelSelection.Text; break;     // Selection control

            }
            return field;
        }

        /// <summary>
        /// Inherited method to send input data to program and performs operation if data is valid.
        /// </summary>
        /// <returns>True if Store is successful.</returns>
        public override bool Store()
        {
            String data = "<Scale>";
            // The message is sent only when base.Store() returns true, and that base result is
            // what this method returns, whatever StoreComplete holds.
            bool ret = base.Store();
            if (ret)
            {
                SendMessage(74, GetData(data), this.Dac.ControlID);
                if (StoreComplete)
                {
                    // Point snap is unchecked inside InternalFlag, the same way the load code
                    // wraps its own control changes.
                    InternalFlag = true;
                    checkBoxPointSnap.Checked = false;
                    InternalFlag = false;
                }
            }
            return ret;
        }
        #endregion //Inherited Methods
        /// <summary>
        /// For example, a selected entry whose Key is 12 sends "LoadModal:LayerId:12", while no
        /// selection sends plain "LoadModal". The entry's ShortName is remembered first, but
        /// non-empty return data from the modal tool replaces it. Reload is then set so ReLoad
        /// picks up any edits.
        /// </summary>
        private void buttonSelectionEdit_Click(object sender, EventArgs e)
        {
            int ix = cbSelection.SelectedIndex;
            // With nothing selected, ix is -1; the null check below only uses the entity when one
            // is returned.
            ListEntityBase entity = listSelection.ReadRecordAt(ix);
            String str = "LoadModal";
            String mes = str;
            if (entity != null)
            {
                mes = str + ":LayerId:" + entity.Key.ToString();
                lastItemSelectedText = entity.ShortName;
            }

            this.Dac.CommandPointSelectionLoadModal(mes);


            if (!String.IsNullOrEmpty(Dac.CurrentModalToolReturnData))
            {
                lastItemSelectedText = Dac.CurrentModalToolReturnData;
            }
            Reload = true;
            SetFocus(1);
        }

        /// <summary>
        /// Any code required when this form is closing down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit dispose, and the base class is always
            // called afterwards.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the
        /// contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRotateEntity));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelSelection = new System.Windows.Forms.Label();
            this.labelFrom1 = new System.Windows.Forms.Label();
            this.textBoxFrom1 = new ControlLib.DelayTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxText = new System.Windows.Forms.CheckBox();
            this.labelScale = new System.Windows.Forms.Label();
            this.checkBoxPointSnap = new System.Windows.Forms.CheckBox();
            this.textBoxScale = new ControlLib.DelayTextBox();
            this.cbSelection = new ControlLib.DelayComboTextBox();
            this.buttonSelectionEdit = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(101, 159);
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
            this.buttonCancel.Location = new System.Drawing.Point(185, 159);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 4;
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
            this.labelSelection.TabIndex = 0;
            this.labelSelection.Text = "Selection";
            // 
            // labelFrom1
            // 
            this.labelFrom1.AutoSize = true;
            this.labelFrom1.Location = new System.Drawing.Point(8, 41);
            this.labelFrom1.Name = "labelFrom1";
            this.labelFrom1.Size = new System.Drawing.Size(52, 13);
            this.labelFrom1.TabIndex = 2;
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
            this.textBoxFrom1.TabIndex = 3;
            this.textBoxFrom1.UpperCase = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.checkBoxText);
            this.groupBox2.Controls.Add(this.labelScale);
            this.groupBox2.Controls.Add(this.checkBoxPointSnap);
            this.groupBox2.Controls.Add(this.textBoxScale);
            this.groupBox2.Controls.Add(this.cbSelection);
            this.groupBox2.Controls.Add(this.textBoxFrom1);
            this.groupBox2.Controls.Add(this.labelFrom1);
            this.groupBox2.Controls.Add(this.labelSelection);
            this.groupBox2.Location = new System.Drawing.Point(4, -3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(260, 152);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // checkBoxText
            // 
            this.checkBoxText.AutoSize = true;
            this.checkBoxText.Location = new System.Drawing.Point(125, 99);
            this.checkBoxText.Name = "checkBoxText";
            this.checkBoxText.Size = new System.Drawing.Size(85, 17);
            this.checkBoxText.TabIndex = 6;
            this.checkBoxText.Text = "Include Text";
            this.checkBoxText.UseVisualStyleBackColor = true;
            // 
            // labelScale
            // 
            this.labelScale.AutoSize = true;
            this.labelScale.Location = new System.Drawing.Point(9, 67);
            this.labelScale.Name = "labelScale";
            this.labelScale.Size = new System.Drawing.Size(39, 13);
            this.labelScale.TabIndex = 4;
            this.labelScale.Text = "Rotate";
            // 
            // checkBoxPointSnap
            // 
            this.checkBoxPointSnap.AutoSize = true;
            this.checkBoxPointSnap.Location = new System.Drawing.Point(125, 122);
            this.checkBoxPointSnap.Name = "checkBoxPointSnap";
            this.checkBoxPointSnap.Size = new System.Drawing.Size(80, 17);
            this.checkBoxPointSnap.TabIndex = 7;
            this.checkBoxPointSnap.Text = "Point snap only";
            this.checkBoxPointSnap.UseVisualStyleBackColor = true;
            // 
            // textBoxScale
            // 
            this.textBoxScale.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxScale.HideOnEnter = false;
            this.textBoxScale.Location = new System.Drawing.Point(126, 64);
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Size = new System.Drawing.Size(116, 20);
            this.textBoxScale.TabIndex = 5;
            this.textBoxScale.UpperCase = false;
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
            this.cbSelection.TabIndex = 1;
            this.cbSelection.UpperCase = false;
            // 
            // buttonSelectionEdit
            // 
            this.buttonSelectionEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelectionEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSelectionEdit.Location = new System.Drawing.Point(271, 12);
            this.buttonSelectionEdit.Name = "buttonSelectionEdit";
            this.buttonSelectionEdit.Size = new System.Drawing.Size(27, 21);
            this.buttonSelectionEdit.TabIndex = 1;
            this.buttonSelectionEdit.Text = "...";
            this.buttonSelectionEdit.UseVisualStyleBackColor = true;
            this.buttonSelectionEdit.Click += new System.EventHandler(this.buttonSelectionEdit_Click);
            // 
            // FrmScaleEntity
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(303, 190);
            this.Controls.Add(this.buttonSelectionEdit);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmScaleEntity";
            this.ShowInTaskbar = false;
            this.Text = "Scale";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code
    }
}
