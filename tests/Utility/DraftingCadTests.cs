/*
 * Builds small DXF drawings and ESRI shapefile and dBASE inputs in a new temporary folder, runs
 * the Utility's DXF reader, height-difference and FieldGenius conversions on them, and checks the
 * .mcd job, HeightDiff.dxf or FieldGenius.csv that comes out. The height-difference and
 * FieldGenius tests also make that folder the current directory, because their outputs land there.
 * ShapeFile writes the shared shapefile pair through Shp and Dbf, which both fill a byte buffer
 * through Bytes, and some tests then overwrite one .dbf to vary the codes. Culture and registry
 * changes are undone in finally blocks, so later tests in the collection see the defaults again.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using File_MCD;
using Microsoft.Win32;
using Xunit;
using static Tests.Utility.UtilityJobFiles;

namespace Tests.Utility
{
    /// <summary>
    /// Drafting CAD and the FieldGenius reader. HeightDiff.dxf and FieldGenius.csv go to the
    /// current folder, so these tests run one after the other in the "Utility jobs" collection.
    /// </summary>
    [Collection("Utility jobs")]
    public class DraftingCadTests
    {
        [Fact]
        public void ReadDxfMakesJobOfLayersPointsAndLines()
        {
            string dir = NewFolder();
            string dxf = Write(dir, "drawing.dxf", Dxf(
                "0 POINT 8 SURVEY 10 100 20 200 30 10.5",
                "0 LINE 8 SURVEY 10 100 20 200 30 10.5 11 110 21 200 31 11",
                "0 CIRCLE 8 TREES 10 120 20 210 30 0 40 2.5"));

            Assert.True(global::Utility.netDXF.ConvertDXF(dxf));

            MCD_Data job = ReadJob(Path.Combine(dir, "drawing.mcd"));
            MClayer survey = Layer(job, "SURVEY");
            MCline line = (MCline)survey.lines[0];
            AssertAt(Point(job, line.from), 100, 200, 10.5);
            AssertAt(Point(job, line.topt), 110, 200, 11);
            MCarc circle = (MCarc)Layer(job, "TREES").arcs[0];
            // The circle's start point lies one radius north of its centre, 210 + 2.5 = 212.5, at
            // the circle's elevation 0.
            AssertAt(Point(job, circle.from), 120, 212.5, 0);
        }

        /// <summary>
        /// Points 0.5 below a surface z = 10 + x / 10 give differences of 0.5 (surface minus points).
        /// </summary>
        [Fact]
        public void HeightDifferenceWritesTheDifferenceBetweenSurfaceAndPoints()
        {
            string dir = NewFolder();
            // The two faces share the diagonal from (0,0) to (20,20) and cover that square; every
            // corner keeps z = 10 + x / 10, with z 10 at x 0 and 12 at x 20.
            string tin = Write(dir, "tin.dxf", Dxf(
                Face(new double[] { 0, 0, 10 }, new double[] { 20, 0, 12 }, new double[] { 20, 20, 12 }),
                Face(new double[] { 0, 0, 10 }, new double[] { 20, 20, 12 }, new double[] { 0, 20, 10 })));
            // The point at x 10 sits at 10.5 under surface 11, and the point at x 15 sits at 11
            // under surface 11.5, so each difference is 0.5.
            string points = Write(dir, "points.dxf", Dxf(
                "0 POINT 8 PTS 10 10 20 5 30 10.5", "0 POINT 8 PTS 10 15 20 5 30 11", "0 POINT 8 PTS 10 10 20 15 30 10.5"));
            // HeightDiff.dxf is written to the current folder, so this must come before the run.
            Directory.SetCurrentDirectory(dir);

            Assert.True(global::Utility.HeightDiff.ConvertDXF(tin, points));

            netDxf.DxfDocument diff = netDxf.DxfDocument.Load(Path.Combine(dir, "HeightDiff.dxf"));
            Assert.Equal(3, diff.Entities.Points.Count());
            // Each difference is stored as the Z of an output point and compared to 6 decimal
            // places.
            Assert.All(diff.Entities.Points, p => Assert.Equal(0.5, p.Position.Z, 6));
            Assert.Single(diff.Entities.Faces3D);
        }

        /// <summary>
        /// A line's string number field "L-1" ties its vertices' points to string 1 of the code.
        /// </summary>
        [Fact]
        public void FieldGeniusWritesPointsWithStringCodes()
        {
            string dir = NewFolder();
            ShapeFile(dir);
            Directory.SetCurrentDirectory(dir);

            global::Utility.FieldGenius.FGShape(Path.Combine(dir, "SurvPnt.shp"));

            string[] csv = File.ReadAllLines(Path.Combine(dir, "FieldGenius.csv"));
            // Point 1 is the line's first vertex, so its code FENCE gets string number 1 in front
            // and its note OLD POST after it; point 3 is on no line and keeps plain TREE.
            Assert.StartsWith("1,500,1000,100,1FENCEOLD POST", csv[0]);
            Assert.StartsWith("3,520,1005,101,TREE", csv[2]);
        }

        /// <summary>
        /// The CSV separates its fields with commas, so the heights keep a dot under a culture
        /// whose decimal separator is a comma.
        /// </summary>
        [Fact]
        public void FieldGeniusWritesDotDecimalsUnderACommaCulture()
        {
            string dir = NewFolder();
            ShapeFile(dir);
            Directory.SetCurrentDirectory(dir);
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as decimal separator, the same character that splits the CSV
                // fields.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                global::Utility.FieldGenius.FGShape(Path.Combine(dir, "SurvPnt.shp"));
            }
            finally
            {
                // Restored even if the run throws, so the rest of the collection does not run
                // under the comma culture.
                Thread.CurrentThread.CurrentCulture = before;
            }

            // Row 1 holds point 2, whose height 100.5 must keep its dot.
            Assert.StartsWith("2,510,1000,100.5,", File.ReadAllLines(Path.Combine(dir, "FieldGenius.csv"))[1]);
        }

        /// <summary>
        /// A code that fills its 30-character field has no double space after it.
        /// </summary>
        [Fact]
        public void FieldGeniusTakesACodeThatFillsItsField()
        {
            string dir = NewFolder();
            ShapeFile(dir);
            // TREE followed by 26 X fills Code's 30 characters exactly, so no padding separates it
            // from the note.
            string code = "TREE".PadRight(30, 'X');
            // Replaces the SurvPnt.dbf that ShapeFile wrote; rows 1 and 2 are unchanged.
            Dbf(Path.Combine(dir, "SurvPnt.dbf"), new[] { "FENCE", "OLD POST", "1" }, new[] { "FENCE", "", "2" }, new[] { code, "OAK", "3" });
            Directory.SetCurrentDirectory(dir);

            global::Utility.FieldGenius.FGShape(Path.Combine(dir, "SurvPnt.shp"));

            Assert.StartsWith("3,520,1005,101," + code + "OAK", File.ReadAllLines(Path.Combine(dir, "FieldGenius.csv"))[2]);
        }

        /// <summary>
        /// A string length of 3 pads string 12 to "012".
        /// </summary>
        [Fact]
        public void FieldGeniusPadsTheStringNumberToTheStringLength()
        {
            string dir = NewFolder();
            ShapeFile(dir);
            // Replaces the line's string number field with L-12.
            Dbf(Path.Combine(dir, "SurvLine.dbf"), new[] { "FENCE", "", "L-12" });
            Directory.SetCurrentDirectory(dir);
            const string Key = @"HKEY_CURRENT_USER\Software\Bravaza\valronia.50\Settings\FieldData";
            try
            {
                // An int value is stored as a DWORD; the run reads the string length from this
                // key.
                Registry.SetValue(Key, "String Length", 3);
                global::Utility.FieldGenius.FGShape(Path.Combine(dir, "SurvPnt.shp"));
            }
            finally
            {
                // 0 is the default the collection fixture sets, so later tests see it again.
                Registry.SetValue(Key, "String Length", 0);
            }

            Assert.StartsWith("1,500,1000,100,012FENCE", File.ReadAllLines(Path.Combine(dir, "FieldGenius.csv"))[0]);
        }

        /// <summary>
        /// SurvPnt and SurvLine shapefiles (.shp, .dbf) of three points and one line through the
        /// first two, laid out as the reader takes them.
        /// </summary>
        private static void ShapeFile(string dir)
        {
            // Each point as east, north, height.
            double[][] points = { new double[] { 500, 1000, 100 }, new double[] { 510, 1000, 100.5 }, new double[] { 520, 1005, 101 } };
            // PointZ records (type 11): shape type, X, Y, Z and M, 4 + 4 × 8 = 36 bytes each.
            Shp(Path.Combine(dir, "SurvPnt.shp"), 11, points.Select(p => Bytes(w => { w.Write(11); w.Write(p[0]); w.Write(p[1]); w.Write(p[2]); w.Write(0.0); })).ToArray());
            // A single PolyLineZ record (type 13) from point 1 to point 2.
            Shp(Path.Combine(dir, "SurvLine.shp"), 13, Bytes(w =>
            {
                w.Write(13);
                // Bounding box as xmin, ymin, xmax, ymax.
                foreach (double v in new double[] { 500, 1000, 510, 1000 }) w.Write(v);
                // One part of two points, the part starting at point index 0.
                w.Write(1); w.Write(2); w.Write(0);
                // XY of both vertices, then Z range, Z values, M range and M values.
                foreach (double v in new double[] { 500, 1000, 510, 1000, 100, 100.5, 100, 100.5, 0, 0, 0, 0 }) w.Write(v);
            }));
            // Rows match the point records by order.
            Dbf(Path.Combine(dir, "SurvPnt.dbf"), new[] { "FENCE", "OLD POST", "1" }, new[] { "FENCE", "", "2" }, new[] { "TREE", "OAK", "3" });
            Dbf(Path.Combine(dir, "SurvLine.dbf"), new[] { "FENCE", "", "L-1" });
        }

        private static byte[] Bytes(System.Action<BinaryWriter> write)
        {
            // ToArray still returns the contents after the writer's dispose closes the stream, so
            // the buffer is read after the using block.
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                write(writer);
            }

            return stream.ToArray();
        }

        /// <summary>
        /// BinaryWriter writes little-endian, while the shapefile file code, file length and record
        /// headers are big-endian.
        /// </summary>
        private static int BigEndian(int value) => System.Net.IPAddress.HostToNetworkOrder(value);

        private static void Shp(string path, int shapeType, params byte[][] records)
        {
            File.WriteAllBytes(path, Bytes(w =>
            {
                w.Write(BigEndian(9994));
                w.Write(new byte[20]);
                // File length in 16-bit words: the 100-byte header plus an 8-byte header and
                // content per record; three point records give (100 + 3 × 44) / 2 = 116.
                w.Write(BigEndian((100 + records.Sum(r => 8 + r.Length)) / 2));
                // Version and shape type are little-endian.
                w.Write(1000);
                w.Write(shapeType);
                // Eight-double bounding box, left zero.
                w.Write(new byte[64]);
                for (int i = 0; i < records.Length; i++)
                {
                    // Record numbers start at 1; content length is in 16-bit words, 18 for a point
                    // record.
                    w.Write(BigEndian(i + 1));
                    w.Write(BigEndian(records[i].Length / 2));
                    w.Write(records[i]);
                }
            }));
        }

        /// <summary>
        /// A dBASE table of the character fields Code (30), Note (30) and Number (10).
        /// </summary>
        private static void Dbf(string path, params string[][] rows)
        {
            File.WriteAllBytes(path, Bytes(w =>
            {
                // dBASE III version byte 3, then three last-update date bytes.
                w.Write(new byte[] { 3, 125, 12, 13 });
                w.Write(rows.Length);
                // Header length 129: 32-byte header, one 32-byte descriptor per field and the
                // terminator byte.
                w.Write((ushort)(32 + 3 * 32 + 1));
                // Record length 71: one deletion flag byte plus 30 + 30 + 10.
                w.Write((ushort)71);
                w.Write(new byte[20]);
                foreach ((string name, byte length) in new[] { ("Code", (byte)30), ("Note", (byte)30), ("Number", (byte)10) })
                {
                    // Name null-padded to 11 bytes, type C for character, 4 reserved bytes, field
                    // length, then 15 bytes of decimal count and reserved.
                    w.Write(System.Text.Encoding.ASCII.GetBytes(name.PadRight(11, '\0')));
                    w.Write((byte)'C');
                    w.Write(new byte[4]);
                    w.Write(length);
                    w.Write(new byte[15]);
                }

                // 0x0D ends the field descriptors.
                w.Write((byte)13);
                foreach (string[] row in rows)
                {
                    // The leading space marks the record as not deleted; each value is padded to
                    // its field width, so one longer than its width would shift every later field.
                    w.Write(System.Text.Encoding.ASCII.GetBytes(" " + row[0].PadRight(30) + row[1].PadRight(30) + row[2].PadRight(10)));
                }
            }));
        }
    }
}
