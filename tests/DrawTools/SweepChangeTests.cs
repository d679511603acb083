using System.Linq;
using System.Windows.Forms;
using DrawTools;
using DrawToolsWindows;
using JaltaRa;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Change and Erase jobs as a user does them through the menus of the main window.
    /// </summary>
    [Collection("DrawTools")]
    public class SweepChangeTests
    {
        private readonly MainWindow main;

        public SweepChangeTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>Points 1 (1000, 2000) and 2 (1040, 2000) and the line 1-2.</summary>
        private void Line()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1040", "2000", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2");
            main.Run(() => main.DrawArea.ToolCancel());
        }

        /// <summary>Picks the named option of the active tool's form.</summary>
        private void Pick(string name)
        {
            MCModalForm form = main.InputForm;
            main.Run(() => ((RadioButton)form.Controls.Find(name, true)[0]).Checked = true);
        }

        /// <summary>Erase > Object with Line picked and the two ends typed erases that line.</summary>
        [Fact]
        public void EraseObjectErasesTheTypedLine()
        {
            Line();
            Assert.Contains("1-2", main.Lines());

            main.Command("Erase.Object");
            Pick("radioLine");
            main.Store("1", "2");

            Assert.DoesNotContain("1-2", main.Lines());
        }

        /// <summary>Change > Layer with Line picked, the two ends typed and a layer chosen moves that line.</summary>
        [Fact]
        public void ChangeLayerMovesTheTypedLine()
        {
            Line();
            long fence = main.Run(() => main.DrawArea.CreateGetNewLayerFromCode("FENCE"), 0);

            main.Command("Change.Layer");
            Pick("radioLine");
            MCModalForm form = main.InputForm;
            main.Run(() =>
            {
                ListBox list = (ListBox)form.Controls.Find("listBoxLayers", true)[0];
                list.SelectedItem = list.Items.Cast<global::ControlBase.ListEntityBase>().First(l => l.Key == fence);
            });
            main.Store("1", "2");

            Assert.Equal(fence, main.Run(() => main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().Single(e => e is DrawLine && !e.Deleted).LayerID, 0));
        }

        /// <summary>
        /// Change > Mirror about the line 1-2 moves the arc 1-2 (centre 5, south of the line) to
        /// the north side: it then runs through (1020, 2010), not the long way round.
        /// </summary>
        [Fact]
        public void MirrorKeepsAnArcOnTheMirroredSide()
        {
            Line();
            main.Command("Draw.Point");
            main.Store("5", "1020", "2015", "", "N", "");
            main.Command("Arc.2Point");
            main.Store("1", "2", "5");
            main.Run(() => main.DrawArea.ToolCancel());

            main.Command("Edit.SelectAll");
            main.Command("Change.Mirror");
            main.Store("1", "2", "N");

            // The drawing takes the arc's ends and centre from its point numbers.
            uint[] ends = main.Run(() => main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().Single(e => e is Draw2PointArc && !e.Deleted).GetAllPointNos(), 0);
            var points = main.Points();
            PointD from = new PointD(points[ends[Tool.ARC_FROM]].Item1, points[ends[Tool.ARC_FROM]].Item2);
            PointD to = new PointD(points[ends[Tool.ARC_TO]].Item1, points[ends[Tool.ARC_TO]].Item2);
            PointD centre = new PointD(points[ends[Tool.ARC_CENTRE]].Item1, points[ends[Tool.ARC_CENTRE]].Item2);
            Assert.Equal(1985, centre.Y, 6);
            Assert.True(new ArcD(from, to, centre).IsPointOnArc(new PointD(1020, 2010)));
        }
    }
}
