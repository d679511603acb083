/*
 * Runs a modal tool that shows a cut-sensitivity prompt on the console layer and turns button
 * presses into sensitivity toggle events. ToolStart locks the console layer, creates and starts
 * the prompt manager once, then redraws. The first redraw posts a full redraw and a delayed
 * LoadCurrentPrompt command, which ToggleSwitch answers by adding the custom sensitivity list. A
 * handled press, or any command containing EXIT, posts Tool.Cancel. ToolCancel then unlocks the
 * layer, resets and disposes the prompt manager, and posts a settings save.
 */
using File_MCD;
using DrawTools;
using System;
using CommonSettings;
using ViewPromptManager;
using IVP = ViewPromptManager.ViewPromptManager;

namespace DrawTools
{
    internal class ToolDGSCutSensitivity : ToolObject
    {
        /// <summary>
        /// Created in ToolStart and set back to null in ToolCancel; the other methods check for
        /// null before using it.
        /// </summary>
        private ViewPromptManager.ViewPromptManager promptMgr;
        public ToolDGSCutSensitivity(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            Steps = 1;
            CurrentStep = 1;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            ToolStartModal(func, drawArea);
            ResetTrackerOnReDraw = false;   // this isn't a tool that changes screen coordinates so...

            // Locked while the prompt is showing and unlocked in ToolCancel, so the two calls must
            // stay paired.
            drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, true);
            if (promptMgr == null)
            {
                promptMgr = new ViewPromptManagerCutSensitivity(DGSToolPrompt.CutSensitivity);
                promptMgr.Start(drawArea);
            }
            base.ToolStart(func, drawArea);
            ToolReDraw(drawArea);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
        {
            bool returnBool = false;
            switch (func)
            {
                case "Pressed.01":
                case "Pressed.02":
                case "Pressed.03":
                case "Pressed.04":
                case "Pressed.05":
                case "Pressed.06":
                    // Substring(8) drops the eight-character "Pressed." prefix, so "Pressed.03"
                    // raises the event "sensitivity.03".
                    drawArea.ToggleEvent("sensitivity." + func.Substring(8));
                    returnBool = true;
                    break;
                case "Pressed.07":
                case "Pressed.08":
                case "Pressed.09":
                case "Pressed.10":
                    // Buttons 07 to 10 are refused with a balloon when the DGS reports a lathe or
                    // a mill; only otherwise do they toggle and close the tool.
                    if (drawArea.DcmMng.DGS.IsDGSLathe || drawArea.DcmMng.DGS.IsDGSMill)
                    {
                        drawArea.ShowBalloon("DGS.Sensitivity.Change");
                    }
                    else
                    {
                        drawArea.ToggleEvent("sensitivity." + func.Substring(8));
                        returnBool = true;
                    }
                    break;
                case "LoadCurrentPrompt":
                    // Posted by ToolReDraw on the first redraw; it adds the custom list only if
                    // the prompt manager is still showing the cut-sensitivity prompt.
                    if (promptMgr != null && promptMgr.CurrentPrompt == CSConstantsViewPrompt.ViewPromptType.DGSCutSensitivity)
                        promptMgr.AddToConsoleLayer(drawArea, (long)IVP.dglList.DGS_CutSensitivity_Custom);

                    break;
            }
            drawArea.ReDrawAll();
            // A handled press closes the tool through a delayed Tool.Cancel, so one choice ends
            // the tool.
            if (returnBool || func.Contains("EXIT"))
           {
              drawArea.PostCommand("Tool.Cancel", 50);
           }
            return returnBool;
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
            drawArea.ToolMng.ClearSelectedToolKey(Ex);
            if (promptMgr != null)
            {
                promptMgr.ResetConsoleLayer(drawArea, currentConsoleLayerNo);
                promptMgr.Dispose();
                promptMgr = null;
            }
            drawArea.PostCommand("Save.Settings", true);
            drawArea.PostCommandReDrawAllMouseMove(300);
            return base.ToolCancel(drawArea, func);
        }

        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            if (promptMgr != null)
            {
                promptMgr.AddToConsoleLayer(drawArea);
                // ToolInProgressDGS makes the full redraw and the LoadCurrentPrompt post happen
                // once; this class does not reset the flag itself.
                if (!ToolInProgressDGS)
                {
                    drawArea.PostCommandReDrawAll(true, true);
                    ToolInProgressDGS = true;
                    drawArea.PostCommand("LoadCurrentPrompt", 20);
                }
                drawArea.MouseRefreshRequired = true;
            }
            base.ToolReDraw(drawArea);
        }
    }
}
