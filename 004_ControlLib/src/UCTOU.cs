/*
 * Builds a fixed panel of four group boxes, holding five, three and two radio buttons plus six
 * labelled DelayTextBox fields, and exposes them through a 1-based index. The constructor lays out
 * every child control first and only then creates the MCUserControl with this control, so all
 * fields are already set when it is handed over. GetCurrentControl is the single lookup from index
 * to control. Radio buttons that share a group box are mutually exclusive, so each of those groups
 * has at most one checked choice.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text; //StringBuilder
using System.Xml;//XML


namespace ControlLib
{
    public class UCTOU : UserControl
    {
        private MCUserControl UC;

        public UCTOU()
        {
            InitializeComponent();

            UC = new MCUserControl(this);
        }

        /// <summary>
        /// Indices 1 to 5 give the first radio group, 6 to 11 the text boxes and 12 to 16 the
        /// remaining radio buttons; for example, 7 returns UCTOU_textBoxB12. Zero, negative values
        /// and values above 16 return null, so callers must check the result.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control cc = null;

            switch (ix)
            {
                case 1: cc = UCTOU_checkBoxA10; break;
                case 2: cc = UCTOU_checkBoxA15; break;
                case 3: cc = UCTOU_checkBoxA20; break;
                case 4: cc = UCTOU_checkBoxA25; break;
                case 5: cc = UCTOU_checkBoxA30; break;
                case 6: cc = UCTOU_textBoxB10; break;
                case 7: cc = UCTOU_textBoxB12; break;
                case 8: cc = UCTOU_textBoxB20; break;
                case 9: cc = UCTOU_textBoxB30; break;
                case 10: cc = UCTOU_textBoxB32; break;
                case 11: cc = UCTOU_textBoxB40; break;
                case 12: cc = UCTOU_checkBoxC10; break;
                case 13: cc = UCTOU_checkBoxC20; break;
                case 14: cc = UCTOU_checkBoxC30; break;
                case 15: cc = UCTOU_checkBoxD10; break;
                case 16: cc = UCTOU_checkBoxD20; break;
                default: break;
            }

            return cc;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Never assigned in InitializeComponent, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox UCTOU_groupBoxA10;
        private System.Windows.Forms.GroupBox UCTOU_groupBoxB20;
        private System.Windows.Forms.Label UCTOU_labelB30;
        private DelayTextBox UCTOU_textBoxB30;
        private System.Windows.Forms.Label UCTOU_labelB20;
        private DelayTextBox UCTOU_textBoxB20;
        private System.Windows.Forms.Label UCTOU_labelB10;
        private DelayTextBox UCTOU_textBoxB10;
        private System.Windows.Forms.GroupBox UCTOU_groupBoxC30;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxA30;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxA20;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxA10;
        private System.Windows.Forms.GroupBox UCTOU_groupBoxD40;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxC30;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxC20;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxC10;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxD20;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxD10;
        private System.Windows.Forms.Label UCTOU_labelB40;
        private DelayTextBox UCTOU_textBoxB40;
        private DelayTextBox UCTOU_textBoxB32;
        private DelayTextBox UCTOU_textBoxB12;
        private System.Windows.Forms.Label UCTOU_labelB32;
        private System.Windows.Forms.Label UCTOU_labelB12;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxA25;
        private System.Windows.Forms.RadioButton UCTOU_checkBoxA15;
        /// <summary>
        /// Layout is suspended on the control and on each group box while properties are set, then
        /// resumed, so positions are computed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.UCTOU_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.UCTOU_checkBoxA30 = new System.Windows.Forms.RadioButton();
            this.UCTOU_checkBoxA20 = new System.Windows.Forms.RadioButton();
            this.UCTOU_checkBoxA10 = new System.Windows.Forms.RadioButton();
            this.UCTOU_groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.UCTOU_labelB32 = new System.Windows.Forms.Label();
            this.UCTOU_labelB12 = new System.Windows.Forms.Label();
            this.UCTOU_textBoxB32 = new ControlLib.DelayTextBox();
            this.UCTOU_textBoxB12 = new ControlLib.DelayTextBox();
            this.UCTOU_labelB40 = new System.Windows.Forms.Label();
            this.UCTOU_textBoxB40 = new ControlLib.DelayTextBox();
            this.UCTOU_labelB30 = new System.Windows.Forms.Label();
            this.UCTOU_textBoxB30 = new ControlLib.DelayTextBox();
            this.UCTOU_labelB20 = new System.Windows.Forms.Label();
            this.UCTOU_textBoxB20 = new ControlLib.DelayTextBox();
            this.UCTOU_labelB10 = new System.Windows.Forms.Label();
            this.UCTOU_textBoxB10 = new ControlLib.DelayTextBox();
            this.UCTOU_groupBoxC30 = new System.Windows.Forms.GroupBox();
            this.UCTOU_checkBoxC30 = new System.Windows.Forms.RadioButton();
            this.UCTOU_checkBoxC20 = new System.Windows.Forms.RadioButton();
            this.UCTOU_checkBoxC10 = new System.Windows.Forms.RadioButton();
            this.UCTOU_groupBoxD40 = new System.Windows.Forms.GroupBox();
            this.UCTOU_checkBoxD20 = new System.Windows.Forms.RadioButton();
            this.UCTOU_checkBoxD10 = new System.Windows.Forms.RadioButton();
            this.UCTOU_checkBoxA15 = new System.Windows.Forms.RadioButton();
            this.UCTOU_checkBoxA25 = new System.Windows.Forms.RadioButton();
            this.UCTOU_groupBoxA10.SuspendLayout();
            this.UCTOU_groupBoxB20.SuspendLayout();
            this.UCTOU_groupBoxC30.SuspendLayout();
            this.UCTOU_groupBoxD40.SuspendLayout();
            this.SuspendLayout();
            // UCTOU_groupBoxA10
            this.UCTOU_groupBoxA10.Controls.Add(this.UCTOU_checkBoxA25);
            this.UCTOU_groupBoxA10.Controls.Add(this.UCTOU_checkBoxA15);
            this.UCTOU_groupBoxA10.Controls.Add(this.UCTOU_checkBoxA30);
            this.UCTOU_groupBoxA10.Controls.Add(this.UCTOU_checkBoxA20);
            this.UCTOU_groupBoxA10.Controls.Add(this.UCTOU_checkBoxA10);
            this.UCTOU_groupBoxA10.Location = new System.Drawing.Point(5, 2);
            this.UCTOU_groupBoxA10.Name = "UCTOU_groupBoxA10";
            this.UCTOU_groupBoxA10.Size = new System.Drawing.Size(293, 100);
            this.UCTOU_groupBoxA10.TabIndex = 0;
            this.UCTOU_groupBoxA10.TabStop = false;
            this.UCTOU_groupBoxA10.Text = "A10";
            // UCTOU_checkBoxA30
            this.UCTOU_checkBoxA30.AutoSize = true;
            this.UCTOU_checkBoxA30.Location = new System.Drawing.Point(25, 71);
            this.UCTOU_checkBoxA30.Name = "UCTOU_checkBoxA30";
            this.UCTOU_checkBoxA30.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxA30.TabIndex = 4;
            this.UCTOU_checkBoxA30.TabStop = true;
            this.UCTOU_checkBoxA30.Text = "A10";
            this.UCTOU_checkBoxA30.UseVisualStyleBackColor = true;
            // UCTOU_checkBoxA20
            this.UCTOU_checkBoxA20.AutoSize = true;
            this.UCTOU_checkBoxA20.Location = new System.Drawing.Point(25, 46);
            this.UCTOU_checkBoxA20.Name = "UCTOU_checkBoxA20";
            this.UCTOU_checkBoxA20.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxA20.TabIndex = 2;
            this.UCTOU_checkBoxA20.TabStop = true;
            this.UCTOU_checkBoxA20.Text = "A10";
            this.UCTOU_checkBoxA20.UseVisualStyleBackColor = true;
            // UCTOU_checkBoxA10
            this.UCTOU_checkBoxA10.AutoSize = true;
            this.UCTOU_checkBoxA10.Location = new System.Drawing.Point(25, 20);
            this.UCTOU_checkBoxA10.Name = "UCTOU_checkBoxA10";
            this.UCTOU_checkBoxA10.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxA10.TabIndex = 0;
            this.UCTOU_checkBoxA10.TabStop = true;
            this.UCTOU_checkBoxA10.Text = "A10";
            this.UCTOU_checkBoxA10.UseVisualStyleBackColor = true;
            // UCTOU_groupBoxB20
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_labelB32);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_labelB12);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_textBoxB32);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_textBoxB12);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_labelB40);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_textBoxB40);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_labelB30);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_textBoxB30);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_labelB20);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_textBoxB20);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_labelB10);
            this.UCTOU_groupBoxB20.Controls.Add(this.UCTOU_textBoxB10);
            this.UCTOU_groupBoxB20.Location = new System.Drawing.Point(5, 102);
            this.UCTOU_groupBoxB20.Name = "UCTOU_groupBoxB20";
            this.UCTOU_groupBoxB20.Size = new System.Drawing.Size(292, 124);
            this.UCTOU_groupBoxB20.TabIndex = 1;
            this.UCTOU_groupBoxB20.TabStop = false;
            this.UCTOU_groupBoxB20.Text = "B20";
            // UCTOU_labelB32
            this.UCTOU_labelB32.AutoSize = true;
            this.UCTOU_labelB32.Location = new System.Drawing.Point(167, 73);
            this.UCTOU_labelB32.Name = "UCTOU_labelB32";
            this.UCTOU_labelB32.Size = new System.Drawing.Size(26, 13);
            this.UCTOU_labelB32.TabIndex = 15;
            this.UCTOU_labelB32.Text = "B30";
            // UCTOU_labelB12
            this.UCTOU_labelB12.AutoSize = true;
            this.UCTOU_labelB12.Location = new System.Drawing.Point(167, 19);
            this.UCTOU_labelB12.Name = "UCTOU_labelB12";
            this.UCTOU_labelB12.Size = new System.Drawing.Size(26, 13);
            this.UCTOU_labelB12.TabIndex = 14;
            this.UCTOU_labelB12.Text = "B10";
            // UCTOU_textBoxB32
            this.UCTOU_textBoxB32.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOU_textBoxB32.HideOnEnter = false;
            this.UCTOU_textBoxB32.Location = new System.Drawing.Point(230, 70);
            this.UCTOU_textBoxB32.Name = "UCTOU_textBoxB32";
            this.UCTOU_textBoxB32.Size = new System.Drawing.Size(47, 20);
            this.UCTOU_textBoxB32.TabIndex = 4;
            this.UCTOU_textBoxB32.UpperCase = false;
            // UCTOU_textBoxB12
            this.UCTOU_textBoxB12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOU_textBoxB12.HideOnEnter = false;
            this.UCTOU_textBoxB12.Location = new System.Drawing.Point(230, 16);
            this.UCTOU_textBoxB12.Name = "UCTOU_textBoxB12";
            this.UCTOU_textBoxB12.Size = new System.Drawing.Size(47, 20);
            this.UCTOU_textBoxB12.TabIndex = 1;
            this.UCTOU_textBoxB12.UpperCase = false;
            // UCTOU_labelB40
            this.UCTOU_labelB40.AutoSize = true;
            this.UCTOU_labelB40.Location = new System.Drawing.Point(22, 100);
            this.UCTOU_labelB40.Name = "UCTOU_labelB40";
            this.UCTOU_labelB40.Size = new System.Drawing.Size(26, 13);
            this.UCTOU_labelB40.TabIndex = 10;
            this.UCTOU_labelB40.Text = "B30";
            // UCTOU_textBoxB40
            this.UCTOU_textBoxB40.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOU_textBoxB40.HideOnEnter = false;
            this.UCTOU_textBoxB40.Location = new System.Drawing.Point(108, 97);
            this.UCTOU_textBoxB40.Name = "UCTOU_textBoxB40";
            this.UCTOU_textBoxB40.Size = new System.Drawing.Size(47, 20);
            this.UCTOU_textBoxB40.TabIndex = 5;
            this.UCTOU_textBoxB40.UpperCase = false;
            // UCTOU_labelB30
            this.UCTOU_labelB30.AutoSize = true;
            this.UCTOU_labelB30.Location = new System.Drawing.Point(22, 73);
            this.UCTOU_labelB30.Name = "UCTOU_labelB30";
            this.UCTOU_labelB30.Size = new System.Drawing.Size(26, 13);
            this.UCTOU_labelB30.TabIndex = 8;
            this.UCTOU_labelB30.Text = "B30";
            // UCTOU_textBoxB30
            this.UCTOU_textBoxB30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOU_textBoxB30.HideOnEnter = false;
            this.UCTOU_textBoxB30.Location = new System.Drawing.Point(108, 70);
            this.UCTOU_textBoxB30.Name = "UCTOU_textBoxB30";
            this.UCTOU_textBoxB30.Size = new System.Drawing.Size(47, 20);
            this.UCTOU_textBoxB30.TabIndex = 3;
            this.UCTOU_textBoxB30.UpperCase = false;
            // UCTOU_labelB20
            this.UCTOU_labelB20.AutoSize = true;
            this.UCTOU_labelB20.Location = new System.Drawing.Point(22, 46);
            this.UCTOU_labelB20.Name = "UCTOU_labelB20";
            this.UCTOU_labelB20.Size = new System.Drawing.Size(26, 13);
            this.UCTOU_labelB20.TabIndex = 6;
            this.UCTOU_labelB20.Text = "B20";
            // UCTOU_textBoxB20
            this.UCTOU_textBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOU_textBoxB20.HideOnEnter = false;
            this.UCTOU_textBoxB20.Location = new System.Drawing.Point(108, 43);
            this.UCTOU_textBoxB20.Name = "UCTOU_textBoxB20";
            this.UCTOU_textBoxB20.Size = new System.Drawing.Size(47, 20);
            this.UCTOU_textBoxB20.TabIndex = 2;
            this.UCTOU_textBoxB20.UpperCase = false;
            // UCTOU_labelB10
            this.UCTOU_labelB10.AutoSize = true;
            this.UCTOU_labelB10.Location = new System.Drawing.Point(22, 19);
            this.UCTOU_labelB10.Name = "UCTOU_labelB10";
            this.UCTOU_labelB10.Size = new System.Drawing.Size(26, 13);
            this.UCTOU_labelB10.TabIndex = 4;
            this.UCTOU_labelB10.Text = "B10";
            // UCTOU_textBoxB10
            this.UCTOU_textBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOU_textBoxB10.HideOnEnter = false;
            this.UCTOU_textBoxB10.Location = new System.Drawing.Point(108, 16);
            this.UCTOU_textBoxB10.Name = "UCTOU_textBoxB10";
            this.UCTOU_textBoxB10.Size = new System.Drawing.Size(47, 20);
            this.UCTOU_textBoxB10.TabIndex = 0;
            this.UCTOU_textBoxB10.UpperCase = false;
            // UCTOU_groupBoxC30
            this.UCTOU_groupBoxC30.Controls.Add(this.UCTOU_checkBoxC30);
            this.UCTOU_groupBoxC30.Controls.Add(this.UCTOU_checkBoxC20);
            this.UCTOU_groupBoxC30.Controls.Add(this.UCTOU_checkBoxC10);
            this.UCTOU_groupBoxC30.Location = new System.Drawing.Point(5, 228);
            this.UCTOU_groupBoxC30.Name = "UCTOU_groupBoxC30";
            this.UCTOU_groupBoxC30.Size = new System.Drawing.Size(293, 92);
            this.UCTOU_groupBoxC30.TabIndex = 2;
            this.UCTOU_groupBoxC30.TabStop = false;
            this.UCTOU_groupBoxC30.Text = "C30";
            // UCTOU_checkBoxC30
            this.UCTOU_checkBoxC30.AutoSize = true;
            this.UCTOU_checkBoxC30.Location = new System.Drawing.Point(29, 70);
            this.UCTOU_checkBoxC30.Name = "UCTOU_checkBoxC30";
            this.UCTOU_checkBoxC30.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxC30.TabIndex = 10;
            this.UCTOU_checkBoxC30.TabStop = true;
            this.UCTOU_checkBoxC30.Text = "A10";
            this.UCTOU_checkBoxC30.UseVisualStyleBackColor = true;
            // UCTOU_checkBoxC20
            this.UCTOU_checkBoxC20.AutoSize = true;
            this.UCTOU_checkBoxC20.Location = new System.Drawing.Point(29, 45);
            this.UCTOU_checkBoxC20.Name = "UCTOU_checkBoxC20";
            this.UCTOU_checkBoxC20.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxC20.TabIndex = 9;
            this.UCTOU_checkBoxC20.TabStop = true;
            this.UCTOU_checkBoxC20.Text = "A10";
            this.UCTOU_checkBoxC20.UseVisualStyleBackColor = true;
            // UCTOU_checkBoxC10
            this.UCTOU_checkBoxC10.AutoSize = true;
            this.UCTOU_checkBoxC10.Location = new System.Drawing.Point(29, 19);
            this.UCTOU_checkBoxC10.Name = "UCTOU_checkBoxC10";
            this.UCTOU_checkBoxC10.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxC10.TabIndex = 8;
            this.UCTOU_checkBoxC10.TabStop = true;
            this.UCTOU_checkBoxC10.Text = "A10";
            this.UCTOU_checkBoxC10.UseVisualStyleBackColor = true;
            // UCTOU_groupBoxD40
            this.UCTOU_groupBoxD40.Controls.Add(this.UCTOU_checkBoxD20);
            this.UCTOU_groupBoxD40.Controls.Add(this.UCTOU_checkBoxD10);
            this.UCTOU_groupBoxD40.Location = new System.Drawing.Point(318, 4);
            this.UCTOU_groupBoxD40.Name = "UCTOU_groupBoxD40";
            this.UCTOU_groupBoxD40.Size = new System.Drawing.Size(293, 98);
            this.UCTOU_groupBoxD40.TabIndex = 3;
            this.UCTOU_groupBoxD40.TabStop = false;
            this.UCTOU_groupBoxD40.Text = "C30";
            // UCTOU_checkBoxD20
            this.UCTOU_checkBoxD20.AutoSize = true;
            this.UCTOU_checkBoxD20.Location = new System.Drawing.Point(144, 33);
            this.UCTOU_checkBoxD20.Name = "UCTOU_checkBoxD20";
            this.UCTOU_checkBoxD20.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxD20.TabIndex = 9;
            this.UCTOU_checkBoxD20.TabStop = true;
            this.UCTOU_checkBoxD20.Text = "A10";
            this.UCTOU_checkBoxD20.UseVisualStyleBackColor = true;
            // UCTOU_checkBoxD10
            this.UCTOU_checkBoxD10.AutoSize = true;
            this.UCTOU_checkBoxD10.Location = new System.Drawing.Point(29, 33);
            this.UCTOU_checkBoxD10.Name = "UCTOU_checkBoxD10";
            this.UCTOU_checkBoxD10.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxD10.TabIndex = 8;
            this.UCTOU_checkBoxD10.TabStop = true;
            this.UCTOU_checkBoxD10.Text = "A10";
            this.UCTOU_checkBoxD10.UseVisualStyleBackColor = true;
            // UCTOU_checkBoxA15
            this.UCTOU_checkBoxA15.AutoSize = true;
            this.UCTOU_checkBoxA15.Location = new System.Drawing.Point(141, 22);
            this.UCTOU_checkBoxA15.Name = "UCTOU_checkBoxA15";
            this.UCTOU_checkBoxA15.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxA15.TabIndex = 1;
            this.UCTOU_checkBoxA15.TabStop = true;
            this.UCTOU_checkBoxA15.Text = "A10";
            this.UCTOU_checkBoxA15.UseVisualStyleBackColor = true;
            // UCTOU_checkBoxA25
            this.UCTOU_checkBoxA25.AutoSize = true;
            this.UCTOU_checkBoxA25.Location = new System.Drawing.Point(141, 46);
            this.UCTOU_checkBoxA25.Name = "UCTOU_checkBoxA25";
            this.UCTOU_checkBoxA25.Size = new System.Drawing.Size(44, 17);
            this.UCTOU_checkBoxA25.TabIndex = 3;
            this.UCTOU_checkBoxA25.TabStop = true;
            this.UCTOU_checkBoxA25.Text = "A10";
            this.UCTOU_checkBoxA25.UseVisualStyleBackColor = true;
            // UCTOU
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCTOU_groupBoxD40);
            this.Controls.Add(this.UCTOU_groupBoxC30);
            this.Controls.Add(this.UCTOU_groupBoxB20);
            this.Controls.Add(this.UCTOU_groupBoxA10);
            this.Name = "UCTOU";
            this.Size = new System.Drawing.Size(614, 323);
            this.UCTOU_groupBoxA10.ResumeLayout(false);
            this.UCTOU_groupBoxA10.PerformLayout();
            this.UCTOU_groupBoxB20.ResumeLayout(false);
            this.UCTOU_groupBoxB20.PerformLayout();
            this.UCTOU_groupBoxC30.ResumeLayout(false);
            this.UCTOU_groupBoxC30.PerformLayout();
            this.UCTOU_groupBoxD40.ResumeLayout(false);
            this.UCTOU_groupBoxD40.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
