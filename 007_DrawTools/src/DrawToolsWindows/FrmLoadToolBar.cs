/*
 * Lets the user build or edit a custom toolbar by moving toolbar-item symbols between an
 * available-tools list (listBox1, backed by listSelection1) and a toolbar list (listBox2, backed
 * by listSelection2). The host configures the form before it loads: SetExtraStringData supplies
 * the add/update mode, bar name and the two flags, and SetArrayData supplies the current toolbar
 * items and the custom bar definitions. Every edit (buttons, double-clicks, drag and drop, picking
 * a custom bar) changes a selection manager first and then rebuilds the matching ListView from it
 * with LoadListControl. On Store the form sends its data to the owner, and GetListEntity walks
 * listBox2's rows through a Start/Next cursor.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using DrawTools;
using System.Drawing;
using System.Collections.Generic;

namespace DrawToolsWindows
{
    #region FrmLoadToolBar

    /// <summary>
    /// Dialog for creating and updating a custom toolbar.
    /// </summary>
    internal class FrmLoadToolBar : MCModalForm
    {
        /// <summary>
        /// Counts mouse hovers over either list; ListMouseHover turns the tooltip off once this
        /// passes 4, and only Load resets it.
        /// </summary>
        int tipscount;
        /// <summary>
        /// Backing collection for listBox1, the available tools; the ListView is rebuilt from it
        /// after each change.
        /// </summary>
        WindowsListSymbolSelectionManager listSelection1;
        /// <summary>
        /// Backing collection for listBox2, the toolbar being built; SetArrayData("tools") fills it
        /// before Load runs.
        /// </summary>
        WindowsListSymbolSelectionManager listSelection2;
        /// <summary>
        /// 16x16 bitmaps, shared as the small image list by both list views.
        /// </summary>
        ImageList imageList1;
        /// <summary>
        /// 32x32 bitmaps, shared as the large image list by both list views.
        /// </summary>
        ImageList imageList2;

        /// <summary>
        /// Set by SetExtraStringData and applied to the controls in Load; the two flag fields are
        /// strings parsed with IsTrue.
        /// </summary>
        string currentTitle = "";
        string currentName = "";
        string currentLarge = "false";
        string currentText = "true";
        /// <summary>
        /// Row cursor for GetListEntity; it stays -1 until a "Start" request sets it to 0.
        /// </summary>
        int outputix = -1;

        /// <summary>
        /// Maps a toolbar item name to the 4-digit number in front of it in the small bitmap keys;
        /// LoadImages fills it and both selection managers receive it.
        /// </summary>
        SortedList<string, int> ImageIndexes = new SortedList<string, int>();

        /// <summary>
        /// Custom bar definitions keyed by the first colon-separated field; each value is the whole
        /// original string, which buttonAddStandard splits again.
        /// </summary>
        SortedList<string, string> CustomToolBars = new SortedList<string, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmLoadToolBar"/> class.
        /// </summary>
        /// <param name="drawArea">The draw area.</param>
        /// <param name="help">The help.</param>
        public FrmLoadToolBar(DrawAreaControl drawArea, string help)
            : base(drawArea, help)
        {
            // Designer setup runs first, so the ShowInTaskbar set below overrides the designer's
            // false.
            InitializeComponent();

            // InitializeComponent never assigns components, so it is created here; the image lists
            // join it, and Dispose then releases them.
            components = new System.ComponentModel.Container();
            imageList1 = new ImageList(this.components);
            imageList2 = new ImageList(this.components);
            imageList1.TransparentColor = System.Drawing.Color.White;
            imageList1.ImageSize = new System.Drawing.Size(16, 16);
            imageList2.TransparentColor = System.Drawing.Color.White;
            imageList2.ImageSize = new System.Drawing.Size(32, 32);

            // Only the small set records names in ImageIndexes (KeepIndex true); the large set
            // only adds bitmaps.
            LoadImages(imageList1, drawArea.Owner.GetArrayData("GetStandardToolBarItems.Small"), true);
            LoadImages(imageList2, drawArea.Owner.GetArrayData("GetStandardToolBarItems.Large"), false);

            listSelection1 = new WindowsListSymbolSelectionManager(Dac);
            listSelection2 = new WindowsListSymbolSelectionManager(Dac);

            this.ShowInTaskbar = true;

            this.AllowToolsConfigureMenuButton = false;

            // Three editable controls, matching indices 1 to 3 in GetCurrentControl and
            // GetFieldName.
            ControlCountEdit = ControlCountEditInitial = 3;
        }

        /// <summary>
        /// Adds every bitmap to the list. When KeepIndex is set and a key is longer than 3
        /// characters with a numeric first four characters, it records the rest of the key with
        /// that number. Example: "0012Save" gives ImageIndexes["Save"] = 12. Only the first
        /// separator key is recorded, and later ones skip the Add. A repeated non-separator name
        /// makes SortedList.Add throw ArgumentException.
        /// </summary>
        private void LoadImages(ImageList list, ArrayList images, bool KeepIndex)
        {
            int sepcount = 0;
            foreach (Base.Images.BitmapObject bo in images)
            {
                list.Images.Add(((Bitmap)bo.GetBitmap()));
                string key = bo.Key;
                if (KeepIndex && key != null && key.Length > 3)
                {
                    string nk = key.Substring(0, 4);
                    int index = 0;
                    if (Int32.TryParse(nk, out index))
                    {
                        if (ControlBase.StringTools.IsSeparator(key.Substring(4)))
                        {
                            sepcount++;
                            if (sepcount > 1)
                                continue;
                        }
                        ImageIndexes.Add(key.Substring(4), index);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public override void MCModalForm_Load(Object sender, System.EventArgs e)
        {
            // InternalFlag is held true for the whole setup below and cleared at the end of Load.
            InternalFlag = true;
            // Helper objects are set up before the base load runs.
            InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);

            listBox1.FullRowSelect = true;
            listBox1.HideSelection = false;
            // Both lists use the same image lists; only listBox1 shows groups.
            listBox1.LargeImageList = imageList2;
            listBox1.SmallImageList = imageList1;
            listBox1.ShowGroups = true;
            listBox1.View = System.Windows.Forms.View.Details;
            // The single column is made slightly narrower than the control.
            listBox1.Columns.Add("Available Tools", listBox1.Width - 20);


            listBox2.FullRowSelect = true;
            listBox2.HideSelection = false;
            listBox2.LargeImageList = imageList2;
            listBox2.SmallImageList = imageList1;
            listBox2.ShowGroups = false;
            listBox2.View = System.Windows.Forms.View.Details;
            listBox2.Columns.Add("Your Toolbar", listBox2.Width - 5);


            // drag and drop Operation

            listBox1.AllowDrop = true;
            // listBox1 accepts items dragged back from the toolbar list.
            listBox1.DragOver += new System.Windows.Forms.DragEventHandler(listBox1_DragOver);
            listBox1.DragDrop += new System.Windows.Forms.DragEventHandler(listBox1_DragDrop);

            // Mouse-down starts drag and drop and handles double-clicks; the hover handler is
            // shared with listBox2.
            listBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(listBox1_MouseDown);
            listBox1.MouseHover += new System.EventHandler(ListMouseHover);

            // internal drag and drop operation
            listBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(List1MouseMove);

            listBox2.AllowDrop = true;
            listBox2.DragOver += new System.Windows.Forms.DragEventHandler(listBox2_DragOver);
            listBox2.DragDrop += new System.Windows.Forms.DragEventHandler(listBox2_DragDrop);

            // listBox2 uses mouse-down, move and up through ListViewEx to reorder its own rows,
            // besides taking drops from listBox1.
            listBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(listBox2_MouseDown);

            // internal drag and drop operation
            listBox2.MouseMove += new System.Windows.Forms.MouseEventHandler(List2MouseMove);


            // internal drag and drop operation
            listBox2.MouseUp += new System.Windows.Forms.MouseEventHandler(List2MouseUp);
            listBox2.MouseHover += new System.EventHandler(ListMouseHover);

            // Title chosen in SetExtraStringData from the add or update mode.
            this.Text = currentTitle;
            // now configure the listboxes
            LoadList1();

            // Index 1 is textBoxName in GetCurrentControl.
            SetFocus(1);

            listToolTip.SetToolTip(listBox1, "list1");
            listToolTip.SetToolTip(listBox2, "List2");
            // Balloon tips stay active until ListMouseHover counts more than 4 hovers.
            listToolTip.IsBalloon = true;
            listToolTip.Active = true;
            tipscount = 0;

            // Starts with no selection and no insertion markers in either list.
            UnSelectAll();
            textBoxName.Text = currentName;
            checkBoxLarge.Checked = CommonSettings.CStools.IsTrue(currentLarge);
            checkBoxText.Checked = CommonSettings.CStools.IsTrue(currentText);
            // Mode 0 sets the add title in SetExtraStringData; a new bar has nothing to delete, so
            // the Delete button is hidden.
            if (CurrentFunction == 0)
                this.buttonDelete.Visible = false;
            // The combo lists the custom bar keys (the combo is Sorted) and preselects the first
            // one when there is any.
            delayComboTextStandardBars.Items.Clear();
            foreach (string s in CustomToolBars.Keys)
            {
                delayComboTextStandardBars.Items.Add(s);
            }
            if (delayComboTextStandardBars.Items.Count > 0)
                delayComboTextStandardBars.SelectedIndex = 0;
            delayComboTextStandardBars.DropDownStyle = ComboBoxStyle.DropDownList;
            InternalFlag = false;
        }

        private void btnStore_Click(object sender, System.EventArgs e)
        {
            Store();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Final();
        }

        /// <summary>
        /// Does nothing until the constructor has built both selection managers. Loads all
        /// ToolBarItem symbols into the available list, then rebuilds both controls.
        /// </summary>
        private void LoadList1()
        {

            if (listSelection1 == null || listSelection2 == null)
                return;

            listSelection1.LoadList(File_MCD.MC_Constants.SymbolType.ToolBarItem, ImageIndexes, false);

            listSelection1.LoadListControl(listBox1);
            listSelection2.LoadListControl(listBox2);
        }

        private void ListRemove(WindowsListSymbolSelectionManager list, ControlLib.ListViewEx listbox, ListSymbol le)
        {
            ListRemove(list, listbox, le, true);
        }

        /// <summary>
        /// Returns true when the list holds an entry with the same Key or the same ShortName as le.
        /// After a drag it confirms the item reached the toolbar list before the item is taken out
        /// of the available list.
        /// </summary>
        private bool ListRemoveOk(WindowsListSymbolSelectionManager list, ControlLib.ListViewEx listbox, ListSymbol le)
        {
            bool remove = false;
            for (int i = 0; i < list.TheList.Count; i++)
            {
                ListSymbol xle = (ListSymbol)list.TheList[i];
                if (xle.Key == le.Key || xle.ShortName == le.ShortName)
                {
                    remove = true;
                    break;
                }
            }
            return remove;
        }

        /// <summary>
        /// Removes by Key. Batch callers pass rebuild false so the ListView rows they are looping
        /// over keep their indices, then rebuild once at the end.
        /// </summary>
        private void ListRemove(WindowsListSymbolSelectionManager list, ControlLib.ListViewEx listbox, ListSymbol le, bool rebuild)
        {
            list.Remove(le.Key);
            if (rebuild)
                list.LoadListControl(listbox);
        }

        private void ListAdd(WindowsListSymbolSelectionManager list, ControlLib.ListViewEx listbox, ListSymbol le)
        {
            ListAdd(list, listbox, le, true, -1);
        }

        private void ListAdd(WindowsListSymbolSelectionManager list, ControlLib.ListViewEx listbox, ListSymbol le, int pos)
        {
            ListAdd(list, listbox, le, true, pos);
        }

        /// <summary>
        /// Inserts le at pos, or appends it when pos is -1, and returns whether it was added. A
        /// non-separator whose ShortName is already present replaces that entry when le has a
        /// LongName; without one nothing is added and false comes back. Appending a separator
        /// directly after a separator is refused and returns false before the rebuild step.
        /// Example: toolbar [A, sep] plus an appended sep gives false and no change.
        /// </summary>
        private bool ListAdd(WindowsListSymbolSelectionManager list, ControlLib.ListViewEx listbox, ListSymbol le, bool rebuild, int pos)
        {
            long lkey = -1;
            bool ok = true;
            if (!le.IsSeperator())
            {
                for (int i = 0; i < list.TheList.Count; i++)
                {
                    ListSymbol x = (ListSymbol)list.TheList[i];
                    if (x.ShortName == le.ShortName)
                    {
                        lkey = x.Key;
                        break;
                    }
                }
            }
            if (lkey > -1)
            {
                if (string.IsNullOrEmpty(le.LongName))
                    ok = false;
                else
                    list.Remove(lkey);
            }

            if (ok)
            {
                if (pos == -1)
                    if (list.Count > 0 && le.IsSeperator() && ((ListSymbol)list.TheList[list.Count - 1]).IsSeperator())
                        return false;

                list.Add(le, pos);
            }

            if (rebuild)
                list.LoadListControl(listbox);

            return ok;
        }

        /// <summary>
        /// Gets the current control.
        /// </summary>
        /// <param name="ix">The index.</param>
        /// <returns></returns>
        public override Control GetCurrentControl(int ix)
        {
            Control ret = null;

            switch (ix)
            {
                case (1): ret = this.textBoxName; break;
                case (2): ret = this.checkBoxLarge; break;
                case (3): ret = this.checkBoxText; break;

                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        /// <param name="ix">The index.</param>
        /// <returns></returns>
        public override string GetFieldName(int ix)
        {
            string ret = "";

            switch (ix)
            {
                case (1): ret = labelName.Text; break;
                case (2): ret = checkBoxLarge.Text; break;
                case (3): ret = checkBoxText.Text; break;

                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gets the list entity.
        /// </summary>
        /// <param name="func">The func.</param>
        /// <returns></returns>
        public override object GetListEntity(string func)
        {
            ControlBase.ListEntityBase lfd = null;

            switch (func)
            {
                case ("Start"):
                    outputix = 0;
                    if (listBox2.Items.Count <= outputix) break;
                    lfd = (ControlBase.ListEntityBase)listBox2.Items[outputix].Tag;

                    break;

                case ("Next"):
                    outputix++;
                    if (listBox2.Items.Count > outputix)
                        lfd = (ControlBase.ListEntityBase)listBox2.Items[outputix].Tag;

                    break;

                default:
                    break;
            }
            return lfd;

        }

        /// <summary>
        /// Sets the extra string data.
        /// </summary>
        /// <param name="func">The func.</param>
        /// <param name="data">The data.</param>
        public override void SetExtraStringData(string func, string[] data)
        {
            if (func.StartsWith("CurrentFunction"))
            {
                SetCurrentFunction(func);
                if (this.CurrentFunction == 0)
                    currentTitle = ResourcesBase.PDN_Resources.GetString("FrmLoadToolBar.Title.Add.Text");
                else
                    if (this.CurrentFunction == 1)
                        currentTitle = ResourcesBase.PDN_Resources.GetString("FrmLoadToolBar.Title.Update.Text");

                currentName = data[0];
                currentLarge = data[1];
                currentText = data[2];
            }
            base.SetExtraStringData(func, data);
        }

        /// <summary>
        /// Sets the array data.
        /// </summary>
        /// <param name="func">The func.</param>
        /// <param name="data">The data.</param>
        public override void SetArrayData(string func, ArrayList data)
        {
            switch (func)
            {
                case ("tools"):
                    listSelection2.LoadList(File_MCD.MC_Constants.SymbolType.ToolBarItem, ImageIndexes, data, true);
                    break;

                case ("custombars"):
                    CustomToolBars.Clear();
                    foreach (string s in data)
                    {
                        string[] parts = s.Split(new char[] { ':' });
                        CustomToolBars.Add(parts[0], s);
                    }
                    break;

                default:
                    break;
            }
        }

        public override bool Store()
        {
            // The base Store runs first, then message 74 carries GetData("<Store>") with this
            // control's ID. The dialog closes only if StoreComplete is set.
            base.Store();
            SendMessage(74, GetData("<Store>"), Dac.ControlID);
            if (StoreComplete)
                Final();
            return StoreComplete;
        }

        private void ListMouseHover(System.Object sender, System.EventArgs e)
        {
            // Shared by both lists; from the fifth hover on, the tooltip stays off for the rest of
            // the form's life.
            tipscount++;
            if (tipscount > 4)
                if (this.listToolTip.Active == true)
                    this.listToolTip.Active = false; // stop irritating operation
        }

        private void List1MouseMove(object sender, MouseEventArgs mea)
        {

        }

        private void listBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            // ListViewEx must handle the press first so GetCurrentIndex reports the row under the
            // mouse.
            if (listBox1.Items.Count == 0)
                return;

            this.listBox1.On_MouseDown(sender, e);

            int ix = listBox1.GetCurrentIndex();
            if (ix == -1)
                return;
            ListSymbol le = (ListSymbol)listBox1.Items[ix].Tag;

            if (le != null)
            {
                // A double-click acts like the Right Selected button.
                if (e.Clicks > 1)
                {
                    buttonNavigateList_Click("buttonRS");
                }
                else
                {
                    // DoDragDrop blocks until the drop ends. If listBox2 accepted the item and now
                    // holds it, the item leaves the available list. Separators stay there so they
                    // can be used again.
                    if (this.DoDragDrop(le, DragDropEffects.All) == DragDropEffects.All)
                        if (ListRemoveOk(listSelection2, listBox2, le))
                            if (!le.IsSeperator())
                                ListRemove(listSelection1, listBox1, le);
                }
            }
        }

        private void listBox1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListSymbol)))
            {
                ListSymbol le = (ListSymbol)e.Data.GetData(typeof(ListSymbol));
                // Drops whose text matches an entry already in the list are ignored, and
                // separators are never added back.
                for (int i = 0; i < listSelection1.TheList.Count; i++)
                    if (((ListSymbol)listSelection1.TheList[i]).ToString() == le.ToString())
                        return;
                if (!le.IsSeperator())
                    ListAdd(listSelection1, listBox1, le);
            }
        }

        /// <summary>
        /// For ListSymbol data, an item with InJob false gets no effect here, while listBox2
        /// refuses InJob true. So any ListSymbol can be dropped on only one of the two lists.
        /// </summary>
        private void listBox1_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListSymbol)))
            {
                ListSymbol le = (ListSymbol)e.Data.GetData(typeof(ListSymbol));
                if (!le.InJob)
                    return;
            }
            e.Effect = DragDropEffects.All;
        }

        private void List2MouseMove(object sender, MouseEventArgs mea)
        {
            // Passed to ListViewEx, which tracks the insertion marker while a row is dragged
            // inside listBox2.
            listBox2.On_MouseMove(sender, mea);
        }

        private void List2MouseUp(object sender, MouseEventArgs mea)
        {
            // The row index is read before On_MouseUp, which sets InsertBefore to the drop target.
            int ix = listBox2.GetCurrentIndex();

            listBox2.On_MouseUp(sender, mea);
            if (listBox2.InsertBefore == -1 || ix == -1)
                return;
            ListSymbol le = (ListSymbol)listBox2.Items[ix].Tag;

            if (le != null)
            {
                ListRemove(listSelection2, listBox2, le, false);
                // Removing the row first shifts later rows up by one, so a target below the old
                // row is reduced by one. Example: moving row 1 before row 4 inserts at 3.
                if (listBox2.InsertBefore > ix)
                    ListAdd(listSelection2, listBox2, le, true, listBox2.InsertBefore - 1);
                else
                    ListAdd(listSelection2, listBox2, le, true, listBox2.InsertBefore);
            }
        }

        private void listBox2_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListSymbol)))
            {
                ListSymbol le = (ListSymbol)e.Data.GetData(typeof(ListSymbol));
                // Non-separators already on the toolbar are refused; separators may repeat.
                if (!le.IsSeperator())
                    for (int i = 0; i < listSelection2.TheList.Count; i++)
                        if (((ListSymbol)listSelection2.TheList[i]).ToString() == le.ToString())
                            return;
                // Screen drop coordinates are converted to listBox2's client space to find the row
                // under the pointer, which becomes the insert position.
                Point point = this.listBox2.PointToClient(new Point(e.X, e.Y));
                int im = listBox2.GetMouseOverItem(sender, new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
                ListAdd(listSelection2, listBox2, le, im);
            }

        }

        private void listBox2_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListSymbol)))
            {
                ListSymbol le = (ListSymbol)e.Data.GetData(typeof(ListSymbol));
                if (le.InJob)
                    return;
            }
            e.Effect = DragDropEffects.All;
        }

        private void listBox2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (listBox2.Items.Count == 0)
                return;

            this.listBox2.On_MouseDown(sender, e);

            int ix = listBox2.GetCurrentIndex();

            if (ix == -1)
                return;
            ListSymbol le = (ListSymbol)listBox2.Items[ix].Tag;
            // A double-click takes the item off the toolbar and returns it to the available list
            // unless it is a separator, then resets ListViewEx's drag state.
            if (le != null && e.Clicks > 1)
            {
                ListRemove(listSelection2, listBox2, le);
                if (!le.IsSeperator())
                    ListAdd(listSelection1, listBox1, le);
                listBox2.Reset();
            }
        }

        private void UnSelectAll()
        {
            // Clears listBox2's insertion markers as well as every selection.
            listBox2.LineBefore = -1;
            listBox2.LineAfter = -1;
            for (int i = 0; i < listBox1.Items.Count; i++)
                listBox1.Items[i].Selected = false;
            for (int i = 0; i < listBox2.Items.Count; i++)
                listBox2.Items[i].Selected = false;
        }

        private void buttonNavigateList_Click(object sender, EventArgs e)
        {
            buttonNavigateList_Click(((Button)sender).Name);
        }
        /// <summary>
        /// Dispatches on the button's Name, so button names must match these cases; the
        /// double-click and Delete paths call it with "buttonRS" and "buttonLA". The cases change
        /// the selection managers without rebuilding, so the ListView rows they iterate keep their
        /// indices. Both views are rebuilt once when a loop ran at least once (i != 0). replace1
        /// and replace2 then pick the row to select in each list.
        /// </summary>
        private void buttonNavigateList_Click(string name)
        {
            int i = 0;
            int replace1 = -1;
            int replace2 = -1;
            switch (name)
            {
                case ("buttonLA"): //Left All
                    // Empties the toolbar, returning every non-separator to the available list.
                    for (i = 0; i < listBox2.Items.Count; i++)
                    {
                        ListSymbol le = (ListSymbol)listBox2.Items[i].Tag;

                        ListRemove(listSelection2, listBox2, le, false);
                        if (!le.IsSeperator())
                            ListAdd(listSelection1, listBox1, le, false, -1);
                    }
                    break;

                case ("buttonLS"): // Left Selected
                    // Both lists have MultiSelect false, so this loop and the other selection
                    // loops handle at most one row.
                    for (i = 0; i < listBox2.SelectedIndices.Count; i++)
                    {
                        ListSymbol le = (ListSymbol)listBox2.Items[listBox2.SelectedIndices[i]].Tag;
                        ListRemove(listSelection2, listBox2, le, false);
                        ListAdd(listSelection1, listBox1, le, false, -1);
                        replace2 = (int)le.Key;
                    }
                    break;

                case ("buttonRA"): // Right All
                    // Insertion starts at the toolbar's selected row, or appends when none is
                    // selected. Each successful add moves the point on, which keeps the original
                    // order. Example: with row 2 selected, A and B land at 2 and 3.
                    replace2 = GetSelectedIndex(2);
                    for (i = 0; i < listBox1.Items.Count; i++)
                    {
                        ListSymbol le = (ListSymbol)listBox1.Items[i].Tag;

                        if (!le.IsSeperator())
                            ListRemove(listSelection1, listBox1, le, false);
                        if (ListAdd(listSelection2, listBox2, le, false, replace2) && replace2 != -1)
                            replace2++;
                    }
                    break;

                case ("buttonRS"): // Right Selected
                    // replace2 is raised before each add so the item goes after the selected
                    // toolbar row; with no selection it stays -1 and appends. A moved
                    // non-separator leaves the available list, and the next row, taking the Key
                    // used as its row, gets selected. A separator stays, so replace1 is raised to
                    // select the row after it.
                    replace2 = GetSelectedIndex(2);
                    for (i = 0; i < listBox1.SelectedIndices.Count; i++)
                    {
                        ListSymbol le = (ListSymbol)listBox1.Items[listBox1.SelectedIndices[i]].Tag;
                        replace1 = (int)le.Key;
                        if (replace2 != -1)
                            replace2++;
                        if (!le.IsSeperator())
                        {
                            ListRemove(listSelection1, listBox1, le, false);
                            ListAdd(listSelection2, listBox2, le, false, replace2);
                        }
                        else
                        {
                            ListAdd(listSelection2, listBox2, le, false, replace2);
                            replace1++;
                        }
                    }
                    break;

                case ("buttonSeparator"): // Insert Separator Bar
                    // Copies the first separator found in the available list to just after the
                    // toolbar's selected row, or to the end.
                    replace1 = GetSelectedIndex(1);
                    replace2 = GetSelectedIndex(2);
                    for (i = 0; i < listBox1.Items.Count; i++)
                    {
                        ListSymbol le = (ListSymbol)listBox1.Items[i].Tag;
                        if (le.IsSeperator())
                        {
                            if (replace2 != -1)
                                replace2++;
                            ListAdd(listSelection2, listBox2, le, true, replace2);
                            break;
                        }
                    }
                    break;

                case ("buttonUp"): // Move Up
                    for (i = 0; i < listBox2.SelectedIndices.Count; i++)
                    {
                        ListSymbol le = (ListSymbol)listBox2.Items[listBox2.SelectedIndices[i]].Tag;

                        // The first row cannot move up; any other row is reinserted one place
                        // higher, with its Key used as its position.
                        if (le.Key != 0)
                        {
                            ListRemove(listSelection2, listBox2, le, false);
                            ListAdd(listSelection2, listBox2, le, true, (int)le.Key - 1);
                        }
                        replace2 = (int)le.Key;
                    }
                    break;

                case ("buttonDown"):  // Move Down
                    for (i = 0; i < listBox2.SelectedIndices.Count; i++)
                    {
                        ListSymbol le = (ListSymbol)listBox2.Items[listBox2.SelectedIndices[i]].Tag;
                        // The last row cannot move down.
                        if (le.Key < listBox2.Items.Count - 1)
                        {
                            ListRemove(listSelection2, listBox2, le, false);
                            ListAdd(listSelection2, listBox2, le, true, (int)le.Key + 1);
                            replace2 = (int)le.Key;
                        }
                    }
                    break;

                default:
                    break;
            }
            if (i != 0)
            {
                listSelection1.LoadListControl(listBox1);
                listSelection2.LoadListControl(listBox2);
            }
            // The row after the selected one is also scrolled into view when it exists.
            if (listBox1.Items.Count > replace1 && replace1 > -1)
            {
                listBox1.Items[replace1].Selected = true;
                listBox1.Items[replace1].EnsureVisible();
                if (listBox1.Items.Count > replace1 + 1)
                    listBox1.Items[replace1 + 1].EnsureVisible();
            }
            if (listBox2.Items.Count > replace2 && replace2 > -1)
            {
                listBox2.Items[replace2].Selected = true;
                listBox2.Items[replace2].EnsureVisible();
                if (listBox2.Items.Count > replace2 + 1)
                    listBox2.Items[replace2 + 1].EnsureVisible();
            }
        }
        /// <summary>
        /// Returns the first selected row of list 1 or 2, or -1 when none is selected or list is
        /// neither.
        /// </summary>
        private int GetSelectedIndex(int list)
        {
            if (list == 1)
                for (int i = 0; i < listBox1.Items.Count; i++)
                    if (listBox1.Items[i].Selected)
                        return i;

            if (list == 2)
                for (int i = 0; i < listBox2.Items.Count; i++)
                    if (listBox2.Items[i].Selected)
                        return i;
            return -1;

        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            buttonNavigateList_Click(((Button)sender).Name);
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            buttonNavigateList_Click(((Button)sender).Name);
        }

        private void buttonSeparator_Click(object sender, EventArgs e)
        {
            buttonNavigateList_Click(((Button)sender).Name);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // After confirmation the toolbar is emptied and then stored.
            if (Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("mc.Delete.This.Toolbar")))
            {
                buttonNavigateList_Click("buttonLA");
                Store();
            }
        }

        private void delayComboTextBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Splits the chosen definition on ':'. Field 0 is the key, and field 1 fills the bar name
        /// only when the box is empty. Each later field has everything up to its first '.' removed
        /// and is matched case-insensitively against ShortName in the available list. Matches are
        /// appended to the toolbar, and non-separators leave the available list. normalOk stops a
        /// separator from being appended after a failed add. Example: "Std:Standard:File.New"
        /// appends the item whose ShortName is "New".
        /// </summary>
        private void buttonAddStandard_Click(object sender, EventArgs e)
        {
            if (delayComboTextStandardBars.SelectedItem == null)
                return;
            string key = delayComboTextStandardBars.SelectedItem.ToString();
            if (CustomToolBars.ContainsKey(key))
            {
                string val = CustomToolBars[key];
                string[] parts = val.Split(new char[] { ':' });
                int cx = 0;
                foreach (string p in parts)
                {
                    string k = p;
                    int iop = -1;
                    if (!String.IsNullOrEmpty(k))
                        if ((iop = k.IndexOf(".")) > -1)
                            k = k.Substring(iop + 1);
                    if (cx == 1)
                    {
                        if (String.IsNullOrEmpty(textBoxName.Text))
                            this.textBoxName.Text = p;
                    }
                    else
                    {
                        if (cx > 1)
                        {
                            bool normalOk = true;
                            for (int i = 0; i < listBox1.Items.Count; i++)
                            {
                                ListSymbol le = (ListSymbol)listBox1.Items[i].Tag;
                                if (String.Compare(le.ShortName, k, true) == 0)
                                {
                                    if (!le.IsSeperator())
                                        ListRemove(listSelection1, listBox1, le, false);
                                    else if (normalOk == false)
                                            continue;
                                    normalOk = ListAdd(listSelection2, listBox2, le, false, -1);
                                }
                            }
                        }
                    }
                    cx++;
                }
                // Batch changes above skipped rebuilding, so both views are refreshed here once.
                listSelection1.LoadListControl(listBox1);
                listSelection2.LoadListControl(listBox2);
            }
        }


        #region Designer Stuff
        /// <summary>
        /// Disposing components also releases both image lists created in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonRA;
        private System.Windows.Forms.Button buttonRS;
        private System.Windows.Forms.Button buttonLS;
        private System.Windows.Forms.Button buttonLA;
        /// <summary>
        /// The toolbar being built; its row order is the order GetListEntity returns.
        /// </summary>
        private ControlLib.ListViewEx listBox2;
        private ControlLib.ListViewEx listBox1;
        private System.Windows.Forms.CheckBox checkBoxLarge;
        private ControlLib.CustomizedToolTip listToolTip;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonUp;
        private CheckBox checkBoxText;
        private Label labelStandard;
        /// <summary>
        /// Filled in Load with the CustomToolBars keys; DropDownList stops free text.
        /// </summary>
        private ControlLib.DelayComboTextBox delayComboTextStandardBars;
        /// <summary>
        /// Field 1 for GetCurrentControl; buttonAddStandard fills it only when it is empty.
        /// </summary>
        private ControlLib.DelayTextBox textBoxName;
        private Label labelName;
        private GroupBox groupBox2;
        private Button buttonSeparator;
        private Button buttonDelete;
        private Button buttonAddStandard;

        /// <summary>
        /// Builds the controls and layout. The four arrow buttons share buttonNavigateList_Click,
        /// which tells them apart by Name. Both lists have MultiSelect false. The grid view,
        /// columns and event wiring for the lists are set later in Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLoadToolBar));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonSeparator = new System.Windows.Forms.Button();
            this.labelStandard = new System.Windows.Forms.Label();
            this.delayComboTextStandardBars = new ControlLib.DelayComboTextBox();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonRA = new System.Windows.Forms.Button();
            this.buttonRS = new System.Windows.Forms.Button();
            this.buttonLS = new System.Windows.Forms.Button();
            this.buttonLA = new System.Windows.Forms.Button();
            this.listBox2 = new ControlLib.ListViewEx();
            this.listBox1 = new ControlLib.ListViewEx();
            this.textBoxName = new ControlLib.DelayTextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.checkBoxText = new System.Windows.Forms.CheckBox();
            this.checkBoxLarge = new System.Windows.Forms.CheckBox();
            this.listToolTip = new ControlLib.CustomizedToolTip();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonAddStandard = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(599, 418);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(77, 25);
            this.buttonStore.TabIndex = 1;
            this.buttonStore.Text = "Ok";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(683, 418);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.buttonAddStandard);
            this.groupBox1.Controls.Add(this.buttonDelete);
            this.groupBox1.Controls.Add(this.buttonSeparator);
            this.groupBox1.Controls.Add(this.labelStandard);
            this.groupBox1.Controls.Add(this.delayComboTextStandardBars);
            this.groupBox1.Controls.Add(this.buttonDown);
            this.groupBox1.Controls.Add(this.buttonUp);
            this.groupBox1.Controls.Add(this.buttonRA);
            this.groupBox1.Controls.Add(this.buttonRS);
            this.groupBox1.Controls.Add(this.buttonLS);
            this.groupBox1.Controls.Add(this.buttonLA);
            this.groupBox1.Controls.Add(this.listBox2);
            this.groupBox1.Controls.Add(this.listBox1);
            this.groupBox1.Location = new System.Drawing.Point(6, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(745, 324);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Load files from the directory:";
            // 
            // buttonSeparator
            // 
            this.buttonSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSeparator.Location = new System.Drawing.Point(498, 135);
            this.buttonSeparator.Name = "buttonSeparator";
            this.buttonSeparator.Size = new System.Drawing.Size(235, 23);
            this.buttonSeparator.TabIndex = 19;
            this.buttonSeparator.Text = "Sep";
            this.buttonSeparator.UseVisualStyleBackColor = true;
            this.buttonSeparator.Click += new System.EventHandler(this.buttonSeparator_Click);
            // 
            // labelStandard
            // 
            this.labelStandard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelStandard.AutoSize = true;
            this.labelStandard.Location = new System.Drawing.Point(10, 258);
            this.labelStandard.Name = "labelStandard";
            this.labelStandard.Size = new System.Drawing.Size(55, 13);
            this.labelStandard.TabIndex = 18;
            this.labelStandard.Text = "Tool Bars:";
            // 
            // delayComboTextStandardBars
            // 
            this.delayComboTextStandardBars.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.delayComboTextStandardBars.FormattingEnabled = true;
            this.delayComboTextStandardBars.HideOnEnter = false;
            this.delayComboTextStandardBars.Location = new System.Drawing.Point(73, 253);
            this.delayComboTextStandardBars.Name = "delayComboTextStandardBars";
            this.delayComboTextStandardBars.Size = new System.Drawing.Size(167, 21);
            this.delayComboTextStandardBars.Sorted = true;
            this.delayComboTextStandardBars.TabIndex = 8;
            this.delayComboTextStandardBars.UpperCase = false;
            this.delayComboTextStandardBars.SelectedIndexChanged += new System.EventHandler(this.delayComboTextBox1_SelectedIndexChanged);
            // 
            // buttonDown
            // 
            this.buttonDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDown.Location = new System.Drawing.Point(498, 64);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(235, 23);
            this.buttonDown.TabIndex = 3;
            this.buttonDown.Text = ">";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonUp.Location = new System.Drawing.Point(498, 35);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(235, 23);
            this.buttonUp.TabIndex = 2;
            this.buttonUp.Text = ">";
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // buttonRA
            // 
            this.buttonRA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRA.Location = new System.Drawing.Point(285, 292);
            this.buttonRA.Name = "buttonRA";
            this.buttonRA.Size = new System.Drawing.Size(31, 23);
            this.buttonRA.TabIndex = 7;
            this.buttonRA.Text = ">>";
            this.buttonRA.UseVisualStyleBackColor = true;
            this.buttonRA.Click += new System.EventHandler(this.buttonNavigateList_Click);
            // 
            // buttonRS
            // 
            this.buttonRS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRS.Location = new System.Drawing.Point(249, 292);
            this.buttonRS.Name = "buttonRS";
            this.buttonRS.Size = new System.Drawing.Size(31, 23);
            this.buttonRS.TabIndex = 6;
            this.buttonRS.Text = ">";
            this.buttonRS.UseVisualStyleBackColor = true;
            this.buttonRS.Click += new System.EventHandler(this.buttonNavigateList_Click);
            // 
            // buttonLS
            // 
            this.buttonLS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonLS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonLS.Location = new System.Drawing.Point(211, 292);
            this.buttonLS.Name = "buttonLS";
            this.buttonLS.Size = new System.Drawing.Size(31, 23);
            this.buttonLS.TabIndex = 5;
            this.buttonLS.Text = "<";
            this.buttonLS.UseVisualStyleBackColor = true;
            this.buttonLS.Click += new System.EventHandler(this.buttonNavigateList_Click);
            // 
            // buttonLA
            // 
            this.buttonLA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonLA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonLA.Location = new System.Drawing.Point(174, 292);
            this.buttonLA.Name = "buttonLA";
            this.buttonLA.Size = new System.Drawing.Size(31, 23);
            this.buttonLA.TabIndex = 4;
            this.buttonLA.Text = "<<";
            this.buttonLA.UseVisualStyleBackColor = true;
            this.buttonLA.Click += new System.EventHandler(this.buttonNavigateList_Click);
            // 
            // listBox2
            // 
            this.listBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.listBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBox2.InsertBefore = -1;
            this.listBox2.LineAfter = -1;
            this.listBox2.LineBefore = -1;
            this.listBox2.Location = new System.Drawing.Point(248, 17);
            this.listBox2.MultiSelect = false;
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(236, 228);
            this.listBox2.TabIndex = 1;
            this.listBox2.UseCompatibleStateImageBehavior = false;
            this.listBox2.View = System.Windows.Forms.View.SmallIcon;
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.listBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBox1.InsertBefore = -1;
            this.listBox1.LineAfter = -1;
            this.listBox1.LineBefore = -1;
            this.listBox1.Location = new System.Drawing.Point(12, 17);
            this.listBox1.MultiSelect = false;
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(229, 228);
            this.listBox1.TabIndex = 0;
            this.listBox1.UseCompatibleStateImageBehavior = false;
            this.listBox1.View = System.Windows.Forms.View.SmallIcon;
            // 
            // textBoxName
            // 
            this.textBoxName.HideOnEnter = false;
            this.textBoxName.Location = new System.Drawing.Point(98, 19);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(386, 20);
            this.textBoxName.TabIndex = 0;
            this.textBoxName.UpperCase = false;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(18, 22);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(57, 13);
            this.labelName.TabIndex = 15;
            this.labelName.Text = "Bar Name:";
            // 
            // checkBoxText
            // 
            this.checkBoxText.AutoSize = true;
            this.checkBoxText.Location = new System.Drawing.Point(310, 46);
            this.checkBoxText.Name = "checkBoxText";
            this.checkBoxText.Size = new System.Drawing.Size(80, 17);
            this.checkBoxText.TabIndex = 2;
            this.checkBoxText.Text = "checkBox1";
            this.checkBoxText.UseVisualStyleBackColor = true;
            // 
            // checkBoxLarge
            // 
            this.checkBoxLarge.AutoSize = true;
            this.checkBoxLarge.Location = new System.Drawing.Point(98, 45);
            this.checkBoxLarge.Name = "checkBoxLarge";
            this.checkBoxLarge.Size = new System.Drawing.Size(80, 17);
            this.checkBoxLarge.TabIndex = 1;
            this.checkBoxLarge.Text = "checkBox1";
            this.checkBoxLarge.UseVisualStyleBackColor = true;
            // 
            // listToolTip
            // 
            this.listToolTip.AutoSize = false;
            this.listToolTip.BorderColor = System.Drawing.Color.Red;
            this.listToolTip.OwnerDraw = true;
            this.listToolTip.Size = new System.Drawing.Size(300, 120);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.textBoxName);
            this.groupBox2.Controls.Add(this.checkBoxLarge);
            this.groupBox2.Controls.Add(this.checkBoxText);
            this.groupBox2.Controls.Add(this.labelName);
            this.groupBox2.Location = new System.Drawing.Point(6, 7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(745, 72);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "groupBox2";
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDelete.Location = new System.Drawing.Point(500, 222);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(233, 23);
            this.buttonDelete.TabIndex = 20;
            this.buttonDelete.Text = "Sep";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonAddStandard
            // 
            this.buttonAddStandard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAddStandard.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAddStandard.Location = new System.Drawing.Point(251, 253);
            this.buttonAddStandard.Name = "buttonAddStandard";
            this.buttonAddStandard.Size = new System.Drawing.Size(233, 23);
            this.buttonAddStandard.TabIndex = 21;
            this.buttonAddStandard.Text = "Sep";
            this.buttonAddStandard.UseVisualStyleBackColor = true;
            this.buttonAddStandard.Click += new System.EventHandler(this.buttonAddStandard_Click);
            // 
            // FrmLoadToolBar
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(769, 449);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLoadToolBar";
            this.ShowInTaskbar = false;
            this.Text = "Load File";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
    #endregion

}
