/*
 * Shows a full-screen picker with an exit button and ten stacked buttons, one of which is marked
 * as the stored sensitivity. Start fixes the button positions and then calls LoadView, which reads
 * the "sensitivity" value, loads five images and adds the exit, the ten buttons and finally the
 * background. The enum values index the image dictionary, so the enum order must stay in step with
 * the icon list in LoadView.
 */
using System.Collections.Generic;
using JaltaRa;
using Base.Drawing;
using Base.Images;

namespace DrawTools
{
    public class ViewPromptManagerCutSensitivity : ViewPromptManager
    {
        /// <summary>
        /// The values follow the order of IconList in LoadView, because they are used as the
        /// dictionary keys for those images.
        /// </summary>
        public enum ImageNames
        {
            background = 0,
            pressed,
            pressedEmpty,
            exit,
            exitPressed,
        }
        Dictionary<int, object> images = null;
        PointD scaleBase = new PointD();
        PointF startTopLeft;
        PointF buttonExitTL;
        SizeF buttonSize;
        float buttonOffsetY;
        int buttonCount;
        int buttonSelectedIndex;
        public ViewPromptManagerCutSensitivity(SELDAVEXToolPrompt tool)
         : base(tool)
        {
            this.PromptOrView = false;
            this.FullScreen = true;
            // Ten sensitivity buttons mean positions gets eleven slots, with slot 0 kept for the
            // exit button.
            this.buttonCount = 10;

        }
        public override void Start(DrawAreaControl drawArea)
        {
            base.Start(drawArea);
            this.buttonOffsetY = 64;
            startTopLeft = new PointF(1083, 130);
            buttonExitTL = new PointF(1300, 820);
            buttonSize = new SizeF(154, 48);  //button_menu
            this.CreatePositionsArray(this.buttonCount + 1);
            this.positions[0].Offset(buttonExitTL.X, buttonExitTL.Y);
            for (int c = 1; c < this.buttonCount + 1; c++)
            {
                // Buttons stack 64 apart from y 130: button 1 sits at (1083, 130) and button 10 at
                // (1083, 706).
                this.positions[c].Offset(startTopLeft.X, startTopLeft.Y + ((c - 1) * this.buttonOffsetY));
            }
            LoadView(drawArea, true);
        }
        public override void LoadView(DrawAreaControl drawArea, bool startNow)
        {
            this.Clear();
            string bgname = this.App.PgmSet.DistanceMetric ? "Menu.903.9001.10" : "Menu.903.9002.10";
            ImageList imglist = this.App.Images.Items("seldavex");
            string[] IconList = new string[]
                {bgname,
                 "Menu.903.9003.10",
                 "Menu.903.9004.10",   
                 "Menu.400.430.10",
                 "Menu.400.430.11",
                 };
            images = imglist.GetImageObjectsDictionary(IconList);
            this.scale.Copy(drawArea.DcmMng.ConsoleScale);
            this.scaleBase.Copy(drawArea.DcmMng.SELDAVEX.ConsoleBaseScale);
            
            // A missing or non-numeric stored value falls back to 0, which marks the first button.
            if (!int.TryParse(drawArea.SeldavexMng.GetData("sensitivity"), out this.buttonSelectedIndex))
                this.buttonSelectedIndex = 0;
            AddImageItem(drawArea, imglist, this.positions[0], "Cut-Sensitivity-EXIT", images[(int)ViewPromptManagerCutSensitivity.ImageNames.exit] as BitmapObject, images[(int)ViewPromptManagerCutSensitivity.ImageNames.exitPressed] as BitmapObject, (int)this.CurrentToolPrompt, false, UltraZoom: false);
            //SHOW SELECTED BUTTON  
            for (int c = 1; c < this.buttonCount+1; c++ )
            {
                string idText = string.Format("Pressed.{0:00}", c); 
                // Button c is selected when c - 1 equals the stored index, so index 0 marks
                // "Pressed.01"; an index outside 0 to 9 marks no button.
                bool selectedButton = c - 1 == this.buttonSelectedIndex;
                //ADD BUTTON------------------------------------------------------------------------------------- 
                AddImageItem(drawArea, imglist, this.positions[c], idText, images[selectedButton ? (int)ViewPromptManagerCutSensitivity.ImageNames.pressed : (int)ViewPromptManagerCutSensitivity.ImageNames.pressedEmpty] as BitmapObject, images[selectedButton ? (int)ViewPromptManagerCutSensitivity.ImageNames.pressedEmpty : (int)ViewPromptManagerCutSensitivity.ImageNames.pressed] as BitmapObject, (int)this.CurrentToolPrompt, false, UltraZoom: false);
            }

            //ADD IMAGE SHEATH  //0 is background...
            AddImageItem(drawArea, imglist, new PointI(), bgname, images[(int)ViewPromptManagerCutSensitivity.ImageNames.background] as BitmapObject, null, (int)this.CurrentToolPrompt, true, UltraZoom: false);
        }

        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            base.AddEntity(drawArea, text, promptType);
        }
    }
}
