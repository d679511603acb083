using System.Linq;
using DrawTools;
using File_MCD;
using JaltaRa.DataRecorder;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Observations turned into points by the point editor, as an import or the data recorder
    /// hands them over: codes with string commands and diff-point offsets.
    /// </summary>
    [Collection("DrawTools")]
    public class PointEditorTests
    {
        private readonly MainWindow main;

        public PointEditorTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>
        /// Three points on string 1 of code KB, the last with the arc command, run clockwise round
        /// a circle: the arc, drawn anticlockwise from its first to its last point, goes from
        /// point 3 to point 1 and so through point 2.
        /// </summary>
        [Fact]
        public void ArcCommandFollowsTheThreePoints()
        {
            string arc = main.Run(() =>
            {
                PointEditorTool tool = new PointEditorTool(main.DrawArea);
                PointDuplicates pd = new PointDuplicates();
                string[] codes = { "KB011", "KB011", "KB011*A" };
                double[] bearings = { 300, 0, 60 };
                for (int i = 0; i < 3; i++)
                {
                    double b = bearings[i] * System.Math.PI / 180;
                    Observation obs = new Observation();
                    obs.SetCoordinates(1000 + 10 * System.Math.Sin(b), 2000 + 10 * System.Math.Cos(b), 50);
                    obs.ptno = (uint)(i + 1);
                    obs.targetPointCode = codes[i];
                    tool.CreateNewPoint(main.DrawArea, new InstrumentSetup(), obs, pd);
                }
                return main.DrawArea.LayerMng.TheLayers.Cast<Layer>().SelectMany(l => l.GraphicEntities.Cast<Entity>())
                    .OfType<Draw2PointArc>().Where(a => !a.Deleted).Select(a => a.GetPointNo(0) + "-" + a.GetPointNo(2)).Single();
            });

            Assert.Equal("3-1", arc);
        }

        /// <summary>
        /// A shot 10 m north with code KB]T1 (1 m further out) on an existing point number: after
        /// the duplicate prompt the user picks overwrite and the shot is processed again. The point
        /// lands 11 m out, with the 1 m added once.
        /// </summary>
        [Fact]
        public void RetriedShotAddsItsDiffPointOffsetOnce()
        {
            main.Command("Draw.Point");
            main.Store("5", "900", "1900", "", "N", "");

            main.Run(() =>
            {
                PointEditorTool tool = new PointEditorTool(main.DrawArea);
                PointDuplicates pd = new PointDuplicates();
                pd.PromptPointNo = true;
                InstrumentSetup setup = new InstrumentSetup();
                setup.e = 1000;
                setup.n = 2000;
                Observation obs = new Observation(ObservationType.HorizontalDistance);
                obs.ptno = 5;
                obs.hd = 10;
                obs.targetPointCode = "KB]T1";
                Assert.False(tool.CreateNewPoint(main.DrawArea, setup, obs, pd));
                // The duplicate point form answered with Overwrite, as DuplicatePointProcess takes it.
                pd.LoadFromTool("PointNumber", new[] { "A14rb", "Y" });
                obs.ptno = pd.GetNextPointNoDuplicate(obs.ptno, main.DrawArea.mcd.GetNextAvailablePointNo());
                tool.CreateNewPoint(main.DrawArea, setup, obs, pd);
            });

            Assert.Equal(2011, main.Points()[5].Item2, 3);
        }
    }
}
