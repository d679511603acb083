using System.Linq;
using DrawTools;
using JaltaRa;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Draw > Strings jobs as a user does them: points and lines through their forms, then the
    /// string command and mouse picks on the drawing.
    /// </summary>
    [Collection("DrawTools")]
    public class SweepDrawTests
    {
        private readonly MainWindow main;

        public SweepDrawTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>Points 1 to 4 on a 100 m square joined by lines 1-2, 2-3 and 3-4, all in view.</summary>
        private void ThreeLines()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1100", "2000", "", "N", "");
            main.Store("3", "1100", "2100", "", "N", "");
            main.Store("4", "1000", "2100", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2", "N");
            main.Store("2", "3", "N");
            main.Store("3", "4", "N");
            main.Command("View.All");
            main.Command("View.ZoomOut");
        }


        /// <summary>The lines of each string (internal layer) of the job, as "from-to" joined by spaces.</summary>
        private string[] Strings()
        {
            return main.Run(() => main.DrawArea.LayerMng.TheLayers.Cast<Layer>().Where(l => l.LayerInternal && !l.Deleted)
                .Select(l => string.Join(" ", l.GraphicEntities.Cast<Entity>().Where(e => e is DrawLine && !e.Deleted)
                    .Select(e => e.GetPointNo(0) + "-" + e.GetPointNo(1)).OrderBy(s => s)))
                .OrderBy(s => s).ToArray(), 0);
        }

        /// <summary>Draw > Strings > Create, picked on point 1, makes one string of the three lines.</summary>
        [Fact]
        public void CreateMakesOneStringOfTheJoinedLines()
        {
            ThreeLines();

            main.Command("Draw.StringCreate");
            main.Click(1000, 2000);

            Assert.Equal(new[] { "1-2 2-3 3-4" }, Strings());
        }

        /// <summary>
        /// Draw > Strings > Split, picked on the string and then on point 2, leaves two strings
        /// 1-2 and 2-3-4.
        /// </summary>
        [Fact]
        public void SplitLeavesBothParts()
        {
            ThreeLines();
            main.Command("Draw.StringCreate");
            main.Click(1000, 2000);
            main.Command("Draw.Point");

            main.Command("Draw.StringSplit");
            main.Click(1050, 2000);
            main.Click(1100, 2000);

            Assert.Equal(new[] { "1-2", "2-3 3-4" }, Strings());
        }

        /// <summary>
        /// Clearing the images of a picture drops only its own references: a copy made of it (as
        /// a layer change makes) keeps its bitmap.
        /// </summary>
        [Fact]
        public void ClearImagesLeavesTheBitmapOfACopy()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "copy-keeps.png");
            using (var bitmap = new System.Drawing.Bitmap(8, 4))
                bitmap.Save(file);

            bool kept = main.Run(() =>
            {
                DrawImage image = new DrawImage(main.DrawArea, 1000, 2000);
                image.SetPrimaryImage(main.DrawArea.GetApp().Images.Items(), file, "");
                DrawImage copy = new DrawImage(main.DrawArea, image);
                image.ClearImages();
                return copy.TheImage != null && copy.TheImage.IsDrawable();
            });
            System.IO.File.Delete(file);
            Assert.True(kept);
        }

        /// <summary>
        /// A point added to an entity's points after its first one is removed is kept beside the
        /// points left, not written over one of them.
        /// </summary>
        [Fact]
        public void PointAddedAfterARemovalKeepsThePointsLeft()
        {
            EntityPointConcurrentBag points = new EntityPointConcurrentBag();
            points.Add(new PointD(1000.0, 2000.0));
            points.Add(new PointD(1100.0, 2000.0));
            points.Add(new PointD(1200.0, 2000.0));

            points.RemoveAt(0);
            points.Add(new PointD(1300.0, 2000.0));

            Assert.Equal(new[] { 1100.0, 1200.0, 1300.0 }, points.Items.Select(p => p.X).OrderBy(x => x));
        }
    }
}
