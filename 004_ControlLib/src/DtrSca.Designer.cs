namespace ControlLib
{
    partial class DtrSca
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DtrSca_labelA10 = new System.Windows.Forms.Label();
            this.DtrSca_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.DtrSca_textBoxA60 = new DelayTextBox();
            this.DtrSca_textBoxA50 = new DelayTextBox();
            this.DtrSca_labelA50 = new System.Windows.Forms.Label();
            this.scrollingText1 = new ScrollingText();
            this.DtrSca_buttonObserveBR = new System.Windows.Forms.Button();
            this.DtrSca_labelA70 = new System.Windows.Forms.Label();
            this.DtrSca_comboBoxA70 = new DelayComboTextBox();
            this.DtrSca_labelA40 = new System.Windows.Forms.Label();
            this.DtrSca_textBoxA40 = new DelayTextBox();
            this.DtrSca_buttonObserveTL = new System.Windows.Forms.Button();
            this.DtrSca_labelA20 = new System.Windows.Forms.Label();
            this.DtrSca_buttonObserve = new System.Windows.Forms.Button();
            this.DtrSca_textBoxA20 = new DelayTextBox();
            this.DtrSca_labelA30 = new System.Windows.Forms.Label();
            this.DtrSca_textBoxA30 = new DelayTextBox();
            this.DtrSca_textBoxA10 = new DelayTextBox();
            this.DtrSca_groupBoxA10.SuspendLayout();
            this.SuspendLayout();
            // 
            // DtrSca_labelA10
            // 
            this.DtrSca_labelA10.AutoSize = true;
            this.DtrSca_labelA10.Location = new System.Drawing.Point(42, 21);
            this.DtrSca_labelA10.Name = "DtrSca_labelA10";
            this.DtrSca_labelA10.Size = new System.Drawing.Size(26, 13);
            this.DtrSca_labelA10.TabIndex = 0;
            this.DtrSca_labelA10.Text = "A10";
            // 
            // DtrSca_groupBoxA10
            // 
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_textBoxA60);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_textBoxA50);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_labelA50);
            this.DtrSca_groupBoxA10.Controls.Add(this.scrollingText1);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_buttonObserveBR);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_labelA70);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_comboBoxA70);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_labelA40);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_textBoxA40);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_buttonObserveTL);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_labelA20);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_buttonObserve);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_textBoxA20);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_labelA30);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_textBoxA30);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_labelA10);
            this.DtrSca_groupBoxA10.Controls.Add(this.DtrSca_textBoxA10);
            this.DtrSca_groupBoxA10.Location = new System.Drawing.Point(4, -1);
            this.DtrSca_groupBoxA10.Name = "DtrSca_groupBoxA10";
            this.DtrSca_groupBoxA10.Size = new System.Drawing.Size(268, 230);
            this.DtrSca_groupBoxA10.TabIndex = 0;
            this.DtrSca_groupBoxA10.TabStop = false;
            this.DtrSca_groupBoxA10.Text = "A10";
            // 
            // DtrSca_textBoxA60
            // 
            this.DtrSca_textBoxA60.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSca_textBoxA60.HideOnEnter = false;
            this.DtrSca_textBoxA60.Location = new System.Drawing.Point(203, 67);
            this.DtrSca_textBoxA60.Name = "DtrSca_textBoxA60";
            this.DtrSca_textBoxA60.Size = new System.Drawing.Size(57, 20);
            this.DtrSca_textBoxA60.TabIndex = 5;
            this.DtrSca_textBoxA60.UpperCase = false;
            // 
            // DtrSca_textBoxA50
            // 
            this.DtrSca_textBoxA50.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSca_textBoxA50.HideOnEnter = false;
            this.DtrSca_textBoxA50.Location = new System.Drawing.Point(108, 67);
            this.DtrSca_textBoxA50.Name = "DtrSca_textBoxA50";
            this.DtrSca_textBoxA50.Size = new System.Drawing.Size(57, 20);
            this.DtrSca_textBoxA50.TabIndex = 4;
            this.DtrSca_textBoxA50.UpperCase = false;
            // 
            // DtrSca_labelA50
            // 
            this.DtrSca_labelA50.AutoSize = true;
            this.DtrSca_labelA50.Location = new System.Drawing.Point(6, 70);
            this.DtrSca_labelA50.Name = "DtrSca_labelA50";
            this.DtrSca_labelA50.Size = new System.Drawing.Size(26, 13);
            this.DtrSca_labelA50.TabIndex = 11;
            this.DtrSca_labelA50.Text = "A10";
            // 
            // scrollingText1
            // 
            this.scrollingText1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scrollingText1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.scrollingText1.BorderColor = System.Drawing.Color.Transparent;
            this.scrollingText1.Cursor = System.Windows.Forms.Cursors.Default;
            this.scrollingText1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scrollingText1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.scrollingText1.ForegroundBrush = null;
            this.scrollingText1.Location = new System.Drawing.Point(8, 120);
            this.scrollingText1.Name = "scrollingText1";
            this.scrollingText1.ScrollDirection = ScrollDirection.RightToLeft;
            this.scrollingText1.ScrollText = "Text to scroll";
            this.scrollingText1.ShowBorder = false;
            this.scrollingText1.Size = new System.Drawing.Size(252, 30);
            this.scrollingText1.StopScrollOnMouseOver = true;
            this.scrollingText1.TabStop = false;
            this.scrollingText1.Text = "scrollingText1";
            this.scrollingText1.TextScrollDistance = 2;
            this.scrollingText1.TextScrollSpeed = 25;
            this.scrollingText1.VerticleTextPosition = VerticleTextPosition.Center;
            // 
            // DtrSca_buttonObserveBR
            // 
            this.DtrSca_buttonObserveBR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrSca_buttonObserveBR.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrSca_buttonObserveBR.Location = new System.Drawing.Point(135, 193);
            this.DtrSca_buttonObserveBR.Name = "DtrSca_buttonObserveBR";
            this.DtrSca_buttonObserveBR.Size = new System.Drawing.Size(125, 32);
            this.DtrSca_buttonObserveBR.TabIndex = 9;
            this.DtrSca_buttonObserveBR.Text = "New Bearing";
            this.DtrSca_buttonObserveBR.UseVisualStyleBackColor = true;
            this.DtrSca_buttonObserveBR.Click += new System.EventHandler(this.DtrSca_Button_Click);
            // 
            // DtrSca_labelA70
            // 
            this.DtrSca_labelA70.AutoSize = true;
            this.DtrSca_labelA70.Location = new System.Drawing.Point(5, 97);
            this.DtrSca_labelA70.Name = "DtrSca_labelA70";
            this.DtrSca_labelA70.Size = new System.Drawing.Size(26, 13);
            this.DtrSca_labelA70.TabIndex = 10;
            this.DtrSca_labelA70.Text = "A10";
            // 
            // DtrSca_comboBoxA70
            // 
            this.DtrSca_comboBoxA70.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSca_comboBoxA70.HideOnEnter = false;
            this.DtrSca_comboBoxA70.Location = new System.Drawing.Point(108, 93);
            this.DtrSca_comboBoxA70.Name = "DtrSca_comboBoxA70";
            this.DtrSca_comboBoxA70.Size = new System.Drawing.Size(152, 21);
            this.DtrSca_comboBoxA70.Sorted = true;
            this.DtrSca_comboBoxA70.TabIndex = 6;
            this.DtrSca_comboBoxA70.UpperCase = true;
            // 
            // DtrSca_labelA40
            // 
            this.DtrSca_labelA40.AutoSize = true;
            this.DtrSca_labelA40.Location = new System.Drawing.Point(5, 44);
            this.DtrSca_labelA40.Name = "DtrSca_labelA40";
            this.DtrSca_labelA40.Size = new System.Drawing.Size(26, 13);
            this.DtrSca_labelA40.TabIndex = 8;
            this.DtrSca_labelA40.Text = "A10";
            // 
            // DtrSca_textBoxA40
            // 
            this.DtrSca_textBoxA40.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSca_textBoxA40.HideOnEnter = false;
            this.DtrSca_textBoxA40.Location = new System.Drawing.Point(45, 67);
            this.DtrSca_textBoxA40.Name = "DtrSca_textBoxA40";
            this.DtrSca_textBoxA40.Size = new System.Drawing.Size(57, 20);
            this.DtrSca_textBoxA40.TabIndex = 3;
            this.DtrSca_textBoxA40.UpperCase = false;
            // 
            // DtrSca_buttonObserveTL
            // 
            this.DtrSca_buttonObserveTL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrSca_buttonObserveTL.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrSca_buttonObserveTL.Location = new System.Drawing.Point(8, 193);
            this.DtrSca_buttonObserveTL.Name = "DtrSca_buttonObserveTL";
            this.DtrSca_buttonObserveTL.Size = new System.Drawing.Size(125, 32);
            this.DtrSca_buttonObserveTL.TabIndex = 8;
            this.DtrSca_buttonObserveTL.Text = "New Distance";
            this.DtrSca_buttonObserveTL.UseVisualStyleBackColor = true;
            this.DtrSca_buttonObserveTL.Click += new System.EventHandler(this.DtrSca_Button_Click);
            // 
            // DtrSca_labelA20
            // 
            this.DtrSca_labelA20.AutoSize = true;
            this.DtrSca_labelA20.Location = new System.Drawing.Point(107, 21);
            this.DtrSca_labelA20.Name = "DtrSca_labelA20";
            this.DtrSca_labelA20.Size = new System.Drawing.Size(26, 13);
            this.DtrSca_labelA20.TabIndex = 5;
            this.DtrSca_labelA20.Text = "A10";
            // 
            // DtrSca_buttonObserve
            // 
            this.DtrSca_buttonObserve.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DtrSca_buttonObserve.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrSca_buttonObserve.Location = new System.Drawing.Point(8, 159);
            this.DtrSca_buttonObserve.Name = "DtrSca_buttonObserve";
            this.DtrSca_buttonObserve.Size = new System.Drawing.Size(253, 32);
            this.DtrSca_buttonObserve.TabIndex = 7;
            this.DtrSca_buttonObserve.Text = "Observe";
            this.DtrSca_buttonObserve.UseVisualStyleBackColor = true;
            this.DtrSca_buttonObserve.Click += new System.EventHandler(this.DtrSca_Button_Click);
            // 
            // DtrSca_textBoxA20
            // 
            this.DtrSca_textBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSca_textBoxA20.HideOnEnter = false;
            this.DtrSca_textBoxA20.Location = new System.Drawing.Point(108, 41);
            this.DtrSca_textBoxA20.Name = "DtrSca_textBoxA20";
            this.DtrSca_textBoxA20.Size = new System.Drawing.Size(57, 20);
            this.DtrSca_textBoxA20.TabIndex = 1;
            this.DtrSca_textBoxA20.UpperCase = false;
            // 
            // DtrSca_labelA30
            // 
            this.DtrSca_labelA30.AutoSize = true;
            this.DtrSca_labelA30.Location = new System.Drawing.Point(200, 21);
            this.DtrSca_labelA30.Name = "DtrSca_labelA30";
            this.DtrSca_labelA30.Size = new System.Drawing.Size(26, 13);
            this.DtrSca_labelA30.TabIndex = 3;
            this.DtrSca_labelA30.Text = "A10";
            // 
            // DtrSca_textBoxA30
            // 
            this.DtrSca_textBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSca_textBoxA30.HideOnEnter = false;
            this.DtrSca_textBoxA30.Location = new System.Drawing.Point(203, 41);
            this.DtrSca_textBoxA30.Name = "DtrSca_textBoxA30";
            this.DtrSca_textBoxA30.Size = new System.Drawing.Size(57, 20);
            this.DtrSca_textBoxA30.TabIndex = 2;
            this.DtrSca_textBoxA30.UpperCase = false;
            // 
            // DtrSca_textBoxA10
            // 
            this.DtrSca_textBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSca_textBoxA10.HideOnEnter = false;
            this.DtrSca_textBoxA10.Location = new System.Drawing.Point(45, 41);
            this.DtrSca_textBoxA10.Name = "DtrSca_textBoxA10";
            this.DtrSca_textBoxA10.Size = new System.Drawing.Size(57, 20);
            this.DtrSca_textBoxA10.TabIndex = 0;
            this.DtrSca_textBoxA10.UpperCase = false;
            // 
            // DtrSca
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.DtrSca_groupBoxA10);
            this.Name = "DtrSca";
            this.Size = new System.Drawing.Size(275, 232);
            this.DtrSca_groupBoxA10.ResumeLayout(false);
            this.DtrSca_groupBoxA10.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DelayTextBox DtrSca_textBoxA10;
        private System.Windows.Forms.Label DtrSca_labelA10;
        private System.Windows.Forms.GroupBox DtrSca_groupBoxA10;
        private System.Windows.Forms.Label DtrSca_labelA30;
        private DelayTextBox DtrSca_textBoxA30;
        private System.Windows.Forms.Label DtrSca_labelA20;
        private DelayTextBox DtrSca_textBoxA20;
        private System.Windows.Forms.Button DtrSca_buttonObserve;
        private System.Windows.Forms.Button DtrSca_buttonObserveTL;
        private System.Windows.Forms.Label DtrSca_labelA70;
        private DelayComboTextBox DtrSca_comboBoxA70;
        private System.Windows.Forms.Label DtrSca_labelA40;
        private DelayTextBox DtrSca_textBoxA40;
        private System.Windows.Forms.Button DtrSca_buttonObserveBR;
        private ScrollingText scrollingText1;
        private System.Windows.Forms.Label DtrSca_labelA50;
        private DelayTextBox DtrSca_textBoxA60;
        private DelayTextBox DtrSca_textBoxA50;
    }
}
