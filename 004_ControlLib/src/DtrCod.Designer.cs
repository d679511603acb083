namespace ControlLib {
    partial class DtrCod {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.DtrCod_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.DtrCod_labelGroup = new System.Windows.Forms.Label();
            this.DtrCod_listBoxA10 = new System.Windows.Forms.ListBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.DtrCod_buttonB10 = new System.Windows.Forms.Button();
            this.DtrCod_buttonB20 = new System.Windows.Forms.Button();
            this.DtrCod_buttonB30 = new System.Windows.Forms.Button();
            this.DtrCod_buttonB40 = new System.Windows.Forms.Button();
            this.DtrCod_buttonB50 = new System.Windows.Forms.Button();
            this.DtrCod_buttonB60 = new System.Windows.Forms.Button();
            this.DtrCod_groupBoxA10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // DtrCod_groupBoxA10
            // 
            this.DtrCod_groupBoxA10.Controls.Add(this.DtrCod_labelGroup);
            this.DtrCod_groupBoxA10.Controls.Add(this.DtrCod_listBoxA10);
            this.DtrCod_groupBoxA10.Controls.Add(this.dataGridView1);
            this.DtrCod_groupBoxA10.Location = new System.Drawing.Point(4, -1);
            this.DtrCod_groupBoxA10.Name = "DtrCod_groupBoxA10";
            this.DtrCod_groupBoxA10.Size = new System.Drawing.Size(505, 316);
            this.DtrCod_groupBoxA10.TabIndex = 0;
            this.DtrCod_groupBoxA10.TabStop = false;
            this.DtrCod_groupBoxA10.Text = "A10";
            // 
            // DtrCod_labelGroup
            // 
            this.DtrCod_labelGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrCod_labelGroup.Location = new System.Drawing.Point(10, 277);
            this.DtrCod_labelGroup.Name = "DtrCod_labelGroup";
            this.DtrCod_labelGroup.Size = new System.Drawing.Size(489, 35);
            this.DtrCod_labelGroup.TabIndex = 2;
            this.DtrCod_labelGroup.Text = "Group name description";
            // 
            // DtrCod_listBoxA10
            // 
            this.DtrCod_listBoxA10.Location = new System.Drawing.Point(9, 18);
            this.DtrCod_listBoxA10.Name = "DtrCod_listBoxA10";
            this.DtrCod_listBoxA10.Size = new System.Drawing.Size(101, 251);
            this.DtrCod_listBoxA10.TabIndex = 1;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(119, 19);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(380, 250);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // DtrCod_buttonB10
            // 
            this.DtrCod_buttonB10.Location = new System.Drawing.Point(516, 10);
            this.DtrCod_buttonB10.Name = "DtrCod_buttonB10";
            this.DtrCod_buttonB10.Size = new System.Drawing.Size(93, 28);
            this.DtrCod_buttonB10.TabIndex = 1;
            this.DtrCod_buttonB10.Text = "button1";
            this.DtrCod_buttonB10.UseVisualStyleBackColor = true;
            this.DtrCod_buttonB10.Click += new System.EventHandler(this.DtrCod_Button_Click);
            // 
            // DtrCod_buttonB20
            // 
            this.DtrCod_buttonB20.Location = new System.Drawing.Point(516, 43);
            this.DtrCod_buttonB20.Name = "DtrCod_buttonB20";
            this.DtrCod_buttonB20.Size = new System.Drawing.Size(93, 28);
            this.DtrCod_buttonB20.TabIndex = 2;
            this.DtrCod_buttonB20.Text = "button2";
            this.DtrCod_buttonB20.UseVisualStyleBackColor = true;
            this.DtrCod_buttonB20.Click += new System.EventHandler(this.DtrCod_Button_Click);
            // 
            // DtrCod_buttonB30
            // 
            this.DtrCod_buttonB30.Location = new System.Drawing.Point(516, 76);
            this.DtrCod_buttonB30.Name = "DtrCod_buttonB30";
            this.DtrCod_buttonB30.Size = new System.Drawing.Size(93, 28);
            this.DtrCod_buttonB30.TabIndex = 3;
            this.DtrCod_buttonB30.Text = "button3";
            this.DtrCod_buttonB30.UseVisualStyleBackColor = true;
            this.DtrCod_buttonB30.Click += new System.EventHandler(this.DtrCod_Button_Click);
            // 
            // DtrCod_buttonB40
            // 
            this.DtrCod_buttonB40.Location = new System.Drawing.Point(516, 109);
            this.DtrCod_buttonB40.Name = "DtrCod_buttonB40";
            this.DtrCod_buttonB40.Size = new System.Drawing.Size(93, 28);
            this.DtrCod_buttonB40.TabIndex = 4;
            this.DtrCod_buttonB40.Text = "button4";
            this.DtrCod_buttonB40.UseVisualStyleBackColor = true;
            this.DtrCod_buttonB40.Click += new System.EventHandler(this.DtrCod_Button_Click);
            // 
            // DtrCod_buttonB50
            // 
            this.DtrCod_buttonB50.Location = new System.Drawing.Point(516, 142);
            this.DtrCod_buttonB50.Name = "DtrCod_buttonB50";
            this.DtrCod_buttonB50.Size = new System.Drawing.Size(93, 28);
            this.DtrCod_buttonB50.TabIndex = 5;
            this.DtrCod_buttonB50.Text = "button5";
            this.DtrCod_buttonB50.UseVisualStyleBackColor = true;
            this.DtrCod_buttonB50.Click += new System.EventHandler(this.DtrCod_Button_Click);
            // 
            // DtrCod_buttonB60
            // 
            this.DtrCod_buttonB60.Location = new System.Drawing.Point(516, 175);
            this.DtrCod_buttonB60.Name = "DtrCod_buttonB60";
            this.DtrCod_buttonB60.Size = new System.Drawing.Size(93, 28);
            this.DtrCod_buttonB60.TabIndex = 6;
            this.DtrCod_buttonB60.Text = "button6";
            this.DtrCod_buttonB60.UseVisualStyleBackColor = true;
            this.DtrCod_buttonB60.Visible = false;
            this.DtrCod_buttonB60.Click += new System.EventHandler(this.DtrCod_Button_Click);
            // 
            // DtrCod
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.DtrCod_buttonB60);
            this.Controls.Add(this.DtrCod_buttonB50);
            this.Controls.Add(this.DtrCod_buttonB40);
            this.Controls.Add(this.DtrCod_buttonB30);
            this.Controls.Add(this.DtrCod_buttonB20);
            this.Controls.Add(this.DtrCod_buttonB10);
            this.Controls.Add(this.DtrCod_groupBoxA10);
            this.Name = "DtrCod";
            this.Size = new System.Drawing.Size(614, 323);
            this.DtrCod_groupBoxA10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.GroupBox DtrCod_groupBoxA10;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button DtrCod_buttonB10;
        private System.Windows.Forms.Button DtrCod_buttonB20;
        private System.Windows.Forms.Button DtrCod_buttonB30;
        private System.Windows.Forms.Button DtrCod_buttonB40;
        private System.Windows.Forms.Button DtrCod_buttonB50;
        private System.Windows.Forms.Button DtrCod_buttonB60;
        private System.Windows.Forms.ListBox DtrCod_listBoxA10;
        private System.Windows.Forms.Label DtrCod_labelGroup;
    }
}
