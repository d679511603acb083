/*
 * Routes commands from a timer-driven message pump, a post-command queue drained on the UI thread,
 * send events and direct calls into the drawing area, tool manager and document manager. Numeric
 * messages go through InternalCommand(int, int), which turns most of them into command strings via
 * the draw area. String commands go through InternalCommand(string[], int), which hands entity and
 * input commands to the active tool and passes the rest to ToolBarCommand, a large switch from
 * menu and toolbar names to Command* helpers. AllowCommand blocks most commands while a
 * file-operation tool or an undo command is active, except during the startup window held open by
 * the Startup flag. New, open and run-program paths wrap document changes in UndoRedoManager
 * start/commit pairs and then clear the undo history.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

using Base;
using Base.Drawing;
using Base.Geometry;
using Base.Interfaces;
using Base.Licence;
using CommonSettings;
using CommonSettings.Files;
using ControlBase.CaldeLin;
using ControlManager;
using DrawTools.App;
using File_MCD;
using File_MCD.IO.MCD;
using ResourcesBase;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Dispatches commands for one form and draw area. It creates none of its collaborators; the
    /// constructor receives the application, parent form, draw area, document manager, tool manager
    /// and post manager, and every handler calls through those references.
    /// </summary>
    public class MainFormCommandManager
    {
        /// <summary>
        /// Compared with the integer value of drawArea.GetModifierKeys() in the File.Open case.
        /// When the two are equal, the recent-file preview browser opens instead of the normal open
        /// command.
        /// </summary>
        private const int ControlModifierKey = 131072;

        private AppManager App;
        private IViewForm ParentForm;
        private DrawAreaControl drawArea;
        private DocManagerBase DocMng;
        private ToolManager ToolMng;
        private PostManager PostMng;
        /// <summary>
        /// Starts true, and while true AllowCommand accepts every command. drawAreaRefresh and
        /// drawAreaRefreshConsole clear it, so the first refresh request ends the startup window.
        /// </summary>
        private bool Startup = true;

        public MainFormCommandManager(AppManager appIn, IViewForm mf, DrawAreaControl dac, DocManagerBase DocIn,
            ToolManager ToolMngIn, PostManager PostMngIn)
        {
            App = appIn;
            ParentForm = mf;
            drawArea = dac;
            DocMng = DocIn;
            ToolMng = ToolMngIn;
            PostMng = PostMngIn;
        }

        #region MessagePump
        /// <summary>
        /// Subscribes the three pump handlers and starts the message manager only when
        /// CreateMessagePump reports a new pump or the existing one is inactive. If neither holds,
        /// the call does nothing, so a running pump keeps its current subscriptions.
        /// </summary>
        public void StartMessagePump(int delayInMilliSeconds)
        {
            // Each pass through this block adds another set of handlers. A pump that is recreated
            // and restarted this way therefore dispatches each event once for every subscription
            // it has gained.
            if (App.PgmSet.CreateMessagePump(delayInMilliSeconds) || !App.PgmSet.MessageMng.IsActive)
            {
                App.PgmSet.MessageMng.Started += new TimerEventHandler(timer_Started);
                App.PgmSet.MessageMng.Elapsed += new TimerEventHandler(timer_Elapsed);
                App.PgmSet.MessageMng.SendEventElapsed += new SendEventHandler(sendMessage_Event);
                App.PgmSet.MessageMng.Start();
            }
        }

        /// <summary>
        /// Subscribed to the Started event in StartMessagePump. Its body is empty, so the start of
        /// the pump causes no action here.
        /// </summary>
        private void timer_Started(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on each pump tick. It drains queued messages one by one and routes each by type:
        /// 32880 sets a flag and sends 32884 to the form, types from 34768 upward go to
        /// InternalCommand, other non-COMMAND types go to the form's SendMessage, and COMMAND
        /// messages go to ToolBarCommand with their text. When the batch ends without a 32880, it
        /// sends 32883. A closing draw area stops the work before, during and after the loop.
        /// </summary>
        private void timer_Elapsed(object sender, EventArgs e)
        {
            int Count = 0;
            bool BreakFromLoop = false;
            MessageBase message = null;

            if (drawArea.IsClosing)
            {
                return;
            }

            // GetNextMessage sets Count through the ref argument, and the loop is driven by Count,
            // not by a null check on message. With an empty queue Count is 0, the loop body never
            // runs, and only the final 32883 command is sent.
            message = App.PgmSet.GetNextMessage(ref Count);
            while (Count > 0)
            {
                // Type 32880 is tested before the 34768 range and the COMMAND check. Setting
                // BreakFromLoop does not leave the loop; later messages in the batch are still
                // dispatched, and the flag only suppresses the closing 32883 command.
                if (message.Type == 32880)
                {
                    BreakFromLoop = true;
                    ParentForm.SendCommand(32884);
                }
                else if (message.Type >= 34768)
                {
                    // Types at or above 34768 are internal numeric commands. message.Parent is
                    // passed on as the parent control id, which InternalCommand(int, int) forwards
                    // to ToolBarCommand after translation.
                    InternalCommand(message.Type, message.Parent);
                }
                else if (message.Type != (int)MessageType.COMMAND)
                {
                    // Any remaining numeric type other than MessageType.COMMAND goes back to the
                    // form unchanged, with no parent id.
                    ParentForm.SendMessage(message.Type);
                }
                else
                {
                    // COMMAND messages carry their command as text in message.Command and are
                    // handled by the toolbar switch with their parent id.
                    ToolBarCommand(message.Command, message.Parent);
                }

                // A handler may begin closing the draw area, for example File.Exit. After such a
                // dispatch the method returns at once, so no further message is read and no
                // closing command is sent to a form that is shutting down.
                if (drawArea.IsClosing)
                {
                    return;
                }
                message = App.PgmSet.GetNextMessage(ref Count);
            }

            if (drawArea.IsClosing)
            {
                return;
            }

            // Worked case: a batch of three messages with no 32880 ends by sending 32883. A batch
            // that contains 32880 sends 32884 during the loop and skips 32883. An empty batch also
            // sends 32883.
            if (!BreakFromLoop)
            {
                ParentForm.SendCommand(32883);
            }
        }

        /// <summary>
        /// Drains the post manager's queue on the calling thread until GetNextPostCommand returns
        /// null. IDs from 34768 upward run as numeric internal commands with parent 0. Lower IDs
        /// run through ToolBarCommand only when they carry text, and an entry without text is
        /// dropped. A 20 ms sleep follows every entry, so five queued commands hold the caller for
        /// at least 100 ms.
        /// </summary>
        public void ProcessPostCommandsOnUiThread()
        {
            while (true)
            {
                // A null result ends the loop. The queue is not snapshotted first, so commands
                // posted while the loop runs are also processed in the same call.
                PostCommand command = PostMng.GetNextPostCommand();

                if (command == null)
                {
                    break;
                }

                // Numeric post commands are checked first. For these the Text field is ignored and
                // the parent passed on is 0, not the draw area's control id.
                if (command.ID >= 34768)
                {
                    try
                    {
                        // Exceptions are reported per command with a context label, and the loop
                        // carries on to the next queued entry. ThreadAbortException is swallowed
                        // without a report.
                        if (Thread.CurrentThread.IsAlive)
                        {
                            InternalCommand(command.ID, 0);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // this ok during testing and closedown
                    }
                    catch (Exception ex)
                    {
                        App.UnhandledException(ex, "EM_CUSTOM_MESSAGE_START");
                    }
                }
                else
                {
                    // In this branch the post command's ID is passed as the parent argument of
                    // ToolBarCommand, and the text is the command itself.
                    if (!string.IsNullOrEmpty(command.Text))
                    {
                        try
                        {
                            ToolBarCommand(command.Text, command.ID);
                        }
                        catch (ThreadAbortException)
                        {
                            // this ok during testing and closedown
                        }
                        catch (Exception ex)
                        {
                            App.UnhandledException(ex, "PostCommandOnUI: " + command.Text);
                        }
                    }
                }

                // The sleep also runs after entries that were dropped for having no text, so every
                // dequeued item adds 20 ms to the call.
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Handles send events raised by the message manager. Numbers 0 and 74 mark a text payload,
        /// which is split with StringTools.GetCommandStringArray and run as a string command with
        /// the event number as parent. Numbers from 34768 upward run as numeric internal commands,
        /// and anything else is forwarded to the form. Every exception is reported under
        /// "sendMessage_Event" and not rethrown into the message manager.
        /// </summary>
        private void sendMessage_Event(object sender, SendEventArgs e)
        {
            try
            {
                if (e.Number == 0 || e.Number == 74)
                {
                    string[] Command = StringTools.GetCommandStringArray(e.Data);
                    // The event number, 0 or 74, becomes the parent value here, not e.Parent as in
                    // the numeric branch below.
                    InternalCommand(Command, e.Number);
                }
                else if (e.Number >= 34768)
                {
                    InternalCommand(e.Number, e.Parent);
                }
                else
                {
                    ParentForm.SendMessage(e.Number);
                }
            }
            catch (Exception ex)
            {
                App.UnhandledException(ex, "sendMessage_Event");
            }
        }
        #endregion in progress
        #region Command Processing

        /// <summary>
        /// Wraps one command string in a single-element array and uses the draw area's own control
        /// id as the parent.
        /// </summary>
        public void ExecuteCommand(string command)
        {
            InternalCommand(new string[] { command }, drawArea.ControlID);
        }

        /// <summary>
        /// Same as the overload above, but the caller supplies the parent id that is passed on to
        /// ToolBarCommand.
        /// </summary>
        public void ExecuteCommand(string command, int parent)
        {
            InternalCommand(new string[] { command }, parent);
        }

        /// <summary>
        /// Internal commands sent as message numbers
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parent"></param>
        public void InternalCommand(int command, int parent)
        {
            // All cases share one handler, and any exception is reported as "internalCommand"
            // without leaving the method. Numbers with no case of their own, and 34768 itself, are
            // turned into a command string by drawArea.TranslateCommand and handled by the toolbar
            // switch.
            try
            {
                switch (command)
                {
                    case 52774:
                        // A full view refresh follows only when SetStateOfControls returns false;
                        // a true result skips it.
                        if (!drawArea.SetStateOfControls(SetState.MandrelCutterRefresh))
                        {
                            drawArea.ViewRefresh();
                        }
                        break;
                    case 52775:
                        // Both branches refresh a region at the same first argument, 450, with the
                        // same last two arguments, 1200 and 500. Only the second argument differs:
                        // 290 on Android and 150 elsewhere.
                        if (Platform.IsAndroid)
                        {
                            drawArea.ViewRefresh(450, 290, 1200, 500);
                        }
                        else
                        {
                            drawArea.ViewRefresh(450, 150, 1200, 500);
                        }
                        break;
                    // This case does exactly what the default branch does. It is listed separately
                    // but takes no different path.
                    case 34768:
                        ToolBarCommand(drawArea.TranslateCommand(command), parent);
                        break;
                    case 52770:
                        // 52770 opens the default pop-up menu (null name) and 52771 opens the one
                        // named "Rotate.Popup".
                        drawArea.CommandPopUpMenu(null);
                        break;
                    case 52771:
                        drawArea.CommandPopUpMenu("Rotate.Popup");
                        break;
                    default:
                        ToolBarCommand(drawArea.TranslateCommand(command), parent);
                        break;
                }
            }
            catch (Exception ex)
            {
                App.UnhandledException(ex, "internalCommand");
            }
        }

        /// <summary>
        /// next tool command and in the built in commands.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parent"></param>
        public void InternalCommand(string[] command, int parent)
        {
            // Outside DGS mode the raw first element is checked by AllowCommand before any
            // normalisation and outside the try block. Callers therefore must pass a non-empty
            // array whose first element is not null; in DGS mode no gate applies here.
            if (!App.PgmSet.IsDgs &&
                !AllowCommand(command[0]))
            {
                return;
            }

            try
            {
                // remove delay time from tick commands
                if (!string.IsNullOrEmpty(command[0]))
                {
                    bool drawAll = false, refreshTool = false;
                    // cmd is a normalised copy used only to pick the switch case. The untouched
                    // array goes to the tools and to the default branch, so tools still see the
                    // original text, including any trailing digit.
                    string cmd = command[0];

                    if (!string.IsNullOrEmpty(cmd) && !cmd.StartsWith("Menu"))
                    {
                        // One trailing digit is removed from names that do not start with "Menu",
                        // and then a trailing "Ex" is removed. Examples: "Tick3" becomes "Tick",
                        // "NewLineEx" becomes "NewLine", and "StoreEx2" becomes "StoreEx" and then
                        // "Store". Only one digit goes, so "Tick12" becomes "Tick1", matches no
                        // case and falls through to the default.
                        if(Char.IsDigit(cmd[cmd.Length-1]))
                        {
                            cmd = cmd.Substring(0, cmd.Length - 1);
                        }
                    }

                    if (cmd.EndsWith("Ex"))
                    {
                        cmd = cmd.Substring(0, cmd.Length - 2);
                    }

                    switch (cmd)
                    {
                        case "<Serial>":
                        case "Serial":
                            // When CommandStorePan accepts the serial payload, the view pans.
                            // Otherwise the DGS manager gets a "serial.idle" event, so the check
                            // runs on the main thread after the serial event. In both cases the
                            // draw area then receives the normalised name through ToggleEvent.
                            if (drawArea.CommandStorePan(command))
                            {
                                drawArea.CommandPan();
                            }
                            else
                            {
                                // used as a way to check on main thread after serial event to see if DataEntrySection should be shown
                                drawArea.DgsMng.ToggleEvent(drawArea, "serial.idle");
                            }
                            drawArea.ToggleEvent(cmd);
                            break;
                        case "Log.Message":
                            // Reads command[1], so a Log.Message command must carry its text as a
                            // second element.
                            App.PgmSet.ConsoleMng.WriteLine(command[1]);
                            break;

                        case "ZoomScale":
                            // ZoomScale sets refreshTool instead of drawAll, so afterwards the
                            // 32870 redraw-all message is posted rather than the 32872 redraw.
                            drawArea.ToolGetActive().NewEntity(drawArea, command);
                            refreshTool = true;
                            break;
                        case "Start.Edit.Code.Settings":
                            drawArea.CommandCodeSettings();
                            break;

                        case "StartEditDXFNames":
                            // Student mode stops here before anything is posted. Otherwise the
                            // sequence posts a redraw, opens the DXF names editor, posts another
                            // redraw and then runs the plot settings command. The two
                            // settings-chain cases below follow the same order with a different
                            // editor in the middle.
                            if (drawArea.IsStudentCheck())
                            {
                                break;
                            }
                            CommandPostReDraw();
                            CommandDXFNames();
                            CommandPostReDraw();
                            CommandPlotSettings();
                            break;
                        case "StartAnnoSettingsFromPlotSettings":
                            CommandPostReDraw();
                            CommandAnnotationSettings();
                            CommandPostReDraw();
                            CommandPlotSettings();
                            break;

                        case "StartLoadPlotSettingsName":
                            // Pending post-back entries are cleared before the load runs, so
                            // results queued for the earlier editor are not applied afterwards.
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
                            // Entity, query, edit, store and apply commands all pass the full
                            // argument array to the active tool's NewEntity. The form's timer is
                            // then started and drawAll posts one 32872 redraw once the switch
                            // ends.
                            drawArea.ToolGetActive().NewEntity(drawArea, command);
                            ParentForm.StartGPTimer();
                            drawAll = true;
                            break;
                        case "Tick":
                            // Tick has its own try so that a tool failure is reported here and
                            // does not reach the outer catch, which would commit any active undo
                            // command. A tick never requests a redraw.
                            try
                            {
                                drawArea.ToolGetActive().NewEntity(drawArea, command);
                            }
                            catch (Exception ex)
                            {
                                App.UnhandledException(ex, "internalCommand");
                            }
                            drawAll = false;
                            break;
                        case "InputChanged":
                        case "InputChangedStart":
                        case "InputChangedTable":
                            // For input changes and ClearInput, the active tool's return value
                            // decides whether the 32872 redraw is posted.
                            drawAll = drawArea.ToolGetActive().InputChanged(drawArea, command);
                            break;
                        case "ClearInput":
                            drawAll = drawArea.ToolGetActive().ClearInput(drawArea, command);
                            break;
                        case "InputFocus":
                            drawAll = false;
                            // Reads command[1] as the name of the input to focus. No redraw
                            // follows.
                            drawArea.ToolGetActive().FocusInput(drawArea, command[1]);
                            break;
                        case "Redraw.Show":
                            // This case catches Redraw.Show before it can reach the ToolBarCommand
                            // Redraw.Show case. Outside DGS it sends "Show" to the form; in DGS
                            // mode it does nothing.
                            if (!App.PgmSet.IsDgs)
                            {
                                ParentForm.SendCommand("Show");
                            }
                            break;
                        case "ERROR":
                            // Shows command[1] in a yes/no box. The answer is not used.
                            MessageBox.AskYesNo(command[1] + " INTERNAL: Drawing Command Error");
                            break;
                        default:
                            // Unmatched commands go to the toolbar switch with the original first
                            // element, not the normalised cmd. A trailing digit or "Ex" is
                            // therefore still there when ToolBarCommand matches, for example
                            // "Menu.100".
                            ToolBarCommand(command[0], parent);
                            break;
                    }
                    // At most one redraw message is posted per command, and refreshTool takes
                    // precedence over drawAll.
                    if (refreshTool)
                    {
                        CommandPostReDrawAll();
                    }
                    else
                    if (drawAll)
                    {
                        CommandPostReDraw();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with the true flag. If an undo command was left open, it
                // is committed and the drawing lock released, so later commands are not blocked by
                // AllowCommand's undo check.
                ProgramException.UnhandledException(ex, true);
                if (UndoRedoManager.IsCommandActive)
                {
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }
        }

        /// <summary>
        /// Resolves a menu or toolbar command. First comes hold-button handling, then routing with
        /// the hold suffix, then the AllowCommand gate, then balloon redirection, and finally one
        /// large switch. Unlike InternalCommand(string[]), the gate here applies in DGS mode too.
        /// Commands that match no case are offered to DGS menu routing and then to the active
        /// tool's ToggleSwitch.
        /// </summary>
        public void ToolBarCommand(string cmdin, int parent)
        {
            // A null or empty command only asks the form to refresh. That call also clears the
            // Startup flag.
            if (string.IsNullOrEmpty(cmdin))
            {
                drawAreaRefresh();
                return;
            }

            // this is how the hold button operates. 
            if (cmdin.StartsWith("Menu.300.311.Hold"))
            {
                // The bare hold commands do nothing, and the two ".000999" forms cancel the active
                // tools. Any other hold-prefixed name is offered to
                // drawArea.CommandSecretSquirrel, and a true result cancels tools and returns.
                switch (cmdin)
                {
                    case "Menu.300.311.Hold":
                    case "Menu.300.311.Hold.B":
                        return; // no actions.
                    case "Menu.300.311.Hold.B.000999":
                    case "Menu.300.311.Hold.000999":
                        drawArea.ToolCancel();
                        return;
                    default:
                        if (drawArea.CommandSecretSquirrel(cmdin))
                        {
                            drawArea.ToolCancel();
                            return;
                        }
                        break;
                }

                // Reached for hold commands that matched no case above and were declined by the
                // draw area. All tools are cancelled and "Menu.Exit.Hold" is posted 200 ms later,
                // which CommandDGSMenuChange treats as a console reset.
                drawArea.ToolCancel(); // cancel all tools
                drawArea.PostCommand("Menu.Exit.Hold", 200);
                return;
            }

            // From here on only the routed name Cmdout is used. Both the gate and the switch see
            // the result of App.Routing.GetWithSuffix, not the name that was passed in.
            string Cmdout = this.App.Routing.GetWithSuffix(cmdin, Routing.COMMAND_HOLD_SUFFIX);

            // A blocked command still refreshes the form, so any pressed button image is redrawn
            // after the message box from AllowCommand.
            if (!AllowCommand(Cmdout))
            {
                drawAreaRefresh();
                return;
            }

            // note: to execute this from another menu and return. Example return Pintest from
            // Tools menu execute ShowBalloon.Tools.Cmd0000.Open.Pintest.
            if (Cmdout.StartsWith("ShowBalloon."))
            {
                // "ShowBalloon." is 12 characters long, so Substring(12) passes the rest as the
                // balloon name. "ShowBalloon.Tools.Cmd0000.Open.Pintest" becomes
                // "Tools.Cmd0000.Open.Pintest". A redraw-all is then posted 20 ms later.
                drawArea.Owner.ShowBalloon(Cmdout.Substring(12), false);
                drawArea.PostCommandReDrawAll(20);
                return;
            }

            switch (Cmdout)
            {
                case "ReStart":
                    // Restarts the active tool with an empty argument and posts the 32870
                    // redraw-all message.
                    drawArea.ToolGetActive().ToolReStart("", drawArea);
                    CommandPostReDrawAll();
                    break;
                case "LogCurrentJob":
                    drawArea.LogCurrentJob();
                    break;
                case "CommandRefreshAnnotation":
                    drawArea.CommandRefreshAnnotation();
                    break;

                case "Set.ToolRefresh": // stop any timer changes - used after alert box
                    drawArea.ToolMng.RefreshNow = true;
                    break;

                case "Set.Console.Image.In.Cache":
                    drawArea.DrawArea_OnPaint_SetConsoleBackground();
                    // also triggers a redraw of the consule only
                    drawArea.PostCommandReDrawAllConsole(50);
                    break;
                case "Save.Config":
                case "Save.Config.Current":
                    drawArea.SaveCurrentProfile(Cmdout);
                    break;
                case "Save.Console.File":
                    drawArea.SaveConsoleFile(true, false); // never redraw all on serial, redraw.console is sent on os. open file command
                    break;

                case "Redraw.Console":
                    // When a complete view paint is not yet allowed, the command posts itself
                    // again 200 ms later and does a plain view refresh. It keeps retrying until
                    // painting is permitted.
                    if (!drawArea.DcmMng.PaintMng.IsCompleteViewPaintAllowed)
                    {
                        drawArea.PostCommand("Redraw.Console", 200);
                        drawArea.ViewRefresh();
                        break;
                    }
                    // Once painting is allowed, the console is refreshed at once. A full redraw
                    // follows 20 ms later only when the DGS communications priority is off.
                    drawArea.ViewRefreshConsole();
                    if (!drawArea.DgsMng.IsCommsPriorityOn)
                    {
                        drawArea.PostCommandReDrawAll(20);
                    }
                    break;

                case "ReDraw.FileOpen":
                case "Context.More": // needed when too many attributes and lines are clipped
                    // Both cases refresh the console and post a redraw-all after 20 ms. Only
                    // ReDraw.FileOpen also toggles the DGS switch of the same name first.
                    if (Cmdout == "ReDraw.FileOpen")
                    {
                        drawArea.DgsMng.ToggleSwitch(drawArea, Cmdout);
                    }
                    drawArea.ViewRefreshConsole();
                    drawArea.PostCommandReDrawAll(20);
                    break;

                case "StoreNew":
                    ParentForm.SendCommand(Cmdout);
                    break;

                case "ReloadAll": // just pan uses this.
                    ToolMng.ToolReloadAll(drawArea);
                    drawAreaRefresh(); // self draws
                    break;

                case "File.Open.Next":  // the only way to open a new file
                    // The save-changes check runs first, and a cancelled save leaves the current
                    // document and NextJobToOpen untouched.
                    if (!CheckForChangedFileUpdate())
                    {
                        break;
                    }
                    // OpenDocument, called with undo enabled, finds this command active and
                    // commits it before starting its own "OpenFile" command. The open therefore
                    // ends up in its own undo command, and the history is cleared afterwards in
                    // any case.
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "FileOpen"))
                    {
                        // NextJobToOpen is cleared only when the request is accepted. A name that
                        // SetOpenExisting rejects stays queued.
                        if (App.OpenFileRequest.SetOpenExisting(DocMng.NextJobToOpen))
                        {
                            // we are in the UI thread so we are allowed to start this function without the MessagePumpInProgress
                            OpenDocument();
                            DocMng.NextJobToOpen = "";
                        }
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    // A full rebuild is requested after each File.Open.Next, whether or not a file
                    // was opened.
                    UndoRedoManager.ClearHistory();
                    drawArea.DcmMng.PaintMng.RebuildAllRequested = true;
                    break;
                case "Save.Settings":
                    drawArea.CommandSaveSettings();
                    break;

                case "RebuildAllNoConsole":
                case "RebuildAll":
                case "RebuildAll.DGS":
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
                    PostMng.ProcessRenameStack();
                    break;
                case "Focus.Last.Tool":
                    CommandFocusLastTool();
                    break;

                case "Reset.Scale.To.One":
                    // Resets the text scale to exactly 1 and then zooms to the drawing extents
                    // with the arguments shown.
                    drawArea.CommandResetTextScale(1);
                    drawArea.CommandZoomExtents(false, "View.All", 95, true);
                    break;
                case "Reset.Scale":
                    drawArea.CommandResetTextScale();
                    break;
                case "Redraw.Refresh.Center.Only":
                    // Refreshes an 800 by 800 square centred on the device view. For a 1920 by
                    // 1080 view the call is ViewRefresh(560, 140, 800, 800).
                    Size MaxSize = drawArea.GetDeviceViewSize();
                    drawArea.ViewRefresh(MaxSize.Width / 2 - 400, MaxSize.Height / 2 - 400, 800, 800);
                    break;
                case "Redraw.All.Mouse.Move":
                    // ToolGetActive(true) is used here, and the tool gets the "Cut.Force.Move"
                    // switch before the mandrel/cutter control state is refreshed.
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
                    // All redraw variants share this block and are told apart by name.
                    // Redraw.All.Scale zooms to scale first. Redraw.Refresh.Only refreshes, posts
                    // Redraw.Show and skips draw-all. Redraw.Show sends "Show" only while no tools
                    // exist. Redraw.All.Console re-enables view refresh and redraws the console.
                    // Every variant except Refresh.Only then sets draw-all on the paint manager.
                    bool Redraw = true;

                    if (Cmdout == "Redraw.All.Scale")
                    {
                        drawArea.CommandZoomScale(new ZoomAttributes());
                    }

                    if (Cmdout == "Redraw.Refresh.Only")
                    {
                        Redraw = false;
                        drawAreaRefresh();
                        // Refresh.Only chains into Redraw.Show 50 ms later instead of asking for a
                        // full paint now.
                        drawArea.PostCommand("Redraw.Show", 50);
                    }

                    if (Cmdout == "Redraw.Show")
                    {
                        if (ToolMng.Count == 0)
                        {
                            // when starting program do not use any self erase mode. draw everything with Redraw.Show call.
                            ParentForm.SendCommand("Show");
                        }
                    }

                    if (Cmdout == "Redraw.All.Console")
                    {
                        drawArea.DcmMng.SetPaintMngAllowViewRefresh(true); 
                        drawArea.ReDrawAllConsole();
                    }

                    if (!Redraw)
                    {
                        break;
                    }
                    // Redraw.All additionally refreshes the tool so that toolbar buttons show
                    // their current state.
                    drawArea.DcmMng.SetPaintMngDrawAll(true);
                    if (Cmdout == "Redraw.All")
                    {
                        // force buttons to update
                        drawArea.CommandRefreshTool();
                    }
                    break;
                case "Redraw.All.Pan.1":
                    drawArea.SetRedrawAndMouseRefresh();
                    break;
                // various other items
                case "ResetCurrentTool":
                    drawArea.ToolResetActiveTool();
                    drawAreaRefresh();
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
                    // Holding the key in ControlModifierKey while choosing Open shows the
                    // recent-file preview browser. Otherwise the normal open path runs.
                    if ((int)drawArea.GetModifierKeys() == ControlModifierKey)
                    {
                        CommandFilePreview();
                    }
                    else
                    {
                        CommandOpen();
                    }
                    break;
                case "toolStripSave":
                case "File.Save":
                    CommandSave();
                    break;
                case "File.SaveAs":
                    CommandSaveAs();
                    break;
                case "File.SaveExport":
                    CommandExport();
                    break;
                case "File.Setout":
                case "File.Setout.DTR":
                    CommandSetout(Cmdout);
                    break;
                case "File.Merge":
                    CommandMerge();
                    break;
                case "File.JobSummary":
                case "Tools.CodeFile":
                    CommandJobSummary(Cmdout);
                    break;

                case "File.ErrorCheck":
                    CommandErrorCheck(Cmdout);
                    break;
                case "File.Close":
                case "File.Exit":
                case "SettingsLicence.Settings-License-Button":
                    // ValroNia.Validate.Timeout will fire the windows message
                    drawArea.ViewRefresh();
                    // The form is not closed here. The view is refreshed, and a close switch is
                    // set on the form: "Form.Close.Web" for the licence button and "Form.Close"
                    // for the close and exit commands.
                    string CloseDelayedCommand = (Cmdout == "SettingsLicence.Settings-License-Button" ?
                        "Form.Close.Web" : "Form.Close");

                    ParentForm.SetSwitch(CloseDelayedCommand, true);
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
                    drawArea.CommandCutCopyPaste(Cmdout);
                    break;
                case "Edit.MoveToFront":
                    CommandMoveToFront();
                    break;
                case "Edit.MoveToBack":
                    CommandMoveToBack();
                    break;
                case "Edit.SelectAll":
                    // After selecting every item, the whole drawing is redrawn and the selection
                    // count is shown in the status bar.
                    drawArea.LayerMng.SelectAll();
                    drawArea.ReDrawAll();
                    drawArea.StatusMessageSelectionCount();
                    break;
                case "Edit.UnSelectAll":
                    drawArea.UnSelectAll(true);
                    break;
                case "Edit.PointSelectionLoad":
                    CommandPointSelectionLoad();
                    break;

                case "toolStripRedraw":
                case "View.Redraw":
                    drawArea.ViewRefreshRebuild();
                    break;

                case "toolStripViewAll":
                case "View.All":
                case "Menu.400.433":
                    drawArea.CommandZoomExtents(Cmdout); // don't redraw with mouse.
                    break;
                case "View.ZoomIn":
                    // Zoom in and out each highlight their console button and then zoom by a step
                    // of 10 in the matching direction.
                    drawArea.SelectConsoleButton("Menu.400.226", false);
                    drawArea.CommandZoom(true, 10);
                    break;

                case "View.Zoom.Reset":
                    // Zooms out by 10 and then back in by 10, so the view returns to the current
                    // zoom level and is redrawn in the process.
                    drawArea.CommandZoom(false, 10);
                    drawArea.CommandZoom(true, 10);
                    break;
                case "View.Zoom.nnn":
                    drawArea.CommandZoomToCurrentPercentage(true);
                    break;
                case "View.ZoomOut":
                    drawArea.SelectConsoleButton("Menu.400.225", false);
                    drawArea.CommandZoom(false, 10);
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
                    CommandZoomBox();
                    break;
                case "toolStripViewScale":
                case "Edit.Find":
                case "View.Scale":
                    CommandZoomScale();
                    break;
                case "toolStripViewNumbers":
                    // The toolbar button for numbers is an alias of View.Numbers, with redraw
                    // enabled.
                    CommandViewItemChange("View.Numbers", true);
                    break;
                case "View.ToolBar.Add":
                case "View.ToolBar.Hide.All":
                case "View.ToolBar.Hide":
                case "View.ToolBar.Image":
                case "View.ToolBar.Text":
                case "View.ToolBar.Update":
                case "MouseRefreshNow":
                    ParentForm.SendCommand(Cmdout);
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
                    // View toggles pass true for redraw, while the snap toggles below pass false,
                    // because switching a snap mode does not change what is drawn.
                    CommandViewItemChange(Cmdout, true);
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
                    CommandViewItemChange(Cmdout, false);
                    break;

                case "toolStripDrawPoint":
                case "Draw.Point":
                    CommandPoint("None");
                    drawArea.PostCommandReDrawAllConsoleDelay();  // will show snap grid if turned on.
                    break;
                case "toolStripDrawLine":
                case "Draw.Line":
                case "Draw.Line.Plus":
                    drawArea.ToolStart(DrawToolType.Line, Cmdout);
                    break;
                case "toolStripDrawOffset":
                case "Draw.OffsetLine":  // works in console.
                    CommandOffsetLine();
                    break;

                case "Draw.OffsetPoint":
                    CommandOffsetPoint();
                    break;
                case "Draw.OffsetPointBatch": // works in console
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
                    CommandChamfer(Cmdout); // works in console
                    break;
                case "Change.Localisation":
                    drawArea.CommandLocalisation(false);
                    break;
                case "Draw.String":
                    drawArea.CommandString(false, false);
                    break;

                case "Text.Table.Create":
                case "05.Change.Table.Create":
                    drawArea.CommandString(false, true);
                    break;
                case "Text.Table.Modify":
                    drawArea.CommandString(true, true);
                    break;
                case "Arc.TrimExtend":
                    CommandTrimExtendArc();
                    break;
                case "toolStripArc3Point":
                case "Arc.3Point":
                    CommandArc(3);
                    break;
                case "toolStripArc2Point":
                case "Arc.2Point":
                    CommandArc(2);
                    break;
                case "toolStripCircle":
                case "Arc.Circle":
                    CommandArc(1);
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
                    drawArea.ToolStart(DrawToolType.ImageCutOut);
                    break;
                case "Draw.Polygon":
                    drawArea.ToolStart(DrawToolType.Polygon);
                    break;
                case "tsbFilledRectangle":
                    drawArea.ToolStart(DrawToolType.Rectangle);
                    break;
                case "toolStripText":
                case "Text.Add":
                    drawArea.CommandText(false);
                    break;
                case "Text.Modify":
                    drawArea.CommandText(true);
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
                    drawArea.CommandDeleteSelection();
                    break;
                case "Erase.Layer":
                    CommandEraseLayer();
                    break;
                case "Erase.Triangle":
                    CommandEraseTriangle();
                    break;
                case "Erase.Annotation":
                    // Erase.Annotation reuses the annotation delete function,
                    // "30.Change.Annotate.Delete", instead of a separate erase path.
                    CommandChangeAnnotation("30.Change.Annotate.Delete");
                    break;
                case "Erase.Annotation.Layers":
                    drawArea.ToolStartModalToolWithForm(Cmdout, ToolModalType.DeleteAnnotationLayers);
                    break;
                case "Change.Datum":
                case "Change.Move":
                case "80.Move":
                    CommandChangeDatum();
                    break;
                case "Change.Rotate":
                case "82.Rotate":
                    drawArea.ToolStart(DrawToolType.Rotate, Cmdout);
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
                    CommandMirror(Cmdout);
                    break;

                case "Change.RegressionLinear":
                case "Change.RegressionCurve":
                case "Change.MeanPoints":
                    CommandRegression(Cmdout);
                    break;
                case "Menu.900.950":
                    drawArea.ToolStart(DrawToolType.ImageCutOut, Cmdout);
                    break;
                case "Draw.RotateTo":
                    drawArea.ToolStart(DrawToolType.Rotate, Cmdout);
                    break;
                case "Draw.RotateBy":
                    CommandRotateBy(Cmdout);
                    break;

                case "10.GeoRefImage":
                case "Image.GeoRefImage":
                    drawArea.ToolExStart(new ToolTransformImage(App, "", DrawToolType.TransformImage));
                    break;

                case "90.Edit":
                case "90.Query":
                case "89.Query.Table":
                case "Query.Attributes":
                    drawArea.CommandEdit(true, Cmdout);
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
                    drawArea.ToolStart(new ToolTrimExtend(App, Cmdout, DrawToolType.TrimExtend));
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
                    CommandStringChange(Cmdout);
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
                    CommandChangeAnnotation(Cmdout);
                    break;
                case "90.Change.Annotate.Settings":
                case "Tools.AnnotateSettings":
                case "View.Anno.Settings":
                    CommandAnnotationSettings();
                    break;

                case "toolStripQueryPoint":
                case "Query.Point":
                    drawArea.CommandQueryPoint();
                    break;
                case "toolStripQueryLine":
                case "Query.Line":
                    drawArea.CommandQueryLine();
                    break;
                case "toolStripQueryArc":
                case "Query.Arc":
                    drawArea.CommandQueryArc();
                    break;
                case "toolStripPointArcOffset":
                case "Query.ArcOffset":
                    drawArea.CommandQueryArcOffset();
                    break;
                case "toolStripPointOffset":
                case "Query.Offset":
                    drawArea.CommandQueryOffset();
                    break;
                case "Query.Area":
                    drawArea.CommandQueryArea();
                    break;
                case "Terrain.Create":
                    CommandTerrainCreate(); //creates new contour file
                    break;
                case "Terrain.Settings":
                    CommandTerrainSettings();
                    break;
                case "Terrain.Volume":
                    CommandTerrainVolume();
                    break;
                case "Terrain.Section":
                case "Terrain.Section.Fast":
                    drawArea.CommandTerrainSection(Cmdout);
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
                    CommandHelpTutorial(Cmdout);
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
                    CommandWebSite(Cmdout);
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
                    // These commands first make sure the message pump runs with the application
                    // delay and then forward the command to the form. A pump that is already
                    // active is left as it is.
                    StartMessagePump(App.DelayInMilliSeconds);  // for these, need a dealy so button wil show push. 
                    ParentForm.SendCommand(Cmdout);
                    break;
                case "Edit.PointAttributes":
                    drawArea.ToolGetActive().ToggleSwitch(drawArea, "50.Enter.Point.Attributes");
                    break;

                case "Tool.Cancel":
                    CommandCancelTool();
                    break;
                case "Context.Clear.All":
                    // Turns off starting a tool after a mouse-down before the active tool receives
                    // the clear-all switch.
                    drawArea.StartToolAfterMouseDown(false);
                    drawArea.ToolGetActive().ToggleSwitch(drawArea, Cmdout);
                    break;
                case "resetProgressBar":
                    drawArea.ToolGetActive().ToggleSwitch(drawArea, Cmdout);
                    break;
                case "File.RevertMC6":
                    break;
                default:
                    // A routed name that contains the hold suffix is reposted 20 ms later as its
                    // base command, so the base name goes through this method again.
                    if (Cmdout.Length > 5 && Cmdout.Contains(Routing.COMMAND_HOLD_SUFFIX))
                    {
                        drawArea.PostCommand(Routing.GetBaseCommand(Cmdout), 20);
                        return;
                    }
                    // Exactly eight characters starting with "Menu." selects a DGS console menu.
                    // "Menu.100" or "Menu.902" match; "Menu.100.1", ten characters long, goes to
                    // the active tool instead.
                    if (Cmdout.Length == 8 && Cmdout.StartsWith("Menu."))
                    {
                        CommandDGSMenuChange(Cmdout);
                        return;
                    }

                    // The active tool gets the last chance. If it declines and the name contains
                    // "DataEntryPanel", the form receives it; any other declined name is dropped
                    // without a message.
                    if (!drawArea.ToolGetActive().ToggleSwitch(drawArea, Cmdout))
                    {
                        if (Cmdout.Contains("DataEntryPanel"))
                        {
                            ParentForm.SendCommand(Cmdout);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true for every command during startup and for whitelisted names. Otherwise it
        /// refuses while the active tool is the file-operations tool or an undo command is open,
        /// and in that case it also writes a status message, adds a job log line and shows a
        /// message box. All tests are case-sensitive.
        /// </summary>
        private bool AllowCommand(string data)
        {
            if (Startup)
            {
                return true;
            }

            // Substring tests come first, so any name containing one of these words passes.
            // "Show.Messages" and "Log.Message" pass through "Message". "ReDraw.FileOpen" does not
            // pass, because "Redraw" is matched case-sensitively.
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

            // Exact matches cover the open, merge, new and rename commands, which are needed while
            // a file operation or undo command is pending.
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
            // Prefix tests are broad. "SettingsLicence.Settings-License-Button" passes through
            // "Set", and every "View." command passes through "View".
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

            // Allow is true for any command not caught by the lists above unless one of the two
            // busy conditions holds. The file-operations tool is checked first, and the undo test
            // runs only when that one does not apply.
            bool Allow = true;
            if (drawArea.ToolGetActiveType() == DrawToolType.FileOperations)
            {
                drawArea.StatusMessage("Error.Tool.Operation", "");
                drawArea.JobLogMng.WriteLine("Tool waiting for file operation to complete. Function: " + data);
                Allow = false;
            }
            else
            if (UndoRedoManager.IsCommandActive)
            {
                drawArea.StatusMessage("Error.Tool.Operation", "");
                drawArea.JobLogMng.WriteLine("Tool waiting for permission to complete function: " + data);
                Allow = false;
            }

            // Both busy cases end in the same message box, which names the active tool's ToString
            // and the refused command.
            if (!Allow)
            {
                MessageBox.Show(" Current Tool: " + drawArea.ToolGetActive().ToString() +
                    " Next Tool: " + data +
                    ". Close the current tool or press escape to reset all open tools.");
            }

            return Allow;
        }

        public void CommandCancelTool()
        {
            drawArea.ToolCancel();
            drawArea.ViewRefresh();
        }

        public void CommandJobSummary(string command)
        {
            drawArea.ToolStartModalToolWithForm(command, ToolModalType.JobSummary);
        }


        public void CommandErrorCheck(string command)
        {
            // The yes/no prompt text depends on whether the document has unsaved changes. Either
            // way the check runs only after the user answers yes.
            bool AddErrorToFile = false;
            if (DocMng.Dirty)
            {
                AddErrorToFile = MessageBox.AskYesNo(WELSATRO_Resources.GetString("mc.ErrorCheck.01"));
            }
            else
            {
                AddErrorToFile = MessageBox.AskYesNo(WELSATRO_Resources.GetString("mc.ErrorCheck.02"));
            }

            if (AddErrorToFile)
            {
                drawArea.JobLogMng.WriteTabbedDateLine(WELSATRO_Resources.GetString("mc.ErrorCheck.E1"));
                // The check runs inside its own "ErrorCheck" undo command, bracketed by start and
                // finish lines in the job log. Afterwards a delayed rebuild is posted and the
                // message window opens to show the results.
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "ErrorCheck"))
                {
                    drawArea.CommandErrorCheck();
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
                drawArea.JobLogMng.WriteTabbedDateLine(WELSATRO_Resources.GetString("mc.ErrorCheck.E9"));
                drawArea.PostCommandRebuildDelay();
                CommandMessageWindow();
            }
        }

        public void CommandShowMessageLog()
        {
            drawArea.StatusMessagePostBack();
            drawAreaRefresh();
        }

        public void CommandDGSMenuChange(string cmd)
        {
            // The shorter overloads pass null for the goto and return commands, false for saveData
            // and true for clearRouting.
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

        public void CommandDGSMenuChange(string cmd, string gotoCmd, string returnCmd, bool saveData, bool clearRouting)
        {
            // Menu.Exit is offered to the active tool first, and a true result means the tool
            // consumed it and no console opens. Menu.Exit.Hold, Menu.902 and Menu.903 reset the
            // console instead of routing.
            bool isConsoleReset = false;
            if (cmd == "Menu.Exit")
            {
                if (drawArea.ToolGetActive().ToggleSwitch(drawArea, cmd))
                {
                    // do not start this console
                    return;
                }
            }
            else
            if (cmd == "Menu.Exit.Hold" || cmd == "Menu.902" || cmd == "Menu.903")
            {
                isConsoleReset = true;
            }

            // A console reset clears the open-in-progress flag, passes the command to the active
            // tool, clears all tools and reopens a console without stopping the flash.
            // Menu.Exit.Hold reopens "Menu.100"; the other two reopen their own menu.
            if (isConsoleReset)
            {
                drawArea.DgsMng.IsConsoleOpenInProgress = false;
                drawArea.ToolGetActive().ToggleSwitch(drawArea, cmd);
                drawArea.ClearAllTools(cmd);
                CommandOpenConsole(cmd == "Menu.Exit.Hold" ? "Menu.100" : cmd, false);

                return;
            }

            // Console drawing is paused because the routing, saving and file setup below take
            // time.
            drawArea.PauseRefreshRequired = true;  // these take time and so the console drawing must be delayed

            // Routing and the console file save run before the tool-change guard below. A warning
            // that returns early therefore still leaves both done.
            App.Routing.Add(cmd, gotoCmd, returnCmd, clearRouting);
            drawArea.SaveConsoleFileOnCommandChange(cmd, saveData);

            // For the two "267" menus, a DGS tool setup in progress shows a warning balloon and
            // stops before the console opens.
            if (cmd == "Menu.221.267" || cmd == "Menu.223.267")
            {
                if (drawArea.DgsMng.DgsToolMng.IsToolSetupInProgress)
                {
                    ParentForm.ShowBalloon("DGS.Tool.Change.Warning");
                    return;
                }
            }
            else
            if (cmd == "Menu.150.154" || cmd == "Menu.150.154.B")
            {
                // With a stored data-file path, the document takes that name, and when
                // SetDocumentName accepts it the validated full name is stored back. Without a
                // stored path, the last-file path is cleared. The console tool images are reset in
                // both cases.
                if (!string.IsNullOrEmpty(drawArea.DgsMng.GetLastDataFilePath()))
                {
                    if (DocMng.SetDocumentName(drawArea.DgsMng.GetLastDataFilePath()))
                    {
                        drawArea.DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName());
                    }
                }
                else
                {
                    drawArea.DgsMng.ClearLastFilePath();
                }
                // set tool button images
                drawArea.DgsMng.ResetConsoleToolImages();
            }
            DocMng.NextNewDocName(false, 0); //confuses save as process
            // The console opens with its flash stopped. "DGS.Open.End" is posted 50 ms later, once
            // the console load has had time to run.
            CommandOpenConsole(cmd, true);
            drawArea.PostCommand("DGS.Open.End", 50); // set file handling to exclusive and allow refresh
        }

        public void CommandOpenConsole(string cmd, bool stopFlash)
        {
            /* this section is needed for the first program to load. if console is set to low
             * res mode then the next section will not work. For FastMesh start with low resolution
             * console on. Load SD card then close console*/

            // call with null for filename also works
            if (drawArea.OpenConsoleFileInitial(cmd,stopFlash))
            {
                // try this 5 times
                for (int k = 0; k < 5; k++)
                {
                    // When the initial console open reports true, a new document is created with
                    // up to five attempts, and an open undo command is committed between failed
                    // attempts. CommandNewFromUser returns false only when the DGS path throws, so
                    // the loop usually ends on the first pass.
                    if (CommandNewFromUser())
                    {
                        break;
                    }
                    if (UndoRedoManager.IsCommandActive)
                    {
                        UndoRedoManager.Commit();
                    }
                }

                // The console file is opened after the new document attempts, whether or not one
                // of them succeeded.
                drawArea.OpenConsoleFile(cmd);
            }
        }

        public bool CommandNewFromUser()
        {
            // View refresh is suspended before the document is replaced, and the next new-document
            // name is prepared without the save-changes check.
            drawArea.DcmMng.PaintMng.SuspendViewRefresh = true;
            DocMng.NextNewDocName(false, 0); // don't check on save since the user is asking for a new file.
            bool NewOk = false;

            // In DGS mode, tools are cancelled and the file-operations tool is started before the
            // new document is made, with undo and template choices taken from DGS settings. Any
            // exception cancels tools and returns false.
            if (App.PgmSet.IsDgs)
            {
                try
                {
                    drawArea.ToolCancel(false);
                    drawArea.ToolStart(DrawToolType.FileOperations);
                    // UseUndoRedoOnOpen is passed as useundo, but CommandNew sets useundo to true
                    // on entry, so only the template setting changes its behaviour.
                    NewOk = CommandNew(drawArea.DgsMng.UseUndoRedoOnOpen, true, !drawArea.DgsMng.UseTemplateOnOpen);   // not a web service call
                }
                catch
                {
                    drawArea.ToolCancel(false);
                    return false;
                }
            }
            else
            {
                drawArea.ToolStart(DrawToolType.FileOperations);
                NewOk = CommandNew(true, true, false);   // not a web service call
            }

            // In DGS the tools are cancelled outright. Otherwise a successful new document resets
            // job-summary plotting, closes the file-operations tool, posts ReloadAll and
            // optionally opens the job summary or starts the point tool with defaults. A failed
            // one only closes the file-operations tool.
            if (drawArea.IsDgs)
            {
                drawArea.ToolCancel(false); // last component think's it has an error because no form to close. 
            }
            else
                if (NewOk)
            {
                // no need to post any changes here because the Post Back tool events are ignored for the file operations tool.
                // but this command may be implemented by the old open file process so don't take chances.
                App.PgmSet.GetPlotSettings.PlotFromJobSummary = false;
                drawArea.ToolCancel(DrawToolType.FileOperations);
                drawArea.ToolGetActive().PostCommand(drawArea, "ReloadAll");

                if (App.PgmSet.GetToolSettings.JobSummaryOnNew)
                {
                    CommandJobSummary("File.New");
                }

                if (App.PgmSet.GetToolSettings.PointOnNew)
                {
                    CommandPoint("Defaults");
                }
            }
            else
            {
                drawArea.ToolCancel(DrawToolType.FileOperations);
            }

            // The method returns true even when CommandNew reported failure, for example after the
            // user cancelled the save prompt. Only the DGS exception path returns false.
            return true;
        }

        public bool CommandNew(bool useundo)
        {
            // Defaults savechanges to true and skipTemplate to false through the overload chain.
            return CommandNew(useundo, true); // default to save changes message
        }

        public bool CommandNew(bool useundo, bool savechanges)
        {
            return CommandNew(useundo, savechanges, false); // keep open same as it was
        }

        public bool CommandNew(bool useundo, bool savechanges, bool skipTemplate)
        {
            drawArea.DcmMng.PaintMng.SuspendViewRefresh = true;
            // some calls from console are only flagged not to undo so...
            useundo = true;

            // The result stays false unless DocMng.NewDocument reports completion. The template
            // load and the state reset further down run only after a completed new document.
            bool NewDocActionsCompleted = false;

            // Outside DGS the current file name is removed from the startup tracking list, so the
            // document being replaced is no longer counted as open.
            if (!App.PgmSet.IsDgs)
            {
                CurrentSettingsStartup.RemoveFilename(DocMng.FileName);
            }

            // With useundo forced to true, this branch runs whenever no undo command is active. It
            // prompts to save, waits for drawing and build locks, and creates the document inside
            // a "NewFile" undo command, whose history is then cleared.
            if (useundo && !UndoRedoManager.IsCommandActive)
            {
                bool SaveButonCancelledNew = false;
                // The current document is closed only when the save check returns true. A cancel
                // reported through the ref flag returns false before any lock is taken.
                if (drawArea.SaveButCheckFirst(ref SaveButonCancelledNew))
                {
                    DocMng.CloseDocument(true);
                }

                if (SaveButonCancelledNew)
                {
                    return false;
                }

                AppManager.WaitIfDrawingOrBuildLocked();
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(),
                    "NewFile"))
                {
                    bool keepLoadJobInProgress = false;
                    // In DGS mode a cut/draw trace in progress keeps the load job alive and leaves
                    // Dirty as it is. Without one, Dirty is cleared before the new document is
                    // made.
                    if (drawArea.IsDgs)
                    {
                        keepLoadJobInProgress = drawArea.DgsMng.IsCutDrawTrace();
                        if (!keepLoadJobInProgress)
                        {
                            DocMng.Dirty = false;
                        }
                    }

                    NewDocActionsCompleted = DocMng.NewDocument(savechanges, keepLoadJobInProgress);
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
                // clear undohistory without undoing any changes
                UndoRedoManager.ClearHistory();
            }
            else
            {   // this is a non undoable command
                // Because useundo is true, this branch runs only while an undo command is already
                // open. There is no save prompt, and the new document is created inside that
                // command with the DGS flag as the keep-load-job argument.
                if (!UndoRedoManager.IsCommandActive)
                {
                    AppManager.WaitIfDrawingOrBuildLocked();
                }
                NewDocActionsCompleted = DocMng.NewDocument(savechanges, drawArea.IsDgs);
            }

            if (NewDocActionsCompleted)
            {
                // after new, load up the template file if included. First test for Web Page file since it may be invalid
                if (!skipTemplate && 
                    App.PgmSet.GetGeneralSettings.TemplateFile && 
                    App.OpenFileRequest.SetOpenExistingTemplate(
                        Utility.FindSupportFile(drawArea, App.PgmSet.GetGeneralSettings.TemplateFileName, "")))
                {
                    // must test here because the import does not take place on same thread as new file and 
                    // the drawing Lock will be in place
                    if (!UndoRedoManager.IsCommandActive)
                    {
                        AppManager.WaitIfDrawingOrBuildLocked();
                    }
                    OpenDocument(App.OpenFileRequest, useundo);
                }
                // After a new document, with or without a template, it is marked clean and
                // writable, a new file id is set and the layers are marked clean. Only outside DGS
                // is the drawing redrawn.
                DocMng.Dirty = false;
                DocMng.ReadOnly = false;
                drawArea.MCDMng.SetFileID(true);
                drawArea.LayerMng.SetDirty(false);
                if (useundo && !drawArea.IsDgs)
                {
                    // redraw is not required because either we did not use undo to load the file
                    // or we did not use undo on last drawing. We would need to clear out the 
                    // undo history to display properly and that is too much work for no real gain.
                    drawArea.ReDrawAll();
                }
            }
            return NewDocActionsCompleted;
        }

        public void CommandOpen()
        {
            // The file-operations tool is started before the open so that AllowCommand refuses
            // other commands until it is cancelled below.
            drawArea.ToolStart(DrawToolType.FileOperations);

            // Any supported format may be chosen. OpenDocument prompts to save the current
            // document before opening.
            App.OpenFileRequest.SetOpenAny(); // allow all formats to open
            if (OpenDocument())
            {
                Platform.Execute(Task.Save);
                App.PgmSet.GetPlotSettings.PlotFromJobSummary = false;
            }
            drawArea.ToolCancel(DrawToolType.FileOperations);
            // The tool is cancelled whether or not the open succeeded. DGS then records the
            // current document path, while the normal editor posts ReloadAll to the active tool.
            if (drawArea.IsDgs)
            {
                drawArea.DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName());
                // let the console cancel the rebuild all
            }
            else
            {
                drawArea.ToolGetActive().PostCommand(drawArea, "ReloadAll"); 
            }
        }

        public int CommandAutoSave(bool minimized)
        {
            // Returns 0 normally and 1 only when a prompt would be needed but the window is
            // minimised. In that case no save happens and the caller learns that data should be
            // saved.
            int Result = 0;

            // Auto-save runs only when it is enabled, the document is dirty, auto-save is not
            // paused and the active tool is not modal.
            if (App.PgmSet.GetGeneralSettings.AutoSave &&
                DocMng.Dirty && !App.PgmSet.PauseAutoSave &&
                !drawArea.ToolGetActive().IsModal)
            {
                bool AutoSavePrompt = App.PgmSet.GetGeneralSettings.AutoSavePrompt;
                bool YesClicked = true;

                // An untitled document always gets the prompt path. For example, with prompting
                // off and no file name, a minimised window returns 1, while a visible one asks yes
                // or no.
                if (!AutoSavePrompt && string.IsNullOrEmpty(DocMng.FileName))
                {
                    AutoSavePrompt = true;
                }
                if (AutoSavePrompt)
                {
                    if (minimized)
                    {
                        Result = 1; // for timeout popup, return a 1 meaning save the data
                        YesClicked = false;
                    }
                    else
                    {
                        YesClicked = MessageBox.AskYesNo(WELSATRO_Resources.GetString("mc.Autosave.01"));
                    }
                }
                else
                {
                    // Silent auto-save reports the configured interval in minutes in the status
                    // bar and then saves without asking.
                    drawArea.StatusMessage("mc.Autosave.02",
                        App.PgmSet.GetGeneralSettings.AutoSaveMinutes.ToString());
                }

                if (YesClicked)
                {
                    drawArea.CommandSave(true); // don't do file new
                }

                // save command also resets the save timer
            }

            return Result;
        }

        public void CommandSave()
        {
            drawArea.CommandSave();
        }

        public void CommandSaveAs()
        {
            // Nothing happens unless IsSaveOkCheck passes. The save itself runs under the
            // file-operations tool with SaveType.Save, followed by the platform save task and a
            // "SetSaveTimer" request to the form.
            if (drawArea.IsSaveOkCheck())
            {
                drawArea.ToolStart(DrawToolType.FileOperations);
                DocMng.SaveDocument(SaveType.Save);

                // save as, requires a reset of the program logo
                Platform.Execute(Task.Save);

                drawArea.ToolCancel(DrawToolType.FileOperations);
                ParentForm.SendCommand("SetSaveTimer");
            }
        }

        public void CommandExport()
        {
            drawArea.ToolStart(DrawToolType.FileOperations);
            DocMng.SaveDocument(SaveType.Export);
            // The file-operations tool is cancelled only if CleanUpTools is still true after the
            // export. The flag is then set back to true, so one skipped cleanup never carries over
            // to the next export.
            if (drawArea.CleanUpTools)
            {
                drawArea.ToolCancel(DrawToolType.FileOperations);
            }
            drawArea.CleanUpTools = true;
        }

        public void CommandSetout()
        {
            CommandSetout("File.Setout");
        }

        public void CommandSetout(string func)
        {
            // Student mode prevents the setout tool from starting.
            if (!drawArea.IsStudentCheck())
            {
                drawArea.ToolStart(DrawToolType.Setout, func);
            }
        }

        public void CommandMerge()
        {
            // The next point number is saved before the merge and restored afterwards, so points
            // added by the merged file do not advance numbering in the current job.
            uint savePointNumber = App.PgmSet.GetGeneralSettings.NextPointNumber;

            drawArea.ToolStart(DrawToolType.FileOperations);

            DocMng.OpenMergeDocument();

            drawArea.ToolCancel(DrawToolType.FileOperations);

            App.PgmSet.SetNextPointNumber(savePointNumber);
        }

        public void CommandLayersOn()
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.CommandLayersOn();
            }
        }

        public void CommandLayersOff()
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.CommandLayersOff();
            }
        }

        public void CommandLayersHide(bool hide, bool freeze)
        {
            drawArea.CommandLayersHide(hide, freeze);
        }

        public void CommandLayerCurrent()
        {
            drawArea.CommandLayerCurrent();
        }

        public void CommandLayerChange()
        {
            // With no layers selected, an error message is shown instead of the modal layer-change
            // tool. The status bar is refreshed in both cases.
            if (drawArea.LayerMng.GetSelectedLayers().Count == 0)
            {
                MessageBox.Show(WELSATRO_Resources.GetString("mc.Error.No.Selection"));
            }
            else
            {
                drawArea.ToolStartModalToolWithForm("LayerChangeContext", ToolModalType.LayerChange);
            }
            drawArea.StatusMessage();
        }

        public bool CommandDefaultLayerChange()
        {
            return drawArea.CommandDefaultLayerChange();
        }

        public void CommandLayers()
        {
            drawArea.CommandLayers();
        }

        public void CommandMessageWindow()
        {
            drawArea.ToolStart(DrawToolType.MessageWindow);
        }

        public void CommandCloseMessageWindow()
        {
            // The previous tool is read before the message window is cancelled. Focus returns to
            // it unless it was the message window itself.
            DrawToolType PreviousTool = ToolMng.GetPreviousTool();

            drawArea.ToolCancel(DrawToolType.MessageWindow);

            if (PreviousTool != DrawToolType.MessageWindow)
            {
                ToolMng.FocusStaticTool((int)PreviousTool, drawArea); // go back to last available
            }
        }

        public void CommandFocusLastTool()
        {
            drawArea.ToolFocusStaticTool(0); // go back to last available
        }

        public void CommandMessageWindowToggle()
        {
            drawArea.ToolFocusAndReturn(DrawToolType.MessageWindow);

            // After focus moves to the message window and back, an active pointer is restarted
            // through the pointer tool.
            if (ToolMng.IsPointerActive)
            {
                CommandPointer();
            }
        }

        public void CommandPointer()
        {
            drawArea.ToolStart(DrawToolType.Pointer);
        }

        public void CommandViewSettings()
        {
            drawArea.CommandViewSettings();
        }

        public void CommandPoint(string func)
        {
            drawArea.ToolStart(DrawToolType.Point);

            // Only "Defaults" applies the tool's defaults after the point tool starts. Draw.Point
            // passes "None", which just starts the tool.
            if (func == "Defaults")
            {
                drawArea.ToolGetActive().ToolSetDefaults(drawArea);
            }
        }

        public void CommandHelpRegister()
        {
            drawArea.ToolStartModalToolWithForm("Register", ToolModalType.AboutBox);
            drawAreaRefresh();
        }

        public void CommandHelpTipOfTheDay()
        {
            // Tips are loaded before the modal box opens, and the shuffle timer is reset once it
            // returns, followed by a form refresh.
            ParentForm.SendCommand("LoadTips");
            drawArea.ToolStartModalToolWithForm("TipOfTheDay", ToolModalType.AboutBox);
            ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();
        }

        /// <summary>
        /// bring up the same tool and rerun it. form is in error
        /// </summary>
        public void CommandHelpTipOfTheDay2()
        {
            ParentForm.SendCommand("LoadTips");
            drawArea.ToolStartModalToolWithForm("TipOfTheDay2", ToolModalType.AboutBox);
            ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();
        }

        public void CommandWebSite(string where)
        {
            string Address = "";
            // The first match picks the address. Null, empty or exactly "Help.WebSite" gives the
            // product site, and the later cases use Contains on the command name.
            // "Help.Web.Config", for example, reaches the config path resource.
            if (string.IsNullOrEmpty(where) || where == "Help.WebSite")
            {
                Address = WELSATRO_Resources.GetProductWebsite();
            }
            else
            if (where.Contains("Help.WebSite.Subscribe"))
            {
                Address = WELSATRO_Resources.GetString("Application.Website.Path.1");
            }
            else
            if (where.Contains("Help.Web.Tutorials"))
            {
                Address = WELSATRO_Resources.GetString("Application.Website.Tutorials.Path");
            }
            else
            if (where.Contains("Help.Web.Config"))
            {
                Address = WELSATRO_Resources.GetString("Application.Website.Config.Path");
            }

            // A "%%support%%" placeholder in the resource text is replaced with the configured
            // support path before the address is opened.
            if (Address.Contains("%%support%%"))
            {
                Address = Address.Replace("%%support%%",
                    App.PgmSet.GetGeneralSettings.SupportPath);
            }

            // When no case matched, the address stays empty and nothing is opened.
            if (!string.IsNullOrEmpty(Address))
            {
                URLManager.OpenUrl(ParentForm, Address);
            }
        }

        public void CommandRectangle()
        {
            drawArea.ToolStart(DrawToolType.Rectangle);
        }

        public void CommandOffsetLine()
        {
            drawArea.ToolStart(DrawToolType.Offset);
        }

        public void CommandOffsetPoint()
        {
            drawArea.ToolStart(DrawToolType.OffsetPoint);
        }

        public void CommandOffsetPointBatch()
        {
            drawArea.ToolStart(DrawToolType.OffsetPointBatch);
        }

        public void CommandOffsetParallelString()
        {
            drawArea.ToolStart(DrawToolType.OffsetParallelString);
        }

        public void CommandDrawClose()
        {
            drawArea.ToolStart(DrawToolType.Close);
        }

        public void CommandAngleDistance()
        {
            drawArea.ToolStart(DrawToolType.AngleDistance);
        }

        public void Command2LineIntersection()
        {
            drawArea.ToolStart(DrawToolType.Intersection2Line);
        }

        public void CommandTraverse()
        {
            drawArea.ToolStart(DrawToolType.Traverse);
        }

        public void CommandHalfAngle()
        {
            drawArea.ToolStart(DrawToolType.HalfAngle);
        }

        public void CommandSegmentLine()
        {
            drawArea.ToolStart(DrawToolType.SegmentLine);
        }

        public void CommandMirror(string cmd)
        {
            drawArea.ToolStart(DrawToolType.Mirror, cmd);
        }

        public void CommandRegression(string cmd)
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.CommandRegression(cmd);
            }
        }

        public void CommandTrimExtendLine()
        {
            drawArea.ToolStart(DrawToolType.TrimExtend);
        }

        /// <summary>
        /// Starts a segment-line tool built with the given command name and then clears any pending
        /// DGS keyboard post command.
        /// </summary>
        public void CommandSegment(string cmd)
        {
            drawArea.ToolExStart(new ToolSegmentLine(App, cmd, DrawToolType.SegmentLine));
            drawArea.DgsMng.KeyboardPostCommand = "";
        }
        public void CommandChamfer(string cmd)
        {
            drawArea.ToolStart(DrawToolType.CircularSmooth, cmd);
        }
        public void CommandRotateBy(string cmd)
        {
        }
        public void CommandTrimExtendArc()
        {
            drawArea.ToolStart(DrawToolType.TrimExtendArc);
        }

        public void CommandArc(int type)
        {
            // Type 1 starts the circle tool, 2 the two-point arc and 3 the three-point arc; any
            // other value starts nothing. The toolbar maps Arc.Circle, Arc.2Point and Arc.3Point
            // to these values.
            if (type == 1)
            {
                drawArea.ToolStart(DrawToolType.Arc);
                return;
            }

            if (type == 2)
            {
                drawArea.ToolStart(DrawToolType.Arc2);
                return;
            }

            if (type == 3)
            {
                drawArea.ToolStart(DrawToolType.Arc3);
            }
            return;
        }

        public void CommandSegmentArc()
        {
            drawArea.ToolStart(DrawToolType.ArcSegment);
        }

        public void CommandPCD(string function)
        {

        }

        public void CommandFinder(string function)
        {

        }

        public void CommandMoveDrawing(string function)
        {

        }

        public void CommandArcTangent()
        {
            drawArea.ToolStart(DrawToolType.ArcTangent);
        }

        public void CommandArcTangentOneLine()
        {
            drawArea.ToolStart(DrawToolType.ArcTangentOneLine);
        }

        public void CommandArcLineIntersection()
        {
            drawArea.ToolStart(DrawToolType.ArcLineIntersection);
        }

        public void CommandArcArcIntersection()
        {
            drawArea.ToolStart(DrawToolType.ArcArcIntersection);
        }

        public void CommandPencil()
        {
            drawArea.ToolStart(DrawToolType.Pencil);
        }

        public void CommandAbout()
        {
            drawArea.ToolStartModalToolWithForm("About", ToolModalType.AboutBox);
            drawAreaRefresh();
        }

        public void CommandHelpTimeout()
        {
            drawArea.ToolStartModalToolWithForm("Timeout", ToolModalType.AboutBox);
            ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();

        }

        /// <summary>
        /// bring up the same tool and rerun it. form is in error
        /// </summary>
        public void CommandHelpTimeout2()
        {
            drawArea.ToolStartModalToolWithForm("Timeout2", ToolModalType.AboutBox);
            ParentForm.SendCommand("ShuffleTimeReset");
            drawAreaRefresh();
        }

        public void CommandHelpContents()
        {
            drawArea.CommandHelpContents();
        }

        public void CommandPlot()
        {
            drawArea.ToolStart(DrawToolType.Plot);
        }

        public void CommandPlotSettings()
        {
            drawArea.CommandPlotSettings();
        }

        public void CommandDXFNames()
        {
            // Runs the DXF names editor as a modal tool without a form, through the tool manager.
            ToolMng.StartModalToolNoForm(new ToolEditDXFNames(App, "EditDXFNames", ToolModalType.NamesDXF), drawArea);
        }

        public void CommandPlugins()
        {
            if (!drawArea.IsStudentCheck())
            {
                ToolMng.StartModalToolNoForm(new ToolListSelection(App,
                    "PlugIns",
                    ToolModalType.ListSelection), drawArea);
            }
        }

        public void CommandToolBars()
        {
            ToolMng.StartModalToolNoForm(new ToolListSelection(App, "ToolBars",
                ToolModalType.ListSelection), drawArea);
        }

        public void CommandLoadPlotSettings()
        {
            drawArea.CommandLoadPlotSettings();
        }

        public void CommandPrintPreview()
        {
            drawArea.PrintMng.PrintPreview(drawArea.mcd, false);
        }

        public void CommandPrintSetup()
        {
            drawArea.PrintMng.PrintSetup();
        }

        public void CommandPageSetup()
        {
            drawArea.PrintMng.PageSetup();
        }

        public void CommandPrintCoords()
        {
            drawArea.CommandPrintCoords();
        }

        public void CommandUndo()
        {
            drawArea.CommandUndo();
        }

        public void CommandRedo()
        {
            drawArea.CommandRedo();
        }

        public void CommandPan(bool unselectall)
        {
            drawArea.CommandMousePan(true, unselectall);
        }

        public void CommandFullScreen()
        {
            ParentForm.SendCommand("CommandFullScreen");
        }
        public void CommandZoomBox()
        {
            drawArea.CommandZoomBox();
        }

        public void CommandZoomScale()
        {
            drawArea.ToolStart(DrawToolType.ZoomScale);
        }

        public void CommandDeleteSelection()
        {
            drawArea.DeleteSelection();
        }

        public void CommandMoveToFront()
        {
            drawArea.CommandMoveBackFront(true);
        }

        public void CommandMoveToBack()
        {
            drawArea.CommandMoveBackFront(false);
        }


        public void CommandViewSave()
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.CommandViewSave();
            }
        }

        public void CommandViewLoad()
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.ToolStart(DrawToolType.ViewLoad);
            }
        }

        public void CommandViewItemChangeDGS(string what, bool redraw)
        {
            drawArea.CommandViewItemChangeDGS(what, redraw);
        }

        public void CommandViewItemChange(string what, bool redraw)
        {
            drawArea.CommandViewItemChange(what, redraw);
        }

        public void CommandPointSelectionLoad()
        {
            drawArea.CommandPointSelectionLoad();
        }

        public void CommandEraseObject()
        {
            drawArea.CommandEraseObject();
        }

        public void CommandEraseLayer()
        {
            // even if one layer has been erased, the layers are considered dirty.
            ToolMng.StartModalToolNoForm(new ToolEraseLayer(App), drawArea);
            // The erase-layer tool runs modally, and all tools are cancelled once it returns.
            drawArea.ToolCancel();
        }

        public void CommandEraseTriangle()
        {
            drawArea.CommandEraseTriangle();
        }

        public void CommandChangeDatum()
        {
            drawArea.CommandChangeDatum();
        }

        public void CommandChangeTransform()
        {
            drawArea.ToolStart(DrawToolType.Transform);
        }

        public void CommandChangeScale()
        {
            drawArea.ToolStart(DrawToolType.DrawingScale);
        }

        public void CommandChangeLayer()
        {
            drawArea.ToolStart(DrawToolType.ChangeLayer);
        }

        public void CommandChangeAttributes()
        {
            drawArea.ToolStart(DrawToolType.ChangeAttributes);
        }

        public void CommandChangeAnnotation(string func)
        {
            drawArea.CommandChangeAnnotation(func);
        }

        public void CommandStringChange(string func)
        {
            drawArea.CommandStringChange(func);
        }

        public void CommandAnnotationSettings()
        {
            ToolMng.StartModalToolNoForm(new ToolModal(
                App, "AnnotationSettings", ToolModalType.AnnoSettings), drawArea);
        }

        public void CommandToolsOptions(string page)
        {
            // The tool name is "ToolsOptions" for the main page and gets a suffix for a given
            // page, for example "ToolsOptions.Profiles".
            ToolMng.StartModalToolNoForm(new ToolOptions(
                App, "ToolsOptions" + (string.IsNullOrEmpty(page) ? "" : "." + page), ToolModalType.ToolsOptions), drawArea);
        }

        public void CommandAddLinetype()
        {
            drawArea.ToolStartModalToolWithForm("AddLinetype", ToolModalType.AddLineType);
        }

        public void CommandAddSymbol()
        {
            drawArea.ToolStartModalToolWithForm("AddSymbol", ToolModalType.AddSymbol);
        }

        // this is to open the recent document preview file browser.
        public void CommandFilePreview()
        {
            drawArea.ToolStartModalToolWithForm("Recent", ToolModalType.Recent);
        }

        public void CommandMinicom()
        {
            // The path passed on is a directory separator followed by the program name.
            // CommandRunProgram appends it to the home directory, giving for example home +
            // "/minicom.exe".
            CommandRunProgram(string.Format("{0}{1}",
                Path.DirectorySeparatorChar, "minicom.exe"));
        }

        // used on Android shake to add data to recorder.
        public void CommandDataRecorder()
        {
            drawArea.ToolStart(DrawToolType.DataRecorder);
        }

        public void CommandUtilityNew()
        {
            CommandRunProgram(string.Format("{0}{1}", Path.DirectorySeparatorChar, "utility.exe"));
        }
        public void CommandUtility()
        {
            CommandRunProgram(string.Format("{0}{1}", Path.DirectorySeparatorChar, "utility4.exe"));
        }
        public void CommandTerrainCreate()
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.CommandTerrainCreate();
            }
        }
        public void CommandTerrainUpdate()
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.CommandTerrainUpdate();
            }
        }
        public void CommandTerrainSettings()
        {
            if (!drawArea.IsStudentCheck())
            {
                drawArea.CommandTerrainSettings();
            }
        }
        public void CommandTerrainVolume()
        {
            if (!drawArea.IsStudentCheck())
            {
                try
                {
                    // A failure in the volume calculation is reported without the true flag used
                    // elsewhere, and any open undo command is committed so that the drawing lock
                    // is released.
                    drawArea.CommandVolume();
                }
                catch (Exception ex)
                {
                    ProgramException.UnhandledException(ex, false);
                    if (UndoRedoManager.IsCommandActive)
                    {
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
            }
        }

        private void drawAreaRefresh()
        {
            // Any refresh request through this helper ends the startup window, after which
            // AllowCommand applies its busy checks.
            if (Startup)
            {
                Startup = false;
            }
            ParentForm.SendCommand("Refresh");
        }
        private void drawAreaRefreshConsole()
        {
            if (Startup)
            {
                Startup = false;
            }
            ParentForm.SendCommand("Refresh.Console");
        }

        private void DgsSleep()
        {
            DgsSleep(false);
        }

        private void DgsSleep(bool refresh)
        {
            // The controls are updated before and after the optional view refresh, so their state
            // reflects the view both before and after it is redrawn.
            ParentForm.SetStateOfControls();

            if (refresh)
            {
                drawArea.ViewRefresh();
            }

            ParentForm.SetStateOfControls();
        }

        /// <summary>
        /// Closes the current document through CommandNew, saves program settings, launches an
        /// external program from the home directory with the document's name and folder, and then
        /// reloads settings and reopens the same document. A cancelled save prompt stops everything
        /// before the program launches.
        /// </summary>
        public void CommandRunProgram(string pgm)
        {
            // The current path is captured before CommandNew replaces the document, because
            // afterwards the document manager no longer holds the name.
            string CurrentPath = Utility.GetCurrentPathFromDocMngFileName(drawArea);

            drawArea.ToolStart(DrawToolType.FileOperations);
            bool IsDirty = drawArea.DocMng.Dirty;
            // A dirty document is closed through the save prompt. The dirty state is recorded
            // first because after saving the path comes from PreviousFileName instead.
            if (!CommandNew(true))
            {
                drawArea.ToolCancel(DrawToolType.FileOperations);
                return;
            }

            if (IsDirty)
            {
                CurrentPath = Utility.GetCurrentPath(drawArea, drawArea.DocMng.PreviousFileName);
            }

            drawArea.ToolCancel(DrawToolType.FileOperations);
            // Settings are written before the program launches and read back with ReOpen
            // afterwards, so changes the program makes to them are picked up.
            App.PgmSet.Final(false);

            try
            {
                string CurrentDirectory = Platform.Execute(Task.GetHomeDirectory);
                string FileLocal = Path.GetDirectoryName(CurrentPath);
                string MapDocLocal = Path.GetFileNameWithoutExtension(CurrentPath);
                // A missing executable raises an exception with the full path. The catch below
                // shows it in a message box, and the reopen steps still run.
                if (File.Exists(CurrentDirectory + pgm) == false)
                {
                    throw new Exception(String.Format(WELSATRO_Resources.GetString("mc.Error.Missing.Program"), CurrentDirectory + pgm));
                }

                // For example, a current path of "jobs/site1.mcd" passes "site1" as the document
                // name and "jobs" as its folder.
                Platform.GetProcessManager(CurrentDirectory + pgm, MapDocLocal, FileLocal, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(),
                    WELSATRO_Resources.GetString("mc.Error.Start.Process"));
            }
            App.PgmSet.ReOpen(false);

            drawArea.ToolStart(DrawToolType.FileOperations);
            // The reopened document starts clean, and the earlier path is opened again only when
            // the open request accepts it.
            DocMng.Dirty = false;
            drawArea.TheLayers.SetDirty(false);
            if (App.OpenFileRequest.SetOpenExisting(CurrentPath) == true)
            {
                OpenDocument();
            }
            drawArea.ToolCancel(DrawToolType.FileOperations);
            drawArea.ViewBringToFront();
        }

        public void CommandHelpTutorial(string cmd)
        {
            // The tutorial and support folders are built under the base of the home directory. If
            // the tutorial folder is missing, a message is shown and nothing else happens.
            string tutorialBasePath = Utility.GetBasePath(Platform.Execute(Task.GetHomeDirectory)) + Path.DirectorySeparatorChar + "tutorials" + Path.DirectorySeparatorChar;
            string supportBasePath = Utility.GetBasePath(Platform.Execute(Task.GetHomeDirectory)) + Path.DirectorySeparatorChar + "support" + Path.DirectorySeparatorChar;

            if (!Directory.Exists(tutorialBasePath))
            {
                MessageBox.Show("Path: " + tutorialBasePath + " not found. Please visit the website for more resources");
                return;
            }

            // The data-file setting is compared case-insensitively. If it differs and the user
            // agrees, data and support paths and the file-open flags switch to the tutorial
            // folder, are saved, and are passed to the document manager.
            if (App.PgmSet.GetGeneralSettings.DataFiles.ToLower() != tutorialBasePath.ToLower())
            {
                if (MessageBox.AskYesNo(WELSATRO_Resources.GetString("Tutorial.Path.Change.Text")))
                {
                    App.PgmSet.GetGeneralSettings.DataFiles = tutorialBasePath;
                    App.PgmSet.GetGeneralSettings.SupportPath = supportBasePath;
                    App.PgmSet.GetGeneralSettings.FileOpenDataFile = true;
                    App.PgmSet.GetGeneralSettings.FileOpenLast = false;
                    App.PgmSet.GetGeneralSettings.FileOpenLastAll = false;
                    ((CurrentSettingsBase)App.PgmSet.GetGeneralSettings).Final(); 
                    drawArea.DocMng.SetDataFilePath(App.PgmSet.GetGeneralSettings.DataFiles,
                                                    App.PgmSet.GetGeneralSettings.LastDirectoryKey);
                }
            }

            // Each tutorial command opens its own PDF from the tutorial folder; any other command
            // opens nothing.
            if (cmd == "Help.Tutorials.110")
            {
                OpenProgramFile(tutorialBasePath + "valroNia School Tutorial.pdf");
            }
            else
                if (cmd == "Help.Tutorials.120")
            {
                OpenProgramFile(tutorialBasePath + "valroNia QuickStart Tutorial.pdf");
            }
        }

        private void OpenProgramFile(string file)
        {
            // Hands the file to the platform process manager with no arguments and the file's
            // folder as its directory.
            Platform.GetProcessManager(file, "", Path.GetDirectoryName(file));
        }

        private void CommandPostReDraw()
        {
            // Posts message 32872 for this draw area's control id. InternalCommand(string[]) uses
            // this after entity and input commands, and the settings chains call it between
            // editors.
            PostMng.PostMessage(32872, drawArea.ControlID);
        }

        private void CommandPostReDrawAll()
        {
            // Posts message 32870 for this draw area. InternalCommand(string[]) uses it when
            // refreshTool is set, and ReStart uses it too.
            PostMng.PostMessage(32870, drawArea.ControlID);
        }

        private void CommandPostTBA()
        {
            PostMng.PostMessage(32875, drawArea.ControlID);
        }

        /// <summary>
        /// Opens whatever App.OpenFileRequest currently describes, with undo handling enabled.
        /// </summary>
        public bool OpenDocument()
        {
            return OpenDocument(App.OpenFileRequest, true);
        }

        public bool OpenDocument(OpenFileRequestArgs openArgs, bool useUndo)
        {
            // The save-changes prompt runs first, and a cancel returns false before any undo state
            // is touched or the drawing is redrawn.
            if (!CheckForChangedFileUpdate())
            {
                return false;
            }

            bool OpenOk = false;
            if (useUndo)
            {
                // An open undo command is committed first so that "OpenFile" starts a fresh
                // command that holds the drawing lock. The worker's command is committed
                // afterwards only if it is still active.
                if (UndoRedoManager.IsCommandActive)
                {
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }

                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "OpenFile"))
                {
                    OpenOk = OpenDocumentWorker(openArgs);
                    if (UndoRedoManager.IsCommandActive)
                    {
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                }
                // Undo history is cleared only after a successful open. A failed open leaves the
                // history as it was.
                if (OpenOk)
                {
                    UndoRedoManager.ClearHistory();
                }
            }
            else
            {
                OpenOk = OpenDocumentWorker(openArgs);
            }
            // Runs after both the undo and non-undo paths, whether the open succeeded or failed.
            drawArea.ReDrawAll();
            return OpenOk;
        }

        public bool OpenDocumentWorker(OpenFileRequestArgs openArgs)
        {
            // Without a document manager, a draw area or its layers, the method returns false
            // before setting OpenJobInProgress.
            if (DocMng == null || drawArea == null || drawArea.TheLayers == null)
            {
                return false;
            }

            bool OpenOk = true;
            string CurrentFileName = DocMng.FileName;

            // OpenJobInProgress is true only while the open runs and is reset before the method
            // returns normally.
            App.OpenJobInProgress = true;
            DocMng.UsePreviewFileOpen = false;
            // && binds tighter than ||, so the open fails when a requested name was set but not
            // found, and DocMng.OpenDocument is then not called. It also fails when
            // DocMng.OpenDocument returns false. After a failure, a new empty document is made
            // only if no layers exist.
            if (openArgs.IsCurrentFileNameSet && !openArgs.IsCurrentFileNameFound ||
                !DocMng.OpenDocument(openArgs))
            {
                // default to a new empty file unless were already made, but only on new file.
                if (drawArea.TheLayers == null || drawArea.TheLayers.Count == 0)
                {
                    try
                    {
                        CommandNew(true);
                    }
                    catch
                    {
                        // nothing to do here.
                    }
                }
                OpenOk = false;
            }

            // Templates are not tracked. For a regular file, a name already in the startup list
            // counts as open elsewhere, and the user may choose read-only. The old name is
            // removed, the new one added in lowercase, and the list is saved.
            if (!openArgs.IsTemplate & OpenOk)
            {
                // keep track of open files
                CurrentSettingsStartup SettingsStartup = new CurrentSettingsStartup();
                if (SettingsStartup.StartControl_Remove(DocMng.FileName.ToLower()) &&
                    !DocMng.ReadOnly &&
                    MessageBox.AskYesNo(WELSATRO_Resources.GetString("mc.File.Open.Check")))
                {
                    // if user says yes then set file to read only mode
                    DocMng.ReadOnly = true;
                }
                SettingsStartup.StartControl_Remove(CurrentFileName.ToLower());
                SettingsStartup.StartControl_Add(DocMng.FileName.ToLower());
                ((CurrentSettingsBase)SettingsStartup).Final(); // removes items from this file
                // The open job count comes from the saved startup list. The last saved job name is
                // cleared and standard tools are reset with "Open".
                DocMng.OpenJobs = SettingsStartup.GetJobCount();
                DocMng.LastOpenJobNameSaved = "";

                // required to insure Defaults tool will display action and picutre
                drawArea.ToolResetAllStdTools("Open");
            }
            App.OpenJobInProgress = false;

            return OpenOk;
        }

        /// <summary>
        /// before opening a new document, need to save previous if not performed.
        /// New file calls this anyway.
        /// </summary>
        private bool CheckForChangedFileUpdate()
        {
            // Without a document manager, the method returns true and no prompt is shown.
            if (DocMng != null)
            {
                bool SaveButonCancelledOpen = false;
                // The save check may save or discard the current document. The document is closed
                // only when the check returns true.
                if (drawArea.SaveButCheckFirst(ref SaveButonCancelledOpen))
                {
                    DocMng.CloseDocument(true);
                }

                // Returns false only when the user cancelled the save prompt. Callers then keep
                // the current document and open nothing.
                if (SaveButonCancelledOpen)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
#endregion
