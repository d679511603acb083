using System;
using System.Drawing;

namespace DrawToolsWindows
{
    internal class FrmDuplicatePointNo : MCModalForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxA10;
        private System.Windows.Forms.Label labelA10;
        private ControlLib.DelayTextBox textBoxA10;
        private ControlLib.DelayTextBox textBoxA18;
        private System.Windows.Forms.Label labelA18;
        private System.Windows.Forms.RadioButton radioButtonA18;
        private System.Windows.Forms.RadioButton radioButtonA14;
        private System.Windows.Forms.RadioButton radioButtonA12;
        private System.Windows.Forms.RadioButton radioButtonA10;
        private System.Windows.Forms.CheckBox checkBoxZ10;
        private System.Windows.Forms.Label labelMessage;

        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDuplicatePointNo));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.labelMessage = new System.Windows.Forms.Label();
            this.textBoxA18 = new ControlLib.DelayTextBox();
            this.labelA18 = new System.Windows.Forms.Label();
            this.radioButtonA18 = new System.Windows.Forms.RadioButton();
            this.radioButtonA14 = new System.Windows.Forms.RadioButton();
            this.radioButtonA12 = new System.Windows.Forms.RadioButton();
            this.radioButtonA10 = new System.Windows.Forms.RadioButton();
            this.textBoxA10 = new ControlLib.DelayTextBox();
            this.labelA10 = new System.Windows.Forms.Label();
            this.checkBoxZ10 = new System.Windows.Forms.CheckBox();
            this.groupBoxA10.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(152, 169);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 2;
            this.buttonStore.Text = "Store";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(236, 169);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBoxA10
            // 
            this.groupBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA10.Controls.Add(this.labelMessage);
            this.groupBoxA10.Controls.Add(this.textBoxA18);
            this.groupBoxA10.Controls.Add(this.labelA18);
            this.groupBoxA10.Controls.Add(this.radioButtonA18);
            this.groupBoxA10.Controls.Add(this.radioButtonA14);
            this.groupBoxA10.Controls.Add(this.radioButtonA12);
            this.groupBoxA10.Controls.Add(this.radioButtonA10);
            this.groupBoxA10.Controls.Add(this.textBoxA10);
            this.groupBoxA10.Controls.Add(this.labelA10);
            this.groupBoxA10.Location = new System.Drawing.Point(4, -2);
            this.groupBoxA10.Name = "groupBoxA10";
            this.groupBoxA10.Size = new System.Drawing.Size(312, 161);
            this.groupBoxA10.TabIndex = 0;
            this.groupBoxA10.TabStop = false;
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(13, 17);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(264, 19);
            this.labelMessage.TabIndex = 22;
            this.labelMessage.Text = "Centre";
            // 
            // textBoxA18
            // 
            this.textBoxA18.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxA18.HideOnEnter = false;
            this.textBoxA18.Location = new System.Drawing.Point(219, 130);
            this.textBoxA18.Name = "textBoxA18";
            this.textBoxA18.Size = new System.Drawing.Size(76, 20);
            this.textBoxA18.TabIndex = 7;
            this.textBoxA18.UpperCase = false;
            // 
            // labelA18
            // 
            this.labelA18.AutoSize = true;
            this.labelA18.Location = new System.Drawing.Point(165, 133);
            this.labelA18.Name = "labelA18";
            this.labelA18.Size = new System.Drawing.Size(20, 13);
            this.labelA18.TabIndex = 21;
            this.labelA18.Text = "To";
            // 
            // radioButtonA18
            // 
            this.radioButtonA18.AutoSize = true;
            this.radioButtonA18.Location = new System.Drawing.Point(16, 131);
            this.radioButtonA18.Name = "radioButtonA18";
            this.radioButtonA18.Size = new System.Drawing.Size(85, 17);
            this.radioButtonA18.TabIndex = 6;
            this.radioButtonA18.TabStop = true;
            this.radioButtonA18.Text = "radioButton5";
            this.radioButtonA18.UseVisualStyleBackColor = true;
            // 
            // radioButtonA14
            // 
            this.radioButtonA14.AutoSize = true;
            this.radioButtonA14.Location = new System.Drawing.Point(16, 103);
            this.radioButtonA14.Name = "radioButtonA14";
            this.radioButtonA14.Size = new System.Drawing.Size(85, 17);
            this.radioButtonA14.TabIndex = 3;
            this.radioButtonA14.TabStop = true;
            this.radioButtonA14.Text = "radioButton3";
            this.radioButtonA14.UseVisualStyleBackColor = true;
            // 
            // radioButtonA12
            // 
            this.radioButtonA12.AutoSize = true;
            this.radioButtonA12.Location = new System.Drawing.Point(15, 75);
            this.radioButtonA12.Name = "radioButtonA12";
            this.radioButtonA12.Size = new System.Drawing.Size(85, 17);
            this.radioButtonA12.TabIndex = 2;
            this.radioButtonA12.TabStop = true;
            this.radioButtonA12.Text = "radioButton2";
            this.radioButtonA12.UseVisualStyleBackColor = true;
            // 
            // radioButtonA10
            // 
            this.radioButtonA10.AutoSize = true;
            this.radioButtonA10.Location = new System.Drawing.Point(16, 47);
            this.radioButtonA10.Name = "radioButtonA10";
            this.radioButtonA10.Size = new System.Drawing.Size(85, 17);
            this.radioButtonA10.TabIndex = 0;
            this.radioButtonA10.TabStop = true;
            this.radioButtonA10.Text = "radioButton1";
            this.radioButtonA10.UseVisualStyleBackColor = true;
            // 
            // textBoxA10
            // 
            this.textBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxA10.HideOnEnter = false;
            this.textBoxA10.Location = new System.Drawing.Point(219, 46);
            this.textBoxA10.Name = "textBoxA10";
            this.textBoxA10.Size = new System.Drawing.Size(76, 20);
            this.textBoxA10.TabIndex = 1;
            this.textBoxA10.UpperCase = false;
            // 
            // labelA10
            // 
            this.labelA10.AutoSize = true;
            this.labelA10.Location = new System.Drawing.Point(165, 49);
            this.labelA10.Name = "labelA10";
            this.labelA10.Size = new System.Drawing.Size(38, 13);
            this.labelA10.TabIndex = 14;
            this.labelA10.Text = "Centre";
            // 
            // checkBoxZ10
            // 
            this.checkBoxZ10.AutoSize = true;
            this.checkBoxZ10.Location = new System.Drawing.Point(12, 179);
            this.checkBoxZ10.Name = "checkBoxZ10";
            this.checkBoxZ10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxZ10.TabIndex = 1;
            this.checkBoxZ10.Text = "checkBox1";
            this.checkBoxZ10.UseVisualStyleBackColor = true;
            // 
            // FrmDuplicatePointNo
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(322, 200);
            this.Controls.Add(this.checkBoxZ10);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBoxA10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDuplicatePointNo";
            this.ShowInTaskbar = false;
            this.Text = "Duplicate Point No";
            this.groupBoxA10.ResumeLayout(false);
            this.groupBoxA10.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /**************************************************************************/
        /*                      Variables and Constants                           */

        private String[] inputData;

        ///////////////////////////////////////////////////////////////////////////
        // The End of Variables


        // /////////////////////////////////////////////////////////////////////////////////////////////
        // Class Constructor
        // /////////////////////////////////////////////////////////////////////////////////////////////

        // ********************************************************************
        //			Class Constructors
        // ********************************************************************

        public FrmDuplicatePointNo(DrawTools.DrawAreaControl drawArea, String help)
            : base(drawArea, help)
        {
            InitializeComponent();
            AllowToolsConfigureMenuButton = false;
            ToolType = 83;
            ControlCountEdit = ControlCountEditInitial = 7;

        }

        public override void MCModalForm_Load(Object sender, EventArgs e)
        {
            InternalFlag = true;
            InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);

            // Get Parameters
            for (int i = 0; i < inputData.Length; i += 2)
            {
                if (inputData[i] == "Current")
                {
                    labelMessage.Text =
                      String.Format(ResourcesBase.PDN_Resources.GetString("FrmDuplicatePointNo.labelMesage.Text"),
                          inputData[i + 1]);
                }
                else if (inputData[i] == "NextPoint")
                {
                    textBoxA10.Text = inputData[i + 1];
                }

            }


            InternalFlag = false;
            MCModalForm_TextChanged(this.textBoxA10, new EventArgs());
        }

        #region Implementation

        /// <summary>
        ///   Store the results of the form and exit.
        /// </summary>
        /// <param name="sender"> The object which is the sender of this event.</param>
        /// <param name="e"> Any events which happen within this event. </param>
        private void btnStore_Click(object sender, EventArgs e)
        {
            Store();
        }

        #endregion Implementation

        /// <summary>
        /// Close the form without storing.
        /// </summary>
        /// <param name="sender"> The object which is the sender of this event.</param>
        /// <param name="e"> Any events which happen within this event. </param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Final();
        }

        public override void SetDefaults()
        {
            if (!this.radioButtonA10.Checked && !this.radioButtonA12.Checked &&
                !this.radioButtonA14.Checked && !this.radioButtonA18.Checked)
            {
                this.radioButtonA10.Checked = true;
            }
            this.checkBoxZ10.Checked = false;
            // Call base
            base.SetDefaults();
        }

        /// <summary>
        ///  Get the current control from the controlIndex.
        /// </summary>
        /// <param name="ix">controlIndex</param>
        /// <returns>Control</returns>
        public override System.Windows.Forms.Control GetCurrentControl(int ix)
        {
            System.Windows.Forms.Control Ctrl = null;
            switch (ix)
            {
                case 1: Ctrl = this.radioButtonA10; break;
                case 2: Ctrl = this.textBoxA10; break;
                case 3: Ctrl = this.radioButtonA12; break;
                case 4: Ctrl = this.radioButtonA14; break;
                case 5: Ctrl = this.radioButtonA18; break;
                case 6: Ctrl = this.textBoxA18; break;
                case 7: Ctrl = this.checkBoxZ10; break;

            }
            return Ctrl;
        }

        public override string GetFieldName(int ix)
        {
            string rString = "";
            switch (ix)
            {
                case 1: rString = this.radioButtonA10.Text; break;
                case 2: rString = this.labelA10.Text; break;
                case 3: rString = this.radioButtonA12.Text; break;
                case 4: rString = this.radioButtonA14.Text; break;
                case 5: rString = this.radioButtonA18.Text; break;
                case 6: rString = this.labelA18.Text; break;  
                case 7: rString = this.checkBoxZ10.Text; break;
            }
            return rString;
        }

        public override void SetExtraStringData(String func, String[] data)
        {
            inputData = data;
            base.SetExtraStringData(func, data);
        }

        public override bool Store()
        {
            base.Store();

            this.SendMessage(74, GetData("<FileOpen>"), Dac.ControlID);

            if (StoreComplete)
            {
                Final();
            }

            return StoreComplete;
        }

    }
}
