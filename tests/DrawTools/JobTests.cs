using System;
using System.IO;
using System.Linq;
using CommonSettings.Files;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// The drawing jobs as a user does them: a menu command starts the tool, the values are typed
    /// into its form and Store is pressed; the tool computes through DrawAreaControl, LayerManager
    /// and MCDManager into the open job.
    /// </summary>
    [Collection("DrawTools")]
    public class JobTests
    {
        private readonly MainWindow main;

        public JobTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>Draw > Point with the given point number, east and north.</summary>
        private void Points(params double[] numberEastNorth)
        {
            main.Command("Draw.Point");
            for (int i = 0; i < numberEastNorth.Length; i += 3)
            {
                main.Store(numberEastNorth[i].ToString(), numberEastNorth[i + 1].ToString(), numberEastNorth[i + 2].ToString(), "", "N", "");
            }
        }

        /// <summary>The one point a tool added.</summary>
        private Tuple<double, double> AddedPoint(uint[] before)
        {
            uint added = Assert.Single(main.Points().Keys.Except(before));
            return main.Points()[added];
        }

        private static void AssertAt(double east, double north, Tuple<double, double> point)
        {
            Assert.Equal(east, point.Item1, 6);
            Assert.Equal(north, point.Item2, 6);
        }

        [Fact]
        public void PointIsStoredAndUndoneAndRedone()
        {
            main.Command("Draw.Point");
            main.Store("7", "1000.5", "2000.25", "10.5", "Y", "STN");

            AssertAt(1000.5, 2000.25, main.Points()[7]);
            main.Command("Edit.Undo");
            Assert.DoesNotContain(7u, main.Points().Keys);
            main.Command("Edit.Redo");
            AssertAt(1000.5, 2000.25, main.Points()[7]);
        }

        /// <summary>Edit > Delete of the whole drawing, then Edit > Undo, brings back its points and line.</summary>
        [Fact]
        public void DeletedSelectionComesBackWithUndo()
        {
            Points(1, 1000, 2000, 2, 1040, 2000);
            main.Command("Draw.Line");
            main.Store("1", "2");
            main.Run(() => main.DrawArea.ToolCancel());

            main.Command("Edit.SelectAll");
            main.Command("Edit.Delete");
            Assert.Empty(main.Points());
            main.Command("Edit.Undo");
            main.Settle(1500);

            Assert.Equal(new uint[] { 1, 2 }, main.Points().Keys.ToArray());
            Assert.Equal(new[] { "1-2" }, main.Lines());
        }

        /// <summary>
        /// Draw > 2 Line Intersection: bearing 45 from (1000, 2000) and 315 from (1100, 2000)
        /// meet at (1050, 2050).
        /// </summary>
        [Fact]
        public void TwoLineIntersectionAddsTheCrossingPoint()
        {
            Points(1, 1000, 2000, 2, 1100, 2000);
            uint[] before = main.Points().Keys.ToArray();

            main.Command("Draw.2LineIntersection");
            main.Store("1", "45", "2", "315");

            AssertAt(1050, 2050, AddedPoint(before));
        }

        /// <summary>Parallel bearings meet nowhere: no point is added.</summary>
        [Fact]
        public void TwoLineIntersectionOfParallelBearingsAddsNoPoint()
        {
            Points(1, 1000, 2000, 2, 1100, 2000);

            main.Command("Draw.2LineIntersection");
            main.Store("1", "90", "2", "270");

            Assert.Equal(new uint[] { 1, 2 }, main.Points().Keys.ToArray());
        }

        /// <summary>
        /// With the point form's "Allow duplicate points" switched off, a new point on the place
        /// of another is refused.
        /// </summary>
        [Fact]
        public void PointOnAnExistingPointIsRefusedWithoutDuplicates()
        {
            Points(1, 1000, 2000);
            bool allowed = main.Run(() => main.DrawArea.ToolGetActive().GetSwitch("05.Allow.Duplicate.Points"), 0);
            if (allowed)
                main.Command("05.Allow.Duplicate.Points");
            try
            {
                Assert.False(main.Run(() => main.DrawArea.ToolGetActive().GetSwitch("05.Allow.Duplicate.Points"), 0));
                main.Store("2", "1000", "2000", "", "N", "");
            }
            finally
            {
                if (allowed)
                    main.Command("05.Allow.Duplicate.Points");
            }

            Assert.Equal(new uint[] { 1 }, main.Points().Keys.ToArray());
        }

        /// <summary>
        /// A job whose only point carries the skipped code JZ counts as empty, as a new data file
        /// is saved only when it holds content.
        /// </summary>
        [Fact]
        public void JobWithOnlySkippedCodePointsIsEmpty()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "JZ");

            Assert.Equal(new uint[] { 1 }, main.Points().Keys.ToArray());
            Assert.True(main.Run(() => main.DrawArea.IsCurrentDataFileEmpty(), 0));
        }

        /// <summary>Text > Add of a bearing with the degree marker %%d shows the degree sign.</summary>
        [Fact]
        public void TextWithADegreeMarkerShowsTheDegreeSign()
        {
            main.Command("Text.Add");
            main.Store("N45%%d30'E", "1010", "2015");
            main.Run(() => main.DrawArea.ToolCancel());

            string shown = main.Run(() => main.DrawArea.NameMng.GetNameString(main.DrawArea.mcd.MClayerlist.Values
                .SelectMany(l => l.texts.Cast<global::File_MCD.MCtext>()).Single().str), 0);
            Assert.Equal("N45\u00b030'E", shown);
        }

        /// <summary>Draw > Traverse: a leg of 100 on bearing 30 adds its end point and the line to it.</summary>
        [Fact]
        public void TraverseLegAddsItsEndPointAndLine()
        {
            Points(1, 1000, 2000);
            uint[] before = main.Points().Keys.ToArray();

            main.Command("Draw.Traverse");
            main.Store("1", "30", "100", "");

            AssertAt(1050, 2086.6025403784, AddedPoint(before));
            uint end = main.Points().Keys.Except(before).Single();
            Assert.Equal(new[] { "1-" + end }, main.Lines());
        }

        /// <summary>
        /// Draw > Offset Point: 30 along the line from 1 to 2 (due east), 5 left and 5 right.
        /// </summary>
        [Fact]
        public void OffsetPointSetsOutLeftAndRightOfTheLine()
        {
            Points(1, 1000, 2000, 2, 1100, 2000);
            main.Command("Draw.Line");
            main.Store("1", "2");
            uint[] before = main.Points().Keys.ToArray();

            main.Command("Draw.OffsetPoint");
            main.Store("1", "2", "5", "5", "30");

            Tuple<double, double>[] added = main.Points().Where(p => !before.Contains(p.Key)).Select(p => p.Value).OrderByDescending(p => p.Item2).ToArray();
            Assert.Equal(2, added.Length);
            AssertAt(1030, 2005, added[0]);
            AssertAt(1030, 1995, added[1]);
        }

        /// <summary>
        /// Draw > Trim/Extend: the line 1-2 extended to the line 3-4 that crosses its way at east
        /// 1150 ends on a new point there.
        /// </summary>
        [Fact]
        public void TrimExtendMovesTheLineEndToTheCrossingLine()
        {
            Points(1, 1000, 2000, 2, 1100, 2000, 3, 1150, 1950, 4, 1150, 2050);
            main.Command("Draw.Line");
            main.Store("1", "2");
            main.Store("3", "4");
            uint[] before = main.Points().Keys.ToArray();

            main.Command("Draw.TrimExtend");
            main.Store("1", "2", "Y", "3", "4", "", "N", "");

            AssertAt(1150, 2000, AddedPoint(before));
            uint end = main.Points().Keys.Except(before).Single();
            Assert.Equal(new[] { "1-" + end, "3-4" }, main.Lines());
        }

        /// <summary>Query > Line shows the bearing and distance from 1 to 2 in its form.</summary>
        [Fact]
        public void QueryLineShowsBearingAndDistance()
        {
            Points(1, 1000, 2000, 2, 1030, 2040);

            main.Command("Query.Line");
            main.Store("1", "2");

            string[] fields = main.FormFields();
            Assert.True(fields.Length >= 4, "the form shows " + fields.Length + " fields: " + string.Join(" | ", fields));
            CommonSettings.CurrentSettings set = main.DrawArea.GetApp().PgmSet;
            Assert.Equal(36.8698976, set.BearingValue(fields[2]), 3);
            Assert.Equal(50, set.DistanceValue(fields[3]), 3);
        }

        /// <summary>
        /// Query > Area: the boundary 1-2, 2-3, 3-1 (a right triangle with legs of 100) encloses
        /// 5000, shown in the area field once it closes.
        /// </summary>
        [Fact]
        public void QueryAreaOfAClosedBoundary()
        {
            Points(1, 1000, 2000, 2, 1100, 2000, 3, 1100, 2100);

            main.Command("Query.Area");
            main.Store("1", "2");
            main.Store("2", "3");
            main.Store("3", "1");

            string[] fields = main.FormFields();
            Assert.True(fields.Length >= 4, "the form shows " + fields.Length + " fields: " + string.Join(" | ", fields));
            Assert.Equal(main.DrawArea.GetApp().PgmSet.AreaText(5000), fields[3]);
        }

        /// <summary>
        /// Query > Area with a from point and an arc centre but no to point takes the from point
        /// alone: it builds no arc without its end and writes no crash log.
        /// </summary>
        [Fact]
        public void QueryAreaWithACentreAndNoToPointWritesNoCrashLog()
        {
            Points(1, 1000, 2000, 2, 1100, 2000, 3, 1050, 2000);
            string log = Path.Combine(global::Base.Platform.MyDocumentsPath, "valroNia-Crash.log");
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;

            main.Command("Query.Area");
            main.Store("1", "", "3");

            Assert.Equal(before, File.Exists(log) ? new FileInfo(log).Length : 0);
        }

        /// <summary>
        /// The job the tools made is saved as the File > Save As dialog's choice saves it
        /// (DocManagerBase.SaveDocumentWorker, MCDManager) and opened as a start or File > Open
        /// opens it.
        /// </summary>
        [Fact]
        public void SavedJobOpensWithItsPointsAndLines()
        {
            Points(1, 1000, 2000, 2, 1100, 2000);
            main.Command("Draw.Traverse");
            main.Store("2", "90", "50", "");
            var points = main.Points();
            string[] lines = main.Lines();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");

            try
            {
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
                main.NewJob();
                Assert.Empty(main.Points());
                OpenFileRequestArgs open = new OpenFileRequestArgs(false);
                open.SetOpenExisting(path);
                Assert.True(main.Run(() => main.CommandMng.OpenDocumentWorker(open), 1000));

                Assert.Equal(path, main.DrawArea.DocMng.FileName);
                Assert.Equal(points, main.Points());
                Assert.Equal(lines, main.Lines());
            }
            finally
            {
                main.NewJob();
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".*"))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// A console save at the end of a command whose write fails (its data file is held open
        /// elsewhere) leaves the job marked as changed, so closing still asks to save it.
        /// </summary>
        [Fact]
        public void FailedConsoleSaveKeepsTheJobChanged()
        {
            Points(1, 1000, 2000);
            var dgs = main.DrawArea.DgsMng;
            string menu = dgs.CurrentMenu, last = dgs.GetLastDataFilePath();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");

            try
            {
                using (File.Open(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    main.Run(() => { dgs.CurrentMenu = "Menu.500"; dgs.SetLastDataFilePath(path); });
                    Assert.False(main.Run(() => main.DrawArea.SaveConsoleFile(false, true)));
                }
                Assert.True(main.DrawArea.DocMng.Dirty);
            }
            finally
            {
                main.Run(() => { dgs.CurrentMenu = menu; dgs.SetLastDataFilePath(last); });
                main.NewJob();
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".*"))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// File > Export as AS5 into a folder that does not exist fails with the reason the file
        /// could not be opened, not with a write to a file that was never opened.
        /// </summary>
        [Fact]
        public void ExportIntoAMissingFolderFailsWithWhyTheFileDidNotOpen()
        {
            Points(1, 1000, 2000);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "job.as5");

            InvalidOperationException failure = Assert.Throws<InvalidOperationException>(() => main.Run(() => main.DrawArea.CommandExportAS5("as5", path)));

            Assert.IsAssignableFrom<IOException>(failure.InnerException);
        }

        /// <summary>
        /// The backup a save takes (Utility.BackupExistingDataFile) in a folder that also holds
        /// another job, named as this one plus three characters, leaves that other job alone.
        /// </summary>
        [Fact]
        public void SaveBackupLeavesAnotherJobWithALongerNameAlone()
        {
            Points(1, 1000, 2000);
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "job.mcd");
            string other = Path.Combine(folder, "jobabc.mcd");

            try
            {
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
                File.Copy(path, other);
                Assert.True(global::DrawTools.Utility.BackupExistingDataFile(path, false));
                Assert.True(File.Exists(other));
            }
            finally
            {
                main.NewJob();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// File > Open of a job saved again after an earlier open: its .tri then holds the job's
        /// surfaces with no triangle, and the open succeeds with an empty Edit > Undo.
        /// </summary>
        [Fact]
        public void JobSavedAfterAnOpenOpensAgainWithNoUndo()
        {
            Points(1, 1000, 2000);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            OpenFileRequestArgs open = new OpenFileRequestArgs(false);
            open.SetOpenExisting(path);

            try
            {
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
                main.NewJob();
                Assert.True(main.Run(() => main.CommandMng.OpenDocument(open, true), 1000));
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.Save, path)));
                main.NewJob();

                bool opened = main.Run(() => main.CommandMng.OpenDocument(open, true), 1000);
                Assert.False(global::ControlBase.CaldeLin.UndoRedoManager.CanUndo);
                Assert.True(opened);
                Assert.Equal(new uint[] { 1 }, main.Points().Keys.ToArray());
            }
            finally
            {
                main.NewJob();
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".*"))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// A rectangle on survey coordinates (east and north far past 9999) set to a new width, as
        /// the readout's width does: the side away from its first corner moves by the difference.
        /// </summary>
        [Fact]
        public void RectangleOnSurveyCoordinatesTakesTheNewWidth()
        {
            var corners = new[] { new global::JaltaRa.PointD(500000, 6000010), new global::JaltaRa.PointD(500010, 6000010),
                new global::JaltaRa.PointD(500010, 6000000), new global::JaltaRa.PointD(500000, 6000000) };

            global::DrawTools.GeometryTools.ExpandRectangle(corners, 20, 0);

            Assert.Equal(new double[] { 500000, 500020, 500020, 500000 }, corners.Select(c => c.X).ToArray());
        }

        /// <summary>
        /// The area of an outline whose second element is a full circle, from point 2 round centre
        /// 3 back to 2, takes in the circle: the doubled area grows by 2πR².
        /// </summary>
        [Fact]
        public void FullCircleAfterALineAddsItsArea()
        {
            var calc = new global::DrawTools.GeometryAreaCalc();
            var p1 = new global::File_MCD.MCfilept { ptno = 1, east = 0, north = 0 };
            var p2 = new global::File_MCD.MCfilept { ptno = 2, east = 10, north = 10 };
            var p3 = new global::File_MCD.MCfilept { ptno = 3, east = 20, north = 10 };
            calc.AddLine(p1, p2);
            double before = calc.area;

            calc.AddArc(p2, p2, p3, false);

            Assert.Equal(2 * Math.PI * 100, calc.area - before, 6);
        }
    }
}
