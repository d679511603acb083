using System.Linq;
using System.Windows.Forms;
using DrawTools;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Change > Mirror Copy, Draw > Strings > String typed by point numbers, Text > Table Create
    /// and Modify, and Change > Localisation, as a user does them through the forms.
    /// </summary>
    [Collection("DrawTools")]
    public class TableStringMirrorTests
    {
        private readonly MainWindow main;

        public TableStringMirrorTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
            // A tool form left open by an earlier job is closed, as its Cancel does: the command of
            // a tool whose form is open only brings that form forward, as it was left.
            main.Run(() => Application.OpenForms.OfType<MCModalForm>().ToList().ForEach(f => f.Final()));
        }

        /// <summary>Points 1 (1000, 2000), 2 (1040, 2000) and 3 (1040, 2030), no lines.</summary>
        private void ThreePoints()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1040", "2000", "", "N", "");
            main.Store("3", "1040", "2030", "", "N", "");
            main.Run(() => main.DrawArea.ToolCancel());
        }

        /// <summary>The lines of each string (internal layer) of the job, as "from-to" joined by spaces.</summary>
        private string[] Strings()
        {
            return main.Run(() => main.DrawArea.LayerMng.TheLayers.Cast<Layer>().Where(l => l.LayerInternal && !l.Deleted)
                .Select(l => string.Join(" ", l.GraphicEntities.Cast<Entity>().Where(e => e is DrawLine && !e.Deleted)
                    .Select(e => e.GetPointNo(0) + "-" + e.GetPointNo(1)).OrderBy(s => s)))
                .OrderBy(s => s).ToArray(), 0);
        }

        /// <summary>
        /// Change > Mirror Copy about the line 1-2 of the line 2-3 keeps point 3 and the line and
        /// adds the mirrored line to a new point at (1040, 1970).
        /// </summary>
        [Fact]
        public void MirrorCopyLeavesTheOriginals()
        {
            ThreePoints();
            main.Command("Draw.Line");
            main.Store("2", "3", "N");
            main.Run(() => main.DrawArea.ToolCancel());

            main.Command("Edit.SelectAll");
            main.Command("Change.MirrorCopy");
            main.Store("1", "2");

            var points = main.Points();
            Assert.Equal(System.Tuple.Create(1040.0, 2030.0), points[3]);
            uint copy = points.Single(p => System.Math.Abs(p.Value.Item1 - 1040) < 1e-6 && System.Math.Abs(p.Value.Item2 - 1970) < 1e-6).Key;
            Assert.Equal(new[] { "2-" + copy, "2-3" }.OrderBy(l => l), main.Lines().OrderBy(l => l));
        }

        /// <summary>
        /// Change > Mirror Copy with the Mirror form already open ticks its Copy: the line 2-3
        /// mirrored about the line 1-2 is added to a new point at (1040, 1970) and point 3 stays.
        /// The line tool stays in the history, so the open form is only brought forward.
        /// </summary>
        [Fact]
        public void MirrorCopyWithTheMirrorFormOpenCopies()
        {
            ThreePoints();
            main.Command("Draw.Line");
            main.Store("2", "3", "N");
            main.Command("Edit.SelectAll");
            main.Command("Change.Mirror");
            main.Command("Change.MirrorCopy");
            main.Store("1", "2");

            var points = main.Points();
            Assert.Equal(System.Tuple.Create(1040.0, 2030.0), points[3]);
            Assert.Contains(points.Values, p => System.Math.Abs(p.Item1 - 1040) < 1e-6 && System.Math.Abs(p.Item2 - 1970) < 1e-6);
        }

        /// <summary>Types the rows into the grid of the active tool's form, one cell at a time.</summary>
        private void TypeRows(params string[][] rows)
        {
            DataGridView grid = (DataGridView)main.InputForm.Controls.Find("dataGridView1", true)[0];
            main.Run(() =>
            {
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        grid.Rows[r].Cells[c + 1].Value = rows[r][c];
            });
        }

        /// <summary>The attribute texts of each table of the job, as "name=value" in name order.</summary>
        private string[] TableTexts()
        {
            return main.Run(() => main.DrawArea.LayerMng.TheLayers.Cast<Layer>()
                .Where(l => l.LayerInternal && !l.Deleted && l.GetAttribute("__PT__") == "Table")
                .SelectMany(l => l.GraphicEntities.Cast<Entity>().OfType<DrawText>().Where(t => !t.Deleted && t.TheText.StartsWith("__PX__")))
                .Select(t => global::File_MCD.TextXML.GetTextXML(t.TheText)).Select(x => x.Name + "=" + x.Dta).OrderBy(t => t).ToArray(), 0);
        }

        /// <summary>
        /// Draw > Strings > Create Table with two rows typed, placed by a click and stored makes a
        /// table of the two texts; Modify Table, picked on the table, loads its rows, and a value
        /// changed there and stored replaces that text.
        /// </summary>
        [Fact]
        public void TableIsMadeAndModified()
        {
            ThreePoints();
            main.Command("View.All");

            main.Command("Text.Table.Create");
            TypeRows(new[] { "Owner", "Smith" }, new[] { "Lot", "12" });
            main.Click(1020, 2015);
            main.Store();
            Assert.Equal(new[] { "Lot=12", "Owner=Smith" }, TableTexts());
            main.Run(() => main.InputForm.Final());

            main.Command("Text.Table.Modify");
            // On the first text, which hangs below and right of the point placed.
            main.Click(1021, 2014);
            DataGridView grid = (DataGridView)main.InputForm.Controls.Find("dataGridView1", true)[0];
            main.Run(() => grid.Rows.Cast<DataGridViewRow>().Single(r => "Lot".Equals(r.Cells[1].Value)).Cells[2].Value = "13");
            main.Store();

            Assert.Equal(new[] { "Lot=13", "Owner=Smith" }, TableTexts());
        }

        /// <summary>
        /// Change > Localisation from local points 1, 2, 3 and their grid points 11, 12, 13 (grid
        /// north is local east; 13 is 0.03 off): "results" shows each pair's residuals, and "store"
        /// moves the grid points onto the local ones: the swing is 89.998281, the scale 1.00015,
        /// the centroids (4966.677, 7066.667) and (1066.667, 2033.333), worked out by hand.
        /// </summary>
        [Fact]
        public void LocalisationShowsResidualsAndStores()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "10", "N", "");
            main.Store("2", "1100", "2000", "11", "N", "");
            main.Store("3", "1100", "2100", "12", "N", "");
            main.Store("11", "5000", "7000", "20", "N", "");
            main.Store("12", "5000", "7100", "21", "N", "");
            main.Store("13", "4900.03", "7100", "22.02", "N", "");
            main.Store("14", "4950", "7050", "21", "N", "");
            main.Run(() => main.DrawArea.ToolCancel());

            main.Command("Change.Localisation");
            MCModalForm form = main.InputForm;
            // The tool works the table out once a pair of points is picked.
            main.Run(() =>
            {
                form.GetCurrentControl(2).Text = "1";
                form.GetCurrentControl(3).Text = "11";
            });
            TypeRows(new[] { "1", "11", "Y", "Y" }, new[] { "2", "12", "Y", "Y" }, new[] { "3", "13", "Y", "Y" });
            main.Run(() =>
            {
                ((ComboBox)form.GetCurrentControl(4)).SelectedItem = "results";
                // The user leaves the last cell typed.
                DataGridView grid = (DataGridView)form.Controls.Find("dataGridView1", true)[0];
                grid.CurrentCell = grid.Rows[2].Cells[4];
                grid.BeginEdit(true);
                grid.EndEdit();
            });
            string results = main.Run(() => form.Controls.Find("richTextResults", true)[0].Text, 0);
            Assert.Contains("1\t11\tY\tY\t0.009 / -0.007", results);
            Assert.Contains("3\t13\tY\tY\t0.009 / 0.013", results);
            Assert.Contains("Scale: 1.0001500", results);
            Assert.Contains("Swing: 89.59538", results);

            main.Run(() =>
            {
                ComboBox selection = (ComboBox)form.Controls.Find("comboSelection", true)[0];
                selection.SelectedItem = selection.Items.Cast<global::ControlBase.ListEntityBase>().Single(i => i.ShortName == global::ResourcesBase.PDN_Resources.GetString("Combo.Selection.All.Text"));
                ((ComboBox)form.GetCurrentControl(4)).SelectedItem = "store";
            });
            main.Store();

            var points = main.Points();
            Assert.Equal(1049.997, points[14].Item1, 3);
            Assert.Equal(2050.012, points[14].Item2, 3);
            Assert.Equal(999.991, points[11].Item1, 3);
            Assert.Equal(2000.003, points[11].Item2, 3);
        }

        /// <summary>
        /// Change > Localisation with the one pair 1 / 11 typed in three rows: the repeats add no
        /// control points, so "store" is refused and the grid points stay where they are.
        /// </summary>
        [Fact]
        public void LocalisationFromOnePairTypedThriceIsRefused()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "10", "N", "");
            main.Store("11", "5000", "7000", "20", "N", "");
            main.Store("14", "4950", "7050", "21", "N", "");
            main.Run(() => main.DrawArea.ToolCancel());

            main.Command("Change.Localisation");
            MCModalForm form = main.InputForm;
            main.Run(() =>
            {
                form.GetCurrentControl(2).Text = "1";
                form.GetCurrentControl(3).Text = "11";
            });
            TypeRows(new[] { "1", "11", "Y", "Y" }, new[] { "1", "11", "Y", "Y" }, new[] { "1", "11", "Y", "Y" });
            main.Run(() =>
            {
                ComboBox selection = (ComboBox)form.Controls.Find("comboSelection", true)[0];
                selection.SelectedItem = selection.Items.Cast<global::ControlBase.ListEntityBase>().Single(i => i.ShortName == global::ResourcesBase.PDN_Resources.GetString("Combo.Selection.All.Text"));
                ((ComboBox)form.GetCurrentControl(4)).SelectedItem = "store";
            });
            main.Store();

            var points = main.Points();
            Assert.Equal(System.Tuple.Create(5000.0, 7000.0), points[11]);
            Assert.Equal(System.Tuple.Create(4950.0, 7050.0), points[14]);
        }

        /// <summary>Draw > Strings > String with Start 1, Next 2 typed and then Apply stores the string 1-2.</summary>
        [Fact]
        public void StringTypedByPointNumbersIsStored()
        {
            ThreePoints();

            main.Command("Draw.String");
            MCModalForm form = main.InputForm;
            foreach (var field in new[] { new { Ix = 4, No = "1" }, new { Ix = 5, No = "2" } })
            {
                main.Run(() =>
                {
                    // As typed by the user: the box knows its text was changed by hand.
                    TextBox text = (TextBox)form.GetCurrentControl(field.Ix);
                    text.Text = field.No;
                    text.Modified = true;
                });
            }
            main.Run(() => ((Button)form.Controls.Find("buttonApply", true)[0]).PerformClick());

            Assert.Equal(new[] { "1-2" }, Strings());
        }
    }
}
