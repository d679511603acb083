/*
 * Runs a console tool that moves the job or adjusts tool offsets through on-screen arrow menus.
 * ToolStart maps the starting command to a three-character function code and records the start
 * function and machine type. It then locks the console layer and opens the matching Move.Menu
 * layout through ToggleSwitch. While that menu is active, each button press goes to
 * ToggleKeyboard, which decodes Menu.800 IDs into Keyboard800 values and then exits, switches to
 * another Move.Menu layout, or turns a step key into a signed distance and axis and applies it.
 * Function 110 instead picks a snapped point with the mouse. KeyboardGroup and KeyboardItem lay
 * out keys and hit-test taps against their rectangles.
 */
using Base.Drawing;
using CommonSettings;
using CommonSettings.Symbols;
using ControlBase.Classes.DrawUtility;
using ControlManager;
using DrawTools.App;
using File_MCD;
using ControlManagerConsole;
using PaintTool;
using JaltaRa;
using System;
using System.Collections;
using ResourcesBase;
using Base;

namespace DrawTools
{
    /// <summary>
    /// Tool whose behaviour is driven by the fields below. function picks the layout and the mouse
    /// behaviour, startFunction decides whether step keys shift for tool wear or move the job, and
    /// ArrowMenuActive records whether a layer built by DisplayKeyboard is shown.
    /// </summary>
    internal class ToolDGSMoveMenus : ToolObject
    {
        // ARROW MENU ENABLED
        private bool ArrowMenuActive = false;
        /// <summary>
        /// Set after any step move is applied. When the work-setup exit key is pressed later, this
        /// flag triggers saving the console file and is then cleared.
        /// </summary>
        private bool changesMade = false;
        /// <summary>
        /// Set by ToggleKeyboard just before it cancels on one of the two exit keys, and reset to
        /// false on every keyboard command. ToolCancel reads it to decide whether to also raise
        /// end.move and clear the sub-menu.
        /// </summary>
        private bool CancelNow = false;
        /// <summary>
        /// Machine type read from DgsMng in SetFunction. It is compared against "lathe" to decide
        /// which axis buttons layouts 120 and 124 show.
        /// </summary>
        private string product = "";
        /// <summary>
        /// Command posted after ToggleKeyboard cancels the tool; an empty value means a delayed
        /// rebuild is posted instead.
        /// </summary>
        private string FinishPostCommand = "Move.Menu.End";

        /// <summary>
        /// Last three characters of the start command, e.g. "120" for Move.Menu.120. It selects the
        /// first layout and, when "110", enables point picking in the mouse handlers.
        /// </summary>
        private string function = "100";

        // the starting function, 200, 222 can be picked directly and the function changes, start function must be preserved.
        private string startFunction = "100";

        /// <summary>
        /// Full command the tool was started with. After a step move it becomes the keyboard post
        /// command, so the same menu is reopened.
        /// </summary>
        private string parentID = "";

        /// <summary>
        /// Layout name opened in ToolStart, built as Move.Menu plus function.
        /// </summary>
        private string layout = "";
        /// <summary>
        /// Buttons for the current layout, emptied and rebuilt each time DisplayKeyboard shows a
        /// menu.
        /// </summary>
        private System.Collections.ArrayList menuItems = new System.Collections.ArrayList();
        /// <summary>
        /// Console scale captured in ToolStart; PointScaled multiplies every layout coordinate by
        /// it.
        /// </summary>
        private JaltaRa.PointD scale = new JaltaRa.PointD();

        /// <summary>
        /// The data string and type are stored on the base tool members Ex and ToolType.
        /// </summary>
        public ToolDGSMoveMenus(AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            // Only point snapping is allowed, with no grid snapping; both are set before
            // base.Initial runs.
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            base.Initial();
        }

        /// <summary>
        /// Resolves the function, resets the per-run flags, and then either cancels straight away
        /// or locks the console layer and opens the first arrow menu.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // SetFunction also records startFunction and product, so it must run before any menu
            // is displayed.
            function = SetFunction(drawArea, func);
            parentID = func;

            // Cleared per run, so a save on exit only happens for moves made since this start.
            changesMade = false;
            
            // Turned off for the life of the tool; ToolCancel turns it back on only on the
            // exit-key path.
            drawArea.DcmMng.DGSDiameterOverride = false;

            if (string.IsNullOrEmpty(function))
            {
                drawArea.ResetAfterConsoleSelection();
                drawArea.ToolCancel();
            }
            else
            {
                AllowNewPoint = false;

                // Copied before ToggleSwitch so that PointScaled uses the current console scale
                // when the layout is built.
                scale.Copy(drawArea.DcmMng.ConsoleScale);

                // Stays locked while the tool runs; CheckKeyboardStatus unlocks it if the keyboard
                // layer has disappeared.
                drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, true);

                drawArea.DgsMng.SetReadoutNextCommand(func);
                drawArea.DgsMng.KeyboardPostCommand = "";

                // Only the 120 layout raises start.move here. While ArrowMenuActive is false, the
                // ToggleSwitch call below routes the Move.Menu string to DisplayKeyboard with show
                // set to true.
                if (function == "120") drawArea.DgsMng.ToggleEvent("start.move");
                layout = "Move.Menu." + function;
                ToggleSwitch(drawArea, layout);
                drawArea.DcmMng.SuppressNextMouseUp = false;
            }

            // A console redraw is posted whether or not the tool cancelled above.
            drawArea.PostCommandReDrawAllConsole(10);
        }

        /// <summary>
        /// Always clears ArrowMenuActive and resets the console menu layer. Raising end.move,
        /// restoring the diameter override and clearing the sub-menu happen only when CancelNow was
        /// set by an exit key.
        /// </summary>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            ArrowMenuActive = false;
            if (CancelNow)
            {
                //Turn the menus back off
                drawArea.DcmMng.DGSDiameterOverride = true;
                drawArea.DgsMng.ToggleEvent("end.move");
                drawArea.DgsMng.CurrentSubMenu = "";
                drawArea.PostCommandReDrawAllMouseMove(2000);
            }

            ToolResetConsoleMenu(drawArea, currentConsoleLayerNo, false);
            return base.ToolCancel(drawArea);
        }

        //****************** TOGGLE SWITCH ************* 100 5
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base handler runs first, and its result is what is normally returned. Once the
            // arrow menu is active, every button is forwarded to ToggleDisplayOfKeyboard, and that
            // call's own return value is discarded.
            var ret = base.ToggleSwitch(drawArea, data);
            if (ArrowMenuActive)
            {
                if (data == "Menu.800.832")
                    drawArea.ToggleEvent("end.move");
                else if (data == "Menu.800.8341")
                {
                    // Button 8341 is refused with a balloon, and false is returned, when the
                    // current lathe tool is not valid and visible or is the reference tool.
                    if (!drawArea.DgsMng.IsCurrentLatheToolValidAndVisible() || drawArea.DgsMng.IsCurrentLatheToolReference())
                    {
                        drawArea.ShowBalloon("DGS.FineOffset.Ref.Change");
                        return false;
                    }
                    // start.move is raised through DgsMng here, while button 832 raises end.move
                    // on drawArea directly.
                    drawArea.DgsMng.ToggleEvent(drawArea, "start.move");
                }
                ToggleDisplayOfKeyboard(drawArea, data);
                return ret;
            }
            // With no active menu, only Move.Menu strings are handled, and handling one opens that
            // layout.
            if (data.StartsWith("Move.Menu"))
                return ToggleDisplayOfKeyboard(drawArea, data);

            return ret;
        }

        /// <summary>
        /// Routes a button by menu state. While active, a Move.Menu string hides the current menu
        /// and anything else goes to ToggleKeyboard. While inactive, a Move.Menu string shows that
        /// layout and returns true. Every other case returns false.
        /// </summary>
        private bool ToggleDisplayOfKeyboard(DrawAreaControl drawArea, string data)
        {
            if (ArrowMenuActive)
            {
                if (data.StartsWith("Move.Menu"))
                    DisplayKeyboard(drawArea, data, false);
                else
                    return ToggleKeyboard(drawArea, data);
            }
            else
            {
                if (data.StartsWith("Move.Menu"))
                {
                    DisplayKeyboard(drawArea, data, true);
                    return true;
                }
            }
            return false;
        }

        //********** DISPLAY THE ARROW KEYBOARD *********** 210 1
        // show is true iff activating an arrow menu screen.
        private void DisplayKeyboard(DrawAreaControl drawArea, string type, bool show)
        {
            // show decides between building and deleting the layer, and it becomes the new
            // ArrowMenuActive value at the end.
            bool bactivate = show;
            bool hintPoint = false;
            // Vertical boring needs both an active cut rotation and the app-level vertical boring
            // setting. It removes button 840, and in layout 120 it adds 839 even on a lathe.
            bool isVerticalBoring = drawArea.DgsMng.IsCutRotationActive && App.IsCutRotationVerticalBoring;
            if (bactivate)
            {
                // Old menu names and the previous item list are cleared, so each layout starts
                // from an empty set; button 447 is deselected first.
                ClearMenuNames();
                drawArea.SelectConsoleButton("Menu.400.447", false);
                menuItems.Clear();
                if (type == "Move.Menu.200")
                {
                    ConsoleMenuItem item = null;
                    // Positions and sizes are given in layout units and passed through
                    // PointScaled. For example, with scale (0.5, 0.5) this button lands at (75,
                    // 150) with size (228, 228.5).
                    item = new ConsoleMenuItem("Menu.800.8331", PointScaled(150, 300), PointScaled(456, 457));
                    menuItems.Add(item);

                    item = new ConsoleMenuItem("Menu.800.8341", PointScaled(850, 300), PointScaled(456, 457));
                    menuItems.Add(item);
                    item = new ConsoleMenuItem("Menu.800.831", PointScaled(30, 800), PointScaled(135, 79));
                    menuItems.Add(item);
                    // FullSize  KEYBOARD Click 
                    item = new ConsoleMenuItem("Menu.800.8301", PointScaled(0, 0), PointScaled(1440, 900));
                    // The full-area item covers the whole layout and is added after the buttons.
                    // Here only it is locked, while layout 100 below locks every item.
                    item.Lock();
                    menuItems.Add(item);
                }
                else if (type == "Move.Menu.100")
                {
                    ConsoleMenuItem item = null;
                    item = new ConsoleMenuItem("Menu.800.833", PointScaled(320, 300), PointScaled(456, 457));
                    item.Lock();
                    menuItems.Add(item);
                    item = new ConsoleMenuItem("Menu.800.834", PointScaled(780, 300), PointScaled(456, 457));
                    item.Lock();
                    menuItems.Add(item);

                    item = new ConsoleMenuItem("Menu.800.831", PointScaled(30, 800), PointScaled(135, 79));
                    item.Lock();
                    menuItems.Add(item);

                    // FullSize  KEYBOARD Click 
                    item = new ConsoleMenuItem("Menu.800.830", PointScaled(0, 0), PointScaled(1440, 900));
                    item.Lock();
                    menuItems.Add(item);
                }
                else if (type == "Move.Menu.110")
                {
                    ConsoleMenuItem item = null;
                    item = new ConsoleMenuItem("Menu.800.831", PointScaled(1000, 640), PointScaled(177, 103));
                    menuItems.Add(item);
                    // Layout 110 is the point-picking layout, so a tip balloon is shown once the
                    // menu is loaded.
                    hintPoint = true;

                    item = new ConsoleMenuItem("Menu.800.836", PointScaled(1285, 100), PointScaled(175, 175));     // cancel
                    menuItems.Add(item);
                }
                else if (type == "Move.Menu.120")
                {
                    ConsoleMenuItem item = null;
                    item = new ConsoleMenuItem("Menu.800.832", PointScaled(1000, 640), PointScaled(177, 103));
                    menuItems.Add(item);

                    // && binds tighter than ||, so this reads: not a lathe, or a lathe doing
                    // vertical boring.
                    if (product != "lathe" || product == "lathe" && isVerticalBoring)
                    {
                        item = new ConsoleMenuItem("Menu.800.839", PointScaled(360, 490), PointScaled(110, 259));
                        menuItems.Add(item);
                    }
                    if (isVerticalBoring == false)
                    {
                        item = new ConsoleMenuItem("Menu.800.840", PointScaled(465, 750), PointScaled(259, 110));
                        menuItems.Add(item);
                    }

                    item = new ConsoleMenuItem("Menu.800.837", PointScaled(1285, 100), PointScaled(175, 175));
                    menuItems.Add(item);
                }
                else if (type == "Move.Menu.122")
                {
                    ConsoleMenuItem item = null;
                    item = new ConsoleMenuItem("Menu.800.832", PointScaled(1000, 640), PointScaled(177, 103));
                    menuItems.Add(item);
                    // Metric and inch settings load different button IDs at the same positions and
                    // sizes.
                    if (App.PgmSet.DistanceMetric == true)
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.841", PointScaled(360, 55), PointScaled(110, 134)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.842", PointScaled(360, 189), PointScaled(110, 109)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.843", PointScaled(360, 298), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.849", PointScaled(360, 413), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.848", PointScaled(360, 508), PointScaled(110, 109)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.847", PointScaled(360, 617), PointScaled(110, 134)));
                    }
                    else
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.861", PointScaled(360, 55), PointScaled(110, 134)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.862", PointScaled(360, 189), PointScaled(110, 109)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.863", PointScaled(360, 298), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.869", PointScaled(360, 413), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.868", PointScaled(360, 508), PointScaled(110, 109)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.867", PointScaled(360, 617), PointScaled(110, 134)));
                    }
                    if (isVerticalBoring == false)
                    {
                        item = new ConsoleMenuItem("Menu.800.840", PointScaled(465, 750), PointScaled(259, 110));
                        menuItems.Add(item);
                    }

                    item = new ConsoleMenuItem("Menu.800.837", PointScaled(1285, 100), PointScaled(175, 175));
                    menuItems.Add(item);
                }
                else if (type == "Move.Menu.124")
                {
                    ConsoleMenuItem item = null;
                    item = new ConsoleMenuItem("Menu.800.832", PointScaled(1000, 640), PointScaled(177, 103));
                    menuItems.Add(item);
                    if (App.PgmSet.DistanceMetric == true)
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.850", PointScaled(463, 750), PointScaled(134, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.851", PointScaled(597, 750), PointScaled(109, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.852", PointScaled(706, 750), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.846", PointScaled(821, 750), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.845", PointScaled(910, 750), PointScaled(109, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.844", PointScaled(1019, 750), PointScaled(134, 110)));
                    }
                    else
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.870", PointScaled(463, 750), PointScaled(134, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.871", PointScaled(597, 750), PointScaled(109, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.872", PointScaled(706, 750), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.866", PointScaled(821, 750), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.865", PointScaled(910, 750), PointScaled(109, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.864", PointScaled(1019, 750), PointScaled(134, 110)));
                    }

                    // Unlike layout 120, this check ignores vertical boring, so a lathe never gets
                    // button 839 in layout 124.
                    if (product != "lathe")
                    {
                        item = new ConsoleMenuItem("Menu.800.839", PointScaled(360, 490), PointScaled(110, 259));
                        menuItems.Add(item);
                    }
                    item = new ConsoleMenuItem("Menu.800.837", PointScaled(1285, 100), PointScaled(175, 175));
                    menuItems.Add(item);
                }
                else if (type == "Move.Menu.222")
                {
                    // Layout 222 zooms the drawing before building its buttons.
                    drawArea.CommandZoom(400f, false);
                    ConsoleMenuItem item = null;
                    item = new ConsoleMenuItem("Menu.800.832", PointScaled(1000, 640), PointScaled(177, 103));
                    menuItems.Add(item);

                    if (App.PgmSet.DistanceMetric == true)
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.842", PointScaled(360, 210), PointScaled(110, 109)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.843", PointScaled(360, 330), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.849", PointScaled(360, 440), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.848", PointScaled(360, 540), PointScaled(110, 109)));
                    }
                    else
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.862", PointScaled(360, 210), PointScaled(110, 109)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.863", PointScaled(360, 320), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.869", PointScaled(360, 440), PointScaled(110, 95)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.868", PointScaled(360, 540), PointScaled(110, 109)));
                    }

                    if (App.PgmSet.DistanceMetric == true)
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.851", PointScaled(500, 700), PointScaled(109, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.852", PointScaled(610, 700), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.846", PointScaled(720, 700), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.845", PointScaled(820, 700), PointScaled(109, 110)));
                    }
                    else
                    {
                        menuItems.Add(new ConsoleMenuItem("Menu.800.871", PointScaled(500, 700), PointScaled(109, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.872", PointScaled(610, 700), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.866", PointScaled(720, 700), PointScaled(95, 110)));
                        menuItems.Add(new ConsoleMenuItem("Menu.800.865", PointScaled(820, 700), PointScaled(109, 110)));
                    }
                    // FullSize  KEYBOARD Click 
                    item = new ConsoleMenuItem("Menu.800.8302", PointScaled(0, 0), PointScaled(1440, 900));
                    item.Lock();
                    menuItems.Add(item);
                }

                // A new console layer number is taken before loading; DisplayKeyboard with show
                // false later deletes that same currentConsoleLayerNo.
                SetNextConsoleLayerID(drawArea);

                // An unrecognised type leaves the list empty, so no menu is loaded, yet
                // ArrowMenuActive is still set to true below.
                if (menuItems.Count > 0)
                    drawArea.CreateAndLoadConsoleMenuFromArray(type, menuItems, 0, false, currentConsoleLayerNo, false, false);

                if (hintPoint)                  
                    drawArea.Owner.ShowBalloon("DGS.Point.Tip");

                drawArea.PostCommandReDrawAll(10);
            }
            else if (!show)     // hide
                drawArea.LayerMng.DeleteConsoleLayer(currentConsoleLayerNo);

            ArrowMenuActive = show;
        }

        /// <summary>
        /// Scales a layout coordinate per axis; e.g. scale (1.5, 2) turns (100, 40) into (150, 80).
        /// </summary>
        private JaltaRa.PointD PointScaled(double x, double y)
        {
            return new JaltaRa.PointD(scale.X * x, scale.Y * y);
        }

        //****************** TOGGLE KEYBOARD ************* 100 6
        private bool ToggleKeyboard(DrawAreaControl drawArea, string data)
        {
            // Decodes the button and acts on its kind. Exit keys cancel the tool, sub-menu keys
            // store the next Move.Menu layout and cancel, and step keys apply a move while keeping
            // the tool open. Returns false only when the ID decodes to Key_800.
            var type = Keyboard800.Key_800;
            type = GetKeyboardCommand(data);
            CancelNow = false;
            if (type != Keyboard800.Key_800)
            {
                //Exit on cancel
                CancelNow = type == Keyboard800.Key_Move800 || type == Keyboard800.Key_WorkSetup800;
                // Both exit keys share this teardown. Only the work-setup key saves, and only when
                // changesMade is set; it then clears the save and reset-Y flags and posts Menu.600
                // instead of a rebuild.
                if (CancelNow)
                {
                    drawArea.ToolCancel(false);
                    CheckKeyboardStatus(drawArea);
                    drawArea.ToolMng.ClearSelectedToolKey("Menu.600.468");
                    drawArea.DgsMng.KeyboardPostCommand = "";
                    drawArea.SetDGSMouseUseOff();

                    drawArea.ResetAfterConsoleSelection();
                    FinishPostCommand = "";
                    if (changesMade && type == Keyboard800.Key_WorkSetup800)
                    {
                        changesMade = false;
                        drawArea.SaveConsoleFile(true, false);
                        drawArea.DgsMng.WorkSetupSaveJobRequired = false;
                        drawArea.DgsMng.WorkSetupResetYRequired = false;
                        drawArea.PostCommand("Menu.600", 100);
                    }
                    else
                        drawArea.PostCommandRebuildDelay();
                    return true;
                }
                else
                {
                    bool result = true;
                    // Posted after cancelling only for sub-menu keys, since every step-key path
                    // sets result to false.
                    FinishPostCommand = "Menu.600.468"; //replicates the effect of ESC 

                    // Each sub-menu key stores the layout to open next in KeyboardPostCommand.
                    // result stays true, so the tool is cancelled and FinishPostCommand is posted.
                    if (type == Keyboard800.Key_TurningDiaInput800 || type == Keyboard800.Key_TurningDiaInput1000)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.110";
                    else if (type == Keyboard800.Key_TurningRadiusInput800 || type == Keyboard800.Key_TurningRadiusInput1000)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.120";
                    else if (type == Keyboard800.Key_CutterWear800)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.122";
                    else if (type == Keyboard800.Key_CutterFine800)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.124";
                    else if (type == Keyboard800.Key_TurningMove800)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.222";
                    else
                    {
                        // Any other decoded key is treated as a step key.
                        drawArea.DcmMng.SuppressNextMouseUp = true;
                        bool useY = false;
                        double dist = 0;
                        var bGlobalAxis = false;
                        Axis axis = Axis.X;

                        // useY comes back true for any key not on the X list. That includes
                        // unknown keys, which return 0 and fall into the zero branch.
                        dist = GetMoveDistance(App.PgmSet.DistanceMetric, type, ref useY);

                        if (useY) axis = Axis.Y;

                        // Axis trace. Without vertical boring, a Z step maps to Y and marks the
                        // move global. With vertical boring the axes swap: Y becomes a global X
                        // move, with its sign flipped when started from a 200 function, and X
                        // becomes Y.
                        if (!SurveyMaths.iszero(dist))
                        {
                            if (drawArea.DgsMng.IsCutRotationActive && App.IsCutRotationVerticalBoring)
                            {
                                if (axis == Axis.Y)
                                {
                                    bGlobalAxis = true;
                                    axis = Axis.X;
                                    if (startFunction == "200")
                                        dist *= -1;
                                }
                                else
                                    axis = Axis.Y;
                            }
                            else if (axis == Axis.Y) bGlobalAxis = true;
                            // From a 200 start the step shifts the job for tool wear, halving
                            // global moves. For example, a metric 0.1 Z step without vertical
                            // boring becomes a 0.05 shift on Y. Otherwise the readout and the job
                            // are moved by the full distance.
                            if (startFunction == "200")
                            {
                                FinishPostCommand = "Menu.400.447";
                                if (bGlobalAxis)
                                    dist *= .5;
                                drawArea.DgsMng.ShiftJobForToolWear(drawArea, dist, axis);
                            }
                            else
                            {
                                drawArea.DgsMng.SetReadoutQDXYZ(dist, true, axis);
                                drawArea.DgsMng.MoveJobForSetup(drawArea, dist, axis, false);
                            }
                            changesMade = true;

                            // The starting menu is reopened afterwards, and result false keeps
                            // this tool running instead of cancelling it.
                            drawArea.DgsMng.KeyboardPostCommand = parentID;
                            result = false;
                            drawArea.CommandZoom(true, 1);
                            drawArea.ViewRefresh();
                            drawArea.CommandZoom(false, 1);
                            drawArea.ViewRefresh();
                        } 
                        else
                        {
                            // A zero distance changes nothing and leaves the tool open with no
                            // finish command.
                            result = false;
                            FinishPostCommand = "";
                        }
                    }
                    if (result == true)
                    {
                        drawArea.ToolCancel(false);

                        if (string.IsNullOrEmpty(FinishPostCommand))
                            drawArea.PostCommandRebuildDelay();
                        else
                            drawArea.PostCommand(FinishPostCommand, 100);
                    }
                }
                // Any key that decodes to something other than Key_800 counts as handled.
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the arrow menu is believed active but the keyboard layer is gone, shown by a negative
        /// layer ID, the flag is cleared and the console layer locked in ToolStart is unlocked.
        /// </summary>
        private void CheckKeyboardStatus(DrawAreaControl drawArea)
        {
            if (ArrowMenuActive) // old layer trouble
            {                   
                if (drawArea.LayerMng.GetLayerID(MC_Constants.ViewOrKeyboardLayerName) < 0)
                {
                    ArrowMenuActive = false;
                    drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
                }
            }
        }

        /// <summary>
        /// Returns the three-character function for known commands, and "100" for empty or unknown
        /// ones. A non-empty command must be at least three characters long, since the Substring
        /// calls index from the end.
        /// </summary>
        private string SetFunction(DrawAreaControl drawArea, string command)
        {
            string result = "100";

            if (string.IsNullOrEmpty(command)) return result;

            // Takes the third-from-last character plus "00": Move.Menu.222 gives "200" and
            // Move.Menu.124 gives "100". This runs even for unknown commands.
            startFunction = command.Substring(command.Length - 3, 1) + "00";
            product = drawArea.DgsMng.DGS.machineType;

            drawArea.SetDGSMouseUseOff();
            switch (command)
            {
                //ARROWS
                case "Move.Menu.200":
                case "Move.Menu.100":
                    result = command.Substring(command.Length - 3);
                    break;
                //LATHE AXIS
                case "Move.Menu.110":
                    // Layouts 110 and 120 start with the X and Y readouts zeroed.
                    drawArea.DgsMng.DGSReadoutQDX = 0.0;
                    drawArea.DgsMng.DGSReadoutQDY = 0.0;
                    result = command.Substring(command.Length - 3);
                    drawArea.SetDGSMouseUseOff();
                    break;
                //MILL MOVES
                case "Move.Menu.120":
                    drawArea.DgsMng.DGSReadoutQDX = 0.0;
                    drawArea.DgsMng.DGSReadoutQDY = 0.0;
                    result = command.Substring(command.Length - 3);
                    break;
                //LATHE PART MOVES
                case "Move.Menu.122":
                    result = command.Substring(command.Length - 3);
                    break;
                //LATHE OFFSETS
                case "Move.Menu.222":
                    // Layout 222 fills the readouts from the current cutter's fine offsets, forced
                    // negative: an offset of 0.3 and one of -0.3 both give -0.3.
                    drawArea.DgsMng.CurrentSubMenu = "Wear.Offset"; // i.e a wear offset default
                    SymbolLathe CurrentTurningCutter = drawArea.DgsMng.GetCurrentCutter();
                    drawArea.DgsMng.DGSReadoutQDX = Math.Abs(CurrentTurningCutter.GetFineOffset(true, false, false));
                    drawArea.DgsMng.DGSReadoutQDY = Math.Abs(CurrentTurningCutter.GetFineOffset(false, true, false));
                    drawArea.DgsMng.DGSReadoutQDX *= -1.0;
                    drawArea.DgsMng.DGSReadoutQDY *= -1.0;
                    result = command.Substring(command.Length - 3);
                    break;
                //MILL PART
                case "Move.Menu.124":
                    result = command.Substring(command.Length - 3);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps a step key to a signed distance and reports through northSouth whether it is a Z
        /// key. Metric accepts only the 800 keys and inch only the 1000 keys. X keys leave
        /// northSouth untouched, while any other key, even an unknown one, sets it true. Unmatched
        /// keys return 0.
        /// </summary>
        private double GetMoveDistance(bool metric, Keyboard800 command, ref bool northSouth)
        {
            if (metric)
            {
                switch (command)
                {
                    case Keyboard800.Key_TurningXMinusLarge800: return -1.0000;
                    case Keyboard800.Key_TurningXMinusMid800: return -0.1000;
                    case Keyboard800.Key_TurningXMinusSmall800: return -0.0100;
                    case Keyboard800.Key_TurningXPlusMid800: return 0.1000;
                    case Keyboard800.Key_TurningXPlusSmall800: return 0.0100;
                    case Keyboard800.Key_TurningXPlusLarge800: return 1.0000;
                    default:
                        northSouth = true;
                        switch (command)
                        {
                            case Keyboard800.Key_TurningZMinusLarge800: return -1.0000;
                            case Keyboard800.Key_TurningZMinusMid800: return -0.1000;
                            case Keyboard800.Key_TurningZMinusSmall800: return -0.0100;
                            case Keyboard800.Key_TurningZPlusLarge800: return 1.0000;
                            case Keyboard800.Key_TurningZPlusMid800: return 0.1000;
                            case Keyboard800.Key_TurningZPlusSmall800: return 0.0100;
                            default:
                                break;
                        }
                        break;
                }
            }
            else    // Standard (Inch) 
            {
                // Same six-step pattern for X and Z, using the 1000 keys.
                switch (command)
                {
                    case Keyboard800.Key_TurningXMinusLarge1000: return -1.2700;
                    case Keyboard800.Key_TurningXMinusMid1000: return -0.1270;
                    case Keyboard800.Key_TurningXMinusSmall1000: return -0.0127;
                    case Keyboard800.Key_TurningXPlusMid1000: return 0.1270;
                    case Keyboard800.Key_TurningXPlusSmall1000: return 0.0127;
                    case Keyboard800.Key_TurningXPlusLarge1000: return 1.2700;
                    default:
                        northSouth = true;
                        switch (command)
                        {
                            case Keyboard800.Key_TurningZMinusLarge1000: return -1.2700;
                            case Keyboard800.Key_TurningZMinusMid1000: return -0.1270;
                            case Keyboard800.Key_TurningZMinusSmall1000: return -0.0127;
                            case Keyboard800.Key_TurningZPlusLarge1000: return 1.2700;
                            case Keyboard800.Key_TurningZPlusMid1000: return 0.1270;
                            case Keyboard800.Key_TurningZPlusSmall1000: return 0.0127;
                            default:
                                break;
                        }
                        break;
                }
            }
            return 0.0;
        }
        
        /// <summary>
        /// Turns a Menu.800 button ID into a Keyboard800 by parsing its numeric tail:
        /// "Menu.800.832" (12 characters) parses 832 and "Menu.800.8341" (13) parses 8341. Other
        /// lengths, other prefixes or a non-numeric tail give Key_800.
        /// </summary>
        private Keyboard800 GetKeyboardCommand(string data)
        {
            if (data.StartsWith("Menu.800"))
            {
                int iout = 0;
                if (data.Length == 12)
                {
                    if (int.TryParse(data.Substring(data.Length - 3), out iout))
                        return (Keyboard800)iout;
                }
                else if (data.Length == 13)
                {
                    if (int.TryParse(data.Substring(data.Length - 4), out iout))
                        return (Keyboard800)iout;
                }
            }
            return Keyboard800.Key_800;
        }

        //****************** MOUSE ************* 100 7
        public override void OnMouseDown(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // The last console button rectangle is cleared before the base tool handles the press.
            drawArea.DcmMng.ClearLastConsoleButtonRectangle();
            base.OnMouseDown(drawArea, e);
        }

        /// <summary>
        /// In function 110 a release picks a point: the world and screen positions are
        /// back-tracked, rotated when a cut rotation is active, and snapped to a guide point. Other
        /// functions react only to a long press, which cancels the tool and rebuilds with the
        /// console.
        /// </summary>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            if (function == "110")   // Axis 
            {
                PointD pnt = drawArea.BackTrackOnMouseUpD(e.Location, e.IsMouseUsed);
                PointI pntScreen = drawArea.BackTrackOnMouseUp(e.Location, e.IsMouseUsed);
                if (drawArea.DgsMng.IsCutRotationActive)
                {
                    pnt.Copy(drawArea.DcmMng.GetRotatedWorldPoint(pnt));
                    pntScreen.Copy(drawArea.DcmMng.GetRotatedScreenPoint(pntScreen));
                }

                clickPointNos[0] = SnapGuidePoint(drawArea, pntScreen, ref pnt, false);
                // A snap result of 0 means no point was found, so the input key is set to -1 and
                // an error balloon is shown, leaving the tool open.
                if (clickPointNos[0] == 0)
                {
                    InputDataKey = -1;
                    drawArea.Owner.ShowBalloon("mc.Error.PointNotFound");
                }
                else
                {
                    // On a lathe, the Y coordinate is zeroed before the job is moved to the picked
                    // point.
                    if (IsLathe)
                        pnt.Y = 0;
                    drawArea.MoveJobForSetup(pnt);
                    drawArea.DcmMng.PaintMng.SuspendViewRefresh = true;
                    
                    drawArea.ToolCancel();
                    // With a cut active, the console file is saved and Menu.600 is posted;
                    // otherwise Menu.500 is posted.
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        drawArea.SaveConsoleFile(true, false);
                        drawArea.PostCommand("Menu.600", 500);
                    }
                    else
                        drawArea.PostCommand("Menu.500", 50);
                }
                // Reached on both the found and not-found paths.
                ActivateInputForm(drawArea);
                return;
            }
            if (e.LongPress)
            {
                drawArea.ToolCancel();
                drawArea.PostCommandRebuildDelayWithConsole();
            }
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            // In function 110, SnapGuidePoint runs on each move while the button is held, and its
            // result is ignored. The base handler always runs afterwards.
            if (function == "110")   // Axis 
            {
                if (e.IsMouseDown)
                {
                    PointD pnt = drawArea.BackTrackMouseD(e.Location, !e.IsMouseRefreshOnly, !e.IsMouseDown);
                    PointI pntScreen = drawArea.BackTrackMouse(e.Location, !e.IsMouseRefreshOnly, !e.IsMouseDown);
                    SnapGuidePoint(drawArea, pntScreen, ref pnt);
                }
            }
            base.OnMouseMove(drawArea, e);
        }
    }

    /// <summary>
    /// Holds a row or column of KeyboardItem keys built from characters or key types. It lays them
    /// out from a start point and hit-tests taps against them.
    /// </summary>
    public class KeyboardGroup
    {
        private KeyboardItem[] Items;
        /// <summary>
        /// Creates one item per character, in order; each item keeps lower and upper case forms.
        /// </summary>
        public KeyboardGroup(char[] chars)
        {
            Items = new KeyboardItem[chars.Length];
            int ix = 0;
            foreach (char ch in chars)
            {
                Items[ix] = new KeyboardItem(chars[ix]);
                ix += 1;
            }
        }

        /// <summary>
        /// Creates one item per key type, with no character.
        /// </summary>
        public KeyboardGroup(KeyboardItemType[] types)
        {
            Items = new KeyboardItem[types.Length];
            int ix = 0;
            foreach (KeyboardItemType ty in types)
            {
                Items[ix] = new KeyboardItem(types[ix]);
                ix += 1;
            }
        }

        public void Dump()
        {
        }

        /// <summary>
        /// Places each item in turn. A positive spacing.X advances the left edge by size plus
        /// spacing, and a positive spacing.Y does the same for the top. Both positive gives a
        /// diagonal; neither stacks every item at startFrom. E.g. start (10, 20), size (50, 40) and
        /// spacing (5, 0) give lefts of 10, 65 and 120.
        /// </summary>
        public void Setout(string ID, PointI startFrom, PointI size, PointI spacing)
        {
            var tleft = new PointI(startFrom);
            foreach (KeyboardItem item in Items)
            {
                item.Setout(ID, tleft, size);
                if (spacing.X > 0) tleft.X += size.X + spacing.X;
                if (spacing.Y > 0) tleft.Y += size.Y + spacing.Y;
            }
        }

        public void SetType(int ix, KeyboardItemType type)
        {
            Items[ix].SetType(type);
        }

        /// <summary>
        /// Appends one locked menu item per key, in item order; SetItemLocation walks entities in
        /// that same order.
        /// </summary>
        public void GetMenuItems(ArrayList menuItems)
        {
            foreach (KeyboardItem item in Items)
                menuItems.Add(item.GetMenuItem(true));
        }

        /// <summary>
        /// ix is shared across calls, so several groups can walk one entity list in turn. Each
        /// entry from ix on must be an Entity, and the list needs as many remaining entries as this
        /// group has items.
        /// </summary>
        public void SetItemLocation(ArrayList menuEntities, ref int ix, PointD scale)
        {
            foreach (KeyboardItem item in Items)
            {
                ((Entity)menuEntities[ix]).SetLocation(item.Location, scale);
                ix += 1;
            }
        }

        /// <summary>
        /// Stops at the first item that sets type, so the caller must pass type as Key_None, or
        /// only the first item is tested. When no key is hit, it returns a space and type is left
        /// as passed.
        /// </summary>
        public char GetKeyHit(ref KeyboardItemType type, PointI tap, bool lowerCase)
        {
            var result = ' ';
            foreach (KeyboardItem item in Items)
            {
                result = item.GetKeyHit(ref type, tap, lowerCase);
                if (type != KeyboardItemType.Key_None) break;
            }
            return result;
        }
    }

    /// <summary>
    /// One key: its lower and upper case character, location, size, menu ID and key type.
    /// </summary>
    public class KeyboardItem
    {
        private char Key, KeyUpper;
        /// <summary>
        /// Public and updated in place by Setout; SetItemLocation reads it.
        /// </summary>
        public PointI Location = new PointI();
        private PointI ButtonSize = new PointI();
        /// <summary>
        /// Defaults to a character key; the type constructor and SetType replace it.
        /// </summary>
        private KeyboardItemType Type = KeyboardItemType.Key_Character;
        private string ButtonID = "";

        /// <summary>
        /// Both case forms are stored so that GetKeyHit can return either one.
        /// </summary>
        public KeyboardItem(char data)
        {
            Key = char.ToLower(data);
            KeyUpper = char.ToUpper(data);
        }

        /// <summary>
        /// Type-only keys leave Key and KeyUpper at the default char value.
        /// </summary>
        public KeyboardItem(KeyboardItemType data)
        {
            Type = data;
        }

        /// <summary>
        /// Each key in a group gets the same ID, and the values are written into the existing
        /// Location and ButtonSize objects.
        /// </summary>
        public void Setout(string ID, PointI start, PointI size)
        {
            ButtonID = ID;
            Location.X = start.X;
            Location.Y = start.Y;
            ButtonSize.X = size.X;
            ButtonSize.Y = size.Y;
        }

        public void SetType(KeyboardItemType type)
        {
            Type = type;
        }

        public ConsoleMenuItem GetMenuItem()
        {
            return GetMenuItem(false);
        }
        public ConsoleMenuItem GetMenuItem(bool locked)
        {
            // Builds the console item from the stored ID, location and size. Locking is optional,
            // and the parameterless overload leaves it unlocked.
            var item = new ConsoleMenuItem(0, ButtonID, new PointD(Location.X, Location.Y), false, ButtonSize.X, ButtonSize.Y);
            if (locked) item.Locked = true;
            return item;
        }

        public char GetKeyHit(ref KeyboardItemType type, PointI tap, bool lowerCase)
        {
            Rectangle rect = new Rectangle(Location.X, Location.Y, ButtonSize.X, ButtonSize.Y);
            // The rectangle is inflated by 2 before the test, giving taps a small margin around
            // the drawn button.
            rect.Inflate(2, 2);
            if (rect.Contains(tap.X, tap.Y) == true)
            {
                // On a hit, the key's type is reported through type and the character is returned
                // in the requested case; a miss returns a space and leaves type alone.
                type = Type;
                if (lowerCase == false)
                    return KeyUpper;
                return Key;
            }
            return ' ';
        }

        public override string ToString()
        {
            // Shows the location and the lower-case key.
            return $"{Location} KEY: {Key}";
        }
    }
}
