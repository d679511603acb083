/*
 * Prompt layout for line and arc tracing. It fills nine positions, with entries 1 to 3 sharing x
 * 530 and entries 4, 5 and 6 set in one row at y 50. The three row entries are 230 apart: x 120,
 * 350 and 580.
 */
using Base;
using JaltaRa;
using Base.Images;
using DrawTools;

namespace DrawTools
  {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ViewPromptManagerLineArcTrace:ViewPromptManager
    {
    public ViewPromptManagerLineArcTrace(DGSToolPrompt tool) : base(tool)
      {
      }

    public override void Start(DrawAreaControl drawArea)
      {
      base.Start(drawArea);
      CreatePositionsArray(9);

      positions[0].Offset(300, (550));

      positions[1].Offset(530, 0);

      positions[2].Offset(530, 0);

      positions[3].Offset(530, (-7));

      positions[7].Offset(505, 116);

      positions[4].Offset(120, 50);

      positions[5].Offset(350, 50);

      positions[6].Offset(580, 50);
      }

    public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
      {
      base.AddEntity(drawArea, text, promptType);
      }

    }
  }
