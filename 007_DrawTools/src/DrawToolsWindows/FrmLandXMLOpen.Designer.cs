namespace DrawToolsWindows
{
    partial class FrmLandXMLOpen
    {
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLandXMLOpen));
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxPoints = new System.Windows.Forms.GroupBox();
            this.labelTips = new System.Windows.Forms.Label();
            this.checkBoxA10 = new System.Windows.Forms.CheckBox();
            this.labelFileName = new System.Windows.Forms.Label();
            this.groupBoxSurfaces = new System.Windows.Forms.GroupBox();
            this.checkBoxA40 = new System.Windows.Forms.CheckBox();
            this.groupBoxParcels = new System.Windows.Forms.GroupBox();
            this.checkBoxA34 = new System.Windows.Forms.CheckBox();
            this.checkBoxA32 = new System.Windows.Forms.CheckBox();
            this.checkBoxA30 = new System.Windows.Forms.CheckBox();
            this.groupBoxSurvey = new System.Windows.Forms.GroupBox();
            this.checkBoxA22 = new System.Windows.Forms.CheckBox();
            this.checkBoxA20 = new System.Windows.Forms.CheckBox();
            this.textBoxFileName = new ControlLib.DelayTextBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.buttonFindPath = new System.Windows.Forms.Button();
            this.checkBoxPreview = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageA00 = new System.Windows.Forms.TabPage();
            this.tabPageB00 = new System.Windows.Forms.TabPage();
            this.groupBoxB10 = new System.Windows.Forms.GroupBox();
            this.textBoxB16 = new ControlLib.DelayTextBox();
            this.labelB16 = new System.Windows.Forms.Label();
            this.checkBoxB14 = new System.Windows.Forms.CheckBox();
            this.textBoxB10 = new ControlLib.DelayTextBox();
            this.labelB10 = new System.Windows.Forms.Label();
            this.textBoxB12 = new ControlLib.DelayTextBox();
            this.labelB12 = new System.Windows.Forms.Label();
            this.groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.checkBoxB30 = new System.Windows.Forms.CheckBox();
            this.buttonFromSettings = new System.Windows.Forms.Button();
            this.buttonFromJob = new System.Windows.Forms.Button();
            this.radioButtonB24 = new System.Windows.Forms.RadioButton();
            this.radioButtonB22 = new System.Windows.Forms.RadioButton();
            this.radioButtonB20 = new System.Windows.Forms.RadioButton();
            this.textBoxB26 = new ControlLib.DelayTextBox();
            this.labelB26 = new System.Windows.Forms.Label();
            this.tabPageF00 = new System.Windows.Forms.TabPage();
            this.groupBoxF10 = new System.Windows.Forms.GroupBox();
            this.checkBoxF16 = new System.Windows.Forms.CheckBox();
            this.labelF16 = new System.Windows.Forms.Label();
            this.textBoxF16 = new ControlLib.DelayTextBox();
            this.checkBoxF14 = new System.Windows.Forms.CheckBox();
            this.checkBoxF12 = new System.Windows.Forms.CheckBox();
            this.checkBoxF10 = new System.Windows.Forms.CheckBox();
            this.labelLevels = new System.Windows.Forms.Label();
            this.textBoxLevels = new ControlLib.DelayTextBox();
            this.groupBoxPoints.SuspendLayout();
            this.groupBoxSurfaces.SuspendLayout();
            this.groupBoxParcels.SuspendLayout();
            this.groupBoxSurvey.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageA00.SuspendLayout();
            this.tabPageB00.SuspendLayout();
            this.groupBoxB10.SuspendLayout();
            this.groupBoxB20.SuspendLayout();
            this.tabPageF00.SuspendLayout();
            this.groupBoxF10.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(475, 407);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(88, 25);
            this.buttonOk.TabIndex = 10;
            this.buttonOk.Text = "Open";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.btnScale_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(579, 407);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 25);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBoxPoints
            // 
            this.groupBoxPoints.Controls.Add(this.labelTips);
            this.groupBoxPoints.Controls.Add(this.checkBoxA10);
            this.groupBoxPoints.Location = new System.Drawing.Point(6, 6);
            this.groupBoxPoints.Name = "groupBoxPoints";
            this.groupBoxPoints.Size = new System.Drawing.Size(350, 72);
            this.groupBoxPoints.TabIndex = 0;
            this.groupBoxPoints.TabStop = false;
            this.groupBoxPoints.Text = "Points";
            // 
            // labelTips
            // 
            this.labelTips.Location = new System.Drawing.Point(89, 16);
            this.labelTips.Name = "labelTips";
            this.labelTips.Size = new System.Drawing.Size(255, 49);
            this.labelTips.TabIndex = 5;
            this.labelTips.Text = "Filename";
            // 
            // checkBoxA10
            // 
            this.checkBoxA10.AutoSize = true;
            this.checkBoxA10.Location = new System.Drawing.Point(15, 19);
            this.checkBoxA10.Name = "checkBoxA10";
            this.checkBoxA10.Size = new System.Drawing.Size(68, 17);
            this.checkBoxA10.TabIndex = 0;
            this.checkBoxA10.Text = "CgPoints";
            this.checkBoxA10.UseVisualStyleBackColor = true;
            // 
            // labelFileName
            // 
            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new System.Drawing.Point(12, 9);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(49, 13);
            this.labelFileName.TabIndex = 4;
            this.labelFileName.Text = "Filename";
            // 
            // groupBoxSurfaces
            // 
            this.groupBoxSurfaces.Controls.Add(this.checkBoxA40);
            this.groupBoxSurfaces.Location = new System.Drawing.Point(6, 236);
            this.groupBoxSurfaces.Name = "groupBoxSurfaces";
            this.groupBoxSurfaces.Size = new System.Drawing.Size(350, 53);
            this.groupBoxSurfaces.TabIndex = 10;
            this.groupBoxSurfaces.TabStop = false;
            this.groupBoxSurfaces.Text = "Surfaces";
            // 
            // checkBoxA40
            // 
            this.checkBoxA40.AutoSize = true;
            this.checkBoxA40.Location = new System.Drawing.Point(15, 19);
            this.checkBoxA40.Name = "checkBoxA40";
            this.checkBoxA40.Size = new System.Drawing.Size(68, 17);
            this.checkBoxA40.TabIndex = 0;
            this.checkBoxA40.Text = "Surfaces";
            this.checkBoxA40.UseVisualStyleBackColor = true;
            // 
            // groupBoxParcels
            // 
            this.groupBoxParcels.Controls.Add(this.checkBoxA34);
            this.groupBoxParcels.Controls.Add(this.checkBoxA32);
            this.groupBoxParcels.Controls.Add(this.checkBoxA30);
            this.groupBoxParcels.Location = new System.Drawing.Point(6, 161);
            this.groupBoxParcels.Name = "groupBoxParcels";
            this.groupBoxParcels.Size = new System.Drawing.Size(350, 69);
            this.groupBoxParcels.TabIndex = 9;
            this.groupBoxParcels.TabStop = false;
            this.groupBoxParcels.Text = "Parcels";
            // 
            // checkBoxA34
            // 
            this.checkBoxA34.AutoSize = true;
            this.checkBoxA34.Location = new System.Drawing.Point(196, 19);
            this.checkBoxA34.Name = "checkBoxA34";
            this.checkBoxA34.Size = new System.Drawing.Size(61, 17);
            this.checkBoxA34.TabIndex = 2;
            this.checkBoxA34.Text = "Parcels";
            this.checkBoxA34.UseVisualStyleBackColor = true;
            // 
            // checkBoxA32
            // 
            this.checkBoxA32.AutoSize = true;
            this.checkBoxA32.Location = new System.Drawing.Point(15, 42);
            this.checkBoxA32.Name = "checkBoxA32";
            this.checkBoxA32.Size = new System.Drawing.Size(61, 17);
            this.checkBoxA32.TabIndex = 1;
            this.checkBoxA32.Text = "Parcels";
            this.checkBoxA32.UseVisualStyleBackColor = true;
            // 
            // checkBoxA30
            // 
            this.checkBoxA30.AutoSize = true;
            this.checkBoxA30.Location = new System.Drawing.Point(15, 19);
            this.checkBoxA30.Name = "checkBoxA30";
            this.checkBoxA30.Size = new System.Drawing.Size(61, 17);
            this.checkBoxA30.TabIndex = 0;
            this.checkBoxA30.Text = "Parcels";
            this.checkBoxA30.UseVisualStyleBackColor = true;
            // 
            // groupBoxSurvey
            // 
            this.groupBoxSurvey.Controls.Add(this.checkBoxA22);
            this.groupBoxSurvey.Controls.Add(this.checkBoxA20);
            this.groupBoxSurvey.Location = new System.Drawing.Point(6, 84);
            this.groupBoxSurvey.Name = "groupBoxSurvey";
            this.groupBoxSurvey.Size = new System.Drawing.Size(350, 71);
            this.groupBoxSurvey.TabIndex = 8;
            this.groupBoxSurvey.TabStop = false;
            this.groupBoxSurvey.Text = "Survey";
            // 
            // checkBoxA22
            // 
            this.checkBoxA22.AutoSize = true;
            this.checkBoxA22.Location = new System.Drawing.Point(196, 19);
            this.checkBoxA22.Name = "checkBoxA22";
            this.checkBoxA22.Size = new System.Drawing.Size(110, 17);
            this.checkBoxA22.TabIndex = 1;
            this.checkBoxA22.Text = "Display .fld log file";
            this.checkBoxA22.UseVisualStyleBackColor = true;
            // 
            // checkBoxA20
            // 
            this.checkBoxA20.AutoSize = true;
            this.checkBoxA20.Location = new System.Drawing.Point(15, 19);
            this.checkBoxA20.Name = "checkBoxA20";
            this.checkBoxA20.Size = new System.Drawing.Size(124, 17);
            this.checkBoxA20.TabIndex = 0;
            this.checkBoxA20.Text = "Survey Observations";
            this.checkBoxA20.UseVisualStyleBackColor = true;
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFileName.HideOnEnter = false;
            this.textBoxFileName.Location = new System.Drawing.Point(12, 26);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new System.Drawing.Size(610, 20);
            this.textBoxFileName.TabIndex = 0;
            this.textBoxFileName.UpperCase = false;
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.treeView1.Location = new System.Drawing.Point(10, 85);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(276, 314);
            this.treeView1.TabIndex = 0;
            // 
            // buttonFindPath
            // 
            this.buttonFindPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFindPath.Location = new System.Drawing.Point(632, 26);
            this.buttonFindPath.Name = "buttonFindPath";
            this.buttonFindPath.Size = new System.Drawing.Size(37, 20);
            this.buttonFindPath.TabIndex = 11;
            this.buttonFindPath.Text = "button1";
            this.buttonFindPath.UseVisualStyleBackColor = true;
            this.buttonFindPath.Click += new System.EventHandler(this.buttonFindPath_Click);
            // 
            // checkBoxPreview
            // 
            this.checkBoxPreview.AutoSize = true;
            this.checkBoxPreview.Location = new System.Drawing.Point(12, 56);
            this.checkBoxPreview.Name = "checkBoxPreview";
            this.checkBoxPreview.Size = new System.Drawing.Size(147, 17);
            this.checkBoxPreview.TabIndex = 1;
            this.checkBoxPreview.Text = "Preview the XML Content";
            this.checkBoxPreview.UseVisualStyleBackColor = true;
            this.checkBoxPreview.CheckedChanged += new System.EventHandler(this.checkBoxPreview_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPageA00);
            this.tabControl1.Controls.Add(this.tabPageB00);
            this.tabControl1.Controls.Add(this.tabPageF00);
            this.tabControl1.Location = new System.Drawing.Point(292, 84);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(377, 316);
            this.tabControl1.TabIndex = 12;
            // 
            // tabPageA00
            // 
            this.tabPageA00.Controls.Add(this.groupBoxSurfaces);
            this.tabPageA00.Controls.Add(this.groupBoxPoints);
            this.tabPageA00.Controls.Add(this.groupBoxParcels);
            this.tabPageA00.Controls.Add(this.groupBoxSurvey);
            this.tabPageA00.Location = new System.Drawing.Point(4, 22);
            this.tabPageA00.Name = "tabPageA00";
            this.tabPageA00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageA00.Size = new System.Drawing.Size(369, 290);
            this.tabPageA00.TabIndex = 0;
            this.tabPageA00.Text = "Elements";
            this.tabPageA00.UseVisualStyleBackColor = true;
            // 
            // tabPageB00
            // 
            this.tabPageB00.Controls.Add(this.groupBoxB10);
            this.tabPageB00.Controls.Add(this.groupBoxB20);
            this.tabPageB00.Location = new System.Drawing.Point(4, 22);
            this.tabPageB00.Name = "tabPageB00";
            this.tabPageB00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageB00.Size = new System.Drawing.Size(369, 290);
            this.tabPageB00.TabIndex = 1;
            this.tabPageB00.Text = "Points";
            this.tabPageB00.UseVisualStyleBackColor = true;
            // 
            // groupBoxB10
            // 
            this.groupBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxB10.Controls.Add(this.textBoxB16);
            this.groupBoxB10.Controls.Add(this.labelB16);
            this.groupBoxB10.Controls.Add(this.checkBoxB14);
            this.groupBoxB10.Controls.Add(this.textBoxB10);
            this.groupBoxB10.Controls.Add(this.labelB10);
            this.groupBoxB10.Controls.Add(this.textBoxB12);
            this.groupBoxB10.Controls.Add(this.labelB12);
            this.groupBoxB10.Location = new System.Drawing.Point(6, 4);
            this.groupBoxB10.Name = "groupBoxB10";
            this.groupBoxB10.Size = new System.Drawing.Size(357, 108);
            this.groupBoxB10.TabIndex = 2;
            this.groupBoxB10.TabStop = false;
            this.groupBoxB10.Text = "Defaults";
            // 
            // textBoxB16
            // 
            this.textBoxB16.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxB16.HideOnEnter = false;
            this.textBoxB16.Location = new System.Drawing.Point( 156, 79 );
            this.textBoxB16.Name = "textBoxB16";
            this.textBoxB16.Size = new System.Drawing.Size( 185, 20 );
            this.textBoxB16.TabIndex = 12;
            this.textBoxB16.UpperCase = false;
            // 
            // labelB16
            // 
            this.labelB16.AutoSize = true;
            this.labelB16.Location = new System.Drawing.Point( 42, 84 );
            this.labelB16.Name = "labelB16";
            this.labelB16.Size = new System.Drawing.Size( 94, 13 );
            this.labelB16.TabIndex = 11;
            this.labelB16.Text = "Height Lower Limit";
            // 
            // checkBoxB14
            // 
            this.checkBoxB14.AutoSize = true;
            this.checkBoxB14.Location = new System.Drawing.Point( 17, 62 );
            this.checkBoxB14.Name = "checkBoxB14";
            this.checkBoxB14.Size = new System.Drawing.Size( 129, 17 );
            this.checkBoxB14.TabIndex = 10;
            this.checkBoxB14.Text = "Use Height Threshold";
            this.checkBoxB14.UseVisualStyleBackColor = true;
            // 
            // textBoxB10
            // 
            this.textBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxB10.HideOnEnter = false;
            this.textBoxB10.Location = new System.Drawing.Point(156, 13);
            this.textBoxB10.Name = "textBoxB10";
            this.textBoxB10.Size = new System.Drawing.Size(185, 20);
            this.textBoxB10.TabIndex = 1;
            this.textBoxB10.UpperCase = false;
            // 
            // labelB10
            // 
            this.labelB10.AutoSize = true;
            this.labelB10.Location = new System.Drawing.Point(7, 18);
            this.labelB10.Name = "labelB10";
            this.labelB10.Size = new System.Drawing.Size(44, 13);
            this.labelB10.TabIndex = 0;
            this.labelB10.Text = "Number";
            // 
            // textBoxB12
            // 
            this.textBoxB12.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxB12.HideOnEnter = false;
            this.textBoxB12.Location = new System.Drawing.Point(156, 39);
            this.textBoxB12.Name = "textBoxB12";
            this.textBoxB12.Size = new System.Drawing.Size(185, 20);
            this.textBoxB12.TabIndex = 3;
            this.textBoxB12.UpperCase = false;
            // 
            // labelB12
            // 
            this.labelB12.AutoSize = true;
            this.labelB12.Location = new System.Drawing.Point(7, 41);
            this.labelB12.Name = "labelB12";
            this.labelB12.Size = new System.Drawing.Size(33, 13);
            this.labelB12.TabIndex = 2;
            this.labelB12.Text = "Decp";
            // 
            // groupBoxB20
            // 
            this.groupBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxB20.Controls.Add(this.checkBoxB30);
            this.groupBoxB20.Controls.Add(this.buttonFromSettings);
            this.groupBoxB20.Controls.Add(this.buttonFromJob);
            this.groupBoxB20.Controls.Add(this.radioButtonB24);
            this.groupBoxB20.Controls.Add(this.radioButtonB22);
            this.groupBoxB20.Controls.Add(this.radioButtonB20);
            this.groupBoxB20.Controls.Add(this.textBoxB26);
            this.groupBoxB20.Controls.Add(this.labelB26);
            this.groupBoxB20.Location = new System.Drawing.Point(5, 115);
            this.groupBoxB20.Name = "groupBoxB20";
            this.groupBoxB20.Size = new System.Drawing.Size(358, 173);
            this.groupBoxB20.TabIndex = 3;
            this.groupBoxB20.TabStop = false;
            this.groupBoxB20.Text = "Numbering";
            // 
            // checkBoxB30
            // 
            this.checkBoxB30.AutoSize = true;
            this.checkBoxB30.Location = new System.Drawing.Point( 11, 151 );
            this.checkBoxB30.Name = "checkBoxB30";
            this.checkBoxB30.Size = new System.Drawing.Size( 74, 17 );
            this.checkBoxB30.TabIndex = 7;
            this.checkBoxB30.Text = "checkBox";
            this.checkBoxB30.UseVisualStyleBackColor = true;
            // 
            // buttonFromSettings
            // 
            this.buttonFromSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFromSettings.Location = new System.Drawing.Point(146, 122);
            this.buttonFromSettings.Name = "buttonFromSettings";
            this.buttonFromSettings.Size = new System.Drawing.Size(96, 22);
            this.buttonFromSettings.TabIndex = 5;
            this.buttonFromSettings.Text = "settings";
            this.buttonFromSettings.UseVisualStyleBackColor = true;
            this.buttonFromSettings.Click += new System.EventHandler(this.buttonFromSettings_Click);
            // 
            // buttonFromJob
            // 
            this.buttonFromJob.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFromJob.Location = new System.Drawing.Point(248, 122);
            this.buttonFromJob.Name = "buttonFromJob";
            this.buttonFromJob.Size = new System.Drawing.Size(94, 22);
            this.buttonFromJob.TabIndex = 6;
            this.buttonFromJob.Text = "Job";
            this.buttonFromJob.UseVisualStyleBackColor = true;
            this.buttonFromJob.Click += new System.EventHandler(this.buttonFromJob_Click);
            // 
            // radioButtonB24
            // 
            this.radioButtonB24.AutoSize = true;
            this.radioButtonB24.Location = new System.Drawing.Point(11, 65);
            this.radioButtonB24.Name = "radioButtonB24";
            this.radioButtonB24.Size = new System.Drawing.Size(79, 17);
            this.radioButtonB24.TabIndex = 2;
            this.radioButtonB24.Text = "checkBox2";
            this.radioButtonB24.UseVisualStyleBackColor = true;
            // 
            // radioButtonB22
            // 
            this.radioButtonB22.AutoSize = true;
            this.radioButtonB22.Location = new System.Drawing.Point(11, 42);
            this.radioButtonB22.Name = "radioButtonB22";
            this.radioButtonB22.Size = new System.Drawing.Size(79, 17);
            this.radioButtonB22.TabIndex = 1;
            this.radioButtonB22.Text = "checkBox2";
            this.radioButtonB22.UseVisualStyleBackColor = true;
            // 
            // radioButtonB20
            // 
            this.radioButtonB20.AutoSize = true;
            this.radioButtonB20.Location = new System.Drawing.Point(11, 19);
            this.radioButtonB20.Name = "radioButtonB20";
            this.radioButtonB20.Size = new System.Drawing.Size(79, 17);
            this.radioButtonB20.TabIndex = 0;
            this.radioButtonB20.Text = "checkBox2";
            this.radioButtonB20.UseVisualStyleBackColor = true;
            // 
            // textBoxB26
            // 
            this.textBoxB26.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxB26.HideOnEnter = false;
            this.textBoxB26.Location = new System.Drawing.Point(157, 96);
            this.textBoxB26.Name = "textBoxB26";
            this.textBoxB26.Size = new System.Drawing.Size(185, 20);
            this.textBoxB26.TabIndex = 4;
            this.textBoxB26.UpperCase = false;
            // 
            // labelB26
            // 
            this.labelB26.AutoSize = true;
            this.labelB26.Location = new System.Drawing.Point(8, 96);
            this.labelB26.Name = "labelB26";
            this.labelB26.Size = new System.Drawing.Size(44, 13);
            this.labelB26.TabIndex = 3;
            this.labelB26.Text = "Number";
            // 
            // tabPageF00
            // 
            this.tabPageF00.Controls.Add(this.groupBoxF10);
            this.tabPageF00.Location = new System.Drawing.Point(4, 22);
            this.tabPageF00.Name = "tabPageF00";
            this.tabPageF00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageF00.Size = new System.Drawing.Size(369, 290);
            this.tabPageF00.TabIndex = 2;
            this.tabPageF00.Text = "Results";
            this.tabPageF00.UseVisualStyleBackColor = true;
            // 
            // groupBoxF10
            // 
            this.groupBoxF10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxF10.Controls.Add(this.checkBoxF16);
            this.groupBoxF10.Controls.Add(this.labelF16);
            this.groupBoxF10.Controls.Add(this.textBoxF16);
            this.groupBoxF10.Controls.Add(this.checkBoxF14);
            this.groupBoxF10.Controls.Add(this.checkBoxF12);
            this.groupBoxF10.Controls.Add(this.checkBoxF10);
            this.groupBoxF10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxF10.Name = "groupBoxF10";
            this.groupBoxF10.Size = new System.Drawing.Size(347, 145);
            this.groupBoxF10.TabIndex = 1;
            this.groupBoxF10.TabStop = false;
            this.groupBoxF10.Text = "Symbols";
            // 
            // checkBoxF16
            // 
            this.checkBoxF16.AutoSize = true;
            this.checkBoxF16.Location = new System.Drawing.Point(6, 88);
            this.checkBoxF16.Name = "checkBoxF16";
            this.checkBoxF16.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF16.TabIndex = 3;
            this.checkBoxF16.Text = "checkBox1";
            this.checkBoxF16.UseVisualStyleBackColor = true;
            // 
            // labelF16
            // 
            this.labelF16.AutoSize = true;
            this.labelF16.Location = new System.Drawing.Point(36, 116);
            this.labelF16.Name = "labelF16";
            this.labelF16.Size = new System.Drawing.Size(44, 13);
            this.labelF16.TabIndex = 4;
            this.labelF16.Text = "Number";
            // 
            // textBoxF16
            // 
            this.textBoxF16.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxF16.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxF16.HideOnEnter = false;
            this.textBoxF16.Location = new System.Drawing.Point(146, 113);
            this.textBoxF16.Name = "textBoxF16";
            this.textBoxF16.Size = new System.Drawing.Size(174, 20);
            this.textBoxF16.TabIndex = 5;
            this.textBoxF16.UpperCase = false;
            // 
            // checkBoxF14
            // 
            this.checkBoxF14.AutoSize = true;
            this.checkBoxF14.Location = new System.Drawing.Point(6, 65);
            this.checkBoxF14.Name = "checkBoxF14";
            this.checkBoxF14.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF14.TabIndex = 2;
            this.checkBoxF14.Text = "checkBox1";
            this.checkBoxF14.UseVisualStyleBackColor = true;
            // 
            // checkBoxF12
            // 
            this.checkBoxF12.AutoSize = true;
            this.checkBoxF12.Location = new System.Drawing.Point(6, 42);
            this.checkBoxF12.Name = "checkBoxF12";
            this.checkBoxF12.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF12.TabIndex = 1;
            this.checkBoxF12.Text = "checkBox1";
            this.checkBoxF12.UseVisualStyleBackColor = true;
            // 
            // checkBoxF10
            // 
            this.checkBoxF10.AutoSize = true;
            this.checkBoxF10.Location = new System.Drawing.Point(6, 19);
            this.checkBoxF10.Name = "checkBoxF10";
            this.checkBoxF10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF10.TabIndex = 0;
            this.checkBoxF10.Text = "checkBox1";
            this.checkBoxF10.UseVisualStyleBackColor = true;
            // 
            // labelLevels
            // 
            this.labelLevels.AutoSize = true;
            this.labelLevels.Location = new System.Drawing.Point(182, 57);
            this.labelLevels.Name = "labelLevels";
            this.labelLevels.Size = new System.Drawing.Size(38, 13);
            this.labelLevels.TabIndex = 14;
            this.labelLevels.Text = "Levels";
            // 
            // textBoxLevels
            // 
            this.textBoxLevels.HideOnEnter = false;
            this.textBoxLevels.Location = new System.Drawing.Point(226, 54);
            this.textBoxLevels.Name = "textBoxLevels";
            this.textBoxLevels.Size = new System.Drawing.Size(24, 20);
            this.textBoxLevels.TabIndex = 15;
            this.textBoxLevels.UpperCase = false;
            // 
            // FrmLandXMLOpen
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(677, 437);
            this.Controls.Add(this.textBoxLevels);
            this.Controls.Add(this.labelLevels);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.checkBoxPreview);
            this.Controls.Add(this.buttonFindPath);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.labelFileName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLandXMLOpen";
            this.ShowInTaskbar = false;
            this.Text = "Open LandXML File";
            this.groupBoxPoints.ResumeLayout(false);
            this.groupBoxPoints.PerformLayout();
            this.groupBoxSurfaces.ResumeLayout(false);
            this.groupBoxSurfaces.PerformLayout();
            this.groupBoxParcels.ResumeLayout(false);
            this.groupBoxParcels.PerformLayout();
            this.groupBoxSurvey.ResumeLayout(false);
            this.groupBoxSurvey.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPageA00.ResumeLayout(false);
            this.tabPageB00.ResumeLayout(false);
            this.groupBoxB10.ResumeLayout(false);
            this.groupBoxB10.PerformLayout();
            this.groupBoxB20.ResumeLayout(false);
            this.groupBoxB20.PerformLayout();
            this.tabPageF00.ResumeLayout(false);
            this.groupBoxF10.ResumeLayout(false);
            this.groupBoxF10.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ControlLib.DelayTextBox textBoxFileName;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxPoints;
        private System.Windows.Forms.Label labelFileName;
        private System.Windows.Forms.CheckBox checkBoxA10;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.GroupBox groupBoxSurfaces;
        private System.Windows.Forms.CheckBox checkBoxA40;
        private System.Windows.Forms.GroupBox groupBoxParcels;
        private System.Windows.Forms.CheckBox checkBoxA30;
        private System.Windows.Forms.GroupBox groupBoxSurvey;
        private System.Windows.Forms.CheckBox checkBoxA20;
        private System.Windows.Forms.Button buttonFindPath;
        private System.Windows.Forms.CheckBox checkBoxPreview;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageA00;
        private System.Windows.Forms.TabPage tabPageB00;
        private System.Windows.Forms.TabPage tabPageF00;
        private System.Windows.Forms.GroupBox groupBoxB10;
        private ControlLib.DelayTextBox textBoxB10;
        private System.Windows.Forms.Label labelB10;
        private ControlLib.DelayTextBox textBoxB12;
        private System.Windows.Forms.Label labelB12;
        private System.Windows.Forms.GroupBox groupBoxB20;
        private System.Windows.Forms.CheckBox checkBoxB30;
        private System.Windows.Forms.Button buttonFromSettings;
        private System.Windows.Forms.Button buttonFromJob;
        private System.Windows.Forms.RadioButton radioButtonB24;
        private System.Windows.Forms.RadioButton radioButtonB22;
        private System.Windows.Forms.RadioButton radioButtonB20;
        private ControlLib.DelayTextBox textBoxB26;
        private System.Windows.Forms.Label labelB26;
        private System.Windows.Forms.GroupBox groupBoxF10;
        private System.Windows.Forms.CheckBox checkBoxF16;
        private System.Windows.Forms.Label labelF16;
        private ControlLib.DelayTextBox textBoxF16;
        private System.Windows.Forms.CheckBox checkBoxF14;
        private System.Windows.Forms.CheckBox checkBoxF12;
        private System.Windows.Forms.CheckBox checkBoxF10;
        private System.Windows.Forms.Label labelLevels;
        private ControlLib.DelayTextBox textBoxLevels;
        private System.Windows.Forms.CheckBox checkBoxA22;
        private System.Windows.Forms.CheckBox checkBoxA32;
        private System.Windows.Forms.CheckBox checkBoxA34;
        private ControlLib.DelayTextBox textBoxB16;
        private System.Windows.Forms.Label labelB16;
        private System.Windows.Forms.CheckBox checkBoxB14;
        private System.Windows.Forms.Label labelTips;
    }
}
