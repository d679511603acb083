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
