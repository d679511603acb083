#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Base;
using Base.Drawing;
using Base.Interfaces;
using CommonSettings;
using ControlBase;
using ResourcesBase;

#endregion

namespace ControlLib
{
	/// <summary>
	/// DataGridViewTableEntryManager is the adapter for working with DataGridView data.
	/// The manager is in charge of encapsulating the implementation of associated methods and behaviors of the running system.
	/// In this case that system or view is the DataGridView that is passed as an "object" since the manager supports multiple views.
	/// </summary>
	/// <example>
	/// e.g. this.viewManager = new DataGridViewTableEntryManager(this, dataGrid.Width);
	/// </example>
	[global::System.Runtime.InteropServices.ComVisible(false)]
	public class DataGridViewTableEntryManager : TableEntryManagerBase
	{
		/// <summary>
		/// Construct the manager with its associated form, or whatever form, and a default datagrid size in order to maintain relational size internally
		/// and automate column size and position internally.
		/// </summary>
		/// <param name="form">The view or form associated with this manager.</param>
		/// <param name="TotalWidth">The initial size of the DataGridView, used to maintain the position size in animated environments such as sliding form during execution on a tablet</param>
		public DataGridViewTableEntryManager(IViewForm form, int TotalWidth)
			: base(form, TotalWidth)
		{
		}

		#region IManagerBase Members
		/// <summary>
		/// Load/Refresh the view of the data table in this manager.
		/// This update uses the colHeaders internally to build the columns
		/// <param name="keyvisible">check the key field to stay hidden from the user</param>
		/// </summary>
		public override void LoadView(Object viewIn, bool keyvisible, bool adjust)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				//Save the column width information if the current should be restored after painting new data
				var prevColumnW = new ArrayList();
				for (int ii = startDataIx; ii < view.Columns.Count; ii++)
				{
					prevColumnW.Add(view.Columns[ii].Width);
				}

				// The grid is bound only once, so later calls reuse the same DefaultView and its
				// columns.
				if (view.DataSource == null)
					view.DataSource = editTable.DefaultView;

				view.Columns[0].Visible = keyvisible;
				view.ScrollBars = ScrollBars.Both;

				// find the last visible column
				int lastCol = 0;
				for (int ii = startDataIx; ii < view.Columns.Count; ii++)
				{
					// colHeaders and colSorts are indexed one below the grid column, because grid
					// column 0 holds the key, so header 0 belongs to grid column 1.
					view.Columns[ii].HeaderText = (String)colHeaders[ii - 1];
					view.Columns[ii].Visible = !colHides.Contains(view.Columns[ii].Name);
					if (view.Columns[ii].Visible)
						lastCol = (int)ii;
				}

				if (adjustWidth | adjust)
				{
					// Clearing the flag makes the automatic layout run once per request. Later
					// refreshes take the else branch and keep the current widths.
					adjustWidth = false;

					if (widthSet)
					{
						// With widthSet, colWidths holds absolute widths for every table column,
						// the key column included.
						for (int ii = 0; ii < editTable.Columns.Count; ii++)
						{
							view.Columns[ii].Width = (int)colWidths[ii];
						}
					}
					else
					{
						for (int ii = startDataIx; ii < editTable.Columns.Count; ii++)
						{
							if (view.Columns[ii].Visible)
							{
								// Without preset widths, colWidths holds amounts added to the
								// current widths. Only visible columns count toward totalWidth.
								view.Columns[ii].Width += (int)colWidths[ii];
								totalWidth += view.Columns[ii].Width;
							}
						}

						// increase the last column width to consume the extra space if there are no scroll bars
						int delta = view.Width - totalWidth;
						if (delta > 10)
							view.Columns[lastCol].Width = view.Columns[lastCol].Width + delta;
					}

					for (int ii = startDataIx; ii < editTable.Columns.Count; ii++)
					{
						Int32 colsort = (Int32)colSorts[ii - 1];
						// A colSorts entry of 0 makes the column not sortable, and any other value
						// allows automatic sorting.
						if (colsort == 0)
						{
							view.Columns[ii].SortMode = DataGridViewColumnSortMode.NotSortable;
						}
						else
						{
							view.Columns[ii].SortMode = DataGridViewColumnSortMode.Automatic;
						}
					}

					// Copying without header text gives the same tab-separated rows that PasteData
					// reads.
					view.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
				}
				else
				{
					//Reset the column width information to the state prior to painting the data
					for (int ii = startDataIx; ii < editTable.Columns.Count; ii++)
					{
						// prevColumnW was filled from startDataIx, so entry ii - 1 lines up with
						// column ii only while startDataIx is 1.
						view.Columns[ii].Width = (int)prevColumnW[ii - 1];
					}
				}

				view.Invalidate();
			}
		}


		/// <summary>
		/// Get the specific data element in the view
		/// </summary>
		/// <param name="viewIn">container referenced by the manager - normally the form but could be another container, other than the editTable</param>
		/// <param name="key"> the id of the row to look for.  This will be the keyfield name.</param>
		/// <param name="column">The column of the data required</param>
		/// <returns></returns>
		public override String GetRowData(Object viewIn, int key, int column)
		{
			Int64 foundrowkey = -1;
			String ret = "";

			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;
				try
				{
					for (int ii = 0; ii < view.Rows.Count; ii++)
					{
						DataGridViewRow row = view.Rows[ii];
						if (row != null)
						{
							if (row.Cells[keyFieldname].Value != null)
							{
								// The key cell must hold a long. Any other type throws and ends
								// the scan with the error message.
								foundrowkey = (Int64)row.Cells[keyFieldname].Value;
								if (foundrowkey == key)
								{
									ret = row.Cells[column].Value.ToString();
									break;
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Msg.01.Text") + " " + e.Message.ToString());
				}
			}
			// An empty string is returned when the key is missing, the lookup throws, or the view
			// is not a DataGridView.
			return ret;
		}

		/// <summary>
		/// Find the specific row by the key field and select it.  This will be the form.editTable keyfield.
		/// </summary>
		/// <param name="viewIn">the system containing the update field and that can handle setting the field value</param>
		/// <param name="key">the id of the row to look for.  This will be the keyfield name.</param>
		/// <returns></returns>
		public override bool SelectRow(object viewIn, int key)
		{
			var found = false;
			Int64 foundrowkey = -1;

			if (viewIn is DataGridView)
			{
				var view = (DataGridView)viewIn;

				try
				{
					// The selection is cleared even when no row ends up selected.
					view.ClearSelection();
					for (int ii = 0; ii < view.Rows.Count; ii++)
					{
						var row = view.Rows[ii];
						if (row != null && row.Cells[keyFieldname].Value != null)
						{
							foundrowkey = (Int64)row.Cells[keyFieldname].Value;
							// The first row whose key is at least the requested one is selected,
							// so a missing key selects the next larger key. This relies on
							// ascending key order in the grid.
							if (foundrowkey >= key)
							{
								row.Selected = true;
								view.FirstDisplayedScrollingRowIndex = ii;
								found = true;
								break;
							}
						}
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") + " " + e.Message.ToString());
				}
			}

			return found;
		}

		/// <summary>
		/// Find the specific row by the key field and select it.  This will be the form.editTable keyfield.
		/// </summary>
		/// <param name="viewIn">the system containing the update field and that can handle setting the field value</param>
		/// <param name="key">the id of the row to look for.  This will be the keyfield name.</param>
		/// <returns></returns>
		public override bool SelectNextSortedRow(object viewIn, int key)
		{
			var found = false;
			Int64 foundrowkey = -1;
			Int32 nextrow = -1;

			if (viewIn is DataGridView)
			{
				var view = (DataGridView)viewIn;

				try
				{
					view.ClearSelection();
					for (var ii = 0; ii < view.Rows.Count; ii++)
					{
						var row = view.Rows[ii];
						if (row != null && row.Cells[keyFieldname].Value != null)
						{
							foundrowkey = (Int64)row.Cells[keyFieldname].Value;
							if (foundrowkey == key)
							{
								// The target is the row after the match in display order, whatever
								// the current sort. A match on the last row selects nothing.
								nextrow = ii + 1;
								break;
							}
						}
					}

					if (nextrow > -1 && nextrow < view.Rows.Count)
					{
						var row = view.Rows[nextrow];
						row.Selected = true;
						view.FirstDisplayedScrollingRowIndex = nextrow;
						found = true;
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") + " " + e.Message.ToString());
				}
			}

			return found;
		}

		/// <summary>
		/// Find the specific row by the key field and select it.  This will be the form.editTable keyfield.
		/// </summary>
		/// <param name="viewIn">the system containing the update field and that can handle setting the field value</param>
		/// <param name="key">the id of the row to look for.  This will be the keyfield name.</param>
		/// <returns></returns>
		public override bool SelectPreviousSortedRow(object viewIn, int key)
		{
			var found = false;
			Int64 foundrowkey = -1;
			Int32 nextrow = -1;

			if (viewIn is DataGridView)
			{
				var view = (DataGridView)viewIn;

				try
				{
					view.ClearSelection();
					for (var ii = 0; ii < view.Rows.Count; ii++)
					{
						var row = view.Rows[ii];
						if (row != null && row.Cells[keyFieldname].Value != null)
						{
							foundrowkey = (Int64)row.Cells[keyFieldname].Value;
							if (foundrowkey == key)
							{
								// A match on the first row gives -1, which selects nothing.
								nextrow = ii - 1;
								break;
							}
						}
					}

					if (nextrow > -1 && nextrow < view.Rows.Count)
					{
						var row = view.Rows[nextrow];
						row.Selected = true;
						view.FirstDisplayedScrollingRowIndex = nextrow;
						found = true;
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") + " " + e.Message.ToString());
				}
			}

			return found;
		}

		/// <summary>
		/// Find the specific row by the key field and select it.  This will be the form.editTable keyfield.
		/// </summary>
		/// <param name="viewIn">the system containing the update field and that can handle setting the field value</param>
		/// <param name="key">the id of the row to look for.  This will be the keyfield name.</param>
		/// <returns></returns>
		public override bool SelectPreviousRow(object viewIn, int key)
		{
			bool found = false;
			Int64 foundrowkey = -1;
			Int32 nextrow = -1;
			Int32 thiskey = key;
			// Decrementing the key makes the search find the last row keyed strictly below the
			// requested one. With keys 10, 20, 30 and key 30, the row keyed 20 is selected.
			key--;

			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				try
				{
					view.ClearSelection();
					for (int ii = 0; ii < view.Rows.Count; ii++)
					{
						DataGridViewRow row = view.Rows[ii];
						if (row != null)
						{
							if (row.Cells[keyFieldname].Value != null)
							{
								foundrowkey = (Int64)row.Cells[keyFieldname].Value;
								if (foundrowkey <= key)
								{
									nextrow = ii;
								}
								else
								{
									if (foundrowkey > key)
									{
										// Stops at the first larger key, which assumes the grid
										// shows rows in ascending key order.
										break;
									}
								}
							}
						}
					}

					if (nextrow > -1)
					{
						DataGridViewRow row = view.Rows[nextrow];
						if (row != null)
						{
							if (row.Cells[keyFieldname].Value != null)
							{
								row.Selected = true;
								view.FirstDisplayedScrollingRowIndex = nextrow;
								found = true;
							}
						}
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") + " " + e.Message.ToString());
				}
			}

			return found;
		}

		/// <summary>
		/// Insert a blank row at the selected row
		/// </summary>
		/// <param name="viewIn"></param>
		public override void InsertRows(object viewIn)
		{
			int insertrowcount = 1;
			Point insertpointcount = new Point();
			long lastrow = 0;
			int insertatrow = -1;

			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;
				ResetKeys();
				var selRows = GetSelectedRows(view, false);
				if (selRows != null && selRows.Length >= 1)
				{
					insertrowcount = selRows.Length;
					// The anchor is the key of the first selected row, and one row is inserted for
					// each selected row.
					lastrow = selRows[0];
				}
				else
				{
					DataGridViewCell cell = view.CurrentCell;
					if (cell != null)
					{
						insertpointcount.X = cell.ColumnIndex;
						insertpointcount.Y = cell.RowIndex;
						// Without a selection the current cell's row is the anchor, and its key is
						// read from column 0.
						lastrow = (long)view.Rows[cell.RowIndex].Cells[0].Value;
					}
				}

				// With no anchor found lastrow stays 0, insertatrow stays -1, and the rows are
				// appended.
				if (lastrow > 0)
				{
					insertatrow = 0;
					for (int ii = 0; ii < editTable.Rows.Count; ii++)
					{
						DataRow editrow = editTable.Rows[ii];
						if (editrow.RowState != DataRowState.Deleted)
						{
							if (editrow[keyFieldname] != null && (long)editrow[keyFieldname] == lastrow)
							{
								break;
							}
						}
						// The counter includes deleted rows because Rows.InsertAt indexes the
						// whole collection. If the key is not found the counter ends at
						// Rows.Count, and the rows go to the end.
						insertatrow++;
					}
				}

				for (int jj = 0; jj < insertrowcount; jj++)
				{
					var newrow = editTable.NewRow();
					// Each new row takes a key one below the anchor. With anchor 30 they carry 29
					// and sort just ahead of it, and all of them share that key until ResetKeys
					// runs.
					newrow[0] = lastrow - 1;
					if (insertatrow > -1)
					{
						editTable.Rows.InsertAt(newrow, insertatrow);
					}
					else
					{
						editTable.Rows.Add(newrow);
					}
				}

				ResetKeys();
			}
		}

		/// <summary>
		/// Returns the keys of the selected rows, narrowed from long to int, or null when nothing
		/// is selected. Whole selected rows come first. Only when none is found are rows with
		/// selected data cells used, and such a row's key is added once per selected cell.
		/// </summary>
		public override Int32[] GetSelectedRows(Object viewIn, bool required)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				ArrayList selsheets = new ArrayList();
				long rowselect = -1;
				try
				{
					for (int ii = 0; ii < view.Rows.Count; ii++)
					{
						DataGridViewRow row = view.Rows[ii];
						if (row != null && row.Cells != null)
						{
							if (row.Selected)
							{
								if (row.Cells[keyFieldname].Value != null)
								{
									rowselect = (long)row.Cells[keyFieldname].Value;
									selsheets.Add(rowselect);
								}
							}
						}
					}
					if (rowselect < 0)
					{
						for (int ii = 0; ii < view.Rows.Count; ii++)
						{
							DataGridViewRow row = view.Rows[ii];
							if (row != null && row.Cells != null)
							{
								for (int jj = startDataIx; jj < row.Cells.Count; jj++)
								{
									if (row.Cells[jj].Selected)
									{
										if (row.Cells[keyFieldname].Value != null)
										{
											rowselect = (long)row.Cells[keyFieldname].Value;
											selsheets.Add(rowselect);
										}
									}
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") + " " + e.Message.ToString());
				}
				// With required set, an empty selection also shows a message, but the return is
				// still null.
				if (rowselect < 0 && required)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Msg.01.Text"));
				}
				if (selsheets.Count > 0)
				{
					int i = 0;
					var rows = new Int32[selsheets.Count];
					foreach (long row in selsheets)
					{
						rows[i++] = (int)row;
					}
					return rows;
				}
			}
			return null;
		}

		/// <summary>
		/// Copy all or selected rows as a clipboard-paste-able string for
		/// later restore in the current or another table.
		/// </summary>
		/// <param name="viewIn">the system under management and that can handle the copy command</param>
		/// <param name="cut">false=copy and true=cut, so copy and delete</param>
		/// <param name="skipField">the field name to skip so its not copied</param>
		/// <param name="allRows">false for selected rows and true for all rows </param>
		/// <returns></returns>
		public override string CopyData(Object viewIn, bool cut, string skipField, bool allRows = false)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;
				var copyString = new StringBuilder();
				ArrayList cutString = null;

				if (cut)
				{
					cutString = new ArrayList();
				}

				try
				{
					for (int ii = 0; ii < view.Rows.Count; ii++)
					{
						var row = view.Rows[ii];
						// With allRows every row is copied, selected or not.
						if (row.Selected || allRows)
						{
							bool didonerow = false;
							if (row.Cells[keyFieldname].Value != null)
							{
								var rowselect = (long)row.Cells[keyFieldname].Value;
								long skipix = -1;
								if (!string.IsNullOrEmpty(skipField))
								{
									skipix = row.Cells[skipField].ColumnIndex;
								}

								for (int jj = startDataIx; jj < row.Cells.Count; jj++)
								{
									if (didonerow) copyString.Append('\t');

									if (row.Cells[jj].Value != null && row.Cells[jj].ColumnIndex != skipix)
									{
										String coldata = row.Cells[jj].Value.ToString();
										// An empty value is written as "null", which PasteData
										// reads as leaving the column unset.
										if (string.IsNullOrEmpty(coldata))
											copyString.Append("null");
										else
											copyString.Append(coldata);
									}
									else
									{
										// A null cell or the skipped column writes "0", so every
										// line keeps the same number of fields for PasteData.
										copyString.Append("0");
									}
									didonerow = true;
								}

								if (didonerow)
									copyString.Append("\r\n");

								if (cut)
								{
									for (int jj = 0; jj < editTable.Rows.Count; jj++)
									{
										DataRow editrow = editTable.Rows[jj];
										if (editrow.RowState != DataRowState.Deleted)
										{
											if (editrow[keyFieldname] != null && (long)editrow[keyFieldname] == rowselect)
											{
												cutString.Add(rowselect);
											}
										}
									}
								}
							}
						}
						else
						{
							// For rows not selected as a whole, only the selected cells are
							// copied.
							if (row != null && row.Cells != null)
							{
								bool addedone = false;
								for (int jj = startDataIx; jj < row.Cells.Count; jj++)
								{
									if (row.Cells[jj].Selected)
									{
										if (copyString.Length > 0) copyString.Append('\t');

										if (row.Cells[jj].Value != null)
										{
											String coldata = row.Cells[jj].Value.ToString();
											if (string.IsNullOrEmpty(coldata))
												copyString.Append("null");
											else
												copyString.Append(coldata);

											addedone = true;

											if (cut)
											{
												// Cutting single cells clears them to "" instead of
												// deleting the row.
												row.Cells[jj].Value = "";
											}
										}
										else
										{
											copyString.Append("0");
										}
									}
								}

								if (copyString.Length > 0 && addedone)
									copyString.Append("\r\n");

							}
						}
					}

					// Whole-row cuts are deleted only after the loop, so removing bound rows does
					// not shift view.Rows while it is being walked.
					if (cut && cutString.Count > 0)
					{
						foreach (long rowdel in cutString)
						{
							for (int jj = 0; jj < editTable.Rows.Count; jj++)
							{
								DataRow editrow = editTable.Rows[jj];
								if (editrow.RowState != DataRowState.Deleted)
								{
									if (editrow[keyFieldname] != null && (long)editrow[keyFieldname] == rowdel)
									{
										editTable.Rows[jj].Delete();
									}
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Copy.01.Text") + " " + e.Message.ToString());
				}

				return copyString.ToString();
			}
			return null;
		}


		/// <summary>
		/// Moves the current cell to cursor, clamped to the last row and column. (0, 0), the
		/// default Point, leaves the grid as it is. An empty grid clamps to -1 and is skipped.
		/// </summary>
		public override void SetCurrentCell(object viewIn, Point cursor)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				if (cursor.Y != 0 || cursor.X != 0)
				{
					if (cursor.Y >= view.RowCount)
						cursor.Y = view.RowCount - 1;

					if (cursor.X >= view.ColumnCount)
						cursor.X = view.ColumnCount - 1;

					if (cursor.Y >= 0 && cursor.X >= 0)
					{
						view.CurrentCell = view.Rows[cursor.Y].Cells[cursor.X];
						view.Rows[cursor.Y].Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// Parses and adds a well formed test data table from the clipString using the current or example format.
		/// The string should look like: "10\t1\t10025703\tNull\tNull\tNone\tP\n" without the quotes and note the newline at the end.
		/// When you PasteData without a skipKeys argument the method cannot skip already existing entries, and as a rule,
		/// you should only import to an empty table unless you absolutely know what you're doing.
		/// </summary>
		/// <param name="viewIn">the system containing the update field and that can handle setting the field value</param>
		/// <param name="clipString">the data string suitable for parsing</param>
		/// <returns>a bool if the string was parsed successfully</returns>
		public override bool PasteData(Object viewIn, string clipString)
		{
			return PasteData(viewIn, clipString, null);
		}

		/// <summary>
		/// version of PasteData for offering to skip entries already part of the table.
		/// </summary>
		/// <param name="viewIn">the system containing the update field and that can handle setting the field value</param>
		/// <param name="clipString">the data string suitable for parsing</param>
		/// <param name="skipKeys">an array list of specific keys that should be skipped from being pasted.  e.g. already exist.</param>
		/// <returns>a bool if the string was parsed successfully</returns>
		public override bool PasteData(Object viewIn, string clipString, ArrayList skipKeys)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				bool retStatus = false;
				int rowix = 0;
				long keyIncrement = 1000;
				Point cursor = new Point();
				String rowDataString = "";

				if (string.IsNullOrEmpty(clipString))
				{
					return false;
				}

				// Splitting on '\r' and '\n' separately leaves an empty entry inside each CRLF.
				// The blank-line checks drop those entries.
				var lines = clipString.Split(new[] { '\r', '\n' });

				foreach (string line in lines)
				{
					if (line.Trim() != "")
					{
						rowDataString = line.Trim();
						rowix++;
					}
				}

				// A single non-blank line with no tab is a single value for the current cell.
				// Anything else goes through the full row paste below.
				if (rowix != 1 || rowDataString.Contains("\t"))
				{
					rowDataString = "";
				}

				rowix = 0;

				try
				{
					if (!string.IsNullOrEmpty(clipString))
					{
						long rowkeyselect = 0;
						long pasteKeyStart = 0;

						DataGridViewCell cell = view.CurrentCell;
						if (cell != null)
						{
							cursor.X = cell.ColumnIndex;
							cursor.Y = cell.RowIndex;
							rowkeyselect = (long)view.Rows[cell.RowIndex].Cells[0].Value;
							// The paste keys fall between the scaled neighbours of the current
							// row. With keys spaced 10 apart and the current row keyed 30, the
							// existing rows below become 20000 and 30000. Pasted rows start at (30
							// - 9) * 1000 = 21000 and step by 10, so up to 900 lines land before
							// the current row. Without a current cell they start at 0 and sort
							// first.
							pasteKeyStart = (rowkeyselect - 9) * keyIncrement;
						}

						if (!string.IsNullOrEmpty(rowDataString) && cell != null)
						{
							//Check for single row paste over existing row
							if (cell.RowIndex < editTable.Rows.Count)
							{
								view.Rows[cell.RowIndex].Cells[cell.ColumnIndex].Value = rowDataString;
							}
							else if (cell.RowIndex == editTable.Rows.Count)
							{
								var newrow = editTable.NewRow();
								newrow[0] = rowkeyselect + 10;
								view.Rows[cell.RowIndex].Cells[cell.ColumnIndex].Value = rowDataString;
								LoadView(view, false, false);
								CheckNumericData(view);
								SetCurrentCell(view, cursor);
							}
						}
						else
						{
							var tmpTable = editTable.Clone();
							// The keys assigned below must be kept as written, so the clone must
							// not generate its own.
							tmpTable.Columns[0].AutoIncrement = false;

							var selectedDataRows = new List<DataRow>();
							foreach (DataGridViewRow selrow in view.SelectedRows)
							{
								var selview = selrow.DataBoundItem as DataRowView;
								if (selview != null)
									selectedDataRows.Add(selview.Row);
							}

							//Update the data before the current cursor position with the data currently in the table - don't check
							for (int ii = 0; ii < (int)editTable.Rows.Count; ii++)
							{
								var editrow = editTable.Rows[ii];
								if (editrow.RowState != DataRowState.Deleted)
								{
									// Selected grid rows are left out of the rebuilt table, so
									// pasting over a row selection replaces those rows.
									if (!selectedDataRows.Contains(editrow))
									{
										tmpTable.ImportRow(editTable.Rows[ii]);
									}
								}
								rowix++;
							}

							//Fix the keys of rows in the temp table before their pasted positions
							long rowkey = startKeyValue;
							foreach (DataRow tmprow in tmpTable.Rows)
							{
								long trowk = (long)tmprow[0];
								tmprow.BeginEdit();
								// Scaling by keyIncrement opens room between the existing rows for
								// the pasted keys, so the row keyed 20 becomes 20000.
								tmprow[0] = keyIncrement * (trowk);
								tmprow.EndEdit();
							}

							//Insert the data from the clipboard to the temp table and create new keys when required
							DataRow newrow = null;
							rowix = 0;
							foreach (string line in lines)
							{
								if (line.Trim() != "")
								{
									bool checkSkips = true;
									if (skipKeys != null)
									{
										foreach (string skKey in skipKeys)
										{
											// Contains is a substring test, so a skip key of "12"
											// also drops a line holding "123".
											if (line.Contains(skKey))
											{
												checkSkips = false;
												break;
											}
										}
									}

									if (checkSkips)
									{
										//New row, so increment
										newrow = tmpTable.NewRow();
										newrow[0] = pasteKeyStart;
										pasteKeyStart += 10;

										String[] coldatas = line.Split('\t');
										int gridFirstColumnToPaste = startDataIx;
										int gridTableMaxCols = newrow.ItemArray.Length;
										foreach (string coldata in coldatas)
										{
											if (!string.IsNullOrEmpty(coldata))
											{
												if (coldata.Trim().Length > 0)
												{
													if (coldata.Trim().ToLower() != "null")
													{
														// Fields past the last table column are dropped.
														if (gridFirstColumnToPaste < gridTableMaxCols)
														{
															//Decimal characters must match Clipboard and Grid settings
															if (editTable.Columns[gridFirstColumnToPaste].DataType == typeof (double))
															{
																// When the form's decimal character is ',', a '.'
																// from the clipboard is swapped for it, so "12.5" is
																// stored as "12,5".
																if (currentForm.GetCharData("DecimalCharacter") == ',')
																{
																	if (coldata.Contains("."))
																	{
																		newrow[gridFirstColumnToPaste] = coldata.Replace('.', currentForm.GetCharData("DecimalCharacter"));
																	}
																	else
																	{
																		newrow[gridFirstColumnToPaste] = coldata.Trim();
																	}
																}
																else
																{
																	newrow[gridFirstColumnToPaste] = coldata.Trim();
																}
															}
															else
															{
																if (editTable.Columns[gridFirstColumnToPaste].DataType == typeof (Boolean))
																{
																	newrow[gridFirstColumnToPaste] = CStools.IsTrue(coldata);
																}
																else
																{
																	newrow[gridFirstColumnToPaste] = coldata.Trim();
																}
															}
														}
													}

													// Only non-blank fields advance the target column. A
													// "null" field advances it without writing, so the
													// column keeps its default. A blank field does not
													// advance it.
													gridFirstColumnToPaste++;
												}
											}
										}

										tmpTable.Rows.Add(newrow);
										rowix++;
									}
								}
							}

							// From here editTable is refilled only from tmpTable. An exception
							// past this point leaves it partly filled.
							editTable.Clear();
							rowix = 0;
							rowkey = 10;

							// AcceptChanges marks the temporary rows unchanged before they are
							// selected and imported.
							tmpTable.AcceptChanges();

							//Load sorted data back into into edit table
							DataRow[] selectrows = tmpTable.Select(null, keyFieldname);
							// Rows are renumbered 10, 20, 30 in sorted order, so after a paste the
							// keys are again spaced by 10, whatever the scaled values were.
							foreach (DataRow selectrow in selectrows)
							{
								editTable.ImportRow(selectrow);
								DataRow eRow = editTable.Rows[rowix];
								eRow.BeginEdit();
								eRow[0] = rowkey;
								eRow.EndEdit();
								rowix++;
								rowkey += 10;
							}

							ResetKeys();
							LoadView(view, false, false);
							CheckNumericData(view);
							SetCurrentCell(view, cursor);
						}
						retStatus = true;
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Paste.01.Text") + " " + e.Message.ToString());
				}
				return retStatus;
			}

			return false;
		}

		/// <summary>
		/// Take a list of ListEntityBase items and appendUnique into the table if the item doesn't exist already.
		/// The idea is that when you find "angles" in reports or edits, you can then append that list to the table and update the edittable.
		/// The idea is additive, the append unique info will be added to the editTable and then you should call the updateDataTable method to store
		/// in the data datatable.
		/// </summary>
		/// <param name="viewIn">the form containing the update field and that can handle setting the field value</param>
		/// <param name="keyfield">the field name for comparison of matches</param>
		/// <param name="dataList">the list of key and data pairs for finding and adding</param>
		/// <param name="datafield">the datafield field name to use on addonly</param>
		/// <returns>a bool indicating whether or not the row was updated successfully</returns>
		public override bool AppendUnique(Object viewIn, String keyfield, String datafield, List<ListEntityBase> dataList)
		{
			if (viewIn is DataGridView)
			{
				var view = (DataGridView)viewIn;
				var retStatus = false;

				var cursor = new Point();
				var cell = view.CurrentCell;
				if (cell != null)
				{
					cursor.X = cell.ColumnIndex;
					cursor.Y = cell.RowIndex;
				}

				var rowsOfKeys = new ArrayList(64);
				long maxrowkey = 0;

				for (var ii = 0; ii < editTable.Rows.Count; ii++)
				{
					var editrow = editTable.Rows[ii];
					if (editrow.RowState != DataRowState.Deleted)
					{
						rowsOfKeys.Add(editrow[keyfield].ToString());
						if ((long)editrow[0] > maxrowkey)
							maxrowkey = (long)editrow[0];
					}
				}

				// BinarySearch needs the sorted list. Keys are compared as strings, so a key value
				// matches only through ToString.
				rowsOfKeys.Sort();
				// New rows get keys above the current largest, stepping by 10. With largest key 50
				// they take 60, 70 and so on.
				maxrowkey += 10;
				DataRow row = null;

				for (var ii = 0; ii < dataList.Count; ii++)
				{
					var data = dataList[ii];
					// rowsOfKeys is not extended inside the loop, so two list entries with the
					// same ShortName are both added.
					if (rowsOfKeys.BinarySearch(data.ShortName) > -1)
					{
						continue;
					}

					row = editTable.NewRow();
					row[0] = maxrowkey;
					row[keyfield] = data.ShortName;
					row[datafield] = data.LongName;
					maxrowkey += 10;
					editTable.Rows.Add(row);
					retStatus = true;
				}

				LoadView(view, false, false);
				SetCurrentCell(view, cursor);

				// True when at least one row was added.
				return retStatus;
			}
			return false;
		}

		/// <summary>
		/// Check whether or not the current editTable has duplicate keys that must be fixed otherwise.
		/// </summary>
		/// <param name="viewIn">the form containing the controls to update</param>
		/// <param name="keyfield">the name of the key field in the editTable to check for duplicates</param>
		/// <returns>whether or not any duplicates require updating - marks every duplicate row with an error</returns>
		public override bool DuplicateKey(Object viewIn, String keyfield)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				bool retStatus = false;

				ArrayList values = new ArrayList(64);
				ArrayList dups = new ArrayList(64);

				for (int ii = 0; ii < view.Rows.Count; ii++)
				{
					// All row error texts are cleared first, including those set by
					// CheckNumericData.
					view.Rows[ii].ErrorText = "";
				}

				for (int ii = 0; ii < editTable.Rows.Count; ii++)
				{
					var editrow = editTable.Rows[ii];
					if (editrow.RowState != DataRowState.Deleted)
					{
						values.Add(editrow[keyfield].ToString());
					}
				}

				values.Sort();

				String prevvalue = "9999999999";
				foreach (string value in values)
				{
					if (prevvalue == value)
					{
						// Equal keys are adjacent in the sorted list. A key found n times is added
						// n - 1 times, which does not change the search below.
						dups.Add(value);
					}
					else
					{
						prevvalue = value;
					}
				}

				if (dups.Count > 0)
				{
					dups.Sort();
					retStatus = true;

					try
					{
						for (int ii = 0; ii < view.Rows.Count; ii++)
						{
							if (view.Rows[ii].Cells[keyfield].Value != null)
							{
								if (dups.BinarySearch(view.Rows[ii].Cells[keyfield].Value) > -1)
								{
									if (AllowDuplicates)
									{
										view.Rows[ii].ErrorText = PDN_Resources.GetString("mc.Error.RowDuplicateOk.Error.Text");
									}
									else
									{
										view.Rows[ii].ErrorText = PDN_Resources.GetString("mc.Error.RowDuplicate.Error.Text");
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						Base.MessageBox.Show(e.Message.ToString());
					}
				}

				// With AllowDuplicates the rows are still marked, with the matching text, but the
				// result is always false.
				if (AllowDuplicates)
					return false;
				else
					return retStatus;
			}

			return false;
		}

		/// <summary>
		/// Check all datatable cells on the current view and make seure that all numeric datatype cells are indeed valid numeric values.
		/// </summary>
		/// <param name="viewIn">the viewform to check</param>
		/// <returns>true is all numeric values are valid</returns>
		public override bool CheckNumericData(Object viewIn)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				bool retStatus = true;
				try
				{
					for (int jj = 0; jj < view.Rows.Count; jj++)
					{
						bool dorow = true;
						for (int ii = startDataIx; ii < view.Rows[jj].Cells.Count; ii++)
						{
							if (view.Rows[jj].Cells[ii].Value != null)
							{
								String msg = CheckNumericDataCell(view.Rows[jj].Cells[ii], ii);
								if (!string.IsNullOrEmpty(msg))
								{
									dorow = false;
								}
							}

							if (!dorow)
							{
								// The row error goes on the row holding an invalid cell. The
								// cell's own ErrorText comes from CheckNumericDataCell.
								view.Rows[jj].ErrorText = PDN_Resources.GetString("mc.Error.Row.Error.Text");
							}
						}

						if (!dorow)
						{
							retStatus = false;
						}
					}
				}
				catch (Exception e)
				{
					Base.MessageBox.Show(e.Message.ToString());
					retStatus = false;
				}
				return retStatus;
			}
			return false;
		}

		/// <summary>
		/// Check the  current view cell for a numeric data type value if it is a data field row
		/// made sure that all numeric datatype cells are indeed valid numeric values.
		/// </summary>
		/// <param name="viewCellIn">the viewform cell to check</param>
		/// <param name="colix">the column index of the cell</param>
		/// <returns>true is all numeric values are valid</returns>
		public override string CheckNumericDataCell(Object viewCellIn, int colix)
		{
			if (viewCellIn is DataGridViewCell)
			{
				DataGridViewCell dataCell = (DataGridViewCell)viewCellIn;
				string msgret = string.Empty;
				// EditedFormattedValue gives the text being typed, so a cell in edit mode is
				// checked before it is committed.
				String celldata = dataCell.EditedFormattedValue.ToString();
				// Empty cells and cells containing "$$" are not checked.
				if (!string.IsNullOrEmpty(celldata) && !celldata.Contains("$$"))
				{
					try
					{
						string dataname = editTable.Columns[colix].ColumnName;
						var strings = new string[]
						{
							celldata.Trim()
						};

						// The first tag found in the column name picks the check, in the order
						// BRG, DST, NUM, INT. A column with none of them is not checked.
						if (dataname.Contains("BRG"))
						{
							currentForm.IsValid("BearingValue", strings);
						}
						else if (dataname.Contains("DST"))
						{
							currentForm.IsValid("DistanceValue", strings);
						}
						else if (dataname.Contains("NUM"))
						{
							currentForm.IsValid("NumberValue", strings);
						}
						else if (dataname.Contains("INT"))
						{
							currentForm.IsValid("IntegerValue", strings);
						}

					}
					catch (Exception e)
					{
						// Only an exception from IsValid counts as invalid, and its return value
						// is not read. The message becomes the cell's error text and the return
						// value, while an empty string means valid.
						dataCell.ErrorText = e.Message;
						msgret = e.Message;
					}
				}
				return msgret;
			}
			return null;
		}

		/// <summary>
		/// Serialize the date to a file based on the selectable file name so the user can select the path via filename
		/// </summary>
		/// <param name="idField"></param>
		/// <param name="path"></param>
		public override void ToFileDirect(object viewIn, string idField, string path)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				// All rows are written, without the idField column.
				var todata = CopyData(view, false, idField, true);
				if (String.IsNullOrEmpty(todata))
				{
					Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Fileout.01.Text"));
					return;
				}

				ToFileWorker(todata, path);
			}
		}

		/// <summary>
		/// Serialize the date to a file based on the selectable file name, but first check for a path to get it so this can be called in two modes
		/// </summary>
		/// <param name="viewIn"></param>
		/// <param name="idField"></param>
		public override void ToFile(object viewIn, string idField)
		{
			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				currentForm.SendCommand("Refresh");
				Platform.Execute(Task.DoEvents);
				object path = currentForm.SendCommand("SelectTextFile.False");
				if (path != null && path is string)
				{
					string filepath = (string)path;
					// Only the selected rows are written here, unlike ToFileDirect.
					var todata = CopyData(view, false, idField, false);
					if (String.IsNullOrEmpty(todata))
					{
						Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Fileout.01.Text"));
						return;
					}

					ToFileWorker(todata, filepath);
				}
			}
		}

		/// <summary>
		/// Writes the copied text to filename, replacing any existing file. WriteLine adds one more
		/// line break after the last row, which PasteData skips as a blank line. An error opening
		/// the file is reported and nothing is written.
		/// </summary>
		private void ToFileWorker(string todata, string filename)
		{
			Stream testfile = null;
			StreamWriter testTextWriter = null;

			var retValue = true;
			try
			{
				testfile = new FileStream(filename, FileMode.Create, FileAccess.Write);
				testfile.SetLength(0);
				testTextWriter = new StreamWriter(testfile);
			}
			catch (Exception ex)
			{
				Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Fileout.02.Text") + " " + ex.Message.ToString());
				retValue = false;
			}

			if (retValue)
			{
				testTextWriter.WriteLine(todata);

				testTextWriter.Flush();
				testTextWriter.Close();
				testfile.Close();
				testfile.Dispose();
			}
		}

		/// <summary>
		/// Initializes the contents of a Grid based on text contents in a file
		/// </summary>
		/// <param name="view">the DataGrid to initialize</param>
		/// <returns>a bool if the method succeeded</returns>
		public override bool FromFile(Object view)
		{
			return FromFile(view, false);
		}

		/// <summary>
		/// Initializes the contents of a Grid based on text contents in a file
		/// </summary>
		/// <param name="viewIn">the DataGrid to initialize</param>
		/// <param name="clearData">whether or not to clear the data before each use, so allows appending</param>
		/// <returns>a bool if the method succeeded</returns>
		public override bool FromFile(Object viewIn, bool clearData)
		{
			return FromFile(viewIn, clearData, null);
		}

		/// <summary>
		/// Initializes the contents of a Grid based on text contents in a file
		/// </summary>
		/// <param name="viewIn">the DataGrid to initialize</param>
		/// <param name="clearData">whether or not to clear the data before each use, so allows appending</param>
		/// <param name="filename">the filename to use which should include the path as needed, otherwise use non-overloaded method FromFile(DataGridView view, bool clearData)</param>
		/// <returns>a bool if the method succeeded</returns>
		public override bool FromFile(Object viewIn, bool clearData, string filename)
		{
			var retValue = false;

			if (viewIn is DataGridView)
			{
				var view = (DataGridView)viewIn;

				// Without a filename the user is asked for one. If none comes back, filename stays
				// empty and the method returns false.
				if (string.IsNullOrEmpty(filename))
				{
					var selectfile = currentForm.SendCommand("SelectTextFile.True");
					if (selectfile != null && selectfile is string)
					{
						filename = (string)selectfile;
					}
				}

				if (!string.IsNullOrEmpty(filename))
				{
					try
					{
						using (TextReader reader = new StreamReader(filename))
						{
							string clipData = reader.ReadToEnd();
							// An empty file returns false without a message.
							if (!string.IsNullOrEmpty(clipData))
							{
								// clearData drops the current rows, so PasteData rebuilds the
								// table from the file alone. Otherwise the file rows are merged by
								// key around the current cell.
								if (clearData)
								{
									editTable.Rows.Clear();
								}

								if (!PasteData(view, clipData))
								{
									Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Filein.01.Text"));
								}
								else
								{
									retValue = true;
								}
							}
						}
					}
					catch (Exception e)
					{
						Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Filein.02.Text") + " " + e.Message.ToString());
					}
				}
			}

			return retValue;
		}

		/// <summary>
		/// Initializes the contents of a Grid based on text contents in the clipboard
		/// </summary>
		/// <param name="viewIn">the DataGrid to initialize</param>
		/// <param name="clearData">whether or not to clear the data before each use, so allows appending</param>
		/// <returns>a bool if the method succeeded</returns>
		public override bool FromSelection(Object viewIn, bool clearData)
		{
			bool retValue = false;
			string clipData = null;

			if (viewIn is DataGridView)
			{
				DataGridView view = (DataGridView)viewIn;

				var clipSelecttion = currentForm.SendCommand("SelectionPathTextData");
				if (clipSelecttion != null && clipSelecttion is string)
				{
					clipData = (string)clipSelecttion;
				}

				if (!string.IsNullOrEmpty(clipData))
				{
					try
					{
						if (!string.IsNullOrEmpty(clipData))
						{
							// As in FromFile, clearData decides whether the pasted text replaces
							// the rows or is merged around the current cell.
							if (clearData)
							{
								editTable.Rows.Clear();
							}

							if (!PasteData(view, clipData))
							{
								Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Filein.01.Text"));
							}
							else
							{
								retValue = true;
							}
						}
					}
					catch (Exception e)
					{
						Base.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Filein.01.Text") + " " + e.Message.ToString());
					}
				}
			}

			return retValue;
		}

		#endregion
	}
}
