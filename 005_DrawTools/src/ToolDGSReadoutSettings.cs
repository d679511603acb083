/*
 * Runs a modal DGS tool that lists readouts on the console layer and lets presses 00 to 10 change
 * which readouts are visible. Each press is passed to the prompt manager, and the manager's
 * "Visible" extra data is then sent to DgsMng.SetReadoutVisible. The tool stays open after a
 * press; only a command containing "EXIT" posts "Tool.Cancel". ToolCancel removes the prompt,
 * posts a rebuild and save, and then posts a delayed "20.Clear.Path".
 */
namespace DrawTools
{
  using System;
  using ControlBase;
  using DrawTools.App;
  using File_MCD;

  class ToolDGSReadoutSettings : ToolObject
  {
    ViewPromptManager promptMgr;

    public ToolDGSReadoutSettings(AppManager Appin, string data, int type)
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
      // The flag is reset on each start, so the first redraw of this session again posts a full
      // redraw and "LoadCurrentPrompt".
      ToolInProgressDGS = false;
      ToolStartModal(func, drawArea);
      ResetTrackerOnReDraw = false;     // dont allow mouse tracking to be cancelled in the readout

      drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, true);
      if (promptMgr == null)
      {
        promptMgr = new ViewPromptManagerReadoutSettings(DGSToolPrompt.VisibleReadouts);
        promptMgr.Start(drawArea);
      }
      base.ToolStart(func, drawArea);
      ToolReDraw(drawArea);             // add in the console text
    }

    public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
    {
      bool selected = false;
      switch (func)
      {
        case "Pressed.00":
        case "Pressed.01":
        case "Pressed.02":
        case "Pressed.03":
        case "Pressed.04":
        case "Pressed.05":
        case "Pressed.06":
        case "Pressed.07":
        case "Pressed.08":
        case "Pressed.09":
        case "Pressed.10":
          // This assumes ToolStart has already created promptMgr. The raw command is handed to the
          // manager, and its "Visible" extra data then holds the visibility value applied to the
          // readouts.
          promptMgr.SetExtraData(func);
          drawArea.DgsMng.SetReadoutVisible(promptMgr.GetExtraData("Visible"));
          selected = true;
          break;

        case "LoadCurrentPrompt":
          if (promptMgr != null && promptMgr.CurrentPrompt == DGSToolPrompt.VisibleReadouts)
          {
            // The prompt is drawn with the argument 16, and only while the visible-readouts prompt
            // is current.
            promptMgr.AddToConsoleLayer(drawArea, 16);
          }
          break;
      }

      drawArea.ReDrawAll();
      // A press returns false and keeps the tool open, so several readouts can be toggled in one
      // session.
      if (selected)
      {
        return false;
      }

      if (func.Contains("EXIT"))
      {
        drawArea.PostCommand("Tool.Cancel", 50);
      }
      return selected;
    }

    public override bool ToolCancel(DrawAreaControl drawArea, string func)
    {
      drawArea.ToolMng.ClearSelectedToolKey(Ex);
      // this is just a menu action;
      drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
      if (promptMgr != null)
      {
        // Unlike the cut-sensitivity tool, the console layer is reset here without a layer number.
        promptMgr.ResetConsoleLayer(drawArea);
        promptMgr.Dispose();
        promptMgr = null;
      }
      drawArea.PostCommandRebuildAndSave();
      drawArea.PostCommand("20.Clear.Path", 1000);        // force remove any actions with old readouts at next rebuild
      return base.ToolCancel(drawArea, func);
    }

    public override void ToolReDraw(DrawAreaControl drawArea)
    {
      if (promptMgr != null)
      {
        // The first-pass flag is set only when AddToConsoleLayer returns true, so a redraw that
        // fails to add the text tries again next time.
        if (promptMgr.AddToConsoleLayer(drawArea) && !ToolInProgressDGS)
        {
          drawArea.PostCommandReDrawAll(true, true);        // this will cause a redraw of all entities and mouse selections
          ToolInProgressDGS = true;
          drawArea.PostCommand("LoadCurrentPrompt", 20);
        }
      }
      // Mouse refresh is requested on every redraw, even when there is no prompt manager.
      drawArea.MouseRefreshRequired = true;
      base.ToolReDraw(drawArea);
    }
  }
}
