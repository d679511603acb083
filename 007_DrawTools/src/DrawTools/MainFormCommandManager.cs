/*
 * Routes drawing commands from three sources to the drawing area, tool manager, document manager
 * and parent form: timer ticks that drain the program's message queue, send events from the
 * message manager, and post commands drained on the UI thread. Numeric messages at or above
 * EM_CUSTOM_MESSAGE_START go to the integer InternalCommand. String commands go to the
 * string-array InternalCommand, which handles tool-input words itself and passes everything else
 * to ToolBarCommand, the large name-to-action switch. AllowCommand gates both string paths: until
 * the first drawAreaRefresh clears Startup it lets everything through, and afterwards it can
 * refuse commands while the active tool's type is 1 or an undo/redo command is active. Document
 * commands open, create, merge and reload files inside UndoRedoManager lock scopes, committing any
 * open command before starting another and clearing history after a successful open or new.
 */
using System;
using System.Threading;
using Base.Drawing;
using Base.Interfaces;
using ControlBase.CaldeLin;
using CommonSettings;
using CommonSettings.Files;
using DrawTools.App;
using ResourcesBase;
using Base;
namespace DrawTools
{
    /// <summary>
    /// Holds the app, parent view, drawing area and the document, tool and post managers for its
    /// whole life; ComVisible(false) keeps the type out of COM type libraries even when the
    /// assembly is marked COM-visible.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MainFormCommandManager
    {
        /// <summary>
        /// Only stores the six collaborators; nothing is checked for null here, and no handlers are
        /// attached until StartMessagePump is called.
        /// </summary>
        public MainFormCommandManager(AppManager appIn, IViewForm mf, DrawAreaControl dac, DocManagerBase DocIn, ToolManager ToolMngIn, PostManager PostMngIn)
        {
            this.App = appIn;
            this.ParentForm = mf;
            this.drawArea = dac;
            this.DocMng = DocIn;
            this.ToolMng = ToolMngIn;
            this.PostMng = PostMngIn;
        }

        /// <summary>
        /// Send-event number that, like 0, carries a command string in its data; that string is
        /// split into an array and run through the string InternalCommand.
        /// </summary>
        private const int EM_LOAD_USER_TOOL_COMMAND = 74;
        /// <summary>
        /// EM_REDRAWALL, EM_REDRAW and EM_TBA are the numbers CommandPostReDrawAll,
        /// CommandPostReDraw and CommandPostTBA post through PostMng, tagged with the drawing
        /// area's control ID.
        /// </summary>
        private const int EM_REDRAWALL = 32870;
        private const int EM_REDRAW = 32872;
        private const int EM_TBA = 32875;
        /// <summary>
        /// timer_Elapsed watches for EM_DGS_PACKET_FLASH in each batch; a flash makes it send
        /// EM_DGS_PACKET_TEST to the form, and a batch without one ends with EM_DGS_PACKET_START
        /// instead.
        /// </summary>
        private const int EM_DGS_PACKET_FLASH = 32880;
        private const int EM_DGS_PACKET_START = 32883;
        private const int EM_DGS_PACKET_TEST = 32884;
        /// <summary>
        /// Threshold for numeric routing: any queued message, post command or send event whose
        /// number is at or above this value goes to InternalCommand(int, int). The four values
        /// below it in this list are above the threshold and arrive by that route, while the values
        /// above it in this list are under the threshold and are forwarded to the parent form when
        /// queued.
        /// </summary>
        private const int EM_CUSTOM_MESSAGE_START = 34768;
        private const int EM_IDLE_SYNC_CONTEXT = 52770;
        private const int EM_DGS_CONTEXT = 52771;
        private const int EM_IDLE_FINAL = 52774;
        private const int EM_DGS_REFRESH = 52775;

        private AppManager App;
        private IViewForm ParentForm;
        private DrawAreaControl drawArea;
        private DocManagerBase DocMng;
        private ToolManager ToolMng;
        private PostManager PostMng;
        /// <summary>
        /// Starts true and is cleared by the first drawAreaRefresh; while it is true AllowCommand
        /// approves every command, so commands issued during start-up are never held back by an
        /// active tool or undo command.
        /// </summary>
        private bool Startup = true;

        /// <summary>
        /// Creates the pump with the given delay. When creation reports true or the message manager
        /// is not yet active, the three handlers are attached before Start is called, so the first
        /// tick and send event already reach them.
        /// </summary>
        public void StartMessagePump(int delayInMilliSeconds)
        {
            if (this.App.PgmSet.CreateMessagePump(delayInMilliSeconds) || !this.App.PgmSet.MessageMng.IsActive)
            {
                App.PgmSet.MessageMng.Started += new TimerEventHandler(timer_Started);
                App.PgmSet.MessageMng.Elapsed += new TimerEventHandler(timer_Elapsed);
                App.PgmSet.MessageMng.SendEventElapsed += new SendEventHandler(sendMessage_Event);
                App.PgmSet.MessageMng.Start();
            }
        }

        void timer_Started(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// One timer tick drains the program's message queue, dispatching each message by type. The
        /// drawing area's closing flag is checked before the loop, after every message and after
        /// the loop, so nothing more is dispatched into a control that is shutting down.
        /// </summary>
        void timer_Elapsed(object sender, EventArgs e)
        {
            int cnt = 0;
            bool test = false;
            if (this.drawArea.IsClosing) return;

            // GetNextMessage fills cnt by reference; the loop runs only while that count is
            // positive, so a message returned together with a count of zero is not dispatched.
            MessageBase message = this.App.PgmSet.GetNextMessage(ref cnt);
            while (cnt > 0)
            {
                // Dispatch order: a packet flash marks the batch and asks the form for a packet
                // test; custom numbers go to InternalCommand(int); type 0 means the message
                // carries a command string for ToolBarCommand; any other type is handed to the
                // form's message handler.
                if (message.Type == EM_DGS_PACKET_FLASH)
                {
                    test = true;
                    this.ParentForm.SendCommand(EM_DGS_PACKET_TEST);
                }
                else if (message.Type >= EM_CUSTOM_MESSAGE_START)
                {
                    InternalCommand(message.Type, message.Parent);
                }
                else if (message.Type == 0)
                {
                    ToolBarCommand(message.Command, message.Parent);
                }
                else
                {
                    this.ParentForm.SendMessage(message.Type);
                }

                if (this.drawArea.IsClosing) return;
                message = this.App.PgmSet.GetNextMessage(ref cnt);
            }

            if (this.drawArea.IsClosing) return;
            // The packet start command is sent only when the batch held no flash message, so a
            // flash replaces the start with the test already sent inside the loop.
            if (!test)
            {
                this.ParentForm.SendCommand(EM_DGS_PACKET_START);
            }
        }

        /// <summary>
        /// Drains PostMng on the calling thread until GetNextPostCommand returns null, so the
        /// caller is held until the queue is empty. Errors are caught per command, so one failing
        /// command does not stop the commands queued after it.
        /// </summary>
        public void ProcessPostCommandsOnUiThread()
        {
            while (true)
            {
                PostCommand com = PostMng.GetNextPostCommand();
                if (com == null)
                {
                    break;
                }
                // Numbers at or above the custom threshold run with parent 0. Below it a command
                // needs non-empty Text, which runs as a toolbar command with the ID passed as
                // parent; a low-numbered command with empty text is dropped without any action.
                if (com.ID >= EM_CUSTOM_MESSAGE_START)
                {
                    // A ThreadAbortException is swallowed without a report; any other exception
                    // goes to the app's unhandled-exception handler tagged with the custom-message
                    // label.
                    try
                    {
                        if (System.Threading.Thread.CurrentThread.IsAlive)
                        {
                            InternalCommand(com.ID, 0);
                        }
                    }
                    catch (System.Threading.ThreadAbortException) { }
                    catch (Exception e)
                    {
                        this.App.UnhandledException(e, "EM_CUSTOM_MESSAGE_START");
                    }
                }
                else if (!string.IsNullOrEmpty(com.Text))
                {
                    try
                    {
                        this.ToolBarCommand(com.Text, com.ID);
                    }
                    catch (System.Threading.ThreadAbortException) { }
                    catch (Exception e)
                    {
                        // The command text is appended to the report tag, so a failing "File.Save"
                        // is reported as "PostCommandOnUI: File.Save".
                        this.App.UnhandledException(e, "PostCommandOnUI: " + com.Text);
                    }
                }
                // Waits 20 ms after every command, including dropped ones, so draining n commands
                // holds the caller at least 20·n ms; five queued commands take at least 100 ms.
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Handles send events from the message manager. For numbers 0 and
        /// EM_LOAD_USER_TOOL_COMMAND the data is split into a command array, and the number itself,
        /// not e.Parent, is passed on as parent. Custom numbers use e.Parent, all other numbers go
        /// to the form, and any error is reported under "sendMessage_Event".
        /// </summary>
        private void sendMessage_Event(object sender, SendEventArgs e)
        {
            try
            {
                if (e.Number == 0 ||
                    e.Number == EM_LOAD_USER_TOOL_COMMAND)
                {
                    // The split is done by JaltaRa.StringTools; the first element of the result
                    // becomes the command name and the rest its arguments.
                    string[] cmds = JaltaRa.StringTools.GetCommandStringArray(e.Data);
                    InternalCommand(cmds, e.Number);
                }
                else if (e.Number >= EM_CUSTOM_MESSAGE_START)
                {
                    InternalCommand(e.Number, e.Parent);
                }
                else
                {
                    this.ParentForm.SendMessage(e.Number);
                }
            }
            catch (Exception err)
            {
                App.UnhandledException(err, "sendMessage_Event");
            }
        }
        /// <summary>
        /// Runs one command through the string InternalCommand with the drawing area's control ID
        /// as parent. Cases that read command[1], such as Log.Message, InputFocus and ERROR, need
        /// the array form; with only one element the IndexOutOfRangeException is caught and
        /// reported by that overload's handler.
        /// </summary>
        public void ExecuteCommand(string command)
        {
            InternalCommand(new string[] { command }, this.drawArea.ControlID);
        }
        /// <summary>
        /// Same as the overload above, but the caller chooses the parent passed on to tools and
        /// toolbar commands.
        /// </summary>
        public void ExecuteCommand(string command, int parent)
        {
            InternalCommand(new string[] { command }, parent);
        }

        /// <summary>
        /// Handles numeric messages: the idle, refresh and context values get fixed actions, and
        /// every other value, EM_CUSTOM_MESSAGE_START included, is turned into a command name by
        /// the drawing area's TranslateCommand and passed to ToolBarCommand. Errors are reported
        /// under "internalCommand".
        /// </summary>
        public void InternalCommand(int command, int parent)
        {
            try
            {
                switch (command)
                {
                    case EM_IDLE_FINAL:
                        // A full view refresh is done only when SetStateOfControls with
                        // MandrelCutterRefresh returns false; a true result ends the case without
                        // one.
                        if (this.drawArea.SetStateOfControls(SetState.MandrelCutterRefresh) == false)
                        {
                            drawArea.ViewRefresh();
                        }
                        break;
                    case EM_DGS_REFRESH:
                        // Refreshes one fixed rectangle of the view; on Android the second
                        // argument is 290 instead of 150, and the other three are the same.
                        if (Base.Platform.IsAndroid)
                        {
                            this.drawArea.ViewRefresh(450, 290, 1200, 500);
                        }
                        else
                        {
                            this.drawArea.ViewRefresh(450, 150, 1200, 500);
                        }
                        break;
                    case EM_CUSTOM_MESSAGE_START:
                        this.ToolBarCommand(this.drawArea.TranslateCommand(command), parent);
                        break;
                    // The sync-context message opens the pop-up menu with no name, while
                    // EM_DGS_CONTEXT asks for "Rotate.Popup".
                    case EM_IDLE_SYNC_CONTEXT:
                        this.drawArea.CommandPopUpMenu(null);
                        break;
                    case EM_DGS_CONTEXT:
                        this.drawArea.CommandPopUpMenu("Rotate.Popup");
                        break;
                    default:
                        this.ToolBarCommand(this.drawArea.TranslateCommand(command), parent);
                        break;
                }
            }
            catch (Exception err)
            {
                App.UnhandledException(err, "internalCommand");
            }
        }

        /// <summary>
        /// Runs a command given as an array whose first element is the name and later elements its
        /// arguments. Outside DGS mode AllowCommand is asked first and a refused command is dropped
        /// before anything runs. The name is normalised, tool-input words go to the active tool,
        /// and other names fall through to ToolBarCommand. At the end at most one redraw is posted,
        /// with redraw-all taking precedence over the plain redraw.
        /// </summary>
        public void InternalCommand(string[] command, int parent)
        {
            // The gate sits outside the try and applies only outside DGS mode; in DGS every
            // command reaches the switch, though ToolBarCommand still checks its routed name.
            if (!this.App.PgmSet.IsDgs)
            {
                if (!AllowCommand(command[0]))
                {
                    return;
                }
            }
            try
            {
                if (!string.IsNullOrEmpty(command[0]))
                {
                    bool doCheck = false;
                    bool doRedrawAll = false;
                    string cmd = command[0];

                    // Strips one trailing digit from names not starting with "Menu", then a
                    // trailing "Ex": "NewLine3" becomes "NewLine", "NewLineEx2" becomes
                    // "NewLineEx" and then "NewLine", while "Tick12" becomes "Tick1" and matches
                    // no case. Menu names keep their digits, e.g. "Menu.400.433".
                    if (!string.IsNullOrEmpty(cmd) &&
                        !cmd.StartsWith("Menu") &&
                        Char.IsDigit(cmd[cmd.Length - 1]))
                    {
                        cmd = cmd.Substring(0, cmd.Length - 1);
                    }

                    if (cmd.EndsWith("Ex"))
                    {
                        cmd = cmd.Substring(0, cmd.Length - 2);
                    }

                    // The switch matches the normalised name, but tools still receive the original
                    // command array, and the default case passes the unnormalised command[0] to
                    // ToolBarCommand.
                    switch (cmd)
                    {
                        case "Serial":
                        case "<Serial>":
                            // If the drawing area accepts the command as a stored pan, a pan runs;
                            // otherwise the DGS manager toggles its "serial.idle" event. The
                            // drawing area's own toggle for the normalised name runs in both
                            // cases.
                            if (this.drawArea.CommandStorePan(command))
                            {
                                this.drawArea.CommandPan();
                            }
                            else
                            {
                                this.drawArea.DgsMng.ToggleEvent(drawArea, "serial.idle");
                            }
                            this.drawArea.ToggleEvent(cmd);
                            break;

                        case "Log.Message":
                            // Writes the second array element to the console manager.
                            this.App.PgmSet.ConsoleMng.WriteLine(command[1]);
                            break;

                        case "ZoomScale":
                            // The active tool builds from the whole array, and a full redraw is
                            // posted afterwards instead of the plain one.
                            this.drawArea.ToolGetActive().NewEntity(drawArea, command);
                            doRedrawAll = true;
                            break;

                        case "Start.Edit.Code.Settings":
                            this.drawArea.CommandCodeSettings();
                            break;

                        case "StartEditDXFNames":
                            {
                                // In student mode the sequence stops here, before any redraw is
                                // posted.
                                if (this.drawArea.IsStudentCheck())
                                {
                                    break;
                                }
                                // Posted redraws surround the modal DXF names tool, and plot
                                // settings are opened last, so the view is redrawn before and
                                // after the modal step and plot settings follow it.
                                CommandPostReDraw();
                                CommandDXFNames();
                                CommandPostReDraw();
                                CommandPlotSettings();
                                break;
                            }
                        case "StartAnnoSettingsFromPlotSettings":
                            {
                                // Same order as the DXF sequence with annotation settings as the
                                // modal step and no student check.
                                CommandPostReDraw();
                                CommandAnnotationSettings();
                                CommandPostReDraw();
                                CommandPlotSettings();
                                break;
                            }
                        case "StartLoadPlotSettingsName":
                            // Pending post-backs are cleared before plot settings are loaded; then
                            // the same redraw, modal, redraw, plot settings order runs.
                            drawArea.PostBackMng.Clear();
                            CommandPostReDraw();
                            CommandLoadPlotSettings();
                            CommandPostReDraw();
                            CommandPlotSettings();
                            break;

                        case "NewPoint":
                        case "NewArc":
                        case "NewLine":
                        case "NewText":
                        case "Query":
                        case "QueryPoint":
                        case "QueryLine":
                        case "QueryArc":
                        case "Erase":
                        case "Change":
                        case "Shift":
                        case "Transform":
                        case "Rotate":
                        case "Scale":
                        case "ModifyPoint":
                        case "ModifyLine":
                        case "ModifyText":
                        case "NewClose":
                        case "Plot":
                        case "Set.Special.Name":
                        case "Get.Special.Name":
                        case "SaveProfile":
                        case "SavePlotProfile":
                        case "Build":
                        case "Store":
                        case "StoreNew":
                        case "StoreModify":
                        case "Apply":
                        case "ApplyNew":
                        case "ApplyModify":
                        case "ApplyProfile":
                        case "FileOpen":
                            // These words are tool input: the active tool receives the full array
                            // through NewEntity, the form's GP timer is started, and a plain
                            // redraw is posted after the switch.
                            this.drawArea.ToolGetActive().NewEntity(drawArea, command);
                            ParentForm.StartGPTimer();
                            doCheck = true;
                            break;

                        case "Tick":
                            // Tick errors are reported here and never reach the outer handler, so
                            // a failing tick does not report through ProgramException or commit an
                            // open undo command; no redraw follows a tick.
                            try
                            {
                                this.drawArea.ToolGetActive().NewEntity(drawArea, command);
                            }
                            catch (Exception e)
                            {
                                this.App.UnhandledException(e, "internalCommand");
                            }
                            doCheck = false;
                            break;

                        case "InputChanged":
                        case "InputChangedStart":
                        case "InputChangedTable":
                            // The active tool's return value decides whether a redraw is posted,
                            // for input changes as for ClearInput.
                            doCheck = this.drawArea.ToolGetActive().InputChanged(drawArea, command);
                            break;

                        case "ClearInput":
                            doCheck = drawArea.ToolGetActive().ClearInput(drawArea, command);
                            break;
                        case "InputFocus":
                            {
                                doCheck = false;
                                // Moves focus to the input named by the second element; no redraw
                                // is posted.
                                this.drawArea.ToolGetActive().FocusInput(drawArea, command[1]);
                                break;
                            }
                        case "Redraw.Show":
                            // In DGS mode this word does nothing here; outside it the form is
                            // asked to show itself.
                            if (!this.App.PgmSet.IsDgs)
                            {
                                ParentForm.SendCommand("Show");
                            }
                            break;
                        case "ERROR":
                            // Shows the second element with an error suffix as a yes/no question;
                            // the answer is not used.
                            Base.MessageBox.AskYesNo(command[1] + " INTERNAL: Drawing Command Error");
                            break;
                        default:
                            // Names not recognised above, including "Menu" names and names whose
                            // digit or "Ex" was stripped, continue in ToolBarCommand under their
                            // original spelling.
                            this.ToolBarCommand(command[0], parent);
                            break;
                    }

                    // Redraws are posted through PostMng with the control ID rather than drawn
                    // here; doRedrawAll is set only by ZoomScale.
                    if (doRedrawAll)
                    {
                        this.CommandPostReDrawAll();
                    }
                    else if (doCheck)
                    {
                        this.CommandPostReDraw();
                    }
                }
            }
            catch (System.Exception err)
            {
                // On failure the exception is reported and, if an undo/redo command is still
                // active, it is committed and the drawing lock released, so AllowCommand does not
                // keep refusing later commands because of a command that threw inside a lock
                // scope.
                ProgramException.UnhandledException(err, true);
                if (UndoRedoManager.IsCommandActive)
                {
                    UndoRedoManager.CommitAndUnlock(this.drawArea.DrawingUnLock());
                }
            }
        }

        /// <summary>
        /// Decides whether a command may run now. Names containing Serial, Console, Status,
        /// Message, Reload, Redraw, Rebuild or Input, the exact file, rename and job-log names, and
        /// names starting with Reset, Save, Allow, View or Set always pass. Anything else is
        /// refused while the active tool's type is 1 or an undo/redo command is active, with a
        /// status message, a job-log line and a message box naming the current tool.
        /// </summary>
        private bool AllowCommand(string data)
        {
            // Until the first refresh clears Startup, no check is made at all.
            if (Startup)
            {
                return true;
            }
            // Contains matches anywhere in the name, so "InputChangedTable" and
            // "Redraw.All.Console" pass, while StartsWith below lets "Set.ToolRefresh" pass but
            // not "File.Save", which can be refused.
            if (data.Contains("Serial"))
            {
                return true;
            }
            if (data.Contains("Console"))
            {
                return true;
            }
            if (data.Contains("Status"))
            {
                return true;
            }
            if (data.Contains("Message"))
            {
                return true;
            }
            if (data.Contains("Reload"))
            {
                return true;
            }
            if (data.Contains("Redraw"))
            {
                return true;
            }
            if (data.Contains("Rebuild"))
            {
                return true;
            }
            if (data.Contains("Input"))
            {
                return true;
            }
            // Exact comparisons: "File.Open" passes but "File.Open.Next" is not on the list and
            // can be refused.
            if (data == "File.Open")
            {
                return true;
            }
            if (data == "FileOpen")
            {
                return true;
            }
            if (data == "File.Merge")
            {
                return true;
            }
            if (data == "File.New")
            {
                return true;
            }
            if (data == "Rename.Object")
            {
                return true;
            }
            if (data.StartsWith("Reset"))
            {
                return true;
            }
            if (data.StartsWith("Save"))
            {
                return true;
            }
            if (data.StartsWith("Allow"))
            {
                return true;
            }
            if (data.StartsWith("View"))
            {
                return true;
            }
            if (data.StartsWith("Set"))
            {
                return true;
            }
            if (data == "LogCurrentJob")
            {
                return true;
            }

            bool allowed = true;
            // Type 1 is checked before the undo state; both give the same status text and differ
            // only in the job-log wording.
            if (drawArea.ToolGetActiveType() == 1)
            {
                drawArea.StatusMessage("Error.Tool.Operation", "");
                drawArea.JobLogMng.WriteLine("Tool waiting for file operation to complete. Function: " + data);
                allowed = false;
            }
            else if (UndoRedoManager.IsCommandActive)
            {
                drawArea.StatusMessage("Error.Tool.Operation", "");
                drawArea.JobLogMng.WriteLine("Tool waiting for permission to complete function: " + data);
                allowed = false;
            }
            // A refused command also shows a message box naming the active tool and the refused
            // command.
            if (!allowed)
            {
                MessageBox.Show(" Current Tool: " + drawArea.ToolGetActive().ToString() +
                                " Next Tool: " + data + ". Close the current tool or press escape to reset all open tools.");
            }
            return allowed;
        }

        /// <summary>
        /// Cancels the active tool, then refreshes the view.
        /// </summary>
        public void CommandCancelTool()
        {
            drawArea.ToolCancel();
            drawArea.ViewRefresh();
        }


        /// <summary>
        /// Maps a command name to its action. An empty name only refreshes, which also clears
        /// Startup. "Menu.300.311.Hold" names are handled before routing. Other names get the
        /// routing hold-suffix treatment and pass AllowCommand; a refused name only refreshes.
        /// "ShowBalloon." names show a balloon, and every other name goes through the big switch,
        /// whose default handles hold-suffixed names, eight-character menu names and tool toggles.
        /// </summary>
        public void ToolBarCommand(string cmdin, int parent)
        {

            if (string.IsNullOrEmpty(cmdin))
            {
                this.drawAreaRefresh();
            }
            else
            {
                // The two bare hold forms are ignored and the ".000999" forms cancel the tool.
                // Other variants are offered to CommandSecretSquirrel and cancel the tool if it
                // accepts them; otherwise the tool is cancelled and "Menu.Exit.Hold" is posted
                // with 200.
                if (cmdin.StartsWith("Menu.300.311.Hold"))
                {
                    switch (cmdin)
                    {
                        case "Menu.300.311.Hold":
                        case "Menu.300.311.Hold.B":
                            return;

                        case "Menu.300.311.Hold.000999":
                        case "Menu.300.311.Hold.B.000999":
                            this.drawArea.ToolCancel();
                            return;

                        default:
                            if (this.drawArea.CommandSecretSquirrel(cmdin))
                            {
                                this.drawArea.ToolCancel();
                                return;
                            }
                            break;
                    }
                    this.drawArea.ToolCancel();
                    this.drawArea.PostCommand("Menu.Exit.Hold", 200);
                    return;
                }
                // AllowCommand is checked on the routed name, not on cmdin, and unlike the check
                // in the string InternalCommand it applies in DGS mode too.
                string cmd = this.App.Routing.GetWithSuffix(cmdin, Routing.COMMAND_HOLD_SUFFIX);
                if (!AllowCommand(cmd))
                {
                    this.drawAreaRefresh();
                }
                else if (cmd.StartsWith("ShowBalloon."))
                {
                    // The prefix is 12 characters, so "ShowBalloon.Saved" shows the balloon
                    // "Saved"; a full redraw is posted with 20 afterwards.
                    this.drawArea.Owner.ShowBalloon(cmd.Substring(12), false);
                    this.drawArea.PostCommandReDrawAll(20);
                }
                else
                {
                    switch (cmd)
                    {
                        case "ReStart":
                            // Restarts the active tool with an empty argument, then posts a full
                            // redraw.
                            this.drawArea.ToolGetActive().ToolReStart("", drawArea);
                            CommandPostReDrawAll();
                            break;

                        case "LogCurrentJob":
                            drawArea.LogCurrentJob();
                            break;

                        case "CommandRefreshAnnotation":
                            drawArea.CommandRefreshAnnotation();
                            break;

                        case "Set.ToolRefresh":
                            // Only sets the tool manager's flag; nothing is redrawn here.
                            this.drawArea.ToolMng.RefreshNow = true;
                            break;

                        case "Set.Console.Image.In.Cache":
                            // Sets the console background, then posts a full console redraw with
                            // 50.
                            drawArea.DrawArea_OnPaint_SetConsoleBackground();
                            drawArea.PostCommandReDrawAllConsole(50);
                            break;

                        case "Save.Config":
                        case "Save.Config.Current":
                            drawArea.SaveCurrentProfile(cmd);
                            // Both save names pass their own name on, so the drawing area can tell
                            // the current-profile save from the plain one.
                            break;

                        case "Save.Console.File":
                            drawArea.SaveConsoleFile(true, false);
                            break;

                        case "Redraw.Console":
                            // When a complete paint is allowed the console is refreshed now, and a
                            // full redraw is posted unless comms priority is on. Otherwise the
                            // same command is reposted with 200 and a plain refresh is done, so
                            // the console redraw is retried until painting is allowed.
                            if (drawArea.DcmMng.PaintMng.IsCompleteViewPaintAllowed)
                            {
                                this.drawArea.ViewRefreshConsole();
                                if (!drawArea.DgsMng.IsCommsPriorityOn)
                                {
                                    this.drawArea.PostCommandReDrawAll(20);
                                }
                            }
                            else
                            {
                                this.drawArea.PostCommand("Redraw.Console", 200);
                                this.drawArea.ViewRefresh();
                            }
                            break;

                        case "ReDraw.FileOpen":
                        case "Context.More":
                            // Both names refresh the console and post a full redraw; only
                            // ReDraw.FileOpen toggles the DGS switch first.
                            if (cmd == "ReDraw.FileOpen")
                            {
                                drawArea.DgsMng.ToggleSwitch(drawArea, cmd);
                            }
                            this.drawArea.ViewRefreshConsole();
                            this.drawArea.PostCommandReDrawAll(20);
                            break;

                        case "StoreNew":
                            ParentForm.SendCommand(cmd);
                            break;

                        case "ReloadAll":
                            // Reloads every tool, then refreshes through the form.
                            ToolMng.ToolReloadAll(drawArea);
                            drawAreaRefresh();
                            break;

                        case "File.Open.Next":
                            // A cancelled save prompt stops the open. NextJobToOpen is opened
                            // inside a "FileOpen" undo lock, and the pending name is cleared only
                            // when the request accepted it; OpenDocument, called inside, commits
                            // the active command before opening in its own scope.
                            if (!CheckForChangedFileUpdate())
                            {
                                break;
                            }
                            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "FileOpen"))
                            {
                                if (this.App.OpenFileRequest.SetOpenExisting(DocMng.NextJobToOpen))
                                {
                                    this.OpenDocument();
                                    DocMng.NextJobToOpen = "";
                                }
                                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                            }
                            // History is cleared and a full rebuild requested whether or not a
                            // file was opened.
                            UndoRedoManager.ClearHistory();
                            drawArea.DcmMng.PaintMng.RebuildAllRequested = true;
                            break;

                        case "Save.Settings":
                            drawArea.CommandSaveSettings();
                            break;

                        case "RebuildAllNoConsole":
                        case "RebuildAll":
                        case "RebuildAll.DGS":
                            // All three rebuild names request an immediate rebuild in the same
                            // way.
                            drawArea.DcmMng.RequestRebuildNow();
                            break;

                        case "DisposePrintPreview":
                            drawArea.PrintMng.DisposePrintPreview();
                            break;

                        case "Audit.Current.Job":
                            drawArea.AuditJob();
                            break;

                        case "toolStripButtonSelection":
                            CommandPointer();
                            break;

                        case "toolStripButtonLayerSet":
                            CommandLayerCurrent();
                            break;

                        case "Rename.Object":
                            this.PostMng.ProcessRenameStack();
                            break;

                        case "Focus.Last.Tool":
                            CommandFocusLastTool();
                            break;

                        case "Reset.Scale.To.One":
                            // Sets the text scale to 1, then zooms to extents with "View.All" and
                            // 95.
                            this.drawArea.CommandResetTextScale(1);
                            this.drawArea.CommandZoomExtents(false, "View.All", 95, true);
                            break;

                        case "Reset.Scale":
                            this.drawArea.CommandResetTextScale();
                            break;

                        case "Redraw.Refresh.Center.Only":
                            {
                                // Repaints an 800×800 square around the centre using integer
                                // division: a 1920×1080 view gives x = 560, y = 140, and a view
                                // narrower than 800 gives a negative start.
                                Size size = drawArea.GetDeviceViewSize();
                                drawArea.ViewRefresh(size.Width / 2 - 400, size.Height / 2 - 400, 800, 800);
                            }
                            break;

                        case "Redraw.All.Mouse.Move":
                            // Takes the tool from ToolGetActive(true), toggles "Cut.Force.Move" on
                            // it, then updates control state.
                            drawArea.ToolGetActive(true).ToggleSwitch(drawArea, "Cut.Force.Move");
                            drawArea.SetStateOfControls(SetState.MandrelCutterRefresh);
                            break;

                        case "Redraw.Check":
                        case "Redraw.All":
                        case "Redraw.Show":
                        case "Redraw.All.Console":
                        case "Redraw.Refresh.Only":
                        case "Redraw.All.SetState":
                        case "Redraw.All.Scale":
                        case "Redraw.All.Cutter":
                            {
                                // drawAll stays true for every name except Redraw.Refresh.Only,
                                // which refreshes through the form and posts Redraw.Show with 50.
                                // Redraw.All.Scale zooms with default attributes first,
                                // Redraw.Show asks the form to show itself only when no tools are
                                // loaded, and Redraw.All.Console allows view refresh and redraws
                                // the console. Every remaining path sets the draw-all flag, and
                                // only Redraw.All also refreshes the tool.
                                bool drawAll = true;
                                if (cmd == "Redraw.All.Scale")
                                {
                                    drawArea.CommandZoomScale(new ZoomAttributes());
                                }
                                if (cmd == "Redraw.Refresh.Only")
                                {
                                    drawAll = false;
                                    drawAreaRefresh();
                                    drawArea.PostCommand("Redraw.Show", 50);
                                }
                                if (cmd == "Redraw.Show" && ToolMng.Count == 0)
                                {
                                    ParentForm.SendCommand("Show");
                                }
                                if (cmd == "Redraw.All.Console")
                                {
                                    drawArea.DcmMng.SetPaintMngAllowViewRefresh(true);
                                    drawArea.ReDrawAllConsole();
                                }
                                if (drawAll)
                                {
                                    drawArea.DcmMng.SetPaintMngDrawAll(true);
                                    if (cmd == "Redraw.All")
                                    {
                                        drawArea.CommandRefreshTool();
                                    }
                                }
                            }
                            break;

                        case "Redraw.All.Pan.1":
                            drawArea.SetRedrawAndMouseRefresh();
                            break;

                        case "ResetCurrentTool":
                            // Resets the active tool and refreshes through the form.
                            this.drawArea.ToolResetActiveTool();
                            this.drawAreaRefresh();
                            break;

                        case "Start.Console.False":
                            drawArea.StartConsole(false);
                            break;

                        case "Start.Console.True":
                            drawArea.StartConsole(true);
                            break;

                        case "Show.Messages":
                            CommandShowMessageLog();
                            break;

                        case "toolStripNew":
                        case "File.New":
                            CommandNewFromUser();
                            break;

                        case "toolStripOpen":
                        case "File.Open":
                            // With exactly Control held, the recent-files preview opens instead of
                            // the open dialog; any other modifier state uses the normal open.
                            if (drawArea.GetModifierKeys() == Keys.Control)
                            {
                                CommandFilePreview();
                            }
                            else
                            {
                                this.CommandOpen();
                            }
                            break;

                        case "toolStripSave":
                        case "File.Save":
                            this.CommandSave();
                            break;

                        case "File.SaveAs":
                            CommandSaveAs();
                            break;

                        case "File.SaveExport":
                            CommandExport();
                            break;

                        case "File.Setout":
                        case "File.Setout.DTR":
                            CommandSetout(cmd);
                            break;

                        case "File.Merge":
                            CommandMerge();
                            break;

                        case "File.JobSummary":
                        case "Tools.CodeFile":
                            CommandJobSummary(cmd);
                            break;

                        case "File.ErrorCheck":
                            this.CommandErrorCheck(cmd);
                            break;

                        case "File.RevertMC6":
                            break;

                        case "File.Close":
                        case "File.Exit":
                        case "SettingsLicence.Settings-License-Button":
                            this.drawArea.ViewRefresh();
                            // The license button closes the form with "Form.Close.Web", the close
                            // and exit names with "Form.Close"; the view is refreshed first.
                            this.ParentForm.SetSwitch(cmd == "SettingsLicence.Settings-License-Button" ? "Form.Close.Web" : "Form.Close", true);
                            break;

                        case "File.PlotWindow":
                        case "toolStripPrint":
                            CommandPlot();
                            break;

                        case "File.PlotSettings":
                            CommandPlotSettings();
                            break;

                        case "File.LoadPlotSettings":
                            CommandLoadPlotSettings();
                            break;

                        case "printPreviewToolStripMenuItem":
                            CommandPrintPreview();
                            break;

                        case "File.PrinterPageSetup":
                            CommandPageSetup();
                            break;

                        case "File.PrinterSetup":
                            CommandPrintSetup();
                            break;

                        case "File.PrintCoords":
                            CommandPrintCoords();
                            break;

                        case "Save.MRU":
                            ParentForm.SendCommand("saveMru");
                            break;

                        case "toolStripLayer":
                        case "Layer.Layers":
                            CommandLayers();
                            break;

                        case "Layer.AllOn":
                            CommandLayersOn();
                            break;

                        case "Layer.AllOff":
                            CommandLayersOff();
                            break;

                        case "Layer.Hide":
                            CommandLayersHide(true, false);
                            break;

                        case "Layer.Freeze":
                            CommandLayersHide(false, true);
                            break;

                        case "Layer.UnFreeze":
                            CommandLayersHide(false, false);
                            break;

                        case "Layer.SetCurrent":
                            CommandLayerCurrent();
                            break;

                        case "Layer.Change":
                            CommandLayerChange();
                            break;

                        case "tslCurrentLayer%CONTEXT%":
                            CommandDefaultLayerChange();
                            break;

                        case "Edit.Cut":
                        case "Edit.Copy":
                        case "Edit.Paste":
                        case "97.Cut":
                        case "98.Copy":
                        case "98.Paste":
                            drawArea.CommandCutCopyPaste(cmd);
                            break;

                        case "Edit.MoveToFront":
                            CommandMoveToFront();
                            break;

                        case "Edit.MoveToBack":
                            CommandMoveToBack();
                            break;

                        case "Edit.SelectAll":
                            // Selects all, redraws everything and updates the selection count in
                            // the status bar; UnSelectAll below does the same in reverse.
                            drawArea.LayerMng.SelectAll();
                            drawArea.ReDrawAll();
                            drawArea.StatusMessageSelectionCount();
                            break;

                        case "Edit.UnSelectAll":
                            drawArea.UnSelectAll(true);
                            drawArea.ReDrawAll();
                            drawArea.StatusMessageSelectionCount();
                            break;

                        case "Edit.PointSelectionLoad":
                            CommandPointSelectionLoad();
                            break;

                        case "toolStripRedraw":
                        case "View.Redraw":
                            this.drawArea.ViewRefreshRebuild();
                            break;

                        case "toolStripViewAll":
                        case "View.All":
                        case "Menu.400.433":
                            drawArea.CommandZoomExtents(cmd);
                            break;

                        case "View.ZoomIn":
                            // Zoom in and zoom out also select their console buttons,
                            // "Menu.400.226" and "Menu.400.225", passing false.
                            this.drawArea.SelectConsoleButton("Menu.400.226", false);
                            this.drawArea.CommandZoom(true, 1);
                            break;

                        // Zooming out and then back in by the same step returns to about the
                        // current scale while forcing a zoom update.
                        case "View.Zoom.Reset":
                            drawArea.CommandZoom(false, 1);
                            drawArea.CommandZoom(true, 1);
                            break;

                        case "View.Zoom.nnn":
                            drawArea.CommandZoomToCurrentPercentage(true);
                            break;

                        case "View.ZoomOut":
                            this.drawArea.SelectConsoleButton("Menu.400.225", false);
                            this.drawArea.CommandZoom(false, 1);
                            break;

                        case "View.Save":
                            CommandViewSave();
                            break;

                        case "View.Load":
                        case "toolStripViewLoad":
                            CommandViewLoad();
                            break;

                        case "toolStripViewPrevious":
                        case "View.Previous":
                            drawArea.CommandZoomPrevious();
                            break;

                        case "View.Pan":
                        case "toolStripPan":
                            CommandPan(true);
                            break;

                        case "View.FullScreen":
                            CommandFullScreen();
                            break;

                        case "toolStripViewWindow":
                        case "View.Window":
                            this.CommandZoomBox();
                            break;

                        case "toolStripViewScale":
                        case "Edit.Find":
                        case "View.Scale":
                            CommandZoomScale();
                            break;

                        case "toolStripViewNumbers":
                            // The toolbar numbers button maps to the View.Numbers toggle with a
                            // redraw.
                            CommandViewItemChange("View.Numbers", true);
                            break;

                        case "View.ToolBar.Add":
                        case "View.ToolBar.Hide.All":
                        case "View.ToolBar.Hide":
                        case "View.ToolBar.Image":
                        case "View.ToolBar.Text":
                        case "View.ToolBar.Update":
                        case "MouseRefreshNow":
                            ParentForm.SendCommand(cmd);
                            break;

                        case "View.Messages":
                            CommandMessageWindow();
                            break;

                        case "90.Close.Message.Log":
                            CommandCloseMessageWindow();
                            break;

                        case "View.Numbers":
                        case "View.Codes":
                        case "View.Heights":
                        case "View.Symbols":
                        case "View.LineStyles":
                        case "View.LineThickness":
                        case "View.Grid":
                        case "View.Text":
                        case "View.Images":
                        case "View.ImagesLock":
                        case "View.Contours":
                        case "View.Triangles":
                            // View toggles ask for a redraw; the Snap toggles below use the same
                            // method without one.
                            CommandViewItemChange(cmd, true);
                            break;

                        case "View.Settings":
                            CommandViewSettings();
                            break;

                        case "Snap.Grid":
                        case "Snap.GridRange":
                        case "Snap.Ortho":
                        case "Snap.Lines":
                        case "Snap.Mid":
                        case "Snap.Tangent":
                        case "Snap.Perp":
                        case "Snap.Point":
                            CommandViewItemChange(cmd, false);
                            break;

                        case "toolStripDrawPoint":
                        case "Draw.Point":
                            CommandPoint("None");
                            // Starts the point tool without defaults, then posts a delayed console
                            // redraw.
                            drawArea.PostCommandReDrawAllConsoleDelay();
                            break;

                        case "toolStripDrawLine":
                        case "Draw.Line":
                        case "Draw.Line.Plus":
                            // Line commands start tool 9 with the command name; image, polygon and
                            // filled rectangle below start tools without one.
                            this.drawArea.ToolStart(9, cmd);
                            break;

                        case "toolStripDrawOffset":
                        case "Draw.OffsetLine":
                            CommandOffsetLine();
                            break;

                        case "Draw.OffsetPoint":
                            CommandOffsetPoint();
                            break;

                        case "Draw.OffsetPointBatch":
                            CommandOffsetPointBatch();
                            break;

                        case "Draw.OffsetParallelString":
                            CommandOffsetParallelString();
                            break;

                        case "Draw.Close":
                            CommandDrawClose();
                            break;

                        case "toolStripDrawTraverse":
                        case "Draw.Traverse":
                            CommandTraverse();
                            break;

                        case "Draw.HalfAngle":
                            CommandHalfAngle();
                            break;

                        case "toolStripSegmentLine":
                        case "Draw.SegmentLine":
                            CommandSegmentLine();
                            break;

                        case "Draw.TrimExtend":
                            CommandTrimExtendLine();
                            break;

                        case "Menu.900.9401":
                        case "Draw.Chamfer":
                        case "Menu.500.453":
                            CommandChamfer(cmd);
                            break;

                        case "Change.Localisation":
                            this.drawArea.CommandLocalisation(false);
                            break;

                        case "Draw.String":
                            drawArea.CommandString(false, false);
                            break;

                        case "Text.Table.Create":
                        case "05.Change.Table.Create":
                            this.drawArea.CommandString(false, true);
                            break;

                        case "Text.Table.Modify":
                            this.drawArea.CommandString(true, true);
                            break;

                        case "Arc.TrimExtend":
                            CommandTrimExtendArc();
                            break;

                        case "toolStripArc3Point":
                        case "Arc.3Point":
                            this.CommandArc(3);
                            break;

                        case "toolStripArc2Point":
                        case "Arc.2Point":
                            this.CommandArc(2);
                            break;

                        case "toolStripCircle":
                        case "Arc.Circle":
                            this.CommandArc(1);
                            break;

                        case "toolStripSegmentArc":
                        case "Arc.Segment":
                            CommandSegmentArc();
                            break;

                        case "Arc.TangentTwoLine":
                        case "Arc.TangentTwoLine.Step.2":
                            CommandArcTangent();
                            break;

                        case "Arc.TangentOneLine":
                            CommandArcTangentOneLine();
                            break;

                        case "toolStripArcLineIntersection":
                        case "Arc.ArcLineIntersection":
                            CommandArcLineIntersection();
                            break;

                        case "toolStrip2ArcIntersection":
                        case "Arc.2ArcIntersection":
                            CommandArcArcIntersection();
                            break;

                        case "toolStripRectangle":
                        case "Draw.Rectangle":
                            CommandRectangle();
                            break;

                        case "toolStripDrawAngleDistance":
                        case "Draw.AngleDistance":
                            CommandAngleDistance();
                            break;

                        case "toolStrip2LineIntersection":
                        case "Draw.2LineIntersection":
                            Command2LineIntersection();
                            break;

                        case "toolStripPencil":
                        case "Draw.Pencil":
                            CommandPencil();
                            break;

                        case "toolStripImage":
                        case "Draw.Image":
                            this.drawArea.ToolStart(25);
                            break;

                        case "Draw.Polygon":
                            this.drawArea.ToolStart(22);
                            break;

                        case "tsbFilledRectangle":
                            this.drawArea.ToolStart(8);
                            break;

                        case "toolStripText":
                        case "Text.Add":
                            this.drawArea.CommandText(false);
                            break;

                        case "Text.Modify":
                            this.drawArea.CommandText(true);
                            break;

                        case "80.Save.Text.Style":
                            drawArea.CommandSaveTextStyle();
                            break;

                        case "82.Load.Text.Style":
                            drawArea.CommandLoadTextStyle();
                            break;

                        case "toolStripEraseObject":
                        case "Erase.Object":
                            CommandEraseObject();
                            break;

                        case "99.Delete":
                        case "Edit.Delete":
                        case "Delete.Selection":
                            this.drawArea.CommandDeleteSelection();
                            break;

                        case "Erase.Layer":
                            CommandEraseLayer();
                            break;

                        case "Erase.Triangle":
                            CommandEraseTriangle();
                            break;

                        case "Erase.Annotation":
                            CommandChangeAnnotation("30.Change.Annotate.Delete");
                            break;

                        case "Erase.Annotation.Layers":
                            // Opens a modal tool with a form, passing the command name and 87.
                            this.drawArea.ToolStartModalToolWithForm(cmd, 87);
                            break;

                        case "Change.Datum":
                        case "Change.Move":
                        case "80.Move":
                            CommandChangeDatum();
                            break;

                        case "Change.Rotate":
                        case "82.Rotate":
                            drawArea.ToolStart(55, cmd);
                            break;

                        case "toolStripTransform":
                        case "Change.Transform":
                            CommandChangeTransform();
                            break;

                        case "Change.Scale":
                            CommandChangeScale();
                            break;

                        case "Menu.900.938":
                        case "Menu.900.939":
                        case "Change.Mirror":
                        case "Change.MirrorCopy":
                            CommandMirror(cmd);
                            break;

                        case "Change.RegressionLinear":
                        case "Change.RegressionCurve":
                        case "Change.MeanPoints":
                            CommandRegression(cmd);
                            break;

                        case "Menu.900.950":
                            // Menu.900.950 starts tool 25 with the name, the number Draw.Image
                            // starts without one.
                            this.drawArea.ToolStart(25, cmd);
                            break;

                        case "Draw.RotateTo":
                            drawArea.ToolStart(55, cmd);
                            break;

                        case "Draw.RotateBy":
                            CommandRotateBy(cmd);
                            break;

                        case "10.GeoRefImage":
                        case "Image.GeoRefImage":
                            // Builds a ToolTransformImage with an empty name and 74 and starts it
                            // through ToolExStart.
                            this.drawArea.ToolExStart(new ToolTransformImage(this.App, "", 74));
                            break;

                        case "90.Edit":
                        case "90.Query":
                        case "89.Query.Table":
                        case "Query.Attributes":
                            this.drawArea.CommandEdit(true, cmd);
                            break;

                        case "toolStripChangeLayer":
                        case "Change.Layer":
                        case "Layer.Change.Layer":
                            CommandChangeLayer();
                            break;

                        case "Change.Attributes":
                            CommandChangeAttributes();
                            break;

                        case "05.Change.Geometry.Split":
                        case "10.Change.Geometry.String":
                            // The split and string names build a ToolTrimExtend with the command
                            // name and 46, the number CommandTrimExtendLine starts by number.
                            this.drawArea.ToolStart(new ToolTrimExtend(this.App, cmd, 46));
                            break;

                        case "05.Change.String.Create":
                        case "10.Change.String.Explode":
                        case "20.Change.String.Add.Point":
                        case "30.Change.String.Remove.Point":
                        case "40.Change.String.Split":
                        case "50.Change.String.Join":
                        case "60.Change.String.Reverse":
                        case "Draw.StringCreate":
                        case "Draw.StringExplode":
                        case "Draw.StringAdd.Point":
                        case "Draw.StringRemove.Point":
                        case "Draw.StringSplit":
                        case "Draw.StringJoin":
                        case "Draw.StringReverse":
                        case "Draw.StringSection":
                            CommandStringChange(cmd);
                            break;

                        case "10.Change.Annotate.Create":
                        case "20.Change.Annotate.Update":
                        case "30.Change.Annotate.Delete":
                        case "40.Change.Annotate.Reverse.Bearing":
                        case "42.Change.Annotate.Reverse.Sides":
                        case "44.Change.Annotate.Reverse.Both":
                        case "50.Change.Annotate.Unlink":
                        case "55.Change.Annotate.Renumber":
                        case "Annotate.Add":
                        case "Annotate.Delete":
                        case "Annotate.Update":
                        case "Annotate.Reverse":
                        case "Annotate.Reverse.Both":
                        case "Annotate.Reverse.BearingFrom":
                        case "Annotate.Unlink":
                        case "Annotate.Renumber":
                            CommandChangeAnnotation(cmd);
                            break;

                        case "90.Change.Annotate.Settings":
                        case "Tools.AnnotateSettings":
                        case "View.Anno.Settings":
                            CommandAnnotationSettings();
                            break;

                        case "toolStripQueryPoint":
                        case "Query.Point":
                            this.drawArea.CommandQueryPoint();
                            break;

                        case "toolStripQueryLine":
                        case "Query.Line":
                            this.drawArea.CommandQueryLine();
                            break;

                        case "toolStripQueryArc":
                        case "Query.Arc":
                            this.drawArea.CommandQueryArc();
                            break;

                        case "toolStripPointArcOffset":
                        case "Query.ArcOffset":
                            this.drawArea.CommandQueryArcOffset();
                            break;

                        case "toolStripPointOffset":
                        case "Query.Offset":
                            this.drawArea.CommandQueryOffset();
                            break;

                        case "Query.Area":
                            this.drawArea.CommandQueryArea();
                            break;

                        case "Terrain.Create":
                            CommandTerrainCreate();
                            break;

                        case "Terrain.Settings":
                            CommandTerrainSettings();
                            break;

                        case "Terrain.Volume":
                            CommandTerrainVolume();
                            break;

                        case "Terrain.Section":
                        case "Terrain.Section.Fast":
                            drawArea.CommandTerrainSection(cmd);
                            break;

                        case "Terrain.Update":
                            CommandTerrainUpdate();
                            break;

                        case "Tools.UtilityNew":
                            CommandUtilityNew();
                            break;

                        case "Tools.Utility":
                            CommandUtility();
                            break;

                        case "Tools.FieldCodeSettings":
                            drawArea.CommandCodeSettings();
                            break;

                        case "Tools.Minicom":
                            CommandMinicom();
                            break;

                        case "Tools.DataRecorder":
                            CommandDataRecorder();
                            break;

                        case "Tools.AddLinetype":
                            CommandAddLinetype();
                            break;

                        case "Tools.AddSymbol":
                            CommandAddSymbol();
                            break;

                        case "File.RecentFiles":
                            CommandFilePreview();
                            break;

                        case "Tools.Options":
                        case "View.Program.Options":
                            CommandToolsOptions("");
                            break;

                        case "Tools.Options.Profiles":
                            CommandToolsOptions("Profiles");
                            break;

                        case "Tools.Options.Points":
                            CommandToolsOptions("Points");
                            break;

                        case "Tools.DXFNames":
                            CommandDXFNames();
                            break;

                        case "Tools.Plugins":
                            CommandPlugins();
                            break;

                        case "Tools.ToolBars":
                            CommandToolBars();
                            break;

                        case "toolStripUndo":
                        case "Edit.Undo":
                            CommandUndo();
                            break;

                        case "toolStripRedo":
                        case "Edit.Redo":
                            CommandRedo();
                            break;

                        case "toolStripAbout":
                        case "Help.About":
                            CommandAbout();
                            break;

                        case "Help.Tutorials.110":
                        case "Help.Tutorials.120":
                            CommandHelpTutorial(cmd);
                            break;

                        case "Help.Contents":
                            CommandHelpContents();
                            break;

                        case "Help.Tips":
                        case "NextTool.TipOfTheDay":
                            CommandHelpTipOfTheDay();
                            break;

                        case "Help.Register":
                        case "NextTool.Register":
                            CommandHelpRegister();
                            break;

                        case "Help.WebSite":
                        case "Help.WebSite.Subscribe":
                        case "Help.Web.Config":
                        case "Help.Web.Tutorials":
                            CommandWebSite(cmd);
                            break;

                        case "Help.Timeout":
                            CommandHelpTimeout();
                            break;

                        case "tslCurrentLayer":
                            CommandLayers();
                            break;

                        case "tslStatus":
                            CommandMessageWindowToggle();
                            break;

                        case "Change.Toolbar":
                        case "New.Toolbar":
                        case "toolStripButtonCancel":
                        case "View.Capture":
                        case "ClearStatusText":
                        case "SelectTextFile.False":
                        case "SelectTextFile.True":
                            // Each of these calls StartMessagePump before the form handles the
                            // command; the pump attaches its handlers only when its own conditions
                            // hold.
                            StartMessagePump(this.App.DelayInMilliSeconds);
                            ParentForm.SendCommand(cmd);
                            break;

                        case "Edit.PointAttributes":
                            this.drawArea.ToolGetActive().ToggleSwitch(this.drawArea, "50.Enter.Point.Attributes");
                            break;

                        case "Tool.Cancel":
                            CommandCancelTool();
                            break;

                        case "Context.Clear.All":
                            // Turns off tool start after mouse-down before the active tool handles
                            // the clear.
                            this.drawArea.StartToolAfterMouseDown(false);
                            this.drawArea.ToolGetActive().ToggleSwitch(this.drawArea, cmd);
                            break;

                        case "resetProgressBar":
                            this.drawArea.ToolGetActive().ToggleSwitch(this.drawArea, cmd);
                            break;

                        default:
                            {
                                // Names longer than five characters containing the hold suffix
                                // post their base command with 20. Names of exactly eight
                                // characters starting "Menu.", such as "Menu.100", change the DGS
                                // menu. Any other name is offered to the active tool's
                                // ToggleSwitch, and only a refused name containing
                                // "DataEntryPanel" is sent to the form; everything else is dropped
                                // silently.
                                if (cmd.Length > 5 && cmd.Contains(Routing.COMMAND_HOLD_SUFFIX))
                                {
                                    this.drawArea.PostCommand(Routing.GetBaseCommand(cmd), 20);
                                }
                                else if (cmd.Length == 8 && cmd.StartsWith("Menu."))
                                {
                                    CommandDGSMenuChange(cmd);
                                }
                                else if (!this.drawArea.ToolGetActive().ToggleSwitch(this.drawArea, cmd) &&
                                         cmd.Contains("DataEntryPanel"))
                                {
                                    ParentForm.SendCommand(cmd);
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens tool 89 modally with the command name; used for File.JobSummary and
        /// Tools.CodeFile, and after a new document when the job-summary setting is on.
        /// </summary>
        public void CommandJobSummary(string command)
        {
            this.drawArea.ToolStartModalToolWithForm(command, 89);
        }

        /// <summary>
        /// Asks a yes/no question whose text depends on whether the document has unsaved changes;
        /// only a yes runs the check. The check runs inside an "ErrorCheck" undo lock between start
        /// and end job-log lines, then a rebuild is posted and the message window opened.
        /// </summary>
        public void CommandErrorCheck(string command)
        {
            bool doCheck = false;
            if (DocMng.Dirty)
            {
                doCheck = Base.MessageBox.AskYesNo(PDN_Resources.GetString("mc.ErrorCheck.01"));
            }
            else
            {
                doCheck = Base.MessageBox.AskYesNo(PDN_Resources.GetString("mc.ErrorCheck.02"));
            }
            if (doCheck)
            {
                this.drawArea.JobLogMng.WriteTabbedDateLine(PDN_Resources.GetString("mc.ErrorCheck.E1"));
                using (UndoRedoManager.StartAndLock(this.drawArea.DrawingLock(), "ErrorCheck"))
                {
                    drawArea.CommandErrorCheck();
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
                this.drawArea.JobLogMng.WriteTabbedDateLine(PDN_Resources.GetString("mc.ErrorCheck.E9"));
                this.drawArea.PostCommandRebuildDelay();
                CommandMessageWindow();
            }
        }

        public void CommandDGSMenuChange(string cmd)
        {
            // The short overloads pass saveData false and clearRouting true, with null for any
            // goto or return command not given.
            CommandDGSMenuChange(cmd, null, null, false, true);
        }

        public void CommandDGSMenuChange(string cmd, string gotoCmd)
        {
            CommandDGSMenuChange(cmd, gotoCmd, null, false, true);
        }

        public void CommandDGSMenuChange(string cmd, string gotoCmd, string returnCmd)
        {
            CommandDGSMenuChange(cmd, gotoCmd, returnCmd, false, true);
        }

        /// <summary>
        /// Menu.Exit.Hold, Menu.902 and Menu.903 reset the console and reopen it; "Menu.Exit.Hold"
        /// maps to "Menu.100". Every other command, Menu.Exit included, is recorded in routing, and
        /// its console data is saved before the new menu opens.
        /// </summary>
        public void CommandDGSMenuChange(string cmd, string gotoCmd, string returnCmd, bool saveData, bool clearRouting)
        {
            bool exitConsole = false;
            // Menu.Exit is first offered to the active tool; if the tool takes it, nothing else
            // happens, otherwise it is routed like any other menu.
            if (cmd == "Menu.Exit")
            {
                if (this.drawArea.ToolGetActive().ToggleSwitch(this.drawArea, cmd))
                {
                    return;
                }
            }
            else if (cmd == "Menu.Exit.Hold" || cmd == "Menu.902" || cmd == "Menu.903")
            {
                exitConsole = true;
            }
            if (exitConsole)
            {
                // Exit path: clears the console-open flag, tells the tool, clears all tools and
                // reopens the console without stopping the flash; Menu.902 and Menu.903 reopen
                // under their own names.
                this.drawArea.DgsMng.IsConsoleOpenInProgress = false;
                this.drawArea.ToolGetActive().ToggleSwitch(this.drawArea, cmd);
                this.drawArea.ClearAllTools(cmd);
                CommandOpenConsole(cmd == "Menu.Exit.Hold" ? "Menu.100" : cmd, false);
                return;
            }
            // Routing and the console save run before the checks below, so they have already taken
            // effect when the tool-setup warning returns early for Menu.221.267 or Menu.223.267.
            this.drawArea.PauseRefreshRequired = true;
            this.App.Routing.Add(cmd, gotoCmd, returnCmd, clearRouting);
            this.drawArea.SaveConsoleFileOnCommandChange(cmd, saveData);
            if (cmd == "Menu.221.267" || cmd == "Menu.223.267")
            {
                if (this.drawArea.DgsMng.DgsToolMng.IsToolSetupInProgress)
                {
                    this.ParentForm.ShowBalloon("DGS.Tool.Change.Warning");
                    return;
                }
            }
            else if (cmd == "Menu.150.154" || cmd == "Menu.150.154.B")
            {
                // For the data menu, the stored last data path becomes the document name when
                // DocMng accepts it and is then replaced by the validated full name; an empty
                // stored path is cleared instead. Console tool images are reset either way.
                if (!string.IsNullOrEmpty(this.drawArea.DgsMng.GetLastDataFilePath()))
                {
                    if (this.DocMng.SetDocumentName(this.drawArea.DgsMng.GetLastDataFilePath()))
                    {
                        this.drawArea.DgsMng.SetLastDataFilePath(this.DocMng.GetValidFullFileName());
                    }
                }
                else
                {
                    this.drawArea.DgsMng.ClearLastFilePath();
                }
                this.drawArea.DgsMng.ResetConsoleToolImages();
            }
            // A normal menu change ends by choosing the next new document name, opening the
            // console with the flash stopped and posting "DGS.Open.End" with 50.
            this.DocMng.NextNewDocName(false, 0);
            CommandOpenConsole(cmd, true);
            this.drawArea.PostCommand("DGS.Open.End", 50);
        }

        /// <summary>
        /// When the initial console open reports true, up to five new-document attempts are made
        /// before the console file is opened. CommandNewFromUser returns false only when its DGS
        /// branch throws, so the loop normally ends after one try; between failed tries an active
        /// undo command is committed to release the lock.
        /// </summary>
        public void CommandOpenConsole(string cmd, bool stopFlash)
        {
            if (this.drawArea.OpenConsoleFileInitial(cmd, stopFlash))
            {
                for (int attempt = 0; attempt < 5; attempt++)
                {
                    if (CommandNewFromUser())
                    {
                        break;
                    }
                    if (UndoRedoManager.IsCommandActive)
                    {
                        UndoRedoManager.CommitAndUnlock(this.drawArea.DrawingUnLock());
                    }
                }
                this.drawArea.OpenConsoleFile(cmd);
            }
        }

        /// <summary>
        /// display a valroNia help page
        /// </summary>
        /// <param name="file">the name of the help file</param>
        private void OpenProgramFile(string file)
        {
            // Starts a process for the file with an empty argument string and the file's folder as
            // working directory.
            Base.Platform.GetProcessManager(file, "", System.IO.Path.GetDirectoryName(file));
        }

        /// <summary>
        /// Redraws are posted through PostMng with the drawing area's control ID, so they happen
        /// when the posted message is handled, not now.
        /// </summary>
        private void CommandPostReDraw()
        {
            this.PostMng.PostMessage(EM_REDRAW, drawArea.ControlID);
        }

        private void CommandPostReDrawAll()
        {
            this.PostMng.PostMessage(EM_REDRAWALL, drawArea.ControlID);
        }

        private void CommandPostTBA()
        {
            this.PostMng.PostMessage(EM_TBA, drawArea.ControlID);
        }

        /// <summary>
        /// Opens whatever App.OpenFileRequest currently describes, with undo handling on.
        /// </summary>
        public bool OpenDocument()
        {
            return OpenDocument(this.App.OpenFileRequest, true);
        }

        /// <summary>
        /// The save check runs first, and a cancelled prompt returns false before anything changes.
        /// With undo, an open command is committed and the worker runs inside a new "OpenFile" lock
        /// scope; history is cleared only after a successful open, so a failed open keeps the
        /// earlier history. A full redraw follows whenever the save check passed.
        /// </summary>
        public bool OpenDocument(OpenFileRequestArgs openArgs, bool useUndo)
        {
            if (!CheckForChangedFileUpdate())
            {
                return false;
            }

            bool ret = false;
            if (useUndo)
            {
                if (UndoRedoManager.IsCommandActive)
                {
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "OpenFile"))
                {
                    ret = OpenDocumentWorker(openArgs);
                    if (UndoRedoManager.IsCommandActive)
                    {
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
                if (ret)
                {
                    UndoRedoManager.ClearHistory();
                }
            }
            else
            {
                ret = OpenDocumentWorker(openArgs);
            }
            this.drawArea.ReDrawAll();

            return ret;
        }

        public bool OpenDocumentWorker(OpenFileRequestArgs openArgs)
        {
            // A missing document manager, drawing area or layer list returns false without
            // touching the open-job flag.
            if (this.DocMng == null || this.drawArea == null || drawArea.TheLayers == null)
            {
                return false;
            }

            bool ret = true;

            // The previous file name is kept so it can be removed from the startup list once the
            // new file is open.
            string openedFileName = this.DocMng.FileName;
            this.App.OpenJobInProgress = true;
            this.DocMng.UsePreviewFileOpen = false;
            // A request naming a file that was not found fails without an open attempt. When
            // opening fails and the drawing has no layers, an empty document is created and any
            // error from that is ignored; the result is false in both cases.
            if ((openArgs.IsCurrentFileNameSet && !openArgs.IsCurrentFileNameFound) ||
                !this.DocMng.OpenDocument(openArgs))
            {
                if ((drawArea.TheLayers == null || drawArea.TheLayers.Count == 0))
                {
                    try
                    {
                        CommandNew(true);
                    }
                    catch
                    {
                    }
                }
                ret = false;
            }
            if (!openArgs.IsTemplate && ret)
            {
                // After a successful non-template open the startup list is updated in lower case,
                // so names compare without regard to case. If removing the new name reports true
                // and the document is not read-only, the user is asked, and a yes marks it
                // read-only. Then the previous name is removed, the new one added, the list saved,
                // and its job count stored as OpenJobs.
                CurrentSettingsStartup CS = new CurrentSettingsStartup();
                if (CS.StartControl_Remove(this.DocMng.FileName.ToLower()))
                {
                    if (!this.DocMng.ReadOnly && Base.MessageBox.AskYesNo(PDN_Resources.GetString("mc.File.Open.Check")))
                    {
                        this.DocMng.ReadOnly = true;
                    }
                }
                CS.StartControl_Remove(openedFileName.ToLower());
                CS.StartControl_Add(this.DocMng.FileName.ToLower());
                CS.Final();
                this.DocMng.OpenJobs = CS.GetJobCount();
                this.DocMng.LastOpenJobNameSaved = "";
                // Standard tools are reset with "Open" only after a successful non-template open.
                this.drawArea.ToolResetAllStdTools("Open");
            }
            this.App.OpenJobInProgress = false;

            return ret;
        }

        /// <summary>
        /// When SaveButCheckFirst returns true the document is closed; when it sets listPad the
        /// caller must stop, so false is returned. Without a document manager the result is true.
        /// </summary>
        private bool CheckForChangedFileUpdate()
        {
            if (this.DocMng != null)
            {
                bool listPad = false;
                if (drawArea.SaveButCheckFirst(ref listPad))
                {
                    this.DocMng.CloseDocument(true);
                }
                if (listPad)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Creates a new document at the user's request while view refresh is suspended. DGS uses
        /// its own undo and template settings and returns false if anything throws; otherwise
        /// CommandNew runs with undo and template. Outside DGS a successful new document clears
        /// plot-from-summary, cancels the file tool, posts ReloadAll and may open job summary and
        /// the point tool with defaults. The result is true whenever nothing threw, even when
        /// CommandNew returned false.
        /// </summary>
        public bool CommandNewFromUser()
        {
            this.drawArea.DcmMng.PaintMng.SuspendViewRefresh = true;
            DocMng.NextNewDocName(false, 0);
            bool rc = false;

            if (this.App.PgmSet.IsDgs)
            {
                try
                {
                    this.drawArea.ToolCancel(false);
                    this.drawArea.ToolStart(1);
                    // skipTemplate is the inverse of the DGS template setting: UseTemplateOnOpen
                    // false gives skipTemplate true.
                    rc = this.CommandNew(this.drawArea.DgsMng.UseUndoRedoOnOpen, true, !this.drawArea.DgsMng.UseTemplateOnOpen);
                }
                catch
                {
                    this.drawArea.ToolCancel(false);
                    return false;
                }
            }
            else
            {
                this.drawArea.ToolStart(1);
                rc = this.CommandNew(true, true, false);
            }

            // This check uses the drawing area's IsDgs, while the one above uses the program
            // settings' flag.
            if (this.drawArea.IsDgs)
            {
                this.drawArea.ToolCancel(false);
            }
            else
            {
                if (rc)
                {
                    this.App.PgmSet.GetPlotSettings.PlotFromJobSummary = false;
                    this.drawArea.ToolCancel(DrawToolType.FileOperations);
                    this.drawArea.ToolGetActive().PostCommand(this.drawArea, "ReloadAll");
                    if (this.App.PgmSet.GetToolSettings.JobSummaryOnNew)
                    {
                        CommandJobSummary("File.New");
                    }
                    if (this.App.PgmSet.GetToolSettings.PointOnNew)
                    {
                        this.CommandPoint("Defaults");
                    }
                }
                else
                {
                    this.drawArea.ToolCancel(DrawToolType.FileOperations);
                }
            }
            return true;
        }

        public bool CommandNew(bool useundo)
        {
            // The short overloads default savechanges to true and skipTemplate to false.
            return this.CommandNew(useundo, true);
        }

        public bool CommandNew(bool useundo, bool savechanges)
        {
            return this.CommandNew(useundo, savechanges, false);
        }

        /// <summary>
        /// Replaces the current document. With no undo command active the user is asked to save and
        /// a cancel returns false; otherwise the method waits for drawing and build locks, runs
        /// NewDocument inside a "NewFile" lock scope, then clears history. With a command already
        /// active, NewDocument runs inside it. On success the template may be opened, and the new
        /// document is marked clean and writable, given a new file ID and, outside DGS, redrawn.
        /// </summary>
        public bool CommandNew(bool useundo, bool savechanges, bool skipTemplate)
        {
            this.drawArea.DcmMng.PaintMng.SuspendViewRefresh = true;
            useundo = true;
            bool ret = false;
            if (!this.App.PgmSet.IsDgs)
            {
                // Outside DGS the current file leaves the startup list first, even if the save
                // prompt is later cancelled.
                CurrentSettingsStartup.RemoveFilename(this.DocMng.FileName);
            }
            if (useundo && !UndoRedoManager.IsCommandActive)
            {
                bool listPad = false;
                if (this.drawArea.SaveButCheckFirst(ref listPad))
                {
                    this.DocMng.CloseDocument(true);
                }
                if (listPad)
                {
                    return false;
                }

                AppManager.WaitIfDrawingOrBuildLocked();

                using (UndoRedoManager.StartAndLock(this.drawArea.DrawingLock(), "NewFile"))
                {
                    bool transferDone = false;
                    // In DGS, when the cut-draw trace check returns false the document is marked
                    // clean, and that result is passed to NewDocument as its second argument.
                    if (this.drawArea.IsDgs)
                    {
                        transferDone = drawArea.DgsMng.IsCutDrawTrace();
                        if (transferDone == false)
                        {
                            this.DocMng.Dirty = false;
                        }
                    }
                    ret = this.DocMng.NewDocument(savechanges, transferDone);
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }

                UndoRedoManager.ClearHistory();
            }
            else
            {
                if (!UndoRedoManager.IsCommandActive)
                {
                    AppManager.WaitIfDrawingOrBuildLocked();
                }
                ret = this.DocMng.NewDocument(savechanges, this.drawArea.IsDgs);
            }

            if (ret)
            {
                // The template opens through OpenDocument with the same undo choice, after waiting
                // for locks when no command is active; a template path that
                // SetOpenExistingTemplate rejects is skipped.
                if (!skipTemplate && this.App.PgmSet.GetGeneralSettings.TemplateFile)
                {
                    if (this.App.OpenFileRequest.SetOpenExistingTemplate(Utility.FindSupportFile(drawArea, this.App.PgmSet.GetGeneralSettings.TemplateFileName, "")))
                    {
                        if (!UndoRedoManager.IsCommandActive)
                        {
                            AppManager.WaitIfDrawingOrBuildLocked();
                        }
                        this.OpenDocument(this.App.OpenFileRequest, useundo);
                    }
                }
                // Dirty and read-only are reset after any template load, so a freshly created
                // document starts clean even when a template was opened into it.
                this.DocMng.Dirty = false;
                this.DocMng.ReadOnly = false;
                drawArea.MCDMng.SetFileID(true);
                drawArea.LayerMng.SetDirty(false);
                if (useundo && !this.drawArea.IsDgs)
                {
                    this.drawArea.ReDrawAll();
                }
            }

            return ret;
        }

        /// <summary>
        /// Opens any file through the normal open path, with tool 1 started before it; success
        /// pumps events and clears plot-from-summary. The file tool is then cancelled; DGS records
        /// the opened file as the last data path, otherwise ReloadAll is posted to the active tool.
        /// </summary>
        public void CommandOpen()
        {
            drawArea.ToolStart(1);
            this.App.OpenFileRequest.SetOpenAny();
            if (OpenDocument())
            {
                Base.Platform.Execute(Base.Task.DoEvents);
                this.App.PgmSet.GetPlotSettings.PlotFromJobSummary = false;
            }
            drawArea.ToolCancel(DrawToolType.FileOperations);
            if (this.drawArea.IsDgs)
            {
                drawArea.DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName());
            }
            else
            {
                drawArea.ToolGetActive().PostCommand(drawArea, "ReloadAll");
            }
        }

        /// <summary>
        /// Auto-saves only when enabled, dirty, not paused and the active tool is not modal. With
        /// the prompt flag set or no file name yet, a minimized window saves without asking and
        /// returns 1, otherwise the user is asked and a yes saves. Without the prompt flag and with
        /// a file name, a status message with the interval is shown and the save still happens:
        /// prompt flag off and name "a.job" give the status line, then CommandSave(true), returning
        /// 0.
        /// </summary>
        public int CommandAutoSave(bool minimized)
        {
            int ret = 0;
            if (this.App.PgmSet.GetGeneralSettings.AutoSave &&
                this.DocMng.Dirty &&
               !this.App.PgmSet.PauseAutoSave &&
               !drawArea.ToolGetActive().IsModal
               )
            {
                bool hasPromptedBefore = this.App.PgmSet.GetGeneralSettings.AutoSavePrompt;
                bool bailOut = true;
                if (!hasPromptedBefore && string.IsNullOrEmpty(DocMng.FileName))
                {
                    hasPromptedBefore = true;
                }

                if (hasPromptedBefore)
                {
                    if (minimized)
                    {
                        bailOut = false;
                        ret = 1;
                    }
                    else
                    {
                        bailOut = Base.MessageBox.AskYesNo(PDN_Resources.GetString("mc.Autosave.01"));
                    }
                }
                else
                {
                    drawArea.StatusMessage("mc.Autosave.02", this.App.PgmSet.GetGeneralSettings.AutoSaveMinutes.ToString());
                }

                if (bailOut)
                {
                    this.drawArea.CommandSave(true);
                }
            }

            return ret;
        }

        public void CommandSave()
        {
            this.drawArea.CommandSave();
        }

        /// <summary>
        /// Save As runs only when IsSaveOkCheck passes; the file tool surrounds the save, events
        /// are pumped, and the form resets its save timer.
        /// </summary>
        public void CommandSaveAs()
        {
            if (this.drawArea.IsSaveOkCheck())
            {
                this.drawArea.ToolStart(1);
                this.DocMng.SaveDocument(SaveType.SaveAs);
                Base.Platform.Execute(Base.Task.DoEvents);
                this.drawArea.ToolCancel(DrawToolType.FileOperations);
                this.ParentForm.SendCommand("SetSaveTimer");
            }
        }

        /// <summary>
        /// CleanUpTools false skips cancelling the file tool once; it is set back to true, so the
        /// skip lasts for a single export.
        /// </summary>
        public void CommandExport()
        {
            this.drawArea.ToolStart(1);
            this.DocMng.SaveDocument(SaveType.Export);
            if (this.drawArea.CleanUpTools)
            {
                this.drawArea.ToolCancel(DrawToolType.FileOperations);
            }
            this.drawArea.CleanUpTools = true;
        }

        public void CommandSetout()
        {
            this.CommandSetout("File.Setout");
        }

        /// <summary>
        /// Student mode stops setout; otherwise tool 44 starts with the setout name, "File.Setout"
        /// for the parameterless overload.
        /// </summary>
        public void CommandSetout(string func)
        {
            if (this.drawArea.IsStudentCheck())
            {
                return;
            }
            this.drawArea.ToolStart(44, func);
        }

        /// <summary>
        /// The next point number is read before the merge and written back after it, so the counter
        /// ends where it was before merging.
        /// </summary>
        public void CommandMerge()
        {
            uint nextnum = this.App.PgmSet.GetGeneralSettings.NextPointNumber;
            this.drawArea.ToolStart(1);
            this.DocMng.UsePreviewFileOpen = false;
            this.DocMng.OpenMergeDocument();
            drawArea.ToolCancel(DrawToolType.FileOperations);
            this.App.PgmSet.SetNextPointNumber(nextnum);
        }

        public void CommandLayersOn()
        {
            if (this.drawArea.IsStudentCheck())
            {
                return;
            }
            this.drawArea.CommandLayersOn();
        }

        public void CommandLayersOff()
        {
            if (this.drawArea.IsStudentCheck())
            {
                return;
            }
            this.drawArea.CommandLayersOff();
        }

        public void CommandLayersHide(bool hide, bool freeze)
        {
            this.drawArea.CommandLayersHide(hide, freeze);
        }

        public void CommandLayerCurrent()
        {
            this.drawArea.CommandLayerCurrent();
        }

        /// <summary>
        /// With no selected layers an error message is shown instead of the modal change tool; the
        /// status bar is refreshed in both cases.
        /// </summary>
        public void CommandLayerChange()
        {
            if (this.drawArea.LayerMng.GetSelectedLayers().Count == 0)
            {
                Base.MessageBox.Show(PDN_Resources.GetString("mc.Error.No.Selection"));
            }
            else
            {
                this.drawArea.ToolStartModalToolWithForm("LayerChangeContext", 73);
            }
            this.drawArea.StatusMessage();
        }

        public bool CommandDefaultLayerChange()
        {
            return this.drawArea.CommandDefaultLayerChange();
        }

        public void CommandLayers()
        {
            this.drawArea.CommandLayers();
        }

        public void CommandMessageWindow()
        {
            this.drawArea.ToolStart(40);
        }

        /// <summary>
        /// The previous tool is read before the message window is cancelled, and it regains focus
        /// only when it was not the message window itself.
        /// </summary>
        public void CommandCloseMessageWindow()
        {
            DrawToolType lastTool = ToolMng.GetPreviousTool();
            drawArea.ToolCancel(DrawToolType.MessageWindow);
            if (lastTool != DrawToolType.MessageWindow)
            {
                ToolMng.FocusStaticTool((int)lastTool, drawArea);
            }
        }

        public void CommandFocusLastTool()
        {
            this.drawArea.ToolFocusStaticTool(0);
        }

        /// <summary>
        /// Calls ToolFocusAndReturn for the message window, then restarts the pointer tool if the
        /// tool manager reports the pointer active.
        /// </summary>
        public void CommandMessageWindowToggle()
        {
            this.drawArea.ToolFocusAndReturn(DrawToolType.MessageWindow);
            if (ToolMng.IsPointerActive)
            {
                CommandPointer();
            }
        }

        public void CommandPointer()
        {
            this.drawArea.ToolStart(4);
        }

        public void CommandViewSettings()
        {
            this.drawArea.CommandViewSettings();
        }

        /// <summary>
        /// Starts tool 5; "Defaults" also applies the active tool's defaults, while "None" and any
        /// other value do not.
        /// </summary>
        public void CommandPoint(string func)
        {
            this.drawArea.ToolStart(5);
            if (func == "Defaults")
            {
                this.drawArea.ToolGetActive().ToolSetDefaults(this.drawArea);
            }
        }

        public void CommandHelpRegister()
        {
            this.drawArea.ToolStartModalToolWithForm("Register", 62);
            drawAreaRefresh();
        }

        public void CommandHelpTipOfTheDay()
        {
            // Tips are loaded before the modal tool 62 opens and the shuffle time is reset after
            // it; the refresh at the end also clears Startup.
            this.ParentForm.SendCommand("LoadTips");
            this.drawArea.ToolStartModalToolWithForm("TipOfTheDay", 62);
            this.ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();
        }

        public void CommandHelpTipOfTheDay2()
        {
            this.ParentForm.SendCommand("LoadTips");
            this.drawArea.ToolStartModalToolWithForm("TipOfTheDay2", 62);
            this.ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();
        }

        /// <summary>
        /// Picks a URL by name: empty or exactly "Help.WebSite" uses the product website, and the
        /// others read resource strings matched with Contains. A "%%support%%" placeholder is
        /// replaced by the support path, and an empty result, e.g. from an unknown name, opens
        /// nothing.
        /// </summary>
        public void CommandWebSite(string where)
        {
            string path = "";
            if (string.IsNullOrEmpty(where) || where == "Help.WebSite")
            {
                path = PDN_Resources.GetProductWebsite();
            }
            else if (where.Contains("Help.WebSite.Subscribe"))
            {
                path = PDN_Resources.GetString("Application.Website.Path.1");
            }
            else if (where.Contains("Help.Web.Tutorials"))
            {
                path = PDN_Resources.GetString("Application.Website.Tutorials.Path");
            }
            else if (where.Contains("Help.Web.Config"))
            {
                path = PDN_Resources.GetString("Application.Website.Config.Path");
            }
            if (path.Contains("%%support%%"))
            {
                path = path.Replace("%%support%%", this.App.PgmSet.GetGeneralSettings.SupportPath);
            }
            if (!string.IsNullOrEmpty(path))
            {
                URLManager.OpenUrl(ParentForm, path);
            }
        }

        public void CommandRectangle()
        {
            this.drawArea.ToolStart(8);
        }

        public void CommandOffsetLine()
        {
            this.drawArea.ToolStart(10);
        }

        public void CommandOffsetPoint()
        {
            this.drawArea.ToolStart(52);
        }

        public void CommandOffsetPointBatch()
        {
            this.drawArea.ToolStart(53);
        }

        public void CommandOffsetParallelString()
        {
            this.drawArea.ToolStart(54);
        }

        public void CommandDrawClose()
        {
            this.drawArea.ToolStart(37);
        }

        public void CommandAngleDistance()
        {
            this.drawArea.ToolStart(7);
        }

        public void Command2LineIntersection()
        {
            this.drawArea.ToolStart(6);
        }

        public void CommandTraverse()
        {
            this.drawArea.ToolStart(11);
        }

        public void CommandHalfAngle()
        {
            this.drawArea.ToolStart(12);
        }

        public void CommandSegmentLine()
        {
            this.drawArea.ToolStart(13);
        }

        public void CommandMirror(string cmd)
        {
            this.drawArea.ToolStart(59, cmd);
            // A Mirror form already open is only brought forward; it takes the command as it does when it opens.
            if (this.drawArea.ToolGetActive() is ToolMirrorEntity mirror && mirror.ValidInputForm())
            {
                // CurrentFunction.1 is sent for Change.MirrorCopy and CurrentFunction.0 for every
                // other mirror name, including the two Menu.900 ones.
                mirror.InputForm.SetExtraData("CurrentFunction." + (cmd == "Change.MirrorCopy" ? "1" : "0"));
            }
        }

        public void CommandRegression(string cmd)
        {
            if (drawArea.IsStudentCheck())
            {
                return;
            }
            this.drawArea.CommandRegression(cmd);
        }

        public void CommandTrimExtendLine()
        {
            this.drawArea.ToolStart(46);
        }

        public void CommandSegment(string cmd)
        {
            // Starts a ToolSegmentLine built here through ToolExStart, then clears any pending
            // keyboard post command.
            this.drawArea.ToolExStart(new ToolSegmentLine(this.App, cmd, 13));
            this.drawArea.DgsMng.KeyboardPostCommand = "";
        }

        public void CommandChamfer(string cmd)
        {
            this.drawArea.ToolStart(60, cmd);
        }

        public void CommandRotateBy(string cmd)
        {
            this.drawArea.ToolStart(55, cmd);
        }

        public void CommandTrimExtendArc()
        {
            this.drawArea.ToolStart(47);
        }

        /// <summary>
        /// Types 1, 2 and 3 start tools 16, 14 and 15; any other value starts nothing.
        /// </summary>
        public void CommandArc(int type)
        {
            if (type == 1)
            {
                this.drawArea.ToolStart(16);
            }
            else if (type == 2)
            {
                this.drawArea.ToolStart(14);
            }
            else if (type == 3)
            {
                this.drawArea.ToolStart(15);
            }
        }

        public void CommandSegmentArc()
        {
            this.drawArea.ToolStart(17);
        }

        public void CommandPCD(string function)
        {
            return;
        }

        public void CommandFinder(string function)
        {
            return;
        }

        public void CommandMoveDrawing(string function)
        {
            return;
        }

        public void CommandArcTangent()
        {
            this.drawArea.ToolStart(18);
        }

        public void CommandArcTangentOneLine()
        {
            this.drawArea.ToolStart(19);
        }

        public void CommandArcLineIntersection()
        {
            this.drawArea.ToolStart(20);
        }

        public void CommandArcArcIntersection()
        {
            this.drawArea.ToolStart(21);
        }

        public void CommandPencil()
        {
            this.drawArea.ToolStart(23);
        }

        public void CommandAbout()
        {
            this.drawArea.ToolStartModalToolWithForm("About", 62);
            drawAreaRefresh();
        }

        public void CommandHelpTimeout()
        {
            this.drawArea.ToolStartModalToolWithForm("Timeout", 62);
            this.ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();
        }

        public void CommandHelpTimeout2()
        {
            this.drawArea.ToolStartModalToolWithForm("Timeout2", 62);
            this.ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();
        }

        public void CommandHelpContents()
        {
            this.drawArea.CommandHelpContents();
        }

        public void CommandPlot()
        {
            this.drawArea.ToolStart(39);
        }

        public void CommandPlotSettings()
        {
            this.drawArea.CommandPlotSettings();
        }

        public void CommandDXFNames()
        {
            // DXF names, plug-ins and toolbars run modal tools without a form, built here with
            // their names and numbers; plug-ins are refused in student mode.
            ToolMng.StartModalToolNoForm(new ToolEditDXFNames(this.App, "EditDXFNames", 76), drawArea);
        }

        public void CommandPlugins()
        {
            if (drawArea.IsStudentCheck())
            {
                return;
            }
            this.ToolMng.StartModalToolNoForm(new ToolListSelection(this.App, "PlugIns", 79), drawArea);
        }

        public void CommandToolBars()
        {
            this.ToolMng.StartModalToolNoForm(new ToolListSelection(this.App, "ToolBars", 79), this.drawArea);
        }

        public void CommandLoadPlotSettings()
        {
            this.drawArea.CommandLoadPlotSettings();
        }

        public void CommandPrintPreview()
        {
            // Print preview receives the drawing area's mcd with false.
            this.drawArea.PrintMng.PrintPreview(this.drawArea.mcd, false);
        }

        public void CommandPrintSetup()
        {
            this.drawArea.PrintMng.PrintSetup();
        }

        public void CommandPageSetup()
        {
            this.drawArea.PrintMng.PageSetup();
        }

        public void CommandPrintCoords()
        {
            drawArea.CommandPrintCoords();
        }

        public void CommandUndo()
        {
            this.drawArea.CommandUndo();
        }

        public void CommandRedo()
        {
            this.drawArea.CommandRedo();
        }

        public void CommandPan(bool unselectall)
        {
            this.drawArea.CommandMousePan(true, unselectall);
        }

        public void CommandFullScreen()
        {
            this.ParentForm.SendCommand("CommandFullScreen");
        }

        public void CommandZoomBox()
        {
            this.drawArea.CommandZoomBox();
        }

        public void CommandZoomScale()
        {
            this.drawArea.ToolStart(26);
        }

        public void CommandDeleteSelection()
        {
            this.drawArea.DeleteSelection();
        }

        public void CommandMoveToFront()
        {
            this.drawArea.CommandMoveBackFront(true);
        }

        public void CommandMoveToBack()
        {
            this.drawArea.CommandMoveBackFront(false);
        }

        public void CommandViewSave()
        {
            if (this.drawArea.IsStudentCheck())
            {
                return;
            }
            this.drawArea.CommandViewSave();
        }

        public void CommandViewLoad()
        {
            if (drawArea.IsStudentCheck())
            {
                return;
            }
            this.drawArea.ToolStart(45);
        }

        public void CommandViewItemChangeDGS(string what, bool redraw)
        {
            this.drawArea.CommandViewItemChangeDGS(what, redraw);
        }

        public void CommandViewItemChange(string what, bool redraw)
        {
            this.drawArea.CommandViewItemChange(what, redraw);
        }

        public void CommandPointSelectionLoad()
        {
            this.drawArea.CommandPointSelectionLoad();
        }

        public void CommandEraseObject()
        {
            this.drawArea.CommandEraseObject();
        }

        public void CommandEraseLayer()
        {
            // Runs the erase-layer tool modally, then cancels the active tool.
            this.ToolMng.StartModalToolNoForm(new ToolEraseLayer(this.App), drawArea);
            drawArea.ToolCancel();
        }

        public void CommandEraseTriangle()
        {
            this.drawArea.CommandEraseTriangle();
        }

        public void CommandChangeDatum()
        {
            this.drawArea.CommandChangeDatum();
        }

        public void CommandChangeTransform()
        {
            this.drawArea.ToolStart(35);
        }

        public void CommandChangeScale()
        {
            this.drawArea.ToolStart(36);
        }

        public void CommandChangeLayer()
        {
            this.drawArea.ToolStart(42);
        }

        public void CommandChangeAttributes()
        {
            this.drawArea.ToolStart(43);
        }

        public void CommandChangeAnnotation(string func)
        {
            this.drawArea.CommandChangeAnnotation(func);
        }

        public void CommandStringChange(string func)
        {
            this.drawArea.CommandStringChange(func);
        }

        public void CommandAnnotationSettings()
        {
            this.ToolMng.StartModalToolNoForm(new ToolModal(this.App, "AnnotationSettings", 86), this.drawArea);
        }

        public void CommandToolsOptions(string page)
        {
            // The page is appended after a dot: "Points" gives "ToolsOptions.Points", and an empty
            // page gives "ToolsOptions".
            this.ToolMng.StartModalToolNoForm(new ToolOptions(this.App, "ToolsOptions" + (string.IsNullOrEmpty(page) ? "" : "." + page), 65), this.drawArea);
        }

        public void CommandAddLinetype()
        {
            this.drawArea.ToolStartModalToolWithForm("AddLinetype", 66);
        }

        public void CommandAddSymbol()
        {
            this.drawArea.ToolStartModalToolWithForm("AddSymbol", 67);
        }

        public void CommandFilePreview()
        {
            this.drawArea.ToolStartModalToolWithForm("Recent", 93);
        }

        public void CommandShowMessageLog()
        {
            this.drawArea.StatusMessagePostBack();
            this.drawAreaRefresh();
        }

        public void CommandMinicom()
        {
            // Program names start with the directory separator so CommandRunProgram can append
            // them directly to the startup path.
            CommandRunProgram(String.Format("{0}{1}", System.IO.Path.DirectorySeparatorChar, "minicom.exe"));
        }

        public void CommandDataRecorder()
        {
            this.drawArea.ToolStart(50);
        }

        public void CommandUtilityNew()
        {
            CommandRunProgram(String.Format("{0}{1}", System.IO.Path.DirectorySeparatorChar, "utility.exe"));
        }

        public void CommandUtility()
        {
            CommandRunProgram(String.Format("{0}{1}", System.IO.Path.DirectorySeparatorChar, "utility4.exe"));
        }

        public void CommandTerrainCreate()
        {
            if (drawArea.IsStudentCheck())
            {
                return;
            }

            this.drawArea.CommandTerrainCreate();
        }

        public void CommandTerrainUpdate()
        {
            if (drawArea.IsStudentCheck())
            {
                return;
            }

            this.drawArea.CommandTerrainUpdate();
        }

        public void CommandTerrainSettings()
        {
            if (drawArea.IsStudentCheck())
            {
                return;
            }

            this.drawArea.CommandTerrainSettings();
        }

        /// <summary>
        /// Volume errors are reported with false, and an undo command left active is committed so
        /// the drawing lock is released.
        /// </summary>
        public void CommandTerrainVolume()
        {
            if (drawArea.IsStudentCheck())
            {
                return;
            }
            try
            {
                this.drawArea.CommandVolume();
            }
            catch (Exception err)
            {
                ProgramException.UnhandledException(err, false);
                if (UndoRedoManager.IsCommandActive)
                {
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }
        }

        /// <summary>
        /// Sends the form's Refresh command; the first call also clears Startup, after which
        /// AllowCommand applies its checks.
        /// </summary>
        private void drawAreaRefresh()
        {
            if (this.Startup)
            {
                this.Startup = false;
            }
            this.ParentForm.SendCommand("Refresh");
        }

        private void drawAreaRefreshConsole()
        {
            if (this.Startup)
            {
                this.Startup = false;
            }
            this.ParentForm.SendCommand("Refresh.Console");
        }

        void DgsSleep()
        {
            DgsSleep(false);
        }

        /// <summary>
        /// Updates control state, optionally refreshes the view, then updates control state again.
        /// </summary>
        void DgsSleep(bool refresh)
        {
            this.ParentForm.SetStateOfControls();
            if (refresh)
            {
                this.drawArea.ViewRefresh();
            }
            this.ParentForm.SetStateOfControls();
        }

        /// <summary>
        /// Runs an external program from the startup folder on the current job. The job's path is
        /// taken, a new document replaces the job and a cancelled save prompt aborts, and the path
        /// is recomputed from the previous file name when the job had been dirty. Settings are
        /// finalised before the launch and reopened after it, then the job at the path is opened
        /// again with the document marked clean first.
        /// </summary>
        public void CommandRunProgram(string pgm)
        {
            string path = Utility.GetCurrentPathFromDocMngFileName(drawArea);
            this.drawArea.ToolStart(1);
            bool currentJobDirty = this.drawArea.DocMng.Dirty;
            if (!CommandNew(true))
            {
                drawArea.ToolCancel(DrawToolType.FileOperations);
                return;
            }

            if (currentJobDirty)
            {
                path = Utility.GetCurrentPath(this.drawArea, this.drawArea.DocMng.PreviousFileName);
            }

            drawArea.ToolCancel(DrawToolType.FileOperations);
            this.App.PgmSet.Final(false);
            try
            {
                string startupPath = Base.Platform.Execute(Base.Task.StartupPath);
                string dName = System.IO.Path.GetDirectoryName(path);
                string fName = System.IO.Path.GetFileNameWithoutExtension(path);
                // A missing program raises an exception naming the full path, shown in a message
                // box like any launch error; the reopen steps run either way.
                if (!System.IO.File.Exists(startupPath + pgm))
                {
                    throw new Exception(string.Format(PDN_Resources.GetString("mc.Error.Missing.Program"), startupPath + pgm));
                }
                // The process is given the job's file name without extension and its folder;
                // "/jobs/site1.job" gives "site1" and "/jobs".
                Base.Platform.GetProcessManager(startupPath + pgm, fName, dName, true);
            }
            catch (Exception err)
            {
                Base.MessageBox.Show(err.Message.ToString(), PDN_Resources.GetString("mc.Error.Start.Process"));
            }

            this.App.PgmSet.ReOpen(false);
            this.drawArea.ToolStart(1);
            this.DocMng.Dirty = false;
            this.drawArea.TheLayers.SetDirty(false);
            if (this.App.OpenFileRequest.SetOpenExisting(path))
            {
                this.OpenDocument();
            }
            drawArea.ToolCancel(DrawToolType.FileOperations);
            this.drawArea.ViewBringToFront();
        }

        /// <summary>
        /// Open QuickStart Tutorial PDF Document
        /// </summary>
        public void CommandHelpTutorial(string cmd)
        {
            // Both folders sit under the base of the startup path and end with a separator, so the
            // PDF names below are appended directly.
            string dirQuickStart = Utility.GetBasePath(Base.Platform.Execute(Base.Task.StartupPath)) + System.IO.Path.DirectorySeparatorChar
                                 + "tutorials" + System.IO.Path.DirectorySeparatorChar;

            string dirSupport = Utility.GetBasePath(Base.Platform.Execute(Base.Task.StartupPath)) + System.IO.Path.DirectorySeparatorChar
                                + "support" + System.IO.Path.DirectorySeparatorChar;

            if (!System.IO.Directory.Exists(dirQuickStart))
            {
                Base.MessageBox.Show("Path: " + dirQuickStart + " not found. Please visit the website for more resources");
                return;
            }

            // The data folder is compared without regard to case. When it differs, a yes switches
            // the data and support paths to the tutorial and support folders, turns on
            // open-data-file, turns off the open-last options, saves the settings and updates the
            // document manager's data path.
            if (this.App.PgmSet.GetGeneralSettings.DataFiles.ToLower() != dirQuickStart.ToLower())
            {
                if (Base.MessageBox.AskYesNo(PDN_Resources.GetString("Tutorial.Path.Change.Text")))
                {
                    this.App.PgmSet.GetGeneralSettings.DataFiles = dirQuickStart;
                    this.App.PgmSet.GetGeneralSettings.SupportPath = dirSupport;
                    this.App.PgmSet.GetGeneralSettings.FileOpenDataFile = true;
                    this.App.PgmSet.GetGeneralSettings.FileOpenLast = false;
                    this.App.PgmSet.GetGeneralSettings.FileOpenLastAll = false;
                    this.App.PgmSet.GetGeneralSettings.Final();
                    drawArea.DocMng.SetDataFilePath(this.App.PgmSet.GetGeneralSettings.DataFiles,           // data directory
                                                    this.App.PgmSet.GetGeneralSettings.LastDirectoryKey);   // last directory key
                }
            }

            // Only the two tutorial names open a PDF from the tutorials folder; any other name
            // does nothing after the path check.
            switch (cmd)
            {
                case "Help.Tutorials.110":
                    this.OpenProgramFile(dirQuickStart + "valroNia School Tutorial.pdf");
                    break;
                case "Help.Tutorials.120":
                    this.OpenProgramFile(dirQuickStart + "valroNia QuickStart Tutorial.pdf");
                    break;
            }
        }
    }
}
