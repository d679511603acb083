/*
 * A console tool that shows move menus over the drawing. With it the user nudges the job along an
 * axis using arrow buttons in fixed metric or inch steps, or taps a point to move the job to.
 * ToolStart takes the layout code from the command, locks the console layer and passes
 * "Move.Menu.<code>" to ToggleSwitch, which builds and loads the button layout. Later button
 * presses pass through ToggleSwitch to ToggleKeyboard. That either chains to another Move.Menu
 * layout through KeyboardPostCommand, applies a move, or ends the tool. ArrowMenuActive records
 * whether a layout is shown and picks ToggleSwitch's path; CancelNow and changesMade decide what
 * ToolCancel restores and whether Done saves.
 */
using System;
using System.Collections;

namespace DrawTools
{
    internal class ToolDGSMoveMenus : ToolObject
    {
        /// <summary>
        /// True while a move layout is loaded on the console layer; DisplayKeyboard sets it, and
        /// ToolCancel and CheckKeyboardStatus clear it.
        /// </summary>
        private bool ArrowMenuActive = false;
        /// <summary>
        /// Set after any arrow move; only a Done press with this set saves the console file.
        /// </summary>
        private bool changesMade = false;
        /// <summary>
        /// Set by ToggleKeyboard only for the Back and Done buttons; it makes ToolCancel restore
        /// the diameter override and fire "end.move".
        /// </summary>
        private bool CancelNow = false;
        /// <summary>
        /// Machine type read in SetFunction; when it is "lathe", the north-south axis button is
        /// left out of some layouts.
        /// </summary>
        private string product = "";
        private string FinishPostCommand = "Move.Menu.End";
        /// <summary>
        /// Three-digit layout code from the command suffix. "110" switches the mouse handlers into
        /// point picking.
        /// </summary>
        private string function = "100";
        /// <summary>
        /// First digit of the command's three-digit suffix followed by "00"; for example,
        /// "Move.Menu.222" gives "200". "200" routes arrow moves to the tool-wear shift instead of
        /// the setup move.
        /// </summary>
        private string startFunction = "100";
        /// <summary>
        /// The command that started the tool. It is posted back after each arrow move so the same
        /// layout reopens.
        /// </summary>
        private string parentID = "";

        private string layout = "";
        private ArrayList menuItems = new ArrayList();
        /// <summary>
        /// Console scale copied in ToolStart; PointScaled multiplies design coordinates by it, so
        /// it must be set before any layout is built.
        /// </summary>
        private JaltaRa.PointD scale = new JaltaRa.PointD();

        #region Constructor etc
        // ******************************************************
        public ToolDGSMoveMenus(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }
        /// <summary>
        /// Only point snapping is allowed and grid snapping is off; both are set before the base
        /// initialisation runs.
        /// </summary>
        public override void Initial()
        {
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func,drawArea);
            // SetFunction falls back to "100" for an empty or unrecognised command, and it also
            // records startFunction and product as a side effect.
            function = SetFunction(drawArea, func);
            parentID = func;

            changesMade = false;
            // The diameter override stays off while the tool runs; ToolCancel turns it back on
            // when the tool ends through Back or Done.
            drawArea.DcmMng.DGSDiameterOverride = false;

            if (string.IsNullOrEmpty(function))
            {
                drawArea.ResetAfterConsoleSelection();
                drawArea.ToolCancel();
            }
            else
            {
                AllowNewPoint = false;
                this.scale.Copy(drawArea.DcmMng.ConsoleScale);

                // Locked for the tool's lifetime; CheckKeyboardStatus unlocks it when the keyboard
                // layer has gone.
                drawArea.LayerMng.LockLayer(File_MCD.MC_Constants.ConsoleLayerName, true);

                drawArea.DgsMng.SetReadoutNextCommand(func);
                drawArea.DgsMng.KeyboardPostCommand = "";

                // Only the "120" move layout fires "start.move" here; the matching "end.move"
                // comes from ToolCancel or from the "Menu.800.832" button.
                if(function == "120")
                    drawArea.DgsMng.ToggleEvent("start.move");
                layout = "Move.Menu." + function;
                // ArrowMenuActive is false at this point, so this call reaches DisplayKeyboard
                // with show set to true and builds the layout.
                ToggleSwitch(drawArea, layout);

                drawArea.DcmMng.SuppressNextMouseUp = false;
            }
            drawArea.PostCommandReDrawAllConsole(10);
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Cleared first so that any later ToggleSwitch call treats the menu as closed.
            this.ArrowMenuActive = false;

            // Only an exit through Back or Done restores the DGS state; other cancels, such as a
            // long press, leave the override and sub menu as they are.
            if (this.CancelNow)
            {
                drawArea.DcmMng.DGSDiameterOverride = true;
                drawArea.DgsMng.ToggleEvent("end.move");
                drawArea.DgsMng.CurrentSubMenu = "";
                drawArea.PostCommandReDrawAllMouseMove(2000);
            }
            base.ToolResetConsoleMenu(drawArea, currentConsoleLayerNo, false);
            return base.ToolCancel(drawArea);
        }

        #endregion

        #region Select Screen Layout
        //---------------------------------------------------------------
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base always handles the command first, and its result is what this method
            // returns, except for the refused fine-offset case below.
            bool ret = base.ToggleSwitch(drawArea, data);
            if (this.ArrowMenuActive)
            {
                // While a layout is shown, two buttons have extra effects before keyboard
                // handling: "832" ends the move, and "8341" starts one. "8341" is refused with a
                // balloon when the current lathe tool is not valid and visible, or is the
                // reference tool.
                if (data == "Menu.800.832")
                {
                    drawArea.ToggleEvent("end.move");
                }
                else if (data == "Menu.800.8341")
                {
                    if (!drawArea.DgsMng.IsCurrentLatheToolValidAndVisible() || drawArea.DgsMng.IsCurrentLatheToolReference())
                    {
                        drawArea.ShowBalloon("DGS.FineOffset.Ref.Change");
                        return false;
                    }

                    drawArea.DgsMng.ToggleEvent(drawArea, "start.move");
                }
                // The keyboard's own return value is ignored here; the base result is returned.
                ToggleDisplayOfKeyboard(drawArea, data);
                return ret;
            }

            // With no layout shown, only Move.Menu commands are handled, and they open their
            // layout.
            if (data.StartsWith("Move.Menu"))
                return ToggleDisplayOfKeyboard(drawArea, data);

            return ret;
        }

        /// <summary>
        /// There are three cases. With a layout shown, a Move.Menu command calls DisplayKeyboard
        /// with show set to false, which removes the layer and returns false; any other command
        /// goes to ToggleKeyboard. With no layout shown, a Move.Menu command builds it and returns
        /// true.
        /// </summary>
        private bool ToggleDisplayOfKeyboard(DrawAreaControl drawArea, string data)
        {
            if (this.ArrowMenuActive)
            {
                if (data.StartsWith("Move.Menu"))
                    DisplayKeyboard(drawArea, data, false);
                else
                    return ToggleKeyboard(drawArea, data);
            }
            else
                if (data.StartsWith("Move.Menu"))
            {
                DisplayKeyboard(drawArea, data, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Layout positions and sizes are given in a 1440 × 900 design space and scaled through
        /// PointScaled. Full-screen locked items act as backgrounds, and each branch adds the
        /// buttons for one layout code. The metric and inch branches use the same positions with
        /// different button IDs. An unknown type leaves the list empty, so nothing is loaded, but
        /// ArrowMenuActive is still set.
        /// </summary>
        private void DisplayKeyboard(DrawAreaControl drawArea, string type, bool show)
        {
            bool balloon = false;
            // With vertical boring active, the east-west arrow row is left out, and ToggleKeyboard
            // swaps the axes of moves.
            bool verticalBoring = drawArea.DgsMng.IsCutRotationActive && this.App.IsCutRotationVerticalBoring;

            if (show)
            {
                this.ClearMenuNames();
                drawArea.SelectConsoleButton("Menu.400.447", false);
                // The list is rebuilt on every show, so buttons from a previous layout never carry
                // over.
                this.menuItems.Clear();

                if (type == "Move.Menu.200")
                {
                    ConsoleMenuItem cm = null;

                    cm = new ConsoleMenuItem("Menu.800.8331", PointScaled(150.0, 300.0), PointScaled(456.0, 457.0));
                    this.menuItems.Add(cm);

                    cm = new ConsoleMenuItem("Menu.800.8341", PointScaled(850.0, 300.0), PointScaled(456.0, 457.0));
                    this.menuItems.Add(cm);

                    cm = new ConsoleMenuItem("Menu.800.831", PointScaled(30, 800), PointScaled(135, 79));
                    this.menuItems.Add(cm);

                    cm = new ConsoleMenuItem("Menu.800.8301", PointScaled(0.0, 0.0), PointScaled(1440.0, 900.0));
                    cm.Lock();
                    this.menuItems.Add(cm);

                }
                else if (type == "Move.Menu.100")
                {
                    ConsoleMenuItem cm = null;

                    cm = new ConsoleMenuItem("Menu.800.833", PointScaled(320.0, 300.0), PointScaled(456.0, 457.0));
                    cm.Lock();
                    this.menuItems.Add(cm);

                    cm = new ConsoleMenuItem("Menu.800.834", PointScaled(780.0, 300.0), PointScaled(456.0, 457.0));
                    cm.Lock();
                    this.menuItems.Add(cm);

                    cm = new ConsoleMenuItem("Menu.800.831", PointScaled(30.0, 800.0), PointScaled(135.0, 79.0));
                    cm.Lock();
                    this.menuItems.Add(cm);

                    cm = new ConsoleMenuItem("Menu.800.830", PointScaled(0.0, 0.0), PointScaled(1440.0, 900.0));
                    cm.Lock();
                    this.menuItems.Add(cm);


                }
                else if (type == "Move.Menu.110")
                {
                    ConsoleMenuItem cm = null;

                    cm = new ConsoleMenuItem("Menu.800.831", PointScaled(1000.0, 640.0),PointScaled(177, 103));
                    this.menuItems.Add(cm);

                    // Only the point-pick layout shows the tip balloon after loading.
                    balloon = true;
                    cm = new ConsoleMenuItem("Menu.800.836", PointScaled(1285, 100), PointScaled(175, 175));
                    this.menuItems.Add(cm);
                }
                else if (type == "Move.Menu.120")
                {
                    ConsoleMenuItem cm = null;
                    cm = new ConsoleMenuItem("Menu.800.832", PointScaled(1000.0, 640.0), PointScaled(177.0, 103.0));
                    this.menuItems.Add(cm);

                    // The north-south row button appears for non-lathe products, or for a lathe
                    // only when vertical boring is active.
                    if (product != "lathe" || (product == "lathe" & verticalBoring))
                    {
                        cm = new ConsoleMenuItem("Menu.800.839", PointScaled(360.0, 490.0), PointScaled(110.0, 259.0));
                        this.menuItems.Add(cm);
                    }

                    if (!verticalBoring)
                    {
                        cm = new ConsoleMenuItem("Menu.800.840", PointScaled(465.0, 750.0), PointScaled(259.0, 110.0));
                        this.menuItems.Add(cm);
                    }

                    cm = new ConsoleMenuItem("Menu.800.837", PointScaled(1285.0, 100.0), PointScaled(175.0, 175.0));
                    this.menuItems.Add(cm);

                }
                else if (type == "Move.Menu.122")
                {
                    ConsoleMenuItem cm = null;
                    cm = new ConsoleMenuItem("Menu.800.832", PointScaled(1000.0, 640.0), PointScaled(177.0, 103.0));
                    this.menuItems.Add(cm);

                    if (this.App.PgmSet.DistanceMetric)
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.841", PointScaled(360.0, 55.0), PointScaled(110.0, 134.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.842", PointScaled(360.0, 189.0), PointScaled(110.0, 109.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.843", PointScaled(360.0, 298.0), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.849", PointScaled(360.0, 413.0), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.848", PointScaled(360.0, 508.0), PointScaled(110.0, 109.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.847", PointScaled(360.0, 617.0), PointScaled(110.0, 134.0)));
                    }
                    else
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.861", PointScaled(360.0, 55.0), PointScaled(110.0, 134.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.862", PointScaled(360.0, 189.0), PointScaled(110.0, 109.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.863", PointScaled(360.0, 298.0), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.869", PointScaled(360.0, 413.0), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.868", PointScaled(360.0, 508.0), PointScaled(110.0, 109.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.867", PointScaled(360.0, 617.0), PointScaled(110.0, 134.0)));
                    }

                    if (!verticalBoring)
                    {
                        cm = new ConsoleMenuItem("Menu.800.840", PointScaled(465.0, 750.0), PointScaled(259.0, 110.0));
                        this.menuItems.Add(cm);
                    }

                    cm = new ConsoleMenuItem("Menu.800.837", PointScaled(1285.0, 100.0), PointScaled(175.0, 175.0));
                    this.menuItems.Add(cm);

                }
                else if (type == "Move.Menu.124")
                {
                    ConsoleMenuItem cm = null;
                    cm = new ConsoleMenuItem("Menu.800.832", PointScaled(1000.0, 640.0), PointScaled(177.0, 103.0));
                    this.menuItems.Add(cm);

                    if (this.App.PgmSet.DistanceMetric)
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.850", PointScaled(463.0, 750.0), PointScaled(134.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.851", PointScaled(597.0, 750.0), PointScaled(109.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.852", PointScaled(706.0, 750.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.846", PointScaled(821.0, 750.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.845", PointScaled(910.0, 750.0), PointScaled(109.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.844", PointScaled(1019.0, 750.0), PointScaled(134.0, 110.0)));
                    }
                    else
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.870", PointScaled(463.0, 750.0), PointScaled(134.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.871", PointScaled(597.0, 750.0), PointScaled(109.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.872", PointScaled(706.0, 750.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.866", PointScaled(821.0, 750.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.865", PointScaled(910.0, 750.0), PointScaled(109.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.864", PointScaled(1019.0, 750.0), PointScaled(134.0, 110.0)));
                    }

                    // Unlike "120", this layout shows the north-south button for non-lathe
                    // products only, whatever the boring mode.
                    if (this.product != "lathe")
                    {
                        cm = new ConsoleMenuItem("Menu.800.839", PointScaled(360.0, 490.0), PointScaled(110.0, 259.0));
                        this.menuItems.Add(cm);
                    }

                    cm = new ConsoleMenuItem("Menu.800.837", PointScaled(1285.0, 100.0), PointScaled(175.0, 175.0));
                    this.menuItems.Add(cm);

                }
                else if (type == "Move.Menu.222")
                {
                    // The wear layout zooms the view before its buttons are built.
                    drawArea.CommandZoom(400f, false);
                    ConsoleMenuItem cm = null;

                    cm = new ConsoleMenuItem("Menu.800.832", PointScaled(1000.0, 640.0), PointScaled(177.0, 103.0));
                    this.menuItems.Add(cm);

                    if (this.App.PgmSet.DistanceMetric)
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.842", PointScaled(360.0, 210), PointScaled(110.0, 109.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.843", PointScaled(360.0, 330), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.849", PointScaled(360.0, 440.0), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.848", PointScaled(360.0, 540.0), PointScaled(110.0, 109.0)));
                    }
                    else
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.862", PointScaled(360.0, 210.0), PointScaled(110.0, 109.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.863", PointScaled(360.0, 320.0), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.869", PointScaled(360.0, 440.0), PointScaled(110.0, 95.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.868", PointScaled(360.0, 540.0), PointScaled(110.0, 109.0)));
                    }

                    if (this.App.PgmSet.DistanceMetric)
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.851", PointScaled(500.0, 700.0), PointScaled(109.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.852", PointScaled(610.0, 700.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.846", PointScaled(720.0, 700.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.845", PointScaled(820.0, 700.0), PointScaled(109.0, 110.0)));
                    }
                    else
                    {
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.871", PointScaled(500.0, 700.0), PointScaled(109.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.872", PointScaled(610.0, 700.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.866", PointScaled(720.0, 700.0), PointScaled(95.0, 110.0)));
                        this.menuItems.Add(new ConsoleMenuItem("Menu.800.865", PointScaled(820.0, 700.0), PointScaled(109.0, 110.0)));
                    }
                    cm = new ConsoleMenuItem("Menu.800.8302", PointScaled(0.0, 0.0), PointScaled(1440.0, 900.0));
                    cm.Lock();
                    this.menuItems.Add(cm);
                }

                // currentConsoleLayerNo is the layer that the menu is loaded into here and deleted
                // from when the layout is hidden.
                SetNextConsoleLayerID(drawArea);
                if (this.menuItems.Count > 0)
                    drawArea.CreateAndLoadConsoleMenuFromArray(type, this.menuItems, 0, false, this.currentConsoleLayerNo, false, false);
                if(balloon)
                    drawArea.Owner.ShowBalloon("DGS.Point.Tip");
                drawArea.PostCommandReDrawAll(10);
            }
            else
            {
                if (!show)
                    drawArea.LayerMng.DeleteConsoleLayer(this.currentConsoleLayerNo);
            }
            // Set on both paths, so hiding a layout always marks it inactive.
            this.ArrowMenuActive = show;
        }

        /// <summary>
        /// For example, a scale of (0.5, 0.5) maps the full-screen size (1440, 900) to (720, 450).
        /// </summary>
        private JaltaRa.PointD PointScaled(double x, double y)
        {
            return new JaltaRa.PointD((this.scale.X * x), (this.scale.Y * y));
        }
        
        private bool ToggleKeyboard(DrawAreaControl drawArea, string data)
        {
            // None means the command is not a keyboard button, and false is returned so the caller
            // knows it was not handled.
            ControlManagerConsole.Keyboard800 param = this.GetKeyboardCommand(data);
            CancelNow = false;

            if (param != ControlManagerConsole.Keyboard800.None)
            {
                // CancelNow must be set before drawArea.ToolCancel is called, because ToolCancel
                // reads it.
                CancelNow = (param == ControlManagerConsole.Keyboard800.MoveMenuBack || param == ControlManagerConsole.Keyboard800.MoveMenuDone);

                if (CancelNow)
                {
                    //cancel keyboard if it went down
                    drawArea.ToolCancel(false);
                    // Clears ArrowMenuActive and unlocks the console layer if the keyboard layer
                    // no longer exists.
                    CheckKeyboardStatus(drawArea);
                    drawArea.ToolMng.ClearSelectedToolKey("Menu.600.468");
                    drawArea.DgsMng.KeyboardPostCommand = "";
                    drawArea.SetDGSMouseUseOff();
                    drawArea.ResetAfterConsoleSelection();
                    this.FinishPostCommand = "";
                    // Only Done with at least one applied move saves the console file and clears
                    // the work-setup flags; Back, or Done with no moves, just rebuilds.
                    if (this.changesMade && param == ControlManagerConsole.Keyboard800.MoveMenuDone)
                    {
                        this.changesMade = false;
                        drawArea.SaveConsoleFile(true, false);
                        drawArea.DgsMng.WorkSetupSaveJobRequired = false;
                        drawArea.DgsMng.WorkSetupResetYRequired = false;
                        drawArea.PostCommand("Menu.600", 100);
                    }
                    else
                        drawArea.PostCommandRebuildDelay();
                }
                else
                {
                    // tgl set to true means the tool ends after this press and FinishPostCommand
                    // is posted; arrow moves clear it so the tool stays open.
                    bool tgl = true;
                    FinishPostCommand = "Menu.600.468";
                    // Layout-switch buttons name the next Move.Menu layout in KeyboardPostCommand
                    // instead of moving anything.
                    if (param == ControlManagerConsole.Keyboard800.MoveMenuNewZero || param == ControlManagerConsole.Keyboard800.MoveMenuSwitchArrow)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.110";
                    else if (param == ControlManagerConsole.Keyboard800.MoveMenuMoveDrawing || param == ControlManagerConsole.Keyboard800.MoveMenuSwitchMove)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.120";
                    else if (param == ControlManagerConsole.Keyboard800.MoveMenuAxisNS)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.122";
                    else if (param == ControlManagerConsole.Keyboard800.MoveMenuAxisEW)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.124";
                    else if (param == ControlManagerConsole.Keyboard800.ButtonToolWear)
                        drawArea.DgsMng.KeyboardPostCommand = "Move.Menu.222";
                    else
                    {
                        // Any other button is treated as an arrow; a zero distance means it was
                        // not one, and nothing happens.
                        drawArea.DcmMng.SuppressNextMouseUp = true;
                        bool lattheCenterPointOffset = false;

                        bool northSouth = false;
                        double distance = GetMoveDistance(this.App.PgmSet.DistanceMetric, param, ref northSouth);
                        CommonSettings.Symbols.Axis axis = northSouth ? CommonSettings.Symbols.Axis.Y_Axis : CommonSettings.Symbols.Axis.X_Axis;

                        if (!JaltaRa.SurveyMaths.iszero(distance))
                        {
                            // In vertical boring the axes swap. A north-south press moves along X
                            // as a centre-point offset and is negated for tool wear, and an
                            // east-west press moves along Y.
                            if (drawArea.DgsMng.IsCutRotationActive && this.App.IsCutRotationVerticalBoring)
                            {
                                if (axis == CommonSettings.Symbols.Axis.Y_Axis)
                                {
                                    lattheCenterPointOffset = true;
                                    axis = CommonSettings.Symbols.Axis.X_Axis;
                                    if (this.startFunction == "200")
                                        distance *= -1;
                                }
                                else
                                    axis = CommonSettings.Symbols.Axis.Y_Axis;
                            }
                            else
                                if (axis == CommonSettings.Symbols.Axis.Y_Axis)
                                    lattheCenterPointOffset = true;

                            // For tool wear, a centre-point offset is halved; for example, a large
                            // metric north step of 1.0 shifts the job by 0.5. Setup moves instead
                            // update the readout and move the job by the full distance.
                            if (this.startFunction == "200")
                            {
                                FinishPostCommand = "Menu.400.447";
                                if (lattheCenterPointOffset)
                                    distance *= 0.5;
                                drawArea.DgsMng.ShiftJobForToolWear(drawArea, distance, axis);
                            }
                            else
                            {
                                drawArea.DgsMng.SetReadoutQDXYZ(distance, true, axis);
                                drawArea.DgsMng.MoveJobForSetup(drawArea, distance, axis, false);
                            }

                            this.changesMade = true;
                            // Reposting the starting command after the move reopens the same
                            // layout for the next press.
                            drawArea.DgsMng.KeyboardPostCommand = this.parentID;
                            tgl = false;
                            drawArea.CommandZoom(true, 1);
                            drawArea.ViewRefresh();
                            drawArea.CommandZoom(false, 1);
                            drawArea.ViewRefresh();
                        }
                        else
                        {
                            tgl = false;
                            FinishPostCommand = "";
                        }
                    }
                    if (tgl)
                    {
                        drawArea.ToolCancel(false);
                        if (String.IsNullOrEmpty(FinishPostCommand))
                            drawArea.PostCommandRebuildDelay();
                        else
                            drawArea.PostCommand(FinishPostCommand, 100);
                    }
                }

                return true;
            }
            return false;
        }

        //------------------------------------------------------
        private void CheckKeyboardStatus(DrawAreaControl drawArea)
        {
             // A negative layer ID means the keyboard layer has gone, so the flag is cleared and
             // the console layer locked in ToolStart is released.
             if (this.ArrowMenuActive)
            {

                long id = drawArea.LayerMng.GetLayerID(File_MCD.MC_Constants.ViewOrKeyboardLayerName);
                if (id < 0)
                {
                    this.ArrowMenuActive = false;
                    drawArea.LayerMng.LockLayer(File_MCD.MC_Constants.ConsoleLayerName, false);
                }
            }
        }

        private string SetFunction(DrawAreaControl drawArea, string command)
        {
            // Returned unchanged for an empty or unrecognised command.
            string func = "100";
            if (string.IsNullOrEmpty(command))
                return func;

            // Takes the first of the last three characters; for example, "Move.Menu.124" gives
            // "100" and "Move.Menu.222" gives "200".
            startFunction = command.Substring(command.Length - 3, 1) +  "00";
            
            product = drawArea.DgsMng.DGS.machineType;
            drawArea.SetDGSMouseUseOff();

            switch (command)
            {
                case "Move.Menu.200":
                case "Move.Menu.100":
                    func = command.Substring(command.Length - 3);
                    break;
                case "Move.Menu.110":
                    // The point-pick and move layouts start with the X and Y readouts at zero.
                    drawArea.DgsMng.DGSReadoutQDX = 0.0;
                    drawArea.DgsMng.DGSReadoutQDY = 0.0;
                    func = command.Substring(command.Length - 3);
                    drawArea.SetDGSMouseUseOff();
                    break;
                case "Move.Menu.120":
                    drawArea.DgsMng.DGSReadoutQDX = 0.0;
                    drawArea.DgsMng.DGSReadoutQDY = 0.0;
                    func = command.Substring(command.Length - 3);
                    break;
                case "Move.Menu.122":
                    func = command.Substring(command.Length - 3);
                    break;
                case "Move.Menu.222":
                    drawArea.DgsMng.CurrentSubMenu = "Wear.Offset";
                    CommonSettings.SymbolLathe c = drawArea.DgsMng.GetCurrentCutter();
                    // The readouts show the current cutter's fine offsets as negative magnitudes;
                    // for example, an offset of 0.05 or −0.05 both show as −0.05.
                    drawArea.DgsMng.DGSReadoutQDX = Math.Abs(c.GetFineOffset(true, false, false));
                    drawArea.DgsMng.DGSReadoutQDY = Math.Abs(c.GetFineOffset(false, true, false));
                    drawArea.DgsMng.DGSReadoutQDX *= -1;
                    drawArea.DgsMng.DGSReadoutQDY *= -1;
                    func = command.Substring(command.Length - 3);
                    break;
                case "Move.Menu.124":
                    func = command.Substring(command.Length - 3);
                    break;
            }
            return func;
        }

        /// <summary>
        /// The result is a signed step. West and south are negative, and east and north are
        /// positive. Metric steps are 1, 0.1 and 0.01. Inch steps are 1.27, 0.127 and 0.0127, which
        /// is 0.05, 0.005 and 0.0005 inch at 25.4 per inch. northSouth is set to true for any
        /// command that is not an east-west arrow, even when nothing matches and 0 is returned.
        /// </summary>
        private double GetMoveDistance(bool metric, ControlManagerConsole.Keyboard800 command, ref bool northSouth)
        {
            if (metric)
            {
                switch (command)
                {
                    case ControlManagerConsole.Keyboard800.MoveArrowW_L_M:
                        return -1.0;

                    case ControlManagerConsole.Keyboard800.MoveArrowW_M_M:
                        return -0.1;

                    case ControlManagerConsole.Keyboard800.MoveArrowW_S_M:
                        return -0.01;

                    case ControlManagerConsole.Keyboard800.MoveArrowE_L_M:
                        return 1.0;

                    case ControlManagerConsole.Keyboard800.MoveArrowE_M_M:
                        return 0.1;

                    case ControlManagerConsole.Keyboard800.MoveArrowE_S_M:
                        return 0.01;

                    default:
                        northSouth = true;
                        switch (command)
                        {
                            case ControlManagerConsole.Keyboard800.MoveArrowS_L_M:
                                return -1.0;

                            case ControlManagerConsole.Keyboard800.MoveArrowS_M_M:
                                return -0.1;

                            case ControlManagerConsole.Keyboard800.MoveArrowS_S_M:
                                return -0.01;

                            case ControlManagerConsole.Keyboard800.MoveArrowN_L_M:
                                return 1.0;

                            case ControlManagerConsole.Keyboard800.MoveArrowN_M_M:
                                return 0.1;

                            case ControlManagerConsole.Keyboard800.MoveArrowN_S_M:
                                return 0.01;
                        }
                        break;
                }
            }
            else
            {
                switch (command)
                {
                    case ControlManagerConsole.Keyboard800.MoveArrowW_L_I:
                        return -1.27;

                    case ControlManagerConsole.Keyboard800.MoveArrowW_M_I:
                        return -0.127;

                    case ControlManagerConsole.Keyboard800.MoveArrowW_S_I:
                        return -0.0127;

                    case ControlManagerConsole.Keyboard800.MoveArrowE_L_I:
                        return 1.27;

                    case ControlManagerConsole.Keyboard800.MoveArrowE_M_I:
                        return 0.127;

                    case ControlManagerConsole.Keyboard800.MoveArrowE_S_I:
                        return 0.0127;

                    default:
                        northSouth = true;
                        switch (command)
                        {
                            case ControlManagerConsole.Keyboard800.MoveArrowS_L_I:
                                return -1.27;

                            case ControlManagerConsole.Keyboard800.MoveArrowS_M_I:
                                return -0.127;

                            case ControlManagerConsole.Keyboard800.MoveArrowS_S_I:
                                return -0.0127;

                            case ControlManagerConsole.Keyboard800.MoveArrowN_L_I:
                                return 1.27;

                            case ControlManagerConsole.Keyboard800.MoveArrowN_M_I:
                                return 0.127;

                            case ControlManagerConsole.Keyboard800.MoveArrowN_S_I:
                                return 0.0127;
                        }
                        break;
                }
            }
            return 0.0;
        }

        /// <summary>
        /// "Menu.800.832" has length 12 and gives 832, and "Menu.800.8341" has length 13 and gives
        /// 8341. The number is cast straight to the enum. Other lengths, or a suffix that is not
        /// numeric, give None.
        /// </summary>
        private ControlManagerConsole.Keyboard800 GetKeyboardCommand(string data)
        {
            if (data.StartsWith("Menu.800"))
            {
                int value = 0;
                if (data.Length == 12)
                {
                    if (int.TryParse(data.Substring(data.Length - 3), out value))
                        return (ControlManagerConsole.Keyboard800)value;
                }
                else if (data.Length == 13)
                {
                    if (int.TryParse(data.Substring(data.Length - 4), out value))
                        return (ControlManagerConsole.Keyboard800)value;
                }
            }
            return ControlManagerConsole.Keyboard800.None;
        }

        public override void OnMouseDown(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            drawArea.DcmMng.ClearLastConsoleButtonRectangle();
            base.OnMouseDown(drawArea, e);
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            // In the point-pick layout, the tap is snapped to a drawing point. With cut rotation
            // active, both the world and screen points are rotated first.
            if (this.function == "110")
            {
                JaltaRa.PointD pdw = drawArea.BackTrackOnMouseUpD(e.Location, e.IsMouseUsed);
                JaltaRa.PointI pds = drawArea.BackTrackOnMouseUp(e.Location, e.IsMouseUsed);
                if (drawArea.DgsMng.IsCutRotationActive)
                {
                    pdw.Copy(drawArea.DcmMng.GetRotatedWorldPoint(pdw));
                    pds.Copy(drawArea.DcmMng.GetRotatedScreenPoint(pds));
                }

                this.clickPointNos[0] = this.SnapGuidePoint(drawArea, pds, ref pdw, false);
                // A result of 0 means no point was found near the tap; the job does not move, and
                // an error balloon is shown.
                if (this.clickPointNos[0] == 0)
                {
                    InputDataKey = -1;
                    drawArea.Owner.ShowBalloon("mc.Error.PointNotFound");
                }
                else
                {
                    if (IsLathe)
                    {
                        // On a lathe, Y is forced to zero so the job only moves along X.
                        pdw.Y = 0;
                    }
                    drawArea.MoveJobForSetup(pdw);
                    drawArea.DcmMng.PaintMng.SuspendViewRefresh = true;
                    drawArea.ToolCancel();
                    // With a cut active, the move is saved and Menu.600 is posted; otherwise
                    // Menu.500 is posted.
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        drawArea.SaveConsoleFile(true, false);
                        drawArea.PostCommand("Menu.600", 500);
                    }
                    else
                        drawArea.PostCommand("Menu.500", 50);
                }
                // Runs whether or not a point was found.
                ActivateInputForm(drawArea);
            }
            else
            {
                // In the other layouts, a long press leaves the tool and rebuilds the console.
                if (e.LongPress)
                {
                    drawArea.ToolCancel();
                    drawArea.PostCommandRebuildDelayWithConsole();
                }
            }
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            // While dragging in the point-pick layout, the snap guide follows the pointer without
            // committing a point.
            if (this.function == "110" && e.IsMouseDown)
            {
                JaltaRa.PointD pdw = drawArea.BackTrackMouseD(e.Location, !e.IsMouseRefreshOnly, !e.IsMouseDown);
                JaltaRa.PointI pds = drawArea.BackTrackMouse(e.Location, !e.IsMouseRefreshOnly, !e.IsMouseDown);
                this.SnapGuidePoint(drawArea, pds, ref pdw);
            }
            base.OnMouseMove(drawArea, e);
        }
        #endregion
    }
}
