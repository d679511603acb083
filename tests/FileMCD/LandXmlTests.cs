/*
 * Checks LandXML reading, both of a hand-written file and of a job exported through the LandXML
 * classes. Merge opens the file with a LandXMLManager and ties a merge MCD to the manager in both
 * directions. It then reads CgPoints, plan features and surfaces in that order: the points go into
 * the MCD, and the features and surfaces come back as lists. Points come first so that the line's
 * pntRefs and the surface faces can be matched to point numbers already in the job. The tests
 * cover coordinate order, a default code, a missing height, naming a point by name or by pntRef,
 * and an export read back.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CommonSettings;
using CommonSettings.Files;
using File_MCD;
using File_MCD.ASCII;
using File_MCD.LX;
using JaltaRa;
using Xunit;

namespace Tests.FileMCD
{
    /// <summary>
    /// A LandXML file opened as DrawAreaControl.OpenMergeFile_LandXML and FileHelpers.
    /// OpenMergeFile_LandXML read it, and a job exported as DrawAreaControl.SaveLandXML and
    /// FileHelpers.SaveFile_LandXML write it.
    /// </summary>
    [Collection("Registry")]
    public class LandXmlTests
    {
        /// <summary>
        /// Each CgPoint gives northing, easting, then height, so point 1 reads as north 2000.25 and
        /// east 1000.5. Point 3 has no code and no height. Surface points 1 and 2 repeat the
        /// CgPoint coordinates, while surface point 3 differs from CgPoint 3.
        /// </summary>
        private const string HandMade =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<LandXML xmlns=""http://www.landxml.org/schema/LandXML-1.2"" version=""1.2"" date=""2024-03-01"" time=""10:00:00"">
  <Units>
    <Metric areaUnit=""squareMeter"" linearUnit=""meter"" volumeUnit=""cubicMeter"" temperatureUnit=""celsius"" pressureUnit=""HPA"" angularUnit=""decimal degrees"" directionUnit=""decimal degrees"" />
  </Units>
  <CgPoints name=""survey"">
    <CgPoint name=""1"" code=""FENCE"">2000.25 1000.5 10.5</CgPoint>
    <CgPoint name=""2"" code=""FENCE"">2000 1010 11</CgPoint>
    <CgPoint name=""3"">2010 1020</CgPoint>
  </CgPoints>
  <PlanFeatures name=""features"">
    <PlanFeature name=""fence"">
      <CoordGeom>
        <Line><Start pntRef=""1"" /><End pntRef=""2"" /></Line>
      </CoordGeom>
    </PlanFeature>
  </PlanFeatures>
  <Surfaces>
    <Surface name=""GROUND"">
      <Definition surfType=""TIN"">
        <Pnts>
          <P id=""1"">2000.25 1000.5 10.5</P>
          <P id=""2"">2000 1010 11</P>
          <P id=""3"">2020 1030 12</P>
        </Pnts>
        <Faces><F>1 2 3</F></Faces>
      </Definition>
    </Surface>
  </Surfaces>
</LandXML>";

        /// <summary>
        /// The read part of OpenMergeFile_LandXML: the manager opens the file, a merge job takes
        /// the points, and the plan features and surfaces come back as polylines and surfaces.
        /// </summary>
        private static MCD Merge(CurrentSettings set, string path, out ArrayList features, out ArrayList surfaces)
        {
            LandXMLManager xmlManager = new LandXMLManager(set);
            // The manager parses the file on its own before the stream for the MCD is opened over
            // the same path.
            LandXML lx = xmlManager.OpenLandXML(path);
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(), stream, path, SaveType.Merge, true, true);
                MCD mergemcd = new MCD(e, set);
                // The manager is given the MCD, and the MCD the parsed data, before any Get call
                // reads from them.
                xmlManager.SetMcd(mergemcd);
                mergemcd.SetLXData(lx);
                // The units come from the Metric element, and reading stops here if they are not
                // valid.
                Assert.True(lx.GetUnitManager().ValidUnits);
                AsciiManager asciiReader = new AsciiManager(set, "landxml");
                xmlManager.SetProcessingParameters(asciiReader, true);
                // "PT" is given to all three reads, and a point with no code in the file gets it,
                // as the checks on point 3 expect.
                xmlManager.GetLxCgPoints("PT");
                features = xmlManager.GetLxPlanFeaturesData("PT");
                surfaces = xmlManager.GetLxSurfacesData("PT");
                return mergemcd;
            }
        }

        private static string Write(string text)
        {
            // Each call writes a new randomly named file, so the tests that change the text do not
            // share one.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void HandMadeFileReadsPointsLineAndSurface()
        {
            CurrentSettings set = McdJobTests.Settings();

            MCD mcd = Merge(set, Write(HandMade), out ArrayList features, out ArrayList surfaces);

            MCfilept p1 = mcd.GetFilePoint(1);
            // Eastings and northings swap against the file order, and the height comes back as a
            // float.
            Assert.Equal((1000.5, 2000.25, 10.5f, "FENCE"), (p1.east, p1.north, p1.height, p1.code));
            Assert.True(p1.Contourable());
            MCfilept p3 = mcd.GetFilePoint(3);
            Assert.Equal((1020.0, 2010.0, "PT"), (p3.east, p3.north, p3.code));
            // With no third number, point 3's height is not valid against the null height in the
            // settings.
            Assert.False(p3.IsHeightValid(set.NULLHeightWorld));

            // The one feature is a Polyline whose Geometry, enumerated untyped, must hold exactly
            // one element, the line.
            CoordinateGeometry line = (CoordinateGeometry)((Polyline)Assert.Single(features)).Geometry.Cast<object>().Single();
            Assert.Equal((1u, 2u), (line.from, line.topt));

            global::JaltaRa.Surface ground = (global::JaltaRa.Surface)Assert.Single(surfaces);
            Assert.Equal("GROUND", ground.Name);
            Face face = (Face)Assert.Single(ground.Faces);
            // The first two surface points stand on points 1 and 2; the third is a new point.
            uint third = ground.FaceIndicies[face.indicies[2]];
            Assert.Equal(new uint[] { 1, 2 }, new[] { ground.FaceIndicies[face.indicies[0]], ground.FaceIndicies[face.indicies[1]] });
            // Surface point "2020 1030 12" becomes north 2020, east 1030 and height 12.
            Assert.Equal((1030.0, 2020.0, 12f), (mcd.GetFilePoint(third).east, mcd.GetFilePoint(third).north, mcd.GetFilePoint(third).height));
        }

        /// <summary>
        /// A point whose name is a number keeps that number when its pntRef is not a number.
        /// </summary>
        [Fact]
        public void NumericNameIsThePointNumberBesideATextPntRef()
        {
            CurrentSettings set = McdJobTests.Settings();
            // Only CgPoint 3 carries this opening tag, so the replacement changes just that point.
            string text = HandMade.Replace(@"<CgPoint name=""3"">", @"<CgPoint name=""30"" pntRef=""CORNER"">");

            MCD mcd = Merge(set, Write(text), out ArrayList features, out ArrayList surfaces);

            MCfilept p30 = mcd.GetFilePoint(30);
            // The number comes from the name 30, because the pntRef CORNER is not a number.
            Assert.NotNull(p30);
            Assert.Equal((1020.0, 2010.0), (p30.east, p30.north));
        }

        /// <summary>
        /// A point with a pntRef and no name, as older files write, is read under that number.
        /// </summary>
        [Fact]
        public void PointWithOnlyAPntRefIsRead()
        {
            CurrentSettings set = McdJobTests.Settings();
            // The name is dropped, leaving only pntRef 40 to number the point.
            string text = HandMade.Replace(@"<CgPoint name=""3"">", @"<CgPoint pntRef=""40"">");

            MCD mcd = Merge(set, Write(text), out ArrayList features, out ArrayList surfaces);

            Assert.Equal((1020.0, 2010.0), (mcd.GetFilePoint(40).east, mcd.GetFilePoint(40).north));
        }

        [Fact]
        public void ExportedJobReadsBack()
        {
            CurrentSettings set = McdJobTests.Settings();
            // The job from McdJobTests.NewJob has points 1 to 4, with point 1 at east 1000.5,
            // north 2000.25.
            MCD job = McdJobTests.NewJob(set);

            LandXML lxml = new LandXML(set);
            LandXMLManager lmgr = new LandXMLManager(set);
            lxml.CreateProject("job", "export");
            lxml.CreateUnits();
            CgPoints points = lxml.CreateCgPoints("SURVEY", "", "", true);
            // Only points 1 to 3 are exported, so the job read back holds no point 4.
            foreach (uint ptno in new uint[] { 1, 2, 3 })
            {
                lxml.CreateCgPoint(job.GetFilePoint(ptno), points);
            }
            PlanFeatures planFeats = lxml.CreatePlanFeatures("");
            CoordGeom cg = lxml.CreateCoordGeom("", "", lxml.CreatePlanFeature("SURVEY", planFeats));
            // pointOffset is passed by ref, so CreateLine can change it.
            int pointOffset = 1;
            // CreateLine is given coordinates, not point numbers, yet the line read back is
            // expected to name points 1 and 2.
            lxml.CreateLine(ref pointOffset, job.GetFilePoint(1).GetPointD(), job.GetFilePoint(2).GetPointD(), cg);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            // SaveLandXML returns true on success, and the file is then read back through Merge
            // like any other.
            Assert.True(lmgr.SaveLandXML(lxml, path));

            MCD back = Merge(set, path, out ArrayList features, out ArrayList surfaces);

            MCfilept p1 = back.GetFilePoint(1);
            Assert.Equal((1000.5, 2000.25, 10.5f, "FENCE"), (p1.east, p1.north, p1.height, p1.code));
            // Point 3 keeps its code KERB through the export and read.
            Assert.Equal((1020.0, 2010.0, "KERB"), (back.GetFilePoint(3).east, back.GetFilePoint(3).north, back.GetFilePoint(3).code));
            CoordinateGeometry line = (CoordinateGeometry)((Polyline)Assert.Single(features)).Geometry.Cast<object>().Single();
            Assert.Equal((1u, 2u), (line.from, line.topt));
            // The export creates no surface, so none comes back.
            Assert.Empty(surfaces);
        }
    }
}
