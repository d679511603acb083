namespace ControlLib
{
    partial class UCTOC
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
            this.UCTOC_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.UCTOC_buttonA30 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxA30 = new DelayTextBox();
            this.UCTOC_buttonA10 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxA10 = new DelayTextBox();
            this.UCTOC_buttonA20 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxA20 = new DelayTextBox();
            this.UCTOC_groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.UCTOC_tabPageSurfaces = new System.Windows.Forms.TabControl();
            this.UCTOC_tabPageNS = new System.Windows.Forms.TabPage();
            this.UCTOC_buttonB30 = new System.Windows.Forms.Button();
            this.UCTOC_buttonB20 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxB20 = new DelayTextBox();
            this.UCTOC_textBoxB30 = new DelayTextBox();
            this.UCTOC_textBoxB10 = new DelayTextBox();
            this.UCTOC_buttonB10 = new System.Windows.Forms.Button();
            this.UCTOC_tabPageDS = new System.Windows.Forms.TabPage();
            this.UCTOC_buttonB60 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxB60 = new DelayTextBox();
            this.UCTOC_buttonB40 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxB40 = new DelayTextBox();
            this.UCTOC_buttonB50 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxB50 = new DelayTextBox();
            this.UCTOC_groupBoxC30 = new System.Windows.Forms.GroupBox();
            this.UCTOC_textBoxC30 = new DelayTextBox();
            this.UCTOC_buttonC30 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxC10 = new DelayTextBox();
            this.UCTOC_buttonC10 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxC20 = new DelayTextBox();
            this.UCTOC_buttonC20 = new System.Windows.Forms.Button();
            this.UCTOC_groupBoxD40 = new System.Windows.Forms.GroupBox();
            this.UCTOC_labelD20 = new System.Windows.Forms.Label();
            this.UCTOC_buttonD10 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxD10 = new DelayTextBox();
            this.UCTOC_textBoxD20 = new DelayTextBox();
            this.UCTOC_groupBoxE50 = new System.Windows.Forms.GroupBox();
            this.UCTOC_textBoxE70 = new DelayTextBox();
            this.UCTOC_buttonE70 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxE20 = new DelayTextBox();
            this.UCTOC_buttonE20 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxE10 = new DelayTextBox();
            this.UCTOC_buttonE10 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxE30 = new DelayTextBox();
            this.UCTOC_buttonE30 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxE40 = new DelayTextBox();
            this.UCTOC_buttonE40 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxE50 = new DelayTextBox();
            this.UCTOC_buttonE50 = new System.Windows.Forms.Button();
            this.UCTOC_textBoxE60 = new DelayTextBox();
            this.UCTOC_buttonE60 = new System.Windows.Forms.Button();
            this.UCTOC_groupBoxA10.SuspendLayout();
            this.UCTOC_groupBoxB20.SuspendLayout();
            this.UCTOC_tabPageSurfaces.SuspendLayout();
            this.UCTOC_tabPageNS.SuspendLayout();
            this.UCTOC_tabPageDS.SuspendLayout();
            this.UCTOC_groupBoxC30.SuspendLayout();
            this.UCTOC_groupBoxD40.SuspendLayout();
            this.UCTOC_groupBoxE50.SuspendLayout();
            this.SuspendLayout();
            // 
            // UCTOC_groupBoxA10
            // 
            this.UCTOC_groupBoxA10.Controls.Add(this.UCTOC_buttonA30);
            this.UCTOC_groupBoxA10.Controls.Add(this.UCTOC_textBoxA30);
            this.UCTOC_groupBoxA10.Controls.Add(this.UCTOC_buttonA10);
            this.UCTOC_groupBoxA10.Controls.Add(this.UCTOC_textBoxA10);
            this.UCTOC_groupBoxA10.Controls.Add(this.UCTOC_buttonA20);
            this.UCTOC_groupBoxA10.Controls.Add(this.UCTOC_textBoxA20);
            this.UCTOC_groupBoxA10.Location = new System.Drawing.Point(5, 3);
            this.UCTOC_groupBoxA10.Name = "UCTOC_groupBoxA10";
            this.UCTOC_groupBoxA10.Size = new System.Drawing.Size(295, 108);
            this.UCTOC_groupBoxA10.TabIndex = 0;
            this.UCTOC_groupBoxA10.TabStop = false;
            this.UCTOC_groupBoxA10.Text = "A10";
            // 
            // UCTOC_buttonA30
            // 
            this.UCTOC_buttonA30.Location = new System.Drawing.Point(15, 74);
            this.UCTOC_buttonA30.Name = "UCTOC_buttonA30";
            this.UCTOC_buttonA30.Size = new System.Drawing.Size(138, 20);
            this.UCTOC_buttonA30.TabIndex = 4;
            this.UCTOC_buttonA30.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonA30.UseVisualStyleBackColor = true;
            this.UCTOC_buttonA30.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxA30
            // 
            this.UCTOC_textBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxA30.HideOnEnter = false;
            this.UCTOC_textBoxA30.Location = new System.Drawing.Point(171, 74);
            this.UCTOC_textBoxA30.Name = "UCTOC_textBoxA30";
            this.UCTOC_textBoxA30.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxA30.TabIndex = 5;
            this.UCTOC_textBoxA30.TabStop = false;
            this.UCTOC_textBoxA30.UpperCase = false;
            // 
            // UCTOC_buttonA10
            // 
            this.UCTOC_buttonA10.Location = new System.Drawing.Point(15, 22);
            this.UCTOC_buttonA10.Name = "UCTOC_buttonA10";
            this.UCTOC_buttonA10.Size = new System.Drawing.Size(138, 20);
            this.UCTOC_buttonA10.TabIndex = 0;
            this.UCTOC_buttonA10.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonA10.UseVisualStyleBackColor = true;
            this.UCTOC_buttonA10.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxA10
            // 
            this.UCTOC_textBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxA10.HideOnEnter = false;
            this.UCTOC_textBoxA10.Location = new System.Drawing.Point(171, 21);
            this.UCTOC_textBoxA10.Name = "UCTOC_textBoxA10";
            this.UCTOC_textBoxA10.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxA10.TabIndex = 1;
            this.UCTOC_textBoxA10.TabStop = false;
            this.UCTOC_textBoxA10.UpperCase = false;
            // 
            // UCTOC_buttonA20
            // 
            this.UCTOC_buttonA20.Location = new System.Drawing.Point(15, 48);
            this.UCTOC_buttonA20.Name = "UCTOC_buttonA20";
            this.UCTOC_buttonA20.Size = new System.Drawing.Size(138, 20);
            this.UCTOC_buttonA20.TabIndex = 2;
            this.UCTOC_buttonA20.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonA20.UseVisualStyleBackColor = true;
            this.UCTOC_buttonA20.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxA20
            // 
            this.UCTOC_textBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxA20.HideOnEnter = false;
            this.UCTOC_textBoxA20.Location = new System.Drawing.Point(171, 48);
            this.UCTOC_textBoxA20.Name = "UCTOC_textBoxA20";
            this.UCTOC_textBoxA20.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxA20.TabIndex = 3;
            this.UCTOC_textBoxA20.TabStop = false;
            this.UCTOC_textBoxA20.UpperCase = false;
            // 
            // UCTOC_groupBoxB20
            // 
            this.UCTOC_groupBoxB20.Controls.Add(this.UCTOC_tabPageSurfaces);
            this.UCTOC_groupBoxB20.Location = new System.Drawing.Point(5, 154);
            this.UCTOC_groupBoxB20.Name = "UCTOC_groupBoxB20";
            this.UCTOC_groupBoxB20.Size = new System.Drawing.Size(293, 164);
            this.UCTOC_groupBoxB20.TabIndex = 1;
            this.UCTOC_groupBoxB20.TabStop = false;
            this.UCTOC_groupBoxB20.Text = "B20";
            // 
            // UCTOC_tabPageSurfaces
            // 
            this.UCTOC_tabPageSurfaces.Controls.Add(this.UCTOC_tabPageNS);
            this.UCTOC_tabPageSurfaces.Controls.Add(this.UCTOC_tabPageDS);
            this.UCTOC_tabPageSurfaces.Location = new System.Drawing.Point(8, 18);
            this.UCTOC_tabPageSurfaces.Name = "UCTOC_tabPageSurfaces";
            this.UCTOC_tabPageSurfaces.SelectedIndex = 0;
            this.UCTOC_tabPageSurfaces.Size = new System.Drawing.Size(272, 129);
            this.UCTOC_tabPageSurfaces.TabIndex = 0;
            // 
            // UCTOC_tabPageNS
            // 
            this.UCTOC_tabPageNS.Controls.Add(this.UCTOC_buttonB30);
            this.UCTOC_tabPageNS.Controls.Add(this.UCTOC_buttonB20);
            this.UCTOC_tabPageNS.Controls.Add(this.UCTOC_textBoxB20);
            this.UCTOC_tabPageNS.Controls.Add(this.UCTOC_textBoxB30);
            this.UCTOC_tabPageNS.Controls.Add(this.UCTOC_textBoxB10);
            this.UCTOC_tabPageNS.Controls.Add(this.UCTOC_buttonB10);
            this.UCTOC_tabPageNS.Location = new System.Drawing.Point(4, 22);
            this.UCTOC_tabPageNS.Name = "UCTOC_tabPageNS";
            this.UCTOC_tabPageNS.Padding = new System.Windows.Forms.Padding(3);
            this.UCTOC_tabPageNS.Size = new System.Drawing.Size(264, 103);
            this.UCTOC_tabPageNS.TabIndex = 0;
            this.UCTOC_tabPageNS.Text = "Natural Surface";
            this.UCTOC_tabPageNS.UseVisualStyleBackColor = true;
            // 
            // UCTOC_buttonB30
            // 
            this.UCTOC_buttonB30.Location = new System.Drawing.Point(6, 68);
            this.UCTOC_buttonB30.Name = "UCTOC_buttonB30";
            this.UCTOC_buttonB30.Size = new System.Drawing.Size(126, 20);
            this.UCTOC_buttonB30.TabIndex = 4;
            this.UCTOC_buttonB30.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonB30.UseVisualStyleBackColor = true;
            this.UCTOC_buttonB30.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_buttonB20
            // 
            this.UCTOC_buttonB20.Location = new System.Drawing.Point(6, 42);
            this.UCTOC_buttonB20.Name = "UCTOC_buttonB20";
            this.UCTOC_buttonB20.Size = new System.Drawing.Size(126, 20);
            this.UCTOC_buttonB20.TabIndex = 2;
            this.UCTOC_buttonB20.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonB20.UseVisualStyleBackColor = true;
            this.UCTOC_buttonB20.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxB20
            // 
            this.UCTOC_textBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxB20.HideOnEnter = false;
            this.UCTOC_textBoxB20.Location = new System.Drawing.Point(162, 42);
            this.UCTOC_textBoxB20.Name = "UCTOC_textBoxB20";
            this.UCTOC_textBoxB20.Size = new System.Drawing.Size(92, 20);
            this.UCTOC_textBoxB20.TabIndex = 3;
            this.UCTOC_textBoxB20.TabStop = false;
            this.UCTOC_textBoxB20.UpperCase = false;
            // 
            // UCTOC_textBoxB30
            // 
            this.UCTOC_textBoxB30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxB30.HideOnEnter = false;
            this.UCTOC_textBoxB30.Location = new System.Drawing.Point(162, 68);
            this.UCTOC_textBoxB30.Name = "UCTOC_textBoxB30";
            this.UCTOC_textBoxB30.Size = new System.Drawing.Size(92, 20);
            this.UCTOC_textBoxB30.TabIndex = 5;
            this.UCTOC_textBoxB30.TabStop = false;
            this.UCTOC_textBoxB30.UpperCase = false;
            // 
            // UCTOC_textBoxB10
            // 
            this.UCTOC_textBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxB10.HideOnEnter = false;
            this.UCTOC_textBoxB10.Location = new System.Drawing.Point(162, 15);
            this.UCTOC_textBoxB10.Name = "UCTOC_textBoxB10";
            this.UCTOC_textBoxB10.Size = new System.Drawing.Size(92, 20);
            this.UCTOC_textBoxB10.TabIndex = 1;
            this.UCTOC_textBoxB10.TabStop = false;
            this.UCTOC_textBoxB10.UpperCase = false;
            // 
            // UCTOC_buttonB10
            // 
            this.UCTOC_buttonB10.Location = new System.Drawing.Point(6, 16);
            this.UCTOC_buttonB10.Name = "UCTOC_buttonB10";
            this.UCTOC_buttonB10.Size = new System.Drawing.Size(126, 20);
            this.UCTOC_buttonB10.TabIndex = 0;
            this.UCTOC_buttonB10.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonB10.UseVisualStyleBackColor = true;
            this.UCTOC_buttonB10.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_tabPageDS
            // 
            this.UCTOC_tabPageDS.Controls.Add(this.UCTOC_buttonB60);
            this.UCTOC_tabPageDS.Controls.Add(this.UCTOC_textBoxB60);
            this.UCTOC_tabPageDS.Controls.Add(this.UCTOC_buttonB40);
            this.UCTOC_tabPageDS.Controls.Add(this.UCTOC_textBoxB40);
            this.UCTOC_tabPageDS.Controls.Add(this.UCTOC_buttonB50);
            this.UCTOC_tabPageDS.Controls.Add(this.UCTOC_textBoxB50);
            this.UCTOC_tabPageDS.Location = new System.Drawing.Point(4, 22);
            this.UCTOC_tabPageDS.Name = "UCTOC_tabPageDS";
            this.UCTOC_tabPageDS.Padding = new System.Windows.Forms.Padding(3);
            this.UCTOC_tabPageDS.Size = new System.Drawing.Size(264, 103);
            this.UCTOC_tabPageDS.TabIndex = 1;
            this.UCTOC_tabPageDS.Text = "Design Surfaces";
            this.UCTOC_tabPageDS.UseVisualStyleBackColor = true;
            // 
            // UCTOC_buttonB60
            // 
            this.UCTOC_buttonB60.Location = new System.Drawing.Point(6, 68);
            this.UCTOC_buttonB60.Name = "UCTOC_buttonB60";
            this.UCTOC_buttonB60.Size = new System.Drawing.Size(126, 20);
            this.UCTOC_buttonB60.TabIndex = 10;
            this.UCTOC_buttonB60.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonB60.UseVisualStyleBackColor = true;
            this.UCTOC_buttonB60.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxB60
            // 
            this.UCTOC_textBoxB60.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxB60.HideOnEnter = false;
            this.UCTOC_textBoxB60.Location = new System.Drawing.Point(162, 68);
            this.UCTOC_textBoxB60.Name = "UCTOC_textBoxB60";
            this.UCTOC_textBoxB60.Size = new System.Drawing.Size(92, 20);
            this.UCTOC_textBoxB60.TabIndex = 11;
            this.UCTOC_textBoxB60.TabStop = false;
            this.UCTOC_textBoxB60.UpperCase = false;
            // 
            // UCTOC_buttonB40
            // 
            this.UCTOC_buttonB40.Location = new System.Drawing.Point(6, 16);
            this.UCTOC_buttonB40.Name = "UCTOC_buttonB40";
            this.UCTOC_buttonB40.Size = new System.Drawing.Size(126, 20);
            this.UCTOC_buttonB40.TabIndex = 6;
            this.UCTOC_buttonB40.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonB40.UseVisualStyleBackColor = true;
            this.UCTOC_buttonB40.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxB40
            // 
            this.UCTOC_textBoxB40.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxB40.HideOnEnter = false;
            this.UCTOC_textBoxB40.Location = new System.Drawing.Point(162, 15);
            this.UCTOC_textBoxB40.Name = "UCTOC_textBoxB40";
            this.UCTOC_textBoxB40.Size = new System.Drawing.Size(92, 20);
            this.UCTOC_textBoxB40.TabIndex = 7;
            this.UCTOC_textBoxB40.TabStop = false;
            this.UCTOC_textBoxB40.UpperCase = false;
            // 
            // UCTOC_buttonB50
            // 
            this.UCTOC_buttonB50.Location = new System.Drawing.Point(6, 42);
            this.UCTOC_buttonB50.Name = "UCTOC_buttonB50";
            this.UCTOC_buttonB50.Size = new System.Drawing.Size(126, 20);
            this.UCTOC_buttonB50.TabIndex = 8;
            this.UCTOC_buttonB50.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonB50.UseVisualStyleBackColor = true;
            this.UCTOC_buttonB50.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxB50
            // 
            this.UCTOC_textBoxB50.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxB50.HideOnEnter = false;
            this.UCTOC_textBoxB50.Location = new System.Drawing.Point(162, 42);
            this.UCTOC_textBoxB50.Name = "UCTOC_textBoxB50";
            this.UCTOC_textBoxB50.Size = new System.Drawing.Size(92, 20);
            this.UCTOC_textBoxB50.TabIndex = 9;
            this.UCTOC_textBoxB50.TabStop = false;
            this.UCTOC_textBoxB50.UpperCase = false;
            // 
            // UCTOC_groupBoxC30
            // 
            this.UCTOC_groupBoxC30.Controls.Add(this.UCTOC_textBoxC30);
            this.UCTOC_groupBoxC30.Controls.Add(this.UCTOC_buttonC30);
            this.UCTOC_groupBoxC30.Controls.Add(this.UCTOC_textBoxC10);
            this.UCTOC_groupBoxC30.Controls.Add(this.UCTOC_buttonC10);
            this.UCTOC_groupBoxC30.Controls.Add(this.UCTOC_textBoxC20);
            this.UCTOC_groupBoxC30.Controls.Add(this.UCTOC_buttonC20);
            this.UCTOC_groupBoxC30.Location = new System.Drawing.Point(318, 3);
            this.UCTOC_groupBoxC30.Name = "UCTOC_groupBoxC30";
            this.UCTOC_groupBoxC30.Size = new System.Drawing.Size(293, 108);
            this.UCTOC_groupBoxC30.TabIndex = 2;
            this.UCTOC_groupBoxC30.TabStop = false;
            this.UCTOC_groupBoxC30.Text = "C30";
            // 
            // UCTOC_textBoxC30
            // 
            this.UCTOC_textBoxC30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxC30.HideOnEnter = false;
            this.UCTOC_textBoxC30.Location = new System.Drawing.Point(172, 75);
            this.UCTOC_textBoxC30.Name = "UCTOC_textBoxC30";
            this.UCTOC_textBoxC30.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxC30.TabIndex = 5;
            this.UCTOC_textBoxC30.TabStop = false;
            this.UCTOC_textBoxC30.UpperCase = false;
            // 
            // UCTOC_buttonC30
            // 
            this.UCTOC_buttonC30.Location = new System.Drawing.Point(13, 74);
            this.UCTOC_buttonC30.Name = "UCTOC_buttonC30";
            this.UCTOC_buttonC30.Size = new System.Drawing.Size(138, 20);
            this.UCTOC_buttonC30.TabIndex = 4;
            this.UCTOC_buttonC30.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonC30.UseVisualStyleBackColor = true;
            this.UCTOC_buttonC30.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxC10
            // 
            this.UCTOC_textBoxC10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxC10.HideOnEnter = false;
            this.UCTOC_textBoxC10.Location = new System.Drawing.Point(172, 21);
            this.UCTOC_textBoxC10.Name = "UCTOC_textBoxC10";
            this.UCTOC_textBoxC10.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxC10.TabIndex = 1;
            this.UCTOC_textBoxC10.TabStop = false;
            this.UCTOC_textBoxC10.UpperCase = false;
            // 
            // UCTOC_buttonC10
            // 
            this.UCTOC_buttonC10.Location = new System.Drawing.Point(13, 22);
            this.UCTOC_buttonC10.Name = "UCTOC_buttonC10";
            this.UCTOC_buttonC10.Size = new System.Drawing.Size(138, 20);
            this.UCTOC_buttonC10.TabIndex = 0;
            this.UCTOC_buttonC10.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonC10.UseVisualStyleBackColor = true;
            this.UCTOC_buttonC10.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxC20
            // 
            this.UCTOC_textBoxC20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxC20.HideOnEnter = false;
            this.UCTOC_textBoxC20.Location = new System.Drawing.Point(172, 49);
            this.UCTOC_textBoxC20.Name = "UCTOC_textBoxC20";
            this.UCTOC_textBoxC20.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxC20.TabIndex = 3;
            this.UCTOC_textBoxC20.TabStop = false;
            this.UCTOC_textBoxC20.UpperCase = false;
            // 
            // UCTOC_buttonC20
            // 
            this.UCTOC_buttonC20.Location = new System.Drawing.Point(13, 48);
            this.UCTOC_buttonC20.Name = "UCTOC_buttonC20";
            this.UCTOC_buttonC20.Size = new System.Drawing.Size(138, 20);
            this.UCTOC_buttonC20.TabIndex = 2;
            this.UCTOC_buttonC20.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonC20.UseVisualStyleBackColor = true;
            this.UCTOC_buttonC20.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_groupBoxD40
            // 
            this.UCTOC_groupBoxD40.Controls.Add(this.UCTOC_labelD20);
            this.UCTOC_groupBoxD40.Controls.Add(this.UCTOC_buttonD10);
            this.UCTOC_groupBoxD40.Controls.Add(this.UCTOC_textBoxD10);
            this.UCTOC_groupBoxD40.Controls.Add(this.UCTOC_textBoxD20);
            this.UCTOC_groupBoxD40.Location = new System.Drawing.Point(318, 252);
            this.UCTOC_groupBoxD40.Name = "UCTOC_groupBoxD40";
            this.UCTOC_groupBoxD40.Size = new System.Drawing.Size(295, 66);
            this.UCTOC_groupBoxD40.TabIndex = 4;
            this.UCTOC_groupBoxD40.TabStop = false;
            this.UCTOC_groupBoxD40.Text = "D40";
            // 
            // UCTOC_labelD20
            // 
            this.UCTOC_labelD20.AutoSize = true;
            this.UCTOC_labelD20.Location = new System.Drawing.Point(65, 40);
            this.UCTOC_labelD20.Name = "UCTOC_labelD20";
            this.UCTOC_labelD20.Size = new System.Drawing.Size(35, 13);
            this.UCTOC_labelD20.TabIndex = 4;
            this.UCTOC_labelD20.Text = "label1";
            // 
            // UCTOC_buttonD10
            // 
            this.UCTOC_buttonD10.Location = new System.Drawing.Point(15, 15);
            this.UCTOC_buttonD10.Name = "UCTOC_buttonD10";
            this.UCTOC_buttonD10.Size = new System.Drawing.Size(138, 20);
            this.UCTOC_buttonD10.TabIndex = 0;
            this.UCTOC_buttonD10.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonD10.UseVisualStyleBackColor = true;
            this.UCTOC_buttonD10.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxD10
            // 
            this.UCTOC_textBoxD10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxD10.HideOnEnter = false;
            this.UCTOC_textBoxD10.Location = new System.Drawing.Point(171, 15);
            this.UCTOC_textBoxD10.Name = "UCTOC_textBoxD10";
            this.UCTOC_textBoxD10.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxD10.TabIndex = 1;
            this.UCTOC_textBoxD10.TabStop = false;
            this.UCTOC_textBoxD10.UpperCase = false;
            // 
            // UCTOC_textBoxD20
            // 
            this.UCTOC_textBoxD20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxD20.HideOnEnter = false;
            this.UCTOC_textBoxD20.Location = new System.Drawing.Point(171, 40);
            this.UCTOC_textBoxD20.Name = "UCTOC_textBoxD20";
            this.UCTOC_textBoxD20.Size = new System.Drawing.Size(104, 20);
            this.UCTOC_textBoxD20.TabIndex = 3;
            this.UCTOC_textBoxD20.UpperCase = false;
            // 
            // UCTOC_groupBoxE50
            // 
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_textBoxE70);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_buttonE70);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_textBoxE20);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_buttonE20);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_textBoxE10);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_buttonE10);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_textBoxE30);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_buttonE30);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_textBoxE40);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_buttonE40);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_textBoxE50);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_buttonE50);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_textBoxE60);
            this.UCTOC_groupBoxE50.Controls.Add(this.UCTOC_buttonE60);
            this.UCTOC_groupBoxE50.Location = new System.Drawing.Point(318, 119);
            this.UCTOC_groupBoxE50.Name = "UCTOC_groupBoxE50";
            this.UCTOC_groupBoxE50.Size = new System.Drawing.Size(291, 125);
            this.UCTOC_groupBoxE50.TabIndex = 3;
            this.UCTOC_groupBoxE50.TabStop = false;
            this.UCTOC_groupBoxE50.Text = "E50";
            // 
            // UCTOC_textBoxE70
            // 
            this.UCTOC_textBoxE70.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxE70.HideOnEnter = false;
            this.UCTOC_textBoxE70.Location = new System.Drawing.Point(105, 98);
            this.UCTOC_textBoxE70.Name = "UCTOC_textBoxE70";
            this.UCTOC_textBoxE70.Size = new System.Drawing.Size(31, 20);
            this.UCTOC_textBoxE70.TabIndex = 13;
            this.UCTOC_textBoxE70.TabStop = false;
            this.UCTOC_textBoxE70.UpperCase = false;
            // 
            // UCTOC_buttonE70
            // 
            this.UCTOC_buttonE70.Location = new System.Drawing.Point(11, 98);
            this.UCTOC_buttonE70.Name = "UCTOC_buttonE70";
            this.UCTOC_buttonE70.Size = new System.Drawing.Size(86, 20);
            this.UCTOC_buttonE70.TabIndex = 12;
            this.UCTOC_buttonE70.Text = "button2";
            this.UCTOC_buttonE70.UseVisualStyleBackColor = true;
            this.UCTOC_buttonE70.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxE20
            // 
            this.UCTOC_textBoxE20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxE20.HideOnEnter = false;
            this.UCTOC_textBoxE20.Location = new System.Drawing.Point(245, 19);
            this.UCTOC_textBoxE20.Name = "UCTOC_textBoxE20";
            this.UCTOC_textBoxE20.Size = new System.Drawing.Size(31, 20);
            this.UCTOC_textBoxE20.TabIndex = 3;
            this.UCTOC_textBoxE20.TabStop = false;
            this.UCTOC_textBoxE20.UpperCase = false;
            // 
            // UCTOC_buttonE20
            // 
            this.UCTOC_buttonE20.Location = new System.Drawing.Point(146, 19);
            this.UCTOC_buttonE20.Name = "UCTOC_buttonE20";
            this.UCTOC_buttonE20.Size = new System.Drawing.Size(86, 20);
            this.UCTOC_buttonE20.TabIndex = 2;
            this.UCTOC_buttonE20.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonE20.UseVisualStyleBackColor = true;
            this.UCTOC_buttonE20.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxE10
            // 
            this.UCTOC_textBoxE10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxE10.HideOnEnter = false;
            this.UCTOC_textBoxE10.Location = new System.Drawing.Point(105, 19);
            this.UCTOC_textBoxE10.Name = "UCTOC_textBoxE10";
            this.UCTOC_textBoxE10.Size = new System.Drawing.Size(31, 20);
            this.UCTOC_textBoxE10.TabIndex = 1;
            this.UCTOC_textBoxE10.TabStop = false;
            this.UCTOC_textBoxE10.UpperCase = false;
            // 
            // UCTOC_buttonE10
            // 
            this.UCTOC_buttonE10.Location = new System.Drawing.Point(11, 20);
            this.UCTOC_buttonE10.Name = "UCTOC_buttonE10";
            this.UCTOC_buttonE10.Size = new System.Drawing.Size(86, 20);
            this.UCTOC_buttonE10.TabIndex = 0;
            this.UCTOC_buttonE10.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonE10.UseVisualStyleBackColor = true;
            this.UCTOC_buttonE10.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxE30
            // 
            this.UCTOC_textBoxE30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxE30.HideOnEnter = false;
            this.UCTOC_textBoxE30.Location = new System.Drawing.Point(105, 45);
            this.UCTOC_textBoxE30.Name = "UCTOC_textBoxE30";
            this.UCTOC_textBoxE30.Size = new System.Drawing.Size(31, 20);
            this.UCTOC_textBoxE30.TabIndex = 5;
            this.UCTOC_textBoxE30.TabStop = false;
            this.UCTOC_textBoxE30.UpperCase = false;
            // 
            // UCTOC_buttonE30
            // 
            this.UCTOC_buttonE30.Location = new System.Drawing.Point(11, 46);
            this.UCTOC_buttonE30.Name = "UCTOC_buttonE30";
            this.UCTOC_buttonE30.Size = new System.Drawing.Size(86, 20);
            this.UCTOC_buttonE30.TabIndex = 4;
            this.UCTOC_buttonE30.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonE30.UseVisualStyleBackColor = true;
            this.UCTOC_buttonE30.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxE40
            // 
            this.UCTOC_textBoxE40.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxE40.HideOnEnter = false;
            this.UCTOC_textBoxE40.Location = new System.Drawing.Point(245, 45);
            this.UCTOC_textBoxE40.Name = "UCTOC_textBoxE40";
            this.UCTOC_textBoxE40.Size = new System.Drawing.Size(31, 20);
            this.UCTOC_textBoxE40.TabIndex = 7;
            this.UCTOC_textBoxE40.TabStop = false;
            this.UCTOC_textBoxE40.UpperCase = false;
            // 
            // UCTOC_buttonE40
            // 
            this.UCTOC_buttonE40.Location = new System.Drawing.Point(146, 45);
            this.UCTOC_buttonE40.Name = "UCTOC_buttonE40";
            this.UCTOC_buttonE40.Size = new System.Drawing.Size(86, 20);
            this.UCTOC_buttonE40.TabIndex = 6;
            this.UCTOC_buttonE40.Text = "UCTOC_buttonE30";
            this.UCTOC_buttonE40.UseVisualStyleBackColor = true;
            this.UCTOC_buttonE40.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxE50
            // 
            this.UCTOC_textBoxE50.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxE50.HideOnEnter = false;
            this.UCTOC_textBoxE50.Location = new System.Drawing.Point(105, 72);
            this.UCTOC_textBoxE50.Name = "UCTOC_textBoxE50";
            this.UCTOC_textBoxE50.Size = new System.Drawing.Size(31, 20);
            this.UCTOC_textBoxE50.TabIndex = 9;
            this.UCTOC_textBoxE50.TabStop = false;
            this.UCTOC_textBoxE50.UpperCase = false;
            // 
            // UCTOC_buttonE50
            // 
            this.UCTOC_buttonE50.Location = new System.Drawing.Point(11, 72);
            this.UCTOC_buttonE50.Name = "UCTOC_buttonE50";
            this.UCTOC_buttonE50.Size = new System.Drawing.Size(86, 20);
            this.UCTOC_buttonE50.TabIndex = 8;
            this.UCTOC_buttonE50.Text = "button2";
            this.UCTOC_buttonE50.UseVisualStyleBackColor = true;
            this.UCTOC_buttonE50.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC_textBoxE60
            // 
            this.UCTOC_textBoxE60.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOC_textBoxE60.HideOnEnter = false;
            this.UCTOC_textBoxE60.Location = new System.Drawing.Point(245, 71);
            this.UCTOC_textBoxE60.Name = "UCTOC_textBoxE60";
            this.UCTOC_textBoxE60.Size = new System.Drawing.Size(31, 20);
            this.UCTOC_textBoxE60.TabIndex = 11;
            this.UCTOC_textBoxE60.TabStop = false;
            this.UCTOC_textBoxE60.UpperCase = false;
            // 
            // UCTOC_buttonE60
            // 
            this.UCTOC_buttonE60.Location = new System.Drawing.Point(146, 72);
            this.UCTOC_buttonE60.Name = "UCTOC_buttonE60";
            this.UCTOC_buttonE60.Size = new System.Drawing.Size(86, 20);
            this.UCTOC_buttonE60.TabIndex = 10;
            this.UCTOC_buttonE60.Text = "button2";
            this.UCTOC_buttonE60.UseVisualStyleBackColor = true;
            this.UCTOC_buttonE60.Click += new System.EventHandler(this.UCTOC_ColourButton_Click);
            // 
            // UCTOC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCTOC_groupBoxE50);
            this.Controls.Add(this.UCTOC_groupBoxD40);
            this.Controls.Add(this.UCTOC_groupBoxC30);
            this.Controls.Add(this.UCTOC_groupBoxB20);
            this.Controls.Add(this.UCTOC_groupBoxA10);
            this.Name = "UCTOC";
            this.Size = new System.Drawing.Size(614, 330);
            this.UCTOC_groupBoxA10.ResumeLayout(false);
            this.UCTOC_groupBoxB20.ResumeLayout(false);
            this.UCTOC_tabPageSurfaces.ResumeLayout(false);
            this.UCTOC_tabPageNS.ResumeLayout(false);
            this.UCTOC_tabPageDS.ResumeLayout(false);
            this.UCTOC_groupBoxC30.ResumeLayout(false);
            this.UCTOC_groupBoxD40.ResumeLayout(false);
            this.UCTOC_groupBoxD40.PerformLayout();
            this.UCTOC_groupBoxE50.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox UCTOC_groupBoxA10;
        private System.Windows.Forms.GroupBox UCTOC_groupBoxB20;
        private System.Windows.Forms.GroupBox UCTOC_groupBoxC30;
        private System.Windows.Forms.Button UCTOC_buttonA10;
        private DelayTextBox UCTOC_textBoxA10;
        private System.Windows.Forms.Button UCTOC_buttonA20;
        private DelayTextBox UCTOC_textBoxA20;
        private System.Windows.Forms.Button UCTOC_buttonA30;
        private DelayTextBox UCTOC_textBoxA30;
        private System.Windows.Forms.Button UCTOC_buttonB30;
        private DelayTextBox UCTOC_textBoxB30;
        private System.Windows.Forms.Button UCTOC_buttonB10;
        private DelayTextBox UCTOC_textBoxB10;
        private System.Windows.Forms.Button UCTOC_buttonB20;
        private DelayTextBox UCTOC_textBoxB20;
        private DelayTextBox UCTOC_textBoxC30;
        private System.Windows.Forms.Button UCTOC_buttonC30;
        private DelayTextBox UCTOC_textBoxC10;
        private System.Windows.Forms.Button UCTOC_buttonC10;
        private DelayTextBox UCTOC_textBoxC20;
        private System.Windows.Forms.Button UCTOC_buttonC20;
        private System.Windows.Forms.TabControl UCTOC_tabPageSurfaces;
        private System.Windows.Forms.TabPage UCTOC_tabPageNS;
        private System.Windows.Forms.TabPage UCTOC_tabPageDS;
        private System.Windows.Forms.Button UCTOC_buttonB60;
        private DelayTextBox UCTOC_textBoxB60;
        private System.Windows.Forms.Button UCTOC_buttonB40;
        private DelayTextBox UCTOC_textBoxB40;
        private System.Windows.Forms.Button UCTOC_buttonB50;
        private DelayTextBox UCTOC_textBoxB50;
        private System.Windows.Forms.GroupBox UCTOC_groupBoxD40;
        private System.Windows.Forms.Label UCTOC_labelD20;
        private System.Windows.Forms.Button UCTOC_buttonD10;
        private DelayTextBox UCTOC_textBoxD10;
        private DelayTextBox UCTOC_textBoxD20;
        private System.Windows.Forms.GroupBox UCTOC_groupBoxE50;
        private DelayTextBox UCTOC_textBoxE50;
        private System.Windows.Forms.Button UCTOC_buttonE50;
        private DelayTextBox UCTOC_textBoxE60;
        private System.Windows.Forms.Button UCTOC_buttonE60;
        private DelayTextBox UCTOC_textBoxE20;
        private System.Windows.Forms.Button UCTOC_buttonE20;
        private DelayTextBox UCTOC_textBoxE10;
        private System.Windows.Forms.Button UCTOC_buttonE10;
        private DelayTextBox UCTOC_textBoxE30;
        private System.Windows.Forms.Button UCTOC_buttonE30;
        private DelayTextBox UCTOC_textBoxE40;
        private System.Windows.Forms.Button UCTOC_buttonE40;
        private DelayTextBox UCTOC_textBoxE70;
        private System.Windows.Forms.Button UCTOC_buttonE70;
    }
}
