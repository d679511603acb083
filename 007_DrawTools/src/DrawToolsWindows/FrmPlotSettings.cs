/*
 * A five-tab modal settings form for plotting (General, Terrain, Point, DXF, Annotation) that
 * edits 44 numbered input controls and talks to the drawing area only through messages. The
 * constructor maps each tab to a block of global control indices, and GetCurrentControl and
 * GetFieldName turn a global index back into a control or its caption through that map. On load,
 * list managers fill the font, point-attribute, symbol, colour and surface combo boxes while
 * InternalFlag mutes change messages; values saved earlier are then reselected. Button handlers
 * call Store, write extra values with SetExtras and send tagged WM_COPYDATA messages such as
 * "<Store2>" to Dac.ControlID; the form closes only when StoreComplete is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Base;
using File_MCD;
using Base.Images;
using DrawTools;
using ControlLib;
using ResourcesBase;

namespace DrawToolsWindows
{
    internal class FrmPlotSettings : MCModalForm
    {

        /// <summary>
        /// Each DXF colour combo box has its own manager, because SelectItem and GetSelectedKey are
        /// always called with the manager that loaded that combo box.
        /// </summary>
        private WindowsListColourSelectionManager listColour10;
        private WindowsListColourSelectionManager listColour20;
        private WindowsListColourSelectionManager listColour30;
        /// <summary>
        /// Both surface-type combo boxes on the Terrain tab get separate managers loaded with the
        /// same list, so each keeps its own selection.
        /// </summary>
        private WindowsListSurfaceTypesSelectionManager listSurfaceManager1;
        private WindowsListSurfaceTypesSelectionManager listSurfaceManager2;

        /// <summary>
        /// Fills the north point symbol box textBoxE32 and is reloaded each time
        /// SetExtraData("LoadSymbols") runs.
        /// </summary>
        private WindowsListSymbolSelectionManager listSelection1;
        private WindowsListPointAttributesDisplayManager listPointAttrs;
        private WindowsListFontSelectionManager listFonts1;
        private IContainer components;
        private Button buttonCancel;
        private Button buttonStore;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private GroupBox groupBoxA10;
        private TabPage tabPage3;
        private GroupBox groupBoxA20;
        private DelayTextBox textBoxA60;
        private Label labelA60;
        private DelayTextBox textBoxA40;
        private Label labelA40;
        private CheckBox checkBoxA50;
        private CheckBox checkBoxA30;
        private CheckBox checkBoxA20;
        private CheckBox checkBoxA10;
        private GroupBox groupBoxB10;
        private CheckBox checkBoxB10;
        private DelayTextBox textBoxB20;
        private CheckBox checkBoxB70;
        private DelayTextBox textBoxB60;
        private Label labelB60;
        private DelayTextBox textBoxB50;
        private Label labelB40;
        private CheckBox checkBoxB30;
        private GroupBox groupBoxC10;
        private CheckBox checkBoxC10;
        private GroupBox groupBoxC20;
        private CheckBox checkBoxC30;
        private CheckBox checkBoxC20;
        private CheckBox checkBoxC50;
        private CheckBox checkBoxC40;
        private GroupBox groupBoxB20;
        private TabPage tabPage4;
        private GroupBox groupBoxD10;
        private CheckBox checkBoxD10;
        private DelayTextBox textBoxD20;
        private Label labelD20;
        private DelayTextBox textBoxB80;
        private CheckBox checkBoxB08;
        private Button buttonNamesEdit;
        private GroupBox groupBoxC15;
        private ComboBox comboBoxColourC10;
        private Label labelC30;
        private Label labelC20;
        private Label labelC10;
        private ComboBox comboBoxColourC30;
        private ComboBox comboBoxColourC20;
        private DelayTextBox textBoxA42;
        private Label labelA42;
        /// <summary>
        /// Holds one colour, the north point plot colour, which moves in and out as a Win32 integer
        /// under the "Colors" key and is shown as the back colour of textBoxE34.
        /// </summary>
        public Color[] colours = new Color[1];


        private TabPage tabPage5;
        private GroupBox groupBoxE20;
        private CheckBox checkBoxE20;
        private GroupBox groupBoxE10;
        private DelayTextBox textBoxE10;
        private Label labelE10;
        private CheckBox checkBox1;
        private DelayTextBox delayTextBox1;
        private Label label1;

        /// <summary>
        /// Indexed by tabControl1.SelectedIndex, so the order of the entries must follow the tab
        /// order set in InitializeComponent (General first), the same order as PagesEnum.
        /// </summary>
        private string[] helpPages = { "A20FilePlotSettingsGen.htm", "A20FilePlotSettingsTer.htm", "A20FilePlotSettingsPoi.htm", "A20FilePlotSettingsDXF.htm", "A20FilePlotSettingsAno.htm" };
        private DelayTextBox textBoxA44;
        private Label labelA44;
        private Button buttonSave;
        private Button buttonLoad;
        private Button buttonSaveProfile;
        private GroupBox groupBoxAA10;
        private Label labelAA20;
        private RadioButton radioButtonAA10;
        private ComboBox comboBoxAA20;
        private ComboBox comboBoxAA30;
        private RadioButton radioButtonAA30;
        private RadioButton radioButtonAA20;
        private CheckBox checkBoxE24;
        private Button buttonAnnotationSettings;
        private CheckBox checkBoxE22;
        private CheckBox checkBoxE23;
        private CheckBox checkBoxE27;
        private CheckBox checkBoxE26;
        private Label labelB62;
        private ComboBox comboBoxB10;
        private Label labelB70;
        private ComboBox comboBoxB20;
        private DelayTextBox textBoxB84;
        private DelayTextBox textBoxB82;
        private Label labelB66;
        private Label labelB64;
        /// <summary>
        /// A Panel, not a PictureBox; it shows the arrangement preview as a zoomed background image
        /// and stays hidden until a "HitBitmap" array arrives.
        /// </summary>
        private Panel pictureBox1;
        private DelayTextBox textBoxB15;
        private GroupBox groupBoxE30;
        private Label labelE32;
        private CheckBox checkBoxE32;
        private CheckBox checkBoxE30;
        private Button buttonE34;
        private DelayTextBox textBoxE34;
        /// <summary>
        /// A symbol combo box whose list comes from listSelection1; typed text is forced to upper
        /// case after load.
        /// </summary>
        private SymbolComboBox textBoxE32;

        /// <summary>
        /// Matches the number of tabs, PagesEnum values and helpPages entries.
        /// </summary>
        private const int PagesAvailable = 5;

        /// <summary>
        /// The values are tab indices in display order: InitializeComponent adds tabPage5 (General)
        /// first, so index 0 is General even though its page field is numbered 5.
        /// </summary>
        public enum PagesEnum
        {
            GeneralPage = 0,
            TerrainPage = 1,
            PointPage = 2,
            DXFPage = 3,
            AnnotationPage = 4

        }

        /// <summary>
        /// Constructor. Assign main drawing area control.
        /// </summary>
        /// <param name="dac">Drawarea</param>
        public FrmPlotSettings(DrawAreaControl dac, string help) : base(dac, help)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Set after InitializeComponent because the designer code sets ShowInTaskbar to false;
            // setting it before would be overwritten.
            ShowInTaskbar = true;

            AllowToolsConfigureMenuButton = false;

            // 44 is the sum of the page ranges below: 10 + 13 + 14 + 5 + 2 = 44, the last global
            // index used by the Annotation tab.
            ControlCountEdit = ControlCountEditInitial = 44;

            // Each entry maps a tab index to a Point whose X and Y are the first and last global
            // control index on that tab, both inclusive; the lengths match the case counts in
            // GetCurrentControl, for example Point tab 24..37 is 14 indices and cases 1 to 14.
            PageRanges = new SortedList<int, object>();

            PageRanges.Add((int)PagesEnum.GeneralPage, new Point(1, 10));
            PageRanges.Add((int)PagesEnum.TerrainPage, new Point(11, 23));
            PageRanges.Add((int)PagesEnum.PointPage, new Point(24, 37));
            PageRanges.Add((int)PagesEnum.DXFPage, new Point(38, 42));
            PageRanges.Add((int)PagesEnum.AnnotationPage, new Point(43, 44));

            // The preview stays hidden until SetArrayData receives a "HitBitmap".
            pictureBox1.Visible = false;
        }

        /// <summary>
        /// Order matters here: lists are built before base.MCModalForm_Load, InternalFlag is raised
        /// while combo boxes are refilled so their change events send no "&lt;InputChanged…&gt;"
        /// messages, and RefreshInput runs only after the flag drops.
        /// </summary>
        public override void MCModalForm_Load(object sender, System.EventArgs e)
        {
            listFonts1 = new WindowsListFontSelectionManager(Dac);
            listFonts1.LoadList("");

            listFonts1.LoadListControl(comboBoxB10);

            listPointAttrs = new DrawToolsWindows.WindowsListPointAttributesDisplayManager(Dac);
            listPointAttrs.LoadList();
            // Sorting is off so the attribute entries keep the order the manager loads them in.
            comboBoxB20.Sorted = false;
            listPointAttrs.LoadListControl(comboBoxB20);


            listSelection1 = new WindowsListSymbolSelectionManager(Dac);
            // Goes through SetExtraData so that first load and later reloads share the code that
            // keeps the current symbol text.
            SetExtraData("LoadSymbols");

            textBoxE32.DropDownStyle = ComboBoxStyle.DropDown;

            InitializeHelperObjects();

            base.MCModalForm_Load(sender, e);

            // If PageKey is not a number, int.Parse throws, the empty catch swallows it and the
            // form stays on the General tab.
            int pageKey = 0;
            try
            {
                pageKey = int.Parse(PageKey);
                tabControl1.SelectedIndex = pageKey;
                // Only tab 0 is refreshed here; selecting another tab raises SelectedIndexChanged,
                // which refreshes that tab itself.
                if (pageKey == 0)
                {
                    RefreshInput();
                }
                // When comboBoxB20 has no items, setting index 0 throws and the catch ignores it,
                // leaving nothing selected.
                if (comboBoxB20.SelectedIndex == -1) comboBoxB20.SelectedIndex = 0;
            }
            catch { }

            AllowF5 = false;

            // Filling the controls on load must not count as a user edit.
            SetDirty(false);

            InternalFlag = true;

            string profileName = Dac.ProfileMng.GetCurrentProfileName();
            string Caption = PDN_Resources.GetString("FrmPlotSettings.FrmPlotSettings.Text");
            // The resource string is a format string whose {0} takes the current profile name; two
            // spaces are put in front of the result.
            Text = "  " + String.Format(Caption, profileName);



            listColour10 = new WindowsListColourSelectionManager(Dac);
            listColour10.LoadList(null);
            listColour10.LoadListControl(comboBoxColourC10);

            listColour20 = new WindowsListColourSelectionManager(Dac);
            listColour20.LoadList(null);
            listColour20.LoadListControl(comboBoxColourC20);

            listColour30 = new WindowsListColourSelectionManager(Dac);
            listColour30.LoadList(null);
            listColour30.LoadListControl(comboBoxColourC30);


            // Default colour keys used when no stored value exists; after int.Parse "02", "03" and
            // "04" select keys 2, 3 and 4.
            object tempcolor10 = "02";
            object tempcolor20 = "03";
            object tempcolor30 = "04";
            // The keys match those written by SetExtras, so a value saved by OK, Save or Save
            // Profile is picked up on the next load.
            if (ExtrasOverrideList.ContainsKey("C15ColourComboC10")) tempcolor10 = ExtrasOverrideList["C15ColourComboC10"];
            if (ExtrasOverrideList.ContainsKey("C15ColourComboC20")) tempcolor20 = ExtrasOverrideList["C15ColourComboC20"];
            if (ExtrasOverrideList.ContainsKey("C15ColourComboC30")) tempcolor30 = ExtrasOverrideList["C15ColourComboC30"];

            // Read before LoadListControl reloads these combo boxes, so the text the base load
            // placed in them can be reselected afterwards.
            string tempSurfaceType1 = comboBoxAA20.Text;
            string tempSurfaceType2 = comboBoxAA30.Text;

            listSurfaceManager1 = new WindowsListSurfaceTypesSelectionManager(Dac);
            listSurfaceManager1.LoadList();
            listSurfaceManager1.LoadListControl(comboBoxAA20);

            listSurfaceManager2 = new WindowsListSurfaceTypesSelectionManager(Dac);
            listSurfaceManager2.LoadList();
            listSurfaceManager2.LoadListControl(comboBoxAA30);


            // One try covers all five selections: if one colour value is not an integer,
            // FormatException skips every selection after it, including both surface types.
            try
            {
                listColour10.SelectItem(comboBoxColourC10, int.Parse(tempcolor10.ToString()));
                listColour20.SelectItem(comboBoxColourC20, int.Parse(tempcolor20.ToString()));
                listColour30.SelectItem(comboBoxColourC30, int.Parse(tempcolor30.ToString()));

                // The trailing 0 is passed to SelectItem together with the saved text.
                listSurfaceManager1.SelectItem(comboBoxAA20, tempSurfaceType1, 0);
                listSurfaceManager2.SelectItem(comboBoxAA30, tempSurfaceType2, 0);
            }
            catch (Exception) { }



            // Makes sure one of the three radio buttons is checked when no stored value checked
            // any of them.
            if (!radioButtonAA10.Checked && !radioButtonAA20.Checked && !radioButtonAA30.Checked)
            {
                radioButtonAA10.Checked = true;                
            }



            // In school-menu mode the DXF colour combo boxes, the terrain groups, the plot
            // settings group, the name translation group and Save Profile are all disabled,
            // leaving those values read-only.
            if (App.PgmSet.GetGeneralSettings.SchoolMenu)
            {
                disableControl(comboBoxColourC10);
                disableControl(comboBoxColourC20);
                disableControl(comboBoxColourC30);
                disableControl(groupBoxAA10);
                disableControl(groupBoxA10);
                disableControl(groupBoxA20);
                disableControl(groupBoxE10);
                disableControl(buttonSaveProfile);
                disableControl(groupBoxC20);
            }

            textBoxE32.UpperCase = true;

            InternalFlag = false;

            RefreshInput();
        }


        /// <summary>
        /// Hands the base class the OK button's position together with the value 1.
        /// </summary>
        public override System.Drawing.Point GetButtonStoreLocation()
        {
            return GetButtonStoreLocation(1, buttonStore.Location);
        }

        /// <summary>
        /// Each numeric text box goes through App.PgmSet.GetInputDefault with its current text, two
        /// numeric limits, a default and a value kind; for example every "PaperDistance" field
        /// except textBoxA40 uses 0.005, 100 and 2.50, while textBoxA40 uses 0.005, 1000 and 30.00.
        /// </summary>
        public override void SetDefaults(bool forceDefaultValues)
        {

            textBoxA40.Text = App.PgmSet.GetInputDefault(textBoxA40.Text, 0.005, 1000, 30.00, "PaperDistance");
            textBoxA42.Text = App.PgmSet.GetInputDefault(textBoxA42.Text, 0.000, 8, 2.000, "Integer");
            textBoxA44.Text = App.PgmSet.GetInputDefault(textBoxA44.Text, 0.005, 100, 2.50, "PaperDistance");
            textBoxA60.Text = App.PgmSet.GetInputDefault(textBoxA60.Text, 0.000, 100, 1.000, "Number");

            textBoxB20.Text = App.PgmSet.GetInputDefault(textBoxB20.Text, 0.005, 100, 2.50, "PaperDistance");
            textBoxB50.Text = App.PgmSet.GetInputDefault(textBoxB50.Text, 0.005, 100, 2.50, "PaperDistance");
            textBoxB60.Text = App.PgmSet.GetInputDefault(textBoxB60.Text, 0.000, 8, 2.000, "Integer");
            textBoxB80.Text = App.PgmSet.GetInputDefault(textBoxB80.Text, 0.005, 100, 2.50, "PaperDistance");

            textBoxD20.Text = App.PgmSet.GetInputDefault(textBoxD20.Text, 0.005, 100, 2.50, "PaperDistance");
        }


        /// <summary>
        /// "Colors" returns the north point colour as a Win32 colour integer; SetExtraData(string,
        /// object) with the same key reads it back, so the two calls round-trip the colour.
        /// </summary>
        public override object GetExtraObjectData(string func)
        {
            if (func == "Colors")
            {
                return ColorTranslator.ToWin32(colours[0]);
            }
            else
            {
                return base.GetExtraObjectData(func);
            }
        }

        public override void SetExtraData(string func)
        {
           if (func == "LoadSymbols")
            {
                // The current symbol text is saved first because rebinding the list to textBoxE32
                // can replace its text; it is put back afterwards.
                string prevSymbol = textBoxE32.Text;
                
                // Two loads with different argument sets build one list that is then bound to the
                // combo box.
                listSelection1.LoadList(MC_Constants.SymbolType.Symbol, "", 1, true, true);
                listSelection1.LoadList(MC_Constants.SymbolType.Symbol, "", 2, true, false, true);

                listSelection1.LoadListControl(textBoxE32);


                textBoxE32.Text = prevSymbol;

            }
            else
            {
                base.SetExtraData(func);
            }
        }

        /// <summary>
        /// For "HitBitmap" the old preview image is disposed before it is replaced, which releases
        /// the bitmap's resources at once instead of waiting for garbage collection.
        /// </summary>
        public override void SetArrayData(string func, ArrayList data)
        {
            if (func == "HitBitmap")
            {
                pictureBox1.Visible = true;
                pictureBox1.BackColor = Color.WhiteSmoke;

                if (pictureBox1.BackgroundImage != null)
                {
                    pictureBox1.BackgroundImage.Dispose();
                    pictureBox1.BackgroundImage = null;
                }

                // Null entries and non-bitmap objects are skipped; with several BitmapObjects the
                // last one wins, and with none the panel is shown empty in WhiteSmoke.
                foreach (object newDrawObject in data)
                {
                    if (newDrawObject != null)
                    {
                        if (newDrawObject is BitmapObject)
                        {
                            BitmapObject newBitmapObject = (BitmapObject)newDrawObject;
                            pictureBox1.BackgroundImage = (Bitmap)newBitmapObject.GetBitmap();
                            pictureBox1.Visible = true;

                        }
                    }
                }

                // Invalidate marks the panel for repaint and Refresh repaints it at once, so the
                // new preview appears before control goes back to the message loop.
                this.pictureBox1.Invalidate();
                this.pictureBox1.Refresh();
            }
            else
            {
                base.SetArrayData(func, data);
            }
        }



        public override void SetExtraData(string func, object data)
        {
            if (func == "Colors")
            {
                // The incoming data must be a boxed int, because the cast throws for any other
                // type; the colour is also shown as the back colour of textBoxE34.
                colours[0] = ColorTranslator.FromWin32((int)data);
                textBoxE34.BackColor = colours[0];

            }
            else
            {
                base.SetExtraData(func, data);
            }
        }

        /// <summary>
        /// Turns a global control index into a control: GetControlPageOffset fills pageKey and
        /// returns the index within that page, and the nested switch picks the control. Local
        /// indices with no case, or a page key outside PagesEnum, give null.
        /// </summary>
        public override System.Windows.Forms.Control GetCurrentControl(int ix)
        {
            System.Windows.Forms.Control ctrl = null;

            int pageKey = -1;
            int controlIndex = GetControlPageOffset(ref pageKey, ix);
            switch ((PagesEnum)pageKey)
            {
                case PagesEnum.GeneralPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: ctrl = textBoxE10; break;
                            case 2: ctrl = checkBoxE20; break;
                            case 3: ctrl = checkBoxE22; break;
                            case 4: ctrl = checkBoxE23; break;
                            case 5: ctrl = checkBoxE24; break;
                            case 6: ctrl = checkBoxE26; break;
                            case 7: ctrl = checkBoxE27; break;
                            case 8: ctrl = checkBoxE30; break;
                            case 9: ctrl = checkBoxE32; break;
                            case 10: ctrl = textBoxE32; break;
                            default: break;
                        }
                        break;
                    }
                case PagesEnum.TerrainPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: ctrl = radioButtonAA10; break;
                            case 2: ctrl = radioButtonAA20; break;
                            case 3: ctrl = radioButtonAA30; break;
                            case 4: ctrl = comboBoxAA20; break;
                            case 5: ctrl = comboBoxAA30; break;
                            case 6: ctrl = checkBoxA10; break;
                            case 7: ctrl = checkBoxA20; break;
                            case 8: ctrl = checkBoxA30; break;
                            case 9: ctrl = textBoxA40; break;
                            case 10: ctrl = textBoxA42; break;
                            case 11: ctrl = textBoxA44; break;
                            case 12: ctrl = checkBoxA50; break;
                            case 13: ctrl = textBoxA60; break;

                            default: break;
                        }
                        break;
                    }
                case PagesEnum.PointPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: ctrl = checkBoxB08; break;
                            case 2: ctrl = textBoxB15; break;
                            case 3: ctrl = checkBoxB10; break;
                            case 4: ctrl = textBoxB20; break;
                            case 5: ctrl = checkBoxB30; break;
                            case 6: ctrl = textBoxB50; break;
                            case 7: ctrl = textBoxB60; break;
                            case 8: ctrl = checkBoxB70; break;
                            case 9: ctrl = textBoxB80; break;
                            case 10: ctrl = comboBoxB10; break;
                            case 11: ctrl = textBoxB82; break;
                            case 12: ctrl = textBoxB84; break;
                            case 13: ctrl = comboBoxB20; break;
                            case 14: ctrl = pictureBox1; break;
                            default: break;
                        }
                        break;
                    }
                case PagesEnum.DXFPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: ctrl = checkBoxC10; break;
                            case 2: ctrl = checkBoxC20; break;
                            case 3: ctrl = checkBoxC30; break;
                            case 4: ctrl = checkBoxC40; break;
                            case 5: ctrl = checkBoxC50; break;

                            default: break;
                        }
                        break;
                    }
                case PagesEnum.AnnotationPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: ctrl = checkBoxD10; break;
                            case 2: ctrl = textBoxD20; break;
                            default: break;
                        }
                        break;
                    }


            }

            return ctrl;
        }

        /// <summary>
        /// Uses the same page and offset lookup as GetCurrentControl but returns a caption, taken
        /// from a label, check box, radio button or group box; indices with no case give an empty
        /// string.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            string fieldName = "";

            int pageKey = -1;
            int controlIndex = GetControlPageOffset(ref pageKey, ix);
            switch ((PagesEnum)pageKey)
            {
                case PagesEnum.GeneralPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: fieldName = labelE10.Text; break;
                            case 2: fieldName = checkBoxE20.Text; break;
                            case 3: fieldName = checkBoxE22.Text; break;
                            case 4: fieldName = checkBoxE23.Text; break;
                            case 5: fieldName = checkBoxE24.Text; break;
                            case 6: fieldName = checkBoxE26.Text; break;
                            case 7: fieldName = checkBoxE27.Text; break;
                            case 8: fieldName = checkBoxE30.Text; break;
                            case 9: fieldName = checkBoxE32.Text; break;
                            case 10: fieldName = labelE32.Text; break;
                            default: break;
                        }
                        break;
                    }
                case PagesEnum.TerrainPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: fieldName = radioButtonAA10.Text; break;
                            case 2: fieldName = radioButtonAA10.Text; break;
                            case 3: fieldName = radioButtonAA10.Text; break;
                            case 4: fieldName = labelAA20.Text; break;
                            case 5: fieldName = labelAA20.Text; break;
                            case 6: fieldName = checkBoxA10.Text; break;
                            case 7: fieldName = checkBoxA20.Text; break;
                            case 8: fieldName = checkBoxA30.Text; break;
                            case 9: fieldName = labelA40.Text; break;
                            case 10: fieldName = labelA42.Text; break;
                            case 11: fieldName = labelA44.Text; break;
                            case 12: fieldName = checkBoxA50.Text; break;
                            case 13: fieldName = labelA60.Text; break;
                            default: break;
                        }
                        break;
                    }
                case PagesEnum.PointPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: fieldName = checkBoxB08.Text; break;
                            case 2: fieldName = checkBoxB10.Text; break;
                            case 3: fieldName = labelB40.Text; break;
                            case 4: fieldName = checkBoxB30.Text; break;
                            case 5: fieldName = labelB40.Text; break;
                            case 6: fieldName = labelB60.Text; break;
                            case 7: fieldName = checkBoxB70.Text; break;
                            case 8: fieldName = labelB40.Text; break;
                            case 9: fieldName = labelB62.Text; break;
                            case 10: fieldName = labelB64.Text; break;
                            case 11: fieldName = labelB66.Text; break;
                            case 12: fieldName = groupBoxB20.Text;break;
                            default: break;
                        }
                        break;
                    }
                case PagesEnum.DXFPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: fieldName = checkBoxC10.Text; break;
                            case 2: fieldName = checkBoxC20.Text; break;
                            case 3: fieldName = checkBoxC30.Text; break;
                            case 4: fieldName = checkBoxC40.Text; break;
                            case 5: fieldName = checkBoxC50.Text; break;
                            default: break;
                        }
                        break;
                    }
                case PagesEnum.AnnotationPage:
                    {
                        switch (controlIndex)
                        {
                            case 1: fieldName = checkBoxD10.Text; break;
                            case 2: fieldName = labelD20.Text; break;
                            default: break;
                        }
                        break;
                    }
            }

            return fieldName;
        }


        /// <summary>
        /// Errors are cleared on every change, but a message goes out only after load has finished
        /// (InternalFlag false) and only when the form has edit controls. The tag carries the tab
        /// index, for example "&lt;InputChanged2&gt;" from the Point tab.
        /// </summary>
        protected override void MCModalForm_TextChanged(object sender, EventArgs e)
        {
            ClearErrors();
            if ((ControlCountEdit > 0 && !InternalFlag))
            {
                PageKey = tabControl1.SelectedIndex.ToString();

                SendMessage("<InputChanged" + PageKey + ">", tabControl1.SelectedIndex);

            }
        }


        public override void ClearInputFields(int func)
        {
            // Clears only the fields of the tab currently shown.
            base.ClearInputFields(func, tabControl1.SelectedIndex);
        }


        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // PageKey is recorded before Final so that the next load reopens on this tab.
            PageKey = tabControl1.SelectedIndex.ToString();
            Final();
        }

        /// <summary>
        /// Store runs first, then SetExtras adds the colour keys and surface texts that are not
        /// part of the numbered controls, and then "&lt;Store" plus the tab index goes to the
        /// drawing area. The form closes only when StoreComplete is true, otherwise it stays open
        /// with its input.
        /// </summary>
        private void buttonStore_Click(object sender, EventArgs e)
        {
            PageKey = tabControl1.SelectedIndex.ToString();
            Store();

            SetExtras();
            {
                string message = "<Store" + PageKey + ">";
                SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(message, tabControl1.SelectedIndex), Dac.ControlID);
                if (StoreComplete)
                {
                    Final();
                }
            }
        }

        /// <summary>
        /// User tries to select an other tab. Check input first and exit of there are Errors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // A tab change is refused while any input error is counted, so the user must fix or
            // clear the current tab first.
            e.Cancel = (errorCount > 0);
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // RefreshInput can change the dirty flag; the flag from before is put back so
            // switching tabs alone neither marks the input as changed nor clears a pending change.
            bool dirty = InputDirty;
            RefreshInput();
            if (dirty != InputDirty)
            {
                SetDirty(dirty);
            }

            HelpTopic = helpPages[tabControl1.SelectedIndex];
        }

        private void button1_Click(object sender, EventArgs e)
        {
            jumpToNewForm("<StartEditDXFNames>");
        }

        private void buttonAnnoSettings_Click(object sender, EventArgs e)
        {
            jumpToNewForm("<StartAnnoSettingsFromPlotSettings>");
        }

        /// <summary>
        /// Shared by the DXF name edit and annotation settings buttons. Unsaved input asks
        /// Yes/No/Cancel: Yes sends the store message, No drops the changes and sets StoreComplete,
        /// Cancel clears StoreComplete so the form stays open. When StoreComplete is true, the form
        /// is finalized and hidden, and then the target message asks the drawing area to open the
        /// other form.
        /// </summary>
        private void jumpToNewForm(string target)
        {
            PageKey = tabControl1.SelectedIndex.ToString();
            Store();

            string message = "";

            if (InputDirty)
            {
                Base.Messages.MessageResult result = (Base.Messages.MessageResult)Base.MessageBox.AskYesNoCancel(PDN_Resources.GetString("Frm.Dirty.Prompt.Text"));
                if (result == Base.Messages.MessageResult.Yes)
                {
                    // Here StoreComplete is left unchanged, so whether the jump goes ahead depends
                    // on its value after the store message has been handled.
                    SetExtras();
                    message = "<Store" + PageKey + ">";
                    SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(message, tabControl1.SelectedIndex), Dac.ControlID);
                }
                else if (result == Base.Messages.MessageResult.Cancel)
                {
                    StoreComplete = false;
                }
                else
                {
                    StoreComplete = true;
                }
            }
            else
            {
                StoreComplete = true;
            }

            if (StoreComplete)
            {
                Final();

                this.Visible = false;
                SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(target, tabControl1.SelectedIndex), Dac.ControlID);
            }

        }

        /// <summary>
        /// Writes the extra values first so the profile save sees the current colours and surface
        /// types; the tag uses the stored PageKey, not the tab shown.
        /// </summary>
        private void buttonSaveProfile_Click(object sender, EventArgs e)
        {
            SetExtras();
            string message = "<SaveProfile" + PageKey + ">";
            SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(message, tabControl1.SelectedIndex), Dac.ControlID);
        }

        /// <summary>
        /// Store and Final run before the form is hidden, so the current input is kept before the
        /// drawing area is asked to start loading named plot settings.
        /// </summary>
        private void buttonLoad_Click(object sender, EventArgs e)
        {
            Store();
            Final();

            this.Visible = false;
            string message = "<StartLoadPlotSettingsName>";
            SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(message, tabControl1.SelectedIndex), Dac.ControlID);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SetExtras();
            string message = "<SavePlotProfile" + PageKey + ">";
            SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(message, tabControl1.SelectedIndex), Dac.ControlID);
        }


        /// <summary>
        /// The keys written here for the DXF colours are the ones MCModalForm_Load looks up in
        /// ExtrasOverrideList; the colours are saved as list keys, the surface types as combo box
        /// text.
        /// </summary>
        private void SetExtras()
        {
            ucFormMng.addExtra("C15ColourComboC10", listColour10.GetSelectedKey(comboBoxColourC10).ToString());
            ucFormMng.addExtra("C15ColourComboC20", listColour20.GetSelectedKey(comboBoxColourC20).ToString());
            ucFormMng.addExtra("C15ColourComboC30", listColour30.GetSelectedKey(comboBoxColourC30).ToString());
            ucFormMng.addExtra("comboBoxAA20", comboBoxAA20.Text);
            ucFormMng.addExtra("comboBoxAA30", comboBoxAA30.Text);
        }



        /// <summary>
        /// The dialog starts on the current colour, and colours[0] and the swatch change only when
        /// the user confirms with OK and picks a different colour.
        /// </summary>
        private void buttonE34_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            cd.Color = colours[0];

            if (cd.ShowDialog() == DialogResult.OK)
            {
                if (colours[0] != cd.Color)
                {
                    colours[0] = cd.Color;
                    textBoxE34.BackColor = colours[0];
                }

            }
        }


        /// <summary>
        /// Releases the designer components before the base form is disposed.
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
        /// Designer layout code. The tab order set here (General, Terrain, Point, DXF, Annotation)
        /// is what PagesEnum, PageRanges and helpPages depend on. buttonLoad, buttonNamesEdit and
        /// buttonAnnotationSettings carry DialogResult.Cancel like the Cancel button, so clicking
        /// them also sets the form's DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPlotSettings));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonStore = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.groupBoxE20 = new System.Windows.Forms.GroupBox();
            this.checkBoxE27 = new System.Windows.Forms.CheckBox();
            this.checkBoxE26 = new System.Windows.Forms.CheckBox();
            this.checkBoxE23 = new System.Windows.Forms.CheckBox();
            this.checkBoxE22 = new System.Windows.Forms.CheckBox();
            this.checkBoxE24 = new System.Windows.Forms.CheckBox();
            this.checkBoxE20 = new System.Windows.Forms.CheckBox();
            this.groupBoxE10 = new System.Windows.Forms.GroupBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.textBoxE10 = new ControlLib.DelayTextBox();
            this.labelE10 = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBoxAA10 = new System.Windows.Forms.GroupBox();
            this.radioButtonAA30 = new System.Windows.Forms.RadioButton();
            this.radioButtonAA20 = new System.Windows.Forms.RadioButton();
            this.comboBoxAA30 = new System.Windows.Forms.ComboBox();
            this.labelAA20 = new System.Windows.Forms.Label();
            this.radioButtonAA10 = new System.Windows.Forms.RadioButton();
            this.comboBoxAA20 = new System.Windows.Forms.ComboBox();
            this.groupBoxA20 = new System.Windows.Forms.GroupBox();
            this.checkBoxA50 = new System.Windows.Forms.CheckBox();
            this.textBoxA60 = new ControlLib.DelayTextBox();
            this.labelA60 = new System.Windows.Forms.Label();
            this.groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.textBoxA44 = new ControlLib.DelayTextBox();
            this.labelA44 = new System.Windows.Forms.Label();
            this.textBoxA42 = new ControlLib.DelayTextBox();
            this.labelA42 = new System.Windows.Forms.Label();
            this.checkBoxA30 = new System.Windows.Forms.CheckBox();
            this.checkBoxA20 = new System.Windows.Forms.CheckBox();
            this.checkBoxA10 = new System.Windows.Forms.CheckBox();
            this.textBoxA40 = new ControlLib.DelayTextBox();
            this.labelA40 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBoxB10 = new System.Windows.Forms.GroupBox();
            this.textBoxB15 = new ControlLib.DelayTextBox();
            this.textBoxB84 = new ControlLib.DelayTextBox();
            this.textBoxB82 = new ControlLib.DelayTextBox();
            this.labelB66 = new System.Windows.Forms.Label();
            this.labelB64 = new System.Windows.Forms.Label();
            this.labelB62 = new System.Windows.Forms.Label();
            this.comboBoxB10 = new System.Windows.Forms.ComboBox();
            this.textBoxB80 = new ControlLib.DelayTextBox();
            this.checkBoxB70 = new System.Windows.Forms.CheckBox();
            this.checkBoxB08 = new System.Windows.Forms.CheckBox();
            this.checkBoxB30 = new System.Windows.Forms.CheckBox();
            this.checkBoxB10 = new System.Windows.Forms.CheckBox();
            this.textBoxB60 = new ControlLib.DelayTextBox();
            this.textBoxB20 = new ControlLib.DelayTextBox();
            this.textBoxB50 = new ControlLib.DelayTextBox();
            this.labelB60 = new System.Windows.Forms.Label();
            this.labelB40 = new System.Windows.Forms.Label();
            this.groupBoxB20 = new System.Windows.Forms.GroupBox();
            this.labelB70 = new System.Windows.Forms.Label();
            this.comboBoxB20 = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.Panel();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBoxC15 = new System.Windows.Forms.GroupBox();
            this.comboBoxColourC30 = new System.Windows.Forms.ComboBox();
            this.comboBoxColourC20 = new System.Windows.Forms.ComboBox();
            this.comboBoxColourC10 = new System.Windows.Forms.ComboBox();
            this.labelC30 = new System.Windows.Forms.Label();
            this.labelC20 = new System.Windows.Forms.Label();
            this.labelC10 = new System.Windows.Forms.Label();
            this.groupBoxC20 = new System.Windows.Forms.GroupBox();
            this.buttonNamesEdit = new System.Windows.Forms.Button();
            this.checkBoxC50 = new System.Windows.Forms.CheckBox();
            this.checkBoxC40 = new System.Windows.Forms.CheckBox();
            this.checkBoxC30 = new System.Windows.Forms.CheckBox();
            this.groupBoxC10 = new System.Windows.Forms.GroupBox();
            this.checkBoxC20 = new System.Windows.Forms.CheckBox();
            this.checkBoxC10 = new System.Windows.Forms.CheckBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.groupBoxD10 = new System.Windows.Forms.GroupBox();
            this.buttonAnnotationSettings = new System.Windows.Forms.Button();
            this.checkBoxD10 = new System.Windows.Forms.CheckBox();
            this.textBoxD20 = new ControlLib.DelayTextBox();
            this.labelD20 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.delayTextBox1 = new ControlLib.DelayTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonSaveProfile = new System.Windows.Forms.Button();
            this.groupBoxE30 = new System.Windows.Forms.GroupBox();
            this.checkBoxE30 = new System.Windows.Forms.CheckBox();
            this.checkBoxE32 = new System.Windows.Forms.CheckBox();
            this.labelE32 = new System.Windows.Forms.Label();
            this.textBoxE32 = new ControlLib.SymbolComboBox();
            this.buttonE34 = new System.Windows.Forms.Button();
            this.textBoxE34 = new ControlLib.DelayTextBox();
            this.tabControl1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.groupBoxE20.SuspendLayout();
            this.groupBoxE10.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBoxAA10.SuspendLayout();
            this.groupBoxA20.SuspendLayout();
            this.groupBoxA10.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBoxB10.SuspendLayout();
            this.groupBoxB20.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBoxC15.SuspendLayout();
            this.groupBoxC20.SuspendLayout();
            this.groupBoxC10.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBoxD10.SuspendLayout();
            this.groupBoxE30.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(234, 358);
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
            this.buttonStore.Location = new System.Drawing.Point(151, 358);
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
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(298, 340);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.groupBoxE30);
            this.tabPage5.Controls.Add(this.groupBoxE20);
            this.tabPage5.Controls.Add(this.groupBoxE10);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(290, 314);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "General";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // groupBoxE20
            // 
            this.groupBoxE20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxE20.Controls.Add(this.checkBoxE27);
            this.groupBoxE20.Controls.Add(this.checkBoxE26);
            this.groupBoxE20.Controls.Add(this.checkBoxE23);
            this.groupBoxE20.Controls.Add(this.checkBoxE22);
            this.groupBoxE20.Controls.Add(this.checkBoxE24);
            this.groupBoxE20.Controls.Add(this.checkBoxE20);
            this.groupBoxE20.Location = new System.Drawing.Point(6, 86);
            this.groupBoxE20.Name = "groupBoxE20";
            this.groupBoxE20.Size = new System.Drawing.Size(278, 108);
            this.groupBoxE20.TabIndex = 1;
            this.groupBoxE20.TabStop = false;
            this.groupBoxE20.Text = "Display";
            // 
            // checkBoxE27
            // 
            this.checkBoxE27.AutoSize = true;
            this.checkBoxE27.Location = new System.Drawing.Point(142, 82);
            this.checkBoxE27.Name = "checkBoxE27";
            this.checkBoxE27.Size = new System.Drawing.Size(80, 17);
            this.checkBoxE27.TabIndex = 5;
            this.checkBoxE27.Text = "checkBox3";
            this.checkBoxE27.UseVisualStyleBackColor = true;
            // 
            // checkBoxE26
            // 
            this.checkBoxE26.AutoSize = true;
            this.checkBoxE26.Location = new System.Drawing.Point(11, 82);
            this.checkBoxE26.Name = "checkBoxE26";
            this.checkBoxE26.Size = new System.Drawing.Size(80, 17);
            this.checkBoxE26.TabIndex = 4;
            this.checkBoxE26.Text = "checkBox2";
            this.checkBoxE26.UseVisualStyleBackColor = true;
            // 
            // checkBoxE23
            // 
            this.checkBoxE23.AutoSize = true;
            this.checkBoxE23.Location = new System.Drawing.Point(142, 40);
            this.checkBoxE23.Name = "checkBoxE23";
            this.checkBoxE23.Size = new System.Drawing.Size(93, 17);
            this.checkBoxE23.TabIndex = 2;
            this.checkBoxE23.Text = "checkBoxE23";
            this.checkBoxE23.UseVisualStyleBackColor = true;
            // 
            // checkBoxE22
            // 
            this.checkBoxE22.AutoSize = true;
            this.checkBoxE22.Location = new System.Drawing.Point(11, 40);
            this.checkBoxE22.Name = "checkBoxE22";
            this.checkBoxE22.Size = new System.Drawing.Size(80, 17);
            this.checkBoxE22.TabIndex = 1;
            this.checkBoxE22.Text = "checkBox1";
            this.checkBoxE22.UseVisualStyleBackColor = true;
            // 
            // checkBoxE24
            // 
            this.checkBoxE24.AutoSize = true;
            this.checkBoxE24.Location = new System.Drawing.Point(11, 61);
            this.checkBoxE24.Name = "checkBoxE24";
            this.checkBoxE24.Size = new System.Drawing.Size(93, 17);
            this.checkBoxE24.TabIndex = 3;
            this.checkBoxE24.Text = "checkBoxE24";
            this.checkBoxE24.UseVisualStyleBackColor = true;
            // 
            // checkBoxE20
            // 
            this.checkBoxE20.AutoSize = true;
            this.checkBoxE20.Location = new System.Drawing.Point(11, 19);
            this.checkBoxE20.Name = "checkBoxE20";
            this.checkBoxE20.Size = new System.Drawing.Size(80, 17);
            this.checkBoxE20.TabIndex = 0;
            this.checkBoxE20.Text = "checkBox1";
            this.checkBoxE20.UseVisualStyleBackColor = true;
            // 
            // groupBoxE10
            // 
            this.groupBoxE10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxE10.Controls.Add(this.buttonSave);
            this.groupBoxE10.Controls.Add(this.buttonLoad);
            this.groupBoxE10.Controls.Add(this.textBoxE10);
            this.groupBoxE10.Controls.Add(this.labelE10);
            this.groupBoxE10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxE10.Name = "groupBoxE10";
            this.groupBoxE10.Size = new System.Drawing.Size(278, 78);
            this.groupBoxE10.TabIndex = 0;
            this.groupBoxE10.TabStop = false;
            this.groupBoxE10.Text = "Plot Settings";
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(81, 48);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(66, 24);
            this.buttonSave.TabIndex = 4;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonLoad
            // 
            this.buttonLoad.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonLoad.Location = new System.Drawing.Point(8, 48);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(66, 24);
            this.buttonLoad.TabIndex = 3;
            this.buttonLoad.Text = "Load";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // textBoxE10
            // 
            this.textBoxE10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxE10.HideOnEnter = false;
            this.textBoxE10.Location = new System.Drawing.Point(115, 19);
            this.textBoxE10.Name = "textBoxE10";
            this.textBoxE10.Size = new System.Drawing.Size(146, 20);
            this.textBoxE10.TabIndex = 2;
            this.textBoxE10.UpperCase = false;
            // 
            // labelE10
            // 
            this.labelE10.AutoSize = true;
            this.labelE10.Location = new System.Drawing.Point(8, 22);
            this.labelE10.Name = "labelE10";
            this.labelE10.Size = new System.Drawing.Size(44, 13);
            this.labelE10.TabIndex = 1;
            this.labelE10.Text = "Number";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBoxAA10);
            this.tabPage1.Controls.Add(this.groupBoxA20);
            this.tabPage1.Controls.Add(this.groupBoxA10);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(290, 314);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Terrain";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBoxAA10
            // 
            this.groupBoxAA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxAA10.Controls.Add(this.radioButtonAA30);
            this.groupBoxAA10.Controls.Add(this.radioButtonAA20);
            this.groupBoxAA10.Controls.Add(this.comboBoxAA30);
            this.groupBoxAA10.Controls.Add(this.labelAA20);
            this.groupBoxAA10.Controls.Add(this.radioButtonAA10);
            this.groupBoxAA10.Controls.Add(this.comboBoxAA20);
            this.groupBoxAA10.Location = new System.Drawing.Point(7, 6);
            this.groupBoxAA10.Name = "groupBoxAA10";
            this.groupBoxAA10.Size = new System.Drawing.Size(276, 90);
            this.groupBoxAA10.TabIndex = 0;
            this.groupBoxAA10.TabStop = false;
            this.groupBoxAA10.Text = "groupBox1";
            // 
            // radioButtonAA30
            // 
            this.radioButtonAA30.AutoSize = true;
            this.radioButtonAA30.Location = new System.Drawing.Point(11, 63);
            this.radioButtonAA30.Name = "radioButtonAA30";
            this.radioButtonAA30.Size = new System.Drawing.Size(79, 17);
            this.radioButtonAA30.TabIndex = 2;
            this.radioButtonAA30.Text = "checkBox2";
            this.radioButtonAA30.UseVisualStyleBackColor = true;
            // 
            // radioButtonAA20
            // 
            this.radioButtonAA20.AutoSize = true;
            this.radioButtonAA20.Location = new System.Drawing.Point(11, 40);
            this.radioButtonAA20.Name = "radioButtonAA20";
            this.radioButtonAA20.Size = new System.Drawing.Size(79, 17);
            this.radioButtonAA20.TabIndex = 1;
            this.radioButtonAA20.Text = "checkBox2";
            this.radioButtonAA20.UseVisualStyleBackColor = true;
            // 
            // comboBoxAA30
            // 
            this.comboBoxAA30.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAA30.FormattingEnabled = true;
            this.comboBoxAA30.Location = new System.Drawing.Point(156, 63);
            this.comboBoxAA30.Name = "comboBoxAA30";
            this.comboBoxAA30.Size = new System.Drawing.Size(103, 21);
            this.comboBoxAA30.TabIndex = 4;
            // 
            // labelAA20
            // 
            this.labelAA20.AutoSize = true;
            this.labelAA20.Location = new System.Drawing.Point(181, 16);
            this.labelAA20.Name = "labelAA20";
            this.labelAA20.Size = new System.Drawing.Size(44, 13);
            this.labelAA20.TabIndex = 9;
            this.labelAA20.Text = "Number";
            // 
            // radioButtonAA10
            // 
            this.radioButtonAA10.AutoSize = true;
            this.radioButtonAA10.Location = new System.Drawing.Point(11, 17);
            this.radioButtonAA10.Name = "radioButtonAA10";
            this.radioButtonAA10.Size = new System.Drawing.Size(79, 17);
            this.radioButtonAA10.TabIndex = 0;
            this.radioButtonAA10.Text = "checkBox2";
            this.radioButtonAA10.UseVisualStyleBackColor = true;
            // 
            // comboBoxAA20
            // 
            this.comboBoxAA20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAA20.FormattingEnabled = true;
            this.comboBoxAA20.Location = new System.Drawing.Point(156, 36);
            this.comboBoxAA20.Name = "comboBoxAA20";
            this.comboBoxAA20.Size = new System.Drawing.Size(103, 21);
            this.comboBoxAA20.TabIndex = 3;
            // 
            // groupBoxA20
            // 
            this.groupBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA20.Controls.Add(this.checkBoxA50);
            this.groupBoxA20.Controls.Add(this.textBoxA60);
            this.groupBoxA20.Controls.Add(this.labelA60);
            this.groupBoxA20.Location = new System.Drawing.Point(6, 243);
            this.groupBoxA20.Name = "groupBoxA20";
            this.groupBoxA20.Size = new System.Drawing.Size(278, 66);
            this.groupBoxA20.TabIndex = 2;
            this.groupBoxA20.TabStop = false;
            this.groupBoxA20.Text = "DTM";
            // 
            // checkBoxA50
            // 
            this.checkBoxA50.AutoSize = true;
            this.checkBoxA50.Location = new System.Drawing.Point(11, 17);
            this.checkBoxA50.Name = "checkBoxA50";
            this.checkBoxA50.Size = new System.Drawing.Size(80, 17);
            this.checkBoxA50.TabIndex = 0;
            this.checkBoxA50.Text = "checkBox1";
            this.checkBoxA50.UseVisualStyleBackColor = true;
            // 
            // textBoxA60
            // 
            this.textBoxA60.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxA60.HideOnEnter = false;
            this.textBoxA60.Location = new System.Drawing.Point(157, 37);
            this.textBoxA60.Name = "textBoxA60";
            this.textBoxA60.Size = new System.Drawing.Size(104, 20);
            this.textBoxA60.TabIndex = 2;
            this.textBoxA60.UpperCase = false;
            // 
            // labelA60
            // 
            this.labelA60.AutoSize = true;
            this.labelA60.Location = new System.Drawing.Point(8, 40);
            this.labelA60.Name = "labelA60";
            this.labelA60.Size = new System.Drawing.Size(44, 13);
            this.labelA60.TabIndex = 1;
            this.labelA60.Text = "Number";
            // 
            // groupBoxA10
            // 
            this.groupBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxA10.Controls.Add(this.textBoxA44);
            this.groupBoxA10.Controls.Add(this.labelA44);
            this.groupBoxA10.Controls.Add(this.textBoxA42);
            this.groupBoxA10.Controls.Add(this.labelA42);
            this.groupBoxA10.Controls.Add(this.checkBoxA30);
            this.groupBoxA10.Controls.Add(this.checkBoxA20);
            this.groupBoxA10.Controls.Add(this.checkBoxA10);
            this.groupBoxA10.Controls.Add(this.textBoxA40);
            this.groupBoxA10.Controls.Add(this.labelA40);
            this.groupBoxA10.Location = new System.Drawing.Point(6, 102);
            this.groupBoxA10.Name = "groupBoxA10";
            this.groupBoxA10.Size = new System.Drawing.Size(278, 137);
            this.groupBoxA10.TabIndex = 1;
            this.groupBoxA10.TabStop = false;
            this.groupBoxA10.Text = "Contours";
            // 
            // textBoxA44
            // 
            this.textBoxA44.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxA44.HideOnEnter = false;
            this.textBoxA44.Location = new System.Drawing.Point(157, 109);
            this.textBoxA44.Name = "textBoxA44";
            this.textBoxA44.Size = new System.Drawing.Size(104, 20);
            this.textBoxA44.TabIndex = 8;
            this.textBoxA44.UpperCase = false;
            // 
            // labelA44
            // 
            this.labelA44.AutoSize = true;
            this.labelA44.Location = new System.Drawing.Point(8, 112);
            this.labelA44.Name = "labelA44";
            this.labelA44.Size = new System.Drawing.Size(44, 13);
            this.labelA44.TabIndex = 7;
            this.labelA44.Text = "Number";
            // 
            // textBoxA42
            // 
            this.textBoxA42.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxA42.HideOnEnter = false;
            this.textBoxA42.Location = new System.Drawing.Point(157, 83);
            this.textBoxA42.Name = "textBoxA42";
            this.textBoxA42.Size = new System.Drawing.Size(104, 20);
            this.textBoxA42.TabIndex = 6;
            this.textBoxA42.UpperCase = false;
            // 
            // labelA42
            // 
            this.labelA42.AutoSize = true;
            this.labelA42.Location = new System.Drawing.Point(8, 86);
            this.labelA42.Name = "labelA42";
            this.labelA42.Size = new System.Drawing.Size(33, 13);
            this.labelA42.TabIndex = 5;
            this.labelA42.Text = "Decp";
            // 
            // checkBoxA30
            // 
            this.checkBoxA30.AutoSize = true;
            this.checkBoxA30.Location = new System.Drawing.Point(11, 38);
            this.checkBoxA30.Name = "checkBoxA30";
            this.checkBoxA30.Size = new System.Drawing.Size(80, 17);
            this.checkBoxA30.TabIndex = 2;
            this.checkBoxA30.Text = "checkBox4";
            this.checkBoxA30.UseVisualStyleBackColor = true;
            // 
            // checkBoxA20
            // 
            this.checkBoxA20.AutoSize = true;
            this.checkBoxA20.Location = new System.Drawing.Point(157, 19);
            this.checkBoxA20.Name = "checkBoxA20";
            this.checkBoxA20.Size = new System.Drawing.Size(80, 17);
            this.checkBoxA20.TabIndex = 1;
            this.checkBoxA20.Text = "checkBox3";
            this.checkBoxA20.UseVisualStyleBackColor = true;
            // 
            // checkBoxA10
            // 
            this.checkBoxA10.AutoSize = true;
            this.checkBoxA10.Location = new System.Drawing.Point(11, 19);
            this.checkBoxA10.Name = "checkBoxA10";
            this.checkBoxA10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxA10.TabIndex = 0;
            this.checkBoxA10.Text = "checkBox2";
            this.checkBoxA10.UseVisualStyleBackColor = true;
            // 
            // textBoxA40
            // 
            this.textBoxA40.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxA40.HideOnEnter = false;
            this.textBoxA40.Location = new System.Drawing.Point(157, 57);
            this.textBoxA40.Name = "textBoxA40";
            this.textBoxA40.Size = new System.Drawing.Size(104, 20);
            this.textBoxA40.TabIndex = 4;
            this.textBoxA40.UpperCase = false;
            // 
            // labelA40
            // 
            this.labelA40.AutoSize = true;
            this.labelA40.Location = new System.Drawing.Point(8, 60);
            this.labelA40.Name = "labelA40";
            this.labelA40.Size = new System.Drawing.Size(44, 13);
            this.labelA40.TabIndex = 3;
            this.labelA40.Text = "Number";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBoxB10);
            this.tabPage2.Controls.Add(this.groupBoxB20);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(290, 314);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Point";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBoxB10
            // 
            this.groupBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxB10.Controls.Add(this.textBoxB15);
            this.groupBoxB10.Controls.Add(this.textBoxB84);
            this.groupBoxB10.Controls.Add(this.textBoxB82);
            this.groupBoxB10.Controls.Add(this.labelB66);
            this.groupBoxB10.Controls.Add(this.labelB64);
            this.groupBoxB10.Controls.Add(this.labelB62);
            this.groupBoxB10.Controls.Add(this.comboBoxB10);
            this.groupBoxB10.Controls.Add(this.textBoxB80);
            this.groupBoxB10.Controls.Add(this.checkBoxB70);
            this.groupBoxB10.Controls.Add(this.checkBoxB08);
            this.groupBoxB10.Controls.Add(this.checkBoxB30);
            this.groupBoxB10.Controls.Add(this.checkBoxB10);
            this.groupBoxB10.Controls.Add(this.textBoxB60);
            this.groupBoxB10.Controls.Add(this.textBoxB20);
            this.groupBoxB10.Controls.Add(this.textBoxB50);
            this.groupBoxB10.Controls.Add(this.labelB60);
            this.groupBoxB10.Controls.Add(this.labelB40);
            this.groupBoxB10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxB10.Name = "groupBoxB10";
            this.groupBoxB10.Size = new System.Drawing.Size(278, 179);
            this.groupBoxB10.TabIndex = 10;
            this.groupBoxB10.TabStop = false;
            this.groupBoxB10.Text = "Point Numbers";
            // 
            // textBoxB15
            // 
            this.textBoxB15.HideOnEnter = false;
            this.textBoxB15.Location = new System.Drawing.Point(118, 31);
            this.textBoxB15.Name = "textBoxB15";
            this.textBoxB15.Size = new System.Drawing.Size(68, 20);
            this.textBoxB15.TabIndex = 1;
            this.textBoxB15.UpperCase = false;
            // 
            // textBoxB84
            // 
            this.textBoxB84.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxB84.HideOnEnter = false;
            this.textBoxB84.Location = new System.Drawing.Point(197, 153);
            this.textBoxB84.Name = "textBoxB84";
            this.textBoxB84.Size = new System.Drawing.Size(68, 20);
            this.textBoxB84.TabIndex = 11;
            this.textBoxB84.UpperCase = false;
            // 
            // textBoxB82
            // 
            this.textBoxB82.HideOnEnter = false;
            this.textBoxB82.Location = new System.Drawing.Point(74, 153);
            this.textBoxB82.Name = "textBoxB82";
            this.textBoxB82.Size = new System.Drawing.Size(68, 20);
            this.textBoxB82.TabIndex = 10;
            this.textBoxB82.UpperCase = false;
            // 
            // labelB66
            // 
            this.labelB66.AutoSize = true;
            this.labelB66.Location = new System.Drawing.Point(151, 155);
            this.labelB66.Name = "labelB66";
            this.labelB66.Size = new System.Drawing.Size(33, 13);
            this.labelB66.TabIndex = 15;
            this.labelB66.Text = "Decp";
            // 
            // labelB64
            // 
            this.labelB64.AutoSize = true;
            this.labelB64.Location = new System.Drawing.Point(7, 156);
            this.labelB64.Name = "labelB64";
            this.labelB64.Size = new System.Drawing.Size(33, 13);
            this.labelB64.TabIndex = 14;
            this.labelB64.Text = "Decp";
            // 
            // labelB62
            // 
            this.labelB62.AutoSize = true;
            this.labelB62.Location = new System.Drawing.Point(7, 133);
            this.labelB62.Name = "labelB62";
            this.labelB62.Size = new System.Drawing.Size(33, 13);
            this.labelB62.TabIndex = 13;
            this.labelB62.Text = "Decp";
            // 
            // comboBoxB10
            // 
            this.comboBoxB10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxB10.FormattingEnabled = true;
            this.comboBoxB10.Location = new System.Drawing.Point(74, 128);
            this.comboBoxB10.Name = "comboBoxB10";
            this.comboBoxB10.Size = new System.Drawing.Size(191, 21);
            this.comboBoxB10.TabIndex = 9;
            // 
            // textBoxB80
            // 
            this.textBoxB80.HideOnEnter = false;
            this.textBoxB80.Location = new System.Drawing.Point(118, 103);
            this.textBoxB80.Name = "textBoxB80";
            this.textBoxB80.Size = new System.Drawing.Size(68, 20);
            this.textBoxB80.TabIndex = 8;
            this.textBoxB80.UpperCase = false;
            // 
            // checkBoxB70
            // 
            this.checkBoxB70.AutoSize = true;
            this.checkBoxB70.Location = new System.Drawing.Point(10, 105);
            this.checkBoxB70.Name = "checkBoxB70";
            this.checkBoxB70.Size = new System.Drawing.Size(80, 17);
            this.checkBoxB70.TabIndex = 7;
            this.checkBoxB70.Text = "checkBox1";
            this.checkBoxB70.UseVisualStyleBackColor = true;
            // 
            // checkBoxB08
            // 
            this.checkBoxB08.AutoSize = true;
            this.checkBoxB08.Location = new System.Drawing.Point(10, 33);
            this.checkBoxB08.Name = "checkBoxB08";
            this.checkBoxB08.Size = new System.Drawing.Size(93, 17);
            this.checkBoxB08.TabIndex = 0;
            this.checkBoxB08.Text = "checkBoxB08";
            this.checkBoxB08.UseVisualStyleBackColor = true;
            // 
            // checkBoxB30
            // 
            this.checkBoxB30.AutoSize = true;
            this.checkBoxB30.Location = new System.Drawing.Point(10, 81);
            this.checkBoxB30.Name = "checkBoxB30";
            this.checkBoxB30.Size = new System.Drawing.Size(80, 17);
            this.checkBoxB30.TabIndex = 4;
            this.checkBoxB30.Text = "checkBox1";
            this.checkBoxB30.UseVisualStyleBackColor = true;
            // 
            // checkBoxB10
            // 
            this.checkBoxB10.AutoSize = true;
            this.checkBoxB10.Location = new System.Drawing.Point(10, 57);
            this.checkBoxB10.Name = "checkBoxB10";
            this.checkBoxB10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxB10.TabIndex = 2;
            this.checkBoxB10.Text = "checkBox1";
            this.checkBoxB10.UseVisualStyleBackColor = true;
            // 
            // textBoxB60
            // 
            this.textBoxB60.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxB60.HideOnEnter = false;
            this.textBoxB60.Location = new System.Drawing.Point(197, 79);
            this.textBoxB60.Name = "textBoxB60";
            this.textBoxB60.Size = new System.Drawing.Size(68, 20);
            this.textBoxB60.TabIndex = 6;
            this.textBoxB60.UpperCase = false;
            // 
            // textBoxB20
            // 
            this.textBoxB20.HideOnEnter = false;
            this.textBoxB20.Location = new System.Drawing.Point(118, 55);
            this.textBoxB20.Name = "textBoxB20";
            this.textBoxB20.Size = new System.Drawing.Size(68, 20);
            this.textBoxB20.TabIndex = 3;
            this.textBoxB20.UpperCase = false;
            // 
            // textBoxB50
            // 
            this.textBoxB50.HideOnEnter = false;
            this.textBoxB50.Location = new System.Drawing.Point(118, 79);
            this.textBoxB50.Name = "textBoxB50";
            this.textBoxB50.Size = new System.Drawing.Size(68, 20);
            this.textBoxB50.TabIndex = 5;
            this.textBoxB50.UpperCase = false;
            // 
            // labelB60
            // 
            this.labelB60.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelB60.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelB60.Location = new System.Drawing.Point(197, 10);
            this.labelB60.Name = "labelB60";
            this.labelB60.Size = new System.Drawing.Size(68, 17);
            this.labelB60.TabIndex = 7;
            this.labelB60.Text = "Decimals";
            this.labelB60.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelB40
            // 
            this.labelB40.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelB40.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelB40.Location = new System.Drawing.Point(119, 10);
            this.labelB40.Name = "labelB40";
            this.labelB40.Size = new System.Drawing.Size(66, 17);
            this.labelB40.TabIndex = 5;
            this.labelB40.Text = "Height";
            this.labelB40.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBoxB20
            // 
            this.groupBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxB20.Controls.Add(this.labelB70);
            this.groupBoxB20.Controls.Add(this.comboBoxB20);
            this.groupBoxB20.Controls.Add(this.pictureBox1);
            this.groupBoxB20.Location = new System.Drawing.Point(6, 186);
            this.groupBoxB20.Name = "groupBoxB20";
            this.groupBoxB20.Size = new System.Drawing.Size(278, 123);
            this.groupBoxB20.TabIndex = 12;
            this.groupBoxB20.TabStop = false;
            this.groupBoxB20.Text = "Arrangement";
            // 
            // labelB70
            // 
            this.labelB70.Location = new System.Drawing.Point(12, 46);
            this.labelB70.Name = "labelB70";
            this.labelB70.Size = new System.Drawing.Size(114, 19);
            this.labelB70.TabIndex = 19;
            this.labelB70.Text = "Preview:";
            this.labelB70.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxB20
            // 
            this.comboBoxB20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxB20.FormattingEnabled = true;
            this.comboBoxB20.Location = new System.Drawing.Point(15, 18);
            this.comboBoxB20.Name = "comboBoxB20";
            this.comboBoxB20.Size = new System.Drawing.Size(250, 21);
            this.comboBoxB20.TabIndex = 18;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Location = new System.Drawing.Point(132, 46);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(130, 70);
            this.pictureBox1.TabIndex = 20;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.groupBoxC15);
            this.tabPage3.Controls.Add(this.groupBoxC20);
            this.tabPage3.Controls.Add(this.groupBoxC10);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(290, 314);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "DXF";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupBoxC15
            // 
            this.groupBoxC15.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxC15.Controls.Add(this.comboBoxColourC30);
            this.groupBoxC15.Controls.Add(this.comboBoxColourC20);
            this.groupBoxC15.Controls.Add(this.comboBoxColourC10);
            this.groupBoxC15.Controls.Add(this.labelC30);
            this.groupBoxC15.Controls.Add(this.labelC20);
            this.groupBoxC15.Controls.Add(this.labelC10);
            this.groupBoxC15.Location = new System.Drawing.Point(6, 98);
            this.groupBoxC15.Name = "groupBoxC15";
            this.groupBoxC15.Size = new System.Drawing.Size(278, 102);
            this.groupBoxC15.TabIndex = 1;
            this.groupBoxC15.TabStop = false;
            this.groupBoxC15.Text = "Contour and Triangle Colours";
            // 
            // comboBoxColourC30
            // 
            this.comboBoxColourC30.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColourC30.FormattingEnabled = true;
            this.comboBoxColourC30.Location = new System.Drawing.Point(130, 72);
            this.comboBoxColourC30.Name = "comboBoxColourC30";
            this.comboBoxColourC30.Size = new System.Drawing.Size(141, 21);
            this.comboBoxColourC30.TabIndex = 5;
            // 
            // comboBoxColourC20
            // 
            this.comboBoxColourC20.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColourC20.FormattingEnabled = true;
            this.comboBoxColourC20.Location = new System.Drawing.Point(130, 46);
            this.comboBoxColourC20.Name = "comboBoxColourC20";
            this.comboBoxColourC20.Size = new System.Drawing.Size(141, 21);
            this.comboBoxColourC20.TabIndex = 3;
            // 
            // comboBoxColourC10
            // 
            this.comboBoxColourC10.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColourC10.FormattingEnabled = true;
            this.comboBoxColourC10.Location = new System.Drawing.Point(130, 20);
            this.comboBoxColourC10.Name = "comboBoxColourC10";
            this.comboBoxColourC10.Size = new System.Drawing.Size(141, 21);
            this.comboBoxColourC10.TabIndex = 1;
            // 
            // labelC30
            // 
            this.labelC30.AutoSize = true;
            this.labelC30.Location = new System.Drawing.Point(18, 75);
            this.labelC30.Name = "labelC30";
            this.labelC30.Size = new System.Drawing.Size(44, 13);
            this.labelC30.TabIndex = 4;
            this.labelC30.Text = "Number";
            // 
            // labelC20
            // 
            this.labelC20.AutoSize = true;
            this.labelC20.Location = new System.Drawing.Point(18, 50);
            this.labelC20.Name = "labelC20";
            this.labelC20.Size = new System.Drawing.Size(44, 13);
            this.labelC20.TabIndex = 2;
            this.labelC20.Text = "Number";
            // 
            // labelC10
            // 
            this.labelC10.AutoSize = true;
            this.labelC10.Location = new System.Drawing.Point(18, 25);
            this.labelC10.Name = "labelC10";
            this.labelC10.Size = new System.Drawing.Size(44, 13);
            this.labelC10.TabIndex = 0;
            this.labelC10.Text = "Number";
            // 
            // groupBoxC20
            // 
            this.groupBoxC20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxC20.Controls.Add(this.buttonNamesEdit);
            this.groupBoxC20.Controls.Add(this.checkBoxC50);
            this.groupBoxC20.Controls.Add(this.checkBoxC40);
            this.groupBoxC20.Controls.Add(this.checkBoxC30);
            this.groupBoxC20.Location = new System.Drawing.Point(6, 214);
            this.groupBoxC20.Name = "groupBoxC20";
            this.groupBoxC20.Size = new System.Drawing.Size(278, 89);
            this.groupBoxC20.TabIndex = 2;
            this.groupBoxC20.TabStop = false;
            this.groupBoxC20.Text = "Name Translation";
            // 
            // buttonNamesEdit
            // 
            this.buttonNamesEdit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonNamesEdit.Location = new System.Drawing.Point(186, 58);
            this.buttonNamesEdit.Name = "buttonNamesEdit";
            this.buttonNamesEdit.Size = new System.Drawing.Size(82, 26);
            this.buttonNamesEdit.TabIndex = 3;
            this.buttonNamesEdit.Text = "Edit";
            this.buttonNamesEdit.UseVisualStyleBackColor = true;
            this.buttonNamesEdit.Click += new System.EventHandler(this.button1_Click);
            // 
            // checkBoxC50
            // 
            this.checkBoxC50.AutoSize = true;
            this.checkBoxC50.Location = new System.Drawing.Point(10, 65);
            this.checkBoxC50.Name = "checkBoxC50";
            this.checkBoxC50.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC50.TabIndex = 2;
            this.checkBoxC50.Text = "checkBox1";
            this.checkBoxC50.UseVisualStyleBackColor = true;
            // 
            // checkBoxC40
            // 
            this.checkBoxC40.AutoSize = true;
            this.checkBoxC40.Location = new System.Drawing.Point(10, 42);
            this.checkBoxC40.Name = "checkBoxC40";
            this.checkBoxC40.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC40.TabIndex = 1;
            this.checkBoxC40.Text = "checkBox1";
            this.checkBoxC40.UseVisualStyleBackColor = true;
            // 
            // checkBoxC30
            // 
            this.checkBoxC30.AutoSize = true;
            this.checkBoxC30.Location = new System.Drawing.Point(10, 19);
            this.checkBoxC30.Name = "checkBoxC30";
            this.checkBoxC30.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC30.TabIndex = 0;
            this.checkBoxC30.Text = "checkBox1";
            this.checkBoxC30.UseVisualStyleBackColor = true;
            // 
            // groupBoxC10
            // 
            this.groupBoxC10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxC10.Controls.Add(this.checkBoxC20);
            this.groupBoxC10.Controls.Add(this.checkBoxC10);
            this.groupBoxC10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxC10.Name = "groupBoxC10";
            this.groupBoxC10.Size = new System.Drawing.Size(278, 66);
            this.groupBoxC10.TabIndex = 0;
            this.groupBoxC10.TabStop = false;
            this.groupBoxC10.Text = "Symbols";
            // 
            // checkBoxC20
            // 
            this.checkBoxC20.AutoSize = true;
            this.checkBoxC20.Location = new System.Drawing.Point(10, 42);
            this.checkBoxC20.Name = "checkBoxC20";
            this.checkBoxC20.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC20.TabIndex = 1;
            this.checkBoxC20.Text = "checkBox1";
            this.checkBoxC20.UseVisualStyleBackColor = true;
            // 
            // checkBoxC10
            // 
            this.checkBoxC10.AutoSize = true;
            this.checkBoxC10.Location = new System.Drawing.Point(10, 19);
            this.checkBoxC10.Name = "checkBoxC10";
            this.checkBoxC10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC10.TabIndex = 0;
            this.checkBoxC10.Text = "checkBox1";
            this.checkBoxC10.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.groupBoxD10);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(290, 314);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Annotation";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // groupBoxD10
            // 
            this.groupBoxD10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxD10.Controls.Add(this.buttonAnnotationSettings);
            this.groupBoxD10.Controls.Add(this.checkBoxD10);
            this.groupBoxD10.Controls.Add(this.textBoxD20);
            this.groupBoxD10.Controls.Add(this.labelD20);
            this.groupBoxD10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxD10.Name = "groupBoxD10";
            this.groupBoxD10.Size = new System.Drawing.Size(278, 79);
            this.groupBoxD10.TabIndex = 0;
            this.groupBoxD10.TabStop = false;
            this.groupBoxD10.Text = "Annotation";
            // 
            // buttonAnnotationSettings
            // 
            this.buttonAnnotationSettings.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAnnotationSettings.Location = new System.Drawing.Point(157, 15);
            this.buttonAnnotationSettings.Name = "buttonAnnotationSettings";
            this.buttonAnnotationSettings.Size = new System.Drawing.Size(104, 23);
            this.buttonAnnotationSettings.TabIndex = 1;
            this.buttonAnnotationSettings.Text = "Edit";
            this.buttonAnnotationSettings.UseVisualStyleBackColor = true;
            this.buttonAnnotationSettings.Click += new System.EventHandler(this.buttonAnnoSettings_Click);
            // 
            // checkBoxD10
            // 
            this.checkBoxD10.AutoSize = true;
            this.checkBoxD10.Location = new System.Drawing.Point(11, 21);
            this.checkBoxD10.Name = "checkBoxD10";
            this.checkBoxD10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD10.TabIndex = 0;
            this.checkBoxD10.Text = "checkBox1";
            this.checkBoxD10.UseVisualStyleBackColor = true;
            // 
            // textBoxD20
            // 
            this.textBoxD20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxD20.HideOnEnter = false;
            this.textBoxD20.Location = new System.Drawing.Point(157, 48);
            this.textBoxD20.Name = "textBoxD20";
            this.textBoxD20.Size = new System.Drawing.Size(104, 20);
            this.textBoxD20.TabIndex = 3;
            this.textBoxD20.UpperCase = false;
            // 
            // labelD20
            // 
            this.labelD20.AutoSize = true;
            this.labelD20.Location = new System.Drawing.Point(8, 51);
            this.labelD20.Name = "labelD20";
            this.labelD20.Size = new System.Drawing.Size(44, 13);
            this.labelD20.TabIndex = 2;
            this.labelD20.Text = "Number";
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
            this.delayTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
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
            // buttonSaveProfile
            // 
            this.buttonSaveProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSaveProfile.Location = new System.Drawing.Point(12, 358);
            this.buttonSaveProfile.Name = "buttonSaveProfile";
            this.buttonSaveProfile.Size = new System.Drawing.Size(100, 26);
            this.buttonSaveProfile.TabIndex = 3;
            this.buttonSaveProfile.Text = "Save Profile";
            this.buttonSaveProfile.UseVisualStyleBackColor = true;
            this.buttonSaveProfile.Click += new System.EventHandler(this.buttonSaveProfile_Click);
            // 
            // groupBoxE30
            // 
            this.groupBoxE30.Controls.Add(this.textBoxE34);
            this.groupBoxE30.Controls.Add(this.buttonE34);
            this.groupBoxE30.Controls.Add(this.textBoxE32);
            this.groupBoxE30.Controls.Add(this.labelE32);
            this.groupBoxE30.Controls.Add(this.checkBoxE32);
            this.groupBoxE30.Controls.Add(this.checkBoxE30);
            this.groupBoxE30.Location = new System.Drawing.Point(6, 197);
            this.groupBoxE30.Name = "groupBoxE30";
            this.groupBoxE30.Size = new System.Drawing.Size(278, 113);
            this.groupBoxE30.TabIndex = 2;
            this.groupBoxE30.TabStop = false;
            this.groupBoxE30.Text = "North Point symbol";
            // 
            // checkBoxE30
            // 
            this.checkBoxE30.AutoSize = true;
            this.checkBoxE30.Location = new System.Drawing.Point(10, 19);
            this.checkBoxE30.Name = "checkBoxE30";
            this.checkBoxE30.Size = new System.Drawing.Size(44, 17);
            this.checkBoxE30.TabIndex = 1;
            this.checkBoxE30.Text = "Plot";
            this.checkBoxE30.UseVisualStyleBackColor = true;
            // 
            // checkBoxE32
            // 
            this.checkBoxE32.AutoSize = true;
            this.checkBoxE32.Location = new System.Drawing.Point(30, 42);
            this.checkBoxE32.Name = "checkBoxE32";
            this.checkBoxE32.Size = new System.Drawing.Size(121, 17);
            this.checkBoxE32.TabIndex = 2;
            this.checkBoxE32.Text = "From Title Block File";
            this.checkBoxE32.UseVisualStyleBackColor = true;
            // 
            // labelE32
            // 
            this.labelE32.AutoSize = true;
            this.labelE32.Location = new System.Drawing.Point(60, 62);
            this.labelE32.Name = "labelE32";
            this.labelE32.Size = new System.Drawing.Size(53, 13);
            this.labelE32.TabIndex = 5;
            this.labelE32.Text = "or Symbol";
            // 
            // textBoxE32
            // 
            this.textBoxE32.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxE32.HideOnEnter = false;
            this.textBoxE32.Location = new System.Drawing.Point(157, 59);
            this.textBoxE32.Name = "textBoxE32";
            this.textBoxE32.Size = new System.Drawing.Size(104, 20);
            this.textBoxE32.TabIndex = 5;
            // 
            // buttonE34
            // 
            this.buttonE34.Location = new System.Drawing.Point(30, 87);
            this.buttonE34.Name = "buttonE34";
            this.buttonE34.Size = new System.Drawing.Size(103, 20);
            this.buttonE34.TabIndex = 5;
            this.buttonE34.Text = "Plot Colour";
            this.buttonE34.UseVisualStyleBackColor = true;
            this.buttonE34.Click += new System.EventHandler(this.buttonE34_Click);
            // 
            // textBoxE34
            // 
            this.textBoxE34.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxE34.HideOnEnter = false;
            this.textBoxE34.Location = new System.Drawing.Point(157, 87);
            this.textBoxE34.Name = "textBoxE34";
            this.textBoxE34.Size = new System.Drawing.Size(104, 20);
            this.textBoxE34.TabIndex = 6;
            this.textBoxE34.UpperCase = false;
            // 
            // FrmPlotSettings
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(323, 396);
            this.Controls.Add(this.buttonSaveProfile);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPlotSettings";
            this.ShowInTaskbar = false;
            this.Text = "Plot Settings";
            this.tabControl1.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.groupBoxE20.ResumeLayout(false);
            this.groupBoxE20.PerformLayout();
            this.groupBoxE10.ResumeLayout(false);
            this.groupBoxE10.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.groupBoxAA10.ResumeLayout(false);
            this.groupBoxAA10.PerformLayout();
            this.groupBoxA20.ResumeLayout(false);
            this.groupBoxA20.PerformLayout();
            this.groupBoxA10.ResumeLayout(false);
            this.groupBoxA10.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBoxB10.ResumeLayout(false);
            this.groupBoxB10.PerformLayout();
            this.groupBoxB20.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.groupBoxC15.ResumeLayout(false);
            this.groupBoxC15.PerformLayout();
            this.groupBoxC20.ResumeLayout(false);
            this.groupBoxC20.PerformLayout();
            this.groupBoxC10.ResumeLayout(false);
            this.groupBoxC10.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.groupBoxD10.ResumeLayout(false);
            this.groupBoxD10.PerformLayout();
            this.groupBoxE30.ResumeLayout(false);
            this.groupBoxE30.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
