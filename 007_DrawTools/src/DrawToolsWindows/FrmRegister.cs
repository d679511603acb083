/*
 * A modal registration dialog that collects a contact name, company or institution, email, mobile
 * number and a student flag. It also shows the licence edition and the subscription state, and
 * sends the entries to the drawing area as a WM_COPYDATA message. The host passes a string array
 * through SetExtraStringData with "Load", which fills the private fields version, email and
 * enddate and may start a countdown that keeps Cancel disabled. MCModalForm_Load then copies those
 * fields into the controls and the title bar, so for them to appear the "Load" call must come
 * before the form loads. Store sends the data and ends the dialog once the base reports
 * completion.
 */
#undef TRACE
#undef DEBUG

using File_MCD;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using CommonSettings;
using ResourcesBase;

namespace DrawToolsWindows
{
	/// <summary>
	/// Edit indexes 1 to 5 of the base numbering map to the four text boxes and the student check
	/// box, as listed in GetCurrentControl and GetFieldName.
	/// </summary>
	class FrmRegister : MCModalForm
	{
		/// <summary>
		/// Form controls
		/// </summary>
		/// 
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonStore;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label labelEmail;
		private System.Windows.Forms.Label labelCustomer;
		private ControlLib.DelayTextBox textEmail;
		private ControlLib.DelayTextBox textCustomer;

		/// <summary>
		/// Designer variables.
		/// </summary>
		/// 
		// Internal system values

        // Included values 
        string cust = "";
        /// <summary>
        /// Multi-line edition text built in SetExtraStringData and shown in labelVersion on load.
        /// </summary>
        string version = "";
        /// <summary>
        /// Set on load from the latest-version query; GetExtraData("online") returns it as "True"
        /// or "False".
        /// </summary>
        bool online;
        /// <summary>
        /// Designer caption of the company label, kept on load so unchecking the student box can
        /// restore it.
        /// </summary>
        string cotext = "";
        /// <summary>
        /// Email and end date come from data[7] and data[8] of the "Load" array; an empty enddate
        /// skips the subscription text in the title.
        /// </summary>
        string email = "";
        string enddate = "";

        /// <summary>
        /// UTC instant after which timer1_Tick enables Cancel again.
        /// </summary>
        DateTime timeDelay;

		private System.Windows.Forms.Label labelVersionLabel;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Timer timer1;
        private ControlLib.DelayTextBox textCompany;
        private System.Windows.Forms.Label labelCompany;
        private ControlLib.DelayTextBox textMobile;
        private System.Windows.Forms.Label labelMobile;
        private System.Windows.Forms.CheckBox checkBoxStudent;

        /// <summary>
        /// Constructor
        /// </summary>
        public FrmRegister(DrawTools.DrawAreaControl drawArea, string help)
			: base(drawArea, help, true, true)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Runs after InitializeComponent, so it overrides the designer's ShowInTaskbar =
            // false.
            ShowInTaskbar = true;

			AllowToolsConfigureMenuButton = false;

			ToolType = (int)DrawTools.DrawToolType.Register;
            // Five editable fields, matching cases 1 to 5 in GetCurrentControl and GetFieldName.
            ControlCountEdit = ControlCountEditInitial = 5;

            SaveEntries = false;
        }

        #region "Form "
        public override  void MCModalForm_Load(object sender, System.EventArgs e)
		{
            InternalFlag = true;

            InitializeHelperObjects();

			base.MCModalForm_Load(sender, e);
            // Raised again after the base load, so the control updates below run with the flag
            // set; it is cleared only at the end.
            InternalFlag = true;

            // v7
            labelVersion.Text = version;
            SetFocus(1);
            // Must run before the student box is toggled, otherwise unchecking it would restore an
            // empty caption.
            cotext = labelCompany.Text;

            File_MCD.MCpgmversiondata v = DrawTools.Utility.GetUpdateLatestVersionString();
            // When the version query reports offline, the title gets " (offline)" appended.
            online = v.Online;
            if (online == false)
                this.Text = this.Text + " (offline)";

            // v7
            textEmail.Text = email;
            // The title only changes when the end date is present and parses as a valid date.
            if (string.IsNullOrEmpty(enddate) == false)
            {
                bool valid = false;
                var d = CStools.GetValidDate(enddate, ref valid);
                if (valid == true)
                {
                    var today = DateTime.Today;
                    // The end date is compared with 23:00 today. For an end date that parses to
                    // tomorrow at midnight, 23:00 today is earlier, so the title shows "valid
                    // till"; an end date of today at midnight is earlier than 23:00, so it shows
                    // "expired".
                    today = today.AddHours(23);
                    if (today.Ticks < d.Ticks)
                    {
                        this.Text = this.Text + " - (valid till "+enddate+")";
                    }
                    else
                    {
                        this.Text = this.Text + " - (subscription expired: " + enddate + ")";
                    }
                }
            }

            InternalFlag = false;
		}

        /// <summary>
        /// Ignores func and clears only the email box; the other fields keep their text.
        /// </summary>
        public override void ClearInputFields(int func)
        {
            textEmail.Text = "";
        }
        /// <summary>
        /// Only the "online" key is answered here; every other key goes to the base.
        /// </summary>
        public override string GetExtraData(string func)
        {
            switch (func)
            {
                case "online":
                    return online.ToString();
                default:
                    break;
            }
            return base.GetExtraData(func);
        }
        public override void SetExtraStringData(string func, string[] data)
		{
            switch (func)
            {
                // Array layout read here: [0] customer key, [2], [3] and [4] edition flags, [5] a
                // mode marker, [6] a delay in seconds, [7] email, [8] end date. Index 1 is not
                // read.
                case "Load":
                    if (data != null && data.Length > 5)
                    {
                        cust = SpecialText.GetUserDisplayKey(data[0]);
                        version = PDN_Resources.GetProductNameBare() + "\r\n\r\n";
                        // The flags are tested in order student, standard, professional, and the
                        // first "True" wins; with all three not "True" the demo name is used. For
                        // example, [3]="True" and [4]="True" gives the standard name.
                        if (data[2] == "True")
                        {
                            version += PDN_Resources.GetProductStudentName();
                        }
                        else
                        {
                            if (data[3] == "True")
                            {
                                version += PDN_Resources.GetProductNameStandard();
                            }
                            else
                            {
                                if (data[4] == "True")
                                {
                                    version += PDN_Resources.GetProductNameProfessional();
                                }
                                else
                                {
                                    version += PDN_Resources.GetProductDemoName();
                                }
                            }
                        }
                        if (data[5] == "TipOfTheDay2")
                        {
                            // With data[6]="10", Cancel stays disabled for 10 seconds after this
                            // call; int.Parse throws on non-numeric text. UTC is used here and in
                            // timer1_Tick so both sides of the comparison share one clock.
                            timeDelay = DateTime.Now.ToUniversalTime().AddSeconds(int.Parse(data[6]));
                            buttonCancel.Enabled = false;
                            timer1.Enabled = true;
                        }

                        // v7
                        email = data[7];
                        enddate = data[8];
                    }
                    break;

                default:
                    break;
            }

            // The base still receives the data after the local handling.
            base.SetExtraStringData(func, data);
		}
        #endregion

        #region "Helper objects "

        /// <summary>
        /// Section information
        /// </summary>
        /// 
        public override void SaveHelperObjects()
        {
        }
        #endregion

        #region "Button Events "
        private void btnStore_Click(object sender, System.EventArgs e)
        {
                // The Store result is not used here; Store itself ends the dialog when it
                // completes.
                Store();
        }
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Calls Final rather than Close, the same call Store makes after a completed store.
            Final();
        }
        private void checkBoxStudent_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxStudent.Checked == true)
            {
                // A checked student box relabels the company field; the entered text is left as it
                // is.
                labelCompany.Text = "Institution Name";
            }
            else
            {
                labelCompany.Text = cotext;
            }
        }
        #endregion

        #region "Change events "
        public override void SetDirty(bool data)
        {
            base.SetDirty(data);
        }
        #endregion

        #region "Display functions "
        /// <summary>
        /// Index outside 1 to 5 returns null.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            Control c = null;

            switch (ix)
            {
                case 1:
                    c = textCustomer;
                    break;
                case 2:
                    c = textCompany;
                    break;
                case 3:
                    c = textEmail;
                    break;
                case 4:
                    c = textMobile;
                    break;
                case 5:
                    c = checkBoxStudent;
                    break;
                default:
                    break;
            }

            return c;
        }
        /// <summary>
        /// Returns the entered text for indexes 1 to 4 and the check box caption for 5; other
        /// indexes give an empty string.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            string ret = "";

            switch (ix)
            {
                case 1:
                    ret = textCustomer.Text;
                    break;
                case 2:
                    ret = textCompany.Text;
                    break;
                case 3:
                    ret = textEmail.Text;
                    break;
                case 4:
                    ret = textMobile.Text;
                    break;
                case 5:
                    ret = checkBoxStudent.Text;
                    break;
                default:
                    break;
            }

            return ret;
        }
        #endregion

        public override bool Store()
        {
            // The base result is not checked; the outcome is read from StoreComplete after the
            // message is sent.
            base.Store();

            string s = GetData("<Store>");

            // The data string built from "<Store>" goes to the drawing area's control through
            // WM_COPYDATA.
            SendMessage(CommonSettings.Win32.WM_COPYDATA, s, Dac.ControlID);

            if (StoreComplete == true)
            {
                Final();
            }

            return StoreComplete;
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Acts only while Cancel is disabled, so once it is re-enabled further ticks change
            // nothing.
            if (buttonCancel.Enabled == false)
            {
                var dtn = DateTime.Now.ToUniversalTime();
                if (timeDelay < dtn)
                {
                    buttonCancel.Enabled = true;
                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Base.Platform.ShowHelp(this, App.PgmSet.HelpFile, HelpTopic);
        }

        #region Form controls
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// Only managed disposal releases the designer container that owns timer1.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRegister));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelEmail = new System.Windows.Forms.Label();
            this.labelCustomer = new System.Windows.Forms.Label();
            this.textEmail = new ControlLib.DelayTextBox();
            this.textCustomer = new ControlLib.DelayTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textCompany = new ControlLib.DelayTextBox();
            this.labelCompany = new System.Windows.Forms.Label();
            this.textMobile = new ControlLib.DelayTextBox();
            this.labelMobile = new System.Windows.Forms.Label();
            this.checkBoxStudent = new System.Windows.Forms.CheckBox();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelVersionLabel = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(169, 260);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 2;
            this.buttonStore.Text = "Register";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(253, 260);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Location = new System.Drawing.Point(8, 160);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(35, 13);
            this.labelEmail.TabIndex = 4;
            this.labelEmail.Text = "Email:";
            // 
            // labelCustomer
            // 
            this.labelCustomer.AutoSize = true;
            this.labelCustomer.Location = new System.Drawing.Point(8, 94);
            this.labelCustomer.Name = "labelCustomer";
            this.labelCustomer.Size = new System.Drawing.Size(78, 13);
            this.labelCustomer.TabIndex = 2;
            this.labelCustomer.Text = "Contact Name:";
            // 
            // textEmail
            // 
            this.textEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textEmail.HideOnEnter = false;
            this.textEmail.Location = new System.Drawing.Point(113, 156);
            this.textEmail.Name = "textEmail";
            this.textEmail.Size = new System.Drawing.Size(195, 20);
            this.textEmail.TabIndex = 2;
            this.textEmail.UpperCase = false;
            // 
            // textCustomer
            // 
            this.textCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textCustomer.HideOnEnter = false;
            this.textCustomer.Location = new System.Drawing.Point(113, 90);
            this.textCustomer.Name = "textCustomer";
            this.textCustomer.Size = new System.Drawing.Size(195, 20);
            this.textCustomer.TabIndex = 0;
            this.textCustomer.UpperCase = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.textCompany);
            this.groupBox2.Controls.Add(this.labelCompany);
            this.groupBox2.Controls.Add(this.textMobile);
            this.groupBox2.Controls.Add(this.labelMobile);
            this.groupBox2.Controls.Add(this.checkBoxStudent);
            this.groupBox2.Controls.Add(this.labelVersion);
            this.groupBox2.Controls.Add(this.labelVersionLabel);
            this.groupBox2.Controls.Add(this.textCustomer);
            this.groupBox2.Controls.Add(this.textEmail);
            this.groupBox2.Controls.Add(this.labelCustomer);
            this.groupBox2.Controls.Add(this.labelEmail);
            this.groupBox2.Location = new System.Drawing.Point(8, 1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(325, 248);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // textCompany
            // 
            this.textCompany.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textCompany.HideOnEnter = false;
            this.textCompany.Location = new System.Drawing.Point(113, 123);
            this.textCompany.Name = "textCompany";
            this.textCompany.Size = new System.Drawing.Size(195, 20);
            this.textCompany.TabIndex = 1;
            this.textCompany.UpperCase = false;
            // 
            // labelCompany
            // 
            this.labelCompany.AutoSize = true;
            this.labelCompany.Location = new System.Drawing.Point(8, 127);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.Size = new System.Drawing.Size(78, 13);
            this.labelCompany.TabIndex = 9;
            this.labelCompany.Text = "Contact Name:";
            // 
            // textMobile
            // 
            this.textMobile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textMobile.HideOnEnter = false;
            this.textMobile.Location = new System.Drawing.Point(113, 189);
            this.textMobile.Name = "textMobile";
            this.textMobile.Size = new System.Drawing.Size(195, 20);
            this.textMobile.TabIndex = 3;
            this.textMobile.UpperCase = false;
            // 
            // labelMobile
            // 
            this.labelMobile.AutoSize = true;
            this.labelMobile.Location = new System.Drawing.Point(8, 193);
            this.labelMobile.Name = "labelMobile";
            this.labelMobile.Size = new System.Drawing.Size(61, 13);
            this.labelMobile.TabIndex = 7;
            this.labelMobile.Text = "Mobile No.:";
            // 
            // checkBoxStudent
            // 
            this.checkBoxStudent.AutoSize = true;
            this.checkBoxStudent.Location = new System.Drawing.Point(113, 218);
            this.checkBoxStudent.Name = "checkBoxStudent";
            this.checkBoxStudent.Size = new System.Drawing.Size(80, 17);
            this.checkBoxStudent.TabIndex = 4;
            this.checkBoxStudent.Text = "checkBox1";
            this.checkBoxStudent.UseVisualStyleBackColor = true;
            this.checkBoxStudent.CheckedChanged += new System.EventHandler(this.checkBoxStudent_CheckedChanged);
            // 
            // labelVersion
            // 
            this.labelVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelVersion.Location = new System.Drawing.Point(113, 26);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(195, 46);
            this.labelVersion.TabIndex = 1;
            this.labelVersion.Text = "Customer No.";
            // 
            // labelVersionLabel
            // 
            this.labelVersionLabel.AutoSize = true;
            this.labelVersionLabel.Location = new System.Drawing.Point(8, 26);
            this.labelVersionLabel.Name = "labelVersionLabel";
            this.labelVersionLabel.Size = new System.Drawing.Size(85, 13);
            this.labelVersionLabel.TabIndex = 0;
            this.labelVersionLabel.Text = "valroNia Version";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(9, 258);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(57, 26);
            this.button1.TabIndex = 1;
            this.button1.Text = "Help";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // FrmRegister
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(343, 291);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmRegister";
            this.ShowInTaskbar = false;
            this.Text = "Register";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
        #endregion
    }
}
