namespace Utility
{
    partial class UtilityMainForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dontMergeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.pointSelectionUnionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.renumberPointsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.upgradeCodefileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.revertToReleas6ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertR6ToR7ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetMissingDialogueBoxesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataRecorderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leica16GSIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nikonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sokkiaSDRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tDSRawToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.geodimeterTrimbleJOBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fieldGeniusShapefileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nFFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.writeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leica16GSIToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.sDR33ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.geodimeterTrimbleAREToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.draftingCADToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readDXFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.heightDifferenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.writeContourHeatMapDXFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.parametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label1.Location = new System.Drawing.Point(44, 110);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 25);
            this.label1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label2.Location = new System.Drawing.Point(44, 202);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 25);
            this.label2.TabIndex = 2;
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.dataRecorderToolStripMenuItem,
            this.draftingCADToolStripMenuItem,
            this.parametersToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(1481, 33);
            this.menuStrip1.TabIndex = 4;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.dontMergeToolStripMenuItem,
            this.toolStripSeparator1,
            this.pointSelectionUnionToolStripMenuItem,
            this.toolStripMenuItem1,
            this.renumberPointsToolStripMenuItem,
            this.toolStripSeparator2,
            this.upgradeCodefileToolStripMenuItem,
            this.revertToReleas6ToolStripMenuItem,
            this.convertR6ToR7ToolStripMenuItem,
            this.resetMissingDialogueBoxesToolStripMenuItem,
            this.toolStripSeparator3,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(57, 29);
            this.fileToolStripMenuItem.Text = "&File";
            this.fileToolStripMenuItem.Click += new System.EventHandler(this.fileToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.openToolStripMenuItem.Text = "&Merge";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // dontMergeToolStripMenuItem
            // 
            this.dontMergeToolStripMenuItem.Name = "dontMergeToolStripMenuItem";
            this.dontMergeToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.dontMergeToolStripMenuItem.Text = "&Don\'t merge";
            this.dontMergeToolStripMenuItem.Click += new System.EventHandler(this.dontMergeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(373, 6);
            // 
            // pointSelectionUnionToolStripMenuItem
            // 
            this.pointSelectionUnionToolStripMenuItem.Name = "pointSelectionUnionToolStripMenuItem";
            this.pointSelectionUnionToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.pointSelectionUnionToolStripMenuItem.Text = "&Point Selection Union";
            this.pointSelectionUnionToolStripMenuItem.Click += new System.EventHandler(this.pointSelectionUnionToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(376, 34);
            this.toolStripMenuItem1.Text = "Restore Missing Point Selection";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // renumberPointsToolStripMenuItem
            // 
            this.renumberPointsToolStripMenuItem.Name = "renumberPointsToolStripMenuItem";
            this.renumberPointsToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.renumberPointsToolStripMenuItem.Text = "Re&number Points";
            this.renumberPointsToolStripMenuItem.Click += new System.EventHandler(this.renumberPointsToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(373, 6);
            // 
            // upgradeCodefileToolStripMenuItem
            // 
            this.upgradeCodefileToolStripMenuItem.Name = "upgradeCodefileToolStripMenuItem";
            this.upgradeCodefileToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.upgradeCodefileToolStripMenuItem.Text = "&Upgrade Codefile";
            this.upgradeCodefileToolStripMenuItem.Click += new System.EventHandler(this.upgradeCodefileToolStripMenuItem_Click);
            // 
            // revertToReleas6ToolStripMenuItem
            // 
            this.revertToReleas6ToolStripMenuItem.Name = "revertToReleas6ToolStripMenuItem";
            this.revertToReleas6ToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.revertToReleas6ToolStripMenuItem.Text = "&Revert to Release 6";
            this.revertToReleas6ToolStripMenuItem.Click += new System.EventHandler(this.revertToReleas6ToolStripMenuItem_Click);
            // 
            // convertR6ToR7ToolStripMenuItem
            // 
            this.convertR6ToR7ToolStripMenuItem.Name = "convertR6ToR7ToolStripMenuItem";
            this.convertR6ToR7ToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.convertR6ToR7ToolStripMenuItem.Text = "&Convert R6 to R7";
            this.convertR6ToR7ToolStripMenuItem.Click += new System.EventHandler(this.convertR6ToR7ToolStripMenuItem_Click);
            // 
            // resetMissingDialogueBoxesToolStripMenuItem
            // 
            this.resetMissingDialogueBoxesToolStripMenuItem.Name = "resetMissingDialogueBoxesToolStripMenuItem";
            this.resetMissingDialogueBoxesToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.resetMissingDialogueBoxesToolStripMenuItem.Text = "Re&set Missing Dialogue Boxes";
            this.resetMissingDialogueBoxesToolStripMenuItem.Click += new System.EventHandler(this.resetMissingDialogueBoxesToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(373, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(376, 34);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // dataRecorderToolStripMenuItem
            // 
            this.dataRecorderToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripMenuItem,
            this.writeToolStripMenuItem});
            this.dataRecorderToolStripMenuItem.Name = "dataRecorderToolStripMenuItem";
            this.dataRecorderToolStripMenuItem.Size = new System.Drawing.Size(147, 29);
            this.dataRecorderToolStripMenuItem.Text = "&Data Recorder";
            this.dataRecorderToolStripMenuItem.Click += new System.EventHandler(this.dataRecorderToolStripMenuItem_Click);
            // 
            // readToolStripMenuItem
            // 
            this.readToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leica16GSIToolStripMenuItem,
            this.nikonToolStripMenuItem,
            this.sokkiaSDRToolStripMenuItem,
            this.tDSRawToolStripMenuItem,
            this.geodimeterTrimbleJOBToolStripMenuItem,
            this.fieldGeniusShapefileToolStripMenuItem,
            this.nFFToolStripMenuItem});
            this.readToolStripMenuItem.Name = "readToolStripMenuItem";
            this.readToolStripMenuItem.Size = new System.Drawing.Size(160, 34);
            this.readToolStripMenuItem.Text = "&Read";
            // 
            // leica16GSIToolStripMenuItem
            // 
            this.leica16GSIToolStripMenuItem.Name = "leica16GSIToolStripMenuItem";
            this.leica16GSIToolStripMenuItem.Size = new System.Drawing.Size(329, 34);
            this.leica16GSIToolStripMenuItem.Text = "&Leica 16GSI";
            this.leica16GSIToolStripMenuItem.Click += new System.EventHandler(this.leica16GSIToolStripMenuItem_Click);
            // 
            // nikonToolStripMenuItem
            // 
            this.nikonToolStripMenuItem.Name = "nikonToolStripMenuItem";
            this.nikonToolStripMenuItem.Size = new System.Drawing.Size(329, 34);
            this.nikonToolStripMenuItem.Text = "&Nikon Raw";
            this.nikonToolStripMenuItem.Click += new System.EventHandler(this.nikonToolStripMenuItem_Click);
            // 
            // sokkiaSDRToolStripMenuItem
            // 
            this.sokkiaSDRToolStripMenuItem.Name = "sokkiaSDRToolStripMenuItem";
            this.sokkiaSDRToolStripMenuItem.Size = new System.Drawing.Size(329, 34);
            this.sokkiaSDRToolStripMenuItem.Text = "&Sokkia SDR";
            this.sokkiaSDRToolStripMenuItem.Click += new System.EventHandler(this.sokkiaSDRToolStripMenuItem_Click);
            // 
            // tDSRawToolStripMenuItem
            // 
            this.tDSRawToolStripMenuItem.Name = "tDSRawToolStripMenuItem";
            this.tDSRawToolStripMenuItem.Size = new System.Drawing.Size(329, 34);
            this.tDSRawToolStripMenuItem.Text = "&TDS Raw";
            this.tDSRawToolStripMenuItem.Click += new System.EventHandler(this.tDSRawToolStripMenuItem_Click);
            // 
            // geodimeterTrimbleJOBToolStripMenuItem
            // 
            this.geodimeterTrimbleJOBToolStripMenuItem.Name = "geodimeterTrimbleJOBToolStripMenuItem";
            this.geodimeterTrimbleJOBToolStripMenuItem.Size = new System.Drawing.Size(329, 34);
            this.geodimeterTrimbleJOBToolStripMenuItem.Text = "&Geodimeter / Trimble JOB";
            this.geodimeterTrimbleJOBToolStripMenuItem.Click += new System.EventHandler(this.geodimeterTrimbleJOBToolStripMenuItem_Click);
            // 
            // fieldGeniusShapefileToolStripMenuItem
            // 
            this.fieldGeniusShapefileToolStripMenuItem.Name = "fieldGeniusShapefileToolStripMenuItem";
            this.fieldGeniusShapefileToolStripMenuItem.Size = new System.Drawing.Size(329, 34);
            this.fieldGeniusShapefileToolStripMenuItem.Text = "FieldGenius Shapefile";
            this.fieldGeniusShapefileToolStripMenuItem.Click += new System.EventHandler(this.fieldGeniusShapefileToolStripMenuItem_Click);
            // 
            // nFFToolStripMenuItem
            // 
            this.nFFToolStripMenuItem.Name = "nFFToolStripMenuItem";
            this.nFFToolStripMenuItem.Size = new System.Drawing.Size(329, 34);
            this.nFFToolStripMenuItem.Text = "&Manual Entry NFF";
            this.nFFToolStripMenuItem.Click += new System.EventHandler(this.nFFToolStripMenuItem_Click);
            // 
            // writeToolStripMenuItem
            // 
            this.writeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leica16GSIToolStripMenuItem1,
            this.sDR33ToolStripMenuItem,
            this.geodimeterTrimbleAREToolStripMenuItem});
            this.writeToolStripMenuItem.Name = "writeToolStripMenuItem";
            this.writeToolStripMenuItem.Size = new System.Drawing.Size(160, 34);
            this.writeToolStripMenuItem.Text = "&Write";
            // 
            // leica16GSIToolStripMenuItem1
            // 
            this.leica16GSIToolStripMenuItem1.Name = "leica16GSIToolStripMenuItem1";
            this.leica16GSIToolStripMenuItem1.Size = new System.Drawing.Size(330, 34);
            this.leica16GSIToolStripMenuItem1.Text = "&Leica 16GSI";
            this.leica16GSIToolStripMenuItem1.Click += new System.EventHandler(this.leica16GSIToolStripMenuItem1_Click);
            // 
            // sDR33ToolStripMenuItem
            // 
            this.sDR33ToolStripMenuItem.Name = "sDR33ToolStripMenuItem";
            this.sDR33ToolStripMenuItem.Size = new System.Drawing.Size(330, 34);
            this.sDR33ToolStripMenuItem.Text = "&SDR33";
            this.sDR33ToolStripMenuItem.Click += new System.EventHandler(this.sDR33ToolStripMenuItem_Click);
            // 
            // geodimeterTrimbleAREToolStripMenuItem
            // 
            this.geodimeterTrimbleAREToolStripMenuItem.Name = "geodimeterTrimbleAREToolStripMenuItem";
            this.geodimeterTrimbleAREToolStripMenuItem.Size = new System.Drawing.Size(330, 34);
            this.geodimeterTrimbleAREToolStripMenuItem.Text = "&Geodimeter / Trimble ARE";
            this.geodimeterTrimbleAREToolStripMenuItem.Click += new System.EventHandler(this.geodimeterTrimbleAREToolStripMenuItem_Click);
            // 
            // draftingCADToolStripMenuItem
            // 
            this.draftingCADToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readDXFToolStripMenuItem,
            this.heightDifferenceToolStripMenuItem,
            this.writeContourHeatMapDXFToolStripMenuItem});
            this.draftingCADToolStripMenuItem.Name = "draftingCADToolStripMenuItem";
            this.draftingCADToolStripMenuItem.Size = new System.Drawing.Size(139, 29);
            this.draftingCADToolStripMenuItem.Text = "Drafting &CAD";
            // 
            // readDXFToolStripMenuItem
            // 
            this.readDXFToolStripMenuItem.Name = "readDXFToolStripMenuItem";
            this.readDXFToolStripMenuItem.Size = new System.Drawing.Size(384, 34);
            this.readDXFToolStripMenuItem.Text = "Read DXF";
            this.readDXFToolStripMenuItem.Click += new System.EventHandler(this.readDXFToolStripMenuItem_Click);
            // 
            // heightDifferenceToolStripMenuItem
            // 
            this.heightDifferenceToolStripMenuItem.Name = "heightDifferenceToolStripMenuItem";
            this.heightDifferenceToolStripMenuItem.Size = new System.Drawing.Size(384, 34);
            this.heightDifferenceToolStripMenuItem.Text = "Write TIN Height Difference DXF";
            this.heightDifferenceToolStripMenuItem.Click += new System.EventHandler(this.heightDifferenceToolStripMenuItem_Click);
            // 
            // writeContourHeatMapDXFToolStripMenuItem
            // 
            this.writeContourHeatMapDXFToolStripMenuItem.Name = "writeContourHeatMapDXFToolStripMenuItem";
            this.writeContourHeatMapDXFToolStripMenuItem.Size = new System.Drawing.Size(384, 34);
            this.writeContourHeatMapDXFToolStripMenuItem.Text = "Write Contour Heat Map DXF";
            this.writeContourHeatMapDXFToolStripMenuItem.Click += new System.EventHandler(this.writeContourHeatMapDXFToolStripMenuItem_Click);
            // 
            // parametersToolStripMenuItem
            // 
            this.parametersToolStripMenuItem.Name = "parametersToolStripMenuItem";
            this.parametersToolStripMenuItem.Size = new System.Drawing.Size(122, 29);
            this.parametersToolStripMenuItem.Text = "&Parameters";
            this.parametersToolStripMenuItem.Click += new System.EventHandler(this.parametersToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(67, 29);
            this.helpToolStripMenuItem.Text = "&Help";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(17, 278);
            this.textBox1.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(1449, 519);
            this.textBox1.TabIndex = 5;
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "UtilityHelp.chm";
            // 
            // UtilityMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1481, 819);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.Name = "UtilityMainForm";
            this.Text = "Utility Software New 11th December 2025";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dataRecorderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem leica16GSIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem nikonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tDSRawToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem nFFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem writeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem leica16GSIToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem parametersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem revertToReleas6ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dontMergeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sokkiaSDRToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem upgradeCodefileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pointSelectionUnionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem draftingCADToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readDXFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem convertR6ToR7ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sDR33ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem renumberPointsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem fieldGeniusShapefileToolStripMenuItem;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ToolStripMenuItem geodimeterTrimbleJOBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem geodimeterTrimbleAREToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetMissingDialogueBoxesToolStripMenuItem;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ToolStripMenuItem writeContourHeatMapDXFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem heightDifferenceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
    }
}
