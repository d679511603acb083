namespace ControlLib
{
    partial class UCTON
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.UCTON_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.UCTON_labelGroup = new System.Windows.Forms.Label();
            this.UCTON_listBoxA10 = new System.Windows.Forms.ListBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.UCTON_buttonB10 = new System.Windows.Forms.Button();
            this.UCTON_buttonB20 = new System.Windows.Forms.Button();
            this.UCTON_buttonB30 = new System.Windows.Forms.Button();
            this.UCTON_buttonB40 = new System.Windows.Forms.Button();
            this.UCTON_buttonB50 = new System.Windows.Forms.Button();
            this.UCTON_buttonB60 = new System.Windows.Forms.Button();
            this.UCTON_buttonB70 = new System.Windows.Forms.Button();
            this.UCTON_buttonB25 = new System.Windows.Forms.Button();
            this.UCTON_groupBoxA10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // UCTON_groupBoxA10
            // 
            this.UCTON_groupBoxA10.Controls.Add(this.UCTON_labelGroup);
            this.UCTON_groupBoxA10.Controls.Add(this.UCTON_listBoxA10);
            this.UCTON_groupBoxA10.Controls.Add(this.dataGridView1);
            this.UCTON_groupBoxA10.Location = new System.Drawing.Point(5, 4);
            this.UCTON_groupBoxA10.Name = "UCTON_groupBoxA10";
            this.UCTON_groupBoxA10.Size = new System.Drawing.Size(520, 316);
            this.UCTON_groupBoxA10.TabIndex = 0;
            this.UCTON_groupBoxA10.TabStop = false;
            this.UCTON_groupBoxA10.Text = "A10";
            // 
            // UCTON_labelGroup
            // 
            this.UCTON_labelGroup.Location = new System.Drawing.Point(10, 277);
            this.UCTON_labelGroup.Name = "UCTON_labelGroup";
            this.UCTON_labelGroup.Size = new System.Drawing.Size(503, 35);
            this.UCTON_labelGroup.TabIndex = 2;
            this.UCTON_labelGroup.Text = "Group name description";
            // 
            // UCTON_listBoxA10
            // 
            this.UCTON_listBoxA10.Location = new System.Drawing.Point(9, 18);
            this.UCTON_listBoxA10.Name = "UCTON_listBoxA10";
            this.UCTON_listBoxA10.Size = new System.Drawing.Size(101, 251);
            this.UCTON_listBoxA10.TabIndex = 1;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(119, 19);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(395, 249);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // UCTON_buttonB10
            // 
            this.UCTON_buttonB10.Location = new System.Drawing.Point(534, 11);
            this.UCTON_buttonB10.Name = "UCTON_buttonB10";
            this.UCTON_buttonB10.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB10.TabIndex = 1;
            this.UCTON_buttonB10.Text = "button1";
            this.UCTON_buttonB10.UseVisualStyleBackColor = true;
            this.UCTON_buttonB10.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON_buttonB20
            // 
            this.UCTON_buttonB20.Location = new System.Drawing.Point(534, 39);
            this.UCTON_buttonB20.Name = "UCTON_buttonB20";
            this.UCTON_buttonB20.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB20.TabIndex = 2;
            this.UCTON_buttonB20.Text = "button2";
            this.UCTON_buttonB20.UseVisualStyleBackColor = true;
            this.UCTON_buttonB20.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON_buttonB30
            // 
            this.UCTON_buttonB30.Location = new System.Drawing.Point(534, 95);
            this.UCTON_buttonB30.Name = "UCTON_buttonB30";
            this.UCTON_buttonB30.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB30.TabIndex = 4;
            this.UCTON_buttonB30.Text = "button3";
            this.UCTON_buttonB30.UseVisualStyleBackColor = true;
            this.UCTON_buttonB30.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON_buttonB40
            // 
            this.UCTON_buttonB40.Location = new System.Drawing.Point(534, 140);
            this.UCTON_buttonB40.Name = "UCTON_buttonB40";
            this.UCTON_buttonB40.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB40.TabIndex = 5;
            this.UCTON_buttonB40.Text = "button4";
            this.UCTON_buttonB40.UseVisualStyleBackColor = true;
            this.UCTON_buttonB40.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON_buttonB50
            // 
            this.UCTON_buttonB50.Location = new System.Drawing.Point(534, 169);
            this.UCTON_buttonB50.Name = "UCTON_buttonB50";
            this.UCTON_buttonB50.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB50.TabIndex = 6;
            this.UCTON_buttonB50.Text = "button5";
            this.UCTON_buttonB50.UseVisualStyleBackColor = true;
            this.UCTON_buttonB50.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON_buttonB60
            // 
            this.UCTON_buttonB60.Location = new System.Drawing.Point(534, 198);
            this.UCTON_buttonB60.Name = "UCTON_buttonB60";
            this.UCTON_buttonB60.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB60.TabIndex = 7;
            this.UCTON_buttonB60.Text = "button6";
            this.UCTON_buttonB60.UseVisualStyleBackColor = true;
            this.UCTON_buttonB60.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON_buttonB70
            // 
            this.UCTON_buttonB70.Location = new System.Drawing.Point(534, 227);
            this.UCTON_buttonB70.Name = "UCTON_buttonB70";
            this.UCTON_buttonB70.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB70.TabIndex = 8;
            this.UCTON_buttonB70.Text = "button6";
            this.UCTON_buttonB70.UseVisualStyleBackColor = true;
            this.UCTON_buttonB70.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON_buttonB25
            // 
            this.UCTON_buttonB25.Location = new System.Drawing.Point(534, 67);
            this.UCTON_buttonB25.Name = "UCTON_buttonB25";
            this.UCTON_buttonB25.Size = new System.Drawing.Size(75, 24);
            this.UCTON_buttonB25.TabIndex = 3;
            this.UCTON_buttonB25.Text = "button25";
            this.UCTON_buttonB25.UseVisualStyleBackColor = true;
            this.UCTON_buttonB25.Click += new System.EventHandler(this.UCTON_Button_Click);
            // 
            // UCTON
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCTON_buttonB25);
            this.Controls.Add(this.UCTON_buttonB70);
            this.Controls.Add(this.UCTON_buttonB60);
            this.Controls.Add(this.UCTON_buttonB50);
            this.Controls.Add(this.UCTON_buttonB40);
            this.Controls.Add(this.UCTON_buttonB30);
            this.Controls.Add(this.UCTON_buttonB20);
            this.Controls.Add(this.UCTON_buttonB10);
            this.Controls.Add(this.UCTON_groupBoxA10);
            this.Name = "UCTON";
            this.Size = new System.Drawing.Size(614, 323);
            this.UCTON_groupBoxA10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox UCTON_groupBoxA10;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button UCTON_buttonB10;
        private System.Windows.Forms.Button UCTON_buttonB20;
        private System.Windows.Forms.Button UCTON_buttonB30;
        private System.Windows.Forms.Button UCTON_buttonB40;
        private System.Windows.Forms.Button UCTON_buttonB50;
        private System.Windows.Forms.Button UCTON_buttonB60;
        private System.Windows.Forms.ListBox UCTON_listBoxA10;
        private System.Windows.Forms.Label UCTON_labelGroup;
        private System.Windows.Forms.Button UCTON_buttonB70;
        private System.Windows.Forms.Button UCTON_buttonB25;
    }
}
