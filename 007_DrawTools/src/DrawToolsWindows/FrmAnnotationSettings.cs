/*
 * Runs a tabbed modal dialog that edits annotation settings: text placement and style for drawing
 * output and for DXF output, plus distance and bearing rounding tables. The caller first passes
 * the annotation file path through SetExtraStringData("Load"). MCModalForm_Load then reads that
 * file into annoData, copies it into the controls and fills the two grids through their table
 * managers. Menu and keyboard commands go through SetSwitch, which acts on the grid of the tab
 * held in currentPage. On OK the form sends message 74 and closes only once the "SaveAnnotations"
 * request has written the controls back to annoData and saved it through Dac.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using DrawTools;

using CommonSettings.Annotation;

namespace DrawToolsWindows
{

    internal class FrmAnnotationSettings : MCModalForm
    {

        private   System.Windows.Forms.Button buttonCancel;
        private   System.Windows.Forms.Button buttonStore;
        private   System.Windows.Forms.GroupBox groupBoxB10;
        private   System.Windows.Forms.RadioButton radioButtonB20;
        private   System.Windows.Forms.RadioButton radioButtonB12;
        private   System.Windows.Forms.RadioButton radioButtonB10;
        private   System.Windows.Forms.GroupBox groupBoxB20;
        private   System.Windows.Forms.RadioButton radioButtonB24;
        private   System.Windows.Forms.RadioButton radioButtonB22;
        private   System.Windows.Forms.TabControl tabControl1;
        private   System.Windows.Forms.TabPage tabPageB00;
        private   System.Windows.Forms.TabPage tabPageC00;
        private   System.Windows.Forms.GroupBox groupBoxC10;
        private   System.Windows.Forms.CheckBox checkBoxC10;
        private   System.Windows.Forms.GroupBox groupBoxC20;
        private   System.Windows.Forms.TabPage tabPageA00;
        private   System.Windows.Forms.GroupBox groupBoxA20;
        private   System.Windows.Forms.GroupBox groupBoxA10;
        private   System.Windows.Forms.CheckBox checkBox1;
        private   ControlLib.DelayTextBox delayTextBox1;
        private   System.Windows.Forms.Label label1;

        /// <summary>
        /// Path of the annotation file being edited. It starts empty and is set only by the "Load"
        /// request and by SaveToButton_Click. MCModalForm_Load reads from it, and the save, save-to
        /// and browse actions use it or its folder.
        /// </summary>
        private   string fullFileName = "";
        /// <summary>
        /// Help topics indexed by tab position. Only indexes 0 to 3 are filled, for the Drawing,
        /// DXF, Distances and Bearings tabs. tabControl1_Selecting copies the entry for the new tab
        /// into HelpTopic.
        /// </summary>
        private   string[] helpTopics = new string[5];
        public    ContextMenuStrip DistanceTableContextMenuStrip;
        public    ContextMenuStrip BearingTableContextMenuStrip;
        public    ContextMenuStrip FormContextMenuStrip;
        /// <summary>
        /// There is one table manager per grid: DistanceTableManager drives dataGridView1 and
        /// BearingTableManager drives dataGridView2. Both are built in MCModalForm_Load, so the
        /// grid commands in SetSwitch must not run before the form has loaded.
        /// </summary>
        private   ControlLib.DataGridViewTableEntryManager DistanceTableManager;
        private   ControlLib.DataGridViewTableEntryManager BearingTableManager;
        /// <summary>
        /// Supplies the font names listed in the textBoxA32 combo box.
        /// </summary>
        private WindowsListFontSelectionManager listFonts;
        /// <summary>
        /// Unit filters read from the program settings at load time. The same filter selects the
        /// rows shown in a grid and the rows that SaveAnnotations replaces, so rows outside the
        /// filter are left alone.
        /// </summary>
        private   String distanceFilter = "";
        private   String bearingFilter = "";

        /// <summary>
        /// The in-memory annotation settings. LoadAnnotations copies them into the controls, and
        /// SaveAnnotations writes the controls back before saving.
        /// </summary>
        private   CommonSettings.Annotation.AnnotationData annoData;

        private   System.Windows.Forms.RadioButton radioButtonA10;
        private   System.Windows.Forms.GroupBox groupBoxA30;
        private   System.Windows.Forms.RadioButton radioButtonA22;
        private   System.Windows.Forms.RadioButton radioButtonA20;
        private   System.Windows.Forms.RadioButton radioButtonA12;
        private   System.Windows.Forms.RadioButton radioButtonA24;
        private   System.Windows.Forms.CheckBox checkBoxC20;
        private   System.Windows.Forms.TabPage tabPageD00;
        private   ControlLib.DelayTextBox textBoxA30;
        private   System.Windows.Forms.Label labelA30;
        private   System.Windows.Forms.Label labelA34;
        private   System.Windows.Forms.Label labelA32;
        private   ControlLib.DelayTextBox textBoxA34;
        private   ControlLib.DelayTextBox textBoxA42;
        private   System.Windows.Forms.Label labelA42;
        private   ControlLib.DelayTextBox textBoxA40;
        private   System.Windows.Forms.Label labelA40;
        private   System.Windows.Forms.CheckBox checkBoxA38;
        private   System.Windows.Forms.CheckBox checkBoxA36;
        private   System.Windows.Forms.GroupBox groupBoxB30;
        private   ControlLib.DelayTextBox textBoxB42;
        private   System.Windows.Forms.Label labelB42;
        private   ControlLib.DelayTextBox textBoxB40;
        private   System.Windows.Forms.Label labelB40;
        private   ControlLib.DelayTextBox textBoxB34;
        private   ControlLib.DelayTextBox textBoxB32;
        private   System.Windows.Forms.Label labelB34;
        private   System.Windows.Forms.Label labelB32;
        private   System.Windows.Forms.Label labelB30;
        private   ControlLib.DelayTextBox textBoxB30;
        private   System.Windows.Forms.DataGridView dataGridView1;
        private   System.Windows.Forms.GroupBox groupBoxD20;
        private   System.Windows.Forms.DataGridView dataGridView2;
        private   System.Windows.Forms.CheckBox checkBoxD20;
        private   System.Windows.Forms.GroupBox groupBoxD10;
        private   System.Windows.Forms.Label labelD14;
        private   ControlLib.DelayTextBox textBoxD14;
        private   System.Windows.Forms.CheckBox checkBoxD12;
        private   System.Windows.Forms.CheckBox checkBoxD10;
        /// <summary>
        /// Font selector for the drawing text style. Its item list is loaded in MCModalForm_Load
        /// before LoadAnnotations sets its Text.
        /// </summary>
        private   ControlLib.DelayComboTextBox textBoxA32;

        public    FrmAnnotationSettings(DrawAreaControl dac, String help)
            : base(dac, help)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // This runs after InitializeComponent, so it replaces the designer's ShowInTaskbar =
            // false.
            ShowInTaskbar = true;
            AllowToolsConfigureMenuButton = false;
            ControlCountEdit = ControlCountEditInitial = 28; // 28 required for form help link correctness
            ToolType = 86;
    
            // Each entry maps a tab index to the first and last control index on that tab. The
            // widths are 12 (Drawing), 10 (DXF), 2 (Distances) and 4 (Bearings), which add up to
            // the 28 above and match the case numbers in GetCurrentControl. The Points tab has no
            // range, so none of its controls can be reached by index.
            PageRanges = new SortedList<int,object>();
            PageRanges.Add(0, new System.Drawing.Point(1,12));
            PageRanges.Add(1, new System.Drawing.Point(13,22));
            PageRanges.Add(2, new System.Drawing.Point(23,24));
            PageRanges.Add(3, new System.Drawing.Point(25,28));
            
            helpTopics[0] = "9510ToolsAnnoDraw.htm";
            helpTopics[1] = "9515ToolsAnnoDXF.htm";
            helpTopics[2] = "9520ToolsAnnoDistance.htm";
            helpTopics[3] = "9525ToolsAnnoBearing.htm";
            
            // The form, buttonTools and both grids all raise ContextMenuStrip_Click for menu
            // picks. The menu items themselves come from the named XML files.
            FormContextMenuStrip = new ContextMenuStrip();
            FormContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);
            LoadMenuStrip(FormContextMenuStrip,"Menu_Context_32.xml");
            this.ContextMenuStrip = FormContextMenuStrip;
            buttonTools.ContextMenuStrip = FormContextMenuStrip;
            buttonTools.Click += new EventHandler(buttonTools_Click);
        }

        /// <summary>
        /// Order matters here. Fonts are listed before LoadAnnotations sets textBoxA32.Text. The
        /// file is read before the grids are filled from annoData. Each manager gets its columns
        /// before PasteData.
        /// </summary>
        public override void MCModalForm_Load(object sender, System.EventArgs e)
        {
            // Set the Fonts
            listFonts = new WindowsListFontSelectionManager(Dac);
            listFonts.LoadList("");
            listFonts.LoadListControl(textBoxA32);
            // If the font list is not empty and nothing is selected, the first font is chosen.
            if (textBoxA32.SelectedIndex == -1 && textBoxA32.Items.Count > 0)
            {
                textBoxA32.SelectedIndex = 0;
            }

            InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);

            int key = 0;
            try
            {
                // PageKey holds the tab index as text, as stored by the button and TextChanged
                // handlers. If it cannot be parsed or is out of range, the exception is swallowed
                // and the designer's tab 0 stays selected. For tab 0, SelectedIndex does not
                // change, so SelectedIndexChanged never calls RefreshInput; it is called here
                // instead.
                key = Int32.Parse(PageKey);
                tabControl1.SelectedIndex = key;
                if (key == 0)
                    RefreshInput();
            }
            catch {}

            AllowF5 = false;
            // The form starts clean. The loading steps that follow are not counted as user edits.
            SetDirty(false);

            //  Read the Annotation Object from the File - then initialize the class
            
            annoData = new AnnotationData(App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height);

            // fullFileName is whatever the "Load" request set, or "" if no such request came
            // before the form loaded.
            annoData.LoadAnnotationFile(fullFileName);

            LoadAnnotations();

            //  Setup the Tables and corresponding Context Menu Strips for
            //     Table Data - Annotation Settings

            distanceFilter = App.PgmSet.GetAnnotationDistanceFilter();
            bearingFilter  = App.PgmSet.GetAnnotationBearingFilter();
            
            // Each grid has three columns: a string unit column limited by the unit filter, then
            // two double columns. The bearing grid reuses the same column captions as the distance
            // grid.
            DistanceTableManager = new ControlLib.DataGridViewTableEntryManager(this,100);
            DistanceTableManager.AddColumn("Table.Unit",typeof(string),-30,0,distanceFilter);
            DistanceTableManager.AddColumn("Table.Distance",typeof(double),-30);
            DistanceTableManager.AddColumn("Table.Rounding",typeof(double),-30);
            ContextMenuStripActive = true;
            DistanceTableContextMenuStrip = new ContextMenuStrip();
            DistanceTableContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);
            LoadMenuStrip(DistanceTableContextMenuStrip,"Menu_Context_25.xml");
            dataGridView1.KeyDown += new KeyEventHandler(DataGridView_KeyDown);
            dataGridView1.ContextMenuStrip = DistanceTableContextMenuStrip;
            
            BearingTableManager  = new ControlLib.DataGridViewTableEntryManager(this,100);
            BearingTableManager.AddColumn("Table.Unit",typeof(string),-30,0,bearingFilter);
            BearingTableManager.AddColumn("Table.Distance",typeof(double),-30);
            BearingTableManager.AddColumn("Table.Rounding",typeof(double),-30);
            ContextMenuStripActive = true;
            BearingTableContextMenuStrip = new ContextMenuStrip();
            BearingTableContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);
            LoadMenuStrip(BearingTableContextMenuStrip,"Menu_Context_25.xml");
            dataGridView2.KeyDown += new KeyEventHandler(DataGridView_KeyDown);
            dataGridView2.ContextMenuStrip = BearingTableContextMenuStrip;

            // PasteData receives the display text of the rows that match the filter. SetDataKeys
            // then attaches the matching keys, and LoadView shows the result in the grid.
            string    data = annoData.AnnoSettings.GetDistanceDisplayData(distanceFilter);
            string[]  keys = annoData.AnnoSettings.GetDistanceKeyData(distanceFilter);
            DistanceTableManager.PasteData(dataGridView1,data);
            DistanceTableManager.SetDataKeys(keys);
            DistanceTableManager.LoadView(dataGridView1,false,false);

            data = annoData.AnnoSettings.GetBearingDisplayData(bearingFilter);
            keys = annoData.AnnoSettings.GetBearingKeyData(bearingFilter);
            BearingTableManager.PasteData(dataGridView2,data);
            BearingTableManager.SetDataKeys(keys);
            BearingTableManager.LoadView(dataGridView2,false,false);
            
            AllowAllSwitches = true;
            // Setting InternalFlag back to false lets MCModalForm_TextChanged report edits from
            // this point on.
            InternalFlag = false;
        }
        
        public override Point GetButtonStoreLocation()
        {
            return GetButtonStoreLocation(1, buttonStore.Location);
        }
        
        private Button buttonTools;

        /// <summary>
        /// Copies annoData into the controls. Each pair of left/right radio buttons is set from one
        /// boolean and its negation. The three-way radio groups each take one boolean per button.
        /// Paper distances go through PaperDistanceText, which is the reverse of the
        /// PaperDistanceValue calls in SaveAnnotations.
        /// </summary>
        private bool LoadAnnotations()
        {
            // loOad text into the fields
            radioButtonA10.Checked              = annoData.AnnoSettings.DrawBearingLeft;
            radioButtonA12.Checked              = !annoData.AnnoSettings.DrawBearingLeft;

            radioButtonA20.Checked              = annoData.AnnoSettings.DrawBearingDistance;
            radioButtonA22.Checked              = annoData.AnnoSettings.DrawBearingOnly;
            radioButtonA24.Checked              = annoData.AnnoSettings.DrawDistanceOnly;
            // The text scale is not stored in annoData. It is shown from App.PgmSet.TextScaleUp,
            // and SaveAnnotations writes it to the general settings.
            textBoxA30.Text                     = App.PgmSet.IntegerText(App.PgmSet.TextScaleUp);
            textBoxA32.Text                     = annoData.AnnoSettings.DrawTextStyle;
            textBoxA34.Text                     = App.PgmSet.PaperDistanceText(annoData.AnnoSettings.DrawTextFontHeight);
            checkBoxA36.Checked                 = annoData.AnnoSettings.DrawTextBold;
            checkBoxA38.Checked                 = annoData.AnnoSettings.DrawTextItalic;
            textBoxA40.Text                     = App.PgmSet.PaperDistanceText(annoData.AnnoSettings.DrawTextToLine);
            textBoxA42.Text                     = App.PgmSet.PaperDistanceText(annoData.AnnoSettings.DrawTextShortline);

            radioButtonB10.Checked              = annoData.AnnoSettings.DxfBearingLeft;
            radioButtonB12.Checked              = !annoData.AnnoSettings.DxfBearingLeft;
            
            radioButtonB20.Checked              = annoData.AnnoSettings.DxfBearingDistance;
            radioButtonB22.Checked              = annoData.AnnoSettings.DxfBearingOnly;
            radioButtonB24.Checked              = annoData.AnnoSettings.DxfDistanceOnly;
            textBoxB30.Text                     = annoData.AnnoSettings.DxfTextStyle;
            textBoxB32.Text                     = annoData.AnnoSettings.DxfTextFont;
            textBoxB34.Text                     = App.PgmSet.PaperDistanceText(annoData.AnnoSettings.DxfTextFontHeight);
            textBoxB40.Text                     = App.PgmSet.PaperDistanceText(annoData.AnnoSettings.DxfTextToLine);
            textBoxB42.Text                     = App.PgmSet.PaperDistanceText(annoData.AnnoSettings.DxfTextShortline);

            checkBoxC10.Checked                 = annoData.AnnoSettings.DistanceRemoveTrailingZeros;
            checkBoxC20.Checked                 = annoData.AnnoSettings.DistanceRounding;
            
            checkBoxD10.Checked                 = annoData.AnnoSettings.BearingRemoveTrailingZeros;
            checkBoxD12.Checked                 = annoData.AnnoSettings.BearingSpread;
            textBoxD14.Text                     = App.PgmSet.PaperDistanceText(annoData.AnnoSettings.BearingDistanceToEnd);
            checkBoxD20.Checked                 = annoData.AnnoSettings.BearingRounding;
            
            return true;
        }
        
        /// <summary>
        /// Writes every control back into annoData and saves it to fileName. It returns the result
        /// of Dac.AnnotationSettingsSave. A null or empty fileName shows an error and returns false
        /// before any field is changed.
        /// </summary>
        private bool SaveAnnotations(String fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                ErrorBox("mc.Error.AnnotationFile.Missing.Text");
                return false;
            }
            
            // Only the first button of each left/right pair is read back. Its partner shares the
            // same group box, so it is always the opposite value.
            annoData.AnnoSettings.DrawBearingLeft       = radioButtonA10.Checked;
            annoData.AnnoSettings.DrawBearingDistance   = radioButtonA20.Checked;
            annoData.AnnoSettings.DrawBearingOnly       = radioButtonA22.Checked;
            annoData.AnnoSettings.DrawDistanceOnly      = radioButtonA24.Checked;
            App.PgmSet.GetGeneralSettings.TextScale     = App.PgmSet.IntegerValue(textBoxA30.Text);
            annoData.AnnoSettings.DrawTextStyle         = textBoxA32.Text;
            annoData.AnnoSettings.DrawTextFontHeight    = App.PgmSet.PaperDistanceValue(textBoxA34.Text);
            annoData.AnnoSettings.DrawTextBold          = checkBoxA36.Checked;
            annoData.AnnoSettings.DrawTextItalic        = checkBoxA38.Checked;
            annoData.AnnoSettings.DrawTextToLine        = App.PgmSet.PaperDistanceValue(textBoxA40.Text);
            annoData.AnnoSettings.DrawTextShortline     = App.PgmSet.PaperDistanceValue(textBoxA42.Text);
           
            annoData.AnnoSettings.DxfBearingLeft        = radioButtonB10.Checked;
            annoData.AnnoSettings.DxfBearingDistance    = radioButtonB20.Checked;
            annoData.AnnoSettings.DxfBearingOnly        = radioButtonB22.Checked;
            annoData.AnnoSettings.DxfDistanceOnly       = radioButtonB24.Checked;
            annoData.AnnoSettings.DxfTextStyle          = textBoxB30.Text;
            annoData.AnnoSettings.DxfTextFont           = textBoxB32.Text;
            annoData.AnnoSettings.DxfTextFontHeight     = App.PgmSet.PaperDistanceValue(textBoxB34.Text);
            annoData.AnnoSettings.DxfTextToLine         = App.PgmSet.PaperDistanceValue(textBoxB40.Text);
            annoData.AnnoSettings.DxfTextShortline      = App.PgmSet.PaperDistanceValue(textBoxB42.Text);
            
            // Replaces only the table rows that belong to the current unit filter, using the rows
            // now in each grid.
            annoData.AnnoSettings.ReplaceDistanceData(DistanceTableManager.GetTableData(), distanceFilter);
            annoData.AnnoSettings.ReplaceBearingData(BearingTableManager.GetTableData() , bearingFilter);

            annoData.AnnoSettings.DistanceRemoveTrailingZeros = checkBoxC10.Checked;
            annoData.AnnoSettings.DistanceRounding            = checkBoxC20.Checked;

            annoData.AnnoSettings.BearingRemoveTrailingZeros  = checkBoxD10.Checked;
            annoData.AnnoSettings.BearingSpread               = checkBoxD12.Checked; 
            annoData.AnnoSettings.BearingDistanceToEnd        = App.PgmSet.PaperDistanceValue(textBoxD14.Text);
            annoData.AnnoSettings.BearingRounding             = checkBoxD20.Checked;

            // Save the Settings into the File
            return Dac.AnnotationSettingsSave(annoData, fileName);
        }

        public override void SetDefaults(bool forceDefaultValues)
        {
        }

        /// <summary>
        /// Handles string requests from outside the form. Every request, known or not, is also
        /// passed to the base class afterwards.
        /// </summary>
        public override void SetExtraStringData(String func,String[] data)
        {
            switch (func)
            {
                case "LockFields":
                    break;

                case "SaveAnnotations":
                    // StoreComplete holds the save result, and buttonStore_Click uses it to decide
                    // whether to close the dialog.
                    StoreComplete = this.SaveAnnotations(fullFileName);
                    break;
                    
                case "EnableDataGridView1":
                    // Only the exact string "true" enables the grid. Any other text, including
                    // "True", disables it.
                    dataGridView1.Enabled = (data[0] == "true");
                    break;

                case "EnableDataGridView2":
                    dataGridView2.Enabled = (data[0] == "true");
                    break;

                case "Load":
                    // Sets the file that MCModalForm_Load will read, so this request must come
                    // before the form loads.
                    fullFileName = data[0];
                    break;
            }
            base.SetExtraStringData(func, data);
        }
        
        public override string GetExtraData(string func)
        {
            return base.GetExtraData(func);
        }
        
        public override void SetFocus(int ix, int page)
        {
            base.SetFocus(ix,page);
        }

        /// <summary>
        /// Maps an overall control index to a control. GetControlPageOffset returns the tab and the
        /// position within that tab. An index with no case returns null. The Points tab is not
        /// handled.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            Control currentControl = null;
            int page = -1;
            int index = GetControlPageOffset(ref page, ix);
            switch ((PagesEnum)page)
            {
                case PagesEnum.DrawingPage:
                    switch (index)
                    {
                        case 1:
                            currentControl = radioButtonA10;
                            break;
                        case 2:
                            currentControl = radioButtonA12;
                            break;
                        case 3:
                            currentControl = radioButtonA20;
                            break;
                        case 4:
                            currentControl = radioButtonA22;
                            break;
                        case 5:
                            currentControl = radioButtonA24;
                            break;
                        case 6:
                            currentControl = textBoxA30;
                            break;
                        case 7:
                            currentControl = textBoxA32;
                            break;
                        case 8:
                            currentControl = textBoxA34;
                            break;
                        case 9:
                            currentControl = checkBoxA36;
                            break;
                        case 10:
                            currentControl = checkBoxA38;
                            break;
                        case 11:
                            currentControl = textBoxA40;
                            break;
                        case 12:
                            currentControl = textBoxA42;
                            break;
                    }
                    break;
                case PagesEnum.DxfPage:
                    switch (index)
                    {
                        case 1:
                            currentControl = radioButtonB10;
                            break;
                        case 2:
                            currentControl = radioButtonB12;
                            break;
                        case 3:
                            currentControl = radioButtonB20;
                            break;
                        case 4:
                            currentControl = radioButtonB22;
                            break;
                        case 5:
                            currentControl = radioButtonB24;
                            break;
                        case 6:
                            currentControl = textBoxB30;
                            break;
                        case 7:
                            currentControl = textBoxB32;
                            break;
                        case 8:
                            currentControl = textBoxB34;
                            break;
                        case 9:
                            currentControl = textBoxB40;
                            break;
                        case 10:
                            currentControl = textBoxB42;
                            break;
                    }
                    break;
                case PagesEnum.DistancePage:
                    switch (index)
                    {
                        case 1:
                            currentControl = checkBoxC10;
                            break;
                        case 2:
                            currentControl = checkBoxC20;
                            break;
                    }
                    break;
                case PagesEnum.BearingPage:
                    switch (index)
                    {
                        case 1:
                            currentControl = checkBoxD10;
                            break;
                        case 2:
                            currentControl = checkBoxD12;
                            break;
                        case 3:
                            currentControl = textBoxD14;
                            break;
                        case 4:
                            currentControl = checkBoxD20;
                            break;
                    }
                    break;
            }
            return currentControl;
        }
        
        /// <summary>
        /// Returns the caption of the control at an overall index, using the same mapping as
        /// GetCurrentControl. Text boxes have no caption of their own, so Drawing indexes 6 to 12
        /// and DXF indexes 6 to 10 return "". The one exception is Bearings index 3, which uses
        /// labelD14.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            string   labelText = "";
            
            int      page = -1;
            int index = GetControlPageOffset(ref page, ix);
            switch ((PagesEnum)page)
            {
                case PagesEnum.DrawingPage:
                    switch (index)
                    {
                        case 1:
                            labelText = radioButtonA10.Text;
                            break;
                        case 2:
                            labelText = radioButtonA12.Text;
                            break;
                        case 3:
                            labelText = radioButtonA20.Text;
                            break;
                        case 4:
                            labelText = radioButtonA22.Text;
                            break;
                        case 5:
                            labelText = radioButtonA24.Text;
                            break;
                    }
                    break;
                case PagesEnum.DxfPage:
                    switch (index)
                    {
                        case 1:
                            labelText = radioButtonB10.Text;
                            break;
                        case 2:
                            labelText = radioButtonB12.Text;
                            break;
                        case 3:
                            labelText = radioButtonB20.Text;
                            break;
                        case 4:
                            labelText = radioButtonB22.Text;
                            break;
                        case 5:
                            labelText = radioButtonB24.Text;
                            break;
                    }
                    break;
                case PagesEnum.DistancePage:
                    switch (index)
                    {
                        case 1:
                            labelText = checkBoxC10.Text;
                            break;
                        case 2:
                            labelText = checkBoxC20.Text;
                            break;
                    }
                    break;
                case PagesEnum.BearingPage:
                    switch (index)
                    {
                        case 1:
                            labelText = checkBoxD10.Text;
                            break;
                        case 2:
                            labelText = checkBoxD12.Text;
                            break;
                        case 3:
                            labelText = labelD14.Text;
                            break;
                        case 4:
                            labelText = checkBoxD20.Text;
                            break;
                    }
                    break;
            }
            return labelText;
        }

        /// <summary>
        /// Every change clears the shown errors. A change message is sent only when the form has
        /// editable controls and the change did not come from code running with InternalFlag set.
        /// For example, an edit on the Distances tab sends "&lt;InputChanged2&gt;".
        /// </summary>
        protected override void MCModalForm_TextChanged(object sender, System.EventArgs e)
        {
            ClearErrors();

            if ( ControlCountEdit > 0 && InternalFlag == false )
            {
                // Remembers the current tab in PageKey, the value MCModalForm_Load parses to
                // choose its starting tab.
                PageKey = tabControl1.SelectedIndex.ToString();
                SendMessage("<InputChanged"+PageKey+">", tabControl1.SelectedIndex);
            }
        }
        
        public override void ClearInputFields(int func)
        {
            // Clears input only on the tab that is currently selected.
            base.ClearInputFields(func, tabControl1.SelectedIndex);
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Records the current tab before Final closes the dialog, as buttonStore_Click does.
            PageKey = tabControl1.SelectedIndex.ToString();
            Final();
        }

        /// <summary>
        /// Store runs first. The page-tagged store data is then sent as message 74 to the drawing
        /// control. The dialog closes only if StoreComplete is true, which the "SaveAnnotations"
        /// case in SetExtraStringData sets. If the save fails, the dialog stays open.
        /// </summary>
        private void buttonStore_Click(object sender, System.EventArgs e)
        {
            PageKey = tabControl1.SelectedIndex.ToString();
            Store();
            string storeTag = "<Store"+PageKey+">";
            string data = GetData(storeTag, tabControl1.SelectedIndex);
            SendMessage(74, data, Dac.ControlID);
            if (StoreComplete) Final();
        }
        
        /// <summary>
        /// The tab that the grid commands in SetSwitch act on. It is set only in
        /// tabControl1_Selecting and starts as DrawingPage, its default value.
        /// </summary>
        private PagesEnum       currentPage;

        /// <summary>
        /// Switching tabs is refused while errors are shown. currentPage and the help topic are
        /// updated only when the switch goes ahead.
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            e.Cancel     = (errorCount > 0);
            if (e.Cancel)
                return;
            currentPage  = (PagesEnum)e.TabPageIndex;
            HelpTopic    = helpTopics[e.TabPageIndex];
        }

        /// <summary>
        /// RefreshInput may change InputDirty. Switching tabs alone should not change whether the
        /// form counts as edited, so the earlier state is restored if it changed.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // We do not want to do validation if we are simply switching tabs
            bool    saveDirty = InputDirty;

            RefreshInput();
            
            if (saveDirty != InputDirty)
                SetDirty(saveDirty);
        }
        
        /// <summary>
        /// Runs a named menu or keyboard command. InternalFlag is true for the whole call, so grid
        /// reloads do not trigger change messages. Table commands act on the grid of currentPage;
        /// on a tab without a grid they do nothing, except Paste, which shows its message, and
        /// Cut/Copy, which send "" to the clipboard. Unknown names change nothing, but the view
        /// refresh at the end still runs.
        /// </summary>
        public override void SetSwitch(String name, bool data)
        {
            int[]   columnOrders = null;

            InternalFlag = true;
            string  copiedText = "";
            bool    gridPageActive = false;
            switch (name)
            {
                case "10.Browse.Folder":
                    // The menu is hidden before a dialog or another program opens, so it does not
                    // stay on screen.
                    FormContextMenuStrip.Visible = false;
                    BrowseFolderButton_Click();
                    break;
                
                case "20.SaveTo.Folder":
                    FormContextMenuStrip.Visible = false;
                    SaveToButton_Click();
                    break;
                
                case "Table.SelectAll":
                    if (currentPage == PagesEnum.DistancePage)
                        dataGridView1.SelectAll();
                    else if (currentPage == PagesEnum.BearingPage)
                        dataGridView2.SelectAll();
                    break;
                
                // Cut and Copy differ only in the flag. CopyData with true removes the rows for Cut,
                // false leaves them in place for Copy, and the text goes to the clipboard through
                // clipSpy_CopyData. On a tab without a grid, "" is sent.
                case "Table.Edit.Cut":
                    if (currentPage == PagesEnum.DistancePage)
                    {
                         copiedText = DistanceTableManager.CopyData(dataGridView1, true);
                         DistanceTableManager.LoadView(dataGridView1, false, false);
                    }
                    else
                    {
                        if (currentPage == PagesEnum.BearingPage)
                        {
                             copiedText = BearingTableManager.CopyData(dataGridView2, true);
                             BearingTableManager.LoadView(dataGridView2, false, false);
                        }
                    }
                    this.clipSpy_CopyData(copiedText);
                    break;

                case "Table.Edit.Copy":
                    if (currentPage == PagesEnum.DistancePage)
                    {
                         copiedText = DistanceTableManager.CopyData(dataGridView1, false);
                         DistanceTableManager.LoadView(dataGridView1, false, false);
                    }
                    else
                    {
                        if (currentPage == PagesEnum.BearingPage)
                        {
                             copiedText = BearingTableManager.CopyData(dataGridView2, false);
                             BearingTableManager.LoadView(dataGridView2, false, false);
                        }
                    }
                    this.clipSpy_CopyData(copiedText);
                    break;

                case "Table.Edit.Paste":
                    if (currentPage == PagesEnum.DistancePage)
                    {
                        // A paste that fails shows the message. gridPageActive then stops a second message
                        // when a grid page was active.
                        if (!DistanceTableManager.PasteData(dataGridView1, ClipSpy.GetClipString()))
                            MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Paste.02.Text"));
                        gridPageActive = true;
                    }
                    else if (currentPage == PagesEnum.BearingPage)
                    {
                        if (!BearingTableManager.PasteData(dataGridView2, ClipSpy.GetClipString()))
                            MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Paste.02.Text"));
                        gridPageActive = true;
                    }
                    if (!gridPageActive)
                        MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Paste.02.Text"));
                    break;

                // After inserting rows, LoadView is called again so the grid shows the manager's
                // updated data.
                case "Table.Edit.Insert":
                    if (currentPage == PagesEnum.DistancePage)
                    {
                        DistanceTableManager.InsertRows(dataGridView1);
                        DistanceTableManager.LoadView(dataGridView1, false, false);
                        gridPageActive = true;
                    }
                    else 
                    if (currentPage == PagesEnum.BearingPage)
                    {
                        BearingTableManager.InsertRows(dataGridView2);
                        BearingTableManager.LoadView(dataGridView2, false, false);
                        gridPageActive = true;
                    }
                    break;
                
                // Delete uses the same removing CopyData call as Cut but throws away the text, so
                // the clipboard is left unchanged.
                case "Table.Edit.Delete":
                    if (currentPage == PagesEnum.DistancePage)
                    {
                        DistanceTableManager.CopyData(dataGridView1, true);
                        DistanceTableManager.LoadView(dataGridView1, false, false);
                        gridPageActive = true;
                    }
                    else 
                    if (currentPage == PagesEnum.BearingPage)
                    {
                        BearingTableManager.CopyData(dataGridView2, true);
                        BearingTableManager.LoadView(dataGridView2, false, false);
                        gridPageActive = true;
                    }
                    break;
                
                case "Table.ToFile":
                    // Refresh repaints the form before the file dialog opens.
                    this.Refresh();
                    if (currentPage == PagesEnum.DistancePage)
                    {
                        DistanceTableContextMenuStrip.Visible = false;
                        DistanceTableManager.ToFile(dataGridView1);
                    }
                    else 
                    if (currentPage == PagesEnum.BearingPage)
                    {
                        BearingTableContextMenuStrip.Visible = false;
                        BearingTableManager.ToFile(dataGridView2);
                    }
                    break;

                case "Table.FromFile":
                    this.Refresh();
                    if (currentPage == PagesEnum.DistancePage)
                    {
                        DistanceTableContextMenuStrip.Visible = false;
                        // Here the only effect is on columnOrders: a null value becomes a
                        // one-element array. The return value is ignored.
                        ValidProfileKeys(ref columnOrders);
                        DistanceTableManager.FromFile(dataGridView1, true);
                    }
                    else
                    {
                        if (currentPage == PagesEnum.BearingPage)
                        {
                            BearingTableContextMenuStrip.Visible = false;
                            ValidProfileKeys(ref columnOrders);
                            BearingTableManager.FromFile(dataGridView2, true);
                        }
                    }
                    break;
                
            }

            // The drawing view is refreshed after every command, whatever its name.
            this.Dac.ViewRefresh();

            InternalFlag = false;
        }
        
        /// <summary>
        /// For a null array, creates int[1] and returns false. For a non-empty array, returns true
        /// and leaves it as is. For an empty array, returns false and leaves it as is.
        /// </summary>
        private bool ValidProfileKeys(ref int[] profileKeys)
        {
            if (profileKeys == null)
            {
                profileKeys = new int[1];
            }
            else
            if (profileKeys.Length > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Both grids share this handler. The command runs through SetSwitch, so it acts on the
        /// grid of currentPage, not on the sender. Ctrl+C is caught but does nothing here. Ctrl+Z
        /// and Ctrl+Y only show a message, because grid edits cannot be undone.
        /// </summary>
        public void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.V)
            {
                SetSwitch("Table.Edit.Paste", false);
            }
            else
            if (e.Control && e.KeyCode == Keys.X)
            {
                SetSwitch("Table.Edit.Cut", false);
            }
            else
            if (e.Control && e.KeyCode == Keys.C)
            {
            }
            else
            if (e.Control && e.KeyCode == Keys.Z)
            {
                App.Show("mc.Error.UndoRedo.Table.Text");
            }
            else
            if (e.Control && e.KeyCode == Keys.Y)
            {
                App.Show("mc.Error.UndoRedo.Table.Text");
            }
        }

        /// <summary>
        /// Asks for a folder and saves the current settings there under the name that NameMng
        /// builds. For example, folder D and name N give the path D, then the platform separator,
        /// then N. The dialog opens in the current file's folder, or in the data-files folder when
        /// no file is set.
        /// </summary>
        private void SaveToButton_Click()
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            if (String.IsNullOrEmpty(fullFileName))
            {
                folderDialog.SelectedPath        = App.PgmSet.GetGeneralSettings.DataFiles;
            }
            else
            {
                folderDialog.SelectedPath        = System.IO.Path.GetDirectoryName(fullFileName);
            }

            folderDialog.Description             = ResourcesBase.PDN_Resources.GetString("FrmAnnotationSettings.Directory.Prompt.Text");

            folderDialog.ShowNewFolderButton     = true;
            
            // Show the FolderBrowserDialog.
            DialogResult result                  = folderDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                string fileName                  = Dac.NameMng.GetFileNameString(File_MCD.MC_Constants.FileNameAnnotate, true);
                string fullName                  = String.Format("{0}{1}{2}", folderDialog.SelectedPath, System.IO.Path.DirectorySeparatorChar, fileName);
                // The save result is not checked. Afterwards fullFileName is set to the name from
                // Dac.GetMCFileName, not to the path just written. A change message for the
                // current tab is then sent as message 74.
                SaveAnnotations(fullName);
                fullFileName                     = Dac.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
                ClearErrors();
                string inputChangedTag           = "<InputChanged"+PageKey+">";
                string data                      = GetData(inputChangedTag, tabControl1.SelectedIndex);
                SendMessage(74, data, Dac.ControlID);
            }
        }
        
        /// <summary>
        /// Opens the current file's folder in Explorer, or the data-files folder when no file is
        /// set.
        /// </summary>
        private void BrowseFolderButton_Click()
        {
            string fileName = String.IsNullOrEmpty(fullFileName) ? App.PgmSet.GetGeneralSettings.DataFiles : System.IO.Path.GetDirectoryName(fullFileName);
            
            Base.Platform.GetProcessManager("explorer.exe", fileName, fileName);
        }

        /// <summary>
        /// Shows the form's menu, which is the same FormContextMenuStrip set in the constructor, 10
        /// pixels right of and 15 pixels below the mouse pointer.
        /// </summary>
        private void buttonTools_Click(object sender, EventArgs e)
        {
            Point p = new Point(Cursor.Position.X, Cursor.Position.Y);
            p.X += 10;
            p.Y += 15;
            this.ContextMenuStrip.Show(p);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        #region Windows Form Designer generated code
        /// <summary>
        /// The values follow the order in which the tabs are added to tabControl1: Drawing, DXF,
        /// Distances, Bearings, Points. A tab index can therefore be cast straight to this enum, as
        /// tabControl1_Selecting and GetCurrentControl do. PagesAvailable equals the number of
        /// tabs, 5.
        /// </summary>
        public enum                 PagesEnum
        {
            DrawingPage = 0,
            DxfPage,
            DistancePage,
            BearingPage,
            PointsPage,
            PagesAvailable
        }
        
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The Points tab contains only a group box and a label. None of its controls appears in
        /// PageRanges or in the control-index switches.
        /// </summary>
        private System.Windows.Forms.TabPage tabPageE00;
        private System.Windows.Forms.GroupBox groupBoxE10;
        private System.Windows.Forms.Label labelE10;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAnnotationSettings));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonStore = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageA00 = new System.Windows.Forms.TabPage();
            this.groupBoxA30 = new System.Windows.Forms.GroupBox();
            this.textBoxA32 = new ControlLib.DelayComboTextBox();
            this.textBoxA42 = new ControlLib.DelayTextBox();
            this.labelA42 = new System.Windows.Forms.Label();
            this.textBoxA40 = new ControlLib.DelayTextBox();
            this.labelA40 = new System.Windows.Forms.Label();
            this.checkBoxA38 = new System.Windows.Forms.CheckBox();
            this.checkBoxA36 = new System.Windows.Forms.CheckBox();
            this.textBoxA34 = new ControlLib.DelayTextBox();
            this.labelA34 = new System.Windows.Forms.Label();
            this.labelA32 = new System.Windows.Forms.Label();
            this.labelA30 = new System.Windows.Forms.Label();
            this.textBoxA30 = new ControlLib.DelayTextBox();
            this.groupBoxA20 = new System.Windows.Forms.GroupBox();
            this.radioButtonA24 = new System.Windows.Forms.RadioButton();
            this.radioButtonA22 = new System.Windows.Forms.RadioButton();
            this.radioButtonA20 = new System.Windows.Forms.RadioButton();
            this.groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.radioButtonA12 = new System.Windows.Forms.RadioButton();
            this.radioButtonA10 = new System.Windows.Forms.RadioButton();
            this.tabPageB00 = new System.Windows.Forms.TabPage();
            this.groupBoxB30 = new System.Windows.Forms.GroupBox();
            this.textBoxB42 = new ControlLib.DelayTextBox();
            this.labelB42 = new System.Windows.Forms.Label();
            this.textBoxB40 = new ControlLib.DelayTextBox();
            this.labelB40 = new System.Windows.Forms.Label();
            this.textBoxB34 = new ControlLib.DelayTextBox();
            this.textBoxB32 = new ControlLib.DelayTextBox();
            this.labelB34 = new System.Windows.Forms.Label();
            this.labelB32 = new System.Windows.Forms.Label();
            this.labelB30 = new System.Windows.Forms.Label();
            this.textBoxB30 = new ControlLib.DelayTextBox();
            this.groupBoxB10 = new System.Windows.Forms.GroupBox();
            this.radioButtonB12 = new System.Windows.Forms.RadioButton();
            this.radioButtonB10 = new System.Windows.Forms.RadioButton();
            this.groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.radioButtonB24 = new System.Windows.Forms.RadioButton();
            this.radioButtonB22 = new System.Windows.Forms.RadioButton();
            this.radioButtonB20 = new System.Windows.Forms.RadioButton();
            this.tabPageC00 = new System.Windows.Forms.TabPage();
            this.groupBoxC20 = new System.Windows.Forms.GroupBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.checkBoxC20 = new System.Windows.Forms.CheckBox();
            this.groupBoxC10 = new System.Windows.Forms.GroupBox();
            this.checkBoxC10 = new System.Windows.Forms.CheckBox();
            this.tabPageD00 = new System.Windows.Forms.TabPage();
            this.groupBoxD20 = new System.Windows.Forms.GroupBox();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.checkBoxD20 = new System.Windows.Forms.CheckBox();
            this.groupBoxD10 = new System.Windows.Forms.GroupBox();
            this.labelD14 = new System.Windows.Forms.Label();
            this.textBoxD14 = new ControlLib.DelayTextBox();
            this.checkBoxD12 = new System.Windows.Forms.CheckBox();
            this.checkBoxD10 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.delayTextBox1 = new ControlLib.DelayTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonTools = new System.Windows.Forms.Button();
            this.tabPageE00 = new System.Windows.Forms.TabPage();
            this.groupBoxE10 = new System.Windows.Forms.GroupBox();
            this.labelE10 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPageA00.SuspendLayout();
            this.groupBoxA30.SuspendLayout();
            this.groupBoxA20.SuspendLayout();
            this.groupBoxA10.SuspendLayout();
            this.tabPageB00.SuspendLayout();
            this.groupBoxB30.SuspendLayout();
            this.groupBoxB10.SuspendLayout();
            this.groupBoxB20.SuspendLayout();
            this.tabPageC00.SuspendLayout();
            this.groupBoxC20.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBoxC10.SuspendLayout();
            this.tabPageD00.SuspendLayout();
            this.groupBoxD20.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.groupBoxD10.SuspendLayout();
            this.tabPageE00.SuspendLayout();
            this.groupBoxE10.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(268, 370);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 26);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(185, 370);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 26);
            this.buttonStore.TabIndex = 1;
            this.buttonStore.Text = "OK";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.buttonStore_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPageA00);
            this.tabControl1.Controls.Add(this.tabPageB00);
            this.tabControl1.Controls.Add(this.tabPageC00);
            this.tabControl1.Controls.Add(this.tabPageD00);
            this.tabControl1.Controls.Add(this.tabPageE00);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(332, 352);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageA00
            // 
            this.tabPageA00.Controls.Add(this.groupBoxA30);
            this.tabPageA00.Controls.Add(this.groupBoxA20);
            this.tabPageA00.Controls.Add(this.groupBoxA10);
            this.tabPageA00.Location = new System.Drawing.Point(4, 22);
            this.tabPageA00.Name = "tabPageA00";
            this.tabPageA00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageA00.Size = new System.Drawing.Size(324, 326);
            this.tabPageA00.TabIndex = 4;
            this.tabPageA00.Text = "Drawing";
            this.tabPageA00.UseVisualStyleBackColor = true;
            // 
            // groupBoxA30
            // 
            this.groupBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA30.Controls.Add(this.textBoxA32);
            this.groupBoxA30.Controls.Add(this.textBoxA42);
            this.groupBoxA30.Controls.Add(this.labelA42);
            this.groupBoxA30.Controls.Add(this.textBoxA40);
            this.groupBoxA30.Controls.Add(this.labelA40);
            this.groupBoxA30.Controls.Add(this.checkBoxA38);
            this.groupBoxA30.Controls.Add(this.checkBoxA36);
            this.groupBoxA30.Controls.Add(this.textBoxA34);
            this.groupBoxA30.Controls.Add(this.labelA34);
            this.groupBoxA30.Controls.Add(this.labelA32);
            this.groupBoxA30.Controls.Add(this.labelA30);
            this.groupBoxA30.Controls.Add(this.textBoxA30);
            this.groupBoxA30.Location = new System.Drawing.Point(6, 139);
            this.groupBoxA30.Name = "groupBoxA30";
            this.groupBoxA30.Size = new System.Drawing.Size(312, 167);
            this.groupBoxA30.TabIndex = 2;
            this.groupBoxA30.TabStop = false;
            this.groupBoxA30.Text = "Field Order";
            // 
            // textBoxA32
            // 
            this.textBoxA32.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxA32.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.textBoxA32.FormattingEnabled = true;
            this.textBoxA32.HideOnEnter = false;
            this.textBoxA32.Location = new System.Drawing.Point(110, 39);
            this.textBoxA32.Name = "textBoxA32";
            this.textBoxA32.Size = new System.Drawing.Size(196, 21);
            this.textBoxA32.TabIndex = 12;
            this.textBoxA32.UpperCase = false;
            // 
            // textBoxA42
            // 
            this.textBoxA42.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxA42.HideOnEnter = false;
            this.textBoxA42.Location = new System.Drawing.Point(110, 137);
            this.textBoxA42.Name = "textBoxA42";
            this.textBoxA42.Size = new System.Drawing.Size(108, 20);
            this.textBoxA42.TabIndex = 11;
            this.textBoxA42.UpperCase = false;
            // 
            // labelA42
            // 
            this.labelA42.AutoSize = true;
            this.labelA42.Location = new System.Drawing.Point(10, 137);
            this.labelA42.Name = "labelA42";
            this.labelA42.Size = new System.Drawing.Size(20, 13);
            this.labelA42.TabIndex = 10;
            this.labelA42.Text = "To";
            // 
            // textBoxA40
            // 
            this.textBoxA40.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxA40.HideOnEnter = false;
            this.textBoxA40.Location = new System.Drawing.Point(110, 113);
            this.textBoxA40.Name = "textBoxA40";
            this.textBoxA40.Size = new System.Drawing.Size(108, 20);
            this.textBoxA40.TabIndex = 9;
            this.textBoxA40.UpperCase = false;
            // 
            // labelA40
            // 
            this.labelA40.AutoSize = true;
            this.labelA40.Location = new System.Drawing.Point(10, 113);
            this.labelA40.Name = "labelA40";
            this.labelA40.Size = new System.Drawing.Size(20, 13);
            this.labelA40.TabIndex = 8;
            this.labelA40.Text = "To";
            // 
            // checkBoxA38
            // 
            this.checkBoxA38.AutoSize = true;
            this.checkBoxA38.Location = new System.Drawing.Point(110, 89);
            this.checkBoxA38.Name = "checkBoxA38";
            this.checkBoxA38.Size = new System.Drawing.Size(80, 17);
            this.checkBoxA38.TabIndex = 7;
            this.checkBoxA38.Text = "checkBox4";
            this.checkBoxA38.UseVisualStyleBackColor = true;
            // 
            // checkBoxA36
            // 
            this.checkBoxA36.AutoSize = true;
            this.checkBoxA36.Location = new System.Drawing.Point(13, 89);
            this.checkBoxA36.Name = "checkBoxA36";
            this.checkBoxA36.Size = new System.Drawing.Size(80, 17);
            this.checkBoxA36.TabIndex = 6;
            this.checkBoxA36.Text = "checkBox3";
            this.checkBoxA36.UseVisualStyleBackColor = true;
            // 
            // textBoxA34
            // 
            this.textBoxA34.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxA34.HideOnEnter = false;
            this.textBoxA34.Location = new System.Drawing.Point(110, 63);
            this.textBoxA34.Name = "textBoxA34";
            this.textBoxA34.Size = new System.Drawing.Size(108, 20);
            this.textBoxA34.TabIndex = 5;
            this.textBoxA34.UpperCase = false;
            // 
            // labelA34
            // 
            this.labelA34.AutoSize = true;
            this.labelA34.Location = new System.Drawing.Point(10, 64);
            this.labelA34.Name = "labelA34";
            this.labelA34.Size = new System.Drawing.Size(20, 13);
            this.labelA34.TabIndex = 4;
            this.labelA34.Text = "To";
            // 
            // labelA32
            // 
            this.labelA32.AutoSize = true;
            this.labelA32.Location = new System.Drawing.Point(10, 40);
            this.labelA32.Name = "labelA32";
            this.labelA32.Size = new System.Drawing.Size(20, 13);
            this.labelA32.TabIndex = 2;
            this.labelA32.Text = "To";
            // 
            // labelA30
            // 
            this.labelA30.AutoSize = true;
            this.labelA30.Location = new System.Drawing.Point(10, 16);
            this.labelA30.Name = "labelA30";
            this.labelA30.Size = new System.Drawing.Size(20, 13);
            this.labelA30.TabIndex = 0;
            this.labelA30.Text = "To";
            // 
            // textBoxA30
            // 
            this.textBoxA30.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxA30.HideOnEnter = false;
            this.textBoxA30.Location = new System.Drawing.Point(110, 16);
            this.textBoxA30.Name = "textBoxA30";
            this.textBoxA30.Size = new System.Drawing.Size(108, 20);
            this.textBoxA30.TabIndex = 1;
            this.textBoxA30.UpperCase = false;
            // 
            // groupBoxA20
            // 
            this.groupBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA20.Controls.Add(this.radioButtonA24);
            this.groupBoxA20.Controls.Add(this.radioButtonA22);
            this.groupBoxA20.Controls.Add(this.radioButtonA20);
            this.groupBoxA20.Location = new System.Drawing.Point(6, 60);
            this.groupBoxA20.Name = "groupBoxA20";
            this.groupBoxA20.Size = new System.Drawing.Size(312, 71);
            this.groupBoxA20.TabIndex = 1;
            this.groupBoxA20.TabStop = false;
            this.groupBoxA20.Text = "delimeters";
            // 
            // radioButtonA24
            // 
            this.radioButtonA24.AutoSize = true;
            this.radioButtonA24.Location = new System.Drawing.Point(132, 42);
            this.radioButtonA24.Name = "radioButtonA24";
            this.radioButtonA24.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA24.TabIndex = 2;
            this.radioButtonA24.Text = "checkBox2";
            this.radioButtonA24.UseVisualStyleBackColor = true;
            // 
            // radioButtonA22
            // 
            this.radioButtonA22.AutoSize = true;
            this.radioButtonA22.Location = new System.Drawing.Point(11, 42);
            this.radioButtonA22.Name = "radioButtonA22";
            this.radioButtonA22.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA22.TabIndex = 1;
            this.radioButtonA22.Text = "checkBox2";
            this.radioButtonA22.UseVisualStyleBackColor = true;
            // 
            // radioButtonA20
            // 
            this.radioButtonA20.AutoSize = true;
            this.radioButtonA20.Location = new System.Drawing.Point(11, 19);
            this.radioButtonA20.Name = "radioButtonA20";
            this.radioButtonA20.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA20.TabIndex = 0;
            this.radioButtonA20.Text = "checkBox2";
            this.radioButtonA20.UseVisualStyleBackColor = true;
            // 
            // groupBoxA10
            // 
            this.groupBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA10.Controls.Add(this.radioButtonA12);
            this.groupBoxA10.Controls.Add(this.radioButtonA10);
            this.groupBoxA10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxA10.Name = "groupBoxA10";
            this.groupBoxA10.Size = new System.Drawing.Size(312, 48);
            this.groupBoxA10.TabIndex = 0;
            this.groupBoxA10.TabStop = false;
            this.groupBoxA10.Text = "Units";
            // 
            // radioButtonA12
            // 
            this.radioButtonA12.AutoSize = true;
            this.radioButtonA12.Location = new System.Drawing.Point(132, 19);
            this.radioButtonA12.Name = "radioButtonA12";
            this.radioButtonA12.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA12.TabIndex = 1;
            this.radioButtonA12.Text = "checkBox2";
            this.radioButtonA12.UseVisualStyleBackColor = true;
            // 
            // radioButtonA10
            // 
            this.radioButtonA10.AutoSize = true;
            this.radioButtonA10.Location = new System.Drawing.Point(11, 19);
            this.radioButtonA10.Name = "radioButtonA10";
            this.radioButtonA10.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA10.TabIndex = 0;
            this.radioButtonA10.Text = "checkBox2";
            this.radioButtonA10.UseVisualStyleBackColor = true;
            // 
            // tabPageB00
            // 
            this.tabPageB00.Controls.Add(this.groupBoxB30);
            this.tabPageB00.Controls.Add(this.groupBoxB10);
            this.tabPageB00.Controls.Add(this.groupBoxB20);
            this.tabPageB00.Location = new System.Drawing.Point(4, 22);
            this.tabPageB00.Name = "tabPageB00";
            this.tabPageB00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageB00.Size = new System.Drawing.Size(324, 326);
            this.tabPageB00.TabIndex = 0;
            this.tabPageB00.Text = "DXF";
            this.tabPageB00.UseVisualStyleBackColor = true;
            // 
            // groupBoxB30
            // 
            this.groupBoxB30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxB30.Controls.Add(this.textBoxB42);
            this.groupBoxB30.Controls.Add(this.labelB42);
            this.groupBoxB30.Controls.Add(this.textBoxB40);
            this.groupBoxB30.Controls.Add(this.labelB40);
            this.groupBoxB30.Controls.Add(this.textBoxB34);
            this.groupBoxB30.Controls.Add(this.textBoxB32);
            this.groupBoxB30.Controls.Add(this.labelB34);
            this.groupBoxB30.Controls.Add(this.labelB32);
            this.groupBoxB30.Controls.Add(this.labelB30);
            this.groupBoxB30.Controls.Add(this.textBoxB30);
            this.groupBoxB30.Location = new System.Drawing.Point(6, 139);
            this.groupBoxB30.Name = "groupBoxB30";
            this.groupBoxB30.Size = new System.Drawing.Size(311, 147);
            this.groupBoxB30.TabIndex = 3;
            this.groupBoxB30.TabStop = false;
            this.groupBoxB30.Text = "Field Order";
            // 
            // textBoxB42
            // 
            this.textBoxB42.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxB42.HideOnEnter = false;
            this.textBoxB42.Location = new System.Drawing.Point(110, 115);
            this.textBoxB42.Name = "textBoxB42";
            this.textBoxB42.Size = new System.Drawing.Size(107, 20);
            this.textBoxB42.TabIndex = 11;
            this.textBoxB42.UpperCase = false;
            // 
            // labelB42
            // 
            this.labelB42.AutoSize = true;
            this.labelB42.Location = new System.Drawing.Point(10, 115);
            this.labelB42.Name = "labelB42";
            this.labelB42.Size = new System.Drawing.Size(20, 13);
            this.labelB42.TabIndex = 10;
            this.labelB42.Text = "To";
            // 
            // textBoxB40
            // 
            this.textBoxB40.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxB40.HideOnEnter = false;
            this.textBoxB40.Location = new System.Drawing.Point(110, 91);
            this.textBoxB40.Name = "textBoxB40";
            this.textBoxB40.Size = new System.Drawing.Size(107, 20);
            this.textBoxB40.TabIndex = 9;
            this.textBoxB40.UpperCase = false;
            // 
            // labelB40
            // 
            this.labelB40.AutoSize = true;
            this.labelB40.Location = new System.Drawing.Point(10, 91);
            this.labelB40.Name = "labelB40";
            this.labelB40.Size = new System.Drawing.Size(20, 13);
            this.labelB40.TabIndex = 8;
            this.labelB40.Text = "To";
            // 
            // textBoxB34
            // 
            this.textBoxB34.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxB34.HideOnEnter = false;
            this.textBoxB34.Location = new System.Drawing.Point(110, 65);
            this.textBoxB34.Name = "textBoxB34";
            this.textBoxB34.Size = new System.Drawing.Size(107, 20);
            this.textBoxB34.TabIndex = 5;
            this.textBoxB34.UpperCase = false;
            // 
            // textBoxB32
            // 
            this.textBoxB32.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxB32.HideOnEnter = false;
            this.textBoxB32.Location = new System.Drawing.Point(110, 41);
            this.textBoxB32.Name = "textBoxB32";
            this.textBoxB32.Size = new System.Drawing.Size(186, 20);
            this.textBoxB32.TabIndex = 3;
            this.textBoxB32.UpperCase = false;
            // 
            // labelB34
            // 
            this.labelB34.AutoSize = true;
            this.labelB34.Location = new System.Drawing.Point(10, 65);
            this.labelB34.Name = "labelB34";
            this.labelB34.Size = new System.Drawing.Size(20, 13);
            this.labelB34.TabIndex = 4;
            this.labelB34.Text = "To";
            // 
            // labelB32
            // 
            this.labelB32.AutoSize = true;
            this.labelB32.Location = new System.Drawing.Point(10, 41);
            this.labelB32.Name = "labelB32";
            this.labelB32.Size = new System.Drawing.Size(20, 13);
            this.labelB32.TabIndex = 2;
            this.labelB32.Text = "To";
            // 
            // labelB30
            // 
            this.labelB30.AutoSize = true;
            this.labelB30.Location = new System.Drawing.Point(10, 17);
            this.labelB30.Name = "labelB30";
            this.labelB30.Size = new System.Drawing.Size(20, 13);
            this.labelB30.TabIndex = 0;
            this.labelB30.Text = "To";
            // 
            // textBoxB30
            // 
            this.textBoxB30.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxB30.HideOnEnter = false;
            this.textBoxB30.Location = new System.Drawing.Point(110, 17);
            this.textBoxB30.Name = "textBoxB30";
            this.textBoxB30.Size = new System.Drawing.Size(186, 20);
            this.textBoxB30.TabIndex = 1;
            this.textBoxB30.UpperCase = false;
            // 
            // groupBoxB10
            // 
            this.groupBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxB10.Controls.Add(this.radioButtonB12);
            this.groupBoxB10.Controls.Add(this.radioButtonB10);
            this.groupBoxB10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxB10.Name = "groupBoxB10";
            this.groupBoxB10.Size = new System.Drawing.Size(312, 48);
            this.groupBoxB10.TabIndex = 0;
            this.groupBoxB10.TabStop = false;
            this.groupBoxB10.Text = "Defaults";
            // 
            // radioButtonB12
            // 
            this.radioButtonB12.AutoSize = true;
            this.radioButtonB12.Location = new System.Drawing.Point(129, 19);
            this.radioButtonB12.Name = "radioButtonB12";
            this.radioButtonB12.Size = new System.Drawing.Size(79, 17);
            this.radioButtonB12.TabIndex = 6;
            this.radioButtonB12.Text = "checkBox2";
            this.radioButtonB12.UseVisualStyleBackColor = true;
            // 
            // radioButtonB10
            // 
            this.radioButtonB10.AutoSize = true;
            this.radioButtonB10.Location = new System.Drawing.Point(11, 19);
            this.radioButtonB10.Name = "radioButtonB10";
            this.radioButtonB10.Size = new System.Drawing.Size(79, 17);
            this.radioButtonB10.TabIndex = 5;
            this.radioButtonB10.Text = "checkBox2";
            this.radioButtonB10.UseVisualStyleBackColor = true;
            // 
            // groupBoxB20
            // 
            this.groupBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxB20.Controls.Add(this.radioButtonB24);
            this.groupBoxB20.Controls.Add(this.radioButtonB22);
            this.groupBoxB20.Controls.Add(this.radioButtonB20);
            this.groupBoxB20.Location = new System.Drawing.Point(6, 60);
            this.groupBoxB20.Name = "groupBoxB20";
            this.groupBoxB20.Size = new System.Drawing.Size(312, 71);
            this.groupBoxB20.TabIndex = 1;
            this.groupBoxB20.TabStop = false;
            this.groupBoxB20.Text = "Numbering";
            // 
            // radioButtonB24
            // 
            this.radioButtonB24.AutoSize = true;
            this.radioButtonB24.Location = new System.Drawing.Point(132, 42);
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
            // tabPageC00
            // 
            this.tabPageC00.Controls.Add(this.groupBoxC20);
            this.tabPageC00.Controls.Add(this.groupBoxC10);
            this.tabPageC00.Location = new System.Drawing.Point(4, 22);
            this.tabPageC00.Name = "tabPageC00";
            this.tabPageC00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageC00.Size = new System.Drawing.Size(324, 326);
            this.tabPageC00.TabIndex = 1;
            this.tabPageC00.Text = "Distances";
            this.tabPageC00.UseVisualStyleBackColor = true;
            // 
            // groupBoxC20
            // 
            this.groupBoxC20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxC20.Controls.Add(this.dataGridView1);
            this.groupBoxC20.Controls.Add(this.checkBoxC20);
            this.groupBoxC20.Location = new System.Drawing.Point(6, 68);
            this.groupBoxC20.Name = "groupBoxC20";
            this.groupBoxC20.Size = new System.Drawing.Size(312, 205);
            this.groupBoxC20.TabIndex = 1;
            this.groupBoxC20.TabStop = false;
            this.groupBoxC20.Text = "Point Height";
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(9, 44);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(289, 150);
            this.dataGridView1.TabIndex = 3;
            // 
            // checkBoxC20
            // 
            this.checkBoxC20.AutoSize = true;
            this.checkBoxC20.Location = new System.Drawing.Point(11, 19);
            this.checkBoxC20.Name = "checkBoxC20";
            this.checkBoxC20.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC20.TabIndex = 2;
            this.checkBoxC20.Text = "checkBox1";
            this.checkBoxC20.UseVisualStyleBackColor = true;
            // 
            // groupBoxC10
            // 
            this.groupBoxC10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxC10.Controls.Add(this.checkBoxC10);
            this.groupBoxC10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxC10.Name = "groupBoxC10";
            this.groupBoxC10.Size = new System.Drawing.Size(312, 56);
            this.groupBoxC10.TabIndex = 0;
            this.groupBoxC10.TabStop = false;
            this.groupBoxC10.Text = "Point Numbers";
            // 
            // checkBoxC10
            // 
            this.checkBoxC10.AutoSize = true;
            this.checkBoxC10.Location = new System.Drawing.Point(11, 19);
            this.checkBoxC10.Name = "checkBoxC10";
            this.checkBoxC10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC10.TabIndex = 1;
            this.checkBoxC10.Text = "checkBox1";
            this.checkBoxC10.UseVisualStyleBackColor = true;
            // 
            // tabPageD00
            // 
            this.tabPageD00.Controls.Add(this.groupBoxD20);
            this.tabPageD00.Controls.Add(this.groupBoxD10);
            this.tabPageD00.Location = new System.Drawing.Point(4, 22);
            this.tabPageD00.Name = "tabPageD00";
            this.tabPageD00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageD00.Size = new System.Drawing.Size(324, 326);
            this.tabPageD00.TabIndex = 2;
            this.tabPageD00.Text = "Bearings";
            this.tabPageD00.UseVisualStyleBackColor = true;
            // 
            // groupBoxD20
            // 
            this.groupBoxD20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxD20.Controls.Add(this.dataGridView2);
            this.groupBoxD20.Controls.Add(this.checkBoxD20);
            this.groupBoxD20.Location = new System.Drawing.Point(6, 112);
            this.groupBoxD20.Name = "groupBoxD20";
            this.groupBoxD20.Size = new System.Drawing.Size(312, 205);
            this.groupBoxD20.TabIndex = 2;
            this.groupBoxD20.TabStop = false;
            this.groupBoxD20.Text = "Point Height";
            // 
            // dataGridView2
            // 
            this.dataGridView2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Location = new System.Drawing.Point(9, 44);
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.Size = new System.Drawing.Size(288, 150);
            this.dataGridView2.TabIndex = 3;
            // 
            // checkBoxD20
            // 
            this.checkBoxD20.AutoSize = true;
            this.checkBoxD20.Location = new System.Drawing.Point(11, 19);
            this.checkBoxD20.Name = "checkBoxD20";
            this.checkBoxD20.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD20.TabIndex = 2;
            this.checkBoxD20.Text = "checkBox1";
            this.checkBoxD20.UseVisualStyleBackColor = true;
            // 
            // groupBoxD10
            // 
            this.groupBoxD10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxD10.Controls.Add(this.labelD14);
            this.groupBoxD10.Controls.Add(this.textBoxD14);
            this.groupBoxD10.Controls.Add(this.checkBoxD12);
            this.groupBoxD10.Controls.Add(this.checkBoxD10);
            this.groupBoxD10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxD10.Name = "groupBoxD10";
            this.groupBoxD10.Size = new System.Drawing.Size(312, 93);
            this.groupBoxD10.TabIndex = 1;
            this.groupBoxD10.TabStop = false;
            this.groupBoxD10.Text = "Point Numbers";
            // 
            // labelD14
            // 
            this.labelD14.AutoSize = true;
            this.labelD14.Location = new System.Drawing.Point(23, 64);
            this.labelD14.Name = "labelD14";
            this.labelD14.Size = new System.Drawing.Size(20, 13);
            this.labelD14.TabIndex = 3;
            this.labelD14.Text = "To";
            // 
            // textBoxD14
            // 
            this.textBoxD14.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxD14.HideOnEnter = false;
            this.textBoxD14.Location = new System.Drawing.Point(154, 64);
            this.textBoxD14.Name = "textBoxD14";
            this.textBoxD14.Size = new System.Drawing.Size(143, 20);
            this.textBoxD14.TabIndex = 4;
            this.textBoxD14.UpperCase = false;
            // 
            // checkBoxD12
            // 
            this.checkBoxD12.AutoSize = true;
            this.checkBoxD12.Location = new System.Drawing.Point(11, 40);
            this.checkBoxD12.Name = "checkBoxD12";
            this.checkBoxD12.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD12.TabIndex = 2;
            this.checkBoxD12.Text = "checkBox1";
            this.checkBoxD12.UseVisualStyleBackColor = true;
            // 
            // checkBoxD10
            // 
            this.checkBoxD10.AutoSize = true;
            this.checkBoxD10.Location = new System.Drawing.Point(11, 18);
            this.checkBoxD10.Name = "checkBoxD10";
            this.checkBoxD10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD10.TabIndex = 1;
            this.checkBoxD10.Text = "checkBox1";
            this.checkBoxD10.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(11, 22);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(80, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // delayTextBox1
            // 
            this.delayTextBox1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.delayTextBox1.HideOnEnter = false;
            this.delayTextBox1.Location = new System.Drawing.Point(157, 44);
            this.delayTextBox1.Name = "delayTextBox1";
            this.delayTextBox1.Size = new System.Drawing.Size(119, 20);
            this.delayTextBox1.TabIndex = 2;
            this.delayTextBox1.UpperCase = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Number";
            // 
            // buttonTools
            // 
            this.buttonTools.Location = new System.Drawing.Point(15, 374);
            this.buttonTools.Name = "buttonTools";
            this.buttonTools.Size = new System.Drawing.Size(55, 21);
            this.buttonTools.TabIndex = 3;
            this.buttonTools.Text = "button1";
            this.buttonTools.UseVisualStyleBackColor = true;
            // 
            // tabPageE00
            // 
            this.tabPageE00.Controls.Add(this.groupBoxE10);
            this.tabPageE00.Location = new System.Drawing.Point(4, 22);
            this.tabPageE00.Name = "tabPageE00";
            this.tabPageE00.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageE00.Size = new System.Drawing.Size(324, 326);
            this.tabPageE00.TabIndex = 5;
            this.tabPageE00.Text = "Points";
            this.tabPageE00.UseVisualStyleBackColor = true;
            // 
            // groupBoxE10
            // 
            this.groupBoxE10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxE10.Controls.Add(this.labelE10);
            this.groupBoxE10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxE10.Name = "groupBoxE10";
            this.groupBoxE10.Size = new System.Drawing.Size(312, 93);
            this.groupBoxE10.TabIndex = 2;
            this.groupBoxE10.TabStop = false;
            this.groupBoxE10.Text = "Point Numbers";
            // 
            // labelE10
            // 
            this.labelE10.AutoSize = true;
            this.labelE10.Location = new System.Drawing.Point(16, 25);
            this.labelE10.Name = "labelE10";
            this.labelE10.Size = new System.Drawing.Size(20, 13);
            this.labelE10.TabIndex = 3;
            this.labelE10.Text = "To";
            // 
            // FrmAnnotationSettings
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(357, 408);
            this.Controls.Add(this.buttonTools);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAnnotationSettings";
            this.ShowInTaskbar = false;
            this.Text = "Annotation Settings";
            this.tabControl1.ResumeLayout(false);
            this.tabPageA00.ResumeLayout(false);
            this.groupBoxA30.ResumeLayout(false);
            this.groupBoxA30.PerformLayout();
            this.groupBoxA20.ResumeLayout(false);
            this.groupBoxA20.PerformLayout();
            this.groupBoxA10.ResumeLayout(false);
            this.groupBoxA10.PerformLayout();
            this.tabPageB00.ResumeLayout(false);
            this.groupBoxB30.ResumeLayout(false);
            this.groupBoxB30.PerformLayout();
            this.groupBoxB10.ResumeLayout(false);
            this.groupBoxB10.PerformLayout();
            this.groupBoxB20.ResumeLayout(false);
            this.groupBoxB20.PerformLayout();
            this.tabPageC00.ResumeLayout(false);
            this.groupBoxC20.ResumeLayout(false);
            this.groupBoxC20.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBoxC10.ResumeLayout(false);
            this.groupBoxC10.PerformLayout();
            this.tabPageD00.ResumeLayout(false);
            this.groupBoxD20.ResumeLayout(false);
            this.groupBoxD20.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            this.groupBoxD10.ResumeLayout(false);
            this.groupBoxD10.PerformLayout();
            this.tabPageE00.ResumeLayout(false);
            this.groupBoxE10.ResumeLayout(false);
            this.groupBoxE10.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
