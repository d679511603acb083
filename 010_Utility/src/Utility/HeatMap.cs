/*
 * Edits the contour heat map parameters in a dialog that opens with the saved user settings. OK
 * copies the values to the public fields, writes the box texts back to the settings and closes
 * with OK, but only when every box parses and lies in range. The caller reads the fields after
 * that.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Utility.Properties;

namespace Utility
{
    /// <summary>
    /// The contour heat map parameters: the ACI colour and colour step of the cut bands (below the
    /// base contour) and of the fill bands, the base contour, the contour interval and the layer
    /// transparency. The boxes start from the user settings; OK checks and stores them and sets
    /// the fields. Cancel, or a value that does not read, leaves cutstartColor 0.
    /// </summary>
    public class HeatMap : Form
    {
        public short cutstartColor;
        public short cutInterval;
        public short fillstartColor;
        public short fillInterval;
        public short transparency;
        public double baseContour;
        public double contourInterval;

        private TextBox cutColourBox;
        private TextBox cutIncBox;
        private TextBox fillColourBox;
        private TextBox fillIncBox;
        private TextBox baseContourBox;
        private TextBox contourIntervalBox;
        private TextBox transparencyBox;
        private Button okButton;
        private Button cancelButton;

        public HeatMap()
        {
            InitializeComponent();
            Settings settings = Settings.Default;
            cutColourBox.Text = settings.CutColour;
            cutIncBox.Text = settings.CutInc;
            fillColourBox.Text = settings.FillColour;
            fillIncBox.Text = settings.FillInc;
            baseContourBox.Text = settings.BaseCont;
            contourIntervalBox.Text = settings.ContInt;
            // Transparency is the only setting kept as a number; the others are stored as the text
            // that was typed.
            transparencyBox.Text = settings.Transp.ToString();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            short cutColour, cutInc, fillColour, fillInc, transp;
            double baseCont, contInt;
            // The chain stops at the first failure. Colours must be 1 to 256, the colour steps may
            // be any short including a negative one, the base contour any number in the current
            // culture, the interval above 0 and the transparency 0 to 90. A transparency of 95,
            // for example, fails after every other test passes.
            if (!short.TryParse(cutColourBox.Text, out cutColour) || cutColour < 1 || cutColour > 256 ||
                !short.TryParse(cutIncBox.Text, out cutInc) ||
                !short.TryParse(fillColourBox.Text, out fillColour) || fillColour < 1 || fillColour > 256 ||
                !short.TryParse(fillIncBox.Text, out fillInc) ||
                !double.TryParse(baseContourBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out baseCont) ||
                !double.TryParse(contourIntervalBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out contInt) || contInt <= 0 ||
                !short.TryParse(transparencyBox.Text, out transp) || transp < 0 || transp > 90)
            {
                MessageBox.Show("Colours are 1 to 256, the interval is above 0 and the transparency 0 to 90.", "Contour Heat Map");
                return;
            }

            // The fields are set only after every value has passed, so a rejected attempt leaves
            // them unchanged.
            cutstartColor = cutColour;
            cutInterval = cutInc;
            fillstartColor = fillColour;
            fillInterval = fillInc;
            baseContour = baseCont;
            contourInterval = contInt;
            transparency = transp;

            Settings settings = Settings.Default;
            settings.CutColour = cutColourBox.Text;
            settings.CutInc = cutIncBox.Text;
            settings.FillColour = fillColourBox.Text;
            settings.FillInc = fillIncBox.Text;
            settings.BaseCont = baseContourBox.Text;
            settings.ContInt = contourIntervalBox.Text;
            settings.Transp = transp;
            settings.Save();

            // The OK button carries no DialogResult of its own, so the result is set here before
            // closing.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Builds one label and one box per row, 32 pixels apart, with each label 3 pixels below
        /// the top of its box. The seventh box sits at 207, above the buttons at 250.
        /// </summary>
        private void InitializeComponent()
        {
            this.cutColourBox = new System.Windows.Forms.TextBox();
            this.cutIncBox = new System.Windows.Forms.TextBox();
            this.fillColourBox = new System.Windows.Forms.TextBox();
            this.fillIncBox = new System.Windows.Forms.TextBox();
            this.baseContourBox = new System.Windows.Forms.TextBox();
            this.contourIntervalBox = new System.Windows.Forms.TextBox();
            this.transparencyBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            string[] captions = { "Cut start colour (ACI):", "Cut colour step:", "Fill start colour (ACI):", "Fill colour step:", "Base contour:", "Contour interval:", "Transparency (%):" };
            TextBox[] fields = { cutColourBox, cutIncBox, fillColourBox, fillIncBox, baseContourBox, contourIntervalBox, transparencyBox };
            for (int i = 0; i < fields.Length; i++)
            {
                this.Controls.Add(new System.Windows.Forms.Label { Text = captions[i], Location = new System.Drawing.Point(15, 18 + 32 * i), AutoSize = true });
                fields[i].Location = new System.Drawing.Point(180, 15 + 32 * i);
                fields[i].Width = 80;
                this.Controls.Add(fields[i]);
            }
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(60, 250);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(170, 250);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // HeatMap
            // 
            this.ClientSize = new System.Drawing.Size(290, 290);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.Text = "Contour Heat Map";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
