/*
 * Runs every command of the program's main command router and checks that each reaches its
 * handler. The router's case labels are read from its source file. For each command, a WindowGuard
 * proxy is swapped into the router's private ParentForm field and the command is executed. The
 * outcome is then checked against the Tools, Dialogs and Closing tables: the active tool's type
 * name, the dialogs shown since, any growth of the crash log and the closing switches noted.
 * Faults are collected and reported together, and Tool.Cancel runs between commands. A second test
 * checks that ToolManager's haltCounter returns to zero after a failed tool construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using Base.Interfaces;
using DrawTools;
using Xunit;

namespace Tests.DrawTools
{
    /// <summary>
    /// MainFormCommandManager.ToolBarCommand, the router of every menu and tool bar command: each
    /// name it switches on (read from its source) is sent as the menu sends it.
    /// </summary>
    [Collection("DrawTools")]
    public class CommandRouterTests
    {
        private readonly MainWindow main;

        public CommandRouterTests(MainWindow main)
        {
            this.main = main;
            main.NewJob();
        }

        /// <summary>The tool each command starts (the ToolStart its case makes).</summary>
        private static readonly Dictionary<string, string> Tools = Table(
            "ToolPlotWindow", "File.PlotWindow toolStripPrint",
            "ToolPointSelection", "Edit.PointSelectionLoad",
            "ToolZoomScale", "toolStripViewScale Edit.Find View.Scale",
            "ToolMessages", "View.Messages tslStatus",
            "ToolPoint", "toolStripDrawPoint Draw.Point Change.Attributes toolStripQueryPoint Query.Point",
            "ToolLine", "toolStripDrawLine Draw.Line Draw.Line.Plus",
            "ToolOffsetLine", "toolStripDrawOffset Draw.OffsetLine",
            "ToolOffsetPoint", "Draw.OffsetPoint",
            "ToolOffsetPointBatch", "Draw.OffsetPointBatch",
            "ToolOffsetParallelString", "Draw.OffsetParallelString",
            "ToolClose", "Draw.Close",
            "ToolTraverse", "toolStripDrawTraverse Draw.Traverse",
            "ToolHalfAngle", "Draw.HalfAngle",
            "ToolSegmentLine", "toolStripSegmentLine Draw.SegmentLine",
            "ToolTrimExtend", "Draw.TrimExtend Arc.TrimExtend 05.Change.Geometry.Split 10.Change.Geometry.String",
            "ToolChamfer", "Menu.900.9401 Draw.Chamfer Menu.500.453",
            "ToolLocalisation", "Change.Localisation",
            "ToolString", "Draw.String Text.Table.Create 05.Change.Table.Create Text.Table.Modify",
            "Tool3PointArc", "toolStripArc3Point Arc.3Point",
            "Tool2PointArc", "toolStripArc2Point Arc.2Point",
            "ToolArcCircle", "toolStripCircle Arc.Circle",
            "ToolSegmentArc", "toolStripSegmentArc Arc.Segment",
            "ToolArcTangent", "Arc.TangentTwoLine Arc.TangentTwoLine.Step.2",
            "ToolArcTangentOneLine", "Arc.TangentOneLine",
            "ToolArcLineIntersection", "toolStripArcLineIntersection Arc.ArcLineIntersection",
            "ToolArcArcIntersection", "toolStrip2ArcIntersection Arc.2ArcIntersection",
            "ToolRectangle", "toolStripRectangle Draw.Rectangle tsbFilledRectangle",
            "ToolAngleDistance", "toolStripDrawAngleDistance Draw.AngleDistance",
            "ToolBearingIntersect", "toolStrip2LineIntersection Draw.2LineIntersection",
            "ToolPencil", "toolStripPencil Draw.Pencil",
            "ToolImage", "toolStripImage Draw.Image Menu.900.950",
            "ToolPolygon", "Draw.Polygon",
            "ToolText", "toolStripText Text.Add Text.Modify",
            "ToolEraseObject", "toolStripEraseObject Erase.Object",
            "ToolEraseTriangle", "Erase.Triangle",
            "ToolAnnotateOperation", "Erase.Annotation 10.Change.Annotate.Create 20.Change.Annotate.Update 30.Change.Annotate.Delete " +
                "40.Change.Annotate.Reverse.Bearing 42.Change.Annotate.Reverse.Sides 44.Change.Annotate.Reverse.Both 50.Change.Annotate.Unlink " +
                "55.Change.Annotate.Renumber Annotate.Add Annotate.Delete Annotate.Update Annotate.Reverse Annotate.Reverse.Both " +
                "Annotate.Reverse.BearingFrom Annotate.Unlink Annotate.Renumber",
            "ToolMove", "Change.Datum Change.Move 80.Move",
            "ToolRotateEntity", "Change.Rotate 82.Rotate Draw.RotateTo Draw.RotateBy",
            "ToolTransformEntity", "toolStripTransform Change.Transform",
            "ToolScaleEntity", "Change.Scale",
            "ToolMirrorEntity", "Menu.900.938 Menu.900.939 Change.Mirror Change.MirrorCopy",
            "ToolChangeLayer", "toolStripChangeLayer Change.Layer Layer.Change.Layer",
            "ToolStringOperation", "05.Change.String.Create 10.Change.String.Explode 20.Change.String.Add.Point 30.Change.String.Remove.Point " +
                "40.Change.String.Split 50.Change.String.Join 60.Change.String.Reverse Draw.StringCreate Draw.StringExplode " +
                "Draw.StringAdd.Point Draw.StringRemove.Point Draw.StringSplit Draw.StringJoin Draw.StringReverse Draw.StringSection",
            "ToolQueryLine", "toolStripQueryLine Query.Line",
            "ToolQueryArc", "toolStripQueryArc Query.Arc",
            "ToolQueryArcOffset", "toolStripPointArcOffset Query.ArcOffset",
            "ToolQueryOffset", "toolStripPointOffset Query.Offset",
            "ToolQueryArea", "Query.Area",
            "ToolTerrainSection", "Terrain.Section Terrain.Section.Fast",
            "ToolDataRecorder", "Tools.DataRecorder");

        /// <summary>The dialog each command opens (shown modally, closed by the fixture).</summary>
        private static readonly Dictionary<string, string> Dialogs = Table(
            "FrmChangeCurrentLayerContext", "toolStripButtonLayerSet Layer.SetCurrent tslCurrentLayer%CONTEXT%",
            "DialogForm", "toolStripOpen File.Open File.SaveExport File.Merge",
            "FrmJobWizard", "File.JobSummary Tools.CodeFile",
            "FrmPlotSettings", "File.PlotSettings",
            "FrmListSelection", "File.LoadPlotSettings 80.Save.Text.Style 82.Load.Text.Style",
            "LayerDialog", "toolStripLayer Layer.Layers tslCurrentLayer",
            "FrmLoadToolBar", "View.ToolBar.Add View.ToolBar.Update",
            "FrmViewSettings", "View.Settings",
            "FrmEraseAnnotationLayers", "Erase.Annotation.Layers",
            "FrmAnnotationSettings", "90.Change.Annotate.Settings Tools.AnnotateSettings View.Anno.Settings",
            "FrmCodeSettings", "Tools.FieldCodeSettings",
            "FrmLoadFile", "Tools.AddLinetype Tools.AddSymbol",
            "FrmFilePreview", "File.RecentFiles",
            "FrmToolsOptions", "Tools.Options View.Program.Options Tools.Options.Profiles Tools.Options.Points",
            "FrmEditDXFNames", "Tools.DXFNames",
            "FrmToolBars", "Tools.ToolBars",
            "FrmAbout", "toolStripAbout Help.About",
            "FrmTipOfTheDay", "Help.Tips NextTool.TipOfTheDay",
            "FrmRegister", "Help.Register NextTool.Register");

        /// <summary>The commands that close the program: the switch they set on the main window.</summary>
        private static readonly Dictionary<string, string> Closing = new Dictionary<string, string>
        {
            { "File.Close", "Form.Close" },
            { "File.Exit", "Form.Close" },
            { "SettingsLicence.Settings-License-Button", "Form.Close.Web" },
        };

        /// <summary>
        /// Reads a flat list in pairs: the even entry is the value and the odd entry is a
        /// space-separated list of commands, each becoming a key. For example "ToolClose",
        /// "Draw.Close" gives Draw.Close → ToolClose. Dictionary.Add throws on a command listed
        /// twice, so such a duplicate fails the static initialisation of the class.
        /// </summary>
        private static Dictionary<string, string> Table(params string[] whatAndCommands)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            for (int i = 0; i < whatAndCommands.Length; i += 2)
            {
                // Split(' ') keeps every token as written, so "tslCurrentLayer%CONTEXT%" is its
                // own key, separate from "tslCurrentLayer".
                foreach (string command in whatAndCommands[i + 1].Split(' '))
                    table.Add(command, whatAndCommands[i]);
            }
            return table;
        }

        /// <summary>The case labels of ToolBarCommand in MainFormCommandManager.cs.</summary>
        private static string[] RouterCommands()
        {
            // Starts at the test assembly's folder (CodeBase is a URI, hence LocalPath) and walks
            // up parent folders until the router's source is found. The loop ends with source
            // still null at the file-system root, which the assert below reports.
            DirectoryInfo dir = new FileInfo(new Uri(typeof(CommandRouterTests).Assembly.CodeBase).LocalPath).Directory;
            string source = null;
            for (; dir != null && source == null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "007_DrawTools", "src", "DrawTools", "MainFormCommandManager.cs");
                if (File.Exists(path))
                    source = File.ReadAllText(path);
            }
            Assert.NotNull(source);
            // The method body is taken to run from its signature to the next member declared at
            // class indentation (eight spaces, then "public "). Starting the second search at
            // start + 10 skips the signature's own "public".
            int start = source.IndexOf("public void ToolBarCommand(string cmdin, int parent)");
            int end = source.IndexOf("        public ", start + 10);
            // Captures the quoted text of every case label, e.g. case "Draw.Point": gives
            // Draw.Point. Duplicates are kept, so such a command is run more than once.
            return Regex.Matches(source.Substring(start, end - start), "case \"([^\"]+)\":").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void EveryCommandOfTheRouterReachesItsHandler()
        {
            string[] commands = RouterCommands();
            // Guards against a parse that found too little of the router. Each table key must also
            // be a label, so a renamed command fails here instead of being skipped silently.
            Assert.True(commands.Length > 300, commands.Length + " commands");
            foreach (string command in Tools.Keys.Concat(Dialogs.Keys).Concat(Closing.Keys))
                Assert.Contains(command, commands);

            // The crash log is watched by size. Only text appended while a command runs counts as
            // that command's fault.
            string crashLog = Path.Combine(global::Base.Platform.MyDocumentsPath, "valroNia-Crash.log");
            List<string> faults = new List<string>();
            foreach (string command in commands)
            {
                // Baselines taken before the command, so every check below sees only what this
                // command caused.
                long logLength = File.Exists(crashLog) ? new FileInfo(crashLog).Length : 0;
                int dialogCount = main.Dialogs.Count;
                string tool = null;
                // Installed per command. The finally block disposes it, which puts the real window
                // back even when the command throws.
                WindowGuard window = new WindowGuard(main.CommandMng);
                try
                {
                    main.Run(() => main.CommandMng.ExecuteCommand(command), 200);
                    // Stays null when the command throws, which then also fails the tool
                    // comparison if the command is in Tools.
                    tool = main.Run(() => main.DrawArea.ToolGetActive().GetType().Name, 0);
                }
                catch (Exception ex)
                {
                    // Exceptions are collected instead of thrown, so one failing command does not
                    // stop the remaining ones from being tried.
                    faults.Add(command + ": " + ex);
                }
                finally
                {
                    window.Dispose();
                }

                string[] dialogs = main.DialogsSince(dialogCount);
                // Any dialog whose text carries one of these markers counts as a fault, whether or
                // not a dialog was expected.
                foreach (string dialog in dialogs.Where(d => d.Contains("Next Tool:") || d.Contains("ToolManager-StartTool") || d.Contains("unhandled error")))
                    faults.Add(command + ": " + dialog);
                if (File.Exists(crashLog) && new FileInfo(crashLog).Length > logLength)
                {
                    // FileShare.ReadWrite lets the log be read while the program may still hold it
                    // open for writing.
                    using (FileStream log = new FileStream(crashLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        log.Seek(logLength, SeekOrigin.Begin);
                        // Keeps at most the first three exception or stack lines of the new text,
                        // trimmed and joined with " / ".
                        faults.Add(command + ": " + string.Join(" / ", new StreamReader(log).ReadToEnd().Split('\n')
                            .Where(l => l.Contains("Exception") || l.Contains(" at ")).Take(3).Select(l => l.Trim())));
                    }
                }
                if (Tools.ContainsKey(command) && tool != Tools[command])
                    faults.Add(command + ": starts " + tool + " instead of " + Tools[command]);
                // A dialog is matched by its text starting with the expected form name followed by
                // a colon.
                if (Dialogs.ContainsKey(command) && !dialogs.Any(d => d.StartsWith(Dialogs[command] + ":")))
                    faults.Add(command + ": opens " + string.Join(" | ", dialogs) + " instead of " + Dialogs[command]);
                if (Closing.ContainsKey(command) && !window.Switches.Contains(Closing[command]))
                    faults.Add(command + ": sets " + string.Join(", ", window.Switches) + " instead of " + Closing[command]);

                // Escape between commands, as a user leaves a tool.
                main.Run(() => main.CommandMng.ExecuteCommand("Tool.Cancel"), 0);
            }

            // A single assert reports every fault, one per line.
            Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
        }

        /// <summary>
        /// A standard tool asked for while its slot is empty and its type has no construction case
        /// (NoTool between ToolsStd.Reset and StartAllTools) throws, and gives back the guard that
        /// lets one tool at a time be created on demand, so the next creation need not wait.
        /// </summary>
        [Fact]
        public void ToolTypeWithNoConstructionCaseGivesBackTheGuard()
        {
            ToolManager tools = main.DrawArea.ToolMng;
            // The NoTool slot is emptied so that GetStandardTool must try to construct that tool.
            Tool noTool = tools.ToolsStd[(int)DrawToolType.NoTool];
            tools.ToolsStd[(int)DrawToolType.NoTool] = null;
            try
            {
                Assert.Throws<Exception>(() => tools.GetStandardTool((int)DrawToolType.NoTool));
            }
            finally
            {
                // Restored in finally because the fixture's window is shared by the whole
                // collection.
                tools.ToolsStd[(int)DrawToolType.NoTool] = noTool;
            }
            // haltCounter is private, so it is read by reflection. It must be back at zero even
            // though construction threw.
            Assert.Equal(0, (int)typeof(ToolManager).GetField("haltCounter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tools));
        }

        /// <summary>
        /// The main window as the router sees it while a command runs: every call is handed to the
        /// window, except that the switches that close it are only noted (so the test's window
        /// stays open), and a command the window hands back to the router again and again is
        /// stopped with an error instead of running until the stack is gone.
        /// </summary>
        private sealed class WindowGuard : RealProxy, IDisposable
        {
            /// <summary>
            /// The router's private window reference. Replacing it redirects every call the router
            /// makes to its window through Invoke.
            /// </summary>
            private readonly FieldInfo field = typeof(MainFormCommandManager).GetField("ParentForm", BindingFlags.NonPublic | BindingFlags.Instance);
            private readonly MainFormCommandManager router;
            private readonly IViewForm window;
            /// <summary>
            /// Nesting count per command currently being sent to the window, used to stop endless
            /// hand-backs.
            /// </summary>
            private readonly Dictionary<string, int> depth = new Dictionary<string, int>();
            /// <summary>
            /// Closing switches in the order they were asked for; they are noted only and never
            /// passed to the window.
            /// </summary>
            public readonly List<string> Switches = new List<string>();

            public WindowGuard(MainFormCommandManager router)
                : base(typeof(IViewForm))
            {
                this.router = router;
                // The real window is read before the field is overwritten, so Dispose can put it
                // back.
                window = (IViewForm)field.GetValue(router);
                field.SetValue(router, GetTransparentProxy());
            }

            public void Dispose()
            {
                field.SetValue(router, window);
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                MethodInfo method = (MethodInfo)call.MethodBase;
                object[] args = call.Args;
                // Any SetSwitch whose name starts with "Form.Close" is swallowed and answered with
                // a null return value, so the shared window stays open.
                if (method.Name == "SetSwitch" && args.Length == 2 && args[0] is string && ((string)args[0]).StartsWith("Form.Close"))
                {
                    Switches.Add((string)args[0]);
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                // Only a SendCommand with a single string argument is counted; every other call
                // has a null command and skips the depth bookkeeping.
                string command = method.Name == "SendCommand" && args.Length == 1 ? args[0] as string : null;
                if (command != null)
                {
                    int level;
                    // An absent command reads as level 0. Nested sends of the same command go 0→1,
                    // 1→2, 2→3 and 3→4, and the fifth nested send sees 4 and throws. This throw
                    // happens before the increment, so the finally block does not decrement it.
                    depth.TryGetValue(command, out level);
                    if (level > 3)
                        throw new InvalidOperationException("the window hands \"" + command + "\" back to the router without end");
                    depth[command] = level + 1;
                }
                try
                {
                    // Every other call is forwarded by reflection to the real window with the same
                    // arguments.
                    object result = method.Invoke(window, args);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    // Hands back the window's own exception rather than the reflection wrapper, so
                    // the router sees what the window threw.
                    return new ReturnMessage(ex.InnerException, call);
                }
                finally
                {
                    // Decrementing after each call keeps counts balanced, so sends of the same
                    // command made one after another never add up to the limit.
                    if (command != null)
                        depth[command]--;
                }
            }
        }
    }
}
