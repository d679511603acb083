using System;
using System.IO;
using System.Linq;
using CommonSettings.Files;
using DrawTools;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Undo and redo of the string jobs, Change > Layer of a point and Annotate > Renumber, as a
    /// user does them through the menus of the main window; the jobs are read back from the
    /// saved file.
    /// </summary>
    [Collection("DrawTools")]
    public class LayerUndoTests
    {
        private readonly MainWindow main;

        public LayerUndoTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>Points 1 to 4 on a 100 m square joined by lines 1-2, 2-3 and 3-4, all in view.</summary>
        private void ThreeLines()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1100", "2000", "", "N", "");
            main.Store("3", "1100", "2100", "", "N", "");
            main.Store("4", "1000", "2100", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2", "N");
            main.Store("2", "3", "N");
            main.Store("3", "4", "N");
            main.Run(() => main.DrawArea.ToolCancel());
            main.Command("View.All");
            main.Command("View.ZoomOut");
        }

        private void UndoRedo(string command)
        {
            main.Command(command);
            main.Settle(1500);
        }

        /// <summary>The lines of the job, then the lines of each string as "from-to" joined by spaces.</summary>
        private string Job()
        {
            string strings = main.Run(() => string.Join(" | ", main.DrawArea.LayerMng.TheLayers.Cast<Layer>().Where(l => l.LayerInternal && !l.Deleted)
                .Select(l => string.Join(" ", l.GraphicEntities.Cast<Entity>().Where(e => e is DrawLine && !e.Deleted)
                    .Select(e => e.GetPointNo(0) + "-" + e.GetPointNo(1)).OrderBy(s => s)))
                .OrderBy(s => s)), 0);
            return string.Join(" ", main.Lines()) + " / " + strings;
        }

        /// <summary>File > Save As to a new file, then File > Open of it; the job as it reopened.</summary>
        private string SavedJob()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            try
            {
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
                main.NewJob();
                OpenFileRequestArgs open = new OpenFileRequestArgs(false);
                open.SetOpenExisting(path);
                Assert.True(main.Run(() => main.CommandMng.OpenDocumentWorker(open), 1000));
                return Job();
            }
            finally
            {
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".*"))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// Edit > Undo of Draw > Strings > Create gives the lines back and the job saves; Redo,
        /// Explode and Undo of the explode give the string back, and the job reopens with it.
        /// </summary>
        [Fact]
        public void UndoneStringJobsSaveTheWholeJob()
        {
            ThreeLines();
            main.Command("Draw.StringCreate");
            main.Click(1000, 2000);
            main.Run(() => main.DrawArea.ToolCancel());
            UndoRedo("Edit.Undo");
            Assert.Equal("1-2 2-3 3-4 / ", Job());
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".*"))
                File.Delete(file);

            UndoRedo("Edit.Redo");
            main.Command("Draw.StringExplode");
            main.Click(1050, 2000);
            main.Run(() => main.DrawArea.ToolCancel());
            Assert.Equal("1-2 2-3 3-4 / ", Job());
            UndoRedo("Edit.Undo");

            Assert.Equal("1-2 2-3 3-4 / 1-2 2-3 3-4", SavedJob());
        }

        /// <summary>
        /// Change > Layer of point 1 moves it to the chosen layer with its number, height and code,
        /// and the job then saves without points with errors.
        /// </summary>
        [Fact]
        public void ChangeLayerKeepsThePointHeightAndCode()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "10.5", "Y", "STN");
            main.Run(() => main.DrawArea.ToolCancel());
            long fence = main.Run(() => main.DrawArea.CreateNewLayerMCDAndDisplayList(global::File_MCD.LayerTypes.Display, "FENCE", false, false, 1, false), 0);

            main.Command("Change.Layer");
            global::DrawToolsWindows.MCModalForm form = main.InputForm;
            main.Run(() =>
            {
                System.Windows.Forms.ListBox list = (System.Windows.Forms.ListBox)form.Controls.Find("listBoxLayers", true)[0];
                list.SelectedItem = list.Items.Cast<global::ControlBase.ListEntityBase>().First(l => l.Key == fence);
            });
            main.Store("1");

            Entity point = main.Run(() => main.DrawArea.LayerMng.TheLayers.Cast<Layer>().SelectMany(l => l.Items.Cast<Entity>()).Single(e => e is DrawPoint && !e.Deleted), 0);
            Assert.Equal(fence, point.LayerID);
            Assert.Equal(1u, point.GetPointNo(0));
            global::File_MCD.MCfilept saved = main.Run(() => main.DrawArea.mcd.GetFilePoint(1), 0);
            Assert.Equal(10.5, saved.height, 6);
            Assert.Equal("STN", saved.code);
            int dialogs = main.Dialogs.Count;
            SavedJob();
            Assert.DoesNotContain(main.DialogsSince(dialogs), d => d.Contains("errors"));
        }

        /// <summary>
        /// Annotate > Renumber with everything selected: the rebuild that follows replaces the
        /// selected entities, and the view then paints the selection without an error.
        /// </summary>
        [Fact]
        public void RenumberOnAFullSelectionPaints()
        {
            ThreeLines();
            main.Command("Edit.SelectAll");
            main.Command("Annotate.Add");
            main.Command("Edit.SelectAll");
            Entity line = main.Run(() => main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().First(e => e.Selected), 0);

            Func<bool> busy = () => main.Run(() => global::DrawTools.App.AppManager.IsDrawingOrBuildLocked() || main.DrawArea.DcmMng.PaintMng.RebuildAllRequested, 0);
            for (int i = 0; i < 60 && busy(); i++)
                main.Settle(500);
            main.Command("Annotate.Renumber");
            // The rebuild runs on a worker, and the program drops a rebuild request made while a
            // drawing holds the lock: on a busy machine, ask again as a user's next command would.
            Func<bool> replaced = () => !main.Run(() => main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().ToArray(), 0).Any(e => ReferenceEquals(e, line));
            for (int i = 1; i <= 60 && !replaced(); i++)
            {
                main.Settle(500);
                if (i % 10 == 0 && !busy() && !replaced())
                    main.Command("RebuildAll");
            }

            Assert.True(replaced(), "the rebuild after Renumber kept the selected line");
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(100, 100))
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                main.Run(() => main.DrawArea.DrawArea_OnPaint(main.DrawArea, global::Base.Platform.GetGraphics(graphics)), 0);
            }
        }

        /// <summary>
        /// Annotate > Add on a full selection deletes and releases the selected annotations it
        /// makes again; a pointer click inside the square, in the same call and so before the
        /// rebuild that follows, hit-tests the selection without an error.
        /// </summary>
        [Fact]
        public void ClickAfterAnnotatingAFullSelection()
        {
            ThreeLines();
            main.Command("Edit.SelectAll");
            main.Command("Annotate.Add");
            main.Command("Edit.SelectAll");
            main.Run(() =>
            {
                main.CommandMng.ExecuteCommand("Annotate.Add");
                global::JaltaRa.PointI p = main.DrawArea.DcmMng.WorldToScreen(new global::JaltaRa.PointD(1050, 2050));
                global::Base.Drawing.MouseEventArgs click = new global::Base.Drawing.MouseEventArgs(global::Base.Drawing.MouseButtons.Left, 1, p.X, p.Y, 0);
                main.DrawArea.ToolGetActive().OnMouseDown(main.DrawArea, click);
                main.DrawArea.ToolGetActive().OnMouseUp(main.DrawArea, click);
            }, 1500);
        }

        /// <summary>
        /// On a job opened from its file, Change > Move of a point with a text (Shift texts) and
        /// Edit > Undo put the text back with the point; Redo moves both again.
        /// </summary>
        [Fact]
        public void MoveOfATextReadFromTheFileIsUndone()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "5000", "", "N", "");
            main.Command("Text.Add");
            main.Store("TXT1", "1020", "5020");
            main.Run(() => main.DrawArea.ToolCancel());
            SavedJob();
            Func<string> job = () => main.Run(() =>
            {
                global::File_MCD.MCtext text = main.DrawArea.mcd.MClayerlist.Values.SelectMany(l => l.texts.Cast<global::File_MCD.MCtext>()).Single(t => t.str == "TXT1");
                return main.Points()[1] + " " + text.e + "/" + text.n;
            }, 0);

            main.Command("Edit.SelectAll");
            main.Command("Change.Move");
            main.Store("5", "5", "0", "Y", "N");
            UndoRedo("Edit.Undo");
            Assert.Equal("(1000, 5000) 1020/5020", job());
            UndoRedo("Edit.Redo");
            Assert.Equal("(1005, 5005) 1025/5025", job());
        }

        /// <summary>
        /// Edit > Unselect All after Select All takes the selection count off the status line.
        /// </summary>
        [Fact]
        public void UnselectAllClearsTheSelectionStatus()
        {
            ThreeLines();
            main.Run(() => main.DrawArea.ToolCancel());
            main.Command("Edit.SelectAll");
            main.Command("Edit.UnSelectAll");
            Assert.NotEqual("mc.Selection.Count.Text", main.Run(() => main.DrawArea.lastStatusMessageKey));
        }

        /// <summary>
        /// A selected point whose paint starts the rebuild's worker, as the rebuild after Annotate >
        /// Renumber starts while the view paints, and gives it a while to release the point.
        /// </summary>
        private class PointReleasedWhilePainted : DrawPoint
        {
            public System.Threading.Thread Worker;
            private bool drawing;
            private volatile bool released;

            public PointReleasedWhilePainted(DrawAreaControl view) : base(view, 1000, 2000, 10.5f, "STN") { Selected = true; }

            public override void Draw(global::Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen, bool bitmapNotScreen)
            {
                drawing = true;
                base.Draw(g, dcm, pen, bitmapNotScreen);
                drawing = false;
            }

            public override bool IsValid()
            {
                bool valid = base.IsValid();
                if (drawing && Worker == null)
                {
                    DrawAreaControl view = dac;
                    Worker = new System.Threading.Thread(() => view.CommandRebuildBackWorker("DGS", true, true, false)) { IsBackground = true };
                    Worker.Start();
                    System.Diagnostics.Stopwatch wait = System.Diagnostics.Stopwatch.StartNew();
                    while (!released && wait.ElapsedMilliseconds < 600)
                        System.Threading.Thread.Sleep(10);
                }
                return valid;
            }

            public override bool Final()
            {
                bool done = base.Final();
                released = true;
                return done;
            }
        }

        /// <summary>
        /// The rebuild's worker, started while the view paints the selection, releases the point
        /// it replaces only once the paint is done with it: the paint draws it without an error.
        /// </summary>
        [Fact]
        public void PointReleasedByTheRebuildWhilePaintedIsDrawn()
        {
            PointReleasedWhilePainted point = main.Run(() =>
            {
                PointReleasedWhilePainted p = new PointReleasedWhilePainted(main.DrawArea);
                main.DrawArea.LayerMng.GetCurrentEntityLayer().GraphicEntities.AddEntityToEnd(main.DrawArea, p);
                return p;
            }, 0);
            try
            {
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(100, 100))
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    main.Run(() => main.DrawArea.DrawArea_OnPaint(main.DrawArea, global::Base.Platform.GetGraphics(graphics)), 0);
                }
                Assert.NotNull(point.Worker);
            }
            finally
            {
                if (point.Worker != null)
                    point.Worker.Join(30000);
                main.Settle(1000);
            }
        }
    }
}
