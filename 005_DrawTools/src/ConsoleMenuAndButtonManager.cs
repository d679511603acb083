/*
 * Tracks presses on image buttons drawn on a console layer of a drawing area and turns each press
 * into a command string for the tool system. Button and button-bar definitions come from embedded
 * XML and are filtered by product: LoadButtons runs first, then LoadButtonBars, which marks bar
 * membership on the loaded buttons. On a left mouse down, SelectToolOnMouseDownLeftDgs snaps to a
 * button image and SetButton stores its key, entity id and command id in the shared
 * LastButtonPressed fields, matching a definition into cb; when none matches, static key-prefix
 * rules stand in for it. ProcessButtonClickedAndCloseTool, SelectAndRefreshView,
 * StartToolAfterMouseDown and TranslateCommand then read that state, and ClearButton resets it.
 */
using File_MCD;
using System;
using Base;
using DrawTools.App;
using ResourcesBase;
using System.IO;
using CommonSettings;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// This is the current button or a derived button.
    /// It manages its self on touch
    /// </summary>
    public class ConsoleMenuAndButtonManager
    {
        /// <summary>
        /// Reused on every mouse down: it is cleared, then filled by the console snap, and its
        /// LastEntity is treated as the pressed DrawImage by all later steps.
        /// </summary>
        protected EntitySelectionBag selectionObjects = new EntitySelectionBag();
        /// <summary>
        /// Layer hit by the last snap, or null when no console layer was hit; AllowLockedTool reads
        /// its lock state and name.
        /// </summary>
        protected Layer LastConsoleLayer;

        /// <summary>
        /// Button bars deserialized by LoadButtonBars; null until that runs, so
        /// GetConsoleButtonBar() returns null before loading.
        /// </summary>
        protected ConsoleButtonManager cbbs;
        /// <summary>
        /// Button definitions deserialized by LoadButtons; SetButton, LoadAllControls and the bar
        /// loading all look buttons up here, so LoadButtons must run first.
        /// </summary>
        protected ConsoleButtons cbs;
        /// <summary>
        /// Definition matched to the current press, or null when the pressed key has none; most
        /// properties prefer it and fall back to the static key rules when it is null.
        /// </summary>
        protected ConsoleButton cb;
        /// <summary>
        /// Last matched button that was not a repeatable key, kept by SetButton so
        /// StartToolAfterMouseDown can fall back to it when the current press is a repeatable key.
        /// </summary>
        protected ConsoleButton previousCb;

        /// <summary>
        /// Key of previousCb at the time it was saved.
        /// </summary>
        protected string previousLastButtonPressedKey = "";
        /// <summary>
        /// Touch position in world and screen coordinates at the last mouse down, filled through
        /// Copy in SelectToolOnMouseDownLeftDgs.
        /// </summary>
        protected PointD LastPointWorld = new PointD();
        protected PointI LastClickPoint = new PointI();

        /// <summary>
        /// Guard for TranslateCommand: set once a command has been produced and cleared by
        /// SetButton and ClearButton, so each press yields at most one translated command.
        /// </summary>
        public bool LastButtonPressedCommandComplete;
        /// <summary>
        /// Read and cleared by TranslateCommand to mark the result as a hold command; nothing in
        /// this class sets it to true.
        /// </summary>
        public bool LastButtonPressedWasHeld;
        public bool LastButtonPressedMultiTouch;
        public bool LastButtonPressedSelected;
        /// <summary>
        /// Snapshot of the image's Selected state at the moment of the press;
        /// LastButtonPressedSelected starts equal to it but is changed by SelectAndRefreshView.
        /// </summary>
        public bool LastButtonPressedSelectedWhenClicked;

        /// <summary>
        /// -1 means no button is pressed; IsValid tests this and ClearButton restores it.
        /// </summary>
        public int LastButtonPressedEntityId = -1;
        public string LastButtonPressedCommandString = "";
        /// <summary>
        /// Command id chosen by SetButton: a fixed default, a bar-related fixed id, or the
        /// definition's post or on-hold id.
        /// </summary>
        public int LastButtonPressedCommandId = -1;

        /// <summary>
        /// Close requests computed during a press; both are reset on every mouse down and set by
        /// ProcessButtonClickedAndCloseTool.
        /// </summary>
        public bool CloseCurrentToolNow;
        public bool CloseCurrentToolNowOnMouseDown;

        /// <summary>
        /// Set false when a bar is switched or when a non-bar button starts a tool.
        /// </summary>
        public bool ConsoleButtonBarDisplayed;
        /// <summary>
        /// Set true by SetButton for a bar starter that rotates on hold; IsButtonToStayOn then
        /// keeps the button on.
        /// </summary>
        public bool LastButtonSkipRedraw;
        /// <summary>
        /// When true, ViewRefreshForButton skips repainting the button; driven by
        /// SetConsoleButtonRedrawAllowed.
        /// </summary>
        public bool AllButtonsSkipRedraw;
        /// <summary>
        /// Formatted file name of a bar's first button, set when a bar is shown without switching
        /// buttons.
        /// </summary>
        public string LastButtonBarFirstButtonKey = "";

        /// <summary>
        /// Menu name and its id remembered from the last mouse down; a change of menu name triggers
        /// a reload check and the id drives the cachable-form tests and the first button lookup.
        /// </summary>
        private string currentParentForm = "";
        private int currentParentId;

        /// <summary>
        /// Set true within this class only by StartToolAfterMouseDown after it switches a bar's
        /// buttons; it forces RebuildAfterClick to report true.
        /// </summary>
        public bool RebuildRequiredAfterPopUpMenu;

        public ConsoleMenuAndButtonManager()
        {
        }

        #region standard buttons check functions
        public bool IsValid
        {
            // ClearButton sets the id to -1 and SetButton copies a real entity id, so this is true
            // only between a matched press and its clearing.
            get { return (this.LastButtonPressedEntityId > -1); }
        }
        public bool IsMulti
        {
            get
            {
                // Without a matched definition the flag taken from the image at press time is
                // used.
                if (this.cb == null) return this.LastButtonPressedMultiTouch;
                return this.cb.MultiTouch;
            }
        }
        public bool IsPostEvent
        {
            get
            {
                // A definition decides directly; otherwise keys starting "Menu.8" are never post
                // events, and other keys are post events unless IsKeyboardOrMenuChoice matches
                // them, e.g. "Settings.Grid" gives false and "Menu.400.411" gives true.
                if (this.cb != null) return this.cb.PostEvent;
                if (ConsoleMenuAndButtonManager.IsKeyboardKey(LastButtonPressedCommandString))
                    return false;
                return !ConsoleMenuAndButtonManager.IsKeyboardOrMenuChoice(this.LastButtonPressedCommandString);
            }
        }
        public bool IsToolToBeStopped
        {
            get
            {
                // Without a definition the key rules decide, e.g. "Menu.500.422" is not stopped
                // while an unlisted key such as "Menu.300.301" is.
                if (this.cb == null) return ConsoleMenuAndButtonManager.IsCurrentToolToBeStopped(this.LastButtonPressedCommandString);
                return this.cb.CloseToolsOnTouch;
            }
        }
        public bool RebuildAfterClick
        {
            get
            {
                // A pending rebuild after a bar switch wins over the definition's own setting.
                if (RebuildRequiredAfterPopUpMenu) return true;
                if (this.cb == null) return false;
                return this.cb.RebuildAfterClick;
            }
        }
        public bool IsButtonToStayOn
        {
            get
            {
                // A definition keeps the button on either by its own setting or when SetButton
                // flagged a rotating bar starter; without one the key rules decide, e.g.
                // "Menu.800.1" gives false.
                if (this.cb == null) return ConsoleMenuAndButtonManager.IsImageToBeSelectedAfterButtonPress(this.LastButtonPressedCommandString);
                return this.cb.KeepSelectedAfterClick || this.LastButtonSkipRedraw;
            }
        }
        public bool IsTrackerResetRequired
        {
            // Prompt, keyboard and readout buttons keep the tracker; every other button requires a
            // reset.
            get { return !this.IsPromptKeyboardOrReadout(); }
        }
        public string DrawToolCommand
        {
            get
            {
                // Null when no definition matched, so callers must handle a missing draw tool.
                if (this.cb == null) return null;
                return this.cb.DrawTool;
            }
        }
        public bool IsMenuParentCachableForm
        {
            get
            {
                // Uses the menu id remembered at the last mouse down, not the menu shown now.
                return ConsoleMenuAndButtonManager.IsParentCachableForm(this.currentParentId);
            }
        }
        public bool IsMenuParentAndCurrentFormCachable(string currentMenu)
        {
            // True only when both the remembered parent menu and the given menu are in the
            // cachable set; the given menu name is turned into an id with Utility.GetConsoleId.
            return this.IsMenuParentCachableForm && IsParentCachableForm(Utility.GetConsoleId(currentMenu));
        }
        /// <summary>
        /// Returns true if the menu form with this id is cached.
        /// </summary>
        /// <param name="currentMenuId"></param>
        /// <returns></returns>
        public static bool IsParentCachableForm(int currentMenuId)
        {
            // Fixed list of menu ids; any id not listed, including 0 before a menu has been seen,
            // is not cachable.
            switch (currentMenuId)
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
        #endregion stand Buttons check functions

        #region standard click action functions
        public string StartToolAfterMouseDown(DrawAreaControl drawArea)
        {
            // Decides whether a tool should be started right after mouse down and handles bar
            // buttons; returns a key to start, or null when nothing should be forced.
            ConsoleButtonBar cbb = null;
            string content = this.LastButtonPressedCommandString;
            bool force = false;
            // The current press is used only for a non-repeatable button with a key; otherwise the
            // previous non-repeatable press stands in, so typing on a keyboard or prompt key keeps
            // the earlier tool's bar and key.
            if (this.cb != null && this.cb.RepeatableKey == false && !string.IsNullOrEmpty(content))
            {
                force = this.cb.KeepSelectedAfterClick;
                // Only a member of a bar that is not its starter leads to the bar; any other
                // current button closes the displayed bar flag.
                if (this.cb.IsButtonBarStarter == false && this.cb.IsOnButtonBar)
                {
                    cbb = this.GetConsoleButtonBar(this.cb.ButtonBarParentId, this.cb.ButtonBarId);
                }
                else
                {
                    this.ConsoleButtonBarDisplayed = false;
                }
            }
            else if (this.previousCb != null)
            {
                // Falls back to the key saved with previousCb, so the returned content names the
                // earlier button, not the repeatable key just pressed.
                content = this.previousLastButtonPressedKey;
                force = this.previousCb.KeepSelectedAfterClick;
                if (this.previousCb.IsButtonBarStarter == false && this.previousCb.IsOnButtonBar)
                {
                    cbb = this.GetConsoleButtonBar(this.previousCb.ButtonBarParentId, this.previousCb.ButtonBarId);
                }
            }
            if (cbb != null)
            {
                this.LastButtonBarFirstButtonKey = "";
                // A switching bar repaints its first button's image with the pressed button's
                // content and selects it, then returns that first button's name right away,
                // skipping the force check below.
                if (cbb.SwitchButtonsOnOpen)
                {
                    ConsoleButton cbF = cbb.GetFirstButton();
                    if (cbF != null)
                    {
                        LayerTypeConsole lc = drawArea.LayerMng.GetConsoleLayer();
                        DrawImage obj = lc.GraphicEntities.GetConsoleButton(cbF.GetFormattedFileName());
                        if (obj != null)
                        {
                            lc.SetConsoleImageToEntity(drawArea.DgsMng, obj, 'A', content);
                            // The image key is built from the pressed content plus the ".10.png"
                            // suffix, e.g. content "Menu.400.411" gives "Menu.400.411.10.png".
                            obj.SetImageKeyFilename(content + ".10.png");
                            drawArea.SelectConsoleButton(content);
                            RebuildRequiredAfterPopUpMenu = true;
                            ConsoleButtonBarDisplayed = false;
                            return cbF.GetFormattedFileName();
                        }
                    }
                }
                else
                {
                    // A non-switching bar only highlights its first button and posts a redraw,
                    // then falls through to the force check.
                    ConsoleButton cbF = cbb.GetFirstButton();
                    if (cbF != null)
                    {
                        LastButtonBarFirstButtonKey = cbF.GetFormattedFileName();
                        drawArea.SelectConsoleButton(LastButtonBarFirstButtonKey);
                        drawArea.PostCommandReDrawAll(20);
                    }
                }
            }
            // Only buttons set to stay selected are started from here; others return null and wait
            // for the normal click handling.
            if (force) return content;
            return null;
        }
        /// <summary>
        /// Handles the left mouse down on the console: finds the pressed button, records press
        /// state and reloads definitions when the menu changed; returns whether a button image was
        /// hit.
        /// </summary>
        public bool SelectToolOnMouseDownLeftDgs(DrawAreaControl drawArea)
        {
            this.selectionObjects.Clear();
            this.LastButtonSkipRedraw = false;
            this.LastButtonPressedSelectedWhenClicked = false;
            //
            int status = 0;
            // Snaps only to DrawImage entities, which is why later code casts LastEntity to
            // DrawImage.
            this.LastConsoleLayer = drawArea.LayerMng.SnapToConsoleButtonEntity(typeof(DrawImage), this.selectionObjects, ref status);
            this.LastPointWorld.Copy(drawArea.DcmMng.Touch.WorldPoint);
            this.LastClickPoint.Copy(drawArea.DcmMng.Touch.ScreenPoint);
            this.CloseCurrentToolNow = false;
            this.CloseCurrentToolNowOnMouseDown = false;
            // Comparing menu names detects a change of menu since the last press; the id must be
            // updated before SetButton because SetButton looks the button up by parent id first.
            bool reloadControls = this.currentParentForm != drawArea.DgsMng.CurrentMenu;
            if (reloadControls)
            {
                this.currentParentForm = drawArea.DgsMng.CurrentMenu;
                currentParentId = ConsoleButton.GetId(this.currentParentForm);
            }
            bool foundControls = this.selectionObjects.Count != 0;

            if (foundControls)
            {
                // A normal press (not hold), so SetButton picks the post command id.
                SetButton(this.selectionObjects.LastEntity, drawArea, false);
            }
            else
            {
                this.ClearButton();
                // When nothing was hit and no console layer was found, LockLayer is called with
                // false on the console layer.
                if( this.LastConsoleLayer==null && drawArea.IsConsoleAvailable) drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
            }
            // && binds tighter than ||, so this is (found and menu changed) or (found and no
            // definition matched); in either case definitions for all visible buttons are added
            // unless the parent form is cachable.
            if (foundControls && reloadControls || foundControls && this.cb == null)
            {
                if (this.IsMenuParentCachableForm == false) LoadAllControls(drawArea);
            }
            return foundControls;
        }
        public bool ProcessButtonClickedAndCloseTool(DrawAreaControl drawArea)
        {
            return ProcessButtonClickedAndCloseTool(drawArea, true, false);
        }
        /// <summary>
        /// Decides whether this press unselects an already selected button and whether the current
        /// tool should close; returns true when the press was consumed as an unselect.
        /// </summary>
        public bool ProcessButtonClickedAndCloseTool(DrawAreaControl drawArea, bool downNow, bool clickAndHold)
        {
            bool stop = false;
            // Asks the tool selection manager whether this button id and key are already selected.
            bool test = drawArea.ToolMng.SelectMng.IsIDSelected(LastButtonPressedEntityId, this.LastButtonPressedCommandString);
            if (downNow)
            {
                // A second press on a selected single-touch button turns it off; on a cachable
                // parent form stop stays false, so the press is handled as a normal click instead.
                if (test && LastButtonPressedSelected && this.LastButtonPressedMultiTouch == false)
                {//if the button is already clicked we want to remove the selection on the second click UNLESS MultiTouch
                    if (this.LastButtonPressedSelected) this.selectionObjects.LastEntity.Selected = false;
                    this.CloseCurrentToolNowOnMouseDown = this.CloseCurrentToolNow = stop = !this.IsMenuParentCachableForm;
                }
            }
            if (stop == false)
            {
                // A locked console layer can block the press unless the button is allowed while
                // locked.
                if (this.AllowLockedTool())
                {
                    // Keyboard, menu choice and cachable-form buttons never request closing here;
                    // other buttons use IsToolToBeStopped.
                    if (this.IsMenuParentCachableForm == false && ConsoleMenuAndButtonManager.IsKeyboardOrMenuChoice(this.LastButtonPressedCommandString) == false)
                    {
                        this.CloseCurrentToolNow = this.IsToolToBeStopped;
                    }
                    if (this.selectionObjects.LastEntity != null)
                    {
                        DrawImage img = (DrawImage)this.selectionObjects.LastEntity;
                        // Stores the button's screen rectangle; SetButton computes the size first
                        // when it was zero.
                        drawArea.DcmMng.SetLastConsoleButtonRectangle(img.ScreenLocation.X, img.ScreenLocation.Y, img.ScreenWidth, img.ScreenHeight);
                    }
                }
            }
            if (stop)
            {
                // The draw area's result replaces the true set above, then the press state is
                // cleared so the next press starts fresh.
                if (this.IsMenuParentCachableForm == false) this.CloseCurrentToolNow = drawArea.CloseSelectedToolAfterUnselect(this.LastButtonPressedCommandString);
                this.ClearButton();
            }
            else if (clickAndHold)
            {
                // A held press runs SetButton again in hold mode so the command id becomes the
                // on-hold or bar id.
                SetButton(this.selectionObjects.LastEntity, drawArea, clickAndHold);
            }
            return stop;
        }
        /// <summary>
        /// call after performing PressedEvent
        /// </summary>
        public void SelectAndRefreshView(DrawAreaControl drawArea)
        {
            // Toggles the pressed image's selection after the button event and repaints it when it
            // ends up selected.
            bool keepSelected = this.IsButtonToStayOn;
            if (this.selectionObjects.LastEntity != null)
            {
                // An unselected button becomes selected, registered as the selected tool only when
                // it stays on; an already selected one is turned off.
                if (this.LastButtonPressedSelected == false)
                {
                    if (keepSelected)
                        drawArea.ToolMng.AddSelectedTool(this.LastButtonPressedEntityId, LastButtonPressedCommandString);
                    this.selectionObjects.LastEntity.Selected = true;
                }
                else
                {
                    this.selectionObjects.LastEntity.Selected = false;
                }
                LastButtonPressedSelected = this.selectionObjects.LastEntity.Selected;
            }
            else
            {
                LastButtonPressedSelected = false;
            }
            if (LastButtonPressedSelected)
            {
                // Tells the selection manager to skip this entity in its selection test.
                drawArea.ToolMng.SelectMng.SkipSelectionTestId = this.selectionObjects.LastEntity.ID;
                ViewRefreshForButton(drawArea);
            }
            // For buttons that do not stay on, the image keeps Selected true but the flag is
            // cleared, so the press is not reported as a held selection.
            if ((keepSelected == false) && (LastButtonPressedSelected == true))
            {
                LastButtonPressedSelected = false;
            }
        }
        #endregion standard click action functions

        /// <summary>
        /// Used when the button releases (noted the press and is waiting for the user to let go).
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="drawArea"></param>
        /// <returns></returns>
        private void SetButton(Entity obj, DrawAreaControl drawArea, bool HoldMouseDownOnly)
        {
            // Fills the shared press state from the snapped image and its matching definition and
            // picks the command id; HoldMouseDownOnly selects the hold path.
            this.LastButtonPressedCommandComplete = false;
            // Saves the outgoing press only when it was a non-repeatable button, giving
            // StartToolAfterMouseDown a fallback while repeatable keys are used.
            if (this.cb != null && this.cb.RepeatableKey == false)
            {
                this.previousCb = this.cb;
                this.previousLastButtonPressedKey = LastButtonPressedCommandString;
            }
            DrawImage buttonImage = (DrawImage)this.selectionObjects.LastEntity;
            if (buttonImage != null)
            {
                this.LastButtonPressedEntityId = (int)buttonImage.ID;
                // Fixed default command id, kept when no definition matches the key.
                this.LastButtonPressedCommandId = 34768;
                this.LastButtonPressedCommandString = buttonImage.GetCleanFileName();
                this.LastButtonPressedMultiTouch = buttonImage.IsMultiTouch;
                this.LastButtonPressedSelected = this.LastButtonPressedSelectedWhenClicked = buttonImage.Selected;
                // Screen size is filled in on demand so later rectangle and refresh calls get real
                // dimensions.
                if (buttonImage.ScreenWidth == 0) buttonImage.SetScreenDimensions(drawArea.DcmMng, false);
                // A definition under the current parent menu wins; otherwise any definition with
                // that key is used.
                this.cb = this.cbs.GetButton(this.currentParentId, this.LastButtonPressedCommandString);
                if (this.cb == null) this.cb = this.cbs.GetButton(this.LastButtonPressedCommandString);
                if (this.cb != null)
                {
                    this.LastButtonPressedMultiTouch = this.cb.MultiTouch;
                    bool preventPosting = false;
                    // Bar starters get fixed bar command ids instead of their own: on hold a
                    // rotating bar takes one id and skips redraw, else an opening bar takes
                    // another; on a click the opening id is used only when the bar does not open
                    // on hold or click, e.g. OpenOnHoldOrClick false gives 52770 on click, while
                    // true falls through to PostCommandId.
                    if (this.cb.IsButtonBarStarter)
                    {//this is for the toolbox
                        ConsoleButtonBar cbb = this.GetConsoleButtonBar();
                        if (cbb != null)
                        {
                            if (HoldMouseDownOnly)
                            {
                                if (cbb.RotateOnHoldOrClick)
                                {
                                    this.LastButtonPressedCommandId = 52771;
                                    this.LastButtonSkipRedraw = true;
                                    preventPosting = true;
                                }
                                else if (cbb.OpenOnHoldOrClick)
                                {
                                    this.LastButtonPressedCommandId = 52770;
                                    preventPosting = true;
                                }
                            }
                            else
                            {
                                if (cbb.OpenOnHoldOrClick == false)
                                {
                                    this.LastButtonPressedCommandId = 52770;
                                    preventPosting = true;
                                }
                            }
                        }
                    }
                    // Every other matched button takes its definition's on-hold id when held and
                    // its post id when clicked.
                    if (preventPosting == false)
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
        /// You need to call this every PostCommand of the tool (mainly tool that have had a recent disply change).
        /// </summary>
        /// <param name="allowRedrawOnClick"></param>
        public void SetConsoleButtonRedrawAllowed(bool allowRedrawOnClick)
        {
            // Stored as the inverse, so false means redraws are skipped.
            this.AllButtonsSkipRedraw = !allowRedrawOnClick;
        }
        /// <summary>
        /// Used when the button is released (just before doing the button event) to update the image display.
        /// </summary>
        /// <param name="obj"></param>
        public void ViewRefreshForButton(DrawAreaControl drawArea)
        {
            // Repaints only the pressed button's screen rectangle, with coordinates truncated to
            // int, and only when redraws are allowed.
            if (this.selectionObjects.LastEntity != null)
            {
                if (this.AllButtonsSkipRedraw == false)
                {
                    DrawImage obj = (DrawImage)this.selectionObjects.LastEntity;
                    drawArea.DcmMng.PaintMng.SuspendViewRefresh = false;
                    drawArea.ViewRefresh((int)obj.ScreenLocation.X, (int)obj.ScreenLocation.Y, (int)obj.ScreenWidth, (int)obj.ScreenHeight);
                    // On Android, when no paint pause is active, Platform.DoEvents is called with
                    // 50.
                    if (Platform.IsAndroid && drawArea.DcmMng.PaintMng.IsAnyPauseActive == false)
                    {
                        Platform.DoEvents(50);
                    }
                }
            }
        }
        /// <summary>
        /// Used when the button is released (after doing the button event) to delete the button press.
        /// </summary>
        /// <param name="obj"></param>
        public void ClearButton()
        {
            // Resets the press fields; cb, previousCb and LastButtonPressedSelectedWhenClicked are
            // left as is, so the definition-based properties still describe the last matched
            // button.
            this.LastButtonPressedEntityId = -1;
            this.LastButtonPressedCommandString = "";
            this.LastButtonPressedMultiTouch = false;
            this.LastButtonPressedSelected = false;
            this.LastButtonPressedCommandId = 0;
            LastButtonPressedCommandComplete = false;
        }
        /// <summary>
        /// You need to call this after each identified tool command id's. It will return the new command or null if its a post event.
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="id"></param>
        public string TranslateCommand(int id)
        {
            // Returns null for every call after the first until SetButton or ClearButton resets
            // the flag.
            if (this.LastButtonPressedCommandComplete) return null;
            // The held flag is consumed here, so it affects only one translation.
            bool holdCommand = this.LastButtonPressedWasHeld;
            string cmd = "";
            this.LastButtonPressedWasHeld = false;
            if (this.cb != null)
            {
                // When the id belongs to the matched button, a match on its on-hold id marks a
                // hold command; if both ids are equal, hold wins.
                if (this.cb.PostCommandId == id || this.cb.OnHoldCommandId == id)
                {
                    holdCommand = this.cb.OnHoldCommandId == id;
                    if (this.cb.IsButtonBarStarter)
                    {
                        ConsoleButtonBar cbb = this.GetConsoleButtonBar();
                        if (cbb != null)
                        {
                            // A rotating bar starter returns its bar's first button's draw tool
                            // directly, without passing through Routing.GetFullCommand.
                            if (cbb.RotateOnHoldOrClick)
                            {
                                return cbb.GetFirstButton().DrawTool;
                            }
                        }
                    }
                    // The definition's draw tool is preferred, with the button key as fallback;
                    // unmatched ids and missing definitions also use the key.
                    cmd = !string.IsNullOrEmpty(this.cb.DrawTool) ? this.cb.DrawTool : this.LastButtonPressedCommandString;
                }
                else
                {
                    cmd = this.LastButtonPressedCommandString;
                }
            }
            else
            {
                cmd = this.LastButtonPressedCommandString;
            }
            LastButtonPressedCommandComplete = true;
            // Routing.GetFullCommand builds the final command from the command and the hold flag.
            return Routing.GetFullCommand(cmd, holdCommand);
        }
        public ConsoleButtonBar GetConsoleButtonBar()
        {
            // Needs both loaded bars and a matched button; returns null otherwise.
            if (this.cbbs != null && this.cb != null)
            {
                return this.cbbs.GetButtonBar(this.cb.ButtonBarParentId, this.cb.ButtonBarId);
            }
            return null;
        }
        public ConsoleButtonBar GetConsoleButtonBar(int parent, int bar)
        {
            return this.cbbs.GetButtonBar(parent, bar);
        }
        /// <summary>
        /// Adds a definition for each console button image whose key is not yet known, building its
        /// flags from the static key rules so later presses on it find a definition.
        /// </summary>
        private void LoadAllControls(DrawAreaControl drawArea)
        {
            this.currentParentForm = drawArea.DgsMng.CurrentMenu;
            EntitySelectionBag ebl = new EntitySelectionBag();
            int status = 0;
            drawArea.LayerMng.GetAllConsoleButtonEntities( ebl, ref status);
            foreach (Entity obj in ebl)
            {
                DrawImage buttonImage = (DrawImage)obj;
                string key = buttonImage.GetCleanFileName();
                // Lookup is by key alone, so repeated calls add nothing for keys already present.
                if (this.cbs.GetButton(key) == null)
                {
                    this.cbs.Buttons
                        .Add(new ConsoleButton(ConsoleButton.GetId(key), 0
                        , false, ConsoleMenuAndButtonManager.IsCurrentToolToBeStopped(key), buttonImage.IsMultiTouch
                        , ConsoleMenuAndButtonManager.IsKeyboardOrReadoutRepeatableKey(key), ConsoleMenuAndButtonManager.AllowWhenConsoleLayerLocked(key)
                        , ConsoleMenuAndButtonManager.IsImageToBeSelectedAfterButtonPress(key)));
                }
            }
        }
        private bool AllowLockedTool()
        {
            // Blocks only when the last hit layer is locked and is the console layer; every other
            // case allows the press.
            if (this.LastConsoleLayer != null)
            {
                if (this.LastConsoleLayer.LayerLocked)
                {//layer buttons
                    if (this.LastConsoleLayer.LayerName == MC_Constants.ConsoleLayerName)
                    {//console button
                        return this.AllowWhenConsoleLayerLocked();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true if we should skip the layer lock check.
        /// </summary>
        /// <returns></returns>
        private bool AllowWhenConsoleLayerLocked()
        {
            // A definition's own setting wins; otherwise the key rules decide.
            if (this.cb != null) return this.cb.AllowWhenConsoleLocked;
            return ConsoleMenuAndButtonManager.AllowWhenConsoleLayerLocked(this.LastButtonPressedCommandString);
        }
        public bool IsPromptKeyboardOrReadout()
        {
            // A definition's RepeatableKey decides; otherwise the key lists below are used.
            if (this.cb != null) return this.cb.RepeatableKey;
            return this.IsPromptKeyboardOrReadout(this.LastButtonPressedCommandString);
        }
        /// <summary>
        /// Returns true if the button is a keyboard key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsKeyboardOrMenuChoice(string key)
        {
            // "Menu.9" is a prefix, so it also matches keys like "Menu.900.921" and "Menu.901.1";
            // keys starting "Menu.8" count through IsKeyboardKey.
            if (ConsoleMenuAndButtonManager.IsKeyboardKey(key)) return true;
            if (key.StartsWith("Menu.9")) return true;
            if (key.StartsWith("Pressed")) return true;
            if (key.StartsWith("Settings")) return true;
            if (key.StartsWith("SnapSettings")) return true;
            if (key.StartsWith("Tools.")) return true;
            return false;
        }
        /// <summary>
        /// Returns true if the button is a keyboard key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsKeyboardKey(string key)
        {
            // Prefix test, so any key starting "Menu.8", such as "Menu.800.1", matches.
            if (key.StartsWith("Menu.8")) return true;
            return false;
        }
        /// <summary>
        /// Returns true if the button is to be skip the layer lock check.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool AllowWhenConsoleLayerLocked(string key)
        {
            // Besides one exact key, the last three characters decide, e.g. "Menu.400.428" ends in
            // "428" and is allowed; keys of three characters or fewer are never allowed.
            if (key == "Menu.400.424") return true;
            if (key.Length > 3)
            {
                string keySuffix = key.Substring(key.Length - 3);
                if(keySuffix == "282" || keySuffix == "428" || keySuffix == "430")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true if the button is a keyboard key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool IsPromptKeyboardOrReadout(string key)
        {
            // Repeatable prefixes first, then exact keys; any key not listed returns false.
            if (ConsoleMenuAndButtonManager.IsKeyboardOrReadoutRepeatableKey(key)) return true;
            if (key == "Menu.400.424" || key == "Menu.400.425"
                || key == "Menu.400.426" || key == "Menu.400.434") return true;
            if (key == "Menu.400.433") return true;
            switch (key)
            {
                case "Menu.400.436":
                case "Menu.400.4362":
                case "Menu.400.437":
                case "Menu.400.4372":
                case "Menu.400.440":
                case "Menu.400.441":
                case "Menu.400.442":
                case "Readout.BearingFrom":
                case "Menu.400.443":
                case "Readout.Distance":
                case "Menu.400.444":
                case "Readout.DX":
                case "Menu.400.445":
                case "Readout.DY":
                case "Menu.400.446":
                case "Readout.DZ":
                case "Menu.400.447":
                case "Menu.400.448":
                case "Menu.251.473":
                case "Menu.251.474":
                    return true;
                case "Menu.400.450":
                    return true;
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
        /// Returns true if the button is a repeatable keyboard key or prompt menu item
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsKeyboardOrReadoutRepeatableKey(string key)
        {
            // Prefix tests, so "Menu.900" also matches longer numbers such as "Menu.9001".
            if (key.StartsWith("Menu.900")) return true;//prompts
            if (key.StartsWith("Menu.800")) return true;//keyboard
            if (key.StartsWith("Pressed")) return true;//macros
            return false;
        }
        /// <summary>
        /// Returns true if this tool should be stopped if the tool is already selected.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsCurrentToolToBeStopped(string key)
        {
            // Returns false for the explicit keys and for the "Menu.901" and "Menu.15" prefixes;
            // every other key, including the marked ones below, returns true.
            bool toolActive = true;
            if (key == "Menu.900.997" || key == "Menu.900.998") return false;

            if (key == "Menu.900.921")
            {	// mark
                toolActive = true;
            }
            else if (key == "Menu.900.925")
            {	// mark-line
                toolActive = true;
            }
            else if (key == "Menu.900.922")
            {	// mark-line
                toolActive = true;
            }
            else if (key == "Menu.900.936" || key == "Menu.900.937" || key == "Menu.900.9401")
            {	// range/grid/line
                toolActive = true;
            }
            else if (key == "Menu.500.422")
            {	// space
                return false;
            }
            else if (key == "Menu.400.411" || key == "Menu.400.452" || key == "Menu.400.487"
                || key == "Menu.400.481" || key == "Menu.400.482" || key == "Menu.400.483"
                || key == "Menu.400.484" || key == "Menu.400.485" || key == "Menu.400.486"
                || key == "Menu.400.487" || key == "Menu.400.488" || key == "Menu.400.489"
                || key == "Menu.400.490" || key == "Menu.400.491" || key == "Menu.400.492"
                || key == "Menu.400.493" || key == "Menu.400.494" || key == "Menu.400.495"
                || key == "Menu.400.496" || key == "Menu.400.497" || key == "Menu.400.498"
                || key == "Menu.400.424" || key == "Menu.400.412" || key == "Lock" || key.StartsWith("Menu.901")
                || key == "Menu.220.262" || key == "Menu.220.263" || key == "Cut-Sensitivity-EXIT" || key == "Readout-EXIT"
                || key.StartsWith("Menu.15")
            )
            {	// other tools, do not stop
                return false;
            }
            return toolActive;
        }
        /// <summary>
        /// Return true if the button is a normal button to be selected.
        /// </summary>
        /// <param name="key"></param>
        public static bool IsImageToBeSelectedAfterButtonPress(string tool)
        {
            // Two exact keys and the "Menu.8" and "Menu.100" prefixes are not kept selected; every
            // other key is.
            if (tool == "Menu.154.267" || tool == "Menu.154.2672")
                return false;
            if (tool.StartsWith("Menu.8")) return false;
            if (tool.StartsWith("Menu.100")) return false;
            return true;
        }
        /// <summary>
        /// Bounce from textfile to memory
        /// </summary>
        /// <param name="pgmset"></param>
        public void LoadButtons(string source, string assName, string product)
        {
            // Loads the button definitions from an embedded XML file and keeps only those whose
            // product is empty or equals the given product, compared case-insensitively.
            System.IO.Stream tr;
            using (tr = ControlManagerConsole.Config.GetEmbeddedFile(source, assName))
            {
                try
                {
                    // A failed deserialization leaves an empty list instead of throwing.
                    this.cbs = ObjectXMLSerializer<ConsoleButtons>.LoadStream(tr, SerializedFormat.XML);
                }
                catch
                {
                    this.cbs = new ConsoleButtons();
                }
            }

            int count = cbs.Buttons.Count;
            // i counts kept items; since j starts at i and every kept item advances i, a removal
            // always happens at index i, and the outer loop restarts there with the shortened
            // count, e.g. [A match, B other, C empty] keeps A, removes B, then keeps C, giving [A,
            // C].
            for (int i = 0; i < count; )
            {
                for (int j = i; j < count; j++)
                {
                    ConsoleButton cb = (ConsoleButton)this.cbs.Buttons[j];
                    if (!string.IsNullOrEmpty(cb.Product))
                    {
                        if (string.Compare(cb.Product, product, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            this.cbs.Buttons.RemoveAt(j);
                            break;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    else
                    {
                        i++;
                    }
                }
                count = this.cbs.Buttons.Count;
            }
        }
        public void CheckForDuplicates(CurrentSettings pgmset)
        {
            // Compares every ordered pair, so each pair sharing ActionId and ParentId is written
            // twice, once from each side; the list itself is not changed.
            pgmset.ConsoleMng.WriteLine("==== Duplicate TEst Started");
            int count = cbs.Buttons.Count;
            for (int i = 0; i < count; i++)
            {
                ConsoleButton cb = (ConsoleButton)this.cbs.Buttons[i];
                for (int j = 0; j < count; j++)
                {
                    if (j != i)
                    {
                        ConsoleButton cb2 = (ConsoleButton)this.cbs.Buttons[j];
                        if (cb.ActionId == cb2.ActionId && cb.ParentId == cb2.ParentId)
                        {
                            pgmset.ConsoleMng.WriteLine("==== Duplicate ACTION: " + cb2.ActionId.ToString() + " =========== LINE: " + i.ToString());
                        }
                    }
                }
            }
            pgmset.ConsoleMng.WriteLine("==== Duplicate TEst ENDED");
        }
        /// <summary>
        /// Bounce from textfile to memory
        /// </summary>
        /// <param name="pgmset"></param>
        public void LoadButtonBars(string source, string assName, string product)
        {
            // Loads the button bars the same way as LoadButtons, with an empty manager on failure
            // and the same product filter, then links bars to the already loaded button
            // definitions.
            System.IO.Stream tr;
            using (tr = ControlManagerConsole.Config.GetEmbeddedFile(source, assName))
            {
                try
                {
                    this.cbbs = ObjectXMLSerializer<ConsoleButtonManager>.LoadStream(tr, SerializedFormat.XML);
                }
                catch
                {
                    this.cbbs = new ConsoleButtonManager();
                }
            }

            int count = cbbs.ButtonBars.Count;
            for (int i = 0; i < count; )
            {
                for (int j = i; j < count; j++)
                {
                    ConsoleButtonBar cb = (ConsoleButtonBar)this.cbbs.ButtonBars[j];
                    if (!string.IsNullOrEmpty(cb.Product))
                    {
                        if (string.Compare(cb.Product, product, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            this.cbbs.ButtonBars.RemoveAt(j);
                            break;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    else
                    {
                        i++;
                    }
                }
                count = this.cbbs.ButtonBars.Count;
            }

            // For each bar the first button is marked as the bar's starter, then every bar button
            // found in the main list by draw tool is marked as belonging to the bar, the first one
            // included.
            foreach (ConsoleButtonBar item in this.cbbs.ButtonBars)
            {
                this.SetFirstButtonAsOpenerOfBar(item, true);
                foreach (ConsoleButton cb in item.Buttons)
                {
                    ConsoleButton scb = this.cbs.GetButtonByDrawTool(cb.DrawTool);
                    if (scb != null)
                    {
                        scb.SetOnButtonBar(item.ParentMenuId, item.BarId);
                    }
                }
            }
        }
        /// <summary>
        /// Set first button in the ConsoleButtonBar as that it is the key starter for the tool.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public void SetFirstButtonAsOpenerOfBar(ConsoleButtonBar item, bool starter)
        {
            // The bar's first button is matched to the main list by draw tool; nothing is marked
            // when no definition has that draw tool.
            ConsoleButton butt = item.GetFirstButton();
            ConsoleButton cb2 = this.cbs.GetButtonByDrawTool(butt.DrawTool);
            if (cb2 != null)
            {
                cb2.SetBarId(item.ParentMenuId, item.BarId, starter);
            }
        }
        /// <summary>
        /// Set first button in the ConsoleButtonBar as that it is the key starter for the tool.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public void SetFirstButtonAsOpenerAfterRotateOfBar(ConsoleButtonBar item)
        {
            // Rotates the bar's buttons left by one, moving the first to the end, e.g. [a, b, c]
            // becomes [b, c, a].
            int count = item.Buttons.Count;
            ConsoleButton[] cbs = new ConsoleButton[count];
            for (int i = 0; i < count; i++) cbs[i] = (ConsoleButton)item.Buttons[i];
            item.Buttons.Clear();
            for (int i = 1; i < count; i++) item.Buttons.Add(cbs[i]);
            item.Buttons.Add(cbs[0]);
        }


        public void SaveButtons()
        {
        }

    }
}
