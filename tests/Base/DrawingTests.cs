using Base;
using Base.Drawing;
using Base.Images;
using Xunit;

namespace Tests.Base
{
    /// <summary>
    /// Drawing as the program does it: a GraphicsObject from Platform.GetGraphics on a
    /// BitmapObject, pens set in the program's PenManager by colour and by Pen, fonts in a
    /// FontManager; the pixels must show each mark where the call put it, in its colour.
    /// </summary>
    public class DrawingTests
    {
        public DrawingTests()
        {
            Platform.SetPlatform(new PlatformWin());
        }

        static bool IsRed(System.Drawing.Color c) { return c.R > 200 && c.G < 100 && c.B < 100; }
        static bool IsBlue(System.Drawing.Color c) { return c.B > 200 && c.R < 100 && c.G < 100; }
        static bool IsWhite(System.Drawing.Color c) { return c.R > 240 && c.G > 240 && c.B > 240; }

        [Fact]
        public void LinesAndTextLandWhereTheCallsSay()
        {
            BitmapObject bmp = ImageTools.GetBitmapObject(200, 100);
            using (GraphicsObject g = Platform.GetGraphics(bmp, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.job)))
            using (PenManager pens = Platform.GetPenManager())
            using (FontManager fonts = Platform.GetFontManager())
            {
                g.SetPens(pens);
                pens.Set(101, Color.Red);
                int blue = pens.Set(new Pen(Color.Blue, 3f));
                int font = fonts.Set(new FontAttributes("DejaVu Sans", 24, GraphicsUnit.Pixel));
                g.PrepareGraphicsAndClear(true, Color.White);

                g.DrawLine(101, 10, 20, 190, 20);
                g.DrawLine(blue, 150f, 30f, 150f, 90f);
                g.DrawText("H", fonts, font, 101, 24, 20, 40, false, 0);
                // Rotated about (100,60) by 90: a line drawn east from there lands going down.
                g.DrawRotateInitial(90, new PointF(100, 60));
                g.DrawLine(blue, 100f, 60f, 130f, 60f);
                g.DrawRotateFinal();
                Assert.Equal(4, g.cnt);
            }
            var b = (System.Drawing.Bitmap)bmp.GetBitmap();

            Assert.True(IsRed(b.GetPixel(100, 20)) || IsRed(b.GetPixel(100, 19)), b.GetPixel(100, 20).ToString());
            Assert.True(IsWhite(b.GetPixel(100, 23)) && IsWhite(b.GetPixel(100, 16)));
            Assert.True(IsBlue(b.GetPixel(150, 60)), b.GetPixel(150, 60).ToString());
            Assert.True(IsWhite(b.GetPixel(155, 60)) && IsWhite(b.GetPixel(145, 60)));
            Assert.True(IsBlue(b.GetPixel(100, 80)), b.GetPixel(100, 80).ToString());
            Assert.True(IsWhite(b.GetPixel(115, 60)));

            // The text's box starts at (20,40): red ink inside it, none left of or above it.
            int inside = 0, outside = 0;
            for (int x = 0; x < 80; x++)
                for (int y = 25; y < 100; y++)
                    if (IsRed(b.GetPixel(x, y)))
                    {
                        if (x >= 20 && y >= 40) inside++;
                        else outside++;
                    }
            Assert.True(inside > 20, "red text pixels " + inside);
            Assert.Equal(0, outside);
        }

        /// <summary>
        /// The DGS world rotation turns world points about the screen middle before they are
        /// mapped, counter-clockwise in east/north.
        /// </summary>
        [Fact]
        public void WorldRotationTurnsAboutTheCentre()
        {
            using (GraphicsObject g = Platform.GetGraphics(ImageTools.GetBitmapObject(10, 10)))
            {
                g.DrawRotateWorldInitial(90f, 100, 200);
                double x = 110, y = 200;
                g.RotateWorldCoordinates(ref x, ref y);
                Assert.Equal(100, x, 3);
                Assert.Equal(210, y, 3);

                g.DrawRotateWorldFinal();
                x = 110; y = 200;
                g.RotateWorldCoordinates(ref x, ref y);
                Assert.False(g.IsDrawRotateWorld);
                Assert.Equal(110, x, 3);
            }
        }
    }
}
