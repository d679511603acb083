using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonSettings.Files;
using ControlBase;
using DrawTools;
using DrawToolsWindows;
using File_MCD;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Layer > Layers as a user works it: a layer is added, named, coloured and made current, and
    /// the Layer menu's Set Current and Hide act on it; and the close that stops the message
    /// timer's rebuild.
    /// </summary>
    [Collection("DrawTools")]
    public class LayerDialogTests
    {
        private readonly MainWindow main;

        public LayerDialogTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>
        /// Runs the menu command and works its modal dialog (on the window's thread) as a user does
        /// between the dialog's opening and its closing button.
        /// </summary>
        private void InDialog<T>(string command, Action<T> action) where T : MCModalForm
        {
            int count = main.Dialogs.Count;
            IAsyncResult done;
            // The fixture notes the dialog and leaves it open.
            main.Answer = DialogResult.None;
            try
            {
                done = ((Form)main.DrawArea.Owner).BeginInvoke(new Action(() => main.CommandMng.ExecuteCommand(command)));
                for (int i = 0; i < 100 && !main.DialogsSince(count).Any(d => d.StartsWith(typeof(T).Name)); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                main.Answer = DialogResult.Cancel;
            }
            T dialog = Application.OpenForms.OfType<T>().Single();
            // Its fields take input once it has loaded them.
            for (int i = 0; i < 100 && (bool)dialog.Invoke(new Func<bool>(() => dialog.InternalFlag)); i++)
                Thread.Sleep(100);
            dialog.Invoke(new Action(() => action(dialog)));
            Assert.True(done.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)), "the dialog did not close");
            main.Settle(500);
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Add, name, colour and line width of a new layer in the open Layers dialog.</summary>
        private static long Add(LayerDialog dialog, string name, Color colour)
        {
            Find<Button>(dialog, "buttonAdd").PerformClick();
            Find<TextBox>(dialog, "textName").Text = name;
            ListLayer layer = (ListLayer)Find<ListBox>(dialog, "listBoxLayers").SelectedItem;
            // The colour as the Colour button sets the one picked.
            layer.SetColor(ColorTranslator.ToWin32(colour).ToString());
            Find<ComboBox>(dialog, "comboLinewidth").SelectedIndex = 3;
            return layer.ID;
        }

        private static void Current(LayerDialog dialog, long id)
        {
            ListBox list = Find<ListBox>(dialog, "listBoxLayers");
            list.SelectedItem = list.Items.Cast<ListLayer>().Single(l => l.ID == id);
            Find<Button>(dialog, "buttonCurrent").PerformClick();
        }

        private void Points(params double[] numberEastNorth)
        {
            main.Command("Draw.Point");
            for (int i = 0; i < numberEastNorth.Length; i += 3)
                main.Store(numberEastNorth[i].ToString(), numberEastNorth[i + 1].ToString(), numberEastNorth[i + 2].ToString(), "", "N", "");
            main.Run(() => main.DrawArea.ToolCancel());
        }

        private Entity Find(Func<Entity, bool> which)
        {
            return main.Run(() => main.DrawArea.LayerMng.TheLayers.Cast<Layer>().SelectMany(l => l.Items.Cast<Entity>()).Single(e => !e.Deleted && which(e)), 0);
        }

        private Layer LayerOf(Entity entity)
        {
            return main.Run(() => main.DrawArea.LayerMng.TheLayers.Cast<Layer>().Single(l => l.Items.Cast<Entity>().Contains(entity)), 0);
        }

        private Layer LayerOf(uint point)
        {
            return LayerOf(Find(e => e is DrawPoint && e.GetPointNo(0) == point));
        }

        private void Select(Entity entity)
        {
            main.Run(() =>
            {
                main.DrawArea.LayerMng.UnSelectAll();
                main.DrawArea.LayerMng.SelectObject(entity, true);
            });
        }

        /// <summary>
        /// A layer added in Layers with a colour and made current takes the points drawn next; the
        /// saved job holds it with its colour, width and points, and opens with them. A layer added
        /// and deleted again is not in the job.
        /// </summary>
        [Fact]
        public void AddedCurrentLayerTakesThePointsAndIsSavedWithThem()
        {
            long roads = 0;
            InDialog<LayerDialog>("Layer.Layers", dialog =>
            {
                Add(dialog, "TEMP", Color.Blue);
                Find<Button>(dialog, "buttonDelete").PerformClick();
                roads = Add(dialog, "ROADS", Color.Red);
                Current(dialog, roads);
                Find<Button>(dialog, "buttonStore").PerformClick();
            });
            Points(1, 1000, 2000, 2, 1040, 2000);

            Assert.Equal(roads, LayerOf(1).ID);
            Assert.Equal(roads, LayerOf(2).ID);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            try
            {
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, path)));
                MCD_Data job = new MCD_Data(path);
                job.ReadMCDFile();
                Assert.DoesNotContain(job.MClayerlist.Cast<MClayer>(), l => l.name == "TEMP");
                MClayer saved = job.MClayerlist.Cast<MClayer>().Single(l => l.name == "ROADS");
                Assert.Equal(ColorTranslator.ToWin32(Color.Red), saved.colour);
                Assert.Equal(0.5, saved.lwidth);
                Assert.Equal(new uint[] { 1, 2 }, saved.points.Cast<MCpoint>().Select(p => p.ptno).OrderBy(p => p).ToArray());

                main.NewJob();
                OpenFileRequestArgs open = new OpenFileRequestArgs(false);
                open.SetOpenExisting(path);
                Assert.True(main.Run(() => main.CommandMng.OpenDocumentWorker(open), 1000));
                Layer opened = LayerOf(1);
                Assert.Equal(("ROADS", ColorTranslator.ToWin32(Color.Red), 0.5), (opened.LayerName, opened.MCColour, opened.MCLinewidth));
                Assert.Same(opened, LayerOf(2));
            }
            finally
            {
                main.NewJob();
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".*"))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// Layer > Set Current makes the added layer of the picked point current, and Hide hides
        /// the other layer of the picked point.
        /// </summary>
        [Fact]
        public void SetCurrentAndHideActOnTheAddedLayer()
        {
            long roads = 0, first = 0;
            InDialog<LayerDialog>("Layer.Layers", dialog =>
            {
                first = ((ListLayer)Find<ListBox>(dialog, "listBoxLayers").SelectedItem).ID;
                roads = Add(dialog, "ROADS", Color.Red);
                Current(dialog, roads);
                Find<Button>(dialog, "buttonStore").PerformClick();
            });
            Points(3, 1020, 2010);
            InDialog<LayerDialog>("Layer.Layers", dialog =>
            {
                Current(dialog, first);
                Find<Button>(dialog, "buttonStore").PerformClick();
            });
            Points(1, 1000, 2000);
            Assert.Equal(first, main.Run(() => main.DrawArea.ActiveLayerID(), 0));

            Select(Find(e => e is DrawPoint && e.GetPointNo(0) == 3));
            main.Command("Layer.SetCurrent");
            Assert.Equal(roads, main.Run(() => main.DrawArea.ActiveLayerID(), 0));

            Select(Find(e => e is DrawPoint && e.GetPointNo(0) == 1));
            main.Command("Layer.Hide");
            Assert.False(main.Run(() => main.DrawArea.LayerMng.GetLayerByID(first).IsVisible, 0));
            Assert.True(main.Run(() => main.DrawArea.LayerMng.GetLayerByID(roads).IsVisible, 0));
            main.Command("Layer.AllOn");
        }

        /// <summary>
        /// The close stops the message timer while its tick rebuilds the drawing (MainFormFinal ->
        /// MessageManager.Stop aborts the thread): the stopped rebuild is no program error and
        /// writes no crash log.
        /// </summary>
        [Fact]
        public void RebuildStoppedByTheCloseWritesNoCrashLog()
        {
            DrawAreaControl dac = main.DrawArea;
            string log = Path.Combine(global::Base.Platform.MyDocumentsPath, "valroNia-Crash.log");
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            bool stopped = false;
            try
            {
                for (int attempt = 0; attempt < 20 && !stopped; attempt++)
                {
                    // The rebuild's end waits a while for the drawing's bitmaps: the stop lands there.
                    dac.ToolMng.RefreshNow = false;
                    dac.DcmMng.PaintMng.ReBuildBitmapsInProgress = true;
                    Thread tick = new Thread(() =>
                    {
                        dac.DcmMng.PaintMng.RebuildAllRequested = true;
                        // The timer's tick: EM_DGS_PACKET_START -> SetStateOfControls -> "RebuildWorker".
                        dac.Owner.SendCommand(32883);
                    });
                    tick.IsBackground = true;
                    tick.Start();
                    for (int i = 0; i < 500 && tick.IsAlive && !dac.ToolMng.RefreshNow; i++)
                        Thread.Sleep(1);
                    if (tick.IsAlive && dac.ToolMng.RefreshNow)
                    {
                        tick.Abort();
                        stopped = true;
                    }
                    Assert.True(tick.Join(TimeSpan.FromSeconds(30)));
                    dac.DcmMng.PaintMng.ReBuildBitmapsInProgress = false;
                    global::DrawTools.App.AppManager.LockSetState(false);
                }
            }
            finally
            {
                dac.DcmMng.PaintMng.ReBuildBitmapsInProgress = false;
                global::DrawTools.App.AppManager.LockSetState(false);
            }

            Assert.True(stopped, "no tick was stopped in its rebuild");
            Assert.Equal(before, File.Exists(log) ? new FileInfo(log).Length : 0);
        }

        /// <summary>
        /// Tools > DXF Names: the Colours and Text Styles tables, built while their pages are
        /// hidden, show their captions and no key column once their pages are opened.
        /// </summary>
        [Fact]
        public void DxfNamesTablesShowTheirCaptions()
        {
            string[][] headers = new string[2][];
            InDialog<FrmEditDXFNames>("Tools.DXFNames", dialog =>
            {
                for (int i = 0; i < 2; i++)
                {
                    TabPage page = Find<TabPage>(dialog, "tabPage" + (i + 1));
                    Find<TabControl>(dialog, "tabControl1").SelectedTab = page;
                    Application.DoEvents();
                    headers[i] = Find<DataGridView>(page, "dataGridView1").Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToArray();
                }
                Find<Button>(dialog, "buttonCancel").PerformClick();
            });
            Assert.Equal(new[] { "Number", "Contents" }, headers[0]);
            Assert.Equal(new[] { "Name", "Contents" }, headers[1]);
        }

        /// <summary>The layer list reversed holds its layers last first.</summary>
        [Fact]
        public void ReversedLayersStandLastFirst()
        {
            LayerConcurrentBag layers = new LayerConcurrentBag();
            layers.Add(new Layer("A", null, null));
            layers.Add(new Layer("B", null, null));
            layers.ReverseAll();
            Assert.Equal(new[] { "B", "A" }, layers.ToArray().Select(l => l.LayerName));
        }
    }
}
