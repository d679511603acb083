using System.Linq;
using System.Windows.Forms;
using CommonSettings;
using CommonSettings.Annotation;
using ControlLib;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class TableEntryManagerTests
    {
        /// <summary>
        /// The distance rounding table of the annotation settings, filled and stored as the
        /// settings form does it, gives back the rows of its unit; rows of other units stay.
        /// </summary>
        [Fact]
        public void AnnotationDistanceTableRoundTrips()
        {
            AnnotationSetting settings = new AnnotationSetting();
            settings.DistanceItems.Add(new DistanceRoundingItem(CSconstants.DISTANCE_KEY_METRE, 100, "0.01"));
            settings.DistanceItems.Add(new DistanceRoundingItem(CSconstants.DISTANCE_KEY_FEET, 50, "0.5"));
            settings.DistanceItems.Add(new DistanceRoundingItem(CSconstants.DISTANCE_KEY_METRE, 1000, "0.1"));
            settings.ResetKeys();

            using (Form form = new Form())
            using (DataGridView grid = new DataGridView())
            {
                form.Controls.Add(grid);
                DataGridViewTableEntryManager table = new DataGridViewTableEntryManager(new ViewFormRecorder().View, 100);
                table.AddColumn("Table.Unit", typeof(string), -30, 0, CSconstants.DISTANCE_KEY_METRE);
                table.AddColumn("Table.Distance", typeof(double), -30);
                table.AddColumn("Table.Rounding", typeof(double), -30);
                Assert.True(table.PasteData(grid, settings.GetDistanceDisplayData(CSconstants.DISTANCE_KEY_METRE)));
                table.SetDataKeys(settings.GetDistanceKeyData(CSconstants.DISTANCE_KEY_METRE));
                table.LoadView(grid, false, false);

                // The grid shows the two rows and the new row below them.
                Assert.Equal(3, grid.Rows.Count);
                settings.ReplaceDistanceData(table.GetTableData(), CSconstants.DISTANCE_KEY_METRE);
            }

            Assert.Equal(new[] { "Feet 50 0.5", "Metre 100 0.01", "Metre 1000 0.1" }, Rows(settings));
        }

        /// <summary>
        /// A cut leaves its row in the table as a deleted row; a paste over the grid row selected
        /// after it replaces that row and keeps the others.
        /// </summary>
        [Fact]
        public void PasteAfterCutReplacesTheSelectedRow()
        {
            using (Form form = new Form())
            using (DataGridView grid = new DataGridView())
            {
                form.Controls.Add(grid);
                DataGridViewTableEntryManager table = new DataGridViewTableEntryManager(new ViewFormRecorder().View, 100);
                table.AddColumn("Table.Name", typeof(string), -30);
                table.AddColumn("Table.Distance", typeof(double), -30);
                Assert.True(table.PasteData(grid, "A\t1\r\nB\t2\r\nC\t3\r\nD\t4\r\n"));

                grid.ClearSelection();
                grid.Rows[1].Selected = true;
                table.CopyData(grid, true, null);
                grid.ClearSelection();
                // The grid shows A, C and D; C is selected.
                grid.Rows[1].Selected = true;
                Assert.True(table.PasteData(grid, "X\t9\r\n"));

                string[] names = table.GetTableData().Rows.Cast<System.Data.DataRow>()
                    .Where(r => r.RowState != System.Data.DataRowState.Deleted).Select(r => r[1].ToString()).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "A", "D", "X" }, names);
            }
        }

        private static string[] Rows(AnnotationSetting settings)
        {
            string[] rows = new string[settings.DistanceItems.Count];
            for (int i = 0; i < rows.Length; i++)
            {
                DistanceRoundingItem item = (DistanceRoundingItem)settings.DistanceItems[i];
                rows[i] = item.NameText + " " + item.Distance + " " + item.Contents;
            }
            return rows;
        }
    }
}
