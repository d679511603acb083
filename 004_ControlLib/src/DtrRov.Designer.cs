using ControlLib;
namespace ControlLib
{
    partial class DtrRov
    {
        private System.ComponentModel.IContainer components = null;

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
            this.DtrRov_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.DtrRov_labelA90 = new System.Windows.Forms.Label();
            this.DtrRov_comboBoxA90 = new ControlLib.DelayComboTextBox();
            this.DtrRov_checkBoxA70 = new System.Windows.Forms.CheckBox();
            this.DtrRov_checkBoxA50 = new System.Windows.Forms.CheckBox();
            this.DtrRov_checkBoxA30 = new System.Windows.Forms.CheckBox();
            this.DtrRov_checkBoxA10 = new System.Windows.Forms.CheckBox();
            this.DtrRov_textBoxA80 = new ControlLib.DelayTextBox();
            this.DtrRov_textBoxA40 = new ControlLib.DelayTextBox();
            this.DtrRov_textBoxA60 = new ControlLib.DelayTextBox();
            this.DtrRov_textBoxA20 = new ControlLib.DelayTextBox();
            this.DtrRov_buttonStart = new System.Windows.Forms.Button();
            this.DtrRov_groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.DtrRov_checkBoxB30 = new System.Windows.Forms.CheckBox();
            this.DtrRov_checkBoxB20 = new System.Windows.Forms.CheckBox();
            this.DtrRov_checkBoxB10 = new System.Windows.Forms.CheckBox();
            this.DtrRov_buttonStorePoint = new System.Windows.Forms.Button();
            this.DtrRov_groupBoxA10.SuspendLayout();
            this.DtrRov_groupBoxB20.SuspendLayout();
            this.SuspendLayout();
            // 
            // DtrRov_groupBoxA10
            // 
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_labelA90);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_comboBoxA90);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_checkBoxA70);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_checkBoxA50);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_checkBoxA30);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_checkBoxA10);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_textBoxA80);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_textBoxA40);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_textBoxA60);
            this.DtrRov_groupBoxA10.Controls.Add(this.DtrRov_textBoxA20);
            this.DtrRov_groupBoxA10.Location = new System.Drawing.Point(4, -1);
            this.DtrRov_groupBoxA10.Name = "DtrRov_groupBoxA10";
            this.DtrRov_groupBoxA10.Size = new System.Drawing.Size(287, 146);
            this.DtrRov_groupBoxA10.TabIndex = 0;
            this.DtrRov_groupBoxA10.TabStop = false;
            this.DtrRov_groupBoxA10.Text = "A10";
            // 
            // DtrRov_labelA90
            // 
            this.DtrRov_labelA90.AutoSize = true;
            this.DtrRov_labelA90.Location = new System.Drawing.Point(8, 115);
            this.DtrRov_labelA90.Name = "DtrRov_labelA90";
            this.DtrRov_labelA90.Size = new System.Drawing.Size(35, 13);
            this.DtrRov_labelA90.TabIndex = 9;
            this.DtrRov_labelA90.Text = "label1";
            // 
            // DtrRov_textBoxA90
            // 
            this.DtrRov_comboBoxA90.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrRov_comboBoxA90.HideOnEnter = false;
            this.DtrRov_comboBoxA90.Location = new System.Drawing.Point(86, 114);
            this.DtrRov_comboBoxA90.Name = "DtrRov_textBoxA90";
            this.DtrRov_comboBoxA90.Size = new System.Drawing.Size(176, 20);
            this.DtrRov_comboBoxA90.Sorted = true;
            this.DtrRov_comboBoxA90.TabIndex = 8;
            this.DtrRov_comboBoxA90.UpperCase = false;
            // 
            // DtrRov_checkBoxA70
            // 
            this.DtrRov_checkBoxA70.AutoSize = true;
            this.DtrRov_checkBoxA70.Location = new System.Drawing.Point(16, 90);
            this.DtrRov_checkBoxA70.Name = "DtrRov_checkBoxA70";
            this.DtrRov_checkBoxA70.Size = new System.Drawing.Size(80, 17);
            this.DtrRov_checkBoxA70.TabIndex = 6;
            this.DtrRov_checkBoxA70.Text = "checkBox4";
            this.DtrRov_checkBoxA70.UseVisualStyleBackColor = true;
            // 
            // DtrRov_checkBoxA50
            // 
            this.DtrRov_checkBoxA50.AutoSize = true;
            this.DtrRov_checkBoxA50.Location = new System.Drawing.Point(16, 66);
            this.DtrRov_checkBoxA50.Name = "DtrRov_checkBoxA50";
            this.DtrRov_checkBoxA50.Size = new System.Drawing.Size(80, 17);
            this.DtrRov_checkBoxA50.TabIndex = 4;
            this.DtrRov_checkBoxA50.Text = "checkBox3";
            this.DtrRov_checkBoxA50.UseVisualStyleBackColor = true;
            // 
            // DtrRov_checkBoxA30
            // 
            this.DtrRov_checkBoxA30.AutoSize = true;
            this.DtrRov_checkBoxA30.Location = new System.Drawing.Point(16, 42);
            this.DtrRov_checkBoxA30.Name = "DtrRov_checkBoxA30";
            this.DtrRov_checkBoxA30.Size = new System.Drawing.Size(80, 17);
            this.DtrRov_checkBoxA30.TabIndex = 2;
            this.DtrRov_checkBoxA30.Text = "checkBox2";
            this.DtrRov_checkBoxA30.UseVisualStyleBackColor = true;
            // 
            // DtrRov_checkBoxA10
            // 
            this.DtrRov_checkBoxA10.AutoSize = true;
            this.DtrRov_checkBoxA10.Location = new System.Drawing.Point(16, 18);
            this.DtrRov_checkBoxA10.Name = "DtrRov_checkBoxA10";
            this.DtrRov_checkBoxA10.Size = new System.Drawing.Size(80, 17);
            this.DtrRov_checkBoxA10.TabIndex = 0;
            this.DtrRov_checkBoxA10.Text = "checkBox1";
            this.DtrRov_checkBoxA10.UseVisualStyleBackColor = true;
            // 
            // DtrRov_textBoxA80
            // 
            this.DtrRov_textBoxA80.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrRov_textBoxA80.HideOnEnter = false;
            this.DtrRov_textBoxA80.Location = new System.Drawing.Point(175, 88);
            this.DtrRov_textBoxA80.Name = "DtrRov_textBoxA80";
            this.DtrRov_textBoxA80.Size = new System.Drawing.Size(87, 20);
            this.DtrRov_textBoxA80.TabIndex = 7;
            this.DtrRov_textBoxA80.UpperCase = false;
            // 
            // DtrRov_textBoxA40
            // 
            this.DtrRov_textBoxA40.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrRov_textBoxA40.HideOnEnter = false;
            this.DtrRov_textBoxA40.Location = new System.Drawing.Point(175, 40);
            this.DtrRov_textBoxA40.Name = "DtrRov_textBoxA40";
            this.DtrRov_textBoxA40.Size = new System.Drawing.Size(87, 20);
            this.DtrRov_textBoxA40.TabIndex = 3;
            this.DtrRov_textBoxA40.UpperCase = false;
            // 
            // DtrRov_textBoxA60
            // 
            this.DtrRov_textBoxA60.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrRov_textBoxA60.HideOnEnter = false;
            this.DtrRov_textBoxA60.Location = new System.Drawing.Point(175, 64);
            this.DtrRov_textBoxA60.Name = "DtrRov_textBoxA60";
            this.DtrRov_textBoxA60.Size = new System.Drawing.Size(87, 20);
            this.DtrRov_textBoxA60.TabIndex = 5;
            this.DtrRov_textBoxA60.UpperCase = false;
            // 
            // DtrRov_textBoxA20
            // 
            this.DtrRov_textBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrRov_textBoxA20.HideOnEnter = false;
            this.DtrRov_textBoxA20.Location = new System.Drawing.Point(175, 16);
            this.DtrRov_textBoxA20.Name = "DtrRov_textBoxA20";
            this.DtrRov_textBoxA20.Size = new System.Drawing.Size(87, 20);
            this.DtrRov_textBoxA20.TabIndex = 1;
            this.DtrRov_textBoxA20.UpperCase = false;
            // 
            // DtrRov_buttonStart
            // 
            this.DtrRov_buttonStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrRov_buttonStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrRov_buttonStart.Location = new System.Drawing.Point(5, 206);
            this.DtrRov_buttonStart.Name = "DtrRov_buttonStart";
            this.DtrRov_buttonStart.Size = new System.Drawing.Size(134, 34);
            this.DtrRov_buttonStart.TabIndex = 2;
            this.DtrRov_buttonStart.Text = "Start";
            this.DtrRov_buttonStart.UseVisualStyleBackColor = true;
            this.DtrRov_buttonStart.Click += new System.EventHandler(this.DtrRov_Button_Click);
            // 
            // DtrRov_groupBoxB20
            // 
            this.DtrRov_groupBoxB20.Controls.Add(this.DtrRov_checkBoxB30);
            this.DtrRov_groupBoxB20.Controls.Add(this.DtrRov_checkBoxB20);
            this.DtrRov_groupBoxB20.Controls.Add(this.DtrRov_checkBoxB10);
            this.DtrRov_groupBoxB20.Location = new System.Drawing.Point(5, 154);
            this.DtrRov_groupBoxB20.Name = "DtrRov_groupBoxB20";
            this.DtrRov_groupBoxB20.Size = new System.Drawing.Size(287, 45);
            this.DtrRov_groupBoxB20.TabIndex = 1;
            this.DtrRov_groupBoxB20.TabStop = false;
            this.DtrRov_groupBoxB20.Text = "B20";
            // 
            // DtrRov_checkBoxB30
            // 
            this.DtrRov_checkBoxB30.AutoSize = true;
            this.DtrRov_checkBoxB30.Location = new System.Drawing.Point(189, 20);
            this.DtrRov_checkBoxB30.Name = "DtrRov_checkBoxB30";
            this.DtrRov_checkBoxB30.Size = new System.Drawing.Size(80, 17);
            this.DtrRov_checkBoxB30.TabIndex = 2;
            this.DtrRov_checkBoxB30.Text = "checkBox7";
            this.DtrRov_checkBoxB30.UseVisualStyleBackColor = true;
            // 
            // DtrRov_checkBoxB20
            // 
            this.DtrRov_checkBoxB20.AutoSize = true;
            this.DtrRov_checkBoxB20.Location = new System.Drawing.Point(103, 20);
            this.DtrRov_checkBoxB20.Name = "DtrRov_checkBoxB20";
            this.DtrRov_checkBoxB20.Size = new System.Drawing.Size(80, 17);
            this.DtrRov_checkBoxB20.TabIndex = 1;
            this.DtrRov_checkBoxB20.Text = "checkBox6";
            this.DtrRov_checkBoxB20.UseVisualStyleBackColor = true;
            // 
            // DtrRov_checkBoxB10
            // 
            this.DtrRov_checkBoxB10.AutoSize = true;
            this.DtrRov_checkBoxB10.Location = new System.Drawing.Point(16, 19);
            this.DtrRov_checkBoxB10.Name = "DtrRov_checkBoxB10";
            this.DtrRov_checkBoxB10.Size = new System.Drawing.Size(80, 17);
            this.DtrRov_checkBoxB10.TabIndex = 0;
            this.DtrRov_checkBoxB10.Text = "checkBox5";
            this.DtrRov_checkBoxB10.UseVisualStyleBackColor = true;
            // 
            // DtrRov_buttonStorePoint
            // 
            this.DtrRov_buttonStorePoint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrRov_buttonStorePoint.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrRov_buttonStorePoint.Location = new System.Drawing.Point(158, 206);
            this.DtrRov_buttonStorePoint.Name = "DtrRov_buttonStorePoint";
            this.DtrRov_buttonStorePoint.Size = new System.Drawing.Size(134, 34);
            this.DtrRov_buttonStorePoint.TabIndex = 3;
            this.DtrRov_buttonStorePoint.Text = "Start";
            this.DtrRov_buttonStorePoint.UseVisualStyleBackColor = true;
            this.DtrRov_buttonStorePoint.Click += new System.EventHandler(this.DtrRov_Button_Click);
            // 
            // DtrRov
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.DtrRov_buttonStorePoint);
            this.Controls.Add(this.DtrRov_groupBoxB20);
            this.Controls.Add(this.DtrRov_groupBoxA10);
            this.Controls.Add(this.DtrRov_buttonStart);
            this.Name = "DtrRov";
            this.Size = new System.Drawing.Size(302, 246);
            this.DtrRov_groupBoxA10.ResumeLayout(false);
            this.DtrRov_groupBoxA10.PerformLayout();
            this.DtrRov_groupBoxB20.ResumeLayout(false);
            this.DtrRov_groupBoxB20.PerformLayout();
            this.ResumeLayout(false);

        }

        private DelayTextBox DtrRov_textBoxA20;
        private System.Windows.Forms.GroupBox DtrRov_groupBoxA10;
        private DelayTextBox DtrRov_textBoxA60;
        private DelayTextBox DtrRov_textBoxA40;
        private System.Windows.Forms.Button DtrRov_buttonStart;
        private DelayTextBox DtrRov_textBoxA80;
        private System.Windows.Forms.CheckBox DtrRov_checkBoxA70;
        private System.Windows.Forms.CheckBox DtrRov_checkBoxA50;
        private System.Windows.Forms.CheckBox DtrRov_checkBoxA30;
        private System.Windows.Forms.CheckBox DtrRov_checkBoxA10;
        private System.Windows.Forms.GroupBox DtrRov_groupBoxB20;
        private System.Windows.Forms.CheckBox DtrRov_checkBoxB30;
        private System.Windows.Forms.CheckBox DtrRov_checkBoxB20;
        private System.Windows.Forms.CheckBox DtrRov_checkBoxB10;
        private System.Windows.Forms.Label DtrRov_labelA90;
        private DelayComboTextBox DtrRov_comboBoxA90;
        private System.Windows.Forms.Button DtrRov_buttonStorePoint;


    }
}
