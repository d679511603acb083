/*
 * Shows an on-screen console keyboard, either a full text layout or a numeric pad, and builds a
 * string from key presses. When the keyboard closes with OK, the string is converted and stored
 * according to the command that opened it. ToolStart passes the incoming command to SetFunction,
 * which picks the layout code, seeds the edit manager's text entry, picks a pad start zone and
 * sets per-command flags; SetText and GetText then copy that entry into EndText and back. Console
 * commands then flow through ToggleSwitch, DisplayManager, ToggleKeyboardDisplayOrInputKeys and
 * ToggleKeyboard. ToggleKeyboard edits EndText through AddChar and checks numeric input with
 * GetInputData and IsValidInput. On OK it calls StoreFunction, whose return value becomes the
 * keyboard post command for the next tool. These steps share their state through fields: parentID,
 * keyboardStyleAndFunction, StartText/EndText, the two parsed values and keyboardMenuActive.
 */
namespace DrawTools
{
    using CommonSettings;
    using File_MCD;
    using ResourcesBase;
    using JaltaRa;
    using System;
    using System.Collections;
    using System.Data;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// A drawing tool whose one step is typing into a console keyboard; it never takes snapped
    /// points from the drawing area.
    /// </summary>
    internal class ToolDGSKeyboard : ToolObject
    {
        /// <summary>
        /// True while the keyboard console is shown. DisplayManager and
        /// ToggleKeyboardDisplayOrInputKeys use it to decide whether an incoming command is a key
        /// press or a request to open the keyboard.
        /// </summary>
        private bool keyboardMenuActive;
        /// <summary>
        /// Set after DisplayKeyboard builds or loads a layout. The next "CheckClipboard" toggle
        /// then checks that the console layer actually holds entities, rebuilds the keyboard if it
        /// is empty, and clears this flag.
        /// </summary>
        private bool keyboardFirstBuild;
        /// <summary>
        /// Holds whether the last key press was OK. GetInputData passes it to DistanceValue when
        /// parsing for Menu.400.448 and Menu.900.937.
        /// </summary>
        private bool finalValue;
        /// <summary>
        /// When true, AddChar refuses all edits and ToggleKeyboard stops copying EndText back into
        /// the edit manager. ToolStart resets it to false.
        /// </summary>
        private bool ReadOnly;
        /// <summary>
        /// When false, EditValueAfterFormatting drops the sign of its result. SetFunction resets it
        /// to true on every start, and the lathe DY case may turn it off.
        /// </summary>
        private bool retainSign = true;
        /// <summary>
        /// True when PCD.01 found no selected circle and fell back to the circle nearest the
        /// mandrel target point. The PCD.02 store then shows a balloon and clears the flag.
        /// </summary>
        private bool nearestCircleChosen;
        /// <summary>
        /// When true, values are shown doubled (EditValueAfterFormatting) and stored halved (the DY
        /// and Y-target branches of StoreFunction). SetFunction resets it to false on every start.
        /// </summary>
        private bool diameterNotRadius;
        /// <summary>
        /// Set by SetFunction for the direct style commands 100, 105, 120 and 130. When true, an
        /// uncached numeric pad also gets the full-size background item.
        /// </summary>
        private bool AddBackground;

        /// <summary>
        /// Parsed from the current text entry by GetInputData. StoreFunction converts it with
        /// ConvertDistanceFromUser before storing most distance settings.
        /// </summary>
        private double distanceValueInput;
        /// <summary>
        /// Parsed count or bearing. It is the source for PCD quantity, segment count and the
        /// quantity passed to readout updates.
        /// </summary>
        private double quantityValueInput;
        /// <summary>
        /// StartText keeps the entry as it was when the keyboard opened; Exit restores EndText from
        /// it. EndText is the live edited text, capped at 30 characters by AddChar.
        /// </summary>
        private string StartText = "";
        private string EndText = "";
        /// <summary>
        /// Command issued after a successful OK. ToolStart overwrites it from the keyboard post
        /// command, and CancelFunction or StoreFunction may replace it. When it is empty, OK tears
        /// the console down instead of chaining to another command.
        /// </summary>
        private string FinishPostCommand = "Keyboard.End";
        /// <summary>
        /// Command posted after the user exits with the Exit key. SetFunction fills it from the
        /// edit manager's current keyboard parent, but only for the direct style codes.
        /// </summary>
        private string FinishCancelCommand = "";
        /// <summary>
        /// Set by SetFunction when PCD.01 cannot find any circle. ToolStart shows it as a balloon
        /// after cancelling.
        /// </summary>
        private string ErrorMessage = "";
        /// <summary>
        /// Layout code returned by SetFunction. "100" and "105" are the text layouts and every
        /// other value counts as numeric. An empty or null value makes ToolStart cancel the tool.
        /// </summary>
        private string keyboardStyleAndFunction = "100";
        /// <summary>
        /// The command after prefix stripping. It selects the branch in GetInputData, IsValidInput
        /// and StoreFunction, and names the tool key to deselect on cancel.
        /// </summary>
        private string parentID = "";
        /// <summary>
        /// Five slots reset by SetText. Slot 0 takes the full entry; for text layouts slots 1 and 2
        /// take the directory and extension of the entry read as a path.
        /// </summary>
        private readonly string[] parts = new string[5];

        /// <summary>
        /// Mandrel Y ticks captured when Menu.221.264 or Menu.223.264 opens the keyboard.
        /// StoreFunction passes them to SetMandrelRefPointZero.
        /// </summary>
        private int freezeY_lathe;
        /// <summary>
        /// Chooses the "L" or "U" layout suffix for text keyboards and the case of decoded keys.
        /// The case-switch key flips it and rebuilds the layout.
        /// </summary>
        private bool LowerCase = true;
        /// <summary>
        /// Last decoded key character, reset to '$' on each start. For touch hits, comparing it
        /// with the new key decides whether every keyboard highlight is cleared or only the pressed
        /// key's.
        /// </summary>
        private char keyPrevious = '$';
        /// <summary>
        /// Index into startZone chosen by SetFunction (0 to 5). It places the numeric pad.
        /// </summary>
        private int currentStartZone;
        /// <summary>
        /// Six pad origins filled by Initial.
        /// </summary>
        private PointI[] startZone = new PointI[6];
        /// <summary>
        /// Key groups built by GetStartAndKeyGroups. DisplayKeyboard uses them to place or create
        /// items, and ToggleKeyboard uses them to hit-test touches.
        /// </summary>
        private KeyboardGroup[] keyGroups;
        /// <summary>
        /// Layout fetched from DgsKeyboardMng for the current type. Its InCache flag chooses
        /// between repositioning the cached entities and building the menu items from scratch.
        /// </summary>
        private KeyboardLayout keyLayout;
        /// <summary>
        /// When true, FinishPostCommand is sent directly on OK; when false, it is posted with a
        /// delay of 30. SetFunction clears it for PCD.01 and the chamfer, and StoreFunction clears
        /// it for the style codes and the saw hold commands.
        /// </summary>
        private bool sendNextCommand = true;

        /// <summary>
        /// Stores the given data string and tool type on the base tool. Keyboard state is set up
        /// later, by Initial and ToolStart.
        /// </summary>
        public ToolDGSKeyboard(App.AppManager Appin, string data, int type) : base(Appin)
        {
            this.Ex = data;
            this.ToolType = type;
        }


        /// <summary>
        /// True for every code except "100" and "105", including an empty code. It controls numeric
        /// trimming, zero-replacement in AddChar and numeric validation.
        /// </summary>
        public bool IsNumericKeyboard
        {
            get
            {
                return this.keyboardStyleAndFunction != "100" && this.keyboardStyleAndFunction != "105";
            }
        }

        //called each time this tool is selected
        public override void Initial()
        {
            base.Initial();

            // The keyboard tool runs as a single step with point and grid snapping turned off.
            this.Steps = 1;
            this.SnapPoint = SnapTypeAllowed.NoSnap;
            this.SnapGrid = SnapTypeAllowed.NoSnap;


            // Builds two rows of three origins. Indexes 0 to 2 get (200,200), (400,200) and
            // (600,200); at index 3 x resets and y becomes 300, giving (200,300), (400,300) and
            // (600,300). GetStartAndKeyGroups reads the zone picked by currentStartZone.
            int x1 = 200, y1 = 200;
            for (int i = 0; i < this.startZone.Length; i++)
            {
                if (i == 3)
                {
                    x1 = 200;
                    y1 = 300;
                }                

                this.startZone[i] = new PointI(x1, y1);
                x1 += 200;
            }
        }

        public override void ToolStart(string func, DrawAreaControl drawArea, int lastTool)
        {
            // SetFunction reads the previous tool id under the Distance readout to decide whether
            // a line edit should continue with Draw.Line.
            previousToolID = lastTool;
            this.ToolStart(func, drawArea);
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Clears the menu and build flags first, so a keyboard left active from an earlier run
            // does not make the opening command be read as a key press.
            this.keyboardFirstBuild = false;
            this.keyboardMenuActive = false;
            this.ErrorMessage = "";

            base.ToolStart(func, drawArea);
            // Prefixed commands keep only the three characters after the 13-character
            // "DGS.Keyboard." prefix; for example, "DGS.Keyboard.135" becomes "135". Substring
            // throws if fewer than three characters follow the prefix.
            if (func.StartsWith("DGS.Keyboard."))
            {
                func = func.Substring(13, 3);
            }

            // SetFunction both returns the layout code and seeds the edit manager's text entry,
            // prompts and flags. parentID keeps the unprefixed command that the later steps branch
            // on.
            this.keyboardStyleAndFunction = this.SetFunction(drawArea, func);
            this.parentID = func;
            this.ReadOnly = false;

            // SetFunction returns an empty code for readouts while a cut is active, and null when
            // PCD.01 finds no circle. Both lead here: the console is reset, the tool is cancelled
            // and the key deselected, and the balloon is shown only when ErrorMessage was set.
            if (string.IsNullOrEmpty(this.keyboardStyleAndFunction))
            {
                //prefix was set to cancel
                drawArea.ResetAfterConsoleSelection();
                drawArea.ToolCancel();
                drawArea.ToolMng.ClearSelectedToolKey(this.parentID);

                if (drawArea.DgsMng.IsCutActive)
                {
                    drawArea.PostCommand("Menu.600.428", 20);
                }

                if (!String.IsNullOrEmpty(ErrorMessage))
                {
                    drawArea.ShowBalloon(ErrorMessage);
                    return;
                }
            }
            else
            {
                this.CurrentStep = 1;
                this.keyPrevious = '$';

                if (this.IsNumericKeyboard)
                {
                    // Numeric entries are first trimmed of label text using the configured decimal
                    // point character, so that SetText sees a bare number.
                    drawArea.DgsMng.EditMng.CurrentTextEntry = Utility.TrimLabelText(drawArea.DgsMng.EditMng.CurrentTextEntry, App.PgmSet.DecimalPointCharacter);
                }

                // Passing the entry through SetText and GetText normalises it. A numeric entry
                // equal to zero, such as "0.000", becomes "0". A text entry such as "C:\a\b.txt"
                // becomes "b". An empty entry becomes null.
                this.SetText(drawArea.DgsMng.EditMng.CurrentTextEntry);
                drawArea.DgsMng.EditMng.CurrentTextEntry = this.GetText();
                drawArea.DgsMng.SetReadoutNextCommand(func);
                // Taken after SetFunction, because some branches (the Distance readout after a
                // line) set the keyboard post command during SetFunction.
                this.FinishPostCommand = drawArea.DgsMng.KeyboardPostCommand;
                        
                // keyboardMenuActive is false at this point, so DisplayManager treats the
                // "Keyboard." command as a request to show the layout.
                this.DisplayManager(drawArea, "Keyboard." + this.keyboardStyleAndFunction, false);
                drawArea.PostCommandReDrawAll(false, true, 20);
            }
        }  


        public override void ToolReDraw(DrawAreaControl dac)
        {
            // The suffix is the console layer number padded to two digits (3 becomes "03"). This
            // locks that console layer before the base redraw runs.
            dac.LayerMng.LockLayerBySuffix(MC_Constants.ConsoleLayerName, true, String.Format("{0:00}", currentConsoleLayerNo));
            base.ToolReDraw(dac);
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Checks first whether the keyboard layer still exists; if it does not, the console
            // layer is unlocked before the console menu is reset.
            CheckKeyboardStatus(drawArea);
            this.keyboardMenuActive = false;
            // The last argument tells the reset whether the layout came from the cache; it is
            // false when no layout was ever fetched.
            ToolResetConsoleMenu(drawArea, currentConsoleLayerNo, keyLayout != null && keyLayout.InCache);
            return base.ToolCancel(drawArea);
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // A non-empty func clears both the tool's post command and the manager's, so nothing
            // chains after this cancel.
            if (!String.IsNullOrEmpty(func))
            {
                drawArea.DgsMng.KeyboardPostCommand = this.FinishPostCommand = "";
            }
            return base.ToolCancel(drawArea, func);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // Clipboard checks are handled here and never reach DisplayManager. Every other
            // command is forwarded to the base tool and the keyboard.
            if (data == "CheckClipboard" || data == "CheckClipboard.Invoke")
            {
                if (this.App.IsDGSValronia)
                {
                    drawArea.ClipMng.WaitIfBusy();
                    if (drawArea.ClipMng.IsClipDataAvailable)
                    {
                        // Clipboard text is taken only while the entry is empty. It becomes both
                        // EndText and the edit manager's entry, and the clipboard is then
                        // overwritten with the literal string "null".
                        if (string.IsNullOrEmpty(this.EndText))
                        {
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.EndText = drawArea.ClipMng.GetClipString();
                            drawArea.ClipMng.SetClipString("null");
                            // The plain check refreshes the view and carries on to the first-build
                            // check. The ".Invoke" variant returns true at once and skips both.
                            if (data == "CheckClipboard")
                            {
                                drawArea.ViewRefresh();
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }

                // Right after a layout is built, an empty or missing console layer means the
                // keyboard did not appear, so the layout is requested again and the flag is
                // cleared.
                if (this.keyboardFirstBuild)
                {
                    Layer consolelayer = drawArea.LayerMng.GetConsoleLayer(currentConsoleLayerNo);

                    //check if keyboardlayer is built
                    if (consolelayer == null || consolelayer.GraphicEntities.Count == 0)
                    {
                        this.ToggleKeyboardDisplayOrInputKeys(drawArea, "Keyboard." + this.keyboardStyleAndFunction);
                    }

                    this.keyboardFirstBuild = false;
                }
            }
            else
            {


                bool rt = true;

                // Every command except Menu.800.822 also goes to the base tool's toggle before the
                // keyboard sees it; its result is not used.
                if (data != "Menu.800.822")
                {
                    base.ToggleSwitch(drawArea, data);
                }


                return DisplayManager(drawArea, data, rt);
            }
            return false;
        }

        /// <summary>
        /// While the keyboard is active, every command is passed on and the method returns rt
        /// whatever happened. While it is inactive, only "Keyboard…" commands are handled, and
        /// their result is returned.
        /// </summary>
        private bool DisplayManager(DrawAreaControl drawArea, string data, bool rt)
        {
            if (this.keyboardMenuActive)
            {

                this.ToggleKeyboardDisplayOrInputKeys(drawArea, data);
                return rt;
            }
            else
            {
                if (data.StartsWith("Keyboard"))
                {
                    return this.ToggleKeyboardDisplayOrInputKeys(drawArea, data);
                }
                return rt;
            }
        }

        /// <summary>
        /// Turns a radius-style value into the value shown. With diameterNotRadius, -1.25 becomes
        /// -2.5 when the sign is kept, or 2.5 when retainSign is false. Without it, -1.25 stays
        /// -1.25, or becomes 1.25 when retainSign is false.
        /// </summary>
        public double EditValueAfterFormatting(double value)
        {
            if (this.diameterNotRadius)
            {
                if (!this.retainSign)
                {
                    return Math.Abs(value * 2); //based on prompt
                }

                return value * 2; //based on prompt
            }
            else
            {

                if (!this.retainSign)
                {
                    return Math.Abs(value);
                }


                return value;
            }
        }

        /// <summary>
        /// Parses only data[0], using a parser chosen by parentID. Bearings and PCD quantity fill
        /// quantityValueInput, distances fill distanceValueInput, text layouts zero both, and any
        /// other parent stores the same number in both.
        /// </summary>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool rt = true;
            int step = 0;
            try
            {
                if (this.parentID == "Menu.400.442" || this.parentID == "Readout.BearingFrom")
                {
                    quantityValueInput = App.PgmSet.BearingValue(data[step++]);
                }
                else if (this.parentID == "PCD.01")
                {
                    this.distanceValueInput = App.PgmSet.DistanceValue(data[step++]);
                }
                else if (this.parentID == "PCD.02")
                {
                    quantityValueInput = App.PgmSet.NumberValue(data[step++]);
                }
                else if (this.parentID == "100" || this.parentID == "105")
                {
                    this.distanceValueInput = 0;
                    quantityValueInput = 0;
                }
                else if (this.parentID == "Menu.400.448" || this.parentID == "Menu.900.937")
                {
                    this.distanceValueInput = App.PgmSet.DistanceValue(data[step++], finalValue);
                }
                else
                {
                    this.distanceValueInput = quantityValueInput = App.PgmSet.NumberValue(data[step++]);
                }

                // step reaches 99 only after a parse succeeds. The finally block uses it to keep
                // rt true, so rt ends false only when the parse threw (including a missing
                // data[0]), in which case the exception message is shown.
                step = 99;
            }
            catch (System.Exception e)
            {
                drawArea.Owner.ShowBalloon("Error: " + e.Message);
                rt = false;
            }
            finally
            {
                if (step >= 99) rt = true;
            }

            return rt;
        }

        /// <summary>
        /// An empty entry just clears EndText and leaves StartText and parts as they were.
        /// Otherwise StartText becomes the file name without extension (text layouts) or the
        /// number, with any value that parses to zero collapsed to "0". EndText starts equal to
        /// StartText.
        /// </summary>
        private void SetText(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                this.EndText = "";
                return;
            }

            for (int i = 0; i < this.parts.Length; i++)
            {
                this.parts[i] = "";
            }

            this.parts[0] = data;
            if (!this.IsNumericKeyboard)
            {
                this.parts[1] = Path.GetDirectoryName(data);
                this.parts[2] = Path.GetExtension(data);
                this.StartText = Path.GetFileNameWithoutExtension(data);
            }
            else
            {
                if (Utility.IsValidDouble(data))
                {
                    if (SurveyMaths.iszero(CStools.GetQty(data)))
                        data = "0";
                }

                this.StartText = data;
            }


            this.EndText = this.StartText;
        }

        /// <summary>
        /// Returns null rather than an empty string, so callers store null in the edit manager's
        /// entry whenever the text is empty.
        /// </summary>
        private string GetText()
        {
            if (string.IsNullOrEmpty(this.EndText))
            {
                return null;
            }
            return this.EndText;
        }

        /// <summary>
        /// With add false, the last character is removed (an empty text is left alone) and the
        /// result is true. With add true, false is returned once the text already has 30 characters
        /// or when read-only; ToggleKeyboard shows the too-long balloon for that.
        /// </summary>
        private bool AddChar(char keyIn, bool add)
        {
            if (this.ReadOnly)
            {
                return false;
            }

            if (!add)
            {
                if (!string.IsNullOrEmpty(EndText))
                {
                    EndText = this.EndText.Substring(0, this.EndText.Length - 1);
                }
            }
            else
            {
                if (EndText.Length > 29)
                {
                    return false;
                }

                // "(key)" is the seed SetFunction gives Menu.300.311.Hold; the first typed key
                // replaces it.
                if (this.EndText == "(key)")
                {
                    this.EndText = "";
                }

                char ch = keyIn;
                // '.' is typed as ',' when the current culture's currency decimal separator is a
                // comma, so numeric text matches the culture's parsing.
                if ((ch == '.') && (string.Compare(Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator, ",", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    ch = ',';
                }

                if (this.IsNumericKeyboard && !String.IsNullOrEmpty(EndText))
                {
                    // On a numeric pad, an operator or '(' replaces a lone "0": "0" then '-' gives
                    // "-". Any other key is appended: "0" then '7' gives "07".
                    if (EndText == "0")
                    {
                        switch (ch)
                        {
                            case '+':
                            case '-':
                            case '*':
                            case '/':
                            case '(':
                                EndText = ch.ToString();
                                break;
                            default:
                                this.EndText += ch.ToString();
                                break;
                        }
                    }
                    else
                    {
                        this.EndText += ch.ToString();
                    }
                }
                else
                {
                    this.EndText += ch.ToString();
                }
            }
            return true;
        }


        /// <summary>
        /// Three cases. Active with a "Keyboard…" command hides the keyboard and returns false.
        /// Active with any other command treats it as a key press. Inactive with a "Keyboard…"
        /// command shows the keyboard and returns true. Everything else returns false.
        /// </summary>
        private bool ToggleKeyboardDisplayOrInputKeys(DrawAreaControl drawArea, string data)
        {
            if (this.keyboardMenuActive)
            {
                //toggle off - based on current state
                if (data.StartsWith("Keyboard"))
                {
                    this.DisplayKeyboard(drawArea, data, false);
                }
                else
                {
                    return this.ToggleKeyboard(drawArea, data);
                }
            }
            else if (data.StartsWith("Keyboard"))
            {
                //toggle on
                this.DisplayKeyboard(drawArea, data, true);
                return true;
            }


            return false;
        }

        private void DisplayKeyboard(DrawAreaControl drawArea, string type, bool show)
        {
            string actualType = type;

            // Text layouts are fetched with a case suffix, such as "Keyboard.100L" or
            // "Keyboard.100U", so each letter case has its own cached layout.
            if (type == "Keyboard.100" || type == "Keyboard.105")
            {
                actualType = type + (this.LowerCase ? "L" : "U");
            }

            if (show)
            {
                // When show is false none of this runs; hiding only clears keyboardMenuActive.
                keyLayout = drawArea.DgsKeyboardMng.GetLayout(actualType);

                PointI[] ptStart = GetStartAndKeyGroups(type);

                // In the cached path, the existing entities are moved rather than rebuilt. Key
                // groups place their items first, advancing controlNumber. The extra items are
                // then placed in the same order the uncached path adds them: text readout,
                // optional entry (and step) readouts, then the keyboard image. Changing the order
                // of one path without the other would move the wrong entity.
                if (keyLayout.InCache)
                {
                    keyLayout.ConsoleLayerNumber = SetNextConsoleLayerID(drawArea);
                    PointD pageScale = drawArea.DcmMng.GetConsoleScale(keyLayout.ApplyScale);
                    int controlNumber = 0;

                    foreach (KeyboardGroup keyGroup in keyGroups)
                    {
                        keyGroup.SetItemLocation(keyLayout.ConsoleEntities, ref controlNumber, pageScale);
                    }

                    if (type == "Keyboard.100" || type == "Keyboard.105")
                    {
                        ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(ptStart[1], pageScale);
                        controlNumber++;

                        if (type == "Keyboard.105")
                        {
                            ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(new PointI(ptStart[0].X + 20, ptStart[1].Y), pageScale);
                            controlNumber++;
                        }

                        ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(ptStart[0], pageScale);
                        controlNumber++;
                    }
                    else if (type == "Keyboard.120" || type == "Keyboard.135" || type == "Keyboard.130")
                    {
                        ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(ptStart[1], pageScale);
                        controlNumber++;

                        if (type == "Keyboard.130")
                        {
                            ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(ptStart[2], pageScale);
                            controlNumber++;
                            ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(ptStart[3], pageScale);
                            controlNumber++;
                            ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(ptStart[0], pageScale);
                            controlNumber++;
                        }
                        else
                        {
                            ((Entity)keyLayout.ConsoleEntities[controlNumber]).SetLocation(ptStart[0], pageScale);
                            controlNumber++;
                        }
                    }

                    //load the keyboard from the cache, using lasered entities
                    drawArea.CreateAndLoadConsoleMenuFromArray(keyLayout);
                }
                else
                {
                    // In the uncached path, menu items are built from the key groups plus readouts
                    // and images. Each text readout is locked, and some are pre-selected.
                    int step = 75;
                    int yAdjustNumPad = (int)(step * this.App.TextPosYAdjustNumberPad);
                    int yAdjustLetters = (int)(step * this.App.TextPosYAdjustLetterPad);

                    ArrayList cci = new ArrayList();

                    foreach (KeyboardGroup keyGroup in keyGroups)
                    {
                        keyGroup.GetMenuItems(cci);
                    }

                    if (type == "Keyboard.100" || type == "Keyboard.105")
                    {
                        ConsoleMenuItem readout = null;
                        readout = new ConsoleMenuItem("__PX__<txt Key='336'><Dta>Text</Dta></txt>", new PointD(ptStart[1]), 10, "near");
                        readout.Lock();
                        readout.Selected = true;
                        cci.Add(readout);

                        if (type == "Keyboard.105")
                        {
                            readout = new ConsoleMenuItem("__PX__<txt Key='337'><Dta>Entry</Dta></txt>", new PointD(ptStart[0].X + 20, ptStart[1].Y), 8, "near");
                            readout.Lock();
                            readout.Selected = true;
                            cci.Add(readout);
                        }

                        readout = new ConsoleMenuItem(0, this.LowerCase ? "Menu.800.801" : "Menu.800.802", new PointD(ptStart[0]), false, 1270, 394);
                        readout.Lock();
                        cci.Add(readout);

                        // The full-size background item at the origin is added last and is not
                        // repositioned by the cached path, which only moves the items before it.
                        readout = new ConsoleMenuItem(0, "Menu.800.800", new PointD(0, 0), false, 1440, 900);
                        readout.Lock();
                        cci.Add(readout);
                    }
                    else if (type == "Keyboard.120" || type == "Keyboard.135" || type == "Keyboard.130")
                    {
                        ConsoleMenuItem readout = null;
                        readout = new ConsoleMenuItem("__PX__<txt Key='336'><Dta>Text</Dta></txt>", new PointD(ptStart[1]), 10, "far");
                        readout.Lock();
                        cci.Add(readout);

                        if (type == "Keyboard.130")
                        {
                            readout = new ConsoleMenuItem("__PX__<txt Key='337'><Dta>Entry</Dta></txt>", new PointD(ptStart[2]), 8, "near");
                            readout.Lock();
                            readout.Selected = true;
                            cci.Add(readout);

                            readout = new ConsoleMenuItem("__PX__<txt Key='338'><Dta>(1-2)</Dta></txt>", new PointD(ptStart[3]), 6, "near");
                            readout.Lock();
                            readout.Selected = true;
                            cci.Add(readout);

                            readout = new ConsoleMenuItem(0, "Menu.800.804", new PointD(ptStart[0]), false, 575, 328);
                            readout.Lock();
                            cci.Add(readout);
                        }
                        else
                        {
                            readout = new ConsoleMenuItem(0, "Menu.800.803", new PointD(ptStart[0]), false, 575, 328);
                            readout.Lock();
                            cci.Add(readout);
                        }


                        if (AddBackground)
                        {
                            readout = new ConsoleMenuItem(0, "Menu.800.800", new PointD(0, 0), false, 1440, 900);
                            readout.Lock();
                            cci.Add(readout);
                        }
                    }

                    //load the keyboard for caching
                    keyLayout.InCache = drawArea.CreateAndLoadConsoleMenuFromArray(actualType, cci, 0, true, this.SetNextConsoleLayerID(drawArea), false, false);
                }

                // Makes the next clipboard check confirm that the console layer was actually
                // filled.
                this.keyboardFirstBuild = true;
            }
            this.keyboardMenuActive = show;


        }

        /// <summary>
        /// Builds keyGroups for the layout and returns its anchors. [0] is the keyboard origin and
        /// [1] the text readout; layout 130 adds [2] for the entry readout and [3] for the step
        /// readout. Unknown formats return anchors at (0,0) and leave keyGroups unchanged.
        /// </summary>
        private PointI[] GetStartAndKeyGroups(string format)
        {
            int step = 75;
            int yAdjustNumPad = (int)(step * this.App.TextPosYAdjustNumberPad);
            int yAdjustLetters = (int)(step * this.App.TextPosYAdjustLetterPad);
            PointI pt = new PointI(0, 0);

            switch (format)
            {
                case "Keyboard.100":
                case "Keyboard.105":
                    pt.Copy(5, 350);
                    keyGroups = KeyboardManager.BuildStandardKeyBoard(pt);

                    // The text keyboard always starts at (5,350), and its readout sits 233 to the
                    // right. With a letter-pad adjustment of 0.2, yAdjustLetters is (int)(75 ×
                    // 0.2) = 15, so the readout lands at (238,365).
                    return new PointI[] { pt, new PointI(pt.X + 223 + 10, pt.Y + yAdjustLetters) };

                case "Keyboard.130":
                    // Numeric pads start at the chosen zone. For zone 5, (600,300), the readout is
                    // at (1050, 300 + yAdjustNumPad − 3).
                    pt = new PointI(startZone[currentStartZone]);
                    keyGroups = KeyboardManager.BuildNumberPad(pt, format);
                    return new PointI[] { pt, new PointI(pt.X + 450, pt.Y + yAdjustNumPad - 3), new PointI(pt.X + 27, pt.Y + yAdjustNumPad - 5), new PointI(pt.X + 490, pt.Y + yAdjustNumPad) };

                case "Keyboard.120":
                case "Keyboard.135":
                    pt = new PointI(startZone[currentStartZone]);
                    keyGroups = KeyboardManager.BuildNumberPad(pt, format);
                    return new PointI[] { pt, new PointI(pt.X + 450, pt.Y + yAdjustNumPad - 3) };

                default:
                    return new PointI[] { pt, new PointI(pt.X + 450, pt.Y + yAdjustNumPad - 3) };

            }
        }

        /// <summary>
        /// Handles only "Menu.800…" commands, and returns true for every one of them. Anything else
        /// returns false, which DisplayManager ignores while the keyboard is active.
        /// </summary>
        private bool ToggleKeyboard(DrawAreaControl drawArea, string data)
        {
            bool signalCloseKeyboard = false;
            bool keyboardOK = false;

            if (data.StartsWith("Menu.800"))
            {

                KeyboardItemType keyboardItemHit = KeyboardItemType.Key_None;
                bool cImageItemHit = false;

                // The key is first decoded from the command itself. If that gives nothing, the
                // last screen touch, adjusted for console and scale, is hit-tested against
                // keyGroups.
                char keyHit = KeyboardManager.GetKeyHit(data, ref keyboardItemHit, LowerCase);
                if (keyboardItemHit == KeyboardItemType.Key_None)
                {
                    //check location based on pan zoom
                    keyHit = KeyboardManager.GetKeyHit(this.keyGroups, ref keyboardItemHit, drawArea.DcmMng.GetLastScreenTouchAdjustedForConsoleAndScale(), LowerCase);
                }
                else
                {
                    cImageItemHit = true;
                }

                switch (keyboardItemHit)
                {
                    case KeyboardItemType.Key_Backspace:
                        this.AddChar(keyHit, false);
                        break;

                    case KeyboardItemType.Key_Clear:
                        this.EndText = "";
                        break;

                    case KeyboardItemType.Key_Character:
                        if (!this.AddChar(keyHit, true))
                        {
                            drawArea.ShowBalloon("DGS.Too.Long");
                        }
                        break;

                    case KeyboardItemType.Key_Exit:
                        signalCloseKeyboard = true;
                        break;

                    case KeyboardItemType.Key_OK:
                        keyboardOK = true;
                        break;

                    case KeyboardItemType.Key_LowerUpper:
                        this.LowerCase = !this.LowerCase;
                        this.DisplayKeyboard(drawArea, "Keyboard." + this.keyboardStyleAndFunction, true);
                        break;

                    case KeyboardItemType.Key_None:
                        break;

                    case KeyboardItemType.Key_Ignore:
                        break;
                }

                // Each key press is mirrored into the edit manager's entry, except when read-only
                // or on Exit, where StartText is restored later.
                if (!this.ReadOnly && !signalCloseKeyboard)
                {
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.GetText();
                }

                // Highlights are cleared only for touch hits. A different key, OK or Exit clears
                // every keyboard key; repeating the same key clears just that key if it is
                // selected.
                if (!cImageItemHit)
                {
                    if (this.keyPrevious != keyHit || (signalCloseKeyboard | keyboardOK))
                    {
                        drawArea.ToolMng.ClearSelectedToolKey("Menu.800", true);//all keyboard keys                    
                    }
                    else if (drawArea.ToolMng.IsKeySelected(data))
                    {
                        drawArea.ToolMng.ClearSelectedToolKey(data);
                    }
                }

                keyPrevious = keyHit;

                // Validation runs for every key, not only OK. On numeric pads the entry is parsed
                // and range-checked, and the edit manager then checks the text and distance. Exit
                // skips validation.
                bool validInput = true;
                this.finalValue = keyboardOK;
                if (!signalCloseKeyboard)
                {
                    //this routine handles keyboard command display as use enters information;

                    if (this.IsNumericKeyboard)
                    {
                        validInput = this.GetInputData(drawArea, new string[] { drawArea.DgsMng.EditMng.CurrentTextEntry });
                        if (validInput)
                        {
                            validInput = this.IsValidInput(drawArea);
                        }
                    }

                    if (validInput)
                    {
                        validInput = drawArea.DgsMng.EditMng.IsValidInput(this.EndText, this.distanceValueInput);
                    }

                    if (drawArea.ShowMsgMng.IsMessageShown)
                    {
                        drawArea.ShowMsgMng.ClearMessage(drawArea);
                    }
                }

                // The keyboard closes on Exit, or on OK with valid input. An invalid OK falls to
                // the else branch and leaves the keyboard open after a refresh.
                if ((keyboardOK & validInput) | signalCloseKeyboard)
                {
                    drawArea.ToolCancel(false);
                    if (signalCloseKeyboard)
                    {
                        // Exit restores the opening text. CancelFunction's return, either
                        // "File.Rename.03" or empty, becomes the next keyboard post command.
                        this.EndText = this.StartText; //close this window without doing anything
                        if (!this.ReadOnly)
                        {
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.GetText();
                        }
                        drawArea.DgsMng.KeyboardPostCommand = this.CancelFunction(drawArea.DgsMng.KeyboardPostCommand);
                        drawArea.ResetAfterConsoleSelection();
                    }
                    else if (!this.ReadOnly)
                    {
                        // On OK, StoreFunction applies the value for the parent command, and its
                        // return becomes the next keyboard post command.
                        drawArea.DgsMng.KeyboardPostCommand = this.StoreFunction(drawArea, this.parentID, drawArea.DgsMng.KeyboardPostCommand);
                    }

                    // Exit always takes this teardown path, even when CancelFunction kept a Menu
                    // command in FinishPostCommand, so that command is not sent. After Exit,
                    // FinishCancelCommand is posted instead.
                    if (string.IsNullOrEmpty(FinishPostCommand) | signalCloseKeyboard)
                    {
                        drawArea.ClearSelectedToolKey(this.parentID);
                        this.ToolResetConsoleMenu(drawArea, currentConsoleLayerNo, keyLayout != null && keyLayout.InCache);
                        drawArea.PostCommandRebuildDelayWithConsole();//shift or location will not show

                        //tell readouts to update next time visible
                        drawArea.DgsMng.SetData("Cut.Pan.Now", true);

                        if (!String.IsNullOrEmpty(FinishCancelCommand) & signalCloseKeyboard)
                        {
                            drawArea.PostCommand(FinishCancelCommand, 200);
                        }
                    }
                    else
                    {
                        // A non-empty FinishPostCommand after OK is issued directly or posted with
                        // a delay, depending on sendNextCommand.
                        if (this.sendNextCommand)
                        {
                            //in WinForms signals are processes directly
                            drawArea.SendCommandMessage(this.FinishPostCommand);
                        }
                        else
                        {
                            drawArea.PostCommand(this.FinishPostCommand, 30);
                        }
                    }

                }
                else
                {
                    // Not finished: view refresh suspension is lifted and the console buttons are
                    // deselected, so the readout redraws with the new text.
                    drawArea.DcmMng.PaintMng.SuspendViewRefresh = false;
                    drawArea.ClearConsoleButtonSelections();
                    drawArea.ViewRefresh();
                }


                // Exiting from a ".Hold" key also cancels the tool and posts "Menu.Exit.Hold".
                if (data.Contains(".Hold") & signalCloseKeyboard)
                {
                    drawArea.ToolCancel(false);
                    drawArea.PostCommand("Menu.Exit.Hold", 100);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// If the tool still thinks the keyboard is shown but the keyboard layer can no longer be
        /// found (id below zero), the flag is cleared and the console layer is unlocked.
        /// </summary>
        private void CheckKeyboardStatus(DrawAreaControl drawArea)
        {
            if (this.keyboardMenuActive && drawArea.LayerMng.GetLayerID(MC_Constants.ViewOrKeyboardLayerName) < 0)
            {
                this.keyboardMenuActive = false;
                drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);  //end lock from waiting for next tool update
            }
        }

        /// <summary>
        /// Menu.400.441 and Menu.400.447 reject distances above 1000: 1000 passes, 1000.01 fails. A
        /// post command starting with "Save.Tool.Wear." replaces the result with |distance| &lt;
        /// 2.2, so 2.19 passes and -2.2 fails. Any failure shows the "DGS.Too.Long" balloon.
        /// </summary>
        private bool IsValidInput(DrawAreaControl drawArea)
        {
            bool result = true;
            string balloon = "";
            switch (this.parentID)
            {
                case "Menu.400.441":
                case "Menu.400.447":
                    if (this.distanceValueInput > 1000) { result = false; balloon = "DGS.Too.Long"; }
                    break;
                default:
                    break;
            }

            if (!String.IsNullOrEmpty(this.FinishPostCommand))
            {
                if (this.FinishPostCommand.StartsWith("Save.Tool.Wear."))
                {
                    balloon = "DGS.Too.Long";
                    result = (Math.Abs(this.distanceValueInput) < 2.2);
                }
            }

            if (!result)
            {
                drawArea.Owner.ShowBalloon(balloon);
            }

            return result;
        }

        /// <summary>
        /// The defaults are layout "120", zone 4, no diameter doubling, sign kept and no cancel
        /// command; each case then overrides what it needs. Commands not listed get the "100" text
        /// layout. Readout cases return "" while a cut is active, and PCD.01 returns null when no
        /// circle exists; ToolStart cancels on both.
        /// </summary>
        private string SetFunction(DrawAreaControl drawArea, string command)
        {
            string result = "120";
            currentStartZone = 4;

            this.diameterNotRadius = false;
            this.retainSign = true;
            this.FinishCancelCommand = "";

            switch (command)
            {
                case "100":
                case "105":
                case "120":
                case "130":
                    this.AddBackground = true;
                    result = command;
                    this.FinishCancelCommand = drawArea.DgsMng.EditMng.CurrentKeyboardParent;
                    break;
                case "135":
                    result = command;
                    this.currentStartZone = 3;
                    this.FinishCancelCommand = drawArea.DgsMng.EditMng.CurrentKeyboardParent;
                    break;



                // "(key)" is a placeholder that AddChar drops on the first key press; the B
                // variant starts from "0" instead. Both use the 130 pad.
                case "Menu.300.311.Hold":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "(key)";
                    result = "130";
                    break;
                case "Menu.300.311.Hold.B":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    result = "130";
                    break;
                // Both saw entries start from "0" and keep the default 120 pad.
                case "Menu.251.473":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;
                case "Menu.251.474":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;



                // Segment count and segment distance are seeded from the last values stored by
                // StoreFunction for the same commands.
                case "Draw.Segments":
                case "Menu.900.936":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(App.PgmSet.GetToolSettings.LastToolSegments, 3, -1);
                    break;
                case "Draw.Segment":
                case "Menu.900.937":
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(App.PgmSet.GetToolSettings.LastToolSegmentDistance, 3, -1);
                    break;
                // Tangent arc and chamfer both seed the last radius and clear the post-back data.
                // The chamfer also makes its next command post with a delay instead of being sent
                // directly.
                case "Arc.TangentTwoLine":
                    currentStartZone = 5;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(App.PgmSet.GetToolSettings.LastToolRadius, 3, -1);
                    drawArea.PostBackMng.ClearAll();
                    break;
                case "DGS.Draw.Chamfer":
                    this.sendNextCommand = false;
                    this.currentStartZone = 5;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(App.PgmSet.GetToolSettings.LastToolRadius, 3, -1);
                    drawArea.PostBackMng.ClearAll();
                    break;



                // Looks through the current selection, and the first match wins. A selected point
                // whose number is also found as a Draw2PointArc that is a full circle qualifies,
                // as does a selected circle. If there is no match, the circle nearest the mandrel
                // target point is used and nearestCircleChosen is set. With no circle at all, the
                // error is recorded and null is returned.
                case "PCD.01":
                    this.sendNextCommand = false;
                    //get first selected point and try to find a matching circle
                    Entity currChosenEntity = null;
                    ArrayList alSelectedEntities = drawArea.LayerMng.GetAllSelectedEntities();
                    if (alSelectedEntities != null)
                    {
                        foreach (Entity e in alSelectedEntities)
                        {
                            //based on single point selection or synthetic circle that exists as 3 3-points
                            if (e.IsPoint())
                            {
                                Entity matchedCircle = drawArea.LayerMng.FindEntity(e.GetPointNo(0), typeof(Draw2PointArc));
                                if ((matchedCircle != null) && (matchedCircle.IsCircle()))
                                {
                                    //set last entity from selection set
                                    currChosenEntity = matchedCircle;
                                    break;
                                }
                            }
                            else if (e.IsCircle())
                            {
                                currChosenEntity = e;
                                break;
                            }
                        }
                    }

                    this.nearestCircleChosen = false;
                    if (currChosenEntity == null)
                    {
                        PointW tempPtW = drawArea.DcmMng.PanMng.MandrelTargetPoint.ToPointW();
                        currChosenEntity = drawArea.LayerMng.FindNearestCircleEntity(tempPtW);
                        this.nearestCircleChosen = true;
                    }

                    if (currChosenEntity == null)
                    {
                        this.ErrorMessage = "DGS.Circle.Error.050";
                        return null;
                    }
                    else
                    {
                        // The chosen circle becomes the only selected entity and is kept as
                        // CurrentEntity for PCD.02, which follows this step.
                        drawArea.LayerMng.UnSelectAll();
                        this.CurrentEntity = currChosenEntity;
                        this.CurrentEntity.Selected = true;
                    }

                    result = "130";
                    this.currentStartZone = 5;
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptA = PDN_Resources.GetString("DGS.Prompt.Diameter");
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptB = "(1-2)";
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(App.PgmSet.GetToolSettings.LastPCDDiameter, 3, -1);
                    drawArea.SendCommandMessage("SetConsoleReadoutsByTool.Start");
                    break;

                // Second PCD step: reselects the circle kept from PCD.01 and seeds the last
                // quantity with no decimals.
                case "PCD.02":
                    result = "130";
                    if (this.CurrentEntity != null)
                    {
                        drawArea.LayerMng.UnSelectAll();
                        this.CurrentEntity.Selected = true;
                    }
                    this.currentStartZone = 5;
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptA = PDN_Resources.GetString("DGS.Prompt.Quantity");
                    drawArea.DgsMng.EditMng.CurrentKeyboardPromptB = "(2-2)";
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(App.PgmSet.GetToolSettings.LastPCDQuantity, 0, -1);
                    break;

                case "Menu.400.436":
                    this.currentStartZone = 2;
                    // On a lathe the entry starts from the last world display coordinate;
                    // otherwise it starts from "0".
                    if (drawArea.DgsMng.DGS.IsDGSLathe)
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DcmMng.GetLastWorldDisplayCoordinate(true));
                    }
                    else
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    }
                    break;

                case "Menu.620.110":
                    this.currentStartZone = 2;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DcmMng.GetLastWorldDisplayCoordinate(true));
                    break;

                case "Menu.400.437":
                    this.currentStartZone = 2;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    // On a lathe the Y value is entered as a diameter, and StoreFunction halves it
                    // into a negative target, so 50 becomes -25.
                    this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe;
                    break;
                case "Menu.400.437.Edit":
                    this.currentStartZone = 2;
                    // Starts an edit in the edit manager and uses the 105 text layout, which adds
                    // the entry readout.
                    drawArea.DgsMng.EditMng.StartEdit(command);
                    result = "105";
                    break;
                case "Menu.620.112":
                    this.currentStartZone = 2;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DcmMng.GetLastWorldDisplayCoordinate(false));
                    this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe; //makes negative
                    break;

                case "Menu.400.440":
                    this.currentStartZone = 2;
                    // A display Z that is zero starts the entry at "0" rather than a formatted
                    // coordinate.
                    double valueSim = drawArea.DcmMng.GetLastWorldDisplayZCoordinate();
                    if (SurveyMaths.iszero(valueSim) || command == "Menu.620.114")
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    }
                    else
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(valueSim);
                    }
                    break;
                case "Menu.620.114":
                    this.currentStartZone = 2;
                    double valueRim = drawArea.DcmMng.GetLastWorldDisplayZCoordinate();
                    if (SurveyMaths.iszero(valueRim))
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    }
                    else
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(valueRim);
                    }
                    break;



                case "Menu.221.264":
                case "Menu.223.264":
                    // Seeds the stored setting for this command as a coordinate.
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.GetSettingValue(command));
                    this.freezeY_lathe = drawArea.DcmMng.PanMng.GetMandrelExpPosTicks_Y(); //best we can do to lock a lathe's DY since it doesn't have three dimensions
                    break;

                // Seeds the current mandrel cutter width to three decimals; IsValidInput limits it
                // to 1000.
                case "Menu.400.441":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(drawArea.DgsMng.GetMandrelCutterWidth(), 3, -1);
                    break;

                case "Draw.RotateBy":
                    this.currentStartZone = 0;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = App.PgmSet.BearingText(drawArea.DgsMng.DGSReadoutQB);
                    break;

                case "Menu.400.442":
                case "Readout.BearingFrom":
                    this.currentStartZone = 0;
                    // While a cut is active, the readout is zeroed and the empty code makes
                    // ToolStart cancel. Otherwise the bearing readout is offered only when the
                    // last line, PCD bearing or rectangle was posted back.
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        result = "";
                        drawArea.DgsMng.DGSReadoutQB = 0;
                    }

                    if (drawArea.PostBackMng.ContainsData("Last.Line") || drawArea.PostBackMng.ContainsData("Last.PCD.BearingFrom") || drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.BearingTextTrimmedRounded(drawArea.DgsMng.DGSReadoutQB);
                    }
                    else
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    }
                    break;

                case "Menu.400.443":
                case "Readout.Distance":
                    this.currentStartZone = 0;
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        result = "";
                        drawArea.DgsMng.DGSReadoutQD = 0;
                    }

                    if (drawArea.PostBackMng.ContainsData("Last.Line") || drawArea.PostBackMng.ContainsData("Last.Arc") || drawArea.PostBackMng.ContainsData("Last.Circle"))
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceTextTrimmed(drawArea.DgsMng.DGSReadoutQD);
                        if (drawArea.PostBackMng.ContainsData("Last.Line"))
                        {
                            // When the last posted-back entity is a line and the previous tool was
                            // the line tool, the keyboard post command becomes Draw.Line.
                            // ToolStart copies it into FinishPostCommand after this returns.
                            if (previousToolID == (int)Action.ConstructionTool.Line)
                            {
                                drawArea.DgsMng.KeyboardPostCommand = "Draw.Line";
                            }
                        }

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
                        result = "";
                        drawArea.DgsMng.SetReadoutQDXYZ(0, Symbols.Axis.X_Axis);
                    }
                    else
                    {
                        // With the qdx.offset flag set, the DX readout is offered only for a
                        // posted-back point. Without it, a point or a rectangle qualifies.
                        if (drawArea.DgsMng.IsData("qdx.offset"))
                        {
                            if (drawArea.PostBackMng.ContainsData("Last.Point"))
                            {
                                drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.DGSReadoutQDX);
                            }
                        }
                        else if ((drawArea.PostBackMng.ContainsData("Last.Point") || drawArea.PostBackMng.ContainsData("Last.Rectangle")))
                        {
                            drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.DGSReadoutQDX);
                        }

                    }
                    break;

                case "Menu.400.445":
                case "Menu.400.445.Edit":
                case "Readout.DY":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        result = "";
                        drawArea.DgsMng.DGSReadoutQDY = 0;
                        // Cut-active DY returns at once, skipping the lathe diameter handling
                        // below.
                        break;
                    }

                    if (drawArea.PostBackMng.ContainsData("Last.Point") || drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                    {
                        // On a lathe DY is shown as a diameter: a readout of 12.5 shows 25.
                        this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe;
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(this.EditValueAfterFormatting(drawArea.DgsMng.DGSReadoutQDY));
                    }

                    if (drawArea.DgsMng.DGS.IsDGSLathe && drawArea.PostBackMng.ContainsData("Last.Line"))
                    {
                        // For a lathe line, the sign is dropped only when the current edit command
                        // is the QueryPointAndLine.H readout, so -12.5 then shows 25 instead of
                        // -25.
                        this.retainSign = (drawArea.DgsMng.EditMng.CurrentEditCommand != "SetConsoleReadoutsByTool.QueryPointAndLine.H");
                        this.diameterNotRadius = drawArea.DcmMng.DGS.IsDGSLathe;
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(this.EditValueAfterFormatting(drawArea.DgsMng.DGSReadoutQDY));
                    }

                    break;

                case "Menu.400.446":
                case "Menu.400.446.Edit":
                case "Readout.DZ":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        result = "";
                        drawArea.DgsMng.DGSReadoutQDZ = 0;
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.CoordinateTextFull(drawArea.DgsMng.DGSReadoutQDZ);
                    }
                    break;


                case "Menu.400.447":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = "0";
                    break;
                // Seeds the mandrel cutter offset; this parent is parsed with the final-value flag
                // in GetInputData.
                case "Menu.400.448":
                    this.currentStartZone = 4;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.DistanceText(drawArea.DgsMng.GetMandrelCutterOffsetInput(), 3, -1);
                    break;


                case "Menu.340.357":
                    this.currentStartZone = 1;
                    // Tick steps are shown multiplied by 1000, and StoreFunction divides the entry
                    // by 1000: a step of 0.005 shows as 5, and entering 10 stores 0.01.
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(drawArea.DcmMng.DGS.tickStepX * 1000, 5, true, true);
                    break;
                case "Menu.340.358":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(drawArea.DcmMng.DGS.tickStepY * 1000, 5, true, true);
                    break;
                case "Menu.340.359":
                    this.currentStartZone = 1;
                    drawArea.DgsMng.EditMng.CurrentTextEntry = this.App.PgmSet.NumberText(drawArea.DcmMng.DGS.tickStepZ * 1000, 5, true, true);
                    break;

                default:
                    result = "100";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the next keyboard post command after Exit. For File.Rename.02, both it and
        /// FinishPostCommand become File.Rename.03. A Menu command is kept in FinishPostCommand
        /// while the return value is empty. Anything else clears FinishPostCommand.
        /// </summary>
        private string CancelFunction(string command)
        {
            string prefix = "";

            if (command == "File.Rename.02")
            {
                this.FinishPostCommand = prefix = "File.Rename.03";
            }
            else if (command.StartsWith("Menu"))
            {
                this.FinishPostCommand = command;
            }
            else
            {
                this.FinishPostCommand = "";
            }

            return prefix;
        }

        /// <summary>
        /// Applies the accepted value for the command that opened the keyboard and returns the next
        /// keyboard post command. The distance is converted from user units once, as cmdValue, and
        /// most branches store that; tick steps use the raw input, and counts use
        /// quantityValueInput.
        /// </summary>
        private string StoreFunction(DrawAreaControl drawArea, string command, string next)
        {
            string prefix = "";
            double cmdValue = App.PgmSet.ConvertDistanceFromUser(this.distanceValueInput);

            switch (command)
            {

                case "100":
                case "105":
                case "120":
                case "130":
                case "135":
                    // For the direct layout codes, the edit manager stores the text and supplies
                    // the follow-up command, but only when none is set yet. That command is then
                    // posted with a delay rather than sent.
                    if (String.IsNullOrEmpty(FinishPostCommand))
                    {
                        this.FinishPostCommand = drawArea.DgsMng.EditMng.StoreEditData(this.EndText, this.distanceValueInput);
                    }
                    this.sendNextCommand = false;
                    break;

                case "PCD.01":
                    App.PgmSet.GetToolSettings.LastPCDDiameter = cmdValue;
                    // PCD.01 only records the diameter and passes the incoming post command
                    // through, so the flow continues to the quantity step.
                    prefix = next;
                    break;
                case "PCD.02":
                    if (this.CurrentEntity != null)
                    {
                        App.PgmSet.GetToolSettings.LastPCDQuantity = this.quantityValueInput;
                        drawArea.ResetAfterConsoleSelection();
                        // The stored quantity is cast to int, so 5.7 gives 5 copies. The circle's
                        // point numbers, in the order 0, 2, 1, are posted back as the last PCD,
                        // which a later bearing edit can act on.
                        CreatePCDEntities(drawArea, this.CurrentEntity, (int)App.PgmSet.GetToolSettings.LastPCDQuantity, App.PgmSet.GetToolSettings.LastPCDDiameter, 360, true);
                        if (this.nearestCircleChosen)
                        {
                            drawArea.Owner.ShowBalloon("DGS.Select.Circle");
                            this.nearestCircleChosen = false;
                        }
                        drawArea.DgsMng.DGSReadoutQB = 360;
                        drawArea.PostBackMng.Add(new string[] { "Last.PCD.BearingFrom", TextXML.CreateName(this.CurrentEntity.GetPointNo(0), this.CurrentEntity.GetPointNo(2), this.CurrentEntity.GetPointNo(1)) }, true);
                    }
                    break;

                case "Menu.300.311.Hold":
                case "Menu.300.311.Hold.B":
                    App.PgmSet.GetToolSettings.LastDGSSawLength = cmdValue;
                    // The follow-up command carries the input rounded to six digits: 125 gives
                    // "Menu.300.311.Hold.000125", and 12.6 gives "….000013".
                    FinishPostCommand = prefix = command + "." + this.distanceValueInput.ToString("000000");
                    this.sendNextCommand = false;
                    break;


                case "Menu.251.474":
                    App.PgmSet.GetToolSettings.LastDGSSawWidth = cmdValue;
                    break;

                case "Menu.900.936":
                case "Draw.Segments":
                    App.PgmSet.GetToolSettings.LastToolSegments = this.quantityValueInput;
                    // Returning the command itself restarts the same drawing command with the
                    // stored value.
                    prefix = command;
                    break;

                case "Menu.900.937":
                case "Draw.Segment":
                    App.PgmSet.GetToolSettings.LastToolSegmentDistance = cmdValue;
                    prefix = command;
                    break;

                case "Arc.TangentTwoLine":
                case "DGS.Draw.Chamfer":
                    App.PgmSet.GetToolSettings.LastToolRadius = cmdValue;
                    // The returned command is the command with "Step.2" appended, for example
                    // "Arc.TangentTwoLineStep.2".
                    prefix = command + "Step.2";
                    break;


                case "Menu.400.436":
                case "Menu.620.110":
                    drawArea.SetMandrelTargetPoint(cmdValue, Symbols.Axis.X_Axis);

                    // A posted-back point has its X changed at once. Without one, an active cut
                    // has its zoom reset and its path cleared.
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Point.X", drawArea.PostBackMng.Get("Last.Point"));
                    }
                    else if (drawArea.DgsMng.IsCutActive)
                    {
                        drawArea.PostCommand("View.Zoom.Reset", 50);
                        drawArea.PostCommand("20.Clear.Path", 100);
                    }
                    break;

                case "Menu.400.437":
                case "Menu.620.112":
                    // In diameter mode the target is minus half the absolute value: both 50 and
                    // -50 give -25.
                    drawArea.SetMandrelTargetPoint((this.diameterNotRadius) ? Math.Abs(cmdValue) / -2.0 : cmdValue, Symbols.Axis.Y_Axis);
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Point.Y", drawArea.PostBackMng.Get("Last.Point"));
                    }
                    drawArea.DgsMng.SetData("readout.tcmd.dro", PDN_Resources.GetString("DGS.DRO.Mode.Only"));
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        drawArea.PostCommand("View.ZoomIn", 50);
                        drawArea.PostCommand("20.Clear.Path", 100);
                    }
                    break;

                case "Menu.400.437.Edit":
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Point.Code", drawArea.PostBackMng.Get("Last.Point"));
                    }
                    break;

                case "Menu.400.440":
                case "Menu.620.114":
                    drawArea.SetMandrelTargetPoint(cmdValue, Symbols.Axis.Z_Axis);
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Point.Z", drawArea.PostBackMng.Get("Last.Point"));
                    }
                    break;

                case "Menu.221.264":
                case "Menu.223.264":
                    // A zero entry leaves the setting and reference point untouched. Otherwise the
                    // reference is set from half the value (80 gives 40) together with the frozen
                    // Y ticks.
                    if (!SurveyMaths.iszero(cmdValue))
                    {
                        drawArea.DgsMng.SetSettingValue(command, cmdValue);
                        double doubleH = cmdValue / 2.0;
                        drawArea.SetMandrelRefPointZero(command, doubleH, this.freezeY_lathe, Symbols.LatheAxis.H, (command == "Menu.221.264"));
                    }
                    break;

                case "Menu.400.441":
                case "Menu.400.447":
                    if (drawArea.DgsMng.IsCutActive)
                    {
                        // During a cut, entries below 0.5, including negatives, set the width to
                        // 1, so 0.3 and -2 both give 1 while 0.8 gives 0.8. Zero sets nothing, so
                        // nothing is saved. When no cut is active, the absolute value is stored
                        // even when it is zero.
                        bool widthSet = false;
                        if (!SurveyMaths.iszero(cmdValue))
                        {
                            if (cmdValue < .5)
                            {
                                widthSet = drawArea.DgsMng.SetMandrelCutterWidth(1);
                            }
                            else
                            {
                                widthSet = drawArea.DgsMng.SetMandrelCutterWidth(Math.Abs(cmdValue));
                            }
                        }

                        if (widthSet)
                        {
                            drawArea.PostCommand("Save.Config", 50);
                            drawArea.PostCommand("Menu.400.433", 1000);
                        }
                    }
                    else
                    {
                        drawArea.DgsMng.SetMandrelCutterWidth(Math.Abs(cmdValue));
                    }
                    drawArea.ZoomDGS();
                    drawArea.PostCommand("30.Reset.Or.Redraw", 200);
                    break;
                case "Menu.340.357":
                    // A zero entry keeps the current tick step, but the setting is still toggled.
                    if (!SurveyMaths.iszero(this.distanceValueInput))
                    {
                        drawArea.DcmMng.DGS.tickStepX = (float)(this.distanceValueInput / 1000);
                    }
                    drawArea.ToggleDGSSetting(command);
                    break;
                case "Menu.340.358":
                    if (!SurveyMaths.iszero(this.distanceValueInput))
                    {
                        drawArea.DcmMng.DGS.tickStepY = (float)(this.distanceValueInput / 1000);
                    }
                    drawArea.ToggleDGSSetting(command);
                    break;
                case "Menu.340.359":
                    if (!SurveyMaths.iszero(this.distanceValueInput))
                    {
                        drawArea.DcmMng.DGS.tickStepZ = (float)(this.distanceValueInput / 1000);
                    }
                    drawArea.ToggleDGSSetting(command);
                    break;

                case "Draw.RotateBy":
                    drawArea.DgsMng.SetReadoutValueInputByUser("Readout.BearingFrom", cmdValue, quantityValueInput);
                    prefix = next;
                    break;

                // Only the first posted-back entity found is edited, checked in the order line,
                // arc, PCD, rectangle.
                case "Readout.BearingFrom":
                case "Menu.400.442":
                    drawArea.DgsMng.SetReadoutValueInputByUser("Readout.BearingFrom", cmdValue, quantityValueInput);
                    if (drawArea.PostBackMng.ContainsData("Last.Line"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Line.BearingFrom", drawArea.PostBackMng.Get("Last.Line"));
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Arc"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Arc.BearingFrom", drawArea.PostBackMng.Get("Last.Arc"));
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.PCD.BearingFrom"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.PCD.BearingFrom", drawArea.PostBackMng.Get("Last.PCD.BearingFrom"));
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Rectangle.BearingFrom", drawArea.PostBackMng.Get("Last.Rectangle"));
                    }
                    break;

                case "Menu.400.443":
                case "Readout.Distance":
                    drawArea.DgsMng.SetReadoutValueInputByUser(command, cmdValue, quantityValueInput);
                    if (drawArea.PostBackMng.ContainsData("Last.Line"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Line.Distance", drawArea.PostBackMng.Get("Last.Line"));
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Arc"))
                    {
                        // An arc distance becomes the last radius and restarts the tangent arc
                        // tool before the arc itself is edited.
                        App.PgmSet.GetToolSettings.LastToolRadius = cmdValue;
                        drawArea.ToolStart((int)Action.ConstructionTool.TangentTwoLineArc);
                        if (drawArea.PostBackMng.ContainsData("Last.Arc"))
                        {
                            //this only changes from the new start of tool
                            this.ChangeEntityNow(drawArea, "Last.Arc.Radius", drawArea.PostBackMng.Get("Last.Arc"));
                        }
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Circle"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Circle.Diameter", drawArea.PostBackMng.Get("Last.Circle"));
                    }
                    break;

                case "Menu.400.444":
                case "Menu.400.444.Edit":
                case "Readout.DX":
                    drawArea.DgsMng.SetReadoutQDXYZ(cmdValue, Symbols.Axis.X_Axis);
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Point.X", drawArea.PostBackMng.Get("Last.Point"));
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Rectangle.X", drawArea.PostBackMng.Get("Last.Rectangle"));
                    }
                    break;

                case "Menu.400.445":
                case "Menu.400.445.Edit":
                case "Readout.DY":
                    // In diameter mode the stored DY is half the absolute entry: 25 and -25 both
                    // give 12.5.
                    drawArea.DgsMng.DGSReadoutQDY = (this.diameterNotRadius) ? Math.Abs(cmdValue / 2.0) : cmdValue;
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Point.Y", drawArea.PostBackMng.Get("Last.Point"));
                    }
                    else if (drawArea.PostBackMng.ContainsData("Last.Rectangle"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Rectangle.Y", drawArea.PostBackMng.Get("Last.Rectangle"));
                    }
                    else if (drawArea.DgsMng.DGS.IsDGSLathe && drawArea.PostBackMng.ContainsData("Last.Line"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Line.Diameter", drawArea.PostBackMng.Get("Last.Line"));
                    }
                    break;

                case "Menu.400.446":
                case "Menu.400.446.Edit":
                case "Readout.DZ":
                    drawArea.DgsMng.DGSReadoutQDZ = cmdValue;
                    if (drawArea.PostBackMng.ContainsData("Last.Point"))
                    {
                        this.ChangeEntityNow(drawArea, "Last.Point.Z", drawArea.PostBackMng.Get("Last.Point"));
                    }
                    break;

                case "Menu.251.473":
                    break;
                default:
                    drawArea.DgsMng.SetReadoutValueInputByUser(command, cmdValue, quantityValueInput);
                    break;
            }

            // An explicit prefix wins. With none, the incoming command is passed on only when it
            // starts with "Menu"; otherwise an empty string is returned and the follow-up chain
            // ends.
            if (String.IsNullOrEmpty(prefix))
            {
                if (next.StartsWith("Menu"))
                {
                    return next;
                }
            }

            return prefix;
        }

    }
}
