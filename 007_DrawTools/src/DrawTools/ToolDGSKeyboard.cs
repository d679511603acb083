/*
 * Shows an on-screen console keyboard, letter layouts or number pads, and feeds what the user
 * types back into the command that opened it. ToolStart runs SetFunction to map the command to a
 * keyboard style and seed the entry text, then SetText, then DisplayManager to build the console
 * menu. Each later touch comes in through ToggleSwitch, DisplayManager,
 * ToggleKeyboardDisplayOrInputKeys and ToggleKeyboard, which edits EndText via AddChar and
 * validates the text with GetInputData and IsValidInput. On OK or Exit, StoreFunction or
 * CancelFunction acts on parentID and decides what command, if any, runs next. The calls share
 * parentID, keyboardStyleAndFunction, StartText/EndText, the parsed input values,
 * FinishPostCommand and keyboardMenuActive, so SetFunction must run before anything reads
 * IsNumericKeyboard or the entry text.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;
using File_MCD;
#region COMMAND SUMMARY for DGS.Keyboard

//TOOL: 
//- Invoked tool number:					-
// Tool number property:					-
//- functioning derived class name:		    ToolDGSKeyboard
//- Input data derived class name:           -
//- Type of drawn entity:    			    -
//- Type of Draw2Point Arc direction:		-
//
// Command States
// STARTERS:
// DGS.Keyboard.100
// DGS.Keyboard.105
// DGS.Keyboard.120
// DGS.Keyboard.130
// 
#endregion

namespace DrawTools
{
	/// <summary> Dynamic Graphics keyboard tool.</summary>
	internal class ToolDGSKeyboard : ToolObject
	{
        //
        //
        #region Optional Members Data
        //...............................................................................
        // The following is optional members data that you usually need in your tool
        public bool IsNumericKeyboard { get { return keyboardStyleAndFunction != "100" && keyboardStyleAndFunction != "105"; } }

        /// <summary>
        /// When false, EditValueAfterFormatting returns absolute values. SetFunction resets it to
        /// true on every start, and only the lathe DY edit for
        /// "SetConsoleReadoutsByTool.QueryPointAndLine.H" clears it.
        /// </summary>
        private bool retainSign = true;
        /// <summary>
        /// Text seeded at start with any file extension removed; Exit copies it back into EndText
        /// so the entry reverts. EndText holds the text as typed so far.
        /// </summary>
        private string StartText = "";
        private string EndText = "";

        /// <summary>
        /// Command forwarded once typing is accepted; ToolStart replaces it with
        /// DgsMng.KeyboardPostCommand. When it is empty at finish, the keyboard closes and the
        /// console is rebuilt instead of forwarding.
        /// </summary>
        private string FinishPostCommand = "Keyboard.End";
        /// <summary>
        /// Posted with a 200 delay after Exit, and only when non-empty; SetFunction fills it from
        /// CurrentKeyboardParent for the direct style codes.
        /// </summary>
        private string FinishCancelCommand = "";
        /// <summary>
        /// Filled by SetFunction when it cannot start (PCD.01 with no circle found); ToolStart
        /// shows it as a balloon after cancelling.
        /// </summary>
        private string ErrorMessage = "";

        // command
        private string keyboardStyleAndFunction = "100";
        /// <summary>
        /// True while the keyboard console menu is shown; while true, DisplayManager routes every
        /// toggle message into key handling.
        /// </summary>
        private bool keyboardMenuActive = false;
        /// <summary>
        /// The starting command with any "DGS.Keyboard." prefix removed; GetInputData, IsValidInput
        /// and StoreFunction all branch on it.
        /// </summary>
        private string parentID = "";
        /// <summary>
        /// Five slots cleared on every SetText call; slot 0 gets the full text and, for letter
        /// keyboards, slots 1 and 2 get the directory and extension.
        /// </summary>
        private string[] parts = new string[5];
        /// <summary>
        /// Set after the keyboard is built; the next clipboard check rebuilds the keyboard if the
        /// console layer turned out empty, then clears this flag.
        /// </summary>
        private bool keyboardFirstBuild = false;
        /// <summary>
        /// Picks the "L" or "U" layout id for letter styles and the character case KeyboardManager
        /// returns; Key_LowerUpper flips it and rebuilds.
        /// </summary>
        private bool LowerCase = true;
        /// <summary>
        /// Last key character handled; '$' is the reset value, so the first key of a session
        /// compares as different.
        /// </summary>
        private char keyPrevious = '$';
        /// <summary>
        /// True only while an OK press is being validated; GetInputData hands it to DistanceValue
        /// for Menu.400.448 and Menu.900.937.
        /// </summary>
        private bool finalValue = false;
        /// <summary>
        /// Chooses between SendCommandMessage (immediate) and PostCommand with a delay of 30 when
        /// forwarding FinishPostCommand; several SetFunction and StoreFunction branches set it to
        /// false.
        /// </summary>
        private bool sendNextCommand = true;

        // command measurements
        private bool ReadOnly = false;
        /// <summary>
        /// True when PCD.01 fell back to the circle nearest the mandrel target; StoreFunction for
        /// PCD.02 then shows "DGS.Select.Circle" once and clears it.
        /// </summary>
        private bool nearestCircleChosen = false;
        /// <summary>
        /// Lathe diameter mode: values are doubled for display by EditValueAfterFormatting and
        /// halved when StoreFunction writes them back.
        /// </summary>
        private bool diameterNotRadius = false;
        /// <summary>
        /// When true, a freshly built number pad also gets the full-screen Menu.800.800 item; only
        /// the direct style codes set it.
        /// </summary>
        private bool AddBackground = false;
        /// <summary>
        /// Parsed from the entry text by GetInputData in user units; StoreFunction converts it with
        /// ConvertDistanceFromUser before applying it.
        /// </summary>
        private double distanceValueInput = 0.0;
        /// <summary>
        /// Parsed count or bearing from GetInputData, used by the PCD quantity, segment count and
        /// readout stores.
        /// </summary>
        private double quantityValueInput = 0.0;
        /// <summary>
        /// Mandrel Y tick position captured when Menu.221.264 or Menu.223.264 starts, and later
        /// passed to SetMandrelRefPointZero.
        /// </summary>
        private int freezeY_lathe = 0;

        // keyboard layout array
        private const int StandardGapWidth = 75;
        /// <summary>
        /// Index into startZone choosing where number pads are placed; SetFunction sets it per
        /// command in the range 0 to 5.
        /// </summary>
        private int currentStartZone = 0;
        /// <summary>
        /// Six number-pad anchor points laid out by Initial in two rows of three.
        /// </summary>
        private JaltaRa.PointI[] startZone = new JaltaRa.PointI[6];
        /// <summary>
        /// Key groups from the last GetStartAndKeyGroups call; used both to place cached entities
        /// and to hit-test screen touches.
        /// </summary>
        private KeyboardGroup[] keyGroups;
        /// <summary>
        /// Layout fetched by id from DgsKeyboardMng; its InCache flag decides whether cached
        /// entities are moved or a new menu is built.
        /// </summary>
        private KeyboardLayout keyLayout = null;

        //...............................................................................
        #endregion

        //...............................................................................
        #region Required DataAccess Interface
        //
        //
        //
        // Tool's constructor, required.
        public ToolDGSKeyboard(DrawTools.App.AppManager Appin, string data, int type) : base(Appin) { this.Ex = data; this.ToolType = type; }

        //
        // Called when this tool is being started, required.
        // PASS CHECK = ALL NON-SCALAR DATA NEW AND CLEARED
        public override void Initial()
        {
		    // Base initialisation runs first so the defaults below are not overwritten.
		    base.Initial();
            // set defaults when required
            Steps = 1;

            // Console key touches must land where touched, so point and grid snapping are both
            // off.
            SnapPoint = SnapTypeAllowed.NoSnap;
		    SnapGrid = SnapTypeAllowed.NoSnap;

            // KEYBOARD ZONE OR-G
            int XOffset = 200, YOffset = 200;
            // Fills the anchors left to right in 200 steps: indices 0 to 2 become (200,200),
            // (400,200), (600,200); at index 3 the row restarts, giving (200,300), (400,300),
            // (600,300).
            for (int i = 0; i < startZone.Length; ++i)
            {
                if (i == 3) 
                {
                    XOffset = 200;
                    YOffset = 300;
                }
                startZone[i] = new JaltaRa.PointI(XOffset, YOffset);
                XOffset += 200;
            }
        }

        //
        // Call to construct the tool's start state after creation
        public override void ToolStart(string func, DrawAreaControl drawArea, int lastTool)
        {
            // Kept so SetFunction's Readout.Distance case can check whether the prior tool was a
            // Line.
            previousToolID = lastTool;
            this.ToolStart(func, drawArea);
        }

        /// <summary>
        /// Starts one keyboard session: clears the flags, maps func to a style and seed text, and
        /// builds the display. When no style comes back, the tool cancels itself and returns early.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // RESET
            keyboardFirstBuild = false;
            keyboardMenuActive = false;
            ErrorMessage = "";

            // BASE SETTINGS
			base.ToolStart(func, drawArea);

            // SETTINGS
            if (func.StartsWith("DGS.Keyboard.")) 
                func = func.Substring(13, 3);
            // After trimming, "DGS.Keyboard.130" becomes "130" (Substring keeps exactly three
            // characters). SetFunction may rewrite CurrentTextEntry, KeyboardPostCommand and
            // ErrorMessage, so it has to run before those are read below.
            keyboardStyleAndFunction = SetFunction(drawArea, func);
            // Holds either a bare style code or a full command such as "Menu.400.443";
            // StoreFunction matches on both forms.
            parentID = func;
            ReadOnly = false;

            // CHECK INITIAL FUNCTIONALITY
            if (string.IsNullOrEmpty(keyboardStyleAndFunction))
            {
                // An empty style comes from a readout edit while a cut is active ("") or from a
                // PCD.01 failure (null). In both cases the session is torn down and its tool key
                // deselected.
                drawArea.ResetAfterConsoleSelection();
                drawArea.ToolCancel();
                drawArea.ToolMng.ClearSelectedToolKey(parentID);
                if (drawArea.DgsMng.IsCutActive)
                    drawArea.PostCommand("Menu.600.428", 20);
                if (!String.IsNullOrEmpty(ErrorMessage))
                    drawArea.ShowBalloon(ErrorMessage);
                return;
            }

            // set needed settings
            CurrentStep = 1;
            // Reset so the first key pressed after start always clears all Menu.800 key
            // selections.
            keyPrevious = '$';

            // prepare
            if (IsNumericKeyboard)
                drawArea.DgsMng.EditMng.CurrentTextEntry = Utility.TrimLabelText(drawArea.DgsMng.EditMng.CurrentTextEntry, this.App.PgmSet.DecimalPointCharacter);
            // SetText splits the text into StartText/EndText, and the trimmed result is written
            // back; an empty entry becomes null through GetText.
            SetText(drawArea.DgsMng.EditMng.CurrentTextEntry);
            drawArea.DgsMng.EditMng.CurrentTextEntry = GetText();
            drawArea.DgsMng.SetReadoutNextCommand(func);
            // Read after SetFunction, which can set KeyboardPostCommand itself (for example
            // "Draw.Line" after a Line tool).
            FinishPostCommand = drawArea.DgsMng.KeyboardPostCommand;

            // build and send to display
			DisplayManager(drawArea, "Keyboard." + keyboardStyleAndFunction, false);
            // The redraw is posted with a 20 delay so the console menu built above is painted with
            // everything else.
            drawArea.PostCommandReDrawAll(false, true, 20);
        }

        //
        // ReDraws the object's small drawing on the screen.
        public override void ToolReDraw(DrawAreaControl dac)
        {
            // The console layer suffix is the layer number padded to two digits, so layer 3 locks
            // the layer ending "03".
            dac.LayerMng.LockLayerBySuffix(MC_Constants.ConsoleLayerName, true, String.Format("{0:00}", this.currentConsoleLayerNo));
            base.ToolReDraw(dac);
        }

        // Called when this tool is being canceled.
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Checked first, so a keyboard whose layer has already vanished is marked inactive
            // before the console menu is reset.
            CheckKeyboardStatus(drawArea);
            keyboardMenuActive = false;
            // The third argument tells the reset whether the layout is cached, which changes how
            // the console menu is cleared.
            ToolResetConsoleMenu(drawArea, this.currentConsoleLayerNo, (keyLayout != null && keyLayout.InCache));

			return base.ToolCancel(drawArea);
        }

        // Called when this tool is being canceled.
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // A non-empty func clears both the local and shared post commands, so nothing is
            // forwarded after this cancel.
            if (!String.IsNullOrEmpty(func))
                FinishPostCommand = drawArea.DgsMng.KeyboardPostCommand = "";
            return base.ToolCancel(drawArea, func);
        }
        #endregion
        //...............................................................................

        //...............................................................................
        #region Required Optional Interfaces
        // Required toggle switch message
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // Prepare to receive if in DGS mode
            if ((data == "CheckClipboard") || (data == "CheckClipboard.Invoke"))
            {
                // Clipboard text is taken only in IsDGSValronia mode and only while EndText is
                // empty. The clipboard is then overwritten with "null" so the same data is not
                // taken twice. The ".Invoke" form returns true at once, without refreshing or
                // rebuilding.
                if (App.IsDGSValronia)
                {
                    drawArea.ClipMng.WaitIfBusy();
                    if ((drawArea.ClipMng.IsClipDataAvailable) && (String.IsNullOrEmpty(EndText)))
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = EndText = drawArea.ClipMng.GetClipString();
                        drawArea.ClipMng.SetClipString("null");
                        if (data == "CheckClipboard")
                            drawArea.ViewRefresh();
                        else
                            return true;
                    }
                }
                // display keyboard after command line initiated it but the user was still selecting and before typing actually began to avoid needless freezing
                if (keyboardFirstBuild) 
                {
                    // The deferred build: if the console layer is missing or has no entities, the
                    // keyboard is drawn now; the flag is cleared either way so this runs once.
                    Layer L = drawArea.LayerMng.GetConsoleLayer(this.currentConsoleLayerNo);
                    if (L == null || L.GraphicEntities.Count == 0)
                        ToggleKeyboardDisplayOrInputKeys(drawArea, "Keyboard." + keyboardStyleAndFunction);
                    keyboardFirstBuild = false;
                }
            }
            else
            {
                // Every other message goes to the base tool first, except "Menu.800.822", and then
                // to DisplayManager, which returns true unless it opened a keyboard that reported
                // otherwise.
                bool rt = true;
                if (data != "Menu.800.822")
                    base.ToggleSwitch(drawArea, data);   // many intermediaries, keep before each return
                return DisplayManager(drawArea, data, rt);
            }
            // Clipboard checks return false unless the ".Invoke" branch consumed clip data above.
            return false;
        }

        /// <summary>
        /// While the keyboard is active, every message goes to key handling and the caller's rt is
        /// returned whatever happened. While inactive, only "Keyboard..." messages open a keyboard
        /// and return its result. ToolStart passes rt=false; ToggleSwitch passes true.
        /// </summary>
        bool DisplayManager(DrawAreaControl drawArea, string data, bool rt)
        {
            if (keyboardMenuActive)
            {
                ToggleKeyboardDisplayOrInputKeys(drawArea, data);
                return rt;
            }
            else if (data.StartsWith("Keyboard"))
            {
                return ToggleKeyboardDisplayOrInputKeys(drawArea, data);
            }
            else
            {
                return rt;
            }
        }
        /// <summary>
        /// Applies lathe diameter mode and the sign rule. Example: with diameterNotRadius and
        /// retainSign true, -12.5 becomes -25; with retainSign false it becomes 25; without
        /// diameter mode, -12.5 stays -12.5 or becomes 12.5.
        /// </summary>
        public double EditValueAfterFormatting(double value)
        {
            if (diameterNotRadius)
            {
                if (!retainSign)
                    return Math.Abs(value * 2.0);
                return value * 2.0;
            }
            else
            {
                if (!retainSign)
                    return Math.Abs(value);
                return value;
            }
        }

        /// <summary>
        /// Parses only data[0], choosing the parser and destination field by parentID: bearings and
        /// counts go to quantityValueInput, distances to distanceValueInput, letter styles zero
        /// both, and unknown ids fill both. Any parse exception shows "Error: " plus its message
        /// and returns false.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool rt = true;
            int part = 0;
            try
            {
                if ((parentID == "Menu.400.442") || (parentID == "Readout.BearingFrom"))
                    quantityValueInput = this.App.PgmSet.BearingValue(data[part++]);
                else if (parentID == "PCD.01")
                   distanceValueInput = this.App.PgmSet.DistanceValue(data[part++]);
                else if (parentID == "PCD.02")
                   quantityValueInput = this.App.PgmSet.NumberValue(data[part++]);
                else if (parentID == "100" || parentID == "105")
                    distanceValueInput = quantityValueInput = 0.0;
                else if (parentID == "Menu.400.448" || parentID == "Menu.900.937")
                   distanceValueInput = this.App.PgmSet.DistanceValue(data[part++], this.finalValue);
                else
                   distanceValueInput = quantityValueInput = this.App.PgmSet.NumberValue(data[part++]);
                // Marks success; when an exception interrupts the parse, part is still 0 or 1, so
                // the finally block leaves rt false.
                part = 99;
            }
            catch (Exception crap)
            {
                drawArea.Owner.ShowBalloon("Error: " + crap.Message);
                rt = false;
            }
            finally
            {
                if (part >= 99)
                    rt = true;
            }
            return rt;
        }

        /// <summary>
        /// An empty input clears only EndText, so StartText keeps its previous value for an Exit
        /// restore.
        /// </summary>
        void SetText(string data)
        {
            if (String.IsNullOrEmpty(data))
            {
                EndText = "";
                return;
            }

            // split the possible path into parts for individual handling
            for (int i = 0; i < this.parts.Length; ++i) 
                this.parts[i] = "";
            this.parts[0] = data;
            // Letter keyboards treat the text as a path. Example: "dir\name.txt" gives parts[1]
            // "dir", parts[2] ".txt" and StartText "name".
            if (!IsNumericKeyboard)
            {
                this.parts[1] = System.IO.Path.GetDirectoryName(data);
                this.parts[2] = System.IO.Path.GetExtension(data);
                StartText = System.IO.Path.GetFileNameWithoutExtension(data);
            }
            else
            {
                // Any valid number that evaluates to zero, such as "0.000", is reduced to "0" so
                // AddChar can replace it on the first operator key.
                if (Utility.IsValidDouble(data) && JaltaRa.SurveyMaths.iszero(CommonSettings.CStools.GetQty(data)))
                    data = "0";
                StartText = data;
            }
            // start the input without the extension, also used for cancel
            EndText = StartText;
        }

        /// <summary>
        /// Returns null rather than an empty string, so callers writing it into CurrentTextEntry
        /// store null when nothing is typed.
        /// </summary>
        string GetText()
        {
            if (String.IsNullOrEmpty(EndText)) return null;
            return EndText;
        }

        /// <summary>
        /// With add false, removes the last character; an empty text is left alone but still
        /// returns true. With add true, returns false when read-only or when the text already has
        /// 30 characters, and ToggleKeyboard then shows "DGS.Too.Long".
        /// </summary>
        bool AddChar(char keyIn, bool add)
        {
            if (ReadOnly) return false;

            if (!add)
            {
                if (!String.IsNullOrEmpty(EndText)) 
                    EndText = EndText.Substring(0, EndText.Length - 1);
            }
            else
            {
                if (EndText.Length > 29) // GAP-G
                    return false;

                // "(key)" is the placeholder that SetFunction seeds for Menu.300.311.Hold; the
                // first key typed replaces it.
                if (EndText == "(key)")
                    EndText = "";

                char key = keyIn;
                // A typed '.' becomes ',' when the current culture's currency decimal separator is
                // a comma, so the text parses locally.
                if (key == '.' && String.Compare(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator, ",", StringComparison.OrdinalIgnoreCase) == 0)
                    key = ','; // xlate to local

                // On number pads, a lone "0" is replaced by an operator or bracket but appended to
                // otherwise: "0" then '-' gives "-", while "0" then '5' gives "05".
                if (IsNumericKeyboard && !String.IsNullOrEmpty(EndText) && EndText == "0")
                {
                    switch (key)
                    {
                        case '+':
                        case '-':
                        case '*':
                        case '/':
                        case '(':
                            EndText = key.ToString();
                            break;
                        default:
                            EndText += key.ToString();
                            break;
                    }
                }
                else
                {
                    EndText += key.ToString();
                }
            }
            return true;
        }
        #endregion
        //...............................................................................
        #region Specific Bits
        bool ToggleKeyboardDisplayOrInputKeys(DrawAreaControl drawArea, string data)
        {
            // While active, a fresh "Keyboard..." request calls DisplayKeyboard with show false,
            // which builds nothing, only marks the keyboard inactive, and returns false. Other
            // messages go to ToggleKeyboard. While inactive, a "Keyboard..." request builds and
            // shows the keyboard and returns true.
            if (keyboardMenuActive)
            {
                if (data.StartsWith("Keyboard"))
                    DisplayKeyboard(drawArea, data, false);
                else
                    return ToggleKeyboard(drawArea, data);
            }
            else if (data.StartsWith("Keyboard"))
            {
                DisplayKeyboard(drawArea, data, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds or re-places the console menu for a style. Both paths must put the items in the
        /// same order, key groups first and then the special items, because the cached path moves
        /// entities by index i in exactly that order.
        /// </summary>
        private void DisplayKeyboard(DrawAreaControl drawArea, string type, bool show)
        {
            // Letter layouts are cached per case, so "Keyboard.100" loads as "Keyboard.100L" or
            // "Keyboard.100U".
            string id = type;
            if (type == "Keyboard.100" || type == "Keyboard.105")
                id = type + (LowerCase ? "L" : "U");

            if (show)
            {
                // load keyboard & prepare the layout
                keyLayout = drawArea.DgsKeyboardMng.GetLayout(id);
                JaltaRa.PointI[] startZones = GetStartAndKeyGroups(type);

                // modify or create a new keyboard menu
                if (keyLayout.InCache)
                {
                    // Each show takes a new console layer number, which ToolReDraw and ToolCancel
                    // later use through currentConsoleLayerNo.
                    keyLayout.ConsoleLayerNumber = SetNextConsoleLayerID(drawArea);
                    JaltaRa.PointD consoleScale = drawArea.DcmMng.GetConsoleScale(keyLayout.ApplyScale);

                    // Running index into ConsoleEntities; the group calls advance it by reference
                    // past their own items, so the special items below start where the keys end.
                    int i = 0;
                    // set group items
                    foreach (KeyboardGroup group in keyGroups)
                        group.SetItemLocation(keyLayout.ConsoleEntities, ref i, consoleScale);

                    // move special items to correct position
                    if (type == "Keyboard.100" || type == "Keyboard.105")
                    {
                        ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(startZones[1], consoleScale); ++i;  // A
                        if (type == "Keyboard.105")
                        {
                            ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(new JaltaRa.PointI(startZones[0].X + 20, startZones[1].Y), consoleScale); ++i;  // W
                        }
                        ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(startZones[0], consoleScale); ++i;  // T
                    }
                    else if (type == "Keyboard.120" || type == "Keyboard.135" || type == "Keyboard.130")
                    {
                        ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(startZones[1], consoleScale); ++i; 
                        if (type == "Keyboard.130")
                        {
                            ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(startZones[2], consoleScale); ++i; 
                            ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(startZones[3], consoleScale); ++i; 
                            ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(startZones[0], consoleScale); ++i; 
                        }
                        else
                        {
                            ((Entity)keyLayout.ConsoleEntities[i]).SetLocation(startZones[0], consoleScale); ++i; 
                        }
                    }
                    // The cached layout is reloaded with entities already moved; the background
                    // item at (0,0) is not moved.
                    drawArea.CreateAndLoadConsoleMenuFromArray(keyLayout);
                }
                else
                {
                    // calculate the accumulated menu array
                    ArrayList ca = new ArrayList();
                    // set group members
                    foreach (KeyboardGroup group in keyGroups)
                        group.GetMenuItems(ca);
                    // move special members to correct position
                    if (type == "Keyboard.100" || type == "Keyboard.105")
                    {
                        // Letter layout extras in order: the text readout (A), the entry label (W,
                        // 105 only), the key image Menu.800.801 or Menu.800.802 by case, and the
                        // full-screen Menu.800.800 background.
                        ConsoleMenuItem cmi = null;
                        cmi = new ConsoleMenuItem("__PX__<txt Key='336'><Dta>Text</Dta></txt>", new JaltaRa.PointD(startZones[1]), 10, "near"); cmi.Lock(); cmi.Selected = true; ca.Add(cmi);  // A
                        if (type == "Keyboard.105")
                        {
                            cmi = new ConsoleMenuItem("__PX__<txt Key='337'><Dta>Entry</Dta></txt>", new JaltaRa.PointD(startZones[0].X + 20, startZones[1].Y), 8, "near"); cmi.Lock(); cmi.Selected = true; ca.Add(cmi);  // W
                        }
                        cmi = new ConsoleMenuItem(0, LowerCase ? "Menu.800.801" : "Menu.800.802", new JaltaRa.PointD(startZones[0]), false, 1270, 394); cmi.Lock(); ca.Add(cmi);
                        cmi = new ConsoleMenuItem(0, "Menu.800.800", new JaltaRa.PointD(0, 0), false, 1440, 900); cmi.Lock(); ca.Add(cmi);
                    }
                    else if (type == "Keyboard.120" || type == "Keyboard.135" || type == "Keyboard.130")
                    {
                        // Number pad extras: the text readout, then for 130 the prompt label, the
                        // "(1-2)" step label and pad image Menu.800.804; other pads get only
                        // Menu.800.803. The background is added only when AddBackground is set.
                        ConsoleMenuItem cmi = null;
                        cmi = new ConsoleMenuItem("__PX__<txt Key='336'><Dta>Text</Dta></txt>", new JaltaRa.PointD(startZones[1]), 10, "far"); cmi.Lock(); ca.Add(cmi);
                        if (type == "Keyboard.130")
                        {
                            cmi = new ConsoleMenuItem("__PX__<txt Key='337'><Dta>Entry</Dta></txt>", new JaltaRa.PointD(startZones[2]), 8, "near"); cmi.Lock(); cmi.Selected = true; ca.Add(cmi);
                            cmi = new ConsoleMenuItem("__PX__<txt Key='338'><Dta>(1-2)</Dta></txt>", new JaltaRa.PointD(startZones[3]), 6, "near"); cmi.Lock(); cmi.Selected = true; ca.Add(cmi);
                            cmi = new ConsoleMenuItem(0, "Menu.800.804", new JaltaRa.PointD(startZones[0]), false, 575, 328); cmi.Lock(); ca.Add(cmi);
                        }
                        else
                        {
                            cmi = new ConsoleMenuItem(0, "Menu.800.803", new JaltaRa.PointD(startZones[0]), false, 575, 328); cmi.Lock(); ca.Add(cmi);
                        }
                        if (AddBackground)
                        {
                            cmi = new ConsoleMenuItem(0, "Menu.800.800", new JaltaRa.PointD(0, 0), false, 1440, 900); cmi.Lock(); ca.Add(cmi);
                        }
                    }
                    // The result becomes InCache, so the next show of the same id reuses these
                    // entities through the cached branch.
                    this.keyLayout.InCache = drawArea.CreateAndLoadConsoleMenuFromArray(id, ca, 0, true, SetNextConsoleLayerID(drawArea), false, false);
                }

                keyboardFirstBuild = true; // display keyboard after command line initiated it but the user was still selecting and before typing actually began to avoid needless freezing
            }
            // show=false does nothing above and only marks the keyboard inactive.
            keyboardMenuActive = show;
        }

        /// <summary>
        /// Builds the key groups for a style and returns the anchors for the special items: index 0
        /// is the pad origin and index 1 the text readout. For 130, indices 2 and 3 are the prompt
        /// and step labels.
        /// </summary>
        private JaltaRa.PointI[] GetStartAndKeyGroups(string format)
        {
            int yOffset = StandardGapWidth;
            // Text offsets scale the 75 gap width; for example an adjustment of 0.5 gives 37 after
            // truncation.
            int textOffsetFactorNumber = (int)(yOffset * this.App.TextPosYAdjustNumberPad);
            int textOffsetFactorLetter = (int)(yOffset * this.App.TextPosYAdjustLetterPad);

            JaltaRa.PointI startZone = new JaltaRa.PointI(0, 0);
            switch (format)
            {
                case "Keyboard.100":
                case "Keyboard.105":
                    // Letter keyboards sit at a fixed (5,350), so their readout anchor is (238,
                    // 350 plus the letter offset).
                    startZone.Copy(5, 350); // GAP-S
                    keyGroups = KeyboardManager.BuildStandardKeyBoard(startZone);
                    return new JaltaRa.PointI[] { startZone, new JaltaRa.PointI(startZone.X + 233, startZone.Y + textOffsetFactorLetter) };
                case "Keyboard.130":
                    // Number pads start at the chosen anchor; with zone 4 at (400,300), the
                    // readout goes to (850, 297 plus the number offset).
                    startZone = new JaltaRa.PointI(this.startZone[currentStartZone]);
                    keyGroups = KeyboardManager.BuildNumberPad(startZone, format);
                    return new JaltaRa.PointI[] { startZone, 
                        new JaltaRa.PointI(startZone.X + 450, startZone.Y + textOffsetFactorNumber -3), 
                        new JaltaRa.PointI(startZone.X + 27, startZone.Y + textOffsetFactorNumber -5), 
                        new JaltaRa.PointI(startZone.X + 490, startZone.Y + textOffsetFactorNumber) };
                case "Keyboard.120":
                case "Keyboard.135":
                    startZone = new JaltaRa.PointI(this.startZone[currentStartZone]);
                    keyGroups = KeyboardManager.BuildNumberPad(startZone, format);
                    return new JaltaRa.PointI[] { startZone, 
                        new JaltaRa.PointI(startZone.X + 450, startZone.Y + textOffsetFactorNumber -3) };
                default:
                    // Unknown formats build no groups, so keyGroups keeps whatever the previous
                    // call left, and anchors start at (0,0).
                    return new JaltaRa.PointI[] { startZone, 
                        new JaltaRa.PointI(startZone.X + 450, startZone.Y + textOffsetFactorNumber -3) };
            }
        }

        /// <summary>
        /// Handles only "Menu.800..." messages and returns true for all of them. The key is first
        /// decoded from the message itself; if that finds none, the last screen touch is hit-tested
        /// against keyGroups. A key decoded from the message sets skipMenuHit, so key selections
        /// are not cleared.
        /// </summary>
        private bool ToggleKeyboard(DrawAreaControl drawArea, string data)
        {
            bool wipeKeyboard = false;
            bool doneTyping = false;
            if (data.StartsWith("Menu.800"))
            {
                KeyboardItemType hit = KeyboardItemType.Key_None;
                bool skipMenuHit = false;
                char keyIn = KeyboardManager.GetKeyHit(data, ref hit, LowerCase);
                if (hit == KeyboardItemType.Key_None)
                    keyIn = KeyboardManager.GetKeyHit(keyGroups, ref hit, drawArea.DcmMng.GetLastScreenTouchAdjustedForConsoleAndScale(), LowerCase);
                else
                    skipMenuHit = true;
                switch (hit)
                {
                    case KeyboardItemType.Key_Backspace:
                        AddChar(keyIn, false);
                        break;
                    case KeyboardItemType.Key_Clear:
                        EndText = "";
                        break;
                    case KeyboardItemType.Key_Character:
                        if (!AddChar(keyIn, true))
                            drawArea.ShowBalloon("DGS.Too.Long");
                        break;
                    case KeyboardItemType.Key_Exit:
                        wipeKeyboard = true;
                        break;
                    case KeyboardItemType.Key_OK:
                        doneTyping = true;
                        break;
                    case KeyboardItemType.Key_LowerUpper:
                        LowerCase = !LowerCase;
                        DisplayKeyboard(drawArea, "Keyboard." + keyboardStyleAndFunction, true);
                        break;
                    case KeyboardItemType.Key_None: 
                        break;
                    case KeyboardItemType.Key_Ignore: 
                        break;
                }
                // Exit skips this because the text is restored from StartText further down.
                if (!ReadOnly && !wipeKeyboard)
                    drawArea.DgsMng.EditMng.CurrentTextEntry = GetText();

                // always deselect keys, if a figure then deselect the figures, or the key (localized) local keyboard name
                if (!skipMenuHit)
                {
                    // A different key or a finishing key clears every Menu.800 selection. Pressing
                    // the same key again clears only that key, if it is still selected.
                    if ((keyPrevious != keyIn) || (wipeKeyboard || doneTyping))
                        drawArea.ToolMng.ClearSelectedToolKey("Menu.800", true); // ALL
                    else if (drawArea.ToolMng.IsKeySelected(data))
                        drawArea.ToolMng.ClearSelectedToolKey(data);
                }
                this.keyPrevious = keyIn;

                // try functionality based on TextEntry
                bool pass = true;
                // Set before parsing so GetInputData can tell DistanceValue whether this is the
                // final value or a live preview.
                this.finalValue = doneTyping;
                if (!wipeKeyboard)
                {
                    // Number pads parse and range-check on every key, not only on OK. Every
                    // keyboard then asks EditMng to accept the text with the parsed distance.
                    if (this.IsNumericKeyboard)
                    {
                        pass = GetInputData(drawArea, new string[] { drawArea.DgsMng.EditMng.CurrentTextEntry });
                        if (pass)
                            pass = IsValidInput(drawArea);
                    }
                    if (pass)
                        pass = drawArea.DgsMng.EditMng.IsValidInput(EndText, distanceValueInput);
                    if (drawArea.ShowMsgMng.IsMessageShown)
                        drawArea.ShowMsgMng.ClearMessage(drawArea);
                }

                // do as the user requested
                if ((doneTyping && pass) || wipeKeyboard)
                {
                    // The tool is cancelled before storing, so StoreFunction and the posted
                    // commands run after this keyboard session has ended.
                    drawArea.ToolCancel(false);
                    if (wipeKeyboard)
                    {
                        EndText = StartText;
                        if (!ReadOnly)
                            drawArea.DgsMng.EditMng.CurrentTextEntry = GetText();
                        // CancelFunction also rewrites FinishPostCommand as a side effect; its
                        // return value becomes the shared KeyboardPostCommand.
                        drawArea.DgsMng.KeyboardPostCommand = this.CancelFunction(drawArea.DgsMng.KeyboardPostCommand);
                        drawArea.ResetAfterConsoleSelection();
                    }
                    else if (!ReadOnly)
                    {
                        // StoreFunction applies the value for parentID and returns the next
                        // KeyboardPostCommand; it may also set FinishPostCommand, which the check
                        // below then reads.
                        drawArea.DgsMng.KeyboardPostCommand = this.StoreFunction(drawArea, parentID, drawArea.DgsMng.KeyboardPostCommand);
                    }
                    // if we're done with this keyboard, put the text area into a readout, else do not clear
                    if (String.IsNullOrEmpty(FinishPostCommand) || wipeKeyboard)
                    {
                        drawArea.ClearSelectedToolKey(parentID);
                        ToolResetConsoleMenu(drawArea, this.currentConsoleLayerNo, (keyLayout != null && keyLayout.InCache));
                        drawArea.PostCommandRebuildDelayWithConsole();
                        drawArea.DgsMng.SetData("Cut.Pan.Now", true);
                        if (!String.IsNullOrEmpty(FinishCancelCommand) && wipeKeyboard) drawArea.PostCommand(FinishCancelCommand, 200);
                    }
                    else
                    {
                        // Otherwise the stored command runs next: at once when sendNextCommand is
                        // true, or posted with a 30 delay.
                        if (this.sendNextCommand)
                            drawArea.SendCommandMessage(FinishPostCommand);
                        else
                            drawArea.PostCommand(FinishPostCommand, 30);
                    }
                }
                else
                {
                    // Still typing: refresh is re-enabled and button highlights are cleared so the
                    // updated entry text is painted.
                    drawArea.DcmMng.PaintMng.SuspendViewRefresh = false;
                    drawArea.ClearConsoleButtonSelections();
                    drawArea.ViewRefresh();
                }
                // Exiting from a ".Hold" message also posts "Menu.Exit.Hold" after a second tool
                // cancel.
                if (data.Contains(".Hold") && wipeKeyboard)
                {
                    drawArea.ToolCancel(false);
                    drawArea.PostCommand("Menu.Exit.Hold", 100);
                }
                return true;
            }
            return false;
        }

        void CheckKeyboardStatus(DrawAreaControl drawArea)
        {
            // Exiting the DGS Scene while Keyboard is active appears to cause a lockup, so just treat it like a cancel
            if (keyboardMenuActive)
            {
                // A negative layer id means the view or keyboard layer no longer exists, so the
                // keyboard is marked inactive and the console layer unlocked.
                if (drawArea.LayerMng.GetLayerID(MC_Constants.ViewOrKeyboardLayerName) < 0)
                {
                    this.keyboardMenuActive = false;
                    drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
                }
            }
        }

        /// <summary>
        /// Range checks on distanceValueInput that apply only to some commands; a failure shows a
        /// balloon and blocks the OK.
        /// </summary>
        bool IsValidInput(DrawAreaControl drawArea)
        {
            bool valid = true;
            string error = "";
            string cmd = parentID; // EDIT MATCH
            // For these two commands, values above 1000 are rejected.
            if (cmd == "Menu.400.441" || cmd == "Menu.400.447") // calibrate
            {
                if (this.distanceValueInput > 1000)
                {
                    valid = false;
                    error = "DGS.Too.Long";
                }
            }
            // Tool wear saves require an absolute value below 2.2 (2.5 fails, -2.1 passes); this
            // result replaces the earlier check.
            if (!String.IsNullOrEmpty(FinishPostCommand) && FinishPostCommand.StartsWith("Save.Tool.Wear."))
            {
                error = "DGS.Too.Long";
                valid = (Math.Abs(distanceValueInput) < 2.2);
            }
            if (!valid) drawArea.Owner.ShowBalloon(error);
            return valid;
        }

        #endregion
        
        //...............................................................................
        #region Function Text Conversion
        string SetFunction(DrawAreaControl drawArea, string command)
        {
            // Defaults applied before the switch: number pad "120" at zone 4, no diameter
            // doubling, sign kept, no cancel command. Cases override these and often seed
            // CurrentTextEntry. Returning "" or null makes ToolStart abort; unlisted commands get
            // the "100" letter keyboard.
            string formatToUse = "120";
            this.currentStartZone = 4;
            this.diameterNotRadius = false;
            this.retainSign = true;
            this.FinishCancelCommand = "";

            switch (command)
            {
                case "100":
                case "105":
                case "120":
                case "130":
                    // Direct style codes get a background and return to CurrentKeyboardParent on
                    // Exit.
                    this.AddBackground = true;
                    formatToUse = command;
                    this.FinishCancelCommand = drawArea.DgsMng.EditMng.CurrentKeyboardParent;
                    break;
                case "135":
                    formatToUse = command;
                    // "135" uses zone 3 and no background.
                    this.currentStartZone = 3;
                    this.FinishCancelCommand = drawArea.DgsMng.EditMng.CurrentKeyboardParent;
                    break;
                case "Menu.300.311.Hold":
                    // The placeholder is wiped by the first key in AddChar.
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "(key)";
                    formatToUse = "130";
                    break;
                case "Menu.300.311.Hold.B":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    formatToUse = "130";
                    break;
                case "Menu.251.473":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;
                case "Menu.251.474":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;
                case "Menu.900.936":  // Draw.Circle
                case "Draw.Segments":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(this.App.PgmSet.GetToolSettings.LastToolSegments, 3, -1);
                    break;
                case "Menu.900.937":  // Draw.Arc
                case "Draw.Segment":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(this.App.PgmSet.GetToolSettings.LastToolSegmentDistance, 3, -1);
                    break;
                case "Arc.TangentTwoLine":      // RADIUS TWO LINES or CHAMFER
                case "DGS.Draw.Chamfer":
                    if (command == "DGS.Draw.Chamfer")
                        this.sendNextCommand = false;
                    this.currentStartZone = 5;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(this.App.PgmSet.GetToolSettings.LastToolRadius, 3, -1);
                    // Pending post-back records are cleared, so later readout edits do not act on
                    // an older entity.
                    drawArea.PostBackMng.ClearAll();
                    break;
                case "PCD.01":
                    this.sendNextCommand = false;
                    #region PCD
                    // Looks through the selection for a circle: a selected point whose first point
                    // number belongs to a Draw2PointArc that is a circle, or a selected circle
                    // itself. The first match wins.
                    Entity pcdEntity = null;
                    ArrayList allSelected = drawArea.LayerMng.GetAllSelectedEntities();
                    if (allSelected != null)
                    {
                        foreach (Entity gea in allSelected)
                        {
                            if (gea.IsPoint())
                            {
                                Entity circleEM = drawArea.LayerMng.FindEntity(gea.GetPointNo(0), typeof(Draw2PointArc));
                                if (circleEM == null) continue;
                                if (!circleEM.IsCircle()) continue;
                                pcdEntity = circleEM;
                                break;
                            }
                            else if (gea.IsCircle())
                            {
                                pcdEntity = gea;
                                break;
                            }
                        }
                    }
                    this.nearestCircleChosen = false;
                    // With nothing usable selected, the circle nearest the mandrel target is taken
                    // and the flag records that it was guessed.
                    if (pcdEntity == null)
                    {
                        pcdEntity = drawArea.LayerMng.FindNearestCircleEntity(drawArea.DcmMng.PanMng.MandrelTargetPoint.ToPointW());
                        this.nearestCircleChosen = true;
                    }
                    // No circle at all: ErrorMessage is set and null is returned, so ToolStart
                    // cancels and shows the message.
                    if (pcdEntity == null)
                    {
                        ErrorMessage = "DGS.Circle.Error.050";
                        return null;
                    }
                    // Only the chosen circle stays selected; it is kept in CurrentEntity for the
                    // PCD.02 step.
                    drawArea.LayerMng.UnSelectAll();
                    this.CurrentEntity = pcdEntity;
                    this.CurrentEntity.Selected = true;

                    formatToUse = "130";
                    this.currentStartZone = 5;
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptA = ResourcesBase.PDN_Resources.GetString("DGS.Prompt.Diameter");
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptB = "(1-2)";
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(this.App.PgmSet.GetToolSettings.LastPCDDiameter, 3, -1);
                    drawArea.SendCommandMessage("SetConsoleReadoutsByTool.Start");
                    #endregion
                    break;
                case "PCD.02":
                    formatToUse = "130";
                    // Re-selects the circle from the first step if CurrentEntity is still set.
                    if (this.CurrentEntity != null)
                    {
                        drawArea.LayerMng.UnSelectAll();
                        this.CurrentEntity.Selected = true;
                    }
                    this.currentStartZone = 5;
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptA = ResourcesBase.PDN_Resources.GetString("DGS.Prompt.Quantity");
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptB = "(2-2)";
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(this.App.PgmSet.GetToolSettings.LastPCDQuantity, 0, -1);
                    break;
                case "Menu.400.436":
                    this.currentStartZone = 2;
                    // A lathe starts from the last displayed X coordinate; other machines start
                    // from "0".
                    if (drawArea.DgsMng.DGS.IsDGSLathe)
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DcmMng.GetLastWorldDisplayCoordinate(true));
                    else
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;
                case "Menu.620.110":
                    this.currentStartZone = 2;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DcmMng.GetLastWorldDisplayCoordinate(true));
                    break;
                case "Menu.400.437":
                    this.currentStartZone = 2;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    // On a lathe this Y entry is taken as a diameter.
                    this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe;
                    break;
                case "Menu.400.437.Edit":
                    this.currentStartZone = 2;
                    // The edit manager starts an edit for this command, and the letter keyboard
                    // 105 is used instead of a pad.
                    drawArea.DgsMng.EditMng.StartEdit(command);
                    formatToUse = "105";
                    break;
                case "Menu.620.112":
                    this.currentStartZone = 2;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DcmMng.GetLastWorldDisplayCoordinate(false));
                    this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe;
                    break;
                case "Menu.400.440":
                case "Menu.620.114":
                    this.currentStartZone = 2;
                    double pcdHeight = drawArea.DcmMng.GetLastWorldDisplayZCoordinate();
                    // A near-zero Z shows as "0" rather than as a formatted coordinate.
                    if (JaltaRa.SurveyMaths.iszero(pcdHeight))
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    else
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(pcdHeight);
                    break;
                case "Menu.221.264":      //SetConsoleReadouts.TToolOffsetVoltageX
                case "Menu.223.264":      //SetConsoleReadouts.TToolOffsetVoltageX
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.GetSettingValue(command)); 
                    // The Y tick position is captured now so StoreFunction can use it after the
                    // user has typed.
                    this.freezeY_lathe = drawArea.DcmMng.PanMng.GetMandrelExpPosTicks_Y();
                    break;
                case "Menu.400.441":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(drawArea.DgsMng.GetMandrelCutterWidth(),3,-1);
                    break;
                case "Draw.RotateBy":
                    this.currentStartZone = 0;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.BearingText(drawArea.DgsMng.DGSReadoutQB);
                    break;
                case "Menu.400.442":
                case "Readout.BearingFrom":
                    this.currentStartZone = 0;
                    // A readout edit while a cut is active clears the readout and returns "",
                    // which makes ToolStart cancel.
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        formatToUse = "";
                        drawArea.DgsMng.DGSReadoutQB = 0.0;
                    }
                    // The current bearing is offered only when a line, PCD or rectangle post-back
                    // record exists.
                    if (drawArea.PostBackMng.ContainsData("Last.Line") ||
                        drawArea.PostBackMng.ContainsData("Last.PCD.BearingFrom") ||
                        drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.BearingTextTrimmedRounded(drawArea.DgsMng.DGSReadoutQB);
                    else
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;
                case "Menu.400.443":
                case "Readout.Distance":
                    this.currentStartZone = 0;
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        formatToUse = "";
                        drawArea.DgsMng.DGSReadoutQD = 0.0;
                    }
                    if (drawArea.PostBackMng.ContainsData("Last.Line") ||
                        drawArea.PostBackMng.ContainsData("Last.Arc") ||
                        drawArea.PostBackMng.ContainsData("Last.Circle"))
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceTextTrimmed(drawArea.DgsMng.DGSReadoutQD);
                        // After a Line tool, editing a line's distance forwards to "Draw.Line"
                        // when done.
                        if (drawArea.PostBackMng.ContainsData("Last.Line") && this.previousToolID == (int)DrawToolType.Line)
                            drawArea.DgsMng.KeyboardPostCommand = "Draw.Line";
                    }
                    else
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    }
                    break;
                case "Menu.400.444":
                case "Menu.400.444.Edit":
                case "Readout.DX":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        formatToUse = "";
                        drawArea.DgsMng.SetReadoutQDXYZ(0.0, CommonSettings.Symbols.Axis.X_Axis);
                    }
                    else if (drawArea.DgsMng.IsData("qdx.offset"))
                    {
                        if (drawArea.PostBackMng.ContainsData("Last.Point"))
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.DGSReadoutQDX);
                    }
                    else
                    {
                        if (drawArea.PostBackMng.ContainsData("Last.Point") ||
                            drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.DGSReadoutQDX);
                    }
                    break;
                case "Menu.400.445":
                case "Menu.400.445.Edit":
                case "Readout.DY":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        formatToUse = "";
                        drawArea.DgsMng.DGSReadoutQDY = 0.0;
                    }
                    else
                    {
                        if (drawArea.PostBackMng.ContainsData("Last.Point") ||
                            drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                        {
                            this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe;
                            // In lathe mode the readout is shown doubled: a QDY of 12.5 displays
                            // as 25.
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(this.EditValueAfterFormatting(drawArea.DgsMng.DGSReadoutQDY));
                        }
                        if (drawArea.DgsMng.DGS.IsDGSLathe && drawArea.PostBackMng.ContainsData("Last.Line"))
                        {
                            // For that one edit command the sign is dropped, so a -12.5 readout
                            // shows as 25.
                            this.retainSign = drawArea.DgsMng.EditMng.CurrentEditCommand != "SetConsoleReadoutsByTool.QueryPointAndLine.H";
                            this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe;
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(this.EditValueAfterFormatting(drawArea.DgsMng.DGSReadoutQDY));
                        }
                    }
                    break;
                case "Menu.400.446":
                case "Menu.400.446.Edit":
                case "Readout.DZ":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        formatToUse = "";
                        drawArea.DgsMng.DGSReadoutQDZ = 0.0;
                    }
                    else
                    {
                        if (drawArea.PostBackMng.ContainsData("Last.Point"))
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.DGSReadoutQDZ);
                    }
                    break;
                case "Menu.400.447":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;
                case "Menu.400.448":
                    this.currentStartZone = 4;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(drawArea.DgsMng.GetMandrelCutterOffsetInput(),3,-1);
                    break;
                case "Menu.340.357":
                    this.currentStartZone = 1;
                    // Tick steps are shown multiplied by 1000; StoreFunction divides by 1000
                    // again, so 0.002 shows as about 2.
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(drawArea.DcmMng.DGS.tickStepX * 1000f, 5, true, true);
                    break;
                case "Menu.340.358":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(drawArea.DcmMng.DGS.tickStepY * 1000f, 5, true, true);
                    break;
                case "Menu.340.359":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(drawArea.DcmMng.DGS.tickStepZ * 1000f, 5, true, true);
                    break;
                default:
                    formatToUse = "100";
                    break;
            }
            return formatToUse;
        }

        /// <summary>
        /// "File.Rename.02" continues to "File.Rename.03". Commands starting with "Menu" are kept
        /// as FinishPostCommand and an empty string is returned. Anything else clears
        /// FinishPostCommand.
        /// </summary>
        private string CancelFunction(string command)
        {
            string result = "";
            switch (command)
            {
                case "File.Rename.02":
                    FinishPostCommand = result = "File.Rename.03";
                    break;
                default:
                    if (command.StartsWith("Menu"))
                        FinishPostCommand = command;
                    else
                        FinishPostCommand = "";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Applies the accepted value according to command (parentID) and returns the next
        /// KeyboardPostCommand. If no case set a result and next starts with "Menu", next is passed
        /// through; otherwise the result, often "", is returned.
        /// </summary>
        private string StoreFunction(DrawAreaControl drawArea, string command, string next)
        {
            string result = "";

            // the below value should be converted from user terms
            double target = this.App.PgmSet.ConvertDistanceFromUser(this.distanceValueInput); 

            // process result
            switch (command)
            {
                case "100":
                case "105":
                case "120":
                case "130":
                case "135":
                    // Direct style keyboards let EditMng store the text and supply the follow-up
                    // command, but only when none is already set.
                    if (String.IsNullOrEmpty(FinishPostCommand))
                        FinishPostCommand = drawArea.DgsMng.EditMng.StoreEditData(this.EndText, distanceValueInput);
                    this.sendNextCommand = false;
                    break;
                case "PCD.01":
                    this.App.PgmSet.GetToolSettings.LastPCDDiameter = target;
                    result = next;
                    break;
                case "PCD.02":
                    if (this.CurrentEntity != null)
                    {
                        this.App.PgmSet.GetToolSettings.LastPCDQuantity = this.quantityValueInput;
                        drawArea.ResetAfterConsoleSelection();
                        // The quantity is truncated to an int (6.0 gives 6), and copies are spread
                        // over a full 360 around the selected circle.
                        CreatePCDEntities(drawArea, CurrentEntity, (int)this.App.PgmSet.GetToolSettings.LastPCDQuantity, this.App.PgmSet.GetToolSettings.LastPCDDiameter, 360.0, true);
                        if (this.nearestCircleChosen)
                        {
                            drawArea.Owner.ShowBalloon("DGS.Select.Circle");
                            this.nearestCircleChosen = false;
                        }
                        drawArea.DgsMng.DGSReadoutQB = 360.0;
                        // Records the circle's points in the order 0, 2, 1 so a later BearingFrom
                        // edit can find this PCD.
                        drawArea.PostBackMng.Add(new string[] { "Last.PCD.BearingFrom", File_MCD.TextXML.CreateName(CurrentEntity.GetPointNo(0), CurrentEntity.GetPointNo(2), CurrentEntity.GetPointNo(1)) }, true);
                    }
                    break;
                case "Menu.300.311.Hold":
                case "Menu.300.311.Hold.B":
                    this.App.PgmSet.GetToolSettings.LastDGSSawLength = target;
                    // The value is appended with six-digit zero padding and rounded: 125 gives
                    // "Menu.300.311.Hold.000125", and 12.7 gives ".000013".
                    FinishPostCommand = result = command + "." + distanceValueInput.ToString("000000");
                    this.sendNextCommand = false;
                    break;
                case "Menu.251.473":
                    break;
                case "Menu.251.474":
                    this.App.PgmSet.GetToolSettings.LastDGSSawWidth = target;
                    break;
                case "Menu.900.936":  // Draw.Circle
                case "Draw.Segments":
                    this.App.PgmSet.GetToolSettings.LastToolSegments = this.quantityValueInput;
                    result = command;
                    break;
                case "Menu.900.937":  // Draw.Arc
                case "Draw.Segment":
                    this.App.PgmSet.GetToolSettings.LastToolSegmentDistance = target;
                    result = command;
                    break;
                case "Arc.TangentTwoLine":  // RADIUS TWO LINES or CHAMFER
                case "DGS.Draw.Chamfer":
                    this.App.PgmSet.GetToolSettings.LastToolRadius = target;
                    result = command + "Step.2";
                    break;
                case "Menu.400.436":
                case "Menu.620.110":
                    drawArea.SetMandrelTargetPoint(target, CommonSettings.Symbols.Axis.X_Axis);
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                        ChangeEntityNow(drawArea, "Last.Point.X", drawArea.PostBackMng.Get("Last.Point"));
                    else if (drawArea.DgsMng.IsCutActive)
                    {
                        drawArea.PostCommand("View.Zoom.Reset", 50);
                        drawArea.PostCommand("20.Clear.Path", 100);
                    }
                    break;
                case "Menu.400.437":
                case "Menu.620.112":
                    // In diameter mode the target becomes a negative radius: 50 gives -25, and -50
                    // also gives -25.
                    drawArea.SetMandrelTargetPoint(diameterNotRadius ? Math.Abs(target) / -2.0 : target, CommonSettings.Symbols.Axis.Y_Axis);
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                        ChangeEntityNow(drawArea, "Last.Point.Y", drawArea.PostBackMng.Get("Last.Point"));
                    drawArea.DgsMng.SetData("readout.tcmd.dro", ResourcesBase.PDN_Resources.GetString("DGS.DRO.Mode.Only"));
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        drawArea.PostCommand("View.ZoomIn", 50);
                        drawArea.PostCommand("20.Clear.Path", 100);
                    }
                    break;
                case "Menu.400.437.Edit":
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                        ChangeEntityNow(drawArea, "Last.Point.Code", drawArea.PostBackMng.Get("Last.Point"));
                    break;
                case "Menu.400.440":
                case "Menu.620.114":
                    drawArea.SetMandrelTargetPoint(target, CommonSettings.Symbols.Axis.Z_Axis);
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                        ChangeEntityNow(drawArea, "Last.Point.Z", drawArea.PostBackMng.Get("Last.Point"));
                    break;
                case "Menu.221.264":    //SetConsoleReadouts.TToolOffsetVoltageX
                case "Menu.223.264":    //SetConsoleReadouts.TToolOffsetVoltageX
                    // A zero entry changes nothing; otherwise the value is saved and half of it is
                    // used as the radius.
                    if (!JaltaRa.SurveyMaths.iszero(target))
                    {
                        drawArea.DgsMng.SetSettingValue(command, target);
                        double radius = target / 2.0;
                        drawArea.SetMandrelRefPointZero(command, radius, this.freezeY_lathe, CommonSettings.Symbols.LatheAxis.Y_Diameter, command == "Menu.221.264");
                    }
                    break;
                case "Menu.400.441":
                case "Menu.400.447":
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        bool fit = false;
                        if (!JaltaRa.SurveyMaths.iszero(target))
                        {
                            // Any non-zero width below 0.5, negatives included, becomes 1.0 (-3
                            // gives 1.0). Config is saved and Menu.400.433 posted only when the
                            // width fits.
                            if (target < 0.5)
                                fit = drawArea.DgsMng.SetMandrelCutterWidth(1.0);
                            else
                                fit = drawArea.DgsMng.SetMandrelCutterWidth(Math.Abs(target));
                        }
                        if (fit)
                        {
                            drawArea.PostCommand("Save.Config", 50);
                            drawArea.PostCommand("Menu.400.433", 1000);
                        }
                    }
                    else
                        drawArea.DgsMng.SetMandrelCutterWidth(Math.Abs(target)); 
                    drawArea.ZoomDGS();
                    drawArea.PostCommand("30.Reset.Or.Redraw", 200);
                    break;
                case "Menu.340.357":
                    // Uses the raw typed value, not target: 2 becomes a tick step of 0.002; zero
                    // leaves the step unchanged.
                    if (!JaltaRa.SurveyMaths.iszero(distanceValueInput))
                        drawArea.DcmMng.DGS.tickStepX = (float)(distanceValueInput / 1000.0);
                    drawArea.ToggleDGSSetting(command);
                    break;
                case "Menu.340.358":
                    if (!JaltaRa.SurveyMaths.iszero(distanceValueInput))
                        drawArea.DcmMng.DGS.tickStepY = (float)(distanceValueInput / 1000.0);
                    drawArea.ToggleDGSSetting(command);
                    break;
                case "Menu.340.359":
                    if (!JaltaRa.SurveyMaths.iszero(distanceValueInput))
                        drawArea.DcmMng.DGS.tickStepZ = (float)(distanceValueInput / 1000.0);
                    drawArea.ToggleDGSSetting(command);
                    break;
                case "Draw.RotateBy":
                    drawArea.DgsMng.SetReadoutValueInputByUser("Readout.BearingFrom", target, quantityValueInput);
                    result = next;
                    break;
                case "Menu.400.442":
                case "Readout.BearingFrom":
                    drawArea.DgsMng.SetReadoutValueInputByUser("Readout.BearingFrom", target, quantityValueInput);
                    if (drawArea.PostBackMng.ContainsData("Last.Line"))
                        ChangeEntityNow(drawArea, "Last.Line.BearingFrom", drawArea.PostBackMng.Get("Last.Line"));
                    else if (drawArea.PostBackMng.ContainsData("Last.Arc"))
                        ChangeEntityNow(drawArea, "Last.Arc.BearingFrom", drawArea.PostBackMng.Get("Last.Arc"));
                    else if (drawArea.PostBackMng.ContainsData("Last.PCD.BearingFrom"))
                        ChangeEntityNow(drawArea, "Last.PCD.BearingFrom", drawArea.PostBackMng.Get("Last.PCD.BearingFrom"));
                    else if (drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                        ChangeEntityNow(drawArea, "Last.Rectangle.BearingFrom", drawArea.PostBackMng.Get("Last.Rectangle"));
                    break;
                case "Menu.400.443":
                case "Readout.Distance":
                    drawArea.DgsMng.SetReadoutValueInputByUser(command, target, quantityValueInput);
                    if (drawArea.PostBackMng.ContainsData("Last.Line"))
                        ChangeEntityNow(drawArea, "Last.Line.Distance", drawArea.PostBackMng.Get("Last.Line"));
                    else if (drawArea.PostBackMng.ContainsData("Last.Arc"))
                    {
                        this.App.PgmSet.GetToolSettings.LastToolRadius = target;
                        // An arc distance is taken as a radius: it is stored, the ArcTangent tool
                        // is started, and the arc post-back is checked again before editing.
                        drawArea.ToolStart((int)DrawToolType.ArcTangent);                        
                        if (drawArea.PostBackMng.ContainsData("Last.Arc"))
                            ChangeEntityNow(drawArea, "Last.Arc.Radius", drawArea.PostBackMng.Get("Last.Arc"));
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Circle"))
                        ChangeEntityNow(drawArea, "Last.Circle.Diameter", drawArea.PostBackMng.Get("Last.Circle"));
                    break;
                case "Menu.400.444":
                case "Menu.400.444.Edit":
                case "Readout.DX":
                    drawArea.DgsMng.SetReadoutQDXYZ(target, CommonSettings.Symbols.Axis.X_Axis);
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                        ChangeEntityNow(drawArea, "Last.Point.X", drawArea.PostBackMng.Get("Last.Point"));
                    else if (drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                        ChangeEntityNow(drawArea, "Last.Rectangle.X", drawArea.PostBackMng.Get("Last.Rectangle"));
                    break;
                case "Menu.400.445":
                case "Menu.400.445.Edit":
                case "Readout.DY":
                    // In diameter mode the stored readout is half the absolute value: 25 or -25
                    // gives 12.5.
                    drawArea.DgsMng.DGSReadoutQDY = diameterNotRadius ? Math.Abs(target/2.0) : target;
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                        ChangeEntityNow(drawArea, "Last.Point.Y", drawArea.PostBackMng.Get("Last.Point"));
                    else if (drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                        ChangeEntityNow(drawArea, "Last.Rectangle.Y", drawArea.PostBackMng.Get("Last.Rectangle"));
                    else if (drawArea.DgsMng.DGS.IsDGSLathe && drawArea.PostBackMng.ContainsData("Last.Line"))
                        ChangeEntityNow(drawArea, "Last.Line.Diameter", drawArea.PostBackMng.Get("Last.Line"));
                    break;
                case "Menu.400.446":
                case "Menu.400.446.Edit":
                case "Readout.DZ":
                    drawArea.DgsMng.DGSReadoutQDZ = target;
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                        ChangeEntityNow(drawArea, "Last.Point.Z", drawArea.PostBackMng.Get("Last.Point"));
                    break;
                default:
                    // Other commands, such as "Menu.400.448", only update the readout for their
                    // own command id.
                    drawArea.DgsMng.SetReadoutValueInputByUser(command, target, quantityValueInput);
                    break;
            }
            // Guards against an empty result swallowing a pending "Menu" command: next is
            // forwarded unchanged.
            if (string.IsNullOrEmpty(result) && next.StartsWith("Menu")) 
                return next;
            
            return result;
        }

        #endregion
    }
}
