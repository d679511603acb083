namespace ControlLib {
    partial class UCDXFColour {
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
            this.UCDXFColour_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.UCDXFColour_buttonB10 = new System.Windows.Forms.Button();
            this.UCDXFColour_buttonB20 = new System.Windows.Forms.Button();
            this.UCDXFColour_buttonB30 = new System.Windows.Forms.Button();
            this.UCDXFColour_buttonB40 = new System.Windows.Forms.Button();
            this.UCDXFColour_groupBoxA10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // UCDXFColour_groupBoxA10
            // 
            this.UCDXFColour_groupBoxA10.Controls.Add(this.dataGridView1);
            this.UCDXFColour_groupBoxA10.Location = new System.Drawing.Point(5, 4);
            this.UCDXFColour_groupBoxA10.Name = "UCDXFColour_groupBoxA10";
            this.UCDXFColour_groupBoxA10.Size = new System.Drawing.Size(373, 316);
            this.UCDXFColour_groupBoxA10.TabIndex = 0;
            this.UCDXFColour_groupBoxA10.TabStop = false;
            this.UCDXFColour_groupBoxA10.Text = "A10";
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(6, 19);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(359, 286);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            // 
            // UCDXFColour_buttonB10
            // 
            this.UCDXFColour_buttonB10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFColour_buttonB10.Location = new System.Drawing.Point(385, 9);
            this.UCDXFColour_buttonB10.Name = "UCDXFColour_buttonB10";
            this.UCDXFColour_buttonB10.Size = new System.Drawing.Size(79, 24);
            this.UCDXFColour_buttonB10.TabIndex = 1;
            this.UCDXFColour_buttonB10.Text = "button1";
            this.UCDXFColour_buttonB10.UseVisualStyleBackColor = true;
            this.UCDXFColour_buttonB10.Click += new System.EventHandler(this.UCDXFColour_Button_Click);
            // 
            // UCDXFColour_buttonB20
            // 
            this.UCDXFColour_buttonB20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFColour_buttonB20.Location = new System.Drawing.Point(385, 39);
            this.UCDXFColour_buttonB20.Name = "UCDXFColour_buttonB20";
            this.UCDXFColour_buttonB20.Size = new System.Drawing.Size(79, 24);
            this.UCDXFColour_buttonB20.TabIndex = 2;
            this.UCDXFColour_buttonB20.Text = "button2";
            this.UCDXFColour_buttonB20.UseVisualStyleBackColor = true;
            this.UCDXFColour_buttonB20.Click += new System.EventHandler(this.UCDXFColour_Button_Click);
            // 
            // UCDXFColour_buttonB30
            // 
            this.UCDXFColour_buttonB30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFColour_buttonB30.Location = new System.Drawing.Point(385, 69);
            this.UCDXFColour_buttonB30.Name = "UCDXFColour_buttonB30";
            this.UCDXFColour_buttonB30.Size = new System.Drawing.Size(79, 24);
            this.UCDXFColour_buttonB30.TabIndex = 3;
            this.UCDXFColour_buttonB30.Text = "button3";
            this.UCDXFColour_buttonB30.UseVisualStyleBackColor = true;
            this.UCDXFColour_buttonB30.Click += new System.EventHandler(this.UCDXFColour_Button_Click);
            // 
            // UCDXFColour_buttonB40
            // 
            this.UCDXFColour_buttonB40.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFColour_buttonB40.Location = new System.Drawing.Point(385, 99);
            this.UCDXFColour_buttonB40.Name = "UCDXFColour_buttonB40";
            this.UCDXFColour_buttonB40.Size = new System.Drawing.Size(79, 24);
            this.UCDXFColour_buttonB40.TabIndex = 4;
            this.UCDXFColour_buttonB40.Text = "button4";
            this.UCDXFColour_buttonB40.UseVisualStyleBackColor = true;
            this.UCDXFColour_buttonB40.Click += new System.EventHandler(this.UCDXFColour_Button_Click);
            // 
            // UCDXFColour
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCDXFColour_buttonB40);
            this.Controls.Add(this.UCDXFColour_buttonB30);
            this.Controls.Add(this.UCDXFColour_buttonB20);
            this.Controls.Add(this.UCDXFColour_buttonB10);
            this.Controls.Add(this.UCDXFColour_groupBoxA10);
            this.Name = "UCDXFColour";
            this.Size = new System.Drawing.Size(467, 323);
            this.UCDXFColour_groupBoxA10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.GroupBox UCDXFColour_groupBoxA10;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button UCDXFColour_buttonB10;
        private System.Windows.Forms.Button UCDXFColour_buttonB20;
        private System.Windows.Forms.Button UCDXFColour_buttonB30;
        private System.Windows.Forms.Button UCDXFColour_buttonB40;
    }
}
