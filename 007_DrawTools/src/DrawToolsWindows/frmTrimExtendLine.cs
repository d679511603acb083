/*
 * A dialog for trimming or extending a line, with the tool type supplied by the caller. The user
 * gives the line's two points, then either the intersect option with a second line's two points
 * and a centre point, or the adjust-length option with a new distance. GetCurrentControl and
 * GetFieldName share one numbering, 1 to 8, over these inputs, and GetExtraData reports the chosen
 * option as "<Intersection>" or "<Distance>". RefreshInput makes sure one option is checked before
 * the base refresh, and ClearInputFields calls it after clearing. Store sends the data, tagged
 * "<Store>", to the draw area control.
 */
using System;
using System.Drawing;                   //  for icon
using System.Windows.Forms;
using ResourcesBase;
using DrawTools;


namespace DrawToolsWindows
{
    internal class FrmTrimExtendLine : MCModalForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelFromI;
        private System.Windows.Forms.Label labelPoint1;
        private System.Windows.Forms.Label labelPoint2;
        private System.Windows.Forms.Label labelToI;
        private System.Windows.Forms.Label labelLineDistance;
        private ControlLib.DelayTextBox textFromI;
        private ControlLib.DelayTextBox textPt1;
        private ControlLib.DelayTextBox textPt2;
        private ControlLib.DelayTextBox textToI;
        private ControlLib.DelayTextBox textLineDistance;
        private System.Windows.Forms.RadioButton radioButtonTrimExtend;
        private System.Windows.Forms.RadioButton radioButtonIntersection;
        private ControlLib.DelayTextBox textCentreI;
        private System.Windows.Forms.Label labelCentreI;


        /// <summary>
        /// The type argument becomes ToolType directly, so one form class can serve more than one
        /// tool.
        /// </summary>
        public FrmTrimExtendLine(
             DrawAreaControl drawArea
            , string help
            , int type
            ) : base(drawArea, help)
        {
            InitializeComponent();

            //--------------------------
            //  inputs for control    --
            //--------------------------
            ToolType = type;
            // Both counts are 8, matching indexes 1 to 8 in GetCurrentControl and GetFieldName.
            ControlCountEdit =
            ControlCountEditInitial = 8;
            //-------------------
            //  finish          --
            //-------------------
        }


        public override void MCModalForm_Load(object sender, System.EventArgs e)
        {
            //--------------------------
            //  call MCModalForm      --
            //--------------------------
            InternalFlag = true;
            // InternalFlag stays true across helper setup, the base load and the control setup
            // below.
            InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);

            //-------------------------
            //  initialize control   --
            //  ; overall properties --
            //-------------------------
            textCentreI.UpperCase = true;
            // Checking the intersect option at load makes GetExtraData return "<Intersection>"
            // until the user picks adjust length.
            radioButtonIntersection.Checked = true;
            // The new-distance box starts disabled.
            textLineDistance.Enabled = false;

            // Index 1 is the first line point box in GetCurrentControl.
            SetFocus(
                1
                );
            InternalFlag = false;
            //-------------------
            //  finish          --
            //-------------------
        }


        public override Point GetButtonStoreLocation()
        {
            return this.GetButtonStoreLocation(
                1,
                this.buttonStore.Location
                );
        }


        /// <summary>
        /// The func argument is not used; only the intersect radio button decides, e.g. adjust
        /// length checked gives "&lt;Distance&gt;".
        /// </summary>
        public override string GetExtraData(int func)
        {
            string s = radioButtonIntersection.Checked ?
                "<Intersection>" :
                "<Distance>";
            return s;
        }


        #region buttons

        private void btnStore_Click(object sender, System.EventArgs e)
        {
            this.Store();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.Final();
        }

        #endregion

        #region overrides, virtual


        /// <summary>
        /// Indexes 3 and 7 return radio buttons, so focus can land on an option rather than a text
        /// box; outside 1 to 8 it returns null.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            //  focus post
            Control focusPost = null;

            switch (ix)
            {

                //  1.  from point
                case 1:

                    focusPost = this.textPt1;

                    break;

                //  2.  to point
                case 2:

                    focusPost = this.textPt2;

                    break;

                //  3.  intersect option
                case 3:

                    focusPost = this.radioButtonIntersection;

                    break;


                //  4.  intersecting line to point
                case 4:

                    focusPost = this.textFromI;

                    break;

                //  5.  intersecting line from point
                case 5:

                    focusPost = this.textToI;

                    break;

                //  6.  centre point
                case 6:

                    focusPost = this.textCentreI;

                    break;

                //  7.  adjust length option
                case 7:

                    focusPost = this.radioButtonTrimExtend;

                    break;

                //  8.  new distance
                case 8:

                    focusPost = this.textLineDistance;

                    break;

            } // switch

            return focusPost;
        }


        /// <summary>
        /// Returns a label's or radio button's current text; outside 1 to 8 it returns an empty
        /// string.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            //  field name
            string name = "";

            switch (ix)
            {

                //  1.  from point
                case 1:

                    name = labelPoint1.Text;

                    break;

                //  2.  to point
                case 2:

                    name = labelPoint2.Text;

                    break;

                //  3.  intersect option
                case 3:

                    name = this.radioButtonIntersection.Text;

                    break;

                //  4.  intersecting line to point
                case 4:

                    name = labelFromI.Text;

                    break;

                //  5.  intersecting line from point
                case 5:

                    name = labelToI.Text;

                    break;

                //  6.  centre point
                case 6:

                    name = this.labelCentreI.Text;

                    break;

                //  7.  adjust length option
                case 7:

                    name = this.radioButtonTrimExtend.Text;

                    break;

                //  8.  new distance
                case 8:

                    name = this.labelLineDistance.Text;

                    break;
            } // switch

            return name;
        }


        public override void RefreshInput()
        {
			//----------------------
			//  fix controls      --
			//----------------------
			try
			{
				// If neither option is checked, the intersect option is restored; any exception is
				// swallowed so the base refresh below still runs.
				if (!this.radioButtonIntersection.Checked &&
						  !this.radioButtonTrimExtend.Checked)
				 {
					 this.radioButtonIntersection.Checked = true;
				 }
			 }
			 catch
			 {
			 }
			 base.RefreshInput();
		}


		public override void ClearInputFields(int func)
		{
            // Calls this class's RefreshInput after the base clear so an option is checked again.
            base.ClearInputFields(func);
            this.RefreshInput();
        }


        public override bool Store()
        {
			//------------------------
			//  start               --
			//------------------------
			base.Store();
			string storeTag = "<Store>";
			// GetData builds the payload around the "<Store>" tag, sent with WM_COPYDATA to the
			// control identified by Dac.ControlID.
			SendMessage(
				CommonSettings.Win32.WM_COPYDATA,
				GetData(storeTag),
				this.Dac.ControlID
				);
			if (this.StoreComplete)
			{
				// After a complete store this calls the base refresh directly, skipping the option
				// check in this class's RefreshInput.
				base.RefreshInput();
			}
			//-------------------
			//  finish          --
			//-------------------
			return StoreComplete;
		}

		#endregion


		#region Vs

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code


		/// <summary>
		/// Both radio buttons sit in the same group box, so checking one unchecks the other. The
		/// input tab indexes rise in the same order as indexes 1 to 8.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTrimExtendLine));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelPoint1 = new System.Windows.Forms.Label();
            this.labelPoint2 = new System.Windows.Forms.Label();
            this.textPt1 = new ControlLib.DelayTextBox();
            this.textPt2 = new ControlLib.DelayTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textCentreI = new ControlLib.DelayTextBox();
            this.labelCentreI = new System.Windows.Forms.Label();
            this.radioButtonTrimExtend = new System.Windows.Forms.RadioButton();
            this.radioButtonIntersection = new System.Windows.Forms.RadioButton();
            this.textLineDistance = new ControlLib.DelayTextBox();
            this.labelLineDistance = new System.Windows.Forms.Label();
            this.textToI = new ControlLib.DelayTextBox();
            this.labelToI = new System.Windows.Forms.Label();
            this.textFromI = new ControlLib.DelayTextBox();
            this.labelFromI = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(59, 236);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 1;
            this.buttonStore.Text = "Store";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(143, 236);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelPoint1
            // 
            this.labelPoint1.AutoSize = true;
            this.labelPoint1.Location = new System.Drawing.Point(6, 20);
            this.labelPoint1.Name = "labelPoint1";
            this.labelPoint1.Size = new System.Drawing.Size(30, 13);
            this.labelPoint1.TabIndex = 0;
            this.labelPoint1.Text = "From";
            // 
            // labelPoint2
            // 
            this.labelPoint2.AutoSize = true;
            this.labelPoint2.Location = new System.Drawing.Point(6, 48);
            this.labelPoint2.Name = "labelPoint2";
            this.labelPoint2.Size = new System.Drawing.Size(20, 13);
            this.labelPoint2.TabIndex = 2;
            this.labelPoint2.Text = "To";
            // 
            // textPt1
            // 
            this.textPt1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textPt1.HideOnEnter = false;
            this.textPt1.Location = new System.Drawing.Point(89, 17);
            this.textPt1.Name = "textPt1";
            this.textPt1.Size = new System.Drawing.Size(111, 20);
            this.textPt1.TabIndex = 1;
            this.textPt1.UpperCase = false;
            // 
            // textPt2
            // 
            this.textPt2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textPt2.HideOnEnter = false;
            this.textPt2.Location = new System.Drawing.Point(89, 45);
            this.textPt2.Name = "textPt2";
            this.textPt2.Size = new System.Drawing.Size(111, 20);
            this.textPt2.TabIndex = 3;
            this.textPt2.UpperCase = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.textCentreI);
            this.groupBox2.Controls.Add(this.labelCentreI);
            this.groupBox2.Controls.Add(this.radioButtonTrimExtend);
            this.groupBox2.Controls.Add(this.radioButtonIntersection);
            this.groupBox2.Controls.Add(this.textLineDistance);
            this.groupBox2.Controls.Add(this.labelLineDistance);
            this.groupBox2.Controls.Add(this.textToI);
            this.groupBox2.Controls.Add(this.labelToI);
            this.groupBox2.Controls.Add(this.textFromI);
            this.groupBox2.Controls.Add(this.labelFromI);
            this.groupBox2.Controls.Add(this.textPt2);
            this.groupBox2.Controls.Add(this.textPt1);
            this.groupBox2.Controls.Add(this.labelPoint2);
            this.groupBox2.Controls.Add(this.labelPoint1);
            this.groupBox2.Location = new System.Drawing.Point(4, -3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(219, 233);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // textCentreI
            // 
            this.textCentreI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textCentreI.HideOnEnter = false;
            this.textCentreI.Location = new System.Drawing.Point(123, 141);
            this.textCentreI.Name = "textCentreI";
            this.textCentreI.Size = new System.Drawing.Size(77, 20);
            this.textCentreI.TabIndex = 10;
            this.textCentreI.UpperCase = false;
            // 
            // labelCentreI
            // 
            this.labelCentreI.AutoSize = true;
            this.labelCentreI.Location = new System.Drawing.Point(41, 144);
            this.labelCentreI.Name = "labelCentreI";
            this.labelCentreI.Size = new System.Drawing.Size(51, 13);
            this.labelCentreI.TabIndex = 9;
            this.labelCentreI.Text = "Centre Pt";
            // 
            // radioButtonTrimExtend
            // 
            this.radioButtonTrimExtend.AutoSize = true;
            this.radioButtonTrimExtend.Location = new System.Drawing.Point(17, 179);
            this.radioButtonTrimExtend.Name = "radioButtonTrimExtend";
            this.radioButtonTrimExtend.Size = new System.Drawing.Size(90, 17);
            this.radioButtonTrimExtend.TabIndex = 11;
            this.radioButtonTrimExtend.TabStop = true;
            this.radioButtonTrimExtend.Text = "Adjust Length";
            this.radioButtonTrimExtend.UseVisualStyleBackColor = true;
            // 
            // radioButtonIntersection
            // 
            this.radioButtonIntersection.AutoSize = true;
            this.radioButtonIntersection.Location = new System.Drawing.Point(17, 77);
            this.radioButtonIntersection.Name = "radioButtonIntersection";
            this.radioButtonIntersection.Size = new System.Drawing.Size(66, 17);
            this.radioButtonIntersection.TabIndex = 4;
            this.radioButtonIntersection.TabStop = true;
            this.radioButtonIntersection.Text = "Intersect";
            this.radioButtonIntersection.UseVisualStyleBackColor = true;
            // 
            // textLineDistance
            // 
            this.textLineDistance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textLineDistance.HideOnEnter = false;
            this.textLineDistance.Location = new System.Drawing.Point(123, 200);
            this.textLineDistance.Name = "textLineDistance";
            this.textLineDistance.Size = new System.Drawing.Size(77, 20);
            this.textLineDistance.TabIndex = 13;
            this.textLineDistance.UpperCase = false;
            // 
            // labelLineDistance
            // 
            this.labelLineDistance.AutoSize = true;
            this.labelLineDistance.Location = new System.Drawing.Point(40, 203);
            this.labelLineDistance.Name = "labelLineDistance";
            this.labelLineDistance.Size = new System.Drawing.Size(74, 13);
            this.labelLineDistance.TabIndex = 12;
            this.labelLineDistance.Text = "New Distance";
            // 
            // textToI
            // 
            this.textToI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textToI.HideOnEnter = false;
            this.textToI.Location = new System.Drawing.Point(123, 119);
            this.textToI.Name = "textToI";
            this.textToI.Size = new System.Drawing.Size(77, 20);
            this.textToI.TabIndex = 8;
            this.textToI.UpperCase = false;
            // 
            // labelToI
            // 
            this.labelToI.AutoSize = true;
            this.labelToI.Location = new System.Drawing.Point(41, 122);
            this.labelToI.Name = "labelToI";
            this.labelToI.Size = new System.Drawing.Size(43, 13);
            this.labelToI.TabIndex = 7;
            this.labelToI.Text = "From Pt";
            // 
            // textFromI
            // 
            this.textFromI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textFromI.HideOnEnter = false;
            this.textFromI.Location = new System.Drawing.Point(123, 97);
            this.textFromI.Name = "textFromI";
            this.textFromI.Size = new System.Drawing.Size(77, 20);
            this.textFromI.TabIndex = 6;
            this.textFromI.UpperCase = false;
            // 
            // labelFromI
            // 
            this.labelFromI.AutoSize = true;
            this.labelFromI.Location = new System.Drawing.Point(40, 100);
            this.labelFromI.Name = "labelFromI";
            this.labelFromI.Size = new System.Drawing.Size(33, 13);
            this.labelFromI.TabIndex = 5;
            this.labelFromI.Text = "To Pt";
            // 
            // FrmTrimExtendLine
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(229, 267);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTrimExtendLine";
            this.ShowInTaskbar = false;
            this.Text = "Trim Extend";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
	} // class
} // namespace
