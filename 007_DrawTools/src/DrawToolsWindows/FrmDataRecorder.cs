/*
 * A seven-page modal tool form drives a data recorder: station, observation, setout, rover, scan,
 * code-table and port-settings pages, each hosted by its own page control and shown in tab order 0
 * to 6. Most user actions end in SetSwitch, which dispatches by control or menu name. Names it has
 * no case for are recorded in lastCommandApplied and sent on through buttonApply_Click as an Apply
 * message. SetExtraData, SetExtraStringData and GetExtraData carry timer, log, lock and port
 * traffic between this form and the rest of the tool. InternalFlag is shared state that suppresses
 * dispatch while the form fills its own controls, so loads set it before programmatic changes and
 * clear it afterwards. MCModalForm_Load must run first, because it builds the instrument, code and
 * setout managers that the switch handlers and table menus use.
 */
#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using Base;
using File_MCD;
using CommonSettings;
using ResourcesBase;
using DrawTools;
using ControlBase;
using ControlLib;
using Keys = System.Windows.Forms.Keys;

#endregion

namespace DrawToolsWindows
{
    /// <summary>
    /// Builds on MCModalForm, whose PageKey, InternalFlag, Store, Final, SendMessage and extras
    /// members this class drives, and registers itself as tool type 50 with 50 editable controls
    /// spread over seven pages.
    /// </summary>
    internal class FrmDataRecorder : MCModalForm
    {

        #region Variables

        /// <summary>
        /// Index of the page in use, cast straight from tab indices 0 to 6, so the enum's order
        /// must match the tab order set in InitializeComponent. Deselecting sets it to the page
        /// being left and Selecting to the page being entered, and most table and switch cases
        /// branch on it.
        /// </summary>
        private ControlBase.FormEnums.DataRecorderFormPages currentPage;

        // list objects
        private WindowsListInstrumentSelectionManager listInstrument;
        /// <summary>
        /// Filled from the LongName of the instrument combo's selected item, both at load and in
        /// the "cmbInstrument" switch; each reload selects model index 0.
        /// </summary>
        private WindowsListInstrumentModelSelectionManager listInstrumentModel;

        // menus and manager objects
        public System.Windows.Forms.ContextMenuStrip CodeTableContextMenuStrip;
        /// <summary>
        /// Backs the read-only code grid on the codes page; its row keys follow the layerkey * 1000
        /// + code scheme used in LoadTableNamesText.
        /// </summary>
        private ControlLib.DataGridViewTableEntryManager codeTableManager;
        /// <summary>
        /// Holds the code groups (the "Layers" data) shown in the codes page list box;
        /// GetSelectedKey on it gives the group key used to read codes.
        /// </summary>
        private WindowsListEntityManager listNameLayers;
        /// <summary>
        /// Source for groups, codes and the code list used by the four code combos; the
        /// "DtrCod_buttonB50" reload replaces it with a fresh instance.
        /// </summary>
        private WindowsListCodeSelectionManager listCodesManager;

        public System.Windows.Forms.ContextMenuStrip SetoutTableContextMenuStrip;
        /// <summary>
        /// Backs the editable setout grid, whose rows are walked by the point next and previous
        /// buttons and edited through the context menu and Ctrl+V or Ctrl+X.
        /// </summary>
        private ControlLib.DataGridViewTableEntryManager setoutTableManager;

        // mandatory entities
        protected CommonSettings.OptionProfiles profiles;

        /// <summary>
        /// Set just before the setout page moves its selection; the "dataGridView1" case uses it to
        /// beep only when that move lands on a row with no point, then clears it. It is also
        /// cleared when the move fails and the old row is selected again.
        /// </summary>
        private bool playSelectAlarm;

        /// <summary>
        /// Owns the two timers, so disposing it in Dispose also releases them.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Indexed by the message type parsed from data[0] in the "LogData" branch of
        /// SetExtraStringData: 0 Blue, 1 Green, 2 Black, 3 Orange, 4 Red, 5 Navy. Text that fails
        /// to parse uses index 0.
        /// </summary>
        private Color[] LogMsgTypeColor = new Color[] {
            Color.Blue,
            Color.Green,
            Color.Black,
            Color.Orange,
            Color.Red,
            Color.Navy
        };

        // Help context sensitive help
        private string[] helpTopics = new string[7];
        private bool[] pageHit = new bool[7];

        // strings
        private string lastCommandApplied = "";

        /// <summary>
        /// The current instrument key selected from the instrument combo
        /// </summary>
        private string instrumentKey = "";

        /// <summary>
        /// A list of codes to show in the code combo
        /// </summary>
        private ArrayList codelist = new ArrayList();

        /// <summary>
        /// Compared in ButtonClicked with the observation code combo's trimmed text; while this
        /// field is empty, any non-empty text is reloaded into the combo.
        /// </summary>
        private string previousCodeComboEntry = "";

        /// <summary>
        /// The default constructor
        /// </summary>
        /// <param name="dac"></param>
        /// <param name="help"></param>
        public FrmDataRecorder(DrawTools.DrawAreaControl dac, string help)
            : base(dac, help)
        {
            // required designer variable
            InitializeComponent();

            // Set new tool type
            ToolType = 50;

            // load framework for controls
            ControlCountEdit = ControlCountEditInitial = 50;

            // Add ranges for walking
            PageRanges = new SortedList<int, object>();
            // Each entry maps a page index to the first and last form-wide control numbers on that
            // page, stored as X and Y: page 0 owns controls 1 to 4, page 5 only control 35, page 6
            // controls 36 to 50. The ranges run without gaps up to 50, the value given to
            // ControlCountEdit above.
            PageRanges.Add(0, new Point(1, 4));

            PageRanges.Add(1, new Point(5, 9));

            PageRanges.Add(2, new Point(10, 15));

            PageRanges.Add(3, new Point(16, 27));

            PageRanges.Add(4, new Point(28, 34));

            PageRanges.Add(5, new Point(35, 35));

            PageRanges.Add(6, new Point(36, 50));

            // Set new Help Topics
            helpTopics[0] = "940ToolsDatarecorderStation.htm";
            // Indices follow the tab order, so helpTopics[n] must describe tab n;
            // tabControl1_Selecting picks the topic by TabPageIndex.
            helpTopics[1] = "940ToolsDatarecorderObserve.htm";
            helpTopics[2] = "940ToolsDatarecorderSetout.htm";
            helpTopics[3] = "940ToolsDatarecorderRover.htm";
            helpTopics[4] = "940ToolsDatarecorderScan.htm";
            helpTopics[5] = "940ToolsDatarecorderCodes.htm";
            helpTopics[6] = "940ToolsDatarecorderPortSettings.htm";
        }
        #endregion Variables

        #region Control Events

        public override Point GetButtonStoreLocation()
        {
            return GetButtonStoreLocation(1, this.buttonStore.Location);
        }

        /// <summary>
        /// Called when the form loads
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MCModalForm_Load(object sender, EventArgs e)
        {
            // Both flags are set before the helper objects are initialised and before the base
            // load runs, so those steps see them in force.
            HandleMessages = true;
            AllowAllSwitches = true;

            // The settings page control and the instrument list are filled before the base load,
            // so the instrument combo already has items and a selection when the model combo is
            // filled further down.
            this.DtrPor1.LoadControl();
            this.listInstrument = new WindowsListInstrumentSelectionManager(this.Dac);
            this.listInstrument.LoadList(null);
            // Sorting is turned off before binding so the combo keeps the order the list was
            // loaded in.
            this.listInstrument.SortList = false;
            this.listInstrument.LoadListControl(this.DtrPor1.GetInstrumentCombo());

            this.listInstrumentModel = new WindowsListInstrumentModelSelectionManager(this.Dac);

            base.InitializeHelperObjects();

            // Get the current page number
            if (PageKeyOverride < 0)
            {
                // PageKey is text; if it is not a whole number the parse throws and the empty
                // catch leaves currentPage unchanged. A non-negative PageKeyOverride wins over
                // PageKey.
                try
                {
                    this.currentPage = (ControlBase.FormEnums.DataRecorderFormPages)int.Parse(PageKey);//nts
                }
                catch
                {
                }
            }
            else
            {
                this.currentPage = (ControlBase.FormEnums.DataRecorderFormPages)PageKeyOverride;
            }

            // Runs once currentPage is known; the model combo, tab selection, tables and code list
            // below are filled after it returns.
            base.MCModalForm_Load(sender, e);

            // Any exception in this block is written to the job log and loading carries on, so a
            // failure part way leaves the later managers and codelist as they were before it.
            try
            {
                #region UpdateCombo

                ListEntityBase entity = (ListEntityBase)this.DtrPor1.GetInstrumentCombo().SelectedItem;

                if (entity != null)
                {
                    listInstrumentModel.LoadList(entity.LongName);
                    listInstrumentModel.SortList = false;
                    listInstrumentModel.LoadListControl(this.DtrPor1.GetInstrumentModelCombo());
                    // Index 0 needs at least one model for the chosen instrument; with an empty
                    // list the assignment throws and is logged by the catch below.
                    this.DtrPor1.GetInstrumentModelCombo().SelectedIndex = 0;
                }
                #endregion UpdateCombo

                // When this changes the index, the tab control raises its Deselecting and
                // Selecting handlers, which set currentPage, the help topic and the page size.
                this.tabControl1.SelectedIndex = (int)this.currentPage;

                #region LoadCodes
                this.listCodesManager = new WindowsListCodeSelectionManager(this.Dac);
                // The code manager must be loaded before LoadPageCodes, which reads groups and
                // codes from it.
                this.listCodesManager.LoadList("All", false);
                this.LoadPageCodes(this.currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage);
                #endregion

                #region LoadSetout
                this.LoadSetoutTable(this.currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage);
                #endregion

                // Fills codelist for the four code combos that are loaded near the end of this
                // method.
                this.listCodesManager.GetCodeList(ref codelist);
            }
            catch (Exception ex)
            {
                Dac.JobLogMng.WriteLine(ex.ToString());
            }

            // Update the form heading
            this.SetHeading();

            // With InternalFlag set, the control changes made by RefreshInput are turned away by
            // SetSwitch and send no InputChanged message.
            InternalFlag = true;
            this.RefreshInput();
            this.SetSwitch("cmbInstrument", false);
            // An "cmbInstrumentModel" entry in the override extras picks a model by its text,
            // replacing the first model chosen above.
            if (ExtrasOverrideList != null && ExtrasOverrideList.ContainsKey("cmbInstrumentModel"))
            {
                Object val = ExtrasOverrideList["cmbInstrumentModel"];

                if (val != null)
                {
                    this.listInstrumentModel.SelectItem(this.DtrPor1.GetInstrumentModelCombo(), val.ToString(), -1);
                }
            }

            #region Wire_Up_Functionality
            // Wire-up functionality
            this.DtrSta1.ButtonClick += new EventHandler(this.ButtonClicked);

            // Every page control's ButtonClick goes to ButtonClicked, which turns the sender's
            // name into a SetSwitch call. Wiring happens after the loads above, so nothing raised
            // during them is routed.
            this.DtrPor1.ButtonClick += new EventHandler(this.ButtonClicked);
            this.DtrObs1.ButtonClick += new EventHandler(this.ButtonClicked);

            this.DtrRov1.ButtonClick += new EventHandler(this.ButtonClicked);

            this.DtrSca1.ButtonClick += new EventHandler(this.ButtonClicked);

            this.DtrSet1.ButtonClick += new EventHandler(this.ButtonClicked);

            this.DtrCod1.ButtonClick += new EventHandler(this.ButtonClicked);

            // restore user setting - only here as we require Dac to be loaded
            this.SettingsLoad();
            #endregion

            // The five working pages get the localized Cancel text; ButtonClicked later recognises
            // those buttons through IsCancelButton and sends "CancelCurrentOperation". The codes
            // and settings pages get none.
            this.DtrSta1.SetCancelButton(PDN_Resources.GetString("mc.Names.Cancel.Text"));
            this.DtrSet1.SetCancelButton(PDN_Resources.GetString("mc.Names.Cancel.Text"));
            this.DtrObs1.SetCancelButton(PDN_Resources.GetString("mc.Names.Cancel.Text"));
            this.DtrRov1.SetCancelButton(PDN_Resources.GetString("mc.Names.Cancel.Text"));
            this.DtrSca1.SetCancelButton(PDN_Resources.GetString("mc.Names.Cancel.Text"));

            // Set extras for HDVD entry - this is a global setting so
            // will affect anyone. We use it to set the state of the
            // HDVD gui from the defaults
            bool switchHDVD = this.GetSwitch("04.HDVD.Entry");

            // The switch value is stored as "True" or "False" in invariant form with an empty
            // second item, the same form the "04.HDVD.Entry" switch case sends.
            string[] data = new string[2] { switchHDVD.ToString(CultureInfo.InvariantCulture), "" };

            this.SetExtraData("04.HDVD.Entry", data);

            // blank the log windons
            this.DtrSta1.SetScrollText("");
            this.DtrObs1.SetScrollText("");
            this.DtrSet1.SetScrollText("");
            this.DtrSca1.SetScrollText("");

            // Locked control when form has initialised
            this.InternalFlag = true;
            // InternalFlag is set again because the steps from here on change control values that
            // must not be treated as user edits.
            this.DtrSca1.SetDefaults();
            this.DtrPor1.SetDefaults();

            // Each code combo keeps its own text if it has any, otherwise it starts from the first
            // entry of codelist.
            this.LoadCodeCombo(DtrObs1.GetCodeCombo());
            this.LoadCodeCombo(DtrSet1.GetCodeCombo());
            this.LoadCodeCombo(DtrRov1.GetCodeCombo());
            this.LoadCodeCombo(DtrSca1.GetCodeCombo());

            // Initialize the point controls on the station and setout pages
            this.CheckPointControl(this.DtrSta1.GetCurrentControl(1));
            this.CheckPointControl(this.DtrSta1.GetCurrentControl(2));
            this.CheckPointControl(this.DtrSet1.GetCurrentControl(6));

            // Page size is restored before InternalFlag is cleared, and SetDirty(false) comes last
            // so the form opens clean despite the TextChanged events raised while filling
            // controls.
            this.SetCurrentPageSize((int)this.currentPage);
            InternalFlag = false;
            this.AllowF5 = true;
            SetDirty(false);
        }

        /// <summary>
        /// The condition holds only when the combo text is null or empty and codelist has entries;
        /// then the first code replaces the blank. For example, an empty combo with codelist
        /// {"TREE","WALL"} is reloaded from codelist with "TREE" as the text to keep, while a combo
        /// reading "KERB" keeps "KERB".
        /// </summary>
        void LoadCodeCombo(Control combo)
        {
            ComboBox cmbHold = (ComboBox)combo;
            string check = cmbHold.Text;

            if (!String.IsNullOrEmpty(check) == false
                && this.codelist.Count > 0)
            {
                check = (string)this.codelist[0];
            }

            WindowsListTools.ReloadCombo(cmbHold, codelist, check);
        }

        /// <summary>
        /// Load the switches after the form is loaded
        /// </summary>
        public override void LoadSwitches()
        {
            // The HDVD and duplicate-point switches are updated here, ahead of the switches the
            // base form loads.
            this.UpdateSwitch("04.HDVD.Entry");
            this.UpdateSwitch("05.Allow.Duplicate.Points");
            base.LoadSwitches();
        }

        /// <summary>
        /// Handle unsaved changes on closing & save settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MCModalForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Store current page size
            this.SaveCurrentPageSize((int)this.currentPage);

            // Save Auto-Size for all pages
            this.SettingsSave();

            // Page size and the code combo entries are saved before the base closing logic runs.
            base.MCModalForm_FormClosing(sender, e);
        }

        /// <summary>
        /// Load the application settings
        /// </summary>
        private void SettingsLoad()
        {
            // Without a form manager, or with no extras loaded, nothing is read and the combos
            // keep the values set during load.
            if (this.ucFormMng == null || this.ucFormMng.Extras == null ||
                this.ucFormMng.Extras.Count == 0)
            {
                return;
            }

            Object comboEntries = "";

            try
            {
                // The stored value is split with '?' as the separator into the observation page's
                // code combo; any error while reading or loading is ignored and the combo stays as
                // it was.
                this.ucFormMng.getExtra("all.code.combos", ref comboEntries);

                //auto-size code combo entries
                WindowsListTools.LoadCombo(DtrObs1.GetCodeCombo(), codelist, comboEntries.ToString(), '?');
            }
            catch
            {
            }
        }

        /// <summary>
        /// Save application settings
        /// </summary>
        private void SettingsSave()
        {
            // Saving is skipped when the extras list is missing or empty, so in that state
            // "all.code.combos" is not written at all.
            if (this.ucFormMng == null || this.ucFormMng.Extras == null ||
                    this.ucFormMng.Extras.Count == 0)
            {
                return;
            }

            // Only the observation page's code combo is stored; SettingsLoad reads the same key
            // back into the same combo.
            this.ucFormMng.addExtra("all.code.combos", ControlLib.ControlTools.ControlGetComboString(this.DtrObs1.GetCodeCombo()));

            this.ucFormMng.SaveSettings();
        }
        #endregion Control Events

        #region Table Management

        private void LoadSetoutTable(bool display)
        {
            // Builds a six-column setout grid with five starting rows, hooks the setout context
            // menu and paste and cut keys to it, makes it editable, and clears InternalFlag on
            // exit.
            this.setoutTableManager = new ControlLib.DataGridViewTableEntryManager(this, 0);
            this.setoutTableManager.AddColumn("Table.Point", typeof(String), -40);
            this.setoutTableManager.AddColumn("Table.Bearing", typeof(String), -40);
            this.setoutTableManager.AddColumn("Table.Distance", typeof(String), -40);
            this.setoutTableManager.AddColumn("Table.Code", typeof(String), -40);
            this.setoutTableManager.AddColumn("Table.Layer", typeof(String), -40);
            this.setoutTableManager.AddColumn("Table.Notes", typeof(String));
            this.setoutTableManager.AddRows(5);
            this.setoutTableManager.LoadView(this.DtrSet1.GetDataGrid, false, false);

            this.ContextMenuStripActive = true;
            this.SetoutTableContextMenuStrip = new ContextMenuStrip();
            this.SetoutTableContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.ContextMenuStrip_Click);
            // The setout and codes menus share the ContextMenuStrip_Click handler; the table
            // commands in SetSwitch choose their grid from currentPage, not from the menu that was
            // used.
            this.LoadMenuStrip(this.SetoutTableContextMenuStrip, @"Menu_Context_25.xml");
            this.DtrSet1.GetDataGrid.KeyDown += new KeyEventHandler(this.DataGridView_KeyDown);
            this.DtrSet1.GetDataGrid.ContextMenuStrip = this.SetoutTableContextMenuStrip;

            // Unlike the codes grid, users may add, delete and reorder here, and cells are
            // editable.
            this.DtrSet1.GetDataGrid.AllowUserToAddRows = true;
            this.DtrSet1.GetDataGrid.AllowUserToDeleteRows = true;
            this.DtrSet1.GetDataGrid.AllowUserToOrderColumns = true;
            this.DtrSet1.GetDataGrid.ReadOnly = false;
            InternalFlag = false;
        }

        /// <summary>
        /// Load the codes table
        /// </summary>
        /// <param name="display">
        /// A <see cref="System.Boolean"/>
        /// </param>
        private void LoadPageCodes(bool display)
        {
            // The code table
            this.codeTableManager = new ControlLib.DataGridViewTableEntryManager(this, 60);
            this.codeTableManager.AddColumn("Table.Name", typeof(String), 30);
            this.codeTableManager.AddColumn("Table.Contents", typeof(String));
            this.codeTableManager.LoadView(this.DtrCod1.GetDataGrid, false, false);
            this.ContextMenuStripActive = true;
            this.CodeTableContextMenuStrip = new ContextMenuStrip();
            this.CodeTableContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.ContextMenuStrip_Click);
            this.LoadMenuStrip(this.CodeTableContextMenuStrip, @"Menu_Context_25_Names.xml");
            this.DtrCod1.GetDataGrid.KeyDown += new KeyEventHandler(this.DataGridView_KeyDown);
            this.DtrCod1.GetDataGrid.ContextMenuStrip = this.CodeTableContextMenuStrip;

            // A fresh group list is created on each load; LoadTableNamesText_Groups fills it from
            // listCodesManager.
            this.listNameLayers = new WindowsListEntityManager();
            // Group selection changes reach SetSwitch through ListBox_SelectedValueChanged, except
            // while InternalFlag is set.
            this.DtrCod1.GetListBox.SelectedValueChanged += new EventHandler(this.ListBox_SelectedValueChanged);

            // The code grid is view-only, so the Paste, Insert and Delete menu commands on this
            // page change nothing in it.
            this.DtrCod1.GetDataGrid.AllowUserToAddRows = false;
            this.DtrCod1.GetDataGrid.AllowUserToDeleteRows = false;
            this.DtrCod1.GetDataGrid.AllowUserToOrderColumns = true;
            this.DtrCod1.GetDataGrid.ReadOnly = true;

            //load group names and code table
            if (this.profiles == null)
            {
                // Profiles are loaded once and kept for SetHeading, UpdateCurrentSettings and
                // disposal; SetSwitch returns early while they are null.
                this.profiles = Dac.ProfileMng.LoadProfiles(true);
            }

            // Group 0 is selected while InternalFlag is still set, so that selection raises no
            // switch; the flag is cleared on the next line.
            this.LoadTableNamesText_Groups(0);
            InternalFlag = false;
            // The first group is already selected, and selecting it again raises no change event
            // (Mono), so its codes are loaded here.
            if (this.DtrCod1.GetListBox.Items.Count > 0)
            {
                this.LoadTableNamesText(0);
            }
        }

        /// <summary>
        /// Go here to load and resort list in default
        /// </summary>
        /// <param name="groupix"></param>
        public void LoadTableNamesText_Groups(int groupix)
        {
            // InternalFlag is set here and left set; callers clear it once the reload is complete.
            // The code table is emptied first so codes from the previous group do not remain while
            // the new list is bound.
            InternalFlag = true;
            this.codeTableManager.GetTableData().Rows.Clear();

            // Display text and keys come from the same "Layers" data; both must be non-null and
            // the display list non-empty before the list is loaded, otherwise the list box is
            // bound to an empty list.
            ArrayList d_list = this.listCodesManager.GetDisplayData("Layers", 0L);
            ArrayList d_keys = this.listCodesManager.GetKeyData("Layers", 0);
            this.listNameLayers.Clear();

            if (d_list != null && d_keys != null && d_list.Count > 0)
            {
                this.listNameLayers.LoadList(d_keys, d_list);
            }

            this.listNameLayers.LoadListControl(this.DtrCod1.GetListBox);
            this.DtrCod1.GetListBox.ClearSelected();

            if (this.DtrCod1.GetListBox.Items.Count > 0)
            {
                // groupix must be below the number of groups; callers in this file pass 0.
                this.DtrCod1.GetListBox.SetSelected(groupix, true);
            }
        }

        public void LoadTableNamesText(int namekey)
        {
            // Reads the group selected in the list box, shows its name and colour, and replaces
            // the grid with that group's codes. The namekey argument only chooses the row to
            // select; a negative value leaves the selection alone.
            int layerkey = this.listNameLayers.GetSelectedKey(this.DtrCod1.GetListBox);

            // clear the table
            this.codeTableManager.GetTableData().Rows.Clear();

            // read the record
            ListCodeEntity entity = this.listCodesManager.ReadRecord(layerkey);

            if (entity != null)
            {
                // update the Symbol name
                DtrCod1.SetLabelGroup(entity.LongName);
                // get the colour
                ListColour lc = new ListColour(0L);

                // The group record's colour key is looked up in a colour list and converted to a
                // drawing colour for the group label.
                DtrCod1.SetLabelGroupColour(Base.Drawing.ColorTools.FromBaseColor(lc.GetColour(entity.colourKey)));
            }

            // The codes arrive as grid text and are pasted in, then their keys are attached so
            // SelectRow and the symbol and linestyle buttons can work from row keys.
            string codeGridData = this.listCodesManager.GetGridDisplayData("Codes", layerkey);
            ArrayList codeKeys = this.listCodesManager.GetKeyData("Codes", layerkey);

            // paste the data into the table
            this.codeTableManager.PasteData(DtrCod1.GetDataGrid, codeGridData);
            // set the codes keys in the column
            this.codeTableManager.SetDataKeys(codeKeys);
            // refresh the view
            this.codeTableManager.LoadView(this.DtrCod1.GetDataGrid, false, false);

            if (namekey >= 0)
            {
                // Row keys combine group and code as layerkey * 1000 + namekey. For example,
                // group 3, code 7 gives 3007, so code numbers must stay below 1000.
                namekey = (layerkey * 1000) + namekey;
                // select a row according to the key of a name or code
                this.codeTableManager.SelectRow(this.DtrCod1.GetDataGrid, namekey);
            }
        }

        /// <summary>
        /// Update the current settings
        /// </summary>
        /// <param name="profileKey"></param>
        /// <returns></returns>
        public bool UpdateCurrentSettings(int profileKey)
        {
            // Switches to another profile, pushes its settings into App.PgmSet, restarts the
            // current page, reloads the code groups and applies; the method returns true in every
            // case.
            bool retVal = true;

            this.profiles.CurrentProfile = profileKey;
            this.profiles.GetProgramSettings(App.PgmSet);

            // The restart message carries the current page number as its argument.
            this.SendReStartMessage("ReStart", (int)this.currentPage);
            base.InitializeHelperObjects();

            this.LoadTableNamesText_Groups(0);

            // The form itself is the sender; its name does not contain "Profile", so
            // buttonApply_Click sends a plain Apply message.
            this.buttonApply_Click(this, new EventArgs());

            return retVal;
        }
        #endregion Table Management

        #region Controller Switches

        /// <summary>
        /// Set a switch within this controller
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        public override void SetSwitch(string name, bool data)
        {
            // Auto-store also goes to the base handler; when the guard below lets it through, it
            // then reaches the default case and is applied like any other name without a case.
            if (name == "07.Auto.Store")
            {
                base.SetSwitch(name, data);
            }

            // Handle the switches
            if (this.InternalFlag)
            {
                // InternalFlag is the re-entrancy guard: it is set on entry and cleared at the
                // end, so switches raised by a handler's own control changes return here, unless a
                // case clears it on purpose.
                return;
            }

            int[] profileKeys = null;

            this.InternalFlag = true;

            // data_str holds clipboard text for Cut and Copy; data_store records whether a Paste,
            // Insert or Delete counted as done.
            string data_str = "";
            bool data_store = false;
            bool clipCopy = false;

            if (this.profiles == null)
            {
                return;
            }

            switch (name)
            {
                #region Setout
                // Moves from the first selected row to the next row in sorted order. With nothing
                // selected, or when the move reports failure, the error sound plays; on failure
                // the original row is selected again.
                case "DtrSet_buttonPointNext":
                    int[] sel = this.setoutTableManager.GetSelectedRows(this.DtrSet1.GetDataGrid, false);
                    if (sel == null || sel.Length == 0)
                    {
                        Base.Platform.PlaySystemSound("sndError");
                    }
                    else
                    {
                        // The guard is dropped so that a nested SetSwitch call raised while the
                        // selection moves, such as "dataGridView1", is not turned away.
                        this.InternalFlag = false;

                        //silent
                        this.playSelectAlarm = true;
                        if (this.setoutTableManager.SelectNextSortedRow(this.DtrSet1.GetDataGrid, sel[0]) == false)
                        {
                            Base.Platform.PlaySystemSound("sndError");
                            this.setoutTableManager.SelectRow(this.DtrSet1.GetDataGrid, sel[0]);
                            this.playSelectAlarm = false;
                        }
                    }
                    break;
                // Same as next, in reverse order, except that with no selection it does nothing
                // and plays no sound.
                case "DtrSet_buttonPointPrevious":
                    int[] sel2 = this.setoutTableManager.GetSelectedRows(this.DtrSet1.GetDataGrid, false);
                    if (sel2 != null && sel2.Length > 0)
                    {
                        this.InternalFlag = false;

                        //silent
                        this.playSelectAlarm = true;
                        if (this.setoutTableManager.SelectPreviousSortedRow(this.DtrSet1.GetDataGrid, sel2[0]) == false)
                        {
                            Base.Platform.PlaySystemSound("sndError");
                            this.setoutTableManager.SelectRow(this.DtrSet1.GetDataGrid, sel2[0]);
                            this.playSelectAlarm = false;
                        }
                    }
                    break;
                // Acts only on the setout page. Column 1 of the first selected row is sent to the
                // page as the point; an empty cell plays the error sound only when a next or
                // previous move set playSelectAlarm, so plain clicks on empty rows stay silent.
                case "dataGridView1":
                    if (currentPage != ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        break;
                    }
                    int[] sel3 = this.setoutTableManager.GetSelectedRows(this.DtrSet1.GetDataGrid, false);
                    if (sel3 == null || sel3.Length == 0)
                    {
                        break;
                    }
                 
                    string point = this.setoutTableManager.GetRowData(this.DtrSet1.GetDataGrid, sel3[0], 1);
                   
                    if (String.IsNullOrEmpty(point))
                    {
                        if (this.playSelectAlarm)
                        {
                            Base.Platform.PlaySystemSound("sndError");
                        }
                    }
                    else
                    {
                        this.DtrSet1.SetPoint(point);
                    }
                    this.playSelectAlarm = false;
                    break;
                #endregion

                #region Settings
                // Reloads the model combo for the chosen instrument and selects its first model;
                // with no instrument selected the models are left as they are.
                case "cmbInstrument":
                    ListEntityBase instrument = (ListEntityBase)this.DtrPor1.GetInstrumentCombo().SelectedItem;
                    if (instrument == null)
                    {
                        break;
                    }
                    this.listInstrumentModel.LoadList(instrument.LongName);
                    this.listInstrumentModel.SortList = false;
                    this.listInstrumentModel.LoadListControl(this.DtrPor1.GetInstrumentModelCombo());
                    this.DtrPor1.GetInstrumentModelCombo().SelectedIndex = 0;
                    break;
                #endregion

                #region Codes
                // Reloads the codes for the newly selected group; passing 0 selects the row keyed
                // layerkey * 1000.
                case "DtrCod_listBoxA10":
                    this.LoadTableNamesText(0);
                    break;

                // Record 0 of the code manager supplies a file path in LongName; the platform
                // process helper is given notepad, that path and its folder. A missing record or
                // empty path does nothing.
                case "DtrCod_buttonB10":
                    ListEntityBase entity = this.listCodesManager.ReadRecord(0L);
                    if (entity == null || String.IsNullOrEmpty(entity.LongName))
                    {
                        break;
                    }
                    Base.Platform.GetProcessManager("notepad.exe", entity.LongName, Path.GetDirectoryName(entity.LongName));
                    break;

                // Same record as the previous button, but explorer is given the folder of that
                // path.
                case "DtrCod_buttonB20":
                    ListEntityBase keyinfo = this.listCodesManager.ReadRecord(0L);
                    if (keyinfo == null || String.IsNullOrEmpty(keyinfo.LongName))
                    {
                        break;
                    }
                    Base.Platform.GetProcessManager("explorer.exe", Path.GetDirectoryName(keyinfo.LongName), Path.GetDirectoryName(keyinfo.LongName));
                    break;

                // Scans the selected code rows in order and opens the folder of the first code
                // whose ShortName matches a symbol in the symbol list. Rows lacking a record,
                // name, symbol match or symbol record are skipped; with no usable row, nothing
                // opens.
                case "DtrCod_buttonB30":
                    string SymbolPath = "";
                    WindowsListSymbolSelectionManager win1 = new WindowsListSymbolSelectionManager(Dac);
                    win1.LoadList(File_MCD.MC_Constants.SymbolType.Symbol, "", 0);
                    profileKeys = this.codeTableManager.GetSelectedRows(this.DtrCod1.GetDataGrid, true);

                    // GetSelectedRows is called with true here and with false in the linestyle
                    // case; with no rows selected the button does nothing.
                    if (!ValidProfileKeys(ref profileKeys))
                    {
                        break;
                    }
                    int lkv = this.listNameLayers.GetSelectedKey(this.DtrCod1.GetListBox);
                    for (int i = 0; i < profileKeys.Length; i++)
                    {
                        int nkv = profileKeys[i];
                        ListCodeEntity entity1 = this.listCodesManager.ReadRecord(nkv);
                        if (entity1 == null || String.IsNullOrEmpty(entity1.ShortName))
                        {
                            continue;
                        }
                        long k2 = win1.FindNameKey(entity1.ShortName);
                        if (k2 <= -1)
                        {
                            continue;
                        }
                        ListEntityBase entity2 = win1.ReadRecordByKey(k2);
                        if (entity2 == null)
                        {
                            continue;
                        }
                        SymbolPath = entity2.LongName;
                        break;
                    }
                    if (String.IsNullOrEmpty(SymbolPath))
                    {
                        break;
                    }
                    Base.Platform.GetProcessManager("explorer.exe", Path.GetDirectoryName(SymbolPath), Path.GetDirectoryName(SymbolPath));
                    break;

                // Finds a linestyle file and opens its folder. With no code rows selected, the
                // selected group's own LinestyleName is used, and a group key of 0 or less stops
                // the search.
                case "DtrCod_buttonB40":
                    string LinestylePath = "";
                    WindowsListSymbolSelectionManager win2 = new WindowsListSymbolSelectionManager(Dac);
                    win2.LoadList(File_MCD.MC_Constants.SymbolType.Linestyle, "", 0);
                    profileKeys = this.codeTableManager.GetSelectedRows(this.DtrCod1.GetDataGrid, false);
                    if (ValidProfileKeys(ref profileKeys) == false)
                    {
                        int lk = this.listNameLayers.GetSelectedKey(this.DtrCod1.GetListBox);
                        if (lk <= 0)
                        {
                            break;
                        }
                        ListCodeEntity entity1 = this.listCodesManager.ReadRecord(lk);
                        if (entity1 == null || String.IsNullOrEmpty(entity1.LinestyleName))
                        {
                            break;
                        }
                        long k2 = win2.FindNameKey(entity1.LinestyleName);
                        if (k2 <= -1)
                        {
                            break;
                        }
                        ListEntityBase entity2 = win2.ReadRecordByKey(k2);
                        if (entity2 == null)
                        {
                            break;
                        }
                        LinestylePath = entity2.LongName;
                    }
                    else
                    {
                        int lk = this.listNameLayers.GetSelectedKey(this.DtrCod1.GetListBox);
                        for (int i = 0; i < profileKeys.Length; i++)
                        {
                            int nkv = profileKeys[i];
                            // Row keys below 1000 are skipped; larger keys are divided by 1000 to
                            // recover the group key, so row key 3007 reads group 3. Each row thus
                            // looks up its group's linestyle, and the first group that resolves to
                            // a file wins.
                            if (nkv <= 999)
                            {
                                continue;
                            }
                            nkv = nkv / 1000;
                            DrawTools.ListCodeEntity entity1 = this.listCodesManager.ReadRecord(nkv);
                            if (entity1 == null || String.IsNullOrEmpty(entity1.LinestyleName))
                            {
                                continue;
                            }
                            long k2 = win2.FindNameKey(entity1.LinestyleName);
                            if (k2 <= -1)
                            {
                                continue;
                            }
                            ListEntityBase entity2 = win2.ReadRecordByKey(k2);
                            if (entity2 == null)
                            {
                                continue;
                            }
                            LinestylePath = entity2.LongName;
                            break;
                        }
                    }
                    if (String.IsNullOrEmpty(LinestylePath))
                    {
                        break;
                    }
                    Base.Platform.GetProcessManager("explorer.exe", Path.GetDirectoryName(LinestylePath), Path.GetDirectoryName(LinestylePath));
                    break;

                case "DtrCod_buttonB50":
                    // Full reload of the code list and groups from disk. It is locked so the
                    // rebuild does not dispatch list events, then the first group's codes are loaded.
                    InternalFlag = true;
                    this.Refresh();
                    this.CodeTableContextMenuStrip.Visible = false;
                    this.listCodesManager = null;//dispose
                    this.listCodesManager = new WindowsListCodeSelectionManager(this.Dac);
                    this.listCodesManager.LoadList("All", false);
                    this.LoadTableNamesText_Groups(0);
                    InternalFlag = false;
                    if (this.DtrCod1.GetListBox.Items.Count > 0)
                    {
                        this.LoadTableNamesText(0);
                    }
                    break;

                case "DtrCod_buttonB60":
                    break;
                #endregion

                #region Menu

                // Table commands act on the grid of the current page; on other pages they do
                // nothing, and Cut or Copy then pass an empty string to clipSpy_CopyData.
                case "Table.SelectAll":
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                        DtrCod1.GetDataGrid.SelectAll();
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        DtrSet1.GetDataGrid.SelectAll();
                    }
                    break;

                // Cut on the codes page makes the same call as Copy, since that grid is read-only;
                // on the setout page it passes true, the same call Delete makes.
                case "Table.Edit.Cut":
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                        data_str = this.codeTableManager.CopyData(this.DtrCod1.GetDataGrid, false);
                        this.codeTableManager.LoadView(this.DtrCod1.GetDataGrid,
                            false, false);
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        data_str = this.setoutTableManager.CopyData(this.DtrSet1.GetDataGrid, true);
                        this.setoutTableManager.LoadView(this.DtrSet1.GetDataGrid, false, false);
                    }
                    clipSpy_CopyData(data_str);
                    break;
                case "Table.Edit.Copy":
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                        data_str = this.codeTableManager.CopyData(this.DtrCod1.GetDataGrid, false);
                        this.codeTableManager.LoadView(this.DtrCod1.GetDataGrid, false, false);
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        data_str = this.setoutTableManager.CopyData(this.DtrSet1.GetDataGrid, false);
                        this.setoutTableManager.LoadView(this.DtrSet1.GetDataGrid, false, false);
                    }
                    clipSpy_CopyData(data_str);
                    break;
                // A failed paste on the setout page shows the localized paste error. On the codes
                // page paste is reported as done and the grid is untouched; on any other page
                // data_store stays false and the error is shown.
                case "Table.Edit.Paste":
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                        data_store = true;
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        data_store = this.setoutTableManager.PasteData(this.DtrSet1.GetDataGrid, ClipSpy.GetClipString());
                    }
                    if (data_store == false)
                    {
                        System.Windows.Forms.MessageBox.Show(
                        PDN_Resources.GetString("FrmAll.DataGridView.Paste.02.Text"));
                    }
                    break;
                // Insert and Delete on the codes page only set data_store; on the setout page the
                // grid is changed and its view reloaded.
                case "Table.Edit.Insert":
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                        data_store = true;
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        this.setoutTableManager.InsertRows(this.DtrSet1.GetDataGrid);
                        this.setoutTableManager.LoadView(this.DtrSet1.GetDataGrid, false, false);
                        data_store = true;
                    }
                    break;
                case "Table.Edit.Delete":
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                        data_store = true;
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        // The returned text is discarded, so unlike Cut nothing goes to the
                        // clipboard.
                        this.setoutTableManager.CopyData(this.DtrSet1.GetDataGrid, true);
                        this.setoutTableManager.LoadView(this.DtrSet1.GetDataGrid, false, false);
                        data_store = true;
                    }
                    break;
                // The form is repainted and the page's context menu hidden before the grid is
                // written out.
                case "Table.ToFile":
                    this.Refresh();
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                        this.CodeTableContextMenuStrip.Visible = false;
                        this.codeTableManager.ToFile(this.DtrCod1.GetDataGrid);
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        this.SetoutTableContextMenuStrip.Visible = false;
                        this.setoutTableManager.ToFile(this.DtrSet1.GetDataGrid);
                    }
                    break;
                // Loading from file applies only to the setout grid; on the codes page the command
                // does nothing.
                case "Table.FromFile":
                    this.Refresh();
                    if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.CodesPage)
                    {
                    }
                    else if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        this.SetoutTableContextMenuStrip.Visible = false;
                        this.Refresh();
                        this.setoutTableManager.FromFile(this.DtrSet1.GetDataGrid);
                    }
                    break;
                #endregion

                // Fall-through to other interfaces

                #region Controls added or removed like HVDs

                case "04.HDVD.Entry":
                    // The base handler stores the switch, then the value is pushed to the extras
                    // in the same two-item invariant form that MCModalForm_Load uses.
                    base.SetSwitch(name, data);

                    this.SetExtraData(name, new string[] { data.ToString(CultureInfo.InvariantCulture), "" });
                    break;
                #endregion

                // Any name without a case is kept in lastCommandApplied and applied. Since
                // buttonApply_Click clears the dirty state only when lastCommandApplied is empty,
                // an apply started here leaves the form dirty unless the sent message clears that
                // field; buttonApply_Click resets the field afterwards.
                default:
                    this.lastCommandApplied = name;
                    this.buttonApply_Click(this, new EventArgs());
                    break;
            }

            ValidProfileKeys(ref profileKeys);
            // The drawing view is refreshed after every switch that passes the guard, then the
            // guard is released.
            this.Dac.ViewRefresh();
            InternalFlag = false;
        }


        /// <summary>
        /// Returns true only for a non-empty array. A null array is replaced with a one-element
        /// array holding 0 and still returns false; an empty array is left as it is.
        /// </summary>
        private bool ValidProfileKeys(ref int[] profileKeys)
        {
            if (profileKeys == null)
            {
                profileKeys = new int[1];
            }
            else if (profileKeys.Length > 0)
            {
                return true;
            }
            return false;
        }

        // pass information to the extras 
        public override void SetExtraData(string func)
        {
            // Matching uses Contains, so any func text holding a keyword triggers it, and the
            // checks run in this order. Timer starts and stops return without calling the base,
            // while the log, page and scroll cases fall through to base.SetExtraData.
            if (func.Contains("StartTimer"))
            {
                // timer1 ticks every 1500 ms and timer2 every 800 ms; each tick sends a Tick
                // message for the tab in view.
                this.timer1.Interval = 1500;
                this.timer1.Enabled = true;
                return;
            }
            else if (func.Contains("EndTimer"))
            {
                this.timer1.Enabled = false;
                return;
            }

            else if (func.Contains("StartRoverTimer"))
            {
                this.timer2.Interval = 800;
                this.timer2.Enabled = true;
                return;
            }
            else if (func.Contains("EndRoverTimer"))
            {
                this.timer2.Enabled = false;
                return;
            }

            else if (func.Contains("ClearLogData"))
            {
                // The data log lives on the settings page, tab 6.
                this.DtrPor1.GetDataLog().Text = "";
            }
            else if (func.Contains("GotoStationPage"))
            {
                // Tab 0 is the station page.
                this.tabControl1.SelectedIndex = 0;
            }
            else if (func.Contains("ClearScrollText"))
            {
                this.DtrSta1.SetScrollText("");
                this.DtrObs1.SetScrollText("");
                this.DtrSet1.SetScrollText("");
                this.DtrSca1.SetScrollText("");
            }
            base.SetExtraData(func);
        }

        //pass information to the extras
        public override void SetExtraStringData(string func, string[] data)
        {
            // Null data returns at once, skipping the base handler too. Each branch reads data
            // items by position, so the array must be at least as long as the branch reads.
            if (data == null)
            {
                return;
            }

            if (func.Contains("LastCommand"))
            {
                this.lastCommandApplied = data[0];
            }
            else if (func.Contains("LogData"))
            {
 
                // Text is appended only when the settings page is showing data and both items
                // exist: data[0] is the message type, data[1] the text. The current selection is
                // set bold with the type's colour before appending; for example {"4", "timeout"}
                // picks Red.
                if (this.DtrPor1.ShowData() && data.Length > 1 && data[0] != null && data[1] != null)
                {
                    int index = 0;

                    // if cast fails to convert, set string to 0, else set it to what cast figured out
                    if (int.TryParse(data[0], out index))
                    {
                        index = int.Parse(data[0]);
                    }

                    RichTextBox dataBox = this.DtrPor1.GetDataLog();
                    dataBox.SelectedText = string.Empty;
                    dataBox.SelectionFont = new Font(dataBox.SelectionFont,
                       FontStyle.Bold);
                    dataBox.SelectionColor = LogMsgTypeColor[index];
                    dataBox.AppendText(data[1]);
                    dataBox.ScrollToCaret();
                }
            }
            else if (func.Contains("LockFunctions"))
            {
                // Expects four items: instrument open, manual mode and manual close as text tested
                // for "True", then the command name.
                bool instrumentOpen = data[0].Contains("True");
                bool manualMode = data[1].Contains("True");
                bool manualClose = data[2].Contains("True");
                string lockCommand = data[3];

                // Decides whether the five working pages accept input. Opening the port, checking
                // the previous station and "final" always enable them; closing the port and
                // unknown commands enable them only when the instrument is not open;
                // "CommandFinal" and a cancel also enable them when manualClose is set. For
                // example, instrument open with manualClose True gives true for "CommandFinal" but
                // false for "btnClosePort".
                switch (lockCommand)
                {
                    case "btnOpenPort":
                    case "CheckPreviousStation":
                        this.DtrSta1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrObs1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrSet1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrRov1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrSca1.AllowFunctionsOrChanges(true, manualMode);
                        break;
                    case "btnClosePort":
                        this.DtrSta1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrObs1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrSet1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrRov1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrSca1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        break;
                    case "final":
                        this.DtrSta1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrObs1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrSet1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrRov1.AllowFunctionsOrChanges(true, manualMode);
                        this.DtrSca1.AllowFunctionsOrChanges(true, manualMode);
                        break;
                    case "CommandFinal": 
                    case "CancelCurrentOperation":
                        this.DtrSta1.AllowFunctionsOrChanges(instrumentOpen == false || manualClose, manualMode);
                        this.DtrObs1.AllowFunctionsOrChanges(instrumentOpen == false || manualClose, manualMode);
                        this.DtrSet1.AllowFunctionsOrChanges(instrumentOpen == false || manualClose, manualMode);
                        this.DtrRov1.AllowFunctionsOrChanges(instrumentOpen == false || manualClose, manualMode);
                        this.DtrSca1.AllowFunctionsOrChanges(instrumentOpen == false || manualClose, manualMode);
                        break;
                    default:
                        this.DtrSta1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrObs1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrSet1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrRov1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        this.DtrSca1.AllowFunctionsOrChanges(instrumentOpen == false, manualMode);
                        break;
                }
                // The settings page is editable only while the instrument is not open, whatever
                // the command.
                this.DtrPor1.AllowFunctionsOrChanges(instrumentOpen == false);
            }
            else if (func.Contains("AllowStationChanges"))
            {
                // The station page follows data[0], while the observation, setout and scan pages
                // get its opposite together with the data[1] flag; the rover page is not changed
                // here.
                this.DtrSta1.AllowStationChanges(data[0].Contains("True"));
                this.DtrObs1.AllowAllFunctions(data[0].Contains("True") == false, data[1].Contains("True"));
                this.DtrSet1.AllowAllFunctions(data[0].Contains("True") == false, data[1].Contains("True"));
                this.DtrSca1.AllowAllFunctions(data[0].Contains("True") == false, data[1].Contains("True"));
            }
            else if (func.Contains("SetStationName"))
            {
                // When data[0] contains "True", data[1] is formatted into the setup-yes text,
                // otherwise the setup-no text is used; both gain a leading space, and data[0] is
                // passed on with the suffix.
                string nameSuffix = "";

                if (data[0].Contains("True"))
                {
                    nameSuffix = " " + string.Format(PDN_Resources.GetString("mc.Names.Datarecorder.Station.Setup.Yes.Text"), data[1]);
                }
                else
                {
                    nameSuffix = " " + PDN_Resources.GetString("mc.Names.Datarecorder.Station.Setup.No.Text");
                }
                this.DtrObs1.SetStationName(data[0], nameSuffix);
                this.DtrSet1.SetStationName(data[0], nameSuffix);
                this.DtrSca1.SetStationName(data[0], nameSuffix);
            }
            else if (func.Contains("DtrSet_buttonPointLoad20"))
            {
                this.setoutTableManager.FromFile(this.DtrSet1.GetDataGrid, false, data[0]);
            }
            else if (func.Contains("04.HDVD.Entry"))
            {
                string[] labels = new string[3];

                // A value containing "false" in any letter case picks the standard labels,
                // anything else the Alt labels; the same three labels go to the observation and
                // setout pages.
                if (data[0].ToLower().Contains("false"))
                {
                    labels[0] = PDN_Resources.GetString("FrmDataRecorder.DtrObs_labelA10.Text");
                    labels[1] = PDN_Resources.GetString("FrmDataRecorder.DtrObs_labelA20.Text");
                    labels[2] = PDN_Resources.GetString("FrmDataRecorder.DtrObs_labelA30.Text");
                }
                else
                {
                    labels[0] = PDN_Resources.GetString("FrmDataRecorder.DtrObs_labelA10.Alt.Text");
                    labels[1] = PDN_Resources.GetString("FrmDataRecorder.DtrObs_labelA20.Alt.Text");
                    labels[2] = PDN_Resources.GetString("FrmDataRecorder.DtrObs_labelA30.Alt.Text");
                }
                this.DtrObs1.SetHDVD(labels);
                this.DtrSet1.SetHDVD(labels);
            }
            else if (func.Contains("SetScrollText"))
            {
                // Only the page in view gets the text; the rover, codes and settings pages ignore
                // it.
                if (this.currentPage == (int)FormEnums.DataRecorderFormPages.StationPage)
                {
                    this.DtrSta1.SetScrollText(data[0]);
                }
                else if (this.currentPage == ControlBase.FormEnums.DataRecorderFormPages.ObservationPage)
                {
                    this.DtrObs1.SetScrollText(data[0]);
                }
                else if (this.currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                {
                    this.DtrSet1.SetScrollText(data[0]);
                }
                else if (this.currentPage == ControlBase.FormEnums.DataRecorderFormPages.ScanPage)
                {
                    this.DtrSca1.SetScrollText(data[0]);
                }
            }
            base.SetExtraStringData(func, data);
        }

        //pass information from the extras
        public override string GetExtraData(string func)
        {
            // Returns strings the caller parses: the literal "null" when no command is pending,
            // "True" or "False" for the instrument state, and an empty string for unknown
            // requests.
            if (func.Contains("LastCommand"))
            {
                if (!String.IsNullOrEmpty(this.lastCommandApplied))
                {
                    return this.lastCommandApplied;
                }
                return "null";
            }
            else if (func.Contains("PortData"))
            {
                // get the selected item
                ListEntityBase entity = (ListEntityBase)this.DtrPor1.GetInstrumentModelCombo().SelectedItem;

                // With no model selected, instrumentKey keeps the previous model's LongName. The
                // result is the port data followed by a tab and "instrumentkey:" with that key.
                if (entity != null)
                {
                    this.instrumentKey = entity.LongName;
                }
                return this.DtrPor1.GetPortData() + "\tinstrumentkey:" + this.instrumentKey;
            }
            else if (func.Contains("InstrumentDisabled"))
            {
                bool disabled = this.DtrPor1.IsInstrumentDisabled();
                if (disabled == false)
                {
                    return "False";
                }
                return "True";
            }

            return "";
        }

        // read time out for tappeing values from instrument
        // show data timer
        private void timer1_Tick(object sender, EventArgs e)
        {
            // lastCommandApplied marks the tick while the message is sent and is cleared
            // afterwards. PageKey is updated first, so on the setout tab the message reads
            // "<Tick2>".
            this.lastCommandApplied = "ReadTimerTick";

            // back ground process
            this.PageKey = this.tabControl1.SelectedIndex.ToString();
            // Pending UI events are processed before the tick message is sent.
            Base.Platform.Execute(Base.Task.DoEvents);

            string msg = "<Tick" + this.PageKey + ">";
            this.SendMessage(74,
                GetData(msg, this.tabControl1.SelectedIndex), Dac.ControlID);
                       
            this.lastCommandApplied = "";
        }

        // show data progress timer
        private void timer2_Tick(object sender, EventArgs e)
        {
            // Sends the same tick message as timer1 but without processing pending events, using
            // "RoverProgressTimerTick" as the marker.
            this.lastCommandApplied = "RoverProgressTimerTick";

            this.PageKey = this.tabControl1.SelectedIndex.ToString();

            string msg = "<Tick" + this.PageKey + ">";
            this.SendMessage(74,
                GetData(msg, this.tabControl1.SelectedIndex), Dac.ControlID);

            this.lastCommandApplied = "";
        }

        private void ListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Only a sender whose exact type is ListBox counts, and not while InternalFlag is set,
            // so the programmatic group selection during loading raises no switch.
            if (this.InternalFlag == false && sender.GetType() == typeof(ListBox))
            {
                this.SetSwitch(((Control)sender).Name, false);
            }
        }

        // manage the window header
        public void SetHeading()
        {
            // The localized heading is a format string whose placeholder receives the current
            // profile name, or "default" before profiles are loaded.
            string frmHead = PDN_Resources.GetString("FrmDataRecorder.FrmDataRecorder.Text");

            if (profiles != null)
            {
                this.Text = string.Format(frmHead, profiles.GetCurrentName(profiles.CurrentProfile));
            }

            else
            {
                this.Text = string.Format(frmHead, "default");
            }
        }

        /// <summary>
        /// Returns null for any other name; the table managers are built in MCModalForm_Load, so
        /// this needs to run after it.
        /// </summary>
        public DataTable GetTableData(string name)
        {
            switch (name)
            {
                case "Names.Table":
                    return this.codeTableManager.GetTableData();
                case "Setout.Table":
                    return this.setoutTableManager.GetTableData();
            }

            return null;
        }

        // get context menu control
        public void ButtonClicked(object sender, EventArgs e)
        {
            // Sender types are compared exactly, so derived button, combo or grid classes are
            // ignored. A cancel button on any of the five working pages becomes
            // "CancelCurrentOperation", which SetSwitch has no case for and so applies through its
            // default path.
            if (sender.GetType() == typeof(Button))
            {
                if (this.DtrSta1.IsCancelButton(((Button)sender).Name)
                    || this.DtrSet1.IsCancelButton(((Button)sender).Name)
                    || this.DtrObs1.IsCancelButton(((Button)sender).Name)
                    || this.DtrSca1.IsCancelButton(((Button)sender).Name)
                    || this.DtrRov1.IsCancelButton(((Button)sender).Name))
                {
                    this.SetSwitch("CancelCurrentOperation", false);
                }
                else
                {
                    this.SetSwitch(((Button)sender).Name, false);
                }

                // On the observation page, after the switch has run, a non-empty code in the combo
                // is reloaded into it from codelist when it differs from previousCodeComboEntry or
                // that field is empty.
                if (this.currentPage == ControlBase.FormEnums.DataRecorderFormPages.ObservationPage)
                {
                    bool addCodeToList = false;
                    string check = this.DtrObs1.GetCodeCombo().Text.Trim();

                    if (!String.IsNullOrEmpty(check))
                    {
                        if (String.IsNullOrEmpty(this.previousCodeComboEntry))
                        {
                            addCodeToList = true;
                        }
                        else if (check != this.previousCodeComboEntry)
                        {
                            addCodeToList = true;
                        }

                        if (addCodeToList)
                        {
                            WindowsListTools.ReloadCombo(DtrObs1.GetCodeCombo(), codelist,
                                check);
                        }
                    }
                }
            }
            else if (sender.GetType() == typeof(ComboBox))
            {
                this.SetSwitch(((Control)sender).Name, false);
            }
            else if (sender.GetType() == typeof(DataGridView))
            {
                this.SetSwitch(((Control)sender).Name, false);
            }
        }

        // Process Datagridview paste, and so force an apply button update
        public void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V and Ctrl+X go through the table commands; Ctrl+C is left to the grid's own
            // handling, and Ctrl+Z and Ctrl+Y only show the localized undo and redo message.
            if (e.Control && e.KeyCode == Keys.V)
            {
                this.SetSwitch("Table.Edit.Paste", false);
            }
            else if (e.Control && e.KeyCode == Keys.X)
            {
                this.SetSwitch("Table.Edit.Cut", false);
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
            }
            else if (e.Control && e.KeyCode == Keys.Z)
            {
                App.Show("mc.Error.UndoRedo.Table.Text");
            }
            else if (e.Control && e.KeyCode == Keys.Y)
            {
                App.Show("mc.Error.UndoRedo.Table.Text");
            }
        }

        /// <summary>
        /// The base splits the form-wide control number into a page and a number within that page,
        /// and the matching page control returns its own control; a page outside the seven cases
        /// gives null.
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            Control retVal = null;
            int page = -1;
            int cx = this.GetControlPageOffset(ref page, ix);
            switch ((ControlBase.FormEnums.DataRecorderFormPages)page)
            {
                case ControlBase.FormEnums.DataRecorderFormPages.StationPage:
                    retVal = this.DtrSta1.GetCurrentControl(cx);
                    break;
                case ControlBase.FormEnums.DataRecorderFormPages.ObservationPage:
                    retVal = this.DtrObs1.GetCurrentControl(cx);
                    break;
                case ControlBase.FormEnums.DataRecorderFormPages.SetoutPage:
                    retVal = this.DtrSet1.GetCurrentControl(cx);
                    break;
                case ControlBase.FormEnums.DataRecorderFormPages.RoverPage:
                    retVal = this.DtrRov1.GetCurrentControl(cx);
                    break;
                case ControlBase.FormEnums.DataRecorderFormPages.ScanPage:
                    retVal = this.DtrSca1.GetCurrentControl(cx);
                    break;
                case ControlBase.FormEnums.DataRecorderFormPages.SettingsPage:
                    retVal = this.DtrPor1.GetCurrentControl(cx);
                    break;
                case ControlBase.FormEnums.DataRecorderFormPages.CodesPage:
                    retVal = this.DtrCod1.GetCurrentControl(cx);
                    break;
            }

            return retVal;
        }

        public override string GetFieldName(int ix)
        {
            string retVal = "";

            if (ix == 1)
            {
                retVal = "";
            }
            return retVal;
        }
        #endregion Controller Switches

        #region Message Handling

        /// <summary>
        /// Handle changes in the text on the input controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void MCModalForm_TextChanged(object sender, EventArgs e)
        {
            // Every text change clears errors and marks the form dirty, but the InputChanged
            // message is sent only while InternalFlag is clear, so programmatic fills send
            // nothing.
            ClearErrors();
            this.SetDirty(true);
            if (this.ControlCountEdit > 0 && !this.InternalFlag)
            {
                this.PageKey = this.tabControl1.SelectedIndex.ToString();

                string msg = "<InputChanged" + this.PageKey + ">";
                this.SendMessage(msg, this.tabControl1.SelectedIndex);
            }
        }

        /// <summary>
        /// Apply and Update Profile are enabled exactly when the base reports unsaved input.
        /// </summary>
        public override void SetDirty(bool data)
        {
            base.SetDirty(data);
            this.buttonApply.Enabled = InputDirty;
            this.buttonUpdateProfile.Enabled = InputDirty;
        }

        public override void ClearInputFields(int func)
        {
            // Tab 6 is the settings page, where clearing wipes the data log; other tabs clear
            // their input fields through the base with the tab index.
            int index = this.tabControl1.SelectedIndex;

            // Log page, so remove log
            if (index == 6)
            {
                this.SetExtraData("ClearLogData");
            }
            else
            {
                base.ClearInputFields(func, index);
            }
        }

        #endregion Message Handling

        #region FormFunctionButtonEvents

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // PageKey is taken from the tab in view before Final runs.
            this.PageKey = this.tabControl1.SelectedIndex.ToString();

            this.Final();
        }

        // Save the entries into the pnt file, aka "ok"
        // this procedure may call a wide variety of commands
        // to use it fully
        // we need to check each data item
        // or set of items in turn and if
        // data is VALID_CHANGE we need to check/store the change
        private void buttonStore_Click(object sender, EventArgs e)
        {
            // Store runs first, then the Store message for the tab is sent; the form only finishes
            // through Final when the base reports the store as complete.
            this.PageKey = this.tabControl1.SelectedIndex.ToString();

            this.Store();

            string msg = "<Store" + this.PageKey + ">";
            this.SendMessage(74,
                GetData(msg, this.tabControl1.SelectedIndex), Dac.ControlID);

            if (this.StoreComplete)
            {
                this.Final();
            }
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // The sender must be a Control, and its name chooses the message: buttonUpdateProfile
            // sends "<ApplyProfileN>" and buttonApply "<ApplyN>", N being the tab index.
            Control theControl = (Control)sender;
            this.PageKey = this.tabControl1.SelectedIndex.ToString();

            this.Store();

            string msg = "<Apply" + this.PageKey + ">";
            if (theControl.Name.Contains("Profile"))
            {
                msg = "<ApplyProfile" + this.PageKey + ">";
            }
            this.SendMessage(74,
                GetData(msg, this.tabControl1.SelectedIndex), Dac.ControlID);
            
            // no error generate so clear dirty state
            if (String.IsNullOrEmpty(this.lastCommandApplied) && this.StoreComplete)
            {
                // Dirty is cleared only when no command name is pending and Store completed;
                // lastCommandApplied is reset either way.
                this.SetDirty(false);
            }
            this.lastCommandApplied = "";
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Call Platform Help
            Base.Platform.ShowHelp(this, App.PgmSet.HelpFile, this.HelpTopic);
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // RefreshInput may change controls and so the dirty state; the earlier value is
            // restored afterwards.
            bool dirty = this.InputDirty;
            this.RefreshInput();
            this.SetDirty(dirty);

            // On the setout page focus goes to control 6 of that page once the new tab is shown.
            if (currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
            {
                this.SetFocus(6,
                    (int)this.currentPage);
            }
        }

        private void tabControl1_DeSelecting(object sender, TabControlCancelEventArgs e)
        {
            // Runs before Selecting, so currentPage briefly names the page being left and its size
            // is saved under its own index.
            this.currentPage = (ControlBase.FormEnums.DataRecorderFormPages)e.TabPageIndex;

            // Store current page size
            this.SaveCurrentPageSize((int)this.currentPage);
        }

        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            this.CancelButton = null;

            // Errors on the current page keep the user on it; currentPage then still names that
            // page, as set by the Deselecting handler.
            e.Cancel = this.errorCount > 0;
            if (e.Cancel)
            {
                return;
            }

            this.currentPage = (ControlBase.FormEnums.DataRecorderFormPages)e.TabPageIndex;
            // The help topic and page size follow the new tab index, which must stay within the
            // seven entries of helpTopics.
            this.HelpTopic = this.helpTopics[e.TabPageIndex];
            this.SetCurrentPageSize((int)this.currentPage);

            switch (this.currentPage)
            {
                // The mouse wheel is limited to the tool only on the codes page and restored on
                // the others, and ChangeMouseWheel is called only when the state actually differs.
                case ControlBase.FormEnums.DataRecorderFormPages.CodesPage:
                    if (this.MouseWheelToolOnly == false)
                    {
                        this.MouseWheelToolOnly = true;
                        this.ChangeMouseWheel(this.MouseWheelToolOnly);
                    }
                    break;
                default:
                    if (this.MouseWheelToolOnly == true)
                    {
                        this.MouseWheelToolOnly = false;
                        this.ChangeMouseWheel(this.MouseWheelToolOnly);
                       
                    }
                    //allows quick keyboard input to the different tabs
                    if (this.currentPage == ControlBase.FormEnums.DataRecorderFormPages.SetoutPage)
                    {
                        // Setout gets focus on control 5 here and again on control 6 in
                        // SelectedIndexChanged.
                        this.SetFocus(5);
                    }
                    break;
            }
        }

        #endregion FormFunctionButtonEvents

        #region Cleanup resources

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The timers go with components; the code table manager and profiles are disposed here
            // before the base.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (this.codeTableManager != null)
                {
                    this.codeTableManager.Dispose(disposing);
                }
                if (this.profiles != null)
                {
                    this.profiles.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDataRecorder));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonStore = new System.Windows.Forms.Button();
            this.tabPageObservation = new System.Windows.Forms.TabPage();
            this.DtrObs1 = new ControlLib.DtrObs();
            this.tabPageScan = new System.Windows.Forms.TabPage();
            this.DtrSca1 = new ControlLib.DtrSca();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageStation = new System.Windows.Forms.TabPage();
            this.DtrSta1 = new ControlLib.DtrSta();
            this.tabPageSetout = new System.Windows.Forms.TabPage();
            this.DtrSet1 = new ControlLib.DtrSet();
            this.tabPageRover = new System.Windows.Forms.TabPage();
            this.DtrRov1 = new ControlLib.DtrRov();
            this.tabPageCodes = new System.Windows.Forms.TabPage();
            this.DtrCod1 = new ControlLib.DtrCod();
            this.tabPageSettings = new System.Windows.Forms.TabPage();
            this.DtrPor1 = new ControlLib.DtrPor();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonUpdateProfile = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.tabPageObservation.SuspendLayout();
            this.tabPageScan.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageStation.SuspendLayout();
            this.tabPageSetout.SuspendLayout();
            this.tabPageRover.SuspendLayout();
            this.tabPageCodes.SuspendLayout();
            this.tabPageSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(66, 400);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 21);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Visible = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(486, 400);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 21);
            this.buttonStore.TabIndex = 1;
            this.buttonStore.Text = "OK";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.buttonStore_Click);
            // 
            // tabPageObservation
            // 
            this.tabPageObservation.AutoScroll = true;
            this.tabPageObservation.Controls.Add(this.DtrObs1);
            this.tabPageObservation.Location = new System.Drawing.Point(4, 22);
            this.tabPageObservation.Name = "tabPageObservation";
            this.tabPageObservation.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageObservation.Size = new System.Drawing.Size(640, 367);
            this.tabPageObservation.TabIndex = 0;
            this.tabPageObservation.Text = "Observe";
            this.tabPageObservation.UseVisualStyleBackColor = true;
            // 
            // DtrObs1
            // 
            this.DtrObs1.AutoSize = true;
            this.DtrObs1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DtrObs1.Location = new System.Drawing.Point(0, 0);
            this.DtrObs1.Name = "DtrObs1";
            this.DtrObs1.Size = new System.Drawing.Size(255, 226);
            this.DtrObs1.TabIndex = 0;
            // 
            // tabPageScan
            // 
            this.tabPageScan.AutoScroll = true;
            this.tabPageScan.Controls.Add(this.DtrSca1);
            this.tabPageScan.Location = new System.Drawing.Point(4, 22);
            this.tabPageScan.Name = "tabPageScan";
            this.tabPageScan.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageScan.Size = new System.Drawing.Size(640, 367);
            this.tabPageScan.TabIndex = 0;
            this.tabPageScan.Text = "Scan";
            this.tabPageScan.UseVisualStyleBackColor = true;
            // 
            // DtrSca1
            // 
            this.DtrSca1.AutoSize = true;
            this.DtrSca1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DtrSca1.Location = new System.Drawing.Point(0, 0);
            this.DtrSca1.Name = "DtrSca1";
            this.DtrSca1.Size = new System.Drawing.Size(275, 232);
            this.DtrSca1.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPageStation);
            this.tabControl1.Controls.Add(this.tabPageObservation);
            this.tabControl1.Controls.Add(this.tabPageSetout);
            this.tabControl1.Controls.Add(this.tabPageRover);
            this.tabControl1.Controls.Add(this.tabPageScan);
            this.tabControl1.Controls.Add(this.tabPageCodes);
            this.tabControl1.Controls.Add(this.tabPageSettings);
            this.tabControl1.Location = new System.Drawing.Point(0, 1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(648, 393);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_DeSelecting);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageStation
            // 
            this.tabPageStation.AutoScroll = true;
            this.tabPageStation.Controls.Add(this.DtrSta1);
            this.tabPageStation.Location = new System.Drawing.Point(4, 22);
            this.tabPageStation.Name = "tabPageStation";
            this.tabPageStation.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageStation.Size = new System.Drawing.Size(640, 367);
            this.tabPageStation.TabIndex = 2;
            this.tabPageStation.Text = "Station";
            this.tabPageStation.UseVisualStyleBackColor = true;
            // 
            // DtrSta1
            // 
            this.DtrSta1.AutoSize = true;
            this.DtrSta1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DtrSta1.Location = new System.Drawing.Point(0, 0);
            this.DtrSta1.Name = "DtrSta1";
            this.DtrSta1.Size = new System.Drawing.Size(259, 226);
            this.DtrSta1.TabIndex = 0;
            // 
            // tabPageSetout
            // 
            this.tabPageSetout.AutoScroll = true;
            this.tabPageSetout.Controls.Add(this.DtrSet1);
            this.tabPageSetout.Location = new System.Drawing.Point(4, 22);
            this.tabPageSetout.Name = "tabPageSetout";
            this.tabPageSetout.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSetout.Size = new System.Drawing.Size(640, 367);
            this.tabPageSetout.TabIndex = 3;
            this.tabPageSetout.Text = "Setout";
            this.tabPageSetout.UseVisualStyleBackColor = true;
            // 
            // DtrSet1
            // 
            this.DtrSet1.AutoSize = true;
            this.DtrSet1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.DtrSet1.Location = new System.Drawing.Point(0, 0);
            this.DtrSet1.Name = "DtrSet1";
            this.DtrSet1.Size = new System.Drawing.Size(625, 224);
            this.DtrSet1.TabIndex = 0;
            // 
            // tabPageRover
            // 
            this.tabPageRover.AutoScroll = true;
            this.tabPageRover.Controls.Add(this.DtrRov1);
            this.tabPageRover.Location = new System.Drawing.Point(4, 22);
            this.tabPageRover.Name = "tabPageRover";
            this.tabPageRover.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageRover.Size = new System.Drawing.Size(640, 367);
            this.tabPageRover.TabIndex = 4;
            this.tabPageRover.Text = "Rover";
            this.tabPageRover.UseVisualStyleBackColor = true;
            // 
            // DtrRov1
            // 
            this.DtrRov1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DtrRov1.Location = new System.Drawing.Point(0, 0);
            this.DtrRov1.Name = "DtrRov1";
            this.DtrRov1.Size = new System.Drawing.Size(296, 246);
            this.DtrRov1.TabIndex = 0;
            // 
            // tabPageCodes
            // 
            this.tabPageCodes.AutoScroll = true;
            this.tabPageCodes.Controls.Add(this.DtrCod1);
            this.tabPageCodes.Location = new System.Drawing.Point(4, 22);
            this.tabPageCodes.Name = "tabPageCodes";
            this.tabPageCodes.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCodes.Size = new System.Drawing.Size(640, 367);
            this.tabPageCodes.TabIndex = 6;
            this.tabPageCodes.Text = "Codes";
            this.tabPageCodes.UseVisualStyleBackColor = true;
            // 
            // DtrCod1
            // 
            this.DtrCod1.Location = new System.Drawing.Point(0, 0);
            this.DtrCod1.Name = "DtrCod1";
            this.DtrCod1.Size = new System.Drawing.Size(615, 321);
            this.DtrCod1.TabIndex = 0;
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.AutoScroll = true;
            this.tabPageSettings.Controls.Add(this.DtrPor1);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 22);
            this.tabPageSettings.Name = "tabPageSettings";
            this.tabPageSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSettings.Size = new System.Drawing.Size(640, 367);
            this.tabPageSettings.TabIndex = 5;
            this.tabPageSettings.Text = "Settings";
            this.tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // DtrPor1
            // 
            this.DtrPor1.Location = new System.Drawing.Point(2, 2);
            this.DtrPor1.Name = "DtrPor1";
            this.DtrPor1.Size = new System.Drawing.Size(562, 306);
            this.DtrPor1.TabIndex = 0;
            // 
            // buttonApply
            // 
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Enabled = false;
            this.buttonApply.Location = new System.Drawing.Point(247, 400);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(53, 21);
            this.buttonApply.TabIndex = 3;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Visible = false;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonHelp.Location = new System.Drawing.Point(583, 400);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(64, 21);
            this.buttonHelp.TabIndex = 4;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonUpdateProfile
            // 
            this.buttonUpdateProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUpdateProfile.Enabled = false;
            this.buttonUpdateProfile.Location = new System.Drawing.Point(149, 400);
            this.buttonUpdateProfile.Name = "buttonUpdateProfile";
            this.buttonUpdateProfile.Size = new System.Drawing.Size(92, 21);
            this.buttonUpdateProfile.TabIndex = 0;
            this.buttonUpdateProfile.Text = "Update Profile";
            this.buttonUpdateProfile.UseVisualStyleBackColor = true;
            this.buttonUpdateProfile.Visible = false;
            this.buttonUpdateProfile.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // FrmDataRecorder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(653, 424);
            this.Controls.Add(this.buttonUpdateProfile);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDataRecorder";
            this.Text = "Data Recorder";
            this.tabPageObservation.ResumeLayout(false);
            this.tabPageObservation.PerformLayout();
            this.tabPageScan.ResumeLayout(false);
            this.tabPageScan.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPageStation.ResumeLayout(false);
            this.tabPageStation.PerformLayout();
            this.tabPageSetout.ResumeLayout(false);
            this.tabPageSetout.PerformLayout();
            this.tabPageRover.ResumeLayout(false);
            this.tabPageCodes.ResumeLayout(false);
            this.tabPageSettings.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// Cancel, Apply and Update Profile are created hidden; OK and Help are the visible
        /// buttons.
        /// </summary>
        System.Windows.Forms.Button buttonCancel;
        System.Windows.Forms.Button buttonStore;
        System.Windows.Forms.Button buttonApply;
        System.Windows.Forms.Button buttonHelp;
        
        /// <summary>
        /// Tab pages are added as Station, Observation, Setout, Rover, Scan, Codes and Settings,
        /// giving indices 0 to 6 that currentPage, helpTopics and PageRanges rely on.
        /// </summary>
        System.Windows.Forms.TabControl tabControl1;
        System.Windows.Forms.TabPage tabPageStation;
        System.Windows.Forms.TabPage tabPageObservation;
        System.Windows.Forms.TabPage tabPageRover;
        System.Windows.Forms.TabPage tabPageSettings;
        System.Windows.Forms.TabPage tabPageCodes;

        ControlLib.DtrCod DtrCod1;
        ControlLib.DtrPor DtrPor1;
        ControlLib.DtrSta DtrSta1;
        ControlLib.DtrObs DtrObs1;
        ControlLib.DtrSca DtrSca1;
        ControlLib.DtrRov DtrRov1;

        System.Windows.Forms.TabPage tabPageScan;
        System.Windows.Forms.Button buttonUpdateProfile;
        

        ControlLib.DtrSet DtrSet1;
        System.Windows.Forms.TabPage tabPageSetout;
        /// <summary>
        /// Both timers start disabled; SetExtraData sets their intervals and enables them.
        /// </summary>
        System.Windows.Forms.Timer timer1;
        System.Windows.Forms.Timer timer2;
    }
}
