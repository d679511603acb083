/*
 * Loads a console menu layout into the drawing area and handles the drawing's file events.
 * OpenConsoleFile either restores the menu drawing from a cache or builds it: it opens the last
 * data file according to its extension, merges the embedded menu SVG under one undo/redo lock and
 * copies the result to the cache. It then sets zoom, layers, mouse use and rotation, and queues
 * delayed redraw and rebuild commands. The zoom helpers, the clear, backup and save handlers and
 * the TRI, DXF, ASCII, image, SVG and LandXML readers mostly wrap their changes to the shared mcd
 * in UndoRedoManager start/commit pairs, so each load can be undone as one step.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using Base;
using Base.Drawing;
using Base.Images;
using Base.Interfaces;

using CommonSettings;
using CommonSettings.Files;
using CommonSettings.Setup.SettingsPage;
using CommonSettings.TextDetail;

using DrawTools.Layer;
using DrawTools.Menus;

using File_MCD;
using File_MCD.ASCII;
using File_MCD.LX;
using File_MCD.SVG;

using JaltaRa;
using JaltaRa.DataRecorder;

using ControlBase;
using ControlBase.CaldeLin;

using ControlManagerDialog.Assembler;

using ControlManagerConsole.CMConsole;

using ResourcesBase;

using ControlManager;

using ControlManagerConsole;

using DrawTools.Mainline;
using DrawTools.App;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DrawTools
{
    public partial class DrawAreaControl : IDisposable
    {
        #region Methods - Open Console

        /// <summary>
        /// menuLayout is the menu command being opened; it is passed by ref to
        /// SetConsoleMenuAndDefaultsBeforeOpen, which may replace it. When communications still
        /// have to start, the method posts this same layout again and returns early, so the whole
        /// open runs a second time once comms are up.
        /// </summary>
        public void OpenConsoleFile(string menuLayout)
        {  
            if (App.IsUsingComms)
            {
                if (App.IsDGSMeltaDexOnly && App.Comms.IsOpenRetryAllowed)
                {                      
                    // Comms are not open yet: ask the owner to start them, wait 200 ms, queue this
                    // same menu layout again with a delay of 200 and trigger the retry. Returning
                    // here stops the menu from being built before the link exists.
                    if (App.Comms.IsOpenRetryAllowed && !Owner.IsValid("CommsOpen"))
                    {
                        Owner.SendCommand("StartComms");
                        System.Threading.Thread.Sleep(200);
                        PostCommand(menuLayout, 200);
                        App.Comms.RetryOpenNow();
                        return;
                    }
                    else if (DgsMng.DgsUSBMng.StartNow && !App.IsDGSValronia)
                    {
                        // The data version is held as text and parsed to a double. The Bluetooth
                        // path needs only the version, while the other path also passes the comm
                        // properties.
                        double version = CStools.ToDouble(DcmMng.Comm.dataVersion);
                        if (App.IsBluetooth) { DgsMng.Comms_StartCommunicationBT(this, version);}
                        else                 { DgsMng.Comms_StartCommunication(this, DcmMng.Comm.GetProperties(), version);}
                        System.Threading.Thread.Sleep(200);
                        PostCommand(menuLayout, 200);
                        App.Comms.RetryOpenNow();
                        return;
                    }
                }

                // On the orange data-lost status menu the mandrel reference points are zeroed, the
                // comms status is set and the error is marked as shown. Pending events are then
                // allowed to run, with 2000 as the argument, before the menu opens.
                if (menuLayout == DGSManagerBase.Menu_DAQ_Lost_Status_Orange)
                {
                    SetMandrelRefPointZero("", true, true, true, AppManager.IsZeroAllAllowed);
                    DgsMng.Comms_Status_Set(this);
                    App.Comms.SetErrorShown();
                    Platform.DoEvents(2000);
                }
            }

            // cntr only counts opens for the log line below.
            cntr++;
            logo(" Open Start: ", cntr);

            // These flags steer the second half of the method: buildSurfaces recentres the layers
            // on the mandrel target, doZoomExtents picks a zoom-to-menu over a keep-current-screen
            // zoom, and reDrawNow decides whether the cut/draw/trace menus zoom to extents.
            bool buildSurfaces = false;
            bool doZoomExtents = true;
            bool reDrawNow     = true;

            // A true result means the menu drawing is already installed and can be restored from
            // the cache. False means it must be rebuilt from the embedded menu file and the last
            // data file.
            bool isOpenMenuItemInstalled = DgsMng.SetConsoleMenuAndDefaultsBeforeOpen(ref menuLayout, DcmMng);
            DcmMng.SetSleeping(false);
            
            if (isOpenMenuItemInstalled)
            {
                // The cache copies into an existing MCD, so an empty one is created first when
                // none exists.
                if (MCDMng.GetMcd() == null)
                {
                    CreateMcd(new SerializationEventArgs(false));
                }
                DgsMng.GetMcdFromCache(MCDMng);
                MCDMng.SetSelectionKeys(MC_Constants.ConsoleLayerName, ToolMng.SelectMng);

            }
            else
            {
                // Full rebuild: the job is not saved with an image unless a job or image file
                // below turns it back on. The current MCD state is dumped for the console layer
                // before the embedded menu stream for this product and menu command is opened.
                this.App.SaveJobWithImage = false;
                MCDMng.Dump(DgsMng.IsCutActive, DgsMng.CurrentMenu, MC_Constants.ConsoleLayerName);
                using (Stream strm = ControlManagerConsole.Config.GetEmbeddedFile(Utility.GetXMLMenuFileNames(DcmMng.Product, DgsMng.GetMenuCommand()), Assembly.GetExecutingAssembly().GetName().Name))
                {
                    // The data file and the menu SVG are loaded inside one "Start" undo step. The
                    // lock is released by CommitAndUnlock at the end of this block.
                    using (UndoRedoManager.StartAndLock(DrawingLock(), "Start"))
                    {
                        bool closeAfterOpen = false;
                        SerializationEventArgs args = new SerializationEventArgs(null, strm, DgsMng.GetMenuCommand(), DgsMng.IsUndoRedoActive);

                        if (DgsMng.UseTemplateOnOpen) { LayerMng.SetSpecialDGSLayersFromCodes(this); }

                        // The last data file is opened by its extension. JOB and DXF files keep
                        // the current view (doZoomExtents false). SVG, Symbol and Image files are
                        // merged into a base layer and then need surfaces rebuilt. ASCII and ALL
                        // are ignored here. closeAfterOpen is true when the opener returns 0, or
                        // when the image opener returns true.
                        string path = DgsMng.GetLastDataFilePath(true);
                        if (!string.IsNullOrEmpty(path))
                        {
                            using (Stream stream = DocManagerBase.GetReadOnlyFileStream(path))
                            {
                                SerializationEventArgs ex = new SerializationEventArgs(new BinaryFormatter(), stream, path, DgsMng.IsUndoRedoActive);
                                switch (ex.GetExtensionType())
                                {
                                    case FileExtensionType.JOB:
                                        closeAfterOpen = OpenFile_MCD(ex, true, true) == 0;
                                        doZoomExtents = false;
                                        this.App.SaveJobWithImage = true;
                                        this.SetCurrentOpenFileNameAction(path, ex.IsBackupFileType());
                                        break;
                                    case FileExtensionType.DXF:
                                        {
                                            doZoomExtents = false;
                                            closeAfterOpen = OpenFile_DXF(ex, true, MC_Constants.DGS_CODE_JOIN_ANY,true) == 0;
                                            this.SetCurrentOpenFileNameAction(path, ex.IsBackupFileType());
                                        }
                                        break;
                                    case FileExtensionType.SVG:
                                        {
                                            reDrawNow = true;
                                            buildSurfaces = true;
                                            closeAfterOpen = OpenMergeFile_SVG(ex, "BASE", new PointD(1, 1), 0, 15, "") == 0;
                                        }
                                        break;
                                    case FileExtensionType.Symbol:
                                        {
                                            reDrawNow = true;
                                            buildSurfaces = true;
                                            closeAfterOpen = OpenMergeFile_Symbol(ex) == 0;
                                        }
                                            break;
                                    case FileExtensionType.Image:
                                        this.App.SaveJobWithImage = true;
                                        buildSurfaces = true;
                                        closeAfterOpen = OpenMergeFile_Image(ex, "BASE");
                                        reDrawNow = true;
                                        break;
                                    case FileExtensionType.ASCII:
                                        break;
                                    case FileExtensionType.ALL:
                                        break;
                                }

                                // The save extension follows the SaveJobAsDXF setting whether or
                                // not a data file was found.
                                DocMng.SetFileExtension(this.App.SaveJobAsDXF);

                                // Only after a successful open is the remembered path rewritten
                                // with the current save extension, so a later save of that job
                                // uses the chosen format rather than the one it was read in.
                                if (closeAfterOpen)
                                {
                                    DgsMng.SetLastDataFilePath(ex.ChangeExtensionTo(DocMng.CurrentFileExtension));
                                }
                                ex.SerializationStream.Close();
                            }
                        }
                        else
                        {
                            DocMng.SetFileExtension(this.App.SaveJobAsDXF);
                        }

                        // The ID counters restart after the larger of the job's last ID and the
                        // stored one, so the menu entities merged next cannot reuse IDs taken by
                        // the job.
                        if (mcd != null) { mcd.ResetIDs(DgsMng.SetLastID(mcd.LastId), mcd.LastLayerId); }

                        // The menu itself is merged last onto the console layer at the console
                        // scale. Its selection keys are set, and the whole MCD is copied to the
                        // cache that the installed-menu branch above restores from.
                        OpenMergeFile_SVG(args, MC_Constants.ConsoleLayerName, DcmMng.ConsoleScale, 128, 1, DcmMng.Product);
                        MCDMng.SetSelectionKeys(MC_Constants.ConsoleLayerName, ToolMng.SelectMng);
                        DgsMng.CopyMcdToCache(MCDMng);

                        UndoRedoManager.CommitAndUnlock(DrawingUnLock());

                    }
                }
            }

            // In fast-draw mode every tool key is cleared before the menu starts.
            if (App.FastDraw)
            {
                ToolMng.ClearAllToolKeys();
            }

            // PostOpenDocument may return a command. It is posted later, but only in the
            // cut/draw/trace branch near the end.
            string postOpen = DgsMng.PostOpenDocument(this);

            if (DgsMng.CurrentFileAction == "merge" && DgsMng.IsDrawActive)
            {
                Owner.SendCommand("<MergeDataFile>", DgsMng.CurrentMergeFilePath);
            }

            DcmMng.ClearExtentsStack();
            CommandResetTextScale(1000);

            // DGSZoom is stored in thousandths: a setting of 500 scales the view about its centre
            // by 0.5 after a 100% zoom.
            if (doZoomExtents)
            {
                CommandZoom(100, false);
                ScaleDrawArea(new ZoomAttributes(ZoomScaleType.ViewCenter, App.PgmSet.GetViewSettings.DGSZoom/1000f));
            }
            else if (IsDGSMeltaDexOnly)
            {
                DgsMng.ResetCircleCentreCodesAndClearMemory(this);
                ScaleDrawAreaToCurrentScreen();
            }
            else
            {
                ScaleDrawAreaToCurrentScreen();
            }

            // Imported SVG, symbol or image content is recentred on the mandrel target point,
            // which is made the work setup point first.
            if (buildSurfaces)
            {
                DgsMng.SetWorkSetupPoint(DcmMng.PanMng.MandrelTargetPoint);
                DrawingMng.DgsCentreAndResetLayers(this);       // Don't know how to do this in instrument only at the moment
            }

            if (DgsMng.IsCutDrawTrace())
            {
                DrawingMng.DgsJobCleanUpLayers(this, DgsMng.DGS, DgsMng.IsCutActive);
            }
             
            // History is cleared after the menu starts, so none of the opening steps can be undone
            // by the user.
            DgsMng.StartConsoleMenu(this);
            UndoRedoManager.ClearHistory();
            if (DgsMng.IsDrawActive)
            {
                DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseUse(this, true, true));                
            }
            else
            {
                SetDGSMouseTemporaryUse(false);
            }

            if (reDrawNow && DgsMng.IsCutDrawTrace())
            {
                CommandZoomExtentsDGS();
            }

            // A pending save-as is done once the menu is open. The suffix is cleared so a repeated
            // open does not save again.
            if (!string.IsNullOrEmpty(DgsMng.SaveAsSuffix))
            {
                SaveAsConsoleFile(DgsMng.SaveAsSuffix);
                DgsMng.SaveAsSuffix = null;     // just in case open gets called once more, before next save as.
            }

            // incase already shown as OdbDGS.OnOpen was too soon
            App.PgmSet.SetViewSetting("View.Grid",false);
            App.PgmSet.GridAlignCentre = false;

            // The freshly opened state is marked clean, so no save prompt follows from the open
            // itself.
            SetDirtyAlways(false);

            if (!reDrawNow)
            {
                if (DgsMng.IsCutActive)
                {
                    ZoomDGS(true);
                }
                else if (DgsMng.IsCutDrawTrace())
                {
                    ZoomDGS(false);                    
                }
            }

            // The button rectangle, extents stack and rotation are reset. For cut/draw/trace the
            // cutter is toggled, and the world rotation is reapplied when cut rotation is active.
            DcmMng.ClearLastConsoleButtonRectangle();
            DcmMng.ClearExtentsStack();
            DcmMng.ClearRotation();

            if (DgsMng.IsCutDrawTrace())
            {
                ToggleEvent("Cutter");
                if (DgsMng.IsCutRotationActive) { DcmMng.SetWorldRotation((float)App.CutRotationDegrees); }
            }

            // Rebuild scheduling depends on the path taken. The cached path suspends view refresh
            // and rebuilds after a delay of 20. Cut/draw/trace, when not cutting or in DRO mode,
            // queues a redraw, a rebuild at 150 and a redraw at 1000, with short sleeps between
            // posts. Other menus rebuild after 400.
            if (isOpenMenuItemInstalled)
            {
                DcmMng.PaintMng.SuspendViewRefresh = true;
                DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                PostCommandRebuildDelay(20);
            }
            else if (DgsMng.IsCutDrawTrace())
            {
                if (!DgsMng.IsCutActive || DgsMng.IsDROMode())
                {
                    PostCommandReDrawAllMouseMove();
                    System.Threading.Thread.Sleep(50);
                    DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                    PostCommandRebuildDelay(150);
                    System.Threading.Thread.Sleep(50);
                    PostCommandReDrawAll(1000);
                }

                if (postOpen != null) { PostCommand(postOpen, 500); }

            }
            else
            {
                DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                PostCommandRebuildDelay(400);
            }

            // Only the main menu checks the console date against the data-files setting.
            if (DgsMng.IsMainMenu)
            {
                App.PgmSet.CheckConsoleDate(App.PgmSet.GetGeneralSettings.DataFiles);
            }

            DcmMng.SetLastMouseUpOnOpenConsoleForm(DgsMng.IsMainMenu);

            // Bluetooth statistics are reset on every open.
            if (App.IsBluetooth)
            {
                DgsMng.Comms_ResetStats(this, true);
            }
            
            // The timer and full-screen commands go to the owner last. Autosave is resumed and the
            // collected log lines are written to the console manager.
            Owner.SendCommand("StartGPTimer");
            Owner.SendCommand("SetFullScreen");  

            App.PgmSet.PauseAutoSave = false;
            logl(" DGS Open End: " + DgsMng.CurrentMenu);
            App.PgmSet.ConsoleMng.WriteLines(DrawTools.App.AppManager.loglx_Dump());
        }
               
        /// <summary>
        /// In DGS mode text keeps a fixed screen size: scale = 1000 / (zoom / 100), so a 200% zoom
        /// gives 500 and a 50% zoom gives 2000. Outside DGS the user's TextScaleUp setting is
        /// returned instead.
        /// </summary>
        public double GetFixedTextScale()
        {
            if (IsDgs)
            {
                double zoom = (double)GetZoomPercent();
                return (1000d) / (zoom / 100.0);
            }
            else
            {
                return App.PgmSet.TextScaleUp;
            }
        }
        
        /// <summary>
        /// Without a loaded mcd the zoom is taken as 100%; otherwise it is measured against the job
        /// extents.
        /// </summary>
        public float GetZoomPercent() { return (mcd != null ? DcmMng.GetZoomPercent(MCDMng.JobExtents) : 100); }        

        public bool ZoomDGS()
        {
            return  ZoomDGS(false, false);
        }

        /// <summary>
        /// Returns true only in DGS mode. With resetZoom it restores the recently stored zoom
        /// level, falling back to the settings' current percentage when the stored level is zero.
        /// Without it, the current percentage is stored as the recent level. A restarted tool
        /// forces a rebuild. Rebuilds and redraws are skipped while a console open is in progress,
        /// because OpenConsoleFile queues its own.
        /// </summary>
        public bool ZoomDGS(bool resetZoom, bool redrawOrRebuildNow = false)
        {
            if (IsDgs)
            {
                if (resetZoom)
                {
                    float recentZoomLevel = DgsMng.GetRecentZoomLevel();
                    App.PgmSet.SetZoomPercentageIndex(SurveyMaths.iszero(recentZoomLevel) ? App.PgmSet.GetZoomPercentage() : recentZoomLevel);
                    CommandZoomToCurrentPercentage(false);
                }
                else
                {
                    DgsMng.SetRecentZoomLevel(App.PgmSet.SetZoomPercentageIndex(GetZoomPercent()));
                }

                if (DgsMng.ReStartTool(App.PgmSet, true))
                {
                    redrawOrRebuildNow = true;
                }

                ToggleEvent("Cutter");

                if (redrawOrRebuildNow && !IsDgsConsoleOpenInProgress)
                {
                    DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                    PostCommandRebuild();
                }
                return true;
            }
            else if (redrawOrRebuildNow && !IsDgsConsoleOpenInProgress)
            {
                ReDrawAll();
            }
            return false;
        }

        #endregion

        // Clear Event
        public void ClearEvent(object sender, EventArgs e)
        {
            // The job log is saved only when a file manager and an mcd exist and the mode is not
            // DGS or is drawing or tracing.
            if (FileMng != null && mcd != null  && (!IsDgs || DgsMng.IsDrawActive || DgsMng.IsTraceActive))
            {
                FileMng.SaveJobLogFile(mcd, JobLogMng, false, DcmMng.Product);
            }

            App.PgmSet.Reset(DcmMng.GetDGSZoom());

            if (!IsDgs)
            {
                // Outside DGS the image list is released as well, so images from an unstarted job
                // are not kept.
                App.Images.Items().Clear(true);                   // Released so unstarted jobs can be released
            }

            LayerMng.ClearAll();

            // Inside an active undo command, DGS destroys the MCD unless it is undo/redo-backed,
            // while other modes reset it, create a new one if needed, add the default layer and
            // zoom. Outside a command, an undo-backed MCD is destroyed inside its own "Clear" step
            // and the history is then wiped; otherwise the MCD is simply reset.
            if (UndoRedoManager.IsCommandActive)
            {
                if (IsDgs)
                {
                    File_MCD.MCD mcd = MCDMng.GetMcd();

                    // So the new file doesn't get added to or anything/whatever already there, raw gps data sancity check fixup scenario.
                    if (mcd != null && !mcd.IsUndoRedo)
                    {
                        MCDMng.DestroyMcd();        
                    }
                } 
                else 
                {
                    MCDMng.Reset();
                    if (MCDMng.GetMcd() == null)
                    {
                        CreateMcd(new SerializationEventArgs(true));
                    }
                    LayerMng.CreateDefaultLayer();
                    ZoomCurrentScreen(true);
                }
            }
            else
            {
                File_MCD.MCD mcd = MCDMng.GetMcd();
                if (mcd != null && mcd.IsUndoRedo)
                {
                    using (UndoRedoManager.Start("Clear"))
                    {
                        // So the new file doesn't get added to or any thing.
                        MCDMng.DestroyMcd();  
                        UndoRedoManager.Commit();
                    }
                    UndoRedoManager.ClearHistory();
                }
                else 
                { 
                    MCDMng.Reset();
                }
            }
            // The remaining view and log state is reset, and pen thickness is recomputed for the
            // paper scale in the current mode.
            NetRectangle = new Rectangle();

            GuideMng.ClearPostbackGuideEntities(true);
            JobLogMng.Clear();
            LayerMng.SetPenThickness(DcmMng.PaperScale, true, IsDgs);
        }

        // Save Events,
        public void BackupEvent(object sender, SerializationEventArgs e)
        {
            // With backups enabled, a successful save backs up the file, honouring the DXF
            // setting, and a failed one restores the previous copy.
            if (App.PgmSet.GetGeneralSettings.SaveBackup)
            {
                if (!e.Error)
                {
                    Utility.BackupFile(e.FileName, JobLogMng, this.App.SaveJobAsDXF);
                }
                else
                {
                    Utility.RestoreFile(e.FileName, JobLogMng);
                }
            }
        }

        /// <summary>
        /// Export saves are dispatched on the lower-case extension string. Text-style formats go
        /// through CommandExport, DXF runs the Export_DXF tool with the plot file name set, and SVG
        /// writes to a newly created stream. Any other extension is exported as an image, except in
        /// DGS. Normal saves pick TRI, DXF or SVG by file type, or fall back to MCD. The MCD save
        /// also replaces the previous document with the new one in the startup list, both
        /// lower-cased, before the MRU list is refreshed.
        /// </summary>
        public void SaveEvent(SerializationEventArgs e, string lastdoc, string extString)
        {
            if (e.CurrentSaveType == SaveType.Export)      // Export Document
            {
                switch (extString)
                {
                    case "lin": case "sym": case "ttl": case "csv": case "xml":
                        CleanUpTools = false;
                        ToolCancel(DrawToolType.FileOperations);
                        CommandExport(extString, e.FileName);
                        break;

                    case "dxf":
                        CleanUpTools = false;
                        ToolCancel(DrawToolType.FileOperations);
                        ToolStart((int)DrawControlMenus.MenuIndex.Export_DXF);
                        PrintMng.currentPlotFileNameOnly = e.FileName;
                        ToolGetActive().ToggleSwitch(this, "Export.DXF");
                        break;

                    case "as5":
                        CommandExportAS5(extString, e.FileName);
                        break;

                    case "svg":
                        using (Stream strm = DocManagerBase.GetCreateWriteFileStream(e.FileName)) 
                        { 
                            e.SerializationStream = strm;
                            SaveFile_SVG(e);
                        }
                        break;

                    default:
                        if (!IsDgs) { CommandExportImage(extString, e.FileName); }
                        break;
                }
            }
            else if (e.IsFileOfType(FileExtensionType.TRI))
            {
                SaveFile_TRI(e);
            }
            else if (e.IsFileOfType(FileExtensionType.DXF))
            {
                SaveFile_DXF(e);
            }
            else if (e.IsFileOfType(FileExtensionType.SVG))
            {
                SaveFile_SVG(e);
                PostMng.PostCommand("Save.MRU");
            }
            else
            {
                SaveFile_MCD(e);
                CurrentSettingsStartup currust = new CurrentSettingsStartup();
                currust.StartControl_Remove((lastdoc.ToLower()));
                currust.StartControl_Add(e.FileName.ToLower());
                currust.Final();
                PostMng.PostCommand("Save.MRU");
            }
        }

        #region Open Files
        
        /// <summary>
        /// Rebuilds display entities from the current mcd, which must not be null. The current
        /// layer name is read before the layers are cleared and restored afterwards, and then set
        /// again from mcd.currentlayer once the extents and next point number are updated.
        /// </summary>
        public void CommandErrorCheck()
        {
            MCDMng.SetMCD(mcd);
            LayerMng.ClearAll();

            CurrentLayerString = MCDMng.GetCurrentLayer();
            mcd.highpoint = ReBuildDisplayEntities(mcd.highpoint, DocMng.FileName, true, true, true); // Restrick deleted points.           
            MCDMng.SetNextPointNo();

            TheLayers.SetCurrentLayer(CurrentLayerString);
            CommandRebuildSurfaceDisplayEntities();

            MCDMng.JobExtents.Transfer_M_S();
            MCDMng.SetNextPointNo();
            CurrentLayerString = mcd.currentlayer;
            TheLayers.SetCurrentLayer(CurrentLayerString);
        }

        /// <summary>
        /// Does nothing without an mcd. The triangles are read into the existing mcd, and the error
        /// flag is cleared when the surface manager holds edge vertices, whatever the read
        /// returned.
        /// </summary>
        public void OpenFile_TRI(SerializationEventArgs e)
        {
            if (mcd == null)
            {
                return;
            }

            mcd.Open(e);
            e.ErrorCode = mcd.ReadAllTriangles();
            long sea_pos = mcd.sea.pos;
            long mem_pos = mcd.mem.Position;

            if (mcd.IsSurfaceManagerValid && mcd.SurfaceMng.EdgeVertexCount() > 0)
            {
                e.Error = false;
            }

            MCDMng.GetJobSurfacesReadOnly();

            string erasebreak = "false";
            double erasedistance = 0.0;

            // The triangle manager rebuilds the job surface from scratch: existing triangles are
            // cleared, the vertex list is logged, breaklines and contours are built, and Final
            // completes the build.
            TriMng triMng = new TriMng(this, 1.0, 5.0, true, true);
            MCDMng.ClearTriangles();

            string vertices = CreateTrianglePointList();
            if (!string.IsNullOrEmpty(vertices)) { JobLogMng.WriteLine(vertices); }
            
            int activeBreaklines = 0;
            triMng.BuildBreakLinesJob(ref activeBreaklines);
            triMng.BuildContours();

            if (triMng.Pathway(true) && erasebreak == "Y" && !SurveyMaths.iszero(erasedistance))
            {
                triMng.DeleteLongEdgeTriangles(erasedistance);
            }

            triMng.Final();

            if (!e.Error) { CommandRebuildSurfaceDisplayEntities(); }
            LayerMng.UnSelectAll();

            // The count of active breaklines from BuildBreakLinesJob is reported to both the log
            // and the status line with the resource text. The layers are then marked clean.
            if (activeBreaklines > 0)
            {
                string message = String.Format(PDN_Resources.GetString("mc.Error.Breaklines.Text"), activeBreaklines);
                JobLogMng.WriteLine(message);
                StatusMessage(null, message, true);
            }
            LayerMng.SetDirty(false);
        }

        #endregion

        #region Open files        
        /// <summary>
        /// Reads the DXF into a separate MCD. A header error logs the file name, the stream
        /// position and the last message, then redraws. Otherwise unique layers and entities are
        /// merged in one "Merge" undo step, numbering points from the settings' next number, and
        /// surfaces are rebuilt when the file uses them. Returns the last error code set on e.
        /// </summary>
        public int OpenMergeFile_DXF(SerializationEventArgs e)
        {
            File_MCD.MCD mcd = new File_MCD.MCD(e, this.App.PgmSet, true);
            e.ErrorCode = mcd.GetDXFHead();
            if (mcd.FileError(e))
            {
                JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos);
                JobLogMng.WriteLine(mcd.LastErrorMessage);
                ReDrawAll();
                this.App.Show(" Merge Input Job failed to open");
            }
            else
            {
                mcd.NewPointLists();
                mcd.SetNextPointNo(this.App.PgmSet.NextPointNumber);
                using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
                {
                    e.ErrorCode = mcd.LoadUniqueLayersAndEntities(MC_Constants.DefaultDXFMergeCode);
                    if (this.App.PgmSet.GetGeneralSettings.DXFCodeIsLayer)
                    {
                        mcd.SetPointCodesToLayerName();
                    }
                    OpenMergeFile(e, mcd, "DXF");

                    if (mcd.IsSurfaceListInUse)
                    {
                        CommandRebuildSurfaces(mcd);
                        CommandRebuildSurfaceDisplayEntities();
                    }
                    mcd.ClearTemporaryLists();
                    UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }
            }
            return e.ErrorCode;
        }

        public int OpenMergeFile_Ascii(SerializationEventArgs e)
         {
            int current = 0, res = 0;
            AsciiManager asciiManager = new AsciiManager(this.App.PgmSet,"ascii");
            bool cancelled = false;
            bool skipImport = false;
            UnitManager asciiUnits = null;

            // On Open, the undo lock held by the caller is committed before the modal form runs.
            // It is started again at the end of this method.
            if (e.CurrentSaveType == SaveType.Open && UndoRedoManager.IsCommandActive)
            {
                UndoRedoManager.CommitAndUnlock(DrawingUnLock());
            }

            // using statement removed, as it would read it back in afterwards, but it is already there with the current data set, so there is an issue
            // all changes to mcd will be adding to mcd after open from the ascii conversion, so there should be nothing wrong in this, and return back of point numbers to part of same.
            File_MCD.MCD asciiMcd = new File_MCD.MCD(e, this.App.PgmSet, false);

            // The import form repeats until a file is processed. An empty postback means the user
            // cancelled. "Apply" re-posts File.Open or File.Merge and skips the import. A failed
            // or throwing ProcessFile shows the form again.
            while (true)
            {
                SetPostBackData(e.FileName);
                // Open DataForm
                ToolStartModalToolWithForm("AsciiOpen", (int)DrawControlMenus.MenuIndex.Open_Ascii_CF);

                if (PostBackMng.Count() == 0)
                {
                    cancelled = true;
                    skipImport = true;
                    break;
                }

                // Are we applying changes and opening window again?
                if (PostBackMng.ContainsData("Apply")) { PostCommand(e.CurrentSaveType == SaveType.Open ? "File.Open" : "File.Merge"); skipImport = true; break; }

                if (PostBackMng.Count() > 0)
                {
                    e.ReadOnly = true;
                    SetCursor();
                    Platform.Execute(Task.WaitCursorRequired);   // if length/time from io is long it fakes the cursor, this is a stopgap solution, to show hourclass not x.
                    asciiUnits = new UnitManager();
                    asciiManager.SetProcessingParameters(PostBackMng.GetAll());
                    asciiManager.SetUnits(asciiUnits);
                    PostBackMng.Clear();
                    bool result = false;
                    try { result = asciiManager.ProcessFile(e.FileName); }
                    catch (System.Exception ex) { this.App.ShowAndLog(ex.Message + " ASCII: ProcessFile: " + e.FileName); }
                    if (result) { break; }
                }
            }

            if (!skipImport)
            {
                // This lock is not in a using block. It is ended by either CancelAndUnlock or
                // CommitAndUnlock below.
                UndoRedoManager.StartAndLock(DrawingLock(), "Open"); // Could be after an Ascii conversion, or regular merge after cancelled Ascii conversion

                long currentLayerID = ActiveLayerID();

                #region In build point manager
                // Duplicates are allowed and tagged as ASCII data on the active layer. Loading
                // numbers the points from the next available point number, and the settings' first
                // point number is updated to match.
                PointEditorTool pointMng = new PointEditorTool(this);
                PointDuplicates duplicates = new PointDuplicates();
                duplicates.CurrentLayerid = currentLayerID;
                duplicates.SourceOfData = NewPointDataSource.Ascii;
                duplicates.AllowDuplicates = true;

                duplicates.LoadFromAscii(asciiManager, mcd.GetNextAvailablePointNo());
                App.PgmSet.SetFirstPointNumber(duplicates.GetStartPointNo(mcd.GetNextAvailablePointNo(true)));

                InstrumentSetup ist = new InstrumentSetup();
                ArrayList dataList = asciiMcd.GetAsciiData(asciiUnits, asciiManager);
                if (duplicates.ResultsPointSelection) { pointMng.StorePointDetails = true; }

                // Each observation is created again for as long as DuplicatePointProcess asks for
                // a retry. A cancel there stops the loop, and current counts only the observations
                // completed.
                foreach (Observation obs in dataList)
                {
                    do
                    {
                        pointMng.CreateNewPoint(this, ist, obs, duplicates);
                    }
                    while (pointMng.DuplicatePointProcess(this, ist, obs, duplicates, ref cancelled));

                    if (cancelled) break;

                    current++;
                }

                // A cancel rolls back every point added in this undo step and zeroes the count
                // that the results report would show.
                if (cancelled)          // Abort
                {
                    UndoRedoManager.CancelAndUnlock(DrawingUnLock());
                    current = 0;                
                }
                else                    // Complete
                {
                    if (duplicates.CodeToString)
                    {
                        pointMng.CreateStrings(this, duplicates);
                    }

                    pointMng.CreatePointSelection(this, duplicates);
                    UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }

                #endregion

                SetCursor();
                asciiMcd.ClearTemporaryLists();
                LayerMng.SetCurrentLayer(currentLayerID);
                CommandRebuildNow();

                CommandZoomExtents(false, "View.All", 90, false); // Cancel command to prevent scaling

                // After a completed import the results are shown or logged with the point count, a
                // coordinate report is queued when requested, and the active tool is cancelled and
                // the standard tools reset.
                if (!cancelled)
                {
                    if (duplicates.ResultsView || duplicates.ResultsLog)
                    {
                        MergeResults(e.FileName, current.ToString(), null, null, duplicates.ResultsView, duplicates.ResultsLog);
                    }

                    if (duplicates.ResultsReport)
                    {
                        PostCommand("File.PrintCoords", true);
                    }

                    ToolCancel(); // Sometimes stuck in point digitise, eg "Ascii Open", and that stops you from then clicking other buttons.
                    ToolResetAllStdTools("Messages");
                    
                    ViewRefresh();
                }
            }

            // A cancelled Open also issues File.New, so the drawing does not stay half-opened.
            if (cancelled)
            {
                e.Cancelled = true;

                ToolCancel();      // setet to add strings become blank.

                if (e.CurrentSaveType == SaveType.Open)
                {
                    SendCommandMessage("File.New");
                }
            }
            else
            {
                LayerMng.SetDirty(true);
            }

            // correct settings were needed when exporting back to the MCD so they are not in ascii data file.
            if (e.CurrentSaveType == SaveType.Open)
            {
                UndoRedoManager.StartAndLock(DrawingLock(), "Open");
            }

            return res;
         }

        /// <summary>
        /// Uses the caller's undo command when one is active; otherwise the image is added inside
        /// its own "Merge" step.
        /// </summary>
        public bool OpenMergeFile_Image(SerializationEventArgs e, string layerName)
        {
            bool mergeImage = true;
            if (UndoRedoManager.IsCommandActive)
            {
                mergeImage = OpenMergeFile_ImageWorker(e, layerName);
            }
            else
            {
                using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
                {
                    mergeImage = OpenMergeFile_ImageWorker(e, layerName);
                    UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }
            }
            return mergeImage;
        }


        /// <summary>
        /// The image is inserted at the screen centre in world coordinates, or at the job's minimum
        /// east/north in the Valronia mode. It is then scaled so its width matches the job width: a
        /// job 100 wide and an image 50 wide give a zoom of 2, so the image moves by -50 east and
        /// by its full height north. Returns true only when the text detail is set and the image is
        /// added to the layer; an image that cannot be loaded is hidden.
        /// </summary>
        public bool OpenMergeFile_ImageWorker(SerializationEventArgs e, string layerName)
        {
            bool mergeImage = false;
            PointD center = DcmMng.ScreenToWorldD(DcmMng.GetScreenCentrePoint());
            MCheader jobRect = MCDMng.JobExtents;
            if (App.IsDGSValronia) { center.Copy(jobRect.mine, jobRect.minn); } // Import Image at mandrel.(0,0)
            LayerMng.SetCurrentLayer(layerName);
            DrawImage image = new DrawImage(this, center.X, center.Y);
            image.AddObjectToDrawing();
            image.Front = false;
            image.Selected = false;
            App.PgmSet.GetViewSettings.DrawImages = true;
            string filename = e.FileName;
            // The file is loaded from its name, so the serialization stream is closed first.
            e.SerializationStream.Close();
            
            image.ClearImages(App.Images.Items());

            if (!image.SetPrimaryImage(App.Images.Items(), filename, DocMng != null ? DocMng.FileName : ""))
            {
                image.Visible = false;
            }
            else
            {
                image.ResizeImage(true);
                image.TextType = image.TextType | MC_Constants.TextImageAttributeEnum.FitDataFrame;
                
                double north = image.Height / 2;
                double east = image.Width / 2;
                double zoom = jobRect.Width() / image.Width;

                image.Move(-east * zoom, north * zoom);
                image.SetRectangle(image.InsertEast, image.InsertNorth, image.Width * zoom, image.Height * zoom);

                if (image.SetTextDetail()) { image.AddObjectToMCLayer(); mergeImage = true; }


            }
            
            if (App.IsDGSValronia)
            {
                PostCommand("Menu.400.433", 500);
            }

            return mergeImage;
        }

        /// <summary>
        /// The SVG is parsed at the screen's pixels per inch into a temporary MCD whose IDs
        /// continue from the drawing's next IDs. An undo-enabled Open with no active command gets
        /// its own "Merge" step and clears the temporary data. Otherwise the merge joins whatever
        /// undo step is running.
        /// </summary>
        public int OpenMergeFile_SVG(SerializationEventArgs e, string layerName, PointD scale, int layerType, int colour, string product)
        {
            int res = 0;

            using (SvgManager svgMng = new SvgManager(Owner, this.App.PgmSet, scale, product))
            {
                if (svgMng != null)
                {
                    svgMng.OpenSvg(e, (float)DcmMng.pixelsPerInchX, (float)DcmMng.pixelsPerInchY);
                }
                using (File_MCD.MCD mcd = new File_MCD.MCD(e, this.App.PgmSet, false))
                {
                    if (this.mcd != null) { mcd.ResetIDs(this.mcd.NextId(), this.mcd.NextLayerId()); }
                    
                    svgMng.CreateMcdEntities(mcd, layerName, layerType, colour, this.App.Routing.RolesItems, this.App.Routing.AliasItems, string.IsNullOrEmpty(product));

                    if (e.IsUndoRedo && e.CurrentSaveType == SaveType.Open && !UndoRedoManager.IsCommandActive)
                    {
                        using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
                        {
                            OpenMergeFile(e, mcd, "SVG");
                            mcd.FinalAndClear(); // Used for surfaces and undo merge type
                            UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                        }
                    }
                    else
                    { 
                        OpenMergeFile(e, mcd, "SVG");
                    }
                    
                }
            }
            
            return res;
        }

        /// <summary>
        /// The LandXML data is loaded into a temporary MCD. On Open the caller's undo lock is
        /// committed first. DGS merges directly when items exist and the units are valid, while
        /// other modes first show the import form, which handles cancel and "Apply" the same way as
        /// the ASCII import.
        /// </summary>
        public void OpenMergeFile_LandXML(SerializationEventArgs e)
        {
            LandXMLManager xmlMng = new LandXMLManager(this.App.PgmSet);
            LandXML xml  = null;
            if (xmlMng != null)
            {
                xml = xmlMng.OpenLandXML(e.FileName);
            }
            using (File_MCD.MCD mcd = new File_MCD.MCD(e, this.App.PgmSet, false))
            {
                xmlMng.SetMcd(mcd);
                mcd.SetLXData(xml);

                if (e.CurrentSaveType == SaveType.Open && UndoRedoManager.IsCommandActive)
                {
                    UndoRedoManager.CommitAndUnlock(DrawingUnLock());  // Remove the hold off mcd.Add* ClearEvent(); which is called after the post
                }

                UnitManager units = xml.GetUnitManager();

                SetPostBackData(e.FileName);

                if (IsDgs)
                {
                    if (mcd.lxData.Items != null && units.ValidUnits)
                    {
                        OpenMergeFile_LandXMLWorker(e, xmlMng, xml, mcd);       // Was skipping with undo redo IsCommandActive                                
                    }
                }
                else
                {
                    // Open DataForm
                    ToolStartModalToolWithForm("LandXMLOpen", (int)DrawControlMenus.MenuIndex.Open_LandXML);
                    if (PostBackMng.Count() == 0) { e.Cancelled = true; ToolCancel(); }
                    if (PostBackMng.ContainsData("Apply")) { PostCommand(e.CurrentSaveType == SaveType.Open ? "File.Open" : "File.Merge"); }
                    else if (PostBackMng.Count() > 0 && mcd.lxData.Items != null && units.ValidUnits)
                    {
                        OpenMergeFile_LandXMLWorker(e, xmlMng, xml, mcd);       // Was skipping with undo redo IsCommandActive
                    }
                }
            }

            // Re open the undoredo manager for this part manager if in a command.
            if (e.CurrentSaveType == SaveType.Open)
            {
                // The undo lock committed above is reopened for Open, so the caller can still
                // commit or cancel it.
                UndoRedoManager.StartAndLock(DrawingLock(), "OpenXML");  // Could be after an Ascii conversion, or regular merge after cancelled Ascii conversion
            }
        }
    #endregion
}
}
