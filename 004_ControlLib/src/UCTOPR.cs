/*
 * Lays out a settings panel of four group boxes holding check boxes and DelayTextBox fields, and
 * returns its editable fields by number through GetCurrentControl. The constructor builds the
 * child controls, passes the panel to a new MCUserControl, then hides checkBoxA50. The wide text
 * field in group C30 can be filled from a file dialog opened by the "..." button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace ControlLib
{
    public class UCTOPR : UserControl
    {
        /// <summary>
        /// Created once in the constructor, with this panel as its argument.
        /// </summary>
        MCUserControl UC;

        public UCTOPR()
        {
            InitializeComponent();
            UC = new MCUserControl(this);

            // Runs after InitializeComponent because the check box field is null until then; the
            // hidden box is still returned as index 6 by GetCurrentControl.
            UCTOPR_checkBoxA50.Visible = false;
        }
        /// <summary>
        /// Maps a one-based index to an input control, running through groups A (1 to 7), B (8 to
        /// 12), C (13 to 15) and D (16) in that order. Labels, group boxes and the browse button
        /// have no index. Any other value, such as 0 or 17, matches no case and returns null. Being
        /// virtual, a subclass can change the mapping.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control ctrl = null;

            switch (ix)
            {
                case 1: ctrl = this.UCTOPR_textBoxA10;      break;
                case 2: ctrl = this.UCTOPR_checkBoxA20;     break;
                case 3: ctrl = this.UCTOPR_checkBoxA30;     break;
                case 4: ctrl = this.UCTOPR_checkBoxA32;     break;
                case 5: ctrl = this.UCTOPR_checkBoxA40;     break;
                case 6: ctrl = this.UCTOPR_checkBoxA50;     break;
                case 7: ctrl = this.UCTOPR_textBoxA60;      break;

                case 8: ctrl = this.UCTOPR_checkBoxB10;     break;
                case 9: ctrl = this.UCTOPR_checkBoxB20;     break;
                case 10: ctrl = this.UCTOPR_textBoxB30;     break;
                case 11: ctrl = this.UCTOPR_textBoxB40;     break;
                case 12: ctrl = this.UCTOPR_textBoxB50;     break;

                case 13: ctrl = this.UCTOPR_checkBoxC10;    break;
                case 14: ctrl = this.UCTOPR_textBoxC20;     break;
                case 15: ctrl = this.UCTOPR_checkBoxC12;     break;

                case 16: ctrl = this.UCTOPR_textBoxD10;     break;
            }
            return ctrl;
        }

        /// <summary>
        /// Also attached to the panel's own Click event in InitializeComponent, so the sender test
        /// below stops a click on the panel background from opening the dialog.
        /// </summary>
        void BrowseButton01_Click(object sender, EventArgs e)
        {
            // Only the browse button opens the template dialog.
            if (sender != this.UCTOPR_buttonC10)
                return;

            OpenFileDialog O = new OpenFileDialog();

            string strAll = ResourcesBase.PDN_Resources.GetString("Filter.All.Files");
            // Opens the dialog at the path already in textBoxC20, so the current choice is shown
            // again.
            O.FileName = this.UCTOPR_textBoxC20.Text;
            O.Title = ResourcesBase.PDN_Resources.GetString("FrmToolsOptions.Template.Prompt");
            // Puts the template filter pair first, then the all-files pair, joined by the
            // separator OpenFileDialog expects between pairs.
            string filter = ResourcesBase.PDN_Resources.GetString("FrmToolsOptions.Template.Filter") + "|" + strAll;
            O.Filter = filter;
            O.FilterIndex = 0;
            O.RestoreDirectory = true;

            // On Cancel or any result other than OK, textBoxC20 is left as it was.
            DialogResult dlgResult = O.ShowDialog(this);
            if (dlgResult == DialogResult.OK)
            {
                // Only update the text if the filename changed
                if (this.UCTOPR_textBoxC20.Text != O.FileName)
                {
                    this.UCTOPR_textBoxC20.Text = O.FileName;
                }

            }

            O.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.Windows.Forms.GroupBox UCTOPR_groupBoxA10;
        private System.Windows.Forms.GroupBox UCTOPR_groupBoxB20;
        private System.Windows.Forms.Label UCTOPR_labelB30;
        private ControlLib.DelayTextBox UCTOPR_textBoxB30;
        private System.Windows.Forms.Label UCTOPR_labelA10;
        private ControlLib.DelayTextBox UCTOPR_textBoxA10;
        /// <summary>
        /// Stays null unless non-visual components are added to it; Dispose checks for that before
        /// disposing it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox UCTOPR_groupBoxC30;
        private System.Windows.Forms.GroupBox UCTOPR_groupBoxD40;
        private System.Windows.Forms.Label UCTOPR_labelB50;
        private ControlLib.DelayTextBox UCTOPR_textBoxB50;
        private System.Windows.Forms.Label UCTOPR_labelB40;
        private ControlLib.DelayTextBox UCTOPR_textBoxB40;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxB20;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxB10;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxC10;
        private ControlLib.DelayTextBox UCTOPR_textBoxC20;
        private System.Windows.Forms.Label UCTOPR_labelD10;
        private ControlLib.DelayTextBox UCTOPR_textBoxD10;
        private System.Windows.Forms.Button UCTOPR_buttonC10;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxA20;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxA30;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxA40;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxA50;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxC12;
        private System.Windows.Forms.Label UCTOPR_labelA20;
        private System.Windows.Forms.CheckBox UCTOPR_checkBoxA32;
        private ControlLib.DelayTextBox UCTOPR_textBoxA60;
        private System.Windows.Forms.Label UCTOPR_labelA60;

        /// <summary>
        /// Creates every child control and suspends layout while it sets positions, sizes and tab
        /// order. It wires both the button's and the panel's Click to BrowseButton01_Click. Layout
        /// resumes only at the end, so positions are worked out once.
        /// </summary>
        private void InitializeComponent()
        {
            this.UCTOPR_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.UCTOPR_labelA20 = new System.Windows.Forms.Label();
            this.UCTOPR_checkBoxA32 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_checkBoxA50 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_checkBoxA40 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_checkBoxA30 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_checkBoxA20 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_textBoxA10 = new ControlLib.DelayTextBox();
            this.UCTOPR_labelA10 = new System.Windows.Forms.Label();
            this.UCTOPR_groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.UCTOPR_labelB50 = new System.Windows.Forms.Label();
            this.UCTOPR_textBoxB50 = new ControlLib.DelayTextBox();
            this.UCTOPR_labelB40 = new System.Windows.Forms.Label();
            this.UCTOPR_textBoxB40 = new ControlLib.DelayTextBox();
            this.UCTOPR_checkBoxB20 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_checkBoxB10 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_labelB30 = new System.Windows.Forms.Label();
            this.UCTOPR_textBoxB30 = new ControlLib.DelayTextBox();
            this.UCTOPR_groupBoxC30 = new System.Windows.Forms.GroupBox();
            this.UCTOPR_checkBoxC12 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_buttonC10 = new System.Windows.Forms.Button();
            this.UCTOPR_checkBoxC10 = new System.Windows.Forms.CheckBox();
            this.UCTOPR_textBoxC20 = new ControlLib.DelayTextBox();
            this.UCTOPR_groupBoxD40 = new System.Windows.Forms.GroupBox();
            this.UCTOPR_labelD10 = new System.Windows.Forms.Label();
            this.UCTOPR_textBoxD10 = new ControlLib.DelayTextBox();
            this.UCTOPR_textBoxA60 = new ControlLib.DelayTextBox();
            this.UCTOPR_labelA60 = new System.Windows.Forms.Label();
            this.UCTOPR_groupBoxA10.SuspendLayout();
            this.UCTOPR_groupBoxB20.SuspendLayout();
            this.UCTOPR_groupBoxC30.SuspendLayout();
            this.UCTOPR_groupBoxD40.SuspendLayout();
            this.SuspendLayout();
            // 
            // UCTOPR_groupBoxA10
            // 
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_textBoxA60);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_labelA60);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_labelA20);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_checkBoxA32);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_checkBoxA50);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_checkBoxA40);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_checkBoxA30);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_checkBoxA20);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_textBoxA10);
            this.UCTOPR_groupBoxA10.Controls.Add(this.UCTOPR_labelA10);
            this.UCTOPR_groupBoxA10.Location = new System.Drawing.Point(5, 1);
            this.UCTOPR_groupBoxA10.Name = "UCTOPR_groupBoxA10";
            this.UCTOPR_groupBoxA10.Size = new System.Drawing.Size(293, 156);
            this.UCTOPR_groupBoxA10.TabIndex = 0;
            this.UCTOPR_groupBoxA10.TabStop = false;
            this.UCTOPR_groupBoxA10.Text = "A10";
            // 
            // UCTOPR_labelA20
            // 
            this.UCTOPR_labelA20.AutoSize = true;
            this.UCTOPR_labelA20.Location = new System.Drawing.Point(22, 74);
            this.UCTOPR_labelA20.Name = "UCTOPR_labelA20";
            this.UCTOPR_labelA20.Size = new System.Drawing.Size(89, 13);
            this.UCTOPR_labelA20.TabIndex = 2;
            this.UCTOPR_labelA20.Text = "DXF Import Open";
            // 
            // UCTOPR_checkBoxA32
            // 
            this.UCTOPR_checkBoxA32.AutoSize = true;
            this.UCTOPR_checkBoxA32.Location = new System.Drawing.Point(165, 93);
            this.UCTOPR_checkBoxA32.Name = "UCTOPR_checkBoxA32";
            this.UCTOPR_checkBoxA32.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxA32.TabIndex = 4;
            this.UCTOPR_checkBoxA32.Text = "checkBox1";
            this.UCTOPR_checkBoxA32.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_checkBoxA50
            // 
            this.UCTOPR_checkBoxA50.AutoSize = true;
            this.UCTOPR_checkBoxA50.Location = new System.Drawing.Point(165, 53);
            this.UCTOPR_checkBoxA50.Name = "UCTOPR_checkBoxA50";
            this.UCTOPR_checkBoxA50.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxA50.TabIndex = 2;
            this.UCTOPR_checkBoxA50.Text = "checkBox1";
            this.UCTOPR_checkBoxA50.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_checkBoxA40
            // 
            this.UCTOPR_checkBoxA40.AutoSize = true;
            this.UCTOPR_checkBoxA40.Location = new System.Drawing.Point(23, 125);
            this.UCTOPR_checkBoxA40.Name = "UCTOPR_checkBoxA40";
            this.UCTOPR_checkBoxA40.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxA40.TabIndex = 5;
            this.UCTOPR_checkBoxA40.Text = "checkBox1";
            this.UCTOPR_checkBoxA40.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_checkBoxA30
            // 
            this.UCTOPR_checkBoxA30.AutoSize = true;
            this.UCTOPR_checkBoxA30.Location = new System.Drawing.Point(36, 93);
            this.UCTOPR_checkBoxA30.Name = "UCTOPR_checkBoxA30";
            this.UCTOPR_checkBoxA30.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxA30.TabIndex = 3;
            this.UCTOPR_checkBoxA30.Text = "checkBox1";
            this.UCTOPR_checkBoxA30.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_checkBoxA20
            // 
            this.UCTOPR_checkBoxA20.AutoSize = true;
            this.UCTOPR_checkBoxA20.Location = new System.Drawing.Point(23, 52);
            this.UCTOPR_checkBoxA20.Name = "UCTOPR_checkBoxA20";
            this.UCTOPR_checkBoxA20.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxA20.TabIndex = 1;
            this.UCTOPR_checkBoxA20.Text = "checkBox1";
            this.UCTOPR_checkBoxA20.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_textBoxA10
            // 
            this.UCTOPR_textBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOPR_textBoxA10.HideOnEnter = false;
            this.UCTOPR_textBoxA10.Location = new System.Drawing.Point(165, 19);
            this.UCTOPR_textBoxA10.Name = "UCTOPR_textBoxA10";
            this.UCTOPR_textBoxA10.Size = new System.Drawing.Size(107, 20);
            this.UCTOPR_textBoxA10.TabIndex = 0;
            this.UCTOPR_textBoxA10.UpperCase = false;
            // 
            // UCTOPR_labelA10
            // 
            this.UCTOPR_labelA10.AutoSize = true;
            this.UCTOPR_labelA10.Location = new System.Drawing.Point(22, 22);
            this.UCTOPR_labelA10.Name = "UCTOPR_labelA10";
            this.UCTOPR_labelA10.Size = new System.Drawing.Size(26, 13);
            this.UCTOPR_labelA10.TabIndex = 0;
            this.UCTOPR_labelA10.Text = "B10";
            // 
            // UCTOPR_groupBoxB20
            // 
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_labelB50);
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_textBoxB50);
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_labelB40);
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_textBoxB40);
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_checkBoxB20);
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_checkBoxB10);
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_labelB30);
            this.UCTOPR_groupBoxB20.Controls.Add(this.UCTOPR_textBoxB30);
            this.UCTOPR_groupBoxB20.Location = new System.Drawing.Point(5, 163);
            this.UCTOPR_groupBoxB20.Name = "UCTOPR_groupBoxB20";
            this.UCTOPR_groupBoxB20.Size = new System.Drawing.Size(293, 151);
            this.UCTOPR_groupBoxB20.TabIndex = 1;
            this.UCTOPR_groupBoxB20.TabStop = false;
            this.UCTOPR_groupBoxB20.Text = "B20";
            // 
            // UCTOPR_labelB50
            // 
            this.UCTOPR_labelB50.AutoSize = true;
            this.UCTOPR_labelB50.Location = new System.Drawing.Point(22, 123);
            this.UCTOPR_labelB50.Name = "UCTOPR_labelB50";
            this.UCTOPR_labelB50.Size = new System.Drawing.Size(26, 13);
            this.UCTOPR_labelB50.TabIndex = 6;
            this.UCTOPR_labelB50.Text = "B30";
            // 
            // UCTOPR_textBoxB50
            // 
            this.UCTOPR_textBoxB50.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOPR_textBoxB50.HideOnEnter = false;
            this.UCTOPR_textBoxB50.Location = new System.Drawing.Point(165, 121);
            this.UCTOPR_textBoxB50.Name = "UCTOPR_textBoxB50";
            this.UCTOPR_textBoxB50.Size = new System.Drawing.Size(107, 20);
            this.UCTOPR_textBoxB50.TabIndex = 7;
            this.UCTOPR_textBoxB50.UpperCase = false;
            // 
            // UCTOPR_labelB40
            // 
            this.UCTOPR_labelB40.AutoSize = true;
            this.UCTOPR_labelB40.Location = new System.Drawing.Point(22, 97);
            this.UCTOPR_labelB40.Name = "UCTOPR_labelB40";
            this.UCTOPR_labelB40.Size = new System.Drawing.Size(26, 13);
            this.UCTOPR_labelB40.TabIndex = 4;
            this.UCTOPR_labelB40.Text = "B30";
            // 
            // UCTOPR_textBoxB40
            // 
            this.UCTOPR_textBoxB40.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOPR_textBoxB40.HideOnEnter = false;
            this.UCTOPR_textBoxB40.Location = new System.Drawing.Point(165, 95);
            this.UCTOPR_textBoxB40.Name = "UCTOPR_textBoxB40";
            this.UCTOPR_textBoxB40.Size = new System.Drawing.Size(107, 20);
            this.UCTOPR_textBoxB40.TabIndex = 5;
            this.UCTOPR_textBoxB40.UpperCase = false;
            // 
            // UCTOPR_checkBoxB20
            // 
            this.UCTOPR_checkBoxB20.AutoSize = true;
            this.UCTOPR_checkBoxB20.Location = new System.Drawing.Point(23, 44);
            this.UCTOPR_checkBoxB20.Name = "UCTOPR_checkBoxB20";
            this.UCTOPR_checkBoxB20.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxB20.TabIndex = 1;
            this.UCTOPR_checkBoxB20.Text = "checkBox2";
            this.UCTOPR_checkBoxB20.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_checkBoxB10
            // 
            this.UCTOPR_checkBoxB10.AutoSize = true;
            this.UCTOPR_checkBoxB10.Location = new System.Drawing.Point(23, 20);
            this.UCTOPR_checkBoxB10.Name = "UCTOPR_checkBoxB10";
            this.UCTOPR_checkBoxB10.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxB10.TabIndex = 0;
            this.UCTOPR_checkBoxB10.Text = "checkBox1";
            this.UCTOPR_checkBoxB10.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_labelB30
            // 
            this.UCTOPR_labelB30.AutoSize = true;
            this.UCTOPR_labelB30.Location = new System.Drawing.Point(22, 71);
            this.UCTOPR_labelB30.Name = "UCTOPR_labelB30";
            this.UCTOPR_labelB30.Size = new System.Drawing.Size(26, 13);
            this.UCTOPR_labelB30.TabIndex = 2;
            this.UCTOPR_labelB30.Text = "B30";
            // 
            // UCTOPR_textBoxB30
            // 
            this.UCTOPR_textBoxB30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOPR_textBoxB30.HideOnEnter = false;
            this.UCTOPR_textBoxB30.Location = new System.Drawing.Point(165, 69);
            this.UCTOPR_textBoxB30.Name = "UCTOPR_textBoxB30";
            this.UCTOPR_textBoxB30.Size = new System.Drawing.Size(107, 20);
            this.UCTOPR_textBoxB30.TabIndex = 3;
            this.UCTOPR_textBoxB30.UpperCase = false;
            // 
            // UCTOPR_groupBoxC30
            // 
            this.UCTOPR_groupBoxC30.Controls.Add(this.UCTOPR_checkBoxC12);
            this.UCTOPR_groupBoxC30.Controls.Add(this.UCTOPR_buttonC10);
            this.UCTOPR_groupBoxC30.Controls.Add(this.UCTOPR_checkBoxC10);
            this.UCTOPR_groupBoxC30.Controls.Add(this.UCTOPR_textBoxC20);
            this.UCTOPR_groupBoxC30.Location = new System.Drawing.Point(318, 3);
            this.UCTOPR_groupBoxC30.Name = "UCTOPR_groupBoxC30";
            this.UCTOPR_groupBoxC30.Size = new System.Drawing.Size(293, 129);
            this.UCTOPR_groupBoxC30.TabIndex = 2;
            this.UCTOPR_groupBoxC30.TabStop = false;
            this.UCTOPR_groupBoxC30.Text = "C30";
            // 
            // UCTOPR_checkBoxC12
            // 
            this.UCTOPR_checkBoxC12.AutoSize = true;
            this.UCTOPR_checkBoxC12.Location = new System.Drawing.Point(22, 74);
            this.UCTOPR_checkBoxC12.Name = "UCTOPR_checkBoxC12";
            this.UCTOPR_checkBoxC12.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxC12.TabIndex = 4;
            this.UCTOPR_checkBoxC12.Text = "checkBox3";
            this.UCTOPR_checkBoxC12.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_buttonC10
            // 
            this.UCTOPR_buttonC10.Location = new System.Drawing.Point(237, 17);
            this.UCTOPR_buttonC10.Name = "UCTOPR_buttonC10";
            this.UCTOPR_buttonC10.Size = new System.Drawing.Size(33, 21);
            this.UCTOPR_buttonC10.TabIndex = 3;
            this.UCTOPR_buttonC10.Text = "...";
            this.UCTOPR_buttonC10.UseVisualStyleBackColor = true;
            this.UCTOPR_buttonC10.Click += new System.EventHandler(this.BrowseButton01_Click);
            // 
            // UCTOPR_checkBoxC10
            // 
            this.UCTOPR_checkBoxC10.AutoSize = true;
            this.UCTOPR_checkBoxC10.Location = new System.Drawing.Point(22, 22);
            this.UCTOPR_checkBoxC10.Name = "UCTOPR_checkBoxC10";
            this.UCTOPR_checkBoxC10.Size = new System.Drawing.Size(80, 17);
            this.UCTOPR_checkBoxC10.TabIndex = 0;
            this.UCTOPR_checkBoxC10.Text = "checkBox3";
            this.UCTOPR_checkBoxC10.UseVisualStyleBackColor = true;
            // 
            // UCTOPR_textBoxC20
            // 
            this.UCTOPR_textBoxC20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOPR_textBoxC20.HideOnEnter = false;
            this.UCTOPR_textBoxC20.Location = new System.Drawing.Point(22, 48);
            this.UCTOPR_textBoxC20.Name = "UCTOPR_textBoxC20";
            this.UCTOPR_textBoxC20.Size = new System.Drawing.Size(249, 20);
            this.UCTOPR_textBoxC20.TabIndex = 2;
            this.UCTOPR_textBoxC20.UpperCase = false;
            // 
            // UCTOPR_groupBoxD40
            // 
            this.UCTOPR_groupBoxD40.Controls.Add(this.UCTOPR_labelD10);
            this.UCTOPR_groupBoxD40.Controls.Add(this.UCTOPR_textBoxD10);
            this.UCTOPR_groupBoxD40.Location = new System.Drawing.Point(318, 163);
            this.UCTOPR_groupBoxD40.Name = "UCTOPR_groupBoxD40";
            this.UCTOPR_groupBoxD40.Size = new System.Drawing.Size(293, 76);
            this.UCTOPR_groupBoxD40.TabIndex = 3;
            this.UCTOPR_groupBoxD40.TabStop = false;
            this.UCTOPR_groupBoxD40.Text = "D40";
            // 
            // UCTOPR_labelD10
            // 
            this.UCTOPR_labelD10.AutoSize = true;
            this.UCTOPR_labelD10.Location = new System.Drawing.Point(22, 21);
            this.UCTOPR_labelD10.Name = "UCTOPR_labelD10";
            this.UCTOPR_labelD10.Size = new System.Drawing.Size(26, 13);
            this.UCTOPR_labelD10.TabIndex = 0;
            this.UCTOPR_labelD10.Text = "B30";
            // 
            // UCTOPR_textBoxD10
            // 
            this.UCTOPR_textBoxD10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOPR_textBoxD10.HideOnEnter = false;
            this.UCTOPR_textBoxD10.Location = new System.Drawing.Point(165, 19);
            this.UCTOPR_textBoxD10.Name = "UCTOPR_textBoxD10";
            this.UCTOPR_textBoxD10.Size = new System.Drawing.Size(107, 20);
            this.UCTOPR_textBoxD10.TabIndex = 1;
            this.UCTOPR_textBoxD10.UpperCase = false;
            // 
            // UCTOPR_textBoxA60
            // 
            this.UCTOPR_textBoxA60.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UCTOPR_textBoxA60.HideOnEnter = false;
            this.UCTOPR_textBoxA60.Location = new System.Drawing.Point(192, 123);
            this.UCTOPR_textBoxA60.Name = "UCTOPR_textBoxA60";
            this.UCTOPR_textBoxA60.Size = new System.Drawing.Size(80, 20);
            this.UCTOPR_textBoxA60.TabIndex = 9;
            this.UCTOPR_textBoxA60.UpperCase = false;
            // 
            // UCTOPR_labelA60
            // 
            this.UCTOPR_labelA60.AutoSize = true;
            this.UCTOPR_labelA60.Location = new System.Drawing.Point(129, 127);
            this.UCTOPR_labelA60.Name = "UCTOPR_labelA60";
            this.UCTOPR_labelA60.Size = new System.Drawing.Size(26, 13);
            this.UCTOPR_labelA60.TabIndex = 8;
            this.UCTOPR_labelA60.Text = "B10";
            // 
            // UCTOPR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UCTOPR_groupBoxD40);
            this.Controls.Add(this.UCTOPR_groupBoxC30);
            this.Controls.Add(this.UCTOPR_groupBoxB20);
            this.Controls.Add(this.UCTOPR_groupBoxA10);
            this.Name = "UCTOPR";
            this.Size = new System.Drawing.Size(614, 323);
            this.Click += new System.EventHandler(this.BrowseButton01_Click);
            this.UCTOPR_groupBoxA10.ResumeLayout(false);
            this.UCTOPR_groupBoxA10.PerformLayout();
            this.UCTOPR_groupBoxB20.ResumeLayout(false);
            this.UCTOPR_groupBoxB20.PerformLayout();
            this.UCTOPR_groupBoxC30.ResumeLayout(false);
            this.UCTOPR_groupBoxC30.PerformLayout();
            this.UCTOPR_groupBoxD40.ResumeLayout(false);
            this.UCTOPR_groupBoxD40.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
