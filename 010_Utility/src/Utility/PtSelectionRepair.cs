/*
 * Lets the user pick a point-selection layer in an .mcd file and repair it. When the form loads it
 * asks for a file and reads it into an MCD_Data object kept for the form's lifetime. It then lists
 * the layers recognised as point selections, and the Repair button passes the chosen layer name,
 * that data and the path to Repair.RepairPS.
 */
using System;
using System.Windows.Forms;
using System.IO;
using File_MCD;


namespace Utility {
    public class PtSelectionRepair : Form {
        private Label label1;
        private ListBox listBox1;
        private Button button1;
        private Button button2;
        private OpenFileDialog openFileDialog1;
        private const int ButtonWidth = 90;
        private const int Margin = 10;

        MCD_Data mcd = new();
        string path = string.Empty;

        public PtSelectionRepair() {
            InitializeComponent();
            openFileDialog1.Title = "Open File";
            openFileDialog1.DefaultExt = "mcd";
            openFileDialog1.Filter = "valroNia mcd files(*.mcd)|*.mcd";
            // The file dialog runs from Load, so it appears as the form first opens; cancelling it
            // exits the application.
            Load += PtSelectionRepair_Load;
            }

        private void PtSelectionRepair_Load(object sender, EventArgs e) {
            DialogResult result;
            result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK) {
                path = openFileDialog1.FileName;
                mcd.Name(openFileDialog1.FileName);
                mcd.ReadMCDFile();

                // Point-selection layers are recognised by '\u2022' as the first character of the
                // name.
                foreach (MClayer l in mcd.MClayerlist)
                    if (l.name[0] == '\u2022') {
                        listBox1.Items.Add(l.name);
                        }
                // Brings the form forward again after the modal dialog closes.
                Activate();
                }
            else
                Application.Exit();
            }


        private void button1_Click(object sender, EventArgs e) {
            // With nothing selected the name is empty and Repair does nothing.
            string layerName = listBox1.SelectedItem?.ToString() ?? string.Empty;
            if (layerName != string.Empty) {
                Repair.RepairPS(mcd, path, layerName);
                }
            }

        private void button2_Click(object sender, EventArgs e) {
            Close();
            }

        private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e) {

            }
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(35, 10);
            this.label1.AutoSize = true;
            this.label1.Text = "Select Point Selection to Repair:";
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(35, 30);
            this.listBox1.Size = new System.Drawing.Size(270, 180);
            this.listBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(50, 220);
            this.button1.Text = "Repair";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(200, 220);
            this.button2.Text = "Cancel";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // PtSelectionRepair
            // 
            this.ClientSize = new System.Drawing.Size(350, 260);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.label1);
            this.Text = "Point Selection Repair Tool";
            this.AcceptButton = this.button1; // Set default button
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
