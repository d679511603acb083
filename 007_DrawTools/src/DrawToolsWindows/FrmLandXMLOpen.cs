/*
 * Collects the options for opening a LandXML file on three tab pages: element types to import,
 * point defaults and numbering, and result symbols and the point selection name. The caller passes
 * the file path and a tip text through SetExtraStringData before the form loads. On load they are
 * shown, the path read-only, and SetDefaults fills any empty fields. Each editable control has a
 * global index, and PageRanges splits those indexes by page; GetCurrentControl and GetFieldName
 * turn an index back into a page and an offset. Open and Cancel send or finish with a page key
 * taken from the selected tab. Checking Preview parses the file and shows it as a tree whose depth
 * is capped by the Levels box.
 */
using System;
using System.Windows.Forms;
using Drawing = System.Drawing;
using Mc = File_MCD.MC_Constants;
using System.IO;
using System.Xml;

namespace DrawToolsWindows
{
    partial class FrmLandXMLOpen : MCModalForm
    {
        /// <summary>
        /// Values follow the tab page order of tabControl1: Elements is 0, Points is 1 and Results
        /// is 2. PagesAvailable is the page count, not a page.
        /// </summary>
        public enum PagesEnum
        {
            GeneralPage = 0,
            PointPage = 1,
            ResultsPage = 2,
            PagesAvailable = 3
        }

        /// <summary>
        /// Changed by tabControl1_Selecting to the index of the page being selected.
        /// </summary>
        PagesEnum currentPage = PagesEnum.GeneralPage;

        /// <summary>
        /// Set by SetExtraStringData("Load"). It fills the read-only file name box on load and
        /// gives the default point selection name in GetExtraData.
        /// </summary>
        private string filepath = "";
        private string tips = "";

        // PreviewTree, if selected makes parse hierarchy,
        // limited to this number of levels
        private int maxLevel =
            4;

        /// <summary>
        /// Help topic for each tab page, indexed by page number and read when a tab is selected.
        /// All three pages use the same topic.
        /// </summary>
        private string[] helpTopics = new string[3];

        public FrmLandXMLOpen(DrawTools.DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {
            InitializeComponent();
            ToolType = 81;
            ShowInTaskbar = true;
            AllowToolsConfigureMenuButton = false;
            // Each entry maps a page index to an inclusive range of global control indexes, with X
            // as the first index and Y as the last.
            PageRanges = new System.Collections.Generic.SortedList<int, object>();
            // Indexes 1..9 hold nine controls, which match offsets 1..9 in the General cases of
            // GetCurrentControl and GetFieldName. 10..18 also holds nine (Points) and 19..23 holds
            // five (Results).
            PageRanges.Add(0, new Drawing.Point(1, 9));
            PageRanges.Add(1, new Drawing.Point(10, 18));
            PageRanges.Add(2, new Drawing.Point(19, 23));

            ControlCountEdit = ControlCountEditInitial = 24;

            helpTopics[0] = "A03OpenLandXML.htm";
            helpTopics[1] = "A03OpenLandXML.htm";
            helpTopics[2] = "A03OpenLandXML.htm";

        }
        /// <summary>
        /// InternalFlag is set for the whole load so that setting field text does not send
        /// InputChanged messages from MCModalForm_TextChanged.
        /// </summary>
        public override void MCModalForm_Load(Object sender, EventArgs e)
        {
            InternalFlag = true;
            InitializeHelperObjects();
            // Fixed at 0, so the form always opens on the Elements page and RefreshInput always
            // runs.
            int tbIx = 0;

            try
            {
                tabControl1.SelectedIndex = tbIx;
                if (tbIx == 0)
                {
                    RefreshInput();
                }
            }
            catch
            { }

            AllowF5 = false;
            // The path goes into the box before base loading runs. Making the box read-only means
            // the file can't be changed from this form.
            textBoxFileName.Text = filepath;
            textBoxFileName.ReadOnly = true;
            base.MCModalForm_Load(sender, e);

            // The tip text is set after base loading.
            labelTips.Text = tips;
            InternalFlag = false;
        }

        /// <summary>
        /// Only fills fields that are still empty, or selects a radio button when none is checked.
        /// When forceDefaultValues is true this override changes nothing.
        /// </summary>
        public override void SetDefaults(bool forceDefaultValues)
        {
            if (!forceDefaultValues)
            {
                if (String.IsNullOrEmpty(textBoxLevels.Text))
                {
                    textBoxLevels.Text = maxLevel.ToString();
                }
                // Radio button B24 is the default when none of the three numbering options is
                // selected.
                if(!(radioButtonB20.Checked || radioButtonB22.Checked || radioButtonB24.Checked) )
                {
                    radioButtonB24.Checked = true;
                }


                if (String.IsNullOrEmpty(textBoxB10.Text))
                {
                    textBoxB10.Text = App.PgmSet.DefaultStringPointCode;
                }
                if(String.IsNullOrEmpty(textBoxB12.Text))
                {
                    textBoxB12.Text =
                        App.PgmSet.NULLHeightWorld.ToString();
                }
                if (String.IsNullOrEmpty(textBoxB16.Text))
                {
                    textBoxB16.Text = App.PgmSet.IntegerText(0);
                }
                // The lower height limit box starts disabled unless the height threshold check box
                // is already ticked.
                if (checkBoxB14.Checked == false)
                {
                    textBoxB16.Enabled = false;
                }
                if (String.IsNullOrEmpty(textBoxB26.Text))
                {
                    // The numbering start defaults to the next available point number, the same
                    // value that buttonFromSettings_Click fills in.
                    textBoxB26.Text = App.PgmSet.IntegerText(Dac.mcd.GetNextAvailablePointNo(true));
                }

            }
        }

        /// <summary>
        /// Rebuilds the preview tree from the file named in textBoxFileName. Parse and load errors
        /// appear in a message box and do not leave this method.
        /// </summary>
        private void LoadTreeview()
        {
            // Text that is not an integer, such as "abc" or an empty box, gives a depth limit of
            // 4. The parsed value is stored in the field that AddNode reads.
            if (!Int32.TryParse(
                textBoxLevels.Text, out maxLevel))
                maxLevel = 4;

            int level = 0;
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                xmldoc.XmlResolver = null;
                
                xmldoc.Load(textBoxFileName.Text);
                // The old tree is cleared only after the load succeeds, so a file that fails to
                // parse leaves the previous preview in place.
                treeView1.Nodes.Clear();
                treeView1.Nodes.Add(
                    new TreeNode(xmldoc.DocumentElement.Name));
                TreeNode tnode =
                     new TreeNode();
                tnode =
                    treeView1.Nodes[0];
                // level starts at 0 for the root element. AddNode uses it to stop expanding once
                // maxLevel is reached.
                AddNode(xmldoc.DocumentElement,
                    tnode, ref level);
                treeView1.ExpandAll();
                treeView1.SelectedNode
                    = treeView1.Nodes[0];
            }

            catch (XmlException xmlex)
            {
                MessageBox.Show(xmlex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Gives the attribute text of a node for its tree label. Any exception gives a single
        /// space, so the label keeps a trailing space.
        /// </summary>
        private string GetAttributesOnly(XmlNode inXmlNode)
        {
            try
            {
                return GetAttributesAndData(
                    inXmlNode, true);
            }
            catch
            { }
            return " ";
        }
        /// <summary>
        /// Gives the attribute text followed by the content text. An exception gives a single
        /// space, as in the attributes-only version.
        /// </summary>
        private string GetAttributesAndData(XmlNode inXmlNode)
        {
            try
            {
                return GetAttributesAndData(inXmlNode,
                    false);
            }
            catch
            { }
            return " ";
        }

        /// <summary>
        /// Joins the attributes with spaces, each in its markup form, then adds content unless
        /// attrsOnly is set. For &lt;P id="1"&gt;5 2&lt;/P&gt; the result is id="1" 5 2, or only
        /// id="1" when attrsOnly is true.
        /// </summary>
        private string GetAttributesAndData(
            XmlNode inXmlNode,
            bool attrsOnly
            )
        {
            System.Text.StringBuilder sb =
                new System.Text.StringBuilder();

            if (inXmlNode.Attributes != null)
            {
                foreach (XmlAttribute attr
                    in inXmlNode.Attributes)
                {
                    // Any attribute whose markup contains "xmlns" is skipped, which removes
                    // namespace declarations from the labels.
                    if (!attr.OuterXml.Contains("xmlns"))
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(" ");
                        }
                        if (!String.IsNullOrEmpty(
                            attr.OuterXml)
                            )
                        {
                            sb.Append(attr.OuterXml);
                        }
                    }
                }
            }
            {
                // Starts as a single space. It becomes the node's inner markup when that is not
                // empty; for a text node with empty inner markup it becomes the node's outer text.
                string outString = " ";

                if (!String.IsNullOrEmpty(
                    inXmlNode.InnerXml))
                {
                    outString = inXmlNode.InnerXml;
                }
                else if (
                    inXmlNode.NodeType == XmlNodeType.Text)
                {
                    outString = inXmlNode.OuterXml;
                }
                if (sb.Length > 0)
                {
                    if (attrsOnly)
                    {
                        return sb.ToString();
                    }
                    if (!String.IsNullOrEmpty(outString))
                    {
                        return sb.ToString() + " " +
                            outString;
                    }
                    else
                    {
                        return sb.ToString();
                    }
                }
                else //attributes are zero length
                {
                    // A node with no attributes returns only its content, and in attributes-only
                    // mode it returns a single space.
                    if (!attrsOnly)
                    {
                        if (!String.IsNullOrEmpty(outString))
                        {
                            return outString;
                        }
                    }
                    return " ";
                }
            }
        }


        /// <summary>
        /// Adds each child XML node as a child tree node and recurses. level is shared by
        /// reference, goes up on entering an expanded node and down after its children, so it
        /// always equals the current depth.
        /// </summary>
        private void AddNode(
            XmlNode inXmlNode,
            TreeNode inTreeNode,
            ref int level
            )
        {
            // With maxLevel 4, nodes at depths 0 to 3 are expanded. A node at depth 4 that still
            // has children only gets "..." added to its label.
            if (inXmlNode.HasChildNodes
                &&
                (level < maxLevel))
            {
                level++;

                inTreeNode.Text = inTreeNode.Text + " " +
                    this.GetAttributesOnly(inXmlNode);

                XmlNodeList nodeList =
                    inXmlNode.ChildNodes;
                for (int i = 0; i <= nodeList.Count - 1; i++)
                {
                    XmlNode xmlNode =
                        inXmlNode.ChildNodes[i];
                    // The child list is empty when this loop starts, so the node added for child i
                    // is at index i and can be fetched again for the recursive call.
                    inTreeNode.Nodes.Add(
                        new TreeNode(xmlNode.Name));
                    TreeNode tNode =
                        inTreeNode.Nodes[i];
                    AddNode(xmlNode, tNode, ref level);
                }
                level--;
            }
            else
            {
                if(inXmlNode.HasChildNodes)
                {
                    inTreeNode.Text = inTreeNode.Text +
                        "...";
                }
                else if(inXmlNode.NodeType == XmlNodeType.Text)
                {
                    // A text node's label, which starts as its node name, is replaced by its
                    // content rather than added to.
                    inTreeNode.Text =
                        this.GetAttributesAndData(inXmlNode);
                }
                else
                {
                    inTreeNode.Text = inTreeNode.Text +
                        " " +
                        this.GetAttributesAndData(inXmlNode);
                }

            }
        }

        public override void SaveHelperObjects()
        {
            ucFormManagement tmp = ucFormMng;
            base.SaveHelperObjects();
        }

        /// <summary>
        /// Handles only "PointSelectionName" itself and passes every other key to the base class.
        /// </summary>
        public override string GetExtraData(string func)
        {
            string rtn = "";
            if (func == "PointSelectionName")
            {
                if (String.IsNullOrEmpty(textBoxF16.Text))
                {
                    // An empty Number box on the Results page means the name comes from the file
                    // name without its extension. For a path ending in site1.xml, "site1" is
                    // passed to the validator.
                    try
                    {
                        rtn =
                            Mc.GetValidPointSelectionName(Path.GetFileNameWithoutExtension(filepath));
                    }
                    catch
                    {
                        // If validation throws, the user is told and the full path is returned
                        // unchanged.
                        Base.MessageBox.Show("Point Selection Name Invalid >>"
                            + filepath + "<<");
                        rtn = filepath;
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
            return rtn;
        }

        /// <summary>
        /// Handler for the Open button, which is also the AcceptButton. It stores the data of the
        /// current page.
        /// </summary>
        private void btnScale_Click(object sender, EventArgs e)
        {
            Store(false);
        }

        private void radioPoint_CheckedChanged(object sender, EventArgs e)
        {
        }
        private void radioScreen_CheckedChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Turns a global control index into a page and an offset with GetControlPageOffset, then
        /// picks the control at that offset. The result is null when the page is negative or the
        /// offset has no case.
        /// </summary>
        public override System.Windows.Forms.Control GetCurrentControl(int ix)
        {
            Control cntlCurrent = null;
            int p = -1;
            int offset = GetControlPageOffset(ref p, ix);
            if (p >= 0)
            {
                switch ((PagesEnum)p)
                {
                    case PagesEnum.GeneralPage:

                        switch (offset)
                        {
                            case 1: cntlCurrent = textBoxFileName;
                                break;
                            case 2: cntlCurrent = textBoxLevels;
                                     break;
                            case 3: cntlCurrent = checkBoxA10;
                                break;
                            case 4: cntlCurrent = checkBoxA20;
                                break;
                            case 5: cntlCurrent = checkBoxA22;
                                break;
                            case 6: cntlCurrent = checkBoxA30;
                                break;
                            case 7: cntlCurrent = checkBoxA32;
                                break;
                            case 8: cntlCurrent = checkBoxA34;
                                break;
                            case 9: cntlCurrent = checkBoxA40;
                                break;
                            default:
                                break;
                        }

                        break;



                    case PagesEnum.PointPage:
                        switch (offset)
                        {
                            case 1: cntlCurrent = textBoxB10;
                                break;
                            case 2: cntlCurrent = textBoxB12;
                                break;
                            case 3: cntlCurrent = checkBoxB14;
                                break;
                            case 4: cntlCurrent = textBoxB16;
                                break;

                            case 5: cntlCurrent = radioButtonB20;
                                break;
                            case 6: cntlCurrent = radioButtonB22;
                                break;
                            case 7: cntlCurrent = radioButtonB24;
                                break;
                            case 8: cntlCurrent = textBoxB26;
                                break;
                            case 9: cntlCurrent = checkBoxB30;
                                break;
                            default:
                                break;
                        }
                        break;

                    case PagesEnum.ResultsPage:
                        switch (offset)
                        {
                            case 1: cntlCurrent = checkBoxF10;
                                break;
                            case 2: cntlCurrent = checkBoxF12;
                                break;
                            case 3: cntlCurrent = checkBoxF14;
                                break;
                            case 4: cntlCurrent = checkBoxF16;
                                break;
                            case 5: cntlCurrent = textBoxF16;
                                break;
                            default:
                                break;
                        }
                        break;

                    default:
                        break;
                }
            }
            return cntlCurrent;
        }

        /// <summary>
        /// Uses the same index-to-page mapping as GetCurrentControl, and gives the Text of the
        /// control listed for each offset. Unknown indexes give an empty string.
        /// </summary>
        public override string GetFieldName(int ix)
        {
            string fieldname = "";
            int p = -1;
            int offset = GetControlPageOffset(ref p, ix);
            if (p >= 0)
            {
                switch ((PagesEnum)p)
                {
                    case PagesEnum.GeneralPage:
                        switch (offset)
                        {
                            case 1:
                                fieldname = labelFileName.Text;
                                break;
                            case 2:
                                fieldname = labelLevels.Text;
                                break;
                            case 3:
                                fieldname = checkBoxA10.Text;
                                break;
                            case 4:
                                fieldname = checkBoxA20.Text;
                                break;
                            case 5:
                                fieldname = checkBoxA22.Text;
                                break;
                            case 6:
                                fieldname = checkBoxA30.Text;
                                break;
                            case 7:
                                fieldname = checkBoxA32.Text;
                                break;
                            case 8:
                                fieldname = checkBoxA34.Text;
                                break;
                            case 9:
                                fieldname = checkBoxA40.Text;
                                break;
                            default:
                                break;
                        }
                        break;
                    case PagesEnum.PointPage:
                        switch (offset)
                        {
                            case 1:
                                fieldname = textBoxB10.Text;
                                break;
                            case 2:
                                fieldname = textBoxB12.Text;
                                break;
                            case 3:
                                fieldname = checkBoxB14.Text;
                                break;
                            case 4:
                                fieldname = labelB16.Text;
                                break;
                            case 5:
                                fieldname = radioButtonB20.Text;
                                break;
                            case 6:
                                fieldname = radioButtonB22.Text;
                                break;
                            case 7:
                                fieldname = radioButtonB24.Text;
                                break;
                            case 8:
                                fieldname = textBoxB26.Text;
                                break;
                            case 9:
                                fieldname = checkBoxB30.Text;
                                break;
                            default:
                                break;
                        }
                        break;
                    case PagesEnum.ResultsPage:
                        switch (offset)
                        {
                            case 1:
                                fieldname = checkBoxF10.Text;
                                break;
                            case 2:
                                fieldname = checkBoxF12.Text;
                                break;
                            case 3:
                                fieldname = checkBoxF14.Text;
                                break;
                            case 4:
                                fieldname = checkBoxF16.Text;
                                break;
                            case 5:
                                fieldname = labelF16.Text;
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            return fieldname;
        }

        /// <summary>
        /// Only data[0] is read, for "Load" and "Tips". Every call is also passed to the base
        /// class.
        /// </summary>
        public override void SetExtraStringData(string func, string[] data)
        {
            if (func == "Load")
                filepath = data[0];
            else if (func == "Tips")
                tips = data[0];

            base.SetExtraStringData(func, data);
        }

        /// <summary>
        /// Clears error marks and, unless the change was made by the code itself, reports the
        /// change with a key for the selected page, for example "&lt;InputChanged1&gt;" on the
        /// Points page.
        /// </summary>
        protected override void MCModalForm_TextChanged(object sender, EventArgs e)
        {
            ClearErrors();
            if ((ControlCountEdit > 0) && !InternalFlag)
            {
                PageKey = tabControl1.SelectedIndex.ToString();
                SendMessage("<InputChanged" + PageKey + ">", tabControl1.SelectedIndex);
            }
        }

        /// <summary>
        /// Clears only the fields of the tab page that is currently selected.
        /// </summary>
        public override void ClearInputFields(int func)
        {
            base.ClearInputFields(func, tabControl1.SelectedIndex);
        }


        /// <summary>
        /// Records the selected page before Final so that closing is handled with the right page
        /// key.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            PageKey = tabControl1.SelectedIndex.ToString();
            Final();
        }

        /// <summary>
        /// Builds a key such as "&lt;Store2&gt;" for the Results page and sends the data collected
        /// for that page with message 74 and the control ID. The form finishes only when
        /// StoreComplete is set.
        /// </summary>
        public void Store(bool point)
        {
            PageKey = tabControl1.SelectedIndex.ToString();
            base.Store();
            string p = "<Store" + PageKey + ">";
            SendMessage(74, GetData(p, tabControl1.SelectedIndex), Dac.ControlID);
            if (StoreComplete)
            {
                Final();
            }
            if (StoreComplete)
            {
                Final();
            }
        }

        /// <summary>
        /// Stops the tab change while errors are shown, and switches the help topic to the target
        /// page.
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            e.Cancel = errorCount > 0;
            currentPage = (PagesEnum)e.TabPageIndex;
            HelpTopic = helpTopics[e.TabPageIndex];
        }

        /// <summary>
        /// RefreshInput may change the dirty state. The state from before the refresh is put back
        /// so that changing pages does not mark input as edited.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool dirty = InputDirty;
            RefreshInput();
            if (dirty != InputDirty)
            {
                SetDirty(dirty);
            }
        }

        /// <summary>
        /// Stores the form, sends the "&lt;Apply&gt;" data with message 74 and finishes the form
        /// instead of opening a file browser.
        /// </summary>
        private void buttonFindPath_Click(object sender, EventArgs e)
        {
            base.Store();
            SendMessage(74, GetData("<Apply>"), Dac.ControlID);
            Final();
        }

        /// <summary>
        /// Numbering continues after the highest point number in the job. If the highest is 120,
        /// the box shows 121.
        /// </summary>
        private void buttonFromJob_Click(object sender, EventArgs e)
        {
            textBoxB26.Text =
                App.PgmSet.IntegerText(
                Dac.mcd.GetHighestPointNo() + 1u);
        }

        /// <summary>
        /// Uses the next available point number, the same value SetDefaults puts in an empty box.
        /// </summary>
        private void buttonFromSettings_Click(object sender,
            EventArgs e)
        {
            textBoxB26.Text =
                    App.PgmSet.IntegerText(
                                Dac.mcd.GetNextAvailablePointNo(true));
        }

        /// <summary>
        /// The tree is built only while Preview is checked. Unchecking it clears the tree and puts
        /// back the background color set in the designer.
        /// </summary>
        private void checkBoxPreview_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxPreview.Checked)
            {
                treeView1.BackColor = System.Drawing.SystemColors.Info;
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                // Processes pending window messages so the new color and wait cursor appear before
                // the file is parsed.
                Base.Platform.Execute(Base.Task.DoEvents);
                LoadTreeview();
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                Base.Platform.Execute(Base.Task.DoEvents);
            }
            else
            {
                this.treeView1.BackColor = 
                    System.Drawing.SystemColors.InactiveCaptionText;
                this.treeView1.Nodes.Clear();
            }
        }

    }
}
