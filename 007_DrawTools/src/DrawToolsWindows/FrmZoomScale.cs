/*
 * Drives a small tool window for the zoom-scale pointer tool, where a scale is typed and the view
 * is centred on the screen, a typed point or a string picked from a list. The centre choice lives
 * in scaleScreen as "0", "1" or "2". It is restored from the form manager's extras on load, saved
 * back in SaveHelperObjects, and mapped onto the radio buttons and inputs by SetScreenRadio.
 * InternalFlag is raised whenever code changes controls, so the CheckedChanged handlers react only
 * to the user. Store sends the result of GetData for "<ZoomScale>" to the draw area's control as a
 * WM_COPYDATA message.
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
    class FrmZoomScale : MCModalForm
    {
        /// <summary>
        /// Centre mode as text: "0" screen, "1" typed point, "2" list string; SetScreenRadio turns
        /// null or empty into "0".
        /// </summary>
        string scaleScreen = "0";
        /// <summary>
        /// Read through GetExtraData("ZoomCentre") and reset to true after every Store, so a false
        /// value set from outside lasts for one store only.
        /// </summary>
        bool zoomCentre = true;
        private WindowsListPointSelectionEntityManager listSelectionManager;
        
        private IContainer components;
        private Button buttonScale;
        private Button buttonCancel;
        private GroupBox groupCentreOn;
        private RadioButton radioPoint;
        private RadioButton radioScreen;
        private Label labelScale;
        private DelayTextBox textBoxScale;
        private DelayTextBox textBoxPoint;
        private GroupBox groupBox2;
        private RadioButton radioString;
        private DelayComboTextBox comboBoxSelection;

        public FrmZoomScale(DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {
            InitializeComponent();

            this.AllowToolsConfigureMenuButton = false;
            this.ToolType = (int)DrawToolType.PointerZoomScale;
            // Six matches the indices 1 to 6 handled by GetCurrentControl.
            this.ControlCountEdit = this.ControlCountEditInitial = 6;
        }

        override public void MCModalForm_Load(System.Object sender, System.EventArgs e)
        {
            // Raised before any control changes so CheckedChanged handlers fired during setup do
            // not overwrite the restored scaleScreen.
            InternalFlag = true;
            this.InitializeHelperObjects();

            object helperValue = "";
            // If no "scaleScreen" extra was saved, the field keeps its current value, "0" on a new
            // form.
            if (ucFormMng.getExtra("scaleScreen", ref helperValue))
            {
                scaleScreen = (string)helperValue;
            }

            base.MCModalForm_Load(sender, e);

            // Raised again after the base load so the list reload and SetDefaults below also run
            // with the handlers suppressed.
            InternalFlag = true;

            // preserve previous selection before reloading:
            string selected = comboBoxSelection.Text;

            // The list is rebuilt on every load; the earlier text is reselected only when the new
            // list has entries.
            listSelectionManager = new WindowsListPointSelectionEntityManager(this.Dac);
            listSelectionManager.LoadList("Only.Strings.Unique");
            listSelectionManager.LoadListControl(comboBoxSelection);
            if (listSelectionManager.Count > 0)
            {
                listSelectionManager.SelectItem(comboBoxSelection, selected, 0);
            }
            // Applies scaleScreen to the radios and input enabling before the flag is lowered.
            this.SetDefaults();
            InternalFlag = false;
        }

        override public void SetDefaults()
        {
            this.SetScreenRadio();
            Invalidate();
        }

        override public void SaveHelperObjects()
        {
            if (ucFormMng != null)
            {
                // Persisting the mode here is what lets the next MCModalForm_Load restore it.
                ucFormMng.addExtra("scaleScreen", scaleScreen);
            }
            base.SaveHelperObjects();
        }

        private void btnScale_Click(object sender, System.EventArgs e)
        {
            this.Store();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void SetScreenRadio()
        {
            // The caller's flag is put back at the end, so a call from a user handler returns it
            // to false and a call during load leaves it true.
            bool flagSave = InternalFlag;
            InternalFlag = true;

            if (scaleScreen == null || scaleScreen == "")
            {
                scaleScreen = "0";
            }

            // For example, "1" checks Point, enables textBoxPoint and disables the combo box; a
            // value other than "0", "1" or "2" changes no control.
            if (scaleScreen == "0")
            {
                this.radioScreen.Checked = true;
                this.radioPoint.Checked = false;
                this.radioString.Checked = false;
                this.textBoxPoint.Enabled = false;
                this.comboBoxSelection.Enabled = false;
            }
            else if (scaleScreen == "1")
            {
                this.radioScreen.Checked = false;
                this.radioPoint.Checked = true;
                this.radioString.Checked = false;
                this.textBoxPoint.Enabled = true;
                this.comboBoxSelection.Enabled = false;
            }
            else if (scaleScreen == "2")
            {
                this.radioScreen.Checked = false;
                this.radioPoint.Checked = false;
                this.radioString.Checked = true;
                this.textBoxPoint.Enabled = false;
                this.comboBoxSelection.Enabled = true;
            }
            InternalFlag = flagSave;
        }

        private void radioScreen_CheckedChanged(object sender, System.EventArgs e)
        {
            // Changes made by code are ignored; a user change sets the mode and resyncs every
            // control.
            if (!InternalFlag)
            {
                scaleScreen = "0";
                SetScreenRadio();
            }
        }

        private void radioPoint_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!InternalFlag)
            {
                scaleScreen = "1";
                SetScreenRadio();
            }
        }

        /// <summary>
        /// Indices 1 to 6 follow the screen, scale, point, point text, string, list order; any
        /// other index gives null.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            Control returnControl = null;
            switch (ix)
            {
                case 1:
                    returnControl = radioScreen;
                    break;

                case 2:
                    returnControl = textBoxScale;
                    break;

                case 3:
                    returnControl = radioPoint;
                    break;

                case 4:
                    returnControl = textBoxPoint;
                    break;

                case 5:
                    returnControl = radioString;
                    break;

                case 6:
                    returnControl = comboBoxSelection;
                    break;
            }
            return returnControl;
        }

        public override string GetExtraData(string func)
        {
            // The flag goes out as the strings "true" or "false"; other keys fall through to the
            // base.
            if (func == "ZoomCentre")
            {
                return zoomCentre ? "true" : "false";
            }            
            return base.GetExtraData(func);
        }

        public override void SetExtraStringData(string func, string[] data)
        {
            // Each handled key reads data[0]; the base sees every key as well, handled or not.
            switch (func)
            {
                case "ZoomString":
                    // Needs listSelectionManager, which is only created in MCModalForm_Load.
                    listSelectionManager.SelectItem(comboBoxSelection, data[0], 0);
                    break;

                case "SetPoint":
                    this.textBoxPoint.Text = data[0];
                    break;

                case "ZoomCentre":
                    zoomCentre = Utility.IsTrue(data[0]);
                    break;
            }
            base.SetExtraStringData(func, data);
        }

        public override object GetListEntity(string func)
        {
            if (func == "PointSelection")
            {
                // Gives null when the combo box has no selected item.
                return (ListEntityBase)comboBoxSelection.SelectedItem;
            }
            return base.GetListEntity(func);
        }

        override public bool Store()
        {
            // The base store runs before the message is sent.
            base.Store();

            this.SendMessage(CommonSettings.Win32.WM_COPYDATA, this.GetData("<ZoomScale>"), this.Dac.ControlID);
            // Restores the default centre flag for the next scaling.
            zoomCentre = true;
            return true;
        }

        private void radioString_CheckedChanged_1(object sender, EventArgs e)
        {
            if (!InternalFlag)
            {
                this.scaleScreen = "2";
                SetScreenRadio();
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose releases the designer components.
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
        /// Lays out the controls; buttonScale is the AcceptButton, so Enter runs Store, and
        /// buttonCancel is the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmZoomScale));
            this.buttonScale = new Button();
            this.buttonCancel = new Button();
            this.groupCentreOn = new GroupBox();
            this.radioString = new RadioButton();
            this.radioPoint = new RadioButton();
            this.radioScreen = new RadioButton();
            this.labelScale = new Label();
            this.textBoxScale = new DelayTextBox();
            this.textBoxPoint = new DelayTextBox();
            this.groupBox2 = new GroupBox();
            this.comboBoxSelection = new DelayComboTextBox();
            this.groupCentreOn.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonScale
            // 
            this.buttonScale.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonScale.Location = new Point(4, 133);
            this.buttonScale.Name = "buttonScale";
            this.buttonScale.Size = new Size(116, 25);
            this.buttonScale.TabIndex = 10;
            this.buttonScale.Text = "Scale";
            this.buttonScale.UseVisualStyleBackColor = true;
            this.buttonScale.Click += new EventHandler(this.btnScale_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(126, 133);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(70, 25);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // groupCentreOn
            // 
            this.groupCentreOn.Controls.Add(this.radioString);
            this.groupCentreOn.Controls.Add(this.radioPoint);
            this.groupCentreOn.Controls.Add(this.radioScreen);
            this.groupCentreOn.Location = new Point(6, 11);
            this.groupCentreOn.Name = "groupCenterOn";
            this.groupCentreOn.Size = new Size(78, 111);
            this.groupCentreOn.TabIndex = 0;
            this.groupCentreOn.TabStop = false;
            this.groupCentreOn.Text = "Centre On";
            // 
            // radioString
            // 
            this.radioString.AutoSize = true;
            this.radioString.Location = new Point(7, 80);
            this.radioString.Name = "radioString";
            this.radioString.Size = new Size(52, 17);
            this.radioString.TabIndex = 7;
            this.radioString.TabStop = true;
            this.radioString.Text = "String";
            this.radioString.UseVisualStyleBackColor = true;
            this.radioString.CheckedChanged += new EventHandler(this.radioString_CheckedChanged_1);
            // 
            // radioPoint
            // 
            this.radioPoint.AutoSize = true;
            this.radioPoint.Location = new Point(7, 53);
            this.radioPoint.Name = "radioPoint";
            this.radioPoint.Size = new Size(49, 17);
            this.radioPoint.TabIndex = 6;
            this.radioPoint.TabStop = true;
            this.radioPoint.Text = "Point";
            this.radioPoint.UseVisualStyleBackColor = true;
            this.radioPoint.CheckedChanged += new EventHandler(this.radioPoint_CheckedChanged);
            // 
            // radioScreen
            // 
            this.radioScreen.AutoSize = true;
            this.radioScreen.Location = new Point(7, 26);
            this.radioScreen.Name = "radioScreen";
            this.radioScreen.Size = new Size(59, 17);
            this.radioScreen.TabIndex = 5;
            this.radioScreen.TabStop = true;
            this.radioScreen.Text = "Screen";
            this.radioScreen.UseVisualStyleBackColor = true;
            this.radioScreen.CheckedChanged += new EventHandler(this.radioScreen_CheckedChanged);
            // 
            // labelScale
            // 
            this.labelScale.AutoSize = true;
            this.labelScale.Location = new Point(93, 20);
            this.labelScale.Name = "labelScale";
            this.labelScale.Size = new Size(34, 13);
            this.labelScale.TabIndex = 4;
            this.labelScale.Text = "Scale";
            // 
            // textBoxScale
            // 
            this.textBoxScale.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.textBoxScale.HideOnEnter = false;
            this.textBoxScale.Location = new Point(94, 35);
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Size = new Size(76, 20);
            this.textBoxScale.TabIndex = 2;
            this.textBoxScale.UpperCase = false;
            // 
            // textBoxPoint
            // 
            this.textBoxPoint.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.textBoxPoint.HideOnEnter = false;
            this.textBoxPoint.Location = new Point(94, 63);
            this.textBoxPoint.Name = "textBoxPoint";
            this.textBoxPoint.Size = new Size(76, 20);
            this.textBoxPoint.TabIndex = 3;
            this.textBoxPoint.UpperCase = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.comboBoxSelection);
            this.groupBox2.Controls.Add(this.textBoxPoint);
            this.groupBox2.Controls.Add(this.textBoxScale);
            this.groupBox2.Controls.Add(this.groupCentreOn);
            this.groupBox2.Controls.Add(this.labelScale);
            this.groupBox2.Location = new Point(4, -2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(196, 129);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // comboBoxSelection
            // 
            this.comboBoxSelection.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.comboBoxSelection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSelection.FormattingEnabled = true;
            this.comboBoxSelection.HideOnEnter = false;
            this.comboBoxSelection.Location = new Point(94, 91);
            this.comboBoxSelection.Name = "comboBoxSelection";
            this.comboBoxSelection.Size = new Size(96, 21);
            this.comboBoxSelection.TabIndex = 8;
            this.comboBoxSelection.UpperCase = false;
            // 
            // FrmZoomScale
            // 
            this.AcceptButton = this.buttonScale;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(206, 163);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonScale);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.HelpButton = true;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmZoomScale";
            this.ShowInTaskbar = false;
            this.Text = "View Scale";
            this.groupCentreOn.ResumeLayout(false);
            this.groupCentreOn.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
