namespace DrawToolsWindows
{
	partial class FrmViewSettings
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#region Windows Form Designer generated code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmViewSettings));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.checkBoxA40 = new System.Windows.Forms.CheckBox();
            this.checkBoxA30 = new System.Windows.Forms.CheckBox();
            this.checkBoxA20 = new System.Windows.Forms.CheckBox();
            this.checkBoxA10 = new System.Windows.Forms.CheckBox();
            this.groupBoxB10 = new System.Windows.Forms.GroupBox();
            this.checkBoxB20 = new System.Windows.Forms.CheckBox();
            this.checkBoxB10 = new System.Windows.Forms.CheckBox();
            this.groupBoxC10 = new System.Windows.Forms.GroupBox();
            this.labelC10 = new System.Windows.Forms.Label();
            this.textBoxC10 = new ControlLib.DelayTextBox();
            this.checkBoxC25 = new System.Windows.Forms.CheckBox();
            this.checkBoxC30 = new System.Windows.Forms.CheckBox();
            this.checkBoxC20 = new System.Windows.Forms.CheckBox();
            this.checkBoxC10 = new System.Windows.Forms.CheckBox();
            this.groupBoxD10 = new System.Windows.Forms.GroupBox();
            this.checkBoxD20 = new System.Windows.Forms.CheckBox();
            this.checkBoxD10 = new System.Windows.Forms.CheckBox();
            this.checkBoxD12 = new System.Windows.Forms.CheckBox();
            this.groupBoxA10.SuspendLayout();
            this.groupBoxB10.SuspendLayout();
            this.groupBoxC10.SuspendLayout();
            this.groupBoxD10.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(218, 217);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 1;
            this.buttonStore.Text = "Store";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(302, 217);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBoxA10
            // 
            this.groupBoxA10.Controls.Add(this.checkBoxA40);
            this.groupBoxA10.Controls.Add(this.checkBoxA30);
            this.groupBoxA10.Controls.Add(this.checkBoxA20);
            this.groupBoxA10.Controls.Add(this.checkBoxA10);
            this.groupBoxA10.Location = new System.Drawing.Point(4, 3);
            this.groupBoxA10.Name = "groupBoxA10";
            this.groupBoxA10.Size = new System.Drawing.Size(173, 123);
            this.groupBoxA10.TabIndex = 0;
            this.groupBoxA10.TabStop = false;
            this.groupBoxA10.Text = "group 1";
            // 
            // checkBoxA40
            // 
            this.checkBoxA40.AutoSize = true;
            this.checkBoxA40.Location = new System.Drawing.Point(22, 90);
            this.checkBoxA40.Name = "checkBoxA40";
            this.checkBoxA40.Size = new System.Drawing.Size(86, 17);
            this.checkBoxA40.TabIndex = 12;
            this.checkBoxA40.Text = "Join 2 Points";
            this.checkBoxA40.UseVisualStyleBackColor = true;
            // 
            // checkBoxA30
            // 
            this.checkBoxA30.AutoSize = true;
            this.checkBoxA30.Location = new System.Drawing.Point(22, 67);
            this.checkBoxA30.Name = "checkBoxA30";
            this.checkBoxA30.Size = new System.Drawing.Size(86, 17);
            this.checkBoxA30.TabIndex = 11;
            this.checkBoxA30.Text = "Join 2 Points";
            this.checkBoxA30.UseVisualStyleBackColor = true;
            // 
            // checkBoxA20
            // 
            this.checkBoxA20.AutoSize = true;
            this.checkBoxA20.Location = new System.Drawing.Point(22, 42);
            this.checkBoxA20.Name = "checkBoxA20";
            this.checkBoxA20.Size = new System.Drawing.Size(86, 17);
            this.checkBoxA20.TabIndex = 10;
            this.checkBoxA20.Text = "Join 2 Points";
            this.checkBoxA20.UseVisualStyleBackColor = true;
            // 
            // checkBoxA10
            // 
            this.checkBoxA10.AutoSize = true;
            this.checkBoxA10.Location = new System.Drawing.Point(22, 19);
            this.checkBoxA10.Name = "checkBoxA10";
            this.checkBoxA10.Size = new System.Drawing.Size(86, 17);
            this.checkBoxA10.TabIndex = 9;
            this.checkBoxA10.Text = "Join 2 Points";
            this.checkBoxA10.UseVisualStyleBackColor = true;
            // 
            // groupBoxB10
            // 
            this.groupBoxB10.Controls.Add(this.checkBoxB20);
            this.groupBoxB10.Controls.Add(this.checkBoxB10);
            this.groupBoxB10.Location = new System.Drawing.Point(4, 132);
            this.groupBoxB10.Name = "groupBoxB10";
            this.groupBoxB10.Size = new System.Drawing.Size(173, 77);
            this.groupBoxB10.TabIndex = 1;
            this.groupBoxB10.TabStop = false;
            this.groupBoxB10.Text = "group 2";
            // 
            // checkBoxB20
            // 
            this.checkBoxB20.AutoSize = true;
            this.checkBoxB20.Location = new System.Drawing.Point(22, 42);
            this.checkBoxB20.Name = "checkBoxB20";
            this.checkBoxB20.Size = new System.Drawing.Size(86, 17);
            this.checkBoxB20.TabIndex = 10;
            this.checkBoxB20.Text = "Join 2 Points";
            this.checkBoxB20.UseVisualStyleBackColor = true;
            // 
            // checkBoxB10
            // 
            this.checkBoxB10.AutoSize = true;
            this.checkBoxB10.Location = new System.Drawing.Point(22, 19);
            this.checkBoxB10.Name = "checkBoxB10";
            this.checkBoxB10.Size = new System.Drawing.Size(86, 17);
            this.checkBoxB10.TabIndex = 9;
            this.checkBoxB10.Text = "Join 2 Points";
            this.checkBoxB10.UseVisualStyleBackColor = true;
            // 
            // groupBoxC10
            // 
            this.groupBoxC10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxC10.Controls.Add(this.labelC10);
            this.groupBoxC10.Controls.Add(this.textBoxC10);
            this.groupBoxC10.Controls.Add(this.checkBoxC25);
            this.groupBoxC10.Controls.Add(this.checkBoxC30);
            this.groupBoxC10.Controls.Add(this.checkBoxC20);
            this.groupBoxC10.Controls.Add(this.checkBoxC10);
            this.groupBoxC10.Location = new System.Drawing.Point(191, 3);
            this.groupBoxC10.Name = "groupBoxC10";
            this.groupBoxC10.Size = new System.Drawing.Size(185, 123);
            this.groupBoxC10.TabIndex = 2;
            this.groupBoxC10.TabStop = false;
            this.groupBoxC10.Text = "group 2";
            // 
            // labelC10
            // 
            this.labelC10.AutoSize = true;
            this.labelC10.Location = new System.Drawing.Point(8, 97);
            this.labelC10.Name = "labelC10";
            this.labelC10.Size = new System.Drawing.Size(74, 13);
            this.labelC10.TabIndex = 13;
            this.labelC10.Text = "New Distance";
            // 
            // textBoxC10
            // 
            this.textBoxC10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxC10.HideOnEnter = false;
            this.textBoxC10.Location = new System.Drawing.Point(98, 90);
            this.textBoxC10.Name = "textBoxC10";
            this.textBoxC10.Size = new System.Drawing.Size(71, 20);
            this.textBoxC10.TabIndex = 7;
            this.textBoxC10.UpperCase = false;
            // 
            // checkBoxC25
            // 
            this.checkBoxC25.AutoSize = true;
            this.checkBoxC25.Location = new System.Drawing.Point(96, 42);
            this.checkBoxC25.Name = "checkBoxC25";
            this.checkBoxC25.Size = new System.Drawing.Size(50, 17);
            this.checkBoxC25.TabIndex = 2;
            this.checkBoxC25.Text = "Lock";
            this.checkBoxC25.UseVisualStyleBackColor = true;
            // 
            // checkBoxC30
            // 
            this.checkBoxC30.AutoSize = true;
            this.checkBoxC30.Location = new System.Drawing.Point(22, 65);
            this.checkBoxC30.Name = "checkBoxC30";
            this.checkBoxC30.Size = new System.Drawing.Size(86, 17);
            this.checkBoxC30.TabIndex = 3;
            this.checkBoxC30.Text = "Join 2 Points";
            this.checkBoxC30.UseVisualStyleBackColor = true;
            // 
            // checkBoxC20
            // 
            this.checkBoxC20.AutoSize = true;
            this.checkBoxC20.Location = new System.Drawing.Point(22, 42);
            this.checkBoxC20.Name = "checkBoxC20";
            this.checkBoxC20.Size = new System.Drawing.Size(60, 17);
            this.checkBoxC20.TabIndex = 1;
            this.checkBoxC20.Text = "Images";
            this.checkBoxC20.UseVisualStyleBackColor = true;
            // 
            // checkBoxC10
            // 
            this.checkBoxC10.AutoSize = true;
            this.checkBoxC10.Location = new System.Drawing.Point(22, 19);
            this.checkBoxC10.Name = "checkBoxC10";
            this.checkBoxC10.Size = new System.Drawing.Size(86, 17);
            this.checkBoxC10.TabIndex = 0;
            this.checkBoxC10.Text = "Join 2 Points";
            this.checkBoxC10.UseVisualStyleBackColor = true;
            // 
            // groupBoxD10
            // 
            this.groupBoxD10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxD10.Controls.Add(this.checkBoxD12);
            this.groupBoxD10.Controls.Add(this.checkBoxD20);
            this.groupBoxD10.Controls.Add(this.checkBoxD10);
            this.groupBoxD10.Location = new System.Drawing.Point(191, 132);
            this.groupBoxD10.Name = "groupBoxD10";
            this.groupBoxD10.Size = new System.Drawing.Size(185, 77);
            this.groupBoxD10.TabIndex = 3;
            this.groupBoxD10.TabStop = false;
            this.groupBoxD10.Text = "group 2";
            // 
            // checkBoxD20
            // 
            this.checkBoxD20.AutoSize = true;
            this.checkBoxD20.Location = new System.Drawing.Point(22, 42);
            this.checkBoxD20.Name = "checkBoxD20";
            this.checkBoxD20.Size = new System.Drawing.Size(86, 17);
            this.checkBoxD20.TabIndex = 10;
            this.checkBoxD20.Text = "Join 2 Points";
            this.checkBoxD20.UseVisualStyleBackColor = true;
            // 
            // checkBoxD10
            // 
            this.checkBoxD10.AutoSize = true;
            this.checkBoxD10.Location = new System.Drawing.Point(22, 19);
            this.checkBoxD10.Name = "checkBoxD10";
            this.checkBoxD10.Size = new System.Drawing.Size(86, 17);
            this.checkBoxD10.TabIndex = 9;
            this.checkBoxD10.Text = "Join 2 Points";
            this.checkBoxD10.UseVisualStyleBackColor = true;
            // 
            // checkBoxD12
            // 
            this.checkBoxD12.AutoSize = true;
            this.checkBoxD12.Location = new System.Drawing.Point(109, 19);
            this.checkBoxD12.Name = "checkBoxD12";
            this.checkBoxD12.Size = new System.Drawing.Size(62, 17);
            this.checkBoxD12.TabIndex = 11;
            this.checkBoxD12.Text = "Smooth";
            this.checkBoxD12.UseVisualStyleBackColor = true;
            // 
            // FrmViewSettings
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(388, 248);
            this.Controls.Add(this.groupBoxD10);
            this.Controls.Add(this.groupBoxC10);
            this.Controls.Add(this.groupBoxB10);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBoxA10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmViewSettings";
            this.ShowInTaskbar = false;
            this.Text = "View Settings";
            this.groupBoxA10.ResumeLayout(false);
            this.groupBoxA10.PerformLayout();
            this.groupBoxB10.ResumeLayout(false);
            this.groupBoxB10.PerformLayout();
            this.groupBoxC10.ResumeLayout(false);
            this.groupBoxC10.PerformLayout();
            this.groupBoxD10.ResumeLayout(false);
            this.groupBoxD10.PerformLayout();
            this.ResumeLayout(false);

		}
		private System.Windows.Forms.Button buttonStore;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBoxA10;
		private System.Windows.Forms.CheckBox checkBoxA10;
		private System.Windows.Forms.GroupBox groupBoxB10;
		private System.Windows.Forms.CheckBox checkBoxB10;
		private System.Windows.Forms.GroupBox groupBoxC10;
		private System.Windows.Forms.CheckBox checkBoxC10;
		private System.Windows.Forms.GroupBox groupBoxD10;
		private System.Windows.Forms.CheckBox checkBoxD10;
		private System.Windows.Forms.CheckBox checkBoxA30;
		private System.Windows.Forms.CheckBox checkBoxA20;
		private System.Windows.Forms.CheckBox checkBoxA40;
		private System.Windows.Forms.CheckBox checkBoxB20;
		private System.Windows.Forms.CheckBox checkBoxC30;
		private System.Windows.Forms.CheckBox checkBoxC20;
		private System.Windows.Forms.CheckBox checkBoxD20;
		private System.Windows.Forms.CheckBox checkBoxC25;
		private ControlLib.DelayTextBox textBoxC10;
		private System.Windows.Forms.Label labelC10;
		private System.Windows.Forms.CheckBox checkBoxD12;
		#endregion
	}
}
