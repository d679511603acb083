/*
 * Shows a modal plot dialog where the user sets title block, paper, orientation, origin, scale,
 * rotation, output, colour mode and multi-page layout, then sends a "<Plot>" command to the
 * drawing area. On load, three list managers fill the sheet, output and paper combo boxes, the
 * base helpers are set up, and any values saved earlier from a job summary are written into the
 * fields. Programmatic selection changes are wrapped in InternalFlag. Input positions 1 to 15 map
 * to controls and field names, with positions 5 and 6 swapped when EastFirst is false.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ControlLib;
using ResourcesBase;


namespace DrawToolsWindows
{
    internal class FrmPlot : MCModalForm
    {

        private IContainer components;

        private Button buttonStore;

        private Button buttonCancel;

        private GroupBox groupBox01;

        private Label labelSelection;

        private Label labelXY01;

        private Label labelXY02;

        private DelayTextBox textBoxXY01;

        private DelayTextBox textBoxXY02;

        private DelayComboTextBox cbPlotSheet;

        private Button buttonSelectionEdit;

        private DelayTextBox textBoxRotate;

        private DelayTextBox textBoxScale;

        private DelayTextBox textBoxRows;

        private Label labelRotate;

        private Label labelScale;

        private Label labelRows;

        private Button buttonSetup;

        private Label labelLap;

        private DelayTextBox textBoxLap;

        private Label labelCols;

        private DelayTextBox textBoxCols;

        private DelayComboTextBox cbOutput;

        private DelayComboTextBox cbPaperSize;

        private Label labelOutput;

        private GroupBox groupBox03;

        private GroupBox groupBox02;

        private Button buttonSettings;

        private RadioButton radioGreyScale;

        private RadioButton radioBW;

        private RadioButton radioColour;

        private Button buttonLoadSettings;

        private RadioButton radioButtonLand;

        private RadioButton radioButtonPort;
        /// <summary>
        /// Created in MCModalForm_Load; Enter, ClearInputFields, SetExtraStringData and the Load
        /// code below all call FindName on these, so they need the form to have loaded first.
        /// </summary>
        private WindowsListTitleBlockSelectionManager TitleBlockListMng;
        private WindowsListPlotOutputSelectionManager outputListMng;
        private WindowsListPaperSizeSelectionManager paperSizeListMng;

        /// <summary>
        /// Job summary values are filled only by SetExtraData("JobSummary") and read only during
        /// load, so they take effect only if that call comes before the form loads. An empty string
        /// means the field keeps its current text.
        /// </summary>
        private string jobSummaryScale = "";
        private string jobSummaryPlotSheet = "";
        private string jobSummaryOriginX = "";
        private string jobSummaryOriginY = "";
        private string jobSummaryRotation = "";

        private bool useJobSummary = false;

        public FrmPlot(DrawTools.DrawAreaControl drawArea, string help) : base(drawArea, help)
        {
            InitializeComponent();
            HelpTopic = help;
            ToolType = 39;
            // Fifteen matches the highest index handled by GetCurrentControl and GetFieldName.
            this.ControlCountEdit = this.ControlCountEditInitial = 15;
        }

        public override void MCModalForm_Load(object sender, EventArgs e)
        {
            // Hidden while the lists and helpers are built, and flagged as internal so the
            // selection changes below are marked as programmatic.
            this.InternalFlag = true;
            this.Visible = false;

            TitleBlockListMng = new WindowsListTitleBlockSelectionManager(Dac, App);
            TitleBlockListMng.LoadList("Whole.Area");
            TitleBlockListMng.LoadListControl(cbPlotSheet);
            // Falls back to the first entry when loading left nothing selected; an empty list
            // stays at -1. The same rule is used for the output and paper lists below.
            if (cbPlotSheet.SelectedIndex == -1 && cbPlotSheet.Items.Count > 0)
                cbPlotSheet.SelectedIndex = 0;

            outputListMng = new WindowsListPlotOutputSelectionManager(Dac);
            outputListMng.LoadList(null);
            outputListMng.LoadListControl(cbOutput);
            if (cbOutput.SelectedIndex == -1 && cbOutput.Items.Count > 0)
                cbOutput.SelectedIndex = 0;

            paperSizeListMng = new WindowsListPaperSizeSelectionManager();
            paperSizeListMng.LoadList(null);
            paperSizeListMng.LoadListControl(cbPaperSize);
            if (cbPaperSize.SelectedIndex == -1 && cbPaperSize.Items.Count > 0)
                cbPaperSize.SelectedIndex = 0;


            // The result is kept and used at the end: when true, the output is forced to printer
            // preview after the job summary values are applied.
            bool b = base.InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);

            // Set again after the base load call so the job summary and output changes below run
            // under the flag until it is cleared at the end of this method.
            this.InternalFlag = true;
            textBoxRotate.UpperCase = true;

            CheckEastFirst(labelXY01, labelXY02);
            Refresh();
            // Wheel turns over these two combo boxes are also passed to the main form's handler;
            // whether the combo itself scrolls follows MouseWheelToolOnly.
            cbOutput.MouseWheel += new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);
            cbOutput.AllowMouseWheel = MouseWheelToolOnly;
            cbPlotSheet.MouseWheel += new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);
            cbPlotSheet.AllowMouseWheel = MouseWheelToolOnly;

            if (this.useJobSummary)
            {
                if (!String.IsNullOrEmpty(this.jobSummaryScale)) this.textBoxScale.Text = this.jobSummaryScale;
                if (!String.IsNullOrEmpty(this.jobSummaryPlotSheet))
                {
                    // FindName gives -1 for an unknown sheet name, and then the current selection
                    // is left as it is.
                    int index = this.TitleBlockListMng.FindName(this.jobSummaryPlotSheet);
                    if (index > -1)
                        cbPlotSheet.SelectedIndex = index;
                }
                if (!String.IsNullOrEmpty(this.jobSummaryOriginX)) 
                    this.textBoxXY01.Text = this.jobSummaryOriginX;
                if (!String.IsNullOrEmpty(this.jobSummaryOriginY)) 
                    this.textBoxXY02.Text = this.jobSummaryOriginY;
                if (!String.IsNullOrEmpty(this.jobSummaryRotation)) 
                    this.textBoxRotate.Text = this.jobSummaryRotation;
            }


            if (b)
            {
                // The FindName result is assigned directly, so if the preview entry is missing the
                // index becomes -1 and the output combo shows no selection.
                cbOutput.SelectedIndex = outputListMng.FindName(PDN_Resources.GetString("mc.Name.To.Printer.Preview.Text"));
            }
            this.InternalFlag = false;
        }

        public override System.Drawing.Point GetButtonStoreLocation()
        {
            return GetButtonStoreLocation(1, buttonStore.Location);
        }

        /// <summary>
        /// Builds the title from a resource format filled with the profile name, then the plot
        /// settings name. For example, format "Plot {0}", profile "Site", settings "A3" gives "
        /// Plot Site A3".
        /// </summary>
        public override void Refresh()
        {
            string plotSettings = App.PgmSet.GetPlotSettings.Name;
            string profileName = Dac.ProfileMng.GetCurrentProfileName();
            string titleFormat = PDN_Resources.GetString("FrmPlot.FrmPlot.Text");
            this.Text = "  " + string.Format(titleFormat, profileName) + " " + plotSettings;
            // Makes sure one colour mode is always checked before the base refresh.
            if (!this.radioColour.Checked && !this.radioBW.Checked && !this.radioGreyScale.Checked)
                this.radioColour.Checked = true;
            base.Refresh();
        }

        public override void MCModalForm_Enter(object sender, EventArgs e)
        {

            // Reload path: the sheet list is rebuilt, then the earlier choice is restored by name.
            if (Reload)
            {
                // Keeps the sheet the user had picked across a list reload. If that name is gone,
                // the first entry is used; an empty reloaded list stays at -1.
                string currentText = this.cbPlotSheet.Text;
                TitleBlockListMng.LoadList("Extras.Standard");
                TitleBlockListMng.LoadListControl(cbPlotSheet);
                // Cleared first so the index is set fresh after the list is replaced.
                cbPlotSheet.SelectedIndex = -1;

                int index = -1;
                if ((index = TitleBlockListMng.FindName(currentText)) > -1)
                    cbPlotSheet.SelectedIndex = index;
                else if (cbPlotSheet.Items.Count > 0)
                    cbPlotSheet.SelectedIndex = 0;
            }

            base.MCModalForm_Enter(sender, e);
        }

        /// <summary>
        /// Swaps input positions 5 and 6 when EastFirst is false, so position 5 always means the
        /// first coordinate shown. For example, with EastFirst false, 5 becomes 6 and 6 becomes 5;
        /// all other values pass through.
        /// </summary>
        public override int AdjustFocus(int ix)
        {
            int index = ix;

            switch (ix)
            {
                case 5:
                    index = EastFirst ? 5 : 6;
                    break;
                case 6:
                    index = EastFirst ? 6 : 5;
                    break;
            }

            return index;
        }


        /// <summary>
        /// Before focusing, defaults colour mode to Colour and orientation to Portrait if none is
        /// checked. InternalFlag is put back to its earlier value, not to false, so a caller
        /// already inside an internal change keeps its state.
        /// </summary>
        public override void SetFocus(int ix, string error, bool focus, int page, bool activate)
        {
            int index = AdjustFocus(ix);

            if (!radioColour.Checked && !radioBW.Checked && !radioGreyScale.Checked)
            {
                bool _mode = InternalFlag;
                InternalFlag = true;
                radioColour.Checked = true;
                InternalFlag = _mode;
            }

            if (!radioButtonPort.Checked && !radioButtonLand.Checked)
            {
                bool _mode = InternalFlag;
                InternalFlag = true;
                radioButtonPort.Checked = true;
                InternalFlag = _mode;
            }

            base.SetFocus(index, error, focus, page, activate);

        }

        /// <summary>
        /// Store returns false when the base store refuses, and the user gets the not-ready error.
        /// </summary>
        private void btnStore_Click(object sender, EventArgs e)
        {
            if (!Store())
            {
                ErrorBox("mc.Error.Store.Not.Ready.Text");
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// After the base clear, resets the sheet and output by resource name; a name missing from
        /// a list leaves that combo at -1.
        /// </summary>
        public override void ClearInputFields(int func)
        {
            base.ClearInputFields(func);
            bool _mode = InternalFlag;
            InternalFlag = true;
            cbPlotSheet.SelectedIndex = TitleBlockListMng.FindName(PDN_Resources.GetString("mc.Name.Whole.Area.Landscape.Text"));
            cbOutput.SelectedIndex = outputListMng.FindName(PDN_Resources.GetString("mc.Name.To.Printer.Preview.Text"));
            InternalFlag = _mode;
        }

        /// <summary>
        /// String commands: "SetDXF" picks the first output entry, the two paper commands enable or
        /// disable the paper controls, and anything else goes to the base.
        /// </summary>
        public override void SetExtraData(string func)
        {
            if (func == "SetDXF")
            {
                InternalFlag = true;
                cbOutput.SelectedIndex = 0;
                InternalFlag = false;
            }
            else if (func == "Allow.Paper.True")
            {
                SetPaper(true);
            }
            else if (func == "Allow.Paper.False")
            {
                SetPaper(false);
            }
            else
                base.SetExtraData(func);
        }

        /// <summary>
        /// Only the paper combo's current state is checked, so the orientation buttons always end
        /// up matching it.
        /// </summary>
        private void SetPaper(bool enable)
        {
            if (cbPaperSize.Enabled != enable)
            {
                cbPaperSize.Enabled = enable;
                radioButtonPort.Enabled = enable;
                radioButtonLand.Enabled = enable;
            }
        }

        #region Extra Data handling

        /// <summary>
        /// The data must be non-null, and its runtime type must be exactly CurrentSettingsJob;
        /// other types are ignored and the summary is not used.
        /// </summary>
        public override void SetExtraData(string func, object data)
        {
            if (func == "JobSummary")
            {
                if (data.GetType() == typeof(CommonSettings.CurrentSettingsJob))
                {
                    this.useJobSummary = true;
                    CommonSettings.CurrentSettingsJob summary = (CommonSettings.CurrentSettingsJob)data;
                    this.jobSummaryScale = summary.PlotScale;
                    this.jobSummaryPlotSheet = summary.PlotSheet;
                    this.jobSummaryOriginX = summary.OriginX;
                    this.jobSummaryOriginY = summary.OriginY;
                    this.jobSummaryRotation = summary.Rotation;
                }
            }
            else
                base.SetExtraData(func, data);
            
        }

        /// <summary>
        /// Selects the DXF extents sheet and DXF output by name, and still passes the call to the
        /// base afterwards.
        /// </summary>
        public override void SetExtraStringData(string func, string[] data)
        {
            if (func == "DXF")
            {
                cbPlotSheet.SelectedIndex = TitleBlockListMng.FindName(PDN_Resources.GetString("mc.Name.DXF.Extents.Text"));
                cbOutput.SelectedIndex = outputListMng.FindName(PDN_Resources.GetString("mc.Name.To.DXFR12.Text"));
            }
            base.SetExtraStringData(func, data);
        }
        #endregion

        /// <summary>
        /// Returns the selected item of the sheet or output combo, which is null when nothing is
        /// selected, and null for any other key.
        /// </summary>
        public override object GetListEntity(string func)
        {
            switch (func)
            {
                case "TitleBlock":
                    return (ControlBase.ListEntityBase)cbPlotSheet.SelectedItem;
                case "Output":
                    return (ControlBase.ListEntityBase)cbOutput.SelectedItem;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps an input position to its control: 1 to 4 are sheet, paper, portrait and landscape;
        /// 5 and 6 are the coordinate boxes in EastFirst order; 7 to 15 follow the form top to
        /// bottom. Unknown positions return null.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            Control control = null;

            switch (ix)
            {
                case 1:
                    control = this.cbPlotSheet;
                    break;
                case 2:
                    control = this.cbPaperSize;
                    break;
                case 3:
                    control = this.radioButtonPort;
                    break;
                case 4:
                    control = this.radioButtonLand;
                    break;
                case 5:
                    control = EastFirst ? this.textBoxXY01 : this.textBoxXY02;
                    break;
                case 6:
                    control = EastFirst ? this.textBoxXY02 : this.textBoxXY01;
                    break;
                case 7:
                    control = this.textBoxScale;
                    break;
                case 8:
                    control = this.textBoxRotate;
                    break;
                case 9:
                    control = this.cbOutput;
                    break;

                case 10:
                    control = this.radioColour;
                    break;
                case 11:
                    control = this.radioBW;
                    break;
                case 12:
                    control = this.radioGreyScale;
                    break;

                case 13:
                    control = this.textBoxRows;
                    break;
                case 14:
                    control = this.textBoxCols;
                    break;
                case 15:
                    control = this.textBoxLap;
                    break;
            }

            return control;
        }

        /// <summary>
        /// Uses the same numbering as GetCurrentControl. Position 2 returns the paper combo's own
        /// text rather than a label, and unknown positions return an empty string.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            string s = "";

            switch (ix)
            {
                case 1:
                    s = this.labelSelection.Text;
                    break;
                case 2:
                    s = this.cbPaperSize.Text;
                    break;
                case 3:
                    s = this.radioButtonPort.Text;
                    break;
                case 4:
                    s = this.radioButtonLand.Text;
                    break;
                case 5:
                    s = EastFirst ? this.labelXY01.Text : this.labelXY02.Text;
                    break;
                case 6:
                    s = EastFirst ? this.labelXY02.Text : this.labelXY01.Text;
                    break;
                case 7:
                    s = this.labelScale.Text;
                    break;
                case 8:
                    s = this.labelRotate.Text;
                    break;
                case 9:
                    s = this.labelOutput.Text;
                    break;
                case 10:
                    s = this.radioColour.Text;
                    break;
                case 11:
                    s = this.radioBW.Text;
                    break;
                case 12:
                    s = this.radioGreyScale.Text;
                    break;

                case 13:
                    s = this.labelRows.Text;
                    break;
                case 14:
                    s = this.labelCols.Text;
                    break;
                case 15:
                    s = this.labelLap.Text;
                    break;
            }

            return s;
        }

        /// <summary>
        /// The plot command is sent only after the base store succeeds; GetData packs it into a
        /// WM_COPYDATA message addressed to the drawing area's control ID.
        /// </summary>
        public override bool Store()
        {
            string cmd = "<Plot>";
            bool ok = base.Store();

            if (ok)
            {
                SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(cmd), Dac.ControlID);
            }

            return ok;
        }

        /// <summary>
        /// Runs page setup, then refreshes the inputs. It is wired to buttonSetup, which
        /// InitializeComponent makes invisible.
        /// </summary>
        private void buttonCalc_Click(object sender, EventArgs e)
        {
            Dac.PrintMng.PageSetup();
            RefreshInput();
        }

        /// <summary>
        /// Each change of the sheet selection, including programmatic ones, refreshes the inputs.
        /// </summary>
        private void cbSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshInput();
        }


        #region Event handlers

        /// <summary>
        /// Refresh runs after the settings command so the title shows the new plot settings name.
        /// </summary>
        private void buttonSettings_Click(object sender, EventArgs e)
        {
            Dac.CommandPlotSettings();
            Refresh();
            RefreshInput();
        }

        private void buttonLoadSettings_Click(object sender, EventArgs e)
        {
            Dac.CommandLoadPlotSettings();
            Refresh();
            RefreshInput();
        }

        #endregion

        private void FrmPlot_Load(object sender, EventArgs e)
        {

        }
        private void radioButtonLand_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void buttonSelectionEdit_Click(object sender, EventArgs e)
        {
            Base.MessageBox.Show("Proceed to the TitleBlock Editor.  TBA");
        }

        /// <summary>
        /// Frees the designer components container before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region WindowsFormsDesigner Code

        /// <summary>
        /// Designer layout: sheet, paper, orientation, origin, scale and rotate are in groupBox01;
        /// output and colour mode are in groupBox02; rows, columns and overlap are in groupBox03.
        /// Cancel is the CancelButton, so Escape triggers it, and Ok is the AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmPlot));
            this.buttonStore = new Button();
            this.buttonCancel = new Button();
            this.labelSelection = new Label();
            this.labelXY01 = new Label();
            this.textBoxXY01 = new DelayTextBox();
            this.groupBox01 = new GroupBox();
            this.labelRotate = new Label();
            this.labelScale = new Label();
            this.textBoxRotate = new DelayTextBox();
            this.textBoxScale = new DelayTextBox();
            this.cbPlotSheet = new DelayComboTextBox();
            this.textBoxXY02 = new DelayTextBox();
            this.labelXY02 = new Label();
            this.cbOutput = new DelayComboTextBox();
            this.cbPaperSize = new DelayComboTextBox();
            this.labelOutput = new Label();
            this.labelLap = new Label();
            this.textBoxLap = new DelayTextBox();
            this.labelCols = new Label();
            this.textBoxCols = new DelayTextBox();
            this.labelRows = new Label();
            this.textBoxRows = new DelayTextBox();
            this.buttonSelectionEdit = new Button();
            this.buttonSetup = new Button();
            this.groupBox03 = new GroupBox();
            this.groupBox02 = new GroupBox();
            this.buttonLoadSettings = new Button();
            this.radioGreyScale = new RadioButton();
            this.radioBW = new RadioButton();
            this.radioColour = new RadioButton();
            this.buttonSettings = new Button();
            this.radioButtonPort = new RadioButton();
            this.radioButtonLand = new RadioButton();
            this.groupBox01.SuspendLayout();
            this.groupBox03.SuspendLayout();
            this.groupBox02.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonStore.Location = new Point(185, 421);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new Size(77, 25);
            this.buttonStore.TabIndex = 4;
            this.buttonStore.Text = "Ok";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(269, 421);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(77, 25);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // labelSelection
            // 
            this.labelSelection.AutoSize = true;
            this.labelSelection.Location = new Point(8, 16);
            this.labelSelection.Name = "labelSelection";
            this.labelSelection.Size = new Size(57, 13);
            this.labelSelection.TabIndex = 4;
            this.labelSelection.Text = "Title Block";
            // 
            // labelXY01
            // 
            this.labelXY01.AutoSize = true;
            this.labelXY01.Location = new Point(8, 109);
            this.labelXY01.Name = "labelXY01";
            this.labelXY01.Size = new Size(28, 13);
            this.labelXY01.TabIndex = 5;
            this.labelXY01.Text = "East";
            // 
            // textBoxXY01
            // 
            this.textBoxXY01.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxXY01.HideOnEnter = false;
            this.textBoxXY01.Location = new Point(126, 106);
            this.textBoxXY01.Name = "textBoxXY01";
            this.textBoxXY01.Size = new Size(195, 20);
            this.textBoxXY01.TabIndex = 4;
            this.textBoxXY01.UpperCase = false;
            // 
            // groupBox01
            // 
            this.groupBox01.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBox01.Controls.Add(this.radioButtonLand);
            this.groupBox01.Controls.Add(this.radioButtonPort);
            this.groupBox01.Controls.Add(this.labelRotate);
            this.groupBox01.Controls.Add(this.labelScale);
            this.groupBox01.Controls.Add(this.textBoxRotate);
            this.groupBox01.Controls.Add(this.textBoxScale);
            this.groupBox01.Controls.Add(this.cbPlotSheet);
            this.groupBox01.Controls.Add(this.textBoxXY02);
            this.groupBox01.Controls.Add(this.cbPaperSize);
            this.groupBox01.Controls.Add(this.labelXY02);
            this.groupBox01.Controls.Add(this.textBoxXY01);
            this.groupBox01.Controls.Add(this.labelXY01);
            this.groupBox01.Controls.Add(this.labelSelection);
            this.groupBox01.Location = new Point(8, 1);
            this.groupBox01.Name = "groupBox01";
            this.groupBox01.Size = new Size(339, 212);
            this.groupBox01.TabIndex = 0;
            this.groupBox01.TabStop = false;
            // 
            // labelRotate
            // 
            this.labelRotate.AutoSize = true;
            this.labelRotate.Location = new Point(8, 186);
            this.labelRotate.Name = "labelRotate";
            this.labelRotate.Size = new Size(39, 13);
            this.labelRotate.TabIndex = 13;
            this.labelRotate.Text = "Rotate";
            // 
            // labelScale
            // 
            this.labelScale.AutoSize = true;
            this.labelScale.Location = new Point(8, 160);
            this.labelScale.Name = "labelScale";
            this.labelScale.Size = new Size(34, 13);
            this.labelScale.TabIndex = 12;
            this.labelScale.Text = "Scale";
            // 
            // textBoxRotate
            // 
            this.textBoxRotate.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxRotate.HideOnEnter = false;
            this.textBoxRotate.Location = new Point(125, 183);
            this.textBoxRotate.Name = "textBoxRotate";
            this.textBoxRotate.Size = new Size(195, 20);
            this.textBoxRotate.TabIndex = 7;
            this.textBoxRotate.UpperCase = false;
            // 
            // textBoxScale
            // 
            this.textBoxScale.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxScale.HideOnEnter = false;
            this.textBoxScale.Location = new Point(125, 157);
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Size = new Size(195, 20);
            this.textBoxScale.TabIndex = 6;
            this.textBoxScale.UpperCase = false;
            // 
            // cbPlotSheet
            // 
            this.cbPlotSheet.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.cbPlotSheet.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPlotSheet.FormattingEnabled = true;
            this.cbPlotSheet.HideOnEnter = false;
            this.cbPlotSheet.Location = new Point(126, 16);
            this.cbPlotSheet.Name = "cbPlotSheet";
            this.cbPlotSheet.Size = new Size(195, 21);
            this.cbPlotSheet.TabIndex = 0;
            this.cbPlotSheet.UpperCase = false;
            this.cbPlotSheet.SelectedIndexChanged += new EventHandler(this.cbSelection_SelectedIndexChanged);
            // 
            // textBoxXY02
            // 
            this.textBoxXY02.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxXY02.HideOnEnter = false;
            this.textBoxXY02.Location = new Point(126, 131);
            this.textBoxXY02.Name = "textBoxXY02";
            this.textBoxXY02.Size = new Size(195, 20);
            this.textBoxXY02.TabIndex = 5;
            this.textBoxXY02.UpperCase = false;
            // 
            // labelXY02
            // 
            this.labelXY02.AutoSize = true;
            this.labelXY02.Location = new Point(8, 134);
            this.labelXY02.Name = "labelXY02";
            this.labelXY02.Size = new Size(33, 13);
            this.labelXY02.TabIndex = 7;
            this.labelXY02.Text = "North";
            // 
            // cbOutput
            // 
            this.cbOutput.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.cbOutput.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOutput.FormattingEnabled = true;
            this.cbOutput.HideOnEnter = false;
            this.cbOutput.Location = new Point(126, 20);
            this.cbOutput.Name = "cbOutput";
            this.cbOutput.Size = new Size(196, 21);
            this.cbOutput.TabIndex = 0;
            this.cbOutput.UpperCase = false;
            this.cbOutput.Sorted = false;
            // 
            // cbPaperSize
            // 
            this.cbPaperSize.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.cbPaperSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPaperSize.FormattingEnabled = true;
            this.cbPaperSize.HideOnEnter = false;
            this.cbPaperSize.Location = new Point(126, 43);
            this.cbPaperSize.Name = "cbPaperSize";
            this.cbPaperSize.Size = new Size(194, 21);
            this.cbPaperSize.TabIndex = 1;
            this.cbPaperSize.UpperCase = false;
            // 
            // labelOutput
            // 
            this.labelOutput.AutoSize = true;
            this.labelOutput.Location = new Point(8, 24);
            this.labelOutput.Name = "labelOutput";
            this.labelOutput.Size = new Size(51, 13);
            this.labelOutput.TabIndex = 0;
            this.labelOutput.Text = "Output to";
            // 
            // labelLap
            // 
            this.labelLap.AutoSize = true;
            this.labelLap.Location = new Point(7, 76);
            this.labelLap.Name = "labelLap";
            this.labelLap.Size = new Size(70, 13);
            this.labelLap.TabIndex = 17;
            this.labelLap.Text = "Page overlap";
            // 
            // textBoxLap
            // 
            this.textBoxLap.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxLap.HideOnEnter = false;
            this.textBoxLap.Location = new Point(124, 73);
            this.textBoxLap.Name = "textBoxLap";
            this.textBoxLap.Size = new Size(195, 20);
            this.textBoxLap.TabIndex = 2;
            this.textBoxLap.UpperCase = false;
            // 
            // labelCols
            // 
            this.labelCols.AutoSize = true;
            this.labelCols.Location = new Point(7, 50);
            this.labelCols.Name = "labelCols";
            this.labelCols.Size = new Size(67, 13);
            this.labelCols.TabIndex = 15;
            this.labelCols.Text = "Plot columns";
            // 
            // textBoxCols
            // 
            this.textBoxCols.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxCols.HideOnEnter = false;
            this.textBoxCols.Location = new Point(124, 47);
            this.textBoxCols.Name = "textBoxCols";
            this.textBoxCols.Size = new Size(195, 20);
            this.textBoxCols.TabIndex = 1;
            this.textBoxCols.UpperCase = false;
            // 
            // labelRows
            // 
            this.labelRows.AutoSize = true;
            this.labelRows.Location = new Point(7, 24);
            this.labelRows.Name = "labelRows";
            this.labelRows.Size = new Size(55, 13);
            this.labelRows.TabIndex = 11;
            this.labelRows.Text = "Plot Rows";
            // 
            // textBoxRows
            // 
            this.textBoxRows.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxRows.HideOnEnter = false;
            this.textBoxRows.Location = new Point(124, 21);
            this.textBoxRows.Name = "textBoxRows";
            this.textBoxRows.Size = new Size(195, 20);
            this.textBoxRows.TabIndex = 0;
            this.textBoxRows.UpperCase = false;
            // 
            // buttonSelectionEdit
            // 
            this.buttonSelectionEdit.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonSelectionEdit.Enabled = false;
            this.buttonSelectionEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.buttonSelectionEdit.Location = new Point(143, 422);
            this.buttonSelectionEdit.Name = "buttonSelectionEdit";
            this.buttonSelectionEdit.Size = new Size(27, 22);
            this.buttonSelectionEdit.TabIndex = 6;
            this.buttonSelectionEdit.Text = ">>>";
            this.buttonSelectionEdit.UseVisualStyleBackColor = true;
            this.buttonSelectionEdit.Visible = false;
            this.buttonSelectionEdit.Click += new EventHandler(this.buttonSelectionEdit_Click);
            // 
            // buttonSetup
            // 
            this.buttonSetup.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonSetup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSetup.Location = new Point(18, 425);
            this.buttonSetup.Name = "buttonSetup";
            this.buttonSetup.Size = new Size(77, 21);
            this.buttonSetup.TabIndex = 3;
            this.buttonSetup.Text = "Page Setup";
            this.buttonSetup.UseVisualStyleBackColor = true;
            this.buttonSetup.Visible = false;
            this.buttonSetup.Click += new EventHandler(this.buttonCalc_Click);
            // 
            // groupBox03
            // 
            this.groupBox03.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBox03.Controls.Add(this.textBoxLap);
            this.groupBox03.Controls.Add(this.textBoxRows);
            this.groupBox03.Controls.Add(this.labelLap);
            this.groupBox03.Controls.Add(this.labelRows);
            this.groupBox03.Controls.Add(this.textBoxCols);
            this.groupBox03.Controls.Add(this.labelCols);
            this.groupBox03.Location = new Point(8, 303);
            this.groupBox03.Name = "groupBox03";
            this.groupBox03.Size = new Size(339, 107);
            this.groupBox03.TabIndex = 2;
            this.groupBox03.TabStop = false;
            this.groupBox03.Text = "Multi page plot";
            // 
            // groupBox02
            // 
            this.groupBox02.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBox02.Controls.Add(this.buttonLoadSettings);
            this.groupBox02.Controls.Add(this.radioGreyScale);
            this.groupBox02.Controls.Add(this.radioBW);
            this.groupBox02.Controls.Add(this.radioColour);
            this.groupBox02.Controls.Add(this.buttonSettings);
            this.groupBox02.Controls.Add(this.cbOutput);
            this.groupBox02.Controls.Add(this.labelOutput);
            this.groupBox02.Location = new Point(6, 219);
            this.groupBox02.Name = "groupBox02";
            this.groupBox02.Size = new Size(341, 78);
            this.groupBox02.TabIndex = 1;
            this.groupBox02.TabStop = false;
            this.groupBox02.Text = "Plot Destination";
            // 
            // buttonLoadSettings
            // 
            this.buttonLoadSettings.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.buttonLoadSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonLoadSettings.Location = new Point(69, 47);
            this.buttonLoadSettings.Name = "buttonLoadSettings";
            this.buttonLoadSettings.Size = new Size(43, 21);
            this.buttonLoadSettings.TabIndex = 2;
            this.buttonLoadSettings.Text = "Load";
            this.buttonLoadSettings.UseVisualStyleBackColor = true;
            this.buttonLoadSettings.Click += new EventHandler(this.buttonLoadSettings_Click);
            // 
            // radioGreyScale
            // 
            this.radioGreyScale.AutoSize = true;
            this.radioGreyScale.Location = new Point(243, 49);
            this.radioGreyScale.Name = "radioGreyScale";
            this.radioGreyScale.Size = new Size(77, 17);
            this.radioGreyScale.TabIndex = 5;
            this.radioGreyScale.TabStop = true;
            this.radioGreyScale.Text = "Grey Scale";
            this.radioGreyScale.UseVisualStyleBackColor = true;
            // 
            // radioBW
            // 
            this.radioBW.AutoSize = true;
            this.radioBW.Location = new Point(189, 49);
            this.radioBW.Name = "radioBW";
            this.radioBW.Size = new Size(48, 17);
            this.radioBW.TabIndex = 4;
            this.radioBW.TabStop = true;
            this.radioBW.Text = "B/W";
            this.radioBW.UseVisualStyleBackColor = true;
            // 
            // radioColour
            // 
            this.radioColour.AutoSize = true;
            this.radioColour.Location = new Point(128, 49);
            this.radioColour.Name = "radioColour";
            this.radioColour.Size = new Size(55, 17);
            this.radioColour.TabIndex = 3;
            this.radioColour.TabStop = true;
            this.radioColour.Text = "Colour";
            this.radioColour.UseVisualStyleBackColor = true;
            // 
            // buttonSettings
            // 
            this.buttonSettings.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.buttonSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSettings.Location = new Point(9, 47);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new Size(54, 21);
            this.buttonSettings.TabIndex = 1;
            this.buttonSettings.Text = "Settings";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new EventHandler(this.buttonSettings_Click);
            // 
            // radioButtonPort
            // 
            this.radioButtonPort.AutoSize = true;
            this.radioButtonPort.Location = new Point(127, 72);
            this.radioButtonPort.Name = "radioButtonPort";
            this.radioButtonPort.Size = new Size(58, 17);
            this.radioButtonPort.TabIndex = 2;
            this.radioButtonPort.TabStop = true;
            this.radioButtonPort.Text = "Portrait";
            this.radioButtonPort.UseVisualStyleBackColor = true;
            // 
            // radioButtonLand
            // 
            this.radioButtonLand.AutoSize = true;
            this.radioButtonLand.Location = new Point(241, 72);
            this.radioButtonLand.Name = "radioButtonLand";
            this.radioButtonLand.Size = new Size(78, 17);
            this.radioButtonLand.TabIndex = 3;
            this.radioButtonLand.TabStop = true;
            this.radioButtonLand.Text = "Landscape";
            this.radioButtonLand.UseVisualStyleBackColor = true;
            this.radioButtonLand.CheckedChanged += new EventHandler(this.radioButtonLand_CheckedChanged);
            // 
            // FrmPlot
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(359, 452);
            this.Controls.Add(this.groupBox02);
            this.Controls.Add(this.groupBox03);
            this.Controls.Add(this.buttonSetup);
            this.Controls.Add(this.buttonSelectionEdit);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox01);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPlot";
            this.ShowInTaskbar = false;
            this.Text = "Plot Window";
            this.Load += new EventHandler(this.FrmPlot_Load);
            this.groupBox01.ResumeLayout(false);
            this.groupBox01.PerformLayout();
            this.groupBox03.ResumeLayout(false);
            this.groupBox03.PerformLayout();
            this.groupBox02.ResumeLayout(false);
            this.groupBox02.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
