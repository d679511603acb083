using System.Drawing;
using System.Windows.Forms;

namespace ControlLib {
    partial class UCTOOS {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.UCTOOS_labelA30 = new System.Windows.Forms.Label();
			this.UCTOOS_groupBoxA10 = new System.Windows.Forms.GroupBox();
			this.UCTOOS_checkBoxA40 = new System.Windows.Forms.CheckBox();
			this.UCTOOS_checkBoxA20 = new System.Windows.Forms.CheckBox();
			this.UCTOOS_checkBoxA10 = new System.Windows.Forms.CheckBox();
			this.UCTOOS_textBoxA30 = new ControlLib.DelayTextBox();
			this.UCTOOS_groupBoxB20 = new System.Windows.Forms.GroupBox();
			this.UCTOOS_buttonB20 = new System.Windows.Forms.Button();
			this.UCTOOS_textBoxB10 = new ControlLib.DelayTextBox();
			this.UCTOOS_buttonB10 = new System.Windows.Forms.Button();
			this.UCTOOS_labelB10 = new System.Windows.Forms.Label();
			this.UCTOOS_groupBoxC30 = new System.Windows.Forms.GroupBox();
			this.UCTOOS_buttonC30 = new System.Windows.Forms.Button();
			this.UCTOOS_checkBoxC40 = new System.Windows.Forms.CheckBox();
			this.UCTOOS_checkBoxC30 = new System.Windows.Forms.CheckBox();
			this.UCTOOS_checkBoxC20 = new System.Windows.Forms.CheckBox();
			this.UCTOOS_checkBoxC10 = new System.Windows.Forms.CheckBox();
			this.UCTOOS_labelC50 = new System.Windows.Forms.Label();
			this.UCTOOS_textBoxC50 = new ControlLib.DelayTextBox();
			this.UCTOOS_groupBoxD40 = new System.Windows.Forms.GroupBox();
			this.UCTOOS_checkBoxD30 = new System.Windows.Forms.RadioButton();
			this.UCTOOS_checkBoxD20 = new System.Windows.Forms.RadioButton();
			this.UCTOOS_checkBoxD10 = new System.Windows.Forms.RadioButton();
			this.UCTOOS_groupBoxE50 = new System.Windows.Forms.GroupBox();
			this.UCTOOS_textBoxE10 = new ControlLib.DelayTextBox();
			this.UCTOOS_buttonE10 = new System.Windows.Forms.Button();
			this.UCTOOS_labelE10 = new System.Windows.Forms.Label();
			this.UCTOOS_groupBoxA10.SuspendLayout();
			this.UCTOOS_groupBoxB20.SuspendLayout();
			this.UCTOOS_groupBoxC30.SuspendLayout();
			this.UCTOOS_groupBoxD40.SuspendLayout();
			this.UCTOOS_groupBoxE50.SuspendLayout();
			this.SuspendLayout();
			// 
			// UCTOOS_labelA30
			// 
			this.UCTOOS_labelA30.AutoSize = true;
			this.UCTOOS_labelA30.Location = new System.Drawing.Point(36, 71);
			this.UCTOOS_labelA30.Name = "UCTOOS_labelA30";
			this.UCTOOS_labelA30.Size = new System.Drawing.Size(16, 13);
			this.UCTOOS_labelA30.TabIndex = 2;
			this.UCTOOS_labelA30.Text = "...";
			// 
			// UCTOOS_groupBoxA10
			// 
			this.UCTOOS_groupBoxA10.Controls.Add(this.UCTOOS_checkBoxA40);
			this.UCTOOS_groupBoxA10.Controls.Add(this.UCTOOS_checkBoxA20);
			this.UCTOOS_groupBoxA10.Controls.Add(this.UCTOOS_checkBoxA10);
			this.UCTOOS_groupBoxA10.Controls.Add(this.UCTOOS_labelA30);
			this.UCTOOS_groupBoxA10.Controls.Add(this.UCTOOS_textBoxA30);
			this.UCTOOS_groupBoxA10.Location = new System.Drawing.Point(5, 2);
			this.UCTOOS_groupBoxA10.Name = "UCTOOS_groupBoxA10";
			this.UCTOOS_groupBoxA10.Size = new System.Drawing.Size(295, 133);
			this.UCTOOS_groupBoxA10.TabIndex = 0;
			this.UCTOOS_groupBoxA10.TabStop = false;
			this.UCTOOS_groupBoxA10.Text = "...";
			// 
			// UCTOOS_checkBoxA40
			// 
			this.UCTOOS_checkBoxA40.AutoSize = true;
			this.UCTOOS_checkBoxA40.Location = new System.Drawing.Point(25, 102);
			this.UCTOOS_checkBoxA40.Name = "UCTOOS_checkBoxA40";
			this.UCTOOS_checkBoxA40.Size = new System.Drawing.Size(35, 17);
			this.UCTOOS_checkBoxA40.TabIndex = 4;
			this.UCTOOS_checkBoxA40.Text = "...";
			this.UCTOOS_checkBoxA40.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_checkBoxA20
			// 
			this.UCTOOS_checkBoxA20.AutoSize = true;
			this.UCTOOS_checkBoxA20.Location = new System.Drawing.Point(39, 45);
			this.UCTOOS_checkBoxA20.Name = "UCTOOS_checkBoxA20";
			this.UCTOOS_checkBoxA20.Size = new System.Drawing.Size(35, 17);
			this.UCTOOS_checkBoxA20.TabIndex = 1;
			this.UCTOOS_checkBoxA20.Text = "...";
			this.UCTOOS_checkBoxA20.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_checkBoxA10
			// 
			this.UCTOOS_checkBoxA10.AutoSize = true;
			this.UCTOOS_checkBoxA10.Location = new System.Drawing.Point(25, 19);
			this.UCTOOS_checkBoxA10.Name = "UCTOOS_checkBoxA10";
			this.UCTOOS_checkBoxA10.Size = new System.Drawing.Size(35, 17);
			this.UCTOOS_checkBoxA10.TabIndex = 0;
			this.UCTOOS_checkBoxA10.Text = "...";
			this.UCTOOS_checkBoxA10.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_textBoxA30
			// 
			this.UCTOOS_textBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.UCTOOS_textBoxA30.HideOnEnter = false;
			this.UCTOOS_textBoxA30.Location = new System.Drawing.Point(165, 68);
			this.UCTOOS_textBoxA30.Name = "UCTOOS_textBoxA30";
			this.UCTOOS_textBoxA30.Size = new System.Drawing.Size(107, 20);
			this.UCTOOS_textBoxA30.TabIndex = 3;
			this.UCTOOS_textBoxA30.UpperCase = false;
			// 
			// UCTOOS_groupBoxB20
			// 
			this.UCTOOS_groupBoxB20.Controls.Add(this.UCTOOS_buttonB20);
			this.UCTOOS_groupBoxB20.Controls.Add(this.UCTOOS_textBoxB10);
			this.UCTOOS_groupBoxB20.Controls.Add(this.UCTOOS_buttonB10);
			this.UCTOOS_groupBoxB20.Controls.Add(this.UCTOOS_labelB10);
			this.UCTOOS_groupBoxB20.Location = new System.Drawing.Point(5, 137);
			this.UCTOOS_groupBoxB20.Name = "UCTOOS_groupBoxB20";
			this.UCTOOS_groupBoxB20.Size = new System.Drawing.Size(293, 97);
			this.UCTOOS_groupBoxB20.TabIndex = 1;
			this.UCTOOS_groupBoxB20.TabStop = false;
			this.UCTOOS_groupBoxB20.Text = "...";
			// 
			// UCTOOS_buttonB20
			// 
			this.UCTOOS_buttonB20.Location = new System.Drawing.Point(131, 67);
			this.UCTOOS_buttonB20.Name = "UCTOOS_buttonB20";
			this.UCTOOS_buttonB20.Size = new System.Drawing.Size(141, 20);
			this.UCTOOS_buttonB20.TabIndex = 3;
			this.UCTOOS_buttonB20.Text = "...";
			this.UCTOOS_buttonB20.UseVisualStyleBackColor = true;
			this.UCTOOS_buttonB20.Click += new System.EventHandler(this.button1_Click);
			// 
			// UCTOOS_textBoxB10
			// 
			this.UCTOOS_textBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.UCTOOS_textBoxB10.HideOnEnter = false;
			this.UCTOOS_textBoxB10.Location = new System.Drawing.Point(25, 42);
			this.UCTOOS_textBoxB10.MaxLength = 512;
			this.UCTOOS_textBoxB10.Name = "UCTOOS_textBoxB10";
			this.UCTOOS_textBoxB10.Size = new System.Drawing.Size(247, 20);
			this.UCTOOS_textBoxB10.TabIndex = 1;
			this.UCTOOS_textBoxB10.UpperCase = false;
			// 
			// UCTOOS_buttonB10
			// 
			this.UCTOOS_buttonB10.Location = new System.Drawing.Point(241, 17);
			this.UCTOOS_buttonB10.Name = "UCTOOS_buttonB10";
			this.UCTOOS_buttonB10.Size = new System.Drawing.Size(31, 20);
			this.UCTOOS_buttonB10.TabIndex = 2;
			this.UCTOOS_buttonB10.Text = "...";
			this.UCTOOS_buttonB10.UseVisualStyleBackColor = true;
			this.UCTOOS_buttonB10.Click += new System.EventHandler(this.BrowseButtonDataPath_Click);
			// 
			// UCTOOS_labelB10
			// 
			this.UCTOOS_labelB10.AutoSize = true;
			this.UCTOOS_labelB10.Location = new System.Drawing.Point(22, 19);
			this.UCTOOS_labelB10.Name = "UCTOOS_labelB10";
			this.UCTOOS_labelB10.Size = new System.Drawing.Size(16, 13);
			this.UCTOOS_labelB10.TabIndex = 0;
			this.UCTOOS_labelB10.Text = "...";
			// 
			// UCTOOS_groupBoxC30
			// 
			this.UCTOOS_groupBoxC30.Controls.Add(this.UCTOOS_buttonC30);
			this.UCTOOS_groupBoxC30.Controls.Add(this.UCTOOS_checkBoxC40);
			this.UCTOOS_groupBoxC30.Controls.Add(this.UCTOOS_checkBoxC30);
			this.UCTOOS_groupBoxC30.Controls.Add(this.UCTOOS_checkBoxC20);
			this.UCTOOS_groupBoxC30.Controls.Add(this.UCTOOS_checkBoxC10);
			this.UCTOOS_groupBoxC30.Controls.Add(this.UCTOOS_labelC50);
			this.UCTOOS_groupBoxC30.Controls.Add(this.UCTOOS_textBoxC50);
			this.UCTOOS_groupBoxC30.Location = new System.Drawing.Point(318, 3);
			this.UCTOOS_groupBoxC30.Name = "UCTOOS_groupBoxC30";
			this.UCTOOS_groupBoxC30.Size = new System.Drawing.Size(293, 185);
			this.UCTOOS_groupBoxC30.TabIndex = 3;
			this.UCTOOS_groupBoxC30.TabStop = false;
			this.UCTOOS_groupBoxC30.Text = "...";
			// 
			// UCTOOS_buttonC30
			// 
			this.UCTOOS_buttonC30.Location = new System.Drawing.Point(239, 121);
			this.UCTOOS_buttonC30.Name = "UCTOOS_buttonC30";
			this.UCTOOS_buttonC30.Size = new System.Drawing.Size(31, 20);
			this.UCTOOS_buttonC30.TabIndex = 6;
			this.UCTOOS_buttonC30.Text = "...";
			this.UCTOOS_buttonC30.UseVisualStyleBackColor = true;
			this.UCTOOS_buttonC30.Click += new System.EventHandler(this.BrowseButtonSupportPath_Click);
			// 
			// UCTOOS_checkBoxC40
			// 
			this.UCTOOS_checkBoxC40.AutoSize = true;
			this.UCTOOS_checkBoxC40.Location = new System.Drawing.Point(25, 92);
			this.UCTOOS_checkBoxC40.Name = "UCTOOS_checkBoxC40";
			this.UCTOOS_checkBoxC40.Size = new System.Drawing.Size(35, 17);
			this.UCTOOS_checkBoxC40.TabIndex = 3;
			this.UCTOOS_checkBoxC40.Text = "...";
			this.UCTOOS_checkBoxC40.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_checkBoxC30
			// 
			this.UCTOOS_checkBoxC30.AutoSize = true;
			this.UCTOOS_checkBoxC30.Location = new System.Drawing.Point(25, 70);
			this.UCTOOS_checkBoxC30.Name = "UCTOOS_checkBoxC30";
			this.UCTOOS_checkBoxC30.Size = new System.Drawing.Size(35, 17);
			this.UCTOOS_checkBoxC30.TabIndex = 2;
			this.UCTOOS_checkBoxC30.Text = "...";
			this.UCTOOS_checkBoxC30.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_checkBoxC20
			// 
			this.UCTOOS_checkBoxC20.AutoSize = true;
			this.UCTOOS_checkBoxC20.Location = new System.Drawing.Point(25, 47);
			this.UCTOOS_checkBoxC20.Name = "UCTOOS_checkBoxC20";
			this.UCTOOS_checkBoxC20.Size = new System.Drawing.Size(35, 17);
			this.UCTOOS_checkBoxC20.TabIndex = 1;
			this.UCTOOS_checkBoxC20.Text = "...";
			this.UCTOOS_checkBoxC20.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_checkBoxC10
			// 
			this.UCTOOS_checkBoxC10.AutoSize = true;
			this.UCTOOS_checkBoxC10.Location = new System.Drawing.Point(25, 23);
			this.UCTOOS_checkBoxC10.Name = "UCTOOS_checkBoxC10";
			this.UCTOOS_checkBoxC10.Size = new System.Drawing.Size(35, 17);
			this.UCTOOS_checkBoxC10.TabIndex = 0;
			this.UCTOOS_checkBoxC10.Text = "...";
			this.UCTOOS_checkBoxC10.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_labelC50
			// 
			this.UCTOOS_labelC50.AutoSize = true;
			this.UCTOOS_labelC50.Location = new System.Drawing.Point(22, 124);
			this.UCTOOS_labelC50.Name = "UCTOOS_labelC50";
			this.UCTOOS_labelC50.Size = new System.Drawing.Size(16, 13);
			this.UCTOOS_labelC50.TabIndex = 4;
			this.UCTOOS_labelC50.Text = "...";
			// 
			// UCTOOS_textBoxC50
			// 
			this.UCTOOS_textBoxC50.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.UCTOOS_textBoxC50.HideOnEnter = false;
			this.UCTOOS_textBoxC50.Location = new System.Drawing.Point(25, 147);
			this.UCTOOS_textBoxC50.MaxLength = 512;
			this.UCTOOS_textBoxC50.Name = "UCTOOS_textBoxC50";
			this.UCTOOS_textBoxC50.Size = new System.Drawing.Size(247, 20);
			this.UCTOOS_textBoxC50.TabIndex = 5;
			this.UCTOOS_textBoxC50.UpperCase = false;
			// 
			// UCTOOS_groupBoxD40
			// 
			this.UCTOOS_groupBoxD40.Controls.Add(this.UCTOOS_checkBoxD30);
			this.UCTOOS_groupBoxD40.Controls.Add(this.UCTOOS_checkBoxD20);
			this.UCTOOS_groupBoxD40.Controls.Add(this.UCTOOS_checkBoxD10);
			this.UCTOOS_groupBoxD40.Location = new System.Drawing.Point(318, 214);
			this.UCTOOS_groupBoxD40.Name = "UCTOOS_groupBoxD40";
			this.UCTOOS_groupBoxD40.Size = new System.Drawing.Size(293, 104);
			this.UCTOOS_groupBoxD40.TabIndex = 4;
			this.UCTOOS_groupBoxD40.TabStop = false;
			this.UCTOOS_groupBoxD40.Text = "...";
			// 
			// UCTOOS_checkBoxD30
			// 
			this.UCTOOS_checkBoxD30.AutoSize = true;
			this.UCTOOS_checkBoxD30.Location = new System.Drawing.Point(25, 72);
			this.UCTOOS_checkBoxD30.Name = "UCTOOS_checkBoxD30";
			this.UCTOOS_checkBoxD30.Size = new System.Drawing.Size(34, 17);
			this.UCTOOS_checkBoxD30.TabIndex = 12;
			this.UCTOOS_checkBoxD30.Text = "...";
			this.UCTOOS_checkBoxD30.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_checkBoxD20
			// 
			this.UCTOOS_checkBoxD20.AutoSize = true;
			this.UCTOOS_checkBoxD20.Location = new System.Drawing.Point(25, 49);
			this.UCTOOS_checkBoxD20.Name = "UCTOOS_checkBoxD20";
			this.UCTOOS_checkBoxD20.Size = new System.Drawing.Size(34, 17);
			this.UCTOOS_checkBoxD20.TabIndex = 11;
			this.UCTOOS_checkBoxD20.Text = "...";
			this.UCTOOS_checkBoxD20.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_checkBoxD10
			// 
			this.UCTOOS_checkBoxD10.AutoSize = true;
			this.UCTOOS_checkBoxD10.Location = new System.Drawing.Point(25, 25);
			this.UCTOOS_checkBoxD10.Name = "UCTOOS_checkBoxD10";
			this.UCTOOS_checkBoxD10.Size = new System.Drawing.Size(34, 17);
			this.UCTOOS_checkBoxD10.TabIndex = 10;
			this.UCTOOS_checkBoxD10.Text = "...";
			this.UCTOOS_checkBoxD10.UseVisualStyleBackColor = true;
			// 
			// UCTOOS_groupBoxE50
			// 
			this.UCTOOS_groupBoxE50.Controls.Add(this.UCTOOS_textBoxE10);
			this.UCTOOS_groupBoxE50.Controls.Add(this.UCTOOS_buttonE10);
			this.UCTOOS_groupBoxE50.Controls.Add(this.UCTOOS_labelE10);
			this.UCTOOS_groupBoxE50.Location = new System.Drawing.Point(5, 241);
			this.UCTOOS_groupBoxE50.Name = "UCTOOS_groupBoxE50";
			this.UCTOOS_groupBoxE50.Size = new System.Drawing.Size(293, 75);
			this.UCTOOS_groupBoxE50.TabIndex = 2;
			this.UCTOOS_groupBoxE50.TabStop = false;
			this.UCTOOS_groupBoxE50.Text = "...";
			// 
			// UCTOOS_textBoxE10
			// 
			this.UCTOOS_textBoxE10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.UCTOOS_textBoxE10.HideOnEnter = false;
			this.UCTOOS_textBoxE10.Location = new System.Drawing.Point(25, 42);
			this.UCTOOS_textBoxE10.MaxLength = 512;
			this.UCTOOS_textBoxE10.Name = "UCTOOS_textBoxE10";
			this.UCTOOS_textBoxE10.Size = new System.Drawing.Size(247, 20);
			this.UCTOOS_textBoxE10.TabIndex = 1;
			this.UCTOOS_textBoxE10.UpperCase = false;
			// 
			// UCTOOS_buttonE10
			// 
			this.UCTOOS_buttonE10.Location = new System.Drawing.Point(241, 17);
			this.UCTOOS_buttonE10.Name = "UCTOOS_buttonE10";
			this.UCTOOS_buttonE10.Size = new System.Drawing.Size(31, 20);
			this.UCTOOS_buttonE10.TabIndex = 2;
			this.UCTOOS_buttonE10.Text = "...";
			this.UCTOOS_buttonE10.UseVisualStyleBackColor = true;
			this.UCTOOS_buttonE10.Click += new System.EventHandler(this.BrowseButtonE10_Click);
			// 
			// UCTOOS_labelE10
			// 
			this.UCTOOS_labelE10.AutoSize = true;
			this.UCTOOS_labelE10.Location = new System.Drawing.Point(22, 19);
			this.UCTOOS_labelE10.Name = "UCTOOS_labelE10";
			this.UCTOOS_labelE10.Size = new System.Drawing.Size(16, 13);
			this.UCTOOS_labelE10.TabIndex = 0;
			this.UCTOOS_labelE10.Text = "...";
			// 
			// UCTOOS
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.UCTOOS_groupBoxE50);
			this.Controls.Add(this.UCTOOS_groupBoxD40);
			this.Controls.Add(this.UCTOOS_groupBoxC30);
			this.Controls.Add(this.UCTOOS_groupBoxB20);
			this.Controls.Add(this.UCTOOS_groupBoxA10);
			this.Name = "UCTOOS";
			this.Size = new System.Drawing.Size(614, 323);
			this.UCTOOS_groupBoxA10.ResumeLayout(false);
			this.UCTOOS_groupBoxA10.PerformLayout();
			this.UCTOOS_groupBoxB20.ResumeLayout(false);
			this.UCTOOS_groupBoxB20.PerformLayout();
			this.UCTOOS_groupBoxC30.ResumeLayout(false);
			this.UCTOOS_groupBoxC30.PerformLayout();
			this.UCTOOS_groupBoxD40.ResumeLayout(false);
			this.UCTOOS_groupBoxD40.PerformLayout();
			this.UCTOOS_groupBoxE50.ResumeLayout(false);
			this.UCTOOS_groupBoxE50.PerformLayout();
			this.ResumeLayout(false);
		}

        #endregion

    }
}
