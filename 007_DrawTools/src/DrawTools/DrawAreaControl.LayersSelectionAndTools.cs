/*
 * Groups the save-time checks, layer lookup and creation, annotation refresh, selection, snapping,
 * surface point lists and tool start or cancel wrappers for the drawing control, mostly by
 * delegating to the manager fields (MCDMng, LayerMng, DcmMng, ToolMng, PostBackMng) and the shared
 * mcd data. Saving an MCD file follows a fixed path: a DGS audit, then VerifyMCDLayers, then
 * VerifyMCDPoints, and a stop as soon as either sets e.Error, before any file stream is prepared.
 * Edits that change drawing data are wrapped in UndoRedoManager StartAndLock and CommitAndUnlock
 * pairs around DrawingLock and DrawingUnLock, so each edit forms one named undo command. Some
 * paths skip opening a command when one is already active, so their changes join the running
 * command. The tool wrappers do nothing when Owner or ToolMng is null.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing.Design;
using System.Text;
using System.ComponentModel;
using System.Drawing;


using JaltaRa;
using D2 = System.Drawing.Drawing2D;

namespace DrawTools
{
    public partial class DrawAreaControl  : IDisposable
    {
        #region Verification and Saving

        /// <summary>
        /// The VerifyMCDLayers 
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool VerifyMCDLayers(CommonSettings.Files.SerializationEventArgs e)
        {
            // Reports to SaveFile_MCD whether layer names were changed, which triggers a rebuild
            // after the write. It stays false when no layer fails the check or when the user
            // cancels.
            bool needSave = false;
            // VerifyLayers returns how many layers break the name length limit in
            // MC_Constants.LayerNameLength. A result of zero or less skips the whole dialog and
            // returns false.
            int bad = MCDMng.VerifyLayers(File_MCD.MC_Constants.LayerNameLength);
            if (bad > 0)
            {
                // Writes a report of the layers to a print file, using a path derived from the
                // document file name, and opens it so the user can see the offending layers before
                // answering the question. If OpenDocument fails, no report is shown but the
                // question is still asked.
                PrintLayers p = new PrintLayers();
                if (p.OpenDocument(Utility.GetCurrentPath(App.PgmSet, DocMng.FileName, true)))
                {
                    p.PrintLayersNow(LayerMng);
                    p.OpenPrintFile();
                }

                // The message is the resource text followed by the count of bad layers, for
                // example "... 3". Yes converts the names, No truncates them, and any other answer
                // sets e.Error.
                Base.Messages.MessageResult rs = (Base.Messages.MessageResult)Base.MessageBox.AskYesNoCancel(ResourcesBase.PDN_Resources.GetString("Save.Error.Layer.1000") + " " + bad.ToString());
                if (rs == Base.Messages.MessageResult.Yes)
                {
                    needSave = true;
                    SetCursor();
                    // The conversion runs as one named undo command. CommitAndUnlock is called
                    // inside the using block, so the command is committed before the object
                    // returned by StartAndLock is disposed.
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Convert.Names"))
                    {
                        MCDMng.ConvertLayerNames(File_MCD.MC_Constants.LayerNameLength);
                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                    }
                }
                else if (rs == Base.Messages.MessageResult.No)
                {
                    needSave = true;
                    SetCursor();
                    // Same pattern as the Yes branch, but TruncateLayerNames cuts names to the
                    // limit instead of converting them, under its own undo name.
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Truncate.Names"))
                    {
                        MCDMng.TruncateLayerNames(File_MCD.MC_Constants.LayerNameLength);
                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                    }
                }
                else
                {
                    // An error here makes SaveFile_MCD return before the point check and before
                    // any data is written.
                    e.Error = true;
                }
            }
            return needSave;
        }

        /// <summary>
        /// The VerifyMCDPoints 
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool VerifyMCDPoints(CommonSettings.Files.SerializationEventArgs e)
        {
            // Passes addToBase as false, so the user is asked Yes/No/Cancel instead of only being
            // told that points will be added to BASE.
            return VerifyMCDPoints(e, false);
        }

        /// <summary>
        /// The VerifyMCDPoints 
        /// </summary>
        /// <param name="e"></param>
        /// <param name="addToBase"></param>
        /// <returns></returns>
        /// Version 5.60.00
        public bool VerifyMCDPoints(CommonSettings.Files.SerializationEventArgs e, bool addToBase)
        {
            // Only the add-to-BASE branch sets this to true. Removing lost points leaves it false,
            // so no rebuild is requested for removals.
            bool needSave = false;

            // Version 5.60.00
            bool addSilent = false;
            // Defaults to No. When addToBase is true the message is only shown, rs keeps this
            // value, and the No branch runs, so the lost points go to BASE without a question.
            Base.Messages.MessageResult rs = Base.Messages.MessageResult.No;
            // VerifyPoints returns a count of lost points. Zero skips everything and returns false
            // with e unchanged.
            if (mcd.VerifyPoints() > 0)
            {
                if (!addSilent)
                {
                    // Prints a lost-points report through PrintLostPoints, with the path taken
                    // from the document manager file name. The file is opened only if OpenDocument
                    // succeeds.
                    PrintLostPoints p = new PrintLostPoints();
                    if (p.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this)))
                    {
                        p.PrintLostPointsNow(App.PgmSet, LayerMng, MCDMng);
                        p.OpenPrintFile();
                    }
                }
                else
                {
                    addToBase = true;
                }

                if (!addSilent)
                {
                    // Builds the message from resource strings. Each part is separated by the two
                    // characters "\n\r", and the header is followed by an empty line.
                    StringBuilder sb = new StringBuilder();
                    sb.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1000"));
                    sb.Append("\n\r");
                    sb.Append("\n\r");
                    // Version 5.60.00
                    if (addToBase)
                    {
                        // With addToBase the text only announces that points will be added to
                        // BASE, because no choice is offered.
                        sb.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1020B"));
                        sb.Append("\n\r");
                    }
                    else
                    {
                        // Without addToBase the text lays out the choices for the Yes/No/Cancel
                        // question that follows.
                        sb.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1010"));
                        sb.Append("\n\r");
                        sb.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1020"));
                        sb.Append("\n\r");
                        // Version 2.23 Change
                        if (e.CurrentSaveType == CommonSettings.Files.SaveType.Save)
                        {
                            // The wording of the last line depends on whether this is a plain Save
                            // or another save type, because Cancel only aborts a plain Save
                            // further down.
                            sb.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1030A"));
                        }
                        else
                        {
                            sb.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1030B"));
                        }
                    }
                    sb.Append("\n\r");

                    if (addToBase)
                    {
                        // Informational only. No answer is read, so rs stays No.
                        App.Show(sb.ToString());
                    }
                    else
                    {
                        // The dialog result is cast to MessageResult and drives the three branches
                        // below.
                        rs = (Base.Messages.MessageResult)Base.MessageBox.AskYesNoCancel(sb.ToString());
                    }

                }
                // True when no undo command is running. In that case each branch opens its own
                // named command. Otherwise the using statement receives null, which C# allows, and
                // the changes join the command already in progress.
                bool commandActive = !ControlBase.CaldeLin.UndoRedoManager.IsCommandActive;
                // Yes removes the lost points. Their numbers are first gathered into a SortedList,
                // and that list is passed to RemoveLostPoints, which returns the count written to
                // the job log.
                if (rs == Base.Messages.MessageResult.Yes)
                {
                    // Remove
                    int rp = 0;
                    using (commandActive ? ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "RemovePoints") : null)
                    {
                        System.Collections.SortedList sl = new System.Collections.SortedList();
                        mcd.GetLostPoints(sl);
                        // rp is the number of points removed. It is written to the job log after
                        // the command is committed.
                        rp = mcd.RemoveLostPoints(sl);
                        if (commandActive)
                        {
                            ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                        }
                    }
                    // Version 5.60.00
                    JobLogMng.WriteLine(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.2000") + " " + rp.ToString());
                }
                else if (rs == Base.Messages.MessageResult.No | addSilent)
                {
                    // Add to BASE string
                    int ap = 0;
                    // No adds the lost points to the layer named "BASE" and marks the result as
                    // needing a rebuild. The count added is logged.
                    using (commandActive ? ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "AddPointsToBASE") : null)
                    {
                        System.Collections.SortedList sl = new System.Collections.SortedList();
                        mcd.GetLostPoints(sl);
                        ap = mcd.AddLostPoints(sl, "BASE");
                        if (commandActive)
                        {
                            ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                        }
                        // Set only on this path, so SaveFile_MCD rebuilds after the write when
                        // points were moved to BASE.
                        needSave = true;
                    }
                    // Version 5.60.00
                    JobLogMng.WriteLine(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.2010") + " " + ap.ToString());
                }
                else if (rs == Base.Messages.MessageResult.Cancel && e.CurrentSaveType == CommonSettings.Files.SaveType.Save)
                {
                    // Version 3.19 Changes
                    e.Error = true;
                }
            }

            // On Cancel with a save type other than plain Save, nothing is changed and no error is
            // set, so the save goes on with the lost points as they are.
            return needSave;
        }

        /// <summary>
        /// The SaveFile_SVG ...Used when an inc file is loaded or for the preview file.
        /// </summary>
        /// <param name="e"></param>
        public void SaveFile_SVG(CommonSettings.Files.SerializationEventArgs e)
        {
            // The SvgManager is created with a unit (1,1) point and an empty string, writes mcd
            // using e, and is disposed when the using block ends.
            using (File_MCD.SVG.SvgManager sm = new File_MCD.SVG.SvgManager(Owner, App.PgmSet, new JaltaRa.PointD(1, 1), ""))
            {
                sm.SaveSVG(mcd, e);
            }

            // Version 5.60.00
            JobLogMng.WriteLine(System.DateTime.Now.ToString() + " " + ResourcesBase.PDN_Resources.GetString("Save.Message.1000") + " " + e.FileName);

            // Marks the layers clean once the SVG has been written and logged.
            LayerMng.SetDirty(false);
            if (!this.IsDgs)
            {
                // Non-DGS documents also get a preview image exported under e.FileName. DGS
                // documents skip it.
                CommandExportImage("preview", e.FileName);
            }
        }


        /// <summary>
        /// The AuditJobPriorToSave ...Called when a DGS is closed or saved.
        /// </summary>
        public void AuditJobPriorToSave()
        {
            // Defaults to leaving the centre line layer in place.
            AuditJobPriorToSave(false);
        }
        /// <summary>
        /// The AuditJobPriorToSave ...Called when a DGS is closed or saved.
        /// </summary>
        public void AuditJobPriorToSave(bool clearCenter)
        {
            // The layers handed to RejectLayer before a DGS save: the console and centre line
            // layers, three annotation layers, and four view or keyboard layers made by formatting
            // ViewOrKeyboardLayerName with 1 to 4.
            string[] layers = new string[] {
                File_MCD.MC_Constants.ConsoleLayerName,
                File_MCD.MC_Constants.DGS_LAYER_CENTERLINE,
                "ANNO",
                "ANNOBRG",
                "ANNODST",
                String.Format(File_MCD.MC_Constants.ViewOrKeyboardLayerName, 1),
                String.Format(File_MCD.MC_Constants.ViewOrKeyboardLayerName, 2),
                String.Format(File_MCD.MC_Constants.ViewOrKeyboardLayerName, 3),
                String.Format(File_MCD.MC_Constants.ViewOrKeyboardLayerName, 4),
                File_MCD.MC_Constants.DGS_LAYER_CENTERLINE
            };

            // When a command is already running, the reject, the optional centre line clear and
            // the duplicate removal join it directly. Otherwise they get their own
            // "DGS.Reject.Layers" command, after which the recent undo history is cleared.
            if (ControlBase.CaldeLin.UndoRedoManager.IsCommandActive)
            {
                MCDMng.RejectLayer(layers);
                if (clearCenter)
                    ClearCenterLineLayer();

                // The DGS flag is passed so duplicate removal can follow DGS rules. The same call
                // is repeated inside the undo command in the other branch.
                MCDMng.RemoveDuplicatePoints(DcmMng.IsDGS);
            }
            else
            {
                // Runs the same three steps as above, in the same order, inside a new command
                // committed before disposal.
                using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "DGS.Reject.Layers"))
                {
                    MCDMng.RejectLayer(layers);
                    if (clearCenter)
                        ClearCenterLineLayer();
                    MCDMng.RemoveDuplicatePoints(DcmMng.IsDGS);
                    ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }

                // Reset
                ControlBase.CaldeLin.UndoRedoManager.ClearRecentHistory();
            }
        }

        /// <summary>
        /// The SaveFile_MCD 
        /// </summary>
        /// <param name="e"></param>
        public void SaveFile_MCD(CommonSettings.Files.SerializationEventArgs e)
        {
            // The DGS audit runs first, so the layer and point checks below see the data after
            // rejection and duplicate removal.
            if (DcmMng.IsDGS)
            {
                AuditJobPriorToSave();
            }

            // Layers are checked before points. Each check can set e.Error, and the save then
            // stops before PrepareFileStream, so a cancelled save writes nothing.
            bool needSaveLayer = VerifyMCDLayers(e);
            if (e.Error)
            {
                return;
            }

            // Uses the overload that asks the user, with addToBase false.
            bool needSavePoint = VerifyMCDPoints(e);

            if (e.Error)
            {
                return;
            }

            // Prepares the output stream from e before any of the MCD save steps run.
            mcd.PrepareFileStream(e);

            // Saves the current extents, then recalculates them with UpdateExtents(true) for the
            // write. RestorePreviousExtents near the end puts the saved values back.
            DcmMng.SavePreviousExtents(MCDMng.JobExtents);
            UpdateExtents(true);
            // The active layer's name goes into the initial save step. That step returns a code,
            // which is later handed to SaveJobLogFile.
            Layer vl = TheLayers[TheLayers.ActiveLayerIndex];
            // Version 2.18
            int code = MCDMng.SaveMCDFile_Initial(App.PgmSet.MCD_RELEASE, vl.LayerName, e);

            // Writes the main body. It must follow SaveMCDFile_Initial, which has already received
            // the release, the active layer name and e.
            MCDMng.SaveMCDFile_Main();

            // Version 5.60.00
            FileMng.SaveJobLogFile(mcd, JobLogMng, true, code, false, "valronia");

            // Version 5.60.00
            JobLogMng.WriteLine(System.DateTime.Now.ToString() + " " + ResourcesBase.PDN_Resources.GetString("Save.Message.1000") + " " + e.FileName);

            // Clears the document dirty state from the layers now that the file is written.
            SetDocDirtyFromLayers(false, true);

            // Allows elevations in a dtm etc to be updated
            if (needSavePoint | needSaveLayer)
            {
                // Rebuilds only when a verification step changed layer names or moved points to
                // BASE. The non-short-circuit | evaluates both flags, which has no side effect
                // here.
                CommandRebuildNow();
            }

            // Non-DGS documents export a preview image. DGS documents record the saved path in the
            // DGS settings instead.
            if (!this.IsDgs)
            {
                CommandExportImage("preview", e.FileName);
            }
            else
            {
                DgsMng.DGS.SetLastFilePath(e.FileName);
            }

            // Restores the extents saved before the write, then rescales the current screen view.
            DcmMng.RestorePreviousExtents(MCDMng.JobExtents);

            ZoomScaleCurrentScreen();
        }
        #endregion Verification and Saving

        #region Land XML
        /// <summary>
        /// The SaveLandXML 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="desc"></param>
        /// <param name="useparcel"></param>
        /// <returns></returns>
        public bool SaveLandXML(string fileName, string desc, bool useparcel,  bool surfaces)
        {
            // Sets the cursor before a save that may take some time.
            SetCursor();

            File_MCD.LX.LandXML lxml = new File_MCD.LX.LandXML(App.PgmSet);
            File_MCD.LX.LandXMLManager lmgr = new File_MCD.LX.LandXMLManager(App.PgmSet);
            if (lxml != null && lmgr != null)
            {
                // Application metadata is filled from four NameMng strings, looked up by the keys
                // shown.
                lxml.CreateApplication(NameMng.GetNameString("Company.Name"),
                    NameMng.GetNameString("Company.Website"),
                    NameMng.GetNameString("Company.Contact"),
                    NameMng.GetNameString("Company.Contact.Email"));
                // The project is named after the target file without its extension, for example
                // "site.xml" gives "site".
                lxml.CreateProject(System.IO.Path.GetFileNameWithoutExtension(fileName), desc);
                lxml.CreateUnits();
                // FileMng fills lxml with the drawing data, including parcels and surfaces
                // according to the two flags.
                FileMng.SaveFile_LandXML(this, lmgr, lxml, useparcel, surfaces);
                // The file is written by the manager. All entities are unselected afterwards
                // whether or not the write succeeded, and the write result is returned.
                bool ok = lmgr.SaveLandXML(lxml, fileName);
                LayerMng.UnSelectAll();
                return ok;
            }

            return false;
        }

        #endregion Land XML

        #region MCD Layers and ID's - Perhaps Redundant
        /// <summary>
        /// The ActiveLayerIndex ...active layer in the file. This is the layer with the current drawing.
        /// </summary>
        /// <returns></returns>
        public int ActiveLayerIndex()
        {
            // Delegates to LayerMng, as do the two ID helpers below.
            return LayerMng.ActiveLayerIndex();
        }
        /// <summary>
        /// The ActiveLayerID ...active layer in the file. This is the layer with the current drawing.
        /// </summary>
        /// <returns></returns>
        public long ActiveLayerID()
        {
            return LayerMng.ActiveLayerID();
        }

        /// <summary>
        /// The LayerIndex 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int LayerIndex(long id)
        {
            return LayerMng.LayerIndex(id);
        }
        #endregion MCD Layers and ID's

        #region MCD Files
        /// <summary>
        /// The GetMCLayerByName 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public File_MCD.MClayer GetMCLayerByName(string name)
        {
            // Looks the MC layer up by name through MCDMng. The second overload also passes an id.
            return MCDMng.GetMCLayerByName(name);
        }
        /// <summary>
        /// The GetMCLayerByName 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public File_MCD.MClayer GetMCLayerByName(string name, long id)
        {
            return MCDMng.GetMCLayerByName(name, id);
        }
        /// <summary>
        /// The GetMCLayer 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public File_MCD.MClayer GetMCLayer(long id)
        {
            return MCDMng.GetLayer(id);
        }
        /// <summary>
        /// Deletes every entity on the active layer. The selection is cleared first, so
        /// DeleteSelection acts only on that layer's entities. The LockImages setting is passed to
        /// SelectAll.
        /// </summary>
        public void ClearCurrentLayer()
        {
            // Version 5.60.00
            LayerMng.UnSelectAll();
            // Selects all entities of the layer at ActiveLayerIndex, then deletes them as a
            // selection.
            LayerMng.TheLayers[ActiveLayerIndex()].GraphicEntities.SelectAll(App.PgmSet.LockImages);
            DeleteSelection();
        }
        #endregion MCD Files

        #region Create Layers
        /// <summary>
        /// Create, if it does not already exist, a Layer specified via a Library Code.
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public long CreateGetNewLayerFromCode(string code)
        {
            // Version 5.62.00
            return CreateGetNewLayerFromCode(new string[] { code }, null);
        }
        /// <summary>
        /// Create, if it does not already exist, a Layer specified via a Library Code.
        /// </summary>
        /// <param name="codes"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        /// Version 5.62.00
        public long CreateGetNewLayerFromCode(string[] codes, long[] ids)
        {
            // id receives the last layer created or fetched in the second loop. layerID receives
            // the last existing ID found in the first loop.
            long id = 0;
            int i = 0;
            bool existing = true;
            long layerID = -1;
            // First pass: each code is mapped to a layer name through SymMng and then to an ID.
            // The first code whose ID is not positive stops the loop and forces the creation path.
            // ids, when given, must be at least as long as codes.
            foreach (string code in codes)
            {
                // Version 5.63.00
                layerID = LayerMng.GetLayerID(SymMng.GetLayerNameFromCode(code));
                // IDs are filled in only while every code so far exists. For codes {"A","B"} with
                // IDs 5 and 7, ids becomes {5,7}.
                if (layerID > 0)
                {
                    if (ids != null)
                    {
                        ids[i] = layerID;
                    }
                }
                else
                {
                    existing = false;
                    break;
                }
                i++;
            }

            // When all codes exist, the result is ids[0] if ids was given (5 in the example).
            // Otherwise it is the last ID found (7, or the only ID when a single code is passed).
            if (existing)
                return (ids == null) ? layerID : ids[0];
            
            // Creation path. A list code selection manager and a PointEditorTool are built here to
            // resolve code attributes and create layers.
            ListCodeSelectionManager pm = ListCodeSelectionManager.CreateListCodeSelectionManager(this);
            PointEditorTool pet = new DrawTools.PointEditorTool(this, pm);

            // Defaults are set once before the loop. Because they are passed by ref, any value
            // GetCodeAttributes writes for one code carries into the next iteration.
            string ltype = "BASE";
            string operation = "";
            bool hidden = false;
            bool fcodeView = false;
            int colour = 1;
            i = 0;
            // Second pass: every code in the array is passed through again, not only the ones that
            // were missing in the first pass.
            foreach (string code in codes)
            {
                pm.GetCodeAttributes(code, ref ltype, ref operation, ref hidden, ref fcodeView, ref colour);

                // GetCreateLayer receives the layer type, view flag, colour and operation resolved
                // for the code, and returns a layer ID.
                id = pet.GetCreateLayer(LayerMng, MCDMng, ltype, fcodeView, colour, operation);
                if (ids != null)
                {
                    ids[i] = id;
                }
                i++;
            }
            // Returns the ID for the last code processed. Unlike the existing-layers path, this is
            // not ids[0] when ids is given.
            return id;


        }

        /// <summary>
        /// The CreateNewLayerMCDAndDisplayList adds the new layer to MCD and display list
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="pointsAndLayers"></param>
        /// <param name="breakline"></param>
        /// <param name="colour"></param>
        /// <returns></returns>
        public long CreateNewLayerMCDAndDisplayList(File_MCD.LayerTypes type, string name, bool pointsAndLayers, bool breakline, int colour, bool annotate)
        {
            // Delegates to MCDMng, passing LayerMng so the new layer is added both to the MCD data
            // and to the display list.
            return MCDMng.CreateNewLayerMCDAndDisplayList(LayerMng, type, name, pointsAndLayers, breakline, colour, annotate);
        }

        /// <summary>
        /// The ChangeInternalLayer 
        /// </summary>
        /// <param name="currentEntity"></param>
        /// <param name="newix"></param>
        /// <param name="select"></param>
        /// <returns></returns>
        public bool ChangeInternalLayer(Entity currentEntity, int newix, bool select)
        {
            // Must all ways be a new layer
            bool ok = true;
            // The entity's current layer is found by its LayerID. That layer is re-parented to the
            // layer at index newix in TheLayers, so newix must be a valid index.
            Layer lold = LayerMng.GetLayerByID(currentEntity.LayerID);

            Layer lnew = LayerMng.TheLayers[newix];
            // Setting ParentID is the only change. CopyLayersInternal then copies the internal
            // layer state into the MCD data.
            lold.ParentID = lnew.ID;
            // Version 2.20
            MCDMng.CopyLayersInternal(LayerMng);
            // Version 2.20
            if (select)
            {
                // A full rebuild happens only when select is true. The method always returns true.
                CommandRebuildNow();
            }

            return ok;
        }

        /// <summary>
        /// The RemoveDeletedEntities ...usually called in SaveFile - this is critical to keep the NotSavedToMCD flag operational
        /// </summary>
        public void RemoveDeletedEntities()
        {
            // Passes forceDelete as false. The overload below lets callers force deletion.
            MCDMng.RemoveDeletedEntities(LayerMng, false);
        }
        /// <summary>
        /// The RemoveDeletedEntities 
        /// </summary>
        /// <param name="forceDelete"></param>
        public void RemoveDeletedEntities(bool forceDelete)
        {
            // Version 2.18
            MCDMng.RemoveDeletedEntities(LayerMng, forceDelete);
        }

        /// <summary>
        /// The ResetInternalLayers 
        /// </summary>
        public void ResetInternalLayers()
        {
            // Delegates to MCDMng, passing LayerMng.
            MCDMng.ResetInternalLayers(LayerMng);
        }

        /// <summary>
        /// The RemoveAllAnnotations ...Enable Annotation button on menu bar
        /// </summary>
        public void RemoveAllAnnotations()
        {
            // ClearAllAnnotationLayers returning zero skips everything. Otherwise the cleared
            // entities are force-deleted and the internal layers are reset inside one
            // "Remove.Annotations" undo command.
            if (LayerMng.ClearAllAnnotationLayers() != 0)
            {

                using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(DrawingLock(), "Remove.Annotations"))
                {
                    RemoveDeletedEntities(true);
                    ResetInternalLayers();
                    ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                }
            }
        }

        #endregion Create Layers

        #region DataEntryStripOut
        // Data Entry Strip
        /// <summary>
        /// The GetNextDataEntryOut 
        /// </summary>
        /// <returns></returns>
        public DrawTools.NewEntityBase GetNextDataEntryOut( bool jumpnow)
        {
            NewEntityBase ppnr = null;
            // DataEntryStripOut is used as a stack: the last entry is taken and removed. An empty
            // list returns null.
            if (DataEntryStripOut.Count > 0)
            {
                int ix = DataEntryStripOut.Count - 1;
                ppnr = (NewEntityBase)DataEntryStripOut[ix];
                DataEntryStripOut.RemoveAt(ix);
                // Version 5.60.02
                if (ppnr.NextPointNo != 0)
                {
                    mcd.SetNextAvailablePointNo(ppnr.NextPointNo);
                }
                // The jump flag is set on the entry before it is returned to the caller.
                ppnr.JumpToToolBar = jumpnow;
            }

            return ppnr;
        }
        #endregion DataEntryStripOut
        #region Field Book & Point Editor
        #region Related Entities...Lines, Arcs and Annotation calculations
        /// <summary>
        /// The UpdateRelatedEntities ...bearings and distances
        /// </summary>
        /// Called when only lines and arcs are drawn
        /// <param name="pts"></param>
        /// <returns></returns>
        public List<CommonSettings.Annotation.LineSegment> UpdateRelatedEntities(uint[] pts)
        {
            // Point numbers become SortedList keys with the value true. Duplicates are skipped,
            // because SortedList.Add throws on a repeated key. For example, {12,15,12} gives the
            // keys 12 and 15.
            System.Collections.SortedList points = new System.Collections.SortedList();
            foreach (uint p in pts)
            {
                if (!points.ContainsKey(p))
                    points.Add(p, true);
            }
            // Uses the defaults: no whole line or arc, no reverse or switch, and the text scale
            // from settings.
            return UpdateRelatedEntities(points, false, false, false, App.PgmSet.TextScaleUp);
        }
        /// <summary>
        /// The UpdateRelatedEntities ...bearings and distances
        /// 
        /// Updates Calculations
        /// Version 5.00.00 - called only from Arc/Line Editor
        /// </summary>
        /// Called when only lines and arcs are drawn
        /// <param name="points"></param>
        /// <returns></returns>
        /// 
        public List<CommonSettings.Annotation.LineSegment> UpdateRelatedEntities(System.Collections.SortedList points)
        {
            return UpdateRelatedEntities(points, false, false, false, App.PgmSet.TextScaleUp);
        }

        /// <summary>
        /// The UpdateRelatedEntities ...bearings and distances
        /// 
        /// Updates Calculations
        /// Version 5.00.00 - called only from Arc/Line Editor
        /// </summary>
        /// Called when only lines and arcs are drawn
        /// <param name="points"></param>
        /// <returns></returns>
        /// 
        public List<CommonSettings.Annotation.LineSegment> UpdateRelatedEntities(System.Collections.SortedList points, bool wholeLineArc)
        {
            return UpdateRelatedEntities(points, wholeLineArc, false, false, App.PgmSet.TextScaleUp);
        }

        /// <summary>
        /// The UpdateRelatedEntities ...bearings and distances
        /// 
        /// Updates Calculations
        /// Version 5.00.00 - called from Arc/Line Editor and none others
        /// </summary>
        /// Called when only lines and arcs are drawn
        /// <param name="points"></param>
        /// <returns></returns>
        /// 
        public List<CommonSettings.Annotation.LineSegment> UpdateRelatedEntities(System.Collections.SortedList points, bool wholeLineArc, bool AnnoReverse, bool AnnoSwitch, int textScale)
        {
            // A null or empty list returns null rather than an empty list, so callers must check
            // for null.
            if (points == null || points.Keys.Count == 0)
            {
                return null;
            }
            // Gets the annotation segments touched by the point keys, optionally widened to whole
            // lines or arcs.
            List<CommonSettings.Annotation.LineSegment> lines = LayerMng.GetAnnotationSegments(points, wholeLineArc);

            if (lines.Count > 0)
            {
                // Annotation settings are built with the reverse and switch flags, the scaled size
                // of 96 pixels from DcmMng, the DGS flag and the "Update" mode.
                CommonSettings.Annotation.AnnotationData ets = new CommonSettings.Annotation.AnnotationData(
                    AnnoReverse,
                    AnnoSwitch,
                    DcmMng.GetScaledPixels(96), DcmMng.IsDGS, "Update");
                // Annotations are created only if the annotate settings file loads. The segments
                // are still returned and the statistics still calculated when it does not.
                if (ets.LoadAnnotationFile(GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate)))
                {
                    AnnotationTool at = new AnnotationTool(this, LayerMng, ets, App.PgmSet.GetPlotSettings, null);
                    at.SetScaleAndRotationAnnotate(textScale);
                    at.LoadStartPositions(false);
                    string action = "Update"; 
                    // A pending post-back value replaces the default "Update" action. PostBackMng
                    // is cleared either way, so the value is not reused by a later call.
                    if (PostBackMng.Count() > 0)
                    {
                        action = PostBackMng.GetAt(0);
                    }
                    PostBackMng.Clear();
                    at.CreateAnnotations(lines, action);
                }
                // Version 5.62.00
            }
            // Statistics are recalculated for the internal layers hit by the points, even when no
            // segments were found.
            System.Collections.SortedList internalLayers = new System.Collections.SortedList();
            LayerMng.GetInternalLayersHit(internalLayers, points);
            LayerMng.CalculateStatistics(internalLayers);
            return lines;
        }
        #endregion Related Entities

        #region Point Symbol Updates
        /// <summary>
        /// The ResetPointSymbolUpdate 
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="ptno"></param>
        /// <returns></returns>
        public long ResetPointSymbolUpdate(string symbol, uint ptno)
        {
            // Standard symbol replacement
            long id = CreateGetNewLayerFromCode(symbol);
            // Makes sure the symbol is in the drawing and gets its symbol number, after the layer
            // for that symbol code has been created or fetched.
            int spno = MCDMng.Add_Point_Symbol_To_Drawing(symbol);
            File_MCD.MCfilept ppnp = MCDMng.GetFilePoint(ptno);
            // The symbol is set only if the point exists. ChangeLayer below is called with ptno
            // even when the point was not found.
            if (ppnp != null)
            {
                ppnp.SetSymbol(symbol, spno);
            }
            // Moves the point to the symbol's layer. The layer ID is returned.
            MCDMng.ChangeLayer(ptno, id);
            // Version 2.14
            return id;

        }
        /// <summary>
        /// The ResetPointSymbolAddNew 
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="location"></param>
        /// <param name="ptno"></param>
        /// <returns></returns>
        public long ResetPointSymbolAddNew(string symbol, JaltaRa.PointD location, ref uint ptno)
        {
            // The layer for the symbol code is fetched or created first, so the point can be added
            // to it.
            long id = CreateGetNewLayerFromCode(symbol);
            int spno1 = MCDMng.Add_Point_Symbol_To_Drawing(symbol);
            // Any incoming ptno value is replaced with the next available number. It is passed by
            // ref to AddMCPoint, and the final value reaches the caller.
            ptno = MCDMng.GetNextAvailablePointNo();
            File_MCD.MClayer mcl = MCDMng.GetLayer(id);

            // The point is added, at the null world height, only if the layer is found. The layer
            // ID is returned either way.
            if (mcl != null)
            {
                mcd.AddMCPoint(ref ptno, mcl, location.X,
                    location.Y, App.PgmSet.NULLHeightWorld,
                    false, spno1, symbol);
            }
            return id;

        }
        /// <summary>
        /// The ClearCenterLineLayer 
        /// </summary>
        /// <returns></returns>
        public File_MCD.MClayer ClearCenterLineLayer()
        {
            // Works only if the centre line layer exists. Otherwise null is returned and nothing
            // is deleted.
            File_MCD.MClayer mcl = MCDMng.GetMCLayerByName(File_MCD.MC_Constants.DGS_LAYER_CENTERLINE);
            if (mcl != null)
            {
                System.Collections.SortedList sl = new System.Collections.SortedList();
                // Collects the rejected point numbers from MCDMng as a whole, since no layer is
                // passed, deletes those points, and then clears the centre line layer itself.
                MCDMng.GetRejectedPointNos(sl);
                MCDMng.DeletePoints(sl);
                mcl.Clear();
            }

            return mcl;
        }
        /// <summary>
        /// The ResetReferenceLine ..for the DGS to draw a reference line at the top
        /// of the field book map to aid with viewing
        /// </summary>
        /// <param name="east"></param>
        /// <param name="north"></param>
        public void ResetReferenceLine(double east, double north)
        {
            uint nextPoint = MCDMng.GetNextAvailablePointNo();
            MCDMng.SetNextDefaultPointNo(10000);
            long lid = 0;
            string newSymbol = File_MCD.MC_Constants.DGS_CODE_CENTERLINE;
            // The old centre line content is cleared first. Its layer ID, when the layer exists,
            // is the starting layer for the new line.
            File_MCD.MClayer mcl = ClearCenterLineLayer();
            if (mcl != null)
            {
                lid = mcl.ID;
            }

            uint ixf = 0;
            uint ixs = 0;
            int startEast = -1000;
            int PtInc = 400;
            bool firstPass = true;
            // Five positions at eastings startEast + i*PtInc, that is -1000, -600, -200, 200 and
            // 600.
            for (int i = 0; i < 5; i++)
            {
                double d = startEast + (i * PtInc);
                // Looks for an existing internal point at easting d. Zero means none, and then a
                // new centre line symbol point is added at (d, north), with its number written
                // back to ixs.
                ixs = MCDMng.FindMCPointInternal(d, 0);
                if (ixs == 0)
                {
                    lid = ResetPointSymbolAddNew(newSymbol, new PointD(d, north), ref ixs);
                }
                // Version 2.23
                if (firstPass)
                {
                    firstPass = false;
                }
                else
                {
                    // If no layer ID is known yet, it is looked up by the centre line symbol name.
                    if (lid == 0)
                    {
                        mcl = MCDMng.GetMCLayerByName(newSymbol);
                        if (mcl != null)
                        {
                            lid = mcl.ID;
                        }
                    }
                    if (lid != 0)
                    {
                        // A segment is added only between two different non-zero point numbers,
                        // which avoids zero-length or unanchored lines.
                        if (ixf != ixs && ixf != 0)
                        {
                            if (mcl == null)
                            {
                                mcl = MCDMng.GetLayer(lid);
                            }
                            if (mcl != null)
                            {
                                // Each new line takes its ID from the MCD NextId counter, with -1
                                // as the second argument.
                                mcl.AddNewLine(MCDMng.GetMcd().NextId(), -1, ixf, ixs, true);
                            }

                        }
                    }
                }
                ixf = ixs;
            }
            // Moves the reference layer to the bottom, then rejects the console and centre line
            // layers.
            LayerMng.MoveLayerToBottom(lid);
            RejectLayer(new string[] { File_MCD.MC_Constants.ConsoleLayerName, File_MCD.MC_Constants.DGS_LAYER_CENTERLINE });

            MCDMng.SetNextDefaultPointNo(nextPoint);
        }
        #endregion Point Symbol Updates

        #region User Selection

        /// <summary>
        /// The UnSelectAll ..for all drawn objects
        /// 
        /// Called from:
        ///     valronia.cs:ControlPreviewKeyDown     
        ///     valronia.cs:ClickRelay     
        ///     valronia.cs:CommandEditObjects     
        ///     valronia.cs:CommandCTRLA     
        ///     valronia.cs:SetDrawToolUnCommitted     
        ///     valronia.cs:CommandClear     
        ///     valronia.cs:RecreateDrawing     
        ///     valronia.cs:ToggleInfoPoints     
        ///     valronia.cs:SetTruncationRotationSelected     
        ///     valronia.cs:CommandCreateClipBoardMetafile     
        ///     valronia.cs:SelectObject     
        /// Version 5.66.00 - BRIDGE
        /// 
        /// </summary>
        public void UnSelectAll()
        {
            // Does not force, so nothing is unselected when SelectionCount is zero, although
            // post-back data is still cleared.
            UnSelectAll(false);
        }
        /// <summary>
        /// The UnSelectAll ...for all drawn objects
        /// </summary>
        /// <param name="force"></param>
        public void UnSelectAll(bool force)
        {
            // Acts only when forced or when something is selected. It clears the layers and resets
            // SelectionCount to 0.
            if (force || SelectionCount > 0)
            {
                LayerMng.UnSelectAll(false);
                SelectionCount = 0;
                // DGS documents also clear the edit manager selection and raise the "hide.all"
                // toggle. The tool keys are cleared as well when the active tool is the DGS plan
                // editor.
                if (IsDgs)
                {
                    // Version 4.06 
                    DgsMng.EditMng.UnSelectAll(this);

                    // Version 3.10
                    DgsMng.ToggleEvent("hide.all");

                    // Version 5.66.00 - Bridge
                    if (ToolMng.GetActiveToolType() == (int)DrawToolType.DGSPlanEditor)
                    {
                        ToolMng.ClearAllToolKeys();
                    }
                }
            }
            // Post-back data is cleared on every call, even when nothing was selected.
            PostBackMng.ClearAll();
        }

        /// <summary>
        /// The SelectInWorldRectangle 
        /// </summary>
        /// <returns></returns>
        public bool SelectInWorldRectangle()
        {
            // Version 2.16
            if (NetRectangle.Width > 0)
            {
                // A rectangle of zero or negative width, or one not being drawn, selects nothing
                // and returns false.
                if (DrawNetRectangle)
                {
                    // The view rectangle is converted to an adjusted viewport and world polygon
                    // sides. The crossing flag and a Control-only modifier, for adding to the
                    // selection, are passed along, and true is returned when at least one entity
                    // was selected.
                    int count = LayerMng.SelectInWorldRectangle(
                        DcmMng.GetAdjustedViewPort(NetRectangle),
                        DcmMng.GetWorldPolygonSides(NetRectangle), NetRectangleCrossing,
                        GetModifierKeys() == Base.Keys.Control);
                    return count > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// The SelectByMousePointer ...called when draw area in left clicked
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="select"></param>
        /// <returns></returns>
        public virtual bool SelectByMousePointer(Entity obj, bool select)
        {
            // Returns whether obj was already selected when the click was processed, in a branch
            // that does not clear the selection first.
            bool selected = false;
            Base.Keys mk = GetModifierKeys();
            // The modifiers are compared for equality, so only Shift alone or Control alone
            // counts. Shift with Control matches neither.
            bool dsel = mk == Base.Keys.Shift;
            bool addsel = mk == Base.Keys.Control;

            // First click is always true, second click toggles
            if (!addsel && !select)
            {
                // A plain click with select false clears all selections and post-back data. obj is
                // then selected alone, and the method returns false.
                LayerMng.UnSelectAll(false);
                PostBackMng.ClearAll();
            }
            else if (obj.Selected)
            {
                // Version 2.18
                selected = true;
            }

            // Version 2.11
            if (!selected)
            {
                // Select the single point as before
                LayerMng.SelectObject(obj, true, true);
            }
            else
            {
                // An already selected obj is unselected when select is false or Control is held.
                // For example, a Control-click on a selected entity unselects it and returns true.
                if (!select || addsel)
                {
                    LayerMng.UnselectObject(obj, true);
                }
            }
            // Version 2.18
            if (dsel || !obj.Locked)
            {
                // The size-all cursor is set when Shift is held or obj is not locked.
                SetCursorSizeAll();
            } 

            // Version 2.11
            if (obj.Selected)
            {
                // LastSelectedObject is updated only when obj ends up selected.
                LastSelectedObject = obj;
            }

            return selected;
        }

        #endregion User Selection

        #region Editor and Snaps
        /// <summary>
        /// The SnapClickPoint 
        /// </summary>
        /// <param name="clickPoint"></param>
        /// <returns></returns>
        public JaltaRa.PointD SnapClickPoint(JaltaRa.PointD clickPoint)
        {
            // The last snap type is reset on every call. The grid snap may set it again through
            // the ref argument.
            _LastSnap = DrawToolSnapType.NoSnap;
            JaltaRa.PointD clickPointNew = clickPoint;
            // First snap to grid
            if (App.PgmSet.DrawGrid)
            {
                // With the grid on, the grid-snapped point is returned. Otherwise the click point
                // is returned unchanged.
                return DcmMng.SnapClickPointToGrid(clickPoint, ref _LastSnap);
            }

            return clickPointNew;
        }
        /// <summary>
        /// The SnapToMCPoint 
        /// </summary>
        /// <param name="lastPoint"></param>
        /// <returns></returns>
        public uint SnapToMCPoint(ref JaltaRa.PointD lastPoint)
        {
            // Uses the snap handle rectangle DcmMng builds around the point.
            return SnapToMCPoint(ref lastPoint, DcmMng.GetDrawnSnapHandleRectangle(lastPoint));
        }

        /// <summary>
        /// The SnapToAllMCPoints ...Version 5.66.00 - for bridge midpoints.
        /// </summary>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <returns></returns>
        public SortedList SnapToAllMCPoints(JaltaRa.PointD lastPoint,
            Base.Drawing.Rectangle snaprect)
        {
            // Any non-null result, even an empty list, sets LastSnap to PointSnap.
            SortedList nearby = DcmMng.SnapToAllMCPoints(mcd, lastPoint, snaprect, false);
            // Version 5.66.00
            if (nearby != null)
            {
                LastSnap = DrawToolSnapType.PointSnap;
            }

            return nearby;
        }

        /// <summary>
        /// The SnapToMidPoint ...calls DrawControlManager
        /// </summary>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <param name="allowArcCentres"></param>
        /// <returns></returns>
        public bool SnapToMidPoint(ref JaltaRa.PointD lastPoint,
            Base.Drawing.Rectangle snaprect, bool allowArcCentres)
        {
            // Snaps through DcmMng against mcd. lastPoint is updated by ref, and arc centres are
            // included when allowArcCentres is set.
            return DcmMng.SnapToMidPoint(mcd, ref lastPoint, snaprect, allowArcCentres);
        }
        /// <summary>
        /// The SnapToLineEdges ...calls DrawControlManager
        /// </summary>
        /// <param name="snapResult"></param>
        /// <param name="snaprect"></param>
        /// <returns></returns>
        public int SnapToLineEdges(SnapResults snapResult,
            Base.Drawing.Rectangle snaprect)
        {
            // Passes mcd and the results object to DcmMng, which fills it. The int returned comes
            // from that call.
            return DcmMng.SnapToLineEdges(mcd, snapResult, snaprect);
        }

        /// <summary>
        /// The SnapToLineEdges ...calls DrawControlManager
        /// </summary>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <param name="startPoint"></param>
        /// <param name="orthoBrg"></param>
        /// <returns></returns>
        public int SnapToLineEdges(ref JaltaRa.PointD lastPoint,
            Base.Drawing.Rectangle snaprect, JaltaRa.PointD startPoint, double orthoBrg)
        {
            return DcmMng.SnapToLineEdges(mcd, ref lastPoint, snaprect, startPoint, orthoBrg);
        }

        /// <summary>
        /// The GetLineArcTangentBearings ...calls DrawControlManager
        /// </summary>
        /// <param name="firstPoint"></param>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <returns></returns>
        public SnapAttribute[] GetLineArcTangentBearings(JaltaRa.PointD firstPoint, JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            // Passes mcd and the two points to DcmMng and returns its tangent bearings unchanged.
            return DcmMng.GetLineArcTangentBearings(mcd,
                firstPoint, lastPoint, snaprect);
        }
        /// <summary>
        /// The IsOnArcEdge ...calls DrawControlManager 
        /// </summary>
        /// <param name="firstPoint"></param>
        /// <param name="lastPoint"></param>
        /// <param name="tangentBrg"></param>
        /// <param name="IsStartPoint"></param>
        /// <returns></returns>
        public bool IsOnArcEdge(JaltaRa.PointD firstPoint,
            JaltaRa.PointD lastPoint, ref double tangentBrg, bool IsStartPoint)
        {
            // The tangent bearing is written through the ref argument by DcmMng.
            return DcmMng.IsOnArcEdge(mcd,
                firstPoint, lastPoint, ref tangentBrg, IsStartPoint);
        }

        /// <summary>
        /// The SnapToMCPoint 
        /// </summary>
        /// <param name="lastPoint"></param>
        /// <param name="snaprect"></param>
        /// <returns></returns>
        public uint SnapToMCPoint(ref JaltaRa.PointD lastPoint, Base.Drawing.Rectangle snaprect)
        {
            // Zero means no point was snapped.
            uint pnr = 0;
            // Version 5.21.02 - bearing shortcut value
            if (PostBackMng.ContainsData("RelayObjectSelection"))
            {
                // A pending "RelayObjectSelection" post-back takes priority. The point number at
                // index 1 is used to fetch the file point, and lastPoint is set to its location.
                // PostBackMng is then cleared and LastSnap is left unchanged.
                pnr = MCDMng.GetFilePoint(PostBackMng.GetUInt32At(1), ref lastPoint);
                PostBackMng.Clear();
            }
            else
            {
                pnr = DcmMng.SnapToMCPoint(mcd, ref lastPoint, snaprect, true);
                // A normal snap sets LastSnap to PointSnap only when a point number above zero is
                // found.
                if (pnr > 0)
                {
                    LastSnap = DrawToolSnapType.PointSnap;
                }
            }

            return pnr;
        }

        #endregion Editor and Snaps

        #region Selections
        /// <summary>
        /// The CreateRangeSelection 
        /// </summary>
        /// <param name="le"></param>
        /// <param name="includeText"></param>
        /// <returns></returns>
        public int CreateRangeSelection(ControlBase.ListEntityBase le, bool includeText)
        {
            // Defaults to redraw on, unique strings off and no view options.
            return CreateRangeSelection(le, includeText, true, false, "");
        }
        /// <summary>
        /// The CreateRangeSelection 
        /// </summary>
        /// <param name="le"></param>
        /// <param name="includeText"></param>
        /// <param name="redraw"></param>
        /// <param name="uniqueString"></param>
        /// <returns></returns>
        public int CreateRangeSelection(ControlBase.ListEntityBase le, bool includeText, bool redraw, bool uniqueString)
        {
            return CreateRangeSelection(le, includeText, redraw, uniqueString, "");
        }
        /// <summary>
        /// The CreateRangeSelection ... called by PointSelectioneditor
        /// 
        /// layer or list
        /// includeText
        /// Version 4.02
        /// Version 4.08
        /// </summary>
        /// <param name="le"></param>
        /// <param name="includeText"></param>
        /// <returns></returns>
        public int CreateRangeSelection(ControlBase.ListEntityBase le, bool includeText, bool redraw, bool uniqueString, string options)
        {
            PointRangeManager prm = null;
            long key = le.Key;
            // The list's short name is stored as the previous point selection before the range is
            // built.
            this.App.PgmSet.GetViewSettings.PreviousPointSelection = le.ShortName; // Stops the list going around in circles
            // The visible, all and current-selection keys are handled by PointRangeManager
            // directly. Any other key is looked up first in the system layers and then in the user
            // layers.
            if (key == File_MCD.MC_Constants.LayerVisibleKey ||
                key == File_MCD.MC_Constants.LayerAllKey ||
                key == File_MCD.MC_Constants.LayerCurrentSelectionKey)
            {
                prm = new PointRangeManager(key, this, false);
            }
            else
            {
                int lx = TheSystemLayers.Index(key);
                if (lx > -1)
                {
                    prm = new PointRangeManager(TheSystemLayers[lx], this);
                }
                else
                {
                    lx = TheLayers.Index(key);
                    if (lx > -1)
                    {
                        // For user layers, unique string mode is passed negated to the constructor
                        // and then also set on UniqueStrings.
                        prm = new PointRangeManager(TheLayers[lx], this, !uniqueString);
                        // Version 5.63.00
                        prm.UniqueStrings = uniqueString;
                    }
                }
            }
            // An unknown key leaves prm null, so nothing is selected and 0 is returned.
            if (prm != null)
            {
                prm.SetViewOptions(options);
                // View options are applied before SelectAll. The count returned is what the
                // manager selected, or 0.
                prm.SelectAll(includeText, redraw);
            }

            if (prm != null && prm.Count > 0)
            {
                return prm.Count;
            }

            return 0;
        }

        #endregion Selections

        #region Point Height from DTM
        /// <summary>
        /// The GetPointHeightFromDTM 
        /// </summary>
        /// <param name="e"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public double GetPointHeightFromDTM(double e, double n)
        {
            // Version 5.17.00 - repeated code
            string tinKey = App.PgmSet.GetGeneralSettings.NATURAL_SURFACE;
            // Only the first surface whose name matches the NATURAL_SURFACE setting, ignoring
            // case, is used. The loop stops there even if that surface is not in use.
            foreach (File_MCD.MCSurface ms in mcd.SurfaceData.SurfacesData)
            {
                if (System.String.Compare(ms.Name, tinKey, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    UInt32 tn = 0;
                    if (ms.InUse)
                    {
                        if (_CurrentTriangle != null)
                        {
                            // Interpolates the height from the current triangle data when the
                            // surface is in use and _CurrentTriangle is set. The triangle number
                            // written to tn is discarded.
                            return _CurrentTriangle.GetPointHeightFromDTM(ms, e, n, ref tn, false);
                        }
                    }
                    break;

                }
            }
            // The null world height is returned when no surface matches, the surface is not in
            // use, or no triangle data exists.
            return App.PgmSet.NULLHeightWorld;
        }

        #endregion Point Height from DTM
        #region Create All Surfaces

        /// <summary>
        /// The CreateTrianglePointList ..create a triangle list from user requests
        /// </summary>
        /// <returns></returns>
        public string CreateTrianglePointList()
        {
            // Passes null, so no surface is excluded.
            return CreateTrianglePointList(null);
        }
        /// <summary>
        /// The CreateTrianglePointList ..create a triangle list from user requests
        /// </summary>
        /// <returns></returns>
        public string CreateTrianglePointList(string surfaceToExclude)
        {
            // Collects error text for the caller. An empty result means no surface reported a
            // problem.
            StringBuilder sb = new StringBuilder();


            // Create triangle point list filtered using ListPointSelectionEntityManager
            DrawTools.ListPointSelectionEntityManager lpsem = new DrawTools.ListPointSelectionEntityManager(this);
            // The named point selections are loaded from "Extras.Strings". Each surface's
            // SelectionData is matched against them by name.
            lpsem.LoadList("Extras.Strings");
            foreach (File_MCD.MCSurface msd in mcd.SurfaceData.SurfacesData)
            {
                // Surfaces that are not in use or come from an external source are skipped, as is
                // the excluded surface name, compared ignoring case.
                if (msd.InUse && !msd.ExternalSource)
                {
                    // Version 5.62.00
                    if (!String.IsNullOrEmpty(surfaceToExclude) && msd.Name.Equals(surfaceToExclude, StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }
                    int cont = 0;
                    int ix = lpsem.FindName(msd.SelectionData);
                    if (ix != -1 || msd.AllData)
                    {
                        ControlBase.ListEntityBase le = null;
                        if (msd.AllData)
                        {
                            le = new DrawTools.ListPointSelection(File_MCD.MC_Constants.LayerAllKey, this);
                        }
                        else
                        {
                            le = lpsem.TheList[ix];
                        }
                        if (le != null)
                        {
                            // Selects the range without text and without redraw. The selected
                            // entities of every non-deleted layer are then scanned.
                            if (CreateRangeSelection(le, false,false,false) > 0)
                            {
                                foreach (Layer l in TheLayers)
                                {
                                    if (!l.Deleted)
                                    {
                                        foreach (DrawTools.Entity e in l.Items)
                                        {
                                            // Only selected DrawPoints that are neither temporary
                                            // nor deleted are used. Each is added only if its file
                                            // point is contourable against the null height, and it
                                            // goes to both the MCD triangle list and the surface's
                                            // own list.
                                            if (e.Selected && !e.TemporaryEntry && !e.Deleted)
                                            {
                                                if (e is DrawPoint)
                                                {
                                                    File_MCD.MCfilept p = mcd.GetFilePoint(e.GetPointNo(0));
                                                    if (p != null)
                                                    {
                                                        if (p.Contourable(App.PgmSet.NULLHeightWorld))
                                                        {
                                                            MCDMng.AddTrianglePoint(e.GetPointNo(0));
                                                            msd.AddFastTrianglePoint(e.GetPointNo(0));
                                                            cont++;
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            sb.Append(msd.SelectionData + " " + ResourcesBase.PDN_Resources.GetString("mc.Surface.Selection.Error.150"));
                        }

                        // A triangle needs at least three points, so a surface with fewer gets an
                        // error line and is marked not in use.
                        if (cont < 3)
                        {
                            sb.Append(String.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Triangles.Text"), msd.Name));
                            sb.Append("\n");
                            msd.InUse = false;
                        }
                        else
                        {
                            // The count is logged padded to four digits, for example 42 gives
                            // "0042".
                            JobLogMng.WriteLine( cont.ToString("0000") + " points in surface: " + msd.Name);
                        }
                    }
                    else
                    {
                        // The selection name is quoted in the message, for example "\"Levels\"
                        // ...".
                        sb.Append("\"" + msd.SelectionData + "\" " + ResourcesBase.PDN_Resources.GetString("mc.Surface.Selection.Error.100"));
                    }
                }
            }
            return sb.ToString();
        }
        #endregion Create All Surfaces
        #region Changes to ToolManager
        /// <summary>
        /// The SetToolsOptions 
        ///
        /// Called from:
        ///     PenBox.cs:OnBtnDigital     
        ///     valronia.cs:ChangeToolOptions     
        /// </summary>
        public void SetToolsOptions()
        {
            // Runs the full options update as when not opening the program, then resizes the draw
            // area.
            SetToolsOptions(false);
            // Version 2.30
            SizeDrawArea(true);
        }
        /// <summary>
        /// The SetToolsOptions 
        /// </summary>
        /// <param name="programOpen"></param>
        /// Version 2.30
        public void SetToolsOptions(bool programOpen)
        {
            // Version 5.30.01
            this.App.PgmSet.ResetLowestPointNumber();

            DcmMng.SetToolsOptions(NameMng);

            // Version 5.11
            if (DgsMng != null)
            {
                // DgsMng is given the DGS object DcmMng now holds, so both refer to the same
                // settings.
                DgsMng.DGS = DcmMng.DGS;
            }

            // Version 5.60.00
            if (!programOpen && this.App.PgmSet.UseFileSystem)
            {
                // The current profile is updated only after program start and only when the file
                // system is used.
                ProfileMng.UpdateCurrentProfile(false, false);
            }
            // Notifies the owner last, once all settings are in place.
            Owner.SendCommand("SetToolsOptions");
        }

        /// <summary>
        /// The ToolStartModalToolNoForm 
        /// </summary>
        /// <param name="function"></param>
        /// <param name="toolType"></param>
        public void ToolStartModalToolNoForm(string function, int toolType)
        {
            // Each wrapper below does nothing, or returns false, when Owner or ToolMng is null.
            if (Owner != null && ToolMng != null)
            {
                ToolMng.StartModalToolNoForm(function, toolType, this);
            }
        }
        /// <summary>
        /// The ToolStartModalToolNoForm 
        /// </summary>
        /// <param name="tool"></param>
        public void ToolStartModalToolNoForm(Tool tool)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.StartModalToolNoForm(tool, this);
            }
        }

        /// <summary>
        /// The ToolStartModalToolWithForm 
        /// </summary>
        /// <param name="function"></param>
        /// <param name="toolType"></param>
        /// <returns></returns>
        public bool ToolStartModalToolWithForm(string function, int toolType)
        {
            if (Owner != null && ToolMng != null)
            {
                return ToolMng.StartModalToolWithForm(function, toolType, this);
            }
            return false;
        }
        /// <summary>
        /// The ToolExStart 
        /// </summary>
        /// <param name="exTool"></param>
        public void ToolExStart(DrawTools.Tool exTool)
        {
            if (Owner != null && ToolMng != null)
            {
                // The DGS flag is passed so the tool manager can start the tool in DGS mode.
                ToolMng.StartToolEx(exTool, this, IsDgs);
            }
        }

        /// <summary>
        /// The ToolStart 
        /// </summary>
        /// <param name="exTool"></param>
        public void ToolStart(DrawTools.Tool exTool)
        {
            if (Owner != null && ToolMng != null)
            {
                // The tool is registered first, then started with an empty function name.
                ToolMng.AddToolEx(exTool);
                ToolMng.StartTool("", this);
            }
        }
        /// <summary>
        /// The ResetActiveTool 
        /// </summary>
        public void ToolResetActiveTool()
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.ResetActiveTool();
            }
        }
        /// <summary>
        /// The StartTool 
        /// </summary>
        /// <param name="type"></param>
        /// PenBox.cs:Owner.StartTool(item,"Field Book Mode:Directions")
        public void ToolStart(int type)
        {
            if (DcmMng.IsDGS && DgsMng != null)
            {
                // DGS documents raise the "Start.Tool" switch before the tool starts.
                DgsMng.ToggleSwitch(this, "Start.Tool");
            }

            ToolStart(type, "");
        }
        /// <summary>
        /// The StartTool 
        /// </summary>
        /// <param name="type"></param>
        public void ToolStart(int type, string func)
        {
            bool ok = true;

            int mode = 0; // Mode not used
            if (Owner != null && ToolMng != null)
            {
                if (ok)
                {
                    // Starts the tool by type and function, with mode 0.
                    ToolMng.StartTool(type, func, this, mode);
                }
                else
                {
                    ToolMng.ClearSelectedToolKey(func);
                }
            }
        }
        /// <summary>
        /// The StartTool 
        /// </summary>
        /// <param name="func"></param>
        public void ToolStart(string func)
        {
            if (Owner != null && ToolMng != null)
            {
                ToolMng.StartTool(func, this);
            }
        }
        /// <summary>
        /// The ToolCancel 
        /// </summary>
        public void ToolCancel()
        {
            // Cancels with a refresh.
            ToolCancel(true);
        }
        /// <summary>
        /// The ToolCancel 
        /// </summary>
        /// <param name="refresh"></param>
        public void ToolCancel(bool refresh)
        {
            // Try and shut down tool with ESC key
            if (Owner != null && ToolMng != null)
            {
                // Cancels the active tool as the ESC key would, with an empty command.
                ToolMng.ToolCancel(this, refresh, "");
            }
        }

        /// <summary>
        /// The ToolCancel 
        /// </summary>
        public void ToolCancel(DrawTools.DrawToolType type)
        {
            // Try and shut down tool with ESC key
            if (Owner != null && ToolMng != null)
            {
                // Cancels by tool type.
                ToolMng.ToolCancel(type, this);
            }
        }
        /// <summary>
        /// The ToolCancel 
        /// </summary>
        public bool ToolCancel(string command)
        {
            // Try and shut down tool with ESC key
            if (Owner != null && ToolMng != null)
            {
                // Returns the tool manager's result. It is false when there is no owner or tool
                // manager.
                return ToolMng.ToolCancel(this, command);
            }
            return false;
        }
        #endregion Changes to ToolManager
        #endregion Field Book & Point Editor
    }
}
