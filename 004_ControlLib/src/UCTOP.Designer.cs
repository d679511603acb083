namespace ControlLib
{
    partial class UCTOP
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
            this.UCTOP_labelA10 = new System.Windows.Forms.Label();
            this.UCTOP_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.UCTOP_checkBoxA60 = new System.Windows.Forms.CheckBox();
            this.UCTOP_labelA50 = new System.Windows.Forms.Label();
            this.UCTOP_labelA40 = new System.Windows.Forms.Label();
            this.UCTOP_labelA30 = new System.Windows.Forms.Label();
            this.UCTOP_groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.UCTOP_labelB32 = new System.Windows.Forms.Label();
            this.UCTOP_labelB50 = new System.Windows.Forms.Label();
            this.UCTOP_labelB40 = new System.Windows.Forms.Label();
            this.UCTOP_labelB30 = new System.Windows.Forms.Label();
            this.UCTOP_labelB20 = new System.Windows.Forms.Label();
            this.UCTOP_labelB10 = new System.Windows.Forms.Label();
            this.UCTOP_groupBoxC30 = new System.Windows.Forms.GroupBox();
            this.UCTOP_checkBoxC20 = new System.Windows.Forms.CheckBox();
            this.UCTOP_checkBoxC10 = new System.Windows.Forms.CheckBox();
            this.UCTOP_labelC30 = new System.Windows.Forms.Label();
            this.UCTOP_groupBoxD40 = new System.Windows.Forms.GroupBox();
            this.UCTOP_labelD10 = new System.Windows.Forms.Label();
            this.UCTOP_labelD20 = new System.Windows.Forms.Label();
            this.UCTOP_labelD30 = new System.Windows.Forms.Label();
            this.UCTOP_textBoxD30 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxD20 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxD10 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxC30 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxB32 = new ControlLib.DelayTextBox();
            this.UCTOP_comboB30 = new ControlLib.DelayComboTextBox();
            this.UCTOP_comboB20 = new ControlLib.DelayComboTextBox();
            this.UCTOP_comboB10 = new ControlLib.DelayComboTextBox();
            this.UCTOP_textBoxB30 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxB20 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxB10 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxA50 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxA40 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxA30 = new ControlLib.DelayTextBox();
            this.UCTOP_textBoxA10 = new ControlLib.DelayTextBox();
            this.UCTOP_groupBoxA10.SuspendLayout();
            this.UCTOP_groupBoxB20.SuspendLayout();
            this.UCTOP_groupBoxC30.SuspendLayout();
            this.UCTOP_groupBoxD40.SuspendLayout();
            this.SuspendLayout();
            // 
            // UCTOP_labelA10
            // 
            this.UCTOP_labelA10.AutoSize = true;
            this.UCTOP_labelA10.Location = new System.Drawing.Point(22, 28);
            this.UCTOP_labelA10.Name = "UCTOP_labelA10";
            this.UCTOP_labelA10.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelA10.TabIndex = 0;
            this.UCTOP_labelA10.Text = "A10";
            // 
            // UCTOP_groupBoxA10
            // 
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_checkBoxA60);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_labelA50);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_textBoxA50);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_labelA40);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_textBoxA40);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_labelA30);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_textBoxA30);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_labelA10);
            this.UCTOP_groupBoxA10.Controls.Add(this.UCTOP_textBoxA10);
            this.UCTOP_groupBoxA10.Location = new System.Drawing.Point(5, 2);
            this.UCTOP_groupBoxA10.Name = "UCTOP_groupBoxA10";
            this.UCTOP_groupBoxA10.Size = new System.Drawing.Size(295, 154);
            this.UCTOP_groupBoxA10.TabIndex = 0;
            this.UCTOP_groupBoxA10.TabStop = false;
            this.UCTOP_groupBoxA10.Text = "A10";
            // 
            // UCTOP_checkBoxA60
            // 
            this.UCTOP_checkBoxA60.AutoSize = true;
            this.UCTOP_checkBoxA60.Location = new System.Drawing.Point(25, 129);
            this.UCTOP_checkBoxA60.Name = "UCTOP_checkBoxA60";
            this.UCTOP_checkBoxA60.Size = new System.Drawing.Size(45, 17);
            this.UCTOP_checkBoxA60.TabIndex = 9;
            this.UCTOP_checkBoxA60.Text = "A20";
            this.UCTOP_checkBoxA60.UseVisualStyleBackColor = true;
            // 
            // UCTOP_labelA50
            // 
            this.UCTOP_labelA50.AutoSize = true;
            this.UCTOP_labelA50.Location = new System.Drawing.Point(22, 100);
            this.UCTOP_labelA50.Name = "UCTOP_labelA50";
            this.UCTOP_labelA50.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelA50.TabIndex = 7;
            this.UCTOP_labelA50.Text = "A10";
            // 
            // UCTOP_labelA40
            // 
            this.UCTOP_labelA40.AutoSize = true;
            this.UCTOP_labelA40.Location = new System.Drawing.Point(22, 74);
            this.UCTOP_labelA40.Name = "UCTOP_labelA40";
            this.UCTOP_labelA40.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelA40.TabIndex = 5;
            this.UCTOP_labelA40.Text = "A10";
            // 
            // UCTOP_labelA30
            // 
            this.UCTOP_labelA30.AutoSize = true;
            this.UCTOP_labelA30.Location = new System.Drawing.Point(22, 51);
            this.UCTOP_labelA30.Name = "UCTOP_labelA30";
            this.UCTOP_labelA30.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelA30.TabIndex = 3;
            this.UCTOP_labelA30.Text = "A10";
            // 
            // UCTOP_groupBoxB20
            // 
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_labelB32);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_textBoxB32);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_labelB50);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_labelB40);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_comboB30);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_comboB20);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_comboB10);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_labelB30);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_textBoxB30);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_labelB20);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_textBoxB20);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_labelB10);
            this.UCTOP_groupBoxB20.Controls.Add(this.UCTOP_textBoxB10);
            this.UCTOP_groupBoxB20.Location = new System.Drawing.Point(5, 161);
            this.UCTOP_groupBoxB20.Name = "UCTOP_groupBoxB20";
            this.UCTOP_groupBoxB20.Size = new System.Drawing.Size(293, 149);
            this.UCTOP_groupBoxB20.TabIndex = 7;
            this.UCTOP_groupBoxB20.TabStop = false;
            this.UCTOP_groupBoxB20.Text = "B20";
            // 
            // UCTOP_labelB32
            // 
            this.UCTOP_labelB32.AutoSize = true;
            this.UCTOP_labelB32.Location = new System.Drawing.Point(22, 122);
            this.UCTOP_labelB32.Name = "UCTOP_labelB32";
            this.UCTOP_labelB32.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelB32.TabIndex = 16;
            this.UCTOP_labelB32.Text = "A10";
            // 
            // UCTOP_labelB50
            // 
            this.UCTOP_labelB50.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.UCTOP_labelB50.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.UCTOP_labelB50.Location = new System.Drawing.Point(141, 17);
            this.UCTOP_labelB50.Name = "UCTOP_labelB50";
            this.UCTOP_labelB50.Size = new System.Drawing.Size(144, 17);
            this.UCTOP_labelB50.TabIndex = 14;
            this.UCTOP_labelB50.Text = "B10";
            this.UCTOP_labelB50.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UCTOP_labelB40
            // 
            this.UCTOP_labelB40.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.UCTOP_labelB40.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.UCTOP_labelB40.Location = new System.Drawing.Point(87, 17);
            this.UCTOP_labelB40.Name = "UCTOP_labelB40";
            this.UCTOP_labelB40.Size = new System.Drawing.Size(48, 17);
            this.UCTOP_labelB40.TabIndex = 13;
            this.UCTOP_labelB40.Text = "B10";
            this.UCTOP_labelB40.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UCTOP_labelB30
            // 
            this.UCTOP_labelB30.AutoSize = true;
            this.UCTOP_labelB30.Location = new System.Drawing.Point(22, 96);
            this.UCTOP_labelB30.Name = "UCTOP_labelB30";
            this.UCTOP_labelB30.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelB30.TabIndex = 8;
            this.UCTOP_labelB30.Text = "B30";
            // 
            // UCTOP_labelB20
            // 
            this.UCTOP_labelB20.AutoSize = true;
            this.UCTOP_labelB20.Location = new System.Drawing.Point(22, 70);
            this.UCTOP_labelB20.Name = "UCTOP_labelB20";
            this.UCTOP_labelB20.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelB20.TabIndex = 6;
            this.UCTOP_labelB20.Text = "B20";
            // 
            // UCTOP_labelB10
            // 
            this.UCTOP_labelB10.AutoSize = true;
            this.UCTOP_labelB10.Location = new System.Drawing.Point(22, 44);
            this.UCTOP_labelB10.Name = "UCTOP_labelB10";
            this.UCTOP_labelB10.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelB10.TabIndex = 4;
            this.UCTOP_labelB10.Text = "B10";
            // 
            // UCTOP_groupBoxC30
            // 
            this.UCTOP_groupBoxC30.Controls.Add(this.UCTOP_checkBoxC20);
            this.UCTOP_groupBoxC30.Controls.Add(this.UCTOP_checkBoxC10);
            this.UCTOP_groupBoxC30.Controls.Add(this.UCTOP_labelC30);
            this.UCTOP_groupBoxC30.Controls.Add(this.UCTOP_textBoxC30);
            this.UCTOP_groupBoxC30.Location = new System.Drawing.Point(318, 3);
            this.UCTOP_groupBoxC30.Name = "UCTOP_groupBoxC30";
            this.UCTOP_groupBoxC30.Size = new System.Drawing.Size(293, 153);
            this.UCTOP_groupBoxC30.TabIndex = 10;
            this.UCTOP_groupBoxC30.TabStop = false;
            this.UCTOP_groupBoxC30.Text = "C30";
            // 
            // UCTOP_checkBoxC20
            // 
            this.UCTOP_checkBoxC20.AutoSize = true;
            this.UCTOP_checkBoxC20.Location = new System.Drawing.Point(25, 50);
            this.UCTOP_checkBoxC20.Name = "UCTOP_checkBoxC20";
            this.UCTOP_checkBoxC20.Size = new System.Drawing.Size(45, 17);
            this.UCTOP_checkBoxC20.TabIndex = 11;
            this.UCTOP_checkBoxC20.Text = "A20";
            this.UCTOP_checkBoxC20.UseVisualStyleBackColor = true;
            // 
            // UCTOP_checkBoxC10
            // 
            this.UCTOP_checkBoxC10.AutoSize = true;
            this.UCTOP_checkBoxC10.Location = new System.Drawing.Point(25, 27);
            this.UCTOP_checkBoxC10.Name = "UCTOP_checkBoxC10";
            this.UCTOP_checkBoxC10.Size = new System.Drawing.Size(45, 17);
            this.UCTOP_checkBoxC10.TabIndex = 10;
            this.UCTOP_checkBoxC10.Text = "A20";
            this.UCTOP_checkBoxC10.UseVisualStyleBackColor = true;
            // 
            // UCTOP_labelC30
            // 
            this.UCTOP_labelC30.AutoSize = true;
            this.UCTOP_labelC30.Location = new System.Drawing.Point(22, 77);
            this.UCTOP_labelC30.Name = "UCTOP_labelC30";
            this.UCTOP_labelC30.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelC30.TabIndex = 8;
            this.UCTOP_labelC30.Text = "B30";
            // 
            // UCTOP_groupBoxD40
            // 
            this.UCTOP_groupBoxD40.Controls.Add(this.UCTOP_textBoxD30);
            this.UCTOP_groupBoxD40.Controls.Add(this.UCTOP_textBoxD20);
            this.UCTOP_groupBoxD40.Controls.Add(this.UCTOP_labelD30);
            this.UCTOP_groupBoxD40.Controls.Add(this.UCTOP_labelD20);
            this.UCTOP_groupBoxD40.Controls.Add(this.UCTOP_labelD10);
            this.UCTOP_groupBoxD40.Controls.Add(this.UCTOP_textBoxD10);
            this.UCTOP_groupBoxD40.Location = new System.Drawing.Point(318, 167);
            this.UCTOP_groupBoxD40.Name = "UCTOP_groupBoxD40";
            this.UCTOP_groupBoxD40.Size = new System.Drawing.Size(293, 143);
            this.UCTOP_groupBoxD40.TabIndex = 12;
            this.UCTOP_groupBoxD40.TabStop = false;
            this.UCTOP_groupBoxD40.Text = "C30";
            // 
            // UCTOP_labelD10
            // 
            this.UCTOP_labelD10.AutoSize = true;
            this.UCTOP_labelD10.Location = new System.Drawing.Point(22, 24);
            this.UCTOP_labelD10.Name = "UCTOP_labelD10";
            this.UCTOP_labelD10.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelD10.TabIndex = 8;
            this.UCTOP_labelD10.Text = "B30";
            // 
            // UCTOP_labelD20
            // 
            this.UCTOP_labelD20.AutoSize = true;
            this.UCTOP_labelD20.Location = new System.Drawing.Point(22, 50);
            this.UCTOP_labelD20.Name = "UCTOP_labelD20";
            this.UCTOP_labelD20.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelD20.TabIndex = 10;
            this.UCTOP_labelD20.Text = "B30";
            // 
            // UCTOP_labelD30
            // 
            this.UCTOP_labelD30.AutoSize = true;
            this.UCTOP_labelD30.Location = new System.Drawing.Point(22, 76);
            this.UCTOP_labelD30.Name = "UCTOP_labelD30";
            this.UCTOP_labelD30.Size = new System.Drawing.Size(26, 13);
            this.UCTOP_labelD30.TabIndex = 11;
            this.UCTOP_labelD30.Text = "B30";
            // 
            // UCTOP_textBoxD30
            // 
            this.UCTOP_textBoxD30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxD30.HideOnEnter = false;
            this.UCTOP_textBoxD30.Location = new System.Drawing.Point(115, 75);
            this.UCTOP_textBoxD30.Name = "UCTOP_textBoxD30";
            this.UCTOP_textBoxD30.Size = new System.Drawing.Size(157, 20);
            this.UCTOP_textBoxD30.TabIndex = 13;
            this.UCTOP_textBoxD30.UpperCase = false;
            // 
            // UCTOP_textBoxD20
            // 
            this.UCTOP_textBoxD20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxD20.HideOnEnter = false;
            this.UCTOP_textBoxD20.Location = new System.Drawing.Point(115, 45);
            this.UCTOP_textBoxD20.Name = "UCTOP_textBoxD20";
            this.UCTOP_textBoxD20.Size = new System.Drawing.Size(157, 20);
            this.UCTOP_textBoxD20.TabIndex = 12;
            this.UCTOP_textBoxD20.UpperCase = false;
            // 
            // UCTOP_textBoxD10
            // 
            this.UCTOP_textBoxD10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxD10.HideOnEnter = false;
            this.UCTOP_textBoxD10.Location = new System.Drawing.Point(115, 16);
            this.UCTOP_textBoxD10.Name = "UCTOP_textBoxD10";
            this.UCTOP_textBoxD10.Size = new System.Drawing.Size(157, 20);
            this.UCTOP_textBoxD10.TabIndex = 9;
            this.UCTOP_textBoxD10.UpperCase = false;
            // 
            // UCTOP_textBoxC30
            // 
            this.UCTOP_textBoxC30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxC30.HideOnEnter = false;
            this.UCTOP_textBoxC30.Location = new System.Drawing.Point(165, 77);
            this.UCTOP_textBoxC30.Name = "UCTOP_textBoxC30";
            this.UCTOP_textBoxC30.Size = new System.Drawing.Size(107, 20);
            this.UCTOP_textBoxC30.TabIndex = 9;
            this.UCTOP_textBoxC30.UpperCase = false;
            // 
            // UCTOP_textBoxB32
            // 
            this.UCTOP_textBoxB32.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxB32.HideOnEnter = false;
            this.UCTOP_textBoxB32.Location = new System.Drawing.Point(210, 119);
            this.UCTOP_textBoxB32.Name = "UCTOP_textBoxB32";
            this.UCTOP_textBoxB32.Size = new System.Drawing.Size(75, 20);
            this.UCTOP_textBoxB32.TabIndex = 15;
            this.UCTOP_textBoxB32.UpperCase = false;
            // 
            // UCTOP_comboB30
            // 
            this.UCTOP_comboB30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_comboB30.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UCTOP_comboB30.HideOnEnter = false;
            this.UCTOP_comboB30.Location = new System.Drawing.Point(141, 92);
            this.UCTOP_comboB30.Name = "UCTOP_comboB30";
            this.UCTOP_comboB30.Size = new System.Drawing.Size(144, 21);
            this.UCTOP_comboB30.TabIndex = 5;
            this.UCTOP_comboB30.TabStop = false;
            this.UCTOP_comboB30.UpperCase = false;
            // 
            // UCTOP_comboB20
            // 
            this.UCTOP_comboB20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_comboB20.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UCTOP_comboB20.HideOnEnter = false;
            this.UCTOP_comboB20.Location = new System.Drawing.Point(141, 66);
            this.UCTOP_comboB20.Name = "UCTOP_comboB20";
            this.UCTOP_comboB20.Size = new System.Drawing.Size(144, 21);
            this.UCTOP_comboB20.TabIndex = 3;
            this.UCTOP_comboB20.TabStop = false;
            this.UCTOP_comboB20.UpperCase = false;
            // 
            // UCTOP_comboB10
            // 
            this.UCTOP_comboB10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_comboB10.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UCTOP_comboB10.HideOnEnter = false;
            this.UCTOP_comboB10.Location = new System.Drawing.Point(141, 41);
            this.UCTOP_comboB10.Name = "UCTOP_comboB10";
            this.UCTOP_comboB10.Size = new System.Drawing.Size(144, 21);
            this.UCTOP_comboB10.TabIndex = 1;
            this.UCTOP_comboB10.TabStop = false;
            this.UCTOP_comboB10.UpperCase = false;
            // 
            // UCTOP_textBoxB30
            // 
            this.UCTOP_textBoxB30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxB30.HideOnEnter = false;
            this.UCTOP_textBoxB30.Location = new System.Drawing.Point(87, 93);
            this.UCTOP_textBoxB30.Name = "UCTOP_textBoxB30";
            this.UCTOP_textBoxB30.Size = new System.Drawing.Size(48, 20);
            this.UCTOP_textBoxB30.TabIndex = 4;
            this.UCTOP_textBoxB30.UpperCase = false;
            // 
            // UCTOP_textBoxB20
            // 
            this.UCTOP_textBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxB20.HideOnEnter = false;
            this.UCTOP_textBoxB20.Location = new System.Drawing.Point(87, 67);
            this.UCTOP_textBoxB20.Name = "UCTOP_textBoxB20";
            this.UCTOP_textBoxB20.Size = new System.Drawing.Size(48, 20);
            this.UCTOP_textBoxB20.TabIndex = 2;
            this.UCTOP_textBoxB20.UpperCase = false;
            // 
            // UCTOP_textBoxB10
            // 
            this.UCTOP_textBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxB10.HideOnEnter = false;
            this.UCTOP_textBoxB10.Location = new System.Drawing.Point(87, 41);
            this.UCTOP_textBoxB10.Name = "UCTOP_textBoxB10";
            this.UCTOP_textBoxB10.Size = new System.Drawing.Size(48, 20);
            this.UCTOP_textBoxB10.TabIndex = 0;
            this.UCTOP_textBoxB10.UpperCase = false;
            // 
            // UCTOP_textBoxA50
            // 
            this.UCTOP_textBoxA50.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxA50.HideOnEnter = false;
            this.UCTOP_textBoxA50.Location = new System.Drawing.Point(165, 100);
            this.UCTOP_textBoxA50.Name = "UCTOP_textBoxA50";
            this.UCTOP_textBoxA50.Size = new System.Drawing.Size(107, 20);
            this.UCTOP_textBoxA50.TabIndex = 8;
            this.UCTOP_textBoxA50.UpperCase = false;
            // 
            // UCTOP_textBoxA40
            // 
            this.UCTOP_textBoxA40.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxA40.HideOnEnter = false;
            this.UCTOP_textBoxA40.Location = new System.Drawing.Point(165, 74);
            this.UCTOP_textBoxA40.Name = "UCTOP_textBoxA40";
            this.UCTOP_textBoxA40.Size = new System.Drawing.Size(107, 20);
            this.UCTOP_textBoxA40.TabIndex = 6;
            this.UCTOP_textBoxA40.UpperCase = false;
            // 
            // UCTOP_textBoxA30
            // 
            this.UCTOP_textBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxA30.HideOnEnter = false;
            this.UCTOP_textBoxA30.Location = new System.Drawing.Point(165, 48);
            this.UCTOP_textBoxA30.Name = "UCTOP_textBoxA30";
            this.UCTOP_textBoxA30.Size = new System.Drawing.Size(107, 20);
            this.UCTOP_textBoxA30.TabIndex = 4;
            this.UCTOP_textBoxA30.UpperCase = false;
            // 
            // UCTOP_textBoxA10
            // 
            this.UCTOP_textBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOP_textBoxA10.HideOnEnter = false;
            this.UCTOP_textBoxA10.Location = new System.Drawing.Point(165, 22);
            this.UCTOP_textBoxA10.Name = "UCTOP_textBoxA10";
            this.UCTOP_textBoxA10.Size = new System.Drawing.Size(107, 20);
            this.UCTOP_textBoxA10.TabIndex = 1;
            this.UCTOP_textBoxA10.UpperCase = false;
            // 
            // UCTOP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.UCTOP_groupBoxD40);
            this.Controls.Add(this.UCTOP_groupBoxC30);
            this.Controls.Add(this.UCTOP_groupBoxB20);
            this.Controls.Add(this.UCTOP_groupBoxA10);
            this.Name = "UCTOP";
            this.Size = new System.Drawing.Size(614, 320);
            this.UCTOP_groupBoxA10.ResumeLayout(false);
            this.UCTOP_groupBoxA10.PerformLayout();
            this.UCTOP_groupBoxB20.ResumeLayout(false);
            this.UCTOP_groupBoxB20.PerformLayout();
            this.UCTOP_groupBoxC30.ResumeLayout(false);
            this.UCTOP_groupBoxC30.PerformLayout();
            this.UCTOP_groupBoxD40.ResumeLayout(false);
            this.UCTOP_groupBoxD40.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DelayTextBox UCTOP_textBoxA10;
        private System.Windows.Forms.Label UCTOP_labelA10;
        private System.Windows.Forms.GroupBox UCTOP_groupBoxA10;
        private System.Windows.Forms.GroupBox UCTOP_groupBoxB20;
        private System.Windows.Forms.Label UCTOP_labelB30;
        private DelayTextBox UCTOP_textBoxB30;
        private System.Windows.Forms.Label UCTOP_labelB20;
        private DelayTextBox UCTOP_textBoxB20;
        private System.Windows.Forms.Label UCTOP_labelB10;
        private DelayTextBox UCTOP_textBoxB10;
        private System.Windows.Forms.GroupBox UCTOP_groupBoxC30;
        private System.Windows.Forms.Label UCTOP_labelC30;
        private DelayTextBox UCTOP_textBoxC30;
        private System.Windows.Forms.CheckBox UCTOP_checkBoxC20;
        private System.Windows.Forms.CheckBox UCTOP_checkBoxC10;
        private System.Windows.Forms.Label UCTOP_labelA30;
        private DelayTextBox UCTOP_textBoxA30;
        private System.Windows.Forms.CheckBox UCTOP_checkBoxA60;
        private System.Windows.Forms.Label UCTOP_labelA50;
        private DelayTextBox UCTOP_textBoxA50;
        private System.Windows.Forms.Label UCTOP_labelA40;
        private DelayTextBox UCTOP_textBoxA40;
        private DelayComboTextBox UCTOP_comboB30;
        private DelayComboTextBox UCTOP_comboB20;
        private DelayComboTextBox UCTOP_comboB10;
        private System.Windows.Forms.Label UCTOP_labelB50;
        private System.Windows.Forms.Label UCTOP_labelB40;
        private System.Windows.Forms.Label UCTOP_labelB32;
        private DelayTextBox UCTOP_textBoxB32;
        private System.Windows.Forms.GroupBox UCTOP_groupBoxD40;
        private System.Windows.Forms.Label UCTOP_labelD10;
        private DelayTextBox UCTOP_textBoxD10;
        private System.Windows.Forms.Label UCTOP_labelD30;
        private System.Windows.Forms.Label UCTOP_labelD20;
        private DelayTextBox UCTOP_textBoxD30;
        private DelayTextBox UCTOP_textBoxD20;
    }
}
