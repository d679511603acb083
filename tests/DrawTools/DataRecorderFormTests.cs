using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonSettings.Files;
using ControlBase;
using DrawTools;
using DrawToolsWindows;
using ResourcesBase;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// Tools > Data Recorder: the instrument model kept from one opening to the next, the
    /// captions of its tables and the codes of a group.
    /// </summary>
    [Collection("DrawTools")]
    public class DataRecorderFormTests
    {
        private readonly MainWindow main;

        public DataRecorderFormTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        private static Control Find(Control form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Sokkia (standard) chosen on the Settings page and kept with OK is the model shown when
        /// the data recorder opens again, not the instrument's first model.
        /// </summary>
        [Fact]
        public void ModelKeptWithOkIsShownWhenTheFormOpensAgain()
        {
            main.Command("Tools.DataRecorder");
            MCModalForm form = main.InputForm;
            try
            {
                main.Run(() =>
                {
                    ((TabControl)Find(form, "tabControl1")).SelectedTab = (TabPage)Find(form, "tabPageSettings");
                    ComboBox instrument = (ComboBox)Find(form, "cmbInstrument");
                    instrument.SelectedItem = instrument.Items.Cast<ListEntityBase>().Single(item => item.ShortName == "Sokkia");
                });
                main.Run(() =>
                {
                    ComboBox model = (ComboBox)Find(form, "cmbInstrumentModel");
                    model.SelectedItem = model.Items.Cast<ListEntityBase>().Single(item => item.ShortName == "Sokkia (standard)");
                    ((Button)Find(form, "buttonStore")).PerformClick();
                });
                main.Run(() => main.DrawArea.ToolCancel());

                main.Command("Tools.DataRecorder");
                form = main.InputForm;
                Assert.Equal("Sokkia (standard)", main.Run(() => Find(form, "cmbInstrumentModel").Text, 0));
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }

        /// <summary>
        /// The Setout and Codes tables, built while the form shows the Station page, show their
        /// captions and no key column once their pages are opened.
        /// </summary>
        [Fact]
        public void TablesShowTheirCaptionsOnTheirPages()
        {
            main.Command("Tools.DataRecorder");
            MCModalForm form = main.InputForm;
            try
            {
                Func<string, string[]> headers = page => main.Run(() =>
                {
                    ((TabControl)Find(form, "tabControl1")).SelectedTab = (TabPage)Find(form, page);
                    Application.DoEvents();
                    return ((DataGridView)Find(form, page).Controls.Find("dataGridView1", true)[0]).Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToArray();
                });
                Assert.Equal(new[] { "Point", "Bearing", "Distance", "Code", "Layer", "Notes" }, headers("tabPageSetout"));
                Assert.Equal(new[] { "Name", "Contents" }, headers("tabPageCodes"));
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }

        /// <summary>The Codes page shows the codes of the group chosen in its list: BOUNDARY holds two.</summary>
        [Fact]
        public void CodesPageShowsTheCodesOfTheChosenGroup()
        {
            main.Command("Tools.DataRecorder");
            MCModalForm form = main.InputForm;
            try
            {
                int rows = main.Run(() =>
                {
                    ((TabControl)Find(form, "tabControl1")).SelectedTab = (TabPage)Find(form, "tabPageCodes");
                    Application.DoEvents();
                    ListBox groups = (ListBox)Find(form, "DtrCod_listBoxA10");
                    groups.SelectedItem = groups.Items.Cast<ListEntityBase>().Single(item => item.ShortName == "BOUNDARY");
                    Application.DoEvents();
                    return ((DataGridView)Find(form, "tabPageCodes").Controls.Find("dataGridView1", true)[0]).Rows.Count;
                });
                Assert.Equal(2, rows);
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }

        /// <summary>Choosing BOUNDARY on the Codes page selects the first of its codes.</summary>
        [Fact]
        public void ChoosingAGroupSelectsItsFirstCode()
        {
            main.Command("Tools.DataRecorder");
            MCModalForm form = main.InputForm;
            try
            {
                int[] selected = main.Run(() =>
                {
                    ((TabControl)Find(form, "tabControl1")).SelectedTab = (TabPage)Find(form, "tabPageCodes");
                    Application.DoEvents();
                    ListBox groups = (ListBox)Find(form, "DtrCod_listBoxA10");
                    groups.SelectedItem = groups.Items.Cast<ListEntityBase>().Single(item => item.ShortName == "BOUNDARY");
                    Application.DoEvents();
                    return ((DataGridView)Find(form, "tabPageCodes").Controls.Find("dataGridView1", true)[0]).SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).ToArray();
                });
                Assert.Equal(new[] { 0 }, selected);
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }

        /// <summary>
        /// A station that is not in the job, set up on the Station page, marks the Station box with
        /// the message alone: the data recorder's boxes have no field name to put before it.
        /// </summary>
        [Fact]
        public void ErrorTipOfAStationNotFoundIsTheMessageAlone()
        {
            main.Command("Tools.DataRecorder");
            MCModalForm form = main.InputForm;
            try
            {
                main.Run(() =>
                {
                    Find(form, "DtrSta_textBoxA10").Text = "999";
                    ((Button)Find(form, "DtrSta_buttonSetUp")).PerformClick();
                }, 1000);
                ErrorProvider marks = (ErrorProvider)typeof(MCModalForm).GetField("errorProvider1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.Equal(PDN_Resources.GetString("mc.Error.PointNotFound"), main.Run(() => marks.GetError(Find(form, "DtrSta_textBoxA10")), 0));
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }

        /// <summary>
        /// The Codes page shows the codes of the group selected in its list when it is first
        /// shown and again after Reload, not an empty table under the selected group.
        /// </summary>
        [Fact]
        public void CodesPageShowsTheSelectedGroupsCodesWhenShownAndAfterReload()
        {
            main.Command("Tools.DataRecorder");
            MCModalForm form = main.InputForm;
            try
            {
                Func<Action, string> shown = action => main.Run(() =>
                {
                    action();
                    Application.DoEvents();
                    ListBox groups = (ListBox)Find(form, "DtrCod_listBoxA10");
                    return ((ListEntityBase)groups.SelectedItem).ShortName + ": " + ((DataGridView)Find(form, "tabPageCodes").Controls.Find("dataGridView1", true)[0]).Rows.Count;
                });
                string first = shown(() => ((TabControl)Find(form, "tabControl1")).SelectedTab = (TabPage)Find(form, "tabPageCodes"));
                Assert.Matches(": [1-9]", first);
                Assert.Equal(first, shown(() => ((Button)Find(form, "DtrCod_buttonB50")).PerformClick()));
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }

        /// <summary>
        /// Every control on each page of the form lies whole inside the controls that hold it, at
        /// the size the form opens with and enlarged: none is cut off or pushed past its page.
        /// </summary>
        [Fact]
        public void PageControlsLieWithinTheirPages()
        {
            main.Command("Tools.DataRecorder");
            MCModalForm form = main.InputForm;
            try
            {
                string[] outside = main.Run(() =>
                {
                    TabControl tabs = (TabControl)Find(form, "tabControl1");
                    Func<Control, IEnumerable<Control>> all = null;
                    all = c => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(all(k)));
                    List<string> found = new List<string>();
                    foreach (TabPage page in tabs.TabPages)
                    {
                        tabs.SelectedTab = page;
                        // The form keeps a size for each page: it is set once the page is shown.
                        foreach (System.Drawing.Size size in new[] { form.Size, new System.Drawing.Size(1100, 800) })
                        {
                            form.Size = size;
                            Application.DoEvents();
                            foreach (Control c in all(page).Where(c => c.Visible && c.Controls.Count == 0))
                            {
                                found.AddRange(c.Parent.Controls.Cast<Control>().Where(k => k != c && k.Visible && !(k is Label) && !(c is Label) && k.Bounds.IntersectsWith(c.Bounds))
                                    .Select(k => size + " " + page.Text + ": " + c.Name + " over " + k.Name));
                                System.Drawing.Rectangle r = c.Bounds;
                                for (Control p = c.Parent; p != page.Parent; r.Offset(p.Location), p = p.Parent)
                                {
                                    if (!p.ClientRectangle.Contains(r))
                                        found.Add(size + " " + page.Text + ": " + c.Name + " " + c.Bounds + " outside " + p.Name);
                                }
                            }
                        }
                    }
                    return found.Distinct().ToArray();
                });
                Assert.True(outside.Length == 0, string.Join("\n", outside));
            }
            finally
            {
                main.Run(() => main.DrawArea.ToolCancel());
            }
        }

        /// <summary>
        /// With the Sokkia stand-in on COM5, a station on point 1 and backsight 2 and two
        /// observations stored as 3 and 4, File > Save stores no point and hands the focus back
        /// to the recorder without an input error: the form still changes pages and the next
        /// observation is stored as 5.
        /// </summary>
        [Fact]
        public void SaveAfterObservationsStoresNoPoint()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            using (SokkiaStandIn standIn = new SokkiaStandIn())
            try
            {
                main.Command("Draw.Point");
                main.Store("1", "1000", "2000", "", "N", "");
                main.Store("2", "1100", "2100", "", "N", "");
                main.Run(() => main.DrawArea.ToolCancel());
                Assert.True(main.Run(() => main.DrawArea.DocMng.SaveDocumentWorker(SaveType.SaveAs, Path.Combine(folder, "job.mcd"))));

                main.Command("Tools.DataRecorder");
                MCModalForm form = main.InputForm;
                ToolDataRecorder recorder = main.Run(() => (ToolDataRecorder)main.DrawArea.ToolGetActive(), 0);
                Action<string, string> pick = (combo, name) => main.Run(() =>
                {
                    ComboBox box = (ComboBox)Find(form, combo);
                    box.SelectedItem = box.Items.Cast<ListEntityBase>().Single(item => item.ShortName == name);
                });
                pick("cmbInstrument", "Sokkia");
                pick("cmbInstrumentModel", "Sokkia (standard)");
                main.Run(() =>
                {
                    ((ComboBox)Find(form, "cmbPortName")).SelectedItem = "COM5";
                    Find(form, "DtrSta_textBoxA10").Text = "1";
                    Find(form, "DtrSta_textBoxA20").Text = "2";
                    Find(form, "DtrSta_textBoxA30").Text = "1.5";
                });
                // The instrument work ("20") and its end ("30") run in turn on the window's thread.
                Action<string, string> step = (button, pointing) =>
                {
                    standIn.Aim(pointing);
                    main.Run(() => ((Button)Find(form, button)).PerformClick());
                    main.Run(() => recorder.PerformCommand(main.DrawArea, button + "20", null));
                    main.Run(() => recorder.PerformCommand(main.DrawArea, button + "30", null));
                    standIn.Next();
                };
                main.Answer = DialogResult.Yes;
                step("DtrSta_buttonSetUp", "200 90 10");
                main.Answer = DialogResult.Cancel;
                TabControl tabs = (TabControl)Find(form, "tabControl1");
                main.Run(() => tabs.SelectedTab = (TabPage)Find(form, "tabPageObservation"));
                step("DtrObs_buttonObserve", "290 88.5 25");
                step("DtrObs_buttonObserve", "300 88.5 20");
                Assert.Equal(new uint[] { 1, 2, 3, 4 }, main.Points().Keys.ToArray());

                main.Run(() => main.DrawArea.CommandSave());
                Assert.Equal(new uint[] { 1, 2, 3, 4 }, main.Points().Keys.ToArray());
                Assert.Equal("tabPageCodes", main.Run(() => { tabs.SelectedTab = (TabPage)Find(form, "tabPageCodes"); return tabs.SelectedTab.Name; }));
                main.Run(() => tabs.SelectedTab = (TabPage)Find(form, "tabPageObservation"));
                step("DtrObs_buttonObserve", "310 88.5 15");
                Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, main.Points().Keys.ToArray());
                // The Setout page's empty Point field clears the number the recorder keeps from its
                // last point, so the next job's first observation takes the first free number.
                main.Run(() => tabs.SelectedTab = (TabPage)Find(form, "tabPageSetout"));
            }
            finally
            {
                main.Answer = DialogResult.Cancel;
                main.Run(() => main.DrawArea.ToolCancel());
                Directory.Delete(folder, true);
            }
        }
    }
}
