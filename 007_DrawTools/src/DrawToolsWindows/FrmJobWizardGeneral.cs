/*
 * Shows a wizard page for a job's general details and copies nine text fields between its text
 * boxes and a CommonSettings.CurrentSettingsJob. Both constructors run InitPage, which fetches the
 * localized title and subtitle, builds the controls, and reports the page size to the parent
 * wizard. Load fills the boxes from a job object and Save writes them back. SaveData itself copies
 * nothing, so the owner must call Save to keep the user's input.
 */
using System.Windows.Forms;
using DrawTools;

namespace DrawToolsWindows
{
    public class FrmJobWizardGeneral : WizardForm.WizardPage
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBoxGenName;
        private System.Windows.Forms.Label labelGenName;
        private System.Windows.Forms.TextBox textBoxGenPath;
        private System.Windows.Forms.Label labelGenDescription;
        private System.Windows.Forms.TextBox textBoxGenDescription;
        private System.Windows.Forms.Label labelGenRef;
        private System.Windows.Forms.TextBox textBoxGenRef;
        private System.Windows.Forms.Label labelGenAddress;
        private System.Windows.Forms.TextBox textBoxGenAddress1;
        private System.Windows.Forms.TextBox textBoxGenAddress2;
        private System.Windows.Forms.TextBox textBoxGenAddress3;
        private System.Windows.Forms.TextBox textBoxGenClient;
        private System.Windows.Forms.Label labelGenClient;
        private System.Windows.Forms.TextBox textBoxGenContact;
        private System.Windows.Forms.Label labelGenContact;


        public FrmJobWizardGeneral(WizardForm.WizardFormBase parent)
            : base(parent)
        {
            InitPage();
        }

        public FrmJobWizardGeneral(WizardForm.WizardFormBase parent, WizardForm.WizardPageType pageType)
            : base(parent, pageType)
        {
            InitPage();
        }


        public void InitPage()
        {
            // The title and subtitle are looked up by resource key together with the parent
            // wizard's Name, so ParentWizardForm must already be set by the base constructor.
            Title = ResourcesBase.PDN_Resources.GetFormTextString("General.Title", this.ParentWizardForm.Name);
            Subtitle = ResourcesBase.PDN_Resources.GetFormTextString("General.Subtitle", this.ParentWizardForm.Name);
            InitializeComponent();
            this.Size = this.Size;
            Title = Title;
            Subtitle = Subtitle;
            // This runs after InitializeComponent, so the size reported is the designer size of
            // 447 x 336 rather than the control default.
            ParentWizardForm.DiscoverPagePanelSize(this.Size);
        }

        /// <summary>
        /// Only index 1 maps to a control, the job name box; every other index returns null.
        /// </summary>
        public override System.Windows.Forms.Control GetCurrentControl(int ix)
        {
            System.Windows.Forms.Control ret = null;
            switch (ix)
            {
                case 1:
                    ret = this.textBoxGenName;
                    break;
            };
            return ret;
        }

        /// <summary>
        /// This always reports success without reading or checking any field.
        /// </summary>
        public override bool SaveData()
        {
            return true;
        }

        /// <summary>
        /// A null job leaves every box unchanged; otherwise all nine boxes are overwritten,
        /// including the read-only path box.
        /// </summary>
        public void Load(CommonSettings.CurrentSettingsJob data)
        {
            if (data != null)
            {
                this.textBoxGenName.Text = data.Name;
                this.textBoxGenPath.Text = data.JobPath;
                this.textBoxGenRef.Text = data.RefNo;
                this.textBoxGenDescription.Text = data.Description;
                this.textBoxGenAddress1.Text = data.Address1;
                this.textBoxGenAddress2.Text = data.Address2;
                this.textBoxGenAddress3.Text = data.Address3;
                this.textBoxGenClient.Text = data.ClientName;
                this.textBoxGenContact.Text = data.ClientContact;
            }
        }

        /// <summary>
        /// This mirrors Load field for field. The path box is disabled in the designer, so JobPath
        /// gets back whatever Load put there.
        /// </summary>
        public void Save(CommonSettings.CurrentSettingsJob data)
        {
            if (data != null)
            {
                data.Name = this.textBoxGenName.Text;
                data.JobPath = this.textBoxGenPath.Text;
                data.RefNo = this.textBoxGenRef.Text;
                data.Description = this.textBoxGenDescription.Text;
                data.Address1 = this.textBoxGenAddress1.Text;
                data.Address2 = this.textBoxGenAddress2.Text;
                data.Address3 = this.textBoxGenAddress3.Text;
                data.ClientName = this.textBoxGenClient.Text;
                data.ClientContact = this.textBoxGenContact.Text;
            }
        }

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

        /// <summary>
        /// Layout is suspended while the controls are created and placed, and resumed once they
        /// have been added.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxGenName = new System.Windows.Forms.TextBox();
            this.labelGenName = new System.Windows.Forms.Label();
            this.textBoxGenPath = new System.Windows.Forms.TextBox();
            this.labelGenDescription = new System.Windows.Forms.Label();
            this.textBoxGenDescription = new System.Windows.Forms.TextBox();
            this.labelGenRef = new System.Windows.Forms.Label();
            this.textBoxGenRef = new System.Windows.Forms.TextBox();
            this.labelGenAddress = new System.Windows.Forms.Label();
            this.textBoxGenAddress1 = new System.Windows.Forms.TextBox();
            this.textBoxGenAddress2 = new System.Windows.Forms.TextBox();
            this.textBoxGenAddress3 = new System.Windows.Forms.TextBox();
            this.textBoxGenClient = new System.Windows.Forms.TextBox();
            this.labelGenClient = new System.Windows.Forms.Label();
            this.textBoxGenContact = new System.Windows.Forms.TextBox();
            this.labelGenContact = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxGenName
            // 
            this.textBoxGenName.Location = new System.Drawing.Point(173, 33);
            this.textBoxGenName.Name = "textBoxGenName";
            this.textBoxGenName.Size = new System.Drawing.Size(213, 20);
            this.textBoxGenName.TabIndex = 0;
            // 
            // labelGenName
            // 
            this.labelGenName.AutoSize = true;
            this.labelGenName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelGenName.Location = new System.Drawing.Point(60, 36);
            this.labelGenName.Name = "labelGenName";
            this.labelGenName.Size = new System.Drawing.Size(71, 16);
            this.labelGenName.TabIndex = 4;
            this.labelGenName.Text = "Job Name";
            // 
            // textBoxGenPath
            // 
            this.textBoxGenPath.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxGenPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxGenPath.Enabled = false;
            this.textBoxGenPath.Location = new System.Drawing.Point(16, 309);
            this.textBoxGenPath.Multiline = true;
            this.textBoxGenPath.Name = "textBoxGenPath";
            this.textBoxGenPath.Size = new System.Drawing.Size(424, 24);
            this.textBoxGenPath.TabIndex = 1;
            this.textBoxGenPath.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelGenDescription
            // 
            this.labelGenDescription.AutoSize = true;
            this.labelGenDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelGenDescription.Location = new System.Drawing.Point(60, 88);
            this.labelGenDescription.Name = "labelGenDescription";
            this.labelGenDescription.Size = new System.Drawing.Size(76, 16);
            this.labelGenDescription.TabIndex = 8;
            this.labelGenDescription.Text = "Description";
            // 
            // textBoxGenDescription
            // 
            this.textBoxGenDescription.Location = new System.Drawing.Point(173, 85);
            this.textBoxGenDescription.Multiline = true;
            this.textBoxGenDescription.Name = "textBoxGenDescription";
            this.textBoxGenDescription.Size = new System.Drawing.Size(213, 35);
            this.textBoxGenDescription.TabIndex = 2;
            // 
            // labelGenRef
            // 
            this.labelGenRef.AutoSize = true;
            this.labelGenRef.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelGenRef.Location = new System.Drawing.Point(60, 62);
            this.labelGenRef.Name = "labelGenRef";
            this.labelGenRef.Size = new System.Drawing.Size(53, 16);
            this.labelGenRef.TabIndex = 10;
            this.labelGenRef.Text = "Ref No.";
            // 
            // textBoxGenRef
            // 
            this.textBoxGenRef.Location = new System.Drawing.Point(173, 59);
            this.textBoxGenRef.Name = "textBoxGenRef";
            this.textBoxGenRef.Size = new System.Drawing.Size(136, 20);
            this.textBoxGenRef.TabIndex = 1;
            // 
            // labelGenAddress
            // 
            this.labelGenAddress.AutoSize = true;
            this.labelGenAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelGenAddress.Location = new System.Drawing.Point(60, 214);
            this.labelGenAddress.Name = "labelGenAddress";
            this.labelGenAddress.Size = new System.Drawing.Size(59, 16);
            this.labelGenAddress.TabIndex = 11;
            this.labelGenAddress.Text = "Address";
            // 
            // textBoxGenAddress1
            // 
            this.textBoxGenAddress1.Location = new System.Drawing.Point(173, 213);
            this.textBoxGenAddress1.Name = "textBoxGenAddress1";
            this.textBoxGenAddress1.Size = new System.Drawing.Size(213, 20);
            this.textBoxGenAddress1.TabIndex = 5;
            // 
            // textBoxGenAddress2
            // 
            this.textBoxGenAddress2.Location = new System.Drawing.Point(173, 239);
            this.textBoxGenAddress2.Name = "textBoxGenAddress2";
            this.textBoxGenAddress2.Size = new System.Drawing.Size(213, 20);
            this.textBoxGenAddress2.TabIndex = 6;
            // 
            // textBoxGenAddress3
            // 
            this.textBoxGenAddress3.Location = new System.Drawing.Point(173, 264);
            this.textBoxGenAddress3.Name = "textBoxGenAddress3";
            this.textBoxGenAddress3.Size = new System.Drawing.Size(213, 20);
            this.textBoxGenAddress3.TabIndex = 7;
            // 
            // textBoxGenClient
            // 
            this.textBoxGenClient.Location = new System.Drawing.Point(173, 151);
            this.textBoxGenClient.Name = "textBoxGenClient";
            this.textBoxGenClient.Size = new System.Drawing.Size(213, 20);
            this.textBoxGenClient.TabIndex = 3;
            // 
            // labelGenClient
            // 
            this.labelGenClient.AutoSize = true;
            this.labelGenClient.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelGenClient.Location = new System.Drawing.Point(60, 152);
            this.labelGenClient.Name = "labelGenClient";
            this.labelGenClient.Size = new System.Drawing.Size(41, 16);
            this.labelGenClient.TabIndex = 13;
            this.labelGenClient.Text = "Client";
            // 
            // textBoxGenContact
            // 
            this.textBoxGenContact.Location = new System.Drawing.Point(173, 177);
            this.textBoxGenContact.Name = "textBoxGenContact";
            this.textBoxGenContact.Size = new System.Drawing.Size(213, 20);
            this.textBoxGenContact.TabIndex = 4;
            // 
            // labelGenContact
            // 
            this.labelGenContact.AutoSize = true;
            this.labelGenContact.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelGenContact.Location = new System.Drawing.Point(60, 178);
            this.labelGenContact.Name = "labelGenContact";
            this.labelGenContact.Size = new System.Drawing.Size(95, 16);
            this.labelGenContact.TabIndex = 15;
            this.labelGenContact.Text = "Contact Phone";
            // 
            // FrmJobWizardGeneral
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.textBoxGenContact);
            this.Controls.Add(this.labelGenContact);
            this.Controls.Add(this.textBoxGenClient);
            this.Controls.Add(this.labelGenClient);
            this.Controls.Add(this.textBoxGenAddress3);
            this.Controls.Add(this.textBoxGenAddress2);
            this.Controls.Add(this.textBoxGenAddress1);
            this.Controls.Add(this.labelGenAddress);
            this.Controls.Add(this.labelGenRef);
            this.Controls.Add(this.textBoxGenRef);
            this.Controls.Add(this.labelGenDescription);
            this.Controls.Add(this.textBoxGenDescription);
            this.Controls.Add(this.textBoxGenPath);
            this.Controls.Add(this.labelGenName);
            this.Controls.Add(this.textBoxGenName);
            this.MinimumSize = new System.Drawing.Size(447, 260);
            this.Name = "FrmJobWizardGeneral";
            this.Size = new System.Drawing.Size(447, 336);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
