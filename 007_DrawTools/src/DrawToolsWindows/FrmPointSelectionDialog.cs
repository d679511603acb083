/*
 * Edits a list of named point selections, each combining a set of layers, a point range text and
 * an AND/OR flag. Choosing a record in comboBoxPointSelection loads it into the layer list, range
 * box and AND/OR combo through RefreshDisplay. Edits to those controls go back into the record
 * through UpdateCurrentPointSelectionRecord. Menu items, keys and buttons all go through SetSwitch
 * by command name, and InternalFlag stops the change handlers from writing back while the code
 * itself fills controls. Renaming uses a text box laid over the selection combo, and Ok sends the
 * stored data to the drawing control with WM_COPYDATA.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Data;

using DrawTools;
using ControlBase;
using ControlLib;
using CommonSettings;
using ResourcesBase;
using File_MCD;

namespace DrawToolsWindows
{
  /// <summary>
  /// The control handlers run in two directions: selection changes read a record into the controls,
  /// and control changes write the controls into the selected record; InternalFlag decides which of
  /// these may run.
  /// </summary>
  public class FrmPointSelectionDialog : MCModalForm
  {
    /// <summary>
    /// Fills listBox1 with the layers loaded under "Extras.Range"; the ListLayer IDs of its items
    /// are what a record stores as its layers.
    /// </summary>
    private WindowsListLayerEntityManager listLayer = null;
    /// <summary>
    /// Holds the point selection records shown in comboBoxPointSelection; records are read by ID
    /// with ReadRecord and by position with ReadRecordAt.
    /// </summary>
    private WindowsListPointSelectionEntityManager listSelection = null;
    /// <summary>
    /// Fills comboBoxView; the LongName of the chosen item is handed to
    /// PointRangeManager.SetViewOptions by the "View" command.
    /// </summary>
    private WindowsListViewSelectionManager listView = null;
    private DrawAreaControl dac = null;
    /// <summary>
    /// Rename box placed inside the selection combo; while it is visible, Clear, Rename, New, Ok
    /// and Cancel do nothing.
    /// </summary>
    private TextBox editBox;
    /// <summary>
    /// Localized AND text, added as item 0 of comboBoxPointsAndOr; NO is the OR text at item 1, and
    /// SetPointsAnd receives that index.
    /// </summary>
    private string YES;
    private string NO;
    /// <summary>
    /// Only its ParentType is used, passed to ControlTools.SelectedValueChanged to read the ID of
    /// the selected record.
    /// </summary>
    private ListComboBox selectionCombo = new ListComboBox(typeof(ListPointSelection));

    /// <summary>
    /// Context menu for the form and the selection combo, loaded from Menu_Context_10.xml;
    /// LayerContextMenuStrip15 serves the layer list from Menu_Context_15.xml, and both report
    /// clicks to ContextMenuStrip_Click.
    /// </summary>
    public ContextMenuStrip FormContextMenuStrip10;
    public ContextMenuStrip LayerContextMenuStrip15;

    /// <summary>
    /// InternalFlag stays true for the whole setup, so the handlers wired in Initial do not push
    /// half-loaded control values into records.
    /// </summary>
    public FrmPointSelectionDialog(DrawAreaControl drawArea, string help, bool autosize, bool modal)
      : base(drawArea, help, autosize, modal)
    {
      this.InternalFlag = true;
      InitializeComponent();

      this.dac = drawArea;
      this.ToolType = (int)DrawToolType.PointSelection;
      this.ContextMenuStripActive = true;

      FormContextMenuStrip10 = new ContextMenuStrip();
      FormContextMenuStrip10.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);
      LayerContextMenuStrip15 = new ContextMenuStrip();
      LayerContextMenuStrip15.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);

      LoadMenuStrip(FormContextMenuStrip10, "Menu_Context_10.xml");
      LoadMenuStrip(LayerContextMenuStrip15, "Menu_Context_15.xml");

      this.ContextMenuStrip = FormContextMenuStrip10;
      this.listBox1.ContextMenuStrip = LayerContextMenuStrip15;
      this.comboBoxPointSelection.ContextMenuStrip = FormContextMenuStrip10;

      // Six matches the indices 1 to 6 mapped by GetCurrentControl; ClearFields sizes its data
      // array from this count.
      this.ControlCountEdit = this.ControlCountEditInitial = 6;
      Initial();
      // Mouse wheel events on the combos and the layer list are forwarded to the owner's handler;
      // AllowMouseWheel takes MouseWheelToolOnly, which Initial has already set to false.
      this.comboBoxPointSelection.MouseWheel += new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);
      this.comboBoxPointSelection.AllowMouseWheel = this.MouseWheelToolOnly;
      this.comboBoxPointsAndOr.MouseWheel += new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);
      this.comboBoxPointsAndOr.AllowMouseWheel = this.MouseWheelToolOnly;
      this.listBox1.MouseWheel += new MouseEventHandler(Dac.Owner.MainForm_MouseWheel);

      this.InternalFlag = false;
    }

    /// <summary>
    /// After the base load, reselects a record by the text kept in textBoxHidden01, shows it,
    /// creates a blank record if there are none, then selects CurrentKey or ID 0.
    /// </summary>
    public override void MCModalForm_Load(object sender, EventArgs e)
    {
      this.InternalFlag = true;

      base.InitializeHelperObjects();
      base.MCModalForm_Load(sender, e);
      this.InternalFlag = false;
      string selectedView = this.comboBoxView.Text;
      string selectedValue = this.textBoxHidden01.Text;
      // textBoxHidden01 holds a record's ToString, and the string overload compares it with each
      // item's ToString, so the last shown record is found again by text.
      this.SelectPointSelectionItem(selectedValue);

      Int32 index = ControlTools.SelectedValueChanged(comboBoxPointSelection, new EventArgs(), selectionCombo.ParentType);
      RefreshDisplay(index);
      // With no records, "NewFast" adds a blank one so there is something to edit, with the AND
      // option preselected.
      if (listSelection.Count == 0)
      {
        comboBoxPointsAndOr.SelectedIndex = 0;
        SetSwitch("NewFast", false);
      }

      // CurrentKey is set by the "LocateRecord" data call and wins over the default; ID 0 selects
      // the record with ID 0, or else the first item.
      if (CurrentKey > -1)
      {
        this.SelectPointSelectionItem(CurrentKey);
      }
      else
      {
        this.SelectPointSelectionItem(0);
      }
      // Reset so a later load falls back to the default record unless "LocateRecord" sets it
      // again.
      CurrentKey = -1;
      CheckBoxPick_Reset();

      comboBoxPointSelection.Focus();
      // selectedView is read after the base load; when it is empty the first view option is
      // chosen.
      if (string.IsNullOrEmpty(selectedView))
      {
        comboBoxView.SelectedIndex = 0;
      }
    }

    public override Point GetButtonStoreLocation()
    {
      return GetButtonStoreLocation(1, buttonStore.Location);
    }

    /// <summary>
    /// Sets up the rename box, wires the control handlers and loads the selection, view and layer
    /// lists; it runs inside the constructor while InternalFlag is true.
    /// </summary>
    private void Initial()
    {
      this.MouseWheelToolOnly = false;
      // EditBoxCreate clears AcceptButton during a rename so Enter reaches the rename box, and
      // EditBoxSaveText restores it.
      this.AcceptButton = buttonStore;  // Return triggers Click event
      this.listBox1.HorizontalScrollbar = false;
      this.listBox1.MultiColumn = false;
      this.listBox1.ScrollAlwaysVisible = false;
      // Several layers can be picked at once, since one record stores a set of layer IDs.
      this.listBox1.SelectionMode = SelectionMode.MultiExtended;

      // Starts hidden with zero size; EditBoxCreate sizes and shows it.
      editBox = new TextBox();
      editBox.Location = new Point(0, 0);
      editBox.Size = new Size(0, 0);
      editBox.Hide();
      editBox.Text = "";
      editBox.BackColor = Color.Beige;
      editBox.Font = new Font("Varanda", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
      editBox.ForeColor = Color.Blue;
      editBox.BorderStyle = BorderStyle.FixedSingle;
      editBox.KeyPress += new KeyPressEventHandler(EditBoxEditOver);
      editBox.LostFocus += new EventHandler(EditBoxFocusOver);
      // As a child of the combo, the box's location is relative to the combo, so (0,0) puts it
      // over the combo's text.
      comboBoxPointSelection.Controls.AddRange(new Control[] { editBox });
      // TextChanged, Leave and SelectedValueChanged share one handler, so however the selection
      // changes the controls are reloaded from the record.
      comboBoxPointSelection.TextChanged += new EventHandler(comboBoxPointSelection_SelectedValueChanged);
      comboBoxPointSelection.Leave += new EventHandler(comboBoxPointSelection_SelectedValueChanged);
      comboBoxPointSelection.SelectedValueChanged += new EventHandler(comboBoxPointSelection_SelectedValueChanged);
      comboBoxPointSelection.KeyDown += new KeyEventHandler(comboBoxPointSelection_KeyDown);

      this.listSelection = new WindowsListPointSelectionEntityManager(dac);
      listSelection.LoadList(null);
      listSelection.LoadListControl(comboBoxPointSelection);

      this.listView = new WindowsListViewSelectionManager();
      listView.LoadList(null);
      listView.LoadListControl(comboBoxView);

      // AND goes in as item 0 and OR as item 1; RefreshDisplay and SetPointsAnd rely on that
      // order.
      this.YES = PDN_Resources.GetString("Combo.Point.Range.AND.Text");
      this.NO = PDN_Resources.GetString("Combo.Point.Range.OR.Text");
      // Both text change and leaving the combo write the AND/OR choice back into the current
      // record.
      comboBoxPointsAndOr.TextChanged += new EventHandler(comboBox_SelectedValueChanged);
      comboBoxPointsAndOr.Leave += new EventHandler(comboBox_SelectedValueChanged);
      comboBoxPointsAndOr.Items.Add(YES);
      comboBoxPointsAndOr.Items.Add(NO);

      listLayer = new WindowsListLayerEntityManager(dac);
      // ReloadForm loads the layers with the same "Extras.Range" key, so the list looks the same
      // after a reload.
      listLayer.LoadList("Extras.Range");
      listBox1.SelectedValueChanged += new EventHandler(ListBox1_SelectedValueChanged);
      listLayer.LoadListControl(listBox1);
      listLayer.SelectItem(listBox1, listLayer.Key);
    }

    /// <summary>
    /// Refills the layer list and the selection combo with InternalFlag set, so the refill does not
    /// write into records; it does not call RefreshDisplay itself.
    /// </summary>
    public override void ReloadForm()
    {
      InternalFlag = true;
      listLayer.LoadList("Extras.Range");
      listLayer.LoadListControl(listBox1);
      listSelection.LoadList(null);
      listSelection.LoadListControl(comboBoxPointSelection);

      InternalFlag = false;
      base.ReloadForm();
    }

    /// <summary>
    /// Runs a named command; the caller's InternalFlag is saved and restored, so nested calls such
    /// as SetData calling "UnSelectAll" keep the caller's state, and handlers stay quiet during the
    /// command except where a case resets the flag.
    /// </summary>
    public override void SetSwitch(string name, bool data)
    {
      bool oldInternalFlag = InternalFlag;
      InternalFlag = true;
      switch (name)
      {
        // Deselects only the visible-layers and all-layers entries, so explicitly chosen layers
        // are not mixed with these special entries.
        case "ClearSpecialNames":
          for (Int32 i = 0; i < listBox1.Items.Count; i++)
          {
            ListLayer tmpLL = (ListLayer)listBox1.Items[i];
            if (tmpLL.ID == MC_Constants.LayerVisibleKey
              || tmpLL.ID == MC_Constants.LayerAllKey)
            {
              listBox1.SetSelected(i, false);
            }
          }
          break;
        // Selects every real layer and leaves the two special entries off.
        case "SelectAll":
          for (Int32 i = 0; i < listBox1.Items.Count; i++)
          {
            ListLayer tmpLL = (ListLayer)listBox1.Items[i];
            if (tmpLL.ID == MC_Constants.LayerVisibleKey
              || tmpLL.ID == MC_Constants.LayerAllKey)
            {
              listBox1.SetSelected(i, false);
            }
            else
            {
              listBox1.SetSelected(i, true);
            }
          }
          break;
        case "UnSelectAll":
          for (Int32 i = 0; i < listBox1.Items.Count; i++)
          {
            listBox1.SetSelected(i, false);
          }
          break;
        case "40.Clear":
          if (!this.editBox.Visible)
          {
            ClearFields();
          }
          break;
        case "20.Rename":
          if (!this.editBox.Visible)
          {
            EditBoxCreate();
          }
          break;
        // Both new commands clear the range and choose AND; "12.New.Current.Selection" then passes
        // the drawing's selected layer names and point number ranges through SetExtraData, while
        // "10.New" selects only the all-layers entry.
        case "10.New":
        case "12.New.Current.Selection":
          {
            if (name == "12.New.Current.Selection")
            {
              this.textBoxPointRange.Text = "";
              comboBoxPointsAndOr.SelectedIndex = 0;
              SetExtraData("Layers", dac.LayerMng.GetSelectedLayerNames());
              SortedList sl = dac.LayerMng.GetSelectedPointNumbers();
              SetExtraData("Points", Utility.GetPointNumberRangeStrings(sl.Keys.GetEnumerator()));
            }
            if (name == "10.New")
            {
              this.textBoxPointRange.Text = "";
              comboBoxPointsAndOr.SelectedIndex = 0;
              for (int i = 0; i < listBox1.Items.Count; i++)
              {
                ListLayer tmpLL = (ListLayer)listBox1.Items[i];
                if (tmpLL.ID == MC_Constants.LayerAllKey)
                {
                  listBox1.SetSelected(i, true);
                }
                else
                {
                  listBox1.SetSelected(i, false);
                }
              }
            }
            // The new record takes its name from the selected layer only when exactly one is
            // selected and its name has no "("; otherwise it keeps its default name.
            if (!this.editBox.Visible)
            {
              string layerText = "";
              if (listBox1.SelectedItems.Count == 1)
              {
                for (int i = 0; i < listBox1.SelectedItems.Count; i++)
                {
                  layerText = ((ListLayer)listBox1.SelectedItems[i]).LayerName;
                }
                if (layerText.Contains("("))
                {
                  layerText = "";
                }
              }
              // The ID comes from dac.mcd.NextLayerId(); the record is filled from the current
              // controls before the combo is reloaded, then selected by ID, and the rename box
              // opens.
              ListPointSelection preSel = new ListPointSelection(dac.mcd.NextLayerId(), dac);
              if (!string.IsNullOrEmpty(layerText))
              {
                preSel.LongName = preSel.ShortName = layerText;
              }
              listSelection.Add(preSel);

              UpdateCurrentPointSelectionRecord(preSel);
              listSelection.LoadListControl(comboBoxPointSelection);
              if (preSel.ID > -1)
              {
                SelectPointSelectionItem(preSel.ID);
              }
              EditBoxCreate();
            }
            // Runs after the record is stored, so the record keeps the values saved above;
            // InternalFlag is still true, so the list box handler does not write this reset back.
            if (name == "10.New")
            {
              this.textBoxPointRange.Text = "";
              for (int i = 0; i < listBox1.Items.Count; i++)
              {
                ListLayer tmpLL = (ListLayer)listBox1.Items[i];
                if (tmpLL.ID == MC_Constants.LayerAllKey)
                {
                  listBox1.SetSelected(i, true);
                }
                else
                {
                  listBox1.SetSelected(i, false);
                }
              }
            }
          }
          break;
        // Adds a blank record flagged IsNew and selects it, without resetting controls or opening
        // the rename box.
        case "NewFast":
          {
            ListPointSelection preSel = new ListPointSelection(dac.mcd.NextLayerId(), dac);
            preSel.IsNew = true;
            listSelection.Add(preSel);
            UpdateCurrentPointSelectionRecord(preSel);
            listSelection.LoadListControl(comboBoxPointSelection);
            if (preSel.ID > -1)
            {
              SelectPointSelectionItem(preSel.ID);
            }
          }
          break;
        // With one record left the fields are only cleared, so the list is never emptied by
        // Delete.
        case "30.Delete":
          if (listSelection.Count == 1)
          {
            ClearFields();
          }
          else
          {
            // Otherwise the current record is removed by ID, and InternalFlag is turned off so
            // setting SelectedIndex below loads the neighbouring record through the handler.
            Int32 currID = ControlTools.SelectedValueChanged(comboBoxPointSelection, new EventArgs(), selectionCombo.ParentType);
            Int32 ix = comboBoxPointSelection.SelectedIndex;
            listSelection.Remove(currID);
            listSelection.LoadListControl(comboBoxPointSelection);

            InternalFlag = false;
            // Example: three records and the last (index 2) deleted leaves count 2; index 2 is not
            // below 2, so the else branch picks index 1. Deleting index 0 picks index 0, the
            // former second record.
            if (ix > listSelection.Count)
            {
              ix = listSelection.Count - 1;
            }
            if (ix >= 0 && listSelection.Count > ix)
            {
              comboBoxPointSelection.SelectedIndex = ix;
            }
            else
            {
              if (listSelection.Count > 1)
              {
                comboBoxPointSelection.SelectedIndex = listSelection.Count - 1;
              }
              else
              {
                comboBoxPointSelection.SelectedIndex = 0;
              }
            }
          }
          break;
        // Needs a view option chosen; builds a PointRangeManager from the current record, or for
        // ID -2 from a temporary record with ID 0 filled from the controls.
        case "View":
          // set point range in drawing selection
          PointRangeManager producer = null;
          ListPointSelection le = null;
          ListEntityBase ler = (ListEntityBase)comboBoxView.SelectedItem;
          if (ler != null)
          {
            Int32 currID = ControlTools.SelectedValueChanged(comboBoxPointSelection, new EventArgs(), selectionCombo.ParentType);
            le = listSelection.ReadRecord(currID);
            if (le != null)
            {
              producer = new PointRangeManager(le, Dac);
            }
            else if (currID == -2)
            {
              // current selection
              le = new ListPointSelection(0, Dac);
              UpdateCurrentPointSelectionRecord(le);
              producer = new PointRangeManager(le, Dac);
            }
          }
          if (producer != null)
          {
            producer.SetViewOptions(ler.LongName);
            producer.SelectAll(false, true);
          }
          break;
      }
      InternalFlag = oldInternalFlag;
    }

    /// <summary>
    /// Marks slots 1 to 3 with "null", which SetData takes as a clear request: base data is set,
    /// all layers are deselected and AND is chosen; focus then goes to the range box.
    /// </summary>
    private void ClearFields()
    {
      string[] tmp = new string[this.ControlCountEdit];
      tmp[1] = "null";
      tmp[2] = "null";
      tmp[3] = "null";
      this.SetData(tmp, -1);
      SetFocus(2);
    }

    /// <summary>
    /// Scans all entries: "update.user.input" anywhere only writes the controls into the current
    /// record and ignores the rest, taking priority over "null"; otherwise the data goes to the
    /// base.
    /// </summary>
    public override void SetData(string[] data, int pageix)
    {
      bool updateModel = false;
      bool updateClear = false;
      for (int i = 0; i < data.Length; i++)
      {
        if (!string.IsNullOrEmpty(data[i]))
        {
          if (data[i] == "update.user.input")
          {
            updateModel = true;
          }
          else if (data[i] == "null")
          {
            updateClear = true;
          }
        }
      }
      if (updateModel)
      {
        UpdateCurrentPointSelectionRecord();
        return;
      }
      if (updateClear)
      {
        base.SetData(data, pageix);
        this.SetSwitch("UnSelectAll", false);
        comboBoxPointsAndOr.SelectedIndex = 0;
        return;
      }
      base.SetData(data, pageix);
    }

    /// <summary>
    /// Null or empty data is ignored entirely, including the base call.
    /// </summary>
    public override void SetExtraStringData(string func, string[] data)
    {
      if (data != null && data.Length > 0)
      {
        switch (func)
        {
          case "LocateRecord":
            InternalFlag = true;
            string layerIdText = "";
            if (!string.IsNullOrEmpty(data[0]))
            {
              // data[0] is split at ':' and the first non-empty token after one containing
              // "LayerId" becomes the ID, e.g. "LayerId: 12" gives 12; since nextOne is never
              // cleared, each later non-empty token replaces it, so the ID must be the last token.
              string[] split = data[0].Split(new char[] { ':' });
              bool nextOne = false;
              foreach (string x in split)
              {
                string xval = x.Trim();
                if (xval.Length > 0)
                {
                  if (xval.Contains("LayerId"))
                  {
                    nextOne = true;
                  }
                  else if (nextOne)
                  {
                    layerIdText = xval;
                  }
                  else
                  {
                    nextOne = false;
                  }
                }
              }
              // A token that is not a number throws in Convert.ToInt32 and is swallowed, leaving
              // the selection and CurrentKey unchanged.
              try
              {
                if (!string.IsNullOrEmpty(layerIdText))
                {
                  Int32 inum = Convert.ToInt32(layerIdText);
                  SelectPointSelectionItem(inum);
                  RefreshDisplay(ControlTools.SelectedValueChanged(comboBoxPointSelection, new EventArgs(), selectionCombo.ParentType));
                  // Stored so the next MCModalForm_Load selects this record.
                  CurrentKey = inum;
                }
              }
              catch
              {
              }
            }
            InternalFlag = false;
            break;
          // Special entries are cleared first so only the named layers end up selected alongside
          // any already chosen.
          case "Layers":
            this.SetSwitch("ClearSpecialNames", false);
            listLayer.SelectAllItems(listBox1, data);
            break;
          case "Points":
            // Combines the incoming point numbers with the text already in the range box, using
            // the program settings.
            this.textBoxPointRange.Text = Utility.GetPointSelectionString(App.PgmSet, this.textBoxPointRange.Text, data);
            break;
        }
        base.SetExtraStringData(func, data);
      }
    }

    /// <summary>
    /// "AllSelections" returns the records in list order, skipping null reads; other requests go to
    /// the base.
    /// </summary>
    public override ArrayList GetArrayData(string func)
    {
      if (func == "AllSelections")
      {
        ArrayList arr = new ArrayList();
        for (Int32 i = 0; i < listSelection.Count; i++)
        {
          ListPointSelection le = (ListPointSelection)listSelection.ReadRecordAt(i);
          if (le != null)
          {
            arr.Add(le);
          }
        }
        return arr;
      }
      return base.GetArrayData(func);
    }

    /// <summary>
    /// 0 gives the selection combo text and 1 the pick checkbox as "True" or "False"; any other
    /// value gives null.
    /// </summary>
    public override string GetExtraData(Int32 func)
    {
      switch (func)
      {
        case 0:
          return this.comboBoxPointSelection.Text;
        case 1:
          return this.checkBoxPick.Checked.ToString();
      }
      return null;
    }

    /// <summary>
    /// Maps field indices to controls for focus: 1 is the rename box, where name errors are shown,
    /// and 2 the range box used after Enter and after saving.
    /// </summary>
    public override Control GetCurrentControl(Int32 ix)
    {
      // Set focus to a control
      Control control = null;
      switch (ix)
      {
        case 1:
          control = this.editBox;
          break;
        case 2:
          control = this.textBoxPointRange;
          break;
        case 3:
          control = this.textBoxHidden01;
          break;
        case 4:
          control = this.comboBoxPointsAndOr;
          break;
        case 5:
          control = this.comboBoxPointSelection;
          break;
        case 6:
          control = this.comboBoxView;
          break;
      }
      return control;
    }

    /// <summary>
    /// Indices 1 and 3 both give the selection label; other indices give an empty string.
    /// </summary>
    public override string GetFieldName(Int32 ix)
    {
      switch (ix)
      {
        case 1:
          return this.labelPointSelection.Text;
        case 2:
          return this.labelPointRange.Text;
        case 3:
          return this.labelPointSelection.Text;
      }
      return "";
    }

    /// <summary>
    /// F2 renames, Insert adds, Delete removes the current record; Return is marked handled and
    /// moves focus to the range box.
    /// </summary>
    private void comboBoxPointSelection_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.F2)
      {
        SetSwitch("20.Rename", false);
      }
      else if (e.KeyData == Keys.Insert)
      {
        SetSwitch("10.New", false);
      }
      else if (e.KeyData == Keys.Delete)
      {
        SetSwitch("30.Delete", false);
      }
      else if (e.KeyData == Keys.Return)
      {
        e.Handled = true;
        SetFocus(2);
      }
    }

    /// <summary>
    /// Skipped while InternalFlag is set; otherwise reads the selected record ID and loads that
    /// record into the controls.
    /// </summary>
    private void comboBoxPointSelection_SelectedValueChanged(object sender, EventArgs e)
    {
      if (!this.InternalFlag)
      {
        Int32 index = ControlTools.SelectedValueChanged(sender, e, selectionCombo.ParentType);
        this.RefreshDisplay(index);
      }
    }

    private void comboBox_SelectedValueChanged(object sender, EventArgs e)
    {
      if (!this.InternalFlag)
      {
        UpdateCurrentPointSelectionRecord();
      }
    }

    /// <summary>
    /// With nothing selected SelectedIndex is -1 and the record is left as it was.
    /// </summary>
    private void ListBox1_SelectedValueChanged(object sender, EventArgs e)
    {
      if (!InternalFlag && listBox1.SelectedIndex != -1)
      {
        UpdateCurrentPointSelectionRecord();
      }
    }

    /// <summary>
    /// The pick option starts unchecked and is only enabled when the form is not modal.
    /// </summary>
    private void CheckBoxPick_Reset()
    {
      this.checkBoxPick.Checked = false;
      this.checkBoxPick.Enabled = !Modal;
    }

    /// <summary>
    /// The box sits at the combo's origin with width combo minus 30, e.g. 248 gives 218, and combo
    /// height; it shows the current name in upper case, or nothing when no item is selected.
    /// </summary>
    private void EditBoxCreate()
    {
      AcceptButton = null;
      Int32 ix = 0;
      Rectangle rect = new Rectangle();
      rect.Width = comboBoxPointSelection.Width - 20;
      rect.Height = comboBoxPointSelection.Height;
      string txt = "";
      if (this.comboBoxPointSelection.SelectedIndex > -1)
      {
        txt = this.comboBoxPointSelection.Text.ToUpper();
      }
      editBox.Location = new Point(rect.X + ix, rect.Y + ix);
      editBox.Size = new Size(rect.Width - 10, rect.Height - ix);
      editBox.Show();
      editBox.Text = txt;
      editBox.MaxLength = MC_Constants.LayerUserNameLength;
      editBox.CharacterCasing = CharacterCasing.Upper;
      editBox.Focus();
      editBox.SelectAll();
    }

    private void EditBoxFocusOver(object sender, EventArgs e)
    {
      EditBoxSaveText();
    }

    /// <summary>
    /// Enter (char 13) commits the name; Handled keeps the key from going further.
    /// </summary>
    private void EditBoxEditOver(object sender, KeyPressEventArgs e)
    {
      if ((e.KeyChar == 13))
      {
        EditBoxSaveText();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Trims and upper-cases the text, lets CStools.SetValidName check and adjust it, and when
    /// valid and a record ID is selected asks UpdateName to store it.
    /// </summary>
    private bool EditBoxSaveText()
    {
      bool nameSaved = true;
      string hold = editBox.Text.Trim().ToUpper();
      bool ok = CStools.SetValidName(ref hold, MC_Constants.LayerUserNameLength);
      if (!ok)
      {
        nameSaved = false;
      }

      Int32 index = ControlTools.SelectedValueChanged(comboBoxPointSelection, new EventArgs(), selectionCombo.ParentType);
      if (index >= 0 & nameSaved)
      {
        nameSaved = listSelection.UpdateName(index, hold.ToUpper());
      }
      // On success the combo is reloaded, the box hidden and Ok restored as accept button; when no
      // ID is selected the box closes without renaming.
      if (nameSaved)
      {
        // record valid
        listSelection.LoadListControl(comboBoxPointSelection);
        if (index > 0)
        {
          SelectPointSelectionItem(index);
        }
        editBox.Text = "";
        editBox.Hide();
        AcceptButton = buttonStore;
        SetFocus(2);
      }
      else
      {
        // On failure the box stays open and gets focus with an invalid-name or name-in-use
        // message.
        if (!ok)
        {
          SetFocus(1, PDN_Resources.GetString("mc.Error.PSName.Invalid.Text"));
        }
        else
        {
          SetFocus(1, PDN_Resources.GetString("mc.Error.Name.Inuse.Text"));
        }
      }
      return nameSaved;
    }

    /// <summary>
    /// Loads the record with ID data into the controls; for an unknown ID the controls stay as they
    /// are.
    /// </summary>
    public void RefreshDisplay(Int32 data)
    {
      InternalFlag = true;

      ListPointSelection le = listSelection.ReadRecord(data);
      if (le != null)
      {
        textBoxHidden01.Text = le.ToString();
        for (int i = 0; i < listBox1.Items.Count; i++)
        {
          ListLayer tmpLL = (ListLayer)listBox1.Items[i];
          // Each layer row is selected exactly when the record contains that layer's ID.
          listBox1.SetSelected(i, le.ContainsLayer(tmpLL.ID));
        }
        if (le.GetPointsAnd())
        {
          comboBoxPointsAndOr.SelectedIndex = 0;
        }
        else
        {
          comboBoxPointsAndOr.SelectedIndex = 1;
        }
        InternalFlag = true;
        textBoxPointRange.Text = le.GetPointsText();
      }

      InternalFlag = false;
    }

    /// <summary>
    /// The selection is cleared first, so a name with no match leaves nothing selected; exceptions
    /// are swallowed.
    /// </summary>
    private void SelectPointSelectionItem(string name)
    {
      // must be in list
      try
      {
        comboBoxPointSelection.SelectedIndex = -1;
        for (Int32 ix = 0; ix < comboBoxPointSelection.Items.Count; ix++)
        {
          string s = comboBoxPointSelection.Items[ix].ToString();
          if (name == s)
          {
            comboBoxPointSelection.SelectedIndex = ix;
            break;
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns at once when the combo is empty or when ID 0 is asked for while item 0 is selected;
    /// otherwise item 0 is the fallback when no ID matches, and exceptions are swallowed.
    /// </summary>
    private void SelectPointSelectionItem(long id)
    {
      // must be in list
      try
      {
        if (comboBoxPointSelection.Items.Count == 0
          || (comboBoxPointSelection.SelectedIndex == 0 && id == 0))
        {
          return;
        }
        comboBoxPointSelection.SelectedIndex = 0;
        for (Int32 ix = 0; ix < comboBoxPointSelection.Items.Count; ix++)
        {
          ListPointSelection le = (ListPointSelection)comboBoxPointSelection.Items[ix];
          if (id == le.ID)
          {
            comboBoxPointSelection.SelectedIndex = ix;
            break;
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Writes the controls into the selected record; when the selected ID has no record, such as
    /// -2, nothing is written.
    /// </summary>
    private void UpdateCurrentPointSelectionRecord()
    {
      InternalFlag = true;
      Int32 index = ControlTools.SelectedValueChanged(comboBoxPointSelection, new EventArgs(), selectionCombo.ParentType);
      ListPointSelection le = listSelection.ReadRecord(index);
      if (le != null)
      {
        UpdateCurrentPointSelectionRecord(le);
      }
      InternalFlag = false;
    }

    /// <summary>
    /// Rebuilds the record from scratch: layers cleared then re-added from the selected rows,
    /// AND/OR from the combo index, and the trimmed range text.
    /// </summary>
    private void UpdateCurrentPointSelectionRecord(ListPointSelection le)
    {
      InternalFlag = true;
      le.ClearLayers();
      for (int i = 0; i < listBox1.Items.Count; i++)
      {
        if (listBox1.GetSelected(i))
        {
          ListLayer tmpLL = (ListLayer)listBox1.Items[i];
          le.AddLayer(tmpLL.ID);
        }
      }
      le.SetPointsAnd(comboBoxPointsAndOr.SelectedIndex);
      le.SetPointsText(textBoxPointRange.Text.Trim());
      textBoxHidden01.Text = le.ToString();
      InternalFlag = false;
    }

    #region "Form Events"

    private void btnAdd_Click(object sender, EventArgs e)
    {
      SetSwitch("10.New", false);
    }

    private void buttonView_Click(object sender, EventArgs e)
    {
      SetSwitch("View", false);
    }

    /// <summary>
    /// Ignored while a rename is open; otherwise sends the "&lt;Store&gt;" data to the drawing
    /// control, saves the helper objects and closes with OK.
    /// </summary>
    private void buttonOk_Click(object sender, EventArgs e)
    {
      if (this.editBox.Visible)
      {
        return;
      }
      SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData("<Store>"), Dac.ControlID);
      base.SaveHelperObjects();
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    /// <summary>
    /// Also saves the helper objects but sends no data.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
      if (this.editBox.Visible)
      {
        return;
      }
      base.SaveHelperObjects();
      this.Close();
    }
    #endregion

    #region Windows Form Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout; the Ok button is the field buttonStore named "buttonOk", and the two hidden
    /// text boxes are invisible and outside the tab order.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnNewLayer = new System.Windows.Forms.Button();
      this.buttonStore = new System.Windows.Forms.Button();
      this.buttonView = new System.Windows.Forms.Button();
      this.listBox1 = new ControlLib.LayerListBox();
      this.comboBoxPointSelection = new ControlLib.DelayComboTextBox();
      this.labelPointSelection = new System.Windows.Forms.Label();
      this.labelBreakline = new System.Windows.Forms.Label();
      this.comboBoxPointsAndOr = new ControlLib.DelayComboTextBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.checkBoxPick = new System.Windows.Forms.CheckBox();
      this.labelLayers = new System.Windows.Forms.Label();
      this.textBoxPointRange = new ControlLib.DelayTextBox();
      this.labelPointRange = new System.Windows.Forms.Label();
      this.textBoxHidden01 = new System.Windows.Forms.TextBox();
      this.textBoxHidden02 = new System.Windows.Forms.TextBox();
      this.comboBoxView = new ControlLib.DelayComboTextBox();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(303, 407);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(61, 23);
      this.btnCancel.TabIndex = 5;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnNewLayer
      // 
      this.btnNewLayer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btnNewLayer.Location = new System.Drawing.Point(12, 407);
      this.btnNewLayer.Name = "btnNewLayer";
      this.btnNewLayer.Size = new System.Drawing.Size(51, 23);
      this.btnNewLayer.TabIndex = 3;
      this.btnNewLayer.Text = "New";
      this.btnNewLayer.UseVisualStyleBackColor = true;
      this.btnNewLayer.Click += new System.EventHandler(this.btnAdd_Click);
      // 
      // buttonOk
      // 
      this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonStore.Location = new System.Drawing.Point(236, 407);
      this.buttonStore.Name = "buttonOk";
      this.buttonStore.Size = new System.Drawing.Size(63, 23);
      this.buttonStore.TabIndex = 4;
      this.buttonStore.Text = "Ok";
      this.buttonStore.UseVisualStyleBackColor = true;
      this.buttonStore.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // buttonView
      // 
      this.buttonView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonView.Location = new System.Drawing.Point(12, 376);
      this.buttonView.Name = "buttonView";
      this.buttonView.Size = new System.Drawing.Size(96, 23);
      this.buttonView.TabIndex = 1;
      this.buttonView.Text = "View";
      this.buttonView.UseVisualStyleBackColor = true;
      this.buttonView.Click += new System.EventHandler(this.buttonView_Click);
      // 
      // listBox1
      // 
      this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Location = new System.Drawing.Point(5, 122);
      this.listBox1.Name = "listBox1";
      this.listBox1.Size = new System.Drawing.Size(351, 238);
      this.listBox1.TabIndex = 8;
      // 
      // comboBoxPointSelection
      // 
      this.comboBoxPointSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.comboBoxPointSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxPointSelection.FormattingEnabled = true;
      this.comboBoxPointSelection.HideOnEnter = false;
      this.comboBoxPointSelection.Location = new System.Drawing.Point(108, 9);
      this.comboBoxPointSelection.Name = "comboBoxPointSelection";
      this.comboBoxPointSelection.Size = new System.Drawing.Size(248, 21);
      this.comboBoxPointSelection.TabIndex = 1;
      this.comboBoxPointSelection.UpperCase = false;
      // 
      // labelPointSelection
      // 
      this.labelPointSelection.AutoSize = true;
      this.labelPointSelection.Location = new System.Drawing.Point(3, 12);
      this.labelPointSelection.Name = "labelPointSelection";
      this.labelPointSelection.Size = new System.Drawing.Size(51, 13);
      this.labelPointSelection.TabIndex = 0;
      this.labelPointSelection.Text = "Selection";
      // 
      // labelBreakline
      // 
      this.labelBreakline.AutoSize = true;
      this.labelBreakline.Location = new System.Drawing.Point(3, 68);
      this.labelBreakline.Name = "labelBreakline";
      this.labelBreakline.Size = new System.Drawing.Size(70, 13);
      this.labelBreakline.TabIndex = 4;
      this.labelBreakline.Text = "Layer/Range";
      // 
      // comboBoxPointsAndOr
      // 
      this.comboBoxPointsAndOr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.comboBoxPointsAndOr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxPointsAndOr.FormattingEnabled = true;
      this.comboBoxPointsAndOr.HideOnEnter = false;
      this.comboBoxPointsAndOr.Location = new System.Drawing.Point(152, 65);
      this.comboBoxPointsAndOr.Name = "comboBoxPointsAndOr";
      this.comboBoxPointsAndOr.Size = new System.Drawing.Size(204, 21);
      this.comboBoxPointsAndOr.TabIndex = 5;
      this.comboBoxPointsAndOr.UpperCase = false;
      // 
      // panel1
      // 
      this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.panel1.Controls.Add(this.checkBoxPick);
      this.panel1.Controls.Add(this.labelLayers);
      this.panel1.Controls.Add(this.textBoxPointRange);
      this.panel1.Controls.Add(this.labelPointRange);
      this.panel1.Controls.Add(this.labelBreakline);
      this.panel1.Controls.Add(this.comboBoxPointsAndOr);
      this.panel1.Controls.Add(this.labelPointSelection);
      this.panel1.Controls.Add(this.comboBoxPointSelection);
      this.panel1.Controls.Add(this.listBox1);
      this.panel1.Location = new System.Drawing.Point(2, 4);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(362, 366);
      this.panel1.TabIndex = 0;
      // 
      // checkBoxPick
      // 
      this.checkBoxPick.AutoSize = true;
      this.checkBoxPick.Location = new System.Drawing.Point(151, 96);
      this.checkBoxPick.Name = "checkBoxPick";
      this.checkBoxPick.Size = new System.Drawing.Size(80, 17);
      this.checkBoxPick.TabIndex = 6;
      this.checkBoxPick.Text = "checkBox1";
      this.checkBoxPick.UseVisualStyleBackColor = true;
      // 
      // labelLayers
      // 
      this.labelLayers.AutoSize = true;
      this.labelLayers.Location = new System.Drawing.Point(3, 104);
      this.labelLayers.Name = "labelLayers";
      this.labelLayers.Size = new System.Drawing.Size(38, 13);
      this.labelLayers.TabIndex = 7;
      this.labelLayers.Text = "Layers";
      // 
      // textBoxPointRange
      // 
      this.textBoxPointRange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxPointRange.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
      this.textBoxPointRange.HideOnEnter = false;
      this.textBoxPointRange.Location = new System.Drawing.Point(107, 37);
      this.textBoxPointRange.Name = "textBoxPointRange";
      this.textBoxPointRange.Size = new System.Drawing.Size(249, 20);
      this.textBoxPointRange.TabIndex = 3;
      this.textBoxPointRange.UpperCase = false;
      // 
      // labelPointRange
      // 
      this.labelPointRange.AutoSize = true;
      this.labelPointRange.Location = new System.Drawing.Point(3, 41);
      this.labelPointRange.Name = "labelPointRange";
      this.labelPointRange.Size = new System.Drawing.Size(66, 13);
      this.labelPointRange.TabIndex = 2;
      this.labelPointRange.Text = "Point Range";
      // 
      // textBoxHidden01
      // 
      this.textBoxHidden01.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.textBoxHidden01.CausesValidation = false;
      this.textBoxHidden01.Location = new System.Drawing.Point(11, 369);
      this.textBoxHidden01.Name = "textBoxHidden01";
      this.textBoxHidden01.Size = new System.Drawing.Size(27, 20);
      this.textBoxHidden01.TabIndex = 21;
      this.textBoxHidden01.TabStop = false;
      this.textBoxHidden01.Visible = false;
      // 
      // textBoxHidden02
      // 
      this.textBoxHidden02.Anchor =  System.Windows.Forms.AnchorStyles.None;
      this.textBoxHidden02.CausesValidation = false;
      this.textBoxHidden02.Location = new System.Drawing.Point(11, 395);
      this.textBoxHidden02.Name = "textBoxHidden02";
      this.textBoxHidden02.Size = new System.Drawing.Size(27, 20);
      this.textBoxHidden02.TabIndex = 22;
      this.textBoxHidden02.TabStop = false;
      this.textBoxHidden02.Visible = false;
      // 
      // comboBoxView
      // 
      this.comboBoxView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.comboBoxView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxView.FormattingEnabled = true;
      this.comboBoxView.HideOnEnter = false;
      this.comboBoxView.Location = new System.Drawing.Point(119, 377);
      this.comboBoxView.Name = "comboBoxView";
      this.comboBoxView.Size = new System.Drawing.Size(239, 21);
      this.comboBoxView.TabIndex = 2;
      this.comboBoxView.UpperCase = false;
      // 
      // FrmPointSelectionDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(370, 438);
      this.Controls.Add(this.comboBoxView);
      this.Controls.Add(this.textBoxHidden02);
      this.Controls.Add(this.textBoxHidden01);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.buttonView);
      this.Controls.Add(this.buttonStore);
      this.Controls.Add(this.btnNewLayer);
      this.Controls.Add(this.btnCancel);
      this.Name = "FrmPointSelectionDialog";
      this.Text = "Point Sel";
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
			this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.Button btnCancel;
    private Button btnNewLayer;
    private Button buttonStore;
    private Button buttonView;
    private LayerListBox listBox1;
    private DelayComboTextBox comboBoxPointSelection;
    private Label labelPointSelection;
    private Label labelBreakline;
    private DelayComboTextBox comboBoxPointsAndOr;
    private Panel panel1;
    private DelayTextBox textBoxPointRange;
    private Label labelPointRange;
    private Label labelLayers;
    /// <summary>
    /// Holds the ToString of the shown record; MCModalForm_Load uses it to find that record again.
    /// </summary>
    private TextBox textBoxHidden01;
    private TextBox textBoxHidden02;
    private CheckBox checkBoxPick;
    private DelayComboTextBox comboBoxView;
    private System.ComponentModel.IContainer components = null;
  }
}
