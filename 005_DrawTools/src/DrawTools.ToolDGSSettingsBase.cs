/*
 * Runs the settings screens, each a modal prompt of named fields drawn on the locked console
 * layer. ToolDGSSettingsBase holds the shared lifecycle: ToolStart locks the layer and asks the
 * subclass's ToolStartViewPrompt to build promptMgr once, ToolReDraw draws it and on the first
 * draw posts "LoadCurrentPrompt", ToggleSwitch sends taps to the program's plot or view settings,
 * and ToolCancel saves, unlocks and disposes the prompt. Each subclass names its fields and
 * overrides ToggleSwitch so fields the edit manager knows open an editor or finder. When the
 * prompt is rebuilt, the plot and arc tools read the selected entity key and selected entity to
 * fill fields.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using File_MCD;
using ControlManagerConsole;
using Base.Drawing;
using DrawTools.App;

using JaltaRa;

namespace DrawTools
{
    class ToolDGSSettingsBase : ToolObject
    {
        /// <summary>
        /// Null until a subclass builds it in ToolStartViewPrompt; disposed and reset to null in
        /// ToolCancel, so the next start builds a new one.
        /// </summary>
        protected ViewPromptManager promptMgr;
        /// <summary>
        /// Starts as the tool type cast to a prompt type; each subclass constructor replaces it
        /// after this constructor has run.
        /// </summary>
        protected DGSToolPrompt currentPromptType;

        #region COMMON TOOL METHODS

        public ToolDGSSettingsBase(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;

            currentPromptType = (DGSToolPrompt)type;
        }

        public override void Initial()
        {
            // Settings screens run as a single step.
            Steps = 1;
            CurrentStep = 1;

            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            // Order matters: the console layer is locked before the prompt is built and drawn on
            // it, and the redraw follows base.ToolStart.
            ToolStartModal(func, drawArea);

            ResetTrackerOnReDraw = false;
            
            drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, true);

            ToolStartViewPrompt(drawArea);
            
            base.ToolStart(func, drawArea);
            ToolReDraw(drawArea);

            // Blocks the calling thread for 100 ms after the first draw.
            Thread.Sleep(100);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
        {
            bool result = false;

            if (func == "LoadCurrentPrompt")
            {
                // Posted by ToolReDraw on the first draw; the prompt is added only if the manager
                // exists and has no current prompt, and the method returns false.
                if ((promptMgr != null) && (promptMgr.CurrentPrompt == DGSToolPrompt.NoPrompt))
                    promptMgr.AddToConsoleLayer(drawArea, (long)currentPromptType);
            }
            else
            {
                // Every other command reaches promptMgr first, so it must already be built by this
                // point.
                promptMgr.SetExtraData(func);

                if (func == "SettingsSnap.PointOnly")
                {
                    // Flips the point-only setting and stores the new value as the default for new
                    // entities.
                    this.App.PgmSet.AllowNewPoint = !this.App.PgmSet.AllowNewPoint;
                    this.App.PgmSet.GetToolSettings.AllowNewPointsInEntitiesDefault = this.App.PgmSet.AllowNewPoint;
                    result = true;
                }
                else if (func.StartsWith("SettingsPlot"))
                {
                    result = this.App.PgmSet.GetPlotSettings.ToggleEvent(func);
                }
                else
                {
                    result = this.App.PgmSet.GetViewSettings.ToggleEvent(func);
                }
            }

            // A redraw is posted for every command, handled or not.
            drawArea.PostCommandReDrawAllConsoleDelay();

            // Any command containing "EXIT" also posts Tool.Cancel, which reaches ToolCancel.
            if (func.Contains("EXIT"))
            {
                drawArea.PostCommand("Tool.Cancel", 50);
            }
            
            return result;
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // A keyboard or finder opened from the prompt cancels with these names; returning
            // early keeps the prompt, the layer lock and the edited data for when it returns.
            if (func == "Keyboard" || func == "Finder")
            {
                return true;
            }
            
            // Full teardown: rebuild and save, unlock the console layer, clear tool keys, then
            // remove and dispose the prompt.
            drawArea.PostCommandRebuildAndSave();


            drawArea.LayerMng.LockLayer(MC_Constants.ConsoleLayerName, false);
            
            drawArea.ToolMng.ClearAllToolKeys();

            if (promptMgr != null)
            {
                promptMgr.ResetConsoleLayer(drawArea, currentConsoleLayerNo);
                promptMgr.Dispose();
                promptMgr = null;
            }

            return base.ToolCancel(drawArea, func);
        }

        public override void ToolReDraw(DrawAreaControl drawArea)
        {
            if (promptMgr != null)
            {
                promptMgr.AddToConsoleLayer(drawArea);

                // While ToolInProgressDGS is false this block runs, forcing a full repaint and
                // scheduling "LoadCurrentPrompt"; setting it true keeps later redraws from
                // repeating this.
                if (!ToolInProgressDGS)
                {
                    drawArea.PostCommandReDrawAll(true, true); // makes sure the image is displayed on the first call 
                    ToolInProgressDGS = true;
                    drawArea.PostCommand("LoadCurrentPrompt", 20);
                }
            }

            drawArea.MouseRefreshRequired = true;
            base.ToolReDraw(drawArea);
        }

        #endregion
    }

    /// <summary>
    /// Licence screen: a single button field over a background image.
    /// </summary>
    class ToolDGSSettingsLicence : ToolDGSSettingsBase
    {
        #region COMMON TOOL METHODS

        public ToolDGSSettingsLicence(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            currentPromptType = DGSToolPrompt.Licence;
        }

        public override void ToolStartViewPrompt(DrawAreaControl drawArea)
        {
            if (promptMgr == null)
            {
                // The two names are the button and its pressed image.
                promptMgr = new ViewPromptManagerSettingsForm(currentPromptType,
                    "SettingsLicence.Settings-License-Button",
                    "SettingsLicence.Settings-License-Button-Pressed");

                // The second argument is false here; the plot and arc prompts pass true.
                promptMgr.SetReadouts("39", false);
                promptMgr.SetPositionsAdjustedArray(new PointI[] { new PointI(1250, 810), new PointI(383, 712) });

                promptMgr.SetBackgrounds("SettingsLicence.Settings-License-With-Text", "");

                Validation(drawArea);

                promptMgr.Start(drawArea);

                // Resets the selected key to the literal "null" once the prompt has started.
                drawArea.SetSelectedEntityKey("null");
            }

            // Registers this tool's command as the edit manager's parent, on each start, even when
            // the prompt already exists.
            drawArea.DgsMng.EditMng.SetParent(this.Ex, false);

            base.ToolStartViewPrompt(drawArea);
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            Validation(drawArea);

            return base.ToolCancel(drawArea, func);
        }

        private void Validation(DrawAreaControl drawArea)
        {
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
        {
            // EXIT and the first-draw load go straight to the base.
            if (func.Contains("EXIT") || func == "LoadCurrentPrompt")
            {
                return base.ToggleSwitch(drawArea, func);
            }

            // For a field the edit manager knows, an empty StartEdit result means a toggle handled
            // by the base; otherwise the result is a command that opens its editor or finder.
            if (drawArea.DgsMng.EditMng.IsValid(func))
            {
                string newData = drawArea.DgsMng.EditMng.StartEdit(func);

                if (string.IsNullOrEmpty(newData))
                {
                    base.ToggleSwitch(drawArea, func);
                }
                else
                {
                    drawArea.PostCommand(newData);

                    // A finder field's key is stored as the selected entity key so the rebuilt
                    // prompt knows which field the pick belongs to.
                    if (func.Contains("Finder")) drawArea.SetSelectedEntityKey(func);
                }

                return true;
            }

            // Unknown commands return false without the redraw the base would post.
            return false;   
        }

        #endregion
    }

    /// <summary>
    /// Plot settings: title block, paper, orientation, output, origin, scale and rotation, with
    /// finders for origin and rotation.
    /// </summary>
    class ToolDGSSettingsPlot : ToolDGSSettingsBase
    {
        #region COMMON TOOL METHODS

        public ToolDGSSettingsPlot(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            currentPromptType = DGSToolPrompt.PlotMCT;
        }

        public override void ToolStartViewPrompt(DrawAreaControl drawArea)
        {
            if (promptMgr == null)
            {
                promptMgr = new ViewPromptManagerSettingsForm(currentPromptType,
                    "SettingsPlot.TitleBlock",
	                "SettingsPlot.PaperSize",
	                "SettingsPlot.Portrait",
                    "SettingsPlot.Output",
                    "SettingsPlot.Easting",
                    "SettingsPlot.Northing",
                    "SettingsPlot.Scale",
                    "SettingsPlot.Rotation");

                promptMgr.SetBackgrounds("Common.Transparent-Overlay", "MCTouch.SettingsPlot.Heading");
                promptMgr.SetReadouts("11012212", true);

                // Set by ToggleSwitch when a finder field was chosen, e.g.
                // "SettingsPlot.Rotation.Finder"; Contains finds the field name inside it.
                string key = drawArea.GetSelectedEntityKey();
                bool flip = false;

                if (!string.IsNullOrEmpty(key))
                {
                    if (key.Contains("Rotation"))
                    {
                        // Rotation is read from a selected line; Easting or Northing from a
                        // selected point, and either one fills both coordinates.
                        SetBearing(drawArea, "SettingsPlot.Rotation", drawArea.GetSelectedEntity(99, typeof(DrawLine), ref flip), flip);
                    }
                    else if (key.Contains("Easting"))
                    {
                        SetPoint(drawArea, "SettingsPlot", drawArea.GetSelectedEntity(99, typeof(DrawPoint), ref flip));
                    }
                    else if (key.Contains("Northing"))
                    {
                        SetPoint(drawArea, "SettingsPlot", drawArea.GetSelectedEntity(99, typeof(DrawPoint), ref flip));
                    }
                }

                Validation(drawArea);

                promptMgr.Start(drawArea);

                // Reset to the literal "null", which contains none of the names above, so the next
                // build does not refill fields from an old pick.
                drawArea.SetSelectedEntityKey("null");
            }

            drawArea.DgsMng.EditMng.SetParent(this.Ex, false);

            base.ToolStartViewPrompt(drawArea);
        }

        /// <summary>
        /// Writes key + ".Easting" and key + ".Northing" as three-decimal text from the entity's
        /// first point, or from the last clicked world point when there is no entity; an entity
        /// without a valid first point leaves both unchanged.
        /// </summary>
        private void SetPoint(DrawAreaControl drawArea, string key, Entity ent)
        {
            if (ent != null)
            {
                uint[] nos = ent.GetAllPointNos();

                if (nos != null && nos.Length > 0)
                {
                    MCfilept pt = drawArea.mcd.GetFilePoint(nos[0]);

                    if (pt != null && pt.IsValid())
                    {
                        drawArea.DgsMng.EditMng.SetData(key + ".Easting", this.App.PgmSet.CoordinateText(pt.east, 3));
                        drawArea.DgsMng.EditMng.SetData(key + ".Northing", this.App.PgmSet.CoordinateText(pt.north, 3));

                        return;
                    }
                }
            }
            else
            {
                PointW pt = drawArea.DcmMng.LastClickWorldPoint;

                drawArea.DgsMng.EditMng.SetData(key + ".Easting", this.App.PgmSet.CoordinateText(pt.e, 3));
                drawArea.DgsMng.EditMng.SetData(key + ".Northing", this.App.PgmSet.CoordinateText(pt.n, 3)); 
            }
        }

        private void SetBearing(DrawAreaControl drawArea, string key, Entity ent, bool flipNow)
        {
            if (ent != null)
            {
                double bear = 0, dist = 0;
                uint[] nos = ent.GetAllPointNos();

                // Needs at least two point numbers; the bearing runs from the first point to the
                // second.
                if (nos != null && nos.Length > 1)
                {

                    MCfilept pt = drawArea.mcd.GetFilePoint(nos[0]);

                    if (pt != null && pt.IsValid())
                    {
                        MCfilept pt2 = drawArea.mcd.GetFilePoint(nos[1]);

                        if (pt2 != null && pt2.IsValid())
                        {
                            // polar takes the east and north differences, e.g. points (100, 200)
                            // and (110, 200) give 10 and 0.
                            SurveyMaths.polar(pt2.east - pt.east, pt2.north - pt.north, ref bear, ref dist);

                            // flip reverses the direction by adding 180 degrees before formatting.
                            drawArea.DgsMng.EditMng.SetData(key, this.App.PgmSet.BearingTextTrimmedRounded(flipNow ? SurveyMaths.degrees(bear + 180) : bear));
                        }
                    }
                }
            }
        }

        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            // Copies every edited field back to the plot settings before any teardown, including
            // Keyboard and Finder cancels.
            this.App.PgmSet.GetPlotSettings.TitleBlock = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.TitleBlock");
            this.App.PgmSet.GetPlotSettings.PaperSize = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.PaperSize");
            this.App.PgmSet.GetPlotSettings.Output = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.Output");

            this.App.PgmSet.GetPlotSettings.OriginX = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.Easting");
            this.App.PgmSet.GetPlotSettings.OriginY = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.Northing");

            this.App.PgmSet.GetPlotSettings.PlotScale = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.Scale");

            this.App.PgmSet.GetPlotSettings.Rotation = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.Rotation");

            // Skipped while a keyboard is open.
            if (func != "Keyboard")
            {
                Validation(drawArea);
            }

            bool result = base.ToolCancel(drawArea, func);

            // Only a cancel named "DONE" opens the plot window, and only after the teardown.
            if (func == "DONE") drawArea.PostCommandDelay("File.PlotWindow");
            
            return result;
        }

        private void Validation(DrawAreaControl drawArea)
        {
            string ttlName = drawArea.DgsMng.EditMng.GetDataOrDefault("SettingsPlot.TitleBlock");

			// The title block name plus ".ttl", e.g. "A3" becomes "A3.ttl", must be found as a
			// support file or a balloon warns; nothing else is stopped.
			if (!File.Exists(Utility.FindSupportFile(drawArea, ttlName + ".ttl", "")))
            {
                drawArea.ShowBalloon("mc.plotsheet.error");
            }

        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
        {
            if (func.Contains("EXIT") || func == "LoadCurrentPrompt")
            {
                return base.ToggleSwitch(drawArea, func);
            }

            if (drawArea.DgsMng.EditMng.IsValid(func))
            {
                string newData = drawArea.DgsMng.EditMng.StartEdit(func);

                if (string.IsNullOrEmpty(newData))
                {
                    base.ToggleSwitch(drawArea, func);
                }
                else
                {
                    drawArea.PostCommand(newData);

                    if (func.Contains("Finder")) drawArea.SetSelectedEntityKey(func);
                }

                return true;
            }

            return false;   
        }

        #endregion
    }

    /// <summary>
    /// Arc-arc intersection input: two point fields and two distance fields.
    /// </summary>
    class ToolDGSSettingsToolArcArc : ToolDGSSettingsBase
    {

        #region COMMON TOOL METHODS

        public ToolDGSSettingsToolArcArc(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            currentPromptType = DGSToolPrompt.ArcArcInt;
        }

        public override void ToolStartViewPrompt(DrawAreaControl drawArea)
        {
            if (promptMgr == null)
            {
                promptMgr = new ViewPromptManagerSettingsForm(currentPromptType,
                        "Tools.ArcArcInt.Point1",
                        "Tools.ArcArcInt.Point2",
                        "Tools.ArcArcInt.Distance1",
                        "Tools.ArcArcInt.Distance2");

                string key = drawArea.GetSelectedEntityKey();
                bool flip = false;

                // With no key both point fields are filled from the selected point; a key naming
                // Point1 or Point2 fills only that field.
                if (string.IsNullOrEmpty(key))
                {
                    SetPoint(drawArea, "Tools.ArcArcInt.Point1", drawArea.GetSelectedEntity(99, typeof(DrawPoint), ref flip));
                    SetPoint(drawArea, "Tools.ArcArcInt.Point2", drawArea.GetSelectedEntity(99, typeof(DrawPoint), ref flip));
                }
                else if (key.Contains("Point1"))
                {
                    SetPoint(drawArea, "Tools.ArcArcInt.Point1", drawArea.GetSelectedEntity(99, typeof(DrawPoint), ref flip));
                }
                else if (key.Contains("Point2"))
                {
                    SetPoint(drawArea, "Tools.ArcArcInt.Point2", drawArea.GetSelectedEntity(99, typeof(DrawPoint), ref flip));
                }

                // These starting distances are written on every build, replacing any earlier
                // values.
                drawArea.DgsMng.EditMng.SetData("Tools.ArcArcInt.Distance1", "10.6");
                drawArea.DgsMng.EditMng.SetData("Tools.ArcArcInt.Distance2", "7.65");

                promptMgr.SetReadouts("2211", true);
                promptMgr.SetBackgrounds("Common.Transparent-Overlay", "MCTouch.Tools.ArcArcInt.Heading");
                promptMgr.Start(drawArea);
            }
            
            drawArea.DgsMng.EditMng.SetParent(this.Ex, false);

            base.ToolStartViewPrompt(drawArea);
        }

        /// <summary>
        /// Stores the number of the entity's first point, not its coordinates; a null entity or one
        /// without points leaves the field as it was.
        /// </summary>
        private void SetPoint(DrawAreaControl drawArea, string key, Entity ent)
        {
            if (ent != null)
            {
                uint[] nos = ent.GetAllPointNos();

                if (nos != null && nos.Length > 0)
                {
                        drawArea.DgsMng.EditMng.SetData(key, nos[0].ToString());
                }
            }
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
        {
            if (func.Contains("EXIT") || func == "LoadCurrentPrompt")
            {
                return base.ToggleSwitch(drawArea, func);
            }

            // The back button cancels this tool and posts a delayed rebuild.
            if (func.Contains("Menu.800.832"))
            {
                drawArea.PostCommand("Tool.Cancel", 50);
                drawArea.PostCommandRebuildDelay();

                return true;
            }

            if (drawArea.DgsMng.EditMng.IsValid(func))
            {
                string newData = drawArea.DgsMng.EditMng.StartEdit(func);

                if (string.IsNullOrEmpty(newData))
                {
                    base.ToggleSwitch(drawArea, func);
                }
                else
                {
                    drawArea.PostCommand(newData);

                    if (func.Contains("Finder")) drawArea.SetSelectedEntityKey(func);
                }

                return true;
            }

            return false;
        }

        #endregion
    }

    /// <summary>
    /// Drawing settings: text scale, default code, point cross length, fonts, template and profile.
    /// </summary>
    class ToolDGSSettingsDraw : ToolDGSSettingsBase
    {
        #region COMMON TOOL METHODS

        public ToolDGSSettingsDraw(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            currentPromptType = DGSToolPrompt.DrawMCT;
        }

        public override void ToolStartViewPrompt(DrawAreaControl drawArea)
        {
            if (promptMgr == null)
            {
                promptMgr = new ViewPromptManagerSettingsForm(currentPromptType,
                        "SettingsDraw.TextScale",
	                    "SettingsDraw.DefaultCode",
	                    "SettingsDraw.PointCrossLength",
                        "SettingsDraw.PointNoFont",
                        "SettingsDraw.HeightFont",
                        "SettingsDraw.CodeFont",
                        "SettingsDraw.TemplateFile",
                        "SettingsDraw.ProfileName");

                promptMgr.SetReadouts("21111111", false);
                promptMgr.SetBackgrounds("Common.Transparent-Overlay", "MCTouch.SettingsDraw.Heading");

                promptMgr.Start(drawArea);
            }

            drawArea.DgsMng.EditMng.SetParent(this.Ex, false);

            base.ToolStartViewPrompt(drawArea);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, string func)
        {
            if (func.Contains("EXIT") || func == "LoadCurrentPrompt")
            {
                return base.ToggleSwitch(drawArea, func);
            }

            // Every known field posts whatever StartEdit returns, with no toggle fallback for an
            // empty result.
            if (drawArea.DgsMng.EditMng.IsValid(func))
            {
                string newData = drawArea.DgsMng.EditMng.StartEdit(func);
                drawArea.PostCommand(newData);

                return true;
            }

            return false;   
        }

        #endregion
    }

    /// <summary>
    /// View settings: there is no ToggleSwitch override, so each tap goes through the base to the
    /// view settings.
    /// </summary>
    class ToolDGSSettingsView: ToolDGSSettingsBase
    {
        #region COMMON TOOL METHODS

        public ToolDGSSettingsView(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            currentPromptType = DGSToolPrompt.ViewMCT;
        }

        public override void ToolStartViewPrompt(DrawAreaControl drawArea)
        {
            if (promptMgr == null)
            {
                promptMgr = new ViewPromptManagerSettingsForm(currentPromptType,
                        "SettingsView.Point",
	                    "SettingsView.PointNo",
	                    "SettingsView.Height",
                        "SettingsView.CodeDescription",
                        "SettingsView.Symbols",
                        "SettingsView.LineStyle",
                        "SettingsView.LineThickness",
                        "SettingsView.Images",
                        "SettingsView.Text",
                        "SettingsView.Triangles",
                        "SettingsView.Contours");

                promptMgr.SetBackgrounds("Common.Transparent-Overlay", "MCTouch.SettingsView.Heading");

                promptMgr.Start(drawArea);
            }

            drawArea.DgsMng.EditMng.SetParent(this.Ex, false);

            base.ToolStartViewPrompt(drawArea);
        }

        #endregion
    }

    class ToolDGSSettingsSnaps : ToolDGSSettingsBase
    {
        #region COMMON TOOL METHODS

        public ToolDGSSettingsSnaps(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            currentPromptType = DGSToolPrompt.Snaps;
        }

        public override void ToolStartViewPrompt(DrawAreaControl drawArea) 
        {
            if (promptMgr == null)
            {
                string[] names = null;
                
                // When IsDGSMeltaDexOnly is true the list leaves out "SettingsSnap.PointOnly", the
                // one name the base handles by flipping AllowNewPoint.
                if (drawArea.IsDGSMeltaDexOnly)
                {
                    names = new string[]
                    {
                        "SnapSettings.Point",
                        "SnapSettings.MidPoint",
                        "SnapSettings.Ortho",
                        "SnapSettings.90-Degree",
                        "SnapSettings.Line-Or-Arc",
                        "SnapSettings.Tangent",
                        "SnapSettings.GridSnap"
                    };
                }
                else
                {
                    names = new string[]
                    {
                        "SettingsSnap.PointOnly",
                        "SnapSettings.Point",
                        "SnapSettings.MidPoint",
                        "SnapSettings.Ortho",
                        "SnapSettings.90-Degree",
                        "SnapSettings.Line-Or-Arc",
                        "SnapSettings.Tangent",
                        "SnapSettings.GridSnap"
                    };
                }

                promptMgr = new ViewPromptManagerSettingsForm(currentPromptType, names);

                promptMgr.SetBackgrounds("Common.Transparent-Overlay", "SnapSettings.Heading-Drawing-Snaps");

                promptMgr.Start(drawArea);
            }

            // Unlike the other settings screens, this one sets no edit manager parent.
            base.ToolStartViewPrompt(drawArea);
        }

        #endregion
    }
}
