using System.Linq;
using DrawTools;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Annotate and Terrain jobs as a user does them through the menus of the main window.
    /// </summary>
    [Collection("DrawTools")]
    public class SweepQueryTests
    {
        private readonly MainWindow main;

        public SweepQueryTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>The bearing texts and all key annotation texts of the job.</summary>
        private int[] Annotations()
        {
            return main.Run(() =>
            {
                global::File_MCD.TextXML[] texts = main.DrawArea.LayerMng.GetAnnotationText(null).Cast<global::File_MCD.TextXML>().ToArray();
                return new[] { texts.Count(t => t.IsKeyAnnotationBearing()), texts.Length };
            }, 0);
        }

        private void SelectLine()
        {
            main.Run(() =>
            {
                Entity line = main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().First(e => e is DrawLine && !e.Deleted);
                main.DrawArea.LayerMng.SelectObject(line, true);
            });
        }

        /// <summary>
        /// Annotate > Add writes the bearing and distance of the picked line; Annotate > Renumber
        /// renumbers short-line keys only and leaves both in place.
        /// </summary>
        [Fact]
        public void RenumberKeepsTheBearingAndDistanceOfTheLine()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1040", "2000", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2");
            main.Run(() => main.DrawArea.ToolCancel());

            SelectLine();
            main.Command("Annotate.Add");
            int[] added = Annotations();
            Assert.Equal(1, added[0]);

            SelectLine();
            main.Command("Annotate.Renumber");
            Assert.Equal(added, Annotations());
        }

        /// <summary>
        /// The annotation pairs (the lines whose old labels a string annotation clears) hold both
        /// selected lines 1-2 and 1-3, though only one is found again from point 1.
        /// </summary>
        [Fact]
        public void AnnotationPairsHoldEverySelectedLine()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1040", "2000", "", "N", "");
            main.Store("3", "1000", "2040", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2");
            main.Store("1", "3");
            main.Run(() => main.DrawArea.ToolCancel());

            int missing = main.Run(() =>
            {
                Entity[] lines = main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().Where(e => e is DrawLine && !e.Deleted).ToArray();
                foreach (Entity line in lines)
                    main.DrawArea.LayerMng.SelectObject(line, true);
                Layer layer = main.DrawArea.LayerMng.GetLayerByID(lines[0].LayerID);
                var pairs = new PointRangeManager(layer, main.DrawArea, false).GetAnnotationPairs();
                return lines.Length == 2 ? lines.Count(l => !pairs.ContainsKey(l.ID)) : -1;
            });
            Assert.Equal(0, missing);
        }

        /// <summary>
        /// Arc > Tangent One Line stores an arc off line 1-2, then the user types points 3 and 4 of
        /// another course (north) and stores a second arc, radius 10 and delta 90: it leaves 4
        /// tangent to 3-4, not to the arc stored before, and ends 10 m east and north of 4.
        /// </summary>
        [Fact]
        public void TypedPointsAfterAnArcContinueTheirOwnLine()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1040", "2000", "", "N", "");
            main.Store("3", "1100", "1900", "", "N", "");
            main.Store("4", "1100", "1940", "", "N", "");
            main.Command("Arc.TangentOneLine");
            main.Store("1", "2", null, "10", "", "90");
            main.Store("3", "4", null, "10", "", "90");
            main.Run(() => main.DrawArea.ToolCancel());

            var last = main.Points().Last().Value;
            Assert.Equal("1110.000 1950.000", last.Item1.ToString("F3") + " " + last.Item2.ToString("F3"));
        }

        /// <summary>
        /// The range "Visible" with texts, as Erase > Object and Change > Layer search it, selects
        /// the text on the shown layer and not the one on a hidden layer, and a second search by
        /// the same range counts that one text again, not two.
        /// </summary>
        [Fact]
        public void VisibleRangeSelectsTextOnShownLayersOnly()
        {
            main.Command("Text.Add");
            main.Store("SHOWN", "1010", "2015");
            long hidden = main.Run(() => main.DrawArea.CreateNewLayerMCDAndDisplayList(global::File_MCD.LayerTypes.Display, "HIDDEN", false, false, 1, false), 0);
            main.Run(() => main.DrawArea.LayerMng.SetCurrentLayer(hidden));
            main.Store("OFF", "1020", "2015");
            main.Run(() => main.DrawArea.ToolCancel());

            string found = main.Run(() =>
            {
                main.DrawArea.LayerMng.GetLayerByID(hidden).IsVisible = false;
                PointRangeManager visible = new PointRangeManager(global::File_MCD.MC_Constants.LayerVisibleKey, main.DrawArea, false);
                visible.SelectAll(true, false);
                visible.SelectAll(true, false);
                DrawText[] texts = main.DrawArea.LayerMng.TheLayers.Cast<Layer>().SelectMany(l => l.Items.Cast<Entity>()).OfType<DrawText>().ToArray();
                return texts.Length + " " + visible.Count + " " + string.Join(",", texts.Where(t => t.Selected).Select(t => t.TheText));
            });
            Assert.Equal("2 1 SHOWN", found);
        }
    }
}
