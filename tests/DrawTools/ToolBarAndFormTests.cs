using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonSettings.Files;
using ControlBase;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Tools > Tool Bars and the forms of the Tools and File menus that hand their tools what the
    /// tools read.
    /// </summary>
    [Collection("DrawTools")]
    public class ToolBarAndFormTests
    {
        private readonly MainWindow main;

        public ToolBarAndFormTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>
        /// Starts the job that shows the named dialog and, once it is up, does the user's steps
        /// on it; the test window leaves it open meanwhile (its answer None closes nothing) and it
        /// is cancelled afterwards if still open.
        /// </summary>
        private void WithDialog(string form, Action start, Action<Form> steps)
        {
            Form dialog = null;
            main.Answer = DialogResult.None;
            try
            {
                ((Control)main.DrawArea.Owner).BeginInvoke(start);
                for (int i = 0; i < 50 && dialog == null; i++)
                    dialog = main.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == form), 100);
                Assert.True(dialog != null, "no " + form + " was shown");
                steps(dialog);
            }
            finally
            {
                main.Answer = DialogResult.Cancel;
                if (dialog != null)
                    main.Run(() =>
                    {
                        if (dialog.Visible)
                            dialog.DialogResult = DialogResult.Cancel;
                    });
            }
        }

        private static Control Field(Form dialog, string name)
        {
            return dialog.Controls.Find(name, true)[0];
        }

        /// <summary>Picks the unit option with the given label, as the user does.</summary>
        private static void Pick(Form dialog, string label)
        {
            Control option = All(dialog).First(c => c is RadioButton && c.Text == label);
            ((RadioButton)option).Checked = true;
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static void Click(Form dialog, string button)
        {
            ((Button)Field(dialog, button)).PerformClick();
        }

        /// <summary>Each user tool bar, and whether it lies inside the tool bar panel.</summary>
        private string[] Bars(ToolStripContainer container)
        {
            return main.Run(() => container.TopToolStripPanel.Controls.OfType<ToolStrip>().Select(s => s.Name
                + (container.TopToolStripPanel.ClientRectangle.Contains(s.Bounds) ? " inside" : " outside at " + s.Bounds)).OrderBy(n => n).ToArray(), 0);
        }

        /// <summary>
        /// A tool bar made in Tools > Tool Bars (the form hands its list to LoadToolBar) lies inside
        /// the tool bar panel, and the panel stays at the top of the drawing, as wide as the drawing
        /// and as high as its bars, when the window grows.
        /// </summary>
        [Fact]
        public void NewToolBarIsInsideThePanelAlsoAfterTheWindowGrows()
        {
            MainFormWindows form = (MainFormWindows)main.DrawArea.Owner;
            ToolStripContainer container = (ToolStripContainer)typeof(MainFormWindows)
                .GetField("toolStripContainerUserToolBars", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            ArrayList tools = new ArrayList { new ListEntityBase(2, "Tools.Tools.FieldCodeSettings", "Field Code Settings...") };

            main.Run(() => form.LoadToolBar("AddToolBar", "", "Test Tools", true, true, tools), 1000);
            Assert.Equal(new[] { "Standard Tools inside", "Test Tools inside" }, Bars(container));

            Size size = main.Run(() => form.Size, 0);
            main.Run(() => form.Size = new Size(size.Width + 300, size.Height + 200), 1000);
            Assert.Equal(main.Run(() => new Rectangle(main.DrawArea.GetLocation().X, main.DrawArea.GetLocation().Y, main.DrawArea.GetDeviceViewSize().Width, container.TopToolStripPanel.Height), 0),
                main.Run(() => container.Bounds, 0));
            Assert.Equal(new[] { "Standard Tools inside", "Test Tools inside" }, Bars(container));
            main.Run(() =>
            {
                form.LoadToolBar("UpdateToolBar", "Test Tools", "Test Tools", true, true, null);
                form.Size = size;
            });
        }
    
        /// <summary>
        /// A tool bar with a separator keeps it as a separator, not a blank button, when the bar
        /// is rebuilt from its strip (as the image and text toggles of its menu do).
        /// </summary>
        [Fact]
        public void ToolBarSeparatorStaysASeparatorWhenTheBarIsRebuilt()
        {
            MainFormWindows form = (MainFormWindows)main.DrawArea.Owner;
            ToolStripContainer container = (ToolStripContainer)typeof(MainFormWindows)
                .GetField("toolStripContainerUserToolBars", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            ArrayList tools = new ArrayList { new ListEntityBase(0, "Tools.Tools.FieldCodeSettings", "Field Code Settings..."),
                new ListEntityBase(1, "Separator", ""), new ListEntityBase(2, "View.View.Redraw", "Redraw") };
            main.Run(() => form.LoadToolBar("AddToolBar", "", "Test Tools", true, true, tools), 1000);
            try
            {
                main.Run(() => form.ToolBarCustomMng.UpdateToolBarButton(form, "Test Tools"));

                Assert.Equal(new[] { "ToolStripButton", "ToolStripSeparator", "ToolStripButton" }, main.Run(() => container.TopToolStripPanel.Controls.OfType<ToolStrip>()
                    .Single(s => s.Name == "Test Tools").Items.Cast<ToolStripItem>().Select(i => i.GetType().Name).ToArray(), 0));
            }
            finally
            {
                main.Run(() => form.LoadToolBar("UpdateToolBar", "Test Tools", "Test Tools", true, true, null));
            }
        }

        /// <summary>
        /// File > Export of a symbol in US feet: the Save Symbol form offers the units ToolModal
        /// reads, so the radius of 2 is written in US feet (0.08333 a unit), not in metres (0.001).
        /// </summary>
        [Fact]
        public void SymbolIsSavedInTheUnitPicked()
        {
            main.Command("Draw.Point");
            main.Store("1", "0", "0", "", "N", "");
            main.Run(() => main.DrawArea.ToolCancel());
            string metre = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sym");
            string usFoot = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sym");
            try
            {
                foreach (string file in new[] { metre, usFoot })
                {
                    WithDialog("FrmSaveSymbol", () => main.DrawArea.CommandExport("sym", file), dialog => main.Run(() =>
                    {
                        Field(dialog, "textRadius").Text = "2";
                        Pick(dialog, file == metre ? "Metre" : "US Foot");
                        Click(dialog, "buttonStore");
                    }));
                }

                Assert.Equal("0.0020000", File.ReadAllLines(metre)[2].Trim());
                Assert.Equal("0.1666600", File.ReadAllLines(usFoot)[2].Trim());
            }
            finally
            {
                File.Delete(metre);
                File.Delete(usFoot);
            }
        }

        /// <summary>
        /// File > Recent Files pages the jobs of the data folder: five to a page and then the rest,
        /// and with Show Backups the backups as well.
        /// </summary>
        [Fact]
        public void JobPreviewPagesTheDataFolderWithAndWithoutBackups()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var general = main.DrawArea.GetApp().PgmSet.GetGeneralSettings;
            string dataFiles = general.DataFiles;
            try
            {
                main.Command("Draw.Point");
                main.Store("1", "1000", "2000", "", "N", "");
                main.Run(() => main.DrawArea.ToolCancel());
                for (int job = 1; job <= 7; job++)
                    Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, Path.Combine(folder, "job" + job + ".mcd"))));
                File.Copy(Path.Combine(folder, "job1.mcd"), Path.Combine(folder, "job1(1).MCD$"));
                File.Copy(Path.Combine(folder, "job2.mcd"), Path.Combine(folder, "job2(1).MCD$"));
                main.NewJob();
                general.DataFiles = folder;
                var pages = new System.Collections.Generic.List<string[]>();
                Func<Form, string[]> listed = dialog => All(dialog).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

                WithDialog("FrmFilePreview", () => main.CommandMng.ExecuteCommand("File.RecentFiles"), dialog =>
                {
                    main.Run(() => ((ComboBox)Field(dialog, "comboPageSize")).SelectedIndex = 0);
                    main.Run(() => Click(dialog, "buttonData"), 1000);
                    pages.Add(main.Run(() => listed(dialog), 0));
                    main.Run(() => Click(dialog, "buttonNext"), 1000);
                    pages.Add(main.Run(() => listed(dialog), 0));
                });
                WithDialog("FrmFilePreview", () => main.CommandMng.ExecuteCommand("File.RecentFiles"), dialog =>
                {
                    main.Run(() => ((CheckBox)Field(dialog, "checkShowBackups")).Checked = true);
                    main.Run(() => ((ComboBox)Field(dialog, "comboPageSize")).SelectedIndex = 3);
                    main.Run(() => Click(dialog, "buttonData"), 1000);
                    pages.Add(main.Run(() => listed(dialog), 0));
                });

                Assert.Equal(new[] { 5, 2, 9 }, pages.Select(p => p.Length));
                Assert.Empty(pages[0].Concat(pages[1]).Where(f => f.EndsWith("$")));
                Assert.Equal(2, pages[2].Count(f => f.EndsWith("$")));
            }
            finally
            {
                general.DataFiles = dataFiles;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Tools > Field Code Settings with 15 codes (1 to 10 are allowed) is refused: the dialog
        /// stays open and the setting is kept; 5 is then stored and the dialog goes.
        /// </summary>
        [Fact]
        public void OutOfRangeCodeSettingIsRefused()
        {
            var field = main.DrawArea.GetApp().PgmSet.GetFieldSettings;
            string before = field.GetCodeSettings()[1];
            var seen = new System.Collections.Generic.List<string>();

            WithDialog("FrmCodeSettings", () => main.CommandMng.ExecuteCommand("Tools.FieldCodeSettings"), dialog =>
            {
                main.Run(() => Field(dialog, "textNumber").Text = "15");
                main.Run(() => Click(dialog, "buttonStore"));
                seen.Add(main.Run(() => dialog.Visible + " " + field.GetCodeSettings()[1], 0));
                main.Run(() => Field(dialog, "textNumber").Text = "5");
                main.Run(() => Click(dialog, "buttonStore"));
                seen.Add(main.Run(() => dialog.Visible + " " + field.GetCodeSettings()[1], 0));
            });

            Assert.Equal(new[] { "True " + before, "False 5" }, seen);
        }
    }
}
