/*
 * Drives a tabbed modal dialog that collects options for opening an ASCII points file, then passes
 * them on through base-class messages. The tabs and the PagesEnum values use the same order.
 * PageRanges turns a global control index into a page and a 1-based control id, and
 * GetCurrentControl and GetFieldName follow that mapping. Load creates the AsciiManager that the
 * field-order captions need, can preview the file set through SetExtraStringData("Load"), and
 * fills blank inputs with defaults. Store sends the current page's data, and the dialog closes
 * only once the base reports StoreComplete.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DrawTools;
using System.IO;
using File_MCD.ASCII;
using File_MCD;

namespace DrawToolsWindows
{
    internal class FrmAsciiOpen : MCModalForm
    {
        /// <summary>
        /// Designer container that Dispose releases when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button buttonCancel;
        private Button buttonStore;
        private TabControl tabControl1;
        private TabPage tabPageB00;
        private TabPage tabPageC00;
        private GroupBox groupBoxB20;
        private TabPage tabPageD00;
        private ControlLib.DelayTextBox textBoxB10;
        private Label labelB10;
        private GroupBox groupBoxC10;
        private CheckBox checkBoxC12;
        private ControlLib.DelayTextBox textBoxC22;
        private Label labelC22;
        private ControlLib.DelayTextBox textBoxC20;
        private Label labelC20;
        private CheckBox checkBoxC24;
        private GroupBox groupBoxD10;
        private GroupBox groupBoxD20;
        private CheckBox checkBoxD10;

        /// <summary>
        /// Values follow the tab order set in InitializeComponent, so a tab index can be cast to
        /// this enum. PagesAvailable equals 6, the page count, which is also the length of
        /// helpTopics.
        /// </summary>
        public enum PagesEnum
        {
            GeneralPage,
            PointPage,
            DuplicatesPage,
            FieldCodes,
            PreviewPage,
            ResultsPage,
            PagesAvailable
        }
        /// <summary>
        /// Set in tabControl1_Selecting from the index of the tab being entered.
        /// </summary>
        private PagesEnum currentPage;

        private GroupBox groupBoxC20;
        private TabPage tabPageE00;
        private GroupBox groupBoxE10;
        /// <summary>
        /// Help anchors indexed by tab page index. Entries are filled in the constructor and read
        /// in tabControl1_Selecting.
        /// </summary>
        String[] helpTopics=new String[6];
        private ControlLib.DelayTextBox textBoxB12;
        private Label labelB12;
        private TabPage tabPageA00;
        private GroupBox groupBoxA20;
        private GroupBox groupBoxA10;
        private ControlLib.DelayTextBox textBoxA36;
        private CheckBox checkBox1;
        private ControlLib.DelayTextBox delayTextBox1;
        private Label label1;
        private ControlLib.DelayTextBox textBoxB26;
        private Label labelB26;
        private GroupBox groupBoxB10;
        private RadioButton radioButtonA10;
        private GroupBox groupBoxA30;
        private RadioButton radioButtonA22;
        private RadioButton radioButtonA20;
        private RadioButton radioButtonA14;
        private RadioButton radioButtonA12;
        private RadioButton radioButtonA34;
        private ControlLib.DelayTextBox textBoxA28;
        private RadioButton radioButtonA26;
        private RadioButton radioButtonA24;
        private FlowLayoutPanel flowLayoutPanel1;
        private RadioButton radioButtonA3010;
        private RadioButton radioButtonA3012;
        private RadioButton radioButtonA3014;
        private RadioButton radioButtonA3016;
        private RadioButton radioButtonA30;
        private RadioButton radioButtonA3018;
        private RadioButton radioButtonA3020;
        private CheckBox checkBoxA32;
        private RadioButton radioButtonB24;
        private RadioButton radioButtonB22;
        private RadioButton radioButtonB20;
        private ControlLib.DelayTextBox textBoxC26;
        private Label labelC26;
        private CheckBox checkBoxD12;
        private CheckBox checkBoxD14;
        private ListView listView1;
        private RichTextBox richTextBox1;
        private Button buttonFromJob;
        private Button buttonFromSettings;
        private CheckBox checkBoxB30;
        /// <summary>
        /// Empty until SetExtraStringData("Load") supplies a path. It decides whether Load shows a
        /// preview, and it is the fallback source for the point selection name.
        /// </summary>
        private string fullFileName = "";
        private TabPage tabPageF00;
        private GroupBox groupBoxF10;
        private CheckBox checkBoxF14;
        private CheckBox checkBoxF12;
        private CheckBox checkBoxF10;
        private CheckBox checkBoxF16;
        private Label labelF16;
        private ControlLib.DelayTextBox textBoxF16;
        private CheckBox checkBoxD11;
        private ControlLib.DelayTextBox textBoxB16;
        private Label labelB16;
        private CheckBox checkBoxB14;
        private Button buttonFieldCodeSettings;
        private Label labelA36;
        private Label labelA38;
        private ControlLib.DelayTextBox textBoxA38;
        private Label labelA37;
        private ControlLib.DelayTextBox textBoxA37;
        /// <summary>
        /// Created in MCModalForm_Load. SetDescriptions("FieldOrder") calls it, so that call must
        /// not run before Load.
        /// </summary>
        private AsciiManager manager;

        /// <summary>
        /// ShowInTaskbar is set after InitializeComponent, so it overrides the designer's false
        /// value.
        /// </summary>
        public FrmAsciiOpen(DrawAreaControl dac, string help)
            : base(dac, help)
        {
            InitializeComponent();
            ShowInTaskbar = true;
			AllowToolsConfigureMenuButton = false;
            ToolType = (int)DrawToolType.AsciiOpen;

            // Each Point holds the first and last global control index of a page. General covers
            // 1..20, Points 21..29, Duplicates 30..34, Field Codes 35..39 and Results 40..44.
            // Preview is given 0..0.
            PageRanges = new SortedList<int, object>();
            PageRanges.Add((int)PagesEnum.GeneralPage, new System.Drawing.Point(1, 20));
            PageRanges.Add((int)PagesEnum.PointPage, new System.Drawing.Point(21, 29));
            PageRanges.Add((int)PagesEnum.DuplicatesPage, new System.Drawing.Point(30, 34));
            PageRanges.Add((int)PagesEnum.FieldCodes, new System.Drawing.Point(35, 39));
            PageRanges.Add((int)PagesEnum.PreviewPage, new System.Drawing.Point(0, 0));
            PageRanges.Add((int)PagesEnum.ResultsPage, new System.Drawing.Point(40, 44));
            // 44 is the highest index in the ranges above.
            ControlCountEdit = ControlCountEditInitial = 44;

            helpTopics[0] = "A02OpenPoints.htm#general";
            helpTopics[1] = "A02OpenPoints.htm#numbering";
            helpTopics[2] = "A02OpenPoints.htm#duplicates";
            helpTopics[3] = "A02OpenPoints.htm#fieldcodes";
            helpTopics[4] = "A02OpenPoints.htm#preview";
            helpTopics[5] = "A02OpenPoints.htm#results";


       }

        /// <summary>
        /// The order matters here. InitializeHelperObjects runs first and reports whether defaults
        /// should be forced. The manager must exist before SetDescriptions runs, and InternalFlag
        /// is cleared just before those calls because SetDescriptions returns early while the flag
        /// is set.
        /// </summary>
        public override void MCModalForm_Load(object sender, EventArgs e)
        {
            bool setDefaultsflag=InitializeHelperObjects(); 
            base.MCModalForm_Load(sender, e);
            manager = new AsciiManager(App.PgmSet,"ascii");
            int index = 0;
            try
            {
                // If PageKey does not parse, the empty catch leaves index at 0, but neither the
                // tab is selected nor RefreshInput is called.
                index = int.Parse(PageKey);
                tabControl1.SelectedIndex = index;
                if (index == 0)
                {
                    RefreshInput();
                }
            }
            catch { }
            AllowF5 = false;
            SetDirty(false);
            textBoxB10.UpperCase = true;
            // Fills listView1 from the program's field-settings data set.
            MCModalForm.SetSettingsListControl(listView1, App.PgmSet.GetFieldSettings.GetDataSet());
            if (!string.IsNullOrEmpty(fullFileName))
            {
                // Runs only when a path was supplied. It can also preselect the delimiter radio
                // buttons.
                LoadPreview();
            }
            if (setDefaultsflag)
            {
                // Forced defaults only tick checkBoxD10 and checkBoxD12. The non-forced branch of
                // SetDefaults is not taken here.
                SetDefaults(true);
            }
            InternalFlag = false;
            SetDescriptions("FieldOrder");
            SetDescriptions("LockFields");

        }

        #region Functions

        /// <summary>
        /// Handles two request names and ignores any other. "FieldOrder" relabels the six
        /// field-order radio buttons. "LockFields" syncs enabled states. Nothing happens while
        /// InternalFlag is set.
        /// </summary>
        private void SetDescriptions(String func)
        {
            if (InternalFlag)
            {
                return;
            }
            if (func == "FieldOrder")
            {
                // The argument is the inverse of checkBoxA32.Checked. The code reads six entries,
                // so the returned array must have at least six.
                String[] desc = manager.GetAllDescriptions(!checkBoxA32.Checked);
                radioButtonA3010.Text = desc[0];
                radioButtonA3012.Text = desc[1];
                radioButtonA3014.Text = desc[2];
                radioButtonA3016.Text = desc[3];
                radioButtonA3018.Text = desc[4];
                radioButtonA3020.Text = desc[5];
            }
            else if (func == "LockFields")
            {
                // The panel of field-order choices follows the Enabled state of checkBoxA32, not
                // its Checked state. The comparison avoids assigning when nothing changed.
                if (flowLayoutPanel1.Enabled != checkBoxA32.Enabled)
                {
                    flowLayoutPanel1.Enabled = checkBoxA32.Enabled;
                }
                // checkBoxD14 can only be used while checkBoxD12 is ticked.
                if (checkBoxD12.Checked != checkBoxD14.Enabled)
                {
                    checkBoxD14.Enabled = checkBoxD12.Checked;
                }

            }


        }
        /// <summary>
        /// With forceDefaultValues true, only the two field-code check boxes are ticked. Otherwise
        /// the method fills only what is still unset. Each radio group gets a choice only when none
        /// of its buttons is checked, and each text box only when it is empty, so user input
        /// survives.
        /// </summary>
        public override void SetDefaults(bool forceDefaultValues)
        {
            if (forceDefaultValues)
            {
                checkBoxD10.Checked = true;
                checkBoxD12.Checked = true;
            }
            else
            {
                // If no numbering option is chosen, radioButtonB24 is selected.
                if (!(radioButtonB20.Checked))
                {
                    if (!(radioButtonB22.Checked))
                    {
                        if (!(radioButtonB24.Checked))
                        {
                            radioButtonB24.Checked = true;
                        }

                    }

                }
                if (!(radioButtonA10.Checked))
                {
                    if (!(radioButtonA12.Checked))
                    {
                        if (!(radioButtonA14.Checked))
                        {
                            // The units choice follows program settings. Metric gives A10,
                            // otherwise feet gives A12, otherwise A14.
                            if (App.PgmSet.DistanceMetric)
                            {
                                radioButtonA10.Checked = true;
                            }
                            else if (App.PgmSet.DistanceFeet)
                            {
                                radioButtonA12.Checked = true;

                            }
                            else
                            {
                                radioButtonA14.Checked = true;

                            }
                        }
                        
                    }

                }
                // If neither A30 nor A34 is chosen, A30 is selected together with the first
                // field-order option A3010.
                if (!(radioButtonA30.Checked))
                {
                    if (!(radioButtonA34.Checked))
                    {
                        radioButtonA30.Checked = true;
                        radioButtonA3010.Checked = true;
                    }

                }

                if (String.IsNullOrEmpty(textBoxB10.Text))
                {
                    textBoxB10.Text = App.PgmSet.DefaultStringPointCode;
                }
                if (String.IsNullOrEmpty(textBoxB12.Text))
                {
                    textBoxB12.Text = App.PgmSet.NULLHeightWorld.ToString();
                }
                if (String.IsNullOrEmpty(textBoxB16.Text))
                {
                    textBoxB16.Text = App.PgmSet.IntegerText(0);
                }
                // The height limit box is disabled while the threshold check box is unticked.
                if (!(checkBoxB14.Checked))
                {
                    textBoxB16.Enabled = false;
                }
                if (String.IsNullOrEmpty(textBoxB26.Text))
                {
                    // Uses the next available point number from the job data, formatted by the
                    // program's integer formatter.
                    textBoxB26.Text = App.PgmSet.IntegerText(Dac.mcd.GetNextAvailablePointNo(true));
                }

            }

        }
 
        /// <summary>
        /// "LockFields" re-syncs the enabled states before the base handles the same request. Other
        /// names go straight to the base.
        /// </summary>
        public override void SetExtraData(string func)
        {
            switch (func)
            {
                case "LockFields":
                    SetDescriptions("LockFields");
                    break;
            }
            base.SetExtraData(func);
        }
        /// <summary>
        /// For "Load", the first element is taken as the file path to preview. data must hold at
        /// least one element.
        /// </summary>
        public override void SetExtraStringData(string func, string[] data)
        {
            switch (func)
            {
                case "Load":
                    fullFileName = data[0];
                    break;
            }
            base.SetExtraStringData(func, data);

        }

        /// <summary>
        /// Handles "PointSelectionName" here and passes every other request to the base. If
        /// textBoxF16 is filled, its text is returned as typed.
        /// </summary>
        public override String GetExtraData(String func)
        {
            String rs;
            if (func == "PointSelectionName")
            {
                if (String.IsNullOrEmpty(textBoxF16.Text))
                {
                    try
                    {
                        // An empty box makes the name from the file name without its extension.
                        // For example, "survey.txt" yields whatever GetValidPointSelectionName
                        // returns for "survey".
                        rs = MC_Constants.GetValidPointSelectionName(Path.GetFileNameWithoutExtension(fullFileName));
                    }
                    catch
                    {
                        // If that conversion throws, a message box appears and the whole file path
                        // is returned unchanged.
                        Base.MessageBox.Show("Point Selection Name Invalid >>" + fullFileName + "<<");
                        rs = fullFileName;
                        return rs;
                    }

                }
                else
                {
                    return textBoxF16.Text;
                }

            }
            else
            {
                return base.GetExtraData(func);
            }
            return rs;
        }
        /// <summary>
        /// Enabled states are refreshed first, so the base focuses controls in their current state.
        /// </summary>
        public override void SetFocus(int ix, int page)
        {
            SetDescriptions("LockFields");
            base.SetFocus(ix, page);
        }
        /// <summary>
        /// Maps a global control index to a control through GetControlPageOffset, which yields a
        /// page and a page-relative id. Any id or page without a case returns null. Field Codes is
        /// given five indexes but has only four cases, so its fifth id gives null.
        /// </summary>
        public override Control GetCurrentControl(int ix) 
        {

            Control cc = null;

            int page = -1;
            int controlId = GetControlPageOffset(ref page, ix);
            switch ((PagesEnum)page)
            {
                case PagesEnum.GeneralPage:
                    switch (controlId)
                    {
                        case 1: cc = radioButtonA10; break;
                        case 2: cc = radioButtonA12; break;
                        case 3: cc = radioButtonA14; break;
                        case 4: cc = radioButtonA20; break;
                        case 5: cc = radioButtonA22; break;
                        case 6: cc = radioButtonA24; break;
                        case 7: cc = radioButtonA26; break;
                        case 8: cc = textBoxA28; break;
                        case 9: cc = radioButtonA30; break;
                        case 10: cc = radioButtonA3010; break;
                        case 11: cc = radioButtonA3012; break;
                        case 12: cc = radioButtonA3014; break;
                        case 13: cc = radioButtonA3016; break;
                        case 14: cc = radioButtonA3018; break;
                        case 15: cc = radioButtonA3020; break;
                        case 16: cc = checkBoxA32; break;
                        case 17: cc = radioButtonA34; break;
                        case 18: cc = textBoxA36; break;
                        case 19: cc = textBoxA37; break;
                        case 20: cc = textBoxA38; break;

                    }
                    break;
                case PagesEnum.PointPage:
                    switch (controlId)
                    {
                        case 1: cc = textBoxB10; break;
                        case 2: cc = textBoxB12; break;
                        case 3: cc = checkBoxB14; break;
                        case 4: cc = textBoxB16; break;
                        case 5: cc = radioButtonB20; break;
                        case 6: cc = radioButtonB22; break;
                        case 7: cc = radioButtonB24; break;
                        case 8: cc = textBoxB26; break;
                        case 9: cc = checkBoxB30; break;
                    }
                    break;
                case PagesEnum.DuplicatesPage:
                    switch (controlId)
                    {
                        case 1: cc = checkBoxC12; break;
                        case 2: cc = textBoxC20; break;
                        case 3: cc = textBoxC22; break;
                        case 4: cc = checkBoxC24; break;
                        case 5: cc = textBoxC26; break;
                    }
                    break;
                case PagesEnum.FieldCodes:
                    switch (controlId)
                    {
                        case 1: cc = checkBoxD10; break;
                        case 2: cc = checkBoxD11; break;
                        case 3: cc = checkBoxD12; break;
                        case 4: cc = checkBoxD14; break;
                    }
                    break;
                // The Preview page maps id 1 to checkBoxD10, which sits on the Field Codes tab.
                case PagesEnum.PreviewPage:
                    if (controlId == 1)
                    {
                        cc = checkBoxD10;
                    }
                    break;
                case PagesEnum.ResultsPage:
                    switch (controlId)
                    {
                        case 1: cc = checkBoxF10; break;
                        case 2: cc = checkBoxF12; break;
                        case 3: cc = checkBoxF14; break;
                        case 4: cc = checkBoxF16; break;
                        case 5: cc = textBoxF16; break;
                    }
                    break;

            }
            return cc;
        }

        /// <summary>
        /// Gives the caption used to name a control, in the same id order as GetCurrentControl. For
        /// text boxes with a label, the label text is returned. For B10, B12, B26, C20, C22 and C26
        /// the box's own current text is returned, and A28 and A36 give an empty string.
        /// </summary>
        public override String GetFieldName(int ix)
        {
            String rs="";
            int page=-1;
            int controlId = GetControlPageOffset(ref page, ix);
            switch ((PagesEnum)page)
            {
                case PagesEnum.GeneralPage:
                    switch (controlId)
                    {
                        case 1: rs = radioButtonA10.Text; break;
                        case 2: rs = radioButtonA12.Text; break;
                        case 3: rs = radioButtonA14.Text; break;
                        case 4: rs = radioButtonA20.Text; break;
                        case 5: rs = radioButtonA22.Text; break;
                        case 6: rs = radioButtonA24.Text; break;
                        case 7: rs = radioButtonA26.Text; break;
                        case 8: rs = ""; break;
                        case 9: rs = radioButtonA30.Text; break;
                        case 10: rs = radioButtonA3010.Text; break;
                        case 11: rs = radioButtonA3012.Text; break;
                        case 12: rs = radioButtonA3014.Text; break;
                        case 13: rs = radioButtonA3016.Text; break;
                        case 14: rs = radioButtonA3018.Text; break;
                        case 15: rs = radioButtonA3020.Text; break;
                        case 16: rs = checkBoxA32.Text; break;
                        case 17: rs = radioButtonA34.Text; break;
                        case 18: rs = ""; break;
                        case 19: rs = labelA37.Text; break;
                        case 20: rs = labelA38.Text; break;
                    }
                    break;
                case PagesEnum.PointPage:
                    switch (controlId)
                    {
                        case 1: rs = textBoxB10.Text; break;
                        case 2: rs = textBoxB12.Text; break;
                        case 3: rs = checkBoxB14.Text; break;
                        case 4: rs = labelB16.Text; break;
                        case 5: rs = radioButtonB20.Text; break;
                        case 6: rs = radioButtonB22.Text; break;
                        case 7: rs = radioButtonB24.Text; break;
                        case 8: rs = textBoxB26.Text; break;
                        case 9: rs = checkBoxB30.Text; break;
                    }
                    break;
                case PagesEnum.DuplicatesPage:
                    switch (controlId)
                    {
                        case 1: rs = checkBoxC12.Text; break;
                        case 2: rs = textBoxC20.Text; break;
                        case 3: rs = textBoxC22.Text; break;
                        case 4: rs = checkBoxC24.Text; break;
                        case 5: rs = textBoxC26.Text; break;
                    }
                    break;
                case PagesEnum.FieldCodes:
                    switch (controlId)
                    {
                        case 1: rs = checkBoxD10.Text; break;
                        case 2: rs = checkBoxD11.Text; break;
                        case 3: rs = checkBoxD12.Text; break;
                        case 4: rs = checkBoxD14.Text; break;
                    }
                    break;
                case PagesEnum.PreviewPage:
                    if (controlId == 1)
                    {
                        rs = checkBoxD10.Text;
                    }
                    break;
                case PagesEnum.ResultsPage:
                    switch (controlId)
                    {
                        case 1: rs = checkBoxF10.Text; break;
                        case 2: rs = checkBoxF12.Text; break;
                        case 3: rs = checkBoxF14.Text; break;
                        case 4: rs = checkBoxF16.Text; break;
                        case 5: rs = labelF16.Text; break;
                    }
                    break;

            }
            return rs;

        }

        /// <summary>
        /// Shows the file in the Preview tab. If the A26 delimiter option is not chosen, it also
        /// guesses the delimiter from the opening text. Any exception from reading the file
        /// replaces the preview with the message and the path.
        /// </summary>
        private void LoadPreview()
        {

            string ext = Path.GetExtension(fullFileName);
            // Upper-casing makes ".rtf" and ".RTF" both load as rich text.
            ext = ext.ToUpper();
            string name = Path.GetFileNameWithoutExtension(fullFileName);
            string folder = Path.GetDirectoryName(fullFileName);
            try
            {
                if (ext == ".RTF")
                {
                    richTextBox1.LoadFile(fullFileName, RichTextBoxStreamType.RichText);
                }
                else
                {
                    // Any other extension is read whole as plain text.
                    StreamReader sr = new StreamReader(fullFileName);
                    richTextBox1.Text = sr.ReadToEnd();
                    sr.Close();
                    sr = null;
                    richTextBox1.SelectionStart = 0;
                    richTextBox1.SelectionLength = 0;
                    if (!String.IsNullOrEmpty(richTextBox1.Text))
                    {
                        if (!radioButtonA26.Checked)
                        {
                            int ix = richTextBox1.Text.Length;
                            String scheck;
                            // Only the start of the text is sampled. Text longer than 256
                            // characters is cut to its first 256. Shorter text drops its last
                            // character, so a 10-character file checks 9.
                            if (ix > 256)
                            {
                                ix = 256;
                            }
                            else
                            {
                                ix--;
                            }
                            // Counters: index 0 counts spaces, index 1 counts tabs and index 2
                            // counts commas.
                            int[] ics = new int[3];
                            scheck = richTextBox1.Text.Substring(0, ix);
                            for (int i = 0; i < scheck.Length; i++)
                            {
                                char c = scheck[i];
                                if (c == ' ')
                                {
                                    ics[0]++;
                                }
                                else if (c == '\t')
                                {
                                    ics[1]++;
                                }
                                else if(c==',')
                                {
                                    ics[2]++;
                                }
                            }

                            // A delimiter is chosen only past a threshold, with commas first, then
                            // tabs, then spaces. For example, 4 commas and 10 spaces select comma
                            // (A24). 3 commas and 6 spaces select space (A20). If no count passes
                            // its threshold, the buttons are left alone.
                            if (ics[0] > 5 || ics[1] > 3 || ics[2] > 3)
                            {
                                if (ics[2] > 3)
                                {
                                    radioButtonA20.Checked = false;
                                    radioButtonA22.Checked = false;
                                    radioButtonA24.Checked = true;

                                }
                                else if (ics[1] > 3)
                                {
                                    radioButtonA20.Checked = false;
                                    radioButtonA22.Checked = true;
                                    radioButtonA24.Checked = false;

                                }
                                else if (ics[0] > 5)
                                {
                                    radioButtonA20.Checked = true;
                                    radioButtonA22.Checked = false;
                                    radioButtonA24.Checked = false;

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                richTextBox1.Text = ex.Message+" FILE: "+fullFileName;
            }
        }

        // ----------------------
        // boiler plate functions
        // ----------------------
        protected override void MCModalForm_TextChanged(object sender, EventArgs e)
        {
            // Errors are cleared on every change. The change is reported only after setup has
            // finished and when there are editable controls.
            ClearErrors();
            if (ControlCountEdit <= 0 || InternalFlag)
            {
                return;
            }
            PageKey = tabControl1.SelectedIndex.ToString();
            // The message name includes the current tab index, for example "<InputChanged2>" on
            // the Duplicates tab.
            SendMessage("<InputChanged" + PageKey + ">", tabControl1.SelectedIndex);
        }

        public override void ClearInputFields(int func)
        {
            // Clears only the fields of the tab currently shown.
            base.ClearInputFields(func, tabControl1.SelectedIndex);
        }

        #endregion

        #region Events
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The current tab is stored in PageKey so the next Load can reopen on it.
            PageKey = tabControl1.SelectedIndex.ToString();
            Final();
        }

        private void buttonStore_Click(object sender, EventArgs e)
        {
            PageKey = tabControl1.SelectedIndex.ToString();
            // The base Store runs before the page's data is built and sent with message id 74. The
            // dialog closes only if StoreComplete is then true, so a failed store keeps it open.
            base.Store();
            String dataCommand = "<Store" + PageKey + ">";
            SendMessage(74, GetData(dataCommand, tabControl1.SelectedIndex), Dac.ControlID);
            if (StoreComplete)
            {
                Final();
            }
        }

        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Leaving the current tab is refused while validation errors remain. The help topic is
            // updated whether or not the change is refused.
            e.Cancel = errorCount > 0;
            currentPage = (PagesEnum)(e.TabPageIndex);
            HelpTopic = helpTopics[e.TabPageIndex];
        }
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // RefreshInput can mark the form dirty. The earlier flag is restored so that just
            // switching tabs does not count as an edit.
            bool dirty = InputDirty;
            RefreshInput();
            if (dirty != InputDirty)
            {
                SetDirty(dirty);
            }
        }

        /// <summary>
        /// Ticking or unticking the north/east option relabels the field-order choices.
        /// </summary>
        private void checkBoxA32_CheckedChanged(object sender, EventArgs e)
        {
            SetDescriptions("FieldOrder");
        }

        private void buttonFromJob_Click(object sender, EventArgs e)
        {
            // Proposes the number after the highest point number in the job. The 1u keeps the
            // addition unsigned.
            textBoxB26.Text = App.PgmSet.IntegerText(Dac.mcd.GetHighestPointNo()+1u);
        }
        private void buttonFromSettings_Click(object sender, EventArgs e)
        {
            // Gives the same value SetDefaults uses for an empty numbering box.
            textBoxB26.Text = App.PgmSet.IntegerText(Dac.mcd.GetNextAvailablePointNo(true));
        }

        private void buttonFieldCodeSettings_Click(object sender, EventArgs e)
        {
            // The designer hides this button, so this handler runs only if it is made visible
            // elsewhere.
            SendMessage(74, GetData("<Start.Edit.Code.Settings"), Dac.ControlID);
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and layout. The six tab pages are added in the order General,
        /// Points, Duplicates, Field Codes, Preview, Results. That order fixes the tab indexes that
        /// PagesEnum, helpTopics and PageKey depend on, so reordering the pages here would break
        /// all three.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAsciiOpen));
            this.buttonCancel = new Button();
            this.buttonStore = new Button();
            this.tabControl1 = new TabControl();
            this.tabPageA00 = new TabPage();
            this.groupBoxA30 = new GroupBox();
            this.checkBoxA32 = new CheckBox();
            this.radioButtonA30 = new RadioButton();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.radioButtonA3010 = new RadioButton();
            this.radioButtonA3012 = new RadioButton();
            this.radioButtonA3014 = new RadioButton();
            this.radioButtonA3016 = new RadioButton();
            this.radioButtonA3018 = new RadioButton();
            this.radioButtonA3020 = new RadioButton();
            this.radioButtonA34 = new RadioButton();
            this.textBoxA36 = new ControlLib.DelayTextBox();
            this.labelA36 = new Label();
            this.groupBoxA20 = new GroupBox();
            this.textBoxA28 = new ControlLib.DelayTextBox();
            this.radioButtonA26 = new RadioButton();
            this.radioButtonA24 = new RadioButton();
            this.radioButtonA22 = new RadioButton();
            this.radioButtonA20 = new RadioButton();
            this.groupBoxA10 = new GroupBox();
            this.radioButtonA14 = new RadioButton();
            this.radioButtonA12 = new RadioButton();
            this.radioButtonA10 = new RadioButton();
            this.tabPageB00 = new TabPage();
            this.groupBoxB10 = new GroupBox();
            this.textBoxB16 = new ControlLib.DelayTextBox();
            this.labelB16 = new Label();
            this.checkBoxB14 = new CheckBox();
            this.textBoxB10 = new ControlLib.DelayTextBox();
            this.labelB10 = new Label();
            this.textBoxB12 = new ControlLib.DelayTextBox();
            this.labelB12 = new Label();
            this.groupBoxB20 = new GroupBox();
            this.checkBoxB30 = new CheckBox();
            this.buttonFromSettings = new Button();
            this.buttonFromJob = new Button();
            this.radioButtonB24 = new RadioButton();
            this.radioButtonB22 = new RadioButton();
            this.radioButtonB20 = new RadioButton();
            this.textBoxB26 = new ControlLib.DelayTextBox();
            this.labelB26 = new Label();
            this.tabPageC00 = new TabPage();
            this.groupBoxC20 = new GroupBox();
            this.textBoxC26 = new ControlLib.DelayTextBox();
            this.labelC26 = new Label();
            this.checkBoxC24 = new CheckBox();
            this.textBoxC22 = new ControlLib.DelayTextBox();
            this.labelC22 = new Label();
            this.labelC20 = new Label();
            this.textBoxC20 = new ControlLib.DelayTextBox();
            this.groupBoxC10 = new GroupBox();
            this.checkBoxC12 = new CheckBox();
            this.tabPageD00 = new TabPage();
            this.groupBoxD20 = new GroupBox();
            this.listView1 = new ListView();
            this.groupBoxD10 = new GroupBox();
            this.buttonFieldCodeSettings = new Button();
            this.checkBoxD11 = new CheckBox();
            this.checkBoxD14 = new CheckBox();
            this.checkBoxD12 = new CheckBox();
            this.checkBoxD10 = new CheckBox();
            this.tabPageE00 = new TabPage();
            this.groupBoxE10 = new GroupBox();
            this.richTextBox1 = new RichTextBox();
            this.tabPageF00 = new TabPage();
            this.groupBoxF10 = new GroupBox();
            this.checkBoxF16 = new CheckBox();
            this.labelF16 = new Label();
            this.textBoxF16 = new ControlLib.DelayTextBox();
            this.checkBoxF14 = new CheckBox();
            this.checkBoxF12 = new CheckBox();
            this.checkBoxF10 = new CheckBox();
            this.checkBox1 = new CheckBox();
            this.delayTextBox1 = new ControlLib.DelayTextBox();
            this.label1 = new Label();
            this.labelA38 = new Label();
            this.textBoxA38 = new ControlLib.DelayTextBox();
            this.labelA37 = new Label();
            this.textBoxA37 = new ControlLib.DelayTextBox();
            this.tabControl1.SuspendLayout();
            this.tabPageA00.SuspendLayout();
            this.groupBoxA30.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBoxA20.SuspendLayout();
            this.groupBoxA10.SuspendLayout();
            this.tabPageB00.SuspendLayout();
            this.groupBoxB10.SuspendLayout();
            this.groupBoxB20.SuspendLayout();
            this.tabPageC00.SuspendLayout();
            this.groupBoxC20.SuspendLayout();
            this.groupBoxC10.SuspendLayout();
            this.tabPageD00.SuspendLayout();
            this.groupBoxD20.SuspendLayout();
            this.groupBoxD10.SuspendLayout();
            this.tabPageE00.SuspendLayout();
            this.groupBoxE10.SuspendLayout();
            this.tabPageF00.SuspendLayout();
            this.groupBoxF10.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(288, 374);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 26);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(205, 374);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 26);
            this.buttonStore.TabIndex = 1;
            this.buttonStore.Text = "OK";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPageA00);
            this.tabControl1.Controls.Add(this.tabPageB00);
            this.tabControl1.Controls.Add(this.tabPageC00);
            this.tabControl1.Controls.Add(this.tabPageD00);
            this.tabControl1.Controls.Add(this.tabPageE00);
            this.tabControl1.Controls.Add(this.tabPageF00);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(352, 356);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.Selecting += new TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageA00
            // 
            this.tabPageA00.Controls.Add(this.groupBoxA30);
            this.tabPageA00.Controls.Add(this.groupBoxA20);
            this.tabPageA00.Controls.Add(this.groupBoxA10);
            this.tabPageA00.Location = new System.Drawing.Point(4, 22);
            this.tabPageA00.Name = "tabPageA00";
            this.tabPageA00.Padding = new Padding(3);
            this.tabPageA00.Size = new System.Drawing.Size(344, 330);
            this.tabPageA00.TabIndex = 4;
            this.tabPageA00.Text = "General";
            this.tabPageA00.UseVisualStyleBackColor = true;
            // 
            // groupBoxA30
            // 
            this.groupBoxA30.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxA30.Controls.Add(this.labelA38);
            this.groupBoxA30.Controls.Add(this.textBoxA38);
            this.groupBoxA30.Controls.Add(this.labelA37);
            this.groupBoxA30.Controls.Add(this.textBoxA37);
            this.groupBoxA30.Controls.Add(this.checkBoxA32);
            this.groupBoxA30.Controls.Add(this.radioButtonA30);
            this.groupBoxA30.Controls.Add(this.flowLayoutPanel1);
            this.groupBoxA30.Controls.Add(this.radioButtonA34);
            this.groupBoxA30.Controls.Add(this.textBoxA36);
            this.groupBoxA30.Controls.Add(this.labelA36);
            this.groupBoxA30.Location = new System.Drawing.Point(6, 144);
            this.groupBoxA30.Name = "groupBoxA30";
            this.groupBoxA30.Size = new System.Drawing.Size(295, 178);
            this.groupBoxA30.TabIndex = 2;
            this.groupBoxA30.TabStop = false;
            this.groupBoxA30.Text = "Field Order";
            // 
            // checkBoxA32
            // 
            this.checkBoxA32.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.checkBoxA32.Location = new System.Drawing.Point(12, 50);
            this.checkBoxA32.Name = "checkBoxA32";
            this.checkBoxA32.Size = new System.Drawing.Size(80, 47);
            this.checkBoxA32.TabIndex = 2;
            this.checkBoxA32.Text = "North/East (y/x)";
            this.checkBoxA32.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxA32.UseVisualStyleBackColor = true;
            this.checkBoxA32.CheckedChanged += new EventHandler(this.checkBoxA32_CheckedChanged);
            // 
            // radioButtonA30
            // 
            this.radioButtonA30.AutoSize = true;
            this.radioButtonA30.Location = new System.Drawing.Point(13, 19);
            this.radioButtonA30.Name = "radioButtonA30";
            this.radioButtonA30.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA30.TabIndex = 0;
            this.radioButtonA30.Text = "checkBox2";
            this.radioButtonA30.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.AutoScrollMargin = new System.Drawing.Size(2, 2);
            this.flowLayoutPanel1.BorderStyle = BorderStyle.FixedSingle;
            this.flowLayoutPanel1.Controls.Add(this.radioButtonA3010);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonA3012);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonA3014);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonA3016);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonA3018);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonA3020);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(97, 16);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(192, 94);
            this.flowLayoutPanel1.TabIndex = 1;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // radioButtonA3010
            // 
            this.radioButtonA3010.AutoSize = true;
            this.radioButtonA3010.Location = new System.Drawing.Point(6, 3);
            this.radioButtonA3010.Margin = new Padding(6, 3, 3, 2);
            this.radioButtonA3010.Name = "radioButtonA3010";
            this.radioButtonA3010.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA3010.TabIndex = 0;
            this.radioButtonA3010.Text = "checkBox2";
            this.radioButtonA3010.UseVisualStyleBackColor = true;
            // 
            // radioButtonA3012
            // 
            this.radioButtonA3012.AutoSize = true;
            this.radioButtonA3012.Location = new System.Drawing.Point(6, 25);
            this.radioButtonA3012.Margin = new Padding(6, 3, 3, 2);
            this.radioButtonA3012.Name = "radioButtonA3012";
            this.radioButtonA3012.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA3012.TabIndex = 1;
            this.radioButtonA3012.Text = "checkBox2";
            this.radioButtonA3012.UseVisualStyleBackColor = true;
            // 
            // radioButtonA3014
            // 
            this.radioButtonA3014.AutoSize = true;
            this.radioButtonA3014.Location = new System.Drawing.Point(6, 47);
            this.radioButtonA3014.Margin = new Padding(6, 3, 3, 2);
            this.radioButtonA3014.Name = "radioButtonA3014";
            this.radioButtonA3014.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA3014.TabIndex = 2;
            this.radioButtonA3014.Text = "checkBox2";
            this.radioButtonA3014.UseVisualStyleBackColor = true;
            // 
            // radioButtonA3016
            // 
            this.radioButtonA3016.AutoSize = true;
            this.radioButtonA3016.Location = new System.Drawing.Point(6, 69);
            this.radioButtonA3016.Margin = new Padding(6, 3, 3, 2);
            this.radioButtonA3016.Name = "radioButtonA3016";
            this.radioButtonA3016.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA3016.TabIndex = 3;
            this.radioButtonA3016.Text = "checkBox2";
            this.radioButtonA3016.UseVisualStyleBackColor = true;
            // 
            // radioButtonA3018
            // 
            this.radioButtonA3018.AutoSize = true;
            this.radioButtonA3018.Location = new System.Drawing.Point(6, 91);
            this.radioButtonA3018.Margin = new Padding(6, 3, 3, 2);
            this.radioButtonA3018.Name = "radioButtonA3018";
            this.radioButtonA3018.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA3018.TabIndex = 4;
            this.radioButtonA3018.Text = "checkBox2";
            this.radioButtonA3018.UseVisualStyleBackColor = true;
            // 
            // radioButtonA3020
            // 
            this.radioButtonA3020.AutoSize = true;
            this.radioButtonA3020.Location = new System.Drawing.Point(6, 113);
            this.radioButtonA3020.Margin = new Padding(6, 3, 3, 2);
            this.radioButtonA3020.Name = "radioButtonA3020";
            this.radioButtonA3020.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA3020.TabIndex = 5;
            this.radioButtonA3020.Text = "checkBox2";
            this.radioButtonA3020.UseVisualStyleBackColor = true;
            // 
            // radioButtonA34
            // 
            this.radioButtonA34.AutoSize = true;
            this.radioButtonA34.Location = new System.Drawing.Point(13, 117);
            this.radioButtonA34.Name = "radioButtonA34";
            this.radioButtonA34.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA34.TabIndex = 3;
            this.radioButtonA34.Text = "checkBox2";
            this.radioButtonA34.UseVisualStyleBackColor = true;
            // 
            // textBoxA36
            // 
            this.textBoxA36.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxA36.HideOnEnter = false;
            this.textBoxA36.Location = new System.Drawing.Point(97, 116);
            this.textBoxA36.Name = "textBoxA36";
            this.textBoxA36.Size = new System.Drawing.Size(182, 20);
            this.textBoxA36.TabIndex = 4;
            this.textBoxA36.UpperCase = false;
            // 
            // labelA36
            // 
            this.labelA36.AutoSize = true;
            this.labelA36.Location = new System.Drawing.Point(9, 145);
            this.labelA36.Name = "labelA36";
            this.labelA36.Size = new System.Drawing.Size(44, 13);
            this.labelA36.TabIndex = 5;
            this.labelA36.Text = "Number";
            // 
            // groupBoxA20
            // 
            this.groupBoxA20.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxA20.Controls.Add(this.textBoxA28);
            this.groupBoxA20.Controls.Add(this.radioButtonA26);
            this.groupBoxA20.Controls.Add(this.radioButtonA24);
            this.groupBoxA20.Controls.Add(this.radioButtonA22);
            this.groupBoxA20.Controls.Add(this.radioButtonA20);
            this.groupBoxA20.Location = new System.Drawing.Point(6, 71);
            this.groupBoxA20.Name = "groupBoxA20";
            this.groupBoxA20.Size = new System.Drawing.Size(295, 70);
            this.groupBoxA20.TabIndex = 1;
            this.groupBoxA20.TabStop = false;
            this.groupBoxA20.Text = "delimeters";
            // 
            // textBoxA28
            // 
            this.textBoxA28.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxA28.HideOnEnter = false;
            this.textBoxA28.Location = new System.Drawing.Point(96, 42);
            this.textBoxA28.Name = "textBoxA28";
            this.textBoxA28.Size = new System.Drawing.Size(183, 20);
            this.textBoxA28.TabIndex = 12;
            this.textBoxA28.UpperCase = false;
            // 
            // radioButtonA26
            // 
            this.radioButtonA26.AutoSize = true;
            this.radioButtonA26.Location = new System.Drawing.Point(13, 42);
            this.radioButtonA26.Name = "radioButtonA26";
            this.radioButtonA26.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA26.TabIndex = 10;
            this.radioButtonA26.Text = "checkBox2";
            this.radioButtonA26.UseVisualStyleBackColor = true;
            // 
            // radioButtonA24
            // 
            this.radioButtonA24.AutoSize = true;
            this.radioButtonA24.Location = new System.Drawing.Point(183, 19);
            this.radioButtonA24.Name = "radioButtonA24";
            this.radioButtonA24.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA24.TabIndex = 9;
            this.radioButtonA24.Text = "checkBox2";
            this.radioButtonA24.UseVisualStyleBackColor = true;
            // 
            // radioButtonA22
            // 
            this.radioButtonA22.AutoSize = true;
            this.radioButtonA22.Location = new System.Drawing.Point(98, 19);
            this.radioButtonA22.Name = "radioButtonA22";
            this.radioButtonA22.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA22.TabIndex = 8;
            this.radioButtonA22.Text = "checkBox2";
            this.radioButtonA22.UseVisualStyleBackColor = true;
            // 
            // radioButtonA20
            // 
            this.radioButtonA20.AutoSize = true;
            this.radioButtonA20.Location = new System.Drawing.Point(13, 19);
            this.radioButtonA20.Name = "radioButtonA20";
            this.radioButtonA20.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA20.TabIndex = 6;
            this.radioButtonA20.Text = "checkBox2";
            this.radioButtonA20.UseVisualStyleBackColor = true;
            // 
            // groupBoxA10
            // 
            this.groupBoxA10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxA10.Controls.Add(this.radioButtonA14);
            this.groupBoxA10.Controls.Add(this.radioButtonA12);
            this.groupBoxA10.Controls.Add(this.radioButtonA10);
            this.groupBoxA10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxA10.Name = "groupBoxA10";
            this.groupBoxA10.Size = new System.Drawing.Size(295, 63);
            this.groupBoxA10.TabIndex = 0;
            this.groupBoxA10.TabStop = false;
            this.groupBoxA10.Text = "Units";
            // 
            // radioButtonA14
            // 
            this.radioButtonA14.AutoSize = true;
            this.radioButtonA14.Location = new System.Drawing.Point(177, 40);
            this.radioButtonA14.Name = "radioButtonA14";
            this.radioButtonA14.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA14.TabIndex = 5;
            this.radioButtonA14.Text = "checkBox2";
            this.radioButtonA14.UseVisualStyleBackColor = true;
            // 
            // radioButtonA12
            // 
            this.radioButtonA12.AutoSize = true;
            this.radioButtonA12.Location = new System.Drawing.Point(13, 40);
            this.radioButtonA12.Name = "radioButtonA12";
            this.radioButtonA12.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA12.TabIndex = 4;
            this.radioButtonA12.Text = "checkBox2";
            this.radioButtonA12.UseVisualStyleBackColor = true;
            // 
            // radioButtonA10
            // 
            this.radioButtonA10.AutoSize = true;
            this.radioButtonA10.Location = new System.Drawing.Point(13, 19);
            this.radioButtonA10.Name = "radioButtonA10";
            this.radioButtonA10.Size = new System.Drawing.Size(79, 17);
            this.radioButtonA10.TabIndex = 3;
            this.radioButtonA10.Text = "checkBox2";
            this.radioButtonA10.UseVisualStyleBackColor = true;
            // 
            // tabPageB00
            // 
            this.tabPageB00.Controls.Add(this.groupBoxB10);
            this.tabPageB00.Controls.Add(this.groupBoxB20);
            this.tabPageB00.Location = new System.Drawing.Point(4, 22);
            this.tabPageB00.Name = "tabPageB00";
            this.tabPageB00.Padding = new Padding(3);
            this.tabPageB00.Size = new System.Drawing.Size(344, 330);
            this.tabPageB00.TabIndex = 0;
            this.tabPageB00.Text = "Points";
            this.tabPageB00.UseVisualStyleBackColor = true;
            // 
            // groupBoxB10
            // 
            this.groupBoxB10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxB10.Controls.Add(this.textBoxB16);
            this.groupBoxB10.Controls.Add(this.labelB16);
            this.groupBoxB10.Controls.Add(this.checkBoxB14);
            this.groupBoxB10.Controls.Add(this.textBoxB10);
            this.groupBoxB10.Controls.Add(this.labelB10);
            this.groupBoxB10.Controls.Add(this.textBoxB12);
            this.groupBoxB10.Controls.Add(this.labelB12);
            this.groupBoxB10.Location = new System.Drawing.Point(7, 6);
            this.groupBoxB10.Name = "groupBoxB10";
            this.groupBoxB10.Size = new System.Drawing.Size(300, 136);
            this.groupBoxB10.TabIndex = 0;
            this.groupBoxB10.TabStop = false;
            this.groupBoxB10.Text = "Defaults";
            // 
            // textBoxB16
            // 
            this.textBoxB16.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxB16.HideOnEnter = false;
            this.textBoxB16.Location = new System.Drawing.Point(154, 101);
            this.textBoxB16.Name = "textBoxB16";
            this.textBoxB16.Size = new System.Drawing.Size(128, 20);
            this.textBoxB16.TabIndex = 9;
            this.textBoxB16.UpperCase = false;
            // 
            // labelB16
            // 
            this.labelB16.AutoSize = true;
            this.labelB16.Location = new System.Drawing.Point(40, 104);
            this.labelB16.Name = "labelB16";
            this.labelB16.Size = new System.Drawing.Size(94, 13);
            this.labelB16.TabIndex = 8;
            this.labelB16.Text = "Height Lower Limit";
            // 
            // checkBoxB14
            // 
            this.checkBoxB14.AutoSize = true;
            this.checkBoxB14.Location = new System.Drawing.Point(15, 75);
            this.checkBoxB14.Name = "checkBoxB14";
            this.checkBoxB14.Size = new System.Drawing.Size(129, 17);
            this.checkBoxB14.TabIndex = 8;
            this.checkBoxB14.Text = "Use Height Threshold";
            this.checkBoxB14.UseVisualStyleBackColor = true;
            // 
            // textBoxB10
            // 
            this.textBoxB10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxB10.HideOnEnter = false;
            this.textBoxB10.Location = new System.Drawing.Point(156, 19);
            this.textBoxB10.Name = "textBoxB10";
            this.textBoxB10.Size = new System.Drawing.Size(128, 20);
            this.textBoxB10.TabIndex = 1;
            this.textBoxB10.UpperCase = false;
            // 
            // labelB10
            // 
            this.labelB10.AutoSize = true;
            this.labelB10.Location = new System.Drawing.Point(7, 22);
            this.labelB10.Name = "labelB10";
            this.labelB10.Size = new System.Drawing.Size(44, 13);
            this.labelB10.TabIndex = 0;
            this.labelB10.Text = "Number";
            // 
            // textBoxB12
            // 
            this.textBoxB12.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxB12.HideOnEnter = false;
            this.textBoxB12.Location = new System.Drawing.Point(156, 45);
            this.textBoxB12.Name = "textBoxB12";
            this.textBoxB12.Size = new System.Drawing.Size(128, 20);
            this.textBoxB12.TabIndex = 3;
            this.textBoxB12.UpperCase = false;
            // 
            // labelB12
            // 
            this.labelB12.AutoSize = true;
            this.labelB12.Location = new System.Drawing.Point(7, 48);
            this.labelB12.Name = "labelB12";
            this.labelB12.Size = new System.Drawing.Size(33, 13);
            this.labelB12.TabIndex = 2;
            this.labelB12.Text = "Decp";
            // 
            // groupBoxB20
            // 
            this.groupBoxB20.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxB20.Controls.Add(this.checkBoxB30);
            this.groupBoxB20.Controls.Add(this.buttonFromSettings);
            this.groupBoxB20.Controls.Add(this.buttonFromJob);
            this.groupBoxB20.Controls.Add(this.radioButtonB24);
            this.groupBoxB20.Controls.Add(this.radioButtonB22);
            this.groupBoxB20.Controls.Add(this.radioButtonB20);
            this.groupBoxB20.Controls.Add(this.textBoxB26);
            this.groupBoxB20.Controls.Add(this.labelB26);
            this.groupBoxB20.Location = new System.Drawing.Point(6, 148);
            this.groupBoxB20.Name = "groupBoxB20";
            this.groupBoxB20.Size = new System.Drawing.Size(301, 173);
            this.groupBoxB20.TabIndex = 1;
            this.groupBoxB20.TabStop = false;
            this.groupBoxB20.Text = "Numbering";
            // 
            // checkBoxB30
            // 
            this.checkBoxB30.AutoSize = true;
            this.checkBoxB30.Location = new System.Drawing.Point(11, 151);
            this.checkBoxB30.Name = "checkBoxB30";
            this.checkBoxB30.Size = new System.Drawing.Size(74, 17);
            this.checkBoxB30.TabIndex = 7;
            this.checkBoxB30.Text = "checkBox";
            this.checkBoxB30.UseVisualStyleBackColor = true;
            // 
            // buttonFromSettings
            // 
            this.buttonFromSettings.Location = new System.Drawing.Point(87, 122);
            this.buttonFromSettings.Name = "buttonFromSettings";
            this.buttonFromSettings.Size = new System.Drawing.Size(96, 22);
            this.buttonFromSettings.TabIndex = 5;
            this.buttonFromSettings.Text = "button1";
            this.buttonFromSettings.UseVisualStyleBackColor = true;
            this.buttonFromSettings.Click += new EventHandler(this.buttonFromSettings_Click);
            // 
            // buttonFromJob
            // 
            this.buttonFromJob.Location = new System.Drawing.Point(189, 122);
            this.buttonFromJob.Name = "buttonFromJob";
            this.buttonFromJob.Size = new System.Drawing.Size(94, 22);
            this.buttonFromJob.TabIndex = 6;
            this.buttonFromJob.Text = "button1";
            this.buttonFromJob.UseVisualStyleBackColor = true;
            this.buttonFromJob.Click += new EventHandler(this.buttonFromJob_Click);
            // 
            // radioButtonB24
            // 
            this.radioButtonB24.AutoSize = true;
            this.radioButtonB24.Location = new System.Drawing.Point(11, 65);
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
            // textBoxB26
            // 
            this.textBoxB26.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxB26.HideOnEnter = false;
            this.textBoxB26.Location = new System.Drawing.Point(157, 96);
            this.textBoxB26.Name = "textBoxB26";
            this.textBoxB26.Size = new System.Drawing.Size(127, 20);
            this.textBoxB26.TabIndex = 4;
            this.textBoxB26.UpperCase = false;
            // 
            // labelB26
            // 
            this.labelB26.AutoSize = true;
            this.labelB26.Location = new System.Drawing.Point(8, 96);
            this.labelB26.Name = "labelB26";
            this.labelB26.Size = new System.Drawing.Size(44, 13);
            this.labelB26.TabIndex = 3;
            this.labelB26.Text = "Number";
            // 
            // tabPageC00
            // 
            this.tabPageC00.Controls.Add(this.groupBoxC20);
            this.tabPageC00.Controls.Add(this.groupBoxC10);
            this.tabPageC00.Location = new System.Drawing.Point(4, 22);
            this.tabPageC00.Name = "tabPageC00";
            this.tabPageC00.Padding = new Padding(3);
            this.tabPageC00.Size = new System.Drawing.Size(344, 330);
            this.tabPageC00.TabIndex = 1;
            this.tabPageC00.Text = "Duplicates";
            this.tabPageC00.UseVisualStyleBackColor = true;
            // 
            // groupBoxC20
            // 
            this.groupBoxC20.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxC20.Controls.Add(this.textBoxC26);
            this.groupBoxC20.Controls.Add(this.labelC26);
            this.groupBoxC20.Controls.Add(this.checkBoxC24);
            this.groupBoxC20.Controls.Add(this.textBoxC22);
            this.groupBoxC20.Controls.Add(this.labelC22);
            this.groupBoxC20.Controls.Add(this.labelC20);
            this.groupBoxC20.Controls.Add(this.textBoxC20);
            this.groupBoxC20.Location = new System.Drawing.Point(6, 62);
            this.groupBoxC20.Name = "groupBoxC20";
            this.groupBoxC20.Size = new System.Drawing.Size(266, 137);
            this.groupBoxC20.TabIndex = 1;
            this.groupBoxC20.TabStop = false;
            this.groupBoxC20.Text = "Point Height";
            // 
            // textBoxC26
            // 
            this.textBoxC26.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxC26.HideOnEnter = false;
            this.textBoxC26.Location = new System.Drawing.Point(157, 103);
            this.textBoxC26.Name = "textBoxC26";
            this.textBoxC26.Size = new System.Drawing.Size(92, 20);
            this.textBoxC26.TabIndex = 6;
            this.textBoxC26.UpperCase = false;
            // 
            // labelC26
            // 
            this.labelC26.AutoSize = true;
            this.labelC26.Location = new System.Drawing.Point(8, 106);
            this.labelC26.Name = "labelC26";
            this.labelC26.Size = new System.Drawing.Size(44, 13);
            this.labelC26.TabIndex = 5;
            this.labelC26.Text = "Number";
            // 
            // checkBoxC24
            // 
            this.checkBoxC24.AutoSize = true;
            this.checkBoxC24.Location = new System.Drawing.Point(11, 78);
            this.checkBoxC24.Name = "checkBoxC24";
            this.checkBoxC24.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC24.TabIndex = 4;
            this.checkBoxC24.Text = "checkBox1";
            this.checkBoxC24.UseVisualStyleBackColor = true;
            // 
            // textBoxC22
            // 
            this.textBoxC22.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxC22.HideOnEnter = false;
            this.textBoxC22.Location = new System.Drawing.Point(157, 45);
            this.textBoxC22.Name = "textBoxC22";
            this.textBoxC22.Size = new System.Drawing.Size(92, 20);
            this.textBoxC22.TabIndex = 3;
            this.textBoxC22.UpperCase = false;
            // 
            // labelC22
            // 
            this.labelC22.AutoSize = true;
            this.labelC22.Location = new System.Drawing.Point(8, 48);
            this.labelC22.Name = "labelC22";
            this.labelC22.Size = new System.Drawing.Size(44, 13);
            this.labelC22.TabIndex = 2;
            this.labelC22.Text = "Number";
            // 
            // labelC20
            // 
            this.labelC20.AutoSize = true;
            this.labelC20.Location = new System.Drawing.Point(8, 22);
            this.labelC20.Name = "labelC20";
            this.labelC20.Size = new System.Drawing.Size(44, 13);
            this.labelC20.TabIndex = 0;
            this.labelC20.Text = "Number";
            // 
            // textBoxC20
            // 
            this.textBoxC20.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxC20.HideOnEnter = false;
            this.textBoxC20.Location = new System.Drawing.Point(157, 19);
            this.textBoxC20.Name = "textBoxC20";
            this.textBoxC20.Size = new System.Drawing.Size(92, 20);
            this.textBoxC20.TabIndex = 1;
            this.textBoxC20.UpperCase = false;
            // 
            // groupBoxC10
            // 
            this.groupBoxC10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxC10.Controls.Add(this.checkBoxC12);
            this.groupBoxC10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxC10.Name = "groupBoxC10";
            this.groupBoxC10.Size = new System.Drawing.Size(266, 50);
            this.groupBoxC10.TabIndex = 0;
            this.groupBoxC10.TabStop = false;
            this.groupBoxC10.Text = "Point Numbers";
            // 
            // checkBoxC12
            // 
            this.checkBoxC12.AutoSize = true;
            this.checkBoxC12.Location = new System.Drawing.Point(11, 19);
            this.checkBoxC12.Name = "checkBoxC12";
            this.checkBoxC12.Size = new System.Drawing.Size(80, 17);
            this.checkBoxC12.TabIndex = 1;
            this.checkBoxC12.Text = "checkBox1";
            this.checkBoxC12.UseVisualStyleBackColor = true;
            // 
            // tabPageD00
            // 
            this.tabPageD00.Controls.Add(this.groupBoxD20);
            this.tabPageD00.Controls.Add(this.groupBoxD10);
            this.tabPageD00.Location = new System.Drawing.Point(4, 22);
            this.tabPageD00.Name = "tabPageD00";
            this.tabPageD00.Padding = new Padding(3);
            this.tabPageD00.Size = new System.Drawing.Size(344, 330);
            this.tabPageD00.TabIndex = 2;
            this.tabPageD00.Text = "Field Codes";
            this.tabPageD00.UseVisualStyleBackColor = true;
            // 
            // groupBoxD20
            // 
            this.groupBoxD20.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxD20.Controls.Add(this.listView1);
            this.groupBoxD20.Location = new System.Drawing.Point(6, 106);
            this.groupBoxD20.Name = "groupBoxD20";
            this.groupBoxD20.Size = new System.Drawing.Size(309, 210);
            this.groupBoxD20.TabIndex = 2;
            this.groupBoxD20.TabStop = false;
            this.groupBoxD20.Text = "Name Translation";
            // 
            // listView1
            // 
            this.listView1.CausesValidation = false;
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.Location = new System.Drawing.Point(3, 16);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(303, 191);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // groupBoxD10
            // 
            this.groupBoxD10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxD10.Controls.Add(this.buttonFieldCodeSettings);
            this.groupBoxD10.Controls.Add(this.checkBoxD11);
            this.groupBoxD10.Controls.Add(this.checkBoxD14);
            this.groupBoxD10.Controls.Add(this.checkBoxD12);
            this.groupBoxD10.Controls.Add(this.checkBoxD10);
            this.groupBoxD10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxD10.Name = "groupBoxD10";
            this.groupBoxD10.Size = new System.Drawing.Size(309, 94);
            this.groupBoxD10.TabIndex = 0;
            this.groupBoxD10.TabStop = false;
            this.groupBoxD10.Text = "Symbols";
            // 
            // buttonFieldCodeSettings
            // 
            this.buttonFieldCodeSettings.Location = new System.Drawing.Point(207, 61);
            this.buttonFieldCodeSettings.Name = "buttonFieldCodeSettings";
            this.buttonFieldCodeSettings.Size = new System.Drawing.Size(96, 22);
            this.buttonFieldCodeSettings.TabIndex = 6;
            this.buttonFieldCodeSettings.Text = "Field Codes";
            this.buttonFieldCodeSettings.UseVisualStyleBackColor = true;
            this.buttonFieldCodeSettings.Visible = false;
            this.buttonFieldCodeSettings.Click += new EventHandler(this.buttonFieldCodeSettings_Click);
            // 
            // checkBoxD11
            // 
            this.checkBoxD11.AutoSize = true;
            this.checkBoxD11.Location = new System.Drawing.Point(160, 19);
            this.checkBoxD11.Name = "checkBoxD11";
            this.checkBoxD11.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD11.TabIndex = 1;
            this.checkBoxD11.Text = "checkBox1";
            this.checkBoxD11.UseVisualStyleBackColor = true;
            // 
            // checkBoxD14
            // 
            this.checkBoxD14.AutoSize = true;
            this.checkBoxD14.Location = new System.Drawing.Point(27, 65);
            this.checkBoxD14.Name = "checkBoxD14";
            this.checkBoxD14.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD14.TabIndex = 3;
            this.checkBoxD14.Text = "checkBox1";
            this.checkBoxD14.UseVisualStyleBackColor = true;
            // 
            // checkBoxD12
            // 
            this.checkBoxD12.AutoSize = true;
            this.checkBoxD12.Location = new System.Drawing.Point(6, 42);
            this.checkBoxD12.Name = "checkBoxD12";
            this.checkBoxD12.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD12.TabIndex = 2;
            this.checkBoxD12.Text = "checkBox1";
            this.checkBoxD12.UseVisualStyleBackColor = true;
            // 
            // checkBoxD10
            // 
            this.checkBoxD10.AutoSize = true;
            this.checkBoxD10.Location = new System.Drawing.Point(6, 19);
            this.checkBoxD10.Name = "checkBoxD10";
            this.checkBoxD10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxD10.TabIndex = 0;
            this.checkBoxD10.Text = "checkBox1";
            this.checkBoxD10.UseVisualStyleBackColor = true;
            // 
            // tabPageE00
            // 
            this.tabPageE00.Controls.Add(this.groupBoxE10);
            this.tabPageE00.Location = new System.Drawing.Point(4, 22);
            this.tabPageE00.Name = "tabPageE00";
            this.tabPageE00.Padding = new Padding(3);
            this.tabPageE00.Size = new System.Drawing.Size(344, 330);
            this.tabPageE00.TabIndex = 3;
            this.tabPageE00.Text = "Preview";
            this.tabPageE00.UseVisualStyleBackColor = true;
            // 
            // groupBoxE10
            // 
            this.groupBoxE10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxE10.Controls.Add(this.richTextBox1);
            this.groupBoxE10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxE10.Name = "groupBoxE10";
            this.groupBoxE10.Size = new System.Drawing.Size(309, 315);
            this.groupBoxE10.TabIndex = 11;
            this.groupBoxE10.TabStop = false;
            this.groupBoxE10.Text = "Annotation";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Dock = DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(3, 16);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(303, 296);
            this.richTextBox1.TabIndex = 3;
            this.richTextBox1.Text = "";
            // 
            // tabPageF00
            // 
            this.tabPageF00.Controls.Add(this.groupBoxF10);
            this.tabPageF00.Location = new System.Drawing.Point(4, 22);
            this.tabPageF00.Name = "tabPageF00";
            this.tabPageF00.Padding = new Padding(3);
            this.tabPageF00.Size = new System.Drawing.Size(344, 330);
            this.tabPageF00.TabIndex = 5;
            this.tabPageF00.Text = "Results";
            this.tabPageF00.UseVisualStyleBackColor = true;
            // 
            // groupBoxF10
            // 
            this.groupBoxF10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.groupBoxF10.Controls.Add(this.checkBoxF16);
            this.groupBoxF10.Controls.Add(this.labelF16);
            this.groupBoxF10.Controls.Add(this.textBoxF16);
            this.groupBoxF10.Controls.Add(this.checkBoxF14);
            this.groupBoxF10.Controls.Add(this.checkBoxF12);
            this.groupBoxF10.Controls.Add(this.checkBoxF10);
            this.groupBoxF10.Location = new System.Drawing.Point(6, 6);
            this.groupBoxF10.Name = "groupBoxF10";
            this.groupBoxF10.Size = new System.Drawing.Size(309, 145);
            this.groupBoxF10.TabIndex = 0;
            this.groupBoxF10.TabStop = false;
            this.groupBoxF10.Text = "Symbols";
            // 
            // checkBoxF16
            // 
            this.checkBoxF16.AutoSize = true;
            this.checkBoxF16.Location = new System.Drawing.Point(6, 88);
            this.checkBoxF16.Name = "checkBoxF16";
            this.checkBoxF16.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF16.TabIndex = 3;
            this.checkBoxF16.Text = "checkBox1";
            this.checkBoxF16.UseVisualStyleBackColor = true;
            // 
            // labelF16
            // 
            this.labelF16.AutoSize = true;
            this.labelF16.Location = new System.Drawing.Point(36, 116);
            this.labelF16.Name = "labelF16";
            this.labelF16.Size = new System.Drawing.Size(44, 13);
            this.labelF16.TabIndex = 4;
            this.labelF16.Text = "Number";
            // 
            // textBoxF16
            // 
            this.textBoxF16.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxF16.HideOnEnter = false;
            this.textBoxF16.Location = new System.Drawing.Point(145, 113);
            this.textBoxF16.Name = "textBoxF16";
            this.textBoxF16.Size = new System.Drawing.Size(132, 20);
            this.textBoxF16.TabIndex = 5;
            this.textBoxF16.UpperCase = false;
            // 
            // checkBoxF14
            // 
            this.checkBoxF14.AutoSize = true;
            this.checkBoxF14.Location = new System.Drawing.Point(6, 65);
            this.checkBoxF14.Name = "checkBoxF14";
            this.checkBoxF14.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF14.TabIndex = 2;
            this.checkBoxF14.Text = "checkBox1";
            this.checkBoxF14.UseVisualStyleBackColor = true;
            // 
            // checkBoxF12
            // 
            this.checkBoxF12.AutoSize = true;
            this.checkBoxF12.Location = new System.Drawing.Point(6, 42);
            this.checkBoxF12.Name = "checkBoxF12";
            this.checkBoxF12.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF12.TabIndex = 1;
            this.checkBoxF12.Text = "checkBox1";
            this.checkBoxF12.UseVisualStyleBackColor = true;
            // 
            // checkBoxF10
            // 
            this.checkBoxF10.AutoSize = true;
            this.checkBoxF10.Location = new System.Drawing.Point(6, 19);
            this.checkBoxF10.Name = "checkBoxF10";
            this.checkBoxF10.Size = new System.Drawing.Size(80, 17);
            this.checkBoxF10.TabIndex = 0;
            this.checkBoxF10.Text = "checkBox1";
            this.checkBoxF10.UseVisualStyleBackColor = true;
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
            this.delayTextBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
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
            // labelA38
            // 
            this.labelA38.AutoSize = true;
            this.labelA38.Location = new System.Drawing.Point(191, 145);
            this.labelA38.Name = "labelA38";
            this.labelA38.Size = new System.Drawing.Size(44, 13);
            this.labelA38.TabIndex = 13;
            this.labelA38.Text = "Number";
            // 
            // textBoxA38
            // 
            this.textBoxA38.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxA38.HideOnEnter = false;
            this.textBoxA38.Location = new System.Drawing.Point(240, 142);
            this.textBoxA38.Name = "textBoxA38";
            this.textBoxA38.Size = new System.Drawing.Size(39, 20);
            this.textBoxA38.TabIndex = 12;
            this.textBoxA38.UpperCase = false;
            // 
            // labelA37
            // 
            this.labelA37.AutoSize = true;
            this.labelA37.Location = new System.Drawing.Point(95, 145);
            this.labelA37.Name = "labelA37";
            this.labelA37.Size = new System.Drawing.Size(44, 13);
            this.labelA37.TabIndex = 11;
            this.labelA37.Text = "Number";
            // 
            // textBoxA37
            // 
            this.textBoxA37.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxA37.HideOnEnter = false;
            this.textBoxA37.Location = new System.Drawing.Point(144, 142);
            this.textBoxA37.Name = "textBoxA37";
            this.textBoxA37.Size = new System.Drawing.Size(39, 20);
            this.textBoxA37.TabIndex = 10;
            this.textBoxA37.UpperCase = false;
            // 
            // FrmAsciiOpen
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(377, 412);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAsciiOpen";
            this.ShowInTaskbar = false;
            this.Text = "Open ASCII Points File";
            this.tabControl1.ResumeLayout(false);
            this.tabPageA00.ResumeLayout(false);
            this.groupBoxA30.ResumeLayout(false);
            this.groupBoxA30.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.groupBoxA20.ResumeLayout(false);
            this.groupBoxA20.PerformLayout();
            this.groupBoxA10.ResumeLayout(false);
            this.groupBoxA10.PerformLayout();
            this.tabPageB00.ResumeLayout(false);
            this.groupBoxB10.ResumeLayout(false);
            this.groupBoxB10.PerformLayout();
            this.groupBoxB20.ResumeLayout(false);
            this.groupBoxB20.PerformLayout();
            this.tabPageC00.ResumeLayout(false);
            this.groupBoxC20.ResumeLayout(false);
            this.groupBoxC20.PerformLayout();
            this.groupBoxC10.ResumeLayout(false);
            this.groupBoxC10.PerformLayout();
            this.tabPageD00.ResumeLayout(false);
            this.groupBoxD20.ResumeLayout(false);
            this.groupBoxD10.ResumeLayout(false);
            this.groupBoxD10.PerformLayout();
            this.tabPageE00.ResumeLayout(false);
            this.groupBoxE10.ResumeLayout(false);
            this.tabPageF00.ResumeLayout(false);
            this.groupBoxF10.ResumeLayout(false);
            this.groupBoxF10.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }



}
