/*
 * Holds a wizard page that collects job details: surveyor, survey date, company name, three
 * address lines, and whether to open the file after File - New. Both constructors run InitPage,
 * which sets the localized title and subtitle, builds the controls, and reports the page size to
 * the parent wizard. Load copies a CurrentSettingsJob into the controls, and Save writes the same
 * seven fields back in the same pairing; both do nothing for null. Every value passes through as
 * plain text or a bool, so the date is never parsed or checked.
 */
using System.Drawing;
using System.Windows.Forms;
using ResourcesBase;
using DrawToolsWindows.WizardForm;
using DrawTools;
using File_MCD;
using CommonSettings;

namespace DrawToolsWindows
{
	/// <summary>
	/// Form FrmJobWizardCompany
	/// </summary>
	public class FrmJobWizardCompany : WizardPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label labelComEmployee;
        private TextBox textBoxComEmployee;
        private Label labelComDate;
        private TextBox textBoxComDate;
        private TextBox textBoxComName;
        private Label labelComName;
        private TextBox textBoxComAddress1;
        private Label labelComAddress;
        private TextBox textBoxComAddress2;
        private TextBox textBoxComAddress3;
        private CheckBox checkBoxOpenNew;

        public FrmJobWizardCompany(WizardFormBase parent)
            : base(parent) {
            InitPage();
        }
        public FrmJobWizardCompany(WizardFormBase parent, WizardPageType pageType)
            : base(parent, pageType) {
            InitPage();
        }

        public void InitPage() {
            // The resource keys are looked up under the parent wizard form's Name, so each wizard
            // can supply its own texts.
            Title = PDN_Resources.GetFormTextString("Company.Title", ParentWizardForm.Name);
            Subtitle = PDN_Resources.GetFormTextString("Company.Subtitle", ParentWizardForm.Name);
            InitializeComponent();
            Size = Size;
            // The size is passed on only after InitializeComponent has set it to 447 by 326, so
            // the parent learns the designed page size.
            ParentWizardForm.DiscoverPagePanelSize(Size);
        }

        /// <summary>
        /// Load  initial data into page control.
        /// </summary>
        /// <param name="data">Current job data</param>
        public void Load(CurrentSettingsJob data) {
            // A null job leaves the controls as the designer created them.
            if (data != null) {
                textBoxComEmployee.Text = data.SurveyedBy;
                textBoxComDate.Text = data.SurveyedDate;
                textBoxComName.Text = data.Company;
                textBoxComAddress1.Text = data.CompanyAddress1;
                textBoxComAddress2.Text = data.CompanyAddress2;
                textBoxComAddress3.Text = data.CompanyAddress3;
                checkBoxOpenNew.Checked = data.OpenNewFile;
            }
        }

        /// <summary>
        /// Retrieve data from  page control to working data.
        /// </summary>
        /// <param name="data">Current job data</param>
        public void Save(CurrentSettingsJob data) {
            // A null job means nothing is written back.
            if (data != null) {
                data.SurveyedBy = textBoxComEmployee.Text;
                data.SurveyedDate = textBoxComDate.Text;
                data.Company = textBoxComName.Text;
                data.CompanyAddress1 = textBoxComAddress1.Text;
                data.CompanyAddress2 = textBoxComAddress2.Text;
                data.CompanyAddress3 = textBoxComAddress3.Text;
                data.OpenNewFile = checkBoxOpenNew.Checked;
            }
        }

        /// <summary>
        /// Retrive control by index
        /// </summary>
        /// <param name="ix">Control index</param>
        /// <returns>control</returns>
        public override Control GetCurrentControl(int ix) {
            // Only index 1 maps to a control, the surveyor box; every other index returns null.
            Control c = null;
            if (ix == 1) {
                c = textBoxComEmployee;
            }
            return c;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer-created components are disposed here before the base class runs.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelComEmployee = new System.Windows.Forms.Label();
            this.textBoxComEmployee = new System.Windows.Forms.TextBox();
            this.labelComDate = new System.Windows.Forms.Label();
            this.textBoxComDate = new System.Windows.Forms.TextBox();
            this.textBoxComName = new System.Windows.Forms.TextBox();
            this.labelComName = new System.Windows.Forms.Label();
            this.textBoxComAddress1 = new System.Windows.Forms.TextBox();
            this.labelComAddress = new System.Windows.Forms.Label();
            this.textBoxComAddress2 = new System.Windows.Forms.TextBox();
            this.textBoxComAddress3 = new System.Windows.Forms.TextBox();
            this.checkBoxOpenNew = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelComEmployee
            // 
            this.labelComEmployee.AutoSize = true;
            this.labelComEmployee.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelComEmployee.Location = new System.Drawing.Point(60, 36);
            this.labelComEmployee.Name = "labelComEmployee";
            this.labelComEmployee.Size = new System.Drawing.Size(84, 16);
            this.labelComEmployee.TabIndex = 6;
            this.labelComEmployee.Text = "Surveyed by";
            // 
            // textBoxComEmployee
            // 
            this.textBoxComEmployee.Location = new System.Drawing.Point(173, 33);
            this.textBoxComEmployee.Name = "textBoxComEmployee";
            this.textBoxComEmployee.Size = new System.Drawing.Size(213, 20);
            this.textBoxComEmployee.TabIndex = 0;
            // 
            // labelComDate
            // 
            this.labelComDate.AutoSize = true;
            this.labelComDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelComDate.Location = new System.Drawing.Point(60, 66);
            this.labelComDate.Name = "labelComDate";
            this.labelComDate.Size = new System.Drawing.Size(98, 16);
            this.labelComDate.TabIndex = 7;
            this.labelComDate.Text = "Date Surveyed";
            // 
            // textBoxComDate
            // 
            this.textBoxComDate.Location = new System.Drawing.Point(173, 66);
            this.textBoxComDate.Name = "textBoxComDate";
            this.textBoxComDate.Size = new System.Drawing.Size(128, 20);
            this.textBoxComDate.TabIndex = 1;
            // 
            // textBoxComName
            // 
            this.textBoxComName.Location = new System.Drawing.Point(173, 120);
            this.textBoxComName.Name = "textBoxComName";
            this.textBoxComName.Size = new System.Drawing.Size(213, 20);
            this.textBoxComName.TabIndex = 2;
            // 
            // labelComName
            // 
            this.labelComName.AutoSize = true;
            this.labelComName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelComName.Location = new System.Drawing.Point(60, 120);
            this.labelComName.Name = "labelComName";
            this.labelComName.Size = new System.Drawing.Size(66, 16);
            this.labelComName.TabIndex = 9;
            this.labelComName.Text = "Company";
            // 
            // textBoxComAddress1
            // 
            this.textBoxComAddress1.Location = new System.Drawing.Point(173, 157);
            this.textBoxComAddress1.Name = "textBoxComAddress1";
            this.textBoxComAddress1.Size = new System.Drawing.Size(213, 20);
            this.textBoxComAddress1.TabIndex = 3;
            // 
            // labelComAddress
            // 
            this.labelComAddress.AutoSize = true;
            this.labelComAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelComAddress.Location = new System.Drawing.Point(60, 157);
            this.labelComAddress.Name = "labelComAddress";
            this.labelComAddress.Size = new System.Drawing.Size(59, 16);
            this.labelComAddress.TabIndex = 11;
            this.labelComAddress.Text = "Address";
            // 
            // textBoxComAddress2
            // 
            this.textBoxComAddress2.Location = new System.Drawing.Point(173, 183);
            this.textBoxComAddress2.Name = "textBoxComAddress2";
            this.textBoxComAddress2.Size = new System.Drawing.Size(213, 20);
            this.textBoxComAddress2.TabIndex = 4;
            // 
            // textBoxComAddress3
            // 
            this.textBoxComAddress3.Location = new System.Drawing.Point(173, 209);
            this.textBoxComAddress3.Name = "textBoxComAddress3";
            this.textBoxComAddress3.Size = new System.Drawing.Size(213, 20);
            this.textBoxComAddress3.TabIndex = 5;
            // 
            // checkBoxOpenNew
            // 
            this.checkBoxOpenNew.AutoSize = true;
            this.checkBoxOpenNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxOpenNew.Location = new System.Drawing.Point(13, 306);
            this.checkBoxOpenNew.Name = "checkBoxOpenNew";
            this.checkBoxOpenNew.Size = new System.Drawing.Size(126, 17);
            this.checkBoxOpenNew.TabIndex = 6;
            this.checkBoxOpenNew.Text = "Open after File - New";
            this.checkBoxOpenNew.UseVisualStyleBackColor = true;
            // 
            // FrmJobWizardCompany
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.checkBoxOpenNew);
            this.Controls.Add(this.textBoxComAddress3);
            this.Controls.Add(this.textBoxComAddress2);
            this.Controls.Add(this.textBoxComAddress1);
            this.Controls.Add(this.labelComAddress);
            this.Controls.Add(this.textBoxComName);
            this.Controls.Add(this.labelComName);
            this.Controls.Add(this.textBoxComDate);
            this.Controls.Add(this.labelComDate);
            this.Controls.Add(this.labelComEmployee);
            this.Controls.Add(this.textBoxComEmployee);
            this.Name = "FrmJobWizardCompany";
            this.Size = new System.Drawing.Size(447, 326);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

    }
}
