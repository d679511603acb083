/*
 * Shows a full-screen panel of readout toggle buttons whose set depends on whether the 400, 500 or
 * 600 console menu is current. On the first LoadView it picks a key table and image names, paints
 * a composite background into a bitmap the size of the drawing area and caches the images. Each
 * LoadView then reads the readout flags and adds the exit button, one button per slot whose key is
 * not -1, and the background last. SetExtraData flips a flag and swaps its button images when a
 * "Pressed.NN" id arrives, and GetExtraData returns the flags as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JaltaRa;
using Base.Drawing;
using Base.Images;
using CommonSettings;

namespace DrawTools
{
    public class ViewPromptManagerReadoutSettings : ViewPromptManager
    {
        /// <summary>
        /// The exit and exitPressed values index the first two entries of names; the composite
        /// background is looked up through images.Count - 1 instead.
        /// </summary>
        public enum ImageNames
        {
            exit = 0,
            exitPressed,
            background
        };
        /// <summary>
        /// Each table maps a button slot to the index of its readout flag, with -1 for a slot that
        /// gets no button; slot c also uses positions[c] and the image pair at names 2 + 2c.
        /// </summary>
        int[] keys400 = new int[]
            {0,
             1,
             2,
             3,
             4,
             5,
             6,
             -1,
             -1,
             };
        /// <summary>
        /// Slot 1 is skipped here, matching the empty image pair that the draw menu list has in
        /// that place.
        /// </summary>
        int[] keys500 = new int[]
            {
             0,
            -1,
             2,
             3,
             4,
             5,
             6,
            -1,
            -1,
             };
        /// <summary>
        /// The cut menu shows slots 0 to 7; slot 8 is -1 in all three tables.
        /// </summary>
        int[] keys600 = new int[]
            {0,
             1,
             2,
             3,
             4,
             5,
             6,
             7,
             -1,
             };
        Dictionary<int, object> images = null;
        PointF startTopLeft;
        SizeF buttonSize;
        PointI buttonExitTL;
        int[] buttonKeys;
        /// <summary>
        /// The menu choice, the key table and the images are built only on the first LoadView, and
        /// later calls reuse them.
        /// </summary>
        bool FirstLoadNow = true;
        PointD scaleBase = new PointD();
        /// <summary>
        /// Holds one character per readout flag, with '1' meaning shown; it is refreshed on each
        /// LoadView and flipped by SetExtraData.
        /// </summary>
        char[] visibleSettings;
        public ViewPromptManagerReadoutSettings(SELDAVEXToolPrompt tool)
         : base(tool)
        {
            this.PromptOrView = false;
            this.FullScreen = true;

            startTopLeft = new PointF(0, 0);
            buttonExitTL = new PointI(1250, 800);
            buttonSize = new SizeF(154, 48);  //button_menu

            // There is one position per slot; since slot 8 is -1 in every key table, LoadView adds
            // no button at (1000, 23).
            this.positions = new PointI[]
            {
                new PointI(355, 52),
                new PointI(355, 160),
                new PointI(355, 220),
                new PointI(355, 280),
                new PointI(355, 340),
                new PointI(355, 395),
                new PointI(355, 450),
                new PointI(355, 695),
                new PointI(1000, 23)
            };

        }
        public override void Start(DrawAreaControl drawArea)
        {
            base.Start(drawArea);
            LoadView(drawArea, true);
        }
        public override void LoadView(DrawAreaControl drawArea, bool startNow)
        {
            this.Clear();
            ImageList imglist = this.App.Images.Items("seldavex");

            
            if (FirstLoadNow == true)
            {
                // On a lathe the "-Lathe" suffix selects the cut menu's text overlay and its
                // cutter and offset images.
                bool isLathe = drawArea.SeldavexMng.SELDAVEX.IsSELDAVEXLathe ? true : false;  
                string cpos = isLathe ? "-Lathe" : "";   
                string baseName = ""; 
                string textName = ""; 
                string[] names = null;
                // Menus are tested in the order 400, 500, 600. Each names array holds 20 entries:
                // the exit pair, then an OFF and ON pair per slot, padded with empty strings so
                // the indices line up with the key table.
                if (drawArea.CurrentConsoleMenuIs("Menu.400"))   
                {
                    buttonKeys = keys400;   
                    baseName = "OverlayBackgrounds.TRACE-Readout-Overlay-Background";  
                    textName = "OverlayBackgrounds.TRACE-Readout-Text";  
                    names = new string[]
                        {"Menu.400.430.10",  
                     "Menu.400.430.11",  
                     "ReadoutSettings.READOUT-Button-XY-OFF",
                     "ReadoutSettings.READOUT-Button-XY-ON",
                     "ReadoutSettings.READOUT-Button-Edge-Finder-OFF",
                     "ReadoutSettings.READOUT-Button-Edge-Finder-ON",
                     "ReadoutSettings.READOUT-Button-ANGLE-OFF",
                     "ReadoutSettings.READOUT-Button-ANGLE-ON",
                     "ReadoutSettings.READOUT-Button-POINT-to-POINT-OFF",
                     "ReadoutSettings.READOUT-Button-POINT-to-POINT-ON",
                     "ReadoutSettings.READOUT-Button-X-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-X-Relative-ON",
                     "ReadoutSettings.READOUT-Button-Y-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-Y-Relative-ON",
                     "ReadoutSettings.READOUT-Button-Z-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-Z-Relative-ON",
                     "", "", "", "" };   
                }
                else if (drawArea.CurrentConsoleMenuIs("Menu.500"))   
                {
                    buttonKeys = keys500;   
                    baseName = "OverlayBackgrounds.DRAW-Readout-Overlay-Background";  
                    textName = "OverlayBackgrounds.DRAW-Readout-Text";  
                    names = new string[]
                        {"Menu.400.430.10",  
                     "Menu.400.430.11",  
                     "ReadoutSettings.READOUT-Button-XY-OFF",
                     "ReadoutSettings.READOUT-Button-XY-ON",
                     "", "",
                     "ReadoutSettings.READOUT-Button-ANGLE-OFF",
                     "ReadoutSettings.READOUT-Button-ANGLE-ON",
                     "ReadoutSettings.READOUT-Button-POINT-to-POINT-OFF",
                     "ReadoutSettings.READOUT-Button-POINT-to-POINT-ON",
                     "ReadoutSettings.READOUT-Button-X-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-X-Relative-ON",
                     "ReadoutSettings.READOUT-Button-Y-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-Y-Relative-ON",
                     "ReadoutSettings.READOUT-Button-Z-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-Z-Relative-ON",
                     "", "", "", "" };   
                }
                else if (drawArea.CurrentConsoleMenuIs("Menu.600"))   
                {
                    buttonKeys = keys600;   
                    baseName = "OverlayBackgrounds.CUT-Readout-Overlay-Background";  
                    textName = "OverlayBackgrounds.CUT-Readout-Text" + cpos;  
                    names = new string[]
                        {"Menu.400.430.10",  
                     "Menu.400.430.11",  
                     "ReadoutSettings.READOUT-Button-XY-OFF",
                     "ReadoutSettings.READOUT-Button-XY-ON",
                     "ReadoutSettings.READOUT-Button-CUTTER-OFF" + cpos,
                     "ReadoutSettings.READOUT-Button-CUTTER-ON" + cpos,
                     "ReadoutSettings.READOUT-Button-ANGLE-OFF",
                     "ReadoutSettings.READOUT-Button-ANGLE-ON",
                     "ReadoutSettings.READOUT-Button-POINT-to-POINT-OFF",
                     "ReadoutSettings.READOUT-Button-POINT-to-POINT-ON",
                     "ReadoutSettings.READOUT-Button-X-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-X-Relative-ON",
                     "ReadoutSettings.READOUT-Button-Y-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-Y-Relative-ON",
                     "ReadoutSettings.READOUT-Button-Z-Relative-OFF",
                     "ReadoutSettings.READOUT-Button-Z-Relative-ON",
                     "ReadoutSettings.READOUT-Button-OFFSET-OFF" + cpos,  
                     "ReadoutSettings.READOUT-Button-OFFSET-ON" + cpos,
                     "", "" };  
                }    
               

                BitmapObject template = imglist.GetImageObject(baseName);
                BitmapObject templateText = imglist.GetImageObject(textName);
                // The overlay background and its text are painted into one bitmap the size of the
                // drawing area and handed to DrawAndUpdateConsole before the images are cached.
                BitmapObject fullbmo = Base.ImageTools.GetBitmapObject(drawArea.GetDrawingSize(), template.PixelFormat);
                // The active flag is set only while painting; because the catch below swallows
                // failures, it is reset whether or not painting succeeds.
                drawArea.SeldavexMng.IsReadoutSettingsViewActive = true;
                Base.Drawing.Rectangle drawRect = new Base.Drawing.Rectangle(0, 0, fullbmo.Width, fullbmo.Height);
                try

                {
                    using (GraphicsObject gInMemory = Base.Platform.GetGraphics(fullbmo, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ConsoleBackgroundReadout)))
                    {
                        DrawingToolsEx.DrawImage(gInMemory, template, drawRect);
                        DrawingToolsEx.DrawImage(gInMemory, templateText, drawRect);

                        drawArea.DrawAndUpdateConsole(gInMemory, true, false);
                        drawArea.DrawAndUpdateConsole(gInMemory, true, true);
                    }
                }
                catch { }
                drawArea.SeldavexMng.IsReadoutSettingsViewActive = false;
                images = imglist.GetImageObjectsDictionary(names);
                // The composite takes the key equal to the current count, which makes it the last
                // entry, and that is where the final AddImageItem reads it through images.Count -
                // 1.
                images.Add(images.Count, fullbmo);  //last one....
                this.scale.Copy(drawArea.DcmMng.ConsoleScale);
                this.scaleBase.Copy(drawArea.DcmMng.SELDAVEX.ConsoleBaseScale);
            }
            FirstLoadNow = false;

            // The flags are reread on every call, so any changes made through SetExtraData are
            // replaced by whatever GetReadoutVisible returns at the next load.
            this.visibleSettings = drawArea.SeldavexMng.GetReadoutVisible().ToCharArray();

            //SHOW EXIT
            AddImageItem(drawArea, imglist, this.buttonExitTL, "Readout-EXIT", images[(int)ViewPromptManagerReadoutSettings.ImageNames.exit] as BitmapObject, images[(int)ViewPromptManagerReadoutSettings.ImageNames.exitPressed] as BitmapObject, (int)this.CurrentToolPrompt, false, true);

            int startSettingsMode = 0;
            for (int c = 0; c < buttonKeys.Length; c++)
            {
                int key = buttonKeys[c];
                if (key != -1)
                {
                    // Slot c uses the image pair at 2 + 2c and 3 + 2c, so slot 3 gives 8 and 9,
                    // the POINT-to-POINT OFF and ON images.
                    int imageIndex = 2 + (c * 2);
                    // The id number is the slot's key, the index of its readout flag, even when a
                    // slot is skipped. In the draw menu, slot 2 gets "Pressed.02".
                    string idText = string.Format("Pressed.{0:00}", key);
                    startSettingsMode++;
                    // A set flag puts the ON image (imageIndex + 1) first and the OFF image
                    // second, and a clear flag swaps them; in the cut menu, slot 1 with flag '1'
                    // gets images[5], CUTTER-ON, as its background.
                    bool isVisibile = this.visibleSettings[key] == '1' ? true : false;
                    BitmapObject background = images[isVisibile ? imageIndex + 1 : imageIndex] as BitmapObject;
                    BitmapObject normal = images[isVisibile ? imageIndex : imageIndex + 1] as BitmapObject;
                    //ADD BUTTONS-------------------------------------------------------------------------------------
                    AddImageItem(drawArea, imglist, this.positions[c], idText, background, normal, (int)this.CurrentToolPrompt, false, true);
                }
            }
            //ADD IMAGE SHEATH  //last one always!!!!!
            AddImageItem(drawArea, imglist, new PointI(), "background", images[images.Count - 1] as BitmapObject, null, (int)this.CurrentToolPrompt, true, false);

        }
        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            base.AddEntity(drawArea, text, promptType);

        }
        public override void SetExtraData(string func)
        {
            // "Pressed." is eight characters long, so Substring(8) yields the number: "Pressed.03"
            // flips flag 3 and swaps the images of the entity with that id so the button matches.
            // A non-numeric suffix leaves key at -1 and changes nothing, and any other text goes
            // to the base class.
            if (func.StartsWith("Pressed."))
            {
                int key = -1;
                if (!int.TryParse(func.Substring(8), out key))
                    key = -1;
                if (key > -1)
                {
                    this.visibleSettings[key] = this.visibleSettings[key] == '1' ? '0' : '1';
                    Entity image = this.GetSelectedEntity(func);
                    if (image != null)
                        ((DrawImage)image).ToggleImages();
                }
            }
            else
                base.SetExtraData(func);
        }
        public override string GetExtraData(string func)
        {
            // Any name starting with "Visible" returns the current flags joined in order, so the
            // flags '1', '0', '1' give "101"; every other name goes to the base class.
            if (func.StartsWith("Visible"))
            {
                StringBuilder sb = new StringBuilder();
                foreach (var c in this.visibleSettings)
                {
                    sb.Append(c);
                }
                return sb.ToString();
            }
            else
                return base.GetExtraData(func); 
        }

		/// <summary>
		/// A static lookup that returns true for exactly fourteen Menu.400 keys and false for
		/// anything else, including null, since the switch then matches no case.
		/// </summary>
		public static bool GetIsButtonControlVisible(string newkey)    
		{
			switch (newkey)    
			{
				case "Menu.400.436":    	case "Menu.400.4362":    	case "Menu.400.437":   
				case "Menu.400.4372":    
				case "Menu.400.440":    	case "Menu.400.441":    	case "Menu.400.442":   
				case "Menu.400.443":    
				case "Menu.400.444":    	case "Menu.400.445":    	case "Menu.400.446":   
				case "Menu.400.447":    
				case "Menu.400.448":    	case "Menu.400.449": 
				{
					return true;	 
				}		
			}		
			return false;
		}

    }
}
