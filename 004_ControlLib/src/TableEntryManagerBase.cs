using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ControlBase;
using Base.Drawing;
using Base.Interfaces;

namespace ControlLib
{
    /// <summary>
    /// Holds the table behind an editable grid: column 0 is a long key (10, 20, 30 ... in row
    /// order), the data columns follow from startDataIx. The view is passed as object so each
    /// subclass works on its own kind of grid.
    /// </summary>
    public abstract class TableEntryManagerBase
    {
        #region Fields

        /// <summary>
        /// Keys are multiples of 10 from this value, leaving room to insert rows between them.
        /// </summary>
        protected const long startKeyValue = 10;
        protected const int startDataIx = 1;
        protected string keyFieldname = "Key";
        protected DataTable editTable = new DataTable();
        protected IViewForm currentForm;

        /// <summary>
        /// Width the columns start from when they are fitted to the grid (room for the row
        /// headers); the visible column widths are added to it.
        /// </summary>
        protected int totalWidth;

        /// <summary>
        /// One entry per table column, the key column included: added to the column's own width
        /// when the view is fitted, or taken as the width itself once widthSet is true.
        /// </summary>
        protected ArrayList colWidths = new ArrayList();
        protected bool widthSet = false;

        /// <summary>
        /// The first LoadView fits the columns; later loads keep the user's widths.
        /// </summary>
        protected bool adjustWidth = true;

        /// <summary>
        /// Header texts and sort modes of the data columns, indexed one lower than the column.
        /// </summary>
        protected ArrayList colHeaders = new ArrayList();
        protected ArrayList colSorts = new ArrayList();

        /// <summary>
        /// Names of the columns that are not shown.
        /// </summary>
        protected ArrayList colHides = new ArrayList();

        /// <summary>
        /// Duplicate names are then marked as allowed and not reported as an error.
        /// </summary>
        public bool AllowDuplicates = false;

        #endregion Fields

        #region Constructors

        protected TableEntryManagerBase(IViewForm form, int TotalWidth)
        {
            currentForm = form;
            totalWidth = TotalWidth;

            DataColumn key = editTable.Columns.Add(keyFieldname, typeof(long));
            key.AutoIncrement = true;
            key.AutoIncrementSeed = startKeyValue;
            key.AutoIncrementStep = 10;
            colWidths.Add(0);
        }

        #endregion Constructors

        #region Table

        public void AddColumn(string name, Type type)
        {
            AddColumn(name, type, 0, 0, null);
        }

        public void AddColumn(string name, Type type, int width)
        {
            AddColumn(name, type, width, 0, null);
        }

        public void AddColumn(string name, Type type, int width, int sort)
        {
            AddColumn(name, type, width, sort, null);
        }

        /// <summary>
        /// Adds a data column. The header text is the resource "name.Text" (the name itself when
        /// there is none), width is added to the grid's default column width, a sort of 0 leaves
        /// the column unsortable, and filter, when given, is the value new rows get in it.
        /// </summary>
        public void AddColumn(string name, Type type, int width, int sort, string filter)
        {
            DataColumn column = editTable.Columns.Add(name, type);
            if (filter != null)
                column.DefaultValue = filter;

            string header = ResourcesBase.PDN_Resources.GetString(name + ".Text");
            colHeaders.Add(String.IsNullOrEmpty(header) ? name : header);
            colWidths.Add(width);
            colSorts.Add(sort);
        }

        /// <summary>
        /// Appends empty rows, each with the next key.
        /// </summary>
        public void AddRows(int count)
        {
            for (int i = 0; i < count; i++)
            {
                editTable.Rows.Add(editTable.NewRow());
            }
            ResetKeys();
        }

        public DataTable GetTableData()
        {
            return editTable;
        }

        /// <summary>
        /// Gives the rows, in table order, the keys of the stored entries they show; rows past the
        /// end of keys keep theirs. Null leaves every key as it is.
        /// </summary>
        public void SetDataKeys(string[] keys)
        {
            if (keys != null)
                SetDataKeys(new ArrayList(keys));
        }

        public void SetDataKeys(ArrayList keys)
        {
            if (keys == null)
                return;
            int ix = 0;
            foreach (DataRow row in editTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                if (ix >= keys.Count)
                    break;
                row[keyFieldname] = Convert.ToInt64(keys[ix++]);
            }
        }

        /// <summary>
        /// Numbers the rows again 10, 20, 30 ... in table order.
        /// </summary>
        protected void ResetKeys()
        {
            long key = startKeyValue;
            foreach (DataRow row in editTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                row[keyFieldname] = key;
                key += 10;
            }
        }

        public void Dispose(bool disposing)
        {
            if (disposing && editTable != null)
            {
                editTable.Dispose();
            }
        }

        #endregion Table

        #region View

        public void LoadView(object viewIn, bool keyvisible)
        {
            LoadView(viewIn, keyvisible, false);
        }

        public string CopyData(object viewIn, bool cut)
        {
            return CopyData(viewIn, cut, null);
        }

        public void ToFile(object viewIn)
        {
            ToFile(viewIn, null);
        }

        public abstract void LoadView(object viewIn, bool keyvisible, bool adjust);
        public abstract string GetRowData(object viewIn, int key, int column);
        public abstract bool SelectRow(object viewIn, int key);
        public abstract bool SelectNextSortedRow(object viewIn, int key);
        public abstract bool SelectPreviousSortedRow(object viewIn, int key);
        public abstract bool SelectPreviousRow(object viewIn, int key);
        public abstract void InsertRows(object viewIn);
        public abstract int[] GetSelectedRows(object viewIn, bool required);
        public abstract string CopyData(object viewIn, bool cut, string skipField, bool allRows = false);
        public abstract void SetCurrentCell(object viewIn, Point cursor);
        public abstract bool PasteData(object viewIn, string clipString);
        public abstract bool PasteData(object viewIn, string clipString, ArrayList skipKeys);
        public abstract bool AppendUnique(object viewIn, string keyfield, string datafield, List<ListEntityBase> dataList);
        public abstract bool DuplicateKey(object viewIn, string keyfield);
        public abstract bool CheckNumericData(object viewIn);
        public abstract string CheckNumericDataCell(object viewCellIn, int colix);
        public abstract void ToFileDirect(object viewIn, string idField, string path);
        public abstract void ToFile(object viewIn, string idField);
        public abstract bool FromFile(object view);
        public abstract bool FromFile(object viewIn, bool clearData);
        public abstract bool FromFile(object viewIn, bool clearData, string filename);
        public abstract bool FromSelection(object viewIn, bool clearData);

        #endregion View
    }
}
