using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrawTools;
using DrawToolsWindows;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// The DrawTools tests share one main window and run alone: Mono's drawing library is not safe
    /// for windows on several threads at once, and UndoRedoManager is one for the whole program.
    /// </summary>
    [CollectionDefinition("DrawTools", DisableParallelization = true)]
    public class DrawToolsCollection : ICollectionFixture<MainWindow>
    {
    }

    /// <summary>
    /// The main program as Program.Main starts it (platform, MainFormWindows, its message loop) on
    /// a thread of its own. Each modal window it opens (a dialog, a message box) is noted and
    /// closed with Cancel (or the given Answer), as a user would, so no run waits on a dialog; the
    /// licence terms are accepted, and a start that ends the demonstration and closes is followed
    /// by a second start, as the program's message asks. The licence checks stay as they are.
    /// </summary>
    public sealed class MainWindow : IDisposable
    {
        private readonly Tests.Settings.RegistryBackup registry = new Tests.Settings.RegistryBackup();
        private readonly ManualResetEvent loaded = new ManualResetEvent(false);
        private Thread thread;
        private MainFormWindows form;
        private Exception startError;
        private volatile bool closing;
        private volatile bool stopped;
        private readonly Thread closer;
        private readonly HashSet<Form> noted = new HashSet<Form>();

        /// <summary>The modal windows closed so far: "type: caption: text".</summary>
        public readonly List<string> Dialogs = new List<string>();

        /// <summary>How the next modal windows are closed (Cancel unless a test says otherwise).</summary>
        public DialogResult Answer = DialogResult.Cancel;

        public DrawAreaControl DrawArea { get; private set; }
        public MainFormCommandManager CommandMng { get; private set; }

        public MainWindow()
        {
            // The modal windows are watched from a thread of their own: a window timer would only
            // tick on the thread that made it.
            closer = new Thread(() =>
            {
                while (!stopped)
                {
                    try
                    {
                        CloseModalWindows();
                    }
                    catch (InvalidOperationException)
                    {
                        // The list of windows changed while it was read; the next pass reads it again.
                    }
                    Thread.Sleep(100);
                }
            });
            closer.IsBackground = true;
            closer.Start();
            // On a new machine the first start ends the demonstration and closes the program
            // ("it starts with the school menu next time"); the user starts it again.
            for (int start = 1; ; start++)
            {
                if (Start())
                    break;
                if (start == 2)
                    throw new InvalidOperationException("the main window did not stay open; dialogs: " + string.Join(" | ", Dialogs), startError);
                // The user's next start is a new process; this one keeps the program's static
                // state, so the idle pass lock the closing window left held is let go.
                global::DrawTools.App.AppManager.LockSetState(false);
            }
        }

        /// <summary>Starts the program and waits until its window is up and its start-up messages are answered.</summary>
        private bool Start()
        {
            loaded.Reset();
            startError = null;
            form = null;
            thread = new Thread(UiThread);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            if (!loaded.WaitOne(TimeSpan.FromMinutes(2)))
                throw new TimeoutException("the main window did not load; dialogs: " + string.Join(" | ", Dialogs));
            if (startError != null || form == null || form.IsDisposed)
            {
                thread.Join(TimeSpan.FromSeconds(30));
                return false;
            }
            // The start-up messages come from the idle handler once the window is up.
            try
            {
                Settle(3000);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                startError = ex;
                thread.Join(TimeSpan.FromSeconds(30));
                return false;
            }
        }

        private void UiThread()
        {
            try
            {
                global::Base.Platform.SetPlatform(new global::Base.PlatformWin());
                global::DrawTools.App.ProgramException.startupTime = DateTime.Now;
                Application.ThreadException += (s, e) => global::DrawTools.App.ProgramException.UnhandledException(e.Exception, false);
                CopyProfilesTemplate();

                form = new MainFormWindows(new string[0]);
                form.Load += (s, e) =>
                {
                    // MainFormBase's own Load handler has run by now.
                    DrawArea = (DrawAreaControl)Field("drawArea");
                    CommandMng = (MainFormCommandManager)Field("CommandMng");
                    form.BeginInvoke(new Action(() => loaded.Set()));
                };
                Application.Run(form);
            }
            catch (Exception ex)
            {
                startError = ex;
            }
            loaded.Set();
        }

        /// <summary>
        /// On its first start the program copies the profiles template that ships beside it into
        /// the user's folder (Utility.GetConfigFileName). Its folder is the test runner's here, so
        /// the template beside DrawTools.exe is copied the same way.
        /// </summary>
        private static void CopyProfilesTemplate()
        {
            string config = global::DrawTools.Utility.GetConfigFileName(new global::CommonSettings.CurrentSettings(), false, "valronia");
            if (!File.Exists(config))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(config));
                File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(MainFormWindows).Assembly.CodeBase).LocalPath), "valronia.config.xml"), config);
            }
        }

        private object Field(string name)
        {
            return typeof(MainFormBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Notes and closes every modal window, also those the program's message pump thread opens
        /// (a tip, a message); each is closed on its own thread.
        /// </summary>
        private void CloseModalWindows()
        {
            lock (noted)
            {
                noted.RemoveWhere(f => f.IsDisposed || !f.Visible);
            }
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                bool isNew;
                lock (noted)
                {
                    isNew = f.Modal && f.Visible && noted.Add(f);
                }
                if (isNew && f.IsHandleCreated)
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    lock (Dialogs)
                        Dialogs.Add(f.GetType().Name + ": " + f.Text + (text != null ? ": " + text.GetValue(f) : ""));
                    // The licence terms are accepted (its Accept button answers No), the job is not
                    // saved on closing; all else is answered as Answer says.
                    DialogResult result = f.GetType().Name == "FrmAcceptLicence" || closing ? DialogResult.No : Answer;
                    try
                    {
                        f.BeginInvoke(new Action(() => f.DialogResult = result));
                    }
                    catch (InvalidOperationException)
                    {
                        // The window went while it was being answered.
                    }
                }
            }
        }

        /// <summary>
        /// Runs the action on the window's thread, then lets the window work through what it
        /// posted (redraws, timers, follow-up commands) for the given time.
        /// </summary>
        public void Run(Action action, int settleMs = 300)
        {
            Exception error = null;
            form.Invoke(new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }));
            Settle(settleMs);
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
        }

        public T Run<T>(Func<T> func, int settleMs = 300)
        {
            T result = default(T);
            Run(() => { result = func(); }, settleMs);
            return result;
        }

        public void Settle(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                form.Invoke(new Action(Application.DoEvents));
                Thread.Sleep(20);
            }
        }

        /// <summary>A menu command, as MainFormBase.SendCommand hands it to the router.</summary>
        public void Command(string name)
        {
            Run(() => CommandMng.ExecuteCommand(name));
        }

        /// <summary>A mouse click on the drawing at the given east and north.</summary>
        public void Click(double east, double north)
        {
            Run(() =>
            {
                global::JaltaRa.PointI p = DrawArea.DcmMng.WorldToScreen(new global::JaltaRa.PointD(east, north));
                DrawArea.DrawArea_OnMouseMove(DrawArea, new global::Base.Drawing.MouseEventArgs(global::Base.Drawing.MouseButtons.None, 0, p.X, p.Y, 0), false);
                DrawArea.DrawArea_OnMouseDown(DrawArea, new global::Base.Drawing.MouseEventArgs(global::Base.Drawing.MouseButtons.Left, 1, p.X, p.Y, 0));
                DrawArea.DrawArea_OnMouseUp(DrawArea, new global::Base.Drawing.MouseEventArgs(global::Base.Drawing.MouseButtons.Left, 1, p.X, p.Y, 0));
            }, 600);
        }

        /// <summary>File > New; the open job is not saved.</summary>
        public void NewJob()
        {
            Answer = DialogResult.No;
            try
            {
                Command("File.New");
            }
            finally
            {
                Answer = DialogResult.Cancel;
            }
        }

        /// <summary>The input form of the active tool.</summary>
        public MCModalForm InputForm
        {
            get
            {
                // A tool may open its form after the command returns: wait for it a while.
                MCModalForm input = null;
                for (int i = 0; i < 50 && input == null; i++)
                {
                    input = Run(() => (MCModalForm)((ToolObject)DrawArea.ToolGetActive()).InputForm, i == 0 ? 0 : 100);
                }
                if (input == null)
                    throw new InvalidOperationException(Run(() => DrawArea.ToolGetActive().GetType().Name, 0) + " shows no form; dialogs: " + string.Join(" | ", DialogsSince(Math.Max(0, Dialogs.Count - 5))));
                return input;
            }
        }

        /// <summary>
        /// Types the values into the fields of the active tool's form (null leaves a field, "Y"/"N"
        /// tick a box) and presses Store.
        /// </summary>
        public void Store(params string[] fields)
        {
            MCModalForm form = InputForm;
            Run(() =>
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    Control control = form.GetCurrentControl(i + 1);
                    if (fields[i] == null)
                        continue;
                    if (control is CheckBox)
                        ((CheckBox)control).Checked = fields[i] == "Y";
                    else
                        control.Text = fields[i];
                }
                form.Store();
            });
        }

        /// <summary>The texts in the fields of the active tool's form.</summary>
        public string[] FormFields()
        {
            MCModalForm form = InputForm;
            return Run(() => Enumerable.Range(1, form.ControlCountEdit).Select(i => form.GetCurrentControl(i) == null ? null : form.GetCurrentControl(i).Text).ToArray(), 0);
        }

        /// <summary>The points of the job: number, east, north.</summary>
        public SortedDictionary<uint, Tuple<double, double>> Points()
        {
            return Run(() =>
            {
                SortedDictionary<uint, Tuple<double, double>> points = new SortedDictionary<uint, Tuple<double, double>>();
                foreach (uint no in DrawArea.mcd.MCpointlist.Keys)
                {
                    global::File_MCD.MCfilept p = DrawArea.mcd.GetFilePoint(no);
                    if (p != null && p.IsValid())
                        points[no] = Tuple.Create(p.east, p.north);
                }
                return points;
            }, 0);
        }

        /// <summary>The lines of the job as "from-to".</summary>
        public string[] Lines()
        {
            return Run(() => DrawArea.LayerMng.GetAllLineEntities().Cast<Entity>().Where(e => e is DrawLine && !e.Deleted)
                .Select(e => e.GetPointNo(0) + "-" + e.GetPointNo(1)).OrderBy(l => l).ToArray(), 0);
        }

        /// <summary>The dialogs closed since the count was taken.</summary>
        public string[] DialogsSince(int count)
        {
            lock (Dialogs)
                return Dialogs.Skip(count).ToArray();
        }

        public void Dispose()
        {
            try
            {
                closing = true;
                // A close asked for while a start-up message is open is not carried out, so it is
                // asked for again until the window is gone.
                for (int i = 0; i < 30 && thread.IsAlive; i++)
                {
                    try
                    {
                        form.BeginInvoke(new Action(form.Close));
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    thread.Join(2000);
                }
                // A message the pump thread opened while the window closed would keep the run
                // from ending.
                for (int i = 0; i < 10 && Application.OpenForms.Count > 0; i++)
                    Thread.Sleep(500);
                stopped = true;
            }
            finally
            {
                registry.Dispose();
            }
        }
    }
}
