/*
 * Creates the modal tool for a requested tool type and passes it the application manager held
 * since construction. Wizard, plot, paste, toolbar-load and file-preview types each get their own
 * tool class, and every other type falls back to a plain ToolModal, so StartModalTool never
 * returns null. The manager holds no resources: disposal calls Clear, which does nothing, and then
 * marks the manager disposed.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using DrawTools.Symbols;
using SymbolTools;
using DrawingPlot;
using CadApp;

namespace DrawTools
{
    [ComVisible(false)]    
    public class ToolModalManager : System.IDisposable 
    {
        private bool disposed = false;  // To detect redundant calls
        private CommonSettings.CurrentSettings pgmset;
        private DrawTools.App.AppManager App;
        
        public ToolModalManager(DrawTools.App.AppManager Appin)
        {
            this.App = Appin;
            this.pgmset = Appin.PgmSet;
        }

        #region " IDisposable Support "
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    Close();
                }
            }
            this.disposed = true;
        }
        #endregion

        public void Close()
        {
            try {
                // Any exception from clearing is swallowed so that Dispose cannot throw.
                Clear(); }
            catch {}
        }

        public void Clear() { Clear(false); }
        public void Clear(bool flag1)
        {
        }
        
        public Tool StartModalTool(string func, int toolType)
        {
            Tool mtool = null;

            // start up other modal tools here
            switch(toolType)
            {
                // The add and replace symbol wizards share one class, and both pass their tool
                // type through to it.
                case ToolTypes.tooldSymbolsAddWizard:
                case ToolTypes.tooldSymbolsReplaceWizard:
                    mtool = new ToolModal_SymbolsAdd(this.App, func, toolType);
                    break;
                
                case ToolTypes.tooldPlotWizard:
                     mtool  = new ToolModal_PlotSettings(this.App, func, toolType);
                    break;
                
                case ToolTypes.tooldEditorPaste:
                    // The paste tool is built from the application alone, without the function
                    // name or the tool type.
                    mtool = new ToolModalEditPaste(this.App);
                    break;

                case ToolTypes.tooldSummaryWizard:
                    mtool = new ToolModalJobSummaryWizard(this.App, func, toolType);
                    break;

                case ToolTypes.tooldToolBarLoadAll:
                    mtool = new ToolModal_ToolBarLoad(this.App, func, toolType);
                    break;

                case ToolTypes.tooldFilePreview:
                    mtool = new ToolModal_FilePreview(this.App, func, toolType);
                    break;

                default:
                    // Unlisted types, including unknown values, get the generic ToolModal with the
                    // same function name and tool type.
                    mtool = new ToolModal(this.App, func, toolType);
                    break;
            }
            return mtool;
        }
    }

}
