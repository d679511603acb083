using System;
using Base.Drawing;
using Xunit;
using SD = System.Drawing;

namespace Tests.Base
{
    public class ColorAndGeometryTests
    {
        /// <summary>
        /// Layer and plot colours are stored as Win32 values (ColorTranslator.ToWin32, red in
        /// the low byte) and read back with Color.FromWin32; the drawing colour goes out through
        /// ColorTools.FromBaseColor. Red and blue must not trade places on the way.
        /// </summary>
        [Fact]
        public void Win32AndArgbColoursKeepRedAndBlue()
        {
            foreach (SD.Color c in new[] { SD.Color.Red, SD.Color.Blue, SD.Color.FromArgb(12, 34, 56) })
            {
                Color fromWin32 = Color.FromWin32(SD.ColorTranslator.ToWin32(c));
                Assert.Equal(c.ToArgb(), fromWin32.ToArgb());
                Assert.Equal(c.ToArgb(), ColorTools.FromBaseColor(fromWin32).ToArgb());
            }
            Assert.Equal(SD.Color.Red.ToArgb(), Color.Red.ToArgb());
            Assert.Equal(SD.Color.Navy.ToArgb(), Color.Navy.ToArgb());
        }

        /// <summary>
        /// The hit tests and clip checks the program does with Base rectangles must answer as
        /// System.Drawing does, edges included (right and bottom lie outside).
        /// </summary>
        [Fact]
        public void RectanglesAnswerAsSystemDrawing()
        {
            var r = new Rectangle(10, 20, 30, 40);
            var sr = new SD.Rectangle(10, 20, 30, 40);
            foreach (var p in new[] { new[] { 10, 20 }, new[] { 39, 59 }, new[] { 40, 30 }, new[] { 20, 60 }, new[] { 9, 30 } })
                Assert.Equal(sr.Contains(p[0], p[1]), r.Contains(p[0], p[1]));
            foreach (var o in new[] { new[] { 40, 20, 5, 5 }, new[] { 39, 59, 5, 5 }, new[] { 0, 0, 10, 20 }, new[] { 15, 25, 5, 5 }, new[] { 5, 15, 50, 50 } })
            {
                Assert.Equal(sr.IntersectsWith(new SD.Rectangle(o[0], o[1], o[2], o[3])), r.IntersectsWith(new Rectangle(o[0], o[1], o[2], o[3])));
                Assert.Equal(sr.Contains(new SD.Rectangle(o[0], o[1], o[2], o[3])), r.Contains(new Rectangle(o[0], o[1], o[2], o[3])));
            }
            r.Inflate(2, 3);
            sr.Inflate(2, 3);
            Assert.Equal(sr.ToString(), r.ToString());
            Assert.Equal(SD.Rectangle.FromLTRB(1, 2, 11, 22).ToString(), Rectangle.FromLTRB(1, 2, 11, 22).ToString());

            var f = new RectangleF(0.5f, 1.5f, 10f, 4f);
            var sf = new SD.RectangleF(0.5f, 1.5f, 10f, 4f);
            foreach (var p in new[] { new[] { 0.5f, 1.5f }, new[] { 10.5f, 3f }, new[] { 10.4f, 5.4f }, new[] { 0.4f, 2f } })
                Assert.Equal(sf.Contains(p[0], p[1]), f.Contains(p[0], p[1]));
            Assert.Equal(sf.IntersectsWith(new SD.RectangleF(10.5f, 1.5f, 1f, 1f)), f.IntersectsWith(new RectangleF(10.5f, 1.5f, 1f, 1f)));
            Assert.Equal(new SD.RectangleF(0, 0, 0, 5).IsEmpty, new RectangleF(0, 0, 0, 5).IsEmpty);
        }
    }
}
