using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CommonSettings.Files;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// The outputs of a job made by hand (four points, the lines round them and a text): File >
    /// Plot Window to the printer (the CUPS PDF queue, see the README), to DXF and to the print
    /// preview, File > Save As DXF and File > Load Plot Settings.
    /// </summary>
    [Collection("DrawTools")]
    public class PlotOutputTests
    {
        private readonly MainWindow main;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public PlotOutputTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>A 40 by 30 block from (1000, 2000) with its four lines and the text SURVEY, saved as job.mcd.</summary>
        private void Job()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1040", "2000", "", "N", "");
            main.Store("3", "1040", "2030", "", "N", "");
            main.Store("4", "1000", "2030", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2");
            main.Store("2", "3");
            main.Store("3", "4");
            main.Store("4", "1");
            main.Command("Text.Add");
            main.Store("SURVEY", "1010", "2015");
            main.Run(() => main.DrawArea.ToolCancel());
            main.Command("Edit.UnSelectAll");
            Directory.CreateDirectory(folder);
            Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, Path.Combine(folder, "job.mcd"))));
        }

        /// <summary>File > Plot Window with the title block, A4 portrait, origin, scale and output typed in; the form is returned unstored.</summary>
        private MCModalForm Plot(string titleBlock, string east, string north, string scale, string output)
        {
            main.Command("File.PlotWindow");
            MCModalForm form = main.InputForm;
            string[] fields = { titleBlock, "A4", null, null, east, north, scale, "0", output, null, null, null, "1", "1", "0" };
            main.Run(() =>
            {
                ((RadioButton)form.GetCurrentControl(3)).Checked = true;
                for (int i = 0; i < fields.Length; i++)
                    if (fields[i] != null)
                        form.GetCurrentControl(i + 1).Text = fields[i];
            });
            return form;
        }

        /// <summary>
        /// Runs the command while the fixture's closer waits on its lock: the first shown form of
        /// type T is handed to act on its thread until act says it is done (or cancelled after
        /// 30 s); other modal windows are cancelled, as the closer does.
        /// </summary>
        private void WithForm<T>(Action command, Func<T, bool> act) where T : Form
        {
            object noted = typeof(MainWindow).GetField("noted", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            Exception error = null;
            bool done = false, finished = false;
            Thread watcher = new Thread(() =>
            {
                DateTime end = DateTime.Now.AddSeconds(30);
                while (!finished)
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated).ToArray())
                    {
                        try
                        {
                            // Through the main window, whose thread is the windows' own: Mono runs a form's
                            // Invoke on the calling thread when it takes that form for this thread's own.
                            if (form is T && !done)
                                main.Run(() =>
                                {
                                    try
                                    {
                                        done = act((T)form) || (DateTime.Now > end && (form.DialogResult = DialogResult.Cancel) != DialogResult.None);
                                    }
                                    catch (Exception ex)
                                    {
                                        error = ex;
                                        form.DialogResult = DialogResult.Cancel;
                                        done = true;
                                    }
                                }, 0);
                            else if (form.Modal && !(form is T))
                                main.Run(() => { form.DialogResult = DialogResult.Cancel; }, 0);
                        }
                        catch (InvalidOperationException)
                        {
                            // The window went while it was being answered.
                        }
                    }
                    Thread.Sleep(20);
                }
            });
            lock (noted)
            {
                watcher.Start();
                command();
                finished = true;
                watcher.Join();
            }
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
        }

        private void Clean()
        {
            main.NewJob();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Plot Window to the printer: the PDF queue writes an A4 page with the block at 1:250
        /// (160 by 120 mm) and the text inside it.
        /// </summary>
        [Fact]
        public void PlotToPrinterWritesTheJobAtPaperSizeAndScale()
        {
            // cups-pdf writes into PDF in the home folder of the user the job runs as.
            string home = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).First(p => p[0] == Environment.UserName)[5];
            string pdfFolder = Path.Combine(home, "PDF");
            DateTime start = DateTime.Now.AddSeconds(-1);
            Job();
            try
            {
                main.Answer = DialogResult.OK;
                MCModalForm form = Plot("Whole Area", "1000", "2000", "250", "Printer");
                main.Run(() => form.Store());
                string pdf = null;
                for (int i = 0; i < 60 && pdf == null; i++)
                {
                    main.Settle(500);
                    if (Directory.Exists(pdfFolder))
                        pdf = Directory.GetFiles(pdfFolder, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start);
                }
                Assert.NotNull(pdf);
                Assert.Matches("Page size: +59[45] x 84[12] pts", Run("pdfinfo", "\"" + pdf + "\""));

                // The page at 100 dpi: the block's dark pixels span 160 by 120 mm (630 by 472
                // pixels); the text is a word some 15 mm wide, 60 mm above the block's foot.
                string image = Path.Combine(folder, "page");
                Run("pdftoppm", "-r 100 -gray -singlefile \"" + pdf + "\" \"" + image + "\"");
                byte[][] rows = Pgm(image + ".pgm");
                Tuple<int, int, int, int> extent = Extent(rows);
                Assert.InRange(extent.Item3 - extent.Item1, 620, 640);
                Assert.InRange(extent.Item4 - extent.Item2, 462, 482);
                int foot = extent.Item4, left = extent.Item1;
                int[] text = Enumerable.Range(foot - 260, 50).SelectMany(y => Enumerable.Range(left + 5, 300).Where(x => rows[y][x] < 200)).ToArray();
                Assert.InRange(text.Max() - text.Min(), 40, 120);
            }
            finally
            {
                main.Answer = DialogResult.Cancel;
                Clean();
            }
        }

        /// <summary>
        /// Plot Window to PDF: the job's PDF holds an A4 page with the block at 1:250 (160 by 120
        /// mm, some 630 by 472 pixels at 100 dpi) 40 mm in from the page's foot and left.
        /// </summary>
        [Fact]
        public void PlotToPdfWritesTheJobAtPaperSizeAndScale()
        {
            Job();
            try
            {
                MCModalForm form = Plot("Whole Area", "990", "1990", "250", "PDF");
                main.Run(() => form.Store());
                main.Settle(2000);
                string pdf = Assert.Single(Directory.GetFiles(folder, "*.pdf"));
                Assert.Matches("Page size: +59[45] x 84[12] pts", Run("pdfinfo", "\"" + pdf + "\""));

                string image = Path.Combine(folder, "page");
                Run("pdftoppm", "-r 100 -gray -singlefile \"" + pdf + "\" \"" + image + "\"");
                Tuple<int, int, int, int> extent = Extent(Pgm(image + ".pgm"));
                Assert.InRange(extent.Item1, 150, 165);
                Assert.InRange(extent.Item4, 1004, 1020);
                Assert.InRange(extent.Item3 - extent.Item1, 620, 640);
                Assert.InRange(extent.Item4 - extent.Item2, 462, 482);
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Plot Window to PDF with 2 rows and 2 columns of sheets: PDF output plots one sheet,
        /// so the job's PDF holds one page.
        /// </summary>
        [Fact]
        public void PlotToPdfOfSeveralSheetsWritesOnePage()
        {
            Job();
            try
            {
                MCModalForm form = Plot("Whole Area", "990", "1990", "250", "PDF");
                main.Run(() =>
                {
                    form.GetCurrentControl(13).Text = "2";
                    form.GetCurrentControl(14).Text = "2";
                    form.Store();
                });
                main.Settle(2000);
                string pdf = Assert.Single(Directory.GetFiles(folder, "*.pdf"));
                Assert.Equal("1", Regex.Match(Run("pdfinfo", "\"" + pdf + "\""), "Pages: +(\\d+)").Groups[1].Value);
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Plot Window to PDF on the A4 Portrait title block, whose window starts 15 mm from the
        /// paper's left and 45 mm from its foot: at 1:1000 from (960, 1990) point 1 lands 40 by
        /// 10 mm into the window, 55 mm from the page's left and foot (217 and 953 pixels at 100
        /// dpi), so the block shows inside the window.
        /// </summary>
        [Fact]
        public void PlotToPdfPutsTheJobInTheTitleBlockWindow()
        {
            Job();
            try
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "A4 Portrait.ttl"), Path.Combine(folder, "A4 Portrait.ttl"));
                main.Run(() => Plot("A4 Portrait.ttl", "960", "1990", "1000", "PDF").Store());
                main.Settle(2000);
                string pdf = Assert.Single(Directory.GetFiles(folder, "*.pdf"));
                string image = Path.Combine(folder, "page");
                Run("pdftoppm", "-r 100 -gray -singlefile \"" + pdf + "\" \"" + image + "\"");

                // The dark pixels inside the window's frame (16 to 194 mm across, 46 to 281 mm up).
                Tuple<int, int, int, int> extent = Extent(Pgm(image + ".pgm").Skip(63).Take(925).Select(r => r.Skip(63).Take(701).ToArray()).ToArray());
                Assert.InRange(extent.Item1 + 63, 210, 224);
                Assert.InRange(extent.Item4 + 63, 946, 960);
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>Plot Window on the DXF Extents sheet to DXF (R12): the file holds the job's points, lines and text where they are.</summary>
        [Fact]
        public void PlotToDxfHoldsTheJobCoordinates()
        {
            Job();
            try
            {
                MCModalForm form = Plot("DXF Extents", "0", "0", "1000", "DXF (R12)");
                main.Run(() => form.Store());
                main.Settle(2000);
                string dxf = Assert.Single(Directory.GetFiles(folder, "*.dxf"));
                string[] entities = Entities(dxf);

                Assert.Equal(new[] { "1000,2000", "1000,2030", "1040,2000", "1040,2030" }, entities.Where(e => e.StartsWith("POINT ")).Select(e => e.Substring(6)).OrderBy(e => e, StringComparer.Ordinal));
                Assert.Equal(new[] { "1000,2000-1040,2000", "1000,2030-1000,2000", "1040,2000-1040,2030", "1040,2030-1000,2030" }, entities.Where(e => e.StartsWith("LINE ")).Select(e => e.Substring(5)).OrderBy(e => e, StringComparer.Ordinal));
                Assert.Contains("TEXT 1010,2015 SURVEY", entities);
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Plot Window on the A4 Portrait sheet to DXF: the window's lowest corner goes onto the
        /// title block's origin, so the block 10 m east and north of the window's corner at 1:250
        /// stands 40 mm (in inches) right of and above it, with north up.
        /// </summary>
        [Fact]
        public void PlotToDxfPutsTheWindowCornerOnTheOrigin()
        {
            Job();
            try
            {
                MCModalForm form = Plot("A4 Portrait", "990", "1990", "250", "DXF (R12)");
                main.Run(() => form.Store());
                main.Settle(2000);
                string dxf = Assert.Single(Directory.GetFiles(folder, "*.dxf"));

                Assert.Equal(new[] { "1.575,1.575-7.874,1.575", "1.575,6.299-1.575,1.575", "7.874,1.575-7.874,6.299", "7.874,6.299-1.575,6.299" }, Entities(dxf).Where(e => e.StartsWith("LINE ")).Select(e => e.Substring(5)).OrderBy(e => e, StringComparer.Ordinal));
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Plot Window to the print preview: the preview's page (its document drawn as the preview
        /// draws it) shows the block and the text, and its Close leaves the main window enabled.
        /// </summary>
        [Fact]
        public void PrintPreviewShowsTheSheet()
        {
            Job();
            try
            {
                MCModalForm form = Plot("Whole Area", "1000", "2000", "250", "Print Preview");
                byte[][] rows = Preview(form);
                // Closed, the preview gives the main window back to the user.
                Assert.True(main.Run(() => Application.OpenForms.OfType<MainFormWindows>().Single().Enabled));

                // The page is drawn at 100 pixels an inch (Mono's preview: 96): the block spans
                // 160 by 120 mm, some 610 to 630 by 455 to 475 pixels.
                Tuple<int, int, int, int> extent = Extent(rows);
                Assert.InRange(extent.Item3 - extent.Item1, 600, 640);
                Assert.InRange(extent.Item4 - extent.Item2, 450, 482);
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Print preview of an A3 landscape sheet at 1:500: the page is landscape and shows the
        /// block (80 by 60 mm) whole, 320 mm from the page's left, past a portrait page's width.
        /// </summary>
        [Fact]
        public void PrintPreviewOfLandscapeSheetShowsTheWholeSheet()
        {
            Job();
            try
            {
                MCModalForm form = Plot("Whole Area", "840", "1980", "500", "Print Preview");
                main.Run(() =>
                {
                    form.GetCurrentControl(2).Text = "A3";
                    ((RadioButton)form.GetCurrentControl(4)).Checked = true;
                });
                byte[][] rows = Preview(form);

                Assert.True(rows[0].Length > rows.Length);
                Tuple<int, int, int, int> extent = Extent(rows);
                Assert.InRange(extent.Item1, 1180, 1270);
                Assert.InRange(extent.Item3 - extent.Item1, 295, 320);
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Print preview on the A4 Portrait title block (the sheet file beside the job): its title
        /// PLAN, 5 mm high, shows in the title box at the sheet's foot as a word some 12 mm wide
        /// with capitals some 3.6 mm high.
        /// </summary>
        [Fact]
        public void PrintPreviewShowsTheTitleBlockText()
        {
            Job();
            try
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "A4 Portrait.ttl"), Path.Combine(folder, "A4 Portrait.ttl"));
                byte[][] rows = Preview(Plot("A4 Portrait.ttl", "1000", "2000", "250", "Print Preview"));

                // The title box's inside, left of the job's block, at 96 pixels an inch.
                Tuple<int, int, int, int> title = Extent(rows.Skip(975).Take(105).Select(r => r.Skip(45).Take(355).ToArray()).ToArray());
                Assert.InRange(title.Item3 - title.Item1, 38, 60);
                Assert.InRange(title.Item4 - title.Item2, 11, 17);
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Stores the Plot Window form and draws the preview's page as the preview draws it (its
        /// document printed to a preview controller); the print bar's Close then ends the
        /// preview as a user does. The page comes back as grey rows.
        /// </summary>
        private byte[][] Preview(MCModalForm form)
        {
            System.Drawing.Bitmap page = null;
            WithForm<PlotPrintPreview>(() => main.Run(() => form.Store()), preview =>
            {
                var document = (System.Drawing.Printing.PrintDocument)typeof(PlotPrintPreview).GetField("printDocument1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preview);
                var controller = new System.Drawing.Printing.PreviewPrintController();
                document.PrintController = controller;
                document.Print();
                page = new System.Drawing.Bitmap(controller.GetPreviewPageInfo()[0].Image);
                object bar = typeof(PlotPrintPreview).GetField("ucPrintBar1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preview);
                ((ToolStripButton)bar.GetType().GetField("tsbClose", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar)).PerformClick();
                return true;
            });
            return Enumerable.Range(0, page.Height).Select(y => Enumerable.Range(0, page.Width).Select(x => (byte)page.GetPixel(x, y).G).ToArray()).ToArray();
        }

        /// <summary>File > Save As with the DXF type writes the whole job, and File > Open reads its points and lines back.</summary>
        [Fact]
        public void SavedDxfOpensWithThePointsAndLines()
        {
            Job();
            try
            {
                string dxf = Path.Combine(folder, "saved.dxf");
                var points = main.Points().Values.OrderBy(p => p).ToArray();
                string[] lines = Lines();

                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, dxf)));
                Assert.Equal("EOF", File.ReadAllLines(dxf).Last().Trim());
                main.NewJob();
                OpenFileRequestArgs open = new OpenFileRequestArgs(false);
                open.SetOpenExisting(dxf);
                Assert.True(main.Run(() => main.CommandMng.OpenDocumentWorker(open), 1000));

                Assert.Equal(points, main.Points().Values.OrderBy(p => p).ToArray());
                Assert.Equal(lines, Lines());
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// File > Load Plot Settings: a setting saved under a name, chosen in the list and taken
        /// with the Select button, becomes the current one.
        /// </summary>
        [Fact]
        public void LoadedPlotSettingBecomesTheCurrentOne()
        {
            var plot = main.Run(() => main.DrawArea.GetApp().PgmSet.GetPlotSettings, 0);
            string name = plot.Name, scale = plot.PlotScale;
            try
            {
                main.Run(() =>
                {
                    plot.Name = "Wide";
                    plot.PlotScale = "500";
                    main.DrawArea.ProfileMng.SavePlotSettings(plot);
                    plot.Name = "Other";
                    plot.PlotScale = "200";
                });
                WithForm<FrmListSelection>(() => main.Command("File.LoadPlotSettings"), list =>
                {
                    ListBox box = list.Controls.Find("listBox1", true).OfType<ListBox>().First();
                    if (box.Items.Count == 0)
                        return false;
                    box.SelectedIndex = box.FindStringExact("Wide");
                    list.Controls.Find("buttonStore", true).OfType<Button>().First().PerformClick();
                    return true;
                });

                Assert.Equal("Wide", plot.Name);
                Assert.Equal("500", plot.PlotScale);
            }
            finally
            {
                main.Run(() => { plot.Name = name; plot.PlotScale = scale; });
            }
        }

        /// <summary>The job's lines as their end coordinates.</summary>
        private string[] Lines()
        {
            return main.Run(() => main.DrawArea.LayerMng.GetAllLineEntities().Cast<global::DrawTools.Entity>().Where(e => e is global::DrawTools.DrawLine && !e.Deleted)
                .Select(e => e.GetPointD(0).X + "," + e.GetPointD(0).Y + "-" + e.GetPointD(1).X + "," + e.GetPointD(1).Y).OrderBy(l => l, StringComparer.Ordinal).ToArray(), 0);
        }

        /// <summary>The POINT, LINE and TEXT entities of a DXF file as "POINT x,y", "LINE x,y-x,y" and "TEXT x,y text".</summary>
        private static string[] Entities(string dxf)
        {
            string[] pairs = File.ReadAllLines(dxf).Select(l => l.Trim()).ToArray();
            List<string> entities = new List<string>();
            int start = Array.IndexOf(pairs, "ENTITIES");
            for (int i = start + 1; i + 1 < pairs.Length; i += 2)
            {
                if (pairs[i] != "0" || !new[] { "POINT", "LINE", "TEXT" }.Contains(pairs[i + 1]))
                    continue;
                Dictionary<string, string> codes = new Dictionary<string, string>();
                for (int j = i + 2; j + 1 < pairs.Length && pairs[j] != "0"; j += 2)
                    codes[pairs[j]] = pairs[j + 1];
                Func<string, string> n = c => double.Parse(codes[c], System.Globalization.CultureInfo.InvariantCulture).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
                string at = n("10") + "," + n("20");
                entities.Add(pairs[i + 1] + " " + (pairs[i + 1] == "LINE" ? at + "-" + n("11") + "," + n("21") : pairs[i + 1] == "TEXT" ? at + " " + codes["1"] : at));
            }
            return entities.ToArray();
        }

        /// <summary>Left, top, right and bottom of the dark pixels of grey rows.</summary>
        private static Tuple<int, int, int, int> Extent(byte[][] rows)
        {
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    if (rows[y][x] < 200)
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = y;
                    }
            return Tuple.Create(left, top, right, bottom);
        }

        /// <summary>The rows of a binary grey map (P5) as bytes.</summary>
        private static byte[][] Pgm(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            string[] header = new string[4];
            int pos = 0;
            for (int field = 0; field < 4; field++)
            {
                while (char.IsWhiteSpace((char)data[pos]))
                    pos++;
                int begin = pos;
                while (!char.IsWhiteSpace((char)data[pos]))
                    pos++;
                header[field] = System.Text.Encoding.ASCII.GetString(data, begin, pos - begin);
            }
            pos++;
            int width = int.Parse(header[1]), height = int.Parse(header[2]);
            byte[][] rows = new byte[height][];
            for (int y = 0; y < height; y++)
            {
                rows[y] = new byte[width];
                Array.Copy(data, pos + y * width, rows[y], 0, width);
            }
            return rows;
        }

        private static string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Plot Window on the DXF Extents sheet (a sheet of no size) to PDF, refused and
        /// cancelled, then on the Whole Area to PDF at 1:250 from (990, 1990): the north point of
        /// the plot settings shows above the block, 80% across and up the sheet, and its offsets
        /// stay 0.8 for the settings saved at Exit.
        /// </summary>
        [Fact]
        public void WholeAreaPlotAfterDxfExtentsShowsTheNorthPoint()
        {
            Job();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TREE.sym"), Path.Combine(folder, "TREE.sym"));
            var plot = main.Run(() => main.DrawArea.GetApp().PgmSet.GetPlotSettings, 0);
            bool shown = plot.PlotNorthPoint;
            string name = plot.NorthPointName;
            double east = plot.NorthPointOffsetE, north = plot.NorthPointOffsetN;
            try
            {
                main.Run(() => { plot.PlotNorthPoint = true; plot.NorthPointName = "TREE"; });
                MCModalForm form = Plot("DXF Extents", "990", "1990", "250", "PDF");
                main.Run(() => form.Controls.Find("buttonCancel", true).OfType<Button>().Single().PerformClick());
                main.Run(() => Plot("Whole Area", "990", "1990", "250", "PDF").Store());
                main.Settle(2000);

                Assert.Equal(0.8, plot.NorthPointOffsetE, 6);
                Assert.Equal(0.8, plot.NorthPointOffsetN, 6);
                string pdf = Assert.Single(Directory.GetFiles(folder, "*.pdf"));
                string image = Path.Combine(folder, "page");
                Run("pdftoppm", "-r 100 -gray -singlefile \"" + pdf + "\" \"" + image + "\"");
                // Above the block (whose top is some 540 pixels down at 100 dpi) only the north
                // point is drawn: the TREE symbol, some 3 mm across, 655 pixels in and 228 down.
                Tuple<int, int, int, int> point = Extent(Pgm(image + ".pgm").Take(500).ToArray());
                Assert.InRange(point.Item1, 640, 670);
                Assert.InRange(point.Item2, 213, 243);
                Assert.InRange(point.Item3 - point.Item1, 6, 20);
            }
            finally
            {
                main.Run(() => plot.SetNorthPointOffsetPercentage(east, north));
                main.Run(() => { plot.PlotNorthPoint = shown; plot.NorthPointName = name; });
                Clean();
            }
        }

        /// <summary>
        /// Print preview with Draw > Line left open, so that the plot tool stands in the tool
        /// history: the preview's Close gives the plot form back to the user.
        /// </summary>
        [Fact]
        public void PrintPreviewCloseGivesThePlotFormBack()
        {
            Job();
            try
            {
                main.Command("Draw.Line");
                MCModalForm form = Plot("Whole Area", "1000", "2000", "250", "Print Preview");
                Preview(form);
                main.Settle(1000);

                Assert.True(main.Run(() => form.Visible, 0));
            }
            finally
            {
                Clean();
            }
        }

        /// <summary>
        /// Plot Window to PDF on the A4 Portrait title block: its title PLAN is a Bottom Left text
        /// at 15, 25 mm, so the word stands on that point (its frame's foot, the font's descent
        /// below the capitals' foot) rather than hanging below it.
        /// </summary>
        [Fact]
        public void PlotToPdfStandsTheTitleBlockTextOnItsPoint()
        {
            Job();
            try
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "A4 Portrait.ttl"), Path.Combine(folder, "A4 Portrait.ttl"));
                // A Plot Window kept from an earlier job lists that job's title blocks: closed first.
                main.Command("File.PlotWindow");
                main.Run(() => main.DrawArea.ToolCancel());
                main.Run(() => Plot("A4 Portrait.ttl", "960", "1990", "1000", "PDF").Store());
                main.Settle(2000);
                string pdf = Assert.Single(Directory.GetFiles(folder, "*.pdf"));
                string image = Path.Combine(folder, "page");
                Run("pdftoppm", "-r 100 -gray -singlefile \"" + pdf + "\" \"" + image + "\"");
                byte[][] rows = Pgm(image + ".pgm");

                // The title box's inside (11 to 100 mm across, 11 to 39 mm up) at 100 dpi: the
                // word's foot lies from 25 to 26.5 mm up, 99 to 105 pixels above the page's foot.
                Tuple<int, int, int, int> title = Extent(rows.Skip(rows.Length - 153).Take(110).Select(r => r.Skip(44).Take(350).ToArray()).ToArray());
                Assert.InRange(153 - title.Item4, 99, 105);
            }
            finally
            {
                Clean();
            }
        }
    }
}
