/*
 * Runs a modal DGS tool that shows a cut-sensitivity prompt on the console layer and turns button
 * presses into sensitivity toggle events. ToolStart locks the console layer, creates the prompt
 * manager if none exists, and calls ToolReDraw. The first redraw posts a full redraw and a delayed
 * "LoadCurrentPrompt" command, which ToggleSwitch answers by drawing the prompt with the argument
 * 15. An accepted press or any command containing "EXIT" posts "Tool.Cancel". ToolCancel unlocks
 * the layer, disposes the prompt manager and posts a settings save.
 */
namespace DrawTools
{
  using System;
  using ControlBase;
  using DrawTools.App;
  using File_MCD;

  class ToolDGSCutSensitivity : ToolObject
  {
    /// <summary>
    /// Created in ToolStart only when null, and disposed and set to null in ToolCancel, so each
    /// start and cancel cycle owns one prompt manager; the null checks cover calls made before
    /// start or after cancel.
    /// </summary>
    ViewPromptManager promptMgr;

    public ToolDGSCutSensitivity(AppManager Appin, string data, int type)
      : base(Appin)
    {
      Ex = data;
      ToolType = type;
    }

    public override void Initial()
    {
      Steps = 1;                        // indicate in a edit state
      CurrentStep = 1;                  // ready fot pick point entry
      base.Initial();
    }

    public override void ToolStart(string func, DrawAreaControl drawArea)
    {
      ToolStartModal(func, drawArea);      // overides the update;
      ResetTrackerOnReDraw = false;
      drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, true);
      if (promptMgr == null)
      {
        promptMgr = new ViewPromptManagerCutSensitivity(DGSToolPrompt.CutSensitivity);
        promptMgr.Start(drawArea);
      }
      base.ToolStart(func, drawArea);
      ToolReDraw(drawArea);                         // add in the console text
    }

    public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
    {
      bool selected = false;
      switch (func)
      {
        case "Pressed.01":
        case "Pressed.02":
        case "Pressed.03":
        case "Pressed.04":
        case "Pressed.05":
        case "Pressed.06":
          // Substring(8) removes "Pressed." and keeps the two digits, so "Pressed.03" raises the
          // event "sensitivity.03".
          drawArea.ToggleEvent("sensitivity." + func.Substring(8));
          selected = true;
          break;

        case "Pressed.07":
        case "Pressed.08":
        case "Pressed.09":
        case "Pressed.10":
          // In DGS lathe or mill mode, presses 07 to 10 only show a balloon; selected stays false,
          // so the tool is not cancelled.
          if (drawArea.DcmMng.DGS.IsDGSLathe || drawArea.DcmMng.DGS.IsDGSMill)
          {
            drawArea.ShowBalloon("DGS.Sensitivity.Change");
          }
          else
          {
            drawArea.ToggleEvent("sensitivity." + func.Substring(8));
            selected = true;
          }
          break;

        case "LoadCurrentPrompt":
          // This command is posted by the first ToolReDraw, and the prompt is drawn only if the
          // manager still shows the cut-sensitivity prompt.
          if (promptMgr != null && promptMgr.CurrentPrompt == DGSToolPrompt.CutSensitivity)
          {
            promptMgr.AddToConsoleLayer(drawArea, 15);
          }
          break;
      }

      drawArea.ReDrawAll();
      // Every accepted press closes the tool by posting "Tool.Cancel" with the argument 50, as
      // does any command containing "EXIT"; refused presses leave it open.
      if (selected || func.Contains("EXIT"))
      {
        drawArea.PostCommand("Tool.Cancel", 50);
      }
      return selected;
    }

    public override bool ToolCancel(DrawAreaControl drawArea, string func)
    {
      drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
      drawArea.ToolMng.ClearSelectedToolKey(Ex);
      // this is just a menu action;
      if (promptMgr != null)
      {
        // The console layer is reset before the manager is disposed, because the manager is no
        // longer reachable once the field is null.
        promptMgr.ResetConsoleLayer(drawArea, currentConsoleLayerNo);
        promptMgr.Dispose();
        promptMgr = null;
      }
      // The save is posted after the prompt is removed, so the toggled sensitivity is stored as
      // the tool closes.
      drawArea.PostCommand("Save.Settings", true);
      drawArea.PostCommandReDrawAllMouseMove(300);
      return base.ToolCancel(drawArea, func);
    }

    public override void ToolReDraw(DrawAreaControl drawArea)
    {
      if (promptMgr != null)
      {
        promptMgr.AddToConsoleLayer(drawArea);
        // ToolInProgressDGS is set here, so the full redraw and "LoadCurrentPrompt" are posted
        // only while the flag is false; later redraws only re-add the console text.
        if (!ToolInProgressDGS)
        {
          drawArea.PostCommandReDrawAll(true, true);        // this will cause a redraw of all entities and mouse selections
          ToolInProgressDGS = true;
          drawArea.PostCommand("LoadCurrentPrompt", 20);
        }
        drawArea.MouseRefreshRequired = true;
      }
      base.ToolReDraw(drawArea);
    }
  }
}
