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

        /// <summary>Points 3 (1020, 1985) and 4 (1020, 2005) about the centre 5 (1020, 1995), at the heights given.</summary>
        private void ArcPoints(string height3, string height4)
        {
            main.Command("Draw.Point");
            main.Store("3", "1020", "1985", height3, "Y", "");
            main.Store("4", "1020", "2005", height4, "Y", "");
            main.Store("5", "1020", "1995", "", "N", "");
        }

        /// <summary>The arc from to to about centre, drawn with Arc > 2 Point.</summary>
        private void Arc(string from, string to, string centre)
        {
            main.Command("Arc.2Point");
            main.Store(from, to, centre);
            main.Run(() => main.DrawArea.ToolCancel());
        }

        /// <summary>The arcs of the job as "from-to".</summary>
        private string[] Arcs()
        {
            return main.Run(() => main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().Where(e => e is Draw2PointArc && !e.Deleted)
                .Select(e => e.GetPointNo(Tool.ARC_FROM) + "-" + e.GetPointNo(Tool.ARC_TO)).OrderBy(a => a).ToArray(), 0);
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

        /// <summary>
        /// Change > Geometry > Split of the line 1-2 with the arc 3-4 drawn before it (east of 5)
        /// and the arc 4-3 drawn after it (west of 5) breaks the line at both crossings, 9
        /// (1011.34, 2000) and 10 (1028.66, 2000), and each arc at its own one. The arc 6-7 east
        /// of 8, which only the line's extension meets, stays whole.
        /// </summary>
        [Fact]
        public void SplitBreaksALineAndTheArcsItCrosses()
        {
            ArcPoints("", "");
            main.Store("6", "1060", "1990", "", "N", "");
            main.Store("7", "1060", "2010", "", "N", "");
            main.Store("8", "1060", "2000", "", "N", "");
            Arc("6", "7", "8");
            Arc("3", "4", "5");
            Line();
            Arc("4", "3", "5");

            main.Command("Edit.SelectAll");
            main.Command("05.Change.Geometry.Split");

            Assert.Equal(new[] { "1-9", "2-10", "9-10" }, main.Lines());
            Assert.Equal(new[] { "10-4", "3-10", "4-9", "6-7", "9-3" }, Arcs());
            Assert.Equal(1011.34, main.Points()[9].Item1, 2);
        }

        /// <summary>
        /// Draw > Offset Parallel String of the arc 3-4 (heights 10 and 20) picked near its end 4,
        /// offset 2 to the left with the point attributes at grade 0: each new end takes the
        /// height of the end it lies beside.
        /// </summary>
        [Fact]
        public void OffsetOfAnArcPickedAtItsEndKeepsEachEndsHeight()
        {
            ArcPoints("10", "20");
            Arc("3", "4", "5");
            main.Command("View.All");
            main.Command("View.ZoomOut");
            main.Command("Draw.OffsetParallelString");
            PointEntryPanel panel = main.Run(() => (PointEntryPanel)typeof(MainFormWindows).GetField("PanelDataEntryControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(main.DrawArea.Owner), 0);
            ComboBox heightType = (ComboBox)panel.Controls.Find("comboBoxHeightType", true)[0];
            main.Run(() =>
            {
                heightType.SelectedIndex = 3;
                panel.Controls.Find("comboBoxHeight", true)[0].Text = "0";
                main.DrawArea.ToolGetActive().ToggleSwitch(main.DrawArea, "50.Enter.Point.Attributes");
            });
            try
            {
                main.Click(1020 + System.Math.Sqrt(19), 2004);
                Assert.Equal(new[] { "4", "3" }, main.FormFields().Take(2));
                main.Store(null, null, "2", "0", "0", "0");
                // The panel takes the points' attributes and stores them (it may be hidden here).
                main.Run(() => panel.GetToolData(true), 1000);

                var heights = main.Run(() => new[] { 1983.0, 2007.0 }.Select(n => main.DrawArea.mcd.GetFilePoint(main.DrawArea.MCDMng.FindMCPoint(1020, n)).height).ToArray(), 0);
                Assert.Equal(new[] { 10f, 20f }, heights);
            }
            finally
            {
                main.Run(() =>
                {
                    main.DrawArea.ToolGetActive().ToggleSwitch(main.DrawArea, "50.Enter.Point.Attributes");
                    heightType.SelectedIndex = 1;
                    main.DrawArea.ToolCancel();
                });
            }
        }

        /// <summary>
        /// Draw > Offset Parallel String started with the arc 3-4 selected, after the tool last
        /// picked it near its end 4, offsets it 2 to the left of 3 to 4: inside, from 3's side to 4's.
        /// </summary>
        [Fact]
        public void OffsetOfASelectedArcAfterAPickAtItsEndRunsFromItsStart()
        {
            ArcPoints("", "");
            Arc("3", "4", "5");
            main.Command("View.All");
            main.Command("View.ZoomOut");
            main.Command("Draw.OffsetParallelString");
            main.Click(1020 + System.Math.Sqrt(19), 2004);
            main.Run(() =>
            {
                main.DrawArea.ToolCancel();
                main.DrawArea.LayerMng.SelectObject(main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().Single(e => e is Draw2PointArc && !e.Deleted), true);
            });

            main.Command("Draw.OffsetParallelString");
            Assert.Equal(new[] { "3", "4" }, main.FormFields().Take(2));
            main.Store(null, null, "2", "0", "0", "0");
            main.Run(() => main.DrawArea.ToolCancel());

            uint[] ends = main.Run(() => main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().Single(e => e is Draw2PointArc && !e.Deleted && e.GetPointNo(Tool.ARC_FROM) != 3).GetAllPointNos(), 0);
            var points = main.Points();
            Assert.Equal(new[] { 1987.0, 2003.0 }, new[] { points[ends[Tool.ARC_FROM]].Item2, points[ends[Tool.ARC_TO]].Item2 }.Select(n => System.Math.Round(n, 6)));
        }
    }
}
