/*
 * Saves and reopens the console job file and handles the file events around it. SaveConsoleFile
 * writes the job to the last data file path as DXF or MCD, and can take a backup first and restore
 * it if the write fails. OpenConsoleFile may first restart communications, post the menu layout
 * and return early. Otherwise it fills the drawing from the cache or from the last data file,
 * merges the console menu graphics into the console layer, and posts delayed rebuilds. The members
 * share the drawing data (mcd, MCDMng) and the console and DGS managers, and a successful save or
 * open clears the dirty flag.
 */
using DrawTools.App;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using File_MCD;
using Base;
using CommonSettings;
using CommonSettings.Files;

namespace DrawTools
{
    public partial class DrawAreaControl : IDisposable
    {
        /// <summary>
        /// Plain save: it is not forced, so nothing is written while a cut is active, and it ends
        /// the current command first.
        /// </summary>
        public bool SaveConsoleFile()
        {
            return SaveConsoleFile(false, true);
        }
        /// <summary>
        /// Returns false only when the write throws. It returns true when the file is written, when
        /// a new data file is empty, and when the write conditions below are not met; in that last
        /// case the dirty flag is still cleared.
        /// </summary>
        public bool SaveConsoleFile(bool force, bool endCommand)
        {
            log("SaveFilePath-LastFilePath: " + DgsMng.GetLastDataFilePath());
            log("SaveConsoleFile NOW: " + DocMng.GetValidFullFileName());
            bool saveBackup = false;

            // The "end.move" event is toggled only when ending a command, and before the
            // empty-file test and any write.
            if (endCommand) DgsMng.ToggleEvent("end.move");

            // A new data file that is in use gets its path and job name fixed only once it has
            // content. An empty one returns true at once, so nothing is written and the dirty flag
            // and save time stay as they were.
            if (DgsMng.DGS.IsNewDataFile && DgsMng.IsDataFileInUse)
            {
                if (!IsCurrentDataFileEmpty())
                {
                    DgsMng.SetLastDataFilePath(DocMng.GetValidFullFileName(), true);
                    App.SaveJobName();
                }
                else
                {
                    return true;
                }
            }

            if (endCommand) DgsMng.EndNewMenu(this);

            // The write needs the data file in use, a cut, draw or trace state, and no active cut.
            // force lifts only the active-cut condition.
            if (DgsMng.IsDataFileInUse && DgsMng.IsCutDrawTrace() && (!DgsMng.IsCutActive || force))
            {
                bool exists = false;
                string filename = DgsMng.GetLastDataFilePathValidPathOnly(ref exists);

                App.PgmSet.ConsoleMng.WriteLine(" SaveConsoleFile: " + filename);

                // The format is read once, so the extension fix, the backup and the writer all use
                // the same choice.
                bool saveDXF = App.SaveJobAsDXF;

                try
                {
                    // This extension is taken before any replacement, and the backup test below
                    // checks it rather than the replaced one.
                    string ext = Path.GetExtension(filename);

                    // An extension that drawing saves do not accept is replaced by .dxf or .mcd
                    // according to the DXF setting; the directory part of the path is kept.
                    if (!CSconstants.IsExtensionDrawingSave(ext))
                    {
                        filename = Path.ChangeExtension(filename, saveDXF ? ".dxf" : ".mcd");
                    }

                    // Empty polyline layers are removed before writing, and only when ending a
                    // command.
                    if (endCommand) MCDMng.DeleteEmptyPolylineLayers(LayerMng);

                    // A backup is taken only at the end of a command, with the backup setting on,
                    // and when the file being saved is not itself a backup type. saveBackup tells
                    // the error path that there is a backup to restore.
                    if (endCommand && App.PgmSet.GetGeneralSettings.SaveBackup && !CStools.IsExtensionTypeBackup(ext))
                    {
                        Utility.BackupExistingDataFile(filename, saveDXF);
                        saveBackup = true;
                    }

                    // The wait comes before the output stream is opened, so the file is not
                    // created while a drawing or build lock is held.
                    AppManager.WaitIfDrawingOrBuildLocked();

                    using (Stream s = DocManagerBase.GetCreateWriteFileStream(filename))
                    {
                        SerializationEventArgs px = new SerializationEventArgs(new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(), s, filename, false);

                        if (saveDXF)
                        {
                            SaveFile_DXF(px);
                        }
                        else
                        {
                            SaveFile_MCD(px);
                        }
                        // The stream is closed explicitly after the chosen writer finishes; the
                        // using block disposes it again afterwards.
                        px.SerializationStream.Close();
                    }
                }
                catch (System.Exception p)
                {
                    // The error goes to a balloon on Android and to a message box elsewhere, and
                    // is then passed on to the program's exception handler.
                    if (Platform.IsAndroid)
                    {
                        ShowBalloon("Error: " + filename + " " + p.Message);
                    }
                    else
                    {
                        Base.MessageBox.Show("Error: " + filename + " " + p.Message);
                    }
                    ProgramException.UnhandledException(p, true);

                    // A restore is tried only when this call took a backup. The message tells the
                    // user whether the file came back or must be opened from the backups.
                    if (saveBackup)
                    {
                        string sx = "";
                        if (Utility.RestoreBackupAfterError(filename, saveDXF))
                        {
                            sx = "File Restored";
                        }
                        else
                        {
                            sx = "File WAS NOT Restored. Please open from backups.";
                        }
                        if (Platform.IsAndroid)
                        {
                            ShowBalloon(sx);
                        }
                        else
                        {
                            Base.MessageBox.Show(sx);
                        }
                    }
                    // After a failure the job is marked dirty when ending a command, and a plain
                    // save keeps its dirty flag, so the unsaved state is not lost.
                    if (endCommand) SetDirtyAlways(true);
                    // Returning here skips clearing the dirty flag and updating the last save
                    // time.
                    return false;
                }
            }

            // Reached after a successful write, and also when the write conditions were not met.
            SetDirtyAlways(false);
            App.LastSaveDateTime = System.DateTime.Now;
            return true;
        }

        /// <summary>
        /// The job is shifted by the negated vector, while the readout takes the vector as given.
        /// For example, a vector of (5, -2) moves the job by (-5, 2). The screen is panned by the
        /// vector and rescaled only in draw mode with the mouse in use.
        /// </summary>
        public void MoveJobForSetup(JaltaRa.PointD vector)
        {
            DgsMng.MoveJobForSetup(this, vector.X * -1, vector.Y * -1);
            DgsMng.SetReadoutQDXYZ(vector);

            if (DgsMng.IsDrawActive && DgsMng.IsDrawMouseInUse)
            {
                mcd.MChead.PanShiftScreenbyVector(vector.X, vector.Y);
                ScaleDrawArea(new ZoomAttributes());
            }
        }

        public void RejectLayer(string[] layers)
        {
            // The rejected layer names are applied both to the drawing data and to the layer
            // manager.
            MCDMng.RejectLayer(layers);
            LayerMng.RejectLayer(layers);
        }

        public void ResetComms(bool force)
        {
            DgsMng.Comms_ResetStats(this, force);
        }

        public void ResetAfterConsoleSelection()
        {
            // The panning flags and the cut pan mode are reset only when both managers exist and a
            // cut is active; otherwise nothing changes.
            if (DcmMng != null && DgsMng != null)
            {
                if (DgsMng.IsCutActive)
                {
                    DcmMng.PanMng.PanningInProgressMouseorCutter = false;
                    DcmMng.PanMng.PanningDGSCutInProgress = false;
                    DgsMng.ResetCutPanMode();
                }
            }
        }

        public bool IsConsoleRebuildRequired()
        {
            // A rebuild is needed only when the console is available, CbmMng exists and it asks
            // for a rebuild after a click.
            return IsConsoleAvailable && (CbmMng != null && CbmMng.RebuildAfterClick);
        }

        public void RedisplayAfterConsoleSelection(string menuLayout, bool reverse, bool keepSelections)
        {
            // Nothing is redisplayed unless a rebuild is required. When one is done, the mouse is
            // marked for refresh afterwards.
            if (IsConsoleRebuildRequired())
            {
                DgsMng.RedisplayAfterConsoleSelection(this, menuLayout, reverse);
                MouseRefreshRequired = true;
            }
        }

        public bool OpenConsoleCommsErrorCheck(bool forceNow)
        {
            // The blue USB-lost layout is the default layout passed to the ref overload.
            string menuLayout = DGSManagerBase.Menu_DAQ_Lost_USB_Only_Blue;
            // Forcing skips every state test below and goes straight to the ref overload.
            if (forceNow)
            {
                return OpenConsoleCommsErrorCheck(ref menuLayout, forceNow);
            }

            // Without force, the check runs only when a comms error is active and not yet shown.
            // The drawing must also be comms-sensitive or have a status error, and one of the
            // three error sources must be set.
            if (App.IsCommsErrorActive && !App.Comms.IsErrorShown)
            {
                if (DgsMng.IsCommsSensitive || App.Comms.IsStatusError)
                {
                    if (App.PgmSet.GetToolSettings.IsCommsError() || DgsMng.IsCommsReadError || App.Comms.IsStatusError)
                    {
                        return OpenConsoleCommsErrorCheck(ref menuLayout, true);
                    }
                }
            }
            return false;
        }

        public bool OpenConsoleCommsErrorCheck(ref string menuLayout, bool forceNow)
        {
            // Outside the DGSMeltaDexOnly case, or with comms inactive, it returns false and does
            // nothing.
            if (!App.IsDGSMeltaDexOnly || !App.IsCommsActive)
            {
                return false;
            }

            bool error = false;
            int j = 0;
            // Polls up to 20 times, pumping events for 200 between polls, which is about 4 seconds
            // in all.
            for (; !App.Comms.IsCommsDataAvailable && j < 20; j++)
            {
                Platform.DoEvents(200);
            }
            // j passes 19 only when the loop ran out without comms data arriving. The result is
            // then false with no error action taken.
            if (j > 19)
            {
                return false;
            }

            // A forced check without a status error records the comms error in the tool settings,
            // posts the layout as a command, marks the error shown and returns true.
            if (forceNow && !App.Comms.IsStatusError)
            {
                App.PgmSet.GetToolSettings.SetCommsError();

                PostCommand(menuLayout, true);

                App.Comms.SetErrorShown();
                return true;
            }

            // error becomes true whenever either condition holds, even if neither branch below
            // shows anything.
            if (App.IsCommsErrorActive || App.Comms.IsStatusError)
            {
                error = true;
                if (App.Comms.IsStatusError)
                {
                    // A status error acts only the first time, when neither shown flag is set. It
                    // always sets the 902 error, and on Android it also posts the orange layout
                    // after 1000 and shows a balloon.
                    if (!App.Comms.IsErrorShown && !App.Comms.IsErrorShown902)
                    {
                        App.Comms.Set902ErrorNow();
                        if (Platform.IsAndroid)
                        {
                            menuLayout = DGSManagerBase.Menu_DAQ_Lost_Status_Orange;

                            PostCommand(menuLayout, 1000);

                            ShowBalloon("DGS.Comms.Check");
                        }
                    }
                }
                else
                {
                    // A non-status error is handled only while the layout is still the blue
                    // default and only on Android. It marks the error shown, sets the LED, toggles
                    // "Close.Event" and clears the comms error in the tool settings.
                    if (menuLayout == DGSManagerBase.Menu_DAQ_Lost_USB_Only_Blue && Platform.IsAndroid)
                    {
                        App.Comms.SetErrorShown();
                        SetLedErrorShown(true);

                        DgsMng.ToggleSwitch(this, "Close.Event");

                        App.PgmSet.GetToolSettings.ClearCommsError();
                    }
                }
            }
            return error;
        }

        public bool OpenConsoleFileInitial(string menuLayout, bool stopFlash)
        {
            // When setting the menu defaults fails, the owner is asked to display its message, and
            // the failure is returned.
            bool b = DgsMng.SetConsoleMenuDefaultsBeforeNewJob(this, menuLayout);
            if (!b)
            {
                Owner.SendCommand("MessageDisplayNow");
            }
            return b;
        }

        public void OpenConsoleFile(string menuLayout)
        {
            double newDataFilter;

            // The comms steps run before any loading; both retry branches post the layout and
            // return, so the rest of the open does not run in this call.
            if (this.App.IsUsingComms)
            {
                if ((this.App.IsDGSMeltaDexOnly && this.App.Comms.IsOpenRetryAllowed))
                {
                    // When comms may be retried but the owner reports them not open, comms are
                    // started, the layout is posted with a 200 delay and the retry is recorded.
                    if (this.App.Comms.IsOpenRetryAllowed && !Owner.IsValid("CommsOpen"))
                    {
                        Owner.SendCommand("StartComms");
                        System.Threading.Thread.Sleep(200);

                        PostCommand(menuLayout, 200);

                        App.Comms.RetryOpenNow();
                        return;
                    }

                    // The data filter comes from the communication's data version. Bluetooth and
                    // other links use different start calls, and then the same post, return and
                    // retry record follow.
                    if (DgsMng.DgsUSBMng.StartNow && !App.IsDGSValronia)
                    {
                        newDataFilter = CStools.ToDouble(DcmMng.Comm.dataVersion);

                        if (App.IsBluetooth)
                        {
                            DgsMng.Comms_StartCommunicationBT(this, newDataFilter);
                        }
                        else
                        {
                            DgsMng.Comms_StartCommunication(this, DcmMng.Comm.GetProperties(), newDataFilter);
                        }

                        System.Threading.Thread.Sleep(200);
                        PostCommand(menuLayout, 200);
                        App.Comms.RetryOpenNow();
                        return;
                    }
                }

                // The orange status layout zeroes the mandrel reference point, sets the comms
                // status, marks the error shown and pumps events for 2000 before the open
                // continues.
                if (menuLayout == DGSManagerBase.Menu_DAQ_Lost_Status_Orange)
                {
                    SetMandrelRefPointZero("", true, true, true, AppManager.IsZeroAllAllowed);

                    DgsMng.Comms_Status_Set(this);

                    App.Comms.SetErrorShown();
                    Platform.DoEvents(2000);
                }
            }

            // cntr counts opens for the log line only.
            cntr++;
            logo(" Open Start: ", cntr);

            // setdefaults picks the default zoom over fitting the screen. postZoom requests a zoom
            // to extents later. resetCommScreen re-centres on the mandrel target point.
            bool setdefaults = true;
            bool postZoom = true;
            bool resetCommScreen = false;

            // menuLayout may be changed by reference. A true result means the drawing is taken
            // from the cache instead of being loaded again.
            bool resetImage = DgsMng.SetConsoleMenuAndDefaultsBeforeOpen(ref menuLayout, DcmMng);
            DcmMng.SetSleeping(false);
            if (resetImage)
            {
                // A drawing is created first if none exists, so the cached content has something
                // to be copied into.
                if (MCDMng.GetMcd() == null) CreateMcd(new SerializationEventArgs(false));

                DgsMng.GetMcdFromCache(MCDMng);

                MCDMng.SetSelectionKeys(MC_Constants.ConsoleLayerName, ToolMng.SelectMng);
            }
            else
            {
                // Full reload path. SaveJobWithImage is cleared here and is set again only by a
                // Valronia or image load.
                App.SaveJobWithImage = false;
                MCDMng.Dump(DgsMng.IsCutActive, DgsMng.CurrentMenu, MC_Constants.ConsoleLayerName);

                // The XML menu file is picked by product and menu command and read from this
                // assembly's embedded resources.
                Stream f = ControlManagerConsole.Config.GetEmbeddedFile(Utility.GetXMLMenuFileNames(DcmMng.Product, DgsMng.GetMenuCommand()),
                                                                        Assembly.GetExecutingAssembly().GetName().Name);
                using (f)
                {
                    // All loading runs inside one locked undo/redo transaction that is committed
                    // at the end. The history is cleared later in the open, so the load itself
                    // cannot be undone.
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Start"))
                    {
                        bool openok = false;

                        // result wraps the menu stream. It is merged into the console layer after
                        // the data file has been loaded.
                        SerializationEventArgs result = new SerializationEventArgs(null, f, DgsMng.GetMenuCommand(), DgsMng.IsUndoRedoActive);

                        if (DgsMng.UseTemplateOnOpen)
                        {
                            LayerMng.SetSpecialDGSLayersFromCodes(this);
                        }

                        string fileToLoad = DgsMng.GetLastDataFilePath(true);
                        // With no last data file path, no file is read and only the file extension
                        // is set from the DXF setting.
                        if (!string.IsNullOrEmpty(fileToLoad))
                        {
                            using (Stream fd = DocManagerBase.GetReadOnlyFileStream(fileToLoad))
                            {
                                SerializationEventArgs e = new SerializationEventArgs(new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(), fd, fileToLoad, DgsMng.IsUndoRedoActive);

                                // The file's extension type chooses the loader. Most loaders
                                // report success as 0, and the image loader returns a bool.
                                // Linestyle and plotsheet files load nothing, so openok stays
                                // false.
                                switch (e.GetExtensionType())
                                {
                                    case FileExtensionType.Valronia:
                                        openok = (OpenFile_MCD(e, true, true) == 0);
                                        // A Valronia or DXF job carries its own view. setdefaults
                                        // is cleared, so the view is fitted to the current screen
                                        // instead of the default zoom.
                                        setdefaults = false;
                                        App.SaveJobWithImage = true;
                                        SetCurrentOpenFileNameAction(fileToLoad, e.IsBackupFileType());
                                        break;
                                    case FileExtensionType.DXF:
                                        setdefaults = false;
                                        openok = (OpenFile_DXF(e, true, MC_Constants.DGS_CODE_JOIN_ANY, true) == 0);
                                        SetCurrentOpenFileNameAction(fileToLoad, e.IsBackupFileType());
                                        break;
                                    // SVG, symbol and image files are merged into the "BASE"
                                    // layer, and each of them requests the re-centre on the
                                    // mandrel target.
                                    case FileExtensionType.SVG:
                                        resetCommScreen = true;
                                        postZoom = true;
                                        openok = (OpenMergeFile_SVG(e, "BASE", new JaltaRa.PointD(1, 1), 0, 15, "") == 0);
                                        break;
                                    case FileExtensionType.Symbol:
                                        resetCommScreen = true;
                                        postZoom = true;
                                        openok = (OpenMergeFile_Symbol(e) == 0);
                                        break;
                                    case FileExtensionType.Image:
                                        App.SaveJobWithImage = true;
                                        postZoom = true;
                                        openok = OpenMergeFile_Image(e, "BASE");
                                        resetCommScreen = true;
                                        break;
                                    case FileExtensionType.Linestyle:
                                    case FileExtensionType.Plotsheet:
                                        break;
                                }

                                // On success the last data path takes the current saving
                                // extension. The next SaveConsoleFile then writes under the same
                                // name in the saving format, not in the source format.
                                DocMng.SetFileExtension(App.SaveJobAsDXF);
                                if (openok) DgsMng.SetLastDataFilePath(e.ChangeExtensionTo(DocMng.CurrentFileExtension));

                                e.SerializationStream.Close();
                            }
                        }
                        else
                        {
                            DocMng.SetFileExtension(App.SaveJobAsDXF);
                        }

                        if (mcd != null)
                        {
                            // IDs are reset from the loaded drawing's last ID through DgsMng, so
                            // entities added later continue the numbering.
                            mcd.ResetIDs(DgsMng.SetLastID(mcd.LastId), mcd.LastLayerId);
                        }
                        // The console menu graphics are merged into the console layer at the
                        // console scale, for the current product.
                        OpenMergeFile_SVG(result, MC_Constants.ConsoleLayerName, DcmMng.ConsoleScale, 128, 1, DcmMng.Product);

                        MCDMng.SetSelectionKeys(MC_Constants.ConsoleLayerName, ToolMng.SelectMng);

                        // The finished drawing is cached, and a later open that reports a reset
                        // image reuses it through GetMcdFromCache.
                        DgsMng.CopyMcdToCache(MCDMng);

                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                    }
                }
            }

            if (App.FastDraw)
            {
                ToolMng.ClearAllToolKeys();
            }

            // The command returned here is posted later, and only in the cut, draw or trace
            // branch.
            string postCommand = DgsMng.PostOpenDocument(this);
            
            // A pending "merge" action in draw mode asks the owner to merge the recorded merge
            // file.
            if (DgsMng.CurrentFileAction == "merge" && DgsMng.IsDrawActive)
            {
                Owner.SendCommand("<MergeDataFile>", DgsMng.CurrentMergeFilePath);
            }

            DcmMng.ClearExtentsStack();

            CommandResetTextScale(1000); 

            // Default zoom uses the DGSZoom setting divided by 1000 as the view scale; for
            // example, 500 gives 0.5.
            if (setdefaults)
            {
                CommandZoom(100, false);
                ScaleDrawArea(new ZoomAttributes(ZoomScaleType.ViewCenter, (float)this.App.PgmSet.GetViewSettings.DGSZoom / 1000));
            }
            else
            {
                // Jobs that carry their own view are fitted to the current screen. In the MeltaDex
                // case the circle centre codes are cleared first.
                if (App.IsDGSMeltaDexOnly)
                {
                    DgsMng.ResetCircleCentreCodesAndClearMemory(this);
                }
                ScaleDrawAreaToCurrentScreen();
            }

            if (resetCommScreen)
            {
                DgsMng.SetWorkSetupPoint(DcmMng.PanMng.MandrelTargetPoint);
                DrawingMng.DgsCentreAndResetLayers(this);
            }

            if (DgsMng.IsCutDrawTrace())
            {
                DrawingMng.DgsJobCleanUpLayers(this, DgsMng.DGS, DgsMng.IsCutActive);
            }

            DgsMng.StartConsoleMenu(this);
            // The undo history is cleared after the console menu starts, so opening cannot be
            // undone.
            ControlBase.CaldeLin.UndoRedoManager.ClearHistory();

            if (DgsMng.IsDrawActive)
            {
                DcmMng.SetDGSMouseUse(DgsMng.SetDGSMouseUse(this, true, true));
            }
            else
            {
                SetDGSMouseTemporaryUse(false);
            }

            if (postZoom && (DgsMng.IsCutDrawTrace()))
            {
                CommandZoomExtentsDGS();
            }

            // The save-as suffix is used once and then cleared, so the next open does not save
            // again.
            if (!String.IsNullOrEmpty(DgsMng.SaveAsSuffix))
            {
                SaveAsConsoleFile(DgsMng.SaveAsSuffix);
                DgsMng.SaveAsSuffix = null;
            }

            App.PgmSet.SetViewSetting("View.Grid", false);
            App.PgmSet.GridAlignCentre = false;

            SetDirtyAlways(false);
            // Without a zoom to extents, an active cut restores the recent zoom level. Another
            // cut, draw or trace state instead records the current zoom as the recent level.
            if (!postZoom)
            {
                if (DgsMng.IsCutActive)
                {
                    ZoomDGS(true, false);
                }
                else if (DgsMng.IsCutDrawTrace())
                {
                    ZoomDGS(false, false);
                }
            }

            DcmMng.ClearLastConsoleButtonRectangle();
            DcmMng.ClearExtentsStack();
            DcmMng.ClearRotation();

            // Toggles "Cutter" and, when cut rotation is active, applies the configured cut
            // rotation to the world view.
            if (DgsMng.IsCutDrawTrace())
            {
                ToggleEvent("Cutter");

                if (DgsMng.IsCutRotationActive)
                {
                    DcmMng.SetWorldRotation((float)App.CutRotationDegrees);
                }
            }

            // Rebuilds are posted with delays rather than run here. A cached image suspends view
            // refresh and rebuilds after 20. Cut, draw or trace outside an active cut, or in DRO
            // mode, posts a mouse-move redraw, a rebuild after 150 and a full redraw after 1000,
            // with 50 sleeps between. Any other case rebuilds after 400.
            if (resetImage)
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

                if (postCommand != null)
                {
                    PostCommand(postCommand, 500);
                }
            }
            else
            {
                DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                PostCommandRebuildDelay(400);
            }

            if (DgsMng.IsMainMenu)
            {
                // The console date is checked against the data files setting only on the main
                // menu.
                App.PgmSet.CheckConsoleDate(App.PgmSet.GetGeneralSettings.DataFiles);
            }

            DcmMng.SetLastMouseUpOnOpenConsoleForm(DgsMng.IsMainMenu);

            if (App.IsBluetooth)
            {
                DgsMng.Comms_ResetStats(this, true);
            }

            // The timer, full screen and auto-save resume only at the very end, after all rebuilds
            // have been posted.
            Owner.SendCommand("StartGPTimer");
            Owner.SendCommand("SetFullScreen");
            App.PgmSet.PauseAutoSave = false;
            logl(" DGS Open End: " + DgsMng.CurrentMenu);
            App.PgmSet.ConsoleMng.WriteLines(AppManager.loglx_Dump());
        }

        public double GetFixedTextScale()
        {
            // In DGS the scale is 1000 divided by the zoom fraction. For example, 200 percent
            // gives 500 and 50 percent gives 2000, so text scale falls as the zoom rises.
            if (this.IsDgs)
            {
                double zp = GetZoomPercent();
                return (1000 / (zp / 100));
            }
            else
            {
                return this.App.PgmSet.TextScaleUp;
            }
        }

        public float GetZoomPercent()
        {
            // 100 is returned when no drawing is loaded; otherwise the zoom is measured against
            // the job extents.
            return (mcd == null) ? 100 : DcmMng.GetZoomPercent(MCDMng.JobExtents);
        }

        public bool ZoomDGS()
        {
            return ZoomDGS(false, false);
        }
        /// <summary>
        /// Returns true only in DGS. A rebuild or redraw is skipped while a console open is in
        /// progress, which is why OpenConsoleFile posts its own.
        /// </summary>
        public bool ZoomDGS(bool resetZoom, bool redrawOrRebuildNow)
        {
            if (IsDgs)
            {
                if (resetZoom)
                {
                    // A zero recent level falls back to the program's current zoom percentage
                    // before it is applied.
                    float level = DgsMng.GetRecentZoomLevel();
                    App.PgmSet.SetZoomPercentageIndex(JaltaRa.SurveyMaths.iszero(level) ? App.PgmSet.GetZoomPercentage() : level);
                    CommandZoomToCurrentPercentage(false);
                }
                else
                {
                    // Without a reset, the current zoom is stored as the recent level for a later
                    // reset to restore.
                    DgsMng.SetRecentZoomLevel(App.PgmSet.SetZoomPercentageIndex(GetZoomPercent()));
                }

                // A tool restart forces the rebuild even when the caller did not ask for one.
                if (DgsMng.ReStartTool(App.PgmSet, true)) redrawOrRebuildNow = true;

                ToggleEvent("Cutter");

                if (redrawOrRebuildNow && !IsDgsConsoleOpenInProgress)
                {
                    DcmMng.PaintMng.SetConsoleBuildRequestedDelayUntilAfterRebuild();
                    PostCommandRebuild();
                }
                return true;
            }
            else
            {
                if (redrawOrRebuildNow && !IsDgsConsoleOpenInProgress)
                {
                    ReDrawAll();
                }
            }
            return false;
        }

        public void ClearEvent(object sender, EventArgs e)
        {
            // The job log is saved only when a drawing exists and the job is not DGS, or DGS is in
            // draw or trace mode.
            if (FileMng != null && mcd != null)
            {
                if (!IsDgs || DgsMng.IsDrawActive || DgsMng.IsTraceActive)
                {
                    FileMng.SaveJobLogFile(mcd, JobLogMng, false, DcmMng.Product);
                }
            }

            App.PgmSet.Reset(DcmMng.GetDGSZoom());

            if (!IsDgs)
            {
                App.Images.Items().Clear(true);
            }
            LayerMng.ClearAll();

            // During an active undo/redo command, a DGS drawing is destroyed only if it is not
            // tracked by undo/redo. A non-DGS job gets a fresh drawing, a default layer and a
            // screen zoom.
            if (ControlBase.CaldeLin.UndoRedoManager.IsCommandActive)
            {
                if (IsDgs)
                {
                    var zz = MCDMng.GetMcd();
                    if (zz != null && !zz.IsUndoRedo)
                    {
                        MCDMng.DestroyMcd();
                    }
                }
                else
                {
                    MCDMng.Reset();
                    if (MCDMng.GetMcd() == null) CreateMcd(new SerializationEventArgs(true));
                    LayerMng.CreateDefaultLayer();
                    ZoomCurrentScreen(true);
                }
            }
            else
            {
                // Outside a command, an undo-tracked drawing is destroyed inside a "Clear"
                // transaction and the history is then cleared. Any other drawing is just reset.
                var zz = MCDMng.GetMcd();
                if (zz != null && zz.IsUndoRedo)
                {
                    using (ControlBase.CaldeLin.UndoRedoManager.Start("Clear"))
                    {
                        MCDMng.DestroyMcd();
                        ControlBase.CaldeLin.UndoRedoManager.Commit();
                    }
                    ControlBase.CaldeLin.UndoRedoManager.ClearHistory();
                }
                else
                {
                    MCDMng.Reset();
                }
            }

            NetRectangle = new Base.Drawing.Rectangle();
            GuideMng.ClearPostbackGuideEntities(true);
            JobLogMng.Clear();

            // Pen thickness is set again from the paper scale after the clear.
            LayerMng.SetPenThickness(DcmMng.PaperScale, true, IsDgs);
        }

        public void BackupEvent(object sender, SerializationEventArgs e)
        {
            // Nothing happens with the backup setting off. A successful save backs the file up,
            // and a failed one restores it.
            if (App.PgmSet.GetGeneralSettings.SaveBackup)
            {
                if (!e.Error)
                {
                    Utility.BackupFile(e.FileName, JobLogMng, App.SaveJobAsDXF);
                }
                else
                {
                    Utility.RestoreFile(e.FileName, JobLogMng);
                }
            }
        }

        public void SaveEvent(SerializationEventArgs e, string lastdoc, string extString)
        {
            // Export is chosen by the extension string. The text-style formats cancel the file
            // tool before exporting. DXF starts tool 39 and toggles its export switch. SVG writes
            // straight to a new stream, and any other extension is an image export that runs only
            // outside DGS.
            if (e.CurrentSaveType == SaveType.Export)
            {
                switch (extString)
                {
                    case "ttl":
                    case "lin":
                    case "sym":
                    case "csv":
                    case "xml":
                        CleanUpTools = false;
                        ToolCancel(DrawToolType.FileOperations);
                        CommandExport(extString, e.FileName);
                        break;
                    case "dxf":
                        CleanUpTools = false;
                        ToolCancel(DrawToolType.FileOperations);
                        ToolStart(39);
                        PrintMng.currentPlotFileNameOnly = e.FileName;
                        ToolGetActive().ToggleSwitch(this, "Export.DXF");
                        break;
                    case "as5":
                        CommandExportAS5(extString, e.FileName);
                        break;
                    case "svg":
                        using (Stream s = DocManagerBase.GetCreateWriteFileStream(e.FileName))
                        {
                            e.SerializationStream = s;
                            SaveFile_SVG(e);
                        }
                        break;
                    default:
                        if (!IsDgs) CommandExportImage(extString, e.FileName);
                        break;
                }
            }
            else
            {
                // A normal save is chosen by file type. Only the MCD default updates the startup
                // list, replacing the previous document name with the new one in lower case. SVG
                // and MCD saves post "Save.MRU", and TRI and DXF saves do not.
                if (e.IsFileOfType(FileExtensionType.TRI))
                {
                    this.SaveFile_TRI(e);
                }
                else if (e.IsFileOfType(FileExtensionType.DXF))
                {
                    SaveFile_DXF(e);
                }
                else if (e.IsFileOfType(FileExtensionType.SVG))
                {
                    this.SaveFile_SVG(e);
                    PostMng.PostCommand("Save.MRU");
                }
                else
                {
                    this.SaveFile_MCD(e);

                    CurrentSettingsStartup StartupMng = new CurrentSettingsStartup();
                    StartupMng.StartControl_Remove(lastdoc.ToLower());
                    StartupMng.StartControl_Add(e.FileName.ToLower());
                    StartupMng.Final();

                    PostMng.PostCommand("Save.MRU");
                }
            }
        }

        public void CommandErrorCheck()
        {
            // Display entities are rebuilt from the drawing. The current layer is set from the
            // manager before the rebuild and again from the drawing's own current layer at the
            // end. The next point number is set twice, around the surface rebuild and the extents
            // transfer.
            MCDMng.SetMCD(mcd);
            LayerMng.ClearAll();

            CurrentLayerString = MCDMng.GetCurrentLayer();

            mcd.highpoint = ReBuildDisplayEntities(this.mcd.highpoint, DocMng.FileName, true, true, true);
            MCDMng.SetNextPointNo();

            TheLayers.SetCurrentLayer(CurrentLayerString);

            CommandRebuildSurfaceDisplayEntities();

            MCDMng.JobExtents.Transfer_M_S();

            MCDMng.SetNextPointNo();

            CurrentLayerString = this.mcd.currentlayer;
            TheLayers.SetCurrentLayer(CurrentLayerString);
        }

        public void OpenFile_TRI(SerializationEventArgs e)
        {
            // Nothing is read and the event is left unchanged when no drawing exists.
            if (mcd == null)
            {
                return;
            }

            mcd.Open(e);

            // ErrorCode keeps the triangle read's result even when the error flag is cleared
            // below.
            e.ErrorCode = mcd.ReadAllTriangles();

            // The triangle read always ends at the end of the file; that is no error, whether the file
            // holds triangles, surfaces with no triangle, or no surface (a job saved without one).
            if (mcd.IsSurfaceManagerValid)
            {
                e.Error = false;
            }

            MCDMng.GetJobSurfacesReadOnly();

            string origclosed = "false";
            double mmstep = 0d;

            // Triangles are cleared and rebuilt from the point list, breaklines and contours.
            // Breakline errors are counted and, when above zero, logged and shown as a status
            // message.
            TriMng Tri = new TriMng(this, 1, 5, true, true);

            MCDMng.ClearTriangles();
            string build = CreateTrianglePointList();
            if (!string.IsNullOrEmpty(build)) JobLogMng.WriteLine(build);

            int errorCount = 0;
            Tri.BuildBreakLinesJob(ref errorCount);
            Tri.BuildContours();

            if (Tri.Pathway(true) && origclosed == "Y" && !JaltaRa.SurveyMaths.iszero(mmstep))
            {
                Tri.DeleteLongEdgeTriangles(mmstep);
            }
            Tri.Final();

            // The surface display is rebuilt only when no error remains.
            if (!e.Error) CommandRebuildSurfaceDisplayEntities();

            LayerMng.UnSelectAll();

            if (errorCount > 0)
            {
                string b1 = string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Breaklines.Text"), errorCount);
                JobLogMng.WriteLine(b1);
                StatusMessage(null, b1, true);
            }

            LayerMng.SetDirty(false);
        }

        public int OpenMergeFile_DXF(SerializationEventArgs e)
        {
            // The merge is read into a separate drawing first. A header error logs the position
            // and message, redraws and reports a failed open without touching the job.
            MCD before = new MCD(e, App.PgmSet, true);
            e.ErrorCode = before.GetDXFHead();

            if (before.FileError(e))
            {
                JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
                JobLogMng.WriteLine(before.LastErrorMessage);
                ReDrawAll();
                App.Show(" Merge Input Job failed to open");
            }
            else
            {
                // Merged points are numbered from the program's next point number, and the merge
                // runs in one locked "Merge" undo transaction.
                before.NewPointLists();
                before.SetNextPointNo(App.PgmSet.NextPointNumber);
                using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
                {
                    e.ErrorCode = before.LoadUniqueLayersAndEntities(MC_Constants.DefaultDXFMergeCode);

                    // With the DXF code-as-layer setting on, point codes are set to their layer
                    // names before merging.
                    if (App.PgmSet.GetGeneralSettings.DXFCodeIsLayer) before.SetPointCodesToLayerName();

                    OpenMergeFile(e, before, "DXF");

                    if (before.IsSurfaceListInUse)
                    {
                        CommandRebuildSurfaces(before);
                        CommandRebuildSurfaceDisplayEntities();
                    }
                    before.ClearTemporaryLists();
                    ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }
            }
            // Returns the error code from the last step that set it, the header read or the entity
            // load.
            return e.ErrorCode;
        }
    }
}
