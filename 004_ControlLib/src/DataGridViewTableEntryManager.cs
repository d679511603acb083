/*
 * Binds a DataTable held by the base class (editTable) to a WinForms DataGridView and moves its
 * rows between the grid, tab-separated text, the clipboard and text files. LoadView binds the grid
 * to the table's default view on its first call, then sets captions, hidden columns, widths and
 * sort modes on each call. The Select methods find grid rows by the long value in the key column.
 * CopyData writes rows or cells as tab-separated lines that PasteData reads back, and the file and
 * selection methods only route text through those two. PasteData rebuilds editTable from a sorted
 * clone with keys renumbered in steps of 10, while newRow, entryGrid and the two table event
 * handlers keep one pending row of the view as the grid's blank entry line.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Collections;
using System.Text;
using CommonSettings;
using ControlBase;
using Base;
using Base.Drawing;
using Base.Interfaces;
using MessageBox = Base.MessageBox;

namespace ControlLib
{

    /// <summary>
    /// Grid-specific manager: its operations cast the view object to DataGridView and work on
    /// editTable, keyFieldname, startDataIx and the column lists from the base class. Each public
    /// method that takes a view does nothing and returns false, null or an empty string when the
    /// view is not a DataGridView.
    /// </summary>
    public class DataGridViewTableEntryManager : TableEntryManagerBase
    {
        #region public methods   -----------

        /// <summary>
        /// Both handlers stay attached for the manager's lifetime, but they touch nothing in the
        /// grid until LoadView has set entryGrid and newRow, so table edits made before the first
        /// load pass through them with no effect.
        /// </summary>
        public DataGridViewTableEntryManager(IViewForm form, int TotalWidth)
            : base(form, TotalWidth)
        {
            editTable.ColumnChanged += EditTable_ColumnChanged;
            editTable.RowChanged += EditTable_RowChanged;
        }

        /// <summary>
        /// keyvisible shows or hides column 0. adjust forces the width and sort setup even after
        /// the one-shot adjustWidth flag has been cleared; without either, the data columns keep
        /// the widths they had before this call.
        /// </summary>
        public override void LoadView(object viewIn, bool keyvisible, bool adjust)
        {            
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                // Widths are captured before any rebinding so that a reload without adjust can put
                // them back. The restore loop reads entry i - 1 for column i, which pairs entry 0
                // with column 1 and so matches this list when startDataIx is 1.
                ArrayList tempWidths = new ArrayList();
                for (int i = startDataIx; i < dataGridView1.Columns.Count; i++)
                {
                    tempWidths.Add(dataGridView1.Columns[i].Width);
                }
                // Only an unbound grid is bound and given the DataBindingComplete handler, so
                // repeated LoadView calls add neither twice. entryGrid is taken only here, so a
                // grid that was already bound by other code never gets the entry line.
                if (dataGridView1.DataSource == null)
                {
                    // Mono's grid commits its own new-row line blank and then takes no further
                    // rows, so the view's new row stands in for it (see EditTable_ColumnChanged).
                    if (dataGridView1.AllowUserToAddRows) entryGrid = dataGridView1;
                    dataGridView1.AllowUserToAddRows = false;
                    // Binding to DefaultView rather than to the table lets the pending row from
                    // DefaultView.AddNew show as the grid's last line even though it is not yet in
                    // editTable.Rows.
                    dataGridView1.DataSource = editTable.DefaultView;
                    // Mono makes the columns again when the grid is first shown (a grid bound on a
                    // hidden page) or its rows are reset, without the captions and the hidden key
                    // column, so they are set again each time.
                    dataGridView1.DataBindingComplete += (s, e) => ShowColumns(dataGridView1, keyvisible);
                }
                // A grid made read-only after its first load shows no new row.
                if (entryGrid != null && (newRow == null || !newRow.IsNew) && !dataGridView1.ReadOnly)
                    newRow = editTable.DefaultView.AddNew();
                else if (newRow != null && newRow.IsNew && dataGridView1.ReadOnly)
                    newRow.CancelEdit();
                // show unformatted data
                dataGridView1.ScrollBars = ScrollBars.Both;
                // visColCount is the index of the rightmost visible data column; it receives any
                // spare width in the branch below.
                int visColCount = ShowColumns(dataGridView1, keyvisible);
                // Non-short-circuit OR. adjustWidth is cleared at once, so a later plain reload
                // falls to the width-restore branch unless adjust is passed.
                if (adjustWidth | adjust)
                {
                    adjustWidth = false;
                    // Here colWidths is read by table column index starting at 0, so it needs an
                    // entry for the key column as well as for each data column.
                    if (widthSet)       // number of columns same as number in user data so save using column names
                    {
                        for (int i = 0; i < editTable.Columns.Count; i++)
                        {
                            dataGridView1.Columns[i].Width = (int)colWidths[i];
                        }
                    }
                    else
                    {
                        for (int i = startDataIx; i < editTable.Columns.Count; i++)          // first get the used width of the columns
                        {
                            if (dataGridView1.Columns[i].Visible)
                            {
                                // Stored widths are added to the current widths rather than
                                // replacing them, and totalWidth, a base-class field, is added to
                                // here without being reset, so it grows over every adjusted load.
                                dataGridView1.Columns[i].Width += (int)colWidths[i];
                                totalWidth += dataGridView1.Columns[i].Width;
                            }
                        }
                        // Example: a grid 600 wide with totalWidth 520 gives dif 80, so the last
                        // visible column grows by 80; a dif of 10 or less, or a negative one,
                        // leaves the widths as they are.
                        int dif = dataGridView1.Width - totalWidth;                    // adjust width to fit screen size
                        if (dif > 10)
                            dataGridView1.Columns[visColCount].Width += dif;
                    }
                    for (int i = startDataIx; i < editTable.Columns.Count; i++)
                    {
                        // colSorts is read at i - 1 like colHeaders; a stored 0 makes the column
                        // unsortable and any other value lets a header click sort it.
                        int sortType = (int)colSorts[i - 1];
                        if (sortType == 0)
                            dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                        else
                            dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.Automatic;
                    }
                    // Header-free copies give the same plain tab-separated rows that PasteData
                    // reads.
                    dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                }
                else
                {
                    // Restores the widths captured on entry, undoing any width change the
                    // rebinding or ShowColumns caused.
                    for (int i = startDataIx; i < editTable.Columns.Count; i++)
                    {
                        dataGridView1.Columns[i].Width = (int)tempWidths[i - 1];
                    }
                }
                // Forces a repaint with the new widths and visibility.
                dataGridView1.Invalidate();
            }
        }

        /// <summary>
        /// Linear search over the grid rows for the one whose key cell equals key; returns the text
        /// of the given column in that row, or an empty string when no row matches. The key cell is
        /// unboxed as long, so a key column of another numeric type throws. That, or a null value
        /// in the requested cell, ends in the catch, which shows a message and still returns an
        /// empty string.
        /// </summary>
        public override string GetRowData(object viewIn, int key, int column)
        {
            long tempKey = -1;
            string a = "";
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                try
                {
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                        if (dataGridViewRow != null)
                        {
                            // Rows whose key cell is null are passed over.
                            if (dataGridViewRow.Cells[keyFieldname].Value != null)
                            {
                                tempKey = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                if (tempKey == key)
                                {
                                    a = dataGridViewRow.Cells[column].Value.ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Msg.01.Text") +
                        " " + e.Message.ToString());
                }
            }
            return a;
        }

        /// <summary>
        /// Selects the first grid row, in display order, whose key is at least key, and scrolls it
        /// to the top. With rows keyed 10, 20, 30 and key 25 the row keyed 30 is chosen. With key
        /// 35 nothing is selected and false is returned, though ClearSelection has already emptied
        /// the selection.
        /// </summary>
        public override bool SelectRow(object viewIn, int key)
        {
            bool result = false;
            long tempKey = -1;
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                try
                {
                    dataGridView1.ClearSelection();
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                        if (dataGridViewRow != null)
                        {
                            if ((dataGridViewRow.Cells[keyFieldname].Value != null))
                            {
                                tempKey = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                // The >= test lands on the nearest following key only while the
                                // grid is shown in ascending key order.
                                if (tempKey >= key)
                                {
                                    dataGridViewRow.Selected = true;
                                    // FirstDisplayedScrollingRowIndex puts the chosen row at the
                                    // top of the visible area.
                                    dataGridView1.FirstDisplayedScrollingRowIndex = i;
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") +
                        " " + e.Message.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the row whose key equals key and selects the row after it in the grid's current
        /// order, which may be a column sort rather than key order. With no match ix stays -1 and
        /// false is returned.
        /// </summary>
        public override bool SelectNextSortedRow(object viewIn, int key)
        {
            bool result = false;
            long tempKey = -1;
            int ix = -1;
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                try
                {
                    dataGridView1.ClearSelection();
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                        if (dataGridViewRow != null)
                        {
                            if ((dataGridViewRow.Cells[keyFieldname].Value != null))
                            {
                                tempKey = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                if (tempKey == key)
                                {
                                    ix = i + 1;
                                    break;
                                }
                            }
                        }
                    }
                    if (ix > -1)
                    {
                        // ix points one past the matched row; when the match was the last row it
                        // equals Rows.Count, and this check leaves the selection empty and the
                        // result false.
                        if (ix < dataGridView1.Rows.Count)
                        {
                            DataGridViewRow dataGridViewRow = dataGridView1.Rows[ix];
                            dataGridViewRow.Selected = true;
                            dataGridView1.FirstDisplayedScrollingRowIndex = ix;
                            result = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") +
                        " " + e.Message.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of SelectNextSortedRow: selects the row shown just above the exact key match. A
        /// match on row 0 gives ix -1, so nothing is selected and false is returned.
        /// </summary>
        public override bool SelectPreviousSortedRow(object viewIn, int key)
        {
            bool result = false;
            long tempKey = -1;
            int ix = -1;
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                try
                {
                    dataGridView1.ClearSelection();
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                        if (dataGridViewRow != null)
                        {
                            if ((dataGridViewRow.Cells[keyFieldname].Value != null))
                            {
                                tempKey = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                if (tempKey == key)
                                {
                                    ix = i - 1;
                                    break;
                                }
                            }
                        }
                    }
                    if (ix > -1)
                    {
                        if (ix < dataGridView1.Rows.Count)
                        {
                            DataGridViewRow dataGridViewRow = dataGridView1.Rows[ix];
                            dataGridViewRow.Selected = true;
                            dataGridView1.FirstDisplayedScrollingRowIndex = ix;
                            result = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") +
                        " " + e.Message.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Selects the row with the largest key below key, assuming ascending key order in the
        /// grid. Example: keys 10, 20, 30 and key 30 make the target 29; rows 10 and 20 pass the
        /// test and row 30 stops the scan, so row 20 is selected.
        /// </summary>
        public override bool SelectPreviousRow(object viewIn, int key)
        {
            bool result = false;
            long tempKey = -1;
            int ix = -1;
            int temp = key;
            key--;                              // look for key of row to be selected (previous key-1)
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                try
                {
                    dataGridView1.ClearSelection();
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                        if (dataGridViewRow != null)
                        {
                            if ((dataGridViewRow.Cells[keyFieldname].Value != null))
                            {
                                tempKey = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                // ix moves on to each row at or under the target; the first larger
                                // key ends the scan, so rows after it are never looked at.
                                if (tempKey <= key) ix = i;
                                else if (tempKey > key) break;
                            }
                        }
                    }
                    // When the first keyed row already exceeds the target, ix stays -1 and false
                    // is returned.
                    if (ix > -1)
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[ix];
                        if (dataGridViewRow != null)
                        {
                            if (dataGridViewRow.Cells[keyFieldname].Value != null)
                            {
                                dataGridViewRow.Selected = true;
                                dataGridView1.FirstDisplayedScrollingRowIndex = ix;
                                result = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") +
                        " " + e.Message.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Inserts blank rows into editTable just ahead of a chosen row: one per selected row, or a
        /// single row ahead of the current cell's row when nothing is selected. New rows take key
        /// maxKey - 1 so that a later key sort keeps them ahead of that row; with key 30 each new
        /// row gets 29. ResetKeys runs both before and after the insert.
        /// </summary>
        public override void InsertRows(object viewIn)
        {
            int rows = 1;
            Point where = new Point();
            long maxKey = 0;
            int insertPos = -1;            // current, index to position for selected key
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                ResetKeys();
                // GetSelectedRows returns keys in grid row order, so sel[0] is the key of the
                // topmost selected row.
                int[] sel = GetSelectedRows(dataGridView1, false);
                if ((sel != null) && (sel.Length >= 1))
                {
                    rows = sel.Length;
                    maxKey = sel[0];             // sorted in ascending key order
                }
                else
                {
                    DataGridViewCell cell = dataGridView1.CurrentCell;
                    if (cell != null)
                    {
                        where.X = cell.ColumnIndex;
                        where.Y = cell.RowIndex;                                        // x is always key
                        // Column 0 is read as the key and unboxed as long with no null check, and
                        // this method has no catch, so any exception here goes to the caller.
                        maxKey = (long)dataGridView1.Rows[cell.RowIndex].Cells[0].Value;
                    }
                }
                // With maxKey 0 (no selection and no current cell) insertPos stays -1 and the new
                // rows are appended with key -1.
                if (maxKey > 0)         // find the position in editTable where insert key will be found
                {                       // not needed because editTable sorted later by ToFileDirect - but can be DataView!
                    insertPos = 0;
                    for (int i = 0; i < editTable.Rows.Count; i++)
                    {
                        DataRow row2 = editTable.Rows[i];
                        if (row2.RowState != DataRowState.Deleted)
                            if ((row2[keyFieldname] != null) && ((long)row2[keyFieldname] == maxKey))
                            {
                                break;
                            }
                        // insertPos also counts Deleted rows, so it is an index into
                        // editTable.Rows, not into the view; with no match it ends at Rows.Count,
                        // and InsertAt then appends.
                        insertPos++;
                    }
                }
                for (int i = 0; i < rows; i++)
                {
                    // The local newRow is a plain DataRow and hides the field of the same name.
                    // Each new row goes in at the same insertPos, so several new rows stack
                    // together ahead of the target row.
                    DataRow newRow = editTable.NewRow();
                    newRow[0] = maxKey - 1;
                    if (insertPos > -1)
                        editTable.Rows.InsertAt(newRow, insertPos);
                    else
                        editTable.Rows.Add(newRow);
                }
                ResetKeys();
            }
        }

        /// <summary>
        /// Returns the keys of the selected rows as int, in grid row order, or null when nothing is
        /// selected. Whole-row selection is tried first; individual selected cells in data columns
        /// are looked at only when that yields no key. required only adds a message box when
        /// nothing is found.
        /// </summary>
        public override int[] GetSelectedRows(object viewIn, bool required)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                ArrayList selectedIndex = new ArrayList();
                long key = -1;
                try
                {
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)              // must have non-displaying key field 
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                        if (dataGridViewRow != null)
                        {
                            if (dataGridViewRow.Cells != null)
                            {
                                if (dataGridViewRow.Selected)
                                {
                                    if (dataGridViewRow.Cells[keyFieldname].Value != null)
                                    {
                                        key = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                        selectedIndex.Add(key);
                                    }
                                }
                            }
                        }
                    }
                    // key is still -1 only when no selected row had a key, so cell selection is
                    // the fallback.
                    if (key < 0)
                    {
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)          // check if anything is selected
                        {
                            DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                            if (dataGridViewRow != null)
                            {
                                if (dataGridViewRow.Cells != null)
                                {
                                    for (int j = startDataIx; j < dataGridViewRow.Cells.Count; j++)
                                    {
                                        // A row with several selected cells adds its key once per
                                        // cell, so the result can hold the same key more than
                                        // once.
                                        if (dataGridViewRow.Cells[j].Selected)
                                        {
                                            if (dataGridViewRow.Cells[keyFieldname].Value != null)
                                            {
                                                key = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                                selectedIndex.Add(key);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") +
                        " " + e.Message.ToString());
                }
                // Non-short-circuit AND; the result is null either way when nothing was found.
                if ((key < 0) & required)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Msg.01.Text"));
                }
                if (selectedIndex.Count > 0)
                {
                    int j = 0;
                    int[] selectedKeys = new int[selectedIndex.Count];
                    foreach (long i in selectedIndex)
                    {
                        // Keys are narrowed from long to int by a plain cast.
                        selectedKeys[j++] = (int)i;
                    }
                    return selectedKeys;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds tab-separated text from the grid, one CRLF-ended line per row. Whole selected
        /// rows (or every row when allRows is set) give every data column from startDataIx; rows
        /// with only some cells selected give just those cells. A null cell or a cell in the
        /// skipField column is written as 0 and an empty string as null, so each field keeps its
        /// place for PasteData. With cut, whole selected rows are deleted from editTable after the
        /// scan and partly selected cells are set to an empty string.
        /// </summary>
        public override string CopyData(object viewIn, bool cut, string skipField, bool allRows = false)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                StringBuilder sb = new StringBuilder();
                ArrayList selectedIndex = null;
                if (cut) selectedIndex = new ArrayList();
                try
                {
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        DataGridViewRow dataGridViewRow = dataGridView1.Rows[i];
                        if (dataGridViewRow.Selected | allRows)
                        {
                            bool anyCellWritten = false;
                            // Whole rows need a key; a selected row with a null key writes
                            // nothing.
                            if (dataGridViewRow.Cells[keyFieldname].Value != null)
                            {
                                long key = (long)dataGridViewRow.Cells[keyFieldname].Value;
                                long skipIx = -1;
                                // skipIx is the grid column index of skipField; an unknown name
                                // throws and ends the copy in the catch, which still returns the
                                // text built so far.
                                if (!string.IsNullOrEmpty(skipField))
                                    skipIx = dataGridViewRow.Cells[skipField].ColumnIndex;
                                for (int j = startDataIx; j < dataGridViewRow.Cells.Count; j++)
                                {
                                    if (anyCellWritten) sb.Append('\t');
                                    if ((dataGridViewRow.Cells[j].Value != null) &&
                                        (dataGridViewRow.Cells[j].ColumnIndex != skipIx))
                                    {
                                        string st = dataGridViewRow.Cells[j].Value.ToString();
                                        if (string.IsNullOrEmpty(st))
                                            sb.Append("null");
                                        else
                                            sb.Append(st);
                                    }
                                    else
                                    {
                                        // Writing 0 instead of nothing keeps the column count,
                                        // because PasteData does not advance to the next column on
                                        // an empty field.
                                        sb.Append("0");
                                    }
                                    anyCellWritten = true;
                                }
                                if (anyCellWritten) sb.Append("\r\n");
                                if (cut)
                                {
                                    // The key is queued once for each live table row carrying it;
                                    // rows are not deleted yet because deleting here would change
                                    // the grid rows this loop is still indexing.
                                    for (int j = 0; j < editTable.Rows.Count; j++)          // make sure it is still there
                                    {
                                        DataRow row = editTable.Rows[j];
                                        if (row.RowState != DataRowState.Deleted)           // skip these
                                        {
                                            if ((row[keyFieldname] != null) &&
                                                ((long)row[keyFieldname] == key))
                                            {
                                                selectedIndex.Add(key);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Rows not taken whole contribute only their selected data cells.
                            if (dataGridViewRow != null)
                            {
                                if (dataGridViewRow.Cells != null)
                                {
                                    bool found = false;
                                    for (int j = startDataIx; j < dataGridViewRow.Cells.Count; j++)
                                    {
                                        if (dataGridViewRow.Cells[j].Selected)
                                        {
                                            // The tab goes in whenever the builder already holds
                                            // text.
                                            if (sb.Length > 0) sb.Append('\t');
                                            if (dataGridViewRow.Cells[j].Value != null)
                                            {
                                                string st = dataGridViewRow.Cells[j].Value.ToString();
                                                if (string.IsNullOrEmpty(st))
                                                    sb.Append("null");
                                                else
                                                    sb.Append(st);
                                                found = true;
                                                // Cut on a partial selection empties the cell in
                                                // place; its row stays in the table.
                                                if (cut) dataGridViewRow.Cells[j].Value = "";
                                            }
                                            else
                                            {
                                                sb.Append("0");
                                            }
                                        }
                                    }
                                    // A line break follows only when this row gave at least one
                                    // non-null cell value.
                                    if ((sb.Length > 0) & found) sb.Append("\r\n");
                                }
                            }
                        }
                    }
                    // Delete removes a row still in the Added state from Rows outright and shifts
                    // later indexes, while other rows remain in Rows marked Deleted; the state
                    // test on each pass skips those.
                    if (cut && selectedIndex.Count > 0)
                    {
                        foreach (long key in selectedIndex)         // second loop, editTable being modified by delete (alwasy start at 0)
                        {
                            for (int i = 0; i < editTable.Rows.Count; i++)
                            {
                                DataRow row = editTable.Rows[i];
                                if (row.RowState != DataRowState.Deleted)           // skip these
                                {
                                    if ((row[keyFieldname] != null) &&
                                        ((long)row[keyFieldname] == key))
                                    {
                                        editTable.Rows[i].Delete();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") +
                        " " + e.Message.ToString());
                }
                // After a caught exception the text built up to that point is still returned.
                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Moves the current cell to cursor, clamped to the grid, and selects its row; a cursor of
        /// (0,0) counts as no position and changes nothing. Example: X 7, Y 12 on a grid of 4
        /// columns and 10 rows becomes X 3, Y 9. On an empty grid Y clamps to -1 and nothing is
        /// set.
        /// </summary>
        public override void SetCurrentCell(object viewIn, Point cursor)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                if ((cursor.Y != 0) || (cursor.X != 0))                             // set old value for current cell after we reload the grid
                {
                    if (cursor.Y >= dataGridView1.RowCount) cursor.Y = dataGridView1.RowCount - 1;
                    if (cursor.X >= dataGridView1.ColumnCount) cursor.X = dataGridView1.ColumnCount - 1;
                    if ((cursor.Y >= 0) && (cursor.X >= 0))
                    {
                        dataGridView1.CurrentCell = dataGridView1.Rows[cursor.Y].Cells[cursor.X];
                        dataGridView1.Rows[cursor.Y].Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the three-argument form with no skip list.
        /// </summary>
        public override bool PasteData(object viewIn, string clipString)
        {
            return PasteData(viewIn, clipString, null);
        }

        /// <summary>
        /// Two modes: a clip of exactly one non-blank line without tabs is written into the current
        /// cell, and anything else is read as whole rows that replace the selected grid rows and go
        /// just ahead of the current row. The whole-row mode rebuilds editTable from a sorted clone
        /// with keys 10, 20, 30 and so on, then reloads the view. Returns true when the work
        /// finished without an exception.
        /// </summary>
        public override bool PasteData(object viewIn, string clipString, ArrayList skipKeys)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                bool result = false;
                int lines = 0;
                // lineKey scales the existing keys so that pasted lines, keyed in steps of 10 from
                // lineStart, fit between two existing keys.
                long lineKey = 1000;
                Point cursor = new Point();
                string singleRow = "";
                if (string.IsNullOrEmpty(clipString)) return false;
                // Splitting on CR and LF separately yields an empty entry between the two
                // characters of each CRLF; blank entries are skipped in both passes over the
                // lines.
                string[] lineRows = clipString.Split(new char[] { '\r', '\n' });
                foreach (string cline in lineRows)
                {
                    if (cline.Trim() != "")
                    {
                        singleRow = cline.Trim();
                        lines++;
                    }
                }
                // Example: a clip holding only 12.5 keeps singleRow; two lines, or one line
                // holding a tab, clear it and take the whole-row path.
                if ((lines != 1) || (singleRow.Contains("\t"))) singleRow = "";
                lines = 0;
                try         // may throw read-only exception and hang up clipboard interface
                {
                    if (!string.IsNullOrEmpty(clipString))
                    {
                        long selectedKey = 0;
                        long lineStart = 0;
                        // The current cell gives both the cursor to restore after the reload and
                        // the key that positions the paste.
                        DataGridViewCell cell = dataGridView1.CurrentCell;
                        if (cell != null)
                        {
                            cursor.X = cell.ColumnIndex;
                            cursor.Y = cell.RowIndex;
                            if (dataGridView1.Rows[cell.RowIndex].Cells[0].Value is long)
                                selectedKey = (long)dataGridView1.Rows[cell.RowIndex].Cells[0].Value;
                            // Example: a current row keyed 30 gives lineStart 21000; existing keys
                            // 20 and 30 become 20000 and 30000, so pasted lines keyed 21000, 21010
                            // and on sort between them, just ahead of the current row, for up to
                            // 900 lines. With no current cell lineStart stays 0, and when column 0
                            // of the current row is not a long it is -9000; either way the paste
                            // lands ahead of every positive key.
                            lineStart = (selectedKey - 9) * lineKey;
                        }
                        if ((!string.IsNullOrEmpty(singleRow)) && (cell != null))        // paste into a selected cell in grid
                        {
                            if (cell.RowIndex < editTable.Rows.Count)
                            {
                                // Inside the table's row range the value is written straight into
                                // the grid cell, with no reload.
                                dataGridView1.Rows[cell.RowIndex].Cells[cell.ColumnIndex].Value = singleRow;
                            }
                            else if (cell.RowIndex == editTable.Rows.Count)
                            {
                                DataRow rowNew = editTable.NewRow();
                                rowNew[0] = selectedKey + 10;
                                // On the line just past the table's rows the value goes into that
                                // grid line, and the view is then reloaded, checked and the cursor
                                // restored.
                                dataGridView1.Rows[cell.RowIndex].Cells[cell.ColumnIndex].Value = singleRow;
                                LoadView(dataGridView1, false, false);
                                CheckNumericData(dataGridView1);
                                SetCurrentCell(dataGridView1, cursor);
                            }
                        }
                        else
                        {
                            // paste a whole row into editTable  before, where copy was made                     
                            DataTable clone = editTable.Clone();
                            // Imported and pasted clone rows get explicit keys, so the clone must
                            // not generate its own.
                            clone.Columns[0].AutoIncrement = false;
                            int rowsCut = 0;
                            int gridIx = 0;
                            foreach (DataRow row in editTable.Rows)
                            {
                                if (row.RowState != DataRowState.Deleted)
                                {
                                    // Rows selected in the grid are left out, so the paste
                                    // replaces them; lines counts every table row, deleted ones
                                    // included, while gridIx counts only live rows as the grid row index.
                                    if (gridIx < dataGridView1.RowCount && !dataGridView1.Rows[gridIx].Selected)            // no need for lines property
                                    {
                                        clone.ImportRow(editTable.Rows[lines]);
                                    }
                                    gridIx++;
                                }
                                lines++;
                            }
                            long newKey = startKeyValue;
                            foreach (DataRow row in clone.Rows)
                            {
                                long okey = (long)row[0];
                                row.BeginEdit();
                                // Example: key 20 becomes 20000, leaving room for pasted keys
                                // between neighbouring rows.
                                row[0] = lineKey * okey;
                                row.EndEdit();
                            }
                            DataRow lastRow = null;
                            rowsCut = 0;
                            foreach (string cline in lineRows)
                            {
                                if (cline.Trim() != "")
                                {
                                    bool appendRow = true;
                                    if (skipKeys != null)
                                    {
                                        // A line is dropped when it contains any skip string
                                        // anywhere, as a plain substring; the list entries are
                                        // read as strings.
                                        foreach (string s in skipKeys)
                                        {
                                            if (cline.Contains(s))
                                            {
                                                appendRow = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (appendRow)
                                    {
                                        lastRow = clone.NewRow();                   // reuse null or lastRow
                                        lastRow[0] = lineStart;                     // impose a valid key value for sort later
                                        lineStart += 10;                            // keys multiples of 10
                                        // Fields fill columns from startDataIx onward. A blank
                                        // field is skipped without moving to the next column, a
                                        // null field moves on but leaves its column empty, and
                                        // fields beyond the row's width are ignored. Example: a
                                        // line of A, an empty field, then B puts A and B into
                                        // adjacent columns.
                                        string[] split = cline.Split(new Char[] { '\t' });
                                        int currentix = startDataIx;
                                        int itemcount = lastRow.ItemArray.Length;
                                        foreach (string s in split)
                                        {
                                            if (!string.IsNullOrEmpty(s))
                                                if (s.Trim().Length > 0)
                                                {
                                                    if (s.Trim().ToLower() != "null")
                                                    {
                                                        if (currentix < itemcount)
                                                        {
                                                            // A value the column type can't take throws while
                                                            // the clone is filled, before editTable is touched,
                                                            // so the catch leaves the table as it was.
                                                            if (editTable.Columns[currentix].DataType == typeof(System.Double))
                                                            {
                                                                // With a comma decimal character, dots in the field
                                                                // are turned into commas before the value is stored;
                                                                // otherwise the text is stored as it stands.
                                                                if (currentForm.GetCharData("DecimalCharacter") == ',')
                                                                {
                                                                    if (s.Contains("."))
                                                                        lastRow[currentix] = s.Replace('.', currentForm.GetCharData("DecimalCharacter"));
                                                                    else
                                                                        lastRow[currentix] = s.Trim();
                                                                }
                                                                else lastRow[currentix] = s.Trim();
                                                            }
                                                            else if (editTable.Columns[currentix].DataType == typeof(bool))
                                                                lastRow[currentix] = CStools.IsTrue(s);
                                                            else lastRow[currentix] = s.Trim();
                                                        }
                                                    }
                                                    currentix++;
                                                }
                                        }
                                        clone.Rows.Add(lastRow);
                                        rowsCut++;
                                    }
                                }
                            }
                            // Only now is editTable emptied; the sorted clone then becomes its
                            // content.
                            editTable.Clear();                                      // we have cloned before editTable?
                            lines = 0;
                            newKey = 10;
                            // AcceptChanges makes every clone row Unchanged, and ImportRow keeps
                            // that state, so the rows come in as existing rows; the key edit below
                            // then marks each one Modified.
                            clone.AcceptChanges();
                            // Select with a null filter returns all rows sorted ascending on the
                            // key column, with kept and pasted rows mixed in key order.
                            DataRow[] rows2 = clone.Select(null, keyFieldname);     // sort clone
                            foreach (DataRow r in rows2)
                            {
                                editTable.ImportRow(r);
                                DataRow lit = editTable.Rows[lines];
                                lit.BeginEdit();
                                // Example: sorted keys 20000, 21000, 21010, 30000 are renumbered
                                // 10, 20, 30, 40.
                                lit[0] = newKey;
                                lit.EndEdit();      // forces changed events          
                                lines++;
                                newKey += 10;
                            }
                            // Reload, numeric check and cursor restore follow the rebuild so the
                            // grid shows the new table and marks any bad cells.
                            ResetKeys();
                            LoadView(dataGridView1, false, false);
                            CheckNumericData(dataGridView1);
                            SetCurrentCell(dataGridView1, cursor);
                        }
                        result = true;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Paste.01.Text") +
                        " " + e.Message.ToString());
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// Adds a row for each list entry whose ShortName is not yet in the keyfield column of a
        /// live row, with ShortName in keyfield and LongName in datafield. New rows take keys 10
        /// apart above the largest existing key; with a largest key of 50 they get 60, 70 and so
        /// on. Returns true when at least one row was added; the view is reloaded and the cursor
        /// restored either way.
        /// </summary>
        public override bool AppendUnique(object viewIn, string keyfield, string datafield, List<ListEntityBase> dataList)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                bool result = false;
                Point cursor = new Point();
                DataGridViewCell cell = dataGridView1.CurrentCell;
                if (cell != null)
                {
                    cursor.X = cell.ColumnIndex;
                    cursor.Y = cell.RowIndex;
                }
                // paste a whole row into editTable  before, where copy was made   
                ArrayList currentNames = new ArrayList(64);
                long lastKey = 0;
                // Column 0 is unboxed as long for every live row, so each one must hold a long
                // key.
                for (int i = 0; i < editTable.Rows.Count; i++)
                {
                    DataRow row = editTable.Rows[i];
                    if (row.RowState != DataRowState.Deleted)
                    {
                        currentNames.Add(row[keyfield].ToString());
                        if ((long)(row[0]) > lastKey) lastKey = (long)(row[0]);
                    }
                }
                // Sorted with the default comparer, which the BinarySearch below depends on.
                currentNames.Sort();
                lastKey += 10;
                DataRow lastRow = null;
                foreach (ListEntityBase lst in dataList)
                {
                    if (currentNames.BinarySearch(lst.ShortName) > -1)                       // name already exists
                    {
                    }
                    else
                    {
                        lastRow = editTable.NewRow();
                        lastRow[0] = lastKey;                                           // impose a valid key value for sort later
                        lastRow[keyfield] = lst.ShortName;
                        lastRow[datafield] = lst.LongName;
                        lastKey += 10;                                                  // keys multiples of 10
                        editTable.Rows.Add(lastRow);
                        result = true;
                    }
                }
                LoadView(dataGridView1, false, false);
                SetCurrentCell(dataGridView1, cursor);
                return result;
            }
            return false;
        }

        /// <summary>
        /// Marks grid rows whose keyfield text occurs in more than one live table row, and returns
        /// true when such duplicates exist and AllowDuplicates is off. With AllowDuplicates on, the
        /// rows are still marked, with a different message, and false is returned.
        /// </summary>
        public override bool DuplicateKey(object viewIn, string keyfield)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                bool result = false;
                ArrayList searchList = new ArrayList(64);
                ArrayList duplicateList = new ArrayList(64);
                // Error texts from an earlier check are cleared first, so rows corrected since
                // then lose their mark.
                for (int i = 0; i < dataGridView1.Rows.Count; i++)          // reset error messages in all cells
                {
                    dataGridView1.Rows[i].ErrorText = "";
                }

                for (int i = 0; i < editTable.Rows.Count; i++)
                {
                    DataRow row = editTable.Rows[i];
                    if (row.RowState != DataRowState.Deleted)
                    {
                        searchList.Add(row[keyfield].ToString());
                    }
                }
                searchList.Sort();
                string first = "9999999999";
                // Sorted order puts equal values side by side, so comparing each value with the
                // one before finds duplicates; a value present three times is listed twice. first
                // starts at a marker text that only matches a field holding exactly that text.
                foreach (string s in searchList)
                {
                    if (first == s) duplicateList.Add(s);
                    else first = s;
                }
                if (duplicateList.Count > 0)
                {
                    duplicateList.Sort();
                    result = true;
                    try               // may throw read-only exception and hang up clipboard interface
                    {
                        // Each grid row whose keyfield value is in the duplicate list gets an
                        // error text chosen by AllowDuplicates; rows with a null value are passed
                        // over.
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)
                        {
                            if (dataGridView1.Rows[i].Cells[keyfield].Value != null)
                            {
                                if (duplicateList.BinarySearch(dataGridView1.Rows[i].Cells[keyfield].Value) > -1)
                                    if (AllowDuplicates)
                                        dataGridView1.Rows[i].ErrorText = ResourcesBase.PDN_Resources.GetString("mc.Error.RowDuplicateOk.Error.Text");
                                    else
                                        dataGridView1.Rows[i].ErrorText = ResourcesBase.PDN_Resources.GetString("mc.Error.RowDuplicate.Error.Text");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message.ToString());
                    }
                }
                if (AllowDuplicates)
                    return false;
                else
                    return result;
            }
            return false;
        }

        /// <summary>
        /// Runs CheckNumericDataCell on every non-null data cell and marks each row that has a
        /// failing cell; returns false if any row failed or an exception was caught. Rows that pass
        /// keep any error text they already had.
        /// </summary>
        public override bool CheckNumericData(object viewIn)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                bool valid = true;
                try   // test for valid numeric data before put cursor
                {
                    for (int j = 0; j < dataGridView1.Rows.Count; j++)
                    {
                        bool rowok = true;
                        for (int i = startDataIx; i < dataGridView1.Rows[j].Cells.Count; i++)
                        {
                            if (dataGridView1.Rows[j].Cells[i].Value != null)
                            {
                                string checkResult = CheckNumericDataCell(dataGridView1.Rows[j].Cells[i], i);
                                if (!string.IsNullOrEmpty(checkResult)) rowok = false;
                            }
                            // The row mark is set as soon as any cell so far has failed, and later
                            // cells in the row leave it in place.
                            if (!rowok) dataGridView1.Rows[j].ErrorText = ResourcesBase.PDN_Resources.GetString("mc.Error.Row.Error.Text");
                        }
                        if (!rowok) valid = false;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message.ToString());
                    valid = false;
                }

                return valid;
            }
            return false;
        }

        /// <summary>
        /// Validates one cell's current text, including an edit in progress, with the form's
        /// IsValid check picked by a marker in the table column's name: BRG, DST, NUM or INT,
        /// tested in that order so the first match wins. Only an exception from IsValid counts as a
        /// failure; its message becomes the cell's error text and the return value. Returns an
        /// empty string for a valid, empty or unmarked cell and null when the argument is not a
        /// grid cell.
        /// </summary>
        public override string CheckNumericDataCell(object viewCellIn, int colix)
        {
            if (viewCellIn is DataGridViewCell)
            {
                DataGridViewCell viewCell = (DataGridViewCell)(viewCellIn);
                string result = string.Empty;
                string cellStr = viewCell.EditedFormattedValue.ToString();
                // Empty text and text containing $$ are not checked.
                if ((!string.IsNullOrEmpty(cellStr)) && (!cellStr.Contains("$$")))
                {
                    try
                    {
                        // colix indexes editTable columns, so the grid and the table must keep the
                        // same column order.
                        string dataName = editTable.Columns[colix].ColumnName;
                        string[] str = { cellStr.Trim() };
                        if (dataName.Contains("BRG")) currentForm.IsValid("BearingValue", str);
                        else if (dataName.Contains("DST")) currentForm.IsValid("DistanceValue", str);     // distance 200mm
                        else if (dataName.Contains("NUM")) currentForm.IsValid("NumberValue", str);
                        else if (dataName.Contains("INT")) currentForm.IsValid("IntegerValue", str);
                    }
                    catch (Exception e)
                    {
                        viewCell.ErrorText = e.Message;
                        result = e.Message;
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Writes every row, not just the selection, to path, with the idField column written as 0;
        /// an empty result shows a message instead of creating a file.
        /// </summary>
        public override void ToFileDirect(object viewIn, string idField, string path)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                string toData = CopyData(dataGridView1, false, idField, true);
                if (string.IsNullOrEmpty(toData))
                {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Fileout.01.Text"));
                }
                else
                {
                    ToFileWorker(toData, path);
                }
            }
        }

        /// <summary>
        /// Like ToFileDirect, but only the selected rows and cells are written and the file name
        /// comes from the form; a reply that is not a string ends the call without writing.
        /// </summary>
        public override void ToFile(object viewIn, string idField)
        {
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                currentForm.SendCommand("Refresh");
                Platform.Execute(Task.DoEvents);
                object reply = currentForm.SendCommand("SelectTextFile.False");
                if ((reply != null) && (reply is string))
                {
                    string filename = (string)reply;
                    string toData = CopyData(dataGridView1, false, idField);
                    if (string.IsNullOrEmpty(toData))
                    {
                        MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Fileout.01.Text"));
                    }
                    else
                    {
                        ToFileWorker(toData, filename);
                    }
                }
            }
        }

        /// <summary>
        /// Creates or truncates the file and writes the text once; if opening fails, a message is
        /// shown and nothing is written. WriteLine adds one more line break after the CRLF that
        /// ends CopyData's last line.
        /// </summary>
        private void ToFileWorker(string todata, string filename)
        {
            Stream outf = null;
            StreamWriter filestream = null;
            bool go = true;
            try
            {
                outf = new FileStream(filename, FileMode.Create, FileAccess.Write);
                outf.SetLength(0);
                filestream = new StreamWriter(outf);
            }
            catch (Exception e)
            {
                MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Fileout.02.Text") +
                    " " + e.Message.ToString());
                go = false;
            }
            if (go)
            {
                filestream.WriteLine(todata);
                filestream.Flush();
                filestream.Close();
                outf.Close();
                outf.Dispose();
            }
        }

        public override bool FromFile(object view)
        {
            return this.FromFile(view, false, null);
        }

        public override bool FromFile(object viewIn, bool clearData)
        {
            return this.FromFile(viewIn, clearData, null);
        }

        /// <summary>
        /// With no file name the form is asked for one. The file is read whole and handed to
        /// PasteData, after the table is emptied when clearData is set. An empty file leaves the
        /// table alone and returns false without a message, and a read failure shows a message.
        /// </summary>
        public override bool FromFile(object viewIn, bool clearData, string filename)
        {
            bool result = false;
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                if (string.IsNullOrEmpty(filename))
                {
                    object reply = currentForm.SendCommand("SelectTextFile.True");
                    if ((reply != null) && (reply is string))
                    {
                        filename = (string)reply;
                    }
                }
                if (!string.IsNullOrEmpty(filename))                       // and is short enough paste it
                {
                    try
                    {
                        using (TextReader reader = new StreamReader(filename))
                        {
                            string fileData = reader.ReadToEnd();
                            if (!string.IsNullOrEmpty(fileData))
                            {
                                // Rows.Clear runs before PasteData, so with clearData a failed
                                // paste leaves the table empty.
                                if (clearData) editTable.Rows.Clear();
                                if (!PasteData(dataGridView1, fileData))
                                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Filein.01.Text"));
                                else
                                    result = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Filein.02.Text") +
                        " " + e.Message.ToString());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as FromFile, with the text taken from the form's SelectionPathTextData command
        /// instead of a file.
        /// </summary>
        public override bool FromSelection(object viewIn, bool clearData)
        {
            bool result = false;
            string data = null;
            if (viewIn is DataGridView)
            {
                DataGridView dataGridView1 = (DataGridView)viewIn;
                object reply = currentForm.SendCommand("SelectionPathTextData");
                if ((reply != null) && (reply is string))
                {
                    data = (string)reply;
                }
                if (!string.IsNullOrEmpty(data))                       // and is short enough paste it
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(data))
                        {
                            if (clearData) editTable.Rows.Clear();
                            if (!PasteData(dataGridView1, data))
                                MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Filein.01.Text"));
                            else
                                result = true;
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(ResourcesBase.PDN_Resources.GetString("FrmAll.DataGridView.Filein.01.Text") +
                        " " + e.Message.ToString());
                    }
                }
            }
            return result;
        }

        #endregion public methods

        /// <summary>
        /// The view's new row shown as the grid's last line: it is no row of the table, so a blank
        /// line is never read as data.
        /// </summary>
        private DataRowView newRow;
        /// <summary>
        /// Grid that shows the view's pending row as its entry line; set only when the grid allowed
        /// adding rows at its first bind. newRow is only ever set while this field is non-null, and
        /// the event handlers rely on that when they use it without a null check.
        /// </summary>
        private DataGridView entryGrid;

        /// <summary>
        /// Sets the captions and the shown columns; returns the index of the last visible data column.
        /// </summary>
        private int ShowColumns(DataGridView dataGridView1, bool keyvisible)
        {
            // Runs on every load and after every binding, so captions and hidden columns come from
            // colHeaders and colHides each time; colHeaders is read at i - 1 for grid column i. If
            // no data column is visible the result is 0, so LoadView then gives spare width to
            // column 0.
            dataGridView1.Columns[0].Visible = keyvisible;       //  have to do sort first then set visible
            int visColCount = 0;
            for (int i = startDataIx; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].HeaderText = (string)colHeaders[i - 1];
                // A column is hidden when its name is in colHides; every other column is shown,
                // including one hidden earlier.
                dataGridView1.Columns[i].Visible = !colHides.Contains(dataGridView1.Columns[i].Name);
                if (dataGridView1.Columns[i].Visible) visColCount = i;
            }
            return visColCount;
        }

        /// <summary>
        /// The first value typed into the new row (or into any row once the new row has been
        /// committed blank) adds it to the table, and a new row follows it.
        /// </summary>
        private void EditTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // DataView.AddNew ends the previous pending row, which adds it to editTable, and the
            // new pending row becomes the entry line; the grid may then show a surplus line, which
            // DropExtraGridRows removes. Key-column edits (ordinal below startDataIx) and null or
            // DBNull values never trigger this, so PasteData's key renumbering does not.
            if (newRow != null && (e.Row == newRow.Row || !newRow.IsNew) && e.Column.Ordinal >= startDataIx &&
                e.ProposedValue != null && !Convert.IsDBNull(e.ProposedValue))
            {
                newRow = editTable.DefaultView.AddNew();
                DropExtraGridRows();
            }
        }

        /// <summary>
        /// Acts only on rows being added, and since an add can leave the grid a line longer than
        /// the view, that line is dropped first. A committed entry row counts as blank when
        /// FindIndex finds no non-null, non-DBNull value from startDataIx on. BeginInvoke needs the
        /// grid's window handle, hence the IsHandleCreated test.
        /// </summary>
        private void EditTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action != DataRowAction.Add) return;
            DropExtraGridRows();
            // Moving off the new row untouched commits it blank: that row goes again and a new row
            // takes its place, once the grid has finished moving.
            if (newRow != null && e.Row == newRow.Row && entryGrid.IsHandleCreated &&
                Array.FindIndex(e.Row.ItemArray, startDataIx, v => v != null && !Convert.IsDBNull(v)) < 0)
                entryGrid.BeginInvoke((MethodInvoker)delegate
                {
                    // Runs after the grid has finished its own handling; it stops if the row has
                    // since been accepted or removed, or if a pending row already exists, so no
                    // second entry line is made.
                    if (e.Row.RowState != DataRowState.Added || newRow.IsNew) return;
                    // Delete on a row in the Added state removes it from the table outright.
                    e.Row.Delete();
                    newRow = editTable.DefaultView.AddNew();
                    DropExtraGridRows();
                });
        }

        /// <summary>
        /// Mono's grid shows a second line for a new row joining the table, one more than the
        /// view holds; that line is dropped. Elsewhere grid and view count the same.
        /// </summary>
        private void DropExtraGridRows()
        {
            // Removes lines from the bottom until the grid has no more rows than the view; with
            // entryGrid null it does nothing, so grids without an entry line are never trimmed.
            while (entryGrid != null && entryGrid.Rows.Count > editTable.DefaultView.Count)
                entryGrid.Rows.RemoveAt(entryGrid.Rows.Count - 1);
        }
    }
}
