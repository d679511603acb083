/*
 * Maps presses on console button images to tool commands, using button and button-bar definitions
 * loaded from embedded XML and filtered by product. A left mouse-down goes through
 * SelectToolOnMouseDownLeftDgs, which snaps to a button image and resolves its configured entry
 * into the LastButtonPressed fields. ProcessButtonClickedAndCloseTool and SelectAndRefreshView
 * then decide latching, tool closing and the selected look, and TranslateCommand turns the press
 * into a routed command once. StartToolAfterMouseDown handles buttons that live on a button bar.
 * LoadButtons must run before LoadButtonBars and before any press, since both the bar setup and
 * the button lookup read the button set; where a key has no configured entry, static key tests
 * supply its flags instead.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using FileHelpers;

using JaltaRa;
using Base;
using File_MCD;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Holds the state of the most recent console button press, plus the previous non-repeatable
    /// one, so each later step of the same click reads the same resolved button.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConsoleMenuAndButtonManager
    {
        /// <summary>
        /// Reused for every press: cleared at the start of each mouse-down and filled by the snap,
        /// so LastEntity is the image hit by the latest press, or null when nothing was hit.
        /// </summary>
        protected EntitySelectionBag selectionObjects = new EntitySelectionBag();
        /// <summary>
        /// World and screen positions of the latest press, copied in place from the touch state on
        /// every mouse-down.
        /// </summary>
        protected PointD LastPointWorld = new PointD();
        protected PointI LastClickPoint = new PointI();
        /// <summary>
        /// Command string of the last non-repeatable button, kept alongside previousCb so
        /// StartToolAfterMouseDown can fall back to it after a repeatable key such as a keyboard or
        /// readout key.
        /// </summary>
        protected string previousLastButtonPressedKey = "";

        /// <summary>
        /// Entity ID of the pressed button image; -1 means no valid press, which is what IsValid
        /// tests and what ClearButton restores.
        /// </summary>
        public int LastButtonPressedEntityId = -1;
        public string LastButtonPressedCommandString = "";

        /// <summary>
        /// Chosen in SetButton: WorldTool by default, a bar open or rotate command, or the
        /// configured post or hold command; ClearButton sets it to 0.
        /// </summary>
        public int LastButtonPressedCommandId = -1;
        /// <summary>
        /// Set once TranslateCommand has produced the command for this press, so a second call
        /// returns null; SetButton and ClearButton reset it.
        /// </summary>
        public bool LastButtonPressedCommandComplete;
        public bool LastButtonPressedWasHeld;
        public bool LastButtonPressedMultiTouch;
        public bool LastButtonPressedSelected;
        /// <summary>
        /// Selected state the image had at the moment it was pressed, before SelectAndRefreshView
        /// toggles it.
        /// </summary>
        public bool LastButtonPressedSelectedWhenClicked;

        /// <summary>
        /// Outputs read by the caller: whether the running tool should close, and whether that
        /// close comes from un-latching on mouse-down. Both are reset to false on every mouse-down.
        /// </summary>
        public bool CloseCurrentToolNow;
        public bool CloseCurrentToolNowOnMouseDown;

        public bool ConsoleButtonBarDisplayed;
        /// <summary>
        /// Set when a hold rotates a button bar, which also makes IsButtonToStayOn true for
        /// configured buttons; cleared on every mouse-down.
        /// </summary>
        public bool LastButtonSkipRedraw;
        /// <summary>
        /// Global switch set through SetConsoleButtonRedrawAllowed; while true,
        /// ViewRefreshForButton does nothing.
        /// </summary>
        public bool AllButtonsSkipRedraw;
        /// <summary>
        /// Key of the first button of the bar last opened without switching buttons, or empty.
        /// </summary>
        public string LastButtonBarFirstButtonKey = "";

        public bool IsValid { get { return this.LastButtonPressedEntityId > -1; } }
        /// <summary>
        /// The configured MultiTouch flag wins when the button has an entry; otherwise the image's
        /// own flag recorded in SetButton.
        /// </summary>
        public bool IsMulti { get { return this.cb == null ? this.LastButtonPressedMultiTouch : this.cb.MultiTouch;  } }
        /// <summary>
        /// With a configured entry its PostEvent flag decides; otherwise keyboard keys and other
        /// keyboard or menu choices give false, and every other key gives true.
        /// </summary>
        public bool IsPostEvent
        {
            get
            {
                if (this.cb != null)
                    return this.cb.PostEvent;

                if (ConsoleMenuAndButtonManager.IsKeyboardKey(this.LastButtonPressedCommandString))
                    return false;

                return !ConsoleMenuAndButtonManager.IsKeyboardOrMenuChoice(this.LastButtonPressedCommandString);
            }
        }
        /// <summary>
        /// Configured CloseToolsOnTouch when known, otherwise the key list in
        /// IsCurrentToolToBeStopped, where unlisted keys default to stopping the tool.
        /// </summary>
        public bool IsToolToBeStopped { get { return this.cb == null ? ConsoleMenuAndButtonManager.IsCurrentToolToBeStopped(this.LastButtonPressedCommandString) : this.cb.CloseToolsOnTouch; } }

        /// <summary>
        /// Forced true once StartToolAfterMouseDown has swapped a bar button into its opener slot;
        /// otherwise the configured flag, and false for unconfigured buttons.
        /// </summary>
        public bool RebuildAfterClick
        {
            get
            {
                if (this.RebuildRequiredAfterPopUpMenu)
                    return true;
                else
                    return this.cb == null ? false : this.cb.RebuildAfterClick;
            }
        }

        /// <summary>
        /// Whether the image stays selected after the press. For configured buttons a bar rotation
        /// also counts; for an unconfigured key starting Menu.100 the result is false.
        /// </summary>
        public bool IsButtonToStayOn
        {
            get
            {
                if (this.cb == null)
                    return ConsoleMenuAndButtonManager.IsImageToBeSelectedAfterButtonPress(this.LastButtonPressedCommandString);
                else
                    return this.cb.KeepSelectedAfterClick || this.LastButtonSkipRedraw;
            }
        }

        /// <summary>
        /// Prompt, keyboard and readout buttons leave the tracker alone; every other press asks for
        /// a reset.
        /// </summary>
        public bool IsTrackerResetRequired { get { return !this.IsPromptKeyboardOrReadout(); } }

        /// <summary>
        /// Tool name from the configured entry, null when the pressed button has none.
        /// </summary>
        public string DrawToolCommand { get { return this.cb == null ? null : this.cb.DrawTool; } }
        #region Cached Form Update

        /// <summary>
        /// Tests the parent menu id recorded on the last form change.
        /// </summary>
        public bool IsMenuParentCachableForm { get { return ConsoleMenuAndButtonManager.IsParentCachableForm(this.currentParentId); } }

        /// <summary>
        /// True only when both the recorded parent form and the given menu, converted with
        /// Utility.GetConsoleId, are in the cachable set.
        /// </summary>
        public bool IsMenuParentAndCurrentFormCachable(string currentMenu)
        {
            return this.IsMenuParentCachableForm && ConsoleMenuAndButtonManager.IsParentCachableForm(Utility.GetConsoleId(currentMenu));
        }

        /// <summary>
        /// Fixed set of menu ids whose forms are cached. On these, pressing a latched button does
        /// not close the tool, and LoadAllControls does not register missing buttons.
        /// </summary>
        public static bool IsParentCachableForm(int currentMenuId)
        {
            switch(currentMenuId)
            {
                case 100:
                case 200:
                case 201:
                case 202:
                case 203:
                case 901:
                case 902:
                case 903:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Parent menu id and name, updated in SelectToolOnMouseDownLeftDgs only when the current
        /// menu name changes; the id scopes the button lookup in SetButton.
        /// </summary>
        private int currentParentId;
        private string currentParentForm = "";
        /// <summary>
        /// Set by StartToolAfterMouseDown after a bar switch, which makes RebuildAfterClick true.
        /// </summary>
        public bool RebuildRequiredAfterPopUpMenu;

        #endregion
       
        public ConsoleMenuAndButtonManager()
        {
        }

        /// <summary>
        /// Layer returned by the last snap, null when the press missed every console layer;
        /// AllowLockedTool checks its lock state.
        /// </summary>
        protected Layer LastConsoleLayer;
        /// <summary>
        /// Button bar definitions from LoadButtonBars; GetConsoleButtonBar() treats a null value as
        /// no bar.
        /// </summary>
        protected CommonSettings.ConsoleButtonManager cbbs;
        /// <summary>
        /// Button definitions from LoadButtons; SetButton, LoadAllControls and LoadButtonBars
        /// dereference it, so it has to be loaded first.
        /// </summary>
        protected CommonSettings.ConsoleButtons cbs;
        /// <summary>
        /// Configured entry for the current press, or null when the pressed key has none;
        /// previousCb keeps the last entry that was not a repeatable key.
        /// </summary>
        protected CommonSettings.ConsoleButton cb;
        protected CommonSettings.ConsoleButton previousCb;

        /// <summary>
        /// Decides, after a mouse-down, which button stays selected and what the button bar shows.
        /// Returns the key of a button that stays selected, the first bar button's key when the bar
        /// swaps buttons on open, or null.
        /// </summary>
        public string StartToolAfterMouseDown(DrawAreaControl drawArea)
        {
            CommonSettings.ConsoleButtonBar cbb = null;
            string cmd = this.LastButtonPressedCommandString;
            bool keepSelected = false;

            // A repeatable key or an empty command does not replace the active tool, so the
            // previous non-repeatable button and its key are used instead.
            if (this.cb != null && !this.cb.RepeatableKey && !string.IsNullOrEmpty(cmd))
            {
                keepSelected = this.cb.KeepSelectedAfterClick;

                // Only a non-starter button that belongs to a bar looks up its bar; a starter, or
                // a button on no bar, marks the bar as no longer displayed.
                if (!this.cb.IsButtonBarStarter && this.cb.IsOnButtonBar)
                    cbb = this.GetConsoleButtonBar(this.cb.ButtonBarParentId, this.cb.ButtonBarId);
                else
                    ConsoleButtonBarDisplayed = false;
            }
            else if (this.previousCb != null)
            {
                cmd = this.previousLastButtonPressedKey;
                keepSelected = this.previousCb.KeepSelectedAfterClick;

                if (!this.previousCb.IsButtonBarStarter && this.previousCb.IsOnButtonBar)
                    cbb = this.GetConsoleButtonBar(this.previousCb.ButtonBarParentId, this.previousCb.ButtonBarId);
            }

            if(cbb != null)
            {
                this.LastButtonBarFirstButtonKey = "";

                // Switching bar: the chosen button's image is written into the console entity of
                // the bar's first button, so the opener slot now shows the chosen tool, and the
                // method returns at once. If that entity is not found, flow falls through to the
                // keepSelected return.
                if (cbb.SwitchButtonsOnOpen)
                {
                    CommonSettings.ConsoleButton cbp = cbb.GetFirstButton();

                    if (cbp != null)
                    {
                        LayerTypeConsole layerConsole = drawArea.LayerMng.GetConsoleLayer();
                        DrawImage entity = layerConsole.GraphicEntities.GetConsoleButton(cbp.GetFormattedFileName());

                        if (entity != null)
                        {
                            layerConsole.SetConsoleImageToEntity(drawArea.DgsMng, entity, 'A', cmd);

                            // The image key is the command plus the .10.png suffix, so a cmd of
                            // Menu.400.411 gives Menu.400.411.10.png.
                            entity.SetImageKeyFilename(cmd + ".10.png");

                            drawArea.SelectConsoleButton(cmd);

                            // Forces RebuildAfterClick so the console is rebuilt with the swapped
                            // image.
                            RebuildRequiredAfterPopUpMenu = true;
                            ConsoleButtonBarDisplayed = false;

                            return cbp.GetFormattedFileName();
                        }
                    }
                }
                else
                {
                    // Non-switching bar: the bar's first button is remembered and selected, and a
                    // full redraw is posted with the argument 20.
                    CommonSettings.ConsoleButton cbp = cbb.GetFirstButton();

                    if (cbp != null)
                    {
                        this.LastButtonBarFirstButtonKey = cbp.GetFormattedFileName();
                        drawArea.SelectConsoleButton(this.LastButtonBarFirstButtonKey);
                        drawArea.PostCommandReDrawAll(20);
                    }
                }
            }

            // Buttons that stay on after a click hand their command back for selection; all others
            // return null.
            if (keepSelected)
            {
                return cmd;
            }

            return null;
        }

        /// <summary>
        /// Handles a left mouse-down on the console: resets per-press state, snaps to a button
        /// image and resolves it. Returns true when a button image was hit.
        /// </summary>
        public bool SelectToolOnMouseDownLeftDgs(DrawAreaControl drawArea)
        {
            this.selectionObjects.Clear();

            this.LastButtonSkipRedraw = false;
            this.LastButtonPressedSelectedWhenClicked = false;

            int cnt = 0;
            // Fills selectionObjects with the hit DrawImage and returns the layer it came from, or
            // null when none was found.
            this.LastConsoleLayer = drawArea.LayerMng.SnapToConsoleButtonEntity(typeof(DrawImage), this.selectionObjects, ref cnt);

            this.LastPointWorld.Copy(drawArea.DcmMng.Touch.WorldPoint);
            this.LastClickPoint.Copy(drawArea.DcmMng.Touch.ScreenPoint);

            this.CloseCurrentToolNow = false;
            this.CloseCurrentToolNowOnMouseDown = false;

            // The parent id is recomputed only when the menu name changes, so repeated presses on
            // one form reuse it.
            bool formChanged = this.currentParentForm != drawArea.DgsMng.CurrentMenu;
            if (formChanged)
            {
                this.currentParentForm = drawArea.DgsMng.CurrentMenu;
                this.currentParentId = CommonSettings.ConsoleButton.GetId(this.currentParentForm);
            }

            // On a miss the press state is cleared, so IsValid becomes false.
            bool gotHit = this.selectionObjects.Count != 0;
            if (gotHit)
            {
                this.SetButton(this.selectionObjects.LastEntity, drawArea, false);
            }
            else
            {
                this.ClearButton();

                // The snap found no console layer, so when a console is available LockLayer is
                // called on the console layer with false.
                if (this.LastConsoleLayer == null)
                {
                    if (drawArea.IsConsoleAvailable)
                        drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
                }
            }

            // A hit on a new form, or on a key with no configured entry, registers entries for all
            // console images on non-cachable forms. SetButton has already run, so the new entries
            // take effect only from the next press.
            if ((gotHit && formChanged) || (gotHit && this.cb == null))
            {
                if (!this.IsMenuParentCachableForm)
                    this.LoadAllControls(drawArea);
            }

            return gotHit;
        }

        /// <summary>
        /// Mouse-down overload: treats the press as a fresh down without hold.
        /// </summary>
        public bool ProcessButtonClickedAndCloseTool(DrawAreaControl drawArea)
        {
            return this.ProcessButtonClickedAndCloseTool(drawArea, true, false);
        }
        /// <summary>
        /// Decides whether this press un-latches an already selected tool and, if not, whether the
        /// running tool must close. Returns true when the press un-latched, and the button is then
        /// cleared. With clickAndHold the button is resolved again so the hold command id replaces
        /// the click one.
        /// </summary>
        public bool ProcessButtonClickedAndCloseTool(DrawAreaControl drawArea, bool downNow, bool clickAndHold)
        {
            bool isLatchedTool = drawArea.ToolMng.SelectMng.IsIDSelected(this.LastButtonPressedEntityId, this.LastButtonPressedCommandString);
            bool done = false;

            if (downNow)
            {
                // Un-latching needs all three: the select manager already holds this id and
                // command, the image was selected when pressed, and the button is not multi-touch.
                // On cachable forms nothing closes and done stays false.
                if (isLatchedTool && this.LastButtonPressedSelected && !this.LastButtonPressedMultiTouch)
                {
                    if (this.LastButtonPressedSelected)
                        this.selectionObjects.LastEntity.Selected = false;

                    this.CloseCurrentToolNow = this.CloseCurrentToolNowOnMouseDown = !this.IsMenuParentCachableForm;
                    done = !this.IsMenuParentCachableForm;
                }
            }

            // Runs when no un-latch happened and the console layer lock permits this button.
            if (!done && this.AllowLockedTool())
            {
                // Keyboard and menu choices, and presses on cachable forms, do not change
                // CloseCurrentToolNow here.
                if (!this.IsMenuParentCachableForm && !ConsoleMenuAndButtonManager.IsKeyboardOrMenuChoice(this.LastButtonPressedCommandString))
                {
                    this.CloseCurrentToolNow = this.IsToolToBeStopped;
                }

                DrawImage img = (DrawImage)this.selectionObjects.LastEntity;

                // Records the pressed button's screen rectangle with DcmMng.
                if(img != null)
                    drawArea.DcmMng.SetLastConsoleButtonRectangle(img.ScreenLocation.X, img.ScreenLocation.Y, img.ScreenWidth, img.ScreenHeight);
            }

            if (done)
            {
                if (!this.IsMenuParentCachableForm)
                {
                    // The draw area decides whether unselecting this command closes its tool.
                    this.CloseCurrentToolNow = drawArea.CloseSelectedToolAfterUnselect(this.LastButtonPressedCommandString);
                }

                this.ClearButton();
            }
            else
            {
                if(clickAndHold)
                    this.SetButton(this.selectionObjects.LastEntity, drawArea, clickAndHold);
            }

            return done;
        }

        /// <summary>
        /// Toggles the pressed image's selected state and repaints it. A button that stays on is
        /// registered with ToolMng when it becomes selected; a button that does not stay on is
        /// still repainted as selected, but LastButtonPressedSelected is cleared at the end.
        /// </summary>
        public void SelectAndRefreshView(DrawAreaControl drawArea)
        {
            bool keepSelected = this.IsButtonToStayOn;

            if(this.selectionObjects.LastEntity != null)
            {
                if (!this.LastButtonPressedSelected)
                {
                    if (keepSelected)
                        drawArea.ToolMng.AddSelectedTool(this.LastButtonPressedEntityId, this.LastButtonPressedCommandString);

                    this.selectionObjects.LastEntity.Selected = true;
                }
                else
                    this.selectionObjects.LastEntity.Selected = false;
                    
                // Mirrors the entity's new state; false when no image was hit.
                this.LastButtonPressedSelected = this.selectionObjects.LastEntity.Selected;
            }
            else
                this.LastButtonPressedSelected = false;

            if (this.LastButtonPressedSelected)
            {
                // The selected button is excluded, by its ID, from the selection manager's hit
                // test before the repaint.
                drawArea.ToolMng.SelectMng.SkipSelectionTestId = this.selectionObjects.LastEntity.ID;
                this.ViewRefreshForButton(drawArea);
            }

            if (!keepSelected && this.LastButtonPressedSelected)
                this.LastButtonPressedSelected = false;
        }

        /// <summary>
        /// Resolves the pressed image into the LastButtonPressed fields and the configured entry
        /// cb. HoldMouseDownOnly selects hold behaviour: the hold command id and the bar rotate or
        /// open-on-hold rules.
        /// </summary>
        private void SetButton(Entity obj, DrawAreaControl drawArea, bool HoldMouseDownOnly)
        {
            this.LastButtonPressedCommandComplete = false;

            // The outgoing entry is saved as previous only when it is not a repeatable key, so
            // keyboard or readout presses never displace the last real tool.
            if(this.cb != null && !this.cb.RepeatableKey)
            {
                this.previousCb = this.cb;
                this.previousLastButtonPressedKey = this.LastButtonPressedCommandString;
            }

            DrawImage i = (DrawImage)this.selectionObjects.LastEntity;
            if (i != null)
            {
                this.LastButtonPressedEntityId = (int)i.ID;
                this.LastButtonPressedCommandId = ((int)(DPoint.ControlCommandType.WorldTool));
                this.LastButtonPressedCommandString = i.GetCleanFileName();
                this.LastButtonPressedMultiTouch = i.IsMultiTouch;
                this.LastButtonPressedSelected = this.LastButtonPressedSelectedWhenClicked = i.Selected;

                // An image not yet measured gets its screen size computed here, since
                // ViewRefreshForButton and the rectangle recording use it.
                if (i.ScreenWidth == 0)
                    i.SetScreenDimensions(drawArea.DcmMng, false);

                // Lookup is scoped to the current parent menu first, then by key alone; with no
                // match cb stays null and the command id stays WorldTool.
                this.cb = cbs.GetButton(this.currentParentId, this.LastButtonPressedCommandString);
                if (this.cb == null)
                    this.cb = cbs.GetButton(this.LastButtonPressedCommandString);

                if(this.cb != null)
                {
                    this.LastButtonPressedMultiTouch = this.cb.MultiTouch;
                    bool foundBar = false;

                    // Bar starters: on hold, a rotating bar wins over one that opens on hold; on a
                    // plain click the bar opens only when it is not set to open on hold. A bar
                    // with OpenOnHoldOrClick true therefore opens on hold, while a click falls
                    // through to PostCommandId.
                    if (this.cb.IsButtonBarStarter)
                    {
                        CommonSettings.ConsoleButtonBar cbb = this.GetConsoleButtonBar();

                        if(cbb != null)
                        {
                            if(HoldMouseDownOnly)
                            {
                                if (cbb.RotateOnHoldOrClick)
                                {
                                    this.LastButtonPressedCommandId = ((int)(DPoint.ControlCommandType.RotateButtonBar));
                                    this.LastButtonSkipRedraw = true;
                                    foundBar = true;
                                }
                                else if(cbb.OpenOnHoldOrClick)
                                {
                                    this.LastButtonPressedCommandId = ((int)(DPoint.ControlCommandType.OpenButtonBar));
                                    foundBar = true;
                                }
                            }
                            else
                            {
                                if(!cbb.OpenOnHoldOrClick)
                                {
                                    this.LastButtonPressedCommandId = ((int)(DPoint.ControlCommandType.OpenButtonBar));
                                    foundBar = true;
                                }
                            }
                        }
                    }

                    // Not handled as a bar action: a hold uses the configured hold command and a
                    // click the post command.
                    if (!foundBar)
                    {
                        if (HoldMouseDownOnly)
                        {
                            this.LastButtonPressedCommandId = this.cb.OnHoldCommandId;
                        }
                        else
                        {
                            this.LastButtonPressedCommandId = this.cb.PostCommandId;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A false argument suppresses every button repaint in ViewRefreshForButton.
        /// </summary>
        public void SetConsoleButtonRedrawAllowed(bool allowRedrawOnClick)
        {
            AllButtonsSkipRedraw = !allowRedrawOnClick;
        }

        /// <summary>
        /// Repaints only the pressed button's screen rectangle, lifting any view-refresh suspension
        /// first. On Android, unless a paint pause is active, DoEvents(50) is called so the repaint
        /// is processed.
        /// </summary>
        public void ViewRefreshForButton(DrawAreaControl drawArea)
        {
            if (this.selectionObjects.LastEntity != null && !this.AllButtonsSkipRedraw)
            {
                DrawImage i = (DrawImage)this.selectionObjects.LastEntity;

                drawArea.DcmMng.PaintMng.SuspendViewRefresh = false;

                drawArea.ViewRefresh((int)i.ScreenLocation.X, (int)i.ScreenLocation.Y, (int)i.ScreenWidth, (int)i.ScreenHeight);

                if (Base.Platform.IsAndroid && !drawArea.DcmMng.PaintMng.IsAnyPauseActive)
                    Base.Platform.DoEvents(50);
            }
        }

        /// <summary>
        /// Resets the press to the invalid state; cb and previousCb are left as they are, so
        /// properties that read cb still reflect the last resolved button.
        /// </summary>
        public void ClearButton()
        {
            this.LastButtonPressedEntityId = -1;
            this.LastButtonPressedCommandString = "";
            this.LastButtonPressedMultiTouch = false;
            this.LastButtonPressedSelected = false;
            this.LastButtonPressedCommandId = 0;
            this.LastButtonPressedCommandComplete = false;
        }

        /// <summary>
        /// Produces the routed command for the current press once; later calls return null until a
        /// new press resets LastButtonPressedCommandComplete. With PostCommandId 5, OnHoldCommandId
        /// 7 and a DrawTool set, id 7 routes DrawTool with rotate true, id 5 routes it with rotate
        /// false, and any other id routes the raw key with the consumed LastButtonPressedWasHeld
        /// flag.
        /// </summary>
        public string TranslateCommand(int id)
        {
            string fullCommand;

            if (this.LastButtonPressedCommandComplete)
                return null;

            bool rotate = this.LastButtonPressedWasHeld;
            string simpleCommand = "";
            this.LastButtonPressedWasHeld = false;

            if(this.cb != null)
            {
                if (this.cb.PostCommandId == id || this.cb.OnHoldCommandId == id)
                {
                    rotate = this.cb.OnHoldCommandId == id;
                    // A rotating bar starter returns its bar's first DrawTool directly, without
                    // routing and without marking the press complete.
                    if (this.cb.IsButtonBarStarter)
                    {
                        CommonSettings.ConsoleButtonBar cbb = this.GetConsoleButtonBar();
                        if (cbb != null && cbb.RotateOnHoldOrClick)
                            return cbb.GetFirstButton().DrawTool;
                    }

                    // A configured DrawTool takes precedence; an empty one falls back to the image
                    // key.
                    simpleCommand = !string.IsNullOrEmpty(this.cb.DrawTool) ? this.cb.DrawTool : this.LastButtonPressedCommandString;
                }
                else
                {
                    simpleCommand = this.LastButtonPressedCommandString;
                }
            }
            else
            {
                simpleCommand = this.LastButtonPressedCommandString;
            }

            this.LastButtonPressedCommandComplete = true;

            fullCommand = Routing.GetFullCommand(simpleCommand, rotate);

            return fullCommand;
        }

        /// <summary>
        /// Bar of the current button, or null when bars are not loaded or no button is resolved.
        /// </summary>
        public CommonSettings.ConsoleButtonBar GetConsoleButtonBar()
        {
            if (this.cbbs != null && this.cb != null)
                return cbbs.GetButtonBar(this.cb.ButtonBarParentId, this.cb.ButtonBarId);
            else
                return null;
        }

        public CommonSettings.ConsoleButtonBar GetConsoleButtonBar(int parent, int bar)
        {
            return cbbs.GetButtonBar(parent, bar);
        }

        /// <summary>
        /// Registers a default entry for each console button image whose key has no configured
        /// entry, with flags taken from the static key tests and multi-touch from the image.
        /// Entries are appended to cbs and persist for later presses.
        /// </summary>
        private void LoadAllControls(DrawAreaControl drawArea)
        {
            this.currentParentForm = drawArea.DgsMng.CurrentMenu;

            EntitySelectionBag esb = new EntitySelectionBag();
            int cnt = 0;

            drawArea.LayerMng.GetAllConsoleButtonEntities(esb, ref cnt);
            foreach (DrawImage img in esb)
            {
                string key = img.GetCleanFileName();
                int keyid = CommonSettings.ConsoleButton.GetId(key);

                if (this.cbs.GetButton(key) == null)
                {
                    bool[] toggles = new bool[6] { false, IsCurrentToolToBeStopped(key), img.IsMultiTouch, IsKeyboardOrReadoutRepeatableKey(key), AllowWhenConsoleLayerLocked(key), IsImageToBeSelectedAfterButtonPress(key) };
                    CommonSettings.ConsoleButton cbm = new CommonSettings.ConsoleButton(keyid, 0, toggles);

                    cbs.Buttons.Add(cbm);
                }
            }
        }

        /// <summary>
        /// Allows the press unless it landed on the locked console layer and the button is not
        /// permitted there.
        /// </summary>
        private bool AllowLockedTool()
        {
            return this.LastConsoleLayer == null || !this.LastConsoleLayer.LayerLocked 
                 || this.LastConsoleLayer.LayerName != MC_Constants.ConsoleLayerName
                 || this.AllowWhenConsoleLayerLocked();
        }

        /// <summary>
        /// Configured AllowWhenConsoleLocked when known, otherwise the static key test.
        /// </summary>
        private bool AllowWhenConsoleLayerLocked()
        {
            if (this.cb != null)
                return this.cb.AllowWhenConsoleLocked;

            return ConsoleMenuAndButtonManager.AllowWhenConsoleLayerLocked(this.LastButtonPressedCommandString);
        }
        /// <summary>
        /// Configured RepeatableKey when known, otherwise the key lists in the string overload.
        /// </summary>
        public bool IsPromptKeyboardOrReadout()
        {
            if (this.cb != null)
                return this.cb.RepeatableKey;

            return this.IsPromptKeyboardOrReadout(this.LastButtonPressedCommandString);
        }
        #region MISC Utility testing functions

        /// <summary>
        /// Keyboard keys and keys starting Menu.9, Pressed, Settings, SnapSettings or Tools. count
        /// as keyboard or menu choices. SnapSettings needs its own test because it does not start
        /// with Settings; the key must not be null.
        /// </summary>
        public static bool IsKeyboardOrMenuChoice(string key)
        {
            if (ConsoleMenuAndButtonManager.IsKeyboardKey(key))
                return true;
            
            if (key.StartsWith("Menu.9"))
                return true;
            
            if (key.StartsWith("Pressed"))
                return true;
            
            if (key.StartsWith("Settings"))
                return true;
            
            if (key.StartsWith("SnapSettings"))
                return true;

            if (key.StartsWith("Tools."))
                return true;

            return false;
        }

        /// <summary>
        /// Matches any key starting Menu.8, which includes the Menu.800 range.
        /// </summary>
        public static bool IsKeyboardKey(string key)
        {
            if (key.StartsWith("Menu.8"))
                return true;

            return false;
        }

        /// <summary>
        /// Allowed on a locked console: Menu.400.424 and any key longer than three characters whose
        /// last three are 282, 428 or 430, such as Menu.400.428. The length check guards Substring,
        /// and the match is on the suffix only.
        /// </summary>
        public static bool AllowWhenConsoleLayerLocked(string key)
        {
            if (key == "Menu.400.424")
                return true;

            if (key.Length > 3)
            {
                string lastPart = key.Substring(key.Length - 3);

                if (lastPart == "282" || lastPart == "428" || lastPart == "430")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prompt, keyboard and readout keys: the repeatable prefixes first, then a fixed list of
        /// settings forms, then the readout and prompt button names; any other key gives false.
        /// </summary>
        public bool IsPromptKeyboardOrReadout(string key)
        {
            if (ConsoleMenuAndButtonManager.IsKeyboardOrReadoutRepeatableKey(key))
                return true;

            // 400.424 = snap settings form
            // 400.425 = input cs

            if (key == "Menu.400.424" || key == "Menu.400.425" || key == "Menu.400.426"
                        || key == "Menu.400.434" || key == "Menu.400.433")
                return true;

            switch (key)
            {
                // readout buttons..
                case "Readout.BearingFrom":
                case "Readout.Distance":
                case "Readout.DX":
                case "Readout.DY":
                case "Readout.DZ":
                // prompt buttons..
                case "Menu.400.436":
                case "Menu.400.4362":
                case "Menu.400.437":
                case "Menu.400.4372":
                case "Menu.400.440":
                case "Menu.400.441":
                case "Menu.400.442":
                case "Menu.400.443":
                case "Menu.400.444":
                case "Menu.400.445":
                case "Menu.400.446":
                case "Menu.400.447":
                case "Menu.400.448":
                case "Menu.400.450":
                case "Menu.251.473":
                case "Menu.251.474":
                case "Menu.400.481":
                case "Menu.400.482":
                case "Menu.400.483":
                case "Menu.400.484":
                case "Menu.400.485":
                case "Menu.400.486":
                case "Menu.400.487":
                case "Menu.400.488":
                case "Menu.400.489":
                case "Menu.400.490":
                case "Menu.400.491":
                case "Menu.400.492":
                case "Menu.400.493":
                case "Menu.400.494":
                case "Menu.400.495":
                case "Menu.400.496":
                case "Menu.400.497":
                case "Menu.400.498":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Prefix tests for Menu.900, Menu.800 or Pressed; a key such as Menu.9001 also matches the
        /// Menu.900 prefix.
        /// </summary>
        public static bool IsKeyboardOrReadoutRepeatableKey(string key)
        {
            if (key.StartsWith("Menu.900"))
                return true;

            if (key.StartsWith("Menu.800"))
                return true;

            if (key.StartsWith("Pressed"))
                return true;

            return false;
        }

        /// <summary>
        /// Defaults to stopping the tool. Menu.900.997 and Menu.900.998 return false first; the
        /// listed snap and loop keys keep true and skip the exception list; every other key is
        /// checked against the exceptions, including any key starting Menu.901 or Menu.15, and
        /// gives false on a match.
        /// </summary>
        public static bool IsCurrentToolToBeStopped(string key)
        {
            bool result = true;

            if (key == "Menu.900.997" || key == "Menu.900.998")         // Console - return - dnu
                return false;

            if (key == "Menu.900.921")          //  Precision Snap Cancel
            {
                result = true;
            }
            else if (key == "Menu.900.925")     //  Chain Start Snap 1
            {
                result = true;
            }
            else if (key == "Menu.900.922")     //  Stop Snap Setting 
            {
                result = true;
            }
            else if (key == "Menu.900.936" || key =="Menu.900.937"      //  Wait Loop Start / End
                || key == "Menu.900.9401")           //  For Loop Start / End
            {
                result = true;
            }
            else
            {

                if (key == "Menu.500.422") // road
                    return false;
                if (key == "Menu.400.411") // settings
                    return false;

                if (key == "Menu.400.452") // seetings/readout
                    return false;

                if (key == "Menu.400.487" || key == "Menu.400.452") // seetings/readout
                    return false;

                if (key == "Menu.400.481"
                    || key == "Menu.400.482"
                    || key == "Menu.400.483"
                    || key == "Menu.400.484"
                    || key == "Menu.400.485"
                    || key == "Menu.400.486"
                    || key == "Menu.400.487"
                    || key == "Menu.400.488"
                    || key == "Menu.400.489"
                    || key == "Menu.400.490"
                    || key == "Menu.400.491"
                    || key == "Menu.400.492"
                    || key == "Menu.400.493"
                    || key == "Menu.400.494"
                    || key == "Menu.400.495"
                    || key == "Menu.400.496"
                    || key == "Menu.400.497"
                    || key == "Menu.400.498"
                    )
                    return false;

                // 400.424 snap settings form
                if (key == "Menu.400.424")
                {
                    return false;
                }

                // 400.412 settings form
                if (key == "Menu.400.412")
                {
                    return false;
                }

                if (key == "Lock")
                    return false;

                if (key.StartsWith("Menu.901"))
                    return false;

                // info and cmd parser
                if (key == "Menu.220.262" || key == "Menu.220.263")
                    return false;

                if (key == "Cut-Sensitivity-EXIT" || key == "Readout-EXIT")
                    return false;

                if (key.StartsWith("Menu.15"))
                    return false;
            }

            return result;
        }

        /// <summary>
        /// True unless the key is one of the two Menu.154 keys or starts with Menu.8 or Menu.100;
        /// Menu.100.5 gives false and Menu.400.411 gives true.
        /// </summary>
        public static bool IsImageToBeSelectedAfterButtonPress(string tool)
        {
            if (tool == "Menu.154.267" || tool == "Menu.154.2672")
                return false;

            if (tool.StartsWith("Menu.8"))
                return false;

            if (tool.StartsWith("Menu.100"))
                return false;

            return true;
        }

        #endregion
        /// <summary>
        /// Loads button definitions from an embedded XML resource; a load or parse failure leaves
        /// an empty set instead of throwing. Entries with a non-empty Product that differs from
        /// product, ignoring case, are then removed.
        /// </summary>
        public void LoadButtons(string source, string assName, string product)
        {
            using(Stream s = ControlManagerConsole.Config.GetEmbeddedFile(source, assName))
            {
                try
                {
                    cbs = ResourcesBase.ObjectXMLSerializer<CommonSettings.ConsoleButtons>.LoadStream(s, ResourcesBase.SerializedFormat.Document);
                }
                catch 
                {
                    cbs = new CommonSettings.ConsoleButtons();
                }
            }

            int len = cbs.Buttons.Count;

            // The inner scan advances i over kept entries and breaks after each removal, then len
            // is refreshed and the scan resumes at the same index. For [kept, other product, kept]
            // the first pass removes the middle entry, and the loop ends with i = 2 over two
            // entries.
            for(int i = 0; i < len; )
            {
                for (int j = i; j < len; j++)
                {
                    CommonSettings.ConsoleButton cb = (CommonSettings.ConsoleButton)cbs.Buttons[j];

                    if (!string.IsNullOrEmpty(cb.Product) && string.Compare(cb.Product, product, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        this.cbs.Buttons.RemoveAt(j);
                        break;
                    }
                    else
                        i++;
                }

                len = cbs.Buttons.Count;
            }
        }

        /// <summary>
        /// Writes a console line for every ordered pair of entries sharing ActionId and ParentId,
        /// so each duplicate pair is reported twice, once from each side, with the outer index
        /// shown as LINE.
        /// </summary>
        public void CheckForDuplicates(CommonSettings.CurrentSettings pgmset)
        {
            int len = this.cbs.Buttons.Count;

            pgmset.ConsoleMng.WriteLine("==== Duplicate TEst Started");

            for (int i = 0; i < len; i++)
            {
                CommonSettings.ConsoleButton cbch = (CommonSettings.ConsoleButton)this.cbs.Buttons[i];

                for (int j = 0; j < len; j++)
                {
                    if(j != i)
                    {
                        CommonSettings.ConsoleButton cbchj = (CommonSettings.ConsoleButton)this.cbs.Buttons[j];

                        if (cbch.ActionId == cbchj.ActionId && cbch.ParentId == cbchj.ParentId)
                            pgmset.ConsoleMng.WriteLine("==== Duplicate ACTION: " + cbchj.ActionId.ToString() + " =========== LINE: " + i.ToString());
                    }
                }
            }

            pgmset.ConsoleMng.WriteLine("==== Duplicate TEst ENDED");
        }

        /// <summary>
        /// Loads bar definitions and filters them by product the same way as LoadButtons. Each
        /// remaining bar then marks the configured entry of its first button as the bar's starter
        /// and tags each configured entry whose DrawTool appears in the bar with the bar's parent
        /// menu and bar id; bar buttons with no matching entry are skipped.
        /// </summary>
        public void LoadButtonBars(string source, string assName, string product)
        {
            using (Stream s = ControlManagerConsole.Config.GetEmbeddedFile(source, assName))
            {
                try
                {
                    cbbs = ResourcesBase.ObjectXMLSerializer<CommonSettings.ConsoleButtonManager>.LoadStream(s, ResourcesBase.SerializedFormat.Document);
                }
                catch
                {
                    cbbs = new CommonSettings.ConsoleButtonManager();
                }
            }

            int len = cbbs.ButtonBars.Count;

            for (int i = 0; i < len; )
            {
                for (int j = i; j < len; j++)
                {
                    CommonSettings.ConsoleButtonBar cbb = (CommonSettings.ConsoleButtonBar)cbbs.ButtonBars[j];

                    if (!string.IsNullOrEmpty(cbb.Product) && string.Compare(cbb.Product, product, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        this.cbbs.ButtonBars.RemoveAt(j);
                        break;
                    }
                    else
                        i++;
                }

                len = cbbs.ButtonBars.Count;
            }

            foreach (CommonSettings.ConsoleButtonBar item in this.cbbs.ButtonBars)
            {
                this.SetFirstButtonAsOpenerOfBar(item, true);

                foreach (CommonSettings.ConsoleButton button in item.Buttons)
                {
                    CommonSettings.ConsoleButton cbx = cbs.GetButtonByDrawTool(button.DrawTool);
                    if (cbx != null)
                        cbx.SetOnButtonBar(item.ParentMenuId, item.BarId);
                }
            }
        }

        /// <summary>
        /// Matches the bar's first button to a configured entry by DrawTool and records it as
        /// belonging to this bar with the given starter flag; without a match nothing changes.
        /// </summary>
        public void SetFirstButtonAsOpenerOfBar(CommonSettings.ConsoleButtonBar item, bool starter)
        {
            CommonSettings.ConsoleButton first = item.GetFirstButton();
            CommonSettings.ConsoleButton firstCb = cbs.GetButtonByDrawTool(first.DrawTool);
            if (firstCb != null)
                firstCb.SetBarId(item.ParentMenuId, item.BarId, starter);
        }

        /// <summary>
        /// Rotates the bar's button list left by one, so the second button becomes first: [a, b, c]
        /// becomes [b, c, a].
        /// </summary>
        public void SetFirstButtonAsOpenerAfterRotateOfBar(CommonSettings.ConsoleButtonBar item)
        {
            int len = item.Buttons.Count;
            CommonSettings.ConsoleButton[] temp = new CommonSettings.ConsoleButton[len];

            for (int i = 0; i < len; i++)
            {
                temp[i] = (CommonSettings.ConsoleButton)item.Buttons[i];
            }

            item.Buttons.Clear();

            for (int i = 1; i < len; i++)
            {
                item.Buttons.Add(temp[i]);
            }

            item.Buttons.Add(temp[0]);
        }

        public void SaveButtons()
        {
        }
    }
}
