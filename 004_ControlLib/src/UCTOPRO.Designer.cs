namespace ControlLib
{
    partial class UCTOPRO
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
            this.UCTOPRO_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.UCTOPRO_buttonB10 = new System.Windows.Forms.Button();
            this.UCTOPRO_buttonB20 = new System.Windows.Forms.Button();
            this.UCTOPRO_buttonB30 = new System.Windows.Forms.Button();
            this.UCTOPRO_buttonB40 = new System.Windows.Forms.Button();
            this.UCTOPRO_buttonB50 = new System.Windows.Forms.Button();
            this.UCTOPRO_buttonB60 = new System.Windows.Forms.Button();
            this.UCTOPRO_buttonB70 = new System.Windows.Forms.Button();
            this.UCTOPRO_groupBoxA10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // UCTOPRO_groupBoxA10
            // 
            this.UCTOPRO_groupBoxA10.Controls.Add(this.dataGridView1);
            this.UCTOPRO_groupBoxA10.Location = new System.Drawing.Point(5, 4);
            this.UCTOPRO_groupBoxA10.Name = "UCTOPRO_groupBoxA10";
            this.UCTOPRO_groupBoxA10.Size = new System.Drawing.Size(520, 316);
            this.UCTOPRO_groupBoxA10.TabIndex = 0;
            this.UCTOPRO_groupBoxA10.TabStop = false;
            this.UCTOPRO_groupBoxA10.Text = "A10";
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(6, 19);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(508, 286);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentDoubleClick);
            // 
            // UCTOPRO_buttonB10
            // 
            this.UCTOPRO_buttonB10.Location = new System.Drawing.Point(534, 11);
            this.UCTOPRO_buttonB10.Name = "UCTOPRO_buttonB10";
            this.UCTOPRO_buttonB10.Size = new System.Drawing.Size(75, 24);
            this.UCTOPRO_buttonB10.TabIndex = 1;
            this.UCTOPRO_buttonB10.Text = "button1";
            this.UCTOPRO_buttonB10.UseVisualStyleBackColor = true;
            this.UCTOPRO_buttonB10.Click += new System.EventHandler(this.UCTOPRO_Button_Click);
            // 
            // UCTOPRO_buttonB20
            // 
            this.UCTOPRO_buttonB20.Location = new System.Drawing.Point(534, 41);
            this.UCTOPRO_buttonB20.Name = "UCTOPRO_buttonB20";
            this.UCTOPRO_buttonB20.Size = new System.Drawing.Size(75, 24);
            this.UCTOPRO_buttonB20.TabIndex = 2;
            this.UCTOPRO_buttonB20.Text = "button2";
            this.UCTOPRO_buttonB20.UseVisualStyleBackColor = true;
            this.UCTOPRO_buttonB20.Click += new System.EventHandler(this.UCTOPRO_Button_Click);
            // 
            // UCTOPRO_buttonB30
            // 
            this.UCTOPRO_buttonB30.Location = new System.Drawing.Point(534, 71);
            this.UCTOPRO_buttonB30.Name = "UCTOPRO_buttonB30";
            this.UCTOPRO_buttonB30.Size = new System.Drawing.Size(75, 24);
            this.UCTOPRO_buttonB30.TabIndex = 3;
            this.UCTOPRO_buttonB30.Text = "button3";
            this.UCTOPRO_buttonB30.UseVisualStyleBackColor = true;
            this.UCTOPRO_buttonB30.Click += new System.EventHandler(this.UCTOPRO_Button_Click);
            // 
            // UCTOPRO_buttonB40
            // 
            this.UCTOPRO_buttonB40.Location = new System.Drawing.Point(534, 101);
            this.UCTOPRO_buttonB40.Name = "UCTOPRO_buttonB40";
            this.UCTOPRO_buttonB40.Size = new System.Drawing.Size(75, 24);
            this.UCTOPRO_buttonB40.TabIndex = 4;
            this.UCTOPRO_buttonB40.Text = "button4";
            this.UCTOPRO_buttonB40.UseVisualStyleBackColor = true;
            this.UCTOPRO_buttonB40.Click += new System.EventHandler(this.UCTOPRO_Button_Click);
            // 
            // UCTOPRO_buttonB50
            // 
            this.UCTOPRO_buttonB50.Location = new System.Drawing.Point(534, 131);
            this.UCTOPRO_buttonB50.Name = "UCTOPRO_buttonB50";
            this.UCTOPRO_buttonB50.Size = new System.Drawing.Size(75, 24);
            this.UCTOPRO_buttonB50.TabIndex = 5;
            this.UCTOPRO_buttonB50.Text = "button5";
            this.UCTOPRO_buttonB50.UseVisualStyleBackColor = true;
            this.UCTOPRO_buttonB50.Click += new System.EventHandler(this.UCTOPRO_Button_Click);
            // 
            // UCTOPRO_buttonB60
            // 
            this.UCTOPRO_buttonB60.Location = new System.Drawing.Point(534, 161);
            this.UCTOPRO_buttonB60.Name = "UCTOPRO_buttonB60";
            this.UCTOPRO_buttonB60.Size = new System.Drawing.Size(75, 24);
            this.UCTOPRO_buttonB60.TabIndex = 6;
            this.UCTOPRO_buttonB60.Text = "button6";
            this.UCTOPRO_buttonB60.UseVisualStyleBackColor = true;
            this.UCTOPRO_buttonB60.Click += new System.EventHandler(this.UCTOPRO_Button_Click);
            // 
            // UCTOPRO_buttonB70
            // 
            this.UCTOPRO_buttonB70.Location = new System.Drawing.Point(534, 191);
            this.UCTOPRO_buttonB70.Name = "UCTOPRO_buttonB70";
            this.UCTOPRO_buttonB70.Size = new System.Drawing.Size(75, 24);
            this.UCTOPRO_buttonB70.TabIndex = 7;
            this.UCTOPRO_buttonB70.Text = "button7";
            this.UCTOPRO_buttonB70.UseVisualStyleBackColor = true;
            this.UCTOPRO_buttonB70.Click += new System.EventHandler(this.UCTOPRO_Button_Click);
            // 
            // UCTOPRO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCTOPRO_buttonB70);
            this.Controls.Add(this.UCTOPRO_buttonB60);
            this.Controls.Add(this.UCTOPRO_buttonB50);
            this.Controls.Add(this.UCTOPRO_buttonB40);
            this.Controls.Add(this.UCTOPRO_buttonB30);
            this.Controls.Add(this.UCTOPRO_buttonB20);
            this.Controls.Add(this.UCTOPRO_buttonB10);
            this.Controls.Add(this.UCTOPRO_groupBoxA10);
            this.Name = "UCTOPRO";
            this.Size = new System.Drawing.Size(614, 323);
            this.UCTOPRO_groupBoxA10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox UCTOPRO_groupBoxA10;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button UCTOPRO_buttonB10;
        private System.Windows.Forms.Button UCTOPRO_buttonB20;
        private System.Windows.Forms.Button UCTOPRO_buttonB30;
        private System.Windows.Forms.Button UCTOPRO_buttonB40;
        private System.Windows.Forms.Button UCTOPRO_buttonB50;
        private System.Windows.Forms.Button UCTOPRO_buttonB60;
        private System.Windows.Forms.Button UCTOPRO_buttonB70;
    }
}
