/*
 * Checks that a job's triangle network and a surface's points, triangles and deleted triangles
 * survive a save to a .tri file and a reopen. A second test checks that
 * GetContourableTrianglePoints reports the extent of a surface's points. The save needs
 * PrepareFileStream, SaveTriangles and SaveFinal in that order on one open stream, and the read
 * needs Open before ReadAllTriangles.
 */
using System.Collections;
using System.IO;
using System.Linq;
using CommonSettings;
using CommonSettings.Files;
using File_MCD;
using Xunit;

namespace Tests.FileMCD
{
    /// <summary>
    /// The job's surfaces saved beside it in the .tri file (DrawAreaControl.SaveFile_TRI, a text
    /// save: no formatter) and read again when the job opens (DrawAreaControl.OpenFile_TRI).
    /// </summary>
    [Collection("Registry")]
    public class TriFileTests
    {
        /// <summary>
        /// Builds one triangle record: v holds the three vertex point numbers and e holds three
        /// edge values, both exactly as given.
        /// </summary>
        private static VertexEdge Triangle(uint a, uint b, uint c, uint ea, uint eb, uint ec)
        {
            VertexEdge t = new VertexEdge();
            t.v = new[] { a, b, c };
            t.e = new[] { ea, eb, ec };
            return t;
        }

        [Fact]
        public void SavedSurfacesOpenWithTheirTriangles()
        {
            CurrentSettings set = McdJobTests.Settings();
            MCD job = McdJobTests.NewJob(set);
            // Two job-level triangles that share points 2 and 3. The second one's edge values {0,
            // 0, 1} are checked after the reload, to show that edges are kept as well as vertices.
            job.SurfaceMng.AddEdgeVertex(Triangle(1, 2, 3, 0, 2, 0));
            job.SurfaceMng.AddEdgeVertex(Triangle(2, 4, 3, 0, 0, 1));
            MCSurface ground = new MCSurface(0, "GROUND", "Ground", new int[] { 1, 2, 3 }, 1000, 5000, true, true);
            ground.InUse = true;
            ground.ExternalSource = true;
            ground.ClearTriangles();
            foreach (uint ptno in new uint[] { 1, 2, 3 })
            {
                ground.AddFastTrianglePoint(ptno);
            }
            ground.GetTriangleEdgeVertexList().Add(Triangle(1, 2, 3, 0, 0, 0));
            // Triangle 2-4-3 is marked deleted on the surface, and it must come back as a
            // TriangleDeleted whose text is "2-4-3".
            ground.AddDeletedTriangle(new uint[] { 2, 4, 3 });
            job.SetSurface(ground);

            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".tri");
            using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                SerializationEventArgs e = new SerializationEventArgs(null, stream, path, SaveType.Save, false, true);
                job.PrepareFileStream(e);
                job.SaveTriangles(set);
                job.SaveFinal();
            }

            // A fresh job reads the file, so nothing checked below can be left over from the job
            // that saved it.
            MCD back = McdJobTests.NewJob(set);
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                SerializationEventArgs e = new SerializationEventArgs(null, stream, path, SaveType.Open, true, true);
                back.Open(e);
                back.ReadAllTriangles();
            }

            // The job-level list must keep its order: 1-2-3 first, then 2-4-3.
            Assert.Equal(new[] { "1-2-3", "2-4-3" }, back.SurfaceMng.GetTriangleEdgeVertexList().Cast<VertexEdge>().Select(t => t.GetVertexString()).ToArray());
            Assert.Equal(new uint[] { 0, 0, 1 }, ((VertexEdge)back.SurfaceMng.GetTriangleEdgeVertexList()[1]).e);
            MCSurface surface = back.SurfaceData.GetSurface("GROUND");
            Assert.Equal("Ground", surface.UserName);
            Assert.Equal(new uint[] { 1, 2, 3 }, surface.GetTrianglePoints().Cast<uint>().ToArray());
            Assert.Equal("1-2-3", ((VertexEdge)Assert.Single(surface.GetTriangleEdgeVertexList())).GetVertexString());
            Assert.Equal("2-4-3", Assert.Single(surface.TrianglesDeleted.Cast<TriangleDeleted>()).ToString());
        }

        /// <summary>
        /// TriMng.BuildContours sizes the network from these limits; the surface points come in
        /// point number order, here running west, south and down.
        /// </summary>
        [Fact]
        public void ContourLimitsSpanTheSurfacePoints()
        {
            CurrentSettings set = McdJobTests.Settings();
            // A job with no file behind it; its points are set directly with SaveMCPoint.
            MCD mcd = new MCD(new SerializationEventArgs(false), set, false);
            mcd.SaveMCPoint(1, MCfilept.CreateMCfilept(false, 1020, 2010, 12f, true, 0, "GS"));
            mcd.SaveMCPoint(2, MCfilept.CreateMCfilept(false, 1010, 2000, 11f, true, 0, "GS"));
            mcd.SaveMCPoint(3, MCfilept.CreateMCfilept(false, 1000, 1990, 10f, true, 0, "GS"));
            MCSurface ground = new MCSurface(0, "GROUND", "Ground", new int[] { 1, 2, 3 }, 1000, 5000, true, true);
            ground.ClearTriangles();
            foreach (uint ptno in new uint[] { 1, 2, 3 })
            {
                ground.AddFastTrianglePoint(ptno);
            }
            mcd.SetSurface(ground);

            ArrayList points = new ArrayList();
            TinNetworkLimits mm = new TinNetworkLimits();
            // Points 1 to 3 run from 1020/2010/12 down to 1000/1990/10. The minima therefore come
            // from the last point and the maxima from the first: xmin 1000, xmax 1020, ymin 1990,
            // ymax 2010, heights 10 to 12.
            mcd.GetContourableTrianglePoints("GROUND", ref points, ref mm);

            Assert.Equal(3, points.Count);
            Assert.Equal((1000.0, 1020.0, 1990.0, 2010.0), (mm.xmin, mm.xmax, mm.ymin, mm.ymax));
            Assert.Equal((10.0, 12.0), (mm.min_height, mm.max_height));
        }
    }
}
