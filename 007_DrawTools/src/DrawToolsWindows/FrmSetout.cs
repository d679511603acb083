/*
 * A modal tool form for the Setout drawing tool collects a point selection, a station, an optional
 * backsight, a radius and two sort choices, and stores them by sending a WM_COPYDATA message built
 * from GetData("<Store>") to the draw area's control. Load fills the combo from the
 * "Extras.Standard" list and hands off to the base form. The "..." button opens a point-selection
 * modal, remembers the item to reselect in lastItemSelectedText and sets Reload. The next SetFocus
 * or Enter then rebuilds the list through ReLoad and reselects that item. Controls are addressed
 * by indices 1 to 9 through GetCurrentControl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DrawTools;
using ControlLib;

namespace DrawToolsWindows
{
    #region Class FrmSetout
    class FrmSetout : MCModalForm                                                                                                    
    {
        #region FrmSetout
        public FrmSetout(DrawTools.DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {
            InitializeComponent();

            this.AllowToolsConfigureMenuButton = false;
            this.ToolType = (int)DrawToolType.Setout;
            // Nine equals the highest index handled in GetCurrentControl, so a new indexed control
            // needs both updated.
            this.ControlCountEdit = this.ControlCountEditInitial = 9;
        }
        #endregion FrmSetout

        #region Form event routines
        public override void MCModalForm_Load(object sender, EventArgs e)
        {
            // InternalFlag stays true for the whole load and is cleared only on the last line.
            this.InternalFlag = true;
            // The list manager is created here, so ReLoad and buttonSelectionEdit_Click depend on
            // Load having run first.
            this.listSelection = new WindowsListPointSelectionEntityManager(this.Dac);
            this.listSelection.LoadList("Extras.Standard");
            this.listSelection.LoadListControl(this.cbPointSelection);
            // With no selection but a non-empty list, the first entry is chosen; an empty list
            // leaves the index at -1.
            if (this.cbPointSelection.SelectedIndex == -1 && this.cbPointSelection.Items.Count > 0)
            {
                this.cbPointSelection.SelectedIndex = 0;
            }
            base.InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);
            // The CheckedChanged handler fires only on a change, so the initial enabled state of
            // the backsight text is copied here.
            this.textBackSight.Enabled = checkBoxBackSight.Checked;
            // Index 1 is the point-selection combo.
            SetFocus(1);
            this.InternalFlag = false;
        }
        public override void SetFocus(int ix, string error, bool focusOnError, int page, bool activate)
        {
            // A non-empty remembered name means a selection edit has returned, so the list is
            // rebuilt before focusing; ReLoad clears the name, so this happens once per edit.
            if (!String.IsNullOrEmpty(this.lastItemSelectedText))
            {
                this.ReLoad();
            }
            base.SetFocus(ix, error, focusOnError, page, activate);
        }
        public override void MCModalForm_Enter(object sender, EventArgs e)
        {
            // if the user has defined a point selection in another modal form then we need to reload
            if (this.Reload)
            {
                this.ReLoad();
            }
            base.MCModalForm_Enter(sender, e);
        }
        protected override void ReLoad()
        {
            base.ReLoad();
            // The previous flag value is restored rather than cleared, so a caller that already
            // set it keeps it set.
            bool restoreInternalFlag = this.InternalFlag;
            this.InternalFlag = true;
            // reload field forms
            this.listSelection.LoadList("Extras.Standard");
            this.listSelection.LoadListControl(cbPointSelection);
            if (!String.IsNullOrEmpty(this.lastItemSelectedText))
            {
                listSelection.SelectItem(this.cbPointSelection, this.lastItemSelectedText, 0);
            }
            // Clearing the name and the Reload flag stops later SetFocus and Enter calls from
            // reloading again.
            lastItemSelectedText = "";
            this.Reload = false;
            this.InternalFlag = restoreInternalFlag;
        }
        public override Point GetButtonStoreLocation()
        {
            return GetButtonStoreLocation(1, this.buttonStore.Location);
        }
        #endregion Form event routines

        #region Button event routines
        private void btnStore_Click(object sender, EventArgs e)
        {
            this.Store();
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel is also the form's CancelButton with DialogResult.Cancel, so Escape reaches
            // the same path.
            this.Final();
        }
        #endregion Button event routines

        #region Control defaults
        /// <summary>
        /// Set defaults for controls in the form
        /// </summary>
        public override void SetDefaults()
        {
            // Each radio pair must end with one button checked; Point and None are the fallbacks
            // when neither is.
            if (!this.radioBearing.Checked && !this.radioPoint.Checked)
            {
                this.radioPoint.Checked = true;
            }
            if (!this.radioLayer.Checked && !this.radioNone.Checked)
            {
                this.radioNone.Checked = true;
            }
        }
        #endregion Control defaults

        #region Control methods

        #region Control field
        /// <summary>
        /// Indices outside 1 to 9 return null.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            Control control = null;
            switch (ix)
            {
                case 1:
                    control = this.cbPointSelection;
                    break;
                case 2:
                    control = this.textFrom;
                    break;
                case 3:
                    control = this.checkBoxBackSight;
                    break;
                case 4:
                    control = this.textBackSight;
                    break;
                case 5:
                    control = this.textRadius;
                    break;
                case 6:
                    control = this.radioNone;
                    break;
                case 7:
                    control = this.radioLayer;
                    break;
                case 8:
                    control = this.radioPoint;
                    break;
                case 9:
                    control = this.radioBearing;
                    break;
                default:
                    break;
            }
            return control;
        }
        #endregion Control field

        #region Control data text
        /// <summary>
        /// Only indices 1 to 5 have names; the radio buttons at 6 to 9 return an empty string.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            string text = "";
            switch (ix)
            {
                case 1:
                    text = this.labelPointSelection.Text;
                    break;
                case 2:
                    text = this.labelStation.Text;
                    break;
                case 3:
                    text = this.checkBoxBackSight.Text;
                    break;
                case 4:
                    text = this.labelBackSight.Text;
                    break;
                case 5:
                    text = this.labelRadius.Text;
                    break;
                default:
                    break;
            }
            return text;
        }
        #endregion Control data text

        #region Control list
        public override object GetListEntity(string func)
        {
            if (func == "PointSelection")
            {
                // With nothing selected, SelectedItem is null and so is the result; any other func
                // value also gives null.
                return (ControlBase.ListEntityBase)this.cbPointSelection.SelectedItem;
            }
            return null;
        }
        #endregion Control list

        #endregion Control methods

        #region Store
        /// <summary>
        /// The base store runs before the message is sent, and StoreComplete is read only after the
        /// send, so the refresh follows the message.
        /// </summary>
        public override bool Store()
        {
            base.Store();
            SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData("<Store>"), Dac.ControlID);
            if (StoreComplete)
            {
                // refresh the entities currently displayed on the form to reflect
                // the properties just stored in the entities
                RefreshInput(this, new EventArgs());
            }
            return StoreComplete;
        }
        #endregion Store

        #region Button pointStringDownload click
        #region buttonSelectionEdit_Click
        private void buttonSelectionEdit_Click(object sender, EventArgs e)
        {
            // The index is -1 when nothing is selected.
            int index = this.cbPointSelection.SelectedIndex;
            ControlBase.ListEntityBase record = null;
            record = listSelection.ReadRecordAt(index);
            string command = "LoadModal";
            string data = command;
            // Without a record the command is sent bare; with a record whose Key is 12 it becomes
            // "LoadModal:LayerId:12".
            if (record != null)
            {
                data = command + ":LayerId:" + record.Key.ToString();
                this.lastItemSelectedText = record.ShortName;
            }
            this.Dac.CommandPointSelectionLoadModal(data);
            this.Reload = true;
            // Non-empty return data from the modal tool takes precedence over the name remembered
            // from the record.
            if (!String.IsNullOrEmpty(this.Dac.CurrentModalToolReturnData))
            {
                lastItemSelectedText = this.Dac.CurrentModalToolReturnData;
            }
            // SetFocus reloads only if a name was remembered; otherwise the Reload flag leaves the
            // rebuild to the next Enter.
            SetFocus(1);
        }
        #endregion buttonSelectionEdit_Click

        #region checkBoxBacksight_CheckedChanged
        private void checkBoxBacksight_CheckedChanged(object sender, EventArgs e)
        {
            // The backsight value can be edited only while Use BS is checked.
            this.textBackSight.Enabled = this.checkBoxBackSight.Checked;
        }
        #endregion checkBoxBacksight_CheckedChanged
        #endregion Button pointStringDownload click

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only when disposing managed state and when it
            // exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Designer generated code

        #region InitializeComponent
        /// <summary>
        /// TabIndex values here are per container, so the index order used by GetCurrentControl is
        /// kept separately from the tab order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSetout));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelStation = new System.Windows.Forms.Label();
            this.labelRadius = new System.Windows.Forms.Label();
            this.textFrom = new ControlLib.DelayTextBox();
            this.textRadius = new ControlLib.DelayTextBox();
            this.groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.textBackSight = new ControlLib.DelayTextBox();
            this.labelBackSight = new System.Windows.Forms.Label();
            this.checkBoxBackSight = new System.Windows.Forms.CheckBox();
            this.labelPointSelection = new System.Windows.Forms.Label();
            this.cbPointSelection = new System.Windows.Forms.ComboBox();
            this.groupBoxA20 = new System.Windows.Forms.GroupBox();
            this.radioLayer = new System.Windows.Forms.RadioButton();
            this.radioNone = new System.Windows.Forms.RadioButton();
            this.buttonSelectionEdit = new System.Windows.Forms.Button();
            this.groupBoxA30 = new System.Windows.Forms.GroupBox();
            this.radioBearing = new System.Windows.Forms.RadioButton();
            this.radioPoint = new System.Windows.Forms.RadioButton();
            this.groupBoxA10.SuspendLayout();
            this.groupBoxA20.SuspendLayout();
            this.groupBoxA30.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(107, 269);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 3;
            this.buttonStore.Text = "Store";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(190, 269);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelStation
            // 
            this.labelStation.AutoSize = true;
            this.labelStation.Location = new System.Drawing.Point(8, 50);
            this.labelStation.Name = "labelStation";
            this.labelStation.Size = new System.Drawing.Size(40, 13);
            this.labelStation.TabIndex = 2;
            this.labelStation.Text = "Station";
            // 
            // labelRadius
            // 
            this.labelRadius.AutoSize = true;
            this.labelRadius.Location = new System.Drawing.Point(8, 124);
            this.labelRadius.Name = "labelRadius";
            this.labelRadius.Size = new System.Drawing.Size(40, 13);
            this.labelRadius.TabIndex = 4;
            this.labelRadius.Text = "Radius";
            // 
            // textFrom
            // 
            this.textFrom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textFrom.HideOnEnter = false;
            this.textFrom.Location = new System.Drawing.Point(101, 47);
            this.textFrom.Name = "textFrom";
            this.textFrom.Size = new System.Drawing.Size(141, 20);
            this.textFrom.TabIndex = 1;
            this.textFrom.UpperCase = false;
            // 
            // textRadius
            // 
            this.textRadius.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textRadius.HideOnEnter = false;
            this.textRadius.Location = new System.Drawing.Point(101, 121);
            this.textRadius.Name = "textRadius";
            this.textRadius.Size = new System.Drawing.Size(141, 20);
            this.textRadius.TabIndex = 4;
            this.textRadius.UpperCase = false;
            // 
            // groupBoxA10
            // 
            this.groupBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA10.Controls.Add(this.textBackSight);
            this.groupBoxA10.Controls.Add(this.labelBackSight);
            this.groupBoxA10.Controls.Add(this.checkBoxBackSight);
            this.groupBoxA10.Controls.Add(this.labelPointSelection);
            this.groupBoxA10.Controls.Add(this.cbPointSelection);
            this.groupBoxA10.Controls.Add(this.textRadius);
            this.groupBoxA10.Controls.Add(this.textFrom);
            this.groupBoxA10.Controls.Add(this.labelRadius);
            this.groupBoxA10.Controls.Add(this.labelStation);
            this.groupBoxA10.Location = new System.Drawing.Point(8, 0);
            this.groupBoxA10.Name = "groupBoxA10";
            this.groupBoxA10.Size = new System.Drawing.Size(259, 150);
            this.groupBoxA10.TabIndex = 0;
            this.groupBoxA10.TabStop = false;
            // 
            // textBackSight
            // 
            this.textBackSight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBackSight.HideOnEnter = false;
            this.textBackSight.Location = new System.Drawing.Point(101, 94);
            this.textBackSight.Name = "textBackSight";
            this.textBackSight.Size = new System.Drawing.Size(141, 20);
            this.textBackSight.TabIndex = 3;
            this.textBackSight.UpperCase = false;
            // 
            // labelBackSight
            // 
            this.labelBackSight.AutoSize = true;
            this.labelBackSight.Location = new System.Drawing.Point(8, 97);
            this.labelBackSight.Name = "labelBackSight";
            this.labelBackSight.Size = new System.Drawing.Size(40, 13);
            this.labelBackSight.TabIndex = 7;
            this.labelBackSight.Text = "BS";
            // 
            // checkBoxBackSight
            // 
            this.checkBoxBackSight.AutoSize = true;
            this.checkBoxBackSight.Location = new System.Drawing.Point(101, 73);
            this.checkBoxBackSight.Name = "checkBoxBackSight";
            this.checkBoxBackSight.Size = new System.Drawing.Size(80, 17);
            this.checkBoxBackSight.TabIndex = 2;
            this.checkBoxBackSight.Text = "Use BS";
            this.checkBoxBackSight.UseVisualStyleBackColor = true;
            this.checkBoxBackSight.CheckedChanged += new System.EventHandler(this.checkBoxBacksight_CheckedChanged);
            // 
            // labelPointSelection
            // 
            this.labelPointSelection.AutoSize = true;
            this.labelPointSelection.Location = new System.Drawing.Point(8, 22);
            this.labelPointSelection.Name = "labelPointSelection";
            this.labelPointSelection.Size = new System.Drawing.Size(36, 13);
            this.labelPointSelection.TabIndex = 0;
            this.labelPointSelection.Text = "Points";
            // 
            // cbPointSelection
            // 
            this.cbPointSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPointSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPointSelection.FormattingEnabled = true;
            this.cbPointSelection.Location = new System.Drawing.Point(101, 19);
            this.cbPointSelection.Name = "cbPointSelection";
            this.cbPointSelection.Size = new System.Drawing.Size(143, 21);
            this.cbPointSelection.TabIndex = 0;
            // 
            // groupBoxA20
            // 
            this.groupBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA20.Controls.Add(this.radioLayer);
            this.groupBoxA20.Controls.Add(this.radioNone);
            this.groupBoxA20.Location = new System.Drawing.Point(8, 156);
            this.groupBoxA20.Name = "groupBoxA20";
            this.groupBoxA20.Size = new System.Drawing.Size(259, 51);
            this.groupBoxA20.TabIndex = 1;
            this.groupBoxA20.TabStop = false;
            this.groupBoxA20.Text = "First Sort";
            // 
            // radioLayer
            // 
            this.radioLayer.AutoSize = true;
            this.radioLayer.Location = new System.Drawing.Point(130, 19);
            this.radioLayer.Name = "radioLayer";
            this.radioLayer.Size = new System.Drawing.Size(51, 17);
            this.radioLayer.TabIndex = 1;
            this.radioLayer.TabStop = true;
            this.radioLayer.Text = "Layer";
            this.radioLayer.UseVisualStyleBackColor = true;
            // 
            // radioNone
            // 
            this.radioNone.AutoSize = true;
            this.radioNone.Location = new System.Drawing.Point(48, 19);
            this.radioNone.Name = "radioNone";
            this.radioNone.Size = new System.Drawing.Size(51, 17);
            this.radioNone.TabIndex = 0;
            this.radioNone.TabStop = true;
            this.radioNone.Text = "None";
            this.radioNone.UseVisualStyleBackColor = true;
            // 
            // buttonSelectionEdit
            // 
            this.buttonSelectionEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelectionEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSelectionEdit.Location = new System.Drawing.Point(273, 19);
            this.buttonSelectionEdit.Name = "buttonSelectionEdit";
            this.buttonSelectionEdit.Size = new System.Drawing.Size(27, 21);
            this.buttonSelectionEdit.TabIndex = 5;
            this.buttonSelectionEdit.Text = "...";
            this.buttonSelectionEdit.UseVisualStyleBackColor = true;
            this.buttonSelectionEdit.Click += new System.EventHandler(this.buttonSelectionEdit_Click);
            // 
            // groupBoxA30
            // 
            this.groupBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA30.Controls.Add(this.radioBearing);
            this.groupBoxA30.Controls.Add(this.radioPoint);
            this.groupBoxA30.Location = new System.Drawing.Point(8, 212);
            this.groupBoxA30.Name = "groupBoxA30";
            this.groupBoxA30.Size = new System.Drawing.Size(259, 50);
            this.groupBoxA30.TabIndex = 2;
            this.groupBoxA30.TabStop = false;
            this.groupBoxA30.Text = "Second Sort";
            // 
            // radioBearing
            // 
            this.radioBearing.AutoSize = true;
            this.radioBearing.Location = new System.Drawing.Point(130, 19);
            this.radioBearing.Name = "radioBearing";
            this.radioBearing.Size = new System.Drawing.Size(61, 17);
            this.radioBearing.TabIndex = 1;
            this.radioBearing.TabStop = true;
            this.radioBearing.Text = "Bearing";
            this.radioBearing.UseVisualStyleBackColor = true;
            // 
            // radioPoint
            // 
            this.radioPoint.AutoSize = true;
            this.radioPoint.Location = new System.Drawing.Point(48, 19);
            this.radioPoint.Name = "radioPoint";
            this.radioPoint.Size = new System.Drawing.Size(49, 17);
            this.radioPoint.TabIndex = 0;
            this.radioPoint.TabStop = true;
            this.radioPoint.Text = "Point";
            this.radioPoint.UseVisualStyleBackColor = true;
            // 
            // FrmSetout
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(306, 300);
            this.Controls.Add(this.groupBoxA30);
            this.Controls.Add(this.buttonSelectionEdit);
            this.Controls.Add(this.groupBoxA20);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBoxA10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSetout";
            this.ShowInTaskbar = false;
            this.Text = "Setout";
            this.groupBoxA10.ResumeLayout(false);
            this.groupBoxA10.PerformLayout();
            this.groupBoxA20.ResumeLayout(false);
            this.groupBoxA20.PerformLayout();
            this.groupBoxA30.ResumeLayout(false);
            this.groupBoxA30.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion InitializeComponent

        #region Data field declarations
        /// <summary>
        /// Created in Load and reused by ReLoad and the selection edit button.
        /// </summary>
        private WindowsListPointSelectionEntityManager listSelection;
        private IContainer components;
        private Button buttonStore;
        private Button buttonCancel;
        private GroupBox groupBoxA10;
        private Label labelStation;
        private Label labelRadius;
        private DelayTextBox textFrom;
        private DelayTextBox textRadius;
        private Label labelPointSelection;
        private ComboBox cbPointSelection;
        private GroupBox groupBoxA20;
        private Button buttonSelectionEdit;
        private RadioButton radioLayer;
        private RadioButton radioNone;
        private GroupBox groupBoxA30;
        private RadioButton radioBearing;
        private RadioButton radioPoint;
        private DelayTextBox textBackSight;
        private Label labelBackSight;
        private CheckBox checkBoxBackSight;
        /// <summary>
        /// Short name of the item to reselect after a selection edit; empty means no reload is
        /// pending from SetFocus.
        /// </summary>
        private string lastItemSelectedText = "";
        #endregion Data field declarations

        #endregion Designer generated code
    }
    #endregion Class FrmSetout
}
