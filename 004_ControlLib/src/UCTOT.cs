/*
 * A WinForms user control that lays out three group boxes: check boxes in the first, a check box,
 * label and DelayTextBox in the second, and check boxes plus two radio buttons in the third. The
 * constructor builds these children and then passes the control to a new MCUserControl.
 * GetCurrentControl lets callers reach nine of the children by a number from 1 to 9.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
	public class UCTOT : UserControl
    {
		MCUserControl UC;

		public UCTOT()
		{
			this.InitializeComponent();
            // Runs after InitializeComponent, so every child control already exists when this
            // control is handed over.
            this.UC = new ControlLib.MCUserControl(this);
        }

        /// <summary>
        /// Maps 1 to 9 onto the children, for example 5 returns the text box and 7 returns a
        /// RadioButton; 0, 10 or any other number returns null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control rc = null;
            switch (ix)
            {
                case 1:
                    rc = UCTOT_checkBoxA20;
                    break;
                case 2:
                    rc = UCTOT_checkBoxA30;
                    break;
                case 3:
                    rc = UCTOT_checkBoxA40;
                    break;
                case 4:
                    rc = UCTOT_checkBoxB10;
                    break;
                case 5:
                    rc = UCTOT_textBoxB10;
                    break;
                case 6:
                    rc = UCTOT_checkBoxC10;
                    break;
                case 7:
                    rc = UCTOT_checkBoxC20;
                    break;
                case 8:
                    rc = UCTOT_checkBoxC30;
                    break;
                case 9:
                    rc = UCTOT_checkBoxC40;
                    break;
            }
            return rc;
        }
        protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on an explicit dispose that has one.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
        
		/// <summary>
		/// Layout is suspended on each group box and this control while the children are set up,
		/// then resumed and performed so sizes are computed once.
		/// </summary>
		private void InitializeComponent()
		{
            this.UCTOT_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.UCTOT_checkBoxA40 = new System.Windows.Forms.CheckBox();
            this.UCTOT_checkBoxA30 = new System.Windows.Forms.CheckBox();
            this.UCTOT_checkBoxA20 = new System.Windows.Forms.CheckBox();
            this.UCTOT_groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.UCTOT_labelB10 = new System.Windows.Forms.Label();
            this.UCTOT_checkBoxB10 = new System.Windows.Forms.CheckBox();
            this.UCTOT_textBoxB10 = new DelayTextBox();
            this.UCTOT_groupBoxC30 = new System.Windows.Forms.GroupBox();
            this.UCTOT_checkBoxC40 = new System.Windows.Forms.CheckBox();
            this.UCTOT_checkBoxC30 = new System.Windows.Forms.RadioButton();
            this.UCTOT_checkBoxC20 = new System.Windows.Forms.RadioButton();
            this.UCTOT_checkBoxC10 = new System.Windows.Forms.CheckBox();
            this.UCTOT_groupBoxA10.SuspendLayout();
            this.UCTOT_groupBoxB20.SuspendLayout();
            this.UCTOT_groupBoxC30.SuspendLayout();
            this.SuspendLayout();

            this.UCTOT_groupBoxA10.Controls.Add(this.UCTOT_checkBoxA40);
            this.UCTOT_groupBoxA10.Controls.Add(this.UCTOT_checkBoxA30);
            this.UCTOT_groupBoxA10.Controls.Add(this.UCTOT_checkBoxA20);
            this.UCTOT_groupBoxA10.Location = new System.Drawing.Point(5, 4);
            this.UCTOT_groupBoxA10.Name = "UCTOT_groupBoxA10";
            this.UCTOT_groupBoxA10.Size = new System.Drawing.Size(293, 137);
            this.UCTOT_groupBoxA10.TabIndex = 0;
            this.UCTOT_groupBoxA10.TabStop = false;
            this.UCTOT_groupBoxA10.Text = "A10";

            this.UCTOT_checkBoxA40.AutoSize = true;
            this.UCTOT_checkBoxA40.Location = new System.Drawing.Point(25, 69);
            this.UCTOT_checkBoxA40.Name = "UCTOT_checkBoxA40";
            this.UCTOT_checkBoxA40.Size = new System.Drawing.Size(45, 17);
            this.UCTOT_checkBoxA40.TabIndex = 3;
            this.UCTOT_checkBoxA40.Text = "A20";
            this.UCTOT_checkBoxA40.UseVisualStyleBackColor = true;

            this.UCTOT_checkBoxA30.AutoSize = true;
            this.UCTOT_checkBoxA30.Location = new System.Drawing.Point(25, 46);
            this.UCTOT_checkBoxA30.Name = "UCTOT_checkBoxA30";
            this.UCTOT_checkBoxA30.Size = new System.Drawing.Size(80, 17);
            this.UCTOT_checkBoxA30.TabIndex = 2;
            this.UCTOT_checkBoxA30.Text = "checkBox2";
            this.UCTOT_checkBoxA30.UseVisualStyleBackColor = true;

            this.UCTOT_checkBoxA20.AutoSize = true;
            this.UCTOT_checkBoxA20.Location = new System.Drawing.Point(25, 23);
            this.UCTOT_checkBoxA20.Name = "UCTOT_checkBoxA20";
            this.UCTOT_checkBoxA20.Size = new System.Drawing.Size(80, 17);
            this.UCTOT_checkBoxA20.TabIndex = 1;
            this.UCTOT_checkBoxA20.Text = "checkBox2";
            this.UCTOT_checkBoxA20.UseVisualStyleBackColor = true;

            this.UCTOT_groupBoxB20.Controls.Add(this.UCTOT_labelB10);
            this.UCTOT_groupBoxB20.Controls.Add(this.UCTOT_checkBoxB10);
            this.UCTOT_groupBoxB20.Controls.Add(this.UCTOT_textBoxB10);
            this.UCTOT_groupBoxB20.Location = new System.Drawing.Point(5, 180);
            this.UCTOT_groupBoxB20.Name = "UCTOT_groupBoxB20";
            this.UCTOT_groupBoxB20.Size = new System.Drawing.Size(293, 137);
            this.UCTOT_groupBoxB20.TabIndex = 1;
            this.UCTOT_groupBoxB20.TabStop = false;
            this.UCTOT_groupBoxB20.Text = "B20";

            this.UCTOT_labelB10.AutoSize = true;
            this.UCTOT_labelB10.Location = new System.Drawing.Point(24, 43);
            this.UCTOT_labelB10.Name = "UCTOT_labelB10";
            this.UCTOT_labelB10.Size = new System.Drawing.Size(26, 13);
            this.UCTOT_labelB10.TabIndex = 18;
            this.UCTOT_labelB10.Text = "A10";

            this.UCTOT_checkBoxB10.AutoSize = true;
            this.UCTOT_checkBoxB10.Location = new System.Drawing.Point(25, 18);
            this.UCTOT_checkBoxB10.Name = "UCTOT_checkBoxB10";
            this.UCTOT_checkBoxB10.Size = new System.Drawing.Size(80, 17);
            this.UCTOT_checkBoxB10.TabIndex = 0;
            this.UCTOT_checkBoxB10.Text = "checkBox3";
            this.UCTOT_checkBoxB10.UseVisualStyleBackColor = true;

            this.UCTOT_textBoxB10.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.UCTOT_textBoxB10.HideOnEnter = false;
            this.UCTOT_textBoxB10.Location = new System.Drawing.Point(178, 40);
            this.UCTOT_textBoxB10.Name = "UCTOT_textBoxB10";
            this.UCTOT_textBoxB10.Size = new System.Drawing.Size(106, 20);
            this.UCTOT_textBoxB10.TabIndex = 17;
            this.UCTOT_textBoxB10.UpperCase = false;

            this.UCTOT_groupBoxC30.Controls.Add(this.UCTOT_checkBoxC40);
            this.UCTOT_groupBoxC30.Controls.Add(this.UCTOT_checkBoxC30);
            this.UCTOT_groupBoxC30.Controls.Add(this.UCTOT_checkBoxC20);
            this.UCTOT_groupBoxC30.Controls.Add(this.UCTOT_checkBoxC10);
            this.UCTOT_groupBoxC30.Location = new System.Drawing.Point(318, 4);
            this.UCTOT_groupBoxC30.Name = "UCTOT_groupBoxC30";
            this.UCTOT_groupBoxC30.Size = new System.Drawing.Size(293, 137);
            this.UCTOT_groupBoxC30.TabIndex = 2;
            this.UCTOT_groupBoxC30.TabStop = false;
            this.UCTOT_groupBoxC30.Text = "C30";

            this.UCTOT_checkBoxC40.AutoSize = true;
            this.UCTOT_checkBoxC40.Location = new System.Drawing.Point(23, 83);
            this.UCTOT_checkBoxC40.Name = "UCTOT_checkBoxC40";
            this.UCTOT_checkBoxC40.Size = new System.Drawing.Size(80, 17);
            this.UCTOT_checkBoxC40.TabIndex = 3;
            this.UCTOT_checkBoxC40.Text = "checkBox5";
            this.UCTOT_checkBoxC40.UseVisualStyleBackColor = true;

            this.UCTOT_checkBoxC30.AutoSize = true;
            this.UCTOT_checkBoxC30.Location = new System.Drawing.Point(164, 51);
            this.UCTOT_checkBoxC30.Name = "UCTOT_checkBoxC30";
            this.UCTOT_checkBoxC30.Size = new System.Drawing.Size(85, 17);
            this.UCTOT_checkBoxC30.TabIndex = 2;
            this.UCTOT_checkBoxC30.TabStop = true;
            this.UCTOT_checkBoxC30.Text = "radioButton2";
            this.UCTOT_checkBoxC30.UseVisualStyleBackColor = true;

            this.UCTOT_checkBoxC20.AutoSize = true;
            this.UCTOT_checkBoxC20.Location = new System.Drawing.Point(55, 51);
            this.UCTOT_checkBoxC20.Name = "UCTOT_checkBoxC20";
            this.UCTOT_checkBoxC20.Size = new System.Drawing.Size(85, 17);
            this.UCTOT_checkBoxC20.TabIndex = 1;
            this.UCTOT_checkBoxC20.TabStop = true;
            this.UCTOT_checkBoxC20.Text = "radioButton1";
            this.UCTOT_checkBoxC20.UseVisualStyleBackColor = true;

            this.UCTOT_checkBoxC10.AutoSize = true;
            this.UCTOT_checkBoxC10.Location = new System.Drawing.Point(23, 23);
            this.UCTOT_checkBoxC10.Name = "UCTOT_checkBoxC10";
            this.UCTOT_checkBoxC10.Size = new System.Drawing.Size(80, 17);
            this.UCTOT_checkBoxC10.TabIndex = 0;
            this.UCTOT_checkBoxC10.Text = "checkBox4";
            this.UCTOT_checkBoxC10.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCTOT_groupBoxC30);
            this.Controls.Add(this.UCTOT_groupBoxB20);
            this.Controls.Add(this.UCTOT_groupBoxA10);
            this.Name = "UCTOT";
            this.Size = new System.Drawing.Size(614, 320);
            this.UCTOT_groupBoxA10.ResumeLayout(false);
            this.UCTOT_groupBoxA10.PerformLayout();
            this.UCTOT_groupBoxB20.ResumeLayout(false);
            this.UCTOT_groupBoxB20.PerformLayout();
            this.UCTOT_groupBoxC30.ResumeLayout(false);
            this.UCTOT_groupBoxC30.PerformLayout();
            this.ResumeLayout(false);
        }
        private System.Windows.Forms.GroupBox UCTOT_groupBoxA10;
        private System.Windows.Forms.GroupBox UCTOT_groupBoxB20;
        private System.Windows.Forms.CheckBox UCTOT_checkBoxA20;
        private System.Windows.Forms.CheckBox UCTOT_checkBoxB10;
        private System.Windows.Forms.GroupBox UCTOT_groupBoxC30;
        private System.Windows.Forms.CheckBox UCTOT_checkBoxC40;
        private System.Windows.Forms.RadioButton UCTOT_checkBoxC30;
        private System.Windows.Forms.RadioButton UCTOT_checkBoxC20;
        private System.Windows.Forms.CheckBox UCTOT_checkBoxC10;
        private System.Windows.Forms.CheckBox UCTOT_checkBoxA30;
        private System.Windows.Forms.CheckBox UCTOT_checkBoxA40;
        private System.Windows.Forms.Label UCTOT_labelB10;
        private DelayTextBox UCTOT_textBoxB10;
        private System.ComponentModel.IContainer components = null;
    }
}
