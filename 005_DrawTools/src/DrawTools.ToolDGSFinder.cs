/*
 * Runs a point- or line-picking mode, started by a command such as "Finder.110", and records where
 * the user clicks. ToolStart turns the command into a three-character code with SetFunction, then
 * passes the layout "Finder." plus that code to ToggleSwitch, which shows a back button, sets a
 * snap type and shows a tip balloon. When the selected entity key begins with "SettingsPlot", the
 * mouse handlers pass each click to a PlotSheetTracker so the plot origin or rotation and the
 * sheet outline follow the user. ToolCancel keeps the selected key only if a click was made.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using File_MCD;
using ControlManagerConsole;
using Base.Drawing;
using DrawTools.App;

using JaltaRa;
using ControlBase.CaldeLin;

namespace DrawTools
{
    class ToolDGSFinder : ToolDGSPointer
    {

        /// <summary>
        /// Set by OnMouseUp; ToolCancel uses it to decide whether the selected entity key is kept
        /// or replaced with the literal string "null".
        /// </summary>
        bool changesMade;

        /// <summary>
        /// True only when the finder serves a plot setting; every UpdateTracker call returns at
        /// once while it is false.
        /// </summary>
        bool plotTracker;
        /// <summary>
        /// Created on the first tracked call and reused for the rest of the tool's life.
        /// </summary>
        PlotSheetTracker plotSheet;

        string FinishPostCommand = "Finder.End";

        /// <summary>
        /// Last three characters of the start command, e.g. "110" for "Finder.110".
        /// </summary>
        string function = "100";
        string startFunction = "100";

        string parentID = "";
        string layout = "";

        /// <summary>
        /// Cleared and refilled on each DisplayKeyboard call, then handed to the console menu
        /// loader.
        /// </summary>
        ArrayList menuItems = new ArrayList();

        /// <summary>
        /// Console scale captured at start; PointScaled multiplies by it so menu positions follow
        /// the console size.
        /// </summary>
        JaltaRa.PointD scale = new JaltaRa.PointD();

        #region COMMON TOOL METHODS

        public ToolDGSFinder(AppManager Appin, string data, int type) : base(Appin, data, type)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;

            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // Cleared here so an earlier plot session doesn't leave tracking on; DisplayKeyboard
            // sets it again when needed.
            plotTracker = false;

            function = SetFunction(drawArea, func);
            parentID = func;

            changesMade = false;
            
            // SetFunction returns an empty code only for a null or empty command, and then the
            // tool backs out at once.
            if (string.IsNullOrEmpty(function))
            {
                drawArea.ResetAfterConsoleSelection();
                drawArea.ToolCancel();
            }
            else
            {
                AllowNewPoint = false;

                base.ToolStart(func, drawArea);

                ShowPointerContextMenu = false;

                scale.Copy(drawArea.DcmMng.ConsoleScale);

                drawArea.DgsMng.SetReadoutNextCommand(func);
                drawArea.DgsMng.KeyboardPostCommand = "";

                // e.g. "Finder.120" gives function "120" and layout "Finder.120", which
                // ToggleSwitch routes to DisplayKeyboard to show the line-snap prompt.
                layout = "Finder." + function;
                ToggleSwitch(drawArea, layout);
            }

            drawArea.PostCommandReDrawAllConsole(75);            
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            ToolResetConsoleMenu(drawArea, currentConsoleLayerNo, false);
            // Without a click the caller would read the finder key as a real pick; "null" is a
            // string value here, not a null reference.
            if (!changesMade) drawArea.SetSelectedEntityKey("null");
            changesMade = false;
            
            return base.ToolCancel(drawArea);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            // The base handler always runs first; its result is returned only for commands
            // matching neither branch below.
            bool result = base.ToggleSwitch(drawArea, data);

            if (data.Contains("Menu.800.832"))
            {
                // The back button cancels the finder and reposts the keyboard parent's command so
                // the calling screen opens again.
                drawArea.ToolCancel();
                drawArea.PostCommand(drawArea.DgsMng.EditMng.CurrentKeyboardParent);
            }
            else
            {
               if (data.Contains("Finder"))
               {
                   return ToggleDisplayOfKeyboard(drawArea, data);
               }
            }

            return result;
        }

        private bool ToggleDisplayOfKeyboard(DrawAreaControl drawArea, string data)
        {
            if (data.Contains("Finder"))
            {
                DisplayKeyboard(drawArea, data, true);
                return true;
            }

            return false;   
        }

        private void DisplayKeyboard(DrawAreaControl drawArea, string type, bool show)
        {
            // The one caller in this class passes true; false would instead delete the current
            // console layer.
            bool buildSecond = show;
            
            bool textMode = false;
            string text = "DGS.Point.Tip";
            
            if (buildSecond)
            {
                menuItems.Clear();
                // A key such as "SettingsPlot.Easting.Finder" marks this finder as serving the
                // plot settings.
                if (drawArea.GetSelectedEntityKey().StartsWith("SettingsPlot"))
                {
                    plotTracker = true;
                }

                // Only "Finder.110" (point snap) and "Finder.120" (line snap) add a back button
                // and a tip; other codes get no menu and no balloon.
                if (type == "Finder.110")
                {
                    ConsoleMenuItem backMenuItem = null;
                    backMenuItem = new ConsoleMenuItem("Menu.800.832", PointScaled(1000, 640), PointScaled(177, 103));
                    menuItems.Add(backMenuItem);
                    textMode = true;
                    text = "mc.Find.Point.1";

                    SnapPoint = SnapTypeAllowed.PointSnap;
                }
                else if (type == "Finder.120")
                {
                    ConsoleMenuItem backMenuItem = null;
                    backMenuItem = new ConsoleMenuItem("Menu.800.832", PointScaled(1000, 640), PointScaled(177, 103));
                    menuItems.Add(backMenuItem);
                    textMode = true;
                    text = "mc.Find.Line.1";

                    SnapPoint = SnapTypeAllowed.LineSnap;
                }

                // Called before the menu is loaded, since the load targets currentConsoleLayerNo.
                SetNextConsoleLayerID(drawArea, true);

                if (menuItems.Count > 0)
                {
                    drawArea.CreateAndLoadConsoleMenuFromArray(type, menuItems, 0, false, currentConsoleLayerNo, false, false);
                }

                // A null click point only applies the defaults and redraws the tracker, moving
                // neither origin nor rotation.
                if (plotTracker) UpdateTracker(drawArea, null, false);

                if (textMode)
                {
                    drawArea.Owner.ShowBalloon(text);
                }
            }
            else if (!show)
            {
                drawArea.LayerMng.DeleteConsoleLayer(currentConsoleLayerNo);
            }
        }

       

        /// <summary>
        /// Example: with a console scale of (0.5, 0.5), PointScaled(1000, 640) gives (500, 320).
        /// </summary>
        JaltaRa.PointD PointScaled(double x, double y)
        {
            return new JaltaRa.PointD(scale.X * x, scale.Y * y);
        }

        #endregion

        private string SetFunction(DrawAreaControl drawArea, string command)
        {
            string func = "";

            if (string.IsNullOrEmpty(command)) return func;

            drawArea.LayerMng.LockLayer(File_MCD.MC_Constants.ConsoleLayerName, false);

            // Keeps the hundreds digit of the code and appends "00": "Finder.120" gives "100". The
            // command must be at least three characters long or Substring throws.
            startFunction = command.Substring(command.Length - 3, 1) + "00";

            drawArea.SetDGSMouseUseOff();

            switch (command)
            {
                case "Finder.110":
                    drawArea.DgsMng.DGSReadoutQDX = 0;
                    drawArea.DgsMng.DGSReadoutQDY = 0;
                    // The two finder codes zero the X and Y readouts; any other command only has
                    // its last three characters kept.
                    func = command.Substring(command.Length - 3);
                    drawArea.SetDGSMouseUseOff();
                    break;

                case "Finder.120":
                    drawArea.DgsMng.DGSReadoutQDX = 0;
                    drawArea.DgsMng.DGSReadoutQDY = 0;
                    func = command.Substring(command.Length - 3);
                    drawArea.SetDGSMouseUseOff();
                    break;

                default:
                    func = command.Substring(command.Length - 3);
                    break;
            }

            return func;
        }


        public override void OnMouseDown(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD point = drawArea.BackTrackMouseD(e.Location);
            PointI pointScreen = new PointI(e.Location);

            // On the down stroke only the tracker defaults are refreshed; the point itself is
            // applied on mouse up.
            UpdateTracker(drawArea, point, true);

            drawArea.DcmMng.ClearLastConsoleButtonRectangle();
            
            base.OnMouseDown(drawArea, e);
        }

        public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            PointD point = drawArea.BackTrackMouseD(e.Location);
            
            base.OnMouseUp(drawArea, e);

            // Any completed click counts as a change, so ToolCancel keeps the selected key.
            changesMade = true;

            UpdateTracker(drawArea, point, false);
        }

        private void UpdateTracker(DrawAreaControl drawArea, PointD clickPoint, bool downNow)
        {
	        if (!plotTracker) return;
            
	        if (plotSheet == null) 
                plotSheet = new PlotSheetTracker(drawArea);

	        // Reapplied on every call, before the early return for the down stroke.
	        plotSheet.SetDefaultsForPDF(drawArea, "BPTitle");

	        if (downNow) 
                return;

	        // Easting and Northing both take the whole click point as the new origin; Rotation
	        // takes the current bearing readout rather than the point.
	        if (drawArea.GetSelectedEntityKey() == "SettingsPlot.Northing.Finder" || drawArea.GetSelectedEntityKey() == "SettingsPlot.Easting.Finder")
	        {

		        if (clickPoint != null)
		        {
			        plotSheet.east = clickPoint.X;
			        plotSheet.north = clickPoint.Y;
                    
                    plotSheet.OriginPoint.Copy(clickPoint);
		        }
	        }
	        else if (drawArea.GetSelectedEntityKey() == "SettingsPlot.Rotation.Finder")
	        {
		        if (clickPoint != null)
		        {
                    plotSheet.rotation = drawArea.DgsMng.DGSReadoutQB; 
		        }
	        }

	        // The tracker is drawn only once it has a title block loaded.
	        if (plotSheet.ttl  != null) TrackerUpdate(drawArea, plotSheet);

            drawArea.PostCommandReDrawAll(30);
        }

    }
}
