using System.Linq;
using DrawTools;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// View menu jobs as a user does them: zooming the view of a small job.
    /// </summary>
    [Collection("DrawTools")]
    public class SweepViewTests
    {
        private readonly MainWindow main;

        public SweepViewTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1100", "2000", "", "N", "");
            main.Store("3", "1100", "2100", "", "N", "");
            main.Run(() => main.DrawArea.ToolCancel());
            main.Command("View.All");
        }

        private double ViewWidth()
        {
            return main.Run(() => main.DrawArea.MCDMng.JobExtents.ScreenWidth(), 0);
        }

        /// <summary>
        /// View > Zoom In takes one step off the view and Zoom Out puts one back; neither collapses
        /// the view nor doubles it.
        /// </summary>
        [Fact]
        public void ZoomInAndOutStepTheView()
        {
            double all = ViewWidth();

            main.Command("View.ZoomIn");
            double zoomedIn = ViewWidth();
            main.Command("View.ZoomOut");
            double zoomedOut = ViewWidth();

            Assert.InRange(zoomedIn, all * 0.5, all * 0.95);
            Assert.InRange(zoomedOut, zoomedIn * 1.05, zoomedIn * 1.5);
        }

        /// <summary>
        /// The coordinate readout keeps the point under the mouse when the view's corners and
        /// centre are looked up, as the grid and the zoom do.
        /// </summary>
        [Fact]
        public void ReadoutKeepsTheMousePointOverViewLookups()
        {
            var mouse = main.Run(() =>
            {
                global::JaltaRa.PointI p = main.DrawArea.DcmMng.WorldToScreen(new global::JaltaRa.PointD(1050, 2050));
                main.DrawArea.DrawArea_OnMouseMove(main.DrawArea, new global::Base.Drawing.MouseEventArgs(global::Base.Drawing.MouseButtons.None, 0, p.X, p.Y, 0), false);
                return System.Tuple.Create(main.DrawArea.DcmMng.LastMouseWorldPoint.e, main.DrawArea.DcmMng.LastMouseWorldPoint.n);
            });
            var after = main.Run(() =>
            {
                main.DrawArea.DcmMng.GetScreenWorldRectangle();
                main.DrawArea.DcmMng.ScreenToWorldCenter();
                return System.Tuple.Create(main.DrawArea.DcmMng.LastMouseWorldPoint.e, main.DrawArea.DcmMng.LastMouseWorldPoint.n);
            });

            Assert.InRange(mouse.Item1, 1045, 1055);
            Assert.InRange(mouse.Item2, 2045, 2055);
            Assert.Equal(mouse, after);
        }

        /// <summary>
        /// A text by the corner of the job is in view after View > All and out of it once a zoom
        /// has taken that corner off the screen, before the view is drawn again.
        /// </summary>
        [Fact]
        public void TextZoomedOffTheScreenIsOutOfView()
        {
            main.Command("Text.Add");
            main.Store("CORNER", "1000", "2000");
            main.Run(() => main.DrawArea.ToolCancel());
            main.Command("Edit.UnSelectAll");
            main.Command("View.All");
            DrawText text = main.Run(() => main.DrawArea.LayerMng.TheLayers.Cast<Layer>()
                .SelectMany(l => l.GraphicEntities.Cast<Entity>().OfType<DrawText>()).Single(t => !t.Deleted), 0);
            Assert.True(main.Run(() => text.InCurrentViewPort(null, false), 0));

            Assert.False(main.Run(() =>
            {
                main.DrawArea.ScaleDrawArea(new ZoomAttributes(8f, 0, false));
                return text.InCurrentViewPort(null, false);
            }, 0));
        }
    }
}
