/*
 * Full-screen view that shows an exit button and a column of ten sensitivity buttons over a
 * background image. Start fixes the layout and fills the position table, then calls LoadView.
 * LoadView rebuilds every item from the image set and marks the stored sensitivity index as
 * pressed. Positions are filled before LoadView reads them, so Start must run first.
 */
using System;
using System.Collections.Generic;
using Base;
using JaltaRa;
using Base.Images;
using DrawTools;
using Base.Drawing;
using PointF = Base.Drawing.PointF;

namespace DrawTools
  {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ViewPromptManagerCutSensitivity:ViewPromptManager
    {
    /// <summary>
    /// The values are used as keys into the images dictionary, so their order must match the name
    /// array passed in LoadView.
    /// </summary>
    public enum ImageNames
      {
      background,
      pressed,
      pressedEmpty,
      exit,
      exitPressed
      }

		private Dictionary<int, object> images;

		private PointF startTopLeft;
    private PointF buttonExitTL;
		private SizeF buttonSize;
    private float buttonOffsetY;
    private int buttonCount;
    private int buttonSelectedIndex;
    private PointD scaleBase = new PointD();

    public ViewPromptManagerCutSensitivity(DGSToolPrompt tool) : base(tool)
      {
      // The view is full-screen and not a prompt; buttonCount is set here because Start sizes the
      // position table from it.
      PromptOrView = false;
      FullScreen = true;
      buttonCount = 10;
      }

    public override void Start(DrawAreaControl drawArea)
      {
      base.Start(drawArea);
      buttonOffsetY = 64;
      startTopLeft = new PointF(1083, 130);
      buttonExitTL = new PointF(1300, 820);
      buttonSize = new SizeF(154, 48);

      // Entry 0 holds the exit button, and entries 1 to buttonCount hold the sensitivity buttons.
      CreatePositionsArray(buttonCount + 1);
      positions[0].Offset(buttonExitTL.X, buttonExitTL.Y);

      for (int i = 1; i < buttonCount + 1; i++)
        {
        // The buttons stack 64 apart from y 130: button 1 sits at 130 and button 10 at 130 + 9*64
        // = 706.
        positions[i].Offset((double)startTopLeft.X,(double) (startTopLeft.Y + ((i - 1) * buttonOffsetY)));
        }

      LoadView(drawArea, true);
      }

    public override void LoadView(DrawAreaControl drawArea, bool startNow)
      {
      // Existing items are cleared first, so each call rebuilds the whole view instead of adding
      // to it.
      Clear();
      // The background image depends on whether distance is metric; the other four names are
      // fixed.
      string background = (this.App.PgmSet.DistanceMetric) ? "Menu.903.9001.10" : "Menu.903.9002.10";
			ImageList images900 = this.App.Images.Items("dgs");
			this.images= images900.GetImageObjectsDictionary(new string[]{background,
          "Menu.903.9003.10",
          "Menu.903.9004.10",
          "Menu.400.430.10",
          "Menu.400.430.11"});
			this.scale.Copy(drawArea.DcmMng.ConsoleScale);
			this.scaleBase.Copy(drawArea.DcmMng.DGS.ConsoleBaseScale);
      // If the stored "sensitivity" value does not parse as an integer, the first button is
      // selected.
      if(!int.TryParse(drawArea.DgsMng.GetData("sensitivity"), out this.buttonSelectedIndex))
        {
        this.buttonSelectedIndex = 0;
        }
      this.AddImageItem(drawArea, images900, positions[0], "Cut-Sensitivity-EXIT", (BitmapObject)(images[(int)ImageNames.exit]), 
        (BitmapObject)(images[(int)ImageNames.exitPressed]), (int)this.CurrentToolPrompt, false,false);
      for (int i = 1; i < buttonCount+1; i++)
        {
        string pressed = String.Format("Pressed.{0:00}", i);
        // Button i matches the zero-based stored index i-1. The selected button shows the filled
        // image and uses the empty one as its pressed image, and every other button does the
        // reverse.
        bool pressImage = (i - 1) == this.buttonSelectedIndex;

        this.AddImageItem(drawArea, images900, positions[i], pressed, (BitmapObject)(images[(pressImage) ? (int)ImageNames.pressed : (int)ImageNames.pressedEmpty]),
          (BitmapObject)(images[(pressImage) ? (int)ImageNames.pressedEmpty : (int)ImageNames.pressed]), (int)this.CurrentToolPrompt, false, false);
        }

      // The background is added last, at the origin. It is the only item here with the first flag
      // true and no pressed image.
      this.AddImageItem(drawArea, images900, new PointI(), background, (BitmapObject)(images[(int)ImageNames.background]), null, (int)this.CurrentToolPrompt, true, false);
      }

    public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
      {
      base.AddEntity(drawArea, text, promptType);
      }

    }
  }
