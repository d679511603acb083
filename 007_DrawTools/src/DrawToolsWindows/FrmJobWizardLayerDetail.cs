/*
 * Edits one layer's name, colour, line style and break-line flag in a modal dialog. The owner
 * passes the layer in through SetExtraData("Load", ...) before the form loads, and
 * MCModalForm_Load then fills the controls from it, or blanks them if no layer was given.
 * GetExtraData returns each field as a string by key. Update and Add New both go through Store,
 * which sends a WM_COPYDATA message tagged with the command to the draw area's control ID. The
 * dialog closes only when the base class reports that the store completed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DrawTools;
using File_MCD;

namespace DrawToolsWindows
{
    internal class FrmJobWizardLayerDetail : MCModalForm
    {
        /// <summary>
        /// This is created fresh on every load from Dac and fills the line-style combo box.
        /// </summary>
        private  WindowsListSymbolSelectionManager ListSymbol;
        /// <summary>
        /// The layer being edited. It is set only through SetExtraData("Load", ...), and null means
        /// a new, blank layer.
        /// </summary>
        private  ControlBase.ListLayer lay;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBoxBreakline;
        private System.Windows.Forms.TextBox textBoxLayername;
        private System.Windows.Forms.PictureBox pictureBoxBack;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Label labelLayername;
        private ControlLib.SymbolComboBox textBoxLinestyle;
        private System.Windows.Forms.Label labelLinestyle;
        private System.Windows.Forms.Button labelColour;
        /// <summary>
        /// This box holds the chosen layer colour in its BackColor, not in its text.
        /// </summary>
        private System.Windows.Forms.TextBox textBox1;

        /// <summary>
        /// The tool type is Layer, edit counts start at zero, and closing the dialog does not
        /// cancel the tool.
        /// </summary>
        public FrmJobWizardLayerDetail(DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {
            InitializeComponent();
            ToolType = (int)MC_Constants.TypeOfTool.Layer;
            ControlCountEdit = ControlCountEditInitial = 0;
            CancelToolOnClose = false;
            AllowToolsConfigureMenuButton = false;
            this.Shown += new EventHandler(MCModalForm_FormShown);
        }


        public override void MCModalForm_Load(Object sender, EventArgs e)
        {
            // InternalFlag stays true until the end of loading, marking the control changes made
            // here as programmatic.
            InternalFlag = true;
            LastFocusedControl = 0;
            ListSymbol = new WindowsListSymbolSelectionManager(Dac);
            ListSymbol.LoadList(MC_Constants.SymbolType.Linestyle, "", 1, true, true, false, true, false);
            ListSymbol.LoadList(MC_Constants.SymbolType.Linestyle, "", 2, true, false, true);
            // Sorting is turned off before the two loaded line-style lists are pushed into the
            // combo box.
            ListSymbol.SortList = false;
            ListSymbol.LoadListControl(this.textBoxLinestyle);
            base.InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);
            if (lay != null)
            {
                this.textBoxLayername.Text = lay.LayerName;
                this.checkBoxBreakline.Checked = lay.Breakline;
                // The layer's integer colour is turned into a Color and shown as the text box
                // background.
                this.textBox1.BackColor = Base.Drawing.ColorTools.FromBaseColor(Base.Drawing.Color.FromWin32(lay.Colour));
                long keyLinestyle = ListSymbol.FindNameKey(lay.LinetypeName);
                // A non-empty line-style name that is not in the list is shown as plain text with
                // no item selected. An empty name also gives key -1 but falls through to
                // SelectItem along with the text "0 - SOLID".
                if (keyLinestyle == -1 && !string.IsNullOrEmpty(lay.LinetypeName))
                {
                    textBoxLinestyle.SelectedIndex = -1;
                    textBoxLinestyle.Text = lay.LinetypeName;
                }
                else
                {
                    ListSymbol.SelectItem(textBoxLinestyle, keyLinestyle, "0 - SOLID");
                };
            }
            else
            {
                this.textBoxLayername.Text = "";
                this.textBoxLinestyle.SelectedIndex = -1;
            };
            SetFocus(1);
            // On 64-bit platforms a TAB keystroke is queued after focusing control 1, which moves
            // focus on to the next control.
            if (Base.Platform.IsWin64)
            {
                SendKeys.Send("{TAB}");
            };
            InternalFlag = false;
        }

        private void btnStore_Click(object sender, EventArgs e)
        {
            Store("Store");
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            Store("StoreNew");
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Final();
        }

        /// <summary>
        /// The index is ignored, so every request gets the layer name box.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            return this.textBoxLayername;
        }

        public override void SetExtraData(string func)
        {
            switch (func)
            {
                // This is used when the dialog should only add, not update: the Update button is
                // disabled.
                case "Hide.Update":
                    this.buttonStore.Enabled = false;
                    break;
                default:
                    base.SetExtraData(func);
                    break;
            };
        }

        public override void SetExtraData(string func, object data)
        {
            switch (func)
            {
                case "Load":
                    // The cast throws if data is not a ListLayer. Null is accepted and leads to a
                    // blank form on load.
                    lay = (ControlBase.ListLayer )data;
                    break;
                default:
                    base.SetExtraData(func, data);
                    break;
            };
        }

        public override string GetExtraData(string func)
        {
            switch (func)
            {
                case "LayerName":
                    return (this.textBoxLayername.Text);
                case "Colour":
                    // The colour is returned as a decimal ARGB integer, so an opaque red
                    // background comes back as "-65536", which is not the integer form read from
                    // the layer on load.
                    string s = this.textBox1.BackColor.ToArgb().ToString();
                    return (s);
                case "Linetype":
                    return (this.textBoxLinestyle.Text);
                case "Breakline":
                    string sBreakline = (this.checkBoxBreakline.Checked==false)?"False":"True";
                    return (sBreakline);
            };
            // Unrecognised keys are passed to the base class.
            return base.GetExtraData(func);
        }

        public override bool Store(string Command)
        {
            base.Store();
            // The command is wrapped in angle brackets, so Add New sends "<StoreNew>" and Update
            // sends "<Store>".
            SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData("<" + Command + ">"), Dac.ControlID);
            if (base.StoreComplete)
            {
                this.Final();
            };
            return StoreComplete;
        }

        /// <summary>
        /// The preview shows the selected symbol's "l" image. With no selection, no symbol, or no
        /// bitmap, it falls back to an image from the form's resources.
        /// </summary>
        private void textBoxLinestyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool bFlag = false;
            if (this.textBoxLinestyle.SelectedIndex > -1)
            {
                DrawTools.ListSymbol s = (DrawTools.ListSymbol)this.textBoxLinestyle.Items[this.textBoxLinestyle.SelectedIndex];
                if (s != null)
                {
                    Base.Images.BitmapObject o = s.GetImage("l");
                    if (o != null)
                    {
                        Object oo = o.GetBitmap();
                        if (oo != null)
                        {
                            bFlag = true;
                            this.pictureBox1.BackgroundImage = (Bitmap)oo;
                        };
                    };
                };
            };
            if (bFlag != true)
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmJobWizardLayerDetail));
                this.pictureBox1.BackgroundImage = ((Image)(resources.GetObject("pictureBox1.Image")));
            };
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The current colour is passed to the colour chooser, and whatever it returns becomes
            // the new background.
            textBox1.BackColor = ControlLib.MCUserControl.GetColor(textBox1.BackColor);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Update is the accept button and Cancel is the cancel button. The layer name is forced to
        /// upper case and limited to 20 characters.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmJobWizardLayerDetail));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.labelColour = new System.Windows.Forms.Button();
            this.textBoxLinestyle = new ControlLib.SymbolComboBox();
            this.labelLayername = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBoxBack = new System.Windows.Forms.PictureBox();
            this.checkBoxBreakline = new System.Windows.Forms.CheckBox();
            this.textBoxLayername = new System.Windows.Forms.TextBox();
            this.labelLinestyle = new System.Windows.Forms.Label();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBack)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(144, 310);
            this.buttonStore.Margin = new System.Windows.Forms.Padding(4);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(103, 31);
            this.buttonStore.TabIndex = 2;
            this.buttonStore.Text = "Update";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(256, 310);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(103, 31);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.textBox1);
            this.groupBox2.Controls.Add(this.labelColour);
            this.groupBox2.Controls.Add(this.textBoxLinestyle);
            this.groupBox2.Controls.Add(this.labelLayername);
            this.groupBox2.Controls.Add(this.pictureBox1);
            this.groupBox2.Controls.Add(this.pictureBoxBack);
            this.groupBox2.Controls.Add(this.checkBoxBreakline);
            this.groupBox2.Controls.Add(this.textBoxLayername);
            this.groupBox2.Controls.Add(this.labelLinestyle);
            this.groupBox2.Location = new System.Drawing.Point(5, -4);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(357, 305);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(173, 55);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(143, 22);
            this.textBox1.TabIndex = 16;
            // 
            // labelColour
            // 
            this.labelColour.Location = new System.Drawing.Point(17, 58);
            this.labelColour.Name = "labelColour";
            this.labelColour.Size = new System.Drawing.Size(108, 28);
            this.labelColour.TabIndex = 15;
            this.labelColour.Text = "anycrap";
            this.labelColour.UseVisualStyleBackColor = true;
            this.labelColour.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBoxLinestyle
            // 
            this.textBoxLinestyle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLinestyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.textBoxLinestyle.FormattingEnabled = true;
            this.textBoxLinestyle.HideOnEnter = false;
            this.textBoxLinestyle.ItemHeight = 16;
            this.textBoxLinestyle.Location = new System.Drawing.Point(173, 86);
            this.textBoxLinestyle.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxLinestyle.Name = "textBoxLinestyle";
            this.textBoxLinestyle.Size = new System.Drawing.Size(143, 22);
            this.textBoxLinestyle.TabIndex = 2;
            this.textBoxLinestyle.UpperCase = false;
            this.textBoxLinestyle.SelectedIndexChanged += new System.EventHandler(this.textBoxLinestyle_SelectedIndexChanged);
            // 
            // labelLayername
            // 
            this.labelLayername.AutoSize = true;
            this.labelLayername.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelLayername.Location = new System.Drawing.Point(13, 23);
            this.labelLayername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLayername.Name = "labelLayername";
            this.labelLayername.Size = new System.Drawing.Size(112, 24);
            this.labelLayername.TabIndex = 10;
            this.labelLayername.Text = "Layer Name";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Location = new System.Drawing.Point(76, 167);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(239, 110);
            this.pictureBox1.TabIndex = 13;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBoxBack
            // 
            this.pictureBoxBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxBack.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxBack.Location = new System.Drawing.Point(69, 161);
            this.pictureBoxBack.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxBack.Name = "pictureBoxBack";
            this.pictureBoxBack.Size = new System.Drawing.Size(253, 123);
            this.pictureBoxBack.TabIndex = 14;
            this.pictureBoxBack.TabStop = false;
            // 
            // checkBoxBreakline
            // 
            this.checkBoxBreakline.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxBreakline.AutoSize = true;
            this.checkBoxBreakline.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxBreakline.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxBreakline.Location = new System.Drawing.Point(183, 124);
            this.checkBoxBreakline.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxBreakline.Name = "checkBoxBreakline";
            this.checkBoxBreakline.Size = new System.Drawing.Size(130, 28);
            this.checkBoxBreakline.TabIndex = 3;
            this.checkBoxBreakline.Text = "Break Lines";
            this.checkBoxBreakline.UseVisualStyleBackColor = true;
            // 
            // textBoxLayername
            // 
            this.textBoxLayername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLayername.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxLayername.Location = new System.Drawing.Point(173, 21);
            this.textBoxLayername.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxLayername.MaxLength = 20;
            this.textBoxLayername.Name = "textBoxLayername";
            this.textBoxLayername.Size = new System.Drawing.Size(143, 22);
            this.textBoxLayername.TabIndex = 0;
            // 
            // labelLinestyle
            // 
            this.labelLinestyle.AutoSize = true;
            this.labelLinestyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.labelLinestyle.Location = new System.Drawing.Point(16, 89);
            this.labelLinestyle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLinestyle.Name = "labelLinestyle";
            this.labelLinestyle.Size = new System.Drawing.Size(91, 24);
            this.labelLinestyle.TabIndex = 4;
            this.labelLinestyle.Text = "Line Style";
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdd.Location = new System.Drawing.Point(33, 310);
            this.buttonAdd.Margin = new System.Windows.Forms.Padding(4);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(103, 31);
            this.buttonAdd.TabIndex = 1;
            this.buttonAdd.Text = "Add New";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // FrmJobWizardLayerDetail
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(371, 348);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmJobWizardLayerDetail";
            this.ShowInTaskbar = false;
            this.Text = "Layer Detail";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBack)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
