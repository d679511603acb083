/*
 * Builds a full-screen settings panel of image buttons for a DGS tool prompt. The constructor
 * records the button keys, and a readout string gives each button its kind: '0' toggle, '1'
 * readout, '2' readout with finder, '3' an off/on image pair taking two keys, '9' not shown. Start
 * lays out an exit slot plus one column of button slots, or two columns when there are more than
 * four buttons, then calls LoadView. LoadView loads images from the "dgs" library and adds the
 * exit button, an optional done button, the buttons and their readouts, and finally the
 * background. SetExtraData toggles a button's images for function names starting with "Settings"
 * or "SnapSettings".
 */
using System;
using System.Collections.Generic;
using CommonSettings;
using System.Windows.Forms;
using System.Drawing.Imaging;
using DrawTools.App;
using JaltaRa;
using Base;
using Base.Images;
using Base.Drawing;
using PointF = Base.Drawing.PointF;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ViewPromptManagerSettingsForm : ViewPromptManager
    {
        /// <summary>
        /// The values index imagesCommon, so their order must match the key list in LoadView; e.g.
        /// exit (10) reads "Menu.800.831.10".
        /// </summary>
        public enum ImageNames
        {
            background,
            background2,
            pressed,
            pressedEmpty,
            readout,
            readoutPressed,
            finder,
            finderPressed,
            done,
            donePressed,
            exit,
            exitPressed,
        }


        protected Dictionary<int, object> imagesCommon;
        protected Dictionary<int, object> imagesMenu;
        protected PointF startTopLeft;
        protected PointF buttonExitTL;
        /// <summary>
        /// Vertical step after each button, filled in by SetReadouts.
        /// </summary>
        protected float[] buttonOffsetYList;
        protected int buttonCount;
        /// <summary>
        /// With more than four buttons, slots numbered above this go into the right-hand column.
        /// </summary>
        protected int changesideCount;
        protected JaltaRa.PointD scaleBase = new JaltaRa.PointD();
        protected string backgroundOverlay = "Common.Transparent-Overlay";
        protected string backgroundHeadText = "";
        private string[] buttonKeys;
        private string buttonReadoutTypes;
        private bool doneButton;
        protected string systemPrefix = "MCTouch.";
        public ViewPromptManagerSettingsForm(DGSToolPrompt tool, params string[] controlKeys) : base(tool)
        {
            this.Initial(controlKeys, new string[] { "Common.Transparent-Overlay", "" });
        }
        public ViewPromptManagerSettingsForm(DGSToolPrompt tool, string[] controlKeys, string[] BackgroundKeys) : base(tool)
        {
            this.Initial(controlKeys, BackgroundKeys);
        }
        private void Initial(string[] controlKeys, string[] BackgroundKeys)
        {
            this.PromptOrView = false;
            this.FullScreen = true;
            this.buttonKeys = controlKeys;
            this.buttonCount = controlKeys.Length;
            // E.g. 6 keys give 3 per side and 5 keys give 2.
            this.changesideCount = this.buttonCount / 2;
            // Starts every button as a plain toggle, one '0' per key.
            this.SetReadouts(new string('0', this.buttonCount));
            // Backgrounds are replaced only when exactly two keys are given.
            if (BackgroundKeys != null && BackgroundKeys.Length == 2)
            {
                this.SetBackgrounds(BackgroundKeys[0], BackgroundKeys[1]);
            }
        }
        public override void SetBackgrounds(string backForm, string backHeading)
        {
            this.backgroundOverlay = backForm;
            this.backgroundHeadText = backHeading;
            base.SetBackgrounds(backForm, backHeading);
        }
        /// <summary>
        /// Stores the image key prefix used for the menu button images, then does the usual readout
        /// setup.
        /// </summary>
        public override void SetReadouts(string readoutPositions, bool AddDone, string prefix)
        {
            this.systemPrefix = prefix;
            this.SetReadouts(readoutPositions, AddDone);
        }
        /// <summary>
        /// If any character is not '0', every button gets a step of 160; otherwise every button
        /// gets 108. E.g. "000" gives 108 each and "010" gives 160 each.
        /// </summary>
        public override void SetReadouts(string readoutPositions, bool DoneButton)
        {
            this.doneButton = DoneButton;
            int readouts = 0;
            this.buttonReadoutTypes = readoutPositions;
            this.buttonOffsetYList = new float[readoutPositions.Length];
            for (int i = 0; i < this.buttonReadoutTypes.Length; i++)
            {
                if (this.buttonReadoutTypes[i] != '0')
                {
                    readouts = 160;
                }
            }
            for (int i = 0; i < this.buttonReadoutTypes.Length; i++)
            {
                if (readouts != 0)
                {
                    this.buttonOffsetYList[i] = readouts;
                    continue;
                }
                if (this.buttonReadoutTypes[i] == '0')
                {
                    this.buttonOffsetYList[i] = 108f;
                    continue;
                }
                if (this.buttonReadoutTypes[i] == '1')
                {
                    this.buttonOffsetYList[i] = 160f;
                    continue;
                }
                if (this.buttonReadoutTypes[i] == '2')
                {
                    this.buttonOffsetYList[i] = 160f;
                    continue;
                }

            }
        }
        public override void Clear()
        {
            if (this.imagesCommon != null)
            {
                this.imagesCommon.Clear();
            }
            if (this.imagesMenu != null)
            {
                this.imagesMenu.Clear();
            }
            base.Clear();
        }

        /// <summary>
        /// Slot 0 is the exit button at (1250,580). Slots 1 onward start at (180,138) and move down
        /// by each button's step. With more than four buttons, the slots after changesideCount
        /// restart at the top of a second column 600 to the right; with four or fewer there is one
        /// column at X 500. E.g. six '0' buttons put slots 1-3 at Y 138, 246 and 354 on X 180, and
        /// slots 4-7 at Y 138, 246, 354 and 462 on X 780.
        /// </summary>
        public override void Start(DrawAreaControl drawArea)
        {
            base.Start(drawArea);
            this.startTopLeft = new PointF(200 - 20, 106 + 32);
            this.buttonExitTL = new PointF(1250, 580);
            bool twoSideButtons = true;
            if (this.buttonCount <= 4)
            {
                twoSideButtons = false;
                this.startTopLeft.X = 500;
            }
            // buttonCount+2 slots: the exit, one per button, and one more after the last; slot i
            // adds step i-2, so every step index stays within the list.
            this.CreatePositionsArray(this.buttonCount + 2);
            this.positions[0].Offset((double)buttonExitTL.X, (double)buttonExitTL.Y);
            int currentSide = 1;
            bool toRightSide = false;
            float offsetY = 0;
            for (int i = 1; i < this.buttonCount + 2; i++)
            {
                if (i != 1)
                {
                    // The first slot past changesideCount resets offsetY to 0 instead of adding a
                    // step, which starts the right column at the top.
                    if (i > changesideCount && !toRightSide && twoSideButtons)
                    {
                        toRightSide = true;
                        currentSide = 1;
                        offsetY = 0;
                    }
                    else
                    {
                        offsetY = offsetY + this.buttonOffsetYList[i - 2];
                    }
                }
                if (i > changesideCount && twoSideButtons)
                {
                    this.positions[i].Offset((double)(this.startTopLeft.X + 600), (double)(this.startTopLeft.Y + offsetY));
                }
                else
                {
                    this.positions[i].Offset((double)this.startTopLeft.X, (double)(this.startTopLeft.Y + offsetY));
                }
                currentSide++;
            }
            // Any preset adjusted positions overwrite the computed ones index by index;
            // ReadoutCalcPositions is the same array as positions.
            if (this.positionsAdjusted != null)
            {
                PointI[] ReadoutCalcPositions = this.positions;
                for (int i = 0; i < this.positionsAdjusted.Length; i++)
                {
                    ReadoutCalcPositions[i].Copy(positionsAdjusted[i]);
                }
            }
            this.LoadView(drawArea, true);
        }

        /// <summary>
        /// Clears the image dictionaries and base state, reloads the images, adds the exit, the
        /// optional done button, the buttons and the background in that order, and then positions
        /// them at scale 1.0.
        /// </summary>
        public override void LoadView(DrawAreaControl drawArea, bool startNow)
        {
            this.Clear();
            Base.Images.ImageList dgsImageList = this.App.Images.Items("dgs");
            this.imagesCommon = dgsImageList.GetImageObjectsDictionary(new string[] {
								backgroundOverlay,
								backgroundHeadText,
								"PlainButtons.Toggle-Switch-ON",
								"PlainButtons.Toggle-Switch-OFF",
								"Menu.400.454.10",
								"Menu.400.454.11",
                                "Common.Finder-Button",
                                "Common.Finder-Button-Pressed",
								"Menu.800.832.10",	// done
								"Menu.800.832.11",
								"Menu.800.831.10",	// exit
								"Menu.800.831.11"
				});
            // Menu images are looked up from buttonKeys with systemPrefix and indexed by button
            // position, so imagesMenu[i - 1] belongs to slot i.
            this.imagesMenu = dgsImageList.GetImageObjectsDictionary(this.buttonKeys, systemPrefix);
            BitmapObject backgroundH = this.DrawBackgroundAndHeading(drawArea.GetDrawingSize());

            this.scale.Copy(drawArea.DcmMng.ConsoleScale);
            this.scaleBase.Copy(drawArea.DcmMng.DGS.ConsoleBaseScale);
            this.AddImageItem(drawArea, dgsImageList, this.positions[0], "EXIT",
                (Base.Images.BitmapObject)this.imagesCommon[(int)ImageNames.exit],
                (Base.Images.BitmapObject)this.imagesCommon[(int)ImageNames.exitPressed], (int)(CurrentToolPrompt), false, false);

            if (doneButton)
            {
                // The done button sits 100 below the exit button.
                JaltaRa.PointI donePos = new JaltaRa.PointI(this.positions[0]);
                donePos.X = donePos.X;
                donePos.Y = donePos.Y + 100;
                this.AddImageItem(drawArea, dgsImageList, donePos, "DONE",
                        (Base.Images.BitmapObject)this.imagesCommon[(int)ImageNames.done],
                        (Base.Images.BitmapObject)this.imagesCommon[(int)ImageNames.donePressed], (int)(CurrentToolPrompt), false, false);
            }
            // Buttons are added only while buttonCount still matches the number of keys.
            if (this.buttonCount == this.buttonKeys.Length)
            {
                for (int i = 1; i < this.buttonCount + 1; i++)
                {
                    string key = this.buttonKeys[i - 1];
                    bool startPressed=this.GetSettingsStartPressed(drawArea, key);
                    // A '9' leaves its slot empty.
                    if (buttonReadoutTypes[i - 1] != '9')
                    {
                        // If 0 then just a toggle
                        if (buttonReadoutTypes[i - 1] == '0')
                        {

                            // The current setting decides which image shows first: a button that
                            // starts pressed shows the pressed image and switches to empty, and
                            // one that starts unpressed does the reverse.
                            this.AddImageItem(drawArea, dgsImageList, this.positions[i], key,
                                (Base.Images.BitmapObject)imagesCommon[startPressed ? (int)ImageNames.pressed : (int)ImageNames.pressedEmpty],
                                (Base.Images.BitmapObject)imagesCommon[startPressed ? (int)ImageNames.pressedEmpty : (int)ImageNames.pressed], (int)(CurrentToolPrompt), false, true,true);
                        }
                        else if (buttonReadoutTypes[i - 1] == '3')
                        {

                            // A '3' uses this key's image as off and the next key's image as on;
                            // i++ then skips that next key, and continue skips the menu overlay
                            // below. E.g. keys A,B with types "33" give one button at slot 1 with
                            // images A and B, and slot 2 stays unused.
                            Base.Images.BitmapObject offObj = (Base.Images.BitmapObject)imagesMenu[i - 1];
                            Base.Images.BitmapObject onObj = (Base.Images.BitmapObject)imagesMenu[i];

                            this.AddImageItem(drawArea, dgsImageList, this.positions[i], key, offObj, onObj, (int)(CurrentToolPrompt), false, true,true); i++;
                            continue;
                        }
                        else if (buttonReadoutTypes[i - 1] == '1' || buttonReadoutTypes[i - 1] == '2')
                        {
                            JaltaRa.PointI pos;
                            if (buttonReadoutTypes[i - 1] == '2')
                            {
                                pos = new JaltaRa.PointI(this.positions[i]);
                                // The finder button sits 20 right of and 12 above the slot.
                                pos.X += 20;
                                pos.Y -= 12;
                                this.AddImageItem(drawArea, dgsImageList, pos, key + ".Finder",
                                    (Base.Images.BitmapObject)imagesCommon[(int)ImageNames.finder],
                                    (Base.Images.BitmapObject)imagesCommon[(int)ImageNames.finderPressed], (int)(CurrentToolPrompt), false, true,true);
                            }
                            pos = new JaltaRa.PointI(this.positions[i]);
                            // The readout image sits at (+25,+70) from the slot and its text a
                            // further (+360,+55), i.e. (+385,+125); the text point is scaled, and
                            // the text starts as the edit field's current value.
                            pos.X += 25;
                            pos.Y += 70;
                            this.AddImageItem(drawArea, dgsImageList, pos, key,
                                (Base.Images.BitmapObject)imagesCommon[(int)ImageNames.readout], (Base.Images.BitmapObject)imagesCommon[(int)ImageNames.readoutPressed], (int)(CurrentToolPrompt), false, true, false);
                            pos.X += 360;
                            pos.Y += 55;
                            this.AddTextItem(drawArea, this.ScalePoint(pos), GetSettingsStartText(drawArea, key), (int)CurrentToolPrompt, PromptButtonType.Text01, true, 12f);
                        }
                        // The button's own menu image goes on its slot after any toggle or readout
                        // parts; a null entry adds nothing.
                        if (this.imagesMenu[i - 1] != null)
                        {
                            this.AddImageItem(drawArea, dgsImageList, this.positions[i], key, (Base.Images.BitmapObject)this.imagesMenu[i - 1], null, (int)(CurrentToolPrompt), true, false,true);
                        }
                    }
                    
                }
            }
            // The background is added last, at the origin.
            this.AddImageItem(drawArea, dgsImageList, new JaltaRa.PointI(), this.backgroundOverlay, backgroundH, null, (int)(CurrentToolPrompt), true, false);
            this.PositionEntities(drawArea, 1.0);
        }

        /// <summary>
        /// Builds a bitmap of the drawing size in the background's pixel format, stretches the
        /// background over it, and centres background2 along the top edge; e.g. a 1920-wide bitmap
        /// with a 600-wide heading places the heading at X 660. If drawing throws, the bitmap is
        /// returned as far as it was drawn.
        /// </summary>
        private BitmapObject DrawBackgroundAndHeading(Base.Drawing.Size backSize)
        {
            BitmapObject background = (BitmapObject)imagesCommon[(int)ImageNames.background];
            BitmapObject background2 = (BitmapObject)imagesCommon[(int)ImageNames.background2];
            BitmapObject backgroundH = Base.ImageTools.GetBitmapObject(backSize, background.PixelFormat);
            try
            {
                using (GraphicsObject gImage = Base.Platform.GetGraphics(backgroundH, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageControls)))
                {
                    DrawingToolsEx.DrawImage(gImage, background, new Rectangle(0, 0, backgroundH.Width, backgroundH.Height));
                    if (background2 != null)
                    {
                        Rectangle rBSource2 = new Rectangle((backgroundH.Width/2)-(background2.Width/2), 0, background2.Width, background2.Height);
                        DrawingToolsEx.DrawImage(gImage, background2, rBSource2);
                    }
                }
            }
            catch
            {
            }
            return backgroundH;
        }
        
        /// <summary>
        /// The prompt decides which settings a toggle starts from: snaps and view read the view
        /// settings, plot reads the plot settings, and any other prompt starts unpressed.
        /// "SettingsSnap.PointOnly" starts pressed when new points are not allowed.
        /// </summary>
        private bool GetSettingsStartPressed(DrawAreaControl drawArea, string key)
        {
            if (CurrentToolPrompt == DGSToolPrompt.Snaps)
            {
                if (key == "SettingsSnap.PointOnly")
                {
                    return !this.App.PgmSet.AllowNewPoint;
                }
                return this.App.PgmSet.GetViewSettings.IsSettingFlagOn(key);
            }
            else if (CurrentToolPrompt == DGSToolPrompt.ViewMCT)
            {
                return this.App.PgmSet.GetViewSettings.IsSettingFlagOn(key);
            }
            else if (CurrentToolPrompt == DGSToolPrompt.PlotMCT)
            {
                return this.App.PgmSet.GetPlotSettings.IsSettingFlagOn(key);
            }
            return false;
        }
        private string GetSettingsStartText(DrawAreaControl drawArea, string key)
        {
            return drawArea.DgsMng.EditMng.GetEditFieldValue(key);
        }

        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            base.AddEntity(drawArea, text, promptType);
        }
        /// <summary>
        /// Names starting with "Settings" or "SnapSettings" toggle the images of the matching
        /// selected entity and do not reach base; every other name is passed to base.
        /// </summary>
        public override void SetExtraData(string func)
        {
            if (func.StartsWith("SnapSettings") || func.StartsWith("Settings"))
            {
                Entity entity = this.GetSelectedEntity(func);
                if (entity != null)
                {
                    ((DrawImage)entity).ToggleImages();
                }
                return;
            }
            base.SetExtraData(func);
            
        }
    }
	
}
