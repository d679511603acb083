/*
 * Builds small DXF files in the temp folder and reads them into an MCD the way a merge does, then
 * checks the layers, points and elements that come out. Dxf writes a fixed header that names FENCE
 * as the current layer and a layer table that gives FENCE colour 3, followed by the entities
 * passed in. Merge reads that file, and At finds a merged point by its coordinates. The last two
 * tests check AnaliticalPoint hashing and AnaliticalLine.TranslatePoint on their own, without a
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CommonSettings;
using CommonSettings.Files;
using File_MCD;
using Xunit;

namespace Tests.FileMCD
{
    /// <summary>
    /// A DXF file merged as DrawAreaControl.OpenMergeFile_DXF reads it: MCD over the file,
    /// GetDXFHead, then LoadUniqueLayersAndEntities.
    /// </summary>
    [Collection("Registry")]
    public class DxfReadTests
    {
        private static string Dxf(params string[] entities)
        {
            string[] head =
            {
                "0 SECTION", "2 HEADER", "9 $ACADVER", "1 AC1015", "9 $MEASUREMENT", "70 1", "9 $CLAYER", "8 FENCE", "0 ENDSEC",
                "0 SECTION", "2 TABLES", "0 TABLE", "2 LAYER", "0 LAYER", "2 FENCE", "70 0", "62 3", "6 CONTINUOUS", "0 ENDTAB", "0 ENDSEC",
                "0 SECTION", "2 ENTITIES",
            };
            string[] tail = { "0 ENDSEC", "0 EOF" };
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dxf");
            // Each argument is a group code and its value, split at the first space only, so a
            // value may itself contain spaces. Each becomes two lines, code then value, which is
            // how DXF stores its pairs.
            File.WriteAllLines(path, head.Concat(entities).Concat(tail).SelectMany(pair => new[] { pair.Substring(0, pair.IndexOf(' ')), pair.Substring(pair.IndexOf(' ') + 1) }));
            return path;
        }

        private static MCD Merge(CurrentSettings set, string path)
        {
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(), stream, path, SaveType.Merge, true, true);
                MCD before = new MCD(e, set, true);
                // The head is read before anything else, and its error code goes into e so that
                // FileError can turn a bad head into a failed assertion that carries
                // LastErrorMessage.
                e.ErrorCode = before.GetDXFHead();
                Assert.False(before.FileError(e), before.LastErrorMessage);
                before.NewPointLists();
                // Merged points are numbered from the settings' next point number, so the tests
                // find points by position through At rather than by number.
                before.SetNextPointNo(set.NextPointNumber);
                before.LoadUniqueLayersAndEntities(MC_Constants.DefaultDXFMergeCode);
                return before;
            }
        }

        /// <summary>
        /// Single fails when no point, or more than one point, lies within 1e-6 of the position.
        /// Because of this, the lookups also show that a point shared by two elements is merged
        /// only once.
        /// </summary>
        private static MCfilept At(MCD mcd, double east, double north) =>
            mcd.MCpointlist.Values.Single(p => Math.Abs(p.east - east) < 1e-6 && Math.Abs(p.north - north) < 1e-6);

        [Fact]
        public void LineArcAndTextComeInOnTheirLayer()
        {
            CurrentSettings set = McdJobTests.Settings();
            string path = Dxf(
                "0 LINE", "8 FENCE", "10 100", "20 200", "30 5", "11 110", "21 200", "31 6",
                "0 ARC", "8 FENCE", "10 110", "20 210", "30 0", "40 10", "50 270", "51 0",
                "0 TEXT", "8 FENCE", "10 105", "20 205", "40 2.5", "50 30", "1 GATE");

            MCD mcd = Merge(set, path);

            // The current layer comes from $CLAYER in the header, and the colour comes from group
            // 62 in the layer table entry.
            Assert.Equal("FENCE", mcd.currentlayer);
            MClayer lay = mcd.GetMCLayerByName("FENCE");
            Assert.Equal(3, lay.colour);
            MCline line = Assert.Single(lay.lines);
            Assert.Equal((At(mcd, 100, 200).ptno, At(mcd, 110, 200).ptno), (line.from, line.topt));
            // The arc runs anticlockwise from its start angle; its start is the line's end point.
            MCarc arc = Assert.Single(lay.arcs);
            // Centre (110,210) with radius 10: the start angle of 270 gives (110,200), which is
            // the line's end, and the end angle of 0 gives (120,210).
            Assert.Equal((At(mcd, 110, 200).ptno, At(mcd, 120, 210).ptno, At(mcd, 110, 210).ptno), (arc.from, arc.topt, arc.centre));
            // There are four points: the line's two ends, the arc's far end and the arc's centre.
            // The point shared by the line and the arc is not doubled.
            Assert.Equal(4, mcd.MCpointlist.Count);
            MCtext text = Assert.Single(lay.texts);
            // A DXF rotation of 30 is stored as 60, so the reader converts the angle rather than
            // copying it.
            Assert.Equal(("GATE", 105.0, 205.0, 2.5, 60.0), (text.str, text.e, text.n, text.ht, text.rot));
        }

        /// <summary>
        /// A polyline bulge of tan(22.5 degrees) is a quarter circle turning left: the centre
        /// stands left of the chord, and the arc is kept anticlockwise from the first vertex.
        /// </summary>
        [Fact]
        public void PolylineBulgeBecomesArcAboutTheRightCentre()
        {
            CurrentSettings set = McdJobTests.Settings();
            string path = Dxf("0 LWPOLYLINE", "8 FENCE", "90 2", "70 0", "10 0", "20 0", "42 0.41421356", "10 10", "20 0");

            MCD mcd = Merge(set, path);

            MCarc arc = Assert.Single(mcd.GetMCLayerByName("FENCE").arcs);
            MCfilept centre = mcd.GetFilePoint(arc.centre);
            // The chord runs 10 from (0,0) to (10,0) under a 90 degree arc. The radius is 10/(2
            // sin 45) ≈ 7.071, and the centre sits r cos 45 = 5 from the chord midpoint (5,0), on
            // the +y side.
            Assert.Equal(5.0, centre.east, 3);
            Assert.Equal(5.0, centre.north, 3);
            Assert.Equal((At(mcd, 0, 0).ptno, At(mcd, 10, 0).ptno), (arc.from, arc.topt));
        }

        /// <summary>Points equal by x and y are found again in a hash set.</summary>
        [Fact]
        public void EqualPointsHashAlike()
        {
            var seen = new System.Collections.Generic.HashSet<AnaliticalPoint> { new AnaliticalPoint(100, 200, 5) };
            // The heights 5 and 6 differ, yet the point is found, so height takes no part in
            // equality or hashing.
            Assert.True(seen.Contains(new AnaliticalPoint(100, 200, 6)));
        }

        /// <summary>Moving along a line drawn right to left, or downward, goes its own way.</summary>
        [Fact]
        public void TranslateFollowsTheLineDirection()
        {
            // Only the coordinate along each line is asserted; the other coordinate is left
            // unchecked.
            AnaliticalPoint left = new AnaliticalLine(10, 0, 0, 0, 0, 0).TranslatePoint(new AnaliticalPoint(5, 0, 0), 4);
            Assert.Equal(6.0, left.x, 9);
            AnaliticalPoint down = new AnaliticalLine(0, 10, 0, 0, 0, 0).TranslatePoint(new AnaliticalPoint(0, 5, 0), 4);
            Assert.Equal(6.0, down.y, 9);
        }
    }
}
