using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DrawToolsWindows;
using Xunit;

namespace Tests.Windows
{
    /// <summary>
    /// The main program's start as Program.Main makes it: the platform set, MainFormWindows
    /// created and run, its licence checks in force. Every modal window the start opens is
    /// answered as a new user answers it: the licence terms are accepted for education, tips are
    /// closed, "visit the web site" and "open read only" are declined, messages are confirmed.
    /// </summary>
    [Collection("Registry")]
    public class MainWindowStartTests
    {
        [Fact]
        public void MainWindowStartsWithItsMenu()
        {
            List<string> dialogs = new List<string>();
            string[] menu = null;
            Exception error = null;
            MainFormWindows form = null;
            bool closeSent = false;

            using (new Tests.Settings.RegistryBackup())
            {
                Thread ui = new Thread(() =>
                {
                    try
                    {
                        global::Base.Platform.SetPlatform(new global::Base.PlatformWin());
                        form = new MainFormWindows(new string[0]);
                        System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 200 };
                        user.Tick += (s, e) =>
                        {
                            Form[] modal = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray();
                            foreach (Form f in modal)
                            {
                                dialogs.Add(f.GetType().Name + ": " + f.Text);
                                Answer(f);
                            }
                            // The menu is loaded and the window shown before the first tip or
                            // licence message of the load's final step.
                            if (menu == null && form.Visible && form.MainMenuStrip != null && form.MainMenuStrip.Items.Count > 0)
                            {
                                menu = form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                            }
                            // Closed once it has come up and asks nothing more (an expired demo
                            // closes itself after its message).
                            if (menu != null && modal.Length == 0 && !closeSent)
                            {
                                closeSent = true;
                                form.Close();
                            }
                        };
                        user.Start();
                        Application.Run(form);
                        user.Stop();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.IsBackground = true;
                ui.Start();
                bool ended = ui.Join(TimeSpan.FromMinutes(2));
                if (!ended && form != null && form.IsHandleCreated)
                {
                    form.BeginInvoke(new Action(form.Close));
                }
                Assert.True(ended, "the main window did not close; dialogs: " + string.Join(" | ", dialogs));
            }

            Assert.Null(error);
            Assert.True(menu != null, "the main window showed no menu; dialogs: " + string.Join(" | ", dialogs));
            Assert.Equal(new[] { "File", "Edit", "View", "Layer", "Draw", "Arc", "Text", "Change", "Annotate", "Erase",
                                 "Query", "Snap", "Terrain", "Tools", "Help" }, menu);
        }

        /// <summary>
        /// Clicks the button a new user takes: the licence's education choice, a dialog's own OK
        /// (buttonStore), a message box's No, else its OK.
        /// </summary>
        private static void Answer(Form f)
        {
            Button[] buttons = AllControls(f).OfType<Button>().ToArray();
            Button pick = buttons.FirstOrDefault(b => b.Name == "buttonEducation")
                ?? buttons.FirstOrDefault(b => b.Name == "buttonStore")
                ?? buttons.FirstOrDefault(b => b.Text == "No")
                ?? buttons.FirstOrDefault(b => b.Text == "OK");
            if (pick != null)
            {
                pick.PerformClick();
            }
            else
            {
                f.DialogResult = DialogResult.Cancel;
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c))
                {
                    yield return child;
                }
            }
        }
    }
}
