using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using ControlBase.CaldeLin;

using Base;
using Base.Drawing;
using Base.Images;

using CommonSettings;
using CommonSettings.Files;


using DrawTools.App;

using ResourcesBase;

using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Summary description for DrawArea.
    /// </summary>
    public partial class DrawAreaControl : IDisposable
    {
        #region General User Event Functions
        /// <summary>
        /// Function to load the console menu
        /// </summary>
        public void CreateAndLoadConsoleMenuFromArray(KeyboardLayout layout)
        {
            // Create a layer of screen text to be shown.
            Entity selectNow = LayerMng.CreateAndLoadConsoleMenuFromArray(layout, DgsMng.GetDGSGrid(DcmMng.ConsoleSize));
            SelectConsoleMenuItem(layout.SkipSelections, selectNow);
        }

        /// <summary>
        /// Function to load the console menu, and optionally select an item
        /// </summary>
        /// <returns>
        /// True - if the layout is to be used in a cached keyboard
        /// </returns>
        public bool CreateAndLoadConsoleMenuFromArray(//This function loads the Console Menu info into the Sorted Lists for menu number
            string layout, ArrayList items, int menuNumberSelected, bool applyScale, int layerNo, 
            bool skipSelections, bool firstTime)
        {
            // True only when the layout can be cached and its console layer exists, so callers
            // know the keyboard cache now holds this layout.
            bool rc = false;

            // Create a layer of screen text to be shown.
            Entity selectNow = LayerMng.CreateAndLoadConsoleMenuFromArray(items, menuNumberSelected, applyScale, layerNo,  DgsMng.GetDGSGrid(DcmMng.ConsoleSize), firstTime);

            // Check our cache
            if (DgsKeyboardMng.IsCachableLayout(layout))
            {
                // Get the console layer for this menu.
                Layer lyr = LayerMng.GetConsoleLayer(layerNo);
                if (lyr != null)
                {
                    // Cache our layout by layout name
                    DgsKeyboardMng.AddLayout(layout, lyr.GraphicEntities.ToArray());
                    rc = true;
                }
            }

            SelectConsoleMenuItem(skipSelections, selectNow);

            return rc;
        }

        private void SelectConsoleMenuItem(bool skipSelections, Entity selectNow)
        {
            if (!skipSelections && selectNow != null)
            {
                // The entity chosen for selection is always cast to DrawImage, so any other entity
                // type here throws InvalidCastException.
                SelectConsoleButton(((DrawImage)selectNow).GetCleanFileName());
            }

            // The button bar is flagged as displayed even when selection is skipped or there is
            // nothing to select.
            CbmMng.ConsoleButtonBarDisplayed = true;
        }

        /// <summary>
        /// Function to export the drawing to a file by type
        /// </summary>
        public void CommandExport(string ext, string fileName)
        {
            //fileName may or may not have the extension on it.
            if (ext == "sym")
            {
                // Symbol, line style and title block exports go through a modal form. Point
                // exports start their tool directly. Any other extension does nothing.
                ToolStartModalToolWithForm(fileName, (int)DrawToolType.SaveSymbol);
            }
            else if (ext == "lin")
            {
                ToolStartModalToolWithForm(fileName, (int)DrawToolType.SaveLinestyle);
            }
            else if (ext == "ttl")
            {
                ToolStartModalToolWithForm(fileName, (int)DrawToolType.SaveTitleBlock);
            }
            else if (ext == "xml")
            {
                ToolMng.StartTool((int)DrawToolType.ExportLandXML, fileName, this, 0);
            }
            else if (ext == "csv")
            {
                ToolMng.StartTool((int)DrawToolType.ExportCSV, fileName, this, 0);
            }
        }

        public void SaveSymbolFile(string ext, string fileName, double length,bool scale, int units, string xmlconfigdata)
        {
            using (FileManagerBase lFmb = new FileManagerBase(GetApp().PgmSet, DocMng, fileName,ext))
            {
                lFmb.SymbolLinestyleSave(LayerMng,MCDMng, length,scale, units,xmlconfigdata);
            }
            JobLogMng.StartLine("Saved: " + fileName);
        }

        public void SaveTitleBlockFile(string ext, string fileName, string[] data, int units)
        {
            // Unlike the symbol save, this manager is not in a using block, so an exception before
            // the end leaves it undisposed.
            FileManagerBase lFmb = new FileManagerBase(GetApp().PgmSet, DocMng);
            lFmb.CurrentOpenType = FileManagerBase.OpenType.Write;
            lFmb.OpenDocument(fileName, ext);
            int ctr = 0;
            PointD ptWorld = new PointD();
            // ptWorld is filled in by the save with the offset the entities must move by when the
            // IP is not at the origin.
            SaveTTLReturns rc = (SaveTTLReturns)lFmb.TitleBlockSave(LayerMng, MCDMng, data, units, ptWorld);
            switch (rc)
            {
                case SaveTTLReturns.BadIP: //Not points in this ttl.
                    App.Show("mc.No.Window.Points.Found");
                    break;
                case SaveTTLReturns.LocationIPWrong: //IP is in wrong location in file.
                    App.Show("mc.IP.Window.Point.Wrong");
                    break;
                case SaveTTLReturns.IPMoveRequired:
                    //Still have to erase file, before writing
                    using (UndoRedoManager.StartAndLock(DrawingLock(), "Title.Block.Move"))
                    {
                        SortedList single = new SortedList();
                        LayerMng.MoveAllEntities(single, false, ptWorld.X, ptWorld.Y, 0, false, false);
                        //Update relationshipdata
                        UpdateRelatedEntities(single);
                        //Command ended
                        UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                    }
                    // The first write went out with the entities in their old place, so the file
                    // is closed and opened again for Write and the title block is saved a second
                    // time after the move.
                    lFmb.Close();
                    lFmb.OpenDocument(fileName, ext);
                    lFmb.TitleBlockSave(LayerMng, MCDMng, data, units, ptWorld);
                    ctr++;
                    //Tell operator what we have done.
                    if (!SurveyMaths.iszero(ptWorld.X) || !SurveyMaths.iszero(ptWorld.Y))
                    {
                        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetStringNeverEmpty("mc.IP.Window.Point.Bad"));
                    }
                    else
                    {
                        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetStringNeverEmpty("mc.IP.Window.Point.Moved"));
                    }
                    break;
                default:
                    break;
            }//End switch
            lFmb.Close();
            lFmb.Dispose();
            JobLogMng.StartLine(PDN_Resources.GetStringCommon("Saved") + ": " + fileName);
        }

        /// <summary>
        /// Saves the setout file and the setoup csv file
        /// </summary>
        public void  SaveSetoutFile(uint pt, uint bspt, double radius, bool[] flags)
        {
            FileManagerBase lFmb = new FileManagerBase(GetApp().PgmSet, DocMng);
            lFmb.CurrentOpenType = FileManagerBase.OpenType.Write;
            // The csv listing is written first, and its file name is handed back as postback data.
            lFmb.OpenDocument(null, "set.csv");
            lFmb.SetoutSave(LayerMng, MCDMng, "csv", pt, bspt, radius, flags);
            JobLogMng.StartLine(PDN_Resources.GetString("mc.Setout.CSV.Complete") + lFmb.CurrentFileName);
            SetPostBackData(lFmb.CurrentFileName);
            lFmb.Close();

            // The plain setout file is opened for Append, so repeated setouts add to the same
            // listing.
            lFmb.CurrentOpenType = FileManagerBase.OpenType.Append;
            lFmb.OpenDocument(null, "set");
            lFmb.SetoutSave(LayerMng, MCDMng, "set", pt, bspt, radius, flags);
            lFmb.OpenPrintFile();
            JobLogMng.StartLine(PDN_Resources.GetString("mc.Setout.Complete") + lFmb.CurrentFileName);
            StatusMessage("mc.Setout.Complete", lFmb.CurrentFileName);
            lFmb.Dispose();
        }

        /// <summary>
        /// Function to handle a command sent by message id.
        /// </summary>
        public void  CommandFromMessage(int commandID)
        {
            // Command ids come in as raw message numbers. The names in the trailing comments give
            // their meaning.
            if (commandID == 32868) // CommandID.CommandCancel
            {
                ToolCancel();
            }
            else if (commandID == 32871)// GRX_REDRAW_CMMD
            {
                ;//Dont do anything here
            }
            else if (commandID == 32869) // CommandID.CommandResize
            {
                ScaleDrawAreaToCurrentScreen();
                ReDrawAll();
            }
            else if (commandID == 32870)//ID_VIEW_REFRESH)
            {
                DcmMng.SetPaintMngDrawAll();//Possibly slower but safer
                ReDrawAll();//Repaints All Custom Menu symbols on top of form Display List
                ViewRefresh();//this just forces a repaint on the form.
            }
            else if (commandID == 32872) //ID_Snap_Refresh)
            {
                ViewRefresh();//this just forces a repaint on the form.
            }
            else if (commandID == 32874) //CommandID.CommandUndo)
            {
                CommandUndo();
            }
            else if (commandID == 32873) //CommandID.CommandRedo)
            {
                CommandRedo();
            }
            else if (commandID == 32875) //CommandID.ControlMouseMove)
            {
                DcmMng.SetPaintMngDrawAll();
                ViewRefresh();
                App.Show("Application.Next.Release");
            }
            else if (commandID == 32876) //Tool.ToolID.ToolCommandSave
            {
                // Saving while a modal tool is active is refused with an error sound and a log
                // line.
                if (!ToolGetActive().IsModal)
                {
                    CommandSave();
                }
                else
                {
                    JobLogMng.WriteLine("File save not valid now");
                    Platform.PlaySystemSound("sndError");
                }
            }
        }

        /// <summary>
        /// Command to Save the AS5 Format File
        /// </summary>
        public void CommandExportAS5(string ext, string fileName)
        {
            //fileName may or may not have the extension on it.
            FileManagerBase lFmb = new FileManagerBase(GetApp().PgmSet, DocMng);
            lFmb.CurrentOpenType = FileManagerBase.OpenType.Write;
            lFmb.OpenDocument(fileName, ext);
            lFmb.AS5Save(LayerMng,MCDMng);
            lFmb.Close();
            lFmb.Dispose();
            JobLogMng.StartLine(PDN_Resources.GetStringCommon("Saved") + ": " + fileName);
        }

        /// <summary>
        /// Function to save a text string to a file
        /// </summary>
        public void CommandExportText(string ext, string fileName, string data)
        {
            //Open and Datawrite
            FileManagerBase lFmb = new FileManagerBase(GetApp().PgmSet, DocMng);
            lFmb.CurrentOpenType = FileManagerBase.OpenType.Write;
            lFmb.OpenDocument(fileName,ext);
            lFmb.SaveText(data);
            lFmb.OpenPrintFile();
            lFmb.Dispose();
        }

        /// <summary>
        /// Command Export Image and Preview
        /// </summary>
        public void CommandExportImage(string ext, string fileName)
        {
            // This subroutine now expects to get a complete fullpath and filename.
            // However: there are times that ExportImage or ExportPreview may still
            //          be called in the older format.  
            System.Text.StringBuilder fileParam = new System.Text.StringBuilder();
            
            // If we have a drawing name then use it.  Otherwise 
            // make a default one.
            string drawingfile;
            if (String.IsNullOrEmpty(fileName))
            {
                // With no file name, the base name comes from the current drawing path; if that is
                // empty, an executable-directory path ending in "valronia" is used instead.
                drawingfile = Utility.GetCurrentPathFromDocMngFileName(this);
                if (drawingfile.Length == 0)
                {
                    // We don't have a preview exe file name
                    fileParam.Append(Platform.Execute(Task.StartupPath));
                    fileParam.Append(System.IO.Path.DirectorySeparatorChar);
                    fileParam.Append("valronia");
                }
                else
                {
                    // We have a preview exe file name with no EXT. so strip off the extension
                    fileParam.Append(
                        drawingfile.Substring(0, drawingfile.Length - 4)
                        );
                }
            }
            else
            {
                // We have a preview exe file name
                fileParam.Append(fileName);
            }

            // Check the file name for dots - some people put a dot in their job names
            // This helps to fix any bad filenames that happens to be passed in
            string lowerFileName, fileNameOnly, fileDir;
            // A preview name without ".jpg" is rebuilt from the directory and file name.
            // GetFileNameWithoutExtension removes only the last dot part, so
            // "c:\jobs\site.a.txt" becomes "c:\jobs\site.a.preview.jpg".
            if (ext == "preview")
            {
                // Only the ".jpg" test ignores case; the rebuilt path keeps the case of the name
                // passed in, as case-sensitive file systems need.
                lowerFileName = fileParam.ToString().ToLower();
                if (!lowerFileName.Contains(".jpg"))
                {
                    fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(fileParam.ToString());
                    fileDir = System.IO.Path.GetDirectoryName(fileParam.ToString());
                    fileParam.Length = 0;
                    fileParam.Append(
                        String.Format("{0}{1}{2}{3}", 
                        fileDir, System.IO.Path.DirectorySeparatorChar,
                        fileNameOnly, ".preview.jpg"));
                }
            }
            // When we look for a preview, the word "preview" needs to be in the file
            // but for most image saving it is not.
            else if (fileParam.ToString().ToLower().Contains("."+ext) == false)
            {
                // Add the extension at the end as long as it doesnt have an extension on it already
                fileParam.Append(".");
                fileParam.Append((ext));
            }

            // Call CommandZoomExtents before showing the snapshot image
            // to get a properly positioned snapshot regardless of the current zoom level.
            // Process CommandZoomExtents multiple times when the job has no points.
            if (ext != "preview")
            {
                // With no points, zoom extents is run three times before the refresh so the
                // snapshot lands in a usable position. Preview images skip this and keep the
                // current view.
                if (MCDMng.GetPointCount() == 0 && ext != "preview")
                {
                    for (int i = 0; i < 3; i++)
                    {
                        CommandZoomExtents();
                    }
                    ViewRefresh();
                }
            }
            
            // Get the client view size of the draw device drawing area
            Base.Drawing.Size size = GetDeviceViewSize();

            // Get a handle to a bitmap the size of the draw area
            BitmapObject bitmap = ImageTools.GetBitmapObject(size.Width, size.Height);
            
            // Draw the data onto the bitmap
            LayerMng.GetViewAsBitmap(DcmMng, ref bitmap, MCDMng.JobExtents, true, false, true);

            // Actually Save the bitmap to the file
            if (ext == "preview")
            {
                // Two 180 degree turns cancel each other, so the pixels end up in their starting
                // orientation.
                bitmap.RotateFlip(180, false);
                bitmap.RotateFlip(180, false);
                
                int NewWidth = 0;
                int NewHeight = 0;
                // Width over height. Near 4:3, between 1.30 and 1.35, the preview keeps a width of
                // 640. Exactly square gives 640 by 640, and any other shape wider than 640 drops
                // to a width of 480. For example, 1024 by 768 (ratio 1.333) becomes 640 by 480.
                float ratio = bitmap.Width / (float)bitmap.Height;
                // Images 640 pixels wide or narrower keep their own size. A zero height gives an
                // infinite or NaN ratio but does not throw here.
                if (bitmap.Width > 640)
                {
                    if (ratio < 1.35 && ratio > 1.30)
                    {
                        NewWidth = 640; 
                        // Height is scaled by the same factor as the width. For example, 800 by
                        // 600 gives a factor of 1.25 and a height of 480.
                        NewHeight = System.Convert.ToInt32(bitmap.Height / (bitmap.Width / (float)NewWidth));
                    }
                    else
                    {
                        if (ratio == 1.0f)
                        {
                            NewWidth = 640; 
                            NewHeight = NewWidth;
                        }
                        else
                        {
                            NewWidth = 480;
                            // For example, 1920 by 1080 with a width of 480 gives a factor of 4
                            // and a height of 270.
                            NewHeight = System.Convert.ToInt32(bitmap.Height / (bitmap.Width / (float)NewWidth));
                        }
                    }

                }
                else
                {
                    NewWidth = bitmap.Width;
                    NewHeight = bitmap.Height;
                }
                // Previews are always written as jpg, whatever the name says. Other exports are
                // saved in the format named by ext.
                ImageTools.GetBitmapObject(bitmap.GetThumbnailImage(NewWidth, NewHeight)).Save(fileParam.ToString(),"jpg");
                bitmap.Dispose();
                bitmap = null;
            }
            else
            {
                bitmap.Save(fileParam.ToString(),ext);
                bitmap.Dispose();
                bitmap = null;
            }
        }

        public void CommandLoadPlotSettings()
        {
            Tool newTool = new ToolListSelection(App, "PlotSettings", (int)DrawToolType.ListSelection);

            this.ToolStart(newTool);
     
            // The selection tool leaves its result in the postback store. It is read once and then
            // cleared whether or not it was used.
            if (PostBackMng.ContainsData("PlotSettings"))
            {
                ProfileMng.LoadPlotSettings(PostBackMng.Get("PlotSettings"), App.PgmSet.GetPlotSettings);
            }
            PostBackMng.Clear();
        }

        public void CommandLoadTextStyle()
        {
            // The text style tools reuse the list selection of the plot settings and differ only by
            // their context name.
            Tool newTool = new ToolListSelection(App, "LoadTextSetting", (int)DrawToolType.ListSelection);
            this.ToolStart(newTool);
        }

        public void CommandCodeSettings()
        {
            Tool newTool = new ToolModal(App, "CodeSettings", (int)DrawToolType.CodeSettings);
            this.ToolStart(newTool);
        }

        public void CommandSaveSettings()
        {
            // Update the DGS Settings user file in "Program Data related to documents" folder.
            if (DgsMng != null)
            {
                DgsMng.SaveSettings();
            }

            ProfileMng.UpdateCurrentProfile(false, false);
        }

        public void CommandSaveTextStyle()
        {
            Tool newTool = new ToolListSelection(App, "SaveTextSetting", (int)DrawToolType.ListSelection);
            this.ToolStart(newTool);
        }

        public void CommandLayers()
        {
            Tool newTool = new ToolModal(App, "Layers", (int)DrawToolType.LayerEdit);
            this.ToolStart(newTool);
        }

        public void CommandPlotSettings()
        {
            ToolStartModalToolWithForm("PlotSettings", (int)DrawToolType.PlotSettings);
        }

        public void CommandResetTextScale()
        {
            // Text scale is reset only when the job's plotting scale is positive and differs from
            // the design scale.
            int designScale = App.PgmSet.GetGeneralSettings.TextScale;
            int textScale = designScale;
            CurrentSettingsJob jobInfo = null;
            if (MCDMng.GetJobSummary(ref jobInfo))
            {
                textScale = jobInfo.GetTextPlottingScale(designScale);
            }

            if (textScale != designScale && textScale > 0)
            {
                CommandResetTextScale(textScale);
            }
        }

        public void CommandResetTextScale(int newscale)
        {
            int startScale = App.PgmSet.GetGeneralSettings.TextScale;
            App.PgmSet.GetGeneralSettings.TextScale = newscale;

            // Messages, tool option refresh and the delayed redraw happen only for desktop builds
            // or the DGS valronia build.
            if (CommandAdjustTextScale(startScale))
            {
                if (App.IsDGSValronia || !App.IsDGS)
                {
                    string InfoMsg = PDN_Resources.GetString("mc.Reset.Text.Scale");

                    JobLogMng.AddPostBackMessage(string.Format(InfoMsg, newscale), true);
                    SetToolsOptions(true);
                    PostCommandReDrawAllDelay();
                }
            }
        }

        public bool CommandSecretSquirrel(string cmd)
        {
            int switchId = -1;
            // The switch id is read from the last six characters, so the command must be longer
            // than six characters. Non-numeric tails presumably give no match and return false.
            if (cmd.Length > 6)
            {
                //# check at the end of the sentence.
                switchId = Utility.ToInt(cmd.Substring(cmd.Length - 6));
            }

            //CommandID.SecretSquirrel
            bool lEnable = false;
            // Odd numbers turn a switch on and the even number next to it turns it off. For
            // example, 951 enables trace and 952 disables it.
            lEnable = AppManager.IsOdd(switchId);
            switch (switchId)
            {
                case 951:
                case 952:
                    App.PgmSet.IsTrace = lEnable;
                    Owner.ShowBalloon("Trace: " + lEnable.ToString());
                    break;
                case 953:
                case 954:
                    AppManager.IsPointDrawAttributesOn = lEnable;
                    Owner.ShowBalloon("Point Attr Draw: " + lEnable.ToString());
                    break;
                case 955:
                case 956:
                    App.SetKeyboardShift(lEnable);
                    Owner.ShowBalloon("Keyboard Shift: " + lEnable.ToString());
                    break;
                case 957:
                case 958:
                    App.SetCutRotationDegrees((lEnable ? 90 : 0));
                    Owner.ShowBalloon("Rotation: 90: " + lEnable.ToString());
                    break;
                case 959:
                case 960:
                    AppManager.IsConfigSaveOn = lEnable;
                    Owner.ShowBalloon("IsConfigSaveOn: " + lEnable.ToString());
                    break;
                case 961:
                case 962:
                    GetApp().PgmSet.SetErrorThrow(lEnable);
                    Owner.ShowBalloon("Throw a Random Error: " + lEnable.ToString());
                    break;
                case 963:
                case 964:
                    AppManager.IsPointDrawCoordsOn = lEnable;
                    Owner.ShowBalloon("Point Coords Draw: " + lEnable.ToString());
                    break;
                case 965:
                case 966:
                    App.PgmSet.GetViewSettings.Update(CommonSettings.CSconstants.ViewSettingsEdit.DgsDrawFunction);
                    Owner.ShowBalloon("View Settings defaults: ON");
                    break;
                case 967:
                case 968:
                    AppManager.IsZeroAllAllowed = lEnable;
                    Owner.ShowBalloon("ZERO A - Is it allowed: "+ (lEnable ? "Yes": "No"));
                    // Case 965 or 966 always applies the view defaults whatever the parity.
                    break;
                case 969:
                case 970:
                    AppManager.IsCutStatsShowEnabled = lEnable;
                    Owner.ShowBalloon("Cut Stats SHOW: Is it allowed: " + (lEnable ? "Yes" : "No"));
                    break;
                default:
                    switchId = -1;
                    break;
            }
            // Setting switchId to -1 in the default case makes unknown numbers return false and skips
            // the settings save.
            bool lret = switchId != -1;
            // Devices and profiles are saved only when config saving is on. This includes the
            // command that has just switched config saving on.
            if (lret && AppManager.IsConfigSaveOn)
            {
                App.SaveDevices();
                OptionProfiles noProfiles = null;
                ProfileMng.SaveProfiles(noProfiles, DcmMng.Product);
            }
            return lret;
        }

        /// <summary>
        /// Function to change the text scale. 
        /// Number being altered is passed
        /// </summary>
        public bool CommandAdjustTextScale(int startTextScale)
        {
            //Dont Reset is data is same
            if (startTextScale != App.PgmSet.GetGeneralSettings.TextScale)
            {
                LayerMng.InvalidateAll(typeof(DrawText));
                return true;
            }
            return false;
        }
        #endregion User Event Functions

        #region General Tool Functions        

        public void CommandSave()
        {
            CommandSave(false);
        }

        public void CommandSave(bool quiet)
        {
            if ( !quiet) ViewRefresh();

            // A failed save check returns before any tool starts, so the active tool is left
            // untouched.
            if (IsSaveOkCheck() == false)
                return;

            // A tool is started around the save and cancelled afterwards. After a save the active
            // tool is no longer the one running before.
            ToolStart(1);
            DocMng.SaveDocument(SaveType.Save);
            ToolCancel(false);
            Owner.SendCommand("SetSaveTimer");
            if ( !quiet) PostCommandRebuild();
        }

        public void CommandPointSelectionLoad()
        {
            ToolStart(48); //DrawTool.ToolID.ToolPointSelectionLoad
        }
        
        public void CommandEraseTriangle()
        {
            ToolStart(51); // DrawToolType.EraseTriangle
        }
        public void CommandPointSelectionLoadModal(string func)
        {
            ToolExStart(new ToolPointSelection(App, func, 48)); //DrawTool.ToolID.ToolPointSelectionLoad
        }

        public void CommandStringChange(string func)
        {
            //func switch:
            //StringGlobalPtCodesToLower	Convert All PT CODES to LOWERCASE
            //StringGlobalPtCodesToUpper	Convert All PT CODES to UPPERCASE
            //StringGlobalPtCodesToProper	Convert All PT CODES to LOWERCASE with 1st letter upper
            //StringGlobalPtNamesToLower	Convert All PT NAMES to LOWERCASE
            //StringGlobalPtNamesToUpper	Convert All PT NAMES to UPPERCASE
            //StringGlobalPtNamesToProper	Convert All PT NAMES to LOWERCASE with 1st letter upper
            //StringGlobalPtCodetoPtName	Set Point Names to codes
            //StringChangePointCode	Change Visible Points Codes

            ToolStartModalToolNoForm(new ToolStringOperation(App, func, 80));
        }

        /// <summary>
        /// Change the default layer for the view
        /// </summary>
        public bool CommandDefaultLayerChange()
        {
            bool rc = ToolStartModalToolWithForm("DefaultLayerChangeContext", (int)DrawToolType.Modal);
            PostCommandRebuild();
            return rc;
        }

        public void CommandLayersOn()
        {
            using (UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Layers.On"))
            {
                LayerMng.TheLayers.SetAllVisible(true);//Simple-no group layers
                MCDMng.SetAllLayerAttributes(LayerMng);
                MCDMng.CopyLayersInternal(LayerMng);
                UndoRedoManager.CommitAndUnlock(DrawingUnLock());
            }
            ReDrawAll();
        }

        public void CommandLayersOff()
        {
            using (UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Layers.Off"))
            {
                LayerMng.TheLayers.SetAllVisible(false); //Simple-no group layers
                MCDMng.SetAllLayerAttributes(LayerMng);
                MCDMng.CopyLayersInternal(LayerMng);
                UndoRedoManager.CommitAndUnlock(DrawingUnLock());
            }
            ReDrawAll();
        }

        public void CommandLayerCurrent()
        {
            SortedList single = LayerMng.GetSelectedLayers();
            // Having no selection, or only the layer that is already current selected, falls back
            // to the default layer dialog.
            if (single.Count == 0 || (long)single.GetKey(0) == ActiveLayerID())
            {
                if (single.Count == 0)
                {
                    StatusMessage("mc.Error.No.Selection.Display.List", "");
                }
                CommandDefaultLayerChange();
            }
            else
            {
                Layer layer = LayerMng.GetLayerByID((long)single.GetKey(0));
                if (layer != null) 
                {
                    // An internal layer is replaced by its parent. An internal layer that is its
                    // own parent cannot be made current.
                    if (layer.IsInternalLayer()) 
                    {
                        if (layer.ParentID != layer.ID) 
                        {
                            layer = LayerMng.GetLayerByID(layer.ParentID);
                        }
                        else 
                        {
                            layer = null;
                        }
                    }

                    if (layer != null) 
                    {
                        // The current layer is set to the parent id, so selecting a child layer
                        // makes its parent group current.
                        LayerMng.SetCurrentLayer(layer.ParentID);
                        MCDMng.CopyLayersVisible(LayerMng);
                        LayerMng.SetDirty(true);
                        ReDrawAll();
                        return;
                    }
                }
                StatusMessage("mc.Error.No.Selection.Display.List", "");
            }
        }

        public void CommandLayersHide(bool hide, bool freeze)
        {
            SortedList single = LayerMng.GetSelectedLayers();
            bool goodCmd = true;
            bool badHide = false;
            if (single.Count == 0)
            {
                Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Error.No.Selection"));
            }
            else if (single.Count == 1)
            {
                // With one selected layer the active layer is checked up front and the whole
                // update is skipped. With several, active layers are skipped one by one inside the
                // loop.
                foreach (long lKey in single.Keys)
                {
                    if (hide)
                    {
                        Layer layer = LayerMng.GetLayerByID(lKey);
                        if (layer != null && layer.Active == true)
                        {
                            badHide = true;
                            goodCmd = false;
                        }
                    }
                }//End Loop
            }//End if

            if (goodCmd == true)
            {
                using (UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Update"))
                {
                    foreach (long lKey in single.Keys)
                    {
                        Layer layer = LayerMng.GetLayerByID(lKey);
                        if (layer != null)
                        {
                            if (hide) //Hide
                            {
                                if (!layer.Active)
                                {
                                    layer.IsVisible = false;
                                    LayerMng.HideInternalLayers(lKey);
                                }
                                else badHide = true;
                            }
                            else
                            {
                                layer.LayerFrozen = freeze;
                            }
                        }
                    }
                    MCDMng.SetAllLayerAttributes(LayerMng);
                    MCDMng.CopyLayersInternal(LayerMng);
                    UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }
                ReDrawAll();
                StatusMessage();
            }
            // After a refused hide, the user picks a new default layer. If that dialog succeeds,
            // the hide command is sent again.
            if (badHide)
            {
                Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Error.Active.Layer"));
                if (CommandDefaultLayerChange())
                {
                    SendCommandMessage("Layer.Hide");
                }
            }
            else
            {
                LayerMng.UnSelectAll();
            }
        }

        public void CommandEraseObject()
        {
            ToolStart((int)DrawToolType.EraseObject);//Set Erase Function
            CommandRefreshAnnotation();
        }

        /// <summary>
        ///Function to Attache/annotate text references to between selected lines and surfaces
        /// </summary>
        public void CommandChangeAnnotation(string func)
        {
            CommandChangeAnnotation(func,false);
        }
        public void CommandChangeAnnotation(string func, bool redrawOnly)
        {
            // On DGS each call toggles annotation. Turning it on only posts a refresh. Turning it
            // off runs the delete operation.
            if (IsDgs && !redrawOnly)
            {//Special IP/DGS handling
                if (DcmMng.IsDGSAnnotationInUse)
                {
                    func = "30.Change.Annotate.Delete";
                }
                DcmMng.IsDGSAnnotationInUse = !DcmMng.IsDGSAnnotationInUse;
                if (DcmMng.IsDGSAnnotationInUse)
                {
                    PostCommand("CommandRefreshAnnotation", 20);
                    return;
                }
            }
            else
            {//desktop valronia handling
                // Desktop names are mapped to numbered operation names. Unknown names are passed
                // through unchanged.
                switch (func)
                {
                    case "Annotate.Add":
                        func = "10.Change.Annotate.Create";
                        break;
                    case "Annotate.Update":
                        func = "20.Change.Annotate.Update";
                        break;
                    case "Annotate.Delete":
                        func = "30.Change.Annotate.Delete";
                        break;
                    case "Annotate.Reverse.BearingFrom":
                        func = "40.Change.Annotate.Reverse.Bearing";
                        break;
                    case "Annotate.Reverse":
                        func = "42.Change.Annotate.Reverse.Sides";
                        break;
                    case "Annotate.Reverse.Both":
                        func = "44.Change.Annotate.Reverse.Both";
                        break;
                    case "Annotate.Unlink":
                        func = "50.Change.Annotate.Unlink";
                        break;
                    case "Annotate.Renumber":
                        func = "55.Change.Annotate.Renumber";
                        break;
                    default:
                        break;
                }
            }
            ToolStartModalToolNoForm(new ToolAnnotateOperation(App, func, 85));
        }

        /// <summary>
        /// Function to refresh the preview for list selected. mode - doneonly, alldone, etc
        /// </summary>
        public void CommandRefreshPreviewBitmaps(string path,string mode)
        {
        }

        /// <summary>
        /// Function to refresh the annotation for the current list
        /// </summary>
        public void CommandRefreshAnnotation()
        {
            if (IsDgs && DcmMng.IsDGSAnnotationInUse)
            {

                // The delete and redraw pair replaces the annotation, then the tool active before
                // is started again.
                DrawToolType savedToolType = ActiveToolType;
                ToolStartModalToolNoForm(new ToolAnnotateOperation(App, "30.Change.Annotate.Delete", 85));
                ToolStartModalToolNoForm(new ToolAnnotateOperation(App, "Draw.Annotate.DGS", 85));
                ToolMng.StartTool((int)savedToolType, "", this, 0);
            }
        }

        /// <summary>
        /// Function to remove the annotation flags from the current screen view
        /// </summary>
        public void CommandRemoveAnnotation()
        {
            if (IsDgs)
            {
                if (DcmMng.IsDGSAnnotationInUse)
                {
                    DcmMng.IsDGSAnnotationInUse = false;
                }
            }
        }

        public void CommandChangeDatum()
        {
            ToolStart(33);
        }

        public void CommandTerrainSection(string command)
        {
            ToolStart(57, command);
        }
        #endregion Tool Functions
    }
}
