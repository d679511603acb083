/*
 * A modal rotate dialog in which the user picks a point selection from a combo list, enters a
 * point and a rotation, and sets text and point-snap options. Store sends the entries to the
 * drawing area as a WM_COPYDATA message. On load the list is filled and preselected, either with
 * the current selection or with the previously used one. The "..." button opens the selection
 * editor modally and remembers which entry to reselect. It then sets Reload, and ReLoad refills
 * the list, reselects that entry and clears the flag. After a completed store the point-snap box
 * is unchecked.
 */
#undef TRACE
#undef DEBUG

using File_MCD;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ControlBase;

namespace DrawToolsWindows
{
	class FrmRotateEntity : MCModalForm
	{
		/// <summary>
		/// Form controls
		/// </summary>
		/// 
		private WindowsListPointSelectionEntityManager listSelection;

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
		private ControlLib.DelayTextBox textBoxRotate;
		private System.Windows.Forms.Label labelRotate;
        private System.Windows.Forms.CheckBox checkBoxText;
		/// <summary>
		/// Designer variables.
		/// </summary>
		/// 
		// Internal variables
        string lastItemSelectedText = "";

		/// <summary>
		/// Constructor
		/// </summary>
        public FrmRotateEntity(DrawTools.DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            AllowToolsConfigureMenuButton = false;
            HelpTopic = help;
            ToolType = (int)DrawTools.DrawToolType.RotateEntity;
            // Four editable fields, while GetCurrentControl and GetFieldName also answer index 5,
            // the selection combo.
            ControlCountEdit = ControlCountEditInitial = 4;
        }
        #region "Form"
        public override void MCModalForm_Load(object sender, System.EventArgs e)
		{
            InternalFlag = true;

			// A new list manager is built on each load; it must fill the combo before the base
			// load and before any SelectItem call.
			listSelection = new WindowsListPointSelectionEntityManager(Dac);
			listSelection.LoadList("Extras.Standard");

			listSelection.LoadListControl(cbSelection);

			InitializeHelperObjects();

			base.MCModalForm_Load(sender, e);

			// The current-selection key is chosen when DefaultToSelected is set; otherwise the
			// stored previous selection is used, with the current index passed as the third
			// argument.
			if(DefaultToSelected)
			{
				listSelection.SelectItem(cbSelection, MC_Constants.LayerCurrentSelectionKey);
			}
			else
			{
				listSelection.SelectItem(cbSelection, App.PgmSet.GetViewSettings.PreviousPointSelection, cbSelection.SelectedIndex);
			}
			// If nothing matched, the first entry is taken; an empty list stays at -1.
			if(cbSelection.SelectedIndex == -1 && cbSelection.Items.Count > 0)
				cbSelection.SelectedIndex = 0;

			// Wheel events over the combo are routed to the main form's handler, and
			// AllowMouseWheel is turned off on the combo.
			cbSelection.MouseWheel += new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);

			cbSelection.AllowMouseWheel = false;

            InternalFlag = false;
		}

		public override	void SetControls()
		{
			// The store button is disabled whenever StoreLocked is set.
			buttonStore.Enabled = !StoreLocked;
		}

		protected override void ReLoad()
		{
            // The caller's InternalFlag is saved and restored rather than cleared, so a reload
            // inside another flagged step keeps that step's state.
            bool save = InternalFlag;
            InternalFlag = true;
			listSelection.LoadList("Extras.Standard");
			listSelection.LoadListControl(cbSelection);
			if(string.IsNullOrEmpty(lastItemSelectedText) == false)
			{
				// Reselects the remembered entry, passing 0 as the third argument.
				listSelection.SelectItem(cbSelection, lastItemSelectedText, 0);
			}
            lastItemSelectedText = "";
            Reload = false;
            InternalFlag = save;
		}

		public override Point GetButtonStoreLocation()
		{
			return GetButtonStoreLocation(1, buttonStore.Location);
		}

        private void btnStore_Click(object sender, System.EventArgs e)
        {
            bool ok = Store();
            if (ok == false)
            {
                // A false Store result shows the not-ready error and leaves the dialog open.
                ErrorBox("mc.Error.Store.Not.Ready.Text");
            }
        }
        private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		// command functions

		/// <summary>
		/// Command support functions
		/// </summary>
		///

		public override object GetListEntity(string func)
		{
			// Only the "PointSelection" key returns an object, the combo's selected item; any
			// other key gives null.
			if (func == "PointSelection")
				return cbSelection.SelectedItem;
			else
				return null;
		}

		#region "Display functions"
		public override Control GetCurrentControl(int ix)
		{
			Control cn = null;
			switch(ix)
			{
				case 1:
					cn = textBoxFrom1;
					break;
				case 2:
					cn = textBoxRotate;
					break;
				case 3:
					cn = checkBoxText;
					break;
				case 4:
					cn = checkBoxPointSnap;
					break;
				case 5:
					cn = cbSelection;
					break;
			}
			return cn;
		}

		public override string GetFieldName(int ix)
		{
			string nm = "";
			switch(ix)
			{
				case 1:
					// Returns label or check box captions, not the entered values; an index
					// outside 1 to 5 gives an empty string.
					nm = labelFrom1.Text;
					break;
				case 2:
					nm = labelRotate.Text;
					break;
				case 3:
					nm = checkBoxText.Text;
					break;
				case 4:
					nm = checkBoxPointSnap.Text;
					break;
				case 5:
					nm = labelSelection.Text;
					break;
			}
			return nm;
		}
		#endregion

		public override bool Store()
		{
			string s = "<Rotate>";

			// The message is sent only when the base store succeeds.
			bool ok = base.Store();
			if(ok)
			{
                SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(s), Dac.ControlID);
                if (StoreComplete == true)
                {
                    // InternalFlag is raised around the reset, as in load and ReLoad.
                    InternalFlag = true;
                    checkBoxPointSnap.Checked = false;
                    InternalFlag = false;
                }
            }
			return ok;
		}

        private void buttonSelectionEdit_Click(object sender, EventArgs e)
        {
            int index = cbSelection.SelectedIndex;

            ListEntityBase item = listSelection.ReadRecordAt(index);

            string cmd = "LoadModal";
            string args = cmd;
            // With no record at the index, the editor gets plain "LoadModal"; otherwise the key is
            // appended, e.g. key 12 gives "LoadModal:LayerId:12".
            if (item != null)
            {
                args = cmd +
                        ":LayerId:" + item.Key.ToString();
                lastItemSelectedText = item.ShortName;
            }	
            Dac.CommandPointSelectionLoadModal(args);

            // Non-empty data returned by the editor replaces the remembered short name.
            if (string.IsNullOrEmpty(Dac.CurrentModalToolReturnData) == false)
            {
                lastItemSelectedText = Dac.CurrentModalToolReturnData;
            }

            // Setting Reload marks the list for refresh through ReLoad, which clears the flag
            // again.
            Reload = true;
            SetFocus(1);
        }

        #region Form controls
        /// <summary>
        /// Clean up any resources being used.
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.labelRotate = new System.Windows.Forms.Label();
            this.checkBoxPointSnap = new System.Windows.Forms.CheckBox();
            this.textBoxRotate = new ControlLib.DelayTextBox();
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
            this.groupBox2.Controls.Add(this.labelRotate);
            this.groupBox2.Controls.Add(this.checkBoxPointSnap);
            this.groupBox2.Controls.Add(this.textBoxRotate);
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
            // labelRotate
            // 
            this.labelRotate.AutoSize = true;
            this.labelRotate.Location = new System.Drawing.Point(9, 67);
            this.labelRotate.Name = "labelRotate";
            this.labelRotate.Size = new System.Drawing.Size(39, 13);
            this.labelRotate.TabIndex = 4;
            this.labelRotate.Text = "Rotate";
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
            // textBoxRotate
            // 
            this.textBoxRotate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxRotate.HideOnEnter = false;
            this.textBoxRotate.Location = new System.Drawing.Point(126, 64);
            this.textBoxRotate.Name = "textBoxRotate";
            this.textBoxRotate.Size = new System.Drawing.Size(116, 20);
            this.textBoxRotate.TabIndex = 5;
            this.textBoxRotate.UpperCase = false;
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
            // FrmRotateEntity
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
            this.Name = "FrmRotateEntity";
            this.ShowInTaskbar = false;
            this.Text = "Rotate";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
