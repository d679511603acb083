/*
 * Shows a fly-out console menu for a button bar and closes it again, working as a pointer tool.
 * ToolStart fetches the bar and routes the tool's own command through ToggleSwitch, which opens
 * the menu via ToggleFlyOutMenu and BuildFlyOutMenu. While TempMenuActive is set, later commands
 * either close the menu or pick an option. The menu is loaded either from a layout cached by the
 * keyboard manager or from ConsoleMenuItem entries built by LoadCurrentMenuBarStep1, the
 * LoadCurrentMenuBarStep2 hook and GetNextButtonPoint. CancelToolNow is the shared close path: it
 * deletes the console layer, clears the flag and item list and queues redraws.
 */
using System;
using System.Collections;
using File_MCD;
using JaltaRa;
using CommonSettings;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Pop Up Menu selected with animation
    /// </summary>
    class ToolDGSPopUpMenu : ToolDGSPointer
    {
        /// <summary>
        /// True while the fly-out is open; it decides whether ToggleSwitch treats a command as a
        /// menu action.
        /// </summary>
        protected bool TempMenuActive = false;
        /// <summary>
        /// Items for the non-cached build; cleared before each such build and on close.
        /// </summary>
        protected ArrayList tempMenuItems = new ArrayList();
        /// <summary>
        /// Cell index to highlight and flag; -1 means none. ToolStart sets it to 0 for bars that do
        /// not open on hold or click, and subclasses may overwrite it before building.
        /// </summary>
        protected int defaultOption = -1;

        protected CommonSettings.ConsoleButtonBar bar = null;
        /// <summary>
        /// Fetched by Ex in BuildFlyOutMenu and null until the first build, which is why the cancel
        /// paths check it before reading InCache.
        /// </summary>
        private KeyboardLayout keyLayout = null;

        /// <summary>
        /// When a dgs tool has been finished then go back to this tool 
        /// </summary>
        public ToolDGSPopUpMenu(AppManager Appin, string data, int type) : base(Appin, data, type)
        {
            Ex = data;
            ToolType = type;
        }
        public override void Initial()
        {
            Steps = 1;
            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            base.Initial();
        }
        /// <summary>
        /// With no button bar the tool does nothing, not even base.ToolStart. For "Rotate.Popup"
        /// the bar is rotated and the tool cancelled at once, so no menu is shown.
        /// </summary>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            bar = drawArea.GetConsoleButtonBar(true);
            if (bar != null)
            {
                base.ToolStart(func, drawArea);
                AllowNewPoint = false;
                CurrentStep = 1;
                if (Ex == "Rotate.Popup")
                {
                    //Change icon arraarement 
                    drawArea.RotateConsoleButtonBar(bar);
                    ToolCancel(drawArea);
                    drawArea.ToolCancel(true);
                    drawArea.PostCommandRebuildDelay();
                    return;
                }

                if (bar.LockConsole)
                    drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, true);

                // defaultOption has to be set before ToggleSwitch, because the build reads it for
                // highlighting and for the flagged cell.
                if (bar.OpenOnHoldOrClick == false)
                {
                    defaultOption = 0;
                }

                AddAdditionalMenuName(bar.GetFirstButtonId());
                // data equals Ex and the menu is not open yet, so this call opens the fly-out.
                ToggleSwitch(drawArea, Ex);
            }
        }
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // Only this overload resets the console layer first when the layout came from the
            // cache.
            bool RestoreMapCache = (keyLayout != null && keyLayout.InCache);
            if (RestoreMapCache)
            {
                drawArea.LayerMng.ResetConsoleLayer(currentConsoleLayerNo);
            }

            ToolResetConsoleMenu(drawArea, currentConsoleLayerNo, RestoreMapCache);
            drawArea.DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
            return base.ToolCancel(drawArea);  
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            bool RestoreMapCache = (keyLayout != null && keyLayout.InCache);
            ToolResetConsoleMenu(drawArea, currentConsoleLayerNo, RestoreMapCache);
            drawArea.DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
            return base.ToolCancel(drawArea, func);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            //edit zone handling store poins selection mode with sec gps
            if (String.Compare(data, "SetGuidePathOrderOnMouseDown.Auto", StringComparison.OrdinalIgnoreCase) == 0 ||  //add in rotation lock mode
                String.Compare(data, "clear.Serial.idle", StringComparison.OrdinalIgnoreCase) == 0)  //click to stop serial port
                return false;

            // While the menu is open every command also goes to the menu but the base result is
            // returned; while closed only the tool's own command opens it.
            bool wasUsed = base.ToggleSwitch(drawArea, data);

            if (TempMenuActive)
            {
                ToggleFlyOutMenu(drawArea, data);
                return wasUsed;
            }
            else if (data == Ex)
            {
                return ToggleFlyOutMenu(drawArea, data);
            }
            else
            {
                return wasUsed;
            }
        }

        /// <summary>
        /// Open plus Ex closes the menu through BuildFlyOutMenu(false); open plus any other command
        /// is an option choice; closed plus Ex opens it and returns true; anything else returns
        /// false.
        /// </summary>
        public virtual bool ToggleFlyOutMenu(DrawAreaControl drawArea, string data)
        {
            if (TempMenuActive)
            {
                if (data == Ex)
                {
                    BuildFlyOutMenu(drawArea, false);
                }
                else
                {
                    return ToggleMenuOptionNow(drawArea, data);
                }
            }
            else if (data == Ex)
            {
                BuildFlyOutMenu(drawArea, true);
                return true;
            }

            return false;
        }
        public virtual void BuildFlyOutMenu(DrawAreaControl drawArea,  bool show)
        {
            // The flag is set even when show is false; CancelToolNow clears it again.
            TempMenuActive = true;
            keyLayout = drawArea.DgsKeyboardMng.GetLayout(Ex);

            if (show)
            {
                //Cache version
                if (keyLayout.InCache)
                {
                    // Cached path: the layout gets a fresh console layer id and the current
                    // defaultOption, and is loaded without rebuilding items.
                    drawArea.ToolMng.ClearAllToolKeys();
                    keyLayout.ConsoleLayerNumber = SetNextConsoleLayerID(drawArea);
                    keyLayout.MenuNumberSelected = defaultOption;
                    keyLayout.SkipSelections = false;
                    keyLayout.LockConsoleNow = false;
                    drawArea.CreateAndLoadConsoleMenuFromArray(keyLayout);
                }
                else
                {
                    // Cells are numbered from 0 across both build steps, so Step2 items follow the
                    // bar's own buttons; the load result is stored in InCache so the next opening
                    // takes the cached path.
                    tempMenuItems.Clear();
                    int cell = 0;
                    //used by caller later
                    int start = bar.StartId;
                    int end = bar.EndId;
                    LoadCurrentMenuBarStep1(ref cell, start, end, defaultOption);
                    LoadCurrentMenuBarStep2(drawArea, ref cell);
                    SetNextConsoleLayerID(drawArea);

                    //and store cache
                    keyLayout.InCache = drawArea.CreateAndLoadConsoleMenuFromArray(Ex, tempMenuItems, 0, true, currentConsoleLayerNo, false, false);
                }

                //need to highlight selected cell
                int i = 0;
                // Button order is compared with defaultOption, and toggled-on buttons are
                // highlighted as well.
                foreach (ConsoleButton b in bar.Buttons)
                {
                    if (defaultOption == i || b.IsToggleOn)
                    {
                        drawArea.SelectConsoleButton(b.GetFormattedFileName());
                    }
                    i++;
                }

                drawArea.PostCommand("Redraw.All.Console", 20);

                return;
            }

            CancelToolNow(drawArea);
        }

        public virtual bool ToggleMenuOptionNow(DrawAreaControl drawArea, string data)
        {
            // On single-selection bars any option closes the menu; on others it stays open. The
            // result is always true.
            if (bar.SingleSelection)
            {
                if (keyLayout.InCache)
                {
                    drawArea.LayerMng.ResetConsoleLayer(currentConsoleLayerNo);
                }
                drawArea.ViewRefresh();
                CancelToolNow(drawArea);
            }
            return true;
        }

        public virtual void CancelToolNow(DrawAreaControl drawArea)
        {
            drawArea.LayerMng.DeleteConsoleLayer(currentConsoleLayerNo);
            drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
            
            //Reset already 
            //refereh buttons if reqd
            if (drawArea.DgsMng.ReStartTool(App.PgmSet, true))
            {
                // A full vector rebuild is requested only when ReStartTool returns true.
                drawArea.DcmMng.PaintMng.RebuildAllRequested = true ; //draw all vector objects

            }

            drawArea.ToolCancel();
            TempMenuActive = false;
            tempMenuItems.Clear();

            // The bar's close command is sent only when one is set.
            if (String.IsNullOrEmpty(bar.PostCommandOnClose) == false)
            {
                drawArea.SendCommandMessage(bar.PostCommandOnClose);
            }
            drawArea.PostCommandRebuildDelay();
            drawArea.PostCommand("30.Reset.Or.Redraw", 100);
        }

        public virtual void LoadCurrentMenuBarStep1(ref int cell, int start, int end, int selectedCellOffset)
        {
            double scaleX = bar.ScaleX;
            double scaleY = bar.ScaleY;

            int endMeusId = end - start + 1;

            //dont draw arrow buttons bnot part of current menu
            if (end == 0 & start == 0)
            {
                endMeusId = 0;
            }

            PointI origin = new PointI(bar.X, bar.Y);
            int gap = bar.Gap;
            int ArrowCell = -99;
            // ArrowCell is the entry count minus selectedCellOffset; -99 matches no cell when
            // counting starts at 0 as BuildFlyOutMenu does. A configured bar (start and end 0)
            // with offset 0 flags cell 0; a range 5 to 9 with offset 2 flags 5 - 2 = 3, the fourth
            // cell.
            if (selectedCellOffset != -1)
            {
                ArrowCell = endMeusId - selectedCellOffset;
            }
          

            int i = 0;
            //Range gives continuous values make sure range exists.
            if (start != 0 && end != 0)
            {
                // The range build needs both ids non-zero and names each item from ParentMenuId
                // and the id; otherwise the bar's configured Buttons are used.
                for (i = start; i <= end; i++)
                {
                    ConsoleMenuItem item = new ConsoleMenuItem(0, ConsoleButton.GetFormattedFileName(bar.ParentMenuId, i), GetNextButtonPoint(cell),
                        cell == ArrowCell, bar.Width * scaleX, bar.Height * scaleY);
                    item.IsMultiTouch = true;
                    tempMenuItems.Add(item);
                    cell = cell + 1;
                }

            }
            else //config file based menu
            {
                foreach (ConsoleButton b in bar.Buttons)
                {
                    if (b.Visible)
                    {
                        ConsoleMenuItem item = new ConsoleMenuItem(0, b.GetFormattedFileName(), GetNextButtonPoint(cell),
                            cell == ArrowCell, bar.Width * scaleX, bar.Height * scaleY);
                        item.IsMultiTouch = true;
                        tempMenuItems.Add(item);
                    }
                    //move to next cell positin even if not visible 
                    cell = cell + 1;

                }
            }
        }

        /// <summary>
        /// Empty hook run after Step1 with the next free cell; subclasses add extra items here.
        /// </summary>
        public virtual void LoadCurrentMenuBarStep2(DrawAreaControl drawArea, ref int cell)
        {
        }

        /// <summary>
        /// Direction 3 lays cells out rightward from bar.X by Gap; any other direction stacks them
        /// with y falling by Gap. With Direction 3, Cols 2, Gap 100 and Height 40: cell 0 at X,
        /// cell 1 at X+100 with offsetY +60, cell 2 at X+100 with -20, cell 3 at X+200 with +60,
        /// cell 4 at X+200 with -20.
        /// </summary>
        public virtual PointD GetNextButtonPoint(int cell)
        {
            double x = 0;
            double y = 0;

            double offsetX = 0;
            double offsetY = 0;

            //next button
            if (bar.Direction == 3)
            {
                x = bar.X + cell * bar.Gap;
                y = bar.Y;
            }
            else
            {
                x = bar.X;
                y = bar.Y - cell * bar.Gap;
            }

            if (cell != 0)
            {
                if (bar.Cols == 2)
                {
                    int remainder = 0;
                    int ColNo = Math.DivRem(cell, 2, out remainder);

                    if (bar.Direction == 3)
                    {
                        if (remainder == 0)
                            offsetY = (bar.Height / 2) * (-1);  //first line offeset double row and column
                        else
                            offsetY = bar.Height + (bar.Height / 2); //next line

                        if (cell > 1)
                        {
                            x = bar.X + (ColNo + remainder) * bar.Gap;
                        }
                    }
                    else
                    {
                        //update origin to next line
                        if (remainder == 1)
                            offsetX = (bar.Width / 2) * (-1);  //first line offeset double row and column
                        else
                            offsetX = bar.Width / 2; //next line

                        y = bar.Y - (ColNo + remainder) * bar.Gap;

                    }
                }
            }
            // XAdjust and YAdjust are added before scaling, so they are in unscaled bar units.
            return new PointD((x + offsetX + bar.XAdjust) * bar.ScaleX, (y + offsetY + bar.YAdjust) * bar.ScaleY);
        }
    }
}
