/*
 * Shows and edits surface display settings: minor and major intervals, contour, triangle, active
 * and boundary flags, a boundary choice and three colour swatches, with a grid on a second tab.
 * Callers push values in with the LoadControl overloads and read them back with UnLoadControl.
 * Intervals cross as integers in thousandths and appear as decimals. The colours array is the
 * state the colour members share: LoadControl fills it and paints the swatch boxes, a
 * colour-button click changes it and calls SetDirty on UC, and UnLoadControl copies it out.
 * GetCurrentControl maps index numbers to controls, with the swatches at 6 to 8.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ControlLib
{
    /// <summary>
    /// Auto-generated UserControl with controls added on 21/11/2024 11:15:06.
    /// </summary>
    public class SurfaceSettings : System.Windows.Forms.UserControl
    {
        MCUserControl UC;
        private System.Windows.Forms.GroupBox SurfaceSettings_groupBoxA10;
        private System.Windows.Forms.Button SurfaceSettings_buttonA10;
        private DelayTextBox SurfaceSettings_textBoxA10;
        private System.Windows.Forms.Button SurfaceSettings_buttonA20;
        private DelayTextBox SurfaceSettings_textBoxA20;
        private System.Windows.Forms.Button SurfaceSettings_buttonA30;
        private DelayTextBox SurfaceSettings_textBoxA30;
        private System.Windows.Forms.CheckBox checkBoxTrianglesVisible;
        private System.Windows.Forms.CheckBox checkBoxContoursVisible;
        private DelayTextBox textBoxMajor;
        private System.Windows.Forms.Label labelMajor;
        private DelayTextBox textBoxMinor;
        private System.Windows.Forms.Label labelMinor;
        private System.Windows.Forms.CheckBox checkBoxActive;
        private System.Windows.Forms.GroupBox SurfaceSettings_groupBoxB20;
        private DelayComboTextBox comboBoxBoundary;
        private System.Windows.Forms.CheckBox checkBoxBoundary;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage10;
        private System.Windows.Forms.TabPage tabPage20;
        private System.Windows.Forms.DataGridView dataGridView2;
        /// <summary>
        /// Three slots; slot 0 to 2 belongs to button A10 to A30 and to control index 6 to 8.
        /// </summary>
        public System.Drawing.Color[] colours = new System.Drawing.Color[3];
        /// <summary>
        /// Index of the first swatch box in GetCurrentControl; adding a slot number 0 to 2 reaches
        /// that slot's box.
        /// </summary>
        private int firstColorControlIndex = 6;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor called when control is created
        /// </summary>
        public SurfaceSettings() {
            InitializeComponent();

            // UC is told through SetDirty whenever a colour button changes a colour.
            UC = new MCUserControl(this);
        }

        /// <summary>
        /// Load data from application class and display on control
        /// </summary>
        public void LoadControl(int  minor, int major, bool contours, bool triangles, bool active, bool bound,
                                string boundary, bool allowActive)
        {
            // Values arrive in thousandths, so a minor value of 2500 shows as "2.5" in the current
            // culture's format.
            textBoxMinor.Text = ((double)minor / 1000).ToString();
            textBoxMajor.Text = ((double)major / 1000).ToString();
            checkBoxContoursVisible.Checked = contours;
            checkBoxTrianglesVisible.Checked = triangles;
            checkBoxActive.Checked = active;
            checkBoxBoundary.Checked = bound;
            comboBoxBoundary.Text = boundary;
            checkBoxActive.Enabled = allowActive;
            // The boundary combo is enabled here only when the boundary flag is set.
            comboBoxBoundary.Enabled = bound;
       }

        public void LoadControl(int[] data) {
           // Starting at 6 makes the first value paint SurfaceSettings_textBoxA10.
           int dataCounter = firstColorControlIndex, index= 0;
           TextBox textbox = null;
            // Each value is a Win32 colour; data must hold at most three values, one per slot of
            // colours.
            foreach(int i in data) {
                colours[index] = ColorTranslator.FromWin32(i);
                textbox = (TextBox)GetCurrentControl(dataCounter);
                if (textbox != null) { textbox.BackColor = colours[index]; }
                dataCounter++;index++;
            }
        }
 
        public void UnLoadControl(
                            ref int  minor, ref int  major, ref bool contours, ref bool triangles, ref bool active, 
                            ref bool bound, ref string boundary)
        {
            double x = 0.0;
            // Text that fails to parse leaves the caller's value unchanged; "2.5" becomes 2500,
            // and the cast truncates, so "0.0015" becomes 1.
            if(double.TryParse(textBoxMinor.Text, out x))
                minor = (int)(x * 1000.0);
            if (double.TryParse(textBoxMajor.Text, out x))
                major = (int)(x * 1000.0);

            contours  = checkBoxContoursVisible.Checked;
            triangles = checkBoxTrianglesVisible.Checked;
            active    = checkBoxActive.Checked;
            bound     = checkBoxBoundary.Checked;
            boundary  = comboBoxBoundary.Text;
        }

        public void UnLoadControl(ref int[] data) {
            int index = 0;
            // data must have room for all three colours.
            foreach (Color c in colours) { data[index++] = ColorTranslator.ToWin32(c); }
        }
        public DataGridView GetDataGrid { get { return dataGridView2;  } }

        /// <summary>
        /// Set the header text for grouping frame A10
        /// </summary>
        public void SetFrameAText(string data) { SurfaceSettings_groupBoxA10.Text = data; }

        /// <summary>
        /// Set the header text for grouping frame B20
        /// </summary>
        public void SetFrameBText(string data) { SurfaceSettings_groupBoxB20.Text = data; }

        public ComboBox GetComboBoundary() { return comboBoxBoundary; }

        /// <summary>
        /// Return Control based on index
        /// </summary>
        public virtual System.Windows.Forms.Control GetCurrentControl(int ix) {
            Control ctrl = null;

            // Only indexes 1 to 10 map to a control; any other index returns null.
            switch (ix) {
                case 1: ctrl = textBoxMinor;             break;
                case 2: ctrl = textBoxMajor;             break;
                case 3: ctrl = checkBoxActive;           break;
                case 4: ctrl = checkBoxContoursVisible;  break;
                case 5: ctrl = checkBoxTrianglesVisible; break;
                case 6: ctrl = SurfaceSettings_textBoxA10; break;
                case 7: ctrl = SurfaceSettings_textBoxA20; break;
                case 8: ctrl = SurfaceSettings_textBoxA30; break;
                case 9: ctrl = checkBoxBoundary;         break;
                case 10:ctrl = comboBoxBoundary;         break;

                default:
                break;
            }
            return ctrl;
        }


        private void SurfaceSettings_ColourButton_Click(object sender, System.EventArgs e) {
            Button btn = (Button)sender;
            int index = 0;
            // A button name not listed here falls back to slot 0.
            switch (btn.Name)
            {
                case "SurfaceSettings_buttonA10": index = 0; break;
                case "SurfaceSettings_buttonA20": index = 1; break;
                case "SurfaceSettings_buttonA30": index = 2; break;
            }
            TextBox tb = (TextBox)GetCurrentControl(index + firstColorControlIndex);
            if (tb != null) {
                // GetColor receives the current back colour, and its result becomes the new one.
                tb.BackColor = ControlLib.MCUserControl.GetColor(tb.BackColor);
                // Choosing the same colour again leaves colours, the text and the dirty state
                // alone.
                if (colours[index] != tb.BackColor) {
                    colours[index] = tb.BackColor;
                    tb.Text = tb.Text + " ";
                    UC.SetDirty();
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: both group boxes sit on tabPage10 and the grid fills tabPage20. All
        /// three colour buttons share one click handler, which tells them apart by Name.
        /// </summary>
        private void InitializeComponent() {
            this.SurfaceSettings_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.checkBoxActive = new System.Windows.Forms.CheckBox();
            this.checkBoxTrianglesVisible = new System.Windows.Forms.CheckBox();
            this.checkBoxContoursVisible = new System.Windows.Forms.CheckBox();
            this.textBoxMajor = new DelayTextBox();
            this.labelMajor = new System.Windows.Forms.Label();
            this.textBoxMinor = new DelayTextBox();
            this.labelMinor = new System.Windows.Forms.Label();
            this.SurfaceSettings_buttonA30 = new System.Windows.Forms.Button();
            this.SurfaceSettings_textBoxA30 = new DelayTextBox();
            this.SurfaceSettings_buttonA10 = new System.Windows.Forms.Button();
            this.SurfaceSettings_textBoxA10 = new DelayTextBox();
            this.SurfaceSettings_buttonA20 = new System.Windows.Forms.Button();
            this.SurfaceSettings_textBoxA20 = new DelayTextBox();
            this.SurfaceSettings_groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.comboBoxBoundary = new DelayComboTextBox();
            this.checkBoxBoundary = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage10 = new System.Windows.Forms.TabPage();
            this.tabPage20 = new System.Windows.Forms.TabPage();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.SurfaceSettings_groupBoxA10.SuspendLayout();
            this.SurfaceSettings_groupBoxB20.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage10.SuspendLayout();
            this.tabPage20.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.SuspendLayout();
            // 
            // SurfaceSettings_groupBoxA10
            // 
            this.SurfaceSettings_groupBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.checkBoxActive);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.checkBoxTrianglesVisible);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.checkBoxContoursVisible);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.textBoxMajor);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.labelMajor);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.textBoxMinor);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.labelMinor);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.SurfaceSettings_buttonA30);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.SurfaceSettings_textBoxA30);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.SurfaceSettings_buttonA10);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.SurfaceSettings_textBoxA10);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.SurfaceSettings_buttonA20);
            this.SurfaceSettings_groupBoxA10.Controls.Add(this.SurfaceSettings_textBoxA20);
            this.SurfaceSettings_groupBoxA10.Location = new System.Drawing.Point(2, 6);
            this.SurfaceSettings_groupBoxA10.Name = "SurfaceSettings_groupBoxA10";
            this.SurfaceSettings_groupBoxA10.Size = new System.Drawing.Size(271, 206);
            this.SurfaceSettings_groupBoxA10.TabIndex = 0;
            this.SurfaceSettings_groupBoxA10.TabStop = false;
            this.SurfaceSettings_groupBoxA10.Text = "A10";
            // 
            // checkBoxActive
            // 
            this.checkBoxActive.AutoSize = true;
            this.checkBoxActive.Location = new System.Drawing.Point(16, 74);
            this.checkBoxActive.Name = "checkBoxActive";
            this.checkBoxActive.Size = new System.Drawing.Size(95, 17);
            this.checkBoxActive.TabIndex = 2;
            this.checkBoxActive.Text = "Surface active";
            this.checkBoxActive.UseVisualStyleBackColor = true;
            // 
            // checkBoxTrianglesVisible
            // 
            this.checkBoxTrianglesVisible.AutoSize = true;
            this.checkBoxTrianglesVisible.Location = new System.Drawing.Point(151, 97);
            this.checkBoxTrianglesVisible.Name = "checkBoxTrianglesVisible";
            this.checkBoxTrianglesVisible.Size = new System.Drawing.Size(102, 17);
            this.checkBoxTrianglesVisible.TabIndex = 4;
            this.checkBoxTrianglesVisible.Text = "Triangles Visible";
            this.checkBoxTrianglesVisible.UseVisualStyleBackColor = true;
            // 
            // checkBoxContoursVisible
            // 
            this.checkBoxContoursVisible.AutoSize = true;
            this.checkBoxContoursVisible.Location = new System.Drawing.Point(152, 74);
            this.checkBoxContoursVisible.Name = "checkBoxContoursVisible";
            this.checkBoxContoursVisible.Size = new System.Drawing.Size(101, 17);
            this.checkBoxContoursVisible.TabIndex = 3;
            this.checkBoxContoursVisible.Text = "Contours Visible";
            this.checkBoxContoursVisible.UseVisualStyleBackColor = true;
            // 
            // textBoxMajor
            // 
            this.textBoxMajor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMajor.HideOnEnter = false;
            this.textBoxMajor.Location = new System.Drawing.Point(152, 40);
            this.textBoxMajor.Name = "textBoxMajor";
            this.textBoxMajor.Size = new System.Drawing.Size(104, 20);
            this.textBoxMajor.TabIndex = 1;
            this.textBoxMajor.UpperCase = false;
            // 
            // labelMajor
            // 
            this.labelMajor.AutoSize = true;
            this.labelMajor.Location = new System.Drawing.Point(13, 43);
            this.labelMajor.Name = "labelMajor";
            this.labelMajor.Size = new System.Drawing.Size(76, 13);
            this.labelMajor.TabIndex = 2;
            this.labelMajor.Text = "Major Intervals";
            // 
            // textBoxMinor
            // 
            this.textBoxMinor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMinor.HideOnEnter = false;
            this.textBoxMinor.Location = new System.Drawing.Point(152, 16);
            this.textBoxMinor.Name = "textBoxMinor";
            this.textBoxMinor.Size = new System.Drawing.Size(105, 20);
            this.textBoxMinor.TabIndex = 0;
            this.textBoxMinor.UpperCase = false;
            // 
            // labelMinor
            // 
            this.labelMinor.AutoSize = true;
            this.labelMinor.Location = new System.Drawing.Point(13, 19);
            this.labelMinor.Name = "labelMinor";
            this.labelMinor.Size = new System.Drawing.Size(71, 13);
            this.labelMinor.TabIndex = 0;
            this.labelMinor.Text = "Minor Interval";
            // 
            // SurfaceSettings_buttonA30
            // 
            this.SurfaceSettings_buttonA30.Location = new System.Drawing.Point(16, 176);
            this.SurfaceSettings_buttonA30.Name = "SurfaceSettings_buttonA30";
            this.SurfaceSettings_buttonA30.Size = new System.Drawing.Size(111, 20);
            this.SurfaceSettings_buttonA30.TabIndex = 9;
            this.SurfaceSettings_buttonA30.Text = "button1";
            this.SurfaceSettings_buttonA30.UseVisualStyleBackColor = true;
            this.SurfaceSettings_buttonA30.Click += new System.EventHandler(this.SurfaceSettings_ColourButton_Click);
            // 
            // SurfaceSettings_textBoxA30
            // 
            this.SurfaceSettings_textBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SurfaceSettings_textBoxA30.HideOnEnter = false;
            this.SurfaceSettings_textBoxA30.Location = new System.Drawing.Point(152, 176);
            this.SurfaceSettings_textBoxA30.Name = "SurfaceSettings_textBoxA30";
            this.SurfaceSettings_textBoxA30.Size = new System.Drawing.Size(104, 20);
            this.SurfaceSettings_textBoxA30.TabIndex = 10;
            this.SurfaceSettings_textBoxA30.TabStop = false;
            this.SurfaceSettings_textBoxA30.UpperCase = false;
            // 
            // SurfaceSettings_buttonA10
            // 
            this.SurfaceSettings_buttonA10.Location = new System.Drawing.Point(16, 126);
            this.SurfaceSettings_buttonA10.Name = "SurfaceSettings_buttonA10";
            this.SurfaceSettings_buttonA10.Size = new System.Drawing.Size(111, 20);
            this.SurfaceSettings_buttonA10.TabIndex = 5;
            this.SurfaceSettings_buttonA10.Text = "button1";
            this.SurfaceSettings_buttonA10.UseVisualStyleBackColor = true;
            this.SurfaceSettings_buttonA10.Click += new System.EventHandler(this.SurfaceSettings_ColourButton_Click);
            // 
            // SurfaceSettings_textBoxA10
            // 
            this.SurfaceSettings_textBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SurfaceSettings_textBoxA10.HideOnEnter = false;
            this.SurfaceSettings_textBoxA10.Location = new System.Drawing.Point(152, 126);
            this.SurfaceSettings_textBoxA10.Name = "SurfaceSettings_textBoxA10";
            this.SurfaceSettings_textBoxA10.Size = new System.Drawing.Size(104, 20);
            this.SurfaceSettings_textBoxA10.TabIndex = 6;
            this.SurfaceSettings_textBoxA10.TabStop = false;
            this.SurfaceSettings_textBoxA10.UpperCase = false;
            // 
            // SurfaceSettings_buttonA20
            // 
            this.SurfaceSettings_buttonA20.Location = new System.Drawing.Point(16, 151);
            this.SurfaceSettings_buttonA20.Name = "SurfaceSettings_buttonA20";
            this.SurfaceSettings_buttonA20.Size = new System.Drawing.Size(111, 20);
            this.SurfaceSettings_buttonA20.TabIndex = 7;
            this.SurfaceSettings_buttonA20.Text = "button1";
            this.SurfaceSettings_buttonA20.UseVisualStyleBackColor = true;
            this.SurfaceSettings_buttonA20.Click += new System.EventHandler(this.SurfaceSettings_ColourButton_Click);
            // 
            // SurfaceSettings_textBoxA20
            // 
            this.SurfaceSettings_textBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SurfaceSettings_textBoxA20.HideOnEnter = false;
            this.SurfaceSettings_textBoxA20.Location = new System.Drawing.Point(152, 151);
            this.SurfaceSettings_textBoxA20.Name = "SurfaceSettings_textBoxA20";
            this.SurfaceSettings_textBoxA20.Size = new System.Drawing.Size(104, 20);
            this.SurfaceSettings_textBoxA20.TabIndex = 8;
            this.SurfaceSettings_textBoxA20.TabStop = false;
            this.SurfaceSettings_textBoxA20.UpperCase = false;
            // 
            // SurfaceSettings_groupBoxB20
            // 
            this.SurfaceSettings_groupBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SurfaceSettings_groupBoxB20.Controls.Add(this.comboBoxBoundary);
            this.SurfaceSettings_groupBoxB20.Controls.Add(this.checkBoxBoundary);
            this.SurfaceSettings_groupBoxB20.Location = new System.Drawing.Point(3, 218);
            this.SurfaceSettings_groupBoxB20.Name = "SurfaceSettings_groupBoxB20";
            this.SurfaceSettings_groupBoxB20.Size = new System.Drawing.Size(270, 45);
            this.SurfaceSettings_groupBoxB20.TabIndex = 1;
            this.SurfaceSettings_groupBoxB20.TabStop = false;
            this.SurfaceSettings_groupBoxB20.Text = "B20";
            // 
            // comboBoxBoundary
            // 
            this.comboBoxBoundary.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxBoundary.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBoundary.HideOnEnter = false;
            this.comboBoxBoundary.Location = new System.Drawing.Point(111, 16);
            this.comboBoxBoundary.Name = "comboBoxBoundary";
            this.comboBoxBoundary.Size = new System.Drawing.Size(144, 21);
            this.comboBoxBoundary.TabIndex = 1;
            this.comboBoxBoundary.TabStop = false;
            this.comboBoxBoundary.UpperCase = false;
            // 
            // checkBoxBoundary
            // 
            this.checkBoxBoundary.AutoSize = true;
            this.checkBoxBoundary.Location = new System.Drawing.Point(16, 19);
            this.checkBoxBoundary.Name = "checkBoxBoundary";
            this.checkBoxBoundary.Size = new System.Drawing.Size(71, 17);
            this.checkBoxBoundary.TabIndex = 0;
            this.checkBoxBoundary.Text = "Boundary";
            this.checkBoxBoundary.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage10);
            this.tabControl1.Controls.Add(this.tabPage20);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(287, 293);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage10
            // 
            this.tabPage10.Controls.Add(this.SurfaceSettings_groupBoxA10);
            this.tabPage10.Controls.Add(this.SurfaceSettings_groupBoxB20);
            this.tabPage10.Location = new System.Drawing.Point(4, 22);
            this.tabPage10.Name = "tabPage10";
            this.tabPage10.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage10.Size = new System.Drawing.Size(279, 267);
            this.tabPage10.TabIndex = 0;
            this.tabPage10.Text = "tabPage1";
            this.tabPage10.UseVisualStyleBackColor = true;
            // 
            // tabPage20
            // 
            this.tabPage20.Controls.Add(this.dataGridView2);
            this.tabPage20.Location = new System.Drawing.Point(4, 22);
            this.tabPage20.Name = "tabPage20";
            this.tabPage20.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage20.Size = new System.Drawing.Size(279, 267);
            this.tabPage20.TabIndex = 1;
            this.tabPage20.Text = "tabPage2";
            this.tabPage20.UseVisualStyleBackColor = true;
            // 
            // dataGridView2
            // 
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView2.Location = new System.Drawing.Point(3, 3);
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.Size = new System.Drawing.Size(273, 261);
            this.dataGridView2.TabIndex = 1;
            // 
            // SurfaceSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "SurfaceSettings";
            this.Size = new System.Drawing.Size(287, 293);
            this.SurfaceSettings_groupBoxA10.ResumeLayout(false);
            this.SurfaceSettings_groupBoxA10.PerformLayout();
            this.SurfaceSettings_groupBoxB20.ResumeLayout(false);
            this.SurfaceSettings_groupBoxB20.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage10.ResumeLayout(false);
            this.tabPage20.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
