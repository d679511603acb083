using System;
using System.Linq;
using System.Windows.Forms;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Forms whose rows are typed into a table: each value goes into the grid's last (new) line as
    /// a user types it, and the line below follows.
    /// </summary>
    [Collection("DrawTools")]
    public class TableEntryTests
    {
        private readonly MainWindow main;

        public TableEntryTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>Types the rows into the grid of the active tool's form, one cell at a time.</summary>
        private void TypeRows(int control, params string[][] rows)
        {
            DataGridView grid = (DataGridView)main.Run(() => main.InputForm.GetCurrentControl(control), 0);
            main.Run(() =>
            {
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        grid.Rows[r].Cells[c + 1].Value = rows[r][c];
            });
        }

        /// <summary>
        /// Draw > Close with Bowditch: the four legs from 1 back to 1 miss by (+0.02, +0.03); each
        /// leg takes its share by length and the last one ends on point 1.
        /// </summary>
        [Fact]
        public void CloseAdjustsAFourLegTraverse()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "1000", "", "N", "");
            main.Command("Draw.Close");
            TypeRows(4, new[] { "0", "100" }, new[] { "90", "100.02" }, new[] { "180", "99.97" }, new[] { "270", "100" });
            main.Store("1", "1", "Y");

            Tuple<double, double>[] added = main.Points().Where(p => p.Key != 1).Select(p => p.Value).ToArray();
            Assert.Equal(3, added.Length);
            Assert.Equal(999.995000, added[0].Item1, 5);
            Assert.Equal(1099.992500, added[0].Item2, 5);
            Assert.Equal(1100.009999, added[1].Item1, 5);
            Assert.Equal(1099.984998, added[1].Item2, 5);
            Assert.Equal(1100.005000, added[2].Item1, 5);
            Assert.Equal(1000.007500, added[2].Item2, 5);
            Assert.Equal(4, main.Lines().Length);
            Assert.Contains(main.Lines(), l => l.EndsWith("-1"));
        }

        /// <summary>Draw > Offset Point Batch sets out all three rows, 5 left and right of 1-2.</summary>
        [Fact]
        public void OffsetPointBatchStoresThreeRows()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "1000", "", "N", "");
            main.Store("2", "1100", "1000", "", "N", "");
            main.Command("Draw.OffsetPointBatch");
            TypeRows(3, new[] { "10", "5", "5" }, new[] { "50", "5", "5" }, new[] { "90", "5", "5" });
            main.Store("1", "2");

            Assert.Equal(new[] { "1005 1010", "1005 1050", "1005 1090", "995 1010", "995 1050", "995 1090" },
                main.Points().Where(p => p.Key > 2).Select(p => Math.Round(p.Value.Item2, 6) + " " + Math.Round(p.Value.Item1, 6)).OrderBy(p => p).ToArray());
        }

        /// <summary>
        /// View > Annotation Settings: the Distances table, filled while its page is hidden, shows
        /// its captions and no key column once the page is opened.
        /// </summary>
        [Fact]
        public void AnnotationDistancesTableShowsItsCaptions()
        {
            string[] headers = main.Run(() =>
            {
                MCModalForm form = (MCModalForm)main.DrawArea.FormFactory.CreateForm(86);
                form.SetExtraData("Load", new[] { main.DrawArea.GetMCFileName(global::File_MCD.MC_Constants.FileNameAnnotate) });
                form.Show();
                Application.DoEvents();
                TabPage page = (TabPage)form.Controls.Find("tabPageC00", true)[0];
                ((TabControl)page.Parent).SelectedTab = page;
                Application.DoEvents();
                string[] shown = ((DataGridView)page.Controls.Find("dataGridView1", true)[0]).Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToArray();
                form.Close();
                return shown;
            });
            Assert.Equal(new[] { "Unit", "Distance", "Rounding" }, headers);
        }

        /// <summary>
        /// View > Annotation Settings: Edit > Cut on the Distances table takes the selected row
        /// out of the table, where Copy leaves it.
        /// </summary>
        [Fact]
        public void AnnotationDistancesCutRemovesTheRow()
        {
            int[] rows = main.Run(() =>
            {
                MCModalForm form = (MCModalForm)main.DrawArea.FormFactory.CreateForm(86);
                form.SetExtraData("Load", new[] { main.DrawArea.GetMCFileName(global::File_MCD.MC_Constants.FileNameAnnotate) });
                form.Show();
                Application.DoEvents();
                TabPage page = (TabPage)form.Controls.Find("tabPageC00", true)[0];
                ((TabControl)page.Parent).SelectedTab = page;
                Application.DoEvents();
                DataGridView grid = (DataGridView)page.Controls.Find("dataGridView1", true)[0];
                main.DrawArea.ClipMng.SetClipString("Metre\t10\t0.1\r\nMetre\t100\t1\r\n");
                form.SetSwitch("Table.Edit.Paste", true);
                Application.DoEvents();
                int before = grid.Rows.Count;
                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                form.SetSwitch("Table.Edit.Cut", true);
                Application.DoEvents();
                int after = grid.Rows.Count;
                form.Close();
                return new[] { before, after };
            });
            Assert.Equal(new[] { 3, 2 }, rows);
        }
    }
}
