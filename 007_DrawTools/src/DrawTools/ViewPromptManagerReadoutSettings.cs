/*
 * Full-screen settings view that lets the user turn readout fields on and off for the current
 * console menu (400, 500 or 600). The first LoadView picks the button set and the image names from
 * that menu. It then builds a background by drawing the overlay, its text and the live console
 * into one bitmap, and caches it. Every LoadView reads the visibility string from DgsMng and lays
 * out one toggle per active slot. SetExtraData flips a flag when a "Pressed.NN" button is hit, and
 * GetExtraData("Visible…") returns the edited string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Base;
using JaltaRa;
using Base.Images;
using DrawTools;
using Base.Drawing;
using PointF = Base.Drawing.PointF;

namespace DrawTools
  {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ViewPromptManagerReadoutSettings:ViewPromptManager
    {
    public enum ImageNames
      {
      exit,
      exitPressed,
      background
      }

		private Dictionary<int, object> images;

		private PointF startTopLeft;
		private SizeF buttonSize;

    private PointD scaleBase = new PointD();

    private PointI buttonExitTL;
    /// <summary>
    /// Maps each slot to the index of its readout flag; -1 means the slot has no button.
    /// </summary>
    private int[] buttonKeys;
    private char[] visibleSettings;

    /// <summary>
    /// Menu 400 uses slots 0 to 6, menu 500 drops slot 1, and menu 600 adds slot 7. Slot 8 is never
    /// used.
    /// </summary>
    private int[] keys400 = { 0, 1, 2, 3, 4, 5, 6, -1, -1 };
    private int[] keys500 = { 0, -1, 2, 3, 4, 5, 6, -1, -1 };
    private int[] keys600 = { 0, 1, 2, 3, 4, 5, 6, 7, -1 };

    public ViewPromptManagerReadoutSettings(DGSToolPrompt tool) : base(tool)
      {
      PromptOrView = false;
      FullScreen = true;
      startTopLeft = new PointF(0, 0);
      buttonExitTL = new PointI(1250, 800);
      buttonSize = new SizeF(154, 48);

      // There is one screen position per slot, nine in all, matching the length of the key arrays.
      positions = new PointI[] { new PointI(355, 52),
        new PointI(355, 160),
        new PointI(355, 220),
        new PointI(355, 280),
        new PointI(355, 340),
        new PointI(355, 395),
        new PointI(355, 450),
        new PointI(355, 695),
        new PointI(1000,23)
    };
      }

    public override void Start(DrawAreaControl drawArea)
      {
      base.Start(drawArea);
      LoadView(drawArea, true);
      }


		/// <summary>
		/// The background and image dictionary are built only on the first load; later loads reuse
		/// them and only refresh the flags.
		/// </summary>
		private bool FirstLoadNow = true;

    public override void LoadView(DrawAreaControl drawArea, bool startNow)
      {
      Clear();
			ImageList images400 = App.Images.Items("dgs");
			if (FirstLoadNow)
				{
				// The lathe suffix is only appended to names in the 600 branch.
				string lathe = drawArea.DgsMng.DGS.IsDGSLathe ? "-Lathe" : "";
				string back="";
				string text="";
				string[] imageNames=null;

				if (drawArea.CurrentConsoleMenuIs("Menu.400"))
					{
					buttonKeys = keys400;
					back = "OverlayBackgrounds.TRACE-Readout-Overlay-Background";
					text = "OverlayBackgrounds.TRACE-Readout-Text";
					// Entries 0 and 1 are the exit images. Slot i then owns indexes 2+2i (OFF) and
					// 3+2i (ON). Empty strings fill slots that have no button or are hidden by the
					// key array.
					imageNames = new string[]{
            "Menu.400.430.10",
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
            "","",
            "",""};
					}
				else
				if (drawArea.CurrentConsoleMenuIs("Menu.500"))
					{
					buttonKeys = keys500;
					back ="OverlayBackgrounds.DRAW-Readout-Overlay-Background"; 
					text = "OverlayBackgrounds.DRAW-Readout-Text";
					imageNames = new string[]{
            "Menu.400.430.10",
            "Menu.400.430.11",
            "ReadoutSettings.READOUT-Button-XY-OFF",
            "ReadoutSettings.READOUT-Button-XY-ON",
            "",
            "",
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
            "","",
            "",""};
					}
				else
				if (drawArea.CurrentConsoleMenuIs("Menu.600"))
					{
					buttonKeys = keys600;
					back = "OverlayBackgrounds.CUT-Readout-Overlay-Background";
					text = "OverlayBackgrounds.CUT-Readout-Text"+ lathe;
					imageNames = new string[]{
            "Menu.400.430.10",
            "Menu.400.430.11",
            "ReadoutSettings.READOUT-Button-XY-OFF",
            "ReadoutSettings.READOUT-Button-XY-ON",
            "ReadoutSettings.READOUT-Button-CUTTER-OFF"+lathe,
            "ReadoutSettings.READOUT-Button-CUTTER-ON"+lathe,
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
						"ReadoutSettings.READOUT-Button-OFFSET-OFF"+lathe,
						"ReadoutSettings.READOUT-Button-OFFSET-ON"+lathe,
						"",""
            							};
					}

				BitmapObject BackIm = images400.GetImageObject(back);
				BitmapObject TextIm = images400.GetImageObject(text);

				// The background bitmap is sized to the drawing area, and Dest covers all of it,
				// so both overlays are stretched to full size.
				BitmapObject totalBack = ImageTools.GetBitmapObject(drawArea.GetDrawingSize(), BackIm.PixelFormat);

				// The flag is raised only while the console is drawn into the background bitmap.
				// The reset after the try still runs if drawing throws, because the catch absorbs
				// the exception.
				drawArea.DgsMng.IsReadoutSettingsViewActive = true;
				Rectangle Dest = new Rectangle(0, 0, totalBack.Width, totalBack.Height);
				try
					{
					using( GraphicsObject g = Platform.GetGraphics(totalBack, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageThumbNail)) )
						{
						DrawingToolsEx.DrawImage(g, BackIm, Dest);

						DrawingToolsEx.DrawImage(g, TextIm, Dest);

						drawArea.DrawAndUpdateConsole(g, true, false);
						drawArea.DrawAndUpdateConsole(g, true, true);
						}
					}
				catch { }
				drawArea.DgsMng.IsReadoutSettingsViewActive = false;

				images = images400.GetImageObjectsDictionary(imageNames);
				// The background bitmap is added under key images.Count, so it becomes the last
				// entry; the background item below reads it back with images.Count - 1.
				images.Add(images.Count, totalBack);

				this.scale.Copy(drawArea.DcmMng.ConsoleScale);
				this.scaleBase.Copy(drawArea.DcmMng.DGS.ConsoleBaseScale);
				}

			FirstLoadNow = false;

      // Holds one character per readout flag, '1' for visible. It is re-read on every load, so
      // edits not saved through DgsMng are lost.
      this.visibleSettings = drawArea.DgsMng.GetReadoutVisible().ToCharArray();

			AddImageItem(drawArea, images400, buttonExitTL, "Readout-EXIT", (BitmapObject)(images[(int)ImageNames.exit]),
				(BitmapObject)(images[(int)ImageNames.exitPressed]), (int)this.CurrentToolPrompt, false, true);

      

      // Button names carry the slot's key, the index of its readout flag. In draw mode slot 2
      // becomes "Pressed.02".
      int l = 0;
      for (int i = 0; i < buttonKeys.Length; i++)
        {
        int bhk = buttonKeys[i];
        if (bhk != -1)
          {
          // Example: slot 3 gives j = 8, which picks POINT-to-POINT OFF at 8 and ON at 9.
          int j = 2+ i * 2;
          string pressed = String.Format("Pressed.{0:00}", bhk);
          l++;
          // A visible field shows its ON image with OFF as the pressed image; a hidden field is
          // the reverse.
          bool visib=(this.visibleSettings[bhk] == '1');

					AddImageItem(drawArea, images400, positions[i], pressed, (BitmapObject)(images[visib?(j+1):j]),
						(BitmapObject)(images[visib?j:(j + 1)]), (int)this.CurrentToolPrompt, false,true);
          }
        }

			// The background is added last at the origin, after the buttons.
			AddImageItem(drawArea, images400, new PointI(), "background", (BitmapObject)(images[images.Count - 1]),
				null, (int)this.CurrentToolPrompt, true, false);
			}

    public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
      {
      base.AddEntity(drawArea, text, promptType);
      }

    /// <summary>
    /// A "Pressed.NN" call flips flag NN and swaps the button's two images, so the screen matches
    /// without a reload. Any other text goes to the base class.
    /// </summary>
    public override void SetExtraData(string func)
      {
      if (func.StartsWith("Pressed."))
        {
        int pos = -1;
        // Characters after "Pressed." that are not a number leave pos at -1, and the call changes
        // nothing.
        if (!int.TryParse(func.Substring(8), out pos))
          {
          pos = -1;
          }

        if (pos > -1)
          {
          // The parsed number is the key index into visibleSettings.
          this.visibleSettings[pos] = (this.visibleSettings[pos] == '1') ? '0' : '1';
          Entity e = this.GetSelectedEntity(func);
          if (e != null)
            {
            ((DrawImage)(object)(e)).ToggleImages();//Toggle control pressed image
            }
          }
        }
      else
        {
        base.SetExtraData(func);
        }

      }



    /// <summary>
    /// Any request starting with "Visible" gets the current flag string, including changes not yet
    /// saved; other requests go to the base class.
    /// </summary>
    public override string GetExtraData(string func)
      {
      if (func.StartsWith("Visible"))
        {
        StringBuilder tmp = new StringBuilder();
        foreach (char c in this.visibleSettings)
          {
         tmp.Append(c);
          }
        return tmp.ToString();
        }
      else
        {
        return base.GetExtraData(func);
        }
      }


    /// <summary>
    /// Static lookup that is true only for the fourteen menu keys listed and false for every other
    /// key.
    /// </summary>
    public static bool GetIsButtonControlVisible(string newkey)
      {
      switch (newkey)
        {
        case "Menu.400.449":
        case "Menu.400.448":
        case "Menu.400.445":
        case "Menu.400.444":
        case "Menu.400.447":
        case "Menu.400.446":
        case "Menu.400.441":
        case "Menu.400.4372":
        case "Menu.400.440":
        case "Menu.400.443":
        case "Menu.400.442":
        case "Menu.400.4362":
        case "Menu.400.437":
        case "Menu.400.436":
          {
          return true;
          }
        default: return false;
        }
      }

    }
  }
