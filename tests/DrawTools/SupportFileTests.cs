using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ControlBase;
using DrawTools;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// The support files that ship beside the program (code file, symbols, annotation settings),
    /// the texts of the forms the user sees, and the data recorder with a Sokkia instrument.
    /// </summary>
    [Collection("DrawTools")]
    public class SupportFileTests : IDisposable
    {
        private readonly MainWindow main;
        private readonly string support = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string supportBefore;

        /// <summary>
        /// The shipped files, as the build puts them beside DrawTools.exe, are copied to a support
        /// folder of the user's, where the program looks before its own folder.
        /// </summary>
        public SupportFileTests(MainWindow main)
        {
            this.main = main;
            string program = Path.GetDirectoryName(new Uri(typeof(MainFormWindows).Assembly.CodeBase).LocalPath);
            Directory.CreateDirectory(support);
            foreach (string name in new[] { "valronia.cod", "TREE.sym", "PEG.sym", "POST.sym", "DASHED.lin", "annotate.ini" })
                File.Copy(Path.Combine(program, name), Path.Combine(support, name));
            supportBefore = main.Run(() => main.DrawArea.GetApp().PgmSet.GetGeneralSettings.SupportPath, 0);
            main.Run(() => main.DrawArea.GetApp().PgmSet.GetGeneralSettings.SupportPath = support, 0);
            // Symbols read from an earlier folder are forgotten, as at the program's start.
            main.Run(() => main.DrawArea.SymMng.Clear(), 0);
            main.NewJob();
        }

        public void Dispose()
        {
            main.Run(() => main.DrawArea.GetApp().PgmSet.GetGeneralSettings.SupportPath = supportBefore, 0);
            Directory.Delete(support, true);
        }

        /// <summary>
        /// Draw > Point with code TREE: the code file puts it on layer TREES and the point takes
        /// the TREE symbol (a cross in a circle) that View > Symbols draws.
        /// </summary>
        [Fact]
        public void PointCodeTakesItsLayerAndSymbolFromTheShippedFiles()
        {
            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "TREE");
            main.Run(() => main.DrawArea.ToolCancel());

            main.Run(() =>
            {
                Assert.Equal("TREES", ListCodeSelectionManager.CreateListCodeSelectionManager(main.DrawArea).GetCodeLayername("TREE"));
                int symbol = main.DrawArea.MCDMng.GetSymbolIndex(global::File_MCD.MC_Constants.SymbolType.Symbol, "TREE");
                Assert.True(symbol >= 0, "the job has no TREE symbol");
                global::File_MCD.MCsymbol tree = main.DrawArea.MCDMng.GetSymbol(symbol);
                Assert.Equal(2, tree.lines.Count);
                Assert.Equal(2, tree.arcs.Count);
            }, 0);
        }

        /// <summary>
        /// Annotate > Settings saves "Bearing Only" into the shipped settings file, and the next
        /// Annotate > Add writes the bearing without the distance.
        /// </summary>
        [Fact]
        public void AnnotationSettingsSavedAreUsedByTheNextAnnotation()
        {
            main.Run(() =>
            {
                MCModalForm form = (MCModalForm)main.DrawArea.FormFactory.CreateForm(86);
                form.SetExtraData("Load", new[] { main.DrawArea.GetMCFileName(global::File_MCD.MC_Constants.FileNameAnnotate) });
                form.Show();
                Application.DoEvents();
                ((RadioButton)form.Controls.Find("radioButtonA22", true)[0]).Checked = true;
                form.SetExtraData("SaveAnnotations", new string[0]);
                form.Close();
            });
            Assert.Contains("DrawBearingOnly=\"true\"", File.ReadAllText(Path.Combine(support, "annotate.ini")));

            main.Command("Draw.Point");
            main.Store("1", "1000", "2000", "", "N", "");
            main.Store("2", "1040", "2030", "", "N", "");
            main.Command("Draw.Line");
            main.Store("1", "2");
            main.Run(() => main.DrawArea.ToolCancel());
            main.Run(() => main.DrawArea.LayerMng.SelectObject(main.DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().First(e => e is DrawLine && !e.Deleted), true));
            main.Command("Annotate.Add");

            global::File_MCD.TextXML[] texts = main.Run(() => main.DrawArea.LayerMng.GetAnnotationText(null).Cast<global::File_MCD.TextXML>().ToArray(), 0);
            Assert.Single(texts);
            Assert.True(texts[0].IsKeyAnnotationBearing());
        }

        /// <summary>
        /// The forms of the data recorder, Plot Settings, LandXML open, Create Line, the saved
        /// settings list and its rename show their texts, not the names of their controls.
        /// </summary>
        [Theory]
        [InlineData(50, null)]
        [InlineData(64, null)]
        [InlineData(62, "LandXMLOpen")]
        [InlineData(9, null)]
        [InlineData(79, null)]
        [InlineData(23, "Rename")]
        public void FormsShowTheirTexts(int key, string subkey)
        {
            string[] raw = main.Run(() =>
            {
                MCModalForm form = (MCModalForm)main.DrawArea.FormFactory.CreateForm(key, subkey);
                if (subkey == "Rename")
                {
                    // As the saved settings list opens it to rename an item.
                    form.SetExtraData("NewFormText", new[] { "Rename.Setting" });
                    form.SetExtraData("SetFieldCount.1");
                    form.SetExtraData("SetFields", new[] { "Rename.List.Item" });
                }
                form.Show();
                Application.DoEvents();
                string[] found = Captions(form).Where(c => c.Text == c.Name || c.Text.Contains("{0}") || c.Text == "Decp")
                    .Select(c => c.Name + "=" + c.Text).ToArray();
                form.Close();
                return found;
            });
            Assert.Empty(raw);
        }

        private static Control[] Captions(Control parent)
        {
            return new[] { parent }.Concat(parent.Controls.Cast<Control>().Where(c => c.Visible).SelectMany(Captions))
                .Where(c => c is Form || c is Label || c is ButtonBase || c is GroupBox || c is TabPage).ToArray();
        }

        /// <summary>
        /// The data recorder with Sokkia (standard) chosen and the instrument stand-in on COM5:
        /// Setup Now sets the circle to the backsight bearing (45 00 00 to point 2), and an
        /// observation turned 90 right, zenith 88 30 00, slope 25 m stores point 3 at
        /// E 1000 + 25 sin 88.5 sin 135 = 1017.672, N 2000 + 25 sin 88.5 cos 135 = 1982.328.
        /// </summary>
        [Fact]
        public void SokkiaObservationIsStoredAsAPoint()
        {
            using (SokkiaStandIn standIn = new SokkiaStandIn())
            try
            {
                main.Command("Draw.Point");
                main.Store("1", "1000", "2000", "", "N", "");
                main.Store("2", "1100", "2100", "", "N", "");
                main.Run(() => main.DrawArea.ToolCancel());

                main.Command("Tools.DataRecorder");
                MCModalForm form = main.InputForm;
                ToolDataRecorder recorder = main.Run(() => (ToolDataRecorder)main.DrawArea.ToolGetActive(), 0);
                Func<string, Control> control = name => form.Controls.Find(name, true)[0];
                Action<string, string> pick = (combo, name) => main.Run(() =>
                {
                    ComboBox box = (ComboBox)control(combo);
                    box.SelectedItem = box.Items.Cast<ListEntityBase>().Single(item => item.ShortName == name);
                });
                pick("cmbInstrument", "Sokkia");
                pick("cmbInstrumentModel", "Sokkia (standard)");
                main.Run(() =>
                {
                    ((ComboBox)control("cmbPortName")).SelectedItem = "COM5";
                    control("DtrSta_textBoxA10").Text = "1";
                    control("DtrSta_textBoxA20").Text = "2";
                    control("DtrSta_textBoxA30").Text = "1.5";
                });

                // The main window runs each step's instrument work ("20") and its end ("30") on
                // its background worker; the test window's thread runs them in turn.
                standIn.Aim("200 90 10");
                main.Answer = DialogResult.Yes;
                main.Run(() => ((Button)control("DtrSta_buttonSetUp")).PerformClick());
                main.Run(() => recorder.PerformCommand(main.DrawArea, "DtrSta_buttonSetUp20", null));
                main.Run(() => recorder.PerformCommand(main.DrawArea, "DtrSta_buttonSetUp30", null));
                Assert.Equal("rx /Dc 45.0000", standIn.Next());

                standIn.Aim("290 88.5 25");
                main.Run(() => ((TabControl)control("tabControl1")).SelectedTab = (TabPage)control("tabPageObservation"));
                main.Run(() => ((Button)control("DtrObs_buttonObserve")).PerformClick());
                main.Run(() => recorder.PerformCommand(main.DrawArea, "DtrObs_buttonObserve20", null));
                main.Run(() => recorder.PerformCommand(main.DrawArea, "DtrObs_buttonObserve30", null));
                Assert.Equal("rx Ea", standIn.Next());

                Tuple<double, double> point = main.Points()[3];
                Assert.Equal(1017.672, point.Item1, 3);
                Assert.Equal(1982.328, point.Item2, 3);
            }
            finally
            {
                main.Answer = DialogResult.Cancel;
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }
    }
}
