using System.IO;
using System.Linq;
using System.Reflection;
using Base.Interfaces;
using CommonSettings.Files;
using DrawTools;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// File menu jobs through the main window.
    /// </summary>
    [Collection("DrawTools")]
    public class SweepFileTests
    {
        private readonly MainWindow main;

        public SweepFileTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>
        /// File > Merge of a saved job into the open one: the merged points are numbered after the
        /// open job's highest point, the merge result is shown in the About form, and a balloon gives
        /// the time the program has run.
        /// </summary>
        [Fact]
        public void MergedJobIsRenumberedAndItsResultShown()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1100", "2000", "", "N", "");
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            try
            {
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
                int dialogs = main.Dialogs.Count;

                main.Run(() => main.DrawArea.DocMng.OpenMergeDocument(path, true), 1000);

                Assert.Equal(new uint[] { 1, 2, 3, 4 }, main.Points().Keys.ToArray());
                Assert.Equal(main.Points()[1], main.Points()[3]);
                Assert.Contains(main.DialogsSince(dialogs), d => d.StartsWith("FrmAbout"));
                // The balloon the merge ends with gives the hours and minutes the program has run.
                IBalloonHelp balloon = main.Run(() => (IBalloonHelp)typeof(HelpManager).GetField("balloonHelp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(((MainFormBase)main.DrawArea.Owner).HelpMng), 0);
                Assert.Matches(@"^The program has run for \d+ h \d+ min\.$", balloon.Content);
            }
            finally
            {
                main.NewJob();
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".*"))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// A job saved as .svg and opened as the program opens the job it starts with: the SVG's
        /// points stay in the job and the open is one Merge step of Edit > Undo.
        /// </summary>
        [Fact]
        public void SvgOpenedAtStartKeepsItsPointsAsOneMergeStep()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1100", "2000", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2", "N");
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".svg");
            OpenFileRequestArgs open = new OpenFileRequestArgs(false);
            open.SetOpenExisting(path);
            try
            {
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
                main.NewJob();

                Assert.True(main.Run(() => main.CommandMng.OpenDocumentWorker(open), 1000));

                Assert.Equal(2, main.Points().Count);
                Assert.Equal(new[] { "Merge" }, global::ControlBase.CaldeLin.UndoRedoManager.UndoCommands);
            }
            finally
            {
                main.NewJob();
                File.Delete(path);
            }
        }

        /// <summary>
        /// A LandXML merge with Survey Observations and "Display .fld log file" chosen, as the
        /// Open LandXML File form hands them on, opens the field report it wrote.
        /// </summary>
        [Fact]
        public void LandXmlMergeOpensItsFieldReport()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "survey.xml");
            File.WriteAllText(path, "<?xml version=\"1.0\"?><LandXML xmlns=\"http://www.landxml.org/schema/LandXML-1.2\" version=\"1.2\">" +
                "<Units><Metric linearUnit=\"meter\" areaUnit=\"squareMeter\" volumeUnit=\"cubicMeter\" angularUnit=\"decimal degrees\" directionUnit=\"decimal degrees\" /></Units>" +
                "<CgPoints><CgPoint name=\"1\">2000 1000 10</CgPoint></CgPoints></LandXML>");
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.log\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
            string search = System.Environment.GetEnvironmentVariable("PATH");
            System.Environment.SetEnvironmentVariable("PATH", dir + ":" + search);
            try
            {
                main.Run(() =>
                {
                    File_MCD.LX.LandXMLManager xmlManager = new File_MCD.LX.LandXMLManager(main.DrawArea.App.PgmSet);
                    File_MCD.LX.LandXML lx = xmlManager.OpenLandXML(path);
                    using (Stream stream = File.OpenRead(path))
                    {
                        SerializationEventArgs e = new SerializationEventArgs(new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(), stream, path, SaveType.Merge, true, true);
                        using (File_MCD.MCD mergemcd = new File_MCD.MCD(e, main.DrawArea.App.PgmSet))
                        {
                            xmlManager.SetMcd(mergemcd);
                            mergemcd.SetLXData(lx);
                            main.DrawArea.SetPostBackData(new[] { "A10cb", "Y", "A20cb", "Y", "A22cb", "Y" });
                            main.DrawArea.OpenMergeFile_LandXMLWorker(e, xmlManager, lx, mergemcd);
                        }
                    }
                }, 1000);

                Assert.Single(main.Points());
                Assert.Equal(new[] { "survey.fld" }, File.ReadAllLines(Path.Combine(dir, "xdg-open.log")));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("PATH", search);
                main.NewJob();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// File > Merge as the first file command of a session, before any File > Open, shows the
        /// file dialog.
        /// </summary>
        [Fact]
        public void MergeBeforeAnyOpenShowsTheFileDialog()
        {
            main.Run(() => main.DrawArea.DocMng.UsePreviewFileOpen = true);
            int dialogs = main.Dialogs.Count;

            main.Command("File.Merge");

            Assert.Equal(new[] { "DialogForm: Open" }, main.DialogsSince(dialogs));
        }

        /// <summary>
        /// An image placed without a picture file, as the program's logo is, is not taken for a
        /// stretched one.
        /// </summary>
        [Fact]
        public void ImageWithoutItsFileIsNotDistorted()
        {
            Assert.False(main.Run(() => new DrawImage(main.DrawArea, 1000, 2000).IsDistorted(), 0));
        }
    }
}
