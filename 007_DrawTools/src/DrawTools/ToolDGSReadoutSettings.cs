/*
 * Runs a modal tool that shows a visible-readouts prompt on the console layer and applies each
 * button press to which readouts the DGS shows. ToolStart clears ToolInProgressDGS, locks the
 * console layer, starts the prompt manager once and redraws. The first successful redraw posts a
 * full redraw and a delayed LoadCurrentPrompt, which adds the readout-settings list. Button
 * presses keep the tool open, and only an EXIT command posts Tool.Cancel. ToolCancel unlocks the
 * layer, disposes the prompt manager, and posts a rebuild-and-save and a delayed path clear.
 */
using File_MCD;
using DrawTools;
using System;
using CommonSettings;
using ViewPromptManager;
using IVP = ViewPromptManager.ViewPromptManager;

namespace DrawTools
{
    internal class ToolDGSReadoutSettings : ToolObject
    {
        private ViewPromptManager.ViewPromptManager promptMgr;
        public ToolDGSReadoutSettings(DrawTools.App.AppManager Appin, string data, int type)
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
            // Cleared here so that the first ToolReDraw of each run posts the full redraw and
            // LoadCurrentPrompt again.
            ToolInProgressDGS = false;
            ToolStartModal(func, drawArea);
            ResetTrackerOnReDraw = false;   // this isn't a tool that changes screen coordinates so...

            drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, true);
            if (promptMgr == null)
            {
                promptMgr = new ViewPromptManagerReadoutSettings(DGSToolPrompt.VisibleReadouts);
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
                    // The press is recorded in the prompt manager, which then supplies the
                    // "Visible" value passed to SetReadoutVisible. This expects promptMgr to have
                    // been set by ToolStart.
                    promptMgr.SetExtraData(func);
                    drawArea.DgsMng.SetReadoutVisible(promptMgr.GetExtraData("Visible"));
                    returnBool = true;
                    break;
                case "LoadCurrentPrompt":
                    if (promptMgr!=null && promptMgr.CurrentPrompt == CSConstantsViewPrompt.ViewPromptType.ReadoutSettingsPrompt)
                        promptMgr.AddToConsoleLayer(drawArea, (long)IVP.dglList.DGS_ReadoutSettings);

                    break;
            }
            drawArea.ReDrawAll();
            // A handled press returns false straight away, so buttons change readouts while the
            // tool stays open.
            if (returnBool)
                return false;

            if (func.Contains("EXIT"))
                drawArea.PostCommand("Tool.Cancel", 50);

            return returnBool;
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            drawArea.ToolMng.ClearSelectedToolKey(Ex);
            drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
            if (promptMgr != null)
            {
                promptMgr.ResetConsoleLayer(drawArea);
                promptMgr.Dispose();
                promptMgr = null;
            }
            drawArea.PostCommandRebuildAndSave();
            drawArea.PostCommand("20.Clear.Path", 1000);
            return base.ToolCancel(drawArea, func);
        }

        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            // The redraw-once block runs only when AddToConsoleLayer reports success, while
            // MouseRefreshRequired is set in every case.
            if (promptMgr != null && promptMgr.AddToConsoleLayer(drawArea))
            {
                if (!ToolInProgressDGS)
                {
                    drawArea.PostCommandReDrawAll(true, true);
                    ToolInProgressDGS = true;
                    drawArea.PostCommand("LoadCurrentPrompt", 20);
                }
            }
                drawArea.MouseRefreshRequired = true;
            base.ToolReDraw(drawArea);
        }
    }
}
