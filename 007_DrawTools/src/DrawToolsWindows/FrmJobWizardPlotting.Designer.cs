namespace DrawToolsWindows
{
    #region Partial Class
    public partial class FrmJobWizardPlotting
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelPloScale = new System.Windows.Forms.Label();
            this.textBoxPloScale = new System.Windows.Forms.TextBox();
            this.labelPloSheet = new System.Windows.Forms.Label();
            this.textBoxPloSheet = new ControlLib.DelayComboTextBox();
            this.labelPloNorth = new System.Windows.Forms.Label();
            this.textBoxPloNorth = new ControlLib.SymbolComboBox();
            this.radioButtonPloAnnoAuto = new System.Windows.Forms.RadioButton();
            this.radioButtonPloAnnoManual = new System.Windows.Forms.RadioButton();
            this.labelPloAnnotation = new System.Windows.Forms.GroupBox();
            this.labelPloNumber = new System.Windows.Forms.Label();
            this.textBoxPloNumber = new System.Windows.Forms.TextBox();
            this.labelPloNumberOf = new System.Windows.Forms.Label();
            this.textBoxPloNumberTotal = new System.Windows.Forms.TextBox();
            this.textBoxPloPerimeter = new System.Windows.Forms.TextBox();
            this.labelPloPerimeter = new System.Windows.Forms.Label();
            this.textBoxPloArea = new System.Windows.Forms.TextBox();
            this.labelPloLot = new System.Windows.Forms.Label();
            this.labelPloNo = new System.Windows.Forms.Label();
            this.labelPloArea = new System.Windows.Forms.Label();
            this.labelPloAnnotation.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPloScale
            // 
            this.labelPloScale.AutoSize = true;
            this.labelPloScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloScale.Location = new System.Drawing.Point(60, 33);
            this.labelPloScale.Name = "labelPloScale";
            this.labelPloScale.Size = new System.Drawing.Size(69, 16);
            this.labelPloScale.TabIndex = 8;
            this.labelPloScale.Text = "Plot Scale";
            // 
            // textBoxPloScale
            // 
            this.textBoxPloScale.Location = new System.Drawing.Point(240, 32);
            this.textBoxPloScale.Name = "textBoxPloScale";
            this.textBoxPloScale.Size = new System.Drawing.Size(82, 20);
            this.textBoxPloScale.TabIndex = 0;
            // 
            // labelPloSheet
            // 
            this.labelPloSheet.AutoSize = true;
            this.labelPloSheet.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloSheet.Location = new System.Drawing.Point(60, 66);
            this.labelPloSheet.Name = "labelPloSheet";
            this.labelPloSheet.Size = new System.Drawing.Size(71, 16);
            this.labelPloSheet.TabIndex = 10;
            this.labelPloSheet.Text = "Title Block";
            // 
            // textBoxPloSheet
            // 
            this.textBoxPloSheet.HideOnEnter = false;
            this.textBoxPloSheet.Location = new System.Drawing.Point(240, 65);
            this.textBoxPloSheet.Name = "textBoxPloSheet";
            this.textBoxPloSheet.Size = new System.Drawing.Size(175, 21);
            this.textBoxPloSheet.TabIndex = 1;
            this.textBoxPloSheet.UpperCase = false;
            // 
            // labelPloNorth
            // 
            this.labelPloNorth.AutoSize = true;
            this.labelPloNorth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloNorth.Location = new System.Drawing.Point(60, 100);
            this.labelPloNorth.Name = "labelPloNorth";
            this.labelPloNorth.Size = new System.Drawing.Size(122, 16);
            this.labelPloNorth.TabIndex = 12;
            this.labelPloNorth.Text = "North Point Symbol";
            // 
            // textBoxPloNorth
            // 
            this.textBoxPloNorth.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.textBoxPloNorth.FormattingEnabled = true;
            this.textBoxPloNorth.HideOnEnter = false;
            this.textBoxPloNorth.ItemHeight = 16;
            this.textBoxPloNorth.Location = new System.Drawing.Point(240, 99);
            this.textBoxPloNorth.Name = "textBoxPloNorth";
            this.textBoxPloNorth.Size = new System.Drawing.Size(175, 22);
            this.textBoxPloNorth.TabIndex = 2;
            this.textBoxPloNorth.UpperCase = false;
            // 
            // radioButtonPloAnnoAuto
            // 
            this.radioButtonPloAnnoAuto.AutoSize = true;
            this.radioButtonPloAnnoAuto.Location = new System.Drawing.Point(131, 22);
            this.radioButtonPloAnnoAuto.Name = "radioButtonPloAnnoAuto";
            this.radioButtonPloAnnoAuto.Size = new System.Drawing.Size(85, 20);
            this.radioButtonPloAnnoAuto.TabIndex = 0;
            this.radioButtonPloAnnoAuto.TabStop = true;
            this.radioButtonPloAnnoAuto.Text = "Automatic";
            this.radioButtonPloAnnoAuto.UseVisualStyleBackColor = true;
            // 
            // radioButtonPloAnnoManual
            // 
            this.radioButtonPloAnnoManual.AutoSize = true;
            this.radioButtonPloAnnoManual.Location = new System.Drawing.Point(261, 23);
            this.radioButtonPloAnnoManual.Name = "radioButtonPloAnnoManual";
            this.radioButtonPloAnnoManual.Size = new System.Drawing.Size(70, 20);
            this.radioButtonPloAnnoManual.TabIndex = 1;
            this.radioButtonPloAnnoManual.TabStop = true;
            this.radioButtonPloAnnoManual.Text = "Manual";
            this.radioButtonPloAnnoManual.UseVisualStyleBackColor = true;
            // 
            // labelPloAnnotation
            // 
            this.labelPloAnnotation.Controls.Add(this.radioButtonPloAnnoManual);
            this.labelPloAnnotation.Controls.Add(this.radioButtonPloAnnoAuto);
            this.labelPloAnnotation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloAnnotation.Location = new System.Drawing.Point(63, 210);
            this.labelPloAnnotation.Name = "labelPloAnnotation";
            this.labelPloAnnotation.Size = new System.Drawing.Size(352, 61);
            this.labelPloAnnotation.TabIndex = 7;
            this.labelPloAnnotation.TabStop = false;
            this.labelPloAnnotation.Text = "Line / Arc Annotation";
            // 
            // labelPloNumber
            // 
            this.labelPloNumber.AutoSize = true;
            this.labelPloNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloNumber.Location = new System.Drawing.Point(60, 134);
            this.labelPloNumber.Name = "labelPloNumber";
            this.labelPloNumber.Size = new System.Drawing.Size(61, 16);
            this.labelPloNumber.TabIndex = 17;
            this.labelPloNumber.Text = "Plan Set:";
            // 
            // textBoxPloNumber
            // 
            this.textBoxPloNumber.Location = new System.Drawing.Point(280, 133);
            this.textBoxPloNumber.Name = "textBoxPloNumber";
            this.textBoxPloNumber.Size = new System.Drawing.Size(42, 20);
            this.textBoxPloNumber.TabIndex = 3;
            // 
            // labelPloNumberOf
            // 
            this.labelPloNumberOf.AutoSize = true;
            this.labelPloNumberOf.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloNumberOf.Location = new System.Drawing.Point(341, 137);
            this.labelPloNumberOf.Name = "labelPloNumberOf";
            this.labelPloNumberOf.Size = new System.Drawing.Size(22, 16);
            this.labelPloNumberOf.TabIndex = 19;
            this.labelPloNumberOf.Text = "of:";
            // 
            // textBoxPloNumberTotal
            // 
            this.textBoxPloNumberTotal.Location = new System.Drawing.Point(375, 133);
            this.textBoxPloNumberTotal.Name = "textBoxPloNumberTotal";
            this.textBoxPloNumberTotal.Size = new System.Drawing.Size(40, 20);
            this.textBoxPloNumberTotal.TabIndex = 4;
            // 
            // textBoxPloPerimeter
            // 
            this.textBoxPloPerimeter.Location = new System.Drawing.Point(348, 168);
            this.textBoxPloPerimeter.Name = "textBoxPloPerimeter";
            this.textBoxPloPerimeter.Size = new System.Drawing.Size(67, 20);
            this.textBoxPloPerimeter.TabIndex = 6;
            // 
            // labelPloPerimeter
            // 
            this.labelPloPerimeter.AutoSize = true;
            this.labelPloPerimeter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloPerimeter.Location = new System.Drawing.Point(281, 171);
            this.labelPloPerimeter.Name = "labelPloPerimeter";
            this.labelPloPerimeter.Size = new System.Drawing.Size(66, 16);
            this.labelPloPerimeter.TabIndex = 23;
            this.labelPloPerimeter.Text = "Perimeter";
            // 
            // textBoxPloArea
            // 
            this.textBoxPloArea.Location = new System.Drawing.Point(184, 168);
            this.textBoxPloArea.Name = "textBoxPloArea";
            this.textBoxPloArea.Size = new System.Drawing.Size(77, 20);
            this.textBoxPloArea.TabIndex = 5;
            // 
            // labelPloLot
            // 
            this.labelPloLot.AutoSize = true;
            this.labelPloLot.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloLot.Location = new System.Drawing.Point(60, 170);
            this.labelPloLot.Name = "labelPloLot";
            this.labelPloLot.Size = new System.Drawing.Size(74, 16);
            this.labelPloLot.TabIndex = 22;
            this.labelPloLot.Text = "Lot Details:";
            // 
            // labelPloNo
            // 
            this.labelPloNo.AutoSize = true;
            this.labelPloNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloNo.Location = new System.Drawing.Point(237, 137);
            this.labelPloNo.Name = "labelPloNo";
            this.labelPloNo.Size = new System.Drawing.Size(29, 16);
            this.labelPloNo.TabIndex = 24;
            this.labelPloNo.Text = "No.";
            // 
            // labelPloArea
            // 
            this.labelPloArea.AutoSize = true;
            this.labelPloArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPloArea.Location = new System.Drawing.Point(141, 170);
            this.labelPloArea.Name = "labelPloArea";
            this.labelPloArea.Size = new System.Drawing.Size(37, 16);
            this.labelPloArea.TabIndex = 25;
            this.labelPloArea.Text = "Area";
            // 
            // FrmJobWizardPlotting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.labelPloArea);
            this.Controls.Add(this.labelPloNo);
            this.Controls.Add(this.textBoxPloPerimeter);
            this.Controls.Add(this.labelPloPerimeter);
            this.Controls.Add(this.textBoxPloArea);
            this.Controls.Add(this.labelPloLot);
            this.Controls.Add(this.textBoxPloNumberTotal);
            this.Controls.Add(this.labelPloNumberOf);
            this.Controls.Add(this.textBoxPloNumber);
            this.Controls.Add(this.labelPloNumber);
            this.Controls.Add(this.labelPloAnnotation);
            this.Controls.Add(this.labelPloNorth);
            this.Controls.Add(this.textBoxPloNorth);
            this.Controls.Add(this.labelPloSheet);
            this.Controls.Add(this.textBoxPloSheet);
            this.Controls.Add(this.labelPloScale);
            this.Controls.Add(this.textBoxPloScale);
            this.Name = "FrmJobWizardPlotting";
            this.Size = new System.Drawing.Size(447, 286);
            this.labelPloAnnotation.ResumeLayout(false);
            this.labelPloAnnotation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label labelPloScale;
        private System.Windows.Forms.TextBox textBoxPloScale;
        private System.Windows.Forms.Label labelPloSheet;
        private ControlLib.DelayComboTextBox textBoxPloSheet;
        private System.Windows.Forms.Label labelPloNorth;
        private ControlLib.SymbolComboBox textBoxPloNorth;
        private System.Windows.Forms.RadioButton radioButtonPloAnnoAuto;
        private System.Windows.Forms.RadioButton radioButtonPloAnnoManual;
        private System.Windows.Forms.GroupBox labelPloAnnotation;
        private System.Windows.Forms.Label labelPloNumber;
        private System.Windows.Forms.TextBox textBoxPloNumber;
        private System.Windows.Forms.Label labelPloNumberOf;
        private System.Windows.Forms.TextBox textBoxPloNumberTotal;
        private System.Windows.Forms.TextBox textBoxPloPerimeter;
        private System.Windows.Forms.Label labelPloPerimeter;
        private System.Windows.Forms.TextBox textBoxPloArea;
        private System.Windows.Forms.Label labelPloLot;
        private System.Windows.Forms.Label labelPloNo;
        private System.Windows.Forms.Label labelPloArea;
    }
    #endregion
}
