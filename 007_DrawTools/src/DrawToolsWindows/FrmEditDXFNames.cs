/*
 * Edits three DXF name translation tables (layer, colour and text) of the current option profile,
 * each shown in a grid on its own tab page. StartPage sets currentFunctionString for the selected
 * page and builds that page only once: LoadPageN marks pageHit, creates a
 * DataGridViewTableEntryManager, wires events and fills the grid from the profile. Buttons,
 * context menu items and Ctrl key presses all go through SetSwitch by name, which acts on the
 * manager and grid of currentPage. EntryValidation checks the current grid for duplicate keys (and
 * numeric values on the colour page), and its result decides tab switches and saving. SaveData
 * reloads the profiles, replaces only the tables of pages that were opened, and writes them back.
 */
namespace DrawToolsWindows
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    using ControlBase;
    using ControlLib;
    using CommonSettings;
    using CommonSettings.Annotation;

    using DrawTools;

    using File_MCD;


    using Base;

    using ResourcesBase;
    using Keys = System.Windows.Forms.Keys;

    /// <summary>
    /// Form for the editing of the DXF name translation tables
    /// </summary>
    internal class FrmEditDXFNames : MCModalForm
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmEditDXFNames"/> class.
        /// </summary>
        /// <param name="dac">
        /// The dac.
        /// </param>
        /// <param name="help">
        /// The help.
        /// </param>
        public FrmEditDXFNames(
            DrawAreaControl dac, 
            string help)
            : base(dac, help)
        {
            // The designer controls must exist before anything below, or the Load handler, touches
            // them.
            InitializeComponent();
            this.AllowToolsConfigureMenuButton = false;
            // Both counts are set to the three pages; MCModalForm_TextChanged only sends
            // input-changed messages while ControlCountEdit is above zero.
            this.ControlCountEdit = this.ControlCountEditInitial = PagesAvailable;
            // Keyed by page index, each Point holds the first (X) and last (Y) control index on
            // that page; GetCurrentControl walks these ranges to find which user control owns an
            // index.
            this.PageRanges = new SortedList<int, object>();
            // Every page covers a single index here: page 0 is 1..1, page 1 is 2..2, page 2 is
            // 3..3.
            this.PageRanges.Add(0, new Point(1, 1));
            this.PageRanges.Add(1, new Point(2, 2));
            this.PageRanges.Add(2, new Point(3, 3));

            // helpTopics is indexed by the page enum cast to int and has PagesAvailable slots, so
            // the enum values must stay within 0..2; StartPage copies the entry for currentPage
            // into HelpTopic, which buttonHelp_Click uses.
            this.helpTopics[(int)FormEnums.EditDXFNamesFormPages.LayerPage] = "930DXF_Layer.htm";
            this.helpTopics[(int)FormEnums.EditDXFNamesFormPages.ColourPage] = "930DXF_Colour.htm";
            this.helpTopics[(int)FormEnums.EditDXFNamesFormPages.TextPage] = "930DXF_Textstyle.htm";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Load event handler
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public override void MCModalForm_Load(object sender, EventArgs e)
        {
            // These flags are set before the base Load handler runs.
            this.MouseWheelToolOnly = true;
            this.HandleMessages = true;
            this.AllowAllSwitches = true;
            this.InitializeHelperObjects();

            // Layer page is the default; PageKey, written by the Cancel, OK and Apply handlers and
            // by MCModalForm_TextChanged, holds a tab index as text.
            this.currentPage = FormEnums.EditDXFNamesFormPages.LayerPage;
            try
            {
                // A PageKey of "2" opens the text page; a null, empty or non-numeric PageKey makes
                // the parse throw, and the empty catch keeps the layer default.
                this.currentPage = (FormEnums.EditDXFNamesFormPages)int.Parse(this.PageKey);
            }
            catch
            {
                // ignored
            }

            // The base handler runs only after currentPage has been decided.
            base.MCModalForm_Load(sender, e);
            this.ContextMenuStripActive = true;

            try
            {
                // When the index changes, tabControl1_Selecting may already run StartPage for the
                // page; the next StartPage call then finds pageHit set and does not build the page
                // again, and when the index is unchanged that call is the one that builds it.
                this.tabControl1.SelectedIndex = (int)this.currentPage;
                this.StartPage();
            }
            catch (Exception ex)
            {
                // Any failure while selecting or building the first page is written to the job log
                // rather than stopping the form from opening.
                this.Dac.JobLogMng.WriteLine(ex.ToString());
            }

            // The heading reads the profile name, so it comes after StartPage has loaded the
            // profiles.
            this.SetHeading();
            this.RefreshInput();
            this.AllowF5 = false;
            // Filling the grids can mark the form dirty through GridTouched or the text-changed
            // handler, so the flag is cleared last; the SetDirty override also disables Apply.
            this.SetDirty(false);
        }

        /// <summary>
        /// The load page 0.
        /// </summary>
        /// <param name="display">
        /// The display.
        /// </param>
        private void LoadPage0(bool display)
        {
            // Callers pass true; false returns without building anything and leaves pageHit unset,
            // so StartPage would try again next time.
            if (!display)
            {
                return;
            }

            // Set first: StartPage uses pageHit to build each page only once,
            // tabControl1_Selecting validates only built pages, and SaveData writes back only
            // tables of pages that were opened.
            this.pageHit[(int)this.currentPage] = true;
            // Each call creates a new manager and adds every event handler again, which StartPage
            // keeps to once per form through pageHit.
            this.layerTableManager = new DataGridViewTableEntryManager(this, 60);

            // The "UC" in both column names makes GridTouched upper-case their cells; the same
            // names are used by AppendUnique in SetSwitch and by DuplicateKey in EntryValidation,
            // so they must stay in step.
            this.layerTableManager.AddColumn("Table.Name.UC", typeof(string), 30);
            this.layerTableManager.AddColumn("Table.Contents.UC", typeof(string));

            // Duplicates are accepted while editing; EntryValidation then checks the name column
            // with DuplicateKey, and a duplicate blocks tab switches, OK and Apply.
            this.layerTableManager.AllowDuplicates = true;
            // The view is loaded once on the empty table so the grid has its columns before the
            // data is pasted in by LoadTable0_Names.
            this.layerTableManager.LoadView(this.ucdxfLayer1.DataGrid, false, false);

            // ButtonClick passes the button's name to SetSwitch as the command; GridTouched
            // upper-cases "UC" cells and marks the form dirty.
            this.ucdxfLayer1.ButtonClick += this.ButtonClicked;
            this.ucdxfLayer1.GridTouched += this.GridTouched;

            // Each page gets its own context menu from the same menu file, and every item click
            // goes to the shared ContextMenuStrip_Click handler.
            this.LayerTableContextMenuStrip = new ContextMenuStrip();
            this.LayerTableContextMenuStrip.ItemClicked += this.ContextMenuStrip_Click;
            this.LoadMenuStrip(this.LayerTableContextMenuStrip, "Menu_Context_25.xml");

            // Ctrl+V and Ctrl+X in the grid reach SetSwitch through DataGridView_KeyDown.
            this.ucdxfLayer1.DataGrid.KeyDown += this.DataGridView_KeyDown;
            this.ucdxfLayer1.DataGrid.ContextMenuStrip = this.LayerTableContextMenuStrip;

            // StartPage normally loads the profiles already; this covers a call made before that.
            if (this.profiles == null)
            {
                this.profiles = this.Dac.ProfileMng.LoadProfiles(true);
            }

            // -1 leaves the grid with no row selected.
            this.LoadTable0_Names(-1);
        }

        /// <summary>
        /// The load table 0_ names.
        /// </summary>
        /// <param name="namekey">
        /// The namekey.
        /// </param>
        public void LoadTable0_Names(int namekey)
        {
            // The data comes from the current profile under currentFunctionString, which StartPage
            // sets to "LayerName" before building this page; called while another page is current
            // it would fill the layer grid with that page's table.
            var profile = this.profiles.GetProfile(this.profiles.CurrentProfile);

            // Rows are cleared first so the pasted profile data makes up the whole table rather
            // than being added below earlier rows.
            this.layerTableManager.GetTableData().Rows.Clear();

            var displayData = profile.GetDXFNamesDisplayData(this.currentFunctionString);
            var keyData = profile.GetDXFNamesKeyData(this.currentFunctionString);

            // The display text is pasted into the grid, and the key data is attached separately by
            // SetDataKeys before the view is reloaded.
            this.layerTableManager.PasteData(this.ucdxfLayer1.DataGrid, displayData);
            this.layerTableManager.SetDataKeys(keyData);
            this.layerTableManager.LoadView(this.ucdxfLayer1.DataGrid, false, false);
            // A namekey of 0 or more selects that row after reloading; LoadPage0 passes -1, so
            // nothing is selected.
            if (namekey >= 0)
            {
                this.layerTableManager.SelectRow(this.ucdxfLayer1.DataGrid, namekey);
            }
        }

        /// <summary>
        /// The load page 1.
        /// </summary>
        /// <param name="display">
        /// The display.
        /// </param>
        private void LoadPage1(bool display)
        {
            // Same as LoadPage0 for the colour table: false returns without building anything.
            if (!display)
            {
                return;
            }

            // Marks the colour page as opened, so SaveData will write its table and StartPage will
            // not build it again.
            this.pageHit[(int)this.currentPage] = true;

            this.colourTableManager = new DataGridViewTableEntryManager(this, 60);
            // The "INT" names contain no "UC", so GridTouched leaves these cells as typed;
            // EntryValidation instead checks this grid with CheckNumericData.
            this.colourTableManager.AddColumn("Table.Name.INT", typeof(string), 30);
            this.colourTableManager.AddColumn("Table.Contents.INT", typeof(string));

            // Duplicates are accepted while editing and caught later by DuplicateKey on
            // "Table.Name.INT".
            this.colourTableManager.AllowDuplicates = true;
            this.colourTableManager.LoadView(this.ucdxfColour1.DataGrid, false, false);

            // Shares ButtonClicked and GridTouched with the other pages; SetSwitch tells them
            // apart by the button name prefix "UCDXFColour_".
            this.ucdxfColour1.ButtonClick += this.ButtonClicked;
            this.ucdxfColour1.GridTouched += this.GridTouched;

            // Separate menu instance for the colour grid, loaded from the same menu file as the
            // other pages.
            this.ColourTableContextMenuStrip = new ContextMenuStrip();
            this.ColourTableContextMenuStrip.ItemClicked += this.ContextMenuStrip_Click;
            this.LoadMenuStrip(this.ColourTableContextMenuStrip, "Menu_Context_25.xml");

            this.ucdxfColour1.DataGrid.KeyDown += this.DataGridView_KeyDown;
            this.ucdxfColour1.DataGrid.ContextMenuStrip = this.ColourTableContextMenuStrip;

            // Fallback load, in case StartPage has not loaded the profiles yet.
            if (this.profiles == null)
            {
                this.profiles = this.Dac.ProfileMng.LoadProfiles(true);
            }

            // -1 leaves the colour grid with no row selected.
            this.LoadTable1_Names(-1);
        }

        /// <summary>
        /// The load table 1_ names.
        /// </summary>
        /// <param name="namekey">
        /// The namekey.
        /// </param>
        public void LoadTable1_Names(int namekey)
        {
            // Reads the table named by currentFunctionString, which StartPage sets to "ColourName"
            // before building this page.
            var profile = this.profiles.GetProfile(this.profiles.CurrentProfile);

            // Existing rows are cleared so the profile data fully replaces them.
            this.colourTableManager.GetTableData().Rows.Clear();

            var displayData = profile.GetDXFNamesDisplayData(this.currentFunctionString);
            var keyData = profile.GetDXFNamesKeyData(this.currentFunctionString);

            // Display text first, then the matching keys, then a view reload so the grid shows the
            // new table.
            this.colourTableManager.PasteData(this.ucdxfColour1.DataGrid, displayData);
            this.colourTableManager.SetDataKeys(keyData);
            this.colourTableManager.LoadView(this.ucdxfColour1.DataGrid, false, false);
            // A non-negative namekey selects that row; -1 selects none.
            if (namekey >= 0)
            {
                this.colourTableManager.SelectRow(this.ucdxfColour1.DataGrid, namekey);
            }
        }

        /// <summary>
        /// The load page 2.
        /// </summary>
        /// <param name="display">
        /// The display.
        /// </param>
        private void LoadPage2(bool display)
        {
            // false returns without building the text page.
            if (!display)
            {
                return;
            }

            // Marks the text page as opened for StartPage, tabControl1_Selecting and SaveData.
            this.pageHit[(int)this.currentPage] = true;

            this.textTableManager = new DataGridViewTableEntryManager(this, 60);

            // The key column "Table.Name" has no "UC", so GridTouched upper-cases only the
            // contents column on this page; DuplicateKey and AppendUnique use "Table.Name" for
            // this grid.
            this.textTableManager.AddColumn("Table.Name", typeof(string), 30);
            this.textTableManager.AddColumn("Table.Contents.UC", typeof(string));

            // Duplicates are accepted while editing and caught later by EntryValidation.
            this.textTableManager.AllowDuplicates = true;
            this.textTableManager.LoadView(this.ucdxfText1.DataGrid, false, false);

            // SetSwitch tells these buttons apart by the prefix "UCDXFText_".
            this.ucdxfText1.ButtonClick += this.ButtonClicked;
            this.ucdxfText1.GridTouched += this.GridTouched;

            // The text grid gets its own menu instance from the shared menu file.
            this.TextTableContextMenuStrip = new ContextMenuStrip();
            this.TextTableContextMenuStrip.ItemClicked += this.ContextMenuStrip_Click;

            this.LoadMenuStrip(this.TextTableContextMenuStrip, "Menu_Context_25.xml");

            this.ucdxfText1.DataGrid.KeyDown += this.DataGridView_KeyDown;
            this.ucdxfText1.DataGrid.ContextMenuStrip = this.TextTableContextMenuStrip;

            // Fallback load, in case StartPage has not loaded the profiles yet.
            if (this.profiles == null)
            {
                this.profiles = this.Dac.ProfileMng.LoadProfiles(true);
            }

            // -1 leaves the text grid with no row selected.
            this.LoadTable2_Names(-1);
        }

        /// <summary>
        /// The load table 2_ names.
        /// </summary>
        /// <param name="namekey">
        /// The namekey.
        /// </param>
        public void LoadTable2_Names(int namekey)
        {
            // Reads the table named by currentFunctionString, which StartPage sets to "TextName"
            // before building this page.
            var profile = this.profiles.GetProfile(this.profiles.CurrentProfile);

            // Existing rows are cleared so the profile data fully replaces them.
            this.textTableManager.GetTableData().Rows.Clear();

            var displayData = profile.GetDXFNamesDisplayData(this.currentFunctionString);
            var keyData = profile.GetDXFNamesKeyData(this.currentFunctionString);

            // Display text first, then keys, then a view reload.
            this.textTableManager.PasteData(this.ucdxfText1.DataGrid, displayData);
            this.textTableManager.SetDataKeys(keyData);
            this.textTableManager.LoadView(this.ucdxfText1.DataGrid, false, false);
            // A non-negative namekey selects that row; -1 selects none.
            if (namekey >= 0)
            {
                this.textTableManager.SelectRow(this.ucdxfText1.DataGrid, namekey);
            }
        }

        /// <summary>
        /// Use this method only from programme code, not GUI code, because of the jump in the modal form stack,
        /// which occurs because of the process switch
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        public override void SetSwitch(string name, bool data)
        {
            // While InternalFlag is true, MCModalForm_TextChanged still marks the form dirty but
            // sends no input-changed message for edits made here; the flag is cleared at the end.
            this.InternalFlag = true;

            // clipData receives the text from Cut or Copy; clipDirty records whether a paste or
            // file load changed a table.
            string clipData = string.Empty;
            bool clipDirty = false;

            // Nothing is done until the profiles are loaded, which StartPage does before any page
            // is built.
            if (this.profiles == null)
            {
                return;
            }

            switch (name)
            {
                #region Table Selection buttons

                // Fills the layer table from the "DXF" layer list; AppendUnique adds only names
                // not yet in the grid and returns false when nothing was added.
                case "UCDXFLayer_buttonB10":
                    WindowsListLayerEntityManager lemgr = new WindowsListLayerEntityManager(this.Dac);
                    lemgr.LoadList("DXF");
                    if (!this.layerTableManager.AppendUnique(this.ucdxfLayer1.DataGrid, "Table.Name.UC", "Table.Contents.UC", lemgr.TheList))
                    {
                        Base.MessageBox.Show("No new records created");
                    }
                    
                    break;

                // Appends the "DefaultLayer" command list; false means its entries were all
                // present already.
                case "UCDXFLayer_buttonB20":
                    WindowsListEntityManager lemgr2 = new WindowsListEntityManager();
                    lemgr2.LoadCommandList("DefaultLayer");
                    if (!this.layerTableManager.AppendUnique(this.ucdxfLayer1.DataGrid, "Table.Name.UC", "Table.Contents.UC", lemgr2.TheList))
                    {
                        Base.MessageBox.Show("Record already exists");
                    }

                    break;

                // The form is repainted and the menu hidden before reading a file; the selection
                // is cleared and FromFile gets false as its second argument, unlike Table.FromFile
                // below, which uses the one-argument call.
                case "UCDXFLayer_buttonB30":
                    this.Refresh();
                    this.LayerTableContextMenuStrip.Visible = false;

                    this.ucdxfLayer1.DataGrid.ClearSelection();
                    if (this.layerTableManager.FromFile(this.ucdxfLayer1.DataGrid, false))
                    {
                        clipDirty = true;
                    }

                    break;

                // Writes the whole layer grid out through the manager after hiding the menu and
                // repainting.
                case "UCDXFLayer_buttonB40":
                    this.LayerTableContextMenuStrip.Visible = false;
                    this.Refresh();

                    this.layerTableManager.ToFile(this.ucdxfLayer1.DataGrid);

                    break;

                // Same pattern for the colour table, filled from the colour selection list loaded
                // as "Keys".
                case "UCDXFColour_buttonB10":
                    WindowsListColourSelectionManager demgr3 = new WindowsListColourSelectionManager(this.Dac);
                    demgr3.LoadList("Keys");
                    if (!this.colourTableManager.AppendUnique(this.ucdxfColour1.DataGrid, "Table.Name.INT", "Table.Contents.INT", demgr3.TheList))
                    {
                        Base.MessageBox.Show("No new records created");
                    }

                    break;

                // Appends the "DefaultColour" command list; false means no entry was new.
                case "UCDXFColour_buttonB20":
                    WindowsListEntityManager demgr4 = new WindowsListEntityManager();
                    demgr4.LoadCommandList("DefaultColour");
                    if (!this.colourTableManager.AppendUnique(this.ucdxfColour1.DataGrid, "Table.Name.INT", "Table.Contents.INT", demgr4.TheList))
                    {
                        Base.MessageBox.Show("Record already exists");
                    }

                    break;

                // Colour import: repaint, hide the menu, clear the selection, then FromFile with
                // false.
                case "UCDXFColour_buttonB30":
                    this.Refresh();
                    this.ColourTableContextMenuStrip.Visible = false;

                    this.ucdxfColour1.DataGrid.ClearSelection();
                    if (this.colourTableManager.FromFile(this.ucdxfColour1.DataGrid, false))
                    {
                        clipDirty = true;
                    }

                    break;

                // Colour export of the whole grid.
                case "UCDXFColour_buttonB40":
                    this.ColourTableContextMenuStrip.Visible = false;
                    this.Refresh();

                    this.colourTableManager.ToFile(this.ucdxfColour1.DataGrid);

                    break;

                // Text table: the CAD style from the annotation file filters the font list; if the
                // file does not load, an empty style is passed.
                case "UCDXFText_buttonB10":

                    string cadStyle = "";
                    AnnotationData ma = new AnnotationData();
                    if (ma.LoadAnnotationFile(this.Dac.GetMCFileName(MC_Constants.FileNameAnnotate)))
                    {
                        cadStyle = ma.CadStyle;
                    }

                    // Fonts come from the layer manager's "All" set for that style; only names not
                    // already in the grid are added.
                    WindowsListTextFontSelectionManager demgr = new WindowsListTextFontSelectionManager(this.Dac);
                    demgr.LoadList(this.Dac.LayerMng, "All", cadStyle);
                    if (!this.textTableManager.AppendUnique(this.ucdxfText1.DataGrid, "Table.Name", "Table.Contents.UC", demgr.TheList))
                    {
                        Base.MessageBox.Show("No new records created");
                    }

                    break;

                // Appends the "DefaultTextFont" command list; false means no entry was new.
                case "UCDXFText_buttonB20":
                    WindowsListEntityManager demgr2 = new WindowsListEntityManager();
                    demgr2.LoadCommandList("DefaultTextFont");
                    if (!this.textTableManager.AppendUnique(this.ucdxfText1.DataGrid, "Table.Name", "Table.Contents.UC", demgr2.TheList))
                    {
                        Base.MessageBox.Show("Record already exists");
                    }

                    break;

                // Text import: repaint, hide the menu, clear the selection, then FromFile with
                // false.
                case "UCDXFText_buttonB30":
                    this.Refresh();
                    this.TextTableContextMenuStrip.Visible = false;

                    this.ucdxfText1.DataGrid.ClearSelection();
                    if (this.textTableManager.FromFile(this.ucdxfText1.DataGrid, false))
                    {
                        clipDirty = true;
                    }

                    break;

                // Text export of the whole grid.
                case "UCDXFText_buttonB40":
                    this.TextTableContextMenuStrip.Visible = false;
                    this.Refresh();

                    this.textTableManager.ToFile(this.ucdxfText1.DataGrid);

                    break;

                #endregion Table Selection buttons

                #region Grid Context menu commands

                // Context menu commands act on the grid of currentPage only, since there is one
                // shared handler for all three menus.
                case "Table.SelectAll":
                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        this.ucdxfLayer1.DataGrid.SelectAll();
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        this.ucdxfColour1.DataGrid.SelectAll();
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        this.ucdxfText1.DataGrid.SelectAll();
                    }

                    break;

                // CopyData with true is the same call Delete uses, so Cut takes the selected rows
                // out as well as returning their text; the form is marked dirty only when
                // clipSpy_CopyData returns true.
                case "Table.Edit.Cut":
                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        clipData = this.layerTableManager.CopyData(this.ucdxfLayer1.DataGrid, true);
                        this.layerTableManager.LoadView(this.ucdxfLayer1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        clipData = this.colourTableManager.CopyData(this.ucdxfColour1.DataGrid, true);
                        this.colourTableManager.LoadView(this.ucdxfColour1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        clipData = this.textTableManager.CopyData(this.ucdxfText1.DataGrid, true);
                        this.textTableManager.LoadView(this.ucdxfText1.DataGrid, false, false);
                    }

                    if (this.clipSpy_CopyData(clipData))
                    {
                        this.SetDirty(true);
                    }

                    break;

                // CopyData with false leaves the table as it is, so Copy does not mark the form
                // dirty.
                case "Table.Edit.Copy":
                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        clipData = this.layerTableManager.CopyData(this.ucdxfLayer1.DataGrid, false);
                        this.layerTableManager.LoadView(this.ucdxfLayer1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        clipData = this.colourTableManager.CopyData(this.ucdxfColour1.DataGrid, false);
                        this.colourTableManager.LoadView(this.ucdxfColour1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        clipData = this.textTableManager.CopyData(this.ucdxfText1.DataGrid, false);
                        this.textTableManager.LoadView(this.ucdxfText1.DataGrid, false, false);
                    }

                    this.clipSpy_CopyData(clipData);

                    break;

                // Clipboard text is pasted into the current grid; PasteData's result decides
                // between the resource error message and marking the form dirty.
                case "Table.Edit.Paste":
                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        clipDirty = this.layerTableManager.PasteData(this.ucdxfLayer1.DataGrid, ClipSpy.GetClipString());
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        clipDirty = this.colourTableManager.PasteData(this.ucdxfColour1.DataGrid, ClipSpy.GetClipString());
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        clipDirty = this.textTableManager.PasteData(this.ucdxfText1.DataGrid, ClipSpy.GetClipString());
                    }

                    if (!clipDirty)
                    {
                        System.Windows.Forms.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Paste.02.Text"));
                    }
                    else
                    {
                        this.SetDirty(true);
                    }

                    break;

                // Rows are inserted into the current grid, and the form is always marked dirty
                // afterwards.
                case "Table.Edit.Insert":
                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        this.layerTableManager.InsertRows(this.ucdxfLayer1.DataGrid);
                        this.layerTableManager.LoadView(this.ucdxfLayer1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        this.colourTableManager.InsertRows(this.ucdxfColour1.DataGrid);
                        this.colourTableManager.LoadView(this.ucdxfColour1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        this.textTableManager.InsertRows(this.ucdxfText1.DataGrid);
                        this.textTableManager.LoadView(this.ucdxfText1.DataGrid, false, false);
                    }

                    this.SetDirty(true);

                    break;

                // Delete uses the same CopyData call as Cut but throws the text away, so the
                // clipboard is not changed.
                case "Table.Edit.Delete":
                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        this.layerTableManager.CopyData(this.ucdxfLayer1.DataGrid, true);
                        this.layerTableManager.LoadView(this.ucdxfLayer1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        this.colourTableManager.CopyData(this.ucdxfColour1.DataGrid, true);
                        this.colourTableManager.LoadView(this.ucdxfColour1.DataGrid, false, false);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        this.textTableManager.CopyData(this.ucdxfText1.DataGrid, true);
                        this.textTableManager.LoadView(this.ucdxfText1.DataGrid, false, false);
                    }

                    this.SetDirty(true);

                    break;

                // Repaints and hides the current page's menu before writing its grid to a file.
                case "Table.ToFile":
                    this.Refresh();

                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        this.LayerTableContextMenuStrip.Visible = false;
                        this.layerTableManager.ToFile(this.ucdxfLayer1.DataGrid);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        this.ColourTableContextMenuStrip.Visible = false;
                        this.colourTableManager.ToFile(this.ucdxfColour1.DataGrid);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        this.TextTableContextMenuStrip.Visible = false;
                        this.textTableManager.ToFile(this.ucdxfText1.DataGrid);
                    }

                    break;

                // Reads a file into the current grid; the form is marked dirty only when FromFile
                // returns true.
                case "Table.FromFile":
                    this.Refresh();

                    if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
                    {
                        this.LayerTableContextMenuStrip.Visible = false;
                        clipDirty = this.layerTableManager.FromFile(this.ucdxfLayer1.DataGrid);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
                    {
                        this.ColourTableContextMenuStrip.Visible = false;
                        clipDirty = this.colourTableManager.FromFile(this.ucdxfColour1.DataGrid);
                    }
                    else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
                    {
                        this.TextTableContextMenuStrip.Visible = false;
                        clipDirty = this.textTableManager.FromFile(this.ucdxfText1.DataGrid);
                    }

                    if (clipDirty)
                    {
                        this.SetDirty(true);
                    }

                    break;

                #endregion Grid Context menu commands
            }

            // After every command the current grid is checked again, so duplicate keys show up at
            // once; the result is not used here.
            this.EntryValidation();
            this.Dac.ViewRefresh();
            this.InternalFlag = false;
        }

        /// <summary>
        /// The set heading.
        /// </summary>
        public void SetHeading()
        {
            // The resource text is a format string with one placeholder for the profile name;
            // "default" stands in when the profiles are not loaded, and both forms are prefixed
            // with two spaces.
            string str = PDN_Resources.GetString("FrmEditDXFNames.FrmEditDXFNames.Text");
            if (this.profiles != null)
            {
                this.Text = "  " + string.Format(str, this.profiles.GetCurrentName(this.profiles.CurrentProfile));
            }
            else
            {
                this.Text = "  " + string.Format(str, "default");
            }
        }

        /// <summary>
        /// The get extra object data.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// The get extra object data.
        /// </returns>
        public override object GetExtraObjectData(string name)
        {
            // Hands out a page's table by name; the page must have been opened first, since its
            // manager is created only by its LoadPage method, and any other name returns null.
            if (name.StartsWith("Table.Data"))
            {
                switch (name)
                {
                    case "Table.Data.Layer.Table":
                        return this.layerTableManager.GetTableData();
                    case "Table.Data.Colour.Table":
                        return this.colourTableManager.GetTableData();
                    case "Table.Data.Text.Table":
                        return this.textTableManager.GetTableData();
                }
            }

            return null;
        }

        /// <summary>
        /// The button clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public void ButtonClicked(object sender, EventArgs e)
        {
            // Only objects of exactly type Button count, and the button's Name, such as
            // "UCDXFLayer_buttonB10", is the SetSwitch command.
            if (sender.GetType() == typeof(Button))
            {
                this.SetSwitch(((Button)sender).Name, false);
            }
        }

        /// <summary>
        /// The grid touched.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public void GridTouched(object sender, EventArgs e)
        {
            // Exact type checks: only a DataGridView sender with cell event arguments gets the
            // upper-case step.
            if (sender.GetType() == typeof(DataGridView) &&
                e.GetType() == typeof(DataGridViewCellEventArgs))
            {
                var grid = (DataGridView)sender;
                // Only columns whose name contains "UC" are upper-cased: the layer name and
                // contents columns and the text contents column, never the colour columns.
                if (grid.CurrentCell != null && grid.CurrentCell.OwningColumn.Name.Contains("UC"))
                {
                    if (!string.IsNullOrEmpty(grid.CurrentCell.Value.ToString()))
                    {
                        string ucString = grid.CurrentCell.Value.ToString().ToUpper();
                        // The value is written back only when it changes, so "Wall" becomes "WALL"
                        // while "WALL" is left as it is.
                        if (grid.CurrentCell.Value.ToString() != ucString)
                        {
                            grid.CurrentCell.Value = ucString;
                        }
                    }
                }
            }

            // Runs for every call, even when the sender or arguments did not match.
            this.SetDirty(true);
        }

        /// <summary>
        /// The data grid view_ key down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V and Ctrl+X run the same SetSwitch commands as the context menu.
            if (e.Control && (e.KeyCode == Keys.V))
            {
                this.SetSwitch("Table.Edit.Paste", false);
                return;
            }

            if (e.Control && (e.KeyCode == Keys.X))
            {
                this.SetSwitch("Table.Edit.Cut", false);
                return;
            }

            // Ctrl+C returns here without calling SetSwitch.
            if (e.Control && (e.KeyCode == Keys.C))
            {
                return;
            }

            // Ctrl+Z and Ctrl+Y only show the undo/redo message for tables.
            if (e.Control && (e.KeyCode == Keys.Z))
            {
                this.App.Show("mc.Error.UndoRedo.Table.Text");
                return;
            }

            if (e.Control && (e.KeyCode == Keys.Y))
            {
                this.App.Show("mc.Error.UndoRedo.Table.Text");
            }
        }

        /// <summary>
        /// The get current control.
        /// </summary>
        /// <param name="ix">
        /// The ix.
        /// </param>
        /// <returns>
        /// The get current control.
        /// </returns>
        public override Control GetCurrentControl(int ix)
        {
            // Finds which page's range holds ix, then asks that page's user control for its local
            // index ix - X + 1.
            Control ctrl = null;

            int loIndex = 0;
            int iCount = -1;
            // PageRanges is a SortedList, so pages are visited in key order and iCount ends as the
            // matching page's position.
            foreach (Point ix0fill in this.PageRanges.Values)
            {
                iCount++;
                if (ix >= ix0fill.X && ix <= ix0fill.Y)
                {
                    loIndex = ix0fill.X;
                    break;
                }
            }

            // For ix = 2, page 1 (2..2) matches, loIndex is 2, and ucdxfColour1 is asked for
            // control 1; if no range matches, the loop ends with iCount 2 and loIndex 0, so
            // ucdxfText1 gets ix + 1.
            if (iCount == 0)
            {
                ctrl = this.ucdxfLayer1.GetCurrentControl(ix - loIndex + 1);
            }
            else if (iCount == 1)
            {
                ctrl = this.ucdxfColour1.GetCurrentControl(ix - loIndex + 1);
            }
            else if (iCount == 2)
            {
                ctrl = this.ucdxfText1.GetCurrentControl(ix - loIndex + 1);
            }

            return ctrl;
        }

        /// <summary>
        /// The get field name.
        /// </summary>
        /// <param name="ix">
        /// The ix.
        /// </param>
        /// <returns>
        /// The get field name.
        /// </returns>
        public override string GetFieldName(int ix)
        {
            string functionString = string.Empty;

            if (ix == 1)
            {
                functionString = string.Empty;
            }

            return functionString;
        }

        /// <summary>
        /// The mc modal form_ text changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void MCModalForm_TextChanged(object sender, EventArgs e)
        {
            // Every text change clears the shown errors and marks the form dirty, including
            // changes made inside SetSwitch.
            this.ClearErrors();
            this.SetDirty(true);

            // Only outside SetSwitch is the tab recorded in PageKey and "<InputChangedN>" sent,
            // for example "<InputChanged1>" on the colour page.
            if (this.ControlCountEdit > 0 && !this.InternalFlag)
            {
                this.PageKey = this.tabControl1.SelectedIndex.ToString();
                this.SendMessage(
                    "<InputChanged" + this.PageKey + ">", 
                    this.tabControl1.SelectedIndex);
            }
        }

        /// <summary>
        /// The input changed send message.
        /// </summary>
        public override void InputChangedSendMessage()
        {
        }

        /// <summary>
        /// The set dirty.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public override void SetDirty(bool data)
        {
            // Apply is enabled exactly while the base class reports the input as dirty.
            base.SetDirty(data);
            this.buttonApply.Enabled = this.InputDirty;
        }

        /// <summary>
        /// The entry validation.
        /// </summary>
        /// <returns>
        /// The entry validation.
        /// </returns>
        public bool EntryValidation()
        {
            // Checks only the current page and starts as false, so a page value matching no branch
            // fails.
            bool validationValid = false;

            if (this.currentPage == FormEnums.EditDXFNamesFormPages.LayerPage)
            {
                // Valid when the layer name column has no duplicate key.
                validationValid = !this.layerTableManager.DuplicateKey(this.ucdxfLayer1.DataGrid, "Table.Name.UC");
            }
            else if (this.currentPage == FormEnums.EditDXFNamesFormPages.ColourPage)
            {
                // Do extra validation for Colour page
                validationValid = !this.colourTableManager.DuplicateKey(this.ucdxfColour1.DataGrid, "Table.Name.INT");

                // only continue if there is no error  so far
                if (validationValid)
                {
                    // The numeric check is part of the result only when no duplicate was found.
                    validationValid = this.colourTableManager.CheckNumericData(this.ucdxfColour1.DataGrid);
                }
                else
                {
                    // After a duplicate it still runs so its results are shown too, but the result
                    // stays false.
                    colourTableManager.CheckNumericData(this.ucdxfColour1.DataGrid);
                }
            }
            else if (this.currentPage == FormEnums.EditDXFNamesFormPages.TextPage)
            {
                // Valid when the text name column has no duplicate key.
                validationValid = !this.textTableManager.DuplicateKey(this.ucdxfText1.DataGrid, "Table.Name");
            }

            return validationValid;
        }

        /// <summary>
        /// The save data.
        /// </summary>
        public void SaveData()
        {
            // Only the current page is validated before writing.
            if (this.EntryValidation())
            {
                // The profiles are loaded fresh just before writing, and the tables are put into
                // that new instance.
                this.profiles = this.Dac.ProfileMng.LoadProfiles(true);
                var profile = this.profiles.GetProfile(this.profiles.CurrentProfile);

                // Only pages that were opened are replaced, so a table never shown keeps its
                // stored contents; the keys match the currentFunctionString values set in
                // StartPage.
                if (this.pageHit[(int)FormEnums.EditDXFNamesFormPages.LayerPage])
                {
                    var dt = this.layerTableManager.GetTableData();
                    profile.ReplaceDXFNames(dt, "LayerName");
                }

                if (this.pageHit[(int)FormEnums.EditDXFNamesFormPages.ColourPage])
                {
                    var dt = this.colourTableManager.GetTableData();
                    profile.ReplaceDXFNames(dt, "ColourName");
                }

                if (this.pageHit[(int)FormEnums.EditDXFNamesFormPages.TextPage])
                {
                    var dt = this.textTableManager.GetTableData();
                    profile.ReplaceDXFNames(dt, "TextName");
                }

                // All profiles are written back in one call, then the dirty flag is cleared, which
                // also disables Apply.
                this.Dac.ProfileMng.SaveProfiles(this.profiles);

                this.SetDirty(false);
                this.Refresh();
            }
        }

        /// <summary>
        /// The clear input fields.
        /// </summary>
        /// <param name="func">
        /// The func.
        /// </param>
        public override void ClearInputFields(int func)
        {
            // The base class gets the selected tab index along with the function code.
            base.ClearInputFields(func, this.tabControl1.SelectedIndex);
        }

        /// <summary>
        /// The button cancel_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // PageKey records the tab, the value MCModalForm_Load parses to choose the opening
            // page.
            this.PageKey = this.tabControl1.SelectedIndex.ToString();
            this.Final();
        }

        /// <summary>
        /// The button store_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void buttonStore_Click(object sender, EventArgs e)
        {
            // Invalid input on the current page keeps the form open with nothing stored.
            if (!this.EntryValidation())
            {
                return;
            }

            this.PageKey = this.tabControl1.SelectedIndex.ToString();

            this.Store();

            // The Store message is built as "<StoreN>" for the selected tab, for example
            // "<Store0>" on the layer page.
            string messageString = "<Store" + this.PageKey + ">";
            this.SendMessage(74, this.GetData(messageString, this.tabControl1.SelectedIndex), this.Dac.ControlID);
            // The form stays open when the store did not complete; SaveData validates again before
            // writing.
            if (!this.StoreComplete)
            {
                return;
            }

            this.SaveData();
            this.Final();
        }

        /// <summary>
        /// The button apply_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Apply follows the same steps as OK but leaves the form open.
            if (!this.EntryValidation())
            {
                return;
            }

            this.PageKey = this.tabControl1.SelectedIndex.ToString();

            this.Store();

            string messageString = "<Store" + this.PageKey + ">";
            this.SendMessage(74, this.GetData(messageString, this.tabControl1.SelectedIndex), this.Dac.ControlID);
            // The profiles are saved only when the store completed.
            if (this.StoreComplete)
            {
                this.SaveData();
            }
        }

        /// <summary>
        /// The tab control 1_ selecting.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // The dirty state is saved here and restored at the end, because building the target
            // page can mark the form dirty through its grid events.
            bool dirty = this.InputDirty;
            // Only a page that was built has a grid to check; a duplicate or other invalid entry
            // keeps the user on the current tab.
            if (this.pageHit[(int)this.currentPage])
            {
                e.Cancel = !this.EntryValidation();
            }

            if (!e.Cancel)
            {
                // Remaining errors counted by the form also block the switch.
                e.Cancel = this.errorCount > 0;
            }

            if (!e.Cancel)
            {
                // currentPage must change before StartPage, which builds and sets up whichever
                // page is current.
                this.currentPage = (FormEnums.EditDXFNamesFormPages)e.TabPageIndex;
                this.CancelButton = this.buttonCancel;
                this.StartPage();
                // Errors raised while building the new page cancel the switch.
                e.Cancel = this.errorCount > 0;
            }

            this.SetDirty(dirty);
        }

        /// <summary>
        /// The start page.
        /// </summary>
        private void StartPage()
        {
            // HelpTopic is what buttonHelp_Click passes to the help viewer.
            this.HelpTopic = this.helpTopics[(int)this.currentPage];

            // Profiles are loaded once and then shared by every page.
            if (this.profiles == null)
            {
                this.profiles = this.Dac.ProfileMng.LoadProfiles(true);
            }

            switch (this.currentPage)
            {
                case FormEnums.EditDXFNamesFormPages.LayerPage:
                    // With CancelButton cleared, the Escape key does not click buttonCancel while
                    // this page is shown.
                    this.CancelButton = null;
                    // Must be set before LoadPage0, since LoadTable0_Names reads it; SaveData uses
                    // the same name for this table.
                    this.currentFunctionString = "LayerName";
                    if (!this.pageHit[(int)this.currentPage])
                    {
                        this.LoadPage0(true);
                    }

                    break;
                case FormEnums.EditDXFNamesFormPages.ColourPage:
                    this.CancelButton = null;
                    // Set before LoadPage1 so LoadTable1_Names reads the colour table.
                    this.currentFunctionString = "ColourName";
                    if (!this.pageHit[(int)this.currentPage])
                    {
                        this.LoadPage1(true);
                    }

                    break;
 
                case FormEnums.EditDXFNamesFormPages.TextPage:
                    this.CancelButton = null;
                    // Set before LoadPage2 so LoadTable2_Names reads the text table.
                    this.currentFunctionString = "TextName";
                    if (!this.pageHit[(int)this.currentPage])
                    {
                        this.LoadPage2(true);
                    }

                    break;
            }
        }

        /// <summary>
        /// The tab control 1_ selected index changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refreshing the input can mark the form dirty, so the earlier state is put back
            // afterwards.
            bool dirty = this.InputDirty;
            this.RefreshInput();
            this.SetDirty(dirty);
        }

        /// <summary>
        /// The button help_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Opens the program's help file at the topic StartPage set for the current page.
            Base.Platform.ShowHelp(this, this.App.PgmSet.HelpFile, this.HelpTopic);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are released only on an explicit dispose, and base.Dispose runs last.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            if (disposing)
            {
                // Each manager exists only if its page was opened, hence the null checks.
                if (this.layerTableManager != null)
                {
                    this.layerTableManager.Dispose(disposing);
                }

                if (this.colourTableManager != null)
                {
                    this.colourTableManager.Dispose(disposing);
                }

                // The profiles exist only if some page was opened.
                if (this.profiles != null)
                {
                    this.profiles.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEditDXFNames));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonStore = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage0 = new System.Windows.Forms.TabPage();
            this.ucdxfLayer1 = new ControlLib.UCDXFLayer();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ucdxfColour1 = new ControlLib.UCDXFColour();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ucdxfText1 = new ControlLib.UCDXFText();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage0.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(360, 478);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(103, 32);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(249, 478);
            this.buttonStore.Margin = new System.Windows.Forms.Padding(4);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(103, 32);
            this.buttonStore.TabIndex = 0;
            this.buttonStore.Text = "OK";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.buttonStore_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage0);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(16, 15);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(671, 455);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            // 
            // tabPage0
            // 
            this.tabPage0.AutoScroll = true;
            this.tabPage0.Controls.Add(this.ucdxfLayer1);
            this.tabPage0.Location = new System.Drawing.Point(4, 25);
            this.tabPage0.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage0.Name = "tabPage0";
            this.tabPage0.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage0.Size = new System.Drawing.Size(663, 426);
            this.tabPage0.TabIndex = 5;
            this.tabPage0.Text = "tabPage6";
            this.tabPage0.UseVisualStyleBackColor = true;
            // 
            // ucdxfLayer1
            // 
            this.ucdxfLayer1.Location = new System.Drawing.Point(9, 8);
            this.ucdxfLayer1.Margin = new System.Windows.Forms.Padding(5);
            this.ucdxfLayer1.Name = "ucdxfLayer1";
            this.ucdxfLayer1.Size = new System.Drawing.Size(498, 325);
            this.ucdxfLayer1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.ucdxfColour1);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage1.Size = new System.Drawing.Size(663, 426);
            this.tabPage1.TabIndex = 6;
            this.tabPage1.Text = "tabPage7";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // ucdxfColour1
            // 
            this.ucdxfColour1.Location = new System.Drawing.Point(11, 10);
            this.ucdxfColour1.Margin = new System.Windows.Forms.Padding(5);
            this.ucdxfColour1.Name = "ucdxfColour1";
            this.ucdxfColour1.Size = new System.Drawing.Size(623, 405);
            this.ucdxfColour1.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.AutoScroll = true;
            this.tabPage2.Controls.Add(this.ucdxfText1);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage2.Size = new System.Drawing.Size(663, 426);
            this.tabPage2.TabIndex = 7;
            this.tabPage2.Text = "tabPage8";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // ucdxfText1
            // 
            this.ucdxfText1.Location = new System.Drawing.Point(11, 10);
            this.ucdxfText1.Margin = new System.Windows.Forms.Padding(5);
            this.ucdxfText1.Name = "ucdxfText1";
            this.ucdxfText1.Size = new System.Drawing.Size(623, 404);
            this.ucdxfText1.TabIndex = 0;
            // 
            // buttonApply
            // 
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Enabled = false;
            this.buttonApply.Location = new System.Drawing.Point(471, 478);
            this.buttonApply.Margin = new System.Windows.Forms.Padding(4);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(103, 32);
            this.buttonApply.TabIndex = 2;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonHelp.Location = new System.Drawing.Point(581, 478);
            this.buttonHelp.Margin = new System.Windows.Forms.Padding(4);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(103, 32);
            this.buttonHelp.TabIndex = 3;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // FrmEditDXFNames
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(704, 524);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmEditDXFNames";
            this.Text = "DXF Name Translation";
            this.tabControl1.ResumeLayout(false);
            this.tabPage0.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Fields

        /// <summary>
        /// The pages available.
        /// </summary>
        private const int PagesAvailable = 3;

        /// <summary>
        /// The current page.
        /// </summary>
        private ControlBase.FormEnums.EditDXFNamesFormPages currentPage;

        /// <summary>
        /// The table context menu strip.
        /// </summary>
        public ContextMenuStrip LayerTableContextMenuStrip;

        /// <summary>
        /// The colour table context menu strip.
        /// </summary>
        public ContextMenuStrip ColourTableContextMenuStrip;

        /// <summary>
        /// The text table context menu strip.
        /// </summary>
        public ContextMenuStrip TextTableContextMenuStrip;

        /// <summary>
        /// The help topics.
        /// </summary>
        private string[] helpTopics = new string[PagesAvailable];

        /// <summary>
        /// The page hit.
        /// </summary>
        private bool[] pageHit = new bool[PagesAvailable];

        /// <summary>
        /// The current function string.
        /// </summary>
        private string currentFunctionString = string.Empty; // default function string

        /// <summary>
        /// The table manager.
        /// </summary>
        private DataGridViewTableEntryManager layerTableManager;

        /// <summary>
        /// The table manager.
        /// </summary>
        private DataGridViewTableEntryManager colourTableManager;

        /// <summary>
        /// The table manager.
        /// </summary>
        private DataGridViewTableEntryManager textTableManager;

        /// <summary>
        /// The profiles.
        /// </summary>
        private OptionProfiles profiles;

        #endregion

        /// <summary>
        /// The components.
        /// </summary>
        private IContainer components;

        private Button buttonCancel;
        private Button buttonStore;
        /// <summary>
        /// SelectedIndex is cast straight to the page enum, so the tab pages must stay in layer,
        /// colour, text order.
        /// </summary>
        private TabControl tabControl1;
        private Button buttonApply;
        private Button buttonHelp;
        private TabPage tabPage0;
        private TabPage tabPage1;
        private TabPage tabPage2;
        /// <summary>
        /// Each DXF user control exposes DataGrid, ButtonClick, GridTouched and GetCurrentControl,
        /// which the LoadPage methods and GetCurrentControl use.
        /// </summary>
        private UCDXFLayer ucdxfLayer1;
        private UCDXFColour ucdxfColour1;
        private UCDXFText ucdxfText1;
    }
}
