/*
 * Polygon drawing prompt. It sets up positions 0 and 2, then builds each prompt from optional
 * text, an image for prompt type 3, and a background.
 */
using System;
using JaltaRa;
using DrawTools;


namespace DrawTools
  {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ViewPromptManagerDrawPolygon:ViewPromptManager
    {
            
    public ViewPromptManagerDrawPolygon(DGSToolPrompt tool):base(tool) 
      {
      }

    public override void Start(DrawAreaControl drawArea)
      {
      base.Start(drawArea);

      CreatePositionsArray(9);

      positions[0].Offset(300, (550));

      positions[2].Offset(480, 5);
      }

    public override void AddEntity(DrawAreaControl drawArea, string text,int promptType)
      {
     
      // Empty or null text adds no text item.
      if (!String.IsNullOrEmpty(text))
        {
        AddTextItem(drawArea, text, promptType);
        }

      // Only prompt type 3 gets the image; the background is added for every prompt type.
      if (promptType == 3)
        {
        AddImageItem(drawArea, "Menu.900.901", 2, promptType);
        }

      AddBackground(drawArea, promptType);
      }


    }
  }
