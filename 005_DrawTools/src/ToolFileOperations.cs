/*
 * Runs single-step file operations as a drawing tool and keeps the view from refreshing from tool
 * start until the tool is cancelled. Both cancel overloads turn the suspension off before handing
 * control back to the base tool.
 */
using Base;
using File_MCD;
using ResourcesBase;
using JaltaRa;
using DrawTools.App;

namespace DrawTools
{
    public class ToolFileOperations : ToolObject
    {
        public ToolFileOperations(AppManager Appin)
            : base(Appin)
        {
        }

        public ToolFileOperations(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            Steps = 1;
            // When Initial runs after the three-argument constructor, this assignment replaces
            // whatever type that constructor stored.
            ToolType = 1;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea, int lastTool)
        {
            base.ToolStart(func, drawArea, lastTool);
            // These are long operations, so supress Redraw while operation proceeds
            drawArea.DcmMng.PaintMng.SuspendViewRefresh = true;
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // The flag is cleared first so the view can refresh again once the base cancel runs;
            // the other overload does the same in the same order.
            drawArea.DcmMng.PaintMng.SuspendViewRefresh = false;
            return base.ToolCancel(drawArea);
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            drawArea.DcmMng.PaintMng.SuspendViewRefresh = false;
            return base.ToolCancel(drawArea, func);
        }
    }
}
