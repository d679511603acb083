namespace ControlLib
{
    partial class UCDXFLayer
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
            this.UCDXFLayer_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.UCDXFLayer_buttonB10 = new System.Windows.Forms.Button();
            this.UCDXFLayer_buttonB20 = new System.Windows.Forms.Button();
            this.UCDXFLayer_buttonB30 = new System.Windows.Forms.Button();
            this.UCDXFLayer_buttonB40 = new System.Windows.Forms.Button();
            this.UCDXFLayer_groupBoxA10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // UCDXFLayer_groupBoxA10
            // 
            this.UCDXFLayer_groupBoxA10.Controls.Add(this.dataGridView1);
            this.UCDXFLayer_groupBoxA10.Location = new System.Drawing.Point(5, 4);
            this.UCDXFLayer_groupBoxA10.Name = "UCDXFLayer_groupBoxA10";
            this.UCDXFLayer_groupBoxA10.Size = new System.Drawing.Size(373, 316);
            this.UCDXFLayer_groupBoxA10.TabIndex = 0;
            this.UCDXFLayer_groupBoxA10.TabStop = false;
            this.UCDXFLayer_groupBoxA10.Text = "A10";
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
            // UCDXFLayer_buttonB10
            // 
            this.UCDXFLayer_buttonB10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFLayer_buttonB10.Location = new System.Drawing.Point(385, 9);
            this.UCDXFLayer_buttonB10.Name = "UCDXFLayer_buttonB10";
            this.UCDXFLayer_buttonB10.Size = new System.Drawing.Size(79, 24);
            this.UCDXFLayer_buttonB10.TabIndex = 1;
            this.UCDXFLayer_buttonB10.Text = "button1";
            this.UCDXFLayer_buttonB10.UseVisualStyleBackColor = true;
            this.UCDXFLayer_buttonB10.Click += new System.EventHandler(this.UCDXFLayer_Button_Click);
            // 
            // UCDXFLayer_buttonB20
            // 
            this.UCDXFLayer_buttonB20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFLayer_buttonB20.Location = new System.Drawing.Point(385, 39);
            this.UCDXFLayer_buttonB20.Name = "UCDXFLayer_buttonB20";
            this.UCDXFLayer_buttonB20.Size = new System.Drawing.Size(79, 24);
            this.UCDXFLayer_buttonB20.TabIndex = 2;
            this.UCDXFLayer_buttonB20.Text = "button2";
            this.UCDXFLayer_buttonB20.UseVisualStyleBackColor = true;
            this.UCDXFLayer_buttonB20.Click += new System.EventHandler(this.UCDXFLayer_Button_Click);
            // 
            // UCDXFLayer_buttonB30
            // 
            this.UCDXFLayer_buttonB30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFLayer_buttonB30.Location = new System.Drawing.Point(385, 69);
            this.UCDXFLayer_buttonB30.Name = "UCDXFLayer_buttonB30";
            this.UCDXFLayer_buttonB30.Size = new System.Drawing.Size(79, 24);
            this.UCDXFLayer_buttonB30.TabIndex = 3;
            this.UCDXFLayer_buttonB30.Text = "button3";
            this.UCDXFLayer_buttonB30.UseVisualStyleBackColor = true;
            this.UCDXFLayer_buttonB30.Click += new System.EventHandler(this.UCDXFLayer_Button_Click);
            // 
            // UCDXFLayer_buttonB40
            // 
            this.UCDXFLayer_buttonB40.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCDXFLayer_buttonB40.Location = new System.Drawing.Point(385, 99);
            this.UCDXFLayer_buttonB40.Name = "UCDXFLayer_buttonB40";
            this.UCDXFLayer_buttonB40.Size = new System.Drawing.Size(79, 24);
            this.UCDXFLayer_buttonB40.TabIndex = 4;
            this.UCDXFLayer_buttonB40.Text = "button4";
            this.UCDXFLayer_buttonB40.UseVisualStyleBackColor = true;
            this.UCDXFLayer_buttonB40.Click += new System.EventHandler(this.UCDXFLayer_Button_Click);
            // 
            // UCDXFLayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCDXFLayer_buttonB40);
            this.Controls.Add(this.UCDXFLayer_buttonB30);
            this.Controls.Add(this.UCDXFLayer_buttonB20);
            this.Controls.Add(this.UCDXFLayer_buttonB10);
            this.Controls.Add(this.UCDXFLayer_groupBoxA10);
            this.Name = "UCDXFLayer";
            this.Size = new System.Drawing.Size(467, 323);
            this.UCDXFLayer_groupBoxA10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox UCDXFLayer_groupBoxA10;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button UCDXFLayer_buttonB10;
        private System.Windows.Forms.Button UCDXFLayer_buttonB20;
        private System.Windows.Forms.Button UCDXFLayer_buttonB30;
        private System.Windows.Forms.Button UCDXFLayer_buttonB40;
    }
}
