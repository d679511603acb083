/*
 * Makes the pop-up menu the zoom fly-out: it opens on the last saved zoom option, adds one extra
 * item after the bar's buttons, and restores the bar width when cancelled.
 */
using DrawTools.App;

namespace DrawTools
{
    class ToolDGSZoom : ToolDGSPopUpMenu
    {
        public ToolDGSZoom(AppManager Appin, string data, int type) : base(Appin, data, type)
        {

        }
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            TempMenuActive = false;
            drawArea.DgsMng.SetMandrelCutterScreenWidth(drawArea.DcmMng); //restore bar width
            return base.ToolCancel(drawArea);
            
        }

        public override void BuildFlyOutMenu(DrawAreaControl drawArea, bool show)
        {
            // Read before the base build so highlighting and the flagged cell use the stored
            // index.
            defaultOption = App.PgmSet.GetToolSettings.LastToolDGSZoomIndex;
            base.BuildFlyOutMenu(drawArea, show);
        }

        /// <summary>
        /// The extra item takes the next free cell, 15 larger each way before scaling, and is not
        /// multi-touch; cell is not advanced after it.
        /// </summary>
        public override void LoadCurrentMenuBarStep2(DrawAreaControl drawArea, ref int cell)
        {
            //Need a separator , so will be search later 
            ConsoleMenuItem item = new ConsoleMenuItem(0, "Menu.400.424", GetNextButtonPoint(cell),
             false , (bar.Width + 15) * bar.ScaleX, (bar.Height + 15) * bar.ScaleY);
            item.IsMultiTouch = false;
            tempMenuItems.Add(item);

            base.LoadCurrentMenuBarStep2(drawArea, ref cell);
        }

        public override bool ToggleMenuOptionNow(DrawAreaControl drawArea, string data)
        {
            return base.ToggleMenuOptionNow(drawArea, data);
        }
    }
}
