using System;
using System.Collections.Generic;
using Base;
using CommonSettings;
using Base.Drawing;
using Base.Images;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Class responsible for creating and managing the display of the tool prompt button images.
    /// The button images are predominantly readout images which guide the operator on screen.
    /// The images do not affect the program level; however, any pressing action does affect the level.
    /// </summary>
    public class ViewPromptManagerSettingsForm : ViewPromptManager
    {
        /// <summary>Enumerations of the background and common image names used.</summary>
        public enum ImageNames { background = 0, background2 = 1, pressed, pressedEmpty, readout, readoutPressed, 
            finder, finderPressed, done, donePressed, exit, exitPressed}; 

        /// <summary>Dictionary of common images used by the prompt manager. 
        /// Key: enumeration of image
        /// Value: BitmapObject image
        /// Data disposal: Rely on Clear() call.</summary>
        protected Dictionary<int, object> imagesCommon = null;

        /// <summary>List of images taken from a menu image library used by the prompt manager. This 
        /// list is cleared often.
        /// Key: symbol enumeration of image
        /// Value: BitmapObject image
        /// Data disposal: Rely on Clear() call.</summary>
        protected Dictionary<int, object> imagesMenu = null;

        /// <summary>Where the prompt manager will begin to draw, top-left of object.</summary>
        protected PointF startTopLeft = null;

        /// <summary>Top left position of the EXIT button.</summary>
        protected PointF buttonExitTL = null;

        /// <summary>List of floats that specify how many pixels from top to bottom on-screen (in 1/72 inch)
        /// that the items in the prompt manager should be placed.</summary>
        protected float[] buttonOffsetYList =null;

        /// <summary>Number of buttons to put in prompt manager.</summary>
        protected int buttonCount = 0;

        /// <summary>Number of buttons to put in prompt manager before starting in the right most column.</summary>
        protected int changesideCount = 0;

        /// <summary>Stores data between calls, buttonKeys.Length must be >= buttonCount.</summary>
        private string[] buttonKeys = null;

        /// <summary>Stores data between calls, buttonReadoutTypes.Length must be >= buttonCount.</summary>
        private string buttonReadoutTypes = null;

        /// <summary>Stores data between calls.</summary>
        private bool doneButton = false;

        /// <summary>Base scale used to calculate reduction and enlargement of images.</summary>
        protected PointD scaleBase = new PointD();

        /// <summary>Key used to draw background on draw area, Background name as specified in XML FS, key of Image.ImageItems.</summary>
        protected string backgroundOverlay = "Common.Transparent-Overlay";

        /// <summary>Key used to draw heading on draw area, Background2 name as specified in XML FS, key of Image.ImageItems.</summary>
        protected string backgroundHeadText = "";

        /// <summary>String which is added at the beginning of each button key to differentiate between
        /// system default buttons for: Snaps, View, and Plot prompts.</summary>
        protected string systemPrefix = "MCTouch.";

        /// <summary>Initialises a new instance of this class for displaying and managing the specific tool prompt that was
        /// specified through <paramref name="tool"/>. The list of controls to be displayed is also set.</summary>
        /// <param name="tool">Specifies the tool prompt which this class will manage.</param>
        /// <param name="controlKeys">Controls that should be appended to the prompt manager.
        /// These must be controls that are in the 'dgs' ImageList library.</param>
        public ViewPromptManagerSettingsForm(DGSToolPrompt tool, string[] controlKeys)
            : base(tool)
        {
            // The default background pair keeps the transparent overlay and an empty heading key,
            // which leaves the heading image out.
            Initial(controlKeys, new string[]{ "Common.Transparent-Overlay", "" });
        }

        /// <summary>Initialises a new instance of this class for displaying and managing the specific tool prompt that was
        /// specified through <paramref name="tool"/>. The list of controls to be displayed is also set.
        /// The background and heading image keys to be used are also set.</summary>
        /// <param name="tool">Specifies the tool prompt which this class will manage.</param>
        /// <param name="controlKeys">Controls that should be appended to the prompt manager.</param>
        /// <param name="BackgroundKeys">Added string Array list which allows designers to customise the form background and heading.</param>
        public ViewPromptManagerSettingsForm(DGSToolPrompt tool, string[] controlKeys, string[] BackgroundKeys)
            : base(tool)
        {
            // A BackgroundKeys array that is null or not of length 2 keeps the overlay and heading
            // set by the field initialisers.
            Initial(controlKeys, BackgroundKeys);
        }

        /// <summary>Initialises a new instance of this class for displaying and managing the specific tool prompt that was
        /// specified through <paramref name="tool"/>. The list of controls to be displayed is also set.</summary>
        /// <param name="controlKeys">Controls that should be appended to the prompt manager.
        /// These must be controls that are in the 'dgs' ImageList library.</param>
        /// <param name="BackgroundKeys">Image list keys to the background and header image items (of array length 2).</param>
        private void Initial(string[] controlKeys, string[] BackgroundKeys)  
        {
            PromptOrView = false;
            FullScreen = true;
            buttonKeys = controlKeys;
            // A null controlKeys throws here, because Length is read before any check.
            buttonCount = controlKeys.Length;
            // Integer division puts the extra button of an odd count on the right: 5 buttons give
            // changesideCount 2.
            changesideCount = buttonCount / 2;
            // SetReadouts sizes buttonOffsetYList from the string length, so building the string
            // from buttonCount makes both arrays match the button count. Every button starts as
            // type '0', a plain toggle.
            SetReadouts(new String('0', buttonCount)); // Warning: must be called after 'buttonCount' is set.
            if (BackgroundKeys != null && BackgroundKeys.Length == 2)
            {
                SetBackgrounds(BackgroundKeys[0], BackgroundKeys[1]);
            }
        }

        /// <summary>Allow user to customize the prompt background with a different overlay and header icon</summary>
        /// <param name="backForm">Background name as specified in XML FS, key of Image.ImageItems.</param>
        /// <param name="backHeading">Background name as specified in XML FS, key of Image.ImageItems (set as "" to
        /// use standard join symbol).</param>
        public override void SetBackgrounds(string backForm, string backHeading)
        {
            backgroundOverlay = backForm;
            backgroundHeadText = backHeading;
            base.SetBackgrounds(backForm, backHeading);
        }

        /// <summary>Allow user to add a prefix string before reading the imagelist collection text format
        /// of the prompt instruction character.</summary>
        public override void SetReadouts(string readoutPositions, bool AddDone, string prefix)
        {
            // The prefix is stored before the two-argument overload runs, so LoadView reads the
            // menu images with the new prefix.
            systemPrefix = prefix;
            SetReadouts(readoutPositions, AddDone);
        }

        /// <summary>Sets the type(s) of images to be used to display button instructions.
        /// Specified through <paramref name="readoutPositions"/>.
        /// The buttonCount variable must have already been set.</summary>
        /// <param name="readoutPositions">List of format values which specify which type of button format
        /// is to be used for each button.
        /// 0: no readout. 1: toggle with one image. 2: toggle with finder button. 3: toggle with another toggle.
        /// '9' values are ignored (used for no button).</param>
        /// <param name="DoneButton">True if a DONE button is to be shown.</param>
        public override void SetReadouts(string readoutPositions, bool DoneButton)
        {
            doneButton = DoneButton;
            // If any one button has a readout, every row gets the taller 160 spacing, which keeps
            // both columns on one row grid.
            int extraHeader = 0;
            buttonReadoutTypes = readoutPositions;
            // The offsets array follows the readout string length, not buttonCount. Start reads
            // index i - 2 for i up to buttonCount + 1, so the string must hold at least
            // buttonCount characters.
            buttonOffsetYList = new float[readoutPositions.Length];
            for (int i = 0; i < buttonReadoutTypes.Length; i ++)
            {
                if (buttonReadoutTypes[i] != '0')
                {
                    extraHeader = 160;
                }
            }
            // With all buttons of type '0', each row is 108 high. Types '3' and '9' then keep the
            // default offset of 0.
            for (int i = 0; i < buttonReadoutTypes.Length; i++)
            {
                if (extraHeader != 0)
                {
                    buttonOffsetYList[i] = extraHeader;
                }
                else if (buttonReadoutTypes[i] == '0')
                {
                    buttonOffsetYList[i] = 108;
                }
                else if (buttonReadoutTypes[i] == '1')
                {
                    buttonOffsetYList[i] = 160;
                }
                else if (buttonReadoutTypes[i] == '2')
                {
                    buttonOffsetYList[i] = 160;
                }
            }
        }

        /// <summary>Clears all current images contained within this prompt-manager class.</summary>
        public override void Clear()
        {
            // Either dictionary is null until the first LoadView, so both are checked before
            // clearing.
            if (imagesCommon != null)
            {
                imagesCommon.Clear();
            }
            if (imagesMenu != null)
            {
                imagesMenu.Clear();
            }
            base.Clear();
        }

        /// <summary>Starts the prompt manager part two - updates entity locations and loads
        /// the graphics to the relevant images and lists.</summary>
        /// <param name="drawArea">Drawing area control.</param>
        public override void Start(DrawAreaControl drawArea)
        {
            base.Start(drawArea);
            // These coordinates are fixed screen positions for the layout. Button offsets are
            // added to startTopLeft.
            startTopLeft = new PointF(180, 138);
            buttonExitTL = new PointF(1250, 580);
            bool usingTwoColumns = true;
            // Four or fewer buttons use one column, placed further right at X 500.
            if (buttonCount <= 4) // Above 4 indicates two columns.
            {
                usingTwoColumns = false;
                startTopLeft.X = 500;
            }
            // Slot 0 is EXIT. Slots 1 to buttonCount are the buttons, and the last slot takes an
            // offset but no button in LoadView.
            CreatePositionsArray((buttonCount + 2));
            positions[0].Offset(buttonExitTL.X, buttonExitTL.Y); // Arrow/Exit button
            int countTemp = 1;
            bool column2 = false;
            float accumOffset = 0;
            for (int i = 1; i < buttonCount + 2; i++)
            {
                // The first button sits at the start point. Each later slot adds the height of the
                // previous button, buttonOffsetYList[i - 2].
                if (i != 1)
                {
                    // The first slot past changesideCount moves to the second column and resets
                    // the running offset, so that column starts at the top. With 6 buttons and
                    // offsets of 160, slots 1 to 3 sit at Y 138, 298 and 458, and slot 4 goes back
                    // to Y 138 at X 780.
                    if ((i > changesideCount) && !column2 & usingTwoColumns)
                    {
                        column2 = true;
                        countTemp = 1;
                        accumOffset = 0;
                    }
                    else
                    {
                        accumOffset += buttonOffsetYList[i - 2];
                    }
                }
                if ((i > changesideCount) && usingTwoColumns)
                {
                    positions[i].Offset(startTopLeft.X + 600, startTopLeft.Y + accumOffset); // Large offset after this-column
                }
                else
                {
                    positions[i].Offset(startTopLeft.X, startTopLeft.Y + accumOffset);
                }
                countTemp ++;
            }
            // Positions set from outside replace the computed ones, index by index, for as many
            // entries as positionsAdjusted holds.
            if (positionsAdjusted != null)
            {
                for (int i = 0; i < positionsAdjusted.Length; i++)
                {
                    positions[i].Copy(positionsAdjusted[i]);
                }
            }
            LoadView(drawArea, true);
        }

        /// <summary>Adds all displayed items to the entity list, sets their options and positions.</summary>
        /// <param name="drawArea">Drawing area control.</param>
        /// <param name="startNow">True if start the prompt immediately.</param>
        public override void LoadView(DrawAreaControl drawArea, bool startNow)
        {
            // Clearing first drops the images and entities of any earlier load, so LoadView can
            // run again without doubling items.
            Clear();
            ImageList dgsImg = App.Images.Items("dgs");
            // The order of this key array must match the ImageNames enumeration, because the
            // dictionary is indexed by position. Entries 6 and 7 are the finder images.
            imagesCommon = dgsImg.GetImageObjectsDictionary(new string[]
            {
                backgroundOverlay, backgroundHeadText, // 00:background, 01:background2,
                "PlainButtons.Toggle-Switch-ON", "PlainButtons.Toggle-Switch-OFF", // 02:ON, 03:OFF, 
                "Menu.400.454.10", "Menu.400.454.11", "Common.Finder-Button", "Common.Finder-Button-Pressed", // 04:readout, 05:readPressed,
                "Menu.800.832.10", "Menu.800.832.11", "Menu.800.831.10", "Menu.800.831.11"
            }); // 08:done, 09:donePressed, 10:exit, 11:exitPressed;
            // imagesMenu is indexed by button position, so imagesMenu[i - 1] is the image for
            // buttonKeys[i - 1].
            imagesMenu = dgsImg.GetImageObjectsDictionary(buttonKeys, systemPrefix);
            // The background is built here, but added last, after the buttons.
            BitmapObject backImage = DrawBackgroundAndHeading(drawArea.GetDrawingSize());
            scale.Copy(drawArea.DcmMng.ConsoleScale);
            scaleBase.Copy(drawArea.DcmMng.DGS.ConsoleBaseScale);
            AddImageItem(drawArea, dgsImg, positions[0], "EXIT", (BitmapObject)imagesCommon[(int)ImageNames.exit],
                (BitmapObject)imagesCommon[(int)ImageNames.exitPressed], (int)CurrentToolPrompt, false, false);
            if (doneButton)
            {
                // DONE sits 100 units below EXIT.
                PointI pDone = new PointI(positions[0]);
                pDone.X += 0;
                pDone.Y += 100;
                AddImageItem(drawArea, dgsImg, pDone, "DONE", (BitmapObject)imagesCommon[(int)ImageNames.done],
                    (BitmapObject)imagesCommon[(int)ImageNames.donePressed], (int)CurrentToolPrompt, false, false);
            }
            // Buttons are added only when the key array still matches buttonCount. Otherwise only
            // EXIT, DONE and the background are shown.
            if (buttonCount == buttonKeys.Length)
            {
                for (int i = 1; i < buttonCount + 1; i++)
                {
                    string key = buttonKeys[i - 1];
                    bool pressedState = GetSettingsStartPressed(drawArea, key);
                    if (buttonReadoutTypes[i - 1] != '9') // Note: buttonReadoutTypes set by 'SetReadouts'
                    {
                        if (buttonReadoutTypes[i - 1] == '0')
                        {
                            // The on and off images swap with the stored state, so the first image
                            // shown always matches the current setting.
                            AddImageItem(drawArea, dgsImg, positions[i], key, (BitmapObject)imagesCommon[
                                pressedState ? (int)ImageNames.pressed : (int)ImageNames.pressedEmpty],
                                (BitmapObject)imagesCommon[pressedState ? (int)ImageNames.pressedEmpty : (int)ImageNames.pressed],
                                (int)CurrentToolPrompt, false, true, true);
                        }
                        else if (buttonReadoutTypes[i - 1] == '3') // Special case - buttons shown directly on screen (i.e. still pictures).
                        {
                            // Type '3' uses this button's menu image and the next button's menu
                            // image as the pair. The loop then skips the next key, which therefore
                            // gets no button of its own.
                            BitmapObject image1 = (BitmapObject)imagesMenu[i - 1];
                            BitmapObject image2 = (BitmapObject)imagesMenu[i];
                            AddImageItem(drawArea, dgsImg, positions[i], key, image1, image2, (int)CurrentToolPrompt, false, true, true);
                            i++;
                            continue;
                        }
                        else if (buttonReadoutTypes[i - 1] == '1' || buttonReadoutTypes[i - 1] == '2')
                        {
                            // Type '2' places a finder button near the top-left, with its key
                            // ending in ".Finder". The readout box and its text follow for both
                            // '1' and '2'.
                            if (buttonReadoutTypes[i - 1] == '2')
                            { // Adding finder button if '2'.
                                PointI pFinder0 = new PointI(positions[i]);
                                pFinder0.X += 20;
                                pFinder0.Y += -12;
                                AddImageItem(drawArea, dgsImg, pFinder0, key + ".Finder", (BitmapObject)imagesCommon[(int)ImageNames.finder],
                                    (BitmapObject)imagesCommon[(int)ImageNames.finderPressed], (int)CurrentToolPrompt, false, true, true);
                            }
                            PointI pFinder = new PointI(positions[i]);
                            pFinder.X += 25;
                            pFinder.Y += 70;
                            AddImageItem(drawArea, dgsImg, pFinder, key, (BitmapObject)imagesCommon[(int)ImageNames.readout],
                                (BitmapObject)imagesCommon[(int)ImageNames.readoutPressed], (int)CurrentToolPrompt, false, true, false);
                            // The readout text sits 360 right and 55 down from the readout image
                            // and is scaled, while the image positions are not.
                            pFinder.X += 360;
                            pFinder.Y += 55;
                            AddTextItem(drawArea, ScalePoint(pFinder), GetSettingsStartText(drawArea, key),
                                (int)CurrentToolPrompt, PromptButtonType.Text01, true, 12);
                        }
                        // The menu icon is drawn over the toggle or readout but cannot be pressed,
                        // so presses reach the control beneath it.
                        if (imagesMenu[i - 1] != null)
                        {
                            AddImageItem(drawArea, dgsImg, positions[i], key, (BitmapObject)imagesMenu[i - 1], null,
                                (int)CurrentToolPrompt, true, false, true); // Not pressable
                        }
                    }
                }
            }
            // The full-screen background is added last and is not pressable. It spans the whole
            // draw area.
            AddImageItem(drawArea, dgsImg, new PointI(), backgroundOverlay, backImage, null, (int)CurrentToolPrompt, true, false); // Not pressable
            PositionEntities(drawArea, 1);
        }

        /// <summary>Creates a background bitmap image by drawing the background and heading settings images.</summary>
        private BitmapObject DrawBackgroundAndHeading(Size backSize)
        {
            BitmapObject topImg = (BitmapObject)imagesCommon[(int)ImageNames.background];
            BitmapObject top2Img = (BitmapObject)imagesCommon[(int)ImageNames.background2];
            // The canvas takes the overlay's pixel format and the draw area's size. A null overlay
            // image throws here, before the try.
            BitmapObject backImage = ImageTools.GetBitmapObject(backSize, topImg.PixelFormat);
            try
            {
                using (GraphicsObject gfx = Platform.GetGraphics(backImage, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ViewAsBitmap)))
                {
                    gfx.DrawImage(topImg, new Rectangle(0, 0, backImage.Width, backImage.Height));
                    // The heading is optional. When present it is centred horizontally at the top:
                    // a 1280-wide canvas and a 200-wide heading give X 540.
                    if (top2Img != null)
                    {
                        Rectangle top2Pos = new Rectangle(backImage.Width / 2 - top2Img.Width / 2, 0, top2Img.Width, top2Img.Height);
                        gfx.DrawImage(top2Img, top2Pos);
                    }
                }
            }
            catch
            {
            }
            return backImage;
        }

        /// <summary>Returns true if the button of the specified setting should start as pressed
        /// for the current tool prompt (Snaps, View or Plot).</summary>
        /// <param name="drawArea">Drawing area control.</param>
        /// <param name="key">Setting key of the button.</param>
        private bool GetSettingsStartPressed(DrawAreaControl drawArea, string key)
        {
            if (CurrentToolPrompt == DGSToolPrompt.Snaps)
            {
                // The point-only snap shows as pressed when new points are not allowed, the
                // inverse of AllowNewPoint.
                if (key == "SettingsSnap.PointOnly")
                {
                    return !App.PgmSet.AllowNewPoint;
                }
                return App.PgmSet.GetViewSettings.IsSettingFlagOn(key);
            }
            else if (CurrentToolPrompt == DGSToolPrompt.ViewMCT)
            {
                return App.PgmSet.GetViewSettings.IsSettingFlagOn(key);
            }
            else if (CurrentToolPrompt == DGSToolPrompt.PlotMCT)
            {
                return App.PgmSet.GetPlotSettings.IsSettingFlagOn(key);
            }
            else
            {
                // Other prompts always start unpressed.
                return false;
            }
        }

        /// <summary>Returns the current value of the edit field with the specified key.</summary>
        private string GetSettingsStartText(DrawAreaControl drawArea, string key)
        {
            return drawArea.DgsMng.EditMng.GetEditFieldValue(key);
        }

        /// <summary>Function which adds an image to the ToolPrompt manager so that it is displayed on screen.</summary>
        /// <param name="drawArea">Drawing area control.</param>
        /// <param name="text">Image item name to be checked (Function).</param>
        /// <param name="promptType">Prompt type of the item.</param>
        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            base.AddEntity(drawArea, text, promptType);
        }

        /// <summary>A button from the prompt manager has been clicked. Initiate the relevant function.</summary>
        /// <param name="func">Function which the drawing area should act upon (e.g. func = "Next" for the NEXT prompt).</param>
        public override void SetExtraData(string func)
        {
            // Settings buttons only swap their own images here. The setting value itself is not
            // changed at this point.
            if (func.StartsWith("SnapSettings") || func.StartsWith("Settings"))
            {
                Entity eSelect = GetSelectedEntity(func);
                if (eSelect != null)
                {
                    ((DrawImage)eSelect).ToggleImages();
                }
            }
            else
            {
                base.SetExtraData(func);
            }
        }
    }
}
